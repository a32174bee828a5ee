#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class SettingsWindow : System.Windows.Controls.ChildWindow {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal GradFlash.BrushPickerDropDown FrontBkgndBrushStart;
        internal GradFlash.BrushPickerDropDown FrontBkgndBrushStop;
        internal GradFlash.BrushPickerDropDown BackBkgndBrushStart;
        internal GradFlash.BrushPickerDropDown BackBkgndBrushStop;
        internal System.Windows.Controls.RadioButton optPlayNormal;
        internal System.Windows.Controls.RadioButton optPlaySpaced;
        internal System.Windows.Controls.CheckBox chkPrompt;
        internal System.Windows.Controls.ListBox lbPoints;
        internal System.Windows.Controls.Button btnRestore;
        internal System.Windows.Controls.Button btnDelete;
        internal System.Windows.Controls.CheckBox chkCheckLinkedImages;
        internal System.Windows.Controls.TextBlock LinkedImagesTotal;
        internal System.Windows.Controls.TextBlock LinkedImagesLoaded;
        internal System.Windows.Controls.Button btnLoadLinkedImages;
        internal System.Windows.Controls.Button btnUnloadLinkedImages;
        internal System.Windows.Controls.Button FormatButton;
        internal System.Windows.Controls.Button BtnResetSettings;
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
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/SettingsWindow.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            FrontBkgndBrushStart = ((GradFlash.BrushPickerDropDown)(this.FindName("FrontBkgndBrushStart")));
            FrontBkgndBrushStop = ((GradFlash.BrushPickerDropDown)(this.FindName("FrontBkgndBrushStop")));
            BackBkgndBrushStart = ((GradFlash.BrushPickerDropDown)(this.FindName("BackBkgndBrushStart")));
            BackBkgndBrushStop = ((GradFlash.BrushPickerDropDown)(this.FindName("BackBkgndBrushStop")));
            optPlayNormal = ((System.Windows.Controls.RadioButton)(this.FindName("optPlayNormal")));
            optPlaySpaced = ((System.Windows.Controls.RadioButton)(this.FindName("optPlaySpaced")));
            chkPrompt = ((System.Windows.Controls.CheckBox)(this.FindName("chkPrompt")));
            lbPoints = ((System.Windows.Controls.ListBox)(this.FindName("lbPoints")));
            btnRestore = ((System.Windows.Controls.Button)(this.FindName("btnRestore")));
            btnDelete = ((System.Windows.Controls.Button)(this.FindName("btnDelete")));
            chkCheckLinkedImages = ((System.Windows.Controls.CheckBox)(this.FindName("chkCheckLinkedImages")));
            LinkedImagesTotal = ((System.Windows.Controls.TextBlock)(this.FindName("LinkedImagesTotal")));
            LinkedImagesLoaded = ((System.Windows.Controls.TextBlock)(this.FindName("LinkedImagesLoaded")));
            btnLoadLinkedImages = ((System.Windows.Controls.Button)(this.FindName("btnLoadLinkedImages")));
            btnUnloadLinkedImages = ((System.Windows.Controls.Button)(this.FindName("btnUnloadLinkedImages")));
            FormatButton = ((System.Windows.Controls.Button)(this.FindName("FormatButton")));
            BtnResetSettings = ((System.Windows.Controls.Button)(this.FindName("BtnResetSettings")));
            OKButton = ((System.Windows.Controls.Button)(this.FindName("OKButton")));
            CancelButton = ((System.Windows.Controls.Button)(this.FindName("CancelButton")));
        }
    }
}
