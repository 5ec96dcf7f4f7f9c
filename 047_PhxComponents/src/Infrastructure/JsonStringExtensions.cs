using Newtonsoft.Json;

namespace Phx.Components.Infrastructure
{
    /// <summary>
    /// Reading JSON that the application stored itself (settings kept as text).
    /// </summary>
    public static class JsonStringExtensions
    {
        /// <summary>
        /// The object the JSON text describes, or the default of <typeparamref name="T"/> (null for a
        /// list) when the text is empty or cannot be read as a <typeparamref name="T"/>.
        /// </summary>
        public static T TryDeserializeObject<T>(this string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return default;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (JsonException)
            {
                return default;
            }
        }
    }
}
