namespace Honeywell.CPOpen.Tool.ICS.DAL.Models.ValueObject
{
    /// <summary>
    /// Has no members: the changeset retriever only names it in an alias; changes are tracked
    /// with the server's EntityType.
    /// </summary>
    public enum EntityType
    {
    }
}
