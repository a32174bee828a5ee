// Stand-in for the Silverlight 4 SDK's System.Windows.Controls.ChildWindow: a window shown over the
// page in a Popup. Show() opens it (Loaded runs in its tree; VisualTreeHelper.GetOpenPopups and the
// internal OpenWindows list hold it while it is open); setting DialogResult closes it; Close()
// raises Closing (cancellable) and, when it was open, closes it and raises Closed through
// OnClosed. Nothing is drawn, dimmed, dragged or animated.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class ChildWindow : ContentControl
    {
        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(object), typeof(ChildWindow), null);
        public static readonly DependencyProperty HasCloseButtonProperty =
            DependencyProperty.Register("HasCloseButton", typeof(bool), typeof(ChildWindow), new PropertyMetadata(true));

        /// <summary>The child windows now open, oldest first.</summary>
        internal static readonly List<ChildWindow> OpenWindows = new List<ChildWindow>();

        Popup _popup;
        bool? _dialogResult;
        bool _isOpen;

        public ChildWindow()
        {
            DefaultStyleKey = typeof(ChildWindow);
        }

        public object Title
        {
            get => GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public bool HasCloseButton
        {
            get => (bool)GetValue(HasCloseButtonProperty);
            set => SetValue(HasCloseButtonProperty, value);
        }

        /// <summary>Setting a different value closes the window, as in Silverlight.</summary>
        public bool? DialogResult
        {
            get => _dialogResult;
            set
            {
                if (_dialogResult != value)
                {
                    _dialogResult = value;
                    Close();
                }
            }
        }

        /// <summary>True between Show() and the close.</summary>
        internal bool IsOpen => _isOpen;

        public event EventHandler<CancelEventArgs> Closing;
        public event EventHandler Closed;

        public void Show()
        {
            if (_isOpen)
                return;
            // A window shown again starts without a result, so setting one closes it again.
            _dialogResult = null;
            if (_popup == null)
                _popup = new Popup { Child = this };
            _isOpen = true;
            lock (OpenWindows)
                OpenWindows.Add(this);
            _popup.IsOpen = true;
            OnOpened();
        }

        public void Close()
        {
            var e = new CancelEventArgs();
            OnClosing(e);
            if (e.Cancel)
            {
                // A cancelled close leaves no result.
                _dialogResult = null;
                return;
            }
            if (!_isOpen)
                return;
            _isOpen = false;
            lock (OpenWindows)
                OpenWindows.Remove(this);
            _popup.IsOpen = false;
            OnClosed(EventArgs.Empty);
        }

        protected virtual void OnOpened()
        {
        }

        protected virtual void OnClosing(CancelEventArgs e)
        {
            Closing?.Invoke(this, e);
        }

        protected virtual void OnClosed(EventArgs e)
        {
            Closed?.Invoke(this, e);
        }
    }
}
