// Stand-in for Silverlight 4's System.Windows.Input: Key, KeyEventArgs, MouseButtonEventArgs,
// Cursor, Cursors. No device is read: the host and tests raise
// input through UIElement's internal Raise* methods.
namespace System.Windows.Input;

public enum Key
{
    Enter = 3, Ctrl = 5, Escape = 8, Left = 14, Up = 15, Right = 16, Down = 17, Delete = 19,
    C = 32, E = 34, F = 35, G = 36, M = 42, O = 44, W = 52,
}

public delegate void KeyEventHandler(object sender, KeyEventArgs e);
public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

public sealed class KeyEventArgs : RoutedEventArgs
{
    internal KeyEventArgs(Key key) => Key = key;

    public Key Key { get; }
    public bool Handled { get; set; }
}

public sealed class MouseButtonEventArgs : RoutedEventArgs
{
    readonly Point _position;

    internal MouseButtonEventArgs(Point position) => _position = position;

    public bool Handled { get; set; }

    // The position was given in root coordinates.
    public Point GetPosition(UIElement relativeTo)
    {
        Point offset = relativeTo?.OffsetFromRoot() ?? new Point();
        return new Point(_position.X - offset.X, _position.Y - offset.Y);
    }
}

public sealed class Cursor
{
    internal Cursor() { }
}

public static class Cursors
{
    public static Cursor Hand { get; } = new Cursor();
}
