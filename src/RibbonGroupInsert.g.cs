#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class RibbonGroupInsert : System.Windows.Controls.UserControl {
        internal System.Windows.Controls.Button BtnInsertTextBox;
        internal System.Windows.Controls.Button BtnInsertImageFromFile;
        internal System.Windows.Controls.Button BtnInsertImageFromUrl;
        internal System.Windows.Controls.Button BtnInsertMediaFromFile;
        internal System.Windows.Controls.Button BtnInsertMediaFromUrl;
        internal System.Windows.Controls.TextBlock TxtSelectedElement;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/RibbonGroupInsert.xaml", System.UriKind.Relative));
            BtnInsertTextBox = ((System.Windows.Controls.Button)(this.FindName("BtnInsertTextBox")));
            BtnInsertImageFromFile = ((System.Windows.Controls.Button)(this.FindName("BtnInsertImageFromFile")));
            BtnInsertImageFromUrl = ((System.Windows.Controls.Button)(this.FindName("BtnInsertImageFromUrl")));
            BtnInsertMediaFromFile = ((System.Windows.Controls.Button)(this.FindName("BtnInsertMediaFromFile")));
            BtnInsertMediaFromUrl = ((System.Windows.Controls.Button)(this.FindName("BtnInsertMediaFromUrl")));
            TxtSelectedElement = ((System.Windows.Controls.TextBlock)(this.FindName("TxtSelectedElement")));
        }
    }
}
