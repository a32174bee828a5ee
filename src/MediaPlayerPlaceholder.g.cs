#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class MediaPlayerPlaceholder : System.Windows.Controls.UserControl {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.Image Thumbnail;
        internal System.Windows.Controls.Canvas PlayIcon;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/MediaPlayerPlaceholder.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            Thumbnail = ((System.Windows.Controls.Image)(this.FindName("Thumbnail")));
            PlayIcon = ((System.Windows.Controls.Canvas)(this.FindName("PlayIcon")));
        }
    }
}
