/*
 * Builds an Excel statistics report from a template for a list of mgo_uvd units over a date range,
 * using Syncfusion XlsIO. PrintStatisticsPpRegion opens the workbook, runs the sheet-filling
 * methods in a fixed order, then saves the result to a temporary file and starts a process on it.
 * Each fill method picks its sheet by name, stores it in the shared workSheet field and writes
 * counts into fixed cells, followed by row totals. Those counts come from
 * KolSdanoPeriodChopRegRankPp, which counts distinct people in the employees repository, and from
 * KolSdanoPeriodChopRegRankKe and KolChoo. The fill methods read the workbook field, so
 * PrintStatisticsPpRegion must assign it before any of them runs.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Repository;

using Syncfusion.XlsIO;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpRegionFacade
    {
        private BellatorContext _context;

        private IOrganizationsRepository _orgRepos;

        /// <summary>
        /// Employee records whose Entities are filtered and counted in KolSdanoPeriodChopRegRankPp.
        /// </summary>
        private readonly IEmployeesRepository _kliRepos;

        /// <summary>
        /// Assigned only in PrintStatisticsPpRegion; a fill method called on its own before then
        /// dereferences a null workbook.
        /// </summary>
        private IWorkbook workbook;

        /// <summary>
        /// Sheet currently being written. Each fill method reassigns it, so InsertRow acts on
        /// whichever sheet was selected last.
        /// </summary>
        private IWorksheet workSheet;

        #region TIP

        /// <summary>
        /// Organization type codes that KolSdanoPeriodChopRegRankPp matches against mgo_ul.tiporg;
        /// only 107 qualifies.
        /// </summary>
        short? [] tiporgChop = new short? [] { 107 };
        short? [] tiporgOuz = new short? [] { 115, 120, 124, 125, 126, 127, 128, 130, 131 };
        short? [] tiporgPtb = new short? [] { 132 };

        #endregion TIP

        public StatisticsPpRegionFacade(BellatorContext context, IOrganizationsRepository orgRepos, IEmployeesRepository kliRepos)
        {
            _context = context;
            _orgRepos = orgRepos;
            _kliRepos = kliRepos;
        }

        /// <summary>
        /// Inserts one blank row at rowNum in the current workSheet, with default insert options;
        /// it needs a fill method to have set workSheet first.
        /// </summary>
        public void InsertRow(int rowNum)
        {
            workSheet.InsertRow(rowNum, 1, default(ExcelInsertOptions));
        }

        /// <summary>
        /// Does work only when T is exactly mgo_uvd; for any other T it returns without building,
        /// saving or opening anything, and without an error.
        /// </summary>
        public void PrintStatisticsPpRegion<T>(List<T> items, Action<string> logAction, mgo_shablons shablon, DateTime? dtbegin, DateTime? dtend)
        {
            if (typeof(T) == typeof(mgo_uvd))
            {
                var uvds = items as List<mgo_uvd>;

                // The engine owns the Excel application object; it is disposed only after the
                // workbook is saved and closed below.
                var excelEngine = new ExcelEngine();
                var application = excelEngine.Excel;

                // The template named by shablon.namefile must contain the sheets that the fill
                // methods look up by name.
                workbook = application.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));

                // Each sheet runs its own 0%–100% progress sequence through logAction, so progress
                // restarts with every call.
                PrintStatisticsPpAllNou(uvds, logAction, shablon, dtbegin, dtend);
                PrintStatisticsPpRegionAllOuz(uvds, logAction, shablon, dtbegin, dtend);
                PrintStatisticsPpRegionAllChop(uvds, logAction, shablon, dtbegin, dtend);

                // Save, close and dispose happen in this order, so the file is complete before the
                // process is started on its path.
                string tmpFile = TemplatesHelper.GetTmpFileName(shablon.namefile);

                workbook.SaveAs(tmpFile);
                workbook.Close();
                excelEngine.Dispose();

                Process.Start(tmpFile);
            }
        }

        /// <summary>
        /// Fills the "ЧОО ПП Регион" sheet. Rows 6 and 7 hold the Pp/Ke counts for category codes
        /// 51, 52 and 53; rows 13, 14, 20 and 21 hold KolChoo results for group codes 1 to 4. Code
        /// 51 has only the all-records variant, while 52 and 53 also have a gun or true variant in
        /// the neighbouring column.
        /// </summary>
        public void PrintStatisticsPpRegionAllChop(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon, DateTime? dtbegin, DateTime? dtend)
        {
            logAction("0%");

            // A null date becomes DateTime.MinValue. With a null end date, the inclusive date_rsla
            // filter admits only records dated at that minimum, and the header shows the minimum
            // date.
            var dt1 = dtbegin.GetValueOrDefault();
            var dt2 = dtend.GetValueOrDefault();

            // One list of unit ids is passed to every counter. With an empty uvds list,
            // KolSdanoPeriodChopRegRankPp matches nothing and returns 0.
            var guids = uvds.Select(u => u.UidUvd).ToList();

            workSheet = workbook.Worksheets["ЧОО ПП Регион"];
            workSheet.Activate();

            // Row and column indexes here are 1-based, so this writes cell A1.
            workSheet.Range[1, 1].Text = "За период с " + dt1.ToShortDateString() + " по " + dt2.ToShortDateString();

            // More than one unit gets the generic label. Exactly one unit gets its name_ao. An
            // empty list makes FirstOrDefault return null for A2.
            if (uvds.Count > 1)
            {
                workSheet.Range[2, 1].Text = "РЕГИОН";
            }
            else
            {
                workSheet.Range[2, 1].Text = uvds.Select(a => a.name_ao).FirstOrDefault();
            }

            logAction("15%");

            #region ДАТЪ 1 - ДАТЪ 2

            #region СЛП, ТАБЕЛЬНОЕ КОЛИЧЕСТВО

            // Row 6 uses reg true, so it counts only records whose komissname contains "москв".
            int kol0 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 51, true, false);
            int kol00 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 51, true, false);

            workSheet.Range["F6"].Value = kol0.ToString();
            workSheet.Range["G6"].Value = kol00.ToString();

            // For code 52, the four columns are H = Pp all, I = Pp gun only, J = Ke all and K = Ke
            // gun only; code 53 repeats this in L to O.
            int kol1 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 52, true, false);
            int kol11 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 52, true, true);
            int kol2 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 52, true, false);
            int kol22 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 52, true, true);

            workSheet.Range["H6"].Value = kol1.ToString();
            workSheet.Range["I6"].Value = kol11.ToString();

            workSheet.Range["J6"].Value = kol2.ToString();
            workSheet.Range["K6"].Value = kol22.ToString();

            int kol3 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 53, true, false);
            int kol33 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 53, true, true);
            int kol4 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 53, true, false);
            int kol44 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 53, true, true);

            workSheet.Range["L6"].Value = kol3.ToString();
            workSheet.Range["M6"].Value = kol33.ToString();

            workSheet.Range["N6"].Value = kol4.ToString();
            workSheet.Range["O6"].Value = kol44.ToString();

            // B and D sum the all-records counts for the three codes, for example kol0 = 3, kol1 =
            // 5, kol3 = 2 gives B6 = "10". C and E sum only the gun variants of 52 and 53, because
            // 51 has none.
            workSheet.Range["B6"].Value = (kol0 + kol1 + kol3).ToString();
            workSheet.Range["C6"].Value = (kol11 + kol33).ToString();
            workSheet.Range["D6"].Value = (kol00 + kol2 + kol4).ToString();
            workSheet.Range["E6"].Value = (kol22 + kol44).ToString();

            #endregion СЛП, ТАБЕЛЬНОЕ КОЛИЧЕСТВО

            logAction("30%");

            #region СЛП

            // Same calls as row 6 but with reg false, so row 7 counts records whose komissname
            // does not contain "москв".
            int sdano1 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 51, false, false);
            int sdano2 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 51, false, false);

            workSheet.Range["F7"].Value = sdano1.ToString();
            workSheet.Range["G7"].Value = sdano2.ToString();

            int sdano3 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 52, false, false);
            int sdano4 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 52, false, true);
            int sdano5 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 52, false, false);
            int sdano6 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 52, false, true);

            workSheet.Range["H7"].Value = sdano3.ToString();
            workSheet.Range["I7"].Value = sdano4.ToString();

            workSheet.Range["J7"].Value = sdano5.ToString();
            workSheet.Range["K7"].Value = sdano6.ToString();

            int sdano7 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 53, false, false);
            int sdano8 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 53, false, true);
            int sdano9 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 53, false, false);
            int sdano10 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 53, false, true);

            workSheet.Range["L7"].Value = sdano7.ToString();
            workSheet.Range["M7"].Value = sdano8.ToString();

            workSheet.Range["N7"].Value = sdano9.ToString();
            workSheet.Range["O7"].Value = sdano10.ToString();

            workSheet.Range["B7"].Value = (sdano1 + sdano3 + sdano7).ToString();
            workSheet.Range["C7"].Value = (sdano4 + sdano8).ToString();
            workSheet.Range["D7"].Value = (sdano2 + sdano5 + sdano9).ToString();
            workSheet.Range["E7"].Value = (sdano6 + sdano10).ToString();

            #endregion СЛП

            logAction("45%");

            #region УБЙ

            // Group code 1 goes to row 13. The call with false for code 51 goes to D, codes 52 and
            // 53 fill E/F and G/H with false and true, B sums the three false results and C sums
            // the two true ones.
            var uvd1 = KolChoo(guids, dt1, dt2, 1, false, 51);

            workSheet.Range["D13"].Value = uvd1.ToString();

            var uvd2 = KolChoo(guids, dt1, dt2, 1, false, 52);
            var uvd22 = KolChoo(guids, dt1, dt2, 1, true, 52);

            workSheet.Range["E13"].Value = uvd2.ToString();
            workSheet.Range["F13"].Value = uvd22.ToString();

            var uvd3 = KolChoo(guids, dt1, dt2, 1, false, 53);
            var uvd33 = KolChoo(guids, dt1, dt2, 1, true, 53);

            workSheet.Range["G13"].Value = uvd3.ToString();
            workSheet.Range["H13"].Value = uvd33.ToString();

            workSheet.Range["B13"].Value = (uvd1 + uvd2 + uvd3).ToString();
            workSheet.Range["C13"].Value = (uvd22 + uvd33).ToString();

            #endregion УБЙ

            logAction("60%");

            #region УСИЛ.МЕРЫ

            // Same layout as row 13 with group code 2, written to row 14.
            var uiv1 = KolChoo(guids, dt1, dt2, 2, false, 51);

            workSheet.Range["D14"].Value = uiv1.ToString();

            var uiv2 = KolChoo(guids, dt1, dt2, 2, false, 52);
            var uiv22 = KolChoo(guids, dt1, dt2, 2, true, 52);

            workSheet.Range["E14"].Value = uiv2.ToString();
            workSheet.Range["F14"].Value = uiv22.ToString();

            var uiv3 = KolChoo(guids, dt1, dt2, 2, false, 53);
            var uiv33 = KolChoo(guids, dt1, dt2, 2, true, 53);

            workSheet.Range["G14"].Value = uiv3.ToString();
            workSheet.Range["H14"].Value = uiv33.ToString();

            workSheet.Range["B14"].Value = (uiv1 + uiv2 + uiv3).ToString();
            workSheet.Range["C14"].Value = (uiv22 + uiv33).ToString();

            #endregion УСИЛ.МЕРЫ

            logAction("75%");

            #region ПРОВЕРОЧНЫЕ МЕРОПРИЯТИЯ

            // Same layout with group code 3, written to row 20.
            var kmp1 = KolChoo(guids, dt1, dt2, 3, false, 51);

            workSheet.Range["D20"].Value = kmp1.ToString();

            var kmp2 = KolChoo(guids, dt1, dt2, 3, false, 52);
            var kmp22 = KolChoo(guids, dt1, dt2, 3, true, 52);

            workSheet.Range["E20"].Value = kmp2.ToString();
            workSheet.Range["F20"].Value = kmp22.ToString();

            var kmp3 = KolChoo(guids, dt1, dt2, 3, false, 53);
            var kmp33 = KolChoo(guids, dt1, dt2, 3, true, 53);

            workSheet.Range["G20"].Value = kmp3.ToString();
            workSheet.Range["H20"].Value = kmp33.ToString();

            workSheet.Range["B20"].Value = (kmp1 + kmp2 + kmp3).ToString();
            workSheet.Range["C20"].Value = (kmp22 + kmp33).ToString();

            #endregion ПРОВЕРОЧНЫЕ МЕРОПРИЯТИЯ

            logAction("90%");

            #region ПРОФИЛАКТИЧЕСКИЕ МЕРОПРИЯТИЯ

            // Same layout with group code 4, written to row 21.
            var prof1 = KolChoo(guids, dt1, dt2, 4, false, 51);

            workSheet.Range["D21"].Value = prof1.ToString();

            var prof2 = KolChoo(guids, dt1, dt2, 4, false, 52);
            var prof22 = KolChoo(guids, dt1, dt2, 4, true, 52);

            workSheet.Range["E21"].Value = prof2.ToString();
            workSheet.Range["F21"].Value = prof22.ToString();

            var prof3 = KolChoo(guids, dt1, dt2, 4, false, 53);
            var prof33 = KolChoo(guids, dt1, dt2, 4, true, 53);

            workSheet.Range["G21"].Value = prof3.ToString();
            workSheet.Range["H21"].Value = prof33.ToString();

            workSheet.Range["B21"].Value = (prof1 + prof2 + prof3).ToString();
            workSheet.Range["C21"].Value = (prof22 + prof33).ToString();

            #endregion ПРОФИЛАКТИЧЕСКИЕ МЕРОПРИЯТИЯ

            logAction("100%");

            #endregion ДАТЪ 1 - ДАТЪ 2
        }

        /// <summary>
        /// Fills the "ЧОО ПП НОУ" sheet with a narrower layout that has no gun or true variants.
        /// KolChoo results take one column per category code (D, F, H). Pp/Ke counts take two
        /// columns per code (D/E, F/G, H/I), and B and C hold the row totals.
        /// </summary>
        public void PrintStatisticsPpAllNou(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon, DateTime? dtbegin, DateTime? dtend)
        {
            logAction("0%");

            var dt1 = dtbegin.GetValueOrDefault();
            var dt2 = dtend.GetValueOrDefault();

            var guids = uvds.Select(u => u.UidUvd).ToList();

            workSheet = workbook.Worksheets["ЧОО ПП НОУ"];
            workSheet.Activate();

            workSheet.Range[1, 1].Text = "За период с " + dt1.ToShortDateString() + " по " + dt2.ToShortDateString();

            if (uvds.Count > 1)
            {
                workSheet.Range[2, 1].Text = "РЕГИОН";
            }
            else
            {
                workSheet.Range[2, 1].Text = uvds.Select(a => a.name_ao).FirstOrDefault();
            }

            logAction("15%");

            #region ДАТЪ 1 - ДАТЪ 2

            #region ПРОВЕРОЧНЫЕ МЕРОПРИЯТИЯ

            // Group code 3 lands in row 5 here but in row 20 on the other sheet; the mapping from
            // code to row is set separately for each sheet.
            var uvd1 = KolChoo(guids, dt1, dt2, 3, false, 51);

            workSheet.Range["D5"].Value = uvd1.ToString();

            var uvd2 = KolChoo(guids, dt1, dt2, 3, false, 52);

            workSheet.Range["F5"].Value = uvd2.ToString();

            var uvd3 = KolChoo(guids, dt1, dt2, 3, false, 53);

            workSheet.Range["H5"].Value = uvd3.ToString();

            workSheet.Range["B5"].Value = (uvd1 + uvd2 + uvd3).ToString();

            #endregion ПРОВЕРОЧНЫЕ МЕРОПРИЯТИЯ

            #region СЛП

            // Row 7 here uses reg true ("москв" commission). Row 8 below uses reg false, so the
            // two rows split the same category counts by komissname.
            int sdano1 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 51, true, false);
            int sdano2 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 51, true, false);

            workSheet.Range["D7"].Value = sdano1.ToString();
            workSheet.Range["E7"].Value = sdano2.ToString();

            int sdano3 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 52, true, false);
            int sdano4 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 52, true, false);

            workSheet.Range["F7"].Value = sdano3.ToString();
            workSheet.Range["G7"].Value = sdano4.ToString();

            int sdano5 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 53, true, false);
            int sdano6 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 53, true, false);

            workSheet.Range["H7"].Value = sdano5.ToString();
            workSheet.Range["I7"].Value = sdano6.ToString();

            // B7 totals the Pp counts and C7 totals the Ke counts across codes 51, 52 and 53.
            workSheet.Range["B7"].Value = (sdano1 + sdano3 + sdano5).ToString();
            workSheet.Range["C7"].Value = (sdano2 + sdano4 + sdano6).ToString();

            #endregion СЛП

            logAction("30%");

            #region ТАБЕЛЬНОЕ КОЛИЧЕСТВО

            int tabel1 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 51, false, false);
            int tabel2 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 51, false, false);

            workSheet.Range["D8"].Value = tabel1.ToString();
            workSheet.Range["E8"].Value = tabel2.ToString();

            int tabel3 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 52, false, false);
            int tabel4 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 52, false, false);

            workSheet.Range["F8"].Value = tabel3.ToString();
            workSheet.Range["G8"].Value = tabel4.ToString();

            int tabel5 = KolSdanoPeriodChopRegRankPp(guids, dt1, dt2, 53, false, false);
            int tabel6 = KolSdanoPeriodChopRegRankKe(guids, dt1, dt2, 53, false, false);

            workSheet.Range["H8"].Value = tabel5.ToString();
            workSheet.Range["I8"].Value = tabel6.ToString();

            workSheet.Range["B8"].Value = (tabel1 + tabel3 + tabel5).ToString();
            workSheet.Range["C8"].Value = (tabel2 + tabel4 + tabel6).ToString();

            #endregion ТАБЕЛЬНОЕ КОЛИЧЕСТВО

            logAction("40%");

            #region УБИЙСТВ

            // Group code 1 to row 9, with B9 as the sum of the three category results.
            int uvd1_uvd = KolChoo(guids, dt1, dt2, 1, false, 51);

            workSheet.Range["D9"].Value = uvd1_uvd.ToString();

            int uvd3_uvd = KolChoo(guids, dt1, dt2, 1, false, 52);

            workSheet.Range["F9"].Value = uvd3_uvd.ToString();

            int uvd5_uvd = KolChoo(guids, dt1, dt2, 1, false, 53);

            workSheet.Range["H9"].Value = uvd5_uvd.ToString();

            workSheet.Range["B9"].Value = (uvd1_uvd + uvd3_uvd + uvd5_uvd).ToString();

            #endregion УБИЙСТВ

            logAction("60%");

            #region УСИЛ.МЕРЫ

            // Group code 2 to row 10, totalled the same way.
            int uiv1_uiv = KolChoo(guids, dt1, dt2, 2, false, 51);

            workSheet.Range["D10"].Value = uiv1_uiv.ToString();

            int uiv3_uiv = KolChoo(guids, dt1, dt2, 2, false, 52);

            workSheet.Range["F10"].Value = uiv3_uiv.ToString();

            int uiv5_uiv = KolChoo(guids, dt1, dt2, 2, false, 53);

            workSheet.Range["H10"].Value = uiv5_uiv.ToString();

            workSheet.Range["B10"].Value = (uiv1_uiv + uiv3_uiv + uiv5_uiv).ToString();

            #endregion УСИЛ.МЕРЫ

            logAction("80%");

            #region ПРОФИЛАКТИЧЕСКИЕ МЕРОПРИЯТИЯ

            // Group code 4 to row 11, totalled the same way.
            var kpm11 = KolChoo(guids, dt1, dt2, 4, false, 51);

            workSheet.Range["D11"].Value = kpm11.ToString();

            var kpm51 = KolChoo(guids, dt1, dt2, 4, false, 52);

            workSheet.Range["F11"].Value = kpm51.ToString();

            var kpm521 = KolChoo(guids, dt1, dt2, 4, false, 53);

            workSheet.Range["H11"].Value = kpm521.ToString();

            workSheet.Range["B11"].Value = (kpm11 + kpm51 + kpm521).ToString();

            #endregion ПРОФИЛАКТИЧЕСКИЕ МЕРОПРИЯТИЯ

            logAction("100%");

            #endregion ДАТЪ 1 - ДАТЪ 2
        }

        /// <summary>
        /// Counts distinct people by surname, name, patronymic and birthday. It looks at employee
        /// records whose organization type is in tiporgChop, whose unit is in uvds, whose date_rsla
        /// lies between dt1 and dt2 inclusive, and whose datepp year is later than dt1's year. The
        /// records must also have vidpp 2, the given kodkat and a TipDocPp other than 55. reg
        /// chooses records whose komissname contains "москв" (true) or lacks it (false). gun true
        /// further requires pr_oruzh to be true, while gun false ignores pr_oruzh.
        /// </summary>
        public int KolSdanoPeriodChopRegRankPp(List<Guid> uvds, DateTime dt1, DateTime dt2, int kodkat, bool reg, bool gun)
        {
            int sdano = 0;

            if (reg)
            {
                // The bounds are inclusive. If date_rsla carries a time of day, a record later
                // than the time part of dt2 on its last day falls outside. The year test means
                // that, if dt1 falls in year Y, only datepp in year Y+1 or later passes.
                var kli = _kliRepos.Entities
                   .Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.date_rsla.Value >= dt1 && k.date_rsla.Value <= dt2 && k.datepp.Value.Year > dt1.Year && k.vidpp == 2 && k.kodkat == kodkat && k.TipDocPp != 55 && k.komissname.Contains("москв") && (gun == false || k.pr_oruzh == true));
                // Deduplicating on the projected fields counts a person with several matching
                // records once. Two different people sharing all four values also count as one.
                sdano = kli.Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
            }
            else
            {
                // Identical to the branch above except for the negated komissname test, so reg
                // true and reg false split the same filtered set.
                var kli = _kliRepos.Entities
                    .Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.date_rsla.Value >= dt1 && k.date_rsla.Value <= dt2 && k.datepp.Value.Year > dt1.Year && k.vidpp == 2 && k.kodkat == kodkat && k.TipDocPp != 55 && !k.komissname.Contains("москв") && (gun == false || k.pr_oruzh == true));
                sdano = kli.Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
            }

            return sdano;
        }
    }
}
