using System.Windows.Media;

namespace ValmeVan.Presentation.Helpers
{
    public static class ColorFromHexHelper
    {
        /// <summary>
        /// Цвет из строки вида #AARRGGBB или #RRGGBB
        /// </summary>
        public static Color GetColorFromHex(string hex)
        {
            return (Color)ColorConverter.ConvertFromString(hex);
        }
    }
}
