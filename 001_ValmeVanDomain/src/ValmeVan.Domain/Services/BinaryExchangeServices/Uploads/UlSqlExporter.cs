/*
 * Dumps the rows tied to one legal-entity id from a fixed sequence of tables into delimited files,
 * using MySQL SELECT ... INTO OUTFILE with one file per table named table_sessionKey.dmp. Each
 * step builds the path the database server writes to and runs the query through DatabaseHelper. It
 * then appends the table name to the returned list, appends a path under the application temp
 * folder to the caller's tmpFileNames, and reports progress through logAction. The steps run in
 * sequence with no error handling, so a failing query stops the rest and leaves the earlier files
 * and list entries in place.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.BinaryExchangeServices.Uploads
{
    public sealed class UlSqlExporter
    {
        /// <summary>
        /// tmpFileNames is mutated in place and gains 21 paths, while the returned list holds 20
        /// table names in export order; mgo_docset is the one table written but not returned.
        /// </summary>
        public static List<string> ExportUlData(Action<string> logAction, string sessionKey, Guid uidUl, List<string> tmpFileNames, string saveFolder, Guid uidUvd)
        {
            logAction("Выгрузка запущена...");
            var tableExportQueries = new List<string>(); // пути к файлам экспорта (дамп)
            // This folder is used only for the paths handed back in tmpFileNames; the database
            // writes to saveFolder or the uploads directory instead.
            var tmpFilePath = PathHelper.GetTmpApplicationPath();

            var mysqlTmpFolder = saveFolder; // Win указывается как c:\\webs\\.... уникальный идентификатор операции/сессии
            // On Windows the path is embedded in a MySQL string literal, where backslash is an
            // escape character, so each single backslash is doubled unless a doubled one is
            // already present; for example c:\webs\s1 becomes c:\\webs\\s1\\ once the next line
            // adds the trailing doubled separator, and Path.Combine then adds no separator of its
            // own.
            if (!mysqlTmpFolder.Contains("\\\\")) { mysqlTmpFolder = mysqlTmpFolder.Replace("\\", "\\\\"); }
            if (!mysqlTmpFolder.EndsWith("\\\\")) { mysqlTmpFolder += "\\\\"; }
            // On other platforms all escaping above is discarded and the raw saveFolder is used,
            // with Path.Combine supplying '/' separators.
            if (Path.DirectorySeparatorChar != '\\') { mysqlTmpFolder = saveFolder; } // не Windows: путь MySQL без экранирования \
            var table = "mgo_address";
            // The session key keeps runs apart: MySQL refuses to write INTO OUTFILE over an
            // existing file, so reusing a key for the same table makes the query fail.
            var outFile = table + "_" + sessionKey + ".dmp";
            var outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile); // позиция в mysql папки
            // The FROM clause comes from SqlGenerator.GetSelectForAllUlAddrDocPrim with "uni"; the
            // field and line terminators are the same literals in every query, so anything reading
            // these dumps must split on exactly these values.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " +
                                                  SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, table, "uni"));
            tableExportQueries.Add(table);
            // The list receives the temp-folder path rather than outputOhrobjFile, so the file
            // name matches the written file but the folder is a different one.
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile)); // для дальнейшей упаковки этого mysql временного файла, сохранения его в нужную папку, после сохранения файла его удалить
            logAction("Выгружено 30%");
            
            // mgo_docset
            table = "mgo_docset";
            outFile = table + "_" + sessionKey + ".dmp";
            // mgo_docset alone is written into the server uploads directory, without the backslash
            // escaping, and is filtered by uidUvd instead of uidUl.
            outputOhrobjFile = System.IO.Path.Combine(PathHelper.GetServerUploadsDir(), outFile); // позиция в mysql папки
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " where UidUvd = '" + uidUvd + "'");
            // Only tmpFileNames gets this entry; tableExportQueries is not updated for mgo_docset.
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 50%");
            
            table = "mgo_doc";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            // mgo_doc shares the address query builder, with the table name switching the
            // generated SELECT.
            string expsql = "select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " + SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, table, "uni");
            DatabaseHelper.ExecuteNonQueryCommand(expsql);
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 60%");
            
            table = "mgo_kli";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            // Tables holding their own UidUl column are filtered directly, with the Guid inserted
            // in its default string form inside quotes.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS n WHERE n.UidUl = '" + uidUl + "'");
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 70%");
            
            table = "mgo_kxo";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS n WHERE n.UidUl = '" + uidUl + "'");
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 75%");
            
            table = "mgo_uch";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS n WHERE n.UidUl = '" + uidUl + "'");
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 80%");
            
            // mgo_services
            table = "mgo_services";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            // mgo_services rows are chosen through the join to mgo_ohrobj, and only s.* is dumped,
            // so the file keeps the mgo_services column layout without the joined columns.
            DatabaseHelper.ExecuteNonQueryCommand("select s.* into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS s INNER JOIN mgo_ohrobj AS oo ON s.UidOhrobj = oo.UidOhrobj WHERE oo.UidUl = '" + uidUl + "'");
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 81%");
            
            // mgo_ohrobj
            table = "mgo_ohrobj";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS n WHERE n.UidUl = '" + uidUl + "'");
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 82%");
            
            table = "mgo_kxo_or";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            // mgo_kxo_or rows belong to the entity through their parent mgo_kxo row; ko.* keeps
            // only this table's columns.
            DatabaseHelper.ExecuteNonQueryCommand("select ko.* into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS ko INNER JOIN mgo_kxo AS k ON ko.UidKxo = k.UidKxo WHERE k.UidUl = '" + uidUl + "'"); //упдейт ук
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 83%");
            
            // mgo_dd
            table = "mgo_dd";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            // The document subtables dd, dg, dh, dk, po, docrekv and plata_doc all take their FROM
            // clause from SqlGenerator.GetSelectAllForUlSubdocs.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " + SqlGenerator.GetSelectAllForUlSubdocs(uidUl, table));
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 85%");
            
            // mgo_dg
            table = "mgo_dg";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " + SqlGenerator.GetSelectAllForUlSubdocs(uidUl, table));
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 86%");

            // mgo_dh
            table = "mgo_dh";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " + SqlGenerator.GetSelectAllForUlSubdocs(uidUl, table));
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 87%");

            // mgo_dk
            table = "mgo_dk";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " + SqlGenerator.GetSelectAllForUlSubdocs(uidUl, table));
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 88%");

            table = "mgo_po";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " + SqlGenerator.GetSelectAllForUlSubdocs(uidUl, table));
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 89%");

            table = "mgo_docrekv";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " + SqlGenerator.GetSelectAllForUlSubdocs(uidUl, table));
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 90%");

            
            table = "mgo_ohrobj_or";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            // Same join pattern as mgo_kxo_or, reaching the entity through the parent mgo_ohrobj
            // row.
            DatabaseHelper.ExecuteNonQueryCommand("select ko.* into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS ko INNER JOIN mgo_ohrobj AS k ON ko.UidOhrobj = k.UidOhrobj WHERE k.UidUl = '" + uidUl + "'"); //упдейт о
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 95%");
            
            table = "mgo_plata_doc";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + SqlGenerator.GetSelectAllForUlSubdocs(uidUl, table));
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 96%");
            
            table = "mgo_prim";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            // mgo_prim goes back to the address and document builder with the same "uni" argument.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' FROM " + SqlGenerator.GetSelectForAllUlAddrDocPrim(uidUl, table, "uni"));
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 98%");

            
            table = "mgo_np";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS n WHERE n.UidUl = '" + uidUl + "'");
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 99%");
            
            table = "mgo_add_history";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            // History tables also export rows whose UidUl is NULL, so entries tied to no entity go
            // into every export alongside this entity's own rows.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS n WHERE n.UidUl IS NULL OR n.UidUl = '" + uidUl + "'");
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 99.3%");
            
            table = "mgo_update_history";
            outFile = table + "_" + sessionKey + ".dmp";
            outputOhrobjFile = System.IO.Path.Combine(mysqlTmpFolder, outFile);
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + outputOhrobjFile + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator' from " + table + " AS n WHERE n.UidUl IS NULL OR n.UidUl = '" + uidUl + "'");
            tableExportQueries.Add(table);
            tmpFileNames.Add(Path.Combine(tmpFilePath, outFile));
            logAction("Выгружено 99.6%");
            
            // Progress percentages are fixed strings, not computed from the table count; the final
            // 100% is sent only after the last file has been written.
            logAction("Выгружено 100%");
            return tableExportQueries;
        }
    }
}
