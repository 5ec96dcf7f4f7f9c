/*
 * Reads the plush section: an enable flag and four system numbers. They are taken from depth-2
 * values, matched by token kind and property name, until the depth-1 closing brace.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;

internal class JsonPlush
{
    public bool Enable         { get; protected set; }
    public int  System1        { get; protected set; }
    public int  System2        { get; protected set; }
    public int  TandemSystem1  { get; protected set; }
    public int  TandemSystem2  { get; protected set; }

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

            // Only booleans and integers are handled. A string or float value at depth 2 is
            // ignored whatever its name, while an unlisted name with a handled kind throws
            // ArgumentException.
            switch (reader.TokenType) {
                case JsonToken.Boolean:
                    if (tag == "Enable")
                        Enable = Convert.ToBoolean(reader.Value);
                    else
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                    break;

                // For example, "System1": 3 sets System1 to 3, but "System1": 3.0 is a float token
                // that is silently ignored, leaving System1 at 0.
                case JsonToken.Integer:
                    switch (tag) {
                        case "System1":
                            System1 = Convert.ToInt32(reader.Value);
                            break;

                        case "System2":
                            System2 = Convert.ToInt32(reader.Value);
                            break;

                        case "TandemSystem1":
                            TandemSystem1= Convert.ToInt32(reader.Value);
                            break;

                        case "TandemSystem2":
                            TandemSystem2 = Convert.ToInt32(reader.Value);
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
