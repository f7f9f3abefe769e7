/*
 * Update-history repository whose EntityUpdated records a change by organization, table, key
 * values and key columns, together with the changed properties.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Repository
{
    public interface IUpdateHistoryRepository : ICrudRepository<mgo_update_history>
    {
        void EntityUpdated(Guid? uidUl, string tableName, string entityKeys, string entityKeyColumns, List<RepositoryHelper.ChangedProperty> properties);
    }
}
