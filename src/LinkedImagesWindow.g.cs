#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class LinkedImagesWindow : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.StackPanel LoaderStatus;
        internal System.Windows.Controls.TextBlock LoaderStatusText;
        internal System.Windows.Controls.ProgressBar LoaderProgressBar1;
        internal System.Windows.Controls.ProgressBar LoaderProgressBar2;
        internal System.Windows.Controls.StackPanel UnloaderStatus;
        internal System.Windows.Controls.TextBlock UnloaderStatusText;
        internal System.Windows.Controls.ProgressBar UnloaderProgressBar;
        internal System.Windows.Controls.TextBox ProgressMessage;
        internal System.Windows.Controls.Button OKButton;
        internal System.Windows.Controls.Button CancelButton;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/LinkedImagesWindow.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            LoaderStatus = ((System.Windows.Controls.StackPanel)(this.FindName("LoaderStatus")));
            LoaderStatusText = ((System.Windows.Controls.TextBlock)(this.FindName("LoaderStatusText")));
            LoaderProgressBar1 = ((System.Windows.Controls.ProgressBar)(this.FindName("LoaderProgressBar1")));
            LoaderProgressBar2 = ((System.Windows.Controls.ProgressBar)(this.FindName("LoaderProgressBar2")));
            UnloaderStatus = ((System.Windows.Controls.StackPanel)(this.FindName("UnloaderStatus")));
            UnloaderStatusText = ((System.Windows.Controls.TextBlock)(this.FindName("UnloaderStatusText")));
            UnloaderProgressBar = ((System.Windows.Controls.ProgressBar)(this.FindName("UnloaderProgressBar")));
            ProgressMessage = ((System.Windows.Controls.TextBox)(this.FindName("ProgressMessage")));
            OKButton = ((System.Windows.Controls.Button)(this.FindName("OKButton")));
            CancelButton = ((System.Windows.Controls.Button)(this.FindName("CancelButton")));
        }
    }
}
