/*
 * Builds one SolidColorBrush for each public static Color property on Colors, except Transparent,
 * and exposes them as Brushes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Reflection;

namespace GradFlash
{
    public class StockSolidBrushes
    {
        static StockSolidBrushes()
        {
            PropertyInfo[] colorProperties = typeof(Colors).GetProperties(BindingFlags.Public | 
                                                   BindingFlags.Static);
            IEnumerable<Color> colors = (from property in colorProperties
                                            where property.PropertyType == typeof(Color) 
                                                  && property.Name != "Transparent"
                                            select (Color)property.GetValue(null, null));
            // The query is deferred, so each enumeration of Brushes creates new brush instances.
            Brushes = colors.Select(color => new SolidColorBrush(color));
        }

        public static IEnumerable<SolidColorBrush> Brushes { get; private set; }
    }
}
