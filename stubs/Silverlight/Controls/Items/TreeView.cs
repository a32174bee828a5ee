// Stand-in for Silverlight 4's System.Windows.Controls.HeaderedItemsControl and the SDK's
// System.Windows.Controls.TreeView and TreeViewItem. A TreeViewItem shows its item as Header
// through the ItemTemplate; with a HierarchicalDataTemplate its children come from the
// template's ItemsSource binding against the item, shown with the template's ItemTemplate (or
// the same template). TreeView.SelectedItem is read-only as in Silverlight: selecting is done
// through TreeViewItem.IsSelected (or a click on the item), one item in the whole tree at a time,
// and SelectedItemChanged tells of it.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class HeaderedItemsControl : ItemsControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(HeaderedItemsControl), new PropertyMetadata(null, OnHeaderChanged));
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(HeaderedItemsControl), new PropertyMetadata(null, OnHeaderTemplateChanged));
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(HeaderedItemsControl), ContainerStyleMetadata());

        readonly ContentHost _header;

        public HeaderedItemsControl()
        {
            _header = new ContentHost(this);
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        public Style ItemContainerStyle
        {
            get => (Style)GetValue(ItemContainerStyleProperty);
            set => SetValue(ItemContainerStyleProperty, value);
        }

        internal override Style ItemContainerStyleInternal => ItemContainerStyle;

        /// <summary>What shows the header (the header element, or the HeaderTemplate's tree).</summary>
        internal UIElement PresentedHeader => _header.Presented;

        protected virtual void OnHeaderChanged(object oldHeader, object newHeader)
        {
        }

        static void OnHeaderChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeaderedItemsControl control = (HeaderedItemsControl)d;
            control._header.Update(e.OldValue, e.NewValue, control.HeaderTemplate, control.HeaderTemplate);
            control.OnHeaderChanged(e.OldValue, e.NewValue);
        }

        static void OnHeaderTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeaderedItemsControl control = (HeaderedItemsControl)d;
            control._header.Update(control.Header, control.Header, (DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        internal override IEnumerable<UIElement> GetNonTemplateChildren()
        {
            var list = new List<UIElement>();
            if (_header.Presented != null)
                list.Add(_header.Presented);
            list.AddRange(base.GetNonTemplateChildren());
            return list;
        }

        internal override IEnumerable<UIElement> GetLogicalChildren()
        {
            var list = new List<UIElement>();
            if (_header.Presented != null)
                list.Add(_header.Presented);
            list.AddRange(base.GetLogicalChildren());
            return list;
        }

        /// <summary>
        /// Prepares a child HeaderedItemsControl the way the SDK does: header, header template, and
        /// from a HierarchicalDataTemplate the children's binding, template and container style.
        /// </summary>
        internal static void PrepareHeaderedContainer(HeaderedItemsControl container, object item, DataTemplate itemTemplate, Style itemContainerStyle)
        {
            if (ReferenceEquals(container, item))
                return;
            container.DataContext = item;
            if (itemTemplate != null && container.ReadLocalValue(HeaderTemplateProperty) == DependencyProperty.UnsetValue)
                container.HeaderTemplate = itemTemplate;
            container.Header = item;

            HierarchicalDataTemplate hierarchy = itemTemplate as HierarchicalDataTemplate;
            DataTemplate childTemplate = itemTemplate;
            Style childStyle = itemContainerStyle;
            if (hierarchy != null)
            {
                if (hierarchy.ItemTemplate != null)
                    childTemplate = hierarchy.ItemTemplate;
                if (hierarchy.ItemContainerStyle != null)
                    childStyle = hierarchy.ItemContainerStyle;
            }
            if (childTemplate != null && container.ReadLocalValue(ItemTemplateProperty) == DependencyProperty.UnsetValue)
                container.ItemTemplate = childTemplate;
            if (childStyle != null && container.ReadLocalValue(ItemContainerStyleProperty) == DependencyProperty.UnsetValue)
                container.ItemContainerStyle = childStyle;
            if (hierarchy != null && hierarchy.ItemsSource != null && container.ItemsSource == null && container.Items.Count == 0)
                container.SetBinding(ItemsSourceProperty, hierarchy.ItemsSource);
        }
    }

    public class TreeView : ItemsControl
    {
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(TreeView), new PropertyMetadata(null, OnSelectedItemPropertyChanged));
        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue", typeof(object), typeof(TreeView), null);
        public static readonly DependencyProperty ItemContainerStyleProperty =
            DependencyProperty.Register("ItemContainerStyle", typeof(Style), typeof(TreeView), ContainerStyleMetadata());

        TreeViewItem _selectedContainer;
        bool _settingSelection;

        public TreeView()
        {
            DefaultStyleKey = typeof(TreeView);
        }

        /// <summary>The selected item (read-only, as in Silverlight).</summary>
        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            private set
            {
                _settingSelection = true;
                try
                {
                    SetValue(SelectedItemProperty, value);
                }
                finally
                {
                    _settingSelection = false;
                }
            }
        }

        public object SelectedValue
        {
            get => GetValue(SelectedValueProperty);
        }

        public Style ItemContainerStyle
        {
            get => (Style)GetValue(ItemContainerStyleProperty);
            set => SetValue(ItemContainerStyleProperty, value);
        }

        /// <summary>The container of the selected item (internal help for tests and derived code).</summary>
        internal TreeViewItem SelectedContainer => _selectedContainer;

        public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

        internal override Style ItemContainerStyleInternal => ItemContainerStyle;

        protected virtual void OnSelectedItemChanged(RoutedPropertyChangedEventArgs<object> e)
        {
            SelectedItemChanged?.Invoke(this, e);
        }

        static void OnSelectedItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeView tree = (TreeView)d;
            if (!tree._settingSelection)
            {
                // Read-only: a value set from outside is put back.
                tree._settingSelection = true;
                try
                {
                    tree.SetValue(SelectedItemProperty, e.OldValue);
                }
                finally
                {
                    tree._settingSelection = false;
                }
                throw new InvalidOperationException("TreeView.SelectedItem is read-only.");
            }
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            TreeViewItem container = element as TreeViewItem;
            if (container != null)
            {
                container.ParentTreeView = this;
                HeaderedItemsControl.PrepareHeaderedContainer(container, item, ItemTemplate, ItemContainerStyle);
                return;
            }
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            TreeViewItem container = element as TreeViewItem;
            if (container != null)
                container.OnRemovedFromTree();
            base.ClearContainerForItemOverride(element, item);
        }

        /// <summary>A TreeViewItem below this tree was selected or unselected.</summary>
        internal void OnItemSelectionChanged(TreeViewItem container, bool isSelected)
        {
            object oldItem = SelectedItem;
            if (isSelected)
            {
                if (_selectedContainer == container)
                    return;
                TreeViewItem previous = _selectedContainer;
                _selectedContainer = container;
                if (previous != null)
                    previous.SetSelectedQuietly(false);
                SelectedItem = container.ItemForSelection;
                SetValue(SelectedValueProperty, SelectedItem);
            }
            else
            {
                if (_selectedContainer != container)
                    return;
                _selectedContainer = null;
                SelectedItem = null;
                SetValue(SelectedValueProperty, null);
            }
            if (!ReferenceEquals(oldItem, SelectedItem))
                OnSelectedItemChanged(new RoutedPropertyChangedEventArgs<object>(oldItem, SelectedItem) { OriginalSource = this });
        }

        internal override void OnItemsChangedInternal(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChangedInternal(e);
            if (_selectedContainer != null && !_selectedContainer.IsInTree(this))
                OnItemSelectionChanged(_selectedContainer, false);
        }
    }

    public class TreeViewItem : HeaderedItemsControl
    {
        public static readonly DependencyProperty IsSelectedProperty =
            DependencyProperty.Register("IsSelected", typeof(bool), typeof(TreeViewItem), new PropertyMetadata(false, OnIsSelectedChanged));
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpanded", typeof(bool), typeof(TreeViewItem), new PropertyMetadata(false, OnIsExpandedChanged));
        public static readonly DependencyProperty HasItemsProperty =
            DependencyProperty.Register("HasItems", typeof(bool), typeof(TreeViewItem), null);

        bool _quiet;

        public TreeViewItem()
        {
            DefaultStyleKey = typeof(TreeViewItem);
        }

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        public bool IsExpanded
        {
            get => (bool)GetValue(IsExpandedProperty);
            set => SetValue(IsExpandedProperty, value);
        }

        public bool HasItems => Items.Count > 0;

        public event RoutedEventHandler Selected;
        public event RoutedEventHandler Unselected;
        public event RoutedEventHandler Expanded;
        public event RoutedEventHandler Collapsed;

        internal TreeView ParentTreeView { get; set; }

        /// <summary>The item this container stands for (itself when it is its own container).</summary>
        internal object ItemForSelection
        {
            get
            {
                ItemsControl owner = (ItemsControl)ParentItemsControl ?? ParentTreeView;
                if (owner != null)
                {
                    object item = owner.ItemContainerGenerator.ItemFromContainer(this);
                    if (item != DependencyProperty.UnsetValue)
                        return item;
                }
                return this;
            }
        }

        internal HeaderedItemsControl ParentItemsControl { get; set; }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItem();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItem;
        }

        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            TreeViewItem container = element as TreeViewItem;
            if (container != null)
            {
                container.ParentTreeView = ParentTreeView;
                container.ParentItemsControl = this;
                HeaderedItemsControl.PrepareHeaderedContainer(container, item, ItemTemplate, ItemContainerStyle);
                return;
            }
            base.PrepareContainerForItemOverride(element, item);
        }

        protected override void ClearContainerForItemOverride(DependencyObject element, object item)
        {
            TreeViewItem container = element as TreeViewItem;
            if (container != null)
                container.OnRemovedFromTree();
            base.ClearContainerForItemOverride(element, item);
        }

        internal override void OnItemsChangedInternal(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChangedInternal(e);
            SetValue(HasItemsProperty, Items.Count > 0);
            TreeView tree = ParentTreeView;
            if (tree != null && tree.SelectedContainer != null && !tree.SelectedContainer.IsInTree(tree))
                tree.OnItemSelectionChanged(tree.SelectedContainer, false);
        }

        /// <summary>True while this container is still reachable from the tree through the generators.</summary>
        internal bool IsInTree(TreeView tree)
        {
            ItemsControl owner = (ItemsControl)ParentItemsControl ?? tree;
            if (owner.ItemContainerGenerator.IndexFromContainer(this) < 0)
                return false;
            TreeViewItem parent = ParentItemsControl as TreeViewItem;
            return parent == null || parent.IsInTree(tree);
        }

        internal void OnRemovedFromTree()
        {
            TreeView tree = ParentTreeView;
            if (tree != null && tree.SelectedContainer == this)
                tree.OnItemSelectionChanged(this, false);
        }

        internal void SetSelectedQuietly(bool value)
        {
            _quiet = true;
            try
            {
                IsSelected = value;
            }
            finally
            {
                _quiet = false;
            }
            (value ? Selected : Unselected)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)d;
            if (item._quiet)
                return;
            bool selected = (bool)e.NewValue;
            item.ParentTreeView?.OnItemSelectionChanged(item, selected);
            (selected ? item.Selected : item.Unselected)?.Invoke(item, new RoutedEventArgs { OriginalSource = item });
        }

        static void OnIsExpandedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)d;
            ((bool)e.NewValue ? item.Expanded : item.Collapsed)?.Invoke(item, new RoutedEventArgs { OriginalSource = item });
        }

        /// <summary>A click on the item selects it, as in Silverlight.</summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled || !IsEnabled)
                return;
            e.Handled = true;
            Focus();
            IsSelected = true;
        }
    }
}
