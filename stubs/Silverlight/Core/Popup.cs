// Stand-in for Silverlight 4's System.Windows.Controls.Primitives.Popup: an open popup is a root of
// the live tree (opening it raises Loaded in its child's subtree) and is listed by
// VisualTreeHelper.GetOpenPopups until it closes.
using System.Collections.Generic;
using System.Windows.Markup;

namespace System.Windows.Controls.Primitives;

[ContentProperty("Child")]
public sealed class Popup : FrameworkElement
{
    internal static readonly List<Popup> OpenPopups = new();

    UIElement _child;
    bool _isOpen;

    // The child's parent is the popup; it is shown (live) while the popup is open (set before opening).
    public UIElement Child
    {
        get => _child;
        set
        {
            ClearParent(_child, this);
            _child = value;
            value.ParentNode = this;
            value.OnParentChanged();
        }
    }

    public bool IsOpen
    {
        get => _isOpen;
        set
        {
            if (_isOpen == value)
                return;
            _isOpen = value;
            lock (OpenPopups)
                if (value)
                    OpenPopups.Add(this);
                else
                    OpenPopups.Remove(this);
            if (value)
                _child?.EnterLiveTree();
            else
                _child?.LeaveLiveTree();
        }
    }

    internal override IEnumerable<UIElement> GetVisualChildren() => _isOpen && _child != null ? new[] { _child } : Array.Empty<UIElement>();
}
