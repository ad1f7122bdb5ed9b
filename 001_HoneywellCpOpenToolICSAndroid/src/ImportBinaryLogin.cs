/*
 * Hands a chosen Studio connection on to the binaries import screen. The overridden
 * OnStudioSelected receives the workstation address and passcode, packs them as intent extras with
 * the open project's id and a Studio source marker, and starts the import screen.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// The Studio step before importing binaries: the chosen workstation's address and the
    /// passcode go, with the open project, to the binaries import screen, which replaces this one.
    /// </summary>
    [Activity(Label = "Import binaries from Studio", Icon = "@mipmap/icon", Theme = "@style/AppTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ImportBinaryLogin : StudioConnectionActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SupportActionBar.Title = GetString(Resource.String.ImportBinaries_title);
            SetActionbarTypeface();
        }

        protected override void OnStudioSelected(string ipAddress, string passcode)
        {
            using (var intent = new Intent(this, typeof(ImportBinariesActivity)))
            {
                intent.PutExtra(ConstantsAndroid.PROJECT_ID, InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>().GetOpenProjectId());
                // The source travels as the enum's int value, so the import screen has to read it
                // with GetIntExtra and cast it back.
                intent.PutExtra(ConstantsAndroid.SOURCE, (int)ImportBinariesActivity.BinariesSource.Studio);
                intent.PutExtra(ConstantsAndroid.SYNCED_IP_OF_STUDIO, ipAddress);
                intent.PutExtra(ConstantsAndroid.PASSCODE, passcode);
                StartActivity(intent);
            }
            // Finishing after StartActivity drops this screen from the back stack, so Back on the
            // import screen skips the Studio step.
            Finish();
        }
    }
}
