/*
 * Reads a belt take-down object with an ID and an Option flag from the shared token reader. It
 * stops at the EndObject token at depth 2, so the caller can resume after it. Every non-name token
 * at depth 3 is treated as the value of the most recent property name.
 */
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonBeltTakeDown
    {
        public int ID { get; protected set; }
        public bool Option { get; protected set; }

        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            // {
            //     "ID": 1,
            //     "Option": false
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
                                    // A null value token reaches this line too, and
                                    // Convert.ToInt32 yields 0 for null, so a null ID reads as 0
                                    // instead of failing.
                                    ID = Convert.ToInt32(reader.Value);
                                    break;

                                case "Option":
                                    Option = Convert.ToBoolean(reader.Value);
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
