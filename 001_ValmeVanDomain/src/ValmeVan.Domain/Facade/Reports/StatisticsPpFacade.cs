/*
 * Fills a prepared Excel sheet with counts per unit for a date range, one row per unit starting at
 * row 7, using Syncfusion XlsIO. For each unit, people are counted with a join over the two
 * repositories, and further counts come from the KolSdano* and KolSrok* helpers. Every count is
 * then summed across units into local totals. When there is more than one unit, two extra rows
 * follow: one holds the summed totals, and one recounts all units together in single calls. The
 * workbook field must already hold the named sheet, and the method reassigns the shared workSheet
 * field.
 */
using System;
using Syncfusion.XlsIO;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpFacade
    {
        /// <summary>
        /// Progress is reported through logAction as "0%" and then as each unit's name with " -
        /// 50%" and " - 100%". tiporg is only passed on to the region-row helpers.
        /// </summary>
        public void PrintStatisticsPpProcChop(List<mgo_uvd> uvds, Action<string> logAction, DateTime? dtbegin,
            DateTime? dtend, short?[] tiporg)
        {
            logAction.Invoke("0%");
            // A null bound becomes DateTime.MinValue through GetValueOrDefault.
            var datebegin = dtbegin.GetValueOrDefault();
            var dateend = dtend.GetValueOrDefault();
            // 1 January of year 1 equals DateTime.MinValue, so calls made with dateLast count from
            // the earliest possible date up to dateend rather than within the chosen period.
            var dateLast = new DateTime(1, 1, 1);

            workSheet = workbook.Worksheets["ПП процент ЧОО"];
            workSheet.Activate();
            workSheet.Range["C1"].Value = "За период с " + datebegin.ToShortDateString() + " по " +
                dateend.ToShortDateString();
            // Both repositories then share one context, so the joins below combine entity sets
            // from a single context.
            _kliRepos.Context = _orgRepos.Context;
            int kol = 0, kol2 = 0, pp0 = 0, pp1 = 0, pp2 = 0, srok = 0, srok1 = 0, srok2 = 0, srok6 = 0, srok3 = 0, ptorg = 0;
            // The names of these sums do not follow their columns: kol2o→R, pp0o→S, pp1o→T,
            // pp2o→U.
            int kolo = 0, kol2o = 0, pp0o = 0, pp1o = 0, pp2o = 0, sroko = 0, srok1o = 0, srok2o = 0,
                srok6o = 0, srok3o = 0, ptorgo = 0;
            // The remaining sums map as srok→Z, srok1→AA, srok2→AB, srok6→AC, srok3→AD and
            // ptorg→AE.
            int pp1s = 0, pp2s = 0, pp6s = 0;
            // Row 7 is the first data row of the template, and row is also where the totals rows
            // go once the loop ends.
            int row = 7;
            // Holds the identifiers of all units for the region row, wrapped as Guid? to match
            // o.UidUvd in Contains.
            var listUidUvd = uvds.Select(s => new Guid?(s.UidUvd)).ToList();
            foreach (var uvd in uvds)
            {
                // A one-element list lets the list-based helpers count this unit alone.
                var listUidUvd2 = new List<Guid?>() { uvd.UidUvd };
                // The first unit writes into template row 7 directly, and InsertRow is called for
                // each later unit before its cells are filled.
                if (row > 7)
                    InsertRow(row);
                
                workSheet.Range["A" + row].Text = uvd.name_ao;
                // Keeps rows whose organisation belongs to this unit, has pr_status 1 and tiporg
                // 107, and whose person has pr_status 1 or 12.
                var ul = from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where
                             (o.UidUvd == uvd.UidUvd)
                             && o.pr_status == 1
                             && (o.tiporg == 107 && (k.pr_status == 1 || k.pr_status == 12))
                         select new{k,o};

                // People are counted as distinct (f, i, o, birthday) tuples, so one person joined
                // to two matching organisations counts once.
                var kolkli = ul.Select(x => new { f = x.k.f, i = x.k.i, o = x.k.o, x.k.birthday }).Distinct().Count();
                
                workSheet.Range["B" + row].Value = kolkli.ToString();
                kol += kolkli;

                int kolsdano = KolSdanoPeriodChop(uvd, datebegin, dateend);
                workSheet.Range["G" + row].Number = kolsdano;
                kolo += kolsdano;
                
                int kolsdanoPp1 = KolSdanoPeriodChopVidPp(listUidUvd2, datebegin, dateend, 1);
                workSheet.Range["H" + row].Value = kolsdanoPp1.ToString();
                pp1s += kolsdanoPp1;

                int kolsdanoPp2 = KolSdanoPeriodChopVidPp(listUidUvd2, datebegin, dateend, 2);
                workSheet.Range["I" + row].Value = kolsdanoPp2.ToString();
                pp2s += kolsdanoPp2;

                int kolsdanoPp6 = KolSdanoPeriodChopVidPp(listUidUvd2, datebegin, dateend, 6);
                workSheet.Range["J" + row].Value = kolsdanoPp6.ToString();
                pp6s += kolsdanoPp6;

                // K is the KolSrok count for the period, and L, M and N split it by kinds 1, 2 and
                // 6.
                int kolSrok = KolSrokPeriodChop(uvd, datebegin, dateend);
                workSheet.Range["K" + row].Value = kolSrok.ToString();
                sroko += kolSrok;

                int kolSrokPp1 = KolSrokPeriodChopVidPp(listUidUvd2, datebegin, dateend, 1);
                workSheet.Range["L" + row].Value = kolSrokPp1.ToString();
                srok1o += kolSrokPp1;

                int kolSrokPp2 = KolSrokPeriodChopVidPp(listUidUvd2, datebegin, dateend, 2);
                workSheet.Range["M" + row].Value = kolSrokPp2.ToString();
                srok2o += kolSrokPp2;

                int kolSrokPp6 = KolSrokPeriodChopVidPp(listUidUvd2, datebegin, dateend, 6);
                workSheet.Range["N" + row].Value = kolSrokPp6.ToString();
                srok6o += kolSrokPp6;
                
                // P is a separate KolSrokPeriodChopOr count, and O below is K minus P: for
                // example, K = 5 and P = 2 give O = 3.
                int kolSrokPtorg = KolSrokPeriodChopOr(listUidUvd2, datebegin, dateend);
                workSheet.Range["P" + row].Value = kolSrokPtorg.ToString();
                ptorgo += kolSrokPtorg;

                int kolSrokPpzpi = kolSrok - kolSrokPtorg;
                workSheet.Range["O" + row].Value = kolSrokPpzpi.ToString();
                srok3o += kolSrokPpzpi;

                // Columns C to F add the period counts together: C = G + K, D = H + L, E = I + M
                // and F = J + N.
                workSheet.Range["C" + row].Number = kolsdano + kolSrok;
                kol2 += kolsdano + kolSrok;

                workSheet.Range["D" + row].Number = kolsdanoPp1 + kolSrokPp1;
                pp0 += kolsdanoPp1 + kolSrokPp1;

                workSheet.Range["E" + row].Number = kolsdanoPp2 + kolSrokPp2;
                pp1 += kolsdanoPp2 + kolSrokPp2;

                workSheet.Range["F" + row].Number = kolsdanoPp6 + kolSrokPp6;
                pp2 += kolsdanoPp6 + kolSrokPp6;

                // R1C1 offsets from Q (column 17) point to G (column 7) and C (column 3), so Q = G
                // / C * 100. For example, G = 3 and C = 8 give 37.5.
                workSheet.Range["Q" + row].FormulaR1C1 = "=RC[-10]/RC[-14]*100";

                logAction.Invoke(uvd.name_ao + " - 50%");

                // V to Y copy G to J, so the cumulative block below repeats the in-period counts
                // next to its own figures.
                workSheet.Range["V" + row].Number = kolsdano;
                workSheet.Range["W" + row].Number = kolsdanoPp1;
                workSheet.Range["X" + row].Number = kolsdanoPp2;
                workSheet.Range["Y" + row].Number = kolsdanoPp6;

                // Z to AE mirror K to P, but start at dateLast, so they cover everything up to
                // dateend.
                int kolSrokTotal = KolSrokPeriodChop(uvd, dateLast, dateend);
                workSheet.Range["Z" + row].Value = kolSrokTotal.ToString();
                srok += kolSrokTotal;
                int kolSrokTotalPp1 = KolSrokPeriodChopVidPp(listUidUvd2, dateLast, dateend, 1);
                workSheet.Range["AA" + row].Value = kolSrokTotalPp1.ToString();
                srok1 += kolSrokTotalPp1;
                int kolSrokTotalPp2 = KolSrokPeriodChopVidPp(listUidUvd2, dateLast, dateend, 2);
                workSheet.Range["AB" + row].Value = kolSrokTotalPp2.ToString();
                srok2 += kolSrokTotalPp2;
                int kolSrokTotalPp6 = KolSrokPeriodChopVidPp(listUidUvd2, dateLast, dateend, 6);
                workSheet.Range["AC" + row].Value = kolSrokTotalPp6.ToString();
                srok6 += kolSrokTotalPp6;

                int kolSrokTotalPtorg = KolSrokPeriodChopOr(listUidUvd2, dateLast, dateend);
                workSheet.Range["AE" + row].Value = kolSrokTotalPtorg.ToString();
                ptorg += kolSrokTotalPtorg;
                // AD = Z − AE, the same split as O = K − P for the period block.
                int kolSrokTotalPpzpi = kolSrokTotal - kolSrokTotalPtorg;
                workSheet.Range["AD" + row].Value = kolSrokTotalPpzpi.ToString();
                srok3 += kolSrokTotalPpzpi;

                // R to U combine the in-period counts with the cumulative ones: R = G + Z, S = H +
                // AA, T = I + AB and U = J + AC.
                workSheet.Range["R" + row].Number = kolsdano + kolSrokTotal;
                kol2o += kolsdano + kolSrokTotal;

                workSheet.Range["S" + row].Number = kolsdanoPp1 + kolSrokTotalPp1;
                pp0o += kolsdanoPp1 + kolSrokTotalPp1;

                workSheet.Range["T" + row].Number = kolsdanoPp2 + kolSrokTotalPp2;
                pp1o += kolsdanoPp2 + kolSrokTotalPp2;

                workSheet.Range["U" + row].Number = kolsdanoPp6 + kolSrokTotalPp6;
                pp2o += kolsdanoPp6 + kolSrokTotalPp6;

                // From AF (column 32) the offsets reach V (column 22) and R (column 18), so AF = V
                // / R * 100.
                workSheet.Range["AF" + row].FormulaR1C1 = "=RC[-10]/RC[-14]*100";

                logAction.Invoke(uvd.name_ao + " - 100%");

                row++;
            }
            // Totals rows are written only when there are at least two units. With one unit, the
            // sheet ends at that unit's row.
            if (uvds.Count > 1)
            {
                // This row writes the sums gathered in the loop into the same columns as the unit
                // rows. Q and AF get the same ratio formulas as the unit rows.
                workSheet.Range["A" + row].Text = "Итого округа";
                workSheet.Range["B" + row].Number = kol;
                workSheet.Range["C" + row].Number = kol2;
                workSheet.Range["D" + row].Number = pp0;
                workSheet.Range["E" + row].Number = pp1;
                workSheet.Range["F" + row].Number = pp2;
                workSheet.Range["G" + row].Number = kolo;
                workSheet.Range["H" + row].Number = pp1s;
                workSheet.Range["I" + row].Number = pp2s;
                workSheet.Range["J" + row].Number = pp6s;
                workSheet.Range["K" + row].Number = sroko;
                workSheet.Range["L" + row].Number = srok1o;
                workSheet.Range["M" + row].Number = srok2o;
                workSheet.Range["N" + row].Number = srok6o;
                workSheet.Range["O" + row].Number = srok3o;
                workSheet.Range["P" + row].Number = ptorgo;

                workSheet.Range["Q" + row].FormulaR1C1 = "=RC[-10]/RC[-14]*100";

                workSheet.Range["R" + row].Number = kol2o;
                workSheet.Range["S" + row].Number = pp0o;
                workSheet.Range["T" + row].Number = pp1o;
                workSheet.Range["U" + row].Number = pp2o;

                workSheet.Range["V" + row].Number = kolo;
                workSheet.Range["W" + row].Number = pp1s;
                workSheet.Range["X" + row].Number = pp2s;
                workSheet.Range["Y" + row].Number = pp6s;

                workSheet.Range["Z" + row].Number = srok;
                workSheet.Range["AA" + row].Number = srok1;
                workSheet.Range["AB" + row].Number = srok2;
                workSheet.Range["AC" + row].Number = srok6;

                workSheet.Range["AD" + row].Number = srok3;
                workSheet.Range["AE" + row].Number = ptorg;

                workSheet.Range["AF" + row].FormulaR1C1 = "=RC[-10]/RC[-14]*100";
                // The region row goes directly below the district row and recounts over all units
                // together instead of summing the per-unit figures.
                row++;
                workSheet.Range["A" + row].Text = "Итого регион";

                // Same filter as the per-unit query, widened to every unit in listUidUvd, so a
                // person linked to several units counts once here.
                var ulo = from k in _kliRepos.Entities
                    join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                    where
                        (listUidUvd.Contains(o.UidUvd) &&
                         o.pr_status == 1)
                        && (o.tiporg == 107 && (k.pr_status == 1 || k.pr_status == 12))
                    select new {k, o};

                var kolkli2 = ulo.Select(x => new { f = x.k.f, i = x.k.i, o = x.k.o, x.k.birthday }).Distinct().Count();
                workSheet.Range["B" + row].Value = kolkli2.ToString();

                // G and K of this row come from KolSdanoPeriod and KolSrokPeriod with the tiporg
                // filter, not from the Chop variants used in the unit rows.
                int kolsdanoT = KolSdanoPeriod(listUidUvd, datebegin, dateend, tiporg);
                workSheet.Range["G" + row].Value = kolsdanoT.ToString();

                int kolsdanoPp1T = KolSdanoPeriodChopVidPp(listUidUvd, datebegin, dateend, 1);
                workSheet.Range["H" + row].Value = kolsdanoPp1T.ToString();

                int kolsdanoPp2T = KolSdanoPeriodChopVidPp(listUidUvd, datebegin, dateend, 2);
                workSheet.Range["I" + row].Value = kolsdanoPp2T.ToString();

                int kolsdanoPp6T = KolSdanoPeriodChopVidPp(listUidUvd, datebegin, dateend, 6);
                workSheet.Range["J" + row].Value = kolsdanoPp6T.ToString();

                int kolSrokT = KolSrokPeriod(listUidUvd, datebegin, dateend, tiporg);
                workSheet.Range["K" + row].Value = kolSrokT.ToString();

                // Although their names say Total, these three calls use the period bounds, so L to
                // N hold in-period counts.
                int kolSrokTotalPp1T = KolSrokPeriodChopVidPp(listUidUvd, datebegin, dateend, 1);
                workSheet.Range["L" + row].Value = kolSrokTotalPp1T.ToString();

                int kolSrokTotalPp2T = KolSrokPeriodChopVidPp(listUidUvd, datebegin, dateend, 2);
                workSheet.Range["M" + row].Value = kolSrokTotalPp2T.ToString();

                int kolSrokTotalPp6T = KolSrokPeriodChopVidPp(listUidUvd, datebegin, dateend, 6);
                workSheet.Range["N" + row].Value = kolSrokTotalPp6T.ToString();

                int kolSrokPtorgT = KolSrokPeriodChopOr(listUidUvd, datebegin, dateend);
                workSheet.Range["P" + row].Value = kolSrokPtorgT.ToString();

                // O = K − P, the same split as in the unit rows.
                int kolSrokPpzpiT = kolSrokT - kolSrokPtorgT;
                workSheet.Range["O" + row].Value = kolSrokPpzpiT.ToString();

                workSheet.Range["C" + row].Value = (kolsdanoT + kolSrokT).ToString();
                workSheet.Range["D" + row].Number = kolsdanoPp1T + kolSrokTotalPp1T;
                workSheet.Range["E" + row].Number = kolsdanoPp2T + kolSrokTotalPp2T;
                workSheet.Range["F" + row].Number = kolsdanoPp6T + kolSrokTotalPp6T;

                workSheet.Range["Q" + row].FormulaR1C1 = "=RC[-10]/RC[-14]*100";

                // Counts the distinct matching people whose datepp falls before the period start.
                // This count takes the place of the dateLast-based KolSrok count in column Z.
                var uloPrev = from k in _kliRepos.Entities
                    join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                    where
                        (listUidUvd.Contains(o.UidUvd) &&
                         o.pr_status == 1)
                        && (o.tiporg == 107 && (k.pr_status == 1 || k.pr_status == 12))
                        && k.datepp < datebegin
                    select new {k, o};

                var kolkliPrev = uloPrev.Select(x => new { f = x.k.f, i = x.k.i, o = x.k.o, x.k.birthday }).Distinct().Count();

                workSheet.Range["V" + row].Value = kolsdanoT.ToString();
                workSheet.Range["W" + row].Value = kolsdanoPp1T.ToString();
                workSheet.Range["X" + row].Value = kolsdanoPp2T.ToString();
                workSheet.Range["Y" + row].Value = kolsdanoPp6T.ToString();

                // Z = K + kolkliPrev, while AA to AC still come from dateLast-based
                // KolSrokPeriodChopVidPp calls.
                workSheet.Range["Z" + row].Value = (kolSrokT + kolkliPrev).ToString();
                int kolSrokTotalPp1T2 = KolSrokPeriodChopVidPp(listUidUvd, dateLast, dateend, 1);
                workSheet.Range["AA" + row].Value = kolSrokTotalPp1T2.ToString();
                int kolSrokTotalPp2T2 = KolSrokPeriodChopVidPp(listUidUvd, dateLast, dateend, 2);
                workSheet.Range["AB" + row].Value = kolSrokTotalPp2T2.ToString();
                int kolSrokTotalPp6T2 = KolSrokPeriodChopVidPp(listUidUvd, dateLast, dateend, 6);
                workSheet.Range["AC" + row].Value = kolSrokTotalPp6T2.ToString();

                int kolSrokTotalPtorgT = KolSrokPeriodChopOr(listUidUvd, dateLast, dateend);
                workSheet.Range["AE" + row].Value = kolSrokTotalPtorgT.ToString();
                // AD = Z − AE, written out from its parts because Z is not held in a variable.
                int kolSrokTotalPpzpiT = kolSrokT + kolkliPrev - kolSrokTotalPtorgT;
                workSheet.Range["AD" + row].Value = kolSrokTotalPpzpiT.ToString();

                // R = G + Z, matching the R = G + Z rule of the unit rows with Z taken from the
                // line above.
                workSheet.Range["R" + row].Value = (kolsdanoT + kolSrokT + kolkliPrev).ToString();
                workSheet.Range["S" + row].Number = kolsdanoPp1T + kolSrokTotalPp1T2;
                workSheet.Range["T" + row].Number = kolsdanoPp2T + kolSrokTotalPp2T2;
                workSheet.Range["U" + row].Number = kolsdanoPp6T + kolSrokTotalPp6T2;

                workSheet.Range["AF" + row].FormulaR1C1 = "=RC[-10]/RC[-14]*100";
            }
        }
    }
}
