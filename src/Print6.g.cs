#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class Print6 : System.Windows.Controls.Page {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.ContentControl card1front;
        internal System.Windows.Controls.ContentControl card1back;
        internal System.Windows.Controls.ContentControl card2front;
        internal System.Windows.Controls.ContentControl card2back;
        internal System.Windows.Controls.ContentControl card3front;
        internal System.Windows.Controls.ContentControl card3back;
        internal System.Windows.Controls.ContentControl card4front;
        internal System.Windows.Controls.ContentControl card4back;
        internal System.Windows.Controls.ContentControl card5front;
        internal System.Windows.Controls.ContentControl card5back;
        internal System.Windows.Controls.ContentControl card6front;
        internal System.Windows.Controls.ContentControl card6back;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/Print6.xaml", System.UriKind.Relative));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            card1front = ((System.Windows.Controls.ContentControl)(this.FindName("card1front")));
            card1back = ((System.Windows.Controls.ContentControl)(this.FindName("card1back")));
            card2front = ((System.Windows.Controls.ContentControl)(this.FindName("card2front")));
            card2back = ((System.Windows.Controls.ContentControl)(this.FindName("card2back")));
            card3front = ((System.Windows.Controls.ContentControl)(this.FindName("card3front")));
            card3back = ((System.Windows.Controls.ContentControl)(this.FindName("card3back")));
            card4front = ((System.Windows.Controls.ContentControl)(this.FindName("card4front")));
            card4back = ((System.Windows.Controls.ContentControl)(this.FindName("card4back")));
            card5front = ((System.Windows.Controls.ContentControl)(this.FindName("card5front")));
            card5back = ((System.Windows.Controls.ContentControl)(this.FindName("card5back")));
            card6front = ((System.Windows.Controls.ContentControl)(this.FindName("card6front")));
            card6back = ((System.Windows.Controls.ContentControl)(this.FindName("card6back")));
        }
    }
}
