/*
 * Holds a cloud project-list result: the base completion and error fields plus projects, which
 * stay null on non-OK replies.
 */
using System.Collections.Generic;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CpOpen.Tool.ICS.Core.Model;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter
{
    public class CloudConnectCompletionStatus : OperationResult
    {
        public List<ProjectCloudModel> ProjectList { get; set; }
    }


}
