/*
 * Finds an mgo_po by the parent document id uidoc and returns a new empty mgo_po rather than null
 * when no row matches.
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
    /// Represents a PoDocumentsRepository repository.
    /// </summary>
    public class PoDocumentsRepository : CrudRepository<mgo_po>, IPoDocumentsRepository
    {
        public mgo_po GetPoByUid(Guid uid)
        {
            // Callers therefore cannot test for null to detect a missing document.
            var result = new mgo_po();
            mgo_po one = Entities.FirstOrDefault(d => d.uidoc == uid);
            if (one != null)
                result = one;
            return result;
        }
    }
}
