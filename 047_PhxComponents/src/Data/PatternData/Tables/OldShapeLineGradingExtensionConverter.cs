/*
 * Reads and writes a shape line's grading extension: a grading line calculator info in child
 * element s0, any number of knitting range placements in child elements s1, and a start-geometry
 * flag in attribute s2. Save takes its format version from the storage schema, Load takes it from
 * the node, and only version 2 is read or written. The placement list and the lazily created
 * calculator info are the state that both directions share.
 */
using System.Collections.Generic;
using System.Data;
using System.Xml.Linq;

using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class OldShapeLineGradingExtensionConverter
    {
        /// <summary>
        /// Names of the stored elements and attributes; Load matches element names case-sensitively
        /// and attribute names case-insensitively.
        /// </summary>
        private enum XTagNames
        {
            s0
            , s1
            , s2
            , v
            , V
        }

        private GradingLineCalculatorInfo gradingLineInfo;
        private readonly List<IKnittingRangePlacementData> knittingRangePlacementDatas = new List<IKnittingRangePlacementData>();

        private bool isStartGeometry;

        public IList<IKnittingRangePlacementData> KnittingRangePlacementDatas => this.knittingRangePlacementDatas;

        /// <summary>
        /// The new placement is not added to KnittingRangePlacementDatas, and only placements in
        /// that list are saved.
        /// </summary>
        public IKnittingRangePlacementData CreateKnittingRangePlacementData()
            => new KnittingRangePlacementData(null);

        public bool IsStartGeometry
        {
            get
            {
                return this.isStartGeometry;
            }

            set
            {
                this.isStartGeometry = value;
            }
        }

        public IGradingLineCalculatorInfo GradingLineInfo
        {
            get
            {
                // Creates the calculator info on first read, so reading this property alone makes
                // the next Save write an s0 child.
                return this.gradingLineInfo ?? (this.gradingLineInfo = new GradingLineCalculatorInfo());
            }
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A schema version of -1 means this data is not stored: Save then returns null and
            // leaves targetNode untouched.
            int version = schema[StorageDataIdentifier.dataset015];
            if (version != -1)
            {
                // The version goes onto targetNode before the check, so it is already there when
                // an unsupported version throws below.
                targetNode.SetAttributeValue(XTagNames.v, version);
                switch (version)
                {
                    case 2:
                        if (this.gradingLineInfo != null)
                        {
                            targetNode.Add(this.gradingLineInfo.Save(schema, new YElement(XTagNames.s0.ToString())));
                        }

                        foreach (var knittingRangePlacementData in this.KnittingRangePlacementDatas)
                        {
                            targetNode.Add(knittingRangePlacementData.Save(schema, new YElement(XTagNames.s1.ToString())));
                        }

                        targetNode.SetAttributeValue(XTagNames.s2, this.isStartGeometry);
                        break;

                    default:
                        throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
                }

                return targetNode;
            }
            else
            {
                return null;
            }
        }

        public bool Load(YElement node)
        {
            // Falls back to attribute V when the usual version attribute is missing; if both give
            // -1, the node is reported as wrong and Load returns false.
            int version = node.VersionAttribute();
            if (version == -1)
            {
                version = node.ParseVersionAttribute(XTagNames.V);
            }

            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 2:
                    // Unknown element names are reported as ignored, and so are s2, v and V when
                    // they appear as elements.
                    foreach (var node1 in node.Elements())
                    {
                        if (!System.Enum.TryParse<XTagNames>(node1.Name.LocalName, out var name))
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, node1.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            continue;
                        }

                        switch (name)
                        {
                            case XTagNames.s0:
                                // A later s0 replaces any calculator info read before it, while
                                // each s1 is appended to the list, which Load never clears.
                                this.gradingLineInfo = new GradingLineCalculatorInfo();
                                this.gradingLineInfo.Load(node1);
                                break;
                            case XTagNames.s1:
                                var knittingRangePlacementData = new KnittingRangePlacementData(null);
                                knittingRangePlacementData.Load(node1);
                                this.KnittingRangePlacementDatas.Add(knittingRangePlacementData);
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, name.ToString(), FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Attributes whose names match no enum member are skipped without a warning.
                    foreach (var attr in node.Attributes())
                    {
                        if (!System.Enum.TryParse<XTagNames>(attr.Name.LocalName, true, out var name))
                        {
                            continue;
                        }

                        switch (name)
                        {
                            case XTagNames.v:
                                continue;
                            case XTagNames.s2:
                                // On failure bool.TryParse sets the flag to false and an error is
                                // reported, but loading goes on.
                                if (!bool.TryParse(attr.Value, out this.isStartGeometry))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr.Name, FileReport.ErrorType.InvalidValue, false);
                                }

                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attr.ToString(), FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
            }

            return true;
        }
    }
}
