#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class GotoCardDialog : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.TextBox CardNumber;
        internal System.Windows.Controls.Button CancelButton;
        internal System.Windows.Controls.Button OKButton;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/GotoCardDialog.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            CardNumber = ((System.Windows.Controls.TextBox)(this.FindName("CardNumber")));
            CancelButton = ((System.Windows.Controls.Button)(this.FindName("CancelButton")));
            OKButton = ((System.Windows.Controls.Button)(this.FindName("OKButton")));
        }
    }
}
