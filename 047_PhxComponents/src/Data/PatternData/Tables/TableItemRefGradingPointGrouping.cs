/*
 * Holds one grading-point grouping entry: the keys of the grouped grading points and two flags,
 * IsAbsolutePositionXFixedForMove and IsAbsolutePositionYFixedForMove. Each setter records an
 * undo/redo task with the old and new value, marks the owning table modified and raises
 * TableItemChanged, and Process replays those tasks by assigning through the same setters. Save
 * writes the keys as one comma-separated s0 attribute and the flags as s1 and s2, with base data
 * in a pb child. Load reads them back into the fields, reporting bad values through
 * FileReportWriter.
 */
using System;
using System.Data;
using System.Xml.Linq;

using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefGradingPointGrouping : TableItemRefBase, ITableItemRefGradingPointGrouping
{
    private readonly WeakEvent        tableItemChangedEvent = new();
    /// <summary>
    /// Starts as an empty array, never null; an empty array writes no s0 attribute.
    /// </summary>
    private Key16[]                    gradingPointKeys = [];
    private bool                      isAbsolutePositionXFixedForMove;
    private bool                      isAbsolutePositionYFixedForMove;

    /// <summary>
    /// The parent may be null, as for clones; the setters then skip SetModified.
    /// </summary>
    public TableItemRefGradingPointGrouping(TableRefBase? modifyParent) : base(modifyParent)
    {
    }

    /// <summary>
    /// The copy has no parent but keeps the key, and it is filled through its own setters.
    /// </summary>
    public override ITableItemRefBase PhxCloneIntern()
    {
        TableItemRefGradingPointGrouping clone = new TableItemRefGradingPointGrouping(null);
        CopyTo(clone, true);
        return clone;
    }

    public ITableItemRefGradingPointGrouping PhxClone()
    {
        return (ITableItemRefGradingPointGrouping)PhxCloneIntern();
    }

    public event EventHandler<EventArgs<TableItemRefGradingPointGroupingProperties>>? TableItemChanged
    {
        add => tableItemChangedEvent.Add(value);
        remove => tableItemChangedEvent.Remove(value);
    }

    public override TableKind Kind => TableKind.GradingPointGrouping;

    public Key16[] GradingPointKeys
    {
        get => gradingPointKeys;
        set
        {
            // Compared by reference, so a new array with equal keys still records a task and
            // raises the event.
            if (gradingPointKeys != value)
            {
                // The task captures the old array before it is replaced, since Undo restores that
                // array.
                AddTransactionTask(gradingPointKeys, value, TableItemRefGradingPointGroupingProperties.GradingPointKeys);
                gradingPointKeys = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefGradingPointGroupingProperties.GradingPointKeys);
            }
        }
    }

    public bool IsAbsolutePositionXFixedForMove
    {
        get => isAbsolutePositionXFixedForMove;
        set
        {
            if (isAbsolutePositionXFixedForMove != value)
            {
                // The old flag is captured first so Undo can restore it.
                AddTransactionTask(isAbsolutePositionXFixedForMove, value, TableItemRefGradingPointGroupingProperties.IsAbsolutePositionXFixedForMove);
                isAbsolutePositionXFixedForMove = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefGradingPointGroupingProperties.IsAbsolutePositionXFixedForMove);
            }
        }
    }

    public bool IsAbsolutePositionYFixedForMove
    {
        get => isAbsolutePositionYFixedForMove;
        set
        {
            if (isAbsolutePositionYFixedForMove != value)
            {
                // Same order as the X flag: task first, then field, modified mark and event.
                AddTransactionTask(isAbsolutePositionYFixedForMove, value, TableItemRefGradingPointGroupingProperties.IsAbsolutePositionYFixedForMove);
                isAbsolutePositionYFixedForMove = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefGradingPointGroupingProperties.IsAbsolutePositionYFixedForMove);
            }
        }
    }

    /// <summary>
    /// The cast throws InvalidCastException when the item is not a
    /// TableItemRefGradingPointGrouping.
    /// </summary>
    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        CopyTo((TableItemRefGradingPointGrouping)item, withKey);
    }

    public void CopyTo(TableItemRefGradingPointGrouping target, bool withKey = false)
    {
        base.CopyTo(target, withKey);

        // The array reference is assigned, so source and target share one key array.
        target.GradingPointKeys = gradingPointKeys;
        target.IsAbsolutePositionXFixedForMove = isAbsolutePositionXFixedForMove;
        target.IsAbsolutePositionYFixedForMove = isAbsolutePositionYFixedForMove;
    }

    /// <summary>
    /// Base property values are mapped to this class's enum by name; a name missing from
    /// TableItemRefGradingPointGroupingProperties makes Enum.Parse throw.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        FireTableItemChangedEvent((TableItemRefGradingPointGroupingProperties)Enum.Parse(typeof(TableItemRefGradingPointGroupingProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefGradingPointGroupingProperties property)
    {
        tableItemChangedEvent.FireEvent([this, new EventArgs<TableItemRefGradingPointGroupingProperties>(property)]);
    }

    /// <summary>
    /// The base class handles its own properties; for the properties here, Undo assigns OldValue
    /// and any other ProcessType assigns NewValue, through the setters.
    /// </summary>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);

        if (dataTaskRef.Property is TableItemRefGradingPointGroupingProperties property)
        {
            switch (property)
            {
                case TableItemRefGradingPointGroupingProperties.GradingPointKeys:
                    GradingPointKeys = processType == ProcessType.Undo
                        ? dataTaskRef.CastDataTaskRef<Key16[]>().OldValue
                        : dataTaskRef.CastDataTaskRef<Key16[]>().NewValue;
                    break;

                case TableItemRefGradingPointGroupingProperties.IsAbsolutePositionXFixedForMove:
                    IsAbsolutePositionXFixedForMove = processType == ProcessType.Undo
                        ? dataTaskRef.CastDataTaskRef<bool>().OldValue
                        : dataTaskRef.CastDataTaskRef<bool>().NewValue;
                    break;

                case TableItemRefGradingPointGroupingProperties.IsAbsolutePositionYFixedForMove:
                    IsAbsolutePositionYFixedForMove = processType == ProcessType.Undo
                        ? dataTaskRef.CastDataTaskRef<bool>().OldValue
                        : dataTaskRef.CastDataTaskRef<bool>().NewValue;
                    break;
            }
        }
    }

    public override YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema gives the format version for dataset266: -1 saves nothing, 1 is written, and
        // any other value throws VersionNotFoundException.
        int versionValue = schema[StorageDataIdentifier.dataset266];
        if (versionValue == -1)
        {
            return null;
        }

        if (versionValue == 1)
        {
            if (gradingPointKeys.Length != 0)
            {
                // The keys are joined into one string with commas as separators, which Load splits
                // again with TryParse(',').
                targetNode.SetAttributeValue("s0", gradingPointKeys.ToString(','));
            }

            // The flags are written only when true, so a missing s1 or s2 leaves the field at its
            // current value on load.
            if (isAbsolutePositionXFixedForMove)
            {
                targetNode.SetAttributeValue("s1", isAbsolutePositionXFixedForMove);
            }

            if (isAbsolutePositionYFixedForMove)
            {
                targetNode.SetAttributeValue("s2", isAbsolutePositionYFixedForMove);
            }

            // Base-class data is nested in its own pb child.
            targetNode.Add(base.Save(schema, new YElement("pb")));

            // v is added only when something else was written, so an empty item makes Save return
            // null.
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
        // A version of -1 is reported as WrongNode and stops the load with false.
        int version = node.VersionAttribute();
        if (version == -1)
        {
            FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
            return false;
        }

        if (version == 1)
        {
            // Values are read straight into the fields, bypassing the setters, so loading records
            // no task and raises no event.
            for (XmlKind attributeEnumerator = node.AttribIteratorXmlKindFirst(); attributeEnumerator != XmlKind.END; attributeEnumerator = node.AttribIteratorXmlKindNext())
            {
                switch (attributeEnumerator)
                {
                    case XmlKind.xmlns:
                        break;

                    case XmlKind.s0:
                        // The keys are stored only when parsed; a missing or unparsable s0
                        // is reported without stopping the load.
                        if (!node.AttribIteratorValue(out string? tempGradingPointKeys) || !tempGradingPointKeys.TryParse(',', out Key16[] parsedGradingPointKeys))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeEnumerator, FileReport.ErrorType.InvalidValue);
                        }
                        else
                        {
                            gradingPointKeys = parsedGradingPointKeys;
                        }
                        break;

                    case XmlKind.s1:
                        // A flag that fails to read is reported, and the load goes on.
                        if (!node.AttribIteratorValue(out isAbsolutePositionXFixedForMove))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeEnumerator, FileReport.ErrorType.InvalidValue, true);
                        }
                        break;

                    case XmlKind.s2:
                        if (!node.AttribIteratorValue(out isAbsolutePositionYFixedForMove))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attributeEnumerator, FileReport.ErrorType.InvalidValue, true);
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
            // An unsupported version is reported, yet the method still returns true with the
            // fields unchanged.
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
        }

        return true;
    }
}
