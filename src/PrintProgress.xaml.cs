/*
 * Gathers the cards of the given sets into one list, picks four or six cards per page and prints
 * them through a PrintDocument, one page per PrintPage event. PrintCardSets must run first: it
 * sets the shared state (cards, cardsPerPage, pageCount, pagesPrinted) and then calls Print.
 * Document_PrintPage uses pagesPrinted to cut each page's slice and then advances it. The progress
 * bar and status text follow that count, and EndPrint reports either the total or the error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Printing;

namespace GradFlash
{
    /// <summary>Prints the cards of card sets, four or six to a page, and shows the progress.</summary>
    public partial class PrintProgress : ChildWindow
    {
        List<Card> cards;
        int cardsPerPage, pageCount, pagesPrinted;

        public PrintProgress()
        {
            InitializeComponent();
        }

        public void PrintCardSets(List<CardSet> cardSets)
        {
            cards = cardSets.SelectMany(cardSet => cardSet.Cards).ToList();
            // Reset before the empty check, so a count from an earlier run never shows in the
            // status.
            pagesPrinted = 0;
            if (cards.Count == 0)
            {
                StatusText.Text = "There is nothing to print: no selected card set holds a card.";
                return;
            }
            // Six to a page when that saves a page, else four, which print larger.
            cardsPerPage = (cards.Count + 5) / 6 < (cards.Count + 3) / 4 ? 6 : 4;
            // Ceiling division. For example, 13 cards give (13+5)/6 = 3 pages at six against
            // (13+3)/4 = 4 at four, so six are used. 7 cards give 2 pages either way, so four are
            // used.
            pageCount = (cards.Count + cardsPerPage - 1) / cardsPerPage;
            PrintProgressBar.Maximum = pageCount;
            PrintProgressBar.Value = 0;
            StatusText.Text = "Printing " + cards.Count + " cards on " + pageCount + " pages...";
            var document = new PrintDocument();
            document.PrintPage += Document_PrintPage;
            document.EndPrint += (sender, e) => StatusText.Text = e.Error != null
                ? "Printing stopped after " + pagesPrinted + " of " + pageCount + " pages: " + e.Error.Message
                : "Printed " + cards.Count + " cards on " + pagesPrinted + " pages.";
            document.Print("GradFlash cards");
        }

        void Document_PrintPage(object sender, PrintPageEventArgs e)
        {
            // Index of this page's first card. The last page takes only the rest: with 13 cards at
            // six per page, page 3 starts at 12 and takes Math.Min(6, 1) = 1.
            int first = pagesPrinted * cardsPerPage;
            var pageCards = cards.GetRange(first, Math.Min(cardsPerPage, cards.Count - first));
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
            // Printing stops after the page on which pagesPrinted reaches pageCount.
            e.HasMorePages = pagesPrinted < pageCount;
            PrintProgressBar.Value = pagesPrinted;
            StatusText.Text = "Printed page " + pagesPrinted + " of " + pageCount + "...";
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e) => DialogResult = true;
    }
}
