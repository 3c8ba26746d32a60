/*
 * Json.NET converter for byte[] values that carries them as base64 text. WriteJson encodes and
 * ReadJson decodes, and a JSON null maps to a null array in both directions.
 */
using System;
using Newtonsoft.Json;

namespace EldaTia.App.Core.Json
{
    /// <summary>
    /// Writes a byte[] as a base64 string and reads it back; null stays null.
    /// </summary>
    public class ByteArrayConvertor : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(byte[]);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            // Any non-null token is read as text, so a string that is not valid base64 makes
            // Convert.FromBase64String throw a FormatException out of deserialisation.
            return Convert.FromBase64String(reader.Value.ToString());
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(Convert.ToBase64String((byte[])value));
        }
    }
}
