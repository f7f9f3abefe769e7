/*
 * Counts distinct people for a report by joining records from _kliRepos to organisations in
 * _orgRepos on UidUl and keeping rows for the given uvd's UidUvd, organisation pr_status 1, record
 * pr_status 1 or 12, and tiporg and kodkat in the passed arrays. The Srok methods filter on datepp
 * within the period, the Sdano methods on date_rsla, and each Or variant also requires pr_oruzh to
 * be true.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpFacade
    {
        /// <summary>
        /// Both period bounds are inclusive. An empty tiporg or kodkat array matches no row, so the
        /// result is zero.
        /// </summary>
        public int KolSrokPeriodOuzRank(mgo_uvd uvd, DateTime dt1, DateTime dt2, short?[] tiporg, short?[] kodkat)
        {
            var entities = from c in _kliRepos.Entities
                       join b in _orgRepos.Entities on c.UidUl equals b.UidUl
                       where b.UidUvd == uvd.UidUvd
                         && b.pr_status == 1
                         && (c.pr_status == 1 || c.pr_status == 12)
                         && tiporg.Contains(b.tiporg)
                           && kodkat.Contains(c.kodkat)
                      && c.datepp.Value >= dt1 
                            && c.datepp.Value <= dt2
                       select new { c.f, c.i, c.o, c.birthday };
            // Distinct over f, i, o and birthday counts a person once even if several matching
            // records exist. For example, one person with matching records in two organisations
            // gives 1.
            return entities.Distinct().Count();
        }


        /// <summary>
        /// Uses the same filters as KolSrokPeriodOuzRank, but only rows with pr_oruzh true are
        /// counted.
        /// </summary>
        public int KolSrokPeriodOuzOrRank(mgo_uvd uvd, DateTime dt1, DateTime dt2, short?[] tiporg, short?[] kodkat)
        {
            var entities = from c in _kliRepos.Entities
                           join b in _orgRepos.Entities on c.UidUl equals b.UidUl
                           where b.UidUvd == uvd.UidUvd
                             && b.pr_status == 1
                             && (c.pr_status == 1 || c.pr_status == 12)
                             && c.pr_oruzh == true
                             && tiporg.Contains(b.tiporg)
                           && kodkat.Contains(c.kodkat)
                          && c.datepp.Value >= dt1
                          && c.datepp.Value <= dt2
                           select new { c.f, c.i, c.o, c.birthday };
            return entities.Distinct().Count();
        }
        public int KolSdanoPeriodOuzRank(mgo_uvd uvd, DateTime dt1, DateTime dt2, short?[] tiporg, short?[] kodkat)
        {
            // The period is applied to date_rsla, and datepp's year must come after dt1's year.
            // With dt1 = 2023-03-01, a datepp in 2024 passes and one in 2023 does not. vidpp must
            // equal 2.
            var entities = from c in _kliRepos.Entities
                       join b in _orgRepos.Entities on c.UidUl equals b.UidUl
                           where b.UidUvd == uvd.UidUvd
                             && b.pr_status == 1
                             && (c.pr_status == 1 || c.pr_status == 12)
                             && tiporg.Contains(b.tiporg)
                       && c.date_rsla.Value >= dt1
                          && c.date_rsla.Value <= dt2
                       && (c.datepp.Value.Year) > dt1.Year
                       && c.vidpp == 2
                       && kodkat.Contains(c.kodkat)
                       select new { c.f, c.i, c.o, c.birthday };
            return entities.Distinct().Count();
        }
        /// <summary>
        /// Uses the same filters as KolSdanoPeriodOuzRank, restricted to rows with pr_oruzh true.
        /// </summary>
        public int KolSdanoPeriodOuzOrRank(mgo_uvd uvd, DateTime dt1, DateTime dt2, short?[] tiporg, short?[] kodkat)
        {
            var entities = from c in _kliRepos.Entities
                       join b in _orgRepos.Entities on c.UidUl equals b.UidUl
                         where b.UidUvd == uvd.UidUvd
                             && b.pr_status == 1
                             && (c.pr_status == 1 || c.pr_status == 12)
                         && c.pr_oruzh == true
                           && tiporg.Contains(b.tiporg)
                       && c.date_rsla.Value >= dt1
                          && c.date_rsla.Value <= dt2
                       && (c.datepp.Value.Year) > dt1.Year
                       && c.vidpp == 2
                       && kodkat.Contains(c.kodkat)
                       select new { c.f, c.i, c.o, c.birthday };
            // Counts people by f, i, o and birthday, as in the other methods.
            return entities.Distinct().Count();
        }
    }
}
