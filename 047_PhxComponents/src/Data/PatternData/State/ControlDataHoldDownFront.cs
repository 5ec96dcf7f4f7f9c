/*
 * Keeps one signed-byte control value for a row beside the auto and transparent flags held by
 * ControlDataBase, and moves it to and from a YElement node. Value reads null while either flag is
 * set. Save adds "c0" to the base attributes only when both flags are clear, so such rows store no
 * value. Load reads "b0", "b1" and "c0" back in any order and logs bad or unknown attributes to
 * FileReportWriter instead of stopping.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Front hold-down value of a row. While auto or transparent is set the value reads null and is not saved; written
/// after its siblings (ControlDataReclaimingFront, ControlDataMachineSlow): data set 105 (the
/// control data sets are numbered in the order of their names), the value in "c0".
/// </summary>
internal class ControlDataHoldDownFront : ControlDataBase, IControlDataHoldDownFront, IControlDataHoldDownFrontRw
{
    /// <summary>
    /// The field stays in place while auto or transparent is set; Value and Save only hide it, so
    /// clearing the flags brings the old number back.
    /// </summary>
    private sbyte value;

    public ControlDataHoldDownFront() { }

    /// <summary>
    /// Passes false to the base constructor to start with an explicit value.
    /// </summary>
    public ControlDataHoldDownFront(sbyte value) : base(false) { value = value; }

    public IControlDataHoldDownFrontRw GetWriteable()
    {
        // With undo tracking on, the caller gets a PhxClone copy to edit; otherwise it writes to
        // this instance directly.
        return IsUndoAbility ? (IControlDataHoldDownFrontRw)PhxClone() : this;
    }

    public override ControlDataKind Kind => ControlDataKind.HoldDownFront;

    /// <summary>
    /// Only the value returns to 0; the auto and transparent flags are left as they are.
    /// </summary>
    public override void Reset()
    {
        value = default;
    }

    /// <summary>
    /// Example: field 5 with isAuto true reads null; with both flags false it reads 5.
    /// </summary>
    public sbyte? Value => isAuto || isTransparent ? null : value;

    public void SetValue(sbyte value)
    {
        // Setting an equal value still clears auto or transparent.
        if (!value.Equals(value) || isAuto || isTransparent)
        {
            value = value;
            isAuto = false;
            isTransparent = false;
        }
    }

    public override string ToString() => $"ControlDataHoldDownFront: A:{IsAuto} T:{IsTransparent} Value:{Value}";

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // Version -1 means the schema leaves data set 105 out, 1 is the only layout written, and
        // any other number throws.
        int version = schema[StorageDataIdentifier.dataset105];
        switch (version)
        {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                if (!isAuto && !isTransparent)
                {
                    targetNode.SetAttributeValue("c0", (int)value);
                }
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }
        // A node holding nothing beyond the version attribute "v" gives null, so nothing is kept
        // for it.
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
    }

    public override bool Load(YElement node)
    {
        int version = node.VersionAttribute();
        switch (version)
        {
            // Only this case returns false; an unknown version below is logged but still returns
            // true with nothing read.
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 1:
                for (var more = node.AttribIteratorFirst(); more; more = node.AttribIteratorNext())
                {
                    switch (node.AttribIteratorName)
                    {
                        case "v":
                            break;
                        case "b0":
                            if (!node.AttribIteratorValue(out isAuto))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case "b1":
                            if (!node.AttribIteratorValue(out isTransparent))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case "c0":
                            // A failed read is logged, and the loop goes on with the next
                            // attribute.
                            if (!node.AttribIteratorValue(out value))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, node.AttribIteratorName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                break;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                break;
        }
        return true;
    }

    public override bool Parse(string text)
    {
        // On failure TryParse sets the field to 0, so a bad string also wipes the old value; the
        // flags are untouched.
        return sbyte.TryParse(text, out value);
    }

    internal override bool IsEqual(ControlDataBase other)
    {
        // The value is compared only when the base comparison is undecided.
        switch (BaseIsEqual(this, other))
        {
            case CompareResult.Unequal: return false;
            case CompareResult.Equal: return true;
        }
        return value.Equals(((ControlDataHoldDownFront)other).value);
    }
}
