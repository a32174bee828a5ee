using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GradFlash
{
    public static class ControlExtensions
    {
        /// <summary>
        /// The nearest items control above the element (for a list item, its list), or null.
        /// </summary>
        public static ItemsControl FindItemsControlParent(this DependencyObject element)
        {
            DependencyObject parent = VisualTreeHelper.GetParent(element);
            while (parent != null && !(parent is ItemsControl))
                parent = VisualTreeHelper.GetParent(parent);
            return parent as ItemsControl;
        }

        /// <summary>
        /// The named part of the control's applied template, or null.
        /// </summary>
        public static T GetTemplateChild<T>(this Control control, string name) where T : class
        {
            if (VisualTreeHelper.GetChildrenCount(control) == 0)
                return null;

            FrameworkElement templateRoot = VisualTreeHelper.GetChild(control, 0) as FrameworkElement;
            return templateRoot == null ? null : templateRoot.FindName(name) as T;
        }
    }
}
