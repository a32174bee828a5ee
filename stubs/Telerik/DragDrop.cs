// Stand-in for Telerik RadControls for Silverlight's drag and drop:
// Telerik.Windows.Controls.DragDrop.RadDragAndDropManager (the attached AllowDrop and AllowDrag
// properties, the attached DragQuery/DragInfo/DropQuery/DropInfo events kept on the element
// through Add/Remove...Handler, GenerateVisualCue), DragVisualCue, DragDropOptions, the event
// arguments, their handler delegates, and DragStatus. A drag needs a mouse, so nothing starts one
// by itself: the internal DoDragDrop tells the manager of a drag from a source to a destination at
// a point, and the handlers run in the order Telerik runs them. The events are routed: raised on
// the source or destination, they bubble to its parents until one is Handled.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.DragDrop
{
    public enum DragStatus
    {
        None = 0,
        DragQuery = 1,
        DragInProgress = 2,
        DragComplete = 3,
        DragCancel = 4,
        DropDestinationQuery = 5,
        DropSourceQuery = 6,
        DropPossible = 7,
        DropImpossible = 8,
        DropComplete = 9,
        DropCancel = 10,
    }

    /// <summary>What a drag carries and where it is, shared by every event of one drag.</summary>
    public class DragDropOptions
    {
        public FrameworkElement Source { get; set; }

        public FrameworkElement Destination { get; set; }

        public object Payload { get; set; }

        public object DragCue { get; set; }

        public object ArrowCue { get; set; }

        public DragStatus Status { get; set; }

        /// <summary>The mouse position, relative to the root.</summary>
        public Point CurrentDragPoint { get; set; }

        /// <summary>Where the drag started within the source.</summary>
        public Point RelativeDragPoint { get; set; }
    }

    public class RadRoutedEventArgs : RoutedEventArgs
    {
        public bool Handled { get; set; }
    }

    public class DragDropEventArgs : RadRoutedEventArgs
    {
        internal DragDropEventArgs(DragDropOptions options)
        {
            Options = options;
        }

        public DragDropOptions Options { get; }
    }

    public class DragDropQueryEventArgs : DragDropEventArgs
    {
        internal DragDropQueryEventArgs(DragDropOptions options) : base(options)
        {
        }

        /// <summary>The handlers' answer: true allows, false refuses, null leaves it undecided (refused).</summary>
        public bool? QueryResult { get; set; }
    }

    public delegate void DragDropEventHandler(object sender, DragDropEventArgs e);

    public delegate void DragDropQueryEventHandler(object sender, DragDropQueryEventArgs e);

    /// <summary>The content shown under the mouse while dragging.</summary>
    public class DragVisualCue : ContentControl
    {
        public DragVisualCue()
        {
            DefaultStyleKey = typeof(DragVisualCue);
        }
    }

    public static class RadDragAndDropManager
    {
        public static readonly DependencyProperty AllowDropProperty =
            DependencyProperty.RegisterAttached("AllowDrop", typeof(bool), typeof(RadDragAndDropManager), new PropertyMetadata(false));
        public static readonly DependencyProperty AllowDragProperty =
            DependencyProperty.RegisterAttached("AllowDrag", typeof(bool), typeof(RadDragAndDropManager), new PropertyMetadata(false));

        /// <summary>The handlers attached to each element, by event.</summary>
        sealed class Handlers
        {
            internal readonly List<DragDropQueryEventHandler> DragQuery = new List<DragDropQueryEventHandler>();
            internal readonly List<DragDropEventHandler> DragInfo = new List<DragDropEventHandler>();
            internal readonly List<DragDropQueryEventHandler> DropQuery = new List<DragDropQueryEventHandler>();
            internal readonly List<DragDropEventHandler> DropInfo = new List<DragDropEventHandler>();
        }

        static readonly ConditionalWeakTable<DependencyObject, Handlers> _handlers = new ConditionalWeakTable<DependencyObject, Handlers>();

        /// <summary>True while a drag told through DoDragDrop runs.</summary>
        public static bool IsDragging { get; private set; }

        public static bool GetAllowDrop(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDropProperty);
        }

        public static void SetAllowDrop(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDropProperty, value);
        }

        public static bool GetAllowDrag(DependencyObject obj)
        {
            return (bool)obj.GetValue(AllowDragProperty);
        }

        public static void SetAllowDrag(DependencyObject obj, bool value)
        {
            obj.SetValue(AllowDragProperty, value);
        }

        public static void AddDragQueryHandler(DependencyObject target, DragDropQueryEventHandler handler)
        {
            Of(target).DragQuery.Add(handler);
        }

        public static void RemoveDragQueryHandler(DependencyObject target, DragDropQueryEventHandler handler)
        {
            Of(target).DragQuery.Remove(handler);
        }

        public static void AddDragInfoHandler(DependencyObject target, DragDropEventHandler handler)
        {
            Of(target).DragInfo.Add(handler);
        }

        public static void RemoveDragInfoHandler(DependencyObject target, DragDropEventHandler handler)
        {
            Of(target).DragInfo.Remove(handler);
        }

        public static void AddDropQueryHandler(DependencyObject target, DragDropQueryEventHandler handler)
        {
            Of(target).DropQuery.Add(handler);
        }

        public static void RemoveDropQueryHandler(DependencyObject target, DragDropQueryEventHandler handler)
        {
            Of(target).DropQuery.Remove(handler);
        }

        public static void AddDropInfoHandler(DependencyObject target, DragDropEventHandler handler)
        {
            Of(target).DropInfo.Add(handler);
        }

        public static void RemoveDropInfoHandler(DependencyObject target, DragDropEventHandler handler)
        {
            Of(target).DropInfo.Remove(handler);
        }

        static Handlers Of(DependencyObject target)
        {
            if (target == null)
                throw new ArgumentNullException(nameof(target));
            return _handlers.GetValue(target, _ => new Handlers());
        }

        /// <summary>A cue for dragging the element (its content is set by the caller).</summary>
        public static DragVisualCue GenerateVisualCue(FrameworkElement source)
        {
            return new DragVisualCue();
        }

        public static DragVisualCue GenerateVisualCue()
        {
            return new DragVisualCue();
        }

        /// <summary>
        /// Tells the manager of a drag, as a mouse would make it: pressed on source, moved to point
        /// over destination, released there. Runs DragQuery (DragQuery) on the source; when allowed,
        /// DragInfo (DragInProgress) on the source; DropQuery (DropDestinationQuery) on the
        /// destination; DragQuery (DropSourceQuery) on the source; DropInfo (DropPossible or
        /// DropImpossible) on the destination; then on release DropInfo (DropComplete or
        /// DropCancel) on the destination and DragInfo (DragComplete or DragCancel) on the source.
        /// A destination without AllowDrop on it or a parent takes no drop. Returns true when the
        /// drop completed.
        /// </summary>
        internal static bool DoDragDrop(FrameworkElement source, FrameworkElement destination, Point point)
        {
            if (source == null)
                throw new ArgumentNullException(nameof(source));
            var options = new DragDropOptions
            {
                Source = source,
                CurrentDragPoint = point,
                RelativeDragPoint = new Point(),
                Status = DragStatus.DragQuery,
            };
            IsDragging = true;
            try
            {
                var dragQuery = new DragDropQueryEventArgs(options) { OriginalSource = source };
                RaiseQuery(source, dragQuery, h => h.DragQuery);
                if (dragQuery.QueryResult != true)
                    return false;

                options.Status = DragStatus.DragInProgress;
                RaiseInfo(source, new DragDropEventArgs(options) { OriginalSource = source }, h => h.DragInfo);

                bool possible = false;
                FrameworkElement dropTarget = destination != null && AcceptsDrops(destination) ? destination : null;
                if (dropTarget != null)
                {
                    options.Destination = dropTarget;
                    options.Status = DragStatus.DropDestinationQuery;
                    var dropQuery = new DragDropQueryEventArgs(options) { OriginalSource = dropTarget };
                    RaiseQuery(dropTarget, dropQuery, h => h.DropQuery);
                    if (dropQuery.QueryResult == true)
                    {
                        options.Status = DragStatus.DropSourceQuery;
                        var sourceQuery = new DragDropQueryEventArgs(options) { OriginalSource = source };
                        RaiseQuery(source, sourceQuery, h => h.DragQuery);
                        possible = sourceQuery.QueryResult == true;
                    }
                    options.Status = possible ? DragStatus.DropPossible : DragStatus.DropImpossible;
                    RaiseInfo(dropTarget, new DragDropEventArgs(options) { OriginalSource = dropTarget }, h => h.DropInfo);

                    options.Status = possible ? DragStatus.DropComplete : DragStatus.DropCancel;
                    RaiseInfo(dropTarget, new DragDropEventArgs(options) { OriginalSource = dropTarget }, h => h.DropInfo);
                }

                options.Status = possible ? DragStatus.DragComplete : DragStatus.DragCancel;
                RaiseInfo(source, new DragDropEventArgs(options) { OriginalSource = source }, h => h.DragInfo);
                return possible;
            }
            finally
            {
                IsDragging = false;
            }
        }

        /// <summary>True when the element or a parent has RadDragAndDropManager.AllowDrop.</summary>
        static bool AcceptsDrops(DependencyObject element)
        {
            for (DependencyObject d = element; d != null; d = VisualTreeHelper.GetParent(d))
                if (GetAllowDrop(d))
                    return true;
            return false;
        }

        static IEnumerable<DependencyObject> Route(DependencyObject start)
        {
            for (DependencyObject d = start; d != null; d = VisualTreeHelper.GetParent(d))
                yield return d;
        }

        static void RaiseQuery(DependencyObject start, DragDropQueryEventArgs args, Func<Handlers, List<DragDropQueryEventHandler>> pick)
        {
            foreach (DependencyObject d in Route(start))
            {
                Handlers handlers;
                if (!_handlers.TryGetValue(d, out handlers))
                    continue;
                foreach (DragDropQueryEventHandler handler in pick(handlers).ToArray())
                    handler(d, args);
                if (args.Handled)
                    return;
            }
        }

        static void RaiseInfo(DependencyObject start, DragDropEventArgs args, Func<Handlers, List<DragDropEventHandler>> pick)
        {
            foreach (DependencyObject d in Route(start))
            {
                Handlers handlers;
                if (!_handlers.TryGetValue(d, out handlers))
                    continue;
                foreach (DragDropEventHandler handler in pick(handlers).ToArray())
                    handler(d, args);
                if (args.Handled)
                    return;
            }
        }
    }
}
