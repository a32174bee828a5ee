using System;

namespace GradFlash
{
    /// <summary>
    /// The set chosen in the storage browser (null when none) and whether its first card is to be
    /// selected.
    /// </summary>
    public class SelectedCardSetChangedEventArgs : EventArgs
    {
        public CardSet CardSet { get; set; }

        public bool SelectFirstCard { get; set; }
    }
}
