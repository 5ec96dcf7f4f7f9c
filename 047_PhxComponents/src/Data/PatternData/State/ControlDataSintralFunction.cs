/*
 * Holds one key for the Sintral function control setting and stores it in attribute "c0" next to
 * the base attributes. The key counts only when neither of the inherited flags isAuto and
 * isTransparent is set. Key reports null otherwise, and SetKey clears both flags. Save takes its
 * format version from the storage schema and Load takes it from the node; only version 1 is
 * handled.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State;

internal class ControlDataSintralFunction : ControlDataBase, IControlDataSintralFunctionRw {
    private Key16 key;

    public ControlDataSintralFunction() {
        // default c'tor for PhxClone
    }

    public ControlDataSintralFunction(Key16 key) : base(false) {
        this.key = key;
    }

    /// <summary>
    /// With IsUndoAbility set, edits go to a PhxClone copy and this instance stays unchanged.
    /// </summary>
    public IControlDataSintralFunctionRw GetWriteable() {
        if (IsUndoAbility)
            return (IControlDataSintralFunctionRw)PhxClone();

        return this;
    }


    public override ControlDataKind Kind { get { return ControlDataKind.SintralFunction; } }

    /// <summary>
    /// Only the key is reset to Key16.Empty; isAuto and isTransparent keep their values.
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

    public void SetKey(Key16 newKey) {
        // Keys are compared by their Key number. The assignment still runs for an equal key when a
        // flag is set, so SetKey then turns Key from null back into a value.
        if ((key.Key != newKey.Key) || isAuto || isTransparent) {
            key = newKey;
            isAuto = false;
            isTransparent = false;
        }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode) {
        // A schema value of -1 means the data set is not stored, and null is returned without
        // writing.
        int version = schema[StorageDataIdentifier.dataset134];

        if (version != -1) {
            switch (version) {
                case 1: {
                        Save(version, targetNode);
                        // While auto or transparent, only the base attributes are written and the
                        // key is left out.
                        if (!(isAuto || isTransparent)) {
                            targetNode.SetAttributeValue("c0", (int)key.Key);
                        }
                        break;
                    }
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + version.ToString());
            }
            // A node that holds nothing besides its version attribute is dropped by returning
            // null.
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
                        case XmlKind.c0:
                            // The field is passed as the out argument, so a failed read still
                            // overwrites the key with whatever the method assigns, unlike a read
                            // into a local.
                            if (!node.AttribIteratorValue(out key)) {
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
        // Parse writes straight into key and leaves isAuto and isTransparent unchanged, so Key
        // still hides a parsed key while a flag is set.
        return Key16.TryParse(text, out key);
    }

    internal override bool IsEqual(ControlDataBase other) {
        var postCmp = ControlDataBase.BaseIsEqual(this, other);
        if (postCmp != CompareResult.CheckForDetails)
            return postCmp == CompareResult.Equal;
        var otherFunction = (ControlDataSintralFunction)other;
        // Only the Key numbers are compared. The cast expects other to be of this type once the
        // base check asks for details.
        return key.Key == otherFunction.key.Key;
    }
}
