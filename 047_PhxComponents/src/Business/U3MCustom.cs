/*
 * Carries shape-creation parameters inside the custom block of the exported document. Custom holds
 * at most one BRIRIRADalranix under the key "BRIRIRA/DALRANIX CREATE" and hands Save and Load on
 * to it, passing the schema string through. BRIRIRADalranix.Save writes every field
 * unconditionally, while Load reads each one only if its key is present, so missing keys keep the
 * current values.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using JSchemaVersion = System.String;

namespace Phx.Components.Business;

public class BRIRIRADalranix
{
    /// <summary>Wenn eine parametrisierbare Grundform angelegt wurde, wird "bririra_created_version" eingefügt.</summary>
    [JsonProperty("bririra_created_version")]
    public string BririRaCreatedVersion { get; set; } = "1.2";

    [JsonProperty("modified")]
    public DateTime Modified { get; set; }

    [JsonProperty("create_shape_name")]
    public string CreateShapeName { get; set; }

    [JsonProperty("create_shape_single_kind")]
    public int CreateShapeSingleKind { get; set; }

    [JsonProperty("create_shape_position_body")]
    public int CreateShapePositionAtBody { get; set; }

    [JsonProperty("create_shape_height")]
    public double CreateShapeHeight { get; set; }

    [JsonProperty("create_shape_width")]
    public double CreateShapeWidth { get; set; }

    /// <summary>
    /// Stores the enum's underlying numeric value, so the JSON number depends on how
    /// SingleShapeKind numbers its members; ToShapePositionAtBody does the same for
    /// SingleShapePositionAtBody.
    /// </summary>
    public static int ToShapeSingleKind(Phx.Components.Data.PatternData.Tables.SingleShapeKind shapeKind)
        => (int)shapeKind;

    public static int ToShapePositionAtBody(Phx.Components.Data.PatternData.Tables.SingleShapePositionAtBody positionAtBody)
        => (int)positionAtBody;

    public JObject Save(JSchemaVersion schema, JObject targetJObject)
    {
        targetJObject.Add("bririra_created_version", BririRaCreatedVersion);

        // The converter returns JSON text rather than a plain value, so it is parsed into a token
        // before being added, as for Material's timestamps.
        String timeJson = U3MExport.ConvertTimeToJson(Modified);
        targetJObject.Add("modified", JToken.Parse(timeJson));


        targetJObject.Add("create_shape_name", CreateShapeName);
        targetJObject.Add("create_shape_single_kind", CreateShapeSingleKind);
        targetJObject.Add("create_shape_position_body", CreateShapePositionAtBody);
        targetJObject.Add("create_shape_height", CreateShapeHeight);
        targetJObject.Add("create_shape_width", CreateShapeWidth);

        return targetJObject;
    }

    public bool Load(JSchemaVersion schema, JObject sourceJObject)
    {
        if (sourceJObject.TryGetValue("bririra_created_version", out var version) && version.Type == JTokenType.String)
        {
            BririRaCreatedVersion = (string)version;
        }

        // Only a token the reader recognised as a date is accepted; a plain string in another
        // format leaves Modified unchanged.
        if (sourceJObject.TryGetValue("modified", out var modified) && modified.Type == JTokenType.Date)
        {
            string timeString = (string)modified;
            Modified = U3MExport.ConvertJsonToTime(timeString);
        }

        if (sourceJObject.TryGetValue("create_shape_name", out var name) && name.Type == JTokenType.String)
        {
            CreateShapeName = (string)name;
        }

        // The numeric fields have no type check: the explicit JToken cast converts a string such
        // as "3" but throws on a value it cannot convert, instead of skipping it.
        if (sourceJObject.TryGetValue("create_shape_single_kind", out var singleKind))
        {
            CreateShapeSingleKind = (int)singleKind;
        }

        if (sourceJObject.TryGetValue("create_shape_position_body", out var posAtbody))
        {
            CreateShapePositionAtBody = (int)posAtbody;
        }

        if (sourceJObject.TryGetValue("create_shape_height", out var height))
        {
            CreateShapeHeight = (double)height;
        }

        if (sourceJObject.TryGetValue("create_shape_width", out var width))
        {
            CreateShapeWidth = (double)width;
        }

        // Always reports success; problems surface only as exceptions from the casts above.
        return true;
    }
}

/// <summary>
/// Wrapper for the custom block, whose only entry is keyed by "BRIRIRA/DALRANIX CREATE".
/// </summary>
public class Custom
{
    /// <summary> Es wurde eine nicht bekannte Eigenschaft verwendet, um die Info an andere Programme zu übergeben.</summary>
    [JsonProperty("BRIRIRA/DALRANIX CREATE")]
    public BRIRIRADalranix BririRaDalranix { get; set; } = null;

    public JObject Save(JSchemaVersion schema, JObject targetJObject)
    {

        // When BririRaDalranix is null the conditional call yields null, so the key is still
        // added, with null as its value, instead of being left out.
        JObject? bririRa = new JObject();
        bririRa = BririRaDalranix?.Save(schema, bririRa);
        targetJObject.Add("BRIRIRA/DALRANIX CREATE", bririRa);

        return targetJObject;
    }

    public bool Load(JSchemaVersion schema, JObject sourceJObject)
    {
        bool ok = true;

        // An absent or non-object entry leaves BririRaDalranix as it was, null by default.
        if (sourceJObject.TryGetValue("BRIRIRA/DALRANIX CREATE", out var bririRa))
        {
            if (bririRa is JObject jsonBririRa)
            {
                // A fresh instance is created on each load, so fields absent from the JSON take
                // their defaults, for example BririRaCreatedVersion becomes "1.2", rather than
                // values from an earlier object.
                BririRaDalranix = new BRIRIRADalranix();
                if (!BririRaDalranix.Load(schema, jsonBririRa))
                {
                    ok = false;
                }
            }
        }

        return ok;
    }
}
