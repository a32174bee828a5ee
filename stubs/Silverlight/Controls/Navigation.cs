// Stand-in for the Silverlight 4 SDK's navigation pieces the code uses: System.Windows.Controls.Page
// (a UserControl shown by a navigation frame) and System.Windows.Navigation.NavigationEventArgs and
// NavigationMode. No frame navigates here; OnNavigatedTo/From run only when something calls them.
using System;

namespace System.Windows.Navigation
{
    public enum NavigationMode
    {
        New = 0,
        Back = 1,
        Forward = 2,
        Refresh = 3,
    }

    public sealed class NavigationEventArgs : EventArgs
    {
        internal NavigationEventArgs(object content, Uri uri)
        {
            Content = content;
            Uri = uri;
        }

        public object Content { get; }

        public Uri Uri { get; }
    }
}

namespace System.Windows.Controls
{
    using System.Windows.Navigation;

    public class Page : UserControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(Page), null);

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        protected virtual void OnNavigatedTo(NavigationEventArgs e)
        {
        }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e)
        {
        }

        /// <summary>What a frame does on arrival at this page (no frame exists here; for tests).</summary>
        internal void NavigatedTo(Uri uri)
        {
            OnNavigatedTo(new NavigationEventArgs(this, uri));
        }
    }
}
