/*
 * Root is the top level of the exported document. Save writes the schema string, then the material
 * and custom blocks built by their own Save methods, and Load reads the same three keys back. Load
 * checks that all three keys exist, and that schema is a string, before assigning anything, so a
 * document missing any of them leaves Schema, Material and Custom unchanged.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

namespace Phx.Components.Business;

public class Root
{
    [JsonProperty("custom")]
    public Custom Custom { get; set; }

    [JsonProperty("material")]
    public Material Material { get; set; }

    [JsonProperty("schema")]
    public String Schema { get; set; }

    /// <summary>
    /// Schreibt die Eigenschaften des Patterns in ein übergebenes JObject.
    /// </summary>
    /// <param name="targetJObject">Ziel, in das die Daten geschrieben werden.</param>
    /// <returns>Die übergebene Datenstruktur mit den Pattern-Daten gefüllt.</returns>
    public JObject Save(JObject targetJObject)
    {
        // An empty or null Schema falls back to "1.1", and this local value, not the property, is
        // passed down, so with no Schema set Material also writes its side, metadata and physics
        // blocks.
        String schema = string.IsNullOrEmpty(Schema) ? "1.1" : Schema;
        targetJObject.Add("schema", schema);

        JObject? jsonMaterial = new JObject();
        JObject? material = this.Material.Save(schema, jsonMaterial);
        targetJObject.Add("material", material);

        JObject? jsonCustom = new JObject();
        JObject? custom = this.Custom.Save(schema, jsonCustom);
        targetJObject.Add("custom", custom);

        return targetJObject;
    }

    public bool Load(JObject sourceJObject)
    {
        if (!sourceJObject.TryGetValue("schema", out var schema) || schema.Type != JTokenType.String)
        {
            return false;
        }

        if (!sourceJObject.TryGetValue("material", out var material))
        {
            return false;
        }
        if (!sourceJObject.TryGetValue("custom", out var custom))
        {
            return false;
        }

        // Schema is stored before the sub-loads because it decides which version-dependent fields
        // they read.
        Schema = (string)schema;
        if (material is JObject jsonMaterial)
        {
            this.Material = new global::Phx.Components.Business.Material();
            if (!this.Material.Load(Schema, jsonMaterial))
            {
                return false;
            }
        }
        if (custom is JObject jsonCustom)
        {
            this.Custom = new Phx.Components.Business.Custom();
            if (!this.Custom.Load(Schema, jsonCustom))
            {
                return false;
            }
        }

        return true;
    }
}
