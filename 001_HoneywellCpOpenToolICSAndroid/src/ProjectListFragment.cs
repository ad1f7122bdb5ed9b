/*
 * Lists the stored projects in reverse of the order the project service returns them, each flagged
 * with its sync state, and lets the user select one row at a time. Confirming with the check
 * button makes the selected project the open one when it differs from the current one. It then
 * notifies the parent callback, shows a message dialog, refreshes the adapter and sends the host
 * to the overview. With a row selected, the removal menu item pushes ProjectRemoveFragment onto
 * the back stack. The parent must call SetData before any list tap, confirm or Notify, since those
 * call the callback without a null check.
 */
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Adapter;
using Honeywell.CpOpen.Tool.ICS.Android.ViewHolder;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;
using Activity = Android.Support.V7.App.AppCompatActivity;
using AlertDialog = Android.App.AlertDialog;
using ListFragment = Android.Support.V4.App.ListFragment;

using Android.App;
using Android.Graphics;
using Android.Support.V4.Content;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CpOpen.Tool.ICS.Android.Helper;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    public class ProjectListFragment : ListFragment, IAdapterCallback, IDialogInterfaceOnClickListener
    {
        private IList<ProjectCoreModel> _projectIDList;
        private IList<OverviewItemCoreModel> _controllerStatus;
        /// <summary>
        /// Index of the selected row in _projectIDList, or -1 when nothing is selected.
        /// </summary>
        private int _selectedIndex = -1;
        private View _fragmentView;
        private IProjectService _projectService;
        private IOverviewControllerService _overviewControllerService;
        private IOverviewService _overviewService;
        private IOpenProjectManager _openProjectManager;
        /// <summary>
        /// Parent callback set through SetData; list taps, confirmations and Notify invoke it.
        /// </summary>
        private ProjectListFragmentCallback _expListCallback;
        private Button _checkmarkSelectedButton;
        private ProjectListAdapter _projectListAdapter;
        private AlertDialog _projectListMessageDialogView;
        private TextView _messageTitle;
        private TextView _listViewTitle;

        public ProjectListFragment()
        {
            _projectIDList = new List<ProjectCoreModel>();

        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            _fragmentView = inflater.Inflate(Resource.Layout.fragment_project_list, container, false);
            // Built once for each view creation and reused by every project switch; the first
            // Click handler below dismisses it.
            _projectListMessageDialogView = ICSDialogHelper.ProjectDialogView(Activity);
            _messageTitle = _projectListMessageDialogView.FindViewById<TextView>(Resource.Id.commonMessage);
            _checkmarkSelectedButton = _fragmentView.FindViewById<Button>(Resource.Id.menu_check);
            // Subscribed once, ahead of the switch handler, so a confirm click closes the dialog
            // of an earlier switch before the new one shows.
            _checkmarkSelectedButton.Click += (sender, arg) => { _projectListMessageDialogView.Dismiss(); };

            ICSDialogHelper.ProjectDialogView(Activity);

            _controllerStatus = new List<OverviewItemCoreModel>();
            _projectService = InversionOfControlWrapper.GetInstance().Create<IProjectService>();
            _overviewControllerService = InversionOfControlWrapper.GetInstance().Create<IOverviewControllerService>();
            _overviewService = InversionOfControlWrapper.GetInstance().Create<IOverviewService>();
            _openProjectManager = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>();

            // The projects must be loaded before BindData, which sizes the UI from them and builds
            // the adapter over this list.
            LoadProjects();

            BindData();

            HasOptionsMenu = true;

            return _fragmentView;
        }

        /// <summary>
        /// Reads the projects, each marked synced when it has no unsent changes.
        /// </summary>
        private void LoadProjects()
        {
            var allProjects = _projectService.GetAll();
            // A null result from GetAll becomes an empty list, so the later Count checks are safe.
            _projectIDList = allProjects == null ? new List<ProjectCoreModel>() : allProjects.ToList();

            OrderProjectsByTime();

            var changesetDataRetriever = InversionOfControlWrapper.GetInstance().Create<IChangesetDataRetriever>();
            foreach (var project in _projectIDList)
            {
                // Stored as an int flag: 1 when the retriever reports the project synced, 0
                // otherwise.
                project.IsSynced = changesetDataRetriever.IsAppSynced(project.Id) ? 1 : 0;
            }
        }

        /// <summary>
        /// Reverses the order from GetAll: A, B, C becomes C, B, A.
        /// </summary>
        private void OrderProjectsByTime()
        {
            var newList = new List<ProjectCoreModel>();
            for (int i = _projectIDList.Count - 1; i > -1; i--)
            {
                newList.Add(_projectIDList[i]);
            }
            _projectIDList = newList;
        }


        private void BindData()
        {
            _listViewTitle = _fragmentView.FindViewById<TextView>(Resource.Id.project_list_title);
            // With no projects, the check button and the list title are hidden; otherwise both are
            // shown.
            if (_projectIDList.Count == 0)
            {
                _checkmarkSelectedButton.Visibility = ViewStates.Gone;
                _listViewTitle.Visibility = ViewStates.Gone;
            }
            else
            {
                _checkmarkSelectedButton.Visibility = ViewStates.Visible;
                _listViewTitle.Visibility = ViewStates.Visible;
            }
            // A new adapter is built on each bind over the current list, and it receives the open
            // project id so that row can be marked.
            _projectListAdapter = new ProjectListAdapter(Activity, _projectIDList, this, _openProjectManager.GetOpenProjectId());
            ListAdapter = _projectListAdapter;
        }

        /// <summary>
        /// Reloads the list as OnCreateView loads it, with nothing selected.
        /// </summary>
        public void Notify()
        {
            LoadProjects();
            _selectedIndex = -1;
            BindData();
            // Also notifies the parent so it can react to the reloaded list.
            _expListCallback.OnActionCalled();
        }

        /// <summary>
        /// Adds the removal screen over the containerex view and pushes it onto the back stack, so
        /// Back returns to this list. The fragment receives the selected index and this list as its
        /// owner.
        /// </summary>
        private void NavigateToRemoveProjectPage(int position)
        {
            var projectRemoveFragment = new ProjectRemoveFragment();
            projectRemoveFragment.SetData(position, this);

            Logger.Debug("Fragment", () => "ProjectRemoveFragment instance created");
            var transaction = FragmentManager.BeginTransaction();
            transaction.Add(Resource.Id.containerex, projectRemoveFragment, projectRemoveFragment.Tag.ToString());
            transaction.AddToBackStack(null);
            Logger.Debug("Transaction", () => "Add(R.Id.container, mManageOrganizationListFragment,TAG_PROJECT_LIST_FRAGMENT)");

            Logger.Debug("Fragement", () => "Transaction commit");
            transaction.Commit();
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {

            // An empty list clears the menu. Otherwise the menu is inflated only when no items are
            // visible, which keeps the entries from being added twice.
            if (IsProjectListEmpty())
            {
                if (menu != null)
                {
                    menu.Clear();
                }
            }
            else
            {
                if (menu != null && !menu.HasVisibleItems)
                {
                    inflater.Inflate(Resource.Menu.embedded_context_project_list_menu, menu);
                }
            }

            base.OnCreateOptionsMenu(menu, inflater);
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Switches only when a row is selected and it is not already the open project. The new
            // id is stored first, so the parent callback, the adapter's SetOpenProjectId and the
            // overview navigation all see the new project.
            _checkmarkSelectedButton.Click += (sender, e) =>
            {
                var openProjectId = _openProjectManager.GetOpenProjectId();
                if (_selectedIndex != -1 && !_projectIDList[_selectedIndex].Id.Equals(openProjectId))
                {
                    _openProjectManager.SetProjectId(_projectIDList[_selectedIndex].Id);
                    _expListCallback.OnActionCalled();
                    ShowProjectListMessageDialog();
                    _projectListAdapter.SetOpenProjectId();
                    NavigateToOverview();
                }
            };
        }

        private void ShowProjectListMessageDialog()
        {
            // The font is reloaded from assets on every show, using the asset path held in the
            // medium_font string resource.
            _messageTitle.Typeface = Typeface.CreateFromAsset(Context.Assets, ContextCompat.GetString(Context, Resource.String.medium_font));

            _projectListMessageDialogView.Show();
        }

        private void NavigateToOverview()
        {
            // Logs the project selection to analytics before the host switches to the overview.
            Analytics.LogAnalytics("ProjectsTab", new Dictionary<string, string> { { "Command", "Project Select" } });

            var homeActivity = Activity as HomeActivity;
            homeActivity?.OnSelectProject();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.project_removal:
                    // Removal needs a selected row; without one, the item is reported as not
                    // handled.
                    if (IsPositionInvalid())
                    {
                        return false;
                    }
                    NavigateToRemoveProjectPage(_selectedIndex);
                    return true;
            }
            return false;
        }

        public int GetSelectedIndex()
        {
            return _selectedIndex;
        }

        public bool HasProjectSelected()
        {
            return _selectedIndex != -1;
        }

        public void SetData(ProjectListFragmentCallback projectListFragmentCallback)
        {
            Analytics.LogAnalyticsEvent("LocalProjectListC");
            Logger.Debug("Setting Call back listener ", () => "");
            _expListCallback = projectListFragmentCallback;
        }

        /// <summary>
        /// Only the negative button of a dialog refreshes the adapter; other buttons are ignored.
        /// </summary>
        public void OnClick(IDialogInterface dialog, int which)
        {
            switch (which)
            {
                case (int)DialogButtonType.Negative:
                    _projectListAdapter.NotifyDataSetChanged();
                    break;

            }
        }

        /// <summary>
        /// Tapping the selected row again clears the selection. Starting from -1, tapping row 2
        /// selects it, and tapping row 2 again returns to -1. The check button is shown only while
        /// a row is selected, and the parent is notified before the adapter redraws.
        /// </summary>
        public override void OnListItemClick(ListView lv, View v, int position, long id)
        {
            if (_selectedIndex == position)
            {
                _selectedIndex = -1;
            }
            else
            {
                _selectedIndex = position;
            }
            _projectListAdapter.SelectedItem = _selectedIndex;

            _checkmarkSelectedButton.Visibility = _selectedIndex == -1 ? ViewStates.Gone : ViewStates.Visible;

            _expListCallback.OnActionCalled();
            _projectListAdapter.NotifyDataSetChanged();
        }

        private bool IsPositionInvalid()
        {
            return _selectedIndex == -1;
        }

        private bool IsProjectListEmpty()
        {
            // A null list counts as empty, as does a list with no items.
            return _projectIDList == null || _projectIDList.Count == 0;
        }

        public interface ProjectListFragmentCallback
        {
            void OnActionCalled();
        }
    }
}
