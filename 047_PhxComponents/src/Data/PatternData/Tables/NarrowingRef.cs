/*
 * Holds four optional narrowing settings for a table item's shape line and keeps them undoable,
 * observable and persistable. When a value really changes, each setter follows the same sequence:
 * record the old and new value with the transaction manager, store the value, mark the owning
 * TableItemRefShapeLine modified, then raise Changed with the property's name. Process replays a
 * recorded task for undo or redo by assigning through those same setters. Save writes the non-null
 * values as attributes of a version-1 node. Load reads them back straight into the fields, so
 * loading raises no event, records no task and does not touch the owner.
 */
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.Tables;

using System;
using System.Data;
using System.Xml.Linq;
using JetBrains.Annotations;
using Infrastructure;

internal class NarrowingRef : INarrowingRef, IDataContractRef, IDataContract
{
    private readonly WeakEvent changedEvent = new ();
    /// <summary>
    /// The owning shape line: every change marks it modified, and its IsBare flag decides whether
    /// changes are recorded for undo.
    /// </summary>
    private readonly TableItemRefShapeLine tableItemShapeLine;

    public NarrowingRef([NotNull] TableItemRefShapeLine tableItemShapeLine)
    {
        this.tableItemShapeLine = tableItemShapeLine;
    }

    /// <summary>
    /// Interface callers see the line only through ITableItemRefShapeLine, while code inside the
    /// assembly uses the internal property below to get the concrete type.
    /// </summary>
    ITableItemRefShapeLine INarrowingRef.TableItemShapeLine => this.tableItemShapeLine;

    [NotNull]
    internal TableItemRefShapeLine TableItemShapeLine => this.tableItemShapeLine;

    /// <summary>
    /// Pushes the four values through the target's property setters, so on a NarrowingRef target
    /// each differing value is recorded, marks that target's owner modified and raises its Changed;
    /// the owning shape line itself is not copied.
    /// </summary>
    public void CopyTo(INarrowingRef target)
    {
        target.ShapeNarrowingLook = this.shapeNarrowingLook;
        target.Width = this.width;
        target.Increase = this.increase;
        target.FillingUnionKeyOrId = this.fillingUnionKeyOrId;
    }

    public event EventHandler<EventArgs<NarrowingRefProperties>> Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    private ShapeNarrowingLook? shapeNarrowingLook;
    public ShapeNarrowingLook? ShapeNarrowingLook 
    {
        get => this.shapeNarrowingLook;
        set
        {
            // Nullable comparison: null against null counts as equal, so assigning the same value
            // again records nothing and raises no event.
            if (this.shapeNarrowingLook != value)
            {
                // Recorded before the field changes, so the task still captures the value being
                // replaced.
                this.AddTransactionTask(this.shapeNarrowingLook, value, NarrowingRefProperties.ShapeNarrowingLook);
                this.shapeNarrowingLook = value;
                this.tableItemShapeLine.SetModified();
                this.FireChangedEvent(NarrowingRefProperties.ShapeNarrowingLook);
            }
        }
    }

    private ushort? width;
    public ushort? Width
    {
        get => this.width;
        set
        {
            if (this.width != value)
            {
                this.AddTransactionTask(this.width, value, NarrowingRefProperties.Width);
                this.width = value;
                this.tableItemShapeLine.SetModified();
                this.FireChangedEvent(NarrowingRefProperties.Width);
            }
        }
    }

    private int? increase;
    public int? Increase
    {
        get => this.increase;
        set
        {
            if (this.increase != value)
            {
                this.AddTransactionTask(this.increase, value, NarrowingRefProperties.Increase);
                this.increase = value;
                this.tableItemShapeLine.SetModified();
                this.FireChangedEvent(NarrowingRefProperties.Increase);
            }
        }
    }

    private UnionKeKeyOrId?  fillingUnionKeyOrId;
    public UnionKeKeyOrId? FillingUnionKeyOrId
    {
        get => this.fillingUnionKeyOrId;
        set
        {
            if (this.fillingUnionKeyOrId != value)
            {
                this.AddTransactionTask(this.fillingUnionKeyOrId, value, NarrowingRefProperties.FillingUnionKeyOrId);
                // Moves the owner's module usage from the old filling to the new one, passing
                // KeKey16.Empty for a null on either side; clearing a filling passes (old, Empty)
                // and setting one from nothing passes (Empty, new). Only this setter does this,
                // and it runs before the field is updated.
                this.tableItemShapeLine.UpdateModuleUsed(this.fillingUnionKeyOrId ?? KeKey16.Empty, value ?? KeKey16.Empty, this.tableItemShapeLine);
                this.fillingUnionKeyOrId = value;
                this.tableItemShapeLine.SetModified();
                this.FireChangedEvent(NarrowingRefProperties.FillingUnionKeyOrId);
            }
        }
    }
    
    private void FireChangedEvent(NarrowingRefProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<NarrowingRefProperties>(property));
    }

    /// <summary>
    /// Only a shape line that is not bare gets its changes recorded; a bare one applies the change
    /// with no undo history. If no transaction manager instance exists, nothing is recorded either.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        if (!this.tableItemShapeLine.IsBare)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }
    }

    /// <summary>
    /// Undo assigns the task's old value and any other process type its new value, through the
    /// public setter, so the owner is marked modified and Changed fires again. Tasks whose property
    /// is not a NarrowingRefProperties are ignored. Each cast expects the task to carry exactly the
    /// property's nullable type, for example ushort? for Width.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        switch (dataTaskRef.Property)
        {
            case NarrowingRefProperties narrowingRefProperties:
            {
                switch (narrowingRefProperties)
                {
                    case NarrowingRefProperties.ShapeNarrowingLook:
                        this.ShapeNarrowingLook = (processType == ProcessType.Undo) ? ((IDataTaskRef<ShapeNarrowingLook?>)dataTaskRef).OldValue : ((IDataTaskRef<ShapeNarrowingLook?>)dataTaskRef).NewValue;
                        break;
                    case NarrowingRefProperties.Width:
                        this.Width = (processType == ProcessType.Undo) ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    case NarrowingRefProperties.Increase:
                        this.Increase = (processType == ProcessType.Undo) ? ((IDataTaskRef<int?>)dataTaskRef).OldValue : ((IDataTaskRef<int?>)dataTaskRef).NewValue;
                        break;
                    case NarrowingRefProperties.FillingUnionKeyOrId:
                        this.FillingUnionKeyOrId = (processType == ProcessType.Undo) ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;
                    
                    // A NarrowingRefProperties member without a case here throws, so a new
                    // property needs a case next to its setter.
                    default: throw new ArgumentOutOfRangeException();
                }

                break;
            }
        }
    }
    
    public YElement? Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema supplies the storage version for this data; -1 means it is not stored, and
        // Save returns null without touching the node.
        var version = schema[StorageDataIdentifier.dataset191];
        if (version != -1)
        {
            switch (version)
            {
                case 1:
                {
                    if (this.shapeNarrowingLook.HasValue)
                    {
                        targetNode.SetAttributeValue(XmlKind.StitchPatternNarrowingLook, this.shapeNarrowingLook.Value);
                    }

                    if (this.width.HasValue)
                    {
                        targetNode.SetAttributeValue(XmlKind.Width, this.width.Value);
                    }

                    if (this.increase.HasValue)
                    {
                        targetNode.SetAttributeValue(XmlKind.Increase, this.increase.Value);
                    }

                    if (this.fillingUnionKeyOrId.HasValue)
                    {
                        targetNode.SetAttributeValue(XmlKind.FillingUnionKeyOrId, this.fillingUnionKeyOrId.Value);
                    }

                    // The version attribute is added only when something else was written, so a
                    // reference with all four values null leaves the node empty.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue(XmlKind.Version, version);
                    }

                    break;
                }
                // Any schema version other than -1 or 1 throws instead of writing.
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            // Returns null for an empty node; with only Width = 5 set, the node comes back with a
            // width attribute and a version attribute of 1.
            return targetNode.HasAttributes ? targetNode : null;
        }

        return null;
    }

    public bool Load(YElement node)
    {
        var version = node.VersionAttribute();
        // A version of -1 skips everything and is reported as a wrong node, returning false.
        if (version != -1)
        {
            switch (version)
            {
                case 1:
                {
                    // Walks the node's attributes with its iterator until the kind comes back as
                    // -1; the value reads below take the attribute the iterator currently stands
                    // on.
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); (int)xmlKind != -1; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.Version:
                                break;
                            // t4 is accepted and skipped without the warning that other unknown
                            // attributes get.
                            case XmlKind.t4:
                                break;
                            case XmlKind.StitchPatternNarrowingLook:
                                // If the value can't be read or isn't a ShapeNarrowingLook name,
                                // the error is reported, the field keeps its previous value and
                                // loading moves on to the next attribute.
                                if (!node.AttribIteratorValue(out string? shapeNarrowingLook) || !Enum.TryParse(shapeNarrowingLook, out ShapeNarrowingLook shapeNarrowingLookValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                // Assigned to the field, not the property, so loading is not
                                // recorded, does not mark the owner modified and does not raise
                                // Changed.
                                this.shapeNarrowingLook = shapeNarrowingLookValue;
                                break;
                            case XmlKind.Width:
                                if (!node.AttribIteratorValue(out ushort width))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                this.width = width;
                                break;
                            case XmlKind.Increase:
                                if (!node.AttribIteratorValue(out int increase))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                this.increase = increase;
                                break;
                            case XmlKind.FillingUnionKeyOrId:
                                if (!node.AttribIteratorValue(out string? fillingUnionKeyOrId) || !UnionKeKeyOrId.TryParse(fillingUnionKeyOrId, out var fillingUnionKeyOrIdValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                // Unlike the setter, loading a filling does not call
                                // UpdateModuleUsed on the owner.
                                this.fillingUnionKeyOrId = fillingUnionKeyOrIdValue;
                                break;
                            
                            // Unknown attributes only produce a warning, and the load still
                            // returns true.
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                }
                // Any version other than 1 is reported as unsupported and the load returns false.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, nameof(node.VersionAttribute), FileReport.ErrorType.VersionUnsupported);
                    return false;
            }

            return true;
        }

        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
        return false;
    }
}
