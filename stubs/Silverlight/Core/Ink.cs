// Stand-in for Silverlight 4's System.Windows.Ink, which src/ imports but takes nothing from: its
// best-known type, without members, so that the namespace exists.
namespace System.Windows.Ink;

public sealed class Stroke : DependencyObject
{
}
