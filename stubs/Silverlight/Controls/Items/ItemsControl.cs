// Stand-in for Silverlight 4's ItemsControl, ItemCollection, ItemContainerGenerator, ItemsPresenter and the
// Toolkit's ItemsControlExtensions.GetContainers. Every item gets its container at once (an item that is a
// container is used as it is; others get one holding the item as Content and DataContext, shown by the
// ItemTemplate); containers are children of the template's ItemsPresenter (a StackPanel), else of the control.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;

namespace System.Windows.Controls;

[ContentProperty("Items")]
public class ItemsControl : Control
{
    /// <summary>
    /// Setting ItemsSource while Items holds entries replaces them here, and Items stays writable
    /// afterwards; Silverlight throws InvalidOperationException in both cases.
    /// </summary>
    public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ItemsControl),
        new PropertyMetadata(null, (d, e) => ((ItemsControl)d).SourceChanged((INotifyCollectionChanged)e.OldValue, e.NewValue as IEnumerable)));

    DataTemplate _itemTemplate;
    ItemsPresenter _presenter;

    public ItemsControl()
    {
        Items = new ItemCollection(this);
        ItemContainerGenerator = new ItemContainerGenerator();
    }

    public ItemCollection Items { get; }
    public ItemContainerGenerator ItemContainerGenerator { get; }
    public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
    public DataTemplate ItemTemplate { get => _itemTemplate; set { _itemTemplate = value; Regenerate(); } }

    // The style put on new containers (ItemContainerStyle of the subclasses that have one).
    internal virtual Style ContainerStyle => null;

    protected virtual DependencyObject GetContainerForItemOverride() => new ContentControl();

    protected virtual bool IsItemItsOwnContainerOverride(object item) => item is UIElement;

    protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        if (element != item && element is ContentControl control)
        {
            control.DataContext = item;
            control.Content = item;
            control.ContentTemplate ??= ItemTemplate;
        }
    }

    protected virtual void ClearContainerForItemOverride(DependencyObject element, object item)
    {
    }

    // Selector and TreeView keep their selection in step here.
    internal virtual void OnItemsChangedInternal(object added)
    {
    }

    public override void OnApplyTemplate()
    {
        base.OnApplyTemplate();
        ConnectPresenter(FindPresenter(TemplateRoot));
    }

    ItemsPresenter FindPresenter(UIElement element) => element == null || element is ItemsControl && element != this ? null
        : element is ItemsPresenter p && p.TemplatedParentInternal == this ? p
        : element.GetTreeChildren().Where(c => ItemContainerGenerator.IndexFromContainer(c) < 0).Select(FindPresenter).FirstOrDefault(p => p != null);

    internal void ConnectPresenter(ItemsPresenter presenter)
    {
        if (presenter == _presenter)
            return;
        var containers = ItemContainerGenerator.Elements;
        containers.ForEach(Detach);
        _presenter = presenter;
        containers.ForEach(c => Attach(c, -1));
    }

    internal override IEnumerable<UIElement> GetNonTemplateChildren() => GetLogicalChildren();

    internal override IEnumerable<UIElement> GetLogicalChildren() => _presenter == null ? ItemContainerGenerator.Elements : Array.Empty<UIElement>();

    void Attach(UIElement container, int index)
    {
        if (_presenter == null)
            SetParent(container, this);
        else if (index < 0)
            _presenter.Panel.Children.Add(container);
        else
            _presenter.Panel.Children.Insert(index, container);
    }

    void Detach(UIElement container)
    {
        if (container.ParentNode is Panel panel && panel == _presenter?.Panel)
            panel.Children.Remove(container);
        else
            ClearParent(container, this);
    }

    void SourceChanged(INotifyCollectionChanged old, IEnumerable source)
    {
        if (old != null)
            old.CollectionChanged -= SourceCollectionChanged;
        if (source is INotifyCollectionChanged observed)
            observed.CollectionChanged += SourceCollectionChanged;
        Items.Reset(source);
    }

    // The sources here only add and remove.
    void SourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // A Reset notice, such as ObservableCollection<T>.Clear sends, carries no OldItems or
        // NewItems, so it changes nothing here; Silverlight rebuilds the items from the source on
        // Reset.
        if (e.OldItems != null)
            foreach (object _ in e.OldItems)
                Items.RemoveAt(e.OldStartingIndex);
        if (e.NewItems != null)
            for (int i = 0; i < e.NewItems.Count; i++)
                Items.Insert(e.NewStartingIndex + i, e.NewItems[i]);
    }

    internal void ItemInserted(int index, object item)
    {
        AddContainer(index, item);
        OnItemsChangedInternal(item);
    }

    internal void ItemRemoved(int index, object item)
    {
        RemoveContainer(index, item);
        OnItemsChangedInternal(null);
    }

    // Makes every container again (ItemTemplate or ItemContainerStyle changed, or the items were reset).
    internal void Regenerate()
    {
        for (int i = ItemContainerGenerator.Count - 1; i >= 0; i--)
            RemoveContainer(i, ItemContainerGenerator.ItemFromIndex(i));
        for (int i = 0; i < Items.Count; i++)
            AddContainer(i, Items[i]);
        OnItemsChangedInternal(null);
    }

    void AddContainer(int index, object item)
    {
        DependencyObject container = IsItemItsOwnContainerOverride(item) ? item as DependencyObject : GetContainerForItemOverride();
        ItemContainerGenerator.Insert(index, container, item);
        if (container is FrameworkElement element && ContainerStyle != null && element.Style == null)
            element.Style = ContainerStyle;
        PrepareContainerForItemOverride(container, item);
        Attach((UIElement)container, index);
    }

    void RemoveContainer(int index, object item)
    {
        DependencyObject container = ItemContainerGenerator.ContainerFromIndex(index);
        ItemContainerGenerator.RemoveAt(index);
        Detach((UIElement)container);
        ClearContainerForItemOverride(container, item);
    }
}

// The items: the control's own list, or a copy of ItemsSource kept in step with it.
public sealed class ItemCollection : Collection<object>
{
    readonly ItemsControl _owner;

    internal ItemCollection(ItemsControl owner) => _owner = owner;

    protected override void InsertItem(int index, object item)
    {
        base.InsertItem(index, item);
        _owner.ItemInserted(index, item);
    }

    protected override void RemoveItem(int index)
    {
        object item = this[index];
        base.RemoveItem(index);
        _owner.ItemRemoved(index, item);
    }

    protected override void ClearItems()
    {
        base.ClearItems();
        _owner.Regenerate();
    }

    internal void Reset(IEnumerable source)
    {
        Items.Clear();
        foreach (object item in source ?? Array.Empty<object>())
            Items.Add(item);
        _owner.Regenerate();
    }
}

// The container of each item, in item order.
public sealed class ItemContainerGenerator
{
    readonly List<DependencyObject> _containers = new();
    readonly List<object> _items = new();

    internal int Count => _containers.Count;
    internal List<UIElement> Elements => _containers.OfType<UIElement>().ToList();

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

    public DependencyObject ContainerFromItem(object item) => ContainerFromIndex(_items.IndexOf(item));

    internal DependencyObject ContainerFromIndex(int index) => index >= 0 && index < _containers.Count ? _containers[index] : null;

    internal object ItemFromIndex(int index) => _items[index];

    public int IndexFromContainer(DependencyObject container) => _containers.FindIndex(c => ReferenceEquals(c, container));

    internal object ItemFromContainer(DependencyObject container) => _items[IndexFromContainer(container)];
}

// Where a template shows the items: a StackPanel holding the containers.
public sealed class ItemsPresenter : FrameworkElement
{
    Panel _panel;

    internal Panel Panel
    {
        get
        {
            // There is no ItemsPanel here: the panel is always a new StackPanel, whereas
            // Silverlight builds it from the owner's ItemsPanel template, which is a StackPanel
            // only by default.
            if (_panel == null)
                SetParent(_panel = new StackPanel(), this);
            return _panel;
        }
    }

    internal override IEnumerable<UIElement> GetVisualChildren() => new UIElement[] { Panel };

    internal override void OnEnteringLiveTree() => (TemplatedParentInternal as ItemsControl)?.ConnectPresenter(this);
}

public static class ItemsControlExtensions
{
    public static IEnumerable<DependencyObject> GetContainers(this ItemsControl control) => control.ItemContainerGenerator.Elements;
}
