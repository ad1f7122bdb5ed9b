/*
 * Stores filter groups by integer position, each with a header, a value list and a set of selected
 * ids that is created on first access. Derived presenters add their groups with AddGroup and read
 * the selection back with GetActiveSelection, which yields nothing unless IsActivated is set.
 * CacheFilters and ResetToCachedFilters take and restore a deep copy of the selection, so an edit
 * can be undone. The options row is never stored as selected.
 */
using System.Collections.Generic;
using System.Linq;
using Honeywell.CPOpen.Tool.ICS.Presentation.Enums;
using Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Presenters.Filters
{
    /// <summary>
    /// Filter groups, each a header and its values, and the ids selected per group. A group that
    /// offers values starts with the select-all / deselect row (Id -1).
    /// </summary>
    public abstract class FiltersPresenterBase : IFiltersPresenter
    {
        /// <summary>
        /// Id of the select-all row placed at the head of each non-empty group, so it must not
        /// equal any real value id.
        /// </summary>
        private const int OptionsRowId = -1;

        private readonly Dictionary<int, IList<FilterData>> _filters = new Dictionary<int, IList<FilterData>>();
        private readonly Dictionary<int, string> _headers = new Dictionary<int, string>();
        /// <summary>
        /// Selection per group position. ResetToCachedFilters replaces this whole dictionary, so a
        /// set taken from it earlier goes stale.
        /// </summary>
        private Dictionary<int, HashSet<int>> _selected = new Dictionary<int, HashSet<int>>();
        /// <summary>
        /// Snapshot made by CacheFilters. It starts empty, so restoring before any cache clears
        /// every selection.
        /// </summary>
        private Dictionary<int, HashSet<int>> _cached = new Dictionary<int, HashSet<int>>();

        public bool IsActivated { get; set; }

        public IDictionary<int, IList<FilterData>> GetFilterDictionary()
        {
            // Returns the live dictionary rather than a copy, so a change made by the caller
            // changes the groups.
            return _filters;
        }

        public string GetFilterHeaderName(int groupPosition)
        {
            string header;
            // An unknown position gives an empty header instead of an exception.
            return _headers.TryGetValue(groupPosition, out header) ? header : string.Empty;
        }

        public int TotalFiltersSelectedNumber()
        {
            return _selected.Values.Sum(ids => ids.Count);
        }

        public int TotalFiltersExceptFirstSelectedNumber()
        {
            // Leaves out only the group at position 0, whatever that group holds in the derived
            // presenter.
            return _selected.Where(group => group.Key != 0).Sum(group => group.Value.Count);
        }

        public int SelectedFiltersNumber(FilterLevel filterLevel)
        {
            return SelectedFiltersNumber((int)filterLevel);
        }

        public int SelectedFiltersNumber(int groupPosition)
        {
            // Asking about an unknown group creates an empty set for it and returns 0.
            return GetSelected(groupPosition).Count;
        }

        public bool IsSelected(FilterData filterData, int groupPosition)
        {
            return GetSelected(groupPosition).Contains(filterData.Id);
        }

        public void ApplyFilter(int groupPosition, FilterData filterData, bool select)
        {
            // The options row is handled by ApplyAllFilters, so toggling it here changes nothing.
            if (filterData.Id == OptionsRowId)
            {
                return;
            }

            // The sets ignore duplicates: selecting an id twice keeps one entry, and removing an
            // id that is not there does nothing.
            if (select)
            {
                GetSelected(groupPosition).Add(filterData.Id);
            }
            else
            {
                GetSelected(groupPosition).Remove(filterData.Id);
            }
        }

        public void ApplyAllFilters(int groupPosition, bool apply)
        {
            HashSet<int> selected = GetSelected(groupPosition);
            // The set is cleared first, so apply=false deselects all. With apply=true every value
            // id except the options row is then added; for example, values -1, 4 and 7 give the
            // selection {4, 7}.
            selected.Clear();
            IList<FilterData> values;
            if (apply && _filters.TryGetValue(groupPosition, out values))
            {
                selected.UnionWith(values.Where(value => value.Id != OptionsRowId).Select(value => value.Id));
            }
        }

        public void CacheFilters()
        {
            // Each group's set is copied, so later edits to _selected leave the snapshot
            // untouched.
            _cached = Copy(_selected);
        }

        public void ResetToCachedFilters()
        {
            _selected = Copy(_cached);
        }

        /// <summary>
        /// Clears one group, also in the cached selection.
        /// </summary>
        public void ResetFilter(FilterLevel filterLevel)
        {
            GetSelected((int)filterLevel).Clear();
            // The group is removed from the snapshot rather than emptied. After a restore, the
            // group's set is created empty again on first access.
            _cached.Remove((int)filterLevel);
        }

        /// <summary>
        /// Clears every group and switches the filter off.
        /// </summary>
        public void ResetFilter()
        {
            _selected.Clear();
            _cached.Clear();
            IsActivated = false;
        }

        /// <summary>
        /// The ids selected in a group while the filter is activated; empty otherwise.
        /// </summary>
        protected List<int> GetActiveSelection(int groupPosition)
        {
            // Returns a copy, so the caller can change it freely. Its order follows the set's
            // enumeration, not the order in which ids were selected.
            return IsActivated ? GetSelected(groupPosition).ToList() : new List<int>();
        }

        protected void AddGroup(int groupPosition, string header, IEnumerable<FilterData> values)
        {
            var rows = values.ToList();
            // A group with no values gets no options row, so an empty group stays empty, as Level0
            // does in the network filters.
            if (rows.Count > 0)
            {
                rows.Insert(0, new FilterData(OptionsRowId, string.Empty));
            }

            // Adding a position again replaces its values and header but keeps any selection
            // already held for it.
            _filters[groupPosition] = rows;
            _headers[groupPosition] = header;
        }

        private HashSet<int> GetSelected(int groupPosition)
        {
            HashSet<int> selected;
            if (!_selected.TryGetValue(groupPosition, out selected))
            {
                selected = new HashSet<int>();
                _selected[groupPosition] = selected;
            }

            return selected;
        }

        private static Dictionary<int, HashSet<int>> Copy(Dictionary<int, HashSet<int>> selection)
        {
            return selection.ToDictionary(group => group.Key, group => new HashSet<int>(group.Value));
        }
    }
}
