using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace EldaTia.App.Core.Helpers
{
    /// <summary>
    /// Reads a JSON object into the instance that Create gives for it, so an interface or base
    /// type can be deserialised into a concrete type.
    /// </summary>
    public abstract class JsonCreationConverter<T> : JsonConverter
    {
        protected abstract T Create(Type objectType, JObject jObject);

        public override bool CanConvert(Type objectType)
        {
            return typeof(T).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;

            JObject jObject = JObject.Load(reader);
            T target = Create(objectType, jObject);
            serializer.Populate(jObject.CreateReader(), target);
            return target;
        }
    }
}
