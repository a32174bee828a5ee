using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GradFlash
{
    /// <summary>Shows a card face's canvas for editing; a left click selects the element under it (none on bare canvas).</summary>
    public class CardFaceDesigner : ContentControl
    {
        Canvas _canvas;
        FrameworkElement _selectedElement;

        public event EventHandler SelectedElementChanged;

        public CardFaceDesigner()
        {
            // Also for clicks a text box has handled itself.
            AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(CardFaceDesigner_MouseLeftButtonDown), true);
        }

        /// <summary>The face's canvas being edited; null shows nothing.</summary>
        public Canvas Canvas
        {
            get { return _canvas; }
            set
            {
                if (_canvas == value)
                    return;
                SelectedElement = null;
                _canvas = value;
                Content = _canvas;
            }
        }

        public FrameworkElement SelectedElement
        {
            get { return _selectedElement; }
            set
            {
                if (_selectedElement == value)
                    return;
                _selectedElement = value;
                if (SelectedElementChanged != null)
                    SelectedElementChanged(this, EventArgs.Empty);
            }
        }

        public void Add(FrameworkElement element)
        {
            _canvas.Children.Add(element);
        }

        public void Remove(FrameworkElement element)
        {
            if (_selectedElement == element)
                SelectedElement = null;
            _canvas.Children.Remove(element);
        }

        void CardFaceDesigner_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (_canvas == null)
                return;
            // The clicked element is the canvas child the click's source lies in.
            DependencyObject element = e.OriginalSource as DependencyObject;
            while (element != null && VisualTreeHelper.GetParent(element) != _canvas)
                element = VisualTreeHelper.GetParent(element);
            SelectedElement = element as FrameworkElement;
        }
    }
}
