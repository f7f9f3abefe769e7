using System;

namespace ValmeVan.Presentation.Converters
{
    /// <summary>
    /// Binding converter that returns a read-only flag. Only codes 1, 2 and 9001 make the field
    /// editable. Everything else, including null, keeps it read-only.
    /// </summary>
    public class CodeGunToReadOnly : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts source value to target. Возвращает false, если код В. Рождения соответствует определённым вариантам, которые позволят не удалять введённое значения после изменения вида пушнины.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var toReturn = true;
            try
            {
                // The cast accepts only a boxed int or null. Any other boxed type, such as a
                // short, throws, and the catch keeps the field read-only.
                var val = (int?)value;
                if (val == 1 || val == 2 || val == 9001)
                {//1, 2 и 9001 - это коды, в которых можно редактировать код В. Рождения после изменения его вида
                    toReturn = false;
                }
            }
            catch (Exception exc)
            {
                //ignored
            }
            return toReturn;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way binding only.
            throw new NotSupportedException();
        }
    }
}
