using MySql.Data.MySqlClient;
using System;
using System.Linq;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    /// <summary>
    /// Обновление с добавлением колонки IsDocCreated в таблицу mgo_results для определения наличия документа для результата измерений РТМ
    /// </summary>
    class Update_IsDocCreated_to_mgo_results : IDbUpdate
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
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = 'mgo_results' 
                        and column_name =  'IsDocCreated'"
                    , cn, tranz);
                countCmd.Parameters.AddWithValue("@database", database);
                if (int.Parse(countCmd.ExecuteScalar().ToString()) <= 0)
                {
                    // Информируем об обновлении
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    new MySqlCommand(@"ALTER TABLE `mgo_results` ADD COLUMN `IsDocCreated` TINYINT(1) NOT NULL DEFAULT '0'", cn, tranz).ExecuteNonQuery();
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
