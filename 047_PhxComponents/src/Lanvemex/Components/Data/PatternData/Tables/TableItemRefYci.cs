/*
 * Holds one YCI table item: an item type, an optional index, a main node of per-yarn-carrier
 * settings, and optional override nodes keyed by single pattern. Lookups such as
 * GetCorrectionValueLeft start from the main node's value for a carrier. They replace it with the
 * matching pattern node's value when that value is set, and the equality checks compare these
 * resolved values. Edits made through the setters or AddNode/RemoveNode record an undo task, mark
 * the owning table modified, and raise weak events and aggregator messages; Process replays those
 * tasks for undo and redo. Save writes format version 4, while Load reads versions 2 to 4 and
 * fills in defaults for the older ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Messages;
using static Phx.Components.Data.PatternData.FileReport;
using Phx.Components.Infrastructure;
using Phx.Translation;


namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// This item class represents a YCI-Item normally called "Yarn Carrier Mechanism".
    /// It is used in YCI-Tables to enable special YCI-features.
    /// </summary>
    internal class TableItemRefYci : TableItemRefParameterBase, ITableItemRefYci
    {
        /// <summary>
        /// Carrier settings shared by all single patterns; created once in the constructor with key
        /// Key16.Empty and owner this, and kept outside the nodes dictionary, so Relocate and the
        /// node removal methods do not touch it.
        /// </summary>
        readonly TableItemRefNodeYci mainNode;
        /// <summary>
        /// Zero means unset: the ItemType setter ignores 0, Save omits "t0" for it, and Load
        /// replaces it with TableItemYciType.Index.
        /// </summary>
        TableItemYciType itemType;
        /// <summary>
        /// Null means no index; Save writes "t1" only when a value is present, and Load sets it
        /// back to null for an empty "t1" attribute.
        /// </summary>
        ushort? yciIndex; // YCI-Index (16 - 64)

        /// <summary>
        /// Subscribers are held through WeakEvent, so a listener that is only referenced by this
        /// item is not kept alive by its subscription.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new();
        private readonly WeakEvent collectionChangedEvent = new();

        /// <summary>
        /// Override nodes, at most one per single-pattern key because AddNode throws on a second
        /// one for the same key. Adding and removing take a lock on this dictionary, but lookups
        /// and enumeration in Nodes do not.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeYci> nodes = new();

        /// <summary>
        /// The parent may be null, as in PhxCloneIntern; the main node is bound to this item and
        /// filled with its defaults before any other use.
        /// </summary>
        public TableItemRefYci(TableRefBase modifyParent) : base(modifyParent)
        {
            mainNode = new TableItemRefNodeYci(this, Key16.Empty);
            mainNode.InitDefaults();
        }

        /// <summary>
        /// Builds a detached item with no parent table and copies everything into it with withKey
        /// true. This includes the base data, type, index, main node and freshly created copies of
        /// each override node.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            TableItemRefYci item = new(null);
            CopyTo(item, true);
            return item;
        }

        /// <summary>
        /// Typed wrapper over PhxCloneIntern; the cast holds because PhxCloneIntern builds a
        /// TableItemRefYci.
        /// </summary>
        public ITableItemRefYci PhxClone()
        {
            return (ITableItemRefYci) PhxCloneIntern();
        }

        #region Events

        /// <summary>
        /// This event is fired when any item property changes.
        /// This can be used for easy display updates and detecting a modified item etc.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefYciProperties>> TableItemChanged
        {
            // Handlers receive the changed property already mapped to TableItemRefYciProperties,
            // including changes that the base class reports with its own enums.
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }

        /// <summary>
        /// This event gets activated if the yci itemnode properties change.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYci>> NodesCollectionChanged
        {
            // Raised by AddNode and by a RemoveNode call that actually removed a node, with Added
            // or Removed and the node concerned.
            add => collectionChangedEvent.Add(value);
            remove => collectionChangedEvent.Remove(value);
        }

        #endregion

        #region Properties

        public override TableKind Kind => TableKind.Yci;

        /// <summary>
        /// Null while the item has no parent table, for example for a clone;
        /// FireTableItemChangedEvent then publishes with a null project.
        /// </summary>
        [CanBeNull]
        internal TableRefYci Table => (TableRefYci?) modifyParent;

        #endregion

        /// <summary>
        /// Shows the base text followed by the translated description of the main node, not of any
        /// pattern node.
        /// </summary>
        public override string ToString()
        {
            return base.ToString() + " " + TranslationManager.GetTextByGID(mainNode.Description);
        }

        /// <summary>
        /// Passes the new owner on to the override nodes. Attaching to a table binds them to this
        /// item and detaching (null) unbinds them; the main node stays bound to this item either
        /// way.
        /// </summary>
        internal override void Relocate(TableRefBase? tableRefBase)
        {
            base.Relocate(tableRefBase);
            foreach (KeyValuePair<Key16, TableItemRefNodeYci> keyValue in nodes)
            {
                keyValue.Value.Relocate(tableRefBase != null ? this : null);
            }
        }

        public override bool IsDirectValue => itemType == TableItemYciType.Direct;

        [System.Xml.Serialization.XmlIgnore]
        public TableItemYciType ItemType
        {
            get => itemType;
            set
            {
                // Assigning 0 is ignored, so once a type is set it cannot be cleared back to the
                // unset state through this property.
                if (itemType != value && value != 0)
                {
                    // The undo task is recorded with the old value before the field changes, so
                    // Process can restore it on undo.
                    AddTransactionTask(itemType, value, TableItemRefYciProperties.ItemType);
                    itemType = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYciProperties.ItemType);
                    // Message subscribers are notified only when IoStatus asks for modifications
                    // to be sent; the weak event above fires regardless.
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public ushort? YciIndex
        {
            get => yciIndex;
            set
            {
                // Null is a valid value and clears the index; the same undo, modified and event
                // sequence as ItemType follows.
                if (yciIndex != value)
                {
                    AddTransactionTask(yciIndex, value, TableItemRefYciProperties.YciIndex);
                    yciIndex = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefYciProperties.YciIndex);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Lazy sequence yielding the main node first, then the override nodes in dictionary order.
        /// Because the dictionary is enumerated directly, adding or removing a node while iterating
        /// throws InvalidOperationException, which is why RemoveInvalidNodes and CopyTo iterate
        /// over a snapshot.
        /// </summary>
        public IEnumerable<ITableItemRefNodeYci> Nodes
        {
            get
            {
                yield return mainNode;
                foreach (TableItemRefNodeYci node in nodes.Values)
                {
                    yield return node;
                }
            }
        }

        public ITableItemRefNodeYci MainNode => mainNode;

        /// <summary>
        /// Creates an unowned node that is not yet part of this item; callers must pass it to
        /// AddNode, which binds it to this item.
        /// </summary>
        public ITableItemRefNodeYci CreateNode(Key16 singlePatternKey)
        {
            return new TableItemRefNodeYci(null, singlePatternKey);
        }

        /// <summary>
        /// Same as the key overload, taking the key from the given single pattern.
        /// </summary>
        public ITableItemRefNodeYci CreateNode(ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeYci(null, singlePattern.Key);
        }

        public void AddNode(ITableItemRefNodeYci node)
        {
            // The duplicate check runs before the type check, so a foreign node type with a taken
            // key still throws.
            if (nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each single pattern can have only one node", nameof(node));
            }

            // Node implementations other than TableItemRefNodeYci are silently ignored.
            if (node is not TableItemRefNodeYci yciNode)
            {
                return;
            }

            // The node is bound to this item before it becomes visible in the dictionary.
            yciNode.Relocate(this);

            // The undo record, the insertion and the modified flag are done together under the
            // lock; events fire after it is released so handlers can call back into this item.
            lock (nodes)
            {
                AddTransactionTask(null, yciNode, TableItemRefNodesChangeType.Added);
                nodes.Add(yciNode.SinglePatternKey, yciNode);
                modifyParent?.SetModified();
            }

            FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, yciNode);
            if (IoStatus.IsSendModificationToOutOfDate)
                EventAggregator.MultiPublish(new TableItemModifyMessage(node));
        }

        /// <summary>
        /// Removal is by the node's single-pattern key, so whichever node is stored under that key
        /// is removed and passed to the events, even if it is a different instance.
        /// </summary>
        public void RemoveNode(ITableItemRefNodeYci node)
        {
            if (node is not TableItemRefNodeYci yciNode)
            {
                return;
            }

            bool result;
            lock (nodes)
            {
                result = nodes.Remove(yciNode.SinglePatternKey);
            }
            // Undo task, unbinding, modified flag and events happen only when something was
            // actually removed; an absent key is a no-op.
            if (result)
            {
                AddTransactionTask(yciNode, null, TableItemRefNodesChangeType.Removed);
                yciNode.Relocate(null);
                modifyParent?.SetModified();
                FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, yciNode);
                if (IoStatus.IsSendModificationToOutOfDate)
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this});
            }
        }

        /// <summary>
        /// Looks up the stored node first so that the removed instance itself is recorded for undo
        /// and unbound; an unknown pattern is a no-op.
        /// </summary>
        public void RemoveNode(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeYci node))
            {
                bool result;
                lock (nodes)
                {
                    result = nodes.Remove(singlePattern.Key);
                }
                if (result)
                {
                    AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this});
                }
            }
        }

        /// <summary>
        /// Same sequence as the pattern overload, addressed directly by key; CopyTo uses this to
        /// clear the target's nodes.
        /// </summary>
        public void RemoveNode(Key16 singlePatternKey)
        {
            if (nodes.TryGetValue(singlePatternKey, out TableItemRefNodeYci node))
            {
                bool result;
                lock (nodes)
                {
                    result = nodes.Remove(singlePatternKey);
                }
                if (result)
                {
                    AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this});
                }
            }
        }

        /// <summary>
        /// Drops override nodes whose pattern key number is not among the given patterns. Example:
        /// with pattern keys 1 and 3 present, nodes keyed 1, 2 and 3 are reduced to 1 and 3, each
        /// removal recorded for undo.
        /// </summary>
        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            HashSet<ushort> existingKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
            // Iterates a snapshot because RemoveNode changes the dictionary during the loop.
            foreach (var (key, value) in nodes.ToList())
            {
                // Nodes whose key number is 0 are kept whatever patterns exist.
                if (key.Key != 0 && !existingKeys.Contains(key.Key))
                {
                    RemoveNode((ITableItemRefNodeYci)value);
                }
            }
        }

        /// <summary>
        /// Returns the pattern node's description when that node exists and has one; otherwise the
        /// main node's description is used.
        /// </summary>
        public string GetDescription(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeYci node)
                && node.Description != null)
            {
                return node.Description;
            }
            return mainNode.Description;
        }

        /// <summary>
        /// True when the carrier is present in the pattern's node or, failing that, in the main
        /// node. Because Nodes starts with the main node, a pattern whose key matches the main
        /// node's key resolves to the main node itself.
        /// </summary>
        public bool IsYarnCarrierDefined(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null)
            {
                return true;
            }
            return mainNode[yarnCarrierNumber] != null;
        }

        /// <summary>
        /// Not pattern specific: the name comes from the first node in Nodes order, main node
        /// first, that contains the carrier; an empty string is returned when none does or the name
        /// is null.
        /// </summary>
        public string GetName(byte yarnCarrierNumber)
        {
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci[yarnCarrierNumber] != null);
            if (nodeYci != null)
            {
                return nodeYci[yarnCarrierNumber]?.Name ?? string.Empty;
            }
            return string.Empty;
        }

        /// <summary>
        /// Resolution rule shared by the getters below: take the main node's value for the carrier,
        /// then replace it with the pattern node's value if that node exists, has the carrier and
        /// the value is not null. Example: main 5, pattern node null gives 5; pattern node -2 gives
        /// -2; carrier missing in both gives null.
        /// </summary>
        public short? GetCorrectionValueLeft(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.CorrectionValueLeft;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].CorrectionValueLeft != null)
            {
                value = nodeYci[yarnCarrierNumber].CorrectionValueLeft;
            }
            return value;
        }

        public short? GetCorrectionValueRight(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.CorrectionValueRight;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].CorrectionValueRight != null)
            {
                value = nodeYci[yarnCarrierNumber].CorrectionValueRight;
            }
            return value;
        }

        public short? GetIntarsiaCorrectionValueLeft(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.IntarsiaCorrectionValueLeft;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].IntarsiaCorrectionValueLeft != null)
            {
                value = nodeYci[yarnCarrierNumber].IntarsiaCorrectionValueLeft;
            }
            return value;
        }

        public short? GetIntarsiaCorrectionValueRight(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.IntarsiaCorrectionValueRight;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].IntarsiaCorrectionValueRight != null)
            {
                value = nodeYci[yarnCarrierNumber].IntarsiaCorrectionValueRight;
            }
            return value;
        }

        public ushort? GetCarriageSpeed(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.CarriageSpeed;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].CarriageSpeed != null)
            {
                value = nodeYci[yarnCarrierNumber].CarriageSpeed;
            }
            return value;
        }

        public ushort? GetCarriageSpeedAutarkic(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.CarriageSpeedAutarkic;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].CarriageSpeedAutarkic != null)
            {
                value = nodeYci[yarnCarrierNumber].CarriageSpeedAutarkic;
            }
            return value;
        }

        /// <summary>
        /// Reads the CarriageSpeedReduction value of the carrier with the same main-then-pattern
        /// resolution.
        /// </summary>
        public byte? GetCarrierSpeedReduction(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.CarriageSpeedReduction;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].CarriageSpeedReduction != null)
            {
                value = nodeYci[yarnCarrierNumber].CarriageSpeedReduction;
            }
            return value;
        }

        public short? GetEngagingWidth(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.EngagingWidth;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].EngagingWidth != null)
            {
                value = nodeYci[yarnCarrierNumber].EngagingWidth;
            }
            return value;
        }

        public sbyte? GetHeightOffset(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.HeightOffset;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].HeightOffset != null)
            {
                value = nodeYci[yarnCarrierNumber].HeightOffset;
            }
            return value;
        }

        /// <summary>
        /// Unlike the other getters this returns a plain bool, using false when the main node lacks
        /// the carrier and the pattern node sets nothing.
        /// </summary>
        public bool GetIsAutomaticAdjust(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            bool value = mainNode[yarnCarrierNumber]?.IsAutomaticAdjust ?? false;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].IsAutomaticAdjust != null)
            {
                value = nodeYci[yarnCarrierNumber].IsAutomaticAdjust.Value;
            }
            return value;
        }

        public sbyte? GetCorrectionValueRaised(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.CorrectionValueRaised;
            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].CorrectionValueRaised != null)
            {
                value = nodeYci[yarnCarrierNumber].CorrectionValueRaised;
            }
            return value;
        }

        public sbyte? GetCorrectionValueLowered(ISinglePatternData singlePattern, byte yarnCarrierNumber)
        {
            var value = mainNode[yarnCarrierNumber]?.CorrectionValueLowered;

            var nodeYci = Nodes.FirstOrDefault(nodeYci => nodeYci.SinglePatternKey.Key == singlePattern.Key.Key);
            if (nodeYci != null
                && nodeYci[yarnCarrierNumber] != null
                && nodeYci[yarnCarrierNumber].CorrectionValueLowered != null)
            {
                value = nodeYci[yarnCarrierNumber].CorrectionValueLowered;
            }
            return value;
        }

        /// <summary>
        /// Typed dispatch; the cast throws InvalidCastException for items of other classes.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            CopyTo((TableItemRefYci) item, withKey);
        }

        /// <summary>
        /// Copying is allowed only when the base allows it and both items have the same item type.
        /// </summary>
        public override bool CanCopyTo(ITableItemRefBase item)
        {
            if (!base.CanCopyTo(item))
            {
                return false;
            }

            TableItemRefYci yciItem = (TableItemRefYci)item;
            return yciItem.ItemType == itemType;
        }

        /// <summary>
        /// Copies base data, type, index and main node but leaves the target's override nodes as
        /// they are; an item of another class is ignored.
        /// </summary>
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            if (item is not TableItemRefYci target)
            {
                return;
            }

            // Goes through the target's setters, so the target records undo tasks and raises its
            // own change events.
            base.CopyTo(target, withKey);
            target.ItemType = itemType;
            target.YciIndex = yciIndex;
            MainNode.CopyTo(target.MainNode, true);
        }

        /// <summary>
        /// Full copy: after the same steps as CopyToWithoutSinglePatternNodes, the target's
        /// override nodes are replaced by copies of this item's nodes.
        /// </summary>
        public void CopyTo(TableItemRefYci target, bool withKey = false)
        {
            base.CopyTo(target, withKey);
            target.ItemType = itemType;
            target.YciIndex = yciIndex;
            MainNode.CopyTo(target.MainNode, true);

            // Clears the target through RemoveNode over a snapshot, so each removal is recorded
            // for undo on the target and unbinds the old node.
            target.nodes.ToList().ForEach(valuePair => target.RemoveNode(valuePair.Key));

            foreach (KeyValuePair<Key16, TableItemRefNodeYci> valuePair in nodes)
            {
                // Each copy is a new node with the same key, filled from the source node and then
                // added through AddNode, so source and target never share node instances.
                ITableItemRefNodeYci newNode = target.CreateNode(valuePair.Key);
                valuePair.Value.CopyTo(newNode, true);
                target.AddNode(newNode);
            }
        }

        /// <summary>
        /// Compares type, the description effective for the pattern and the resolved carrier
        /// values.
        /// </summary>
        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        /// <summary>
        /// Same comparison without the description.
        /// </summary>
        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        /// <summary>
        /// Compares only the main nodes: type, main description, and carrier values pairwise by
        /// position. Override nodes are ignored, so two items that differ only in pattern overrides
        /// are equal here.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            if (other is not TableItemRefYci item
                || item.ItemType != ItemType
                || !item.MainNode.Description.CompareDescriptions(MainNode.Description)
                || item.MainNode.Values.Count != MainNode.Values.Count)
            {
                return false;
            }

            // Values are matched by position, so the same carriers listed in a different order
            // compare as unequal.
            for (int i = 0; i < item.MainNode.Values.Count; i++)
            {
                var item1 = item.MainNode.Values.ElementAt(i) as YciYarnCarrierValue;
                var item2 = MainNode.Values.ElementAt(i) as YciYarnCarrierValue;
                if (!item1!.Equals(item2))
                {
                    return false;
                }
            }

            return true;
        }

        #region Event Firing

        /// <summary>
        /// Maps the base enum to the YCI enum by member name; Enum.Parse throws ArgumentException
        /// for any base property name that has no YCI counterpart.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            FireTableItemChangedEvent((TableItemRefYciProperties)Enum.Parse(
                typeof(TableItemRefYciProperties), property.ToString()));
        }

        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            FireTableItemChangedEvent((TableItemRefYciProperties)Enum.Parse(
                typeof(TableItemRefYciProperties), property.ToString()));
        }

        /// <summary>
        /// Local weak-event subscribers are always notified, while the aggregator message is
        /// skipped for bare items and during loading or cloning.
        /// </summary>
        private void FireTableItemChangedEvent(TableItemRefYciProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefYciProperties>(property));
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
                EventAggregator.Publish(new ParameterTableChangedMessage(Table?.Presenter as PatternProjectData, this), false, "FireTableItemChangedEvent");
        }

        /// <summary>
        /// Same gating as FireTableItemChangedEvent, carrying the change type and node to local
        /// subscribers.
        /// </summary>
        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeYci node)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYci>(type, node));
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
                EventAggregator.Publish(new ParameterTableChangedMessage(Table?.Presenter as PatternProjectData, this), false, "FireCollectionChangedEvent");
        }

        #endregion

        #region Helper

        /// <summary>
        /// Fails fast on another class, a different type, a differing effective description when
        /// requested, or a different carrier count in the main nodes; only then are the carriers
        /// compared one position at a time.
        /// </summary>
        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
        {
            if (other is not TableItemRefYci item)
            {
                return false;
            }

            var descriptionNotEqual = false;
            if (withDescription)
            {
                descriptionNotEqual = !item.GetDescription(singlePatternData).CompareDescriptions(GetDescription(singlePatternData));
            }
            
            if ((item.ItemType != ItemType)
                || descriptionNotEqual)
            {
                return false;
            }

            // The carrier count comes from the main nodes only; carriers that exist solely in
            // pattern nodes are not visited.
            var nodeCount = MainNode.Values.Count;
            if (item.MainNode.Values.Count != nodeCount)
            {
                return false;
            }

            // Check mainproperties
            for (int i = 0; i < nodeCount; i++)
            {
                if (!IsYciSubItemsEqual(other, singlePatternData, i))
                {
                    return false;
                }
            }
            return true;
        }

        private bool IsYciSubItemsEqual(ITableItemRefBase other, ISinglePatternData singlePatternData, int itemNumber)
        {
            if (other is not TableItemRefYci item)
            {
                return false;
            }

            // Get the values from the this main node
            var itemNr1 = MainNode.Values.ElementAt(itemNumber).YarnCarrierNumber;
            // Each side uses its own carrier number at this position, so the lookups go through
            // each item's main-then-pattern resolution for that carrier.
            var itemNr2 = item.MainNode.Values.ElementAt(itemNumber).YarnCarrierNumber;

            // Every resolved value must match in turn, the first difference ends in false; the
            // last comparison, the automatic-adjust flag, supplies the result when all earlier
            // ones match.
            if (GetCarriageSpeed(singlePatternData, itemNr1) == item.GetCarriageSpeed(singlePatternData, itemNr2))
            {
                if (GetCarriageSpeedAutarkic(singlePatternData, itemNr1) == item.GetCarriageSpeedAutarkic(singlePatternData, itemNr2))
                {
                    if (GetCarrierSpeedReduction(singlePatternData, itemNr1) == item.GetCarrierSpeedReduction(singlePatternData, itemNr2))
                    {
                        if (GetCorrectionValueLeft(singlePatternData, itemNr1) == item.GetCorrectionValueLeft(singlePatternData, itemNr2))
                        {
                            if (GetCorrectionValueLowered(singlePatternData, itemNr1) == item.GetCorrectionValueLowered(singlePatternData, itemNr2))
                            {
                                if (GetCorrectionValueRaised(singlePatternData, itemNr1) == item.GetCorrectionValueRaised(singlePatternData, itemNr2))
                                {
                                    if (GetCorrectionValueRight(singlePatternData, itemNr1) == item.GetCorrectionValueRight(singlePatternData, itemNr2))
                                    {
                                        if (GetIntarsiaCorrectionValueLeft(singlePatternData, itemNr1) == item.GetIntarsiaCorrectionValueLeft(singlePatternData, itemNr2))
                                        {
                                            if (GetIntarsiaCorrectionValueRight(singlePatternData, itemNr1) == item.GetIntarsiaCorrectionValueRight(singlePatternData, itemNr2))
                                            {
                                                if (GetEngagingWidth(singlePatternData, itemNr1) == item.GetEngagingWidth(singlePatternData, itemNr2))
                                                {
                                                    if (GetHeightOffset(singlePatternData, itemNr1) == item.GetHeightOffset(singlePatternData, itemNr2))
                                                    {
                                                        return GetIsAutomaticAdjust(singlePatternData, itemNr1) == item.GetIsAutomaticAdjust(singlePatternData, itemNr2);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region Data Processing

        /// <summary>
        /// Replays one recorded task: for undo the old value is applied, otherwise the new one.
        /// Property changes go through the setters, and node additions and removals are reversed or
        /// repeated via AddNode and RemoveNode.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);

            // Tasks whose property is neither a YCI property nor a node change type are left to
            // base.Process above.
            TableItemRefYciProperties? fileTableItemRefYciProperties = dataTaskRef.Property as TableItemRefYciProperties?;
            if (fileTableItemRefYciProperties != null)
            {
                switch (fileTableItemRefYciProperties)
                {
                    case TableItemRefYciProperties.ItemType:
                        // The task is cast to the generic form matching the property, since
                        // AddTransactionTask stored it with that value type.
                        ItemType = processType == ProcessType.Undo
                            ? ((IDataTaskRef<TableItemYciType>)dataTaskRef).OldValue
                            : ((IDataTaskRef<TableItemYciType>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefYciProperties.YciIndex:
                        YciIndex = processType == ProcessType.Undo
                            ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue
                            : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else
            {
                TableItemRefNodesChangeType? nodesChangeType =
                    dataTaskRef.Property as TableItemRefNodesChangeType?;
                if (nodesChangeType != null)
                {
                    switch (nodesChangeType)
                    {
                        case TableItemRefNodesChangeType.Added:
                            // Undoing an addition removes the node stored as the new value;
                            // redoing it adds that node again, and AddNode throws if its key is
                            // already taken.
                            if (((IDataTaskRef<TableItemRefNodeYci>)dataTaskRef).NewValue != null)
                            {
                                if (processType == ProcessType.Undo)
                                    RemoveNode((ITableItemRefNodeYci)((IDataTaskRef<TableItemRefNodeYci>)dataTaskRef).NewValue);
                                else
                                    AddNode(((IDataTaskRef<TableItemRefNodeYci>)dataTaskRef).NewValue);
                            }
                            break;
                        case TableItemRefNodesChangeType.Removed:
                            // Undoing a removal restores the node stored as the old value, and
                            // redoing removes it again by its key.
                            if (((IDataTaskRef<TableItemRefNodeYci>)dataTaskRef).OldValue != null)
                            {
                                if (processType == ProcessType.Undo)
                                    AddNode(((IDataTaskRef<TableItemRefNodeYci>)dataTaskRef).OldValue);
                                else
                                    RemoveNode((ITableItemRefNodeYci)((IDataTaskRef<TableItemRefNodeYci>)dataTaskRef).OldValue);
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                }
            }
        }

        #endregion

        #region Save

        /// <summary>
        /// Saves including the override nodes.
        /// </summary>
        public override YElement? Save(IStorageSchema schema, YElement targetNode)
        {
            return Save(schema, targetNode, true);
        }

        /// <summary>
        /// Writes attributes "t0" and "t1", element "n0" for the main node, "n1" per override node
        /// when requested, and "pb" for the base data, tagged with the schema's version.
        /// </summary>
        public override YElement? Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            int version = schema[StorageDataIdentifier.dataset047];
            // A version of -1 means this dataset is not written for the schema, so nothing is
            // saved and null is returned.
            if (version == -1) return null;

            switch (version)
            {
                default:
                    // Only version 4 can be written; any other schema version throws
                    // VersionNotFoundException naming this type.
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);

                case 4:
                    if (itemType != (TableItemYciType)0 /* TableItemYciType.None: other version; no member holds 0 */)
                        targetNode.SetAttributeValue("t0", itemType);

                    if (yciIndex != null)
                        targetNode.SetAttributeValue("t1", (int)yciIndex);

                    // Child results are added as returned; a null from a child save adds nothing.
                    targetNode.Add(mainNode.Save(schema, new YElement("n0")));

                    // With false, the pattern overrides are omitted and only shared data is
                    // stored.
                    if (isWithSubNodes)
                    {
                        foreach (TableItemRefNodeYci itemNodeYci in nodes.Values)
                        {
                            targetNode.Add(itemNodeYci.Save(schema, new YElement("n1")));
                        }
                    }

                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version is stamped whenever anything was written, so an item with only
                    // child elements still gets an attribute and is returned below.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);

                    break;
            }

            // Returns null only when nothing was written at all.
            return targetNode.HasAttributes ? targetNode : null;
        }

        #endregion

        #region Load

        /// <summary>
        /// Reads versions 2, 3 and 4. Attribute and child values are written straight into the
        /// fields and the dictionary, so no undo tasks, modified flags or events arise except where
        /// ItemType is defaulted at the end. Failures in child nodes or a missing version return
        /// false, while bad attribute values and unknown entries are only reported.
        /// </summary>
        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();

            switch (version)
            {
                // A node without a version attribute is reported as the wrong node and rejected.
                case -1:
                    {
                        FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), ErrorType.WrongNode, true);
                        return false;
                    }

                // Version 2 matches elements by local name and fills missing autarkic carriage
                // speeds with 200 in every node before the older-version defaults are applied.
                case 2:
                    {
                        // Attributes
                        for (XmlKind xmlKindProperty = node.AttribIteratorXmlKindFirst();
                            xmlKindProperty != XmlKind.Unknown; xmlKindProperty = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKindProperty)
                            {
                                case XmlKind.Version:
                                    continue;

                                case XmlKind.t0:
                                    // Enum.TryParse sets itemType to zero on failure, so an
                                    // invalid "t0" is reported and then ends up as Index through
                                    // the check after the loops.
                                    if (node.AttribIteratorValue(out string s0) == false
                                        || Enum.TryParse(s0, out itemType) == false)
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                    continue;

                                case XmlKind.t1:
                                    // An empty "t1" clears the index, a number within the ushort
                                    // range sets it, and anything else, such as "70000", is
                                    // reported and leaves the previous value.
                                    if (node.AttribIteratorValue(out string s1) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                    }
                                    else if (!string.IsNullOrEmpty(s1))
                                    {
                                        if (!ushort.TryParse(s1, out ushort n))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                            continue;
                                        }

                                        yciIndex = n;
                                    }
                                    else
                                    {
                                        yciIndex = null;
                                    }

                                    continue;
                            }

                            // Only attributes that no case handled reach this warning; handled
                            // ones leave through continue.
                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKindProperty, WarningType.ValueIgnored);
                        }

                        // Nodes
                        foreach (var nodeChild in node.Elements())
                        {
                            switch (nodeChild.Name.LocalName)
                            {
                                case "n0":
                                {
                                        if (!mainNode.Load(nodeChild))
                                        {
                                            return false;
                                        }
                                        // Carriers read from version 2 data get an autarkic
                                        // carriage speed of 200 where none was stored.
                                        foreach (var value in mainNode.Values)
                                        {
                                            ushort? carriageSpeedAutarkic = value.CarriageSpeedAutarkic;
                                            if (carriageSpeedAutarkic == null)
                                            {
                                                carriageSpeedAutarkic = 200;
                                                value.CarriageSpeedAutarkic = carriageSpeedAutarkic;
                                            }
                                        }
                                        break;
                                }
                                    
                                case "n1":
                                    {
                                        // A pattern node without a parsable "t0" key aborts the
                                        // whole load.
                                        if (!Key16.TryParse(nodeChild.Attribute("t0")?.Value, out Key16 keyValue))
                                            return false;

                                        TableItemRefNodeYci itemNode = (TableItemRefNodeYci)CreateNode(keyValue);
                                        if (!itemNode.Load(nodeChild))
                                            return false;
                                        foreach (var value in itemNode.Values)
                                        {
                                            ushort? carriageSpeedAutarkic = value.CarriageSpeedAutarkic;
                                            if (carriageSpeedAutarkic == null)
                                            {
                                                carriageSpeedAutarkic = 200;
                                                value.CarriageSpeedAutarkic = carriageSpeedAutarkic;
                                            }
                                        }
                                        // Stored by indexer, bypassing AddNode: a later "n1" with
                                        // the same key replaces the earlier one, and no undo task
                                        // or event is produced.
                                        nodes[itemNode.SinglePatternKey] = itemNode;
                                        break;
                                    }

                                // Base-class data lives in the "pb" child element.
                                case "pb":
                                    if (base.Load(nodeChild) == false)
                                        return false;
                                    break;

                                default:
                                    // Unknown child elements are reported and skipped without
                                    // failing the load.
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeChild.Name.LocalName, WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        // Files without a usable type become Index items; this goes through the
                        // setter and so raises the change events.
                        if (itemType == (TableItemYciType)0 /* TableItemYciType.None: other version; no member holds 0 */) ItemType = TableItemYciType.Index;
                        // Runs after the type default so that typeless older files also receive
                        // the Index defaults.
                        InitYciMainEntriesOfOlderVersions();
                    }
                    break;
                // Version 3 reads the same layout as version 2 but without the per-node autarkic
                // speed fill; only the main-node defaults below apply.
                case 3:
                    {
                        // Attributes
                        for (XmlKind xmlKindProperty = node.AttribIteratorXmlKindFirst();
                            xmlKindProperty != XmlKind.Unknown; xmlKindProperty = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKindProperty)
                            {
                                case XmlKind.Version:
                                    continue;

                                case XmlKind.t0:
                                    if (node.AttribIteratorValue(out string s0) == false
                                        || Enum.TryParse(s0, out itemType) == false)
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                    continue;

                                case XmlKind.t1:
                                    if (node.AttribIteratorValue(out string s1) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                    }
                                    else if (!string.IsNullOrEmpty(s1))
                                    {
                                        if (!ushort.TryParse(s1, out ushort n))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                            continue;
                                        }

                                        yciIndex = n;
                                    }
                                    else
                                    {
                                        yciIndex = null;
                                    }

                                    continue;
                            }

                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKindProperty, WarningType.ValueIgnored);
                        }

                        // Nodes
                        foreach (var nodeChild in node.Elements())
                        {
                            switch (nodeChild.Name.LocalName)
                            {
                                case "n0":
                                    {
                                        if (!mainNode.Load(nodeChild))
                                        {
                                            return false;
                                        }
                                        break;
                                    }

                                case "n1":
                                    {
                                        if (!Key16.TryParse(nodeChild.Attribute("t0")?.Value, out Key16 keyValue))
                                            return false;

                                        TableItemRefNodeYci itemNode = (TableItemRefNodeYci)CreateNode(keyValue);
                                        if (!itemNode.Load(nodeChild))
                                            return false;
                                        nodes[itemNode.SinglePatternKey] = itemNode;
                                        break;
                                    }

                                case "pb":
                                    if (base.Load(nodeChild) == false)
                                        return false;
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeChild.Name.LocalName, WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        if (itemType == (TableItemYciType)0 /* TableItemYciType.None: other version; no member holds 0 */) ItemType = TableItemYciType.Index;
                        InitYciMainEntriesOfOlderVersions();
                    }
                    break;

                // Version 4 matches attributes and child elements through XmlKind iterators and
                // keeps values as stored, with no older-version defaults.
                case 4:
                    {
                        // Attributes
                        for (XmlKind xmlKindProperty = node.AttribIteratorXmlKindFirst();
                            xmlKindProperty != XmlKind.Unknown; xmlKindProperty = node.AttribIteratorXmlKindNext())
                        {
                            switch (xmlKindProperty)
                            {
                                case XmlKind.Version:
                                    continue;

                                case XmlKind.t0:
                                    if (node.AttribIteratorValue(out string s0) == false
                                        || Enum.TryParse(s0, out itemType) == false)
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                    continue;

                                case XmlKind.t1:
                                    if (node.AttribIteratorValue(out string s1) == false)
                                    {
                                        FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                    }
                                    else if (!string.IsNullOrEmpty(s1))
                                    {
                                        if (!ushort.TryParse(s1, out ushort n))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xmlKindProperty, ErrorType.InvalidValue);
                                            continue;
                                        }

                                        yciIndex = n;
                                    }
                                    else
                                    {
                                        yciIndex = null;
                                    }

                                    continue;
                            }

                            FileReportWriter.AddWarning(node.Name.LocalName, xmlKindProperty, WarningType.ValueIgnored);
                        }

                        // Nodes
                        for (XmlKind xmlKindElement = node.ElementIteratorXmlKindFirst(out YElement nodeChild);
                            xmlKindElement != XmlKind.Unknown; xmlKindElement = node.ElementIteratorXmlKindNext(nodeChild))
                        {
                            // The iterator maps each child element to an XmlKind; unmapped kinds
                            // fall through to the warning.
                            switch (xmlKindElement)
                            {
                                case XmlKind.n0:
                                    if (!mainNode.Load(nodeChild))
                                        return false;
                                    break;

                                case XmlKind.n1:
                                    {
                                        if (!Key16.TryParse(nodeChild.Attribute("t0")?.Value, out Key16 keyValue))
                                            return false;

                                        TableItemRefNodeYci itemNode = (TableItemRefNodeYci)CreateNode(keyValue);
                                        if (!itemNode.Load(nodeChild))
                                            return false;
                                        nodes[itemNode.SinglePatternKey] = itemNode;
                                        break;
                                    }

                                case XmlKind.pb:
                                    if (base.Load(nodeChild) == false)
                                        return false;
                                    break;

                                default:
                                    FileReportWriter.AddWarning(node.Name.LocalName, nodeChild.Name.LocalName, WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        if (itemType == (TableItemYciType)0 /* TableItemYciType.None: other version; no member holds 0 */) ItemType = TableItemYciType.Index;
                    }
                    break;

                // An unsupported version is reported but the load still counts as successful,
                // leaving the item unchanged.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }

        #endregion

        #region Helper

        /// <summary>
        /// Only for Index items: carriers in the main node that lack values get 0 for engaging
        /// width, height offset and both raised/lowered corrections, and 200 for autarkic carriage
        /// speed. Pattern nodes are not touched.
        /// </summary>
        private void InitYciMainEntriesOfOlderVersions()
        {
            if (itemType == TableItemYciType.Index)
            {
                var values = mainNode.Values.Cast<YciYarnCarrierValue>();
                foreach (var value in values)
                {
                    short? engagingWidth = value.EngagingWidth;
                    if (engagingWidth == null)
                    {
                        engagingWidth = 0;
                        value.EngagingWidth = engagingWidth;
                    }

                    sbyte? heightOffset = value.HeightOffset;
                    if (heightOffset == null)
                    {
                        heightOffset = 0;
                        value.HeightOffset = heightOffset;
                    }

                    sbyte? correctionValueRaised = value.CorrectionValueRaised;
                    if (correctionValueRaised == null)
                    {
                        correctionValueRaised = 0;
                        value.CorrectionValueRaised = correctionValueRaised;
                    }

                    sbyte? correctionValueLowered = value.CorrectionValueLowered;
                    if (correctionValueLowered == null)
                    {
                        correctionValueLowered = 0;
                        value.CorrectionValueLowered = correctionValueLowered;
                    }

                    ushort? carriageSpeedAutarkic = value.CarriageSpeedAutarkic;
                    if (carriageSpeedAutarkic == null)
                    {
                        carriageSpeedAutarkic = 200;
                        value.CarriageSpeedAutarkic = carriageSpeedAutarkic;
                    }
                }
            }
        }
        #endregion
    }
}
