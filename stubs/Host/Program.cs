// Stand-in for the Silverlight plug-in's part in starting the application: it makes the App (App.xaml), raises
// Startup as the plug-in does and, having no screen, prints the root visual as an indented text tree (type, x:Name,
// text or content, "(collapsed)" when collapsed), then the open popups and child windows, and ends.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

var printed = new HashSet<UIElement>();
Application app;
try
{
    app = new GradFlash.App();
    app.RaiseStartup();
}
catch (Exception ex)
{
    Console.Error.WriteLine("The application failed to start:\n" + ex);
    return 1;
}
Console.WriteLine("Root visual:");
Print(app.RootVisual, 1);
List<Popup> popups = VisualTreeHelper.GetOpenPopups().ToList();
Console.WriteLine("Open popups and child windows: " + popups.Count);
foreach (Popup popup in popups)
    Print(popup, 1);
return 0;

// Each element once: its line, then its children (template, content, header, items, panel children).
void Print(UIElement element, int depth)
{
    if (element == null || !printed.Add(element))
        return;
    FrameworkElement fe = element as FrameworkElement;
    string text = Text(element);
    Console.WriteLine(new string(' ', depth * 2) + element.GetType().Name
        + (string.IsNullOrEmpty(fe?.Name) ? "" : " #" + fe.Name)
        + (text == null ? "" : " \"" + text.Replace("\r", "\\r").Replace("\n", "\\n") + "\"")
        + (element is ToggleButton { IsChecked: true } ? " (checked)" : "")
        + (element is Control { IsEnabled: false } ? " (disabled)" : "")
        + (element.Visibility == Visibility.Collapsed ? " (collapsed)" : ""));
    foreach (UIElement child in element.GetTreeChildren())
        Print(child, depth + 1);
}

// What the element shows as text: its Text, title, value, image address, or its content or header when not an element.
static string Text(UIElement element) => element switch
{
    TextBlock t => t.Text,
    TextBox t => t.Text,
    RichTextBox r => new RichTextDocument(r) is var d ? d.GetText(0, d.Length) : null,
    ChildWindow w => w.Title?.ToString(),
    Image i => (i.Source as BitmapImage)?.UriSource?.OriginalString,
    RangeBase r => r.Value + " of " + r.Minimum + ".." + r.Maximum,
    HeaderedContentControl h when h.Header is not UIElement && h.Header != null => h.Header.ToString(),
    ContentControl c when c.ContentTemplate == null && c.Content is SolidColorBrush b => "SolidColorBrush " + b.Color,
    ContentControl c when c.ContentTemplate == null && c.Content is not UIElement && c.Content != null => c.Content.ToString(),
    _ => null,
};
