using System.Configuration;
using MySql.Data.MySqlClient;
using ValmeVan.Domain.Helpers;
using ValmeVan.Domain.Services.DbUpdates;
using ValmeVan.Domain.Services.WindowsService;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ValmeVan.Tests
{
    /// <summary>
    /// The local MariaDB of scripts/db.sh: the database `valmevan`, created and updated the way the service does it.
    /// </summary>
    public static class TestDatabase
    {
        private static bool _prepared;

        static TestDatabase()
        {
            // порт своей MariaDB (scripts/db.sh с VALMEVAN_DB_PORT), иначе порт из App.config
            uint port;
            if (uint.TryParse(System.Environment.GetEnvironmentVariable("VALMEVAN_DB_PORT"), out port))
                DatabaseHelper.DbPort = port;
        }

        public static string ConnectionString(string database = "valmevan")
        {
            var builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["BellatorContext"].ConnectionString)
            {
                Password = "DB_PASSWORD_PLACEHOLDER",
                Database = database
            };
            if (DatabaseHelper.DbPort != 0) builder.Port = DatabaseHelper.DbPort;
            return builder.ToString();
        }

        public static object Scalar(string sql)
        {
            using (var cn = new MySqlConnection(ConnectionString()))
            {
                cn.Open();
                return new MySqlCommand(sql, cn).ExecuteScalar();
            }
        }

        public static void Execute(string sql)
        {
            using (var cn = new MySqlConnection(ConnectionString()))
            {
                cn.Open();
                new MySqlCommand(sql, cn).ExecuteNonQuery();
            }
        }

        public static void Drop()
        {
            using (var cn = new MySqlConnection(ConnectionString("mysql")))
            {
                cn.Open();
                new MySqlCommand("DROP DATABASE IF EXISTS valmevan", cn).ExecuteNonQuery();
            }
            _prepared = false;
        }

        /// <summary>
        /// An empty database brought up through the program's own creation and updates
        /// </summary>
        public static void Recreate()
        {
            Drop();
            Assert.True(DbUpdatesService.CreateDbValmevan());
            Assert.True(DbUpdatesService.CreateTableValmevan());
            Assert.True(new UpdatesExecutor().CheckDbAndExecuteupdate());
            _prepared = true;
        }

        public static void EnsureCreated()
        {
            if (!_prepared) Recreate();
        }
    }
}
