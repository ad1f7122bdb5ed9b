using System;
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using SQLite;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Repositories
{
    /// <summary>
    /// The open database file: the one connection every repository, the transaction coordinator
    /// and the change tracker work on. There is one instance per application.
    /// </summary>
    public class SQLiteDatabase
    {
        private SQLiteConnection _connection;

        /// <summary>
        /// One entry per open transaction level; true where that level suppresses change tracking.
        /// </summary>
        private readonly Stack<bool> _transactions = new Stack<bool>();

        /// <summary>
        /// Held around every use of the connection, so one thread's insert and the read of its
        /// generated key are not interleaved with another thread's statements.
        /// </summary>
        internal object SyncRoot { get; } = new object();

        /// <summary>
        /// Raised after a tracked insert, update or delete while change tracking is not suppressed.
        /// </summary>
        internal event EventHandler<EntityChangedEventArgs> EntityChanged;

        internal SQLiteConnection Connection
        {
            get
            {
                if (_connection == null)
                {
                    throw new InvalidOperationException("The database has not been initialised.");
                }

                return _connection;
            }
        }

        /// <summary>
        /// Opens the file and makes it the database every repository uses; a previously open file
        /// is closed, together with any transaction left open on it.
        /// </summary>
        internal void Open(string databaseFilePath)
        {
            lock (SyncRoot)
            {
                _connection?.Close();
                _transactions.Clear();
                _connection = new SQLiteConnection(databaseFilePath,
                    SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex);
            }
        }

        /// <summary>
        /// Opens a transaction level as a savepoint, so levels nest: committing an inner level
        /// keeps its changes pending in the outer one, rolling it back undoes only its own changes.
        /// </summary>
        internal void BeginTransaction(bool suppressChangeTracking)
        {
            lock (SyncRoot)
            {
                Connection.Execute("SAVEPOINT level" + _transactions.Count);
                _transactions.Push(suppressChangeTracking);
            }
        }

        internal void Commit()
        {
            lock (SyncRoot)
            {
                if (_transactions.Count == 0)
                {
                    return;
                }

                _transactions.Pop();
                Connection.Execute("RELEASE level" + _transactions.Count);
            }
        }

        internal void RollBack()
        {
            lock (SyncRoot)
            {
                if (_transactions.Count == 0)
                {
                    return;
                }

                _transactions.Pop();
                Connection.Execute("ROLLBACK TO level" + _transactions.Count);
                Connection.Execute("RELEASE level" + _transactions.Count);
            }
        }

        /// <summary>
        /// Runs the action in its own transaction level: committed when it returns, rolled back
        /// when it throws.
        /// </summary>
        internal void RunInTransaction(Action action)
        {
            lock (SyncRoot)
            {
                BeginTransaction(false);
                try
                {
                    action();
                }
                catch
                {
                    RollBack();
                    throw;
                }

                Commit();
            }
        }

        /// <summary>
        /// Reports a tracked write to the change tracker, unless an open transaction suppresses
        /// tracking. original is the stored state before an edit.
        /// </summary>
        internal void OnEntityChanged(EntityType entityType, Operation operation, TableMapping mapping, object entity, object original = null)
        {
            if (IsChangeTracked)
            {
                EntityChanged(this, new EntityChangedEventArgs(entityType, operation, mapping, entity, original));
            }
        }

        /// <summary>
        /// True when a tracker is subscribed and no open transaction suppresses tracking.
        /// </summary>
        internal bool IsChangeTracked
        {
            get
            {
                lock (SyncRoot)
                {
                    return EntityChanged != null && !_transactions.Contains(true);
                }
            }
        }
    }

    internal class EntityChangedEventArgs : EventArgs
    {
        public EntityChangedEventArgs(EntityType entityType, Operation operation, TableMapping mapping, object entity, object original)
        {
            EntityType = entityType;
            Operation = operation;
            Mapping = mapping;
            Entity = entity;
            Original = original;
        }

        public EntityType EntityType { get; }

        public Operation Operation { get; }

        public TableMapping Mapping { get; }

        public object Entity { get; }

        public object Original { get; }
    }
}
