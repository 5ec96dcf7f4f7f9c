/*
 * Holds one entry of a stitch-length parameter table. The entry has three scalar settings (item
 * type, Np index and stitch-length-group key), a main node with default values, and optional
 * per-single-pattern nodes that override those values. The getter methods resolve an effective
 * value for one single pattern: they look in that pattern's node first, fall back to the main
 * node, and throw when neither has a value. Np and mm values are also selected by the gauge of the
 * project's machine. Changes made through the property setters and AddNode/RemoveNode record a
 * transaction task, mark the parent table modified and raise events and messages, and Process
 * replays those tasks for undo and redo. Save and Load map the state to and from a versioned
 * element tree; Load writes the fields directly, without transactions or events.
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
    /// Owned by a table through modifyParent. The main node is created with this item as its owner,
    /// while per-pattern nodes are created detached and are attached to this item by AddNode
    /// through Relocate.
    /// </summary>
    internal class TableItemRefStitchLength :  TableItemRefParameterBase, ITableItemRefStitchLength
    {
        /// <summary>
        /// Default node keyed by Key16.Empty. It is never stored in the nodes dictionary, so Nodes
        /// yields it separately and every per-pattern getter falls back to it.
        /// </summary>
        private readonly TableItemRefNodeStitchLength mainNode ;
        /// <summary>
        /// Save omits it when it equals Index, and Load leaves it untouched when the t0 attribute
        /// is missing.
        /// </summary>
        private TableItemStitchLengthType itemType;
        /// <summary>
        /// Null means no index is set. Save writes it only when present, and Load maps an empty t6
        /// attribute back to null.
        /// </summary>
        private ushort? npIndex;
        /// <summary>
        /// Key of the stitch-length-group entry this item refers to. Save treats a Key of 0 as
        /// unset and writes nothing for it.
        /// </summary>
        private Key16 tableItemStitchLengthGroupKey;
        /// <summary>
        /// Per-single-pattern override nodes keyed by the single pattern's key, at most one per
        /// pattern as AddNode enforces. Add and remove change the dictionary under a lock on it,
        /// while reads are not locked.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeStitchLength> nodes = new Dictionary<Key16, TableItemRefNodeStitchLength>();

        /// <summary>
        /// modifyParent may be null, as in PhxCloneIntern. The main node is built here and filled
        /// with defaults, so every instance has a main node from the start.
        /// </summary>
        public TableItemRefStitchLength(TableRefBase modifyParent) : base(modifyParent)
        {
            mainNode = new TableItemRefNodeStitchLength(this, Key16.Empty);
            mainNode.InitDefaults();
        }

        #region IPhxCloneable
        /// <summary>
        /// Builds a copy with no parent table, then fills it through CopyTo with withKey set to
        /// true: base data, scalar properties, main node and every per-pattern node.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            TableItemRefStitchLength clonedItem = new TableItemRefStitchLength(null);
            this.CopyTo(clonedItem, true);
            return clonedItem;
        }

        /// <summary>
        /// Hides the base PhxClone to return the stitch-length interface type; the as cast works
        /// because PhxCloneIntern here always returns a TableItemRefStitchLength.
        /// </summary>
        public new ITableItemRefStitchLength PhxClone()
        {
            return PhxCloneIntern() as ITableItemRefStitchLength;
        }

        #endregion

        #region Events

        /// <summary>
        /// Subscribers to TableItemChanged are kept in a WeakEvent; the private
        /// FireTableItemChangedEvent raises it for each real property change.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        public event EventHandler<EventArgs<TableItemRefStitchLengthProperties>> TableItemChanged
        {
            add => this.tableItemChangedEvent.Add(value);
            remove => this.tableItemChangedEvent.Remove(value);
        }

        /// <summary>
        /// Backs NodesCollectionChanged, which is raised after a per-pattern node was added or
        /// removed and carries the change type and the node.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();

        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeStitchLength>> NodesCollectionChanged
        {
            add => this.collectionChangedEvent.Add(value);
            remove => this.collectionChangedEvent.Remove(value);
        }

        #endregion

        #region Base overriding properties

        public override TableKind Kind => TableKind.StitchLength;

        /// <summary>
        /// Null while the item is detached; if the parent is some other table type, the cast throws
        /// InvalidCastException.
        /// </summary>
        [CanBeNull]
        internal TableRefStitchLength Table { get { return (TableRefStitchLength)this.modifyParent; } }

        /// <summary>
        /// Appends the main node's description, translated through TranslationManager.GetTextByGID,
        /// to the base text. Per-pattern descriptions play no part here.
        /// </summary>
        public override string ToString()
        {
            return $"{base.ToString()} {TranslationManager.GetTextByGID.Invoke(this.mainNode.Description)}";
        }
        #endregion

        #region Internal
        /// <summary>
        /// Re-parents the per-pattern nodes together with the item: moving to a table attaches them
        /// to this item, and moving to null detaches them. The main node is not relocated here.
        /// </summary>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);
            foreach (var node in nodes)
            {
                node.Value.Relocate(tableRefBase != null ? this : null);
            }
        }
        #endregion


        #region Direct Value
        /// <summary>
        /// Only the Direct item type counts as a direct value; every other type reports false.
        /// </summary>
        public override bool IsDirectValue
        {
            get { return itemType == TableItemStitchLengthType.Direct; }
        }
        #endregion

        #region Properties

        public TableItemStitchLengthType ItemType
        {
            get { return itemType; }
            set
            {
                // Assigning the current value again does nothing: no transaction, no modified flag
                // and no events. Otherwise the old and new value go into a transaction task before
                // the field changes, so Process can restore either one on undo or redo.
                if (itemType != value)
                {
                    this.AddTransactionTask(itemType, value, TableItemRefStitchLengthProperties.ItemType);
                    itemType = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchLengthProperties.ItemType);
                    // Besides the local event, each real change publishes a TableItemModifyMessage
                    // through the event aggregator.
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public ushort? NpIndex
        {
            get { return npIndex; }
            set
            {
                // Nullable comparison: going between null and a value, or between two different
                // values, counts as a change, while null to null does not.
                if (npIndex != value)
                {
                    this.AddTransactionTask(npIndex, value, TableItemRefStitchLengthProperties.NpIndex);
                    npIndex = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchLengthProperties.NpIndex);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public Key16 TableItemStitchLengthGroupKey
        {
            get { return tableItemStitchLengthGroupKey; }
            set
            {
                // Only the Key part is compared, so two Key16 values with the same Key count as
                // unchanged.
                if (tableItemStitchLengthGroupKey.Key != value.Key)
                {
                    this.AddTransactionTask(tableItemStitchLengthGroupKey, value, TableItemRefStitchLengthProperties.TableItemStitchLengthGroupKey);
                    // Receives both the old and the new key together with
                    // TableKind.StitchLengthGroup, so it must run while the field still holds the
                    // old key.
                    UpdateTableUsed(tableItemStitchLengthGroupKey, value, TableKind.StitchLengthGroup, this);
                    tableItemStitchLengthGroupKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchLengthProperties.TableItemStitchLengthGroupKey);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Deletes, in the main node and in every per-pattern node, all gauge Np/mm entries whose
        /// GaugeId differs from gaugeId. Example: entries for gauges 3, 5 and 7 with gaugeId 5
        /// leave only the gauge 5 entry in each node.
        /// </summary>
        public void ClearNpMmPairsExcept(byte gaugeId)
        {
            foreach (var node in this.Nodes)
            {
                // ToList takes a snapshot, so DeleteGaugeNpMmValue can change the node's
                // collection while this loop runs.
                foreach (var value in node.GaugeNpMmValues.ToList())
                {
                    if (value.GaugeId != gaugeId)
                    {
                        node.DeleteGaugeNpMmValue(value);
                    }
                }
            }
        }

        /// <summary>
        /// Same walk as ClearNpMmPairsExcept, but it deletes every gauge entry, leaving all nodes,
        /// the main node included, without Np/mm values.
        /// </summary>
        public void ClearNpMmPairs()
        {
            foreach (var node in this.Nodes)
            {
                foreach (var value in node.GaugeNpMmValues.ToList())
                {
                    node.DeleteGaugeNpMmValue(value);
                }
            }
        }
        #endregion

        #region Nodes

        /// <summary>
        /// Lazy sequence: the main node first, then the per-pattern nodes in dictionary order. It
        /// reads the live dictionary, so adding or removing nodes while it is being enumerated
        /// throws InvalidOperationException.
        /// </summary>
        public IEnumerable<ITableItemRefNodeStitchLength> Nodes
        {
            get
            {
                yield return mainNode;

                foreach (var node in this.nodes.Values)
                {
                    yield return node;
                }
            }
        }

        public ITableItemRefNodeStitchLength MainNode
        {
            get { return this.mainNode; }
        }

        /// <summary>
        /// Returns a node with no owner for the given key. It is not part of this item until it is
        /// passed to AddNode.
        /// </summary>
        public ITableItemRefNodeStitchLength CreateNode(Key16 singlePatternKey)
        {
            return new TableItemRefNodeStitchLength(null, singlePatternKey);
        }

        /// <summary>
        /// Same as the key overload, using the single pattern's key.
        /// </summary>
        public ITableItemRefNodeStitchLength CreateNode(ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeStitchLength(null, singlePattern.Key);

        }

        public void AddNode(ITableItemRefNodeStitchLength node)
        {
            // A second node for the same single pattern key is rejected with ArgumentException.
            // Nodes of any other ITableItemRefNodeStitchLength implementation are ignored without
            // an error.
            if (this.nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
            }

            if (node is TableItemRefNodeStitchLength typedNode)
            {
                // The node is attached to this item before it is stored, so it already has its
                // owner when listeners see it.
                typedNode.Relocate(this);
                lock (this.nodes)
                {
                    // The task records the node as new value with no old value; Process uses it to
                    // remove the node on undo and to add it again on redo.
                    this.AddTransactionTask(null, typedNode, TableItemRefNodesChangeType.Added);
                    this.nodes.Add(typedNode.SinglePatternKey, typedNode);
                    this.modifyParent?.SetModified();
                }

                // Raised after the lock has been released, so event handlers run outside the
                // locked section.
                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, typedNode);

                // The modify message is only sent while IoStatus.IsSendModificationToOutOfDate is
                // set.
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
                }
            }
        }

        public void RemoveNode(ITableItemRefNodeStitchLength node)
        {
            // Removes by the node's SinglePatternKey; an unknown key or a foreign node
            // implementation does nothing. Only a successful removal records a transaction,
            // detaches the node and raises events.
            if (node is TableItemRefNodeStitchLength typedNode)
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(typedNode.SinglePatternKey);
                }

                if (removed)
                {
                    this.AddTransactionTask(typedNode, null, TableItemRefNodesChangeType.Removed);
                    typedNode.Relocate(null);
                    modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, typedNode);
                    
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        // The node has already been detached by Relocate(null) at this point, so
                        // the owning item is set on the message explicitly.
                        EventAggregator.MultiPublish(new TableItemModifyMessage(typedNode) { TableItem = this });
                    }
                }
            }
        }

        public void RemoveNode(ISinglePatternData singlePattern)
        {
            // Looks the node up by the single pattern's key and then runs the same removal steps
            // as the node overload.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLength node))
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
                    modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                    }
                }
            }
        }

        public void RemoveNode(Key16 singlePatternKey)
        {
            // Key-based variant, which CopyTo uses to empty the target. It runs the same steps,
            // and a missing key is a no-op.
            if (this.nodes.TryGetValue(singlePatternKey, out TableItemRefNodeStitchLength node))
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
                    modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Removes non-default nodes which do not belong to these single patterns. 
        /// Call <see cref="IPatternCollection.RemoveAllInvalidNodes"/> if you want to check this for a whole collection.
        /// </summary>
        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            // Matches on raw Key values. Every node whose key is not among the existing patterns
            // is removed one at a time, each removal with its own transaction task and events.
            var existingSPKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();

            // Iterates a ToList snapshot because RemoveNode changes the dictionary during the
            // loop.
            foreach (var sp in this.nodes.ToList())
            {
                // If SinglePatternKey is 0, the defaultNode does not need to be deleted by "RemoveNode".
                if (sp.Key.Key == 0)
                {
                    continue;
                }

                if (!existingSPKeys.Contains(sp.Key.Key))
                {
                    RemoveNode(sp.Value);
                }
            }
        }


        #endregion

        #region GetValue

        public string GetDescription(ISinglePatternData singlePattern)
        {
            // Resolution order: the pattern's own node if it exists and has a non-null
            // description, otherwise the main node's description, which may itself be null.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLength node))
            {
                if (node.Description != null)
                {
                    return node.Description;
                }
            }

            return this.mainNode.Description;
        }

        public PowerTensionSettingsMode GetPowerTensionSettings(ISinglePatternData singlePattern)
        {
            // Same fallback as GetDescription, but a value missing in both nodes is an error:
            // TableItemParameterItemValueException names the property.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLength node))
            {
                if (node.PowerTensionSettings.HasValue)
                {
                    return node.PowerTensionSettings.Value;
                }
            }

            if (mainNode.PowerTensionSettings.HasValue)
            {
                return mainNode.PowerTensionSettings.Value;

            }

            throw new TableItemParameterItemValueException(Kind, "PowerTensionSettings");
        }

        public short GetCorrectionRightCarriage(ISinglePatternData singlePattern)
        {
            // Pattern node first, then the main node; it throws when neither has
            // CorrectionRightCarriage set.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLength node))
            {
                if (node.CorrectionRightCarriage.HasValue)
                {
                    return node.CorrectionRightCarriage.Value;
                }
            }

            if (mainNode.CorrectionRightCarriage.HasValue)
            {
                return mainNode.CorrectionRightCarriage.Value;

            }

            throw new TableItemParameterItemValueException(Kind, "CorrectionRightCarriage");
        }

        public ushort GetNpValue(ISinglePatternData singlePattern)
        {
            // Effective Np value for the machine gauge of the project. The owning table's
            // presenter must be a pattern project, otherwise InvalidOperationException is thrown.
            if (modifyParent.Presenter is not Data.PatternData.PatternProject.IPatternProjectData ppd)
            {
                throw new InvalidOperationException();
            }

            // Falls back to 0 when the project has no pattern collection, and gauge entries are
            // then matched against gauge id 0.
            var byte_patternGaugeId = ppd.PatternCollection?.MachineData.Attrib.Gauges.GaugeId ?? 0;

            // A pattern node wins only if it has an entry for this gauge with an Np value.
            // Example: the pattern node's gauge 5 entry has only mm and the main node's gauge 5
            // entry has Np 120, so 120 is returned.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLength node))
            {
                var nodeValue = node.GaugeNpMmValues.FirstOrDefault(_value => _value.GaugeId == byte_patternGaugeId);
                if (nodeValue != null)
                {
                    if (nodeValue.NpValue.HasValue)
                    {
                        return nodeValue.NpValue.Value;
                    }
                }
            }

            var nodeValueOfMainNode = mainNode.GaugeNpMmValues.FirstOrDefault(_value => _value.GaugeId == byte_patternGaugeId);
            
            // The main node is the last source; a missing gauge entry or a null Np throws.
            if (nodeValueOfMainNode?.NpValue == null)
            {
                throw new TableItemParameterItemValueException(Kind, nameof(mainNode.GaugeNpMmValues));
            }

            return nodeValueOfMainNode.NpValue.Value;

        }

        public ushort GetMmValue(ISinglePatternData singlePattern)
        {
            // Same lookup as GetNpValue, but for the mm part of the gauge entry, with one extra
            // fallback for the main node.
            if (modifyParent.Presenter is not Data.PatternData.PatternProject.IPatternProjectData ppd)
            {
                throw new InvalidOperationException();
            }

            var byte_patternGaugeId = ppd.PatternCollection?.MachineData.Attrib.Gauges.GaugeId ?? 0;

            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLength node))
            {
                var nodeValue = node.GaugeNpMmValues.FirstOrDefault(_value => _value.GaugeId == byte_patternGaugeId);
                if (nodeValue != null)
                {
                    if (nodeValue.MmValue.HasValue)
                    {
                        return nodeValue.MmValue.Value;
                    }
                }
            }

            var nodeValueOfMainNode = mainNode.GaugeNpMmValues.FirstOrDefault(_value => _value.GaugeId == byte_patternGaugeId);
            // When the main node has a gauge entry with Np but no mm, the mm is derived from the
            // machine's stitch length data and stored back into that entry, so later calls read it
            // directly. Example: Np 120 without mm writes and returns SearchWithNp(120).MM.
            if (nodeValueOfMainNode == null || !nodeValueOfMainNode.MmValue.HasValue)
            {
                if (nodeValueOfMainNode != null)
                {
                    if (nodeValueOfMainNode.NpValue.HasValue)
                    {
                        // This lookup goes through the single pattern's order and collection, not
                        // through the project collection that supplied the gauge id.
                        var stitchCamValue = singlePattern.Order.PatternCollection.MachineData.Attrib.StitchLength.SearchWithNp(nodeValueOfMainNode.NpValue.Value);
                        nodeValueOfMainNode.MmValue = stitchCamValue.MM;

                        return nodeValueOfMainNode.MmValue.Value;
                    }
                }
                
                // Reached when the main node has no entry for the gauge, or its entry has neither
                // mm nor Np.
                throw new TableItemParameterItemValueException(Kind, nameof(node.GaugeNpMmValues));
            }

            return nodeValueOfMainNode.MmValue.Value;
        }

        public bool GetIsProtect(ISinglePatternData singlePattern)
        {
            // Same fallback as the other getters; it throws when IsProtect is unset in both the
            // pattern node and the main node.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLength node))
            {
                if (node.IsProtect.HasValue)
                {
                    return node.IsProtect.Value;
                }
            }

            if (mainNode.IsProtect.HasValue)
            {
                return mainNode.IsProtect.Value;

            }

            throw new TableItemParameterItemValueException(Kind, "IsProtect");
        }

        #endregion

        #region CopyTo
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // Casts to the concrete type; passing any other item type throws InvalidCastException.
            this.CopyTo((TableItemRefStitchLength)item, withKey);
        }

        public override bool CanCopyTo(ITableItemRefBase item)
        {
            // On top of the base checks, copying requires both items to have the same ItemType.
            if (!base.CanCopyTo(item))
            {
                return false;
            }

            var otherItem = (TableItemRefStitchLength)item;
            if (otherItem.ItemType != this.ItemType)
            {
                return false;
            }

            return true;
        }

        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            // Copies base data, the three scalar properties and the main node, but leaves the
            // target's per-pattern nodes as they were. Targets of another type are ignored.
            if (item is not TableItemRefStitchLength otherItem)
            {
                return;
            }

            base.CopyTo(otherItem, withKey);

            // Assigned through the target's setters, so each real change on the target records a
            // transaction and raises its events.
            otherItem.ItemType = this.ItemType;
            otherItem.NpIndex = this.npIndex;
            otherItem.TableItemStitchLengthGroupKey = this.tableItemStitchLengthGroupKey;
            this.MainNode.CopyTo(otherItem.MainNode, true);
            
        }

        public void CopyTo(TableItemRefStitchLength target, bool withKey = false)
        {

            // Full copy: base data, scalar properties and main node first, then the per-pattern
            // nodes, which replace whatever nodes the target had.
            base.CopyTo(target, withKey);

            target.ItemType = this.ItemType;
            target.NpIndex = this.npIndex;
            target.TableItemStitchLengthGroupKey = this.tableItemStitchLengthGroupKey;
            this.MainNode.CopyTo(target.MainNode, true);

            // delete all existsing nodes by writing node by node
            target.nodes.ToList().ForEach(_node => target.RemoveNode(_node.Key));

            // copy nodes
            foreach (var sourceNode in this.nodes)
            {
                // Each source node is copied into a fresh node for the same key and added through
                // AddNode, so the target gets its own node objects and each add is recorded as a
                // transaction.
                var targetNode = target.CreateNode(sourceNode.Key);
                sourceNode.Value.CopyTo(targetNode, true);
                target.AddNode(targetNode);
            }
        }
        #endregion

        #region IsEqual
        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            // Compares using the description resolved for the given single pattern.
            return this.IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            // Same comparison as IsEqualWithNodes, but descriptions are ignored.
            return this.IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        public bool IsEqualByGauges(ITableItemRefStitchLength other)
        {
            // Equal when ItemType, the main node PowerTensionSettings and the description match,
            // and each gauge id present in both main nodes has equal entries. Gauge ids found in
            // only one of them are ignored, so gauges {3,5} against {5} with an equal gauge 5
            // entry compare equal.
            if (other == null)
            {
                return false;
            }

            if (other.ItemType == this.ItemType
                && other.MainNode.PowerTensionSettings == this.MainNode.PowerTensionSettings
                && other.MainNode.Description.CompareDescriptions(this.MainNode.Description))
            {
                // Only main-node values are compared here; per-pattern nodes play no part.
                var gaugesCount_other = other.MainNode.GaugeNpMmValues.ToArray();
                var gaugesCount_this = this.mainNode.GaugeNpMmValues.OfType<IStitchLengthGaugeNpMmValue>().ToArray();

                if (gaugesCount_this.Length < gaugesCount_other.Length)
                {
                    // Smaller collection of the two for the sake of performance
                    gaugesCount_other = this.mainNode.GaugeNpMmValues.OfType<IStitchLengthGaugeNpMmValue>().ToArray();
                    gaugesCount_this = other.MainNode.GaugeNpMmValues.ToArray();
                }

                foreach (var itemOfSmallerArray in gaugesCount_other)
                {
                    var correspondingNode = gaugesCount_this.FirstOrDefault(_item => _item.GaugeId == itemOfSmallerArray.GaugeId);
                    if (correspondingNode != null && correspondingNode.IsEqual(itemOfSmallerArray) == false)
                    {
                        // One of the gauge/Np/Mm pairs are not equal: trans
                        return false;
                    }
                }

                // all values equal
                return true;
            }

            return false;
        }

        public override bool IsEqual(ITableItemRefBase other)
        {
            // Any item that is not a stitch-length item is unequal; otherwise the localize
            // comparison decides.
            if (other is not TableItemRefStitchLength otherItemRef)
            {
                return false;
            }

            return this.IsEqualForLocalize(otherItemRef);
        }

        public bool IsEqualForLocalize(ITableItemRefStitchLength other)
        {
            // A looser comparison than IsEqualByGauges; a null other item is unequal.
            if (other == null)
            {
                return false;
            }

            // A description mismatch makes the items unequal only when neither one is used in a
            // Sintral function. If either one is, descriptions are ignored.
            if (other.MainNode.Description.CompareDescriptions(this.MainNode.Description) == false
                && other.IsUsedInSintralFunction == false && this.IsUsedInSintralFunction == false)
            {
                return false;
            }

            // ItemType and the main node PowerTensionSettings must still match exactly.
            if (other.ItemType == this.ItemType
                && other.MainNode.PowerTensionSettings == this.MainNode.PowerTensionSettings)
            {
                var gaugesCount_other = other.MainNode.GaugeNpMmValues.ToArray();
                var gaugesCount_this = this.mainNode.GaugeNpMmValues.OfType<IStitchLengthGaugeNpMmValue>().ToArray();

                // With equal counts there is no swap, so the other item's entries are walked and
                // looked up among this item's entries.
                if (gaugesCount_this.Length < gaugesCount_other.Length)
                {
                    // Smaller collection of the two for the sake of performance
                    gaugesCount_other = this.mainNode.GaugeNpMmValues.OfType<IStitchLengthGaugeNpMmValue>().ToArray();
                    gaugesCount_this = other.MainNode.GaugeNpMmValues.ToArray();
                }

                foreach (var itemOfSmallerArray in gaugesCount_other)
                {
                    var correspondingNode = gaugesCount_this.FirstOrDefault(_item => _item.GaugeId == itemOfSmallerArray.GaugeId);
                    // A null or zero value on the looked-up side acts as a wildcard, and gauges
                    // missing there are skipped. Example: walked entry gauge 5 mm 12, looked-up
                    // entry gauge 5 mm 0, so mm is skipped and only Np decides; with the sides
                    // reversed, 0 differs from 12 and the result is false.
                    if (correspondingNode != null)
                    {
                        if (correspondingNode.MmValue != null)
                        {
                            if (correspondingNode.MmValue != 0)
                            {
                                if (correspondingNode.MmValue != itemOfSmallerArray.MmValue)
                                {
                                    return false;
                                }
                            }
                        }

                        if (correspondingNode.NpValue != null)
                        {
                            if (correspondingNode.NpValue != 0)
                            {
                                if (correspondingNode.NpValue != itemOfSmallerArray.NpValue)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }

                // all values equal
                return true;
            }

            return false;
        }
        #endregion

        #region Helper
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property enum to the stitch-length property with the same name via
            // Enum.Parse. A base member without a same-named counterpart throws ArgumentException.
            this.FireTableItemChangedEvent((TableItemRefStitchLengthProperties)Enum.Parse(typeof(TableItemRefStitchLengthProperties), property.ToString()));
        }

        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            this.FireTableItemChangedEvent((TableItemRefStitchLengthProperties)Enum.Parse(typeof(TableItemRefStitchLengthProperties), property.ToString()));
        }

        private void FireTableItemChangedEvent(TableItemRefStitchLengthProperties property)
        {
            // The local event is always raised, but ParameterTableChangedMessage is published only
            // for an item that is not bare while no loading or cloning is active. The presenter
            // cast yields null for a detached item.
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefStitchLengthProperties>(property));
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this));
            }
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeStitchLength node)
        {
            // Same publishing rule as FireTableItemChangedEvent, applied to node additions and
            // removals.
            collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeStitchLength>(type, node));
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this));
            }
        }

        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
        {
            // Requires the same ItemType, equal pattern-resolved descriptions when withDescription
            // is set, and the same number of gauge entries in both main nodes before any values
            // are compared.
            if (other is not TableItemRefStitchLength otherItemRef)
            {
                return false;
            }

            var descriptionEqual = true;
            if (withDescription)
            {
                descriptionEqual = otherItemRef.GetDescription(singlePatternData).CompareDescriptions(this.GetDescription(singlePatternData));
            }

            if (otherItemRef.ItemType == this.ItemType
                && descriptionEqual)
            {
                var gaugesCount_other = otherItemRef.MainNode.GaugeNpMmValues.ToArray();
                var gaugesCount_this = this.mainNode.GaugeNpMmValues.ToArray();

                if (gaugesCount_other.Length != gaugesCount_this.Length)
                {
                    return false;
                }

                for (int i = 0; i < gaugesCount_other.Length; i++)
                {
                    // Compares the effective Np and mm resolved for the given single pattern at
                    // the project's current gauge. These getters throw when a value cannot be
                    // resolved.
                    if (this.IsStitchLengthSubItemsEqual(other, singlePatternData) == false)
                    {
                        // One of the values are not equal: trans
                        return false;
                    }
                }

                // all values equal
                return true;
            }

            return false;
        }

        private bool IsStitchLengthSubItemsEqual(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            // GetMmValue may write a derived mm value into a main node entry, so this comparison
            // can change either item.
            if (other is TableItemRefStitchLength otherItemRef)
            {
                return this.GetNpValue(singlePatternData) == otherItemRef.GetNpValue(singlePatternData)
                                      && this.GetMmValue(singlePatternData) == otherItemRef.GetMmValue(singlePatternData);
            }

            return false;
        }
        

        /// <summary>
        /// process a transaction task
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Base tasks are handled first. The type of the task's Property then decides between a
            // scalar property change and a node collection change, and undo applies OldValue while
            // redo applies NewValue through the normal setters and node methods.
            base.Process(dataTaskRef, processType);

            var property = dataTaskRef.Property;
            if (property is TableItemRefStitchLengthProperties)
            {
                switch ((TableItemRefStitchLengthProperties)property)
                {
                    case TableItemRefStitchLengthProperties.ItemType:
                        ItemType = processType == ProcessType.Undo ? ((IDataTaskRef<TableItemStitchLengthType>)dataTaskRef).OldValue : ((IDataTaskRef<TableItemStitchLengthType>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefStitchLengthProperties.NpIndex:
                        NpIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefStitchLengthProperties.TableItemStitchLengthGroupKey:
                        TableItemStitchLengthGroupKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (property is TableItemRefNodesChangeType)
            {
                // Node tasks invert the recorded change on undo: an Added task removes its node on
                // undo and adds it on redo, and a Removed task does the opposite. Tasks with a
                // null node are skipped.
                switch ((TableItemRefNodesChangeType)property)
                {
                    case TableItemRefNodesChangeType.Added:
                        if (((IDataTaskRef<TableItemRefNodeStitchLength>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                RemoveNode(((IDataTaskRef<TableItemRefNodeStitchLength>)dataTaskRef).NewValue);
                            }
                            else
                            {
                                AddNode(((IDataTaskRef<TableItemRefNodeStitchLength>)dataTaskRef).NewValue);
                            }
                        }
                        break;
                    case TableItemRefNodesChangeType.Removed:
                        if (((IDataTaskRef<TableItemRefNodeStitchLength>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                AddNode(((IDataTaskRef<TableItemRefNodeStitchLength>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                RemoveNode(((IDataTaskRef<TableItemRefNodeStitchLength>)dataTaskRef).OldValue);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion

        #region Save / Load

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Saves including the per-pattern nodes.
            return this.Save(schema, targetNode, true);
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // Only version 3 of dataset041 is written. A version of -1 returns null, and any other
            // version throws VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset041];
            if (version == -1)
            {
                return null;
            }
            else if (version == 3)
            {
                //-  <[1]s1> ItemType => ItemType
                if (itemType != TableItemStitchLengthType.Index)
                {
                    // Omitted for Index; on load, a missing t0 leaves itemType untouched.
                    targetNode.SetAttributeValue("t0", itemType);
                }

                if (npIndex.HasValue)
                {
                    // Written as int; Load parses it back as ushort.
                    targetNode.SetAttributeValue("t6", (int)npIndex.Value);
                }

                if (tableItemStitchLengthGroupKey.Key != 0)
                {
                    targetNode.SetAttributeValue("t7", (int)tableItemStitchLengthGroupKey.Key);
                }

                // The main node is always written as n0. Per-pattern nodes go into n1 elements
                // only when isWithSubNodes is set, and base data goes into pb.
                targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));

                if (isWithSubNodes)
                {
                    foreach (var node in this.nodes.Values)
                    {
                        targetNode.Add(node.Save(schema, new YElement("n1")));
                    }
                }

                targetNode.Add(base.Save(schema, new YElement("pb")));

                //Set Version for itemOmRef and nodes
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    // The version attribute v is added only if the element already has content.
                    targetNode.SetAttributeValue("v", version);
                }
            }
            else
            {
                throw new VersionNotFoundException(GetType().FullName + ": " + version.ToString());
            }

            //This method should never called if itemSewOmRef and nodes doesnt contains any data
            if (!targetNode.HasAttributes)
            {
                // Returns null instead of the element when no attribute was written.
                return null;
            }

            return targetNode;
        }

        public override bool Load(YElement node)
        {
            // Loads without a gauge id; the other overload passes gaugeId on to each node's Load.
            return this.Load(node, null);
        }

        /// <summary>
        /// Reads into the fields directly, so no transaction tasks, modified flags or change events
        /// are produced. Returns false to abort on a wrong node or a broken child element, and true
        /// otherwise.
        /// </summary>
        internal bool Load(YElement node, byte? gaugeId)
        {

            ///////////////////////////////
            //FileVersion is not supported
            switch (node.VersionAttribute())
            {
                // A missing version is reported as a wrong node and aborts the load.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(),
                        FileReport.ErrorType.WrongNode, true);
                    return false;
                case 2:
                case 3:
                    //load rest of nodes
                    break;
                // Unsupported versions are reported but return true without reading anything, so
                // the item keeps its current state.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute",
                        FileReport.ErrorType.VersionUnsupported);
                    return true;
            }


            #region Load attributes

            for (XmlKind attr = node.AttribIteratorXmlKindFirst(); attr != XmlKind.None; attr = node.AttribIteratorXmlKindNext())
            {
                switch (attr)
                {
                    case XmlKind.VersionAttribute:
                        //already handled
                        break;
                    //-  <[1]s1> ItemType => ItemType
                    case XmlKind.t0:
                        // An unreadable or unparsable t0 is reported. When the text is read but
                        // fails to parse, Enum.TryParse leaves itemType at the enum's default
                        // value.
                        if (!(node.AttribIteratorValue(out string _itemType) && Enum.TryParse(_itemType, out itemType)))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.t6:
                        // An empty t6 clears npIndex. Text that does not parse as ushort, such as
                        // a negative number, is reported and leaves npIndex unchanged.
                        if (node.AttribIteratorValue(out string _npIndex))
                        {
                            if (!string.IsNullOrEmpty(_npIndex))
                            {
                                if (ushort.TryParse(_npIndex, out ushort value) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                npIndex = value;
                            }
                            else
                            {
                                npIndex = null;
                            }
                        }
                        else
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    case XmlKind.t7:
                        // Read straight into the field, so UpdateTableUsed is not called for the
                        // loaded group key.
                        if (!node.AttribIteratorValue(out tableItemStitchLengthGroupKey))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, attr, FileReport.ErrorType.InvalidValue);
                        }
                        break;
                    default:
                        // Unknown attributes only produce a warning.
                        FileReportWriter.AddWarning(node.Name.LocalName, attr, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            #endregion

            #region Load sub items

            for (XmlKind subItem = node.ElementIteratorXmlKindFirst(out YElement subNode); subItem != XmlKind.None; subItem = node.ElementIteratorXmlKindNext(subNode))
            {
                switch (subItem)
                {
                    //-  <n0> MainNode => nodes
                    case XmlKind.n0:
                        if (!this.mainNode.Load(subNode, gaugeId))
                        {
                            return false;
                        }
                        break;
                    //-  <n1> nodes => nodes
                    case XmlKind.n1:
                        // Each n1 element must carry its single pattern key in t0; a missing or
                        // unparsable key aborts the whole load.
                        if (!Key16.TryParse(subNode.Attribute("t0")?.Value, out Key16 key))
                        {
                            return false;
                        }

                        var loadedChildNode = (TableItemRefNodeStitchLength)this.CreateNode(key);

                        if (!loadedChildNode.Load(subNode, gaugeId))
                        {
                            return false;
                        }

                        // Indexer assignment: a repeated key replaces the earlier node instead of
                        // throwing as AddNode would, and no transaction or collection event is
                        // produced.
                        nodes[loadedChildNode.SinglePatternKey] = loadedChildNode;
                        break;
                    //- <pb>  inherited => TableItemRefParameterBase
                    case XmlKind.pb:
                        // The pb element carries the base class data.
                        if (!base.Load(subNode))
                        {
                            return false;
                        }
                        break;
                    default:
                        FileReportWriter.AddWarning(node.Name.LocalName, subNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        break;
                }
            }

            #endregion


            if (itemType == TableItemStitchLengthType.Index)
            {
                this.ItemType = TableItemStitchLengthType.Index;
            }

            return true;
        }
        #endregion
    }
}
