/*
 * Reads one cam-modification entry and turns its text values into numbers: the CamModType name
 * becomes a CamModification enum value, and the System, NeedleBed and Direction labels become
 * small integer codes. Each value at depth 3 is matched against the preceding property name. An
 * EndObject at depth 2 ends the entry and hands the reader back to the table reader.
 */
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonTableItemCamModification
    {
        /// <summary>
        /// Left at the enum's default when the name in the source matches no member.
        /// </summary>
        public CamModification CamModType { get; protected set; }
        public int System { get; protected set; }
        public int NeedleBed { get; protected set; }
        public int Direction { get; protected set; }

        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            string actProperty = null;
            // Enum.GetNames and Enum.GetValues list members in the same order, so names[i] and
            // values[i] describe the same member; the pair is rebuilt on every Read call.
            var names = Enum.GetNames(typeof(CamModification));
            var values = (CamModification[])Enum.GetValues(typeof(CamModification));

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

                        // Every non-name token at this depth is treated as a value of the current
                        // name, whatever its token type.
                        case 3:
                            switch (actProperty)
                            {
                                case "CamModType":
                                    var camMod = Convert.ToString(reader.Value);
                                    for (var i = 0; i < names.Length; i++)
                                    {
                                        // string.Compare with ignoreCase set to true makes the
                                        // match case-insensitive, so a lower-case spelling of a
                                        // member name still selects that member; the first match
                                        // wins and ends the search.
                                        if (string.Compare(names[i], camMod, true) == 0)
                                        {
                                            CamModType = values[i];
                                            break;
                                        }
                                    }

                                    break;

                                case "System":
                                    // These matches are case-sensitive, unlike CamModType: "S3"
                                    // gives 3, while "s3" or "S7" gives 0.
                                    switch (Convert.ToString(reader.Value))
                                    {
                                        case "S1":
                                            System = 1;
                                            break;

                                        case "S2":
                                            System = 2;
                                            break;

                                        case "S3":
                                            System = 3;
                                            break;

                                        case "S4":
                                            System = 4;
                                            break;

                                        case "S5":
                                            System = 5;
                                            break;

                                        case "S6":
                                            System = 6;
                                            break;

                                        default:
                                            System = 0;
                                            break;
                                    }

                                    break;

                                case "NeedleBed":
                                    // Front maps to 1, Rear maps to 2, and any other text,
                                    // including a missing value, maps to 0.
                                    switch (Convert.ToString(reader.Value))
                                    {
                                        case "Front":
                                            NeedleBed = 1;
                                            break;

                                        case "Rear":
                                            NeedleBed = 2;
                                            break;

                                        default:
                                            NeedleBed = 0;
                                            break;
                                    }

                                    break;

                                case "Direction":
                                    // Left maps to 1 and Right maps to 2; any other value resets
                                    // Direction to 0 and overwrites an earlier value if the name
                                    // appears twice.
                                    switch (Convert.ToString(reader.Value))
                                    {
                                        case "Left":
                                            Direction = 1;
                                            break;

                                        case "Right":
                                            Direction = 2;
                                            break;

                                        default:
                                            Direction = 0;
                                            break;
                                    }

                                    break;

                                // An unknown property name aborts the whole table read and reports
                                // the offending tag and line number.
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
