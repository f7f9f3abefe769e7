/*
 * Counts client records from `_kliRepos` that are linked through `UidUl` to organisations in
 * `_orgRepos` belonging to the given `uvd`, over a `date_rsla` period with both ends inclusive.
 * The four methods share one filter and differ in two ways. The first is whether `vidpp` equals 2
 * (with a later `datepp` year) or does not. The second is whether they count distinct people or
 * raw rows.
 */
namespace ValmeVan.Domain.Facade.Reports
{
    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Repository;
    using System;
    using System.Linq;

    public partial class ListEmployeesExcelFacade
    {
        /// <summary>
        ///количество созданных
        /// </summary>
        /// <param name="dt1">Дата с</param>
        /// <param name="dt2">Дата По</param>
        public int KolSdano(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc)
        {
            // People are counted once per distinct surname, name, patronymic and birthday. A
            // record also needs a `datepp` year after `dt1`'s year: with `dt1` in 2023, a 2023
            // `datepp` is excluded and a 2024 one is included.
            var v = (from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                     where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107 && k.pr_status != 8 && k.date_rsla.Value >= dt1 && k.date_rsla.Value <= dt2 && k.TipDocPp == tipdoc && k.datepp.Value.Year > dt1.Year && k.vidpp == 2 && k.komissname.Contains("москве")
                     select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
            return v;
        }

        public int KolSdanoD(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc)
        {
            // Same filter as `KolSdano`, but every matching joined row is counted, so one person
            // with several records counts several times.
            var v = (from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                     where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107 && k.pr_status != 8 && k.date_rsla.Value >= dt1 && k.date_rsla.Value <= dt2 && k.TipDocPp == tipdoc && k.datepp.Value.Year > dt1.Year && k.vidpp == 2 && k.komissname.Contains("москве")
                     select k.UidKli).Count();
            return v;
        }

        /// <summary>
        /// количество не созданных РСЛА
        /// </summary>
        /// <param name="dt1">Дата с</param>
        /// <param name="dt2">Дата По</param>
        public int KolNoSdano(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc)
        {
            // Records with any `vidpp` other than 2, with no `datepp` year condition.
            var v = (from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                     where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107 && k.pr_status != 8 && k.date_rsla.Value >= dt1 && k.date_rsla.Value <= dt2 && k.TipDocPp == tipdoc && k.vidpp != 2 && k.komissname.Contains("москве")
                     select new { k.f, k.i, k.o, k.birthday }).Distinct().Count();
            return v;
        }

        public int KolNoSdanoD(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc)
        {
            // Row count for the `KolNoSdano` filter, without removing repeated people.
            var v = (from k in _kliRepos.Entities
                     join o in _orgRepos.Entities on k.UidUl equals o.UidUl
                     where o.UidUvd == uvd.UidUvd && o.pr_status == 1 && o.tiporg == 107 && k.pr_status != 8 && k.date_rsla.Value >= dt1 && k.date_rsla.Value <= dt2 && k.TipDocPp == tipdoc && k.vidpp != 2 && k.komissname.Contains("москве")
                     select k.UidKli).Count();
            return v;
        }

    }
}
