/*
 * Handles file storage for the app: it unpacks gzip streams that hold a length-prefixed sequence
 * of files, builds one Studio changeset from numbered text files, gzips strings, zips a single
 * file, and appends, sizes, lists and deletes files under an app directory. Both unpacking methods
 * call DecompressFile in a loop, one entry per call, until it returns false at the end of the
 * stream. The relative-path helpers resolve against DestinationDir, which is worked out again from
 * the storage permission on every access.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Android;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.App;
using Android.Support.V4.Content;
using Android.Views;
using Android.Widget;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common;
using Honeywell.CPOpen.Tool.Server.Interfaces.Common;
using Java.Util.Zip;
using Newtonsoft.Json;
using Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Logger;
using Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync;
using Permission = Android.Content.PM.Permission;
using Util = Honeywell.CPOpen.Tool.ICS.Interfaces.Common.Util;

namespace Honeywell.CpOpen.Tool.ICS.Android.Utility
{
    public class FileManager : IFileManager
    {
		public string PersonalDirPath
		{
			get
			{
				return System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
			}
		}
        /// <summary>
        /// Encodes the text as UTF-8 and gzips it in memory. The inner using disposes the
        /// GZipStream before ToArray, so its buffered data and trailer are written into mso first.
        /// </summary>
        public byte[] CompressString(string s) {
            var bytes = System.Text.Encoding.UTF8.GetBytes(s);
            using (var msi = new MemoryStream(bytes))
            using (var mso = new MemoryStream()) {
                using (var gs = new GZipStream(mso, CompressionMode.Compress)) {
                    msi.CopyTo(gs);
                }
                return mso.ToArray();
            }
        }


        /// <summary>
        /// Reads until the buffer is full or the stream ends; one Read may return less.
        /// </summary>
        private static int ReadFully(Stream stream, byte[] buffer)
        {
            int total = 0, read;
            while (total < buffer.Length && (read = stream.Read(buffer, total, buffer.Length - total)) > 0)
            {
                total += read;
            }
            // A result below buffer.Length means the stream ended early; for example, a 4-byte
            // buffer with 2 bytes left returns 2.
            return total;
        }

        /// <summary>
        /// Reads one entry: a 4-byte name length in characters, that many 2-byte characters, a
        /// 4-byte content length, then the content, with the integers decoded by BitConverter in
        /// platform byte order. Returns false only when the name length cannot be read in full,
        /// which the callers treat as the end of the archive. Every other entry returns true,
        /// whether it is written or not. Example: the name "f0.txt" takes 4 + 12 bytes before the
        /// size field.
        /// </summary>
        public bool DecompressFile(string directory, GZipStream zipStream)
        {
            var sizeBytes = new byte[4];
            if (ReadFully(zipStream, sizeBytes) < 4)
            {
                return false;
            }
            var nameSize = BitConverter.ToInt32(sizeBytes, 0);

            
            sizeBytes = new byte[2];
            var nameStr = new System.Text.StringBuilder();
            for (var i = 0; i < nameSize; i++)
            {
                ReadFully(zipStream, sizeBytes);
                var c = BitConverter.ToChar(sizeBytes, 0);
                nameStr.Append(c);
            }
            // Backslashes become forward slashes, so a name such as "sub\f1.txt" creates a
            // subfolder.
            var name = nameStr.ToString().Replace("\\", "/");

            sizeBytes = new byte[4];
            ReadFully(zipStream, sizeBytes);
            var fileSize = BitConverter.ToInt32(sizeBytes, 0);

            var fileBytes = new byte[fileSize];
            ReadFully(zipStream, fileBytes);

            // The name is resolved against the full base path. An entry whose result does not
            // start with the base plus a separator, such as "../x.txt", is skipped without
            // writing, and the caller's loop goes on to the next entry.
            var baseDir = Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            var basePrefix = baseDir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var filename = Path.GetFullPath(Path.Combine(baseDir, name));
            if (!filename.StartsWith(basePrefix, StringComparison.Ordinal))
            {
                return true;
            }
            var path = Path.GetDirectoryName(filename);

            // Creates any folders implied by the entry name. FileMode.Create then overwrites an
            // existing file of the same name.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            using (var outputStream = new FileStream(filename, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                outputStream.Write(fileBytes, 0, fileSize);
            }
            return true;
        }
	
		/// <summary>
		/// Unpacks the stream into the MyDocuments folder, where f0.txt holds the changeset header
		/// as JSON and f1.txt up to f(NoOfFiles-1).txt each hold a JSON list of ChangesetItem. The
		/// lists are joined in file order into ChangesetItems, and each file is deleted after it is
		/// read. Example: NoOfFiles = 3 reads f1 and f2. A failure inside the loop is logged, and
		/// the header is returned without the joined items.
		/// </summary>
		public ChangesetFromStudio GetChangesetFromStudio (Stream inFile)
		{
			var directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

			if (!Directory.Exists(directory))
			{
				Directory.CreateDirectory(directory);
			}

			// leaveOpen is true, so inFile stays open and the caller still owns it.
			var zipStream = new GZipStream(inFile, CompressionMode.Decompress, true);
			while (DecompressFile(directory, zipStream))
			{
			}

			var fPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

			var txtData = File.ReadAllText(fPath + "/f0.txt");
            var responseData = JsonConvert.DeserializeObject<ChangesetFromStudio>(txtData);

		    var output = new List<Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.ChangesetItem>();
		    IList<ChangesetItem> chItems = new List<Honeywell.CPOpen.Tool.Server.Interfaces.Models.Sync.ChangesetItem>();
            try
			{
				for (var i = 1; i < responseData.NoOfFiles; i++)
				{
					string finalOutput;
					using (var reader = new StreamReader(fPath + "/f" + i.ToString () + ".txt"))
					{
						finalOutput = reader.ReadToEnd();
					}
				    chItems = JsonConvert.DeserializeObject<IList<ChangesetItem>>(finalOutput);
                    output.AddRange(chItems);

                    File.Delete (fPath + "/f" + i.ToString() + ".txt");
				}

                responseData.ChangesetItems = output;

				// Delete the file
				File.Delete(fPath + "/f0.txt");

			}
			catch (System.Exception ex)
			{
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", ex.Message, ex.StackTrace, Util.TimeProvider.GetCurrentTime()));
            }

            return responseData;
		}

	    /// <summary>
	    /// Deletes dirPath recursively and recreates it, so anything already in it is lost. It then
	    /// extracts the archive there and reads the BinaryDetails list from BinaryDetail.txt, which
	    /// the archive must contain.
	    /// </summary>
	    public IList<BinaryDetails> DecompressGZipToDirectory(Stream inFile, string dirPath)
	    {
	        var directory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

	        if (Directory.Exists(dirPath))
	            Directory.Delete(dirPath, true);

	        Directory.CreateDirectory(dirPath);

	        var zipStream = new GZipStream(inFile, CompressionMode.Decompress, true);
	        while (DecompressFile(dirPath, zipStream))
	        {
	        }

	        var fPath = File.ReadAllText(dirPath + "/BinaryDetail.txt");
	        var responseData = JsonConvert.DeserializeObject<IList<BinaryDetails>>(fPath);
	        return responseData;
	    }
        /// <summary>
        /// Both directories start as the app's internal files path.
        /// </summary>
        private string _defaultDir = Application.Context.FilesDir.AbsolutePath;

        private string _alterDir = Application.Context.FilesDir.AbsolutePath;

        /// <summary>
        /// Checks the WriteExternalStorage permission on every access, returning _alterDir when it
        /// is not granted and _defaultDir otherwise.
        /// </summary>
        private string DestinationDir
        {
            get
            {
                if (ContextCompat.CheckSelfPermission(Application.Context,Manifest.Permission.WriteExternalStorage) != (int)Permission.Granted)
                    return _alterDir;
                return _defaultDir;
            }
        }

        private bool DirectoryExists(string dirPath)
        {
            return Directory.Exists(Path.Combine(DestinationDir, dirPath));
        }

        /// <summary>
        /// Appends each string as its own line to filePath under DestinationDir, creating the
        /// parent folder first. The file is created if absent, and an IOException is logged instead
        /// of thrown.
        /// </summary>
        public void WriteLines(string filePath, params string[] data)
        {
            var directoryPath = Path.GetDirectoryName(filePath);

            if (!DirectoryExists(Path.Combine(directoryPath)))
                CreateDirectory(Path.Combine(DestinationDir, directoryPath));

            var path = Path.Combine(DestinationDir, filePath);

            try
            {
                File.AppendAllLines(path, data);
            }
            catch (IOException e)
            {
                Logger.Fatal("Exception", () => string.Format("Message: {0}\n Stacktrace: {1} at time {2}", e.Message, e.StackTrace, Util.TimeProvider.GetCurrentTime()));
            }
        }

        /// <summary>
        /// A missing file gives 0, the same as an empty file.
        /// </summary>
        public long FileSize(string filePath)
        {
            return File.Exists(Path.Combine(DestinationDir, filePath))
                ? new FileInfo(Path.Combine(DestinationDir, filePath)).Length
                : 0;
        }

        public void DeleteFile(string filePath)
        {
            File.Delete(Path.Combine(DestinationDir, filePath));
        }

        private void CreateDirectory(string dirPath)
        {
            Directory.CreateDirectory(Path.Combine(DestinationDir, dirPath));
        }

        /// <summary>
        /// Zips the file.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="destinationFile">The destination file.</param>
        /// <returns></returns>
        public string CompressFile(string source, string destinationFile)
        {
            // Assemble output file path
            var compressedDirPath = Path.Combine(DestinationDir, Path.GetDirectoryName(destinationFile));

            // FileStream does not create missing folders, so the destination folder is made first.
            if (!string.IsNullOrEmpty(compressedDirPath) && !Directory.Exists(compressedDirPath))
                Directory.CreateDirectory(compressedDirPath);

            using (var fileOutputStream = new FileStream(Path.Combine(DestinationDir, destinationFile), FileMode.Create))
            {
                using (var zipOutputStream = new ZipOutputStream(fileOutputStream))
                {
                    // The archive gets a single entry named after the source's file name only. The
                    // whole source is read into memory and written through Java's ZipOutputStream.
                    var zipEntry = new ZipEntry(Path.GetFileName(source));
                    zipOutputStream.PutNextEntry(zipEntry);
                    zipOutputStream.Write(File.ReadAllBytes(Path.Combine(DestinationDir, source)));
                    zipOutputStream.CloseEntry();
                    zipOutputStream.Close();
                }
                fileOutputStream.Close();
            }

            // Returns the absolute path, not the relative destinationFile argument.
            return Path.Combine(DestinationDir, destinationFile);
        }

        /// <summary>
        /// Returns path of files present in specified folder
        /// </summary>
        /// <param name="folderPath"></param>
        /// <returns></returns>
        public string[] ListOfFiles(string folderPath)
        {
            var directoryPath = Path.Combine(DestinationDir, folderPath);

            // A missing folder gives an empty array. Otherwise Directory.GetFiles returns the full
            // paths of the folder's top-level files only.
            if (!string.IsNullOrEmpty(directoryPath) && !Directory.Exists(directoryPath))
                return new string[0];

            return Directory.GetFiles(directoryPath);
        }

        /// <summary>
        /// To Copy assets files into the phone
        /// </summary>
        /// <param name="sourcePath"></param>
        /// <param name="destinationPath"></param>
        public void CopyAssetFile(string sourcePath, string destinationPath)
        {
            // An existing destination is never overwritten. destinationPath is used as given and
            // is not combined with DestinationDir.
            if (File.Exists(destinationPath))
            {
                return;
            }

                using (var reader = new BinaryReader(Application.Context.Assets.Open(sourcePath)))
                {
                    using (var writer = new BinaryWriter(new FileStream(destinationPath, FileMode.Create)))
                    {
                        // Copies the asset in 2048-byte chunks until Read returns 0.
                        var buffer = new byte[2048];
                        int length;

                        while ((length = reader.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            writer.Write(buffer, 0, length);
                        }
                    }
                }
            
        }
    }
}
