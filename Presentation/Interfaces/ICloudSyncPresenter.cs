using System;
using System.Collections.Generic;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter;
using Honeywell.CPOpen.Tool.ICS.Presentation.ViewModels;

namespace Honeywell.CPOpen.Tool.ICS.Presentation.Interfaces
{
    /// <summary>
    /// Brings a project up to date from the cloud sync service and sends it the local changes.
    /// The service address is the "CloudUrl" preference.
    /// </summary>
    public interface ICloudSyncPresenter
    {
        event EventHandler OnTokenExpired;

        event EventHandler<string> OnServiceNotAvailable;

        event EventHandler<string> OnImportSyncProgress;

        event EventHandler<int> OnProgressPercentChanged;

        SyncViewModel GetSyncViewModel();

        InsertOperationResult SyncFromCloud(string projectGuid, string token);

        CloudExportStatus ExportLatestChangeset(int projectId, string projectGuid, string token);

        List<ProjectCoreModel> GetCloudProjectList(string token);

        InsertOperationResult ImportFromCloud(string projectGuid, string token);

        ImportFileOperationStatus ImportBinaries(int projectId, string token, List<string> controllerGuids);
    }
}
