/*
 * Builds a yearly Excel report for the given districts by filling a template sheet with counts
 * from repository queries. PrintGrafikPP opens the template named by the shablon and writes a
 * title. It then fills three blocks in turn, from KolChop, KolOuz and KolPtb, each with year
 * totals and twelve monthly columns. KolOuz counts distinct people whose organisation type is in
 * tiporgOuz, using a filter chosen by a type code. The workbook is saved to a temporary file and
 * passed to Process.Start, with progress strings reported through logAction along the way.
 */
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValmeVan.Domain.Entities;
using System.Diagnostics;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Helpers;
using System.Data;
using System.ComponentModel.DataAnnotations;
namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpRegionFacade
    {
        /// <summary>
        /// Counts people, not records: rows are reduced to distinct (f, i, o, birthday) tuples, so
        /// a person with several matching rows counts once. Both the row's own pr_status and its
        /// organisation's pr_status must be 1. When gun is true, only rows with pr_oruzh set count;
        /// when it is false, that test is skipped. A type outside 1 to 4 matches no case and
        /// returns 0.
        /// </summary>
        public int KolOuz(List<Guid> uvds, DateTime dt1, DateTime dt2, byte type, bool gun)
        {
            int kolot = 0;
            switch (type)
            {
                // Type 1: datepp lies within dt1 to dt2, with both ends inclusive.
                case 1:
                    kolot = _kliRepos.Entities.Where(k => tiporgOuz.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) &&
                        k.mgo_ul.pr_status == 1 && k.pr_status == 1 && k.datepp >= dt1 && k.datepp <= dt2 && (gun == false || k.pr_oruzh == true))
                        .Select(k => new {k.f, k.i, k.o, k.birthday }).Distinct().Count();
                    break;
                // Type 2: datepp is strictly before dt1, and dt2 is not read.
                case 2:
                    kolot = _kliRepos.Entities.Where(k => tiporgOuz.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) &&
                        k.mgo_ul.pr_status == 1 && k.pr_status == 1 && k.datepp < dt1 && (gun == false || k.pr_oruzh == true))
                        .Select(k => new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
                    break;
                // Type 3: there is no date test, so every matching person counts whatever dt1 and
                // dt2 are.
                case 3:
                    kolot = _kliRepos.Entities.Where(k => tiporgOuz.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) &&
                        k.mgo_ul.pr_status == 1 && k.pr_status == 1 && (gun == false || k.pr_oruzh == true)).Select(k => new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
                    break;
                // Type 4: there is no date test, and only rows whose vidpp equals 22 count.
                case 4:
                    kolot = _kliRepos.Entities.Where(k => tiporgOuz.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) &&
                        k.mgo_ul.pr_status == 1 && k.pr_status == 1 &&  (gun == false || k.pr_oruzh == true) && k.vidpp == 22).Select(k => new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
                    break;
            }
            return kolot;
        }

        public void PrintGrafikPP(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon, DateTime? datebegin1, DateTime? dateend1)
        {
            // Progress is reported as fixed text percentages at set stages, not measured from the
            // work done.
            logAction("0%");
            var excelEngine = new ExcelEngine();
            var workbook = excelEngine.Excel.Workbooks.Add(PathHelper.GetTemplatePath(shablon.namefile));
            var sheet = workbook.ActiveSheet;

            // Only the year of datebegin1 matters: 15 May 2023 gives dt1 = 2023-01-01 and dt2 =
            // 2023-12-31. A null value falls back to DateTime's default, year 1.
            var dt1 = new DateTime(datebegin1.GetValueOrDefault().Year, 1, 1);
            var dt2 = new DateTime(datebegin1.GetValueOrDefault().Year, 12, 31);
            var dtMonth = new DateTime(datebegin1.GetValueOrDefault().Year, 1, 1);
            // The monthly methods take nullable Guids while KolChop, KolOuz and KolPtb take plain
            // ones, so both lists are built from the same districts.
            var uids = uvds.Select(a => (Guid?)a.UidUvd).ToList();
            var uidsG = uvds.Select(u => u.UidUvd).ToList();
            // Points _kliRepos at the same context as _orgRepos before any count runs.
            _kliRepos.Context = _orgRepos.Context;

            var rname = "Округ";
            // With several districts, every name_ao is appended after " - ". With one district,
            // only its name is appended. With an empty list, FirstOrDefault yields null, leaving
            // only the prefix and the separator.
            if (uids.Count > 1)
            {
                foreach (mgo_uvd k in uvds)
                {
                    rname += " - " + k.name_ao;
                }
            }
            else
                rname += " - " + uvds.Select(a => a.name_ao).FirstOrDefault();

            sheet.Range[1, 1].Text = rname;
            sheet.Range[2, 1].Text = "График прохождения ПП в " + dt1.Year + " году по состоянию на " + DateTime.Now.ToShortDateString();

            // Each total row pairs two calls with the same type: column C gets gun false and
            // column D gets gun true. Type 3 fills row 5, type 2 fills row 6 and type 4 fills row
            // 7.
            var kolreg = KolChop(uidsG, dt1, dt2, 3, false);
            var kolregOr = KolChop(uidsG, dt1, dt2, 3, true);
            sheet.Range["C" + 5].Value = kolreg.ToString();
            sheet.Range["D" + 5].Value = kolregOr.ToString();
            logAction("20%");
            var koljiv = KolChop(uidsG, dt1, dt2, 2, false);
            var koljivOr = KolChop(uidsG, dt1, dt2, 2, true);
            sheet.Range["C" + 6].Value = koljiv.ToString();
            sheet.Range["D" + 6].Value = koljivOr.ToString();
            logAction("30%");
            var kolumer = KolChop(uidsG, dt1, dt2, 4, false);
            var kolumerOr = KolChop(uidsG, dt1, dt2, 4, true);
            sheet.Range["C" + 7].Value = kolumer.ToString();
            sheet.Range["D" + 7].Value = kolumerOr.ToString();

            // Columns 2 to 13 hold the twelve months: column i spans from month i-2 to month i-1
            // after dtMonth. So i = 2 covers 1 January to 1 February, and i = 13 covers 1 December
            // to 1 January of the next year.
            for (int i = 2; i < 14; i++)
            {
                sheet.Range[10, i].Number = KolSrokPeriodChop(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[11, i].Number = KolSrokPeriodChopOr(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[12, i].Number = KolSdanoPeriodChop(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[13, i].Number = KolSdanoPeriodChopOr(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
            }
            logAction("40%");
            // Second block, rows 18 to 20, with the same type order. Type 3 counts every matching
            // person, type 2 those with datepp before the year, and type 4 those with vidpp 22.
            var kolouz = KolOuz(uidsG, dt1, dt2, 3, false);
            var kolouzOr = KolOuz(uidsG, dt1, dt2, 3, true);
            sheet.Range["C" + 18].Value = kolouz.ToString();
            sheet.Range["D" + 18].Value = kolouzOr.ToString();
            logAction("50%");
            var koloujiv = KolOuz(uidsG, dt1, dt2, 2, false);
            var koloujivOr = KolOuz(uidsG, dt1, dt2, 2, true);
            sheet.Range["C" + 19].Value = koloujiv.ToString();
            sheet.Range["D" + 19].Value = koloujivOr.ToString();
            logAction("60%");
            var kolouumer = KolOuz(uidsG, dt1, dt2, 4, false);
            var kolouumerOr = KolOuz(uidsG, dt1, dt2, 4, true);
            sheet.Range["C" + 20].Value = kolouumer.ToString();
            sheet.Range["D" + 20].Value = kolouumerOr.ToString();

            for (int i = 2; i < 14; i++)
            {
                // Monthly rows 23 to 26 use the same month spans as the first monthly loop.
                sheet.Range[23, i].Number = KolSrokPeriodOuz(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[24, i].Number = KolSrokPeriodOuzOr(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[25, i].Number = KolSdanoPeriodOuz(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[26, i].Number = KolSdanoPeriodOuzOr(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
            }
            logAction("70%");
            // Third block, with totals in rows 31 to 33 and monthly rows 36 to 39, counted through
            // KolPtb.
            var kolptb = KolPtb(uidsG, dt1, dt2, 3, false);
            var kolptbOr = KolPtb(uidsG, dt1, dt2, 3, true);
            sheet.Range["C" + 31].Value = kolptb.ToString();
            sheet.Range["D" + 31].Value = kolptbOr.ToString();
            logAction("80%");
            var koljivptb = KolPtb(uidsG, dt1, dt2, 2, false);
            var koljivptbOr = KolPtb(uidsG, dt1, dt2, 2, true);
            sheet.Range["C" + 32].Value = koljivptb.ToString();
            sheet.Range["D" + 32].Value = koljivptbOr.ToString();
            logAction("90%");
            var kolumerptb = KolPtb(uidsG, dt1, dt2, 4, false);
            var kolumerptbOr = KolPtb(uidsG, dt1, dt2, 4, true);
            sheet.Range["C" + 33].Value = kolumerptb.ToString();
            sheet.Range["D" + 33].Value = kolumerptbOr.ToString();
            for (int i = 2; i < 14; i++)
            {
                sheet.Range[36, i].Number = KolSrokPeriodPtb(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[37, i].Number = KolSrokPeriodPtbOr(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[38, i].Number = KolSdanoPeriodPtb(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
                sheet.Range[39, i].Number = KolSdanoPeriodPtbOr(uids, dtMonth.AddMonths(i - 2), dtMonth.AddMonths(i - 1));
            }
            logAction("100%");
            // The workbook is saved before Process.Start receives the path, so the file is on disk
            // when the call is made.
            var fpath = TemplatesHelper.GetTmpFileName(shablon.namefile);
            workbook.SaveAs(fpath);
            workbook.Close();
            excelEngine.Dispose();
            Process.Start(fpath);
        }
    }
}
