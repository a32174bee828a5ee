/*
 * Resizes itself to the largest 400 by 307.87 box that fits its enclosing PaneView, less 32 of the
 * pane's height. It does this when loaded and again whenever the pane changes size.
 */
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows;

namespace GradFlash
{
    public class ScaleControl : ContentControl
    {
        public ScaleControl()
        {
            Loaded += ControlLoaded;
        }

        private void ControlLoaded(object sender, RoutedEventArgs e)
        {
            DependencyObject parent = this;

            // Walks up the visual tree from this control until it reaches the first PaneView
            // ancestor.
            while (!(parent is PaneView))
            {
                parent = System.Windows.Media.VisualTreeHelper.GetParent(parent);
            }

            PaneView view = parent as PaneView;

            // Detached first, so a control loaded again keeps one handler on the pane.
            view.SizeChanged -= new SizeChangedEventHandler(View_SizeChanged);
            view.SizeChanged += new SizeChangedEventHandler(View_SizeChanged);
            ScaleVisualTree(view.ActualWidth, view.ActualHeight - 32);
        }

        private void View_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PaneView view = sender as PaneView;

            ScaleVisualTree(view.ActualWidth, view.ActualHeight - 32);
        }

        private void ScaleVisualTree(double width, double height)
        {
            double scalex, scaley, scale;

            scalex = width / 400;
            scaley = height / 307.87;

            // The smaller ratio wins so both sides fit. For example, an 800 by 400 pane gives
            // ratios of 2 and 368/307.87 ≈ 1.195, so the control becomes about 478 by 368.
            if (scalex < scaley)
                scale = scalex;
            else
                scale = scaley;

            Width = scale * 400;
            Height = scale * 307.87;
        }

        private void ContentControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {

        }


    }
}
