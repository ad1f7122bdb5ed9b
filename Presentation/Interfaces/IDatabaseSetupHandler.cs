namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// Opens the application database at start-up and upgrades it from the bundled copy.
    /// </summary>
    public interface IDatabaseSetupHandler
    {
        /// <summary>
        /// Opens the database file; every repository works on it afterwards.
        /// </summary>
        bool Initialise(string dbPath);

        /// <summary>
        /// Adds to the target database what the source database has and it lacks, keeping its data.
        /// </summary>
        void UpgradeDatabase(string sourceTempPath, string targetPath);
    }
}
