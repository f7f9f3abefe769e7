/*
 * Looks up one mgo_docrekv row by the parent document id uidoc together with a param code.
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
    /// Represents a DocRekvRepository repository.
    /// </summary>
    public class DocRekvRepository : CrudRepository<mgo_docrekv>, IDocRekvRepository
    {
        public mgo_docrekv GetRekvByUid(Guid uid, short kodparam)
        {
            // When no row matches both values, a new empty mgo_docrekv is returned instead of
            // null.
            var result = new mgo_docrekv();
            mgo_docrekv one = Entities.FirstOrDefault(d => d.uidoc == uid && d.param == kodparam);
            if (one != null)
                result = one;
            return result;
        }
    }
}
