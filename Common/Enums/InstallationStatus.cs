namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Enums
{
    /// <summary>
    /// Install state stored in Controller.InstallationStatus.
    /// </summary>
    public enum InstallationStatus
    {
        NotInstalled = 0,
        Installed = 1
    }
}
