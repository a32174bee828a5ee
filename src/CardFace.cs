using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Xml.Linq;

namespace GradFlash
{
    /// <summary>
    /// One side of a card. Its content is kept as XAML in the card's Root element: text boxes
    /// (RichTextBox with Paragraphs and Runs), images (ImageAsset) and media (MediaPlayer), each
    /// with its size and its place on the canvas.
    /// </summary>
    public class CardFace
    {
        internal const string RichTextBoxElementName = "RichTextBox";
        internal const string ImageAssetElementName = "ImageAsset";
        internal const string MediaPlayerElementName = "MediaPlayer";

        const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        readonly XElement _root;
        readonly Card _card;
        Canvas _canvas;

        internal CardFace(XElement root, Card card)
        {
            _root = root;
            _card = card;
        }

        /// <summary>
        /// The live canvas the designer edits, made from the stored XAML the first time it is
        /// needed; Save writes it back.
        /// </summary>
        public Canvas Canvas
        {
            get
            {
                if (_canvas == null)
                    _canvas = BuildCanvas(_root, true);
                return _canvas;
            }
        }

        /// <summary>
        /// A new canvas showing the face as it is now (with the designer's unsaved changes), for
        /// play and print.
        /// </summary>
        public Canvas GetCanvas()
        {
            return BuildCanvas(_canvas != null ? WriteCanvas(_canvas) : _root, false);
        }

        /// <summary>
        /// A picture of the face for the card list.
        /// </summary>
        public ImageSource Thumbnail { get; set; }

        /// <summary>
        /// True when the face has changes that are not written into its Root.
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// Writes the live canvas into the face's Root; a face never opened in the designer is
        /// unchanged and keeps its XAML.
        /// </summary>
        public void Save()
        {
            if (_canvas != null)
            {
                var written = WriteCanvas(_canvas);
                _root.RemoveNodes();
                _root.Add(written.Nodes());
            }
            IsDirty = false;
        }

        #region Reading

        Canvas BuildCanvas(XElement root, bool live)
        {
            var canvas = new Canvas();
            foreach (var element in root.Elements())
            {
                var child = ReadElement(element, live);
                if (child != null)
                    canvas.Children.Add(child);
            }
            return canvas;
        }

        FrameworkElement ReadElement(XElement element, bool live)
        {
            switch (element.Name.LocalName)
            {
                case RichTextBoxElementName:
                    return ReadRichTextBox(element, live);

                case ImageAssetElementName:
                    string url = (string)element.Attribute("Url");
                    string name = (string)element.Attribute("Name");
                    // A linked image not stored yet keeps its encoded address in Name; it has no file.
                    if (url != null && !Storage.IsStoredFile(name))
                        name = null;
                    return ReadLayout(new ImageAsset(url, name), element);

                case MediaPlayerElementName:
                    string source = (string)element.Attribute("Source");
                    if (source == null)
                        return null;
                    Guid id;
                    var player = Guid.TryParse(source, out id)
                        ? new MediaPlayer(source)
                        : new MediaPlayer(new Uri(source, UriKind.RelativeOrAbsolute));
                    return ReadLayout(player, element);
            }
            return null;
        }

        RichTextBox ReadRichTextBox(XElement element, bool live)
        {
            // The store keeps the XAML without a namespace; the reader gets it in the presentation
            // namespace, as a XAML document's root needs.
            var xaml = new XElement(element);
            foreach (var e in xaml.DescendantsAndSelf())
                e.Name = XName.Get(e.Name.LocalName, PresentationNamespace);

            var rtb = (RichTextBox)XamlReader.Load(xaml.ToString(SaveOptions.DisableFormatting));
            if (live)
            {
                // Typing marks the face and its card for saving; the controller gives the text box
                // its context menu in the designer.
                rtb.ContentChanged += delegate
                {
                    IsDirty = true;
                    _card.IsDirty = true;
                };
                new RTBController(rtb);
            }
            return rtb;
        }

        static FrameworkElement ReadLayout(FrameworkElement child, XElement element)
        {
            double value;
            if (TryReadDouble(element, "Width", out value))
                child.Width = value;
            if (TryReadDouble(element, "Height", out value))
                child.Height = value;
            if (TryReadDouble(element, "Canvas.Left", out value))
                Canvas.SetLeft(child, value);
            if (TryReadDouble(element, "Canvas.Top", out value))
                Canvas.SetTop(child, value);
            return child;
        }

        static bool TryReadDouble(XElement element, string name, out double value)
        {
            value = 0;
            string text = (string)element.Attribute(name);
            return text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
        }

        #endregion

        #region Writing

        /// <summary>
        /// The canvas's children as a Root element.
        /// </summary>
        static XElement WriteCanvas(Canvas canvas)
        {
            var root = new XElement(Card.FaceElementName);
            foreach (var child in canvas.Children)
            {
                var element = WriteElement(child as FrameworkElement);
                if (element != null)
                    root.Add(element);
            }
            return root;
        }

        static XElement WriteElement(FrameworkElement child)
        {
            XElement element = null;

            var rtb = child as RichTextBox;
            if (rtb != null)
            {
                element = new XElement(RichTextBoxElementName);
                WriteLayout(element, rtb);
                element.SetAttributeValue("VerticalScrollBarVisibility", rtb.VerticalScrollBarVisibility.ToString());
                var background = rtb.Background as SolidColorBrush;
                if (background != null)
                    element.SetAttributeValue("Background", Settings.FormatColor(background.Color));
                element.SetAttributeValue("BorderThickness", FormatThickness(rtb.BorderThickness));
                WriteBlocks(element, rtb);
                return element;
            }

            var image = child as ImageAsset;
            if (image != null)
            {
                element = new XElement(ImageAssetElementName);
                element.SetAttributeValue("Url", image.Url);
                // A linked image that is not stored is named by its encoded address, where loading
                // it reads the address.
                string name = image.FileName;
                if (name == null && image.Url != null)
                    name = HttpUtility.HtmlEncode(image.Url);
                element.SetAttributeValue("Name", name);
                WriteLayout(element, image);
                return element;
            }

            var player = child as MediaPlayer;
            if (player != null)
            {
                var uri = player.Source as Uri;
                string source = uri != null ? uri.OriginalString : player.Source as string;
                if (source == null)
                    return null;
                element = new XElement(MediaPlayerElementName, new XAttribute("Source", source));
                WriteLayout(element, player);
                return element;
            }

            return null;
        }

        static void WriteLayout(XElement element, FrameworkElement child)
        {
            if (!double.IsNaN(child.Width))
                element.SetAttributeValue("Width", FormatDouble(child.Width));
            if (!double.IsNaN(child.Height))
                element.SetAttributeValue("Height", FormatDouble(child.Height));
            double left = Canvas.GetLeft(child);
            double top = Canvas.GetTop(child);
            if (!double.IsNaN(left) && left != 0)
                element.SetAttributeValue("Canvas.Left", FormatDouble(left));
            if (!double.IsNaN(top) && top != 0)
                element.SetAttributeValue("Canvas.Top", FormatDouble(top));
        }

        /// <summary>
        /// Adds the text box's paragraphs to the element: Paragraph, Run (its text in Text), Span,
        /// Bold, Italic, Underline and LineBreak, with the formatting set on each.
        /// </summary>
        internal static void WriteBlocks(XElement element, RichTextBox rtb)
        {
            foreach (var block in rtb.Blocks)
            {
                var paragraph = block as Paragraph;
                if (paragraph == null)
                    continue;
                var paragraphElement = new XElement("Paragraph");
                WriteFormatting(paragraphElement, paragraph);
                WriteInlines(paragraphElement, paragraph.Inlines);
                element.Add(paragraphElement);
            }
        }

        static void WriteInlines(XElement parent, InlineCollection inlines)
        {
            foreach (var inline in inlines)
            {
                var run = inline as Run;
                if (run != null)
                {
                    var runElement = new XElement("Run");
                    WriteFormatting(runElement, run);
                    runElement.SetAttributeValue("Text", run.Text ?? string.Empty);
                    parent.Add(runElement);
                    continue;
                }

                if (inline is LineBreak)
                {
                    parent.Add(new XElement("LineBreak"));
                    continue;
                }

                var span = inline as Span;
                if (span != null)
                {
                    string name = span is Bold ? "Bold" : span is Italic ? "Italic" : span is Underline ? "Underline" : "Span";
                    var spanElement = new XElement(name);
                    WriteFormatting(spanElement, span);
                    WriteInlines(spanElement, span.Inlines);
                    parent.Add(spanElement);
                }
            }
        }

        /// <summary>
        /// Writes the formatting set on the text element itself (not inherited).
        /// </summary>
        static void WriteFormatting(XElement element, TextElement textElement)
        {
            object value = textElement.ReadLocalValue(TextElement.FontWeightProperty);
            if (value is FontWeight)
                element.SetAttributeValue("FontWeight", StaticName(typeof(FontWeights), value));

            value = textElement.ReadLocalValue(TextElement.FontStyleProperty);
            if (value is FontStyle)
                element.SetAttributeValue("FontStyle", StaticName(typeof(FontStyles), value));

            // Only inlines carry text decorations.
            if (textElement is Inline)
            {
                value = textElement.ReadLocalValue(Inline.TextDecorationsProperty);
                if (value is TextDecorationCollection)
                    element.SetAttributeValue("TextDecorations", StaticName(typeof(TextDecorations), value));
            }

            var fontFamily = textElement.ReadLocalValue(TextElement.FontFamilyProperty) as FontFamily;
            if (fontFamily != null)
                element.SetAttributeValue("FontFamily", fontFamily.Source);

            value = textElement.ReadLocalValue(TextElement.FontSizeProperty);
            if (value is double)
                element.SetAttributeValue("FontSize", FormatDouble((double)value));

            var foreground = textElement.ReadLocalValue(TextElement.ForegroundProperty) as SolidColorBrush;
            if (foreground != null)
                element.SetAttributeValue("Foreground", Settings.FormatColor(foreground.Color));
        }

        /// <summary>
        /// The name of the static property of holder (FontWeights.Bold, ...) that holds the value.
        /// </summary>
        static string StaticName(Type holder, object value)
        {
            foreach (var property in holder.GetProperties(BindingFlags.Public | BindingFlags.Static))
            {
                if (Equals(property.GetValue(null, null), value))
                    return property.Name;
            }
            return null;
        }

        static string FormatThickness(Thickness thickness)
        {
            if (thickness.Left == thickness.Top && thickness.Left == thickness.Right && thickness.Left == thickness.Bottom)
                return FormatDouble(thickness.Left);
            return string.Join(",", new[] { thickness.Left, thickness.Top, thickness.Right, thickness.Bottom }.Select(FormatDouble));
        }

        static string FormatDouble(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
