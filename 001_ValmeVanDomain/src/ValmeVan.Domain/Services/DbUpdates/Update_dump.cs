using MySql.Data.MySqlClient;
using System;
using System.Linq;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    /// <summary>
    /// Обновление, включающее таблицу для складирования дампов базы данных
    /// </summary>
    class Update_dump : IDbUpdate
    {

        /// <summary>
        /// Методо реализующий обновление структуры базы данных
        /// </summary>
        /// <param name="errors">Переменная, хранящая ошибки</param>
        /// <param name="cn">Соединение с базой данных</param>
        /// <param name="database">Имя базы данных</param>
        /// <param name="updating">Обработчик, информирующий об обновлении</param>
        /// <param name="tranz">Объект, соответствующий транзакции базы данных</param>
        /// <returns>Накопленные ошибки</returns>
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<DbUpdatesService.UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                var countCmd = new MySqlCommand(@"
                        select count(*) from information_schema.columns where table_schema=@database and 
                        table_name = 'mgo_dumps'"
                    , cn, tranz);
                countCmd.Parameters.AddWithValue("@database", database);
                if (int.Parse(countCmd.ExecuteScalar().ToString()) <= 0)
                {
                    // Информируем об обновлении
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    new MySqlCommand(@"CREATE  TABLE `mgo_dumps` (`id` INT NOT NULL AUTO_INCREMENT ,`file_path` VARCHAR(245) NOT NULL ,`data` LONGBLOB NOT NULL , PRIMARY KEY (`id`) ) ENGINE = InnoDB;", cn, tranz).ExecuteNonQuery();
                }
                return errors;
            }
            catch (Exception exc)
            {
                return errors + "Ошибка обновления: " + exc.ToString() + Environment.NewLine;
            }
        }

    }
}
