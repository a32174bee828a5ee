// Stand-in for Silverlight 4's panels and their collections: System.Windows.PresentationFrameworkCollection<T>,
// System.Windows.Controls.UIElementCollection, Panel, Grid (RowDefinition(s), ColumnDefinition(s)),
// StackPanel, Canvas and Border. Children set Parent; attached properties (Grid.Row, Canvas.Left, ...)
// are kept on the child; nothing is measured or arranged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows
{
    /// <summary>A list that tells its owner of each item added or removed.</summary>
    public abstract class PresentationFrameworkCollection<T> : DependencyObject, IList<T>, IList
    {
        readonly List<T> _items = new List<T>();

        internal virtual void OnItemAdded(T item) { }
        internal virtual void OnItemRemoved(T item) { }

        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public bool IsFixedSize => false;
        public bool IsSynchronized => false;
        public object SyncRoot => _items;

        public T this[int index]
        {
            get => _items[index];
            set
            {
                T old = _items[index];
                _items[index] = value;
                OnItemRemoved(old);
                OnItemAdded(value);
            }
        }

        object IList.this[int index]
        {
            get => this[index];
            set => this[index] = (T)value;
        }

        public void Add(T value)
        {
            Insert(_items.Count, value);
        }

        int IList.Add(object value)
        {
            Add((T)value);
            return _items.Count - 1;
        }

        public void Insert(int index, T value)
        {
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            _items.Insert(index, value);
            try
            {
                OnItemAdded(value);
            }
            catch
            {
                _items.Remove(value);
                throw;
            }
        }

        void IList.Insert(int index, object value) => Insert(index, (T)value);

        public bool Remove(T value)
        {
            int index = _items.IndexOf(value);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        void IList.Remove(object value)
        {
            if (value is T item)
                Remove(item);
        }

        public void RemoveAt(int index)
        {
            T item = _items[index];
            _items.RemoveAt(index);
            OnItemRemoved(item);
        }

        public void Clear()
        {
            var old = new List<T>(_items);
            _items.Clear();
            foreach (T item in old)
                OnItemRemoved(item);
        }

        public bool Contains(T value) => _items.Contains(value);
        bool IList.Contains(object value) => value is T item && _items.Contains(item);
        public int IndexOf(T value) => _items.IndexOf(value);
        int IList.IndexOf(object value) => value is T item ? _items.IndexOf(item) : -1;
        public void CopyTo(T[] array, int index) => _items.CopyTo(array, index);
        void ICollection.CopyTo(Array array, int index) => ((ICollection)_items).CopyTo(array, index);
        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }
}

namespace System.Windows.Controls
{
    /// <summary>A panel's children: adding sets the child's parent (and loads it when the panel is shown).</summary>
    public sealed class UIElementCollection : PresentationFrameworkCollection<UIElement>
    {
        readonly UIElement _owner;

        internal UIElementCollection(UIElement owner)
        {
            _owner = owner;
        }

        internal override void OnItemAdded(UIElement item) => UIElement.SetParent(item, _owner);
        internal override void OnItemRemoved(UIElement item) => UIElement.ClearParent(item, _owner);
    }

    [ContentProperty("Children")]
    public abstract class Panel : FrameworkElement
    {
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Panel), null);

        protected Panel()
        {
            Children = new UIElementCollection(this);
        }

        public UIElementCollection Children { get; }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        internal override IEnumerable<UIElement> GetVisualChildren()
        {
            return new List<UIElement>(Children);
        }
    }

    public sealed class RowDefinition : DependencyObject
    {
        public static readonly DependencyProperty HeightProperty =
            DependencyProperty.Register("Height", typeof(GridLength), typeof(RowDefinition), new PropertyMetadata(new GridLength(1.0, GridUnitType.Star)));

        public GridLength Height
        {
            get => (GridLength)GetValue(HeightProperty);
            set => SetValue(HeightProperty, value);
        }

    }

    public sealed class ColumnDefinition : DependencyObject
    {
        public static readonly DependencyProperty WidthProperty =
            DependencyProperty.Register("Width", typeof(GridLength), typeof(ColumnDefinition), new PropertyMetadata(new GridLength(1.0, GridUnitType.Star)));

        public GridLength Width
        {
            get => (GridLength)GetValue(WidthProperty);
            set => SetValue(WidthProperty, value);
        }

    }

    public sealed class RowDefinitionCollection : PresentationFrameworkCollection<RowDefinition>
    {
        internal RowDefinitionCollection()
        {
        }
    }

    public sealed class ColumnDefinitionCollection : PresentationFrameworkCollection<ColumnDefinition>
    {
        internal ColumnDefinitionCollection()
        {
        }
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty =
            DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty =
            DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty RowSpanProperty =
            DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty =
            DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public Grid()
        {
            RowDefinitions = new RowDefinitionCollection();
            ColumnDefinitions = new ColumnDefinitionCollection();
        }

        public RowDefinitionCollection RowDefinitions { get; }
        public ColumnDefinitionCollection ColumnDefinitions { get; }

        public static void SetRow(FrameworkElement element, int value) => element.SetValue(RowProperty, value);
        public static void SetColumn(FrameworkElement element, int value) => element.SetValue(ColumnProperty, value);
        public static void SetRowSpan(FrameworkElement element, int value) => element.SetValue(RowSpanProperty, value);
        public static void SetColumnSpan(FrameworkElement element, int value) => element.SetValue(ColumnSpanProperty, value);
    }

    public class StackPanel : Panel
    {
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(StackPanel), new PropertyMetadata(Orientation.Vertical));

        public Orientation Orientation
        {
            get => (Orientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty =
            DependencyProperty.RegisterAttached("Left", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));
        public static readonly DependencyProperty TopProperty =
            DependencyProperty.RegisterAttached("Top", typeof(double), typeof(Canvas), new PropertyMetadata(0.0));

        public static double GetLeft(UIElement element) => (double)element.GetValue(LeftProperty);
        public static void SetLeft(UIElement element, double length) => element.SetValue(LeftProperty, length);
        public static double GetTop(UIElement element) => (double)element.GetValue(TopProperty);
        public static void SetTop(UIElement element, double length) => element.SetValue(TopProperty, length);
    }

    [ContentProperty("Child")]
    public sealed class Border : FrameworkElement
    {
        public static readonly DependencyProperty ChildProperty =
            DependencyProperty.Register("Child", typeof(UIElement), typeof(Border), null);
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Border), null);
        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Border), null);
        public static readonly DependencyProperty CornerRadiusProperty =
            DependencyProperty.Register("CornerRadius", typeof(CornerRadius), typeof(Border), null);

        public UIElement Child
        {
            get => (UIElement)GetValue(ChildProperty);
            set => SetValue(ChildProperty, value);
        }

        public Brush Background
        {
            get => (Brush)GetValue(BackgroundProperty);
            set => SetValue(BackgroundProperty, value);
        }

        public Brush BorderBrush
        {
            get => (Brush)GetValue(BorderBrushProperty);
            set => SetValue(BorderBrushProperty, value);
        }

        public Thickness BorderThickness
        {
            get => (Thickness)GetValue(BorderThicknessProperty);
            set => SetValue(BorderThicknessProperty, value);
        }

        public CornerRadius CornerRadius
        {
            get => (CornerRadius)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == ChildProperty)
            {
                ClearParent(e.OldValue as UIElement, this);
                SetParent(e.NewValue as UIElement, this);
            }
        }

        internal override IEnumerable<UIElement> GetVisualChildren()
        {
            UIElement child = Child;
            return child != null ? new[] { child } : Array.Empty<UIElement>();
        }
    }
}
