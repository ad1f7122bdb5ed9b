/*
 * Optional filters for change-tracking searches; both fields are nullable.
 */
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public class ChangeTrackingSearchParameters
    {
        public int? ProjectId;

        public EntityType? EntityType;
    }
}
