// Stand-in for Silverlight's browser HTTP stack: it reads a whole response before WebClient hands
// the stream over (AllowReadStreamBuffering is on by default), so the stream's Length is known.
// .NET's own WebClient does the same once its requests buffer, which this sets up as the stand-in
// assembly loads.
using System;
using System.Net;
using System.Runtime.CompilerServices;

namespace System.Windows
{
    internal static class BufferedHttp
    {
#pragma warning disable CA2255
        [ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register()
        {
            WebRequest.RegisterPrefix("http://", new BufferingCreator());
            WebRequest.RegisterPrefix("https://", new BufferingCreator());
        }

        sealed class BufferingCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                HttpWebRequest request = WebRequest.CreateHttp(uri);
                request.AllowReadStreamBuffering = true;
                return request;
            }
        }
    }
}
