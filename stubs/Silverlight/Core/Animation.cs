// Stand-in for Silverlight 4's System.Windows.Media.Animation: Timeline, TimelineCollection,
// Storyboard (TargetName, TargetProperty), DoubleAnimation. No time passes: Begin sets each
// animation's To on its target, found by name in the storyboard's XAML, and raises Completed at once.
using System.Windows.Markup;

namespace System.Windows.Media.Animation;

public abstract class Timeline : DependencyObject
{
    public Duration Duration { get; set; }

    public event EventHandler Completed;

    internal void RaiseCompleted() => Completed?.Invoke(this, EventArgs.Empty);
}

public sealed class TimelineCollection : PresentationFrameworkCollection<Timeline>
{
}

public sealed class DoubleAnimation : Timeline
{
    public double? From { get; set; }
    public double? To { get; set; }
}

[ContentProperty("Children")]
public sealed class Storyboard : Timeline
{
    public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Reg<string>();
    public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.Reg<PropertyPath>();

    public TimelineCollection Children { get; } = new();

    public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);
    public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);

    public void Begin()
    {
        foreach (DoubleAnimation animation in Children)
        {
            object target = animation.MemberScope.Find((string)animation.GetValue(TargetNameProperty));
            XamlLoader.FindProperty(target.GetType(), ((PropertyPath)animation.GetValue(TargetPropertyProperty)).Path).SetValue(target, animation.To);
        }
        RaiseCompleted();
    }
}
