#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class TestPage : System.Windows.Controls.UserControl {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal GradFlash.TitleBar TitleBar;
        internal System.Windows.Controls.Grid MainContainer;
        internal GradFlash.ToolBar ToolBar;
        internal System.Windows.Shapes.Rectangle Curtain;
        internal System.Windows.Shapes.Path ResizeHandle;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/TestPage.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            TitleBar = ((GradFlash.TitleBar)(this.FindName("TitleBar")));
            MainContainer = ((System.Windows.Controls.Grid)(this.FindName("MainContainer")));
            ToolBar = ((GradFlash.ToolBar)(this.FindName("ToolBar")));
            Curtain = ((System.Windows.Shapes.Rectangle)(this.FindName("Curtain")));
            ResizeHandle = ((System.Windows.Shapes.Path)(this.FindName("ResizeHandle")));
        }
    }
}
