// Stand-in for the VideoPlayer control library's VideoPlayer.Page: a UserControl holding a
// MediaElement that plays an address (Source) or a stream (SetSource). No registry serves the
// library; this one keeps the source in its MediaElement and plays nothing.
using System;
using System.IO;
using System.Windows.Controls;

namespace VideoPlayer
{
    public class Page : UserControl
    {
        readonly MediaElement _media;

        public Page()
        {
            _media = new MediaElement();
            Content = _media;
        }

        /// <summary>The player's media element.</summary>
        internal MediaElement Media => _media;

        public Uri Source
        {
            get => _media.Source;
            set => _media.Source = value;
        }

        public void SetSource(Stream stream)
        {
            _media.SetSource(stream);
        }
    }
}
