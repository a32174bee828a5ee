namespace GradFlash
{
    /// <summary>Names in CardThumbnailListBox's template (themes/Generic.xaml) used while a card is dragged.</summary>
    public static class VisualStates
    {
        public const string StateVisible = "DropIndicatorVisible";
        public const string StateHidden = "DropIndicatorHidden";
        /// <summary>The items presenter; its panel's height puts the drop indicator below the last item.</summary>
        public const string StateDropPositionIndicator = "DropPositionItemsHost";
    }
}
