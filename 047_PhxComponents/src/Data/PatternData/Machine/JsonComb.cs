/*
 * Reads a comb section of flat properties (a type name and two flags) and maps the type name to a
 * numeric ID. Read records each property name, assigns the following depth-2 value by that name,
 * and stops at the depth-1 closing brace.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;

internal class JsonComb
{
    public string Type { get; protected set; }
    public bool Option { get; protected set; }
    public bool Check  { get; protected set; }

    /// <summary>
    /// Maps the Type text to a fixed ID; for example, "Reduced_Hook" gives 4. An unlisted or null
    /// Type falls through to 0, the same ID as "CombNot".
    /// </summary>
    public int TypeAsID()
    {
        switch (Type) {
            case "CombNot":
                return 0;

            case "Basic_Class":
                return 1;

            case "Compact_Class":
                return 2;

            case "Top_Class":
                return 3;

            case "Reduced_Hook":
                return 4;

            case "TC_S":
                return 5;

            case "Pseudo_For_Bandtakedown":
                return 6;

            case "Reduced_Hook_For_Bandtakedown":
                return 7;
        }

        return 0;
    }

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

            // Every depth-2 value goes through the tag switch whatever its JSON kind, so an
            // unlisted name throws ArgumentException. An Option or Check value that Convert cannot
            // turn into a boolean, such as the text "yes", throws FormatException.
            if (reader.Depth == 2) {
                switch (tag) {
                    case "Type":
                        Type = Convert.ToString(reader.Value);
                        break;

                    case "Option":
                        Option = Convert.ToBoolean(reader.Value);
                        break;

                    case "Check":
                        Check = Convert.ToBoolean(reader.Value);
                        break;

                    default:
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                }
            }
        }

        return true;
    }
}
