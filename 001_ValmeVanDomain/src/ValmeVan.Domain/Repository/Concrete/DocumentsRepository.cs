/*
 * Resolves and queries mgo_doc records by their place in the parent hierarchy: each document
 * stores a ParentType code and a ParentUid, and the lookup methods switch on that code to find the
 * related mgo_ul and mgo_uvd rows. The collection methods build composed, untracked LINQ queries
 * that union documents attached directly to a parent with those attached to its mgo_kli, mgo_kxo
 * and mgo_ohrobj children. Writes go through AddOrUpdateEntity, which keys new documents, and
 * ChangeStatus saves through it.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class DocumentsRepository : CrudRepository<mgo_doc>, IDocumentsRepository
    {
        /// <summary>
        /// Hides the base Context behind a typed view so the mgo_* sets are reachable; the cast
        /// throws if the base context is not a BellatorContext.
        /// </summary>
        private new BellatorContext Context { get { return (BellatorContext)base.Context; } }

        public mgo_uvd GetUvdByDoc(mgo_doc doc)
        {
            mgo_uvd uvd = null;
            // ParentType 1 means ParentUid already holds the mgo_uvd key, so no mgo_ul lookup is
            // needed.
            if (doc.ParentType == 1)
            {
                //уже на уровне уведомления
                uvd = Context.mgo_uvd.AsNoTracking().FirstOrDefault(k => k.UidUvd == doc.ParentUid);
            }
            else
            {
                // If the type is unknown or the parent row is missing, ul is null and so is the
                // result.
                var ul = GetUlByDoc(doc);
                if (ul != null)
                {
                    uvd = Context.mgo_uvd.AsNoTracking().FirstOrDefault(k => k.UidUvd == ul.UidUvd);
                }
            }

            return uvd;
        }

        public mgo_ul GetUlByUiDoc(Guid uidoc)
        {
            var doc = Context.mgo_doc.AsNoTracking().FirstOrDefault(d => d.uidoc == uidoc);
            if (doc == null) return null;
            return GetUlByDoc(doc);
        }

        public mgo_ul GetUlByDoc(mgo_doc doc)
        {
            mgo_ul ul = null;
            // Types 3 to 6 follow the child row's mgo_ul navigation and type 2 reads mgo_ul
            // directly; type 1 and any other code leave null. Example: ParentType 5 with ParentUid
            // X yields the mgo_ul of the mgo_kxo whose UidKxo is X.
            switch (doc.ParentType)
            {
                case 4:
                    ul = Context.mgo_kli.AsNoTracking().Where(k => k.UidKli == doc.ParentUid).Select(k => k.mgo_ul).FirstOrDefault(); break;
                case 5:
                    ul = Context.mgo_kxo.AsNoTracking().Where(k => k.UidKxo == doc.ParentUid).Select(k => k.mgo_ul).FirstOrDefault(); break;
                case 6:
                    ul = Context.mgo_ohrobj.AsNoTracking().Where(k => k.UidOhrobj == doc.ParentUid).Select(k => k.mgo_ul).FirstOrDefault(); break;
                case 3:
                    ul = Context.mgo_uch.AsNoTracking().Where(k => k.UidUch == doc.ParentUid).Select(k => k.mgo_ul).FirstOrDefault(); break;
                case 2: //тип родителя - УЛ
                    ul = Context.mgo_ul.AsNoTracking().FirstOrDefault(k => k.UidUl == doc.ParentUid); break;

            }
            return ul;
        }
        public IQueryable<mgo_doc> GetAllDocsForOrg(Guid uidUl)
        {
            var dc = Context;
            var forDirUl = dc.mgo_doc.Where(d => d.ParentUid == uidUl); //документы для Организации
            var forKli = (from doc in dc.mgo_doc
                          join kli in dc.mgo_kli
                            on doc.ParentUid equals kli.UidKli
                          where kli.UidUl == uidUl
                          select doc);
            var forKxo = (from doc in dc.mgo_doc
                          join kxo in dc.mgo_kxo
                            on doc.ParentUid equals kxo.UidKxo
                          where kxo.UidUl == uidUl
                          select doc);
            var forOhrObj = (from doc in dc.mgo_doc
                             join oo in dc.mgo_ohrobj
                               on doc.ParentUid equals oo.UidOhrobj
                             where oo.UidUl == uidUl
                             select doc);

            // Union is a set union, so a document matched by several branches appears once;
            // nothing runs until the caller enumerates.
            return forDirUl.Union(forKli).Union(forKxo).Union(forOhrObj).AsNoTracking();
        }

        public IQueryable<mgo_doc> GetAllDocsForUvd(Guid uidUvd)
        {
            return GetQueryAllDocsForUvd(uidUvd, DbSet, Context);
        }

        /// <summary>
        /// Документы отдела: самого отдела, его организаций и их сотрудников, КХО и охраняемых объектов
        /// </summary>
        public IQueryable<mgo_doc> GetQueryAllDocsForUvd(Guid uidUvd, IQueryable<mgo_doc> query, System.Data.Entity.DbContext dc)
        {
            // Every branch below joins through this subquery, so only children of mgo_ul rows of
            // uidUvd count; a pre-filtered query narrows every branch.
            var uls = dc.Set<mgo_ul>().Where(ul => ul.UidUvd == uidUvd);
            var forUvd = query.Where(d => d.ParentUid == uidUvd); //документы для отдела
            var forUl = (from doc in query
                         join ul in uls
                           on doc.ParentUid equals ul.UidUl
                         select doc);
            var forKli = (from doc in query
                          join kli in dc.Set<mgo_kli>()
                            on doc.ParentUid equals kli.UidKli
                          join ul in uls
                            on kli.UidUl equals ul.UidUl
                          select doc);
            var forKxo = (from doc in query
                          join kxo in dc.Set<mgo_kxo>()
                            on doc.ParentUid equals kxo.UidKxo
                          join ul in uls
                            on kxo.UidUl equals ul.UidUl
                          select doc);
            var forOhrObj = (from doc in query
                             join oo in dc.Set<mgo_ohrobj>()
                               on doc.ParentUid equals oo.UidOhrobj
                             join ul in uls
                               on oo.UidUl equals ul.UidUl
                             select doc);

            return forUvd.Union(forUl).Union(forKli).Union(forKxo).Union(forOhrObj).AsNoTracking();
        }

        public System.Data.Entity.Infrastructure.DbQuery<mgo_doc> DocsWithChilds
        {
            get
            {
                // Include paths are strings and must match navigation property names on mgo_doc; a
                // mismatch fails only when the query runs.
                return Context.mgo_doc
                     .Include("mgo_dd")
                     .Include("mgo_dh")
                     .Include("mgo_dk")
                     .Include("mgo_dg")
                     .Include("mgo_po")
                     .Include("mgo_docrekv")
                     .AsNoTracking();
            }
        }

        public override void AddOrUpdateEntity(mgo_doc entity)
        {
            //Новая запись
            if (entity.uidoc == Guid.Empty)
            {
                // Assigned before the base call, so the entity always reaches it with a key.
                entity.uidoc = Guid.NewGuid();
            }

            base.AddOrUpdateEntity(entity);
        }

        public void ChangeStatus(mgo_doc entity, StatusData data)
        {
            entity.doc_status = data.Status;
            // Local time is stored, and the name comes from ProgramContext.CurrentUser; only the
            // login is taken from data.
            entity.dt_status = DateTime.Now;
            entity.LoginStatus = data.LoginStatus;
            entity.FioStatus = ProgramContext.CurrentUser.GetFamIO();
            entity.ProgType = (byte)ProgramContext.ProgramType;
            AddOrUpdateEntity(entity);
        }

        public IQueryable<mgo_doc> GetDocsForDocument(Guid docId)
        {
            var dc = Context;
            // Filtering the cross join on list_uidoc acts as an inner join: rows of docId with a
            // null list_uidoc are skipped, and a document referenced by two rows is returned
            // twice.
            var query = from dd in dc.mgo_dd
                        from doc in dc.mgo_doc
                        where dd.list_uidoc != null
                           && dd.list_uidoc.Value == doc.uidoc
                           && dd.uidoc == docId
                        select doc;
            return query.AsNoTracking();
        }

    }
}
