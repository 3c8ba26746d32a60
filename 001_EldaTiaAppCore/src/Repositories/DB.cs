using System;
using EldaTia.App.Core.DataModels;
using EldaTia.App.Core.DBEngine;
using SQLite;

namespace EldaTia.App.Core.Repositories
{
    /// <summary>
    /// Singleton for the sqlite database connection
    /// module that takes care of CRUD operations
    /// Use the Instance property for access
    /// </summary>
    public sealed class DB : IDB
    {
        /// <summary>
        /// Set this field to the current version of the database,
        /// everytime the database is updated (should always happen after a server release).
        /// An update must also be done in the SyncObjectsTable.cs
        /// </summary>
        public const int LAST_DATABASE_VERSION = 7;

        /// <summary>
        /// Shortcut for the Database SQLite3 connection
        /// </summary>
        public SQLiteConnection Database { get; }

        /// <summary>
        /// During the database upgrades, sets a boolean switch to signal the
        /// need of acquiring a new Token from the eChannel server,
        /// because technical fields have been modified.
        /// </summary>
        public bool isRefreshTokenNeeded { get; set; }

        /// <summary>
        /// Repositories are created lazily on first access and kept in static fields, so every DB
        /// instance shares them.
        /// </summary>
        public ClienteRepo ClienteRepo
        {
            get
            {
                if (clienteRepo == null) clienteRepo = new ClienteRepo();
                return clienteRepo;
            }
        }

        public ClienteNoteRepo ClienteNoteRepo
        {
            get
            {
                if (clienteNoteRepo == null) clienteNoteRepo = new ClienteNoteRepo();
                return clienteNoteRepo;
            }
        }

        public ClienteRelazioneRepo ClienteRelazioneRepo
        {
            get
            {
                if (clienteRelazioneRepo == null) clienteRelazioneRepo = new ClienteRelazioneRepo();
                return clienteRelazioneRepo;
            }
        }

        public ClienteTagRepo ClienteTagRepo
        {
            get
            {
                if (clienteTagRepo == null) clienteTagRepo = new ClienteTagRepo();
                return clienteTagRepo;
            }
        }

        public AppuntamentoRepo AppuntamentoRepo
        {
            get
            {
                if (appuntamentoRepo == null) appuntamentoRepo = new AppuntamentoRepo();
                return appuntamentoRepo;
            }
        }

        public PartyRepo PartyRepo
        {
            get
            {
                if (partyRepo == null) partyRepo = new PartyRepo();
                return partyRepo;
            }
        }

        public PartyPartecipanteRepo PartyPartecipanteRepo
        {
            get
            {
                if (partyPartecipanteRepo == null) partyPartecipanteRepo = new PartyPartecipanteRepo();
                return partyPartecipanteRepo;
            }
        }

        public ISyncRepo<TipoRelazioneCliente> TipoRelazioneClienteRepo
        {
            get
            {
                if (tipoRelazioneClienteRepo == null) tipoRelazioneClienteRepo = new SyncRepo<TipoRelazioneCliente>();
                return tipoRelazioneClienteRepo;
            }
        }

        public ISyncRepo<TipologiaAppuntamenti> TipologiaAppuntamentiRepo
        {
            get
            {
                if (tipologiaAppuntamentiRepo == null) tipologiaAppuntamentiRepo = new SyncRepo<TipologiaAppuntamenti>();
                return tipologiaAppuntamentiRepo;
            }
        }

        /// <summary>
        /// Obtains Syncronization Times and descriptions for each table in the database
        /// </summary>
        public SyncObjectRepo SyncObjectRepo
        {
            get
            {
                if (syncObjectRepo == null) syncObjectRepo = new SyncObjectRepo();
                return syncObjectRepo;
            }
        }

        /// <summary>
        /// Throws until Init has run.
        /// </summary>
        public static DB Instance
        {
            get
            {
                if (_instance == null)
                    throw new Exception("DB is not initialized, call DB.Init() before!");
                return _instance;
            }
        }

        /// <summary>
        /// Call this function in the App.cs Init() MUST BE CALLED
        /// </summary>
        /// <param name="db"></param>
        public static void Init(SQLiteConnection db)
        {
            // Later calls are ignored, so the first connection passed in stays in use.
            if (_instance == null)
                _instance = new DB(db);
        }

        private DB(SQLiteConnection db)
        {
            Database = db;
            initializeAndUpgrade();
        }

        /// <summary>
        /// Tables are created before the upgrade steps run, so upgrades can assume every table
        /// exists.
        /// </summary>
        private void initializeAndUpgrade()
        {
            // always create all tables
            Database.CreateTable<SyncObject>();
            Database.CreateTable<Appuntamento>();
            Database.CreateTable<Cliente>();
            Database.CreateTable<ClienteNote>();
            Database.CreateTable<ClienteTag>();
            Database.CreateTable<ClienteRelazione>();
            Database.CreateTable<Party>();
            Database.CreateTable<PartyPartecipante>();
            Database.CreateTable<TipoRelazioneCliente>();
            Database.CreateTable<TipologiaAppuntamenti>();

            upgradeDatabaseIfNecessary();
        }

        public void BeginTransaction()
        {
            Database.BeginTransaction();
        }

        public void Commit()
        {
            Database.Commit();
        }

        public void Rollback()
        {
            Database.Rollback();
        }

        /// <summary>
        /// The repository type is built from the runtime type of the argument, which can be a
        /// subtype of T; the cast then fails if SyncRepo of that subtype does not implement
        /// ISyncRepo of T.
        /// </summary>
        public ISyncRepo<T> GetGenericRepo<T>(T table) where T : IBaseSyncEntity
        {
            return (ISyncRepo<T>)Activator.CreateInstance(typeof(SyncRepo<>).MakeGenericType(table.GetType()));
        }

        /// <summary>
        /// The table name is not used; the repository comes from T alone.
        /// </summary>
        public ISyncRepo<T> GetGenericRepo<T>(string tablename) where T : IBaseSyncEntity
        {
            return (ISyncRepo<T>)Activator.CreateInstance(typeof(SyncRepo<>).MakeGenericType(typeof(T)));
        }

        /// <summary>
        /// Javascript "Eval"-like function for changing the database version after update
        /// </summary>
        /// <param name="version"></param>
        private void setDatabaseToVersion(int version)
        {
            // The version is stored in SQLite's user_version header field, which is 0 on a new
            // file.
            Database.Execute("pragma user_version = " + version);
        }

        /// <summary>
        /// Javascript "Eval"-like function for querying the database version
        /// </summary>
        /// <returns></returns>
        private int getDatabaseVersion()
        {
            return Database.ExecuteScalar<int>("pragma user_version");
        }

        /// <summary>
        /// Javascript "Eval"-like function for updating the database without deleting local data
        /// </summary>
        private void upgradeDatabaseIfNecessary()
        {
            // A database at version 0 or 1 runs every step from Upgrade_01_to_02 onward.
            var currentDatabaseVersion = getDatabaseVersion();
            if (currentDatabaseVersion < LAST_DATABASE_VERSION)
            {
                // Set on any upgrade so the caller can request a new token afterwards.
                isRefreshTokenNeeded = true;
                // Each case falls through with goto into the next one, so upgrades run in order
                // from the current version up to the last.
                switch (currentDatabaseVersion + 1)
                {
                    case 1:
                    case 2:
                        new Upgrade_01_to_02(Database).Up();
                        goto case 3;
                    case 3:
                        new Upgrade_02_to_03(Database).Up();
                        goto case 4;
                    case 4:
                        new Upgrade_03_to_04(Database).Up();
                        goto case 5;
                    case 5:
                        new Upgrade_04_to_05(Database).Up();
                        goto case 6;
                    case 6:
                        new Upgrade_05_to_06(Database).Up();
                        goto case 7;
                    case 7:
                        new Upgrade_06_to_07(Database).Up();
                        break;
                    case 8:
                        break;
                    default:
                        throw new Exception("something went really wrong");
                }

                // The version is written only after all steps ran; an exception in a step leaves
                // the old version, and the steps run again on the next start.
                setDatabaseToVersion(LAST_DATABASE_VERSION);
            }
        }

        /// <summary>
        /// Leave here all repository variables. Each one should be memorized only once in the heap.
        /// The order doesn't matter, except exceptions
        /// </summary>
        private static object locker = new();

        private static ClienteRepo clienteRepo = null;
        private static ClienteNoteRepo clienteNoteRepo = null;
        private static ClienteRelazioneRepo clienteRelazioneRepo = null;
        private static ClienteTagRepo clienteTagRepo = null;
        private static AppuntamentoRepo appuntamentoRepo = null;
        private static PartyRepo partyRepo = null;
        private static PartyPartecipanteRepo partyPartecipanteRepo = null;

        private static ISyncRepo<TipoRelazioneCliente> tipoRelazioneClienteRepo = null;
        private static ISyncRepo<TipologiaAppuntamenti> tipologiaAppuntamentiRepo = null;

        private static SyncObjectRepo syncObjectRepo = null;

        private static DB _instance = null;
    }
}
