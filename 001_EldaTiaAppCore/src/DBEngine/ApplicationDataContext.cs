/*
 * Opens the app's SQLite database once and brings its schema up to date during Init. Init builds
 * the singleton. Under a lock, its constructor does one of two things. It can prepare a fresh
 * file, first moving a legacy database and its side files from the old folder when one exists. Or
 * it compares the stored table schemas with the current model classes and adds missing tables and
 * columns. Either way one connection ends up in dbContext, which is handed to DB.Init and exposed
 * through Instance, GetDB and CtxV2Extender. Errors caught while creating all tables or adding
 * columns are collected for GetErrors instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using EldaTia.App.Core.Repositories;
using Microsoft.Maui.Devices;
using Newtonsoft.Json;
using Newtonsoft.Json.Schema;
using Newtonsoft.Json.Schema.Generation;
using SQLite;

namespace EldaTia.App.Core.DBEngine
{
    public class ApplicationDataContext
    {
        /// <summary>
        /// locker guards the constructor's file and schema work; lockerConnection separately guards
        /// opening the connection.
        /// </summary>
        static object locker = new object();
        static object lockerConnection = new object();
        /// <summary>
        /// Version written with each MigrationModel row; a stored version below this makes
        /// UpdateDatabaseIfNeeded compare schemas. Example: a stored 3 against 4 runs the
        /// comparison, a stored 4 skips it.
        /// </summary>
        private const int DB_VERSION = 4;
        /// <summary>
        /// Single connection shared by every caller; null until InitSQLiteConnection succeeds.
        /// </summary>
        private SQLiteConnection dbContext;
        private static ApplicationDataContext _instance;
        private DB ctxV2Extender;
        /// <summary>
        /// Errors caught in CreateAllTables and AlterTable, handed out as this same list by
        /// GetErrors.
        /// </summary>
        private List<ApplicationDataContextErrors> _ApplicationDataContextErrors;
        public static ApplicationDataContext Instance
        {
            get
            {
                // There is no lazy creation, so any access before Init throws.
                if (_instance == null)
                {
                    throw new Exception("ApplicationDataContext is not initialized, call ApplicationDataContext.Init(...) before!");
                }
                return _instance;
            }
        }

        private ApplicationDataContext() { }

        public static DB CtxV2Extender { get => Instance.ctxV2Extender; }

        public static void Init(bool isNotFirstInstallation)
        {
            // Only the first call builds the instance; later calls return at once, whatever flag
            // they pass.
            if (_instance == null)
            {
                _instance = new ApplicationDataContext(isNotFirstInstallation);
            }
        }

        public string GetAppFolderOldPath()
        {
            // Folder that held the legacy database and recruitments folder: the user profile on
            // Android, MyDocuments elsewhere.
            if (DeviceInfo.Platform == DevicePlatform.Android)
                return Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            else
                return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
        }

        public string DatabaseFilePath { get => AppManager.Instance.FileHelper.GetFileDBPath(); }
        public string DatabaseFileTempWalPath { get => AppManager.Instance.FileHelper.GetFileTempWalDBPath(); }
        public string DatabaseFileTempShmPath { get => AppManager.Instance.FileHelper.GetFileTempShmDBPath(); }
        /// <summary>
        /// Legacy locations use fixed file names under the old folder, while the current ones come
        /// from FileHelper.
        /// </summary>
        public string DatabaseFileOldPath { get => Path.Combine(GetAppFolderOldPath(), "JustDB.sqlite"); }
        public string DatabaseFileWalOldPath { get => Path.Combine(GetAppFolderOldPath(), "JustDB.sqlite-wal"); }
        public string DatabaseFileShmOldPath { get => Path.Combine(GetAppFolderOldPath(), "JustDB.sqlite-shm"); }
        public string RecruitmentDirectoryPath { get => AppManager.Instance.FileHelper.GetRecruitmentsPath(); }
        public string RecruitmentDirectoryOldPath { get => Path.Combine(GetAppFolderOldPath(), "recruitments"); }

        private void InitSQLiteConnection()
        {
            lock (lockerConnection)
            {
                if (dbContext == null)
                {
                    try
                    {
                        // ReadWrite without Create means SQLite will not create a missing file,
                        // which is why ExistDatabaseFileAndMoveFiles ensures a file exists first.
                        // FullMutex lets the shared connection be used from several threads, and
                        // true stores DateTime values as ticks. If opening throws, the exception
                        // is dropped and dbContext stays null.
                        dbContext = new SQLiteConnection(DatabaseFilePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.FullMutex, true);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }
        private ApplicationDataContext(bool isNotFirstInstallation)
        {

            lock (locker)
            {            // we ensure that no other thread can
                         // execute the block while we are accessing it
                _ApplicationDataContextErrors = new List<ApplicationDataContextErrors>();
                // A false result covers both a new empty file and a moved legacy file, and both go
                // through CreateNewDatabase.
                if (!ExistDatabaseFileAndMoveFiles())
                {
                    CreateNewDatabase();
                }
                else
                {
                    UpdateDatabaseIfNeeded();
                }
                // Runs after either branch, so DB.Init receives the connection opened by whichever
                // branch ran.
                DB.Init(dbContext);
                ctxV2Extender = DB.Instance;
            }
        }

        /// <summary>
        /// Returns true only when the database already sits at the current path. Otherwise it moves
        /// the legacy file there or creates an empty one, and returns false so the caller treats
        /// the file as new.
        /// </summary>
        private bool ExistDatabaseFileAndMoveFiles()
        {
            if (File.Exists(DatabaseFilePath)) return true;
            if (File.Exists(DatabaseFileOldPath))
            {
                CreateApplicationDataFolder();
                MoveOldFiles();
            }
            else if (!File.Exists(DatabaseFilePath))
            {
                CreateApplicationDataFolder();
                // A zero-length file gives the connection, opened without the Create flag,
                // something to open.
                using (File.Create(DatabaseFilePath)) { };
            }

            return false;
        }

        private void MoveOldFiles()
        {
            // Overwrite is allowed, though this runs only when no file exists at the new path.
            File.Move(DatabaseFileOldPath, DatabaseFilePath, true);
            // The WAL and SHM side files move with the database so pages still in the write-ahead
            // log stay with it; each moves only if present.
            if (File.Exists(DatabaseFileShmOldPath))
                File.Move(DatabaseFileShmOldPath, DatabaseFileTempShmPath, true);
            if (File.Exists(DatabaseFileWalOldPath))
                File.Move(DatabaseFileWalOldPath, DatabaseFileTempWalPath, true);
            // Directory.Move throws when the destination exists, so the move happens only if the
            // new folder is absent and the two paths differ.
            if (Directory.Exists(RecruitmentDirectoryOldPath) && !Directory.Exists(RecruitmentDirectoryPath) && RecruitmentDirectoryOldPath != RecruitmentDirectoryPath)
                Directory.Move(RecruitmentDirectoryOldPath, RecruitmentDirectoryPath);
        }

        private void CreateApplicationDataFolder()
        {
            // Checks the app folder but creates the parent directory of DatabaseFilePath.
            if (!Path.Exists(AppManager.Instance.FileHelper.GetAppFolderPath()))
            {
                FileInfo file = new FileInfo(DatabaseFilePath);
                file.Directory.Create(); // If the directory already exists, this method does nothing.            
            }
        }

        public SQLiteConnection GetDB()
        {
            // Null if opening the connection failed.
            return dbContext;
        }

        public List<ApplicationDataContextErrors> GetErrors()
        {
            // Returns the live list, so entries added later are visible to earlier callers.
            return _ApplicationDataContextErrors;
        }


        private void UpdateDatabaseIfNeeded()
        {
            InitSQLiteConnection();
            // LastOrDefault returns null on an empty MigrationModel table; the database is then
            // built as a new one.
            this.dbContext.CreateTable<MigrationModel>();
            // The table may hold several rows, one per recorded version; the last row the query
            // returns decides whether an upgrade runs.
            var tmpVersionModel = this.dbContext.Table<MigrationModel>().LastOrDefault();
            if (tmpVersionModel == null)
            {
                CreateAllTablesAndRecordVersion();
                return;
            }
            if (tmpVersionModel.Version < DB_VERSION)
            {
                // Old schemas come from the JSON saved with that row, new ones from the current
                // model classes. Both carry assembly-qualified type names as Ids, so they can be
                // matched by Id and resolved with Type.GetType.
                var oldTables = GetJSchemaTablesBySerializedType(tmpVersionModel.SerializeTypes);
                var newTables = GetJSchemaTablesByAssembly();
                foreach (var newTable in newTables)
                {
                    if (!oldTables.Any(s => s.Id == newTable.Id))
                    {
                        // A model class with no stored schema gets its table created.
                        dbContext.CreateTable(Type.GetType(newTable.Id.ToString()));
                        continue;
                    }

                    foreach (var jProperty in newTable.Properties)
                    {
                        // A property in the new schema that the stored one lacks triggers
                        // AlterTable for that table. Example: with two added properties, the first
                        // call adds both columns and the second finds nothing missing, so it adds
                        // nothing.
                        if (!oldTables.SingleOrDefault(s => s.Id == newTable.Id).Properties.Any(t => t.Key == jProperty.Key))
                        {
                            var map = dbContext.GetMapping(Type.GetType(newTable.Id.ToString()));
                            AlterTable(map);
                        }
                    }
                }

                // Stores the current schemas under the new version, so the next start compares
                // against them and skips the upgrade.
                InsertMigration(DB_VERSION, JsonConvert.SerializeObject(GetJSchemaTablesByAssembly()));
            }
        }

        private List<TableMapping.Column> GetDifferentColumns(List<SQLiteConnection.ColumnInfo> sourceTable, TableMapping destinationTable)
        {
            // Lists mapped columns absent from the live table, matching names without regard to
            // case, as SQLite does for column names.
            return destinationTable.Columns.Where((destColumn) =>
                  !sourceTable.Any((sourceColumn) =>
                  string.Compare(destColumn.Name, sourceColumn.Name, StringComparison.OrdinalIgnoreCase) == 0
                  )).ToList();
        }

        private void AlterTable(TableMapping map)
        {
            var sourceTable = this.dbContext.GetTableInfo(map.TableName);
            var columnsToAdd = GetDifferentColumns(sourceTable, map);
            foreach (var p in columnsToAdd)
            {
                // Each column gets its own transaction, so a failing ALTER is rolled back and
                // logged while the remaining columns are still tried.
                dbContext.BeginTransaction();
                // Set before the try so the error message has a value even if building the
                // declaration throws.
                string query = string.Empty;
                try
                {
                    // Orm.SqlDecl uses the connection's tick settings, so the new column's type
                    // matches how this connection stores DateTime and TimeSpan.
                    query = "ALTER TABLE \"" + map.TableName + "\" ADD COLUMN " + Orm.SqlDecl(p, this.dbContext.StoreDateTimeAsTicks, this.dbContext.StoreTimeSpanAsTicks);
                    this.dbContext.Execute(query);
                    dbContext.Commit();
                }
                catch (Exception ex)
                {
                    if (dbContext.IsInTransaction)
                    {
                        dbContext.Rollback();
                    }
                    _ApplicationDataContextErrors.Add(new ApplicationDataContextErrors() { Ex = ex, ClassName = GetType().Name, MethodName = "Funzione ApplicationDataContext -> AlterTable", Message = "Failed query: " + query + "\n e.Message: " + ex.Message, StackTrace = ex.StackTrace });
                }
            }
        }

        public List<Type> TableInAssemblies
        {
            get
            {
                // Reflection runs on each access. Only classes in exactly this namespace that
                // carry the sqlite-net Table attribute count, so sub-namespaces are left out.
                return System.Reflection.Assembly.GetExecutingAssembly().GetTypes()
             .Where(t => t != null && t.IsClass && t.Namespace == "EldaTia.App.Core.Models" && t.GetCustomAttribute(typeof(SQLite.TableAttribute)) != null).ToList();
            }
        }

        private List<JSchema> GetJSchemaTablesByAssembly()
        {
            return TableInAssemblies.Select(X => GetJSchemaFromTypeInfo(X)).ToList();
        }
        private List<JSchema> GetJSchemaTablesBySerializedType(string serializeTypes)
        {
            // Each deserialized schema is written back to text and parsed again before Ids are
            // compared.
            return JsonConvert.DeserializeObject<List<JSchema>>(serializeTypes).Select(X => JSchema.Parse(X.ToString())).ToList();
        }
        private void CreateNewDatabaseFile()
        {
            try
            {
                var file = new FileInfo(DatabaseFilePath);
                file.Directory.Create();
                using (File.Create(DatabaseFilePath)) { };
            }
            catch (Exception)
            {
            }
        }
        private void CreateNewDatabase()
        {
            // Cleared so that InitSQLiteConnection, which opens only when the field is null, opens
            // the file just prepared.
            dbContext = null;
            InitSQLiteConnection();
            CreateAllTablesAndRecordVersion();
        }

        /// <summary>
        /// Creates every table and records the current version, unless a row for it is already
        /// there (a legacy file that was migrated before it was moved).
        /// </summary>
        private void CreateAllTablesAndRecordVersion()
        {
            CreateAllTables();
            // Version is the primary key of MigrationModel, so a second row for the same version
            // would fail to insert; a moved legacy file may already hold one.
            if (!this.dbContext.Table<MigrationModel>().Any(m => m.Version == DB_VERSION))
                InsertMigration(DB_VERSION, JsonConvert.SerializeObject(GetJSchemaTablesByAssembly()));
        }

        private JSchema GetJSchemaFromTypeInfo(Type type)
        {
            // Assembly-qualified Ids are what the upgrade compares and passes to Type.GetType.
            JSchemaGenerator generator = new JSchemaGenerator()
            {
                SchemaIdGenerationHandling = SchemaIdGenerationHandling.AssemblyQualifiedName
            };
            return generator.Generate(type);
        }

        private void InsertMigration(int version, string serializedTypes)
        {
            // Time is local time, stored as ticks because of the connection's setting.
            this.dbContext.Insert(new MigrationModel { Version = version, SerializeTypes = serializedTypes, Time = DateTime.Now }, typeof(MigrationModel));
        }

        private void CreateAllTables()
        {
            try
            {
                // MigrationModel comes first so the version check that follows can query it.
                dbContext.CreateTable<MigrationModel>();
                foreach (var tableType in TableInAssemblies)
                {
                    dbContext.CreateTable(tableType);
                }
            }
            catch (Exception ex)
            {
                // An exception ends the loop, so later tables are not created on this run; the
                // error is recorded rather than thrown.
                _ApplicationDataContextErrors.Add(new ApplicationDataContextErrors() { Ex = ex, ClassName = GetType().Name, MethodName = "Funzione ApplicationDataContext -> CreateAllTables", Message = "e.Message: " + ex.Message, StackTrace = ex.StackTrace });
            }
        }
    }
}
