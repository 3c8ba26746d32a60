/*
 * Holds a tag of up to 20 characters attached to a client GUID in the SQLite table ClienteTags as
 * a BaseSyncEntity. Clone copies it through a JSON round trip.
 */
using SQLite;
using System;
using Newtonsoft.Json;
using EldaTia.App.Core.Helpers;

namespace EldaTia.App.Core.DataModels
{
    [Table("ClienteTags")]
    public class ClienteTag : BaseSyncEntity
    {
        public override string ServerKeyName { get => "CLIENTI_TAG"; }

        [NotNull]
        public Guid ClienteId { get; set; }

        [MaxLength(20)]
        public string Tag { get; set; }
        public ClienteTag Clone()
        {
            var str = JsonConvert.SerializeObject(this);
            var cp = JsonConvert.DeserializeObject<ClienteTag>(str);
            return cp;
        }
    }
}
