#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class TrialMode : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.TextBlock TxtMessage;
        internal System.Windows.Controls.Button OKButton;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/TrialMode.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            TxtMessage = ((System.Windows.Controls.TextBlock)(this.FindName("TxtMessage")));
            OKButton = ((System.Windows.Controls.Button)(this.FindName("OKButton")));
        }
    }
}
