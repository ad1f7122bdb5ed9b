namespace Honeywell.CPOpen.Tool.ICS.DAL.Models.ValueObject
{
    /// <summary>
    /// Entity kinds of the data layer; changes are tracked with the server's EntityType.
    /// </summary>
    public enum EntityType
    {
    }
}
