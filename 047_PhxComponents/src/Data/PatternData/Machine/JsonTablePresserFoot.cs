/*
 * Loads the presser foot table from a JSON token stream. The root Read fills the header strings,
 * creates the list when the "PresserFoot" array opens, and passes each array object to
 * JsonTableItemPresserFoot.Read. That method reads the object up to its closing brace, including a
 * nested ExcludeMode array of strings. Values are accepted only under the token type expected for
 * their key; an unknown key, or a known key under another type, throws ArgumentException with the
 * line number.
 */
using MachineDbCryptTool;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// One presser foot entry; properties are set only by Read, and an absent key keeps its
    /// default.
    /// </summary>
    internal class JsonTableItemPresserFoot
    {
        public int ID { get; protected set; }
        public string Type { get; protected set; }
        public string Comment { get; protected set; }
        public double DeltaA { get; protected set; }
        public double DeltaB { get; protected set; }
        public double DeltaC { get; protected set; }
        public double RespTimeSwingInDeliver { get; protected set; }
        public double RespTimeSwingOutKnit { get; protected set; }
        public double RespTimeSwingOutDeliver { get; protected set; }
        /// <summary>
        /// Null unless the JSON holds an ExcludeMode array.
        /// </summary>
        public List<string> ExcludeMode { get; protected set; }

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
                    PropertyName = Convert.ToString(reader.Value);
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
                        // ID is accepted only as an Integer token. Any other key arriving as an
                        // Integer throws.
                        if (reader.TokenType == JsonToken.Integer)
                        {
                            switch (PropertyName)
                            {
                                case "ID":
                                    ID = Convert.ToInt32(reader.Value);
                                    break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.Float)
                        {
                            // The delta and response-time values are accepted only as Float
                            // tokens. The same names under an Integer token reach the Integer
                            // switch above and throw.
                            switch (PropertyName)
                            {
                                case "DeltaA": DeltaA = Convert.ToDouble(reader.Value); break;
                                case "DeltaB": DeltaB = Convert.ToDouble(reader.Value); break;
                                case "DeltaC": DeltaC = Convert.ToDouble(reader.Value); break;
                                case "RespTimeSwingInDeliver": RespTimeSwingInDeliver = Convert.ToDouble(reader.Value); break;
                                case "RespTimeSwingOutKnit": RespTimeSwingOutKnit = Convert.ToDouble(reader.Value); break;
                                case "RespTimeSwingOutDeliver": RespTimeSwingOutDeliver = Convert.ToDouble(reader.Value); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.String)
                        {
                            switch (PropertyName)
                            {
                                case "Type": Type = Convert.ToString(reader.Value); break;
                                case "Comment": Comment = Convert.ToString(reader.Value); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.StartArray)
                        {
                            // A new list is created at each StartArray, so a repeated ExcludeMode
                            // key drops the entries read before it.
                            switch (PropertyName)
                            {
                                case "ExcludeMode": ExcludeMode = new List<string>(); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                    else if (reader.Depth == 4)
                    {
                        // Array elements have no key, so PropertyName still reads ExcludeMode.
                        // Each element is converted with Convert.ToString and appended in file
                        // order.
                        switch (PropertyName)
                        {
                            case "ExcludeMode":
                                ExcludeMode.Add(Convert.ToString(reader.Value));
                                break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Root of the presser foot table: header strings plus the list of entries.
    /// </summary>
    internal class JsonTablePresserFoot
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }

        /// <summary>
        /// Null until the "PresserFoot" array is read.
        /// </summary>
        public List<JsonTableItemPresserFoot> PresserFoots { get; protected set; }

        /// <summary>
        /// Reads to the end of the input; depth 1 holds the header and the array start, and depth 2
        /// holds the entry objects.
        /// </summary>
        public bool Read(YElementJsonTextReader reader)
        {
            string PropertyName = null;
            for (; reader.Read();)
            {
                if (reader.TokenType == JsonToken.PropertyName)
                {
                    // With as string, a key value that is not a string becomes null. A null key
                    // then reaches a default branch and throws with an empty name.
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
                            case "PresserFoot":
                                PresserFoots = new List<JsonTableItemPresserFoot>();
                                break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 2)
                {
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        // PropertyName still holds the array key after each entry, so each later
                        // object matches again.
                        switch (PropertyName)
                        {
                            case "PresserFoot":
                                var item = new JsonTableItemPresserFoot();
                                item.Read(reader);
                                PresserFoots.Add(item);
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
