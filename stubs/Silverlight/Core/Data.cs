// Stand-in for Silverlight 4's data binding: System.Windows.Data.Binding, BindingMode, IValueConverter,
// BindingExpressionBase, BindingExpression, and System.Windows.PropertyPath. A binding reads its
// path (dotted, each step by reflection or dependency property) from the DataContext, follows
// INotifyPropertyChanged and DataContext changes, and with TwoWay writes target changes back.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(object parameter)
        {
            Path = parameter as string ?? (parameter as DependencyProperty)?.Name;
        }

        public PropertyPath(string path, params object[] pathParameters)
        {
            Path = path;
        }

        public string Path { get; }

        /// <summary>"A.B", "(Owner.Prop).(Owner.Prop)" -> the property names in order (owner kept when given).</summary>
        internal List<string> Segments()
        {
            var segments = new List<string>();
            if (string.IsNullOrWhiteSpace(Path) || Path.Trim() == ".")
                return segments;
            int depth = 0;
            int start = 0;
            string path = Path.Trim();
            for (int i = 0; i <= path.Length; i++)
            {
                if (i < path.Length && path[i] == '(')
                    depth++;
                else if (i < path.Length && path[i] == ')')
                    depth--;
                else if (i == path.Length || (path[i] == '.' && depth == 0))
                {
                    string segment = path.Substring(start, i - start).Trim().Trim('(', ')');
                    if (segment.Length > 0)
                        segments.Add(segment);
                    start = i + 1;
                }
            }
            return segments;
        }
    }
}

namespace System.Windows.Data
{
    public enum BindingMode
    {
        OneWay = 1,
        OneTime = 2,
        TwoWay = 3,
    }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding()
        {
        }

        public Binding(string path)
        {
            Path = new PropertyPath(path);
        }

        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; } = BindingMode.OneWay;
        public IValueConverter Converter { get; set; }
    }

    public abstract class BindingExpressionBase
    {
        internal abstract void Detach();

        internal virtual void OnDataContextChanged()
        {
        }

        /// <summary>True when a local value set on the target keeps this binding (TwoWay).</summary>
        internal virtual bool KeepsOnLocalSet => false;
    }

    public sealed class BindingExpression : BindingExpressionBase
    {
        readonly DependencyObject _target;
        readonly DependencyProperty _property;
        readonly FrameworkElement _mentor;
        readonly List<Action> _unsubscribe = new List<Action>();
        object _leafOwner;
        string _leafName;
        bool _writing;
        bool _attached;

        internal BindingExpression(DependencyObject target, DependencyProperty property, Binding binding, FrameworkElement mentor = null)
        {
            _target = target;
            _property = property;
            ParentBinding = binding;
            _mentor = mentor ?? target as FrameworkElement;
        }

        internal Binding ParentBinding { get; }

        internal override bool KeepsOnLocalSet => ParentBinding.Mode == BindingMode.TwoWay;

        internal void Attach()
        {
            _attached = true;
            if (_mentor != null && _mentor != _target)
                _mentor.AddMentoredBinding(this);
            _target.EffectiveValueChanged += OnTargetChanged;
            Refresh();
        }

        internal override void Detach()
        {
            _attached = false;
            _target.EffectiveValueChanged -= OnTargetChanged;
            if (_mentor != null && _mentor != _target)
                _mentor.RemoveMentoredBinding(this);
            Unsubscribe();
        }

        internal override void OnDataContextChanged()
        {
            if (_attached)
                Refresh();
        }

        internal void UpdateSource()
        {
            if (_leafOwner == null || _leafName == null)
                return;
            object value = _target.GetValue(_property);
            Binding b = ParentBinding;
            Type sourceType = BindingPath.MemberType(_leafOwner, _leafName);
            if (b.Converter != null)
                value = b.Converter.ConvertBack(value, sourceType, null, CultureInfo.CurrentCulture);
            value = BindingPath.Coerce(value, sourceType);
            _writing = true;
            try
            {
                BindingPath.SetMember(_leafOwner, _leafName, value);
            }
            finally
            {
                _writing = false;
            }
        }

        void OnTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property != _property || _writing || ParentBinding.Mode != BindingMode.TwoWay)
                return;
            UpdateSource();
        }

        object ResolveRoot()
        {
            return _mentor?.DataContext;
        }

        void Unsubscribe()
        {
            foreach (Action action in _unsubscribe)
                action();
            _unsubscribe.Clear();
        }

        void Refresh()
        {
            if (!_attached)
                return;
            Unsubscribe();
            Binding b = ParentBinding;
            object current = ResolveRoot();
            List<string> segments = b.Path == null ? new List<string>() : b.Path.Segments();
            _leafOwner = null;
            _leafName = null;
            bool resolved = true;
            for (int i = 0; i < segments.Count; i++)
            {
                if (current == null)
                {
                    resolved = false;
                    break;
                }
                if (b.Mode != BindingMode.OneTime)
                    Subscribe(current, segments[i]);
                if (i == segments.Count - 1)
                {
                    _leafOwner = current;
                    _leafName = segments[i];
                }
                bool found;
                current = BindingPath.GetMember(current, segments[i], out found);
                if (!found)
                {
                    resolved = false;
                    break;
                }
            }
            object value;
            if (!resolved)
                value = _property.DefaultValue;
            else
            {
                value = current;
                if (b.Converter != null)
                    value = b.Converter.Convert(value, _property.PropertyType, null, CultureInfo.CurrentCulture);
                value = BindingPath.Coerce(value, _property.PropertyType);
            }
            _writing = true;
            try
            {
                _target.SetValueFromBinding(_property, value);
            }
            finally
            {
                _writing = false;
            }
        }

        void Subscribe(object source, string member)
        {
            string name = BindingPath.MemberName(member);
            INotifyPropertyChanged notify = source as INotifyPropertyChanged;
            if (notify != null)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        Refresh();
                };
                notify.PropertyChanged += handler;
                _unsubscribe.Add(() => notify.PropertyChanged -= handler);
            }
            DependencyObject d = source as DependencyObject;
            if (d != null)
            {
                DependencyProperty dp = BindingPath.FindProperty(d, member);
                if (dp != null)
                {
                    Action<DependencyObject, DependencyPropertyChangedEventArgs> handler = (s, e) =>
                    {
                        if (e.Property == dp && !_writing)
                            Refresh();
                    };
                    d.EffectiveValueChanged += handler;
                    _unsubscribe.Add(() => d.EffectiveValueChanged -= handler);
                }
            }
        }
    }

    /// <summary>{TemplateBinding P}: the target follows the templated parent's property P.</summary>
    internal sealed class TemplateBindingExpression : BindingExpressionBase
    {
        readonly DependencyObject _target;
        readonly DependencyProperty _targetProperty;
        readonly DependencyObject _source;
        readonly DependencyProperty _sourceProperty;

        internal TemplateBindingExpression(DependencyObject target, DependencyProperty targetProperty, DependencyObject source, DependencyProperty sourceProperty)
        {
            _target = target;
            _targetProperty = targetProperty;
            _source = source;
            _sourceProperty = sourceProperty;
        }

        internal void Attach()
        {
            _source.EffectiveValueChanged += OnSourceChanged;
            Push();
        }

        internal override void Detach()
        {
            _source.EffectiveValueChanged -= OnSourceChanged;
        }

        void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.Property == _sourceProperty)
                Push();
        }

        void Push()
        {
            _target.SetValueFromBinding(_targetProperty, BindingPath.Coerce(_source.GetValue(_sourceProperty), _targetProperty.PropertyType));
        }
    }

    /// <summary>Reflection steps shared by bindings and storyboards.</summary>
    internal static class BindingPath
    {
        /// <summary>"Owner.Prop" -> "Prop".</summary>
        internal static string MemberName(string segment)
        {
            int dot = segment.LastIndexOf('.');
            return dot >= 0 ? segment.Substring(dot + 1) : segment;
        }

        internal static DependencyProperty FindProperty(DependencyObject d, string segment)
        {
            int dot = segment.LastIndexOf('.');
            if (dot > 0)
            {
                Type owner = XamlLoader.TryResolvePresentationType(segment.Substring(0, dot));
                if (owner != null)
                {
                    DependencyProperty attached = DependencyProperty.Find(owner, segment.Substring(dot + 1));
                    if (attached != null)
                        return attached;
                }
            }
            return DependencyProperty.Find(d.GetType(), MemberName(segment));
        }

        internal static object GetMember(object source, string segment, out bool found)
        {
            found = true;
            string name = MemberName(segment);
            PropertyInfo property = XamlLoader.FindProperty(source.GetType(), name);
            if (property != null && property.GetIndexParameters().Length == 0 && property.GetGetMethod() != null)
                return property.GetValue(source);
            DependencyObject d = source as DependencyObject;
            if (d != null)
            {
                DependencyProperty dp = FindProperty(d, segment);
                if (dp != null)
                    return d.GetValue(dp);
            }
            found = false;
            return null;
        }

        internal static Type MemberType(object source, string segment)
        {
            PropertyInfo property = XamlLoader.FindProperty(source.GetType(), MemberName(segment));
            if (property != null)
                return property.PropertyType;
            DependencyProperty dp = source is DependencyObject d ? FindProperty(d, segment) : null;
            return dp?.PropertyType ?? typeof(object);
        }

        internal static void SetMember(object source, string segment, object value)
        {
            PropertyInfo property = XamlLoader.FindProperty(source.GetType(), MemberName(segment));
            if (property != null && property.GetSetMethod() != null)
            {
                property.SetValue(source, value);
                return;
            }
            DependencyObject d = source as DependencyObject;
            DependencyProperty dp = d != null ? FindProperty(d, segment) : null;
            if (dp != null)
                d.SetValue(dp, value);
        }

        /// <summary>Makes a value fit a property type as Silverlight's bindings do (text both ways, numbers).</summary>
        internal static object Coerce(object value, Type type)
        {
            if (type == null || type == typeof(object))
                return value;
            if (value == null)
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            if (type.IsInstanceOfType(value))
                return value;
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (underlying.IsInstanceOfType(value))
                return value;
            if (type == typeof(string))
                return Convert.ToString(value, CultureInfo.CurrentCulture);
            string text = value as string;
            try
            {
                if (text != null)
                    return XamlConverter.ConvertText(text, type, null);
                if (value is IConvertible && (underlying.IsPrimitive || underlying == typeof(decimal)))
                    return Convert.ChangeType(value, underlying, CultureInfo.CurrentCulture);
            }
            catch (Exception)
            {
            }
            return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }
    }
}
