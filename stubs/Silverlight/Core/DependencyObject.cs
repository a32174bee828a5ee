// Stand-in for Silverlight 4's property system: System.Windows.DependencyObject, DependencyProperty,
// PropertyMetadata, PropertyChangedCallback, DependencyPropertyChangedEventArgs, and
// PresentationFrameworkCollection<T>. Values are layered: local > Style > default style > default.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows;

public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

public class PropertyMetadata
{
    public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
    {
        DefaultValue = defaultValue;
        Callback = propertyChangedCallback;
    }

    internal object DefaultValue { get; }
    internal PropertyChangedCallback Callback { get; }
}

public sealed class DependencyProperty
{
    public static readonly object UnsetValue = new object();

    DependencyProperty(Type type, object defaultValue, PropertyChangedCallback callback)
    {
        PropertyType = type;
        DefaultValue = defaultValue ?? (type.IsValueType ? Activator.CreateInstance(type) : null);
        Callback = callback;
    }

    /// <summary>
    /// The name and owner type are dropped here, though Silverlight registers the property under
    /// them; XAML in this stub finds a property through its static NAMEProperty field instead (see
    /// Find).
    /// </summary>
    public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata) =>
        new DependencyProperty(propertyType, typeMetadata?.DefaultValue, typeMetadata?.Callback);

    internal static DependencyProperty Reg<T>(object defaultValue = null) => new DependencyProperty(typeof(T), defaultValue, null);

    internal Type PropertyType { get; }
    internal object DefaultValue { get; }
    internal PropertyChangedCallback Callback { get; }

    // The static field NAMEProperty on the type or a base.
    internal static DependencyProperty Find(Type type, string name)
    {
        for (; type != null; type = type.BaseType)
            if (type.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly)?.GetValue(null) is DependencyProperty dp)
                return dp;
        return null;
    }
}

public sealed class DependencyPropertyChangedEventArgs : EventArgs
{
    internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
    {
        Property = property;
        OldValue = oldValue;
        NewValue = newValue;
    }

    public object NewValue { get; }
    public object OldValue { get; }
    public DependencyProperty Property { get; }
}

/// <summary>
/// Silverlight's ClearValue and CheckAccess are not offered here, so a local value, once set, is
/// never removed.
/// </summary>
public abstract class DependencyObject
{
    readonly Dictionary<DependencyProperty, object> _local = new();
    Dictionary<DependencyProperty, object> _style, _theme;
    Dictionary<DependencyProperty, BindingExpressionBase> _bindings;

    // Raised after any change of a value (template bindings listen).
    internal event Action<DependencyObject, DependencyPropertyChangedEventArgs> EffectiveValueChanged;

    // The namescope of the XAML that made this object, and the control whose template did.
    internal NameScope MemberScope { get; set; }
    internal DependencyObject TemplatedParentInternal { get; set; }

    public Dispatcher Dispatcher => Dispatcher.Current;

    public object GetValue(DependencyProperty dp)
    {
        if (_local.TryGetValue(dp, out object value) || _style != null && _style.TryGetValue(dp, out value) || _theme != null && _theme.TryGetValue(dp, out value))
            return value;
        return GetDefaultValue(dp);
    }

    internal virtual object GetDefaultValue(DependencyProperty dp) => dp.DefaultValue;

    /// <summary>
    /// A value written by a binding reads back as that value here, while Silverlight's
    /// ReadLocalValue returns the BindingExpression.
    /// </summary>
    public object ReadLocalValue(DependencyProperty dp) => _local.TryGetValue(dp, out object value) ? value : DependencyProperty.UnsetValue;

    internal bool HasLocalValue(DependencyProperty dp) => _local.ContainsKey(dp);

    public void SetValue(DependencyProperty dp, object value)
    {
        DropBinding(dp);
        Set(_local, dp, value);
    }

    internal void SetValueFromBinding(DependencyProperty dp, object value) => Set(_local, dp, value);

    internal void SetStyleValue(DependencyProperty dp, object value, bool theme) => Set(theme ? _theme ??= new() : _style ??= new(), dp, value);

    void Set(Dictionary<DependencyProperty, object> layer, DependencyProperty dp, object value)
    {
        object old = GetValue(dp);
        layer[dp] = value;
        object now = GetValue(dp);
        if (old == null || now == null ? old == now : old.GetType().IsValueType || old is string ? old.Equals(now) : ReferenceEquals(old, now))
            return;
        var e = new DependencyPropertyChangedEventArgs(dp, old, now);
        dp.Callback?.Invoke(this, e);
        OnPropertyChangedInternal(e);
        EffectiveValueChanged?.Invoke(this, e);
    }

    internal virtual void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
    {
    }

    void DropBinding(DependencyProperty dp)
    {
        if (_bindings != null && _bindings.Remove(dp, out BindingExpressionBase old))
            old.Detach();
    }

    internal void SetBindingExpression(DependencyProperty dp, BindingExpressionBase expression)
    {
        DropBinding(dp);
        (_bindings ??= new())[dp] = expression;
    }

    internal BindingExpressionBase[] BindingExpressions => _bindings?.Values.ToArray() ?? Array.Empty<BindingExpressionBase>();
}

// A list that tells its owner of each item added or removed.
public abstract class PresentationFrameworkCollection<T> : Collection<T>
{
    internal virtual void OnItemAdded(T item)
    {
    }

    internal virtual void OnItemRemoved(T item)
    {
    }

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        OnItemAdded(item);
    }

    protected override void RemoveItem(int index)
    {
        T item = this[index];
        base.RemoveItem(index);
        OnItemRemoved(item);
    }
}
