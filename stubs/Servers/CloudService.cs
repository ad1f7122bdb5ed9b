// Stands in for the cloud sync service: project list, pull, push and controller binaries,
// answered from the ProjectStore, for callers holding an access token the sign-in stand-in issued.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;

namespace Servers
{
    public static class CloudService
    {
        public const string InvalidVersion = "Provided version is not valid.";

        public static void Map(IEndpointRouteBuilder routes, ProjectStore store, TokenStore tokens)
        {
            var api = routes.MapGroup("/api");

            // The bearer value is Base64 of the UTF-8 access token.
            api.AddEndpointFilter(async (context, next) =>
            {
                var header = context.HttpContext.Request.Headers.Authorization.ToString();
                string token = null;
                if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        token = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring("Bearer ".Length).Trim()));
                    }
                    catch (FormatException)
                    {
                    }
                }
                var user = tokens.UserOf(token);
                if (user == null)
                {
                    return new Reason(StatusCodes.Status401Unauthorized, "Unauthorized");
                }
                context.HttpContext.Items[typeof(SignInUser)] = user;
                return await next(context);
            });

            api.MapGet("/Project", (HttpContext context) =>
            {
                var user = (SignInUser)context.Items[typeof(SignInUser)];
                var list = store.Projects.Select((project, index) =>
                {
                    var values = store.CurrentValues(project, EntityType.Project, project.ProjectGuid) ?? new Dictionary<string, string>();
                    var guid = project.ProjectGuid.ToString();
                    return new
                    {
                        Id = index + 1,
                        Guid = guid,
                        ProjectName = values.TryGetValue("Name", out var name) ? name : null,
                        ProjectDescription = values.TryGetValue("Description", out var description) ? description : null,
                        CreationDate = project.Versions[0].CreationDate,
                        CliendId = "",
                        UserId = user.Email,
                        EntityGuid = guid,
                        ProjectGuid = guid,
                        EntityType = EntityType.Project.ToString()
                    };
                }).ToList();
                return Json(list, StatusCodes.Status200OK);
            });

            // Changes since the caller's version as a Base64 archive; none when the caller has the
            // latest version. An unknown version gets the whole project.
            api.MapGet("/sync", (Guid projectId, Guid lastSyncedProjectUniqueVersionId) =>
            {
                var project = store.Find(projectId);
                if (project == null)
                {
                    return new Reason(StatusCodes.Status404NotFound, "Project not found");
                }

                var baseVersion = store.IsKnownVersion(project, lastSyncedProjectUniqueVersionId) ? lastSyncedProjectUniqueVersionId : Guid.Empty;
                var latest = store.ChangesSince(project, baseVersion, out var items);
                var projectData = latest.UniqueId == baseVersion
                    ? null
                    : Convert.ToBase64String(Archive.WriteChangeset(project.ProjectGuid, latest, items));
                return Json(new
                {
                    ProjectId = project.ProjectGuid.ToString(),
                    ProjectData = projectData,
                    ProjectDataFile = (string)null,
                    LatestVersionUniqueId = latest.UniqueId.ToString(),
                    LatestVersionId = latest.Number
                }, StatusCodes.Status200OK);
            });

            // The body is a JSON string: Base64 of gzip of the CloudChangeset JSON.
            api.MapPost("/sync", async (HttpRequest request, Guid projectId, Guid lastSyncedProjectUniqueVersionId) =>
            {
                var project = store.Find(projectId);
                if (project == null)
                {
                    return new Reason(StatusCodes.Status404NotFound, "Project not found");
                }
                if (!store.IsKnownVersion(project, lastSyncedProjectUniqueVersionId))
                {
                    return new Reason(StatusCodes.Status400BadRequest, InvalidVersion);
                }

                var body = JsonConvert.DeserializeObject<string>(await new StreamReader(request.Body).ReadToEndAsync());
                string json;
                using (var zip = new GZipStream(new MemoryStream(Convert.FromBase64String(body)), CompressionMode.Decompress))
                using (var reader = new StreamReader(zip, Encoding.UTF8))
                {
                    json = reader.ReadToEnd();
                }
                var changeset = JsonConvert.DeserializeObject<CloudChangeset>(json);

                var version = store.Append(project, changeset.ChangesetItems);
                return Json(new CloudExportResult { ProjectVersionUniqueId = version.UniqueId, ProjectVersionId = version.Number }, StatusCodes.Status201Created);
            });

            api.MapPost("/sync/{projectGuid}/Binaries/GetBinaries", async (HttpRequest request, Guid projectGuid) =>
            {
                var project = store.Find(projectGuid);
                if (project == null)
                {
                    return new Reason(StatusCodes.Status404NotFound, "Project not found");
                }
                var controllerGuids = JsonConvert.DeserializeObject<List<string>>(await new StreamReader(request.Body).ReadToEndAsync());
                var archive = BinariesArchive(store, project, controllerGuids);
                return archive == null
                    ? Results.NoContent()
                    : Json(Convert.ToBase64String(archive), StatusCodes.Status200OK);
            });
        }

        /// <summary>
        /// The archive of the named controllers that have binaries, or null when none has.
        /// </summary>
        public static byte[] BinariesArchive(ProjectStore store, StoredProject project, IEnumerable<string> controllerGuids)
        {
            var found = new List<(BinaryDetails, string, StoredBinary)>();
            foreach (var text in controllerGuids ?? Enumerable.Empty<string>())
            {
                if (!Guid.TryParse(text, out var guid) || !project.Binaries.TryGetValue(guid, out var binary))
                {
                    continue;
                }
                var values = store.CurrentValues(project, EntityType.Controller, guid);
                var name = values != null && values.TryGetValue("Name", out var n) ? n : guid.ToString();
                var details = new BinaryDetails
                {
                    ControllerGuid = guid,
                    BinaryDate = binary.BinaryDate,
                    BinaryFileSize = binary.Files.Values.Sum(f => (long)f.Length).ToString()
                };
                found.Add((details, name, binary));
            }
            return found.Count == 0 ? null : Archive.WriteBinaries(found);
        }

        public static IResult Json(object value, int status)
        {
            return Results.Content(JsonConvert.SerializeObject(value), "application/json", Encoding.UTF8, status);
        }
    }
}
