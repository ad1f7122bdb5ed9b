/*
 * Reads and writes one table through the shared SQLiteDatabase, building a query step by step and
 * running every write inside a savepoint of that database. Where, Skip, Take and OrderBy each
 * extend the stored query and return the same instance, so calls chain until enumeration runs the
 * query under SyncRoot. Inserts, updates and deletes go through Write, which wraps them in
 * RunInTransaction. When T carries TrackedAsAttribute, Track reports each change to
 * OnEntityChanged inside that same savepoint. Deletes by key or entity first load the stored row,
 * so the tracker receives stored values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Honeywell.CPOpen.Tool.ICS.DAL.AttributeWrapper;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using SQLite;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Repositories
{
    /// <summary>
    /// One table of the open database. The repository keeps the current query, so an instance
    /// serves one user at a time.
    /// </summary>
    public class Repository<T> : IRepository<T> where T : class, new()
    {
        /// <summary>
        /// Tag that Write passes to Logger.Error when a write fails.
        /// </summary>
        private const string LogTag = "DatabaseRepository";

        /// <summary>
        /// Entity type under which writes to this table are tracked; null for untracked tables.
        /// </summary>
        private static readonly TrackedAsAttribute TrackedAs = typeof(T).GetTypeInfo().GetCustomAttribute<TrackedAsAttribute>();

        private readonly SQLiteDatabase _database;

        /// <summary>
        /// Filter chain built by Where, Skip, Take and OrderBy; it stays in place after
        /// enumeration, so enumerating again repeats the same filters.
        /// </summary>
        private TableQuery<T> _query;

        public Repository(SQLiteDatabase database)
        {
            _database = database;
        }

        private SQLiteConnection Connection
        {
            get { return _database.Connection; }
        }

        /// <summary>
        /// The current query; a new unfiltered one when none was started yet or another database
        /// file was opened since.
        /// </summary>
        private TableQuery<T> Query
        {
            get
            {
                // Open replaces the connection, so comparing connections detects a reopened file:
                // the stale query is dropped and filtering restarts from the whole table.
                if (_query == null || _query.Connection != Connection)
                {
                    _query = Connection.Table<T>();
                }

                return _query;
            }
        }

        /// <summary>
        /// Earlier filters stay in the chain until this is called, so a new search should start
        /// here.
        /// </summary>
        public IRepository<T> NewQuery()
        {
            _query = Connection.Table<T>();
            return this;
        }

        public IRepository<T> Where(Expression<Func<T, bool>> predicate)
        {
            // Builds on the current query instead of replacing it, so Where(a).Where(b) needs both
            // conditions to hold.
            _query = Query.Where(predicate);
            return this;
        }

        public IRepository<T> Skip(int count)
        {
            _query = Query.Skip(count);
            return this;
        }

        public IRepository<T> Take(int count)
        {
            _query = Query.Take(count);
            return this;
        }

        public IRepository<T> OrderBy<TKey>(Expression<Func<T, TKey>> orderExpression)
        {
            _query = Query.OrderBy(orderExpression);
            return this;
        }

        public IEnumerator<T> GetEnumerator()
        {
            List<T> rows;
            // The rows are loaded into a list while the lock is held, so the lock is released
            // before the caller iterates.
            lock (_database.SyncRoot)
            {
                rows = Query.ToList();
            }

            return rows.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public T Get(int primaryKey)
        {
            lock (_database.SyncRoot)
            {
                return Connection.Find<T>(primaryKey);
            }
        }

        public T GetOriginalEntity(T entity)
        {
            lock (_database.SyncRoot)
            {
                return FindStored(entity);
            }
        }

        public InsertionOperationResult Insert(T entity, bool trackChanges = true)
        {
            int inserted = Write(connection =>
            {
                int count = connection.Insert(entity);
                if (trackChanges)
                {
                    Track(Operation.Add, entity);
                }

                return count;
            });
            // Reports 1 only when exactly one row was written; a SQLiteException swallowed by
            // Write gives 0 rows and so 0.
            return new InsertionOperationResult { OperationResult = inserted == 1 ? 1 : 0, insertItem = entity };
        }

        public InsertionOperationResult InsertAll(IEnumerable<T> entities, bool trackChanges = true)
        {
            // Materialised once, so the sequence is not enumerated again and its count can be
            // compared with the rows written.
            List<T> items = entities.ToList();
            int inserted = Write(connection =>
            {
                int count = 0;
                foreach (T entity in items)
                {
                    count += connection.Insert(entity);
                    if (trackChanges)
                    {
                        Track(Operation.Add, entity);
                    }
                }

                return count;
            });
            // All-or-nothing: with 3 items, 3 inserted rows give 1; a database error rolls back
            // the savepoint, Write returns 0, and the result is 0.
            return new InsertionOperationResult { OperationResult = inserted == items.Count ? 1 : 0, insertItem = items };
        }

        public DatabaseOperationResult Update(T entity, T originalEntity)
        {
            int updated = Write(connection =>
            {
                int count = connection.Update(entity);
                // Edit is tracked only when a row changed and a distinct original holds the before
                // state; passing the entity itself as original skips tracking.
                if (count > 0 && originalEntity != null && !ReferenceEquals(originalEntity, entity))
                {
                    Track(Operation.Edit, entity, originalEntity);
                }

                return count;
            });
            return updated > 0 ? DatabaseOperationResult.Success : DatabaseOperationResult.Fail;
        }

        public DatabaseOperationResult Delete(int primaryKey)
        {
            // Loading the row first gives the tracker its stored values; a key with no row yields
            // Fail without writing.
            T stored = Get(primaryKey);
            return stored == null ? DatabaseOperationResult.Fail : DeleteRows(new List<T> { stored }, true);
        }

        /// <summary>
        /// Deletes the stored row the entity stands for (see FindStored).
        /// </summary>
        public DatabaseOperationResult Delete(T entity, bool trackChanges)
        {
            T stored = GetOriginalEntity(entity);
            return stored == null ? DatabaseOperationResult.Fail : DeleteRows(new List<T> { stored }, trackChanges);
        }

        public DatabaseOperationResult Delete(Expression<Func<T, bool>> predicate, bool trackChanges)
        {
            // Rows are loaded and deleted one by one only when a tracker will receive the changes;
            // otherwise a single bulk statement runs.
            if (trackChanges && TrackedAs != null && _database.IsChangeTracked)
            {
                List<T> rows;
                lock (_database.SyncRoot)
                {
                    rows = Connection.Table<T>().Where(predicate).ToList();
                }

                return DeleteRows(rows, true);
            }

            // Bulk delete of every matching row; nothing is tracked on this path.
            int deleted = Write(connection => connection.Table<T>().Delete(predicate));
            return deleted > 0 ? DatabaseOperationResult.Success : DatabaseOperationResult.Fail;
        }

        private DatabaseOperationResult DeleteRows(List<T> rows, bool trackChanges)
        {
            int deleted = Write(connection =>
            {
                int count = 0;
                foreach (T row in rows)
                {
                    count += connection.Delete(row);
                    if (trackChanges)
                    {
                        Track(Operation.Remove, row);
                    }
                }

                return count;
            });
            // Success as soon as any row was deleted, even when others in the list were not.
            return deleted > 0 ? DatabaseOperationResult.Success : DatabaseOperationResult.Fail;
        }

        /// <summary>
        /// The stored row the entity stands for: the one with its primary key or, when the key is
        /// not set, the one that matches it on the columns of the table's unique index.
        /// </summary>
        private T FindStored(T entity)
        {
            TableMapping mapping = Connection.GetMapping<T>();
            object key = mapping.PK.GetValue(entity);
            // A key of 0 is taken as not yet set, so the entity is looked up by its unique columns
            // instead.
            if (!Equals(key, 0))
            {
                return Connection.Find<T>(key);
            }

            // Columns of every unique index are matched together in one AND condition.
            List<TableMapping.Column> keyColumns = mapping.Columns.Where(column => column.Indices.Any(index => index.Unique)).ToList();
            if (keyColumns.Count == 0)
            {
                return null;
            }

            // With unique columns A and B on table T this builds SELECT * FROM "T" WHERE "A" = ?
            // AND "B" = ?, and the entity's values are bound in the same column order.
            string query = "SELECT * FROM \"" + mapping.TableName + "\" WHERE "
                + string.Join(" AND ", keyColumns.Select(column => "\"" + column.Name + "\" = ?"));
            return Connection.Query<T>(query, keyColumns.Select(column => column.GetValue(entity)).ToArray()).FirstOrDefault();
        }

        /// <summary>
        /// Runs a write, and the change-tracking rows it adds, as one unit. Returns the number of
        /// rows written, 0 when the database refused the write.
        /// </summary>
        private int Write(Func<SQLiteConnection, int> write)
        {
            try
            {
                int count = 0;
                // count is set inside the action; RunInTransaction rolls the savepoint back if the
                // action throws.
                _database.RunInTransaction(() => count = write(Connection));
                return count;
            }
            catch (SQLiteException exception)
            {
                // Only SQLiteException is caught and turned into 0; other exceptions propagate
                // after the rollback.
                Logger.Error(LogTag, () => typeof(T).Name + " write failed: " + exception.Message);
                return 0;
            }
        }

        private void Track(Operation operation, T entity, T original = null)
        {
            // Untracked tables skip reporting; OnEntityChanged then drops the change if tracking
            // is suppressed or nothing subscribes.
            if (TrackedAs != null)
            {
                _database.OnEntityChanged(TrackedAs.EntityType, operation, Connection.GetMapping<T>(), entity, original);
            }
        }
    }
}
