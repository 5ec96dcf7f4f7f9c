using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// One ydi item of a parameter table
    /// </summary>
    internal class TableItemRefYpi : TableItemRefParameterBase, ITableItemRefYpi
    {
        /// <summary>
        /// The event fired on TableItemRef changed
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        /// <summary>
        /// The event fired on TableItemRef collection changed
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();

        /// <summary>
        /// The Main-Node of the TableItem
        /// </summary>
        private readonly TableItemRefNodeYpi mainNode;

        /// <summary>
        /// The index for ypi-table-compare
        /// </summary>
        private ushort? ypiIndex;

        /// <summary>
        /// Dictionary with the singlePattern nodes for the single pattern specific tableItem values
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeYpi> nodes = new Dictionary<Key16, TableItemRefNodeYpi>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRefYpi"/> class. 
        /// </summary>
        /// <param name="modifyParent">The modify parent.</param>
        public TableItemRefYpi(TableRefBase modifyParent) : base(modifyParent)
        {
            // The main node holds the defaults for every single pattern, so it takes the empty key
            // and gets its defaults at once. The getters fall back to these values when a
            // sub-pattern node has none.
            mainNode = new TableItemRefNodeYpi(this, Key16.Empty);
            mainNode.InitDefaults();
        }

        /// <summary>Creates a full, semi-deep copy of this class and its subclasses.</summary>
        /// <returns>A full, semi-deep copy of this class and its subclasses.</returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone starts with no parent table, so it is not attached anywhere. CopyTo with
            // true also copies the key, so the clone matches this item by key.
            TableItemRefYpi clone = new TableItemRefYpi(null);
            CopyTo(clone, true);

            return clone;
        }

        /// <summary>Creates a full, semi-deep copy of this class and its subclasses.</summary>
        /// <returns>A full, semi-deep copy of this class and its subclasses.</returns>
        public new ITableItemRefYpi PhxClone()
        {
            return (ITableItemRefYpi)PhxCloneIntern();
        }

        /// <summary>
        /// This event is fired if the table item was changed
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefYpiProperties>> TableItemChanged
        {
            add => this.tableItemChangedEvent.Add(value);
            remove => this.tableItemChangedEvent.Remove(value);
        }

        /// <summary>
        /// Occurs when the nodes collection has changed.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYpi>> NodesCollectionChanged
        {
            add => this.collectionChangedEvent.Add(value);
            remove => this.collectionChangedEvent.Remove(value);
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return base.ToString() + " " + TranslationManager.GetTextByGID(mainNode.Description);
        }

        /// <summary>
        /// Relocate the item
        /// </summary>
        /// <param name="tableRefBase">the new parent table</param>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);

            // Only the sub-pattern nodes are moved here. When the item is detached from its table
            // (null), the nodes are detached from the item too.
            foreach (KeyValuePair<Key16, TableItemRefNodeYpi> node in nodes)
            {
                node.Value.Relocate(tableRefBase != null ? this : null);
            }
        }

        /// <inheritdoc/>
        public override TableKind Kind => TableKind.Ypi;

        /// <summary>
        /// Gets the parent table
        /// </summary>
        [CanBeNull]
        internal TableRefYpi Table => (TableRefYpi)this.modifyParent;

        /// <summary>
        /// Gets a value indicating whether this instance is direct value.
        /// </summary>
        public override bool IsDirectValue => false;

        /// <summary>
        /// Gets a value indicating whether [is item old-Q from older version]. <see langword="True" /> if the IsYd property is Q and version of file is lower than version "2"; otherwise, <see langword="false" />.
        /// </summary>
        [XmlIgnore]
        internal bool IsItemOldQFromOlderVersion { get; private set; }

        /// <summary>
        /// Gets or sets the index for ypi.
        /// </summary>
        public ushort? YpiIndex
        {
            get => this.ypiIndex;
            set
            {
                // Nothing happens when the value is equal, so setting the same index adds no undo
                // task, marks nothing modified and raises no event.
                if (this.ypiIndex != value)
                {
                    // Create a new task for the transaction
                    this.AddTransactionTask(this.ypiIndex, value, TableItemRefYpiProperties.YpiIndex);
                    // The undo task takes the old value before the field is overwritten, so undo
                    // can restore it.
                    this.ypiIndex = value;
                    
                    this.modifyParent?.SetModified();
                    this.FireTableItemChangedEvent(TableItemRefYpiProperties.YpiIndex);

                    // In this case don not ignore fire event for single pattern depending changes.
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Gets the nodes.
        /// </summary>
        /// <value>The nodes.</value>
        public IEnumerable<ITableItemRefNodeYpi> Nodes
        {
            get
            {
                // The main node always comes first, followed by the sub-pattern nodes in
                // dictionary order.
                yield return this.mainNode;

                foreach (var node in this.nodes.Values)
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Gets the main node.
        /// </summary>
        /// <value>the main node</value>
        public ITableItemRefNodeYpi MainNode => this.mainNode;

        /// <summary>Creates a new TableItemNode.</summary>
        /// <param name="singlePatternKey">The (non-unique) key of the single pattern this node is intended for.</param>
        /// <returns>A new TableItemNode.</returns>
        public ITableItemRefNodeYpi CreateNode(Key16 singlePatternKey)
        {
            // The node has no owner yet. AddNode attaches it to this item.
            return new TableItemRefNodeYpi(null, singlePatternKey);
        }

        /// <summary>
        /// Creates a new Node.
        ///</summary>.
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>A new TableItemNode.</returns>
        public ITableItemRefNodeYpi CreateNode(ISinglePatternData singlePattern)
        {
            // The node is keyed by the single pattern's key. It is not added to this item.
            return new TableItemRefNodeYpi(null, singlePattern.Key);
        }

        /// <summary>
        /// Adds a new node (for the specific PatternNumber in TableItemNode).
        /// </summary>
        /// <param name="node">The node to be added.</param>
        /// <exception cref="System.ArgumentException">Each singlePattern can have only one node - node</exception>
        public void AddNode(ITableItemRefNodeYpi node)
        {
            // A second node for the same single pattern is rejected before anything changes, so no
            // undo task or event is produced.
            if (this.nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
            }

            // Nodes of any other ITableItemRefNodeYpi implementation are ignored without error.
            if (node is TableItemRefNodeYpi nodeYpi)
            {
                // The node is attached to this item before it enters the dictionary.
                nodeYpi.Relocate(this);

                // The undo task and the insert happen under the same lock, so the recorded task
                // and the stored node stay paired.
                lock (this.nodes)
                {
                    // Create a new task for the transaction
                    this.AddTransactionTask(null, nodeYpi, TableItemRefNodesChangeType.Added);
                    this.nodes.Add(nodeYpi.SinglePatternKey, nodeYpi);

                    this.modifyParent?.SetModified();
                }

                // Events are raised outside the lock, so handlers that call back into this item
                // cannot block on it.
                this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, nodeYpi);
                
                // The modification message goes out only when the I/O state asks for it.
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
                }
            }
        }

        /// <summary>
        /// Removes the node.
        /// </summary>
        /// <param name="node">The node.</param>
        public void RemoveNode(ITableItemRefNodeYpi node)
        {
            // Nodes of other implementations are ignored. Removal is by the node's key, so any
            // stored node with that key is removed.
            if (node is TableItemRefNodeYpi nodeYpi)
            {
                bool isNodeRemoved;
                lock (this.nodes)
                {
                    isNodeRemoved = this.nodes.Remove(nodeYpi.SinglePatternKey);
                }

                // An undo task, detach and events follow only if a node was actually removed.
                // Removing an unknown key has no effect.
                if (isNodeRemoved)
                {
                    // Create a new task for the transaction
                    this.AddTransactionTask(nodeYpi, null, TableItemRefNodesChangeType.Removed);
                    // The node is detached after the undo task is recorded, so undo can add the
                    // same instance back.
                    nodeYpi.Relocate(null);

                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, nodeYpi);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        // The node is already detached, so the message names this item explicitly.
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node)
                            { TableItem = this });
                    }
                }
            }
        }
        
        /// <summary>
        /// Removes the node.
        /// </summary>
        /// <param name="singlePattern">The singlePattern.</param>
        public void RemoveNode(ISinglePatternData singlePattern)
        {
            // The stored instance is looked up first, so the undo task and events carry the
            // removed node, not a caller's copy.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node))
            {
                bool isNodeRemoved;
                lock (this.nodes)
                {
                    isNodeRemoved = this.nodes.Remove(singlePattern.Key);
                }

                if (isNodeRemoved)
                {
                    // Create a new task for the transaction
                    this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);

                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node)
                            { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Removes the node.
        /// </summary>
        /// <param name="singlePatternKey">The singlePatternKey key.</param>
        public void RemoveNode(Key16 singlePatternKey)
        {
            // A key with no node does nothing. Otherwise this works like the other RemoveNode
            // overloads.
            if (this.nodes.TryGetValue(singlePatternKey, out var node))
            {
                bool isNodeRemoved;
                lock (this.nodes)
                {
                    isNodeRemoved = this.nodes.Remove(singlePatternKey);
                }

                if (isNodeRemoved)
                {
                    // Create a new task for the transaction
                    this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);

                    this.modifyParent?.SetModified();
                    this.FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node)
                            { TableItem = this });
                    }
                }
            }
        }

        /// <inheritdoc/>
        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            // Keys are compared by their raw Key value. Nodes with raw key 0 are always kept.
            var singlePatternKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
            // A snapshot is taken because RemoveNode changes the dictionary during the loop.
            var nodesToRemove = this.nodes.ToList();
            foreach (var keyValuePair in nodesToRemove)
            {
                if (keyValuePair.Key.Key != 0 && !singlePatternKeys.Contains(keyValuePair.Key.Key))
                {
                    // Removal goes through RemoveNode, so every dropped node adds an undo task and
                    // raises its events.
                    RemoveNode(keyValuePair.Value);
                }
            }
        }

        /// <summary>
        /// Gets the description for a single pattern.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>the description</returns>
        public string GetDescription(ISinglePatternData singlePattern)
        {
            // A sub-pattern node's value is used only when it is set. A null value falls back to
            // the main node.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.Description != null)
            {
                return node.Description;
            }

            return this.mainNode.Description;
        }

        /// <summary>
        /// Gets the engaging width of the axis tool at the left side.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>
        /// the engaging width
        /// </returns>
        public short GetEngagingWidthLeft(ISinglePatternData singlePattern)
        {
            // Lookup order: the sub-pattern node's value, then the main node's value. If both are
            // null, an exception is thrown.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.EngagingWidthLeft != null)
            {
                return node.EngagingWidthLeft.Value;
            }

            if (this.mainNode.EngagingWidthLeft != null)
            {
                return this.mainNode.EngagingWidthLeft.Value;
            }

            // This is reached only when the main node also has no value.
            throw new TableItemParameterItemValueException(this.Kind, "EngagingWidthLeft");
        }

        /// <summary>
        /// Gets the engaging width of the axis tool at the right side.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>
        /// the engaging width
        /// </returns>
        public short GetEngagingWidthRight(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.EngagingWidthRight != null)
            {
                return node.EngagingWidthRight.Value;
            }

            if (this.mainNode.EngagingWidthRight != null)
            {
                return this.mainNode.EngagingWidthRight.Value;
            }

            // This is reached only when neither node has a right engaging width.
            throw new TableItemParameterItemValueException(this.Kind, "EngagingWidthRight");
        }

        /// <summary>
        /// Gets the height offset left.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>
        /// the height offset left
        /// </returns>
        public sbyte GetHeightOffsetToLeft(ISinglePatternData singlePattern)
        {
            // The height offsets are sbyte and use the same fallback as the widths.
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.HeightOffsetToLeft != null)
            {
                return node.HeightOffsetToLeft.Value;
            }

            if (this.mainNode.HeightOffsetToLeft != null)
            {
                return this.mainNode.HeightOffsetToLeft.Value;
            }

            throw new TableItemParameterItemValueException(this.Kind, "HeightOffsetToLeft");
        }

        /// <summary>
        /// Gets the height offset to right.
        /// </summary>
        /// <param name="singlePattern">The single pattern.</param>
        /// <returns>
        /// the height offset to right
        /// </returns>
        public sbyte GetHeightOffsetToRight(ISinglePatternData singlePattern)
        {
            if (this.nodes.TryGetValue(singlePattern.Key, out var node) && node.HeightOffsetToRight != null)
            {
                return node.HeightOffsetToRight.Value;
            }

            if (this.mainNode.HeightOffsetToRight != null)
            {
                return this.mainNode.HeightOffsetToRight.Value;
            }

            // This is reached only when neither node has a right height offset.
            throw new TableItemParameterItemValueException(this.Kind, "HeightOffsetToRight");
        }

        /// <summary>Copies all properties and SubNode to the target object.</summary>
        /// <param name="item">The target object.</param>
        /// <param name="withKey">If set to <see langword="true" />, the Key is copied as well.</param>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // A target that is not a TableItemRefYpi throws InvalidCastException here.
            this.CopyTo((TableItemRefYpi)item, withKey);
        }

        /// <inheritdoc />
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            // Unlike CopyTo, a target of another type is skipped without error.
            if (!(item is TableItemRefYpi clone))
            {
                return;
            }

            base.CopyTo(clone, withKey);

            // This goes through the setter, so it adds an undo task on the target when the index
            // differs.
            clone.YpiIndex = this.ypiIndex;
            // The main node is copied, but the target keeps its own sub-pattern nodes.
            this.MainNode.CopyTo(clone.MainNode, true);
        }

        /// <summary>Copies all properties and SubNode to the target object.</summary>
        /// <param name="target">The target object.</param>
        /// <param name="withKey">If set to <see langword="true" />, the Key is copied as well.</param>
        public void CopyTo(TableItemRefYpi target, bool withKey = false)
        {
            base.CopyTo(target, withKey);

            target.YpiIndex = this.ypiIndex;
            this.MainNode.CopyTo(target.MainNode, true);

            // All existing target nodes are removed first, using a snapshot because RemoveNode
            // changes the dictionary. Each removal is recorded for undo.
            target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key));
            foreach (var node in this.nodes)
            {
                // Fresh nodes are created, so source and target never share a node instance.
                var nodeYpi = target.CreateNode(node.Key);
                node.Value.CopyTo(nodeYpi, true);
                // AddNode attaches each copy to the target and records the addition.
                target.AddNode(nodeYpi);
            }
        }

        /// <summary>Determines whether the specified object is equal to the current object.</summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>
        /// <see langword="true" /> if the specified object is equal to the current object; otherwise,
        /// <see langword="false" />.</returns>
        public override bool IsEqual(ITableItemRefBase other)
        {
            // Any other item type compares unequal.
            var otherYpi = other as TableItemRefYpi;
            if (otherYpi == null)
            {
                return false;
            }

            // Only the main node's four values and its description are compared. The sub-pattern
            // nodes and the index are not part of equality.
            return otherYpi.MainNode.EngagingWidthLeft == this.MainNode.EngagingWidthLeft
                && otherYpi.MainNode.EngagingWidthRight == this.MainNode.EngagingWidthRight
                && otherYpi.MainNode.HeightOffsetToLeft == this.MainNode.HeightOffsetToLeft
                && otherYpi.MainNode.HeightOffsetToRight == this.MainNode.HeightOffsetToRight
                && otherYpi.MainNode.Description.CompareDescriptions(this.MainNode.Description);
        }

        /// <summary>
        /// Fires the table item changed event.
        /// </summary>
        /// <param name="property">The changed property. If <see langword="null" />, all is changed.</param>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // The base enum value is mapped to this item's enum by member name. A name missing
            // from TableItemRefYpiProperties makes Enum.Parse throw.
            FireTableItemChangedEvent((TableItemRefYpiProperties)Enum.Parse(typeof(TableItemRefYpiProperties), property.ToString()));
        }

        /// <summary>
        /// Fires a TableItemChanged event
        /// </summary>
        /// <param name="property">the propety value as enum</param>
        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            FireTableItemChangedEvent((TableItemRefYpiProperties)Enum.Parse(typeof(TableItemRefYpiProperties), property.ToString()));
        }

        /// <summary>
        /// Fires the specified event.
        /// </summary>
        /// <param name="property">The changed property. If <see langword="null" />, all is changed.</param>
        private void FireTableItemChangedEvent(TableItemRefYpiProperties property)
        {
            // Local subscribers are always notified, even during loading or cloning. Only the
            // message below is suppressed.
            this.tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefYpiProperties>(property));

            // Mega Hack: Do not send this message during reading the project or during cloning, because we cannot suppress this message
            if(this.IsBare || IoStatus.IsLoadingOrCloningActive)
            {
                return;
            }
            
            EventAggregator.Publish(
                new ParameterTableChangedMessage(this.Table?.Presenter as PatternProjectData, this));
        }

        /// <summary>
        /// Fires the collection changed event.
        /// </summary>
        /// <param name="type">The type of collection change.</param>
        /// <param name="node">The changed item.</param>
        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeYpi node)
        {
            // Like the item-changed path, local subscribers always get the collection event.
            this.collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeYpi>(type, node));
            
            // Mega Hack: Do not send this message during reading the project or during cloning, because we cannot suppress this message
            if(this.IsBare || IoStatus.IsLoadingOrCloningActive)
            {
                return;
            }
            
            EventAggregator.Publish(
                new ParameterTableChangedMessage(this.Table?.Presenter as PatternProjectData, this));
        }

        /// <summary>
        /// Processes the specified data.
        /// </summary>
        /// <param name="dataTaskRef">The data.</param>
        /// <param name="processType">Type of the process.</param>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class handles its own properties first. Only tasks of this item's kinds are
            // handled below.
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefYpiProperties tableItemRefYpiProperties)
            {
                switch (tableItemRefYpiProperties)
                {
                    case TableItemRefYpiProperties.YpiIndex:
                        // Freeze restores the old value (undo); any other process type applies the
                        // new value. Both go through the setter, so they add a task and raise
                        // events again.
                        this.YpiIndex = (processType == ProcessType.Undo) ? 
                            ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    default:
                        // Any other property of this enum has no undo handling here.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is TableItemRefNodesChangeType tableItemRefNodesChangeType)
            {
                switch (tableItemRefNodesChangeType)
                {
                    case TableItemRefNodesChangeType.Added:
                        // An added node is undone by removing it and redone by adding the same
                        // instance again.
                        if (((IDataTaskRef<TableItemRefNodeYpi>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.RemoveNode(((IDataTaskRef<TableItemRefNodeYpi>)dataTaskRef).NewValue);
                            }
                            else
                            {
                                this.AddNode(((IDataTaskRef<TableItemRefNodeYpi>)dataTaskRef).NewValue);
                            }
                        }
                        break;
                    case TableItemRefNodesChangeType.Removed:
                        // A removed node is undone by adding the stored instance back and redone
                        // by removing it.
                        if (((IDataTaskRef<TableItemRefNodeYpi>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.AddNode(((IDataTaskRef<TableItemRefNodeYpi>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                this.RemoveNode(((IDataTaskRef<TableItemRefNodeYpi>)dataTaskRef).OldValue);
                            }
                        }
                        break;
                    default:
                        // Only Added and Removed have undo handling.
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Saves the specific properties into the specified node with possibility to exclude nodes of single patterns
        /// </summary>
        /// <param name="schema">The version schema.</param>
        /// <param name="targetNode">The target node.</param>
        /// <returns>
        /// the saved node
        /// </returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The public save includes the sub-pattern nodes.
            return this.Save(schema, targetNode, true);
        }

        /// <summary>
        /// Saves the specific properties into the specified node
        /// </summary>
        /// <param name="schema">The version schema.</param>
        /// <param name="targetNode">The target node.</param>
        /// <param name="isWithSubNodes">If set to <c>true</c> [is with sub nodes].</param>
        /// <returns>
        /// the saved node
        /// </returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // -1 means the schema does not include this dataset, and nothing is written.
            int version = schema[StorageDataIdentifier.dataset050];
            
            if (version == -1)
            {
                return null;
            }

            switch (version)
            {
                case 4:
                    // A null index writes no t1 attribute. On load, a missing or empty t1 leaves
                    // the index null.
                    if (this.ypiIndex.HasValue)
                    {
                        targetNode.SetAttributeValue("t1", this.ypiIndex);
                    }

                    // The main node is always written as n0, before any n1 sub-pattern nodes.
                    targetNode.Add(this.mainNode.Save(schema, new YElement("n0")));
                    // When isWithSubNodes is false, only the defaults are saved and the
                    // per-pattern values are left out.
                    if (isWithSubNodes)
                    {
                        foreach (var node in this.nodes.Values)
                        {
                            targetNode.Add(node.Save(schema, new YElement("n1")));
                        }
                    }

                    targetNode.Add(base.Save(schema, new YElement("pb")));
                    // The version attribute is written only when something else was written, so an
                    // empty element stays empty.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                    break;
                default:
                    // Version 4 is the only version that can be written. Any other schema version
                    // throws.
                    throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            // An element with no attributes counts as nothing saved and returns null, even if it
            // has child elements.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// used only for saving old values
        /// </summary>
        private enum TableItemYdiTypeOfOldVersion
        {
            /// <summary>
            /// These names are used only to recognise t0 values from version 2 files. They are
            /// never stored.
            /// </summary>
            Undefined = 0,
            /// <summary>
            /// YD
            /// </summary>
            Yd,
            /// <summary>
            /// Ypi
            /// </summary>
            Index
        };

        /// <summary>
        /// Loads the specific properties from the node
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>true if the load was successful</returns>
        public override bool Load(YElement node)
        {
            // Versions 2, 3 and 4 can be read. -1 means the version attribute is missing or
            // unreadable.
            int version = node.VersionAttribute();

            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode);
                    // A missing version is a wrong node and stops the load.
                    return false;
                case 2:
                    for (XmlKind xml = node.AttribIteratorXmlKindFirst(); xml != XmlKind.None; xml = node.AttribIteratorXmlKindNext())
                    {
                        switch (xml)
                        {
                            case XmlKind.v:
                                break;
                            case XmlKind.t0:
                            {
                                if (!node.AttribIteratorValue(out string value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xml, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                // A known old t0 value is accepted and dropped.
                                if (Enum.TryParse(value, out TableItemYdiTypeOfOldVersion _))
                                {
                                    break;
                                }

                                // The old value Q is not stored itself. It only sets the flag for
                                // later handling.
                                if (value == "Q")
                                {
                                    this.IsItemOldQFromOlderVersion = true;
                                    break;
                                }

                                // Any other t0 value is reported as an error that does not allow
                                // continuing, but the loop goes on here.
                                FileReportWriter.AddError(node.Name.LocalName, xml, FileReport.ErrorType.InvalidValue, isFatal: true);
                                break;
                            }
                            case XmlKind.t1:
                            {
                                if (!node.AttribIteratorValue(out string value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xml, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    // An empty t1 clears the index. A value outside the ushort
                                    // range, or one that is not a number, is reported and leaves
                                    // the index unchanged.
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        if (!ushort.TryParse(value, out ushort result))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xml, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            this.ypiIndex = result;
                                        }
                                    }
                                    else
                                    {
                                        this.ypiIndex = null;
                                    }
                                }
                                break;
                            }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xml, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.n0:
                            {
                                // The load stops at the first child that fails. Values read before
                                // that point stay set.
                                if (!this.mainNode.Load(element))
                                {
                                    return false;
                                }
                                break;
                            }
                            case XmlKind.n1:
                            {
                                // The empty key is only a starting value. Loading the element sets
                                // the node's real single-pattern key.
                                var node1 = (TableItemRefNodeYpi) this.CreateNode(Key16.Empty);
                                if (!node1.Load(element))
                                {
                                    return false;
                                }

                                // The indexer bypasses AddNode, so loading records no undo task
                                // and raises no events. A repeated key keeps the last node read.
                                this.nodes[node1.SinglePatternKey] = node1;
                                break;
                            }
                            case XmlKind.pb:
                                if (!base.Load(element))
                                {
                                    return false;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                case 3:
                    for (XmlKind xml = node.AttribIteratorXmlKindFirst(); xml != XmlKind.None; xml = node.AttribIteratorXmlKindNext())
                    {
                        switch (xml)
                        {
                            case XmlKind.v:
                            // From version 3 on, t0 carries nothing and is skipped without a
                            // warning.
                            case XmlKind.t0:
                                break;
                            case XmlKind.t1:
                            {
                                if (!node.AttribIteratorValue(out string value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xml, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        if (!ushort.TryParse(value, out ushort result))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xml, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            this.ypiIndex = result;
                                        }
                                    }
                                    else
                                    {
                                        this.ypiIndex = null;
                                    }
                                }
                                break;
                            }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xml, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.n0:
                            {
                                if (!this.mainNode.Load(element))
                                {
                                    return false;
                                }
                                break;
                            }
                            case XmlKind.n1:
                            {
                                var node1 = (TableItemRefNodeYpi) this.CreateNode(Key16.Empty);
                                if (!node1.Load(element))
                                {
                                    return false;
                                }

                                this.nodes[node1.SinglePatternKey] = node1;
                                break;
                            }
                            case XmlKind.pb:
                                if (!base.Load(element))
                                {
                                    return false;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                case 4:
                    for (XmlKind xml = node.AttribIteratorXmlKindFirst(); xml != XmlKind.None; xml = node.AttribIteratorXmlKindNext())
                    {
                        switch (xml)
                        {
                            // In version 4, a t0 attribute is no longer expected and falls to the
                            // ignored-value warning.
                            case XmlKind.v:
                                break;
                            case XmlKind.t1:
                            {
                                if (!node.AttribIteratorValue(out string value))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xml, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        if (!ushort.TryParse(value, out ushort result))
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, xml, FileReport.ErrorType.InvalidValue);
                                        }
                                        else
                                        {
                                            this.ypiIndex = result;
                                        }
                                    }
                                    else
                                    {
                                        this.ypiIndex = null;
                                    }
                                }
                                break;
                            }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xml, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.n0:
                            {
                                if (!this.mainNode.Load(element))
                                {
                                    return false;
                                }
                                break;
                            }
                            case XmlKind.n1:
                            {
                                var node1 = (TableItemRefNodeYpi) this.CreateNode(Key16.Empty);
                                if (!node1.Load(element))
                                {
                                    return false;
                                }

                                this.nodes[node1.SinglePatternKey] = node1;
                                break;
                            }
                            case XmlKind.pb:
                                if (!base.Load(element))
                                {
                                    return false;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    break;
                default:
                    // An unsupported version is reported, but the method still returns true and
                    // loads nothing.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }
    }
}
