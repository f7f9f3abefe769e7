/*
 * Address repository with status changes, mapping from an address to its mgo_uvd or mgo_ul, and a
 * per-organization address query.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface IAddressesRepository : ICrudRepository<mgo_address>, ICanChangeStatus<mgo_address>
    {
        mgo_uvd GetUvdByAddr(mgo_address addr);
        mgo_ul GetUlByAddr(mgo_address addr);
        
        IQueryable<mgo_address> GetAllAdresForOrg(Guid uidUl);
    }
}
