/*
 * Connect result that adds the Studio project to the shared operation result fields.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter
{
    public class ConnectCompletionStatus : OperationResult
    {
        public Project Project { get; set; }
    }
}
