// Stand-in for Silverlight 4's System.Windows.Application (Current, Resources, RootVisual, Startup,
// Host, MainWindow, LoadComponent), StartupEventArgs, Window, WindowResizeEdge; and for the browser's
// HTTP stack, which buffers a whole response before WebClient hands it over (so Length is known).
// The host or a test makes the App and calls RaiseStartup() as the plug-in does; setting RootVisual
// shows it (Loaded runs down its tree). The window only records DragResize (Close does nothing).
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Windows.Interop;

namespace System.Windows;

public delegate void StartupEventHandler(object sender, StartupEventArgs e);

public sealed class StartupEventArgs : EventArgs
{
    internal StartupEventArgs() { }
}

public class Application
{
    UIElement _rootVisual;

    public Application() => Current = this;

    public static Application Current { get; private set; }
    public ResourceDictionary Resources { get; } = new();
    public SilverlightHost Host { get; } = new();
    public Window MainWindow { get; } = new();

    public UIElement RootVisual
    {
        get => _rootVisual;
        set
        {
            _rootVisual = value;
            value.EnterLiveTree();
        }
    }

    public event StartupEventHandler Startup;

    internal void RaiseStartup() => Startup?.Invoke(this, new StartupEventArgs());

    // "/Assembly;component/Path.xaml": the XAML embedded under that path in the component's assembly fills it.
    public static void LoadComponent(object component, Uri resourceLocator)
    {
        string uri = resourceLocator.OriginalString;
        using var reader = new StreamReader(component.GetType().Assembly.GetManifestResourceStream(uri.Substring(uri.IndexOf(";component/") + 11)));
        XamlLoader.Load(reader.ReadToEnd(), component);
    }

#pragma warning disable CA2255
    [ModuleInitializer]
#pragma warning restore CA2255
    internal static void BufferHttpResponses()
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

public enum WindowResizeEdge { BottomRight = 7 }

public sealed class Window
{
    internal Window() { }

    internal List<WindowResizeEdge> ResizeRequests { get; } = new();

    public void Close()
    {
    }

    public void DragResize(WindowResizeEdge resizeEdge) => ResizeRequests.Add(resizeEdge);
}
