/*
 * File-system contract: create, check, read as text or bytes, write text, list, delete and move
 * files, ensure directories exist, and resolve paths for the app folder, the database file with
 * its shm and wal companions, and recruitments.
 */
using System.Collections.Generic;

namespace EldaTia.App.Core.Interfaces
{
    public interface IFileService
    {
        void CreateFile(string filePathName);

        void CreateIfNotExistDirectory(string dirName);

        bool Exists(string filePathName);

        void WriteText(string filePathName, string text);

        string ReadText(string filePathName);

        byte[] ReadBytes(string filePathName);

        IEnumerable<string> GetFiles(string directoryPath);

        void Delete(string filePathName);

        string GetAppFolderPath();

        void MoveFile(string sourceName, string destName);

        string GetFileDBPath();

        string GetFileTempShmDBPath();

        string GetFileTempWalDBPath();

        string GetRecruitmentsPath();
    }
}
