/*
 * Adds up the bound values that parse as integers and returns the sum as a double, starting from
 * zero.
 */
using System;
using System.Windows.Data;

namespace ValmeVan.Presentation.Converters
{
    class PanelDimensionsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var height = new double?(0);
            foreach (var value in values)
            {
                int centerOffset;
                // Each value is parsed from its ToString, so "10", "abc" and 5 give 15; decimal
                // text such as "2.5" fails to parse and is skipped.
                if (int.TryParse(value.ToString(), out centerOffset))
                {
                    height = height + centerOffset;
                }
            }
            return height;
        }
        
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
