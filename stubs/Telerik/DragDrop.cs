// Stand-in for Telerik RadControls for Silverlight's drag and drop: RadDragAndDropManager (attached AllowDrop; the
// attached DragQuery/DragInfo/DropQuery/DropInfo events kept on the element by Add...Handler;
// GenerateVisualCue), DragVisualCue, DragDropOptions, the event arguments and handlers, DragStatus. A drag needs a
// mouse, so nothing starts one: the internal DoDragDrop tells of a drag from a source to a destination at a point
// and runs the handlers in Telerik's order; each event bubbles from its element to the parents until Handled.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.DragDrop;

public enum DragStatus
{
    DragQuery = 1,
    DragInProgress,
    DragComplete,
    DragCancel,
    DropDestinationQuery,
    DropSourceQuery,
    DropPossible,
    DropImpossible,
    DropComplete,
    DropCancel,
}

public class DragDropOptions
{
    public FrameworkElement Source { get; set; }
    public FrameworkElement Destination { get; set; }
    public object Payload { get; set; }
    public object DragCue { get; set; }
    public DragStatus Status { get; set; }
    public Point CurrentDragPoint { get; set; }
}

public class RadRoutedEventArgs : RoutedEventArgs
{
    public bool Handled { get; set; }
}

public class DragDropEventArgs : RadRoutedEventArgs
{
    internal DragDropEventArgs(DragDropOptions options, object source)
    {
        Options = options;
        OriginalSource = source;
    }

    public DragDropOptions Options { get; }
}

public class DragDropQueryEventArgs : DragDropEventArgs
{
    internal DragDropQueryEventArgs(DragDropOptions options, object source) : base(options, source)
    {
    }

    public bool? QueryResult { get; set; }
}

public delegate void DragDropEventHandler(object sender, DragDropEventArgs e);

public delegate void DragDropQueryEventHandler(object sender, DragDropQueryEventArgs e);

public class DragVisualCue : ContentControl
{
}

public static class RadDragAndDropManager
{
    public static readonly DependencyProperty AllowDropProperty = DependencyProperty.Reg<bool>();

    enum Kind
    {
        DragQuery,
        DragInfo,
        DropQuery,
        DropInfo,
    }

    static readonly ConditionalWeakTable<DependencyObject, Dictionary<Kind, List<Delegate>>> _handlers = new();

    public static bool GetAllowDrop(DependencyObject obj) => (bool)obj.GetValue(AllowDropProperty);
    public static void SetAllowDrop(DependencyObject obj, bool value) => obj.SetValue(AllowDropProperty, value);

    public static void AddDragQueryHandler(DependencyObject target, DragDropQueryEventHandler handler) => List(target, Kind.DragQuery).Add(handler);
    public static void AddDragInfoHandler(DependencyObject target, DragDropEventHandler handler) => List(target, Kind.DragInfo).Add(handler);
    public static void AddDropQueryHandler(DependencyObject target, DragDropQueryEventHandler handler) => List(target, Kind.DropQuery).Add(handler);
    public static void AddDropInfoHandler(DependencyObject target, DragDropEventHandler handler) => List(target, Kind.DropInfo).Add(handler);

    static List<Delegate> List(DependencyObject target, Kind kind)
    {
        var lists = _handlers.GetValue(target, _ => new());
        return lists.TryGetValue(kind, out var list) ? list : lists[kind] = new();
    }

    public static DragVisualCue GenerateVisualCue(FrameworkElement source) => new DragVisualCue();

    // A drag as a mouse makes it, pressed on source, released at point over destination: DragQuery (DragQuery) and,
    // if allowed, DragInfo (DragInProgress) on the source; DropQuery (DropDestinationQuery) on the destination (when
    // it or a parent has AllowDrop); DragQuery (DropSourceQuery) on the source; DropInfo (DropPossible/Impossible,
    // then DropComplete/Cancel) on the destination; DragInfo (DragComplete/Cancel) on the source. True when dropped.
    internal static bool DoDragDrop(FrameworkElement source, FrameworkElement destination, Point point)
    {
        var options = new DragDropOptions { Source = source, CurrentDragPoint = point };
        if (!Query(source, Kind.DragQuery, options, DragStatus.DragQuery))
            return false;
        Info(source, Kind.DragInfo, options, DragStatus.DragInProgress);
        bool possible = false;
        if (destination != null && Route(destination).Any(GetAllowDrop))
        {
            options.Destination = destination;
            possible = Query(destination, Kind.DropQuery, options, DragStatus.DropDestinationQuery) && Query(source, Kind.DragQuery, options, DragStatus.DropSourceQuery);
            Info(destination, Kind.DropInfo, options, possible ? DragStatus.DropPossible : DragStatus.DropImpossible);
            Info(destination, Kind.DropInfo, options, possible ? DragStatus.DropComplete : DragStatus.DropCancel);
        }
        Info(source, Kind.DragInfo, options, possible ? DragStatus.DragComplete : DragStatus.DragCancel);
        return possible;
    }

    static IEnumerable<DependencyObject> Route(DependencyObject start)
    {
        for (DependencyObject d = start; d != null; d = VisualTreeHelper.GetParent(d))
            yield return d;
    }

    static bool Query(FrameworkElement start, Kind kind, DragDropOptions options, DragStatus status)
    {
        options.Status = status;
        var args = new DragDropQueryEventArgs(options, start);
        Raise(start, kind, args, (h, d) => ((DragDropQueryEventHandler)h)(d, args));
        return args.QueryResult == true;
    }

    static void Info(FrameworkElement start, Kind kind, DragDropOptions options, DragStatus status)
    {
        options.Status = status;
        var args = new DragDropEventArgs(options, start);
        Raise(start, kind, args, (h, d) => ((DragDropEventHandler)h)(d, args));
    }

    static void Raise(FrameworkElement start, Kind kind, DragDropEventArgs args, Action<Delegate, DependencyObject> call)
    {
        foreach (DependencyObject d in Route(start))
        {
            if (_handlers.TryGetValue(d, out var lists) && lists.TryGetValue(kind, out var list))
                list.ToList().ForEach(h => call(h, d));
            if (args.Handled)
                return;
        }
    }
}
