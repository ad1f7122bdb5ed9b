using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.DAL.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Core.Coordinator
{
    /// <summary>
    /// Defines the methods and properties of Database Initialiser.
    /// </summary>
    public class DatabaseInitialiser : IDatabaseInitialiser
    {
        /// <summary>
        /// Wraps the DAL setup so callers in the core layer do not depend on it directly.
        /// </summary>
        private readonly IDatabaseSetup _databaseSetup;

        ///<summary>
        /// Constructor that initializes the DatabaseInitialiser class.
        ///</summary>
        ///<param name="databaseSetup">instance of IDatabaseSetup</param>
        public DatabaseInitialiser(IDatabaseSetup databaseSetup)
        {
            _databaseSetup = databaseSetup;
        }

        /// <summary>
        /// Defines the initialisation step used when a project loads into the tool
        /// </summary>
        /// <param name="databaseFilePath">location where the database should be saved</param>
        /// <returns>returns true once the database is initialised</returns>
        public bool InitialiseDatabase(string databaseFilePath)
        {
            // The file path has to be set before Initialize, which works on whichever file is
            // currently set.
            _databaseSetup.SetDatabaseFile(databaseFilePath);
            _databaseSetup.Initialize();
            // Always true; failures in setup surface only as exceptions from the DAL calls.
            return true;
        }

        /// <summary>
        /// Performs database upgrade
        /// </summary>
        /// <param name="sourceDBpath">The database path which is to be converted</param>
        /// <param name="targetDBPath">The new database path or target database path</param>
        public void UpgradeDatabase(string sourceDBpath, string targetDBPath)
        {
            // Source and target paths are passed straight through; this class does no checks on
            // them.
            _databaseSetup.UpgradeDatabase(sourceDBpath, targetDBPath);
        }
    }
}
