/*
 * Connects to a cloud sync service over HTTP with JSON to list projects, pull the latest
 * changeset, push a local changeset and download controller binaries. Each request builds a new
 * HttpClient in PrepareJsonClientForCloud from the URL and token set by SetCloudUrl and
 * SetAuthToken, so these must be set before any call. Each call blocks on its task through
 * CustomTaskExceptionHandler.WaitWithExceptionHandling, then maps status codes. A 401 raises
 * OnTokenExpired and a 503 raises OnServiceNotAvailable, and some failure paths also send a status
 * text through onConnectionEstablished. Results come back as status objects or an error list, and
 * some failures throw BaseException instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CpOpen.Tool.ICS.Core.Model;
using Newtonsoft.Json;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter
{
    public class CloudAdapter : ICloudAdapter
    {
        /// <summary>
        /// Relative path appended to _url to build the address of the project list.
        /// </summary>
        private const string _cloudListUrlEnding = "/api/Project";
        /// <summary>
        /// Read only when building the error text in GetCloudProjectList.
        /// </summary>
        private string _ipAddress;
        private string _url;
        private string _authToken;

        private IFileManager _fileManager;

        private const string _baseFormat = "http://{0}:9999/";
        /// <summary>
        /// Value of the Authorization header; the token is Base64-encoded before it is inserted.
        /// </summary>
        private const string _cloudAuthFormat = "Bearer {0}";
        /// <summary>
        /// 1,000,000 ms is about 16.7 minutes, so a stalled request blocks its caller that long
        /// before timing out.
        /// </summary>
        private const int _timeOut = 1000000; //Milliseconds
        
        #region Events
        /// <summary>
        /// Carries a status text for the user, sent both on success and on some failure paths.
        /// </summary>
        public event EventHandler<string> onConnectionEstablished;
        public event EventHandler OnTokenExpired;
        public event EventHandler<string> OnServiceNotAvailable;
        #endregion

        #region Constructor
        public CloudAdapter(IFileManager fileManager)
        {
            _fileManager = fileManager;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Starts with IsCompleted = true, so only an exception sets it to false. A non-OK reply
        /// returns a completed result whose ProjectList is still null.
        /// </summary>
        public CloudConnectCompletionStatus GetCloudProjectList()
        {
            CloudConnectCompletionStatus operationResult = new CloudConnectCompletionStatus { IsCompleted = true };
            try
            {
                Logger.Info("ChangesetDataUpdater", () => "CloudAdapter : GetCloudProjectList : Start @ :" + TimeProvider.GetCurrentTime());
                Logger.Debug("Connection", () => string.Format("Connecting to Cloud : Connect Send Request : {0}", TimeProvider.GetCurrentTime()));
                // Builds the list address from the base URL without changing the stored field.
                var listUrl = _url + _cloudListUrlEnding;
                // The full list address is used as both the client base address and the request
                // URI.
                var responseTask = PrepareJsonClientForCloud(_authToken, null, listUrl).GetAsync(listUrl);
                // Returns the task's exception instead of throwing it; the BaseException raised
                // from it is caught below and becomes an error result.
                var lastException = CustomTaskExceptionHandler.WaitWithExceptionHandling(responseTask);
                if (lastException != null)
                    throw new BaseException(lastException.Message, "Operation failed.Try again later");

                Logger.Debug("Connection", () => string.Format("Connecting to Studio : Connect Receive Response : {0}", TimeProvider.GetCurrentTime()));
                var response = responseTask.Result;

                // Events are raised for 503 and 401, but the caller still gets IsCompleted = true
                // with no project list.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        ServiceNotAvailable(response.ReasonPhrase);
                    }

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        TokenExpired();
                    }
                    return operationResult;
                }
                ConnectionEstablished("Connected.Receiving project data...");
                var content = response.Content.ReadAsStringAsync().Result;
                operationResult.ProjectList = JsonConvert.DeserializeObject<List<ProjectCloudModel>>(content);
                return operationResult;
            }
            catch (Exception)
            {
                string message = string.Format("Connection not established :  {0}", _ipAddress);
                // Splitting on ':' breaks the text into pieces, e.g. host "srv" gives "Connection
                // not established " and "  srv". Any colon in the address, such as a port, adds
                // more pieces.
                operationResult.ErrorMessages = message.Split(':').ToList();
                operationResult.IsCompleted = false;
            }
            return operationResult;
        }

        /// <summary>
        /// Pulls changes made since projectCurrentVersionId. Transport failures and non-OK replies
        /// other than 401/503 add a message to listOfErrors and return null. A 401 or 503 throws
        /// BaseException, which the first catch logs, adds to listOfErrors and rethrows.
        /// </summary>
        public Changeset GetLatestChangesets(Guid projectGuid, Guid projectCurrentVersionId, IList<string> listOfErrors)
        {
            try
            {
                // GetAsync is given a path starting with '/', so it resolves against the host of
                // _url and replaces any path that _url carries.
                var jsonClient = PrepareJsonClientForCloud(_authToken, projectGuid.ToString(), _url);
                
                Logger.Debug("Connection", () => string.Format("Connecting to Cloud : Pull Send Request : {0}", TimeProvider.GetCurrentTime()));
                var responseTask = jsonClient.GetAsync(string.Format("/api/sync" +
                                                                     "?projectId={0}" +
                                                                     "&lastSyncedProjectUniqueVersionId={1}" +
                                                                     "&clientVersion=1",
                   projectGuid, projectCurrentVersionId));
                var lastException=CustomTaskExceptionHandler.WaitWithExceptionHandling(responseTask);
                if (lastException != null)
                {
                    listOfErrors.Add("Connection with the cloud failed");
                    return null;
                }
                var response = responseTask.Result;

                Logger.Debug("Connection", () => string.Format("Connecting to Cloud : Pull Receive Response : {0}", TimeProvider.GetCurrentTime()));
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        ServiceNotAvailable(response.ReasonPhrase);
                        // Tells listeners the attempt failed before throwing, so a UI that shows
                        // the status gets a final message.
                        ConnectionEstablished("Failed to connect.Try again later...");
                        throw new BaseException(response.ToString());
                    }

                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        TokenExpired();
                        ConnectionEstablished("Failed to connect.Try again later...");
                        throw new BaseException(response.ToString());
                    }
                    // ReasonPhrase can be null; an empty string is added so the caller still sees
                    // that an error occurred.
                    listOfErrors.Add(response.ReasonPhrase ?? string.Empty);
                    return null;
                }

                var projectImportData = JsonConvert.DeserializeObject<ProjectImportData>(response.Content.ReadAsStringAsync().Result);

                // ProjectData is Base64 text that is decoded into a stream for the file manager to
                // parse. When it is absent, an empty changeset carrying only the version ids from
                // the reply is returned.
                if (projectImportData.ProjectData != null)
                {
                    var projectDataStream = new MemoryStream(Convert.FromBase64String(projectImportData.ProjectData));
                    
                    return _fileManager.GetChangesetFromStudio(projectDataStream);
                }
                return new Changeset
                {
                    ProjectId = projectGuid,
                    ChangesetItems = new List<ChangesetItem>(),
                    ProjectLocalVersionId = projectImportData.LatestVersionUniqueId,
                    ProjectServerVersionId = projectImportData.LatestVersionId
                };
            }
            catch (BaseException eh)
            {
                // Handles the BaseExceptions thrown for 401/503 above: logs them, adds them to the
                // caller's list and rethrows them unchanged.
                string message = string.Format("GetChangesetFromCloud : Error Occured - {0}\n Stacktrace: {1} at time {2}",
                    eh.Message, eh.StackTrace, TimeProvider.GetCurrentTime());
                Logger.Fatal("Exception", () => message);
                listOfErrors.Add(message);
                throw;
            }
            catch (Exception eh)
            {
                // Any other exception is logged but not added to listOfErrors.
                string message = string.Format("GetChangesetFromCloud : Error Occured - {0}\n Stacktrace: {1} at time {2}",
                    eh.Message, eh.StackTrace, TimeProvider.GetCurrentTime());
                Logger.Fatal("Exception", () => message);
                // The wrapper is given eh.InnerException rather than eh, so the original exception
                // is not its inner exception.
                throw new BaseException(eh.Message, eh.InnerException, "Operation failed.Try again later");
            }
        }

        /// <summary>
        /// Starts as a failure with an empty ExportGuid. Only a 200 or 201 reply with a parsable
        /// body gives Success, and a 401 gives ExpiredToken. Every exception is logged and
        /// swallowed, and the Fail result is returned.
        /// </summary>
        public CloudExportStatus ExportChangesetToCloud(Changeset changeset, Guid projectCurrentVersionId)
        {
            var operationResult = new CloudExportStatus { IsCompleted = false, ExportGuid = Guid.Empty, Result = ExportResult.Fail };
            try
            {
                var jsonClient = PrepareJsonClientForCloud(_authToken, changeset.ProjectId.ToString(), _url);

                // Sends the local unique version as the sync base, next to the server version
                // number held in the changeset.
                var cloudChangeset = new CloudChangeset
                {
                    ProjectId = changeset.ProjectId,
                    ChangesetItems = changeset.ChangesetItems,
                    ProjectUniqueVersionId = projectCurrentVersionId,
                    ProjectVersionId = changeset.ProjectServerVersionId
                };

                var cloudChangesetSerialized = JsonConvert.SerializeObject(cloudChangeset);

                // The changeset JSON is compressed by the file manager, and that result is
                // serialized to JSON again to form the request body.
                var jsonContent = new StringContent(JsonConvert.SerializeObject(_fileManager.CompressString(cloudChangesetSerialized)));
                jsonContent.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = Encoding.UTF8.WebName };

                var responseTask = jsonClient.PostAsync("/api/sync" +
                                                        "?projectId=" + changeset.ProjectId +
                                                        "&lastSyncedProjectUniqueVersionId=" + projectCurrentVersionId +
                                                        "&clientVersion=1" +
                                                        "&clientId=Ics",
                    jsonContent);
                
                var lastException = CustomTaskExceptionHandler.WaitWithExceptionHandling(responseTask);
                if (lastException != null)
                    throw new BaseException(lastException.Message, lastException, "Failed to retrieve data. Please try again later.");

                var response = responseTask.Result;

                if (response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    TokenExpired();
                    operationResult.Result = ExportResult.ExpiredToken;
                    operationResult.ErrorMessages.Add(response.ReasonPhrase);
                    return operationResult;
                }
                // 201 Created counts as success, the same as 200.
                if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
                {
                    operationResult.ErrorMessages.Add(response.ReasonPhrase);
                    return operationResult;
                }
                var cloudExportResult = JsonConvert.DeserializeObject<CloudExportResult>(response.Content.ReadAsStringAsync().Result);
                operationResult.Result = ExportResult.Success;
                operationResult.ExportGuid = cloudExportResult.ProjectVersionUniqueId;
                return operationResult;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception", () => string.Format("ExportChangesetToCloud : Error Occured - {0}\n Stacktrace: {1} at time {2}",
                    ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                return operationResult;
            }
        }

        /// <summary>
        /// Has no try/catch, so connection failures, 401/503 replies and bad response bodies reach
        /// the caller as exceptions. Other non-OK statuses return Failed with a null stream.
        /// </summary>
        public ImportBinariesOperationResultAsStream ImportBinaries(Guid projectGuid, IList<string> selectedControllerList)
        {
            var importBinariesOperationResult = new ImportBinariesOperationResultAsStream
                                        {
                                            ImportBinariesOperationStatus = ImportFileOperationStatus.Failed,
                                            BinariesStream = null
                                        };
            var jsonClient = PrepareJsonClientForCloud(_authToken, projectGuid.ToString(), _url);

            // The selected controller names are sent as a JSON array in the body.
            var jsonContent = new StringContent(JsonConvert.SerializeObject(selectedControllerList));
            jsonContent.Headers.ContentType = new MediaTypeHeaderValue("application/json") { CharSet = Encoding.UTF8.WebName };

            var postTask = jsonClient.PostAsync(string.Format("/api/sync/{0}/Binaries/GetBinaries", projectGuid), jsonContent);
            var lastException = CustomTaskExceptionHandler.WaitWithExceptionHandling(postTask);
            if (lastException != null)
                throw new BaseException("Failed to connect to cloud.");
            var response = postTask.Result;
            if (response.StatusCode == HttpStatusCode.OK)
            {
                // The body is a JSON string literal holding Base64 data, so it is unwrapped by
                // JSON first and then Base64-decoded.
                var projectDataStream = new MemoryStream(Convert.FromBase64String(JsonConvert.DeserializeObject<string>(response.Content.ReadAsStringAsync().Result)));
                importBinariesOperationResult.ImportBinariesOperationStatus = ImportFileOperationStatus.Successful;
                importBinariesOperationResult.BinariesStream = projectDataStream;
                return importBinariesOperationResult;
            }
            if (response.StatusCode == HttpStatusCode.NoContent)
            {
                // 204 is a distinct outcome from failure: the request worked but there are no
                // binaries.
                importBinariesOperationResult.ImportBinariesOperationStatus = ImportFileOperationStatus.NoContent;
                importBinariesOperationResult.BinariesStream = null;
                return importBinariesOperationResult;
            }

            if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
            {
                ServiceNotAvailable(response.ReasonPhrase);
                ConnectionEstablished("Failed to connect.Try again later...");
                throw new BaseException(response.ToString());
            }

            if (response.StatusCode == HttpStatusCode.Unauthorized)
            {
                TokenExpired();
                ConnectionEstablished("Failed to connect.Try again later...");
                throw new BaseException(response.ToString());
            }

            // Any status not handled above ends here with the Failed status set at the start.
            return importBinariesOperationResult;
        }

        #endregion


        #region Private Methods
        /// <summary>
        /// Stored with no validation and read by every later request until replaced.
        /// </summary>
        public void SetIpAddress(string ipAddress)
        {
            _ipAddress = ipAddress;
        }

        public void SetCloudUrl(string url)
        {
            _url = url;
        }

        public void SetAuthToken(string token)
        {
            _authToken = token;
        }

        /// <summary>
        /// Serializes the items into ChangesetItemsSerialized and leaves ChangesetItems null, so
        /// only the serialized form travels on.
        /// </summary>
        public ChangesetFromStudio GetChangesetFromStudio(Changeset changeset)
        {
            return new ChangesetFromStudio
            {
                ProjectServerVersionId = changeset.ProjectServerVersionId,
                ProjectLocalVersionId = changeset.ProjectLocalVersionId,
                ProjectId = changeset.ProjectId,
                ChangesetItems = null,
                ChangesetItemsSerialized = JsonConvert.SerializeObject(changeset.ChangesetItems)
            };
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// The null checks in these raisers make raising an event with no subscribers a no-op.
        /// </summary>
        protected virtual void ConnectionEstablished(string status)
        {
            if (onConnectionEstablished != null)
            {
                onConnectionEstablished(this, status);
            }
        }

        protected virtual void TokenExpired()
        {
            if (OnTokenExpired != null)
            {
                // Sends null event arguments, so handlers must not read them.
                OnTokenExpired(this, null);
            }
        }

        protected virtual void ServiceNotAvailable(string message)
        {
            if (OnServiceNotAvailable != null)
            {
                OnServiceNotAvailable(this, message);
            }
        }
        #endregion

        /// <summary>
        /// Builds a new client per request with JSON Accept, Bearer authorization and ProjectId
        /// headers. Token "abc" gives "Bearer YWJj", and a null or empty token gives "Bearer " with
        /// nothing after it. A null or empty projectId sends the Base64 of Guid.Empty's text form
        /// instead.
        /// </summary>
        private HttpClient PrepareJsonClientForCloud(string authToken, string projectId, string baseAddress)
        {
            var encodedAuthToken = string.IsNullOrEmpty(authToken) ? string.Empty : Convert.ToBase64String(Encoding.UTF8.GetBytes(authToken));
            var encodedProjectId = !string.IsNullOrEmpty(projectId) ? Convert.ToBase64String(Encoding.UTF8.GetBytes(projectId)) : Convert.ToBase64String(Encoding.UTF8.GetBytes(Guid.Empty.ToString()));

            var jsonClient = new HttpClient();
            jsonClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            jsonClient.DefaultRequestHeaders.Add("Authorization", string.Format(_cloudAuthFormat, encodedAuthToken));
            jsonClient.DefaultRequestHeaders.Add("ProjectId", encodedProjectId);
            jsonClient.Timeout = TimeSpan.FromMilliseconds(_timeOut);
            // new Uri throws for a null or relative address. GetCloudProjectList turns this into
            // an error result, while ImportBinaries lets it reach its caller.
            jsonClient.BaseAddress = new Uri(baseAddress);

            return jsonClient;
        }
    }
}
