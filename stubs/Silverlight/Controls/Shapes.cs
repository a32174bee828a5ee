// Stand-in for Silverlight 4's System.Windows.Shapes Shape, Rectangle, Ellipse and Path: they keep fill, stroke
// and geometry; nothing is drawn. Fill is a dependency property: templates bind it.
using System.Windows.Media;

namespace System.Windows.Shapes;

public abstract class Shape : FrameworkElement
{
    public static readonly DependencyProperty FillProperty = DependencyProperty.Reg<Brush>();

    public Brush Fill { get => (Brush)GetValue(FillProperty); set => SetValue(FillProperty, value); }
    public Brush Stroke { get; set; }
    public double StrokeThickness { get; set; }
}

public sealed class Rectangle : Shape
{
}

public sealed class Ellipse : Shape
{
}

public sealed class Path : Shape
{
    public Geometry Data { get; set; }
}
