using System;
using Newtonsoft.Json;
using SQLite;

namespace EldaTia.App.Core.DataModels
{
    public interface IBaseEntity
    {
        Guid Id { get; set; }
        Nullable<DateTime> Deleted { get; set; }
        Nullable<DateTime> DateCreated { get; set; }
        string CreatedBy { get; set; }
        string CreatedByDeviceId { get; set; }
        Nullable<DateTime> DateUpdated { get; set; }
        string UpdateBy { get; set; }
        string UpdatedByDeviceId { get; set; }
    }

    /// <summary>
    /// Entity that is synchronised with the server, identified there by company and agent codes.
    /// </summary>
    public interface IBaseSyncEntity : IBaseEntity
    {
        /// <summary>
        /// Nome della chiave del Server
        /// </summary>
        [JsonIgnore, Ignore]
        string ServerKeyName { get; }
        string CodInc { get; set; }
        string CodAzi { get; set; }
        /// <summary>
        /// Errore di sincronizzazione per l'azione specificata
        /// </summary>
        string RowErrorState { get; set; }
        /// <summary>
        /// Stato di sincronizzazione e l'azione da svolgere
        /// </summary>
        Nullable<RowStateEnum> RowState { get; set; }
        /// <summary>
        /// Data di aggironamento restituita dal server
        /// </summary>
        Nullable<DateTime> ServerDateUpdated { get; set; }

        /// <summary>
        /// Returns an IBaseSyncEntity, so callers cast to the concrete type.
        /// </summary>
        IBaseSyncEntity Clone();
    }

    /// <summary>
    /// Ok is 0, so a default value means synced; NotDefined is -1.
    /// </summary>
    public enum RowStateEnum { Ok = 0, NotDefined = -1, ServerError = 1, IgnoreSync = 2, Created = 3 };
    public enum RowServerAction { Insert = 1, Update = 2, Delete = 3 }
}
