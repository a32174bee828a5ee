// Stand-in for Silverlight 4's System.Windows.UIElement and FrameworkElement. Elements form a tree
// and keep state; no layout: ActualWidth/ActualHeight are Width/Height, positions are sums of
// Margin and Canvas.Left/Top. Hooks for the other stand-ins: Get*Children,
// SetParent/ClearParent, EnterLiveTree/LeaveLiveTree (Loaded, Unloaded), internal Raise* input.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace System.Windows;

public abstract class UIElement : DependencyObject
{
    public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent();

    internal DependencyObject ParentNode;
    // Added with AddHandler; MouseLeftButtonDownEvent is the one routed event.
    List<(MouseButtonEventHandler Handler, bool HandledToo)> _handlers;

    public Visibility Visibility { get; set; }
    public double Opacity { get; set; }
    public bool IsHitTestVisible { get; set; }
    public Transform RenderTransform { get; set; }
    public Projection Projection { get; set; }
    public Geometry Clip { get; set; }
    public Effect Effect { get; set; }
    public bool AllowDrop { get; set; }

    public event KeyEventHandler KeyDown;
    public event KeyEventHandler KeyUp;
    public event MouseButtonEventHandler MouseLeftButtonDown;
    public event MouseButtonEventHandler MouseLeftButtonUp;
    public event MouseButtonEventHandler MouseRightButtonDown;
    public event DragEventHandler Drop;

    public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo) =>
        (_handlers ??= new()).Add(((MouseButtonEventHandler)handler, handledEventsToo));

    public GeneralTransform TransformToVisual(UIElement visual)
    {
        Point from = OffsetFromRoot(), to = visual?.OffsetFromRoot() ?? new Point();
        return new TranslateTransform { X = from.X - to.X, Y = from.Y - to.Y };
    }

    internal Point OffsetFromRoot()
    {
        double x = 0, y = 0;
        for (UIElement e = this; e != null; e = e.ParentNode as UIElement)
        {
            if (e is FrameworkElement fe)
            {
                x += fe.Margin.Left;
                y += fe.Margin.Top;
            }
            if (e.ParentNode is Canvas)
            {
                x += Canvas.GetLeft(e);
                y += Canvas.GetTop(e);
            }
        }
        return new Point(x, y);
    }

    // ---- tree: "live" = in the RootVisual's tree or an open popup

    internal bool IsLive { get; private set; }

    internal virtual IEnumerable<UIElement> GetVisualChildren() => Array.Empty<UIElement>();

    internal virtual IEnumerable<UIElement> GetLogicalChildren() => Array.Empty<UIElement>();

    internal List<UIElement> GetTreeChildren() => GetVisualChildren().Concat(GetLogicalChildren()).Where(c => c != null).Distinct().ToList();

    internal static void SetParent(UIElement child, DependencyObject parent)
    {
        if (child == null)
            return;
        child.ParentNode = parent;
        child.OnParentChanged();
        if ((parent as UIElement)?.IsLive == true)
            child.EnterLiveTree();
    }

    internal static void ClearParent(UIElement child, DependencyObject parent)
    {
        if (child == null || child.ParentNode != parent)
            return;
        child.ParentNode = null;
        child.LeaveLiveTree();
        child.OnParentChanged();
    }

    internal virtual void OnParentChanged() { }

    // Templates are applied, then Loaded runs, parents before children.
    internal void EnterLiveTree()
    {
        if (IsLive)
            return;
        IsLive = true;
        OnEnteringLiveTree();
        RaiseLoaded();
        foreach (UIElement child in GetTreeChildren())
            if (IsLive)
                child.EnterLiveTree();
    }

    internal void LeaveLiveTree()
    {
        if (!IsLive)
            return;
        IsLive = false;
        foreach (UIElement child in GetTreeChildren())
            child.LeaveLiveTree();
        RaiseUnloaded();
    }

    internal virtual void OnEnteringLiveTree() { }

    internal virtual void RaiseLoaded() { }

    internal virtual void RaiseUnloaded() { }

    // ---- input, routed from the element up its parents

    internal virtual void OnMouseLeftButtonDownInternal(MouseButtonEventArgs e) { }

    // At each element, unless Handled: the class handler, then the event's handlers; then any that go on
    // (the handlers added with AddHandler, which with handledEventsToo run even when Handled).
    void Route<T>(T args, Func<T, bool> handled, Action<UIElement, T> onEvent, Action<UIElement, T> onClass = null, Action<UIElement, T> always = null)
    {
        for (UIElement e = this; e != null; e = e.ParentNode as UIElement)
        {
            if (!handled(args))
                onClass?.Invoke(e, args);
            if (!handled(args))
                onEvent(e, args);
            always?.Invoke(e, args);
        }
    }

    internal void RaiseKeyUp(Key key) => Route(new KeyEventArgs(key) { OriginalSource = this }, a => a.Handled, (e, a) => e.KeyUp?.Invoke(e, a));

    // The point is relative to this element.
    MouseButtonEventArgs MouseArgs(Point p)
    {
        Point offset = OffsetFromRoot();
        return new MouseButtonEventArgs(new Point(p.X + offset.X, p.Y + offset.Y)) { OriginalSource = this };
    }

    internal void RaiseMouseLeftButtonDown(Point position) =>
        Route(MouseArgs(position), a => a.Handled, (e, a) => e.MouseLeftButtonDown?.Invoke(e, a), (e, a) => e.OnMouseLeftButtonDownInternal(a),
            (e, a) => e._handlers?.ToList().ForEach(h => { if (h.HandledToo || !a.Handled) h.Handler(e, a); }));

    internal void RaiseMouseLeftButtonUp(Point position) =>
        Route(MouseArgs(position), a => a.Handled, (e, a) => e.MouseLeftButtonUp?.Invoke(e, a));

    internal void RaiseMouseRightButtonDown(Point position) => Route(MouseArgs(position), a => a.Handled, (e, a) => e.MouseRightButtonDown?.Invoke(e, a));

    // As in Silverlight, only an element with AllowDrop takes a drop.
    internal void RaiseDrop(IDataObject data)
    {
        if (AllowDrop)
            Route(new DragEventArgs(data) { OriginalSource = this }, a => a.Handled, (e, a) => e.Drop?.Invoke(e, a));
    }
}

public abstract class FrameworkElement : UIElement
{
    public static readonly DependencyProperty MarginProperty = DependencyProperty.Reg<Thickness>();
    public static readonly DependencyProperty DataContextProperty = DependencyProperty.Reg<object>();

    double _width = double.NaN, _height = double.NaN;
    Style _style;

    // The namescope this element roots: its own XAML (x:Class), a template instance's.
    internal NameScope OwnedNameScope { get; set; }

    public double Width { get => _width; set => Resize(value, _height); }
    public double Height { get => _height; set => Resize(_width, value); }
    public double ActualWidth => double.IsNaN(Width) ? 0.0 : Width;
    public double ActualHeight => double.IsNaN(Height) ? 0.0 : Height;
    public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
    public object DataContext { get => GetValue(DataContextProperty); set => SetValue(DataContextProperty, value); }
    public Style Style { get => _style; set => ApplyStyle(_style = value, false); }
    public double MinHeight { get; set; }
    public HorizontalAlignment HorizontalAlignment { get; set; }
    public VerticalAlignment VerticalAlignment { get; set; }
    public string Name { get; set; } = "";
    public object Tag { get; set; }
    public Cursor Cursor { get; set; }
    public ResourceDictionary Resources { get; } = new();

    public event RoutedEventHandler Loaded;
    public event RoutedEventHandler Unloaded;
    public event SizeChangedEventHandler SizeChanged;

    public virtual void OnApplyTemplate() { }

    // In the namescope the element roots, else the one it was loaded in.
    public object FindName(string name) => (OwnedNameScope ?? MemberScope)?.Find(name);

    public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
    {
        var expression = new BindingExpression(this, dp, binding);
        SetBindingExpression(dp, expression);
        expression.Refresh();
        return expression;
    }

    // DataContext comes down from the parent (a template's root takes its control's).
    internal override object GetDefaultValue(DependencyProperty dp) => dp == DataContextProperty ? (ParentNode as FrameworkElement)?.DataContext : dp.DefaultValue;

    internal override void OnParentChanged()
    {
        if (!HasLocalValue(DataContextProperty))
            NotifyDataContextChanged();
    }

    internal void NotifyDataContextChanged()
    {
        foreach (BindingExpressionBase expression in BindingExpressions)
            expression.OnDataContextChanged();
        foreach (UIElement child in GetTreeChildren())
            if (child is FrameworkElement fe && !fe.HasLocalValue(DataContextProperty) && fe.ParentNode == this)
                fe.NotifyDataContextChanged();
    }

    internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
    {
        if (e.Property == DataContextProperty)
            NotifyDataContextChanged();
    }

    void Resize(double width, double height)
    {
        var previous = new Size(ActualWidth, ActualHeight);
        (_width, _height) = (width, height);
        var now = new Size(ActualWidth, ActualHeight);
        if (previous != now)
            SizeChanged?.Invoke(this, new SizeChangedEventArgs(now) { OriginalSource = this });
    }

    // A style's setters fill the style layer (theme: the default-style layer).
    internal void ApplyStyle(Style style, bool theme)
    {
        foreach (var pair in style?.GetValues() ?? Enumerable.Empty<KeyValuePair<DependencyProperty, object>>())
            SetStyleValue(pair.Key, pair.Value, theme);
    }

    internal override void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

    internal override void RaiseUnloaded() => Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
}
