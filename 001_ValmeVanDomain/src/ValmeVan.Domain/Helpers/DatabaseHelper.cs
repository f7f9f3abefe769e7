/*
 * Central MySQL access for the domain layer. Every connection is built by GetDc from the
 * "BellatorContext" config connection string; the password is always overwritten, and the static
 * DbPort and DbAddress replace port and server when set. GetMySqlConnection hands out the unopened
 * connection of a fresh context, and the Execute* helpers open it, run SQL and dispose it, unless
 * a caller passes its own connection for a batch. Other members read or rewrite the configured
 * server settings, probe whether the expected schema is reachable, build scripts, and run data
 * maintenance such as letter replacement and duplicate removal with progress reporting.
 */
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Entities;
using ValmeVan.Domain.Services;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Text;

namespace ValmeVan.Domain.Helpers
{
    public sealed class DatabaseHelper
    {
        /// <summary>
        /// Zero means no override; GetDc and the Is*Db checks then fall back to the configured
        /// port.
        /// </summary>
        public static uint DbPort { get; set; }
        /// <summary>
        /// Blank means keep the configured server; the value is shared by every connection built
        /// afterwards.
        /// </summary>
        public static string DbAddress { get; set; }

        /// <summary>
        /// Compares the effective port with a fixed constant. When DbPort is unset, it parses the
        /// port from a freshly built connection's string, which at that point carries the
        /// configured port.
        /// </summary>
        public static bool IsRegionalDb
        {
            get
            {
                uint port = DbPort;
                if (port == 0) port = new MySqlConnectionStringBuilder(GetMySqlConnection().ConnectionString).Port;
                return port == 11999;
            }
        }

        /// <summary>
        /// Same effective-port test as IsRegionalDb but against a different constant, so at most
        /// one of the two can be true.
        /// </summary>
        public static bool IsChopNouDb
        {
            get
            {
                uint port = DbPort;
                if (port == 0) port = new MySqlConnectionStringBuilder(GetMySqlConnection().ConnectionString).Port;
                return port == 11777;
            }
        }

        public static string MySqlBinDefaultPath
        {
            get
            {
                // The choice between the two bin folders rests only on IsRegionalDb, so changing
                // DbPort switches the path too.
                return IsRegionalDb ? "C:\\MYSQLRSPBALL\\bin" : "C:\\MYSQLRSPB\\bin";
            }
        }

        /// <summary>
        /// An empty cnString means the configured "BellatorContext" string is used; the returned
        /// context wraps a new, unopened connection.
        /// </summary>
        internal static BellatorContext GetDc(string cnString = "")
        {                        

            string p = "DB_PASSWORD_PLACEHOLDER";

            if (string.IsNullOrEmpty(cnString))
            {
                cnString = ConfigurationManager.ConnectionStrings["BellatorContext"].ConnectionString;
            }
            var builder = new MySqlConnectionStringBuilder(cnString);
            // The password from the parsed connection string is always replaced, whatever the
            // config holds.
            builder.Password = p;
            // Overrides are applied after parsing, so they win over the config; e.g. DbPort 5000
            // with a configured port of 6000 yields a connection to port 5000.
            if (DbPort != 0) builder.Port = DbPort;
            if (!string.IsNullOrWhiteSpace(DbAddress)) builder.Server = DbAddress;
            BellatorContext dc = new BellatorContext(new MySqlConnection(builder.ToString()));
            // The EF command timeout is in seconds, so 18000 lets a query run for up to five
            // hours.
            dc.Database.CommandTimeout = 18000;
            // With lazy loading off, navigation properties stay empty unless loaded explicitly,
            // e.g. with Include.
            dc.Configuration.LazyLoadingEnabled = false;
            return dc;
        }

        /// <summary>
        /// Returns true only if a connection opens and the schema 'valmevan' has columns for table
        /// mgo_uvd. Any failure, including an unreachable server or a missing table, is traced and
        /// yields false.
        /// </summary>
        public static bool CanConnectToDb()
        {
            bool result = false;
            try
            {
                using (var cn = GetMySqlConnection())
                {
                    cn.Open();
                    string count = new MySqlCommand(@"select count(*) from information_schema.columns where table_schema='valmevan' and table_name = 'mgo_uvd'", cn)
                        .ExecuteScalar()
                        .ToString();
                    if (int.Parse(count) > 0) result = true;
                }
            }
            catch (Exception ex)
            {   
                Trace.WriteLine(ex.ToString());
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Rewrites server and port in the exe's config file, but saves and reloads the section
        /// only when one of them differs, so repeated calls with the same values do not touch the
        /// file.
        /// </summary>
        public static void ChangeDbSettings(string databaseIp, uint databasePort)
        {
            var cfg = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);

            var builder = new MySqlConnectionStringBuilder(cfg.ConnectionStrings.ConnectionStrings["BellatorContext"].ConnectionString);
            bool isDbSettingsChanged = builder.Port != databasePort || builder.Server != databaseIp;
            builder.Port = databasePort;
            builder.Server = databaseIp;
            cfg.ConnectionStrings.ConnectionStrings["BellatorContext"].ConnectionString = builder.ToString();
            if (isDbSettingsChanged)
            {
                cfg.Save(ConfigurationSaveMode.Modified, true);
                // Refreshing drops the cached section, so later ConfigurationManager reads,
                // including those in GetDc, see the new values instead of the ones loaded earlier.
                ConfigurationManager.RefreshSection("connectionStrings");
            }
        }

        /// <summary>
        /// Reads the config only; the DbAddress and DbPort overrides are not reflected here or in
        /// GetDatabaseServerPort.
        /// </summary>
        public static string GetDatabaseServerAddress()
        {
            var builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["BellatorContext"].ConnectionString);
            return builder.Server;
        }

        public static uint GetDatabaseServerPort()
        {
            var builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["BellatorContext"].ConnectionString);
            return builder.Port;
        }

        public static void ClearResults(Guid protocolId)
        {
            // The Guid is bound as its default hyphenated string, so only rows whose protocol_id
            // holds that text form match.
            ExecuteNonQueryCommand(@"DELETE FROM mgo_results 
                                            WHERE 
                                            protocol_id=@protocolId",
                                   new List<MySqlParameter>() { new MySqlParameter("@protocolId", protocolId.ToString()) });
        }

        /// <summary>
        /// Выполняет замену букв ё в данных БД на е
        /// </summary>
        public static void ChangeLetter()
        {
            // The statements are sent as one batch on one connection. Each name column of both
            // tables is rewritten separately for lower and upper case, and the LIKE filters limit
            // the updates to rows that contain the letter.
            ExecuteNonQueryCommand(@"UPDATE mgo_kli SET f = REPLACE(f, 'ё', 'е') WHERE f like '%ё%';
                                     UPDATE mgo_kli SET i = REPLACE(i, 'ё', 'е') WHERE i like '%ё%';
                                     UPDATE mgo_kli SET o = REPLACE(o, 'ё', 'е') WHERE o like '%ё%';
                                     UPDATE mgo_kli SET f = REPLACE(f, 'Ё', 'Е') WHERE f like '%Ё%';
                                     UPDATE mgo_kli SET i = REPLACE(i, 'Ё', 'Е') WHERE i like '%Ё%';
                                     UPDATE mgo_kli SET o = REPLACE(o, 'Ё', 'Е') WHERE o like '%Ё%';
                                    
                                     UPDATE mgo_clients SET f = REPLACE(f, 'ё', 'е') WHERE f like '%ё%';
                                     UPDATE mgo_clients SET i = REPLACE(i, 'ё', 'е') WHERE i like '%ё%';
                                     UPDATE mgo_clients SET o = REPLACE(o, 'ё', 'е') WHERE o like '%ё%';
                                     UPDATE mgo_clients SET fk = REPLACE(fk, 'ё', 'е') WHERE fk like '%ё%';
                                     UPDATE mgo_clients SET ik = REPLACE(ik, 'ё', 'е') WHERE ik like '%ё%';
                                     UPDATE mgo_clients SET ok = REPLACE(ok, 'ё', 'е') WHERE ok like '%ё%';
                                     UPDATE mgo_clients SET f = REPLACE(f, 'Ё', 'Е') WHERE f like '%Ё%';
                                     UPDATE mgo_clients SET i = REPLACE(i, 'Ё', 'Е') WHERE i like '%Ё%';
                                     UPDATE mgo_clients SET o = REPLACE(o, 'Ё', 'Е') WHERE o like '%Ё%';
                                     UPDATE mgo_clients SET fk = REPLACE(fk, 'Ё', 'Е') WHERE fk like '%Ё%';
                                     UPDATE mgo_clients SET ik = REPLACE(ik, 'Ё', 'Е') WHERE ik like '%Ё%';
                                     UPDATE mgo_clients SET ok = REPLACE(ok, 'Ё', 'Е') WHERE ok like '%Ё%';");           
        }

        /// <summary>
        /// Lists column names via SHOW COLUMNS. Any error, such as a missing table, is swallowed
        /// and yields an empty or partial list instead of an exception.
        /// </summary>
        public static List<string> GetTableFields(string tableName, string dbName)
        {
            List<String> result = new List<string>();

            try
            {
                using (var cn = GetMySqlConnection())
                {
                    cn.Open();
                    var rdr = new MySqlCommand(String.Format("show columns from `{0}`.`{1}`", EscapeIdentifier(dbName), EscapeIdentifier(tableName)), cn).ExecuteReader();
                    while (rdr.Read())
                    {
                        result.Add(rdr.GetString("Field"));
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// Doubling backticks keeps a name inside its backtick quotes, e.g. a`b becomes a``b; null
        /// becomes an empty name.
        /// </summary>
        private static string EscapeIdentifier(string name)
        {
            return (name ?? "").Replace("`", "``");
        }

        /// <summary>
        /// The connection comes from a new context and is not opened; callers open and dispose it.
        /// </summary>
        internal static MySqlConnection GetMySqlConnection(string cnString = "")
        {
            return (MySqlConnection)GetDc(cnString).Database.Connection;
        }

        /// <summary>
        /// With cn null, a connection is opened here and disposed after all statements. A
        /// caller-supplied connection must already be open and stays open, and a ChangeDatabase on
        /// it persists after return. An empty list returns before any connection is made.
        /// </summary>
        internal static void ExecuteNonQueryCommand(List<string> sql, List<MySqlParameter> pars = null, string dbName = null, Action<string> logAction = null, MySqlConnection cn = null)
        {
            int total = sql.Count;
            if (total == 0) return;

            if (cn == null)
            {
                cn = GetMySqlConnection();
                cn.Open();
                using (cn)
                {                    
                    ExecuteNonQueryWithConnection(sql, pars, dbName, logAction, cn, total);
                }
            }
            else
            {
                ExecuteNonQueryWithConnection(sql, pars, dbName, logAction, cn, total);
            }

            
        }

        private static void ExecuteNonQueryWithConnection(List<string> sql, List<MySqlParameter> pars, string dbName, Action<string> logAction, MySqlConnection cn, int total)
        {
            if (dbName != null)
            {
                cn.ChangeDatabase(dbName);
            }

            // The counter advances for blank entries too, so messages stay aligned with list
            // positions; e.g. the third entry reports "3 из 5" even if entry 2 was empty.
            int i = 1;
            foreach (string s in sql)
            {
                if (logAction != null) logAction(String.Format("Выполнение {0} команды из {1}", i, total));
                if (!string.IsNullOrWhiteSpace(s))
                {
                    MySqlCommand cmd = new MySqlCommand(s, cn);
                    if (pars != null)
                    {
                        // The same parameter list is attached to every statement, so all
                        // statements in a batch share parameter names and values.
                        cmd.Parameters.AddRange(pars.ToArray());
                    }
                    cmd.ExecuteNonQuery();
                }
                i++;
            }
        }

        /// <summary>
        /// Single-statement form without progress logging.
        /// </summary>
        internal static void ExecuteNonQueryCommand(string sql, List<MySqlParameter> pars = null, string dbName = null, MySqlConnection cn = null)
        {            
            ExecuteNonQueryCommand(new List<string>() { sql }, pars, dbName, null, cn);
        }

        /// <summary>
        /// Opens its own connection and returns the raw scalar, so a query with no rows gives null
        /// and a SQL NULL gives DBNull.
        /// </summary>
        internal static object ExecuteScalarCommand(string sql, List<MySqlParameter> pars = null)
        {
            object result = null;
            using (var cn = GetMySqlConnection())
            {
                cn.Open();
                MySqlCommand cmd = new MySqlCommand(sql, cn);
                if (pars != null)
                {
                    cmd.Parameters.AddRange(pars.ToArray());
                }
                result = cmd.ExecuteScalar();
            }
            return result;
        }

        /// <summary>
        /// Collects only the first column of each row, read as a string.
        /// </summary>
        public static List<string> ExecuteReaderCommand(string sql, List<MySqlParameter> pars = null)
        {
            var result = new List<string>();
            using (var cn = GetMySqlConnection())
            {
                cn.Open();
                MySqlCommand cmd = new MySqlCommand(sql, cn);
                if (pars != null)
                {
                    cmd.Parameters.AddRange(pars.ToArray());
                }
                var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    result.Add(reader.GetString(0));
                }
            }
            return result;
        }

        public static string GetCreateDatabaseScript(string dbName)
        {
            // IF NOT EXISTS makes the script rerunnable. The cp1251 default sits in a MySQL
            // version-conditional comment, which MySQL executes and other parsers skip as a
            // comment.
            return String.Format(@"CREATE DATABASE IF NOT EXISTS `{0}` /*!40100 DEFAULT CHARACTER SET cp1251 */;", EscapeIdentifier(dbName));
        }

        /// <summary>
        /// The connection is opened for the helper and disposed once the script string has been
        /// built, so the helper has a live connection only during this call.
        /// </summary>
        public static string GetDatabaseTablesScript()
        {
            MySqlHelper mySqlHelper = new MySqlHelper();
            using (var cn = GetMySqlConnection())
            {
                cn.Open();
                return mySqlHelper.GetDatabaseTablesScript(cn);
            }
        }

        public static DateTime GetCurrentDateTimeFromDb()
        {
            // Uses the server clock rather than the local one, so times agree across clients of
            // the same database.
            return (DateTime)ExecuteScalarCommand("select now()");
        }

        /// <summary>
        /// Exact, case-sensitive lookup from table name to uid column. Unknown names return an
        /// empty string; e.g. "mgo_kli" gives "UidKli" but "MGO_KLI" gives "".
        /// </summary>
        public static string GetTableUidField(string tableName)
        {
            string result = "";
            if (tableName == "mgo_doc")
                result = "uidoc";
            if (tableName == "mgo_address")
                result = "UidAddr";
            if (tableName == "mgo_clients")
                result = "UidClient";
            if (tableName == "mgo_dd")
                result = "uid";
            if (tableName == "mgo_dg")
                result = "uid";
            if (tableName == "mgo_dh")
                result = "uid";
            if (tableName == "mgo_dk")
                result = "uid";
            if (tableName == "mgo_docrekv")
                result = "uidoc";
            if (tableName == "mgo_docset")
                result = "UidDocset";
            if (tableName == "mgo_kli")
                result = "UidKli";
            if (tableName == "mgo_kxo")
                result = "UidKxo";
            if (tableName == "mgo_kxo_or")
                result = "UidKxoor";
            if (tableName == "mgo_np")
                result = "UidNp";
            if (tableName == "mgo_ohrobj")
                result = "UidOhrobj";
            if (tableName == "mgo_ohrobj_or")
                result = "UidOhror";
            if (tableName == "mgo_plata_doc")
                result = "uid";
            if (tableName == "mgo_po")
                result = "uidoc";
            if (tableName == "mgo_prim")
                result = "UidPrim";
            if (tableName == "mgo_results")
                result = "UidResult";
            if (tableName == "mgo_services")
                result = "UidServ";
            if (tableName == "mgo_uch")
                result = "UidUch";
            if (tableName == "mgo_ul")
                result = "UidUl";
            if (tableName == "mgo_uvd")
                result = "UidUvd";
            if (tableName == "mgo_workers")
                result = "uid";
            return result;
        }

        /// <summary>
        /// Each statement from DuplicatesRemover runs on its own connection, and statusAlert is
        /// called after each one with a dot string; statusAlert must not be null.
        /// </summary>
        public static void RemoveDuplicatesInChop(string chopId, Action<string> statusAlert)
        {
            var sqls = DuplicatesRemover.GetSqlsForChop(chopId);

            foreach (var sql in sqls)
            {
                DatabaseHelper.ExecuteNonQueryCommand(sql);
                statusAlert(RefreshState());
            }
        }

        /// <summary>
        /// Shared across all calls, so the dot animation continues from where the previous run left
        /// off.
        /// </summary>
        private static int _points = 0;
        /// <summary>
        /// Returns _points dots, then advances by 3 and resets after passing 12: successive calls
        /// give 0, 3, 6, 9, 12 and 15 dots, then 0 again.
        /// </summary>
        private static string RefreshState()
        {
            var sPoint = "";
            for (int i = 0; i < _points; i++)
            {
                sPoint += ".";
            }

            if (_points > 12)
            {
                _points = 0;
            }
            else
            {
                _points += 3;
            }

            return sPoint;
        }
    }
}
