/*
 * Gives access to the local SQLite connection and its paths, and stores, renames or replaces the
 * database file.
 */
using SQLite;

namespace EldaTia.App.Core.Interfaces
{
    public interface ISQLite
    {
        SQLiteConnection GetConnection();
        bool DeleteAllTempFile(string idUtente);
        string GetPath();
        string GetPathFile();
        bool RenameDB(bool rename);
        string SaveDownloadDb(byte[] requestStream);
        bool SaveNewDb(string file, Stream zipStream, byte[] buffer);
    }
}
