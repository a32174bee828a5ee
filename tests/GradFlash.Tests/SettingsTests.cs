/*
 * Tests the settings window opened from the toolbar: OK keeps changes, Cancel puts them back,
 * reset acts only after confirmation, and Format sets the font of every stored card's text.
 * FrontStart reads the first gradient stop of the card front background, so colour choices can be
 * checked on Settings.Instance.
 */
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Xunit;
using static GradFlash.Tests.Harness;

namespace GradFlash.Tests
{
    public class SettingsTests
    {
        static SettingsWindow OpenSettings(App app)
        {
            Click(app.MainPage.ToolBar.BtnSettings);
            return OpenWindow<SettingsWindow>();
        }

        /// <summary>
        /// Casts the front background to a linear gradient brush, so it fails if the setting holds
        /// any other brush.
        /// </summary>
        static Color FrontStart => ((LinearGradientBrush)Settings.Instance.CardFrontBackground).GradientStops[0].Color;

        [Fact]
        public void OkSavesCancelUndoesAndResetAsksFirst()
        {
            WipeStore();
            var app = Start();
            var window = OpenSettings(app);
            // On a wiped store the window shows normal play, no prompt, and a start colour equal
            // to the current setting.
            Assert.True(window.optPlayNormal.IsChecked);
            Assert.False(window.chkPrompt.IsChecked);
            Assert.Equal(FrontStart, ((SolidColorBrush)window.FrontBkgndBrushStart.SelectedBrush).Color);

            Click(window.optPlaySpaced);
            Click(window.chkPrompt);
            window.FrontBkgndBrushStart.SelectedBrush = new SolidColorBrush(Colors.Red);
            Click(window.OKButton);
            // Reload reads the stored settings back, which shows that OK saved them.
            Settings.Instance.Reload();
            Assert.False(Settings.Instance.PlayMode);
            Assert.True(Settings.Instance.AutoPrompt);
            Assert.Equal(Colors.Red, FrontStart);

            window = OpenSettings(app);
            Assert.True(window.optPlaySpaced.IsChecked);
            window.FrontBkgndBrushStart.SelectedBrush = new SolidColorBrush(Colors.Blue);
            // A picked colour takes effect before OK, and Cancel returns it to Red.
            Assert.Equal(Colors.Blue, FrontStart);
            Click(window.CancelButton);
            Assert.Equal(Colors.Red, FrontStart);

            window = OpenSettings(app);
            // With cancel as the answer the reset changes nothing; with ok it restores normal play
            // and a colour other than Red.
            Answer("cancel");
            Click(window.BtnResetSettings);
            Assert.False(Settings.Instance.PlayMode);
            Answer("ok");
            Click(window.BtnResetSettings);
            Assert.True(Settings.Instance.PlayMode);
            Assert.True(window.optPlayNormal.IsChecked);
            Assert.NotEqual(Colors.Red, FrontStart);
        }

        [Fact]
        public void FormatCardsSetsFontOfEveryCardsText()
        {
            var app = StartWithSets(new[] { "a", "b" }, new[] { "c" });
            var window = OpenSettings(app);
            Click(window.FormatButton);
            // The settings window closes before the format dialog opens.
            Assert.DoesNotContain(window, ChildWindow.OpenWindows);
            var dialog = OpenWindow<FormatCardsDialog>();
            dialog.CBoxFonts.SelectedItem = dialog.CBoxFonts.Items.Cast<ComboBoxItem>().First(i => (string)i.Content == "Verdana");
            dialog.cmbFontSizes.SelectedItem = 18.0;
            Click(dialog.OKButton);

            var sets = Restart().MainContent.StorageBrowser.CardGroups[0].CardSets;
            var runs = sets.SelectMany(s => s.Cards).SelectMany(c => c.FrontFace.GetCanvas().Children.OfType<RichTextBox>())
                .SelectMany(r => r.Blocks.OfType<Paragraph>()).SelectMany(p => p.Inlines.OfType<Run>()).ToList();
            // Both sets hold one run per card, three in all, and after a restart each carries
            // Verdana at size 18.
            Assert.Equal(3, runs.Count);
            Assert.All(runs, r => Assert.Equal("Verdana", r.FontFamily.Source));
            Assert.All(runs, r => Assert.Equal(18.0, r.FontSize));
        }
    }
}
