namespace Honeywell.CPOpen.Tool.ICS.DAL.Interfaces
{
    /// <summary>
    /// One transaction over every repository of the open database. Calls may nest.
    /// </summary>
    public interface ITransactionCoordinator
    {
        /// <summary>
        /// Starts a transaction. With suppressChangeTracking, writes inside it add no
        /// change-tracking rows (used while importing server data).
        /// </summary>
        void BeginTransaction(bool suppressChangeTracking = false);

        void Commit();

        void RollBack();
    }
}
