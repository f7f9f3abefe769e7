/*
 * Repository for mgo_kxo weapon rooms with status changes, a lookup by key, employee-key
 * assignment and a lookup of the owning organization uid.
 */
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface IWeaponRoomsRepository : ICrudRepository<mgo_kxo>, ICanChangeStatus<mgo_kxo>
    {
        // данные комнаты для хранения орудия
        mgo_kxo GetNameByKey(Guid key);
        
        void SetKxoKeyKli(Guid key, Guid uidKli);

        Guid GetUidUlByUidKxo(Guid uidKxo);
    }
}
