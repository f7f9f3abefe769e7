/*
 * Fills two worksheets of an Excel template with one row per person linked to a signed document
 * issued under a region code other than the current one. It also counts signed acts for one uvd
 * into four counter fields that are kept on the class. PrintUvedomPpRegion goes from each uvd to
 * its active organizations, then to their documents in the date window, and then through mgo_dk to
 * the linked people. The workbook is saved and opened in the finally block, so a file is produced
 * even if filling fails partway. StatisticsAktPpHandUvdD resets its counters first, so callers
 * should read them after each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using Syncfusion.XlsIO;
using System.Linq.Expressions;
using System.Data.SqlClient;
using ValmeVan.Domain.Classes;
using System.Diagnostics;
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class ListEmployeesExcelFacade
    {
        public void PrintUvedomPpRegion(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon, DateTime? dtbegin, DateTime? dtend)
        {
            // A null date becomes DateTime's default value (year 1). With a null dtend, no
            // document can pass the datedoc <= dateend test, and the sheets get headers only.
            DateTime datebegin = dtbegin ?? default;
            DateTime dateend = dtend ?? default;
            DateTime today = DateTime.Today;
            // Progress is reported only as "0%" here and "100%" in the finally block.
            logAction.Invoke("0%"); // Первый шаг процесса выполнен
            ExcelEngine excelEngine = new ExcelEngine();
            // The workbook is opened from the template named by shablon.namefile, so both
            // worksheet names used below must exist in that template.
            IWorkbook book = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            try
            {
                // These organization types fill the first sheet. Type 107 fills the second sheet.
                short?[] tipsOuz = new short?[] { (short)115, (short)120, (short)124, (short)125, (short)126, (short)127, (short)128, (short)130, (short)131, (short)132 };
                workSheet = book.Worksheets["Уведомления ПП в регионы ОУЗ"];
                workSheet.Activate();
                workSheet.Range[2, 1].Text = $"Уведомление о прохождении ПП в других субъектах РФ за период с {datebegin.ToShortDateString()} по {dateend.ToShortDateString()}";
                // Data rows start at row 5, and the number column shows i - 4. Row 5 gets number
                // 1, and numbering runs on across every uvd and organization on the sheet.
                int i = 5;
                foreach (var uvd in uvds)
                {
                    // This runs one database query per uvd. Rows are grouped by organization type
                    // and then by short name.
                    var listUls = _context.mgo_ul.Where(w => w.UidUvd == uvd.UidUvd && tipsOuz.Contains(w.tiporg) && w.pr_status == 1).OrderBy(o => o.tiporg).ThenBy(o => o.namekrat).ToList();

                    // For each organization, the address is the record of tip 1 or 3 with the
                    // latest dateot. If there is none, column 3 ends with an empty address after
                    // the comma.
                    foreach (var ul in listUls)
                    {
                        // Адрес
                        var address = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == 1 || s.tip == 3) && s.ParentUid == ul.UidUl);

                        // The date range is inclusive at both ends. Documents with a null or empty
                        // vidana_code, or with the current uvd's region, are excluded.
                        var listDocs = _context.mgo_doc.Where(w => w.ParentUid == ul.UidUl && w.tipdoc == 7 && w.doc_status == 1 &&
                            w.datedoc >= datebegin && w.datedoc <= dateend &&
                            (w.vidana_code != null && w.vidana_code != "" && w.vidana_code != ProgramContext.CurrentUvd.region)).ToList();
                        var listUidoc = listDocs.Select(s => (Guid?)s.uidoc).ToList();
                        var querydk = _context.mgo_dk.Where(s => listUidoc.Contains(s.uidoc));
                        // Each dk-kli pair becomes one row, ordered by surname field f. A person
                        // linked to two matching documents therefore appears twice.
                        var rez = querydk
                        .Join(_context.mgo_kli,
                            dk => dk.UidKli,
                            kli => kli.UidKli,
                            (dk, kli) => new { dk, kli })
                        .OrderBy(o => o.kli.f)
                        .ToList();

                        foreach (var item in rez)
                        {
                            var kd = item.kli;
                            // The document is matched in the in-memory listDocs and is not queried
                            // again.
                            var doc = listDocs.FirstOrDefault(d => d.uidoc == item.dk.uidoc);
                            // This is one more query per row. An unknown code leaves column 5
                            // empty through the null-conditional access.
                            var regionrezult = _context.mgo_slovkodregion.FirstOrDefault(w => w.kodregion == doc.vidana_code);
                            workSheet.Range[i, 1].Text = $"{i - 4}";
                            workSheet.Range[i, 2].Text = uvd.name_ao;
                            workSheet.Range[i, 3].Text = $"{ul.namekrat}, {address?.addr_full}";
                            workSheet.Range[i, 4].Text = $"{kd.Fio}, {kd.birthday.GetValueOrDefault().ToShortDateString()}";
                            workSheet.Range[i, 5].Text = regionrezult?.NameRegionBellator;
                            workSheet.Range[i, 6].Text = doc.datedoc.GetValueOrDefault().ToShortDateString();
                            workSheet.Range[i, 7].Text = $"{kd.datepp.GetValueOrDefault().ToShortDateString()}";
                            // The no-show mark is written when datepp is today or earlier. A null
                            // datepp makes the comparison false, so that row gets no mark,
                            // although column 7 shows the default date.
                            if (kd.datepp <= today)
                            { workSheet.Range[i, 8].Text = "Неявка"; }
                            i++;

                        }
                    }

                }
                // The second sheet uses the same layout and filters, but only for organization
                // type 107. Row numbering restarts at 5.
                workSheet = book.Worksheets["Уведомления ПП в регионы ЧОО"];
                workSheet.Activate();
                workSheet.Range[2, 1].Text = $"Уведомление о прохождении ПП в других субъектах РФ за период с {datebegin.ToShortDateString()} по {dateend.ToShortDateString()}";
                i = 5;

                foreach (var uvd in uvds)
                {
                    var listUls = _context.mgo_ul.Where(w => w.UidUvd == uvd.UidUvd && w.tiporg == 107 && w.pr_status == 1).OrderBy(o => o.namekrat).ToList();

                    foreach (var ul in listUls)
                    {
                        // Адрес
                        var address = _addrRepos.Entities.OrderByDescending(d => d.dateot).FirstOrDefault(s => (s.tip == 1 || s.tip == 3) && s.ParentUid == ul.UidUl);
                        var listDocs = _context.mgo_doc.Where(w => w.ParentUid == ul.UidUl && w.tipdoc == 7 && w.doc_status == 1 && 
                            w.datedoc >= datebegin && w.datedoc <= dateend &&
                            (w.vidana_code != null && w.vidana_code != "" && w.vidana_code != ProgramContext.CurrentUvd.region)).ToList();
                        var listUidoc = listDocs.Select(s => (Guid?)s.uidoc).ToList();
                        var querydk = _context.mgo_dk.Where(s => listUidoc.Contains(s.uidoc));
                        var rez = querydk
                        .Join(_context.mgo_kli,
                            dk => dk.UidKli,
                            kli => kli.UidKli,
                            (dk, kli) => new { dk, kli })
                        .OrderBy(o => o.kli.f)
                        .ToList();

                        foreach (var item in rez)
                        {
                            var kd = item.kli;
                            var doc = listDocs.FirstOrDefault(d => d.uidoc == item.dk.uidoc);
                            var regionrezult = _context.mgo_slovkodregion.FirstOrDefault(w => w.kodregion == doc.vidana_code);
                            workSheet.Range[i, 1].Text = $"{i - 4}";
                            workSheet.Range[i, 2].Text = uvd.name_ao;
                            workSheet.Range[i, 3].Text = $"{ul.namekrat}, {address?.addr_full}";
                            workSheet.Range[i, 4].Text = $"{kd.Fio}, {kd.birthday.GetValueOrDefault().ToShortDateString()}";
                            workSheet.Range[i, 5].Text = regionrezult?.NameRegionBellator;
                            workSheet.Range[i, 6].Text = doc.datedoc.GetValueOrDefault().ToShortDateString();
                            workSheet.Range[i, 7].Text = $"{kd.datepp.GetValueOrDefault().ToShortDateString()}";
                            if (kd.datepp <= today)
                            { workSheet.Range[i, 8].Text = "Неявка"; }
                            i++;

                        }

                    }
                }
            }
            finally
            {
                // This block runs after success or an exception. The partly filled workbook is
                // still saved, closed and opened with the shell.
                logAction.Invoke("100%");
                string tmpFileName = TemplatesHelper.GetTmpFileName(shablon.namefile);
                // The workbook must be saved before Close, or its contents are lost.
                book.SaveAs(tmpFileName);
                //Close the instance of excel (important!!!)
                book.Close();
                excelEngine.Dispose();
                // Process.Start opens the saved file with the program the system associates with
                // its extension.
                Process.Start(tmpFileName);
            }
        }


        public void StatisticsAktPpHandUvdD(mgo_uvd uvd, DateTime dt1, DateTime dt2)
        {
            var datebegin = dt1;
            var dateend = dt2;
            // The counters are fields, so they are zeroed here to keep totals from earlier calls
            // from adding up.
            kolProtSdanoD = 0;
            kolProtNoSdanoD = 0;
            kolActSdanoD = 0;
            kolActNoSdanoD = 0;
            var listUidUl = _orgRepos.Entities.Where(w => w.UidUvd == uvd.UidUvd && w.tiporg == 107 && w.pr_status == 1).
            Select(s => s.UidUl).ToList();
            // These are people in the uvd's active type-107 organizations whose pr_status is not 8
            // and whose date_rsla is on or after dt1.
            var kli = _kliRepos.Entities.Where(w => listUidUl.Contains(w.UidUl) && w.pr_status != 8 && w.date_rsla.Value >= datebegin).
            Select(s => s.UidKli).ToList();
            // For each person, only one document counts. It is the newest matching signed act,
            // with ties on datedoc broken by ascending pr_hand. Its date must fall in the
            // half-open range [dt1, dt2), and its vidana must contain "москве".
            foreach (Guid uidKli in kli)
            {
                // Последний документ обработаем как приоритетный.
                var doc = _docRepos.Entities.OrderByDescending(d => d.datedoc).ThenBy(r => r.pr_hand).
                FirstOrDefault(d => d.ParentUid == uidKli && 
                (d.tipdoc == (int)TipDocument.ActPP || d.tipdoc == (int)TipDocument.ActPPTablet) && 
                d.datedoc >= datebegin && d.datedoc < dateend &&
                d.vidana.Contains("москве") && 
                d.doc_status == (int)DocStatus.Signed);
                if (doc != null)
                {
                    // Рассчет для Актов (РКК и планшет)
                    if (doc.pr_hand == "1")
                    {
                        // A result other than Suitable, including null, counts as not passed.
                        if ((int?)doc.result == (int)ResultAktPp.Suitable)
                        {
                            kolActSdanoD++;
                        }
                        else
                        {
                            kolActNoSdanoD++;
                        }
                    }
                    else
                    {
                        if ((int?)doc.result == (int)ResultAktPp.Suitable)
                        {
                            kolProtSdanoD++;
                        }
                        else
                        {
                            kolProtNoSdanoD++;
                        }
                    }
                }
            }
        }
    }
}
