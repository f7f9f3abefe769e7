using System;

namespace ValmeVan.Presentation.Converters
{
    /// <summary>
    /// Returns a read-only flag for the quantity field. Codes 1, 3, 4, 5 and 6 make it editable.
    /// Null, other codes, and values that are not boxed ints keep it read-only.
    /// </summary>
    public class GunQuantityToReadOnly : System.Windows.Data.IValueConverter
    {
        /// <summary>
        /// Converts source value to target. Возвращает false, если вид В. Рождения соответствует кодам, в которых можно редактировать количество.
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
                var val = (int?)value;
                if (val == 1 || val == 3 || val == 4 || val == 5 || val == 6)
                    //1, 3, 4, 5 и 6 - это коды, в которых можно редактировать количество В. Рождения после изменения его вида
                {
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
