using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using System.IO.IsolatedStorage;
using System.Windows.Browser;
using VideoPlayer;
using Telerik.Windows.Controls;

namespace GradFlash
{
	public partial class Answer : ChildWindow
	{
        /// <summary>
        /// Rating chosen by the learner: -1 wrong, 0 correct on the right/wrong buttons; 1 to 4 for
        /// Fail, OK, Good and Excellent on the graded scale.
        /// </summary>
        public int Rating { get; set; }

        /// <summary>
        /// Asks how the card went: Correct and Wrong in normal play (playMode true), Fail, OK,
        /// Good and Excellent in spaced review.
        /// </summary>
        public Answer(bool playMode)
        {
            InitializeComponent();
            // No rating yet: a prompt closed without one matches none of the caller's cases.
            Rating = int.MinValue;
            StandardButtons.Visibility = playMode ? Visibility.Visible : Visibility.Collapsed;
            SpacedButtons.Visibility = playMode ? Visibility.Collapsed : Visibility.Visible;
            Title = "Answer";
            txtQuestion.Text = playMode ? "Did you know the answer?" : "How well did you know the answer?";
        }
        
        private void WrongButton_Click(object sender, RoutedEventArgs e)
        {
            Rating = -1;
            // Setting DialogResult closes the window, so Rating must be assigned before it for
            // the caller to read the rating.
            DialogResult = true;
        }
        
        private void CorrectButton_Click(object sender, RoutedEventArgs e)
        {
            Rating = 0;
            DialogResult = true;
        }

        private void FailButton_Click(object sender, RoutedEventArgs e)
        {
            Rating = 1;
            DialogResult = true;
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            Rating = 2;
            DialogResult = true;
        }

        private void GoodButton_Click(object sender, RoutedEventArgs e)
        {
            Rating = 3;
            DialogResult = true;
        }

        private void ExcellentButton_Click(object sender, RoutedEventArgs e)
        {
            Rating = 4;
            DialogResult = true;
        }
	}
}
