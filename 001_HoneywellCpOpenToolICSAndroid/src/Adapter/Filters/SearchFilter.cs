/*
 * Narrows the cloud project list of an ImportFromCloudAdapter to projects whose names contain the
 * typed text, ignoring case. PerformFiltering first saves the adapter's full list as the search
 * base, collects matches and packs them as Java objects into FilterResults. PublishResults unpacks
 * them into the adapter's current items, passes them to SetProjectSearchList and refreshes the
 * view.
 */
using System;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Java.Lang;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.Android.Adapter.Filters
{
	public class SearchFilter : Filter
	{
		#region Private Members
        private ImportFromCloudAdapter _adapter;
		#endregion

		#region Constructor
		public SearchFilter(ImportFromCloudAdapter adapter)
		{
            _adapter = adapter;
		}
		#endregion

		#region Protected Methods
		protected override FilterResults PerformFiltering(ICharSequence constraint)
		{
            FilterResults returnObj = new FilterResults();
            List<ProjectCoreModel> resultData = new List<ProjectCoreModel>();

            // The base is saved only once, so later searches still run over the full list: typing
            // "ab" and then deleting back to "a" matches against every project, not just the "ab"
            // results.
            if(_adapter._cloudProjectOriginalList == null)
            {
                _adapter._cloudProjectOriginalList = _adapter._cloudProjectItems;
            }

            // A null constraint returns results with no Values, so PublishResults leaves the items
            // as they are.
            if (constraint == null)
            return returnObj;

            if (_adapter._cloudProjectOriginalList != null && _adapter._cloudProjectOriginalList.Any())
            {
                // Substring match on lowercased text: "lab" matches "Main Lab".
                resultData.AddRange(_adapter._cloudProjectOriginalList.Where(x => x.ProjectName.ToLower().Contains(constraint.ToString().ToLower())));
            }

            // FilterResults can only carry Java objects, so each model is converted here and
            // converted back in PublishResults.
            returnObj.Values = FromArray(resultData.Select(r => r.ToJavaObject()).ToArray());
            returnObj.Count = resultData.Count;

			constraint.Dispose();

			return returnObj;
		}

		protected override void PublishResults(ICharSequence constraint, FilterResults results)
		{
            // Results without values, as when filtering failed, keep the shown list.
            if (results.Values != null)
            {
                using (var values = results.Values)
                {
                    _adapter._cloudProjectItems = values.ToArray<Java.Lang.Object>().Select(r => r.ToNetObject<ProjectCoreModel>()).ToList();
                }
            }

            // Runs even when no values came back, re-sending the unchanged list.
            _adapter.SetProjectSearchList(_adapter._cloudProjectItems);
            _adapter.NotifyDataSetChanged();

            constraint?.Dispose();
            results.Dispose();
		}
        #endregion
    }
}
