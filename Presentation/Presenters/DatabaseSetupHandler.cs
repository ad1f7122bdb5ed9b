/*
 * Passes database initialisation and upgrade straight to the database initialiser. Initialise
 * returns the initialiser's own result.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters
{
    public class DatabaseSetupHandler : IDatabaseSetupHandler
    {
        private readonly IDatabaseInitialiser _databaseInitialiser;

        public DatabaseSetupHandler(IDatabaseInitialiser databaseInitialiser)
        {
            _databaseInitialiser = databaseInitialiser;
        }

        public bool Initialise(string dbPath)
        {
            return _databaseInitialiser.InitialiseDatabase(dbPath);
        }

        public void UpgradeDatabase(string sourceTempPath, string targetPath)
        {
            // The temporary source and the target path are passed on in the order given.
            _databaseInitialiser.UpgradeDatabase(sourceTempPath, targetPath);
        }
    }
}
