using MySql.Data.MySqlClient;
using System;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    /// <summary>
    /// Обновление с добавлением колонки TermOfUse в mgo_uvd чтобы с
    /// удобством в отчетах и журналах хранить данные о том что пропуск уже был выдан
    /// </summary>
    class Update_TOU_to_mgo_uvd : IDbUpdate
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
                        table_name = 'mgo_uvd' 
                        and column_name =  'term_of_use'"
                    , cn, tranz);
                countCmd.Parameters.AddWithValue("@database", database);
                if (int.Parse(countCmd.ExecuteScalar().ToString()) <= 0)
                {
                    // Информируем об обновлении
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    new MySqlCommand(@"ALTER TABLE `mgo_uvd` ADD COLUMN `term_of_use` DATE NULL", cn, tranz).ExecuteNonQuery();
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
