// Stand-in for Silverlight 4's System.Windows.Controls base controls and panels: Control,
// ContentControl, ContentPresenter, UserControl, Panel, UIElementCollection, Grid (Row/ColumnDefinition),
// StackPanel, Orientation, Canvas, Border. A Control applies its template (its Style's, or the default
// style in its assembly's themes/Generic.xaml found by DefaultStyleKey) when it joins the live tree
// or ApplyTemplate is called; OnApplyTemplate then runs and GetTemplateChild finds the template's names.
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls;

public abstract class Control : FrameworkElement
{
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Reg<Control, ControlTemplate>("Template");
    public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Reg<Control, Brush>("Background");
    public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Reg<Control, Brush>("BorderBrush");
    public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Reg<Control, Thickness>("BorderThickness");
    public static readonly DependencyProperty PaddingProperty = DependencyProperty.Reg<Control, Thickness>("Padding");

    ControlTemplate _applied;
    bool _defaultStyleLooked, _entering;

    internal FrameworkElement TemplateRoot { get; private set; }
    internal NameScope TemplateNameScope { get; private set; }

    public ControlTemplate Template { get => (ControlTemplate)GetValue(TemplateProperty); set => SetValue(TemplateProperty, value); }
    public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    public Brush BorderBrush { get => (Brush)GetValue(BorderBrushProperty); set => SetValue(BorderBrushProperty, value); }
    public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    public bool IsEnabled { get; set; } = true;
    public bool IsTabStop { get; set; } = true;
    public Brush Foreground { get; set; } = new SolidColorBrush(Colors.Black);
    public double FontSize { get; set; } = 11;
    public FontFamily FontFamily { get; set; } = new FontFamily("Portable User Interface");
    public FontWeight FontWeight { get; set; } = FontWeights.Normal;
    public FontStyle FontStyle { get; set; } = FontStyles.Normal;
    public HorizontalAlignment HorizontalContentAlignment { get; set; }
    public VerticalAlignment VerticalContentAlignment { get; set; }
    protected object DefaultStyleKey { get; set; }

    // Takes focus when enabled, a tab stop, visible and shown.
    public bool Focus() => IsEnabled && IsTabStop && Visibility == Visibility.Visible && IsLive;

    public bool ApplyTemplate()
    {
        if (!_defaultStyleLooked)
        {
            _defaultStyleLooked = true;
            ApplyStyle(ThemeResources.FindDefaultStyle(DefaultStyleKey as Type), true);
        }
        ControlTemplate template = Template;
        if (template == _applied)
            return false;
        if (TemplateRoot != null)
        {
            FrameworkElement old = TemplateRoot;
            TemplateRoot = null;
            ClearParent(old, this);
        }
        _applied = template;
        NameScope scope = null;
        TemplateRoot = template?.Instantiate(this, out scope) as FrameworkElement;
        TemplateNameScope = scope;
        if (TemplateRoot == null)
            return false;
        TemplateRoot.ParentNode = this;
        TemplateRoot.OnParentChanged();
        OnApplyTemplate();
        if (IsLive && !_entering)
            TemplateRoot.EnterLiveTree();
        return true;
    }

    protected DependencyObject GetTemplateChild(string childName) => TemplateNameScope?.Find(childName) as DependencyObject;

    internal override void OnEnteringLiveTree()
    {
        _entering = true;
        try
        {
            ApplyTemplate();
        }
        finally
        {
            _entering = false;
        }
    }

    internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChangedInternal(e);
        if (e.Property == TemplateProperty && (IsLive || _applied != null))
            ApplyTemplate();
    }

    internal override IEnumerable<UIElement> GetVisualChildren() => TemplateRoot != null ? new[] { TemplateRoot } : GetNonTemplateChildren();

    // What shows when there is no template (content, item containers).
    internal virtual IEnumerable<UIElement> GetNonTemplateChildren() => Array.Empty<UIElement>();

    protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }

    protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }

    internal override void OnMouseLeftButtonDownInternal(MouseButtonEventArgs e) => OnMouseLeftButtonDown(e);

    internal override void OnMouseLeftButtonUpInternal(MouseButtonEventArgs e) => OnMouseLeftButtonUp(e);
}

[ContentProperty("Content")]
public class ContentControl : Control
{
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<ContentControl, object>("Content");
    public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Reg<ContentControl, DataTemplate>("ContentTemplate");

    readonly ContentHost _host;

    public ContentControl() => _host = new ContentHost(this);

    public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

    // The content itself when an element, else its ContentTemplate's tree.
    internal UIElement PresentedContent => _host.Presented;

    internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChangedInternal(e);
        if (e.Property == ContentProperty)
            _host.Update(e.OldValue, Content, ContentTemplate, ContentTemplate);
        else if (e.Property == ContentTemplateProperty)
            _host.Update(Content, Content, (DataTemplate)e.OldValue, ContentTemplate);
    }

    internal override IEnumerable<UIElement> GetNonTemplateChildren() => GetLogicalChildren();

    internal override IEnumerable<UIElement> GetLogicalChildren() => _host.Presented != null ? new[] { _host.Presented } : Array.Empty<UIElement>();
}

// Shows an object for its owner: an element becomes the owner's child; anything else with a
// template gets the template's tree (the owner's child) with the object as DataContext.
sealed class ContentHost
{
    readonly FrameworkElement _owner;
    UIElement _templated;

    internal ContentHost(FrameworkElement owner) => _owner = owner;

    internal UIElement Presented { get; private set; }

    internal void Update(object oldContent, object newContent, DataTemplate oldTemplate, DataTemplate newTemplate)
    {
        if (!ReferenceEquals(oldContent, newContent) && oldContent is UIElement oldElement)
            UIElement.ClearParent(oldElement, _owner);
        if (newContent is UIElement || newTemplate == null || _templated == null || oldTemplate != newTemplate)
        {
            if (_templated != null)
                UIElement.ClearParent(_templated, _owner);
            _templated = null;
        }
        if (newContent is UIElement content)
        {
            UIElement.SetParent(content, _owner);
            Presented = content;
            return;
        }
        if (newTemplate != null && _templated == null)
        {
            _templated = newTemplate.LoadContent() as UIElement;
            if (_templated is FrameworkElement fe)
                fe.DataContext = newContent;
            UIElement.SetParent(_templated, _owner);
        }
        else if (_templated is FrameworkElement fe)
            fe.DataContext = newContent;
        Presented = _templated;
    }
}

[ContentProperty("Content")]
public class ContentPresenter : FrameworkElement
{
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<ContentPresenter, object>("Content");
    public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Reg<ContentPresenter, DataTemplate>("ContentTemplate");

    readonly ContentHost _host;
    bool _own;

    public ContentPresenter() => _host = new ContentHost(this);

    public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

    // {TemplateBinding Content} in a ContentControl's template shows that control's content, which
    // stays the control's child; a presenter without Content there shows it too.
    internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
    {
        base.OnPropertyChangedInternal(e);
        if (e.Property != ContentProperty && e.Property != ContentTemplateProperty)
            return;
        object oldContent = e.Property == ContentProperty ? e.OldValue : Content;
        var oldTemplate = e.Property == ContentTemplateProperty ? (DataTemplate)e.OldValue : ContentTemplate;
        bool showsOwner = TemplatedParentInternal is ContentControl owner && Equals(Content, owner.Content);
        _host.Update(_own ? oldContent : null, showsOwner ? null : Content, oldTemplate, showsOwner ? null : ContentTemplate);
        _own = !showsOwner;
    }

    internal override IEnumerable<UIElement> GetVisualChildren()
    {
        UIElement shown = _own ? _host.Presented : (TemplatedParentInternal as ContentControl)?.PresentedContent;
        return shown != null ? new[] { shown } : Array.Empty<UIElement>();
    }
}

[ContentProperty("Content")]
public class UserControl : Control
{
    UIElement _content;

    public UserControl() => IsTabStop = false;

    public UIElement Content
    {
        get => _content;
        set
        {
            ClearParent(_content, this);
            SetParent(value, this);
            _content = value;
        }
    }

    internal override IEnumerable<UIElement> GetNonTemplateChildren() => GetLogicalChildren();

    internal override IEnumerable<UIElement> GetLogicalChildren() => Content != null ? new[] { Content } : Array.Empty<UIElement>();
}

public enum Orientation { Vertical, Horizontal }

public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement>
{
    readonly UIElement _owner;

    internal UIElementCollection(UIElement owner) => _owner = owner;

    internal override void OnItemAdded(UIElement item) => UIElement.SetParent(item, _owner);

    internal override void OnItemRemoved(UIElement item) => UIElement.ClearParent(item, _owner);
}

[ContentProperty("Children")]
public abstract class Panel : FrameworkElement
{
    public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Reg<Panel, Brush>("Background");

    protected Panel() => Children = new UIElementCollection(this);

    public UIElementCollection Children { get; }
    public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }

    internal override IEnumerable<UIElement> GetVisualChildren() => new List<UIElement>(Children);
}

public sealed class RowDefinition : DependencyObject
{
    public GridLength Height { get; set; } = new GridLength(1.0, GridUnitType.Star);
}

public sealed class ColumnDefinition : DependencyObject
{
    public GridLength Width { get; set; } = new GridLength(1.0, GridUnitType.Star);
}

public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition>
{
}

public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition>
{
}

public class Grid : Panel
{
    public static readonly DependencyProperty RowProperty = DependencyProperty.Reg<Grid, int>("Row");
    public static readonly DependencyProperty ColumnProperty = DependencyProperty.Reg<Grid, int>("Column");
    public static readonly DependencyProperty RowSpanProperty = DependencyProperty.Reg<Grid, int>("RowSpan", 1);
    public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.Reg<Grid, int>("ColumnSpan", 1);

    public RowDefinitionCollection RowDefinitions { get; } = new();
    public ColumnDefinitionCollection ColumnDefinitions { get; } = new();

    public static void SetRow(FrameworkElement element, int value) => element.SetValue(RowProperty, value);
    public static void SetColumn(FrameworkElement element, int value) => element.SetValue(ColumnProperty, value);
    public static void SetRowSpan(FrameworkElement element, int value) => element.SetValue(RowSpanProperty, value);
    public static void SetColumnSpan(FrameworkElement element, int value) => element.SetValue(ColumnSpanProperty, value);
}

public class StackPanel : Panel
{
    public Orientation Orientation { get; set; }
}

public class Canvas : Panel
{
    public static readonly DependencyProperty LeftProperty = DependencyProperty.Reg<Canvas, double>("Left");
    public static readonly DependencyProperty TopProperty = DependencyProperty.Reg<Canvas, double>("Top");

    public static double GetLeft(UIElement element) => (double)element.GetValue(LeftProperty);
    public static void SetLeft(UIElement element, double length) => element.SetValue(LeftProperty, length);
    public static double GetTop(UIElement element) => (double)element.GetValue(TopProperty);
    public static void SetTop(UIElement element, double length) => element.SetValue(TopProperty, length);
}

[ContentProperty("Child")]
public sealed class Border : FrameworkElement
{
    public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Reg<Border, Brush>("Background");
    public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Reg<Border, Brush>("BorderBrush");
    public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Reg<Border, Thickness>("BorderThickness");

    UIElement _child;

    public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    public Brush BorderBrush { get => (Brush)GetValue(BorderBrushProperty); set => SetValue(BorderBrushProperty, value); }
    public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
    public CornerRadius CornerRadius { get; set; }

    public UIElement Child
    {
        get => _child;
        set
        {
            ClearParent(_child, this);
            SetParent(value, this);
            _child = value;
        }
    }

    internal override IEnumerable<UIElement> GetVisualChildren() => Child != null ? new[] { Child } : Array.Empty<UIElement>();
}
