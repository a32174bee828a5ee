using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>Flash card set: a named, ordered list of cards inside a card group.</summary>
    public class CardSet : EditingBase, ISerialization
    {
        readonly List<Card> _cards = new List<Card>();
        bool _isLoaded;

        public CardSet(XElement element, CardGroup cardGroup)
        {
            StorageElement = element;
            CardGroup = cardGroup;
            Name = (string)element.Attribute(h.av.arg(12606));
            IsDirty = false;
            ListWhileDirty(this);
        }

        public CardGroup CardGroup { get; private set; }

        /// <summary>The cards in their order; card elements added by an import join the list here.</summary>
        public IList<Card> Cards
        {
            get
            {
                foreach (var element in StorageElement.Elements("Card").Except(_cards.Select(card => card.StorageElement)).ToList())
                    _cards.Add(new Card(element, this));
                return _cards;
            }
        }

        /// <summary>True while the set is the one shown for editing.</summary>
        public bool IsLoaded { get => _isLoaded; set => Set(ref _isLoaded, value); }

        public Card AddCard()
        {
            var card = new Card(XElement.Parse("<Card><Root><RichTextBox Width='200' Height='100' Canvas.Left='100' Canvas.Top='100' BorderThickness='0' Background='#00FFFFFF' VerticalScrollBarVisibility='Auto'><Paragraph><Run Text='Click here to add text'/></Paragraph></RichTextBox></Root><Root/></Card>"), this);
            InsertCard(card, Cards.Count, false);
            card.IsDirty = true;
            return card;
        }

        /// <summary>Removes the card's entry at the index, else its first entry.</summary>
        public void RemoveCard(Card card, int index = -1)
        {
            if (index < 0)
                index = Cards.IndexOf(card);
            if (index < 0)
                return;
            Cards.RemoveAt(index);
            // While a drag inserts a card before its old entry is removed, the card is listed
            // twice; its element then follows the entry that stays.
            int staying = _cards.IndexOf(card);
            if (staying >= 0)
                PlaceElement(card, staying);
            else if (card.StorageElement.Parent == StorageElement)
                card.StorageElement.Remove();
            Storage.IsDirty = true;
            UpdateIndexes();
        }

        /// <summary>Inserts the card and its element at the index (else at the end); a moved card is made dirty.</summary>
        public void InsertCard(Card card, int index, bool move)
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

        public void OnRemove()
        {
            StorageElement.Remove();
            IsDirty = false;
        }

        public void Save() => StorageElement.SetAttributeValue(h.av.arg(12606), Name);

        /// <summary>Puts the card's element after that of the nearest card before it, else first.</summary>
        void PlaceElement(Card card, int index)
        {
            var element = card.StorageElement;
            if (element.Parent != null)
                element.Remove();
            var previous = _cards.Take(index).LastOrDefault(other => other != card && other.StorageElement.Parent == StorageElement);
            var first = StorageElement.Element("Card");
            if (previous != null)
                previous.StorageElement.AddAfterSelf(element);
            else if (first != null)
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
