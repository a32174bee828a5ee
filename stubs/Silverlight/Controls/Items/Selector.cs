// Stand-in for Silverlight 4's System.Windows.Controls.Primitives.Selector and
// System.Windows.Controls.ListBox, ListBoxItem, ComboBox, ComboBoxItem, SelectionMode,
// SelectionChangedEventArgs/Handler. Selection works as in Silverlight: SelectedItem, SelectedIndex,
// SelectedValue and (ListBox) SelectedItems stay in step with each other and with the containers'
// IsSelected; every change raises SelectionChanged with the removed and added items; removing a
// selected item from the items unselects it. A click on a container (RaiseMouseLeftButtonDown)
// selects it as the mouse would. Nothing scrolls or drops down on screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems)
        {
            if (removedItems == null)
                throw new ArgumentNullException(nameof(removedItems));
            if (addedItems == null)
                throw new ArgumentNullException(nameof(addedItems));
            RemovedItems = removedItems;
            AddedItems = addedItems;
        }

        public IList AddedItems { get; }

        public IList RemovedItems { get; }
    }

    public enum SelectionMode
    {
        Single = 0,
        Multiple = 1,
        Extended = 2,
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class Selector : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(Selector), new PropertyMetadata(null, OnSelectedItemChanged));
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(Selector), new PropertyMetadata(-1, OnSelectedIndexChanged));
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(object), typeof(Selector), new PropertyMetadata(null, OnSelectedValueChanged));
        public static readonly DependencyProperty SelectedValuePathProperty =
            DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(Selector), new PropertyMetadata(string.Empty));

        /// <summary>The selected items, in the order they were selected.</summary>
        readonly List<object> _selection = new List<object>();
        int _syncing;

        internal Selector()
        {
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public object SelectedValue
        {
            get => GetValue(SelectedValueProperty);
            set => SetValue(SelectedValueProperty, value);
        }

        public string SelectedValuePath
        {
            get => (string)GetValue(SelectedValuePathProperty);
            set => SetValue(SelectedValuePathProperty, value);
        }

        public event SelectionChangedEventHandler SelectionChanged;

        internal virtual bool AllowsMultiple => false;

        internal IReadOnlyList<object> Selection => _selection;

        protected virtual void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            SelectionChanged?.Invoke(this, e);
        }

        // ---- the one place selection changes ----

        /// <summary>Makes newSelection the selection; updates properties and containers, then raises SelectionChanged.</summary>
        internal void ChangeSelection(IList<object> newSelection)
        {
            var removed = new List<object>();
            var added = new List<object>();
            foreach (object item in _selection)
                if (!newSelection.Contains(item))
                    removed.Add(item);
            foreach (object item in newSelection)
                if (!_selection.Contains(item) && !added.Contains(item))
                    added.Add(item);
            if (removed.Count == 0 && added.Count == 0)
            {
                SyncState();
                return;
            }
            _selection.Clear();
            foreach (object item in newSelection)
                if (!_selection.Contains(item))
                    _selection.Add(item);
            SyncState();
            OnSelectionChanged(new SelectionChangedEventArgs(removed, added) { OriginalSource = this });
        }

        /// <summary>Writes SelectedItem, SelectedIndex, SelectedValue and the containers' IsSelected from the selection.</summary>
        internal void SyncState()
        {
            _syncing++;
            try
            {
                object first = _selection.Count > 0 ? _selection[0] : null;
                SetValue(SelectedItemProperty, first);
                SetValue(SelectedIndexProperty, first == null ? -1 : Items.IndexOf(first));
                SetValue(SelectedValueProperty, ValueOf(first));
                for (int i = 0; i < Items.Count; i++)
                {
                    ISelectableContainer container = ItemContainerGenerator.ContainerFromIndex(i) as ISelectableContainer;
                    if (container != null)
                        container.SetSelectedFromOwner(_selection.Contains(Items[i]));
                }
                OnSelectionSynced();
            }
            finally
            {
                _syncing--;
            }
        }

        /// <summary>ListBox copies the selection into SelectedItems here.</summary>
        internal virtual void OnSelectionSynced()
        {
        }

        internal bool IsSyncing => _syncing > 0;

        object ValueOf(object item)
        {
            string path = SelectedValuePath;
            if (item == null || string.IsNullOrEmpty(path))
                return item;
            object value = item;
            foreach (string part in path.Split('.'))
            {
                if (value == null)
                    return null;
                PropertyInfo property = value.GetType().GetProperty(part);
                value = property?.GetValue(value, null);
            }
            return value;
        }

        static void OnSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = (Selector)d;
            if (selector.IsSyncing)
                return;
            object item = e.NewValue;
            if (item == null)
                selector.ChangeSelection(new List<object>());
            else if (selector.Items.Contains(item))
                selector.ChangeSelection(new List<object> { item });
            else
                selector.SyncState(); // not an item: the old selection stays
        }

        static void OnSelectedIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = (Selector)d;
            if (selector.IsSyncing)
                return;
            int index = (int)e.NewValue;
            if (index == -1)
                selector.ChangeSelection(new List<object>());
            else if (index >= 0 && index < selector.Items.Count)
                selector.ChangeSelection(new List<object> { selector.Items[index] });
            else
                selector.SyncState();
        }

        static void OnSelectedValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            Selector selector = (Selector)d;
            if (selector.IsSyncing)
                return;
            foreach (object item in selector.Items)
            {
                if (Equals(selector.ValueOf(item), e.NewValue))
                {
                    selector.ChangeSelection(new List<object> { item });
                    return;
                }
            }
            selector.ChangeSelection(new List<object>());
        }

        /// <summary>A container's IsSelected was changed by the code or a click.</summary>
        internal void OnContainerSelectedChanged(DependencyObject container, bool isSelected)
        {
            if (IsSyncing)
                return;
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue)
                return;
            var selection = new List<object>(_selection);
            if (isSelected)
            {
                if (!AllowsMultiple)
                    selection.Clear();
                if (!selection.Contains(item))
                    selection.Add(item);
            }
            else
            {
                selection.Remove(item);
            }
            ChangeSelection(selection);
        }

        /// <summary>A click on a container, as Silverlight handles it (Ctrl toggles, Shift extends in Extended mode).</summary>
        internal virtual void OnContainerClicked(DependencyObject container)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue)
                return;
            ChangeSelection(new List<object> { item });
        }

        internal override void OnContainerPrepared(DependencyObject container, object item)
        {
            ISelectableContainer selectable = container as ISelectableContainer;
            if (selectable == null)
                return;
            selectable.Owner = this;
            if (_selection.Contains(item))
                selectable.SetSelectedFromOwner(true);
        }

        internal override void OnItemsChangedInternal(NotifyCollectionChangedEventArgs e)
        {
            // A container added with IsSelected already set (e.g. in XAML) becomes the selection.
            object newlySelected = null;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                foreach (object item in e.NewItems)
                    if (item is ISelectableContainer container && container.IsSelectedLocal)
                        newlySelected = item;
            }

            var selection = new List<object>();
            foreach (object item in _selection)
                if (Items.Contains(item))
                    selection.Add(item);
            if (newlySelected != null)
            {
                if (!AllowsMultiple)
                    selection.Clear();
                if (!selection.Contains(newlySelected))
                    selection.Add(newlySelected);
            }
            ChangeSelection(selection);
        }
    }

    /// <summary>What a Selector needs of its containers (ListBoxItem, ComboBoxItem).</summary>
    internal interface ISelectableContainer
    {
        Selector Owner { get; set; }

        bool IsSelectedLocal { get; }

        void SetSelectedFromOwner(bool isSelected);
    }
}

namespace System.Windows.Controls
{
    public class ListBox : Selector
    {
        public static readonly DependencyProperty SelectionModeProperty =
            DependencyProperty.Register("SelectionMode", typeof(SelectionMode), typeof(ListBox), new PropertyMetadata(SelectionMode.Single, OnSelectionModeChanged));
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(ListBox), ContainerStyleMetadata());

        readonly SelectedItemCollection _selectedItems;
        object _anchor;

        public ListBox()
        {
            DefaultStyleKey = typeof(ListBox);
            _selectedItems = new SelectedItemCollection(this);
        }

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        public Style ItemContainerStyle
        {
            get => (Style)GetValue(ItemContainerStyleProperty);
            set => SetValue(ItemContainerStyleProperty, value);
        }

        /// <summary>The selected items; changing this list changes the selection.</summary>
        public IList SelectedItems => _selectedItems;

        internal override Style ItemContainerStyleInternal => ItemContainerStyle;

        internal override bool AllowsMultiple => SelectionMode != SelectionMode.Single;

        /// <summary>No layout runs, so there is nothing to scroll; the item is only checked.</summary>
        public void ScrollIntoView(object item)
        {
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListBoxItem;
        }

        static void OnSelectionModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBox listBox = (ListBox)d;
            if ((SelectionMode)e.NewValue == SelectionMode.Single && listBox.Selection.Count > 1)
                listBox.ChangeSelection(new List<object> { listBox.Selection[0] });
        }

        internal override void OnSelectionSynced()
        {
            _selectedItems.Sync(Selection);
        }

        internal override void OnContainerClicked(DependencyObject container)
        {
            object item = ItemContainerGenerator.ItemFromContainer(container);
            if (item == DependencyProperty.UnsetValue)
                return;
            var selection = new List<object>(Selection);
            ModifierKeys modifiers = Keyboard.Modifiers;
            switch (SelectionMode)
            {
                case SelectionMode.Multiple:
                    if (!selection.Remove(item))
                        selection.Add(item);
                    _anchor = item;
                    break;
                case SelectionMode.Extended when (modifiers & ModifierKeys.Shift) != 0 && _anchor != null && Items.Contains(_anchor):
                    {
                        int from = Items.IndexOf(_anchor), to = Items.IndexOf(item);
                        if ((modifiers & ModifierKeys.Control) == 0)
                            selection.Clear();
                        for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
                            if (!selection.Contains(Items[i]))
                                selection.Add(Items[i]);
                    }
                    break;
                case SelectionMode.Extended when (modifiers & ModifierKeys.Control) != 0:
                    if (!selection.Remove(item))
                        selection.Add(item);
                    _anchor = item;
                    break;
                default:
                    selection.Clear();
                    selection.Add(item);
                    _anchor = item;
                    break;
            }
            ChangeSelection(selection);
        }

        /// <summary>ListBox.SelectedItems: a live list whose changes select and unselect.</summary>
        sealed class SelectedItemCollection : ObservableCollection<object>
        {
            readonly ListBox _owner;
            bool _syncing;

            internal SelectedItemCollection(ListBox owner)
            {
                _owner = owner;
            }

            internal void Sync(IReadOnlyList<object> selection)
            {
                _syncing = true;
                try
                {
                    bool same = Count == selection.Count;
                    for (int i = 0; same && i < Count; i++)
                        same = ReferenceEquals(this[i], selection[i]) || Equals(this[i], selection[i]);
                    if (same)
                        return;
                    Items.Clear();
                    foreach (object item in selection)
                        Items.Add(item);
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
                }
                finally
                {
                    _syncing = false;
                }
            }

            void Request(List<object> selection)
            {
                if (!_owner.AllowsMultiple && selection.Count > 1)
                    selection.RemoveRange(0, selection.Count - 1);
                _owner.ChangeSelection(selection);
            }

            protected override void InsertItem(int index, object item)
            {
                if (_syncing)
                {
                    base.InsertItem(index, item);
                    return;
                }
                if (!_owner.Items.Contains(item))
                    return;
                var selection = new List<object>(_owner.Selection);
                if (!selection.Contains(item))
                    selection.Add(item);
                Request(selection);
            }

            protected override void RemoveItem(int index)
            {
                if (_syncing)
                {
                    base.RemoveItem(index);
                    return;
                }
                var selection = new List<object>(_owner.Selection);
                selection.Remove(this[index]);
                Request(selection);
            }

            protected override void SetItem(int index, object item)
            {
                if (_syncing)
                {
                    base.SetItem(index, item);
                    return;
                }
                var selection = new List<object>(_owner.Selection);
                selection.Remove(this[index]);
                if (_owner.Items.Contains(item) && !selection.Contains(item))
                    selection.Add(item);
                Request(selection);
            }

            protected override void ClearItems()
            {
                if (_syncing)
                {
                    base.ClearItems();
                    return;
                }
                Request(new List<object>());
            }

            protected override void MoveItem(int oldIndex, int newIndex)
            {
                if (_syncing)
                    base.MoveItem(oldIndex, newIndex);
            }
        }
    }

    public class ListBoxItem : ContentControl, ISelectableContainer
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(ListBoxItem), new PropertyMetadata(false, OnIsSelectedChanged));

        Selector _owner;
        bool _fromOwner;

        public ListBoxItem()
        {
            DefaultStyleKey = typeof(ListBoxItem);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        Selector ISelectableContainer.Owner
        {
            get => _owner;
            set => _owner = value;
        }

        bool ISelectableContainer.IsSelectedLocal => IsSelected;

        void ISelectableContainer.SetSelectedFromOwner(bool isSelected)
        {
            _fromOwner = true;
            try
            {
                IsSelected = isSelected;
            }
            finally
            {
                _fromOwner = false;
            }
        }

        static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBoxItem item = (ListBoxItem)d;
            if (!item._fromOwner && item._owner != null)
                item._owner.OnContainerSelectedChanged(item, (bool)e.NewValue);
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled || !IsEnabled || _owner == null)
                return;
            e.Handled = true;
            _owner.OnContainerClicked(this);
            Focus();
        }
    }

    public class ComboBox : Selector
    {
        public static readonly DependencyProperty IsDropDownOpenProperty =
            DependencyProperty.Register("IsDropDownOpen", typeof(bool), typeof(ComboBox), new PropertyMetadata(false, OnIsDropDownOpenChanged));
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(ComboBox), ContainerStyleMetadata());
        public static readonly DependencyProperty MaxDropDownHeightProperty =
            DependencyProperty.Register("MaxDropDownHeight", typeof(double), typeof(ComboBox), new PropertyMetadata(double.PositiveInfinity));

        public ComboBox()
        {
            DefaultStyleKey = typeof(ComboBox);
        }

        public bool IsDropDownOpen
        {
            get => (bool)GetValue(IsDropDownOpenProperty);
            set => SetValue(IsDropDownOpenProperty, value);
        }

        public Style ItemContainerStyle
        {
            get => (Style)GetValue(ItemContainerStyleProperty);
            set => SetValue(ItemContainerStyleProperty, value);
        }

        public double MaxDropDownHeight
        {
            get => (double)GetValue(MaxDropDownHeightProperty);
            set => SetValue(MaxDropDownHeightProperty, value);
        }

        public event EventHandler DropDownOpened;
        public event EventHandler DropDownClosed;

        internal override Style ItemContainerStyleInternal => ItemContainerStyle;

        protected virtual void OnDropDownOpened(EventArgs e)
        {
            DropDownOpened?.Invoke(this, e);
        }

        protected virtual void OnDropDownClosed(EventArgs e)
        {
            DropDownClosed?.Invoke(this, e);
        }

        static void OnIsDropDownOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ComboBox comboBox = (ComboBox)d;
            if ((bool)e.NewValue)
                comboBox.OnDropDownOpened(EventArgs.Empty);
            else
                comboBox.OnDropDownClosed(EventArgs.Empty);
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ComboBoxItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ComboBoxItem;
        }

        /// <summary>Choosing an item closes the drop-down, as a click in the list does.</summary>
        internal override void OnContainerClicked(DependencyObject container)
        {
            base.OnContainerClicked(container);
            IsDropDownOpen = false;
        }

        /// <summary>A click on the box itself opens or closes the drop-down.</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled || !IsEnabled)
                return;
            e.Handled = true;
            IsDropDownOpen = !IsDropDownOpen;
        }
    }

    public class ComboBoxItem : ListBoxItem
    {
        public ComboBoxItem()
        {
            DefaultStyleKey = typeof(ComboBoxItem);
        }
    }
}
