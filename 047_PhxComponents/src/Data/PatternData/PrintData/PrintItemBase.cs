/*
 * Holds what every print item shares: an Id, a position, scaling, rotation, and the customized and
 * hidden flags. Each item points to the PrintItems collection that owns it and reports value
 * changes there, and that collection forwards them to its own presenter. Save writes only
 * non-default values and returns null when none remain; Load reads them back. PrintItemArrow
 * overrides Save, Load and Scale and stores this data as a nested child element.
 */
using Phx;
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using System;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.PrintData
{
    internal class PrintItemBase : IPrintItemBase, IDataContract, IPrintItemBaseRw, IPhxCloneable<PrintItemBase>
    {
        #region Constructor

        /// <summary>
        /// Each new item gets a fresh Guid, which CopyFrom and Set use to match items. isCustomized
        /// is set on the field, so construction raises no SetModified.
        /// </summary>
        internal PrintItemBase(PrintItems presenter, bool isCustomized = false)
        {
            Presenter = presenter;
            Id = Guid.NewGuid();
            this.isCustomized = isCustomized;
        }

        #endregion

        #region private member

        /// <summary>
        /// scaling and rotation start at 0, which Save treats as unset and leaves out.
        /// </summary>
        private Position<Double> position;
        private double scaling;
        private double rotation;
        private bool isCustomized;
        private bool isHidden;

        #endregion

        #region member

        /// <summary>
        /// Makes a shallow copy whose IsCustomized is false; CopyFrom uses it to bring in items
        /// from another collection. The flag is cleared through its setter, so cloning a customized
        /// item calls SetModified on the presenter copied from the original, before CopyFrom
        /// assigns the new presenter.
        /// </summary>
        public PrintItemBase PhxClone()
        {
            var clone = (PrintItemBase)MemberwiseClone();
            clone.IsCustomized = false;
            return clone;
        }

        /// <summary>
        /// The public setter lets PrintItems.CopyFrom move a clone into another collection, while
        /// reading is limited to subclasses. Every setter below dereferences it, so it must be set
        /// before any value changes.
        /// </summary>
        public PrintItems Presenter { protected get; set; }

        /// <summary>
        /// Only this class and its subclasses can assign it; Load does so from the stored value.
        /// </summary>
        public Guid Id { get; protected set; }

        /// <summary>
        /// Marks an item as changed on this layout; CopyFrom keeps customized items instead of
        /// replacing them.
        /// </summary>
        public bool IsCustomized
        {
            get { return isCustomized; }
            set
            {
                if (isCustomized != value)
                {
                    isCustomized = value;
                    Presenter.SetModified();
                }
            }
        }

        public bool IsHidden
        {
            get { return isHidden; }
            set
            {
                if (isHidden != value)
                {
                    isHidden = value;
                    Presenter.SetModified();
                }
            }
        }


        public Position<Double> Position
        {
            get { return position; }
            set
            {
                if (position != value)
                {
                    position = value;
                    Presenter.SetModified();
                }
            }
        }

        public Double Rotation
        {
            get { return rotation; }
            set
            {
                // Equals is used instead of != so that NaN equals NaN, and assigning NaN a second
                // time does not report a change.
                if (!rotation.Equals(value))
                {
                    rotation = value;
                    Presenter.SetModified();
                }
            }
        }

        public Double Scaling
        {
            get { return scaling; }
            set
            {
                if (!scaling.Equals(value))
                {
                    scaling = value;
                    Presenter.SetModified();
                }
            }
        }

        /// <summary>
        /// Schema version -1 returns null, so nothing is written; versions other than 1 throw.
        /// Default values are left out: an empty Id, false flags, an empty position, and 0 for
        /// scaling and rotation. The version attribute is added only when something was written, so
        /// an item with all defaults yields null.
        /// </summary>
        public virtual YElement Save(IStorageSchema schema, YElement targetNode)
        {
            var version = schema[StorageDataIdentifier.dataset163];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    {
                        if (Id != System.Guid.Empty)
                            targetNode.SetAttributeValue("t0", Id);
                        if (isCustomized)
                            targetNode.SetAttributeValue("t1", isCustomized);
                        if (position != Phx.Components.Data.Position<double>.Empty)
                            targetNode.SetAttributeValue("t2", position);
                        if (!scaling.Equals(0))
                            targetNode.SetAttributeValue("t3", scaling);
                        if (!rotation.Equals(0))
                            targetNode.SetAttributeValue("t4", rotation);
                        if (isHidden)
                            targetNode.SetAttributeValue("t5", isHidden);
                        if (targetNode.HasAttributes)
                            targetNode.SetAttributeValue("v", version);
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version);
            }
            if (!targetNode.HasAttributes) return null;
            return targetNode;
        }

        /// <summary>
        /// Values are written into fields, bypassing the setters, so loading raises no SetModified.
        /// An Id attribute that cannot be parsed ends the load with false; when the attribute is
        /// absent, the item keeps the Guid from its constructor. Any other bad value is reported
        /// and skipped. An unsupported version is reported and still returns true.
        /// </summary>
        public virtual Boolean Load(YElement node)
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
                                case System.Xml.Linq.XmlKind.attribute250:
                                    string attribute250Value;
                                    System.Guid guid;
                                    if (!node.AttribIteratorValue(out attribute250Value) || !Guid.TryParse(attribute250Value, out guid)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, true); return false; }
                                    Id = guid;
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute260:
                                    if (!node.AttribIteratorValue(out isCustomized)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, true); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute261:
                                    string attribute261Value;
                                    if (!node.AttribIteratorValue(out attribute261Value) || !Components.Data.Position<double>.TryParse(attribute261Value, out position)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, true); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute265:
                                    if (!node.AttribIteratorValue(out scaling)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, true); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute267:
                                    if (!node.AttribIteratorValue(out rotation)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, true); continue; }
                                    continue;
                                case System.Xml.Linq.XmlKind.attribute268:
                                    if (!node.AttribIteratorValue(out isHidden)) { FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, true); continue; }
                                    continue;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribute, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                default:
                    FileReportWriter.AddError("TableItemBase", "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Scales only the position; for example, (10, 20) with xScale 0.5 and yScale 2 becomes (5,
        /// 40). Scaling and rotation stay as they are. Going through the setter marks the owner
        /// modified when the point actually moves.
        /// </summary>
        public virtual void Scale(double xScale, double yScale)
        {
            this.Position = new Position<double>(this.Position.X * xScale, this.Position.Y * yScale);
        }

        #endregion
    }
}
