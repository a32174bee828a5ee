// Stand-in for Silverlight 4's HeaderedItemsControl and the SDK's TreeView and TreeViewItem. An item's container
// shows it as Header through the ItemTemplate; a HierarchicalDataTemplate's ItemsSource binding against the item
// gives the children, shown with its ItemTemplate (else the same). TreeView.SelectedItem is read-only as in
// Silverlight: TreeViewItem.IsSelected (or a click) selects, one item in the tree, and SelectedItemChanged tells.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace System.Windows.Controls;

public class HeaderedItemsControl : ItemsControl
{
    readonly ContentHost _header;
    object _headerValue;
    DataTemplate _headerTemplate;
    Style _containerStyle;

    public HeaderedItemsControl() => _header = new ContentHost(this);

    /// <summary>
    /// Header, HeaderTemplate and ItemContainerStyle are plain properties here, with no dependency
    /// property behind them as in the Silverlight SDK, so neither a binding nor a style can set
    /// them.
    /// </summary>
    public object Header
    {
        get => _headerValue;
        set
        {
            object old = _headerValue;
            _header.Update(old, _headerValue = value, _headerTemplate);
        }
    }

    public DataTemplate HeaderTemplate
    {
        get => _headerTemplate;
        set => _header.Update(_headerValue, _headerValue, _headerTemplate = value);
    }

    public Style ItemContainerStyle { get => _containerStyle; set { _containerStyle = value; Regenerate(); } }

    internal override Style ContainerStyle => _containerStyle;

    internal override IEnumerable<UIElement> GetLogicalChildren() => _header.Presented == null ? base.GetLogicalChildren() : new[] { _header.Presented }.Concat(base.GetLogicalChildren());

    // How the SDK prepares a tree item: header and its template, then from a HierarchicalDataTemplate the
    // children's template, container style and ItemsSource binding.
    internal static void Prepare(TreeViewItem container, object item, DataTemplate template, Style style)
    {
        var hierarchy = template as HierarchicalDataTemplate;
        container.DataContext = item;
        container.HeaderTemplate ??= template;
        container.Header = item;
        container.ItemTemplate ??= hierarchy?.ItemTemplate ?? template;
        container.ItemContainerStyle ??= style;
        if (hierarchy?.ItemsSource != null)
            container.SetBinding(ItemsSourceProperty, hierarchy.ItemsSource);
    }
}

public class TreeView : ItemsControl
{
    Style _containerStyle;

    public object SelectedItem { get; private set; }

    public Style ItemContainerStyle { get => _containerStyle; set { _containerStyle = value; Regenerate(); } }

    internal override Style ContainerStyle => _containerStyle;

    internal TreeViewItem SelectedContainer { get; private set; }

    public event RoutedPropertyChangedEventHandler<object> SelectedItemChanged;

    protected override DependencyObject GetContainerForItemOverride() => new TreeViewItem();

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        var container = (TreeViewItem)element;
        container.Tree = this;
        HeaderedItemsControl.Prepare(container, item, ItemTemplate, _containerStyle);
    }

    protected override void ClearContainerForItemOverride(DependencyObject element, object item) => ((TreeViewItem)element).Unselect();

    internal void OnItemSelected(TreeViewItem container, bool selected)
    {
        object old = SelectedItem;
        if (selected)
        {
            TreeViewItem previous = SelectedContainer;
            SelectedContainer = container;
            if (previous != null && previous != container)
                previous.IsSelected = false;
            SelectedItem = container.Item;
        }
        else if (SelectedContainer == container)
        {
            SelectedContainer = null;
            SelectedItem = null;
        }
        if (!Equals(old, SelectedItem))
            SelectedItemChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<object>(old, SelectedItem) { OriginalSource = this });
    }

    // A selected item no longer reachable through the containers is unselected.
    internal override void OnItemsChangedInternal(object added)
    {
        if (SelectedContainer != null && !SelectedContainer.InTree)
            SelectedContainer.Unselect();
    }
}

public class TreeViewItem : HeaderedItemsControl
{
    /// <summary>
    /// Changing IsExpanded here changes nothing that is shown or generated, and this stub has no
    /// Expanded or Collapsed event, both of which the SDK's TreeViewItem raises.
    /// </summary>
    public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Reg<bool>();

    bool _selected;

    public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }

    /// <summary>
    /// IsSelected is a plain property here, where the SDK's TreeViewItem backs it with
    /// IsSelectedProperty.
    /// </summary>
    public bool IsSelected
    {
        get => _selected;
        set
        {
            if (_selected == value)
                return;
            _selected = value;
            Tree?.OnItemSelected(this, value);
        }
    }

    internal TreeView Tree { get; set; }
    internal ItemsControl Owner { get; set; }

    internal object Item => (Owner ?? Tree).ItemContainerGenerator.ItemFromContainer(this);

    internal bool InTree => (Owner ?? (ItemsControl)Tree)?.ItemContainerGenerator.IndexFromContainer(this) >= 0 && (Owner as TreeViewItem)?.InTree != false;

    internal void Unselect()
    {
        if (Tree?.SelectedContainer == this)
            Tree.OnItemSelected(this, false);
    }

    protected override DependencyObject GetContainerForItemOverride() => new TreeViewItem();

    protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
    {
        var container = (TreeViewItem)element;
        container.Tree = Tree;
        container.Owner = this;
        Prepare(container, item, ItemTemplate, ItemContainerStyle);
    }

    protected override void ClearContainerForItemOverride(DependencyObject element, object item) => ((TreeViewItem)element).Unselect();

    internal override void OnItemsChangedInternal(object added) => Tree?.OnItemsChangedInternal(null);

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
        e.Handled = true;
        IsSelected = true;
    }
}
