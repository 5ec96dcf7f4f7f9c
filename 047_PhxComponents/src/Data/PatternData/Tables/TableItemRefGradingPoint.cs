/*
 * Holds one grading point row of a pattern table: four scalar attributes and a list of dependency
 * refs, with every edit undoable. Each property setter and the add and remove dependency methods
 * follow the same sequence: record a transaction task with the old and new values, change the
 * state, mark the owning table modified and raise a change event. Process replays those recorded
 * tasks in either direction by calling the same setters and collection methods. Save and Load map
 * the state to a versioned XML node, writing only non-default attributes and nesting dependencies
 * and base data as child elements.
 */
namespace Phx.Components.Data.PatternData.Tables;

using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Phx.Components;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using System.Xml.Linq;

/// <summary>
/// The table item reference gradingpoint represents a TableItemGradingPoint in the table.
/// </summary>
internal class TableItemRefGradingPoint : TableItemRefBase, ITableItemRefGradingPoint
{
    /// <summary>
    /// Listeners of TableItemChanged are held in this WeakEvent; the event accessors only forward
    /// add and remove to it, and FireTableItemChangedEvent raises it.
    /// </summary>
    readonly WeakEvent tableItemChangedEvent = new WeakEvent();
    readonly WeakEvent collectionChangedEvent = new WeakEvent();
    /// <summary>
    /// Dependency refs owned by this item, in insertion order; edits change it through
    /// AddDependency and RemoveDependency, while Load adds to it directly.
    /// </summary>
    readonly List<GradingPointDependencyRef> dependencies = [];

    /// <summary>
    /// Backing fields for the four properties below; Load fills them through out parameters and so
    /// does not go through the setters.
    /// </summary>
    private Guid shapeTypeControlId;
    private bool isOnSymmetryAxis;
    private Key16 fabricPieceKey;
    private OriginKind originKind;

    #region CTOR
    /// <summary>
    /// modifyParent may be null, as in clones; every setter uses ?. on it, so a parentless item
    /// skips SetModified but still fires its events.
    /// </summary>
    public TableItemRefGradingPoint(TableRefBase modifyParent) : base(modifyParent)
    {
    }
    #endregion

    #region Clone

    /// <summary>
    /// The clone gets a null parent and receives all values, key included, through CopyTo, so its
    /// dependencies are fresh copies rather than shared refs.
    /// </summary>
    public override ITableItemRefBase PhxCloneIntern()
    {
        var clone = new TableItemRefGradingPoint(null);
        this.CopyTo(clone, true);
        return clone;
    }

    public ITableItemRefGradingPoint PhxClone()
    {
        // The cast holds because PhxCloneIntern always builds a TableItemRefGradingPoint.
        return (ITableItemRefGradingPoint)this.PhxCloneIntern();
    }
    #endregion
    #region Event

    public event EventHandler<EventArgs<TableItemRefGradingPointProperties>> TableItemChanged
    {
        add { tableItemChangedEvent.Add(value); }
        remove { tableItemChangedEvent.Remove(value); }
    }

    public event EventHandler<EventArgs<GradingPointDependenciesChangeType, IGradingPointDependencyRef>> ItemsCollectionChanged
    {
        add { collectionChangedEvent.Add(value); }
        remove { collectionChangedEvent.Remove(value); }
    }
    #endregion
    #region Properties

    public override TableKind Kind => TableKind.GradingPoint;

    public Guid ShapeTypeControlId
    {
        get
        {
            return this.shapeTypeControlId;
        }

        set
        {
            // The transaction task is added before the assignment so it captures the old value; an
            // equal value skips the whole block, so no task, modified mark or event is produced.
            // The other three setters follow the same order.
            if (this.shapeTypeControlId != value)
            {
                this.AddTransactionTask(this.shapeTypeControlId, value, TableItemRefGradingPointProperties.ShapeTypeControlId);

                this.shapeTypeControlId = value;

                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefGradingPointProperties.ShapeTypeControlId);
            }
        }
    }

    public bool IsOnSymmetryAxis
    {
        get
        {
            return this.isOnSymmetryAxis;
        }

        set
        {
            if (this.isOnSymmetryAxis != value)
            {
                this.AddTransactionTask(this.isOnSymmetryAxis, value, TableItemRefGradingPointProperties.IsOnSymmetryAxis);

                this.isOnSymmetryAxis = value;

                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefGradingPointProperties.IsOnSymmetryAxis);
            }
        }
    }

    public Key16 FabricPieceKey
    {
        get
        {
            return this.fabricPieceKey;
        }

        set
        {
            // Equality is judged on Key alone, so assigning a Key16 whose Key matches the current
            // one is ignored.
            if (this.fabricPieceKey.Key != value.Key)
            {
                this.AddTransactionTask(this.fabricPieceKey, value, TableItemRefGradingPointProperties.FabricPieceKey);

                this.fabricPieceKey = value;

                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefGradingPointProperties.FabricPieceKey);
            }
        }
    }

    public OriginKind OriginKind
    {
        get
        {
            return this.originKind;
        }

        set
        {
            if (this.originKind != value)
            {
                this.AddTransactionTask(this.originKind, value, TableItemRefGradingPointProperties.OriginKind);

                this.originKind = value;

                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefGradingPointProperties.OriginKind);
            }
        }
    }

    /// <summary>
    /// Exposes the internal list typed as read-only; changes go through AddDependency and
    /// RemoveDependency.
    /// </summary>
    public IReadOnlyList<IGradingPointDependencyRef> Dependencies => dependencies;
    #endregion
    #region Dependeny
    public IGradingPointDependencyRef CreateDependency(GradingPointDependendyKind kind)
    {
        // Returns a new ref with no parent and the given kind; it belongs to no list until
        // AddDependency is called with it.
        return new GradingPointDependencyRef(null, kind);
    }

    public void AddDependency(IGradingPointDependencyRef dependency)
    {
        // Only a dependency reporting IsBare is taken, and any other is ignored without error. The
        // cast below needs the concrete GradingPointDependencyRef type and throws
        // InvalidCastException for other implementations.
        if (dependency.IsBare)
        {
            GradingPointDependencyRef gpDependencyRef = (GradingPointDependencyRef)dependency;
            // Relocating to this item's table happens before the transaction task is recorded; the
            // old value null marks the task as an addition.
            gpDependencyRef.Relocate(this.modifyParent);

            this.AddTransactionTask<GradingPointDependencyRef>(null, gpDependencyRef, GradingPointDependenciesChangeType.Added);

            this.dependencies.Add(gpDependencyRef);

            this.modifyParent?.SetModified();
            this.FireCollectionChangedEvent(GradingPointDependenciesChangeType.Added, gpDependencyRef);
        }
    }

    public void RemoveDependency(IGradingPointDependencyRef dependency)
    {
        // Removing a dependency that is not in the list does nothing. Otherwise the list entry
        // goes first, then the task with the old value set and the new value null, then
        // Relocate(null) detaches the ref from the table.
        if (this.dependencies.Contains(dependency))
        {
            GradingPointDependencyRef gpDependencyRef = (GradingPointDependencyRef)dependency;

            this.dependencies.Remove(gpDependencyRef);

            this.AddTransactionTask<GradingPointDependencyRef>(gpDependencyRef, null, GradingPointDependenciesChangeType.Removed);
            gpDependencyRef.Relocate(null);

            this.modifyParent?.SetModified();
            this.FireCollectionChangedEvent(GradingPointDependenciesChangeType.Removed, gpDependencyRef);
        }
    }

    public void RemoveAllDependencies()
    {
        // ToList takes a snapshot because RemoveDependency shrinks the list, and List.ForEach on
        // the live list would throw InvalidOperationException once it is modified mid-iteration.
        // Each removal records its own transaction task and event.
        this.dependencies.ToList().ForEach(this.RemoveDependency);
    }
    #endregion
    #region Copy

    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        // Throws InvalidCastException when the target is a different table item type.
        this.CopyTo((TableItemRefGradingPoint)item, withKey);
    }

    public void CopyTo(TableItemRefGradingPoint target, bool withKey = false)
    {
        // Values are assigned through the target's setters, so the target records tasks, marks its
        // parent modified and fires events only for fields that actually differ.
        base.CopyTo(target, withKey);

        target.ShapeTypeControlId = this.shapeTypeControlId;
        target.IsOnSymmetryAxis = this.isOnSymmetryAxis;
        target.FabricPieceKey = this.fabricPieceKey;
        target.OriginKind = this.originKind;

        // The target's list is first emptied through a snapshot. Each source dependency is then
        // rebuilt as a new ref of the same kind, filled by its own CopyTo and added, so source and
        // target never share dependency instances.
        target.Dependencies.ToList().ForEach(target.RemoveDependency);
        foreach (var dependency in this.dependencies)
        {
            var targetDependency = target.CreateDependency(dependency.Kind);
            dependency.CopyTo(targetDependency);
            target.AddDependency(targetDependency);
        }
    }
    #endregion
    #region TableItemRefBase

    /// <summary>
    /// Base property events are translated by name: Enum.Parse throws ArgumentException if
    /// TableItemRefGradingPointProperties has no member named like the base property, so every base
    /// property raised here needs a same-named member.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        this.FireTableItemChangedEvent((TableItemRefGradingPointProperties)Enum.Parse(typeof(TableItemRefGradingPointProperties), property.ToString()));
    }
    #endregion
    /// <summary>
    /// Raised after each setter change and by the override above; the args carry only which
    /// property changed, not its values.
    /// </summary>
    private void FireTableItemChangedEvent(TableItemRefGradingPointProperties property)
    {
        this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefGradingPointProperties>(property));
    }

    private void FireCollectionChangedEvent(GradingPointDependenciesChangeType changeType, IGradingPointDependencyRef item)
    {
        // The args carry the change type and the affected ref, so additions and removals can be
        // told apart.
        this.collectionChangedEvent.FireEvent(this, new EventArgs<GradingPointDependenciesChangeType, IGradingPointDependencyRef>(changeType, item));
    }
    #region Data

    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Base properties are handled by base.Process; a task whose Property is neither of the
        // enum types below is left alone here.
        base.Process(dataTaskRef, processType);
        if (dataTaskRef.Property is TableItemRefGradingPointProperties tableItemGradingPointProperties)
        {
            switch (tableItemGradingPointProperties)
            {
                case TableItemRefGradingPointProperties.ShapeTypeControlId:
                    // Undo applies the task's OldValue and any other process type applies
                    // NewValue. Both go through the setter, so the usual modified mark and event
                    // follow.
                    this.ShapeTypeControlId = (processType == ProcessType.Undo) ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                    break;
                case TableItemRefGradingPointProperties.IsOnSymmetryAxis:
                    this.IsOnSymmetryAxis = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                    break;
                case TableItemRefGradingPointProperties.FabricPieceKey:
                    this.FabricPieceKey = (processType == ProcessType.Undo) ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                    break;
                case TableItemRefGradingPointProperties.OriginKind:
                    this.OriginKind = (processType == ProcessType.Undo) ? ((IDataTaskRef<OriginKind>)dataTaskRef).OldValue : ((IDataTaskRef<OriginKind>)dataTaskRef).NewValue;
                    break;
                default:
                    // An enum value with no case here throws.
                    throw new ArgumentOutOfRangeException();
            }
        }
        else if (dataTaskRef.Property is GradingPointDependenciesChangeType tableItemGradingPointDependenciesChangeType)
        {
            switch (tableItemGradingPointDependenciesChangeType)
            {
                case GradingPointDependenciesChangeType.Added:
                    // An Added task carries the ref in NewValue: undo removes it, and redo adds it
                    // again. AddDependency takes it back only if IsBare reports true at that
                    // point.
                    if (((IDataTaskRef<GradingPointDependencyRef>)dataTaskRef).NewValue != null)
                    {
                        if (processType == ProcessType.Undo)
                        {
                            this.RemoveDependency(((IDataTaskRef<GradingPointDependencyRef>)dataTaskRef).NewValue);
                        }
                        else
                        {
                            this.AddDependency(((IDataTaskRef<GradingPointDependencyRef>)dataTaskRef).NewValue);
                        }
                    }

                    break;
                case GradingPointDependenciesChangeType.Removed:
                    // A Removed task carries the ref in OldValue, so the directions are swapped:
                    // undo re-adds it and redo removes it again.
                    if (((IDataTaskRef<GradingPointDependencyRef>)dataTaskRef).OldValue != null)
                    {
                        if (processType == ProcessType.Undo)
                        {
                            this.AddDependency(((IDataTaskRef<GradingPointDependencyRef>)dataTaskRef).OldValue);
                        }
                        else
                        {
                            this.RemoveDependency(((IDataTaskRef<GradingPointDependencyRef>)dataTaskRef).OldValue);
                        }
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
    #endregion
    #region Load / Save

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema chooses the write format for this data set; -1 means it is not written, and
        // null is returned.
        int version = schema[StorageDataIdentifier.dataset024];
        if (version != -1)
        {
            switch (version)
            {
                // Only format 3 is written; any other version throws VersionNotFoundException.
                case 3:
                    // Attributes are written only when they differ from Guid.Empty, false, Key 0
                    // and OriginKind.None. Load does not reset fields, so an omitted attribute
                    // leaves the loading item's existing value in place.
                    if (this.shapeTypeControlId != Guid.Empty)
                    {
                        targetNode.SetAttributeValue("t0", this.shapeTypeControlId);
                    }

                    if (this.isOnSymmetryAxis)
                    {
                        targetNode.SetAttributeValue("t1", this.isOnSymmetryAxis);
                    }

                    if (this.fabricPieceKey.Key != 0)
                    {
                        // The key is written as its numeric value cast to int. originKind below is
                        // written as the enum value, which version 3 Load reads back by name with
                        // Enum.TryParse.
                        targetNode.SetAttributeValue("t2", (int)this.fabricPieceKey.Key);
                    }

                    if (this.originKind != OriginKind.None)
                    {
                        targetNode.SetAttributeValue("t3", this.originKind);
                    }

                    // Each dependency becomes an n0 child and the base data a pb child, matching
                    // the element cases in Load.
                    foreach (GradingPointDependencyRef dependency in dependencies)
                    {
                        targetNode.Add(dependency.Save(schema, new YElement("n0")));
                    }

                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version stamp v is set only when something was written. Example: an item
                    // with only IsOnSymmetryAxis true, no dependencies and no base child gets
                    // t1="true" and v="3"; an item with nothing to write gets no v, and null is
                    // returned below.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }

                    break;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
            }

            // Once v is set, HasAttributes is true whenever anything was written, so null means an
            // empty node.
            return !targetNode.HasAttributes ? null : (YElement)targetNode;
        }

        return null;
    }

    public override bool Load(YElement node)
    {
        // The v attribute selects the reader; -1 reports a wrong node and aborts with false.
        int version = node.VersionAttribute();

        switch (version)
        {
            case -1:
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 2:
                // Both readers clear the dependencies but leave the four fields as they were, so
                // attributes missing from the node keep the item's current values. Values go
                // straight into the fields and the list, with no transaction tasks, modified mark
                // or events.
                this.dependencies.Clear();

                // In the version 2 loop, unknown attribute kinds, v among them, are skipped
                // without a warning.
                XmlKind xmlKind = node.AttribIteratorXmlKindFirst();
                while (xmlKind != XmlKind.Invalid)
                {
                    switch (xmlKind)
                    {
                        case XmlKind.t0:
                            // If the value cannot be read, the field is untouched. If it is read
                            // but does not parse, Guid.TryParse leaves Guid.Empty. Either way an
                            // InvalidValue error is reported and loading goes on.
                            if (!node.AttribIteratorValue(out string shapeTypeControlIdString) || !Guid.TryParse(shapeTypeControlIdString, out this.shapeTypeControlId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out this.isOnSymmetryAxis))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out this.fabricPieceKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t3:
                            if (!node.AttribIteratorValue(out bool tmp))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }
                            else
                            {
                                // Version 2 stored the origin as a bool: true reads as
                                // OriginKind.Left and false as OriginKind.None. Version 3
                                // stores the enum name instead.
                                // this.originKind = tmp ? OriginKind.Left : OriginKind.None; (other version: OriginKind holds no Left)
                            }

                            break;
                        default:
                            break;
                    }

                    xmlKind = node.AttribIteratorXmlKindNext();
                }

                YElement element;
                xmlKind = node.ElementIteratorXmlKindFirst(out element);
                while (xmlKind != XmlKind.Invalid)
                {
                    switch (xmlKind)
                    {
                        case XmlKind.n0:
                            // Each n0 child becomes a new ref attached to this item's table,
                            // created with kind Mirror before its own Load runs. A failing child
                            // aborts with false, leaving the dependencies read so far in the list.
                            GradingPointDependencyRef newDependency = new GradingPointDependencyRef(this.modifyParent, GradingPointDependendyKind.Mirror);
                            if (!newDependency.Load(element))
                            {
                                return false;
                            }

                            this.dependencies.Add(newDependency);
                            break;
                        // pb holds the base-class data; version 2 skips other child kinds without
                        // a warning.
                        case XmlKind.pb:
                            if (!base.Load(element))
                            {
                                return false;
                            }
                            break;
                    }

                    xmlKind = node.ElementIteratorXmlKindNext(element);
                }

                break;
            case 3:
                this.dependencies.Clear();

                // Version 3 reads the same attributes as version 2 but reports unknown ones as
                // ignored-value warnings.
                for (xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.Invalid; xmlKind = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKind)
                    {
                        case XmlKind.v:  // version has already been checked so it is ignored now
                            break;
                        case XmlKind.t0:
                            if (!node.AttribIteratorValue(out string shapeTypeControlIdString) || !Guid.TryParse(shapeTypeControlIdString, out this.shapeTypeControlId))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t1:
                            if (!node.AttribIteratorValue(out this.isOnSymmetryAxis))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t2:
                            if (!node.AttribIteratorValue(out this.fabricPieceKey))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        case XmlKind.t3:
                            // OriginKind is read by enum name. Text that does not parse leaves the
                            // field at the enum's zero value, and an error is reported.
                            if (!node.AttribIteratorValue(out string enumString) || !Enum.TryParse(enumString, out this.originKind))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                            }

                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                for (xmlKind = node.ElementIteratorXmlKindFirst(out element); xmlKind != XmlKind.Invalid; xmlKind = node.ElementIteratorXmlKindNext(element))
                {
                    switch (xmlKind)
                    {
                        case XmlKind.n0:
                            // As in version 2, a dependency that fails to load ends Load with
                            // false.
                            GradingPointDependencyRef newDependency = new GradingPointDependencyRef(this.modifyParent, GradingPointDependendyKind.Mirror);
                            if (!newDependency.Load(element))
                            {
                                return false;
                            }

                            this.dependencies.Add(newDependency);
                            break;
                        case XmlKind.pb:
                            if (!base.Load(element))
                            {
                                return false;
                            }

                            break;
                        default:
                            // Unknown child elements produce a warning naming the element and are
                            // skipped.
                            FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }

                break;
            default:
                // An unsupported version is reported as an error, and nothing is read from the
                // node.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }

        // false comes only from version -1 or a failing child Load; attribute errors are reported,
        // and Load still returns true.
        return true;
    }
    #endregion
}
