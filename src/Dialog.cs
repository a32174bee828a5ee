/*
 * Shows subclass-supplied content at a chosen point inside a popup covering the whole host area,
 * above a transparent canvas that catches clicks outside the content. Show records the position,
 * rebuilds the visual tree through UpdateUI and then opens the popup, while Close hides it and
 * allows Show again. The popup, grid and background are created once and reused, and the grid and
 * canvas follow host resizes. Clicks on the canvas reach subclasses through OnClickOutside.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace GradFlash
{
	public abstract class Dialog
	{
		Point _location;
		bool _isShowing;
		Popup _popup;
		Grid _grid;
		Canvas _background;

		FrameworkElement _content;

		protected abstract FrameworkElement GetContent();

		/// <summary>
		/// A second Show before Close throws InvalidOperationException; each Show asks GetContent
		/// for content again.
		/// </summary>
		public void Show(Point location)
		{
            if (_isShowing)
            {
                throw new InvalidOperationException();
            }

            _isShowing = true;
            _location = location;
            UpdateUI();
            _popup.IsOpen = true;
		}

		public void Close()
		{
            _isShowing = false;
            if (_popup != null)
            {
                _popup.IsOpen = false;
            }
		}

		protected virtual void OnClickOutside()
		{
		}

		void UpdateUI()
		{
            if (_popup == null)
            {
                _popup = new Popup();
            }
            if (_grid == null)
            {
                _grid = new Grid();
                _grid.Width = Application.Current.Host.Content.ActualWidth;
                _grid.Height = Application.Current.Host.Content.ActualHeight;
                // The handler is attached only here, when the grid is first built, so it is added
                // once per dialog.
                Application.Current.Host.Content.Resized += OnParentResized;
                _background = new Canvas();
                _background.Width = _grid.Width;
                _background.Height = _grid.Height;
                _background.MouseLeftButtonDown += OnBackgroundClick;
                _background.MouseRightButtonDown += OnBackgroundRightClick;
                _background.Background = new SolidColorBrush(Colors.Transparent);
                _grid.Children.Add(_background);
            }
            // The background stays at index 0, so a second child is earlier content and is removed
            // first; the count returns to 2 after each Show.
            if (_grid.Children.Count == 2)
            {
                _grid.Children.RemoveAt(1);
            }

		    _content = GetContent();
            _content.HorizontalAlignment = HorizontalAlignment.Left;
            _content.VerticalAlignment = VerticalAlignment.Top;
            // With Left/Top alignment, a location of (100, 50) places the content's top-left
            // corner 100 across and 50 down.
            _content.Margin = new Thickness(_location.X, _location.Y, 0.0, 0.0);
            _grid.Children.Add(_content);
			
			_popup.Child = _grid;
		}

		void OnParentResized(object sender, EventArgs e)
		{
			OnParentResized();
		}

		void OnParentResized()
		{
            _grid.Width = Application.Current.Host.Content.ActualWidth;
            _grid.Height = Application.Current.Host.Content.ActualHeight;

            if (_background == null)
            {
                return;
            }
            _background.Width = _grid.Width;
            _background.Height = _grid.Height;
		}

        void OnBackgroundClick(object sender, MouseButtonEventArgs e)
        {
            OnClickOutside();
        }

        void OnBackgroundRightClick(object sender, MouseButtonEventArgs e)
        {
            // Only the right click is marked handled so it stops here; left clicks are left
            // unhandled.
            e.Handled = true;
            OnClickOutside();
        }
    }

}
