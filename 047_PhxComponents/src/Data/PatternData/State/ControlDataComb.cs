/*
 * Holds a row's comb setting and moves it between memory, the XML storage node and a two-part text
 * form. The getters hide the stored instruction and top position while the inherited auto or
 * transparent flag is set. Either setter clears both flags, so setting one value makes both stored
 * values visible again. Save writes the inherited part through the base overload before its own
 * attributes. Load fills the flags and values in whatever order the attributes arrive.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Comb setting of a row: the comb instruction and the top position. While auto or transparent
/// is set both read null and are not saved; written after its siblings (ControlDataTakeDownMainOpen):
/// data set 103 (the control data sets are numbered in the order of their names), the instruction
/// in "c0", the top position in "c1", the text form "Instruction,TopPosition".
/// </summary>
internal class ControlDataComb : ControlDataBase, IControlDataComb, IControlDataCombRw
{
    private CombInstruction combInstruction;
    private sbyte topPosition;

    public ControlDataComb() { }

    public IControlDataCombRw GetWriteable()
    {
        // With undo enabled the caller edits a clone, so the original stays in the undo history.
        return IsUndoAbility ? (IControlDataCombRw)PhxClone() : this;
    }

    public override ControlDataKind Kind => ControlDataKind.Comb;

    /// <summary>
    /// Clears only the two values; the inherited auto and transparent flags are left as they are.
    /// </summary>
    public override void Reset()
    {
        combInstruction = default;
        topPosition = 0;
    }

    public sbyte? TopPosition => isAuto || isTransparent ? null : topPosition;

    public CombInstruction? CombInstruction => isAuto || isTransparent ? null : combInstruction;

    public void SetTopPosition(sbyte value)
    {
        // The flag test makes the call count even when the value is unchanged. On an auto row
        // holding 5, SetTopPosition(5) still clears both flags; TopPosition then reads 5 and
        // CombInstruction reads whatever was stored.
        if (topPosition != value || isAuto || isTransparent)
        {
            topPosition = value;
            isAuto = false;
            isTransparent = false;
        }
    }

    public void SetCombInstruction(CombInstruction value)
    {
        if (combInstruction != value || isAuto || isTransparent)
        {
            combInstruction = value;
            isAuto = false;
            isTransparent = false;
        }
    }

    public override string ToString() => $"ControlDataComb: A:{IsAuto} T:{IsTransparent} {CombInstruction} {TopPosition}";

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema gives the storage version for this data set; -1 means it is not saved, and
        // the method returns null.
        int version = schema[StorageDataIdentifier.dataset103];
        switch (version)
        {
            case -1:
                return null;
            case 1:
                // Writes the inherited part first through the base overload; the comb attributes
                // follow only for explicit rows.
                Save(version, targetNode);
                if (!isAuto && !isTransparent)
                {
                    targetNode.SetAttributeValue("c0", combInstruction);
                    // Cast to int so the signed value is written as a number, e.g. -3 stays -3.
                    targetNode.SetAttributeValue("c1", (int)topPosition);
                }
                break;
            default:
                // Any version other than -1 and 1 throws instead of writing a partial node.
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }
        // A node carrying nothing besides its version attribute is dropped by returning null.
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
    }

    public override bool Load(YElement node)
    {
        int version = node.VersionAttribute();
        switch (version)
        {
            case -1:
                // Version -1 is the only case that returns false; the error is reported with the
                // node name.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                for (var more = node.AttribIteratorFirst(); more; more = node.AttribIteratorNext())
                {
                    bool read;
                    switch (node.AttribIteratorName)
                    {
                        // The version was already read above, so it is skipped without a warning.
                        case "v":
                            continue;
                        case "b0":
                            read = node.AttribIteratorValue(out isAuto);
                            break;
                        case "b1":
                            read = node.AttribIteratorValue(out isTransparent);
                            break;
                        case "c0":
                            read = node.AttribIteratorValue(out combInstruction);
                            break;
                        case "c1":
                            read = node.AttribIteratorValue(out topPosition);
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                            // continue skips the error check below, so an unknown attribute gives
                            // only a warning.
                            continue;
                    }
                    // A value that cannot be read is reported, but the loop goes on, so the other
                    // attributes still load.
                    if (!read)
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                    }
                }
                break;
            default:
                // An unknown version is reported and nothing is read, yet the method still returns
                // true.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                break;
        }
        return true;
    }

    public override bool Parse(string text)
    {
        // Needs exactly two comma-separated parts: an enum name or number, then a value in
        // -128..127, so 200 fails. The auto and transparent flags are not changed.
        string[] parts = text.Split(',');
        return parts.Length == 2
            && Enum.TryParse(parts[0], out combInstruction)
            && sbyte.TryParse(parts[1], out topPosition);
    }

    internal override bool IsEqual(ControlDataBase other)
    {
        // BaseIsEqual settles the shared part; only when it returns neither Equal nor Unequal are
        // the two raw comb fields compared.
        switch (BaseIsEqual(this, other))
        {
            case CompareResult.Unequal: return false;
            case CompareResult.Equal: return true;
        }
        var otherComb = (ControlDataComb)other;
        return combInstruction == otherComb.combInstruction && topPosition == otherComb.topPosition;
    }
}
