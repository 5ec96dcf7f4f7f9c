/*
 * Loads a table of type pairs with a compatibility value from a JSON token stream. The root Read
 * fills the header strings, creates the list when the "YcCompatible" array opens, and hands each
 * array object to JsonTableItemYcCompatible.Read. That method reads the object's string fields up
 * to its closing brace. Unknown keys under a String token raise ArgumentException with the line
 * number.
 */
using MachineDbCryptTool;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// One pair entry; properties are set only by Read.
    /// </summary>
    internal class JsonTableItemYcCompatible
    {
        public string Type1 { get; protected set; }
        public string Type2 { get; protected set; }
        public string Compatible { get; protected set; }

        /// <summary>
        /// Called after the entry's StartObject at depth 2; always returns true.
        /// </summary>
        public bool Read(YElementJsonTextReader reader)
        {
            string PropertyName = null;
            for (; reader.Read();)
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    PropertyName = reader.Value as string;
                }
                else
                {
                    if (reader.Depth == 2)
                    {
                        // The EndObject at depth 2 ends this entry and returns control to the
                        // table's loop.
                        if (reader.TokenType == JsonToken.EndObject)
                        {
                            break;
                        }
                    }
                    else if (reader.Depth == 3)
                    {
                        // Only String tokens are examined. A number, boolean or null at this depth
                        // is skipped under any key, even an unknown one.
                        if (reader.TokenType == JsonToken.String)
                        {
                            switch (PropertyName)
                            {
                                case "Type1": Type1 = Convert.ToString(reader.Value); break;
                                case "Type2": Type2 = Convert.ToString(reader.Value); break;
                                // The JSON key Compatibility is stored in the property named
                                // Compatible.
                                case "Compatibility": Compatible = Convert.ToString(reader.Value); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                }
            }
            return true;
        }
    }

    internal class JsonTableYcCompatible
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }

        /// <summary>
        /// Null until the "YcCompatible" array is read.
        /// </summary>
        public List<JsonTableItemYcCompatible> CompatibleList { get; protected set; }

        /// <summary>
        /// Reads to the end of the input; tokens at depth 0 and deeper than 2 match no branch here.
        /// </summary>
        public bool Read(YElementJsonTextReader reader)
        {
            string PropertyName = null;
            for (; reader.Read();)
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    PropertyName = reader.Value as string;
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
                            case "YcCompatible": CompatibleList = new List<JsonTableItemYcCompatible>(); break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // PropertyName still holds the array key after each entry, so every object
                        // in the array reaches this case.
                        switch (PropertyName)
                        {
                            case "YcCompatible":
                                var item = new JsonTableItemYcCompatible();
                                item.Read(reader);
                                CompatibleList.Add(item);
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
