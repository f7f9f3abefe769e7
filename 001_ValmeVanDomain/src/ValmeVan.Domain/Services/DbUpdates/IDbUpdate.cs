using System;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Services.DbUpdates
{
    /// <summary>
    /// Each update runs on the caller's open connection and transaction, so commit and rollback
    /// stay with the caller. updating carries progress events.
    /// </summary>
    public interface IDbUpdate
    {
        /// <summary>
        /// Вернет строку с ошибками. Если ошибок нет - пустая строка
        /// </summary>
        /// <param name="errors"></param>
        /// <param name="cn"></param>
        /// <param name="database"></param>
        /// <param name="updating"></param>
        /// <returns></returns>
        string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz);
    }
}
