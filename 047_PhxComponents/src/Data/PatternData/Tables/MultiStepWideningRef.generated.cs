/*
 * Holds a shape line's multi-step widening settings: an optional filling key, an automatic flag
 * and an ordered list of MultiStepWideningItemRef entries that it owns. It is the IModifyEnqueue
 * parent of its items and forwards modification marks and usage updates to the owning
 * TableItemRefShapeLine. Property changes and item adds and removals are recorded as transaction
 * tasks unless the shape line is bare, and Process replays them for undo and redo. TakeOver and
 * Load fill the list directly without recording anything, and Save and Load write the settings as
 * attributes and each item as an n0 child element.
 */
using JetBrains.Annotations;
using Phx.Components.Infrastructure;
using System;
using System.Diagnostics;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.Data.PatternData.Tables
{
    internal class MultiStepWideningRef :
        IMultiStepWideningRef, IModifyEnqueue
    {
        /// <summary>
        /// Owner of this object, set once in the constructor; every modification mark and usage
        /// update is passed on to it.
        /// </summary>
        [NotNull] private readonly TableItemRefShapeLine tableItemShapeLine;

        /// <summary>
        /// Null means no filling key, and Save then writes no t0.
        /// </summary>
        private UnionKeKeyOrId? fillingUnionKeyOrId = default;
        [NotNull] private readonly WeakEvent changedEvent = new WeakEvent();
        [NotNull] private readonly WeakEvent collectionChangedEvent = new WeakEvent();
        /// <summary>
        /// Backing list of owned items; each entry gets this object as parent through Relocate or
        /// through the constructor call in Load.
        /// </summary>
        [NotNull] private readonly List<MultiStepWideningItemRef> multiStepWideningItems = new List<MultiStepWideningItemRef>();

        /// <summary>
        /// Starts as true, and Save writes t2 only when it is false, so a missing t2 means
        /// automatic.
        /// </summary>
        private bool isAutomatic = true;


        public MultiStepWideningRef([NotNull] TableItemRefShapeLine tableItemShapeLine)
        {
            this.tableItemShapeLine = tableItemShapeLine;
        }

        ITableItemRefShapeLine IMultiStepWideningRef.TableItemShapeLine => this.tableItemShapeLine;

        // ReSharper disable once ConvertToAutoProperty
        [NotNull]
        internal TableItemRefShapeLine TableItemShapeLine => this.tableItemShapeLine;
        
        /// <summary>
        /// Scalar values go through the target's setters. The item list is compared first, so an
        /// unchanged list causes no delete or add tasks and no events.
        /// </summary>
        public void CopyTo(IMultiStepWideningRef target)
        {
            target.FillingUnionKeyOrId = this.fillingUnionKeyOrId;
            target.IsAutomatic = this.isAutomatic;

            // ▼ This item collection requires a deeper copy because it has several items and is a composite element
            var copyCollection = target.MultiStepWideningItems.Count != this.MultiStepWideningItems.Count;
            if (!copyCollection)
            {
                // Check for collection changes
                for (var i = 0; i < target.MultiStepWideningItems.Count; i++)
                {
                    // Compares position by position: target [A, B] and source [A, C] have equal
                    // counts, but index 1 differs, so the whole list is rebuilt, not just the
                    // second item.
                    if (!target.MultiStepWideningItems[i].IsEqual(this.MultiStepWideningItems[i]))
                    {
                        copyCollection = true;
                        break;
                    }
                }
            }

            if (copyCollection)
            {
                // Delete the already existing items in case they are equal in their count only
                var deleteMultiStepWideningItems = target.MultiStepWideningItems.ToList();
                // The deletes run over the ToList snapshot because each delete removes an entry
                // from the list being iterated.
                foreach (var deleteMultiStepWideningItem in deleteMultiStepWideningItems) target.DeleteMultiStepWideningItem(deleteMultiStepWideningItem);

                // Create all children and add them to the collection
                foreach (var copyMultiStepWideningItem in MultiStepWideningItems)
                {
                    // The new item is filled before it is added. Having no parent yet, its setters
                    // record no tasks, so the add below records one Added task carrying the
                    // complete item.
                    var newMultiStepWideningItem = target.CreateMultiStepWideningItem();
                    copyMultiStepWideningItem.CopyTo(newMultiStepWideningItem);
                    target.AddMultiStepWideningItem(newMultiStepWideningItem);
                }
            }
        }

        public void CopyAttributesTo(IMultiStepWideningRef target)
        {
            // Copies only the two scalar settings and leaves the target's item list untouched.
            target.FillingUnionKeyOrId = this.fillingUnionKeyOrId;
            target.IsAutomatic = this.isAutomatic;
        }

        public event EventHandler<EventArgs<MultiStepWideningRefProperties>> Changed
        {
            add => changedEvent.Add(value);
            remove => changedEvent.Remove(value);
        }

        public event EventHandler<EventArgs<MultiStepWideningItemsChangeType, IMultiStepWideningItemRef>> ItemsCollectionChanged
        {
            add => collectionChangedEvent.Add(value);
            remove => collectionChangedEvent.Remove(value);
        }

        public UnionKeKeyOrId? FillingUnionKeyOrId
        {
            get => fillingUnionKeyOrId;
            set
            {
                if (fillingUnionKeyOrId != value)
                {
                    AddTransactionTask(fillingUnionKeyOrId, value, MultiStepWideningRefProperties.FillingUnionKeyOrId);
                    // Usage tracking is told about the key change before the field changes. Null
                    // on either side is passed as KeKey16.Empty, so clearing a key reports the old
                    // key being replaced by empty.
                    UpdateModuleUsed(fillingUnionKeyOrId ?? KeKey16.Empty, value ?? KeKey16.Empty, tableItemShapeLine);
                    fillingUnionKeyOrId = value;
                    // Marks the shape line directly, the same as SetModified does.
                    tableItemShapeLine.SetModified();
                    FireChangedEvent(MultiStepWideningRefProperties.FillingUnionKeyOrId);
                }
            }
        }

        public bool IsAutomatic
        {
            get => isAutomatic;
            set
            {
                if (isAutomatic != value)
                {
                    AddTransactionTask(isAutomatic, value, MultiStepWideningRefProperties.IsAutomatic);
                    isAutomatic = value;
                    tableItemShapeLine.SetModified();
                    FireChangedEvent(MultiStepWideningRefProperties.IsAutomatic);
                }
            }
        }

        public IReadOnlyList<IMultiStepWideningItemRef> MultiStepWideningItems
        {
            // Returns the live list, not a copy, so callers see later adds and removals and must
            // not enumerate it while adding or deleting.
            get => multiStepWideningItems;
        }

        public IMultiStepWideningItemRef CreateMultiStepWideningItem()
        {
            // The item starts without a parent, so its property changes are neither recorded nor
            // reported until AddMultiStepWideningItem relocates it here.
            return new MultiStepWideningItemRef(null);
        }

        public void AddMultiStepWideningItem(IMultiStepWideningItemRef item)
        {
            // ▼▼ ===== REGION GENERATED CollectionManagement ===== ▼▼ >>

            // relocate the item, because it now has another parent
            var itemRefImpl = (MultiStepWideningItemRef)item;
            // The cast needs the concrete MultiStepWideningItemRef type; any other implementation
            // throws InvalidCastException. Relocating first makes the item's later changes mark
            // this line and record tasks.
            itemRefImpl.Relocate(this);

            // Records null as old value and the item as new, so Process can undo by deleting it
            // and redo by adding it again; the item is appended at the end.
            AddTransactionTask<MultiStepWideningItemRef>(null, itemRefImpl, MultiStepWideningItemsChangeType.Added);
            multiStepWideningItems.Add(itemRefImpl);
            SetModified();
            FireCollectionChangedEvent(MultiStepWideningItemsChangeType.Added, itemRefImpl);

            // <<  ▲▲ ===== REGION GENERATED CollectionManagement ===== ▲▲
        }

        public void DeleteMultiStepWideningItem(IMultiStepWideningItemRef item)
        {
            // ▼▼ ===== REGION GENERATED CollectionManagement ===== ▼▼ >>

            if (multiStepWideningItems.Contains(item))
            {
                // Reached only for an item in the list; deleting an absent item does nothing, with
                // no task and no event.
                var itemRefImpl = (MultiStepWideningItemRef)item;
                multiStepWideningItems.Remove(itemRefImpl);

                // Records the item as old value so undo can add it back; the re-add appends it at
                // the end of the list.
                AddTransactionTask<MultiStepWideningItemRef>(itemRefImpl, null, MultiStepWideningItemsChangeType.Removed);
                // Detaching stops the removed item from marking this line or recording tasks if it
                // is changed later.
                itemRefImpl.Relocate(null);
                SetModified();
                FireCollectionChangedEvent(MultiStepWideningItemsChangeType.Removed, itemRefImpl);
            }

            // <<  ▲▲ ===== REGION GENERATED CollectionManagement ===== ▲▲
        }

        public void SetModified()
        {
            // Items call this through IModifyEnqueue, so a change to any item marks the whole
            // shape line.
            tableItemShapeLine.SetModified();
        }

        public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
        {
            // Usage updates are passed straight to the shape line; this object keeps no usage
            // state of its own.
            this.tableItemShapeLine.UpdateModuleUsed(oldValue, newValue, source);
        }

        public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            this.tableItemShapeLine.UpdateColorArrangementUsed(oldValue, newValue, source);
        }

        public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            this.tableItemShapeLine.UpdateModuleArrangementUsed(oldValue, newValue, source);
        }

        public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
        {
            this.tableItemShapeLine.UpdatePatternElementUsed(oldValue, newValue, source);
        }

        public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
        {
            this.tableItemShapeLine.UpdateYarnElementUsed(oldValue, newValue, source);
        }

        public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            this.tableItemShapeLine.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
        }

        private void FireChangedEvent(MultiStepWideningRefProperties property)
        {
            changedEvent.FireEvent(this, new EventArgs<MultiStepWideningRefProperties>(property));
        }

        private void FireCollectionChangedEvent(MultiStepWideningItemsChangeType changeType, IMultiStepWideningItemRef item)
        {
            collectionChangedEvent.FireEvent(this, new EventArgs<MultiStepWideningItemsChangeType,IMultiStepWideningItemRef>(changeType, item));
        }

        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Only add transaction if the table is not bare
            if (!tableItemShapeLine.IsBare)
            {
                // With no transaction manager instance nothing is recorded, because of the
                // null-conditional call.
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
            }
        }

        /// <summary>
        /// Replaces the current items with all items of another instance. Each is relocated here
        /// and the source list is emptied, so no item stays in two lists. Nothing is recorded or
        /// marked modified; subscribers get one TakeOverCalculation event with a null item instead
        /// of one event per item.
        /// </summary>
        internal void TakeOver(MultiStepWideningRef multiStepWideningForCalculation)
        {
            this.multiStepWideningItems.Clear();
            foreach (var item in multiStepWideningForCalculation.multiStepWideningItems)
            {
                item.Relocate(this);
                this.multiStepWideningItems.Add(item);
            }
            multiStepWideningForCalculation.multiStepWideningItems.Clear();

            FireCollectionChangedEvent(MultiStepWideningItemsChangeType.TakeOverCalculation, null);
        }

        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // A task belongs either to a scalar property or to the item collection. The two enum
            // checks pick the branch, and a task keyed by any other enum passes through both
            // untouched.
            if (dataTaskRef.Property is MultiStepWideningRefProperties)
            {
                switch ((Enum)dataTaskRef.Property)
                {
                    case MultiStepWideningRefProperties.FillingUnionKeyOrId:
                        this.FillingUnionKeyOrId = processType == ProcessType.Undo ? ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).OldValue : ((IDataTaskRef<UnionKeKeyOrId?>)dataTaskRef).NewValue;
                        break;
                    case MultiStepWideningRefProperties.IsAutomatic:
                        this.IsAutomatic = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (dataTaskRef.Property is MultiStepWideningItemsChangeType)
            {
                switch ((Enum)dataTaskRef.Property)
                {
                    case MultiStepWideningItemsChangeType.Added:
                        // Undo of an add deletes the recorded instance. Redo adds the same
                        // instance again through AddMultiStepWideningItem, which calls
                        // AddTransactionTask again.
                        if (((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef).NewValue != null)
                        {
                            // ▼▼ ===== REGION GENERATED PropertyProcessor DataTask Processing List ADD Child ===== ▼▼ >>
                            if (processType == ProcessType.Undo) { this.DeleteMultiStepWideningItem(((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef).NewValue); }
                            else this.AddMultiStepWideningItem(((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef).NewValue);
                            // +<<  ▲▲ ===== REGION END GENERATED PropertyProcessor DataTask Processing List ADD Child =====
                        }
                        break;
                    case MultiStepWideningItemsChangeType.Removed:
                        // Undo of a removal adds the recorded instance back at the end of the
                        // list, whatever its former position; redo deletes it.
                        if (((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef).OldValue != null)
                        {
                            // ▼▼ ===== REGION GENERATED PropertyProcessor DataTask Processing List Remove / Delete Child ===== ▼▼ >>
                            if (processType == ProcessType.Undo) { this.AddMultiStepWideningItem(((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef).OldValue); }
                            else this.DeleteMultiStepWideningItem(((IDataTaskRef<MultiStepWideningItemRef>)dataTaskRef).OldValue);
                            // +<<  ▲▲ ===== REGION END GENERATED PropertyProcessor DataTask Processing List Remove / Delete Child =====
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The version comes from the storage schema; -1 means this dataset is not written.
            var version = schema[StorageDataIdentifier.dataset195];
            if (version == -1) return null;

            switch (version)
            {
                case 2:
                    // Written under the names t0 and t2, which Load reads back as XmlKind.t0 and
                    // XmlKind.t2.
                    if (fillingUnionKeyOrId.HasValue) targetNode.SetAttributeValue("t0", fillingUnionKeyOrId!.Value);
                    if(!isAutomatic) targetNode.SetAttributeValue("t2", isAutomatic);
                    foreach (var child in this.multiStepWideningItems)
                    {
                        // Each item writes itself into a fresh n0 element in list order, and Load
                        // rebuilds the list in that same order.
                        targetNode.Add(child.Save(schema, new YElement("n0")));
                    }
                    // The version attribute is set only if something was written, so a default
                    // object with no items saves nothing and Save returns null.
                    if (targetNode.HasElements || targetNode.HasAttributes) targetNode.SetAttributeValue("v", version);
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }

            return targetNode.HasAttributes || targetNode.HasElements ? targetNode : null;
        }

        public bool Load(YElement node)
        {
            // Versions 1 and 2 are read. Version 1 has no t2, so IsAutomatic keeps its current
            // value there and a t2 attribute only draws a warning.
            var version = node.VersionAttribute();

            switch (version)
            {
                case 1:
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.NotSet; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.Version: break;
                            case XmlKind.t0:
                                var
                                    stringUnionKeKeyOrId = string.Empty;
                                // The parsed key goes into a local that shadows the field, and the
                                // field is set only on success, so a bad t0 keeps the previous
                                // key.
                                if (!node.AttribIteratorValue(out stringUnionKeKeyOrId) || !UnionKeKeyOrId.TryParse(stringUnionKeKeyOrId, out var fillingUnionKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    this.fillingUnionKeyOrId = fillingUnionKeyOrId;
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Child n0 elements become items owned by this object. They are added straight
                    // to the list, so loading records no tasks and raises no collection events.
                    for (var childXmlKind = node.ElementIteratorXmlKindFirst(out var element); childXmlKind != XmlKind.NotSet; childXmlKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (childXmlKind)
                        {
                            case XmlKind.n0:
                            {
                                var target = new MultiStepWideningItemRef(this);
                                // A child that fails to load stops the whole load with false, and
                                // the items read before it stay in the list.
                                if (!target.Load(element)) return false;
                                multiStepWideningItems.Add(target);
                                break;
                            }
                            default:
                                // An unknown child element only raises a warning and is skipped.
                                FileReportWriter.AddWarning(node.Name.LocalName, childXmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                case 2:
                    for (var xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.NotSet; xmlKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (xmlKind)
                        {
                            case XmlKind.Version: break;
                            case XmlKind.t0:
                                var
                                    stringUnionKeKeyOrId = string.Empty;
                                if (!node.AttribIteratorValue(out stringUnionKeKeyOrId) || !UnionKeKeyOrId.TryParse(stringUnionKeKeyOrId, out var fillingUnionKeyOrId))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    this.fillingUnionKeyOrId = fillingUnionKeyOrId;
                                }
                                break;
                            case XmlKind.t2:
                                // Reads straight into the field without the setter, so no task is
                                // recorded and no Changed event is raised.
                                if (!node.AttribIteratorValue(out isAutomatic)) { FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue); }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (var childXmlKind = node.ElementIteratorXmlKindFirst(out var element); childXmlKind != XmlKind.NotSet; childXmlKind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (childXmlKind)
                        {
                            case XmlKind.n0:
                            {
                                var target = new MultiStepWideningItemRef(this);
                                if (!target.Load(element)) return false;
                                multiStepWideningItems.Add(target);
                                break;
                            }
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, childXmlKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    break;
                default:
                    // Any other version is reported and fails the load before anything is read.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return false;
            }

            return true;
        }
    }
}
