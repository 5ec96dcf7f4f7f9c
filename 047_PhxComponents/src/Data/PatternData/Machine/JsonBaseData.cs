/*
 * Reads the flat set of machine base properties from the shared token reader into properties that
 * only this class sets. Each value at depth 2 is routed first by token type (Integer, String,
 * Float, Boolean) and then by the most recent property name, so each name is accepted only with
 * its one expected type. Null values are skipped, and three Boolean names are accepted and then
 * discarded. An unknown name for a given type throws ArgumentException with the line number, and
 * the read stops at the first non-name token at depth 1.
 */
using System;

namespace Phx.Components.Data.PatternData.Machine
{
    internal class JsonBaseData
    {
        /// <summary>
        /// A property keeps its type default (0, null, 0.0 or false) when the source omits it or
        /// gives null, because Read assigns it only on a matching token.
        /// </summary>
        public int DalranixMachineID { get; protected set; }
        public int DKNo { get; protected set; }
        public int ClassID { get; protected set; }
        public int McGenerationID { get; protected set; }
        public int ComponentType { get; protected set; }
        public int NBCount { get; protected set; }
        public int SysCount { get; protected set; }
        public int CPUVersion { get; protected set; }
        public int YearOfManufactureTo { get; protected set; }
        public int YcTrackCount { get; protected set; }
        public int YcMaxCountPerTrack { get; protected set; }
        public int YcMaxCountPerTrackClamp { get; protected set; }
        public int YearOfManufactureFrom { get; protected set; }
        public int NeedleSelectionType { get; protected set; }
        public string TypeName { get; protected set; }
        public string TypeNameSintral { get; protected set; }
        public string CPU { get; protected set; }
        public string Annotations { get; protected set; }
        public double NBWidth { get; protected set; }
        public double SysDistance { get; protected set; }
        public double NPResolution { get; protected set; }
        public bool YCHighPositioningResolution { get; protected set; }
        public bool SecondStitchLength { get; protected set; }
        public bool Reclaiming { get; protected set; }
        public bool Split { get; protected set; }
        public bool SplitDoubleJersey { get; protected set; }
        public bool PelerineNeedle { get; protected set; }
        public bool KnitAndWear { get; protected set; }
        public bool NotSupported { get; protected set; }
        public bool KnitRobotic { get; protected set; }
        public bool PTS { get; protected set; }
        public bool ProductionPackage { get; protected set; }
        public bool NeedleBedGapAdjustable { get; protected set; }

        /// <summary>
        /// Unlike the take-down readers, this method does not wait for an EndObject; it returns on
        /// whatever non-name token first appears at depth 1.
        /// </summary>
        public bool Read(MachineDbCryptTool.YElementJsonTextReader reader)
        {
            // Holds the last property name seen, and every value token is matched against it; it
            // starts null, so a non-null value before any name falls to a default branch and
            // throws.
            string actProperty = null;
            while (reader.Read())
            {
                if (reader.TokenType == MachineDbCryptTool.JsonToken.PropertyName)
                    actProperty = Convert.ToString(reader.Value);
                else
                {
                    switch (reader.Depth)
                    {
                        // Any token other than a property name at depth 1 ends the read at once,
                        // including a start token, so nested content at that level is never
                        // entered.
                        case 1:
                            return true;

                        case 2:
                            // Tokens of any type other than these four at depth 2 match no branch
                            // and are passed over silently.
                            if (reader.TokenType == MachineDbCryptTool.JsonToken.Integer)
                            {
                                // continue skips to the next token, so a null value leaves the
                                // property at its previous value instead of converting null to 0.
                                if (reader.Value == null)
                                    continue;

                                // Converted once before the switch; Convert.ToInt32 throws
                                // OverflowException if the value is outside the int range.
                                var val = Convert.ToInt32(reader.Value);

                                // Only integer names are listed here, so a Float-only name such as
                                // NBWidth that the reader delivers as an Integer token falls
                                // through to default and throws.
                                switch (actProperty)
                                {
                                    case "DalranixMachineID":
                                        DalranixMachineID = val;
                                        break;

                                    case "DKNo":
                                        DKNo = val;
                                        break;

                                    case "McGenerationID":
                                        McGenerationID = val;
                                        break;

                                    case "ClassID":
                                        ClassID = val;
                                        break;

                                    case "ComponentType":
                                        ComponentType = val;
                                        break;

                                    case "NBCount":
                                        NBCount = val;
                                        break;

                                    case "SysCount":
                                        SysCount = val;
                                        break;

                                    case "CPUVersion":
                                        CPUVersion = val;
                                        break;

                                    case "YearOfManufactureTo":
                                        YearOfManufactureTo = val;
                                        break;

                                    case "YcTrackCount":
                                        YcTrackCount = val;
                                        break;

                                    case "YcMaxCountPerTrack":
                                        YcMaxCountPerTrack = val;
                                        break;

                                    case "YcMaxCountPerTrackClamp":
                                        YcMaxCountPerTrackClamp = val;
                                        break;

                                    case "YearOfManufactureFrom":
                                        YearOfManufactureFrom = val;
                                        break;

                                    case "NeedleSelectionType":
                                        NeedleSelectionType = val;
                                        break;

                                    // Unknown integer names are fatal, and the message gives the
                                    // tag and the reader's current line so the bad entry can be
                                    // found in the source.
                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.String)
                            {
                                if (reader.Value == null)
                                    continue;

                                var val = Convert.ToString(reader.Value);

                                // String values are stored as read; only a null value is skipped
                                // above, so any non-null text replaces the property.
                                switch (actProperty)
                                {
                                    case "TypeName":
                                        TypeName = val;
                                        break;

                                    case "TypeNameSintral":
                                        TypeNameSintral = val;
                                        break;

                                    case "CPU":
                                        CPU = val;
                                        break;

                                    case "Annotations":
                                        Annotations = val;
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.Float)
                            {
                                if (reader.Value == null)
                                    continue;

                                // A Float token under an integer name such as NBCount is not
                                // listed here and throws, just as integer tokens are checked only
                                // against integer names.
                                var val = Convert.ToDouble(reader.Value);

                                switch (actProperty)
                                {
                                    case "NBWidth":
                                        NBWidth = val;
                                        break;

                                    case "SysDistance":
                                        SysDistance = val;
                                        break;

                                    case "NPResolution":
                                        NPResolution = val;
                                        break;

                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            else if (reader.TokenType == MachineDbCryptTool.JsonToken.Boolean)
                            {
                                if (reader.Value == null)
                                    continue;

                                // Boolean values are converted inside each case rather than once
                                // before the switch, so the three names with empty cases never
                                // convert their value.
                                switch (actProperty)
                                {
                                    // PhxAvailable, IsDesignMachine and UsableForPatterning are
                                    // recognised only so that they do not reach the default throw;
                                    // no property receives them.
                                    case "PhxAvailable":
                                        break;

                                    case "IsDesignMachine":
                                        break;

                                    case "UsableForPatterning":
                                        break;

                                    case "YCHighPositioningResolution":
                                        YCHighPositioningResolution = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "SecondStitchLength":
                                        SecondStitchLength = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "Reclaiming":
                                        Reclaiming = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "Split":
                                        Split = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "SplitDoubleJersey":
                                        SplitDoubleJersey = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "PelerineNeedle":
                                        PelerineNeedle = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "KnitAndWear":
                                        KnitAndWear = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "NotSupported":
                                        NotSupported = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "KnitRobotic":
                                        KnitRobotic = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "PTS":
                                        PTS = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "ProductionPackage":
                                        ProductionPackage = Convert.ToBoolean(reader.Value);
                                        break;

                                    case "NeedleBedGapAdjustable":
                                        NeedleBedGapAdjustable = Convert.ToBoolean(reader.Value);
                                        break;

                                    // Any other Boolean name throws, including an integer or
                                    // string name whose value is delivered as true or false.
                                    default:
                                        throw new ArgumentException($"JsonTag {actProperty} not valid: Line {reader.LineNumber}");
                                }
                            }
                            // Leaves only the depth switch; the loop then reads the next token.
                            break;
                    }
                }
            }

            // Reached only when the reader runs out of tokens before any non-name token at depth
            // 1; the result is true here as well.
            return true;
        }
    }
}
