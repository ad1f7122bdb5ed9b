/*
 * Talks to a Studio instance over HTTP to connect, pull changesets, push local changes and
 * download controller binaries. SetIpAddressOfStudio must be called first, because every request
 * builds a new JSON client from the stored address. Each call waits on the send task, then reads
 * the response body; Pull and Connect report progress through the connection event. Pull wraps
 * failures in BaseException and rethrows, while Connect, Push and Download turn failures into a
 * status object, an empty Guid or a failed result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces;
using Honeywell.CPOpen.Tool.ICS.Core.Interfaces.Services;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Newtonsoft.Json;

namespace Honeywell.CPOpen.Tool.ICS.Core.Sync.ClientAdapter
{
    public class StudioClientAdapter : IStudioClientAdapter
    {
        /// <summary>
        /// Set only through SetIpAddressOfStudio and read by every request method to build the
        /// client's base address.
        /// </summary>
        private string _ipAddressOfStudio;
        private readonly IFileManager _fileManager;
        private readonly IProjectService _projectService;
        /// <summary>
        /// Raised with a status text when Connect succeeds or when Pull gets a non-OK response.
        /// </summary>
        public event EventHandler<string> onConnectionEstablished;
        
        public StudioClientAdapter(IFileManager fileManager, IProjectService projectService)
        {
            this._fileManager = fileManager;
            this._projectService = projectService;
        }

        /// <summary>
        /// Pulls the changes for a project version from Studio and lets the file manager turn the
        /// returned stream into a Changeset.
        /// </summary>
        public Changeset GetLatestChangesets(Guid projectGuid,Guid projectCurrentVersionId, string passcode)
        {
            try
            {
                var client = PrepareJsonClientForStudio(_ipAddressOfStudio);
                // 600000 milliseconds gives Pull a 10-minute timeout.
                var timeout =Convert.ToInt32(600000);
                client.Timeout = TimeSpan.FromMilliseconds(timeout);

                var message = new HttpRequestMessage(HttpMethod.Post, "CpoStudioSyncService/Pull");
                // The anonymous object serializes as a JSON body with projectGuid and
                // projectCurrentVersionId properties; the passcode goes separately as a request
                // header.
                string json = JsonConvert.SerializeObject(new { projectGuid,projectCurrentVersionId });
                message.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                message.Headers.Add("passcode", passcode);

                Logger.Debug("Connection",
                    () => $"Connecting to Studio : Pull Send Request : {TimeProvider.GetCurrentTime()}");

                Task<HttpResponseMessage> responseTask = client.SendAsync(message);

                // Waits for the send; a transport failure comes back as an exception object
                // instead of being thrown, and is rethrown here as a BaseException with a
                // user-facing message.
                Exception responseTaskException = CustomTaskExceptionHandler.WaitWithExceptionHandling(responseTask);
                if (responseTaskException != null)
                {
                    throw new BaseException(responseTaskException.Message, responseTaskException.InnerException, "Operation failed.Try again later");
                }

                var response = responseTask.Result;

                Logger.Debug("Connection",
                   () => $"Connecting to Studio : Pull Receive Response : {TimeProvider.GetCurrentTime()}");

                // Any status other than 200, including other success codes, notifies listeners and
                // fails the pull.
                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    ConnectionEstablished("Failed to connect.Try again later...");
                    throw new BaseException(response.ToString());
                }

                Stream stream = response.Content.ReadAsStreamAsync().Result;
                return _fileManager.GetChangesetFromStudio(stream);
            }
            catch (BaseException ex)
            {
                // BaseException instances from the steps above are logged and rethrown unchanged,
                // so they keep their user-facing message.
                Logger.Fatal("Exception",
                    () => String.Format("ImportCPOProject : GetChangesetFromStudio : Error Occured - {0}\n Stacktrace: {1} at time {2}",
                    ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                throw;
            }
            catch (Exception ex)
            {
                // Any other error is logged and converted into a BaseException with a generic
                // retry message.
                Logger.Fatal("Exception",
                    () => String.Format("ImportCPOProject : GetChangesetFromStudio : Error Occured - {0}\n Stacktrace: {1} at time {2}",
                    ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                throw new BaseException(ex.Message, ex.InnerException, "Operation failed.Try again later");
            }
        }

        /// <summary>
        /// Sends the passcode to Studio's Connect endpoint and returns the project it reports; the
        /// result starts as completed and is marked failed inside the catch, so connection and
        /// passcode errors come back in the result rather than as exceptions.
        /// </summary>
        public ConnectCompletionStatus GetCurrentOpenProject(string passcode)
        {
            ConnectCompletionStatus openProjectStatus = new ConnectCompletionStatus{IsCompleted = true};
            try
            {
                Logger.Info("ChangesetDataUpdater",
                    () => $"ImportCPOProject : GetChangesetFromStudio : Start @ :{TimeProvider.GetCurrentTime()}");
                var client = PrepareJsonClientForStudio(_ipAddressOfStudio);
                
                var message = new HttpRequestMessage(HttpMethod.Post,"CpoStudioSyncService/Connect");
                string json = JsonConvert.SerializeObject(new { passcode});
                message.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                message.Headers.Add("passcode", passcode);

                Logger.Debug("Connection",
                    () => $"Connecting to Studio : Connect Send Request : {TimeProvider.GetCurrentTime()}");

                Task<HttpResponseMessage> responseTask = client.SendAsync(message);

                Exception responseTaskException = CustomTaskExceptionHandler.WaitWithExceptionHandling(responseTask);
                if (responseTaskException != null)
                {
                    throw new BaseException(responseTaskException.Message, "Operation failed.Try again later");
                }

                Logger.Debug("Connection",
                    () => $"Connecting to Studio : Connect Receive Response : {TimeProvider.GetCurrentTime()}");

                var response = responseTask.Result;

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    // The message text begins with 403 whatever the real status is, followed by
                    // the response's reason phrase; the catch below tests the message for the word
                    // Forbidden.
                    throw new Exception(String.Format(((int)System.Net.HttpStatusCode.Forbidden).ToString() + ":" + response.ReasonPhrase));
                }

                // Listeners hear of success before the body is read and deserialized.
                ConnectionEstablished("Connected.Receiving project data...");

                // Only the Project from the deserialized body is copied into the status built
                // above.
                ConnectCompletionStatus connectionStatus =
                    JsonConvert.DeserializeObject<ConnectCompletionStatus>(response.Content.ReadAsStringAsync().Result);

                openProjectStatus.Project = connectionStatus.Project;

                Logger.Debug("ChangesetDataUpdater",
                    () => $"ImportCPOProject : GetChangesetFromStudio : Project :{openProjectStatus.Project.Name}");

                return openProjectStatus;
            }
            catch (Exception ex)
            {
                // A Forbidden in the message is reported as a passcode mismatch; every other
                // failure, including a timeout, is reported as a missing connection.
                if (ex.Message.Contains("Forbidden"))
                {
                    openProjectStatus.ErrorMessages =
                    new List<string>(){"Passcode does not match"};
                }
                else
                {
                    string exceptions = String.Format("Connection not established :  {0}",_ipAddressOfStudio);
                    // Splitting on the colon gives two entries for an address without colons: the
                    // fixed text and the address with its leading spaces.
                    openProjectStatus.ErrorMessages =
                        exceptions.Split(':').ToList();    
                }
                openProjectStatus.IsCompleted = false;
            }
            return openProjectStatus;
        }

        public void SetIpAddressOfStudio(string ipAddressOfStudio)
        {
            this._ipAddressOfStudio = ipAddressOfStudio;
        }

        /// <summary>
        /// Builds the push payload: the changeset items are carried as one JSON string and the
        /// object list itself is left null.
        /// </summary>
        private ChangesetFromStudio GetChangesetFromStudio(Changeset changeset)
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

        /// <summary>
        /// Pushes a changeset and returns the Guid Studio sends back; a non-OK status or any error,
        /// including a failed send, yields Guid.Empty instead of an exception.
        /// </summary>
        public Guid ExportChangesetToStudio(Changeset changeset, string passcode)
        {
            try
            {
                var timeout = Convert.ToInt32(600000);
                var client = GetHttpClient(timeout);

                var message = new HttpRequestMessage(HttpMethod.Post, "CpoStudioSyncService/Push");
                var changesetFromStudio = GetChangesetFromStudio(changeset);
                // Only the project id and the serialized items go in the body, so the item list
                // ends up JSON-encoded twice.
                string json = JsonConvert.SerializeObject(new { changesetFromStudio.ProjectId, changesetFromStudio.ChangesetItemsSerialized });
                message.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");
                message.Headers.Add("passcode", passcode);

                Task<System.Net.Http.HttpResponseMessage> responseTask = client.SendAsync(message);

                Exception responseTaskException = CustomTaskExceptionHandler.WaitWithExceptionHandling(responseTask);
                if (responseTaskException != null)
                {
                    throw new BaseException(responseTaskException.Message, responseTaskException, "Failed to retrieve data. Please try again later.");
                }

                var response = responseTask.Result;

                if (response.StatusCode != System.Net.HttpStatusCode.OK)
                {
                    return Guid.Empty;    
                }
                return JsonConvert.DeserializeObject<Guid>(response.Content.ReadAsStringAsync().Result);
            }
            catch (Exception)
            {
                return Guid.Empty;
            }


        }

        /// <summary>
        /// Downloads binaries for the given controllers and unpacks them into a folder named after
        /// the project; the result defaults to Failed and stays so for any status other than 200 or
        /// 204 and for any exception.
        /// </summary>
        public ImportBinariesOperationResultAsList ImportBinary(IList<string> controllerGuidList,int projectId)
        {
            var importBinaryFileOperationResult = new ImportBinariesOperationResultAsList()
            {
                ImportBinariesOperationStatus = ImportFileOperationStatus.Failed,
                BinaryDetails = null
            };

            try
            {
                var timeout = Convert.ToInt32(600000);
                var client = GetHttpClient(timeout);

                var message = new HttpRequestMessage(HttpMethod.Post,"CpoStudioSyncService/Download");
                // The guid list is serialized first and sent as a string in the obj property,
                // giving a JSON string inside the JSON body.
                string json = JsonConvert.SerializeObject(new { obj =JsonConvert.SerializeObject(controllerGuidList)});
                message.Content = new StringContent(json, System.Text.Encoding.UTF8, "application/json");

                Task<HttpResponseMessage> responseTask = client.SendAsync(message);

                Exception responseTaskException = CustomTaskExceptionHandler.WaitWithExceptionHandling(responseTask);
                if (responseTaskException != null)
                {
                    throw new BaseException(responseTaskException.Message, responseTaskException, "Operation failed.Try again later");
                }

                var response = responseTask.Result;

                // 204 means Studio had nothing to send, which is reported separately from a
                // failure.
                if (response.StatusCode == System.Net.HttpStatusCode.NoContent)
                {
                    importBinaryFileOperationResult.ImportBinariesOperationStatus = ImportFileOperationStatus.NoContent;
                    importBinaryFileOperationResult.BinaryDetails = null;
                    return importBinaryFileOperationResult;
                }

                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    Stream stream = response.Content.ReadAsStreamAsync().Result;
                    // The target folder is the file manager's personal directory plus the project
                    // name looked up by projectId, escaped for use as a path part.
                    var binaryDetails = _fileManager.DecompressGZipToDirectory(stream,Path.Combine(_fileManager.PersonalDirPath, Utilities.FilePathHelper.EscapeFilePathPart(_projectService.GetById(projectId).ProjectName)));
                    importBinaryFileOperationResult.ImportBinariesOperationStatus = ImportFileOperationStatus.Successful;
                    importBinaryFileOperationResult.BinaryDetails = binaryDetails;
                    return importBinaryFileOperationResult;
                }

                return importBinaryFileOperationResult;
            }
            catch (Exception ex)
            {
                Logger.Fatal("Exception",
                   () => String.Format("Message: {0}\n Stacktrace: {1} at time {2}",
                   ex.Message, ex.StackTrace, TimeProvider.GetCurrentTime()));
                return importBinaryFileOperationResult;
            }
        }

        /// <summary>
        /// Same client as PrepareJsonClientForStudio but with the caller's timeout in milliseconds.
        /// </summary>
        private HttpClient GetHttpClient(int timeout)
        {
            var client = PrepareJsonClientForStudio(_ipAddressOfStudio);
            client.Timeout = TimeSpan.FromMilliseconds(timeout);
            return client;
        }

        /// <summary>
        /// Raises onConnectionEstablished when it has subscribers; derived classes can override it.
        /// </summary>
        protected virtual void ConnectionEstablished(string status)
        {
            if (onConnectionEstablished != null)
                onConnectionEstablished(this, status);
        }

        private HttpClient PrepareJsonClientForStudio(string baseIpAddress)
        {
            // Studio is reached over plain HTTP on fixed port 9999 at the stored address.
            var serverHostAddress = string.Format("http://{0}:9999/", baseIpAddress);

            // A new client is created on each call and asks for JSON responses through the Accept
            // header.
            HttpClient client = new HttpClient
            {
                BaseAddress = new Uri(serverHostAddress)
            };

            client.DefaultRequestHeaders.Clear();
            client.DefaultRequestHeaders.Accept.Clear();
            client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            return client;
        }
    }
}
