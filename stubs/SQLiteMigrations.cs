// Stand-in for a SQL Server database: no served package gives Entity Framework 6 migrations for
// SQLite, so this generator turns the migration operations into SQLite statements. It drops the
// "dbo." schema, declares text columns COLLATE NOCASE like SQL Server's default collation, writes
// each table's foreign keys with their cascades inside its CREATE TABLE, creates the indexes and
// writes the migration-history rows. SQLiteDbConfiguration registers it; the config files name
// that class as the entityFramework codeConfigurationType.
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;

namespace Stubs
{
    public class SQLiteDbConfiguration : DbConfiguration
    {
        public SQLiteDbConfiguration()
        {
            SetMigrationSqlGenerator("System.Data.SQLite", () => new SQLiteMigrationSqlGenerator());
            SetMigrationSqlGenerator("System.Data.SQLite.EF6", () => new SQLiteMigrationSqlGenerator());
        }
    }

    /// <summary>
    /// Unlike the SQL Server generator, this one emits nothing of its own for
    /// AddForeignKeyOperation and throws NotSupportedException for any operation other than
    /// creating a table or an index, adding a foreign key or writing history. Foreign keys appear
    /// only inside the CREATE TABLE of a table in the same batch, because SQLite cannot add a
    /// constraint to a table that already exists.
    /// </summary>
    public class SQLiteMigrationSqlGenerator : MigrationSqlGenerator
    {
        public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
        {
            var operations = migrationOperations.ToList();
            var foreignKeys = operations.OfType<AddForeignKeyOperation>().ToList();
            foreach (var operation in operations)
            {
                if (operation is CreateTableOperation)
                    yield return Statement(CreateTable((CreateTableOperation)operation, foreignKeys));
                else if (operation is CreateIndexOperation)
                    yield return Statement(CreateIndex((CreateIndexOperation)operation));
                else if (operation is HistoryOperation)
                    foreach (var tree in ((HistoryOperation)operation).CommandTrees.OfType<DbInsertCommandTree>())
                        yield return Statement(Insert(tree));
                else if (!(operation is AddForeignKeyOperation))
                    throw new NotSupportedException(operation.GetType().Name + " is not supported on SQLite");
            }
        }

        private static MigrationStatement Statement(string sql)
        {
            return new MigrationStatement { Sql = sql };
        }

        private static string Name(string name)
        {
            return "\"" + name.Substring(name.IndexOf('.') + 1) + "\"";
        }

        private static string Names(IEnumerable<string> names)
        {
            return string.Join(", ", names.Select(Name));
        }

        private static string CreateTable(CreateTableOperation table, List<AddForeignKeyOperation> foreignKeys)
        {
            var key = table.PrimaryKey.Columns;
            bool identityKey = key.Count == 1 && table.Columns.Any(c => c.Name == key[0] && c.IsIdentity);
            var lines = table.Columns.Select(c => Name(c.Name) + " " + Column(c, identityKey && c.Name == key[0])).ToList();
            if (!identityKey)
                lines.Add("PRIMARY KEY (" + Names(key) + ")");
            foreach (var fk in foreignKeys.Where(f => Name(f.DependentTable) == Name(table.Name)))
                lines.Add("FOREIGN KEY (" + Names(fk.DependentColumns) + ") REFERENCES " + Name(fk.PrincipalTable)
                    + " (" + Names(fk.PrincipalColumns) + ")" + (fk.CascadeDelete ? " ON DELETE CASCADE" : ""));
            return "CREATE TABLE " + Name(table.Name) + " (\n    " + string.Join(",\n    ", lines) + "\n)";
        }

        private static string Column(ColumnModel column, bool identityKey)
        {
            // A single identity key becomes SQLite's INTEGER PRIMARY KEY AUTOINCREMENT in place of
            // the IDENTITY column SQL Server would get, and it takes no separate PRIMARY KEY line.
            if (identityKey)
                return "INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL";
            string type;
            switch (column.Type)
            {
                case PrimitiveTypeKind.Binary: type = "blob"; break;
                case PrimitiveTypeKind.Boolean: type = "bit"; break;
                case PrimitiveTypeKind.Byte: type = "tinyint"; break;
                case PrimitiveTypeKind.DateTime: type = "datetime"; break;
                case PrimitiveTypeKind.Decimal: type = "decimal"; break;
                case PrimitiveTypeKind.Double: type = "float"; break;
                case PrimitiveTypeKind.Guid: type = "uniqueidentifier"; break;
                case PrimitiveTypeKind.Int16: type = "smallint"; break;
                case PrimitiveTypeKind.Int32: type = "int"; break;
                case PrimitiveTypeKind.Int64: type = "bigint"; break;
                case PrimitiveTypeKind.Single: type = "real"; break;
                case PrimitiveTypeKind.String:
                    type = (column.MaxLength.HasValue ? "nvarchar(" + column.MaxLength + ")" : "nvarchar") + " COLLATE NOCASE"; break;
                default: throw new NotSupportedException(column.Type + " columns are not supported on SQLite");
            }
            return type + (column.IsNullable == false ? " NOT NULL" : "");
        }

        // SQLite index names are global, so each index name carries its table's name.
        private static string CreateIndex(CreateIndexOperation index)
        {
            string table = index.Table.Substring(index.Table.IndexOf('.') + 1);
            return "CREATE " + (index.IsUnique ? "UNIQUE " : "") + "INDEX " + Name(table + "_" + index.Name)
                + " ON " + Name(table) + " (" + Names(index.Columns) + ")";
        }

        private static string Insert(DbInsertCommandTree tree)
        {
            var sets = tree.SetClauses.Cast<DbSetClause>().ToList();
            var table = ((DbScanExpression)tree.Target.Expression).Target.Table;
            return "INSERT INTO " + Name(table) + " (" + Names(sets.Select(s => ((DbPropertyExpression)s.Property).Property.Name))
                + ") VALUES (" + string.Join(", ", sets.Select(s => Literal(((DbConstantExpression)s.Value).Value))) + ")";
        }

        /// <summary>
        /// Unlike the SQL Server generator, every history value is written as a quoted text
        /// literal, numbers included. Byte arrays are the exception and become hex blob literals.
        /// </summary>
        private static string Literal(object value)
        {
            var bytes = value as byte[];
            if (bytes != null)
                return "X'" + BitConverter.ToString(bytes).Replace("-", "") + "'";
            return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
        }
    }
}
