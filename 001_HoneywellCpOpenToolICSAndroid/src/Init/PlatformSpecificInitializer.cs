/*
 * Registers the Android implementations of platform-dependent services in the shared IoC
 * container, so shared code that resolves these interfaces receives Android types. The services
 * are the SQLite platform, database context, user preferences, file manager, log exporter,
 * UI-thread checker and BACnet stack wrapper. It must run before anything resolves these
 * interfaces; DatabaseInitializer, for one, creates IFileManager from the container.
 */
using Android.App;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Core.Android;
using Honeywell.CPOpen.Tool.BacnetCommunicationFramework.Interfaces;
using Honeywell.CpOpen.Tool.ICS.Android.Dialogs;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Android;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Init;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces.UI;
using SQLite.Net.Interop;
using SQLite.Net.Platform.XamarinAndroid;

namespace Honeywell.CpOpen.Tool.ICS.Android.Init
{

    public class PlatformSpecificInitializer : BaseInitializer
    {
        public override void Initialize()
        {
            InversionOfControlWrapper.GetInstance().Register<ISQLitePlatform, SQLitePlatformAndroidN>();
            InversionOfControlWrapper.GetInstance().Register<IDatabaseContext, AndroidDatabaseContext>();
            // RegisterInstance hands the container one ready-made TypefaceProvider object rather
            // than a type mapping, so the instance created here is the one registered.
            InversionOfControlWrapper.GetInstance().RegisterInstance(new TypefaceProvider());
            InversionOfControlWrapper.GetInstance().Register<IUserPreferences, UserPreferences>();
            InversionOfControlWrapper.GetInstance().Register<IFileManager, FileManager>();
            InversionOfControlWrapper.GetInstance().Register<Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces.ILogExporter, Honeywell.CpOpen.Tool.ICS.Android.Utils.LogExporter>();

            InversionOfControlWrapper.GetInstance().Register<IUIThreadChecker, UIThreadChecker>();
            InversionOfControlWrapper.GetInstance().Register<IBacnetStackWrapper, BacnetStackWrapper>();

            // This registration takes an Activity as input: the lambda builds a new
            // AndroidApplicationDownloadSetupDialogBuilder around whichever Activity it is given,
            // tying the builder to a caller-supplied activity.
            InversionOfControlWrapper.GetInstance().Register<Activity, IApplicationDownloadSetupDialogBuilder>((activity)=> new AndroidApplicationDownloadSetupDialogBuilder(activity));
        }
    }
}
