/*
 * Counts distinct people in a date window, for reports. Each method joins _kliRepos rows to
 * _orgRepos rows on UidUl and keeps only organisations with pr_status 1 and tiporg 107, and people
 * with pr_status 1 or 12. It then projects each match to f, i, o and birthday and counts the
 * distinct tuples. The methods share no state beyond the two repositories, and each can be called
 * on its own.
 */
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpFacade
    {

        /// <summary>
        /// Counts people whose datepp lies in [dt1, dt2], both ends inclusive, with vidpp equal to
        /// the argument, across every UidUvd in uidsUvd. An empty uidsUvd matches nothing and
        /// returns 0. Two rows with the same f, i, o and birthday count once, even if they belong
        /// to different organisations.
        /// </summary>
        public int KolSrokPeriodChopVidPp(List<Guid?> uidsUvd, DateTime dt1, DateTime dt2, int vidpp)
        {
            //по всем
            var frEmp = ((from k in _kliRepos.Entities
                join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                where (uidsUvd.Contains(o.UidUvd)) &&
                      o.pr_status==1 &&
                      (k.pr_status == 1 || k.pr_status == 12) &&
                      o.tiporg == 107 &&
                      k.datepp.Value>=dt1 &&
                      k.datepp.Value<=dt2 &&
                      k.vidpp==vidpp
                select new { k, o }).Distinct()).Select(h => new
            {
                f = h.k.f,
                i = h.k.i,
                o = h.k.o,
                birthday = h.k.birthday
            }).Distinct().Count();
            // The count is of distinct name-and-birthday tuples, not of rows or join pairs.
            return frEmp;
        }

        /// <summary>
        /// Works like KolSrokPeriodChopVidPp, but filters on pr_oruzh being true instead of on
        /// vidpp.
        /// </summary>
        public int KolSrokPeriodChopOr(List<Guid?> uidsUvd, DateTime dt1, DateTime dt2)
        {
            //по всем
            var frEmp = ((from k in _kliRepos.Entities
                join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                where (uidsUvd.Contains(o.UidUvd)) &&
                      o.pr_status == 1 &&
                      (k.pr_status == 1 || k.pr_status == 12) &&
                      k.pr_oruzh==true &&
                      o.tiporg == 107 &&
                      k.datepp.Value >= dt1 &&
                      k.datepp.Value <= dt2
                select new { k, o }).Distinct()).Select(h => new
            {
                f = h.k.f,
                i = h.k.i,
                o = h.k.o,
                birthday = h.k.birthday
            }).Distinct().Count();
            // A person matching in several listed UidUvd values still counts once.
            return frEmp;
        }

        /// <summary>
        /// Takes one uvd rather than a list. It filters on date_rsla in [dt1, dt2] and fixes vidpp
        /// at 2. The datepp year must be strictly later than dt1's year: with dt1 in 2023, a datepp
        /// in 2023 is excluded and one in 2024 is counted.
        /// </summary>
        public int KolSdanoPeriodChop(mgo_uvd uvd, DateTime dt1, DateTime dt2)
        {
            //по всем
            var frEmp = ((from k in _kliRepos.Entities
                          join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                          where (o.UidUvd==uvd.UidUvd) &&
                                o.pr_status == 1 &&
                                (k.pr_status == 1 || k.pr_status == 12) &&
                                o.tiporg == 107 &&
                                k.date_rsla.Value >= dt1 &&
                                k.date_rsla.Value <= dt2 &&
                                k.datepp.Value.Year>dt1.Year &&
                                k.vidpp==2
                          select new { k, o }).Distinct()).Select(h => new
                          {
                              f = h.k.f,
                              i = h.k.i,
                              o = h.k.o,
                              birthday = h.k.birthday
                          }).Distinct().Count();
            // Duplicates by f, i, o and birthday collapse before counting.
            return frEmp;
        }

        /// <summary>
        /// Uses the same filters as KolSdanoPeriodChop but across a list of UidUvd values. vidpp
        /// stays fixed at 2, and the vidpp argument is compared against vidpp_prot instead.
        /// </summary>
        public int KolSdanoPeriodChopVidPp(List<Guid?> uidsUvd,DateTime dt1, DateTime dt2, int vidpp)
        {
            //по всем
            var frEmp = ((from k in _kliRepos.Entities
                          join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                          where (uidsUvd.Contains(o.UidUvd)) &&
                                o.pr_status == 1 &&
                                (k.pr_status == 1 || k.pr_status == 12) &&
                                o.tiporg == 107 &&
                                k.date_rsla.Value >= dt1 &&
                                k.date_rsla.Value <= dt2 &&
                                k.datepp.Value.Year > dt1.Year &&
                                k.vidpp == 2 &&
                                k.vidpp_prot == vidpp
                          select new { k, o }).Distinct()).Select(h => new
                          {
                              f = h.k.f,
                              i = h.k.i,
                              o = h.k.o,
                              birthday = h.k.birthday
                          }).Distinct().Count();
            // The result is 0 when uidsUvd is empty or no row passes every filter.
            return frEmp;
        }

    }
}
