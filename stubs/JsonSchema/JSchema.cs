// Replaces Newtonsoft.Json.Schema (JSchema): a type's schema – its id and one entry per JSON property – kept as JSON.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
    [JsonConverter(typeof(JSchemaConverter))]
    public class JSchema
    {
        /// <summary>Set by the generator (e.g. the assembly-qualified type name); null when none.</summary>
        public string Id { get; set; }

        /// <summary>JSON type names, e.g. "object", "string", "integer"; "null" is added when the value may be null.</summary>
        public List<string> Type { get; } = new List<string>();

        public IDictionary<string, JSchema> Properties { get; } = new Dictionary<string, JSchema>();

        public static JSchema Parse(string json) => FromJObject(JObject.Parse(json));

        public override string ToString() => ToJObject().ToString(Formatting.None);

        internal JObject ToJObject()
        {
            var o = new JObject();
            if (Id != null)
                o["id"] = Id;
            if (Type.Count == 1)
                o["type"] = Type[0];
            else if (Type.Count > 1)
                o["type"] = new JArray(Type);
            if (Properties.Count > 0)
            {
                var properties = new JObject();
                foreach (var p in Properties)
                    properties[p.Key] = p.Value.ToJObject();
                o["properties"] = properties;
            }
            return o;
        }

        internal static JSchema FromJObject(JObject o)
        {
            var schema = new JSchema { Id = (string)o["id"] };
            var type = o["type"];
            if (type is JArray types)
                schema.Type.AddRange(types.Select(t => (string)t));
            else if (type != null)
                schema.Type.Add((string)type);
            if (o["properties"] is JObject properties)
            {
                foreach (var p in properties.Properties())
                    schema.Properties[p.Name] = FromJObject((JObject)p.Value);
            }
            return schema;
        }
    }

    /// <summary>Writes a JSchema as its schema JSON (not as a plain object) and reads it back.</summary>
    public class JSchemaConverter : JsonConverter<JSchema>
    {
        public override void WriteJson(JsonWriter writer, JSchema value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                value.ToJObject().WriteTo(writer);
        }

        public override JSchema ReadJson(JsonReader reader, Type objectType, JSchema existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            return JSchema.FromJObject(JObject.Load(reader));
        }
    }
}
