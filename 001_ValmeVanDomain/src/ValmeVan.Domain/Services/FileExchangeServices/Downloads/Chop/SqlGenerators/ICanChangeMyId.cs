/*
 * Generators implementing this return MySQL text for a given database name.
 */
namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public interface ICanChangeMyId
    {
        // MySql
        string GetChangeMyIdSql(string dbName);
    }
}
