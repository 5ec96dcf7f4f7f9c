/*
 * Holds one row of a single-pattern-group table: a name and a sort index, on top of the row state
 * kept by TableItemRefBase. Each property setter records an undo task with the old and new value,
 * marks the owning table modified and raises TableItemChanged. Process replays those tasks in
 * either direction through the same setters. Save writes only non-default values as short
 * attributes, plus a nested "pb" element for the base state. Load reads them back straight into
 * the fields, so loading records no undo task and raises no event.
 */
using System;
using System.Data;
using Phx.Components.Infrastructure;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefSinglePatternGroup : TableItemRefBase, ITableItemRefSinglePatternGroup
{
    /// <summary>
    /// Holds the TableItemChanged subscribers. The event accessors forward to it, and
    /// FireTableItemChangedEvent raises it with the property that changed.
    /// </summary>
    private readonly WeakEvent tableItemChangedEvent = new WeakEvent("TableItemRefSinglePatternGroup.TableItemChanged");
    private string name = string.Empty;
    /// <summary>
    /// -1 means unset. Save omits t0 while the value is -1, so a row that was never sorted comes
    /// back as -1 after a save and load.
    /// </summary>
    private int sortIndex = -1;

    public TableItemRefSinglePatternGroup(TableRefSinglePatternGroup modifyParent)
        : base(modifyParent)
    {
    }

    public override ITableItemRefBase PhxCloneIntern()
    {
        // The copy gets a null parent, so the setters that CopyTo calls find no table to mark
        // modified.
        TableItemRefSinglePatternGroup tableItemRefSinglePatternGroup = new TableItemRefSinglePatternGroup(null);
        // withKey true carries the key over as well, which gives the clone the same identity data
        // as this row.
        CopyTo(tableItemRefSinglePatternGroup, withKey: true);
        return tableItemRefSinglePatternGroup;
    }

    public new ITableItemRefSinglePatternGroup PhxClone()
    {
        // The cast always holds because PhxCloneIntern creates only this class.
        return (ITableItemRefSinglePatternGroup)PhxCloneIntern();
    }

    public event EventHandler<EventArgs<TableItemRefSinglePatternGroupProperties>> TableItemChanged
    {
        add
        {
            tableItemChangedEvent.Add(value);
        }
        remove
        {
            tableItemChangedEvent.Remove(value);
        }
    }

    public override TableKind Kind => TableKind.SinglePatternGroups;

    ITableRefSinglePatternGroup ITableItemRefSinglePatternGroup.Table => (ITableRefSinglePatternGroup)modifyParent;

    internal TableRefSinglePatternGroup Table => (TableRefSinglePatternGroup)modifyParent;

    public string Name
    {
        get
        {
            return name;
        }

        set
        {
            // Equal values return early, so assigning the current name records no undo task,
            // leaves the table unmodified and raises no event.
            if (!(name != value))
                return;

            // The old value is captured before the field changes, which is what allows Process to
            // restore it on undo.
            this.AddTransactionTask(name, value, TableItemRefSinglePatternGroupProperties.Name);
            name = value;
            modifyParent?.SetModified();
            FireTableItemChangedEvent(TableItemRefSinglePatternGroupProperties.Name);
        }
    }

    public int SortIndex
    {
        get
        {
            return sortIndex;
        }

        set
        {
            if (sortIndex != value)
            {
                this.AddTransactionTask(sortIndex, value, TableItemRefSinglePatternGroupProperties.SortIndex);
                sortIndex = value;
                modifyParent?.SetModified();
                FireTableItemChangedEvent(TableItemRefSinglePatternGroupProperties.SortIndex);
            }
        }
    }

    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        // Casts to this class, so an item of another table kind throws InvalidCastException.
        CopyTo((TableItemRefSinglePatternGroup)item, withKey);
    }

    public void CopyTo(TableItemRefSinglePatternGroup target, bool withKey = false)
    {
        // The base state is copied first. Sort index and name then go through the setters, so the
        // target records an undo task and raises a change event for each value that differs from
        // its own.
        base.CopyTo(target, withKey);
        target.SortIndex = sortIndex;
        target.Name = name;
    }

    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        // Maps a base property to the member of this class's enum with the same name. Enum.Parse
        // throws ArgumentException when no member has that name, so every base property name must
        // also exist in TableItemRefSinglePatternGroupProperties.
        FireTableItemChangedEvent((TableItemRefSinglePatternGroupProperties)Enum.Parse(typeof(TableItemRefSinglePatternGroupProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefSinglePatternGroupProperties property)
    {
        tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefSinglePatternGroupProperties>(property));
    }

    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);

        // Tasks for a base property have already been handled by base.Process and stop here.
        if (dataTaskRef.Property is not TableItemRefSinglePatternGroupProperties property)
        {
            return;
        }

        switch (property)
        {
            case TableItemRefSinglePatternGroupProperties.Name:
                // Undo applies the value from before the change and redo the value after it. For
                // example, a rename from "A" to "B" is undone by setting "A".
                Name = processType == ProcessType.Undo ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                break;
            case TableItemRefSinglePatternGroupProperties.SortIndex:
                SortIndex = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                break;
            default:
                // A member of this enum with no case here throws, so each new property needs a
                // case.
                throw new ArgumentOutOfRangeException();
        }
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema picks the format. -1 means this dataset is not stored at all, 1 is the only
        // layout written, and any other number throws.
        int version = schema[(Enum)StorageDataIdentifier.dataset303];
        switch (version)
        {
            case -1:
                return null;
            case 1:
                if (sortIndex != -1)
                {
                    targetNode.SetAttributeValue("t0", sortIndex);
                }

                if (!string.IsNullOrEmpty(name))
                {
                    targetNode.SetAttributeValue("t1", name);
                }

                // The base state always goes into a child named "pb", which Load hands back to
                // base.Load.
                targetNode.Add(base.Save(schema, new YElement("pb")));
                // The version attribute is added only when something else was written, so a row
                // with only defaults and no base content leaves the node empty.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", version);
                }

                break;
            default:
                throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
        }

        // An empty node yields null. For example, sort index -1, an empty name and no base content
        // give no attributes and so no output.
        if (!targetNode.HasAttributes)
        {
            return null;
        }

        return targetNode;
    }

    public override bool Load(YElement node)
    {
        // A missing version (-1) fails the load. An unsupported version is reported, but the
        // method still returns true with every field unchanged.
        switch (node.VersionAttribute())
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            default:
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
            case 1:

                {
                    // Attributes are visited one by one. The version attribute is skipped, and
                    // unknown ones only raise a warning, so the load goes on.
                    for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.TagNotExisting; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.v:
                                continue;

                            case XmlKind.t0:
                                // The out argument writes straight into the field and bypasses the
                                // setter, so no undo task, modified flag or event results from
                                // loading.
                                if (!node.AttribIteratorValue<int>(out sortIndex))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                break;
                            case XmlKind.t1:
                                if (!node.AttribIteratorValue<string>(out name))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                    continue;
                                }

                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Child elements are handled after all attributes. Only "pb" is read; others
                    // are ignored with a warning.
                    for (XmlKind xmlKind = node.ElementIteratorXmlKindFirst(out YElement elem); xmlKind != XmlKind.TagNotExisting; xmlKind = node.ElementIteratorXmlKindNext(elem))
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.pb:
                                // A failure in the base state aborts the whole row with false.
                                if (!base.Load(elem))
                                    return false;
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, elem.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                }
        }

        return true;
    }
}
