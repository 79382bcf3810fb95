// Stand-in for an Entity Framework 6 provider for PostgreSQL (none is served here): the SQL for
// what automatic migrations emit on a new database.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Linq;

namespace EF6.Npgsql
{
    public class NpgsqlMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            var statements = new List<MigrationStatement>();
            var schemas = new HashSet<string>();
            foreach (var operation in migrationOperations)
            {
                var createTable = operation as CreateTableOperation;
                if (createTable != null)
                {
                    // Names come as schema.table.
                    var dot = createTable.Name.IndexOf('.');
                    var schema = SqlGenerator.Quote(createTable.Name.Substring(0, dot));
                    if (schemas.Add(schema))
                    {
                        statements.Add(new MigrationStatement { Sql = "CREATE SCHEMA IF NOT EXISTS " + schema });
                    }
                    var columns = createTable.Columns.Select(c => SqlGenerator.Quote(c.Name) + " " + ColumnType(c) +
                        (c.IsNullable == false ? " NOT NULL" : ""));
                    var key = createTable.PrimaryKey == null ? "" : ", PRIMARY KEY (" +
                        string.Join(", ", createTable.PrimaryKey.Columns.Select(SqlGenerator.Quote)) + ")";
                    statements.Add(new MigrationStatement
                    {
                        Sql = "CREATE TABLE " + schema + "." + SqlGenerator.Quote(createTable.Name.Substring(dot + 1)) +
                            " (" + string.Join(", ", columns) + key + ")"
                    });
                    continue;
                }
                var history = operation as HistoryOperation;
                if (history != null)
                {
                    // Without a command the tree's constants are written as escaped literals.
                    statements.AddRange(history.CommandTrees.Select(tree => new MigrationStatement { Sql = new SqlGenerator(null).Generate(tree) }));
                    continue;
                }
                throw new NotSupportedException("Not translated: " + operation.GetType().Name);
            }
            return statements;
        }

        private static string ColumnType(ColumnModel column)
        {
            switch (column.Type)
            {
                case PrimitiveTypeKind.Int32:
                    return column.IsIdentity ? "serial" : "int4";
                case PrimitiveTypeKind.String:
                    return column.MaxLength == null ? "text" : "varchar(" + column.MaxLength + ")";
                case PrimitiveTypeKind.DateTime:
                    return "timestamp";
                case PrimitiveTypeKind.Binary:
                    return "bytea";
            }
            // Only Int32, String, DateTime and Binary get a column type here; Npgsql's EF6
            // provider also maps kinds such as Boolean, Int64, Decimal and Guid.
            throw new NotSupportedException("No column type for " + column.Type);
        }
    }
}
