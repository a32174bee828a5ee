using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GradFlash
{
    /// <summary>An image on a card face: the file stored as Media/FileName, else the image at Url.</summary>
    public class ImageAsset : ContentControl
    {
        public ImageAsset(string url, string name)
        {
            Url = url;
            FileName = name;
            Content = new Image { Source = LoadSource(), Stretch = Stretch.Uniform };
        }

        public string Url { get; private set; }

        /// <summary>The stored file's name, or null.</summary>
        public string FileName { get; private set; }

        ImageSource LoadSource()
        {
            Stream stream = null;
            try
            {
                if (FileName != null)
                    stream = Storage.OpenMediaFileForReading(FileName);
            }
            catch (Exception e) when (e is IOException || e is IsolatedStorageException || e is ArgumentException)
            {
                // Not stored (a linked image not loaded yet): the address is shown.
            }

            if (stream != null)
            {
                using (stream)
                {
                    BitmapImage image = new BitmapImage();
                    image.SetSource(stream);
                    return image;
                }
            }
            return string.IsNullOrEmpty(Url) ? null : new BitmapImage(new Uri(Url, UriKind.RelativeOrAbsolute));
        }
    }
}
