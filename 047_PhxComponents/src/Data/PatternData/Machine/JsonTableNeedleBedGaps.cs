/*
 * Reads the needle-bed gap table: the Version, Created and FromDatabase strings at depth 1, and
 * the NeedleBedGaps array. Each object entry in that array is parsed by JsonTableItemNeedleBedGaps
 * and appended in source order. Control passes to the item reader at each StartObject and comes
 * back after that entry's EndObject. The method reads until the reader has no more tokens and
 * ignores token types it has no branch for.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonTableNeedleBedGaps
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }
        public List<JsonTableItemNeedleBedGaps> NeedleBedGaps { get; protected set; }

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
                            // Only String and StartArray tokens at depth 1 are interpreted; other
                            // value types there are skipped, but an unknown name on either of
                            // these two throws.
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.String)
                            {
                                switch (actProperty)
                                {
                                    case "Version":
                                        Version = Convert.ToString(reader.Value);
                                        break;

                                    case "Created":
                                        Created = Convert.ToString(reader.Value);
                                        break;

                                    case "FromDatabase":
                                        FromDatabase = Convert.ToString(reader.Value);
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.StartArray)
                            {
                                switch (actProperty)
                                {
                                    case "NeedleBedGaps":
                                        // Creating the list here is what makes the Add below
                                        // possible, so entries must come inside this array; a
                                        // repeated array starts a new list.
                                        NeedleBedGaps = [];
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            break;

                        case 2:
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.StartObject)
                            {
                                // actProperty still holds NeedleBedGaps for every entry, because
                                // the item reader keeps its own name variable and no name token
                                // sits between entries.
                                switch (actProperty)
                                {
                                    case "NeedleBedGaps":
                                        var newEntry = new JsonTableItemNeedleBedGaps();
                                        // Read's result is ignored; each Read here returns true
                                        // unless it throws, and an exception from an entry ends
                                        // the whole table read.
                                        newEntry.Read(reader);
                                        NeedleBedGaps.Add(newEntry);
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
