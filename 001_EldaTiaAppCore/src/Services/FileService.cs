/*
 * Wraps System.IO for the app's files, resolving most names against the local application data
 * folder through CombineFilePath. ReadBytes, GetFiles, Delete and MoveFile take their paths as
 * given, so callers pass full paths there. It also names the SQLite database file JustDB.sqlite,
 * its -shm and -wal companions used in write-ahead-log mode, and a recruitments path, none of
 * which it creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime;
using EldaTia.App.Core.Interfaces;

namespace EldaTia.App.Core.Services
{
    public class FileService : IFileService
    {
        public FileService()
        {

        }

        /// <summary>
        /// The stream is disposed at once, leaving an empty file; an existing file at that name is
        /// truncated to zero length.
        /// </summary>
        public void CreateFile(string filePathName)
        {
            using (var s = File.Create(CombineFilePath(filePathName))) { }
        }

        public void CreateIfNotExistDirectory(string dirName)
        {
            // Built with a "/" separator rather than Path.Combine, unlike the other paths in this
            // class.
            string path = $"{GetAppFolderPath()}/{dirName}";
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        public bool Exists(string filePathName)
        {
            return File.Exists(CombineFilePath(filePathName));
        }

        public void WriteText(string filePathName, string text)
        {
            File.WriteAllText(CombineFilePath(filePathName), text);
        }
        public string ReadText(string filePathName)
        {

            return File.ReadAllText(CombineFilePath(filePathName));
        }

        /// <summary>
        /// The path is used as given, not combined with the app folder.
        /// </summary>
        public byte[] ReadBytes(string filePathName)
        {
            return File.ReadAllBytes(filePathName);
        }

        public IEnumerable<string> GetFiles(string directoryPath)
        {

            return Directory.GetFiles(directoryPath);

        }

        public void Delete(string filePathName)
        {
            File.Delete(filePathName);
        }

        public StreamReader OpenFile(string filePathName)
        {
            return File.OpenText(CombineFilePath(filePathName));
        }

        public string GetAppFolderPath()
        {
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }

        public void MoveFile(string sourceName, string destName)
        {
            File.Move(sourceName, destName);
        }

        /// <summary>
        /// Returns the path under the app data folder; the database file itself is opened
        /// elsewhere.
        /// </summary>
        public string GetFileDBPath()
        {
            return CombineFilePath("JustDB.sqlite");
        }

        /// <summary>
        /// SQLite keeps its shared-memory and write-ahead-log files next to the database with these
        /// suffixes, so moving or deleting the database must cover all three paths.
        /// </summary>
        public string GetFileTempShmDBPath()
        {
            return CombineFilePath("JustDB.sqlite-shm");
        }

        public string GetFileTempWalDBPath()
        {
            return CombineFilePath("JustDB.sqlite-wal");
        }

        public string GetRecruitmentsPath()
        {
            return CombineFilePath("recruitments");
        }

        /// <summary>
        /// Path.Combine returns the second argument alone when it is rooted, so a full path passed
        /// to the methods that use this bypasses the app folder.
        /// </summary>
        private string CombineFilePath(string filePathName)
        {
            return Path.Combine(GetAppFolderPath(), filePathName);
        }

    }
}
