using System;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Facade.Reports
{
    public partial class RS2_Razdel2_Facade
    {
        /*
         * Документы сотрудников организаций (KolDoc*) и документы самих организаций (KolDocUl*)
         * за период, по образцу KolLicPeriodTask/Status/Srok; tiporg == 0 - все организации
         */

        public int KolDocPeriodTask(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int task, int tiporg)
        {
            return KliDocs(uvd, tiporg)
                .Where(h => h.d.tipdoc == tipdoc && h.d.pr_task == task && h.d.doc_status != 11 && h.d.doc_status != 17 &&
                            h.d.datedoc.Value >= dt1 && h.d.datedoc.Value < dt2)
                .Select(h => h.d.ParentUid)
                .Count();
        }

        public int KolDocPeriodStatus(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int docstatus, int tiporg)
        {
            return KliDocs(uvd, tiporg)
                .Where(h => h.d.tipdoc == tipdoc && h.d.doc_status == docstatus &&
                            h.d.dt_status.Value >= dt1 && h.d.dt_status.Value < dt2)
                .Select(h => h.d.ParentUid)
                .Count();
        }

        public int KolDocPeriodSrok(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int tiporg)
        {
            return KliDocs(uvd, tiporg)
                .Where(h => h.o.pr_status == 1 && h.d.tipdoc == tipdoc && h.d.doc_status == 1 &&
                            h.d.datedo.Value >= dt1 && h.d.datedo.Value < dt2)
                .Select(h => h.d.ParentUid)
                .Count();
        }

        public int KolDocUlPeriodTask(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int task, int tiporg)
        {
            return UlDocs(uvd, tiporg)
                .Where(h => h.d.tipdoc == tipdoc && h.d.pr_task == task && h.d.doc_status != 11 && h.d.doc_status != 17 &&
                            h.d.datedoc.Value >= dt1 && h.d.datedoc.Value < dt2)
                .Select(h => h.d.ParentUid)
                .Count();
        }

        public int KolDocUlPeriodStatus(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int docstatus, int tiporg)
        {
            return UlDocs(uvd, tiporg)
                .Where(h => h.d.tipdoc == tipdoc && h.d.doc_status == docstatus &&
                            h.d.dt_status.Value >= dt1 && h.d.dt_status.Value < dt2)
                .Select(h => h.d.ParentUid)
                .Count();
        }

        public int KolDocUlPeriodSrok(mgo_uvd uvd, DateTime dt1, DateTime dt2, int tipdoc, int tiporg)
        {
            return UlDocs(uvd, tiporg)
                .Where(h => h.o.pr_status == 1 && h.d.tipdoc == tipdoc && h.d.doc_status == 1 &&
                            h.d.datedo.Value >= dt1 && h.d.datedo.Value < dt2)
                .Select(h => h.d.ParentUid)
                .Count();
        }

        private class OrgDoc
        {
            public mgo_ul o { get; set; }
            public mgo_doc d { get; set; }
        }

        // документы организаций территориального органа
        private IQueryable<OrgDoc> UlDocs(mgo_uvd uvd, int tiporg)
        {
            _docRepos.Context = _orgRepos.Context;
            return _orgRepos.Entities
                .Where(o => o.UidUvd == uvd.UidUvd && (tiporg == 0 || o.tiporg == tiporg))
                .Join(_docRepos.Entities, o => o.UidUl, d => d.ParentUid, (o, d) => new OrgDoc { o = o, d = d });
        }

        // документы сотрудников организаций территориального органа
        private IQueryable<OrgDoc> KliDocs(mgo_uvd uvd, int tiporg)
        {
            _docRepos.Context = _orgRepos.Context;
            _kliRepos.Context = _orgRepos.Context;
            return _orgRepos.Entities
                .Where(o => o.UidUvd == uvd.UidUvd && (tiporg == 0 || o.tiporg == tiporg))
                .Join(_kliRepos.Entities, o => o.UidUl, k => k.UidUl, (o, k) => new { o, k })
                .Join(_docRepos.Entities, ok => ok.k.UidKli, d => d.ParentUid, (ok, d) => new OrgDoc { o = ok.o, d = d });
        }
    }
}
