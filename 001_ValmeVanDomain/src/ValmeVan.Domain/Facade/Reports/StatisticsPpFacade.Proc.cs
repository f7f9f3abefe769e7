/*
 * Builds a statistics sheet in a Syncfusion XlsIO workbook for a date range, writing one row per
 * district record from row 7 down and, when there is more than one, two total rows beneath them.
 * Each count query joins client records to organization records by UidUl and counts distinct
 * people by surname, name, patronymic and birthday, so one person linked to several organizations
 * counts once. The two query methods here feed only the second total row, which recounts people
 * across all the districts at once instead of adding up the per-district figures. The
 * repositories, workbook and current workSheet field are shared with the rest of the class.
 */
using System;
using System.Collections.Generic;
using Syncfusion.XlsIO;
using System.Linq;
using ValmeVan.Domain.Abstract;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade.Reports
{
    /// <summary>
    /// Отчет "Статистика ПД органами опеки"
    /// </summary>
    public partial class StatisticsPpFacade
    {
        // Сумма детей, добавленных за период
        public int KolSrokPeriod(List<Guid?> uidsUvd, DateTime dt1, DateTime dt2, Int16?[] tiporg)
        {
            // Status 1 or 12 is accepted for a client, but only status 1 for an organization, and
            // only organization types listed in tiporg.
            var kli = _kliRepos.Entities;
            var ul = _orgRepos.Entities;
            return
            (
                from k in kli
                join o in ul on k.UidUl equals o.UidUl
                where uidsUvd.Contains(o.UidUvd)
                && o.pr_status == 1
                && (k.pr_status == 1 || k.pr_status == 12)
                && tiporg.Contains(o.tiporg)
                && k.datepp.Value >= dt1 && k.datepp.Value <= dt2
                select new { k.f, k.i, k.o, k.birthday }
            )
            .Distinct()
            .Count();
        }


        // Сумма детей, поставленных на сроковый учет, за период
        public int KolSdanoPeriod(List<Guid?> uidsUvd, DateTime dt1, DateTime dt2, Int16?[] tiporg)
        {
            // Counts people whose date_rsla lies in the range, whose vidpp is 2, and whose datepp
            // falls in a later calendar year than dt1.
            var kli = _kliRepos.Entities;
            var ul = _orgRepos.Entities;
            return
            (
                from k in kli
                join o in ul on k.UidUl equals o.UidUl
                where uidsUvd.Contains(o.UidUvd)
                && o.pr_status == 1
                && (k.pr_status == 1 || k.pr_status == 12)
                && tiporg.Contains(o.tiporg)
                && k.date_rsla.Value >= dt1 && k.date_rsla.Value <= dt2 && k.datepp.Value.Year > dt1.Year
                && k.vidpp == 2
                select new { k.f, k.i, k.o, k.birthday }
            )
            .Distinct()
            .Count();
        }


        /// <summary>
        /// Progress is reported through logAction as text, and the sheet named workSheetName must
        /// already exist in workbook.
        /// </summary>
        public void PrintStatisticsPpProc(List<mgo_uvd> uvds, Action<string> logAction, DateTime? dtbegin, DateTime? dtend,
            Int16?[] tiporg, string workSheetName)
        {
            logAction("0%");

            // A null bound becomes DateTime.MinValue.
            DateTime datebegin = dtbegin.GetValueOrDefault();
            DateTime dateend = dtend.GetValueOrDefault();

            workSheet = workbook.Worksheets[workSheetName];
            workSheet.Activate();            
            
            workSheet.Range["C" + 2].Value = "За период с " + datebegin.ToShortDateString() + " по " + dateend.ToShortDateString();
            // Both repositories are given the same context because the queries join their entity
            // sets.
            _kliRepos.Context = _orgRepos.Context;

            Int16 iRow = 7;

            // Holds the ids of every district, for the distinct counts in the second total row.
            List<Guid?> listUidUvd = uvds.Select(s => (Guid?)s.UidUvd).ToList();

            foreach (mgo_uvd uvd in uvds)
            {
                // Row 7 is filled in place, and each later row first goes through InsertRow.
                if (iRow > 7) InsertRow(iRow);                
                workSheet.Range[iRow, 1].Text = uvd.name_ao;
                
                var ksdr = KolSdanoPeriodOuzRank(uvd, datebegin, dateend, tiporg, katOuzNoOr);
                workSheet.Range["D" + iRow].Value = ksdr.ToString();
                logAction(uvd.name_ao + " - 10%");

                var ksdo = KolSdanoPeriodOuzRank(uvd, datebegin, dateend, tiporg, katOuzOr);
                var ksdo2 = KolSdanoPeriodOuzOrRank(uvd, datebegin, dateend, tiporg, katOuzOr);
                // Column E holds two figures split by a slash, from two different helpers.
                workSheet.Range["E" + iRow].Value = ksdo + "/" + ksdo2;
                logAction(uvd.name_ao + " - 30%");

                var ksr = KolSrokPeriodOuzRank(uvd, datebegin, dateend, tiporg, katOuzNoOr);
                workSheet.Range["F" + iRow].Value = ksr.ToString();
                logAction(uvd.name_ao + " - 40%");

                var kso = KolSrokPeriodOuzRank(uvd, datebegin, dateend, tiporg, katOuzOr);
                var kso2 = KolSrokPeriodOuzOrRank(uvd, datebegin, dateend, tiporg, katOuzOr);
                workSheet.Range["G" + iRow].Value = kso + "/" + kso2;

                // Columns B and C combine the pairs above: B = D + F, and C joins the sums of the
                // left and right halves of E and G.
                workSheet.Range["B" + iRow].Value = (ksdr + ksr).ToString();
                workSheet.Range["C" + iRow].Value = (ksdo + kso).ToString() + "/" + (ksdo2 + kso2).ToString();                
                workSheet.Range["H" + iRow].Value = kso2.ToString();
            
                logAction(uvd.name_ao + " - 60%");
                
                // Columns I, J and K are written as numbers, so the ratio formulas can use them.
                workSheet.Range["I" + iRow].Number = ksdr + ksr + ksdo + kso;
                workSheet.Range["J" + iRow].Number = ksdr + ksdo;
                workSheet.Range["K" + iRow].Number = ksr + kso;
                // L = J / I * 100. For example, J = 3 and I = 12 give 25.
                workSheet.Range["L" + iRow].FormulaR1C1 = "=RC[-2]/RC[-3]*100";

                // Taken at dateend only, so it does not depend on datebegin.
                var kt = KolSrokWithNeyavkaNaBegin(uvd, dateend, tiporg);

                workSheet.Range["M" + iRow].Number = ksdr + ksdo + kt;
                workSheet.Range["N" + iRow].Number = ksdr + ksdo;
                workSheet.Range["O" + iRow].Number = kt;
                // P = N / M * 100, using the M, N and O values just written.
                workSheet.Range["P" + iRow].FormulaR1C1 = "=RC[-2]/RC[-3]*100";

                logAction(uvd.name_ao + " - 100%");

                iRow++;
            }

            // With a single district the total rows are left out.
            if (uvds.Count > 1)
            {
                // The number of data rows is the relative offset back to the first of them. With 3
                // districts in rows 7 to 9, the totals go in row 10, and R[-3]C:R[-1]C spans rows
                // 7 to 9.
                string iRow1 = (uvds.Count).ToString();
                workSheet.Range["G" + iRow].Value = "ИТОГО";
                workSheet.Range["H" + iRow].FormulaR1C1 = "=SUM(R[-" + iRow1 + "]C:R[-1]C)";
                workSheet.Range["I" + iRow].FormulaR1C1 = "=SUM(R[-" + iRow1 + "]C:R[-1]C)";
                workSheet.Range["J" + iRow].FormulaR1C1 = "=SUM(R[-" + iRow1 + "]C:R[-1]C)";
                workSheet.Range["K" + iRow].FormulaR1C1 = "=SUM(R[-" + iRow1 + "]C:R[-1]C)";
                workSheet.Range["L" + iRow].FormulaR1C1 = "=RC[-2]/RC[-3]*100";

                workSheet.Range["M" + iRow].FormulaR1C1 = "=SUM(R[-" + iRow1 + "]C:R[-1]C)";
                workSheet.Range["N" + iRow].FormulaR1C1 = "=SUM(R[-" + iRow1 + "]C:R[-1]C)";
                workSheet.Range["O" + iRow].FormulaR1C1 = "=SUM(R[-" + iRow1 + "]C:R[-1]C)";
                workSheet.Range["P" + iRow].FormulaR1C1 = "=RC[-2]/RC[-3]*100";

                iRow++;
                // This second total row is counted again over all districts together. A person who
                // appears under two districts is therefore counted once here, but twice in the
                // summed row above.
                workSheet.Range["G" + iRow].Value = "ИТОГО (2)";

                int kd = KolSdanoPeriod(listUidUvd, datebegin, dateend, tiporg);
                int ks = KolSrokPeriod(listUidUvd, datebegin, dateend, tiporg);

                workSheet.Range["I" + iRow].Value = (kd + ks).ToString();
                workSheet.Range["J" + iRow].Value = kd.ToString();
                workSheet.Range["K" + iRow].Value = ks.ToString();
                workSheet.Range["L" + iRow].FormulaR1C1 = "=RC[-2]/RC[-3]*100";

                var kli = _kliRepos.Entities;
                var ul = _orgRepos.Entities;
                // Counts distinct people whose datepp falls before datebegin, using the same
                // status and organization-type filters. Together with ks it fills column O.
                var ktd =
                (
                    from k in kli
                    join o in ul on k.UidUl equals o.UidUl
                    where listUidUvd.Contains(o.UidUvd)
                    && o.pr_status == 1
                    && tiporg.Contains(o.tiporg)
                    && (k.pr_status == 1 || k.pr_status == 12)
                    && k.datepp < datebegin
                    select new { k.f, k.i, k.o, k.birthday }
                )
                .Distinct()
                .Count();

                workSheet.Range["M" + iRow].Value = (kd + ks + ktd).ToString();
                workSheet.Range["N" + iRow].Value = kd.ToString();
                workSheet.Range["O" + iRow].Value = (ks + ktd).ToString();
                workSheet.Range["P" + iRow].FormulaR1C1 = "=RC[-2]/RC[-3]*100";
            }
        }

    }
}
