/*
 * Child window that reports its outcome only through DialogResult: Enter or OK set it true, Escape
 * or Cancel set it false, and on load the number box gets focus.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace GradFlash
{
    public partial class GotoCardDialog : ChildWindow
    {
        public GotoCardDialog()
        {
            InitializeComponent();
            Title = "Go to card";
        }

        /// <summary>
        /// Keys other than Enter and Escape are ignored here, so typing a number works as usual.
        /// </summary>
        void CardNumber_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    DialogResult = true;
                    break;

                case Key.Escape:
                    DialogResult = false;
                    break;
            }
        }

        void ChildWindow_Loaded(object sender, RoutedEventArgs e)
        {
            CardNumber.Focus();
            // Selecting the current text lets a number typed at once replace it.
            CardNumber.SelectAll();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
