/*
 * Keeps one Sfo table item: two keys, a used flag, a main node of default parameter values, and
 * optional override nodes keyed by single pattern key. Property setters and node additions or
 * removals record a transaction task, mark the parent table modified, raise a weak event and
 * publish aggregator messages. Process replays those tasks for undo and redo through the same
 * setters and AddNode/RemoveNode. The per-pattern getters read the pattern's own node first and
 * fall back to the main node when that node is missing or its value is null. Save and Load write
 * and read a versioned element with attributes t0–t2 and child elements n0 (main node), n1 (one
 * per override node) and pb (base data).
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
    /// The main node lives outside the nodes dictionary. The dictionary holds at most one override
    /// node per single pattern key, so Nodes yields the main node plus any overrides.
    /// </summary>
    internal class TableItemRefSfo : TableItemRefParameterBase, ITableItemRefSfo
    {
        #region fields

        /// <summary>
        /// Normally changed through its setter, which also calls UpdateTableUsed. Load writes the
        /// field directly, so a loaded value records no transaction task and raises no event.
        /// </summary>
        private Key16 tableFournisseurIndexKey;
        /// <summary>
        /// Written as attribute t1 only when its Key is non-zero, so a zero key is simply absent
        /// from saved data.
        /// </summary>
        private Key16 fournisseurGroup;
        /// <summary>
        /// Readonly and created by the constructor with Key16.Empty, so copying overwrites its
        /// values instead of replacing it. Its values are the fallback for every per-pattern
        /// getter.
        /// </summary>
        private readonly TableItemRefNodeSfo mainNode;
        /// <summary>
        /// Keyed by SinglePatternKey. AddNode and RemoveNode lock the dictionary itself while
        /// changing it, but the lookups in the getters and in Nodes do not take the lock.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeSfo> nodes = new Dictionary<Key16, TableItemRefNodeSfo>();

        /// <summary>
        /// Backing stores for the two public events below; handlers are added and removed through
        /// WeakEvent and raised only by the private Fire methods.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();

        /// <summary>
        /// Written as attribute t2 only when true.
        /// </summary>
        private bool isUsed;

        #endregion

        #region construktor

        /// <summary>
        /// modifyParent may be null, as PhxCloneIntern shows. Every SetModified call below uses ?.
        /// for that case.
        /// </summary>
        public TableItemRefSfo(TableRefBase modifyParent)
            : base(modifyParent)
        {
            // The main node gets this item as its parent right away, while nodes from CreateNode
            // start with a null parent until AddNode relocates them.
            mainNode = new TableItemRefNodeSfo(this, Key16.Empty);
            mainNode.InitDefaults();
        }

        #endregion

        #region phx clone

        /// <summary>
        /// Builds the clone with no parent table, so SetModified is skipped on the clone. It then
        /// copies keys, flags, main node and every override node with withKey set to true.
        /// </summary>
        public override ITableItemRefBase PhxCloneIntern()
        {
            var clone = new TableItemRefSfo(null);
            CopyTo(clone, true);
            return clone;
        }

        public ITableItemRefSfo PhxClone()
        {
            // The cast holds because PhxCloneIntern always builds a TableItemRefSfo.
            return (ITableItemRefSfo)PhxCloneIntern();
        }

        #endregion

        #region events

        public event EventHandler<EventArgs<TableItemRefSfoProperties>> TableItemChanged
        {
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }

        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeSfo>> NodesCollectionChanged
        {
            add => collectionChangedEvent.Add(value);
            remove => collectionChangedEvent.Remove(value);
        }

        #endregion

        #region properties

        public override TableKind Kind => TableKind.Sfo;

        /// <summary>
        /// Null when the item has no parent, such as a clone. The Fire methods below use Table?.
        /// for that reason.
        /// </summary>
        [CanBeNull]
        internal TableRefSfo Table => (TableRefSfo)modifyParent;

        #endregion

        #region methods

        public override string ToString()
        {
            // Appends the translated text of the main node's description, which is looked up as a
            // GID.
            return base.ToString() + " " + TranslationManager.GetTextByGID(mainNode.Description);
        }

        /// <summary>
        /// Only dictionary nodes are re-parented: they point at this item while it is attached to a
        /// table and at null when it is detached. The main node keeps this item as its parent.
        /// </summary>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);
            foreach (var nodesKvp in nodes)
            {
                nodesKvp.Value.Relocate(tableRefBase == null ? null : this);
            }
        }

        #endregion

        #region ITableItemRefSfo Members

        public override bool IsDirectValue => false;

        public Key16 TableFournisseurIndexKey
        {
            get => tableFournisseurIndexKey;
            set
            {
                // Only the Key values are compared, so assigning an equal key does nothing at all:
                // no task, no event, no message.
                if (tableFournisseurIndexKey.Key != value.Key)
                {
                    // The transaction task and UpdateTableUsed both need the old value, so they
                    // must run before the field is overwritten.
                    this.AddTransactionTask(tableFournisseurIndexKey, value, TableItemRefSfoProperties.TableFournisseurIndexKey);
                    UpdateTableUsed(tableFournisseurIndexKey, value, TableKind.Sfo, this);
                    tableFournisseurIndexKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefSfoProperties.TableFournisseurIndexKey);
                    // FournisseurGroup also publishes this message, but IsUsed does not.
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public Key16 FournisseurGroup
        {
            get => fournisseurGroup;
            set
            {
                if (fournisseurGroup.Key != value.Key)
                {
                    this.AddTransactionTask(fournisseurGroup, value, TableItemRefSfoProperties.FournisseurGroup);
                    fournisseurGroup = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefSfoProperties.FournisseurGroup);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Unlike the two key setters, a change here publishes no TableItemModifyMessage; it only
        /// records a task, marks the table modified and fires TableItemChanged.
        /// </summary>
        public bool IsUsed
        {
            get => isUsed;
            set
            {
                if (isUsed != value)
                {
                    this.AddTransactionTask(isUsed, value, TableItemRefSfoProperties.IsUsed);
                    isUsed = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefSfoProperties.IsUsed);
                }
            }
        }

        /// <summary>
        ///Returns main node and all sinlePatternDependency nodes
        /// </summary>
        public IEnumerable<ITableItemRefNodeSfo> Nodes
        {
            // Lazy iterator: the main node always comes first, then the override nodes in
            // dictionary order. Adding or removing nodes while a caller is still enumerating makes
            // the dictionary enumerator throw InvalidOperationException.
            get
            {
                yield return mainNode;
                foreach (var tableItemRefNode in nodes.Values)
                {
                    yield return tableItemRefNode;
                }
            }
        }

        public ITableItemRefNodeSfo MainNode => mainNode;

        /// <summary>
        /// Returns a detached node with a null parent that is not yet stored. The caller fills it
        /// and passes it to AddNode, as CopyTo does.
        /// </summary>
        public ITableItemRefNodeSfo CreateNode(Key16 singlePatternKey)
        {
            return new TableItemRefNodeSfo(null, singlePatternKey);
        }

        public ITableItemRefNodeSfo CreateNode(ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeSfo(null, singlePattern.Key);
        }

        /// <summary>
        /// A second node for a key already present throws ArgumentException. A node that is not a
        /// TableItemRefNodeSfo passes the check but is then ignored without error.
        /// </summary>
        public void AddNode(ITableItemRefNodeSfo node)
        {
            if (nodes.ContainsKey(node.SinglePatternKey))
            {
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));
            }

            var tableRefNode = node as TableItemRefNodeSfo;
            if (tableRefNode is not null)
            {
                // The node is re-parented to this item before it is inserted, so it is already
                // attached when listeners see the Added event.
                tableRefNode.Relocate(this);

                lock (nodes)
                {
                    // Records old value null and new value node under Added. Process uses this to
                    // remove the node on undo and add it again on redo.
                    this.AddTransactionTask(null, tableRefNode, TableItemRefNodesChangeType.Added);
                    nodes.Add(tableRefNode.SinglePatternKey, tableRefNode);
                    modifyParent?.SetModified();
                }
                // The collection event is raised after the lock is released, so handlers run
                // without holding the dictionary lock.
                FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, tableRefNode);

                // The modify message is sent only while IoStatus.IsSendModificationToOutOfDate is
                // set; the event above is raised regardless.
                if (IoStatus.IsSendModificationToOutOfDate)
                {
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
                }
            }
        }

        /// <summary>
        /// Removal is by the node's SinglePatternKey, so whatever node is stored under that key is
        /// removed, even if it is a different instance. Nothing happens when the key is absent.
        /// </summary>
        public void RemoveNode(ITableItemRefNodeSfo node)
        {
            var tableNode = node as TableItemRefNodeSfo;
            if (tableNode is not null)
            {
                bool removed;

                lock (nodes)
                {
                    removed = nodes.Remove(tableNode.SinglePatternKey);
                }

                if (removed)
                {
                    // Records the node as old value and null as new value, which Process later
                    // turns back into AddNode on undo.
                    this.AddTransactionTask(tableNode, null, TableItemRefNodesChangeType.Removed);
                    // Detaches the node after it has left the dictionary, so the removed node no
                    // longer points at this item.
                    tableNode.Relocate(null);
                    modifyParent?.SetModified();

                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, tableNode);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        // TableItem is set to this so the message still names the owning item
                        // after the node has been detached.
                        EventAggregator.MultiPublish(new TableItemModifyMessage(node) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Looks the node up first so the removed instance is available for the transaction task,
        /// the event and the message.
        /// </summary>
        public void RemoveNode(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out var removingNode))
            {
                bool removed;

                lock (nodes)
                {
                    removed = nodes.Remove(singlePattern.Key);
                }

                if (removed)
                {
                    this.AddTransactionTask(removingNode, null, TableItemRefNodesChangeType.Removed);
                    removingNode.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, removingNode);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(removingNode) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Same steps as the other overloads, keyed directly; an unknown key leaves everything
        /// unchanged.
        /// </summary>
        public void RemoveNode(Key16 singlePatternKey)
        {
            if (nodes.TryGetValue(singlePatternKey, out var removingNode))
            {
                bool removed;

                lock (nodes)
                {
                    removed = nodes.Remove(singlePatternKey);
                }

                if (removed)
                {
                    this.AddTransactionTask(removingNode, null, TableItemRefNodesChangeType.Removed);
                    removingNode.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, removingNode);

                    if (IoStatus.IsSendModificationToOutOfDate)
                    {
                        EventAggregator.MultiPublish(new TableItemModifyMessage(removingNode) { TableItem = this });
                    }
                }
            }
        }

        /// <summary>
        /// Drops override nodes whose pattern no longer exists. For example, with existing pattern
        /// keys {5, 7} and nodes under keys {0, 5, 9}, only 9 is removed: key 0 is skipped and 5 is
        /// still valid.
        /// </summary>
        public void RemoveInvalidNodes(ISinglePatternData[] existingSinglePatterns)
        {
            // Compares raw Key values, so equal keys match no matter which Key16 instance carries
            // them.
            var validSinglePatternKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
            // Iterates over a snapshot because RemoveNode changes the dictionary during the loop.
            foreach (var node in nodes.ToList())
            {
                if (node.Key.Key is 0) continue;
                if (!validSinglePatternKeys.Contains(node.Key.Key)) RemoveNode(node.Value);
            }
        }

        /// <summary>
        /// Uses the pattern's node description only when that node exists and its Description is
        /// non-null; otherwise it returns the main node description.
        /// </summary>
        public string GetDescription(ISinglePatternData singlePattern)
        {
            string desc;
            return nodes.TryGetValue(singlePattern.Key, out var node) && (desc = node.Description) != null
               ? desc
               : mainNode.Description;
        }

        /// <summary>
        /// Example: if the pattern's node has WorkingCorrection null and the main node has 3, the
        /// result is 3. The result is null only when both are null or no node exists and the main
        /// value is null.
        /// </summary>
        public short? GetWorkingCorrection(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeSfo node))
            {
                short? value = node.WorkingCorrection;
                if (value.HasValue) return value.Value;
            }
            return mainNode.WorkingCorrection;
        }

        public short? GetLoweringCorrection(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeSfo node))
            {
                short? value = node.LoweringCorrection;
                if (value.HasValue) return value.Value;
            }
            return mainNode.LoweringCorrection;
        }

        public short? GetCommuteCorrection(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeSfo node))
            {
                short? value = node.CommuteCorrection;
                if (value.HasValue) return value.Value;
            }
            return mainNode.CommuteCorrection;
        }

        /// <summary>
        /// Same fallback as the corrections, applied to the nullable operation mode.
        /// </summary>
        public OperationModeSfo? GetOperationMode(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeSfo node))
            {
                OperationModeSfo? value = node.OperationMode;
                if (value.HasValue) return value;
            }
            return mainNode.OperationMode;
        }

        public short? GetREC(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeSfo node))
            {
                short? value = node.REC;
                if (value.HasValue) return value;
            }
            return mainNode.REC;
        }

        /// <summary>
        /// Same fallback rule, for the byte-valued PREC.
        /// </summary>
        public byte? GetPREC(ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeSfo node))
            {
                byte? value = node.PREC;
                if (value.HasValue) return value;
            }
            return mainNode.PREC;
        }

        /// <summary>
        /// The cast throws InvalidCastException for an item of another kind, whereas
        /// CopyToWithoutSinglePatternNodes just returns.
        /// </summary>
        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            CopyTo((TableItemRefSfo)item, withKey);
        }

        /// <summary>
        /// Copies base data, keys, flag and main node values but leaves the target's override nodes
        /// untouched.
        /// </summary>
        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            if (item is not TableItemRefSfo target) return;
            base.CopyTo((TableItemRefBase)target, withKey);
            // These go through the target's setters, so each changed value records a task and
            // raises events on the target.
            target.TableFournisseurIndexKey = tableFournisseurIndexKey;
            target.FournisseurGroup = fournisseurGroup;
            target.IsUsed = isUsed;
            MainNode.CopyTo(target.MainNode, true);
        }

        /// <summary>
        /// Full copy: after the scalar values, the target's override nodes are replaced by copies
        /// of this item's nodes.
        /// </summary>
        public void CopyTo(TableItemRefSfo target, bool withKey = false)
        {
            base.CopyTo((TableItemRefBase)target, withKey);
            target.TableFournisseurIndexKey = tableFournisseurIndexKey;
            target.FournisseurGroup = fournisseurGroup;
            target.IsUsed = isUsed;
            MainNode.CopyTo(target.MainNode, true);
            // Clears the target first from a snapshot of its keys. Each removal goes through
            // RemoveNode, so it is recorded and raised on the target.
            target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key));
            foreach (var tableItemRefNode in nodes)
            {
                // Each copy is created with the same pattern key and filled before AddNode, so the
                // duplicate check passes and the node is re-parented to the target.
                var node = target.CreateNode(tableItemRefNode.Key);
                tableItemRefNode.Value.CopyTo(node, true);
                target.AddNode(node);
            }
        }

        /// <summary>
        /// Compares the effective values for one single pattern, which means override values where
        /// set and main node values otherwise.
        /// </summary>
        public bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, true);
        }

        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData)
        {
            return IsEqualWithNodesInternal(other, singlePatternData, false);
        }

        /// <summary>
        /// Compares only main node values; keys, IsUsed and override nodes are ignored.
        /// Descriptions are compared with CompareDescriptions rather than ==.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            var target = other as TableItemRefSfo;
            return target is not null
                   && target.MainNode.CommuteCorrection == MainNode.CommuteCorrection
                   && target.MainNode.LoweringCorrection == MainNode.LoweringCorrection
                   && target.MainNode.WorkingCorrection == MainNode.WorkingCorrection
                   && target.MainNode.OperationMode == MainNode.OperationMode
                   && target.MainNode.REC == MainNode.REC
                   && target.MainNode.PREC == MainNode.PREC
                   && target.MainNode.Description.CompareDescriptions(MainNode.Description);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Translates a base property into the Sfo enum by member name. Enum.Parse throws
        /// ArgumentException for a name that TableItemRefSfoProperties lacks, so that enum must
        /// contain every name raised through this path.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            FireTableItemChangedEvent((TableItemRefSfoProperties) Enum.Parse(typeof(TableItemRefSfoProperties), property.ToString()));
        }

        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property)
        {
            FireTableItemChangedEvent((TableItemRefSfoProperties)Enum.Parse(typeof(TableItemRefSfoProperties), property.ToString()));
        }

        /// <summary>
        /// The local event is always raised. The ParameterTableChangedMessage goes out only for a
        /// non-bare item outside loading or cloning, and carries a null project when there is no
        /// parent table.
        /// </summary>
        private void FireTableItemChangedEvent(TableItemRefSfoProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefSfoProperties>(property));

            if (IsBare == false && IoStatus.IsLoadingOrCloningActive == false)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this));
            }
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeSfo node)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeSfo>(type, node));

            if (IsBare == false && IoStatus.IsLoadingOrCloningActive == false)
            {
                EventAggregator.Publish(new ParameterTableChangedMessage((PatternProjectData)Table?.Presenter, this));
            }
        }

        /// <summary>
        /// Fails for any item that is not a TableItemRefSfo. When withDescription is false, the
        /// descriptions count as equal and only the numeric and mode values decide.
        /// </summary>
        private bool IsEqualWithNodesInternal(ITableItemRefBase other, ISinglePatternData singlePatternData, bool withDescription)
        {
            var target = other as TableItemRefSfo;

            if (target is null) return false;

            var isDescriptionEqual = true;

            if (withDescription)
            {
                isDescriptionEqual = target.GetDescription(singlePatternData).CompareDescriptions(GetDescription(singlePatternData));
            }

            return isDescriptionEqual && target.GetCommuteCorrection(singlePatternData) == GetCommuteCorrection(singlePatternData)
                   && target.GetLoweringCorrection(singlePatternData) == GetLoweringCorrection(singlePatternData)
                   && target.GetWorkingCorrection(singlePatternData) == GetWorkingCorrection(singlePatternData)
                   && target.GetOperationMode(singlePatternData) == GetOperationMode(singlePatternData)
                   && target.GetREC(singlePatternData) == GetREC(singlePatternData)
                   && target.GetPREC(singlePatternData) == GetPREC(singlePatternData);
        }

        /// <summary>
        /// The base handles its own properties first. Property types other than the two enums below
        /// fall through the outer switch without effect, while an unknown member of either enum
        /// throws.
        /// </summary>
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            base.Process(dataTaskRef, processType);

            switch (dataTaskRef.Property)
            {
                case TableItemRefSfoProperties sfoProperty:
                    switch (sfoProperty)
                    {
                        case TableItemRefSfoProperties.TableFournisseurIndexKey:
                            // Undo applies the recorded old value and redo the new one, through
                            // the setter so the change is raised again. The Key16 cast matches
                            // what the setter recorded.
                            TableFournisseurIndexKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefSfoProperties.FournisseurGroup:
                            FournisseurGroup = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                            break;
                        case TableItemRefSfoProperties.IsUsed:
                            IsUsed = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                case TableItemRefNodesChangeType changeType:
                    switch (changeType)
                    {
                        // An Added task holds the node as its new value: undo removes it and redo
                        // adds it back.
                        case TableItemRefNodesChangeType.Added:
                            if (((IDataTaskRef<TableItemRefNodeSfo>)dataTaskRef).NewValue != null)
                            {
                                if (processType == ProcessType.Undo) RemoveNode(((IDataTaskRef<TableItemRefNodeSfo>)dataTaskRef).NewValue);
                                else AddNode(((IDataTaskRef<TableItemRefNodeSfo>)dataTaskRef).NewValue);
                            }
                            break;
                        // A Removed task holds the node as its old value: undo adds it back and
                        // redo removes it again.
                        case TableItemRefNodesChangeType.Removed:
                            if (((IDataTaskRef<TableItemRefNodeSfo>)dataTaskRef).OldValue != null)
                            {
                                if (processType == ProcessType.Undo) AddNode(((IDataTaskRef<TableItemRefNodeSfo>)dataTaskRef).OldValue);
                                else RemoveNode(((IDataTaskRef<TableItemRefNodeSfo>)dataTaskRef).OldValue);
                            }
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
            }
        }

        #endregion

        #region save/load

        /// <summary>
        /// Saves including the override nodes.
        /// </summary>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            return Save(schema, targetNode, true);
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // The schema gives the format version for this dataset; -1 means the item is not
            // written and null is returned.
            int version = schema![StorageDataIdentifier.dataset328];
            switch (version)
            {
                case -1:
                    return null;
                case 1:
                    {
                        // Attributes
                        if (tableFournisseurIndexKey.Key != 0) targetNode.SetAttributeValue("t0", tableFournisseurIndexKey.Key);
                        // A zero key or false flag writes nothing, so Load keeps the field's
                        // default for a missing attribute.
                        if (fournisseurGroup.Key != 0) targetNode.SetAttributeValue("t1", fournisseurGroup.Key);
                        if (isUsed) targetNode.SetAttributeValue("t2", isUsed);

                        // Elements
                        targetNode.Add(mainNode.Save(schema, new YElement("n0")));
                        // When isWithSubNodes is false, only n0 and pb are written and the
                        // override nodes are left out.
                        if (isWithSubNodes)
                        {
                            foreach (var tableItemRefNode in nodes.Values)
                            {
                                targetNode.Add(tableItemRefNode.Save(schema, new YElement("n1")));
                            }
                        }
                        targetNode.Add(base.Save(schema, new YElement("pb")));

                        // Node only if there are attributes or elements
                        if (targetNode.HasAttributes || targetNode.HasElements)
                        {
                            // The version attribute is added only when something else was written.
                            targetNode.SetAttributeValue("v", version);
                        }
                        break;
                    }

                default:
                    // Any version other than -1 or 1 throws VersionNotFoundException naming this
                    // type.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            // A node with no attributes also lacks v, which means nothing was written, so null is
            // returned instead of an empty element.
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// A missing version logs an error and returns false. An unknown version logs an error but
        /// still returns true, and version 1 reads attributes and child elements.
        /// </summary>
        public override bool Load(YElement node)
        {
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                case 1:
                    {
                        #region attributes

                        // Values are written straight into the fields, bypassing the setters. A
                        // value that cannot be read logs an error, and the loop goes on with the
                        // next attribute.
                        for (var attribId = node.AttribIteratorXmlKindFirst(); attribId != XmlKind.None; attribId = node.AttribIteratorXmlKindNext())
                        {
                            switch (attribId)
                            {
                                case XmlKind.v:
                                    // The version was already read by VersionAttribute.
                                    continue;
                                case XmlKind.t0:
                                    if (!node.AttribIteratorValue(out tableFournisseurIndexKey)) FileReportWriter.AddError(node.Name.LocalName, attribId, FileReport.ErrorType.InvalidValue);
                                    break;
                                case XmlKind.t1:
                                    if (!node.AttribIteratorValue(out fournisseurGroup)) FileReportWriter.AddError(node.Name.LocalName, attribId, FileReport.ErrorType.InvalidValue);
                                    break;
                                case XmlKind.t2:
                                    if (!node.AttribIteratorValue(out isUsed)) FileReportWriter.AddError(node.Name.LocalName, attribId, FileReport.ErrorType.InvalidValue);
                                    break;
                                default:
                                    // Unknown attributes are reported as ignored and do not stop
                                    // loading.
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribId, FileReport.WarningType.ValueIgnored);
                                    break;
                            }
                        }

                        #endregion

                        #region elements

                        var subNode = node.ElementIteratorXmlKindFirst(out var elementNode);
                        while (subNode != XmlKind.None)
                        {
                            switch (subNode)
                            {
                                case XmlKind.n0:
                                    // A failing main node aborts with false, keeping any fields
                                    // already read.
                                    if (!mainNode.Load(elementNode)) return false;
                                    break;
                                case XmlKind.n1:
                                    // Each n1 element carries its own pattern key in attribute t0;
                                    // a missing or unreadable key aborts the load.
                                    if (!Key16.TryParse(elementNode.Attribute("t0")?.Value, out Key16 key)) return false;
                                    var loadedNode = (TableItemRefNodeSfo)CreateNode(key);
                                    if (!loadedNode.Load(elementNode)) return false;
                                    // Stored through the indexer rather than AddNode, so a
                                    // repeated key replaces the earlier node. No event,
                                    // transaction task or relocation happens here.
                                    nodes[loadedNode.SinglePatternKey] = loadedNode;
                                    break;
                                case XmlKind.pb:
                                    if (!base.Load(elementNode)) return false;
                                    break;
                                default:
                                    // Unknown child elements are reported as ignored and skipped.
                                    FileReportWriter.AddWarning(node.Name.LocalName, elementNode.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    break;
                            }

                            subNode = node.ElementIteratorXmlKindNext(elementNode);
                        }

                        #endregion
                        break;
                    }
                default:
                    // An unsupported version is only logged; the method still returns true.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;
            }
            return true;
        }

        #endregion
    }
}
