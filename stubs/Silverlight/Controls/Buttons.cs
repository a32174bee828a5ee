// Stand-in for Silverlight 4's Primitives.ButtonBase, ToggleButton and RepeatButton, and Button, CheckBox,
// RadioButton and HyperlinkButton. A click comes from the internal PerformClick() or from RaiseMouseLeftButtonDown
// then Up (a RepeatButton clicks on the press); a toggle button toggles first, then Click runs; a disabled one takes none.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        bool _pressed;

        public event RoutedEventHandler Click;

        protected virtual void OnClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        internal void PerformClick()
        {
            if (IsEnabled)
                OnClick();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.Handled || !IsEnabled)
                return;
            e.Handled = true;
            Focus();
            _pressed = this is not RepeatButton;
            if (!_pressed)
                OnClick();
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (e.Handled || !_pressed)
                return;
            e.Handled = true;
            _pressed = false;
            PerformClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        bool? _checked = false;

        public ToggleButton() => DefaultStyleKey = typeof(ToggleButton);

        public bool? IsChecked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                OnIsCheckedChanged();
                if (value.HasValue)
                    (value.Value ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        internal virtual void OnIsCheckedChanged()
        {
        }

        internal virtual void OnToggle() => IsChecked = IsChecked != true;

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }
    }

    public class RepeatButton : ButtonBase
    {
        public RepeatButton() => DefaultStyleKey = typeof(RepeatButton);
    }
}

namespace System.Windows.Controls
{
    public class Button : ButtonBase
    {
        public Button() => DefaultStyleKey = typeof(Button);
    }

    public class CheckBox : ToggleButton
    {
        public CheckBox() => DefaultStyleKey = typeof(CheckBox);
    }

    // Checking one unchecks the others of its group: the same GroupName under the same root, or without one, the same parent.
    public class RadioButton : ToggleButton
    {
        static readonly List<WeakReference<RadioButton>> _all = new();

        public RadioButton()
        {
            DefaultStyleKey = typeof(RadioButton);
            lock (_all)
            {
                _all.RemoveAll(w => !w.TryGetTarget(out _));
                _all.Add(new WeakReference<RadioButton>(this));
            }
        }

        public string GroupName { get; set; }

        internal override void OnToggle() => IsChecked = true;

        internal override void OnIsCheckedChanged()
        {
            if (IsChecked != true)
                return;
            List<RadioButton> others;
            lock (_all)
                others = _all.Select(w => w.TryGetTarget(out RadioButton r) ? r : null)
                    .Where(r => r != null && r != this && r.IsChecked == true && r.GroupName == GroupName
                        && (string.IsNullOrEmpty(GroupName) ? r.ParentNode != null && r.ParentNode == ParentNode : Root(r) == Root(this))).ToList();
            others.ForEach(r => r.IsChecked = false);
        }

        static DependencyObject Root(UIElement element)
        {
            DependencyObject d = element;
            while ((d as UIElement)?.ParentNode is DependencyObject parent)
                d = parent;
            return d;
        }
    }

    public class HyperlinkButton : ButtonBase
    {
        public HyperlinkButton() => DefaultStyleKey = typeof(HyperlinkButton);
    }
}
