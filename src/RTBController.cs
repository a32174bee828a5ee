using System.Windows.Controls;
using System.Windows.Input;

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
        }

        void RichTextBox_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handled keeps the plug-in's own menu from showing.
            e.Handled = true;
            new RTBContextMenu(_richTextBox).Show(e.GetPosition(null));
        }
    }
}
