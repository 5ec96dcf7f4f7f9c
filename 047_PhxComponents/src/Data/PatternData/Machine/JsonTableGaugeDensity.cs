/*
 * Loads the gauge/density table from a JSON token stream. The root Read fills the header strings,
 * creates the list when the "GaugeDensity" array opens, and passes each array object to
 * JsonTableItemGaugeDensity.Read. That method consumes the object up to its closing brace and
 * converts each value. Keys outside the expected set raise ArgumentException with the line number.
 */
using MachineDbCryptTool;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// One table row; properties are set only by Read, and an absent key leaves its default.
    /// </summary>
    internal class JsonTableItemGaugeDensity
    {
        public int GaugeID { get; protected set; }
        public string Gauge { get; protected set; }
        public double Density { get; protected set; }
        public int SortOrder { get; protected set; }

        /// <summary>
        /// Called right after the row's StartObject at depth 2; always returns true.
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
                        // The EndObject at depth 2 closes this row and hands the reader back to
                        // the table's loop.
                        if (reader.TokenType == JsonToken.EndObject)
                        {
                            break;
                        }
                    }
                    else if (reader.Depth == 3)
                    {
                        // The token type is not checked here, so every token at this depth is
                        // converted by key. Convert.ToInt32 turns 2.5 into 2, with rounding to
                        // even, and turns a null value into 0. An unknown key throws even if its
                        // value is an array or object.
                        switch (PropertyName)
                        {
                            case "GaugeID": GaugeID = Convert.ToInt32(reader.Value); break;
                            case "Gauge": Gauge = Convert.ToString(reader.Value); break;
                            case "Density": Density = Convert.ToDouble(reader.Value); break;
                            case "SortOrder": SortOrder = Convert.ToInt32(reader.Value); break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    internal class JsonTableGaugeDensity
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }

        /// <summary>
        /// Null until the "GaugeDensity" array appears.
        /// </summary>
        public List<JsonTableItemGaugeDensity> GaugeDensity { get; protected set; }

        /// <summary>
        /// Reads to the end of the input; header strings come from depth 1 and rows from depth 2.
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
                            case "GaugeDensity":
                                GaugeDensity = new List<JsonTableItemGaugeDensity>();
                                break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // PropertyName keeps the array's key across rows, because the row reader
                        // stores inner keys in its own local.
                        switch (PropertyName)
                        {
                            case "GaugeDensity":
                                var item = new JsonTableItemGaugeDensity();
                                item.Read(reader);
                                GaugeDensity.Add(item);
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
