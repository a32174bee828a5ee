#pragma warning disable 1591

#pragma warning restore 1591
namespace GradFlash {
    public partial class MainContent : System.Windows.Controls.UserControl {
        internal System.Windows.Media.Animation.Storyboard StoryboardShowStorageBrowser;
        internal System.Windows.Media.Animation.Storyboard StoryboardHideStorage;
        internal System.Windows.Media.Animation.DoubleAnimation AnimHideStorage;
        internal System.Windows.Media.Animation.Storyboard StoryboardShowStorage;
        internal System.Windows.Media.Animation.DoubleAnimation AnimShowStorage;
        internal System.Windows.Media.Animation.Storyboard StoryboardCurtainIn;
        internal System.Windows.Media.Animation.Storyboard StoryboardCurtainOut;
        internal GradFlash.ToolBar ToolBar;
        internal System.Windows.Controls.Grid MainControl;
        internal System.Windows.Controls.ColumnDefinition ColumnDefinitionStorage;
        internal GradFlash.StorageBrowser StorageBrowser;
        internal System.Windows.Controls.GridSplitter GridSplitter;
        internal System.Windows.Controls.Grid CardEditPanel;
        internal System.Windows.Controls.Button BtnPlay;
        internal System.Windows.Controls.Button BtnNewCard;
        internal System.Windows.Controls.Button BtnMoveCardUp;
        internal System.Windows.Controls.Button BtnMoveCardDown;
        internal System.Windows.Controls.Button BtnMoveCard;
        internal System.Windows.Controls.HeaderedContentControl GroupFont;
        internal System.Windows.Controls.ComboBox CBoxFonts;
        internal System.Windows.Controls.ComboBox cmbFontSizes;
        internal System.Windows.Controls.Primitives.ToggleButton btnBold;
        internal System.Windows.Controls.Primitives.ToggleButton btnItalic;
        internal System.Windows.Controls.Primitives.ToggleButton btnUnderline;
        internal GradFlash.BrushPickerDropDown ColorPicker;
        internal System.Windows.Controls.ComboBox CBoxFontColors;
        internal GradFlash.RibbonGroupInsert RibbonGroupInsert;
        internal GradFlash.RibbonGroupAsset RibbonGroupAsset;
        internal GradFlash.ThumbnailList ThumbnailList;
        internal System.Windows.Controls.Grid CardView;
        internal GradFlash.PaneView CardFrontPane;
        internal System.Windows.Media.RectangleGeometry FrontClipRect;
        internal GradFlash.CardFaceDesigner DesignerFront;
        internal GradFlash.PaneView CardBackFacePane;
        internal System.Windows.Media.RectangleGeometry BackClipRect;
        internal GradFlash.CardFaceDesigner DesignerBack;
        internal System.Windows.Controls.Border CardViewPlaceholder;
        internal System.Windows.Controls.Border CardSetPlaceholder;
        internal System.Windows.Shapes.Rectangle Curtain;
        internal System.Windows.Controls.Canvas ThumbnailStagingArea;
        private bool _contentLoaded;
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            global::System.Windows.Application.LoadComponent(this, new System.Uri("/GradFlashV1_1;component/MainContent.xaml", System.UriKind.Relative));
            StoryboardShowStorageBrowser = ((System.Windows.Media.Animation.Storyboard)(this.FindName("StoryboardShowStorageBrowser")));
            StoryboardHideStorage = ((System.Windows.Media.Animation.Storyboard)(this.FindName("StoryboardHideStorage")));
            AnimHideStorage = ((System.Windows.Media.Animation.DoubleAnimation)(this.FindName("AnimHideStorage")));
            StoryboardShowStorage = ((System.Windows.Media.Animation.Storyboard)(this.FindName("StoryboardShowStorage")));
            AnimShowStorage = ((System.Windows.Media.Animation.DoubleAnimation)(this.FindName("AnimShowStorage")));
            StoryboardCurtainIn = ((System.Windows.Media.Animation.Storyboard)(this.FindName("StoryboardCurtainIn")));
            StoryboardCurtainOut = ((System.Windows.Media.Animation.Storyboard)(this.FindName("StoryboardCurtainOut")));
            ToolBar = ((GradFlash.ToolBar)(this.FindName("ToolBar")));
            MainControl = ((System.Windows.Controls.Grid)(this.FindName("MainControl")));
            ColumnDefinitionStorage = ((System.Windows.Controls.ColumnDefinition)(this.FindName("ColumnDefinitionStorage")));
            StorageBrowser = ((GradFlash.StorageBrowser)(this.FindName("StorageBrowser")));
            GridSplitter = ((System.Windows.Controls.GridSplitter)(this.FindName("GridSplitter")));
            CardEditPanel = ((System.Windows.Controls.Grid)(this.FindName("CardEditPanel")));
            BtnPlay = ((System.Windows.Controls.Button)(this.FindName("BtnPlay")));
            BtnNewCard = ((System.Windows.Controls.Button)(this.FindName("BtnNewCard")));
            BtnMoveCardUp = ((System.Windows.Controls.Button)(this.FindName("BtnMoveCardUp")));
            BtnMoveCardDown = ((System.Windows.Controls.Button)(this.FindName("BtnMoveCardDown")));
            BtnMoveCard = ((System.Windows.Controls.Button)(this.FindName("BtnMoveCard")));
            GroupFont = ((System.Windows.Controls.HeaderedContentControl)(this.FindName("GroupFont")));
            CBoxFonts = ((System.Windows.Controls.ComboBox)(this.FindName("CBoxFonts")));
            cmbFontSizes = ((System.Windows.Controls.ComboBox)(this.FindName("cmbFontSizes")));
            btnBold = ((System.Windows.Controls.Primitives.ToggleButton)(this.FindName("btnBold")));
            btnItalic = ((System.Windows.Controls.Primitives.ToggleButton)(this.FindName("btnItalic")));
            btnUnderline = ((System.Windows.Controls.Primitives.ToggleButton)(this.FindName("btnUnderline")));
            ColorPicker = ((GradFlash.BrushPickerDropDown)(this.FindName("ColorPicker")));
            CBoxFontColors = ((System.Windows.Controls.ComboBox)(this.FindName("CBoxFontColors")));
            RibbonGroupInsert = ((GradFlash.RibbonGroupInsert)(this.FindName("RibbonGroupInsert")));
            RibbonGroupAsset = ((GradFlash.RibbonGroupAsset)(this.FindName("RibbonGroupAsset")));
            ThumbnailList = ((GradFlash.ThumbnailList)(this.FindName("ThumbnailList")));
            CardView = ((System.Windows.Controls.Grid)(this.FindName("CardView")));
            CardFrontPane = ((GradFlash.PaneView)(this.FindName("CardFrontPane")));
            FrontClipRect = ((System.Windows.Media.RectangleGeometry)(this.FindName("FrontClipRect")));
            DesignerFront = ((GradFlash.CardFaceDesigner)(this.FindName("DesignerFront")));
            CardBackFacePane = ((GradFlash.PaneView)(this.FindName("CardBackFacePane")));
            BackClipRect = ((System.Windows.Media.RectangleGeometry)(this.FindName("BackClipRect")));
            DesignerBack = ((GradFlash.CardFaceDesigner)(this.FindName("DesignerBack")));
            CardViewPlaceholder = ((System.Windows.Controls.Border)(this.FindName("CardViewPlaceholder")));
            CardSetPlaceholder = ((System.Windows.Controls.Border)(this.FindName("CardSetPlaceholder")));
            Curtain = ((System.Windows.Shapes.Rectangle)(this.FindName("Curtain")));
            ThumbnailStagingArea = ((System.Windows.Controls.Canvas)(this.FindName("ThumbnailStagingArea")));
        }
    }
}
