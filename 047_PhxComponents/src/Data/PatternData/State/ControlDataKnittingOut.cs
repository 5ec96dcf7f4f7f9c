/*
 * Holds one on/off knitting-out setting as a control-data entry, layered over the isAuto and
 * isTransparent flags kept in ControlDataBase. IsKnittingOut reads the value and gives null while
 * either flag is set. SetIsKnittingOut stores a concrete value and clears both flags. Save writes
 * the value as attribute c0 only when it is concrete; Load reads c0, b0 and b1 back into the three
 * fields, and Parse fills the value from plain text. A caller that means to change an entry first
 * calls GetWriteable, which returns the PhxClone result whenever IsUndoAbility is set.
 */
using Phx;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System.Data;
using System.Collections.Concurrent;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data.PatternData.State {
    class ControlDataKnittingOut : ControlDataBase, IControlDataKnittingOutRw {

        #region Fields

        /// <summary>
        /// Left untouched while isAuto or isTransparent is set; the getter then reports null
        /// instead of this value.
        /// </summary>
        private bool isKnittingOut;

        #endregion

        #region Construction

        public ControlDataKnittingOut() {
        }

        /// <summary>
        /// Passes false to the base and stores the given flag; the parameterless constructor leaves
        /// the flag at false.
        /// </summary>
        public ControlDataKnittingOut(bool value) : base(false) {
            isKnittingOut = value;
        }

        /// <summary>
        /// With IsUndoAbility set, returns the PhxClone result cast to the writable interface;
        /// otherwise this instance itself is handed out for writing.
        /// </summary>
        public IControlDataKnittingOutRw GetWriteable() {
            if (IsUndoAbility)
                return (IControlDataKnittingOutRw)PhxClone();
            return this;
        }

        #endregion

        #region Properties

        public override ControlDataKind Kind => ControlDataKind.KnittingOut;

        #endregion

        #region Access methods

        public override void Reset() {
            isKnittingOut = false;
        }

        /// <summary>
        /// Null means no concrete value: isKnittingOut true with isAuto true yields null, while the
        /// same field with both flags false yields true.
        /// </summary>
        public bool? IsKnittingOut
            => isAuto || isTransparent ? null : (bool?)isKnittingOut;

        public void SetIsKnittingOut(bool value) {
            // Also runs when the value is unchanged but a flag is set, so SetIsKnittingOut(true)
            // on an auto entry already holding true still clears isAuto and makes the getter
            // return true.
            if (isKnittingOut != value || isAuto || isTransparent) {
                isKnittingOut = value;
                isAuto = false;
                isTransparent = false;
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// The schema version for dataset110 picks the format: -1 writes nothing and returns null,
        /// 1 writes the base part plus c0, and any other number throws VersionNotFoundException
        /// naming this type and the version.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode) {
            int version = schema[StorageDataIdentifier.dataset110];
            switch (version) {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                // c0 is skipped for auto or transparent entries, matching the getter, which has no
                // value to report in those states.
                if (!isAuto && !isTransparent)
                    targetNode.SetAttributeValue("c0", isKnittingOut);
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // When HasElementsOrAttributesExceptV is false the node is dropped and null is
            // returned instead.
            if (!targetNode.HasElementsOrAttributesExceptV)
                return null;
            return targetNode;
        }

        #endregion

        #region Load, Parse

        /// <summary>
        /// A missing version (-1) is reported as WrongNode and returns false; version 1 reads the
        /// attributes; any other version is reported as invalid but still returns true with the
        /// fields unchanged.
        /// </summary>
        public override bool Load(YElement node) {
            int version = node.VersionAttribute();
            switch (version) {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                // Nothing is reset before this loop, so a field whose attribute is absent keeps
                // its current value; listed metadata attributes pass silently and unknown ones
                // only add a ValueIgnored warning.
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
                        if (!node.AttribIteratorValue(out isKnittingOut))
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

        /// <summary>
        /// bool.TryParse ignores case and surrounding white space, so "TRUE" and " false " are
        /// accepted; on failure it returns false and also sets isKnittingOut to false.
        /// </summary>
        public override bool Parse(string text) {
            return bool.TryParse(text, out isKnittingOut);
        }

        #endregion

        #region IsEqual

        /// <summary>
        /// BaseIsEqual settles the result unless it returns CheckForDetails; only in that case is
        /// isKnittingOut compared.
        /// </summary>
        internal override bool IsEqual(ControlDataBase other) {
            var test = ControlDataBase.BaseIsEqual(this, other);
            if (test != CompareResult.CheckForDetails)
                return test == CompareResult.Equal;

            // The cast needs other to be a ControlDataKnittingOut; any other class throws
            // InvalidCastException here.
            ControlDataKnittingOut o = (ControlDataKnittingOut)other;
            return (isKnittingOut == o.isKnittingOut);
        }

        #endregion

    }

}
