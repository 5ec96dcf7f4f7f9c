/*
 * Holds one node's stitch-length settings for a single pattern: a description, a power-tension
 * mode, a right-carriage correction, a protect flag and a list of per-gauge Np/mm values. Each
 * public change follows the same sequence. It records an undo task when a transaction is open,
 * stores the value, marks the owning table item modified and raises a weak event, and the scalar
 * setters also publish a TableItemModifyMessage. Process replays those recorded tasks for undo and
 * redo by calling the same setters and add/delete methods. Comparison helpers check the node
 * against a main node or another node, and Save/Load map it to and from a YElement, with Load
 * accepting two format versions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData;
using System.Xml.Linq;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// The owner link, the scalar settings and the gauge list live in private fields. All four
    /// scalar settings are nullable, and a node built by the constructor keeps them null until
    /// InitDefaults, Load or a setter fills them.
    /// </summary>
    internal class TableItemRefNodeStitchLength : TableItemRefNodeBase, ITableItemRefNodeStitchLength
    {
        /// <summary>
        /// Raised after a scalar property really changes, carrying which property changed; handlers
        /// are kept in the changedEvent WeakEvent.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeStitchLengthProperties>> NodeChanged
        {
            add { this.changedEvent.Add(value); }
            remove { this.changedEvent.Remove(value); }
        }

        /// <summary>
        /// Raised after a gauge value is added or removed, with the change type and the affected
        /// value. It is not raised when Add skips a duplicate gauge id or when Delete finds no
        /// match.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeStitchLengthValuesChangeType, IStitchLengthGaugeNpMmValue>> ValuesChanged
        {
            add { this.valuesChangedEvent.Add(value); }
            remove { this.valuesChangedEvent.Remove(value); }
        }

        /// <summary>
        /// The owning stitch-length table item. It can be null, which is why every setter reaches
        /// it through a null-conditional call.
        /// </summary>
        [CanBeNull]
        internal TableItemRefStitchLength TableItemStitchLength
        {
            get { return this.tableItemStitchLength; }
        }
        #region Defaults

        /// <summary>
        /// Gives the four scalar settings their starting values, so none of them stays null. It
        /// writes the fields directly, so no undo task, modified flag or event is produced.
        /// </summary>
        internal void InitDefaults()
        {
            this.description = string.Empty;
            this.powerTensionSettings = PowerTensionSettingsMode.Variable;
            this.correctionRightCarriage = 0;
            this.isProtect = false;
        }

        #endregion

        public string Description
        {
            get { return this.description; }
            set
            {
                // Comparing with the old value stops redundant undo tasks, events and messages
                // when the same value is assigned again. String inequality is ordinal, so a change
                // in case alone counts as a change.
                if (this.description != value)
                {
                    // Recorded before the field is overwritten, so the task holds the real old
                    // value for undo.
                    this.AddTransactionTask(this.description, value, TableItemRefNodeStitchLengthProperties.Description);

                    this.description = value;
                    this.tableItemStitchLength?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeStitchLengthProperties.Description);
                    // Besides the node's own event, a TableItemModifyMessage carrying this node
                    // goes to the EventAggregator.
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public PowerTensionSettingsMode? PowerTensionSettings
        {
            get { return this.powerTensionSettings; }
            set
            {
                // Lifted nullable comparison: null and a mode are unequal, so setting null over
                // Variable counts as a change and is recorded.
                if (this.powerTensionSettings != value)
                {
                    this.AddTransactionTask(this.powerTensionSettings, value, TableItemRefNodeStitchLengthProperties.PowerTensionSettings);

                    this.powerTensionSettings = value;
                    this.tableItemStitchLength?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeStitchLengthProperties.PowerTensionSettings);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public short? CorrectionRightCarriage
        {
            get { return this.correctionRightCarriage; }
            set
            {
                // Nullable compare: 5 against null is a change, while 5 against 5 is not, so only
                // real edits reach the transaction.
                if (this.correctionRightCarriage != value)
                {
                    this.AddTransactionTask(this.correctionRightCarriage, value, TableItemRefNodeStitchLengthProperties.CorrectionRightCarriage);

                    this.correctionRightCarriage = value;
                    this.tableItemStitchLength?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeStitchLengthProperties.CorrectionRightCarriage);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        public bool? IsProtect
        {
            get { return this.isProtect; }
            set
            {
                if (this.isProtect != value)
                {
                    this.AddTransactionTask(this.isProtect, value, TableItemRefNodeStitchLengthProperties.IsProtect);

                    this.isProtect = value;
                    this.tableItemStitchLength?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeStitchLengthProperties.IsProtect);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }


        /// <summary>
        /// Follows owner → table → project → pattern collection, and a null link anywhere before
        /// the collection gives null. It returns the first single pattern whose inner Key equals
        /// the inner Key of this node's singlePatternKey.
        /// </summary>
        public ISinglePatternData FindSinglePattern()
        {
            return this.tableItemStitchLength?.Table?.PatternProject?.PatternCollection?.SinglePatternsOfAllOrders
                .FirstOrDefault(singlePatternData => singlePatternData.Key.Key == this.singlePatternKey.Key);
        }

        /// <summary>
        /// Resolved through the owning table item on each read, so it is null whenever
        /// tableItemStitchLength is null.
        /// </summary>
        public override PatternProjectData PatternProject
        {
            get { return this.tableItemStitchLength?.Table?.PatternProject; }
        }

        /// <summary>
        /// The interface view and the internal view return the same list. Interface callers see it
        /// as read-only of the interface type, while internal code gets the concrete value type.
        /// </summary>
        IReadOnlyList<IStitchLengthGaugeNpMmValue> ITableItemRefNodeStitchLength.GaugeNpMmValues
        {
            get { return this.values; }
        }

        internal IReadOnlyList<StitchLengthGaugeNpMmValue> GaugeNpMmValues
        {
            get { return this.values; }
        }

        /// <summary>
        /// Creates a value with no owner. It joins this node only after AddGaugeNpMmValue relocates
        /// and stores it, so creating a value alone changes nothing here.
        /// </summary>
        public IStitchLengthGaugeNpMmValue CreateGaugeNpMmValue(byte gaugeId)
        {
            return new StitchLengthGaugeNpMmValue(null, gaugeId);
        }

        public void AddGaugeNpMmValue(IStitchLengthGaugeNpMmValue value)
        {
            // Gauge ids are unique within the node. A value whose GaugeId is already present is
            // silently ignored, with no undo task and no event. Example: with gauges 5 and 7
            // stored, adding another gauge-7 value returns here.
            if (this.values.Any(stitchLengthGaugeNpMmValue => stitchLengthGaugeNpMmValue.GaugeId == value.GaugeId))
            {
                return;
            }

            // The cast needs the concrete value type, as made by CreateGaugeNpMmValue; any other
            // implementation throws InvalidCastException.
            var valueInternal = (StitchLengthGaugeNpMmValue) value;
            // The owner is set before recording and adding, so the stored value already points at
            // this node.
            valueInternal.Relocate(this);

            // Stored as an Added task with a null old value. Process uses NewValue to remove the
            // value on undo or to add it again on redo.
            this.AddTransactionTask(null, valueInternal, TableItemRefNodeStitchLengthValuesChangeType.Added);
            this.values.Add(valueInternal);
            this.tableItemStitchLength?.SetModified();
            this.FireValuesChangedEvent(TableItemRefNodeStitchLengthValuesChangeType.Added, valueInternal);
        }

        public void DeleteGaugeNpMmValue(IStitchLengthGaugeNpMmValue value)
        {
            // Matching uses equality of the value itself, not a GaugeId lookup. A value that is
            // not in the list leaves everything unchanged.
            if (this.values.Contains(value))
            {
                var valueInternal = (StitchLengthGaugeNpMmValue) value;
                this.values.Remove(valueInternal);

                // The old value is the removed entry and the new value is null, the mirror of the
                // Added task. The value is detached only after the task is recorded.
                this.AddTransactionTask(valueInternal, null, TableItemRefNodeStitchLengthValuesChangeType.Removed);
                valueInternal.Relocate(null);
                this.tableItemStitchLength?.SetModified();
                this.FireValuesChangedEvent(TableItemRefNodeStitchLengthValuesChangeType.Removed, valueInternal);
            }
        }

        /// <summary>
        /// Copies the settings into target through its public setters and add/delete methods, so
        /// each change on the target records its own undo task and fires its own events. An empty
        /// or null description is copied only when withEmptyDescription is true. The nullable
        /// scalars are copied as they are, nulls included. The cast requires target to be this
        /// concrete type.
        /// </summary>
        public void CopyTo(ITableItemRefNodeStitchLength target, bool withEmptyDescription)
        {
            var targetInternal = (TableItemRefNodeStitchLength) target;

            if (!string.IsNullOrEmpty(this.description) || withEmptyDescription)
            {
                target.Description = this.description;
            }

            targetInternal.CorrectionRightCarriage = this.correctionRightCarriage;
            targetInternal.PowerTensionSettings = this.powerTensionSettings;
            targetInternal.IsProtect = this.isProtect;

            // Gauge values are replaced only when this node has some, so with none here the target
            // keeps its own list. Otherwise every target value is deleted first and copies are
            // then added. A gauge id present on both nodes therefore ends with this node's
            // numbers.
            if (this.values.Count > 0)
            {
                // ToList takes a snapshot because DeleteGaugeNpMmValue removes from the list being
                // walked; enumerating the live list while removing would throw.
                foreach (StitchLengthGaugeNpMmValue stitchLengthGaugeNpMmValue in targetInternal.values.ToList())
                {
                    target.DeleteGaugeNpMmValue(stitchLengthGaugeNpMmValue);
                }

                foreach (StitchLengthGaugeNpMmValue stitchLengthGaugeNpMmValue in this.values)
                {
                    // Each copy is a new value created for the target and filled by the value's
                    // CopyTo, so the target receives new objects rather than this node's
                    // instances.
                    IStitchLengthGaugeNpMmValue copyStitchLengthGaugeNpMmValue = target.CreateGaugeNpMmValue(stitchLengthGaugeNpMmValue.GaugeId);
                    stitchLengthGaugeNpMmValue.CopyTo(copyStitchLengthGaugeNpMmValue);
                    target.AddGaugeNpMmValue(copyStitchLengthGaugeNpMmValue);
                }
            }
        }

        /// <summary>
        /// Reports whether this node sets something that differs from the main node. Only settings
        /// set here take part: a null field is skipped, so a node with every field null and no
        /// gauge values is never different. The cast requires mainNodeBase to be this concrete
        /// type.
        /// </summary>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            var mainNode = (TableItemRefNodeStitchLength)mainNodeBase;

            if (description != null)
            {
                // Both descriptions go through TranslationManager.GetTextByGID and the resulting
                // texts are compared ordinally. Two stored strings whose looked-up texts match
                // therefore count as equal.
                if (string.CompareOrdinal(TranslationManager.GetTextByGID(description), TranslationManager.GetTextByGID(mainNode.description)) != 0)
                {
                    return true;
                }
            }

            if (this.correctionRightCarriage != null)
            {
                if (this.correctionRightCarriage != mainNode.correctionRightCarriage)
                {
                    return true;
                }
            }

            if (this.powerTensionSettings != null)
            {
                if (this.powerTensionSettings != mainNode.powerTensionSettings)
                {
                    return true;
                }
            }

            if (this.isProtect != null)
            {
                if (this.isProtect != mainNode.isProtect)
                {
                    return true;
                }
            }

            // Each gauge here must exist on the main node by GaugeId, and a missing one is a
            // difference. Mm and Np are compared only where this node's value is non-null.
            // Example: if gauge 3 here has Mm set and Np null, and the main node's gauge 3 has the
            // same Mm and any Np, the nodes are not different.
            if (values.Count > 0)
            {
                foreach (var npMmValue in values)
                {
                    var npMmValueAtMainNode = mainNode.GaugeNpMmValues.FirstOrDefault(value => value.GaugeId == npMmValue.GaugeId);
                    if (npMmValueAtMainNode == null)
                    {
                        return true;
                    }

                    if (npMmValue.MmValue != null && npMmValueAtMainNode.MmValue != npMmValue.MmValue)
                    {
                        return true;
                    }

                    if (npMmValue.NpValue != null && npMmValueAtMainNode.NpValue != npMmValue.NpValue)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Full comparison including the description; IsEqualWithoutDescription skips only that
        /// final step.
        /// </summary>
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            return this.IsEqualInternal(other, true);
        }

        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            return this.IsEqualInternal(other, false);
        }

        /// <summary>
        /// Sets the owner and points every gauge value back at this node, so the values follow the
        /// node to a new table item. With a null owner, the SetModified calls are skipped and
        /// PatternProject gives null.
        /// </summary>
        internal void Relocate(TableItemRefStitchLength modifyEnqueue)
        {
            this.tableItemStitchLength = modifyEnqueue;

            foreach (StitchLengthGaugeNpMmValue data in this.values)
            {
                data.Relocate(this);
            }
        }

        private void FireChangedEvent(TableItemRefNodeStitchLengthProperties property)
        {
            this.changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeStitchLengthProperties>(property));
        }

        private void FireValuesChangedEvent(TableItemRefNodeStitchLengthValuesChangeType changeType, IStitchLengthGaugeNpMmValue value)
        {
            this.valuesChangedEvent.FireEvent(this, new EventArgs<TableItemRefNodeStitchLengthValuesChangeType, IStitchLengthGaugeNpMmValue>(changeType, value));
        }

        /// <summary>
        /// Hands the change to AddDataTaskElementIfTransactionIsOpen. When
        /// TransactionManagerAccess.Instance is null nothing is recorded, but the caller still
        /// applies the change.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
        }

        /// <summary>
        /// Strict comparison that, unlike IsDifferentToMainNode, also compares nulls, so null
        /// against a value counts as unequal. A node of any other type gives false instead of
        /// throwing.
        /// </summary>
        private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
        {
            if (!(other is TableItemRefNodeStitchLength nodeItemRefNodeStitchLength))
            {
                return false;
            }

            if (nodeItemRefNodeStitchLength.powerTensionSettings != this.powerTensionSettings)
            {
                return false;
            }

            if (nodeItemRefNodeStitchLength.correctionRightCarriage != this.correctionRightCarriage)
            {
                return false;
            }

            if (nodeItemRefNodeStitchLength.isProtect != this.isProtect)
            {
                return false;
            }

            // Only this node's gauges are iterated. Each must be found on the other node by
            // GaugeId with the same Mm and Np values, nulls included.
            if (this.values.Count > 0)
            {
                foreach (var npMmValue in this.values)
                {
                    IStitchLengthGaugeNpMmValue findOtherNpMmValue = nodeItemRefNodeStitchLength.GaugeNpMmValues.FirstOrDefault(value => value.GaugeId == npMmValue.GaugeId);
                    if (findOtherNpMmValue == null)
                    {
                        return false;
                    }
                    
                    if (npMmValue.MmValue != findOtherNpMmValue.MmValue)
                    {
                        return false;
                    }

                    if (npMmValue.NpValue != findOtherNpMmValue.NpValue)
                    {
                        return false;
                    }
                }
            }

            // The description is compared last, and only when withDescription is true, through the
            // CompareDescriptions extension.
            return !withDescription || this.Description.CompareDescriptions(nodeItemRefNodeStitchLength.Description);
        }
        #region Private

        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();
        [NotNull]
        private readonly WeakEvent valuesChangedEvent = new WeakEvent();

        [NotNull]
        private readonly List<StitchLengthGaugeNpMmValue> values = new List<StitchLengthGaugeNpMmValue>();

        /// <summary>
        /// The owner. It may be null and is replaced by Relocate.
        /// </summary>
        private TableItemRefStitchLength tableItemStitchLength;

        private string description;
        private PowerTensionSettingsMode? powerTensionSettings;
        private short? correctionRightCarriage;
        private bool? isProtect;

        #endregion

        /// <summary>
        /// Stores only the owner and the pattern key, so the scalar settings stay null and the
        /// gauge list stays empty.
        /// </summary>
        public TableItemRefNodeStitchLength(TableItemRefStitchLength tableItemStitchLength, Key16 singlePatternKey)
        {
            this.tableItemStitchLength = tableItemStitchLength;
            this.singlePatternKey = singlePatternKey;
        }

        #region Data Contract

        /// <summary>
        /// Applies a recorded task for undo or redo. It reuses the setters and the add/delete
        /// methods, so a replay marks the owner modified, fires events again and records a new task
        /// if a transaction is open. The enum type of the task's Property chooses which switch
        /// runs. The casts to IDataTaskRef&lt;T&gt; match the value type that AddTransactionTask
        /// recorded for that property.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            if (dataTaskRef.Property is TableItemRefNodeStitchLengthProperties)
            {
                switch ((TableItemRefNodeStitchLengthProperties) dataTaskRef.Property)
                {
                    // Undo takes OldValue and redo takes NewValue. Example: after a change from
                    // "A" to "B", undo sets "A" and redo sets "B".
                    case TableItemRefNodeStitchLengthProperties.Description:
                        this.Description = processType == ProcessType.Undo ?
                            ((IDataTaskRef<string>) dataTaskRef).OldValue : ((IDataTaskRef<string>) dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeStitchLengthProperties.CorrectionRightCarriage:
                        this.CorrectionRightCarriage = processType == ProcessType.Undo ?
                            ((IDataTaskRef<short?>) dataTaskRef).OldValue : ((IDataTaskRef<short?>) dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeStitchLengthProperties.PowerTensionSettings:
                        this.PowerTensionSettings = processType == ProcessType.Undo ?
                            ((IDataTaskRef<PowerTensionSettingsMode?>) dataTaskRef).OldValue : ((IDataTaskRef<PowerTensionSettingsMode?>) dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeStitchLengthProperties.IsProtect:
                        this.IsProtect = processType == ProcessType.Undo ?
                            ((IDataTaskRef<bool?>) dataTaskRef).OldValue : ((IDataTaskRef<bool?>) dataTaskRef).NewValue;
                        return;
                    default:
                        // A value of this enum that has no case here throws.
                        throw new ArgumentOutOfRangeException();
                }
            }

            if (dataTaskRef.Property is TableItemRefNodeStitchLengthValuesChangeType)
            {
                switch ((TableItemRefNodeStitchLengthValuesChangeType) dataTaskRef.Property)
                {
                    // Undo of an add deletes the value that was added, and redo adds it again. A
                    // task whose value is null is ignored.
                    case TableItemRefNodeStitchLengthValuesChangeType.Added:
                        if (((IDataTaskRef<StitchLengthGaugeNpMmValue>) dataTaskRef).NewValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.DeleteGaugeNpMmValue(((IDataTaskRef<StitchLengthGaugeNpMmValue>) dataTaskRef).NewValue);
                            }
                            else
                            {
                                this.AddGaugeNpMmValue(((IDataTaskRef<StitchLengthGaugeNpMmValue>) dataTaskRef).NewValue);
                            }
                        }

                        break;
                    // The mirror of Added: undo re-adds the removed value and redo deletes it
                    // again. When re-adding, AddGaugeNpMmValue skips a value whose GaugeId is
                    // already present.
                    case TableItemRefNodeStitchLengthValuesChangeType.Removed:
                        if (((IDataTaskRef<StitchLengthGaugeNpMmValue>) dataTaskRef).OldValue != null)
                        {
                            if (processType == ProcessType.Undo)
                            {
                                this.AddGaugeNpMmValue(((IDataTaskRef<StitchLengthGaugeNpMmValue>) dataTaskRef).OldValue);
                            }
                            else
                            {
                                this.DeleteGaugeNpMmValue(((IDataTaskRef<StitchLengthGaugeNpMmValue>) dataTaskRef).OldValue);
                            }
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }
        #region Storage

        /// <summary>
        /// Writes this node into targetNode using the schema's format version for this dataset. A
        /// version of -1 yields null with nothing written. Only version 2 is written, and any other
        /// number throws VersionNotFoundException.
        /// </summary>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int internalVersion = schema[StorageDataIdentifier.dataset228];

            if (internalVersion == -1)
            {
                return null;
            }

            switch (internalVersion)
            {
                case 2:
                {
                    // Each attribute is written only when it has content: a key of 0, null
                    // settings and an empty description are left out.
                    if (this.singlePatternKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", (Int32) this.singlePatternKey.Key);
                    }

                    if (this.powerTensionSettings != null)
                    {
                        targetNode.SetAttributeValue("t1", this.powerTensionSettings);
                    }

                    if (!string.IsNullOrEmpty(this.description))
                    {
                        targetNode.SetAttributeValue("t2", this.description);
                    }

                    if (this.correctionRightCarriage != null)
                    {
                        targetNode.SetAttributeValue("t3", this.correctionRightCarriage);
                    }

                    if (this.isProtect != null)
                    {
                        targetNode.SetAttributeValue("t4", this.isProtect);
                    }

                    // Each gauge value saves itself into its own child element.
                    foreach (StitchLengthGaugeNpMmValue npMmValue in this.values)
                    {
                        targetNode.Add(npMmValue.Save(schema, new YElement("n0")));
                    }

                    // The version attribute is added only when something else was written. A node
                    // with key 0, every field null and no gauges therefore has no attributes and
                    // returns null below.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", internalVersion);
                    }

                    break;
                }
            
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + internalVersion);
            }

            if (!targetNode.HasAttributes)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Loads with no gauge filter, keeping every gauge value found.
        /// </summary>
        public bool Load(YElement node) 
        {
            return this.Load(node, null);
        }

        /// <summary>
        /// Reads attributes and child elements straight into the fields, so no undo task is
        /// recorded and no event fires. Two format versions are accepted. They differ in the
        /// attribute kind that carries the pattern key and in how gauge values are filtered. An
        /// invalid attribute value is reported to FileReportWriter and skipped while loading goes
        /// on, and unknown attributes or elements give warnings. When gaugeId is given, only values
        /// of that gauge are kept.
        /// </summary>
        public bool Load(YElement node, byte? gaugeId)
        {
            int version = node.VersionAttribute();

            switch (version)
            {
                case 1:
                    for (XmlKind attributeKind = node.AttribIteratorXmlKindFirst(); attributeKind != XmlKind.None; attributeKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (attributeKind)
                        {
                            // Accepted and ignored without a warning.
                            case XmlKind._singleRef:
                                break;
                            case XmlKind.singlePatternRef:
                                if (node.AttribIteratorValue(out this.singlePatternKey) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.power_tension:
                                // The text must parse as a PowerTensionSettingsMode name or number
                                // through Enum.TryParse. Otherwise an error is logged and the
                                // field keeps its previous value.
                                if (!node.AttribIteratorValue(out string powerTensionString) || !Enum.TryParse(powerTensionString, out PowerTensionSettingsMode powerTensionSettings))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    this.powerTensionSettings = powerTensionSettings;
                                }
                                break;
                            case XmlKind.description:
                                if (node.AttribIteratorValue(out this.description) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.correction_right_carriage:
                                if (node.AttribIteratorValue(out short correctionRightCarriage))
                                {
                                    this.correctionRightCarriage = correctionRightCarriage;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.isProtect:
                                if (node.AttribIteratorValue(out bool isProtect))
                                {
                                    this.isProtect = isProtect;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        if (kind == XmlKind.npmmValues)
                        {
                            StitchLengthGaugeNpMmValue npMm = new StitchLengthGaugeNpMmValue();

                            // A child value that fails to load ends the whole load with false, and
                            // values added before it stay in the list.
                            if (npMm.Load(element) == false)
                            {
                                return false;
                            }
                            
                            // Version 1 also drops values whose gauge id is not in
                            // GaugeDefinitionForOwnModulesAndTemplates.GaugeIds, and the caller's
                            // gaugeId filter applies on top. Example: with gaugeId 5, a value for
                            // gauge 7 is dropped, and one for gauge 5 is kept only if 5 is in that
                            // list.
                            if (GaugeDefinitionForOwnModulesAndTemplates.GaugeIds.Contains(npMm.GaugeId) && (gaugeId == null || gaugeId.Value == npMm.GaugeId))
                            {
                                // The owner is set before the value is added, as in
                                // AddGaugeNpMmValue, but here there is no duplicate GaugeId check.
                                npMm.Relocate(this);
                                this.values.Add(npMm);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        }
                    }
                    break;
                case 2:
                    for (XmlKind attributeKind = node.AttribIteratorXmlKindFirst(); attributeKind != XmlKind.None; attributeKind = node.AttribIteratorXmlKindNext())
                    {
                        switch (attributeKind)
                        {
                            case XmlKind._singleRef:
                                break;
                            // Version 2 reads the pattern key from this attribute kind instead of
                            // singlePatternRef.
                            case XmlKind.ndlsze:
                                if (node.AttribIteratorValue(out this.singlePatternKey) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.power_tension:
                                if (!node.AttribIteratorValue(out string powerTensionString) || !Enum.TryParse(powerTensionString, out PowerTensionSettingsMode powerTensionSettings))
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                }
                                else
                                {
                                    this.powerTensionSettings = powerTensionSettings;
                                }
                                break;
                            case XmlKind.description:
                                if (node.AttribIteratorValue(out this.description) == false)
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.correction_right_carriage:
                                if (node.AttribIteratorValue(out short correctionRightCarriageVersion3))
                                {
                                    this.correctionRightCarriage = correctionRightCarriageVersion3;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            case XmlKind.isProtect:
                                if (node.AttribIteratorValue(out bool isProtectVersion3))
                                {
                                    this.isProtect = isProtectVersion3;
                                }
                                else
                                {
                                    FileReportWriter.AddError(node.Name.LocalName, attributeKind, FileReport.ErrorType.InvalidValue);
                                }
                                break;
                            default:
                                FileReportWriter.AddWarning(node.Name.LocalName, attributeKind, FileReport.WarningType.ValueIgnored);
                                break;
                        }
                    }

                    for (XmlKind kind = node.ElementIteratorXmlKindFirst(out YElement element); kind != XmlKind.None; kind = node.ElementIteratorXmlKindNext(element))
                    {
                        if (kind == XmlKind.npmmValues)
                        {
                            StitchLengthGaugeNpMmValue npMm = new StitchLengthGaugeNpMmValue();

                            if (npMm.Load(element) == false)
                            {
                                return false;
                            }

                            // Version 2 applies only the caller's gaugeId filter, not the gauge id
                            // list used for version 1.
                            if (gaugeId == null || gaugeId.Value == npMm.GaugeId)
                            {
                                npMm.Relocate(this);
                                this.values.Add(npMm);
                            }
                        }
                        else
                        {
                            FileReportWriter.AddWarning(node.Name.LocalName, element.Name.LocalName, FileReport.WarningType.ValueIgnored);
                        }
                    }
                    break;
                default:
                    // Any other version is reported as unsupported and false is returned before
                    // any attribute is read.
                    FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported);
                    return false;
            }

            return true;
        }
        #endregion

        #endregion
    }
}
