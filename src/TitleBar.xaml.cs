/*
 * Loads the title bar's XAML layout and adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace GradFlash
{
    public partial class TitleBar : UserControl
    {
        public TitleBar()
        {
            InitializeComponent();
        }
    }
}
