/*
 * Request body for pushing local changes. Each entry groups sync entities under an entity key.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EldaTia.App.Core.Models
{
    public class PushRequestModel
    {
        public string Key { get; set; }
        public List<Entity> Entities = new List<Entity>();
        public class Entity
        {
            private string key = "";
            /// <summary>
            /// Upper-cased on every read, so a key set as "orders" is serialized as "ORDERS".
            /// </summary>
            public string Key { get { return key.ToUpper(); } set { key = value; } }
            public IEnumerable<EldaTia.App.Core.DataModels.IBaseSyncEntity> Entities { get; set; }
        }
    }

}
