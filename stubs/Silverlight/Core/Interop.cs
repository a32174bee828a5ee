// Stand-in for Silverlight 4's System.Windows.Interop: SilverlightHost and its Content, the
// plug-in's area (800 by 600 until the host sets another size).
namespace System.Windows.Interop;

public sealed class SilverlightHost
{
    internal SilverlightHost() { }

    public Content Content { get; } = new();
}

public sealed class Content
{
    internal Content() { }

    public double ActualWidth { get; private set; } = 800;
    public double ActualHeight { get; private set; } = 600;

    public event EventHandler Resized;

    internal void SetSize(double width, double height)
    {
        (ActualWidth, ActualHeight) = (width, height);
        Resized?.Invoke(this, EventArgs.Empty);
    }
}
