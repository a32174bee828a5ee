/*
 * Provides a ListBox subclass with its own default style and an ItemHeight property, plus two
 * binding converters: one turns a card into its 1-based position in a card list, and the other
 * inverts a bool in both directions.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GradFlash
{
    public class CardThumbnailListBox : ListBox
    {
        public CardThumbnailListBox()
        {
            // Makes the control use the style keyed to this type instead of the plain ListBox
            // style.
            DefaultStyleKey = typeof(CardThumbnailListBox);
        }

        public static readonly DependencyProperty ItemHeightProperty =
            DependencyProperty.Register("ItemHeight", typeof(double), typeof(CardThumbnailListBox), new PropertyMetadata(127.0, new PropertyChangedCallback(OnItemHeightChanged)));

        public double ItemHeight
        {
            get
            {
                return (double)GetValue(ItemHeightProperty);
            }
            set
            {
                SetValue(ItemHeightProperty, value);
            }
        }

        private static void OnItemHeightChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
        {
            double newHeight = (double)e.NewValue;
        }
    }

    public class CardThumbnailItemIndexConverter : IValueConverter
    {
        public System.Collections.Generic.IList<Card> Cards { get; set; }

        /// <summary>
        /// IndexOf gives a zero-based position or -1, so the third card shows 3 and a card missing
        /// from Cards shows 0. Cards must be set before the binding runs.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return Cards.IndexOf((Card)value) + 1;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class NegationBoolConverter : IValueConverter
    {
        /// <summary>
        /// Negating in both directions lets a two-way binding write back the inverse of what it
        /// shows.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(bool)value;
        }
    }
}
