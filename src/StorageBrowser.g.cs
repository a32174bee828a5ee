#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class StorageBrowser : System.Windows.Controls.UserControl {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.Button BtnNew;
        internal System.Windows.Controls.Button BtnSave;
        internal System.Windows.Controls.Button BtnRename;
        internal System.Windows.Controls.Button BtnDelete;
        internal System.Windows.Controls.Button BtnImport;
        internal System.Windows.Controls.Button BtnBackup;
        internal System.Windows.Controls.Button BtnExport;
        internal System.Windows.Controls.Button BtnRestoreFile;
        internal System.Windows.Controls.Button BtnLoadCards;
        internal System.Windows.Controls.Button BtnUnloadCards;
        internal System.Windows.Controls.Button btnPrint;
        internal System.Windows.Controls.Button BtnPlayAll;
        internal System.Windows.Controls.Button BtnPlaySelected;
        internal GradFlash.TreeViewEx TreeViewStorage;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/StorageBrowser.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            BtnNew = ((System.Windows.Controls.Button)(this.FindName("BtnNew")));
            BtnSave = ((System.Windows.Controls.Button)(this.FindName("BtnSave")));
            BtnRename = ((System.Windows.Controls.Button)(this.FindName("BtnRename")));
            BtnDelete = ((System.Windows.Controls.Button)(this.FindName("BtnDelete")));
            BtnImport = ((System.Windows.Controls.Button)(this.FindName("BtnImport")));
            BtnBackup = ((System.Windows.Controls.Button)(this.FindName("BtnBackup")));
            BtnExport = ((System.Windows.Controls.Button)(this.FindName("BtnExport")));
            BtnRestoreFile = ((System.Windows.Controls.Button)(this.FindName("BtnRestoreFile")));
            BtnLoadCards = ((System.Windows.Controls.Button)(this.FindName("BtnLoadCards")));
            BtnUnloadCards = ((System.Windows.Controls.Button)(this.FindName("BtnUnloadCards")));
            btnPrint = ((System.Windows.Controls.Button)(this.FindName("btnPrint")));
            BtnPlayAll = ((System.Windows.Controls.Button)(this.FindName("BtnPlayAll")));
            BtnPlaySelected = ((System.Windows.Controls.Button)(this.FindName("BtnPlaySelected")));
            TreeViewStorage = ((GradFlash.TreeViewEx)(this.FindName("TreeViewStorage")));
        }
    }
}
