/*
 * Reads, adds and deletes mgo_dg rows through the inherited Entities set, keyed by the parent
 * document id uidoc and the UidKxoor key. Lookups never return null, and saving skips an entity
 * whose uidoc and UidKxoor pair already exists in the set.
 */
namespace ValmeVan.Domain.Repository.Concrete
{
	#region Using Directives

    using System;
    using System.Linq;

    using ValmeVan.Domain.Entities;
    using ValmeVan.Domain.Abstract.Concrete;

	#endregion

    /// <summary>
    /// Represents a DgDocumentsRepository repository.
    /// </summary>
    public class DgDocumentsRepository : CrudRepository<mgo_dg>, IDgDocumentsRepository
    {
        public mgo_dg GetDgByUid(Guid uid)
        {
            // Starts with a fresh empty mgo_dg so callers get an object even when no row has this
            // uidoc.
            var result = new mgo_dg();
            mgo_dg one = Entities.FirstOrDefault(d => d.uidoc == uid);
            if (one != null)
                result = one;
            return result;
        }

        /// <summary>
        /// Добавление или обновление Дг
        /// </summary>
        public override void AddOrUpdateEntity(mgo_dg entity)
        {
            // The key is generated before the duplicate check, so any entity passed on to the base
            // method has a uid.
            if (entity.uid == Guid.Empty)
            {
                entity.uid = Guid.NewGuid();
            }
            // Около 13.12.19г. из-за сбоя в загрузке пошли Дг с дубликатами оружия
            // чистим
            if (Entities.Count(d => d.uidoc == entity.uidoc &&
                d.UidKxoor == entity.UidKxoor) == 0)
                base.AddOrUpdateEntity(entity);
        }

        public String DeleteByDocumentIdAndWeaponKey(Guid parentDocId, Guid keyOr)
        {
            // Returns an empty string when no row matches both keys; otherwise it returns the text
            // from DeleteEntityByKey.
            var result = "";
            var one = Entities.FirstOrDefault(g => g.UidKxoor == keyOr && g.uidoc == parentDocId);
            if (one != null)
            {
                result = DeleteEntityByKey(one);
            }
            return result;
        }
    }
}
