/*
 * Holds an export outcome: the base result fields plus the returned project version id and the
 * result kind.
 */
using System;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter
{
    public class CloudExportStatus : OperationResult
    {
        public Guid ExportGuid { get; set; }
        public ExportResult Result { get; set; }
    }


}
