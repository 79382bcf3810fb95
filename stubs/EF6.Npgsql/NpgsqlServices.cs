// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served here): the provider
// services that EF6 finds through the invariant name "Npgsql". The wire work is Npgsql's.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Migrations.Sql;
using Npgsql;

namespace EF6.Npgsql
{
    public class NpgsqlServices : DbProviderServices
    {
        public const string ProviderInvariantName = "Npgsql";

        public static readonly NpgsqlServices Instance = new NpgsqlServices();

        private NpgsqlServices()
        {
            AddDependencyResolver(new SingletonDependencyResolver<Func<MigrationSqlGenerator>>(
                () => new NpgsqlMigrationSqlGenerator(), ProviderInvariantName));
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return NpgsqlProviderManifest.Token;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new NpgsqlProviderManifest();
        }

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var command = new NpgsqlCommand();
            command.CommandText = new SqlGenerator(command).Generate(commandTree);
            // EF6 sets the values of the tree's own parameters by name before each execution.
            foreach (var parameter in commandTree.Parameters)
            {
                command.Parameters.Add(new NpgsqlParameter { ParameterName = parameter.Key });
            }
            return CreateCommandDefinition(command);
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            using (var server = ServerConnection(connection))
            using (var command = new NpgsqlCommand("SELECT COUNT(*) FROM pg_database WHERE datname = @name", server))
            {
                command.Parameters.AddWithValue("name", connection.Database);
                return (long)command.ExecuteScalar() > 0;
            }
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            using (var server = ServerConnection(connection))
            // A database name is an identifier, which PostgreSQL takes only quoted, not as a parameter.
            using (var command = new NpgsqlCommand("CREATE DATABASE " + SqlGenerator.Quote(connection.Database), server))
            {
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// An open connection to the server's maintenance database, for what runs outside the
        /// program's own database.
        /// </summary>
        private static NpgsqlConnection ServerConnection(DbConnection connection)
        {
            var builder = new NpgsqlConnectionStringBuilder(connection.ConnectionString) { Database = "postgres", Pooling = false };
            var server = new NpgsqlConnection(builder.ConnectionString);
            server.Open();
            return server;
        }
    }
}
