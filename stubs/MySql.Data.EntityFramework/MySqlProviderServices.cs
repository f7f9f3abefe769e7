// Замена пакета MySql.Data.EntityFramework (не раздаётся реестром пакетов), написана для этого проекта:
// службы провайдера EF6 для MySQL/MariaDB поверх MySql.Data. Соединение остаётся MySqlConnection.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using MySql.Data.MySqlClient;

namespace MySql.Data.EntityFramework
{
    public class MySqlProviderServices : DbProviderServices
    {
        public const string ProviderInvariantName = "MySql.Data.MySqlClient";

        public static readonly MySqlProviderServices Instance = new MySqlProviderServices();

        // создаётся при первом запросе: при построении DbConfiguration читать описание типов ещё нельзя
        private static readonly Lazy<MySqlProviderManifest> Manifest = new Lazy<MySqlProviderManifest>(() => new MySqlProviderManifest());

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var cmd = new MySqlCommand();
            List<MySqlParameter> parameters;
            cmd.CommandText = new SqlGenerator().Generate(commandTree, out parameters);
            foreach (var p in commandTree.Parameters)
            {
                cmd.Parameters.Add(new MySqlParameter { ParameterName = p.Key, DbType = GetDbType(p.Value) });
            }
            cmd.Parameters.AddRange(parameters.ToArray());
            return CreateCommandDefinition(cmd);
        }

        internal static DbType GetDbType(TypeUsage type)
        {
            switch (SqlGenerator.Kind(type))
            {
                case PrimitiveTypeKind.Binary: return DbType.Binary;
                case PrimitiveTypeKind.Boolean: return DbType.Boolean;
                case PrimitiveTypeKind.Byte: return DbType.Byte;
                case PrimitiveTypeKind.SByte: return DbType.SByte;
                case PrimitiveTypeKind.Int16: return DbType.Int16;
                case PrimitiveTypeKind.Int32: return DbType.Int32;
                case PrimitiveTypeKind.Int64: return DbType.Int64;
                case PrimitiveTypeKind.Decimal: return DbType.Decimal;
                case PrimitiveTypeKind.Double: return DbType.Double;
                case PrimitiveTypeKind.Single: return DbType.Single;
                case PrimitiveTypeKind.Guid: return DbType.Guid;
                case PrimitiveTypeKind.DateTime: return DbType.DateTime;
                case PrimitiveTypeKind.Time: return DbType.Time;
                default: return DbType.String;
            }
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return "MariaDB";
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return Manifest.Value;
        }

        // Есть ли база соединения: открытое соединение спрашиваем о своей базе, закрытое пробуем открыть
        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var cn = (MySqlConnection)connection;
            if (cn.State == ConnectionState.Open)
            {
                using (var cmd = new MySqlCommand("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @db", cn))
                {
                    cmd.Parameters.AddWithValue("@db", cn.Database);
                    return Convert.ToInt32(cmd.ExecuteScalar()) > 0;
                }
            }
            try
            {
                cn.Open();
                return true;
            }
            catch (MySqlException ex) when (ex.Number == 1049) // Unknown database
            {
                return false;
            }
            finally
            {
                cn.Close();
            }
        }
    }
}
