using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    /// <summary>
    /// Tells that the trial's 40-card limit is reached; MainContent.AddCard shows it instead of
    /// adding a card.
    /// </summary>
    public partial class TrialMode : ChildWindow
    {
        public TrialMode()
        {
            InitializeComponent();
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
