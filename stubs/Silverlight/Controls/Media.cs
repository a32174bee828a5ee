// Stand-in for Silverlight 4's System.Windows.Controls.Image, MediaElement and WebBrowser. They
// keep what they are given (an image source, a media source or stream, a page or string) and
// raise their events; nothing is decoded, played or shown.
using System;
using System.IO;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class Image : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(ImageSource), typeof(Image), null);
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(Image), new PropertyMetadata(Stretch.Uniform));

        public ImageSource Source
        {
            get => (ImageSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }
    }

    public enum MediaElementState
    {
        Closed = 0,
        Opening = 1,
        Buffering = 2,
        Playing = 3,
        Paused = 4,
        Stopped = 5,
    }

    public sealed class MediaElement : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(MediaElement), new PropertyMetadata(null, OnSourceChanged));
        public static readonly DependencyProperty AutoPlayProperty =
            DependencyProperty.Register("AutoPlay", typeof(bool), typeof(MediaElement), new PropertyMetadata(true));
        public static readonly DependencyProperty StretchProperty =
            DependencyProperty.Register("Stretch", typeof(Stretch), typeof(MediaElement), new PropertyMetadata(Stretch.Uniform));
        public static readonly DependencyProperty VolumeProperty =
            DependencyProperty.Register("Volume", typeof(double), typeof(MediaElement), new PropertyMetadata(0.5));
        public static readonly DependencyProperty IsMutedProperty =
            DependencyProperty.Register("IsMuted", typeof(bool), typeof(MediaElement), new PropertyMetadata(false));

        Stream _stream;
        MediaElementState _state = MediaElementState.Closed;

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public Stretch Stretch
        {
            get => (Stretch)GetValue(StretchProperty);
            set => SetValue(StretchProperty, value);
        }

        public double Volume
        {
            get => (double)GetValue(VolumeProperty);
            set => SetValue(VolumeProperty, value);
        }

        public bool IsMuted
        {
            get => (bool)GetValue(IsMutedProperty);
            set => SetValue(IsMutedProperty, value);
        }

        /// <summary>The stream given to SetSource (kept, never read).</summary>
        internal Stream SourceStream => _stream;

        public MediaElementState CurrentState => _state;

        public event RoutedEventHandler CurrentStateChanged;

        public void SetSource(Stream stream)
        {
            if (stream == null)
                throw new ArgumentNullException(nameof(stream));
            _stream = stream;
            ClearValue(SourceProperty);
            Opened();
        }

        public void Play()
        {
            SetState(MediaElementState.Playing);
        }

        public void Pause()
        {
            SetState(MediaElementState.Paused);
        }

        public void Stop()
        {
            SetState(MediaElementState.Stopped);
        }

        static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MediaElement media = (MediaElement)d;
            if (e.NewValue != null)
            {
                media._stream = null;
                media.Opened();
            }
        }

        void Opened()
        {
            SetState(AutoPlay ? MediaElementState.Playing : MediaElementState.Stopped);
        }

        void SetState(MediaElementState state)
        {
            if (_state == state)
                return;
            _state = state;
            CurrentStateChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    public sealed class WebBrowser : FrameworkElement
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(WebBrowser), null);

        /// <summary>The string last given to NavigateToString (null after Navigate to an address).</summary>
        internal string DocumentString { get; private set; }

        public Uri Source
        {
            get => (Uri)GetValue(SourceProperty);
            set => Navigate(value);
        }

        public void Navigate(Uri source)
        {
            DocumentString = null;
            SetValue(SourceProperty, source);
        }

        public void NavigateToString(string text)
        {
            DocumentString = text;
            SetValue(SourceProperty, null);
        }
    }
}
