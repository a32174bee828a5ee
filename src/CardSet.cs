using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>
    /// Flash card set: a named, ordered list of cards inside a card group.
    /// </summary>
    public class CardSet : EditingBase, ISerialization
    {
        readonly List<Card> _cards = new List<Card>();
        bool _isLoaded;

        /// <summary>
        /// Wraps a set element; the name is read from it without marking the set dirty.
        /// </summary>
        public CardSet(XElement element, CardGroup cardGroup)
        {
            StorageElement = element;
            CardGroup = cardGroup;
            Name = (string)element.Attribute(h.av.arg(12606));
            IsDirty = false;
            PropertyChanged += CardSet_PropertyChanged;
        }

        /// <summary>
        /// Keeps the set on the unsaved list while it is dirty.
        /// </summary>
        void CardSet_PropertyChanged(object sender, PropertyChangedEventArgs e)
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
        /// The group that holds the set.
        /// </summary>
        public CardGroup CardGroup { get; private set; }

        /// <summary>
        /// The cards in their order. Card elements added to the set's element by other code (an
        /// import) join the list the next time it is read.
        /// </summary>
        public IList<Card> Cards
        {
            get
            {
                var known = new HashSet<XElement>(_cards.Select(card => card.StorageElement));
                foreach (var element in StorageElement.Elements(Card.ElementName).ToList())
                {
                    if (!known.Contains(element))
                        _cards.Add(new Card(element, this));
                }
                return _cards;
            }
        }

        /// <summary>
        /// True while the set is the one shown for editing.
        /// </summary>
        public bool IsLoaded
        {
            get { return _isLoaded; }
            set
            {
                if (_isLoaded == value)
                    return;
                _isLoaded = value;
                OnPropertyChanged("IsLoaded");
            }
        }

        /// <summary>
        /// Appends a new card: a text box with a prompt on the front, an empty back.
        /// </summary>
        public Card AddCard()
        {
            var element = Card.CreateElement();
            var card = new Card(element, this);
            hq(card, Cards.Count, false);
            card.IsDirty = true;
            return card;
        }

        /// <summary>
        /// Takes the card out of the set, and its element out of the set's element.
        /// </summary>
        public void RemoveCard(Card card)
        {
            var cards = Cards;
            if (!cards.Remove(card))
                return;

            // While a drag inserts a card at its new place before the old entry is removed, the
            // card is listed twice; its element then follows the entry that stays.
            int index = cards.IndexOf(card);
            if (index >= 0)
                PlaceElement(card, index);
            else if (card.StorageElement.Parent == StorageElement)
                card.StorageElement.Remove();

            Storage.IsDirty = true;
            UpdateIndexes();
        }

        /// <summary>
        /// Inserts the card at the index (the end when the index is out of range) and its element at
        /// the matching place in the set's element; the element leaves its old parent first. A moved
        /// card (one that comes from another set) is marked dirty, so it is saved with its new set.
        /// </summary>
        public void hq(Card card, int index, bool move)
        {
            var cards = Cards;
            if (index < 0 || index > cards.Count)
                index = cards.Count;
            cards.Insert(index, card);
            card.CardSet = this;
            PlaceElement(card, index);
            if (move)
                card.IsDirty = true;
            Storage.IsDirty = true;
            UpdateIndexes();
        }

        /// <summary>
        /// Detaches the set's element from its group.
        /// </summary>
        public void OnRemove()
        {
            StorageElement.Remove();
            IsDirty = false;
        }

        /// <summary>
        /// Writes the name; the cards live inside the set's element.
        /// </summary>
        public void Save()
        {
            StorageElement.SetAttributeValue(h.av.arg(12606), Name);
        }

        /// <summary>
        /// Puts the card's element after the element of the nearest card listed before it, or
        /// before the first card element when none is.
        /// </summary>
        void PlaceElement(Card card, int index)
        {
            var element = card.StorageElement;
            if (element.Parent != null)
                element.Remove();

            XElement previous = null;
            for (int i = index - 1; i >= 0 && previous == null; i--)
            {
                var other = _cards[i];
                if (other != card && other.StorageElement.Parent == StorageElement)
                    previous = other.StorageElement;
            }

            if (previous != null)
            {
                previous.AddAfterSelf(element);
                return;
            }

            var first = StorageElement.Elements(Card.ElementName).FirstOrDefault();
            if (first != null)
                first.AddBeforeSelf(element);
            else
                StorageElement.Add(element);
        }

        void UpdateIndexes()
        {
            foreach (var card in _cards.Distinct().ToList())
                card.UpdateIndex();
        }
    }
}
