#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class PromptWindow : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.TextBlock TxtBlockCaption;
        internal System.Windows.Controls.TextBox TxtBox;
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
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/PromptWindow.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            TxtBlockCaption = ((System.Windows.Controls.TextBlock)(this.FindName("TxtBlockCaption")));
            TxtBox = ((System.Windows.Controls.TextBox)(this.FindName("TxtBox")));
            OKButton = ((System.Windows.Controls.Button)(this.FindName("OKButton")));
            CancelButton = ((System.Windows.Controls.Button)(this.FindName("CancelButton")));
        }
    }
}
