/*
 * Replaces the ids of an organization and its child rows in the given database by running the SQL
 * script of each of the 16 table generators, in list order. Each script is split on semicolons,
 * and its statements are executed through DatabaseHelper after the generator's class name is
 * logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop
{
    public class IdsChanger
    {
        public void ChangeOrgIdsAndChildsInDb(string dbName, Action<string> logAction)
        {
            const char TokenSeparator = ';';
            // The list order is the order in which the tables are rewritten.
            List<ICanChangeMyId> sqlGenerators = new List<ICanChangeMyId> {
                new MgoUl(), new MgoKli(), new MgoUch(), new MgoKxo(), new MgoOhrObj(), new MgoDoc(), new MgoPlataDoc(),
                new MgoKxoOr(), new MgoServices(), new MgoPrim(), new MgoOhrObjOr(), new MgoAddress(), new MgoDd(), new MgoDg(),
                new MgoDh(), new MgoDk()};

            foreach (var gen in sqlGenerators)
            {
                logAction($"Изменение идентификаторов в {gen.GetType().Name}");
                var sqlCommands = gen.GetChangeMyIdSql(dbName).Split(new[] {TokenSeparator}).ToList();
                using (DatabaseHelper.GetMySqlConnection(""))
                {
                    DatabaseHelper.ExecuteNonQueryCommand(sqlCommands, null, null, logAction);
                }
            }
        }
    }
}
