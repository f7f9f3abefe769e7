/*
 * Adds a protocol_id link from mgo_results rows to mgo_doc documents when that column is absent,
 * fills it by matching protocol details, then adds a foreign key and an index on it. Execute asks
 * information_schema whether the column exists, raises the updating event with the class name only
 * when work is needed, and runs everything on the caller's connection and transaction. Failures
 * are not thrown; they are appended to the errors string passed in, which is returned.
 */
using MySql.Data.MySqlClient;
using System;
using System.Linq;
using System.Reflection;

namespace ValmeVan.Domain.Services.DbUpdates
{
    /// <summary>
    /// Обновление с добавлением в mgo_results ссылки на документ протокола
    /// </summary>
    class Update_Results_Protocols : IDbUpdate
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
                        and column_name =  'protocol_id'"
                    , cn, tranz);
                // The schema name is bound as a parameter, so the lookup in information_schema,
                // which spans all schemas, is limited to the target database.
                countCmd.Parameters.AddWithValue("@database", database);
                // A count of 0 means the column is missing; once it exists, later runs skip the
                // whole batch.
                if (int.Parse(countCmd.ExecuteScalar().ToString()) <= 0)
                {
                    // Информируем об обновлении
                    if (updating != null)
                    {
                        updating(null, new DbUpdatesService.UpdateInformation(MethodBase.GetCurrentMethod().DeclaringType.Name));
                    }
                    // One multi-statement batch adds the column, fills it, then adds the
                    // constraint. The join maps tipdoc 31 to 1 and any other type to 0 to compare
                    // with IsPeriodicCheckResult: a result with 1 links only to a type-31 document
                    // with the same date, number and serial. Unmatched rows keep protocol_id NULL,
                    // which the nullable column allows.
                    new MySqlCommand(@"ALTER TABLE `mgo_results` ADD COLUMN `protocol_id` CHAR(36) NULL;UPDATE mgo_results as r INNER JOIN mgo_doc as d 
                            ON
                            r.ProtocolDate = d.datedoc 
                            AND r.ProtocolNumber = d.nomdocstr
                            AND r.ProtocolSerial = d.seria
                            AND IF(d.tipdoc = 31, 1, 0) = r.IsPeriodicCheckResult 
                          SET r.protocol_id=d.uidoc;ALTER TABLE `mgo_results` 
                            ADD CONSTRAINT `doc_results`
                            FOREIGN KEY (`protocol_id` )
                            REFERENCES `mgo_doc` (`uidoc` )
                            ON DELETE NO ACTION
                            ON UPDATE NO ACTION
                        , ADD INDEX `doc_results` (`protocol_id` ASC) ;", cn, tranz).ExecuteNonQuery();
                }
                return errors;
            }
            catch (Exception exc)
            {
                // The caller's sequence of updates continues; the full exception text is added as
                // one line.
                return errors + "Ошибка обновления: " + exc.ToString() + Environment.NewLine;
            }
        }

    }
}
