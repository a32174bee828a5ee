// Stand-in for Telerik RadControls for Silverlight's RadWindow, WindowStartupLocation and WindowClosedEventArgs:
// the window opens in a Popup (Loaded runs in its tree; GetOpenPopups lists it); ShowDialog returns at once, as in
// Silverlight; Close() closes it and raises Closed. DialogResult is only kept: Telerik's window closes on Close().
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls;

public enum WindowStartupLocation
{
    CenterScreen = 1,
}

public class WindowClosedEventArgs : EventArgs
{
}

public class RadWindow : HeaderedContentControl
{
    Popup _popup;

    public WindowStartupLocation WindowStartupLocation { get; set; }
    public bool? DialogResult { get; set; }

    public event EventHandler<WindowClosedEventArgs> Closed;

    public void ShowDialog() => (_popup ??= new Popup { Child = this }).IsOpen = true;

    public void Close()
    {
        _popup.IsOpen = false;
        Closed?.Invoke(this, new WindowClosedEventArgs());
    }
}
