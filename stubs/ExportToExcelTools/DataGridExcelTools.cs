// Stand-in for ExportToExcelTools.DataGridExcelTools of the ExportToExcelTools library (not served):
// writes the visible columns (in display order) and the rows of a DataGrid to an .xlsx file with ClosedXML
// and opens it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using ClosedXML.Excel;

namespace ExportToExcelTools
{
    public static class DataGridExcelTools
    {
        /// <summary>
        /// Выгрузить видимые столбцы и строки таблицы в Excel
        /// </summary>
        /// <returns>путь к созданному файлу</returns>
        public static string ExportToExcel(DataGrid grid)
        {
            if (grid == null)
                return null;

            var columns = grid.Columns.Where(c => c.Visibility == Visibility.Visible).OrderBy(c => c.DisplayIndex).ToList();
            var headers = columns.Select(c => c.Header == null ? "" : c.Header.ToString()).ToList();
            var rows = new List<object[]>();
            foreach (var item in grid.Items)
            {
                if (item == CollectionView.NewItemPlaceholder)
                    continue;
                rows.Add(columns.Select(c => c.OnCopyingCellClipboardContent(item)).ToArray());
            }

            var path = Path.Combine(Path.GetTempPath(), "Export_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".xlsx");
            Write(path, headers, rows);
            Process.Start(path);
            return path;
        }

        public static void Write(string path, IList<string> headers, IEnumerable<object[]> rows)
        {
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add("Лист1");
                for (int c = 0; c < headers.Count; c++)
                {
                    sheet.Cell(1, c + 1).Value = headers[c];
                    sheet.Cell(1, c + 1).Style.Font.Bold = true;
                }

                int r = 2;
                foreach (var row in rows)
                {
                    for (int c = 0; c < row.Length; c++)
                        SetValue(sheet.Cell(r, c + 1), row[c]);
                    r++;
                }

                sheet.Columns().AdjustToContents();
                workbook.SaveAs(path);
            }
        }

        private static void SetValue(IXLCell cell, object value)
        {
            if (value == null)
                return;
            if (value is DateTime)
                cell.Value = (DateTime)value;
            else if (value is bool)
                cell.Value = (bool)value;
            else if (value is int || value is long || value is short || value is byte || value is decimal || value is double || value is float)
                cell.Value = Convert.ToDouble(value);
            else
                cell.Value = value.ToString();
        }
    }
}
