// Stand-in for the Silverlight plug-in's part in starting the application: it makes the App (the
// project's App.xaml), raises Startup the way the plug-in does, and, having no screen, prints the
// root visual as an indented text tree (type, x:Name, text or content, "(collapsed)" when
// collapsed), then the open popups and child windows, and ends. What the App builds at Startup is
// the project's own code.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            Application app;
            try
            {
                app = new GradFlash.App();
                app.RaiseStartup();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("The application failed to start:");
                Console.Error.WriteLine(ex);
                return 1;
            }

            var printed = new HashSet<UIElement>();
            Console.WriteLine("Root visual:");
            if (app.RootVisual == null)
                Console.WriteLine("  (none)");
            else
                Print(app.RootVisual, 1, printed);

            var popups = new List<Popup>(VisualTreeHelper.GetOpenPopups());
            Console.WriteLine("Open popups and child windows: " + popups.Count);
            foreach (Popup popup in popups)
            {
                Console.WriteLine("  Popup");
                if (popup.Child != null)
                    Print(popup.Child, 2, printed);
            }
            return 0;
        }

        /// <summary>One line for the element, then its children (template, content, items, panel children), each element once.</summary>
        static void Print(UIElement element, int depth, HashSet<UIElement> printed)
        {
            if (!printed.Add(element))
                return;
            Console.WriteLine(new string(' ', depth * 2) + Describe(element));
            foreach (UIElement child in element.GetTreeChildren())
                Print(child, depth + 1, printed);
        }

        static string Describe(UIElement element)
        {
            var line = new StringBuilder(element.GetType().Name);
            FrameworkElement fe = element as FrameworkElement;
            if (fe != null && !string.IsNullOrEmpty(fe.Name))
                line.Append(" #").Append(fe.Name);
            string text = TextOf(element);
            if (text != null)
                line.Append(" \"").Append(Escape(text)).Append('"');
            if (element is ToggleButton toggle && toggle.IsChecked == true)
                line.Append(" (checked)");
            if (element is Control control && !control.IsEnabled)
                line.Append(" (disabled)");
            if (element.Visibility == Visibility.Collapsed)
                line.Append(" (collapsed)");
            return line.ToString();
        }

        /// <summary>The text an element shows: its Text, its title, its non-element content or header, its image's address.</summary>
        static string TextOf(UIElement element)
        {
            switch (element)
            {
                case TextBlock textBlock:
                    return textBlock.Text;
                case TextBox textBox:
                    return textBox.Text;
                case RichTextBox richTextBox:
                    return richTextBox.Document.GetText(0, richTextBox.Document.Length);
                case ChildWindow childWindow:
                    return childWindow.Title == null ? null : Convert.ToString(childWindow.Title, CultureInfo.InvariantCulture);
                case Image image:
                    return (image.Source as BitmapImage)?.UriSource?.OriginalString;
                case RangeBase range:
                    return range.Value.ToString(CultureInfo.InvariantCulture) + " of " + range.Minimum.ToString(CultureInfo.InvariantCulture) + ".." + range.Maximum.ToString(CultureInfo.InvariantCulture);
                case HeaderedContentControl headered when headered.Header != null && !(headered.Header is UIElement):
                    return Convert.ToString(headered.Header, CultureInfo.InvariantCulture);
                case HeaderedItemsControl headeredItems when headeredItems.Header != null && !(headeredItems.Header is UIElement) && headeredItems.HeaderTemplate == null:
                    return Convert.ToString(headeredItems.Header, CultureInfo.InvariantCulture);
                case ContentControl contentControl when contentControl.Content is SolidColorBrush brush && contentControl.ContentTemplate == null:
                    return "SolidColorBrush " + brush.Color;
                case ContentControl contentControl when contentControl.Content != null && !(contentControl.Content is UIElement) && contentControl.ContentTemplate == null:
                    return Convert.ToString(contentControl.Content, CultureInfo.InvariantCulture);
                default:
                    return null;
            }
        }

        static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t").Replace("\"", "\\\"");
        }
    }
}
