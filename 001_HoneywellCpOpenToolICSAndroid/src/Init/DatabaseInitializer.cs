/*
 * Prepares the app's SQLite database at startup from a copy bundled in the app assets, using a
 * flag in the default shared preferences to tell a first launch from later ones. On a first launch
 * the asset is copied into the personal folder and initialised. On later launches the asset is
 * copied beside the live file, and both are handed to the setup handler to upgrade. The file
 * manager and setup handler are created from the IoC container, so both must be registered before
 * Initialize runs.
 */
using Android.Content;
using Android.Preferences;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;
using System;
using System.IO;

namespace Honeywell.CpOpen.Tool.ICS.Android.Init
{
    public class DatabaseInitializer : BaseInitializer
    {
        private const string SQLLITEFILENAME = "Master.db";
        private const string LOGGERLEVEL = "LoggerLevel";
        private const string ISDBCREATED = "IsDBCreated";
        private const string ISPROJECTSELECTED = "IsProjectSelected";

        private Context _context;

        public DatabaseInitializer(Context context)
        {
            _context = context;
        }


        public override void Initialize()
        {
            var preferences = PreferenceManager.GetDefaultSharedPreferences(_context);
            // The live database path, for example <personal folder>/Master.db; the upgrade branch
            // derives its temporary file name from it.
            var path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), SQLLITEFILENAME);
            var isDatabaseCreated = preferences.GetBoolean(ISDBCREATED, false);
            var isProjectSelected = preferences.GetBoolean(ISPROJECTSELECTED, false);
            var fileManager = InversionOfControlWrapper.GetInstance().Create<IFileManager>();
            var databaseHandler = InversionOfControlWrapper.GetInstance().Create<IDatabaseSetupHandler>();

            if(!isDatabaseCreated)
            {
                
                fileManager.CopyAssetFile(SQLLITEFILENAME, path);
                bool initialised = databaseHandler.Initialise(path);          
                // The flag is stored as whatever Initialise returns, so a failed first setup
                // leaves it false and the next launch takes this copy-and-initialise branch again.
                preferences.Edit().PutBoolean(ISDBCREATED, initialised).Commit();
                return;
            }

            // With the live file at .../Master.db, the fresh asset copy goes to .../Master.db_t,
            // so the existing data file is not replaced before the upgrade reads both.
            string temptDBPath = path + "_t";
            fileManager.CopyAssetFile(SQLLITEFILENAME, temptDBPath);
            databaseHandler.UpgradeDatabase(temptDBPath, path);
            databaseHandler.Initialise(path);
            // This runs only after UpgradeDatabase and Initialise return; if either throws, the _t
            // copy stays on disk.
            System.IO.File.Delete(temptDBPath);
        }
    }
}
