/*
 * Reports whether the calling thread's Looper is the main Looper, meaning Android's UI thread.
 */
using Android.OS;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    internal class UIThreadChecker : IUIThreadChecker
    {
        public bool IsUIThread => Looper.MainLooper.Equals(Looper.MyLooper());
    }
}
