using System;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.ICS.DAL.AttributeWrapper
{
    /// <summary>
    /// Marks a table whose tracked writes go into ChangeTracking, under the given entity type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class TrackedAsAttribute : Attribute
    {
        public TrackedAsAttribute(EntityType entityType)
        {
            EntityType = entityType;
        }

        public EntityType EntityType { get; }
    }
}
