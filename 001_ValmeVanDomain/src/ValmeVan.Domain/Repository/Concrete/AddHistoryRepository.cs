using System;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class AddHistoryRepository : CrudRepository<mgo_add_history>, IAddHistoryRepository
    {
        public void EntityAdded(Guid? uidUl, string tableName, string entityKeys, string entityKeyColumns)
        {
            Guid uidUvd = Guid.Empty;
            string userLogin = "";
            string userFio = "";
            try
            {
                uidUvd = ProgramContext.CurrentUvd.UidUvd;
                userLogin = ProgramContext.CurrentUser.login;
                userFio = ProgramContext.CurrentUser.GetFIO();
            }
            catch (Exception) { }//пустая обработка, т.к. вызываем метод в том числе и при логине пользователя
            var history = new mgo_add_history
            {
                UId = Guid.NewGuid(),
                UidUl = uidUl,
                EntityKeys = entityKeys,
                EntityKeyColumns = entityKeyColumns,
                EntityTypeName = tableName,
                UidUvd = uidUvd,
                Login = userLogin,
                Fio = userFio,
                Date = DateTime.Now,
                Info = ""
            };

            AddNoSave(history);
        }
    }
}
