// Stand-in for Silverlight 4's Image, MediaElement and WebBrowser: they keep what they are given (an image source,
// a media address or stream, a page as a string); nothing is decoded, played or shown.
using System.IO;
using System.Windows.Media;

namespace System.Windows.Controls;

public sealed class Image : FrameworkElement
{
    public ImageSource Source { get; set; }
    public Stretch Stretch { get; set; } = Stretch.Uniform;
}

public sealed class MediaElement : FrameworkElement
{
    Uri _source;

    // An address to play; setting one drops a stream given to SetSource.
    public Uri Source
    {
        get => _source;
        set
        {
            _source = value;
            SourceStream = null;
            IsPlaying = false;
        }
    }

    internal Stream SourceStream { get; private set; }
    internal bool IsPlaying { get; private set; }

    public void SetSource(Stream stream)
    {
        Source = null;
        SourceStream = stream ?? throw new ArgumentNullException(nameof(stream));
    }

    public void Play() => IsPlaying = true;
}

public sealed class WebBrowser : FrameworkElement
{
    internal string DocumentString { get; private set; }

    public void NavigateToString(string text) => DocumentString = text;
}
