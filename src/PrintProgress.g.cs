#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class PrintProgress : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.TextBlock StatusText;
        internal System.Windows.Controls.ProgressBar PrintProgressBar;
        internal System.Windows.Controls.Button CloseButton;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/PrintProgress.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            StatusText = ((System.Windows.Controls.TextBlock)(this.FindName("StatusText")));
            PrintProgressBar = ((System.Windows.Controls.ProgressBar)(this.FindName("PrintProgressBar")));
            CloseButton = ((System.Windows.Controls.Button)(this.FindName("CloseButton")));
        }
    }
}
