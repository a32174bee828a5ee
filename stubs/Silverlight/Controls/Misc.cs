// Stand-in for Silverlight 4's ScrollViewer and ToolTipService, the SDK's GridSplitter and the Toolkit's
// HeaderedContentControl: they keep their settings; nothing scrolls, drags or pops up.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Controls;

public sealed class ScrollViewer : ContentControl
{
}

public sealed class GridSplitter : Control
{
}

// Nothing pops up, so the tip is not kept.
public static class ToolTipService
{
    public static void SetToolTip(DependencyObject element, object value)
    {
    }
}

// Header and HeaderTemplate are dependency properties: templates bind to them.
public class HeaderedContentControl : ContentControl
{
    public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(object), typeof(HeaderedContentControl),
        new PropertyMetadata(null, (d, e) => ((HeaderedContentControl)d).UpdateHeader(e.OldValue)));
    public static readonly DependencyProperty HeaderTemplateProperty = DependencyProperty.Register("HeaderTemplate", typeof(DataTemplate), typeof(HeaderedContentControl),
        new PropertyMetadata(null, (d, e) => ((HeaderedContentControl)d).UpdateHeader(((HeaderedContentControl)d).Header)));

    readonly ContentHost _header;

    public HeaderedContentControl() => _header = new ContentHost(this);

    public object Header { get => GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
    public DataTemplate HeaderTemplate { get => (DataTemplate)GetValue(HeaderTemplateProperty); set => SetValue(HeaderTemplateProperty, value); }

    void UpdateHeader(object oldHeader) => _header.Update(oldHeader, Header, HeaderTemplate);

    internal override IEnumerable<UIElement> GetLogicalChildren() => _header.Presented == null ? base.GetLogicalChildren() : new[] { _header.Presented }.Concat(base.GetLogicalChildren());
}
