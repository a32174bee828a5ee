// Not a stand-in: lets the host program (stubs/Host) and the tests reach the stand-ins' internal
// entry points (Application.RaiseStartup, UIElement.Raise*, ...).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Host")]
[assembly: InternalsVisibleTo("GradFlash.Tests")]
