// Stand-in for Silverlight 4's System.Windows.Browser.HttpUtility: the work is handed to .NET's WebUtility.
using System.Net;

namespace System.Windows.Browser;

public static class HttpUtility
{
    public static string HtmlEncode(string html) => WebUtility.HtmlEncode(html);

    public static string HtmlDecode(string html) => WebUtility.HtmlDecode(html);
}
