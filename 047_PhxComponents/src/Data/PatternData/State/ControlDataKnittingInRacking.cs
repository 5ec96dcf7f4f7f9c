/*
 * Holds one boolean control value that counts only while the instance is neither automatic nor
 * transparent. The setters keep those three flags consistent: turning automatic on clears the
 * value, and setting the value turns both modes off. Save writes the value under version 2 of its
 * schema entry, and Load reads it back, reporting unreadable values as errors and unknown
 * attributes as warnings. GetWriteable returns a clone when IsUndoAbility is set, so edits go to
 * the copy instead of this instance.
 */
using System.Data;
using Phx.Components.Data.PatternData;
using static Phx.Components.Data.PatternData.FileReportWriter;

namespace Phx.Components.Data.PatternData.State;

internal class ControlDataKnittingInRacking
    : ControlDataBase, IControlDataKnittingInRacking, IControlDataKnittingInRackingRw
{
    /// <summary>
    /// Raw value, exposed through IsVjaV only while isAuto and isTransparent are both false.
    /// </summary>
    bool isVjaV;

    public ControlDataKnittingInRacking() { }

    public ControlDataKnittingInRacking(bool value)
        : base(false)
    {
        isVjaV = value;
    }

    public IControlDataKnittingInRackingRw GetWriteable()
    {
        // With undo ability the caller edits a PhxClone copy and this instance is left unchanged;
        // otherwise this instance itself is returned for editing.
        if (IsUndoAbility)
        {
            return (IControlDataKnittingInRackingRw)PhxClone();
        }

        return this;
    }

    public override ControlDataKind Kind => ControlDataKind.KnittingInRacking;

    public override void Reset()
    {
        // Only the value is cleared; the auto and transparent flags keep their state.
        isVjaV = false;
    }

    public override bool IsAuto
    {
        get => base.IsAuto;

        set
        {
            // Turning auto on discards the explicit value, so turning auto off later yields false
            // rather than the earlier value.
            if (value)
            {
                isVjaV = false;
            }

            base.IsAuto = value;
        }
    }

    /// <summary>
    /// For example, isAuto true gives null whatever is stored; with both flags false and isVjaV
    /// true it gives true.
    /// </summary>
    public bool? IsVjaV => !isAuto && !isTransparent ? isVjaV : null;

    public void SetIsVjaV(bool value)
    {
        // The write also happens when a mode is active, so SetIsVjaV(false) on an automatic
        // instance still clears auto and makes false explicit.
        if (isVjaV != value || isAuto || isTransparent)
        {
            isVjaV = value;
            isAuto = false;
            isTransparent = false;
        }
    }

    public override YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // A version of -1 means nothing is saved, and any version other than 2 throws.
        int version = schema[StorageDataIdentifier.dataset109];

        switch (version)
        {
            case 2:
                Save(version, targetNode);

                // The value attribute is written only when it is explicit, matching what IsVjaV
                // exposes.
                if (!isAuto && !isTransparent)
                {
                    targetNode.SetAttributeValue("c0", isVjaV);
                }

                break;

            case -1:
                return null;

            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version);
        }

        // A node holding nothing beyond its version attribute is dropped by returning null.
        return targetNode.HasElementsOrAttributesExceptV ? targetNode : null;
    }

    public override bool Load(YElement node)
    {
        switch (node.VersionAttribute())
        {
            case 2:
                for (XmlKind nameOfAttribute = node.AttribIteratorXmlKindFirst();
                    nameOfAttribute is not XmlKind.NameOfTheEnd;
                    nameOfAttribute = node.AttribIteratorXmlKindNext())
                {
                    switch (nameOfAttribute)
                    {
                        case XmlKind.Auto:
                            // A failed read logs an error, then the loop continues with the next
                            // attribute.
                            if (!node.AttribIteratorValue(out isAuto))
                            {
                                AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        case XmlKind.Transp:
                            if (!node.AttribIteratorValue(out isTransparent))
                            {
                                AddError(node.Name.LocalName, node.Name.LocalName, FileReport.ErrorType.InvalidValue);
                            }

                            break;


                        case XmlKind.IsVjaV:
                            if (!node.AttribIteratorValue(out isVjaV))
                            {
                                AddError(node.Name.LocalName, nameOfAttribute, FileReport.ErrorType.InvalidValue);
                            }

                            break;

                        // Known common attributes are accepted silently; any other kind triggers a
                        // ValueIgnored warning.
                        case XmlKind.Active:
                        case XmlKind.ActiveWhenMalfunction:
                        case XmlKind.AdditionalInfo:
                        case XmlKind.ClassTypeName:
                        case XmlKind.DatasetReference:
                        case XmlKind.Description:
                        case XmlKind.Id:
                        case XmlKind.Name:
                        case XmlKind.TypeId:
                        case XmlKind.Version:
                            break;

                        default:
                            AddWarning(node.Name.LocalName, nameOfAttribute, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;

            case -1:
                // A version of -1 rejects the node and returns false, while an unsupported version
                // only logs an error and still returns true without reading anything.
                AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;

            default:
                AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.InvalidValue);
                break;
        }

        return true;
    }

    public override bool Parse(string text)
    {
        // bool.TryParse ignores case, and on failure the value becomes false; the auto and
        // transparent flags are not changed.
        return bool.TryParse(text, out isVjaV);
    }

    internal override bool IsEqual(ControlDataBase other)
    {
        // BaseIsEqual settles the result unless it asks for details; only then are the raw values
        // compared, even when a mode hides them.
        var rc = BaseIsEqual(this, other);

        if (rc != CompareResult.CheckForDetails)
        {
            return rc is CompareResult.Equal;
        }

        ControlDataKnittingInRacking realOther = (ControlDataKnittingInRacking)other;

        return isVjaV == realOther.isVjaV;
    }
}
