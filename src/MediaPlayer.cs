/*
 * Content control that shows media from a string id or from a Uri. An id gives a video page that
 * opens a storage stream once it loads, and a file or http Uri gives either a thumbnail
 * placeholder or a fixed-size video page. Each stream opened for an id goes into the static
 * OpenStreams list and is disposed and removed again when the control unloads. The static address
 * helpers decide which Uris get a placeholder, and errors while building Uri content end in a
 * message box with null content.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using VideoPlayer;
using System.Text.RegularExpressions;
using System.IO;

namespace GradFlash
{
    public class MediaPlayer : ContentControl
    {
        /// <summary>
        /// The id or Uri given to a constructor, returned unchanged by Source.
        /// </summary>
        object _source;
        /// <summary>
        /// Set only by the Loaded handler of an id-based page; reset to null on unload.
        /// </summary>
        Stream _fileStream;

        /// <summary>
        /// Shared by all instances: a stream is added when an id-based page loads and removed when
        /// its player unloads.
        /// </summary>
        public static List<Stream> OpenStreams = new List<Stream>();

        /// <summary>
        /// Private, so every instance goes through a constructor that also sets the source and
        /// content.
        /// </summary>
        MediaPlayer()
        {
            Unloaded += MediaPlayer_Unloaded;
        }

        /// <summary>
        /// Plays a file kept in storage under the given id.
        /// </summary>
        public MediaPlayer(string id) : this()
        {
            _source = id;
            Content = CreateContent(_source);
        }

        /// <summary>
        /// Plays the media at the given address.
        /// </summary>
        public MediaPlayer(Uri uri) : this()
        {
            _source = uri;
            Content = CreateContent(_source);
        }

        void MediaPlayer_Unloaded(object sender, RoutedEventArgs e)
        {
            // The null check makes a Uri-based player, or a second unload, do nothing.
            if (_fileStream != null)
            {
                _fileStream.Dispose();
                MediaPlayer.OpenStreams.Remove(_fileStream);
                _fileStream = null;
            }
        }

        public new object Source
        {
            get
            {
                return _source;
            }
        }

        static bool ConvertInvalidYouTubeUri(Uri uri, out Uri newUri)
        {
            if (uri.Host.Contains("youtube.com"))
            {
                Regex regex = new Regex(@"[^/]+/NR/rdonlyres/(.+)/.+/.+", RegexOptions.IgnoreCase);
                MatchCollection matches = regex.Matches(uri.ToString());
                if (matches.Count > 0 && matches[0].Groups.Count > 0)
                {
                    string uploadFileName = matches[0].Groups[1].Value;

                    newUri = new Uri(string.Format("http://download.microsoft.com/download/{0}/MSAV/1/ASX/stream.asx", uploadFileName), UriKind.RelativeOrAbsolute);
                    return true;
                }

            }
            else if (uri.Host.Contains("download.microsoft.com"))
            {
                Regex regex = new Regex(@"[^/]+/download/(.+)/.+/.+/.+", RegexOptions.IgnoreCase);
                MatchCollection matches = regex.Matches(uri.ToString());
                if (matches.Count > 0 && matches[0].Groups.Count > 0)
                {
                    string uploadFileName = matches[0].Groups[1].Value;

                    newUri = new Uri(string.Format("http://download.microsoft.com/download/{0}/MSAV/1/ASX/stream.asx", uploadFileName), UriKind.RelativeOrAbsolute);
                    return true;
                }

            }
            newUri = null;
            return false;
        }

        /// <summary>
        /// Builds Flash embed markup from the path after the host; markup is empty and the result
        /// is false for any other host.
        /// </summary>
        public static bool GetVideoServicesPlayerHTML(Uri uri, out string html)
        {
            if (uri.Host.Contains("vimeo.com"))
            {
                Regex regex = new Regex(@"//[^/]+/(.+)", RegexOptions.IgnoreCase);
                MatchCollection matches = regex.Matches(uri.ToString());
                if (matches.Count > 0 && matches[0].Groups.Count > 0)
                {
                    string videoid = matches[0].Groups[1].Value;

                    html = string.Format(@"<embed src=""http://www.vimeo.com/moogaloop.swf?clip_id={0}&amp;server=vimeo.com&amp;show_title=1&amp;show_byline=1&amp;show_portrait=1&amp;color=00adef&amp;fullscreen=1"" type=""application/x-shockwave-flash"" allowfullscreen=""true"" width=""640"" height=""480""></embed>", videoid);
                    return true;
                }
            }
            html = string.Empty;
            return false;
        }

        /// <summary>
        /// A string goes to a storage-backed page; any other source is cast to Uri, and a cast
        /// failure lands in the catch below and yields null.
        /// </summary>
        FrameworkElement CreateContent(object source)
        {
            FrameworkElement containedElement = null;
            string fileName = source as string;
            if (fileName != null)
            {
                VideoPlayer.Page page = new VideoPlayer.Page();
                page.Tag = fileName;
                // The stream is opened only when the page loads and is kept in _fileStream so the
                // Unloaded handler can dispose it.
                page.Loaded += delegate
                {
                    _fileStream = Storage.OpenMediaFileForReading(fileName);
                    OpenStreams.Add(_fileStream);

                    page.SetSource(_fileStream);
                };

                return page;
            }

            try
            {
                Uri uri = (Uri)source;
                // Relative Uris and other schemes, including https, reach the throw below.
                if (uri.IsAbsoluteUri && (uri.Scheme == "file" || uri.Scheme == "http"))
                {
                    Uri newUri;
                    // Addresses the player HTML is built for get the placeholder too, whose play icon
                    // opens that HTML.
                    if (ConvertInvalidYouTubeUri(uri, out newUri) || GetVideoServicesPlayerHTML(uri, out _))
                    {
                        MediaPlayerPlaceholder elementHolder = new MediaPlayerPlaceholder();
                        elementHolder.Source = uri;
                        // newUri stays null when only the embed markup matched, because the
                        // conversion returned false first.
                        elementHolder.Thumbnail.Source = new BitmapImage { UriSource = newUri };
                        return elementHolder;
                    }
                    else
                    {
                        // Any other file or http address plays directly in a 256 by 192 page.
                        VideoPlayer.Page page = new VideoPlayer.Page { Width = 256, Height = 192, Source = uri };
                        containedElement = page;
                    }
                }
                else
                {
                    throw new Exception("Unsupported Uri Protocol");
                }
            }
            catch (Exception ex)
            {
                // After the full exception text is shown, the method returns null and the player
                // has no content.
                MessageBox.Show(ex.ToString());
            }
            return containedElement;
        }

    }
}
