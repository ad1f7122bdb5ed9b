// Stands in for the servers' archive writer: the gzip stream of named files that the app's
// FileManager unpacks (changesets and controller binaries).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Honeywell.CPOpen.Tool.ICS.Core.Utilities;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Newtonsoft.Json;

namespace Servers
{
    public static class Archive
    {
        /// <summary>
        /// Largest number of changeset items written into one f&lt;n&gt;.txt entry.
        /// </summary>
        private const int ItemsPerFile = 100;

        /// <summary>
        /// Writes the entries as one gzip stream. Each entry is: int32 name length in UTF-16
        /// code units, the name in UTF-16LE, int32 content length, the content.
        /// </summary>
        public static byte[] Write(IEnumerable<KeyValuePair<string, byte[]>> entries)
        {
            using (var output = new MemoryStream())
            {
                using (var zip = new GZipStream(output, CompressionMode.Compress))
                using (var writer = new BinaryWriter(zip))
                {
                    foreach (var entry in entries)
                    {
                        writer.Write(entry.Key.Length);
                        writer.Write(Encoding.Unicode.GetBytes(entry.Key));
                        writer.Write(entry.Value.Length);
                        writer.Write(entry.Value);
                    }
                }
                return output.ToArray();
            }
        }

        /// <summary>
        /// A changeset archive: f0.txt holds the header (project, version, number of files
        /// counting f0), f1.txt… hold the items as JSON arrays.
        /// </summary>
        public static byte[] WriteChangeset(Guid projectGuid, StoredVersion latest, IList<ChangesetItem> items)
        {
            var chunks = Enumerable.Range(0, (items.Count + ItemsPerFile - 1) / ItemsPerFile)
                .Select(i => items.Skip(i * ItemsPerFile).Take(ItemsPerFile).ToList())
                .ToList();
            var header = new ChangesetFromStudio
            {
                ProjectId = projectGuid,
                ProjectLocalVersionId = latest.UniqueId.ToString(),
                ProjectServerVersionId = latest.Number,
                NoOfFiles = chunks.Count + 1
            };

            var entries = new List<KeyValuePair<string, byte[]>> { Text("f0.txt", JsonConvert.SerializeObject(header)) };
            entries.AddRange(chunks.Select((chunk, i) => Text("f" + (i + 1) + ".txt", JsonConvert.SerializeObject(chunk))));
            return Write(entries);
        }

        /// <summary>
        /// A binaries archive: BinaryDetail.txt lists date and size per controller, and each
        /// controller's files lie under its escaped name.
        /// </summary>
        public static byte[] WriteBinaries(IList<(BinaryDetails Details, string ControllerName, StoredBinary Binary)> controllers)
        {
            var entries = new List<KeyValuePair<string, byte[]>>
            {
                Text("BinaryDetail.txt", JsonConvert.SerializeObject(controllers.Select(c => c.Details)))
            };
            foreach (var controller in controllers)
            {
                var folder = FilePathHelper.EscapeFilePathPart(controller.ControllerName);
                entries.AddRange(controller.Binary.Files.Select(f => new KeyValuePair<string, byte[]>(folder + "/" + f.Key, f.Value)));
            }
            return Write(entries);
        }

        private static KeyValuePair<string, byte[]> Text(string name, string content)
        {
            return new KeyValuePair<string, byte[]>(name, Encoding.UTF8.GetBytes(content));
        }
    }
}
