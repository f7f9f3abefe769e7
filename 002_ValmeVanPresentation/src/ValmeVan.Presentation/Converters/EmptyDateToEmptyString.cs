using System;
using System.Globalization;
using System.Windows.Data;

namespace ValmeVan.Presentation.Converters
{
    /// <summary>
    /// IValueConverter. Заменяет служебные даты сервера пустым значением.
    /// </summary>
    public class EmptyDateToEmptyString : IValueConverter
    {
        /// <summary>
        /// Обрабатывает дату, создавая для служебной даты обязательного при программном создании документа свойства (В ReadOnly режиме) пустую ячейку.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            DateTime? ret = null;
            if (value is DateTime)
            {
                var converted = (DateTime)value;
                // Three placeholder dates are hidden: 30.12.1899, 01.01.0001 (DateTime.MinValue)
                // and 01.01.1900. Only the date part is compared, so any time of day on those
                // dates is hidden too.
                if (converted.Year == 1899 && converted.Month == 12 && converted.Day == 30 ||
                    (converted.Year == 1 && converted.Month == 1 && converted.Day == 1) ||
                    (converted.Year == 1900 && converted.Month == 1 && converted.Day == 1))
                {
                    return ret; //1900-1-1 это служеюная дата сервера, не показываем её на экране.
                }
            }
            // A non-null DateTime? boxes as a plain DateTime and is already handled above. A null
            // value falls through and is returned as null.
            if (value is DateTime?)
            {
                var converted = (DateTime?)value;
                if (converted.HasValue)
                {
                    if (converted.Value.Year == 1899 && converted.Value.Month == 12 && converted.Value.Day == 30 ||
                        (converted.Value.Year == 1 && converted.Value.Month == 1 && converted.Value.Day == 1) ||
                        (converted.Value.Year == 1900 && converted.Value.Month == 1 && converted.Value.Day == 1))
                    {
                        return ret; //1900-1-1 это служеюная дата сервера, не показываем её на экране.
                    }
                }
            }
            // Values that are not dates pass through unchanged.
            return value;
        }

        /// <summary>
        /// Обрабатывает дату. В случае пустоты проставляет служебную дату сервера (30.12.1899).
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an exact empty string becomes 30.12.1899. Null, whitespace and any other text
            // are returned as is.
            if (value != null)
            {
                if (value.ToString() == "")
                {
                    return new DateTime(1899, 12, 30);
                }
            }
            return value;
        }
    }
}
