/*
 * Turns a list of changed properties into update-history rows, one per property. The rows share
 * one timestamp, the entity key strings, the table name, and the current UidUvd, login and FIO.
 * Rows are only handed to AddNoSave, and this method calls no save itself. An empty list adds
 * nothing.
 */
using System;
using System.Collections.Generic;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class UpdateHistoryRepository : CrudRepository<mgo_update_history>, IUpdateHistoryRepository
    {
        public void EntityUpdated(Guid? uidUl, string tableName, string entityKeys, string entityKeyColumns, List<RepositoryHelper.ChangedProperty> properties)
        {
            // Read once, so every row from one call carries the same Date.
            DateTime date = DateTime.Now;
            Guid uidUvd = Guid.Empty;
            string userLogin = "";
            string userFio = "";
            string info = "";
            // If a lookup throws partway, values read before the failure are kept and the rest
            // keep their defaults, for example UidUvd set while Login and Fio stay empty.
            try
            {
                uidUvd = ProgramContext.CurrentUvd.UidUvd;
                userLogin = ProgramContext.CurrentUser.login;
                userFio = ProgramContext.CurrentUser.GetFIO();
            }
            catch (Exception) { }//пустая обработка, т.к. вызываем метод в том числе и при логине пользователя
            // With three changed properties, three rows are added, each under its own new UId.
            foreach (var changedProperty in properties)
            {
                // Old and new values are stored with ToString, a null value stays null rather than
                // becoming text, and Info is always the empty string set above.
                var history = new mgo_update_history
                {
                    UId = Guid.NewGuid(),
                    UidUl = uidUl,
                    EntityKeys = entityKeys,
                    EntityKeyColumns = entityKeyColumns,
                    EntityTypeName = tableName,
                    PropertyName = changedProperty.PropertyName,
                    PropertyOldValue = changedProperty.PropertyOldValue == null ? null : changedProperty.PropertyOldValue.ToString(),
                    PropertyNewValue = changedProperty.PropertyNewValue == null ? null : changedProperty.PropertyNewValue.ToString(),
                    UidUvd = uidUvd,
                    Login = userLogin,
                    Fio = userFio,
                    Date = date,
                    Info = info
                };

                AddNoSave(history);
            }
        }
    }
}
