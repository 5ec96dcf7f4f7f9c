/*
 * Holds a node tied to one single pattern by key: a description plus six optional settings
 * (working, lowering and commute corrections, operation mode, REC and PREC), each paired with its
 * own empty flag. Every public setter first passes the old and new value to the transaction
 * manager, then stores the value, marks the owning TableItemRefSfo modified, raises NodeChanged
 * and publishes a TableItemModifyMessage. Process replays recorded tasks for undo and redo through
 * those same setters. Save and Load move the state to and from attributes of a YElement under
 * schema version 1, and Load writes the fields directly, so it records no transaction and raises
 * no event. IsEqual, IsEqualWithoutDescription and IsDifferentToMainNode compare two nodes by
 * different rules, and FindSinglePattern resolves the stored key through the owner's pattern
 * project.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Xml.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Each value field and its empty flag are stored, saved and compared as separate pieces of
    /// state. A value can be non-null while its flag says empty, and the comparison methods treat
    /// such a pair differently: IsEqualInternal compares both parts, while IsDifferentToMainNode
    /// ignores the value once the flag is set.
    /// </summary>
    internal class TableItemRefNodeSfo : TableItemRefNodeBase, ITableItemRefNodeSfo
    {
        /// <summary>
        /// The owning item may be null, which is why every use goes through ?. and why
        /// PatternProject and FindSinglePattern can return null. Relocate replaces it.
        /// </summary>
        private TableItemRefSfo tableItemSfo;
        /// <summary>
        /// Starts as an empty string rather than null; Save writes no description attribute while
        /// it is empty.
        /// </summary>
        private string description = string.Empty;
        /// <summary>
        /// A fresh instance has every nullable value null and every flag false; InitDefaults
        /// instead sets every flag to true, so the two starting states differ and Load behaves
        /// differently on each (see Load).
        /// </summary>
        private byte? prec;
        private bool isPrecEmpty;
        private short? rec;
        private bool isRecEmpty;
        private short? workingCorrection;
        private bool isWorkingCorrectionEmpty;
        private short? loweringCorrection;
        private bool isLoweringCorrectionEmpty;
        private short? commuteCorrection;
        private bool isCommuteCorrectionEmpty;
        private OperationModeSfo? operationMode;
        private bool isOperationModeEmpty;

        /// <summary>
        /// Stores the NodeChanged subscribers; FireChangedEvent raises them once per real change,
        /// carrying the property that changed.
        /// </summary>
        [NotNull]
        private readonly WeakEvent changedEvent = new WeakEvent();

        /// <summary>
        /// Stores only the owner and the pattern key; the value fields keep their C# defaults (null
        /// values, false flags) until InitDefaults, Load or the setters change them.
        /// </summary>
        public TableItemRefNodeSfo(TableItemRefSfo tableItemSfo, Key16 singlePatternKey)
        {
            this.tableItemSfo = tableItemSfo;
            this.singlePatternKey = singlePatternKey;
        }

        /// <summary>
        /// Handlers get the changed property in the event arguments, so one handler serves all
        /// thirteen setters and must switch on that value.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefNodeSfoProperties>> NodeChanged
        {
            add => this.changedEvent.Add(value);
            remove => this.changedEvent.Remove(value);
        }

        [CanBeNull]
        internal TableItemRefSfo TableItemSfo => this.tableItemSfo;

        /// <summary>
        /// Writes the fields directly instead of using the setters, so no transaction task is
        /// added, the owner is not marked modified and no event fires. Calling it on a node that
        /// listeners or an open transaction already track leaves them unaware of the reset. The
        /// pattern key and owner are left unchanged.
        /// </summary>
        internal void InitDefaults()
        {
            this.description = string.Empty;

            this.workingCorrection = null;
            this.isWorkingCorrectionEmpty = true;

            this.loweringCorrection = null;
            this.isLoweringCorrectionEmpty = true;

            this.commuteCorrection = null;
            this.isCommuteCorrectionEmpty = true;

            this.operationMode = null;
            this.isOperationModeEmpty = true;

            this.rec = null;
            this.isRecEmpty = true;

            this.prec = null;
            this.isPrecEmpty = true;
        }

        public string Description
        {
            get => this.description;

            set
            {
                // String != is ordinal, so assigning the same text does nothing at all: no
                // transaction task, no modified mark, no event, no message. The task must be added
                // before the field is overwritten, because it needs the old value for undo.
                // Example: "A" to "B" records ("A", "B", Description), stores "B", marks the owner
                // modified (skipped when the owner is null), fires NodeChanged with Description
                // and publishes TableItemModifyMessage.
                if (this.description != value)
                {
                    this.AddTransactionTask(this.description, value, TableItemRefNodeSfoProperties.Description);
                    this.description = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.Description);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Same record, store, mark and notify order as Description. Lifted != on short? treats
        /// null and a number as different, so 5 to null is a recorded change, while null to null
        /// does nothing. The empty flag is not touched here.
        /// </summary>
        public short? WorkingCorrection
        {
            get => this.workingCorrection;
            set
            {
                if (this.workingCorrection != value)
                {
                    this.AddTransactionTask(this.workingCorrection, value, TableItemRefNodeSfoProperties.WorkingCorrection);
                    this.workingCorrection = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.WorkingCorrection);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Changing only the flag leaves WorkingCorrection as it is; Save still writes a value that
        /// HasValue even when this flag is true.
        /// </summary>
        public bool IsWorkingCorrectionEmpty
        {
            get => this.isWorkingCorrectionEmpty;
            set
            {
                if (this.isWorkingCorrectionEmpty != value)
                {
                    this.AddTransactionTask(this.isWorkingCorrectionEmpty, value, TableItemRefNodeSfoProperties.IsWorkingCorrectionEmpty);
                    this.isWorkingCorrectionEmpty = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.IsWorkingCorrectionEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Same guarded sequence as WorkingCorrection; equal values, including null to null,
        /// produce no task or event.
        /// </summary>
        public short? LoweringCorrection
        {
            get => this.loweringCorrection;
            set
            {
                if (this.loweringCorrection != value)
                {
                    this.AddTransactionTask(this.loweringCorrection, value, TableItemRefNodeSfoProperties.LoweringCorrection);
                    this.loweringCorrection = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.LoweringCorrection);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Independent of LoweringCorrection; setting it true does not clear the stored value.
        /// </summary>
        public bool IsLoweringCorrectionEmpty
        {
            get => this.isLoweringCorrectionEmpty;
            set
            {
                if (this.isLoweringCorrectionEmpty != value)
                {
                    this.AddTransactionTask(this.isLoweringCorrectionEmpty, value, TableItemRefNodeSfoProperties.IsLoweringCorrectionEmpty);
                    this.isLoweringCorrectionEmpty = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.IsLoweringCorrectionEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Same guarded sequence as the other corrections.
        /// </summary>
        public short? CommuteCorrection
        {
            get => this.commuteCorrection;
            set
            {
                if (this.commuteCorrection != value)
                {
                    this.AddTransactionTask(this.commuteCorrection, value, TableItemRefNodeSfoProperties.CommuteCorrection);
                    this.commuteCorrection = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.CommuteCorrection);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Independent of CommuteCorrection; the value survives a flag change.
        /// </summary>
        public bool IsCommuteCorrectionEmpty
        {
            get => this.isCommuteCorrectionEmpty;
            set
            {
                if (this.isCommuteCorrectionEmpty != value)
                {
                    this.AddTransactionTask(this.isCommuteCorrectionEmpty, value, TableItemRefNodeSfoProperties.IsCommuteCorrectionEmpty);
                    this.isCommuteCorrectionEmpty = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.IsCommuteCorrectionEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Compared as a nullable enum, so null and every enum value, defined or not, are separate
        /// states that each trigger the full change sequence.
        /// </summary>
        public OperationModeSfo? OperationMode
        {
            get => this.operationMode;
            set
            {
                if (this.operationMode != value)
                {
                    this.AddTransactionTask(this.operationMode, value, TableItemRefNodeSfoProperties.OperationMode);
                    this.operationMode = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.OperationMode);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Independent of OperationMode; the stored mode survives a flag change.
        /// </summary>
        public bool IsOperationModeEmpty
        {
            get => this.isOperationModeEmpty;
            set
            {
                if (this.isOperationModeEmpty != value)
                {
                    this.AddTransactionTask(this.isOperationModeEmpty, value, TableItemRefNodeSfoProperties.IsOperationModeEmpty);
                    this.isOperationModeEmpty = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.IsOperationModeEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Same guarded sequence as the corrections, on a short?.
        /// </summary>
        public short? REC
        {
            get => this.rec;
            set
            {
                if (this.rec != value)
                {
                    this.AddTransactionTask(this.rec, value, TableItemRefNodeSfoProperties.REC);
                    this.rec = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.REC);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Independent of REC; the stored value survives a flag change.
        /// </summary>
        public bool IsRECEmpty
        {
            get => this.isRecEmpty;
            set
            {
                if (this.isRecEmpty != value)
                {
                    this.AddTransactionTask(this.isRecEmpty, value, TableItemRefNodeSfoProperties.IsRECEmpty);
                    this.isRecEmpty = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.IsRECEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Unlike the other numeric settings this is a byte?, so it holds 0 to 255; Process casts
        /// its tasks to IDataTaskRef&lt;byte?&gt; and Load reads it as byte to match.
        /// </summary>
        public byte? PREC
        {
            get => this.prec;
            set
            {
                if (this.prec != value)
                {
                    this.AddTransactionTask(this.prec, value, TableItemRefNodeSfoProperties.PREC);
                    this.prec = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.PREC);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Independent of PREC; the stored value survives a flag change.
        /// </summary>
        public bool IsPRECEmpty
        {
            get => this.isPrecEmpty;
            set
            {
                if (this.isPrecEmpty != value)
                {
                    this.AddTransactionTask(this.isPrecEmpty, value, TableItemRefNodeSfoProperties.IsPRECEmpty);
                    this.isPrecEmpty = value;

                    this.tableItemSfo?.SetModified();
                    this.FireChangedEvent(TableItemRefNodeSfoProperties.IsPRECEmpty);
                    EventAggregator.MultiPublish(new TableItemModifyMessage(this));
                }
            }
        }

        /// <summary>
        /// Walks owner, table, pattern project and pattern collection, returning null as soon as
        /// one link is missing. It then returns the first single pattern of any order whose Key.Key
        /// equals this node's key, or null when none matches; the sequence is scanned again on each
        /// call.
        /// </summary>
        public ISinglePatternData FindSinglePattern()
        {
            PatternProjectData patternProject = this.tableItemSfo?.Table?.PatternProject;
            if (patternProject == null)
            {
                return null;
            }

            PatternCollection patternCollection = patternProject.PatternCollection;
            if (patternCollection == null)
            {
                return null;
            }

            IEnumerable<SinglePatternData> singlePatternsOfAllOrders = patternCollection.SinglePatternsOfAllOrders;
            return singlePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == this.singlePatternKey.Key);
        }

        /// <summary>
        /// Null whenever the owner, its table or the table's project is null.
        /// </summary>
        public override PatternProjectData PatternProject => this.tableItemSfo?.Table?.PatternProject;

        /// <summary>
        /// The cast requires target to be a TableItemRefNodeSfo, otherwise InvalidCastException is
        /// thrown. Every write goes through the target's setters, so each differing value adds a
        /// transaction task, marks the target's owner modified and fires its events, while equal
        /// values are skipped. The pattern key and owner are not copied.
        /// </summary>
        public void CopyTo(ITableItemRefNodeSfo target, bool withEmptyDescription)
        {
            var dest = (TableItemRefNodeSfo)target;

            // An empty or null source description is copied only when withEmptyDescription is
            // true. Example: source "" and target "X" with false leaves "X"; with true the target
            // gets "".
            if (!string.IsNullOrEmpty(this.description) || withEmptyDescription)
            {
                target.Description = this.description;
            }
            dest.WorkingCorrection = workingCorrection;
            dest.IsWorkingCorrectionEmpty = isWorkingCorrectionEmpty;
            dest.LoweringCorrection = loweringCorrection;
            dest.IsLoweringCorrectionEmpty = isLoweringCorrectionEmpty;
            dest.CommuteCorrection = commuteCorrection;
            dest.IsCommuteCorrectionEmpty = isCommuteCorrectionEmpty;
            dest.OperationMode = operationMode;
            dest.IsOperationModeEmpty = isOperationModeEmpty;
            dest.REC = rec;
            dest.IsRECEmpty = isRecEmpty;
            dest.PREC = prec;
            dest.IsPRECEmpty = isPrecEmpty;
        }

        /// <summary>
        /// Returns true at the first difference and false when none is found, checking the
        /// description, then each value with its flag in the order working, lowering, commute,
        /// operation mode, PREC, REC. The cast requires mainNodeBase to be a TableItemRefNodeSfo.
        /// </summary>
        public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
        {
            var mainNode = (TableItemRefNodeSfo)mainNodeBase;

            // Compares the texts TranslationManager.GetTextByGID returns for both descriptions,
            // ordinally, so two different stored strings that yield the same text count as equal.
            // A null own description skips the check entirely.
            if (this.description != null && String.CompareOrdinal(TranslationManager.GetTextByGID(this.description), TranslationManager.GetTextByGID(mainNode.description)) != 0)
            {
                return true;
            }

            // A mismatch in the empty flag alone counts as a difference, whatever the values are.
            if (this.isWorkingCorrectionEmpty != mainNode.isWorkingCorrectionEmpty)
            {
                return true;
            }
            // Values are compared only when this node's flag is false and its own value is
            // non-null. Example: flags both false, this 5 and main 7 gives true; this null and
            // main 7 gives no difference; flags both true with 5 and 7 gives no difference.
            if (!this.isWorkingCorrectionEmpty && this.workingCorrection != null && this.workingCorrection != mainNode.workingCorrection)
            {
                return true;
            }

            if (this.isLoweringCorrectionEmpty != mainNode.isLoweringCorrectionEmpty)
            {
                return true;
            }
            // Same flag-then-value rule as the working correction.
            if (!this.isLoweringCorrectionEmpty && this.loweringCorrection != null && this.loweringCorrection != mainNode.loweringCorrection)
            {
                return true;
            }

            if (this.isCommuteCorrectionEmpty != mainNode.isCommuteCorrectionEmpty)
            {
                return true;
            }
            // Same flag-then-value rule as the working correction.
            if (!this.isCommuteCorrectionEmpty && this.commuteCorrection != null && this.commuteCorrection != mainNode.commuteCorrection)
            {
                return true;
            }

            if (this.isOperationModeEmpty != mainNode.isOperationModeEmpty)
            {
                return true;
            }
            // Same rule, on the nullable enum.
            if (!this.isOperationModeEmpty && this.operationMode != null && this.operationMode != mainNode.operationMode)
            {
                return true;
            }

            if (this.isPrecEmpty != mainNode.isPrecEmpty)
            {
                return true;
            }
            // Same rule for PREC; it is checked before REC here, and because any difference
            // returns true the order does not change the result.
            if (!this.isPrecEmpty && this.prec != null && this.prec != mainNode.prec)
            {
                return true;
            }

            if (this.isRecEmpty != mainNode.isRecEmpty)
            {
                return true;
            }
            // Same rule for REC.
            if (!this.isRecEmpty && this.rec != null && this.rec != mainNode.rec)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Strict comparison of every value, every flag and the description.
        /// </summary>
        public bool IsEqual(ITableItemRefNodeBase other)
        {
            return this.IsEqualInternal(other, true);
        }

        /// <summary>
        /// Same as IsEqual but leaves the description out entirely.
        /// </summary>
        public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
        {
            return this.IsEqualInternal(other, false);
        }

        /// <summary>
        /// Only swaps the owner reference, with no transaction task or event. Later setter calls
        /// mark the new owner modified, and PatternProject and FindSinglePattern resolve through
        /// it.
        /// </summary>
        internal void Relocate(TableItemRefSfo modifyEnqueue)
        {
            this.tableItemSfo = modifyEnqueue;
        }

        private void FireChangedEvent(TableItemRefNodeSfoProperties property)
        {
            // Called by each setter only after the field holds the new value, so handlers that
            // read the node see the updated state.
            this.changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeSfoProperties>(property));
        }

        /// <summary>
        /// When TransactionManagerAccess has no instance the change is not passed on at all.
        /// Otherwise this node, both values and the property enum go to the manager; Process later
        /// dispatches on such a property to pick the setter to replay.
        /// </summary>
        private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
        {
            TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen((IDataContractRef)this, oldValue, newValue, property);
        }

        /// <summary>
        /// Unlike IsDifferentToMainNode, every value is compared whatever its empty flag says, and
        /// null counts as its own value. Example: two nodes with the working flag true and values 5
        /// and 7 are not equal. Null or any other ITableItemRefNodeBase implementation yields
        /// false.
        /// </summary>
        private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
        {
            if (other is not TableItemRefNodeSfo otherNode)
            {
                return false;
            }

            if (otherNode.prec != this.prec)
            {
                return false;
            }
            if (otherNode.isPrecEmpty != this.isPrecEmpty)
            {
                return false;
            }
            if (otherNode.rec != this.rec)
            {
                return false;
            }
            if (otherNode.isRecEmpty != this.isRecEmpty)
            {
                return false;
            }
            if (otherNode.workingCorrection != this.workingCorrection)
            {
                return false;
            }
            if (otherNode.isWorkingCorrectionEmpty != this.isWorkingCorrectionEmpty)
            {
                return false;
            }
            if (otherNode.loweringCorrection != this.loweringCorrection)
            {
                return false;
            }
            if (otherNode.isLoweringCorrectionEmpty != this.isLoweringCorrectionEmpty)
            {
                return false;
            }
            if (otherNode.commuteCorrection != this.commuteCorrection)
            {
                return false;
            }
            if (otherNode.isCommuteCorrectionEmpty != this.isCommuteCorrectionEmpty)
            {
                return false;
            }
            if (otherNode.operationMode != this.operationMode)
            {
                return false;
            }
            if (otherNode.isOperationModeEmpty != this.isOperationModeEmpty)
            {
                return false;
            }

            // Checked last and only when withDescription is true, through
            // TableItemCompareExtension.CompareDescriptions instead of a plain string comparison.
            if (withDescription && !TableItemCompareExtension.CompareDescriptions(this.Description, otherNode.Description))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Undo applies the task's OldValue and every other ProcessType its NewValue, always
        /// through the public setters, so replay raises the usual events, marks the owner modified
        /// and passes a new task to AddTransactionTask. Each cast to IDataTaskRef&lt;T&gt; must
        /// match the property's type (string, bool, short?, OperationModeSfo? or byte?) or
        /// InvalidCastException is thrown. A Property of another enum type is ignored without
        /// error.
        /// </summary>
        public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
        {
            Enum property = dataTaskRef.Property;
            if (property is TableItemRefNodeSfoProperties tableItemRefNodeSfoProperties)
            {
                switch (tableItemRefNodeSfoProperties)
                {
                    case TableItemRefNodeSfoProperties.Description:
                        // Example: a task recorded when Description went from "A" to "B" sets "A"
                        // on Undo and "B" on any other ProcessType.
                        this.Description = (processType == ProcessType.Undo) ? ((IDataTaskRef<string>)dataTaskRef).OldValue : ((IDataTaskRef<string>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.IsWorkingCorrectionEmpty:
                        this.IsWorkingCorrectionEmpty = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.WorkingCorrection:
                        this.WorkingCorrection = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.IsCommuteCorrectionEmpty:
                        this.IsCommuteCorrectionEmpty = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.CommuteCorrection:
                        this.CommuteCorrection = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.IsLoweringCorrectionEmpty:
                        this.IsLoweringCorrectionEmpty = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.LoweringCorrection:
                        this.LoweringCorrection = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.IsOperationModeEmpty:
                        this.IsOperationModeEmpty = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.OperationMode:
                        this.OperationMode = (processType == ProcessType.Undo) ? ((IDataTaskRef<OperationModeSfo?>)dataTaskRef).OldValue : ((IDataTaskRef<OperationModeSfo?>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.IsRECEmpty:
                        this.IsRECEmpty = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.REC:
                        this.REC = (processType == ProcessType.Undo) ? ((IDataTaskRef<short?>)dataTaskRef).OldValue : ((IDataTaskRef<short?>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.IsPRECEmpty:
                        this.IsPRECEmpty = (processType == ProcessType.Undo) ? ((IDataTaskRef<bool>)dataTaskRef).OldValue : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                        return;
                    case TableItemRefNodeSfoProperties.PREC:
                        this.PREC = (processType == ProcessType.Undo) ? ((IDataTaskRef<byte?>)dataTaskRef).OldValue : ((IDataTaskRef<byte?>)dataTaskRef).NewValue;
                        return;
                }
                // Reached only for a TableItemRefNodeSfoProperties value without a case above,
                // because every case returns.
                throw new ArgumentOutOfRangeException();
            }
        }

        public YElement Save(IStorageSchema schema, YElement targetNode)
        {
            // A version of -1 from the schema means nothing is written and null is returned; any
            // version other than 1 throws VersionNotFoundException.
            int version = schema[StorageDataIdentifier.dataset327];
            if (version == -1)
            {
                return null;
            }
            switch (version)
            {
                case 1:
                    // Only state that differs from a fresh instance is written: a non-zero key, a
                    // non-empty description, values that HasValue and flags that are true. Read
                    // back into a fresh instance, missing attributes therefore mean null values
                    // and false flags.
                    if (this.singlePatternKey.Key != 0)
                    {
                        targetNode.SetAttributeValue("t0", (int)this.singlePatternKey.Key);
                    }
                    if (!string.IsNullOrEmpty(this.description))
                    {
                        targetNode.SetAttributeValue("t1", this.description);
                    }
                    if (this.workingCorrection.HasValue)
                    {
                        targetNode.SetAttributeValue("t2", this.workingCorrection);
                    }
                    if (this.loweringCorrection.HasValue)
                    {
                        targetNode.SetAttributeValue("t3", this.loweringCorrection);
                    }
                    if (this.commuteCorrection.HasValue)
                    {
                        targetNode.SetAttributeValue("t4", this.commuteCorrection);
                    }
                    if (this.operationMode.HasValue)
                    {
                        // The nullable enum is passed as an object here, while Load reads this
                        // attribute as text and parses it with Enum.TryParse.
                        targetNode.SetAttributeValue("t5", this.operationMode);
                    }
                    if (this.rec.HasValue)
                    {
                        targetNode.SetAttributeValue("t6", this.rec);
                    }
                    if (this.prec.HasValue)
                    {
                        targetNode.SetAttributeValue("t7", this.prec);
                    }
                    // Flags are written only when true, so a false flag leaves no attribute
                    // behind.
                    if (this.isWorkingCorrectionEmpty)
                    {
                        targetNode.SetAttributeValue("t8", this.isWorkingCorrectionEmpty);
                    }
                    if (this.isLoweringCorrectionEmpty)
                    {
                        targetNode.SetAttributeValue("t9", this.isLoweringCorrectionEmpty);
                    }
                    if (this.isCommuteCorrectionEmpty)
                    {
                        targetNode.SetAttributeValue("k0", this.isCommuteCorrectionEmpty);
                    }
                    if (this.isOperationModeEmpty)
                    {
                        targetNode.SetAttributeValue("k1", this.isOperationModeEmpty);
                    }
                    if (this.isRecEmpty)
                    {
                        targetNode.SetAttributeValue("k2", this.isRecEmpty);
                    }
                    if (this.isPrecEmpty)
                    {
                        targetNode.SetAttributeValue("k3", this.isPrecEmpty);
                    }
                    // The version attribute is added only when something else is already on the
                    // node. Example: key 0, empty description, all values null and all flags false
                    // on an empty targetNode writes nothing, and Save returns null.
                    if (targetNode.HasAttributes || targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }
                    if (!targetNode.HasAttributes)
                    {
                        return null;
                    }
                    return targetNode;
                default:
                    throw new VersionNotFoundException(GetType().FullName + ": " + version);
            }
        }

        public bool Load(YElement node)
        {
            // Any version other than 1 is reported and the whole node is rejected with false
            // before a single attribute is read.
            if (node.VersionAttribute() != 1)
            {
                FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
                return false;
            }
            // Walks the node's attributes by kind. Every handled kind ends in continue, so only
            // kinds without a case fall through to the ValueIgnored warning. Fields are written
            // directly, bypassing the setters, so loading adds no transaction task, no modified
            // mark and no event. An attribute that is absent leaves its field as it was: a flag
            // Save skipped because it was false comes back false only if it was false before Load,
            // so a node that went through InitDefaults keeps that flag true.
            for (XmlKind xmlKind = node.AttribIteratorXmlKindFirst(); xmlKind != XmlKind.IterFinished; xmlKind = node.AttribIteratorXmlKindNext())
            {
                switch (xmlKind)
                {
                    case XmlKind.VersionAttribute:
                    {
                        continue;
                    }
                    case XmlKind.GroupPatternKeyAttribute:
                    {
                        // The key is passed as out, so the reader assigns it even when it reports
                        // failure; the error is logged and reading goes on.
                        if (!node.AttribIteratorValue(out this.singlePatternKey))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    }
                    case XmlKind.DescriptionAttribute:
                    {
                        // Also read straight into the field through out, so a failed read still
                        // leaves whatever the reader assigned.
                        if (!node.AttribIteratorValue(out this.description))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    }
                    case XmlKind.WorkingCorrectionAttribute:
                    {
                        // Numeric values are read into a local first, so a bad value is reported
                        // and the field keeps its previous value.
                        short storedWorkingCorrection;
                        if (!node.AttribIteratorValue(out storedWorkingCorrection))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        else
                        {
                            this.workingCorrection = storedWorkingCorrection;
                        }
                        continue;
                    }
                    case XmlKind.LoweringCorrectionAttribute:
                    {
                        short storedLoweringCorrection;
                        if (!node.AttribIteratorValue(out storedLoweringCorrection))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        else
                        {
                            this.loweringCorrection = storedLoweringCorrection;
                        }
                        continue;
                    }
                    case XmlKind.CommuteCorrectionAttribute:
                    {
                        short storedCommuteCorrection;
                        if (!node.AttribIteratorValue(out storedCommuteCorrection))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        else
                        {
                            this.commuteCorrection = storedCommuteCorrection;
                        }
                        continue;
                    }
                    case XmlKind.OperationModeAttribute:
                    {
                        string operationModeText;
                        // Fails on an unreadable attribute or on text Enum.TryParse rejects;
                        // TryParse also accepts numeric text, so a number that matches no declared
                        // member still parses and is stored.
                        if (!node.AttribIteratorValue(out operationModeText) || !Enum.TryParse<OperationModeSfo>(operationModeText, out var parsedOperationMode))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        else
                        {
                            this.operationMode = parsedOperationMode;
                        }
                        continue;
                    }
                    case XmlKind.RecAttribute:
                    {
                        short storedRec;
                        if (!node.AttribIteratorValue(out storedRec))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        else
                        {
                            this.rec = storedRec;
                        }
                        continue;
                    }
                    case XmlKind.PrecAttribute:
                    {
                        // Read as a byte to match the byte? field; a failed read keeps the
                        // previous PREC.
                        byte storedPrec;
                        if (!node.AttribIteratorValue(out storedPrec))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        else
                        {
                            this.prec = storedPrec;
                        }
                        continue;
                    }
                    case XmlKind.IsWorkingCorrectionEmptyAttribute:
                    {
                        // Flags are read straight into their fields through out, like the key and
                        // the description, so a failed read overwrites the flag with whatever the
                        // reader assigned.
                        if (!node.AttribIteratorValue(out this.isWorkingCorrectionEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    }
                    case XmlKind.IsLoweringCorrectionEmptyAttribute:
                    {
                        if (!node.AttribIteratorValue(out this.isLoweringCorrectionEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    }
                    case XmlKind.IsCommuteCorrectionEmptyAttribute:
                    {
                        if (!node.AttribIteratorValue(out this.isCommuteCorrectionEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    }
                    case XmlKind.IsOperationModeEmptyAttribute:
                    {
                        if (!node.AttribIteratorValue(out this.isOperationModeEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    }
                    case XmlKind.IsRecEmptyAttribute:
                    {
                        if (!node.AttribIteratorValue(out this.isRecEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    }
                    case XmlKind.IsPrecEmptyAttribute:
                    {
                        if (!node.AttribIteratorValue(out this.isPrecEmpty))
                        {
                            FileReportWriter.AddError(node.Name.LocalName, xmlKind, FileReport.ErrorType.InvalidValue, false);
                        }
                        continue;
                    }
                }
                // Unknown attribute kinds only add a warning; they do not stop the loop or make
                // Load return false.
                FileReportWriter.AddWarning(node.Name.LocalName, xmlKind, FileReport.WarningType.ValueIgnored);
            }
            // True even when single attributes were reported as invalid; only an unsupported
            // version returns false.
            return true;
        }
    }
}
