/*
 * Dumps every row tied to one UidUvd into per-table files, running a MySQL SELECT ... INTO OUTFILE
 * for each table in a fixed order and recording each file's path for the caller. Each statement
 * writes under PathHelper.GetServerUploadsDir(), but the path recorded in tmpFileNames is built
 * from PathHelper.GetTmpApplicationPath(), so both must resolve to the same folder for the
 * database server and for this process. Tables without their own UidUvd filter are reached through
 * joins on mgo_ul, mgo_ohrobj, mgo_kxo or mgo_results, or through FROM clauses built by
 * SqlGenerator. Progress is reported through logAction after each table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.FileExchangeServices.Uploads;

namespace ValmeVan.Domain.Services.BinaryExchangeServices.Uploads {
    /// <summary>
    /// Holds one static method and no fields, so each call depends only on its arguments and the
    /// database.
    /// </summary>
    internal sealed class UvdSqlExporter {
        /// <summary>
        /// tmpFileNames is appended to, never cleared, and gains one path per exported table, in
        /// export order. If a statement throws, the list holds only the tables finished before it,
        /// and dumps already written stay on disk. logAction is invoked directly after each table,
        /// so it must be non-null.
        /// </summary>
        public static void ExportUvdData(Action<string> logAction, string sessionKey, mgo_uvd bellator, List<string> tmpFileNames) {
            logAction("Выгрузка запущена...");
            //директория временных файлов приложения
            var tmpAppDir = PathHelper.GetTmpApplicationPath();

            #region mgo_uvd

            //Выгружаем в temp
            const string tableName = "mgo_uvd";
            // The file name is the table name, an underscore and the session key. For example,
            // table mgo_uvd with sessionKey "s1" gives mgo_uvd_s1.dmp. MySQL refuses INTO OUTFILE
            // when the target file already exists, so a session key reused while earlier dumps
            // remain makes the export fail at this first statement.
            var fileName = tableName + "_" + sessionKey + ".dmp";
            var fullPath = Path.Combine(PathHelper.GetServerUploadsDir(), fileName);

            // After the C# escape, MySQL receives '\terminator' and '\nerminator' and reads the
            // backslash sequences as escapes. Each field therefore ends with a tab followed by
            // "erminator", and each row with a newline followed by "erminator"; whatever reads
            // these dumps must split on exactly these sequences. Every later statement uses the
            // same terminators.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName + " where UidUvd = '" + bellator.UidUvd + "'");
            // This check runs only once, after the first dump. If the file the server just wrote
            // is not visible under the application temp folder, the two folders are not the same
            // place on this machine and no recorded path could be opened. The method then throws
            // before anything is added to tmpFileNames.
            if (!File.Exists(Path.Combine(tmpAppDir, fileName))) {
                throw new Exception("Программа установлена в нестандартный каталог либо запущена не с сервера.");
            }

            // The recorded path points into the temp folder rather than at fullPath, because that
            // is where this process sees the file.
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName));

            #endregion

            #region mgo_docset

            //Выгружаем в temp
            const string tableName2 = "mgo_docset";
            // mgo_docset is filtered by its own UidUvd column, like mgo_uvd, mgo_workers,
            // mgo_ohrobj_other, mgo_ul, mgo_results and mgo_notifications.
            var fileName2 = tableName2 + "_" + sessionKey + ".dmp";
            var fullPath2 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName2);

            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath2 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName2 + " where UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName2));

            #endregion

            // The percentages are fixed labels, not derived from row counts or table sizes, so
            // they advance unevenly (10%, 20%, 50%) whatever the data.
            logAction("Выгружено 5%");

            #region mgo_workers

            //Выгружаем в temp
            const string tableName3 = "mgo_workers";
            var fileName3 = tableName3 + "_" + sessionKey + ".dmp";
            var fullPath3 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName3);

            //Все кто не админ
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath3 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName3 + " where UidUvd = '" + bellator.UidUvd + "'" +
                                                  " AND login <> 'admin'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName3));

            #endregion

            logAction("Выгружено 10%");

            #region mgo_ohrobj_other

            //Выгружаем в temp
            const string tableName4 = "mgo_ohrobj_other";
            var fileName4 = tableName4 + "_" + sessionKey + ".dmp";
            var fullPath4 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName4);

            // No later statement is followed by an existence check. A missing file is noticed only
            // by whatever reads tmpFileNames.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath4 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName4 + " where UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName4));

            #endregion

            logAction("Выгружено 20%");

            #region mgo_address

            //Выгружаем в temp
            const string tableName5 = "mgo_address";
            var fileName5 = tableName5 + "_" + sessionKey + ".dmp";
            var fullPath5 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName5);

            // The text after FROM comes from SqlGenerator.GetSelectForAllUvdAddrDocPrim, built
            // from the UidUvd and the table name. The same helper serves mgo_doc and mgo_prim.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath5 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectForAllUvdAddrDocPrim(bellator.UidUvd, tableName5));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName5));

            #endregion

            logAction("Выгружено 50%");

            #region mgo_doc

            //Выгружаем в temp
            const string tableName6 = "mgo_doc";
            var fileName6 = tableName6 + "_" + sessionKey + ".dmp";
            var fullPath6 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName6);

            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath6 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectForAllUvdAddrDocPrim(bellator.UidUvd, tableName6));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName6));

            #endregion

            logAction("Выгружено 60%");


            #region mgo_ul

            const string tableName7 = "mgo_ul";
            var fileName7 = tableName7 + "_" + sessionKey + ".dmp";
            var fullPath7 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName7);

            // mgo_ul is filtered directly by UidUvd. mgo_kli, mgo_kxo, mgo_uch, mgo_ohrobj and
            // mgo_np are matched through mgo_ul.UidUl instead of a column of their own.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath7 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName7 + " where UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName7));

            #endregion

            logAction("Выгружено 65%");

            #region mgo_kli

            //Выгружаем в temp
            const string tableName8 = "mgo_kli";
            var fileName8 = tableName8 + "_" + sessionKey + ".dmp";
            var fullPath8 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName8);

            // Selecting n.* keeps only mgo_kli columns, so the dump has the table's own column
            // layout even though mgo_ul and mgo_uvd are joined in. A mgo_kli row is written once
            // for each joined row that matches.
            DatabaseHelper.ExecuteNonQueryCommand("select n.* into outfile '" + fullPath8 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName8 + " AS n INNER JOIN mgo_ul AS u ON n.UidUl = u.UidUl INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName8));

            #endregion

            logAction("Выгружено 70%");

            #region mgo_kxo

            //Выгружаем в temp
            const string tableName9 = "mgo_kxo";
            var fileName9 = tableName9 + "_" + sessionKey + ".dmp";
            var fullPath9 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName9);

            // mgo_kxo uses the same mgo_ul join, which also links mgo_kxo_or to this UidUvd
            // further down.
            DatabaseHelper.ExecuteNonQueryCommand("select n.* into outfile '" + fullPath9 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName9 + " AS n INNER JOIN mgo_ul AS u ON n.UidUl = u.UidUl INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName9));

            #endregion

            logAction("Выгружено 75%");

            #region mgo_uch

            //Выгружаем в temp
            const string tableName10 = "mgo_uch";
            var fileName10 = tableName10 + "_" + sessionKey + ".dmp";
            var fullPath10 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName10);

            // Same join pattern as mgo_kli, restricted to mgo_uch columns through n.*.
            DatabaseHelper.ExecuteNonQueryCommand("select n.* into outfile '" + fullPath10 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName10 + " AS n INNER JOIN mgo_ul AS u ON n.UidUl = u.UidUl INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName10));

            #endregion

            logAction("Выгружено 80%");

            #region mgo_services

            //Выгружаем в temp
            const string tableName111 = "mgo_services";
            var fileName111 = tableName111 + "_" + sessionKey + ".dmp";
            var fullPath111 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName111);

            // mgo_services is linked two steps away: service to mgo_ohrobj by UidOhrobj, then
            // mgo_ohrobj to mgo_ul, then to mgo_uvd. Every query reads the live tables, so dumping
            // services before mgo_ohrobj does not change the result.
            DatabaseHelper.ExecuteNonQueryCommand("select s.* into outfile '" + fullPath111 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName111 + " AS s INNER JOIN mgo_ohrobj AS oo ON s.UidOhrobj = oo.UidOhrobj INNER JOIN mgo_ul AS u ON oo.UidUl = u.UidUl INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName111));

            #endregion

            logAction("Выгружено 81%");


            #region mgo_ohrobj

            //Выгружаем в temp
            const string tableName11 = "mgo_ohrobj";
            var fileName11 = tableName11 + "_" + sessionKey + ".dmp";
            var fullPath11 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName11);

            // This mgo_ohrobj dump covers the rows that the mgo_services and mgo_ohrobj_or joins
            // pass through.
            DatabaseHelper.ExecuteNonQueryCommand("select n.* into outfile '" + fullPath11 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName11 + " AS n INNER JOIN mgo_ul AS u ON n.UidUl = u.UidUl INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName11));

            #endregion

            logAction("Выгружено 82%");
            #region mgo_kxo_or

            //Выгружаем в temp
            const string tableName12 = "mgo_kxo_or";
            var fileName12 = tableName12 + "_" + sessionKey + ".dmp";
            var fullPath12 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName12);

            // mgo_kxo_or reaches the UidUvd through its parent mgo_kxo row and that row's mgo_ul.
            // Only the mgo_kxo_or columns (ko.*) are written.
            DatabaseHelper.ExecuteNonQueryCommand("select ko.* into outfile '" + fullPath12 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName12 + " AS ko INNER JOIN mgo_kxo AS k ON ko.UidKxo = k.UidKxo INNER JOIN mgo_ul AS u ON k.UidUl = u.UidUl INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName12));

            #endregion

            logAction("Выгружено 83%");

            #region mgo_dd

            //Выгружаем в temp
            const string tableName13 = "mgo_dd";
            var fileName13 = tableName13 + "_" + sessionKey + ".dmp";
            var fullPath13 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName13);

            // The text after FROM comes from SqlGenerator.GetSelectAllForUvdSubdocs with the
            // UidUvd and table name. The same helper serves mgo_dg, mgo_dh, mgo_dk, mgo_po,
            // mgo_docrekv and mgo_plata_doc.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath13 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectAllForUvdSubdocs(bellator.UidUvd, tableName13));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName13));

            #endregion

            logAction("Выгружено 85%");

            #region mgo_dg

            //Выгружаем в temp
            const string tableName14 = "mgo_dg";
            var fileName14 = tableName14 + "_" + sessionKey + ".dmp";
            var fullPath14 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName14);

            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath14 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectAllForUvdSubdocs(bellator.UidUvd, tableName14));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName14));

            #endregion

            logAction("Выгружено 86%");

            #region mgo_dh

            //Выгружаем в temp
            const string tableName15 = "mgo_dh";
            var fileName15 = tableName15 + "_" + sessionKey + ".dmp";
            var fullPath15 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName15);

            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath15 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectAllForUvdSubdocs(bellator.UidUvd, tableName15));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName15));

            #endregion

            logAction("Выгружено 87%");


            #region mgo_dk

            //Выгружаем в temp
            const string tableName16 = "mgo_dk";
            var fileName16 = tableName16 + "_" + sessionKey + ".dmp";
            var fullPath16 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName16);

            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath16 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectAllForUvdSubdocs(bellator.UidUvd, tableName16));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName16));

            #endregion

            logAction("Выгружено 88%");

            #region mgo_po

            //Выгружаем в temp
            const string tableName17 = "mgo_po";
            var fileName17 = tableName17 + "_" + sessionKey + ".dmp";
            var fullPath17 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName17);

            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath17 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectAllForUvdSubdocs(bellator.UidUvd, tableName17));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName17));

            #endregion

            logAction("Выгружено 89%");

            #region mgo_docrekv

            //Выгружаем в temp
            const string tableName18 = "mgo_docrekv";
            var fileName18 = tableName18 + "_" + sessionKey + ".dmp";
            var fullPath18 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName18);

            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath18 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectAllForUvdSubdocs(bellator.UidUvd, tableName18));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName18));

            #endregion

            logAction("Выгружено 90%");

            #region mgo_ohrobj_or

            //Выгружаем в temp
            const string tableName20 = "mgo_ohrobj_or";
            var fileName20 = tableName20 + "_" + sessionKey + ".dmp";
            var fullPath20 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName20);

            // mgo_ohrobj_or reaches the UidUvd through mgo_ohrobj and then mgo_ul, mirroring the
            // mgo_kxo_or query.
            DatabaseHelper.ExecuteNonQueryCommand("select ko.* into outfile '" + fullPath20 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName20 + " AS ko INNER JOIN mgo_ohrobj AS k ON ko.UidOhrobj = k.UidOhrobj INNER JOIN mgo_ul AS u ON k.UidUl = u.UidUl INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName20));

            #endregion

            logAction("Выгружено 95%");

            #region mgo_plata_doc

            //Выгружаем в temp
            const string tableName21 = "mgo_plata_doc";
            var fileName21 = tableName21 + "_" + sessionKey + ".dmp";
            var fullPath21 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName21);

            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath21 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectAllForUvdSubdocs(bellator.UidUvd, tableName21));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName21));

            #endregion

            logAction("Выгружено 96%");


            #region mgo_prim

            //Выгружаем в temp
            const string tableName22 = "mgo_prim";
            var fileName22 = tableName22 + "_" + sessionKey + ".dmp";
            var fullPath22 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName22);

            // mgo_prim uses the same FROM builder as mgo_address and mgo_doc.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath22 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " FROM " + SqlGenerator.GetSelectForAllUvdAddrDocPrim(bellator.UidUvd, tableName22));
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName22));

            #endregion

            logAction("Выгружено 98%");

            #region mgo_np

            //Выгружаем в temp
            const string tableName24 = "mgo_np";
            var fileName24 = tableName24 + "_" + sessionKey + ".dmp";
            var fullPath24 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName24);

            // mgo_np uses the same mgo_ul join as mgo_kli, writing only its own columns.
            DatabaseHelper.ExecuteNonQueryCommand("select n.* into outfile '" + fullPath24 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName24 + " AS n INNER JOIN mgo_ul AS u ON n.UidUl = u.UidUl INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName24));

            #endregion

            logAction("Выгружено 99%");

            #region mgo_clients

            //Выгружаем в temp
            const string tableName25 = "mgo_clients";
            var fileName25 = tableName25 + "_" + sessionKey + ".dmp";
            var fullPath25 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName25);

            // mgo_clients is the only table matched through mgo_results. DISTINCT is needed
            // because a client with several results for this UidUvd would otherwise be written
            // once per result; for example, one client with three results yields one line instead
            // of three.
            DatabaseHelper.ExecuteNonQueryCommand("select distinct n.* into outfile '" + fullPath25 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName25 + " AS n INNER JOIN mgo_results AS u ON n.UidClient = u.UidClient INNER JOIN mgo_uvd AS uvd ON u.UidUvd = uvd.UidUvd where uvd.UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName25));

            #endregion

            logAction("Выгружено 99,3%");

            #region mgo_results

            //Выгружаем в temp
            const string tableName26 = "mgo_results";
            var fileName26 = tableName26 + "_" + sessionKey + ".dmp";
            var fullPath26 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName26);

            // mgo_results is filtered directly by its UidUvd column.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath26 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName26 + " where UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName26));

            #endregion

            logAction("Выгружено 99,5%");

            #region mgo_notifications

            //Выгружаем в temp
            const string tableName27 = "mgo_notifications";
            var fileName27 = tableName27 + "_" + sessionKey + ".dmp";
            var fullPath27 = Path.Combine(PathHelper.GetServerUploadsDir(), fileName27);

            // mgo_notifications is the last table dumped, filtered directly by UidUvd.
            DatabaseHelper.ExecuteNonQueryCommand("select * into outfile '" + fullPath27 + "' FIELDS TERMINATED BY '\\terminator' LINES TERMINATED BY '\\nerminator'" +
                                                  " from " + tableName27 + " where UidUvd = '" + bellator.UidUvd + "'");
            tmpFileNames.Add(Path.Combine(tmpAppDir, fileName27));

            #endregion

            logAction("Выгружено 99,9%");

            // Reaching this message means every statement ran, and tmpFileNames now holds 26 more
            // paths than before the call.
            logAction("Выгружено 100%");
        }
    }
}
