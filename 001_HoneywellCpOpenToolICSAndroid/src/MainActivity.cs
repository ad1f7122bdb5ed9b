/*
 * Activity that only shows the home page layout; MainLauncher is false, so it is not the app's
 * launcher entry.
 */
using Android.App;
using Android.OS;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "HoneywellICS", MainLauncher = false, Icon = "@mipmap/icon")]
    public class MainActivity : Activity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.HoneywellICSHomepage);
            
        }
    }
}
