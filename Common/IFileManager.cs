using System.Collections.Generic;
using System.IO;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;

namespace Honeywell.CPOpen.Tool.ICS.Interfaces.Common
{
    /// <summary>
    /// File access of the platform: the app's folder, compression and the project files.
    /// Relative paths are taken below the platform's files folder.
    /// </summary>
    public interface IFileManager
    {
        string PersonalDirPath { get; }

        byte[] CompressString(string s);

        ChangesetFromStudio GetChangesetFromStudio(Stream inFile);

        IList<BinaryDetails> DecompressGZipToDirectory(Stream inFile, string dirPath);

        void WriteLines(string filePath, params string[] data);

        string CompressFile(string source, string destinationFile);

        void CopyAssetFile(string sourcePath, string destinationPath);
    }
}
