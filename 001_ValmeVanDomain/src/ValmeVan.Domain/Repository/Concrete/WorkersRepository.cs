using System;
using System.Linq;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository.Concrete
{
    public class WorkersRepository : CrudRepository<mgo_workers>, IWorkersRepository
    {
        public override void AddOrUpdateEntity(mgo_workers entity)
        {
            if (entity.uid == Guid.Empty)
            {
                entity.uid = Guid.NewGuid();
            }
            base.AddOrUpdateEntity(entity);
        }

        /// <summary>
        /// проверяет, есть ли для указанного подразделения пользователь с указанным login
        /// </summary>
        public bool SameLoginAndKeyExists(Guid uidUvd, string login)
        {
            return Entities.Any(w => w.UidUvd == uidUvd && w.login == login);
        }
    }
}
