/*
 * Contract over a single SQLite connection. It provides transaction calls, typed repositories for
 * the client, appointment, party and sync tables, and generic repositories.
 */
using EldaTia.App.Core.DataModels;
using SQLite;

namespace EldaTia.App.Core.Repositories
{
    public interface IDB
    {
        SQLiteConnection Database { get; }
        /// <summary>
        /// Commit and Rollback act on the transaction that BeginTransaction opens on Database.
        /// </summary>
        void BeginTransaction();
        void Commit();
        void Rollback();
        /// <summary>
        /// A generic repository can be looked up by a table instance or, when only the name is at
        /// hand, by table name.
        /// </summary>
        ISyncRepo<T> GetGenericRepo<T>(T table) where T : IBaseSyncEntity;
        ISyncRepo<T> GetGenericRepo<T>(string tableName) where T : IBaseSyncEntity;

        ClienteRepo ClienteRepo { get; }
        ClienteNoteRepo ClienteNoteRepo { get; }
        ClienteRelazioneRepo ClienteRelazioneRepo { get; }
        ClienteTagRepo ClienteTagRepo { get; }
        AppuntamentoRepo AppuntamentoRepo { get; }
        PartyRepo PartyRepo { get; }
        PartyPartecipanteRepo PartyPartecipanteRepo { get; }
        ISyncRepo<TipoRelazioneCliente> TipoRelazioneClienteRepo { get; }
        ISyncRepo<TipologiaAppuntamenti> TipologiaAppuntamentiRepo { get; }
        SyncObjectRepo SyncObjectRepo { get; }

		bool isRefreshTokenNeeded { get; set; }
    }
}
