/*
 * Holds one entry of a TableRefFournisseurGroup table: a FournisseurModel value and an IsUsed
 * flag. Each setter records an undo/redo task, marks the owning table modified and raises
 * TableItemChanged, and a Model change also publishes a TableItemModifyMessage through
 * EventAggregator. Process replays tasks through the setters. Save writes both values as
 * attributes with base data in a pb child, and Load reads them back, reporting bad values instead
 * of throwing.
 */
using System;
using System.Data;
using System.Xml.Linq;

using Phx.Components.Infrastructure;


namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefFournisseurGroup : TableItemRefBase, ITableItemRefFournisseurGroup
{
    private FournisseurModel  model;
    private bool              isUsed;
    /// <summary>
    /// The WeakEvent is given the qualified event name as its label.
    /// </summary>
    private readonly WeakEvent tableItemChangedEvent = new(nameof(TableItemRefFournisseurGroup) + "." + nameof(TableItemChanged));

    public TableItemRefFournisseurGroup(TableRefFournisseurGroup? modifyParent) : base(modifyParent)
    {
    }

    public override ITableItemRefBase PhxCloneIntern()
    {
        TableItemRefFournisseurGroup clone = new TableItemRefFournisseurGroup(null);
        CopyTo(clone, true);
        return clone;
    }

    public ITableItemRefFournisseurGroup PhxClone()
    {
        return (ITableItemRefFournisseurGroup)PhxCloneIntern();
    }

    public event EventHandler<EventArgs<TableItemRefFournisseurGroupProperties>>? TableItemChanged
    {
        add => tableItemChangedEvent.Add(value);
        remove => tableItemChangedEvent.Remove(value);
    }

    public override TableKind Kind => TableKind.FournisseurGroups;

    /// <summary>
    /// Both views cast the parent table, so for a parentless clone they return null.
    /// </summary>
    ITableRefFournisseurGroup ITableItemRefFournisseurGroup.Table => (ITableRefFournisseurGroup)modifyParent!;
    internal TableRefFournisseurGroup Table => (TableRefFournisseurGroup)modifyParent!;

    public FournisseurModel Model
    {
        get => model;
        set
        {
            if (model != value)
            {
                // The old value is captured before overwriting, since Undo restores it.
                AddTransactionTask(model, value, TableItemRefFournisseurGroupProperties.Model);
                model = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefFournisseurGroupProperties.Model);
                // Only a Model change is broadcast through EventAggregator, after the local event
                // has fired; IsUsed changes raise just the local event.
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public bool IsUsed
    {
        get => isUsed;
        set
        {
            if (isUsed != value)
            {
                AddTransactionTask(isUsed, value, TableItemRefFournisseurGroupProperties.IsUsed);
                isUsed = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefFournisseurGroupProperties.IsUsed);
            }
        }
    }

    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        CopyTo((TableItemRefFournisseurGroup)item, withKey);
    }

    /// <summary>
    /// The target is filled through its setters, so a differing Model on the target also publishes
    /// a TableItemModifyMessage.
    /// </summary>
    public void CopyTo(TableItemRefFournisseurGroup target, bool withKey = false)
    {
        base.CopyTo(target, withKey);

        target.Model = model;
        target.IsUsed = isUsed;
    }

    /// <summary>
    /// Base property values are mapped to this class's enum by name; a name missing from
    /// TableItemRefFournisseurGroupProperties makes Enum.Parse throw.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        FireTableItemChangedEvent((TableItemRefFournisseurGroupProperties)Enum.Parse(typeof(TableItemRefFournisseurGroupProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefFournisseurGroupProperties property)
    {
        tableItemChangedEvent.FireEvent([this, new EventArgs<TableItemRefFournisseurGroupProperties>(property)]);
    }

    /// <summary>
    /// Acts only on tasks whose Property is a TableItemRefFournisseurGroupProperties value: Undo
    /// assigns OldValue and any other ProcessType assigns NewValue, through the setters.
    /// </summary>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);

        if (dataTaskRef.Property is TableItemRefFournisseurGroupProperties property)
        {
            switch (property)
            {
                case TableItemRefFournisseurGroupProperties.Model:
                    Model = processType == ProcessType.Undo
                        ? dataTaskRef.CastDataTaskRef<FournisseurModel>().OldValue
                        : dataTaskRef.CastDataTaskRef<FournisseurModel>().NewValue;
                    break;

                case TableItemRefFournisseurGroupProperties.IsUsed:
                    IsUsed = processType == ProcessType.Undo
                        ? dataTaskRef.CastDataTaskRef<bool>().OldValue
                        : dataTaskRef.CastDataTaskRef<bool>().NewValue;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public override YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema gives the format version for dataset331: -1 saves nothing, 1 is written, and
        // any other value throws VersionNotFoundException.
        int versionValue = schema[StorageDataIdentifier.dataset331];
        if (versionValue == -1)
        {
            return null;
        }

        if (versionValue == 1)
        {
            if (true /* model != FournisseurModel.Unknown: other version, FournisseurModel holds no Unknown */)
            {
                // The model is written as an attribute value, and Load turns it back through
                // Enum.TryParse.
                targetNode.SetAttributeValue("t0", model);
            }

            // IsUsed is written only when true, so a missing t2 leaves the field at its current
            // value on load.
            if (isUsed)
            {
                targetNode.SetAttributeValue("t2", isUsed);
            }

            // Base-class data is nested in a pb child.
            targetNode.Add(base.Save(schema, new YElement("pb")));

            if (targetNode.HasAttributes || targetNode.HasElements)
            {
                targetNode.SetAttributeValue("v", versionValue);
            }
        }
        else
        {
            throw new VersionNotFoundException(GetType().FullName + ": " + versionValue);
        }

        if (!targetNode.HasAttributes)
        {
            return null!;
        }

        return targetNode;
    }

    public override bool Load(YElement node)
    {
        int version = node.VersionAttribute();
        // A version of -1 is reported as WrongNode and stops the load with false.
        if (version == -1)
        {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
        }

        if (version == 1)
        {
            for (XmlKind attributeEnumerator = node.AttribIteratorXmlKindFirst(); attributeEnumerator != XmlKind.END; attributeEnumerator = node.AttribIteratorXmlKindNext())
            {
                switch (attributeEnumerator)
                {
                    case XmlKind.xmlns:
                        break;

                    case XmlKind.t0:
                        // On a failed read or parse the error is reported and model keeps its
                        // current value.
                        if (!node.AttribIteratorValue(out string? tempModel) || !Enum.TryParse(tempModel, out FournisseurModel tempFournisseurModel))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeEnumerator, FileReport.ErrorType.InvalidValue);
                        }
                        else
                        {
                            model = tempFournisseurModel;
                        }
                        break;

                    case XmlKind.t2:
                        // Reads straight into the field, bypassing the setter, so no task, event
                        // or message results.
                        if (!node.AttribIteratorValue(out isUsed))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, attributeEnumerator, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            // Only a pb child is expected; any other child gives a warning, and a failed base load
            // returns false.
            for (XmlKind elementEnumerator = node.ElementIteratorXmlKindFirst(out var childNode); elementEnumerator != XmlKind.END; elementEnumerator = node.ElementIteratorXmlKindNext(childNode))
            {
                switch (elementEnumerator)
                {
                    case XmlKind.pb:
                        if (!base.Load(childNode))
                        {
                            return false;
                        }
                        break;

                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, childNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }
        }
        else
        {
            // An unsupported version is reported, yet the method still returns true.
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
        }

        return true;
    }
}
