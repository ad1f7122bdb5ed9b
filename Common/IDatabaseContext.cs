namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common
{
    /// <summary>
    /// Platform part of the database, registered by the platform start-up.
    /// </summary>
    public interface IDatabaseContext
    {
    }
}
