using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>
    /// The user's settings, kept in a small XML file in isolated storage; defaults stand in for a
    /// missing file or a missing value.
    /// </summary>
    public class Settings : INotifyPropertyChanged
    {
        const string FileName = "Settings.xml";

        static Settings _instance;

        bool _playMode;
        bool _autoPrompt;
        int _advanceDelay;
        bool _checkLinkedImages;
        Brush _cardFrontBackground;
        Brush _cardBackBackground;

        public event PropertyChangedEventHandler PropertyChanged;

        Settings()
        {
            Read();
        }

        public static Settings Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new Settings();
                return _instance;
            }
        }

        /// <summary>
        /// True for normal play (New / Missed / Correct), false for spaced review.
        /// </summary>
        public bool PlayMode
        {
            get { return _playMode; }
            set { if (_playMode != value) { _playMode = value; OnPropertyChanged("PlayMode"); } }
        }

        /// <summary>
        /// True to ask for the answer after each card is shown.
        /// </summary>
        public bool AutoPrompt
        {
            get { return _autoPrompt; }
            set { if (_autoPrompt != value) { _autoPrompt = value; OnPropertyChanged("AutoPrompt"); } }
        }

        /// <summary>
        /// Seconds before play advances on its own.
        /// </summary>
        public int AdvanceDelay
        {
            get { return _advanceDelay; }
            set { if (_advanceDelay != value) { _advanceDelay = value; OnPropertyChanged("AdvanceDelay"); } }
        }

        /// <summary>
        /// True to ask at start whether linked images that are not stored yet are to be loaded.
        /// </summary>
        public bool CheckLinkedImages
        {
            get { return _checkLinkedImages; }
            set { if (_checkLinkedImages != value) { _checkLinkedImages = value; OnPropertyChanged("CheckLinkedImages"); } }
        }

        /// <summary>
        /// Background of the card fronts: a linear gradient of two stops.
        /// </summary>
        public Brush CardFrontBackground
        {
            get { return _cardFrontBackground; }
            set { if (_cardFrontBackground != value) { _cardFrontBackground = value; OnPropertyChanged("CardFrontBackground"); } }
        }

        /// <summary>
        /// Background of the card backs: a linear gradient of two stops.
        /// </summary>
        public Brush CardBackBackground
        {
            get { return _cardBackBackground; }
            set { if (_cardBackBackground != value) { _cardBackBackground = value; OnPropertyChanged("CardBackBackground"); } }
        }

        /// <summary>
        /// Writes the settings to their file.
        /// </summary>
        public void Save()
        {
            var element = new XElement("Settings",
                new XAttribute("PlayMode", PlayMode),
                new XAttribute("AutoPrompt", AutoPrompt),
                new XAttribute("AdvanceDelay", AdvanceDelay),
                new XAttribute("CheckLinkedImages", CheckLinkedImages),
                new XAttribute("CardFrontBackground", FormatGradient(CardFrontBackground)),
                new XAttribute("CardBackBackground", FormatGradient(CardBackBackground)));

            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Create, FileAccess.Write, store))
                element.Save(stream);
        }

        /// <summary>
        /// Reads the settings from their file again, dropping changes that were not saved.
        /// </summary>
        public void Reload()
        {
            Read();
        }

        /// <summary>
        /// Puts back the default settings and saves them.
        /// </summary>
        public void Reset()
        {
            Apply(null);
            Save();
        }

        void Read()
        {
            XElement element = null;
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (store.FileExists(FileName))
                    {
                        using (var stream = new IsolatedStorageFileStream(FileName, FileMode.Open, FileAccess.Read, store))
                            element = XElement.Load(stream);
                    }
                }
            }
            catch (Exception)
            {
                // An unreadable file counts as missing: the defaults apply.
                element = null;
            }
            Apply(element);
        }

        /// <summary>
        /// Sets every property from the element, or to its default where the element (or the
        /// value) is missing; new brushes are made, so colours changed in place are dropped.
        /// </summary>
        void Apply(XElement element)
        {
            PlayMode = ReadBool(element, "PlayMode", true);
            AutoPrompt = ReadBool(element, "AutoPrompt", false);
            int delay;
            string delayText = element == null ? null : (string)element.Attribute("AdvanceDelay");
            AdvanceDelay = delayText != null && int.TryParse(delayText, NumberStyles.Integer, CultureInfo.InvariantCulture, out delay) && delay > 0 ? delay : 5;
            CheckLinkedImages = ReadBool(element, "CheckLinkedImages", true);
            CardFrontBackground = ReadGradient(element, "CardFrontBackground", Colors.White, Color.FromArgb(0xFF, 0xAD, 0xD8, 0xE6));
            CardBackBackground = ReadGradient(element, "CardBackBackground", Colors.White, Color.FromArgb(0xFF, 0xFF, 0xFF, 0xE0));
        }

        static bool ReadBool(XElement element, string name, bool defaultValue)
        {
            bool value;
            string text = element == null ? null : (string)element.Attribute(name);
            return text != null && bool.TryParse(text, out value) ? value : defaultValue;
        }

        static Brush ReadGradient(XElement element, string name, Color defaultStart, Color defaultStop)
        {
            Color start = defaultStart;
            Color stop = defaultStop;
            string text = element == null ? null : (string)element.Attribute(name);
            if (text != null)
            {
                var parts = text.Split(' ');
                Color first, second;
                if (parts.Length == 2 && TryParseColor(parts[0], out first) && TryParseColor(parts[1], out second))
                {
                    start = first;
                    stop = second;
                }
            }
            return MakeGradient(start, stop);
        }

        static Brush MakeGradient(Color start, Color stop)
        {
            var brush = new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1)
            };
            brush.GradientStops.Add(new GradientStop { Color = start, Offset = 0 });
            brush.GradientStops.Add(new GradientStop { Color = stop, Offset = 1 });
            return brush;
        }

        static string FormatGradient(Brush brush)
        {
            var gradient = brush as LinearGradientBrush;
            if (gradient == null || gradient.GradientStops.Count < 2)
                return null;
            return FormatColor(gradient.GradientStops[0].Color) + " " + FormatColor(gradient.GradientStops[1].Color);
        }

        internal static string FormatColor(Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);
        }

        internal static bool TryParseColor(string text, out Color color)
        {
            color = Colors.Transparent;
            uint value;
            if (text == null || text.Length != 9 || text[0] != '#'
                || !uint.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                return false;
            color = Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
            return true;
        }

        void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
