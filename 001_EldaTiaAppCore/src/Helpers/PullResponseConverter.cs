/*
 * Json.NET converter for sync entities that builds every object it reads as an instance of the
 * runtime type of a sample table given to the constructor, falling back to a plain BaseSyncEntity
 * when that type cannot be created. Create supplies that object to the JsonCreationConverter base,
 * and writing passes the value through a JToken unchanged, or writes null.
 */
using EldaTia.App.Core.DataModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace EldaTia.App.Core.Helpers
{
    public class PullResponseConverter : JsonCreationConverter<IBaseSyncEntity>
    {
        Type syncEntityType;

        string tableName = "";
        /// <summary>
        /// Both arguments must be non-null, since ToLower and GetType are called on them.
        /// </summary>
        public PullResponseConverter(IBaseSyncEntity table, string syncTableName)
        {
            tableName = syncTableName.ToLower();
            syncEntityType = table.GetType();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            JToken.FromObject(value).WriteTo(writer);
        }

        /// <summary>
        /// objectType and the JSON content are not consulted; the type always comes from the
        /// constructor's sample.
        /// </summary>
        protected override IBaseSyncEntity Create(Type objectType, JObject jObject)
        {
            return getSyncEntityInstance();
        }


        IBaseSyncEntity getSyncEntityInstance()
        {
            try
            {
                return (IBaseSyncEntity)Activator.CreateInstance(syncEntityType);
            }
            catch
            {
                return new BaseSyncEntity();
            }
        }
    }
}
