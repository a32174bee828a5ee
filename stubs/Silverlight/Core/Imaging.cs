// Stand-in for Silverlight 4's System.Windows.Media.Imaging: BitmapSource, BitmapImage. They keep
// their source (address or bytes); nothing is decoded.
using System.IO;

namespace System.Windows.Media.Imaging;

public abstract class BitmapSource : ImageSource
{
    internal byte[] SourceBytes { get; private set; }

    public void SetSource(Stream streamSource)
    {
        var copy = new MemoryStream();
        streamSource.CopyTo(copy);
        SourceBytes = copy.ToArray();
    }
}

public sealed class BitmapImage : BitmapSource
{

    public BitmapImage() { }

    public BitmapImage(Uri uriSource) => UriSource = uriSource;

    public Uri UriSource { get; set; }
}
