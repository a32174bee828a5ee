/*
 * Tests the storage browser's tree and actions: new, rename, save and delete for groups and sets,
 * clicking items to show or clear a set, importing a tab-separated file, and jumping to a search
 * result. Answer is called before the step that asks for a confirmation or a file path. Restart
 * checks what the store holds afterwards.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class StorageBrowserTests
    {
        [Fact]
        public void NewRenameSaveAndDeleteGroupsAndSets()
        {
            WipeStore();
            var app = Start();
            var browser = app.MainContent.StorageBrowser;

            // Nothing selected: the menu's one item makes a group, which becomes the selection.
            Click(browser.BtnNew);
            ChooseMenuItem(Lang.CardGroup);
            var group = Assert.Single(browser.CardGroups);
            // The new group is named Lang.UntitledCardSet and is selected both in the tree and
            // through IsSelected.
            Assert.Equal(Lang.UntitledCardSet, group.Name);
            Assert.Same(group, browser.TreeViewStorage.SelectedItem);
            Assert.True(group.IsSelected);

            // A group selected: the card set item makes a set under it.
            Click(browser.BtnNew);
            ChooseMenuItem(Lang.CardSet);
            var set = Assert.Single(group.CardSets);
            Assert.Same(set, browser.TreeViewStorage.SelectedItem);
            // Selecting the new set clears the group's IsSelected flag.
            Assert.False(group.IsSelected);

            // Rename through the prompt; IsEditing holds while it is open.
            SelectInTree(group);
            Click(browser.BtnRename);
            var prompt = OpenWindow<PromptWindow>();
            Assert.True(group.IsEditing);
            // The prompt opens with the current name.
            Assert.Equal(Lang.UntitledCardSet, prompt.TxtBox.Text);
            prompt.TxtBox.Text = "Biology";
            Click(prompt.OKButton);
            Assert.False(group.IsEditing);
            Assert.Equal("Biology", group.Name);
            // Saving before Restart lets the rename and the new set be read back.
            Click(browser.BtnSave);

            browser = Restart().MainContent.StorageBrowser;
            group = Assert.Single(browser.CardGroups);
            Assert.Equal("Biology", group.Name);
            set = Assert.Single(group.CardSets);

            // The Delete key asks first: cancel keeps the set, OK removes it.
            SelectInTree(set);
            Answer("cancel");
            browser.TreeViewStorage.RaiseKeyUp(Key.Delete);
            Assert.Single(group.CardSets);
            Answer("ok");
            browser.TreeViewStorage.RaiseKeyUp(Key.Delete);
            Assert.Empty(group.CardSets);

            // Deleting the group with ok and then saving leaves no groups after a restart.
            SelectInTree(group);
            Answer("ok");
            Click(browser.BtnDelete);
            Assert.Empty(browser.CardGroups);
            Click(browser.BtnSave);
            Assert.Empty(Restart().MainContent.StorageBrowser.CardGroups);
        }

        [Fact]
        public void DeleteKeyDoesNothingWhileRenaming()
        {
            WipeStore();
            var browser = Start().MainContent.StorageBrowser;
            Click(browser.BtnNew);
            ChooseMenuItem(Lang.CardGroup);
            // Rename leaves its prompt open, so the group stays in editing.
            Click(browser.BtnRename);
            // Ok is set up so that a delete confirmation, if one came, would be accepted; the
            // surviving group shows that the key is ignored while renaming.
            Answer("ok");
            browser.TreeViewStorage.RaiseKeyUp(Key.Delete);
            Assert.Single(browser.CardGroups);
        }

        [Fact]
        public void ClickingSetShowsItAndClickingGroupClearsIt()
        {
            WipeStore();
            var app = Start();
            var group = Storage.CreateCardGroup("G");
            var set = group.AddCardSet();
            set.Name = "S";
            app.Save(false);
            app = Restart();
            var browser = app.MainContent.StorageBrowser;
            group = browser.CardGroups[0];
            set = group.CardSets[0];

            var groupText = browser.FindText("G");
            SelectInTree(set);
            // A left press on the set's name shows it in the editor and puts its name in the title
            // bar.
            browser.FindText("S").RaiseMouseLeftButtonDown(new Point());
            Assert.Equal(Visibility.Visible, app.MainContent.CardEditPanel.Visibility);
            Assert.Equal(Visibility.Visible, app.MainPage.TitleBar.PanelLoadedCardSetPath.Visibility);
            Assert.Equal("S", app.MainPage.TitleBar.TxtBlockTitlebarLabel.Text);

            // A press on the group's name clears the shown set.
            groupText.RaiseMouseLeftButtonDown(new Point());
            Assert.Equal(Visibility.Collapsed, app.MainContent.CardEditPanel.Visibility);
            Assert.Equal(Visibility.Visible, app.MainContent.CardSetPlaceholder.Visibility);
        }
    }
}

namespace GradFlash.Tests
{
    public class ImportAndSearchTests
    {
        [Fact]
        public void ImportAddsEachCardOfTabFileToSelectedSet()
        {
            var app = StartWithSets(new[] { "existing" });
            var browser = app.MainContent.StorageBrowser;
            var set = browser.CardGroups[0].CardSets[0];
            var file = System.IO.Path.GetTempFileName();
            // Q lines give card fronts and A lines their backs. A line with no tab, such as "the
            // capital", continues the previous answer as its own paragraph.
            System.IO.File.WriteAllText(file, "Q\tWhat is 2+2?\nA\tFour\nQ\tCapital of France?\nA\tParis\nthe capital\nQ\tLast\nA\tEnd\n");

            SelectInTree(set);
            Answer(file);
            // Output captures the text shown during the import, which must include the completion
            // message.
            var output = Output(() => Click(browser.BtnImport));
            Assert.Contains(Lang.ImportCompleted, output);

            var cards = Restart().MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards;
            // Imported cards follow the existing one in file order.
            Assert.Equal(new[] { "existing", "What is 2+2?", "Capital of France?", "Last" }, cards.Select(c => Text(c.FrontFace)));
            // The back of the second imported card holds two paragraphs, Paris and the capital.
            Assert.Equal("Paris\nthe capital", string.Join("\n", cards[2].BackFace.GetCanvas().Children.OfType<System.Windows.Controls.RichTextBox>().Single().Blocks.OfType<System.Windows.Documents.Paragraph>().Select(p => string.Concat(p.Inlines.OfType<System.Windows.Documents.Run>().Select(r => r.Text)))));
        }

        [Fact]
        public void ImportWithoutSelectedSetShowsErrorAndImportsNothing()
        {
            // An empty array gives one group with one empty set; only the group is selected, so
            // there is no set to import into.
            var app = StartWithSets(new string[0]);
            var browser = app.MainContent.StorageBrowser;
            SelectInTree(browser.CardGroups[0]);
            var output = Output(() => Click(browser.BtnImport));
            Assert.Contains(Lang.NoCardSetSelectedToImport, output);
            Assert.Empty(browser.CardGroups[0].CardSets[0].Cards);
        }

        [Fact]
        public void SelectSearchResultShowsSetAndSelectsCard()
        {
            var app = StartWithSets(new[] { "a" }, new[] { "b", "c" });
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[1];
            // Passes the second card of the second set as a search result.
            app.MainContent.StorageBrowser.SelectSearchResult(new SearchResult { CardSet = set, Card = set.Cards[1] });
            Assert.Same(set.Cards[1], app.MainContent.ThumbnailList.SelectedCard);
            // The title bar names the shown set, S2.
            Assert.Equal("S2", app.MainPage.TitleBar.TxtBlockTitlebarLabel.Text);
        }
    }
}
