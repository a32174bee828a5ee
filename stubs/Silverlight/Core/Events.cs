// Stand-in for Silverlight 4's routed event types in System.Windows: RoutedEvent, RoutedEventArgs,
// SizeChangedEventArgs, RoutedPropertyChangedEventArgs<T>, DragEventArgs, IDataObject, DataObject,
// DataFormats, and their handler delegates.
namespace System.Windows;

public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);
public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);
public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);
public delegate void DragEventHandler(object sender, DragEventArgs e);

public sealed class RoutedEvent
{
    internal RoutedEvent() { }
}

public class RoutedEventArgs : EventArgs
{
    public object OriginalSource { get; internal set; }
}

/// <summary>
/// Silverlight's SizeChangedEventArgs also carries PreviousSize, which this stub does not.
/// </summary>
public sealed class SizeChangedEventArgs : RoutedEventArgs
{
    internal SizeChangedEventArgs(Size newSize) => NewSize = newSize;

    public Size NewSize { get; }
}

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

/// <summary>
/// Silverlight's DragEventArgs also has GetPosition, which this stub does not; it carries only the
/// data and Handled.
/// </summary>
public sealed class DragEventArgs : RoutedEventArgs
{
    internal DragEventArgs(IDataObject data) => Data = data;

    public IDataObject Data { get; }
    public bool Handled { get; set; }
}

public interface IDataObject
{
    object GetData(string format);
}

// What a drop hands over, in one format (e.g. DataFormats.FileDrop with a FileInfo[]).
public sealed class DataObject : IDataObject
{
    readonly string _format;
    readonly object _data;

    public DataObject(string format, object data)
    {
        _format = format;
        _data = data;
    }

    public object GetData(string format) => format == _format ? _data : null;
}

public static class DataFormats
{
    public static readonly string FileDrop = "FileDrop";
}
