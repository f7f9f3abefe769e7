using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Services;

namespace ValmeVan.Domain.Helpers
{
    public class MySqlHelper
    {
        /// <summary>
        /// Скрипт создания всех таблиц базы данных соединения (для переноса структуры в другую БД)
        /// </summary>
        public string GetDatabaseTablesScript(MySqlConnection cn)
        {
            var tables = new List<string>();
            using (var reader = new MySqlCommand("SHOW FULL TABLES WHERE Table_type = 'BASE TABLE'", cn).ExecuteReader())
            {
                while (reader.Read())
                {
                    tables.Add(reader.GetString(0));
                }
            }

            var script = new StringBuilder();
            script.AppendLine("SET FOREIGN_KEY_CHECKS = 0;");
            foreach (var table in tables)
            {
                using (var reader = new MySqlCommand("SHOW CREATE TABLE `" + table + "`", cn).ExecuteReader())
                {
                    if (reader.Read())
                    {
                        script.AppendLine(reader.GetString(1) + ";");
                    }
                }
            }
            script.AppendLine("SET FOREIGN_KEY_CHECKS = 1;");
            return script.ToString();
        }

        /// <summary>
        /// Дата-время в формате MySQL для текста запроса, для пустой даты - наименьшая дата MySQL
        /// </summary>
        public static string GetMysqlDateTime(DateTime? dateTime)
        {
            return dateTime.GetValueOrDefault(GlobalDictionary.MinMySqlDate).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Экранирование строки для текста запроса
        /// </summary>
        public static string EscapeString(string value)
        {
            return MySql.Data.MySqlClient.MySqlHelper.EscapeString(value);
        }
    }
}
