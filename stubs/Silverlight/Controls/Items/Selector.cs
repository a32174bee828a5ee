// Stand-in for Silverlight 4's Primitives.Selector, ListBox, ListBoxItem, ComboBox, ComboBoxItem, SelectionMode and
// SelectionChangedEventArgs/Handler. SelectedItem, SelectedIndex, SelectedValue, SelectedItems and the containers'
// IsSelected stay in step; each change raises SelectionChanged with the added items; an item leaving the items
// leaves the selection. Nothing clicks a container.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        /// <summary>
        /// The removedItems argument is dropped and there is no RemovedItems, unlike Silverlight,
        /// whose args carry both lists.
        /// </summary>
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }
    }

    public enum SelectionMode
    {
        Single,
        Extended,
    }

    public class ListBox : Selector
    {
        public ListBox() => SelectedItems = new SelectedItemCollection(this);

        public SelectionMode SelectionMode { get; set; }

        // A live list: changing it changes the selection.
        public IList SelectedItems { get; }

        // No layout runs, so there is nothing to scroll.
        public void ScrollIntoView(object item)
        {
        }

        /// <summary>
        /// Without an IsItemItsOwnContainerOverride here, any UIElement item is its own container;
        /// Silverlight wraps everything but a ListBoxItem (for ComboBox, a ComboBoxItem).
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride() => new ListBoxItem();

        internal override void OnSelectionSynced() => ((SelectedItemCollection)SelectedItems).Sync(Selection);

        sealed class SelectedItemCollection : Collection<object>
        {
            readonly ListBox _owner;

            internal SelectedItemCollection(ListBox owner) => _owner = owner;

            internal void Sync(IList<object> selection)
            {
                Items.Clear();
                foreach (object item in selection)
                    Items.Add(item);
            }

            protected override void InsertItem(int index, object item)
            {
                if (_owner.Items.Contains(item))
                    _owner.ChangeSelection(_owner.Selection.Append(item).ToList());
            }

            /// <summary>
            /// With no RemoveItem override, removing an item from SelectedItems does not deselect
            /// it here, unlike Silverlight.
            /// </summary>
            protected override void ClearItems() => _owner.ChangeSelection(new List<object>());
        }
    }

    public class ListBoxItem : ContentControl
    {
        /// <summary>
        /// A plain property: setting it does not change the owner's selection, unlike Silverlight.
        /// </summary>
        public bool IsSelected { get; set; }
    }

    public class ComboBox : Selector
    {
        bool _open;

        public bool IsDropDownOpen
        {
            get => _open;
            set
            {
                if (_open == value)
                    return;
                _open = value;
                (value ? DropDownOpened : DropDownClosed)?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler DropDownOpened;
        public event EventHandler DropDownClosed;

        protected override DependencyObject GetContainerForItemOverride() => new ComboBoxItem();
    }

    public class ComboBoxItem : ListBoxItem
    {
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        readonly List<object> _selection = new();
        object _selectedItem;
        int _selectedIndex = -1;

        internal Selector()
        {
        }

        public object SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (value == null || Items.Contains(value))
                    ChangeSelection(value == null ? new List<object>() : new List<object> { value });
            }
        }

        public int SelectedIndex
        {
            get => _selectedIndex;
            set
            {
                if (value >= -1 && value < Items.Count)
                    ChangeSelection(value < 0 ? new List<object>() : new List<object> { Items[value] });
            }
        }

        // No SelectedValuePath is used, so the value is the item.
        public object SelectedValue => _selectedItem;

        public event SelectionChangedEventHandler SelectionChanged;

        internal List<object> Selection => _selection;

        internal virtual void OnSelectionSynced()
        {
        }

        // The one way the selection changes: properties and containers follow, then SelectionChanged.
        internal void ChangeSelection(List<object> selection)
        {
            selection = selection.Distinct().ToList();
            var removed = _selection.Except(selection).ToList();
            var added = selection.Except(_selection).ToList();
            _selection.Clear();
            _selection.AddRange(selection);
            _selectedItem = _selection.FirstOrDefault();
            _selectedIndex = _selectedItem == null ? -1 : Items.IndexOf(_selectedItem);
            for (int i = 0; i < Items.Count; i++)
                if (ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem container)
                    container.IsSelected = _selection.Contains(Items[i]);
            OnSelectionSynced();
            if (removed.Count > 0 || added.Count > 0)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        // Items that left the items leave the selection; a container added already selected (in XAML) becomes it.
        internal override void OnItemsChangedInternal(object added) =>
            ChangeSelection(added is ListBoxItem { IsSelected: true } ? new List<object> { added } : _selection.Where(Items.Contains).ToList());
    }
}
