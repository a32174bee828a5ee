// Stand-in for Silverlight 4's System.Windows.Controls.ScrollViewer and ToolTipService, the SDK's
// GridSplitter and the Toolkit's HeaderedContentControl. They keep their properties; nothing
// scrolls, drags or pops up.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace System.Windows.Controls
{
    public sealed class ScrollViewer : ContentControl
    {
        public static readonly DependencyProperty HorizontalScrollBarVisibilityProperty =
            DependencyProperty.RegisterAttached("HorizontalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Disabled));
        public static readonly DependencyProperty VerticalScrollBarVisibilityProperty =
            DependencyProperty.RegisterAttached("VerticalScrollBarVisibility", typeof(ScrollBarVisibility), typeof(ScrollViewer), new PropertyMetadata(ScrollBarVisibility.Visible));

        public ScrollViewer()
        {
            DefaultStyleKey = typeof(ScrollViewer);
        }

        public ScrollBarVisibility HorizontalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(HorizontalScrollBarVisibilityProperty);
            set => SetValue(HorizontalScrollBarVisibilityProperty, value);
        }

        public ScrollBarVisibility VerticalScrollBarVisibility
        {
            get => (ScrollBarVisibility)GetValue(VerticalScrollBarVisibilityProperty);
            set => SetValue(VerticalScrollBarVisibilityProperty, value);
        }

        public static ScrollBarVisibility GetHorizontalScrollBarVisibility(DependencyObject element)
        {
            return (ScrollBarVisibility)element.GetValue(HorizontalScrollBarVisibilityProperty);
        }

        public static void SetHorizontalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value)
        {
            element.SetValue(HorizontalScrollBarVisibilityProperty, value);
        }

        public static ScrollBarVisibility GetVerticalScrollBarVisibility(DependencyObject element)
        {
            return (ScrollBarVisibility)element.GetValue(VerticalScrollBarVisibilityProperty);
        }

        public static void SetVerticalScrollBarVisibility(DependencyObject element, ScrollBarVisibility value)
        {
            element.SetValue(VerticalScrollBarVisibilityProperty, value);
        }
    }

    public static class ToolTipService
    {
        public static readonly DependencyProperty ToolTipProperty =
            DependencyProperty.RegisterAttached("ToolTip", typeof(object), typeof(ToolTipService), null);

        public static object GetToolTip(DependencyObject element)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            return element.GetValue(ToolTipProperty);
        }

        public static void SetToolTip(DependencyObject element, object value)
        {
            if (element == null)
                throw new ArgumentNullException(nameof(element));
            element.SetValue(ToolTipProperty, value);
        }
    }

    /// <summary>The SDK's splitter between grid columns or rows (nothing to drag without a mouse).</summary>
    public class GridSplitter : Control
    {
        public static readonly DependencyProperty ShowsPreviewProperty =
            DependencyProperty.Register("ShowsPreview", typeof(bool), typeof(GridSplitter), new PropertyMetadata(false));

        public GridSplitter()
        {
            DefaultStyleKey = typeof(GridSplitter);
        }

        public bool ShowsPreview
        {
            get => (bool)GetValue(ShowsPreviewProperty);
            set => SetValue(ShowsPreviewProperty, value);
        }
    }

    /// <summary>The Toolkit's content control with a header shown above its content.</summary>
    public class HeaderedContentControl : ContentControl
    {
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(object), typeof(HeaderedContentControl), new PropertyMetadata(null, OnHeaderPropertyChanged));
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(HeaderedContentControl), new PropertyMetadata(null, OnHeaderTemplatePropertyChanged));

        readonly ContentHost _header;

        public HeaderedContentControl()
        {
            DefaultStyleKey = typeof(HeaderedContentControl);
            _header = new ContentHost(this);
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

        /// <summary>What shows the header (the header element, or the HeaderTemplate's tree).</summary>
        internal UIElement PresentedHeader => _header.Presented;

        protected virtual void OnHeaderChanged(object oldHeader, object newHeader)
        {
        }

        protected virtual void OnHeaderTemplateChanged(DataTemplate oldHeaderTemplate, DataTemplate newHeaderTemplate)
        {
        }

        static void OnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeaderedContentControl control = (HeaderedContentControl)d;
            control._header.Update(e.OldValue, e.NewValue, control.HeaderTemplate, control.HeaderTemplate);
            control.OnHeaderChanged(e.OldValue, e.NewValue);
        }

        static void OnHeaderTemplatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            HeaderedContentControl control = (HeaderedContentControl)d;
            control._header.Update(control.Header, control.Header, (DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
            control.OnHeaderTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        internal override IEnumerable<UIElement> GetNonTemplateChildren()
        {
            var list = new List<UIElement>();
            if (_header.Presented != null)
                list.Add(_header.Presented);
            list.AddRange(base.GetNonTemplateChildren());
            return list;
        }

        internal override IEnumerable<UIElement> GetLogicalChildren()
        {
            var list = new List<UIElement>();
            if (_header.Presented != null)
                list.Add(_header.Presented);
            list.AddRange(base.GetLogicalChildren());
            return list;
        }
    }
}
