/*
 * Stores a note of up to 1000 characters tied to a client GUID in the SQLite table ClienteNote as
 * a BaseSyncEntity. Clone copies it through a JSON round trip.
 */
using System;
using SQLite;
using Newtonsoft.Json;

namespace EldaTia.App.Core.DataModels
{
    [Table("ClienteNote")]
    public class ClienteNote : BaseSyncEntity
    {
        public override string ServerKeyName { get => "CLIENTI_NOTE"; }

        [NotNull]
        public Guid ClienteId { get; set; }

        [MaxLength(1000)]
        public string Note { get; set; }

        public ClienteNote Clone()
        {
            var str = JsonConvert.SerializeObject(this);
            var ret = JsonConvert.DeserializeObject<ClienteNote>(str);
            return ret;

        }
    }
}
