using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GradFlash
{
    /// <summary>
    /// Gives a text box on a card face its right-click menu (cut, copy, paste).
    /// </summary>
    public class RTBController
    {
        readonly RichTextBox _richTextBox;

        public RTBController(RichTextBox richTextBox)
        {
            _richTextBox = richTextBox;
            _richTextBox.MouseRightButtonDown += RichTextBox_MouseRightButtonDown;
            // Read from the store or inserted, a box's edits mark the face whose live canvas holds it.
            _richTextBox.ContentChanged += delegate { ((VisualTreeHelper.GetParent(_richTextBox) as Canvas)?.Tag as CardFace)?.MarkEdited(); };
        }

        void RichTextBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled keeps the plug-in's own menu from showing.
            e.Handled = true;
            new RTBContextMenu(_richTextBox).Show(e.GetPosition(null));
        }
    }
}
