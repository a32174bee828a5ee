// Stand-in for Silverlight 4's XAML parser, shared by Application.LoadComponent and
// System.Windows.Markup.XamlReader.Load; also System.Windows.Markup.ContentPropertyAttribute and
// XamlParseException.
//
// Reads: element names to types (presentation, sdk and toolkit xmlns, and no namespace, map to the
// stand-in's System.Windows.* namespaces; clr-namespace:N[;assembly=A] to namespace N in any loaded
// assembly), x:Name (namescope + Name), x:Key, x:Class on the root (fills the component), attributes
// as properties (text conversions in XamlConverter), events bound to the component's methods,
// attached properties (Owner.Prop via Owner.SetProp) and attached events (Owner.AddPropHandler),
// property elements, content properties ([ContentProperty], collections, dictionaries, Add),
// typed primitives (<sys:Double>8</sys:Double>), templates (kept as XAML), and the markup
// extensions {Binding Path, Converter=, Mode=}, {StaticResource}, {TemplateBinding}, {x:Null}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
    public sealed class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class XamlParseException : Exception
    {
        public XamlParseException()
        {
        }

        public XamlParseException(string message)
            : base(message)
        {
        }

        public XamlParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public int LineNumber { get; internal set; }
        public int LinePosition { get; internal set; }
    }

    public static class XamlReader
    {
        /// <summary>Builds the objects a XAML string describes (no code-behind: no event attributes).</summary>
        public static object Load(string xaml)
        {
            return XamlLoader.LoadDocument(xaml, null, null);
        }
    }
}

namespace System.Windows
{
    internal sealed class XamlLoader
    {
        internal const string PresentationNs = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        internal const string XamlNs = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly string[] PresentationNamespaces =
        {
            "System.Windows", "System.Windows.Controls", "System.Windows.Controls.Primitives",
            "System.Windows.Shapes", "System.Windows.Documents", "System.Windows.Media",
            "System.Windows.Media.Animation", "System.Windows.Media.Imaging", "System.Windows.Media.Effects",
            "System.Windows.Data", "System.Windows.Input", "System.Windows.Navigation",
        };

        static readonly HashSet<string> IgnoredNamespaces = new HashSet<string>
        {
            "http://schemas.microsoft.com/expression/blend/2008",
            "http://schemas.openxmlformats.org/markup-compatibility/2006",
            "http://www.w3.org/XML/1998/namespace",
        };

        static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();

        readonly NameScope _scope;
        readonly object _component;
        readonly DependencyObject _templatedParent;
        readonly object[] _outerScopes;
        readonly List<object> _ancestors = new List<object>();

        XamlLoader(NameScope scope, object component, DependencyObject templatedParent, object[] outerScopes)
        {
            _scope = scope;
            _component = component;
            _templatedParent = templatedParent;
            _outerScopes = outerScopes ?? Array.Empty<object>();
        }

        // ---------------------------------------------------------------- entry points

        /// <summary>Parses a XAML document; with a component, the root fills it (x:Class) and events bind to it.</summary>
        internal static object LoadDocument(string xaml, object component, string source)
        {
            XElement root;
            try
            {
                root = XElement.Parse(xaml, LoadOptions.SetLineInfo);
            }
            catch (XmlException e)
            {
                throw new XamlParseException("XAML " + (source ?? "") + " is not well-formed: " + e.Message, e)
                {
                    LineNumber = e.LineNumber,
                    LinePosition = e.LinePosition,
                };
            }
            var scope = new NameScope();
            var loader = new XamlLoader(scope, component, null, null);
            try
            {
                object result = loader.LoadElement(root, component);
                FrameworkElement fe = result as FrameworkElement;
                if (component != null && fe != null)
                    fe.OwnedNameScope = scope;
                return result;
            }
            catch (XamlParseException e) when (source != null && !e.Message.Contains(source))
            {
                throw new XamlParseException(e.Message + " [" + source + "]", e.InnerException ?? e)
                {
                    LineNumber = e.LineNumber,
                    LinePosition = e.LinePosition,
                };
            }
        }

        internal static object LoadTemplate(TemplateContent content, DependencyObject templatedParent, NameScope scope)
        {
            var loader = new XamlLoader(scope, content.Component, templatedParent, content.ResourceScopes);
            return loader.LoadElement(content.Element, null);
        }

        // ---------------------------------------------------------------- elements

        object LoadElement(XElement element, object preset)
        {
            try
            {
                return LoadElementCore(element, preset);
            }
            catch (XamlParseException)
            {
                throw;
            }
            catch (Exception e)
            {
                if (e is TargetInvocationException && e.InnerException != null)
                    e = e.InnerException;
                throw Error(element, e.GetType().Name + ": " + e.Message, e);
            }
        }

        object LoadElementCore(XElement element, object preset)
        {
            object instance = preset;
            if (instance == null)
            {
                if (element.Name.NamespaceName == XamlNs && element.Name.LocalName == "Null")
                    return null;
                Type type = ResolveType(element.Name.Namespace, element.Name.LocalName, element);
                if (IsTextValueType(type) && !element.Elements().Any())
                    return XamlConverter.ConvertText(type == typeof(string) ? element.Value : element.Value.Trim(), type, element);
                if (type.IsAbstract)
                    throw Error(element, "Cannot create an instance of abstract type " + type.FullName + ".");
                instance = Activator.CreateInstance(type, true);
            }

            DependencyObject d = instance as DependencyObject;
            if (d != null)
            {
                if (preset == null && d.MemberScope == null)
                    d.MemberScope = _scope;
                if (_templatedParent != null && d.TemplatedParentInternal == null)
                    d.TemplatedParentInternal = _templatedParent;
            }

            _ancestors.Add(instance);
            try
            {
                ReadAttributes(element, instance);
                ReadChildren(element, instance);
            }
            finally
            {
                _ancestors.RemoveAt(_ancestors.Count - 1);
            }
            return instance;
        }

        static bool IsTextValueType(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type == typeof(TimeSpan) || type == typeof(DateTime) || type == typeof(Color);
        }

        void ReadAttributes(XElement element, object instance)
        {
            // Names first, so that later values (and children) can find them.
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                    continue;
                if (attribute.Name.NamespaceName == XamlNs && attribute.Name.LocalName == "Name")
                    RegisterName(element, attribute.Value, instance);
                // Name="..." on an element names it too; it is then set like any property below.
                else if (attribute.Name.Namespace == XNamespace.None && attribute.Name.LocalName == "Name" && instance is FrameworkElement
                    && _scope.Find(attribute.Value) == null)
                    _scope.Register(attribute.Value, instance);
            }

            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.IsNamespaceDeclaration)
                    continue;
                string ns = attribute.Name.NamespaceName;
                string name = attribute.Name.LocalName;
                if (ns == XamlNs || IgnoredNamespaces.Contains(ns))
                    continue;
                try
                {
                    int dot = name.LastIndexOf('.');
                    if (dot > 0)
                    {
                        XNamespace ownerNs = ns.Length == 0 ? element.GetDefaultNamespace() : attribute.Name.Namespace;
                        Type owner = ResolveType(ownerNs, name.Substring(0, dot), element);
                        SetAttached(element, instance, owner, name.Substring(dot + 1), attribute.Value);
                    }
                    else if (ns.Length != 0)
                    {
                        throw Error(element, "Unknown attribute " + attribute.Name + ".");
                    }
                    else
                    {
                        SetMember(element, instance, name, attribute.Value);
                    }
                }
                catch (XamlParseException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    if (e is TargetInvocationException && e.InnerException != null)
                        e = e.InnerException;
                    throw Error(element, "Cannot set " + name + "=\"" + attribute.Value + "\" on " + instance.GetType().Name + ": " + e.Message, e);
                }
            }
        }

        void RegisterName(XElement element, string name, object instance)
        {
            try
            {
                _scope.Register(name, instance);
            }
            catch (ArgumentException e)
            {
                throw Error(element, e.Message, e);
            }
            FrameworkElement fe = instance as FrameworkElement;
            if (fe != null)
            {
                fe.Name = name;
                return;
            }
            PropertyInfo nameProperty = FindProperty(instance.GetType(), "Name");
            if (nameProperty != null && nameProperty.PropertyType == typeof(string) && nameProperty.GetSetMethod(true) != null)
                nameProperty.SetValue(instance, name);
        }

        void ReadChildren(XElement element, object instance)
        {
            FrameworkTemplate template = instance as FrameworkTemplate;
            string text = null;
            foreach (XNode node in element.Nodes())
            {
                XText textNode = node as XText;
                if (textNode != null)
                {
                    if (!string.IsNullOrWhiteSpace(textNode.Value))
                        text = (text ?? "") + textNode.Value;
                    continue;
                }
                XElement child = node as XElement;
                if (child == null || IgnoredNamespaces.Contains(child.Name.NamespaceName))
                    continue;
                if (child.Name.LocalName.Contains("."))
                {
                    ReadPropertyElement(element, instance, child);
                }
                else if (template != null)
                {
                    if (template.Content != null)
                        throw Error(child, "A template has a single root element.");
                    template.Content = new TemplateContent(child, _component, CaptureScopes());
                }
                else
                {
                    object value = LoadElement(child, null);
                    AddContent(element, instance, child, value);
                }
            }
            if (text != null)
                SetTextContent(element, instance, text.Trim());
        }

        object[] CaptureScopes()
        {
            var scopes = new List<object>();
            for (int i = _ancestors.Count - 1; i >= 0; i--)
                scopes.Add(_ancestors[i]);
            scopes.AddRange(_outerScopes);
            return scopes.ToArray();
        }

        void SetTextContent(XElement element, object instance, string text)
        {
            string contentName = ContentPropertyName(instance.GetType());
            if (contentName == null)
                throw Error(element, instance.GetType().Name + " does not take text content.");
            PropertyInfo property = FindProperty(instance.GetType(), contentName);
            object current = property?.GetValue(instance);
            if (current != null && IsCollection(current) && !(current is string))
            {
                AddToCollection(element, current, null, text);
                return;
            }
            SetMember(element, instance, contentName, text);
        }

        void AddContent(XElement element, object instance, XElement childElement, object value)
        {
            if (instance is IDictionary || instance is ResourceDictionary)
            {
                AddToCollection(element, instance, childElement, value);
                return;
            }
            string contentName = ContentPropertyName(instance.GetType());
            if (contentName != null)
            {
                PropertyInfo property = FindProperty(instance.GetType(), contentName);
                if (property == null)
                    throw Error(childElement, "Content property " + contentName + " not found on " + instance.GetType().Name + ".");
                SetPropertyValues(childElement, instance, property, null, new List<KeyValuePair<XElement, object>> { new KeyValuePair<XElement, object>(childElement, value) });
                return;
            }
            if (IsCollection(instance))
            {
                AddToCollection(element, instance, childElement, value);
                return;
            }
            throw Error(childElement, instance.GetType().Name + " does not take content.");
        }

        void ReadPropertyElement(XElement parent, object instance, XElement propertyElement)
        {
            string fullName = propertyElement.Name.LocalName;
            int dot = fullName.LastIndexOf('.');
            string ownerName = fullName.Substring(0, dot);
            string propertyName = fullName.Substring(dot + 1);
            Type owner = ResolveType(propertyElement.Name.Namespace, ownerName, propertyElement);

            var values = new List<KeyValuePair<XElement, object>>();
            string text = null;
            bool isTemplateHolder = false;
            foreach (XNode node in propertyElement.Nodes())
            {
                if (node is XText textNode)
                {
                    if (!string.IsNullOrWhiteSpace(textNode.Value))
                        text = (text ?? "") + textNode.Value;
                }
                else if (node is XElement child && !IgnoredNamespaces.Contains(child.Name.NamespaceName))
                {
                    values.Add(new KeyValuePair<XElement, object>(child, LoadElement(child, null)));
                }
            }
            if (isTemplateHolder)
                return;

            Type type = instance.GetType();
            PropertyInfo property = owner.IsAssignableFrom(type) || FindProperty(type, propertyName) != null && !HasStaticSetter(owner, propertyName)
                ? FindProperty(type, propertyName)
                : null;
            if (property != null)
            {
                if (values.Count == 0)
                {
                    if (text != null)
                        SetMember(propertyElement, instance, propertyName, text.Trim());
                    return;
                }
                SetPropertyValues(propertyElement, instance, property, null, values);
                return;
            }

            DependencyProperty dp = instance is DependencyObject ? DependencyProperty.Find(owner, propertyName) : null;
            MethodInfo getter = owner.GetMethod("Get" + propertyName, BindingFlags.Public | BindingFlags.Static);
            MethodInfo setter = owner.GetMethod("Set" + propertyName, BindingFlags.Public | BindingFlags.Static);
            if (values.Count == 0 && text != null)
            {
                SetAttached(propertyElement, instance, owner, propertyName, text.Trim());
                return;
            }
            if (getter != null && getter.GetParameters().Length == 1)
            {
                object current = getter.Invoke(null, new[] { instance });
                if (current != null && IsCollection(current) && !(values.Count == 1 && getter.ReturnType.IsInstanceOfType(values[0].Value) && setter != null))
                {
                    foreach (KeyValuePair<XElement, object> pair in values)
                        AddToCollection(propertyElement, current, pair.Key, pair.Value);
                    return;
                }
            }
            if (values.Count != 1)
                throw Error(propertyElement, "Property " + fullName + " takes one value.");
            if (setter != null && setter.GetParameters().Length == 2)
            {
                setter.Invoke(null, new[] { instance, values[0].Value });
                return;
            }
            if (dp != null)
            {
                ((DependencyObject)instance).SetValue(dp, values[0].Value);
                return;
            }
            throw Error(propertyElement, "Unknown property " + fullName + " on " + type.Name + ".");
        }

        static bool HasStaticSetter(Type owner, string name)
        {
            return owner.GetMethod("Set" + name, BindingFlags.Public | BindingFlags.Static) != null;
        }

        /// <summary>A single value that fits is set; otherwise values go into the property's collection.</summary>
        void SetPropertyValues(XElement element, object instance, PropertyInfo property, DependencyProperty dp, List<KeyValuePair<XElement, object>> values)
        {
            bool canWrite = property.GetSetMethod() != null;
            object current = property.GetGetMethod() != null ? property.GetValue(instance) : null;
            if (values.Count == 1)
            {
                object value = values[0].Value;
                bool fits = value == null ? !property.PropertyType.IsValueType : property.PropertyType.IsInstanceOfType(value);
                bool currentIsCollection = current != null && IsCollection(current) && !(current is string);
                if (fits && canWrite && (!currentIsCollection || value is ICollection && value.GetType() == current.GetType() || value is ResourceDictionary))
                {
                    property.SetValue(instance, value);
                    return;
                }
                if (!currentIsCollection && canWrite)
                {
                    Assign(element, instance, property, null, value, property.Name);
                    return;
                }
            }
            if (current == null && canWrite && !property.PropertyType.IsAbstract && !property.PropertyType.IsInterface && IsCollectionType(property.PropertyType))
            {
                current = Activator.CreateInstance(property.PropertyType, true);
                property.SetValue(instance, current);
            }
            if (current == null || !IsCollection(current))
                throw Error(element, "Property " + property.Name + " of " + instance.GetType().Name + " takes one value.");
            foreach (KeyValuePair<XElement, object> pair in values)
                AddToCollection(element, current, pair.Key, pair.Value);
        }

        static bool IsCollectionType(Type type)
        {
            return typeof(IList).IsAssignableFrom(type) || typeof(IDictionary).IsAssignableFrom(type)
                || type.GetMethods().Any(m => m.Name == "Add" && m.GetParameters().Length == 1);
        }

        static bool IsCollection(object value)
        {
            return value is IList || value is IDictionary || value is ResourceDictionary
                || value.GetType().GetMethods().Any(m => m.Name == "Add" && m.GetParameters().Length == 1 && !m.IsStatic);
        }

        void AddToCollection(XElement element, object collection, XElement childElement, object value)
        {
            ResourceDictionary resources = collection as ResourceDictionary;
            if (resources != null)
            {
                resources.Add(ResourceKey(childElement, value), value);
                return;
            }
            IDictionary dictionary = collection as IDictionary;
            if (dictionary != null)
            {
                dictionary.Add(ResourceKey(childElement, value), value);
                return;
            }
            IList list = collection as IList;
            if (list != null)
            {
                list.Add(value);
                return;
            }
            MethodInfo add = collection.GetType().GetMethods()
                .FirstOrDefault(m => m.Name == "Add" && !m.IsStatic && m.GetParameters().Length == 1
                    && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
            if (add == null)
                throw Error(childElement ?? element, "Cannot add " + value + " to " + collection.GetType().Name + ".");
            add.Invoke(collection, new[] { value });
        }

        object ResourceKey(XElement childElement, object value)
        {
            if (childElement != null)
            {
                XAttribute key = childElement.Attribute(XName.Get("Key", XamlNs));
                if (key != null)
                    return key.Value;
                XAttribute name = childElement.Attribute(XName.Get("Name", XamlNs)) ?? childElement.Attribute("Name");
                if (name != null)
                    return name.Value;
            }
            Style style = value as Style;
            if (style != null && style.TargetType != null)
                return style.TargetType;
            throw Error(childElement, "A resource needs an x:Key.");
        }

        // ---------------------------------------------------------------- members

        void SetMember(XElement element, object instance, string name, string text)
        {
            Type type = instance.GetType();

            Setter setter = instance as Setter;
            if (setter != null && name == "Property")
            {
                setter.PropertyName = text;
                setter.Context = element;
                return;
            }
            if (setter != null && name == "Value")
                setter.Context = element;

            EventInfo eventInfo = type.GetEvent(name, BindingFlags.Public | BindingFlags.Instance);
            if (eventInfo != null)
            {
                eventInfo.AddEventHandler(instance, CreateHandler(element, eventInfo.EventHandlerType, text));
                return;
            }

            PropertyInfo property = FindProperty(type, name);
            DependencyProperty dp = instance is DependencyObject ? DependencyProperty.Find(type, name) : null;
            if (property == null && dp == null)
                throw Error(element, "Unknown member '" + name + "' on " + type.Name + ".");

            if (IsMarkupExtension(text))
            {
                Assign(element, instance, property, dp, EvaluateExtension(text, element), name);
                return;
            }
            if (text.StartsWith("{}", StringComparison.Ordinal))
                text = text.Substring(2);
            Type targetType = property?.PropertyType ?? dp.PropertyType;
            Assign(element, instance, property, dp, XamlConverter.ConvertText(text, targetType, element), name);
        }

        /// <summary>Sets a value (or binds) through the CLR property, else the dependency property.</summary>
        void Assign(XElement element, object instance, PropertyInfo property, DependencyProperty dp, object value, string name)
        {
            Type type = instance.GetType();
            if (property != null && dp == null && instance is DependencyObject)
                dp = DependencyProperty.Find(type, name);

            if (value is Binding binding)
            {
                if (property != null && property.PropertyType.IsAssignableFrom(typeof(Binding)) && property.GetSetMethod() != null)
                {
                    property.SetValue(instance, binding);
                    return;
                }
                if (dp == null)
                    throw Error(element, "Binding needs a dependency property: " + name + " on " + type.Name + ".");
                Bind(element, (DependencyObject)instance, dp, binding);
                return;
            }
            if (value is TemplateBindingMarker marker)
            {
                if (_templatedParent == null)
                    return;
                DependencyProperty source = DependencyProperty.Find(_templatedParent.GetType(), marker.PropertyName);
                if (source == null)
                    throw Error(element, "TemplateBinding: " + _templatedParent.GetType().Name + " has no property " + marker.PropertyName + ".");
                if (dp == null)
                    throw Error(element, "TemplateBinding needs a dependency property: " + name + ".");
                var expression = new TemplateBindingExpression((DependencyObject)instance, dp, _templatedParent, source);
                ((DependencyObject)instance).SetBindingExpression(dp, expression);
                expression.Attach();
                return;
            }

            Type targetType = property?.PropertyType ?? dp.PropertyType;
            if (value is string text && targetType != typeof(string) && targetType != typeof(object))
                value = XamlConverter.ConvertText(text, targetType, element);
            else if (value != null && !targetType.IsInstanceOfType(value))
                value = BindingPath.Coerce(value, targetType);

            if (property != null && property.GetSetMethod() != null)
                property.SetValue(instance, value);
            else if (dp != null)
                ((DependencyObject)instance).SetValue(dp, value);
            else
                throw Error(element, "Property " + name + " of " + type.Name + " is read-only.");
        }

        void Bind(XElement element, DependencyObject target, DependencyProperty dp, Binding binding)
        {
            FrameworkElement fe = target as FrameworkElement;
            if (fe != null)
            {
                fe.SetBinding(dp, binding);
                return;
            }
            FrameworkElement mentor = null;
            for (int i = _ancestors.Count - 1; i >= 0 && mentor == null; i--)
                mentor = _ancestors[i] as FrameworkElement;
            var expression = new BindingExpression(target, dp, binding, mentor);
            target.SetBindingExpression(dp, expression);
            expression.Attach();
        }

        void SetAttached(XElement element, object instance, Type owner, string name, string text)
        {
            Type type = instance.GetType();
            if (owner.IsAssignableFrom(type) && (FindProperty(type, name) != null || type.GetEvent(name) != null))
            {
                SetMember(element, instance, name, text);
                return;
            }
            MethodInfo setter = owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "Set" + name && m.GetParameters().Length == 2);
            if (setter != null)
            {
                object value;
                if (IsMarkupExtension(text))
                {
                    value = EvaluateExtension(text, element);
                    if (value is Binding binding)
                    {
                        DependencyProperty attached = DependencyProperty.Find(owner, name);
                        if (attached == null || !(instance is DependencyObject))
                            throw Error(element, "Binding needs a dependency property: " + owner.Name + "." + name + ".");
                        Bind(element, (DependencyObject)instance, attached, binding);
                        return;
                    }
                    Type parameterType = setter.GetParameters()[1].ParameterType;
                    if (value is string s && parameterType != typeof(string) && parameterType != typeof(object))
                        value = XamlConverter.ConvertText(s, parameterType, element);
                }
                else
                {
                    value = XamlConverter.ConvertText(text, setter.GetParameters()[1].ParameterType, element);
                }
                setter.Invoke(null, new[] { instance, value });
                return;
            }
            MethodInfo adder = owner.GetMethods(BindingFlags.Public | BindingFlags.Static)
                .FirstOrDefault(m => m.Name == "Add" + name + "Handler" && m.GetParameters().Length == 2);
            if (adder != null)
            {
                adder.Invoke(null, new[] { instance, CreateHandler(element, adder.GetParameters()[1].ParameterType, text) });
                return;
            }
            DependencyProperty dp = DependencyProperty.Find(owner, name);
            if (dp != null && instance is DependencyObject d)
            {
                object value = IsMarkupExtension(text) ? EvaluateExtension(text, element) : XamlConverter.ConvertText(text, dp.PropertyType, element);
                if (value is Binding binding)
                    Bind(element, d, dp, binding);
                else
                    d.SetValue(dp, value);
                return;
            }
            throw Error(element, "Unknown attached member " + owner.Name + "." + name + ".");
        }

        Delegate CreateHandler(XElement element, Type handlerType, string methodName)
        {
            if (_component == null)
                throw Error(element, "Event handler '" + methodName + "' needs a code-behind component (XamlReader.Load takes none).");
            MethodInfo invoke = handlerType.GetMethod("Invoke");
            int parameterCount = invoke.GetParameters().Length;
            for (Type t = _component.GetType(); t != null; t = t.BaseType)
            {
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (method.Name != methodName || method.GetParameters().Length != parameterCount)
                        continue;
                    Delegate handler = Delegate.CreateDelegate(handlerType, _component, method, false);
                    if (handler != null)
                        return handler;
                }
            }
            throw Error(element, "No method " + methodName + " on " + _component.GetType().Name + " fits " + handlerType.Name + ".");
        }

        // ---------------------------------------------------------------- markup extensions

        sealed class TemplateBindingMarker
        {
            internal TemplateBindingMarker(string propertyName)
            {
                PropertyName = propertyName;
            }

            internal string PropertyName { get; }
        }

        static bool IsMarkupExtension(string text)
        {
            return text != null && text.StartsWith("{", StringComparison.Ordinal) && !text.StartsWith("{}", StringComparison.Ordinal);
        }

        object EvaluateExtension(string text, XElement element)
        {
            string body = text.Trim();
            if (!body.EndsWith("}", StringComparison.Ordinal))
                throw Error(element, "Markup extension not closed: " + text);
            body = body.Substring(1, body.Length - 2).Trim();
            int end = 0;
            while (end < body.Length && !char.IsWhiteSpace(body[end]) && body[end] != ',')
                end++;
            string name = body.Substring(0, end);
            var positional = new List<string>();
            var named = new List<KeyValuePair<string, string>>();
            foreach (string part in SplitArguments(body.Substring(end)))
            {
                int depth = 0;
                int equals = -1;
                for (int i = 0; i < part.Length && equals < 0; i++)
                {
                    if (part[i] == '{')
                        depth++;
                    else if (part[i] == '}')
                        depth--;
                    else if (part[i] == '=' && depth == 0)
                        equals = i;
                }
                if (equals > 0)
                    named.Add(new KeyValuePair<string, string>(part.Substring(0, equals).Trim(), Unquote(part.Substring(equals + 1).Trim())));
                else
                    positional.Add(Unquote(part));
            }

            string localName = name.Contains(":") ? name.Substring(name.IndexOf(':') + 1) : name;
            switch (localName)
            {
                case "Binding":
                    return CreateBinding(positional, named, element);
                case "StaticResource":
                    return FindResource(positional.FirstOrDefault() ?? Named(named, "ResourceKey"), element);
                case "TemplateBinding":
                    return new TemplateBindingMarker(positional.FirstOrDefault() ?? Named(named, "Property"));
                case "Null":
                    return null;
                default:
                    throw Error(element, "Unknown markup extension {" + name + "}.");
            }
        }

        static string Named(List<KeyValuePair<string, string>> named, string key)
        {
            return named.FirstOrDefault(p => p.Key == key).Value;
        }

        static string Unquote(string value)
        {
            value = value.Trim();
            if (value.Length >= 2 && (value[0] == '\'' && value[value.Length - 1] == '\'' || value[0] == '"' && value[value.Length - 1] == '"'))
                return value.Substring(1, value.Length - 2);
            return value;
        }

        static IEnumerable<string> SplitArguments(string text)
        {
            int depth = 0;
            int start = 0;
            bool quoted = false;
            for (int i = 0; i <= text.Length; i++)
            {
                if (i < text.Length)
                {
                    char c = text[i];
                    if (c == '\'')
                        quoted = !quoted;
                    else if (!quoted && c == '{')
                        depth++;
                    else if (!quoted && c == '}')
                        depth--;
                    if (quoted || depth > 0 || c != ',')
                        continue;
                }
                string part = text.Substring(start, i - start).Trim();
                if (part.Length > 0)
                    yield return part;
                start = i + 1;
            }
        }

        Binding CreateBinding(List<string> positional, List<KeyValuePair<string, string>> named, XElement element)
        {
            var binding = new Binding();
            if (positional.Count > 0)
                binding.Path = new PropertyPath(positional[0]);
            foreach (KeyValuePair<string, string> pair in named)
            {
                PropertyInfo property = typeof(Binding).GetProperty(pair.Key);
                if (property == null)
                    throw Error(element, "Binding has no property " + pair.Key + ".");
                object value = IsMarkupExtension(pair.Value)
                    ? EvaluateExtension(pair.Value, element)
                    : property.PropertyType == typeof(object) ? pair.Value : XamlConverter.ConvertText(pair.Value, property.PropertyType, element);
                property.SetValue(binding, value);
            }
            return binding;
        }

        object FindResource(string key, XElement element)
        {
            if (key == null)
                throw Error(element, "StaticResource needs a key.");
            for (int i = _ancestors.Count - 1; i >= 0; i--)
                if (TryFindResource(_ancestors[i], key, out object value))
                    return value;
            foreach (object scope in _outerScopes)
                if (TryFindResource(scope, key, out object value))
                    return value;
            if (Application.Current != null && TryFindResource(Application.Current, key, out object appValue))
                return appValue;
            throw Error(element, "Cannot find a Resource with the Name/Key " + key + ".");
        }

        static bool TryFindResource(object holder, string key, out object value)
        {
            value = null;
            ResourceDictionary resources = null;
            if (holder is FrameworkElement fe && fe.HasResources)
                resources = fe.Resources;
            else if (holder is ResourceDictionary rd)
                resources = rd;
            else if (holder is Application app)
                resources = app.Resources;
            return resources != null && resources.TryGetValue(key, out value);
        }

        // ---------------------------------------------------------------- types

        internal static Type ResolveType(XNamespace ns, string name, XElement element)
        {
            Type type = TryResolveType(ns.NamespaceName, name);
            if (type == null)
                throw Error(element, "Unknown type '" + name + "' in namespace '" + ns.NamespaceName + "'.");
            return type;
        }

        /// <summary>"local:GroupBox", "Button" (default namespace of the element).</summary>
        internal static Type ResolveTypeName(string qualifiedName, XElement context)
        {
            string prefix = null;
            string name = qualifiedName.Trim();
            int colon = name.IndexOf(':');
            if (colon >= 0)
            {
                prefix = name.Substring(0, colon);
                name = name.Substring(colon + 1);
            }
            XNamespace ns = context == null
                ? XNamespace.Get(PresentationNs)
                : prefix == null ? context.GetDefaultNamespace() : context.GetNamespaceOfPrefix(prefix);
            if (ns == null)
                throw Error(context, "Unknown prefix '" + prefix + "'.");
            return ResolveType(ns, name, context);
        }

        internal static Type TryResolvePresentationType(string name)
        {
            return TryResolveType(PresentationNs, name);
        }

        static Type TryResolveType(string uri, string name)
        {
            string cacheKey = uri + "|" + name;
            lock (TypeCache)
            {
                Type cached;
                if (TypeCache.TryGetValue(cacheKey, out cached) && cached != null)
                    return cached;
            }
            Type type = null;
            if (uri.Length == 0 || uri == PresentationNs || uri.StartsWith(PresentationNs + "/", StringComparison.Ordinal))
            {
                foreach (string ns in PresentationNamespaces)
                {
                    type = FindInAssemblies(ns + "." + name);
                    if (type != null)
                        break;
                }
                if (type == null && uri.Length == 0)
                    type = FindBySimpleName(name);
            }
            else if (uri == XamlNs)
            {
                switch (name)
                {
                    case "String": type = typeof(string); break;
                    case "Double": type = typeof(double); break;
                    case "Int32": type = typeof(int); break;
                    case "Boolean": type = typeof(bool); break;
                    case "Object": type = typeof(object); break;
                }
            }
            else if (uri.StartsWith("clr-namespace:", StringComparison.Ordinal))
            {
                string rest = uri.Substring("clr-namespace:".Length);
                string ns = rest;
                string assemblyName = null;
                int semicolon = rest.IndexOf(';');
                if (semicolon >= 0)
                {
                    ns = rest.Substring(0, semicolon);
                    int assemblyAt = rest.IndexOf("assembly=", semicolon, StringComparison.Ordinal);
                    if (assemblyAt >= 0)
                        assemblyName = rest.Substring(assemblyAt + "assembly=".Length).Trim();
                }
                type = FindInAssemblies(ns.Trim() + "." + name);
                if (type == null && assemblyName != null)
                {
                    try
                    {
                        type = Assembly.Load(assemblyName).GetType(ns.Trim() + "." + name);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            if (type != null)
                lock (TypeCache)
                    TypeCache[cacheKey] = type;
            return type;
        }

        static Type FindInAssemblies(string fullName)
        {
            Type type = typeof(XamlLoader).Assembly.GetType(fullName);
            if (type != null)
                return type;
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                type = assembly.GetType(fullName);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>Elements with no namespace that are not presentation types: any public type of that name outside the framework.</summary>
        static Type FindBySimpleName(string name)
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.IsDynamic)
                    continue;
                string assemblyName = assembly.GetName().Name;
                if (assemblyName.StartsWith("System", StringComparison.Ordinal) || assemblyName.StartsWith("Microsoft", StringComparison.Ordinal)
                    || assemblyName == "mscorlib" || assemblyName == "netstandard" || assemblyName.StartsWith("xunit", StringComparison.Ordinal))
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                Type type = types.FirstOrDefault(t => t.Name == name && t.IsPublic);
                if (type != null)
                    return type;
            }
            return null;
        }

        /// <summary>The most derived public instance property of that name (a `new` property hides its base).</summary>
        internal static PropertyInfo FindProperty(Type type, string name)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null && property.GetIndexParameters().Length == 0)
                    return property;
            }
            return null;
        }

        static readonly Dictionary<Type, string> ContentNames = new Dictionary<Type, string>();

        static string ContentPropertyName(Type type)
        {
            lock (ContentNames)
            {
                string name;
                if (!ContentNames.TryGetValue(type, out name))
                {
                    name = type.GetCustomAttribute<ContentPropertyAttribute>(true)?.Name;
                    ContentNames[type] = name;
                }
                return name;
            }
        }

        static XamlParseException Error(XElement element, string message, Exception inner = null)
        {
            var info = element as IXmlLineInfo;
            int line = info != null && info.HasLineInfo() ? info.LineNumber : 0;
            int position = info != null && info.HasLineInfo() ? info.LinePosition : 0;
            string where = line > 0 ? " (line " + line + ", position " + position + ")" : "";
            return new XamlParseException(message + where, inner) { LineNumber = line, LinePosition = position };
        }
    }

    /// <summary>Text to value conversions used by XAML attributes and setters.</summary>
    internal static class XamlConverter
    {
        static readonly char[] Separators = { ',', ' ' };

        internal static object ConvertText(string text, Type type, XElement context)
        {
            if (type == typeof(string) || type == typeof(object))
                return text;
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
                return string.IsNullOrWhiteSpace(text) || text.Trim() == "{x:Null}" ? null : ConvertText(text, nullable, context);
            text = text.Trim();
            CultureInfo inv = CultureInfo.InvariantCulture;

            if (type.IsEnum)
                return Enum.Parse(type, text, true);
            if (type == typeof(double))
            {
                if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase) || text.Equals("NaN", StringComparison.OrdinalIgnoreCase))
                    return double.NaN;
                if (text.Equals("Infinity", StringComparison.OrdinalIgnoreCase))
                    return double.PositiveInfinity;
                return double.Parse(text, NumberStyles.Float, inv);
            }
            if (type == typeof(bool))
                return bool.Parse(text);
            if (type.IsPrimitive || type == typeof(decimal))
                return Convert.ChangeType(text, type, inv);
            if (type == typeof(Thickness))
            {
                double[] v = Numbers(text);
                if (v.Length == 1)
                    return new Thickness(v[0]);
                if (v.Length == 2)
                    return new Thickness(v[0], v[1], v[0], v[1]);
                if (v.Length == 4)
                    return new Thickness(v[0], v[1], v[2], v[3]);
                throw new FormatException("Thickness '" + text + "'");
            }
            if (type == typeof(CornerRadius))
            {
                double[] v = Numbers(text);
                if (v.Length == 1)
                    return new CornerRadius(v[0]);
                if (v.Length == 4)
                    return new CornerRadius(v[0], v[1], v[2], v[3]);
                throw new FormatException("CornerRadius '" + text + "'");
            }
            if (type == typeof(GridLength))
            {
                if (text.Equals("Auto", StringComparison.OrdinalIgnoreCase))
                    return GridLength.Auto;
                if (text.EndsWith("*", StringComparison.Ordinal))
                {
                    string factor = text.Substring(0, text.Length - 1);
                    return new GridLength(factor.Length == 0 ? 1.0 : double.Parse(factor, inv), GridUnitType.Star);
                }
                return new GridLength(double.Parse(text, inv), GridUnitType.Pixel);
            }
            if (type == typeof(Point))
            {
                double[] v = Numbers(text);
                return new Point(v[0], v[1]);
            }
            if (type == typeof(Size))
            {
                double[] v = Numbers(text);
                return new Size(v[0], v[1]);
            }
            if (type == typeof(Rect))
            {
                double[] v = Numbers(text);
                return new Rect(v[0], v[1], v[2], v[3]);
            }
            if (type == typeof(Color))
                return ParseColor(text);
            if (type == typeof(Brush) || type == typeof(SolidColorBrush))
                return new SolidColorBrush(ParseColor(text));
            if (type == typeof(FontFamily))
                return new FontFamily(text);
            if (type == typeof(Duration))
            {
                if (text == "Automatic")
                    return Duration.Automatic;
                return new Duration(TimeSpan.Parse(text, inv));
            }
            if (type == typeof(TimeSpan))
                return TimeSpan.Parse(text, inv);
            if (type == typeof(DateTime))
                return DateTime.Parse(text, inv);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(ImageSource) || type == typeof(BitmapSource) || type == typeof(BitmapImage))
                return new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
            if (type == typeof(Geometry) || type == typeof(PathGeometry))
                return new PathGeometry { Data = text };
            if (type == typeof(PropertyPath))
                return new PropertyPath(text);
            if (type == typeof(Type))
                return XamlLoader.ResolveTypeName(text, context);
            if (type == typeof(DependencyProperty))
            {
                int dot = text.LastIndexOf('.');
                if (dot > 0)
                {
                    DependencyProperty dp = DependencyProperty.Find(XamlLoader.ResolveTypeName(text.Substring(0, dot), context), text.Substring(dot + 1));
                    if (dp != null)
                        return dp;
                }
                throw new FormatException("Dependency property '" + text + "' needs its owner (Owner.Property).");
            }

            // FontWeights.Bold, FontStyles.Italic, Cursors.Hand, TextDecorations.Underline (for TextDecorationCollection)...
            string companion = type.FullName.EndsWith("Collection", StringComparison.Ordinal)
                ? type.FullName.Substring(0, type.FullName.Length - "Collection".Length) + "s"
                : type.FullName + "s";
            Type named = type.Assembly.GetType(companion);
            if (named != null)
            {
                PropertyInfo property = named.GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
                if (property != null && type.IsAssignableFrom(property.PropertyType))
                    return property.GetValue(null);
                if (!type.IsValueType && (text.Length == 0 || text.Equals("None", StringComparison.OrdinalIgnoreCase)))
                    return null;
            }
            MethodInfo parse = type.GetMethod("Parse", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(string) }, null);
            if (parse != null)
                return parse.Invoke(null, new object[] { text });
            ConstructorInfo ctor = type.GetConstructor(new[] { typeof(string) });
            if (ctor != null)
                return ctor.Invoke(new object[] { text });
            throw new FormatException("Cannot convert '" + text + "' to " + type.Name + ".");
        }

        static double[] Numbers(string text)
        {
            return text.Split(Separators, StringSplitOptions.RemoveEmptyEntries)
                .Select(s => s.Equals("Auto", StringComparison.OrdinalIgnoreCase) ? double.NaN : double.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture))
                .ToArray();
        }

        internal static Color ParseColor(string text)
        {
            text = text.Trim();
            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                string hex = text.Substring(1);
                if (hex.Length == 3 || hex.Length == 4)
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length == 6)
                    hex = "FF" + hex;
                if (hex.Length != 8)
                    throw new FormatException("Colour '" + text + "'");
                uint argb = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
            }
            PropertyInfo known = typeof(Colors).GetProperty(text, BindingFlags.Public | BindingFlags.Static | BindingFlags.IgnoreCase);
            if (known != null)
                return (Color)known.GetValue(null);
            // XAML knows every named web colour, more than the Colors class lists.
            System.Drawing.Color named = System.Drawing.Color.FromName(text);
            if (named.IsKnownColor)
                return Color.FromArgb(named.A, named.R, named.G, named.B);
            throw new FormatException("Unknown colour '" + text + "'.");
        }
    }
}
