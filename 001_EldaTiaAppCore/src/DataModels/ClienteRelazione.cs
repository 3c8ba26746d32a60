/*
 * Records a relation from one client GUID to another, with a relation type GUID, in the SQLite
 * table ClienteRelazioni. ClienteRelazioneItem is a separate display row for the related client,
 * filled through Mapper.MapProp.
 */
using System;
using SQLite;
using Newtonsoft.Json;
using EldaTia.App.Core.Helpers;
using EldaTia.App.Core.Repositories;


namespace EldaTia.App.Core.DataModels
{
    [Table("ClienteRelazioni")]
    public class ClienteRelazione : BaseSyncEntity
    {
        public override string ServerKeyName { get => "CLIENTE_RELAZIONE"; }

        [NotNull]
        public Guid ClienteId { get; set; }
        /// <summary>
        /// id del parente
        /// </summary>
        [NotNull]
        public Guid ClientePadreId { get; set; }
        [NotNull]
        public Guid TipoRelazioneId { get; set; }

        /// <summary>
        /// Serializes to JSON and reads it back, so the copy is a separate object holding the same
        /// serialized values.
        /// </summary>
        public ClienteRelazione Clone()
        {
            var str = JsonConvert.SerializeObject(this);
            var ret = JsonConvert.DeserializeObject<ClienteRelazione>(str);
            return ret;
        }
    }

    public class ClienteRelazioneItem 
    {

        /// <summary>
        /// Computed on every read from ClienteRelazioneNome and ClienteRelazioneCognome by
        /// StringHelper.GetClienteInitials.
        /// </summary>
        public string ClienteInitials
        {
            get
            {
                return StringHelper.GetClienteInitials(ClienteRelazioneNome, ClienteRelazioneCognome);
            }
        }
        public Guid ClienteRelazioneId { get; set; }
        public string ClienteRelazioneNome { get; set; }
        public string ClienteRelazioneCognome { get; set; }
        public string ClienteRelazioneCitta { get; set; }
        public string ClienteRelazioneProvincia { get; set; }

        /// <summary>
        /// Reads nothing from this. Mapper.MapProp fills dest from the ClienteRelazione.
        /// </summary>
        public void ItemClone(ref ClienteRelazioneItem dest, ClienteRelazione source)
        {
            Mapper.MapProp(source, dest);
        }
    }
}
