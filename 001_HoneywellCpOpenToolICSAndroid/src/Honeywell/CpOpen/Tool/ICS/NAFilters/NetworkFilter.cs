/*
 * Filters the channel list for a network search by matching controller name, instance number or
 * unique ID, case-insensitively. PerformFiltering builds a copy of each channel: it keeps every
 * unitary controller when the plant controller matches, keeps only the matching unitary
 * controllers otherwise, and drops channels where nothing matches. The results travel as Java
 * objects. PublishResults converts them back, hands the list to the NetworkAdapter, expands the
 * groups through the hosting HomeActivity and refreshes the adapter. A failure in either step is
 * logged and reported through the adapter as a failed search.
 */
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;
using Java.Lang;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.NAFilters
{
    public class NetworkFilter : Filter
    {
        private readonly NetworkAdapter mNetworkadapter;
        private readonly NetworkFragment mNetworkFragment;

        /// <summary>
        /// This is the full, unfiltered channel list; every search starts from it, so clearing the
        /// text shows all channels again.
        /// </summary>
        private IList<ChannelDataWithListOfUnitaryControllersViewModel> mNetworkList;

        public NetworkFilter(NetworkAdapter networkAdapter, IList<ChannelDataWithListOfUnitaryControllersViewModel> networkList, NetworkFragment networkFragment)
        {
            mNetworkadapter = networkAdapter;
            mNetworkList = networkList;
            mNetworkFragment = networkFragment;
        }

        protected override FilterResults PerformFiltering(ICharSequence constraint)
        {
            var results = new FilterResults();
            try
            {
                var list = mNetworkList;
                var rowsCount = list.Count;
                // An empty constraint returns the whole list as it is. A null constraint skips
                // every match check, so every channel is dropped and the result is empty.
                if (constraint != null && constraint.Length() == 0)
                {
                    results.Values = Java.Lang.Object.FromArray(list.Select(r => r.ToJavaObject()).ToArray());
                    results.Count = list.Count;
                    return results;
                }
                // The capacity is set to the channel count because each channel produces at most
                // one entry.
                var networkTopViewModelList = new List<ChannelDataWithListOfUnitaryControllersViewModel>(rowsCount);

                for (var pos = 0; pos < rowsCount; pos++)
                {
                    var channelChekedContoller = false;
                    var networkTopViewModel = list.ElementAt(pos);
                    var networkViewModelList = networkTopViewModel.UnitaryControllerList;
                    var filteredNetworkViewModelList = new List<ControllerViewModel>();
                    var controllerNameStg = "";
                    var controllerInsteNumber = "";
                    var controllerUniqueID = "";
                    // A channel without a plant controller keeps empty strings, which never
                    // contain a non-empty constraint, so it can match only through its unitary
                    // controllers.
                    if (networkTopViewModel.PlantControllerViewModel != null)
                    {
                        controllerNameStg = networkTopViewModel.PlantControllerViewModel.ControllerName.ToLower();
                        controllerInsteNumber = networkTopViewModel.PlantControllerViewModel.InstanceNumber.ToString().ToLower();
                        controllerUniqueID = TypeCast.ToString(networkTopViewModel.PlantControllerViewModel.UniqueId).ToLower();
                    }

                    if (constraint != null && constraint.Length() > 0)
                    {
                        // Both sides are lower-cased before the substring test; for example, the
                        // constraint "12" matches instance number 112, or a name such as "ahu12".
                        if (controllerNameStg != null && controllerNameStg.Contains(constraint.ToString().ToLower()) ||
                            controllerInsteNumber.Contains(constraint.ToString().ToLower()) ||
                            controllerUniqueID != null && controllerUniqueID.Contains(constraint.ToString().ToLower()))
                        {
                            channelChekedContoller = true;
                            // When the plant controller matches, every unitary controller of the
                            // channel is kept.
                            filteredNetworkViewModelList.AddRange(networkViewModelList);
                        }
                    }

                    var netCount = networkViewModelList.Count;
                    // The loop condition skips the per-controller checks once the channel has
                    // matched, so no controller is added twice.
                    for (var controllerPos = 0; !channelChekedContoller && controllerPos < netCount; controllerPos++)
                    {
                        var networkViewModel = networkViewModelList.ElementAt(controllerPos);
                        controllerNameStg = networkViewModel.ControllerName.ToLower();
                        controllerInsteNumber = networkViewModel.InstanceNumber.ToString().ToLower();
                        controllerUniqueID = TypeCast.ToString(networkViewModel.UniqueId).ToLower();

                        if (constraint != null && constraint.Length() > 0)
                        {
                            if ((controllerNameStg != null && controllerNameStg.Contains(constraint.ToString().ToLower())) ||
                                controllerInsteNumber.Contains(constraint.ToString().ToLower()) ||
                                (controllerUniqueID != null && controllerUniqueID.Contains(constraint.ToString().ToLower())))
                            {
                                filteredNetworkViewModelList.Add(networkViewModel);
                            }
                        }
                    }
                    // A channel is kept if its plant controller or at least one unitary controller
                    // matched; for example, a channel with three controllers where only one name
                    // contains "vav" yields a copy holding just that controller.
                    if (filteredNetworkViewModelList.Count > 0 || channelChekedContoller)
                    {
                        // A new view model is built so that the entries of the source list keep
                        // their full controller lists; both check flags are copied, so the
                        // selection state carries over.
                        var networkViewModel = new ChannelDataWithListOfUnitaryControllersViewModel()
                        {
                            ChannelCoreModel = networkTopViewModel.ChannelCoreModel,
                            PlantControllerViewModel = networkTopViewModel.PlantControllerViewModel,
                            UnitaryControllerList = filteredNetworkViewModelList,
                            ChannelIsChecked = networkTopViewModel.ChannelIsChecked,
                            ChannelTopIsChecked = networkTopViewModel.ChannelTopIsChecked
                        };
                        networkTopViewModelList.Add(networkViewModel);
                    }
                }
                // FilterResults.Values holds a Java object, so each view model is converted and
                // the results are packed into a Java array.
                results.Values = Java.Lang.Object.FromArray(networkTopViewModelList.Select(r => r.ToJavaObject()).ToArray());
                results.Count = networkTopViewModelList.Count;
            }
            catch (System.Exception ex)
            {
                // On failure, Values may never have been set, and PublishResults then returns
                // without changing the adapter.
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                mNetworkadapter.DisplayMessage("Search", "Failed to search");
            }

            constraint?.Dispose();
            return results;
        }

        protected override void PublishResults(ICharSequence constraint, FilterResults results)
        {
            try
            {
                // A missing result leaves the adapter's current list on screen.
                if (results == null || results.Values == null)
                {
                    return;
                }
                // The Java objects are converted back into view models, and the resulting list
                // replaces the adapter's channel list.
                mNetworkadapter.SetChannelList(results.Values.ToArray<Java.Lang.Object>().Select(r => r.ToNetObject<ChannelDataWithListOfUnitaryControllersViewModel>()).ToList());
                // Groups are expanded only when something matched. The fragment's activity must be
                // a HomeActivity, or the cast throws and the catch reports a failed search.
                if (results.Count > 0)
                {
                    ((HomeActivity)mNetworkFragment.Activity).ExpandAll(results.Count);
                }
                // Called after the list has been replaced, so the view redraws with the filtered
                // channels.
                mNetworkadapter.NotifyDataSetChanged();
                constraint?.Dispose();
                results.Dispose();
                
            }
            catch (System.Exception ex)
            {
                Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                mNetworkadapter.DisplayMessage("Search", "Failed to search");
            }
            
        }
    }
}
