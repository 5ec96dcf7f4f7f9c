/*
 * Stores a knitting-system instruction as an enum-valued control-data entry that can also be
 * marked auto or transparent through the flags inherited from ControlDataBase. The nullable
 * KnittingSystemInstruction property hides the stored enum whenever either flag is set, and
 * SetKnittingSystemInstruction makes the entry concrete again. Save emits the enum as c0 under the
 * dataset111 schema version. Load restores c0 together with the b0 and b1 flags from a version-1
 * node. Parse fills the enum from its text name. GetWriteable decides whether edits go to this
 * object or to the PhxClone result, depending on IsUndoAbility.
 */
using Phx;
using Phx.Components.Data.PatternData;
using System;
using System.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State {
    class ControlDataKnittingSystem : ControlDataBase, IControlDataKnittingSystemRw {

        #region Fields

        /// <summary>
        /// The enum stays stored while the entry is auto or transparent; only the property hides
        /// it.
        /// </summary>
        private IControlDataEnums.KnittingSystem knittingSystemInstruction;

        #endregion

        #region Construction

        public ControlDataKnittingSystem() {
        }

        /// <summary>
        /// Passes false to the base and stores the given instruction directly, without touching the
        /// flags.
        /// </summary>
        public ControlDataKnittingSystem(IControlDataEnums.KnittingSystem knittingSystemInstruction) : base(false) {
            this.knittingSystemInstruction = knittingSystemInstruction;
        }

        /// <summary>
        /// Callers edit through the returned interface; under IsUndoAbility that is the PhxClone
        /// result rather than this object.
        /// </summary>
        public IControlDataKnittingSystemRw GetWriteable() {
            if (IsUndoAbility)
                return (IControlDataKnittingSystemRw)PhxClone();
            return this;
        }

        #endregion

        #region Properties

        public override ControlDataKind Kind => ControlDataKind.KnittingSystem;

        #endregion

        #region Access methods

        public override void Reset() {
            // Sets the instruction back to None and leaves isAuto and isTransparent as they are.
            knittingSystemInstruction = IControlDataEnums.KnittingSystem.None;
        }

        /// <summary>
        /// Gives null for auto or transparent entries; only with both flags clear does the stored
        /// enum come through.
        /// </summary>
        public IControlDataEnums.KnittingSystem? KnittingSystemInstruction
            => isAuto || isTransparent ? null : (IControlDataEnums.KnittingSystem?)knittingSystemInstruction;

        public void SetKnittingSystemInstruction(IControlDataEnums.KnittingSystem value) {
            // A call with the value already stored still proceeds while either flag is set, so the
            // entry becomes concrete; with both flags clear and an equal value it does nothing.
            if (knittingSystemInstruction != value || isAuto || isTransparent) {
                knittingSystemInstruction = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Version -1 for dataset111 means nothing is written and null is returned; version 1
        /// writes the base part first and then c0; any other version throws
        /// VersionNotFoundException with the type name and number.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode) {
            int version = schema[StorageDataIdentifier.dataset111];
            switch (version) {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                if (!isAuto && !isTransparent)
                    targetNode.SetAttributeValue("c0", knittingSystemInstruction);
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // A node that fails HasElementsOrAttributesExceptV is not returned, so the caller gets
            // null.
            if (!targetNode.HasElementsOrAttributesExceptV)
                return null;
            return targetNode;
        }

        #endregion

        #region Load, Parse

        /// <summary>
        /// Version -1 logs a WrongNode error and returns false; an unknown version logs
        /// InvalidValue and returns true with no fields read; version 1 walks the attributes.
        /// </summary>
        public override bool Load(YElement node) {
            int version = node.VersionAttribute();
            switch (version) {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                for (XmlKind attrKind = node.AttribIteratorXmlKindFirst(); attrKind != XmlKind.EndOfList; attrKind = node.AttribIteratorXmlKindNext())
                    switch (attrKind) {
                    // Unknown attributes only add a ValueIgnored warning and do not stop loading;
                    // the listed metadata attributes are passed over without a message.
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
                        // Both reading the string and Enum.TryParse must succeed; if either fails
                        // an InvalidValue error is logged and the loop carries on. Enum.TryParse
                        // is case-sensitive here, so "none" does not match None.
                        if (!node.AttribIteratorValue(out value) || !Enum.TryParse(value, out knittingSystemInstruction))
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
            // Enum.TryParse also accepts a numeric string such as "1". On failure it returns false
            // and sets the field to the enum's default value.
            return Enum.TryParse(text, out knittingSystemInstruction);
        }

        #endregion

        #region IsEqual

        /// <summary>
        /// The stored enum is compared only after BaseIsEqual returns CheckForDetails; any other
        /// result decides equality on its own.
        /// </summary>
        internal override bool IsEqual(ControlDataBase other) {
            var test = ControlDataBase.BaseIsEqual(this, other);
            if (test != CompareResult.CheckForDetails)
                return test == CompareResult.Equal;

            // The cast requires other to be a ControlDataKnittingSystem; a different class throws
            // InvalidCastException.
            ControlDataKnittingSystem o = (ControlDataKnittingSystem)other;
            return (knittingSystemInstruction == o.knittingSystemInstruction);
        }

        #endregion

    }

}
