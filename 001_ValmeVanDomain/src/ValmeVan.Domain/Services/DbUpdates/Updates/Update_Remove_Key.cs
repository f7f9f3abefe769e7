/*
 * Moves a MySQL schema off its old key columns (keyovd, keykli, keyorg, keyohrobj, keylistor,
 * keyaddr, keydoc, keyprim and similar) onto CHAR(36) Uid columns. Dependent tables first gain Uid
 * or ParentUid/ParentType columns, filled by joining on the old keys. Their indexes are then
 * rebuilt on the new columns, and the old keys are dropped. Execute runs one guarded block per
 * table, skipping any block whose old column or table is already gone, and reports progress
 * through the updating handler. Block order matters: each source table keeps its old key until
 * every later join that reads it has run, and mgo_uvd, whose keyovd gates the whole method, is
 * altered last.
 */
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using System;
using static ValmeVan.Domain.Services.DbUpdates.DbUpdatesService;

namespace ValmeVan.Domain.Services.DbUpdates.Updates
{
    /// <summary>
    /// A single IDbUpdate step with no fields. All state it works on lives in the database, plus
    /// the errors string that Execute receives and hands back.
    /// </summary>
    internal class Update_Remove_Key : IDbUpdate
    {
        /// <summary>
        /// Returns errors unchanged when there is nothing to do or every block succeeds. When an
        /// exception reaches the outer handler, it returns errors with one formatted line appended;
        /// nothing is rethrown. updating may be null. Each report is raised with a null sender and
        /// a message built from the table name, an optional step number and the class name, for
        /// example "mgo_doc 5 Update_Remove_Key". tranz is passed to the single-batch commands, but
        /// not to the SET statements or the statement-by-statement scripts.
        /// </summary>
        public string Execute(string errors, MySqlConnection cn, string database, EventHandler<UpdateInformation> updating, MySqlTransaction tranz)
        {
            try
            {
                // mgo_uvd.keyovd is dropped only by the final block, so while it exists at least
                // that block still has work to do. Once it is gone, the method returns errors
                // untouched, without changing any setting or table.
                if (!UpdateHelper.CheckColumnExists(DbTableName.mgo_uvd.ToString(), "keyovd", cn))
                    return errors;

                // Sent as one batch on cn without the transaction. Unique and foreign key checking
                // are turned off for this session, and InnoDB log flushing is relaxed with SET
                // GLOBAL, which affects the whole server and not just this connection. The
                // matching batch at the end of the try block sets all three values back to 1.
                new MySqlCommand(@"SET unique_checks = 0;
                                           SET foreign_key_checks = 0;
                                           SET GLOBAL innodb_flush_log_at_trx_commit = 0;", cn).ExecuteNonQuery();

                // For mgo_workers, the unique index mgo_workers_key is dropped and re-created on
                // (login, UidUvd) inside one ALTER, so the table is never left without it. keyovd
                // is then dropped in a second statement. No rows are changed here; the existing
                // UidUvd column is used as it stands.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_workers.ToString(), "keyovd", cn))
                {
                    // DeclaringType.Name of the running method gives the class name, so this
                    // reports "mgo_workers Update_Remove_Key".
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_workers.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // The statements in this batch run in order. If one fails, the rest of the
                    // batch is skipped and the exception goes to the outer catch. MySQL commits
                    // DDL implicitly, so an ALTER TABLE that already ran stays applied even though
                    // tranz is attached.
                    new MySqlCommand(@"
                        ALTER TABLE `mgo_workers`
	                        DROP INDEX `mgo_workers_key`,
	                        ADD UNIQUE INDEX `mgo_workers_key` (`login`, `UidUvd`);
                        
                        ALTER TABLE `mgo_workers`
	                                        DROP COLUMN `keyovd`;"
                        , cn, tranz).ExecuteNonQuery();
                }

                // Same pattern as mgo_workers: u_keydocset is rebuilt on (tip, UidUvd) in one
                // ALTER, and keyovd is dropped afterwards.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_docset.ToString(), "keyovd", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_docset.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"
                        ALTER TABLE `mgo_docset`
	                        DROP INDEX `u_keydocset`,
	                        ADD UNIQUE INDEX `u_keydocset` (`tip`, `UidUvd`);

                        ALTER TABLE `mgo_docset`
	                        DROP COLUMN `keyovd`;"
                        , cn, tranz).ExecuteNonQuery();
                }

                // Adds UidUvd with default '' and swaps Index_keyovd for Index_UidUvd. It then
                // copies mgo_uvd.UidUvd by matching KeyOvd against mgo_uvd.keyovd; rows with no
                // match keep ''. KeyOvd is dropped only after the UPDATE has read it.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_delete_history.ToString(), "KeyOvd", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_delete_history.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"ALTER TABLE `mgo_delete_history`
	                                            ADD COLUMN `UidUvd` CHAR(36) NOT NULL DEFAULT '' AFTER `DeleteData`,
	                                            DROP INDEX `Index_keyovd`,
	                                            ADD INDEX `Index_UidUvd` (`UidUvd`);
                                    
                                            UPDATE mgo_delete_history as dh
                                                INNER JOIN mgo_uvd as u ON u.keyovd =  dh.KeyOvd
                                                SET dh.UidUvd = u.UidUvd;

                                            ALTER TABLE `mgo_delete_history`
	                                        DROP COLUMN `KeyOvd`;", cn, tranz).ExecuteNonQuery();
                }

                // Each address row gets a parent by trying six tables in turn, matching keyaddr
                // against each table's own key. ParentType records which table matched: 1 mgo_uvd,
                // 2 mgo_ul, 3 mgo_uch, 4 mgo_kli, 5 mgo_kxo, 6 mgo_ohrobj. If a keyaddr value
                // matches in more than one table, the later UPDATE overwrites the earlier one. For
                // example, a row matching both mgo_ul and mgo_kli ends with ParentType 4 and the
                // UidKli value. Rows that match nothing keep ParentUid '' and are deleted before
                // u_keyaddr is re-created on (ParentUid, tip, dateot).
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_address.ToString(), "keyaddr", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_address.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    // Every statement ends with ';' and none has a semicolon inside a literal, so
                    // splitting on ';' yields exactly one statement per piece plus a blank tail.
                    var commands = @"ALTER TABLE `mgo_address`
	                                            DROP INDEX `u_keyaddr`;

                                            ALTER TABLE `mgo_address`
	                                            ADD COLUMN `ParentUid` CHAR(36) NOT NULL DEFAULT ''; 
                                            
                                            ALTER TABLE `mgo_address`
	                                            ADD COLUMN `ParentType` TINYINT NOT NULL DEFAULT '0';                                

                                            UPDATE mgo_address as a
                                                INNER JOIN mgo_uvd as u ON u.keyovd =  a.keyaddr
                                                SET a.ParentUid = u.UidUvd, ParentType = 1;

                                            UPDATE mgo_address as a
                                                INNER JOIN mgo_ul as u ON u.keyorg =  a.keyaddr
                                                SET a.ParentUid = u.UidUl, ParentType = 2;

                                            UPDATE mgo_address as a
                                                INNER JOIN mgo_uch as u ON u.keyuch =  a.keyaddr
                                                SET a.ParentUid = u.UidUch, ParentType = 3;

                                            UPDATE mgo_address as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keyaddr
                                                SET a.ParentUid = u.UidKli, ParentType = 4;

                                            UPDATE mgo_address as a
                                                INNER JOIN mgo_kxo as u ON u.keykxo =  a.keyaddr
                                                SET a.ParentUid = u.UidKxo, ParentType = 5;

                                            UPDATE mgo_address as a
                                                INNER JOIN mgo_ohrobj as u ON u.keyohrobj =  a.keyaddr
                                                SET a.ParentUid = u.UidOhrobj, ParentType = 6;

                                            DELETE FROM `mgo_address` 
                                                WHERE `ParentUid` = '' OR `ParentUid` IS NULL;

                                            ALTER TABLE `mgo_address`
	                                            ADD INDEX `u_keyaddr` (`ParentUid`, `tip`, `dateot`);

                                            ALTER TABLE `mgo_address`
	                                            DROP COLUMN `keyaddr`;";

                    // Gives 13 pieces: 12 statements and the whitespace left after the final ';'.
                    var amin_commands = commands.Split(';');
                    // A 1-based step number for progress messages. It also counts the blank tail,
                    // so the last report from this loop is step 13, which executes nothing.
                    int i = 1;
                    foreach (var command in amin_commands)
                    {
                        updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_address.ToString() + " " + i + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                        // Runs through ExecuteMysqlCommand without tranz. There is no per-step
                        // catch here, so a failing piece ends the whole run, and the earlier
                        // pieces stay applied.
                        ExecuteMysqlCommand(cn, command);
                        i++;
                    }
                }

                // Derives ParentUid/ParentType the same way as for mgo_address, except that
                // mgo_kli matches are taken only for the listed tipdoc values, with one UPDATE per
                // value. A row with an unlisted tipdoc gets no ParentType 4 link, and if no other
                // table matches it, it is deleted. Five old indexes are dropped first.
                // Index_datedoc, Index_datedo and Index_dt_status are re-created at the end, while
                // Index_7 and Index_4 are not.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_doc.ToString(), "keydoc", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_doc.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    var commands = @"ALTER TABLE `mgo_doc` DROP INDEX `Index_7`;

                                            ALTER TABLE `mgo_doc` DROP INDEX `Index_4`;

                                            ALTER TABLE `mgo_doc` DROP INDEX `Index_datedoc`;

                                            ALTER TABLE `mgo_doc` DROP INDEX `Index_datedo`;

                                            ALTER TABLE `mgo_doc` DROP INDEX `Index_dt_status`;

                                            ALTER TABLE `mgo_doc`
                                                ADD COLUMN `ParentUid` CHAR(36) NOT NULL DEFAULT ''; 
                                            
                                            ALTER TABLE `mgo_doc`
                                                ADD COLUMN `ParentType` TINYINT NOT NULL DEFAULT '0';                                

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_uvd as u ON u.keyovd =  a.keydoc
                                                SET a.ParentUid = u.UidUvd, ParentType = 1;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_ul as u ON u.keyorg =  a.keydoc
                                                SET a.ParentUid = u.UidUl, ParentType = 2;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_uch as u ON u.keyuch =  a.keydoc
                                                SET a.ParentUid = u.UidUch, ParentType = 3;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 11;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 14;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 15;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 16;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 17;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 24;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 35;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 40;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 48;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 55;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 58;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 205;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keydoc
                                                SET a.ParentUid = u.UidKli, ParentType = 4
                                                WHERE a.tipdoc = 217;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_kxo as u ON u.keykxo =  a.keydoc
                                                SET a.ParentUid = u.UidKxo, ParentType = 5;

                                            UPDATE mgo_doc as a
                                                INNER JOIN mgo_ohrobj as u ON u.keyohrobj =  a.keydoc
                                                SET a.ParentUid = u.UidOhrobj, ParentType = 6;

                                            DELETE FROM `mgo_doc` 
                                                WHERE `ParentUid` = '' OR `ParentUid` IS NULL;

                                            ALTER TABLE `mgo_doc`
	                                            DROP INDEX `mgo_doc_1key`,
	                                            ADD INDEX `Index_ParentUid` (`ParentUid`);

                                            ALTER TABLE `mgo_doc`
	                                            ADD INDEX `Index_tipdoc_doc_status` (`ParentUid`, `tipdoc`, `doc_status`);

                                            ALTER TABLE `mgo_doc`
                                                ADD INDEX `Index_nomdocstr` (`nomdocstr`);
                                    
                                            ALTER TABLE `mgo_doc`
                                                ADD INDEX `Index_datedoc` (`datedoc`);
                                    
                                            ALTER TABLE `mgo_doc`
                                                ADD INDEX `Index_datedo` (`datedo`);
                                    
                                            ALTER TABLE `mgo_doc`
                                                ADD INDEX `Index_dt_status` (`dt_status`);
                                 
                                            ALTER TABLE `mgo_doc`
                                                DROP COLUMN `keydoc`;";

                    // Splits into 34 pieces: 33 statements and a blank tail. The 33 statements are
                    // 5 index drops, 2 column adds, 18 UPDATEs, 1 DELETE and 7 closing ALTERs.
                    var amin_commands = commands.Split(';');
                    int i = 1;
                    foreach (var command in amin_commands)
                    {
                        // Any failure here is first judged by the piece's opening keyword. A
                        // failing ALTER is ignored and the loop moves on; an UPDATE or DELETE
                        // failure is rethrown to the outer catch. For example, if Index_7 no
                        // longer exists, step 1 throws, the error is dropped, and step 2 runs.
                        // This lets the script pass ALTERs that were already applied, such as a
                        // ParentUid column left over from an earlier partial run.
                        try
                        {
                            updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_doc.ToString() + " " + i + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));
                            ExecuteMysqlCommand(cn, command);
                        }
                        catch (Exception)
                        {
                            // TrimStart is needed because every piece after the first begins with
                            // the line break and indentation left after the previous ';'.
                            // StartsWith is case-sensitive, so only uppercase "ALTER" counts, and
                            // every ALTER in this script is written that way.
                            if (!command.TrimStart().StartsWith("ALTER")) throw;
                        }

                        // The counter advances whether a piece ran or had its failure ignored, so
                        // step numbers keep matching the script's statement order.
                        i++;
                    }
                }

                // Uses the same derivation as mgo_address, with a seventh source: mgo_kxo_or
                // matched through keylistor, tagged ParentType 7. Because that UPDATE runs last,
                // it overrides any earlier match. Unmatched rows are deleted. u_keyprim is then
                // rebuilt on (ParentUid, dateprim) in one ALTER, and keyprim is dropped last.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_prim.ToString(), "keyprim", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_prim.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    var commands = @"ALTER TABLE `mgo_prim`
	                                            ADD COLUMN `ParentUid` CHAR(36) NOT NULL DEFAULT ''; 
                                            
                                            ALTER TABLE `mgo_prim`
	                                            ADD COLUMN `ParentType` TINYINT NOT NULL DEFAULT '0';                                

                                            UPDATE mgo_prim as a
                                                INNER JOIN mgo_uvd as u ON u.keyovd =  a.keyprim
                                                SET a.ParentUid = u.UidUvd, ParentType = 1;

                                            UPDATE mgo_prim as a
                                                INNER JOIN mgo_ul as u ON u.keyorg =  a.keyprim
                                                SET a.ParentUid = u.UidUl, ParentType = 2;

                                            UPDATE mgo_prim as a
                                                INNER JOIN mgo_uch as u ON u.keyuch =  a.keyprim
                                                SET a.ParentUid = u.UidUch, ParentType = 3;

                                            UPDATE mgo_prim as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keyprim
                                                SET a.ParentUid = u.UidKli, ParentType = 4;

                                            UPDATE mgo_prim as a
                                                INNER JOIN mgo_kxo as u ON u.keykxo =  a.keyprim
                                                SET a.ParentUid = u.UidKxo, ParentType = 5;

                                            UPDATE mgo_prim as a
                                                INNER JOIN mgo_ohrobj as u ON u.keyohrobj = a.keyprim
                                                SET a.ParentUid = u.UidOhrobj, ParentType = 6;
                                            
                                            UPDATE mgo_prim as a
                                                INNER JOIN mgo_kxo_or as u ON u.keylistor = a.keyprim
                                                SET a.ParentUid = u.UidKxoor, ParentType = 7;

                                            DELETE FROM `mgo_prim` 
                                                WHERE `ParentUid` = '' OR `ParentUid` IS NULL;

                                            ALTER TABLE `mgo_prim`
	                                            DROP INDEX `u_keyprim`,
	                                            ADD INDEX `u_keyprim` (`ParentUid`, `dateprim`);

                                            ALTER TABLE `mgo_prim`
	                                            DROP COLUMN `keyprim`;";

                    // Gives 13 pieces: 12 statements (2 adds, 7 UPDATEs, 1 DELETE, 2 ALTERs) and
                    // the blank tail. Unlike the mgo_doc loop, there is no per-step catch, so a
                    // failing ALTER here ends the run too.
                    var amin_commands = commands.Split(';');
                    int i = 1;
                    foreach (var command in amin_commands)
                    {
                        updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_prim.ToString() + " " + i + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                        ExecuteMysqlCommand(cn, command);
                        i++;
                    }
                }

                // Adds a nullable UidKli and copies it from mgo_kli through keykli. Rows with no
                // match are kept with UidKli NULL rather than deleted. MySQL unique indexes allow
                // repeated NULLs, so these rows cannot collide in the rebuilt unique mgo_dk_key
                // (uidoc, UidKli). mgo_dk_2key is rebuilt as a non-unique index led by UidKli.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_dk.ToString(), "keykli", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_dk.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"ALTER TABLE `mgo_dk`
	                                            ADD COLUMN `UidKli` CHAR(36) NULL;

                                        UPDATE mgo_dk as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.keykli
                                                SET a.UidKli = u.UidKli;

                                          ALTER TABLE `mgo_dk`
                                                DROP INDEX `mgo_dk_key`,
	                                            ADD UNIQUE INDEX `mgo_dk_key` (`uidoc`, `UidKli`); 

                                          ALTER TABLE `mgo_dk`
                                                DROP INDEX `mgo_dk_2key`,
	                                            ADD INDEX `mgo_dk_2key` (`UidKli`, `datepp`, `kodkat`, `vidpp`); 
   
                                        ALTER TABLE `mgo_dk`
	                                        DROP COLUMN `keykli`;", cn, tranz).ExecuteNonQuery();


                }
               
                // Same pattern as mgo_dk, linked to mgo_ohrobj: UidOhrobj is filled through
                // keyohrobj and covered by the unique mgo_dh_key (uidoc, UidOhrobj). It has to run
                // before the mgo_ohrobj block drops keyohrobj.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_dh.ToString(), "keyohrobj", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_dh.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"ALTER TABLE `mgo_dh`
	                                            ADD COLUMN `UidOhrobj` CHAR(36) NULL;

                                        UPDATE mgo_dh as a
                                                INNER JOIN mgo_ohrobj as u ON u.keyohrobj =  a.keyohrobj
                                                SET a.UidOhrobj = u.UidOhrobj;

                                         ALTER TABLE `mgo_dh`
                                                DROP INDEX `mgo_dh_key`,
	                                            ADD UNIQUE INDEX `mgo_dh_key` (`uidoc`, `UidOhrobj`); 
    
                                        ALTER TABLE `mgo_dh`
	                                        DROP COLUMN `keyohrobj`;", cn, tranz).ExecuteNonQuery();
                }

                // Same pattern, linked to mgo_kxo_or: UidKxoor is filled through keylistor and
                // covered by the unique mgo_dg_key (uidoc, UidKxoor). It has to run before the
                // mgo_kxo_or block drops keylistor.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_dg.ToString(), "keylistor", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_dg.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"ALTER TABLE `mgo_dg`
	                                            ADD COLUMN `UidKxoor` CHAR(36) NULL;

                                        UPDATE mgo_dg as a
                                                INNER JOIN mgo_kxo_or as u ON u.keylistor =  a.keylistor
                                                SET a.UidKxoor = u.UidKxoor;

                                            ALTER TABLE `mgo_dg`
                                                DROP INDEX `mgo_dg_key`,
	                                            ADD UNIQUE INDEX `mgo_dg_key` (`uidoc`, `UidKxoor`); 
                                            
                                        ALTER TABLE `mgo_dg`
	                                        DROP COLUMN `keylistor`;", cn, tranz).ExecuteNonQuery();
                   

                }

                // Copies UidKli through kxo_keykli from mgo_kli, then drops four old columns and
                // makes UidUl NOT NULL DEFAULT '' in one ALTER. It comes after the mgo_address,
                // mgo_doc and mgo_prim blocks, which still join on mgo_kxo.keykxo, and before
                // mgo_kli loses keykli.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_kxo.ToString(), "keykxo", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_kxo.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(
                        @"ALTER TABLE `mgo_kxo`
	                                            ADD COLUMN `UidKli` CHAR(36) NULL; 

                                        UPDATE mgo_kxo as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.kxo_keykli
                                                SET a.UidKli = u.UidKli;
    
                                        ALTER TABLE `mgo_kxo`
	                                        DROP COLUMN `keykxo`,
                                            DROP COLUMN `keyorg`,
                                            DROP COLUMN `kodkxo`,
                                            DROP COLUMN `kxo_keykli`,
                                            CHANGE COLUMN `UidUl` `UidUl` CHAR(36) NOT NULL DEFAULT '';",
                        cn, tranz).ExecuteNonQuery();

                }

                // u_services is dropped in the same ALTER that adds UidOhrObj. Rows with no
                // mgo_ohrobj match are deleted before the unique index on (UidOhrObj, tip)
                // returns, because leftover '' values sharing a tip would break that index.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_services.ToString(), "keyobj", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_services.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(
                        @"ALTER TABLE `mgo_services`
                                                DROP INDEX `u_services`,
	                                            ADD COLUMN `UidOhrObj` CHAR(36) NOT NULL DEFAULT ''; 

                                        UPDATE mgo_services as s
                                                INNER JOIN mgo_ohrobj as o ON s.keyobj = o.keyohrobj
                                                SET s.UidOhrObj = o.UidOhrobj;

                                        DELETE FROM mgo_services
                                            WHERE `UidOhrObj` = '' OR `UidOhrObj` IS NULL;

                                        ALTER TABLE `mgo_services`                                            
	                                        ADD UNIQUE INDEX `u_services` (`UidOhrObj`, `tip`),
	                                        DROP COLUMN `keyobj`;"
                        , cn, tranz).ExecuteNonQuery();


                }

                // Copies no data. One ALTER makes UidUl NOT NULL DEFAULT '', rebuilds u_keynp over
                // (UidUl, kindgun_code) and drops keyorg.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_np.ToString(), "keyorg", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_np.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"ALTER TABLE `mgo_np`
                                            CHANGE COLUMN `UidUl` `UidUl` CHAR(36) NOT NULL DEFAULT '',
                                            DROP INDEX `u_keynp`,
	                                        ADD UNIQUE INDEX `u_keynp` (`UidUl`, `kindgun_code`),
	                                        DROP COLUMN `keyorg`;"
                        , cn, tranz).ExecuteNonQuery();
                    
                }

                // Checks for the table rather than a column: mgo_shotor is dropped entirely, so
                // later calls find no table and skip this block.
                if (UpdateHelper.CheckTableExists(DbTableName.mgo_shotor.ToString(), cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_shotor.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand("DROP TABLE " + DbTableName.mgo_shotor.ToString() + ";", cn, tranz).ExecuteNonQuery();

                }

                // Rows with an empty or NULL UidOhrobj are deleted first. After that, the column
                // can lose its default, become NOT NULL, move after UidOhror and carry the unique
                // (UidOhrobj, code_gun) index. The default is removed in its own ALTER before
                // CHANGE COLUMN. Both keyorg and keyohrobj are dropped, and this block is gated on
                // keyorg.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_ohrobj_or.ToString(), "keyorg", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_ohrobj_or.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(
                        @"DELETE FROM mgo_ohrobj_or
                                            WHERE `UidOhrobj` = '' OR `UidOhrobj` IS NULL;

                                          ALTER TABLE `mgo_ohrobj_or`
	                                        ALTER `UidOhrobj` DROP DEFAULT;
                                          ALTER TABLE `mgo_ohrobj_or`
	                                        CHANGE COLUMN `UidOhrobj` `UidOhrobj` CHAR(36) NOT NULL AFTER `UidOhror`,
                                            DROP INDEX `u_ohrobj_or`,
	                                        ADD UNIQUE INDEX `u_ohrobj_or` (`UidOhrobj`, `code_gun`),
	                                        DROP COLUMN `keyorg`,
                                            DROP COLUMN `keyohrobj`;",
                        cn, tranz).ExecuteNonQuery();
                }

                // Copies UidKli through ohr_keykli from mgo_kli, then drops five old columns and
                // makes UidUl NOT NULL DEFAULT ''. It runs after every block that joins on
                // mgo_ohrobj.keyohrobj: the three ParentUid derivations, mgo_dh and mgo_services.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_ohrobj.ToString(), "keyohrobj", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_ohrobj.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(
                        @"ALTER TABLE `mgo_ohrobj`
	                                            ADD COLUMN `UidKli` CHAR(36) NULL; 

                                        UPDATE mgo_ohrobj as a
                                                INNER JOIN mgo_kli as u ON u.keykli =  a.ohr_keykli
                                                SET a.UidKli = u.UidKli;
    
                                        ALTER TABLE `mgo_ohrobj`
	                                        DROP COLUMN `keyohrobj`,
                                            DROP COLUMN `keyorg`,
                                            DROP COLUMN `kodohrobj`,
                                            DROP COLUMN `keyohrobj_pre`,
                                            DROP COLUMN `ohr_keykli`,
                                            CHANGE COLUMN `UidUl` `UidUl` CHAR(36) NOT NULL DEFAULT '';", 
                        cn, tranz).ExecuteNonQuery();

                }

                // Only drops columns and tightens UidUl. By this point, the mgo_address, mgo_doc
                // and mgo_prim blocks have finished their joins on keyuch.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_uch.ToString(), "keyuch", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_uch.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"ALTER TABLE `mgo_uch`
	                                        DROP COLUMN `keyuch`,
                                            DROP COLUMN `koduch`,
                                            DROP COLUMN `keyorg`,
                                            CHANGE COLUMN `UidUl` `UidUl` CHAR(36) NOT NULL DEFAULT '';", cn, tranz).ExecuteNonQuery();

                }

                // Only drops columns and makes UidKxo NOT NULL DEFAULT ''. The blocks that join on
                // keylistor (mgo_prim's ParentType 7 step and mgo_dg) have already run.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_kxo_or.ToString(), "keylistor", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_kxo_or.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"ALTER TABLE `mgo_kxo_or`
	                                        DROP COLUMN `keylistor`,
                                            DROP COLUMN `kodlistor`,
                                            DROP COLUMN `keykxo`,
                                            DROP COLUMN `keyorg`,
                                            CHANGE COLUMN `UidKxo` `UidKxo` CHAR(36) NOT NULL DEFAULT '';", cn, tranz).ExecuteNonQuery();

                }

                // Adds three nullable Uid columns and fills each with its own join: nach_keykli
                // and voor_keykli against mgo_kli, and keyovdlicens against mgo_uvd. Columns with
                // no match stay NULL. The old columns are dropped only after all three UPDATEs.
                // UidUvd is then made NOT NULL DEFAULT '' and moved after UidUl. The gate column,
                // keyovd, is among the columns this block drops.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_ul.ToString(), "keyovd", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_ul.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"
                                        ALTER TABLE `mgo_ul`
	                                            ADD COLUMN `NachUidKli` CHAR(36) NULL,
                                                ADD COLUMN `VoorUidKli` CHAR(36) NULL,    
                                                ADD COLUMN `UidUvdlicens` CHAR(36) NULL;


                                        UPDATE mgo_ul as u
                                                INNER JOIN mgo_kli as k ON u.nach_keykli =  k.keykli
                                                SET u.NachUidKli = k.UidKli; 
                                        UPDATE mgo_ul as u
                                                INNER JOIN mgo_kli as k ON u.voor_keykli =  k.keykli
                                                SET u.VoorUidKli = k.UidKli;      
                                        UPDATE mgo_ul as u
                                                INNER JOIN mgo_uvd as k ON u.keyovdlicens =  k.keyovd
                                                SET u.UidUvdlicens = k.UidUvd;                                      


                                        ALTER TABLE `mgo_ul`
	                                        DROP COLUMN `keyovd`,
                                            DROP COLUMN `kodorg`,
                                            DROP COLUMN `keyorg`,
                                            DROP COLUMN `keyorg_pre`,
                                            DROP COLUMN `nach_keykli`,
                                            DROP COLUMN `voor_keykli`,
                                            DROP COLUMN `keyovdlicens`;   
    
                                          ALTER TABLE `mgo_ul`
	                                        CHANGE COLUMN `UidUvd` `UidUvd` CHAR(36) NOT NULL DEFAULT '' AFTER `UidUl`;", cn, tranz).ExecuteNonQuery();

                }

                // Dropped entirely, like mgo_shotor, and skipped once the table no longer exists.
                if (UpdateHelper.CheckTableExists(DbTableName.mgo_pp.ToString(), cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_pp.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand("DROP TABLE " + DbTableName.mgo_pp.ToString() + ";", cn, tranz).ExecuteNonQuery();

                }

                // Placed late because the mgo_dk, mgo_kxo, mgo_ohrobj and mgo_ul blocks and the
                // ParentUid derivations all read mgo_kli.keykli. UidUl is tightened, four indexes
                // are dropped, and then keyorg, kodkli and keykli are each dropped in a separate
                // ALTER.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_kli.ToString(), "keykli", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_kli.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"
                                        ALTER TABLE `mgo_kli`
	                                        CHANGE COLUMN `UidUl` `UidUl` CHAR(36) NOT NULL DEFAULT '';
                                        
                                        ALTER TABLE `mgo_kli`
	                                        DROP INDEX `u_keykli`,
	                                        DROP INDEX `mgo_k_2key`,
	                                        DROP INDEX `mgo_k_3key`,
	                                        DROP INDEX `mgo_k_4key`;

                                        ALTER TABLE `mgo_kli`
	                                        DROP COLUMN `keyorg`;

                                        ALTER TABLE `mgo_kli`
	                                        DROP COLUMN `kodkli`;

                                        ALTER TABLE `mgo_kli`
	                                        DROP COLUMN `keykli`;"
                        , cn, tranz).ExecuteNonQuery();

                }

                // Every block that reads mgo_uvd.keyovd (mgo_delete_history, mgo_address, mgo_doc,
                // mgo_prim, mgo_ul) has already run. Dropping keyovd here makes the check at the
                // top of Execute return early on later calls.
                if (UpdateHelper.CheckColumnExists(DbTableName.mgo_uvd.ToString(), "keyovd", cn))
                {
                    updating?.Invoke(null, new UpdateInformation(DbTableName.mgo_uvd.ToString() + " " + System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name));

                    new MySqlCommand(@"
                                        ALTER TABLE `mgo_uvd`
                                            DROP COLUMN `keyovd`,
                                            DROP COLUMN `kodovd`;", cn, tranz).ExecuteNonQuery();

                }

                // Sets back to 1 the three values changed at the start of the try block, again on
                // cn without the transaction. It is reached only when no exception has reached the
                // outer catch.
                new MySqlCommand(@"SET unique_checks = 1;
                                    SET foreign_key_checks = 1;
                                    SET GLOBAL innodb_flush_log_at_trx_commit = 1;", cn).ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // Appends a fixed prefix, ex.ToString() (exception type, message and stack trace)
                // and a line break. Blocks after the failing one do not run, and those before it
                // stay applied.
                errors += "Ошибка обновления: " + ex.ToString() + Environment.NewLine;
            }

            // Hands back the caller's errors text, with at most the single line added by the catch
            // above.
            return errors;
        }

        /// <summary>
        /// Ignores null, empty and whitespace-only pieces, such as the tail after a script's final
        /// ';'. Otherwise it runs the text as its own command on cn without a transaction, and any
        /// exception passes straight to the caller.
        /// </summary>
        private void ExecuteMysqlCommand(MySqlConnection cn, string command)
        {
            if (!string.IsNullOrWhiteSpace(command))
                new MySqlCommand(command, cn).ExecuteNonQuery();
        }

    }
}
