/*
 * Counts distinct people for statistics reports by joining person records from _kliRepos to
 * organisations from _orgRepos on UidUl. The counts are limited to organisations under the given
 * uvd with pr_status 1, and to people with pr_status 1 or 12. Each method projects the same four
 * fields f, i, o and birthday, then counts distinct tuples. Someone linked to several matching
 * organisations is counted once, and two records with identical values in those fields also merge
 * into one.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpFacade
    {
        /// <summary>
        /// Counts everyone registered up to and including dt2, with any organisation type listed in
        /// tiporg and a positive kodkat. An empty tiporg array matches nothing and returns 0.
        /// </summary>
        public int KolSrokWithNeyavkaNaBegin(Entities.mgo_uvd uvd, DateTime dt2, short?[] tiporg)
        {
            //условие datepp не null необходимо для того, чтобы не попадали владельцы не состоящие на постановке, но с признаком "наличие оружия" в СПО
            var query = from k in _kliRepos.Entities join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                        where o.UidUvd == uvd.UidUvd && tiporg.Contains(o.tiporg) 
                        && o.pr_status == 1 && (k.pr_status == 1 || k.pr_status == 12)
                        && k.datepp <= dt2
                        && k.kodkat != null && k.kodkat > 0
                        select new { k.f, k.i, k.o, k.birthday };
            // Distinct runs over the four projected fields only, so the count is of people, not
            // join rows.
            var list2 = query.Distinct();
            return list2.Count();
        }

        public int KolSrokPeriodChopRank(Entities.mgo_uvd uvd, DateTime dt1, DateTime dt2, int kodkat)
        {
            // Counts only tiporg 107 and the exact kodkat. Both dt1 and dt2 are inclusive bounds.
            var query = from k in _kliRepos.Entities
                        join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                        where o.UidUvd == uvd.UidUvd && o.pr_status == 1
                        && (k.pr_status == 1 || k.pr_status == 12)
                        && o.tiporg == 107
                        && k.kodkat == kodkat
                        && k.datepp >= dt1 && k.datepp <= dt2
                        select new { k.f, k.i, k.o, k.birthday};
            var list2 = query.Distinct();
            return list2.Count();
        }

        public int KolSrokPeriodChopOrRank(Entities.mgo_uvd uvd, DateTime dt1, DateTime dt2, int kodkat)
        {
            // Adds pr_oruzh == true to KolSrokPeriodChopRank's filter, so for the same arguments
            // its result never exceeds that method's.
            var query = from k in _kliRepos.Entities
                        join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                        where o.UidUvd == uvd.UidUvd && o.pr_status == 1
                        && (k.pr_status == 1 || k.pr_status == 12) && k.pr_oruzh == true
                        && o.tiporg == 107
                        && k.kodkat == kodkat
                        && k.datepp >= dt1 && k.datepp <= dt2
                        select new { k.f, k.i, k.o, k.birthday };
            var list2 = query.Distinct();
            return list2.Count();
        }

        public int KolSrokPeriodChop(Entities.mgo_uvd uvd, DateTime dt1, DateTime dt2)
        {
            // Has no kodkat filter, so it is never smaller than KolSrokPeriodChopRank for any
            // kodkat over the same period.
            var query = from k in _kliRepos.Entities
                        join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                        where o.UidUvd == uvd.UidUvd && o.pr_status == 1
                        && (k.pr_status == 1 || k.pr_status == 12)
                        && o.tiporg == 107
                        && k.datepp >= dt1 && k.datepp <= dt2
                        select new { k.f, k.i, k.o, k.birthday };
            var list2 = query.Distinct();
            return list2.Count();
        }
    }
}
