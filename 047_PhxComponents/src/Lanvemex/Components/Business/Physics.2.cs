using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Gets or sets the property physics.
    /// <para>description: This property is used to store all phyiscal properties of the composite.</para>
    /// </summary>
    public class Physics
    {
        /// <summary>
        /// Gets or sets the property composition.
        /// <para>description: This property is used to store all compositon information of the composite.</para>
        /// </summary>
        [JsonProperty("composition")]
        public Composition Composition { get; set; }
        [JsonProperty("construction")]
        public Construction Construction { get; set; }
        [JsonProperty("devices")]
        public Devices Devices { get; set; }
        [JsonProperty("material_type")]
        public Material_type Material_type { get; set; }
        /// <summary>
        /// Gets or sets the property thickness.
        /// <para>description: Physical thickness of this material in [m].</para>
        /// </summary>
        [JsonProperty("thickness")]
        public double Thickness { get; set; }
        /// <summary>
        /// Gets or sets the property weight.
        /// <para>description: Physical weight of this material in [kg/m²].</para>
        /// </summary>
        [JsonProperty("weight")]
        public double Weight { get; set; }
        /// <summary>
        /// Writes every physics field under schema 1.1 only. Schema 1.0 or any unknown schema
        /// returns targetJObject unchanged.
        /// </summary>
        public JObject Save(string schema, JObject targetJObject)
        {
            switch (schema)
            {
                case "1.0":
                    break;
                case "1.1":
                    {
                        JObject subJobject = new JObject();
                        // When Composition is null, jSub is null and "composition" is written as
                        // JSON null rather than left out.
                        JObject jSub = this.Composition?.Save(schema, subJobject);
                        targetJObject.Add("composition", jSub);
                    }
                    {
                        // A null Construction serializes to "null", so the key is still written,
                        // with a null value.
                        string serializeConstruction = JsonConvert.SerializeObject(this.Construction, new Newtonsoft.Json.Converters.StringEnumConverter());
                        targetJObject.Add("construction", JToken.Parse(serializeConstruction));
                    }
                    {
                        // This goes through U3MExport.JObjectFromObject, unlike the sibling
                        // fields, so devices follow whatever rules that helper applies.
                        JObject subJobject = U3MExport.JObjectFromObject(this.Devices);
                        targetJObject.Add("devices", subJobject);
                    }
                    {
                        string serializeMsterialTypes = JsonConvert.SerializeObject(this.Material_type, new Newtonsoft.Json.Converters.StringEnumConverter());
                        targetJObject.Add("material_type", JToken.Parse(serializeMsterialTypes));
                    }
                    // Thickness is in metres and weight in kg/m². Both are always written, even
                    // when 0.
                    targetJObject.Add("thickness", this.Thickness);
                    targetJObject.Add("weight", this.Weight);
                    break;
            }
            return targetJObject;
        }
        /// <summary>
        /// Fields that are absent or of the wrong JSON type keep their current values. Only the
        /// composition result can turn the return value to false.
        /// </summary>
        public bool Load(string schema, JObject sourceJObject)
        {
            bool retValue = false;
            switch (schema)
            {
                case "1.0":
                    retValue = true;
                    break;
                case "1.1":
                    retValue = true;
                    if (sourceJObject.TryGetValue("composition", out var jComposition))
                    {
                        if (jComposition is JObject jCompObj)
                        {
                            this.Composition = new Composition();
                            if (!this.Composition.Load(schema, jCompObj))
                            {
                                retValue = false;
                            }
                        }
                    }
                    // Construction is read from an array or an object, as Save writes it.
                    if (sourceJObject.TryGetValue("construction", out var jConstruction) && (jConstruction.Type == JTokenType.Array || jConstruction.Type == JTokenType.Object))
                    {
                        var jPart = jConstruction.ToString();
                        this.Construction = JsonConvert.DeserializeObject<Construction>(jPart, new Newtonsoft.Json.Converters.StringEnumConverter());
                    }
                    // Devices is read from an array or an object. It uses no enum converter, unlike
                    // construction and material_type.
                    if (sourceJObject.TryGetValue("devices", out var jDevices) && (jDevices.Type == JTokenType.Array || jDevices.Type == JTokenType.Object))
                    {
                        var jPart = jDevices.ToString();
                        this.Devices = JsonConvert.DeserializeObject<Devices>(jPart);
                    }
                    if (sourceJObject.TryGetValue("material_type", out var jMaterial_types) && (jMaterial_types.Type == JTokenType.Array || jMaterial_types.Type == JTokenType.Object))
                    {
                        var jPart = jMaterial_types.ToString();
                        this.Material_type = JsonConvert.DeserializeObject<Material_type>(jPart, new Newtonsoft.Json.Converters.StringEnumConverter());
                    }
                    if (sourceJObject.TryGetValue("thickness", out var jthickness))
                    {
                        // The explicit cast throws if the token is not numeric or null, so such a
                        // file raises an exception instead of returning false.
                        this.Thickness = (double)jthickness;
                    }
                    if (sourceJObject.TryGetValue("weight", out var jweight))
                    {
                        this.Weight = (double)jweight;
                    }
                    break;
            }
            return retValue;
        }
    }
}
