// Stand-in for Silverlight 4's System.Windows.Media.Effects: Effect, DropShadowEffect (values only).
namespace System.Windows.Media.Effects;

public abstract class Effect : DependencyObject
{
}

public sealed class DropShadowEffect : Effect
{
    public double BlurRadius { get; set; }
    public Color Color { get; set; }
}
