/*
 * Pairs a table name with a column name, which the SQL generators list to mark where an entity id
 * is stored.
 */
namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public struct TableAndColumn
    {
        public string TableName { get; set; }

        public string ColumnName { get; set; }

        public TableAndColumn(string tableName, string columnName) : this()
        {
            TableName = tableName;
            ColumnName = columnName;
        }
    }
}
