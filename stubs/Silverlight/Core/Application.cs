// Stand-in for Silverlight 4's System.Windows.Application (Current, Resources, RootVisual, Startup,
// Host, MainWindow, LoadComponent), StartupEventArgs/Handler, Window, WindowResizeEdge and
// System.Windows.Interop's SilverlightHost and Content. The host (stubs/Host or a test) makes the App
// and calls the internal RaiseStartup() as the plug-in does; setting RootVisual shows it (Loaded runs
// down its tree). The window only records Close and DragResize.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Interop;
using System.Windows.Markup;

namespace System.Windows
{
    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public sealed class StartupEventArgs : EventArgs
    {
        internal StartupEventArgs()
        {
        }
    }

    public class Application
    {
        UIElement _rootVisual;

        public Application()
        {
            Current = this;
            Resources = new ResourceDictionary();
            Host = new SilverlightHost();
            MainWindow = new Window();
        }

        public static Application Current { get; private set; }

        public ResourceDictionary Resources { get; set; }

        public SilverlightHost Host { get; }

        public Window MainWindow { get; }

        /// <summary>Setting it shows the element: it and its tree join the live tree (Loaded runs).</summary>
        public UIElement RootVisual
        {
            get => _rootVisual;
            set
            {
                if (_rootVisual == value)
                    return;
                UIElement old = _rootVisual;
                _rootVisual = value;
                old?.LeaveLiveTree();
                value?.EnterLiveTree();
            }
        }

        public event StartupEventHandler Startup;

        /// <summary>What the plug-in does once the application object exists.</summary>
        internal void RaiseStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        /// <summary>
        /// Reads the XAML embedded in the component's assembly under the path after ";component/"
        /// (e.g. "/GradFlashV1_1;component/PlayControl.xaml") and fills the component with it.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            if (component == null)
                throw new ArgumentNullException(nameof(component));
            if (resourceLocator == null)
                throw new ArgumentNullException(nameof(resourceLocator));
            string text = resourceLocator.OriginalString;
            int marker = text.IndexOf(";component/", StringComparison.OrdinalIgnoreCase);
            if (marker < 0)
                throw new ArgumentException("Not a component URI: " + text, nameof(resourceLocator));
            string assemblyName = text.Substring(0, marker).TrimStart('/');
            string path = text.Substring(marker + ";component/".Length);

            Assembly assembly = component.GetType().Assembly;
            if (!string.Equals(assembly.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.GetName().Name, assemblyName, StringComparison.OrdinalIgnoreCase))
                    ?? Assembly.Load(assemblyName);
            string resourceName = assembly.GetManifestResourceNames()
                .FirstOrDefault(n => string.Equals(n.Replace('\\', '/'), path, StringComparison.OrdinalIgnoreCase));
            if (resourceName == null)
                throw new XamlParseException("No XAML resource " + path + " in assembly " + assembly.GetName().Name + ".");
            string xaml;
            using (Stream stream = assembly.GetManifestResourceStream(resourceName))
            using (var reader = new StreamReader(stream))
                xaml = reader.ReadToEnd();
            XamlLoader.LoadDocument(xaml, component, text);
        }
    }

    public enum WindowResizeEdge
    {
        Left = 0,
        Right = 1,
        Top = 2,
        TopLeft = 3,
        TopRight = 4,
        Bottom = 5,
        BottomLeft = 6,
        BottomRight = 7,
    }

    /// <summary>The out-of-browser window: there is none, so Close and DragResize are only recorded.</summary>
    public sealed class Window
    {
        internal Window()
        {
        }

        internal bool CloseRequested { get; private set; }

        internal List<WindowResizeEdge> ResizeRequests { get; } = new List<WindowResizeEdge>();

        public void Close()
        {
            CloseRequested = true;
        }

        public void DragResize(WindowResizeEdge resizeEdge)
        {
            ResizeRequests.Add(resizeEdge);
        }
    }
}

namespace System.Windows.Interop
{
    public sealed class SilverlightHost
    {
        internal SilverlightHost()
        {
            Content = new Content();
        }

        public Content Content { get; }
    }

    /// <summary>The plug-in's content area: 800 by 600 until the host sets another size.</summary>
    public sealed class Content
    {
        internal Content()
        {
        }

        public double ActualWidth { get; private set; } = 800;
        public double ActualHeight { get; private set; } = 600;

        public event EventHandler Resized;

        internal void SetSize(double width, double height)
        {
            ActualWidth = width;
            ActualHeight = height;
            Resized?.Invoke(this, EventArgs.Empty);
        }
    }
}
