// Stand-in for Silverlight 4's rich text content model: System.Windows.Documents.TextElement,
// Inline, Run, LineBreak, Span, Bold, Italic, Underline, Block, Paragraph, InlineCollection,
// BlockCollection, TextPointer, LogicalDirection, and System.Windows.TextDecorations /
// TextDecorationCollection. The elements keep their text and formatting (local values on the
// shared TextElement properties); nothing is laid out or drawn.
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>A set of text decorations; Silverlight 4 knows only Underline.</summary>
    public sealed class TextDecorationCollection
    {
        internal TextDecorationCollection(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    public static class TextDecorations
    {
        static readonly TextDecorationCollection _underline = new TextDecorationCollection("Underline");

        /// <summary>Always the same instance, so a reference comparison finds it.</summary>
        public static TextDecorationCollection Underline => _underline;
    }
}

namespace System.Windows.Documents
{
    public enum LogicalDirection
    {
        Backward = 0,
        Forward = 1,
    }

    public abstract class TextElement : DependencyObject
    {
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(TextElement), new PropertyMetadata(11.0, OnFormattingChanged));
        public static readonly DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(TextElement), new PropertyMetadata(new FontFamily("Portable User Interface"), OnFormattingChanged));
        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(TextElement), new PropertyMetadata(FontWeights.Normal, OnFormattingChanged));
        public static readonly DependencyProperty FontStyleProperty =
            DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(TextElement), new PropertyMetadata(FontStyles.Normal, OnFormattingChanged));
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(TextElement), new PropertyMetadata(new SolidColorBrush(Colors.Black), OnFormattingChanged));

        internal TextElement()
        {
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public FontFamily FontFamily
        {
            get => (FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public FontWeight FontWeight
        {
            get => (FontWeight)GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }

        public FontStyle FontStyle
        {
            get => (FontStyle)GetValue(FontStyleProperty);
            set => SetValue(FontStyleProperty, value);
        }

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public string Name { get; set; }

        /// <summary>The element or text box that holds this one.</summary>
        internal DependencyObject ParentNode { get; set; }

        /// <summary>The RichTextBox this element is in, if any.</summary>
        internal RichTextBox Owner
        {
            get
            {
                for (DependencyObject d = ParentNode; d != null; d = (d as TextElement)?.ParentNode)
                    if (d is RichTextBox box)
                        return box;
                return null;
            }
        }

        /// <summary>The formatting properties a text element carries (TextDecorations only on inlines).</summary>
        internal static readonly DependencyProperty[] FormattingProperties =
        {
            FontSizeProperty, FontFamilyProperty, FontWeightProperty, FontStyleProperty, ForegroundProperty,
        };

        /// <summary>Copies this element's local formatting onto another element.</summary>
        internal void CopyFormattingTo(TextElement target)
        {
            foreach (DependencyProperty dp in FormattingProperties)
            {
                object value = ReadLocalValue(dp);
                if (value != DependencyProperty.UnsetValue)
                    target.SetValue(dp, value);
            }
            if (this is Inline && target is Inline)
            {
                object value = ReadLocalValue(Inline.TextDecorationsProperty);
                if (value != DependencyProperty.UnsetValue)
                    target.SetValue(Inline.TextDecorationsProperty, value);
            }
        }

        internal static void OnFormattingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TextElement)d).Owner?.OnDocumentChanged();
        }
    }

    public abstract class Inline : TextElement
    {
        public static readonly DependencyProperty TextDecorationsProperty =
            DependencyProperty.Register("TextDecorations", typeof(TextDecorationCollection), typeof(Inline), new PropertyMetadata(null, OnFormattingChanged));

        internal Inline()
        {
        }

        public TextDecorationCollection TextDecorations
        {
            get => (TextDecorationCollection)GetValue(TextDecorationsProperty);
            set => SetValue(TextDecorationsProperty, value);
        }
    }

    [ContentProperty("Text")]
    public sealed class Run : Inline
    {
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(Run), new PropertyMetadata(string.Empty, OnFormattingChanged));

        public Run()
        {
        }

        public string Text
        {
            get => (string)GetValue(TextProperty) ?? string.Empty;
            set => SetValue(TextProperty, value ?? string.Empty);
        }
    }

    public sealed class LineBreak : Inline
    {
        public LineBreak()
        {
        }
    }

    [ContentProperty("Inlines")]
    public class Span : Inline
    {
        public Span()
        {
            Inlines = new InlineCollection(this);
        }

        public InlineCollection Inlines { get; }
    }

    public sealed class Bold : Span
    {
        public Bold()
        {
            FontWeight = FontWeights.Bold;
        }
    }

    public sealed class Italic : Span
    {
        public Italic()
        {
            FontStyle = FontStyles.Italic;
        }
    }

    public sealed class Underline : Span
    {
        public Underline()
        {
            TextDecorations = System.Windows.TextDecorations.Underline;
        }
    }

    public abstract class Block : TextElement
    {
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(Block), new PropertyMetadata(TextAlignment.Left, OnFormattingChanged));

        internal Block()
        {
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }
    }

    [ContentProperty("Inlines")]
    public sealed class Paragraph : Block
    {
        public Paragraph()
        {
            Inlines = new InlineCollection(this);
        }

        public InlineCollection Inlines { get; }
    }

    /// <summary>The base of the text collections: adding sets the element's parent.</summary>
    public abstract class TextElementCollection<T> : PresentationFrameworkCollection<T> where T : TextElement
    {
        readonly DependencyObject _owner;

        internal TextElementCollection(DependencyObject owner)
        {
            _owner = owner;
        }

        internal override void OnItemAdded(T item)
        {
            if (item.ParentNode != null && item.ParentNode != _owner)
                throw new InvalidOperationException("Element is already the child of another element.");
            item.ParentNode = _owner;
            Changed();
        }

        internal override void OnItemRemoved(T item)
        {
            if (item.ParentNode == _owner)
                item.ParentNode = null;
            Changed();
        }

        void Changed()
        {
            RichTextBox box = _owner as RichTextBox ?? (_owner as TextElement)?.Owner;
            box?.OnDocumentChanged();
        }
    }

    public sealed class InlineCollection : TextElementCollection<Inline>
    {
        internal InlineCollection(DependencyObject owner) : base(owner)
        {
        }
    }

    public sealed class BlockCollection : TextElementCollection<Block>
    {
        internal BlockCollection(DependencyObject owner) : base(owner)
        {
        }
    }

    /// <summary>
    /// A position in a RichTextBox's content, counted in characters from its start (a paragraph
    /// end and a LineBreak count one each).
    /// </summary>
    public class TextPointer
    {
        internal TextPointer(RichTextBox owner, int offset, LogicalDirection direction)
        {
            Owner = owner;
            Offset = offset;
            LogicalDirection = direction;
        }

        internal RichTextBox Owner { get; }

        internal int Offset { get; }

        public LogicalDirection LogicalDirection { get; }

        public bool IsAtInsertionPosition => true;

        public int CompareTo(TextPointer position)
        {
            if (position == null)
                throw new ArgumentNullException(nameof(position));
            return Offset.CompareTo(position.Offset);
        }

        public TextPointer GetPositionAtOffset(int offset, LogicalDirection direction)
        {
            int target = Offset + offset;
            if (target < 0 || target > Owner.Document.Length)
                return null;
            return new TextPointer(Owner, target, direction);
        }

        public TextPointer GetNextInsertionPosition(LogicalDirection direction)
        {
            return GetPositionAtOffset(direction == LogicalDirection.Forward ? 1 : -1, direction);
        }
    }
}
