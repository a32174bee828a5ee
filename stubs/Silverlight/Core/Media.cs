// Stand-in for Silverlight 4's System.Windows.Media: Color, Colors, Brush, SolidColorBrush,
// LinearGradientBrush, GradientStop(Collection), FontFamily, Stretch, transforms, PlaneProjection,
// geometries, ImageSource, VisualTreeHelper. They hold values; nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace System.Windows.Media;

public record struct Color
{
    public byte A { get; set; }
    public byte R { get; set; }
    public byte G { get; set; }
    public byte B { get; set; }

    public static Color FromArgb(byte a, byte r, byte g, byte b) => new Color { A = a, R = r, G = g, B = b };

    public override string ToString() => $"#{A:X2}{R:X2}{G:X2}{B:X2}";
}

// The fifteen named colours Silverlight offers in code (the code lists them all by reflection).
public sealed class Colors
{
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

/// <summary>
/// Color is a plain property here, with no ColorProperty as in Silverlight, so setting it raises no
/// change notification through the property system.
/// </summary>
public sealed class SolidColorBrush : Brush
{

    public SolidColorBrush() { }

    public SolidColorBrush(Color color) => Color = color;

    public Color Color { get; set; }
}

public sealed class GradientStop : DependencyObject
{

    public Color Color { get; set; }
    public double Offset { get; set; }
}

public sealed class GradientStopCollection : PresentationFrameworkCollection<GradientStop>
{
}

[ContentProperty("GradientStops")]
public sealed class LinearGradientBrush : Brush
{

    public GradientStopCollection GradientStops { get; } = new();
    public Point StartPoint { get; set; }
    public Point EndPoint { get; set; }
}

public class FontFamily
{
    public FontFamily(string familyName) => Source = familyName;

    public string Source { get; }

    public override bool Equals(object o) => o is FontFamily f && f.Source == Source;
    public override int GetHashCode() => Source?.GetHashCode() ?? 0;
}

/// <summary>
/// Only Uniform is defined here; Silverlight also has None, Fill and UniformToFill.
/// </summary>
public enum Stretch { Uniform = 2 }

public abstract class GeneralTransform : DependencyObject
{
    /// <summary>
    /// Any transform that does not override this leaves the point unchanged, so a ScaleTransform
    /// here never scales, unlike Silverlight's.
    /// </summary>
    public virtual Point Transform(Point point) => point;
}

public abstract class Transform : GeneralTransform
{
}

public sealed class TranslateTransform : Transform
{

    public double X { get; set; }
    public double Y { get; set; }

    public override Point Transform(Point point) => new Point(point.X + X, point.Y + Y);
}

// Named in XAML only; nothing sets its scale.
public sealed class ScaleTransform : Transform
{
}

public abstract class Projection : DependencyObject
{
}

public sealed class PlaneProjection : Projection
{

    public double RotationY { get; set; }
}

public abstract class Geometry : DependencyObject
{
}

public sealed class RectangleGeometry : Geometry
{

    public Rect Rect { get; set; }
}

/// <summary>
/// Only EvenOdd is defined here; Silverlight's FillRule also has Nonzero.
/// </summary>
public enum FillRule { EvenOdd }

public sealed class GeometryCollection : PresentationFrameworkCollection<Geometry>
{
}

[ContentProperty("Children")]
public sealed class GeometryGroup : Geometry
{

    public FillRule FillRule { get; set; }
    public GeometryCollection Children { get; } = new();
}

// What XAML path markup ("M 0,10 L 10,0 Z") makes; the markup is not kept.
public sealed class PathGeometry : Geometry
{
}

public abstract class ImageSource : DependencyObject
{
}

public static class VisualTreeHelper
{
    public static DependencyObject GetParent(DependencyObject reference) => (reference as UIElement)?.ParentNode;

    public static int GetChildrenCount(DependencyObject reference) => (reference as UIElement)?.GetVisualChildren().Count() ?? 0;

    public static DependencyObject GetChild(DependencyObject reference, int childIndex) => ((UIElement)reference).GetVisualChildren().ElementAt(childIndex);

    public static IEnumerable<Popup> GetOpenPopups()
    {
        lock (Popup.OpenPopups)
            return Popup.OpenPopups.ToList();
    }
}
