using System.Linq;
using Honeywell.CPOpen.Tool.ICS.DAL.Extensions;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Models;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using SQLite;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Repositories
{
    /// <summary>
    /// Writes the ChangeTracking rows for tracked repository writes: one row per entity and
    /// property, holding the newest value. An added entity gets a row for every column but its
    /// generated key, an edited one for each column that differs from the stored original, and
    /// a removed one replaces its rows with a single Remove row.
    /// </summary>
    public class ChangeTracker : IChangeTrackerSubscriber
    {
        private const string ProjectIdColumn = "ProjectId";
        private const string GuidColumn = "Guid";

        private readonly SQLiteDatabase _database;

        public ChangeTracker(SQLiteDatabase database)
        {
            _database = database;
        }

        public void SubscribeChangeTracking()
        {
            // Removing first keeps a repeated subscription from writing every row twice.
            _database.EntityChanged -= WriteChangeRows;
            _database.EntityChanged += WriteChangeRows;
        }

        private static void WriteChangeRows(object sender, EntityChangedEventArgs change)
        {
            SQLiteConnection connection = ((SQLiteDatabase)sender).Connection;
            TableMapping mapping = change.Mapping;
            int entityId = (int)mapping.PK.GetValue(change.Entity);
            // A project's own rows have no ProjectId column; they belong to the project itself.
            TableMapping.Column projectIdColumn = mapping.FindColumnWithPropertyName(ProjectIdColumn);
            int projectId = projectIdColumn == null ? entityId : (int)projectIdColumn.GetValue(change.Entity);

            if (change.Operation == Operation.Remove)
            {
                connection.Table<ChangeTracking>().Delete(row => row.EntityId == entityId && row.EntityType == change.EntityType);
                TableMapping.Column identity = mapping.FindColumnWithPropertyName(GuidColumn) ?? mapping.PK;
                WriteRow(connection, change, entityId, projectId, identity);
                return;
            }

            foreach (TableMapping.Column column in mapping.Columns.Where(column => !column.IsAutoInc))
            {
                if (change.Operation == Operation.Add || !Equals(column.GetValue(change.Entity), column.GetValue(change.Original)))
                {
                    WriteRow(connection, change, entityId, projectId, column);
                }
            }
        }

        /// <summary>
        /// Stores the column's new value, in the entity's existing row for that property when
        /// there is one (its operation then stays as it was).
        /// </summary>
        private static void WriteRow(SQLiteConnection connection, EntityChangedEventArgs change, int entityId, int projectId, TableMapping.Column column)
        {
            string propertyName = column.PropertyName;
            ChangeTracking row = connection.Table<ChangeTracking>()
                .Where(r => r.EntityId == entityId && r.EntityType == change.EntityType && r.PropertyName == propertyName)
                .FirstOrDefault();
            string value = column.GetValueAsText(change.Entity);
            if (row == null)
            {
                connection.Insert(new ChangeTracking
                {
                    EntityId = entityId,
                    EntityType = change.EntityType,
                    Operation = change.Operation,
                    PropertyName = propertyName,
                    PropertyNewValue = value,
                    ProjectId = projectId
                });
            }
            else
            {
                row.PropertyNewValue = value;
                connection.Update(row);
            }
        }
    }
}
