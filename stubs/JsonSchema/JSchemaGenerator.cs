// Replaces Newtonsoft.Json.Schema (JSchemaGenerator): builds a JSchema from a type's JSON contract.
using System.Collections;
using Newtonsoft.Json.Serialization;

namespace Newtonsoft.Json.Schema.Generation
{
    public enum SchemaIdGenerationHandling
    {
        None,
        AssemblyQualifiedName
    }

    public class JSchemaGenerator
    {
        private readonly DefaultContractResolver contractResolver = new DefaultContractResolver();

        public SchemaIdGenerationHandling SchemaIdGenerationHandling { get; set; }

        /// <summary>
        /// The schema of an object type lists every property Json.NET would write (the public
        /// properties not marked JsonIgnore), each with its JSON type; property types are not
        /// described further.
        /// </summary>
        public JSchema Generate(Type type)
        {
            var schema = new JSchema();
            if (SchemaIdGenerationHandling == SchemaIdGenerationHandling.AssemblyQualifiedName)
                schema.Id = type.AssemblyQualifiedName;
            schema.Type.AddRange(TypeNames(type, false));
            if (contractResolver.ResolveContract(type) is JsonObjectContract contract)
            {
                // Json.NET Schema's generator also writes a required list naming these properties,
                // because by default it treats each one as required even though it may be null.
                // This stub writes no required list.
                foreach (var property in contract.Properties.Where(p => !p.Ignored))
                {
                    var propertySchema = new JSchema();
                    propertySchema.Type.AddRange(TypeNames(property.PropertyType, true));
                    schema.Properties[property.PropertyName] = propertySchema;
                }
            }
            return schema;
        }

        private static List<string> TypeNames(Type type, bool isProperty)
        {
            var underlying = Nullable.GetUnderlyingType(type);
            var names = new List<string> { JsonTypeName(underlying ?? type) };
            if (isProperty && (underlying != null || !type.IsValueType))
                names.Add("null");
            return names;
        }

        private static string JsonTypeName(Type type)
        {
            if (type == typeof(bool))
                return "boolean";
            // Enums give only "integer" here, while Json.NET Schema's generator also lists their
            // values under enum.
            if (type.IsEnum || type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort)
                || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong))
                return "integer";
            if (type == typeof(float) || type == typeof(double) || type == typeof(decimal))
                return "number";
            if (type == typeof(string) || type == typeof(char) || type == typeof(Guid) || type == typeof(DateTime)
                || type == typeof(DateTimeOffset) || type == typeof(TimeSpan) || type == typeof(Uri) || type == typeof(byte[]))
                return "string";
            if (typeof(IEnumerable).IsAssignableFrom(type) && !typeof(IDictionary).IsAssignableFrom(type))
                return "array";
            return "object";
        }
    }
}
