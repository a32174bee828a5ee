using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>The loaded set's cards, one thumbnail each (MainContent fills ListBoxCardThumbnails).</summary>
    public partial class ThumbnailList : UserControl
    {
        public ThumbnailList()
        {
            InitializeComponent();
        }

        public void ListBoxCardThumbnails_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            App.Instance.MainContent.UpdateCardSelection();
        }

        public Card SelectedCard
        {
            get { return ListBoxCardThumbnails.SelectedItem as Card; }
            set { ListBoxCardThumbnails.SelectedItem = value; }
        }

        /// <summary>Setting selects exactly the given cards.</summary>
        public IList<Card> SelectedCards
        {
            get { return ListBoxCardThumbnails.SelectedItems.Cast<Card>().ToList(); }
            set
            {
                // Detached so the empty selection in between does not make UpdateCardSelection pick a card; it runs once after.
                ListBoxCardThumbnails.SelectionChanged -= ListBoxCardThumbnails_SelectionChanged;
                ListBoxCardThumbnails.SelectedItems.Clear();
                foreach (Card card in value)
                    ListBoxCardThumbnails.SelectedItems.Add(card);
                ListBoxCardThumbnails.SelectionChanged += ListBoxCardThumbnails_SelectionChanged;
                App.Instance.MainContent.UpdateCardSelection();
            }
        }

        /// <summary>Reads each thumbnail's bindings anew from its card: its number after the order changed, its spaced values after play.</summary>
        public void UpdateSpacedCardStats()
        {
            foreach (ListBoxItem item in ItemsControlExtensions.GetContainers(ListBoxCardThumbnails))
            {
                object card = item.Content;
                item.Content = null;
                item.Content = card;
            }
        }
    }
}
