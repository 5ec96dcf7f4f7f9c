/*
 * Loads a clamp configuration table from a JSON token stream and lets callers look up one entry by
 * its type string. JsonTableClampConfig.Read walks the tokens and fills the header strings. It
 * creates the list when the "Clamp" array opens. It hands each object in that array to a fresh
 * JsonTableItemClampConfig, whose Read consumes tokens up to that object's closing brace and then
 * returns control. Both readers tell nesting levels apart by reader.Depth, and each remembers the
 * last key in its own PropertyName local. An unexpected key raises ArgumentException with the line
 * number. FindConfig only works after Read has filled the list.
 */
using MachineDbCryptTool;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <summary>
    /// One clamp entry. Its properties can only be set from Read through the protected setters. A
    /// key missing from the JSON leaves numbers at 0, booleans false, and strings and lists null.
    /// </summary>
    internal class JsonTableItemClampConfig
    {
        public string Type { get; protected set; }
        public string Comment { get; protected set; }
        public int CountLeft { get; protected set; }
        public int CountRight { get; protected set; }
        /// <summary>
        /// These are nullable so that an absent key stays null instead of reading as position 0.
        /// </summary>
        public int? MotorClampPosLeft { get; protected set; }
        public int? MotorClampPosRight { get; protected set; }
        public int CountYcTracks { get; protected set; }
        public int MaxCountYcPerTrack { get; protected set; }
        public bool OnlyEverySecond { get; protected set; }
        public double DistanceBetweenClampPos { get; protected set; }
        public string StrokeSetting { get; protected set; }
        public double DistanceClampToOuterNeedle { get; protected set; }
        public double DistanceCatchhook1Clamp1 { get; protected set; }
        public int PositionCatchhook2 { get; protected set; }
        /// <summary>
        /// These lists stay null unless the JSON contains the matching array, so callers must check
        /// for null before enumerating.
        /// </summary>
        public List<int> ExcludedPosLeft { get; protected set; }
        public List<int> ExcludedPosRight { get; protected set; }
        public bool CollectionClamb { get; protected set; }

        /// <summary>
        /// Expects the caller to have just consumed this object's StartObject at depth 2. Always
        /// returns true; a failure surfaces as an ArgumentException, not as false.
        /// </summary>
        public bool Read(YElementJsonTextReader reader)
        {
            // Array elements at depth 4 have no key of their own, so they are routed by the key of
            // the array that holds them, which is still stored here.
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
                        // The first EndObject at depth 2 is taken as this item's closing brace.
                        // Breaking here leaves the reader just past the item, so the caller's loop
                        // continues with the next array entry.
                        if (reader.TokenType == JsonToken.EndObject)
                        {
                            break;
                        }
                    }
                    else if (reader.Depth == 3)
                    {
                        // Each token type has its own switch, so a known key with the wrong type
                        // still throws. For example, CountLeft delivered as a Float token reaches
                        // the Float switch and hits its default. Token types handled by no branch
                        // at this depth pass through without effect.
                        if (reader.TokenType == JsonToken.String)
                        {
                            switch (PropertyName)
                            {
                                case "Type": Type = Convert.ToString(reader.Value); break;
                                case "Comment":     Comment = Convert.ToString(reader.Value); break;
                                case "StrokeSetting": StrokeSetting = Convert.ToString(reader.Value); break;
                                // A repeated known key does not throw; the last value read wins.
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.Integer)
                        {
                            switch (PropertyName)
                            {
                                case "CountLeft": CountLeft =Convert.ToInt32(reader.Value); break;
                                case "CountRight": CountRight = Convert.ToInt32(reader.Value); break;
                                case "MotorClampPosLeft": MotorClampPosLeft = Convert.ToInt32(reader.Value); break;
                                case "MotorClampPosRight": MotorClampPosRight = Convert.ToInt32(reader.Value); break;
                                case "CountYcTracks": CountYcTracks = Convert.ToInt32(reader.Value); break;
                                case "MaxCountYcPerTrack": MaxCountYcPerTrack = Convert.ToInt32(reader.Value); break;
                                case "PositionCatchhook2": PositionCatchhook2 = Convert.ToInt32(reader.Value); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.Float)
                        {
                            switch (PropertyName)
                            {
                                case "DistanceBetweenClampPos": DistanceBetweenClampPos = Convert.ToDouble(reader.Value); break;
                                case "DistanceClampToOuterNeedle": DistanceClampToOuterNeedle = Convert.ToDouble(reader.Value); break;
                                case "DistanceCatchhook1Clamp1": DistanceCatchhook1Clamp1 = Convert.ToDouble(reader.Value); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.Boolean)
                        {
                            switch (PropertyName)
                            {
                                case "OnlyEverySecond":
                                    OnlyEverySecond = Convert.ToBoolean(reader.Value);
                                    break;
                                case "CollectionClamb":
                                    CollectionClamb = Convert.ToBoolean(reader.Value);
                                    break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                        else if (reader.TokenType == JsonToken.StartArray)
                        {
                            // Each StartArray creates a new list, so if the same array key appears
                            // twice, the earlier list and its entries are replaced.
                            switch (PropertyName)
                            {
                                case "ExcludedPosLeft": ExcludedPosLeft = new List<int>(); break;
                                case "ExcludedPosRight": ExcludedPosRight = new List<int>(); break;
                                default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                            }
                        }
                    }
                    else if (reader.Depth == 4)
                    {
                        // PropertyName still names the enclosing array here. Each element is
                        // converted and appended in order, so [3, 7] under ExcludedPosRight yields
                        // a list holding 3 then 7.
                        switch (PropertyName)
                        {
                            case "ExcludedPosLeft": ExcludedPosLeft.Add(Convert.ToInt32(reader.Value)); break;
                            case "ExcludedPosRight": ExcludedPosRight.Add(Convert.ToInt32(reader.Value)); break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Root of the clamp table: the header strings plus the list of entries from the "Clamp" array.
    /// </summary>
    internal class JsonTableClampConfig
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }

        /// <summary>
        /// Stays null until the "Clamp" array is read.
        /// </summary>
        public List<JsonTableItemClampConfig> ClampConfig { get; protected set; }

        /// <summary>
        /// Linear scan comparing with the case-sensitive string ==. It returns the first match in
        /// file order, so a duplicate type later in the file is never found. It returns null when
        /// nothing matches, and the list must already be filled by Read.
        /// </summary>
        public JsonTableItemClampConfig FindConfig(string type)
        {
            foreach (var item in ClampConfig)
            {
                if (item.Type == type) { return item; }
            }
            return null;
        }

        /// <summary>
        /// Loops until reader.Read returns false, so it consumes all remaining input. The root
        /// braces at depth 0 match none of the branches and are skipped.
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
                            // The header values are kept as raw strings; Created is not parsed as
                            // a date.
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
                            case "Clamp": ClampConfig = new List<JsonTableItemClampConfig>(); break;
                            default: throw new ArgumentException($"JsonTag {PropertyName} not valid: Line {reader.LineNumber}");
                        }
                    }
                }
                else if (reader.Depth == 2)
                {
                    // PropertyName is still "Clamp" here because the item Read keeps the inner
                    // keys in its own local. As a result, every later object in the array matches
                    // this case again.
                    if (reader.TokenType == JsonToken.StartObject)
                    {
                        switch (PropertyName)
                        {
                            case "Clamp":
                                var item = new JsonTableItemClampConfig();
                                // Read must consume the whole object before the loop resumes, or
                                // its inner tokens would be seen by this loop and rejected as
                                // unknown keys.
                                item.Read(reader);
                                ClampConfig.Add(item);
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
