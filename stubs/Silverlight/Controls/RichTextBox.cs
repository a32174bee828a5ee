// Stand-in for Silverlight 4's System.Windows.Controls.RichTextBox (with ContentChanged and its
// arguments) and System.Windows.Documents.TextSelection. The box keeps its Blocks (Paragraphs of Runs, Spans,
// LineBreaks). The selection covers the whole content unless Select() narrows it (there is no
// mouse to make one); Text, ApplyPropertyValue and GetPropertyValue work on the Runs in it,
// splitting a Run where the selection starts or ends inside it. A format applied to an empty
// selection is kept for the text inserted there next, as the caret does in Silverlight.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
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
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(RichTextBox), new PropertyMetadata(false));
        public static readonly DependencyProperty AcceptsReturnProperty =
            DependencyProperty.Register("AcceptsReturn", typeof(bool), typeof(RichTextBox), new PropertyMetadata(true));
        public static readonly DependencyProperty TextWrappingProperty =
            DependencyProperty.Register("TextWrapping", typeof(TextWrapping), typeof(RichTextBox), new PropertyMetadata(TextWrapping.Wrap));
        public static readonly DependencyProperty TextAlignmentProperty =
            DependencyProperty.Register("TextAlignment", typeof(TextAlignment), typeof(RichTextBox), new PropertyMetadata(TextAlignment.Left));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.Register("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(RichTextBox), new PropertyMetadata(ScrollBarVisibility.Auto));
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.Register("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(RichTextBox), new PropertyMetadata(ScrollBarVisibility.Hidden));

        readonly TextSelection _selection;

        public RichTextBox()
        {
            DefaultStyleKey = typeof(RichTextBox);
            Blocks = new BlockCollection(this);
            Document = new RichTextDocument(this);
            _selection = new TextSelection(this);
        }

        public BlockCollection Blocks { get; }

        public TextSelection Selection => _selection;

        public TextPointer ContentStart => new TextPointer(this, 0, LogicalDirection.Backward);

        public TextPointer ContentEnd => new TextPointer(this, Document.Length, LogicalDirection.Forward);

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        public bool AcceptsReturn
        {
            get => (bool)GetValue(AcceptsReturnProperty);
            set => SetValue(AcceptsReturnProperty, value);
        }

        public TextWrapping TextWrapping
        {
            get => (TextWrapping)GetValue(TextWrappingProperty);
            set => SetValue(TextWrappingProperty, value);
        }

        public TextAlignment TextAlignment
        {
            get => (TextAlignment)GetValue(TextAlignmentProperty);
            set => SetValue(TextAlignmentProperty, value);
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            set => SetValue(VerticalScrollBarVisibilityProperty, value);
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            set => SetValue(HorizontalScrollBarVisibilityProperty, value);
        }

        public event RoutedEventHandler SelectionChanged;

        /// <summary>Raised after any change to the text, the paragraphs or their formatting.</summary>
        public event ContentChangedEventHandler ContentChanged;

        /// <summary>Selects the whole content (the selection again follows the content as it changes).</summary>
        public void SelectAll()
        {
            _selection.SelectWhole();
        }

        internal RichTextDocument Document { get; }

        internal void RaiseSelectionChanged()
        {
            SelectionChanged?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
        }

        /// <summary>Content or formatting changed (kept for the selection's bounds).</summary>
        internal void OnDocumentChanged()
        {
            _selection.ClampToContent();
            ContentChanged?.Invoke(this, new ContentChangedEventArgs { OriginalSource = this });
        }
    }

    /// <summary>The content of a RichTextBox seen as a line of characters, with the edits the selection makes.</summary>
    internal sealed class RichTextDocument
    {
        const string NewLine = "\r\n";

        readonly RichTextBox _box;

        internal RichTextDocument(RichTextBox box)
        {
            _box = box;
        }

        /// <summary>A Run or LineBreak with its place: [Start, Start + Length).</summary>
        internal sealed class Leaf
        {
            internal Inline Inline;
            internal InlineCollection Collection;
            internal Paragraph Paragraph;
            internal int Start;
            internal int Length;
            internal int End => Start + Length;
            internal Run Run => Inline as Run;
        }

        List<Paragraph> Paragraphs => _box.Blocks.OfType<Paragraph>().ToList();

        /// <summary>Characters in the content: text, one per LineBreak, one per paragraph end except the last.</summary>
        internal int Length
        {
            get
            {
                List<Paragraph> paragraphs = Paragraphs;
                int length = 0;
                foreach (Paragraph paragraph in paragraphs)
                    length += InlinesLength(paragraph.Inlines);
                return length + Math.Max(0, paragraphs.Count - 1);
            }
        }

        static int InlinesLength(InlineCollection inlines)
        {
            int length = 0;
            foreach (Inline inline in inlines)
                length += InlineLength(inline);
            return length;
        }

        static int InlineLength(Inline inline)
        {
            if (inline is Run run)
                return run.Text.Length;
            if (inline is LineBreak)
                return 1;
            if (inline is Span span)
                return InlinesLength(span.Inlines);
            return 0;
        }

        /// <summary>Where each paragraph starts and ends.</summary>
        List<(Paragraph Paragraph, int Start, int End)> ParagraphRanges()
        {
            var ranges = new List<(Paragraph, int, int)>();
            int offset = 0;
            foreach (Paragraph paragraph in Paragraphs)
            {
                int length = InlinesLength(paragraph.Inlines);
                ranges.Add((paragraph, offset, offset + length));
                offset += length + 1;
            }
            return ranges;
        }

        internal List<Leaf> Leaves()
        {
            var leaves = new List<Leaf>();
            foreach (var range in ParagraphRanges())
            {
                int offset = range.Start;
                CollectLeaves(range.Paragraph, range.Paragraph.Inlines, ref offset, leaves);
            }
            return leaves;
        }

        static void CollectLeaves(Paragraph paragraph, InlineCollection inlines, ref int offset, List<Leaf> leaves)
        {
            foreach (Inline inline in inlines.ToList())
            {
                if (inline is Span span)
                {
                    CollectLeaves(paragraph, span.Inlines, ref offset, leaves);
                    continue;
                }
                int length = InlineLength(inline);
                leaves.Add(new Leaf { Inline = inline, Collection = inlines, Paragraph = paragraph, Start = offset, Length = length });
                offset += length;
            }
        }

        internal string GetText(int start, int end)
        {
            var text = new StringBuilder();
            var ranges = ParagraphRanges();
            List<Leaf> leaves = Leaves();
            for (int i = 0; i < ranges.Count; i++)
            {
                foreach (Leaf leaf in leaves)
                {
                    if (leaf.Paragraph != ranges[i].Paragraph)
                        continue;
                    int from = Math.Max(start, leaf.Start), to = Math.Min(end, leaf.End);
                    if (from >= to)
                        continue;
                    if (leaf.Run != null)
                        text.Append(leaf.Run.Text, from - leaf.Start, to - from);
                    else if (leaf.Inline is LineBreak)
                        text.Append(NewLine);
                }
                // A paragraph end inside the range is a new line.
                if (i < ranges.Count - 1 && ranges[i].End >= start && ranges[i].End < end)
                    text.Append(NewLine);
            }
            return text.ToString();
        }

        /// <summary>Splits the Run that holds offset strictly inside, so a Run ends there.</summary>
        internal void SplitAt(int offset)
        {
            foreach (Leaf leaf in Leaves())
            {
                Run run = leaf.Run;
                if (run == null || offset <= leaf.Start || offset >= leaf.End)
                    continue;
                int local = offset - leaf.Start;
                string text = run.Text;
                var second = new Run();
                run.CopyFormattingTo(second);
                second.Text = text.Substring(local);
                run.Text = text.Substring(0, local);
                leaf.Collection.Insert(leaf.Collection.IndexOf(run) + 1, second);
                return;
            }
        }

        /// <summary>The Runs wholly inside [start, end) after splitting at both ends.</summary>
        internal List<Run> RunsIn(int start, int end, bool split)
        {
            if (split)
            {
                SplitAt(start);
                SplitAt(end);
            }
            var runs = new List<Run>();
            foreach (Leaf leaf in Leaves())
            {
                if (leaf.Run == null)
                    continue;
                bool inside = split
                    ? leaf.Start >= start && leaf.End <= end && leaf.Length > 0
                    : leaf.Start < end && leaf.End > start;
                if (inside)
                    runs.Add(leaf.Run);
            }
            return runs;
        }

        /// <summary>The Run at a caret offset: the one ending there, else the one starting there.</summary>
        internal Run RunAt(int offset)
        {
            Run after = null;
            foreach (Leaf leaf in Leaves())
            {
                if (leaf.Run == null)
                    continue;
                if (leaf.Start < offset && leaf.End >= offset)
                    return leaf.Run;
                if (after == null && leaf.Start == offset)
                    after = leaf.Run;
            }
            return after;
        }

        /// <summary>The value a Run shows for a property: its own, else its spans' and paragraph's, else the box's.</summary>
        internal object EffectiveValue(TextElement element, DependencyProperty dp)
        {
            for (DependencyObject d = element; d != null; d = (d as TextElement)?.ParentNode)
            {
                if (d is TextElement textElement)
                {
                    object local = textElement.ReadLocalValue(dp);
                    if (local != DependencyProperty.UnsetValue)
                        return local;
                }
                else if (d is RichTextBox)
                {
                    break;
                }
            }
            return BoxValue(dp);
        }

        internal object BoxValue(DependencyProperty dp)
        {
            if (dp == TextElement.FontSizeProperty)
                return _box.FontSize;
            if (dp == TextElement.FontFamilyProperty)
                return _box.FontFamily;
            if (dp == TextElement.FontWeightProperty)
                return _box.FontWeight;
            if (dp == TextElement.FontStyleProperty)
                return _box.FontStyle;
            if (dp == TextElement.ForegroundProperty)
                return _box.Foreground;
            if (dp == Block.TextAlignmentProperty)
                return _box.TextAlignment;
            return dp == Inline.TextDecorationsProperty ? null : DependencyProperty.UnsetValue;
        }

        /// <summary>Removes the characters in [start, end), joining paragraphs whose end lies inside.</summary>
        internal void Delete(int start, int end)
        {
            if (end <= start)
                return;
            var ranges = ParagraphRanges();
            var joins = new List<int>();
            for (int i = 0; i < ranges.Count - 1; i++)
                if (ranges[i].End >= start && ranges[i].End < end)
                    joins.Add(i);
            SplitAt(start);
            SplitAt(end);
            foreach (Leaf leaf in Leaves())
                if (leaf.Start >= start && leaf.End <= end && leaf.Length > 0)
                    leaf.Collection.Remove(leaf.Inline);
            for (int j = joins.Count - 1; j >= 0; j--)
            {
                Paragraph first = ranges[joins[j]].Paragraph;
                Paragraph second = ranges[joins[j] + 1].Paragraph;
                foreach (Inline inline in second.Inlines.ToList())
                {
                    second.Inlines.Remove(inline);
                    first.Inlines.Add(inline);
                }
                _box.Blocks.Remove(second);
            }
        }

        /// <summary>Inserts text at offset; new lines start new paragraphs. Returns the offset after the text.</summary>
        internal int Insert(int offset, string text, IDictionary<DependencyProperty, object> pending)
        {
            if (string.IsNullOrEmpty(text))
                return offset;
            string[] lines = text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
            int position = offset;
            for (int i = 0; i < lines.Length; i++)
            {
                if (i > 0)
                {
                    SplitParagraph(position);
                    position++;
                }
                if (lines[i].Length > 0)
                {
                    InsertLine(position, lines[i], pending);
                    position += lines[i].Length;
                }
            }
            return position;
        }

        void InsertLine(int offset, string line, IDictionary<DependencyProperty, object> pending)
        {
            if (_box.Blocks.OfType<Paragraph>().FirstOrDefault() == null)
                _box.Blocks.Add(new Paragraph());

            if (pending == null || pending.Count == 0)
            {
                // Typing into an existing run keeps its formatting.
                Run run = RunAt(offset);
                if (run != null)
                {
                    Leaf leaf = Leaves().First(l => l.Inline == run);
                    int local = offset - leaf.Start;
                    run.Text = run.Text.Insert(local, line);
                    return;
                }
            }

            var newRun = new Run { Text = line };
            Run neighbour = RunAt(offset);
            if (neighbour != null)
                neighbour.CopyFormattingTo(newRun);
            if (pending != null)
                foreach (KeyValuePair<DependencyProperty, object> pair in pending)
                    newRun.SetValue(pair.Key, pair.Value);

            SplitAt(offset);
            // Place the run after the leaf that ends at offset, else before the one starting there,
            // else at the end of the paragraph holding offset.
            List<Leaf> leaves = Leaves();
            Leaf before = leaves.LastOrDefault(l => l.End == offset && l.Start < offset);
            if (before != null)
            {
                before.Collection.Insert(before.Collection.IndexOf(before.Inline) + 1, newRun);
                return;
            }
            Leaf at = leaves.FirstOrDefault(l => l.Start == offset);
            if (at != null)
            {
                at.Collection.Insert(at.Collection.IndexOf(at.Inline), newRun);
                return;
            }
            ParagraphAt(offset).Inlines.Add(newRun);
        }

        Paragraph ParagraphAt(int offset)
        {
            var ranges = ParagraphRanges();
            foreach (var range in ranges)
                if (offset >= range.Start && offset <= range.End)
                    return range.Paragraph;
            return ranges[ranges.Count - 1].Paragraph;
        }

        /// <summary>Ends the paragraph holding offset there; what follows moves to a new paragraph after it.</summary>
        void SplitParagraph(int offset)
        {
            if (_box.Blocks.OfType<Paragraph>().FirstOrDefault() == null)
                _box.Blocks.Add(new Paragraph());
            var range = ParagraphRanges().First(r => offset >= r.Start && offset <= r.End);
            Paragraph paragraph = range.Paragraph;
            var second = new Paragraph();
            paragraph.CopyFormattingTo(second);
            foreach (Inline inline in TakeAfter(paragraph.Inlines, offset - range.Start))
                second.Inlines.Add(inline);
            _box.Blocks.Insert(_box.Blocks.IndexOf(paragraph) + 1, second);
        }

        /// <summary>Removes and returns what follows local offset k in the inlines, splitting a Run or Span there.</summary>
        static List<Inline> TakeAfter(InlineCollection inlines, int k)
        {
            var result = new List<Inline>();
            int position = 0;
            foreach (Inline inline in inlines.ToList())
            {
                int length = InlineLength(inline);
                if (position >= k)
                {
                    inlines.Remove(inline);
                    result.Add(inline);
                }
                else if (position + length > k)
                {
                    int local = k - position;
                    if (inline is Run run)
                    {
                        var rest = new Run();
                        run.CopyFormattingTo(rest);
                        rest.Text = run.Text.Substring(local);
                        run.Text = run.Text.Substring(0, local);
                        result.Add(rest);
                    }
                    else if (inline is Span span)
                    {
                        Span rest = (Span)Activator.CreateInstance(span.GetType());
                        span.CopyFormattingTo(rest);
                        foreach (Inline child in TakeAfter(span.Inlines, local))
                            rest.Inlines.Add(child);
                        result.Add(rest);
                    }
                }
                position += length;
            }
            return result;
        }
    }
}

namespace System.Windows.Documents
{
    using System.Windows.Controls;

    public sealed class TextSelection
    {
        readonly RichTextBox _box;
        bool _whole = true;
        int _start;
        int _end;
        readonly Dictionary<DependencyProperty, object> _pending = new Dictionary<DependencyProperty, object>();

        internal TextSelection(RichTextBox box)
        {
            _box = box;
        }

        RichTextDocument Document => _box.Document;

        int StartOffset => _whole ? 0 : Math.Min(_start, Document.Length);

        int EndOffset => _whole ? Document.Length : Math.Min(_end, Document.Length);

        public TextPointer Start => new TextPointer(_box, StartOffset, LogicalDirection.Forward);

        public TextPointer End => new TextPointer(_box, EndOffset, LogicalDirection.Backward);

        public string Text
        {
            get => Document.GetText(StartOffset, EndOffset);
            set
            {
                int start = StartOffset;
                Document.Delete(start, EndOffset);
                int end = Document.Insert(start, value ?? string.Empty, _pending);
                _pending.Clear();
                if (!_whole)
                {
                    _start = end;
                    _end = end;
                }
                _box.RaiseSelectionChanged();
            }
        }

        public void Select(TextPointer anchorPosition, TextPointer movingPosition)
        {
            if (anchorPosition == null)
                throw new ArgumentNullException(nameof(anchorPosition));
            if (movingPosition == null)
                throw new ArgumentNullException(nameof(movingPosition));
            if (anchorPosition.Owner != _box || movingPosition.Owner != _box)
                throw new ArgumentException("The positions are not in this RichTextBox.");
            _whole = false;
            _start = Math.Min(anchorPosition.Offset, movingPosition.Offset);
            _end = Math.Max(anchorPosition.Offset, movingPosition.Offset);
            _pending.Clear();
            _box.RaiseSelectionChanged();
        }

        internal void SelectWhole()
        {
            _whole = true;
            _pending.Clear();
            _box.RaiseSelectionChanged();
        }

        internal void ClampToContent()
        {
            if (_whole)
                return;
            int length = Document.Length;
            _start = Math.Min(_start, length);
            _end = Math.Min(_end, length);
        }

        /// <summary>Sets a format on every Run in the selection; on an empty one, for the text typed next.</summary>
        public void ApplyPropertyValue(DependencyProperty formattingProperty, object value)
        {
            if (formattingProperty == null)
                throw new ArgumentNullException(nameof(formattingProperty));
            int start = StartOffset, end = EndOffset;
            List<Run> runs = start < end ? Document.RunsIn(start, end, true) : new List<Run>();
            if (runs.Count == 0)
            {
                // An empty box with the whole "selected": the runs to come take the format.
                _pending[formattingProperty] = value;
                return;
            }
            foreach (Run run in runs)
                run.SetValue(formattingProperty, value);
        }

        /// <summary>The format shared by every Run in the selection, or DependencyProperty.UnsetValue when they differ.</summary>
        public object GetPropertyValue(DependencyProperty formattingProperty)
        {
            if (formattingProperty == null)
                throw new ArgumentNullException(nameof(formattingProperty));
            object pending;
            if (_pending.TryGetValue(formattingProperty, out pending))
                return pending;
            int start = StartOffset, end = EndOffset;
            List<Run> runs = start < end ? Document.RunsIn(start, end, false) : new List<Run>();
            if (runs.Count == 0)
            {
                Run caretRun = Document.RunAt(start);
                return caretRun != null ? Document.EffectiveValue(caretRun, formattingProperty) : Document.BoxValue(formattingProperty);
            }
            object value = Document.EffectiveValue(runs[0], formattingProperty);
            for (int i = 1; i < runs.Count; i++)
                if (!Equals(Document.EffectiveValue(runs[i], formattingProperty), value))
                    return DependencyProperty.UnsetValue;
            return value;
        }
    }
}
