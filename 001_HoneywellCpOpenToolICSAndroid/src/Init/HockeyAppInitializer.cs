/*
 * An initializer that keeps the Android context it is given; its Initialize override has an empty
 * body, so calling it changes nothing.
 */
using Android.Content;
using Honeywell.CPOpen.Tool.ICS.Core.Init;

namespace Honeywell.CpOpen.Tool.ICS.Android.Init
{
    public class HockeyAppInitializer : BaseInitializer
    {
        private Context _context;

        public HockeyAppInitializer(Context context)
        {
            _context = context;
        }

        public override void Initialize()
        {
        }
    }
}
