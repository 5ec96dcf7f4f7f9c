/*
 * Fills an object's ID and PressureOption from the shared token reader, which the caller has left
 * just after the object's StartObject. Each property name token is remembered, and the next
 * non-name token at depth 3 is converted and stored under that name. An EndObject at depth 2 ends
 * the read, and the caller resumes after it.
 */
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonAuxTakeDown
    {
        public int ID { get; protected set; }
        public bool PressureOption { get; protected set; }

        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            // {
            //     "ID": 0,
            //     "PressureOption": 0
            // }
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
                            switch (actProperty)
                            {
                                case "ID":
                                    ID = Convert.ToInt32(reader.Value);
                                    break;

                                case "PressureOption":
                                    // Convert.ToBoolean turns a number into false for zero and
                                    // true for anything else, so the 0 in the sample above gives
                                    // false and 1 gives true.
                                    PressureOption = Convert.ToBoolean(reader.Value);
                                    break;

                                default:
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
