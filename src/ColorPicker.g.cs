#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class ColorPicker : System.Windows.Controls.UserControl {
        internal System.Windows.Controls.Slider SliderRed;
        internal System.Windows.Controls.Slider SliderGreen;
        internal System.Windows.Controls.Slider SliderBlue;
        internal System.Windows.Shapes.Rectangle ColorPreview;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/ColorPicker.xaml", System.UriKind.Relative));
            SliderRed = ((System.Windows.Controls.Slider)(this.FindName("SliderRed")));
            SliderGreen = ((System.Windows.Controls.Slider)(this.FindName("SliderGreen")));
            SliderBlue = ((System.Windows.Controls.Slider)(this.FindName("SliderBlue")));
            ColorPreview = ((System.Windows.Shapes.Rectangle)(this.FindName("ColorPreview")));
        }
    }
}
