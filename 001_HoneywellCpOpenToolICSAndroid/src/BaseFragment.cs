/*
 * Base fragment that logs each creation under the concrete subclass's name and offers a
 * data-reload hook subclasses may override.
 */
using Android.OS;
using Android.Support.V4.App;

using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class BaseFragment : Fragment
    {
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Logger.Info("ActivityLifeCycleMethod", () => $"{GetType().Name} Fragment - On Create");
        }

        /// <summary>
        /// Does nothing unless a subclass overrides it.
        /// </summary>
        public virtual void RefetchData() { }
    }
}
