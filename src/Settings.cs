/*
 * Holds the user's settings in one instance, created on first use, whose properties raise
 * PropertyChanged through Set only when a value changes. Reload reads Settings.xml through
 * StorageSystem and treats a missing or unreadable file as empty. Apply then turns each attribute
 * into a property or into its default, and Save writes all six properties back as attributes.
 * Background brushes are stored as two ARGB hex colours and are rebuilt as vertical two-stop
 * gradients. Reset applies the defaults and saves them at once.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>The user's settings in Settings.xml; defaults stand in for a missing file or value.</summary>
    public class Settings : INotifyPropertyChanged
    {
        const string FileName = "Settings.xml";

        /// <summary>
        /// The constructor is private, so Instance is the only way to get a Settings.
        /// </summary>
        static Settings _instance;

        bool _playMode, _autoPrompt, _checkLinkedImages;
        int _advanceDelay;
        Brush _cardFrontBackground, _cardBackBackground;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Reload runs here so every property holds a file value or a default before Instance
        /// returns.
        /// </summary>
        Settings() => Reload();

        public static Settings Instance => _instance ?? (_instance = new Settings());

        /// <summary>True for normal play (New / Missed / Correct), false for spaced review.</summary>
        public bool PlayMode { get => _playMode; set => Set(ref _playMode, value); }

        /// <summary>True to ask for the answer after each card is shown.</summary>
        public bool AutoPrompt { get => _autoPrompt; set => Set(ref _autoPrompt, value); }

        /// <summary>Seconds before play advances on its own.</summary>
        public int AdvanceDelay { get => _advanceDelay; set => Set(ref _advanceDelay, value); }

        /// <summary>True to ask at start whether linked images not stored yet are to be loaded.</summary>
        public bool CheckLinkedImages { get => _checkLinkedImages; set => Set(ref _checkLinkedImages, value); }

        public Brush CardFrontBackground { get => _cardFrontBackground; set => Set(ref _cardFrontBackground, value); }

        public Brush CardBackBackground { get => _cardBackBackground; set => Set(ref _cardBackBackground, value); }

        public void Save()
        {
            // Brushes are stored as text from FormatGradient; for example, a white to opaque red
            // gradient becomes "#FFFFFFFF #FFFF0000".
            var element = new XElement("Settings",
                new XAttribute("PlayMode", PlayMode),
                new XAttribute("AutoPrompt", AutoPrompt),
                new XAttribute("AdvanceDelay", AdvanceDelay),
                new XAttribute("CheckLinkedImages", CheckLinkedImages),
                new XAttribute("CardFrontBackground", FormatGradient(CardFrontBackground)),
                new XAttribute("CardBackBackground", FormatGradient(CardBackBackground)));
            using (var stream = new StorageSystem().OpenFileForWriting(FileName))
                element.Save(stream);
        }

        /// <summary>Reads the settings from their file again, dropping unsaved changes.</summary>
        public void Reload()
        {
            XElement element = null;
            var storage = new StorageSystem();
            try
            {
                if (storage.FileExists(FileName))
                {
                    using (var stream = storage.OpenFileForReading(FileName))
                        element = XElement.Load(stream);
                }
            }
            catch (Exception)
            {
                // An unreadable file counts as missing.
            }
            // A null element, from a missing or failed file, gives every property its default.
            Apply(element);
        }

        public void Reset()
        {
            Apply(null);
            Save();
        }

        /// <summary>Sets every property from the element, or to its default; the brushes are new ones.</summary>
        void Apply(XElement element)
        {
            // Read yields null when the element or the attribute is missing. Every TryParse below
            // fails on null, which sends that setting to its default.
            string Read(string name) => (string)element?.Attribute(name);
            bool value;
            // This defaults to true: only a parsed "false" turns it off. AutoPrompt is the reverse
            // and is true only when "true" parses.
            PlayMode = !bool.TryParse(Read("PlayMode"), out value) || value;
            AutoPrompt = bool.TryParse(Read("AutoPrompt"), out value) && value;
            // A zero, negative or unparsable delay falls back to 5 seconds.
            AdvanceDelay = int.TryParse(Read("AdvanceDelay"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var delay) && delay > 0 ? delay : 5;
            CheckLinkedImages = !bool.TryParse(Read("CheckLinkedImages"), out value) || value;
            CardFrontBackground = Gradient(Read("CardFrontBackground"), Color.FromArgb(0xFF, 0xAD, 0xD8, 0xE6));
            CardBackBackground = Gradient(Read("CardBackBackground"), Color.FromArgb(0xFF, 0xFF, 0xFF, 0xE0));
        }

        /// <summary>A vertical gradient of the colours in the text ("#AARRGGBB #AARRGGBB"), else white to stop.</summary>
        static Brush Gradient(string text, Color stop)
        {
            Color start = Colors.White;
            var parts = (text ?? "").Split(' ');
            // Both colours must parse, or the default pair of white to the given stop colour
            // stays. For example, "#FF000000" alone splits into one part and is ignored.
            if (parts.Length == 2 && ParseColor(parts[0]) is Color first && ParseColor(parts[1]) is Color second)
            {
                start = first;
                stop = second;
            }
            // Both points at x 0.5 run the gradient straight from top to bottom.
            return new LinearGradientBrush
            {
                StartPoint = new Point(0.5, 0),
                EndPoint = new Point(0.5, 1),
                GradientStops = { new GradientStop { Color = start, Offset = 0 }, new GradientStop { Color = stop, Offset = 1 } }
            };
        }

        static string FormatGradient(Brush brush)
        {
            var gradient = brush as LinearGradientBrush;
            if (gradient == null || gradient.GradientStops.Count < 2)
                return null;
            // Only the first two stops are written; Gradient rebuilds exactly two.
            return FormatColor(gradient.GradientStops[0].Color) + " " + FormatColor(gradient.GradientStops[1].Color);
        }

        /// <summary>
        /// The result is always nine characters, '#' and two hex digits each for alpha, red, green
        /// and blue, which is the form ParseColor reads back.
        /// </summary>
        internal static string FormatColor(Color color) =>
            string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", color.A, color.R, color.G, color.B);

        static Color? ParseColor(string text)
        {
            uint value;
            // The text needs exactly '#' and eight hex digits. For example, "#FF102030" parses to
            // 0xFF102030, which the shifts split into A=0xFF, R=0x10, G=0x20, B=0x30.
            if (text.Length != 9 || text[0] != '#' || !uint.TryParse(text.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
                return null;
            return Color.FromArgb((byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value);
        }

        void Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values return early, so no PropertyChanged is raised for them.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            // CallerMemberName fills propertyName with the calling property's name.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
