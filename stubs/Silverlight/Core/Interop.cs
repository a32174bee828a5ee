// Stand-in for Silverlight 4's System.Windows.Interop: SilverlightHost and its Content, the
// plug-in's area (800 by 600; nothing resizes it).
namespace System.Windows.Interop;

public sealed class SilverlightHost
{
    internal SilverlightHost() { }

    public Content Content { get; } = new();
}

public sealed class Content
{
    internal Content() { }

    public double ActualWidth => 800;
    public double ActualHeight => 600;

    public event EventHandler Resized;
}
