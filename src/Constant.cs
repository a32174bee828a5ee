namespace GradFlash
{
    /// <summary>
    /// Labels of the tab-delimited import file: each line starts with a one-character label and a
    /// tab ("Q\tfront text", "A\tback text").
    /// </summary>
    public static class Constant
    {
        public const string FrontSide = "Q";

        public const string BackSide = "A";

        /// <summary>
        /// The label that ends a card's back lines. It is the front label, so the next card's
        /// question line both ends the card before it and starts the next one.
        /// </summary>
        public const string CardLabel = FrontSide;

        public const string TabDelimiterAsString = "\t";
    }
}
