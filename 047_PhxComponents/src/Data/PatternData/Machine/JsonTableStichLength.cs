/*
 * Loads the stitch length table, which is nested three levels deep in the JSON.
 * JsonTableStichLength.Read takes the header strings and the "StitchLength" array. It passes each
 * object at depth 2 to JsonTableItemStichLength.Read, which reads NP, Npmin and Npmax and opens an
 * NpRange array. That method passes each object at depth 4 to JsonTableItemStichLengthValue.Read,
 * which reads the innermost values at depth 5. Each level stops at its own closing brace and
 * returns to the level above. Unknown keys throw ArgumentException with the line number.
 */
using MachineDbCryptTool;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// One row of an NpRange array. Here NP is an int, while the enclosing item's NP is a string.
    /// </summary>
    internal class JsonTableItemStichLengthValue
    {
        public int NP { get; protected set; }
        public int LowMM { get; protected set; }
        public int HighMM { get; protected set; }

        /// <summary>
        /// Called after the row's StartObject at depth 4; always returns true.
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
                    if (reader.Depth == 4)
                    {
                        // The EndObject at depth 4 closes this row and returns the reader to the
                        // item's loop.
                        if (reader.TokenType == JsonToken.EndObject)
                        {
                            break;
                        }           
                    }
                    else if (reader.Depth == 5)
                    {
                        // The token type is not checked, so Convert.ToInt32 rounds a float such as
                        // 2.5 to 2, rounding to even, and turns a null value into 0.
                        switch (PropertyName)
                        {
                            case "NP": NP = Convert.ToInt32(reader.Value); break;
                            case "LowMM": LowMM = Convert.ToInt32(reader.Value); break;
                            case "HighMM": HighMM = Convert.ToInt32(reader.Value); break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// One StitchLength entry: its string NP, the Npmin/Npmax pair, and the rows of its NpRange
    /// array.
    /// </summary>
    internal class JsonTableItemStichLength
    {
        public string NP { get; protected set; }
        public int Npmin { get; protected set; }
        public int Npmax { get; protected set; }

        /// <summary>
        /// Null until the NpRange array is read, and replaced if that key appears again.
        /// </summary>
        public List<JsonTableItemStichLengthValue> Values { get; protected set; }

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
                        // The EndObject at depth 2 closes this entry. EndObject tokens of the
                        // nested rows sit deeper and never stop this loop.
                        if (reader.TokenType == JsonToken.EndObject)
                        {
                            break;
                        }
                    }
                    else if (reader.Depth == 3)
                    {
                        // Npmin and Npmax are accepted only as Integer tokens, and NP only as a
                        // String token.
                        if (reader.TokenType == JsonToken.Integer)
                        {
                            switch (PropertyName)
                            {
                                case "Npmin": Npmin = Convert.ToInt32(reader.Value);break;
                                case "Npmax": Npmax = Convert.ToInt32(reader.Value);break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.String)
                        {
                            switch (PropertyName)
                            {
                                case "NP": NP = Convert.ToString(reader.Value); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.StartArray)
                        {
                            switch (PropertyName)
                            {
                                case "NpRange": Values = new List<JsonTableItemStichLengthValue>(); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                    else if (reader.Depth == 4)
                    {
                        // Every object at depth 4 is taken as an NpRange row, without checking
                        // PropertyName, because NpRange is the only array key this level accepts.
                        // Tokens at depth 4 that are not objects are skipped.
                        if (reader.TokenType == JsonToken.StartObject)
                        {
                            var item = new JsonTableItemStichLengthValue();
                            item.Read(reader);
                            Values.Add(item);
                        }
                    }
                }
            }
            return true;
        }
    }

    internal class JsonTableStichLength
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }

        /// <summary>
        /// Null until the top-level "StitchLength" array is read.
        /// </summary>
        public List<JsonTableItemStichLength> NpRanges { get; protected set; }

        /// <summary>
        /// Reads to the end of the input, routing depth 1 and depth 2 tokens; deeper tokens are
        /// consumed by the nested readers.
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
                            // A StitchLength key carrying a plain string at the top level is
                            // accepted and ignored rather than rejected.
                            case "StitchLength":
                                break;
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
                            case "StitchLength":
                                NpRanges = new List<JsonTableItemStichLength>();
                                break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // PropertyName keeps the array's key across entries, because the nested
                        // readers store inner keys in their own locals.
                        switch (PropertyName)
                        {
                            case "StitchLength":
                                var item = new JsonTableItemStichLength();
                                item.Read(reader);
                                NpRanges.Add(item);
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
