// Stand-in for the Silverlight 4 SDK's Page (a UserControl a navigation frame shows) and NavigationEventArgs.
// No frame navigates here; the internal NavigatedTo does what a frame does on arrival.
using System.Windows.Navigation;

namespace System.Windows.Navigation
{
    public sealed class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(Uri uri) => Uri = uri;

        public Uri Uri { get; }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        internal void NavigatedTo(Uri uri) => OnNavigatedTo(new NavigationEventArgs(uri));
    }
}
