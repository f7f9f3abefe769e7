using System;
using System.Linq;
using System.Windows.Data;

namespace ValmeVan.Presentation.Converters
{
    /// <summary>
    /// The target never receives null: a missing date is replaced with DateTime.MinValue in both
    /// directions.
    /// </summary>
    public class DateToNullableDate : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Mthod. Convert values from data object to textbox
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Null or any value that is not a DateTime is shown as DateTime.MinValue.
            DateTime toReturn = DateTime.MinValue;
            if (value is DateTime)
            {
                toReturn = (DateTime)value;
            }
            return toReturn;
        }

        /// <summary>
        /// Convert back: convert textbox value to data object
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A cleared field (null) fails the DateTime? type test and is written back as
            // DateTime.MinValue.
            DateTime toReturn = DateTime.MinValue;
            if (value is DateTime?)
            {
                var nd = value as DateTime?;
                if (nd.HasValue)
                {
                    toReturn = nd.Value;
                }
            }
            return toReturn;
        }
    }
}
