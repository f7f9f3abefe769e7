/*
 * Counts distinct people in the _kliRepos records for a set of UidUvd keys, where a person is
 * identified by the f, i, o and birthday values together. A record counts only when its own
 * pr_status and its organization's pr_status are both 1. KolPtb matches organizations against the
 * tiporgPtb set and picks a date filter by its type code. The two KolSrokPeriod methods instead
 * join _orgRepos, keep tiporg 132 and use a half-open date range. Each query ends in
 * Distinct().Count(), so a person appearing in several records counts once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Repository;
using ValmeVan.Domain;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;


namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpRegionFacade
    {
        /// <summary>
        /// When gun is false every matching record counts; when true, only records with pr_oruzh
        /// set. Only types 1 and 2 read dt1 and dt2.
        /// </summary>
        public int KolPtb(List<Guid> uvds, DateTime dt1, DateTime dt2, byte type, Boolean gun)
        {

            // Any type other than 1 to 4 falls through to default and returns this 0.
            int rezult = 0;

            switch (type)
            {
                // Type 1 keeps datepp from dt1 to dt2 with both ends included, unlike the
                // half-open range used below.
                case 1:

                    rezult = (from k in _kliRepos.Entities
                              where tiporgPtb.Contains(k.mgo_ul.tiporg)
                              && uvds.Contains((Guid)k.mgo_ul.UidUvd)
                              && k.mgo_ul.pr_status == 1
                              && k.pr_status == 1
                              && k.datepp.Value >= dt1
                              && k.datepp.Value <= dt2
                              && (gun == false || k.pr_oruzh == true)
                              select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();

                    break;

                // Type 2 keeps records dated strictly before dt1, so a single record never matches
                // both type 1 and type 2 for the same dt1.
                case 2:

                    rezult = (from k in _kliRepos.Entities
                              where tiporgPtb.Contains(k.mgo_ul.tiporg)
                              && uvds.Contains((Guid)k.mgo_ul.UidUvd)
                              && k.mgo_ul.pr_status == 1
                              && k.pr_status == 1
                              && k.datepp.Value < dt1
                              && (gun == false || k.pr_oruzh == true)
                              select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();


                    break;
                // Type 3 applies no date filter and counts every matching record.
                case 3:

                    rezult = (from k in _kliRepos.Entities
                              where tiporgPtb.Contains(k.mgo_ul.tiporg)
                              && uvds.Contains((Guid)k.mgo_ul.UidUvd)
                              && k.mgo_ul.pr_status == 1
                              && k.pr_status == 1
                              && (gun == false || k.pr_oruzh == true)
                              select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
                    break;
                // Type 4 also ignores the dates but keeps only records with vidpp 22.
                case 4:

                    rezult = (from k in _kliRepos.Entities
                              where tiporgPtb.Contains(k.mgo_ul.tiporg)
                              && uvds.Contains((Guid)k.mgo_ul.UidUvd)
                              && k.mgo_ul.pr_status == 1
                              && k.pr_status == 1
                              && (gun == false || k.pr_oruzh == true)
                              && k.vidpp == 22
                              select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
                    break;
                default:
                    break;
            }

            return rezult;

        }

        /// <summary>
        /// The range includes dt1 and excludes dt2, so with consecutive periods where one period's
        /// dt2 is the next one's dt1, a record dated on the boundary falls into only one period.
        /// </summary>
        public int KolSrokPeriodPtb(List<Guid?> uvd,  DateTime dt1, DateTime dt2)
        {

            var r = (from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                   
                     where uvd.Contains(o.UidUvd) && o.pr_status == 1 
                     && k.pr_status == 1 
                     && o.tiporg == 132
                     && k.datepp.Value >= dt1 && k.datepp.Value < dt2
                     select new {k.f,k.i,k.o,k.birthday }).Distinct().Count();

            return r;

        }

        /// <summary>
        /// Adds the pr_oruzh condition to the KolSrokPeriodPtb query, so for the same arguments its
        /// result never exceeds that method's.
        /// </summary>
        public int KolSrokPeriodPtbOr(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {

            var r = (from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                     where uvd.Contains(o.UidUvd) && o.pr_status == 1
                     && k.pr_status == 1 && k.pr_oruzh == true
                     && o.tiporg == 132
                     && k.datepp.Value >= dt1 && k.datepp.Value < dt2
                     select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();

            return r;

        }

    }
}
