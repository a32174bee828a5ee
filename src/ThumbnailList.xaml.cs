using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>
    /// The cards of the loaded set, one thumbnail each; MainContent fills ListBoxCardThumbnails.
    /// </summary>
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

        /// <summary>
        /// The selected cards; setting selects exactly the given cards.
        /// </summary>
        public IList<Card> SelectedCards
        {
            get { return ListBoxCardThumbnails.SelectedItems.Cast<Card>().ToList(); }
            set
            {
                // Detached while the selection is rebuilt, so its empty state in between does not
                // make UpdateCardSelection pick a card of its own; it runs once afterwards.
                ListBoxCardThumbnails.SelectionChanged -= ListBoxCardThumbnails_SelectionChanged;
                ListBoxCardThumbnails.SelectedItems.Clear();
                foreach (Card card in value)
                    ListBoxCardThumbnails.SelectedItems.Add(card);
                ListBoxCardThumbnails.SelectionChanged += ListBoxCardThumbnails_SelectionChanged;
                App.Instance.MainContent.UpdateCardSelection();
            }
        }

        /// <summary>
        /// Shows the cards' spaced-review values again after play has changed them: each
        /// thumbnail's bindings are read anew from its card.
        /// </summary>
        public void UpdateSpacedCardStats()
        {
            foreach (ListBoxItem item in ItemsControlExtensions.GetContainers(ListBoxCardThumbnails))
            {
                object card = item.DataContext;
                item.DataContext = null;
                item.DataContext = card;
            }
        }
    }
}
