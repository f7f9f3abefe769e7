/*
 * Add-history repository whose EntityAdded records an insert by table name, key values and key
 * columns.
 */
using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    public interface IAddHistoryRepository : ICrudRepository<mgo_add_history>
    {
        void EntityAdded(Guid? uidUl, string tableName, string entityKeys, string entityKeyColumns);
    }
}
