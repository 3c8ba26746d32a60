/*
 * Json.NET-based RestSharp serializer and deserializer sharing one configured JsonSerializer.
 * Unknown JSON members are ignored on reading, null and default values are always written out, and
 * dates are formatted as yyyy-MM-dd HH:mm:ss, so fractional seconds and any time-zone offset are
 * not written. Serialized output is indented with double quotes.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;
using RestSharp.Serializers;
using System.IO;

namespace EldaTia.App.Core.Helpers;

public class QuavoNorSerializer : RestSharp.Serializers.ISerializer, RestSharp.Serializers.IDeserializer
{
    private readonly JsonSerializer _serializer;

    public ContentType ContentType { get; set; } = ContentType.Json;

    public QuavoNorSerializer() {

        _serializer = new JsonSerializer()
        {
            MissingMemberHandling = MissingMemberHandling.Ignore,
            NullValueHandling = NullValueHandling.Include,
            DefaultValueHandling = DefaultValueHandling.Include,
            DateFormatString = "yyyy-MM-dd HH:mm:ss"
        };
    }
    public string Serialize(object obj)
    {
        // StringWriter collects the JSON text; the result is read from it after Serialize returns
        // and before the writers are disposed.
        using var stringWriter = new StringWriter();
        using (var jsonTextWriter = new JsonTextWriter(stringWriter))
        {
           

            jsonTextWriter.Formatting = Formatting.Indented;
            jsonTextWriter.QuoteChar = '"';

            _serializer.Serialize(jsonTextWriter, obj);

            var result = stringWriter.ToString();
            return result;
        }
    }

    /// <summary>
    /// response.Content must not be null, because StringReader throws ArgumentNullException for a
    /// null string.
    /// </summary>
    public T Deserialize<T>(RestResponse response)
    {
        using (var stringReader = new StringReader(response.Content))
        {
            using (var jsonTextReader = new JsonTextReader(stringReader))
            {
               
                return _serializer.Deserialize<T>(jsonTextReader);
            }
        }

    }
}
