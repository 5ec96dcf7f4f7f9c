/*
 * Reads a gauge array in three nested levels. JsonGauges walks the outer array and hands each
 * depth-2 object to a new JsonGauge; each JsonGauge in turn hands every object in its "HookGauges"
 * array to a new JsonNeedleHookGauge. Each nested Read consumes tokens up to its own closing brace
 * (depth 4 for hook gauges, depth 2 for gauges), so the caller resumes right after the child
 * object. Values are dispatched by JSON token kind and then by name, and an unlisted name for a
 * handled kind throws ArgumentException with the line number.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;
using System.Collections.Generic;

/// <summary>
/// One hook-gauge entry. Its Read starts just after the object's opening brace, reads depth-5
/// values, and stops at the depth-4 closing brace.
/// </summary>
internal class JsonNeedleHookGauge
{
    public string Gauge { get; protected set; }
    public double Density { get; protected set; }
    public string NP { get; protected set; }

    public bool Read(YElementJsonTextReader reader)
    {
        string tag = null;

        while (reader.Read()) {
            if (reader.TokenType == JsonToken.PropertyName) {
                tag = Convert.ToString(reader.Value);
                continue;
            }

            // Stopping at its own closing brace leaves the reader where JsonGauge.Read expects to
            // continue.
            if (reader.Depth == 4 && reader.TokenType == JsonToken.EndObject)
                break;

            if (reader.Depth != 5)
                continue;

            switch (reader.TokenType) {
                case JsonToken.String:
                    switch (tag) {
                        case "Gauge":
                            Gauge = Convert.ToString(reader.Value);
                            break;

                        case "NP":
                            NP = Convert.ToString(reader.Value);
                            break;

                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                    }
                    break;

                // Density must be written with a decimal point; an integer token such as 12
                // matches no case here and is silently ignored.
                case JsonToken.Float:
                    if (tag == "Density")
                        Density = Convert.ToDouble(reader.Value);
                    else
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                    break;
            }

            continue;
        }

        return true;
    }
}

/// <summary>
/// One gauge object. Read runs from just after the opening brace until the depth-2 closing brace,
/// and it delegates hook-gauge objects to JsonNeedleHookGauge.
/// </summary>
internal class JsonGauge
{
    public string Gauge                                   { get; protected set; }
    public double Density                                 { get; protected set; }
    public int NeedleCount                                { get; protected set; }
    public int NeedleCountABLeft                          { get; protected set; }
    public List<JsonNeedleHookGauge> NeedleHookGauges     { get; protected set; }

    public bool Read(YElementJsonTextReader reader)
    {
        string tag = null;

        while (reader.Read()) {
            if (reader.TokenType == JsonToken.PropertyName) {
                tag = Convert.ToString(reader.Value);
                continue;
            }

            if (reader.Depth == 2 && reader.TokenType == JsonToken.EndObject)
                break;

            // Object starts at depth 4 are hook-gauge entries; the child reader consumes the whole
            // object before it is added to the list.
            if (reader.Depth != 3) {
                if (reader.Depth == 4 && reader.TokenType == JsonToken.StartObject) {
                    if (tag == "HookGauges") {
                        JsonNeedleHookGauge hookGauge = new JsonNeedleHookGauge();
                        hookGauge.Read(reader);
                        NeedleHookGauges.Add(hookGauge);
                    } else
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                }

                continue;
            }

            switch (reader.TokenType) {
                case JsonToken.StartArray:
                    // The list is created only when this array starts; other depth-3 arrays are
                    // ignored.
                    if (tag == "HookGauges")
                        NeedleHookGauges = new List<JsonNeedleHookGauge>();
                    break;

                case JsonToken.Integer:
                    switch (tag) {
                        case "NeedleCount":
                            NeedleCount = Convert.ToInt32(reader.Value);
                            break;

                        // The JSON tag "NeedleCountLeft" fills NeedleCountABLeft.
                        case "NeedleCountLeft":
                            NeedleCountABLeft = Convert.ToInt32(reader.Value);
                            break;

                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");

                    }
                    break;

                case JsonToken.Float:
                    if (tag == "Density")
                        Density = Convert.ToDouble(reader.Value);
                    else
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                    break;

                case JsonToken.String:
                    if (tag == "Gauge")
                        Gauge = Convert.ToString(reader.Value);
                    else
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                    break;
            }

        }

        return true;
    }
}

/// <summary>
/// Collects every gauge object from an array. The reader must be inside the array, which ends at
/// the depth-1 closing bracket.
/// </summary>
internal class JsonGauges
{
    public List<JsonGauge> Gauges { get; protected set; }

    public bool Read(YElementJsonTextReader reader)
    {
        // Each call creates a fresh list, so a second Read discards the gauges read earlier.
        Gauges = new List<JsonGauge>();

        while (reader.Read()) {
            if (reader.TokenType == JsonToken.PropertyName) {
                string tag = Convert.ToString(reader.Value);
                continue;
            }

            if (reader.Depth == 1 && reader.TokenType == JsonToken.EndArray)
                break;

            // Only object starts at depth 2 begin a gauge; JsonGauge.Read consumes that gauge's
            // inner tokens.
            if (reader.Depth != 2 || reader.TokenType != JsonToken.StartObject)
                continue;

            JsonGauge gauge = new JsonGauge();
            gauge.Read(reader);
            Gauges.Add(gauge);
        }

        return true;
    }
}
