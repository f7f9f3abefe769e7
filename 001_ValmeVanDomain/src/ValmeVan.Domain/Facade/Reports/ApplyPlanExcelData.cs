/*
 * Builds an Excel report from a template workbook, one row per client whose active type 24 or 35
 * documents show a gap. It first collects active type-107 organisations under the given uvds, then
 * the clients of those organisations that match the date and name filters, sorted by surname,
 * first name and patronymic. Each client's documents are split into three periods by the
 * year-start cutoffs, and the latest date in each period is compared. Progress goes to logAction
 * as percentages. The result is saved to a temporary file and opened; workbook, workSheet, Slov
 * and the repositories are shared members of the partial class.
 */
#region

#region

using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using Syncfusion.XlsIO;

#endregion

#endregion

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class ListEmployeesExcelFacade
    {
        /// <summary>
        /// shablon.namefile names both the template that is loaded and the temporary output file;
        /// logAction receives progress text.
        /// </summary>
        public void PrintStatisticsAktPpHandFio(List<mgo_uvd> uvds,
            Action<string> logAction, mgo_shablons shablon)
        {
            logAction.Invoke("0%");
            double curentprc = 0;
            double step = 0;
            logAction.Invoke(curentprc.ToString("F2") + "%");
            var datebegin17 = new DateTime(2017, 1, 1);
            var datebegin18 = new DateTime(2018, 1, 1);
            var datebegin19 = new DateTime(2019, 1, 1);
            var datebegin20 = new DateTime(2020, 1, 1);
            var excelEngine = new ExcelEngine();
            var application = excelEngine.Excel;
            workbook = application.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            workSheet = workbook.Worksheets["МСК Акты ПП ФИО 3"];
            var sheet = (ITabSheet) workSheet;
            sheet.Activate();
            // Writing starts at row 5, and i advances only when a row is written, so the output
            // rows stay contiguous.
            var i = 5;
            var listUidUvd = uvds.Select(a => new Guid?(a.UidUvd)).ToList();
            var uls = _orgRepos.Entities.Where(w => listUidUvd.Contains(w.UidUvd) && w.tiporg == 107 && w.pr_status == 1)
                .Select(s => new {s.UidUvd, s.UidUl, s.namekrat}).ToList();
            var listUidUl = uls.Select(s => s.UidUl);
            var klis = _kliRepos.Entities.Where(w => listUidUl.Contains(w.UidUl) &&
                                                     w.pr_status != 8 &&
                                                     w.date_rsla >= datebegin17 && w.komissname.Contains("москве"))
                .Select(s => new
                {
                    s.UidKli, s.UidUl, s.f, s.i, s.o, s.birthday, s.kodkat, s.pr_status, s.dateot, s.datepp
                }).OrderBy(o => o.f).ThenBy(o => o.i).ThenBy(o => o.o).ToList();
            // Each client adds an equal share of 100, e.g. 400 clients give 0.25 per client. With
            // no clients the loop never runs.
            step = 100.0 / klis.Count();
            foreach (var kli in klis)
            {
                // Sorting by date descending makes each FirstOrDefault below return the latest
                // document in its period. This query runs once per client.
                var aktpps = _docRepos.Entities.OrderByDescending(d => d.datedoc)
                    .Where(d => d.ParentUid == kli.UidKli &&
                                (d.tipdoc == 24 || d.tipdoc == 35) &&
                                d.doc_status == 1).ToList();
                var aktppdatefirst = aktpps.FirstOrDefault(w => w.datedoc < datebegin18)?.datedoc;
                var aktppdatesecond = aktpps.FirstOrDefault(w => w.datedoc >= datebegin18 && w.datedoc < datebegin19)
                    ?.datedoc;
                var aktppdate = aktpps.FirstOrDefault(w => w.datedoc >= datebegin19)?.datedoc;
                // A row is written when one period's latest date is over a year before the next
                // period's, or when the middle period is empty but both outer ones are not. For
                // example, a middle-period date 14 months after the first-period date qualifies.
                if ((aktppdatefirst.HasValue && aktppdatesecond.HasValue &&
                     aktppdatefirst.Value.AddYears(1) < aktppdatesecond.Value) ||
                    (aktppdatesecond.HasValue && aktppdate.HasValue &&
                     aktppdatesecond.Value.AddYears(1) < aktppdate.Value) ||
                    (aktppdatefirst.HasValue && !aktppdatesecond.HasValue && aktppdate.HasValue))
                {
                    // kli.UidUl comes from an organisation in uls, so this lookup matches that
                    // organisation.
                    var ul = uls.FirstOrDefault(w => w.UidUl == kli.UidUl);
                    var uvd = uvds.FirstOrDefault(w => w.UidUvd == ul.UidUvd);
                    workSheet.Range["A" + i].Text = uvd.name_ao;
                    workSheet.Range["B" + i].Text = ul.namekrat;
                    workSheet.Range["C" + i].Text = kli.f;
                    workSheet.Range["D" + i].Text = kli.i;
                    workSheet.Range["E" + i].Text = kli.o;
                    // A missing date prints as the short date of default(DateTime).
                    workSheet.Range["F" + i].Text = (kli.birthday ?? new DateTime()).ToShortDateString();
                    workSheet.Range["G" + i].Text = (kli.dateot ?? new DateTime()).ToShortDateString();
                    workSheet.Range["H" + i].Text = (kli.datepp ?? new DateTime()).ToShortDateString();
                    var aktpp = _docRepos.Entities.OrderByDescending(d => d.datedoc)
                        .FirstOrDefault(d => d.ParentUid == kli.UidKli
                                             && d.tipdoc == 11
                                             && d.doc_status == 1);
                    if (aktpp != null)
                        workSheet.Range["I" + i].Text =
                            aktpp.seria + " " + aktpp.nomdocstr + " " + (aktpp.datedoc ?? new DateTime()).ToShortDateString();
                    // kodkat is translated through Slov by rcode; column J is left empty when
                    // there is no match.
                    var kodkat = Slov.FirstOrDefault(w => w.rcode == kli.kodkat);
                    workSheet.Range["J" + i].Text = kodkat?.rdesc;
                    workSheet.Range["K" + i].Text = aktppdatefirst?.ToShortDateString();
                    workSheet.Range["L" + i].Text = aktppdatesecond?.ToShortDateString();
                    workSheet.Range["M" + i].Text = aktppdate?.ToShortDateString();
                    i++;
                }

                // Progress advances for every client, whether or not a row was written.
                curentprc += step;
                logAction.Invoke(curentprc.ToString("F2") + "%");
            }

            logAction.Invoke("Выполнено");
            // The engine is disposed only after saving and closing; the saved file is then opened
            // with its default program.
            var tempPath = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(tempPath);
            workbook.Close();
            excelEngine.Dispose();
            System.Diagnostics.Process.Start(tempPath);
        }
    }
}
