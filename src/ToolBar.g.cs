#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class ToolBar : System.Windows.Controls.UserControl {
        internal System.Windows.Controls.Button BtnSettings;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/ToolBar.xaml", System.UriKind.Relative));
            BtnSettings = ((System.Windows.Controls.Button)(this.FindName("BtnSettings")));
        }
    }
}
