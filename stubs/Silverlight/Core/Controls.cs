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
    public static readonly DependencyProperty TemplateProperty = DependencyProperty.Reg<ControlTemplate>();
    public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Reg<Brush>();
    public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Reg<Brush>();
    public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Reg<Thickness>();
    public static readonly DependencyProperty PaddingProperty = DependencyProperty.Reg<Thickness>();

    ControlTemplate _applied;
    bool _defaultStyleLooked;

    internal FrameworkElement TemplateRoot { get; private set; }
    internal NameScope TemplateNameScope { get; private set; }

    public ControlTemplate Template { get => (ControlTemplate)GetValue(TemplateProperty); set => SetValue(TemplateProperty, value); }
    public Brush Background { get => (Brush)GetValue(BackgroundProperty); set => SetValue(BackgroundProperty, value); }
    public Brush BorderBrush { get => (Brush)GetValue(BorderBrushProperty); set => SetValue(BorderBrushProperty, value); }
    public Thickness BorderThickness { get => (Thickness)GetValue(BorderThicknessProperty); set => SetValue(BorderThicknessProperty, value); }
    public Thickness Padding { get => (Thickness)GetValue(PaddingProperty); set => SetValue(PaddingProperty, value); }
    /// <summary>
    /// IsEnabled and the foreground and font settings below are plain properties here, not
    /// dependency properties as in Silverlight, so no style or binding can set them and the font
    /// settings don't pass down to child text the way Silverlight's inherited values do.
    /// </summary>
    public bool IsEnabled { get; set; } = true;
    /// <summary>
    /// IsTabStop starts false here, where Silverlight's Control defaults it to true.
    /// </summary>
    public bool IsTabStop { get; set; }
    public Brush Foreground { get; set; } = new SolidColorBrush(Colors.Black);
    public double FontSize { get; set; } = 11;
    public FontFamily FontFamily { get; set; } = new FontFamily("Portable User Interface");
    public FontWeight FontWeight { get; set; } = FontWeights.Normal;
    public FontStyle FontStyle { get; set; } = FontStyles.Normal;
    public HorizontalAlignment HorizontalContentAlignment { get; set; }
    public VerticalAlignment VerticalContentAlignment { get; set; }
    protected object DefaultStyleKey { get; set; }

    // There is no keyboard focus to move.
    public bool Focus() => true;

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
        _applied = template;
        TemplateRoot = template.Instantiate(this, out NameScope scope) as FrameworkElement;
        TemplateNameScope = scope;
        TemplateRoot.ParentNode = this;
        TemplateRoot.OnParentChanged();
        OnApplyTemplate();
        return true;
    }

    /// <summary>
    /// Before any template is applied, TemplateNameScope is null and this call throws, where
    /// Silverlight's GetTemplateChild returns null.
    /// </summary>
    protected DependencyObject GetTemplateChild(string childName) => TemplateNameScope.Find(childName) as DependencyObject;

    internal override void OnEnteringLiveTree() => ApplyTemplate();

    internal override IEnumerable<UIElement> GetVisualChildren() => TemplateRoot != null ? new[] { TemplateRoot } : GetNonTemplateChildren();

    // What shows when there is no template (content, item containers).
    internal virtual IEnumerable<UIElement> GetNonTemplateChildren() => Array.Empty<UIElement>();

    protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }

    internal override void OnMouseLeftButtonDownInternal(MouseButtonEventArgs e) => OnMouseLeftButtonDown(e);
}

[ContentProperty("Content")]
public class ContentControl : Control
{
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<object>();
    public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Reg<DataTemplate>();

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
            _host.Update(e.OldValue, Content, ContentTemplate);
        else if (e.Property == ContentTemplateProperty)
            _host.Update(Content, Content, ContentTemplate);
    }

    internal override IEnumerable<UIElement> GetNonTemplateChildren() => GetLogicalChildren();

    internal override IEnumerable<UIElement> GetLogicalChildren() => _host.Presented != null ? new[] { _host.Presented } : Array.Empty<UIElement>();
}

// Shows an object for its owner: an element becomes the owner's child; anything else with a template
// gets the template's tree (made once, the owner's child) with the object as DataContext.
sealed class ContentHost
{
    readonly FrameworkElement _owner;
    FrameworkElement _templated;

    internal ContentHost(FrameworkElement owner) => _owner = owner;

    internal UIElement Presented { get; private set; }

    internal void Update(object oldContent, object newContent, DataTemplate template)
    {
        if (!ReferenceEquals(oldContent, newContent) && oldContent is UIElement oldElement)
            UIElement.ClearParent(oldElement, _owner);
        if (newContent is UIElement || template == null)
        {
            UIElement.SetParent(Presented = newContent as UIElement, _owner);
            return;
        }
        if (_templated == null)
        {
            _templated = (FrameworkElement)template.LoadContent();
            _templated.DataContext = newContent;
            UIElement.SetParent(_templated, _owner);
        }
        else
            _templated.DataContext = newContent;
        Presented = _templated;
    }
}

// In a ContentControl's template ({TemplateBinding Content}) it shows that control's content, which stays
// the control's child.
[ContentProperty("Content")]
public class ContentPresenter : FrameworkElement
{
    public static readonly DependencyProperty ContentProperty = DependencyProperty.Reg<object>();
    public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Reg<DataTemplate>();

    public object Content { get => GetValue(ContentProperty); set => SetValue(ContentProperty, value); }
    public DataTemplate ContentTemplate { get => (DataTemplate)GetValue(ContentTemplateProperty); set => SetValue(ContentTemplateProperty, value); }

    /// <summary>
    /// The presenter's own Content and ContentTemplate are never read: it shows only what its
    /// templated ContentControl presents, and nothing outside such a template, where Silverlight's
    /// ContentPresenter shows its own Content.
    /// </summary>
    internal override IEnumerable<UIElement> GetVisualChildren() =>
        (TemplatedParentInternal as ContentControl)?.PresentedContent is UIElement shown ? new[] { shown } : Array.Empty<UIElement>();
}

[ContentProperty("Content")]
public class UserControl : Control
{
    UIElement _content;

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

/// <summary>
/// Silverlight's Orientation also names Vertical, StackPanel's default; here a StackPanel starts
/// with the unnamed value 0.
/// </summary>
public enum Orientation { Horizontal = 1 }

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
    protected Panel() => Children = new UIElementCollection(this);

    public UIElementCollection Children { get; }
    public Brush Background { get; set; }

    internal override IEnumerable<UIElement> GetVisualChildren() => new List<UIElement>(Children);
}

public sealed class RowDefinition : DependencyObject
{
    public GridLength Height { get; set; }
}

public sealed class ColumnDefinition : DependencyObject
{
    public GridLength Width { get; set; }
}

public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition>
{
}

public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition>
{
}

// No layout runs, so the cells of the children are not kept.
public class Grid : Panel
{
    public RowDefinitionCollection RowDefinitions { get; } = new();
    public ColumnDefinitionCollection ColumnDefinitions { get; } = new();

    public static readonly DependencyProperty RowProperty = DependencyProperty.Reg<int>();
    public static readonly DependencyProperty ColumnProperty = DependencyProperty.Reg<int>();

    public static void SetRow(FrameworkElement element, int value) => element.SetValue(RowProperty, value);
    public static void SetColumn(FrameworkElement element, int value) => element.SetValue(ColumnProperty, value);
    public static void SetRowSpan(FrameworkElement element, int value) { }
    public static void SetColumnSpan(FrameworkElement element, int value) { }
}

public class StackPanel : Panel
{
    public Orientation Orientation { get; set; }
}

public class Canvas : Panel
{
    public static readonly DependencyProperty LeftProperty = DependencyProperty.Reg<double>();
    public static readonly DependencyProperty TopProperty = DependencyProperty.Reg<double>();

    public static double GetLeft(UIElement element) => (double)element.GetValue(LeftProperty);
    public static void SetLeft(UIElement element, double length) => element.SetValue(LeftProperty, length);
    public static double GetTop(UIElement element) => (double)element.GetValue(TopProperty);
    public static void SetTop(UIElement element, double length) => element.SetValue(TopProperty, length);
}

[ContentProperty("Child")]
public sealed class Border : FrameworkElement
{
    public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Reg<Brush>();
    public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Reg<Thickness>();

    UIElement _child;

    public Brush Background { get; set; }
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
