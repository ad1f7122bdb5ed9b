namespace Honeywell.CPOpen.Tool.Server.Interfaces.Common
{
    /// <summary>
    /// Server a changeset came from.
    /// </summary>
    public enum ServerType
    {
        Cloud,
        NcpOpen
    }
}
