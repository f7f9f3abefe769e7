using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.FileExchangeServices;

namespace ValmeVan.Tests.Exchange
{
    /// <summary>
    /// Two installations on one MariaDB: the program always works in `valmevan`; the other installation's tables wait
    /// in their own database and are swapped in (RENAME TABLE) when the test acts as that installation.
    /// The folders are arranged the way the code expects a server install: the MySQL files folder (ServerUploads)
    /// is the application's temporary folder.
    /// </summary>
    public static class Installations
    {
        public static readonly string FilesDir = Path.Combine(Path.GetTempPath(), "xchg-tests-" + Environment.UserName);

        static Installations()
        {
            ExchangeMappingConfig.Configure(); // как при запуске службы
            string tmp = PathHelper.GetTmpApplicationPath();
            string serverUploads = Path.Combine(PathHelper.GetApplicationPath(), "Data", "ServerUploads");
            if (!IsLinkTo(serverUploads, tmp))
            {
                if (Directory.Exists(serverUploads)) Directory.Delete(serverUploads, true);
                Directory.CreateDirectory(Path.GetDirectoryName(serverUploads));
                Process.Start("ln", "-sfn \"" + tmp + "\" \"" + serverUploads + "\"").WaitForExit();
            }
            Directory.CreateDirectory(FilesDir);
        }

        private static bool IsLinkTo(string link, string target)
        {
            // ссылка прошлого запуска могла остаться на временную папку с другим TMPDIR
            var readlink = Process.Start(new ProcessStartInfo("readlink", "\"" + link + "\"") { RedirectStandardOutput = true, UseShellExecute = false });
            return readlink.StandardOutput.ReadToEnd().Trim() == target;
        }

        /// <summary>
        /// A fresh database for each of the given installations; `valmevan` ends up as the first one
        /// </summary>
        public static void CreateFresh(params string[] others)
        {
            foreach (var other in others)
            {
                TestDatabase.Recreate();
                Exec("DROP DATABASE IF EXISTS `" + other + "`; CREATE DATABASE `" + other + "` DEFAULT CHARACTER SET cp1251");
                MoveTables("valmevan", other);
            }
            TestDatabase.Recreate();
        }

        /// <summary>
        /// Exchanges the tables of `valmevan` and of the other installation's database
        /// </summary>
        public static void Swap(string other)
        {
            Exec("DROP DATABASE IF EXISTS xchg_swap; CREATE DATABASE xchg_swap DEFAULT CHARACTER SET cp1251");
            MoveTables("valmevan", "xchg_swap");
            MoveTables(other, "valmevan");
            MoveTables("xchg_swap", other);
        }

        private static void MoveTables(string from, string to)
        {
            var pairs = new List<string>();
            using (var cn = new MySqlConnection(TestDatabase.ConnectionString("mysql")))
            {
                cn.Open();
                var cmd = new MySqlCommand("SELECT table_name FROM information_schema.tables WHERE table_schema = @db AND table_type = 'BASE TABLE'", cn);
                cmd.Parameters.AddWithValue("@db", from);
                using (var r = cmd.ExecuteReader())
                    while (r.Read()) pairs.Add(string.Format("`{0}`.`{2}` TO `{1}`.`{2}`", from, to, r.GetString(0)));
            }
            if (pairs.Count > 0) Exec("RENAME TABLE " + string.Join(", ", pairs));
        }

        public static void Exec(string sql)
        {
            using (var cn = new MySqlConnection(TestDatabase.ConnectionString("mysql")))
            {
                cn.Open();
                new MySqlCommand(sql, cn).ExecuteNonQuery();
            }
        }

        public static void AddUvd(Guid uidUvd, string name)
        {
            TestDatabase.Execute(string.Format("INSERT INTO mgo_uvd (UidUvd, name_uvd, name_ao, prog_ver, region) VALUES ('{0}', '{1}', 'ГУ', '7.40', '77')", uidUvd, name));
        }

        public static void AddOrg(Guid uidUl, Guid uidUvd, string name, string ogrn, bool isSynced, DateTime? anotherDbUploadDateTime = null)
        {
            TestDatabase.Execute(string.Format(
                "INSERT INTO mgo_ul (UidUl, UidUvd, namekrat, namefull, ogrn, tiporg, pr_status, IsSynced, AnotherDbUploadDateTime) " +
                "VALUES ('{0}', '{1}', '{2}', 'ООО {2}', '{3}', 1, 1, {4}, {5})",
                uidUl, uidUvd, name, ogrn, isSynced ? 1 : 0,
                anotherDbUploadDateTime.HasValue ? "'" + anotherDbUploadDateTime.Value.ToString("yyyy-MM-dd HH:mm:ss") + "'" : "NULL"));
        }

        public static void AddKli(Guid uidKli, Guid uidUl, string f, short prStatus = 1)
        {
            TestDatabase.Execute(string.Format(
                "INSERT INTO mgo_kli (UidKli, UidUl, f, i, o, birthday, dateot, pr_status) VALUES ('{0}', '{1}', '{2}', 'Иван', 'Иванович', '1980-01-02', '2020-03-04', {3})",
                uidKli, uidUl, f, prStatus));
        }

        public static void AddAddress(Guid uidAddr, Guid parentUid, byte parentType, string addr)
        {
            TestDatabase.Execute(string.Format(
                "INSERT INTO mgo_address (UidAddr, ParentUid, ParentType, tip, dateot, addr_full) VALUES ('{0}', '{1}', {2}, 1, '2020-01-01', '{3}')",
                uidAddr, parentUid, parentType, addr));
        }
    }
}
