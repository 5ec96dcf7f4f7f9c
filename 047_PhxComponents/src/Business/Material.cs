using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using JSchemaVersion = System.String;

namespace Phx.Components.Business;

public class Material
{

    [JsonProperty("name")]
    public string Name { get; set; }

    [JsonProperty("id")]
    public string Id { get; set; }

    [JsonProperty("created")]
    public DateTime Created { get; set; }

    [JsonProperty("modified")]
    public DateTime Modified { get; set; }

    [JsonProperty("front")]
    public Visualisation Front { get; set; }

    [JsonProperty("back")]
    public Visualisation Back { get; set; }

    [JsonProperty("description")]
    public string Description { get; set; }

    [JsonProperty("side")]
    public Visualisation Side { get; set; }

    [JsonProperty("metadata")]
    public Metadata Metadata { get; set; }

    [JsonProperty("physics")]
    public Physics Physics { get; set; }

    /// <summary>
    /// Schreibt die Eigenschaften des Patterns in ein übergebenes JObject.
    /// </summary>
    /// <param name="schema">Die Versionsnummer des zu erzeugenden Schemas. Es wird das angegebene Schema versucht zu erzeugen. Werden nicht genügende Informationen übergeben, dann wird je nach Spezifikation eine Teilmenge erzeugt oder das geforderte Schema nach besten Wissen erstellt.</param>
    /// <param name="targetJObject">Ziel, in das die Daten geschrieben werden.</param>
    /// <returns>Die übergebene Datenstruktur mit den Pattern-Daten gefüllt.</returns>
    public JObject Save(JSchemaVersion schema, JObject targetJObject)
    {
        // An empty or missing name is written as "NN", so the "name" key always holds a string.
        String name = string.IsNullOrEmpty(Name) ? "NN" : Name;
        targetJObject.Add("name", name);

        // Without an id a fresh GUID is generated on each save, so two saves of the same unnamed
        // material get different ids; the property itself is not updated.
        String id = string.IsNullOrEmpty(Id) ? Guid.NewGuid().ToString() : Id;
        targetJObject.Add("id", id);

        // The time text is parsed back into a token so the value lands as a JSON value rather than
        // as a quoted string of JSON.
        String timeJson = U3MExport.ConvertTimeToJson(Created);
        targetJObject.Add("created", JToken.Parse(timeJson));

        timeJson = U3MExport.ConvertTimeToJson(Modified);
        targetJObject.Add("modified", JToken.Parse(timeJson));

        JObject? jsonFront = new JObject();
        // When Front is null the conditional call yields null, and the key is still added with a
        // JSON null value.
        jsonFront = Front?.Save(schema, jsonFront);
        targetJObject.Add("front", jsonFront);

        JObject? jsonBack = new JObject();
        jsonBack = Back?.Save(schema, jsonBack);
        targetJObject.Add("back", jsonBack);

        targetJObject.Add("description", Description);

        // Schema 1.1
        if (schema.Equals("1.1"))
        {
            JObject? jsonSide = new JObject();
            jsonSide = Side?.Save(schema, jsonSide);
            targetJObject.Add("side", jsonSide);

            // Es wird ein Dummy Objekt erzeugt, wenn es noch nicht vorhanden ist. Damit schreiben wir auch bei einem Reimport leere Felder.
            JObject? metadata = U3MExport.JObjectFromObject(this.Metadata);
            targetJObject.Add("metadata", metadata);

            // Es wird ein Dummy Objekt erzeugt, wenn es noch nicht vorhanden ist. Damit schreiben wir auch bei einem Reimport leere Felder.
            JObject? jsonPhysics = new JObject();
            // A null Physics leaves "physics" present with a null value, the same way as front and
            // back.
            JObject? phy = this.Physics?.Save(schema, jsonPhysics);
            targetJObject.Add("physics", phy);
        }

        return targetJObject;
    }

    /// <summary>
    /// Returns false only when a nested visualisation or physics load fails; missing or wrongly
    /// typed fields are skipped and leave the current property values untouched.
    /// </summary>
    public bool Load(JSchemaVersion schema, JObject sourceJObject)
    {
        bool ok = true;

        if (sourceJObject.TryGetValue("name", out var name) && name.Type == JTokenType.String)
        {
            Name = (string)name;
        }
        if (sourceJObject.TryGetValue("id", out var id) && id.Type == JTokenType.String)
        {
            Id = (string)id;
        }
        // Only tokens the reader already recognised as dates are taken; a plain string timestamp
        // is ignored and Created keeps its value.
        if (sourceJObject.TryGetValue("created", out var founded) && founded.Type == JTokenType.Date)
        {
            string timeString = (string)founded;
            Created = U3MExport.ConvertJsonToTime(timeString);
        }
        if (sourceJObject.TryGetValue("modified", out var simulated) && simulated.Type == JTokenType.Date)
        {
            string timeString = (string)simulated;
            Modified = U3MExport.ConvertJsonToTime(timeString);
        }

        if (sourceJObject.TryGetValue("front", out var front))
        {
            // A non-object token such as null leaves Front unchanged rather than clearing it.
            if (front is JObject jsonFront)
            {
                Front = new Visualisation();
                // Mit jedem Subobject steigen wir um 1 Ebene herab.
                if (!Front.Load(schema, jsonFront))
                {
                    ok = false;
                }

            }
        }
        if (sourceJObject.TryGetValue("back", out var back))
        {
            if (back is JObject jsonBack)
            {
                Back = new Visualisation();
                // Mit jedem Subobject steigen wir um 1 Ebene herab.
                if (!Back.Load(schema, jsonBack))
                {
                    ok = false;
                }
            }
        }


        if (sourceJObject.TryGetValue("description", out var description) && description.Type == JTokenType.String)
        {
            Description = (string)description;
        }

        // 1.1
        if (schema.Equals("1.1"))
        {
            if (sourceJObject.TryGetValue("side", out var side))
            {
                if (side is JObject jsonSide)
                {
                    Side = new Visualisation();
                    if (!Side.Load(schema, jsonSide))
                    {
                        ok = false;
                    }
                }
            }
            // Metadata is bound straight from its JSON text instead of through a Load method, so
            // its property mapping follows its attributes.
            if (sourceJObject.TryGetValue("metadata", out var metadata) && metadata.Type == JTokenType.Object)
            {
                string metadataString = metadata.ToString();

                this.Metadata = JsonConvert.DeserializeObject<Metadata>(metadataString);
            }
            if (sourceJObject.TryGetValue("physics", out var physics))
            {
                if (physics is JObject jsonPhysics)
                {
                    this.Physics = new Physics();
                    if (!this.Physics.Load(schema, jsonPhysics))
                    {
                        ok = false;
                    }
                }
            }
        }

        return ok;
    }
}
