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
            Type c = typeof(Colors);
            PropertyInfo[] array = c.GetProperties(BindingFlags.Public | 
                                                   BindingFlags.Static);
            // Only Color-typed public static properties of Colors are taken, and Transparent is
            // dropped.
            IEnumerable<Color> colorList = (from item in array
                                            where item.PropertyType == typeof(Color) 
                                                  && item.Name != "Transparent"
                                            select (Color)item.GetValue(null, null));
            // The query is deferred, so every enumeration of Brushes builds fresh SolidColorBrush
            // instances.
            Brushes = colorList.Select(b => new SolidColorBrush(b));
        }

        public static IEnumerable<SolidColorBrush> Brushes { get; private set; }
    }
}
