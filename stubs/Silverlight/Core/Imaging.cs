// Stand-in for Silverlight 4's System.Windows.Media.Imaging: BitmapSource, BitmapImage. They keep
// their address; a stream source is not kept; nothing is decoded.
using System.IO;

namespace System.Windows.Media.Imaging;

public abstract class BitmapSource : ImageSource
{
    public void SetSource(Stream streamSource)
    {
    }
}

public sealed class BitmapImage : BitmapSource
{
    public BitmapImage() { }

    public BitmapImage(Uri uriSource) => UriSource = uriSource;

    public Uri UriSource { get; set; }
}
