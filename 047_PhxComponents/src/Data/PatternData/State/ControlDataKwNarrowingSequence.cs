/*
 * Carries a narrowing-sequence instruction as one enum-valued control-data entry. The flags isAuto
 * and isTransparent from ControlDataBase can stand in for a concrete value. While either flag is
 * set, KwNarrowingSequenceInstruction gives null, and SetKwNarrowingSequenceInstruction stores a
 * value and clears both flags. Save writes the instruction as c0 under the dataset113 schema
 * version; Load reads it back with b0 and b1, and Parse reads it from an enum name. GetWriteable
 * decides whether a caller edits this object or the PhxClone result, depending on IsUndoAbility.
 */
using Phx;
using Phx.Components.Data.PatternData;
using System;
using System.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State {
    class ControlDataKwNarrowingSequence : ControlDataBase, IControlDataKwNarrowingSequenceRw {

        #region Fields

        /// <summary>
        /// Survives while the entry is auto or transparent; the property simply reports null then.
        /// </summary>
        private IControlDataEnums.KwNarrowingSequence kwNarrowingSequenceInstruction;

        #endregion

        #region Construction

        public ControlDataKwNarrowingSequence() {
        }

        /// <summary>
        /// Passes false to the base and stores the given instruction as is.
        /// </summary>
        public ControlDataKwNarrowingSequence(IControlDataEnums.KwNarrowingSequence kwNarrowingSequenceInstruction) : base(false) {
            this.kwNarrowingSequenceInstruction = kwNarrowingSequenceInstruction;
        }

        /// <summary>
        /// A set IsUndoAbility redirects edits to the PhxClone result cast to the writable
        /// interface; otherwise this object is returned.
        /// </summary>
        public IControlDataKwNarrowingSequenceRw GetWriteable() {
            if (IsUndoAbility)
                return (IControlDataKwNarrowingSequenceRw)PhxClone();
            return this;
        }

        #endregion

        #region Properties

        public override ControlDataKind Kind => ControlDataKind.KwNarrowingSequence;

        #endregion

        #region Access methods

        public override void Reset() {
            // Goes back to Unknown without changing isAuto or isTransparent, so a flagged entry
            // still reads as null afterwards.
            kwNarrowingSequenceInstruction = IControlDataEnums.KwNarrowingSequence.Unknown;
        }

        /// <summary>
        /// With isTransparent set this is null whatever the stored instruction; with both flags
        /// clear it is that instruction.
        /// </summary>
        public IControlDataEnums.KwNarrowingSequence? KwNarrowingSequenceInstruction
            => isAuto || isTransparent ? null : (IControlDataEnums.KwNarrowingSequence?)kwNarrowingSequenceInstruction;

        public void SetKwNarrowingSequenceInstruction(IControlDataEnums.KwNarrowingSequence value) {
            // An unchanged value with a flag set still runs the body, which turns an auto or
            // transparent entry concrete; with no flag set and an equal value the call does
            // nothing.
            if (kwNarrowingSequenceInstruction != value || isAuto || isTransparent) {
                kwNarrowingSequenceInstruction = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// The dataset113 version decides the format: -1 gives null with nothing written, 1 writes
        /// the base part and c0, and any other number throws VersionNotFoundException naming the
        /// type and number.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode) {
            int version = schema[StorageDataIdentifier.dataset113];
            switch (version) {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                if (!isAuto && !isTransparent)
                    targetNode.SetAttributeValue("c0", kwNarrowingSequenceInstruction);
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // The node is returned only when HasElementsOrAttributesExceptV is true; otherwise the
            // result is null.
            if (!targetNode.HasElementsOrAttributesExceptV)
                return null;
            return targetNode;
        }

        #endregion

        #region Load, Parse

        /// <summary>
        /// Version -1 logs WrongNode and returns false; an unknown version logs InvalidValue and
        /// returns true with the fields unchanged; version 1 reads the attributes.
        /// </summary>
        public override bool Load(YElement node) {
            int version = node.VersionAttribute();
            switch (version) {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                // Missing attributes leave their fields untouched; listed metadata attributes pass
                // silently, and anything else adds a ValueIgnored warning without stopping the
                // loop.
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
                        // Fails when the string cannot be read or Enum.TryParse rejects it;
                        // Enum.TryParse is case-sensitive, so "unknown" does not match Unknown.
                        // Either failure logs InvalidValue, and the loop continues.
                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out kwNarrowingSequenceInstruction))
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
            // Parse("Unknown") succeeds; an unrecognised name returns false and leaves the field
            // at the enum's default value.
            return Enum.TryParse(text, out kwNarrowingSequenceInstruction);
        }

        #endregion

        #region IsEqual

        /// <summary>
        /// BaseIsEqual answers first; the instructions are compared only when it returns
        /// CheckForDetails.
        /// </summary>
        internal override bool IsEqual(ControlDataBase other) {
            var test = ControlDataBase.BaseIsEqual(this, other);
            if (test != CompareResult.CheckForDetails)
                return test == CompareResult.Equal;

            // Requires other to be a ControlDataKwNarrowingSequence; a different class throws
            // InvalidCastException here.
            ControlDataKwNarrowingSequence o = (ControlDataKwNarrowingSequence)other;
            return (kwNarrowingSequenceInstruction == o.kwNarrowingSequenceInstruction);
        }

        #endregion

    }

}
