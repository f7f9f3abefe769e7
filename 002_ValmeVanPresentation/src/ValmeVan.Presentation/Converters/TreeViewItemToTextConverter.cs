using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;

namespace ValmeVan.Presentation.Converters
{
    /// <summary>
    /// Ковертит элемент TreeViewItem в строку, соответстующую его заголовку
    /// </summary>
    public class TreeViewItemToTextConverter : IValueConverter
    {
        /// <summary>
        /// Coverts input value to empty string "" (if no value can be converted), or to the header text
        /// </summary>
        /// <param name="value">
        /// Value to convert. If such value is a TreeViewItem,
        /// it returns the text of its header
        /// </param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>string value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The result is "" for null, for a value that is not a TreeViewItem, and for any
            // exception while reading the header.
            var toReturn = "";
            try
            {
                if (value != null)
                {
                    if (value is TreeViewItem)
                    {
                        var item = (TreeViewItem)value;
                        // Header.ToString() runs first, so a null Header throws and the catch
                        // leaves "".
                        var text = item.Header.ToString(); ;
                        var block = item.Header as TextBlock;
                        if (block != null)
                        {
                            text = "";                           
                            // Only top-level Run inlines are joined, in order. Text inside Span,
                            // Bold or Hyperlink and line breaks is not collected.
                            text = block.Inlines.OfType<Run>().Aggregate(text, (current, line) => current + line.Text);
                        }
                        toReturn = text;
                    }
                }
            }
            catch (Exception exc)
            {
                //ignored
            }

            return toReturn;
        }

        /// <summary>
        /// Мthod. Convert back: returns value unchanged
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Returns the text itself; no TreeViewItem is reconstructed.
            return value;
        }
    }
}
