// Stand-in for Silverlight 4's System.Windows.Browser.HttpUtility: the work is handed to .NET's
// System.Net.WebUtility.
using System.Net;

namespace System.Windows.Browser
{
    public static class HttpUtility
    {
        public static string HtmlEncode(string html)
        {
            return WebUtility.HtmlEncode(html);
        }

        public static string HtmlDecode(string html)
        {
            return WebUtility.HtmlDecode(html);
        }

        public static string UrlEncode(string url)
        {
            return WebUtility.UrlEncode(url);
        }

        public static string UrlDecode(string url)
        {
            return WebUtility.UrlDecode(url);
        }
    }
}
