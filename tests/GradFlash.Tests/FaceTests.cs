/*
 * Checks the face designer: text boxes and their formatting, images and media from files,
 * addresses and drops, the scaling of a face pane, the video-service placeholder and the
 * right-click clipboard menu. Tests open the first card for editing through EditFirstCard and
 * check what was saved through SavedFront. SavedFront restarts the App, so after it the tests
 * reach the new App through App.Instance. File choices reach the program through Answer, with
 * TempFile making the files. Buttons nested inside templates or menus are found with FindButton.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class FaceTests
    {
        /// <summary>
        /// Shows the first set and releases the mouse on the front pane, so the insert buttons put
        /// new elements on the front designer.
        /// </summary>
        static MainContent EditFirstCard(App app)
        {
            var set = app.MainContent.StorageBrowser.CardGroups[0].CardSets[0];
            ShowSet(set);
            app.MainContent.CardFrontPane.RaiseMouseLeftButtonUp(new Point());
            return app.MainContent;
        }

        /// <summary>
        /// Saves, restarts on the store and returns the first card's front canvas as read back;
        /// App.Instance is then the restarted App.
        /// </summary>
        static Canvas SavedFront(App app)
        {
            app.Save(false);
            return Restart().MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards[0].FrontFace.GetCanvas();
        }

        /// <summary>
        /// Writes three bytes to a new temp file with the given extension; every such file has the
        /// same content, so only the extension tells them apart.
        /// </summary>
        static string TempFile(string extension)
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            File.WriteAllBytes(path, new byte[] { 1, 2, 3 });
            return path;
        }

        [Fact]
        public void InsertedTextBoxIsSelectedFormattedAndSaved()
        {
            var app = StartWithSets(new[] { "a" });
            var main = EditFirstCard(app);
            Click(main.RibbonGroupInsert.BtnInsertTextBox);
            // The new box is selected at once, and that selection shows the font group.
            var rtb = Assert.IsType<RichTextBox>(main.DesignerFront.SelectedElement);
            // Two children: the card's existing text box and the new one.
            Assert.Equal(2, main.DesignerFront.Canvas.Children.Count);
            Assert.Equal(Visibility.Visible, main.GroupFont.Visibility);

            rtb.Selection.Text = "bold words";
            Click(main.btnBold);
            Click(main.btnUnderline);
            main.cmbFontSizes.SelectedItem = 24.0;
            // Font list index 2 is read back below as Georgia.
            main.CBoxFonts.SelectedIndex = 2;
            Assert.Equal(FontWeights.Bold, rtb.Selection.GetPropertyValue(Inline.FontWeightProperty));
            // Colour index 1 is read back as red.
            main.CBoxFontColors.SelectedIndex = 1;
            Assert.Equal(Colors.Red, ((SolidColorBrush)rtb.Selection.GetPropertyValue(Inline.ForegroundProperty)).Color);

            // The picker's custom colour window applies its colour when it closes.
            Click(FindButton(main.ColorPicker, "CustomColourButton"));
            // The custom colour window's content is a second ColorPicker, so its SelectedColor is
            // set directly.
            var window = OpenWindow<ChildWindow>();
            var custom = Color.FromArgb(255, 10, 20, 30);
            ((ColorPicker)window.Content).SelectedColor = custom;
            window.Close();
            Assert.Equal(custom, ((SolidColorBrush)rtb.Selection.GetPropertyValue(Inline.ForegroundProperty)).Color);

            // The inserted box is the last text box on the reloaded front; its text saves as a
            // single run carrying every format set above.
            var saved = SavedFront(app).Children.OfType<RichTextBox>().Last();
            var run = saved.Blocks.OfType<Paragraph>().SelectMany(p => p.Inlines).OfType<Run>().Single();
            Assert.Equal("bold words", run.Text);
            Assert.Equal(FontWeights.Bold, run.FontWeight);
            Assert.Same(TextDecorations.Underline, run.TextDecorations);
            Assert.Equal(24.0, run.FontSize);
            Assert.Equal("Georgia", run.FontFamily.Source);
            Assert.Equal(Color.FromArgb(255, 10, 20, 30), ((SolidColorBrush)run.Foreground).Color);

            // The asset group removes the selected element; with nothing selected the font group hides.
            main = EditFirstCard(App.Instance);
            // Canvas child 1 is the inserted box; selecting it is what the remove button acts on.
            main.DesignerFront.SelectedElement = (FrameworkElement)main.DesignerFront.Canvas.Children[1];
            Click(main.RibbonGroupAsset.BtnRemoveAsset);
            Assert.Single(main.DesignerFront.Canvas.Children);
            Assert.Equal(Visibility.Collapsed, main.GroupFont.Visibility);
        }

        [Fact]
        public void EditsToAnInsertedTextBoxAreSavedAfterItsFirstSave()
        {
            var app = StartWithSets(new[] { "a" });
            var main = EditFirstCard(app);
            // Inserts one box on each face: the release on a pane picks that face's designer,
            // whose SelectedElement is then the new box.
            var boxes = new[] { (main.CardFrontPane, main.DesignerFront), (main.CardBackFacePane, main.DesignerBack) }.Select(face =>
            {
                face.Item1.RaiseMouseLeftButtonUp(new Point());
                Click(main.RibbonGroupInsert.BtnInsertTextBox);
                var rtb = (RichTextBox)face.Item2.SelectedElement;
                rtb.Selection.Text = "alpha";
                return rtb;
            }).ToList();
            // The first save writes both boxes holding "alpha".
            app.Save(false);
            foreach (var rtb in boxes)
            {
                // Text and width change after that save, so the second save must write boxes it
                // has already written once.
                rtb.Selection.Text = "beta";
                rtb.Width = 320;
            }
            app.Save(false);

            // Read back from a restarted App, each face's last text box holds the second edits.
            var card = Restart().MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards[0];
            foreach (var face in new[] { card.FrontFace, card.BackFace })
            {
                var saved = face.GetCanvas().Children.OfType<RichTextBox>().Last();
                Assert.Equal(("beta", 320.0), (saved.Selection.Text, saved.Width));
            }
        }

        [Fact]
        public void ImagesAndMediaComeFromFilesAddressesAndDrops()
        {
            var app = StartWithSets(new[] { "a" });
            var main = EditFirstCard(app);

            // The answered path is the file the insert button picks.
            Answer(TempFile(".png"));
            Click(main.RibbonGroupInsert.BtnInsertImageFromFile);
            var image = Assert.IsType<ImageAsset>(main.DesignerFront.SelectedElement);
            Assert.NotNull(image.FileName);

            Click(main.RibbonGroupInsert.BtnInsertImageFromUrl);
            var prompt = OpenWindow<PromptWindow>();
            // The address is kept as the new image's Url.
            prompt.TxtBox.Text = "http://127.0.0.1:1/pic.png";
            Click(prompt.OKButton);
            Assert.Equal("http://127.0.0.1:1/pic.png", Assert.IsType<ImageAsset>(main.DesignerFront.SelectedElement).Url);

            // An empty address adds nothing.
            Click(main.RibbonGroupInsert.BtnInsertMediaFromUrl);
            // OK on an empty prompt; the front still has three children: the text box and the two
            // images.
            Click(OpenWindow<PromptWindow>().OKButton);
            Assert.Equal(3, main.DesignerFront.Canvas.Children.Count);

            Answer(TempFile(".wmv"));
            Click(main.RibbonGroupInsert.BtnInsertMediaFromFile);
            var media = Assert.IsType<MediaPlayer>(main.DesignerFront.SelectedElement);
            // A media file gets a VideoPlayer.Page as the player's content.
            Assert.IsType<VideoPlayer.Page>(media.Content);

            // A video-service address shows the placeholder instead of a player.
            Click(main.RibbonGroupInsert.BtnInsertMediaFromUrl);
            prompt = OpenWindow<PromptWindow>();
            prompt.TxtBox.Text = "http://www.youtube.com/NR/rdonlyres/ABC/clip/x.wmv";
            Click(prompt.OKButton);
            Assert.IsType<MediaPlayerPlaceholder>(((MediaPlayer)main.DesignerFront.SelectedElement).Content);

            // Dropped image and media files are imported; other files are skipped.
            var files = new[] { new FileInfo(TempFile(".jpg")), new FileInfo(TempFile(".mp3")), new FileInfo(TempFile(".txt")) };
            // The .jpg and .mp3 are imported and the .txt is skipped; the back canvas's two
            // children are the two imports.
            main.DesignerBack.RaiseDrop(new DataObject(DataFormats.FileDrop, files));
            Assert.Equal(2, main.DesignerBack.Canvas.Children.Count);

            // The saved front holds two images (file and address) and two media players (file and
            // placeholder address); the file image keeps its FileName.
            var saved = SavedFront(app).Children;
            Assert.Equal(2, saved.OfType<ImageAsset>().Count());
            Assert.Equal(2, saved.OfType<MediaPlayer>().Count());
            Assert.Equal(image.FileName, saved.OfType<ImageAsset>().First().FileName);
            // SavedFront restarted the App, so the back face is read through App.Instance.
            var back = App.Instance.MainContent.StorageBrowser.CardGroups[0].CardSets[0].Cards[0].BackFace.GetCanvas().Children;
            Assert.Single(back.OfType<ImageAsset>());
            Assert.Single(back.OfType<MediaPlayer>());
        }

        [Fact]
        public void FacesKeepTheirAspectWhenThePaneResizes()
        {
            var main = EditFirstCard(StartWithSets(new[] { "a" }));
            // With the pane at 800 by 432, the scale control gets height 400 and width 400 × 400 /
            // 307.87, about 519.7.
            main.CardFrontPane.Width = 800;
            main.CardFrontPane.Height = 432;
            var scale = (ScaleControl)VisualTreeHelper.GetChild(main.CardFrontPane, 0);
            Assert.Equal(400 * 400 / 307.87, ((ScaleControl)scale).Width, 3);
            Assert.Equal(400, ((ScaleControl)scale).Height, 3);
        }

        [Fact]
        public void PlaceholderPlayIconOpensPlayerPageForVideoService()
        {
            var main = EditFirstCard(StartWithSets(new[] { "a" }));
            Click(main.RibbonGroupInsert.BtnInsertMediaFromUrl);
            var prompt = OpenWindow<PromptWindow>();
            // The clip id 123 in the address reappears in the player page as clip_id=123.
            prompt.TxtBox.Text = "http://vimeo.com/123";
            Click(prompt.OKButton);
            var placeholder = Assert.IsType<MediaPlayerPlaceholder>(((MediaPlayer)main.DesignerFront.SelectedElement).Content);
            // A release on the play icon opens a ChildWindow holding a WebBrowser.
            placeholder.PlayIcon.RaiseMouseLeftButtonUp(new Point());
            var window = OpenWindow<ChildWindow>();
            Assert.Contains("moogaloop.swf?clip_id=123&", ((WebBrowser)window.Content).DocumentString);
            window.Close();
        }

        [Fact]
        public void RightClickMenuCutsCopiesAndPastesThroughClipboard()
        {
            var app = StartWithSets(new[] { "hello" });
            var main = EditFirstCard(app);
            // The card's existing text box holds "hello", its front text.
            var rtb = (RichTextBox)main.DesignerFront.Canvas.Children[0];

            // A right-button press opens the menu as a Grid in a pop-up; its buttons are then
            // found by name.
            rtb.RaiseMouseRightButtonDown(new Point(5, 5));
            var menu = (Grid)Popup.OpenPopups.Last().Child;
            Click(FindButton(menu, "copybutton"));
            Assert.Equal("hello", Clipboard.GetText());
            // Choosing an entry closes the menu's pop-up.
            Assert.Empty(Popup.OpenPopups);

            rtb.RaiseMouseRightButtonDown(new Point(5, 5));
            Click(FindButton((Grid)Popup.OpenPopups.Last().Child, "cutbutton"));
            // Cut empties the box and leaves "hello" on the clipboard for the paste below.
            Assert.Equal("", rtb.Selection.Text);
            rtb.RaiseMouseRightButtonDown(new Point(5, 5));
            Click(FindButton((Grid)Popup.OpenPopups.Last().Child, "pastebutton"));
            Assert.Equal("hello", rtb.Selection.Text);
        }

        /// <summary>
        /// Depth-first search of the visual tree, checking the root first and then each child in
        /// order; returns the first Button with the name, or null.
        /// </summary>
        static Button FindButton(DependencyObject root, string name)
        {
            if (root is Button b && b.Name == name)
                return b;
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(root); i++)
                if (FindButton(VisualTreeHelper.GetChild(root, i), name) is Button found)
                    return found;
            return null;
        }
    }
}
