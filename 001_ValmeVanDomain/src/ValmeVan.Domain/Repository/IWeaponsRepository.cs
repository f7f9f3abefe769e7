/*
 * Repository for mgo_kxo_or weapons with status changes and a per-document query.
 */
using System;
using System.Linq;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface IWeaponsRepository : ICrudRepository<mgo_kxo_or>, ICanChangeStatus<mgo_kxo_or>
    {
        IQueryable<mgo_kxo_or> GetWeaponsForDocument(Guid docId);
    }
}
