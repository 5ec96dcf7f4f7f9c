/*
 * Holds one stitch-length-second table entry: an item type, an optional NpsIndex, a main node
 * carrying the default value and description, and per-single-pattern override nodes keyed by the
 * single pattern key. GetValue and GetDescription look up a pattern's override node first and fall
 * back to the main node. Changes made through the properties and through AddNode/RemoveNode record
 * a transaction task, mark the owning table modified, raise the local change events and publish
 * aggregator messages. Process replays those tasks for undo and redo. Save and Load write and read
 * the item as schema version 3 of an element tree, and Load sets most fields directly.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class TableItemRefStitchLengthSecond : TableItemRefParameterBase, ITableItemRefStitchLengthSecond
    {
        #region Infrastructure

        /// <summary>
        /// Backs the TableItemChanged event accessors; the private FireTableItemChangedEvent fires
        /// it.
        /// </summary>
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();
        /// <summary>
        /// Backs the NodesCollectionChanged event accessors; FireCollectionChangedEvent fires it
        /// after a node is added or removed.
        /// </summary>
        private readonly WeakEvent collectionChangedEvent = new WeakEvent();
        /// <summary>
        /// The main node is created in the constructor and is never stored in the nodes dictionary,
        /// so it cannot be removed, and per-pattern lookups fall back to it.
        /// </summary>
        private readonly TableItemRefNodeStitchLengthSecond mainNode;
        /// <summary>
        /// Per-single-pattern override nodes, one per key. Add and remove run under a lock on this
        /// dictionary, while TryGetValue lookups and enumeration read it without the lock.
        /// </summary>
        private readonly Dictionary<Key16, TableItemRefNodeStitchLengthSecond> nodes = new Dictionary<Key16, TableItemRefNodeStitchLengthSecond>();

        /// <summary>
        /// modifyParent may be null, as it is for clones from PhxCloneIntern. In that case the
        /// setters skip SetModified and Table returns null.
        /// </summary>
        public TableItemRefStitchLengthSecond(TableRefBase modifyParent) : base(modifyParent)
        {
            // The main node gets this item as owner and the empty key, then InitDefaults fills in
            // its initial value before any load or copy overwrites it.
            mainNode = new TableItemRefNodeStitchLengthSecond(this, Key16.Empty);
            mainNode.InitDefaults();
        }

        /// <inheritdoc />
        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone starts without a parent table, so the copy below does not mark any table
            // modified.
            TableItemRefStitchLengthSecond clone = new TableItemRefStitchLengthSecond(null);
            // Copying with withKey true carries over the key handled by the base class along with
            // the type, NpsIndex, the main node and every override node.
            CopyTo(clone, true);
            return clone;
        }

        public ITableItemRefStitchLengthSecond PhxClone()
        {
            return (ITableItemRefStitchLengthSecond)PhxCloneIntern();
        }

        public event EventHandler<EventArgs<TableItemRefStitchLengthSecondProperties>> TableItemChanged
        {
            add => tableItemChangedEvent.Add(value);
            remove => tableItemChangedEvent.Remove(value);
        }

        public event EventHandler<EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeStitchLengthSecond>> NodesCollectionChanged
        {
            add => collectionChangedEvent.Add(value);
            remove => collectionChangedEvent.Remove(value);
        }

        public override TableKind Kind => TableKind.StitchLengthSecond;

        /// <summary>
        /// Casting modifyParent throws InvalidCastException if the parent is a different table
        /// type, and the property returns null when there is no parent.
        /// </summary>
        [CanBeNull] internal TableRefStitchLengthSecond Table => (TableRefStitchLengthSecond)modifyParent;

        public override string ToString()
        {
            // The main node's description is passed to the translation manager, and the result
            // follows the base text after a space.
            return base.ToString() + " " + TranslationManager.GetTextByGID(mainNode.Description);
        }

        /// <inheritdoc />
        internal override void Relocate(TableRefBase tableRefBase)
        {
            // The base class updates modifyParent first. Each override node is then given this
            // item as owner while the item sits in a table, or null when it is detached.
            base.Relocate(tableRefBase);
            foreach (KeyValuePair<Key16, TableItemRefNodeStitchLengthSecond> node in nodes)
            {
                node.Value.Relocate(tableRefBase != null ? this : null);
            }
        }

        #endregion

        /// <summary>
        /// True only for the Direct item type; Index and any other type count as indirect.
        /// </summary>
        public override bool IsDirectValue => itemType == TableItemStitchLengthSecondType.Direct;

        private TableItemStitchLengthSecondType itemType;
        /// <summary>
        /// Excluded from XML serializer output; Save writes this value itself as attribute "t0".
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public TableItemStitchLengthSecondType ItemType
        {
            get => itemType;
            set
            {
                // Assigning the current value does nothing, so no undo entry, modification flag or
                // event is produced.
                if (itemType != value)
                {
                    // The transaction task is recorded before the field changes, so it captures
                    // the old and new values that Process later uses for undo and redo.
                    this.AddTransactionTask(itemType, value, TableItemRefStitchLengthSecondProperties.ItemType);
                    itemType = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchLengthSecondProperties.ItemType);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        private ushort? npsIndex;
        public ushort? NpsIndex
        {
            get => npsIndex;
            set
            {
                // Comparison of nullable values: changing from null to 0 counts as a change, and
                // null to null does not.
                if (npsIndex != value)
                {
                    this.AddTransactionTask(npsIndex, value, TableItemRefStitchLengthSecondProperties.NpsIndex);
                    npsIndex = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefStitchLengthSecondProperties.NpsIndex);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// A lazy iterator that always yields the main node first, then the override nodes in
        /// dictionary order. Adding or removing nodes while a caller is still enumerating makes the
        /// dictionary enumerator throw.
        /// </summary>
        public IEnumerable<ITableItemRefNodeStitchLengthSecond> Nodes
        {
            get
            {
                yield return mainNode;
                foreach (TableItemRefNodeStitchLengthSecond node in nodes.Values)
                    yield return node;
            }
        }

        public ITableItemRefNodeStitchLengthSecond MainNode => mainNode;

        /// <summary>
        /// Only builds a detached node with no owner. The caller must pass it to AddNode to attach
        /// it to this item.
        /// </summary>
        public ITableItemRefNodeStitchLengthSecond CreateNode(Key16 singlePatternKey)
        {
            return new TableItemRefNodeStitchLengthSecond(null, singlePatternKey);
        }

        public ITableItemRefNodeStitchLengthSecond CreateNode(Pattern.ISinglePatternData singlePattern)
        {
            return new TableItemRefNodeStitchLengthSecond(null, singlePattern.Key);
        }

        /// <summary>
        /// A second node for a key already present raises ArgumentException before anything
        /// changes. The check runs outside the lock.
        /// </summary>
        public void AddNode(ITableItemRefNodeStitchLengthSecond node)
        {
            if (nodes.ContainsKey(node.SinglePatternKey))
                throw new ArgumentException("Each singlePattern can have only one node", nameof(node));

            // Nodes that are not the internal node type are ignored without error or event.
            if (node is TableItemRefNodeStitchLengthSecond intNode)
            {
                // The node takes this item as owner before it becomes visible in the dictionary.
                intNode.Relocate(this);
                lock (nodes)
                {
                    // The undo entry and the insertion happen under the same lock. The collection
                    // event is raised after the lock is released.
                    this.AddTransactionTask(null, intNode, TableItemRefNodesChangeType.Added);
                    nodes.Add(intNode.SinglePatternKey, intNode);
                    modifyParent?.SetModified();
                }
                FireCollectionChangedEvent(TableItemRefNodesChangeType.Added, intNode);

                // The modify message goes out only while IoStatus requests sending modifications,
                // unlike property setters, which always publish.
                if (IoStatus.IsSendModificationToOutOfDate)
                    EventAggregator.MultiPublish(new TableItemModifyMessage(node));
            }
        }

        public void RemoveNode(ITableItemRefNodeStitchLengthSecond node)
        {
            if (node is TableItemRefNodeStitchLengthSecond parNode)
            {
                bool removed;
                lock (nodes)
                {
                    // Only the removal itself is locked. When the key is absent, removed stays
                    // false and nothing else happens, so no undo entry or event appears.
                    removed = nodes.Remove(parNode.SinglePatternKey);
                }
                if (removed)
                {
                    // The undo entry keeps the removed node as the old value, so undoing calls
                    // AddNode with this same node.
                    this.AddTransactionTask(parNode, null, TableItemRefNodesChangeType.Removed);
                    // The node is detached from this item, so the message below names this item
                    // explicitly through TableItem.
                    parNode.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, parNode);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(parNode) { TableItem = this });
                }
            }
        }

        public void RemoveNode(Pattern.ISinglePatternData singlePattern)
        {
            // The node is looked up first so the removed instance is available for the undo entry
            // and the event. The removal below is checked again in case the key has already gone.
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLengthSecond parNode))
            {
                bool removed;
                lock (nodes)
                {
                    removed = nodes.Remove(singlePattern.Key);
                }
                if (removed)
                {
                    this.AddTransactionTask(parNode, null, TableItemRefNodesChangeType.Removed);
                    parNode.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, parNode);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(parNode) { TableItem = this });
                }
            }
        }

        public void RemoveNode(Key16 singlePatternKey)
        {
            // Works the same way as the pattern overload, but takes the key directly. CopyTo uses
            // it to clear a target node by node.
            if (nodes.TryGetValue(singlePatternKey, out TableItemRefNodeStitchLengthSecond parNode))
            {
                bool removed;
                lock (nodes)
                {
                    removed = nodes.Remove(singlePatternKey);
                }
                if (removed)
                {
                    this.AddTransactionTask(parNode, null, TableItemRefNodesChangeType.Removed);
                    parNode.Relocate(null);
                    modifyParent?.SetModified();
                    FireCollectionChangedEvent(TableItemRefNodesChangeType.Removed, parNode);
                    if (IoStatus.IsSendModificationToOutOfDate)
                        EventAggregator.MultiPublish(new TableItemModifyMessage(parNode) { TableItem = this });
                }
            }
        }

        public void RemoveInvalidNodes(Pattern.ISinglePatternData[] existingSinglePatterns)
        {
            // Only the inner key values are compared, so two Key16 values sharing an inner key
            // count as the same pattern.
            HashSet<ushort> existingSinglePatternKeys = existingSinglePatterns.Select(sp => sp.Key.Key).ToHashSet();
            // ToList takes a snapshot because RemoveNode changes the dictionary during the loop.
            // Entries whose inner key is 0 are always kept.
            foreach (KeyValuePair<Key16, TableItemRefNodeStitchLengthSecond> node in nodes.ToList())
            {
                if (node.Key.Key != 0 && !existingSinglePatternKeys.Contains(node.Key.Key))
                    RemoveNode(node.Value);
            }
        }

        /// <summary>
        /// Returns the override description when that pattern has a node with a non-null
        /// description, otherwise the main description, otherwise an empty string, never null.
        /// </summary>
        public string GetDescription(Pattern.ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLengthSecond node))
            {
                if (node.Description != null)
                {
                    return node.Description;
                }
            }
            return mainNode.Description ?? string.Empty;
        }

        /// <summary>
        /// Example: if the pattern's node has a null Value and the main node holds 5, the result is
        /// 5. If the main node also has no value, InvalidOperationException is thrown.
        /// </summary>
        public short GetValue(Pattern.ISinglePatternData singlePattern)
        {
            if (nodes.TryGetValue(singlePattern.Key, out TableItemRefNodeStitchLengthSecond node))
            {
                if (node.Value.HasValue)
                {
                    return node.Value.Value;
                }
            }
            if (mainNode.Value.HasValue)
            {
                return mainNode.Value.Value;
            }
            throw new InvalidOperationException();
        }

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // Any item that is not a TableItemRefStitchLengthSecond makes this cast throw
            // InvalidCastException.
            CopyTo((TableItemRefStitchLengthSecond)item, withKey);
        }

        public override bool CanCopyTo(ITableItemRefBase item)
        {
            if (!base.CanCopyTo(item))
            {
                return false;
            }

            // Items of different item types are never copy targets, even when the base class
            // allows the copy.
            if (((TableItemRefStitchLengthSecond)item).ItemType != itemType)
            {
                return false;
            }

            return true;
        }

        public override void CopyToWithoutSinglePatternNodes(ITableItemRefBase item, bool withKey)
        {
            // Other item types are skipped without error.
            if (!(item is TableItemRefStitchLengthSecond refThicknessLayer))
            {
                return;
            }

            // Copies the base data, type, NpsIndex and main node through the target's setters, but
            // leaves the target's override nodes as they are.
            base.CopyTo(refThicknessLayer, withKey);
            refThicknessLayer.ItemType = itemType;

            refThicknessLayer.NpsIndex = npsIndex;
            MainNode.CopyTo(refThicknessLayer.MainNode, true);
        }

        public void CopyTo(TableItemRefStitchLengthSecond target, bool withKey = false)
        {
            // Setting values through the target's properties records undo entries and raises
            // events on the target only where a value actually changes.
            base.CopyTo(target, withKey);
            target.ItemType = itemType;
            target.NpsIndex = npsIndex;
            MainNode.CopyTo(target.MainNode, true);
            // The target's keys are snapshotted with ToList so that RemoveNode can change the
            // dictionary during the loop.
            target.nodes.ToList().ForEach(node => target.RemoveNode(node.Key)); // simple clear would not fire events
            foreach (KeyValuePair<Key16, TableItemRefNodeStitchLengthSecond> node in nodes)
            {
                // Each source node is copied into a fresh node rather than shared, so source and
                // target never own the same node instance.
                ITableItemRefNodeStitchLengthSecond targetNode = target.CreateNode(node.Key);
                node.Value.CopyTo(targetNode, true);
                // AddNode attaches the copy to the target, records an undo entry and raises the
                // Added event.
                target.AddNode(targetNode);
            }
        }

        /// <summary>
        /// Both variants compare the values resolved for one single pattern, with override nodes
        /// falling back to main nodes. The second skips the description comparison.
        /// </summary>
        public bool IsEqualWithNodes(ITableItemRefBase other, Pattern.ISinglePatternData singlePatternData) => IsEqualWithNodesInternal(other, singlePatternData, true);
        public bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, Pattern.ISinglePatternData singlePatternData) => IsEqualWithNodesInternal(other, singlePatternData, false);

        /// <summary>
        /// Only the item type, the main node value and the main description take part. NpsIndex and
        /// the override nodes do not affect the result.
        /// </summary>
        public override bool IsEqual(ITableItemRefBase other)
        {
            if (!(other is TableItemRefStitchLengthSecond tableItemThicknessLayer)
                    || tableItemThicknessLayer.ItemType != ItemType
                    || tableItemThicknessLayer.MainNode.Value != MainNode.Value)
                return false;

            return TableExtensions.TableItemCompareExtension.CompareDescriptions(tableItemThicknessLayer.MainNode.Description, MainNode.Description);
        }

        /// <summary>
        /// Maps a base-class property to the member of this item's enum with the same name.
        /// Enum.Parse throws ArgumentException if no such name exists.
        /// </summary>
        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property) => FireTableItemChangedEvent((TableItemRefStitchLengthSecondProperties)Enum.Parse(typeof(TableItemRefStitchLengthSecondProperties), property.ToString()));

        protected override void FireTableItemChangedEvent(TableItemRefParameterBaseProperties property) => FireTableItemChangedEvent((TableItemRefStitchLengthSecondProperties)Enum.Parse(typeof(TableItemRefStitchLengthSecondProperties), property.ToString()));

        private void FireTableItemChangedEvent(TableItemRefStitchLengthSecondProperties property)
        {
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefStitchLengthSecondProperties>(property));
            // Bare items and items changed during loading or cloning fire only the local event. If
            // there is no parent table, the message carries a null presenter.
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
                EventAggregator.Publish(new Messages.ParameterTableChangedMessage((PatternProject.PatternProjectData)Table?.Presenter, this));
        }

        private void FireCollectionChangedEvent(TableItemRefNodesChangeType type, TableItemRefNodeStitchLengthSecond node)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodesChangeType, ITableItemRefNodeStitchLengthSecond>(type, node));
            if (!IsBare && !IoStatus.IsLoadingOrCloningActive)
                EventAggregator.Publish(new Messages.ParameterTableChangedMessage((PatternProject.PatternProjectData)Table?.Presenter, this));
        }

        /// <summary>
        /// Both items resolve their value and description for the same single pattern. GetValue
        /// throws if either item has no value for that pattern, even with a main-node fallback.
        /// </summary>
        private bool IsEqualWithNodesInternal(ITableItemRefBase other, Pattern.ISinglePatternData singlePatternData, bool withDescription)
        {
            if (!(other is TableItemRefStitchLengthSecond tableItemThicknessLayer))
            {
                return false;
            }

            // Starts as true, so when descriptions are skipped only the type and value decide the
            // result.
            bool isDescriptionTheSame = true;
            if (withDescription)
            {
                isDescriptionTheSame =
                    TableExtensions.TableItemCompareExtension.CompareDescriptions(tableItemThicknessLayer.GetDescription(singlePatternData), GetDescription(singlePatternData));
            }

            return tableItemThicknessLayer.ItemType == ItemType
                && tableItemThicknessLayer.GetValue(singlePatternData) == GetValue(singlePatternData) && isDescriptionTheSame;
        }

        #region DataContractRef
        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // The base class handles its own properties first. A task property of another enum
            // type passes through both branches below untouched.
            base.Process(dataTaskRef, processType);

            if (dataTaskRef.Property is TableItemRefStitchLengthSecondProperties refLengthSecondProperties)
            {
                switch (refLengthSecondProperties)
                {
                    case TableItemRefStitchLengthSecondProperties.ItemType:
                        // Undo restores the recorded old value and redo applies the new one. Both
                        // go through the setter, so events and modification marking run again.
                        ItemType = processType == ProcessType.Undo ? ((IDataTaskRef<TableItemStitchLengthSecondType>)dataTaskRef).OldValue : ((IDataTaskRef<TableItemStitchLengthSecondType>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefStitchLengthSecondProperties.NpsIndex:
                        NpsIndex = processType == ProcessType.Undo ? ((IDataTaskRef<ushort?>)dataTaskRef).OldValue : ((IDataTaskRef<ushort?>)dataTaskRef).NewValue;
                        break;
                    default:
                        // A property value of this enum that has no case here raises
                        // ArgumentOutOfRangeException.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is TableItemRefNodesChangeType refPartNodesChangeType)
            {
                switch (refPartNodesChangeType)
                {
                    case TableItemRefNodesChangeType.Added:
                        // Tasks without a node are skipped. Undoing an add removes the recorded
                        // node, and redoing adds that same instance again.
                        if (((IDataTaskRef<TableItemRefNodeStitchLengthSecond>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                RemoveNode(((IDataTaskRef<TableItemRefNodeStitchLengthSecond>)dataTaskRef).NewValue);
                            else
                                AddNode(((IDataTaskRef<TableItemRefNodeStitchLengthSecond>)dataTaskRef).NewValue);
                        }
                        break;
                    case TableItemRefNodesChangeType.Removed:
                        // Undoing a removal adds the removed node back through AddNode. That
                        // throws ArgumentException if another node has taken its key in the
                        // meantime.
                        if (((IDataTaskRef<TableItemRefNodeStitchLengthSecond>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                                AddNode(((IDataTaskRef<TableItemRefNodeStitchLengthSecond>)dataTaskRef).OldValue);
                            else
                                RemoveNode(((IDataTaskRef<TableItemRefNodeStitchLengthSecond>)dataTaskRef).OldValue);
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #endregion

        #region StorageSchema

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Saves including the per-pattern override nodes.
            return Save(schema, targetNode, true);
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode, bool isWithSubNodes)
        {
            // The schema supplies the version to write for this dataset. A value of -1 means this
            // item is not stored, and null is returned.
            int version = schema[StorageDataIdentifier.dataset042];
            if (version == -1)
                return null;

            switch (version)
            {
                case 3:
                    // An item type that was never set is not written, so a saved file without "t0"
                    // means no type; the fix-up at the end of Load turns such an item into Index.
                    if (itemType != default(TableItemStitchLengthSecondType))
                        targetNode.SetAttributeValue("t0", itemType);
                    // A null NpsIndex writes no "t1" attribute, which Load reads back as null.
                    if (npsIndex.HasValue)
                        targetNode.SetAttributeValue("t1", npsIndex);
                    // The main node is always written as "n0", and override nodes as "n1" only
                    // when isWithSubNodes is true. Load reads these elements back as the main node
                    // and the override nodes.
                    targetNode.Add(mainNode.Save(schema, new YElement("n0")));
                    if (isWithSubNodes)
                    {
                        foreach (TableItemRefNodeStitchLengthSecond node in nodes.Values)
                        {
                            targetNode.Add(node.Save(schema, new YElement("n1")));
                        }
                    }
                    targetNode.Add(base.Save(schema, new YElement("pb")));

                    // The version attribute is written only when something else was written, and
                    // an element left without attributes makes the method return null.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                        targetNode.SetAttributeValue("v", version);
                    break;
                default:
                    // Only version 3 is supported; any other schema version raises
                    // VersionNotFoundException.
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
            return targetNode.HasAttributes ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            // Load writes fields directly, with no undo entries or events. The only exception is
            // the ItemType step at the end.
            switch (node.VersionAttribute())
            {
                case 3:
                    for (XmlKind it = node.AttribIteratorXmlKindFirst(); it != XmlKind.None; it = node.AttribIteratorXmlKindNext())
                    {
                        switch (it)
                        {
                            case XmlKind.VersionAttr:
                                break;
                            case XmlKind.ItemType:
                            {
                                // A failed Enum.TryParse also sets itemType to its default, so the
                                // Index step after the element loop applies to an unreadable type
                                // as well.
                                if (!node.AttribIteratorValue(out string refVal) || !Enum.TryParse(refVal, out itemType))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, it, FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }
                            case XmlKind.NpsIndex:
                            {
                                // A missing or empty value is reported and npsIndex keeps its
                                // current value.
                                if (!node.AttribIteratorValue(out string refVal) || string.IsNullOrEmpty(refVal))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, it, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                // Text that is not a ushort, such as a negative number or a value
                                // above 65535, is reported and ignored.
                                if (!ushort.TryParse(refVal, out ushort refUShort))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, it, FileReport.ErrorType.InvalidValue);
                                    break;
                                }

                                npsIndex = refUShort;
                                break;
                            }
                            default:
                                // Unknown attributes only produce a warning; loading continues.
                                FileReportWriter.AddWarning(node.Name.LocalName, it, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    for (XmlKind eleKind = node.ElementIteratorXmlKindFirst(out YElement ele); eleKind != XmlKind.None; eleKind = node.ElementIteratorXmlKindNext(ele))
                    {
                        switch (eleKind)
                        {
                            case XmlKind.PtrnNd0:
                            {
                                // A failure in the main node aborts the whole load with false,
                                // leaving fields read so far already changed.
                                if (!mainNode.Load(ele))
                                {
                                    return false;
                                }
                                break;
                            }
                            case XmlKind.PtrnNd1:
                            {
                                // An override node's key comes from the child element's own "t0"
                                // attribute. A missing or unparsable key aborts the load.
                                if (!Key16.TryParse(ele.Attribute("t0")?.Value, out Key16 nodeKey))
                                {
                                    return false;
                                }

                                // The node is created without an owner. It gets this item as owner
                                // only once Relocate is called.
                                TableItemRefNodeStitchLengthSecond eleNode = (TableItemRefNodeStitchLengthSecond)CreateNode(nodeKey);

                                if (!eleNode.Load(ele))
                                {
                                    return false;
                                }

                                // The indexer stores the node without the duplicate check, lock,
                                // undo entry or event of AddNode. A repeated key keeps the last
                                // node read.
                                nodes[eleNode.SinglePatternKey] = eleNode;
                                break;
                            }
                            case XmlKind.PatternBasicParameter:
                            {
                                // The base-class data stored under "pb" is loaded, and a failure
                                // there aborts the load.
                                if (!base.Load(ele))
                                {
                                    return false;
                                }
                                break;
                            }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, ele.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }
                    // After loading, an unset type (no "t0" attribute was present) is switched to
                    // Index through the property, so this step records an undo entry, marks the
                    // table modified and raises change events, unlike the field writes above.
                    if (itemType == default(TableItemStitchLengthSecondType))
                        ItemType = TableItemStitchLengthSecondType.Index;
                    break;
                case -1:
                    // An element without a version attribute is reported as the wrong node and
                    // rejected.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.WrongNode);
                    return false;
                default:
                    // An unsupported version is reported but still returns true, leaving the item
                    // unchanged apart from any earlier state.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    break;

            }

            return true;
        }

        #endregion
    }
}
