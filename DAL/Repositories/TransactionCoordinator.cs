using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Repositories
{
    /// <summary>
    /// Transactions on the open database, spanning every repository. Begin may be called while a
    /// transaction is open; each Commit or RollBack closes the newest level.
    /// </summary>
    public class TransactionCoordinator : ITransactionCoordinator
    {
        private readonly SQLiteDatabase _database;

        public TransactionCoordinator(SQLiteDatabase database)
        {
            _database = database;
        }

        public void BeginTransaction(bool suppressChangeTracking = false)
        {
            _database.BeginTransaction(suppressChangeTracking);
        }

        public void Commit()
        {
            _database.Commit();
        }

        public void RollBack()
        {
            _database.RollBack();
        }
    }
}
