/*
 * Reads a take-down block that groups up to three sub-objects. For each StartObject at depth 2
 * named MainTakeDown, AuxTakeDown or BeltTakeDown, it creates the matching reader object and fills
 * it. Each sub-reader consumes its tokens up to its EndObject at depth 2, so this loop resumes
 * with the next property. An EndObject at depth 1 ends the block.
 */
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonTakeDown
    {
        /// <summary>
        /// A sub-object missing from the source leaves its property null, so callers must check
        /// before use.
        /// </summary>
        public JsonMainTakeDown MainTakeDown { get; protected set; }
        public JsonAuxTakeDown AuxTakeDown { get; protected set; }
        public JsonBeltTakeDown BeltTakeDown { get; protected set; }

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
                        case 1:
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.EndObject)
                                return true;
                            break;

                        case 2:
                            // Value tokens at depth 2 other than StartObject are ignored, but an
                            // unknown name on a StartObject throws.
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.StartObject)
                            {
                                switch (actProperty)
                                {
                                    case "MainTakeDown":
                                        // A repeated name replaces the earlier object.
                                        MainTakeDown = new JsonMainTakeDown();
                                        MainTakeDown.Read(reader);
                                        break;

                                    case "AuxTakeDown":
                                        AuxTakeDown = new JsonAuxTakeDown();
                                        AuxTakeDown.Read(reader);
                                        break;

                                    case "BeltTakeDown":
                                        BeltTakeDown = new JsonBeltTakeDown();
                                        BeltTakeDown.Read(reader);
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
