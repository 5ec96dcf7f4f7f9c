/*
 * Holds one presser-foot-correction row of a parameter table. The row has an item type, an
 * optional index and a main node with default values, plus at most one override node per single
 * pattern, keyed by that pattern's Key16. Value lookups such as GetWPresserFootDownCorrectionNic32
 * try the pattern's node first, fall back to the main node, and throw when neither has a value.
 * Edits through the setters, AddNode and RemoveNode record a transaction task, mark the parent
 * table modified, raise an event and publish messages, and Process replays those tasks for undo
 * and redo. Save and Load write the item and its nodes to YElement trees and read them back, with
 * Load setting most fields directly rather than through that edit path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Linq.Extensions;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Messages;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// common class for a table item which is used on the pattern side. For instance sleeve is used on the right side and the left side of the pattern.
    /// { 273078E1-E6DE-4E82-8555-C24677330DC3 }
    /// </summary>
    internal class TableItemRefPresserFootCorrection :
        TableItemRefParameterBase,
        ITableItemRefPresserFootCorrection
    {
        #region Events

        /// <summary>
        /// Subscriptions are kept in tableItemChangedEvent. The private FireTableItemChangedEvent
        /// raises it both for this class's properties and for base-class properties mapped to this
        /// enum by name.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefPresserFootCorrectionProperties>> TableItemChanged
        {
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }
        /// <summary>
        /// Raised by FireCollectionChangedEvent after a per-pattern node has been added to or
        /// removed from the dictionary; the main node never triggers it.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodePresserFootCorrection>> NodesCollectionChanged
        {
            add => collectionChangedEvent.Add(value);
            remove => collectionChangedEvent.Remove(value);
        }

        #endregion Events

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TableItemRefPresserFootCorrection"/> class.
        /// </summary>
        /// <param name="modifyParent">The modify parent.</param>
        public TableItemRefPresserFootCorrection([CanBeNull] TableRefBase modifyParent)
            : base(modifyParent)
        {
            // The main node is bound to Key16.Empty and owned by this item from the start. It
            // lives in its own field, not in the nodes dictionary, so no RemoveNode call can take
            // it away.
            mainNode = new TableItemRefNodePresserFootCorrection(this, Key16.Empty);
            // The main node is filled before any lookup, because the Get...Nic32 methods throw
            // when the main node lacks a value and no pattern node supplies one.
            mainNode.InitDefaults();
        }

        #endregion Constructors

        #region ITableItemRefBase members

        /// <summary>
        /// Returns a new instance of <see cref="TableItemRefPresserFootCorrection"/>
        /// which  is the same as the current instance
        /// (PhxCloneable(TableItemRefPresserFootCorrection)).
        /// </summary>
        /// <returns>
        /// A new System.Object that is a copy of this instance.
        /// </returns>
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone has no parent table, so the modifyParent?.SetModified calls made while
            // copying into it do nothing.
            var item = new TableItemRefPresserFootCorrection(null);
            // withKey true also copies the key through the base CopyTo. The fresh clone has no
            // pattern nodes, so the clearing step in CopyTo removes nothing before the source
            // nodes are recreated.
            CopyTo(item, true);
            return item;
        }

        /// <summary>
        /// The Clone function which gives back the correct cloneable parameter.
        /// </summary>
        /// <returns>PhxCloneable Object</returns>
        public ITableItemRefPresserFootCorrection PhxClone()
        {
            // PhxCloneIntern in this class builds a TableItemRefPresserFootCorrection, so the cast
            // matches the object it returns.
            return (ITableItemRefPresserFootCorrection)PhxCloneIntern();
        }

        /// <summary>
        /// Gets the kind.
        /// </summary>
        /// <value>
        /// The kind.
        /// </value>
        public override TableKind Kind => TableKind.PresserFootCorrection;

        /// <summary>
        /// Null while the item has no parent table. It is used to reach the presenter passed in
        /// ParameterTableChangedMessage.
        /// </summary>
        [CanBeNull]
        internal TableRefPresserFootCorrection Table => (TableRefPresserFootCorrection)modifyParent;

        public override string ToString()
        {
            // The main node's Description is passed to TranslationManager.GetTextByGID as an id,
            // so the text follows the current language. Descriptions of pattern nodes play no part
            // here.
            return $"{base.ToString()} {TranslationManager.GetTextByGID(mainNode.Description)}";
        }

        #endregion ITableItemRefBase members

        #region Relocate

        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);
            // Pattern nodes point to this item while it belongs to a table and to null once it is
            // detached. The main node keeps its owner and is not touched.
            foreach (var node in nodes)
            {
                node.Value.Relocate(tableRefBase != null ? this : null);
            }
        }

        #endregion Relocate

        #region ITableItemRefCommon

        /// <summary>
        /// Determines whether the value is a direct value.
        /// If it is a direct value, the value is not stored in the parent.
        /// If it is not a direct value, the value is enabled to be flattened from the table hierarchy.
        /// </summary>
        public override bool IsDirectValue => itemType == TableItemPresserFootCorrectionType.Direct;

        #endregion ITableItemRefCommon

        #region  ITableItemRefPresserFootCorrection

        /// <summary>
        /// Gets or sets the type of the item.
        /// </summary>
        /// <value>
        /// The type of the item.
        /// </value>
        public TableItemPresserFootCorrectionType ItemType
        {
            get => itemType;

            set
            {
                // The guard keeps repeated assignments of an equal value from producing
                // transaction tasks, modified flags and events. This matters because CopyTo and
                // Process assign values that may already be in place.
                if (itemType != value)
                {
                    // The task is recorded with old and new values before the field changes, so
                    // Process can restore OldValue on undo and NewValue on redo.
                    this.AddTransactionTask(itemType, value, TableItemRefPresserFootCorrectionProperties.ItemType);
                    itemType = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefPresserFootCorrectionProperties.ItemType);
                    // Property changes always publish TableItemModifyMessage. Node changes publish
                    // it only when IoStatus.IsSendModificationToOutOfDate is set.
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Gets or sets the esci index the "blg" index.
        /// </summary>
        public ushort? EsciIndex
        {
            get => esciIndex;

            set
            {
                // The ushort? comparison is lifted: null equals null, while null against 0 counts
                // as a change, so clearing an index of 0 to null records a task.
                if (esciIndex != value)
                {
                    this.AddTransactionTask(esciIndex, value, TableItemRefPresserFootCorrectionProperties.EsciIndex);
                    esciIndex = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefPresserFootCorrectionProperties.EsciIndex);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        #endregion  ITableItemRefPresserFootCorrection

        #region  ITableItemRefNodesProviderBase

        /// <summary>
        /// Gets the nodes.
        /// </summary>
        public IEnumerable<ITableItemRefNodePresserFootCorrection> Nodes
        {
            get
            {
                // Lazy iterator that yields the main node first, then the pattern nodes in
                // dictionary order. Adding or removing nodes while a caller is still enumerating
                // makes the dictionary enumerator throw InvalidOperationException.
                yield return mainNode;
                foreach (var node in nodes.Values)
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Gets the main node of this item. An item is always existing, a node is only used
        /// if different values shall be set for a special single pattern.
        /// </summary>
        public ITableItemRefNodePresserFootCorrection MainNode => mainNode;

        /// <summary>
        /// Creates a new node but does not add this. Use AddNode to add this node to the item.
        /// </summary>
        /// <param name="singlePatternKey">
        /// The key of a single pattern to which this node shall be bounded.
        /// </param>
        /// <returns>
        /// The node which can be filled and then added to the item with "AddNode".
        /// </returns>
        public ITableItemRefNodePresserFootCorrection CreateNode(Key16 singlePatternKey)
        {
            // The node starts without an owner. Only AddNode relocates it to this item, so a node
            // that is created but never added stays outside the item and its transactions.
            return new TableItemRefNodePresserFootCorrection(null, singlePatternKey);
        }

        /// <summary>
        /// Creates a new node but does not add this. Use AddNode to add this node to the item.
        /// </summary>
        /// <param name="singlePattern">The single pattern to which this node shall be bounded.</param>
        /// <returns>The node which can be filled and then added to the item with "AddNode".</returns>
        public ITableItemRefNodePresserFootCorrection CreateNode(ISinglePatternData singlePattern)
        {
            // Same as the key overload, using singlePattern.Key; a null singlePattern throws
            // NullReferenceException.
            return new TableItemRefNodePresserFootCorrection(null, singlePattern.Key);
        }

        /// <summary>
        /// Adds a node. The node must have been created with "CreateNode"
        /// and need to be filled with the parameters before adding.
        /// Adding with the same node is possible after removing.
        /// Each node has a single pattern key which shall be unique.
        /// </summary>
        /// <param name="node">The node.</param>
        public void AddNode(ITableItemRefNodePresserFootCorrection node)
        {
            // The duplicate check runs before the type test. A key already in use therefore throws
            // ArgumentException even for a node of another implementation, while a node of another
            // implementation with a new key is ignored without error.
            if (nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each single pattern can have only one node", nameof(node));
            }

            if (node is TableItemRefNodePresserFootCorrection castedNode)
            {
                // Relocating first gives the node its owner before the transaction task and the
                // collection event expose it.
                castedNode.Relocate(this);
                // Adding and removing change the dictionary under a lock on the dictionary itself.
                lock (nodes)
                {
                    // The task holds the node instance as NewValue, so undoing this addition in
                    // Process removes it again by its SinglePatternKey.
                    this.AddTransactionTask(null, castedNode, TableItemRefNodesChangeType.Added);
                    nodes.Add(castedNode.SinglePatternKey, castedNode);
                    modifyParent?.SetModified();
                }

                // The event is raised after the lock is released, so handlers do not run while it
                // is held.
                FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, castedNode);

                // Publishing TableItemModifyMessage for node changes depends on this IoStatus
                // flag.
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
        public void RemoveNode(ITableItemRefNodePresserFootCorrection node)
        {
            if (node is TableItemRefNodePresserFootCorrection castedNode)
            {
                bool result;
                lock (nodes)
                {
                    // Removal goes by SinglePatternKey, and the task and event carry the instance
                    // passed in. When no node has that key, Remove returns false and nothing is
                    // recorded or raised.
                    result = nodes.Remove(castedNode.SinglePatternKey);
                }

                if (result)
                {
                    // Here the task is recorded after removal, with the node as OldValue, so undo
                    // in Process adds it back through AddNode.
                    this.AddTransactionTask(castedNode, null, TableItemRefNodesChangeType.Removed);
                    // Detaching clears the node's owner, which is why the message below sets
                    // TableItem to this item explicitly.
                    castedNode.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, castedNode);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(castedNode) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Removes the node.
        /// </summary>
        /// <param name="singlePattern">
        /// The single pattern which is connected with the node to be removed.
        /// </param>
        public void RemoveNode(ISinglePatternData singlePattern)
        {
            // The stored instance is looked up first so that it, not just the key, goes into the
            // task and the event. An unknown key does nothing.
            if (nodes.TryGetValue(singlePattern.Key, out var node))
            {
                bool result;
                lock (nodes)
                {
                    result = nodes.Remove(singlePattern.Key);
                }

                if (result)
                {
                    this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Removes the node.
        /// </summary>
        /// <param name="singlePatternKey">
        /// The single pattern key which is connected with the node to be removed.
        /// </param>
        public void RemoveNode(Key16 singlePatternKey)
        {
            // Same flow as the single-pattern overload, for callers that hold only the key, such
            // as CopyTo when it clears a target.
            if (nodes.TryGetValue(singlePatternKey, out var node))
            {
                bool result;
                lock (nodes)
                {
                    result = nodes.Remove(singlePatternKey);
                }

                if (result)
                {
                    this.AddTransactionTask(node, null, TableItemRefNodesChangeType.Removed);
                    node.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, node);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Removes all nodes for single patterns which do not exist (anymore).
        /// </summary>
        /// <param name="existingSinglePatterns">The existing single patterns.</param>
        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            // Only the numeric Key of each Key16 is compared. A null array throws
            // ArgumentNullException from Select.
            var lookUp = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();

            // remove node which does not exists for a valid single pattern. Corresponding to the main node , the key = 0 is no valid key
            foreach (var nodeKVP in nodes.ToList())
            {
                // Example: with existing patterns keyed 3 and 7 and nodes keyed 3 and 5, node 5 is
                // removed and node 3 stays. The loop runs over a ToList snapshot because
                // RemoveNode changes the dictionary during the loop.
                if (nodeKVP.Key.Key != 0 && !lookUp.Contains(nodeKVP.Key.Key))
                {
                    // Each removal goes through RemoveNode, so it is recorded as an undoable task
                    // and raises the collection event.
                    RemoveNode((ITableItemRefNodePresserFootCorrection)nodeKVP.Value);
                }
            }
        }

        #endregion  ITableItemRefNodesProviderBase

        #region Desription

        /// <summary>
        /// Gets the description for a single pattern.
        /// </summary>
        /// <param name="singlePattern">The single pattern which is connected with this item.</param>
        /// <returns>A description written in the language selected by CAD programm</returns>
        public string GetDescription(ISinglePatternData singlePattern)
        {
            // A pattern node whose Description is null falls back to the main node's text. A
            // pattern without a node uses the main node directly.
            if (nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.Description != null)
                {
                    return node.Description;
                }
            }

            return mainNode.Description;
        }

        #endregion Desription

        #region GetWPresserFootDownCorrectionNic32

        public short GetWPresserFootDownCorrectionNic32(ISinglePatternData singlePattern)
        {
            // Two-level lookup. If pattern A's node holds null here and the main node holds 5, the
            // result is 5; if A's node holds -2, the result is -2.
            if (nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.WPresserFootDownCorrectionNic32 is { } value)
                {
                    return value;
                }
            }

            if (mainNode.WPresserFootDownCorrectionNic32 is { } mainNodeValue)
            {
                return mainNodeValue;
            }

            // When neither level has a value, the method throws
            // TableItemParameterItemValueException, naming this table kind and the property.
            throw new TableItemParameterItemValueException(Kind, nameof(TableItemRefNodePresserFootCorrection.WPresserFootDownCorrectionNic32));
        }
        #endregion

        #region GetWPresserFootUpCorrectionNic32

        public short GetWPresserFootUpCorrectionNic32(ISinglePatternData singlePattern)
        {
            // Same lookup order as the down correction: first the pattern node, then the main
            // node, then the exception.
            if (nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.WPresserFootUpCorrectionNic32 is { } value)
                {
                    return value;
                }
            }

            if (mainNode.WPresserFootUpCorrectionNic32 is { } mainNodeValue)
            {
                return mainNodeValue;
            }

            throw new TableItemParameterItemValueException(Kind, nameof(TableItemRefNodePresserFootCorrection.WPresserFootUpCorrectionNic32));
        }
        #endregion

        #region GetEPresserFootDownCorrectionNic32

        public short GetEPresserFootDownCorrectionNic32(ISinglePatternData singlePattern)
        {
            // Same lookup order: first the pattern node, then the main node, then the exception.
            if (nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.EPresserFootDownCorrectionNic32 is { } value)
                {
                    return value;
                }
            }

            if (mainNode.EPresserFootDownCorrectionNic32 is { } mainNodeValue)
            {
                return mainNodeValue;
            }

            throw new TableItemParameterItemValueException(Kind, nameof(TableItemRefNodePresserFootCorrection.EPresserFootDownCorrectionNic32));
        }
        #endregion

        #region GetEPresserFootUpCorrectionNic32

        public short GetEPresserFootUpCorrectionNic32(ISinglePatternData singlePattern)
        {
            // Same lookup order: first the pattern node, then the main node, then the exception.
            if (nodes.TryGetValue(singlePattern.Key, out var node))
            {
                if (node.EPresserFootUpCorrectionNic32 is { } value)
                {
                    return value;
                }
            }

            if (mainNode.EPresserFootUpCorrectionNic32 is { } mainNodeValue)
            {
                return mainNodeValue;
            }

            throw new TableItemParameterItemValueException(Kind, nameof(TableItemRefNodePresserFootCorrection.EPresserFootUpCorrectionNic32));
        }
        #endregion

        #region ITableItemRefBase

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // Forwards to the typed CopyTo, which also replaces the target's pattern nodes. The
            // cast throws InvalidCastException if item is another kind of item.
            CopyTo((TableItemRefPresserFootCorrection)item, withKey);
        }

        public override bool CanCopyTo(ITableItemRefBase item)
        {
            if (!base.CanCopyTo(item))
            {
                return false;
            }
            // Besides the base checks, both items must share the same ItemType; for example, Index
            // can copy to Index but not to Direct.
            if (((TableItemRefPresserFootCorrection)item).ItemType != itemType)
            {
                return false;
            }

            return true;
        }

        /// <summary>Copies to the specified target but without the single pattern nodes.</summary>
        /// <param name="item">The target.</param>
        /// <param name="withKey">if set to <c>true</c> [with key].</param>
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            // An item of another kind is skipped without error.
            if (item is not TableItemRefPresserFootCorrection itemRef)
            {
                return;
            }

            // Copies the same fields as the typed CopyTo but leaves the target's pattern nodes as
            // they are.
            base.CopyTo(itemRef, withKey);
            itemRef.ItemType = itemType;
            itemRef.EsciIndex = esciIndex;
            // The main node is copied with its key flag set to true, whatever withKey is.
            MainNode.CopyTo(itemRef.MainNode, true);
        }
        /// <summary>
        /// The typesafe copy function.
        /// </summary>
        public void CopyTo(TableItemRefPresserFootCorrection target, bool withKey = false)
        {
            // Item type and index go through the target's setters, so values that change create
            // transaction tasks and events on the target.
            base.CopyTo(target, withKey);
            target.ItemType = itemType;
            target.EsciIndex = esciIndex;
            MainNode.CopyTo(target.MainNode, true);
            // The target's existing pattern nodes are removed first, each as its own undoable
            // task, so afterwards the target holds exactly the source's nodes. ToList takes a
            // snapshot because RemoveNode changes the dictionary.
            target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key));
            foreach (var n in nodes)
            {
                // New node instances are created with the source keys instead of sharing the
                // source nodes, so the two items do not hold the same node object.
                var n2 = target.CreateNode(n.Key);
                n.Value.CopyTo(n2, true);
                // AddNode throws on a key that is already present; the clearing step above empties
                // the target so that the source keys can be added.
                target.AddNode(n2);
            }
        }
        /// <summary>
        /// Compares the values in effect for one single pattern, descriptions included.
        /// </summary>
        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        /// <summary>
        /// Same comparison as IsEqualWithNodes, but descriptions are ignored.
        /// </summary>
        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        public override bool IsEqual(ITableItemRefBase other)
        {
            if (other is not TableItemRefPresserFootCorrection o)
            {
                return false;
            }

            // Only ItemType and the main node's four values and description are compared;
            // EsciIndex and pattern nodes take no part. The nullable values compare lifted, so two
            // nulls count as equal.
            return o.ItemType == ItemType
                   && o.MainNode.WPresserFootDownCorrectionNic32 == MainNode.WPresserFootDownCorrectionNic32
                   && o.MainNode.WPresserFootUpCorrectionNic32 == MainNode.WPresserFootUpCorrectionNic32
                   && o.MainNode.EPresserFootDownCorrectionNic32 == MainNode.EPresserFootDownCorrectionNic32
                   && o.MainNode.EPresserFootUpCorrectionNic32 == MainNode.EPresserFootUpCorrectionNic32
                   && o.MainNode.Description.CompareDescriptions(MainNode.Description);
        }
#endregion ITableItemRefBase

        #region TableItemRefBase

        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Base property values are mapped by name onto this class's enum. Enum.Parse throws
            // ArgumentException if a base name has no member of the same name here.
            FireTableItemChangedEvent((TableItemRefPresserFootCorrectionProperties)Enum.Parse(typeof(TableItemRefPresserFootCorrectionProperties), property.ToString()));
        }

        #endregion  TableItemRefBase

        #region TableItemRefParameterBase

        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            // Same name mapping, for properties of the parameter base class.
            FireTableItemChangedEvent((TableItemRefPresserFootCorrectionProperties)Enum.Parse(typeof(TableItemRefPresserFootCorrectionProperties), property.ToString()));
        }

        #endregion  TableItemRefParameterBase

        #region Private

        private void FireTableItemChangedEvent(TableItemRefPresserFootCorrectionProperties property)
        {
            // Subscribers of TableItemChanged always hear the change.
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefPresserFootCorrectionProperties>(property));
            // The table-level ParameterTableChangedMessage is skipped for bare items and during
            // loading or cloning. Without a parent table, the presenter passed is null.
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this));
            }
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodePresserFootCorrection node)
        {
            // Same two-step notification, for node additions and removals.
            collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodePresserFootCorrection>(type, node));
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this));
            }
        }

        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData,
            bool withDescription)
        {
            if (other is not TableItemRefPresserFootCorrection o)
            {
                return false;
            }

            var sameDescription = true;
            if (withDescription)
            {
                // The description comparison runs first when requested but joins the result only
                // at the end.
                sameDescription = o.GetDescription(singlePatternData).CompareDescriptions(GetDescription(singlePatternData));
            }

            // The getters can throw TableItemParameterItemValueException when neither level holds
            // a value, so this comparison can end in an exception rather than false. && stops at
            // the first difference, so later getters are not called.
            return o.ItemType == ItemType
                   && o.GetWPresserFootDownCorrectionNic32(singlePatternData) == GetWPresserFootDownCorrectionNic32(singlePatternData)
                   && o.GetWPresserFootUpCorrectionNic32(singlePatternData) == GetWPresserFootUpCorrectionNic32(singlePatternData)
                   && o.GetEPresserFootDownCorrectionNic32(singlePatternData) == GetEPresserFootDownCorrectionNic32(singlePatternData)
                   && o.GetEPresserFootUpCorrectionNic32(singlePatternData) == GetEPresserFootUpCorrectionNic32(singlePatternData)
                   && sameDescription;
        }

        #endregion

        #region IDataContractCommon

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Base first !
            base.Process(dataTaskRef, processType);

            // dataTaskRef.Property is matched by its enum type. Properties of any other type are
            // left to the base call above and fall through here without action.
            switch (dataTaskRef.Property)
            {
                case TableItemRefPresserFootCorrectionProperties parameterProperty:

                    switch (parameterProperty)
                    {
                        case TableItemRefPresserFootCorrectionProperties.ItemType:
                            // Undo restores OldValue and redo applies NewValue through the public
                            // setter, so its change path with tasks, events and messages runs
                            // again.
                            ItemType = processType == ProcessType.Undo
                                ? ((IDataTaskRef<TableItemPresserFootCorrectionType>)dataTaskRef).OldValue
                                : ((IDataTaskRef<TableItemPresserFootCorrectionType>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefPresserFootCorrectionProperties.EsciIndex:
                            EsciIndex = processType == ProcessType.Undo
                                ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue
                                : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                            break;
                        default:
                            // An unknown member of this enum throws ArgumentOutOfRangeException.
                            throw new ArgumentOutOfRangeException();
                    }

                    break;

                case TableItemRefNodesChangeType changeType:
                    switch (changeType)
                    {
                        case TableItemRefNodesChangeType.Added:
                            // A task whose node is null is ignored.
                            if (((IDataTaskRef<TableItemRefNodePresserFootCorrection>)dataTaskRef).NewValue != null)
                            {
                                if (processType == ProcessType.Undo)
                                {
                                    // Undoing an addition removes the node by its key. Redoing
                                    // adds it again, and AddNode throws if a node with that key
                                    // has been added in the meantime.
                                    RemoveNode(((IDataTaskRef<TableItemRefNodePresserFootCorrection>)dataTaskRef).NewValue);
                                }
                                else
                                {
                                    AddNode(((IDataTaskRef<TableItemRefNodePresserFootCorrection>)dataTaskRef).NewValue);
                                }
                            }
                            break;

                        case TableItemRefNodesChangeType.Removed:
                            if (((IDataTaskRef<TableItemRefNodePresserFootCorrection>)dataTaskRef).OldValue != null)
                            {
                                if (processType == ProcessType.Undo)
                                {
                                    // Undoing a removal adds the same node instance back, and
                                    // AddNode relocates it to this item.
                                    AddNode(((IDataTaskRef<TableItemRefNodePresserFootCorrection>)dataTaskRef).OldValue);
                                }
                                else
                                {
                                    RemoveNode(((IDataTaskRef<TableItemRefNodePresserFootCorrection>)dataTaskRef).OldValue);
                                }
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    break;
            }
        }

        /// <summary>
        /// Saves the data as an XML node at the target.
        /// </summary>
        /// <param name="schema">The storage identifier.</param>
        /// <param name="targetNode">The target node.</param>
        /// <returns>The target node.</returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Saves with the pattern nodes included.
            return Save(schema, targetNode, true);
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // schema
            int version = schema[StorageDataIdentifier.dataset293];

            // check and store
            if (version == -1)
            {
                // A version of -1 means the schema does not store this dataset, so nothing is
                // written and null is returned.
                return null;
            }

            switch (version)
            {
                // Default values are left out: the item type is written only when it differs from
                // the enum default, and the index only when it is set.
                case 1:
                    // Attributes
                    if (this.itemType != default(TableItemPresserFootCorrectionType))
                    {
                        targetNode.SetAttributeValue("t0", this.itemType);
                    }
                    if (this.esciIndex != null)
                    {
                        targetNode.SetAttributeValue("t1", this.esciIndex);
                    }

                    // Nodes
                    targetNode.Add(mainNode.Save(schema, new YElement("n0")));
                    // Pattern nodes are written only on request; Load reads each n1 element's
                    // pattern key from its t0 attribute.
                    if (isWithSubNodes)
                    {
                        foreach (var sub in nodes.Values)
                        {
                            targetNode.Add(sub.Save(schema, new YElement("n1")));
                        }
                    }

                    // Base save
                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version attribute is written only when something else was stored.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }

                    break;
                default:
                    // Any schema version other than 1 throws VersionNotFoundException carrying the
                    // type name and the version.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // Null comes back only when the element holds no attributes, which after the step
            // above means nothing at all was written.
            return !targetNode.HasAttributes ? null : targetNode;
        }

        /// <summary>
        /// Loads the data from an XML node.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>
        ///   <c>true</c> if load was successful; otherwise, <c>false</c>.
        /// </returns>
        public override bool Load(YElement node)
        {
            // A result of -1 marks a wrong node, which is reported and fails the load. Any other
            // unsupported version is reported, but the method still returns true with nothing
            // loaded.
            switch (node.VersionAttribute())
            {
                case 1:
                    {
                        foreach (var attrib in node.AttribIterator())
                        {
                            if (attrib.XmlKind == XmlKind.XmlAttribVersion)
                            {
                                continue;
                            }
                            else if (attrib.XmlKind == XmlKind.XmlAttribItemType)
                            {
                                // The value goes straight into the field, bypassing the setter, so
                                // this step records no task and raises no event. On a failed
                                // parse, Enum.TryParse leaves itemType at the default, which the
                                // defaults step below turns into Index.
                                if (!node.AttribIteratorValue(out string itemTypeString) || !Enum.TryParse<TableItemPresserFootCorrectionType>(itemTypeString, out itemType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                }
                            }
                            else if (attrib.XmlKind == XmlKind.XmlAttribEsciIndex)
                            {
                                if (!node.AttribIteratorValue(out string esciIndexString))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                }
                                else
                                {
                                    // An empty string clears the index. A non-number or a value
                                    // above 65535, such as "70000", is reported and leaves the
                                    // index unchanged.
                                    if (!string.IsNullOrEmpty(esciIndexString))
                                    {
                                        if (ushort.TryParse(esciIndexString, out var value))
                                        {
                                            esciIndex = value;
                                        }
                                        else
                                        {
                                            FileReportWriter.AddError(node.Name.LocalName, attrib, FileReport.ErrorType.InvalidValue, false);
                                        }
                                    }
                                    else
                                    {
                                        esciIndex = null;
                                    }
                                }
                            }
                            else
                            {
                                // Unknown attributes produce a warning and are otherwise ignored.
                                FileReportWriter.AddWarning(node.Name.LocalName, attrib, FileReport.WarningType.ValueIgnored);
                            }
                        }

                        foreach (var item in node.ElementIterator())
                        {
                            if (item.XmlKind == XmlKind.XmlElementN0)
                            {
                                // A failed main-node load returns false at once, and whatever was
                                // read before stays in place.
                                if (!mainNode.Load(item))
                                {
                                    return false;
                                }
                            }
                            else if (item.XmlKind == XmlKind.XmlElementN1)
                            {
                                // Each n1 element must carry a t0 attribute that parses as Key16;
                                // a missing or bad key fails the whole load.
                                if (!Key16.TryParse(item.Attribute("t0")?.Value, out var singlePatternKey))
                                {
                                    return false;
                                }

                                var pressureForceNode = (TableItemRefNodePresserFootCorrection)CreateNode(singlePatternKey);
                                if (!pressureForceNode.Load(item))
                                {
                                    return false;
                                }

                                // The indexer is used instead of AddNode. No task or event is
                                // produced, and a second n1 with the same key replaces the first
                                // instead of throwing.
                                nodes[pressureForceNode.SinglePatternKey] = pressureForceNode;
                            }
                            else if (item.XmlKind == XmlKind.XmlElementPb)
                            {
                                // The base class reads its own data from the pb element.
                                if (!base.Load(item))
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                // Unknown child elements produce a warning and are skipped.
                                FileReportWriter.AddWarning(node.Name.LocalName, item.Name.LocalName, FileReport.WarningType.ValueIgnored);
                            }
                        }

                        // handle defaults
                        if (itemType == default(TableItemPresserFootCorrectionType))
                        {
                            // Save leaves out the default item type, so an item saved with it
                            // reloads as Index. Unlike the field writes above, this assignment
                            // goes through the setter and runs its change path.
                            ItemType = TableItemPresserFootCorrectionType.Index;
                        }

                        break;
                    }
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                default:
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }

            return true;
        }

        #endregion  IDataContractCommon

        #region Data

        /// <summary>
        /// Storage for TableItemChanged subscribers.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        /// <summary>
        /// Storage for NodesCollectionChanged subscribers.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();

        /// <summary>
        /// Holds the values used for every single pattern that has no override. It is never part of
        /// the nodes dictionary.
        /// </summary>
        private readonly TableItemRefNodePresserFootCorrection mainNode;
        /// <summary>
        /// Per-pattern overrides keyed by single pattern key, at most one per key as AddNode
        /// checks. The dictionary also serves as the lock object for adding and removing.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodePresserFootCorrection> nodes = new Dictionary<Key16, TableItemRefNodePresserFootCorrection>();
        /// <summary>
        /// Starts at the enum default, which Load replaces with Index.
        /// </summary>
        private TableItemPresserFootCorrectionType itemType;
        /// <summary>
        /// Null means no index is set; Save then leaves out the t1 attribute.
        /// </summary>
        private ushort? esciIndex;

        #endregion Data
    }
}
