/*
 * Holds the per-column data of a state: the column number, the column id, two flags, and any
 * control data this column overrides instead of using the state's defaults. Reads resolve through
 * GetOrDefault, which falls back to the parent state's DefaultControlData and throws when no
 * default exists for the kind. Changes made through Set, Remove and the property setters are
 * recorded as transaction tasks when a transaction is open, and are reported in the parent state's
 * ChangeReport, so they can be undone and observed. Process replays those recorded property values
 * for undo or redo. Save and Load turn the column into XML nodes and back; Load writes fields
 * directly and bypasses transaction recording.
 */
namespace Phx.Components.Data.PatternData.State
{
    using DataStructures;
    using Exceptions;
    using JetBrains.Annotations;
    using Pattern;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Diagnostics;
    using System.Linq;
    using System.Xml.Linq;
    using Phx.Components.Infrastructure;

    /// <summary>
    /// Describes the column a lot of data is assigned to and arranged by.
    /// </summary>
    [DebuggerDisplay("ColumnNumber = {" + nameof(ColumnNumber) + "} [{" + nameof(ColumnId) + "}]")]
    internal class ColumnData : IColumnData, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Gets all types of control data these stores.
        /// </summary>
        private readonly DictionaryOfControlDataKind<ControlDataBase> usedControlData = new DictionaryOfControlDataKind<ControlDataBase>();

        /// <summary>
        /// The represented state in this column.
        /// </summary>
        [NotNull]
        private readonly StateDataBase parentState;

        /// <summary>
        /// Starts at -1 until it is set or loaded, so ColumnIndex of a fresh instance is -2.
        /// </summary>
        private int columnNumber = -1;

        /// <summary>
        /// Written to the "t2" attribute on save and read back from t2aColumnId on load.
        /// </summary>
        private uint columnId;

        /// <summary>
        /// Only changed through IsColumnSelected or CopyTo, so each change goes through transaction
        /// and change-report handling; it is not saved to XML.
        /// </summary>
        private bool isColumnSelected;

        /// <summary>
        /// Saved as "t1" only when true, so a loaded column keeps false when the attribute is
        /// absent.
        /// </summary>
        private bool isNeedleBedCenter;

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnData"/> class.
        /// </summary>
        /// <param name="state">The parent state.</param>
        public ColumnData([NotNull] StateDataBase state) => this.parentState = state;

        #region IColumnData Members

        /// <summary>
        /// Gets data of a referenced state.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <returns>Requested class instance or the default instance.</returns>
        public IControlDataBase GetOrDefault(ControlDataKind kind)
        {
            // A missing entry means this column uses the state's default, so the lookup falls back
            // to the parent's DefaultControlData.
            if (this.usedControlData.TryGetValue(kind, out ControlDataBase currentBaseData) == false)
            {
                // Marking the returned default as a default buffer lets Set reject it with an
                // ArgumentException if a caller later passes this shared instance back in.
                currentBaseData = (ControlDataBase)this.parentState.DefaultControlData.Get(kind);
                if (currentBaseData is not null)
                {
                    currentBaseData.IsDefaultBuffer = true;
                }
            }

            // A stored entry equal to DefaultControlDataWrapper.Default is treated like a missing
            // entry and is replaced by the state's real default for the kind.
            if (Equals(currentBaseData, DefaultControlDataWrapper.Default))
            {
                currentBaseData = (ControlDataBase)this.parentState.DefaultControlData.Get(kind);
                if (currentBaseData is not null)
                {
                    currentBaseData.IsDefaultBuffer = true;
                }
            }

            // Reaching here with null means neither this column nor the state supplies data for
            // the kind, which callers see as UndefinedDefaultControlDataException.
            if (currentBaseData is null && true /* kind != ControlDataKind.None: other version, no such member here */)
            {
                throw new UndefinedDefaultControlDataException(kind);
            }

            // The result may be this column's own instance or the state's shared default;
            // IsDefault tells which one it is without fetching it.
            return currentBaseData;
        }

        /// <summary>
        /// Gets data of a referenced state.
        /// </summary>
        /// <typeparam name="T">Class type.</typeparam>
        /// <param name="kind">The kind.</param>
        /// <returns>Requested class instance or the default instance.</returns>
        public T GetOrDefault<T>(ControlDataKind kind)
            where T : IControlDataBase
        {
            // Same resolution steps as the non-generic GetOrDefault: stored entry first, then the
            // state's default marked as a default buffer.
            if (this.usedControlData.TryGetValue(kind, out ControlDataBase currentBaseData) == false)
            {
                currentBaseData = (ControlDataBase)this.parentState.DefaultControlData.Get(kind);
                if (currentBaseData is not null)
                {
                    currentBaseData.IsDefaultBuffer = true;
                }
            }

            // A stored DefaultControlDataWrapper.Default entry is resolved to the state's default
            // here as well.
            if (Equals(currentBaseData, DefaultControlDataWrapper.Default))
            {
                currentBaseData = (ControlDataBase)this.parentState.DefaultControlData.Get(kind);
                if (currentBaseData is not null)
                {
                    currentBaseData.IsDefaultBuffer = true;
                }
            }

            // Throws for a kind that the state has no default for, so callers never receive null.
            if (currentBaseData is null && true /* kind != ControlDataKind.None: other version, no such member here */)
            {
                throw new UndefinedDefaultControlDataException(kind);
            }

            // The cast through object throws InvalidCastException when T does not match the
            // resolved instance's actual type.
            return (T)(object)currentBaseData;
        }

        /// <summary>
        /// Stores control data for this column if its type is supported by the state.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <param name="value">The control data.</param>
        /// <remarks>
        /// Setting null reverts it to the default control data for this column. An instance that is assigned to a column cannot be the same as states default instance. Therefore the content of <paramref name="value"/> is copied.
        /// </remarks>
        public void Set(ControlDataKind kind, IControlDataBaseRw value)
        {
            // Kinds the parent state has no default for are ignored without error, so such kinds
            // can never be stored in a column.
            if (this.parentState.DefaultControlData.ContainsKind(kind) == false)
            {
                return;
            }

            // Only the two column kinds below are stored; any other kind the state supports falls
            // through and leaves the column unchanged.
            switch (kind)
            {
                case ControlDataKind.ColumnCycles:
                case ControlDataKind.ColumnKwLayer:
                    // Passing null reverts the column to the state's default by removing the
                    // override, including its transaction and change-report handling.
                    if (value is null)
                    {
                        this.Remove(kind);
                    }
                    else
                    {
                        // A default buffer is the state's shared instance handed out by
                        // GetOrDefault; storing it in a column would tie the column to the
                        // default, so it is refused.
                        if (((ControlDataBase)value).IsDefaultBuffer)
                        {
                            throw new ArgumentException($"{nameof(value)}");
                        }

                        ((ControlDataBase)value).IsUndoAbility = this.parentState.IsUndoAbility;

                        // With undo enabled, a clone is stored so that later edits of the caller's
                        // object cannot change the stored data behind the transaction's back.
                        if (this.parentState.IsUndoAbility)
                        {
                            // The clone is made after IsUndoAbility was copied onto the value.
                            ControlDataBase clone = (ControlDataBase)value.PhxClone();
                            // The transaction manager may be absent; a null instance or a closed
                            // transaction just skips undo recording.
                            ITransactionTask transaction = TransactionManagerAccess.Instance?.Current;
                            bool isTransactionOpened = transaction is not null && transaction.IsOpened;
                            ITaskItemDataObject task = null;
                            // The task is built before the dictionary is updated so that its
                            // second parameter captures the previous override, or null when there
                            // was none.
                            if (isTransactionOpened)
                            {
                                task = transaction.CreateDataObjectElement(this.parentState);
                                task.Type = TransactionModification.Changed;
                                task.Reference = this;
                                task.Parameters.Add(kind);
                                // Parameters are in the order kind, old value, new value; undo
                                // handling for this element depends on that order.
                                task.Parameters.Add(this.usedControlData.ContainsKey(kind) ? this.usedControlData[kind] : null);
                                task.Parameters.Add(clone);
                            }

                            // The clone replaces any earlier override for the kind, so a column
                            // holds at most one instance per kind.
                            this.usedControlData[kind] = clone;
                            // The task is added only after the new value is in place, and under a
                            // lock on the transaction because other threads may add tasks to it
                            // too.
                            if (isTransactionOpened)
                            {
                                lock (transaction)
                                {
                                    transaction.Add(task);
                                }
                            }
                        }
                        else
                        {
                            // Without undo the caller's instance is stored as given, so later
                            // changes to it affect this column directly.
                            this.usedControlData[kind] = (ControlDataBase)value;
                        }

                        // The change report is optional; when present it collects the kind and
                        // this column's zero-based index under a lock.
                        StateDataChangedMessage changeReport = this.parentState.ChangeReport;
                        if (changeReport is not null)
                        {
                            lock (changeReport)
                            {
                                changeReport.Kind |= StateDataChangedMessage.ChangeKind.ControlDataChanged;
                                changeReport.ChangedControlData.Add(kind);
                                // For column number 5 the index 4 is recorded.
                                changeReport.ChangedNeedles.Add(this.ColumnIndex);
                            }
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Sets a whole line of control data without any validation checks.
        /// </summary>
        /// <param name="kind">Specifies the control data kind that should be overwritten.</param>
        /// <param name="dataArray">New control data block to set.</param>
        /// <param name="doClone">True to clone the original data that is set directly.</param>
        public void SetDirect(ControlDataKind kind, IControlDataBaseRw dataArray, bool doClone = true)
        {
            // A null block is ignored here, unlike Set, where null removes the override.
            if (dataArray is null)
            {
                return;
            }

            // Load passes doClone false for instances it has just created and owns no other
            // reference to, avoiding a needless copy.
            if (doClone)
            {
                // Nothing is recorded for undo and no change is reported; callers such as Load and
                // copy code rely on that.
                var currClone = (ControlDataBase)dataArray.PhxClone();
                this.usedControlData[kind] = currClone;
            }
            else
            {
                // Stores the caller's instance by reference, so the caller must not reuse it for
                // another column.
                this.usedControlData[kind] = (ControlDataBase)dataArray;
            }
        }

        /// <summary>
        /// Gets the types of control data that are used.
        /// </summary>
        /// <remarks>
        /// The returned array contains the types of control data that are used. Other types use the default instance from <see cref="StateDataBase.DefaultControlData"/>.
        /// </remarks>
        public ControlDataKind[] UsedControlData => this.usedControlData.Keys.ToArray();

        /// <summary>
        /// Removes a certain type of control data.
        /// </summary>
        /// <param name="kind">Specifies the control data kind that should be used.</param>
        public void Remove(ControlDataKind kind)
        {
            // Kinds the state does not support are ignored, matching Set.
            if (!this.parentState.DefaultControlData.ContainsKind(kind))
            {
                return;
            }

            // Unlike Set, the task is recorded whenever a transaction is open, without checking
            // the parent state's IsUndoAbility.
            var transaction = TransactionManagerAccess.Instance?.Current;
            ITaskItemDataObject task = null;

            if (transaction is not null && transaction.IsOpened)
            {
                task = transaction.CreateDataObjectElement(this.parentState);
                task.Type = TransactionModification.Removed;
                task.Reference = this;
                task.Parameters.Add(kind);
                // Records kind, the removed override or null, and null as the new value, mirroring
                // the parameter order used in Set.
                task.Parameters.Add(this.usedControlData.ContainsKey(kind) ? this.usedControlData[kind] : null);
                task.Parameters.Add(null);
            }

            // Removing a kind that was not stored is harmless; the change is still recorded and
            // reported.
            _ = this.usedControlData.Remove(kind);

            // A task exists only when a transaction was open, so this also stands for that check.
            if (task is not null)
            {
                lock (transaction)
                {
                    transaction.Add(task);
                }
            }

            // The change is reported even when nothing was stored for the kind, so listeners may
            // receive changes that left the data as it was.
            StateDataChangedMessage changeReport = this.parentState.ChangeReport;
            if (changeReport is not null)
            {
                lock (changeReport)
                {
                    changeReport.Kind |= StateDataChangedMessage.ChangeKind.ControlDataChanged;
                    changeReport.ChangedControlData.Add(kind);
                    changeReport.ChangedNeedles.Add(this.ColumnIndex);
                }
            }
        }

        /// <summary>
        /// Gets a flag indicating that the requested control data is using the default data.
        /// </summary>
        /// <param name="kind">The kind.</param>
        /// <returns><c>True</c> if the control data is the same as as the default; otherwise, <c>False</c>.</returns>
        public bool IsDefault(ControlDataKind kind) => !this.usedControlData.ContainsKey(kind);

        #endregion IColumnData Members

        /// <summary>
        /// Copies all data not handled by transaction management, and not related to this class.
        /// </summary>
        /// <param name="targetColumn">Target data.</param>
        public void CopyTo(IColumnData targetColumn)
            => this.CopyTo((ColumnData)targetColumn);

        /// <summary>
        /// Copies all control data to the given target column.
        /// </summary>
        /// <param name="targetColumn">The target column instance.</param>
        public void CopyControlDataTo(ColumnData targetColumn)
        {
            // Iterates over a snapshot array of stored kinds, so kinds that only use the state's
            // default are not copied.
            foreach (ControlDataKind kind in this.UsedControlData)
            {
                // GetOrDefault resolves a stored DefaultControlDataWrapper.Default entry to the
                // state's default, so the target receives a clone of that instead.
                var cd = (ControlDataBase)this.GetOrDefault(kind);
                // Writes straight into the target's dictionary with a clone, bypassing
                // transactions and change reports; kinds already in the target but not in this
                // column are kept.
                targetColumn.usedControlData[kind] = (ControlDataBase)cd.PhxClone();
            }
        }

        /// <summary>
        /// Copies all data not handled by transaction management, and not related to this class.
        /// </summary>
        /// <param name="targetColumn">Target data.</param>
        internal void CopyTo(ColumnData targetColumn)
        {
            // Control data is copied first, then the scalar values go through the target's
            // setters, which record transaction tasks and change reports for any value that
            // differs.
            this.CopyControlDataTo(targetColumn);
            // A target that already has the same values records nothing, because each setter
            // returns early when the value is equal.
            targetColumn.ColumnNumber = this.columnNumber;
            targetColumn.ColumnId = this.columnId;
            targetColumn.IsColumnSelected = this.isColumnSelected;
            targetColumn.IsNeedleBedCenter = this.isNeedleBedCenter;
        }

        #region IColumnData Members

        /// <summary>
        /// Gets the data parent state.
        /// </summary>
        IStateDataBase IColumnData.State => this.parentState;

        #endregion IColumnData Members

        /// <summary>
        /// Gets the data parent state.
        /// </summary>
        internal StateDataBase State => this.parentState;

        #region Standard Members

        /// <summary>
        /// Gets or sets the column number.
        /// </summary>
        public int ColumnNumber
        {
            // ColumnIndex derives from this value: column number 1 gives index 0.
            get => this.columnNumber;

            set
            {
                // Equal values return early, so reassigning the same number records no task and no
                // change.
                if (this.columnNumber != value)
                {
                    // The old value is captured before assignment so that undo can restore it; its
                    // type int must match the cast in Process.
                    this.AddTransactionTask(this.columnNumber, value, ColumnDataProperty.ColumnNumber);
                    this.columnNumber = value;
                    // While loading or cloning, no change report is sent, but the transaction task
                    // above may still be recorded.
                    if (!IoStatus.IsLoadingOrCloningActive)
                    {
                        // The change is reported under the index computed from the new number,
                        // e.g. setting 7 reports index 6.
                        this.parentState.ChangeReportAddColumnChange(ColumnDataProperty.ColumnNumber, this.ColumnIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the column index calculated by the column number.
        /// </summary>
        public int ColumnIndex => this.columnNumber - 1;

        /// <summary>
        /// Gets or sets the column id.
        /// </summary>
        public uint ColumnId
        {
            // Stored as uint, which Process must cast back with IDataTaskRef of uint.
            get => this.columnId;

            set
            {
                // Same pattern as ColumnNumber: compare, record the old and new value, assign,
                // then report unless loading or cloning.
                if (this.columnId != value)
                {
                    this.AddTransactionTask(this.columnId, value, ColumnDataProperty.ColumnId);
                    this.columnId = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                    {
                        // Reported under the current ColumnIndex, which does not change with the
                        // id.
                        this.parentState.ChangeReportAddColumnChange(ColumnDataProperty.ColumnId, this.ColumnIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag that indicates whether the column is selected or not.
        /// </summary>
        public bool IsColumnSelected
        {
            // Kept in memory only; Save and Load never write or read this flag.
            get => this.isColumnSelected;

            set
            {
                // Recorded with type bool, matching the cast used by Process for this property.
                if (this.isColumnSelected != value)
                {
                    this.AddTransactionTask(this.isColumnSelected, value, ColumnDataProperty.IsColumnSelected);
                    this.isColumnSelected = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                    {
                        // Reports the change for the current column index.
                        this.parentState.ChangeReportAddColumnChange(ColumnDataProperty.IsColumnSelected, this.ColumnIndex);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a flag that indicates whether the column is at the center of the needle bed.
        /// </summary>
        public bool IsNeedleBedCenter
        {
            // Backs the "t1" attribute written by Save.
            get => this.isNeedleBedCenter;

            set
            {
                // Recorded with type bool, matching the cast used by Process for this property.
                if (this.isNeedleBedCenter != value)
                {
                    this.AddTransactionTask(this.isNeedleBedCenter, value, ColumnDataProperty.IsNeedleBedCenter);
                    this.isNeedleBedCenter = value;
                    if (!IoStatus.IsLoadingOrCloningActive)
                    {
                        // Reports the change for the current column index.
                        this.parentState.ChangeReportAddColumnChange(ColumnDataProperty.IsNeedleBedCenter, this.ColumnIndex);
                    }
                }
            }
        }

        /// <summary>
        /// The implementation of the process method that should change the current value in
        /// relation to the current process type value.
        /// </summary>
        /// <param name="dataTaskRef">The data task reference that contains the required items.</param>
        /// <param name="processType">The process type, Undo or Redo.</param>
        public void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            // Tasks whose property is not a ColumnDataProperty are ignored without error.
            if (dataTaskRef.Property is ColumnDataProperty property)
            {
                // Each case assigns through the public setter, so the restored value is reported
                // as a change like any other assignment.
                switch (property)
                {
                    case ColumnDataProperty.ColumnNumber:
                        // Undo takes the old value and redo the new one; the generic type in the
                        // cast must be the one used when the task was recorded, here int.
                        this.ColumnNumber = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                        break;

                    case ColumnDataProperty.ColumnId:
                        this.ColumnId = processType == ProcessType.Undo ? ((IDataTaskRef<uint>)dataTaskRef).OldValue : ((IDataTaskRef<uint>)dataTaskRef).NewValue;
                        break;

                    case ColumnDataProperty.IsColumnSelected:
                        this.IsColumnSelected = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    case ColumnDataProperty.IsNeedleBedCenter:
                        this.IsNeedleBedCenter = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        break;

                    // A ColumnDataProperty without a case here throws, so adding a new property
                    // requires a new case.
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            // Reached both after a handled property and when the property was not a
            // ColumnDataProperty.
            return;
        }

        #endregion Standard Members

        #region Helper Functions

        /// <summary>
        /// Adds a transaction task to the parent state.
        /// </summary>
        /// <typeparam name="T">Generic value type.</typeparam>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="property">The property in the column.</param>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            // Nothing is recorded when the parent state has undo turned off.
            if (this.parentState.IsUndoAbility)
            {
                // The transaction manager may be absent, and the call itself decides whether a
                // transaction is open.
                TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property, this.parentState);
            }
        }

        /// <summary>
        /// Gets a dictionary that converts a unique tag name of a control data to its identifier.
        /// </summary>
        private static Dictionary<string, ControlDataKind> TagNamesOfControlData { get; } = [];
        #endregion Helper Functions

        #region I/O Functions

        /// <summary>
        /// Saves this instance to the correct format.
        /// </summary>
        /// <param name="schema">Required saving information to produce a correct output.</param>
        /// <param name="targetNode">Specifies the parent node that should be added to the csg file.</param>
        /// <returns>The created XML node; otherwise, <see langword="null"/>.</returns>
        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // The schema entry selects the output format version: 3 writes the node, -1 writes
            // nothing, any other value throws.
            switch (schema[StorageDataIdentifier.dataset092])
            {
                case 3:
                    // The version attribute is written first; Load uses it to choose how to read
                    // the node.
                    targetNode.SetAttributeValue("v", 3);
                    targetNode.SetAttributeValue("t0", this.columnNumber);
                    // Omitted when false, so Load's default of false covers that case.
                    if (this.isNeedleBedCenter)
                    {
                        targetNode.SetAttributeValue("t1", this.isNeedleBedCenter);
                    }

                    // The id is always written, even when it is zero.
                    targetNode.SetAttributeValue("t2", this.columnId);
                    // Stored control data is gathered under an "n0" child, one child per kind:
                    // "a1" for column cycles and "a0" for KW layers.
                    YElement dataNode = new YElement("n0");
                    // Only overrides are saved; kinds that use the state's default are left out,
                    // and the defaults are restored on load.
                    foreach (KeyValuePair<ControlDataKind, ControlDataBase> currControlData in this.usedControlData)
                    {
                        switch (currControlData.Key)
                        {
                            // Written as "a1", which Load version 3 reads as a1ColumnCycles.
                            case ControlDataKind.ColumnCycles:
                                dataNode.Add(currControlData.Value.Save(schema, new YElement("a1")));
                                break;

                            // Written as "a0", which Load versions 2 and 3 read as
                            // a0ColumnKwLayer.
                            case ControlDataKind.ColumnKwLayer:
                                dataNode.Add(currControlData.Value.Save(schema, new YElement("a0")));
                                break;
                        }
                    }

                    // A column without overrides gets no "n0" child at all.
                    if (dataNode.HasElements)
                    {
                        targetNode.Add(dataNode);
                    }

                    break;

                // Returning null tells the caller to add no node for this column.
                case -1: return null;
                // An unknown version fails loudly rather than writing a node that Load could not
                // read.
                default: throw new VersionNotFoundException(this.GetType().FullName + ": " + schema[StorageDataIdentifier.dataset092].ToString());
            }

            // A node without attributes is returned as null.
            if (targetNode.HasAttributes == false)
            {
                return null;
            }

            return targetNode;
        }

        /// <summary>
        /// Loads this instance from the correct format.
        /// </summary>
        /// <param name="node">Specifies the parent node.</param>
        /// <returns><c>True</c> if could be loaded; otherwise, <c>False</c>.</returns>
        public bool Load(YElement node)
        {
            // The version attribute decides which of the reading branches below is used; -1 means
            // the node could not provide one.
            int version = node.VersionAttribute();
            switch (version)
            {
                // A node without a usable version is reported as an error and makes the load fail.
                case -1:
                    FileReportWriter.AddError(node.Name.LocalName, node.Name.ToString(), FileReport.ErrorType.WrongNode, true);
                    return false;

                // Version 1 reads the same attributes as the later versions, but reads control
                // data by tag name instead of by XML kind.
                case 1:
                    // Values are written straight into the fields, bypassing the setters, so
                    // loading records no transaction tasks and sends no change reports.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.vVersion:
                                break;

                            case XmlKind.t0aIndex:
                                {
                                    // If the value cannot be parsed, a warning is written and
                                    // loading goes on with whatever the out argument left in the
                                    // field.
                                    if (node.AttribIteratorValue(out this.columnNumber) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;
                            case XmlKind.t1aColumnNeedleCenter:
                                {
                                    if (node.AttribIteratorValue(out this.isNeedleBedCenter) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;

                            case XmlKind.t2aColumnId:
                                {
                                    if (node.AttribIteratorValue(out this.columnId) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;

                            default:
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }

                                break;
                        }
                    }

                    // Version 1 identifies control data by element name, which is turned into a
                    // ControlDataKind through this lookup table.
                    var tagNamesOfControlData = TagNamesOfControlData;
                    // Child elements other than the column-dependent state data node are reported
                    // as ignored.
                    for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement node2); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(node2))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0aColumnDependentStateData:
                                foreach (YElement element in node2.Elements())
                                {
                                    string tag = element.Name.LocalName;
                                    // The tag "KwLayer" is renamed to the enum name of
                                    // ColumnKwLayer before the lookup.
                                    if (tag == "KwLayer")
                                    {
                                        tag = ControlDataKind.ColumnKwLayer.ToString();
                                    }

                                    // Each known tag creates a fresh instance of that kind and
                                    // loads it from the element.
                                    if (tagNamesOfControlData.TryGetValue(tag, out ControlDataKind tagKind))
                                    {
                                        // A fresh instance is created for every element, so it can
                                        // be stored without cloning.
                                        var newControlData = ControlDataCreator.CreateInstance(tagKind);
                                        if (newControlData.Load(element) == false)
                                        {
                                            return false;
                                        }

                                        // If the same kind appears twice, the later element
                                        // replaces the earlier one.
                                        this.SetDirect(tagKind, newControlData, doClone: false);
                                    }
                                    else
                                    {
                                        // An unknown tag is reported and ends the reading of the
                                        // remaining control data elements in this node, while
                                        // loading itself still succeeds.
                                        FileReportWriter.AddError(node.Name.LocalName, element.Name.LocalName, FileReport.ErrorType.NotImplemented, false);
                                        break;
                                    }
                                }

                                break;

                            default:
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, elementKind, FileReport.WarningType.ValueIgnored);
                                }

                                break;
                        }
                    }

                    break;

                // Version 2 reads the same attributes, but within "n0" only KW layer data is
                // understood; other children are reported as ignored.
                case 2:
                    // As in version 1, attributes go straight into the fields with no transaction
                    // or change report.
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.vVersion:
                                break;

                            case XmlKind.t0aIndex:
                                {
                                    if (node.AttribIteratorValue(out this.columnNumber) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;

                            case XmlKind.t1aColumnNeedleCenter:
                                {
                                    if (node.AttribIteratorValue(out this.isNeedleBedCenter) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;

                            case XmlKind.t2aColumnId:
                                {
                                    if (node.AttribIteratorValue(out this.columnId) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;

                            default:
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }

                                break;
                        }
                    }

                    // Only the column-dependent state data child is read; any other child only
                    // produces a warning.
                    for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement node2); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(node2))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0aColumnDependentStateData:
                                {
                                    // Walks the children of "n0" by XML kind.
                                    for (XmlKind kind2 = node2.ElementIteratorXmlKindFirst(out YElement node3); kind2 != XmlKind.None; kind2 = node2.ElementIteratorXmlKindNext(node3))
                                    {
                                        switch (kind2)
                                        {
                                            case XmlKind.a0ColumnKwLayer:
                                                {
                                                    // A control data child that fails to load makes the
                                                    // whole column load fail, although fields read
                                                    // before it keep their new values.
                                                    IControlDataBaseRw newControlData = new ControlDataColumnKwLayer();
                                                    if (((IDataContract)newControlData).Load(node3) == false)
                                                    {
                                                        return false;
                                                    }

                                                    // Cloned on store, even though the instance is
                                                    // freshly created.
                                                    this.SetDirect(ControlDataKind.ColumnKwLayer, newControlData, doClone: true);
                                                }

                                                break;

                                            default:
                                                {
                                                    FileReportWriter.AddWarning(node.Name.LocalName, node2.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                                }

                                                break;
                                        }
                                    }
                                }

                                break;

                            default:
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node2.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }

                                break;
                        }
                    }

                    break;

                // Version 3 matches what Save writes: attributes t0, t1 and t2, and "n0" with "a0"
                // KW layer and "a1" column cycles children.
                case 3:
                    for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
                    {
                        switch (kind)
                        {
                            case XmlKind.vVersion:
                                break;

                            case XmlKind.t0aIndex:
                                {
                                    if (node.AttribIteratorValue(out this.columnNumber) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;

                            case XmlKind.t1aColumnNeedleCenter:
                                {
                                    if (node.AttribIteratorValue(out this.isNeedleBedCenter) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;

                            case XmlKind.t2aColumnId:
                                {
                                    if (node.AttribIteratorValue(out this.columnId) == false)
                                    {
                                        FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                    }
                                }

                                break;

                            default:
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }

                                break;
                        }
                    }

                    // Child elements other than "n0" are reported as ignored.
                    for (XmlKind elementKind = node.ElementIteratorXmlKindFirst(out YElement node2); elementKind != XmlKind.None; elementKind = node.ElementIteratorXmlKindNext(node2))
                    {
                        switch (elementKind)
                        {
                            case XmlKind.n0aColumnDependentStateData:
                                {
                                    for (XmlKind kind2 = node2.ElementIteratorXmlKindFirst(out YElement node3); kind2 != XmlKind.None; kind2 = node2.ElementIteratorXmlKindNext(node3))
                                    {
                                        switch (kind2)
                                        {
                                            case XmlKind.a0ColumnKwLayer:
                                                {
                                                    IControlDataBaseRw newControlData = new ControlDataColumnKwLayer();
                                                    if (((IDataContract)newControlData).Load(node3) == false)
                                                    {
                                                        return false;
                                                    }

                                                    this.SetDirect(ControlDataKind.ColumnKwLayer, newControlData, doClone: true);
                                                }

                                                break;

                                            // Column cycles data is read only in version 3, so
                                            // earlier files keep the state's default for that
                                            // kind.
                                            case XmlKind.a1ColumnCycles:
                                                {
                                                    IControlDataBaseRw newControlData = new ControlDataColumnCycles();
                                                    if (((IDataContract)newControlData).Load(node3) == false)
                                                    {
                                                        return false;
                                                    }

                                                    // Replaces any earlier column cycles entry for this
                                                    // column.
                                                    this.SetDirect(ControlDataKind.ColumnCycles, newControlData, doClone: true);
                                                }

                                                break;

                                            default:
                                                {
                                                    FileReportWriter.AddWarning(node.Name.LocalName, node2.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                                }

                                                break;
                                        }
                                    }
                                }

                                break;

                            default:
                                {
                                    FileReportWriter.AddWarning(node.Name.LocalName, node2.Name.LocalName, FileReport.WarningType.ValueIgnored);
                                }

                                break;
                        }
                    }

                    break;

                // An unknown version is reported as an error, but the method still returns true
                // and leaves the column unchanged.
                default:
                    FileReportWriter.AddError(node.Name.LocalName, nameof(StateDataBase), FileReport.ErrorType.InvalidValue, false);
                    break;
            }

            // Reached for every version except -1 and a failed control data load, which return
            // false earlier.
            return true;
        }

        #endregion I/O Functions
    }
}
