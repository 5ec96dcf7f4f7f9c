/*
 * Holds one dimensioning table item: a fabric piece key, an orientation flag, optional measurement
 * and formula keys, a shape control id, and two child lists of size-specific and concrete
 * dimensioning data. Each property setter and each list add or remove runs the same sequence. It
 * records a transaction task with the old and new values, changes the state, marks modifyParent as
 * modified if there is one, then raises a change event. Process replays those tasks for undo and
 * redo through the same setters and list methods. CopyTo and PhxCloneIntern build deep copies
 * through the public members, and Save and Load write and read the item as a versioned YElement
 * node with short attribute names and child nodes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Dimensioning-kind table item built on the inherited modifyParent, AddTransactionTask and
    /// UpdateTableUsed, adding its own fields, children, events and its own part of saving and
    /// loading.
    /// </summary>
    internal class TableItemRefDimensioning : TableItemRefBase,ITableItemRefDimensioning
    {
        /// <summary>
        /// modifyParent may be null, as the clone passes it; SetModified calls are then skipped by
        /// the null-conditional operator until Relocate attaches a parent.
        /// </summary>
        public TableItemRefDimensioning(TableRefBase modifyParent) : base(modifyParent)
        {
        }

        public override ITableItemRefBase PhxCloneIntern()
        {
            // The clone starts without a parent, so the setters run during CopyTo mark nothing
            // modified; withKey true is passed on to the base copy.
            TableItemRefDimensioning clone = new TableItemRefDimensioning(null);
            CopyTo(clone, true);
            return clone;
        }

        public ITableItemRefDimensioning PhxClone()
        {
            // The cast succeeds because PhxCloneIntern in this class builds a
            // TableItemRefDimensioning.
            return (ITableItemRefDimensioning) PhxCloneIntern();
        }

        #region Events ***************************************************************
        /// <summary>
        /// Raised after a scalar property changes, with the enum value naming the property;
        /// handlers are kept in the WeakEvent instance below rather than in a delegate field.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefDimensioningProperties>> TableItemChanged
        {
            add { tableItemChangedEvent.Add(value); }
            remove { tableItemChangedEvent.Remove(value); }
        }
        private readonly WeakEvent tableItemChangedEvent = new WeakEvent();

        /// <summary>
        /// Raised after an entry is added to or removed from the size-specific list, carrying the
        /// change type and the entry itself; undo and redo through Process raise it too, because
        /// they call the same add and remove methods.
        /// </summary>
        public event EventHandler<EventArgs<SizeSpecificDimensioningDataChangeType, ISizeSpecificDimensioningData>> SizeSpecificDimensioningDataCollectionChanged
        {
            add { sizeSpecificDimensioningDataCollectionChangedEvent.Add(value); }
            remove { sizeSpecificDimensioningDataCollectionChangedEvent.Remove(value); }
        }
        private readonly WeakEvent sizeSpecificDimensioningDataCollectionChangedEvent = new WeakEvent();

        /// <summary>
        /// Raised after an entry is added to or removed from the concrete list, with the change
        /// type and the entry.
        /// </summary>
        public event EventHandler<EventArgs<ConcreteDimensioningDataChangeType, IConcreteDimensioningData>> ConcreteDimensioningDataCollectionChanged
        {
            add { concreateDimensionDataCollectionChangedEvent.Add(value); }
            remove { concreateDimensionDataCollectionChangedEvent.Remove(value); }
        }
        private readonly WeakEvent concreateDimensionDataCollectionChangedEvent = new WeakEvent();

        #endregion

        #region overrides

        public override TableKind Kind
        {
            get { return TableKind.Dimensioning; }
        }

        /// <summary>
        /// Moves the item under a new owner: the base part first, then tableRefBase is passed to
        /// each size-specific entry and modifyParent to each concrete entry.
        /// </summary>
        internal override void Relocate(TableRefBase tableRefBase)
        {
            base.Relocate(tableRefBase);
            foreach (var sizeData in sizeSpecificDimensioningData)
                sizeData.Relocate(tableRefBase);
            foreach (var concreteData in concreteDimensioningData)
                concreteData.Relocate(modifyParent);
        }
        #endregion

        #region properties

        public Key16 FabricPieceKey
        {
            get { return fabricPieceKey; }
            set
            {
                // Equality is tested on Key alone, so a value whose Key matches the current one is
                // dropped entirely: no task, no event, and nothing else from the new struct is
                // stored.
                if (fabricPieceKey.Key != value.Key)
                {
                    // The task is recorded before the field changes so it holds the old value;
                    // Process reads OldValue on undo and NewValue on redo.
                    AddTransactionTask(fabricPieceKey, value, TableItemRefDimensioningProperties.FabricPieceKey);
                    fabricPieceKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefDimensioningProperties.FabricPieceKey);
                }
            }
        }
        private Key16 fabricPieceKey;

        public bool IsHorizontal
        {
            get { return isHorizontal; }
            set
            {
                // Same guard, record, assign, mark and notify order as the other setters; setting
                // the current value does nothing.
                if (isHorizontal != value)
                {
                    AddTransactionTask(isHorizontal, value, TableItemRefDimensioningProperties.IsHorizontal);
                    isHorizontal = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefDimensioningProperties.IsHorizontal);
                }
            }
        }
        private bool isHorizontal;

        public Key16? MeasurementKey
        {
            get { return measurementKey; }
            set
            {
                // Nullable Equals treats two nulls as equal and null against a value as different,
                // so assigning null when already null does nothing.
                if (!measurementKey.Equals(value))
                {
                    AddTransactionTask(measurementKey, value, TableItemRefDimensioningProperties.MeasurementKey);
                    // Table usage moves from the old measurement key to the new one before the
                    // field is overwritten; null on either side is passed as Key16.Empty, so
                    // clearing key K calls UpdateTableUsed(K, Key16.Empty, Measurement2, this).
                    UpdateTableUsed(measurementKey ?? Key16.Empty, value ?? Key16.Empty, TableKind.Measurement2, this);
                    measurementKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefDimensioningProperties.MeasurementKey);
                }
            }
        }
        private Key16? measurementKey;

        public Key16? FormulaKey
        {
            get { return formulaKey; }
            set
            {
                if (!formulaKey.Equals(value))
                {
                    AddTransactionTask(formulaKey, value, TableItemRefDimensioningProperties.FormulaKey);
                    // Same usage bookkeeping as MeasurementKey, but against the Formula table
                    // kind.
                    UpdateTableUsed(formulaKey ?? Key16.Empty, value ?? Key16.Empty, TableKind.Formula, this);
                    formulaKey = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefDimensioningProperties.FormulaKey);
                }
            }
        }
        private Key16? formulaKey;

        public Guid ShapeTypeControlId
        {
            get { return shapeTypeControlId; }
            set
            {
                if (shapeTypeControlId != value)
                {
                    AddTransactionTask(shapeTypeControlId, value, TableItemRefDimensioningProperties.ShapeTypeControlId);
                    shapeTypeControlId = value;
                    modifyParent?.SetModified();
                    FireTableItemChangedEvent(TableItemRefDimensioningProperties.ShapeTypeControlId);
                }
            }
        }
        private Guid shapeTypeControlId;


        /// <summary>
        /// Returns the internal list itself behind a read-only interface, so callers see later
        /// changes; edits must go through the add and remove methods to produce tasks and events.
        /// </summary>
        public IReadOnlyList<ISizeSpecificDimensioningData> SizeSpecificDimensioningDataCollection
        {
            get { return sizeSpecificDimensioningData; }
        }
        public ISizeSpecificDimensioningData CreateSizeSpecificDimensioningData()
        {
            // Returns a detached entry with no parent; it takes this item's parent only when
            // passed to AddSizeSpecificDimensioningData.
            return new SizeSpecificDimensioningData(null);
        }
        public void AddSizeSpecificDimensioningData(ISizeSpecificDimensioningData value)
        {
            // Only the concrete SizeSpecificDimensioningData type is accepted; any other
            // implementation of the interface is ignored without error. Nothing checks for an
            // entry already in the list, so adding the same one twice stores it twice.
            if (value is SizeSpecificDimensioningData valueType)
            {
                // The entry is attached to this item's parent before the task is recorded and the
                // entry is stored.
                valueType.Relocate(modifyParent);

                AddTransactionTask(null, valueType, SizeSpecificDimensioningDataChangeType.Added);
                sizeSpecificDimensioningData.Add(valueType);
                modifyParent?.SetModified();
                FireCollectionChangedEvent(SizeSpecificDimensioningDataChangeType.Added, valueType);
            }
        }
        public bool RemoveSizeSpecificDimensioningData(ISizeSpecificDimensioningData value)
        {
            // Returns false and records nothing when the value is of another type or is not in the
            // list; List.Remove drops only the first occurrence.
            if (value is SizeSpecificDimensioningData valueType && sizeSpecificDimensioningData.Remove(valueType))
            {
                AddTransactionTask(valueType, null, SizeSpecificDimensioningDataChangeType.Removed);
                // Detaches the removed entry from the parent; an undo that re-adds it reattaches
                // it inside AddSizeSpecificDimensioningData.
                valueType.Relocate(null);
                modifyParent?.SetModified();
                FireCollectionChangedEvent(SizeSpecificDimensioningDataChangeType.Removed, valueType);

                return true;
            }
            return false;
        }
        public void ClearAllSizeSpecificDimensioningData()
        {
            // Iterates a ToList snapshot because each removal changes the live list, and
            // enumerating it directly would throw InvalidOperationException; entries are removed
            // one by one, so each yields its own task and Removed event.
            sizeSpecificDimensioningData.ToList().ForEach(x => RemoveSizeSpecificDimensioningData(x));
        }
        /// <summary>
        /// Typed as the concrete class so entries can be relocated and saved without casts.
        /// </summary>
        private readonly List<SizeSpecificDimensioningData> sizeSpecificDimensioningData = new List<SizeSpecificDimensioningData>();



        public IReadOnlyList<IConcreteDimensioningData> ConcreteDimensioningDataCollection
        {
            get { return concreteDimensioningData; }
        }
        public IConcreteDimensioningData CreateConcreteDimensioningData()
        {
            return new ConcreteDimensioningData(null);
        }
        /// <summary>
        /// Same rules as AddSizeSpecificDimensioningData: other interface implementations are
        /// ignored and duplicates are not checked.
        /// </summary>
        public void AddConcreteDimensioningData(IConcreteDimensioningData value)
        {
            if (value is ConcreteDimensioningData valueType)
            {
                valueType.Relocate(modifyParent);

                AddTransactionTask(null, valueType, ConcreteDimensioningDataChangeType.Added);
                concreteDimensioningData.Add(valueType);
                modifyParent?.SetModified();
                FireCollectionChangedEvent(ConcreteDimensioningDataChangeType.Added, valueType);
            }
        }
        /// <summary>
        /// Returns false when the value is of another type or not present; otherwise records the
        /// removal, detaches the entry and raises Removed.
        /// </summary>
        public bool RemoveConcreteDimensioningData(IConcreteDimensioningData value)
        {
            if (value is ConcreteDimensioningData valueType && concreteDimensioningData.Remove(valueType))
            {
                AddTransactionTask(valueType, null, ConcreteDimensioningDataChangeType.Removed);
                valueType.Relocate(null);
                modifyParent?.SetModified();
                FireCollectionChangedEvent(ConcreteDimensioningDataChangeType.Removed, valueType);

                return true;
            }
            return false;
        }
        public void ClearAllConcreteDimensioningData()
        {
            // Removes over a snapshot for the same reason as the size-specific clear, one task and
            // event per entry.
            concreteDimensioningData.ToList().ForEach(x => RemoveConcreteDimensioningData(x));
        }
        private readonly List<ConcreteDimensioningData> concreteDimensioningData = new List<ConcreteDimensioningData>();

        #endregion

        #region methods

        public override void CopyTo(ITableItemRefBase item, bool withKey)
        {
            // The unchecked cast throws InvalidCastException when item is not a
            // TableItemRefDimensioning.
            CopyTo((TableItemRefDimensioning)item, withKey);
        }

        /// <summary>
        /// Deep copy through the target's public setters and list methods, so the target records
        /// tasks and raises events for each field that differs; withKey defaults to false for
        /// direct calls, while the clone passes true.
        /// </summary>
        public void CopyTo(TableItemRefDimensioning target, bool withKey = false)
        {
            base.CopyTo(target, withKey);
            target.FabricPieceKey = fabricPieceKey;
            target.IsHorizontal = isHorizontal;
            target.MeasurementKey = measurementKey;
            target.FormulaKey = formulaKey;
            target.ShapeTypeControlId = shapeTypeControlId;
            // The target's old entries are cleared first, so the copy replaces rather than merges:
            // a source with 2 entries copied onto a target with 3 leaves the target with 2 new
            // copies.
            target.ClearAllSizeSpecificDimensioningData();
            foreach (var source in sizeSpecificDimensioningData)
            {
                // Each copy comes from the target's factory and is filled by source.CopyTo before
                // it is added, so source and target never share an entry object.
                var copy = target.CreateSizeSpecificDimensioningData();
                source.CopyTo(copy);
                target.AddSizeSpecificDimensioningData(copy);
            }
            target.ClearAllConcreteDimensioningData();
            foreach (var source in concreteDimensioningData)
            {
                var copy = target.CreateConcreteDimensioningData();
                source.CopyTo(copy);
                target.AddConcreteDimensioningData(copy);
            }
        }

        protected override void FireTableItemChangedEvent(TableItemRefBaseProperties property)
        {
            // Maps a base property value to the dimensioning enum by name through ToString and
            // Enum.Parse; Enum.Parse throws ArgumentException when this enum has no member of that
            // name, so each base property fired here needs a same-named member.
            var dimensioningProperty = (TableItemRefDimensioningProperties)Enum.Parse(typeof(TableItemRefDimensioningProperties), property.ToString());
            FireTableItemChangedEvent(dimensioningProperty);
        }

        private void FireTableItemChangedEvent(TableItemRefDimensioningProperties property)
        {
            // This item is the sender; the args carry only which property changed, not its values.
            tableItemChangedEvent.FireEvent(this, new EventArgs<TableItemRefDimensioningProperties>(property));
        }

        private void FireCollectionChangedEvent(SizeSpecificDimensioningDataChangeType type, ISizeSpecificDimensioningData data)
        {
            sizeSpecificDimensioningDataCollectionChangedEvent.FireEvent(this, new EventArgs<SizeSpecificDimensioningDataChangeType, ISizeSpecificDimensioningData>(type, data));
        }
        private void FireCollectionChangedEvent(ConcreteDimensioningDataChangeType type, IConcreteDimensioningData data)
        {
            concreateDimensionDataCollectionChangedEvent.FireEvent(this, new EventArgs<ConcreteDimensioningDataChangeType, IConcreteDimensioningData>(type, data));
        }
        #endregion

        #region Load\Save system

        public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Base properties are handled by base.Process first; the branches below match on the
            // runtime type of Property, so each handles only task kinds this class records.
            base.Process(dataTaskRef, processType);
            if (dataTaskRef.Property is TableItemRefDimensioningProperties dimensioningProperty)
            {
                switch (dimensioningProperty)
                {
                    case TableItemRefDimensioningProperties.FabricPieceKey:
                        // Undo writes OldValue and every other processType writes NewValue, both
                        // through the setter, so the change is marked, AddTransactionTask is
                        // called again and the event fires as for a user edit; the cast type must
                        // match what the setter recorded.
                        FabricPieceKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefDimensioningProperties.MeasurementKey:
                        MeasurementKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefDimensioningProperties.FormulaKey:
                        FormulaKey = processType == ProcessType.Undo ? ((IDataTaskRef<Key16?>)dataTaskRef).OldValue : ((IDataTaskRef<Key16?>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefDimensioningProperties.IsHorizontal:
                        IsHorizontal = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;
                    case TableItemRefDimensioningProperties.ShapeTypeControlId:
                        ShapeTypeControlId = processType == ProcessType.Undo ? ((IDataTaskRef<Guid>)dataTaskRef).OldValue : ((IDataTaskRef<Guid>)dataTaskRef).NewValue;
                        break;
                    default:
                        // A TableItemRefDimensioningProperties member with no case here throws
                        // ArgumentOutOfRangeException.
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is SizeSpecificDimensioningDataChangeType sizeSpecificDimensioningDataChangeType)
            {
                switch (sizeSpecificDimensioningDataChangeType)
                {
                    case (SizeSpecificDimensioningDataChangeType.Added):
                        // An Added task holds the entry in NewValue with a null OldValue, as
                        // AddSizeSpecificDimensioningData records it; undo removes that same
                        // entry, redo adds it back, and a null NewValue makes the task do nothing.
                        if (((IDataTaskRef<SizeSpecificDimensioningData>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                RemoveSizeSpecificDimensioningData(((IDataTaskRef<SizeSpecificDimensioningData>)dataTaskRef).NewValue);
                            }
                            else
                            {
                                AddSizeSpecificDimensioningData(((IDataTaskRef<SizeSpecificDimensioningData>)dataTaskRef).NewValue);
                            }
                        }
                        break;
                    case (SizeSpecificDimensioningDataChangeType.Removed):
                        // A Removed task holds the entry in OldValue; undo re-adds it, relocating
                        // it to the current parent, and redo removes it again. A re-added entry
                        // goes to the end of the list, not its former index.
                        if (((IDataTaskRef<SizeSpecificDimensioningData>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                AddSizeSpecificDimensioningData(((IDataTaskRef<SizeSpecificDimensioningData>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                RemoveSizeSpecificDimensioningData(((IDataTaskRef<SizeSpecificDimensioningData>)dataTaskRef).OldValue);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            else if (dataTaskRef.Property is ConcreteDimensioningDataChangeType)
            {
                // Mirrors the size-specific branch for concrete entries: Added tasks use NewValue,
                // Removed tasks use OldValue, and undo inverts the operation.
                switch ((ConcreteDimensioningDataChangeType)dataTaskRef.Property)
                {
                    case ConcreteDimensioningDataChangeType.Added:
                        if (((IDataTaskRef<ConcreteDimensioningData>)dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                RemoveConcreteDimensioningData(((IDataTaskRef<ConcreteDimensioningData>)dataTaskRef).NewValue);
                            }
                            else
                            {
                                AddConcreteDimensioningData(((IDataTaskRef<ConcreteDimensioningData>)dataTaskRef).NewValue);
                            }
                        }
                        break;
                    case ConcreteDimensioningDataChangeType.Removed:
                        if (((IDataTaskRef<ConcreteDimensioningData>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                AddConcreteDimensioningData(((IDataTaskRef<ConcreteDimensioningData>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                RemoveConcreteDimensioningData(((IDataTaskRef<ConcreteDimensioningData>)dataTaskRef).OldValue);
                            }
                        }
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema gives the version to write for this data set: -1 skips the item and
            // returns null, 1 is the only layout written, and any other value throws
            // VersionNotFoundException naming the type and the version.
            switch (schema[StorageDataIdentifier.dataset219])
            {
                case -1:
                    return null;
                case 1:
                    // Attributes are written only for non-default values, so an item with key 0,
                    // false, an empty Guid and no optional keys gets no t0 to t4 attributes; Load
                    // leaves those fields untouched when an attribute is absent.
                    if (fabricPieceKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", (int)fabricPieceKey.Key);
                    }
                    if (isHorizontal)
                    {
                        targetNode.SetAttributeValue("t1", isHorizontal);
                    }
                    if (shapeTypeControlId != Guid.Empty)
                    {
                        targetNode.SetAttributeValue("t2", shapeTypeControlId);
                    }
                    if (measurementKey.HasValue)
                    {
                        targetNode.SetAttributeValue("t3", (int)measurementKey.Value.Key);
                    }
                    if (formulaKey.HasValue)
                    {
                        targetNode.SetAttributeValue("t4", (int)formulaKey.Value.Key);
                    }
                    if (formulaKey.HasValue)
                    {
                        targetNode.SetAttributeValue("t4", (int)formulaKey.Value.Key);
                    }

                    // Each entry is saved into its own element, n0 for size-specific and n1 for
                    // concrete, in list order, followed by the base part in a pb element.
                    foreach (var data in sizeSpecificDimensioningData)
                    {
                        targetNode.Add(data.Save(schema, new YElement("n0")));
                    }
                    foreach (var data in concreteDimensioningData)
                    {
                        targetNode.Add(data.Save(schema, new YElement("n1")));
                    }
                    targetNode.Add(base.Save(schema, new YElement("pb")));


                    // The version attribute v is added only when something was written, so a node
                    // that stayed empty gets no v and the method returns null for it.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset219]);
                    }
                    break;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset219]);
            }
            return targetNode.HasAttributes ? targetNode : null;
        }

        public override bool Load(YElement node)
        {
            // The version decides the handling: -1 is logged as a WrongNode error and ends the
            // load with false, 1 is parsed below, and any other value is logged as
            // VersionUnsupported.
            var version = node.VersionAttribute();
            switch (version)
            {
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                case 1:
                    // Attributes are visited through the node's attribute iterator until it yields
                    // XmlKind.None; fields are assigned directly rather than through setters, so
                    // loading them records no tasks, raises no TableItemChanged events and makes
                    // no UpdateTableUsed calls.
                    XmlKind attribKind = (XmlKind)node.AttribIteratorXmlKindFirst();
                    while (attribKind != XmlKind.None)
                    {
                        switch (attribKind)
                        {
                            // The version was already read above, so its attribute is skipped
                            // without a warning.
                            case XmlKind.Version:
                                break;

                            case XmlKind.FabricPieceKey:
                                if (!node.AttribIteratorValue(out fabricPieceKey))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                }
                                break;

                            case XmlKind.IsHorizontal:
                                if (!node.AttribIteratorValue(out isHorizontal))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                }
                                break;

                            case XmlKind.ShapeTypeControlId:
                                // If the attribute value cannot be read, TryParse is skipped and
                                // the field keeps its value; if it is read but is not a valid
                                // Guid, TryParse sets the field to Guid.Empty. Both cases log
                                // ValueIgnored.
                                if (!( node.AttribIteratorValue(out string guidString) && Guid.TryParse(guidString, out shapeTypeControlId) ))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                }
                                break;

                            case XmlKind.MeasurementKey:
                                // The key is read into a local first, so the nullable field is
                                // assigned only on success and otherwise keeps its previous value.
                                if (!node.AttribIteratorValue(out Key16 measurementKeyValue))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                }
                                else
                                {
                                    measurementKey = measurementKeyValue;
                                }
                                break;

                            case XmlKind.FormulaKey:
                                if (!node.AttribIteratorValue(out Key16 formulaKeyValue))
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                }
                                else
                                {
                                    formulaKey = formulaKeyValue;
                                }
                                break;

                            default:
                                // Unknown attribute kinds are reported and skipped instead of
                                // failing the load.
                                FileReportWriter.AddWarning(node.Name.LocalName, attribKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        attribKind = (XmlKind)node.AttribIteratorXmlKindNext();
                    }
                    // Child elements are walked the same way; the iterator hands back each element
                    // in xElement and uses it to find the next one.
                    XmlKind elementsKind = (XmlKind)node.ElementIteratorXmlKindFirst(out YElement xElement);
                    while (elementsKind != XmlKind.None)
                    {
                        switch (elementsKind)
                        {
                            case XmlKind.SizeSpecificDimensioningData:
                                // Each child is loaded into a new detached entry and then added
                                // through AddSizeSpecificDimensioningData, which relocates it,
                                // records a task and raises Added; a child that fails to load ends
                                // the load with false, leaving earlier entries in place.
                                ISizeSpecificDimensioningData sizeSpecificDimensioningData = CreateSizeSpecificDimensioningData();
                                if (!sizeSpecificDimensioningData.Load(xElement))
                                {
                                    return false;
                                }

                                AddSizeSpecificDimensioningData(sizeSpecificDimensioningData);
                                break;

                            case XmlKind.ConcreteDimensioningData:
                                // Concrete children follow the same pattern: a failed load returns
                                // false at once, and a successful one is added with its task and
                                // event.
                                IConcreteDimensioningData concreteDimensioningData = CreateConcreteDimensioningData();
                                if (!concreteDimensioningData.Load(xElement))
                                {
                                    return false;
                                }

                                AddConcreteDimensioningData(concreteDimensioningData);
                                break;

                            case XmlKind.TableRefBase:
                                // The pb element written by Save carries the base part and is
                                // handed to base.Load; a failure there also ends the load with
                                // false.
                                if (!base.Load(xElement))
                                {
                                    return false;
                                }

                                break;

                            default:
                                // Unknown child elements are reported by name and skipped, so the
                                // remaining children still load.
                                FileReportWriter.AddWarning(node.Name.LocalName, xElement.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                        elementsKind = (XmlKind)node.ElementIteratorXmlKindNext(xElement);
                    }
                    break;

                default:
                    // Unlike -1, an unsupported version is only logged: nothing is read and the
                    // method still returns true with the item's current values.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                    break;
            }
            return true;
        }
        #endregion
    }
}
