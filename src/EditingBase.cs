using System.ComponentModel;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>
    /// Base of the items shown in the storage tree and the card list: a name, the dirty flag that
    /// puts an item on the unsaved list, the tree's selection and rename state, and the XML
    /// element the item is stored in.
    /// </summary>
    public abstract class EditingBase : INotifyPropertyChanged
    {
        string _name;
        bool _isDirty;
        bool _isSelected;
        bool _isEditing;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The element this item is stored in.
        /// </summary>
        public XElement StorageElement { get; protected set; }

        /// <summary>
        /// The shown name; a change marks the item dirty so the next save writes it.
        /// </summary>
        public string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                    return;
                _name = value;
                OnPropertyChanged("Name");
                IsDirty = true;
            }
        }

        /// <summary>
        /// True while the item has changes that are not written into its element. Announced under
        /// the name the items' own handlers wait for.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty == value)
                    return;
                _isDirty = value;
                OnPropertyChanged(h.av.arg(12552));
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// True while the item is being renamed.
        /// </summary>
        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing == value)
                    return;
                _isEditing = value;
                OnPropertyChanged("IsEditing");
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
