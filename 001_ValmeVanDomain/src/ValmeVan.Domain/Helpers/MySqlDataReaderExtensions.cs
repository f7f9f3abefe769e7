using System;
using MySql.Data.MySqlClient;

namespace ValmeVan.Domain.Helpers
{
    public static class MySqlDataReaderExtensions
    {
        /// <summary>
        /// Значение колонки строкой, null для NULL
        /// </summary>
        public static string GetNullableString(this MySqlDataReader reader, string column)
        {
            var ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? null : reader.GetString(ordinal);
        }

        /// <summary>
        /// Значение колонки датой, null для NULL
        /// </summary>
        public static DateTime? GetNullableDateTime(this MySqlDataReader reader, string column)
        {
            var ordinal = reader.GetOrdinal(column);
            return reader.IsDBNull(ordinal) ? (DateTime?)null : reader.GetDateTime(ordinal);
        }
    }
}
