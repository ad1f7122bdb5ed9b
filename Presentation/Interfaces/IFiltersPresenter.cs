using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// Groups of filter values, keyed by group position from 0, and the values selected in each.
    /// A filter applies while it is activated.
    /// </summary>
    public interface IFiltersPresenter
    {
        bool IsActivated { get; set; }

        IDictionary<int, IList<FilterData>> GetFilterDictionary();

        string GetFilterHeaderName(int groupPosition);

        int TotalFiltersSelectedNumber();

        int TotalFiltersExceptFirstSelectedNumber();

        int SelectedFiltersNumber(FilterLevel filterLevel);

        int SelectedFiltersNumber(int groupPosition);

        bool IsSelected(FilterData filterData, int groupPosition);

        void ApplyFilter(int groupPosition, FilterData filterData, bool select);

        void ApplyAllFilters(int groupPosition, bool apply);

        /// <summary>
        /// Keeps the current selection, to go back to with ResetToCachedFilters.
        /// </summary>
        void CacheFilters();

        void ResetToCachedFilters();

        void ResetFilter(FilterLevel filterLevel);
    }
}
