/*
 * Reads the feed-wheel section: a "FeedWheels" array of names and a "ReelUpDevice" flag. Depth-2
 * tokens are the section's properties and depth-3 tokens are the array entries, and reading stops
 * at the depth-1 closing brace.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;
using System.Collections.Generic;

internal class JsonFeedWheel
{
    public List<string> FeedWheels { get; protected set; }
    public bool ReelUpDevice       { get; protected set; }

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

            // Depth-2 tokens other than an array start or a boolean, such as the array's closing
            // bracket, are ignored.
            if (reader.Depth == 2) {
                if (reader.TokenType == JsonToken.StartArray) {
                    if (tag == "FeedWheels")
                        FeedWheels = new List<string>();
                    else
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                } else
                if (reader.TokenType == JsonToken.Boolean) {
                    if (tag == "ReelUpDevice")
                        ReelUpDevice = Convert.ToBoolean(reader.Value);
                    else
                        throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
                }

                continue;
            }

            if (reader.Depth != 3)
                continue;

            // Any depth-3 token under "FeedWheels" is added as text, so a numeric element 3 is
            // stored as "3".
            if (tag == "FeedWheels")
                FeedWheels.Add(Convert.ToString(reader.Value));
            else
                throw new ArgumentException($"JsonTag {tag} not valid: Line {reader.LineNumber}");
        }

        return true;
    }
}
