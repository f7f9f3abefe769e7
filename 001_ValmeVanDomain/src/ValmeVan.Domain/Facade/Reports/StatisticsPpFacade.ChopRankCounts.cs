/*
 * Counts distinct people for a report, one method per filter combination, each taking a uvd, an
 * inclusive date range dt1 to dt2 and a kodkat. Each method joins _kliRepos rows to _orgRepos rows
 * on UidUl. It keeps only orgs of the given uvd with pr_status 1 and tiporg 107, and people with
 * pr_status 1 or 12. It then counts distinct combinations of f, i, o and birthday. The methods
 * share no state and can be called in any order.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpFacade
    {
        /// <summary>
        /// Keeps rows with pr_lko set whose datepp lies in the range, bounds included. If dt2 is at
        /// midnight, a datepp later that same day is left out.
        /// </summary>
        public int KolSrokPeriodChopLkoRank(mgo_uvd uvd, DateTime dt1, DateTime dt2, int kodkat)
        {
            #region Изъятия (Кол)

            var n1 = from k in _kliRepos.Entities
                join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                where (o.UidUvd == uvd.UidUvd && o.pr_status == 1) &&
                      (k.pr_status == 1 || k.pr_status == 12) && k.pr_lko == true &&
                      o.tiporg == 107 &&
                      ((k.datepp.Value >= dt1) && (k.datepp.Value <= dt2)) && k.kodkat == kodkat
                select new {f = k.f, i = k.i, o = k.o, birthday = k.birthday};
            // Distinct compares the anonymous type by value, so the same f, i, o and birthday
            // joined through two orgs counts once.
            return n1.Distinct().Count();

            #endregion
        }

        public int KolSdanoPeriodChopRank(mgo_uvd uvd, DateTime dt1, DateTime dt2, int kodkat)
        {
            #region Случаи получения удостоверений первый раз

            // Uses date_rsla for the range and requires vidpp 2. datepp's year must be strictly
            // later than dt1's: if dt1 is in year Y, only datepp in Y+1 or later counts.
            var n1 = from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                     where (o.UidUvd == uvd.UidUvd && o.pr_status == 1) &&
                           (k.pr_status == 1 || k.pr_status == 12) && 
                           o.tiporg == 107 && ((k.date_rsla.Value >= dt1) && (k.date_rsla.Value <= dt2) && (k.datepp.Value.Year > dt1.Year)) && k.vidpp == 2 && k.kodkat == kodkat
                     select new { f = k.f, i = k.i, o = k.o, birthday = k.birthday };

            return n1.Distinct().Count();
                
            #endregion
        }

        /// <summary>
        /// Same query as KolSdanoPeriodChopRank, further limited to rows with pr_oruzh set.
        /// </summary>
        public int KolSdanoPeriodChopOrRank(mgo_uvd uvd, DateTime dt1, DateTime dt2, int kodkat)
        {
            #region Случаи получения удостоверений первый раз

            var n1 = from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                     where (o.UidUvd == uvd.UidUvd && o.pr_status == 1) &&
                           (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true &&
                           o.tiporg == 107 && ((k.date_rsla.Value >= dt1) && (k.date_rsla.Value <= dt2) && (k.datepp.Value.Year > dt1.Year)) && k.vidpp == 2 && k.kodkat == kodkat
                     select new { f = k.f, i = k.i, o = k.o, birthday = k.birthday };

            return n1.Distinct().Count();

            #endregion
        }

        /// <summary>
        /// Same query as KolSdanoPeriodChopRank, further limited to rows with pr_lko set.
        /// </summary>
        public int KolSdanoPeriodChopLkoRank(mgo_uvd uvd, DateTime dt1, DateTime dt2, int kodkat)
        {
            #region Случаи получения удостоверений первый раз

            var n1 = from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                     where (o.UidUvd == uvd.UidUvd && o.pr_status == 1) &&
                           (k.pr_status == 1 || k.pr_status == 12) && k.pr_lko == true &&
                           o.tiporg == 107 && ((k.date_rsla.Value >= dt1) && (k.date_rsla.Value <= dt2) && (k.datepp.Value.Year > dt1.Year)) && k.vidpp == 2 && k.kodkat == kodkat
                     select new { f = k.f, i = k.i, o = k.o, birthday = k.birthday };

            return n1.Distinct().Count();

            #endregion
        }
    }
}
