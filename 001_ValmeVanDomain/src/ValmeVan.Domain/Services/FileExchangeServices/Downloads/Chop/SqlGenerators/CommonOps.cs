/*
 * Builds MySQL script text shared by the per-table generators. The scripts copy missing or all
 * rows between two databases, give a table's ids fresh UUIDs and carry them into referencing
 * columns, or turn candidate id matches into a one-to-one mapping. Database, table and column
 * names are inserted verbatim with String.Format inside backticks. The scripts rely on TEMPORARY
 * tables, which MySQL keeps per connection, so each script must run whole on one connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ValmeVan.Domain.Repository;
using System.Linq.Expressions;
using ValmeVan.Domain.Helpers;

namespace ValmeVan.Domain.Services.FileExchangeServices.Downloads.Chop.SqlGenerators
{
    public class CommonOps
    {
        /// <summary>
        /// clientsSearch must be a SELECT that returns fromId and toId pairs. Session variables
        /// rank each pair within its fromId, ordered by toId, and within its toId, ordered by
        /// fromId; a pair is kept only when both ranks agree. Example: pairs (a,x), (a,y), (b,x),
        /// (b,y) rank (1,1), (2,1), (1,2), (2,2), which leaves a→x and b→y.
        /// </summary>
        public static string MakeTmpIdsFromClientsSearch (string dbName, string clientsSearch)
        {
            return String.Format (@"

                DROP TABLE IF EXISTS `{0}`.tmpIds0; 
                CREATE TABLE `{0}`.tmpIds0 (
                  `fromId` CHAR(36) NOT NULL,
                  `toId` CHAR(36) NOT NULL)
                ENGINE = InnoDB
                AS {1};
    
                DROP TABLE IF EXISTS tabjoin1;
                DROP TABLE IF EXISTS tabjoin2;

                SET @lastn1 = '';
                SET @num1 = 0;

                SET @lastn2 = '';
                SET @num2 = 0;


                CREATE TEMPORARY TABLE tabjoin1
                select
                   if (t1.id1 != @lastn1, @num1:= 1, @num1:= @num1 + 1) as num,
                    if (t1.id1 != @lastn1, @lastn1:= t1.id1, t1.id1) as id1, t1.id2 as id2
                              from(select fromId as id1, toId as id2 from `{0}`.tmpIds0 ORDER BY id1, id2) as t1;
                ALTER TABLE `tabjoin1`
                    ADD INDEX `ind1` (`id1`, `id2`, `num`);


                CREATE TEMPORARY TABLE tabjoin2
                select
                   if (t2.id2 != @lastn2, @num2:= 1, @num2:= @num2 + 1) as num,
                    if (t2.id2 != @lastn2, @lastn2:= t2.id2, t2.id2) as id2, t2.id1 as id1
                              from(select fromId as id1, toId as id2 from `{0}`.tmpIds0 ORDER BY id2, id1) as t2;
                ALTER TABLE `tabjoin1`
                    ADD INDEX `ind2` (`id1`, `id2`, `num`);
    


                DROP TABLE IF EXISTS `{0}`.tmpIds; 
                CREATE TEMPORARY TABLE `{0}`.tmpIds AS 
                (select ta2.id1 as fromId, ta1.id2 as toId from

                tabjoin1 as ta1
                inner join
                tabjoin2 as ta2

                on ta1.id1 = ta2.id1 and ta1.id2 = ta2.id2 and ta1.num = ta2.num
                );

                DROP TABLE IF EXISTS `{0}`.tmpIds0;
                ", dbName, clientsSearch);
        }

        /// <summary>
        /// A plain INSERT of tmpDbName rows whose keyName value is absent from mainDbName. Foreign
        /// key checks stay on, and a clash on any other unique key fails the statement.
        /// </summary>
        public static string GetAddNotFoundRowsScript(string tmpDbName, string mainDbName, string tableName, string keyName)
        {
            return String.Format(@"
                INSERT INTO `{0}`.`{2}`
                SELECT t1.* from `{1}`.`{2}` as t1
                        left join `{0}`.`{2}` as t2 on t1.{3} = t2.{3}
                        WHERE t2.{3} IS NULL;
            ", mainDbName, tmpDbName, tableName, keyName);
        }

        public static string GetTransferTableScript(string fromDbName, string toDbName, string tableName, bool withReplace)
        {
            // REPLACE overwrites destination rows that share a key with incoming rows; INSERT
            // IGNORE keeps the existing rows and skips the incoming duplicates.
            var ignor = withReplace ? "REPLACE" : "INSERT IGNORE";

            return String.Format(@"
                {3} INTO `{1}`.`{2}` SELECT * FROM `{0}`.`{2}`;
            ", fromDbName, toDbName, tableName, ignor);
        }

        public static string GetChangeMyIdCommonSql(string dbName, string tableName, string idName, List<TableAndColumn> childTablesWithFkColumn = null)
        {
            // Each child entry adds an UPDATE that maps its column through tmpIds, so a child
            // holding old id A gets the same UUID that the parent row with id A received.
            var sbInt = new StringBuilder();
            if (childTablesWithFkColumn != null)
            {
                foreach (var item in childTablesWithFkColumn)
                {
                    sbInt.Append (String.Format(@"UPDATE `{0}`.`{1}` as t1
                                    JOIN `{0}`.tmpIds as ut1 on t1.{3} = ut1.{2}                
                                    SET t1.{3} = ut1.newId;", dbName, item.TableName, idName, item.ColumnName))
                                    .Append(Environment.NewLine);
                }
            }
              
            // Foreign key checks are off so the parent ids can change before the children are
            // updated. The transaction makes the id change and the child updates commit together.
            return String.Format(@"
                SET foreign_key_checks = 0;
                START TRANSACTION;

                DROP TABLE IF EXISTS `{0}`.tmpIds; CREATE TEMPORARY TABLE `{0}`.tmpIds AS (
                SELECT t1.{2}, ut1.newId FROM `{0}`.`{1}` as t1
                JOIN (SELECT uuid() as newId, {2} FROM `{0}`.`{1}`) as ut1 on t1.{2} = ut1.{2});

                UPDATE `{0}`.`{1}` as t1
                JOIN `{0}`.tmpIds as ut1 on t1.{2} = ut1.{2}                
                SET t1.{2} = ut1.newId;
                
                {3}

                COMMIT;
                SET foreign_key_checks = 1;
                ", dbName, tableName, idName, sbInt.ToString());

        }
        
    }
}
