// Stands in for the Studio sync service on a workstation: the open project, pull, push and
// controller binaries, answered from the ProjectStore after a passcode check.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.Models;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public static class StudioService
    {
        public static void Map(IEndpointRouteBuilder routes, ProjectStore store, Guid openProjectGuid, string passcode)
        {
            var service = routes.MapGroup("/CpoStudioSyncService");

            // Connect, Pull and Push carry the passcode header; a wrong one is refused as Forbidden.
            Func<HttpRequest, bool> passcodeMatches = request => request.Headers["passcode"].ToString() == passcode;

            service.MapPost("/Connect", (HttpRequest request) =>
            {
                if (!passcodeMatches(request))
                {
                    return new Reason(StatusCodes.Status403Forbidden, "Forbidden");
                }
                var project = store.Find(openProjectGuid);
                var values = store.CurrentValues(project, EntityType.Project, project.ProjectGuid) ?? new Dictionary<string, string>();
                return CloudService.Json(new
                {
                    IsCompleted = true,
                    ErrorMessages = new List<string>(),
                    Project = new Project
                    {
                        ProjectGuid = project.ProjectGuid,
                        Name = values.TryGetValue("Name", out var name) ? name : null,
                        Description = values.TryGetValue("Description", out var description) ? description : null
                    }
                }, StatusCodes.Status200OK);
            });

            // Body {projectGuid, projectCurrentVersionId}; the answer is the raw archive of the
            // changes since that version.
            service.MapPost("/Pull", async (HttpRequest request) =>
            {
                if (!passcodeMatches(request))
                {
                    return new Reason(StatusCodes.Status403Forbidden, "Forbidden");
                }
                var body = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var project = store.Find(Guid.Parse((string)body["projectGuid"]));
                if (project == null)
                {
                    return new Reason(StatusCodes.Status404NotFound, "Project not found");
                }
                var baseVersion = Guid.Parse((string)body["projectCurrentVersionId"]);
                if (!store.IsKnownVersion(project, baseVersion))
                {
                    return new Reason(StatusCodes.Status400BadRequest, CloudService.InvalidVersion);
                }
                var latest = store.ChangesSince(project, baseVersion, out var items);
                return Results.Bytes(Archive.WriteChangeset(project.ProjectGuid, latest, items), "application/octet-stream");
            });

            // Body {ProjectId, ChangesetItemsSerialized}; the items become the next version, whose
            // id is answered as a JSON string.
            service.MapPost("/Push", async (HttpRequest request) =>
            {
                if (!passcodeMatches(request))
                {
                    return new Reason(StatusCodes.Status403Forbidden, "Forbidden");
                }
                var body = JsonConvert.DeserializeObject<ChangesetFromStudio>(await new StreamReader(request.Body).ReadToEndAsync());
                var project = store.Find(body.ProjectId);
                if (project == null)
                {
                    return new Reason(StatusCodes.Status404NotFound, "Project not found");
                }
                var items = JsonConvert.DeserializeObject<List<ChangesetItem>>(body.ChangesetItemsSerialized ?? "[]");
                var version = store.Append(project, items);
                return CloudService.Json(version.UniqueId, StatusCodes.Status200OK);
            });

            // Body {obj: "<JSON array of controller guids>"}; binaries of the open project.
            service.MapPost("/Download", async (HttpRequest request) =>
            {
                var body = JObject.Parse(await new StreamReader(request.Body).ReadToEndAsync());
                var controllerGuids = JsonConvert.DeserializeObject<List<string>>((string)body["obj"] ?? "[]");
                var archive = CloudService.BinariesArchive(store, store.Find(openProjectGuid), controllerGuids);
                return archive == null
                    ? Results.NoContent()
                    : Results.Bytes(archive, "application/octet-stream");
            });
        }
    }
}
