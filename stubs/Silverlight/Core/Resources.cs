// Stand-in for Silverlight 4's System.Windows.Resources, which src/ imports but takes nothing from:
// its best-known type, without members, so that the namespace exists.
namespace System.Windows.Resources;

public class StreamResourceInfo
{
}
