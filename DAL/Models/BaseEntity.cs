using SQLite;

namespace Honeywell.CPOpen.Tool.ICS.DAL.Models
{
    /// <summary>
    /// Columns most tables share. A table that lacks one overrides it with [Ignore]; a table keyed
    /// by another column overrides Id with [Ignore] and marks its own key.
    /// </summary>
    public abstract class BaseEntity
    {
        [PrimaryKey, AutoIncrement]
        public virtual int Id { get; set; }

        public virtual string Guid { get; set; }

        public virtual int ProjectId { get; set; }
    }
}
