/*
 * Chooses a background brush for a program type. A fresh SolidColorBrush is built from a hex ARGB
 * string on each call. Four enum members get their own color. Anything else, including a value
 * that cannot be cast to ProgramTypes, keeps the default brush.
 */
using System;
using ValmeVan.Domain.Models.Enums;
using System.Windows.Data;
using System.Windows.Media;

namespace ValmeVan.Presentation.Converters
{
    public class ProgramTypeToColor : IValueConverter
    {
        /// <summary>
        /// Converts program type to background brush
        /// </summary>
        /// <param name="value">Program type</param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns>SolidColorBrush value</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The default brush is returned for a null value, a non-enum value and any member
            // missing from the switch.
            var colorBrush = new SolidColorBrush(ValmeVan.Presentation.Helpers.ColorFromHexHelper.GetColorFromHex("#FFD8EBFF"));
            try
            {
                
                // The unboxing throws for null or another boxed type, and the empty catch then
                // leaves the default brush.
                var programType = (ProgramTypes)value;
                // Only Export, CallCenter, Import and Other replace the default.
                switch (programType)
                {
                    case ProgramTypes.Export:
                        colorBrush = new SolidColorBrush(ValmeVan.Presentation.Helpers.ColorFromHexHelper.GetColorFromHex("#FFBAF7B9"));
                        break;
                    case ProgramTypes.CallCenter:
                        colorBrush = new SolidColorBrush(ValmeVan.Presentation.Helpers.ColorFromHexHelper.GetColorFromHex("#FFC4D5FF"));
                        break;
                    case ProgramTypes.Import:
                        colorBrush = new SolidColorBrush(ValmeVan.Presentation.Helpers.ColorFromHexHelper.GetColorFromHex("#FFFFA5C0"));
                        break;
                    case ProgramTypes.Other:
                        colorBrush = new SolidColorBrush(ValmeVan.Presentation.Helpers.ColorFromHexHelper.GetColorFromHex("#FFF7EED2"));
                        break;

                }
                
            }
            catch (Exception)
            {
                //ignored
            }
            return colorBrush;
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
            // The brush is passed back unchanged and is not turned back into a program type.
            return value;
        }
    }
}
