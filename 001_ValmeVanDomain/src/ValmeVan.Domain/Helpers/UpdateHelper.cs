using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Helpers
{
    /// <summary>
    /// Проверки структуры БД для обновлений
    /// </summary>
    public class UpdateHelper
    {
        /// <summary>
        /// Есть ли колонка в таблице текущей БД соединения
        /// </summary>
        public static bool CheckColumnExists(string tableName, string columnName, MySqlConnection cn)
        {
            var command = new MySqlCommand(@"
                        select count(*) from information_schema.columns where  table_schema=@database and 
                        table_name = @tableName 
                        and column_name = @columnName", cn);
            command.Parameters.AddWithValue("@database", cn.Database);
            command.Parameters.AddWithValue("@tableName", tableName);
            command.Parameters.AddWithValue("@columnName", columnName);
            return int.Parse(command.ExecuteScalar().ToString()) > 0;
        }

        /// <summary>
        /// Есть ли таблица в текущей БД соединения
        /// </summary>
        public static bool CheckTableExists(string tableName, MySqlConnection cn)
        {
            var command = new MySqlCommand(@"
                        select count(*) from information_schema.tables where  table_schema=@database and 
                        table_name = @tableName", cn);
            command.Parameters.AddWithValue("@database", cn.Database);
            command.Parameters.AddWithValue("@tableName", tableName);
            return int.Parse(command.ExecuteScalar().ToString()) > 0;
        }
    }
}
