using MySql.Data.MySqlClient;
using System;
using System.Linq;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    /// <summary>
    /// Обновление с добавлением характеристики "Наличие документов по объекту" для заявлений 
    /// </summary>
    class Update_Priznak_to_mgo_kli : IDbUpdate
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
                        table_name = 'mgo_kli' 
                        and column_name =  'pr_areg'"
                    , cn, tranz);
                countCmd.Parameters.AddWithValue("@database", database);
                if (int.Parse(countCmd.ExecuteScalar().ToString()) <= 0)
                {
                    // Информируем об обновлении
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    new MySqlCommand(@"ALTER TABLE `mgo_kli` ADD COLUMN `pr_areg` BIT(1),ADD COLUMN `pr_arojd` BIT(1),ADD COLUMN `pr_pasp` BIT(1),ADD COLUMN `pr_diplom` BIT(1),ADD COLUMN `pr_svid` BIT(1),ADD COLUMN `pr_udlo` BIT(1),ADD COLUMN `pr_lko` BIT(1)", cn, tranz).ExecuteNonQuery();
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
