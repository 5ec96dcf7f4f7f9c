/*
 * Reads a main take-down object from the shared token reader, handling each value at depth 3 first
 * by token type and then by the last property name seen. Only Boolean, Integer and Float tokens
 * are stored; a value of any other type at that depth is skipped without error. The read ends when
 * an EndObject arrives at depth 2, which leaves the reader on the token after the object for the
 * caller.
 */
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonMainTakeDown
    {
        public int ID { get; protected set; }
        public int Sensors { get; protected set; }
        public int WMF { get; protected set; }
        public double ValueMin { get; protected set; }
        public double ValueMax { get; protected set; }
        public double NeedlebedMin { get; protected set; }
        public double NeedlebedMax { get; protected set; }
        /// <summary>
        /// Set only from a Boolean token named Check; when the property is absent it stays false.
        /// </summary>
        public bool Check { get; protected set; }

        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            string actProperty = null;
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
                            // The type check comes before the name check, so a name that is valid
                            // for one type still throws under another: "Check": 1 arrives as an
                            // Integer, goes to the Integer switch and hits its default.
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.Boolean)
                            {
                                if (actProperty == "Check")
                                    Check = Convert.ToBoolean(reader.Value);
                                else
                                    throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.Integer)
                            {
                                // Convert.ToInt32 throws OverflowException when the value is
                                // outside the int range, so an oversized integer aborts the read
                                // instead of wrapping.
                                switch (actProperty)
                                {
                                    case "ID":
                                        ID = Convert.ToInt32(reader.Value);
                                        break;

                                    case "Sensors":
                                        Sensors = Convert.ToInt32(reader.Value);
                                        break;

                                    case "WMF":
                                        WMF = Convert.ToInt32(reader.Value);
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.Float)
                            {
                                // The four range values are accepted only from Float tokens; if
                                // the reader delivers one of these names as an Integer token, the
                                // Integer switch above rejects it.
                                switch (actProperty)
                                {
                                    case "ValueMin":
                                        ValueMin = Convert.ToDouble(reader.Value);
                                        break;

                                    case "ValueMax":
                                        ValueMax = Convert.ToDouble(reader.Value);
                                        break;

                                    case "NeedlebedMin":
                                        NeedlebedMin = Convert.ToDouble(reader.Value);
                                        break;

                                    case "NeedlebedMax":
                                        NeedlebedMax = Convert.ToDouble(reader.Value);
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            break;
                    }
                }
            }

            return true;
        }
    }
}
