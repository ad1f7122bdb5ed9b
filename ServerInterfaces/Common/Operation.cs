namespace Honeywell.CPOpen.Tool.Server.Interfaces.Common
{
    /// <summary>
    /// What a changeset item does to its entity. Create and Insert are other names for Add,
    /// Update for Edit, Delete and delete for Remove.
    /// </summary>
    public enum Operation
    {
        Add = 0,
        Edit = 1,
        Remove = 2,
        Create = Add,
        Insert = Add,
        Update = Edit,
        Delete = Remove,
        delete = Remove
    }
}
