// Stand-in for Silverlight 4's System.Windows.Controls.Primitives.Popup and
// System.Windows.Media.VisualTreeHelper. An open popup is a root of the live tree: opening it raises
// Loaded in its child's subtree, and GetOpenPopups lists it until it closes.
using System;
using System.Collections.Generic;
using System.Windows.Controls.Primitives;
using System.Windows.Markup;

namespace System.Windows.Controls.Primitives
{
    [ContentProperty("Child")]
    public sealed class Popup : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty =
            DependencyProperty.Register("Child", typeof(UIElement), typeof(Popup), null);
        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(Popup), null);

        internal static readonly List<Popup> OpenPopups = new List<Popup>();

        public UIElement Child
        {
            get => (UIElement)GetValue(ChildProperty);
            set => SetValue(ChildProperty, value);
        }

        public bool IsOpen
        {
            get => (bool)GetValue(IsOpenProperty);
            set => SetValue(IsOpenProperty, value);
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == ChildProperty)
            {
                UIElement old = e.OldValue as UIElement;
                if (old != null && old.ParentNode == this)
                {
                    old.ParentNode = null;
                    old.LeaveLiveTree();
                    old.OnParentChanged();
                }
                UIElement child = e.NewValue as UIElement;
                if (child != null)
                {
                    if (child.ParentNode != null && child.ParentNode != this)
                        throw new InvalidOperationException("Element is already the child of another element.");
                    child.ParentNode = this;
                    child.OnParentChanged();
                    if (IsOpen)
                        child.EnterLiveTree();
                }
            }
            else if (e.Property == IsOpenProperty)
            {
                if ((bool)e.NewValue)
                {
                    lock (OpenPopups)
                        OpenPopups.Add(this);
                    Child?.EnterLiveTree();
                }
                else
                {
                    lock (OpenPopups)
                        OpenPopups.Remove(this);
                    Child?.LeaveLiveTree();
                }
            }
        }

        internal override IEnumerable<UIElement> GetVisualChildren()
        {
            UIElement child = Child;
            return child != null && IsOpen ? new[] { child } : Array.Empty<UIElement>();
        }

        internal override IEnumerable<UIElement> GetLogicalChildren()
        {
            UIElement child = Child;
            return child != null && IsOpen ? new[] { child } : Array.Empty<UIElement>();
        }
    }
}

namespace System.Windows.Media
{
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));
            return (reference as UIElement)?.ParentNode;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));
            UIElement element = reference as UIElement;
            return element == null ? 0 : new List<UIElement>(element.GetVisualChildren()).Count;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));
            UIElement element = reference as UIElement;
            var children = element == null ? new List<UIElement>() : new List<UIElement>(element.GetVisualChildren());
            if (childIndex < 0 || childIndex >= children.Count)
                throw new ArgumentOutOfRangeException(nameof(childIndex));
            return children[childIndex];
        }

        public static IEnumerable<Popup> GetOpenPopups()
        {
            lock (Popup.OpenPopups)
                return new List<Popup>(Popup.OpenPopups);
        }
    }
}
