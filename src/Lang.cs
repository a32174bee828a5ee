/*
 * Holds user-facing text constants: labels, prompts, messages and an open-file filter.
 */
namespace GradFlash
{
    /// <summary>Texts shown to the user.</summary>
    public static class Lang
    {
        public const string CardGroup = "Card Group";
        public const string CardSet = "Card Set";
        public const string Delete = "Delete";
        public const string DeleteCardSetSendToTrash = "Delete the selected card groups and card sets with all their cards?";
        public const string ErrorEllipsis = "Error...";
        public const string ImportCompleted = "Import completed";
        /// <summary>
        /// Filter entries come in bar-separated pairs of a label and then its pattern, so .txt
        /// files are offered first and then all files.
        /// </summary>
        public const string ImportFromTabFile = "Tab-delimited text (*.txt)|*.txt|All files (*.*)|*.*";
        public const string NoCardSetSelectedToImport = "Select the card set to import the cards into.";
        public const string UntitledCardSet = "Untitled";
    }
}
