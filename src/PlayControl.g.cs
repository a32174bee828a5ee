#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class PlayControl : System.Windows.Controls.UserControl {
        internal System.Windows.Media.Animation.Storyboard StoryboardFlipToMiddle;
        internal System.Windows.Media.Animation.Storyboard StoryboardFlipFromMiddle;
        internal System.Windows.Controls.Grid LayoutRoot;
        internal System.Windows.Controls.StackPanel spNormalViewSelection;
        internal System.Windows.Controls.ComboBox cbPlaySelection;
        internal System.Windows.Controls.TextBlock TxtCardIndex;
        internal System.Windows.Controls.TextBlock TxtCardCount;
        internal System.Windows.Controls.CheckBox ReviewMissedCheckBox;
        internal System.Windows.Controls.Button GotoCardButton;
        internal System.Windows.Controls.TextBlock txtFrontBack;
        internal System.Windows.Controls.TextBlock txtCardStatus;
        internal System.Windows.Controls.CheckBox BacksFirstCheckBox;
        internal System.Windows.Controls.Border border;
        internal System.Windows.Media.PlaneProjection PlaneProjectionBorder;
        internal System.Windows.Media.ScaleTransform ScaleTransform;
        internal System.Windows.Controls.Border CardFaceContainer;
        internal System.Windows.Controls.ContentControl CardFaceCanvasContainer;
        internal System.Windows.Media.PlaneProjection CardFaceProjection;
        internal System.Windows.Controls.StackPanel spNormalButtons;
        internal System.Windows.Controls.Button BtnIncorrect;
        internal System.Windows.Controls.Button BtnCorrect;
        internal System.Windows.Controls.StackPanel spSpacedButtons;
        internal System.Windows.Controls.Button BtnFail;
        internal System.Windows.Controls.Button BtnOK;
        internal System.Windows.Controls.Button BtnGood;
        internal System.Windows.Controls.Button BtnExcellent;
        internal System.Windows.Controls.TextBlock lblCorrect;
        internal System.Windows.Controls.TextBlock txtCorrect;
        internal System.Windows.Controls.StackPanel spReview;
        internal System.Windows.Controls.TextBlock lblReview;
        internal System.Windows.Controls.TextBlock txtReview;
        internal System.Windows.Controls.TextBlock lblMissed;
        internal System.Windows.Controls.TextBlock txtMissed;
        internal System.Windows.Controls.TextBlock lblNew;
        internal System.Windows.Controls.TextBlock txtNew;
        internal System.Windows.Controls.HyperlinkButton BtnResetToNew;
        internal System.Windows.Controls.TextBox TxtAdvanceDelay;
        internal System.Windows.Controls.Button BtnEndPlay;
        internal System.Windows.Controls.Button btnShuffle;
        internal System.Windows.Controls.Primitives.RepeatButton btnPrev;
        internal System.Windows.Controls.Primitives.ToggleButton btnPlay;
        internal System.Windows.Controls.Image ImgPlay;
        internal System.Windows.Controls.Primitives.RepeatButton btnNext;
        internal System.Windows.Controls.ProgressBar ProgressBarClock;
        internal System.Windows.Controls.Button FlipButton;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/PlayControl.xaml", System.UriKind.Relative));
            StoryboardFlipToMiddle = ((System.Windows.Media.Animation.Storyboard)(this.FindName("StoryboardFlipToMiddle")));
            StoryboardFlipFromMiddle = ((System.Windows.Media.Animation.Storyboard)(this.FindName("StoryboardFlipFromMiddle")));
            LayoutRoot = ((System.Windows.Controls.Grid)(this.FindName("LayoutRoot")));
            spNormalViewSelection = ((System.Windows.Controls.StackPanel)(this.FindName("spNormalViewSelection")));
            cbPlaySelection = ((System.Windows.Controls.ComboBox)(this.FindName("cbPlaySelection")));
            TxtCardIndex = ((System.Windows.Controls.TextBlock)(this.FindName("TxtCardIndex")));
            TxtCardCount = ((System.Windows.Controls.TextBlock)(this.FindName("TxtCardCount")));
            ReviewMissedCheckBox = ((System.Windows.Controls.CheckBox)(this.FindName("ReviewMissedCheckBox")));
            GotoCardButton = ((System.Windows.Controls.Button)(this.FindName("GotoCardButton")));
            txtFrontBack = ((System.Windows.Controls.TextBlock)(this.FindName("txtFrontBack")));
            txtCardStatus = ((System.Windows.Controls.TextBlock)(this.FindName("txtCardStatus")));
            BacksFirstCheckBox = ((System.Windows.Controls.CheckBox)(this.FindName("BacksFirstCheckBox")));
            border = ((System.Windows.Controls.Border)(this.FindName("border")));
            PlaneProjectionBorder = ((System.Windows.Media.PlaneProjection)(this.FindName("PlaneProjectionBorder")));
            ScaleTransform = ((System.Windows.Media.ScaleTransform)(this.FindName("ScaleTransform")));
            CardFaceContainer = ((System.Windows.Controls.Border)(this.FindName("CardFaceContainer")));
            CardFaceCanvasContainer = ((System.Windows.Controls.ContentControl)(this.FindName("CardFaceCanvasContainer")));
            CardFaceProjection = ((System.Windows.Media.PlaneProjection)(this.FindName("CardFaceProjection")));
            spNormalButtons = ((System.Windows.Controls.StackPanel)(this.FindName("spNormalButtons")));
            BtnIncorrect = ((System.Windows.Controls.Button)(this.FindName("BtnIncorrect")));
            BtnCorrect = ((System.Windows.Controls.Button)(this.FindName("BtnCorrect")));
            spSpacedButtons = ((System.Windows.Controls.StackPanel)(this.FindName("spSpacedButtons")));
            BtnFail = ((System.Windows.Controls.Button)(this.FindName("BtnFail")));
            BtnOK = ((System.Windows.Controls.Button)(this.FindName("BtnOK")));
            BtnGood = ((System.Windows.Controls.Button)(this.FindName("BtnGood")));
            BtnExcellent = ((System.Windows.Controls.Button)(this.FindName("BtnExcellent")));
            lblCorrect = ((System.Windows.Controls.TextBlock)(this.FindName("lblCorrect")));
            txtCorrect = ((System.Windows.Controls.TextBlock)(this.FindName("txtCorrect")));
            spReview = ((System.Windows.Controls.StackPanel)(this.FindName("spReview")));
            lblReview = ((System.Windows.Controls.TextBlock)(this.FindName("lblReview")));
            txtReview = ((System.Windows.Controls.TextBlock)(this.FindName("txtReview")));
            lblMissed = ((System.Windows.Controls.TextBlock)(this.FindName("lblMissed")));
            txtMissed = ((System.Windows.Controls.TextBlock)(this.FindName("txtMissed")));
            lblNew = ((System.Windows.Controls.TextBlock)(this.FindName("lblNew")));
            txtNew = ((System.Windows.Controls.TextBlock)(this.FindName("txtNew")));
            BtnResetToNew = ((System.Windows.Controls.HyperlinkButton)(this.FindName("BtnResetToNew")));
            TxtAdvanceDelay = ((System.Windows.Controls.TextBox)(this.FindName("TxtAdvanceDelay")));
            BtnEndPlay = ((System.Windows.Controls.Button)(this.FindName("BtnEndPlay")));
            btnShuffle = ((System.Windows.Controls.Button)(this.FindName("btnShuffle")));
            btnPrev = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("btnPrev")));
            btnPlay = ((System.Windows.Controls.Primitives.ToggleButton)(this.FindName("btnPlay")));
            ImgPlay = ((System.Windows.Controls.Image)(this.FindName("ImgPlay")));
            btnNext = ((System.Windows.Controls.Primitives.RepeatButton)(this.FindName("btnNext")));
            ProgressBarClock = ((System.Windows.Controls.ProgressBar)(this.FindName("ProgressBarClock")));
            FlipButton = ((System.Windows.Controls.Button)(this.FindName("FlipButton")));
        }
    }
}
