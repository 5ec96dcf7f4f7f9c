using System;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Export of a pattern as a U3M material. This part holds the JSON conversions that the
    /// material's parts use when they write and read themselves.
    /// </summary>
    public partial class U3MExport
    {
        /// <summary>
        /// The JSON text of a time stamp (an ISO 8601 string in quotes), to be parsed into a token.
        /// </summary>
        public static string ConvertTimeToJson(DateTime time) => JsonConvert.SerializeObject(time);

        /// <summary>
        /// The time stamp of a date token's text, as the JSON reader gives it (invariant culture)
        /// or in ISO 8601.
        /// </summary>
        public static DateTime ConvertJsonToTime(string timeText) =>
            DateTime.Parse(timeText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);

        /// <summary>
        /// The JSON object of one part of the material, its enums written by name like the part's
        /// other fields. A part that is not there gives an empty object, so its key is still
        /// written with empty fields.
        /// </summary>
        public static JObject JObjectFromObject(object value)
        {
            if (value is null)
            {
                return new JObject();
            }

            var serializer = JsonSerializer.Create(new JsonSerializerSettings { Converters = { new StringEnumConverter() } });
            return JObject.FromObject(value, serializer);
        }
    }
}
