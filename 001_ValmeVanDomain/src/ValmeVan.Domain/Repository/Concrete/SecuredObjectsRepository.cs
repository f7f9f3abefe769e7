/*
 * Repository for mgo_ohrobj on top of CrudRepository, reusing its key lookup, its history-writing
 * save and its untracked Entities query. Saves go through an override that requires UidUl and
 * generates UidOhrobj for new records. ChangeStatus and SetOhrKeyKli both end in that override.
 * GetSecuredObjectsForDocument reads the mgo_dh and mgo_ohrobj sets directly, so the context must
 * be a BellatorContext.
 */
using System;
using System.Data.Entity;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository.Abstract;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class SecuredObjectsRepository : CrudRepository<mgo_ohrobj>, ISecuredObjectsRepository
    {

        public Guid GetUidUlByUidOhrobj(Guid uidOhrobj)
        {
            // Returns Guid.Empty when no mgo_ohrobj has the given key.
            var result=Guid.Empty;

            var ohrObj = GetEntityByKey(uidOhrobj);
            if (ohrObj != null)
            {
                result = ohrObj.UidUl;
            }
            return result;
        }

        /// <summary>
        /// Добавление/обновление информации о режимном подразделении
        /// </summary>
        /// <param name="entity">Данные режимного подразделения</param>
        public override void AddOrUpdateEntity(mgo_ohrobj entity)
        {
            // Saves without UidUl throw. An empty UidOhrobj gets a new Guid, so the base lookup
            // finds nothing and the record is added.
            if (entity.UidUl == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            if (entity.UidOhrobj == Guid.Empty)
            {
                entity.UidOhrobj = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }


        public void ChangeStatus(mgo_ohrobj entity, StatusData data)
        {
            // Stamps DateStatus with local time. ProgramContext.CurrentUser must be set, since
            // GetFamIO is called on it unchecked.
            entity.datedo = data.StatusDateDo;
            entity.pr_status = data.Status;
            entity.DateStatus = DateTime.Now;
            entity.LoginStatus = data.LoginStatus;
            entity.FioStatus = ProgramContext.CurrentUser.GetFamIO();
            entity.ProgType=(short)ProgramContext.ProgramType;
            AddOrUpdateEntity(entity);
        }


        public IQueryable<mgo_ohrobj> GetSecuredObjectsForDocument(Guid docId)
        {
            // The cast throws InvalidCastException if Context was replaced with a different
            // DbContext type.
            var dc = (BellatorContext)Context;
            var docs = dc.mgo_dh;
            // Every mgo_dh row is paired with every object, and the pairs are kept only where
            // UidOhrobj matches and uidoc equals docId, which acts as an inner join. An object
            // appears once for each matching mgo_dh row.
            var union = docs.SelectMany(dh => dc.mgo_ohrobj, (dh, so) => new {dh, so});
            var result= union.Where(h => h.dh.UidOhrobj == h.so.UidOhrobj && h.dh.uidoc == docId).Select(h => h.so);
            // The returned query is untracked and runs only when it is enumerated.
            return result.AsNoTracking();

        }

        public mgo_ohrobj GetNameByKey(Guid key)
        {
            mgo_ohrobj result = null;
            // Returns the untracked entity itself, or null when the key matches nothing.
            var ohrObj = Entities.FirstOrDefault(e => e.UidOhrobj == key);
            if (ohrObj != null)
            {
                result = ohrObj;
            }
            return result;
        }

        public void SetOhrKeyKli(Guid keySo, Guid ohrKeyKli)
        {
            // The untracked copy is saved through AddOrUpdateEntity, which copies its values onto
            // the tracked instance and records update history. An unknown keySo does nothing.
            var ohrObj = Entities.FirstOrDefault(s => s.UidOhrobj == keySo);
            if (ohrObj != null)
            {
                ohrObj.UidKli = ohrKeyKli;
                AddOrUpdateEntity(ohrObj);
            }
        }
    }
}
