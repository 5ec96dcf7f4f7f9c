/*
 * Reads the needle-bed section: counts, widths, racking limits and sinker settings given as flat
 * properties. For each depth-2 value, Read picks a switch by JSON token kind before matching the
 * name, so a name is accepted only with the kind it is listed under. Reading stops at the depth-1
 * closing brace. An unlisted name for a handled kind throws ArgumentException with the line
 * number, while string and null values at depth 2 are skipped.
 */
namespace Phx.Components.Data.PatternData.Machine;

using System;
using MachineDbCryptTool;

internal class JsonNeedleBed
{
    public int    NBCount            { get; protected set; }
    public double NBWidth            { get; protected set; }
    public bool   ABSeparated        { get; protected set; }
    public bool   HoldingDownSinkerAvailable       { get; protected set; }
    public bool   HoldingDownSinkerToControl       { get; protected set; }
    public bool   HoldingDownSinkerToControlWithVector       { get; protected set; }
    public int    SinkerType         { get; protected set; }
    public bool   SinkerControllable { get; protected set; }   // this is a system attribute but it is positioned here since it belongs to the needle bed file structure.
    public int    PscType            { get; protected set; }
    public double MaxRackingFront    { get; protected set; }
    public double MaxRackingRear     { get; protected set; }
    public double MaxRackingAddFront { get; protected set; }
    public double MaxRackingAddRear  { get; protected set; }

    /// <summary>
    /// JsonSystem also parses SysMiddleRackingID from its own section; this copy is filled only
    /// from the needle-bed section.
    /// </summary>
    public int    SysMiddleRackingID { get; protected set; }

    public double SysMiddleRackingMinDistance { get; protected set; }

    public bool  RRTransferRacking   { get; protected set; }

    /// <summary>
    /// Returns true whenever it finishes without throwing; properties absent from the section keep
    /// their defaults of 0, 0.0 or false.
    /// </summary>
    public bool Read(YElementJsonTextReader reader)
    {
        string tag = null;

        while (reader.Read()) {
            if (reader.TokenType == JsonToken.PropertyName) {
                tag = Convert.ToString(reader.Value);
                continue;
            }

            if (reader.Depth == 1 && reader.TokenType == JsonToken.EndObject)
                break;

            // Only the section's own depth-2 properties are read; tokens at other depths are
            // skipped.
            if (reader.Depth != 2)
                continue;

            switch (reader.TokenType) {
                case JsonToken.Boolean:
                    switch (tag) {
                        case "ABSeparated":
                            ABSeparated = Convert.ToBoolean(reader.Value);
                            break;

                        case "SinkerControllable":
                            SinkerControllable = Convert.ToBoolean(reader.Value);
                            break;

                        case "HoldingDownSinkerAvailable":
                            HoldingDownSinkerAvailable = Convert.ToBoolean(reader.Value);
                            break;

                        case "HoldingDownSinkerToControl":
                            HoldingDownSinkerToControl = Convert.ToBoolean(reader.Value);
                            break;

                        case "HoldingDownSinkerToControlWithVector":
                            HoldingDownSinkerToControlWithVector = Convert.ToBoolean(reader.Value);
                            break;

                        case "RRTransferRacking":
                            RRTransferRacking = Convert.ToBoolean(reader.Value);
                            break;

                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");

                    }
                    break;

                // Integer-kind values. "NBCount": 5.0 arrives as a Float token, misses this switch
                // and throws in the Float switch's default, so counts, types and IDs must be
                // written without a decimal point.
                case JsonToken.Integer:
                    switch (tag) {
                        case "NBCount":
                            NBCount = Convert.ToInt32(reader.Value);
                            break;

                        case "SinkerType":
                            SinkerType = Convert.ToInt32(reader.Value);
                            break;

                        case "PscType":
                            PscType = Convert.ToInt32(reader.Value);
                            break;

                        case "SysMiddleRackingID":
                            SysMiddleRackingID = Convert.ToInt32(reader.Value);
                            break;

                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");

                    }
                    break;

                // The reverse also holds: a width written as an integer, such as "NBWidth": 120,
                // lands in the Integer switch and throws there.
                case JsonToken.Float:
                    switch (tag) {
                        case "NBWidth":
                            NBWidth = Convert.ToDouble(reader.Value);
                            break;

                        case "MaxRackingFront":
                            MaxRackingFront = Convert.ToDouble(reader.Value);
                            break;

                        case "MaxRackingRear":
                            MaxRackingRear = Convert.ToDouble(reader.Value);
                            break;

                        case "MaxRackingAddFront":
                            MaxRackingAddFront = Convert.ToDouble(reader.Value);
                            break;

                        case "MaxRackingAddRear":
                            MaxRackingAddRear = Convert.ToDouble(reader.Value);
                            break;

                        case "SysMiddleRackingMinDistance":
                            SysMiddleRackingMinDistance = Convert.ToDouble(reader.Value);
                            break;

                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");

                    }
                    break;

            }

        }

        return true;
    }
}
