/*
 * Reads one YcType entry from the shared token reader. Each value at depth 3 is routed by token
 * type and then by the preceding property name, and the integers of the AvailableOnRails array are
 * collected from depth 4. Most fields are nullable, so a property missing from the source stays
 * null and can be told apart from an explicit zero; ID and Width are not nullable. The EndObject
 * at depth 2 ends the entry and returns the reader to JsonTableYcType.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonTableItemYcType
    {
        /// <summary>
        /// Assigned only from an Integer token named ID; it stays 0 otherwise.
        /// </summary>
        public int ID { get; protected set; }
        public string Type { get; protected set; }

        /// <summary>
        /// Marked as possibly null: it stays null when the entry has no Comment string.
        /// </summary>
        [CanBeNull]
        public string Comment { get; protected set; }
        /// <summary>
        /// Not nullable, so an entry without a Width reads as 0.0, the same as an explicit zero.
        /// </summary>
        public double Width { get; protected set; }
        public double? MinWidth { get; protected set; }
        public double? MaxWidth { get; protected set; }
        public double? OverRunPathStraight { get; protected set; }
        public double? OverRunPathSwivel { get; protected set; }
        public double? WidthOffset { get; protected set; }
        public double? WidthOffsetNegativ { get; protected set; }
        public double? WidthOffsetLR { get; protected set; }
        public int? EngagingWidth { get; protected set; }
        public int? EngagingWidthMin { get; protected set; }
        public int? EngagingWidthMax { get; protected set; }
        public int? BoltDropWidth { get; protected set; }
        public int? RequiredYcDrive { get; protected set; }
        /// <summary>
        /// Null until the AvailableOnRails array starts; an empty array gives an empty list, so
        /// null and empty mean different things.
        /// </summary>
        public List<int> AvailableOnRails { get; protected set; }
        public bool? AutarkicMovementsPossible { get; protected set; }
        public double? SwivelArea { get; protected set; }
        public double? SwivelAreaOffsetKnit { get; protected set; }
        public double? SwivelAreaOffsetSplit { get; protected set; }

        /// <summary>
        /// Called by the table reader when it meets a StartObject; returns true on the entry's
        /// EndObject, or at the end of the tokens if that comes first.
        /// </summary>
        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            string actProperty = null;
            // actProperty is not reset when an array ends, so after AvailableOnRails closes, that
            // name stays current until the next property name token.
            while (reader.Read())
            {
                if (reader.TokenType == MachineDbCryptTool.JsonToken.PropertyName)
                    actProperty = Convert.ToString(reader.Value);
                else
                {
                    switch (reader.Depth)
                    {
                        case 2:
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.EndObject)
                                return true;
                            break;

                        case 3:
                            // Integer, Float, String, Boolean and StartArray tokens are handled;
                            // other types at depth 3, such as an EndArray, fall through and are
                            // ignored.
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.Integer)
                            {
                                // A name is accepted only with its own token type; a Float-only
                                // name such as Width delivered as an Integer token reaches this
                                // switch's default and throws.
                                switch (actProperty)
                                {
                                    case "ID":
                                        ID = Convert.ToInt32(reader.Value);
                                        break;

                                    case "EngagingWidth":
                                        // Assigning the converted int to an int? property makes it
                                        // non-null, even when the value is 0.
                                        EngagingWidth = Convert.ToInt32(reader.Value);
                                        break;

                                    case "EngagingWidthMin":
                                        EngagingWidthMin = Convert.ToInt32(reader.Value);
                                        break;

                                    case "EngagingWidthMax":
                                        EngagingWidthMax = Convert.ToInt32(reader.Value);
                                        break;

                                    case "BoltDropWidth":
                                        BoltDropWidth = Convert.ToInt32(reader.Value);
                                        break;

                                    case "RequiredYcDrive":
                                        RequiredYcDrive = Convert.ToInt32(reader.Value);
                                        break;

                                    // An unknown integer name aborts the read with the tag and
                                    // line number; the table reader does not catch it, so the
                                    // whole YcType table read fails.
                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.Float)
                            {
                                switch (actProperty)
                                {
                                    case "Width":
                                        Width = Convert.ToDouble(reader.Value);
                                        break;

                                    case "MinWidth":
                                        MinWidth = Convert.ToDouble(reader.Value);
                                        break;

                                    case "MaxWidth":
                                        MaxWidth = Convert.ToDouble(reader.Value);
                                        break;

                                    case "OverRunPathStraight":
                                        OverRunPathStraight = Convert.ToDouble(reader.Value);
                                        break;

                                    case "OverRunPathSwivel":
                                        OverRunPathSwivel = Convert.ToDouble(reader.Value);
                                        break;

                                    case "WidthOffset":
                                        WidthOffset = Convert.ToDouble(reader.Value);
                                        break;

                                    case "WidthOffsetNegativ":
                                        WidthOffsetNegativ = Convert.ToDouble(reader.Value);
                                        break;

                                    case "WidthOffsetLR":
                                        WidthOffsetLR = Convert.ToDouble(reader.Value);
                                        break;

                                    case "SwivelArea":
                                        SwivelArea = Convert.ToDouble(reader.Value);
                                        break;

                                    case "SwivelAreaOffsetKnit":
                                        SwivelAreaOffsetKnit = Convert.ToDouble(reader.Value);
                                        break;

                                    case "SwivelAreaOffsetSplit":
                                        SwivelAreaOffsetSplit = Convert.ToDouble(reader.Value);
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.String)
                            {
                                switch (actProperty)
                                {
                                    // Type is the key that JsonTableYcType.FindYcType compares
                                    // against by exact, case-sensitive equality.
                                    case "Type":
                                        Type = Convert.ToString(reader.Value);
                                        break;

                                    case "Comment":
                                        Comment = Convert.ToString(reader.Value);
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.Boolean)
                            {
                                switch (actProperty)
                                {
                                    // Only this one Boolean name is known; any other true or false
                                    // property throws.
                                    case "AutarkicMovementsPossible":
                                        AutarkicMovementsPossible = Convert.ToBoolean(reader.Value);
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.StartArray)
                            {
                                switch (actProperty)
                                {
                                    case "AvailableOnRails":
                                        // A fresh list is made for each AvailableOnRails array and
                                        // replaces any earlier one, so a repeated array keeps only
                                        // its last contents.
                                        AvailableOnRails = [];
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            break;

                        // Depth 4 holds the array's elements, which are appended in source order;
                        // for example [1, 3] gives AvailableOnRails = {1, 3}.
                        case 4:
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.Integer)
                            {
                                // The check relies on actProperty still being AvailableOnRails,
                                // which holds because array elements carry no name tokens; an
                                // integer at depth 4 under any other name throws.
                                if (actProperty == "AvailableOnRails")
                                    AvailableOnRails.Add(Convert.ToInt32(reader.Value));
                                else
                                    throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                            }
                            // Non-integer elements at depth 4 are skipped without error.
                            break;
                    }
                }
            }

            return true;
        }
    }
}
