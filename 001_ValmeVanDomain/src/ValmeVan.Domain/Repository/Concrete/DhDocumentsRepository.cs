/*
 * Stores mgo_dh records, each pairing a uidoc with a UidOhrobj key. Lookups return a blank record
 * instead of null. Saves skip any pair already stored. Deletion finds a record by its pair and
 * removes it through the base class.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
namespace ValmeVan.Domain.Repository.Concrete

{
    public class DhDocumentsRepository : CrudRepository<mgo_dh>, IDhDocumentsRepository
    {
        /// <summary>
        /// Returns the first record with a matching uidoc, or a new empty mgo_dh when none matches,
        /// so callers never receive null.
        /// </summary>
        public mgo_dh GetDhByUid(Guid uid)
        {
            var docItem = new mgo_dh();
            var doc = Entities.FirstOrDefault(d => d.uidoc == uid);
            if (doc != null)
                docItem = doc;
            return docItem;
        }

        public override void AddOrUpdateEntity(mgo_dh entity)
        {
            if (entity.uid == Guid.Empty)
            {
                entity.uid = Guid.NewGuid();
            }
            // Saves only when no stored record shares both uidoc and UidOhrobj. A duplicate is
            // silently skipped but still gets a fresh uid if it had none.
            int DocCount = Entities.Count(d => d.uidoc == entity.uidoc && d.UidOhrobj == entity.UidOhrobj);
            if (DocCount == 0)
            {
                base.AddOrUpdateEntity(entity);
            }
        }

        public string DeleteByParentDocumentIdAndSecObjKey(Guid parentDocId, Guid keyOhrObj)
        {
            string result = "";
            // keyOhrObj is matched against UidOhrobj and parentDocId against uidoc. When nothing
            // matches, the result stays an empty string.
            var oldSvArm = Entities.FirstOrDefault(g => g.UidOhrobj == keyOhrObj && g.uidoc == parentDocId);
            if (oldSvArm != null)
            {
                result = DeleteEntityByKey(oldSvArm);
            }
            return result;
        }
    }
}
