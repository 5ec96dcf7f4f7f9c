/*
 * Reads the clamp section of a machine description from a streaming JSON reader into two flags, a
 * default clamp name and a list of clamp names. Read pulls tokens until the section's closing
 * brace at depth 1 and remembers the last property name, so each following value can be matched to
 * its field. Depth-2 values are the section's own properties, and depth-3 strings are entries of
 * the "Config" array. An unlisted tag for a handled token kind throws ArgumentException with the
 * reader's line number.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;
using System.Collections.Generic;

internal class JsonClamp
{
    public bool ClampDelay              { get; protected set; }
    public bool IsExcludingYcForClamping { get; protected set; }
    public string DefaultClamp          { get; protected set; }
    public List<string> Clamps          { get; protected set; }

    /// <summary>
    /// Returns true whenever it finishes without throwing. The reader must already be inside the
    /// section, because the loop stops only at a depth-1 EndObject or at the end of input.
    /// </summary>
    public bool Read(YElementJsonTextReader reader)
    {
        string tag = null;

        while (reader.Read()) {
            // A property name only updates tag; the value token that comes next is matched against
            // it.
            if (reader.TokenType == JsonToken.PropertyName) {
                tag = Convert.ToString(reader.Value);
                continue;
            }

            if (reader.Depth == 1 && reader.TokenType == JsonToken.EndObject)
                break;

            // Depth-2 values are dispatched first by token kind and then by the last property
            // name.
            if (reader.Depth == 2) {
                switch (reader.TokenType) {
                    case JsonToken.Boolean:
                        switch (tag) {
                            case "ClampDelay":
                                ClampDelay = Convert.ToBoolean(reader.Value);
                                break;

                            case "ExcludingYcForClampingIsPossible":
                                IsExcludingYcForClamping = Convert.ToBoolean(reader.Value);
                                break;

                            default:
                                throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");

                        }

                        break;

                    case JsonToken.String:
                        if (tag == "Default")
                            DefaultClamp = Convert.ToString(reader.Value);
                        else
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                        break;

                    // A second "Config" array starts a fresh list and discards the entries
                    // collected earlier.
                    case JsonToken.StartArray:
                        if (tag == "Config")
                            Clamps = new List<string>();
                        else
                            throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                        break;

                }

                // Depth-2 tokens of other kinds, such as integers or the array's closing bracket,
                // match no case and are ignored.
                continue;
            }

            if (reader.Depth != 3)
                continue;

            // Only string elements are collected; numbers or nested values inside the array are
            // skipped.
            if (reader.TokenType != JsonToken.String)
                continue;

            Clamps.Add(Convert.ToString(reader.Value));
        }

        return true;
    }
}
