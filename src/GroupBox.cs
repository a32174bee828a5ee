/*
 * Draws a header-labelled content box whose template provides three named parts: a ClipRegion
 * geometry, a GapRegion geometry and a HeaderPresenter. After OnApplyTemplate stores these parts,
 * two size handlers keep the geometries current. The clip rectangle follows the control's own
 * size, and the gap rectangle follows the header's size. Header and HeaderTemplate are dependency
 * properties that the template reads to fill the header.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GradFlash
{
    public class GroupBox : ContentControl
    {
        private RectangleGeometry _clipRegion;
        private RectangleGeometry _gapRegion;
        private ContentControl _headerPresenter;

        public GroupBox()
        {
            // Tells the platform to look up the default style, and with it the template, keyed by
            // this type.
            DefaultStyleKey = typeof(GroupBox);
            // The handler writes to _clipRegion, which is assigned only in OnApplyTemplate.
            SizeChanged += GroupBox_SizeChanged;
        }

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", 
                                                                                               typeof(object), 
                                                                                               typeof(GroupBox), 
                                                                                               null);

        public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", 
                                                                                                       typeof(DataTemplate), 
                                                                                                       typeof(GroupBox), 
                                                                                                       null);

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The direct casts throw if a named part has another type, and a missing
            // HeaderPresenter fails at the SizeChanged subscription.
            _clipRegion = (RectangleGeometry)GetTemplateChild("ClipRegion");
            _gapRegion = (RectangleGeometry)GetTemplateChild("GapRegion");
            _headerPresenter = (ContentControl)GetTemplateChild("HeaderPresenter");
            _headerPresenter.SizeChanged += _headerPresenter_SizeChanged;
            _headerPresenter.IsTabStop = false;
            // Neither the header nor the box itself takes keyboard focus, so tabbing reaches only
            // the content's own controls.
            base.IsTabStop = false;
        }

        public object Header
        {
            get => GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }

        public DataTemplate HeaderTemplate
        {
            get => (DataTemplate)GetValue(HeaderTemplateProperty);
            set => SetValue(HeaderTemplateProperty, value);
        }

        private void GroupBox_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Sets the clip rectangle to span the whole control from its top-left corner, e.g.
            // 200x100 gives (0,0,200,100).
            this._clipRegion.Rect = new Rect(new Point(0.0, 0.0), e.NewSize);

        }

        private void _headerPresenter_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Shifts the gap right by the header's left margin and sizes it to the header, e.g.
            // margin 10 and header 60x20 give (10,0,60,20).
            this._gapRegion.Rect = new Rect(new Point(this._headerPresenter.Margin.Left, 0.0), e.NewSize);
        }
    }
}
