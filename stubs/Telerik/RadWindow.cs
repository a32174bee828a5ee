// Stand-in for Telerik RadControls for Silverlight's RadWindow, WindowStartupLocation and WindowClosedEventArgs:
// the window opens in a Popup (Loaded runs in its tree; GetOpenPopups lists it); ShowDialog returns at once, as in
// Silverlight; Close() closes it and raises Closed. DialogResult is only kept: Telerik's window closes on Close().
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls;

public enum WindowStartupLocation
{
    Manual,
    CenterScreen,
    CenterOwner,
}

public class WindowClosedEventArgs : EventArgs
{
    public bool? DialogResult { get; set; }
}

public class RadWindow : HeaderedContentControl
{
    Popup _popup;

    public RadWindow() => DefaultStyleKey = typeof(RadWindow);

    public WindowStartupLocation WindowStartupLocation { get; set; }
    public bool? DialogResult { get; set; }
    internal bool IsOpen => _popup?.IsOpen == true;
    internal bool IsModal { get; private set; }

    public event EventHandler<WindowClosedEventArgs> Closed;

    public void Show() => Open(false);

    public void ShowDialog() => Open(true);

    void Open(bool modal)
    {
        IsModal = modal;
        (_popup ??= new Popup { Child = this }).IsOpen = true;
    }

    public void Close()
    {
        if (!IsOpen)
            return;
        _popup.IsOpen = false;
        Closed?.Invoke(this, new WindowClosedEventArgs { DialogResult = DialogResult });
    }
}
