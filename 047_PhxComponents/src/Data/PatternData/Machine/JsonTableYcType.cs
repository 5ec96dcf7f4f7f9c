/*
 * Reads the YcType table from the shared token reader and lets callers look up an entry by its
 * Type name. Read takes the header strings at depth 1 and creates the list when the YcType array
 * starts. It hands each StartObject at depth 2 to a new JsonTableItemYcType and appends that entry
 * once it has read up to its EndObject. FindYcType reads YcTypes directly, so it needs Read to
 * have met the YcType array first.
 */
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonTableYcType
    {
        public string Version { get; protected set; }
        public string Created { get; protected set; }
        public string FromDatabase { get; protected set; }
        public List<JsonTableItemYcType> YcTypes { get; protected set; }

        /// <summary>
        /// Linear search by exact, case-sensitive string equality; returns the first entry whose
        /// Type matches, or null if none does, so "ABC" does not find an entry typed "abc".
        /// </summary>
        public JsonTableItemYcType FindYcType(string typeName)
        {
            foreach (var ycType in YcTypes)
            {
                if (ycType.Type == typeName)
                    return ycType;
            }

            return null;
        }

        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            string actProperty = null;
            while (reader.Read())
            {
                if (reader.TokenType == MachineDbCryptTool.JsonToken.PropertyName)
                    actProperty = reader.Value as string;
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
                                switch (actProperty)
                                {
                                    // A repeated YcType array replaces the list, so earlier
                                    // entries are lost.
                                    case "YcType":
                                        YcTypes = [];
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            break;

                        case 2:
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.StartObject)
                            {
                                switch (actProperty)
                                {
                                    case "YcType":
                                        // Entries are appended in source order, which decides
                                        // which entry FindYcType returns when two share a Type.
                                        var newEntry = new JsonTableItemYcType();
                                        newEntry.Read(reader);
                                        YcTypes.Add(newEntry);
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
