/*
 * Fills an Excel template with counts of qualifying client records per commission name, split into
 * eleven fixed code columns, and then opens the saved copy. The query runs once against the
 * database; grouping, counting and all sheet writes happen in memory afterwards. Progress is
 * reported through logAction as a percentage string. The class's workbook and workSheet fields are
 * set here before any cell is written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using Syncfusion.XlsIO;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpRegionFacade
    {
        public void PrintStatisticsPpComissRegion(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon, DateTime? dtbegin, DateTime? dtend)
        {
            logAction("0%");
            // curPos accumulates progress and step is the share added per written row; for
            // example, four UVDs give a step of 25.
            double curPos = 0.00, step = 0.00;
            logAction(curPos.ToString("F2") + "%");
            ExcelEngine excelEngine = new ExcelEngine();
            IApplication application = excelEngine.Excel;
            workbook = application.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            workSheet = workbook.Worksheets["ЧОО ПП Регионы"];
            workSheet.Activate();
            // A null bound becomes the default DateTime value, which then takes part in the
            // inclusive date_rsla range check.
            DateTime dt1 = dtbegin.GetValueOrDefault();
            DateTime dt2 = dtend.GetValueOrDefault();
            List<Guid?> listUidUvd = uvds.Select(s => (Guid?)s.UidUvd).ToList();
            step = 100d / listUidUvd.Count();
            // Keeps active clients dated within the range whose commission name is set and lacks
            // the given substring. These are joined to active organisations of type 107 and then
            // to the requested UVDs. Distinct drops duplicate person/commission/code tuples before
            // ToList, so the grouping by commission name and the ordering run in memory.
            var result = _context.mgo_kli.Where(w => w.pr_status == 1 && w.date_rsla >= dt1 && w.date_rsla <= dt2
                && w.komissname != null && !w.komissname.Contains("Москв")).Join(_context.mgo_ul.Where(w => w.tiporg == 107 && w.pr_status == 1), kli => kli.UidUl, ul => ul.UidUl, (kli, ul) => new { kli, ul })
                .Join(_context.mgo_uvd.Where(w => listUidUvd.Contains( w.UidUvd)), h => h.ul.UidUvd, uvd => uvd.UidUvd, (t, uvd) => new {f = t.kli.f, i = t.kli.i, o = t.kli.o, birthday = t.kli.birthday, ComissName = t.kli.komissname, OlrrCode = uvd.OlrrCode })
                .Distinct().ToList().GroupBy(g => g.ComissName).OrderBy(o => o.Key);

            // Row 1 holds the title and data starts at row 4, leaving the template's header rows
            // untouched.
            int row = 4;
            workSheet.Range["A" + 1].Text = "Сдача ПП в регионах за период с " + dt1.ToShortDateString() + " по " + dt2.ToShortDateString();
            
            foreach (var item in result)
            {
                workSheet.Range["A" + row].Text = item.Key;
                // Columns B through L each count the group's entries whose OlrrCode equals that
                // column's fixed code.
                workSheet.Range["B" + row].Number = item.Count(w => w.OlrrCode == "0100");
                workSheet.Range["C" + row].Number = item.Count(w => w.OlrrCode == "0200");
                workSheet.Range["D" + row].Number = item.Count(w => w.OlrrCode == "0300");
                workSheet.Range["E" + row].Number = item.Count(w => w.OlrrCode == "0400");
                workSheet.Range["F" + row].Number = item.Count(w => w.OlrrCode == "0500");
                workSheet.Range["G" + row].Number = item.Count(w => w.OlrrCode == "0600");
                workSheet.Range["H" + row].Number = item.Count(w => w.OlrrCode == "0700");
                workSheet.Range["I" + row].Number = item.Count(w => w.OlrrCode == "0800");
                workSheet.Range["J" + row].Number = item.Count(w => w.OlrrCode == "0900");
                workSheet.Range["K" + row].Number = item.Count(w => w.OlrrCode == "1000");
                workSheet.Range["L" + row].Number = item.Count(w => w.OlrrCode == "1100");

                // From column M, RC[-11]:RC[-1] spans B to L of the same row, giving the row
                // total.
                workSheet.Range["M" + row].FormulaR1C1 = "=SUM(RC[-11]:RC[-1])";
                row++;
                curPos += step;
                logAction(curPos.ToString("F2")+ "%");
            }
            // A totals row is added only when there are at least two commission rows.
            if(result.Count() > 1)
            {
                var no = result.Count().ToString();
                workSheet.Range["A" + row].Text = "Итого";
                // With three groups in rows 4–6, row is 7, and R[-3]C:R[-1]C sums rows 4 to 6 of
                // this column.
                workSheet.Range["B" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["C" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["D" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["E" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["F" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["G" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["H" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["I" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["J" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["K" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["L" + row].FormulaR1C1 = "=SUM(R[-" + no + "]C:R[-1]C)";
                workSheet.Range["M" + row].FormulaR1C1 = "=SUM(RC[-11]:RC[-1])";
            }

            logAction(@"Выполнено");

            // The result is saved under a temporary name derived from the template file. The
            // workbook is then closed and the engine disposed before the saved path is passed to
            // Process.Start.
            var pathOut = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(pathOut);
            workbook.Close();
            excelEngine.Dispose();
            Process.Start(pathOut);
        }
    }
}
