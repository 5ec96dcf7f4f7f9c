/*
 * Holds one racking-correction table item: a main node with default values plus at most one
 * override node per single pattern, kept in a dictionary keyed by that pattern's key. Each
 * per-pattern getter resolves a value by checking the pattern's override node first and falling
 * back to the main node. Changes to the item type, VCI index or node set are recorded with
 * AddTransactionTask, mark the owning table modified, raise a weak local event and publish
 * aggregator messages; Process replays those tasks for undo and redo. Save and Load write and read
 * the same version-2 layout: attributes t0/t1, child elements n0, n1 and pb.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Linq.Extensions;
using System.Xml.Serialization;

using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Infrastructure;
using Phx.Translation;
using Phx.Components.Data.PatternData.Pattern;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Tables.TableExtensions;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Table item whose settings are split between one main node and optional per-single-pattern
    /// nodes; the owning table is reached through modifyParent, which stays null for detached
    /// copies.
    /// </summary>
    internal class TableItemRefRackingCorrection : TableItemRefParameterBase, ITableItemRefRackingCorrection
    {
        /// <summary>
        /// The main node is created with Key16.Empty and this item as parent, and filled with
        /// defaults at once, so mainNode is never null and the getters always have a fallback.
        /// </summary>
        public TableItemRefRackingCorrection(TableRefBase modifyParent)
            : base(modifyParent)
        {
            this.mainNode = new TableItemRefNodeRackingCorrection(this, Key16.Empty);
            this.mainNode.InitDefaults();
        }

        /// <summary>
        /// Builds a detached copy: the constructor gets a null parent, then CopyTo with withKey
        /// true copies base data, item type, VCI index, main node and every per-pattern node.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            var item = new TableItemRefRackingCorrection(null);
            this.CopyTo(item, true);
            return item;
        }

        /// <summary>
        /// Typed wrapper over PhxCloneIntern; the cast holds because PhxCloneIntern always builds a
        /// TableItemRefRackingCorrection.
        /// </summary>
        public ITableItemRefRackingCorrection PhxClone()
        {
            return (ITableItemRefRackingCorrection)this.PhxCloneIntern();
        }

        #region Events

        /// <summary>
        /// Handlers for item-property changes are kept in a WeakEvent rather than a plain delegate
        /// field; FireTableItemChangedEvent raises it.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        /// <summary>
        /// Raised once per changed property, with the property given as a
        /// TableItemRefRackingCorrectionProperties value.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefRackingCorrectionProperties>> TableItemChanged
        {
            add { this.tableItemChangedEvent.Add(value); }
            remove { this.tableItemChangedEvent.Remove(value); }
        }

        /// <summary>
        /// Handlers for node add/remove notifications; raised by FireCollectionChangedEvent from
        /// AddNode and the RemoveNode overloads.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();

        /// <summary>
        /// Raised after a per-pattern node has been added or removed, carrying the change type and
        /// the node.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeRackingCorrection>> NodesCollectionChanged
        {
            add { this.collectionChangedEvent.Add(value); }
            remove { this.collectionChangedEvent.Remove(value); }
        }

        #endregion

        #region Properties/Methods

        public override TableKind Kind
        {
            get { return TableKind.RackingCorrection; }
        }

        #endregion

        #region TableRef

        /// <summary>
        /// Casts modifyParent to the racking-correction table; null when the item is detached, and
        /// the cast throws if the parent is some other table type.
        /// </summary>
        [CanBeNull]
        internal TableRefRackingCorrection Table
        {
            get { return (TableRefRackingCorrection)this.modifyParent; }
        }

        /// <summary>
        /// Appends the main node's description, looked up through the translation manager by its
        /// GID, to the base text.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " " + Phx.Translation.TranslationManager.GetTextByGID(this.mainNode.Description);
        }

        /// <summary>
        /// After the base relocation, each per-pattern node is re-parented to this item while it
        /// belongs to a table and to null when tableRefBase is null; the main node is not touched
        /// by this loop.
        /// </summary>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);

            foreach (var node in this.nodes)
            {
                node.Value.Relocate(tableRefBase != null ? this : null);
            }
        }

        /// <summary>
        /// True only when the item type is Direct; every other type counts as not a direct value.
        /// </summary>
        public override bool IsDirectValue
        {
            get { return this.itemType == TableItemRackingCorrectionType.Direct; }
        }

        /// <summary>
        /// Kept out of XML serialization; Save writes it by hand as attribute t0.
        /// </summary>
        [XmlIgnore]
        public TableItemRackingCorrectionType ItemType
        {
            get { return this.itemType; }
            // Acts only on a real change: records the old and new value for undo before assigning,
            // then marks the table modified, raises TableItemChanged and publishes a modify
            // message. Assigning the same value does nothing.
            set
            {
                if (this.itemType != value)
                {
                    this.AddTransactionTask(this.itemType, value, TableItemRefRackingCorrectionProperties.ItemType);
                    this.itemType = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefRackingCorrectionProperties.ItemType);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public ushort? VciIndex
        {
            get { return this.vciIndex; }
            // Same sequence as ItemType: nothing happens for an equal value, otherwise the
            // transaction task is recorded with the previous value first so undo can restore it.
            set
            {
                if (this.vciIndex != value)
                {
                    this.AddTransactionTask(this.vciIndex, value, TableItemRefRackingCorrectionProperties.VciIndex);
                    this.vciIndex = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefRackingCorrectionProperties.VciIndex);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }
        #endregion

        #region Nodes

        #region Private

        /// <summary>
        /// Optional index; null means unset, and Save then omits attribute t1.
        /// </summary>
        private ushort? vciIndex;
        private TableItemRackingCorrectionType itemType;

        /// <summary>
        /// Override nodes keyed by single-pattern key; the main node is never stored here. AddNode
        /// rejects a second node for the same key, while Load writes entries straight through the
        /// indexer.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeRackingCorrection> nodes = new Dictionary<Key16, TableItemRefNodeRackingCorrection>();

        /// <summary>
        /// Fallback node created in the constructor with Key16.Empty; every Get method returns its
        /// value when no override node supplies one.
        /// </summary>
        private readonly TableItemRefNodeRackingCorrection mainNode;

        #endregion

        #region Propterties/Methods

        /// <summary>
        /// Lazily yields the main node first, then the per-pattern nodes in dictionary order; it
        /// reads the live dictionary, so changing nodes while enumerating throws.
        /// </summary>
        public IEnumerable<ITableItemRefNodeRackingCorrection> Nodes
        {
            get
            {
                yield return this.mainNode;
                foreach (var node in nodes.Values)
                {
                    yield return node;
                }
            }
        }

        ITableItemRefNodeRackingCorrection ITableItemRefRackingCorrection.MainNode
        {
            get { return this.mainNode; }
        }

        internal TableItemRefNodeRackingCorrection MainNode
        {
            get { return this.mainNode; }
        }

        /// <summary>
        /// Creates a node with no parent and does not add it; call AddNode to attach it to this
        /// item.
        /// </summary>
        public ITableItemRefNodeRackingCorrection CreateNode(Key16 singlePatternKey)
        {
            return new TableItemRefNodeRackingCorrection(null, singlePatternKey);
        }

        /// <summary>
        /// Same as the key overload, using the pattern's key; a null singlePattern throws when Key
        /// is read.
        /// </summary>
        public ITableItemRefNodeRackingCorrection CreateNode(ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeRackingCorrection(null, singlePattern.Key);
        }

        /// <summary>
        /// Adds one override node. The duplicate-key check runs before the type test, so a second
        /// node for a pattern throws ArgumentException; a node that is not a
        /// TableItemRefNodeRackingCorrection is silently ignored.
        /// </summary>
        public void AddNode(ITableItemRefNodeRackingCorrection node)
        {
            if (this.nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
            }
            if (node is TableItemRefNodeRackingCorrection nodeTyped)
            {
                // The node is re-parented before it enters the dictionary, so handlers fired below
                // already see it attached to this item.
                nodeTyped.Relocate(this);
                lock (this.nodes)
                {
                    // The undo task is recorded inside the lock together with the insert, with
                    // null as old value so undo of this task removes the node again.
                    this.AddTransactionTask<TableItemRefNodeRackingCorrection>(null, nodeTyped, TableItemRefNodesChangeType.Added);
                    this.nodes.Add(nodeTyped.SinglePatternKey, nodeTyped);
                    this.modifyParent?.SetModified();
                }

                // The collection event is raised outside the lock; the modify message is only
                // published while IoStatus asks for modifications to be sent.
                FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, nodeTyped);
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
                }
            }
        }

        /// <summary>
        /// Removes by the node's pattern key, so whatever node is stored under that key goes, even
        /// if it is another instance; nodes of another type and keys not present cause no task,
        /// event or message.
        /// </summary>
        public void RemoveNode(ITableItemRefNodeRackingCorrection node)
        {
            if (node is TableItemRefNodeRackingCorrection nodeTyped)
            {
                bool removed;
                lock (this.nodes)
                {
                    // Only the dictionary removal is locked; the undo task, detaching and
                    // notifications follow outside it and only when something was actually
                    // removed.
                    removed = this.nodes.Remove(nodeTyped.SinglePatternKey);
                }
                if (removed)
                {
                    this.AddTransactionTask(nodeTyped, null, TableItemRefNodesChangeType.Removed);
                    nodeTyped.Relocate(null);
                    this.modifyParent?.SetModified();

                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeTyped);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        // The message is built from the removed node, which now has no parent, so
                        // TableItem is set explicitly to tell receivers which item it came from.
                        EventAggregator.MultiPublish(new TableItemModifyMessage(nodeTyped) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Looks the node up first so the removed instance can be recorded for undo and detached; a
        /// pattern without an override node leaves everything unchanged.
        /// </summary>
        public void RemoveNode(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(singlePattern.Key);
                }
                if (removed)
                {
                    this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);
                    this.modifyParent?.SetModified();

                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Key-based variant used by CopyTo when clearing a target; the steps match the other
        /// overloads.
        /// </summary>
        public void RemoveNode(Key16 singlePatternKey)
        {
            if (this.nodes.TryGetValue(singlePatternKey, out var node))
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(singlePatternKey);
                }
                if (removed)
                {
                    this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);
                    this.modifyParent?.SetModified();

                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Drops override nodes whose pattern no longer exists, comparing the inner ushort keys.
        /// Example: existing patterns with keys 3 and 5, nodes at 3 and 7: node 7 is removed, node
        /// 3 stays. Nodes whose inner key is 0 are always kept.
        /// </summary>
        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            HashSet<ushort> keys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
            // Iterates over a snapshot because RemoveNode changes the dictionary during the loop.
            foreach (var node in nodes.ToList())
            {
                if (node.Key.Key != 0 && !keys.Contains(node.Key.Key))
                {
                    this.RemoveNode(node.Value);
                }
            }
        }

        /// <summary>
        /// Uses the pattern's own description when its node exists and the description is not null;
        /// otherwise the main node's description, which may itself be null.
        /// </summary>
        public string GetDescription(ISinglePatternData singlePattern)
        {
            return this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Description != null
                ? node.Description
                : this.mainNode.Description;
        }

        /// <summary>
        /// Per-pattern lookup: a non-null override on the pattern's node wins; otherwise the main
        /// node's value is returned, which can be null when neither sets it. The same two-step rule
        /// is used by every getter below.
        /// </summary>
        public sbyte? GetCorrectionNeedleBedRear(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.CorrectionNeedleBedRear != null)
            {
                return node.CorrectionNeedleBedRear;
            }
            return this.mainNode.CorrectionNeedleBedRear != null
            ? this.mainNode.CorrectionNeedleBedRear
            : null;
        }

        public sbyte? GetCorrectionAdditionalBedRear(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.CorrectionAdditionalBedRear != null)
            {
                return node.CorrectionAdditionalBedRear;
            }
            return this.mainNode.CorrectionAdditionalBedRear != null
                ? this.mainNode.CorrectionAdditionalBedRear
                : null;
        }

        public sbyte? GetCorrectionAdditionalBedFront(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.CorrectionAdditionalBedFront != null)
            {
                return node.CorrectionAdditionalBedFront;
            }
            return this.mainNode.CorrectionAdditionalBedFront != null
                ? this.mainNode.CorrectionAdditionalBedFront
                : null;
        }

        public sbyte? GetCorrectionAdditionalBedLeft(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.CorrectionAdditionalBedLeft != null)
            {
                return node.CorrectionAdditionalBedLeft;
            }
            return this.mainNode.CorrectionAdditionalBedLeft != null
                ? this.mainNode.CorrectionAdditionalBedLeft
                : null;
        }

        public sbyte? GetCorrectionAdditionalBedRight(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.CorrectionAdditionalBedRight != null)
            {
                return node.CorrectionAdditionalBedRight;
            }
            return this.mainNode.CorrectionAdditionalBedRight != null
                ? this.mainNode.CorrectionAdditionalBedRight
                : null;
        }

        #region Directions

        /// <summary>
        /// Direction getters follow the same fallback, but return DirectionType.Undefined instead
        /// of null when neither node defines a direction.
        /// </summary>
        public DirectionType GetDirectionNeedleBedRear(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.DirectionNeedleBedRear != null)
            {
                return node.DirectionNeedleBedRear.Value;
            }
            return this.mainNode.DirectionNeedleBedRear != null
                ? this.mainNode.DirectionNeedleBedRear.Value
                : DirectionType.Undefined;
        }

        public DirectionType GetDirectionAdditionalBedRear(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.DirectionAdditionalBedRear != null)
            {
                return node.DirectionAdditionalBedRear.Value;
            }
            return this.mainNode.DirectionAdditionalBedRear != null
                ? this.mainNode.DirectionAdditionalBedRear.Value
                : DirectionType.Undefined;
        }

        public DirectionType GetDirectionAdditionalBedFront(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.DirectionAdditionalBedFront != null)
            {
                return node.DirectionAdditionalBedFront.Value;
            }
            return this.mainNode.DirectionAdditionalBedFront != null
                ? this.mainNode.DirectionAdditionalBedFront.Value
                : DirectionType.Undefined;
        }

        public DirectionType GetDirectionAdditionalBedLeft(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.DirectionAdditionalBedLeft != null)
            {
                return node.DirectionAdditionalBedLeft.Value;
            }
            return this.mainNode.DirectionAdditionalBedLeft != null
                ? this.mainNode.DirectionAdditionalBedLeft.Value
                : DirectionType.Undefined;
        }

        public DirectionType GetDirectionAdditionalBedRight(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.DirectionAdditionalBedRight != null)
            {
                return node.DirectionAdditionalBedRight.Value;
            }
            return this.mainNode.DirectionAdditionalBedRight != null
                ? this.mainNode.DirectionAdditionalBedRight.Value
                : DirectionType.Undefined;
        }
        #endregion

        /// <summary>
        /// Speed getters resolve byte values the same way; the (byte?)null keeps the conditional
        /// expression typed as nullable.
        /// </summary>
        public byte? GetSpeedNeedleBedRear(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.SpeedNeedleBedRear != null)
            {
                return node.SpeedNeedleBedRear;
            }
            return this.mainNode.SpeedNeedleBedRear != null
                ? this.mainNode.SpeedNeedleBedRear
                : (byte?)null;
        }

        public byte? GetSpeedAdditionalBedRear(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.SpeedAdditionalBedRear != null)
            {
                return node.SpeedAdditionalBedRear;
            }
            return this.mainNode.SpeedAdditionalBedRear != null
                ? this.mainNode.SpeedAdditionalBedRear
                : (byte?)null;
        }

        public byte? GetSpeedAdditionalBedFront(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.SpeedAdditionalBedFront != null)
            {
                return node.SpeedAdditionalBedFront;
            }
            return this.mainNode.SpeedAdditionalBedFront != null
                ? this.mainNode.SpeedAdditionalBedFront
                : (byte?)null;
        }

        /// <summary>
        /// Same lookup for the divided-bed speed; there is no matching correction or overracking
        /// value for this bed.
        /// </summary>
        public byte? GetSpeedAdditionalBedDivided(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.SpeedAdditionalBedDivided != null)
            {
                return node.SpeedAdditionalBedDivided;
            }
            return this.mainNode.SpeedAdditionalBedDivided != null
                ? this.mainNode.SpeedAdditionalBedDivided
                : (byte?)null;
        }

        /// <summary>
        /// Overracking getters resolve signed offsets with the same node-then-main-node fallback.
        /// </summary>
        public sbyte? GetOverrackingNeedleBedRear(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.OverrackingNeedleBedRear != null)
            {
                return node.OverrackingNeedleBedRear;
            }
            return this.mainNode.OverrackingNeedleBedRear != null
                ? this.mainNode.OverrackingNeedleBedRear
                : (sbyte?)null;
        }

        public sbyte? GetOverrackingAdditionalBedRear(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.OverrackingAdditionalBedRear != null)
            {
                return node.OverrackingAdditionalBedRear;
            }
            return this.mainNode.OverrackingAdditionalBedRear != null
                ? this.mainNode.OverrackingAdditionalBedRear
                : (sbyte?)null;
        }

        public sbyte? GetOverrackingAdditionalBedFront(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.OverrackingAdditionalBedFront != null)
            {
                return node.OverrackingAdditionalBedFront;
            }
            return this.mainNode.OverrackingAdditionalBedFront != null
                ? this.mainNode.OverrackingAdditionalBedFront
                : (sbyte?)null;
        }

        public sbyte? GetOverrackingAdditionalBedLeft(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.OverrackingAdditionalBedLeft != null)
            {
                return node.OverrackingAdditionalBedLeft;
            }
            return this.mainNode.OverrackingAdditionalBedLeft != null
                ? this.mainNode.OverrackingAdditionalBedLeft
                : (sbyte?)null;
        }

        public sbyte? GetOverrackingAdditionalBedRight(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.OverrackingAdditionalBedRight != null)
            {
                return node.OverrackingAdditionalBedRight;
            }
            return this.mainNode.OverrackingAdditionalBedRight != null
                ? this.mainNode.OverrackingAdditionalBedRight
                : (sbyte?)null;
        }
        #endregion

        #endregion Nodes

        #region Copy

        /// <summary>
        /// Casts straight to this class, so passing another table item type throws
        /// InvalidCastException.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            this.CopyTo((TableItemRefRackingCorrection)item, withKey);
        }

        /// <summary>
        /// Copy is allowed only when the base allows it and both items have the same ItemType; the
        /// cast runs only after the base check succeeds.
        /// </summary>
        public override bool CanCopyTo(ITableItemRefBase item)
        {
            return base.CanCopyTo(item) && ((TableItemRefRackingCorrection)item).ItemType == this.ItemType;
        }

        /// <summary>
        /// Copies base data, type, VCI index and main node, but leaves the target's per-pattern
        /// nodes untouched; a target of another type is skipped without error.
        /// </summary>
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            if (!(item is TableItemRefRackingCorrection target))
            {
                return;
            }
            base.CopyTo(target, withKey);
            target.ItemType = this.ItemType;
            target.VciIndex = this.VciIndex;

            this.MainNode.CopyTo(target.MainNode, true);
        }

        /// <summary>
        /// Full copy. ItemType and VciIndex go through the target's setters, so a changed value is
        /// recorded and announced on the target; the main node is always copied with its key.
        /// </summary>
        public void CopyTo(TableItemRefRackingCorrection target, bool withKey = false)
        {
            base.CopyTo(target, withKey);
            target.ItemType = this.ItemType;
            target.VciIndex = this.VciIndex;

            this.MainNode.CopyTo(target.MainNode, true);

            // delete
            target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key));

            // create
            foreach (var node in this.nodes)
            {
                // Each source node is copied into a fresh node under the same key and attached
                // with AddNode; the target was emptied above, so the duplicate-key check cannot
                // fire.
                var newNode = target.CreateNode(node.Key);
                node.Value.CopyTo(newNode, true);
                target.AddNode(newNode);
            }
        }

        /// <summary>
        /// Compares the effective values the two items resolve for one single pattern, descriptions
        /// included.
        /// </summary>
        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return this.IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        /// <summary>
        /// Same comparison, but descriptions are ignored.
        /// </summary>
        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return this.IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        /// <summary>
        /// Compares ItemType, the main node's correction, direction, speed and overracking values
        /// and its description; per-pattern nodes and VciIndex do not take part. Any object of
        /// another type is unequal.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            if (!(other is TableItemRefRackingCorrection otherTyped))
            {
                return false;
            }
            return otherTyped.ItemType == this.ItemType
                   && otherTyped.MainNode.CorrectionNeedleBedRear == this.MainNode.CorrectionNeedleBedRear
                   && otherTyped.MainNode.CorrectionAdditionalBedRear == this.MainNode.CorrectionAdditionalBedRear
                   && otherTyped.MainNode.CorrectionAdditionalBedFront == this.MainNode.CorrectionAdditionalBedFront
                   && otherTyped.MainNode.CorrectionAdditionalBedLeft == this.MainNode.CorrectionAdditionalBedLeft
                   && otherTyped.MainNode.CorrectionAdditionalBedRight == this.MainNode.CorrectionAdditionalBedRight
                   && otherTyped.MainNode.DirectionNeedleBedRear == this.MainNode.DirectionNeedleBedRear
                   && otherTyped.MainNode.DirectionAdditionalBedRear == this.MainNode.DirectionAdditionalBedRear
                   && otherTyped.MainNode.DirectionAdditionalBedFront == this.MainNode.DirectionAdditionalBedFront
                   && otherTyped.MainNode.DirectionAdditionalBedLeft == this.MainNode.DirectionAdditionalBedLeft
                   && otherTyped.MainNode.DirectionAdditionalBedRight == this.MainNode.DirectionAdditionalBedRight
                   && otherTyped.MainNode.SpeedNeedleBedRear == this.MainNode.SpeedNeedleBedRear
                   && otherTyped.MainNode.SpeedAdditionalBedFront == this.MainNode.SpeedAdditionalBedFront
                   && otherTyped.MainNode.SpeedAdditionalBedDivided == this.MainNode.SpeedAdditionalBedDivided
                   && otherTyped.MainNode.SpeedAdditionalBedRear == this.MainNode.SpeedAdditionalBedRear
                   && otherTyped.MainNode.OverrackingNeedleBedRear == this.MainNode.OverrackingNeedleBedRear
                   && otherTyped.MainNode.OverrackingAdditionalBedFront == this.MainNode.OverrackingAdditionalBedFront
                   && otherTyped.MainNode.OverrackingAdditionalBedLeft == this.MainNode.OverrackingAdditionalBedLeft
                   && otherTyped.MainNode.OverrackingAdditionalBedRear == this.MainNode.OverrackingAdditionalBedRear
                   && otherTyped.MainNode.OverrackingAdditionalBedRight == this.MainNode.OverrackingAdditionalBedRight
                   && otherTyped.MainNode.Description.CompareDescriptions(this.MainNode.Description);
        }

        /// <summary>
        /// Compares the values both items resolve for the given pattern through their Get methods,
        /// so an override on one side equals a main-node value on the other when the numbers match.
        /// Example: this item's node sets CorrectionNeedleBedRear 2, the other has no node but main
        /// value 2: both resolve to 2, equal.
        /// </summary>
        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
        {
            if (!(other is TableItemRefRackingCorrection otherTyped))
            {
                return false;
            }

            // Starts as equal so that, with withDescription false, the descriptions cannot affect
            // the result.
            bool descriptionsAreEqual = true;
            if (withDescription)
            {
                descriptionsAreEqual = otherTyped.GetDescription(singlePatternData).CompareDescriptions(this.GetDescription(singlePatternData));
            }

            return otherTyped.ItemType == this.ItemType
                   && otherTyped.GetCorrectionNeedleBedRear(singlePatternData) == this.GetCorrectionNeedleBedRear(singlePatternData)
                   && otherTyped.GetCorrectionAdditionalBedRear(singlePatternData) == this.GetCorrectionAdditionalBedRear(singlePatternData)
                   && otherTyped.GetCorrectionAdditionalBedFront(singlePatternData) == this.GetCorrectionAdditionalBedFront(singlePatternData)
                   && otherTyped.GetCorrectionAdditionalBedLeft(singlePatternData) == this.GetCorrectionAdditionalBedLeft(singlePatternData)
                   && otherTyped.GetCorrectionAdditionalBedRight(singlePatternData) == this.GetCorrectionAdditionalBedRight(singlePatternData)
                   && otherTyped.GetDirectionNeedleBedRear(singlePatternData) == this.GetDirectionNeedleBedRear(singlePatternData)
                   && otherTyped.GetDirectionAdditionalBedRear(singlePatternData) == this.GetDirectionAdditionalBedRear(singlePatternData)
                   && otherTyped.GetDirectionAdditionalBedFront(singlePatternData) == this.GetDirectionAdditionalBedFront(singlePatternData)
                   && otherTyped.GetDirectionAdditionalBedLeft(singlePatternData) == this.GetDirectionAdditionalBedLeft(singlePatternData)
                   && otherTyped.GetDirectionAdditionalBedRight(singlePatternData) == this.GetDirectionAdditionalBedRight(singlePatternData)
                   && otherTyped.GetSpeedNeedleBedRear(singlePatternData) == this.GetSpeedNeedleBedRear(singlePatternData)
                   && otherTyped.GetSpeedAdditionalBedRear(singlePatternData) == this.GetSpeedAdditionalBedRear(singlePatternData)
                   && otherTyped.GetSpeedAdditionalBedFront(singlePatternData) == this.GetSpeedAdditionalBedFront(singlePatternData)
                   && otherTyped.GetSpeedAdditionalBedDivided(singlePatternData) == this.GetSpeedAdditionalBedDivided(singlePatternData)
                   && otherTyped.GetOverrackingNeedleBedRear(singlePatternData) == this.GetOverrackingNeedleBedRear(singlePatternData)
                   && otherTyped.GetOverrackingAdditionalBedRear(singlePatternData) == this.GetOverrackingAdditionalBedRear(singlePatternData)
                   && otherTyped.GetOverrackingAdditionalBedFront(singlePatternData) == this.GetOverrackingAdditionalBedFront(singlePatternData)
                   && otherTyped.GetOverrackingAdditionalBedLeft(singlePatternData) == this.GetOverrackingAdditionalBedLeft(singlePatternData)
                   && otherTyped.GetOverrackingAdditionalBedRight(singlePatternData) == this.GetOverrackingAdditionalBedRight(singlePatternData)
                   && descriptionsAreEqual;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Maps a base property to this class's enum by name; Enum.Parse throws ArgumentException
        /// if the name has no counterpart in TableItemRefRackingCorrectionProperties.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            this.FireTableItemChangedEvent((TableItemRefRackingCorrectionProperties)Enum.Parse(typeof(TableItemRefRackingCorrectionProperties), property.ToString()));
        }

        /// <summary>
        /// Same name-based mapping for properties defined by the parameter base class.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            this.FireTableItemChangedEvent((TableItemRefRackingCorrectionProperties)Enum.Parse(typeof(TableItemRefRackingCorrectionProperties), property.ToString()));
        }

        /// <summary>
        /// The local event always fires; the ParameterTableChangedMessage is skipped for bare items
        /// and while loading or cloning. Without an owning table the message carries a null
        /// project.
        /// </summary>
        private void FireTableItemChangedEvent(TableItemRefRackingCorrectionProperties property)
        {
            this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefRackingCorrectionProperties>(property));

            if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage(this.Table?.Presenter as PatternProjectData, this), false, "FireTableItemChangedEvent");
            }
        }

        /// <summary>
        /// Mirrors the item-change path for node additions and removals: local event always,
        /// aggregator message only outside load/clone for non-bare items.
        /// </summary>
        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeRackingCorrection node)
        {
            this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeRackingCorrection>(type, node));

            if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage(this.Table?.Presenter as PatternProjectData, this), false, "FireCollectionChangedEvent");
            }
        }
        #endregion

        #region IDataContract

        /// <summary>
        /// Undo applies a task's OldValue and redo its NewValue. The base handles its own
        /// properties first; the first switch covers this item's properties and returns, the second
        /// covers node additions and removals.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);

            // The as-cast gives null when Property belongs to another enum, so such tasks fall
            // through to the node switch instead of throwing.
            switch (dataTaskRef.Property as TableItemRefRackingCorrectionProperties?)
            {
                case TableItemRefRackingCorrectionProperties.ItemType:
                    this.ItemType = processType == ProcessType.Undo ? ((IDataTaskRef<TableItemRackingCorrectionType>)dataTaskRef).OldValue : ((IDataTaskRef<TableItemRackingCorrectionType>)dataTaskRef).NewValue;
                    return;

                case TableItemRefRackingCorrectionProperties.VciIndex:
                    this.VciIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                    return;

                case null:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            switch (dataTaskRef.Property as TableItemRefNodesChangeType?)
            {
                // Undo of an addition removes the recorded node, redo adds it back; tasks without
                // a node are ignored.
                case TableItemRefNodesChangeType.Added:
                    if (((IDataTaskRef<TableItemRefNodeRackingCorrection>)dataTaskRef).NewValue != null)
                    {
                        if (processType == ProcessType.Undo)
                        {
                            this.RemoveNode(((IDataTaskRef<TableItemRefNodeRackingCorrection>)dataTaskRef).NewValue);
                        }
                        else
                        {
                            this.AddNode(((IDataTaskRef<TableItemRefNodeRackingCorrection>)dataTaskRef).NewValue);
                        }
                    }
                    break;

                // Reverse of the added case: undo re-adds the removed node, redo removes it again.
                case TableItemRefNodesChangeType.Removed:
                    if (((IDataTaskRef<TableItemRefNodeRackingCorrection>)dataTaskRef).OldValue != null)
                    {
                        if (processType == ProcessType.Undo)
                        {
                            this.AddNode(((IDataTaskRef<TableItemRefNodeRackingCorrection>)dataTaskRef).OldValue);
                        }
                        else
                        {
                            this.RemoveNode(((IDataTaskRef<TableItemRefNodeRackingCorrection>)dataTaskRef).OldValue);
                        }
                    }
                    break;

                case null:
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Default save includes the per-pattern nodes.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            return this.Save(schema, targetNode, true);
        }

        /// <summary>
        /// Only schema version 2 is written; -1 returns null and any other version throws
        /// VersionNotFoundException. With isWithSubNodes false only the main node is written,
        /// without the per-pattern n1 elements.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            switch (schema[StorageDataIdentifier.dataset036])
            {
                case 2:
                    // Type 0 is not written; Load turns an item type still at 0 into Index.
                    if (this.itemType != (TableItemRackingCorrectionType)0)
                    {
                        targetNode.SetAttributeValue("t0", this.itemType);
                    }
                    if (this.vciIndex.HasValue)
                    {
                        targetNode.SetAttributeValue("t1", this.vciIndex);
                    }
                    // The main node always goes into n0, the per-pattern nodes into n1 elements
                    // and the base data into pb, which is the layout Load reads back.
                    targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));

                    if (isWithSubNodes)
                    {
                        foreach (var node in this.nodes.Values)
                        {
                            targetNode.Add(node.Save(schema, new YElement("n1")));
                        }
                    }
                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version attribute is only set when something was written, so an empty
                    // node stays without attributes and the method returns null for it.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", 2);
                    }
                    break;
                case -1:
                    return null;
                default:
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + schema[StorageDataIdentifier.dataset036]);
            }

            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads the version-2 layout written by Save. Returns false for a missing version or a
        /// failed child load and true otherwise, including for unsupported versions, which are only
        /// logged as errors.
        /// </summary>
        public override bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case 2:
                    foreach (var kindAttrib in node.AttribIterator())
                    {
                        switch (kindAttrib.XmlKind)
                        {
                            case XmlKind.vS0:
                                break;
                            case XmlKind.vS0_t0:
                                // On failure Enum.TryParse leaves itemType at 0 and an error is
                                // logged; the check after the loops then sets Index.
                                if (node.AttribIteratorValue(out string sValue0) && Enum.TryParse(sValue0, out this.itemType)) { }
                                else { FileReportWriter.AddError(node.Name.LocalName, kindAttrib, FileReport.ErrorType.InvalidValue); }
                                break;
                            case XmlKind.vS0_t1:
                                if (!node.AttribIteratorValue(out string sValue1)) { FileReportWriter.AddError(node.Name.LocalName, kindAttrib, FileReport.ErrorType.InvalidValue); break; }
                                // An empty t1 value means unset and clears vciIndex; a value that
                                // is not a valid ushort, such as 70000, is logged and the old
                                // value kept.
                                if (!String.IsNullOrEmpty(sValue1))
                                {
                                    if (ushort.TryParse(sValue1, out ushort vciIndex))
                                    {
                                        this.vciIndex = vciIndex;
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, kindAttrib, FileReport.ErrorType.InvalidValue);
                                    }
                                }
                                else
                                {
                                    this.vciIndex = null;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, kindAttrib, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    foreach (var kindElement in node.ElementIterator(out YElement childNode))
                    {
                        switch (childNode.XmlKind)
                        {
                            case XmlKind.vS0_n0:
                                if (!this.mainNode.Load(childNode))
                                {
                                    return false;
                                }
                                break;

                            case XmlKind.vS0_n1:
                                // Each n1 element needs a parseable k0 key; a missing or bad key
                                // aborts the whole load with false.
                                if (childNode.Attribute("k0") == null || !Key16.TryParse(childNode.Attribute("k0")?.Value, out var key))
                                {
                                    return false;
                                }
                                TableItemRefNodeRackingCorrection node0 = (TableItemRefNodeRackingCorrection) this.CreateNode(key);
                                if (!node0.Load(childNode))
                                {
                                    return false;
                                }
                                // Loaded nodes go straight into the dictionary through the
                                // indexer, bypassing AddNode: no undo task, no events, no
                                // re-parenting, and a repeated key replaces the earlier node.
                                this.nodes[node0.SinglePatternKey] = node0;
                                break;

                            case XmlKind.vS0_pb:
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
                    // A type still at 0 after reading, for example because t0 was omitted on save,
                    // becomes Index; this goes through the ItemType setter, so it is recorded and
                    // announced like any change.
                    if (this.itemType == (TableItemRackingCorrectionType)0)
                    {
                        this.ItemType = TableItemRackingCorrectionType.Index;
                    }
                    break;

                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.WrongNode);
                    return false;

                // An unsupported version is reported, but the method still returns true with
                // nothing read.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }
        #endregion IDataContract
    }
}
