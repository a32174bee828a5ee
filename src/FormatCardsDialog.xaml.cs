using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace GradFlash
{
    /// <summary>
    /// Sets the font and the size of the text on every card in the store, with the choices the
    /// editor's font group offers.
    /// </summary>
    public partial class FormatCardsDialog : ChildWindow
    {
        public FormatCardsDialog()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var fontItem = CBoxFonts.SelectedItem as ComboBoxItem;
            FontFamily fontFamily = fontItem == null ? null : new FontFamily((string)fontItem.Tag);
            double? fontSize = cmbFontSizes.SelectedItem as double?;

            if (fontFamily != null || fontSize.HasValue)
            {
                foreach (var cardSet in App.Instance.MainContent.StorageBrowser.GetAllCardSets())
                {
                    foreach (var card in cardSet.Cards)
                    {
                        // Either face with text changed makes the card one to save.
                        bool front = FormatFace(card.FrontFace, fontFamily, fontSize);
                        bool back = FormatFace(card.BackFace, fontFamily, fontSize);
                        if (front || back)
                            card.IsDirty = true;
                    }
                }
                App.Instance.Save(false);
            }

            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Gives every run in the face's text boxes the font and the size that are not null;
        /// true when the face has a run.
        /// </summary>
        static bool FormatFace(CardFace face, FontFamily fontFamily, double? fontSize)
        {
            bool changed = false;
            foreach (var rtb in face.Canvas.Children.OfType<RichTextBox>())
            {
                foreach (var paragraph in rtb.Blocks.OfType<Paragraph>())
                {
                    if (FormatInlines(paragraph.Inlines, fontFamily, fontSize))
                        changed = true;
                }
            }
            if (changed)
                face.IsDirty = true;
            return changed;
        }

        static bool FormatInlines(IEnumerable<Inline> inlines, FontFamily fontFamily, double? fontSize)
        {
            bool changed = false;
            foreach (var inline in inlines)
            {
                var run = inline as Run;
                if (run != null)
                {
                    if (fontFamily != null)
                        run.FontFamily = fontFamily;
                    if (fontSize.HasValue)
                        run.FontSize = fontSize.Value;
                    changed = true;
                    continue;
                }

                // Bold, Italic and Underline are spans too; their runs are formatted inside them.
                var span = inline as Span;
                if (span != null && FormatInlines(span.Inlines, fontFamily, fontSize))
                    changed = true;
            }
            return changed;
        }
    }
}
