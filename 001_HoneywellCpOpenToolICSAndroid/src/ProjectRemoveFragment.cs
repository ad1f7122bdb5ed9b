using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Honeywell.CpOpen.Tool.ICS.Android.Utility;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CpOpen.Tool.ICS.Android
{
    /// <summary>
    /// Asks whether to remove the project shown at a row of the project list, and removes it from
    /// the device: its data is deleted and it is no longer the open project. The list is then
    /// reloaded and this page closes.
    /// </summary>
    public class ProjectRemoveFragment : Fragment
    {
        private int _position;
        private ProjectListFragment _projectListFragment;

        /// <summary>
        /// The project list passes the tag as the transaction tag before the fragment is added,
        /// when it has none yet; until then the class name stands for it.
        /// </summary>
        public new string Tag => base.Tag ?? nameof(ProjectRemoveFragment);

        /// <summary>
        /// position is the row in the list fragment's adapter.
        /// </summary>
        public void SetData(int position, ProjectListFragment fragment)
        {
            _position = position;
            _projectListFragment = fragment;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.fragment_project_remove, container, false);

            var project = ((ProjectListAdapter)_projectListFragment.ListAdapter)[_position];
            view.FindViewById<TextView>(Resource.Id.projectRemoveMessage).Text = string.Format(GetString(Resource.String.project_remove_question), project.ProjectName);
            view.FindViewById<Button>(Resource.Id.projectRemoveButton).Click += (sender, e) => RemoveProject(project);
            view.FindViewById<Button>(Resource.Id.projectRemoveCancelButton).Click += (sender, e) => FragmentManager.PopBackStackImmediate();
            return view;
        }

        /// <summary>
        /// The host, the project list screen, removes the project and reloads the list.
        /// </summary>
        private void RemoveProject(ProjectCoreModel project)
        {
            AnalyticsManager.TagEvent(AnalyticsManager._projectDeleteEvent, AnalyticsManager._projectNameAttribute, project.ProjectName);
            ((ProjectListActivity)Activity).RemoveProject(project.Id, () => FragmentManager.PopBackStackImmediate());
        }
    }
}
