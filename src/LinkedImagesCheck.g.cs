#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class LinkedImagesCheck : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.CheckBox chkCheckLinkedImages;
        internal System.Windows.Controls.Button YesButton;
        internal System.Windows.Controls.Button NoButton;
        internal System.Windows.Controls.Button CancelButton;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/LinkedImagesCheck.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            chkCheckLinkedImages = ((System.Windows.Controls.CheckBox)(this.FindName("chkCheckLinkedImages")));
            YesButton = ((System.Windows.Controls.Button)(this.FindName("YesButton")));
            NoButton = ((System.Windows.Controls.Button)(this.FindName("NoButton")));
            CancelButton = ((System.Windows.Controls.Button)(this.FindName("CancelButton")));
        }
    }
}
