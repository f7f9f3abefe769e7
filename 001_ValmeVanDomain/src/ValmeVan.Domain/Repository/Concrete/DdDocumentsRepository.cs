/*
 * Stores mgo_dd records, each pairing a uidoc with a list_uidoc. Lookups return a blank record
 * instead of null. Saves skip any pair already stored. Deletion finds a record by its pair and
 * removes it through the base class.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class DdDocumentsRepository : CrudRepository<mgo_dd>, IDdDocumentsRepository
    {
        /// <summary>
        /// Returns the first record with a matching uidoc, or a new empty mgo_dd when none matches,
        /// so callers never receive null.
        /// </summary>
        public mgo_dd GetDdByUid(Guid uid)
        {
            var docItem = new mgo_dd();
            var doc = Entities.FirstOrDefault(d => d.uidoc == uid);
            if (doc != null)
                docItem = doc;
            return docItem;
        }

        public override void AddOrUpdateEntity(mgo_dd entity)
        {
            if (entity.uid == Guid.Empty)
            {
                entity.uid = Guid.NewGuid();
            }
            // Saves only when no stored record has the same uidoc and list_uidoc. A duplicate is
            // silently skipped, though it still gets a fresh uid if it had none.
            int DocCount = Entities.Count(d => d.uidoc == entity.uidoc && d.list_uidoc == entity.list_uidoc);
            if (DocCount == 0)
            {
                base.AddOrUpdateEntity(entity);
            }
        }

        public string DeleteByParentDocumentIdAndDocumentId(Guid parentDocId, Guid docId)
        {
            string result = "";
            // parentDocId is matched against uidoc and docId against list_uidoc. When nothing
            // matches, the result stays an empty string.
            var oldSvArm = Entities.FirstOrDefault(g => g.list_uidoc == docId && g.uidoc == parentDocId);
            if (oldSvArm != null)
            {
                result = DeleteEntityByKey(oldSvArm);
            }
            return result;
        }
    }
}
