/*
 * RestSharp serializer adapter that sends both serialization and deserialization through one
 * QuavoNorSerializer instance, created with each adapter.
 */
using RestSharp;
using RestSharp.Serializers;
using System;

namespace EldaTia.App.Core.Helpers;

public class QuavoNorRestSerializer : IRestSerializer
{
    private QuavoNorSerializer _serializer = new QuavoNorSerializer();

    /// <summary>
    /// Explicitly implemented, so visible only through IRestSerializer, and it lists more media
    /// types than SupportsContentType accepts.
    /// </summary>
    string[] IRestSerializer.AcceptedContentTypes => new[]
    {
        "application/json",
        "text/json",
        "text/x-json",
        "text/javascript",
        "*+json"
    };

    /// <summary>
    /// Lowercases and compares the whole value, so only exactly application/json in any case
    /// matches.
    /// </summary>
    public SupportsContentType SupportsContentType { get; set; } = contentType => contentType.Value.ToLower() == "application/json";

    public DataFormat DataFormat => DataFormat.Json;

    public ContentType ContentType => ContentType.Json;

    public ISerializer Serializer => _serializer;

    public IDeserializer Deserializer => _serializer;

    public string Serialize(Parameter parameter) => Serializer.Serialize(parameter.Value);
}
