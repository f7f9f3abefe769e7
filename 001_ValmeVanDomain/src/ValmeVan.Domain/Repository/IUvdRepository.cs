/*
 * Department repository with a name lookup by uid and a lookup by KeyOvd.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IUvdRepository : ICrudRepository<mgo_uvd>
    {
        // данные подразделения
        string GetNameByKey(Guid uid);

        mgo_uvd GetUvdByKeyOvd(Guid keyOvd);
    }
}
