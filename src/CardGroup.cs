using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

using System.Xml.XPath;

namespace GradFlash
{
   /// <summary>
   /// Flash card group
   /// </summary>
   public class CardGroup : EditingBase, ISerialization
   {
       private ObservableCollection<CardSet> _cardSets;
       private bool _isLoaded;
       private ReadOnlyObservableCollection<CardSet> _readOnlyCardSets;

       /// <summary>
       /// Wraps a group element; the name is read from it without marking the group dirty.
       /// </summary>
       public CardGroup(XElement element)
       {
           _cardSets = new ObservableCollection<CardSet>();
           _readOnlyCardSets = new ReadOnlyObservableCollection<CardSet>(_cardSets);
           StorageElement = element;
           Name = (string)element.Attribute(h.av.arg(12606));
           IsDirty = false;
           PropertyChanged += CardGroup_PropertyChanged;
       }

       /// <summary>
       /// Handles the PropertyChanged event of the CardGroup control.
       /// </summary>
       /// <param name="sender">The source of the event.</param>
       /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
       [MethodImpl(MethodImplOptions.NoInlining)]
private void CardGroup_PropertyChanged(object sender, PropertyChangedEventArgs e)
       {
           // Only one property name triggers this handler; changes to any other property are
           // ignored.
           if (e.PropertyName == h.av.arg(12552))
           {
               if (IsDirty)
               {
                   // Adding here does not check Contains first, so each dirty notification can add
                   // the group to the shared list again.
                   ModifiedItemsContainer.Items.Add(this);
                   return;
               }

               // The group is dropped from the unsaved list only when IsDirty is false, then its
               // card sets are marked clean too.
               if (ModifiedItemsContainer.Items.Contains(this))
               {
                   ModifiedItemsContainer.Items.Remove(this);
               }

               foreach (var cardSet in _readOnlyCardSets)
               {
                   cardSet.IsDirty = false;
               }
           }
       }

       /// <summary>
       /// Gets the card sets.
       /// </summary>
       /// <value>The card sets.</value>
public ReadOnlyObservableCollection<CardSet> CardSets
       {
       	[MethodImpl(MethodImplOptions.NoInlining)]
       	get
       	{
       		// Card sets are read from the XML only on first access; later reads return the same
       		// wrapper without rereading.
       		if (!_isLoaded)
       		{
       			_readOnlyCardSets = new ReadOnlyObservableCollection<CardSet>(_cardSets);
       			foreach (var element in StorageElement.XPathSelectElements(h.av.arg(12570)))
       			{
       				var cardSet = new CardSet(element, this);
       				_cardSets.Add(cardSet);
       			}
       			_isLoaded = true;
       		}
       		return _readOnlyCardSets;
       	}
       }

       /// <summary>
       /// Adds the card set.
       /// </summary>
       /// <returns></returns>
       [MethodImpl(MethodImplOptions.NoInlining)]
public CardSet AddCardSet()
       {
           // The new element is attached to StorageElement before the CardSet wraps it, so the set
           // is stored with the group.
           var xml = new XElement(h.av.arg(12588));
           StorageElement.Add(xml);
           var result = new CardSet(xml, this);
           _cardSets.Add(result);
           IsDirty = true;
           return result;
       }

       /// <summary>
       /// Removes the card set.
       /// </summary>
       /// <param name="cardSet">The card set.</param>
       [MethodImpl(MethodImplOptions.NoInlining)]
public void RemoveCardSet(CardSet cardSet)
       {
           // The set leaves the list before OnRemove detaches its XML, and the group is then
           // marked unsaved.
           _cardSets.Remove(cardSet);
           cardSet.OnRemove();
           IsDirty = true;
       }

       /// <summary>
       /// Called when [remove].
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
public void OnRemove()
       {
       	// Clearing IsDirty after detaching drops this group from the unsaved list through the
       	// property-changed handler.
       	StorageElement.Remove();
       	IsDirty = false;
       }

       /// <summary>
       /// Saves this instance.
       /// </summary>
       [MethodImpl(MethodImplOptions.NoInlining)]
public void Save()
       {
       	// Only the name attribute is written; card sets already live inside StorageElement.
       	StorageElement.SetAttributeValue(h.av.arg(12606), Name);
       }
   }
}
