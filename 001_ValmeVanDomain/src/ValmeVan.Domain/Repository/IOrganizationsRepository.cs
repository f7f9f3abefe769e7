/*
 * Organization repository with status changes, a name lookup by key, and SetNachKeyKli and
 * SetVoorKeyKli, which each store an employee key against an organization id.
 */
using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Models;

namespace ValmeVan.Domain.Repository
{
    public interface IOrganizationsRepository : ICrudRepository<mgo_ul>, ICanChangeStatus<mgo_ul>
    {
        // наименование организации
        string GetNameByKey(Guid key);

        void SetNachKeyKli(Guid uidUl, Guid nachKeyKli);

        void SetVoorKeyKli(Guid uidUl, Guid voorKeyKli);
    }
}
