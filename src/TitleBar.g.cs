#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class TitleBar : System.Windows.Controls.UserControl {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.StackPanel PanelLoadedCardSetPath;
        internal System.Windows.Controls.TextBlock TxtBlockTitlebarLabel;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/TitleBar.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            PanelLoadedCardSetPath = ((System.Windows.Controls.StackPanel)(this.FindName("PanelLoadedCardSetPath")));
            TxtBlockTitlebarLabel = ((System.Windows.Controls.TextBlock)(this.FindName("TxtBlockTitlebarLabel")));
        }
    }
}
