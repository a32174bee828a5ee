#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class Answer : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.TextBlock txtQuestion;
        internal System.Windows.Controls.Grid StandardButtons;
        internal System.Windows.Controls.Button CorrectButton;
        internal System.Windows.Controls.Button WrongButton;
        internal System.Windows.Controls.Grid SpacedButtons;
        internal System.Windows.Controls.Button FailButton;
        internal System.Windows.Controls.Button OKButton;
        internal System.Windows.Controls.Button GoodButton;
        internal System.Windows.Controls.Button ExcellentButton;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/Answer.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            txtQuestion = ((System.Windows.Controls.TextBlock)(this.FindName("txtQuestion")));
            StandardButtons = ((System.Windows.Controls.Grid)(this.FindName("StandardButtons")));
            CorrectButton = ((System.Windows.Controls.Button)(this.FindName("CorrectButton")));
            WrongButton = ((System.Windows.Controls.Button)(this.FindName("WrongButton")));
            SpacedButtons = ((System.Windows.Controls.Grid)(this.FindName("SpacedButtons")));
            FailButton = ((System.Windows.Controls.Button)(this.FindName("FailButton")));
            OKButton = ((System.Windows.Controls.Button)(this.FindName("OKButton")));
            GoodButton = ((System.Windows.Controls.Button)(this.FindName("GoodButton")));
            ExcellentButton = ((System.Windows.Controls.Button)(this.FindName("ExcellentButton")));
        }
    }
}
