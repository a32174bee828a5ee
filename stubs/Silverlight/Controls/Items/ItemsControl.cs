// Stand-in for Silverlight 4's System.Windows.Controls.ItemsControl, ItemCollection,
// ItemContainerGenerator, ItemsPresenter and ItemsPanelTemplate, and the Silverlight Toolkit's
// System.Windows.Controls.ItemsControlExtensions.GetContainers. An ItemsControl makes a container
// per item at once (no virtualization, no layout): an item that is already a container is used as
// it is; any other gets a container (ContentPresenter here, ListBoxItem, ComboBoxItem, TreeViewItem
// in the subclasses) whose Content and DataContext are the item and whose ContentTemplate is the
// ItemTemplate. The containers are children of the template's ItemsPresenter panel when there is
// one, else of the ItemsControl itself.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows.Markup;

namespace System.Windows.Controls
{
    [ContentProperty("Items")]
    public class ItemsControl : Control
    {
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl), new PropertyMetadata(null, OnItemsSourceChanged));
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ItemsControl), new PropertyMetadata(null, OnItemTemplateChanged));
        public static readonly DependencyProperty ItemsPanelProperty =
            DependencyProperty.Register("ItemsPanel", typeof(ItemsPanelTemplate), typeof(ItemsControl), null);
        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(ItemsControl), new PropertyMetadata(string.Empty));

        readonly ItemCollection _items;
        readonly ItemContainerGenerator _generator;
        INotifyCollectionChanged _observedSource;
        ItemsPresenter _presenter;

        public ItemsControl()
        {
            _items = new ItemCollection(this);
            _generator = new ItemContainerGenerator(this);
        }

        public ItemCollection Items => _items;

        public ItemContainerGenerator ItemContainerGenerator => _generator;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => (DataTemplate)GetValue(ItemTemplateProperty);
            set => SetValue(ItemTemplateProperty, value);
        }

        public ItemsPanelTemplate ItemsPanel
        {
            get => (ItemsPanelTemplate)GetValue(ItemsPanelProperty);
            set => SetValue(ItemsPanelProperty, value);
        }

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        /// <summary>The ItemsControl that made (or holds) this container, or null.</summary>
        public static ItemsControl ItemsControlFromItemContainer(DependencyObject container)
        {
            for (DependencyObject d = (container as UIElement)?.ParentNode; d != null; d = (d as UIElement)?.ParentNode)
            {
                ItemsControl owner = d as ItemsControl;
                if (owner != null && owner._generator.IndexFromContainer(container) >= 0)
                    return owner;
            }
            return null;
        }

        protected virtual DependencyObject GetContainerForItemOverride()
        {
            return new ContentPresenter();
        }

        protected virtual bool IsItemItsOwnContainerOverride(object item)
        {
            return item is UIElement;
        }

        /// <summary>Puts the item in its container: Content, DataContext, ContentTemplate, Style.</summary>
        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            if (ReferenceEquals(element, item))
                return;
            ContentControl contentControl = element as ContentControl;
            if (contentControl != null)
            {
                contentControl.DataContext = item;
                contentControl.Content = item;
                if (ItemTemplate != null && contentControl.ReadLocalValue(ContentControl.ContentTemplateProperty) == DependencyProperty.UnsetValue)
                    contentControl.ContentTemplate = ItemTemplate;
                return;
            }
            ContentPresenter presenter = element as ContentPresenter;
            if (presenter != null)
            {
                presenter.DataContext = item;
                presenter.Content = item;
                if (ItemTemplate != null)
                    presenter.ContentTemplate = ItemTemplate;
            }
        }

        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item)
        {
        }

        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>Finds the template's ItemsPresenter and moves the containers into its panel.</summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            ConnectPresenter(FindPresenter(TemplateRoot));
        }

        ItemsPresenter FindPresenter(UIElement element)
        {
            if (element == null)
                return null;
            ItemsPresenter presenter = element as ItemsPresenter;
            if (presenter != null && presenter.TemplatedParentInternal == this)
                return presenter;
            // Containers are not searched: a presenter inside an item belongs to that item.
            if (element is ItemsControl && element != this)
                return null;
            foreach (UIElement child in element.GetTreeChildren())
            {
                if (_generator.IndexFromContainer(child) >= 0)
                    continue;
                ItemsPresenter found = FindPresenter(child);
                if (found != null)
                    return found;
            }
            return null;
        }

        internal void ConnectPresenter(ItemsPresenter presenter)
        {
            if (presenter == _presenter)
                return;
            var containers = _generator.Containers;
            foreach (UIElement container in containers)
                DetachContainer(container);
            _presenter = presenter;
            foreach (UIElement container in containers)
                AttachContainer(container, -1);
        }

        internal Panel HostPanel => _presenter?.Panel;

        internal override IEnumerable<UIElement> GetNonTemplateChildren()
        {
            return _presenter == null ? _generator.Containers : Array.Empty<UIElement>();
        }

        internal override IEnumerable<UIElement> GetLogicalChildren()
        {
            return _presenter == null ? _generator.Containers : Array.Empty<UIElement>();
        }

        void AttachContainer(UIElement container, int index)
        {
            if (container == null)
                return;
            Panel panel = HostPanel;
            if (panel != null)
            {
                if (index < 0 || index > panel.Children.Count)
                    panel.Children.Add(container);
                else
                    panel.Children.Insert(index, container);
            }
            else
            {
                SetParent(container, this);
            }
        }

        void DetachContainer(UIElement container)
        {
            if (container == null)
                return;
            Panel panel = container.ParentNode as Panel;
            if (panel != null && panel == HostPanel)
                panel.Children.Remove(container);
            else
                ClearParent(container, this);
        }

        // ---- items ----

        static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ItemsControl)d).ItemsSourceChanged((IEnumerable)e.OldValue, (IEnumerable)e.NewValue);
        }

        void ItemsSourceChanged(IEnumerable oldSource, IEnumerable newSource)
        {
            if (newSource != null && oldSource == null && _items.Count > 0 && !_items.IsSourceBacked)
                throw new InvalidOperationException("Items collection must be empty before using ItemsSource.");
            if (_observedSource != null)
            {
                _observedSource.CollectionChanged -= OnSourceCollectionChanged;
                _observedSource = null;
            }
            _observedSource = newSource as INotifyCollectionChanged;
            if (_observedSource != null)
                _observedSource.CollectionChanged += OnSourceCollectionChanged;
            _items.ResetFromSource(newSource);
        }

        void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            _items.OnSourceChanged(ItemsSource, e);
        }

        static void OnItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ItemsControl)d).OnContainerSettingChanged();
        }

        /// <summary>The containers are made again when ItemTemplate or ItemContainerStyle changes.</summary>
        internal void OnContainerSettingChanged()
        {
            if (_items.Count > 0)
                RegenerateAll();
        }

        /// <summary>Metadata for the subclasses' ItemContainerStyle properties.</summary>
        internal static PropertyMetadata ContainerStyleMetadata()
        {
            return new PropertyMetadata(null, (d, e) => ((ItemsControl)d).OnContainerSettingChanged());
        }

        /// <summary>Called by ItemCollection after its list changed.</summary>
        internal void ItemsCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    for (int i = 0; i < e.NewItems.Count; i++)
                        InsertContainer(e.NewStartingIndex + i, e.NewItems[i]);
                    break;
                case NotifyCollectionChangedAction.Remove:
                    for (int i = 0; i < e.OldItems.Count; i++)
                        RemoveContainer(e.OldStartingIndex, e.OldItems[i]);
                    break;
                case NotifyCollectionChangedAction.Move when e.OldItems.Count == 1:
                    MoveContainer(e.OldStartingIndex, e.NewStartingIndex);
                    break;
                default:
                    RegenerateAll();
                    break;
            }
            OnItemsChanged(e);
            OnItemsChangedInternal(e);
        }

        /// <summary>Selector keeps its selection in step here (after the containers changed).</summary>
        internal virtual void OnItemsChangedInternal(NotifyCollectionChangedEventArgs e)
        {
        }

        void InsertContainer(int index, object item)
        {
            DependencyObject container;
            if (IsItemItsOwnContainerOverride(item))
                container = item as DependencyObject;
            else
                container = GetContainerForItemOverride();
            _generator.Insert(index, container, item);
            PrepareContainer(container, item);
            AttachContainer(container as UIElement, index);
            OnContainerPrepared(container, item);
        }

        void PrepareContainer(DependencyObject container, object item)
        {
            FrameworkElement element = container as FrameworkElement;
            Style containerStyle = ItemContainerStyleInternal;
            if (element != null && containerStyle != null && element.ReadLocalValue(StyleProperty) == DependencyProperty.UnsetValue)
                element.Style = containerStyle;
            PrepareContainerForItemOverride(container, item);
        }

        /// <summary>The style put on containers (Selector's and TreeView's ItemContainerStyle).</summary>
        internal virtual Style ItemContainerStyleInternal => null;

        /// <summary>Runs after a container was made and linked (Selector reads IsSelected here).</summary>
        internal virtual void OnContainerPrepared(DependencyObject container, object item)
        {
        }

        void RemoveContainer(int index, object item)
        {
            DependencyObject container = _generator.ContainerFromIndex(index);
            _generator.RemoveAt(index);
            DetachContainer(container as UIElement);
            ClearContainerForItemOverride(container, item);
        }

        void MoveContainer(int oldIndex, int newIndex)
        {
            DependencyObject container = _generator.ContainerFromIndex(oldIndex);
            object item = _generator.ItemFromIndex(oldIndex);
            _generator.RemoveAt(oldIndex);
            DetachContainer(container as UIElement);
            _generator.Insert(newIndex, container, item);
            AttachContainer(container as UIElement, newIndex);
        }

        /// <summary>Drops every container and makes them again from Items.</summary>
        void RegenerateAll()
        {
            for (int i = _generator.Count - 1; i >= 0; i--)
                RemoveContainer(i, _generator.ItemFromIndex(i));
            for (int i = 0; i < _items.Count; i++)
                InsertContainer(i, _items[i]);
        }
    }

    /// <summary>
    /// The items of an ItemsControl: its own list, or a read-only mirror of ItemsSource.
    /// </summary>
    public sealed class ItemCollection : IList, INotifyCollectionChanged
    {
        readonly ItemsControl _owner;
        readonly List<object> _list = new List<object>();

        internal ItemCollection(ItemsControl owner)
        {
            _owner = owner;
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        internal bool IsSourceBacked { get; private set; }

        public int Count => _list.Count;
        public bool IsReadOnly => IsSourceBacked;
        public bool IsFixedSize => false;
        public bool IsSynchronized => false;
        public object SyncRoot => _list;

        public object this[int index]
        {
            get => _list[index];
            set
            {
                CheckWritable();
                object old = _list[index];
                _list[index] = value;
                Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, old, index));
            }
        }

        public int Add(object value)
        {
            Insert(_list.Count, value);
            return _list.Count - 1;
        }

        public void Insert(int index, object value)
        {
            CheckWritable();
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            _list.Insert(index, value);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, value, index));
        }

        public void Remove(object value)
        {
            CheckWritable();
            int index = _list.IndexOf(value);
            if (index >= 0)
                RemoveAt(index);
        }

        public void RemoveAt(int index)
        {
            CheckWritable();
            object item = _list[index];
            _list.RemoveAt(index);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, index));
        }

        public void Clear()
        {
            CheckWritable();
            _list.Clear();
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        public bool Contains(object value) => _list.Contains(value);
        public int IndexOf(object value) => _list.IndexOf(value);
        public void CopyTo(Array array, int index) => ((ICollection)_list).CopyTo(array, index);
        public IEnumerator GetEnumerator() => new List<object>(_list).GetEnumerator();

        void CheckWritable()
        {
            if (IsSourceBacked)
                throw new InvalidOperationException("Operation not supported while ItemsSource is in use.");
        }

        void Raise(NotifyCollectionChangedEventArgs e)
        {
            _owner.ItemsCollectionChanged(e);
            CollectionChanged?.Invoke(this, e);
        }

        internal void ResetFromSource(IEnumerable source)
        {
            IsSourceBacked = source != null;
            _list.Clear();
            if (source != null)
                foreach (object item in source)
                    _list.Add(item);
            Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>Applies a change of ItemsSource to the mirror, item by item where it can.</summary>
        internal void OnSourceChanged(IEnumerable source, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add when e.NewStartingIndex >= 0:
                    for (int i = 0; i < e.NewItems.Count; i++)
                    {
                        _list.Insert(e.NewStartingIndex + i, e.NewItems[i]);
                        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, e.NewItems[i], e.NewStartingIndex + i));
                    }
                    break;
                case NotifyCollectionChangedAction.Remove when e.OldStartingIndex >= 0:
                    for (int i = 0; i < e.OldItems.Count; i++)
                    {
                        object item = _list[e.OldStartingIndex];
                        _list.RemoveAt(e.OldStartingIndex);
                        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Remove, item, e.OldStartingIndex));
                    }
                    break;
                case NotifyCollectionChangedAction.Move when e.OldItems.Count == 1 && e.OldStartingIndex >= 0 && e.NewStartingIndex >= 0:
                    {
                        object item = _list[e.OldStartingIndex];
                        _list.RemoveAt(e.OldStartingIndex);
                        _list.Insert(e.NewStartingIndex, item);
                        Raise(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Move, item, e.NewStartingIndex, e.OldStartingIndex));
                    }
                    break;
                default:
                    ResetFromSource(source);
                    break;
            }
        }
    }

    /// <summary>Keeps the container of each item, in item order.</summary>
    public sealed class ItemContainerGenerator
    {
        readonly List<DependencyObject> _containers = new List<DependencyObject>();
        readonly List<object> _items = new List<object>();

        internal ItemContainerGenerator(ItemsControl owner)
        {
        }

        internal int Count => _containers.Count;

        internal List<UIElement> Containers
        {
            get
            {
                var list = new List<UIElement>();
                foreach (DependencyObject container in _containers)
                    if (container is UIElement element)
                        list.Add(element);
                return list;
            }
        }

        internal void Insert(int index, DependencyObject container, object item)
        {
            _containers.Insert(index, container);
            _items.Insert(index, item);
        }

        internal void RemoveAt(int index)
        {
            _containers.RemoveAt(index);
            _items.RemoveAt(index);
        }

        internal object ItemFromIndex(int index) => index >= 0 && index < _items.Count ? _items[index] : null;

        public DependencyObject ContainerFromIndex(int index)
        {
            return index >= 0 && index < _containers.Count ? _containers[index] : null;
        }

        public DependencyObject ContainerFromItem(object item)
        {
            int index = _items.IndexOf(item);
            return index >= 0 ? _containers[index] : null;
        }

        public int IndexFromContainer(DependencyObject container)
        {
            for (int i = 0; i < _containers.Count; i++)
                if (ReferenceEquals(_containers[i], container))
                    return i;
            return -1;
        }

        public object ItemFromContainer(DependencyObject container)
        {
            int index = IndexFromContainer(container);
            return index >= 0 ? _items[index] : DependencyProperty.UnsetValue;
        }
    }

    /// <summary>The template of the panel that holds an ItemsControl's containers.</summary>
    public sealed class ItemsPanelTemplate : FrameworkTemplate
    {
    }

    /// <summary>
    /// Marks where an ItemsControl's template shows the items: it holds the items panel (the
    /// ItemsPanel template's, or a StackPanel), whose children are the containers.
    /// </summary>
    public sealed class ItemsPresenter : FrameworkElement
    {
        Panel _panel;

        internal Panel Panel
        {
            get
            {
                if (_panel == null)
                {
                    ItemsControl owner = TemplatedParentInternal as ItemsControl;
                    ItemsPanelTemplate template = owner?.ItemsPanel;
                    NameScope scope;
                    _panel = (template != null ? template.Instantiate(owner, out scope) as Panel : null) ?? new StackPanel();
                    SetParent(_panel, this);
                }
                return _panel;
            }
        }

        internal override IEnumerable<UIElement> GetVisualChildren()
        {
            return new UIElement[] { Panel };
        }

        internal override void OnEnteringLiveTree()
        {
            base.OnEnteringLiveTree();
            (TemplatedParentInternal as ItemsControl)?.ConnectPresenter(this);
        }
    }
}

namespace System.Windows.Controls
{
    /// <summary>Stand-in for the Silverlight Toolkit's ItemsControlExtensions (the part the code uses).</summary>
    public static class ItemsControlExtensions
    {
        /// <summary>The item containers of the control, in item order.</summary>
        public static IEnumerable<DependencyObject> GetContainers(this ItemsControl control)
        {
            if (control == null)
                throw new ArgumentNullException(nameof(control));
            var list = new List<DependencyObject>();
            for (int i = 0; i < control.Items.Count; i++)
            {
                DependencyObject container = control.ItemContainerGenerator.ContainerFromIndex(i);
                if (container != null)
                    list.Add(container);
            }
            return list;
        }
    }
}
