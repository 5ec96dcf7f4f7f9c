using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Represents the reference object of a table item that is used to store a stitch length group (e.g. A = *5).
    /// </summary>
    internal class TableItemRefStitchLengthGroup : TableItemRefParameterBase, ITableItemRefStitchLengthGroup
    {
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();
        private readonly Dictionary<Key16, TableItemRefNodeStitchLengthGroup> nodes = new Dictionary<Key16, TableItemRefNodeStitchLengthGroup>();
        private readonly TableItemRefNodeStitchLengthGroup mainNode;
        private ushort npgkIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRefStitchLengthGroup"/> class.
        /// </summary>
        /// <param name="modifyParent">Parent table of the item.</param>
        public TableItemRefStitchLengthGroup(TableRefBase modifyParent)
            : base(modifyParent)
        {
            // The main node uses the empty key and is kept apart from the dictionary. Every item
            // therefore has exactly one main node, and the dictionary holds only per-pattern
            // overrides.
            this.mainNode = new TableItemRefNodeStitchLengthGroup(this, Key16.Empty);
            this.mainNode.InitDefaults();
        }

        /// <summary>
        /// Clones this object (except the table parent).
        /// </summary>
        /// <returns>Copy of this object.</returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone starts without a parent table, then receives the values and key through
            // CopyTo.
            TableItemRefStitchLengthGroup clone = new TableItemRefStitchLengthGroup(null);
            this.CopyTo(clone, true);
            return clone;
        }


        /// <summary>
        /// Clones this object (except the table parent).
        /// </summary>
        /// <returns>Copy of this object.</returns>
        public ITableItemRefStitchLengthGroup PhxClone()
        {
            return (ITableItemRefStitchLengthGroup)this.PhxCloneIntern();
        }

        /// <summary>
        /// Occurs when one parameter of this item (whether the item itself or one of its single pattern nodes) has changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefStitchLengthGroupProperties>> TableItemChanged
        {
            add
            {
                this.tableItemChangedEvent.Add(value);
            }

            remove
            {
                this.tableItemChangedEvent.Remove(value);
            }
        }

        /// <summary>
        /// Occurs when a node has been moved, added or removed from the collection.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeStitchLengthGroup>> NodesCollectionChanged
        {
            add
            {
                this.collectionChangedEvent.Add(value);
            }

            remove
            {
                this.collectionChangedEvent.Remove(value);
            }
        }

        /// <summary>
        /// Gets the kind of the table.
        /// </summary>
        /// <value>The kind of the table.</value>
        public override TableKind Kind
        {
            get
            {
                return TableKind.StitchLengthGroup;
            }
        }

        /// <summary>
        /// Gets a value indicating whether only the table item defines the value or if it is necessary to check
        /// the parent tables to get information for the item.
        /// </summary>
        /// <value><c>true</c> if [is direct value]; otherwise, <c>false</c>.</value>
        public override bool IsDirectValue
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Gets the parent table of this table item reference.
        /// </summary>
        [CanBeNull]
        internal TableRefStitchLengthGroup Table
        {
            get
            {
                return (TableRefStitchLengthGroup)this.modifyParent;
            }
        }

        /// <summary>
        /// Returns a String that represents the current Object.
        /// </summary>
        /// <returns>A String that represents the current Object.</returns>
        public override string ToString()
        {
            return base.ToString() + " " + TranslationManager.GetTextByGID(mainNode.Description);
        }

        /// <summary>
        /// Notifies the table item that it will now belong to the given table parent.
        /// </summary>
        /// <param name="tableRefBase">Table that will hold the item after the change.
        /// If <see langword="null"/> is provided, the item will not have a parent afterwards.</param>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);

            foreach (KeyValuePair<Key16, TableItemRefNodeStitchLengthGroup> kvp in this.nodes)
            {
                // Nodes follow the item. When the item loses its table, they are detached from the
                // item too.
                kvp.Value.Relocate(tableRefBase != null ? this : null);
            }
        }

        /// <summary>
        /// Gets or sets the NPGK (NadelPositionsGruppenKode) index used for linked parameters.
        /// </summary>
        /// <value>The NPGK index.</value>
        public ushort NpgkIndex
        {
            get
            {
                return this.npgkIndex;
            }

            set
            {
                if (this.npgkIndex != value)
                {
                    // The undo task is recorded before the field changes, so it captures the old
                    // value.
                    this.AddTransactionTask(this.npgkIndex, value, TableItemRefStitchLengthGroupProperties.NpgkIndex);
                    this.npgkIndex = value;
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefStitchLengthGroupProperties.NpgkIndex);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Gets an enumerable to iterate through all existing nodes.
        /// </summary>
        /// <value>The nodes.</value>
        public IEnumerable<ITableItemRefNodeStitchLengthGroup> Nodes
        {
            get
            {
                // The main node is always yielded first, followed by the pattern nodes in
                // dictionary order.
                yield return this.mainNode;

                foreach (TableItemRefNodeStitchLengthGroup node in this.nodes.Values)
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Gets the main node of this item.
        /// </summary>
        /// <value>The main node.</value>
        public ITableItemRefNodeStitchLengthGroup MainNode
        {
            get
            {
                return this.mainNode;
            }
        }

        /// <summary>
        /// Creates a new node for a single pattern.
        /// </summary>
        /// <param name="singlePatternKey">The single pattern key.</param>
        /// <returns>If there is already a node for this single pattern null is returned, otherwise a new node.</returns>
        public ITableItemRefNodeStitchLengthGroup CreateNode(Key16 singlePatternKey)
        {
            // The new node has no parent, so it takes part in change handling only after AddNode.
            // The null return described in the summary never happens here, because no duplicate
            // check is done.
            return new TableItemRefNodeStitchLengthGroup(null, singlePatternKey);
        }

        /// <summary>
        /// Creates a new node for a single pattern.
        /// </summary>
        /// <param name="singlePattern">Single pattern existing in the project. This parameter will only be used for
        /// the key. Only the key will be used in a flatted component (and will be validated).</param>
        /// <returns>If there is already a node for this single pattern null is returned, otherwise a new node.</returns>
        public ITableItemRefNodeStitchLengthGroup CreateNode(ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeStitchLengthGroup(null, singlePattern.Key);
        }

        /// <summary>
        /// Adds an already created node.
        /// </summary>
        /// <param name="node">Node to add.</param>
        public void AddNode(ITableItemRefNodeStitchLengthGroup node)
        {
            // The duplicate check runs before the lock and before the type test, so a duplicate
            // key throws even for a node of another implementing type. A node of another type that
            // passes the check is ignored without any error.
            if (this.nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
            }

            if (node is TableItemRefNodeStitchLengthGroup nodeCheck)
            {
                // The node is attached to this item before it becomes reachable through the
                // dictionary.
                nodeCheck.Relocate(this);

                lock (this.nodes)
                {
                    // The undo task stores the node instance itself. Undo removes it again and
                    // redo adds the same instance back.
                    this.AddTransactionTask(null, nodeCheck, TableItemRefNodesChangeType.Added);
                    this.nodes.Add(nodeCheck.SinglePatternKey, nodeCheck);
                    this.modifyParent?.SetModified();
                }

                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, nodeCheck);

                // Modification messages are published only while IoStatus requests them. The
                // collection event above is raised in every case.
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
                }
            }
        }

        /// <summary>
        /// Removes a node.
        /// </summary>
        /// <param name="node">Node to remove.</param>
        public void RemoveNode(ITableItemRefNodeStitchLengthGroup node)
        {
            if (node is TableItemRefNodeStitchLengthGroup nodeCheck)
            {
                bool removed;
                lock (this.nodes)
                {
                    removed = this.nodes.Remove(nodeCheck.SinglePatternKey);
                }

                if (removed)
                {
                    // The transaction is recorded only after a successful removal. Removing a node
                    // that is not present is therefore a silent no-op and leaves no undo entry.
                    this.AddTransactionTask(nodeCheck, null, TableItemRefNodesChangeType.Removed);

                    nodeCheck.Relocate(null);
                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeCheck);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        // The message is built for the removed node. TableItem is set explicitly
                        // because the node has already been detached from this item.
                        EventAggregator.MultiPublish(new TableItemModifyMessage(nodeCheck) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Removes the node for the given single pattern.
        /// </summary>
        /// <param name="singlePattern">Single pattern whose node will be removed.</param>
        public void RemoveNode(ISinglePatternData singlePattern)
        {
            // The dictionary is looked up before the lock, and Remove is then checked again inside
            // it. Nothing is recorded or raised unless the removal actually took place.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLengthGroup node))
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
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Removes the node for the given single pattern key.
        /// </summary>
        /// <param name="singlePatternKey">Key of the single pattern whose node will be removed.</param>
        public void RemoveNode(Key16 singlePatternKey)
        {
            if (this.nodes.TryGetValue(singlePatternKey, out TableItemRefNodeStitchLengthGroup node))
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
        /// Removes the invalid nodes. A node is invalid when the single pattern for it does not exit anymore.
        /// </summary>
        /// <param name="existingSinglePatterns">Existing single patterns.</param>
        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            // Only the ushort part of each key is compared. Two Key16 values with the same Key are
            // therefore treated as the same pattern here.
            HashSet<ushort> nodeKeys = new HashSet<ushort>(existingSinglePatterns.Select(sp => sp.Key.Key));

            // The entries are copied to a list first because RemoveNode removes from the
            // dictionary during the loop.
            foreach (KeyValuePair<Key16, TableItemRefNodeStitchLengthGroup> node in this.nodes.ToList())
            {
                // A key of zero is never treated as invalid, so such a node stays even when no
                // single pattern has that key.
                if (node.Key.Key != 0 && !nodeKeys.Contains(node.Key.Key))
                {
                    this.RemoveNode(node.Value);
                }
            }
        }

        /// <summary>
        /// Gets the description for the node with the specified SinglePatternKey.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>
        /// The description.
        /// </returns>
        public string GetDescription(ISinglePatternData singlePattern)
        {
            // A node overrides the description only when its own Description is non-null.
            // Otherwise the main node's text is used.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLengthGroup node) && node.Description != null)
            {
                return node.Description;
            }

            return this.mainNode.Description;
        }

        /// <summary>
        /// Gets the np correction value for the node with the specified SinglePatternKey.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>
        /// The np correction value.
        /// </returns>
        public short GetNpCorrectionValue(ISinglePatternData singlePattern)
        {
            // Lookup order: single-pattern node value, then main node value, then an exception.
            // For example, a node with no NP value falls back to the main node's NP value.
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLengthGroup node))
            {
                if (node.NpCorrectionValue.HasValue)
                {
                    return node.NpCorrectionValue.Value;
                }
            }

            if (this.mainNode.NpCorrectionValue.HasValue)
            {
                return this.mainNode.NpCorrectionValue.Value;
            }

            // This is thrown only when neither the node nor the main node holds a value. Callers
            // comparing items, as IsEqualWithNodesInternal does, must expect it.
            throw new TableItemParameterItemValueException(this.Kind, nameof(TableItemRefNodeStitchLengthGroup.NpCorrectionValue));
        }

        /// <summary>
        /// Gets the mm correction value for the node with the specified SinglePatternKey.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>
        /// The mm correction value.
        /// </returns>
        public short GetMmCorrectionValue(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLengthGroup node))
            {
                if (node.MmCorrectionValue.HasValue)
                {
                    return node.MmCorrectionValue.Value;
                }
            }

            if (this.mainNode.MmCorrectionValue.HasValue)
            {
                return this.mainNode.MmCorrectionValue.Value;
            }

            throw new TableItemParameterItemValueException(this.Kind, nameof(TableItemRefNodeStitchLengthGroup.MmCorrectionValue));
        }

        /// <summary>
        /// Copies this item to the target item for all properties except the parent.
        /// If the target item is the same type <see cref="CopyTo(TableItemRefStitchLengthGroup, bool)"/> is used for better performance
        /// </summary>
        /// <param name="item">Target object where the data is copied.</param>
        /// <param name="withKey"><see langword="true"/> to overwrite the key too; <see langword="false"/> to keep the old key.</param>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // The cast throws InvalidCastException when item is a different item type.
            CopyTo((TableItemRefStitchLengthGroup)item, withKey);
        }

        /// <summary>
        /// Copies this item to the target item for all properties except the parent and the single pattern nodes.
        /// </summary>
        /// <param name="item">The target.</param>
        /// <param name="withKey">if set to <see langword="true" /> [with key].</param>
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            // A target of another type is ignored without error.
            if (!(item is TableItemRefStitchLengthGroup target))
            {
                return;
            }

            base.CopyTo(target, withKey);

            target.NpgkIndex = this.npgkIndex;

            this.MainNode.CopyTo(target.MainNode, true);
        }

        /// <summary>
        /// Copies this item to the target items for all properties except the parent.
        /// </summary>
        /// <param name="target">Target object where the data is copied.</param>
        /// <param name="withKey"><see langword="true"/> to overwrite the key too; <see langword="false"/> to keep the old key.</param>
        public void CopyTo(TableItemRefStitchLengthGroup target, bool withKey = false)
        {
            base.CopyTo(target, withKey);

            target.NpgkIndex = this.npgkIndex;

            this.MainNode.CopyTo(target.MainNode, true);

            // Existing target nodes are removed through RemoveNode, so each removal is recorded as
            // an undo task and raises a collection event. The list copy is needed because
            // RemoveNode changes the dictionary being enumerated.
            target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key));

            foreach (KeyValuePair<Key16, TableItemRefNodeStitchLengthGroup> kvp in this.nodes)
            {
                // A fresh node is created and filled for every source node, so the target never
                // shares node instances with this item. AddNode then relocates each node onto the
                // target.
                ITableItemRefNodeStitchLengthGroup newNode = target.CreateNode(kvp.Key);
                kvp.Value.CopyTo(newNode, true);
                target.AddNode(newNode);
            }
        }

        /// <summary>
        /// Compares the value of a single pattern node with this item and the node of the single pattern.
        /// </summary>
        /// <param name="other">The other item / node to compare with.</param>
        /// <param name="singlePatternData">The single pattern which is used to decide wich node to use as reference.</param>
        /// <returns>
        /// <see langword="true"/> when all values are identical.
        /// </returns>
        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return this.IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        /// <summary>
        /// Compares the value of a single pattern node with this item and the node of the single pattern. The description is ignored in the comparison.
        /// </summary>
        /// <param name="other">The other item / node to compare with.</param>
        /// <param name="singlePatternData">The single pattern which is used to decide wich node to use as reference.</param>
        /// <returns>
        /// <see langword="true" /> when all values are equal besides the description.
        /// </returns>
        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return this.IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        /// <summary>
        /// Compares this item with a second item for all values except the parent and the nodes of the <see cref="TableItemRefStitchLengthGroup"/>.
        /// </summary>
        /// <param name="other">The second object.</param>
        /// <returns><see langword="true"/> when all values except the parent and the nodes are identical.</returns>
        public override bool IsEqual(ITableItemRefBase other)
        {
            if (!(other is TableItemRefStitchLengthGroup item))
            {
                return false;
            }

            // Only the main node is compared. NpgkIndex, the single-pattern nodes and the
            // base-class values do not affect the result.
            if (TableItemCompareExtension.CompareDescriptions(item.MainNode.Description, this.MainNode.Description) &&
                item.MainNode.NpCorrectionValue == this.MainNode.NpCorrectionValue &&
                item.MainNode.MmCorrectionValue == this.MainNode.MmCorrectionValue)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Fires the <see cref="TableItemChanged"/> event.
        /// </summary>
        /// <param name="property">Property that has changed.</param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // The base property is mapped to this item's enum by member name. A base member with
            // no same-named entry makes Enum.Parse throw.
            this.FireTableItemChangedEvent((TableItemRefStitchLengthGroupProperties)Enum.Parse(typeof(TableItemRefStitchLengthGroupProperties), property.ToString()));
        }

        /// <summary>
        /// Fires the <see cref="TableItemChanged"/> event.
        /// </summary>
        /// <param name="property">Property that has changed.</param>
        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            this.FireTableItemChangedEvent((TableItemRefStitchLengthGroupProperties)Enum.Parse(typeof(TableItemRefStitchLengthGroupProperties), property.ToString()));
        }

        /// <summary>
        /// Fires the <see cref="TableItemChanged"/> event.
        /// </summary>
        /// <param name="property">Property that has changed.</param>
        private void FireTableItemChangedEvent(TableItemRefStitchLengthGroupProperties property)
        {
            this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefStitchLengthGroupProperties>(property));

            // Application-wide messages are suppressed for bare items and during loading or
            // cloning. Local subscribers are still notified.
            if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                // When the item has no table, a null presenter is passed.
                EventAggregator.Publish(new Messages.ParameterTableChangedMessage((PatternProject.PatternProjectData)this.Table?.Presenter, this));
            }
        }

        /// <summary>
        /// Fires the <see cref="NodesCollectionChanged"/> event.
        /// </summary>
        /// <param name="type">Type of change.</param>
        /// <param name="node">Node which has been added or removed.</param>
        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeStitchLengthGroup node)
        {
            this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeStitchLengthGroup>(type, node));

            if (!this.IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new Messages.ParameterTableChangedMessage((PatternProject.PatternProjectData)this.Table?.Presenter, this));
            }
        }

        /// <summary>
        /// Compares the value of a single pattern node with this item and the node of the single pattern.
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="singlePatternData">The single pattern data.</param>
        /// <param name="withDescription">if set to <see langword="true" /> [with description].</param>
        /// <returns>
        /// <see langword="true" /> when all values are identical.
        /// </returns>
        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
        {
            if (!(other is TableItemRefStitchLengthGroup item))
            {
                return false;
            }

            bool descriptionIsEqual = true;
            if (withDescription)
            {
                // Effective descriptions are compared, meaning the node override if present,
                // otherwise the main node.
                descriptionIsEqual = TableItemCompareExtension.CompareDescriptions(item.GetDescription(singlePatternData), this.GetDescription(singlePatternData));
            }

            if (descriptionIsEqual &&
                item.GetNpCorrectionValue(singlePatternData) == this.GetNpCorrectionValue(singlePatternData) &&
                item.GetMmCorrectionValue(singlePatternData) == this.GetMmCorrectionValue(singlePatternData))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Processes a data task.
        /// </summary>
        /// <param name="dataTaskRef">Data task to process.</param>
        /// <param name="processType">Type of the process.</param>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefStitchLengthGroupProperties itemProperty)
            {
                switch (itemProperty)
                {
                    case TableItemRefStitchLengthGroupProperties.NpgkIndex:
                        // The task's values are applied through the property setter, so the replay
                        // records a transaction, raises events and marks the parent modified like
                        // a user edit.
                        this.NpgkIndex = (ushort)(processType == ProcessType.Undo ? dataTaskRef.CastDataTaskRef<ushort>().OldValue : dataTaskRef.CastDataTaskRef<ushort>().NewValue);
                        break;
                    default:
                        // Any property of this item other than NpgkIndex is rejected.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is TableItemRefNodesChangeType nodeProperty)
            {
                switch (nodeProperty)
                {
                    case TableItemRefNodesChangeType.Added:
                        // Tasks with a null node are skipped and leave the collection unchanged.
                        if (dataTaskRef.CastDataTaskRef<TableItemRefNodeStitchLengthGroup>().NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.RemoveNode(dataTaskRef.CastDataTaskRef<TableItemRefNodeStitchLengthGroup>().NewValue);
                            }
                            else
                            {
                                this.AddNode(dataTaskRef.CastDataTaskRef<TableItemRefNodeStitchLengthGroup>().NewValue);
                            }
                        }

                        break;
                    case TableItemRefNodesChangeType.Removed:
                        if (dataTaskRef.CastDataTaskRef<TableItemRefNodeStitchLengthGroup>().OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                // Undoing a removal re-adds the same node instance. If a node for
                                // that pattern already exists, AddNode throws.
                                this.AddNode(dataTaskRef.CastDataTaskRef<TableItemRefNodeStitchLengthGroup>().OldValue);
                            }
                            else
                            {
                                this.RemoveNode(dataTaskRef.CastDataTaskRef<TableItemRefNodeStitchLengthGroup>().OldValue);
                            }
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Writes this instance to an XML element.
        /// </summary>
        /// <param name="schema">Schema for the XML structure.</param>
        /// <param name="targetNode">XElement node to write to.</param>
        /// <returns>Target node itself or another new node.</returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            return this.Save(schema, targetNode, true);
        }

        /// <summary>
        /// Writes this instance to an XML element.
        /// </summary>
        /// <param name="schema">Schema for the XML structure.</param>
        /// <param name="targetNode">XElement node to write to.</param>
        /// <param name="isWithSubNodes">if set to <see langword="true"/> [is with sub nodes].</param>
        /// <returns>Target node itself or another new node.</returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // A version of -1 means the schema does not include this dataset, so nothing is
            // written and null is returned.
            int version = schema[StorageDataIdentifier.dataset279];
            if (version != -1)
            {
                // Version=1
                switch (version)
                {
                    case 1:
                        // The index is written only when non-zero. Load leaves the field at its
                        // default of 0 when the attribute is absent, so the value round-trips.
                        if (this.npgkIndex != 0)
                        {
                            targetNode.SetAttributeValue("t0", (int)this.npgkIndex);
                        }

                        // The main node is always written as "n0", and each single-pattern node as
                        // "n1". Load tells them apart only by these element kinds.
                        targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));

                        // When isWithSubNodes is false, only the main node and the base data are
                        // saved, and every per-pattern override is left out.
                        if (isWithSubNodes)
                        {
                            foreach (TableItemRefNodeStitchLengthGroup node in this.nodes.Values)
                            {
                                targetNode.Add(node.Save(schema, new YElement("n1")));
                            }
                        }

                        targetNode.Add(base.Save(schema, new YElement("pb")));

                        // The "v" attribute is written only when something else is present. An
                        // empty element would otherwise still count as having attributes.
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            targetNode.SetAttributeValue("v", version);
                        }

                        break;
                    default:
                        // A schema version this class cannot write is reported as an exception and
                        // is not skipped.
                        throw new System.Data.VersionNotFoundException(this.GetType().FullName + ": " + version.ToString());
                }

                // Returning null here signals that there is nothing to keep. Child elements alone,
                // without attributes, also produce null.
                if (!targetNode.HasAttributes)
                {
                    return null;
                }

                return targetNode;
            }

            return null;
        }

        /// <summary>
        /// Parses an XML element.
        /// </summary>
        /// <param name="node">Node to parse.</param>
        /// <returns>
        /// <see langword="true"/> if everything was ok in the given node; otherwise <see langword="false"/>.
        /// </returns>
        public override bool Load(YElement node)
        {
            int version = node.VersionAttribute();

            if (version == -1)
            {
                // A node without a version attribute is rejected as a wrong node, and loading
                // stops here.
                FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                return false;
            }

            switch (version)
            {
                // Version=1
                case 1:
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            // Known
                            case XmlKind.Version:
                            // other version: case YName.RefIdAttributeName: (no such attribute here)
                                break;
                            case XmlKind.t0:
                                // The value is parsed straight into the field, bypassing the
                                // setter, so loading records no undo task and raises no event. A
                                // bad value is reported, but loading continues.
                                if (!node.AttribIteratorValue(out this.npgkIndex))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, kind, FileReport.ErrorType.InvalidValue, false);
                                }

                                break;

                            // Unknown
                            default:
                                // Unknown attributes are ignored with a warning so that files with
                                // extra data still load.
                                FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    foreach (YElement element in node.Elements())
                    {
                        switch (element.XmlKind)
                        {
                            case XmlKind.n0:
                                if (!this.mainNode.Load(element))
                                {
                                    return false;
                                }

                                break;
                            case XmlKind.n1:
                                Key16 key;

                                // The pattern key of each node is read from the "t0" attribute of
                                // its element. A missing or unparsable key aborts the load.
                                if (!Key16.TryParse(element.Attribute("t0")?.Value, out key))
                                {
                                    return false;
                                }

                                // The node is created without a parent, and Load does not relocate
                                // it onto this item.
                                TableItemRefNodeStitchLengthGroup node1 = (TableItemRefNodeStitchLengthGroup)this.CreateNode(key);
                                if (!node1.Load(element))
                                {
                                    return false;
                                }

                                // Loading writes the dictionary directly, so no undo task, change
                                // event or modified flag is raised, and a repeated key in the file
                                // replaces the earlier node instead of throwing as AddNode would.
                                this.nodes[node1.SinglePatternKey] = node1;
                                break;
                            case XmlKind.pb:
                                if (!base.Load(element))
                                {
                                    return false;
                                }

                                break;

                            // Unknown
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;

                // Unsupported
                default:
                    // An unsupported version is reported, but true is still returned and the item
                    // keeps whatever state it had before.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }
    }
}
