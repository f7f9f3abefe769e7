/*
 * Persists mgo_kxo rows, each tied to an mgo_ul through UidUl: AddOrUpdateEntity rejects an empty
 * parent key and fills an empty own key, and ChangeStatus and SetKxoKeyKli change fields and then
 * save through it, so the parent check applies to them too.
 */
using System;
using System.Data.Entity;
using System.Linq;

using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Models;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class WeaponRoomsRepository : CrudRepository<mgo_kxo>, IWeaponRoomsRepository
    {
        public Guid GetUidUlByUidKxo(Guid uidKxo)
        {
            // Guid.Empty is returned when no mgo_kxo has this key.
            Guid UlKey = Guid.Empty;

            var ent = GetEntityByKey(uidKxo);
            if (ent != null)
            {
                UlKey = ent.UidUl;
            }
            return UlKey;
        }

        public override void AddOrUpdateEntity(mgo_kxo entity)
        {
            if (entity.UidUl == Guid.Empty)
            {
                throw new Exception("Не заполнен ключ родителя");
            }
            if (entity.UidKxo == Guid.Empty)
            {
                entity.UidKxo = Guid.NewGuid();
            }

            base.AddOrUpdateEntity(entity);
        }

        public void ChangeStatus(mgo_kxo entity, StatusData data)
        {
            // datedo takes StatusDateDo, while DateStatus records the local time of the change.
            entity.datedo = data.StatusDateDo;
            entity.pr_status = data.Status;
            entity.DateStatus = DateTime.Now;
            entity.LoginStatus = data.LoginStatus;
            entity.FioStatus = ProgramContext.CurrentUser.GetFamIO();
            entity.ProgType = (byte)ProgramContext.ProgramType;
            AddOrUpdateEntity(entity);
        }

        public mgo_kxo GetNameByKey(Guid key)
        {
            mgo_kxo kli = null;

            var bufkli = Entities.FirstOrDefault(e => e.UidKxo == key);
            if (bufkli != null)
            {
                kli = bufkli;
            }


            return kli;
        }

        public void SetKxoKeyKli(Guid key, Guid uidKli)
        {
            // An unknown key is ignored silently; a found row with an empty UidUl makes the save
            // throw.
            var e = Entities.FirstOrDefault(w => w.UidKxo == key);
            if (e != null)
            {
                e.UidKli = uidKli;
                AddOrUpdateEntity(e);
            }
        }
    }
}
