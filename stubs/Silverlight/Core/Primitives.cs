// Stand-in for Silverlight 4's value types and layout enums in System.Windows and
// System.Windows.Controls: Point, Size, Rect, Thickness, CornerRadius, GridLength, GridUnitType,
// Duration, Visibility, HorizontalAlignment, VerticalAlignment, Orientation, FontWeight(s),
// FontStyle(s). Plain values; no layout is done with them.
using System;
using System.Globalization;

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }
        public double Y { get; set; }

        public static bool operator ==(Point a, Point b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point a, Point b) => !(a == b);
        public override bool Equals(object o) => o is Point p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Width and Height must be non-negative.");
            Width = width;
            Height = height;
        }

        public double Width { get; set; }
        public double Height { get; set; }

        public static bool operator ==(Size a, Size b) => a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(Size a, Size b) => !(a == b);
        public override bool Equals(object o) => o is Size s && s == this;
        public override int GetHashCode() => Width.GetHashCode() ^ Height.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", Width, Height);
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            if (width < 0 || height < 0)
                throw new ArgumentException("Width and Height must be non-negative.");
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Rect(Point location, Size size)
            : this(location.X, location.Y, size.Width, size.Height)
        {
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public static bool operator ==(Rect a, Rect b) => a.X == b.X && a.Y == b.Y && a.Width == b.Width && a.Height == b.Height;
        public static bool operator !=(Rect a, Rect b) => !(a == b);
        public override bool Equals(object o) => o is Rect r && r == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Width.GetHashCode() ^ Height.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", X, Y, Width, Height);
    }

    public struct Thickness
    {
        public Thickness(double uniformLength)
        {
            Left = Top = Right = Bottom = uniformLength;
        }

        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }

        public static bool operator ==(Thickness a, Thickness b) => a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
        public static bool operator !=(Thickness a, Thickness b) => !(a == b);
        public override bool Equals(object o) => o is Thickness t && t == this;
        public override int GetHashCode() => Left.GetHashCode() ^ Top.GetHashCode() ^ Right.GetHashCode() ^ Bottom.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", Left, Top, Right, Bottom);
    }

    public struct CornerRadius
    {
        public CornerRadius(double uniformRadius)
        {
            TopLeft = TopRight = BottomRight = BottomLeft = uniformRadius;
        }

        public CornerRadius(double topLeft, double topRight, double bottomRight, double bottomLeft)
        {
            TopLeft = topLeft;
            TopRight = topRight;
            BottomRight = bottomRight;
            BottomLeft = bottomLeft;
        }

        public double TopLeft { get; set; }
        public double TopRight { get; set; }
        public double BottomRight { get; set; }
        public double BottomLeft { get; set; }

        public static bool operator ==(CornerRadius a, CornerRadius b) => a.TopLeft == b.TopLeft && a.TopRight == b.TopRight && a.BottomRight == b.BottomRight && a.BottomLeft == b.BottomLeft;
        public static bool operator !=(CornerRadius a, CornerRadius b) => !(a == b);
        public override bool Equals(object o) => o is CornerRadius c && c == this;
        public override int GetHashCode() => TopLeft.GetHashCode() ^ BottomRight.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", TopLeft, TopRight, BottomRight, BottomLeft);
    }

    public enum GridUnitType
    {
        Auto = 0,
        Pixel = 1,
        Star = 2,
    }

    public struct GridLength
    {
        readonly double _value;
        readonly GridUnitType _unitType;

        public GridLength(double pixels)
            : this(pixels, GridUnitType.Pixel)
        {
        }

        public GridLength(double value, GridUnitType type)
        {
            _value = type == GridUnitType.Auto ? 1.0 : value;
            _unitType = type;
        }

        public static GridLength Auto => new GridLength(1.0, GridUnitType.Auto);
        public double Value => _value;
        public GridUnitType GridUnitType => _unitType;

        public static bool operator ==(GridLength a, GridLength b) => a._unitType == b._unitType && a._value == b._value;
        public static bool operator !=(GridLength a, GridLength b) => !(a == b);
        public override bool Equals(object o) => o is GridLength g && g == this;
        public override int GetHashCode() => _value.GetHashCode() ^ (int)_unitType;

        public override string ToString()
        {
            if (_unitType == GridUnitType.Auto)
                return "Auto";
            if (_unitType == GridUnitType.Star)
                return _value == 1.0 ? "*" : _value.ToString(CultureInfo.InvariantCulture) + "*";
            return _value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public struct Duration
    {
        readonly TimeSpan? _timeSpan;

        public Duration(TimeSpan timeSpan)
        {
            _timeSpan = timeSpan;
        }

        public static Duration Automatic => new Duration();
        public bool HasTimeSpan => _timeSpan.HasValue;
        public TimeSpan TimeSpan => HasTimeSpan ? _timeSpan.Value : throw new InvalidOperationException();

        public static implicit operator Duration(TimeSpan timeSpan) => new Duration(timeSpan);
        public static bool operator ==(Duration a, Duration b) => a._timeSpan == b._timeSpan;
        public static bool operator !=(Duration a, Duration b) => !(a == b);
        public override bool Equals(object o) => o is Duration d && d == this;
        public override int GetHashCode() => _timeSpan.GetHashCode();
        public override string ToString() => HasTimeSpan ? _timeSpan.ToString() : "Automatic";
    }

    public enum Visibility
    {
        Visible = 0,
        Collapsed = 1,
    }

    public enum HorizontalAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2,
        Stretch = 3,
    }

    public enum VerticalAlignment
    {
        Top = 0,
        Center = 1,
        Bottom = 2,
        Stretch = 3,
    }

    public struct FontWeight
    {
        internal FontWeight(int weight, string name)
        {
            Weight = weight;
            Name = name;
        }

        internal int Weight { get; }
        internal string Name { get; }

        public static bool operator ==(FontWeight a, FontWeight b) => a.Weight == b.Weight;
        public static bool operator !=(FontWeight a, FontWeight b) => a.Weight != b.Weight;
        public override bool Equals(object o) => o is FontWeight w && w == this;
        public override int GetHashCode() => Weight;
        public override string ToString() => Name ?? Weight.ToString(CultureInfo.InvariantCulture);
    }

    public static class FontWeights
    {
        public static FontWeight Normal => new FontWeight(400, "Normal");
        public static FontWeight Bold => new FontWeight(700, "Bold");
    }

    public struct FontStyle
    {
        internal FontStyle(int style, string name)
        {
            Style = style;
            Name = name;
        }

        internal int Style { get; }
        internal string Name { get; }

        public static bool operator ==(FontStyle a, FontStyle b) => a.Style == b.Style;
        public static bool operator !=(FontStyle a, FontStyle b) => a.Style != b.Style;
        public override bool Equals(object o) => o is FontStyle s && s == this;
        public override int GetHashCode() => Style;
        public override string ToString() => Name;
    }

    public static class FontStyles
    {
        public static FontStyle Normal => new FontStyle(0, "Normal");
        public static FontStyle Italic => new FontStyle(2, "Italic");
    }
}

namespace System.Windows.Controls
{
    public enum Orientation
    {
        Vertical = 0,
        Horizontal = 1,
    }
}
