/*
 * Reads one needle-bed gap entry: two integer IDs, five gap measurements and a comment, in the
 * shape of the sample inside Read. Values at depth 3 are converted by the property name alone,
 * whatever their token type. The EndObject at depth 2 ends the entry, so the table reader can go
 * on with the next one.
 */
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonTableItemNeedleBedGaps
    {
        public int GaugeID { get; protected set; }
        public int NeedleHookGaugeID { get; protected set; }
        public double CombGapSmall { get; protected set; }
        public double CombGapMedium { get; protected set; }
        public double CombGapLarge { get; protected set; }
        public double CarriageMoveGapMin { get; protected set; }
        public double CarriageMoveGapMax { get; protected set; }
        public string Comment { get; protected set; }

        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            /*
										{
												"GaugeID": 0,
												"NeedleHookGaugeID": 0,
												"CombGapSmall": 0.0,
												"CombGapMedium": 0.0,
												"CombGapLarge": 0.0,
												"CarriageMoveGapMin": 0.0,
												"CarriageMoveGapMax": 0.0,
												"Comment": ""
										},
            */
            string actProperty = null;
            // Returns from inside the loop on the entry's EndObject; the final return is reached
            // only if the tokens run out first.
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
                            switch (actProperty)
                            {
                                case "GaugeID":
                                    // If the reader gives a fractional number, Convert.ToInt32
                                    // rounds it to the nearest integer with ties to even, so 2.5
                                    // becomes 2 and 3.5 becomes 4; a numeric string such as "7" is
                                    // parsed.
                                    GaugeID = Convert.ToInt32(reader.Value);
                                    break;

                                case "NeedleHookGaugeID":
                                    NeedleHookGaugeID = Convert.ToInt32(reader.Value);
                                    break;

                                case "CombGapSmall":
                                    // A null value converts to 0.0, so a gap given as null reads
                                    // the same as an explicit zero.
                                    CombGapSmall = Convert.ToDouble(reader.Value);
                                    break;

                                case "CombGapMedium":
                                    CombGapMedium = Convert.ToDouble(reader.Value);
                                    break;

                                case "CombGapLarge":
                                    CombGapLarge = Convert.ToDouble(reader.Value);
                                    break;

                                case "CarriageMoveGapMin":
                                    CarriageMoveGapMin = Convert.ToDouble(reader.Value);
                                    break;

                                case "CarriageMoveGapMax":
                                    CarriageMoveGapMax = Convert.ToDouble(reader.Value);
                                    break;

                                case "Comment":
                                    // Convert.ToString turns a null comment into an empty string,
                                    // not null.
                                    Comment = Convert.ToString(reader.Value);
                                    break;

                                default:
                                    // Because the name alone decides the conversion, a text value
                                    // under a numeric name such as "CombGapSmall": "n/a" throws
                                    // FormatException from Convert instead of this
                                    // ArgumentException.
                                    throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                            }
                            break;
                    }
                }
            }

            return true;
        }
    }
}
