using MySql.Data.MySqlClient;
using System;

namespace ValmeVan.Domain.Services.DbUpdates
{
    /// <summary>
    /// Интерфейс для обновления дб определённым шагом
    /// </summary>
    internal interface IDbUpdate
    {
        /// <summary>
        /// Выполнить обновление
        /// </summary>
        string Execute(
            string errors,
            MySqlConnection cn,
            string database,
            EventHandler<DbUpdatesService.UpdateInformation> updating,
            MySqlTransaction tranz);
    }
}
