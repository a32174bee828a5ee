using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>Acts on the element selected on a card face; shown only while one is selected.</summary>
    public partial class RibbonGroupAsset : UserControl
    {
        CardFaceDesigner _designer;
        FrameworkElement _element;

        public RibbonGroupAsset()
        {
            InitializeComponent();
        }

        public void OnDesignerSelectedElement(CardFaceDesigner designer, FrameworkElement element)
        {
            _designer = designer;
            _element = element;
            Visibility = element != null ? Visibility.Visible : Visibility.Collapsed;
        }

        private void BtnRemoveAsset_Click(object sender, RoutedEventArgs e)
        {
            if (_element == null)
                return;
            _designer.Remove(_element);
            // Marked dirty so the face is saved without the element.
            App.Instance.MainContent.ThumbnailList.SelectedCard.IsDirty = true;
        }
    }
}
