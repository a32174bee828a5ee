namespace GradFlash
{
    /// <summary>
    /// Names in CardThumbnailListBox's template (themes/Generic.xaml) used while cards are
    /// dragged.
    /// </summary>
    public static class VisualStates
    {
        /// <summary>
        /// The state that shows the drop position indicator.
        /// </summary>
        public const string StateVisible = "DropIndicatorVisible";

        /// <summary>
        /// The state that hides the drop position indicator.
        /// </summary>
        public const string StateHidden = "DropIndicatorHidden";

        /// <summary>
        /// The items presenter the drop position indicator is placed against; its panel's height
        /// puts the indicator below the last item.
        /// </summary>
        public const string StateDropPositionIndicator = "DropPositionItemsHost";
    }
}
