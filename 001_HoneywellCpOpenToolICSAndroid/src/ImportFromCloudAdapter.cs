/*
 * Lists cloud projects with a tap action on each row. The action imports a project not yet
 * downloaded, or syncs one already downloaded, and reports the row position to a callback. The
 * adapter keeps three list references: the displayed list, an original list and an item list
 * sorted by name in the constructor. Only the displayed list drives Count, the indexer and
 * GetView. SetProjectSearchList replaces only the displayed list, while SetProjectList resets all
 * three to one unsorted list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Adapter.Filters;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Java.Util;
using static Android.Widget.AbsListView;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    [Activity(Label = "ImportProjectAdapter")]
    public class ImportFromCloudAdapter : BaseAdapter<ProjectCoreModel>, IFilterable
    {
        #region Fields
        private readonly Activity _context;
        public List<ProjectCoreModel> _cloudProjectList;
        public List<ProjectCoreModel> _cloudProjectOriginalList;
        /// <summary>
        /// Holds a name-sorted copy only when set by the constructor; SetProjectList stores the
        /// given list as is.
        /// </summary>
        public List<ProjectCoreModel> _cloudProjectItems;
        private Typeface typeMedium, typeBook;
        ImportFromCloudAdapter.IImportFromCloudCallback _importFromCloudCallback;
        /// <summary>
        /// The setter casts to SearchFilter, so assigning any other Filter type throws
        /// InvalidCastException.
        /// </summary>
        public new Filter Filter
        {
            get
            {
                return _filter;
            }
            set
            {
                _filter = (SearchFilter)value;
            }
        }

        private SearchFilter _filter;
        #endregion
        #region Constructors
        public ImportFromCloudAdapter(Activity activity, List<ProjectCoreModel> sourceList, IImportFromCloudCallback callback) : base()
        {
            _context = activity;
            _cloudProjectList = sourceList;
            // Both fields start as the same list object and only diverge once SetProjectSearchList
            // replaces the displayed one.
            _cloudProjectOriginalList = sourceList;
            _cloudProjectItems = _cloudProjectList.OrderBy(s => s.ProjectName).ToList();
            Filter = new SearchFilter(this);
            _importFromCloudCallback = callback;
            typeBook = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Book.otf");
            typeMedium = Typeface.CreateFromAsset(activity.Assets, "fonts/HoneywellSans-Medium.otf");
        }
        #endregion

        public void SetProjectList(List<ProjectCoreModel> list)
        {
            this._cloudProjectList = list;
            this._cloudProjectItems = list;
            this._cloudProjectOriginalList = list;
        }

        /// <summary>
        /// Changes what Count, the indexer and GetView see without touching the original or sorted
        /// lists.
        /// </summary>
        public void SetProjectSearchList(List<ProjectCoreModel> list)
        {
            this._cloudProjectList = list;
        }

        #region Override Methods
        public override long GetItemId(int position)
        {
            return position;
        }
        #endregion

        #region BaseAdapter overrides
        public override int Count
        {
            get
            {
                // A null displayed list counts as empty.
                return _cloudProjectList == null ? 0 : _cloudProjectList.Count;
            }
        }

        public override ProjectCoreModel this[int position]
        {
            get
            {
                return _cloudProjectList[position];
            }
        }
        #endregion

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View itemView = convertView;
            SourceHolder holder;

            // Rows are recycled: the holder stored in the Tag avoids repeated FindViewById calls
            // on reused views.
            if (itemView == null)
            {
                holder = new SourceHolder();
                itemView = _context.LayoutInflater.Inflate(Resource.Layout.cloud_project_row_layout, null);
                holder.DownloadIconRL = itemView.FindViewById<LinearLayout>(Resource.Id.rl_cloud_import_layout);
                holder.DownloadIcon = itemView.FindViewById<ImageView>(Resource.Id.iv_cloud_download_layout);
                holder.ProjectName = itemView.FindViewById<TextView>(Resource.Id.tv_cloud_name);
                holder.LastSyncedDate = itemView.FindViewById<TextView>(Resource.Id.tv_cloud_lastSyncedDate);
                holder.CloudUpdateButton = itemView.FindViewById<TextView>(Resource.Id.tv_cloud_update_layout);
                itemView.Tag = holder;
            }
            else
            {
                holder = itemView.Tag as SourceHolder;
            }
            var item = _cloudProjectList != null && _cloudProjectList.Count > 0 && _cloudProjectList.Count >= position ?
                _cloudProjectList[position] : null;
            holder.ProjectName.Text = item.ProjectName;
            // Parsed with the invariant culture, so the stored text must be in a form that culture
            // reads. It is shown as abbreviated month, day, year and 12-hour time.
            holder.LastSyncedDate.Text = DateTime.Parse(item.LastSyncedDateTime, System.Globalization.CultureInfo.InvariantCulture).ToString("MMM. dd yyyy hh:mm"); ;
            // Downloaded projects show the update button and hide the download icon; every other
            // status shows the reverse.
            holder.CloudUpdateButton.Visibility = item.DownloadStatus == ProjectCoreModel.ProjectStatus.Downloaded ? ViewStates.Visible : ViewStates.Gone;
            holder.DownloadIcon.Visibility = item.DownloadStatus == ProjectCoreModel.ProjectStatus.Downloaded ? ViewStates.Gone : ViewStates.Visible;

            // A new listener is attached on each bind, so a recycled row carries the current
            // position and status, not those of the project it showed before.
            itemView.SetOnClickListener(new ClickListener(_context, this, position, item.DownloadStatus == ProjectCoreModel.ProjectStatus.Downloaded));
            return itemView;
        }

        public override void NotifyDataSetChanged()
        {
            base.NotifyDataSetChanged();
        }

        #region Source Holder Class
        private class SourceHolder : Java.Lang.Object
        {
            public TextView ProjectName { get; set; }
            public TextView LastSyncedDate { get; set; }
            public TextView CloudUpdateButton { get; set; }
            public ImageView DownloadIcon { get; set; }
            public LinearLayout DownloadIconRL { get; set; }
        }
        #endregion

        #region ClickListener Class
        private class ClickListener : Java.Lang.Object, View.IOnClickListener
        {
            private readonly Activity _context;
            private readonly ImportFromCloudAdapter _adapter;
            private readonly int _position;
            private readonly bool _sync;

            public ClickListener(Activity context, ImportFromCloudAdapter adapter, int position, bool sync)
                : base()
            {
                _context = context;
                _adapter = adapter;
                _position = position;
                _sync = sync;
            }

            public void OnClick(View view)
            {
                // The position counts within the displayed list at bind time, so it points into
                // the search list whenever one is set.
                if (_sync)
                {
                    _adapter._importFromCloudCallback?.StartSyncing(_position);
                }
                else
                {
                    _adapter._importFromCloudCallback?.StartImporting(_position);
                }
            }
        }
        #endregion

        /// <summary>
        /// Implemented by the callback passed to the constructor; both methods receive the tapped
        /// row's position.
        /// </summary>
        public interface IImportFromCloudCallback
        {
            void StartImporting(int position);
            void StartSyncing(int position);
        }
    }
}
