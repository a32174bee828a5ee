using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>
    /// Flash card: a front and a back face, and the scores of normal play (Status) and of spaced
    /// review (EF, IV, Iteration, LastViewed, NextView), kept as attributes of its element.
    /// </summary>
    public class Card : EditingBase, ISerialization
    {
        internal const string ElementName = "Card";
        internal const string FaceElementName = "Root";

        const string NewStatus = "New";
        const double DefaultEF = 2.5;
        const int DefaultIV = 2;
        const int DefaultIteration = 1;

        string _status;
        double _ef;
        int _iv;
        int _iteration;
        DateTime? _lastViewed;
        DateTime? _nextView;

        /// <summary>
        /// Wraps a card element; a missing face element is added.
        /// </summary>
        public Card(XElement element, CardSet cardSet)
        {
            StorageElement = element;
            CardSet = cardSet;

            var faces = element.Elements(FaceElementName).ToList();
            while (faces.Count < 2)
            {
                var face = new XElement(FaceElementName);
                element.Add(face);
                faces.Add(face);
            }
            FrontFace = new CardFace(faces[0], this);
            BackFace = new CardFace(faces[1], this);

            _status = (string)element.Attribute("Status") ?? NewStatus;
            _ef = ReadDouble(element, "EF", DefaultEF);
            _iv = ReadInt(element, "IV", DefaultIV);
            _iteration = ReadInt(element, "Iteration", DefaultIteration);
            _lastViewed = ReadDate(element, "LastViewed");
            _nextView = ReadDate(element, "NextView");

            PropertyChanged += Card_PropertyChanged;
        }

        /// <summary>
        /// A new card's element: a text box with a prompt on the front, an empty back.
        /// </summary>
        internal static XElement CreateElement()
        {
            return new XElement(ElementName,
                new XElement(FaceElementName,
                    new XElement(CardFace.RichTextBoxElementName,
                        new XAttribute("Width", "200"),
                        new XAttribute("Height", "100"),
                        new XAttribute("Canvas.Left", "100"),
                        new XAttribute("Canvas.Top", "100"),
                        new XAttribute("BorderThickness", "0"),
                        new XAttribute("Background", "#00FFFFFF"),
                        new XAttribute("VerticalScrollBarVisibility", "Auto"),
                        new XElement("Paragraph",
                            new XElement("Run", new XAttribute("Text", "Click here to add text"))))),
                new XElement(FaceElementName));
        }

        /// <summary>
        /// Keeps the card on the unsaved list while it is dirty.
        /// </summary>
        void Card_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != h.av.arg(12552))
                return;
            if (IsDirty)
            {
                if (!ModifiedItemsContainer.Items.Contains(this))
                    ModifiedItemsContainer.Items.Add(this);
            }
            else
            {
                ModifiedItemsContainer.Items.Remove(this);
            }
        }

        /// <summary>
        /// The set that holds the card.
        /// </summary>
        public CardSet CardSet { get; set; }

        /// <summary>
        /// The card's position in its set (-1 when it is in none).
        /// </summary>
        public int Index
        {
            get { return CardSet == null ? -1 : CardSet.Cards.IndexOf(this); }
        }

        /// <summary>
        /// Tells the views that show the index that it may have changed.
        /// </summary>
        public void UpdateIndex()
        {
            OnPropertyChanged("Index");
        }

        public CardFace FrontFace { get; private set; }

        public CardFace BackFace { get; private set; }

        /// <summary>
        /// Normal play's score: "New", "Missed" or "Correct".
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                if (_status == value)
                    return;
                _status = value;
                Changed("Status");
            }
        }

        /// <summary>
        /// Ease factor of spaced review.
        /// </summary>
        public double EF
        {
            get { return _ef; }
            set
            {
                if (_ef == value)
                    return;
                _ef = value;
                Changed("EF");
            }
        }

        /// <summary>
        /// Interval of spaced review, in days.
        /// </summary>
        public int IV
        {
            get { return _iv; }
            set
            {
                if (_iv == value)
                    return;
                _iv = value;
                Changed("IV");
            }
        }

        /// <summary>
        /// Number of successful reviews in a row, counted from 1.
        /// </summary>
        public int Iteration
        {
            get { return _iteration; }
            set
            {
                if (_iteration == value)
                    return;
                _iteration = value;
                Changed("Iteration");
            }
        }

        public DateTime? LastViewed
        {
            get { return _lastViewed; }
            set
            {
                if (_lastViewed == value)
                    return;
                _lastViewed = value;
                Changed("LastViewed");
                OnPropertyChanged("SpacedStatus");
            }
        }

        public DateTime? NextView
        {
            get { return _nextView; }
            set
            {
                if (_nextView == value)
                    return;
                _nextView = value;
                Changed("NextView");
                OnPropertyChanged("SpacedStatus");
            }
        }

        /// <summary>
        /// Spaced review's state of the card, in the groups review uses: "New" (never viewed),
        /// "Missed" (last answer failed), "Due" (due today or earlier), else "Next review" and
        /// its date.
        /// </summary>
        public string SpacedStatus
        {
            get
            {
                if (!LastViewed.HasValue || !NextView.HasValue)
                    return "New";
                if (LastViewed.Value.Date == NextView.Value.Date)
                    return "Missed";
                if (NextView.Value.Date <= DateTime.Now.Date)
                    return "Due";
                return "Next review " + NextView.Value.ToShortDateString();
            }
        }

        /// <summary>
        /// Writes the scores and the faces into the card's element.
        /// </summary>
        public void Save()
        {
            StorageElement.SetAttributeValue("Status", Status);
            StorageElement.SetAttributeValue("EF", EF.ToString("R", CultureInfo.InvariantCulture));
            StorageElement.SetAttributeValue("IV", IV.ToString(CultureInfo.InvariantCulture));
            StorageElement.SetAttributeValue("Iteration", Iteration.ToString(CultureInfo.InvariantCulture));
            StorageElement.SetAttributeValue("LastViewed", FormatDate(LastViewed));
            StorageElement.SetAttributeValue("NextView", FormatDate(NextView));
            FrontFace.Save();
            BackFace.Save();
        }

        void Changed(string propertyName)
        {
            OnPropertyChanged(propertyName);
            IsDirty = true;
        }

        static string FormatDate(DateTime? date)
        {
            return date.HasValue ? date.Value.ToString("o", CultureInfo.InvariantCulture) : null;
        }

        static DateTime? ReadDate(XElement element, string name)
        {
            DateTime value;
            string text = (string)element.Attribute(name);
            if (text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value))
                return value;
            return null;
        }

        static double ReadDouble(XElement element, string name, double defaultValue)
        {
            double value;
            string text = (string)element.Attribute(name);
            if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                return value;
            return defaultValue;
        }

        static int ReadInt(XElement element, string name, int defaultValue)
        {
            int value;
            string text = (string)element.Attribute(name);
            if (text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                return value;
            return defaultValue;
        }
    }
}
