/*
 * Repository for mgo_prim rows, resolving a row to its mgo_uvd or mgo_ul.
 */
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IAnnotationsRepository : ICrudRepository<mgo_prim>
    {
        mgo_uvd GetUvdByPrim(mgo_prim prim);
        mgo_ul GetUlByPrim(mgo_prim prim);
    }
}
