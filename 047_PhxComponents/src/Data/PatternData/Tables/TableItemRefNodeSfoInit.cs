/*
 * Holds one editable set of values for a table item: working, lowering and commute corrections, an
 * operation mode, windings, REC and PREC, each paired with its own emptiness flag, plus a
 * description and a single-pattern key. Every public setter runs the same chain: skip if
 * unchanged, record the old and new value with the transaction manager, store the value, mark the
 * owning TableItemRefSfoInit modified, fire NodeChanged, then publish a TableItemModifyMessage.
 * Process replays recorded values back through those setters for undo or redo, so the type a
 * setter records must match the type Process reads back. Save and Load map the fields to the
 * attributes t0 to t9 and k0 to k5 under data model version 1, and Load writes fields directly
 * without any notification.
 */
using JetBrains.Annotations;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Tables.TableExtensions;
using Phx.Components.Infrastructure;
using Phx.Translation;

namespace Phx.Components.Data.PatternData.Tables;

using System;
using System.ComponentModel;
using System.Data;
using System.Xml.Linq;
using System.Linq;

/// <summary>
/// A node can exist without an owner, because every use of tableItemSfoInit is null-conditional. A
/// detached node still records transaction tasks and raises events, but it marks nothing modified
/// and resolves no pattern project.
/// </summary>
internal class TableItemRefNodeSfoInit : TableItemRefNodeBase, ITableItemRefNodeSfoInit
{
    [NotNull]
    private readonly WeakEvent changedEvent = new WeakEvent();

    /// <summary>
    /// Owning table item. It is set by the constructor and replaced only by Relocate, and null is
    /// allowed.
    /// </summary>
    private TableItemRefSfoInit tableItemSfoInit;

    private string description = string.Empty;

    /// <summary>
    /// Each nullable value below is paired with an is...Empty flag. The two are set, copied, saved
    /// and loaded separately, and neither setter changes the other, so a flag can be true while its
    /// value is non-null.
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

    private byte? windings;
    private bool isWindingsEmpty;

    /// <summary>
    /// Until InitDefaults runs, every flag keeps the C# default of false and every value is null,
    /// so a freshly built node reports nothing as empty.
    /// </summary>
    public TableItemRefNodeSfoInit(TableItemRefSfoInit tableItemSfoInit, Key16 singlePatternKey)
    {
        this.tableItemSfoInit = tableItemSfoInit;
        this.singlePatternKey = singlePatternKey;
    }

    /// <summary>
    /// Raised once for each property that really changes, carrying that property's enum value.
    /// InitDefaults and Load assign fields directly and never raise it.
    /// </summary>
    public event EventHandler<EventArgs<TableItemRefNodeSfoInitProperties>> NodeChanged
    {
        add
        {
            this.changedEvent.Add(value);
        }

        remove
        {
            this.changedEvent.Remove(value);
        }
    }

    [CanBeNull]
    internal TableItemRefSfoInit TableItemSfoInit
    {
        get
        {
            return this.tableItemSfoInit;
        }
    }

    /// <summary>
    /// Resets to the empty state: every value null, every flag true, description empty. It bypasses
    /// the setters, so nothing is recorded for undo, nothing is marked modified and no event fires.
    /// singlePatternKey and the owner are left untouched.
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
        this.windings = null;
        this.isWindingsEmpty = true;
        this.rec = null;
        this.isRecEmpty = true;
        this.prec = null;
        this.isPrecEmpty = true;
    }

    // ReSharper disable once AnnotateCanBeNullParameter
    public string Description
    {
        get
        {
            return this.description;
        }

        set
        {
            // String inequality is ordinal and case-sensitive. Assigning identical text is a
            // no-op, so no transaction entry, event or message results.
            if (this.description != value)
            {
                // Records the old value before it is overwritten, because after the assignment it
                // is gone. Process reads this entry back as IDataTaskRef<string>, so the type
                // argument here must stay string.
                this.AddTransactionTask(this.description, value, TableItemRefNodeSfoInitProperties.Description);
                this.description = value;
                // Null-conditional because a detached node has no owner to mark. In that case only
                // the event and the message go out.
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.Description);

                // Goes out on every real change, including changes replayed by Process during undo
                // or redo, because Process assigns through this setter.
                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public short? WorkingCorrection
    {
        get
        {
            return this.workingCorrection;
        }

        set
        {
            // This is a lifted comparison on short?: null and 0 count as different. Assigning 0
            // over null is therefore a change and produces a transaction entry, an event and a
            // message.
            if (this.workingCorrection != value)
            {
                // Recorded as short?, matching SelectTaskValue<short?> in Process. A different
                // type argument here would make the cast in SelectTaskValue fail during undo.
                this.AddTransactionTask(this.workingCorrection, value, TableItemRefNodeSfoInitProperties.WorkingCorrection);
                this.workingCorrection = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.WorkingCorrection);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public bool IsWorkingCorrectionEmpty
    {
        get
        {
            return this.isWorkingCorrectionEmpty;
        }

        set
        {
            // Runs the same chain as the value setter but independently of it. Setting the flag to
            // true leaves WorkingCorrection as it is, and Save still writes both.
            if (this.isWorkingCorrectionEmpty != value)
            {
                // Recorded as bool, which Process reads back with SelectTaskValue<bool>.
                this.AddTransactionTask(this.isWorkingCorrectionEmpty, value, TableItemRefNodeSfoInitProperties.IsWorkingCorrectionEmpty);
                this.isWorkingCorrectionEmpty = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.IsWorkingCorrectionEmpty);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public short? LoweringCorrection
    {
        get
        {
            return this.loweringCorrection;
        }

        set
        {
            if (this.loweringCorrection != value)
            {
                // Same chain as WorkingCorrection, with the entry typed short? to match Process.
                this.AddTransactionTask(this.loweringCorrection, value, TableItemRefNodeSfoInitProperties.LoweringCorrection);
                this.loweringCorrection = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.LoweringCorrection);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public bool IsLoweringCorrectionEmpty
    {
        get
        {
            return this.isLoweringCorrectionEmpty;
        }

        set
        {
            if (this.isLoweringCorrectionEmpty != value)
            {
                // The flag and LoweringCorrection change independently, and each change yields its
                // own transaction entry and event.
                this.AddTransactionTask(this.isLoweringCorrectionEmpty, value, TableItemRefNodeSfoInitProperties.IsLoweringCorrectionEmpty);
                this.isLoweringCorrectionEmpty = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.IsLoweringCorrectionEmpty);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public short? CommuteCorrection
    {
        get
        {
            return this.commuteCorrection;
        }

        set
        {
            if (this.commuteCorrection != value)
            {
                // Recorded as short?, as Process expects for CommuteCorrection.
                this.AddTransactionTask(this.commuteCorrection, value, TableItemRefNodeSfoInitProperties.CommuteCorrection);
                this.commuteCorrection = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.CommuteCorrection);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public bool IsCommuteCorrectionEmpty
    {
        get
        {
            return this.isCommuteCorrectionEmpty;
        }

        set
        {
            if (this.isCommuteCorrectionEmpty != value)
            {
                // Independent of CommuteCorrection itself, recorded as bool.
                this.AddTransactionTask(this.isCommuteCorrectionEmpty, value, TableItemRefNodeSfoInitProperties.IsCommuteCorrectionEmpty);
                this.isCommuteCorrectionEmpty = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.IsCommuteCorrectionEmpty);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public OperationModeSfo? OperationMode
    {
        get
        {
            return this.operationMode;
        }

        set
        {
            // A nullable enum comparison, so null differs from every defined member.
            if (this.operationMode != value)
            {
                // Recorded as OperationModeSfo?, matching the type argument Process uses when
                // replaying this property.
                this.AddTransactionTask(this.operationMode, value, TableItemRefNodeSfoInitProperties.OperationMode);
                this.operationMode = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.OperationMode);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public bool IsOperationModeEmpty
    {
        get
        {
            return this.isOperationModeEmpty;
        }

        set
        {
            if (this.isOperationModeEmpty != value)
            {
                // Recorded as bool, matching Process.
                this.AddTransactionTask(this.isOperationModeEmpty, value, TableItemRefNodeSfoInitProperties.IsOperationModeEmpty);
                this.isOperationModeEmpty = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.IsOperationModeEmpty);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public byte? Windings
    {
        get
        {
            return this.windings;
        }

        set
        {
            if (this.windings != value)
            {
                // Windings is byte?, so the entry is byte? and Process reads it back with
                // SelectTaskValue<byte?>.
                this.AddTransactionTask(this.windings, value, TableItemRefNodeSfoInitProperties.Windings);
                this.windings = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.Windings);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public bool IsWindingsEmpty
    {
        get
        {
            return this.isWindingsEmpty;
        }

        set
        {
            if (this.isWindingsEmpty != value)
            {
                // Recorded as bool, matching Process.
                this.AddTransactionTask(this.isWindingsEmpty, value, TableItemRefNodeSfoInitProperties.IsWindingsEmpty);
                this.isWindingsEmpty = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.IsWindingsEmpty);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public short? REC
    {
        get
        {
            return this.rec;
        }

        set
        {
            if (this.rec != value)
            {
                // REC is short?, unlike PREC, which is byte?. Each entry's type must match its
                // case in Process.
                this.AddTransactionTask(this.rec, value, TableItemRefNodeSfoInitProperties.REC);
                this.rec = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.REC);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public bool IsRECEmpty
    {
        get
        {
            return this.isRecEmpty;
        }

        set
        {
            if (this.isRecEmpty != value)
            {
                // Recorded as bool, matching Process.
                this.AddTransactionTask(this.isRecEmpty, value, TableItemRefNodeSfoInitProperties.IsRECEmpty);
                this.isRecEmpty = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.IsRECEmpty);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public byte? PREC
    {
        get
        {
            return this.prec;
        }

        set
        {
            if (this.prec != value)
            {
                // Recorded as byte?, matching SelectTaskValue<byte?> in Process.
                this.AddTransactionTask(this.prec, value, TableItemRefNodeSfoInitProperties.PREC);
                this.prec = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.PREC);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    public bool IsPRECEmpty
    {
        get
        {
            return this.isPrecEmpty;
        }

        set
        {
            if (this.isPrecEmpty != value)
            {
                // Recorded as bool, matching Process.
                this.AddTransactionTask(this.isPrecEmpty, value, TableItemRefNodeSfoInitProperties.IsPRECEmpty);
                this.isPrecEmpty = value;
                this.tableItemSfoInit?.SetModified();
                this.FireChangedEvent(TableItemRefNodeSfoInitProperties.IsPRECEmpty);

                EventAggregator.MultiPublish(new TableItemModifyMessage(this));
            }
        }
    }

    /// <summary>
    /// Walks owner, table, project and pattern collection. A null anywhere along that chain yields
    /// null, and otherwise it returns the first single pattern of any order whose key equals
    /// singlePatternKey.Key, or null if none matches.
    /// </summary>
    public Pattern.ISinglePatternData FindSinglePattern()
    {     
        return this.tableItemSfoInit?.Table?.PatternProject?.PatternCollection?.SinglePatternsOfAllOrders.FirstOrDefault(singlePatternData => singlePatternData.Key.Key == this.singlePatternKey.Key);
    }

    /// <summary>
    /// Resolved through the current owner on every read, so after Relocate it reflects the new
    /// owner's table, and it is null while detached.
    /// </summary>
    public override PatternProject.PatternProjectData PatternProject
    {
        get
        {
            return this.tableItemSfoInit?.Table?.PatternProject;
        }
    }

    /// <summary>
    /// Copies every value and flag onto target through its public setters, so each property that
    /// actually differs produces its own transaction entry, NodeChanged event and message on the
    /// target, while equal ones are skipped.
    /// </summary>
    public void CopyTo(ITableItemRefNodeSfoInit target, bool withEmptyDescription)
    {
        // A target of any other ITableItemRefNodeSfoInit implementation throws
        // InvalidCastException here, before anything is copied.
        var typedTarget = (TableItemRefNodeSfoInit)target;

        // An empty source description is copied only when withEmptyDescription is true. For
        // example, copying a node with description "" and withEmptyDescription false keeps the
        // target's existing text.
        if (!string.IsNullOrEmpty(this.description) || withEmptyDescription)
        {
            target.Description = this.description;
        }

        // Values and flags are copied as raw pairs, so a null value with a false flag is carried
        // over exactly as it is.
        typedTarget.WorkingCorrection = this.workingCorrection;
        typedTarget.IsWorkingCorrectionEmpty = this.isWorkingCorrectionEmpty;
        typedTarget.LoweringCorrection = this.loweringCorrection;
        typedTarget.IsLoweringCorrectionEmpty = this.isLoweringCorrectionEmpty;
        typedTarget.CommuteCorrection = this.commuteCorrection;
        typedTarget.IsCommuteCorrectionEmpty = this.isCommuteCorrectionEmpty;
        typedTarget.OperationMode = this.operationMode;
        typedTarget.IsOperationModeEmpty = this.isOperationModeEmpty;
        typedTarget.Windings = this.windings;
        typedTarget.IsWindingsEmpty = this.isWindingsEmpty;
        typedTarget.REC = this.rec;
        typedTarget.IsRECEmpty = this.isRecEmpty;
        typedTarget.PREC = this.prec;
        typedTarget.IsPRECEmpty = this.isPrecEmpty;
    }

    /// <summary>
    /// Decides whether this node deviates from mainNodeBase, comparing each value only when this
    /// node marks it non-empty and actually holds one. A flag mismatch alone counts as different.
    /// </summary>
    public bool IsDifferentToMainNode(ITableItemRefNodeBase mainNodeBase)
    {
        // Throws InvalidCastException unless mainNodeBase is a TableItemRefNodeSfoInit.
        var mainNode = (TableItemRefNodeSfoInit)mainNodeBase;

        // Descriptions are compared by the text TranslationManager returns for each, ordinally,
        // not by the stored strings.
        if (this.description != null && string.CompareOrdinal(TranslationManager.GetTextByGID(this.description), TranslationManager.GetTextByGID(mainNode.description)) != 0)
        {
            return true;
        }

        // Flags are checked before values, so differing flags return true even when both values
        // are null.
        if (this.isWorkingCorrectionEmpty != mainNode.isWorkingCorrectionEmpty)
        {
            return true;
        }
        
        // A null or empty value here never counts as different. For example, with both flags
        // false, this value 3 and main 5 return true, but this value null and main 5 fall through
        // to the next check.
        if (!this.isWorkingCorrectionEmpty && this.workingCorrection.HasValue && this.workingCorrection != mainNode.workingCorrection)
        {
            return true;
        }

        if (this.isLoweringCorrectionEmpty != mainNode.isLoweringCorrectionEmpty)
        {
            return true;
        }

        if (!this.isLoweringCorrectionEmpty && this.loweringCorrection.HasValue && this.loweringCorrection != mainNode.loweringCorrection)
        {
            return true;
        }

        if (this.isCommuteCorrectionEmpty != mainNode.isCommuteCorrectionEmpty)
        {
            return true;
        }

        if (!this.isCommuteCorrectionEmpty && this.commuteCorrection.HasValue && this.commuteCorrection != mainNode.commuteCorrection)
        {
            return true;
        }

        if (this.isOperationModeEmpty != mainNode.isOperationModeEmpty)
        {
            return true;
        }

        if (!this.isOperationModeEmpty && this.operationMode.HasValue && this.operationMode != mainNode.operationMode)
        {
            return true;
        }

        if (this.isWindingsEmpty != mainNode.isWindingsEmpty)
        {
            return true;
        }
        
        if (!this.isWindingsEmpty && this.windings.HasValue && this.windings != mainNode.windings)
        {
            return true;
        }

        if (this.isPrecEmpty != mainNode.isPrecEmpty)
        {
            return true;
        }

        if (!this.isPrecEmpty && this.prec.HasValue && this.prec != mainNode.prec)
        {
            return true;
        }

        if (this.isRecEmpty != mainNode.isRecEmpty)
        {
            return true;
        }

        if (!this.isRecEmpty && this.rec.HasValue && this.rec != mainNode.rec)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Full equality, including description. Unlike IsDifferentToMainNode, it compares raw values
    /// regardless of the empty flags.
    /// </summary>
    public bool IsEqual(ITableItemRefNodeBase other)
    {
        return this.IsEqualInternal(other, true);
    }

    /// <summary>
    /// Same comparison as IsEqual but ignoring Description, which is useful when only the numeric
    /// settings matter.
    /// </summary>
    public bool IsEqualWithoutDescription(ITableItemRefNodeBase other)
    {
        return this.IsEqualInternal(other, false);
    }

    /// <summary>
    /// Re-points this node at another owner. Later setter calls mark that owner modified, and
    /// FindSinglePattern and PatternProject resolve through it.
    /// </summary>
    internal void Relocate(TableItemRefSfoInit modifyEnqueue)
    {
        this.tableItemSfoInit = modifyEnqueue;
    }

    /// <summary>
    /// Wraps the property in EventArgs so that subscribers can tell which field changed.
    /// </summary>
    private void FireChangedEvent(TableItemRefNodeSfoInitProperties property)
    {
        this.changedEvent.FireEvent(this, new EventArgs<TableItemRefNodeSfoInitProperties>(property));
    }
   
    /// <summary>
    /// Takes the property as Enum so that Process can later match it back to
    /// TableItemRefNodeSfoInitProperties. When TransactionManagerAccess.Instance is null, nothing
    /// is recorded.
    /// </summary>
    private void AddTransactionTask<T>(T oldValue, T newValue, Enum property)
    {
        TransactionManagerAccess.Instance?.AddDataTaskElementIfTransactionIsOpen(this, oldValue, newValue, property);
    }

    /// <summary>
    /// Returns false on the first mismatch. A null or differently typed other fails the type
    /// pattern and also returns false.
    /// </summary>
    private bool IsEqualInternal(ITableItemRefNodeBase other, bool withDescription)
    {
        if (other is not TableItemRefNodeSfoInit typedOther)
        {
            return false;
        }

        // Both values and both flags must match exactly. A null value with flag true differs from
        // 5 with flag true, even though both are marked empty.
        if (typedOther.PREC != this.PREC)
        {
            return false;
        }

        if (typedOther.isPrecEmpty != this.isPrecEmpty)
        {
            return false;
        }

        if (typedOther.REC != this.REC)
        {
            return false;
        }

        if (typedOther.isRecEmpty != this.isRecEmpty)
        {
            return false;
        }

        if (typedOther.WorkingCorrection != this.WorkingCorrection)
        {
            return false;
        }

        if (typedOther.isWorkingCorrectionEmpty != this.isWorkingCorrectionEmpty)
        {
            return false;
        }

        if (typedOther.LoweringCorrection != this.LoweringCorrection)
        {
            return false;
        }

        if (typedOther.isLoweringCorrectionEmpty != this.isLoweringCorrectionEmpty)
        {
            return false;
        }

        if (typedOther.CommuteCorrection != this.CommuteCorrection)
        {
            return false;
        }

        if (typedOther.isCommuteCorrectionEmpty != this.isCommuteCorrectionEmpty)
        {
            return false;
        }

        if (typedOther.OperationMode != this.OperationMode)
        {
            return false;
        }

        if (typedOther.isOperationModeEmpty != this.isOperationModeEmpty)
        {
            return false;
        }

        if (typedOther.Windings != this.Windings)
        {
            return false;
        }

        if (typedOther.isWindingsEmpty != this.isWindingsEmpty)
        {
            return false;
        }

        // Description is compared last, through the CompareDescriptions extension, and only when
        // withDescription is true.
        if (withDescription)
        {
            if (!this.Description.CompareDescriptions(typedOther.Description))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Applies one recorded transaction entry: Undo writes the entry's old value and any other
    /// processType writes the new one, through the public setter.
    /// </summary>
    public virtual void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        // Entries recorded for other property enums are ignored, so this can be called with
        // unrelated tasks.
        if (dataTaskRef.Property is not TableItemRefNodeSfoInitProperties property)
        {
            return;
        }

        switch (property)
        {
            case TableItemRefNodeSfoInitProperties.Description:
                // Replaying through the setter records a new transaction entry if one is open,
                // marks the owner modified and raises the usual event and message.
                this.Description = SelectTaskValue<string>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.IsWorkingCorrectionEmpty:
                this.IsWorkingCorrectionEmpty = SelectTaskValue<bool>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.WorkingCorrection:
                this.WorkingCorrection = SelectTaskValue<short?>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.IsCommuteCorrectionEmpty:
                this.IsCommuteCorrectionEmpty = SelectTaskValue<bool>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.CommuteCorrection:
                this.CommuteCorrection = SelectTaskValue<short?>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.IsLoweringCorrectionEmpty:
                this.IsLoweringCorrectionEmpty = SelectTaskValue<bool>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.LoweringCorrection:
                this.LoweringCorrection = SelectTaskValue<short?>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.IsOperationModeEmpty:
                this.IsOperationModeEmpty = SelectTaskValue<bool>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.OperationMode:
                this.OperationMode = SelectTaskValue<OperationModeSfo?>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.IsWindingsEmpty:
                this.IsWindingsEmpty = SelectTaskValue<bool>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.Windings:
                this.Windings = SelectTaskValue<byte?>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.IsRECEmpty:
                this.IsRECEmpty = SelectTaskValue<bool>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.REC:
                this.REC = SelectTaskValue<short?>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.IsPRECEmpty:
                this.IsPRECEmpty = SelectTaskValue<bool>(dataTaskRef, processType);
                return;
            case TableItemRefNodeSfoInitProperties.PREC:
                this.PREC = SelectTaskValue<byte?>(dataTaskRef, processType);
                return;
            default:
                // Reached only by an enum value with no case here, so adding a property to the
                // enum requires a new case.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Writes this node as attributes of targetNode and returns it, or null when nothing was
    /// written or the schema disables this data set.
    /// </summary>
    public YElement Save(IStorageSchema schema, YElement targetNode)
    {
        // The schema supplies the data model version to write, and -1 means this data is not saved
        // at all.
        int saveDataModelVersion = schema[StorageDataIdentifier.dataset327];

        if (saveDataModelVersion == -1)
        {
            return null;
        }

        switch (saveDataModelVersion)
        {
            case 1:
            {
                // Only non-default data is written: a key of 0, an empty description and null
                // values are omitted.
                if (this.singlePatternKey.Key != 0)
                {
                    targetNode.SetAttributeValue("t0", this.singlePatternKey.Key);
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

                if (this.windings.HasValue)
                {
                    targetNode.SetAttributeValue("t8", this.windings);
                }

                // Flags are written only when true. After InitDefaults, a node with no values set
                // still writes t9 and k0 to k5 as true and nothing else.
                if (this.isWorkingCorrectionEmpty)
                {
                    targetNode.SetAttributeValue("t9", this.isWorkingCorrectionEmpty);
                }

                if (this.isLoweringCorrectionEmpty)
                {
                    targetNode.SetAttributeValue("k0", this.isLoweringCorrectionEmpty);
                }

                if (this.isCommuteCorrectionEmpty)
                {
                    targetNode.SetAttributeValue("k1", this.isCommuteCorrectionEmpty);
                }

                if (this.isOperationModeEmpty)
                {
                    targetNode.SetAttributeValue("k2", this.isOperationModeEmpty);
                }

                if (this.isWindingsEmpty)
                {
                    targetNode.SetAttributeValue("k3", this.isWindingsEmpty);
                }

                if (this.isRecEmpty)
                {
                    targetNode.SetAttributeValue("k4", this.isRecEmpty);
                }

                if (this.isPrecEmpty)
                {
                    targetNode.SetAttributeValue("k5", this.isPrecEmpty);
                }

                // The version attribute is added only when something else was written or the node
                // already has child elements, so an all-default node stays bare.
                if (targetNode.HasAttributes || targetNode.HasElements)
                {
                    targetNode.SetAttributeValue("v", saveDataModelVersion);
                }

                break;
            }

            default:
            {
                // Any version other than 1 throws, naming this type and the requested version.
                throw new VersionNotFoundException(this.GetType().FullName + ": " + saveDataModelVersion);
            }
        }

        // Null tells the caller there is nothing to keep for this node.
        return targetNode.HasAttributes ? targetNode : null;
    }

    /// <summary>
    /// Reads attributes written by Save into the fields directly, so no transaction entry, event or
    /// modified mark results. Attributes absent from the node leave their fields with whatever
    /// values they already had.
    /// </summary>
    public bool Load(YElement node)
    {
        // Only version 1 is accepted. Any other version is reported as unsupported and the method
        // returns false without reading anything.
        if (node.VersionAttribute() != 1)
        {
            FileReportWriter.AddError(node.Name.LocalName, "VersionAttribute", FileReport.ErrorType.VersionUnsupported, false);
            return false;
        }

        // Iterates the node's attributes in document order, one XmlKind per attribute, until None.
        for (XmlKind kind = node.AttribIteratorXmlKindFirst(); kind != XmlKind.None; kind = node.AttribIteratorXmlKindNext())
        {
            switch (kind)
            {
                // The version was already checked above, so it is skipped here.
                case XmlKind.v:
                    break;
                case XmlKind.t0:
                    // Reads directly into singlePatternKey. On failure an invalid-value error is
                    // reported and reading continues.
                    if (!node.AttribIteratorValue(out this.singlePatternKey))
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.t1:
                    if (!node.AttribIteratorValue(out this.description))
                    {
                        // Reported with the iterator's attribute name, whereas every other case
                        // reports the XmlKind through ReportInvalidValue.
                        FileReportWriter.AddError(node.Name.LocalName, node.AttribIteratorName, FileReport.ErrorType.InvalidValue, false);
                    }

                    break;
                case XmlKind.t2:
                    // Parsed into a non-nullable local and assigned only on success, so an
                    // unparsable value leaves the field unchanged.
                    if (node.AttribIteratorValue(out short workingCorrectionValue))
                    {
                        this.workingCorrection = workingCorrectionValue;
                    }
                    else
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.t3:
                    if (node.AttribIteratorValue(out short loweringCorrectionValue))
                    {
                        this.loweringCorrection = loweringCorrectionValue;
                    }
                    else
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.t4:
                    if (node.AttribIteratorValue(out short commuteCorrectionValue))
                    {
                        this.commuteCorrection = commuteCorrectionValue;
                    }
                    else
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.t5:
                    // Read as text and converted with Enum.TryParse, which accepts a member name
                    // or a numeric string. Either step failing reports an invalid value.
                    if (node.AttribIteratorValue(out string operationModeText) && Enum.TryParse(operationModeText, out OperationModeSfo operationModeValue))
                    {
                        this.operationMode = operationModeValue;
                    }
                    else
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.t6:
                    if (node.AttribIteratorValue(out short recValue))
                    {
                        this.rec = recValue;
                    }
                    else
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.t7:
                    // PREC and windings are read as byte, so a value outside 0 to 255 fails and is
                    // reported.
                    if (node.AttribIteratorValue(out byte precValue))
                    {
                        this.prec = precValue;
                    }
                    else
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.t8:
                    if (node.AttribIteratorValue(out byte windingsValue))
                    {
                        this.windings = windingsValue;
                    }
                    else
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.t9:
                    // Flags are read straight into their fields. Since Save writes only true
                    // flags, an absent flag attribute leaves the field as it was before Load.
                    if (!node.AttribIteratorValue(out this.isWorkingCorrectionEmpty))
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.k0:
                    if (!node.AttribIteratorValue(out this.isLoweringCorrectionEmpty))
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.k1:
                    if (!node.AttribIteratorValue(out this.isCommuteCorrectionEmpty))
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.k2:
                    if (!node.AttribIteratorValue(out this.isOperationModeEmpty))
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.k3:
                    if (!node.AttribIteratorValue(out this.isWindingsEmpty))
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.k4:
                    if (!node.AttribIteratorValue(out this.isRecEmpty))
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                case XmlKind.k5:
                    if (!node.AttribIteratorValue(out this.isPrecEmpty))
                    {
                        ReportInvalidValue(node, kind);
                    }

                    break;
                // Unknown attributes produce a warning and are skipped, so reading continues.
                default:
                    FileReportWriter.AddWarning(node.Name.LocalName, kind, FileReport.WarningType.ValueIgnored);
                    break;
            }
        }

        // Invalid values and unknown attributes are reported but do not fail the load; only a
        // version mismatch returns false.
        return true;
    }

    /// <summary>
    /// Casts the untyped entry to the typed interface, so T must equal the type used when the entry
    /// was recorded. Otherwise the cast throws InvalidCastException.
    /// </summary>
    private static T SelectTaskValue<T>(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        var typedTask = (IDataTaskRef<T>)dataTaskRef;

        // Any processType other than Undo, including redo, yields NewValue.
        return processType == ProcessType.Undo ? typedTask.OldValue : typedTask.NewValue;
    }

    /// <summary>
    /// Shared by all attribute cases except t1, recording the XmlKind as the failing attribute.
    /// </summary>
    private static void ReportInvalidValue(YElement node, Enum attribute)
    {
        FileReportWriter.AddError(node.Name.LocalName, attribute, FileReport.ErrorType.InvalidValue, false);
    }
}
