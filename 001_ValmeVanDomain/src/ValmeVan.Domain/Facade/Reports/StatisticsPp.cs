/*
 * Builds an Excel report that counts, for each unit in uvds, the records in _kliRepos joined to
 * organisations in _orgRepos. It writes one row per unit and, when there are several units, two
 * totals rows. The method fills the named sheet of the workbook field: a period header in C2, then
 * from row 7 the unit name in column A and eleven counts in columns B to L. Each count comes from
 * its own query over the same join, filtered on the unit, o.pr_status == 1 and the tiporg list.
 * After the unit rows, a formula row sums the columns, and a second row reruns the queries over
 * all units at once so that de-duplicated columns are counted across units.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using Syncfusion.XlsIO;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ValmeVan.Domain.Facade.Reports
{
    /// <summary>
    /// Статистика численности поступающих граждан
    /// </summary>
    public partial class StatisticsPpFacade
    {
        /// <summary>
        /// Печать статистики 
        /// </summary>
        public void PrintStatisticsPpCountEmpl(List<mgo_uvd> uvds, Action<string> logAction, DateTime? dtbegin, DateTime? dtend, short?[] tiporg, string workSheetName)
        {
            // logAction is invoked without a null check, so callers must always pass a delegate;
            // "0%" is the only message sent when uvds is empty.
            logAction.Invoke("0%");
            DateTime datebegin = dtbegin ?? DateTime.MinValue;
            // A missing end date becomes default(DateTime), the same value as DateTime.MinValue,
            // and the header prints that date; dateend appears only in the header text.
            DateTime dateend = dtend.GetValueOrDefault();

            // The sheet is looked up by name in the workbook field and activated; workSheet is an
            // instance field, so it keeps pointing at this sheet after the method returns.
            workSheet = workbook.Worksheets[workSheetName];
            workSheet.Activate();

            // Header in C2 reads "За период с <start> по <end>", with both dates in the current
            // culture's short date pattern.
            workSheet.Range["C" + 2].Value = "За период с " + datebegin.ToShortDateString() + " по " + dateend.ToShortDateString();

            // Gives the client repository the organisation repository's context, so both Entities
            // sources in every join below come from the same context; this assignment must stay
            // ahead of the first query.
            _kliRepos.Context = this._orgRepos.Context;

            // Unit rows start at row 7; strNum is the row being written and ends one past the last
            // unit row, which is where the totals go.
            int strNum = 7;
            // UidUvd keys of all units, used by the combined "ИТОГО (3)" queries to keep
            // organisations that belong to any listed unit.
            var listUidUvd = uvds.Select(s => s.UidUvd).ToList();
            foreach (mgo_uvd uvd in uvds)
            {
                // The first unit writes into row 7 as it stands; every later unit first calls
                // InsertRow at the row about to be written.
                if (strNum > 7)
                {
                    InsertRow(strNum);
                }
                workSheet.Range[strNum, 1].Text = uvd.name_ao;


                /*
                 * Поставлено на учет
                 * 1 - Всего
                 */
                var count_all =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg) &&
                             (k.pr_status == 1 || k.pr_status == 12)
                         select k.UidKli).Count();
                // Column B counts joined client records, not people: a record is kept when its
                // organisation belongs to this unit, has pr_status 1 and a tiporg in the given
                // list, and the record's own pr_status is 1 or 12. An empty tiporg array matches
                // no organisation, so every column then shows 0.
                workSheet.Range["B" + strNum].Value = count_all.ToString();

                /*
                 * 2 - До них оружия, всего
                 */
                var count_weapon =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg)
                         && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                         select k.UidKli).Count();
                // Column C applies the same filter as B plus k.pr_oruzh == true, so it never
                // exceeds B.
                workSheet.Range["C" + strNum].Value = count_weapon.ToString();

                /*
                 * 3 - Всего граждан без повторов
                 */
                var count_all_distinct =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg)
                         && (k.pr_status == 1 || k.pr_status == 12)
                         select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
                // Column D de-duplicates by surname, name, patronymic and birthday: a person with
                // records at two organisations of the unit counts 2 in B but 1 in D. Records that
                // differ in any of the four fields are counted separately.
                workSheet.Range["D" + strNum].Value = count_all_distinct.ToString();


                /*
                 * 4 - До них оружия, граждан без повторов
                 */
                var count_oruzh =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg) 
                         && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                         select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();

                // Column E is D restricted to pr_oruzh records, de-duplicated the same way.
                workSheet.Range["E" + strNum].Value = count_oruzh.ToString();

                // Progress message after the first four columns, prefixed with the unit name; the
                // percentages are fixed texts, not measured progress.
                logAction.Invoke(uvd.name_ao + " - 70%");

                /*
                 * 5 - До них пневматического оружия
                 */
                var count_pnevmo =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg)
                         && (k.pr_status == 1 || k.pr_status == 12) && k.vidpp == 21
                         select k.UidKli).Count();
                // Column F counts records with vidpp 21 among the same active records as B,
                // without de-duplication.
                workSheet.Range["F" + strNum].Value = count_pnevmo.ToString();

                /*
                 * 6 - До них пневматического оружия с признаком оружия
                 */
                var count_pnevmo_oruzh =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg)
                         && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true && k.vidpp == 21
                         select k.UidKli).Count();
                // Column G narrows F to records that also have pr_oruzh set.
                workSheet.Range["G" + strNum].Value = count_pnevmo_oruzh.ToString();

                /*
                 * 7 - Подано заявлений, абс
                 */

                var all_count_abs = (from k in _kliRepos.Entities
                                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                                     where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg) && (k.pr_status == 1 || k.pr_status == 12) && k.datepp < datebegin
                                     select new { k.f, k.i, k.o, k.birthday }
                                     ).Distinct().Count();

                // Column H counts distinct people, keyed by the same four fields as D, whose
                // datepp is strictly earlier than the period start; a record dated exactly on
                // datebegin is excluded.
                workSheet.Range["H" + strNum].Value = all_count_abs.ToString();


                /*
                 * 8 - Подано заявлений, оружия
                 */
                var all_count_oruzh_abs = (from k in _kliRepos.Entities
                                           join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                                           where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg) && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true && k.datepp < datebegin
                                           select new { k.f, k.i, k.o, k.birthday }
                                    ).Distinct().Count();

                workSheet.Range["I" + strNum].Value = all_count_oruzh_abs.ToString();


                logAction.Invoke(uvd.name_ao + " - 80%");
                /* 
                 * 9 - Всего удаленно заявлений,
                 */
                int count_2 =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg) &&
                             k.pr_status == 2
                         select k.UidKli).Count();
                // Columns J to L drop the "pr_status 1 or 12" filter and each select a single
                // status; J counts records with pr_status 2.
                workSheet.Range["J" + strNum].Value = count_2.ToString();

                /*
                 * 10 - Удалено заявлений оружия
                 */
                int count_21 =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg) &&
                             k.pr_status == 11
                         select k.UidKli).Count();
                // Column K counts records with pr_status 11.
                workSheet.Range["K" + strNum].Value = count_21.ToString();

                /*
                 * 11 – Действующих заявлений
                 */
                int count_3 =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && tiporg.Contains(o.tiporg) &&
                             k.pr_status == 12
                         select k.UidKli).Count();
                // Column L counts records with pr_status 12 only, so it is a part of column B,
                // which counts statuses 1 and 12 together.
                workSheet.Range["L" + strNum].Value = count_3.ToString();

                logAction.Invoke(uvd.name_ao + " - 100%");
                // Move on to the next row; after the loop this is the first row below the unit
                // rows.
                strNum++;
            }

            // Totals are written only for two or more units; with one unit no totals rows are
            // added, and with none nothing is written below the header.
            if (uvds.Count > 1)
            {
                // Number of unit rows directly above the totals row, used as the relative row
                // offset in the formulas.
                string count_str = uvds.Count.ToString();

                /*
                * Поставлено на учет
                * 1 - Всего
                */
                workSheet.Range["A" + strNum].Value = "ИТОГО";
                // R1C1 relative sum over the unit rows of the same column: with three units in
                // rows 7 to 9, strNum is 10 and "=SUM(R[-3]C:R[-1]C)" adds rows 7 to 9. The offset
                // assumes the unit rows sit directly above this row with nothing between them.
                workSheet.Range["B" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["C" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["D" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["E" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["F" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["G" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["H" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["I" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["J" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["K" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";
                workSheet.Range["L" + strNum].FormulaR1C1 = "=SUM(R[-" + count_str + "]C:R[-1]C)";

                // The second totals row goes directly under the formula row.
                strNum++;

                // "ИТОГО (3)" recomputes every column with one query over all listed units instead
                // of summing rows, so a person present in several units is counted once in D, E, H
                // and I, where this row can be lower than the SUM row above. If uvds holds the
                // same UidUvd twice, the SUM row counts that unit twice while this row counts it
                // once.
                var count_all =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg) &&
                             (k.pr_status == 1 || k.pr_status == 12)
                         select k.UidKli).Count();

                workSheet.Range["A" + strNum].Value = "ИТОГО (3)";
                workSheet.Range["B" + strNum].Value = count_all.ToString();


                /*
                * 2 - До них оружия, всего
                */
                var count_weapon =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg)
                         && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                         select k.UidKli).Count();
                // Same filter as column C of the unit rows, applied to all listed units.
                workSheet.Range["C" + strNum].Value = count_weapon.ToString();

                /*
                * 3 - Всего граждан без повторов
                */
                var count_all_distinct =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg)
                         && (k.pr_status == 1 || k.pr_status == 12)
                         select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
                // Distinct is taken across all units here, not per unit.
                workSheet.Range["D" + strNum].Value = count_all_distinct.ToString();


                /*
                 * 4 - До них оружия, граждан без повторов
                 */
                var count_oruzh =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg) 
                         && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                         select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();

                workSheet.Range["E" + strNum].Value = count_oruzh.ToString();

                /*
                * 5 - До них пневматического оружия
                */
                var count_pnevmo =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg)
                         && (k.pr_status == 1 || k.pr_status == 12) && k.vidpp == 21
                         select k.UidKli).Count();
                workSheet.Range["F" + strNum].Value = count_pnevmo.ToString();

                /*
                * 6 - До них пневматического оружия с признаком оружия
                */
                var count_pnevmo_oruzh =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg)
                         && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true && k.vidpp == 21
                         select k.UidKli).Count();
                workSheet.Range["G" + strNum].Value = count_pnevmo_oruzh.ToString();

                /*
                 * 7 - Подано заявлений, абс
                 */

                var all_count_abs = (from k in _kliRepos.Entities
                                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                                     where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg) && (k.pr_status == 1 || k.pr_status == 12) && k.datepp < datebegin
                                     select new { k.f, k.i, k.o, k.birthday }
                                         ).Distinct().Count();

                // Uses the same datebegin cut-off as column H in the unit rows.
                workSheet.Range["H" + strNum].Value = all_count_abs.ToString();


                /*
                 * 8 - Подано заявлений, оружия
                 */
                var all_count_oruzh_abs = (from k in _kliRepos.Entities
                                           join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                                           where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg) && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true && k.datepp < datebegin
                                           select new { k.f, k.i, k.o, k.birthday }
                                         ).Distinct().Count();

                workSheet.Range["I" + strNum].Value = all_count_oruzh_abs.ToString();






                /* 
                * 9 - Всего удаленно заявлений,
                */
                int count_2 =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg) &&
                             k.pr_status == 2
                         select k.UidKli).Count();
                // Status-only counts J to L, like the unit rows but over all listed units; these
                // and the other non-distinct columns equal the SUM row when the UidUvd values are
                // distinct and the data does not change between queries.
                workSheet.Range["J" + strNum].Value = count_2.ToString();

                /*
                 * 10 - Удалено заявлений оружия
                 */
                int count_21 =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg) &&
                             k.pr_status == 11
                         select k.UidKli).Count();
                workSheet.Range["K" + strNum].Value = count_21.ToString();

                /*
                 * 11 – Действующих заявлений
                 */
                int count_3 =
                        (from k in _kliRepos.Entities
                         join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                         where listUidUvd.Contains(o.UidUvd) && o.pr_status == 1 && tiporg.Contains(o.tiporg) &&
                             k.pr_status == 12
                         select k.UidKli).Count();
                // Last combined column; strNum is not advanced after this row.
                workSheet.Range["L" + strNum].Value = count_3.ToString();
            }
        }
    }
}
