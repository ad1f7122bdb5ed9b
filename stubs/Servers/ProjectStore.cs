// Stands in for the project store behind the cloud sync service and the Studio sync service:
// projects as linear histories of changesets, plus the application binaries of controllers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Newtonsoft.Json;

namespace Servers
{
    /// <summary>
    /// One version of a project as stored on disk and in memory: the changeset that leads to it.
    /// </summary>
    public class StoredVersion
    {
        public Guid ProjectGuid { get; set; }

        public Guid UniqueId { get; set; }

        public int Number { get; set; }

        public string CreationDate { get; set; }

        public IList<ChangesetItem> ChangesetItems { get; set; }
    }

    /// <summary>
    /// The generated application files of one controller.
    /// </summary>
    public class StoredBinary
    {
        public string BinaryDate { get; set; }

        public SortedDictionary<string, byte[]> Files { get; } = new SortedDictionary<string, byte[]>(StringComparer.Ordinal);
    }

    public class StoredProject
    {
        public Guid ProjectGuid { get; set; }

        public List<StoredVersion> Versions { get; } = new List<StoredVersion>();

        public Dictionary<Guid, StoredBinary> Binaries { get; } = new Dictionary<Guid, StoredBinary>();

        public StoredVersion Latest => Versions.Last();
    }

    /// <summary>
    /// Holds every project in memory. Seeded from a data folder; pushes are kept while the
    /// program runs.
    /// </summary>
    public class ProjectStore
    {
        private readonly object _lock = new object();
        private readonly List<StoredProject> _projects = new List<StoredProject>();

        /// <summary>
        /// Loads every project folder below dataDir: each *.json file in a project folder is one
        /// StoredVersion; binaries/BinaryDetail.json lists the controllers whose files lie in
        /// binaries/&lt;controller guid&gt;/.
        /// </summary>
        public void Load(string dataDir)
        {
            foreach (var projectDir in Directory.GetDirectories(dataDir).OrderBy(d => d, StringComparer.Ordinal))
            {
                var versions = Directory.GetFiles(projectDir, "*.json")
                    .Select(f => JsonConvert.DeserializeObject<StoredVersion>(File.ReadAllText(f)))
                    .OrderBy(v => v.Number)
                    .ToList();
                if (versions.Count == 0)
                {
                    continue;
                }

                var project = new StoredProject { ProjectGuid = versions[0].ProjectGuid };
                project.Versions.AddRange(versions);

                var binaryDetailFile = Path.Combine(projectDir, "binaries", "BinaryDetail.json");
                if (File.Exists(binaryDetailFile))
                {
                    foreach (var detail in JsonConvert.DeserializeObject<List<BinaryDetails>>(File.ReadAllText(binaryDetailFile)))
                    {
                        var binary = new StoredBinary { BinaryDate = detail.BinaryDate };
                        var filesDir = Path.Combine(projectDir, "binaries", detail.ControllerGuid.ToString());
                        foreach (var file in Directory.GetFiles(filesDir))
                        {
                            binary.Files[Path.GetFileName(file)] = File.ReadAllBytes(file);
                        }
                        project.Binaries[detail.ControllerGuid] = binary;
                    }
                }

                lock (_lock)
                {
                    _projects.Add(project);
                }
            }
        }

        public IList<StoredProject> Projects
        {
            get
            {
                lock (_lock)
                {
                    return _projects.ToList();
                }
            }
        }

        public StoredProject Find(Guid projectGuid)
        {
            lock (_lock)
            {
                return _projects.FirstOrDefault(p => p.ProjectGuid == projectGuid);
            }
        }

        /// <summary>
        /// True when versionId is Guid.Empty (the start of the history) or one of the project's
        /// versions.
        /// </summary>
        public bool IsKnownVersion(StoredProject project, Guid versionId)
        {
            lock (_lock)
            {
                return versionId == Guid.Empty || project.Versions.Any(v => v.UniqueId == versionId);
            }
        }

        /// <summary>
        /// Appends the items, as received, as the project's next version.
        /// </summary>
        public StoredVersion Append(StoredProject project, IList<ChangesetItem> items)
        {
            lock (_lock)
            {
                var version = new StoredVersion
                {
                    ProjectGuid = project.ProjectGuid,
                    UniqueId = Guid.NewGuid(),
                    Number = project.Latest.Number + 1,
                    CreationDate = DateTime.Now.ToString("s"),
                    ChangesetItems = items ?? new List<ChangesetItem>()
                };
                project.Versions.Add(version);
                return version;
            }
        }

        /// <summary>
        /// The changes from the version after baseVersion up to the latest, folded into one item
        /// per entity: an entity missing at the base and present now is an Add with all its
        /// values, one present at both an Edit with all its current values, one present at the
        /// base and gone now a Remove. Returns the latest version with them.
        /// </summary>
        public StoredVersion ChangesSince(StoredProject project, Guid baseVersion, out List<ChangesetItem> items)
        {
            lock (_lock)
            {
                var baseIndex = baseVersion == Guid.Empty ? 0 : project.Versions.FindIndex(v => v.UniqueId == baseVersion) + 1;
                var atBase = Fold(project.Versions.Take(baseIndex));
                var now = Fold(project.Versions);
                var since = Fold(project.Versions.Skip(baseIndex));

                items = new List<ChangesetItem>();
                foreach (var key in since.Order)
                {
                    var existed = atBase.States.TryGetValue(key, out var before) && before.Exists;
                    var exists = now.States[key].Exists;
                    if (exists && !existed)
                    {
                        items.Add(NewItem(key, Operation.Add, now.States[key].Values));
                    }
                    else if (exists)
                    {
                        items.Add(NewItem(key, Operation.Edit, now.States[key].Values));
                    }
                    else if (existed)
                    {
                        items.Add(NewItem(key, Operation.Remove, new Dictionary<string, string>()));
                    }
                }
                return project.Latest;
            }
        }

        /// <summary>
        /// The current values of one entity, or null when it does not exist.
        /// </summary>
        public IDictionary<string, string> CurrentValues(StoredProject project, EntityType entityType, Guid entityId)
        {
            lock (_lock)
            {
                var state = Fold(project.Versions).States.TryGetValue((entityType, entityId), out var s) ? s : null;
                return state != null && state.Exists ? state.Values : null;
            }
        }

        private static ChangesetItem NewItem((EntityType, Guid) key, Operation operation, IDictionary<string, string> values)
        {
            return new ChangesetItem
            {
                EntityType = key.Item1,
                EntityId = key.Item2,
                Operation = operation,
                Values = new Dictionary<string, string>(values)
            };
        }

        private class EntityState
        {
            public bool Exists;
            public Dictionary<string, string> Values = new Dictionary<string, string>();
        }

        private class FoldResult
        {
            public readonly List<(EntityType, Guid)> Order = new List<(EntityType, Guid)>();
            public readonly Dictionary<(EntityType, Guid), EntityState> States = new Dictionary<(EntityType, Guid), EntityState>();
        }

        /// <summary>
        /// Replays the versions in order: Add and Edit make the entity exist and merge their
        /// values over the earlier ones, Remove makes it not exist and forgets its values.
        /// </summary>
        private static FoldResult Fold(IEnumerable<StoredVersion> versions)
        {
            var result = new FoldResult();
            foreach (var item in versions.SelectMany(v => v.ChangesetItems))
            {
                var key = (item.EntityType, item.EntityId);
                if (!result.States.TryGetValue(key, out var state))
                {
                    state = new EntityState();
                    result.States.Add(key, state);
                    result.Order.Add(key);
                }

                if (item.Operation == Operation.Remove)
                {
                    state.Exists = false;
                    state.Values.Clear();
                    continue;
                }

                state.Exists = true;
                foreach (var pair in item.Values ?? new Dictionary<string, string>())
                {
                    state.Values[pair.Key] = pair.Value;
                }
            }
            return result;
        }
    }
}
