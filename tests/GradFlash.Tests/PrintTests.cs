/*
 * Checks printing from the storage browser. Selected sets go onto pages of six cards, and with
 * nothing selected nothing is printed. Pages are read from PrintDocument.PrintedPages and the
 * summary from the PrintProgress window.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Printing;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class PrintTests
    {
        [Fact]
        public void SelectedSetsPrintSixCardsToPageEachInItsOwnRow()
        {
            // Selecting the group prints both sets, 10 cards, on 2 pages of six. The second page
            // holds cards 7 to 10, so card 10 sits in slot 4 with a back and slot 5 stays empty.
            var app = StartWithSets(new[] { "1", "2", "3", "4", "5" }, new[] { "6", "7", "8", "9", "10" });
            var browser = app.MainContent.StorageBrowser;
            SelectInTree(browser.CardGroups[0]);
            Click(browser.btnPrint);

            var pages = PrintDocument.PrintedPages.Cast<Print6>().ToList();
            Assert.Equal(2, pages.Count);
            Assert.Equal("Printed 10 cards on 2 pages.", OpenWindow<PrintProgress>().StatusText.Text);
            Assert.Equal("1", FrontText(pages[0].card1front));
            Assert.Equal("6", FrontText(pages[0].card6front));
            Assert.Equal("10", FrontText(pages[1].card4front));
            Assert.NotNull(pages[1].card4back.Content);
            Assert.Null(pages[1].card5front.Content);

            // Slot k's front and back share row k - 1, front in column 0 and back in column 1.
            for (int k = 1; k <= 6; k++)
                foreach (var (side, column) in new[] { ("front", 0), ("back", 1) })
                {
                    var slot = (ContentControl)pages[0].FindName("card" + k + side);
                    Assert.Equal((k - 1, column), ((int)slot.GetValue(Grid.RowProperty), (int)slot.GetValue(Grid.ColumnProperty)));
                }
        }

        [Fact]
        public void NothingSelectedPrintsNothing()
        {
            var app = StartWithSets(new[] { "1" });
            // PrintedPages is reached through the type, so it is emptied first to keep pages from
            // other tests out of the count.
            PrintDocument.PrintedPages.Clear();
            Click(app.MainContent.StorageBrowser.btnPrint);
            Assert.Empty(PrintDocument.PrintedPages);
            Assert.StartsWith("There is nothing to print", OpenWindow<PrintProgress>().StatusText.Text);
        }

        /// <summary>
        /// Takes a slot's text from the first rich text box on the canvas it holds.
        /// </summary>
        static string FrontText(ContentControl slot) => ((Canvas)slot.Content).Children.OfType<RichTextBox>().First().Selection.Text;
    }
}
