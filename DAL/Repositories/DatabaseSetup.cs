/*
 * Opens the application's database and upgrades one database file to the schema of another.
 * SetDatabaseFile must be called before Initialize, which opens the shared SQLiteDatabase that
 * every repository works on. UpgradeDatabase uses two separate connections instead. It reads the
 * source read-only, adds to the target the tables, columns and indexes the target lacks, and then
 * swaps the target's global checkout reasons for the source's. All of this runs in one target
 * transaction, so an exception rolls every step back.
 */
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using SQLite;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Repositories
{
    public class DatabaseSetup : IDatabaseSetup
    {
        private const string LogTag = "DatabaseSetup";

        /// <summary>
        /// ProjectId of the checkout reasons that belong to no project.
        /// </summary>
        private const int GlobalProjectId = 0;

        private readonly SQLiteDatabase _database;

        /// <summary>
        /// Null until SetDatabaseFile is called; Initialize passes whatever value it holds to Open.
        /// </summary>
        private string _databaseFilePath;

        public DatabaseSetup(SQLiteDatabase database)
        {
            _database = database;
        }

        public void SetDatabaseFile(string databaseFilePath)
        {
            _databaseFilePath = databaseFilePath;
        }

        public void Initialize()
        {
            _database.Open(_databaseFilePath);
            Logger.Info(LogTag, () => "Database opened: " + _databaseFilePath);
        }

        public void UpgradeDatabase(string sourceDbPath, string targetDbPath)
        {
            // The target opens with sqlite-net's default read-write-create flags, so a target path
            // with no file behind it yields an empty database that then receives the whole source
            // schema.
            using (var source = new SQLiteConnection(sourceDbPath, SQLiteOpenFlags.ReadOnly))
            using (var target = new SQLiteConnection(targetDbPath))
            {
                target.RunInTransaction(() =>
                {
                    // Runs first so that the CheckoutReasons table and all its columns exist in
                    // the target before reasons are deleted and inserted.
                    AddMissingSchema(source, target);
                    List<CheckoutReasons> reasons = source.Table<CheckoutReasons>().Where(r => r.ProjectId == GlobalProjectId).ToList();
                    // Only global reasons are replaced; reasons with a nonzero ProjectId stay in
                    // the target as they are.
                    target.Table<CheckoutReasons>().Delete(r => r.ProjectId == GlobalProjectId);
                    foreach (CheckoutReasons reason in reasons)
                    {
                        // Keeps the reason's Id, which is the CheckoutReason value the screens use.
                        target.InsertOrReplace(reason);
                    }
                });
            }

            Logger.Info(LogTag, () => "Database upgraded: " + targetDbPath);
        }

        /// <summary>
        /// Creates in the target the tables and indexes of the source it lacks, and adds the
        /// columns its existing tables lack, using the source's own definitions.
        /// </summary>
        private static void AddMissingSchema(SQLiteConnection source, SQLiteConnection target)
        {
            List<SchemaObject> targetObjects = ReadSchema(target);
            foreach (SchemaObject table in ReadSchema(source).Where(o => o.Type == "table"))
            {
                // A missing table is created from the source's own CREATE TABLE text, which
                // already has every column, so the column check is skipped for it.
                if (!targetObjects.Any(o => o.Type == "table" && o.Name == table.Name))
                {
                    target.Execute(table.Sql);
                    continue;
                }

                // Columns are matched by name only; a column whose type or constraints differ
                // between the two files stays as the target has it.
                List<string> targetColumns = ReadColumns(target, table.Name).Select(c => c.Name).ToList();
                foreach (TableColumn column in ReadColumns(source, table.Name).Where(c => !targetColumns.Contains(c.Name)))
                {
                    // SQLite refuses ADD COLUMN for a NOT NULL column without a non-null default,
                    // so such a source column makes this throw and the whole transaction roll
                    // back.
                    target.Execute("ALTER TABLE " + Quote(table.Name) + " ADD COLUMN " + column.Definition);
                }
            }

            // Indexes come after every table pass, so each index's table exists in the target when
            // its CREATE INDEX runs.
            foreach (SchemaObject index in ReadSchema(source).Where(o => o.Type == "index"))
            {
                // Matched by name only, so a target index with the same name but different columns
                // is kept.
                if (!targetObjects.Any(o => o.Type == "index" && o.Name == index.Name))
                {
                    target.Execute(index.Sql);
                }
            }
        }

        private static List<SchemaObject> ReadSchema(SQLiteConnection connection)
        {
            // The sql IS NOT NULL test drops automatic indexes, which have no SQL text, and the
            // name filter drops SQLite's internal objects such as sqlite_sequence.
            return connection.Query<SchemaObject>(
                "SELECT type AS Type, name AS Name, sql AS Sql FROM sqlite_master WHERE type IN ('table', 'index') AND sql IS NOT NULL AND name NOT LIKE 'sqlite_%'");
        }

        private static List<TableColumn> ReadColumns(SQLiteConnection connection, string tableName)
        {
            // Returns one row per column. notnull is quoted because it is an SQL keyword, and
            // dflt_value is the default's expression text with any quotes it has, e.g. 'abc' for a
            // text default.
            return connection.Query<TableColumn>("SELECT name AS Name, type AS Type, \"notnull\" AS Required, dflt_value AS DefaultValue FROM pragma_table_info(?)", tableName);
        }

        private static string Quote(string identifier)
        {
            // Doubles embedded quotes, so my"table becomes "my""table".
            return "\"" + identifier.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// A row of sqlite_master.
        /// </summary>
        private class SchemaObject
        {
            public string Type { get; set; }

            public string Name { get; set; }

            public string Sql { get; set; }
        }

        /// <summary>
        /// A row of pragma_table_info.
        /// </summary>
        private class TableColumn
        {
            public string Name { get; set; }

            public string Type { get; set; }

            public int Required { get; set; }

            public string DefaultValue { get; set; }

            /// <summary>
            /// The column as ALTER TABLE ADD COLUMN takes it; the default is the source's own
            /// default expression.
            /// </summary>
            public string Definition
            {
                get
                {
                    // For name Count, type INTEGER, notnull 1 and default 0 this yields "Count"
                    // INTEGER NOT NULL DEFAULT 0; a column with no default and notnull 0 yields
                    // just the quoted name and type.
                    return Quote(Name) + " " + Type
                        + (Required == 1 ? " NOT NULL" : string.Empty)
                        + (DefaultValue == null ? string.Empty : " DEFAULT " + DefaultValue);
                }
            }
        }
    }
}
