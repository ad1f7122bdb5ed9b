using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CPOpen.Tool.ICS.Core;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    using Core = Honeywell.CPOpen.Tool.ICS.Core;

    /// <summary>
    /// The projects stored on this device: one is chosen to open it, and each row's menu syncs or
    /// deletes its project.
    /// </summary>
    [Activity(Label = "Projects", Theme = "@style/AppThemeHome", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ProjectListActivity : BaseActionBarActivity, ProjectListFragment.ProjectListFragmentCallback
    {
        private IProjectService _projectService;
        private IOpenProjectManager _openProjectManager;
        private ProjectListFragment _projectListFragment;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Logger.Debug("ActivityLifeCycleMethod", () => "ProjectListActivity : OnCreate at " + TimeProvider.GetCurrentTime());

            _projectService = InversionOfControlWrapper.GetInstance().Create<IProjectService>();
            _openProjectManager = InversionOfControlWrapper.GetInstance().Create<IOpenProjectManager>();

            SetContentView(Resource.Layout.ProjectListView);
            HeaderText = GetString(Resource.String.projects_title);
            SetUpActionBar();

            // The remove page of the list goes into containerex, above the list.
            _projectListFragment = new ProjectListFragment();
            _projectListFragment.SetData(this);
            SupportFragmentManager.BeginTransaction().Add(Resource.Id.projectListContainer, _projectListFragment).Commit();
        }

        /// <summary>
        /// The list's selection changed or a project was opened; the list menu follows it.
        /// </summary>
        public void OnActionCalled()
        {
            InvalidateOptionsMenu();
        }

        /// <summary>
        /// Shows the details and binaries of the chosen project. The details screen reads the
        /// project from the preferences the list writes for each row it draws, so the chosen
        /// project's values are written last.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId != Resource.Id.project_details || !_projectListFragment.HasProjectSelected())
            {
                return base.OnOptionsItemSelected(item);
            }
            var project = ((ProjectListAdapter)_projectListFragment.ListAdapter)[_projectListFragment.GetSelectedIndex()];
            var preferences = InversionOfControlWrapper.GetInstance().Create<IUserPreferences>();
            preferences.SetValue("ProjectId", project.Id);
            preferences.SetValue("ProjectName", project.ProjectName);
            preferences.SetValue("ProjectDescription", project.ProjectDescription);
            preferences.SetValue("LastSyncedDateTime", project.LastSyncedDateTime);
            using (var intent = new Intent(this, typeof(DetailsBinaryActivity)))
            {
                StartActivity(intent);
            }
            return true;
        }

        /// <summary>
        /// Pulls the project's changes and pushes the local ones, from the cloud or a Studio.
        /// </summary>
        public void SyncProject(int projectId, string guid)
        {
            using (var intent = new Intent(this, typeof(ImportProjectSourceActivity)))
            {
                intent.PutExtra(ImportProjectSourceActivity.IcsOperation, (int)Core.Constant.OperationType.Sync);
                intent.PutExtra(ImportProjectSourceActivity.PROJECTID, projectId);
                intent.PutExtra(ImportProjectSourceActivity.PROJECTGUID, guid);
                StartActivity(intent);
            }
        }

        /// <summary>
        /// Asks first, then removes the project.
        /// </summary>
        public void DeleteProject(int projectId)
        {
            DialogHelper.DisplayQuestion(this, GetString(Resource.String.delete_project_title), GetString(Resource.String.delete_project_question), ok => RemoveProject(projectId));
        }

        /// <summary>
        /// Removes the project and all its data from the device, off the UI thread as it clears
        /// every table of the project; deleting the open project leaves no project open. The list
        /// is then reloaded and done runs.
        /// </summary>
        public void RemoveProject(int projectId, Action done = null)
        {
            BackgroundTaskExecutor.Execute(() =>
            {
                try
                {
                    _projectService.Delete(projectId);
                    if (_openProjectManager.GetOpenProjectId() == projectId)
                    {
                        _openProjectManager.SetProjectId(0);
                    }
                    UITaskExecutor.Execute(() =>
                    {
                        _projectListFragment.Notify();
                        done?.Invoke();
                    });
                }
                catch (BaseException ex)
                {
                    Logger.Fatal("Exception", () => $"Message: {ex.Message}\n Stacktrace: {ex.StackTrace} at time {TimeProvider.GetCurrentTime()}");
                    UITaskExecutor.Execute(() => DisplayExceptionMessage(ex.UserMessage));
                }
            });
        }
    }
}
