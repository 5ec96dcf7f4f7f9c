namespace Phx.Components.Data.PatternData;

using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// JSON Converter for UnionKeyOrId
/// </summary>
public sealed class UnionKeyOrIdJsonConverter : JsonConverter<UnionKeyOrId>
{
    /// <summary>
    /// Deserializes a given string to a UnionKeyOrId.
    /// </summary>
    /// <param name="reader">The reader.</param>
    /// <param name="objectType">Type of the object.</param>
    /// <param name="existingValue">The existing value of object being read. If there is no existing value then <c>null</c> will be used.</param>
    /// <param name="hasExistingValue">The existing value has a value.</param>
    /// <param name="serializer">The calling serializer.</param>
    /// <returns>The object value.</returns>
    public override UnionKeyOrId ReadJson(JsonReader reader, Type objectType, UnionKeyOrId existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        try
        {
            // Expects an object with a "value" property; any other shape throws and is wrapped as
            // a serialization error.
            var v = (string)JObject.Load(reader)["value"]!;
            return !string.IsNullOrEmpty(v) && UnionKeyOrId.TryParse(v, out UnionKeyOrId result) ? result : default;
        }
        catch (Exception ex)
        {
            throw new JsonSerializationException("Deserialize of UnionKeyOrId failed", ex);
        }
    }

    /// <summary>
    /// Serializes a given value into a string.
    /// </summary>
    /// <param name="writer">The writer.</param>
    /// <param name="value">The value.</param>
    /// <param name="serializer">The calling serializer.</param>
    public override void WriteJson(JsonWriter writer, UnionKeyOrId value, JsonSerializer serializer)
    {
        try
        {
            // The name "value" must match the one ReadJson reads.
            JObject obj = new() { ["value"] = value.ToString()! };
            obj.WriteTo(writer);
        }
        catch (Exception ex)
        {
            throw new JsonSerializationException("Serialize of UnionKeyOrId failed", ex);
        }
    }
}
