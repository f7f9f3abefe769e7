using System;
using System.Globalization;
using System.Windows.Data;

namespace ValmeVan.Presentation.Converters
{
    /// <summary>
    /// IValueConverter. Ковертит input-значение в DateTime? (или closable пусто) и в выходное значение, если вход - это дата. Формат: dd.MM.yyyy HH:mm
    /// </summary>
    public class NullableDateTimeToString : IValueConverter
    {
        /// <summary>
        /// Coverts input value to empty string "" (if no value can be converted), or to converted string
        /// </summary>
        /// <param name="value">
        /// Value to convert. If such value is a date,
        /// it returns the formatted date
        /// </param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? converted = null;
            // The DateTime? test also accepts a boxed DateTime. Null or any other type gives "".
            if (value is DateTime?)
            {
                converted = value as DateTime?;
            }
            try
            {
                if (converted.HasValue)
                {
                    // Seconds are not shown, so a round trip through ConvertBack drops them.
                    var formatted = converted.Value.ToString("dd.MM.yyyy HH:mm");
                    return formatted;
                }
            }
            catch (Exception)
            {
                //ignored
            }
            return "";
        }

        /// <summary>
        /// Мthod. Convert back: convert data object to textbox
        /// </summary>
        /// <param name="value">"dd.MM.yyyy"</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>Datatime?, null in case of error</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? dateTime = null; //'dd.MM.yyyy'
            var formatted = value.ToString();
            if (!string.IsNullOrEmpty(formatted))
            {
                // Underscores are removed first, so only the characters the user actually typed
                // are parsed.
                var clearString = formatted.Replace("_", "");
                var result = DateTime.MinValue;
                // Parses with ru-RU rules (day before month) whatever the user's culture is. A
                // failed parse leaves MinValue and returns null, so text equal to
                // DateTime.MinValue also becomes null.
                DateTime.TryParse(clearString, new CultureInfo("ru-RU"), DateTimeStyles.None, out result);
                if (result != DateTime.MinValue)
                {
                    dateTime = result;
                }
            }
            return dateTime;
        }
    }
}
