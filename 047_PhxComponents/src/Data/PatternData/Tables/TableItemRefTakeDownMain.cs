/*
 * Holds one entry of the take-down main parameter table: an item type, an optional WMF index, a
 * main node with the default values and one node per sub-pattern key that can override those
 * values or blank them. The Get… methods resolve a value for one sub-pattern from these nodes, and
 * IsEqualWithNodes compares two items by those resolved values. Changes made through the setters
 * and node methods record an old/new pair with the transaction manager, mark the parent table
 * modified and fire a weak event; Process replays those pairs for undo and redo. Save and Load map
 * the item to a version-2 element with n0 for the main node, n1 per sub-pattern node and pb for
 * the base data.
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
    internal class TableItemRefTakeDownMain : TableItemRefParameterBase, ITableItemRefTakeDownMain
    {
        /// <summary>
        /// Created once in the constructor and readonly; it is kept outside the nodes dictionary
        /// and always comes first in Nodes.
        /// </summary>
        private readonly TableItemRefNodeTakeDownMain mainNode;
        private readonly WeakEvent tableItemChangedEvent = new();
        private readonly WeakEvent collectionChangedEvent = new();

        /// <summary>
        /// Sub-pattern nodes keyed by SinglePatternKey, with at most one node per key; AddNode and
        /// the RemoveNode overloads change it under a lock on the dictionary.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeTakeDownMain> nodes = [];

        private TableItemTakeDownMainType itemType;
        /// <summary>
        /// Null means no index, and Save then writes no t1 attribute.
        /// </summary>
        private ushort? wmfIndex;

        /// <summary>
        /// modifyParent may be null for a detached item, as PhxCloneIntern creates one. The main
        /// node is owned by this item from the start and is set to its defaults here.
        /// </summary>
        public TableItemRefTakeDownMain([CanBeNull] TableRefBase modifyParent) : base(modifyParent)
        {
            this.mainNode = new TableItemRefNodeTakeDownMain(this, Key16.Empty) { };
            this.mainNode.InitDefaults();
        }

        /// <summary>
        /// The clone starts without a parent table and gets a full copy, key and sub-pattern nodes
        /// included, through CopyTo(target, true).
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            var newItem = new TableItemRefTakeDownMain(null);
            this.CopyTo(newItem, true);
            return newItem;
        }

        public ITableItemRefTakeDownMain PhxClone()
        {
            // The cast holds because PhxCloneIntern always returns a TableItemRefTakeDownMain.
            return (ITableItemRefTakeDownMain)PhxCloneIntern();
        }

        /// <summary>
        /// Event fired when a property is changed
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefTakeDownMainProperties>> TableItemChanged
        {
            add { tableItemChangedEvent.Add(value); }
            remove { tableItemChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Event fired when items are added/removed from node
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeTakeDownMain>>
            NodesCollectionChanged
        {
            add { collectionChangedEvent.Add(value); }
            remove { collectionChangedEvent.Remove(value); }
        }

        public override TableKind Kind => TableKind.TakeDownMain;

        /// <summary>
        /// Parent table
        /// </summary>
        [CanBeNull]
        internal TableRefTakeDownMain Table => (TableRefTakeDownMain)modifyParent;

        /// <summary>
        /// Use in commandUi strPar.AddString
        /// </summary>
        public override string ToString()
        {
            // The main node's description is translated with TranslationManager.GetTextByGID
            // before it is appended.
            return base.ToString() + " " + TranslationManager.GetTextByGID(this.mainNode.Description);
        }

        internal override void Relocate([CanBeNull] TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);
            foreach (KeyValuePair<Key16, TableItemRefNodeTakeDownMain> keyValuePair in this.nodes)
            {
                // Sub-pattern nodes point at this item only while it has a table, and detaching
                // the item detaches them as well; the main node keeps this item as owner either
                // way.
                keyValuePair.Value.Relocate(tableRefBase != null ? this : null);
            }
        }

        #region IDataContract

        /// <summary>
        /// True if the item type is direct
        /// </summary>
        public override bool IsDirectValue => this.itemType == TableItemTakeDownMainType.Direct;

        /// <summary>
        /// A change records the old value for undo, marks the parent table modified, fires
        /// TableItemChanged and publishes a TableItemModifyMessage, also while loading. Assigning
        /// the current value does nothing.
        /// </summary>
        public TableItemTakeDownMainType ItemType
        {
            get { return this.itemType; }
            set
            {
                if (this.itemType != value)
                {
                    this.AddTransactionTask<TableItemTakeDownMainType>(this.itemType, value,
                        TableItemRefTakeDownMainProperties.ItemType);
                    this.itemType = value;
                    this.modifyParent?.SetModified();

                    this.FireTableItemChangedEvent(TableItemRefTakeDownMainProperties.ItemType);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// index to redistribute parameter in wmf with editorrow
        /// </summary>
        public ushort? WMFIndex
        {
            get
            {
                return this.wmfIndex;
            }

            set
            {
                // Same sequence as ItemType. The lifted != treats null and any number as
                // different, so clearing the index is recorded as a change.
                if (this.wmfIndex != value)
                {
                    this.AddTransactionTask<ushort?>(this.wmfIndex, value,
                        TableItemRefTakeDownMainProperties.WMFIndex);
                    this.wmfIndex = value;
                    this.modifyParent?.SetModified();

                    this.FireTableItemChangedEvent(TableItemRefTakeDownMainProperties.WMFIndex);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Get all <see cref="TableItemRefNodeTakeDownMain"/>
        /// </summary>
        public IEnumerable<ITableItemRefNodeTakeDownMain> Nodes
        {
            get
            {
                // Yields lazily: the main node first, then the sub-pattern nodes in dictionary
                // order. Adding or removing nodes while a caller is still enumerating makes the
                // dictionary enumerator throw.
                yield return this.mainNode;
                foreach (TableItemRefNodeTakeDownMain dictValueData in this.nodes.Values)
                {
                    yield return dictValueData;
                }
            }
        }

        public ITableItemRefNodeTakeDownMain MainNode => this.mainNode;

        public ITableItemRefNodeTakeDownMain CreateNode(Key16 singlePatternKey)
        {
            // The node has no owner and is not stored; it only takes effect once passed to
            // AddNode.
            return new TableItemRefNodeTakeDownMain(null, singlePatternKey);
        }

        public ITableItemRefNodeTakeDownMain CreateNode(ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeTakeDownMain(null, singlePattern.Key);
        }

        /// <summary>
        /// Add a node with given value the table <see cref="Table"/>
        /// </summary>
        public void AddNode(ITableItemRefNodeTakeDownMain node)
        {
            // Throws when a node for the same sub-pattern key is already stored. A node of any
            // other ITableItemRefNodeTakeDownMain implementation is ignored without error.
            if (this.nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
            }

            if (node is TableItemRefNodeTakeDownMain complexNode)
            {
                // The node is attached to this item before the undo entry is recorded and the node
                // is stored, so the stored node always points at its item.
                complexNode.Relocate(this);
                lock (this.nodes)
                {
                    this.AddTransactionTask<TableItemRefNodeTakeDownMain>(null, complexNode,
                        TableItemRefNodesChangeType.Added);
                    this.nodes.Add(complexNode.SinglePatternKey, complexNode);
                    this.modifyParent?.SetModified();
                }

                // The event fires after the lock is released, so handlers do not run while the
                // dictionary is locked.
                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, complexNode);

                // The TableItemModifyMessage is published only while
                // IoStatus.IsSendModificationToOutOfDate is set.
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
                }
            }
        }

        /// <summary>
        /// Remove a node with given value the table <see cref="Table"/>
        /// </summary>
        public void RemoveNode(ITableItemRefNodeTakeDownMain node)
        {
            // Removal goes by the node's key; when no node has that key, nothing is recorded,
            // detached or published.
            if (node is TableItemRefNodeTakeDownMain nodeRef)
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(nodeRef.SinglePatternKey);
                }

                if (removed)
                {
                    this.AddTransactionTask<TableItemRefNodeTakeDownMain>(nodeRef, null,
                        TableItemRefNodesChangeType.Removed);
                    // After Relocate(null) the node no longer points at this item, so the message
                    // names the item explicitly through TableItem.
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

        public void RemoveNode(ISinglePatternData singlePattern)
        {
            // Same steps as the node overload, after looking up the node stored for the
            // sub-pattern's key.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeTakeDownMain nodeRef))
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(singlePattern.Key);
                }

                if (removed)
                {
                    this.AddTransactionTask<TableItemRefNodeTakeDownMain>(nodeRef, null,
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
            // Same steps with the key given directly; CopyTo uses this overload to clear a
            // target's nodes.
            if (this.nodes.TryGetValue(singlePatternKey, out TableItemRefNodeTakeDownMain nodeRef))
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(singlePatternKey);
                }

                if (removed)
                {
                    this.AddTransactionTask<TableItemRefNodeTakeDownMain>(nodeRef, null,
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
            // Nodes with key 0 are always kept. Other nodes are removed through RemoveNode, with
            // undo entries, when no given sub-pattern has their key. Example: sub-pattern keys {3,
            // 7} with nodes 0, 3 and 5 leave nodes 0 and 3.
            HashSet<ushort> patternValues = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();

            // The ToList snapshot lets RemoveNode change the dictionary inside the loop.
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
            // A node's description wins whenever it is non-null, even when it is empty; unlike the
            // value getters, the description has no Empty flag.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Description != null)
            {
                return node.Description;
            }

            return this.mainNode.Description;
        }

        /// <summary>
        /// The node type wins when the sub-pattern node has one; otherwise the main node's type is
        /// used, and a main node without a type counts as WM, the type InitDefaults gives it.
        /// </summary>
        public WMNType GetType(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Type != null)
            {
                return node.Type.Value;
            }

            return this.mainNode.Type ?? WMNType.WM;
        }

        /// <summary>
        /// Resolution order for each per-sub-pattern getter: a node whose Empty flag is set yields
        /// null even when the main value is set. Otherwise a non-null node value wins, and
        /// otherwise the main node value is used. Example: main value 5, node value null and not
        /// empty, result 5. With the node's IsValueEmpty set, the result is null.
        /// </summary>
        public ushort? GetValue(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsValueEmpty)
                {
                    return null;
                }

                if (node.Value != null)
                {
                    return node.Value;
                }
            }

            return this.mainNode.Value;
        }

        public ushort? GetMinValue(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsMinValueEmpty)
                {
                    return null;
                }

                if (node.MinValue != null)
                {
                    return node.MinValue;
                }
            }

            return this.mainNode.MinValue;
        }

        public ushort? GetMaxValue(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsMaxValueEmpty)
                {
                    return null;
                }

                if (node.MaxValue != null)
                {
                    return node.MaxValue;
                }
            }

            return this.mainNode.MaxValue;
        }

        public ushort? GetMinNeedles(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsMinNeedlesEmpty)
                {
                    return null;
                }

                if (node.MinNeedles != null)
                {
                    return node.MinNeedles;
                }
            }

            return this.mainNode.MinNeedles;
        }

        public ushort? GetMaxNeedles(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsMaxNeedlesEmpty)
                {
                    return null;
                }

                if (node.MaxNeedles != null)
                {
                    return node.MaxNeedles;
                }
            }

            return this.mainNode.MaxNeedles;
        }

        public byte? GetImpulse(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsImpulseEmpty)
                {
                    return null;
                }

                if (node.Impulse != null)
                {
                    return node.Impulse;
                }
            }

            return this.mainNode.Impulse;
        }

        public ushort? GetTurnBack(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsTurnBackEmpty)
                {
                    return null;
                }

                if (node.TurnBack != null)
                {
                    return node.TurnBack;
                }
            }

            return this.mainNode.TurnBack;
        }

        public byte? GetStopMotionControl(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsStopMotionControlEmpty)
                {
                    return null;
                }

                if (node.StopMotionControl != null)
                {
                    return node.StopMotionControl;
                }
            }

            return this.mainNode.StopMotionControl;
        }

        public byte? GetBlockingControl(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsBlockingControlEmpty)
                {
                    return null;
                }

                if (node.BlockingControl != null)
                {
                    return node.BlockingControl;
                }
            }

            return this.mainNode.BlockingControl;
        }

        public byte? GetCombControl(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsCombControlEmpty)
                {
                    return null;
                }

                if (node.CombControl != null)
                {
                    return node.CombControl;
                }
            }

            return this.mainNode.CombControl;
        }

        public BeltActionType? GetBeltAction(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsBeltActionEmpty)
                {
                    return null;
                }

                if (node.BeltAction != null)
                {
                    return node.BeltAction;
                }
            }

            return this.mainNode.BeltAction;
        }

        public ushort? GetBeltWbValue(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsBeltWbValueEmpty)
                {
                    return null;
                }

                if (node.BeltWbValue != null)
                {
                    return node.BeltWbValue;
                }
            }

            return this.mainNode.BeltWbValue;
        }

        public byte? GetBeltRelieveValue(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.IsBeltRelieveValueEmpty)
                {
                    return null;
                }

                if (node.BeltRelieveValue != null)
                {
                    return node.BeltRelieveValue;
                }
            }

            return this.mainNode.BeltRelieveValue;
        }

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // Throws InvalidCastException for items of another kind. The typed CopyTo below does
            // the work, sub-pattern nodes included.
            this.CopyTo((TableItemRefTakeDownMain)item, withKey);
        }

        public override bool CanCopyTo(ITableItemRefBase item)
        {
            // Besides the base rules, both items must have the same ItemType.
            return base.CanCopyTo(item) && ((TableItemRefTakeDownMain)item).ItemType == this.itemType;
        }

        /// <summary>
        /// If parameterS with a single patterns can simply copied
        /// Do not use this method if singlepattens in target must remain usedable
        /// </summary>
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            // Any other item type is ignored. The main node is copied together with its
            // description, and the target's existing sub-pattern nodes are left as they are.
            if (item is not TableItemRefTakeDownMain target)
            {
                return;
            }

            base.CopyTo(target, withKey);

            target.ItemType = this.itemType;
            target.WMFIndex = this.wmfIndex;

            this.MainNode.CopyTo(target.MainNode, true);
        }

        /// <summary>
        /// If parameterS with a single patterns can simply copied
        /// Do not use this method if singlepattens in target must remain usedable
        /// </summary>
        public void CopyTo(TableItemRefTakeDownMain target, bool withKey = false)
        {
            // Every step goes through the target's setters and node methods, so the whole copy is
            // recorded for undo when a transaction is open.
            base.CopyTo(target, withKey);

            target.ItemType = this.itemType;
            target.WMFIndex = this.wmfIndex;

            this.MainNode.CopyTo(target.MainNode, true);

            // The target's nodes are removed over a snapshot list. Each source node is then copied
            // into a new node created for the target and stored with AddNode, so the two items
            // never share node objects.
            target.nodes.ToList()
                .ForEach(node => target.RemoveNode(node.Key));

            foreach (var singlePatternParameterPair in this.nodes)
            {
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
            return this.IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        /// <summary>
        /// Same as <see cref="IsEqualWithNodes"/> except Description
        /// </summary>
        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return this.IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        /// <summary>
        /// Compares only the item type and the main node. Sub-pattern nodes and WMFIndex are
        /// ignored.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            if (other is not TableItemRefTakeDownMain compareSameDirectTypeItem)
            {
                return false;
            }

            return compareSameDirectTypeItem.ItemType == this.ItemType
                   && this.mainNode.IsEqual(compareSameDirectTypeItem.mainNode);
        }

        /// <summary>
        /// Like <see cref="IsEqual(ITableItemRefBase)"/>, and names what differs: ItemType and
        /// WMFIndex of this item, and each differing field of the main node.
        /// </summary>
        public bool IsEqual(ITableItemRefBase other, out Enum[] differentProperties)
        {
            if (other is not TableItemRefTakeDownMain target)
            {
                // A non-matching item yields false with an empty list rather than a list of
                // properties.
                differentProperties = [];
                return false;
            }

            var different = new List<Enum>();
            if (target.ItemType != this.ItemType)
            {
                different.Add(TableItemRefTakeDownMainProperties.ItemType);
            }

            if (target.WMFIndex != this.WMFIndex)
            {
                different.Add(TableItemRefTakeDownMainProperties.WMFIndex);
            }

            // Descriptions are compared with CompareDescriptions; every other field uses != on
            // nullable values, where null equals only null. Sub-pattern nodes are not inspected.
            ITableItemRefNodeTakeDownMain a = this.mainNode;
            ITableItemRefNodeTakeDownMain b = target.mainNode;
            if (!a.Description.CompareDescriptions(b.Description)) different.Add(TableItemRefNodeTakeDownMainProperties.Description);
            if (a.Type != b.Type) different.Add(TableItemRefNodeTakeDownMainProperties.Type);
            if (a.Value != b.Value) different.Add(TableItemRefNodeTakeDownMainProperties.Value);
            if (a.IsValueEmpty != b.IsValueEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsValueEmpty);
            if (a.MinValue != b.MinValue) different.Add(TableItemRefNodeTakeDownMainProperties.MinValue);
            if (a.IsMinValueEmpty != b.IsMinValueEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsMinValueEmpty);
            if (a.MaxValue != b.MaxValue) different.Add(TableItemRefNodeTakeDownMainProperties.MaxValue);
            if (a.IsMaxValueEmpty != b.IsMaxValueEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsMaxValueEmpty);
            if (a.MinNeedles != b.MinNeedles) different.Add(TableItemRefNodeTakeDownMainProperties.MinNeedles);
            if (a.IsMinNeedlesEmpty != b.IsMinNeedlesEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsMinNeedlesEmpty);
            if (a.MaxNeedles != b.MaxNeedles) different.Add(TableItemRefNodeTakeDownMainProperties.MaxNeedles);
            if (a.IsMaxNeedlesEmpty != b.IsMaxNeedlesEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsMaxNeedlesEmpty);
            if (a.Impulse != b.Impulse) different.Add(TableItemRefNodeTakeDownMainProperties.Impulse);
            if (a.IsImpulseEmpty != b.IsImpulseEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsImpulseEmpty);
            if (a.TurnBack != b.TurnBack) different.Add(TableItemRefNodeTakeDownMainProperties.TurnBack);
            if (a.IsTurnBackEmpty != b.IsTurnBackEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsTurnBackEmpty);
            if (a.StopMotionControl != b.StopMotionControl) different.Add(TableItemRefNodeTakeDownMainProperties.StopMotionControl);
            if (a.IsStopMotionControlEmpty != b.IsStopMotionControlEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsStopMotionControlEmpty);
            if (a.BlockingControl != b.BlockingControl) different.Add(TableItemRefNodeTakeDownMainProperties.BlockingControl);
            if (a.IsBlockingControlEmpty != b.IsBlockingControlEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsBlockingControlEmpty);
            if (a.CombControl != b.CombControl) different.Add(TableItemRefNodeTakeDownMainProperties.CombControl);
            if (a.IsCombControlEmpty != b.IsCombControlEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsCombControlEmpty);
            if (a.BeltAction != b.BeltAction) different.Add(TableItemRefNodeTakeDownMainProperties.BeltAction);
            if (a.IsBeltActionEmpty != b.IsBeltActionEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsBeltActionEmpty);
            if (a.BeltWbValue != b.BeltWbValue) different.Add(TableItemRefNodeTakeDownMainProperties.BeltWbValue);
            if (a.IsBeltWbValueEmpty != b.IsBeltWbValueEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsBeltWbValueEmpty);
            if (a.BeltRelieveValue != b.BeltRelieveValue) different.Add(TableItemRefNodeTakeDownMainProperties.BeltRelieveValue);
            if (a.IsBeltRelieveValueEmpty != b.IsBeltRelieveValueEmpty) different.Add(TableItemRefNodeTakeDownMainProperties.IsBeltRelieveValueEmpty);

            differentProperties = different.ToArray();
            // True only when nothing differs. Unlike IsEqual(other), a differing WMFIndex alone
            // makes this false.
            return differentProperties.Length == 0;
        }

        /// <summary>
        /// The base property is mapped to this item's enum by name. Enum.Parse throws if the name
        /// has no counterpart in TableItemRefTakeDownMainProperties.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            this.FireTableItemChangedEvent(
                (TableItemRefTakeDownMainProperties)Enum.Parse(
                    typeof(TableItemRefTakeDownMainProperties),
                    property.ToString()));
        }

        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            // Parameter-base properties get the same by-name mapping as the base properties above.
            this.FireTableItemChangedEvent(
                (TableItemRefTakeDownMainProperties)Enum.Parse(
                    typeof(TableItemRefTakeDownMainProperties),
                    property.ToString()));
        }

        private void FireTableItemChangedEvent(TableItemRefTakeDownMainProperties property)
        {
            // Handlers are notified first. The ParameterTableChangedMessage follows only for an
            // item that is not bare while no loading or cloning runs. The presenter is cast
            // directly to PatternProjectData, and an item without a table sends a null project.
            this.tableItemChangedEvent.FireEvent(this,
                new EventArgs<TableItemRefTakeDownMainProperties>(property));

            if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this));
            }
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type,
            TableItemRefNodeTakeDownMain node)
        {
            // Follows the same publishing rule as property changes, with the changed node as the
            // event argument.
            this.collectionChangedEvent.FireEvent(this,
                new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeTakeDownMain>(type, node));

            if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)this.Table?.Presenter, this));
            }
        }

        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData,
            bool withDescription)
        {
            // Each Get… result is resolved for the given sub-pattern on both items, but the Empty
            // flags come from the main nodes only. The description is compared last and counts as
            // equal when withDescription is false. Example: both main values are 5, and only one
            // item has a node for the sub-pattern, with Value 6; GetValue gives 6 against 5, so
            // the items differ.
            if (other is not TableItemRefTakeDownMain compareSameDirectTypeItem)
            {
                return false;
            }

            bool compareDescription = withDescription
                ? compareSameDirectTypeItem.GetDescription(singlePatternData).CompareDescriptions(this.GetDescription(singlePatternData))
                : true;

            return compareSameDirectTypeItem.ItemType == this.ItemType
                   && compareSameDirectTypeItem.GetType(singlePatternData) == this.GetType(singlePatternData)
                   && compareSameDirectTypeItem.GetValue(singlePatternData) == this.GetValue(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsValueEmpty == this.mainNode.IsValueEmpty
                   && compareSameDirectTypeItem.GetMinValue(singlePatternData) == this.GetMinValue(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsMinValueEmpty == this.mainNode.IsMinValueEmpty
                   && compareSameDirectTypeItem.GetMaxValue(singlePatternData) == this.GetMaxValue(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsMaxValueEmpty == this.mainNode.IsMaxValueEmpty
                   && compareSameDirectTypeItem.GetMinNeedles(singlePatternData) == this.GetMinNeedles(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsMinNeedlesEmpty == this.mainNode.IsMinNeedlesEmpty
                   && compareSameDirectTypeItem.GetMaxNeedles(singlePatternData) == this.GetMaxNeedles(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsMaxNeedlesEmpty == this.mainNode.IsMaxNeedlesEmpty
                   && compareSameDirectTypeItem.GetImpulse(singlePatternData) == this.GetImpulse(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsImpulseEmpty == this.mainNode.IsImpulseEmpty
                   && compareSameDirectTypeItem.GetTurnBack(singlePatternData) == this.GetTurnBack(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsTurnBackEmpty == this.mainNode.IsTurnBackEmpty
                   && compareSameDirectTypeItem.GetStopMotionControl(singlePatternData) == this.GetStopMotionControl(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsStopMotionControlEmpty == this.mainNode.IsStopMotionControlEmpty
                   && compareSameDirectTypeItem.GetBlockingControl(singlePatternData) == this.GetBlockingControl(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsBlockingControlEmpty == this.mainNode.IsBlockingControlEmpty
                   && compareSameDirectTypeItem.GetCombControl(singlePatternData) == this.GetCombControl(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsCombControlEmpty == this.mainNode.IsCombControlEmpty
                   && compareSameDirectTypeItem.GetBeltAction(singlePatternData) == this.GetBeltAction(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsBeltActionEmpty == this.mainNode.IsBeltActionEmpty
                   && compareSameDirectTypeItem.GetBeltWbValue(singlePatternData) == this.GetBeltWbValue(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsBeltWbValueEmpty == this.mainNode.IsBeltWbValueEmpty
                   && compareSameDirectTypeItem.GetBeltRelieveValue(singlePatternData) == this.GetBeltRelieveValue(singlePatternData)
                   && compareSameDirectTypeItem.MainNode.IsBeltRelieveValueEmpty == this.mainNode.IsBeltRelieveValueEmpty
                   && compareDescription;
        }

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class handles its own properties first; this class then handles its two
            // enums and ignores any other property type.
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefTakeDownMainProperties tablrItemParameterProperty)
            {
                switch (tablrItemParameterProperty)
                {
                    case TableItemRefTakeDownMainProperties.ItemType:
                        // Undo applies OldValue and redo applies NewValue through the public
                        // setter, which records a new entry if a transaction is open.
                        this.ItemType = processType == ProcessType.Undo
                            ? ((IDataTaskRef<TableItemTakeDownMainType>)dataTaskRef).OldValue
                            : ((IDataTaskRef<TableItemTakeDownMainType>)dataTaskRef).NewValue;
                        break;

                    case TableItemRefTakeDownMainProperties.WMFIndex:
                        this.WMFIndex = processType == ProcessType.Undo
                           ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue
                           : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;

                    default:
                        // Any other member of TableItemRefTakeDownMainProperties throws.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is TableItemRefNodesChangeType nodeChange)
            {
                switch (nodeChange)
                {
                    case TableItemRefNodesChangeType.Added:
                        // An add is undone by removing the node; redo adds it again, which
                        // reattaches it through AddNode and throws if its key is already taken.
                        // Null values are skipped.
                        if (((IDataTaskRef<TableItemRefNodeTakeDownMain>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.RemoveNode(((IDataTaskRef<TableItemRefNodeTakeDownMain>)dataTaskRef)
                                    .NewValue);
                            }
                            else
                            {
                                this.AddNode(((IDataTaskRef<TableItemRefNodeTakeDownMain>)dataTaskRef).NewValue);
                            }
                        }

                        break;
                    case TableItemRefNodesChangeType.Removed:
                        // A removal is undone by adding the same node object back, so references
                        // to it stay valid.
                        if (((IDataTaskRef<TableItemRefNodeTakeDownMain>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.AddNode(((IDataTaskRef<TableItemRefNodeTakeDownMain>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                this.RemoveNode(((IDataTaskRef<TableItemRefNodeTakeDownMain>)dataTaskRef)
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
            // Saves with the sub-pattern nodes.
            return this.Save(schema, targetNode, true);
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // A dataset044 version of -1 means the item is not stored, and null is returned. Only
            // version 2 is written, and any other version throws VersionNotFoundException.
            int storageVersion = schema[StorageDataIdentifier.dataset044];
            if (storageVersion == -1)
            {
                return null;
            }

            switch (storageVersion)
            {
                case 2:
                    // t0 is omitted when the type is Direct.
                    if (this.itemType != TableItemTakeDownMainType.Direct)
                    {
                        targetNode.SetAttributeValue("t0", this.itemType);
                    }

                    if (this.wmfIndex != null)
                    {
                        targetNode.SetAttributeValue("t1", this.wmfIndex);
                    }

                    // The main node is always added as n0, sub-pattern nodes as n1 only with
                    // isWithSubNodes, and the base data as pb.
                    targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));

                    if (isWithSubNodes)
                    {
                        foreach (TableItemRefNodeTakeDownMain node in this.nodes.Values)
                        {
                            targetNode.Add(node.Save(schema, new YElement("n1")));
                        }
                    }

                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // v is set whenever anything was written, and the element is returned only
                    // when it has attributes, so an item with any content returns its element.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", storageVersion);
                    }

                    break;

                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + storageVersion);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            // -1 is reported as a wrong node, and version 2 is the only one read. Attribute errors
            // are reported and reading goes on; a failing child aborts with false, and the data
            // read before it stays.
            int version = node.VersionAttribute();

            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(),
                        FileReport.ErrorType.WrongNode, true);
                    return false;

                case 2:
                    // The attribute and element iterators return -1 once nothing is left.
                    for (XmlKind attribute = node.AttribIteratorXmlKindFirst();
                         (int)attribute != -1;
                         attribute = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribute)
                        {
                            case XmlKind.Version:
                                break;

                            case XmlKind.t0:
                                // Enum.TryParse accepts a name or a number. On failure it still
                                // assigns its out argument, so itemType becomes the enum's zero
                                // value.
                                if (!node.AttribIteratorValue(out string valueString) ||
                                    !Enum.TryParse(valueString, out this.itemType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            case XmlKind.t1:
                                // An empty t1 clears the index, and an unparseable one is reported
                                // while the previous index is kept. Fields are set directly here,
                                // so loading records no undo entry and fires no event.
                                if (!node.AttribIteratorValue(out string wmfIndexString))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attribute,
                                        FileReport.ErrorType.InvalidValue);
                                    break;
                                }
                                else if (!string.IsNullOrEmpty(wmfIndexString))
                                {
                                    if (!ushort.TryParse(wmfIndexString, out var value))
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, attribute,
                                            FileReport.ErrorType.InvalidValue);
                                        break;
                                    }
                                    this.wmfIndex = value;
                                }
                                else
                                {
                                    this.wmfIndex = null;
                                }

                                break;

                            default:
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
                                    return false;
                                }

                                break;

                            case XmlKind.n1:
                                // A sub-pattern node without a readable t0 key fails the whole
                                // load.
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out var key))
                                {
                                    return false;
                                }
                                var itemValueData =
                                    (TableItemRefNodeTakeDownMain)this.CreateNode(key);
                                if (!itemValueData.Load(element))
                                {
                                    return false;
                                }

                                // Stored through the indexer rather than AddNode, so there is no
                                // duplicate check, no undo entry and no event; a later n1 with the
                                // same key replaces the earlier one.
                                this.nodes[itemValueData.SinglePatternKey] = itemValueData;
                                break;

                            case XmlKind.pb:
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
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute",
                        FileReport.ErrorType.VersionUnsupported);
                    return false;
            }

            return true;
        }
    }
}
