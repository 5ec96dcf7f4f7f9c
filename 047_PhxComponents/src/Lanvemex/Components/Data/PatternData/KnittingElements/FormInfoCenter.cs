/*
 * Holds four layout values (a fixed point, an origin point, a start height and a byte-sized left
 * excess width) and moves them between instances and attribute-based nodes. CopyTo copies all four
 * fields onto another instance. Save writes them as numbered attributes only when the schema entry
 * for dataset181 is 4. Load accepts versions 2, 3 and 4, and reads the left excess width only in
 * version 4. Bad values and unknown attributes are reported through FileReportWriter, and reading
 * carries on past them.
 */
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using System.Data;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    internal class FormInfoCenter : IFormInfoCenter, IDataContract
    {
        Position<int> fixPoint;
        Position<int> originPoint;
        int heightOfStart;
        /// <summary>
        /// A byte limits this value to 0..255, and Save widens it to int before writing.
        /// </summary>
        byte leftExcessWidthOfStart;
        #region IFormInfoCenter

        /// <inheritdoc/>
        public Position<int> FixPoint { get { return fixPoint; } set { fixPoint = value; } }

        /// <inheritdoc/>
        public Position<int> OriginPoint { get { return originPoint; } set { originPoint = value; } }

        /// <inheritdoc/>
        public int HeightOfStart { get { return heightOfStart; } set { heightOfStart = value; } }

        /// <inheritdoc/>
        public byte LeftExcessWidthOfStart { get { return leftExcessWidthOfStart; } set { leftExcessWidthOfStart = value; } }
        #endregion IFormInfoCenter

        #region IDataContract

        /// <inheritdoc/>
        public void CopyTo([NotNull] FormInfoCenter target)
        {
            // Fields are assigned directly rather than through properties, so the target must be
            // non-null, as the NotNull attribute requires.
            target.originPoint = originPoint;
            target.fixPoint = fixPoint;
            target.heightOfStart = heightOfStart;
            target.leftExcessWidthOfStart = leftExcessWidthOfStart;
        }

        public YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            switch (schema[StorageDataIdentifier.dataset181])
            {
                // A schema value of -1 skips this object: nothing is written and null is returned.
                case -1:
                    return null;
                case 4:
                    // Writing "v" as 4 makes Load take its version-4 branch, the only branch that
                    // reads the left excess width back.
                    targetNode.SetAttributeValue("v", 4);
                    targetNode.SetAttributeValue("s1", fixPoint);
                    targetNode.SetAttributeValue("s2", originPoint);
                    targetNode.SetAttributeValue("s3", heightOfStart);
                    // The byte is widened to int before being stored, so 200 is written as 200.
                    targetNode.SetAttributeValue("s4", (int)leftExcessWidthOfStart);
                    return targetNode;
                default:
                    // Any schema value other than -1 or 4 throws, and the message holds the type
                    // name and the value, for example ": 3".
                    throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset181].ToString());
            }
        }

        /// <inheritdoc/>
        public bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    // A version of -1 is the only case that returns false, after a WrongNode error
                    // that is flagged true.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                // Versions 2 and 3 share one loop that has no case for the left excess width, so
                // that field keeps whatever value it had before Load.
                case 2:
                case 3:
                    // The node is walked with an attribute cursor that stops when the kind casts
                    // to -1. AttribIteratorValue reads the attribute under the cursor, so it is
                    // only called inside this loop.
                    for (XmlKind id = node.AttribIteratorXmlKindFirst(); (int)id != -1; id = node.AttribIteratorXmlKindNext())
                    {
                        switch (id)
                        {
                            // This attribute is accepted without any warning, and nothing is read
                            // from it.
                            case XmlKind.valueDimensionless:
                                break;
                            case XmlKind.valueUnknown:
                                // The empty block is the success path. A missing or unparsable
                                // value is logged as a non-fatal InvalidValue, and the loop moves
                                // on.
                                if (node.AttribIteratorValue(out string str) && Position<int>.TryParse(str, out fixPoint)) { }
                                else FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.dataset166:
                                if (node.AttribIteratorValue(out str) && Position<int>.TryParse(str, out originPoint)) { }
                                else FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.dataset167:
                                if (node.AttribIteratorValue(out heightOfStart)) { }
                                else FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue, false);
                                break;
                            default:
                                // Unrecognised attribute kinds are recorded as ignored values
                                // rather than errors.
                                FileReportWriter.AddWarning(node.Name.LocalName, id, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                // Version 4 repeats the version 2 and 3 handling and adds dataset174, which is
                // read straight into the byte field.
                case 4:
                    for (XmlKind id = node.AttribIteratorXmlKindFirst(); (int)id != -1; id = node.AttribIteratorXmlKindNext())
                    {
                        switch (id)
                        {
                            case XmlKind.valueDimensionless:
                                break;
                            case XmlKind.valueUnknown:
                                if (node.AttribIteratorValue(out string str) && Position<int>.TryParse(str, out fixPoint)) { }
                                else FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.dataset166:
                                if (node.AttribIteratorValue(out str) && Position<int>.TryParse(str, out originPoint)) { }
                                else FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.dataset167:
                                if (node.AttribIteratorValue(out heightOfStart)) { }
                                else FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue, false);
                                break;
                            case XmlKind.dataset174:
                                if (node.AttribIteratorValue(out leftExcessWidthOfStart)) { }
                                else FileReportWriter.AddError(node.Name.LocalName, id, FileReport.ErrorType.InvalidValue, false);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, id, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    // An unsupported version is logged, no attributes are read, and the method
                    // still returns true.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
                }
            // True comes back for every version other than -1, even when values were rejected
            // along the way.
            return true;
            }
        #endregion IDataContract
        }
    }
