using System.Configuration;
using MySql.Data.MySqlClient;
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

        public static string ConnectionString(string database = "valmevan")
        {
            var builder = new MySqlConnectionStringBuilder(ConfigurationManager.ConnectionStrings["BellatorContext"].ConnectionString)
            {
                Password = "DB_PASSWORD_PLACEHOLDER",
                Database = database
            };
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
