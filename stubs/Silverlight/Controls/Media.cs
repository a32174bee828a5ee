// Stand-in for Silverlight 4's Image, MediaElement and WebBrowser: they keep what they are given (an image source,
// a media address, a page as a string); nothing is decoded, played or shown.
using System.Windows.Media;

namespace System.Windows.Controls;

public sealed class Image : FrameworkElement
{
    public ImageSource Source { get; set; }
    public Stretch Stretch { get; set; }
}

public sealed class MediaElement : FrameworkElement
{
    public Uri Source { get; set; }

    public void Play()
    {
    }
}

public sealed class WebBrowser : FrameworkElement
{
    internal string DocumentString { get; private set; }

    public void NavigateToString(string text) => DocumentString = text;
}
