// Stand-in for Telerik RadControls for Silverlight's Telerik.Windows.Controls.RadWindow,
// WindowStartupLocation and WindowClosedEventArgs. The window opens like a ChildWindow (in a
// Popup: Loaded runs in its tree and VisualTreeHelper.GetOpenPopups lists it); ShowDialog does not
// block, as in Silverlight; Close() closes it and raises Closed with WindowClosedEventArgs. Setting
// DialogResult only keeps the value (Telerik's window closes on Close()).
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls
{
    public enum WindowStartupLocation
    {
        Manual = 0,
        CenterScreen = 1,
        CenterOwner = 2,
    }

    public class WindowClosedEventArgs : EventArgs
    {
        public WindowClosedEventArgs()
        {
        }

        public bool? DialogResult { get; set; }

        public string PromptResult { get; set; }
    }

    public class RadWindow : HeaderedContentControl
    {
        public static readonly DependencyProperty WindowStartupLocationProperty =
            DependencyProperty.Register("WindowStartupLocation", typeof(WindowStartupLocation), typeof(RadWindow), new PropertyMetadata(WindowStartupLocation.Manual));
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool?), typeof(RadWindow), null);
        public static readonly DependencyProperty IsModalProperty =
            DependencyProperty.Register("IsModal", typeof(bool), typeof(RadWindow), new PropertyMetadata(false));

        /// <summary>The RadWindows now open, oldest first.</summary>
        internal static readonly List<RadWindow> OpenWindows = new List<RadWindow>();

        Popup _popup;
        bool _isOpen;

        public RadWindow()
        {
            DefaultStyleKey = typeof(RadWindow);
        }

        public WindowStartupLocation WindowStartupLocation
        {
            get => (WindowStartupLocation)GetValue(WindowStartupLocationProperty);
            set => SetValue(WindowStartupLocationProperty, value);
        }

        public bool? DialogResult
        {
            get => (bool?)GetValue(DialogResultProperty);
            set => SetValue(DialogResultProperty, value);
        }

        /// <summary>True while shown by ShowDialog.</summary>
        public bool IsModal
        {
            get => (bool)GetValue(IsModalProperty);
            private set => SetValue(IsModalProperty, value);
        }

        public bool IsOpen => _isOpen;

        public event EventHandler<WindowClosedEventArgs> Closed;
        public event EventHandler Opened;

        public void Show()
        {
            Open(false);
        }

        /// <summary>Opens the window as modal; like every Silverlight dialog it returns at once.</summary>
        public void ShowDialog()
        {
            Open(true);
        }

        void Open(bool modal)
        {
            if (_isOpen)
                return;
            IsModal = modal;
            if (_popup == null)
                _popup = new Popup { Child = this };
            _isOpen = true;
            lock (OpenWindows)
                OpenWindows.Add(this);
            _popup.IsOpen = true;
            Opened?.Invoke(this, EventArgs.Empty);
        }

        public void Close()
        {
            if (!_isOpen)
                return;
            _isOpen = false;
            lock (OpenWindows)
                OpenWindows.Remove(this);
            _popup.IsOpen = false;
            OnClosed(new WindowClosedEventArgs { DialogResult = DialogResult });
        }

        protected virtual void OnClosed(WindowClosedEventArgs args)
        {
            Closed?.Invoke(this, args);
        }
    }
}
