// Stand-in for the Silverlight 4 SDK's ChildWindow: Show() opens it in a Popup (Loaded runs in its tree;
// VisualTreeHelper.GetOpenPopups and the internal OpenWindows hold it while open); a new DialogResult closes it;
// Close() raises Closing (no handler here cancels), then closes it and raises Closed through OnClosed. Nothing is drawn.
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls;

public class ChildWindow : ContentControl
{
    internal static readonly List<ChildWindow> OpenWindows = new();

    Popup _popup;
    bool? _result;

    public object Title { get; set; }

    public bool? DialogResult
    {
        get => _result;
        set
        {
            if (_result == value)
                return;
            _result = value;
            Close();
        }
    }

    public event EventHandler<CancelEventArgs> Closing;
    public event EventHandler Closed;

    public void Show()
    {
        if (OpenWindows.Contains(this))
            return;
        // A window shown again starts without a result.
        _result = null;
        OpenWindows.Add(this);
        (_popup ??= new Popup { Child = this }).IsOpen = true;
    }

    public void Close()
    {
        Closing?.Invoke(this, new CancelEventArgs());
        if (OpenWindows.Remove(this))
        {
            _popup.IsOpen = false;
            OnClosed(EventArgs.Empty);
        }
    }

    protected virtual void OnClosed(EventArgs e) => Closed?.Invoke(this, e);
}
