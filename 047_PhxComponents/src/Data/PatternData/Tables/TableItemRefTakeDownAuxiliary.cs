/*
 * Holds one take-down-auxiliary parameter row of a parameter table: a main node with default
 * values and a dictionary of per-single-pattern override nodes. Each change to ItemType, WPFIndex
 * or the node set records a transaction task, marks the parent table modified, raises a local
 * event and publishes messages. Process replays these tasks for undo and redo. The Get* resolvers
 * combine an override node with the main node. Save and Load move the state to and from a
 * versioned element tree, with "n0" for the main node, "n1" for each override and "pb" for base
 * data.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The main node always exists and is never stored in the nodes dictionary; the dictionary
    /// holds at most one override node per single-pattern key.
    /// </summary>
    internal class TableItemRefTakeDownAuxiliary : TableItemRefParameterBase, ITableItemRefTakeDownAuxiliary
    {
        /// <summary>
        /// Created in the constructor with Key16.Empty and this item as parent; it holds the values
        /// used when no override applies.
        /// </summary>
        private readonly TableItemRefNodeTakeDownAuxiliary mainNode;
        /// <summary>
        /// Backing store for the TableItemChanged accessors, raised through the private
        /// FireTableItemChangedEvent.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new();
        /// <summary>
        /// Backing store for the NodesCollectionChanged accessors, raised by
        /// FireCollectionChangedEvent after each add or remove.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new();

        /// <summary>
        /// Override nodes keyed by SinglePatternKey; AddNode rejects a second node for the same
        /// key.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeTakeDownAuxiliary> nodes = [];

        private TableItemTakeDownAuxiliaryType itemType;
        /// <summary>
        /// Null means no index is set; Save then writes no "t1" attribute.
        /// </summary>
        private ushort? wpfIndex;

        public TableItemRefTakeDownAuxiliary([CanBeNull] TableRefBase modifyParent) : base(modifyParent)
        {
            // The main node gets this item as parent at once, unlike nodes from CreateNode, which
            // start detached until AddNode relocates them.
            this.mainNode = new TableItemRefNodeTakeDownAuxiliary(this, Key16.Empty) { };
            this.mainNode.InitDefaults();
        }

        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone starts with no parent table, so its setters below call SetModified on
            // nothing.
            var newItem = new TableItemRefTakeDownAuxiliary(null);
            // Copies with the key and with all override nodes, through the full CopyTo overload.
            this.CopyTo(newItem, true);
            return newItem;
        }

        public ITableItemRefTakeDownAuxiliary PhxClone()
        {
            // The cast holds because PhxCloneIntern always builds a TableItemRefTakeDownAuxiliary.
            return (ITableItemRefTakeDownAuxiliary)PhxCloneIntern();
        }

        /// <summary>
        /// Event fired when a property is changed
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefTakeDownAuxiliaryProperties>> TableItemChanged
        {
            add { tableItemChangedEvent.Add(value); }
            remove { tableItemChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Event fired when items are added/removed from node
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeTakeDownAuxiliary>>
            NodesCollectionChanged
        {
            add { collectionChangedEvent.Add(value); }
            remove { collectionChangedEvent.Remove(value); }
        }

        public override TableKind Kind => TableKind.TakeDownAuxiliary;

        /// <summary>
        /// Parent table
        /// </summary>
        [CanBeNull]
        internal TableRefTakeDownAuxiliary Table => (TableRefTakeDownAuxiliary)modifyParent;

        /// <summary>
        /// Use in commandUi strPar.AddString
        /// </summary>
        public override string ToString()
        {
            // The description is a translation GID on the main node, resolved here to display
            // text.
            return base.ToString() + " " + TranslationManager.GetTextByGID(this.mainNode.Description);
        }

        internal override void Relocate([CanBeNull] TableRefBase tableRefBase)
        {
            // Only dictionary nodes are relocated; the main node keeps this item as its parent. A
            // non-null table attaches the overrides to this item, and a null table detaches them.
            base.Relocate(tableRefBase);
            foreach (KeyValuePair<Key16, TableItemRefNodeTakeDownAuxiliary> keyValuePair in this.nodes)
            {
                keyValuePair.Value.Relocate(tableRefBase != null ? this : null);
            }
        }

        #region IDataContract

        /// <summary>
        /// True if the item type is direct
        /// </summary>
        public override bool IsDirectValue => this.itemType == TableItemTakeDownAuxiliaryType.Direct;

        /// <summary>
        /// Changing it records the old and new values for undo, marks the parent modified, raises
        /// TableItemChanged and publishes a TableItemModifyMessage; setting the current value does
        /// nothing.
        /// </summary>
        public TableItemTakeDownAuxiliaryType ItemType
        {
            get { return this.itemType; }
            set
            {
                if (this.itemType != value)
                {
                    // The task must be recorded before the field changes, so it captures the
                    // previous value that undo restores.
                    this.AddTransactionTask<TableItemTakeDownAuxiliaryType>(this.itemType, value,
                        TableItemRefTakeDownAuxiliaryProperties.ItemType);
                    this.itemType = value;
                    this.modifyParent?.SetModified();

                    this.FireTableItemChangedEvent(TableItemRefTakeDownAuxiliaryProperties.ItemType);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// index to redistribute parameter in wpf with editorrow
        /// </summary>
        public ushort? WPFIndex
        {
            get
            {
                return this.wpfIndex;
            }

            set
            {
                if (this.wpfIndex != value)
                {
                    // As with ItemType, the old value is captured before assignment; null counts
                    // as a distinct value, so going from 3 to null is a change.
                    this.AddTransactionTask<ushort?>(this.wpfIndex, value,
                        TableItemRefTakeDownAuxiliaryProperties.WPFIndex);
                    this.wpfIndex = value;
                    this.modifyParent?.SetModified();

                    this.FireTableItemChangedEvent(TableItemRefTakeDownAuxiliaryProperties.WPFIndex);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Get all <see cref="TableItemRefNodeTakeDownAuxiliary"/>
        /// </summary>
        public IEnumerable<ITableItemRefNodeTakeDownAuxiliary> Nodes
        {
            get
            {
                // The main node is yielded first, then the overrides in dictionary order, so the
                // sequence is never empty.
                yield return this.mainNode;
                foreach (TableItemRefNodeTakeDownAuxiliary dictValueData in this.nodes.Values)
                {
                    yield return dictValueData;
                }
            }
        }

        public ITableItemRefNodeTakeDownAuxiliary MainNode => this.mainNode;

        /// <summary>
        /// Returns a detached node that is not yet part of this item; AddNode must be called to
        /// register it.
        /// </summary>
        public ITableItemRefNodeTakeDownAuxiliary CreateNode(Key16 singlePatternKey)
        {
            return new TableItemRefNodeTakeDownAuxiliary(null, singlePatternKey);
        }

        public ITableItemRefNodeTakeDownAuxiliary CreateNode(ISinglePatternData singlePattern)
        {
            // Uses only the pattern's key; the pattern object itself is not kept.
            return new TableItemRefNodeTakeDownAuxiliary(null, singlePattern.Key);
        }

        /// <summary>
        /// Add a node with given value the table <see cref="Table"/>
        /// </summary>
        public void AddNode(ITableItemRefNodeTakeDownAuxiliary node)
        {
            // The duplicate check runs before any change, so a rejected node leaves the item and
            // its transactions untouched.
            if (this.nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
            }

            // A node of any other implementation type passes the key check but is then ignored
            // without error.
            if (node is TableItemRefNodeTakeDownAuxiliary complexNode)
            {
                // Attaches the node to this item before it becomes visible in the dictionary.
                complexNode.Relocate(this);
                // The lock covers the transaction record, the insert and the modified flag; the
                // event and messages below run outside it.
                lock (this.nodes)
                {
                    this.AddTransactionTask<TableItemRefNodeTakeDownAuxiliary>(null, complexNode,
                        TableItemRefNodesChangeType.Added);
                    this.nodes.Add(complexNode.SinglePatternKey, complexNode);
                    this.modifyParent?.SetModified();
                }

                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, complexNode);

                // The modify message is sent only when the I/O status asks for modifications to be
                // reported.
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
                }
            }
        }

        /// <summary>
        /// Remove a node with given value the table <see cref="Table"/>
        /// </summary>
        public void RemoveNode(ITableItemRefNodeTakeDownAuxiliary node)
        {
            // Removal goes by the node's SinglePatternKey; a key that is not present leaves
            // everything unchanged and records nothing.
            if (node is TableItemRefNodeTakeDownAuxiliary nodeRef)
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(nodeRef.SinglePatternKey);
                }

                if (removed)
                {
                    // Undo of this task calls AddNode with the stored node, so the node is
                    // recorded before being detached.
                    this.AddTransactionTask<TableItemRefNodeTakeDownAuxiliary>(nodeRef, null,
                        TableItemRefNodesChangeType.Removed);
                    nodeRef.Relocate(null);
                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeRef);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        // The node has just been detached by Relocate(null), so the message sets
                        // TableItem to this item explicitly.
                        EventAggregator.MultiPublish(new TableItemModifyMessage(nodeRef) { TableItem = this });
                    }
                }
            }
        }

        public void RemoveNode(ISinglePatternData singlePattern)
        {
            // The lookup fetches the stored node instance first, because the transaction, the
            // Relocate call and the event all need it.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeTakeDownAuxiliary nodeRef))
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(singlePattern.Key);
                }

                if (removed)
                {
                    this.AddTransactionTask<TableItemRefNodeTakeDownAuxiliary>(nodeRef, null,
                        TableItemRefNodesChangeType.Removed);
                    nodeRef.Relocate(null);
                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeRef);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(nodeRef) { TableItem = this });
                    }
                }
            }
        }

        public void RemoveNode(Key16 singlePatternKey)
        {
            // Same sequence as the overload taking a pattern, but keyed directly; CopyTo uses it
            // to clear a target's overrides.
            if (this.nodes.TryGetValue(singlePatternKey, out TableItemRefNodeTakeDownAuxiliary nodeRef))
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(singlePatternKey);
                }

                if (removed)
                {
                    this.AddTransactionTask<TableItemRefNodeTakeDownAuxiliary>(nodeRef, null,
                        TableItemRefNodesChangeType.Removed);
                    nodeRef.Relocate(null);
                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeRef);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(nodeRef) { TableItem = this });
                    }
                }
            }
        }

        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            // Only the raw ushort part of each key is compared.
            HashSet<ushort> patternValues = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();

            // A snapshot is iterated because RemoveNode changes the dictionary. Example: existing
            // patterns 3 and 7 with nodes 0, 3 and 5; only node 5 is removed, because raw key 0 is
            // always kept.
            foreach (var node in this.nodes.ToList())
            {
                if (node.Key.Key != 0 && !patternValues.Contains(node.Key.Key))
                {
                    RemoveNode(node.Value);
                }
            }
        }

        #endregion Interfaces

        public string GetDescription(ISinglePatternData singlePattern)
        {
            // An override node's Description replaces the main one only when non-null; there is no
            // empty flag for descriptions.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Description != null)
            {
                return node.Description;
            }

            return this.mainNode.Description;
        }

        public TakeDownAuxiliaryOpenInstruction? GetTakeDownAuxiliaryOpenInstruction(ISinglePatternData singlePattern)
        {
            // Resolution order: an override node whose Empty flag is set yields null, even if the
            // main node has a value; otherwise a non-null override value wins; otherwise the main
            // node's value is used.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsTakeDownAuxiliaryOpenInstructionEmpty)
                {
                    return null;
                }

                if (node.TakeDownAuxiliaryOpenInstruction != null)
                {
                    return node.TakeDownAuxiliaryOpenInstruction;
                }
            }        

            return this.mainNode.TakeDownAuxiliaryOpenInstruction;
        }

        public byte? GetRotationSpeed(ISinglePatternData singlePattern)
        {
            // Example: the main RotationSpeed is 5. An override with RotationSpeed 8 gives 8. An
            // override with null that is not empty gives 5. An override with IsRotationSpeedEmpty
            // gives null. No override for the pattern gives 5.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsRotationSpeedEmpty)
                {
                    return null;
                }

                if (node.RotationSpeed != null)
                {
                    return node.RotationSpeed;
                }
            }

            return this.mainNode.RotationSpeed;
        }
        public byte? GetPressure(ISinglePatternData singlePattern)
        {
            // Same three-step resolution as GetRotationSpeed, applied to Pressure.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsPressureEmpty)
                {
                    return null;
                }

                if (node.Pressure != null)
                {
                    return node.Pressure;
                }
            }

            return this.mainNode.Pressure;
        }

        public byte? GetSystemNumber(ISinglePatternData singlePattern)
        {
            // Same three-step resolution, applied to SystemNumber.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsSystemNumberEmpty)
                {
                    return null;
                }

                if (node.SystemNumber != null)
                {
                    return node.SystemNumber;
                }
            }

            return this.mainNode.SystemNumber;
        }

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // The cast throws InvalidCastException when the item is another item type.
            this.CopyTo((TableItemRefTakeDownAuxiliary)item, withKey);
        }

        public override bool CanCopyTo(ITableItemRefBase item)
        {
            // The cast runs only after the base check succeeds, thanks to short-circuit
            // evaluation; items with different ItemType are never copy targets.
            return base.CanCopyTo(item) && ((TableItemRefTakeDownAuxiliary)item).ItemType == this.itemType;
        }

        /// <summary>
        /// If parameterS with a single patterns can simply copied
        /// Do not use this method if singlepattens in target must remain usedable
        /// </summary>
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            // An item of another type is skipped without error, unlike CopyTo, which casts.
            if (item is not TableItemRefTakeDownAuxiliary target)
            {
                return;
            }

            // Copies the base state, then ItemType and WPFIndex through the target's setters, so
            // the target records transactions and raises events; the target's override nodes stay
            // as they were.
            base.CopyTo(target, withKey);

            target.ItemType = this.itemType;
            target.WPFIndex = this.wpfIndex;

            this.MainNode.CopyTo(target.MainNode, true);
        }

        /// <summary>
        /// If parameterS with a single patterns can simply copied
        /// Do not use this method if singlepattens in target must remain usedable
        /// </summary>
        public void CopyTo(TableItemRefTakeDownAuxiliary target, bool withKey = false)
        {
            // Copies base data, item type, index and main node, then replaces the target's
            // override set with copies of this item's overrides.
            base.CopyTo(target, withKey);

            target.ItemType = this.itemType;
            target.WPFIndex = this.wpfIndex;

            this.MainNode.CopyTo(target.MainNode, true);

            // Clears every existing override on the target through RemoveNode on a snapshot, so
            // each removal is recorded and announced.
            target.nodes.ToList()
                .ForEach(node => target.RemoveNode(node.Key));

            foreach (var singlePatternParameterPair in this.nodes)
            {
                // Fresh nodes are created rather than shared, so the target never owns this item's
                // node instances; AddNode attaches each one to the target.
                var newNode = target.CreateNode(singlePatternParameterPair.Key);
                singlePatternParameterPair.Value.CopyTo(newNode, true);
                target.AddNode(newNode);
            }
        }

        /// <summary>
        /// Compares two parameter objects with the same kind and such directions
        /// If they are the same the value will be ignored and they are equal
        /// The dictvalues must be equal
        /// </summary>
        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            // Compares the values both items resolve for one given single pattern, including the
            // description.
            return this.IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        /// <summary>
        /// Same as <see cref="IsEqualWithNodes"/> except Description
        /// </summary>
        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            // Skips the description so that items differing only in text still compare equal.
            return this.IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        public override bool IsEqual(ITableItemRefBase other)
        {
            // Any other type, null included, counts as unequal.
            if (other is not TableItemRefTakeDownAuxiliary compareSameDirectTypeItem)
            {
                return false;
            }

            // Only the main nodes and ItemType are compared; override nodes and WPFIndex play no
            // part here.
            return compareSameDirectTypeItem.ItemType == this.ItemType

                   && compareSameDirectTypeItem.MainNode.TakeDownAuxiliaryOpenInstruction == this.MainNode.TakeDownAuxiliaryOpenInstruction
                   && compareSameDirectTypeItem.MainNode.IsTakeDownAuxiliaryOpenInstructionEmpty == this.MainNode.IsTakeDownAuxiliaryOpenInstructionEmpty                   

                   && compareSameDirectTypeItem.MainNode.RotationSpeed == this.mainNode.RotationSpeed
                   && compareSameDirectTypeItem.MainNode.IsRotationSpeedEmpty == this.mainNode.IsRotationSpeedEmpty

                   && compareSameDirectTypeItem.MainNode.Pressure == this.mainNode.Pressure
                   && compareSameDirectTypeItem.MainNode.IsPressureEmpty == this.mainNode.IsPressureEmpty

                   && compareSameDirectTypeItem.MainNode.SystemNumber == this.mainNode.SystemNumber
                   && compareSameDirectTypeItem.MainNode.IsSystemNumberEmpty == this.mainNode.IsSystemNumberEmpty

                   && compareSameDirectTypeItem.MainNode.Description.CompareDescriptions(this.MainNode.Description);
        }

        /// <summary>
        /// Maps a base-level property to the member of TableItemRefTakeDownAuxiliaryProperties with
        /// the same name; Enum.Parse throws ArgumentException if no such member exists.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            this.FireTableItemChangedEvent(
                (TableItemRefTakeDownAuxiliaryProperties)Enum.Parse(
                    typeof(TableItemRefTakeDownAuxiliaryProperties),
                    property.ToString()));
        }

        /// <summary>
        /// Same name-based mapping for properties of the parameter base class.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            this.FireTableItemChangedEvent(
                (TableItemRefTakeDownAuxiliaryProperties)Enum.Parse(
                    typeof(TableItemRefTakeDownAuxiliaryProperties),
                    property.ToString()));
        }

        private void FireTableItemChangedEvent(TableItemRefTakeDownAuxiliaryProperties property)
        {
            this.tableItemChangedEvent.FireEvent(this,
                new EventArgs<TableItemRefTakeDownAuxiliaryProperties>(property));

            // Table-level change messages are suppressed for bare items and while loading or
            // cloning is active; the local event is raised regardless.
            if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                // Table is null for a detached item, so the presenter passed on is null then.
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this));
            }
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type,
            TableItemRefNodeTakeDownAuxiliary node)
        {
            this.collectionChangedEvent.FireEvent(this,
                new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeTakeDownAuxiliary>(type, node));

            // Same suppression rule as for property changes.
            if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this));
            }
        }

        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData,
            bool withDescription)
        {
            if (other is not TableItemRefTakeDownAuxiliary compareSameDirectTypeItem)
            {
                return false;
            }

            // When withDescription is false the description part is taken as equal.
            bool compareDescription = withDescription
                ? compareSameDirectTypeItem.GetDescription(singlePatternData).CompareDescriptions(this.GetDescription(singlePatternData))
                : true;

            // Values are resolved per pattern through the Get* methods, but the Empty flags are
            // compared on the main nodes only.
            return compareSameDirectTypeItem.ItemType == this.ItemType

                   && compareSameDirectTypeItem.GetTakeDownAuxiliaryOpenInstruction(singlePatternData) == this.GetTakeDownAuxiliaryOpenInstruction(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsTakeDownAuxiliaryOpenInstructionEmpty == this.MainNode.IsTakeDownAuxiliaryOpenInstructionEmpty

                   && compareSameDirectTypeItem.GetRotationSpeed(singlePatternData) == this.GetRotationSpeed(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsRotationSpeedEmpty == this.mainNode.IsRotationSpeedEmpty

                   && compareSameDirectTypeItem.GetPressure(singlePatternData) == this.GetPressure(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsPressureEmpty == this.mainNode.IsPressureEmpty
                                                         
                   && compareSameDirectTypeItem.GetSystemNumber(singlePatternData) == this.GetSystemNumber(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsSystemNumberEmpty == this.mainNode.IsSystemNumberEmpty

                   && compareDescription;
        }

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class handles its own properties first; a property of another enum type
            // fails both checks below and is left to the base.
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefTakeDownAuxiliaryProperties tablrItemParameterProperty)
            {
                switch (tablrItemParameterProperty)
                {
                    case TableItemRefTakeDownAuxiliaryProperties.ItemType:
                        // Undo applies the recorded old value and redo the new one, going through
                        // the normal setter with its events and messages.
                        this.ItemType = processType == ProcessType.Undo
                            ? ((IDataTaskRef<TableItemTakeDownAuxiliaryType>)dataTaskRef).OldValue
                            : ((IDataTaskRef<TableItemTakeDownAuxiliaryType>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefTakeDownAuxiliaryProperties.WPFIndex:
                        this.WPFIndex = processType == ProcessType.Undo
                           ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue
                           : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;

                    default:
                        // A property value of this enum that has no case here throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is TableItemRefNodesChangeType nodeChange)
            {
                switch (nodeChange)
                {
                    case TableItemRefNodesChangeType.Added:
                        // Tasks with a null node are skipped. Undoing an Added task removes the
                        // node; redoing it adds the node again.
                        if (((IDataTaskRef<TableItemRefNodeTakeDownAuxiliary>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.RemoveNode(((IDataTaskRef<TableItemRefNodeTakeDownAuxiliary>)dataTaskRef)
                                    .NewValue);
                            }
                            else
                            {
                                this.AddNode(((IDataTaskRef<TableItemRefNodeTakeDownAuxiliary>)dataTaskRef).NewValue);
                            }
                        }

                        break;
                    case TableItemRefNodesChangeType.Removed:
                        // Undoing a Removed task puts the same node instance back through AddNode,
                        // which re-attaches it; redoing removes it again.
                        if (((IDataTaskRef<TableItemRefNodeTakeDownAuxiliary>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.AddNode(((IDataTaskRef<TableItemRefNodeTakeDownAuxiliary>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                this.RemoveNode(((IDataTaskRef<TableItemRefNodeTakeDownAuxiliary>)dataTaskRef)
                                    .OldValue);
                            }
                        }

                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // By default the override nodes are included.
            return this.Save(schema, targetNode, true);
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // Storage format version for this dataset; -1 means the schema excludes it, and
            // nothing is written.
            int storageVersion = schema[StorageDataIdentifier.dataset043];
            if (storageVersion == -1)
            {
                return null;
            }

            switch (storageVersion)
            {
                case 2:
                    // Default values are left out: the Direct type and a null index write no
                    // attribute.
                    if (this.itemType != TableItemTakeDownAuxiliaryType.Direct)
                    {
                        targetNode.SetAttributeValue("t0", this.itemType);
                    }

                    if (this.wpfIndex != null)
                    {
                        targetNode.SetAttributeValue("t1", this.wpfIndex);
                    }

                    targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));

                    // When false, only the main node and base data are written, and the override
                    // set is lost on reload.
                    if (isWithSubNodes)
                    {
                        foreach (TableItemRefNodeTakeDownAuxiliary node in this.nodes.Values)
                        {
                            targetNode.Add(node.Save(schema, new YElement("n1")));
                        }
                    }

                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version attribute is written only when something else was written; an
                    // item with nothing to write yields null instead of an empty element.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", storageVersion);
                    }

                    break;

                default:
                    // Only format version 2 can be written.
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + storageVersion);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            // Version -1 marks a missing or unreadable version attribute and is reported as a
            // wrong node.
            int version = node.VersionAttribute();

            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(),
                        FileReport.ErrorType.WrongNode, true);
                    return false;

                case 2:
                    for (XmlKind attribute = node.AttribIteratorXmlKindFirst();
                         (int)attribute != -1;
                         attribute = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribute)
                        {
                            case XmlKind.Version:
                                break;

                            case XmlKind.t0:
                                // Parses straight into the field, bypassing the setter, so loading
                                // records no transaction and raises no event; a parse failure is
                                // reported but does not stop the load.
                                if (!node.AttribIteratorValue(out string valueString) ||
                                    !Enum.TryParse(valueString, out this.itemType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.t1:
                                if (!node.AttribIteratorValue(out string wpfIndexString))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                else if (!string.IsNullOrEmpty(wpfIndexString))
                                {
                                    if (!ushort.TryParse(wpfIndexString, out var value))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute,
                                            FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    this.wpfIndex = value;
                                }
                                else
                                {
                                    this.wpfIndex = null;
                                }

                                break;

                            default:
                                // Unknown attributes are reported as warnings and skipped.
                                FileReportWriter.AddWarning(node.Name.LocalName, attribute,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement element);
                         (int)elementKind != -1;
                         elementKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0:
                                if (!this.mainNode.Load(element))
                                {
                                    // A failed child load aborts at once with false; the state
                                    // read so far stays on this item.
                                    return false;
                                }

                                break;

                            case XmlKind.n1:
                                // The override's key is read from the child's "t0" attribute; a
                                // missing or unparsable key aborts the load.
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out var key))
                                {
                                    return false;
                                }
                                var itemValueData =
                                    (TableItemRefNodeTakeDownAuxiliary)this.CreateNode(key);
                                if (!itemValueData.Load(element))
                                {
                                    return false;
                                }

                                // Stored directly rather than through AddNode, so no transaction,
                                // event or Relocate call occurs; a repeated key replaces the
                                // earlier node.
                                this.nodes[itemValueData.SinglePatternKey] = itemValueData;
                                break;

                            case XmlKind.pb:
                                // Base data comes from the "pb" child written by Save.
                                if (!base.Load(element))
                                {
                                    return false;
                                }

                                break;

                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;

                default:
                    // Versions other than 2 are reported as unsupported, and the load fails.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute",
                        FileReport.ErrorType.VersionUnsupported);
                    return false;
            }

            return true;
        }
    }
}
