/*
 * Stores a structure-transfer-sequence instruction as one enum-valued control-data entry that can
 * also be auto or transparent through ControlDataBase flags.
 * KwStructureTransferSequenceInstruction exposes the enum only while both flags are clear.
 * SetKwStructureTransferSequenceInstruction writes a concrete value and clears them. Save reads
 * the dataset113 schema version and writes c0 for concrete entries. Load restores c0, b0 and b1
 * from a version-1 node, and Parse takes an enum name. Edits are expected to go through
 * GetWriteable, which returns the PhxClone result while IsUndoAbility is set.
 */
using Phx;
using Phx.Components.Data.PatternData;
using System;
using System.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State {
    class ControlDataKwStructureTransferSequence : ControlDataBase, IControlDataKwStructureTransferSequenceRw {

        #region Fields

        /// <summary>
        /// Kept as is while the entry is auto or transparent; only the property reports null in
        /// that state.
        /// </summary>
        private IControlDataEnums.KwStructureTransferSequence kwStructureTransferSequenceInstruction;

        #endregion

        #region Construction

        public ControlDataKwStructureTransferSequence() {
        }

        /// <summary>
        /// Passes false to the base and stores the given instruction without changing any flag.
        /// </summary>
        public ControlDataKwStructureTransferSequence(IControlDataEnums.KwStructureTransferSequence value) : base(false) {
            kwStructureTransferSequenceInstruction = value;
        }

        /// <summary>
        /// Returns the PhxClone result as the writable interface when IsUndoAbility is set, so
        /// edits go to that object; otherwise edits go to this instance.
        /// </summary>
        public IControlDataKwStructureTransferSequenceRw GetWriteable() {
            if (IsUndoAbility)
                return (IControlDataKwStructureTransferSequenceRw)PhxClone();
            return this;
        }

        #endregion

        #region Properties

        public override ControlDataKind Kind => ControlDataKind.KwStructureTransferSequence;

        #endregion

        #region Access methods

        public override void Reset() {
            // Returns the instruction to Unknown; isAuto and isTransparent keep their values, so
            // an auto entry still reads as null.
            kwStructureTransferSequenceInstruction = IControlDataEnums.KwStructureTransferSequence.Unknown;
        }

        /// <summary>
        /// Example: isAuto false, isTransparent false and a stored Unknown give Unknown; setting
        /// isAuto on the same entry gives null.
        /// </summary>
        public IControlDataEnums.KwStructureTransferSequence? KwStructureTransferSequenceInstruction
            => isAuto || isTransparent ? null : (IControlDataEnums.KwStructureTransferSequence?)kwStructureTransferSequenceInstruction;

        public void SetKwStructureTransferSequenceInstruction(IControlDataEnums.KwStructureTransferSequence value) {
            // The body also runs for an equal value while a flag is set, which is how a caller
            // makes an auto or transparent entry concrete without changing its instruction.
            if (kwStructureTransferSequenceInstruction != value || isAuto || isTransparent) {
                kwStructureTransferSequenceInstruction = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Version -1 from the schema means no output and a null result; version 1 writes the base
        /// part and then c0; any other version throws VersionNotFoundException carrying the type
        /// name and version.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode) {
            int version = schema[StorageDataIdentifier.dataset113];
            switch (version) {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                // An auto or transparent entry gets no c0, in line with the property returning
                // null for it.
                if (!isAuto && !isTransparent)
                    targetNode.SetAttributeValue("c0", kwStructureTransferSequenceInstruction);
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // If HasElementsOrAttributesExceptV is false the filled node is discarded and null
            // goes back to the caller.
            if (!targetNode.HasElementsOrAttributesExceptV)
                return null;
            return targetNode;
        }

        #endregion

        #region Load, Parse

        /// <summary>
        /// A node without a version is reported as WrongNode and refused with false; an unsupported
        /// version is reported but answered with true, reading nothing.
        /// </summary>
        public override bool Load(YElement node) {
            int version = node.VersionAttribute();
            switch (version) {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                // Fields are not reset first, so any attribute missing from the node keeps the
                // current value; unknown attributes give a ValueIgnored warning and reading goes
                // on.
                for (XmlKind attrKind = node.AttribIteratorXmlKindFirst(); attrKind != XmlKind.EndOfList; attrKind = node.AttribIteratorXmlKindNext())
                    switch (attrKind) {
                    default: FileReportWriter.AddWarning(node.Name.LocalName, attrKind, FileReport.WarningType.ValueIgnored); break;
                    case XmlKind.Comment: break;
                    case XmlKind.ExportVersionAttribute: break;
                    case XmlKind.RuleNameAttribute: break;
                    case XmlKind.UnitAttribute: break;
                    case XmlKind.RepeatOriginXAttribute: break;
                    case XmlKind.RepeatOriginYAttribute: break;
                    case XmlKind.RepeatOffsetXAttribute: break;
                    case XmlKind.RepeatOffsetYAttribute: break;
                    case XmlKind.VersionAttribute: break;
                    case XmlKind.UserMemoAttribute: break;
                    case XmlKind.c0: {
                        string value;
                        // Reading the string and parsing it as an enum name must both succeed;
                        // otherwise an InvalidValue error is logged for c0 and the next attribute
                        // is read.
                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out kwStructureTransferSequenceInstruction))
                            FileReportWriter.AddError(node.Name.LocalName, attrKind, FileReport.ErrorType.InvalidValue, false);
                    }
                    break;
                    case XmlKind.b0: {
                        if (!node.AttribIteratorValue(out isAuto))
                            FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                    }
                    break;
                    case XmlKind.b1: {
                        if (!node.AttribIteratorValue(out isTransparent))
                            FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                    }
                    break;
                    }
                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                break;
            }

            return true;
        }

        public override bool Parse(string text) {
            // Enum.TryParse matches names case-sensitively and also accepts numeric strings; when
            // it fails the field is set to the enum's default value and false is returned.
            return Enum.TryParse(text, out kwStructureTransferSequenceInstruction);
        }

        #endregion

        #region IsEqual

        /// <summary>
        /// BaseIsEqual gives the answer unless it returns CheckForDetails, which is the only case
        /// where the instructions are compared.
        /// </summary>
        internal override bool IsEqual(ControlDataBase other) {
            var test = ControlDataBase.BaseIsEqual(this, other);
            if (test != CompareResult.CheckForDetails)
                return test == CompareResult.Equal;

            // other must be a ControlDataKwStructureTransferSequence for this cast; another class
            // throws InvalidCastException.
            ControlDataKwStructureTransferSequence o = (ControlDataKwStructureTransferSequence)other;
            return (kwStructureTransferSequenceInstruction == o.kwStructureTransferSequenceInstruction);
        }

        #endregion

    }

}
