/*
 * Binds a list of project records to Android list rows and routes each row's options menu back to
 * the hosting project-list activity. GetView fills a recycled or newly inflated row through a
 * cached ViewHolder, shows the sync label only for synced projects, and marks the row whose Id
 * matches the open project manager's id. Each bind also copies the drawn project's fields into
 * user preferences. Add, remove and clear change the shared list and then ask the list to redraw.
 * Delete and Sync menu choices pass the row's project Id (and Guid for sync) to the activity.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using System.Collections.Generic;
using System.Linq;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Adapter over ProjectCoreModel rows; the base adapter asks it for Count, items and views by
    /// position.
    /// </summary>
    [Activity(Label = "ProjectListAdapter")]
    public class ProjectListAdapter : BaseAdapter<ProjectCoreModel>
    {
        /// <summary>
        /// Assigned only by the four-argument constructor; GetView uses it to inflate rows when no
        /// view is offered for reuse.
        /// </summary>
        public LayoutInflater Inflater;
        /// <summary>
        /// Backing data for every row; each method that changes it then calls NotifyDataSetChanged
        /// so the list redraws.
        /// </summary>
        private readonly List<ProjectCoreModel> _projectCoreModelList;
        private Typeface _typeBook, _typeMedium, _typeBold;
        private RelativeLayout.LayoutParams _param;
        /// <summary>
        /// The project bound by the latest GetView call; ValueSyncUp reads it, so it must be set
        /// before that call.
        /// </summary>
        private ProjectCoreModel _model;
        private readonly IUserPreferences _preferences;
        private readonly IOpenProjectManager _openProjectManager;
        private readonly ProjectListActivity _activity;

        public ProjectListAdapter(List<ProjectCoreModel> projectList, ProjectListActivity activity)
        {
            // The list is stored as given, so it is the same object the caller passed in, not a
            // copy.
            _projectCoreModelList = projectList;
            _activity = activity;
            // Both services are resolved once per adapter through the IoC wrapper and reused for
            // every row.
            _preferences = InversionOfControlWrapper.GetInstance().Create<IUserPreferences>();
            _openProjectManager = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>();

            // The three typefaces come from the activity's asset fonts folder, are created once
            // here and are shared by all rows.
            _typeBook = Typeface.CreateFromAsset(_activity.Assets, "fonts/HoneywellSans-Book.otf");
            _typeMedium = Typeface.CreateFromAsset(_activity.Assets, "fonts/HoneywellSans-Medium.otf");
            _typeBold = Typeface.CreateFromAsset(_activity.Assets, "fonts/HoneywellSans-Bold.otf");
        }

        /// <summary>
        /// ProjectListFragment's list; its host must be the ProjectListActivity that the row menus
        /// call. The rows mark the open project themselves, and SelectedItem is the fragment's row.
        /// </summary>
        public ProjectListAdapter(Activity activity, IList<ProjectCoreModel> projectList, IAdapterCallback adapterCallback, int openProjectId)
            : this(projectList.ToList(), (ProjectListActivity)activity)
        {
            // The four-argument constructor passes a ToList copy of the projects, so later edits
            // to the caller's IList do not reach this adapter.
            Inflater = activity.LayoutInflater;
        }

        /// <summary>
        /// -1 stands for no selected row; nothing in this adapter reads or changes it.
        /// </summary>
        public int SelectedItem { get; set; } = -1;

        /// <summary>
        /// Only triggers a redraw; each redrawn row asks the open project manager again for the
        /// open id.
        /// </summary>
        public void SetOpenProjectId()
        {
            NotifyDataSetChanged();
        }

        /// <summary>
        /// The row position is the id, so ids move when an earlier row is removed.
        /// </summary>
        public override long GetItemId(int position)
        {
            return position;
        }

        public override int Count
        {
            get { return _projectCoreModelList.Count; }
        }

        public override ProjectCoreModel this[int position]
        {
            get { return _projectCoreModelList[position]; }
        }

        /// <summary>
        /// Writes the current _model under fixed preference keys. It runs on every bind, so after
        /// rows 0 to 4 are drawn the preferences hold row 4's values.
        /// </summary>
        private void ValueSyncUp()
        {
            _preferences.SetValue("ProjectId", _model.Id);
            _preferences.SetValue("ProjectName", _model.ProjectName);
            _preferences.SetValue("ProjectDescription", _model.ProjectDescription);
            _preferences.SetValue("DownloadStatus", _model.DownloadStatus);
            _preferences.SetValue("ProjectLatestVersionId", (_model.ProjectLatestVersionId.ToString() ?? ""));
            _preferences.SetValue("IsSynced", _model.IsSynced);
            _preferences.SetValue("LastSyncedDateTime", _model.LastSyncedDateTime);
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            View view = convertView;
            // With a null or empty list nothing is bound, and convertView is returned as it came,
            // which may be null.
            if (_projectCoreModelList != null && _projectCoreModelList.Count > 0)
            {
                var baseModel = _projectCoreModelList[position];
                // Every row that gets drawn is forced back to NotDownloaded in the shared list, so
                // this status never survives a redraw, whatever the model held before.
                baseModel.DownloadStatus = ProjectCoreModel.ProjectStatus.NotDownloaded;
                _model = _projectCoreModelList[position];

                ViewHolder viewHolder;
                // The list passes back scrolled-off rows as convertView; only when none is offered
                // is a row inflated and its child views looked up once.
                if (view == null) // no view to re-use, create new
                {
                    viewHolder = new ViewHolder();
                    view = Inflater.Inflate(Resource.Layout.ProjectListRowLayout, null); //null ViewGroup parent is acceptable for ListView

                    viewHolder.ProjectNames = view.FindViewById<TextView>(Resource.Id.textView2a);
                    viewHolder.Synced = view.FindViewById<TextView>(Resource.Id.status);
                    viewHolder.IsSelected = view.FindViewById<View>(Resource.Id.IsSelected);
                    viewHolder.LastSyncedDate = view.FindViewById<TextView>(Resource.Id.lastSyncedDate);
                    viewHolder.OptionsMenu = view.FindViewById<RelativeLayout>(Resource.Id.optionMenu);
                    viewHolder.ProjectNames.Typeface = _typeBold;
                    viewHolder.Synced.Typeface = _typeBook;
                    viewHolder.LastSyncedDate.Typeface = _typeMedium;

                    view.Tag = viewHolder;
                    // The listener keeps the position it was built with, so the recycled branch
                    // below replaces it to match the row now shown.
                    viewHolder.OptionsMenu.SetOnClickListener(new OptionsClickListener(position, this));
                    viewHolder.OptionsMenu.Tag = position;
                }
                else
                {
                    // The as cast gives null when the Tag is not a ViewHolder, and then the
                    // listener is not replaced.
                    viewHolder = view.Tag as ViewHolder;
                    if (viewHolder != null)
                    {
                        viewHolder.OptionsMenu.SetOnClickListener(new OptionsClickListener(position, this));
                        viewHolder.OptionsMenu.Tag = position;
                    }
                }

                if (_model != null && viewHolder != null)
                {
                    viewHolder.ProjectNames.Text = _model.ProjectName;
                    viewHolder.LastSyncedDate.Text = "Last Synced: " + _model.LastSyncedDateTime.ToDisplayStringICS();
                }

                // These layout params belong to the name view and are changed in place; when
                // synced, the LeftOf rule keeps the name from running under the status label.
                _param = (RelativeLayout.LayoutParams)viewHolder.ProjectNames.LayoutParameters;
                // IsSynced is converted with TypeCast.ToBool; a false result removes the status
                // label from the layout with Gone.
                if (!TypeCast.ToBool(baseModel.IsSynced))
                {
                    viewHolder.Synced.Visibility = ViewStates.Gone;
                    viewHolder.ProjectNames.LayoutParameters = _param;
                }
                else
                {
                    viewHolder.Synced.Visibility = ViewStates.Visible;
                    _param.AddRule(LayoutRules.LeftOf, viewHolder.Synced.Id);
                    viewHolder.ProjectNames.LayoutParameters = _param;
                }

                ValueSyncUp();
                // Resets the name to the book face on every bind, which overrides the bold face
                // set when the row was created.
                viewHolder.ProjectNames.Typeface = _typeBook;
                viewHolder.LastSyncedDate.Typeface = _typeMedium;
                // Invisible rather than Gone keeps the marker's space, so rows line up whether or
                // not they hold the open project.
                viewHolder.IsSelected.Visibility = _openProjectManager.GetOpenProjectId() == _model.Id ? ViewStates.Visible : ViewStates.Invisible;
            }
            return view;
        }

        public void RemoveProjectFromList(int projectID)
        {
            // SingleOrDefault throws if two projects share the Id; when none matches, the method
            // returns without a redraw.
            var projectToRemove = _projectCoreModelList.Where(item => item.Id == projectID).SingleOrDefault();
            if (projectToRemove == null)
                return;
            _projectCoreModelList.Remove(projectToRemove);
            NotifyDataSetChanged();
        }

        public void AddProjects(List<ProjectCoreModel> projects)
        {
            // Appends without checking for Ids already in the list.
            _projectCoreModelList.AddRange(projects);
            NotifyDataSetChanged();
        }

        public void ClearData()
        {
            _projectCoreModelList.Clear();
            NotifyDataSetChanged();
        }

        void SyncProject(int position)
        {
            // The Id and Guid are read when the menu item is chosen, from whatever project is then
            // at the stored position.
            _activity?.SyncProject(_projectCoreModelList[position].Id, _projectCoreModelList[position].Guid);
        }

        void DeleteProject(int position)
        {
            _activity?.DeleteProject(_projectCoreModelList[position].Id);
        }


        /// <summary>
        /// Derives from Java.Lang.Object so it can be kept in a View's Tag and taken back out on
        /// reuse.
        /// </summary>
        private class ViewHolder : Java.Lang.Object
        {
            public TextView ProjectNames { get; set; }
            public RelativeLayout OptionsMenu { get; set; }
            public TextView Synced { get; set; }
            public TextView LastSyncedDate { get; set; }
            public TextView Update { get; set; }
            public ImageView IsSynced { get; set; }
            public View IsSelected { get; set; }
        }

        /// <summary>
        /// One instance per bind, holding the row position and the adapter whose activity handles
        /// the menu choice.
        /// </summary>
        private class OptionsClickListener : Java.Lang.Object, View.IOnClickListener
        {
            readonly int _position;
            readonly ProjectListAdapter _adapter;
            public OptionsClickListener(int inputPosition, ProjectListAdapter inputAdapter)
            {
                _position = inputPosition;
                _adapter = inputAdapter;
            }

            public void OnClick(View view)
            {
                if (view == null)
                {
                    return;
                }

                // The popup is anchored to the tapped options view and uses the adapter's activity
                // as its context.
                var popup = new PopupMenu(_adapter._activity, view);
                popup.Inflate(Resource.Menu.ProjectMenu);
                popup.Show();
                popup.MenuItemClick += (sender, menuItemClickEventArgs) =>
                {
                    // Only the delete and sync items do something; any other menu item is ignored.
                    switch (menuItemClickEventArgs.Item.ItemId)
                    {
                        case Resource.Id.delete:
                            {
                                _adapter.DeleteProject(_position);
                                break;
                            }
                        case Resource.Id.sync:
                            {
                                _adapter.SyncProject(_position);
                                break;
                            }
                    }
                };

            }
        }
    }
}
