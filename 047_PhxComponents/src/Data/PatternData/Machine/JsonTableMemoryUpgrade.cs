/*
 * Loads the memory upgrade table from a JSON token stream and lets callers look up an entry by
 * type. The root Read fills the header strings and creates the list when the "MemoryUpgrade" array
 * opens. It then hands each array object to JsonTableItemMemoryUpgrade.Read, which consumes it up
 * to its closing brace. FindType searches the filled list, so it depends on Read having run first.
 */
using MachineDbCryptTool;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// One upgrade entry; properties are set only by Read.
    /// </summary>
    internal class JsonTableItemMemoryUpgrade
    {
        public int ID { get; protected set; }
        public string Type { get; protected set; }
        public int MemorySize { get; protected set; }
        public string UpgradeID { get; protected set; }

        /// <summary>
        /// Starts after the entry's StartObject at depth 2, stops at its closing brace, and always
        /// returns true.
        /// </summary>
        public bool Read(YElementJsonTextReader reader)
        {
            string PropertyName = null;
            for (; reader.Read();)
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    PropertyName = Convert.ToString(reader.Value);
                }
                else
                {
                    if (reader.Depth == 2)
                    {
                        if (reader.TokenType == JsonToken.EndObject)
                        {
                            break;
                        }
                    }
                    else if (reader.Depth == 3)
                    {
                        // The token type is not checked. Convert.ToInt32 turns a null value into 0
                        // and parses a numeric string such as "512" to 512. Any key other than
                        // these four throws with the line number.
                        switch (PropertyName)
                        {
                            case "ID": ID = Convert.ToInt32(reader.Value); break;
                            case "Type": Type = Convert.ToString(reader.Value); break;
                            case "MemorySize": MemorySize = Convert.ToInt32(reader.Value); break;
                            case "UpgradeID": UpgradeID = Convert.ToString(reader.Value); break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    internal class JsonTableMemoryUpgrade
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }

        /// <summary>
        /// Null until the "MemoryUpgrade" array is read. The JSON key is singular, while the
        /// property is plural.
        /// </summary>
        public List<JsonTableItemMemoryUpgrade> MemoryUpgrades { get; protected set; }

        /// <summary>
        /// Linear, case-sensitive search that returns the first entry whose Type matches, or null.
        /// It needs the list filled by Read.
        /// </summary>
        public JsonTableItemMemoryUpgrade FindType(string type)
        {
            foreach (var item in MemoryUpgrades)
            {
                if (item.Type == type) { return item; }
            }
            return null;
        }

        /// <summary>
        /// Consumes all remaining input; tokens at depth 0 match no branch and are skipped.
        /// </summary>
        public bool Read(YElementJsonTextReader reader)
        {
            string PropertyName = null;
            for (; reader.Read();)
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    PropertyName = Convert.ToString(reader.Value);
                }
                else if (reader.Depth == 1)
                {
                    if (reader.TokenType == JsonToken.String)
                    {
                        switch (PropertyName)
                        {
                            case "Version": Version = Convert.ToString(reader.Value); break;
                            case "Created": Created = Convert.ToString(reader.Value); break;
                            case "FromDatabase": FromDatabase = Convert.ToString(reader.Value); break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                    else if (reader.TokenType == JsonToken.StartArray)
                    {
                        switch (PropertyName)
                        {
                            case "MemoryUpgrade": MemoryUpgrades = new List<JsonTableItemMemoryUpgrade>(); break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // The array key is still held in PropertyName here, so every object in the
                        // array lands in this case.
                        switch (PropertyName)
                        {
                            case "MemoryUpgrade":
                                var item = new JsonTableItemMemoryUpgrade();
                                // Read consumes the whole entry, so its inner keys never reach
                                // this loop.
                                item.Read(reader);
                                MemoryUpgrades.Add(item);
                                break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }
}
