/*
 * Holds one key value for the reclaiming-rear control setting and moves it between memory and
 * storage nodes. A key counts as set only when neither of the inherited flags isAuto and
 * isTransparent is on. Key reports null otherwise, and SetKey clears both flags. Save and Load
 * work as a pair through attribute "c0" plus the base attributes. Save takes the format version
 * from the storage schema and Load takes it from the node. When undo is enabled, writes made
 * through GetWriteable land on a clone.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State;

internal class ControlDataReclaimingRear : ControlDataBase, IControlDataReclaimingRearRw {
    private Key16 key;

    public ControlDataReclaimingRear() {
        // default c'tor for PhxClone
    }

    public ControlDataReclaimingRear(Key16 value) : base(false) {
        key = value;
    }

    /// <summary>
    /// When IsUndoAbility is set, the caller gets a PhxClone copy to change, so this instance stays
    /// as it was; otherwise edits go straight to this object.
    /// </summary>
    public IControlDataReclaimingRearRw GetWriteable() {
        if (IsUndoAbility)
            return (IControlDataReclaimingRearRw)PhxClone();

        return this;
    }


    public override ControlDataKind Kind { get { return ControlDataKind.ReclaimingRear; } }

    /// <summary>
    /// Only the key returns to Key16.Empty; isAuto and isTransparent keep their values, so Key may
    /// still report null after a reset.
    /// </summary>
    public override void Reset() {
        key = Key16.Empty;
    }

    public Key16? Key {
        get {
            if (isAuto || isTransparent)
                return null;

            return key;
        }
    }

    /// <summary>
    /// The assignment also runs when the key is unchanged but a flag is set: with key 5 and isAuto
    /// true, SetKey(5) clears isAuto, so Key turns from null to 5.
    /// </summary>
    public void SetKey(Key16 newKey) {
        if ((key.Key != newKey.Key) || isAuto || isTransparent) {
            key = newKey;
            isAuto = false;
            isTransparent = false;
        }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode) {
        // A schema value of -1 means this data set is not stored, and the method returns null
        // without touching targetNode.
        int version = schema[StorageDataIdentifier.dataset129];

        if (version != -1) {
            switch (version) {
                case 1: {
                        Save(version, targetNode);
                        // While auto or transparent, the key is left out and only the base
                        // attributes written by Save(version, targetNode) remain.
                        if (!(isAuto || isTransparent)) {
                            targetNode.SetAttributeValue("c0", (int)key.Key);
                        }
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version.ToString());
            }
            // A node whose only content is the version attribute is dropped by returning null.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        return null;
    }

    public override bool Load(YElement node) {
        int version = node.VersionAttribute();

        switch (version) {
            case -1:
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
                        case XmlKind.c0: {
                                ushort rawKey;
                                // Reading into a local first keeps the previous key when the value
                                // cannot be read.
                                if (!node.AttribIteratorValue(out rawKey)) {
                                        FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                    break;
                                }
                                key = new Key16(rawKey);
                                break;
                            }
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
        return Key16.TryParse(text, out key);
    }

    internal override bool IsEqual(ControlDataBase other) {
        var baseResult = ControlDataBase.BaseIsEqual(this, other);
        if (baseResult != CompareResult.CheckForDetails)
            return baseResult == CompareResult.Equal;
        var otherReclaimingRear = (ControlDataReclaimingRear)other;
        return key.Key == otherReclaimingRear.key.Key;
    }
}
