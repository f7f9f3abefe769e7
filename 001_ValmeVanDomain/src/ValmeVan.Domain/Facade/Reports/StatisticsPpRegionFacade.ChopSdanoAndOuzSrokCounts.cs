using System;
using System.Collections.Generic;
using System.Linq;

using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Infrastructure;
using ValmeVan.Domain.Entities;
using System.Data.Entity;

namespace ValmeVan.Domain.Facade.Reports
{
    /// <summary>
    /// Статистика поступления обратившихся за ПП от СМО
    /// </summary>
    public partial class StatisticsPpRegionFacade
    {
        /// <summary>
        /// Сколько обратилось за ПП
        /// </summary>
        /// <param name="uvd">ТФОМС по которым делаем отчет</param>
        /// <param name="dt1">Начало отчетного перируда (strartdate)</param>
        /// <param name="dt2">Конец отчетного периода (enddate)</param>
        public int KolSdanoPeriodChop(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            // Runs as one SQL query. An empty uvd list yields 0. Rows with null date_rsla or
            // datepp fail the comparisons and drop out rather than throwing. The period is
            // half-open, so a record dated exactly dt2 is left out.
            var kli = from k in _kliRepos.Entities
                join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                where uvd.Contains(o.UidUvd) && o.pr_status == 1 && k.pr_status == 1 &&
                (o.tiporg == 107) && k.date_rsla.Value >= dt1 && k.date_rsla.Value < dt2 &&
                k.datepp.Value.Year > dt1.Year && k.vidpp == 2
                select new { f = k.f, i = k.i, o = k.o, birthday = k.birthday };

            // Distinct over f, i, o and birthday counts several records with equal values once,
            // even when they belong to different people.
            return kli.Distinct().Count();
        }

        /// <summary>
        /// Обратилось за ПП с признаком пр_оружие = 1
        /// </summary>
        /// <param name="uvd">ТФОМС по которым делаем отчет</param>
        /// <param name="dt1">Начало отчетного перируда (strartdate)</param>
        /// <param name="dt2">Конец отчетного периода (enddate)</param>
        public int KolSdanoPeriodChopOr(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            // This is the KolSdanoPeriodChop filter plus pr_oruzh, so for the same arguments the
            // result never exceeds that method's.
            var kli = from k in _kliRepos.Entities
                join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                where uvd.Contains(o.UidUvd) && o.pr_status == 1 && k.pr_status == 1 && k.pr_oruzh == true &&
                (o.tiporg == 107) && k.date_rsla.Value >= dt1 && k.date_rsla.Value < dt2 &&
                k.datepp.Value.Year > dt1.Year && k.vidpp == 2
                select new { f = k.f, i = k.i, o = k.o, birthday = k.birthday };

            return kli.Distinct().Count();
        }

        /// <summary>
        /// Сколько обратилось за ПП
        /// </summary>
        /// <param name="uvd">ТФОМС по которым делаем отчет</param>
        /// <param name="dt1">Начало отчетного перируда (strartdate)</param>
        /// <param name="dt2">Конец отчетного периода (enddate)</param>
        public int KolSrokPeriodOuz(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            // Unlike the methods above, the period is checked against datepp, with no vidpp or
            // date_rsla condition.
            var kli = from k in _kliRepos.Entities
                join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                where uvd.Contains(o.UidUvd) && o.pr_status == 1 && k.pr_status == 1 &&
                //работу определяем по полю (tiporg)
                (o.tiporg == 115 || o.tiporg == 120 || o.tiporg == 124 || o.tiporg == 125 || o.tiporg == 126 || o.tiporg == 127 || o.tiporg == 128 || o.tiporg == 130 || o.tiporg == 131) &&
                k.datepp.Value >= dt1 && k.datepp.Value < dt2 
                select new { f = k.f, i = k.i, o = k.o, birthday = k.birthday };

            return kli.Distinct().Count();
        }
    }
}
