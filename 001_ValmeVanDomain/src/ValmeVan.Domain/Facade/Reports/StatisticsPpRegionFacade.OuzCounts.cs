/*
 * Counts distinct combinations of f, i, o and birthday from _kliRepos entities joined to _orgRepos
 * entities on UidUl. All three methods share the same base filter: the o side's UidUvd must be in
 * uvd, both sides need pr_status 1, and tiporg must be one of a fixed set of codes. They differ
 * only in which date field is checked against the half-open range from dt1 up to dt2 and in the
 * extra flags they require.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpRegionFacade
    {
        /// <summary>
        /// Filters on datepp and requires pr_oruzh to be true. With dt1 on January 1 and dt2 on
        /// February 1, a datepp of January 31 23:59 is counted, but February 1 00:00 is not.
        /// </summary>
        public int KolSrokPeriodOuzOr(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            // The inner join drops k rows that have no matching o row. A k row matching several o
            // rows yields several rows, but Distinct on the projection folds them, as it does
            // separate rows sharing f, i, o and birthday.
            return _kliRepos.Entities.Join(_orgRepos.Entities, k => k.UidUl, o => o.UidUl, (k, o) => new {k, o})
                .Where(h => uvd.Contains(h.o.UidUvd) && h.o.pr_status == 1 && h.k.pr_status == 1
                            && h.k.pr_oruzh == true
                            && (h.o.tiporg == 115 || h.o.tiporg == 120 || h.o.tiporg == 124 || h.o.tiporg == 125 ||
                                h.o.tiporg == 126
                                || h.o.tiporg == 127 || h.o.tiporg == 128 || h.o.tiporg == 130 || h.o.tiporg == 131)
                            && h.k.datepp.Value >= dt1 && h.k.datepp.Value < dt2)
                .Select(h => new
                {
                    f = h.k.f,
                    i = h.k.i,
                    o = h.k.o,
                    birthday = h.k.birthday
                })
                .Distinct().Count();
        }

        /// <summary>
        /// Filters on date_rsla instead, requires vidpp 2, and requires a datepp year later than
        /// DateTime.Now's year at the time the query runs. It has no pr_oruzh filter.
        /// </summary>
        public int KolSdanoPeriodOuz(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            return _kliRepos.Entities.Join(_orgRepos.Entities, k => k.UidUl, o => o.UidUl, (k, o) => new {k, o})
                .Where(h => uvd.Contains(h.o.UidUvd) && h.o.pr_status == 1 && h.k.pr_status == 1
                            && (h.o.tiporg == 115 || h.o.tiporg == 120 || h.o.tiporg == 124 || h.o.tiporg == 125 ||
                                h.o.tiporg == 126
                                || h.o.tiporg == 127 || h.o.tiporg == 128 || h.o.tiporg == 130 || h.o.tiporg == 131)
                            && h.k.date_rsla.Value >= dt1 && h.k.date_rsla.Value < dt2
                            && h.k.datepp.Value.Year > DateTime.Now.Year
                            && h.k.vidpp == 2)
                .Select(h => new
                {
                    f = h.k.f,
                    i = h.k.i,
                    o = h.k.o,
                    birthday = h.k.birthday
                })
                .Distinct().Count();
        }

        /// <summary>
        /// Uses the same conditions as KolSdanoPeriodOuz plus pr_oruzh true, so for the same
        /// arguments its count is never larger.
        /// </summary>
        public int KolSdanoPeriodOuzOr(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            return _kliRepos.Entities.Join(_orgRepos.Entities, k => k.UidUl, o => o.UidUl, (k, o) => new {k, o})
                .Where(h => uvd.Contains(h.o.UidUvd) && h.o.pr_status == 1 && h.k.pr_status == 1
                            && h.k.pr_oruzh == true
                            && (h.o.tiporg == 115 || h.o.tiporg == 120 || h.o.tiporg == 124 || h.o.tiporg == 125 ||
                                h.o.tiporg == 126
                                || h.o.tiporg == 127 || h.o.tiporg == 128 || h.o.tiporg == 130 || h.o.tiporg == 131)
                            && h.k.date_rsla.Value >= dt1 && h.k.date_rsla.Value < dt2
                            && h.k.datepp.Value.Year > DateTime.Now.Year
                            && h.k.vidpp == 2)
                .Select(h => new
                {
                    f = h.k.f,
                    i = h.k.i,
                    o = h.k.o,
                    birthday = h.k.birthday
                })
                .Distinct().Count();
        }
    }
}
