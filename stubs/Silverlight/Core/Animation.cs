// Stand-in for Silverlight 4's System.Windows.Media.Animation: Timeline, TimelineCollection,
// Storyboard (TargetName, TargetProperty), DoubleAnimation. No time passes: Begin sets each
// animation's To (else From) on its target, found by name in the storyboard's XAML, and raises
// Completed at once.
using System.Linq;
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
    public static readonly DependencyProperty TargetNameProperty = DependencyProperty.Reg<Storyboard, string>("TargetName");
    public static readonly DependencyProperty TargetPropertyProperty = DependencyProperty.Reg<Storyboard, PropertyPath>("TargetProperty");

    public TimelineCollection Children { get; } = new();

    public static void SetTargetName(Timeline element, string name) => element.SetValue(TargetNameProperty, name);
    public static void SetTargetProperty(Timeline element, PropertyPath path) => element.SetValue(TargetPropertyProperty, path);

    public void Begin()
    {
        foreach (DoubleAnimation animation in Children.OfType<DoubleAnimation>().ToList())
        {
            var name = (string)animation.GetValue(TargetNameProperty);
            object target = (animation.MemberScope ?? MemberScope)?.Find(name) ?? throw new InvalidOperationException("Cannot resolve TargetName " + name + ".");
            string[] path = ((PropertyPath)animation.GetValue(TargetPropertyProperty)).Names();
            foreach (string step in path.SkipLast(1))
                target = XamlLoader.FindProperty(target.GetType(), step).GetValue(target);
            var property = XamlLoader.FindProperty(target.GetType(), path.Last()) ?? throw new InvalidOperationException("Cannot resolve TargetProperty " + path.Last() + ".");
            if ((animation.To ?? animation.From) is double value)
                property.SetValue(target, value);
        }
        foreach (Timeline child in Children.ToList())
            child.RaiseCompleted();
        RaiseCompleted();
    }
}
