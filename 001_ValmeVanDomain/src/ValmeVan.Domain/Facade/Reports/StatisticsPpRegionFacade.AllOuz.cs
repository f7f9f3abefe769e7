/*
 * Counts distinct people, keyed by f, i, o and birthday, from the _kliRepos entities, and writes
 * some of those counts into an Excel sheet. Each count method narrows rows by an organization-type
 * list, the mgo_ul UVD ids, date windows and flag fields. PrintStatisticsPpRegionAllOuz turns a
 * list of mgo_uvd into Guid ids and calls the count methods in a fixed order. It puts each result
 * as text into fixed cells and reports progress through logAction. It works through the shared
 * workbook and workSheet fields, so the workbook must already hold the sheets named here.
 */
using System;
using Syncfusion.XlsIO;
using System.Drawing;
using Ninject;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq.Expressions;
using System.Linq;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpRegionFacade
    {
        #region Region kol

        /// <summary>
        /// The reg flag picks rows whose komissname contains "москв" (true) or does not (false);
        /// otherwise both branches filter the same way. With gun false the weapon condition drops
        /// out, and with gun true only rows with pr_oruzh true count. Both ends of the date_rsla
        /// range are inclusive.
        /// </summary>
        public int KolSdanoPeriodChopRegRankKe(List<Guid> uvds, DateTime dt1, DateTime dt2, int kodkat, bool reg, bool gun)
        {
            var kol = 0;
            if (reg)
            {
                // The datepp year must be strictly later than the dt1 year: with dt1 in 2020, a
                // datepp in 2021 counts but one in 2020 does not.
                kol = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) &&
                    uvds.Contains(k.mgo_ul.UidUvd) && k.date_rsla >= dt1 && k.date_rsla <= dt2 && k.datepp.Value.Year > dt1.Year && k.vidpp == 2 && k.kodkat == kodkat && k.TipDocPp == 55 && k.komissname.Contains("москв") && (gun == false || k.pr_oruzh == true))
                                    .Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
                return kol;
            }
            else
            {
                kol = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) &&
                    uvds.Contains(k.mgo_ul.UidUvd) && k.date_rsla >= dt1 && k.date_rsla <= dt2 && k.datepp.Value.Year > dt1.Year && k.vidpp == 2 && k.kodkat == kodkat && k.TipDocPp == 55 && !k.komissname.Contains("москв") && ( gun == false || k.pr_oruzh == true ))
                                    .Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
                return kol;
            }
        }

        /// <summary>
        /// The type argument picks the datepp window: 1 is dt1 to dt2 inclusive, 2 is strictly
        /// before dt1, 3 has no date filter, and 4 has no date filter but needs vidpp 22. dt2
        /// matters only for type 1. Every case needs pr_status 1 on both the row and its mgo_ul.
        /// </summary>
        public int KolChoo(List<Guid> uvds, DateTime dt1, DateTime dt2, byte type, bool gun, int kodkat)
        {
            int kol = 0;
            switch (type)
            {
                case 1: // this datepp
                    kol = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.mgo_ul.pr_status == 1 && k.pr_status == 1 && k.datepp >= dt1 && k.datepp <= dt2 && ( gun == false || k.pr_oruzh == true ) && k.kodkat == kodkat)
                               .Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
                    return kol;
                case 2: // some datepp
                    kol = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.mgo_ul.pr_status == 1 && k.pr_status == 1 && k.datepp < dt1 && ( gun == false || k.pr_oruzh == true ) && k.kodkat == kodkat)
                               .Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
                    return kol;
                case 3:
                    kol = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.mgo_ul.pr_status == 1 && k.pr_status == 1 && ( gun == false || k.pr_oruzh == true ) && k.kodkat == kodkat)
                               .Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
                    return kol;
                case 4:
                    kol = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.mgo_ul.pr_status == 1 && k.pr_status == 1 && ( gun == false || k.pr_oruzh == true ) && k.kodkat == kodkat && k.vidpp == 22)
                               .Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
                    return kol;
            }

            // Reached only for a type outside 1 to 4, so the result is still 0.
            return kol;
        }


        public void PrintStatisticsPpRegionAllOuz(List<mgo_uvd> uvds, Action<string> logAction, mgo_shablons shablon
            , DateTime? dtbegin, DateTime? dtend)
        {
            logAction("0%");
            // A null bound becomes default(DateTime), 01.01.0001, which then shows in the header
            // and drives the filters.
            var dt1 =  dtbegin.GetValueOrDefault();
            var dt2 =  dtend.GetValueOrDefault(); 
            List<Guid> UVDs = uvds.Select(u => u.UidUvd).ToList();
            // Sets the class-level workSheet, so every write below goes to the "ОУЗ ПП Регион"
            // sheet.
            workSheet = workbook.Worksheets["ОУЗ ПП Регион"] as IWorksheet;
            workSheet.Activate();

            workSheet.Range[1, 1].Text = "За период с " + dt1.ToShortDateString() + " по " + dt2.ToShortDateString();
            // A single UVD puts its name_ao in the heading, and several give "РЕГИОН". An empty
            // list takes the else branch, and FirstOrDefault yields null.
            if (uvds.Count > 1)
                workSheet.Range[2, 1].Text = "РЕГИОН";
            else
                workSheet.Range[2, 1].Text = uvds.Select(a => a.name_ao).FirstOrDefault();

            logAction("15%");

            //РОГО - сдано ИНЫХ и ИХ
            int r3 = KolSdanoPeriodOuzReg(UVDs, dt1, dt2, true, false);
            int r4 = KolSdanoPeriodOuzReg(UVDs, dt1, dt2, true, true);

            workSheet.Range["B" + 6].Value = r3.ToString(); // сдано иных
            workSheet.Range["C" + 6].Value = r4.ToString(); // сдано их

            logAction("30%");

            //ГОГО - сдано ИНЫХ и ИХ
            int r5 = KolSdanoPeriodOuzReg(UVDs, dt1, dt2, false, false);
            int r6 = KolSdanoPeriodOuzReg(UVDs, dt1, dt2, false, true);

            workSheet.Range["B" + 7].Value = r5.ToString(); // сдано иных
            workSheet.Range["C" + 7].Value = r6.ToString(); // сдано их

            logAction("45%");

            //КОЛ-ВО ОУЗ ПП -- В регионе кол-во кандидатов 
            // ИНЫЕ и ИХ сданные
            int i07 = KolOuz(UVDs, dt1, dt2, 1, false);
            int i08 = KolOuz(UVDs, dt1, dt2, 1, true);

            workSheet.Range["B" + 13].Value = i07.ToString();
            workSheet.Range["C" + 13].Value = i08.ToString();

            logAction("60%");

            //ОУЗ СДАН ПП --- В регионе кол-во кандидатов
            // ИНЫЕ и ИХ сданные
            int i092 = KolOuz(UVDs, dt1, dt2, 2, false);
            int i093 = KolOuz(UVDs, dt1, dt2, 2, true);

            workSheet.Range["B" + 14].Value = i092.ToString();
            workSheet.Range["C" + 14].Value = i093.ToString();

            logAction("75%");

            //ОУЗ ПРИНЯТО ПП -- В регионе кол-во кандидатов
            // ИНЫЕ и ИХ сданные
            int i0105 = KolOuz(UVDs, dt1, dt2, 3, false);
            int i0106 = KolOuz(UVDs, dt1, dt2, 3, true);

            workSheet.Range["B" + 20].Value = i0105.ToString();
            workSheet.Range["C" + 20].Value = i0106.ToString();

            logAction("90%");

            //ОУЗ ПРИНЯТО ПП -- В регионе кол-во кандидатов
            // ИНЫЕ и ИХ сданные
            int i116 = KolOuz(UVDs, dt1, dt2, 4, false);
            int i117 = KolOuz(UVDs, dt1, dt2, 4, true);

            workSheet.Range["B" + 21].Value = i116.ToString();
            workSheet.Range["C" + 21].Value = i117.ToString();

            logAction("100%");

            //-----------------Конец Сбора Статистики -------------------------

            workSheet = workSheet = workbook.Worksheets["ЧОО Статистика ПП Регион"] as IWorksheet;
        }

        /// <summary>
        /// Filters like KolSdanoPeriodChopRegRankKe but with the tiporgOuz list and no kodkat or
        /// TipDocPp condition. It still needs vidpp 2, a date_rsla inside dt1 to dt2 and a datepp
        /// year after the dt1 year.
        /// </summary>
        public int KolSdanoPeriodOuzReg(List<Guid> uvds, DateTime dt1, DateTime dt2, bool reg, bool gun)
        {
            var kol = 0;
            if (reg)
            {
                kol = _kliRepos.Entities.Where(k => tiporgOuz.Contains(k.mgo_ul.tiporg) &&
                    uvds.Contains(k.mgo_ul.UidUvd) && k.date_rsla >= dt1 && k.date_rsla <= dt2 && k.datepp.Value.Year > dt1.Year && k.vidpp == 2 && k.komissname.Contains("москв") && ( gun == false || k.pr_oruzh == true ))
                        .Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
                return kol;
            }
            else
            {
                kol = _kliRepos.Entities.Where(k => tiporgOuz.Contains(k.mgo_ul.tiporg) &&
                   uvds.Contains(k.mgo_ul.UidUvd) && k.date_rsla >= dt1 && k.date_rsla <= dt2 && k.datepp.Value.Year > dt1.Year && k.vidpp == 2 && !k.komissname.Contains("москв") && ( gun == false || k.pr_oruzh == true ))
                        .Select(k => new { f = k.f, i = k.i, o = k.o, birthday = k.birthday }).Distinct().Count();
                return kol;
            }
        }

        #endregion
    }
}
