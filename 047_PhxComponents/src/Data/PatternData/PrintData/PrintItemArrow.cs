/*
 * Represents an arrow on a print page, adding arrow ends and an end point to the position,
 * scaling, rotation and flags kept by PrintItemBase. Edits go through GetWritable, which returns a
 * customized copy that PrintItems.Set swaps in by Id. Save writes the arrow's own attributes and
 * nests the base data in a child element "b"; Load reads both back, and Scale stretches the start
 * and end positions alike.
 */
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using System;
using System.Data;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.PrintData
{
    internal class PrintItemArrow : PrintItemBase, IPrintItemArrow, IPrintItemArrowRw
    {
        #region Constructor

        public PrintItemArrow(PrintItems presenter, bool isCustomized = false)
            : base(presenter, isCustomized)
        {
        }

        #endregion

        #region private member

        /// <summary>
        /// Holds the enum's default value until it is set or loaded.
        /// </summary>
        private PrintArrowEnds arrowEnds;
        private Components.Data.Position<double> endPosition;

        #endregion

        #region public member

        public PrintArrowEnds ArrowEnds
        {
            get { return arrowEnds; }
            // Unlike the setters in PrintItemBase, these two always call SetModified, even when
            // the value is unchanged.
            set { arrowEnds = value; Presenter.SetModified();
            }
        }

        public Phx.Components.Data.Position<double> EndPosition
        {
            get { return endPosition; }
            set { endPosition = value; Presenter.SetModified(); }
        }

        #endregion

        #region public method

        /// <summary>
        /// Returns a shallow copy that keeps the same Id and presenter, with IsCustomized set to
        /// true. Passing it to PrintItems.Set replaces the original with the same Id, and a later
        /// CopyFrom then keeps it instead of overwriting it. IsCustomized is set through its
        /// property, so when the original was not customized the shared presenter is already marked
        /// modified here.
        /// </summary>
        public IPrintItemArrowRw GetWritable()
        {
            var writable = (PrintItemArrow)MemberwiseClone();
            writable.IsCustomized = true;
            return writable;
        }

        /// <summary>
        /// A schema version of -1 returns null, so the arrow is not written; only version 1 is
        /// written, and any other version throws. arrowEnds is always written, while endPosition is
        /// written only when it differs from Position&lt;double&gt;.Empty. The method returns null
        /// only when the element ends up with neither attributes nor child elements.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var version = schema[StorageDataIdentifier.dataset171];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    {
                        if (true /* arrowEnds != PrintArrowEnds.Unknown: other version, no such member here */)
                            targetNode.SetAttributeValue("i0", arrowEnds);
                        if (endPosition != Position<double>.Empty) targetNode.SetAttributeValue("i1", endPosition);
                        if (targetNode.HasAttributes)
                            targetNode.SetAttributeValue("v", version);
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version);
            }
            // The base data goes into its own child element rather than onto this one, so the
            // version attribute the base writes stays apart from the arrow's.
            targetNode.Add(base.Save(schema, new YElement("b")));

            if (!targetNode.HasAttributes && !targetNode.HasElements) return null;
            return targetNode;
        }

        /// <summary>
        /// Mirrors Save. A node without a version is fatal, bad attribute values are reported and
        /// skipped, and a failing base child ends the load with false. An unsupported version is
        /// reported but still returns true.
        /// </summary>
        public override Boolean Load(YElement node)
        {
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    {
                        for (var attribute = node.AttribIteratorXmlKindFirst(); attribute != System.Xml.Linq.XmlKind.None; attribute = node.AttribIteratorXmlKindNext())
                        {
                            switch (attribute)
                            {
                                case System.Xml.Linq.XmlKind.YAttributeVersion:
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute259:
                                    string attribute259Value;
                                    // Enum.TryParse accepts a member name and also a numeric
                                    // string, so a number with no matching member still parses.
                                    if (!node.AttribIteratorValue(out attribute259Value) || !Enum.TryParse(attribute259Value, out arrowEnds)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute269:
                                    string attribute269Value;
                                    if (!node.AttribIteratorValue(out attribute269Value) || !Components.Data.Position<double>.TryParse(attribute269Value, out endPosition)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false); continue; }
                                    continue;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        YElement element;
                        for (var kind = node.ElementIteratorXmlKindFirst(out element); kind != System.Xml.Linq.XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                        {
                            switch (kind)
                            {
                                case System.Xml.Linq.XmlKind.element262:
                                    if (!base.Load(element)) return false;
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Multiplies each coordinate of the end point by its own factor; for example, (4, 6) with
        /// xScale 2 and yScale 0.5 becomes (8, 3). The base then scales the start position the same
        /// way.
        /// </summary>
        public override void Scale(double xScale, double yScale)
        {
            EndPosition = new Phx.Components.Data.Position<double>(EndPosition.X * xScale, EndPosition.Y * yScale);
            base.Scale(xScale, yScale);
        }
        #endregion
    }
}
