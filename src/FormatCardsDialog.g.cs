#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class FormatCardsDialog : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.ComboBox CBoxFonts;
        internal System.Windows.Controls.ComboBox cmbFontSizes;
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
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/FormatCardsDialog.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            CBoxFonts = ((System.Windows.Controls.ComboBox)(this.FindName("CBoxFonts")));
            cmbFontSizes = ((System.Windows.Controls.ComboBox)(this.FindName("cmbFontSizes")));
            OKButton = ((System.Windows.Controls.Button)(this.FindName("OKButton")));
            CancelButton = ((System.Windows.Controls.Button)(this.FindName("CancelButton")));
        }
    }
}
