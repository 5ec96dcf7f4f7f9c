/*
 * Holds one boolean setting for separating knit and transfer and stores it in attribute "c0" next
 * to the base attributes. The value counts only when neither of the inherited flags isAuto and
 * isTransparent is on. IsSeparation reports null otherwise, and SetIsSeparation turns both flags
 * off. Save takes its format version from the storage schema and Load takes it from the node; both
 * handle version 1 only.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State;

internal class ControlDataSeparateKnitAndTransfer : ControlDataBase, IControlDataSeparateKnitAndTransferRw {
    private bool isSeparation;

    /// <summary>
    /// Under IsUndoAbility the caller gets a PhxClone copy to edit, leaving this instance
    /// unchanged.
    /// </summary>
    public IControlDataSeparateKnitAndTransferRw GetWriteable() {
        if (IsUndoAbility)
            return (IControlDataSeparateKnitAndTransferRw)PhxClone();

        return this;
    }


    public override ControlDataKind Kind { get { return ControlDataKind.SeparateKnitAndTransfer; } }

    /// <summary>
    /// The flags are left alone, so IsSeparation can still be null after a reset.
    /// </summary>
    public override void Reset() {
        isSeparation = false;
    }

    public bool? IsSeparation {
        get {
            if (isAuto || isTransparent)
                return null;

            return isSeparation;
        }
    }

    public void SetIsSeparation(bool flag) {
        // A call with the current value still clears the flags when one is set: with isSeparation
        // false and isTransparent true, SetIsSeparation(false) makes IsSeparation return false
        // instead of null.
        if (this.isSeparation != flag || isAuto || isTransparent) {
            this.isSeparation = flag;
            isAuto = false;
            isTransparent = false;
        }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode) {
        // A value of -1 from the schema means the data set is not stored, so nothing is written
        // and null is returned.
        int version = schema[StorageDataIdentifier.dataset310];

        if (version != -1) {
            switch (version) {
                case 1: {
                        Save(version, targetNode);
                        if (!(isAuto || isTransparent)) {
                            targetNode.SetAttributeValue("c0", isSeparation);
                        }
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version.ToString());
            }
            // Returns null when the node holds nothing but its version attribute.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        return null;
    }

    public override bool Load(YElement node) {
        int version = node.VersionAttribute();

        switch (version) {
            case -1:
                // A missing version attribute is the only case that returns false; an unknown
                // version is reported and still returns true.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                for (var kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NOMORE; kind = node.AttribIteratorXmlKindNext()) {
                    switch (kind) {
                        case XmlKind.t0:
                        case XmlKind.b2:
                        case XmlKind.b3:
                        case XmlKind.b4:
                        case XmlKind.b5:
                        case XmlKind.b6:
                        case XmlKind.b7:
                        case XmlKind.b8:
                        case XmlKind.b9:
                        case XmlKind.v:
                            break;
                        case XmlKind.c0:
                            // Because the field itself is the out argument, it is overwritten even
                            // when reading fails, with whatever value the method assigns.
                            if (!node.AttribIteratorValue(out isSeparation)) {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            break;
                        case XmlKind.b0:
                            if (!node.AttribIteratorValue(out isAuto)) {
                                    FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            break;
                        case XmlKind.b1:
                            if (!node.AttribIteratorValue(out isTransparent)) {
                                    FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            break;
                        default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                break;
        }

        return true;
    }

    public override bool Parse(string text) {
        // bool.TryParse sets the field to false when the text is not a valid Boolean, so a failed
        // parse also resets the value; the flags are not touched here.
        return bool.TryParse(text, out this.isSeparation);
    }

    internal override bool IsEqual(ControlDataBase other) {
        var postCmp = ControlDataBase.BaseIsEqual(this, other);
        if (postCmp != CompareResult.CheckForDetails)
            return postCmp == CompareResult.Equal;
        var a = (ControlDataSeparateKnitAndTransfer)other;
        return this.isSeparation == a.isSeparation;
    }
}
