/*
 * Keeps a row's fournisseur instruction as one of two alternatives, a key or a CAL type and group,
 * and moves it between memory, the XML storage node and a key text form. All four fields stay
 * stored whatever the instruction. Each getter shows only the fields of the current instruction,
 * and nothing while the inherited auto or transparent flag is set. The setters switch the
 * instruction and clear both flags together. Save writes only the fields of the current
 * alternative and IsEqual compares only those, so leftover values of the other alternative never
 * change the result.
 */
using Phx.Components.Data.PatternData;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Fournisseur instruction of a row: either a fournisseur key or a CAL fournisseur (type and
/// group); auto and transparent rows carry none of their own. Saved like its siblings
/// (ControlDataSintralFunction): data set 322 (the first free one after the separate knit and
/// transfer before it in ControlDataKind), the instruction in "c0", the key in "c1", the CAL type
/// and group in "c2" and "c3".
/// </summary>
internal class ControlDataFournisseur : ControlDataBase, IControlDataFournisseur, IControlDataFournisseurRw {
    private FournisseurInstructionKind instruction;
    private Key16 key;
    /// <summary>
    /// Initialized to T1 so a newly built instance matches the state Reset gives.
    /// </summary>
    private FournisseurTypeKind calType = FournisseurTypeKind.T1;
    private byte calGroup;

    public ControlDataFournisseur() {
        // default c'tor for PhxClone
    }

    /// <summary>
    /// When undo is possible, edits go to a clone so the stored instance stays unchanged for undo.
    /// </summary>
    public IControlDataFournisseurRw GetWriteable() {
        if (IsUndoAbility)
            return (IControlDataFournisseurRw)PhxClone();

        return this;
    }

    public override ControlDataKind Kind => ControlDataKind.Fournisseur;

    public override void Reset() {
        // Back to the key alternative with an empty key; the inherited flags are left unchanged.
        instruction = FournisseurInstructionKind.Key;
        key = Key16.Empty;
        calType = FournisseurTypeKind.T1;
        calGroup = 0;
    }

    /// <summary>
    /// Shared gate for all four getters: false when the row is auto or transparent.
    /// </summary>
    private bool IsExplicit => !(isAuto || isTransparent);

    public FournisseurInstructionKind? Instruction => IsExplicit ? instruction : null;

    /// <summary>
    /// Also null for an explicit CAL row, so callers check Instruction before reading this.
    /// </summary>
    public Key16? Key => IsExplicit && instruction == FournisseurInstructionKind.Key ? key : null;

    public byte? CalFournisseurGroup => IsExplicit && instruction == FournisseurInstructionKind.CAL ? calGroup : null;

    public FournisseurTypeKind? CalFournisseurType => IsExplicit && instruction == FournisseurInstructionKind.CAL ? calType : null;

    public void SetKey(Key16 newKey) {
        // The CAL type and group stay stored but hidden until SetCal overwrites them.
        instruction = FournisseurInstructionKind.Key;
        key = newKey;
        isAuto = false;
        isTransparent = false;
    }

    public void SetCal(FournisseurTypeKind type, byte group) {
        // Unlike the comb setters there is no change test: both flags are cleared on every call.
        instruction = FournisseurInstructionKind.CAL;
        calType = type;
        calGroup = group;
        isAuto = false;
        isTransparent = false;
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode) {
        // Storage version from the schema; -1 skips saving and returns null.
        int v = schema[StorageDataIdentifier.dataset322];

        if (v != -1) {
            switch (v) {
                case 1: {
                        // Base part first, then the attributes of the current alternative.
                        Save(v, targetNode);
                        if (IsExplicit) {
                            targetNode.SetAttributeValue("c0", (int)instruction);
                            if (instruction == FournisseurInstructionKind.Key) {
                                // Only the key's Key value is written, as an int; Load reads c1
                                // back into the key field.
                                targetNode.SetAttributeValue("c1", (int)key.Key);
                            } else {
                                // Any instruction other than Key takes this branch, writing type
                                // and group as ints.
                                targetNode.SetAttributeValue("c2", (int)calType);
                                targetNode.SetAttributeValue("c3", (int)calGroup);
                            }
                        }
                        break;
                    }
                default:
                    // Versions other than 1 throw instead of writing.
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + v.ToString());
            }
            // Null when nothing besides the version attribute was written.
            return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
        }

        return null;
    }

    public override bool Load(YElement node) {
        int v = node.VersionAttribute();

        switch (v) {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                // Walks the attributes as XmlKind values until NOMORE. A failed read is reported
                // and the loop continues.
                for (var kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.NOMORE; kind = node.AttribIteratorXmlKindNext()) {
                    switch (kind) {
                        case XmlKind.v:
                            break;
                        case XmlKind.c0:
                            // Parsed into a local first, so a bad value leaves instruction as it
                            // was; c2 and c3 work the same way.
                            if (!node.AttribIteratorValue(out int instructionValue)) {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            instruction = (FournisseurInstructionKind)instructionValue;
                            break;
                        case XmlKind.c1:
                            if (!node.AttribIteratorValue(out key)) {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.c2:
                            if (!node.AttribIteratorValue(out int typeValue)) {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            calType = (FournisseurTypeKind)typeValue;
                            break;
                        case XmlKind.c3:
                            if (!node.AttribIteratorValue(out int groupValue)) {
                                FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                break;
                            }
                            calGroup = (byte)groupValue;
                            break;
                        // Attribute order is free, so the flags may arrive after c0 to c3; the
                        // values are read regardless of the flags.
                        case XmlKind.b0:
                            if (!node.AttribIteratorValue(out isAuto)) {
                                FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        case XmlKind.b1:
                            if (!node.AttribIteratorValue(out isTransparent)) {
                                FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue, false);
                            }
                            break;
                        default:
                            // Unknown attributes only give a warning.
                            FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            default:
                // An unknown version is reported and nothing is read, but true is still returned;
                // only version -1 returns false.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue, false);
                break;
        }

        return true;
    }

    /// <summary>
    /// A key sets the key instruction; the auto and transparent flags stay as they were.
    /// </summary>
    public override bool Parse(string text) {
        // On a failed parse the fields stay untouched, because the result lands in a local first.
        if (!Key16.TryParse(text, out Key16 parsed))
            return false;
        instruction = FournisseurInstructionKind.Key;
        key = parsed;
        return true;
    }

    internal override bool IsEqual(ControlDataBase other) {
        // Equal or Unequal from the shared part decides at once; only CheckForDetails leads on to
        // the fournisseur fields.
        var postCmp = ControlDataBase.BaseIsEqual(this, other);
        if (postCmp != CompareResult.CheckForDetails)
            return postCmp == CompareResult.Equal;
        var a = (ControlDataFournisseur)other;
        if (instruction != a.instruction)
            return false;
        // Compares only the current alternative. Two CAL rows with type T1 and group 3 are equal
        // even if their stored keys differ.
        return instruction == FournisseurInstructionKind.Key
            ? key.Key == a.key.Key
            : calType == a.calType && calGroup == a.calGroup;
    }
}
