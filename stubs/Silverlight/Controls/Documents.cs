// Stand-in for Silverlight 4's rich text model: System.Windows.Documents TextElement, Inline, Run, LineBreak, Span,
// Bold, Italic, Underline, Block, Paragraph, their collections and TextSelection. Elements keep text and formatting
// (local values of the TextElement properties). A RichTextBox's selection is its whole content (nothing here narrows
// it); Text, ApplyPropertyValue and GetPropertyValue work on the Runs in it; a format applied to an empty selection
// goes to the text inserted next.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Documents;

public abstract class TextElement : DependencyObject
{
    public static readonly DependencyProperty FontSizeProperty = Reg<double>("FontSize", 11.0);
    public static readonly DependencyProperty FontFamilyProperty = Reg<FontFamily>("FontFamily", new FontFamily("Portable User Interface"));
    public static readonly DependencyProperty FontWeightProperty = Reg<FontWeight>("FontWeight", FontWeights.Normal);
    public static readonly DependencyProperty FontStyleProperty = Reg<FontStyle>("FontStyle", FontStyles.Normal);
    public static readonly DependencyProperty ForegroundProperty = Reg<Brush>("Foreground", new SolidColorBrush(Colors.Black));

    internal static DependencyProperty Reg<T>(string name, object defaultValue) => DependencyProperty.Register(name, typeof(T), typeof(TextElement),
        new PropertyMetadata(defaultValue, (d, e) => ((TextElement)d).Changed()));

    internal TextElement()
    {
    }

    public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
    public FontFamily FontFamily { get => (FontFamily)GetValue(FontFamilyProperty); set => SetValue(FontFamilyProperty, value); }
    public FontWeight FontWeight { get => (FontWeight)GetValue(FontWeightProperty); set => SetValue(FontWeightProperty, value); }
    public FontStyle FontStyle { get => (FontStyle)GetValue(FontStyleProperty); set => SetValue(FontStyleProperty, value); }
    public Brush Foreground { get => (Brush)GetValue(ForegroundProperty); set => SetValue(ForegroundProperty, value); }

    internal DependencyObject ParentNode { get; set; }

    internal RichTextBox Box => ParentNode as RichTextBox ?? (ParentNode as TextElement)?.Box;

    internal void Changed() => Box?.OnDocumentChanged();

    internal void CopyFormattingTo(TextElement target)
    {
        foreach (DependencyProperty dp in new[] { FontSizeProperty, FontFamilyProperty, FontWeightProperty, FontStyleProperty, ForegroundProperty, Inline.TextDecorationsProperty })
            if (ReadLocalValue(dp) is var value && value != DependencyProperty.UnsetValue)
                target.SetValue(dp, value);
    }
}

public abstract class Inline : TextElement
{
    public static readonly DependencyProperty TextDecorationsProperty = Reg<TextDecorationCollection>("TextDecorations", null);

    public TextDecorationCollection TextDecorations { get => (TextDecorationCollection)GetValue(TextDecorationsProperty); set => SetValue(TextDecorationsProperty, value); }
}

[ContentProperty("Text")]
public sealed class Run : Inline
{
    string _text = "";

    public string Text
    {
        get => _text;
        set
        {
            _text = value ?? "";
            Changed();
        }
    }
}

public sealed class LineBreak : Inline
{
}

[ContentProperty("Inlines")]
public class Span : Inline
{
    public Span() => Inlines = new InlineCollection(this);

    public InlineCollection Inlines { get; }
}

public sealed class Bold : Span
{
    public Bold() => FontWeight = FontWeights.Bold;
}

public sealed class Italic : Span
{
    public Italic() => FontStyle = FontStyles.Italic;
}

public sealed class Underline : Span
{
    public Underline() => TextDecorations = System.Windows.TextDecorations.Underline;
}

public abstract class Block : TextElement
{
}

[ContentProperty("Inlines")]
public sealed class Paragraph : Block
{
    public Paragraph() => Inlines = new InlineCollection(this);

    public InlineCollection Inlines { get; }
}

// Adding sets the element's parent; any change tells the RichTextBox.
public abstract class TextElementCollection<T> : Collection<T> where T : TextElement
{
    readonly DependencyObject _owner;

    internal TextElementCollection(DependencyObject owner) => _owner = owner;

    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);
        item.ParentNode = _owner;
        Changed();
    }

    protected override void RemoveItem(int index)
    {
        this[index].ParentNode = null;
        base.RemoveItem(index);
        Changed();
    }

    void Changed() => (_owner as RichTextBox ?? (_owner as TextElement)?.Box)?.OnDocumentChanged();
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
/// Unlike Silverlight's TextSelection, this one has no Start, End, Select, Insert or Xaml member,
/// so the content can only be read and formatted through the members below.
/// </summary>
public sealed class TextSelection
{
    readonly RichTextBox _box;
    readonly Dictionary<DependencyProperty, object> _pending = new();

    internal TextSelection(RichTextBox box) => _box = box;

    RichTextDocument Doc => new RichTextDocument(_box);

    public string Text
    {
        get => Doc.GetText(0, Doc.Length);
        set
        {
            Doc.Clear();
            Doc.Insert(value ?? "", _pending);
            _pending.Clear();
            _box.RaiseSelectionChanged();
        }
    }

    public void ApplyPropertyValue(DependencyProperty formattingProperty, object value)
    {
        List<Run> runs = Doc.Runs(true);
        if (runs.Count == 0)
            _pending[formattingProperty] = value;
        runs.ForEach(r => r.SetValue(formattingProperty, value));
    }

    // The value every Run in the selection shows, or DependencyProperty.UnsetValue when they differ.
    public object GetPropertyValue(DependencyProperty formattingProperty)
    {
        if (_pending.TryGetValue(formattingProperty, out object pending))
            return pending;
        RichTextDocument doc = Doc;
        List<object> values = (doc.Length > 0 ? doc.Runs(false) : new List<Run> { doc.RunAt(0) })
            .Select(r => doc.Effective(r, formattingProperty)).Distinct().ToList();
        return values.Count == 1 ? values[0] : DependencyProperty.UnsetValue;
    }
}

// A RichTextBox's content seen as a line of characters (a paragraph end or LineBreak counts one), with the edits
// the selection makes.
sealed class RichTextDocument
{
    readonly RichTextBox _box;

    internal RichTextDocument(RichTextBox box) => _box = box;

    // A Run or LineBreak and where it lies: [Start, Start + Length).
    internal record Leaf(Inline Inline, InlineCollection Collection, Paragraph Paragraph, int Start, int Length)
    {
        internal int End => Start + Length;
        internal Run Run => Inline as Run;
    }

    List<(Paragraph Paragraph, int Start, int End)> Paragraphs()
    {
        var list = new List<(Paragraph, int, int)>();
        int offset = 0;
        foreach (Paragraph p in _box.Blocks.OfType<Paragraph>())
        {
            int length = p.Inlines.Sum(Size);
            list.Add((p, offset, offset + length));
            offset += length + 1;
        }
        return list;
    }

    static int Size(Inline inline) => inline is Run run ? run.Text.Length : inline is LineBreak ? 1 : inline is Span span ? span.Inlines.Sum(Size) : 0;

    internal int Length => Math.Max(0, Paragraphs().Sum(p => p.End - p.Start + 1) - 1);

    internal List<Leaf> Leaves()
    {
        var leaves = new List<Leaf>();
        foreach (var p in Paragraphs())
            Collect(p.Paragraph, p.Paragraph.Inlines, p.Start, leaves);
        return leaves;
    }

    static int Collect(Paragraph paragraph, InlineCollection inlines, int offset, List<Leaf> leaves)
    {
        foreach (Inline inline in inlines.ToList())
        {
            if (inline is Span span)
                offset = Collect(paragraph, span.Inlines, offset, leaves);
            else
            {
                leaves.Add(new Leaf(inline, inlines, paragraph, offset, Size(inline)));
                offset += Size(inline);
            }
        }
        return offset;
    }

    internal string GetText(int start, int end)
    {
        var text = new StringBuilder();
        var paragraphs = Paragraphs();
        List<Leaf> leaves = Leaves();
        for (int i = 0; i < paragraphs.Count; i++)
        {
            foreach (Leaf leaf in leaves.Where(l => l.Paragraph == paragraphs[i].Paragraph))
            {
                int from = Math.Max(start, leaf.Start), to = Math.Min(end, leaf.End);
                if (from < to)
                    text.Append(leaf.Run != null ? leaf.Run.Text.Substring(from - leaf.Start, to - from) : "\r\n");
            }
            if (i < paragraphs.Count - 1 && paragraphs[i].End >= start && paragraphs[i].End < end)
                text.Append("\r\n");
        }
        return text.ToString();
    }

    // The Runs with text (with split: not the empty ones at the ends).
    internal List<Run> Runs(bool split)
    {
        int length = Length;
        return Leaves().Where(l => l.Run != null && (split ? l.Length > 0 : l.Start < length && l.End > 0)).Select(l => l.Run).ToList();
    }

    // The Run at a caret: the one ending there, else the one starting there.
    internal Run RunAt(int offset)
    {
        List<Leaf> leaves = Leaves().Where(l => l.Run != null).ToList();
        return (leaves.FirstOrDefault(l => l.Start < offset && l.End >= offset) ?? leaves.FirstOrDefault(l => l.Start == offset))?.Run;
    }

    // What a Run shows: its own value, else its spans' or paragraph's, else the box's.
    internal object Effective(TextElement element, DependencyProperty dp)
    {
        for (DependencyObject d = element; d is TextElement e; d = e.ParentNode)
            if (e.ReadLocalValue(dp) is var value && value != DependencyProperty.UnsetValue)
                return value;
        return dp == TextElement.FontSizeProperty ? _box.FontSize : dp == TextElement.FontFamilyProperty ? _box.FontFamily
            : dp == TextElement.FontWeightProperty ? _box.FontWeight : dp == TextElement.FontStyleProperty ? _box.FontStyle
            : dp == TextElement.ForegroundProperty ? _box.Foreground : null;
    }

    // Removes the text, joining the paragraphs into the first (empty Runs and Spans stay).
    internal void Clear()
    {
        foreach (Leaf leaf in Leaves().Where(l => l.Length > 0))
            leaf.Collection.Remove(leaf.Inline);
        List<Paragraph> paragraphs = _box.Blocks.OfType<Paragraph>().ToList();
        foreach (Paragraph second in paragraphs.Skip(1))
        {
            foreach (Inline inline in second.Inlines.ToList())
            {
                second.Inlines.Remove(inline);
                paragraphs[0].Inlines.Add(inline);
            }
            _box.Blocks.Remove(second);
        }
    }

    // Inserts text into the cleared content (a new line starts a new paragraph).
    internal void Insert(string text, Dictionary<DependencyProperty, object> pending)
    {
        string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        if (text.Length > 0 && !_box.Blocks.OfType<Paragraph>().Any())
            _box.Blocks.Add(new Paragraph());
        int offset = 0;
        for (int i = 0; i < lines.Length; i++)
        {
            if (i > 0)
                SplitParagraph(offset++);
            if (lines[i].Length > 0)
                InsertLine(offset, lines[i], pending);
            offset += lines[i].Length;
        }
    }

    void InsertLine(int offset, string line, Dictionary<DependencyProperty, object> pending)
    {
        Run at = RunAt(offset);
        if (at != null && pending.Count == 0)
        {
            // Typing into a Run keeps its formatting.
            at.Text = at.Text.Insert(offset - Leaves().First(l => l.Inline == at).Start, line);
            return;
        }
        var run = new Run { Text = line };
        at?.CopyFormattingTo(run);
        foreach (var pair in pending)
            run.SetValue(pair.Key, pair.Value);
        List<Leaf> leaves = Leaves();
        if (leaves.LastOrDefault(l => l.End == offset && l.Start < offset) is Leaf before)
            before.Collection.Insert(before.Collection.IndexOf(before.Inline) + 1, run);
        else if (leaves.FirstOrDefault(l => l.Start == offset) is Leaf after)
            after.Collection.Insert(after.Collection.IndexOf(after.Inline), run);
        else
            Paragraphs().First(p => offset >= p.Start && offset <= p.End).Paragraph.Inlines.Add(run);
    }

    // Ends the paragraph holding offset (the end of the text inserted so far) there; what follows (empty Runs and
    // Spans) moves to a new paragraph after it.
    void SplitParagraph(int offset)
    {
        var p = Paragraphs().First(r => offset >= r.Start && offset <= r.End);
        var second = new Paragraph();
        p.Paragraph.CopyFormattingTo(second);
        int position = 0;
        foreach (Inline inline in p.Paragraph.Inlines.ToList())
        {
            if (position >= offset - p.Start)
            {
                p.Paragraph.Inlines.Remove(inline);
                second.Inlines.Add(inline);
            }
            position += Size(inline);
        }
        _box.Blocks.Insert(_box.Blocks.IndexOf(p.Paragraph) + 1, second);
    }
}
