/*
 * Optional filters for history reason mapping searches: test history id, mapping Guid and project
 * id.
 */
using System;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services
{
    public class HistoryReasonMapperSearchParameters
    {
        public int? TestHistoryId;

        public Guid? HistoryReasonMappingGuid;

        public int? ProjectId;
    }
}
