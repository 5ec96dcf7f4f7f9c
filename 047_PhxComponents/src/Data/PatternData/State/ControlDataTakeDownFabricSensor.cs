/*
 * Holds one take-down fabric sensor instruction as a pattern state entry and moves it between
 * memory, a schema-versioned attribute node and plain text. Reads go through a nullable property
 * that hides the stored value while the inherited auto or transparent flag is set. The setter
 * clears both flags, so an explicit value takes over. Save writes the instruction as attribute c0
 * only for explicit entries. Load reads it back together with the two flags and reports bad values
 * to the file report instead of stopping. GetWriteable hands out the object from PhxClone instead
 * of this one when IsUndoAbility is set.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    internal class ControlDataTakeDownFabricSensor : ControlDataBase, IControlDataTakeDownFabricSensor, IControlDataTakeDownFabricSensorRw
    {
        #region Fields

        /// <summary>
        /// The stored instruction is kept even while the entry is auto or transparent; the getter
        /// only hides it, and IsEqual still compares it.
        /// </summary>
        private IControlDataEnums.TakeDownFabricSensor takeDownFabricSensorInstruction;

        #endregion

        #region Constructors

        public ControlDataTakeDownFabricSensor()
            : base()
        {
        }

        /// <summary>
        /// Builds an entry with the given instruction and passes false to the base constructor,
        /// which the parameterless form does not do.
        /// </summary>
        public ControlDataTakeDownFabricSensor(IControlDataEnums.TakeDownFabricSensor takeDownFabricSensorInstruction)
            : base(false)
        {
            this.takeDownFabricSensorInstruction = takeDownFabricSensorInstruction;
        }

        #endregion

        #region Methods

        public IControlDataTakeDownFabricSensorRw GetWriteable()
        {
            // With IsUndoAbility set the caller gets the object PhxClone returns rather than this
            // instance; without it, writes through the result change this instance directly.
            return IsUndoAbility ? (IControlDataTakeDownFabricSensorRw)PhxClone() : (IControlDataTakeDownFabricSensorRw)this;
        }

        #endregion

        #region Overrides

        public override ControlDataKind Kind
        {
            get
            {
                return ControlDataKind.TakeDownFabricSensor;
            }
        }

        public override void Reset()
        {
            // Restores only the instruction, to the enum's default; the auto and transparent flags
            // are not touched here.
            this.takeDownFabricSensorInstruction = default(IControlDataEnums.TakeDownFabricSensor);
        }

        public IControlDataEnums.TakeDownFabricSensor? TakeDownFabricSensorInstruction
        {
            get
            {
                // Null whenever either flag is set, whatever value is stored; an explicit entry
                // yields its stored value.
                return this.isAuto || this.isTransparent ? null : new IControlDataEnums.TakeDownFabricSensor?(this.takeDownFabricSensorInstruction);
            }
        }
        public void SetTakeDownFabricSensorInstruction(IControlDataEnums.TakeDownFabricSensor value)
        {
            // Also writes when the value is unchanged but a flag is set: for an auto entry already
            // storing the same value, the call still clears isAuto, and the getter then returns
            // that value instead of null.
            if (this.takeDownFabricSensorInstruction != value || this.isAuto || this.isTransparent)
            {
                this.takeDownFabricSensorInstruction = value;
                this.isAuto = false;
                this.isTransparent = false;
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema picks the format version: -1 means this kind is not saved and yields
            // null, 1 is the only version written, and any other number throws.
            int version = schema[StorageDataIdentifier.dataset145];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    // Writes the base part of the node first, then the instruction as c0 only for
                    // explicit entries, so an auto or transparent entry keeps just what the base
                    // wrote.
                    this.Save(version, targetNode);
                    if (!this.isAuto && !this.isTransparent)
                        targetNode.SetAttributeValue("c0", this.takeDownFabricSensorInstruction);
                    break;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            // The node is handed back only when HasElementsOrAttributesExceptV reports content;
            // otherwise the result is null.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            // -1 from VersionAttribute is reported as a wrong node and is the only case that
            // returns false; an unknown version is logged but still returns true with no fields
            // read.
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), PatternData.FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    // Walks the attributes by kind until the iterator yields -1; fields with no
                    // attribute in the node keep whatever value they had before the call.
                    for (XmlKind key = node.AttribIteratorXmlKindFirst(); (int)key != -1; key = node.AttribIteratorXmlKindNext())
                    {
                        switch (key)
                        {
                            // Version and other base attributes are passed over here.
                            case XmlKind.Versioned_version:
                            case XmlKind.Versioned_attribute2:
                            case XmlKind.Versioned_attribute3:
                            case XmlKind.Versioned_attribute4:
                            case XmlKind.Versioned_attribute5:
                            case XmlKind.Versioned_attribute6:
                            case XmlKind.Versioned_attribute7:
                            case XmlKind.Versioned_attribute8:
                            case XmlKind.Versioned_attribute9:
                            case XmlKind.Versioned_extension:
                                break;
                            case XmlKind.TakeDownFabricSensor_takeDownFabricSensorInstruction:
                                // When the text is read but does not parse, Enum.TryParse leaves
                                // the field at the enum's default; either kind of failure is
                                // reported as an invalid value for this key.
                                if (node.AttribIteratorValue(out string text) && Enum.TryParse<IControlDataEnums.TakeDownFabricSensor>(text, out this.takeDownFabricSensorInstruction))
                                    break;
                                PatternData.FileReportWriter.AddError(node.Name.LocalName, key, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.Versioned_isAuto:
                                // A flag that fails to read is reported under the node name rather
                                // than under the attribute key.
                                if (!node.AttribIteratorValue(out this.isAuto))
                                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.Versioned_isTransparent:
                                if (!node.AttribIteratorValue(out this.isTransparent))
                                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                // Unknown attribute kinds do not change the state and are only
                                // noted as ignored-value warnings.
                                PatternData.FileReportWriter.AddWarning(node.Name.LocalName, key, PatternData.FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    PatternData.FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", PatternData.FileReport.ErrorType.InvalidValue);
                    break;
            }

            return true;
        }

        public override bool Parse(string text)
        {
            // The plain-text form is just the instruction; on failure the field is left at the
            // enum's default and false is returned, while the flags stay as they were.
            return Enum.TryParse<IControlDataEnums.TakeDownFabricSensor>(text, out this.takeDownFabricSensorInstruction);
        }

        #endregion

        #region Internal Methods

        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult baseResult = ControlDataBase.BaseIsEqual(this, other);
            if (baseResult != CompareResult.CheckForDetails)
                return baseResult == CompareResult.Equal;

            // Reached only when the base comparison returns CheckForDetails; then the stored
            // instructions decide, whether or not a flag currently hides them.
            return this.takeDownFabricSensorInstruction == ((ControlDataTakeDownFabricSensor)other).takeDownFabricSensorInstruction;
        }

        #endregion
    }
}
