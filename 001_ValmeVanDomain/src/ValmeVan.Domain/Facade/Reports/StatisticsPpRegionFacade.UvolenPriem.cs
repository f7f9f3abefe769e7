/*
 * Builds an Excel list from a template for a date range. For each supplied unit it reads its
 * active organizations of type 107, their active clients whose dateot falls in the range, and each
 * client's type 68 and 69 documents in that range. Only clients with a type 69 document get a row,
 * with their events listed in one cell. Progress goes to logAction after each unit; the workbook
 * is then saved to a temporary file and opened.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpRegionFacade
    {
        public void PrintStatisticsUvolenPriem(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon, DateTime? dtbegin, DateTime? dtend)
        {
            logAction("0%");

            Double progress = 0;
            Double progressInt = 0;

            logAction(progress.ToString("F2") + "%");

            ExcelEngine excelEngine = new ExcelEngine();
            var iApplication = excelEngine.Excel;

            var workbook = iApplication.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile)); ;
            var workSheet = workbook.Worksheets["Список уволенных и принятых"];
            ((ITabSheet)workSheet).Activate();

            // A null bound becomes DateTime.MinValue, so dates are still compared against that
            // value rather than the bound being skipped.
            var dt1 = dtbegin.GetValueOrDefault();
            var dt2 = dtend.GetValueOrDefault();

            // Each finished unit adds an equal share of 100, e.g. 4 units give 25.00, 50.00,
            // 75.00, 100.00. With an empty list the loop never runs, so no step is added.
            progressInt = 100.0 / uvds.Count();

            // Data rows start at row 4, below the title in A1, and i advances only when a row is
            // written.
            var i = 4;

            workSheet.Range["A" + 1].Text = "Список уволенных и принятых за период с " + dt1.ToShortDateString() + " по " + dt2.ToShortDateString();

            foreach (var uvd in uvds)
            {
                // ToList materializes the organizations before the nested queries run on the same
                // context.
                var krats = _context.mgo_ul.Where(w => w.tiporg == 107 && w.pr_status == 1 && w.UidUvd == uvd.UidUvd).Select(s => new { s.UidUl, s.namekrat }).ToList(); ;

                foreach (var u in krats)
                {
                    // Clients are sorted by surname, then first name, then patronymic, so rows
                    // follow that order within each organization.
                    var klidocs = (from kli in _context.mgo_kli
                                   where
                                       kli.UidUl == u.UidUl &&
                                       kli.pr_status == 1 &&
                                       ((DateTime)kli.dateot) >= dt1 &&
                                       ((DateTime)kli.dateot) <= dt2
                                   select new
                                   {
                                       kli.UidKli,
                                       kli.f,
                                       kli.i,
                                       kli.o,
                                       kli.birthday,
                                       kli.dateot,
                                       kli.datepp,
                                       kli.date_rsla
                                   })
                                   .OrderBy(k => k.f)
                                   .ThenBy(k => k.i)
                                   .ThenBy(k => k.o).ToList();

                    foreach (var k in klidocs)
                    {
                        // Documents are sorted newest first, with type 68 before type 69 on the
                        // same date, which sets the line order in column C.
                        var docs = (from doc in _context.mgo_doc
                                    where
                                        doc.ParentUid == k.UidKli &&
                                        (doc.tipdoc == 68 || doc.tipdoc == 69) &&
                                        ((DateTime)doc.datedoc) >= dt1 &&
                                        ((DateTime)doc.datedoc) <= dt2
                                    select doc)
                                    .OrderByDescending(o => o.datedoc)
                                    .ThenBy(o => o.tipdoc)
                                    .ToList();

                        // A client whose only in-range documents are type 68 gets no row.
                        if (docs.FirstOrDefault(w => w.tipdoc == 69) != null)
                        {
                            workSheet.Range["A" + i].Text = k.f + " " + k.i + " " + k.o;
                            workSheet.Range["B" + i].Text = k.birthday.GetValueOrDefault().ToShortDateString();

                            StringBuilder priem_uvol = new StringBuilder();

                            foreach (var item in docs)
                            {
                                // Each document adds one line, e.g. a type 68 on one date and a
                                // type 69 on a later date give the type 69 line first, then the
                                // type 68 line.
                                priem_uvol.AppendLine(item.datedoc.GetValueOrDefault().ToShortDateString() + (item.tipdoc == 68 ? " - принят" : " - уволен"));
                            }

                            workSheet.Range["C" + i].Text = priem_uvol.ToString();

                            // Missing dates show DateTime.MinValue's short date, not an empty
                            // cell.
                            workSheet.Range["D" + i].Text = k.date_rsla.GetValueOrDefault().ToShortDateString();
                            workSheet.Range["E" + i].Text = k.datepp.GetValueOrDefault().ToShortDateString();

                            workSheet.Range["F" + i].Text = u.namekrat;
                            workSheet.Range["G" + i].Text = uvd.name_ao;

                            i++;
                        }
                    }
                }

                // Progress advances per unit, not per client, so a unit with many clients reports
                // no progress until it finishes.
                progress += progressInt;
                logAction(progress.ToString("F2") + "%");
            }

            logAction("Выполнено");

            var fileName = TemplatesHelper.GetTmpFileName(shablon.namefile);

            // The workbook must be saved before Close and the engine's Dispose, since the process
            // then opens the saved file.
            workbook.SaveAs(fileName);
            workbook.Close();
            excelEngine.Dispose();
            System.Diagnostics.Process.Start(fileName);
        }

    }
}
