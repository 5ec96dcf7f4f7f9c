/*
 * Holds a take-down main open instruction plus a closing delay of 0 to 255 as a pattern state
 * entry. Both values sit behind nullable getters that return null while the inherited auto or
 * transparent flag is set, and either setter makes the entry explicit again. Save writes c0 and c1
 * only for explicit entries. Load reads them with the flags and turns a stored OpenAndClose text
 * that fails to parse as an instruction into an auto entry. Parse reads a comma-separated
 * instruction and optional delay.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    internal class ControlDataTakeDownMainOpen : ControlDataBase, IControlDataTakeDownMainOpen, IControlDataTakeDownMainOpenRw
    {
        #region Fields

        /// <summary>
        /// The stored instruction stays in place while a flag hides it, and IsEqual compares it
        /// anyway.
        /// </summary>
        private IControlDataEnums.TakeDownMainOpen takeDownMainOpenInstruction;

        /// <summary>
        /// The byte type limits the delay to 0 to 255; Save widens it to int for c1, and Load reads
        /// it back as a byte.
        /// </summary>
        private byte closingDelayTime;
        #endregion

        #region Constructors

        public ControlDataTakeDownMainOpen()
            : base()
        {
        }

        /// <summary>
        /// Sets only the instruction; the delay starts at zero, and the base constructor receives
        /// false.
        /// </summary>
        public ControlDataTakeDownMainOpen(IControlDataEnums.TakeDownMainOpen value)
            : base(false)
        {
            this.takeDownMainOpenInstruction = value;
        }

        #endregion

        #region Methods

        public IControlDataTakeDownMainOpenRw GetWriteable()
        {
            // With IsUndoAbility set the caller gets the object PhxClone returns; otherwise edits
            // go to this instance.
            return IsUndoAbility ? (IControlDataTakeDownMainOpenRw)PhxClone() : this;
        }

        #endregion

        #region Overrides

        public override ControlDataKind Kind
        {
            get
            {
                return ControlDataKind.TakeDownMainOpen;
            }
        }

        public override void Reset()
        {
            // Clears the instruction and the delay but not the auto and transparent flags.
            this.takeDownMainOpenInstruction = default(IControlDataEnums.TakeDownMainOpen);
            this.closingDelayTime = 0;
        }

        public IControlDataEnums.TakeDownMainOpen? TakeDownMainOpenInstruction
        {
            get
            {
                // Null while either flag is set; otherwise the stored instruction.
                return this.isAuto || this.isTransparent ? null : new IControlDataEnums.TakeDownMainOpen?(this.takeDownMainOpenInstruction);
            }
        }
        public void SetTakeDownMainOpenInstruction(IControlDataEnums.TakeDownMainOpen value)
        {
            // An unchanged instruction on an auto or transparent entry still passes this test, so
            // the call clears both flags and exposes the stored delay as well.
            if (this.takeDownMainOpenInstruction != value || this.isAuto || this.isTransparent)
            {
                this.takeDownMainOpenInstruction = value;
                this.isAuto = false;
                this.isTransparent = false;
            }
        }

        public byte? ClosingDelayTime
        {
            get
            {
                // Hidden under the same flags as the instruction, so both getters are null
                // together or set together.
                return this.isAuto || this.isTransparent ? null : new byte?(this.closingDelayTime);
            }

        }

        public void SetClosingDelayTime(byte value)
        {
            // Setting the delay also makes the whole entry explicit: on an auto entry,
            // SetClosingDelayTime(10) clears isAuto, and the instruction getter then returns the
            // stored instruction too.
            if (this.closingDelayTime != value || this.isAuto || this.isTransparent)
            {
                this.closingDelayTime = value;
                this.isAuto = false;
                this.isTransparent = false;
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Version -1 saves nothing and returns null, 1 writes the fields, and any other
            // version throws VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset147];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    this.Save(version, targetNode);
                    if (!this.isAuto && !this.isTransparent)
                    {
                        targetNode.SetAttributeValue("c0", this.takeDownMainOpenInstruction);
                        // The delay is widened to int before it is written, so c1 holds a number
                        // from 0 to 255.
                        targetNode.SetAttributeValue("c1", (int)this.closingDelayTime);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            // The node is returned only when HasElementsOrAttributesExceptV reports content;
            // otherwise the result is null.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            // -1 means a wrong node and returns false; an unknown version is logged and reads
            // nothing, yet still returns true.
            int version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), PatternData.FileReport.ErrorType.WrongNode, true);
                    return false;
                case 1:
                    for (XmlKind key = node.AttribIteratorXmlKindFirst(); (int)key != -1; key = node.AttribIteratorXmlKindNext())
                    {
                        switch (key)
                        {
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
                            case XmlKind.TakeDownMainOpen_takeDownMainOpenInstruction:
                                // A failed Enum.TryParse leaves the field at the enum default
                                // before the fallback below is checked.
                                if (node.AttribIteratorValue(out string text) && Enum.TryParse<IControlDataEnums.TakeDownMainOpen>(text, out this.takeDownMainOpenInstruction))
                                    break;
                                // The text OpenAndClose does not parse as an instruction here, so
                                // it marks the entry auto without an error; an isAuto attribute
                                // read later in the loop can still overwrite that flag.
                                if (text == "OpenAndClose") { isAuto = true; break; }

                                PatternData.FileReportWriter.AddError(node.Name.LocalName, key, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.TakeDownMainOpen_closingDelayTime:
                                // A delay that does not read as a byte is reported as invalid.
                                if (!node.AttribIteratorValue(out this.closingDelayTime))
                                    PatternData.FileReportWriter.AddError(node.Name.LocalName, key, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.Versioned_isAuto:
                                if (!node.AttribIteratorValue(out this.isAuto))
                                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.Versioned_isTransparent:
                                if (!node.AttribIteratorValue(out this.isTransparent))
                                    PatternData.FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            default:
                                // Unknown attribute kinds only produce a warning and leave the
                                // state unchanged.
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
            string[] splittedValue = text.Split(",".ToCharArray());
            // Example: a valid name followed by ",30" stores that instruction and a delay of 30;
            // the name alone keeps the current delay; any parts after the second are ignored.
            if (!Enum.TryParse<IControlDataEnums.TakeDownMainOpen>(splittedValue[0], out var instruction))
                return false;

            // A delay outside 0 to 255 fails the parse; a failed parse changes neither field.
            byte delay = this.closingDelayTime;
            if (splittedValue.Length > 1 && !byte.TryParse(splittedValue[1], out delay))
                return false;

            this.takeDownMainOpenInstruction = instruction;
            this.closingDelayTime = delay;
            return true;
        }
        #endregion

        #region Internal Methods

        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult baseResult = ControlDataBase.BaseIsEqual(this, other);
            if (baseResult != CompareResult.CheckForDetails)
                return baseResult == CompareResult.Equal;

            // Equal only when both the instruction and the delay match, even if a flag hides them
            // from the getters.
            return
                this.takeDownMainOpenInstruction == ((ControlDataTakeDownMainOpen)other).takeDownMainOpenInstruction &&
                this.closingDelayTime == ((ControlDataTakeDownMainOpen)other).closingDelayTime;
        }

        #endregion
    }
}
