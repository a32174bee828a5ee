// Stand-in for Silverlight 4's System.Windows.Data: Binding, IValueConverter, BindingExpressionBase,
// BindingExpression. A binding reads its property (or, without a path, the whole) of the target's
// DataContext, passes it through its Converter if it has one, and follows INotifyPropertyChanged and
// DataContext changes.
using System.ComponentModel;
using System.Globalization;

namespace System.Windows.Data;

public interface IValueConverter
{
    object Convert(object value, Type targetType, object parameter, CultureInfo culture);
    object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
}

/// <summary>
/// Every binding here reads from the target's DataContext in one direction only; Silverlight's
/// Binding also offers Source, ElementName, RelativeSource, Mode and ConverterParameter, which this
/// one lacks.
/// </summary>
public class Binding
{
    public Binding() { }

    public Binding(string path) => Path = new PropertyPath(path);

    public PropertyPath Path { get; }

    public IValueConverter Converter { get; set; }
}

public abstract class BindingExpressionBase
{
    internal abstract void Detach();

    internal virtual void OnDataContextChanged() { }
}

public sealed class BindingExpression : BindingExpressionBase
{
    readonly FrameworkElement _target;
    readonly DependencyProperty _property;
    readonly Binding _binding;
    Action _unsubscribe;
    bool _detached;

    internal BindingExpression(FrameworkElement target, DependencyProperty property, Binding binding)
    {
        _target = target;
        _property = property;
        _binding = binding;
    }

    internal override void Detach()
    {
        _detached = true;
        Unsubscribe();
    }

    internal override void OnDataContextChanged() => Refresh();

    void Unsubscribe()
    {
        _unsubscribe?.Invoke();
        _unsubscribe = null;
    }

    internal void Refresh()
    {
        if (_detached)
            return;
        Unsubscribe();
        object value = _target.DataContext;
        if (_binding.Path != null && value != null)
        {
            string name = _binding.Path.Path;
            if (value is INotifyPropertyChanged source)
            {
                PropertyChangedEventHandler handler = (s, e) =>
                {
                    if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name)
                        Refresh();
                };
                source.PropertyChanged += handler;
                _unsubscribe = () => source.PropertyChanged -= handler;
            }
            value = XamlLoader.FindProperty(value.GetType(), name)?.GetValue(value);
        }
        if (_binding.Converter != null)
            value = _binding.Converter.Convert(value, _property.PropertyType, null, CultureInfo.CurrentCulture);
        _target.SetValueFromBinding(_property, XamlConverter.Coerce(value, _property.PropertyType));
    }
}

// {TemplateBinding P}: the target follows the templated parent's property P.
internal sealed class TemplateBindingExpression : BindingExpressionBase
{
    readonly DependencyObject _target, _source;
    readonly DependencyProperty _targetProperty, _sourceProperty;

    internal TemplateBindingExpression(DependencyObject target, DependencyProperty targetProperty, DependencyObject source, DependencyProperty sourceProperty)
    {
        (_target, _targetProperty, _source, _sourceProperty) = (target, targetProperty, source, sourceProperty);
        _source.EffectiveValueChanged += OnSourceChanged;
        OnSourceChanged(source, null);
    }

    internal override void Detach() => _source.EffectiveValueChanged -= OnSourceChanged;

    void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (e == null || e.Property == _sourceProperty)
            _target.SetValueFromBinding(_targetProperty, XamlConverter.Coerce(_source.GetValue(_sourceProperty), _targetProperty.PropertyType));
    }
}
