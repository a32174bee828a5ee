// Stand-in for Silverlight 4's TextBlock, TextBox, RichTextBox (content in Documents.cs), their event arguments,
// ScrollBarVisibility, TextWrapping and TextDecorations. They keep text and settings; nothing is measured or drawn.
using System.Windows.Documents;
using System.Windows.Markup;

namespace System.Windows
{
    /// <summary>
    /// Silverlight's TextWrapping also has NoWrap, which this stub leaves out.
    /// </summary>
    public enum TextWrapping
    {
        Wrap = 1,
    }

    public sealed class TextDecorationCollection
    {
        internal TextDecorationCollection()
        {
        }
    }

    public static class TextDecorations
    {
        // One instance, so comparing references finds it.
        public static TextDecorationCollection Underline { get; } = new();
    }
}

namespace System.Windows.Controls
{
    /// <summary>
    /// Silverlight's ScrollBarVisibility also names Disabled, Hidden and Visible.
    /// </summary>
    public enum ScrollBarVisibility
    {
        Auto = 1,
    }

    /// <summary>
    /// Silverlight's TextBlock takes its XAML content as Inlines; this stub takes it as Text and
    /// has no Inlines.
    /// </summary>
    [ContentProperty("Text")]
    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Reg<string>("");

        public string Text { get => (string)GetValue(TextProperty) ?? ""; set => SetValue(TextProperty, value ?? ""); }
        public TextWrapping TextWrapping { get; set; }
        public double FontSize { get; set; }
        public FontWeight FontWeight { get; set; }
    }

    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public sealed class TextChangedEventArgs : RoutedEventArgs
    {
        internal TextChangedEventArgs()
        {
        }
    }

    public class TextBox : Control
    {
        string _text = "";

        public string Text
        {
            get => _text;
            set
            {
                if (_text == (value ??= ""))
                    return;
                _text = value;
                TextChanged?.Invoke(this, new TextChangedEventArgs { OriginalSource = this });
            }
        }

        public bool IsReadOnly { get; set; }
        public bool AcceptsReturn { get; set; }
        public TextWrapping TextWrapping { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; }

        public event TextChangedEventHandler TextChanged;

        // Nothing shows a selection.
        public void SelectAll()
        {
        }
    }

    public delegate void ContentChangedEventHandler(object sender, ContentChangedEventArgs e);

    public sealed class ContentChangedEventArgs : RoutedEventArgs
    {
        internal ContentChangedEventArgs()
        {
        }
    }

    [ContentProperty("Blocks")]
    public class RichTextBox : Control
    {
        public RichTextBox()
        {
            Blocks = new BlockCollection(this);
            Selection = new TextSelection(this);
        }

        public BlockCollection Blocks { get; }
        public TextSelection Selection { get; }
        public bool IsReadOnly { get; set; }
        public ScrollBarVisibility VerticalScrollBarVisibility { get; set; } = ScrollBarVisibility.Auto;

        public event RoutedEventHandler SelectionChanged;
        public event ContentChangedEventHandler ContentChanged;

        internal void RaiseSelectionChanged() => SelectionChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        internal void OnDocumentChanged() => ContentChanged?.Invoke(this, new ContentChangedEventArgs { OriginalSource = this });
    }
}
