/*
 * A list filter for UnmappedOnlineControllersAdapter. PerformFiltering matches every controller in
 * Controllerlist whose name, unique id or instance number contains the typed text, ignoring case.
 * It wraps the matches as Java objects so they fit into FilterResults. PublishResults converts
 * them back, replaces the adapter's ControllerList and notifies the adapter.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Java.Lang;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class UnmappedControllerFilter : Filter
    {
        private UnmappedOnlineControllersAdapter _adapter;
        /// <summary>
        /// This is the unfiltered source list; every filter pass starts from it, so both narrowing
        /// and widening the text work.
        /// </summary>
        public List<ControllerViewModel> Controllerlist;

        public UnmappedControllerFilter(UnmappedOnlineControllersAdapter adapter, List<ControllerViewModel> controllerList)
        {
            this._adapter = adapter;
            this.Controllerlist = controllerList;
        }

        protected override FilterResults PerformFiltering(ICharSequence constraint)
        {
            FilterResults results = new FilterResults();
            // A null or empty constraint returns the full Controllerlist.
            if (constraint != null && constraint.Length() > 0)
            {
                // Both the constraint and the fields are lowercased with the current culture,
                // which makes the match case-insensitive.
                string filterParam = constraint.ToString().ToLower();
                List<ControllerViewModel> FilterList = new List<ControllerViewModel>();

                foreach (ControllerViewModel item in Controllerlist)
                {
                    // A controller matches if any one field contains the text; for example, "12"
                    // matches instance number 1203 as well as a name such as AHU-12.
                    if (item.ControllerName.ToLower().Contains(filterParam) ||
                        item.UniqueId.ToLower().Contains(filterParam) ||
                        item.InstanceNumber.ToString().ToLower().Contains(filterParam))
                        FilterList.Add(item);
                }


                // FilterResults.Values must hold a Java object, so each view model is wrapped with
                // ToJavaObject and the wrappers are packed into a Java array.
                results.Values = Java.Lang.Object.FromArray(FilterList.Select(r => r.ToJavaObject()).ToArray());
                results.Count = FilterList.Count;
            }
            else
            {
                results.Values = Java.Lang.Object.FromArray(Controllerlist.Select(r => r.ToJavaObject()).ToArray());
                results.Count = Controllerlist.Count;
            }
            return results;
        }

        protected override void PublishResults(ICharSequence constraint, FilterResults results)
        {
            try
            {
                // If converting back or updating the adapter throws, the error is logged as Fatal
                // and the adapter keeps its previous list.
                _adapter.ControllerList = results.Values.ToArray<Java.Lang.Object>().Select(r => r.ToNetObject<ControllerViewModel>()).ToList();
                _adapter.NotifyDataSetChanged();
            }
            catch (System.Exception ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
            }
        }
    }
}
