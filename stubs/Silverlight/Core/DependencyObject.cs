// Stand-in for Silverlight 4's property system: System.Windows.DependencyObject, DependencyProperty,
// PropertyMetadata, PropertyChangedCallback and DependencyPropertyChangedEventArgs.
// Values are kept per property in layers: animation > local > style > default style > metadata default.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue)
        {
            DefaultValue = defaultValue;
            HasDefault = true;
        }

        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            HasDefault = true;
            PropertyChangedCallback = propertyChangedCallback;
        }

        internal object DefaultValue { get; }

        internal bool HasDefault { get; }

        internal PropertyChangedCallback PropertyChangedCallback { get; }
    }

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();

        PropertyMetadata _metadata;

        DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool attached)
        {
            Name = name;
            PropertyType = propertyType;
            OwnerType = ownerType;
            IsAttached = attached;
            _metadata = metadata ?? new PropertyMetadata(null);
            if (_metadata.HasDefault && _metadata.DefaultValue != null)
                DefaultValue = _metadata.DefaultValue;
            else if (propertyType.IsValueType && Nullable.GetUnderlyingType(propertyType) == null)
                DefaultValue = Activator.CreateInstance(propertyType);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, defaultMetadata, true);
        }

        internal string Name { get; }
        internal Type PropertyType { get; }
        internal Type OwnerType { get; }
        internal bool IsAttached { get; }
        internal object DefaultValue { get; }
        internal PropertyChangedCallback Callback => _metadata.PropertyChangedCallback;

        /// <summary>Finds the public static field NAMEProperty on the type or its bases.</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name + "Property", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.DeclaredOnly);
                if (field != null && field.FieldType == typeof(DependencyProperty))
                    return (DependencyProperty)field.GetValue(null);
            }
            return null;
        }

        public override string ToString()
        {
            return OwnerType.Name + "." + Name;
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

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> _local = new Dictionary<DependencyProperty, object>();
        Dictionary<DependencyProperty, object> _style;
        Dictionary<DependencyProperty, object> _themeStyle;
        Dictionary<DependencyProperty, object> _animated;
        Dictionary<DependencyProperty, BindingExpressionBase> _bindings;

        /// <summary>Raised after any effective value change (template bindings, two-way bindings listen).</summary>
        internal event Action<DependencyObject, DependencyPropertyChangedEventArgs> EffectiveValueChanged;

        /// <summary>The namescope of the XAML this object was created from (null when made in code).</summary>
        internal NameScope MemberScope { get; set; }

        /// <summary>The control whose template created this object.</summary>
        internal DependencyObject TemplatedParentInternal { get; set; }

        public Dispatcher Dispatcher => Dispatcher.Current;

        public object GetValue(DependencyProperty dp)
        {
            if (dp == null)
                throw new ArgumentNullException(nameof(dp));
            object value;
            if (_animated != null && _animated.TryGetValue(dp, out value))
                return value;
            if (_local.TryGetValue(dp, out value))
                return value;
            if (_style != null && _style.TryGetValue(dp, out value))
                return value;
            if (_themeStyle != null && _themeStyle.TryGetValue(dp, out value))
                return value;
            return GetDefaultValue(dp);
        }

        /// <summary>Value when no layer holds one (FrameworkElement inherits DataContext here).</summary>
        internal virtual object GetDefaultValue(DependencyProperty dp)
        {
            return dp.DefaultValue;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object value;
            return _local.TryGetValue(dp, out value) ? value : DependencyProperty.UnsetValue;
        }

        internal bool HasLocalValue(DependencyProperty dp)
        {
            return _local.ContainsKey(dp);
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            if (dp == null)
                throw new ArgumentNullException(nameof(dp));
            CheckType(dp, value);
            // A local value replaces a one-way binding, as in Silverlight; a two-way binding stays.
            BindingExpressionBase binding;
            if (_bindings != null && _bindings.TryGetValue(dp, out binding) && !binding.KeepsOnLocalSet)
            {
                _bindings.Remove(dp);
                binding.Detach();
            }
            SetLayerValue(_local, dp, value, true);
        }

        /// <summary>Silverlight refuses a value of another type than the property's.</summary>
        static void CheckType(DependencyProperty dp, object value)
        {
            if (value == null ? dp.PropertyType.IsValueType && Nullable.GetUnderlyingType(dp.PropertyType) == null : !dp.PropertyType.IsInstanceOfType(value))
                throw new ArgumentException("Value '" + (value ?? "null") + "' does not fit property " + dp + " of type " + dp.PropertyType.Name + ".");
        }

        /// <summary>Sets the local value without dropping the binding that produced it.</summary>
        internal void SetValueFromBinding(DependencyProperty dp, object value)
        {
            SetLayerValue(_local, dp, value, true);
        }

        public void ClearValue(DependencyProperty dp)
        {
            BindingExpressionBase binding;
            if (_bindings != null && _bindings.TryGetValue(dp, out binding))
            {
                _bindings.Remove(dp);
                binding.Detach();
            }
            SetLayerValue(_local, dp, null, false);
        }

        internal void SetStyleValue(DependencyProperty dp, object value, bool set, bool theme)
        {
            if (theme)
            {
                if (_themeStyle == null)
                    _themeStyle = new Dictionary<DependencyProperty, object>();
                SetLayerValue(_themeStyle, dp, value, set);
            }
            else
            {
                if (_style == null)
                    _style = new Dictionary<DependencyProperty, object>();
                SetLayerValue(_style, dp, value, set);
            }
        }

        internal void SetAnimatedValue(DependencyProperty dp, object value, bool set)
        {
            if (_animated == null)
                _animated = new Dictionary<DependencyProperty, object>();
            SetLayerValue(_animated, dp, value, set);
        }

        void SetLayerValue(Dictionary<DependencyProperty, object> layer, DependencyProperty dp, object value, bool set)
        {
            object oldValue = GetValue(dp);
            if (set)
                layer[dp] = value;
            else
                layer.Remove(dp);
            object newValue = GetValue(dp);
            if (!AreEqual(oldValue, newValue))
                NotifyPropertyChange(new DependencyPropertyChangedEventArgs(dp, oldValue, newValue));
        }

        internal static bool AreEqual(object a, object b)
        {
            if (a == null || b == null)
                return a == null && b == null;
            if (a.GetType().IsValueType || a is string)
                return a.Equals(b);
            return ReferenceEquals(a, b);
        }

        /// <summary>Runs the metadata callback, then the element's own reaction, then listeners.</summary>
        internal void NotifyPropertyChange(DependencyPropertyChangedEventArgs e)
        {
            e.Property.Callback?.Invoke(this, e);
            OnPropertyChangedInternal(e);
            EffectiveValueChanged?.Invoke(this, e);
        }

        internal virtual void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
        }

        internal void SetBindingExpression(DependencyProperty dp, BindingExpressionBase expression)
        {
            if (_bindings == null)
                _bindings = new Dictionary<DependencyProperty, BindingExpressionBase>();
            BindingExpressionBase old;
            if (_bindings.TryGetValue(dp, out old))
                old.Detach();
            _bindings[dp] = expression;
        }

        internal BindingExpressionBase GetBindingExpressionBase(DependencyProperty dp)
        {
            BindingExpressionBase expression;
            return _bindings != null && _bindings.TryGetValue(dp, out expression) ? expression : null;
        }

        internal IEnumerable<BindingExpressionBase> BindingExpressions
        {
            get
            {
                if (_bindings == null)
                    return Array.Empty<BindingExpressionBase>();
                return new List<BindingExpressionBase>(_bindings.Values);
            }
        }
    }
}
