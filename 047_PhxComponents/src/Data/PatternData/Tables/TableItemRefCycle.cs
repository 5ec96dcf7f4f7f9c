/*
 * Holds one cycle table item: its cycle settings, a main node, and override nodes keyed by
 * single-pattern key. Each setter follows the same order: skip if the value is unchanged, record a
 * transaction task with the old and new values, assign the value, mark the owning table modified,
 * raise the local change event and publish a modify message. Value and description lookups try the
 * node for the given single pattern first and fall back to the main node. Copying goes through the
 * target's setters, AddNode and RemoveNode, so a copy is recorded and announced like any other
 * edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using NCalc;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;
using YElement = System.Xml.Linq.YElement;

namespace Phx.Components.Data.PatternData.Tables
{
    internal partial class TableItemRefCycle : TableItemRefParameterBase, ITableItemRefCycle
    {
        #region Events

        /// <summary>
        /// Subscribers are stored in the WeakEvent instances below and are raised by the private
        /// FireTableItemChangedEvent method.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefCycleProperties>> TableItemChanged { add => tableItemChangedEvent.Add(value); remove => tableItemChangedEvent.Remove(value); }
        /// <summary>
        /// Raised by FireCollectionChangedEvent each time AddNode or a RemoveNode overload changes
        /// the override dictionary.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeCycle>> NodesCollectionChanged { add => collectionChangedEvent.Add(value); remove => collectionChangedEvent.Remove(value); }

        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();

        #endregion

        /// <summary>
        /// These defaults decide which attributes Save leaves out, so they also set the values a
        /// loaded file gets when t4 or t5 is absent.
        /// </summary>
        private const ushort MinValueDefault = 1;
        private const ushort MaxValueDefault = 1;

        public TableItemRefCycle([CanBeNull] TableRefBase modifyParent)
            : base(modifyParent)
        {
            // The main node takes this item as its parent and key 0. It never enters the nodes
            // dictionary.
            mainNode = new TableItemRefNodeCycle(this, 0, string.Empty);
        }

        /// <summary>
        /// The clone starts without a parent table. CopyTo with keys then fills in the settings,
        /// the main node and copies of every override node.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            TableItemRefCycle newTableItemRefCycle = new TableItemRefCycle(null);

            CopyTo(newTableItemRefCycle, true);

            return newTableItemRefCycle;
        }

        //new wg. Method hiding warning
        public new ITableItemRefCycle PhxClone()
        {
            return (ITableItemRefCycle)PhxCloneIntern();
        }

        public override TableKind Kind => TableKind.Cycle;

        #region Data

        // ReSharper disable once InconsistentNaming
        internal TableRefCycle Table => modifyParent as TableRefCycle;

        /// <summary>
        /// Fallback node used whenever a single pattern has no override, or its override has no
        /// value or description.
        /// </summary>
        private readonly TableItemRefNodeCycle mainNode;
        /// <summary>
        /// Override nodes, at most one per single-pattern key. AddNode enforces this by throwing on
        /// a duplicate key.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeCycle> nodes = new Dictionary<Key16, TableItemRefNodeCycle>();

        private TableItemCycleType itemType;
        /// <summary>
        /// Starts empty; the Counter getter returns 0 for a name without a leading '#'.
        /// </summary>
        private string counterName = string.Empty;
        private ushort? rsIndex;
        private ushort minValue = MinValueDefault;
        private ushort maxValue = MaxValueDefault;
        private CycleBehaviorType cycleBehavior = CycleBehaviorType.RowHeightCycle;

        #endregion

        #region IPhxParameterPresenter

        public override string ToString()
        {
            // Adds the main node's translated description to the base text.
            return base.ToString() + " " + TranslationManager.GetTextByGID(mainNode.Description);
        }

        /// <summary>
        /// Override nodes are pointed back at this item when it is attached to a table and detached
        /// when it is not. The main node is not changed here.
        /// </summary>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);

            foreach (KeyValuePair<Key16, TableItemRefNodeCycle> pair in nodes)
                pair.Value.Relocate(null != tableRefBase ? this : null);
        }

        #endregion

        #region PhxTableParameterNode

        public override bool IsDirectValue => TableItemCycleType.Direct == itemType;

        [System.Xml.Serialization.XmlIgnore]
        public TableItemCycleType ItemType
        {
            get => itemType;
            set
            {
                if (itemType != value)
                {
                    // The task is recorded before the field is assigned, so the old value is still
                    // available for undo.
                    AddTransactionTask(itemType, value, TableItemRefCycleProperties.ItemType);
                    itemType = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefCycleProperties.ItemType);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        // ReSharper disable once InconsistentNaming
        public ushort? RSIndex
        {
            get => rsIndex;
            set
            {
                if (rsIndex != value)
                {
                    AddTransactionTask(rsIndex, value, TableItemRefCycleProperties.RSIndex);
                    rsIndex = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefCycleProperties.RSIndex);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public string CounterName
        {
            get => counterName;
            set
            {
                // The check reads the current ItemType, so the order of setting matters: once
                // ItemType is Counter, an empty or null name throws, while under any other type it
                // is accepted.
                if (String.IsNullOrEmpty(value) && ItemType == TableItemCycleType.Counter)
                    throw new ArgumentException("cannot be empty", nameof(CounterName));

                if (counterName != value)
                {
                    AddTransactionTask(counterName, value, TableItemRefCycleProperties.CounterName);
                    counterName = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefCycleProperties.CounterName);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public ushort Counter
        {
            get
            {
                // Reads the number after a leading '#': "#12" gives 12, and "abc" gives 0. A name
                // that is only "#", or one followed by a non-number or a value above 65535, makes
                // ushort.Parse throw.
                if (counterName.StartsWith("#"))
                {
                    return ushort.Parse(counterName.Substring(1));
                }
                return 0;
            }
        }

        public ushort MinValue
        {
            get => minValue;
            set
            {
                if (minValue != value)
                {
                    AddTransactionTask(minValue, value, TableItemRefCycleProperties.MinValue);
                    minValue = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefCycleProperties.MinValue);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public ushort MaxValue
        {
            get => maxValue;
            set
            {
                if (maxValue != value)
                {
                    AddTransactionTask(maxValue, value, TableItemRefCycleProperties.MaxValue);
                    maxValue = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefCycleProperties.MaxValue);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public CycleBehaviorType CycleBehavior
        {
            get => cycleBehavior;
            set
            {
                if (cycleBehavior != value)
                {
                    AddTransactionTask(cycleBehavior, value, TableItemRefCycleProperties.CycleBehavior);
                    cycleBehavior = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefCycleProperties.CycleBehavior);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        [PublicAPI]
        public IEnumerable<ITableItemRefNodeCycle> Nodes
        {
            get
            {
                // The main node always comes first, followed by the overrides in the dictionary's
                // order.
                yield return mainNode;

                foreach (TableItemRefNodeCycle node in nodes.Values)
                    yield return node;
            }
        }

        public ITableItemRefNodeCycle MainNode => mainNode;

        public ITableItemRefNodeCycle CreateNode(Key16 singlePatternKey)
        {
            // The node is created without a parent; AddNode later relocates it to this item.
            return new TableItemRefNodeCycle(null, singlePatternKey); // => node not added to table here -> table = null
        }

        public ITableItemRefNodeCycle CreateNode([NotNull] ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeCycle(null, singlePattern.Key); // => node not added to table here -> table = null
        }

        public void AddNode([NotNull] ITableItemRefNodeCycle node)
        {
            // The duplicate check runs before the type check and outside the lock, so a duplicate
            // key throws even for a node of another implementation.
            if (nodes.ContainsKey(node.SinglePatternKey))
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));

            // Node implementations other than TableItemRefNodeCycle are ignored without an error.
            if (!(node is TableItemRefNodeCycle nodeCycle))
                return;

            nodeCycle.Relocate(this);

            lock (nodes)
            {
                // The null old value marks this as an addition, so undo in Process removes the
                // node again.
                AddTransactionTask(null, nodeCycle, TableItemRefNodesChangeType.Added);
                nodes.Add(nodeCycle.SinglePatternKey, nodeCycle);
                modifyParent?.SetModified();
            }

            FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, nodeCycle);

            // The modify message is published only while the IoStatus flag asks for it. The local
            // collection event above always fires.
            if (IoStatus.IsSendModificationToOutOfDate)
                EventAggregator.MultiPublish(new TableItemModifyMessage(node));
        }

        public void RemoveNode([NotNull] ITableItemRefNodeCycle node)
        {
            if (!(node is TableItemRefNodeCycle nodeCycle))
                return;

            bool removed;
            lock (nodes)
            {
                // Only the removal itself is locked. The follow-up steps run only if a node was
                // actually removed, so removing an absent key does nothing.
                removed = nodes.Remove(nodeCycle.SinglePatternKey);
            }

            if (removed)
            {
                // The node is recorded as the old value with a null new value, which lets undo put
                // it back.
                AddTransactionTask(nodeCycle, null, TableItemRefNodesChangeType.Removed);
                nodeCycle.Relocate(null);
                modifyParent?.SetModified();
                FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeCycle);

                if (IoStatus.IsSendModificationToOutOfDate)
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
            }
        }

        public void RemoveNode([NotNull] ISinglePatternData singlePattern)
        {
            // The lookup supplies the node instance for the transaction task and the event; the
            // removal itself happens under the lock.
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeCycle node))
            {
                bool removed;
                lock (nodes)
                {
                    removed = nodes.Remove(singlePattern.Key);
                }

                if (removed)
                {
                    AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);

                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                }
            }
        }

        public void RemoveNode(Key16 singlePatternKey)
        {
            if (nodes.TryGetValue(singlePatternKey, out TableItemRefNodeCycle node))
            {
                bool removed;
                lock (nodes)
                {
                    removed = nodes.Remove(singlePatternKey);
                }

                if (removed)
                {
                    AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);

                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                }
            }
        }

        public ushort GetValue([NotNull] ISinglePatternData singlePattern)
        {
            // Lookup order: the override node's value, then the main node's value. For example, if
            // the pattern's node has no value and the main node has 3, the result is 3. If both
            // have no value, the call throws.
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeCycle node))
            {
                if (node.Value.HasValue)
                    return node.Value.Value;
            }

            if (mainNode.Value.HasValue)
                return mainNode.Value.Value;

            throw new TableItemParameterItemValueException(Kind, nameof(node.Value));
        }

        // ReSharper disable once CognitiveComplexity
        public void RemoveInvalidNodes([NotNull] ISinglePatternData[] existingSinglePatterns)
        {
            // Only the ushort Key part of each Key16 is compared.
            HashSet<ushort> singlePatternCodes = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet(); // set of all singlePatternKeys

            // remove all nodes which are not in existingSinglePatterns, anymore
            foreach (KeyValuePair<Key16, TableItemRefNodeCycle> pair in nodes.ToList())
            {
                if (0 != pair.Key.Key)
                {
                    if (!singlePatternCodes.Contains(pair.Key.Key))
                    {
                        // Removing through RemoveNode records each removal as an undoable task and
                        // raises the usual events.
                        RemoveNode(pair.Value);
                    }
                }
            }
        }

        public string GetDescription([NotNull] ISinglePatternData singlePattern)
        {
            // A null description on the override node falls back to the main node's description,
            // but an empty one does not.
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeCycle node))
                if (node.Description != null)
                    return node.Description;

            return mainNode.Description;
        }

        #endregion

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // An item that is not a TableItemRefCycle makes the cast throw.
            CopyTo((TableItemRefCycle)item, withKey);
        }

        public override bool CanCopyTo(ITableItemRefBase item)
        {
            if (!base.CanCopyTo(item))
                return false;

            // Copying is allowed only between items of the same ItemType. The cast throws for an
            // item that is not a TableItemRefCycle.
            return ((TableItemRefCycle)item).ItemType == itemType;
        }

        /// <summary>
        /// Same as CopyTo, except that the target's override nodes are left as they are. A target
        /// of another type is ignored.
        /// </summary>
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            if (!(item is TableItemRefCycle target))
                return;

            base.CopyTo(target, withKey);

            // Each value goes through the target's setter, so the target records a transaction
            // task and raises events for each field that actually changes.
            target.RSIndex = rsIndex;
            target.CounterName = counterName;
            target.ItemType = itemType;
            target.MinValue = minValue;
            target.MaxValue = maxValue;
            target.CycleBehavior = cycleBehavior;

            // The main node is copied into the target's existing main node rather than replacing
            // it.
            MainNode.CopyTo(target.MainNode, true);
        }

        public void CopyTo(TableItemRefCycle target, bool withKey = false)
        {
            base.CopyTo(target, withKey);

            target.RSIndex = rsIndex;
            target.CounterName = counterName;
            target.ItemType = itemType;
            target.MinValue = minValue;
            target.MaxValue = maxValue;
            target.CycleBehavior = cycleBehavior;

            MainNode.CopyTo(target.MainNode, true);

            // Remove all existing nodes on target:
            // Important! The PhxCloneIntern create a "new" TableItemRefCycle-Instanz which contains a Node(0), 
            // because in the CT the ctor of the TableItemRefCycle create a new "mainNode" (=Node(0)	).
            target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key));

            //Copy nodes
            foreach (KeyValuePair<Key16, TableItemRefNodeCycle> pair in nodes)
            {
                //Create node @target table
                ITableItemRefNodeCycle newNode = target.CreateNode(pair.Key);
                pair.Value.CopyTo(newNode, true);
                target.AddNode(newNode);
            }
        }

        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        /// <summary>
        /// Compares the item type, the main node's value and description, min, max and behavior. It
        /// does not compare RSIndex, the counter name or the override nodes.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            if (!(other is TableItemRefCycle cycleElement))
                return false;

            return (cycleElement.ItemType == ItemType)
                   && (cycleElement.MainNode.Value == MainNode.Value)
                   && (cycleElement.MinValue == minValue)
                   && (cycleElement.MaxValue == maxValue)
                   && (cycleElement.CycleBehavior == cycleBehavior)
                   && cycleElement.MainNode.Description.CompareDescriptions(MainNode.Description);
        }

        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties baseProperty)
        {
            // The base enum value is mapped to the cycle enum by name. A name missing from
            // TableItemRefCycleProperties makes Enum.Parse throw.
            TableItemRefCycleProperties prop = (TableItemRefCycleProperties)Enum.Parse(typeof(TableItemRefCycleProperties), baseProperty.ToString());
            FireTableItemChangedEvent(prop);
        }

        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            TableItemRefCycleProperties prop = (TableItemRefCycleProperties)Enum.Parse(typeof(TableItemRefCycleProperties), property.ToString());
            FireTableItemChangedEvent(prop);
        }

        private void FireTableItemChangedEvent(TableItemRefCycleProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefCycleProperties>(property));

            // The project-wide message is suppressed for bare items and while loading or cloning
            // is active; the local event above fires in every case.
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
                EventAggregator.Publish(new ParameterTableChangedMessage(Table?.Presenter != null ? (PatternProjectData)Table.Presenter : null, this), false);
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeCycle node)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeCycle>(type, node));

            // Uses the same rule as the property event: no project message for bare items or while
            // loading or cloning.
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
                EventAggregator.Publish(new ParameterTableChangedMessage(Table?.Presenter != null ? (PatternProjectData)Table.Presenter : null, this), false);
        }

        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
        {
            if (!(other is TableItemRefCycle cycleElement))
                return false;

            bool isEqualDescription = true;
            if (withDescription)
                isEqualDescription = cycleElement.GetDescription(singlePatternData) == GetDescription(singlePatternData);

            // Values are resolved for the given single pattern with the override-then-main
            // fallback. Either side's GetValue throws if neither its override nor its main node
            // has a value.
            return (cycleElement.ItemType == ItemType)
                   && (cycleElement.GetValue(singlePatternData) == GetValue(singlePatternData))
                   && (cycleElement.MinValue == minValue)
                   && (cycleElement.MaxValue == maxValue)
                   && (cycleElement.CycleBehavior == cycleBehavior)
                   && isEqualDescription;
        }
    }
}
