// Stand-in for Silverlight 4's value types and enums in System.Windows: Point, Size, Rect, Thickness,
// CornerRadius, GridLength, GridUnitType, Duration, Visibility, HorizontalAlignment,
// VerticalAlignment, FontWeight(s), FontStyle(s), PropertyPath. Plain values; no layout uses them.
namespace System.Windows;

public record struct Point(double X, double Y);

/// <summary>
/// Negative sizes are accepted here, whereas Silverlight's Size throws on a negative width or
/// height.
/// </summary>
public record struct Size(double Width, double Height);

public record struct Rect(double X, double Y, double Width, double Height)
{
    public Rect(Point location, Size size) : this(location.X, location.Y, size.Width, size.Height) { }
}

public record struct Thickness(double Left, double Top, double Right, double Bottom)
{
    public Thickness(double uniformLength) : this(uniformLength, uniformLength, uniformLength, uniformLength) { }
}

public record struct CornerRadius(double TopLeft, double TopRight, double BottomRight, double BottomLeft)
{
    public CornerRadius(double uniformRadius) : this(uniformRadius, uniformRadius, uniformRadius, uniformRadius) { }
}

public enum GridUnitType { Auto, Pixel, Star }

public record struct GridLength(double Value, GridUnitType GridUnitType)
{
    public GridLength(double pixels) : this(pixels, GridUnitType.Pixel) { }

    public static GridLength Auto => new GridLength(1.0, GridUnitType.Auto);
}

public readonly record struct Duration(TimeSpan TimeSpan);

public enum Visibility { Visible, Collapsed }

public enum HorizontalAlignment { Left, Center, Right, Stretch }

public enum VerticalAlignment { Top, Center, Bottom, Stretch }

public readonly record struct FontWeight
{
    internal string Name { get; init; }
}

/// <summary>
/// Only Normal and Bold are defined here; Silverlight's FontWeights names more weights.
/// </summary>
public static class FontWeights
{
    public static FontWeight Normal => new FontWeight { Name = "Normal" };
    public static FontWeight Bold => new FontWeight { Name = "Bold" };
}

public readonly record struct FontStyle
{
    internal string Name { get; init; }
}

public static class FontStyles
{
    public static FontStyle Normal => new FontStyle { Name = "Normal" };
    public static FontStyle Italic => new FontStyle { Name = "Italic" };
}

public sealed class PropertyPath
{
    /// <summary>
    /// The path parameters are dropped, and the path is kept as written, without parsing dotted or
    /// indexed steps.
    /// </summary>
    public PropertyPath(string path, params object[] pathParameters) => Path = path;

    // One property name.
    public string Path { get; }
}
