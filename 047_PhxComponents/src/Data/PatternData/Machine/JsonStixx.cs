/*
 * Reads the STIXX section, taking only depth-2 string values and storing them by property name
 * until the depth-1 closing brace. Unlike the other readers here, Read returns nothing.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;

internal class JsonStixx
{
    public string Type            { get; protected set; }
    public string FournisseurType { get; protected set; }
    public bool Option            { get; protected set; }

    public void Read(YElementJsonTextReader reader)
    {
        string tag = null;

        while (reader.Read()) {
            if (reader.TokenType == JsonToken.PropertyName) {
                tag = Convert.ToString(reader.Value);
                continue;
            }

            if (reader.Depth == 1 && reader.TokenType == JsonToken.EndObject)
                break;

            // Non-string values are skipped before the name is checked, so even an unknown name
            // paired with a number passes silently.
            if (reader.Depth != 2 || reader.TokenType != JsonToken.String)
                continue;

            switch (tag) {
                case "STIXX":
                    Type = Convert.ToString(reader.Value);
                    break;

                case "Fournisseur":
                    FournisseurType = Convert.ToString(reader.Value);
                    break;

                // Option must therefore arrive as a JSON string. Convert.ToBoolean accepts "True"
                // or "False" in any letter case and throws FormatException for other text.
                case "Option":
                    Option = Convert.ToBoolean(reader.Value);
                    break;

                default:
                    throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
            }
        }
    }
}
