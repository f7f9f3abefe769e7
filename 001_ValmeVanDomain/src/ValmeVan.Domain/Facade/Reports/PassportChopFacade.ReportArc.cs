/*
 * Builds a summary of counts in the "Архивы" sheet of an Excel template and opens the saved copy.
 * It takes three organisation groups, each a set of `tiporg` codes. For each group it writes one
 * row whose organisation status argument is 1 (rows 5–7) and one whose argument is 3 (rows 13–15).
 * Each row holds a direct count of `mgo_ul` rows in column B and joined `mgo_kli` counts in later
 * columns. All counts come from `_context`.
 */
using System;
using System.Diagnostics;
using System.Linq;
using ValmeVan.Domain.Entities;
using Syncfusion.XlsIO;
using ValmeVan.Domain.Helpers;
using Ninject;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class PassportChopFacade
    {
        /// <summary>
        /// Runs every count synchronously, so the database is queried row by row before the file is
        /// saved and launched. `logAction` is called once, before any query runs.
        /// </summary>
        public void PrintReportArcExcel(mgo_shablons shablon, Action<string> logAction)
        {
            var app = new ExcelEngine();
            // The workbook is opened from the template file named by `shablon.namefile`. Cells not
            // written below keep whatever the template contains.
            var workbook = app.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));

            // The template must contain a sheet with exactly this name, because every cell write
            // below goes through `sheet`.
            var sheet = workbook.Worksheets["Архивы"];
            ((ITabSheet)sheet).Activate();

            double curPerc = 0;
            // "F2" gives two decimals, so the first message is "0.00%", and the separator follows
            // the current culture.
            logAction(curPerc.ToString("F2") + "%");

            // Both cutoffs are midnight today minus whole years. The "Before" helpers count only
            // dates strictly earlier than these cutoffs.
            var date5 = DateTime.Today.AddYears(-5);
            var date10 = DateTime.Today.AddYears(-10);

            // The arrays are typed `short?` so that `Contains` can be compared against the
            // nullable `tiporg` column inside the query. A row whose `tiporg` is null never
            // matches any group.
            var tiporgOuz = new short?[] { 115, 120, 124, 125, 126, 127, 128, 130, 131 };
            var tiporgOrg = new short?[] { 107 };
            var tiporgUl = new short?[] { 2 };

            // Column B is counted inline rather than through a helper. It filters on `tiporg` 107
            // and status Dejstv and does not use the `orgStatus` argument that the later columns
            // receive.
            int result = _context.mgo_ul.Where(w => w.tiporg == 107 && w.pr_status == (short)BL.Enums.ESostUl.Dejstv)
                .Count();
            sheet.Range["B" + 5].Value = result.ToString();
            // Columns C–F use the same organisation filter (group, orgStatus 1). C counts Dejstv
            // `mgo_kli` rows, D counts Archive rows, and E and F count the Archive rows with
            // `datedo` before the 5- and 10-year cutoffs. So E is a subset of D, and F is a subset
            // of E.
            result = CountKliByOrg(tiporgOrg, 1, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["C" + 5].Value = result.ToString();
            result = CountKliByOrg(tiporgOrg, 1, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["D" + 5].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgOrg, 1, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["E" + 5].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgOrg, 1, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["F" + 5].Value = result.ToString();
            // Columns G–J mirror C–F but use the `CountOther*` pair with the same arguments.
            result = CountOtherByOrg(tiporgOrg, 1, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["G" + 5].Value = result.ToString();
            result = CountOtherByOrg(tiporgOrg, 1, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["H" + 5].Value = result.ToString();
            result = CountOtherByOrgBefore(tiporgOrg, 1, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["I" + 5].Value = result.ToString();
            result = CountOtherByOrgBefore(tiporgOrg, 1, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["J" + 5].Value = result.ToString();

            // Row 6 repeats the row 5 layout for the nine-code group.
            result = _context.mgo_ul.Where(w => tiporgOuz.Contains(w.tiporg) && w.pr_status == (short)BL.Enums.ESostUl.Dejstv).Count();
            sheet.Range["B" + 6].Value = result.ToString();
            result = CountKliByOrg(tiporgOuz, 1, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["C" + 6].Value = result.ToString();
            result = CountKliByOrg(tiporgOuz, 1, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["D" + 6].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgOuz, 1, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["E" + 6].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgOuz, 1, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["F" + 6].Value = result.ToString();
            result = CountOtherByOrg(tiporgOuz, 1, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["G" + 6].Value = result.ToString();
            result = CountOtherByOrg(tiporgOuz, 1, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["H" + 6].Value = result.ToString();
            result = CountOtherByOrgBefore(tiporgOuz, 1, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["I" + 6].Value = result.ToString();
            result = CountOtherByOrgBefore(tiporgOuz, 1, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["J" + 6].Value = result.ToString();

            // Row 7 fills only columns B–F, so its G–J cells stay as they are in the template.
            result = _context.mgo_ul.Where(w => w.tiporg == 2 && w.pr_status == (short)BL.Enums.ESostUl.Dejstv)
                .Count();
            sheet.Range["B" + 7].Value = result.ToString();
            result = CountKliByOrg(tiporgUl, 1, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["C" + 7].Value = result.ToString();
            result = CountKliByOrg(tiporgUl, 1, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["D" + 7].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgUl, 1, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["E" + 7].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgUl, 1, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["F" + 7].Value = result.ToString();

            // Rows 13–15 repeat rows 5–7, but column B counts organisations with status Archive
            // and the helpers receive 3 as `orgStatus`.
            result = _context.mgo_ul.Where(w => w.tiporg == 107 && w.pr_status == (short)BL.Enums.ESostUl.Archive)
                .Count();
            sheet.Range["B" + 13].Value = result.ToString();
            result = CountKliByOrg(tiporgOrg, 3, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["C" + 13].Value = result.ToString();
            result = CountKliByOrg(tiporgOrg, 3, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["D" + 13].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgOrg, 3, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["E" + 13].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgOrg, 3, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["F" + 13].Value = result.ToString();
            result = CountOtherByOrg(tiporgOrg, 3, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["G" + 13].Value = result.ToString();
            result = CountOtherByOrg(tiporgOrg, 3, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["H" + 13].Value = result.ToString();
            result = CountOtherByOrgBefore(tiporgOrg, 3, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["I" + 13].Value = result.ToString();
            result = CountOtherByOrgBefore(tiporgOrg, 3, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["J" + 13].Value = result.ToString();

            result = _context.mgo_ul.Where(w => tiporgOuz.Contains(w.tiporg) && w.pr_status == (short)BL.Enums.ESostUl.Archive).Count();
            sheet.Range["B" + 14].Value = result.ToString();
            result = CountKliByOrg(tiporgOuz, 3, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["C" + 14].Value = result.ToString();
            result = CountKliByOrg(tiporgOuz, 3, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["D" + 14].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgOuz, 3, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["E" + 14].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgOuz, 3, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["F" + 14].Value = result.ToString();
            result = CountOtherByOrg(tiporgOuz, 3, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["G" + 14].Value = result.ToString();
            result = CountOtherByOrg(tiporgOuz, 3, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["H" + 14].Value = result.ToString();
            result = CountOtherByOrgBefore(tiporgOuz, 3, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["I" + 14].Value = result.ToString();
            result = CountOtherByOrgBefore(tiporgOuz, 3, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["J" + 14].Value = result.ToString();

            // As in row 7, row 15 fills only columns B–F.
            result = _context.mgo_ul.Where(w => w.tiporg == 2 && w.pr_status == (short)BL.Enums.ESostUl.Archive)
                .Count();
            sheet.Range["B" + 15].Value = result.ToString();
            result = CountKliByOrg(tiporgUl, 3, (short)BL.Enums.ESostUl.Dejstv);
            sheet.Range["C" + 15].Value = result.ToString();
            result = CountKliByOrg(tiporgUl, 3, (short)BL.Enums.ESostUl.Archive);
            sheet.Range["D" + 15].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgUl, 3, (short)BL.Enums.ESostUl.Archive, date5);
            sheet.Range["E" + 15].Value = result.ToString();
            result = CountKliByOrgBefore(tiporgUl, 3, (short)BL.Enums.ESostUl.Archive, date10);
            sheet.Range["F" + 15].Value = result.ToString();

            // The output goes to a temporary file name derived from the template name.
            var fn = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(fn);
                // The workbook is closed and the engine disposed before `Process.Start`. The shell
                // then opens the file with the application registered for its extension.
                workbook.Close();
                app.Dispose();
                Process.Start(fn);
        }

        /// <summary>
        /// Filters `mgo_kli` by its own status and `mgo_ul` by group and `orgStatus`, then
        /// inner-joins them on `UidUl`. `Count` runs the join as a single query. A `mgo_kli` row
        /// counts only if its organisation passes the filter. If two `mgo_ul` rows share a `UidUl`,
        /// each matching `mgo_kli` row is counted twice. Example: 5 Archive rows, of which 2 belong
        /// to organisations outside the group, give 3.
        /// </summary>
        private int CountKliByOrg(short?[] tipsOrg, short orgStatus, short status)
        {
            var kliQuery = _context.mgo_kli.Where(w => w.pr_status == status);
            var ulQuery = _context.mgo_ul.Where(w => tipsOrg.Contains(w.tiporg) && w.pr_status == orgStatus);
            return kliQuery.Join(ulQuery, k => k.UidUl, u => u.UidUl, (k, u) => new { k.UidKli }).Count();
        }

        private int CountKliByOrgBefore(short?[] tipsOrg, short orgStatus, short status, DateTime date)
        {
            // Same as CountKliByOrg, but rows with no `datedo` are dropped. The comparison is
            // strict, so a `datedo` equal to `date` is excluded. For example, with the 5-year
            // cutoff, a row dated exactly five years ago today is not counted.
            var kliQuery = _context.mgo_kli.Where(w => w.pr_status == status && w.datedo.HasValue && w.datedo < date);
            var ulQuery = _context.mgo_ul.Where(w => tipsOrg.Contains(w.tiporg) && w.pr_status == orgStatus);
            return kliQuery.Join(ulQuery, k => k.UidUl, u => u.UidUl, (k, u) => new { k.UidKli }).Count();
        }
    }
}
