/*
 * Builds an Excel report from a template. For each uvd it counts active mgo_ul records with tiporg
 * 107 that meet several checks and writes one row of counts per uvd on the "ЧОО (контроль)" sheet,
 * adding a SUM total row when there is more than one uvd. It then lists the matching records on
 * sheets "Лист 1" to "Лист 11". The work runs through the shared workbook and workSheet fields and
 * the _context data context, and cell writes go to whichever sheet workSheet was last set to.
 * Per-record results are gathered into lists during the first pass and written out only after
 * every uvd is done, and the finally block saves, closes and opens the file even if filling
 * stopped early.
 */
namespace ValmeVan.Domain.Facade.Reports
{
    using Entities;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Data;
    using System.Data.Entity.Validation;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using Syncfusion.XlsIO;
    using ValmeVan.Domain.Helpers;
    using System.Data.Entity;

    public partial class StatisticsPpFacade
    {
        /// <summary>
        /// uvds drives both the summary rows and the lookup of each listed record's name_ao, and
        /// shablon.namefile picks the template. logAction only ever receives "0%" and "100%".
        /// </summary>
        public void PrintStatisticsChopControl(List<mgo_uvd> uvds, Action<string> logAction,
            mgo_shablons shablon)
        {
            logAction("0%");
            
            var excelEngine = new ExcelEngine();
            IApplication application = excelEngine.Excel;
            // workbook and workSheet are fields rather than locals, so the finally block can reach
            // them and they stay set after the method returns.
            workbook = application.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            workSheet = workbook.Worksheets["ЧОО (контроль)"];
            workSheet.Activate();
            // Each list gathers the mgo_ul records that failed or met one check, across all uvds.
            // The checks are independent, so one record can sit in several lists.
            List<mgo_ul> uls1 = new List<mgo_ul>();
            List<mgo_ul> uls2 = new List<mgo_ul>();
            List<mgo_ul> uls3 = new List<mgo_ul>();
            List<mgo_ul> uls4 = new List<mgo_ul>();
            List<mgo_ul> uls5 = new List<mgo_ul>();
            List<mgo_ul> uls6 = new List<mgo_ul>();
            List<mgo_ul> uls7 = new List<mgo_ul>();
            List<mgo_ul> uls8 = new List<mgo_ul>();
            List<mgo_ul> uls9 = new List<mgo_ul>();
            // ToShortDateString uses the current culture, so the date format in C2 follows the
            // machine's settings.
            workSheet.Range["C" + 2].Value = $"По состоянию на {DateTime.Today.ToShortDateString()}";
            try
            {
                // idr is the summary row being written. Data starts at row 6, and one row is used
                // per uvd in input order.
                int idr = 6;
                // The same uvd ids are used later to limit the sheet 9 and sheet 10 queries to
                // this report's uvds.
                List<Guid> listUidUvd = uvds.Select(s => s.UidUvd).ToList();
                foreach (var uvd in uvds)
                {
                    // Counters are reset for each uvd, while the uls lists keep growing across all
                    // of them.
                    var countUl1 = 0;
                    var countUl2 = 0;
                    var countUl3 = 0;
                    var countUl4 = 0;
                    var countUl5 = 0;
                    var countUl6 = 0;
                    var countUl7 = 0;
                    var countUl8 = 0;
                    var countUl9 = 0;

                    // Row 6 is written without calling InsertRow, and every later row calls
                    // InsertRow at its own index first.
                    if (idr > 6)
                        InsertRow(idr);
                    workSheet.Range[idr, 1].Text = uvd.name_ao;
                    // The whole set is loaded into memory because the K and L columns below filter
                    // it again without further queries.
                    var ables = _context.mgo_ul.AsNoTracking().Where(w => w.tiporg == 107 && w.pr_status == 1
                        && w.UidUvd == uvd.UidUvd).ToList();
                    var countAbles = ables.Count();
                    foreach (var ul in ables)
                    {
                        // Each ul costs several separate queries here; all of them filter on
                        // pr_status == 1.
                        var countKli = _context.mgo_kli.AsNoTracking().Where(w => w.UidUl == ul.UidUl
                        && w.pr_status == 1).Count();

                        var existsNachKli = _context.mgo_kli.AsNoTracking().Any(w => w.UidKli ==
                        ul.NachUidKli && w.pr_status == 1);
                        var existsUch = _context.mgo_uch.AsNoTracking().Any(w => w.UidUl == ul.UidUl &&
                        w.pr_status == 1);

                        var countOhrObj = _context.mgo_ohrobj.AsNoTracking().Where(w =>  w.UidUl == ul.UidUl
                        && w.pr_status == 1).Count();

                        // countPOhrObj is the subset of countOhrObj that excludes pr_pultohr ==
                        // true, rejim containing either given phrase, and na_cd_tip_oh starting
                        // with the given prefix, so it is never greater than countOhrObj.
                        var countPOhrObj = _context.mgo_ohrobj.AsNoTracking().Where(w => w.UidUl == ul.UidUl
                        && w.pr_status == 1 && w.pr_pultohr != true &&
                        !w.rejim.Contains("По заявке") && !w.rejim.Contains("Субподряд") &&
                        !w.na_cd_tip_oh.StartsWith("Z001.Z018")).Count();

                        // Only the first matching mgo_kxo is used, and no ordering is applied
                        // before FirstOrDefault.
                        var kxo = _context.mgo_kxo.AsNoTracking().Where(w => w.UidUl == ul.UidUl
                        && w.pr_status == 1).FirstOrDefault();
                        int sotr = 0;
                        if (kxo != null)
                        {
                            // sotr stays 0 when no kxo is found, so check 4 below can then never
                            // be met.
                            sotr = _context.mgo_kxo_or.AsNoTracking().Where(g => g.UidKxo == kxo.UidKxo
                            && g.sostor == 0 && (g.code_gun == 2 || g.code_gun > 23)).Count();
                        }
                        
                        // Sorting by datedoc descending before FirstOrDefault returns the newest
                        // matching document, or null if none exists.
                        mgo_doc doc = _context.mgo_doc.AsNoTracking().OrderByDescending(d => d.datedoc)
                            .Where(s => s.tipdoc == 8 && s.doc_status == 1 && s.ParentUid == ul.UidUl).FirstOrDefault();
                        // Checks 1 and 2 split records without any ohrobj by whether any kli
                        // exist, so a record lands in at most one of them.
                        if (countKli == 0 && countOhrObj == 0)
                        {
                            countUl1++;
                            uls1.Add(ul);
                        }
                        if (countKli > 0 && countOhrObj == 0)
                        {
                            countUl2++;
                            uls2.Add(ul);
                        }

                        // Example: 3 kli and 2 counted ohrobj give 3 < 4, so the record is added.
                        // With 0 counted ohrobj the check can never be met.
                        if (countKli < countPOhrObj * 2)
                        {
                            countUl3++;
                            uls3.Add(ul);
                        }

                        // Example: sotr 2 and 3 kli give 4 > 3, so the record is added. With 0 kli
                        // any sotr of 1 or more meets it.
                        if (sotr * 2 > countKli)
                        {
                            countUl4++;
                            uls4.Add(ul);
                        }
                        // Records whose NachUidKli has no active mgo_kli go to uls5, including
                        // ones where NachUidKli matches nothing.
                        if (!existsNachKli)
                        {
                            countUl5++;
                            uls5.Add(ul);
                        }
                        // uls6 takes records that do have an active NachUidKli, have IsRukPk
                        // false, and have more than one kli or at least one ohrobj.
                        if (existsNachKli && !ul.IsRukPk)
                        {
                            if (countKli > 1 || countOhrObj > 0)
                            {
                                countUl6++;
                                uls6.Add(ul);
                            }
                        }
                        // Records without any active mgo_uch go to uls7.
                        if (!existsUch)
                        {
                            countUl7++;
                            uls7.Add(ul);
                        }
                        // Records with no document are skipped by both checks 8 and 9.
                        if (doc != null)
                        {
                            // The record is added only when none of the seven chodservice flags
                            // equals true.
                            if (doc.chodservice1 != true && doc.chodservice2 != true &&
                            doc.chodservice3 != true && doc.chodservice4 != true &&
                            doc.chodservice5 != true && doc.chodservice6 != true &&
                            doc.chodservice7 != true)
                            {
                                countUl8++;
                                uls8.Add(ul);
                            }
                        }
                        if (doc != null)
                        {
                            // Check 9 needs flag 3 or flag 7 set on the newest document together
                            // with proruzh == false on the record.
                            if (doc.chodservice3 == true || doc.chodservice7 == true)
                            {
                                if (ul.proruzh == false)
                                {
                                    countUl9++;
                                    uls9.Add(ul);
                                }
                            }
                        }
                    }
                    // Columns C to J hold uls1, uls2, uls3, uls4, uls5, uls7, uls8 and uls9 counts
                    // in that order, and uls6 goes to M.
                    workSheet.Range[$"B{idr}"].Value = countAbles.ToString();
                    workSheet.Range[$"C{idr}"].Value = countUl1.ToString();
                    workSheet.Range[$"D{idr}"].Value = countUl2.ToString();
                    workSheet.Range[$"E{idr}"].Value = countUl3.ToString();
                    workSheet.Range[$"F{idr}"].Value = countUl4.ToString();
                    workSheet.Range[$"G{idr}"].Value = countUl5.ToString();
                    workSheet.Range[$"H{idr}"].Value = countUl7.ToString();
                    workSheet.Range[$"I{idr}"].Value = countUl8.ToString();
                    workSheet.Range[$"J{idr}"].Value = countUl9.ToString();
                    // K and L are counted from the loaded ables in memory, using the same filters
                    // that sheets 9 and 10 query again across all uvds.
                    workSheet.Range[$"K{idr}"].Value = ables.Where(w => w.pr_lic == false).Count().ToString();
                    workSheet.Range[$"L{idr}"].Value = ables.Where(w => w.proruzh == true && w.pr_rxi == false).Count().ToString();
                    workSheet.Range[$"M{idr}"].Value = countUl6.ToString();
                    idr++;
                }
                // With a single uvd no total row is written.
                if (uvds.Count > 1)
                {
                    var szUvds = uvds.Count.ToString();
                    workSheet.Range[$"A{idr}"].Value = "ИТОГО";
                    // Example: with 3 uvds the data rows are 6 to 8 and idr is 9, so R[-3]C:R[-1]C
                    // sums rows 6 to 8 of the same column.
                    workSheet.Range[$"B{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"C{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"D{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"E{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"F{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"G{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"H{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"I{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"J{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"K{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"L{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                    workSheet.Range[$"M{idr}"].FormulaR1C1 = $"=SUM(R[-{szUvds}]C:R[-1]C)";
                }
                #region первый лист
                // Every detail sheet follows the same pattern: start at row 5, call InsertRow
                // before each row after the first, and write the uvd name, namekrat, inn and ogrn.
                workSheet = workbook.Worksheets["Лист 1"];
                workSheet.Activate();
                int idr1 = 5;
                foreach (var el1 in uls1)
                {
                    if (idr1 > 5) InsertRow(idr1);
                    // name_ao is looked up from uvds by UidUvd, because each ul came from querying
                    // by a uvd in that list.
                    workSheet.Range[$"A{idr1}"].Text = uvds.Where(w => w.UidUvd == el1.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr1}"].Text = el1.namekrat;
                    workSheet.Range[$"C{idr1}"].Text = el1.inn;
                    workSheet.Range[$"D{idr1}"].Text = el1.ogrn;
                    idr1++;
                }
                #endregion
                #region второй лист
                workSheet = workbook.Worksheets["Лист 2"];
                workSheet.Activate();
                int idr2 = 5;
                foreach (var el2 in uls2)
                {
                    if (idr2 > 5) InsertRow(idr2);
                    workSheet.Range[$"A{idr2}"].Text = uvds.Where(w => w.UidUvd == el2.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr2}"].Text = el2.namekrat;
                    workSheet.Range[$"C{idr2}"].Text = el2.inn;
                    workSheet.Range[$"D{idr2}"].Text = el2.ogrn;
                    idr2++;
                }
                #endregion
                #region третий лист
                workSheet = workbook.Worksheets["Лист 3"];
                workSheet.Activate();
                int idr3 = 5;
                foreach (var el3 in uls3)
                {
                    if (idr3 > 5) InsertRow(idr3);
                    workSheet.Range[$"A{idr3}"].Text = uvds.Where(w => w.UidUvd == el3.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr3}"].Text = el3.namekrat;
                    workSheet.Range[$"C{idr3}"].Text = el3.inn;
                    workSheet.Range[$"D{idr3}"].Text = el3.ogrn;
                    idr3++;
                }
                #endregion
                #region четвертый лист
                workSheet = workbook.Worksheets["Лист 4"];
                workSheet.Activate();
                int idr4 = 5;
                foreach (var el4 in uls4)
                {
                    if (idr4 > 5) InsertRow(idr4);
                    workSheet.Range[$"A{idr4}"].Text = uvds.Where(w => w.UidUvd == el4.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr4}"].Text = el4.namekrat;
                    workSheet.Range[$"C{idr4}"].Text = el4.inn;
                    workSheet.Range[$"D{idr4}"].Text = el4.ogrn;
                    idr4++;
                }
                #endregion
                #region пятый лист
                workSheet = workbook.Worksheets["Лист 5"];
                workSheet.Activate();
                int idr5 = 5;
                foreach (var el5 in uls5)
                {
                    if (idr5 > 5) InsertRow(idr5);
                    workSheet.Range[$"A{idr5}"].Text = uvds.Where(w => w.UidUvd == el5.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr5}"].Text = el5.namekrat;
                    workSheet.Range[$"C{idr5}"].Text = el5.inn;
                    workSheet.Range[$"D{idr5}"].Text = el5.ogrn;
                    idr5++;
                }
                #endregion
                #region шестой лист
                // Sheet "Лист 6" lists uls7 and not uls6, so each sheet's list matches its column
                // order on the control sheet.
                workSheet = workbook.Worksheets["Лист 6"];
                workSheet.Activate();
                int idr6 = 5;
                foreach (var el6 in uls7)
                {
                    if (idr6 > 5) InsertRow(idr6);
                    workSheet.Range[$"A{idr6}"].Text = uvds.Where(w => w.UidUvd == el6.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr6}"].Text = el6.namekrat;
                    workSheet.Range[$"C{idr6}"].Text = el6.inn;
                    workSheet.Range[$"D{idr6}"].Text = el6.ogrn;
                    idr6++;
                }
                #endregion
                #region седьмой лист
                // Sheet "Лист 7" lists uls8, the records whose newest document has none of the
                // chodservice flags set.
                workSheet = workbook.Worksheets["Лист 7"];
                workSheet.Activate();
                int idr7 = 5;
                foreach (var el7 in uls8)
                {
                    if (idr7 > 5) InsertRow(idr7);
                    workSheet.Range[$"A{idr7}"].Text = uvds.Where(w => w.UidUvd == el7.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr7}"].Text = el7.namekrat;
                    workSheet.Range[$"C{idr7}"].Text = el7.inn;
                    workSheet.Range[$"D{idr7}"].Text = el7.ogrn;
                    idr7++;
                }
                #endregion
                #region восьмой лист
                // Sheet "Лист 8" lists uls9.
                workSheet = workbook.Worksheets["Лист 8"];
                workSheet.Activate();
                int idr8 = 5;
                foreach (var el8 in uls9)
                {
                    if (idr8 > 5) InsertRow(idr8);
                    workSheet.Range[$"A{idr8}"].Text = uvds.Where(w => w.UidUvd == el8.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr8}"].Text = el8.namekrat;
                    workSheet.Range[$"C{idr8}"].Text = el8.inn;
                    workSheet.Range[$"D{idr8}"].Text = el8.ogrn;
                    idr8++;
                }
                #endregion
                #region девятый лист (ЧОО без лицензии)
                workSheet = workbook.Worksheets["Лист 9"];
                workSheet.Activate();
                int idr9 = 5;
                // This is a fresh query over all report uvds in one call and uses pr_lic == false,
                // the same filter as column K.
                var ulsDev = _context.mgo_ul.AsNoTracking().Where(w => w.tiporg == 107 && w.pr_status == 1
                && listUidUvd.Contains(w.UidUvd) && w.pr_lic == false).ToList();
                foreach (var el9 in ulsDev)
                {
                    if (idr9 > 5) InsertRow(idr9);
                    workSheet.Range[$"A{idr9}"].Text = uvds.Where(w => w.UidUvd == el9.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr9}"].Text = el9.namekrat;
                    workSheet.Range[$"C{idr9}"].Text = el9.inn;
                    workSheet.Range[$"D{idr9}"].Text = el9.ogrn;
                    idr9++;
                }
                #endregion
                #region десятый лист
                workSheet = workbook.Worksheets["Лист 10"];
                workSheet.Activate();
                int idr10 = 5;
                // This is a fresh query with the same filter as column L, proruzh true and pr_rxi
                // false.
                var ulsLicency = _context.mgo_ul.AsNoTracking().Where(w => w.tiporg == 107 && w.pr_status == 1 
                    && listUidUvd.Contains(w.UidUvd) && w.proruzh == true && w.pr_rxi == false).ToList();
                foreach (var el10 in ulsLicency)
                {
                    if (idr10 > 5) InsertRow(idr10);
                    workSheet.Range[$"A{idr10}"].Text = uvds.Where(w => w.UidUvd == el10.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr10}"].Text = el10.namekrat;
                    workSheet.Range[$"C{idr10}"].Text = el10.inn;
                    workSheet.Range[$"D{idr10}"].Text = el10.ogrn;
                    idr10++;
                }
                #endregion
                #region одиннадцатый лист
                // Sheet "Лист 11" lists uls6, whose count is in column M.
                workSheet = workbook.Worksheets["Лист 11"];
                workSheet.Activate();
                int idr11 = 5;
                foreach (var el11 in uls6)
                {
                    if (idr11 > 5) InsertRow(idr11);
                    workSheet.Range[$"A{idr11}"].Text = uvds.Where(w => w.UidUvd == el11.UidUvd).FirstOrDefault().name_ao;
                    workSheet.Range[$"B{idr11}"].Text = el11.namekrat;
                    workSheet.Range[$"C{idr11}"].Text = el11.inn;
                    workSheet.Range[$"D{idr11}"].Text = el11.ogrn;
                    idr11++;
                }
                #endregion
            }
            finally
            {
                // The finally block runs on success and on failure alike. If the try throws, the
                // partly filled workbook is still saved and opened before the exception carries on
                // to the caller.
                logAction("100%");
                // The control sheet is activated again so the saved file opens on it and not on
                // the last detail sheet.
                workSheet = workbook.Worksheets["ЧОО (контроль)"];
                workSheet.Activate();
                // The output goes to a temporary file name built from the template name, so the
                // template itself is not overwritten.
                var fileName = TemplatesHelper.GetTmpFileName(shablon.namefile);
                workbook.SaveAs(fileName);
                workbook.Close();
                excelEngine.Dispose();
                // Process.Start with a file path opens it with the application the system
                // associates with that file type.
                Process.Start(fileName);
            }
        }
    }
}
