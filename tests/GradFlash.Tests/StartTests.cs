/*
 * Checks what the app shows at start: the main page as root, MainContent first and the toolbar
 * second in MainContainer, and the placeholder shown instead of the card editor. It also checks
 * that groups and sets saved to storage are listed after a restart.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsMainPageWithEditorBelowToolBarAndEmptyTree()
        {
            WipeStore();
            var app = Start();

            Assert.Same(app.MainPage, app.RootVisual);
            var container = app.MainPage.MainContainer.Children;
            Assert.Same(app.MainContent, container[0]);
            Assert.IsType<ToolBar>(container[1]);
            Assert.Equal(Visibility.Visible, app.MainContent.CardSetPlaceholder.Visibility);
            Assert.Equal(Visibility.Collapsed, app.MainContent.CardEditPanel.Visibility);
            Assert.Empty(app.MainContent.StorageBrowser.CardGroups);
            Assert.Empty(ChildWindow.OpenWindows);
        }

        [Fact]
        public void StartListsStoredGroupsAndSets()
        {
            WipeStore();
            Start();
            var first = Storage.CreateCardGroup("Biology");
            first.AddCardSet().Name = "Cells";
            first.AddCardSet().Name = "Plants";
            Storage.CreateCardGroup("History");
            // Saves the new groups so Restart can read them from storage.
            App.Instance.Save(false);

            var app = Restart();

            var groups = app.MainContent.StorageBrowser.CardGroups;
            // Groups and sets come back in the order they were made, and the tree's items are the
            // same group objects.
            Assert.Equal(new[] { "Biology", "History" }, groups.Select(g => g.Name));
            Assert.Equal(new[] { "Cells", "Plants" }, groups[0].CardSets.Select(s => s.Name));
            var items = app.MainContent.StorageBrowser.TreeViewStorage.Items.Cast<CardGroup>();
            Assert.Equal(groups, items);
        }

        [Fact]
        public void ResizeHandleAsksWindowToResizeFromBottomRight()
        {
            WipeStore();
            var app = Start();
            // A left press on the resize handle makes exactly one request, to resize from the
            // bottom-right corner.
            app.MainPage.ResizeHandle.RaiseMouseLeftButtonDown(new Point(0, 0));
            Assert.Equal(new[] { WindowResizeEdge.BottomRight }, app.MainWindow.ResizeRequests);
        }
    }
}
