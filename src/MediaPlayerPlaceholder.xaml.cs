/*
 * Shows a play icon that, when clicked, opens an 800x600 child window with a web browser hosting
 * HTML from MediaPlayer.GetVideoServicesPlayerHTML for Source. No window opens when that call
 * returns false.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GradFlash
{
    public partial class MediaPlayerPlaceholder : UserControl
    {
        public MediaPlayerPlaceholder()
        {
            InitializeComponent();
        }

        public Uri Source { get; set; }

        private void PlayIcon_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Marks the click handled so it does not bubble to parent elements.
            e.Handled = true;
            if (MediaPlayer.GetVideoServicesPlayerHTML(this.Source, out string html))
            {
                WebBrowser webBrowser = new WebBrowser();
                // Navigation waits until the browser has loaded inside the child window.
                webBrowser.Loaded += (s1, e1) =>
                {
                    webBrowser.NavigateToString(html);
                };
                
                ChildWindow childWindow = new ChildWindow()
                {
                    Content = webBrowser,
                    Width = 800.0,
                    Height = 600
                };

                // On close, the browser loads an empty document, which replaces the player page.
                childWindow.Closed += (b, c) =>
                {
                    ChildWindow cw = b as ChildWindow;
                    ((cw.Content) as WebBrowser).NavigateToString(String.Empty);
                };
                childWindow.Show();
            }
        }
    }
}
