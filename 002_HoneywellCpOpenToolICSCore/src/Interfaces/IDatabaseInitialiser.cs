namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    /// <summary>
    /// Opens the application database and upgrades it from a bundled copy.
    /// </summary>
    public interface IDatabaseInitialiser
    {
        bool InitialiseDatabase(string databaseFilePath);
        void UpgradeDatabase(string sourceDBpath, string targetDBPath);
    }
}
