/*
 * Declares the client for exchanging data with a studio endpoint: it fetches changesets or the
 * open project, exports a changeset and imports binaries. None of these methods takes an address,
 * so SetIpAddressOfStudio supplies it separately.
 */
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using System;
using System.Collections.Generic;

namespace Honeywell.CPOpen.Tool.ICS.Core.Interfaces
{
    public interface IStudioClientAdapter
    {
        Changeset GetLatestChangesets(Guid projectGuid, Guid projectCurrentVersionId, string passcode);
        ConnectCompletionStatus GetCurrentOpenProject(string passcode);
        void SetIpAddressOfStudio(string ipAddressOfStudio);
        Guid ExportChangesetToStudio(Changeset changeset, string passcode);
        ImportBinariesOperationResultAsList ImportBinary(IList<string> controllerGuidList, int projectId);
        /// <summary>
        /// The lower-case name onConnectionEstablished must be matched exactly; its payload is a
        /// string.
        /// </summary>
        event EventHandler<string> onConnectionEstablished;
    }
}
