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
using System.Runtime.CompilerServices;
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

    internal IEnumerable<KeyValuePair<DependencyProperty, object>> GetValues(Type elementType) =>
        Setters.OfType<Setter>().Select(s => s.Resolve(TargetType ?? elementType));
}

public abstract class SetterBase : DependencyObject
{
}

public sealed class Setter : SetterBase
{
    object _value;
    bool _converted;

    public DependencyProperty Property { get; set; }
    public object Value { get => _value; set { _value = value; _converted = false; } }

    // As written in XAML ("Template", "Grid.Row"), with the element for its prefixes.
    internal string PropertyName { get; set; }
    internal XElement Context { get; set; }

    // The property (against the style's TargetType) and the value, text converted once and then shared.
    internal KeyValuePair<DependencyProperty, object> Resolve(Type targetType)
    {
        if (Property == null)
        {
            int dot = PropertyName.LastIndexOf('.');
            Property = dot > 0
                ? DependencyProperty.Find(XamlLoader.ResolveTypeName(PropertyName.Substring(0, dot), Context), PropertyName.Substring(dot + 1))
                : DependencyProperty.Find(targetType, PropertyName);
            if (Property == null)
                throw new XamlParseException("Setter property '" + PropertyName + "' not found on " + targetType + ".");
        }
        if (!_converted && _value is string text)
            _value = XamlConverter.Convert(text, Property.PropertyType, Context);
        _converted = true;
        return new KeyValuePair<DependencyProperty, object>(Property, _value);
    }
}

public sealed class SetterBaseCollection : PresentationFrameworkCollection<SetterBase>
{
}

// Resources by key: x:Key, x:Name, or a Style's TargetType. A missing key reads as null.
public class ResourceDictionary : DependencyObject
{
    readonly Dictionary<object, object> _items = new();

    public object this[object key] { get => key != null && _items.TryGetValue(key, out object value) ? value : null; set => _items[key] = value; }
    public int Count => _items.Count;

    public void Add(object key, object value) => _items.Add(key, value);
    public bool Contains(object key) => _items.ContainsKey(key);
}

// XAML kept for later: the element, the component that handles its events, the resource holders
// in scope where it was written (nearest first).
internal sealed record TemplateContent(XElement Element, object Component, object[] ResourceScopes);

public abstract class FrameworkTemplate : DependencyObject
{
    internal TemplateContent Content { get; set; }

    // A new tree, in its own namescope; templatedParent feeds {TemplateBinding}.
    internal DependencyObject Instantiate(DependencyObject templatedParent, out NameScope scope)
    {
        scope = new NameScope();
        return Content == null ? null : XamlLoader.LoadTemplate(Content, templatedParent, scope) as DependencyObject;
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
    public Style ItemContainerStyle { get; set; }
}

internal sealed class NameScope
{
    readonly Dictionary<string, object> _names = new();

    internal void Register(string name, object value)
    {
        if (_names.TryGetValue(name, out object existing) && existing != value)
            throw new ArgumentException("The name already exists in the tree: " + name + ".");
        _names[name] = value;
    }

    internal object Find(string name) => name != null && _names.TryGetValue(name, out object value) ? value : null;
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
        string name = assembly.GetManifestResourceNames().FirstOrDefault(n => n.Equals("themes/Generic.xaml", StringComparison.OrdinalIgnoreCase));
        if (name == null)
            return null;
        using var reader = new StreamReader(assembly.GetManifestResourceStream(name));
        return XamlLoader.Load(reader.ReadToEnd(), null, name) as ResourceDictionary;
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
    public string Name { get; internal set; }
    public IList States { get; } = new Collection<VisualState>();
}

public class VisualStateManager : DependencyObject
{
    public static readonly DependencyProperty VisualStateGroupsProperty = DependencyProperty.Reg<VisualStateManager, IList>("VisualStateGroups");

    static readonly ConditionalWeakTable<Control, List<string>> States = new();

    public static IList GetVisualStateGroups(FrameworkElement obj)
    {
        if (obj.GetValue(VisualStateGroupsProperty) is not IList groups)
            obj.SetValue(VisualStateGroupsProperty, groups = new Collection<VisualStateGroup>());
        return groups;
    }

    // Records the state; a state of that name in the control's template runs its storyboard.
    public static bool GoToState(Control control, string stateName, bool useTransitions)
    {
        States.GetOrCreateValue(control).Add(stateName);
        var groups = control.TemplateRoot?.GetValue(VisualStateGroupsProperty) as IList;
        foreach (VisualStateGroup group in groups ?? Array.Empty<VisualStateGroup>())
            foreach (VisualState state in group.States)
                if (state.Name == stateName)
                    state.Storyboard?.Begin();
        return true;
    }

    internal static IReadOnlyList<string> GetRecordedStates(Control control) => States.GetOrCreateValue(control);
}
