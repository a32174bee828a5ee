/*
 * A prompt offering to load linked images. It is shown only when the CheckLinkedImages setting is
 * on and storage reports unloaded linked image assets. Yes and No both save the checkbox state, so
 * unticking it stops later prompts. Yes also loads the images through LinkedImagesWindow.
 */
using System.Windows;
using System.Windows.Controls;

namespace GradFlash
{
    public partial class LinkedImagesCheck : ChildWindow
    {
        public LinkedImagesCheck()
        {
            InitializeComponent();
            // The checkbox starts from the saved setting.
            chkCheckLinkedImages.IsChecked = Settings.Instance.CheckLinkedImages;
        }

        /// <summary>
        /// Static entry point; it does nothing when the setting is off or when there are no
        /// unloaded assets.
        /// </summary>
        public static void Check()
        {
            if (Settings.Instance.CheckLinkedImages)
            {
                if(Storage.UnloadedLinkedImageAssets.Count > 0)
                {
                    LinkedImagesCheck check = new LinkedImagesCheck();
                    check.Show();
                }
            }
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel closes without saving the checkbox state.
            this.DialogResult = false;
        }

        private void YesButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Instance.CheckLinkedImages = chkCheckLinkedImages.IsChecked.Value;
            Settings.Instance.Save();

            LinkedImagesWindow window = new LinkedImagesWindow();
            window.LoadLinkedImages();

            this.DialogResult = true;
        }

        private void NoButton_Click(object sender, RoutedEventArgs e)
        {
            Settings.Instance.CheckLinkedImages = chkCheckLinkedImages.IsChecked.Value;
            Settings.Instance.Save();
            this.DialogResult = false;
        }

    }
}
