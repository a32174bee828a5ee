// Stand-in for Silverlight 4's Primitives.ButtonBase, ToggleButton and RepeatButton, and Button, CheckBox,
// RadioButton and HyperlinkButton. A click comes from the internal PerformClick(); a toggle button toggles first,
// then Click runs; a disabled one takes none.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        protected virtual void OnClick() => Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });

        internal void PerformClick()
        {
            if (IsEnabled)
                OnClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        bool? _checked = false;

        public bool? IsChecked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                OnIsCheckedChanged();
                // Setting null raises no event in this stub, whereas Silverlight raises
                // Indeterminate.
                if (value.HasValue)
                    (value.Value ? Checked : Unchecked)?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        internal virtual void OnIsCheckedChanged()
        {
        }

        /// <summary>
        /// This stub has no IsThreeState, so a click never sets null.
        /// </summary>
        internal virtual void OnToggle() => IsChecked = IsChecked != true;

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }
    }

    public class RepeatButton : ButtonBase
    {
    }
}

namespace System.Windows.Controls
{
    public class Button : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    // Checking one unchecks the others of its group: the same GroupName under the same root.
    public class RadioButton : ToggleButton
    {
        static readonly List<WeakReference<RadioButton>> _all = new();

        public RadioButton()
        {
            lock (_all)
            {
                _all.RemoveAll(w => !w.TryGetTarget(out _));
                _all.Add(new WeakReference<RadioButton>(this));
            }
        }

        public string GroupName { get; set; }

        internal override void OnToggle() => IsChecked = true;

        /// <summary>
        /// Buttons without a GroupName are grouped by their shared root here, so ungrouped ones in
        /// different panels clear each other; Silverlight groups those by their parent.
        /// </summary>
        internal override void OnIsCheckedChanged()
        {
            if (IsChecked != true)
                return;
            List<RadioButton> others;
            lock (_all)
                others = _all.Select(w => w.TryGetTarget(out RadioButton r) ? r : null)
                    .Where(r => r != null && r != this && r.IsChecked == true && r.GroupName == GroupName && Root(r) == Root(this)).ToList();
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
    }
}
