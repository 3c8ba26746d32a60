/*
 * Lists the entity keys to pull, each with the time of its last pull. That time is nullable, so a
 * key can be sent without one.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EldaTia.App.Core.Models
{
    public class PullRequestModel
    {
        
        public List<Entity> Entities = new List<Entity>();
        public class Entity
        {
            private string key = "";
            /// <summary>
            /// Stored as given and upper-cased on every read, so "hotels" reads back as "HOTELS".
            /// </summary>
            public string Key { get { return key.ToUpper(); } set { key = value; } }
            public DateTime? LastPullRequest { get; set; }
        }
    }

}
