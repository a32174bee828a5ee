// Stand-in for Silverlight 4's Primitives.RangeBase, ProgressBar and Slider: they keep Minimum, Maximum and Value
// (the value asked for, kept within the bounds as Silverlight does) and raise ValueChanged; nothing is drawn.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls.Primitives
{
    public abstract class RangeBase : Control
    {
        double _min, _max = 1, _value, _requested;

        public double Minimum { get => _min; set { _min = value; _max = Math.Max(_max, value); Coerce(); } }
        public double Maximum { get => _max; set { _max = Math.Max(_min, value); Coerce(); } }
        public double Value { get => _value; set { _requested = value; Coerce(); } }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        void Coerce()
        {
            double old = _value;
            _value = Math.Max(_min, Math.Min(_max, _requested));
            if (_value != old)
                ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, _value) { OriginalSource = this });
        }
    }
}

namespace System.Windows.Controls
{
    public class ProgressBar : RangeBase
    {
        public ProgressBar() => Maximum = 100;

        public bool IsIndeterminate { get; set; }
    }

    public class Slider : RangeBase
    {
    }
}
