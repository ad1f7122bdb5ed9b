namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common
{
    /// <summary>
    /// Holds the id of the project the user has open.
    /// </summary>
    public interface IOpenProjectManager
    {
        int GetOpenProjectId();

        void SetProjectId(int projectId);
    }
}
