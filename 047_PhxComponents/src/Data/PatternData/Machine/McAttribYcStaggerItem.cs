/*
 * Holds the stagger values of one track (its number plus left and right values for normal, clamp
 * and knit-and-wear) and moves them between instances and element nodes. CopyTo copies every
 * property onto another item. Save writes them as attributes when the schema's dataset identifier
 * gives version 1. Load reads them back attribute by attribute. Bad values, unknown attributes and
 * unsupported versions are only reported, and the affected properties keep their earlier values.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.Machine
{
    /// <inheritdoc />
    /// <summary>
    /// Data for one Yc track
    /// </summary>
    internal class McAttribYcStaggerItem : IMcAttribYcStaggerItem
    {
        /// <summary>
        /// Yc Track
        /// </summary>
        public int TrackNumber { get; set; }

        /// <summary>
        /// Normal stagger of left half
        /// </summary>
        public int NormalLeft { get; set; }
        /// <summary>
        /// Normal stagger of right half
        /// </summary>
        public int NormalRight { get; set; }
        /// <summary>
        /// Clamp stagger of left half
        /// </summary>
        public int ClampLeft { get; set; }
        /// <summary>
        /// Clamp stagger of right half
        /// </summary>
        public int ClampRight { get; set; }
        /// <summary>
        /// Knit and Wear stagger of left half
        /// </summary>
        public int KawLeft { get; set; }
        /// <summary>
        /// Knit and Wear stagger of right half
        /// </summary>
        public int KawRight { get; set; }

        /// <summary>
        /// Copies all internal data into a target object.
        /// </summary>
        /// <param name="destination">The target object</param>
        public void CopyTo(IMcAttribYcStaggerItem destination)
        {
            // A null destination is ignored without any signal, so the caller cannot tell that
            // nothing was copied.
            if (destination == null)
            {
                return;
            }

            // The cast throws InvalidCastException if the destination implements the interface
            // with another class; the copy needs the concrete setters below.
            McAttribYcStaggerItem target = (McAttribYcStaggerItem)destination;

            // All seven properties are copied, TrackNumber included, so a copy keeps its track
            // identity; a property added to this class is lost in copies unless it is also set
            // here.
            target.TrackNumber = TrackNumber;
            target.NormalLeft = NormalLeft;
            target.NormalRight = NormalRight;
            target.ClampLeft = ClampLeft;
            target.ClampRight = ClampRight;
            target.KawLeft = KawLeft;
            target.KawRight = KawRight;
        }

        #region IMcDataContract

        /// <summary>
        /// Save data to node
        /// </summary>
        /// <param name="schema">store definition data</param>
        /// <param name="targetNode">node to save data into</param>
        /// <returns>node itself in case of changed (not null) or unchanged (null) data</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema maps this item's dataset identifier to a version number; -1 means the
            // item is not written and null is returned.
            int dataSet = schema[StorageDataIdentifier.dataset214];
            if (dataSet == -1)
            {
                return null;
            }
            // Only version 1 has a layout; any other number throws VersionNotFoundException.
            switch (dataSet)
            {
                case 1:
                    //Save all data
                    targetNode.SetAttributeValue("v", dataSet);
                    // Attributes a0 to a6 hold, in order, the track number, normal left and right,
                    // clamp left and right, and knit-and-wear left and right; Load maps the same
                    // attribute kinds back to the same properties.
                    targetNode.SetAttributeValue("a0", TrackNumber);
                    targetNode.SetAttributeValue("a1", NormalLeft);
                    targetNode.SetAttributeValue("a2", NormalRight);
                    targetNode.SetAttributeValue("a3", ClampLeft);
                    targetNode.SetAttributeValue("a4", ClampRight);
                    targetNode.SetAttributeValue("a5", KawLeft);
                    targetNode.SetAttributeValue("a6", KawRight);
                    break;
                default:
                    throw new VersionNotFoundException($"{GetType().FullName}: {dataSet}");
            }
            // On the version 1 path attributes were just set, so this returns targetNode; null
            // comes only from the -1 branch above.
            return targetNode.HasAttributes || targetNode.HasElements ? targetNode : null;
        }

        /// <summary>
        /// Load data from node
        /// </summary>
        /// <param name="node">node to load data from</param>
        /// <returns>success</returns>
        public bool Load(YElement node)
        {
            // A version of -1 is reported as a wrong node and is the only case where Load returns
            // false.
            int dataSet = node.VersionAttribute();
            switch (dataSet)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // The node's own attribute iterator is walked until it yields XmlKind.Unknown;
                    // each kind sets its own property, so the order of attributes in the node does
                    // not matter.
                    for (XmlKind attrib = node.AttribIteratorXmlKindFirst(); attrib != XmlKind.Unknown; attrib = node.AttribIteratorXmlKindNext())
                    {
                        switch (attrib)
                        {
                            // The version was already read above, so its attribute is skipped
                            // here.
                            case XmlKind.Version: break;
                            //Read all data
                            case XmlKind.a0:
                                // On an unparsable value the error is logged and continue moves to
                                // the next attribute, leaving the property at its previous value
                                // (0 on a newly created item). Example: a1="x" with a2="5" leaves
                                // NormalLeft unchanged and sets NormalRight to 5.
                                if (!node.AttribIteratorValue(out int val))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                    continue;
                                }
                                TrackNumber = val;
                                break;

                            case XmlKind.a1:
                                if (!node.AttribIteratorValue(out int val2))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                    continue;
                                }
                                NormalLeft = val2;
                                break;

                            case XmlKind.a2:
                                if (!node.AttribIteratorValue(out int val3))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                    continue;
                                }
                                NormalRight = val3;
                                break;

                            case XmlKind.a3:
                                if (!node.AttribIteratorValue(out int val4))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                    continue;
                                }
                                ClampLeft = val4;
                                break;

                            case XmlKind.a4:
                                if (!node.AttribIteratorValue(out int val5))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                    continue;
                                }
                                ClampRight = val5;
                                break;

                            case XmlKind.a5:
                                if (!node.AttribIteratorValue(out int val6))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                    continue;
                                }
                                KawLeft = val6;
                                break;

                            case XmlKind.a6:
                                if (!node.AttribIteratorValue(out int val7))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                    continue;
                                }
                                KawRight = val7;
                                break;

                            // Unknown attribute kinds only add a warning; loading goes on with the
                            // next attribute.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                // An unsupported version is logged as an error, yet Load still returns true with
                // every property left as it was.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            // Missing attributes are not reported: a version 1 node with only a0="3" loads as
            // track 3, with all six stagger values unchanged.
            return true;
        }
        #endregion
    }
}
