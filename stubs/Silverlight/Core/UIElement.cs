// Stand-in for Silverlight 4's System.Windows.UIElement and FrameworkElement. Elements form a tree
// and keep state; no layout: ActualWidth/ActualHeight are Width/Height, positions are sums of
// Margin, Canvas.Left/Top and TranslateTransform. Hooks for the other stand-ins: Get*Children,
// SetParent/ClearParent, EnterLiveTree/LeaveLiveTree (Loaded, Unloaded), internal Raise* input.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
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
    List<(RoutedEvent Event, Delegate Handler, bool HandledToo)> _handlers;

    public Visibility Visibility { get; set; }
    public double Opacity { get; set; } = 1.0;
    public bool IsHitTestVisible { get; set; } = true;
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
        (_handlers ??= new()).Add((routedEvent, handler, handledEventsToo));

    public GeneralTransform TransformToVisual(UIElement visual)
    {
        Point from = OffsetFromRoot(), to = visual?.OffsetFromRoot() ?? new Point();
        return new OffsetTransform(from.X - to.X, from.Y - to.Y);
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
            if (e.RenderTransform is TranslateTransform t)
            {
                x += t.X;
                y += t.Y;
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
        if (child.ParentNode != null && child.ParentNode != parent)
            throw new InvalidOperationException("Element is already the child of another element.");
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

    internal virtual void OnMouseLeftButtonUpInternal(MouseButtonEventArgs e) { }

    // At each element, unless Handled: the class handler, then the event's handlers; handlers added
    // with handledEventsToo run even when Handled.
    void Route<T>(T args, Func<T, bool> handled, Action<UIElement, T> onEvent, RoutedEvent routed = null, Action<UIElement, T> onClass = null)
    {
        for (UIElement e = this; e != null; e = e.ParentNode as UIElement)
        {
            if (!handled(args))
                onClass?.Invoke(e, args);
            if (!handled(args))
                onEvent(e, args);
            foreach (var h in e._handlers?.ToArray() ?? Array.Empty<(RoutedEvent, Delegate, bool)>())
                if (h.Event == routed && (h.HandledToo || !handled(args)))
                    try
                    {
                        h.Handler.DynamicInvoke(e, args);
                    }
                    catch (TargetInvocationException x) when (x.InnerException != null)
                    {
                        ExceptionDispatchInfo.Capture(x.InnerException).Throw();
                    }
        }
    }

    internal void RaiseKeyDown(Key key) => Route(new KeyEventArgs(key) { OriginalSource = this }, a => a.Handled, (e, a) => e.KeyDown?.Invoke(e, a));

    internal void RaiseKeyUp(Key key) => Route(new KeyEventArgs(key) { OriginalSource = this }, a => a.Handled, (e, a) => e.KeyUp?.Invoke(e, a));

    // The point is relative to this element.
    MouseButtonEventArgs MouseArgs(Point p)
    {
        Point offset = OffsetFromRoot();
        return new MouseButtonEventArgs(new Point(p.X + offset.X, p.Y + offset.Y)) { OriginalSource = this };
    }

    internal void RaiseMouseLeftButtonDown(Point position) =>
        Route(MouseArgs(position), a => a.Handled, (e, a) => e.MouseLeftButtonDown?.Invoke(e, a), MouseLeftButtonDownEvent, (e, a) => e.OnMouseLeftButtonDownInternal(a));

    internal void RaiseMouseLeftButtonUp(Point position) =>
        Route(MouseArgs(position), a => a.Handled, (e, a) => e.MouseLeftButtonUp?.Invoke(e, a), null, (e, a) => e.OnMouseLeftButtonUpInternal(a));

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
    public static readonly DependencyProperty WidthProperty = DependencyProperty.Reg<FrameworkElement, double>("Width", double.NaN);
    public static readonly DependencyProperty HeightProperty = DependencyProperty.Reg<FrameworkElement, double>("Height", double.NaN);
    public static readonly DependencyProperty MarginProperty = DependencyProperty.Reg<FrameworkElement, Thickness>("Margin");
    public static readonly DependencyProperty DataContextProperty = DependencyProperty.Reg<FrameworkElement, object>("DataContext");
    public static readonly DependencyProperty StyleProperty = DependencyProperty.Reg<FrameworkElement, Style>("Style");

    ResourceDictionary _resources;
    Style _style, _themeStyle;

    // The namescope this element roots: its own XAML (x:Class), a template instance's.
    internal NameScope OwnedNameScope { get; set; }

    public double Width { get => (double)GetValue(WidthProperty); set => SetValue(WidthProperty, value); }
    public double Height { get => (double)GetValue(HeightProperty); set => SetValue(HeightProperty, value); }
    public double ActualWidth => double.IsNaN(Width) ? 0.0 : Width;
    public double ActualHeight => double.IsNaN(Height) ? 0.0 : Height;
    public Thickness Margin { get => (Thickness)GetValue(MarginProperty); set => SetValue(MarginProperty, value); }
    public object DataContext { get => GetValue(DataContextProperty); set => SetValue(DataContextProperty, value); }
    public Style Style { get => (Style)GetValue(StyleProperty); set => SetValue(StyleProperty, value); }
    public double MinHeight { get; set; }
    public HorizontalAlignment HorizontalAlignment { get; set; } = HorizontalAlignment.Stretch;
    public VerticalAlignment VerticalAlignment { get; set; } = VerticalAlignment.Stretch;
    public string Name { get; set; } = "";
    public object Tag { get; set; }
    public Cursor Cursor { get; set; }
    public ResourceDictionary Resources { get => _resources ??= new ResourceDictionary(); set => _resources = value; }
    internal bool HasResources => _resources != null;
    public DependencyObject Parent => ParentNode;

    public event RoutedEventHandler Loaded;
    public event RoutedEventHandler Unloaded;
    public event SizeChangedEventHandler SizeChanged;

    public virtual void OnApplyTemplate() { }

    // In the namescope the element roots, else the one it was loaded in, else its parents'.
    public object FindName(string name)
    {
        for (DependencyObject d = this; d != null; d = (d as UIElement)?.ParentNode)
        {
            NameScope scope = (d as FrameworkElement)?.OwnedNameScope ?? d.MemberScope;
            if (scope != null)
                return scope.Find(name);
        }
        return null;
    }

    public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
    {
        var expression = new BindingExpression(this, dp, binding);
        SetBindingExpression(dp, expression);
        expression.Refresh();
        return expression;
    }

    // DataContext comes down from the parent (a template's root takes its control's).
    internal override object GetDefaultValue(DependencyProperty dp) => dp == DataContextProperty ? InheritanceParent?.DataContext : dp.DefaultValue;

    FrameworkElement InheritanceParent
    {
        get
        {
            for (DependencyObject d = ParentNode; d != null; d = (d as UIElement)?.ParentNode)
                if (d is FrameworkElement fe)
                    return fe;
            return null;
        }
    }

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
            if (child is FrameworkElement fe && !fe.HasLocalValue(DataContextProperty) && fe.InheritanceParent == this)
                fe.NotifyDataContextChanged();
    }

    internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
    {
        if (e.Property == DataContextProperty)
            NotifyDataContextChanged();
        else if (e.Property == StyleProperty)
            ApplyStyle(Style, false);
        else if (e.Property == WidthProperty || e.Property == HeightProperty)
        {
            double oldWidth = e.Property == WidthProperty ? (double)e.OldValue : Width;
            double oldHeight = e.Property == HeightProperty ? (double)e.OldValue : Height;
            var previous = new Size(double.IsNaN(oldWidth) ? 0 : oldWidth, double.IsNaN(oldHeight) ? 0 : oldHeight);
            var now = new Size(ActualWidth, ActualHeight);
            if (previous != now)
                SizeChanged?.Invoke(this, new SizeChangedEventArgs(previous, now) { OriginalSource = this });
        }
    }

    // A style's setters fill the style layer (theme: the default-style layer).
    internal void ApplyStyle(Style style, bool theme)
    {
        Style old = theme ? _themeStyle : _style;
        if (theme)
            _themeStyle = style;
        else
            _style = style;
        var values = style?.GetValues(GetType()).ToList() ?? new List<KeyValuePair<DependencyProperty, object>>();
        foreach (var pair in old?.GetValues(GetType()) ?? Enumerable.Empty<KeyValuePair<DependencyProperty, object>>())
            if (!values.Any(v => v.Key == pair.Key))
                SetStyleValue(pair.Key, null, false, theme);
        foreach (var pair in values)
            SetStyleValue(pair.Key, pair.Value, true, theme);
    }

    internal override void RaiseLoaded() => Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

    internal override void RaiseUnloaded() => Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
}

sealed class OffsetTransform : GeneralTransform
{
    readonly double _x, _y;

    internal OffsetTransform(double x, double y)
    {
        _x = x;
        _y = y;
    }

    public override Point Transform(Point point) => new Point(point.X + _x, point.Y + _y);
}
