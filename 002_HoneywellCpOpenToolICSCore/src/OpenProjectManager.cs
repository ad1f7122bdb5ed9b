/*
 * Keeps the id of the open project: it is loaded from user preferences at construction and written
 * back on every change so a new manager picks it up, while reads come from the cached field, not
 * the preference store.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util.IoC;

namespace Honeywell.CPOpen.Tool.ICS.Core
{
    public class OpenProjectManager : IOpenProjectManager
    {
        private int _projectId;
        private IUserPreferences _preferencses;
        private readonly string _projectIdString = "IsProjectID";

        public OpenProjectManager()
        {
            _preferencses = InversionOfControlWrapper.GetInstance().Create<IUserPreferences>();
            _projectId = _preferencses.GetValue<int>(_projectIdString);
        }

        public int GetOpenProjectId()
        {
            return _projectId;
        }

        public void SetProjectId(int projectId)
        {
            _projectId = projectId;
            _preferencses.SetValue(_projectIdString, projectId);
        }
    }
}
