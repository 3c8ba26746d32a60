/*
 * Json.NET converter for DateTime and DateTime? that writes the fixed pattern in Format with the
 * invariant culture and reads it back. On reading it tries the exact pattern first and then a
 * general invariant parse.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace EldaTia.App.Core.Json
{
    /// <summary>
    /// Writes DateTime and DateTime? as "yyyy-MM-dd HH:mm:ss" with no offset, the format the REST
    /// serializer uses, and reads them back; null stays null.
    /// </summary>
    public class DateTimeConvertor : JsonConverter
    {
        private const string Format = "yyyy-MM-dd HH:mm:ss";

        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime) || objectType == typeof(DateTime?);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null becomes null for DateTime?, but default(DateTime), that is
            // DateTime.MinValue, for a plain DateTime, because the value type cannot hold null.
            if (reader.TokenType == JsonToken.Null)
                return objectType == typeof(DateTime?) ? null : (object)default(DateTime);
            // When the reader has already parsed the token as a date, its value is returned as it
            // is, without going through Format.
            if (reader.TokenType == JsonToken.Date)
                return (DateTime)reader.Value;
            var text = reader.Value.ToString();
            DateTime value;
            // Text not in Format, for instance with a 'T' between date and time, falls through to
            // DateTime.Parse, which throws if it cannot read the text either.
            if (!DateTime.TryParseExact(text, Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out value))
                value = DateTime.Parse(text, CultureInfo.InvariantCulture);
            return value;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }
            writer.WriteValue(((DateTime)value).ToString(Format, CultureInfo.InvariantCulture));
        }
    }
}
