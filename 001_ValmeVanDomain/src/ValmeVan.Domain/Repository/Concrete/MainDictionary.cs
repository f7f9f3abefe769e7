/*
 * Repository for mgo_slov records, using only the inherited CrudRepository operations.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
	public class MainDictionary : CrudRepository<mgo_slov>, IMainDictionary
	{
	}
}
