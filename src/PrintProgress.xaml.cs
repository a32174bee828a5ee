using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Printing;

namespace GradFlash
{
    /// <summary>
    /// Prints the cards of card sets, four or six to a page (front and back of each), and shows
    /// the pages as they are printed.
    /// </summary>
    public partial class PrintProgress : ChildWindow
    {
        List<Card> cards;
        int cardsPerPage;
        int pageCount;
        int pagesPrinted;

        public PrintProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Prints the cards of the sets in their order.
        /// </summary>
        public void PrintCardSets(List<CardSet> cardSets)
        {
            cards = cardSets.SelectMany(cardSet => cardSet.Cards).ToList();
            pagesPrinted = 0;
            if (cards.Count == 0)
            {
                StatusText.Text = "There is nothing to print: no selected card set holds a card.";
                return;
            }

            // The layout that needs fewer pages is used for the whole document: Print6 (six cards
            // to a page) when it saves a page, else Print4, whose faces print larger.
            int pagesOfFour = (cards.Count + 3) / 4;
            int pagesOfSix = (cards.Count + 5) / 6;
            cardsPerPage = pagesOfSix < pagesOfFour ? 6 : 4;
            pageCount = cardsPerPage == 6 ? pagesOfSix : pagesOfFour;

            PrintProgressBar.Maximum = pageCount;
            PrintProgressBar.Value = 0;
            StatusText.Text = "Printing " + cards.Count + " cards on " + pageCount + " pages...";

            var document = new PrintDocument();
            document.PrintPage += Document_PrintPage;
            document.EndPrint += Document_EndPrint;
            document.Print("GradFlash cards");
        }

        /// <summary>
        /// Lays out the next page's cards; more pages follow while cards are left.
        /// </summary>
        void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            int first = pagesPrinted * cardsPerPage;
            List<Card> pageCards = cards.GetRange(first, Math.Min(cardsPerPage, cards.Count - first));
            if (cardsPerPage == 6)
            {
                var page = new Print6();
                page.FillCards(pageCards);
                e.PageVisual = page;
            }
            else
            {
                var page = new Print4();
                page.FillCards(pageCards);
                e.PageVisual = page;
            }

            pagesPrinted++;
            e.HasMorePages = pagesPrinted < pageCount;
            PrintProgressBar.Value = pagesPrinted;
            StatusText.Text = "Printed page " + pagesPrinted + " of " + pageCount + "...";
        }

        void Document_EndPrint(object sender, EndPrintEventArgs e)
        {
            if (e.Error != null)
                StatusText.Text = "Printing stopped after " + pagesPrinted + " of " + pageCount + " pages: " + e.Error.Message;
            else
                StatusText.Text = "Printed " + cards.Count + " cards on " + pagesPrinted + " pages.";
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
