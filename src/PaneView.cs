using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>
    /// A pane holding a card face; its template's ScaleControl keeps the face at 400 by 307.87.
    /// </summary>
    public class PaneView : ContentControl
    {
        public PaneView()
        {
            DefaultStyleKey = typeof(PaneView);
        }
    }
}
