namespace Honeywell.CPOpen.Tool.ICS.DAL.Interfaces
{
    public interface IDatabaseSetup
    {
        void SetDatabaseFile(string databaseFilePath);

        /// <summary>
        /// Opens the file set by SetDatabaseFile; every repository then works on it.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Adds to the target database the tables and columns the source database has and the
        /// target lacks, and replaces the target's global checkout reasons with the source's.
        /// </summary>
        void UpgradeDatabase(string sourceDbPath, string targetDbPath);
    }
}
