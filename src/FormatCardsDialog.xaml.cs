using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace GradFlash
{
    /// <summary>Sets the font and the size of the text on every card in the store.</summary>
    public partial class FormatCardsDialog : ChildWindow
    {
        public FormatCardsDialog()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            var fontItem = CBoxFonts.SelectedItem as ComboBoxItem;
            var font = fontItem == null ? null : new FontFamily((string)fontItem.Content);
            var size = cmbFontSizes.SelectedItem as double?;
            if (font != null || size.HasValue)
            {
                foreach (var card in App.Instance.MainContent.StorageBrowser.GetAllCardSets().SelectMany(cardSet => cardSet.Cards))
                {
                    // Either face with text changed makes the card one to save.
                    if (Format(card.FrontFace, font, size) | Format(card.BackFace, font, size))
                        card.IsDirty = true;
                }
                App.Instance.Save(false);
            }
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e) => DialogResult = false;

        /// <summary>Gives the face's runs the font and size that are not null; true when it has one.</summary>
        static bool Format(CardFace face, FontFamily font, double? size)
        {
            bool changed = false;
            foreach (var paragraph in face.Canvas.Children.OfType<RichTextBox>().SelectMany(rtb => rtb.Blocks.OfType<Paragraph>()))
                changed |= Format(paragraph.Inlines, font, size);
            if (changed)
                face.IsDirty = true;
            return changed;
        }

        static bool Format(IEnumerable<Inline> inlines, FontFamily font, double? size)
        {
            bool changed = false;
            foreach (var inline in inlines)
            {
                var run = inline as Run;
                if (run == null)
                {
                    // Bold, Italic and Underline are spans too.
                    var span = inline as Span;
                    changed |= span != null && Format(span.Inlines, font, size);
                    continue;
                }
                if (font != null)
                    run.FontFamily = font;
                if (size.HasValue)
                    run.FontSize = size.Value;
                changed = true;
            }
            return changed;
        }
    }
}
