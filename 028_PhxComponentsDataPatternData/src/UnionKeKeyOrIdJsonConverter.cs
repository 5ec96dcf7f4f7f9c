namespace Phx.Components.Data.PatternData;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// JSON Converter for UnionKeKeyOrId
/// </summary>
public sealed class UnionKeKeyOrIdJsonConverter : JsonConverter<UnionKeKeyOrId>
{
    /// <summary>
    /// Deserializes a given string to a UnionKeKeyOrId.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="objectType">Type of the object.</param>
    /// <param name="existingValue">The existing value of object being read. If there is no existing value then <c>null</c> will be used.</param>
    /// <param name="hasExistingValue">The existing value has a value.</param>
    /// <param name="serializer">The calling serializer.</param>
    /// <returns>
    /// The object value.
    /// </returns>
    public override UnionKeKeyOrId ReadJson(JsonReader reader, Type objectType, UnionKeKeyOrId existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        try
        {
            // Expects an object with a "value" string property; a missing property or a bare
            // string throws and is wrapped below.
            var load = (string)JObject.Load(reader)["value"]!;
            if (!string.IsNullOrEmpty(load) && UnionKeKeyOrId.TryParse(load, out UnionKeKeyOrId result))
            {
                return result;
            }

            // An empty or unparsable string gives the default empty value instead of an error.
            return default;
        }
        catch (Exception ex)
        {
            throw new JsonSerializationException("Deserialize of UnionKeKeyOrId failed", ex);
        }
    }

    /// <summary>
    /// Serializes a given value into a string.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="value">The value.</param>
    /// <param name="serializer">The calling serializer.</param>
    public override void WriteJson(JsonWriter writer, UnionKeKeyOrId value, JsonSerializer serializer)
    {
        try
        {
            JObject obj = new JObject
            {
                [nameof(value)] = value.ToString()!,
            };
            obj.WriteTo(writer);
        }
        catch (Exception ex)
        {
            throw new JsonSerializationException("Serialize of UnionKeKeyOrId failed", ex);
        }
    }
}
