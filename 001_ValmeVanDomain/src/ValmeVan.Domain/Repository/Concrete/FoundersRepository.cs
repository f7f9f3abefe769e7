/*
 * Persists mgo_uch rows, which must belong to an mgo_ul: AddOrUpdateEntity enforces the parent key
 * and fills the row's own key, and ChangeStatus stamps status fields before saving through it.
 */
using System;
using System.Linq;

using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class FoundersRepository : CrudRepository<mgo_uch>, IFoundersRepository
    {
        public override void AddOrUpdateEntity(mgo_uch entity)
        {
            // Checked before the own key is generated, so a rejected entity is left unchanged.
            if (entity.UidUl == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            if (entity.UidUch == Guid.Empty)
            {
                entity.UidUch = Guid.NewGuid();
            }

            base.AddOrUpdateEntity(entity);
        }

        public void ChangeStatus(mgo_uch entity, StatusData data)
        {
            entity.datedo = data.StatusDateDo;
            entity.pr_status = data.Status;
            entity.DateStatus = DateTime.Now;
            entity.LoginStatus = data.LoginStatus;
            entity.FioStatus = ProgramContext.CurrentUser.GetFamIO();
            entity.ProgType = (byte)ProgramContext.ProgramType;
            AddOrUpdateEntity(entity);
        }

        public mgo_uch GetNameByKey(Guid key)
        {
            mgo_uch kli = null;

            // Returns the matching row, or null when no row has this key.
            var bufkli = Entities.FirstOrDefault(e => e.UidUch == key);
            if (bufkli != null)
            {
                kli = bufkli;
            }


            return kli;
        }

    }
}
