/*
 * Reads the Sintral section: a type name and several integer line counts and buffer widths.
 * Depth-2 values are routed by token kind and then by property name until the depth-1 closing
 * brace. An unlisted name of a handled kind throws ArgumentException with the line number.
 */
namespace Phx.Components.Data.PatternData.Machine;

using System;
using MachineDbCryptTool;

internal class JsonSintral
{
    public string TypeName          { get; protected set; }
    public int    JacLineCount      { get; protected set; }
    public int    SintralLineCount  { get; protected set; }
    public int    ProgramLinesWidth { get; protected set; }
    public int    PABufferWidth     { get; protected set; }
    public int    PANPBufferWidth   { get; protected set; }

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

            if (reader.Depth != 2)
                continue;

            switch (reader.TokenType) {
                case JsonToken.Integer:
                    // Conversion happens before the tag check, so an out-of-range integer throws
                    // OverflowException from Convert before an unknown name would be reported.
                    int value = Convert.ToInt32(reader.Value);
                    switch (tag) {
                        case "JacLineCount":
                            JacLineCount = value;
                            break;

                        case "SintralLineCount":
                            SintralLineCount = value;
                            break;

                        case "ProgramLinesWidth":
                            ProgramLinesWidth = value;
                            break;

                        case "PABufferWidth":
                            PABufferWidth = value;
                            break;

                        case "PANPBufferWidth":
                            PANPBufferWidth = value;
                            break;

                        default:
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");

                    }
                    break;

                // Booleans and floats at depth 2 match no case and are ignored, so "JacLineCount":
                // 10.0 leaves JacLineCount at 0.
                case JsonToken.String:
                    if (tag == "TypeName")
                        TypeName = Convert.ToString(reader.Value);
                    else
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                    break;
            }
        }

        return true;
    }
}
