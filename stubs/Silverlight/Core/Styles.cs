// Stand-in for Silverlight 4's System.Windows.Style, SetterBase, Setter, SetterBaseCollection,
// ResourceDictionary, FrameworkTemplate, ControlTemplate, DataTemplate and the SDK's
// HierarchicalDataTemplate. Templates keep their XAML until they are instantiated (LoadContent,
// or a Control applying its template); each instance gets its own namescope.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using System.Xml.Linq;

namespace System.Windows
{
    [ContentProperty("Setters")]
    public sealed class Style : DependencyObject
    {
        public Style()
        {
            Setters = new SetterBaseCollection();
        }

        public Style(Type targetType)
            : this()
        {
            TargetType = targetType;
        }

        public Type TargetType { get; set; }
        public SetterBaseCollection Setters { get; }

        /// <summary>The property values this style gives an element of the given type.</summary>
        internal IEnumerable<KeyValuePair<DependencyProperty, object>> GetValues(Type elementType)
        {
            foreach (SetterBase setterBase in Setters)
            {
                Setter setter = setterBase as Setter;
                if (setter == null)
                    continue;
                DependencyProperty dp = setter.ResolveProperty(TargetType ?? elementType);
                yield return new KeyValuePair<DependencyProperty, object>(dp, setter.ResolveValue(dp));
            }
        }
    }

    public abstract class SetterBase : DependencyObject
    {
    }

    public sealed class Setter : SetterBase
    {
        object _value;
        bool _valueResolved;

        public Setter()
        {
        }

        public Setter(DependencyProperty property, object value)
        {
            Property = property;
            Value = value;
        }

        public DependencyProperty Property { get; set; }

        public object Value
        {
            get => _value;
            set
            {
                _value = value;
                _valueResolved = false;
            }
        }

        /// <summary>Property as written in XAML ("Template", "Grid.Row"), resolved against the style's TargetType.</summary>
        internal string PropertyName { get; set; }

        /// <summary>The XAML element, for prefixes in the property name and value.</summary>
        internal XElement Context { get; set; }

        internal DependencyProperty ResolveProperty(Type targetType)
        {
            if (Property != null)
                return Property;
            if (PropertyName == null)
                throw new InvalidOperationException("Setter has no Property.");
            DependencyProperty dp;
            int dot = PropertyName.IndexOf('.');
            if (dot > 0)
            {
                Type owner = XamlLoader.ResolveTypeName(PropertyName.Substring(0, dot), Context);
                dp = DependencyProperty.Find(owner, PropertyName.Substring(dot + 1));
            }
            else
            {
                dp = targetType == null ? null : DependencyProperty.Find(targetType, PropertyName);
            }
            if (dp == null)
                throw new XamlParseException("Setter property '" + PropertyName + "' was not found on " + targetType + ".");
            Property = dp;
            return dp;
        }

        /// <summary>Text values are converted to the property's type once; the object is then shared by all elements.</summary>
        internal object ResolveValue(DependencyProperty dp)
        {
            if (!_valueResolved)
            {
                string text = _value as string;
                if (text != null && dp.PropertyType != typeof(string) && dp.PropertyType != typeof(object))
                    _value = XamlConverter.ConvertText(text, dp.PropertyType, Context);
                _valueResolved = true;
            }
            return _value;
        }
    }

    public sealed class SetterBaseCollection : PresentationFrameworkCollection<SetterBase>
    {
    }

    /// <summary>Resources by key (x:Key, x:Name, or a Style's TargetType).</summary>
    public class ResourceDictionary : DependencyObject, IDictionary<object, object>, IDictionary
    {
        readonly Dictionary<object, object> _items = new Dictionary<object, object>();
        readonly List<object> _order = new List<object>();

        /// <summary>Null when the key is missing.</summary>
        public object this[object key]
        {
            get
            {
                object value;
                return key != null && _items.TryGetValue(key, out value) ? value : null;
            }
            set
            {
                if (!_items.ContainsKey(key))
                    _order.Add(key);
                _items[key] = value;
            }
        }

        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public bool IsFixedSize => false;
        public bool IsSynchronized => false;
        public object SyncRoot => _items;
        public ICollection<object> Keys => new List<object>(_order);
        public ICollection<object> Values => _order.Select(k => _items[k]).ToList();
        ICollection IDictionary.Keys => new List<object>(_order);
        ICollection IDictionary.Values => _order.Select(k => _items[k]).ToList();

        public void Add(object key, object value)
        {
            if (key == null)
                throw new ArgumentNullException(nameof(key));
            if (_items.ContainsKey(key))
                throw new ArgumentException("An item with the same key has already been added: " + key);
            _items.Add(key, value);
            _order.Add(key);
        }

        public bool Contains(object key) => key != null && _items.ContainsKey(key);
        public bool ContainsKey(object key) => Contains(key);

        public bool Remove(object key)
        {
            _order.Remove(key);
            return _items.Remove(key);
        }

        void IDictionary.Remove(object key) => Remove(key);

        public bool TryGetValue(object key, out object value)
        {
            value = null;
            return key != null && _items.TryGetValue(key, out value);
        }

        public void Clear()
        {
            _items.Clear();
            _order.Clear();
        }

        public void Add(KeyValuePair<object, object> item) => Add(item.Key, item.Value);
        public bool Contains(KeyValuePair<object, object> item) => Contains(item.Key) && Equals(_items[item.Key], item.Value);
        public bool Remove(KeyValuePair<object, object> item) => Contains(item) && Remove(item.Key);

        public void CopyTo(KeyValuePair<object, object>[] array, int arrayIndex)
        {
            foreach (KeyValuePair<object, object> pair in this)
                array[arrayIndex++] = pair;
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (KeyValuePair<object, object> pair in this)
                array.SetValue(new DictionaryEntry(pair.Key, pair.Value), index++);
        }

        public IEnumerator<KeyValuePair<object, object>> GetEnumerator()
        {
            foreach (object key in new List<object>(_order))
                yield return new KeyValuePair<object, object>(key, _items[key]);
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        IDictionaryEnumerator IDictionary.GetEnumerator()
        {
            var copy = new Hashtable();
            foreach (object key in _order)
                copy[key] = _items[key];
            return copy.GetEnumerator();
        }
    }

    /// <summary>XAML kept for later: the element, the component whose methods handle its events, and the resources in scope where it was written.</summary>
    internal sealed class TemplateContent
    {
        internal TemplateContent(XElement element, object component, object[] resourceScopes)
        {
            Element = element;
            Component = component;
            ResourceScopes = resourceScopes;
        }

        internal XElement Element { get; }
        internal object Component { get; }
        internal object[] ResourceScopes { get; }
    }

    public abstract class FrameworkTemplate : DependencyObject
    {
        internal TemplateContent Content { get; set; }

        /// <summary>A new tree each call, in its own namescope; templatedParent feeds TemplateBinding.</summary>
        internal DependencyObject Instantiate(DependencyObject templatedParent, out NameScope scope)
        {
            scope = new NameScope();
            if (Content == null)
                return null;
            return XamlLoader.LoadTemplate(Content, templatedParent, scope) as DependencyObject;
        }
    }

    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent()
        {
            NameScope scope;
            return Instantiate(null, out scope);
        }
    }

    /// <summary>SDK template for tree items: ItemsSource is a binding evaluated against each item.</summary>
    public class HierarchicalDataTemplate : DataTemplate
    {
        public Binding ItemsSource { get; set; }
        public DataTemplate ItemTemplate { get; set; }
        public Style ItemContainerStyle { get; set; }
    }

    internal sealed class NameScope
    {
        readonly Dictionary<string, object> _names = new Dictionary<string, object>();

        internal void Register(string name, object value)
        {
            object existing;
            if (_names.TryGetValue(name, out existing) && !ReferenceEquals(existing, value))
                throw new ArgumentException("The name already exists in the tree: " + name + ".");
            _names[name] = value;
        }

        internal object Find(string name)
        {
            object value;
            return name != null && _names.TryGetValue(name, out value) ? value : null;
        }
    }

    /// <summary>Default styles from an assembly's themes/Generic.xaml, keyed by the control's DefaultStyleKey (its type).</summary>
    internal static class ThemeResources
    {
        static readonly Dictionary<Assembly, ResourceDictionary> _themes = new Dictionary<Assembly, ResourceDictionary>();

        internal static Style FindDefaultStyle(object key)
        {
            Type type = key as Type;
            if (type == null)
                return null;
            ResourceDictionary theme;
            lock (_themes)
            {
                if (!_themes.TryGetValue(type.Assembly, out theme))
                {
                    _themes[type.Assembly] = null;
                    theme = Load(type.Assembly);
                    _themes[type.Assembly] = theme;
                }
            }
            return theme?[type] as Style;
        }

        static ResourceDictionary Load(Assembly assembly)
        {
            string name = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => n.Replace('\\', '/').Equals("themes/Generic.xaml", StringComparison.OrdinalIgnoreCase));
            if (name == null)
                return null;
            using (Stream stream = assembly.GetManifestResourceStream(name))
            using (var reader = new StreamReader(stream))
                return XamlLoader.LoadDocument(reader.ReadToEnd(), null, "/" + assembly.GetName().Name + ";component/themes/Generic.xaml") as ResourceDictionary;
        }
    }

    /// <summary>Run-time resource lookups (implicit styles).</summary>
    internal static class ResourceLookup
    {
        internal static Style FindImplicitStyle(FrameworkElement element)
        {
            Type key = element.GetType();
            for (DependencyObject d = element; d != null; d = (d as UIElement)?.ParentNode)
            {
                FrameworkElement fe = d as FrameworkElement;
                if (fe != null && fe.HasResources && fe.Resources[key] is Style style)
                    return style;
            }
            return Application.Current?.Resources?[key] as Style;
        }
    }
}
