/*
 * Turns one card face between its stored XAML and Silverlight controls. The designer's live canvas
 * is built once from the Root element, gets RTBControllers and names this face in its Tag.
 * GetCanvas builds a fresh canvas each time, from the live canvas's current state when one exists,
 * otherwise from the stored element. ReadElement and WriteElement convert text boxes, images and
 * media players along with their size and position; unknown elements are dropped. Save writes back
 * into Root only when the live canvas was built.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;
using static System.Globalization.CultureInfo;

namespace GradFlash
{
    /// <summary>One side of a card, kept as XAML in the card's Root element: RichTextBox, ImageAsset
    /// and MediaPlayer elements with their size and place on the canvas.</summary>
    public class CardFace
    {
        /// <summary>
        /// The card's own element. Save replaces its children, never the element itself.
        /// </summary>
        readonly XElement _root;
        readonly Card _card;
        Canvas _canvas;

        internal CardFace(XElement root, Card card)
        {
            _root = root;
            _card = card;
        }

        /// <summary>The live canvas the designer edits; Save writes it back.</summary>
        public Canvas Canvas => _canvas ?? (_canvas = BuildCanvas(_root, true));

        /// <summary>A new canvas of the face as it is now, for play and print.</summary>
        public Canvas GetCanvas() => BuildCanvas(_canvas != null ? WriteCanvas(_canvas) : _root, false);

        public ImageSource Thumbnail { get; set; }

        public bool IsDirty { get; set; }

        /// <summary>Marks the face and its card to be saved.</summary>
        internal void MarkEdited()
        {
            IsDirty = true;
            // Only the card's Save writes the face, so the card is marked too.
            _card.IsDirty = true;
        }

        public void Save()
        {
            // A face never opened in the designer keeps its stored children untouched.
            if (_canvas != null)
                _root.ReplaceNodes(WriteCanvas(_canvas).Nodes());
            IsDirty = false;
        }

        Canvas BuildCanvas(XElement root, bool live)
        {
            // The live canvas names its face, so a text box's edits mark the face it stands on.
            var canvas = new Canvas { Tag = live ? this : null };
            // Elements that read as null, such as unknown names or players without a Source, are
            // skipped.
            foreach (var child in root.Elements().Select(element => ReadElement(element, live)).Where(child => child != null))
                canvas.Children.Add(child);
            return canvas;
        }

        FrameworkElement ReadElement(XElement element, bool live)
        {
            FrameworkElement child = null;
            switch (element.Name.LocalName)
            {
                case "RichTextBox":
                    // The reader needs the presentation namespace, which the store leaves out.
                    var xaml = new XElement(element);
                    foreach (var e in xaml.DescendantsAndSelf())
                        e.Name = XName.Get(e.Name.LocalName, "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                    // The copy keeps the namespace change out of the stored element.
                    // DisableFormatting keeps indentation out of the text the reader sees.
                    var rtb = (RichTextBox)XamlReader.Load(xaml.ToString(SaveOptions.DisableFormatting));
                    if (live)
                        new RTBController(rtb);
                    // Returns before the layout loop, because the reader already applied the
                    // element's attributes.
                    return rtb;
                case "ImageAsset":
                    string url = (string)element.Attribute("Url"), name = (string)element.Attribute("Name");
                    // A linked image not stored yet keeps its encoded address in Name; it has no file.
                    child = new ImageAsset(url, url != null && !Storage.IsStoredFile(name) ? null : name);
                    break;
                case "MediaPlayer":
                    string source = (string)element.Attribute("Source");
                    if (source == null)
                        return null;
                    // A Source that parses as a Guid goes to the string constructor; any other
                    // Source becomes a relative or absolute Uri.
                    child = Guid.TryParse(source, out _) ? new MediaPlayer(source) : new MediaPlayer(new Uri(source, UriKind.RelativeOrAbsolute));
                    break;
                default:
                    return null;
            }
            foreach (var attribute in element.Attributes())
            {
                double value;
                // Attributes that are not numbers, such as Url or Source, are skipped; Width="200"
                // sets a width of 200.
                if (!double.TryParse(attribute.Value, System.Globalization.NumberStyles.Float, InvariantCulture, out value))
                    continue;
                switch (attribute.Name.LocalName)
                {
                    case "Width": child.Width = value; break;
                    case "Height": child.Height = value; break;
                    case "Canvas.Left": Canvas.SetLeft(child, value); break;
                    case "Canvas.Top": Canvas.SetTop(child, value); break;
                }
            }
            return child;
        }

        /// <summary>
        /// XElement ignores null content, so children that write null disappear from the saved
        /// face.
        /// </summary>
        static XElement WriteCanvas(Canvas canvas) => new XElement("Root", canvas.Children.Select(child => WriteElement(child as FrameworkElement)));

        static XElement WriteElement(FrameworkElement child)
        {
            XElement element;
            if (child is RichTextBox rtb)
            {
                element = new XElement("RichTextBox");
                WriteLayout(element, rtb);
                element.SetAttributeValue("VerticalScrollBarVisibility", rtb.VerticalScrollBarVisibility.ToString());
                if (rtb.Background is SolidColorBrush background)
                    element.SetAttributeValue("Background", Settings.FormatColor(background.Color));
                var t = rtb.BorderThickness;
                // Four equal sides are written as one number, for example "0". Otherwise the order
                // is left, top, right, bottom, as in "1,2,1,2".
                element.SetAttributeValue("BorderThickness", t.Left == t.Top && t.Left == t.Right && t.Left == t.Bottom
                    ? Format(t.Left) : string.Join(",", new[] { t.Left, t.Top, t.Right, t.Bottom }.Select(Format)));
                WriteBlocks(element, rtb);
                return element;
            }
            if (child is ImageAsset image)
            {
                // A linked image that is not stored is named by its encoded address.
                element = new XElement("ImageAsset");
                element.SetAttributeValue("Url", image.Url);
                // A stored file name wins. Otherwise the encoded Url is used, which ReadElement
                // recognises as not a stored file.
                element.SetAttributeValue("Name", image.FileName ?? (image.Url == null ? null : HttpUtility.HtmlEncode(image.Url)));
            }
            else
            {
                var player = child as MediaPlayer;
                // A player's source is either a Uri, saved by its original string, or a string id.
                string source = player == null ? null : (player.Source as Uri)?.OriginalString ?? player.Source as string;
                if (source == null)
                    return null;
                element = new XElement("MediaPlayer", new XAttribute("Source", source));
            }
            WriteLayout(element, child);
            return element;
        }

        static void WriteLayout(XElement element, FrameworkElement child)
        {
            double left = Canvas.GetLeft(child), top = Canvas.GetTop(child);
            if (!double.IsNaN(child.Width))
                element.SetAttributeValue("Width", Format(child.Width));
            if (!double.IsNaN(child.Height))
                element.SetAttributeValue("Height", Format(child.Height));
            // A position that is unset or 0 is not written, and the element reads back with no
            // position attribute.
            if (!double.IsNaN(left) && left != 0)
                element.SetAttributeValue("Canvas.Left", Format(left));
            if (!double.IsNaN(top) && top != 0)
                element.SetAttributeValue("Canvas.Top", Format(top));
        }

        /// <summary>
        /// Only Paragraph blocks are written; any other block type is dropped.
        /// </summary>
        internal static void WriteBlocks(XElement element, RichTextBox rtb) =>
            element.Add(rtb.Blocks.OfType<Paragraph>().Select(paragraph => Write("Paragraph", paragraph, paragraph.Inlines)));

        static XElement Write(string name, TextElement text, InlineCollection inlines)
        {
            var element = new XElement(name);
            // ReadLocalValue returns only locally set values. An unset value matches no static
            // property, so StaticName gives null and the attribute is left out.
            element.SetAttributeValue("FontWeight", StaticName(typeof(FontWeights), text.ReadLocalValue(TextElement.FontWeightProperty)));
            element.SetAttributeValue("FontStyle", StaticName(typeof(FontStyles), text.ReadLocalValue(TextElement.FontStyleProperty)));
            if (text is Inline)
                element.SetAttributeValue("TextDecorations", StaticName(typeof(TextDecorations), text.ReadLocalValue(Inline.TextDecorationsProperty)));
            element.SetAttributeValue("FontFamily", (text.ReadLocalValue(TextElement.FontFamilyProperty) as FontFamily)?.Source);
            if (text.ReadLocalValue(TextElement.FontSizeProperty) is double size)
                element.SetAttributeValue("FontSize", Format(size));
            if (text.ReadLocalValue(TextElement.ForegroundProperty) is SolidColorBrush foreground)
                element.SetAttributeValue("Foreground", Settings.FormatColor(foreground.Color));
            if (text is Run run)
                element.SetAttributeValue("Text", run.Text ?? string.Empty);
            foreach (var inline in inlines ?? Enumerable.Empty<Inline>())
            {
                var span = inline as Span;
                if (inline is Run || span != null)
                    element.Add(Write(span is Bold ? "Bold" : span is Italic ? "Italic" : span is Underline ? "Underline" : span != null ? "Span" : "Run", inline, span?.Inlines));
                else if (inline is LineBreak)
                    element.Add(new XElement("LineBreak"));
            }
            return element;
        }

        /// <summary>The name of the static property of holder (FontWeights.Bold, ...) that holds the value.</summary>
        static string StaticName(Type holder, object value) =>
            holder.GetProperties(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(property => Equals(property.GetValue(null, null), value))?.Name;

        /// <summary>
        /// The round-trip format in invariant culture, so 12.5 is written "12.5" in any locale and
        /// parses back to the same double.
        /// </summary>
        static string Format(double value) => value.ToString("R", InvariantCulture);
    }
}
