// Stand-in for Silverlight 4's Primitives.Selector, ListBox, ListBoxItem, ComboBox, ComboBoxItem, SelectionMode and
// SelectionChangedEventArgs/Handler. SelectedItem, SelectedIndex, SelectedValue, SelectedItems and the containers'
// IsSelected stay in step; each change raises SelectionChanged with the removed and added items; an item leaving
// the items leaves the selection; a click on a container (RaiseMouseLeftButtonDown) selects as the mouse does.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }
        public IList RemovedItems { get; }
    }

    public enum SelectionMode
    {
        Single,
        Multiple,
        Extended,
    }

    public class ListBox : Selector
    {
        SelectionMode _mode;
        object _anchor;

        public ListBox()
        {
            DefaultStyleKey = typeof(ListBox);
            SelectedItems = new SelectedItemCollection(this);
        }

        public SelectionMode SelectionMode
        {
            get => _mode;
            set
            {
                _mode = value;
                if (value == SelectionMode.Single && Selection.Count > 1)
                    ChangeSelection(Selection.Take(1).ToList());
            }
        }

        // A live list: changing it changes the selection.
        public IList SelectedItems { get; }

        internal override bool Multiple => _mode != SelectionMode.Single;

        // No layout runs, so there is nothing to scroll.
        public void ScrollIntoView(object item)
        {
        }

        protected override DependencyObject GetContainerForItemOverride() => new ListBoxItem();

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ListBoxItem;

        internal override void OnSelectionSynced() => ((SelectedItemCollection)SelectedItems).Sync(Selection);

        internal override void OnContainerClicked(object item)
        {
            var selection = Selection.ToList();
            ModifierKeys keys = Keyboard.Modifiers;
            if (_mode == SelectionMode.Extended && keys.HasFlag(ModifierKeys.Shift) && Items.Contains(_anchor))
            {
                int from = Items.IndexOf(_anchor), to = Items.IndexOf(item);
                if (!keys.HasFlag(ModifierKeys.Control))
                    selection.Clear();
                selection.AddRange(Items.Skip(Math.Min(from, to)).Take(Math.Abs(to - from) + 1).Except(selection));
            }
            else
            {
                if (_mode == SelectionMode.Multiple || _mode == SelectionMode.Extended && keys.HasFlag(ModifierKeys.Control))
                {
                    if (!selection.Remove(item))
                        selection.Add(item);
                }
                else
                {
                    selection = new List<object> { item };
                }
                _anchor = item;
            }
            ChangeSelection(selection);
        }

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

            void Request(List<object> selection) => _owner.ChangeSelection(_owner.Multiple ? selection : selection.TakeLast(1).ToList());

            protected override void InsertItem(int index, object item)
            {
                if (_owner.Items.Contains(item))
                    Request(_owner.Selection.Append(item).Distinct().ToList());
            }

            protected override void RemoveItem(int index) => Request(_owner.Selection.Where(i => !Equals(i, this[index])).ToList());

            protected override void SetItem(int index, object item)
            {
                RemoveItem(index);
                InsertItem(index, item);
            }

            protected override void ClearItems() => Request(new List<object>());
        }
    }

    public class ListBoxItem : ContentControl
    {
        bool _selected;

        public ListBoxItem() => DefaultStyleKey = typeof(ListBoxItem);

        public bool IsSelected
        {
            get => _selected;
            set
            {
                if (_selected == value)
                    return;
                _selected = value;
                Owner?.OnContainerSelected(this, value);
            }
        }

        internal Selector Owner { get; set; }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.Handled || !IsEnabled || Owner == null)
                return;
            e.Handled = true;
            Focus();
            object item = Owner.ItemContainerGenerator.ItemFromContainer(this);
            if (item != DependencyProperty.UnsetValue)
                Owner.OnContainerClicked(item);
        }
    }

    public class ComboBox : Selector
    {
        bool _open;

        public ComboBox() => DefaultStyleKey = typeof(ComboBox);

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

        protected override bool IsItemItsOwnContainerOverride(object item) => item is ComboBoxItem;

        // Choosing an item in the list closes it.
        internal override void OnContainerClicked(object item)
        {
            base.OnContainerClicked(item);
            IsDropDownOpen = false;
        }

        // A click on the box opens or closes the list.
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.Handled || !IsEnabled)
                return;
            e.Handled = true;
            IsDropDownOpen = !IsDropDownOpen;
        }
    }

    public class ComboBoxItem : ListBoxItem
    {
        public ComboBoxItem() => DefaultStyleKey = typeof(ComboBoxItem);
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        readonly List<object> _selection = new();
        bool _syncing;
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

        internal virtual bool Multiple => false;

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
            Sync();
            if (removed.Count > 0 || added.Count > 0)
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        void Sync()
        {
            _syncing = true;
            try
            {
                _selectedItem = _selection.FirstOrDefault();
                _selectedIndex = _selectedItem == null ? -1 : Items.IndexOf(_selectedItem);
                for (int i = 0; i < Items.Count; i++)
                    if (ItemContainerGenerator.ContainerFromIndex(i) is ListBoxItem container)
                        container.IsSelected = _selection.Contains(Items[i]);
                OnSelectionSynced();
            }
            finally
            {
                _syncing = false;
            }
        }

        internal void OnContainerSelected(ListBoxItem container, bool selected)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (_syncing || item == DependencyProperty.UnsetValue)
                return;
            var selection = Multiple || !selected ? _selection.ToList() : new List<object>();
            if (selected)
                selection.Add(item);
            else
                selection.Remove(item);
            ChangeSelection(selection);
        }

        internal virtual void OnContainerClicked(object item) => ChangeSelection(new List<object> { item });

        internal override void OnContainerPrepared(DependencyObject container, object item)
        {
            if (container is ListBoxItem listBoxItem)
            {
                listBoxItem.Owner = this;
                if (_selection.Contains(item))
                    listBoxItem.IsSelected = true;
            }
        }

        // Items that left the items leave the selection; a container added already selected (in XAML) becomes it.
        internal override void OnItemsChangedInternal(object added)
        {
            var selection = _selection.Where(Items.Contains).ToList();
            if (added is ListBoxItem { IsSelected: true })
            {
                if (!Multiple)
                    selection.Clear();
                selection.Add(added);
            }
            ChangeSelection(selection);
        }
    }
}
