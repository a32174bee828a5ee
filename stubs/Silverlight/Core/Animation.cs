// Stand-in for Silverlight 4's System.Windows.Media.Animation: Timeline, TimelineCollection,
// Storyboard (TargetName/TargetProperty attached), DoubleAnimation, and
// System.Windows.VisualStateManager, VisualStateGroup, VisualState. No time passes: Begin puts each
// animation's final value on its target at once (held until Stop, above local values, as Silverlight
// holds an animation's end) and raises Completed.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

namespace System.Windows.Media.Animation
{
    public abstract class Timeline : DependencyObject
    {
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(Duration), typeof(Timeline), new PropertyMetadata(Duration.Automatic));

        public Duration Duration
        {
            get => (Duration)GetValue(DurationProperty);
            set => SetValue(DurationProperty, value);
        }

        public event EventHandler Completed;

        internal void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }
    }

    public sealed class TimelineCollection : PresentationFrameworkCollection<Timeline>
    {
    }

    public sealed class DoubleAnimation : Timeline
    {
        public static readonly DependencyProperty FromProperty =
            DependencyProperty.Register("From", typeof(double?), typeof(DoubleAnimation), null);
        public static readonly DependencyProperty ToProperty =
            DependencyProperty.Register("To", typeof(double?), typeof(DoubleAnimation), null);

        public double? From
        {
            get => (double?)GetValue(FromProperty);
            set => SetValue(FromProperty, value);
        }

        public double? To
        {
            get => (double?)GetValue(ToProperty);
            set => SetValue(ToProperty, value);
        }

        /// <summary>The value the animation ends on: To, else From, else the base value.</summary>
        internal object FinalValue(object baseValue)
        {
            return To ?? From ?? baseValue;
        }
    }

    [ContentProperty("Children")]
    public sealed class Storyboard : Timeline
    {
        public static readonly DependencyProperty TargetNameProperty =
            DependencyProperty.RegisterAttached("TargetName", typeof(string), typeof(Storyboard), null);
        public static readonly DependencyProperty TargetPropertyProperty =
            DependencyProperty.RegisterAttached("TargetProperty", typeof(PropertyPath), typeof(Storyboard), null);

        static readonly Dictionary<(DependencyObject, DependencyProperty), Storyboard> Holders = new Dictionary<(DependencyObject, DependencyProperty), Storyboard>();

        readonly List<(DependencyObject, DependencyProperty)> _held = new List<(DependencyObject, DependencyProperty)>();

        public Storyboard()
        {
            Children = new TimelineCollection();
        }

        public TimelineCollection Children { get; }

        public static string GetTargetName(Timeline element) => (string)element.GetValue(TargetNameProperty);
        public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);
        public static PropertyPath GetTargetProperty(Timeline element) => (PropertyPath)element.GetValue(TargetPropertyProperty);
        public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);

        /// <summary>Applies every animation's final value and raises Completed (children first).</summary>
        public void Begin()
        {
            Begin(null, null);
        }

        void Begin(string inheritedName, PropertyPath inheritedPath)
        {
            string name = GetTargetName(this) ?? inheritedName;
            PropertyPath path = GetTargetProperty(this) ?? inheritedPath;
            foreach (Timeline child in new List<Timeline>(Children))
            {
                Storyboard nested = child as Storyboard;
                if (nested != null)
                {
                    nested.Begin(name, path);
                    continue;
                }
                Apply(child, GetTargetName(child) ?? name, GetTargetProperty(child) ?? path);
            }
            foreach (Timeline child in new List<Timeline>(Children))
                if (!(child is Storyboard))
                    child.RaiseCompleted();
            RaiseCompleted();
        }

        void Apply(Timeline animation, string targetName, PropertyPath path)
        {
            NameScope scope = animation.MemberScope ?? MemberScope;
            DependencyObject target = scope?.Find(targetName) as DependencyObject;
            if (target == null)
                throw new InvalidOperationException("Cannot resolve TargetName " + targetName + ".");
            if (path == null)
                throw new InvalidOperationException("Storyboard animation has no TargetProperty.");
            List<string> segments = path.Segments();
            object owner = target;
            for (int i = 0; i < segments.Count - 1 && owner != null; i++)
            {
                bool found;
                owner = BindingPath.GetMember(owner, segments[i], out found);
                if (!found)
                    owner = null;
            }
            DependencyObject d = owner as DependencyObject;
            DependencyProperty dp = d == null || segments.Count == 0 ? null : BindingPath.FindProperty(d, segments[segments.Count - 1]);
            if (dp == null)
                throw new InvalidOperationException("Cannot resolve TargetProperty " + path.Path + " on " + target.GetType().Name + ".");
            DoubleAnimation doubleAnimation = animation as DoubleAnimation;
            if (doubleAnimation == null)
                return;
            d.SetAnimatedValue(dp, doubleAnimation.FinalValue(d.GetValue(dp)), true);
            lock (Holders)
                Holders[(d, dp)] = this;
            if (!_held.Contains((d, dp)))
                _held.Add((d, dp));
        }

        /// <summary>Drops the values this storyboard holds, so the targets show their own values again.</summary>
        public void Stop()
        {
            foreach ((DependencyObject d, DependencyProperty dp) in _held)
            {
                Storyboard holder;
                lock (Holders)
                {
                    if (!Holders.TryGetValue((d, dp), out holder) || holder != this)
                        continue;
                    Holders.Remove((d, dp));
                }
                d.SetAnimatedValue(dp, null, false);
            }
            _held.Clear();
        }
    }
}

namespace System.Windows
{
    [ContentProperty("Storyboard")]
    public sealed class VisualState : DependencyObject
    {
        public string Name { get; internal set; }
        public Media.Animation.Storyboard Storyboard { get; set; }
    }

    [ContentProperty("States")]
    public sealed class VisualStateGroup : DependencyObject
    {
        public VisualStateGroup()
        {
            States = new Collection<VisualState>();
        }

        public string Name { get; internal set; }
        public System.Collections.IList States { get; }
        public VisualState CurrentState { get; internal set; }
    }

    public class VisualStateManager : DependencyObject
    {
        public static readonly DependencyProperty VisualStateGroupsProperty =
            DependencyProperty.RegisterAttached("VisualStateGroups", typeof(System.Collections.IList), typeof(VisualStateManager), null);

        static readonly ConditionalWeakTable<Control, List<string>> States = new ConditionalWeakTable<Control, List<string>>();

        public static System.Collections.IList GetVisualStateGroups(FrameworkElement obj)
        {
            var groups = (System.Collections.IList)obj.GetValue(VisualStateGroupsProperty);
            if (groups == null)
            {
                groups = new Collection<VisualStateGroup>();
                obj.SetValue(VisualStateGroupsProperty, groups);
            }
            return groups;
        }

        /// <summary>Records the state; when the control's template defines it, its storyboard runs.</summary>
        public static bool GoToState(Control control, string stateName, bool useTransitions)
        {
            if (control == null)
                throw new ArgumentNullException(nameof(control));
            States.GetOrCreateValue(control).Add(stateName);
            FrameworkElement root = control.TemplateRoot;
            var groups = root?.GetValue(VisualStateGroupsProperty) as System.Collections.IList;
            if (groups == null)
                return true;
            foreach (VisualStateGroup group in groups)
            {
                foreach (VisualState state in group.States)
                {
                    if (state.Name != stateName)
                        continue;
                    if (group.CurrentState != null && group.CurrentState != state)
                        group.CurrentState.Storyboard?.Stop();
                    group.CurrentState = state;
                    state.Storyboard?.Begin();
                    return true;
                }
            }
            return true;
        }

        /// <summary>The states a control was sent to, oldest first.</summary>
        internal static IReadOnlyList<string> GetRecordedStates(Control control)
        {
            return States.GetOrCreateValue(control);
        }
    }
}
