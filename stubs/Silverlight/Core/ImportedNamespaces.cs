// Stand-ins for two Silverlight 4 namespaces that src/ imports (using System.Windows.Ink;
// using System.Windows.Resources;) but takes nothing from: each holds the one type it is best
// known by, without members, so that the namespace exists.

namespace System.Windows.Ink
{
    /// <summary>Silverlight's ink stroke (InkPresenter); nothing draws here.</summary>
    public sealed class Stroke : DependencyObject
    {
    }
}

namespace System.Windows.Resources
{
    /// <summary>Silverlight's resource stream with its content type (Application.GetResourceStream).</summary>
    public class StreamResourceInfo
    {
    }
}
