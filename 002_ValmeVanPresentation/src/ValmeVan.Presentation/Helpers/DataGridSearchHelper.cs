using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace ValmeVan.Presentation.Helpers
{
    /// <summary>
    /// Контекстный поиск по видимым столбцам таблицы
    /// </summary>
    public static class DataGridSearchHelper
    {
        /// <summary>
        /// Найти строку, в видимой ячейке которой есть слово; найденная строка выделяется и прокручивается в видимую область
        /// </summary>
        /// <param name="grid">таблица</param>
        /// <param name="word">искомое слово</param>
        /// <param name="next">искать следующее совпадение после текущей строки (то же слово, что и в прошлый раз)</param>
        /// <param name="currentIndex">индекс текущей строки</param>
        /// <returns>индекс найденной строки или -1</returns>
        public static int QuickSearch(DataGrid grid, string word, bool next, int currentIndex)
        {
            if (grid == null || string.IsNullOrEmpty(word))
                return -1;

            var items = grid.Items.Cast<object>().Where(i => i != CollectionView.NewItemPlaceholder).ToList();
            if (items.Count == 0)
                return -1;

            var columns = grid.Columns.Where(c => c.Visibility == Visibility.Visible).ToList();
            var start = next ? currentIndex + 1 : Math.Max(currentIndex, 0);
            for (int n = 0; n < items.Count; n++)
            {
                var index = (start + n) % items.Count;
                var item = items[index];
                if (columns.Any(c => Contains(c.OnCopyingCellClipboardContent(item), word)))
                {
                    grid.SelectedItem = item;
                    grid.ScrollIntoView(item);
                    return index;
                }
            }
            return -1;
        }

        private static bool Contains(object value, string word)
        {
            return value != null && value.ToString().IndexOf(word, StringComparison.CurrentCultureIgnoreCase) >= 0;
        }
    }
}
