/*
 * Repository for mgo_ul built on CrudRepository, so each save here ends in the base
 * AddOrUpdateEntity and writes add or update history. The override requires UidUvd, and it treats
 * an empty UidUl as a new record that needs a generated key. ChangeStatus, SetNachKeyKli and
 * SetVoorKeyKli all route their saves through that override.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Repository.Abstract;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class OrganizationsRepository : CrudRepository<mgo_ul>, IOrganizationsRepository
    {
        public override void AddOrUpdateEntity(mgo_ul entity)
        {
            // Any save with an empty UidUvd throws before anything is staged.
            if (entity.UidUvd == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            // An empty UidUl marks a new record. Trimming happens only in this case; for example,
            // " 123 " becomes "123". The fresh key makes the base lookup miss, so the row is
            // inserted.
            if (entity.UidUl == Guid.Empty)
            {
                if (entity.ogrn != null) { entity.ogrn = entity.ogrn.Trim(); }
                if (entity.inn != null) { entity.inn = entity.inn.Trim(); }
                entity.UidUl = Guid.NewGuid();
                
            }
            base.AddOrUpdateEntity(entity);
        }


        public void ChangeStatus(mgo_ul entity, StatusData data)
        {
            // Copies the status fields and stamps DateStatus with local time.
            // ProgramContext.CurrentUser must be set, because GetFamIO is called on it without a
            // check.
            entity.datedo = data.StatusDateDo;
            entity.pr_status = data.Status;
            entity.DateStatus = DateTime.Now;
            entity.LoginStatus = data.LoginStatus;
            entity.FioStatus = ProgramContext.CurrentUser.GetFamIO();
            entity.ProgType = (short)ProgramContext.ProgramType;
            AddOrUpdateEntity(entity);
        }


        public string GetNameByKey(Guid key)
        {
            // Returns namekrat, or an empty string when no row has the key.
            string result = "";
            var org = Entities.FirstOrDefault(e => e.UidUl == key);
            if (org != null)
            {
                result = org.namekrat;
            }
            return result;
        }


        public void SetNachKeyKli(Guid uidUl, Guid nachKeyKli)
        {
            // Entities is untracked, so the change to org is saved by AddOrUpdateEntity copying it
            // onto the tracked instance. An unknown uidUl does nothing.
            var org = Entities.FirstOrDefault(o => o.UidUl == uidUl);
            if (org != null)
            {
                org.NachUidKli = nachKeyKli;
                AddOrUpdateEntity(org);
            }
        }

        public void SetVoorKeyKli(Guid uidUl, Guid voorKeyKli)
        {
            // Same pattern as SetNachKeyKli, writing VoorUidKli instead.
            var org = Entities.FirstOrDefault(o => o.UidUl == uidUl);
            if (org != null)
            {
                org.VoorUidKli = voorKeyKli;
                AddOrUpdateEntity(org);
            }
        }
    }
}
