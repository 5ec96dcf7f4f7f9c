/*
 * Plain data shapes for material, device, construction and parts records, which Newtonsoft.Json
 * reads and writes by matching each lowercase JSON key to a property through its JsonProperty
 * attribute.
 */
using Newtonsoft.Json;

namespace Phx.Components.Business;

public class Material_type
{
    [JsonProperty("type")]
    public MaterialType Type { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
}

public class Devices
{
    [JsonProperty("fab")]
    public string Fab { get; set; }
}

public class Construction
{
    [JsonProperty("type")]
    public ConstructionType Type { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
}

public class Parts
{
    /// <summary>
    /// Ratio is held as a whole number, taken from the "ratio" key.
    /// </summary>
    [JsonProperty("ratio")]
    public int Ratio { get; set; }
    [JsonProperty("type")]
    public PartsType Type { get; set; }
    [JsonProperty("name")]
    public string Name { get; set; }
}
