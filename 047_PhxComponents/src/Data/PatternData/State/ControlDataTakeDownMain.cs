/*
 * Holds a take-down main instruction together with one 16-bit number as a pattern state entry;
 * callers read that number either as a plain value or as a Key16. The instruction getter and both
 * number getters return null while the inherited auto or transparent flag is set, and each setter
 * clears both flags. Save writes the instruction as c0 and the number as c1 for explicit entries
 * only. Load reads them back with the flags and reports bad attributes to the file report. Parse
 * takes a comma-separated text: the first part is the number, and an optional second part is the
 * instruction name.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State
{
    internal class ControlDataTakeDownMain : ControlDataBase, IControlDataTakeDownMain, IControlDataTakeDownMainRw
    {
        #region Fields

        private IControlDataEnums.TakeDownMain takeDownMainInstruction;
        /// <summary>
        /// One ushort backs both Value and Key, and SetKeyOrValue is the only setter for it, so the
        /// two views show the same bits: 7 reads as Value 7 and as (Key16)7.
        /// </summary>
        private ushort value;

        #endregion

        #region Constructors

        public ControlDataTakeDownMain()
            : base()
        {
        }

        /// <summary>
        /// Sets only the instruction; the number starts at zero, and the base constructor receives
        /// false.
        /// </summary>
        public ControlDataTakeDownMain(IControlDataEnums.TakeDownMain takeDownMainInstruction)
            : base(false)
        {
            this.takeDownMainInstruction = takeDownMainInstruction;
        }

        #endregion

        #region Methods

        public IControlDataTakeDownMainRw GetWriteable()
        {
            // With IsUndoAbility set the caller gets the object PhxClone returns; otherwise edits
            // through the result go straight to this instance.
            return IsUndoAbility ? (IControlDataTakeDownMainRw)PhxClone() : this;
        }
        #endregion

        #region Overrides

        public override ControlDataKind Kind
        {
            get
            {
                return ControlDataKind.TakeDownMain;
            }
        }

        public override void Reset()
        {
            // Clears both the instruction and the number; the auto and transparent flags are left
            // as they are.
            this.takeDownMainInstruction = default(IControlDataEnums.TakeDownMain);
            this.value = 0;
        }

        public IControlDataEnums.TakeDownMain? TakeDownMainInstruction
        {
            get
            {
                return this.isAuto || this.isTransparent ? null : new IControlDataEnums.TakeDownMain?(this.takeDownMainInstruction);
            }
        }
        public void SetTakeDownMainInstruction(IControlDataEnums.TakeDownMain newValue)
        {
            // Writing the same instruction to an auto or transparent entry still takes this
            // branch, clears both flags and makes the stored values visible through the getters.
            if (this.takeDownMainInstruction != newValue || this.isAuto || this.isTransparent)
            {
                this.takeDownMainInstruction = newValue;
                this.isAuto = false;
                this.isTransparent = false;
            }
        }

        public ushort? Value
        {
            get
            {
                // Null when either flag is set; otherwise the raw stored number.
                return this.isAuto || this.isTransparent || false /* this.takeDownMainInstruction == IControlDataEnums.TakeDownMain.Key: other version, no such member here */ ? null : new ushort?(this.value);
            }
        }

        public Key16? Key
        {
            get
            {
                // Gives the same stored number as Value, cast to Key16, and is null under the same
                // flags.
                return this.isAuto || this.isTransparent || false /* this.takeDownMainInstruction == IControlDataEnums.TakeDownMain.Value: other version, no such member here */ ? null : new Key16?((Key16)this.value);
            }
        }

        public void SetKeyOrValue(ushort keyOrValue)
        {
            // As with the instruction setter, writing an unchanged number to an auto or
            // transparent entry still makes the entry explicit, which also exposes the current
            // instruction.
            if (this.value != keyOrValue || this.isAuto || this.isTransparent)
            {
                this.value = keyOrValue;
                this.isAuto = false;
                this.isTransparent = false;
            }
        }

        public override string ToString()
        {
            // Uses the nullable properties, so an auto or transparent entry prints empty
            // Instruction, Key and Value parts.
            return $"ControlDataTakeDownMain: A:{this.IsAuto} T:{this.IsTransparent} Instruction:{this.TakeDownMainInstruction} Key:{this.Key} Value:{this.Value}";
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Version -1 saves nothing and returns null, 1 writes the fields, and any other
            // version throws VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset146];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    this.Save(version, targetNode);
                    if (!this.isAuto && !this.isTransparent)
                    {
                        targetNode.SetAttributeValue("c0", this.takeDownMainInstruction);
                        // The ushort is written as an int, so c1 holds a number from 0 to 65535.
                        targetNode.SetAttributeValue("c1", (int)this.value);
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
            // -1 is treated as a wrong node and returns false; an unknown version is logged, reads
            // no fields and still returns true.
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
                            case XmlKind.TakeDownMain_takeDownMainInstruction:
                                // When the text is read but does not parse, Enum.TryParse leaves
                                // the field at the enum default; both failures are reported as
                                // invalid values.
                                if (node.AttribIteratorValue(out string text) && Enum.TryParse<IControlDataEnums.TakeDownMain>(text, out this.takeDownMainInstruction))
                                    break;
                                PatternData.FileReportWriter.AddError(node.Name.LocalName, key, PatternData.FileReport.ErrorType.InvalidValue);
                                break;
                            case XmlKind.TakeDownMain_value:
                                // A number that does not read as a ushort, such as one above
                                // 65535, is reported as invalid.
                                if (!node.AttribIteratorValue(out this.value))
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
                                // Unknown attribute kinds are only warned about and do not change
                                // any field.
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
            // Example: "12,X" sets the number to 12 and then parses X as the instruction name,
            // case-sensitively; "12" alone leaves the instruction untouched, and any parts after
            // the second are ignored.
            string[] splittedValue = text.Split(",".ToCharArray());
            // ushort.TryParse stores 0 when it fails, for "70000" or "-1", so a false return here
            // still changes the number.
            if (!ushort.TryParse(splittedValue[0], out this.value))
                return false;

            // The number is already stored when this runs, so a bad instruction name returns false
            // with the new number kept and the instruction at its enum default.
            if (splittedValue.Length > 1 && !Enum.TryParse(splittedValue[1], false, out this.takeDownMainInstruction))
                return false;

            return true;
        }

        #endregion

        #region Internal Methods
        internal override bool IsEqual(ControlDataBase other)
        {
            CompareResult baseResult = BaseIsEqual(this, other);
            if (baseResult != CompareResult.CheckForDetails)
                return baseResult == CompareResult.Equal;

            // Both the instruction and the number must match, even while the flags hide them from
            // the getters.
            return
                this.takeDownMainInstruction == ((ControlDataTakeDownMain)other).takeDownMainInstruction &&
                this.value == ((ControlDataTakeDownMain)other).value;
        }

        #endregion
    }
}
