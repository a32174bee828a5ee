// Stand-in for Silverlight 4's System.Windows.Markup: XamlReader, ContentPropertyAttribute,
// XamlParseException. XamlReader.Load shares the XAML reader of Application.LoadComponent.
namespace System.Windows.Markup;

[AttributeUsage(AttributeTargets.Class)]
public sealed class ContentPropertyAttribute : Attribute
{
    public ContentPropertyAttribute(string name) => Name = name;

    public string Name { get; }
}

public class XamlParseException : Exception
{
    public XamlParseException(string message) : base(message) { }
}

public static class XamlReader
{
    // Without code-behind.
    public static object Load(string xaml) => XamlLoader.Load(xaml, null);
}
