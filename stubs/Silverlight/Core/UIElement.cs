// Stand-in for Silverlight 4's System.Windows.UIElement (with AddHandler and RoutedEvent),
// FrameworkElement and TransformToVisual. Elements keep state and form a tree; there is no layout
// or rendering: ActualWidth/ActualHeight report Width/Height, positions are sums of Margin,
// Canvas.Left/Top and TranslateTransform offsets.
//
// Hooks for other stand-ins (same assembly):
// - override GetVisualChildren() to list an element's children (tree walks, Loaded, DataContext,
//   VisualTreeHelper); Control already lists its template root, or GetNonTemplateChildren() when
//   it has none (override that in items controls to list containers);
// - SetParent(child, parent) / ClearParent(child) link a child into the tree (Loaded/Unloaded are
//   raised when the parent is live);
// - EnterLiveTree()/LeaveLiveTree() when something becomes shown (Popup.IsOpen, RootVisual);
// - internal Raise* input entry points run class handlers (Control.On*) and instance handlers,
//   bubbling to parents until Handled.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace System.Windows
{
    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty OpacityProperty =
            DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty IsHitTestVisibleProperty =
            DependencyProperty.Register("IsHitTestVisible", typeof(bool), typeof(UIElement), new PropertyMetadata(true));
        public static readonly DependencyProperty RenderTransformProperty =
            DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);
        public static readonly DependencyProperty ProjectionProperty =
            DependencyProperty.Register("Projection", typeof(Projection), typeof(UIElement), null);
        public static readonly DependencyProperty ClipProperty =
            DependencyProperty.Register("Clip", typeof(Geometry), typeof(UIElement), null);
        public static readonly DependencyProperty EffectProperty =
            DependencyProperty.Register("Effect", typeof(Effect), typeof(UIElement), null);
        public static readonly DependencyProperty AllowDropProperty =
            DependencyProperty.Register("AllowDrop", typeof(bool), typeof(UIElement), null);

        internal DependencyObject ParentNode;
        bool _isLive;

        public Visibility Visibility
        {
            get => (Visibility)GetValue(VisibilityProperty);
            set => SetValue(VisibilityProperty, value);
        }

        public double Opacity
        {
            get => (double)GetValue(OpacityProperty);
            set => SetValue(OpacityProperty, value);
        }

        public bool IsHitTestVisible
        {
            get => (bool)GetValue(IsHitTestVisibleProperty);
            set => SetValue(IsHitTestVisibleProperty, value);
        }

        public Transform RenderTransform
        {
            get => (Transform)GetValue(RenderTransformProperty);
            set => SetValue(RenderTransformProperty, value);
        }

        public Projection Projection
        {
            get => (Projection)GetValue(ProjectionProperty);
            set => SetValue(ProjectionProperty, value);
        }

        public Geometry Clip
        {
            get => (Geometry)GetValue(ClipProperty);
            set => SetValue(ClipProperty, value);
        }

        public Effect Effect
        {
            get => (Effect)GetValue(EffectProperty);
            set => SetValue(EffectProperty, value);
        }

        public bool AllowDrop
        {
            get => (bool)GetValue(AllowDropProperty);
            set => SetValue(AllowDropProperty, value);
        }

        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseButtonEventHandler MouseRightButtonDown;
        public event DragEventHandler Drop;

        public GeneralTransform TransformToVisual(UIElement visual)
        {
            Point from = OffsetFromRoot();
            Point to = visual == null ? new Point() : visual.OffsetFromRoot();
            return new OffsetTransform(from.X - to.X, from.Y - to.Y);
        }

        /// <summary>Sum of the offsets (Margin, Canvas.Left/Top, TranslateTransform) up to the root.</summary>
        internal Point OffsetFromRoot()
        {
            double x = 0, y = 0;
            for (UIElement e = this; e != null; e = e.ParentNode as UIElement)
            {
                FrameworkElement fe = e as FrameworkElement;
                if (fe != null)
                {
                    x += fe.Margin.Left;
                    y += fe.Margin.Top;
                }
                if (e.ParentNode is Canvas)
                {
                    double left = Canvas.GetLeft(e), top = Canvas.GetTop(e);
                    if (!double.IsNaN(left))
                        x += left;
                    if (!double.IsNaN(top))
                        y += top;
                }
                TranslateTransform translate = e.RenderTransform as TranslateTransform;
                if (translate != null)
                {
                    x += translate.X;
                    y += translate.Y;
                }
            }
            return new Point(x, y);
        }

        // ---- tree ----

        /// <summary>True while the element is in the RootVisual's tree or an open popup.</summary>
        internal bool IsLive => _isLive;

        internal virtual IEnumerable<UIElement> GetVisualChildren()
        {
            return Array.Empty<UIElement>();
        }

        /// <summary>Children that are logical only (e.g. content shown through a template's presenter).</summary>
        internal virtual IEnumerable<UIElement> GetLogicalChildren()
        {
            return Array.Empty<UIElement>();
        }

        /// <summary>Visual and logical children, each once.</summary>
        internal List<UIElement> GetTreeChildren()
        {
            var list = new List<UIElement>();
            foreach (UIElement child in GetVisualChildren())
                if (child != null && !list.Contains(child))
                    list.Add(child);
            foreach (UIElement child in GetLogicalChildren())
                if (child != null && !list.Contains(child))
                    list.Add(child);
            return list;
        }

        /// <summary>Links child under parent; Silverlight refuses an element that already has a parent.</summary>
        internal static void SetParent(UIElement child, DependencyObject parent)
        {
            if (child == null)
                return;
            if (child.ParentNode != null && child.ParentNode != parent)
                throw new InvalidOperationException("Element is already the child of another element.");
            child.ParentNode = parent;
            child.OnParentChanged();
            UIElement parentElement = parent as UIElement;
            if (parentElement != null && parentElement.IsLive)
                child.EnterLiveTree();
        }

        internal static void ClearParent(UIElement child, DependencyObject parent)
        {
            if (child == null || child.ParentNode != parent)
                return;
            child.ParentNode = null;
            if (child.IsLive)
                child.LeaveLiveTree();
            child.OnParentChanged();
        }

        internal virtual void OnParentChanged()
        {
        }

        /// <summary>Marks the subtree live: templates are applied, then Loaded runs, parents first.</summary>
        internal void EnterLiveTree()
        {
            if (_isLive)
                return;
            _isLive = true;
            OnEnteringLiveTree();
            if (!_isLive)
                return;
            RaiseLoaded();
            foreach (UIElement child in GetTreeChildren())
                if (_isLive)
                    child.EnterLiveTree();
        }

        internal void LeaveLiveTree()
        {
            if (!_isLive)
                return;
            _isLive = false;
            foreach (UIElement child in GetTreeChildren())
                child.LeaveLiveTree();
            RaiseUnloaded();
        }

        internal virtual void OnEnteringLiveTree()
        {
        }

        internal virtual void RaiseLoaded()
        {
        }

        internal virtual void RaiseUnloaded()
        {
        }

        // ---- input (routed: the element, then its parents, until Handled) ----

        internal virtual void OnKeyDownInternal(KeyEventArgs e) { }
        internal virtual void OnKeyUpInternal(KeyEventArgs e) { }
        internal virtual void OnMouseLeftButtonDownInternal(MouseButtonEventArgs e) { }
        internal virtual void OnMouseLeftButtonUpInternal(MouseButtonEventArgs e) { }
        internal virtual void OnMouseRightButtonDownInternal(MouseButtonEventArgs e) { }
        internal virtual void OnDropInternal(DragEventArgs e) { }

        public static readonly RoutedEvent MouseLeftButtonDownEvent = new RoutedEvent("MouseLeftButtonDown");

        List<KeyValuePair<RoutedEvent, (Delegate Handler, bool HandledEventsToo)>> _routedHandlers;

        /// <summary>Adds a handler for a routed event; with handledEventsToo it also runs for events already Handled.</summary>
        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            if (routedEvent == null)
                throw new ArgumentNullException(nameof(routedEvent));
            if (handler == null)
                throw new ArgumentNullException(nameof(handler));
            if (_routedHandlers == null)
                _routedHandlers = new List<KeyValuePair<RoutedEvent, (Delegate, bool)>>();
            _routedHandlers.Add(new KeyValuePair<RoutedEvent, (Delegate, bool)>(routedEvent, (handler, handledEventsToo)));
        }

        /// <summary>
        /// Routes an event from this element up through its parents: at each, unless Handled, the
        /// class handler and the event's handlers run; handlers added with handledEventsToo always run.
        /// </summary>
        void Route<TArgs>(TArgs args, RoutedEvent routedEvent, Func<TArgs, bool> handled, Action<UIElement, TArgs> classHandler, Action<UIElement, TArgs> instanceHandlers)
        {
            for (UIElement e = this; e != null; e = e.ParentNode as UIElement)
            {
                if (!handled(args))
                {
                    classHandler(e, args);
                    if (!handled(args))
                        instanceHandlers(e, args);
                }
                if (e._routedHandlers != null && routedEvent != null)
                    foreach (var pair in e._routedHandlers.ToArray())
                        if (pair.Key == routedEvent && (pair.Value.HandledEventsToo || !handled(args)))
                            Invoke(pair.Value.Handler, e, args);
            }
        }

        static void Invoke(Delegate handler, object sender, object args)
        {
            try
            {
                handler.DynamicInvoke(sender, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal void RaiseKeyDown(Key key)
        {
            Route(new KeyEventArgs(key) { OriginalSource = this }, null, a => a.Handled, (e, a) => e.OnKeyDownInternal(a), (e, a) => e.KeyDown?.Invoke(e, a));
        }

        internal void RaiseKeyUp(Key key)
        {
            Route(new KeyEventArgs(key) { OriginalSource = this }, null, a => a.Handled, (e, a) => e.OnKeyUpInternal(a), (e, a) => e.KeyUp?.Invoke(e, a));
        }

        MouseButtonEventArgs MouseArgs(Point position)
        {
            Point offset = OffsetFromRoot();
            return new MouseButtonEventArgs(new Point(position.X + offset.X, position.Y + offset.Y)) { OriginalSource = this, Origin = this };
        }

        /// <summary>The point is relative to this element.</summary>
        internal void RaiseMouseLeftButtonDown(Point position)
        {
            Route(MouseArgs(position), MouseLeftButtonDownEvent, a => a.Handled, (e, a) => e.OnMouseLeftButtonDownInternal(a), (e, a) => e.MouseLeftButtonDown?.Invoke(e, a));
        }

        internal void RaiseMouseLeftButtonUp(Point position)
        {
            Route(MouseArgs(position), null, a => a.Handled, (e, a) => e.OnMouseLeftButtonUpInternal(a), (e, a) => e.MouseLeftButtonUp?.Invoke(e, a));
        }

        internal void RaiseMouseRightButtonDown(Point position)
        {
            Route(MouseArgs(position), null, a => a.Handled, (e, a) => e.OnMouseRightButtonDownInternal(a), (e, a) => e.MouseRightButtonDown?.Invoke(e, a));
        }

        /// <summary>Drops data on this element; as in Silverlight only an element with AllowDrop takes a drop.</summary>
        internal void RaiseDrop(IDataObject data)
        {
            if (!AllowDrop)
                return;
            Route(new DragEventArgs(data, OffsetFromRoot()) { OriginalSource = this }, null, a => a.Handled, (e, a) => e.OnDropInternal(a), (e, a) => e.Drop?.Invoke(e, a));
        }
    }

    /// <summary>Names a routed event for AddHandler.</summary>
    public sealed class RoutedEvent
    {
        internal RoutedEvent(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    public abstract class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinHeightProperty =
            DependencyProperty.Register("MinHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(0.0));
        public static readonly DependencyProperty MarginProperty =
            DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty HorizontalAlignmentProperty =
            DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty =
            DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty TagProperty =
            DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty DataContextProperty =
            DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty StyleProperty =
            DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), null);
        public static readonly DependencyProperty CursorProperty =
            DependencyProperty.Register("Cursor", typeof(Cursor), typeof(FrameworkElement), null);

        ResourceDictionary _resources;
        Style _appliedStyle;

        /// <summary>The namescope this element roots (a UserControl's own XAML, a template's content).</summary>
        internal NameScope OwnedNameScope { get; set; }

        public double Width
        {
            get => (double)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

        public double Height
        {
            get => (double)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

        public double MinHeight
        {
            get => (double)GetValue(MinHeightProperty);
            set => SetValue(MinHeightProperty, value);
        }

        /// <summary>No layout runs: the actual size is the set size (0 when unset).</summary>
        public double ActualWidth => double.IsNaN(Width) ? 0.0 : Width;

        public double ActualHeight => double.IsNaN(Height) ? 0.0 : Height;

        public Thickness Margin
        {
            get => (Thickness)GetValue(MarginProperty);
            set => SetValue(MarginProperty, value);
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get => (HorizontalAlignment)GetValue(HorizontalAlignmentProperty);
            set => SetValue(HorizontalAlignmentProperty, value);
        }

        public VerticalAlignment VerticalAlignment
        {
            get => (VerticalAlignment)GetValue(VerticalAlignmentProperty);
            set => SetValue(VerticalAlignmentProperty, value);
        }

        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public object Tag
        {
            get => GetValue(TagProperty);
            set => SetValue(TagProperty, value);
        }

        public object DataContext
        {
            get => GetValue(DataContextProperty);
            set => SetValue(DataContextProperty, value);
        }

        public Style Style
        {
            get => (Style)GetValue(StyleProperty);
            set => SetValue(StyleProperty, value);
        }

        public Cursor Cursor
        {
            get => (Cursor)GetValue(CursorProperty);
            set => SetValue(CursorProperty, value);
        }

        public ResourceDictionary Resources
        {
            get
            {
                if (_resources == null)
                    _resources = new ResourceDictionary();
                return _resources;
            }
            set => _resources = value;
        }

        internal bool HasResources => _resources != null && _resources.Count > 0;

        public DependencyObject Parent => ParentNode;

        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event SizeChangedEventHandler SizeChanged;

        public virtual void OnApplyTemplate()
        {
        }

        /// <summary>
        /// Finds a named object in the namescope this element belongs to: its own (a UserControl's
        /// XAML, a template's content), else the XAML it was loaded from, else its parents'.
        /// </summary>
        public object FindName(string name)
        {
            for (DependencyObject d = this; d != null; d = (d as UIElement)?.ParentNode)
            {
                FrameworkElement fe = d as FrameworkElement;
                if (fe != null && fe.OwnedNameScope != null)
                    return fe.OwnedNameScope.Find(name);
                if (d.MemberScope != null)
                    return d.MemberScope.Find(name);
            }
            return null;
        }

        public BindingExpression SetBinding(DependencyProperty dp, Binding binding)
        {
            var expression = new BindingExpression(this, dp, binding);
            SetBindingExpression(dp, expression);
            expression.Attach();
            return expression;
        }

        internal override object GetDefaultValue(DependencyProperty dp)
        {
            if (dp == DataContextProperty)
            {
                FrameworkElement parent = InheritanceParent;
                return parent != null ? parent.DataContext : null;
            }
            return base.GetDefaultValue(dp);
        }

        /// <summary>DataContext flows from the parent; a template's root takes its control's.</summary>
        internal FrameworkElement InheritanceParent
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

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == DataContextProperty)
            {
                NotifyDataContextChanged();
            }
            else if (e.Property == WidthProperty || e.Property == HeightProperty)
            {
                double oldWidth = e.Property == WidthProperty ? (double)e.OldValue : Width;
                double oldHeight = e.Property == HeightProperty ? (double)e.OldValue : Height;
                var previous = new Size(double.IsNaN(oldWidth) || oldWidth < 0 ? 0 : oldWidth, double.IsNaN(oldHeight) || oldHeight < 0 ? 0 : oldHeight);
                var current = new Size(Math.Max(0, ActualWidth), Math.Max(0, ActualHeight));
                if (previous != current)
                    SizeChanged?.Invoke(this, new SizeChangedEventArgs(previous, current) { OriginalSource = this });
            }
            else if (e.Property == StyleProperty)
            {
                ApplyStyle(e.NewValue as Style, false);
            }
        }

        /// <summary>Re-evaluates DataContext bindings here and below, where the DataContext is inherited.</summary>
        internal void NotifyDataContextChanged()
        {
            foreach (BindingExpressionBase expression in BindingExpressions)
                expression.OnDataContextChanged();
            if (_mentored != null)
                foreach (BindingExpression expression in _mentored.ToArray())
                    expression.OnDataContextChanged();
            OnDataContextChangedInternal();
            foreach (UIElement child in GetTreeChildren())
            {
                FrameworkElement fe = child as FrameworkElement;
                if (fe != null && !fe.HasLocalValue(DataContextProperty) && fe.InheritanceParent == this)
                    fe.NotifyDataContextChanged();
            }
        }

        List<BindingExpression> _mentored;

        /// <summary>Bindings on objects that are not elements (brushes, runs) take this element's DataContext.</summary>
        internal void AddMentoredBinding(BindingExpression expression)
        {
            if (_mentored == null)
                _mentored = new List<BindingExpression>();
            _mentored.Add(expression);
        }

        internal void RemoveMentoredBinding(BindingExpression expression)
        {
            _mentored?.Remove(expression);
        }

        internal virtual void OnDataContextChangedInternal()
        {
        }

        /// <summary>Puts a style's setters in the style layer (or the default-style layer).</summary>
        internal void ApplyStyle(Style style, bool theme)
        {
            Style old = theme ? _appliedThemeStyle : _appliedStyle;
            if (theme)
                _appliedThemeStyle = style;
            else
                _appliedStyle = style;
            var newValues = new Dictionary<DependencyProperty, object>();
            if (style != null)
                foreach (KeyValuePair<DependencyProperty, object> pair in style.GetValues(GetType()))
                    newValues[pair.Key] = pair.Value;
            if (old != null)
                foreach (KeyValuePair<DependencyProperty, object> pair in old.GetValues(GetType()))
                    if (!newValues.ContainsKey(pair.Key))
                        SetStyleValue(pair.Key, null, false, theme);
            foreach (KeyValuePair<DependencyProperty, object> pair in newValues)
                SetStyleValue(pair.Key, pair.Value, true, theme);
        }

        Style _appliedThemeStyle;

        internal override void OnEnteringLiveTree()
        {
            base.OnEnteringLiveTree();
            if (Style == null)
            {
                // Silverlight 4 implicit styles: a Style keyed by the element's type in resources above.
                Style implicitStyle = ResourceLookup.FindImplicitStyle(this);
                if (implicitStyle != null)
                    SetStyleValue(StyleProperty, implicitStyle, true, false);
            }
        }

        internal override void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        internal override void RaiseUnloaded()
        {
            Unloaded?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    /// <summary>The transform TransformToVisual returns: an offset.</summary>
    sealed class OffsetTransform : GeneralTransform
    {
        readonly double _x, _y;

        internal OffsetTransform(double x, double y)
        {
            _x = x;
            _y = y;
        }

        public override Point Transform(Point point)
        {
            return new Point(point.X + _x, point.Y + _y);
        }
    }
}
