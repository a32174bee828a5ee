// Stand-in for Silverlight 4's System.Windows.Controls.Primitives.ButtonBase, ToggleButton and
// RepeatButton, and System.Windows.Controls.Button, CheckBox, RadioButton, HyperlinkButton and
// ClickMode. There is no mouse: a click comes from the internal PerformClick() (or from
// RaiseMouseLeftButtonDown then RaiseMouseLeftButtonUp on the button); a toggle button toggles
// first, as a real click does, then Click runs. A disabled button takes no click.
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public enum ClickMode
    {
        Release = 0,
        Press = 1,
        Hover = 2,
    }
}

namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        public static readonly DependencyProperty ClickModeProperty =
            DependencyProperty.Register("ClickMode", typeof(ClickMode), typeof(ButtonBase), new PropertyMetadata(ClickMode.Release));
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ICommand), typeof(ButtonBase), null);
        public static readonly DependencyProperty CommandParameterProperty =
            DependencyProperty.Register("CommandParameter", typeof(object), typeof(ButtonBase), null);
        public static readonly DependencyProperty IsPressedProperty =
            DependencyProperty.Register("IsPressed", typeof(bool), typeof(ButtonBase), null);

        protected ButtonBase()
        {
        }

        public ClickMode ClickMode
        {
            get => (ClickMode)GetValue(ClickModeProperty);
            set => SetValue(ClickModeProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        public bool IsPressed
        {
            get => (bool)GetValue(IsPressedProperty);
            protected internal set => SetValue(IsPressedProperty, value);
        }

        public event RoutedEventHandler Click;

        /// <summary>Raises Click, then runs Command, as Silverlight 4 does.</summary>
        protected virtual void OnClick()
        {
            Click?.Invoke(this, new RoutedEventArgs { OriginalSource = this });
            ICommand command = Command;
            if (command != null && command.CanExecute(CommandParameter))
                command.Execute(CommandParameter);
        }

        /// <summary>A click as the user makes it: nothing when disabled, else OnClick (toggling first).</summary>
        internal void PerformClick()
        {
            if (!IsEnabled)
                return;
            OnClick();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (e.Handled || !IsEnabled)
                return;
            e.Handled = true;
            IsPressed = true;
            Focus();
            if (ClickMode == ClickMode.Press)
            {
                IsPressed = false;
                OnClick();
            }
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);
            if (e.Handled || !IsPressed)
                return;
            e.Handled = true;
            IsPressed = false;
            if (ClickMode == ClickMode.Release && IsEnabled)
                OnClick();
        }
    }

    public class ToggleButton : ButtonBase
    {
        public static readonly DependencyProperty IsCheckedProperty =
            DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton), new PropertyMetadata(false, OnIsCheckedChanged));
        public static readonly DependencyProperty IsThreeStateProperty =
            DependencyProperty.Register("IsThreeState", typeof(bool), typeof(ToggleButton), new PropertyMetadata(false));

        public ToggleButton()
        {
            DefaultStyleKey = typeof(ToggleButton);
        }

        public bool? IsChecked
        {
            get => (bool?)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public bool IsThreeState
        {
            get => (bool)GetValue(IsThreeStateProperty);
            set => SetValue(IsThreeStateProperty, value);
        }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;
        public event RoutedEventHandler Indeterminate;

        protected virtual void OnChecked(RoutedEventArgs e)
        {
            Checked?.Invoke(this, e);
        }

        protected virtual void OnUnchecked(RoutedEventArgs e)
        {
            Unchecked?.Invoke(this, e);
        }

        protected virtual void OnIndeterminate(RoutedEventArgs e)
        {
            Indeterminate?.Invoke(this, e);
        }

        /// <summary>false -> true -> (null when three-state) -> false.</summary>
        protected internal virtual void OnToggle()
        {
            bool? value = IsChecked;
            if (value == true)
                IsChecked = IsThreeState ? (bool?)null : false;
            else
                IsChecked = value.HasValue;
        }

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }

        static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton button = (ToggleButton)d;
            bool? value = (bool?)e.NewValue;
            var args = new RoutedEventArgs { OriginalSource = button };
            if (value == true)
                button.OnChecked(args);
            else if (value == false)
                button.OnUnchecked(args);
            else
                button.OnIndeterminate(args);
        }
    }

    public class RepeatButton : ButtonBase
    {
        public static readonly DependencyProperty DelayProperty =
            DependencyProperty.Register("Delay", typeof(int), typeof(RepeatButton), new PropertyMetadata(500));
        public static readonly DependencyProperty IntervalProperty =
            DependencyProperty.Register("Interval", typeof(int), typeof(RepeatButton), new PropertyMetadata(33));

        public RepeatButton()
        {
            DefaultStyleKey = typeof(RepeatButton);
            SetStyleValue(ClickModeProperty, ClickMode.Press, true, true);
        }

        public int Delay
        {
            get => (int)GetValue(DelayProperty);
            set => SetValue(DelayProperty, value);
        }

        public int Interval
        {
            get => (int)GetValue(IntervalProperty);
            set => SetValue(IntervalProperty, value);
        }
    }
}

namespace System.Windows.Controls
{
    public class Button : ButtonBase
    {
        public Button()
        {
            DefaultStyleKey = typeof(Button);
        }
    }

    public class CheckBox : ToggleButton
    {
        public CheckBox()
        {
            DefaultStyleKey = typeof(CheckBox);
        }
    }

    /// <summary>
    /// Checking one radio button unchecks the others of its group: the same GroupName under the
    /// same root, or, without a GroupName, the same parent.
    /// </summary>
    public class RadioButton : ToggleButton
    {
        public static readonly DependencyProperty GroupNameProperty =
            DependencyProperty.Register("GroupName", typeof(string), typeof(RadioButton), null);

        static readonly List<WeakReference<RadioButton>> _all = new List<WeakReference<RadioButton>>();

        public RadioButton()
        {
            DefaultStyleKey = typeof(RadioButton);
            lock (_all)
            {
                _all.RemoveAll(w => !w.TryGetTarget(out _));
                _all.Add(new WeakReference<RadioButton>(this));
            }
        }

        public string GroupName
        {
            get => (string)GetValue(GroupNameProperty);
            set => SetValue(GroupNameProperty, value);
        }

        /// <summary>A click checks a radio button; it never unchecks it.</summary>
        protected internal override void OnToggle()
        {
            IsChecked = true;
        }

        protected override void OnChecked(RoutedEventArgs e)
        {
            UncheckOthers();
            base.OnChecked(e);
        }

        void UncheckOthers()
        {
            string group = GroupName;
            DependencyObject root = Root(this);
            var others = new List<RadioButton>();
            lock (_all)
            {
                foreach (WeakReference<RadioButton> reference in _all)
                {
                    RadioButton other;
                    if (!reference.TryGetTarget(out other) || other == this || other.IsChecked != true)
                        continue;
                    bool sameGroup = string.IsNullOrEmpty(group)
                        ? string.IsNullOrEmpty(other.GroupName) && ParentNode != null && other.ParentNode == ParentNode
                        : other.GroupName == group && Root(other) == root;
                    if (sameGroup)
                        others.Add(other);
                }
            }
            foreach (RadioButton other in others)
                other.IsChecked = false;
        }

        static DependencyObject Root(UIElement element)
        {
            DependencyObject d = element;
            while ((d as UIElement)?.ParentNode != null)
                d = ((UIElement)d).ParentNode;
            return d;
        }
    }

    public class HyperlinkButton : ButtonBase
    {
        public static readonly DependencyProperty NavigateUriProperty =
            DependencyProperty.Register("NavigateUri", typeof(Uri), typeof(HyperlinkButton), null);
        public static readonly DependencyProperty TargetNameProperty =
            DependencyProperty.Register("TargetName", typeof(string), typeof(HyperlinkButton), null);

        public HyperlinkButton()
        {
            DefaultStyleKey = typeof(HyperlinkButton);
        }

        /// <summary>Kept only: the host has no browser to navigate.</summary>
        public Uri NavigateUri
        {
            get => (Uri)GetValue(NavigateUriProperty);
            set => SetValue(NavigateUriProperty, value);
        }

        public string TargetName
        {
            get => (string)GetValue(TargetNameProperty);
            set => SetValue(TargetNameProperty, value);
        }
    }
}
