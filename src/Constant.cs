namespace GradFlash
{
    /// <summary>Labels of the tab-delimited import file ("Q\tfront", "A\tback"); the next Q ends a card.</summary>
    public static class Constant
    {
        public const string FrontSide = "Q";
        public const string BackSide = "A";
        public const string CardLabel = FrontSide;
        public const string TabDelimiterAsString = "\t";
    }
}
