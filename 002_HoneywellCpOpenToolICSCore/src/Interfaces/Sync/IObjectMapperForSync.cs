/*
 * Declares lookup of property-name maps per resource type name, one for each direction between
 * local and server models.
 */
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Sync
{
    public interface IObjectMapperForSync
    {
        IDictionary<string, string> GetLocalToServerPropertyMap(string resourceTypeName);
        IDictionary<string, string> GetServerToLocalPropertyMap(string resourceTypeName);
    }
}
