/*
 * Reads a cam-modification table: three header strings at depth 1 and an array named
 * CamModification whose object entries are each parsed by JsonTableItemCamModification. The list
 * is created when the array's StartArray token is seen. Each StartObject at depth 2 hands the
 * reader to a new item, which consumes tokens up to its own EndObject and then returns control
 * here. Reading continues until the reader has no more tokens.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonTableCamModification
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }
        public List<JsonTableItemCamModification> CamModifications { get; protected set; }

        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            // actProperty keeps the array's name while its entries are read, because the item
            // reader uses its own local name and no name token appears between array entries; this
            // is what lets the depth 2 check match.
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
                                // A second CamModification array replaces the list and drops the
                                // entries read from the first one.
                                if (actProperty == "CamModification")
                                    CamModifications = [];
                                else
                                    throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                            }
                            break;

                        case 2:
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.StartObject)
                            {
                                // Entries are added to the list created at StartArray, so the
                                // array token must come before its objects; the Read result is not
                                // checked because every Read here returns true unless it throws.
                                if (actProperty == "CamModification")
                                {
                                    var newEntry = new JsonTableItemCamModification();
                                    newEntry.Read(reader);
                                    CamModifications.Add(newEntry);
                                }
                                else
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
