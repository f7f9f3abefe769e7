/*
 * Counts distinct people by f, i, o and birthday among kli records joined to organisations whose
 * UidUvd is in the given list, filtered by a date_rsla window and fixed status and type codes.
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
        #region Книга 16

        public int KolSdanoPeriodPtb(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            // Half-open range: a date_rsla equal to dt2 is excluded, and the datepp year is
            // checked against the current clock year.
            return (from k in _kliRepos.Entities
                    join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                    where uvd.Contains(o.UidUvd) && o.pr_status ==1 && k.pr_status == 1 && o.tiporg == 132 && k.date_rsla.Value >= dt1 && k.date_rsla.Value < dt2 && k.datepp.Value.Year > DateTime.Now.Year && k.vidpp == 2
                    select new
                    {
                        // Distinct over these fields counts one person once, even across several
                        // organisations.
                        k.f,
                        k.i,
                        k.o,
                        k.birthday
                    }).Distinct().Count();
        }
        public int KolSdanoPeriodPtbOr(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            // Same filter plus pr_oruzh being true, so the result never exceeds KolSdanoPeriodPtb
            // for equal arguments.
            return (from k in _kliRepos.Entities
                    join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                    where uvd.Contains(o.UidUvd) && o.pr_status == 1 && k.pr_status == 1 && k.pr_oruzh ==true && o.tiporg == 132 && k.date_rsla.Value >= dt1 && k.date_rsla.Value < dt2 && k.datepp.Value.Year > DateTime.Now.Year && k.vidpp == 2
                    select new
                    {
                        k.f,
                        k.i,
                        k.o,
                        k.birthday
                    }).Distinct().Count();
        }

        #endregion

    }
}
