/*
 * Reads and writes a component's list of material parts to and from a JObject, depending on a
 * schema string. Schema "1.0" carries no parts. Schema "1.1" stores them under "parts" as an
 * array, with enums written as their names. Save ignores any other schema, and Load reports it as
 * a failure.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{

    /// <summary>
    /// Abstraction of a composition interface specialized to the needs of
    /// JSON persistence.
    /// </summary>
    public class Composition
    {
        /// <summary>
        /// Gets or sets the property parts.
        /// <para>description: Material making up the component. All parts together make up the component.</para>
        /// </summary>
        [JsonProperty("parts")]
        public List<Parts> Parts { get; set; }
        public JObject Save(string schema, JObject targetJObject)
        {
            switch (schema)
            {
                case "1.0":
                    break;
                case "1.1":
                    // An empty list is skipped just like a null one. So saving an empty list and
                    // loading it back leaves Parts as it was before the load, which is null on a
                    // fresh instance.
                    if (this.Parts != null && this.Parts.Any())
                    {
                        string serializeParts = JsonConvert.SerializeObject(this.Parts, new Newtonsoft.Json.Converters.StringEnumConverter());
                        targetJObject.Add("parts", JToken.Parse(serializeParts));
                    }
                    break;
            }

            return targetJObject;
        }
        public bool Load(string schema, JObject sourceJObject)
        {
            // Only "1.0" and "1.1" make this true; any other schema string returns false and
            // changes nothing.
            bool retValue = false;
            switch (schema)
            {
                case "1.0":
                    retValue = true;
                    break;
                case "1.1":
                    retValue = true;
                    {
                        // A missing or non-array "parts" value keeps the current Parts and still
                        // returns true.
                        if (sourceJObject.TryGetValue("parts", out var jtoken) && jtoken.Type == JTokenType.Array)
                        {
                            var jArray = jtoken.ToString();
                            this.Parts = JsonConvert.DeserializeObject<List<Parts>>(jArray, new Newtonsoft.Json.Converters.StringEnumConverter());
                        }
                    }
                    break;
            }
            return retValue;
        }
    }
}
