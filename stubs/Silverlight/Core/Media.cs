// Stand-in for Silverlight 4's System.Windows.Media values: Color, Colors, Brush, SolidColorBrush,
// LinearGradientBrush, GradientStop(Collection), FontFamily, Stretch, GeneralTransform, Transform,
// TranslateTransform, ScaleTransform, Projection, PlaneProjection, Geometry, RectangleGeometry,
// GeometryGroup (GeometryCollection, FillRule), PathGeometry, ImageSource; System.Windows.Media.Effects'
// Effect and DropShadowEffect; and System.Windows.Media.Imaging's BitmapSource and BitmapImage.
// They hold values; nothing is drawn.
using System;
using System.Globalization;
using System.IO;
using System.Windows.Markup;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }

        public static bool operator ==(Color a, Color b) => a.A == b.A && a.R == b.R && a.G == b.G && a.B == b.B;
        public static bool operator !=(Color a, Color b) => !(a == b);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => (A << 24) | (R << 16) | (G << 8) | B;
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}{3:X2}", A, R, G, B);
    }

    /// <summary>Silverlight's Colors: the fifteen named colours it offers in code.</summary>
    public sealed class Colors
    {
        Colors()
        {
        }

        public static Color Black => Color.FromArgb(255, 0, 0, 0);
        public static Color Blue => Color.FromArgb(255, 0, 0, 255);
        public static Color Brown => Color.FromArgb(255, 165, 42, 42);
        public static Color Cyan => Color.FromArgb(255, 0, 255, 255);
        public static Color DarkGray => Color.FromArgb(255, 169, 169, 169);
        public static Color Gray => Color.FromArgb(255, 128, 128, 128);
        public static Color Green => Color.FromArgb(255, 0, 128, 0);
        public static Color LightGray => Color.FromArgb(255, 211, 211, 211);
        public static Color Magenta => Color.FromArgb(255, 255, 0, 255);
        public static Color Orange => Color.FromArgb(255, 255, 165, 0);
        public static Color Purple => Color.FromArgb(255, 128, 0, 128);
        public static Color Red => Color.FromArgb(255, 255, 0, 0);
        public static Color Transparent => Color.FromArgb(0, 255, 255, 255);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
        public static Color Yellow => Color.FromArgb(255, 255, 255, 0);
    }

    public abstract class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(SolidColorBrush), null);

        public SolidColorBrush()
        {
        }

        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }

    public sealed class GradientStop : DependencyObject
    {
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(GradientStop), null);
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.Register("Offset", typeof(double), typeof(GradientStop), null);

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }

        public double Offset
        {
            get => (double)GetValue(OffsetProperty);
            set => SetValue(OffsetProperty, value);
        }
    }

    public sealed class GradientStopCollection : PresentationFrameworkCollection<GradientStop>
    {
    }

    [ContentProperty("GradientStops")]
    public abstract class GradientBrush : Brush
    {
        public static readonly DependencyProperty GradientStopsProperty =
            DependencyProperty.Register("GradientStops", typeof(GradientStopCollection), typeof(GradientBrush), null);

        protected GradientBrush()
        {
            GradientStops = new GradientStopCollection();
        }

        public GradientStopCollection GradientStops
        {
            get => (GradientStopCollection)GetValue(GradientStopsProperty);
            set => SetValue(GradientStopsProperty, value);
        }
    }

    public sealed class LinearGradientBrush : GradientBrush
    {
        public static readonly DependencyProperty StartPointProperty =
            DependencyProperty.Register("StartPoint", typeof(Point), typeof(LinearGradientBrush), new PropertyMetadata(new Point(0, 0)));
        public static readonly DependencyProperty EndPointProperty =
            DependencyProperty.Register("EndPoint", typeof(Point), typeof(LinearGradientBrush), new PropertyMetadata(new Point(1, 1)));

        public Point StartPoint
        {
            get => (Point)GetValue(StartPointProperty);
            set => SetValue(StartPointProperty, value);
        }

        public Point EndPoint
        {
            get => (Point)GetValue(EndPointProperty);
            set => SetValue(EndPointProperty, value);
        }
    }

    public class FontFamily
    {
        public FontFamily(string familyName)
        {
            Source = familyName;
        }

        public string Source { get; }

        public override bool Equals(object o) => o is FontFamily f && f.Source == Source;
        public override int GetHashCode() => Source == null ? 0 : Source.GetHashCode();
        public override string ToString() => Source;
    }

    public enum Stretch
    {
        None = 0,
        Fill = 1,
        Uniform = 2,
        UniformToFill = 3,
    }

    public abstract class GeneralTransform : DependencyObject
    {
        public abstract Point Transform(Point point);
    }

    public abstract class Transform : GeneralTransform
    {
    }

    public sealed class TranslateTransform : Transform
    {
        public static readonly DependencyProperty XProperty =
            DependencyProperty.Register("X", typeof(double), typeof(TranslateTransform), null);
        public static readonly DependencyProperty YProperty =
            DependencyProperty.Register("Y", typeof(double), typeof(TranslateTransform), null);

        public double X
        {
            get => (double)GetValue(XProperty);
            set => SetValue(XProperty, value);
        }

        public double Y
        {
            get => (double)GetValue(YProperty);
            set => SetValue(YProperty, value);
        }

        public override Point Transform(Point point) => new Point(point.X + X, point.Y + Y);
    }

    /// <summary>Named in XAML only (PlayControl's card border); nothing sets its scale, so it maps points to themselves.</summary>
    public sealed class ScaleTransform : Transform
    {
        public override Point Transform(Point point) => point;
    }

    public abstract class Projection : DependencyObject
    {
    }

    public sealed class PlaneProjection : Projection
    {
        public static readonly DependencyProperty RotationYProperty =
            DependencyProperty.Register("RotationY", typeof(double), typeof(PlaneProjection), null);

        public double RotationY
        {
            get => (double)GetValue(RotationYProperty);
            set => SetValue(RotationYProperty, value);
        }
    }

    public abstract class Geometry : DependencyObject
    {
    }

    public sealed class RectangleGeometry : Geometry
    {
        public static readonly DependencyProperty RectProperty =
            DependencyProperty.Register("Rect", typeof(Rect), typeof(RectangleGeometry), null);

        public Rect Rect
        {
            get => (Rect)GetValue(RectProperty);
            set => SetValue(RectProperty, value);
        }
    }

    public enum FillRule
    {
        EvenOdd = 0,
        Nonzero = 1,
    }

    public sealed class GeometryCollection : PresentationFrameworkCollection<Geometry>
    {
    }

    [ContentProperty("Children")]
    public sealed class GeometryGroup : Geometry
    {
        public static readonly DependencyProperty FillRuleProperty =
            DependencyProperty.Register("FillRule", typeof(FillRule), typeof(GeometryGroup), new PropertyMetadata(FillRule.EvenOdd));
        public static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.Register("Children", typeof(GeometryCollection), typeof(GeometryGroup), null);

        public GeometryGroup()
        {
            Children = new GeometryCollection();
        }

        public FillRule FillRule
        {
            get => (FillRule)GetValue(FillRuleProperty);
            set => SetValue(FillRuleProperty, value);
        }

        public GeometryCollection Children
        {
            get => (GeometryCollection)GetValue(ChildrenProperty);
            set => SetValue(ChildrenProperty, value);
        }
    }

    /// <summary>Path markup ("M 0,10 L 10,0 Z") is kept as written; no figures are built.</summary>
    public sealed class PathGeometry : Geometry
    {
        internal string Data { get; set; }

        public override string ToString() => Data ?? string.Empty;
    }

    public abstract class ImageSource : DependencyObject
    {
    }
}

namespace System.Windows.Media.Effects
{
    public abstract class Effect : DependencyObject
    {
    }

    public sealed class DropShadowEffect : Effect
    {
        public static readonly DependencyProperty BlurRadiusProperty =
            DependencyProperty.Register("BlurRadius", typeof(double), typeof(DropShadowEffect), new PropertyMetadata(5.0));
        public static readonly DependencyProperty ColorProperty =
            DependencyProperty.Register("Color", typeof(Color), typeof(DropShadowEffect), new PropertyMetadata(Colors.Black));

        public double BlurRadius
        {
            get => (double)GetValue(BlurRadiusProperty);
            set => SetValue(BlurRadiusProperty, value);
        }

        public Color Color
        {
            get => (Color)GetValue(ColorProperty);
            set => SetValue(ColorProperty, value);
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        /// <summary>The bytes read by the last SetSource (nothing is decoded).</summary>
        internal byte[] SourceBytes { get; private set; }

        public void SetSource(Stream streamSource)
        {
            if (streamSource == null)
                throw new ArgumentNullException(nameof(streamSource));
            using (var copy = new MemoryStream())
            {
                streamSource.CopyTo(copy);
                SourceBytes = copy.ToArray();
            }
        }
    }

    public sealed class BitmapImage : BitmapSource
    {
        public static readonly DependencyProperty UriSourceProperty =
            DependencyProperty.Register("UriSource", typeof(Uri), typeof(BitmapImage), null);

        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource
        {
            get => (Uri)GetValue(UriSourceProperty);
            set => SetValue(UriSourceProperty, value);
        }
    }
}
