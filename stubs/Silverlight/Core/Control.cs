// Stand-in for Silverlight 4's System.Windows.Controls.Control, ContentControl, ContentPresenter and
// UserControl. A Control applies its template (from its Style, or the default style in its
// assembly's themes/Generic.xaml found by DefaultStyleKey) when it joins the live tree or
// ApplyTemplate is called; OnApplyTemplate then runs and GetTemplateChild finds the template's names.
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public abstract class Control : FrameworkElement
    {
        public static readonly DependencyProperty TemplateProperty =
            DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), null);
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty IsTabStopProperty =
            DependencyProperty.Register("IsTabStop", typeof(bool), typeof(Control), new PropertyMetadata(true));
        public static readonly DependencyProperty BackgroundProperty =
            DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderBrushProperty =
            DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderThicknessProperty =
            DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty =
            DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), new PropertyMetadata(new SolidColorBrush(Colors.Black)));
        public static readonly DependencyProperty FontSizeProperty =
            DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(11.0));
        public static readonly DependencyProperty FontFamilyProperty =
            DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), new PropertyMetadata(new FontFamily("Portable User Interface")));
        public static readonly DependencyProperty FontWeightProperty =
            DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(Control), new PropertyMetadata(FontWeights.Normal));
        public static readonly DependencyProperty FontStyleProperty =
            DependencyProperty.Register("FontStyle", typeof(FontStyle), typeof(Control), new PropertyMetadata(FontStyles.Normal));
        public static readonly DependencyProperty PaddingProperty =
            DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register("HorizontalContentAlignment", typeof(HorizontalAlignment), typeof(Control), new PropertyMetadata(HorizontalAlignment.Left));
        public static readonly DependencyProperty VerticalContentAlignmentProperty =
            DependencyProperty.Register("VerticalContentAlignment", typeof(VerticalAlignment), typeof(Control), new PropertyMetadata(VerticalAlignment.Top));
        public static readonly DependencyProperty DefaultStyleKeyProperty =
            DependencyProperty.Register("DefaultStyleKey", typeof(object), typeof(Control), null);

        ControlTemplate _appliedTemplate;
        bool _defaultStyleLooked;
        bool _enteringLive;

        /// <summary>The root of the applied template (VisualTreeHelper.GetChild(control, 0)).</summary>
        internal FrameworkElement TemplateRoot { get; private set; }

        internal NameScope TemplateNameScope { get; private set; }

        public ControlTemplate Template
        {
            get => (ControlTemplate)GetValue(TemplateProperty);
            set => SetValue(TemplateProperty, value);
        }

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public bool IsTabStop
        {
            get => (bool)GetValue(IsTabStopProperty);
            set => SetValue(IsTabStopProperty, value);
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

        public Brush Foreground
        {
            get => (Brush)GetValue(ForegroundProperty);
            set => SetValue(ForegroundProperty, value);
        }

        public double FontSize
        {
            get => (double)GetValue(FontSizeProperty);
            set => SetValue(FontSizeProperty, value);
        }

        public FontFamily FontFamily
        {
            get => (FontFamily)GetValue(FontFamilyProperty);
            set => SetValue(FontFamilyProperty, value);
        }

        public FontWeight FontWeight
        {
            get => (FontWeight)GetValue(FontWeightProperty);
            set => SetValue(FontWeightProperty, value);
        }

        public FontStyle FontStyle
        {
            get => (FontStyle)GetValue(FontStyleProperty);
            set => SetValue(FontStyleProperty, value);
        }

        public Thickness Padding
        {
            get => (Thickness)GetValue(PaddingProperty);
            set => SetValue(PaddingProperty, value);
        }

        public HorizontalAlignment HorizontalContentAlignment
        {
            get => (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty);
            set => SetValue(HorizontalContentAlignmentProperty, value);
        }

        public VerticalAlignment VerticalContentAlignment
        {
            get => (VerticalAlignment)GetValue(VerticalContentAlignmentProperty);
            set => SetValue(VerticalContentAlignmentProperty, value);
        }

        protected object DefaultStyleKey
        {
            get => GetValue(DefaultStyleKeyProperty);
            set => SetValue(DefaultStyleKeyProperty, value);
        }

        /// <summary>Takes focus when enabled, a tab stop, visible and shown (in the live tree).</summary>
        public bool Focus()
        {
            return IsEnabled && IsTabStop && Visibility == Visibility.Visible && IsLive;
        }

        /// <summary>Builds the template from Template (after the default style is looked up); true when a new one was applied.</summary>
        public bool ApplyTemplate()
        {
            EnsureDefaultStyle();
            ControlTemplate template = Template;
            if (template == _appliedTemplate)
                return false;
            if (TemplateRoot != null)
            {
                FrameworkElement old = TemplateRoot;
                TemplateRoot = null;
                TemplateNameScope = null;
                ClearParent(old, this);
            }
            _appliedTemplate = template;
            if (template == null)
                return false;
            NameScope scope;
            FrameworkElement root = template.Instantiate(this, out scope) as FrameworkElement;
            TemplateNameScope = scope;
            TemplateRoot = root;
            if (root != null)
            {
                root.ParentNode = this;
                root.OnParentChanged();
            }
            OnApplyTemplate();
            if (root != null && IsLive && !_enteringLive)
                root.EnterLiveTree();
            return true;
        }

        protected DependencyObject GetTemplateChild(string childName)
        {
            return TemplateNameScope?.Find(childName) as DependencyObject;
        }

        void EnsureDefaultStyle()
        {
            if (_defaultStyleLooked)
                return;
            _defaultStyleLooked = true;
            Style style = ThemeResources.FindDefaultStyle(DefaultStyleKey);
            if (style != null)
                ApplyStyle(style, true);
        }

        internal override void OnEnteringLiveTree()
        {
            base.OnEnteringLiveTree();
            _enteringLive = true;
            try
            {
                ApplyTemplate();
            }
            finally
            {
                _enteringLive = false;
            }
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == TemplateProperty)
            {
                if (IsLive || _appliedTemplate != null)
                    ApplyTemplate();
            }
        }

        internal override IEnumerable<UIElement> GetVisualChildren()
        {
            if (TemplateRoot != null)
                return new UIElement[] { TemplateRoot };
            return GetNonTemplateChildren();
        }

        /// <summary>Children shown when there is no template (content, items).</summary>
        internal virtual IEnumerable<UIElement> GetNonTemplateChildren()
        {
            return Array.Empty<UIElement>();
        }

        protected virtual void OnKeyDown(KeyEventArgs e) { }
        protected virtual void OnKeyUp(KeyEventArgs e) { }
        protected virtual void OnMouseLeftButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnMouseLeftButtonUp(MouseButtonEventArgs e) { }
        protected virtual void OnMouseRightButtonDown(MouseButtonEventArgs e) { }
        protected virtual void OnDrop(DragEventArgs e) { }

        internal override void OnKeyDownInternal(KeyEventArgs e) => OnKeyDown(e);
        internal override void OnKeyUpInternal(KeyEventArgs e) => OnKeyUp(e);
        internal override void OnMouseLeftButtonDownInternal(MouseButtonEventArgs e) => OnMouseLeftButtonDown(e);
        internal override void OnMouseLeftButtonUpInternal(MouseButtonEventArgs e) => OnMouseLeftButtonUp(e);
        internal override void OnMouseRightButtonDownInternal(MouseButtonEventArgs e) => OnMouseRightButtonDown(e);
        internal override void OnDropInternal(DragEventArgs e) => OnDrop(e);
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), null);
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), null);

        readonly ContentHost _host;

        public ContentControl()
        {
            _host = new ContentHost(this);
        }

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        /// <summary>What shows the content: the content itself when an element, else its ContentTemplate's tree.</summary>
        internal UIElement PresentedContent => _host.Presented;

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == ContentProperty)
            {
                _host.Update(e.OldValue, Content, ContentTemplate, ContentTemplate);
            }
            else if (e.Property == ContentTemplateProperty)
            {
                _host.Update(Content, Content, (DataTemplate)e.OldValue, ContentTemplate);
            }
        }

        internal override IEnumerable<UIElement> GetNonTemplateChildren()
        {
            UIElement presented = _host.Presented;
            return presented != null ? new[] { presented } : Array.Empty<UIElement>();
        }

        internal override IEnumerable<UIElement> GetLogicalChildren()
        {
            UIElement presented = _host.Presented;
            return presented != null ? new[] { presented } : Array.Empty<UIElement>();
        }
    }

    /// <summary>
    /// Shows an object: an element is parented to the owner; anything else with a template gets the
    /// template's tree (parented to the owner) with the object as its DataContext.
    /// </summary>
    sealed class ContentHost
    {
        readonly FrameworkElement _owner;
        UIElement _templated;

        internal ContentHost(FrameworkElement owner)
        {
            _owner = owner;
        }

        internal UIElement Presented { get; private set; }

        internal void Update(object oldContent, object newContent, DataTemplate oldTemplate, DataTemplate newTemplate)
        {
            if (!ReferenceEquals(oldContent, newContent) && oldContent is UIElement oldElement)
                UIElement.ClearParent(oldElement, _owner);
            if (newContent is UIElement element)
            {
                DropTemplated();
                UIElement.SetParent(element, _owner);
                Presented = element;
                return;
            }
            if (newTemplate == null)
            {
                DropTemplated();
                Presented = null;
                return;
            }
            if (_templated == null || oldTemplate != newTemplate)
            {
                DropTemplated();
                _templated = newTemplate.LoadContent() as UIElement;
                if (_templated is FrameworkElement fe)
                    fe.DataContext = newContent;
                Presented = _templated;
                UIElement.SetParent(_templated, _owner);
            }
            else
            {
                if (_templated is FrameworkElement fe)
                    fe.DataContext = newContent;
                Presented = _templated;
            }
        }

        void DropTemplated()
        {
            if (_templated != null)
            {
                UIElement old = _templated;
                _templated = null;
                UIElement.ClearParent(old, _owner);
            }
        }
    }

    [ContentProperty("Content")]
    public class ContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(object), typeof(ContentPresenter), null);
        public static readonly DependencyProperty ContentTemplateProperty =
            DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentPresenter), null);

        readonly ContentHost _host;
        bool _ownContent;

        public ContentPresenter()
        {
            _host = new ContentHost(this);
        }

        public object Content
        {
            get => GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        public DataTemplate ContentTemplate
        {
            get => (DataTemplate)GetValue(ContentTemplateProperty);
            set => SetValue(ContentTemplateProperty, value);
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == ContentProperty || e.Property == ContentTemplateProperty)
            {
                // {TemplateBinding Content} in a ContentControl's template shows that control's
                // content, which stays the control's child.
                ContentControl owner = TemplatedParentInternal as ContentControl;
                bool showsOwner = owner != null && Equals(Content, owner.Content);
                object oldContent = e.Property == ContentProperty ? e.OldValue : Content;
                DataTemplate oldTemplate = e.Property == ContentTemplateProperty ? (DataTemplate)e.OldValue : ContentTemplate;
                if (showsOwner)
                {
                    if (_ownContent)
                        _host.Update(_ownContent ? oldContent : null, null, oldTemplate, null);
                    _ownContent = false;
                }
                else
                {
                    _host.Update(_ownContent ? oldContent : null, Content, oldTemplate, ContentTemplate);
                    _ownContent = true;
                }
            }
        }

        /// <summary>Without its own Content, a presenter in a ContentControl's template shows that control's content.</summary>
        internal override IEnumerable<UIElement> GetVisualChildren()
        {
            UIElement presented = _ownContent ? _host.Presented : (TemplatedParentInternal as ContentControl)?.PresentedContent;
            return presented != null ? new[] { presented } : Array.Empty<UIElement>();
        }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), null);

        public UserControl()
        {
            // A UserControl is not a tab stop in Silverlight.
            SetStyleValue(IsTabStopProperty, false, true, true);
        }

        public UIElement Content
        {
            get => (UIElement)GetValue(ContentProperty);
            set => SetValue(ContentProperty, value);
        }

        internal override void OnPropertyChangedInternal(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChangedInternal(e);
            if (e.Property == ContentProperty)
            {
                ClearParent(e.OldValue as UIElement, this);
                SetParent(e.NewValue as UIElement, this);
            }
        }

        internal override IEnumerable<UIElement> GetNonTemplateChildren()
        {
            UIElement content = Content;
            return content != null ? new[] { content } : Array.Empty<UIElement>();
        }

        internal override IEnumerable<UIElement> GetLogicalChildren()
        {
            return GetNonTemplateChildren();
        }
    }
}
