/*
 * Base of items that are stored in an XML element and carry a name and edit flags, each raising
 * PropertyChanged through Set. ListWhileDirty ties the IsDirty flag to
 * ModifiedItemsContainer.Items, the list App.Save works through. CardSet calls it only after
 * clearing IsDirty, so a set that has just been read is not listed.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>Base of the items of the storage tree and the card list, stored in StorageElement.</summary>
    public abstract class EditingBase : INotifyPropertyChanged
    {
        string _name;
        bool _isDirty, _isSelected, _isEditing;

        public event PropertyChangedEventHandler PropertyChanged;

        public XElement StorageElement { get; protected set; }

        /// <summary>
        /// Only a real change marks the item dirty, so setting the same name again leaves the flag
        /// alone.
        /// </summary>
        public string Name { get => _name; set { if (Set(ref _name, value)) IsDirty = true; } }

        /// <summary>
        /// The property name is passed explicitly, and the handler in ListWhileDirty compares it
        /// with the same call, so the two must stay in step.
        /// </summary>
        public bool IsDirty { get => _isDirty; set => Set(ref _isDirty, value, h.av.arg(12552)); }

        public bool IsSelected { get => _isSelected; set => Set(ref _isSelected, value); }

        public bool IsEditing { get => _isEditing; set => Set(ref _isEditing, value); }

        protected void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>Sets the field and raises PropertyChanged; false when the value is unchanged.</summary>
        protected bool Set<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The default comparer tests by value, so setting null over null or an equal string
            // raises nothing.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>Keeps the item on ModifiedItemsContainer.Items while it is dirty.</summary>
        protected void ListWhileDirty(ISerialization item)
        {
            PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != h.av.arg(12552))
                    return;
                // The Contains check keeps the item listed only once, even if the handler has been
                // added more than once.
                if (!IsDirty)
                    ModifiedItemsContainer.Items.Remove(item);
                else if (!ModifiedItemsContainer.Items.Contains(item))
                    ModifiedItemsContainer.Items.Add(item);
            };
        }
    }
}
