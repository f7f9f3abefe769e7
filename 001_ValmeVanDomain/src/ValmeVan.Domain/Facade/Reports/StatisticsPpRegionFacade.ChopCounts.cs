/*
 * Counts distinct people among active records of active organizations whose UidUvd is in the given
 * list, for report statistics. A person is identified by f, i, o and birthday, so each query ends
 * in Distinct and a Count that runs as one query. KolChop selects one of four filters by a type
 * code and can optionally require the weapon flag. The two KolSrok methods join records to
 * organizations explicitly and count records whose datepp falls within a period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.CommonTypes.QueryElements;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Repository;
using System.Data.SqlClient;
using System.Data;
using System.Data.Entity;
using System.Linq.Expressions;
using System.ServiceModel;
namespace ValmeVan.Domain.Facade.Reports
{
    public partial class StatisticsPpRegionFacade
    {
        /// <summary>
        /// Type 1 counts records with datepp in [dt1, dt2], inclusive at both ends. Type 2 counts
        /// records with datepp before dt1, and type 3 ignores dates. Type 4 ignores dates but
        /// requires vidpp to be Пользование. Any other type leaves kol at 0. When gun is false the
        /// pr_oruzh condition is skipped entirely.
        /// </summary>
        public int KolChop(List<Guid> uvds, DateTime dt1, DateTime dt2, byte type, bool gun)
        {
            int kol = 0;
            switch (type)
            {
                case 1:
                    // Distinct over the four personal fields means two qualifying records with the
                    // same name and birthday count as 1.
                    var s11 = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.mgo_ul.pr_status == (int)pr_status_enum.Активен && k.pr_status == (int)pr_status_enum.Активен && k.datepp.Value >= dt1 && k.datepp.Value <= dt2 && (gun == false || k.pr_oruzh == true)).Select(k => new { k.f, k.i, k.o, k.birthday }).Distinct(); kol = s11.Count();
                    break;
                case 2:
                    var s12 = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.mgo_ul.pr_status == (int)pr_status_enum.Активен && k.pr_status == (int)pr_status_enum.Активен && k.datepp.Value < dt1 && (gun == false || k.pr_oruzh == true)).Select(k => new { k.f, k.i, k.o, k.birthday }).Distinct(); kol = s12.Count();
                    break;
                case 3:
                    var s13 = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.mgo_ul.pr_status == (int)pr_status_enum.Активен && k.pr_status == (int)pr_status_enum.Активен && (gun == false || k.pr_oruzh == true)).Select(k => new { k.f, k.i, k.o, k.birthday }).Distinct(); kol = s13.Count(); break;
                case 4:
                    var s14 = _kliRepos.Entities.Where(k => tiporgChop.Contains(k.mgo_ul.tiporg) && uvds.Contains(k.mgo_ul.UidUvd) && k.mgo_ul.pr_status == (int)pr_status_enum.Активен && k.pr_status == (int)pr_status_enum.Активен && (gun == false || k.pr_oruzh == true) && k.vidpp == (int)tip_pp_enum.Пользование).Select(k => new { k.f, k.i, k.o, k.birthday }).Distinct(); kol = s14.Count();
                    break;
            }
            return kol;
        }
        /// <summary>
        /// The period is half-open, so a datepp equal to dt2 is excluded, unlike KolChop type 1.
        /// Only tiporg equal to ЧОП qualifies, not the tiporgChop set.
        /// </summary>
        public int KolSrokPeriodChop(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            var kl3 = _kliRepos.Entities.Join(_orgRepos.Entities, k => k.UidUl, o => o.UidUl, (k, o) => new { k, o }).Where(o => uvd.Contains(o.o.UidUvd) && o.o.pr_status == (int)pr_status_enum.Активен && o.k.pr_status == (int)pr_status_enum.Активен && o.o.tiporg == (int)tiporg_enum.ЧОП && o.k.datepp.Value >= dt1 && o.k.datepp.Value < dt2).Select(o => new { o.k.f, o.k.i, o.k.o, o.k.birthday }).Distinct();
            return kl3.Count();
        }
        /// <summary>
        /// Same count as KolSrokPeriodChop, restricted to records whose pr_oruzh is true.
        /// </summary>
        public int KolSrokPeriodChopOr(List<Guid?> uvd, DateTime dt1, DateTime dt2)
        {
            var kl3 = _kliRepos.Entities.Join(_orgRepos.Entities, k => k.UidUl, o => o.UidUl, (k, o) => new { k, o }).Where(o => uvd.Contains(o.o.UidUvd) && o.o.pr_status == (int)pr_status_enum.Активен && o.k.pr_status == (int)pr_status_enum.Активен  && o.k.pr_oruzh == true && o.o.tiporg == (int)tiporg_enum.ЧОП && o.k.datepp.Value >= dt1 && o.k.datepp.Value < dt2).Select(o => new { o.k.f, o.k.i, o.k.o, o.k.birthday }).Distinct();
            return kl3.Count();
        }
    }
}
