/*
 * Works the card editor through its buttons, keys, move window and drag and drop, and checks card
 * order both in memory and as saved. Each test builds a one-group store with StartWithSets and
 * shows a set through ShowSet. It reads cards back by the text of their front faces (Fronts) and
 * thumbnails by the number each shows (Numbers). SavedSet restarts the App on the same store, so a
 * check through it sees only what Save wrote; after it, the earlier app object is no longer
 * App.Instance.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.DragDrop;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class CardTests
    {
        /// <summary>
        /// Front text of each card in set order, taken from the first text box of each front face.
        /// </summary>
        static string[] Fronts(CardSet set) => set.Cards.Select(c => Text(c.FrontFace)).ToArray();

        /// <summary>The number each thumbnail shows, in list order.</summary>
        static string[] Numbers(App app) => ItemsControlExtensions.GetContainers(app.MainContent.ThumbnailList.ListBoxCardThumbnails)
            .Select(container => ((TextBlock)((Panel)((Border)VisualTreeHelper.GetChild(container, 0)).Child).Children[0]).Text).ToArray();

        /// <summary>
        /// Restarts on the saved store and returns the set at index in its first group; the
        /// caller's App is replaced by the new one.
        /// </summary>
        static CardSet SavedSet(int index) => Restart().MainContent.StorageBrowser.CardGroups[0].CardSets[index];

        [Fact]
        public void PlaceholderAddsCardAndSelectsIt()
        {
            var app = StartWithSets(new string[0]);
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            // An empty set shows the placeholder instead of the card view.
            Assert.Equal(Visibility.Visible, app.MainContent.CardViewPlaceholder.Visibility);

            // The placeholder's text acts as the add button: a left-button release on it adds one
            // card.
            app.MainContent.CardViewPlaceholder.FindText("Click here to add a card.").RaiseMouseLeftButtonUp(new Point());
            var card = Assert.Single(set.Cards);
            Assert.Same(card, app.MainContent.ThumbnailList.SelectedCard);
            Assert.Equal(Visibility.Visible, app.MainContent.CardView.Visibility);
            // The front designer edits the new card's own front canvas, not a copy.
            Assert.Same(card.FrontFace.Canvas, app.MainContent.DesignerFront.Canvas);
            app.Save(false);
            Assert.Single(SavedSet(0).Cards);
        }

        [Fact]
        public void NewButtonShowsTrialWindowInsteadOfAddingAFortyFirstCard()
        {
            // Forty cards fill the set, so a new one would be the forty-first.
            var app = StartWithSets(Enumerable.Range(1, 40).Select(i => "c" + i).ToArray());
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            Click(app.MainContent.BtnNewCard);
            Assert.NotNull(OpenWindow<TrialMode>());
            // The count stays at 40: the click opened TrialMode instead of adding.
            Assert.Equal(40, set.Cards.Count);
        }

        [Fact]
        public void NewButtonAddsCardsWhileOneIsShownAndSelectsEach()
        {
            var app = StartWithSets(new[] { "a" });
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            // Starting from one card, each click adds one more: counts 2 through 5, with each new
            // card last and selected.
            for (int count = 2; count <= 5; count++)
            {
                Click(app.MainContent.BtnNewCard);
                Assert.Equal(count, set.Cards.Count);
                Assert.Same(set.Cards.Last(), app.MainContent.ThumbnailList.SelectedCard);
            }
            // Thumbnail numbers follow list order from 1.
            Assert.Equal(new[] { "1", "2", "3", "4", "5" }, Numbers(app));
        }

        [Fact]
        public void DeleteKeyRemovesSelectedCardsAfterConfirmation()
        {
            var app = StartWithSets(new[] { "a", "b", "c" });
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            app.MainContent.ThumbnailList.SelectedCards = new[] { set.Cards[0], set.Cards[2] };

            // Answer feeds the confirmation's reply through the console; "cancel" keeps all three
            // cards.
            Answer("cancel");
            app.MainContent.ThumbnailList.RaiseKeyUp(Key.Delete);
            Assert.Equal(3, set.Cards.Count);

            Answer("ok");
            app.MainContent.ThumbnailList.RaiseKeyUp(Key.Delete);
            // Cards a and c go; b is renumbered 1 and becomes the selected card.
            Assert.Equal(new[] { "b" }, Fronts(set));
            Assert.Equal(new[] { "1" }, Numbers(app));
            Assert.Same(set.Cards[0], app.MainContent.ThumbnailList.SelectedCard);
            app.Save(false);
            Assert.Equal(new[] { "b" }, Fronts(SavedSet(0)));
        }

        [Fact]
        public void UpAndDownMoveSelectedCardsAndStopAtTheEnds()
        {
            var app = StartWithSets(new[] { "a", "b", "c", "d" });
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            var list = app.MainContent.ThumbnailList;

            // Cards c and d move as a block: Up swaps the block with b above it, giving a, c, d,
            // b.
            list.SelectedCards = new[] { set.Cards[2], set.Cards[3] };
            Click(app.MainContent.BtnMoveCardUp);
            Assert.Equal(new[] { "a", "c", "d", "b" }, Fronts(set));
            Assert.Equal(new[] { "1", "2", "3", "4" }, Numbers(app));
            // The first Down brings the block back to a, b, c, d; the second finds d last and
            // changes nothing.
            Click(app.MainContent.BtnMoveCardDown);
            Click(app.MainContent.BtnMoveCardDown);
            Assert.Equal(new[] { "a", "b", "c", "d" }, Fronts(set));
            // Each card's zero-based Index is kept in step with its place, so adding one gives 1
            // to 4.
            Assert.Equal(new[] { 1, 2, 3, 4 }, set.Cards.Select(c => c.Index + 1));

            list.SelectedCards = new[] { set.Cards[0] };
            // The first card can't move up, so the order stays as it was.
            Click(app.MainContent.BtnMoveCardUp);
            Assert.Equal(new[] { "a", "b", "c", "d" }, Fronts(set));
            app.Save(false);
            Assert.Equal(new[] { "a", "b", "c", "d" }, Fronts(SavedSet(0)));
        }

        [Fact]
        public void MoveWindowMovesSelectedCardsToChosenSet()
        {
            var app = StartWithSets(new[] { "a", "b" }, new[] { "x" });
            var sets = app.MainContent.StorageBrowser.CardGroups[0].CardSets;
            ShowSet(sets[0]);
            app.MainContent.ThumbnailList.SelectedCards = new[] { sets[0].Cards[0] };

            Click(app.MainContent.BtnMoveCard);
            // The move window is a RadWindow, not a ChildWindow, so OpenWindow can't find it; it
            // is the child of the last open pop-up.
            var window = (RadWindow)Popup.OpenPopups.Last().Child;
            var grid = (Grid)window.Content;
            var tree = grid.Children.OfType<TreeView>().Single();
            // The group's tree item is expanded before its set S2 is looked up and selected as the
            // target.
            var groupItem = (TreeViewItem)tree.ItemContainerGenerator.ContainerFromItem(sets[0].CardGroup);
            groupItem.IsExpanded = true;
            ((TreeViewItem)groupItem.ItemContainerGenerator.ContainerFromItem(sets[1])).IsSelected = true;
            // The window's grid holds a single button, which confirms the move.
            Click(grid.Children.OfType<Button>().Single());

            Assert.Equal(new[] { "b" }, Fronts(sets[0]));
            // Moved cards are appended: a goes after x in S2, and its CardSet now points at S2.
            Assert.Equal(new[] { "x", "a" }, Fronts(sets[1]));
            Assert.Same(sets[1], sets[1].Cards[1].CardSet);
            app.Save(false);
            Assert.Equal(new[] { "x", "a" }, Fronts(SavedSet(1)));
        }

        [Fact]
        public void DraggingThumbnailReordersCards()
        {
            var app = StartWithSets(new[] { "a", "b", "c" });
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            var list = app.MainContent.ThumbnailList.ListBoxCardThumbnails;
            var containers = ItemsControlExtensions.GetContainers(list).Cast<ListBoxItem>().ToList();

            // Dropped on the upper half of the first thumbnail: the last card goes before it.
            containers[0].Height = 127; // the stand-in does no layout: the thumbnail's height as its border gives it
            // With height 127 the midpoint is 63.5; y = 10 lies above it, so c goes before a.
            RadDragAndDropManager.DoDragDrop(containers[2], containers[0], new Point(0, 10));
            Assert.Equal(new[] { "c", "a", "b" }, Fronts(set));
            Assert.Equal(new[] { "1", "2", "3" }, Numbers(app));

            // Dropped on the lower half of the second thumbnail: the first card goes after it.
            containers = ItemsControlExtensions.GetContainers(list).Cast<ListBoxItem>().ToList();
            // y = 120 lies below the midpoint, so the first card c goes after a.
            RadDragAndDropManager.DoDragDrop(containers[0], containers[1], new Point(0, 120));
            Assert.Equal(new[] { "a", "c", "b" }, Fronts(set));
            Assert.Equal(new[] { "1", "2", "3" }, Numbers(app));
            app.Save(false);
            Assert.Equal(new[] { "a", "c", "b" }, Fronts(SavedSet(0)));
        }
    }
}
