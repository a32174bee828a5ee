/*
 * Loads the toolbar's layout and opens settings from its button.
 */
using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    public partial class ToolBar : UserControl
    {
        public ToolBar()
        {
            InitializeComponent();
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            // Each click creates a new window; none is reused.
            new SettingsWindow().Show();
        }
    }
}
