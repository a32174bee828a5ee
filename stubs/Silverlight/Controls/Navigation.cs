// Stand-in for the Silverlight 4 SDK's Page (a UserControl a navigation frame shows) and NavigationEventArgs.
// No frame navigates here, so OnNavigatedTo is never called.
using System.Windows.Navigation;

namespace System.Windows.Navigation
{
    public sealed class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs()
        {
        }
    }
}

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }
    }
}
