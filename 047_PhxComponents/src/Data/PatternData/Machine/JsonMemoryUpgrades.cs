/*
 * Collects the entries of a memory-upgrade array as strings. Each Read starts a fresh list and
 * stops at the depth-1 closing bracket.
 */
namespace Phx.Components.Data.PatternData.Machine;

using MachineDbCryptTool;
using System;
using System.Collections.Generic;

internal class JsonMemoryUpgrades
{
    public List<string> MemoryUpgrades { get; protected set; }

    public bool Read(YElementJsonTextReader reader)
    {
        MemoryUpgrades = new List<string>();

        while (reader.Read()) {
            if (reader.TokenType == JsonToken.PropertyName) {
                string tag = Convert.ToString(reader.Value);
                continue;
            }

            if (reader.Depth == 1 && reader.TokenType == JsonToken.EndArray)
                break;

            // Every depth-2 token becomes an entry through Convert.ToString, whatever its kind.
            if (reader.Depth != 2)
                continue;

            MemoryUpgrades.Add(Convert.ToString(reader.Value));
        }

        return true;
    }
}
