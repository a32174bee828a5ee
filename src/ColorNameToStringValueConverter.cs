/*
 * Turns a Color into the name of the matching Colors property for display, or into the color's own
 * text when no named color equals it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace GradFlash
{
    public class ColorNameToStringValueConverter : IValueConverter
    {
        private static System.Reflection.PropertyInfo[] colorprops;

        /// <summary>
        /// Reads the Colors properties by reflection once per type, so each conversion only
        /// compares values.
        /// </summary>
        static ColorNameToStringValueConverter()
        {
            Type ctype = typeof(Colors);
            colorprops = ctype.GetProperties(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The first match wins; for example, the value of Colors.Red yields Red.
            string result = colorprops.Where<System.Reflection.PropertyInfo>(p => p.PropertyType == typeof(Color) && (Color)p.GetValue(null, null) == (Color)value).Select(p => p.Name).FirstOrDefault();
            return string.IsNullOrEmpty(result) ? value.ToString() : result;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
