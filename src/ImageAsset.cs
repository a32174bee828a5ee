using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GradFlash
{
    /// <summary>
    /// An image on a card face: the file stored under FileName (Media/name), or else the image
    /// at the address Url.
    /// </summary>
    public class ImageAsset : ContentControl
    {
        public ImageAsset(string url, string name)
        {
            Url = url;
            FileName = name;
            Content = new Image { Source = LoadSource(), Stretch = Stretch.Uniform };
        }

        /// <summary>
        /// The image's address, or null for an imported file.
        /// </summary>
        public string Url { get; private set; }

        /// <summary>
        /// The name of the stored file, or null.
        /// </summary>
        public string FileName { get; private set; }

        ImageSource LoadSource()
        {
            if (FileName != null)
            {
                Stream stream = OpenStoredFile();
                if (stream != null)
                {
                    using (stream)
                    {
                        BitmapImage image = new BitmapImage();
                        image.SetSource(stream);
                        return image;
                    }
                }
            }

            if (!string.IsNullOrEmpty(Url))
                return new BitmapImage(new Uri(Url, UriKind.RelativeOrAbsolute));

            return null;
        }

        /// <summary>
        /// Null when no file is stored under FileName (a linked image not loaded yet).
        /// </summary>
        Stream OpenStoredFile()
        {
            try
            {
                return Storage.OpenDataFileForReading(FileName);
            }
            catch (IOException)
            {
                return null;
            }
            catch (IsolatedStorageException)
            {
                return null;
            }
            catch (ArgumentException)
            {
                return null;
            }
        }
    }
}
