/*
 * Builds a one-year Excel report from a template: it selects people linked to organizations of
 * type 107 with status 1 under the given uvds, finds each person's newest qualifying act document
 * for the year, and writes one row per person who has such an act. Progress is reported through
 * logAction as a percentage after each person. Slov entries looked up by nomsl code turn stored
 * codes into descriptions. The method sets the partial class's shared workbook and workSheet
 * fields, saves the result to a temporary file and opens it.
 */
using System;
using System.Linq;
using Syncfusion.XlsIO;
using ValmeVan.Domain.Entities;
using System.Collections.Generic;
using ValmeVan.Domain.Helpers;
using System.Data;
using System.Diagnostics;
using ValmeVan.Domain.Extensions;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class ListEmployeesExcelFacade
    {
        public void PrintStatisticsAktPpHandFio2(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon)
        {
            logAction("0%");
            double step = 0;
            double pe1 = 0;
            logAction(step.ToString("F2") + "%");

            // The year is fixed: dateBegin is 2019-01-01 and dateEnd, 2020-01-01, is an exclusive
            // upper bound, so cell A2 reads "2019 год".
            var dateBegin = new DateTime(2019, 1, 1);
            var dateEnd = dateBegin.AddYears(1);

            var excelEngine = new ExcelEngine();
            var excelApp = excelEngine.Excel;
            workbook = excelApp.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            // The template must contain a sheet with exactly this name; rows are written to it
            // from row 5 down.
            workSheet = workbook.Worksheets["МСК Акты ПП ФИО 2"];
            workSheet.Activate();
            workSheet.Range["A" + 2].Text = dateBegin.Year + " год";

            int row = 5;

            var listUidUvd = uvds.Select(a => new Guid?(a.UidUvd)).ToList();

            var ul1 = _orgRepos.Entities.Where(w => listUidUvd.Contains(w.UidUvd)
                                                 && w.tiporg == 107
                                                 && w.pr_status == 1);

            // These materialized pairs are used later to map each person back to their
            // organization and uvd.
            var listUidUl = ul1.Select(s => new { s.UidUvd, s.UidUl, s.namekrat }).ToList();

            var dateListUidUl = listUidUl.Select(s => s.UidUl);

            var kli1 = _kliRepos.Entities.Where(w => dateListUidUl.Contains(w.UidUl)
                                                      && w.pr_status != 8
                                                      && w.date_rsla.Value >= dateBegin);

            // Sorting by f, i, then o sets the order of rows in the sheet.
            var kli = kli1.Select(s => new { s.UidKli, s.UidUl, s.f, s.i, s.o, s.birthday, s.kodkat, s.pr_status })
                          .OrderBy(o => o.f)
                          .ThenBy(o => o.i)
                          .ThenBy(o => o.o)
                          .ToList();

            // This is the percentage added per person, e.g. 400 people give 0.25 each. With no
            // people, the double division yields infinity, and the loop does not run.
            pe1 = 100.0 / kli.Count();

            foreach (var a in kli)
            {
                // One query runs per person; the newest datedoc wins, and ties go to the lowest
                // pr_hand.
                var akt = _docRepos.Entities.OrderByDescending(d => d.datedoc)
                                            .ThenBy(r => r.pr_hand)
                                            .FirstOrDefault(d => d.ParentUid == a.UidKli
                                                                 && (d.tipdoc == 24 || d.tipdoc == 35)
                                                                 && d.datedoc >= dateBegin
                                                                 && d.datedoc < dateEnd
                                                                 && d.vidana.Contains("москве")
                                                                 && d.doc_status == 1);

                if (akt != null)
                {
                    // A match is expected here, because each person's UidUl came from listUidUl,
                    // and each organization's UidUvd came from uvds.
                    var ul = listUidUl.FirstOrDefault(s => s.UidUl == a.UidUl);
                    var uvd = uvds.FirstOrDefault(a1 => a1.UidUvd == ul.UidUvd);

                    workSheet.Range["A" + row].Text = uvd.name_ao;
                    workSheet.Range["B" + row].Text = ul.namekrat;
                    workSheet.Range["C" + row].Text = a.f;
                    workSheet.Range["D" + row].Text = a.i;
                    workSheet.Range["E" + row].Text = a.o;
                    // A missing birthday prints the default DateTime date.
                    workSheet.Range["F" + row].Text = a.birthday.GetValueOrDefault().ToShortDateString();

                    // The certificate (tipdoc 11) is not limited to the report year; column G
                    // stays untouched if none exists.
                    var docSvid = _docRepos.Entities.OrderByDescending(d => d.datedoc)
                                                    .FirstOrDefault(d => d.ParentUid == a.UidKli
                                                                         && d.tipdoc == 11
                                                                         && d.doc_status == 1);
                    if (docSvid != null)
                    {
                        workSheet.Range["G" + row].Text = docSvid.seria + " " + docSvid.nomdocstr + " " + docSvid.datedoc.GetValueOrDefault().ToShortDateString();
                    }

                    // When no Slov entry matches, ?.rdesc gives null.
                    var prStatus = Slov.FirstOrDefault(w => w.nomsl == 7035 && w.valsl == a.pr_status)?.rdesc;
                    workSheet.Range["H" + row].Text = prStatus;
                    workSheet.Range["I" + row].Text = akt.pr_hand == "1" ? "ДА" : "";

                    var kodkat = Slov.FirstOrDefault(d => d.nomsl == 7034 && d.valsl == akt.kodkat);
                    workSheet.Range["J" + row].Text = kodkat?.rdesc;

                    workSheet.Range["K" + row].Text = akt.datedoc.GetValueOrDefault().ToShortDateString();

                    var result = Slov.FirstOrDefault(d => d.nomsl == 7033 && d.valsl == akt.result);
                    workSheet.Range["L" + row].Text = result?.rdesc;

                    var tipdoc = Slov.FirstOrDefault(d => d.nomsl == 7003 && d.valsl == akt.tipdoc);
                    workSheet.Range["M" + row].Text = tipdoc?.rdesc;

                    // The row number advances only when a row is written, so people without an act
                    // leave no gaps.
                    row++;
                }

                // Progress advances for every person, whether or not a row was written.
                step += pe1;
                logAction(step.ToString("F2") + "%");
            }

            logAction("Выполнено");

            string tmpFile = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(tmpFile);
            workbook.Close();
            excelEngine.Dispose();
            // The file is opened only after the workbook is closed and the engine is disposed.
            Process.Start(tmpFile);
        }
    }
}
