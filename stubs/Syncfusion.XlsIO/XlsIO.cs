// Stand-in for Syncfusion XlsIO (Syncfusion.XlsIO namespace): ExcelEngine -> IApplication -> Workbooks.Add(path) -> IWorkbook,
// worksheets by name, cells by address and by row/column (Text, Value, Number, FormulaR1C1), row insertion, SaveAs.
// Backed by ClosedXML (.xlsx/.xlsm).
using System;
using System.Globalization;
using ClosedXML.Excel;

namespace Syncfusion.XlsIO
{
    public enum ExcelInsertOptions
    {
        FormatAsBefore,
        FormatAsAfter,
        FormatDefault
    }

    public class ExcelEngine : IDisposable
    {
        public ExcelEngine()
        {
            Excel = new Application();
        }

        public IApplication Excel { get; private set; }

        public void Dispose()
        {
        }
    }

    public interface IApplication
    {
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        /// <summary>Открывает книгу из файла (шаблона).</summary>
        IWorkbook Add(string fileName);
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
        IWorksheet ActiveSheet { get; }
        void SaveAs(string fileName);
        void Close();
    }

    public interface IWorksheets
    {
        IWorksheet this[string sheetName] { get; }
        IWorksheet this[int index] { get; }
    }

    public interface ITabSheet
    {
        void Activate();
    }

    public interface IWorksheet : ITabSheet
    {
        /// <summary>Ячейки листа: Range["A1"], Range[row, column] (с 1).</summary>
        IRange Range { get; }
        void InsertRow(int iRowIndex, int iRowCount);
        void InsertRow(int iRowIndex, int iRowCount, ExcelInsertOptions insertOptions);
    }

    public interface IRange
    {
        IRange this[string name] { get; }
        IRange this[int row, int column] { get; }
        /// <summary>Отображаемый текст ячейки; запись кладёт строку как есть.</summary>
        string Text { get; set; }
        /// <summary>Запись разбирает строку: число, иначе текст.</summary>
        string Value { get; set; }
        double Number { get; set; }
        string FormulaR1C1 { get; set; }
    }

    internal class Application : IApplication, IWorkbooks
    {
        public IWorkbooks Workbooks { get { return this; } }

        public IWorkbook Add(string fileName)
        {
            return new Workbook(new XLWorkbook(fileName));
        }
    }

    internal class Workbook : IWorkbook, IWorksheets
    {
        private readonly XLWorkbook _book;

        public Workbook(XLWorkbook book)
        {
            _book = book;
        }

        public IWorksheets Worksheets { get { return this; } }

        public IWorksheet this[string sheetName]
        {
            get
            {
                IXLWorksheet ws;
                return _book.TryGetWorksheet(sheetName, out ws) ? new Worksheet(ws) : null;
            }
        }

        public IWorksheet this[int index]
        {
            get { return new Worksheet(_book.Worksheet(index + 1)); }
        }

        public IWorksheet ActiveSheet
        {
            get
            {
                foreach (var ws in _book.Worksheets)
                    if (ws.TabActive) return new Worksheet(ws);
                return new Worksheet(_book.Worksheet(1));
            }
        }

        public void SaveAs(string fileName)
        {
            _book.SaveAs(fileName);
        }

        public void Close()
        {
            _book.Dispose();
        }
    }

    internal class Worksheet : IWorksheet
    {
        private readonly IXLWorksheet _ws;

        public Worksheet(IXLWorksheet ws)
        {
            _ws = ws;
        }

        public IRange Range { get { return new Range(_ws, null); } }

        public void Activate()
        {
            foreach (var ws in _ws.Workbook.Worksheets)
            {
                ws.TabActive = false;
                ws.TabSelected = false;
            }
            _ws.SetTabActive();
            _ws.SetTabSelected();
        }

        public void InsertRow(int iRowIndex, int iRowCount)
        {
            InsertRow(iRowIndex, iRowCount, ExcelInsertOptions.FormatDefault);
        }

        public void InsertRow(int iRowIndex, int iRowCount, ExcelInsertOptions insertOptions)
        {
            // новые строки встают на место iRowIndex, оформление берётся со строки выше (FormatAsAfter - со строки ниже)
            if (insertOptions == ExcelInsertOptions.FormatAsAfter || iRowIndex == 1)
                _ws.Row(iRowIndex).InsertRowsAbove(iRowCount);
            else
                _ws.Row(iRowIndex - 1).InsertRowsBelow(iRowCount);
        }
    }

    internal class Range : IRange
    {
        private readonly IXLWorksheet _ws;
        private readonly IXLCell _cell;

        public Range(IXLWorksheet ws, IXLCell cell)
        {
            _ws = ws;
            _cell = cell;
        }

        public IRange this[string name] { get { return new Range(_ws, _ws.Cell(name)); } }

        public IRange this[int row, int column] { get { return new Range(_ws, _ws.Cell(row, column)); } }

        private IXLCell Cell
        {
            get
            {
                if (_cell == null) throw new InvalidOperationException("Range: ячейка не указана");
                return _cell;
            }
        }

        public string Text
        {
            get { return Cell.GetFormattedString(); }
            set { Cell.SetValue(value ?? string.Empty); }
        }

        public string Value
        {
            get { return Cell.Value.ToString(CultureInfo.CurrentCulture); }
            set
            {
                double d;
                if (string.IsNullOrEmpty(value))
                    Cell.Value = Blank.Value;
                else if (double.TryParse(value, NumberStyles.Float, CultureInfo.CurrentCulture, out d))
                    Cell.Value = d;
                else
                    Cell.Value = value;
            }
        }

        public double Number
        {
            get
            {
                var v = Cell.Value;
                return v.IsNumber ? v.GetNumber() : 0;
            }
            set { Cell.Value = value; }
        }

        public string FormulaR1C1
        {
            get { return "=" + Cell.FormulaR1C1; }
            set { Cell.FormulaR1C1 = value == null ? null : value.TrimStart('='); }
        }
    }
}
