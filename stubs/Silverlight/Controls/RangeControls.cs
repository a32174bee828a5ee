// Stand-in for Silverlight 4's System.Windows.Controls.Primitives.RangeBase and
// System.Windows.Controls.ProgressBar and Slider: they keep Minimum, Maximum and Value (Value
// kept within them, as Silverlight coerces it) and raise ValueChanged; nothing is drawn or dragged.
using System;

namespace System.Windows.Controls.Primitives
{
    public abstract class RangeBase : Control
    {
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnMinimumChanged));
        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0, OnMaximumChanged));
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(RangeBase), new PropertyMetadata(0.0, OnValueChanged));
        public static readonly DependencyProperty SmallChangeProperty =
            DependencyProperty.Register("SmallChange", typeof(double), typeof(RangeBase), new PropertyMetadata(0.1));
        public static readonly DependencyProperty LargeChangeProperty =
            DependencyProperty.Register("LargeChange", typeof(double), typeof(RangeBase), new PropertyMetadata(1.0));

        bool _coercing;
        double _requested;

        protected RangeBase()
        {
        }

        public double Minimum
        {
            get => (double)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public double Maximum
        {
            get => (double)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public double Value
        {
            get => (double)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public double SmallChange
        {
            get => (double)GetValue(SmallChangeProperty);
            set => SetValue(SmallChangeProperty, value);
        }

        public double LargeChange
        {
            get => (double)GetValue(LargeChangeProperty);
            set => SetValue(LargeChangeProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        protected virtual void OnValueChanged(double oldValue, double newValue)
        {
            ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(oldValue, newValue) { OriginalSource = this });
        }

        protected virtual void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
        }

        protected virtual void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
        }

        static void OnMinimumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeBase range = (RangeBase)d;
            if (range.Maximum < range.Minimum)
                range.Maximum = range.Minimum;
            range.CoerceValue();
            range.OnMinimumChanged((double)e.OldValue, (double)e.NewValue);
        }

        static void OnMaximumChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeBase range = (RangeBase)d;
            if (range.Maximum < range.Minimum)
            {
                range.Maximum = range.Minimum;
                return;
            }
            range.CoerceValue();
            range.OnMaximumChanged((double)e.OldValue, (double)e.NewValue);
        }

        static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            RangeBase range = (RangeBase)d;
            if (range._coercing)
                return;
            double value = (double)e.NewValue;
            range._requested = value;
            double coerced = Math.Max(range.Minimum, Math.Min(range.Maximum, value));
            if (coerced != value)
            {
                range._coercing = true;
                try
                {
                    range.Value = coerced;
                }
                finally
                {
                    range._coercing = false;
                }
                if (coerced == (double)e.OldValue)
                    return;
            }
            range.OnValueChanged((double)e.OldValue, coerced);
        }

        /// <summary>After a bound moved, Value is the requested value kept within the bounds, as in Silverlight.</summary>
        void CoerceValue()
        {
            double old = Value;
            double coerced = Math.Max(Minimum, Math.Min(Maximum, _requested));
            if (coerced == old)
                return;
            _coercing = true;
            try
            {
                Value = coerced;
            }
            finally
            {
                _coercing = false;
            }
            OnValueChanged(old, coerced);
        }
    }
}

namespace System.Windows.Controls
{
    public class ProgressBar : System.Windows.Controls.Primitives.RangeBase
    {
        public static readonly DependencyProperty IsIndeterminateProperty =
            DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(ProgressBar), new PropertyMetadata(false));

        public ProgressBar()
        {
            DefaultStyleKey = typeof(ProgressBar);
            SetStyleValue(MaximumProperty, 100.0, true, true);
        }

        public bool IsIndeterminate
        {
            get => (bool)GetValue(IsIndeterminateProperty);
            set => SetValue(IsIndeterminateProperty, value);
        }
    }

    public class Slider : System.Windows.Controls.Primitives.RangeBase
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(Slider), new PropertyMetadata(Orientation.Horizontal));
        public static readonly DependencyProperty IsDirectionReversedProperty =
            DependencyProperty.Register("IsDirectionReversed", typeof(bool), typeof(Slider), new PropertyMetadata(false));

        public Slider()
        {
            DefaultStyleKey = typeof(Slider);
            SetStyleValue(MaximumProperty, 10.0, true, true);
        }

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        public bool IsDirectionReversed
        {
            get => (bool)GetValue(IsDirectionReversedProperty);
            set => SetValue(IsDirectionReversedProperty, value);
        }
    }
}
