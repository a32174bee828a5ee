using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>Puts a text box, an image or media on the card face being edited.</summary>
    public partial class RibbonGroupInsert : UserControl
    {
        public RibbonGroupInsert()
        {
            InitializeComponent();
        }

        /// <summary>Tells what kind of element is selected on the face (nothing when none is).</summary>
        public void OnSelectedElementChanged(FrameworkElement element)
        {
            TxtSelectedElement.Text = element is RichTextBox ? "Text selected"
                : element is ImageAsset ? "Image selected"
                : element is MediaPlayer ? "Media selected"
                : string.Empty;
        }

        private void BtnInsertTextBox_Click(object sender, RoutedEventArgs e) { App.Instance.MainContent.OnInsertTextBox(); }

        private void BtnInsertImageFromFile_Click(object sender, RoutedEventArgs e) { App.Instance.MainContent.OnInsertImageFromFile(); }

        private void BtnInsertImageFromUrl_Click(object sender, RoutedEventArgs e) { App.Instance.MainContent.OnInsertImageFromUrl(); }

        private void BtnInsertMediaFromFile_Click(object sender, RoutedEventArgs e) { App.Instance.MainContent.OnInsertMediaFromFile(); }

        private void BtnInsertMediaFromUrl_Click(object sender, RoutedEventArgs e) { App.Instance.MainContent.OnInsertMediaFromUrl(); }
    }
}
