/*
 * Fills the pensioners sheet of an Excel template with each active employee aged 65 or older who
 * works at an active organization of type 107 under one of the given units, then saves a temporary
 * copy and opens it. Organizations are loaded first, and their keys filter the employees. Each
 * employee row is then matched back to its organization and unit. Progress goes to logAction as a
 * percentage after each row. The shared workbook and workSheet fields are reassigned here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using Syncfusion.XlsIO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class ListEmployeesExcelFacade
    {

        public void PrintPensioners(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon)
        {
            logAction("0%");

            // i is the ordinal written to column A, while j is the sheet row, so data starts at
            // row 5.
            int i = 1;
            int j = 5;

            double percent = 0.00;
            double c = 0.00;

            logAction(percent.ToString("F2") + "%");

            ExcelEngine excelEngine = new ExcelEngine();
            IApplication application = excelEngine.Excel;

            workbook = application.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            workSheet = workbook.Worksheets["Пенсионеры"];

            workSheet.Activate();

            var sl = _dicRepos.Entities.ToList();

            // The birthday test is <=, so someone born exactly 65 years ago today qualifies.
            var dtPension = DateTime.Today.AddYears(-65);

            var listUidUvd = uvds.Select(a => (Guid?)a.UidUvd).ToList();
            var tiporgChop = 107;

            var ul = _orgRepos.Entities
                .Where(w => listUidUvd.Contains(w.UidUvd) && w.tiporg == tiporgChop && w.pr_status == 1)
                .Select(s => new { s.UidUvd, s.UidUl, s.namekrat }).ToList();

            var listUidUl = ul.Select(s => s.UidUl);

            var knls = _kliRepos.Entities
                .Where(w => listUidUl.Contains(w.UidUl) && w.pr_status == 1 && w.birthday.Value <= dtPension)
                .Select(s => new {s.UidKli, s.UidUl, s.f, s.i, s.o, s.birthday, s.dolg})
                .OrderBy(o => o.f).ThenBy(o => o.i).ThenBy(o => o.o).ToList();

            // Each row adds this share, so with 8 employees every row adds 12.50 and the total
            // reaches 100.00 after the last row.
            percent = 100.00 / knls.Count();

            workSheet.Range["A" + 2].Text = "Пенсионеры (>= 65 лет)";

            foreach (var k in knls)
            {

                // The employee links to its organization by UidUl, and that organization links to
                // its unit by UidUvd, which supply columns E and G.
                var u = ul.FirstOrDefault(s => s.UidUl == k.UidUl);

                var u_uvd = uvds.FirstOrDefault(w => w.UidUvd == u.UidUvd);

                workSheet.Range["A" + j].Text = i.ToString();
                workSheet.Range["B" + j].Text = k.f + " " + k.i + " " + k.o;
                workSheet.Range["C" + j].Text = k.birthday.GetValueOrDefault().ToShortDateString();
                // The address with the latest dateot and type 5 is queried once per employee, and
                // column D stays empty when there is none.
                var addr = _addrRepos.Entities.OrderByDescending(d => d.dateot)
                                .FirstOrDefault(s => s.ParentUid == k.UidKli && s.tip == 5);
                if (addr != null)
                {
                    workSheet.Range["D" + j].Text = addr.addr_full;
                }
                workSheet.Range["E" + j].Text = u.namekrat;
                // The dolg code is resolved against the dictionary list loaded once before the
                // loop.
                var st = sl.FirstOrDefault(dd => dd.valsl == k.dolg);
                if (st != null)
                {
                    workSheet.Range["F" + j].Text = st.rdesc;
                }
                workSheet.Range["G" + j].Text = u_uvd.name_ao;
                i++;
                j++;
                c += percent;
                logAction(c.ToString("F2") + "%");
            }

            logAction("Выполнено");
            // The report is saved under a temporary name derived from the template and opened with
            // the default application.
            var reportFileName = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(reportFileName);
            workbook.Close();
            excelEngine.Dispose();
            Process.Start(reportFileName);
        }
    }
}
