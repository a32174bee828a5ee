using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>
    /// The buttons that put a text box, an image or media on the card face being edited.
    /// </summary>
    public partial class RibbonGroupInsert : UserControl
    {
        public RibbonGroupInsert()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Tells what kind of element is selected on the face (nothing when none is).
        /// </summary>
        public void OnSelectedElementChanged(FrameworkElement element)
        {
            if (element is RichTextBox)
                TxtSelectedElement.Text = "Text selected";
            else if (element is ImageAsset)
                TxtSelectedElement.Text = "Image selected";
            else if (element is MediaPlayer)
                TxtSelectedElement.Text = "Media selected";
            else
                TxtSelectedElement.Text = string.Empty;
        }

        private void BtnInsertTextBox_Click(object sender, RoutedEventArgs e)
        {
            App.Instance.MainContent.OnInsertTextBox();
        }

        private void BtnInsertImageFromFile_Click(object sender, RoutedEventArgs e)
        {
            App.Instance.MainContent.OnInsertImageFromFile();
        }

        private void BtnInsertImageFromUrl_Click(object sender, RoutedEventArgs e)
        {
            App.Instance.MainContent.OnInsertImageFromUrl();
        }

        private void BtnInsertMediaFromFile_Click(object sender, RoutedEventArgs e)
        {
            App.Instance.MainContent.OnInsertMediaFromFile();
        }

        private void BtnInsertMediaFromUrl_Click(object sender, RoutedEventArgs e)
        {
            App.Instance.MainContent.OnInsertMediaFromUrl();
        }
    }
}
