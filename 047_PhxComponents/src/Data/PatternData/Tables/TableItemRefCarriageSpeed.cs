/*
 * Models one carriage-speed entry of a parameter table: an item type, an optional msec index, a
 * main node holding the default speed and description, and per-single-pattern nodes keyed by Key16
 * that can override those values. Every effective change to the type, the index or the node set
 * records a transaction task, marks the parent table modified, raises a local event and publishes
 * aggregator messages. Process replays those tasks for undo and redo. GetSpeed and GetDescription
 * look first at the node of the given single pattern and fall back to the main node. Save and Load
 * write and read a versioned YElement with attributes t0 and t1 and child elements n0, n1 and pb.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables;

internal class TableItemRefCarriageSpeed : TableItemRefParameterBase, ITableItemRefCarriageSpeed
{
    public override TableKind Kind => TableKind.CarriageSpeed;

    /// <summary>
    /// Cast of the parent passed at construction or relocation; null when the item is detached, as
    /// clones are until relocated.
    /// </summary>
    [CanBeNull]
    internal TableRefCarriageSpeed Table => (TableRefCarriageSpeed)this.modifyParent;

    /// <summary>
    /// Defaults to Undefined; Load replaces Undefined with Index once loading ends, so loaded items
    /// always carry a concrete type.
    /// </summary>
    private TableItemCarriageSpeedType itemType;
    /// <summary>
    /// Null means no index is set; Save then omits attribute t1 and Load maps an empty t1 back to
    /// null.
    /// </summary>
    private ushort? msecIndex;

    /// <summary>
    /// Created with Key16.Empty and kept outside the nodes dictionary, so it can never be removed
    /// or replaced by AddNode, RemoveNode or RemoveInvalidNodes.
    /// </summary>
    private readonly TableItemRefNodeCarriageSpeed mainNode;

    /// <summary>
    /// At most one override node per single-pattern key; AddNode enforces this by throwing, while
    /// Load overwrites through the indexer.
    /// </summary>
    private readonly Dictionary<Key16, TableItemRefNodeCarriageSpeed> nodes = new Dictionary<Key16, TableItemRefNodeCarriageSpeed>();

    private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

    /// <summary>
    /// Subscriptions are kept in the WeakEvent instance rather than a normal delegate field; fired
    /// by FireTableItemChangedEvent for both this type's and the base types' property changes.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefCarriageSpeedProperties>> TableItemChanged
    {
        add => this.tableItemChangedEvent.Add(value);
        remove => this.tableItemChangedEvent.Remove(value);
    }

    private readonly WeakEvent collectionChangedEvent = new WeakEvent();

    /// <summary>
    /// Raised after a node is added or removed, once the dictionary update is done and outside the
    /// lock.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeCarriageSpeed>> NodesCollectionChanged
    {
        add => this.collectionChangedEvent.Add(value);
        remove => this.collectionChangedEvent.Remove(value);
    }

    /// <summary>
    /// modifyParent may be null, as PhxCloneIntern passes; the main node gets this item as its
    /// owner and its defaults immediately, so MainNode is never null.
    /// </summary>
    public TableItemRefCarriageSpeed(TableRefBase modifyParent)
        : base(modifyParent)
    {
        this.mainNode = new TableItemRefNodeCarriageSpeed(this, Key16.Empty);
        this.mainNode.InitDefaults();
    }

    /// <summary>
    /// Builds the copy detached (null parent) and then copies everything including the key, so the
    /// SetModified calls during copying have no parent to reach.
    /// </summary>
    public override ITableItemRefBase PhxCloneIntern()
    {
        TableItemRefCarriageSpeed copy = new TableItemRefCarriageSpeed(null);
        this.CopyTo(copy, true);
        return copy;
    }

    public ITableItemRefCarriageSpeed PhxClone()
    {
        return (ITableItemRefCarriageSpeed)this.PhxCloneIntern();
    }

    public override string ToString()
    {
        // The main node's Description is passed to the translation lookup, so the text shows the
        // translated default description, not any per-pattern override.
        return base.ToString() + " " + TranslationManager.GetTextByGID(this.mainNode.Description);
    }
    #region Relocation

    internal override void Relocate(TableRefBase tableRefBase)
    {
        // Nodes are pointed back at this item while it belongs to a table and detached (null) when
        // the item itself is detached; the main node is not relocated here.
        base.Relocate(tableRefBase);

        foreach (KeyValuePair<Key16, TableItemRefNodeCarriageSpeed> pair in this.nodes)
        {
            pair.Value.Relocate(tableRefBase != null ? this : null);
        }
    }

    #endregion Relocation

    #region Implementation of ITableItemRefCarriageSpeed

    public override bool IsDirectValue => this.itemType == TableItemCarriageSpeedType.Direct;

    public TableItemCarriageSpeedType ItemType
    {
        get => this.itemType;
        set
        {
            // Assigning the current value does nothing: no transaction task, no modified flag and
            // no events.
            if (this.itemType != value)
            {
                // The old and new values are recorded under the ItemType key before the field
                // changes; Process uses OldValue on undo and NewValue otherwise.
                this.AddTransactionTask(this.itemType, value, TableItemRefCarriageSpeedProperties.ItemType);

                this.itemType = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefCarriageSpeedProperties.ItemType);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public ushort? MsecIndex
    {
        get => this.msecIndex;
        set
        {
            // Nullable comparison: null to null is no change, null to 0 is a change.
            if (this.msecIndex != value)
            {
                this.AddTransactionTask(this.msecIndex, value, TableItemRefCarriageSpeedProperties.MsecIndex);

                this.msecIndex = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefCarriageSpeedProperties.MsecIndex);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    /// <summary>
    /// Always yields the main node first, then the per-pattern nodes in dictionary order; an item
    /// with no overrides yields exactly one node.
    /// </summary>
    public IEnumerable<ITableItemRefNodeCarriageSpeed> Nodes
    {
        get
        {
            yield return this.mainNode;
            foreach (TableItemRefNodeCarriageSpeed node in this.nodes.Values)
            {
                yield return node;
            }
        }
    }

    public ITableItemRefNodeCarriageSpeed MainNode => this.mainNode;

    /// <summary>
    /// The node is created detached (null owner) and is not stored; it becomes part of this item
    /// only when passed to AddNode, which relocates it.
    /// </summary>
    public ITableItemRefNodeCarriageSpeed CreateNode(Key16 singlePatternKey)
    {
        return new TableItemRefNodeCarriageSpeed(null, singlePatternKey);
    }

    public ITableItemRefNodeCarriageSpeed CreateNode(ISinglePatternData singlePattern)
    {
        return new TableItemRefNodeCarriageSpeed(null, singlePattern.Key);
    }

    /// <summary>
    /// Throws ArgumentException for a key already present; a node of another implementation passes
    /// that check but is then ignored without error.
    /// </summary>
    public void AddNode(ITableItemRefNodeCarriageSpeed node)
    {
        if (this.nodes.ContainsKey(node.SinglePatternKey))
        {
            throw new ArgumentException("Each single pattern can have only one node", nameof(node));
        }
        if (node is TableItemRefNodeCarriageSpeed internalNode)
        {
            // Relocated before it is stored, so the node already points at this item when
            // collection-changed subscribers see it.
            internalNode.Relocate(this);
            // The transaction task, the dictionary insert and the modified flag happen together
            // under the lock; events are raised after it is released.
            lock (this.nodes)
            {
                this.AddTransactionTask(null, internalNode, TableItemRefNodesChangeType.Added);
                this.nodes.Add(internalNode.SinglePatternKey, internalNode);
                this.modifyParent?.SetModified();
            }

            this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, internalNode);
            // The modify message is published only when IoStatus allows it; the collection-changed
            // event above is raised regardless.
            if (IoStatus.IsSendModificationToOutOfDate)
            {
                EventAggregator.MultiPublish(new TableItemModifyMessage(node));
            }
        }
    }

    public void RemoveNode(ITableItemRefNodeCarriageSpeed node)
    {
        // Only this implementation is handled; anything else is a no-op.
        if (node is TableItemRefNodeCarriageSpeed internalNode)
        {
            bool removed;
            lock (this.nodes)
            {
                // Removal is by the node's key, so a different node instance with the same
                // SinglePatternKey would be removed too.
                removed = this.nodes.Remove(internalNode.SinglePatternKey);
            }

            // Nothing is recorded or raised when the key was absent, so removing twice is
            // harmless.
            if (removed)
            {
                this.AddTransactionTask(internalNode, null, TableItemRefNodesChangeType.Removed);
                // Detached after the transaction task is recorded, leaving the node object intact
                // for a later undo to re-add it.
                internalNode.Relocate(null);
                this.modifyParent?.SetModified();
                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, internalNode);
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    // TableItem is set explicitly because the removed node is already detached and
                    // no longer points at this item.
                    EventAggregator.MultiPublish(new TableItemModifyMessage(internalNode) { TableItem = this });
                }
            }
        }
    }

    /// <summary>
    /// Same flow as the node overload, but the node is found by the single pattern's key; an
    /// unknown pattern does nothing.
    /// </summary>
    public void RemoveNode(ISinglePatternData singlePattern)
    {
        if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeCarriageSpeed internalNode))
        {
            bool removed;
            lock (this.nodes)
            {
                removed = this.nodes.Remove(singlePattern.Key);
            }

            if (removed)
            {
                this.AddTransactionTask(internalNode, null, TableItemRefNodesChangeType.Removed);
                internalNode.Relocate(null);
                this.modifyParent?.SetModified();
                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, internalNode);
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(internalNode) { TableItem = this });
                }
            }
        }
    }

    /// <summary>
    /// Key-based variant used by CopyTo to clear a target; the key lookup must succeed before
    /// anything is removed or recorded.
    /// </summary>
    public void RemoveNode(Key16 singlePatternKey)
    {
        if (this.nodes.TryGetValue(singlePatternKey, out TableItemRefNodeCarriageSpeed internalNode))
        {
            bool removed;
            lock (this.nodes)
            {
                removed = this.nodes.Remove(singlePatternKey);
            }

            if (removed)
            {
                this.AddTransactionTask(internalNode, null, TableItemRefNodesChangeType.Removed);
                internalNode.Relocate(null);
                this.modifyParent?.SetModified();
                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, internalNode);
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(internalNode) { TableItem = this });
                }
            }
        }
    }

    public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
    {
        // Compares the raw numeric part of each Key16, so only that value decides whether a node's
        // pattern still exists.
        HashSet<ushort> existingKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
        // Iterates a snapshot because RemoveNode changes the dictionary during the loop.
        foreach (KeyValuePair<Key16, TableItemRefNodeCarriageSpeed> pair in this.nodes.ToList())
        {
            // Keys whose numeric part is 0 are kept even when no existing pattern has that key.
            // Example: existing keys {3, 5} and nodes {0, 3, 7} remove only node 7.
            if (pair.Key.Key != 0 && !existingKeys.Contains(pair.Key.Key))
            {
                this.RemoveNode(pair.Value);
            }
        }
    }

    /// <summary>
    /// A per-pattern node overrides only when its Description is non-null; otherwise, or when the
    /// pattern has no node, the main node's Description is returned, which may itself be null.
    /// </summary>
    public string GetDescription(ISinglePatternData singlePattern)
    {
        if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeCarriageSpeed node))
        {
            if (node.Description != null)
            {
                return node.Description;
            }
        }
        return this.mainNode.Description;
    }

    /// <summary>
    /// Resolution order: the pattern node's Speed, then the main node's Speed. Example: pattern
    /// node Speed null and main Speed 120 gives 120; with both null the call throws.
    /// </summary>
    public ushort GetSpeed(ISinglePatternData singlePattern)
    {
        if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeCarriageSpeed node))
        {
            if (node.Speed.HasValue)
            {
                return node.Speed.Value;
            }
        }
        if (this.mainNode.Speed.HasValue)
        {
            return this.mainNode.Speed.Value;
        }
        throw new TableItemParameterItemValueException(this.Kind, "Speed");
    }

    #endregion Implementation of ITableItemRefCarriageSpeed

    /// <summary>
    /// The cast throws InvalidCastException when item is another table-item type.
    /// </summary>
    public override void CopyTo(ITableItemRefBase item, bool withKey)
    {
        this.CopyTo((TableItemRefCarriageSpeed)item, withKey);
    }

    /// <summary>
    /// Beyond the base check, copying is allowed only between items of the same ItemType.
    /// </summary>
    public override bool CanCopyTo(ITableItemRefBase item)
    {
        if (!base.CanCopyTo(item))
        {
            return false;
        }

        // item is cast without a type test, so this relies on base.CanCopyTo having rejected other
        // item types.
        return ((TableItemRefCarriageSpeed)item).ItemType == this.itemType;
    }

    /// <summary>
    /// Copies base data, type, index and main node only; the target's existing per-pattern nodes
    /// are left as they were. Unlike CopyTo, a wrong item type is ignored instead of throwing.
    /// </summary>
    public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
    {
        if (!(item is TableItemRefCarriageSpeed targetItem))
        {
            return;
        }

        base.CopyTo(targetItem, withKey);

        // Goes through the target's setters, so the target records transaction tasks and raises
        // its own events for each real change.
        targetItem.ItemType = this.itemType;
        targetItem.MsecIndex = this.msecIndex;
        this.MainNode.CopyTo(targetItem.MainNode, true);
    }

    /// <summary>
    /// Full copy: the target ends up with exactly this item's per-pattern nodes, each as a fresh
    /// node object rather than a shared one.
    /// </summary>
    public void CopyTo(TableItemRefCarriageSpeed target, bool withKey = false)
    {
        base.CopyTo(target, withKey);

        target.ItemType = this.itemType;
        target.MsecIndex = this.msecIndex;
        this.MainNode.CopyTo(target.MainNode, true);

        // Snapshot of the target's keys first, because RemoveNode changes the dictionary being
        // enumerated.
        target.nodes.ToList().ForEach(valuePair => target.RemoveNode(valuePair.Key));
        foreach (KeyValuePair<Key16, TableItemRefNodeCarriageSpeed> pair in this.nodes)
        {
            // New node per key, filled from the source node and added through AddNode, so the
            // target owns it and records the addition.
            ITableItemRefNodeCarriageSpeed newNode = target.CreateNode(pair.Key);
            pair.Value.CopyTo(newNode, true);
            target.AddNode(newNode);
        }
    }

    public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
    {
        return this.IsEqualWithNodesInternal(other, singlePatternData, true);
    }

    /// <summary>
    /// Compares only ItemType, the main node's Speed and the main description; MsecIndex and
    /// per-pattern nodes do not affect the result.
    /// </summary>
    public override bool IsEqual(ITableItemRefBase other)
    {
        if (!(other is TableItemRefCarriageSpeed otherTable))
        {
            return false;
        }

        return otherTable.ItemType == this.ItemType
               && otherTable.MainNode.Speed == this.MainNode.Speed
               && TableItemCompareExtension.CompareDescriptions(otherTable.MainNode.Description, this.MainNode.Description);
    }

    public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
    {
        return this.IsEqualWithNodesInternal(other, singlePatternData, false);
    }

    /// <summary>
    /// Maps a base property to the member of TableItemRefCarriageSpeedProperties with the same
    /// name; Enum.Parse throws ArgumentException if no member has that name.
    /// </summary>
    protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
    {
        this.FireTableItemChangedEvent((TableItemRefCarriageSpeedProperties)Enum.Parse(typeof(TableItemRefCarriageSpeedProperties), property.ToString()));
    }

    protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
    {
        this.FireTableItemChangedEvent((TableItemRefCarriageSpeedProperties)Enum.Parse(typeof(TableItemRefCarriageSpeedProperties), property.ToString()));
    }

    private void FireTableItemChangedEvent(TableItemRefCarriageSpeedProperties property)
    {
        this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefCarriageSpeedProperties>(property));

        // Bare items and changes made while loading or cloning raise only the local event and
        // publish no ParameterTableChangedMessage.
        if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
        {
            // With no parent table the presenter passed to the message is null.
            EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this));
        }
    }

    private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeCarriageSpeed node)
    {
        this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeCarriageSpeed>(type, node));

        if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
        {
            EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this));
        }
    }

    /// <summary>
    /// The description is resolved per single pattern through GetDescription on both sides, while
    /// Speed is compared only between the main nodes; a pattern's Speed override is not compared.
    /// </summary>
    private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
    {
        if (other is not TableItemRefCarriageSpeed otherTable)
        {
            return false;
        }

        bool descriptionEqual = true;
        if (withDescription)
        {
            // String equality here, unlike IsEqual, which uses CompareDescriptions.
            descriptionEqual = otherTable.GetDescription(singlePatternData) == this.GetDescription(singlePatternData);
        }

        return otherTable.ItemType == this.ItemType
               && otherTable.MainNode.Speed == this.MainNode.Speed
               && descriptionEqual;
    }

    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Base properties are handled first; the checks below match only tasks whose Property is
        // one of this type's keys.
        base.Process(dataTaskRef, processType);

        if (dataTaskRef.Property is TableItemRefCarriageSpeedProperties tableProperty)
        {
            switch (tableProperty)
            {
                case TableItemRefCarriageSpeedProperties.ItemType:
                    // Undo restores OldValue and redo applies NewValue through the setter, so the
                    // normal change notifications run again.
                    this.ItemType = processType == ProcessType.Undo
                        ? ((IDataTaskRef<TableItemCarriageSpeedType>)dataTaskRef).OldValue
                        : ((IDataTaskRef<TableItemCarriageSpeedType>)dataTaskRef).NewValue;
                    break;
                case TableItemRefCarriageSpeedProperties.MsecIndex:
                    this.MsecIndex = processType == ProcessType.Undo
                        ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue
                        : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                    break;
                default:
                    // Reached only for a member of TableItemRefCarriageSpeedProperties that has no
                    // case above.
                    throw new ArgumentOutOfRangeException();
            }
        }
        else if (dataTaskRef.Property is TableItemRefNodesChangeType nodeProperty)
        {
            switch (nodeProperty)
            {
                case TableItemRefNodesChangeType.Added:
                    // Tasks carrying no node are skipped; undoing an addition removes the node,
                    // redoing adds it again.
                    if (((IDataTaskRef<TableItemRefNodeCarriageSpeed>)dataTaskRef).NewValue != null)
                    {
                        if (processType == ProcessType.Undo)
                        {
                            this.RemoveNode(((IDataTaskRef<TableItemRefNodeCarriageSpeed>)dataTaskRef).NewValue);
                        }
                        else
                        {
                            this.AddNode(((IDataTaskRef<TableItemRefNodeCarriageSpeed>)dataTaskRef).NewValue);
                        }
                    }

                    break;
                case TableItemRefNodesChangeType.Removed:
                    // Mirror of Added: undoing a removal re-adds the stored node, redoing removes
                    // it; AddNode throws if that key is occupied again.
                    if (((IDataTaskRef<TableItemRefNodeCarriageSpeed>)dataTaskRef).OldValue != null)
                    {
                        if (processType == ProcessType.Undo)
                        {
                            this.AddNode(((IDataTaskRef<TableItemRefNodeCarriageSpeed>)dataTaskRef).OldValue);
                        }
                        else
                        {
                            this.RemoveNode(((IDataTaskRef<TableItemRefNodeCarriageSpeed>)dataTaskRef).OldValue);
                        }
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    #region Load/Save

    public override YElement Save(IStorageSchema schema, YElement targetNode)
    {
        return this.Save(schema, targetNode, true);
    }

    public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
    {
        // The schema maps this dataset identifier to the storage version to write; -1 means the
        // item is not written at all.
        const StorageDataIdentifier tableDataSetIdentifier = StorageDataIdentifier.dataset030;
        int tableDataSetVersion = schema[tableDataSetIdentifier];
        switch (tableDataSetVersion)
        {
            case -1:
                return null;

            case 2:
                {
                    // Undefined is not written; Load turns a missing t0 into Index.
                    if (this.itemType != TableItemCarriageSpeedType.Undefined)
                    {
                        targetNode.SetAttributeValue("t0", this.itemType);
                    }
                    if (this.msecIndex.HasValue)
                    {
                        targetNode.SetAttributeValue("t1", this.msecIndex);
                    }

                    targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));
                    // Callers can leave out per-pattern nodes, for example when saving only the
                    // shared part of the item.
                    if (isWithSubNodes)
                    {
                        foreach (TableItemRefNodeCarriageSpeed node in this.nodes.Values)
                        {
                            targetNode.Add(node.Save(schema, new YElement("n1")));
                        }
                    }

                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // The version attribute v is added only if something else was written, so an
                    // item with no content stays unversioned.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue(@"v", tableDataSetVersion);
                    }
                    break;
                }

            default:
                // Any storage version other than -1 or 2 is rejected with VersionNotFoundException
                // naming this type.
                throw new VersionNotFoundException($"{this.GetType().FullName}: {tableDataSetVersion.ToString()}");
        }

        // The node is returned only when it has attributes; otherwise the caller receives null.
        return targetNode.HasAttributes ? targetNode : null;
    }

    public override bool Load(YElement node)
    {
        // Node content decides the version read, independent of the schema used for saving.
        int tableDataSetVersion = node.VersionAttribute();
        switch (tableDataSetVersion)
        {
            case -1:
                // A missing version is reported as a wrong node and stops loading with false.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            case 2:
                for (XmlKind xmlKindAttrib = node.AttribIteratorXmlKindFirst(); xmlKindAttrib != XmlKind.None; xmlKindAttrib = node.AttribIteratorXmlKindNext())
                {
                    switch (xmlKindAttrib)
                    {
                        case XmlKind.Attrib_v:
                            break;
                        case XmlKind.Attrib_t0:
                            string itemTypestr;
                            // Writes directly into the field, bypassing the setter, so loading
                            // raises no events and records no transaction task; a failed parse is
                            // reported and loading continues.
                            if (!node.AttribIteratorValue(out itemTypestr) || !Enum.TryParse(itemTypestr, out this.itemType))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKindAttrib, FileReport.ErrorType.InvalidValue);
                            }
                            break;
                        case XmlKind.Attrib_t1:
                            string msecIndexstr;
                            // An empty t1 clears the index, an unparsable or out-of-range value is
                            // reported and leaves the previous value, and a valid one sets it.
                            // Example: "65536" fails ushort parsing and is reported.
                            if (!node.AttribIteratorValue(out msecIndexstr))
                            {
                                FileReportWriter.AddError(node.Name.LocalName, xmlKindAttrib, FileReport.ErrorType.InvalidValue);
                            }
                            else if (!string.IsNullOrEmpty(msecIndexstr))
                            {
                                ushort uintValue;
                                if (!ushort.TryParse(msecIndexstr, out uintValue))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKindAttrib, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    this.msecIndex = uintValue;
                                }
                            }
                            else
                            {
                                this.msecIndex = null;
                            }
                            break;
                        default:
                            // Unknown attributes only produce a warning and do not stop loading.
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKindAttrib, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                for (XmlKind xmlKindElement = node.ElementIteratorXmlKindFirst(out YElement targetNode); xmlKindElement != XmlKind.None; xmlKindElement = node.ElementIteratorXmlKindNext(targetNode))
                {
                    switch (xmlKindElement)
                    {
                        case XmlKind.Element_n0:
                            // A failing main node aborts the whole load with false.
                            if (!this.mainNode.Load(targetNode))
                            {
                                return false;
                            }
                            break;
                        case XmlKind.Element_n1:
                            {
                                // Each n1 must carry its pattern key in attribute t0; a missing or
                                // unparsable key aborts the load.
                                if (!Key16.TryParse(targetNode.Attribute("t0")?.Value, out Key16 key16))
                                {
                                    return false;
                                }
                                TableItemRefNodeCarriageSpeed subNode = (TableItemRefNodeCarriageSpeed)this.CreateNode(key16);
                                if (!subNode.Load(targetNode))
                                {
                                    return false;
                                }
                                // Stored through the indexer, not AddNode: a repeated key
                                // overwrites the earlier node, and no relocation, transaction task
                                // or event takes place.
                                this.nodes[subNode.SinglePatternKey] = subNode;
                                break;
                            }
                        case XmlKind.Element_pb:
                            if (!base.Load(targetNode))
                            {
                                return false;
                            }
                            break;
                        default:
                            FileReportWriter.AddWarning(node.Name.LocalName, targetNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            break;
                    }
                }
                // Runs through the setter, so an item loaded without t0 gets Index and raises the
                // usual change notifications.
                if (this.itemType == TableItemCarriageSpeedType.Undefined)
                {
                    this.ItemType = TableItemCarriageSpeedType.Index;
                }
                break;
            default:
                // An unsupported version is only reported; the method still returns true with
                // nothing loaded from the node.
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                break;
        }
        return true;
    }
    #endregion Load/Save
}
