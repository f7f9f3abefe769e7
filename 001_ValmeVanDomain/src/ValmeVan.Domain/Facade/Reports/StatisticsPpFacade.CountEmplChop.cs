/*
 * Builds one sheet of a Syncfusion Excel report, with a row per uvd of counts of k records drawn
 * from the two repositories. Every count joins k to o on UidUl and keeps only o rows with
 * pr_status 1 and tiporg 107; most columns also keep only k with pr_status 1 or 12. The per-uvd
 * rows start at row 7. When more than one uvd is given, the rows are followed by a SUM row and
 * then a row recomputed from the database across all the uvds. The method reads and overwrites the
 * shared workbook, workSheet and repository fields, so the workbook must already hold the target
 * sheet.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syncfusion.XlsIO;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpFacade
    {
        /// <summary>
        /// Fills the named worksheet and reports progress through logAction as a string per step.
        /// The dates only affect the header and the J/K cutoff. An empty uvds list writes only the
        /// header, because the totals block needs at least two entries.
        /// </summary>
        public void PrintStatisticsPpCountEmplChop(List<Entities.mgo_uvd> uvds, Action<string> logAction, DateTime? dtbegin, DateTime? dtend)
        {
            logAction("0%");
            // A null dtbegin becomes default(DateTime), the minimum date, so no non-null datepp is
            // earlier than it and columns J and K come out 0. dateend is used only in the header
            // text.
            var datebegin = dtbegin.GetValueOrDefault();
            var dateend = dtend.GetValueOrDefault();

            // Replaces the shared workSheet field, so later writes in this class go to this sheet
            // until something reassigns it.
            workSheet = workbook.Worksheets["Кол-во сотрудников ЧОО"];
            workSheet.Activate();
            workSheet.Range["C2"].Value = "За период с " + datebegin.ToShortDateString() + " по " + dateend.ToShortDateString();

            // Points the k repository at the o repository's context so each query can combine both
            // entity sets; sets from two different contexts cannot be composed into one query.
            _kliRepos.Context = _orgRepos.Context;

            // Data rows start at 7, and the rows above them are left as they are apart from C2 and
            // F4.
            var startRow = 7;
            // Captured once, before the loop, for the Contains filters in the recomputed totals
            // row.
            var listUidUvd = uvds.Select(s => s.UidUvd).ToList();
            foreach (var uvd in uvds)
            {
                // The first uvd writes straight into row 7. Each later uvd calls InsertRow at its
                // own row before writing, so the rows stay contiguous for the SUM formulas below.
                if (startRow > 7)
                    InsertRow(startRow);

                workSheet.Range[startRow, 1].Text = uvd.name_ao;

                // Counts joined k–o pairs rather than distinct UidKli. A k row is counted once for
                // each matching o row that shares its UidUl under this uvd.
                var col_b = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12)
                             select k.UidKli).Count();
                workSheet.Range["B" + startRow].Value = col_b.ToString();

                // Same filter as B plus pr_oruzh true, so C can never exceed B.
                var col_c = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                             select k.UidKli).Count();
                workSheet.Range["C" + startRow].Value = col_c.ToString();


                // Counts distinct combinations of f, i, o and birthday instead of rows. Two k
                // records with equal values in all four count once, so D ≤ B.
                var col_d = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12)
                             select new 
                             {
                                 k.f,
                                 k.i,
                                 k.o,
                                 k.birthday
                             }).Distinct().Count();
                workSheet.Range["D" + startRow].Value = col_d.ToString();

                // The distinct-combination count of C, with pr_oruzh true; E ≤ D.
                var col_e = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                             select new
                             {
                                 k.f,
                                 k.i,
                                 k.o,
                                 k.birthday
                             }).Distinct().Count();
                workSheet.Range["E" + startRow].Value = col_e.ToString();


                // Progress text is prefixed with the uvd's name_ao, so each uvd logs 70, 80 and
                // 100 in turn.
                logAction(uvd.name_ao + " - 70%");

                // Writes the F column header text into F4; this runs again for every uvd.
                workSheet.Range["F4"].Text = "Нет медсправки";
                // Active k (status 1 or 12) with pr_med false.
                var col6 = (from k in _kliRepos.Entities
                    from o in _orgRepos.Entities 
                    where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                          && (k.pr_status == 1 || k.pr_status == 12) && k.pr_med == false
                    select k.UidKli).Count();
                workSheet.Range["F" + startRow].Value = col6.ToString();
                // R1C1 offsets relative to G: RC[-1] is F and RC[-3] is D. G is therefore F as a
                // percentage of the distinct count in D; for example, F=5 and D=20 give 25.
                workSheet.Range["G" + startRow].FormulaR1C1 = "=RC[-1]/RC[-3]*100";

                // Same as F, further limited to pr_oruzh true, so H ≤ C.
                var colG6 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                             && k.pr_med == false
                             select k.UidKli).Count();
                workSheet.Range["H" + startRow].Value = colG6.ToString();
                workSheet.Range["I" + startRow].FormulaR1C1 = "=RC[-1]/RC[-4]*100";

                // Distinct f/i/o/birthday combinations whose datepp is strictly before datebegin.
                // A datepp equal to datebegin is excluded.
                var col71 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.datepp < datebegin
                             select new
                             {
                                 k.f,
                                 k.i,
                                 k.o,
                                 k.birthday
                             }).Distinct().Count();
                workSheet.Range["J" + startRow].Value = col71.ToString();  


                // The K variant of J, limited to pr_oruzh true.
                var col72 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                             && k.datepp < datebegin
                             select new
                             {
                                 k.f,
                                 k.i,
                                 k.o,
                                 k.birthday
                             }).Distinct().Count();
                workSheet.Range["K" + startRow].Value = col72.ToString();

                logAction(uvd.name_ao + " - 80%");

                // Unlike most columns, this counts pr_status 2 only, with no 1-or-12 filter, so
                // these k records are not part of B.
                var col8 = (from k in _kliRepos.Entities
                            from o in _orgRepos.Entities 
                            where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                            && k.pr_status == 2
                            select k.UidKli).Count();
                workSheet.Range["L" + startRow].Value = col8.ToString();

                // Active k with pr_svid false.
                var col9 = (from k in _kliRepos.Entities
                            from o in _orgRepos.Entities 
                            where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                            && (k.pr_status == 1 || k.pr_status == 12) && k.pr_svid == false
                            select k.UidKli).Count();
                workSheet.Range["M" + startRow].Value = col9.ToString();


                // Active k with pr_udlo false.
                var col10 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_udlo == false
                             select k.UidKli).Count();
                workSheet.Range["N" + startRow].Value = col10.ToString();


                // Active k with pr_lko false whose dolg is one of 3, 7, 8 or 9; any other dolg
                // value is not counted.
                var col11 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_lko == false
                                && (k.dolg == 3
                                 || k.dolg == 7
                                 || k.dolg == 8
                                 || k.dolg == 9)
                             select k.UidKli).Count();
                workSheet.Range["O" + startRow].Value = col11.ToString();


                // Counts pr_status 11 only, another status outside the 1-or-12 set used by B.
                var col12 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && k.pr_status == 11
                             select k.UidKli).Count();
                workSheet.Range["P" + startRow].Value = col12.ToString();

                // Counts pr_status 12 only. These records are also included in B, which accepts 1
                // or 12.
                var col13 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107
                             && k.pr_status == 12
                             select k.UidKli).Count();
                workSheet.Range["Q" + startRow].Value = col13.ToString();

                logAction(uvd.name_ao + " - 100%");
                // Moves to the next uvd row. After the loop, startRow is the first row below the
                // data, for example 10 after three uvds at rows 7–9.
                startRow++;
            }

            // A single uvd gets no totals, since its own row already is the total.
            if (uvds.Count > 1)
            {
                var countuvds = uvds.Count.ToString();
                workSheet.Range["A" + startRow].Value = "ИТОГО";
                // With three uvds and startRow 10, R[-3]C:R[-1]C covers rows 7 to 9 of the same
                // column. The offset relies on the data rows being contiguous directly above.
                workSheet.Range["B" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["C" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["D" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["E" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["F" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["G" + startRow].FormulaR1C1 = "=RC[-1]/RC[-3]*100";
                workSheet.Range["H" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["I" + startRow].FormulaR1C1 = "=RC[-1]/RC[-4]*100";
                workSheet.Range["J" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["K" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["L" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["M" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["N" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["O" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["P" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";
                workSheet.Range["Q" + startRow].FormulaR1C1 = "=SUM(R[-" + countuvds + "]C:R[-1]C)";

                // The next row repeats every column with one query across all the uvds instead of
                // summing per-uvd rows.
                startRow++;
                // For the distinct columns D, E, J and K, this row can be lower than the SUM row.
                // An f/i/o/birthday combination that appears under several uvds counts once here
                // but once per uvd above.
                workSheet.Range["A" + startRow].Value = "ИТОГО (3)";
                // The per-uvd filter o.UidUvd == uvd.UidUvd becomes membership in listUidUvd; the
                // other conditions match column B.
                var col_b3 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12)
                             select k.UidKli).Count();
                workSheet.Range["B" + startRow].Value = col_b3.ToString();

                var col_c3 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                             select k.UidKli).Count();
                workSheet.Range["C" + startRow].Value = col_c3.ToString();


                // Distinct across all the uvds together, which is where it can differ from the SUM
                // row's D.
                var col_d3 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12)
                             select new
                             {
                                 k.f,
                                 k.i,
                                 k.o,
                                 k.birthday
                             }).Distinct().Count();
                workSheet.Range["D" + startRow].Value = col_d3.ToString();

                // Distinct combinations with pr_oruzh true across all the uvds, matching E.
                var col_e3 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                              where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd)
                                                       && o.pr_status == 1 && o.tiporg == 107
                                                       && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                              select new
                              {
                                  k.f,
                                  k.i,
                                  k.o,
                                  k.birthday
                              }).Distinct().Count();
                workSheet.Range["E" + startRow].Value = col_e3.ToString();


                // Row count of active k with pr_med false across all the uvds, matching column F.
                var col63 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_med == false
                             select k.UidKli).Count();
                workSheet.Range["F" + startRow].Value = col63.ToString();
                // Uses the same relative formula as the data rows, now pointing at this row's own
                // F and D.
                workSheet.Range["G" + startRow].FormulaR1C1 = "=RC[-1]/RC[-3]*100";

                // Matches H: pr_oruzh true and pr_med false over the whole set.
                var colG63 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                              where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                              && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true && k.pr_med == false
                             select k.UidKli).Count();
                workSheet.Range["H" + startRow].Value = colG63.ToString();
                workSheet.Range["I" + startRow].FormulaR1C1 = "=RC[-1]/RC[-4]*100";


                // Uses the same strict datepp < datebegin cutoff as J, so a null dtbegin again
                // yields 0.
                var col731 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                              where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                              && (k.pr_status == 1 || k.pr_status == 12) && k.datepp < datebegin
                              select new
                              {
                                  k.f,
                                  k.i,
                                  k.o,
                                  k.birthday
                              }).Distinct().Count();
                workSheet.Range["J" + startRow].Value = col731.ToString();

                // The pr_oruzh variant of the J total, matching K.
                var col732 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                              where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                              && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true && k.datepp < datebegin
                              select new
                              {
                                  k.f,
                                  k.i,
                                  k.o,
                                  k.birthday
                              }).Distinct().Count();
                workSheet.Range["K" + startRow].Value = col732.ToString();


                // Counts status 2 only, as in column L, across the whole set.
                var col83 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd)
                             && o.pr_status == 1 && o.tiporg == 107
                             && k.pr_status == 2
                             select k.UidKli).Count();
                workSheet.Range["L" + startRow].Value = col83.ToString();

                // Matches M: active k with pr_svid false.
                var col93 = (from k in _kliRepos.Entities
                             from o in _orgRepos.Entities 
                             where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                             && (k.pr_status == 1 || k.pr_status == 12) && k.pr_svid == false
                             select k.UidKli).Count();
                workSheet.Range["M" + startRow].Value = col93.ToString();


                var col103 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                              where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                              && (k.pr_status == 1 || k.pr_status == 12) && k.pr_udlo == false
                              select k.UidKli).Count();
                workSheet.Range["N" + startRow].Value = col103.ToString();


                // Keeps the same dolg set of 3, 7, 8 and 9 as column O.
                var col113 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                              where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                              && (k.pr_status == 1 || k.pr_status == 12) && k.pr_lko == false
                              && (k.dolg == 3
                                  || k.dolg == 7
                                  || k.dolg == 8
                                  || k.dolg == 9)
                              select k.UidKli).Count();
                workSheet.Range["O" + startRow].Value = col113.ToString();


                // Counts status 11 only, as in P.
                var col123 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                              where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                              && k.pr_status == 11
                              select k.UidKli).Count();
                workSheet.Range["P" + startRow].Value = col123.ToString();

                // Counts status 12 only, as in Q. The method writes no further rows below this
                // one.
                var col133 = (from k in _kliRepos.Entities
                              from o in _orgRepos.Entities 
                              where k.UidUl == o.UidUl && listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && o.tiporg == 107
                              && k.pr_status == 12
                              select k.UidKli).Count();
                workSheet.Range["Q" + startRow].Value = col133.ToString();
            }
        }

    }
}
