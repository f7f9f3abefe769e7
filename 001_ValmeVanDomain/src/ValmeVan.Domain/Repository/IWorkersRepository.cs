using System;
using ValmeVan.Domain.Entities;

namespace ValmeVan.Domain.Repository
{
    /// <summary>
    /// The login check is done per uidUvd, so one login may exist under different uvds.
    /// </summary>
    public interface IWorkersRepository : ICrudRepository<mgo_workers>
    {
        /// <summary>
        /// проверяет, есть ли для указанного подразделения пользователь с указанным login
        /// </summary>
        /// <param name="uidUvd"></param>
        /// <param name="login"></param>
        /// <returns></returns>
        bool SameLoginAndKeyExists(Guid uidUvd, string login);
    }
}
