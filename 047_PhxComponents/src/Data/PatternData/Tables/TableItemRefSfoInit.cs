/*
 * Holds one SfoInit parameter row: a main node with default values plus at most one override node
 * per single pattern, kept in a dictionary keyed by that pattern's key. Per-pattern getters such
 * as GetWorkingCorrection return the pattern node's value when it is set and otherwise fall back
 * to the main node, and the node-aware equality checks compare those resolved values. Each change
 * made through the property setters, AddNode or RemoveNode records a transaction task, marks the
 * parent table modified and fires a local event; Process replays those tasks for undo and redo.
 * Save and Load write and read the row, its main node, its pattern nodes and the base part as
 * child elements, gated by a dataset version.
 */
using Phx.Components.Data.PatternData.Messages;
using System;
using System.Collections.Generic;
using static Phx.Components.Data.PatternData.FileReport;
using JetBrains.Annotations;
using System.Linq;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using System.Xml.Linq;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// This class represents an item of tableRefSfoInit. <see cref="TableItemRefBase"/>.
    /// </summary>
    internal class TableItemRefSfoInit : TableItemRefParameterBase, ITableItemRefSfoInit
    {
        /// <summary>
        /// Node with default values.
        /// </summary>
        private readonly TableItemRefNodeSfoInit mainNode;

        /// <summary>
        /// Field contains value of <see cref="FournisseurGroup"/> property.
        /// </summary>
        private Key16 fournisseurGroup;

        /// <summary>
        /// Field contains value of <see cref="IsUsed"/> property.
        /// </summary>
        private bool isUsed;

        /// <summary>
        /// This event occurred when one of the properties were changed
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        /// <summary>
        /// This event occurred when a new node was added or an old one was removed.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();

        /// <summary>
        /// All existing nodes.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeSfoInit> nodes = new Dictionary<Key16, TableItemRefNodeSfoInit>();
        /// <summary>
        /// A null parent is allowed; PhxCloneIntern uses it to build a detached copy that is filled
        /// by CopyTo afterwards.
        /// </summary>
        public TableItemRefSfoInit(TableRefBase modifyParent) : base(modifyParent)
        {
            // The main node is created with this item as its owner and Key16.Empty as its pattern
            // key, and it never enters the nodes dictionary; Nodes yields it separately.
            this.mainNode = new TableItemRefNodeSfoInit(this, Key16.Empty);
            this.mainNode.InitDefaults();
        }

        /// <inheritdoc/>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone starts with no parent table and receives every value, the main node and a
            // fresh copy of each pattern node; withKey true also carries the key handled by the
            // base CopyTo.
            var newTableItem = new TableItemRefSfoInit(null);
            CopyTo(newTableItem, true);
            return newTableItem;
        }

        /// <inheritdoc/>
        public ITableItemRefSfoInit PhxClone()
        {
            return (ITableItemRefSfoInit)this.PhxCloneIntern();
        }


        /// <inheritdoc/>
        public event EventHandler<EventArgs<TableItemRefSfoInitProperties>> TableItemChanged
        {
            add { this.tableItemChangedEvent.Add(value); }
            remove { this.tableItemChangedEvent.Remove(value); }
        }

        /// <inheritdoc/>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeSfoInit>> NodesCollectionChanged
        {
            add { this.collectionChangedEvent.Add(value); }
            remove { this.collectionChangedEvent.Remove(value); }
        }

        /// <inheritdoc/>
        public override TableKind Kind => TableKind.SfoInit;

        /// <summary>
        /// Gets the parent tableSfoInit.
        /// </summary>
        [CanBeNull]
        internal TableRefSfoInit Table => (TableRefSfoInit)this.modifyParent;

        /// <inheritdoc/>
        public override string ToString()
        {
            // Appends the translated main node description to the base text, so the row is
            // identified by its default description, not by any pattern override.
            return base.ToString() + " " + TranslationManager.GetTextByGID(this.mainNode.Description);
        }

        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);
            // Pattern nodes follow the item: when the item is attached to a table they point back
            // to this item, and when it is detached (null) they are detached as well.
            foreach(var node in this.nodes) node.Value.Relocate(tableRefBase != null ? this : null);
        }

        /// <inheritdoc/>
        public override bool IsDirectValue => false;

        /// <inheritdoc />
        public Key16 FournisseurGroup
        {
            get { return this.fournisseurGroup; }

            set
            {
                // Only the Key part is compared, so assigning a value with the same key does
                // nothing: no transaction, no modified flag and no events.
                if (this.fournisseurGroup.Key == value.Key) return;
                // ReSharper disable once ExplicitCallerInfoArgument
                this.AddTransactionTask(this.fournisseurGroup, value, TableItemRefSfoInitProperties.FournisseurGroup);
                this.fournisseurGroup = value;
                // Order matters: the transaction task is recorded with the old value before the
                // field is overwritten, then the table is marked modified and listeners are
                // notified.
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefSfoInitProperties.FournisseurGroup);
                // Besides the local event, a change of the supplier group is also published as a
                // TableItemModifyMessage; the IsUsed setter below publishes none.
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }

        /// <inheritdoc />
        public bool IsUsed
        {
            get { return this.isUsed; }

            set
            {
                // Same guard as FournisseurGroup: an unchanged value produces no transaction task
                // and no event, which also keeps undo replays from recording duplicates.
                if (this.isUsed == value) return;
                // ReSharper disable once ExplicitCallerInfoArgument
                this.AddTransactionTask(this.isUsed, value, TableItemRefSfoInitProperties.IsUsed);
                this.isUsed = value;
                this.modifyParent?.SetModified();
                this.FireTableItemChangedEvent(TableItemRefSfoInitProperties.IsUsed);
            }
        }

        /// <inheritdoc />
        public IEnumerable<ITableItemRefNodeSfoInit> Nodes
        {
            get
            {
                // The main node always comes first, followed by the pattern nodes in dictionary
                // enumeration order; an item with no overrides yields exactly one node.
                yield return this.mainNode;
                foreach (var node in this.nodes.Values) yield return node;
            }
        }

        /// <inheritdoc />
        public ITableItemRefNodeSfoInit MainNode => this.mainNode;

        /// <inheritdoc />
        public ITableItemRefNodeSfoInit CreateNode(Key16 singlePatternKey)
        {
            // The returned node has no owner and is not stored; it belongs to this item only after
            // it is passed to AddNode, which relocates it here.
            return new TableItemRefNodeSfoInit(null, singlePatternKey);
        }

        /// <inheritdoc />
        public ITableItemRefNodeSfoInit CreateNode(ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeSfoInit(null, singlePattern.Key);
        }

        /// <inheritdoc />
        public void AddNode(ITableItemRefNodeSfoInit node)
        {
            // At most one node per single pattern: adding a second node with the same key throws
            // ArgumentException, and nothing is changed or recorded.
            if(this.nodes.ContainsKey(node.SinglePatternKey))
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
            // Only this class's own node type can be stored; any other implementation of the
            // interface is ignored without an error.
            if(!(node is TableItemRefNodeSfoInit tableItemRefNodeSfoInit)) return;
            // The node is attached to this item before it becomes visible in the dictionary.
            tableItemRefNodeSfoInit.Relocate(this);
            lock(this.nodes)
            {
                // The transaction task stores the added node as its new value, so undoing it in
                // Process removes exactly this node again.
                this.AddTransactionTask(null, tableItemRefNodeSfoInit, TableItemRefNodesChangeType.Added);
                this.nodes.Add(tableItemRefNodeSfoInit.SinglePatternKey, tableItemRefNodeSfoInit);
                this.modifyParent?.SetModified();
            }

            // Listeners are notified outside the lock so that their handlers cannot run while the
            // dictionary is held.
            this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, tableItemRefNodeSfoInit);
            // The modify message is published only when IoStatus asks for modifications to be
            // forwarded.
            if (IoStatus.IsSendModificationToOutOfDate)
                EventAggregator.MultiPublish(new TableItemModifyMessage(node));
        }

        /// <inheritdoc />
        public void RemoveNode(ITableItemRefNodeSfoInit node)
        {
            // Nodes of another implementation can never be in the dictionary, so they are ignored
            // here as well.
            if(!(node is TableItemRefNodeSfoInit tableItemRefNodeSfoInit)) return;
            bool removed;
            lock(this.nodes)
            {
                // The removal is done by the node's pattern key; all follow-up work below runs
                // only when an entry was really removed, so removing an absent node is a no-op.
                removed = this.nodes.Remove(tableItemRefNodeSfoInit.SinglePatternKey);
            }
            // The task stores the removed node as its old value so undo can add it back; the node
            // is then detached from this item.
            if(removed)
            {
                this.AddTransactionTask(tableItemRefNodeSfoInit, null, TableItemRefNodesChangeType.Removed);
                tableItemRefNodeSfoInit.Relocate(null);
                this.modifyParent?.SetModified();
                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, tableItemRefNodeSfoInit);
                if (IoStatus.IsSendModificationToOutOfDate)
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
            }
        }

        /// <inheritdoc />
        public void RemoveNode(ISinglePatternData singlePattern)
        {
            // Looks the node up first so the removed instance is available for the transaction
            // task, the detach and the events.
            if(this.nodes.TryGetValue(singlePattern.Key, out var tableItemRefNodeSfoInit))
            {
                bool removed;
                lock(this.nodes)
                {
                    removed = this.nodes.Remove(singlePattern.Key);
                }
                if(removed)
                {
                    this.AddTransactionTask(tableItemRefNodeSfoInit, null, TableItemRefNodesChangeType.Removed);
                    tableItemRefNodeSfoInit.Relocate(null);
                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, tableItemRefNodeSfoInit);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemRefNodeSfoInit) { TableItem = this });
                }
            }
        }

        /// <inheritdoc />
        public void RemoveNode(Key16 singlePatternKey)
        {
            // Same sequence as the other RemoveNode overloads, keyed directly by the pattern key;
            // CopyTo relies on this overload to clear a target.
            if(this.nodes.TryGetValue(singlePatternKey, out var tableItemRefNodeSfoInit))
            {
                bool removed;
                lock(this.nodes)
                {
                    removed = this.nodes.Remove(singlePatternKey);
                }
                if(removed)
                {
                    this.AddTransactionTask(tableItemRefNodeSfoInit, null, TableItemRefNodesChangeType.Removed);
                    tableItemRefNodeSfoInit.Relocate(null);
                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, tableItemRefNodeSfoInit);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(tableItemRefNodeSfoInit) { TableItem = this });
                }
            }
        }
        /// <inheritdoc />
        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            // Builds a set of the raw keys of all patterns that still exist, so each node is
            // checked in constant time.
            var existingKeys = existingSinglePatterns.Select(sp=>sp.Key.Key).ToHashSet();
            // Iterates over a snapshot, because RemoveNode changes the dictionary during the loop.
            foreach(var node in this.nodes.ToList())
            {
                // Nodes whose key is 0 are always kept. Example: existing pattern keys {1, 2} and
                // node keys {1, 3}: the node for 3 is removed, the node for 1 stays.
                if (node.Key.Key != 0 && !existingKeys.Contains(node.Key.Key))
                {
                    this.RemoveNode(node.Value);
                }
            }
        }

        /// <inheritdoc />
        public string GetDescription(ISinglePatternData singlePattern)
        {
            // A pattern node's description wins only when it is non-null; otherwise, or when the
            // pattern has no node, the main node's description is returned.
            if(this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Description != null)
                return node.Description;

            return this.mainNode.Description;
        }

        /// <inheritdoc />
        public short? GetWorkingCorrection(ISinglePatternData singlePattern)
        {
            // Fallback rule shared by all value getters: with a pattern node value of 3 and a main
            // value of 5 the result is 3; if the node value is null or no node exists the result
            // is 5, and it is null when the main value is null too.
            if(this.nodes.TryGetValue(singlePattern.Key, out var node))
            { if(node.WorkingCorrection.HasValue) return node.WorkingCorrection.Value; }
            return this.mainNode.WorkingCorrection;
        }

        /// <inheritdoc />
        public short? GetLoweringCorrection(ISinglePatternData singlePattern)
        {
            if(this.nodes.TryGetValue(singlePattern.Key, out var node))
            { if(node.LoweringCorrection.HasValue) return node.LoweringCorrection.Value; }
            return this.mainNode.LoweringCorrection;
        }

        /// <inheritdoc />
        public short? GetCommuteCorrection(ISinglePatternData singlePattern)
        {
            if(this.nodes.TryGetValue(singlePattern.Key, out var node))
            { if(node.CommuteCorrection.HasValue) return node.CommuteCorrection.Value; }
            return this.mainNode.CommuteCorrection;
        }

        /// <inheritdoc />
        public OperationModeSfo? GetOperationMode(ISinglePatternData singlePattern)
        {
            if(this.nodes.TryGetValue(singlePattern.Key, out var node))
            { if(node.OperationMode.HasValue) return node.OperationMode.Value; }
            return this.mainNode.OperationMode;
        }

        /// <inheritdoc />
        public short? GetREC(ISinglePatternData singlePattern)
        {
            if(this.nodes.TryGetValue(singlePattern.Key, out var node))
            { if(node.REC.HasValue) return node.REC.Value; }
            return this.mainNode.REC;
        }

        /// <inheritdoc />
        public byte? GetPREC(ISinglePatternData singlePattern)
        {
            if(this.nodes.TryGetValue(singlePattern.Key, out var node))
            { if(node.PREC.HasValue) return node.PREC.Value; }
            return this.mainNode.PREC;
        }

        /// <inheritdoc />
        public byte? GetWindings(ISinglePatternData singlePattern)
        {
            if(this.nodes.TryGetValue(singlePattern.Key, out var node))
            { if(node.Windings.HasValue) return node.Windings.Value; }
            return this.mainNode.Windings;
        }

        /// <inheritdoc/>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // Throws InvalidCastException when the target is not a TableItemRefSfoInit.
            this.CopyTo((TableItemRefSfoInit)item, withKey);
        }

        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            // Unlike CopyTo, a target of another type is ignored, and the target's pattern nodes
            // are left untouched.
            if(!(item is TableItemRefSfoInit newItem)) return;
            base.CopyTo(newItem, withKey);
            newItem.FournisseurGroup = this.fournisseurGroup;
            newItem.IsUsed = this.isUsed;
            // The main node is copied into the target's existing main node, which keeps its owner.
            this.MainNode.CopyTo(newItem.MainNode, true);
        }

        /// <inheritdoc />
        public void CopyTo(TableItemRefSfoInit target, bool withKey = false)
        {
            // Each property is assigned through its setter, so the target records transaction
            // tasks and raises events for every value that differs.
            base.CopyTo(target, withKey);

            target.FournisseurGroup = this.fournisseurGroup;
            target.IsUsed = this.isUsed;
            this.MainNode.CopyTo(target.MainNode, true);

            // The target's nodes are removed first over a snapshot of its dictionary, so after
            // copying it holds exactly this item's pattern keys.
            target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key));
            foreach(var node in this.nodes)
            {
                // Every pattern node is recreated and added through AddNode, so the target never
                // shares node instances with the source and each new node is attached to the
                // target.
                ITableItemRefNodeSfoInit newNode = target.CreateNode(node.Key);
                node.Value.CopyTo(newNode, true);
                target.AddNode(newNode);
            }
        }

        /// <inheritdoc />
        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            // Compares the values that take effect for one single pattern, description included;
            // IsEqualWithNodesWithoutDescription below skips the description.
            return IsEqualWithNodesInternal(other, singlePatternData, true);
        }
        /// <inheritdoc />
        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        /// <inheritdoc />
        public override bool IsEqual(ITableItemRefBase other)
        {
            // Compares only the main node's values and description; FournisseurGroup, IsUsed and
            // the pattern nodes take no part in this check.
            if(!(other is TableItemRefSfoInit otherTableParameters)) return false;

            return otherTableParameters.MainNode.CommuteCorrection == MainNode.CommuteCorrection &&
            otherTableParameters.MainNode.LoweringCorrection == MainNode.LoweringCorrection &&
                   otherTableParameters.MainNode.WorkingCorrection == MainNode.WorkingCorrection &&
                   otherTableParameters.MainNode.OperationMode == MainNode.OperationMode &&
                   otherTableParameters.MainNode.Windings == MainNode.Windings &&
                   otherTableParameters.MainNode.REC == MainNode.REC &&
                   otherTableParameters.MainNode.PREC == MainNode.PREC &&
                   otherTableParameters.MainNode.Description.CompareDescriptions(MainNode.Description);
        }

        /// <inheritdoc/>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Converts the base enum to this class's enum by member name, so every base property
            // name must also exist in TableItemRefSfoInitProperties or Enum.Parse throws
            // ArgumentException.
            this.FireTableItemChangedEvent((TableItemRefSfoInitProperties)Enum.Parse(typeof(TableItemRefSfoInitProperties), property.ToString()));
        }

        /// <inheritdoc/>
        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            // Same name-based conversion for the parameter base properties.
            this.FireTableItemChangedEvent((TableItemRefSfoInitProperties)Enum.Parse(typeof(TableItemRefSfoInitProperties), property.ToString()));
        }

        private void FireTableItemChangedEvent(TableItemRefSfoInitProperties property)
        {
            this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefSfoInitProperties>(property));
            // The local event always fires; the global ParameterTableChangedMessage is skipped for
            // bare items and while loading or cloning is active.
            if (this.IsBare || IoStatus.IsLoadingOrCloningActive) return;
            EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this));
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeSfoInit node)
        {
            this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeSfoInit>(type, node));
            // Same rule for node additions and removals: local listeners always, the global
            // message only outside loading, cloning and bare items.
            if (this.IsBare || IoStatus.IsLoadingOrCloningActive) return;
            EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this));
        }

        /// <summary>
        /// Both sides are resolved through the fallback getters, so the stored layout does not
        /// matter. Example: one item stores WorkingCorrection 4 on the main node and no pattern
        /// node, the other stores 4 on the pattern's node; for that pattern both yield 4 and
        /// compare equal.
        /// </summary>
        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
        {
            if(!(other is TableItemRefSfoInit otherTableParameters)) return false;

            var equal = true;
            // When descriptions are skipped, equal stays true and only the value comparisons
            // decide.
            if (withDescription)
            {
                equal = otherTableParameters.GetDescription(singlePatternData)
                    .CompareDescriptions(this.GetDescription(singlePatternData));
            }
            return otherTableParameters.GetCommuteCorrection(singlePatternData) == this.GetCommuteCorrection(singlePatternData) &&
            otherTableParameters.GetLoweringCorrection(singlePatternData) == this.GetLoweringCorrection(singlePatternData) &&
                   otherTableParameters.GetWorkingCorrection(singlePatternData) == this.GetWorkingCorrection(singlePatternData) &&
                   otherTableParameters.GetOperationMode(singlePatternData) == this.GetOperationMode(singlePatternData) &&
                   otherTableParameters.GetWindings(singlePatternData) == this.GetWindings(singlePatternData) &&
                   otherTableParameters.GetREC(singlePatternData) == this.GetREC(singlePatternData) &&
                   otherTableParameters.GetPREC(singlePatternData) == this.GetPREC(singlePatternData) && equal;
        }
        /// <inheritdoc />
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class handles its own properties first; this method then handles only the
            // task types it recorded itself.
            base.Process(dataTaskRef, processType);
            var type = dataTaskRef.Property;

            // The task's Property is either a property enum value, from a setter, or a node change
            // type, from AddNode and RemoveNode; the payload cast below depends on which one it
            // is.
            if (type is TableItemRefSfoInitProperties tableItemRefSfoInitProperties)
            {
                switch (tableItemRefSfoInitProperties)
                {
                    case TableItemRefSfoInitProperties.FournisseurGroup:
                        // Undo restores the recorded old value and redo applies the new value,
                        // both through the setters, so the usual events and messages fire again.
                        this.FournisseurGroup = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefSfoInitProperties.IsUsed:
                        this.IsUsed = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        // A property value without a recorded task type here is rejected by
                        // throwing ArgumentOutOfRangeException.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (type is TableItemRefNodesChangeType nodesChange)
            {
                switch(nodesChange)
                {
                    case TableItemRefNodesChangeType.Added:
                        // An Added task carries the node as its new value: undo removes that node
                        // and redo adds it again.
                        if (((IDataTaskRef<TableItemRefNodeSfoInit>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                RemoveNode(((IDataTaskRef<TableItemRefNodeSfoInit>)dataTaskRef).NewValue);
                            else
                                AddNode(((IDataTaskRef<TableItemRefNodeSfoInit>)dataTaskRef).NewValue);
                        }
                        break;
                    case TableItemRefNodesChangeType.Removed:
                        // A Removed task carries the node as its old value: undo adds it back and
                        // redo removes it again.
                        if (((IDataTaskRef<TableItemRefNodeSfoInit>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                AddNode(((IDataTaskRef<TableItemRefNodeSfoInit>)dataTaskRef).OldValue);
                            else
                                RemoveNode(((IDataTaskRef<TableItemRefNodeSfoInit>)dataTaskRef).OldValue);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        /// <inheritdoc cref="IDataTransferRef.Save(IStorageSchema,YElement)" />
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            return this.Save(schema, targetNode, true);
        }

        /// <inheritdoc/>
        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // The schema decides the write format: -1 means this data is not written, 1 is the
            // only supported version and any other value throws VersionNotFoundException.
            var _dataset = schema[StorageDataIdentifier.dataset330];
            switch(_dataset)
            {
                case -1:
                    return null;
                case 1:

                    // Defaults are omitted: a supplier group with key 0 writes no t0 attribute and
                    // an IsUsed of false writes no t1 attribute.
                    if(this.fournisseurGroup.Key != 0) targetNode.SetAttributeValue(XmlKind.t0, (int)this.fournisseurGroup.Key);
                    if(this.isUsed == true) targetNode.SetAttributeValue(XmlKind.t1, this.isUsed);

                    // The main node is always written as element n0; Load reads n0 back into the
                    // existing main node.
                    targetNode.Add(this.mainNode.Save(schema, new YElement(XmlKind.n0)));

                    // Pattern nodes are written as n1 elements only when sub-nodes are requested;
                    // the two-argument Save always requests them.
                    if(isWithSubNodes)
                    { foreach(var node in this.nodes.Values) targetNode.Add(node.Save(schema, new YElement(XmlKind.n1))); }

                    // The base class's part is nested as its own pb element, not written on this
                    // element.
                    targetNode.Add(base.Save(schema, new YElement(XmlKind.pb)));
                    // The version attribute is added only when something was written, so an
                    // element with content always carries v.
                    if(targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue(XmlKind.v, _dataset);
                    break;
                default:
                    throw new System.Data.VersionNotFoundException(GetType().FullName + ": " + _dataset);
            }
            // Because v is set whenever the element got content, an element is returned whenever
            // anything was written; an element with nothing in it yields null.
            return targetNode.HasAttributes ? targetNode : (YElement)null;
        }

        /// <inheritdoc/>
        public override bool Load(YElement node)
        {
            // The version attribute selects the format; -1 means the element carries no usable
            // version.
            var _dataset = node.VersionAttribute();
            switch(_dataset)
            {
                case -1:
                    // A missing version is reported as a wrong node and loading fails.
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
                    return false;
                case 1:
                    {
                        // Walks the attributes until the iterator returns -1; the v attribute was
                        // already read above and is skipped.
                        for(var attrib = node.AttribIteratorXmlKindFirst(); (int)attrib != -1; attrib = node.AttribIteratorXmlKindNext())
                        {
                            switch(attrib)
                            {
                                case XmlKind.v:
                                    break;
                                case XmlKind.t0:
                                    // An unreadable value is reported as an error but loading
                                    // continues with the remaining attributes.
                                    if(!node.AttribIteratorValue(out this.fournisseurGroup))
                                        FileReportWriter.AddError(node.Name.LocalName, attrib, ErrorType.InvalidValue);
                                    break;
                                case XmlKind.t1:
                                    if(!node.AttribIteratorValue(out this.isUsed))
                                        FileReportWriter.AddError(node.Name.LocalName, attrib, ErrorType.InvalidValue);
                                    break;
                                // Unknown attributes only raise a warning and are otherwise
                                // ignored.
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, attrib, WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        for(var elmnt = node.ElementIteratorXmlKindFirst(out var subnode); (int)elmnt != -1; elmnt = node.ElementIteratorXmlKindNext(subnode))
                        {
                            switch (elmnt)
                            {
                                case XmlKind.n0:
                                    // The stored defaults are read into the existing main node; a
                                    // failure there aborts the whole load.
                                    if(!this.mainNode.Load(subnode)) return false;
                                    break;
                                case XmlKind.n1:
                                    {
                                        // The pattern key is read from the node's t0 attribute; a
                                        // missing or unparseable key aborts the load.
                                        var idAttr = subnode.Attribute("t0")?.Value;
                                        if(idAttr == null || !Key16.TryParse(idAttr, out var pattKey)) return false;
                                        var singleNode = (TableItemRefNodeSfoInit)this.CreateNode(pattKey);
                                        if(!singleNode.Load(subnode)) return false;
                                        // Stored directly instead of through AddNode, so loading
                                        // records no transaction task and raises no events; a
                                        // repeated key overwrites the earlier node.
                                        this.nodes[singleNode.SinglePatternKey] = singleNode;
                                        break;
                                    }
                                case XmlKind.pb:
                                    // The nested pb element restores the base class's part; its
                                    // failure aborts the load.
                                    if(!base.Load(subnode)) return false;
                                    break;
                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, subnode.Name.LocalName, WarningType.ValueIgnored);
                                    break;
                            }
                        }
                        break;
                    }
                default:
                    // An unsupported version is reported as an error, but Load still returns true
                    // without reading any values.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }
    }
}
