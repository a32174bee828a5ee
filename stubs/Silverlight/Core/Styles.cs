// Stand-in for Silverlight 4's System.Windows.Style, SetterBase, Setter, SetterBaseCollection,
// ResourceDictionary, FrameworkTemplate, ControlTemplate, DataTemplate, the SDK's
// HierarchicalDataTemplate, and VisualStateManager, VisualStateGroup, VisualState. Templates keep
// their XAML until instantiated; each instance gets its own namescope.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows;

[ContentProperty("Setters")]
public sealed class Style : DependencyObject
{
    public Type TargetType { get; set; }
    public SetterBaseCollection Setters { get; } = new();

    internal IEnumerable<KeyValuePair<DependencyProperty, object>> GetValues() =>
        Setters.OfType<Setter>().Select(s => s.Resolve(TargetType));
}

public abstract class SetterBase : DependencyObject
{
}

public sealed class Setter : SetterBase
{
    public DependencyProperty Property { get; set; }
    public object Value { get; set; }

    // As written in XAML ("Template").
    internal string PropertyName { get; set; }

    // The property (against the style's TargetType) and the value, text converted once and then shared.
    internal KeyValuePair<DependencyProperty, object> Resolve(Type targetType)
    {
        Property ??= DependencyProperty.Find(targetType, PropertyName);
        if (Value is string text)
            Value = XamlConverter.Convert(text, Property.PropertyType, null);
        return new KeyValuePair<DependencyProperty, object>(Property, Value);
    }
}

public sealed class SetterBaseCollection : PresentationFrameworkCollection<SetterBase>
{
}

// Resources by key: x:Key, x:Name, or a Style's TargetType. A missing key reads as null.
public class ResourceDictionary : DependencyObject
{
    readonly Dictionary<object, object> _items = new();

    public object this[object key] => _items.TryGetValue(key, out object value) ? value : null;

    public void Add(object key, object value) => _items.Add(key, value);
}

// XAML kept for later: the element, and the component that handles its events.
internal sealed record TemplateContent(XElement Element, object Component);

public abstract class FrameworkTemplate : DependencyObject
{
    internal TemplateContent Content { get; set; }

    // A new tree, in its own namescope; templatedParent feeds {TemplateBinding}.
    internal DependencyObject Instantiate(DependencyObject templatedParent, out NameScope scope)
    {
        scope = new NameScope();
        return XamlLoader.LoadTemplate(Content, templatedParent, scope) as DependencyObject;
    }
}

public sealed class ControlTemplate : FrameworkTemplate
{
    public Type TargetType { get; set; }
}

public class DataTemplate : FrameworkTemplate
{
    public DependencyObject LoadContent() => Instantiate(null, out _);
}

public class HierarchicalDataTemplate : DataTemplate
{
    public Binding ItemsSource { get; set; }
    public DataTemplate ItemTemplate { get; set; }
}

internal sealed class NameScope
{
    readonly Dictionary<string, object> _names = new();

    internal void Register(string name, object value) => _names[name] = value;

    internal object Find(string name) => _names.TryGetValue(name, out object value) ? value : null;
}

// Default styles: an assembly's themes/Generic.xaml, keyed by the control's type.
internal static class ThemeResources
{
    static readonly Dictionary<Assembly, ResourceDictionary> Themes = new();

    internal static Style FindDefaultStyle(Type key)
    {
        if (key == null)
            return null;
        ResourceDictionary theme;
        lock (Themes)
            if (!Themes.TryGetValue(key.Assembly, out theme))
                Themes[key.Assembly] = theme = Load(key.Assembly);
        return theme?[key] as Style;
    }

    static ResourceDictionary Load(Assembly assembly)
    {
        Stream stream = assembly.GetManifestResourceStream("themes/Generic.xaml");
        if (stream == null)
            return null;
        using var reader = new StreamReader(stream);
        return XamlLoader.Load(reader.ReadToEnd(), null) as ResourceDictionary;
    }
}

[ContentProperty("Storyboard")]
public sealed class VisualState : DependencyObject
{
    public string Name { get; internal set; }
    public Media.Animation.Storyboard Storyboard { get; set; }
}

[ContentProperty("States")]
public sealed class VisualStateGroup : DependencyObject
{
    public IList States { get; } = new Collection<VisualState>();
}

public class VisualStateManager : DependencyObject
{
    public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.Reg<IList>();

    public static IList GetVisualStateGroups(FrameworkElement obj)
    {
        if (obj.GetValue(VisualStateGroupsProperty) is not IList groups)
            obj.SetValue(VisualStateGroupsProperty, groups = new Collection<VisualStateGroup>());
        return groups;
    }

    // A state of that name in the control's template runs its storyboard.
    public static bool GoToState(Control control, string stateName, bool useTransitions)
    {
        var groups = control.TemplateRoot?.GetValue(VisualStateGroupsProperty) as IList;
        foreach (VisualStateGroup group in groups ?? Array.Empty<VisualStateGroup>())
            foreach (VisualState state in group.States)
                if (state.Name == stateName)
                    state.Storyboard.Begin();
        return true;
    }
}
