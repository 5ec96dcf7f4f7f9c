/*
 * Holds a row's intarsia binding flag beside the auto and transparent flags of ControlDataBase and
 * carries it to and from a YElement node. IsIntarsiaBinding reads null while either flag is set.
 * SetIsIntarsiaBinding stores a value and clears both flags, which makes the value visible again.
 * Save adds "c0" after the base attributes only when no flag is set. Load restores "b0", "b1" and
 * "c0" in whatever order they appear and logs invalid or unknown attributes without aborting.
 */
using System;
using System.Data;

namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// Intarsia binding flag of a row. While auto or transparent is set the value reads null and is not saved; written
/// after its siblings (ControlDataReclaimingFront, ControlDataMachineSlow): data set 107 (the
/// control data sets are numbered in the order of their names), the value in "c0".
/// </summary>
internal class ControlDataIntarsiaBinding : ControlDataBase, IControlDataIntarsiaBinding, IControlDataIntarsiaBindingRw
{
    /// <summary>
    /// The stored flag outlives auto and transparent; those only mask it in IsIntarsiaBinding and
    /// in Save.
    /// </summary>
    private bool isIntarsiaBinding;

    public ControlDataIntarsiaBinding() { }

    /// <summary>
    /// Passes false to the base constructor to start with an explicit value.
    /// </summary>
    public ControlDataIntarsiaBinding(bool value) : base(false) { isIntarsiaBinding = value; }

    public IControlDataIntarsiaBindingRw GetWriteable()
    {
        // When undo is tracked, the writable view is a PhxClone copy, not this instance.
        return IsUndoAbility ? (IControlDataIntarsiaBindingRw)PhxClone() : this;
    }

    public override ControlDataKind Kind => ControlDataKind.IntarsiaBinding;

    public override void Reset()
    {
        // Resets only the binding flag to false; auto and transparent keep their state.
        isIntarsiaBinding = default;
    }

    public bool? IsIntarsiaBinding => isAuto || isTransparent ? null : isIntarsiaBinding;

    public void SetIsIntarsiaBinding(bool value)
    {
        // Setting an equal value still clears auto or transparent.
        if (!isIntarsiaBinding.Equals(value) || isAuto || isTransparent)
        {
            isIntarsiaBinding = value;
            isAuto = false;
            isTransparent = false;
        }
    }

    public override string ToString() => $"ControlDataIntarsiaBinding: A:{IsAuto} T:{IsTransparent} IsIntarsiaBinding:{IsIntarsiaBinding}";

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // Version -1 leaves data set 107 unsaved, version 1 is written, and every other version
        // throws.
        int version = schema[StorageDataIdentifier.dataset107];
        switch (version)
        {
            case -1:
                return null;
            case 1:
                Save(version, targetNode);
                if (!isAuto && !isTransparent)
                {
                    targetNode.SetAttributeValue("c0", isIntarsiaBinding);
                }
                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }
        // If nothing but "v" was written, null is returned so the node is not kept.
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
    }

    public override bool Load(YElement node)
    {
        int version = node.VersionAttribute();
        switch (version)
        {
            // Returning false happens only here; an unknown version is logged, nothing is read,
            // and true is returned.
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
                            // An unreadable value is logged, and the loop continues with the next
                            // attribute.
                            if (!node.AttribIteratorValue(out isIntarsiaBinding))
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
        // bool.TryParse accepts "true" or "false" in any letter case with surrounding white space;
        // any other text sets false and returns false.
        return bool.TryParse(text, out isIntarsiaBinding);
    }

    internal override bool IsEqual(ControlDataBase other)
    {
        // The value is compared only when the base comparison is undecided.
        switch (BaseIsEqual(this, other))
        {
            case CompareResult.Unequal: return false;
            case CompareResult.Equal: return true;
        }
        return isIntarsiaBinding.Equals(((ControlDataIntarsiaBinding)other).isIntarsiaBinding);
    }
}
