/*
 * Holds one range attribute of a shape: a colour key, a range type key, two fill references, a
 * stacking index, a list of row ranges and at most one control-data object per ControlDataKind.
 * Every public setter and the control-data add and remove methods follow the same path: hand the
 * old and new value to the transaction manager, store the value, mark the owning SingleShapeData
 * modified, then raise Changed or ControlDataCollectionChanged. Process replays those recorded
 * tasks for undo and redo by going back through the same setters. Save writes the state as
 * attributes t0 to t4 with n0 and n1 child elements, and Load reads that layout back. Convert
 * reads a version-3 layout with other attribute kinds, and both readers write fields directly, so
 * reading records no tasks, marks no shape and fires no events.
 */
namespace Phx.Components.Data.PatternData.Shape
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml.Linq;
    using System.Xml.Serialization;
    using JetBrains.Annotations;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Infrastructure;

    /// <summary>
    /// Reached through IRangeAttributeItem; changes made through its members can be undone and
    /// redone by Process, while Load and Convert fill it silently.
    /// </summary>
    internal class RangeAttributeItem : IRangeAttributeItem
    {
        /// <summary>
        /// Owning shape, which may be null; every mutation uses a null-conditional call on it, so
        /// an item without an owner still changes and fires events but marks nothing modified.
        /// </summary>
        private SingleShapeData singleShape;

        /// <summary>
        /// Holds the handlers added through the Changed event accessors; FireItemChangedEvent
        /// raises them.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new ();

        /// <summary>
        /// Holds the handlers added through ControlDataCollectionChanged; raised only from
        /// FireControlDataCollectionChangedEvent.
        /// </summary>
        [NotNull]
        private readonly WeakEvent controlDataChangedEvent = new ();

        /// <summary>
        /// Keyed by each object's own Kind, so a kind can appear at most once; SetControlDataValue
        /// will not replace an existing kind, while Load and Convert overwrite it.
        /// </summary>
        [NotNull]
        private readonly Dictionary<ControlDataKind, ControlDataBase> controlData = new ();

        /// <summary>
        /// Compared and saved only through its Key member; a Key of 0 counts as unset and is not
        /// written by Save.
        /// </summary>
        private Key16 knittingRangeTypeKey;

        /// <summary>
        /// Starts as an empty array rather than null so that Save can loop over it on a fresh item;
        /// Load and Convert replace the whole array at the end of a successful read.
        /// </summary>
        private Range<ushort>[] rowRanges = Array.Empty<Range<ushort>>();

        /// <summary>
        /// Like the range type key, changes are detected and saves decided by the Key member alone.
        /// </summary>
        private Key16 colorKey;

        /// <summary>
        /// Skipped by Save while IsEmpty is true.
        /// </summary>
        private UnionKeKeyOrId fillElement;

        /// <summary>
        /// Read only by Load (attribute t4) and never by Convert, so after Convert it keeps
        /// whatever value it had.
        /// </summary>
        private UnionKeyOrId fillPatternElement;

        /// <summary>
        /// Saved only when non-zero, so 0 is the value a reloaded item gets when the attribute is
        /// absent.
        /// </summary>
        private int zIndex;

        /// <summary>
        /// Initializes a new instance of the <see cref="RangeAttributeItem"/> class.
        /// </summary>
        public RangeAttributeItem([CanBeNull] SingleShapeData singleShape)
        {
            // The owner is kept so that later changes can mark it modified; it is not told about
            // this item here.
            this.singleShape = singleShape;
        }

        /// <summary>
        /// Leaves the owner null; PhxClone uses this, so a clone marks no shape modified until
        /// SingleShape is set.
        /// </summary>
        internal RangeAttributeItem()
        {
        }

        /// <summary>
        /// Creates a clone of this instance.
        /// </summary>
        /// <returns>Cloned instance.</returns>
        [NotNull]
        public IRangeAttributeItem PhxClone()
        {
            // Built without an owner; CopyTo then fills it through the public setters, so the copy
            // is recorded with the transaction manager and raises its own events.
            var result = new RangeAttributeItem();
            // Row ranges are handed over as the same array reference, so the clone and the source
            // share one array until one of them assigns a new one.
            this.CopyTo(result);

            return result;
        }

        /// <summary>
        /// Lets the owning shape attach or detach the item after construction; the setter records
        /// no task and fires no event.
        /// </summary>
        internal SingleShapeData SingleShape
        {
            get => this.singleShape;
            set => this.singleShape = value;
        }

        /************************** INTERFACE IMPLEMENTATION *****************************/

        public bool Convert(YElement node)
        {
            // Reads a node in the version-3 layout; -1 means the node carries no usable version
            // and fails the read, and any other version is logged but still returns true with all
            // fields left unchanged.
            switch (node.VersionAttribute())
            {
                // A failure here is reported before returning false, so the caller's report
                // already holds the reason.
                case -1:
                    FileReportWriter.AddError(
                        node.Name.LocalName,
                        node.Name.ToString(),
                        FileReport.ErrorType.WrongNode,
                        true);
                    return false;

                // Attribute values are written straight into the fields; on a bad value the error
                // is logged and reading continues with the next attribute.
                case 3:
                {
                    // Attribute kinds not matched below fall through the switch without a warning
                    // and are ignored.
                    for (var attribute = node.AttribIteratorXmlKindFirst();
                         attribute != XmlKind.None;
                         attribute = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribute)
                        {

                            // Read directly as a Key16, unlike Load, which reads a string and
                            // parses it.
                            case XmlKind.t5:
                                if (!node.AttribIteratorValue(out this.colorKey))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            // Both the read and the parse must succeed; a failed parse may still
                            // have written to fillElement through the out argument.
                            case XmlKind.t6:
                            {
                                if (!node.AttribIteratorValue(out string valueStr) ||
                                    !UnionKeKeyOrId.TryParse(valueStr, out this.fillElement))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }

                            // Holds the range type key in this layout; Load reads the same value
                            // from t3.
                            case XmlKind.t7: // type
                                if (!node.AttribIteratorValue(out this.knittingRangeTypeKey))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            // A non-numeric value is logged and zIndex keeps whatever the failed
                            // read left in it.
                            case XmlKind.t8:
                                if (!node.AttribIteratorValue(out this.zIndex))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;
                        }
                    }

                    // Ranges are collected first and only stored at the end, so an early return
                    // false leaves the previous row ranges in place.
                    var list = new List<Range<ushort>>();
                    // Child elements are matched by local name; any name other than pb, n0 and n1
                    // is logged as ignored.
                    foreach (YElement element in node.Elements())
                    {
                        switch (element.Name.LocalName)
                        {
                            // Only the t0 attribute of a pb element is looked at, and its value is
                            // never stored; it is only checked.
                            case "pb":
                                for (var pBAttribute = element.AttribIteratorXmlKindFirst();
                                     pBAttribute != XmlKind.None;
                                     pBAttribute = element.AttribIteratorXmlKindNext())
                                {
                                    switch (pBAttribute)
                                    {

                                        case XmlKind.t0:
                                            // A value that does not read as a ushort is logged and
                                            // the loop goes on to the next pb attribute.
                                            if (!element.AttribIteratorValue(out ushort t0Value))
                                            {
                                                FileReportWriter.AddError(
                                                    node.Name.LocalName,
                                                    pBAttribute,
                                                    FileReport.ErrorType.InvalidValue);
                                            }
                                            else if (t0Value % 500 == 0)
                                            {
                                                // Any multiple of 500 stops the whole read: 1000
                                                // gives remainder 0 and returns false, 0 does as
                                                // well, while 750 leaves 250 and reading continues.
                                                return false;
                                            }

                                            break;
                                    }
                                }

                                break;

                            // Each n0 element holds one range as text; an unparsable one is logged
                            // and left out, so the stored array can be shorter than the number of
                            // n0 elements.
                            case "n0":
                                if (Range<ushort>.TryParse(element.Value, out var range))
                                {
                                    list.Add(range);
                                }
                                else
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        element.Name.LocalName,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            // Each child of n1 is one control-data object whose element name names
                            // its kind.
                            case "n1":
                                // Supplies a default object for each kind; that default is cloned
                                // and then loaded, so values missing from the node keep the
                                // default.
                                var defaultControlData = new DefaultControlDataOfState();
                                foreach (YElement controlDataNode in element.Elements())
                                {
                                    ControlDataBase data;
                                    // The name is first tried as a ControlDataKind directly;
                                    // failing that, the first eleven characters (the length of
                                    // "CONTROLDATA") are cut off and the rest is tried, whatever
                                    // those first characters were.
                                    if (Enum.TryParse(controlDataNode.Name.LocalName, out ControlDataKind myDataKind))
                                    {
                                        data = (ControlDataBase)defaultControlData.Get(myDataKind)
                                            .PhxClone();
                                    }
                                    else if (Enum.TryParse(
                                                 controlDataNode.Name.LocalName.Substring(
                                                     "CONTROLDATA".Length),
                                                 out myDataKind))
                                    {
                                        data = (ControlDataBase)defaultControlData.Get(myDataKind)
                                            .PhxClone();
                                    }
                                    else
                                    {
                                        // An unknown kind is logged and skipped, and the other
                                        // control-data children are still read.
                                        FileReportWriter.AddError(
                                            node.Name.LocalName,
                                            controlDataNode.Name.LocalName,
                                            FileReport.ErrorType.NotImplemented);
                                        continue;
                                    }

                                    // A control-data object that fails to load fails the whole
                                    // read; attribute fields and control data read before this
                                    // point stay as already set.
                                    if (!data.Load(controlDataNode))
                                    {
                                        return false;
                                    }

                                    // Indexer assignment, so a second child of the same kind
                                    // replaces the first; existing entries of other kinds are
                                    // kept.
                                    this.controlData[data.Kind] = data;
                                }

                                break;

                            // Logged as a warning only; the element is skipped and reading
                            // continues.
                            default:
                                FileReportWriter.AddWarning(
                                    node.Name.LocalName,
                                    element.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Replaces the array in one step without the setter, so no transaction task or
                    // Changed event results.
                    this.rowRanges = list.ToArray();
                    return true;
                }

                // An unsupported version is reported but true is returned, so callers see success
                // while nothing has been read.
                default:
                    FileReportWriter.AddError(
                        node.Name.LocalName,
                        nameof(XmlKind.VersionAttribute),
                        FileReport.ErrorType.VersionUnsupported);
                    return true;
            }
        }

        /// <summary>
        /// Occurs when a property is changed.
        /// </summary>
        public event EventHandler<EventArgs<RangeAttributeItemProperties>> Changed
        {
            // Subscriptions are stored in the WeakEvent rather than in a compiler-generated
            // delegate field.
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        /// <summary>
        /// Occurs when a control data is changed.
        /// </summary>
        public event EventHandler<EventArgs<RangeAttributeControlDataChangeType, IControlDataBaseRw>>
            ControlDataCollectionChanged
        {
            // The event type uses RangeAttributeControlDataChangeType, while
            // FireControlDataCollectionChangedEvent builds its arguments from
            // ControlDataChangeType.
            add => this.controlDataChangedEvent.Add(value);
            remove => this.controlDataChangedEvent.Remove(value);
        }

        /// <summary>
        /// Same pattern as every setter below: record the task with the old value, store, mark the
        /// owner modified, then fire, so handlers already read the new value.
        /// </summary>
        public Key16 KnittingRangeTypeKey
        {
            get => this.knittingRangeTypeKey;
            set
            {
                // Only the Key members are compared; two keys with equal Key count as no change
                // and nothing is recorded.
                if (this.knittingRangeTypeKey.Key != value.Key)
                {
                    // Passed before the field is overwritten, because the task needs the old value
                    // for undo.
                    this.AddTransactionTask(
                        this.knittingRangeTypeKey,
                        value,
                        RangeAttributeItemProperties.KnittingRangeTypeKey);
                    this.knittingRangeTypeKey = value;
                    // Marking the owner before firing means handlers that check the shape already
                    // see it modified.
                    this.singleShape?.SetModified();
                    this.FireItemChangedEvent(RangeAttributeItemProperties.KnittingRangeTypeKey);
                }
            }
        }

        /// <summary>
        /// Excluded from XmlSerializer; Save and Load write the ranges as n0 elements instead.
        /// </summary>
        [XmlIgnore]
        public Range<ushort>[] RowRanges
        {
            get => this.rowRanges;
            set
            {
                // Compared by reference: a new array with the same contents counts as a change,
                // while editing elements of the current array changes nothing here and raises no
                // event.
                if (this.rowRanges != value)
                {
                    // Stores the old and new array references, so undo brings back the earlier
                    // array object itself.
                    this.AddTransactionTask(this.rowRanges, value, RangeAttributeItemProperties.RowRanges);
                    this.rowRanges = value;
                    this.singleShape?.SetModified();
                    this.FireItemChangedEvent(RangeAttributeItemProperties.RowRanges);
                }
            }
        }

        /// <summary>
        /// A colour with Key 0 is not written by Save, so setting Key 0 and saving drops the
        /// attribute.
        /// </summary>
        public Key16 ColorKey
        {
            get => this.colorKey;
            set
            {
                // As for the range type key, equality is decided by Key alone.
                if (this.colorKey.Key != value.Key)
                {
                    this.AddTransactionTask(this.colorKey, value, RangeAttributeItemProperties.ColorKey);
                    this.colorKey = value;
                    this.singleShape?.SetModified();
                    this.FireItemChangedEvent(RangeAttributeItemProperties.ColorKey);
                }
            }
        }

        /// <summary>
        /// Uses the inequality operator of UnionKeKeyOrId to decide whether anything changed.
        /// </summary>
        public UnionKeKeyOrId FillElement
        {
            get => this.fillElement;
            set
            {
                // Equal values return without recording a task or firing Changed.
                if (this.fillElement != value)
                {
                    this.AddTransactionTask(
                        this.fillElement,
                        value,
                        RangeAttributeItemProperties.FillElement);
                    this.fillElement = value;
                    this.singleShape?.SetModified();
                    this.FireItemChangedEvent(RangeAttributeItemProperties.FillElement);
                }
            }
        }

        /// <summary>
        /// Same pattern as FillElement but for the UnionKeyOrId type, saved as t4.
        /// </summary>
        public UnionKeyOrId FillPatternElement
        {
            get => this.fillPatternElement;
            set
            {
                if (this.fillPatternElement != value)
                {
                    this.AddTransactionTask(
                        this.fillPatternElement,
                        value,
                        RangeAttributeItemProperties.FillPatternElement);
                    this.fillPatternElement = value;
                    this.singleShape?.SetModified();
                    this.FireItemChangedEvent(RangeAttributeItemProperties.FillPatternElement);
                }
            }
        }

        /// <summary>
        /// Plain integer comparison; for example setting 3 while 3 is stored does nothing, and
        /// setting 4 records the pair 3 and 4.
        /// </summary>
        public int ZIndex
        {
            get => this.zIndex;
            set
            {
                if (this.zIndex != value)
                {
                    this.AddTransactionTask(
                        this.zIndex,
                        value,
                        RangeAttributeItemProperties.ZIndex);
                    this.zIndex = value;
                    this.singleShape?.SetModified();
                    this.FireItemChangedEvent(RangeAttributeItemProperties.ZIndex);
                }
            }
        }

        /// <summary>
        /// A live view of the dictionary's values, so it reflects later adds and removes; it is not
        /// a snapshot.
        /// </summary>
        [XmlIgnore]
        public IReadOnlyCollection<IControlDataBaseRw> ControlDataValues => this.controlData.Values;

        /// <summary>
        /// Adds only when no object of the same kind is stored; with the kind already present the
        /// call does nothing, so replacing needs RemoveControlDataValue first.
        /// </summary>
        public void SetControlDataValue(IControlDataBaseRw value)
        {
            // The check is by kind, not by object, so a different object of an existing kind is
            // ignored.
            if (!this.controlData.ContainsKey(value.Kind))
            {
                this.AddTransactionTask(
                    null,
                    value,
                    ControlDataChangeType.Added);
                // The cast requires the value to be a ControlDataBase; any other
                // IControlDataBaseRw throws InvalidCastException here, after the task has already
                // been handed to the transaction manager.
                this.controlData[value.Kind] = (ControlDataBase)value;
                this.singleShape?.SetModified();
                this.FireControlDataCollectionChangedEvent(
                    ControlDataChangeType.Added,
                    value);
            }
        }

        /// <summary>
        /// Removes whatever object is stored under the value's kind, even if it is not the same
        /// object that was passed in.
        /// </summary>
        public void RemoveControlDataValue(IControlDataBaseRw value)
        {
            // Calling it for a kind that is not stored does nothing: no task, no event.
            if (this.controlData.ContainsKey(value.Kind))
            {
                this.AddTransactionTask(
                    value,
                    null,
                    ControlDataChangeType.Removed);
                // The task and the event carry the passed value, not necessarily the object that
                // was stored.
                this.controlData.Remove(value.Kind);
                this.singleShape?.SetModified();
                this.FireControlDataCollectionChangedEvent(
                    ControlDataChangeType.Removed,
                    value);
            }
        }

        /// <summary>
        /// Each kind is removed by its own call, so each removal records its own task and fires its
        /// own event.
        /// </summary>
        public void ClearAllControlData()
        {
            // ToList takes a snapshot first, because RemoveControlDataValue changes the dictionary
            // while the loop is still running.
            this.controlData.ToList().ForEach(cd => this.RemoveControlDataValue(cd.Value));
        }

        /// <summary>
        /// Copies settings of this instance to another.
        /// </summary>
        /// <param name="target">Target instance to copy to.</param>
        public void CopyTo([NotNull] RangeAttributeItem target)
        {
            // Assigns through the target's setters, so each differing value is recorded and raises
            // Changed on the target, while equal values are skipped.
            target.KnittingRangeTypeKey = this.knittingRangeTypeKey;
            target.RowRanges = this.rowRanges;
            target.ColorKey = this.colorKey;
            target.FillElement = this.fillElement;
            target.FillPatternElement = this.fillPatternElement;
            target.ZIndex = this.zIndex;

            // Clearing first is required because SetControlDataValue skips kinds already present;
            // without it the target would keep its own objects of those kinds.
            target.ClearAllControlData();
            foreach (var cd in this.controlData.Values)
            {
                // Each source object is handed over through GetWriteable and added with the
                // target's change tracking.
                target.SetControlDataValue(cd.GetWriteable());
            }
        }

        /// <summary>
        /// Fires the <see cref="Changed"/> event.
        /// </summary>
        protected void FireItemChangedEvent(RangeAttributeItemProperties property)
        {
            // Raises Changed with the property that changed, after the new value is stored.
            this.changedEvent.FireEvent(this, new EventArgs<RangeAttributeItemProperties>(property));
        }

        /// <summary>
        /// Raises ControlDataCollectionChanged with whether an object was added or removed and
        /// which object it was.
        /// </summary>
        private void FireControlDataCollectionChangedEvent(ControlDataChangeType type, IControlDataBaseRw data)
        {
            this.controlDataChangedEvent.FireEvent(this, new EventArgs<ControlDataChangeType, IControlDataBaseRw>(type, data));
        }

        /// <inheritdoc />
        public void Process(
            IDataTaskRef dataTaskRef,
            ProcessType processType)
        {
            // Replays one recorded task: for undo the old value is written back, otherwise the new
            // one, through the setter, so the replay again reaches the transaction manager, marks
            // the owner and fires Changed.
            if (dataTaskRef.Property is RangeAttributeItemProperties propertyInner)
            {
                switch (propertyInner)
                {
                    case RangeAttributeItemProperties.KnittingRangeTypeKey:
                        // The cast must match what the setter recorded; KnittingRangeTypeKey tasks
                        // are recorded with Key16 values, so IDataTaskRef<Key16> fits.
                        this.KnittingRangeTypeKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case RangeAttributeItemProperties.RowRanges:
                        this.RowRanges = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Range<ushort>[]>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Range<ushort>[]>)dataTaskRef).NewValue;
                        break;

                    case RangeAttributeItemProperties.ColorKey:
                        this.ColorKey = processType == ProcessType.Undo
                            ? ((IDataTaskRef<Key16>)dataTaskRef).OldValue
                            : ((IDataTaskRef<Key16>)dataTaskRef).NewValue;
                        break;

                    case RangeAttributeItemProperties.FillElement:
                        this.FillElement = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case RangeAttributeItemProperties.FillPatternElement:
                        this.FillPatternElement = processType == ProcessType.Undo
                            ? ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).OldValue
                            : ((IDataTaskRef<UnionKeyOrId>)dataTaskRef).NewValue;
                        break;

                    case RangeAttributeItemProperties.ZIndex:
                        this.ZIndex = processType == ProcessType.Undo
                            ? ((IDataTaskRef<int>)dataTaskRef).OldValue
                            : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    // A RangeAttributeItemProperties value without a case here throws.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Checked independently of the first test, so a task whose Property matches neither
            // enum type is passed over without any change.
            if (dataTaskRef.Property is RangeAttributeControlDataChangeType typeInner)
            {
                switch (typeInner)
                {
                    case RangeAttributeControlDataChangeType.Added:
                    {
                        // Tasks with a null new value are passed over.
                        if (((IDataTaskRef<IControlDataBaseRw>)dataTaskRef).NewValue != null)
                        {
                            // Undoing an add removes the added object; redoing it adds the object
                            // again, which does nothing if that kind is already stored.
                            if (processType == ProcessType.Undo)
                            {
                                this.RemoveControlDataValue(
                                    ((IDataTaskRef<IControlDataBaseRw>)dataTaskRef).NewValue);
                            }
                            else
                            {
                                this.SetControlDataValue(((IDataTaskRef<IControlDataBaseRw>)dataTaskRef).NewValue);
                            }
                        }

                        break;
                    }

                    // Undoing a removal puts the old object back and redoing it removes it again;
                    // a null old value is passed over.
                    case RangeAttributeControlDataChangeType.Removed:
                    {
                        if (((IDataTaskRef<IControlDataBaseRw>)dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.SetControlDataValue(
                                    ((IDataTaskRef<IControlDataBaseRw>)dataTaskRef).OldValue);
                            }
                            else
                            {
                                this.RemoveControlDataValue(
                                    ((IDataTaskRef<IControlDataBaseRw>)dataTaskRef).OldValue);
                            }
                        }

                        break;
                    }

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// With no transaction manager instance the change is simply not recorded; whether it is
        /// recorded otherwise is left to AddDataTaskElementIfTransactionIsOpen.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // add task
            // ReSharper disable once AssignNullToNotNullAttribute
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Writes this item into targetNode and returns it, or returns null when there is nothing
        /// to write; the format version comes from the schema entry dataset254.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // Version -1 writes nothing, version 1 writes the layout that Load reads, and any
            // other version throws VersionNotFoundException.
            switch (schema[StorageDataIdentifier.dataset254])
            {
                case -1:
                    return null;

                case 1:
                    // Values equal to their defaults are left out, so Load restores them from the
                    // field defaults; the t0 to t4 numbering here matches the cases in Load.
                    if (this.colorKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", this.colorKey.Key);
                    }

                    if (!this.fillElement.IsEmpty)
                    {
                        targetNode.SetAttributeValue("t1", this.fillElement);
                    }

                    if (this.zIndex != 0)
                    {
                        targetNode.SetAttributeValue("t2", this.zIndex);
                    }

                    if (this.knittingRangeTypeKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t3", this.knittingRangeTypeKey.Key);
                    }

                    if (!this.fillPatternElement.IsEmpty)
                    {
                        targetNode.SetAttributeValue("t4", this.fillPatternElement);
                    }

                    // One n0 element per range, written with Range.ToString and read back with
                    // Range<ushort>.TryParse.
                    foreach (var rowRange in this.rowRanges)
                    {
                        targetNode.Add(new YElement("n0", rowRange.ToString()));
                    }

                    // Each control-data object is saved under its Kind name, which Load parses
                    // straight back as a ControlDataKind.
                    var controlDataNode = new YElement("n1");
                    foreach (var controlData in this.controlData.Values)
                    {
                        controlDataNode.Add(controlData.Save(schema, new YElement(controlData.Kind.ToString())));
                    }

                    // An empty n1 element is not added, so an item without control data saves no
                    // n1.
                    if (controlDataNode.HasElements)
                    {
                        targetNode.Add(controlDataNode);
                    }

                    // v is written only when something else was written, which makes the final
                    // HasAttributes test a test for any data: a default item with no ranges and no
                    // control data returns null, while an item with only ZIndex 5 saves t2 as 5
                    // with v as 1.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", schema[StorageDataIdentifier.dataset254]);
                    }

                    break;

                default:

                    throw new VersionNotFoundException(GetType().FullName + ": " + schema[StorageDataIdentifier.dataset254]);
            }

            // write node only when it has data
            return targetNode.HasAttributes ? targetNode : null;
        }

        /// <summary>
        /// Reads the version-1 layout written by Save; fields are written directly without setters,
        /// so no task, owner mark or event results, and existing control data of other kinds is
        /// kept.
        /// </summary>
        public bool Load(YElement node)
        {
            // -1 fails the read as in Convert; an unknown version is logged but returns true with
            // nothing read.
            switch (node.VersionAttribute())
            {
                case -1:
                    FileReportWriter.AddError(
                        node.Name.LocalName,
                        node.Name.ToString(),
                        FileReport.ErrorType.WrongNode,
                        true);
                    return false;

                // A bad attribute value is logged and reading continues; the field may hold
                // whatever the failed parse left.
                case 1:
                {
                    for (var attribute = node.AttribIteratorXmlKindFirst();
                         attribute != XmlKind.None;
                         attribute = node.AttribIteratorXmlKindNext())
                    {
                        switch (attribute)
                        {
                            // The version attribute was already used by the switch above, so it is
                            // skipped here.
                            case XmlKind.v:
                                break;

                            // Read as a string and parsed, so a value Key16 cannot parse is
                            // reported instead of being stored.
                            case XmlKind.t0:
                                if (!node.AttribIteratorValue(out string colorStr) ||
                                    !Key16.TryParse(colorStr, out this.colorKey))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            case XmlKind.t1:
                            {
                                if (!node.AttribIteratorValue(out string valueStr) ||
                                    !UnionKeKeyOrId.TryParse(valueStr, out this.fillElement))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }

                            // A zIndex that does not read as a number is logged, and the next
                            // attribute is read.
                            case XmlKind.t2:

                                if (!node.AttribIteratorValue(out this.zIndex))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            // Mirrors Save, which writes the range type key as t3.
                            case XmlKind.t3: // type
                                if (!node.AttribIteratorValue(out string myValueStr) ||
                                    !Key16.TryParse(myValueStr, out this.knittingRangeTypeKey))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            // The only place fillPatternElement is read back; Convert has no case
                            // for it.
                            case XmlKind.t4:
                            {
                                if (!node.AttribIteratorValue(out string valueStr) ||
                                    !UnionKeyOrId.TryParse(valueStr, out this.fillPatternElement))
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        attribute,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;
                            }

                            // Any other attribute kind is logged as an error and skipped; it does
                            // not stop the read.
                            default:
                                FileReportWriter.AddError(
                                    node.Name.LocalName,
                                    nameof(XmlKind.VersionAttribute),
                                    FileReport.ErrorType.VersionUnsupported);
                                break;
                        }
                    }

                    // As in Convert, ranges are gathered first and stored only after every child
                    // element has been read successfully.
                    var list = new List<Range<ushort>>();
                    // Child elements are walked by XmlKind, not by name string, so matching here
                    // depends on how names map to XmlKind.
                    for (var kind = node.ElementIteratorXmlKindFirst(out var element);
                         kind != XmlKind.None;
                         kind = node.ElementIteratorXmlKindNext(element))
                    {
                        switch (kind)
                        {
                            case XmlKind.n0:
                                if (Range<ushort>.TryParse(element.Value, out var range))
                                {
                                    list.Add(range);
                                }
                                else
                                {
                                    FileReportWriter.AddError(
                                        node.Name.LocalName,
                                        element.Name.LocalName,
                                        FileReport.ErrorType.InvalidValue);
                                }

                                break;

                            // Same control-data reading as Convert: clone the default for the
                            // kind, load it, and store it under its own Kind.
                            case XmlKind.n1:
                                var defaultControlData = new DefaultControlDataOfState();
                                foreach (YElement controlDataNode in element.Elements())
                                {
                                    ControlDataBase data;
                                    // A plain kind name is what Save writes; the prefixed form is
                                    // also accepted through the second parse.
                                    if (Enum.TryParse(controlDataNode.Name.LocalName, out ControlDataKind myDataKind))
                                    {
                                        data = (ControlDataBase)defaultControlData.Get(myDataKind)
                                            .PhxClone();
                                    }
                                    else if (Enum.TryParse(
                                                 controlDataNode.Name.LocalName.Substring(
                                                     "CONTROLDATA".Length),
                                                 out myDataKind))
                                    {
                                        data = (ControlDataBase)defaultControlData.Get(myDataKind)
                                            .PhxClone();
                                    }
                                    else
                                    {
                                        FileReportWriter.AddError(
                                            node.Name.LocalName,
                                            controlDataNode.Name.LocalName,
                                            FileReport.ErrorType.NotImplemented);
                                        continue;
                                    }

                                    // A failed control-data load returns false at once, leaving
                                    // the row ranges untouched and any earlier fields and objects
                                    // already changed.
                                    if (!data.Load(controlDataNode))
                                    {
                                        return false;
                                    }

                                    // Overwrites an entry of the same kind, so reading into an
                                    // item that already has that kind replaces it silently.
                                    this.controlData[data.Kind] = data;
                                }

                                break;

                            // Unknown child elements are only warned about; the item still loads.
                            default:
                                FileReportWriter.AddWarning(
                                    node.Name.LocalName,
                                    element.Name.LocalName,
                                    FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    // Assigned without the setter, so reading does not show up in undo history.
                    this.rowRanges = list.ToArray();
                    return true;
                }

                // As in Convert, an unknown version is reported but returns true while leaving
                // every field unchanged.
                default:
                    FileReportWriter.AddError(
                        node.Name.LocalName,
                        nameof(XmlKind.VersionAttribute),
                        FileReport.ErrorType.VersionUnsupported);
                    return true;
            }
        }
    }

}
