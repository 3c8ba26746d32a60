/*
 * Json.NET adapter implementing RestSharp's ISerializer and IDeserializer and exposing itself as
 * both through its Serializer and Deserializer properties. The parameterless constructor builds a
 * JsonSerializer with the same settings as QuavoNorSerializer: unknown members ignored, nulls and
 * defaults written, dates as yyyy-MM-dd HH:mm:ss. A plain string ContentType, starting as
 * application/json, backs the RestSharp content type and decides both the accepted content types
 * and the content-type check.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using RestSharp;
using RestSharp.Serializers;

namespace EldaTia.App.Core.Json
{
    public class RestSharpJsonNetSerializer : ISerializer, IDeserializer
    {
        private readonly JsonSerializer _serializer;
        public RestSharpJsonNetSerializer()
        {
            ContentType = "application/json";
            _serializer = new JsonSerializer()
            {
                MissingMemberHandling = MissingMemberHandling.Ignore,
                NullValueHandling = NullValueHandling.Include,
                DefaultValueHandling = DefaultValueHandling.Include,
                DateFormatString = "yyyy-MM-dd HH:mm:ss"
            };
        }
        /// <summary>
        /// The given serializer is used as it is; no settings are applied to it, and a null one
        /// fails only on first use.
        /// </summary>
        public RestSharpJsonNetSerializer(JsonSerializer serializer)
        {
            ContentType = "application/json";
            _serializer = serializer;
        }
        /// <summary>
        /// Output is indented with double quotes and read from the StringWriter after Serialize
        /// returns.
        /// </summary>
        public string Serialize(object obj)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var jsonTextWriter = new JsonTextWriter(stringWriter))
                {
                    jsonTextWriter.Formatting = Formatting.Indented;
                    jsonTextWriter.QuoteChar = '"';

                    _serializer.Serialize(jsonTextWriter, obj);

                    var result = stringWriter.ToString();
                    return result;
                }
            }
        }
        /// <summary>
        /// response.Content must not be null, because StringReader throws ArgumentNullException for
        /// a null string.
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
        /// <summary>
        /// Changing this string also changes AcceptedContentTypes and what SupportsContentType
        /// accepts.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Bridges RestSharp.ContentType and the string property through implicit conversions in
        /// both directions.
        /// </summary>
        RestSharp.ContentType ISerializer.ContentType
        {
            get => ContentType;
            set => ContentType = value;
        }
        public RestSharp.Serializers.ISerializer Serializer => this;

        public IDeserializer Deserializer => this;

        /// <summary>
        /// A new one-element array is built on every read.
        /// </summary>
        public string[] AcceptedContentTypes => new[] { ContentType };

        /// <summary>
        /// Case-insensitive whole-value comparison, so Application/JSON matches but any extra text
        /// after the media type does not.
        /// </summary>
        public SupportsContentType SupportsContentType => contentType => string.Equals(contentType.Value, ContentType, StringComparison.OrdinalIgnoreCase);

        public DataFormat DataFormat => DataFormat.Json;
    }
}
