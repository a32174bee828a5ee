// Stand-in for Silverlight 4's routed event arguments and input types: System.Windows.RoutedEventArgs,
// SizeChangedEventArgs, DragEventArgs, IDataObject, DataObject, DataFormats,
// RoutedPropertyChangedEventArgs<T>, and System.Windows.Input's Key, ModifierKeys, Keyboard,
// KeyEventArgs, MouseEventArgs, MouseButtonEventArgs, Cursor, Cursors. No device is read: the host
// and tests raise input through UIElement's internal Raise* methods.
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public RoutedEventArgs()
        {
        }

        public object OriginalSource { get; internal set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public sealed class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize)
        {
            PreviousSize = previousSize;
            NewSize = newSize;
        }

        public Size NewSize { get; }
        public Size PreviousSize { get; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public T NewValue { get; }
        public T OldValue { get; }
    }

    public delegate void DragEventHandler(object sender, DragEventArgs e);

    public sealed class DragEventArgs : RoutedEventArgs
    {
        Point _position;

        internal DragEventArgs(IDataObject data, Point position)
        {
            Data = data;
            _position = position;
        }

        public IDataObject Data { get; }
        public bool Handled { get; set; }

        public Point GetPosition(UIElement relativeTo)
        {
            return MouseEventArgs.Relative(_position, relativeTo);
        }
    }

    public interface IDataObject
    {
        object GetData(string format);
    }

    /// <summary>Holds data in one format, as a drop hands it over (e.g. DataFormats.FileDrop and a FileInfo[]).</summary>
    public sealed class DataObject : IDataObject
    {
        readonly string _format;
        readonly object _data;

        public DataObject(string format, object data)
        {
            _format = format;
            _data = data;
        }

        public object GetData(string format)
        {
            return format == _format ? _data : null;
        }
    }

    public static class DataFormats
    {
        public static readonly string FileDrop = "FileDrop";
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        None = 0, Back = 1, Tab = 2, Enter = 3, Shift = 4, Ctrl = 5, Alt = 6, CapsLock = 7, Escape = 8,
        Space = 9, PageUp = 10, PageDown = 11, End = 12, Home = 13, Left = 14, Up = 15, Right = 16,
        Down = 17, Insert = 18, Delete = 19,
        D0 = 20, D1 = 21, D2 = 22, D3 = 23, D4 = 24, D5 = 25, D6 = 26, D7 = 27, D8 = 28, D9 = 29,
        A = 30, B = 31, C = 32, D = 33, E = 34, F = 35, G = 36, H = 37, I = 38, J = 39, K = 40, L = 41,
        M = 42, N = 43, O = 44, P = 45, Q = 46, R = 47, S = 48, T = 49, U = 50, V = 51, W = 52, X = 53,
        Y = 54, Z = 55,
        F1 = 56, F2 = 57, F3 = 58, F4 = 59, F5 = 60, F6 = 61, F7 = 62, F8 = 63, F9 = 64, F10 = 65,
        F11 = 66, F12 = 67,
        NumPad0 = 68, NumPad1 = 69, NumPad2 = 70, NumPad3 = 71, NumPad4 = 72, NumPad5 = 73,
        NumPad6 = 74, NumPad7 = 75, NumPad8 = 76, NumPad9 = 77,
        Multiply = 78, Add = 79, Subtract = 80, Decimal = 81, Divide = 82,
        Unknown = 255,
    }

    [Flags]
    public enum ModifierKeys
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8,
        Apple = 8,
    }

    public static class Keyboard
    {
        /// <summary>No keyboard is attached; input raised by the host may set this.</summary>
        public static ModifierKeys Modifiers { get; internal set; }
    }

    public delegate void KeyEventHandler(object sender, KeyEventArgs e);

    public sealed class KeyEventArgs : RoutedEventArgs
    {
        internal KeyEventArgs(Key key)
        {
            Key = key;
        }

        public Key Key { get; }
        public bool Handled { get; set; }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
        readonly Point _position;

        internal MouseEventArgs(Point position)
        {
            _position = position;
        }

        /// <summary>The position is given relative to the element the input was raised on.</summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return Relative(_position, relativeTo);
        }

        internal UIElement Origin { get; set; }

        internal static Point Relative(Point rootPosition, UIElement relativeTo)
        {
            if (relativeTo == null)
                return rootPosition;
            Point offset = relativeTo.OffsetFromRoot();
            return new Point(rootPosition.X - offset.X, rootPosition.Y - offset.Y);
        }
    }

    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseButtonEventArgs : MouseEventArgs
    {
        internal MouseButtonEventArgs(Point position)
            : base(position)
        {
        }

        public bool Handled { get; set; }
    }

    public sealed class Cursor
    {
        internal Cursor(string name)
        {
            Name = name;
        }

        internal string Name { get; }

        public override string ToString() => Name;
    }

    public static class Cursors
    {
        public static Cursor Hand { get; } = new Cursor("Hand");
    }
}
