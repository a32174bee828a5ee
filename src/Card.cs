/*
 * Wraps one Card XML element. The constructor makes sure the element has two Root children for the
 * faces and reads the play and spaced-review scores from attributes, falling back to defaults. The
 * values live in fields until Save writes them back with the faces. Every setter goes through
 * Change, which raises the property change and marks the card dirty only when the value really
 * differs. The card is handed to ListWhileDirty when it is built.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using static System.Globalization.CultureInfo;
using static System.Globalization.NumberStyles;

namespace GradFlash
{
    /// <summary>Flash card: two faces, and the scores of normal play and spaced review as attributes.</summary>
    public class Card : EditingBase, ISerialization
    {
        string _status;
        double _ef;
        int _iv, _iteration;
        DateTime? _lastViewed, _nextView;

        public Card(XElement element, CardSet cardSet)
        {
            StorageElement = element;
            CardSet = cardSet;
            // A card missing a face gets an empty Root, so both faces always exist; any Root after
            // the second is ignored.
            while (element.Elements("Root").Count() < 2)
                element.Add(new XElement("Root"));
            var faces = element.Elements("Root").ToList();
            FrontFace = new CardFace(faces[0], this);
            BackFace = new CardFace(faces[1], this);
            // A missing or unparseable value gets its default: Status "New", EF 2.5, IV 2,
            // Iteration 1, and null dates.
            _status = (string)element.Attribute("Status") ?? "New";
            _ef = double.TryParse((string)element.Attribute("EF"), Float, InvariantCulture, out var ef) ? ef : 2.5;
            _iv = ReadInt(element, "IV", 2);
            _iteration = ReadInt(element, "Iteration", 1);
            _lastViewed = ReadDate(element, "LastViewed");
            _nextView = ReadDate(element, "NextView");
            ListWhileDirty(this);
        }

        public CardSet CardSet { get; set; }

        /// <summary>
        /// IndexOf gives the first entry, or -1 when the card is not in the set. UpdateIndex only
        /// raises the change so that bindings read it again.
        /// </summary>
        public int Index => CardSet == null ? -1 : CardSet.Cards.IndexOf(this);

        public void UpdateIndex() => OnPropertyChanged("Index");

        public CardFace FrontFace { get; private set; }

        public CardFace BackFace { get; private set; }

        /// <summary>"New", "Missed" or "Correct".</summary>
        public string Status { get => _status; set => Change(ref _status, value); }

        public double EF { get => _ef; set => Change(ref _ef, value); }

        /// <summary>Days to the next review.</summary>
        public int IV { get => _iv; set => Change(ref _iv, value); }

        public int Iteration { get => _iteration; set => Change(ref _iteration, value); }

        /// <summary>
        /// SpacedStatus depends on both dates, so it is raised only when one of them actually
        /// changes.
        /// </summary>
        public DateTime? LastViewed { get => _lastViewed; set { if (Change(ref _lastViewed, value)) OnPropertyChanged("SpacedStatus"); } }

        public DateTime? NextView { get => _nextView; set { if (Change(ref _nextView, value)) OnPropertyChanged("SpacedStatus"); } }

        public string SpacedStatus
        {
            get
            {
                if (!LastViewed.HasValue || !NextView.HasValue)
                    return "New";
                // A card viewed and scheduled on the same day reads as Missed. For example, a card
                // last viewed three days ago and due tomorrow shows "Next review" with tomorrow's
                // short date; once that day arrives it shows Due.
                if (LastViewed.Value.Date == NextView.Value.Date)
                    return "Missed";
                if (NextView.Value.Date <= DateTime.Now.Date)
                    return "Due";
                return "Next review " + NextView.Value.ToShortDateString();
            }
        }

        public void Save()
        {
            StorageElement.SetAttributeValue("Status", Status);
            StorageElement.SetAttributeValue("EF", EF.ToString("R", InvariantCulture));
            StorageElement.SetAttributeValue("IV", IV.ToString(InvariantCulture));
            StorageElement.SetAttributeValue("Iteration", Iteration.ToString(InvariantCulture));
            // A null date removes the attribute. The "o" format round-trips through ReadDate's
            // RoundtripKind parse.
            StorageElement.SetAttributeValue("LastViewed", LastViewed?.ToString("o", InvariantCulture));
            StorageElement.SetAttributeValue("NextView", NextView?.ToString("o", InvariantCulture));
            FrontFace.Save();
            BackFace.Save();
        }

        bool Change<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            // When Set reports no change, the card stays clean and false goes back to the setter.
            if (!Set(ref field, value, propertyName))
                return false;
            IsDirty = true;
            return true;
        }

        static int ReadInt(XElement element, string name, int defaultValue) =>
            int.TryParse((string)element.Attribute(name), Integer, InvariantCulture, out var value) ? value : defaultValue;

        static DateTime? ReadDate(XElement element, string name) =>
            DateTime.TryParse((string)element.Attribute(name), InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out var value) ? value : (DateTime?)null;
    }
}
