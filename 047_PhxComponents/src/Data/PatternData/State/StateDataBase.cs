/*
 * Holds one state's grid of rows and columns, plus its comments, evidence messages, default needle
 * and control data, and the settings that go with them. Most setters compare against the stored
 * value first and raise Changed through FireChangedEvent only when something actually differs.
 * SetModified increments Watermark, which records a transaction task, and then notifies the
 * attached presenter. Comment changes add undo elements to the currently open transaction. The
 * Update…Used methods keep usedInformation's reference counts in step. CreateStateData builds a
 * fresh grid, and CopyContent pushes this state's content into another StateDataBase.
 */
namespace Phx.Components.Data.PatternData.State;

using System;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.CustomMeta;
using Phx.Components.Infrastructure;
using Phx.Extensions;

/// <summary>
/// implements IStateDataBase
/// </summary>
internal abstract partial class StateDataBase : IStateDataBase, IDataContractRef, IDataContract, IUsedInformationPresenter, IFilter<IRowData>, ITransactionClient, IModifyEnqueue
{
    #region members

    /// <summary>
    /// Live column list; id and number of each column come from GetNextUniqueColumnId and list
    /// position at creation.
    /// </summary>
    protected readonly System.Collections.Generic.List<ColumnData> columns;

    private readonly System.Collections.Generic.List<CommentData> comments = [];
    private readonly WeakEvent commentsCollectionChangedEvent = [];
    private bool isCommentsVisible = true;

    [NotNull]
    private readonly WeakEvent changedEvent = [];

    /// <summary>
    /// Capped per message key by the EvidenceMessages setter, but AddEvidenceMessage appends
    /// without any cap.
    /// </summary>
    private readonly System.Collections.Generic.List<EvidenceMessageData> evidenceMessages = [];
    protected readonly Phx.Components.Data.PatternData.UsedFlags.StateUsedInformation usedInformation;
    private bool isUndoAbility = true;

    /// <summary>
    /// Replaced wholesale by CreateStateData; rowsById must be rebuilt alongside it so lookups by
    /// RowId match.
    /// </summary>
    protected System.Collections.Generic.IReadOnlyList<RowData> rows;
    protected ColorsAndSettingsForRasterViewsData colorsAndSettingsForRasterViews;

    protected System.Collections.Generic.Dictionary<uint, RowData> rowsById;

    /// <summary>
    /// Post-increment counters handing out row and column ids; CopyContent copies them so the
    /// target keeps issuing ids after the copied ones.
    /// </summary>
    private uint nextRowId;
    private uint nextColumnId;

    [NotNull]
    protected readonly WeakEvent propertyChangedEvent = [];
    #endregion members

    #region Constructor/Destructor

    protected StateDataBase()
    {
        // Field initializers have already run here, so defaultControlDataOfState exists before its
        // State back-reference is set.
        this.metaData = new StateMetaData(this);
        this.usedInformation = new UsedFlags.StateUsedInformation(this);
        this.defaultControlDataOfState.State = this;
        this.rows = new System.Collections.Generic.List<RowData>();
        this.rowsById = new System.Collections.Generic.Dictionary<uint, RowData>();
        this.columns = [];
        this.ResetChanges();
    }
    #endregion Constructor/Destructor


    #region properties

    /// <summary>
    /// Occurs when the changed.
    /// </summary>
    public event EventHandler<EventArgs<Pattern.StateDataChangedMessage>> Changed
    {
        add => this.changedEvent.Add(value);
        remove => this.changedEvent.Remove(value);
    }

    public event EventHandler<EventArgs<string>> PropertyChanged
    {
        add => this.propertyChangedEvent.Add(value);
        remove => this.propertyChangedEvent.Remove(value);
    }

    /// <summary>
    /// unique id of state
    /// </summary>
    public System.Guid Id
    {
        get => this.id;
        set
        {
            if (this.id != value)
            {
                this.id = value;
                this.FireChangedEvent(StateDataBaseProperties.Id);
            }
        }
    }

    public bool HasValidNeedleData
    {
        get
        {
            // More than one needle is treated as valid without inspecting any row.
            if (this.NrOfNeedles > 1)
            {
                return true;
            }

            for (int i = 0; i < this.NrOfRows; i++)
            {
                System.Collections.Generic.IReadOnlyCollection<NeedleTransparency> occurences = this.rows[i].GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).Occurrences;
                if (occurences.Count != 1 || true /* occurences.First() != NeedleTransparency.Transparent: other version, no such member here */)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// An ever changing value that is increased by one whenver the state data changes.
    /// </summary>
    public ulong Watermark
    {
        get => this.watermark;
        set
        {
            if (this.watermark != value)
            {
                // The old and new values are recorded for the transaction before assignment,
                // unlike the other setters here, which only raise Changed.
                this.AddTransactionTask(this.watermark, value, StateDataBaseProperties.Watermark);
                this.watermark = value;
                this.FireChangedEvent(StateDataBaseProperties.Watermark);
            }
        }
    }

    public double StitchDensityNeedles
    {
        get => this.stitchDensityNeedles;
        set
        {
            // double.Equals treats NaN as equal to NaN, so assigning NaN twice raises Changed only
            // once.
            if (!this.stitchDensityNeedles.Equals(value))
            {
                this.stitchDensityNeedles = value;
                this.FireChangedEvent(StateDataBaseProperties.StitchDensityNeedles);
            }
        }
    }

    public double StitchDensityRows
    {
        get => this.stitchDensityRows;
        set
        {
            if (!this.stitchDensityRows.Equals(value))
            {
                this.stitchDensityRows = value;
                this.FireChangedEvent(StateDataBaseProperties.StitchDensityRows);
            }
        }
    }

    public bool IsStitchDensityInInch
    {
        get => this.isStitchDensityInInch;
        set
        {
            if (this.isStitchDensityInInch != value)
            {
                this.isStitchDensityInInch = value;
                this.FireChangedEvent(StateDataBaseProperties.IsStitchDensityInInch);
            }
        }
    }

    public int MultiFabricPieceCount
    {
        get => this.multiFabricPieceCount;
        set
        {
            if (this.multiFabricPieceCount != value)
            {
                this.multiFabricPieceCount = value;
                this.FireChangedEvent(StateDataBaseProperties.MultiFabricPieceCount);
            }
        }
    }

    public IEvidenceMessageData[] EvidenceMessages
    {
        // Returns a new array each call; changing the array does not change the stored messages.
        get => this.evidenceMessages.Cast<IEvidenceMessageData>().ToArray();
        set
        {
            this.evidenceMessages.Clear();
            // Counts accepted messages per key made of ShortSign text plus MessageCode; only the
            // first 11 per key are kept, so a 12th identical message is dropped and never gets
            // StateData set.
            var list = new System.Collections.Generic.Dictionary<string, int>();
            foreach (var message in value.Cast<EvidenceMessageData>())
            {
                string c;
                int i;
                {
                    c = message.ShortSign.ToString() + message.MessageCode;
                    if (!list.TryGetValue(c, out i))
                    {
                        list[c] = i = 0;
                    }
                }

                // Counter starts at 0 for a new key, so indices 0 through 10 pass: 11 messages per
                // key.
                if (i < 11)
                {
                    message.StateData = this;
                    this.evidenceMessages.Add(message);
                    list[c]++;
                }
            }

            this.FireChangedEvent(StateDataBaseProperties.EvidenceMessages);
        }
    }

    public void AddEvidenceMessage(IEvidenceMessageData msg)
    {
        // The cast requires the concrete EvidenceMessageData type; other implementations throw
        // InvalidCastException.
        var tempMsg = (EvidenceMessageData)msg;
        tempMsg.StateData = this;
        this.evidenceMessages.Add(tempMsg);
        this.FireChangedEvent(StateDataBaseProperties.EvidenceMessages);
    }

    public void RemoveEvidenceMessages(EvidenceMessageKind messageKindToRemove)
    {
        // Matches are snapshotted into an array so that removing from the list does not disturb
        // the enumeration; when nothing matches, Changed is not raised.
        var messages = this.evidenceMessages.Where(msg => msg.ShortSign == messageKindToRemove).ToArray();
        if (messages.Length == 0)
        {
            return;
        }

        messages.ForEach(message => this.evidenceMessages.Remove(message));
        this.FireChangedEvent(StateDataBaseProperties.EvidenceMessages);
    }
    /// <summary>
    /// Gets the master data that is relevant for the colors and settings for the raster views.
    /// </summary>
    public virtual IColorsAndSettingsForRasterViewsData ColorsAndSettingsForRasterViews => this.colorsAndSettingsForRasterViews;
    #endregion properties


    #region additionalMembers


    /// <summary>
    /// has to be called to Realize to copy other state data to this one
    /// </summary>
    /// <param name="targetStateContract">target state</param>
    /// <param name="withRows"> signals whether the rows are realized too. </param>
    public virtual void CopyContent(IStateDataBase targetStateContract, bool withRows)
    {
        // Requires the target to be a StateDataBase; comments and evidence messages are
        // deep-copied, while rows and columns are copied through the target's own setters.
        var targetState = (StateDataBase)targetStateContract;
        this.metaData.CopyTo(targetState.metaData);
        targetState.nextRowId = this.nextRowId;
        targetState.nextColumnId = this.nextColumnId;

        targetState.comments.Clear();
        this.comments.ForEach(comment =>
        {
            var newComment = new CommentData();
            comment.CopyTo(newComment);
            targetState.comments.Add(newComment);
        });

        // The target's setter walks the target's current rows and columns, which happens before
        // the row count is adjusted below.
        targetState.IsUndoAbility = this.isUndoAbility;
        // Raster settings are copied only when both sides already have an instance; neither side
        // gets one created here.
        if (this.colorsAndSettingsForRasterViews is not null && targetState.colorsAndSettingsForRasterViews is not null)
        {
            this.colorsAndSettingsForRasterViews.CopyTo(targetState.colorsAndSettingsForRasterViews);
        }

        if (withRows)
        {
            targetState.defaultNeedleData.InitFrom(this.defaultNeedleData, true);
            targetState.defaultNeedleData.IsUndoAbility = this.IsUndoAbility;
            targetState.nrOfNeedles = this.nrOfNeedles;
        }

        targetState.defaultControlDataOfState.InitFrom(this.defaultControlDataOfState);

        if (withRows)
        {
            // Rows are added or removed at index 0 only to match the count; the loop below
            // overwrites every position. Example: target 3 rows, source 5: two rows are inserted,
            // then all five are set.
            if (targetState.NrOfRows < this.NrOfRows)
            {
                targetState.InsertRows(0, this.NrOfRows - targetState.NrOfRows, true, false, false);
            }
            else if (targetState.NrOfRows > this.NrOfRows)
            {
                targetState.RemoveRows(0, targetState.NrOfRows - this.NrOfRows);
            }

            for (var i = 0; i < this.NrOfRows; i++)
            {
                var rowToCopy = this.GetRowByIndex(i);
                targetState.SetRowByIndex(i, rowToCopy);
                // The pending-form start marker is carried over explicitly after SetRowByIndex,
                // and only when it is set on the source.
                if (rowToCopy.IsInsertedForStartInPendingForm)
                {
                    targetState.GetRowByIndex(i).IsInsertedForStartInPendingForm = true;
                }
            }

            // Copying the rows can leave the target's next id clashing with existing row ids, so
            // duplicate row uids are corrected afterward.
            if (targetState.IsNextUniqueIdInvalid())
            {
                targetState.CorrectDoubleRowUids();
            }

            while (targetState.columns.Count < this.columns.Count)
            {
                targetState.columns.Add(new ColumnData(this));
            }

            while (targetState.columns.Count > this.columns.Count)
            {
                targetState.columns.RemoveAt(targetState.columns.Count - 1);
            }

            // Only the first nrOfNeedles columns are copied, by index; SetColumnByIndex copies
            // into a fresh column rather than sharing the source column.
            for (var i = 0; i < this.nrOfNeedles; i++)
            {
                targetState.SetColumnByIndex(i, this.GetColumnByIndex(i));
            }

            targetState.evidenceMessages.Clear();
            foreach (EvidenceMessageData message in this.evidenceMessages)
            {
                targetState.evidenceMessages.Add(
                    new EvidenceMessageData(message)
                    {
                        StateData = message.StateData != this ? message.StateData : targetState
                    });
            }
        }
    }

    /// <summary>
    /// Gets or sets the presenter.
    /// </summary>
    /// <value>
    /// The presenter.
    /// </value>
    public virtual IModifyEnqueue Presenter
    {
        get => this.presenter;
        set => this.presenter = value;
    }
    /// <summary>
    /// Creates the state data.
    /// </summary>
    /// <param name="needleCount">Number of needles.</param>
    /// <param name="rowCount">Number of rows.</param>
    public virtual void CreateStateData(int needleCount, int rowCount)
    {
        // Counts below 1 are raised to 1, so the grid is never empty; CreateStateData(0, 0) gives
        // one needle and one row.
        if (needleCount < 1)
            needleCount = 1;
        if (rowCount < 1)
            rowCount = 1;

        this.defaultNeedleData.AllocDefaultBuffers(needleCount);
        this.nrOfNeedles = needleCount;

        var tempRows = new System.Collections.Generic.List<RowData>();
        for (var i = 0; i < rowCount; i++)
        {
            // Row ids come from the running counter, and row numbers are 1-based by position; the
            // third row created gets RowNumber 3.
            var row = new RowData(this)
            {
                RowId = this.GetNextUniqueRowId(),
                RowNumber = tempRows.Count + 1
            };

            if (true /* this.StateKind is not (StateKind.WithdrawalForm or StateKind.WithdrawalCopyForm): other version, no such member here */)
            {
                row.VisualRowNumber = tempRows.Count + 1;
            }

            tempRows.Add(row);
        }

        this.rows = tempRows;
        // ToDictionary throws on a repeated RowId, so the counter must not hand out an id twice.
        this.rowsById = this.rows.ToDictionary(row => row.RowId);

        // Columns are rebuilt from scratch, but nextColumnId keeps counting, so new ids continue
        // after any earlier ones.
        this.columns.Clear();
        for (var i = 0; i < needleCount; i++)
        {
            var column = new ColumnData(this)
            {
                ColumnId = this.GetNextUniqueColumnId(),
                ColumnNumber = this.columns.Count + 1
            };
            this.columns.Add(column);
        }
    }

    public virtual void SetModified()
    {
        // While loading or cloning is active, neither the watermark nor the presenter is touched.
        if (IoStatus.IsLoadingOrCloningActive)
        {
            return;
        }

        // Goes through the Watermark setter, so the increment is recorded in the transaction and
        // raises Changed.
        ++this.Watermark;
        this.presenter?.SetModified();
    }

    UsedFlags.IUsedInformation IUsedInformationPresenter.UsedInformation => this.usedInformation;

    [NotNull]
    internal UsedFlags.UsedInformation UsedInformation => this.usedInformation;

    public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
    {
        // A key of 0 means no reference: the old reference is released first, then the new one is
        // registered. Example: old 0 and new 5 only adds a reference for 5.
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveModuleReference(oldValue.Key, source);
        }

        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddModuleReference(newValue.Key, source);
        }
    }

    public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveColorArrangementReference(oldValue.Key, source);
        }

        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddColorArrangementReference(newValue.Key, source);
        }
    }

    public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveModuleArrangementReference(oldValue.Key, source);
        }

        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddModuleArrangementReference(newValue.Key, source);
        }
    }

    public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
    {
        // Pattern elements also require IsKey, so a value that holds an id rather than a key is
        // never counted.
        if (oldValue is { IsKey: true, Key.Key: not 0 })
        {
            this.usedInformation.RemovePatternElementReference(oldValue.Key, source);
        }

        if (newValue is { IsKey: true, Key.Key: not 0 })
        {
            this.usedInformation.AddPatternElementReference(newValue.Key, source);
        }
    }

    public void UpdateYarnElementUsed(Yarn.YarnKey oldValue, Yarn.YarnKey newValue, IDataContract source)
    {
        if (oldValue.Key.Key != 0)
        {
            this.usedInformation.RemoveYarnElementReference(oldValue, source);
        }

        if (newValue.Key.Key != 0)
        {
            this.usedInformation.AddYarnElementReference(newValue, source);
        }
    }

    public virtual void UpdateTableUsed(Key16 oldKey, Key16 newKey, Tables.TableKind targetTableKind, IDataContract source)
    {
        if (oldKey.Key != 0)
        {
            this.usedInformation.RemoveTableReference(targetTableKind, oldKey, source);
        }

        if (newKey.Key != 0)
        {
            this.usedInformation.AddTableReference(targetTableKind, newKey, source);
        }
    }

    public bool IsUndoAbility
    {
        get => this.isUndoAbility;
        set
        {
            // There is no equality check, so assigning the same value still walks every row,
            // column and default.
            this.isUndoAbility = value;
            // The rows and columns are enumerated through ToList snapshots; every used needle and
            // control data item must derive from NeedleDataBase or ControlDataBase, or the casts
            // throw.
            foreach (var row in this.rows.ToList())
            {
                foreach (NeedleDataKind usedKind in row.UsedNeedleData)
                {
                    ((NeedleDataBase)row.GetOrDefault(usedKind)).IsUndoAbility = value;
                }

                foreach (ControlDataKind kind in row.UsedControlData)
                {
                    ((ControlDataBase)row.GetOrDefault(kind)).IsUndoAbility = value;
                }
            }

            foreach (ColumnData column in this.columns.ToList())
            {
                foreach (ControlDataKind kind in column.UsedControlData)
                {
                    ((ControlDataBase)column.GetOrDefault(kind)).IsUndoAbility = value;
                }
            }

            this.defaultNeedleData.IsUndoAbility = value;
            // Every ControlDataKind value is probed, and kinds with no default entry, or whose
            // default is not a ControlDataBase, are skipped.
            foreach (ControlDataKind cdk in Enum.GetValues(typeof(ControlDataKind)))
            {
                if (this.defaultControlDataOfState.Get(cdk) is ControlDataBase cd)
                {
                    cd.IsUndoAbility = value;
                }
            }
        }
    }

    /// <summary>
    /// Only sets the flag read through IsFreezed; nothing in this class checks it.
    /// </summary>
    public void Freeze() => this.isFreezed = true;

    internal bool IsFreezed => this.isFreezed;

    public void ForceUpdate() => this.OnSizeChanged(new StateSizeChangedArgument());
    public int NrOfNeedles => this.nrOfNeedles;
    /// <summary>
    /// Returns 0 for both null and empty rows, so callers need not check for null.
    /// </summary>
    public int NrOfRows => this.rows is { Count: > 0 } ? this.rows.Count : 0;
    /// <summary>
    /// Taken from the last row's VisualRowNumber, so it depends on rows being ordered by visual
    /// number.
    /// </summary>
    public int NrOfVisualRows => this.rows is { Count: > 0 } ? this.rows.Last().VisualRowNumber : 0;

    public virtual ControlDataKind[] GetUsedKindsOfControlDataWithoutEmpty
    {
        get
        {
            // Null rows give null, not an empty array; kinds appear in first-seen order across
            // rows, then columns, then defaults.
            if (this.rows is not null)
            {
                var usedKinds = new System.Collections.Generic.List<ControlDataKind>();
                foreach (RowData row in this.rows)
                {
                    if (row is not null)
                    {
                        foreach (ControlDataKind controlDataKind in row.UsedControlData)
                        {
                            if (!usedKinds.Contains(controlDataKind) && !row.GetOrDefault(controlDataKind).IsTransparent)
                            {
                                // RackingRearValue counts as used whenever it is not transparent,
                                // even when auto; other kinds must be neither transparent nor
                                // auto.
                                if (controlDataKind == ControlDataKind.RackingRearValue)
                                {
                                    usedKinds.Add(controlDataKind);
                                }
                                else if (!row.GetOrDefault(controlDataKind).IsAuto)
                                {
                                    usedKinds.Add(controlDataKind);
                                }
                            }
                        }
                    }
                }

                foreach (ColumnData column in this.columns)
                {
                    if (column is not null)
                    {
                        foreach (ControlDataKind controlDataKind in column.UsedControlData)
                        {
                            // For columns there is no RackingRearValue exception: transparent or
                            // auto column data is always skipped.
                            if (!usedKinds.Contains(controlDataKind) && !(column.GetOrDefault(controlDataKind).IsTransparent || column.GetOrDefault(controlDataKind).IsAuto))
                            {
                                usedKinds.Add(controlDataKind);
                            }
                        }
                    }
                }

                foreach (ControlDataBase controlData in this.defaultControlDataOfState.Defaults.Values)
                {
                    if (controlData is not null && !controlData.IsTransparent && !usedKinds.Contains(controlData.Kind))
                    {
                        if (controlData.Kind == ControlDataKind.RackingRearValue)
                        {
                            usedKinds.Add(controlData.Kind);
                        }
                        else if (!controlData.IsAuto)
                        {
                            usedKinds.Add(controlData.Kind);
                        }
                    }
                }

                return usedKinds.ToArray();
            }

            return null;
        }
    }

    /// <summary>
    /// Largest magnitude among the rear, additional front and additional rear racking values of any
    /// row, with null read as 0. Example: -3, 2 and null give 3.
    /// </summary>
    public byte GetMaxRackingRear()
    {
        byte result = 0;

        if (this.rows is not null)
        {
            foreach (RowData row in this.rows.ToList())
            {
                var rowRacking = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                var extraRacking1 = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue);
                var extraRacking2 = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue);
                result = Math.Max(result, (byte)Math.Abs(rowRacking.Value ?? 0));
                result = Math.Max(result, (byte)Math.Abs(extraRacking1.Value ?? 0));
                result = Math.Max(result, (byte)Math.Abs(extraRacking2.Value ?? 0));
            }
        }

        return result;
    }

    /// <summary>
    /// Tracks a running racking position: relative values add to it, absolute values replace it,
    /// and a row with no value resets it to 0. Example: absolute 2, relative 3, relative -1 gives
    /// positions 2, 5, 4, so the result is 5.
    /// </summary>
    public byte GetMaxRackingToRightRear()
    {
        var resultCur = 0;
        var result = 0;
        foreach (RowData row in this.rows)
        {
            var rowRacking = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            if (rowRacking.Value is not null)
            {
                var absValue = rowRacking.Value.Value;
                if (rowRacking.RackingRelationInstruction is RackingRelation.Relative)
                {
                    resultCur += absValue;
                }
                else
                {
                    resultCur = absValue;
                }
            }
            else
            {
                resultCur = 0;
            }

            // Only positions to the right, meaning positive, can raise the maximum; with none, the
            // result is 0.
            if (resultCur > 0)
            {
                result = Math.Max(result, resultCur);
            }
        }

        return (byte)result;
    }

    /// <summary>
    /// Mirrors GetMaxRackingToRightRear for negative positions and returns the magnitude. Example:
    /// absolute -2, then relative -3 gives positions -2 and -5, so the result is 5.
    /// </summary>
    public byte GetMaxRackingToLeftRear()
    {
        var resultCur = 0;
        var result = 0;
        foreach (RowData row in this.rows)
        {
            var rowRacking = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            if (rowRacking.Value is not null)
            {
                var absValue = rowRacking.Value.Value;
                if (rowRacking.RackingRelationInstruction is RackingRelation.Relative)
                {
                    resultCur += absValue;
                }
                else
                {
                    resultCur = absValue;
                }
            }
            else
            {
                resultCur = 0;
            }

            if (resultCur < 0)
            {
                result = Math.Min(result, resultCur);
            }
        }

        return (byte)Math.Abs(result);
    }

    /// <summary>
    /// Null rows stand for an unset state, so null is returned instead of the default kinds.
    /// </summary>
    public ControlDataKind[] GetAllKindsOfControlData => this.rows is not null ? this.defaultControlDataOfState.Defaults.Select(i => i.Key).ToArray() : null;

    public ControlDataKind[] GetAllKindsOfControlDataForRows => this.rows is not null
        ? this.defaultControlDataOfState.Defaults
            .Where(cd => true /* cd.Key is not ControlDataKind.FrontAdvance and not ControlDataKind.RearAdvance: other version, no such member here */)
            .Select(i => i.Key)
            .ToArray()
        : null;

    public ControlDataKind[] GetAllKindsOfControlDataForColumns => this.rows is not null
        ? this.defaultControlDataOfState.Defaults
            .Where(cd => false /* cd.Key is ControlDataKind.FrontAdvance or ControlDataKind.RearAdvance: other version, no such member here */)
            .Select(i => i.Key)
            .ToArray()
        : null;
    #endregion additionalMembers

    #region Column interface

    /// <summary>
    /// The list indexer throws on an empty column list; CreateStateData always creates at least one
    /// column.
    /// </summary>
    public IColumnData FirstColumn => this.columns[0];

    public IColumnData LastColumn => this.columns.Last();

    System.Collections.Generic.IReadOnlyList<IColumnData> IStateDataBase.Columns => this.columns;
    internal System.Collections.Generic.IReadOnlyList<ColumnData> Columns => this.columns;

    /// <summary>
    /// Out-of-range indices and a null list return null instead of throwing.
    /// </summary>
    public IColumnData GetColumnByIndex(int index)
    {
        if (this.columns is null || index < 0 || index >= this.columns.Count)
        {
            return null;
        }

        return this.columns[index];
    }

    /// <summary>
    /// Linear search by ColumnId; returns null when no column has that id.
    /// </summary>
    public IColumnData GetColumnByUid(uint key) => this.columns.FirstOrDefault(column => column.ColumnId == key);

    internal void SetColumnByIndex(int index, IColumnData column)
    {
        if (this.columns is not null && index >= 0)
        {
            ColumnData realColumn;
            // Pads with fresh columns until the index exists, then stores a copy of the given
            // column in a new column; a negative index is ignored.
            while (index >= this.columns.Count)
            {
                realColumn = this.CreateUnattachedColumn();
                this.columns.Add(realColumn);
            }

            realColumn = this.CreateUnattachedColumn();
            column.CopyTo(realColumn);
            this.columns[index] = realColumn;
        }
    }
    protected uint GetNextUniqueColumnId()
    {
        // Returns the current counter value, then advances it, so the first id issued is the
        // counter's starting value.
        var result = this.nextColumnId;
        this.nextColumnId++;
        return result;
    }
    #endregion Column interface

    #region Commenting

    public event EventHandler<EventArgs<CommentsChangeType, ICommentData>> CommentsCollectionChanged
    {
        add => this.commentsCollectionChangedEvent.Add(value);
        remove => this.commentsCollectionChangedEvent.Remove(value);
    }

    /// <summary>
    /// Returns a new list each call, while the internal Comments property exposes the live list.
    /// </summary>
    System.Collections.Generic.IReadOnlyList<ICommentData> IStateDataBase.Comments => this.comments.Cast<ICommentData>().ToList();
    internal System.Collections.Generic.IReadOnlyList<CommentData> Comments => this.comments;

    public ICommentData CreateNewComment() => new CommentData();

    void IStateDataBase.AddComment(ICommentData comment, bool isCreatedByUser)
    {
        this.AddComment((CommentData)comment, isCreatedByUser);
    }

    internal virtual void AddComment([NotNull] CommentData comment, bool isCreatedByUser)
    {
        this.comments.Add(comment);
        comment.ParentState = this;
        // An undo element is recorded only when undo is enabled and a transaction is open; its
        // parameters are the Comments topic followed by the comment.
        var currentTransaction = TransactionManagerAccess.Instance?.Current;
        if (this.IsUndoAbility && currentTransaction is { IsOpened: true })
        {
            var item = currentTransaction.CreateDataObjectElement(this);
            item.Type = TransactionModification.Added;
            item.Reference = this.comments;
            item.Parameters.Add(TransactionChangedTopic.Comments);
            item.Parameters.Add(comment);
            currentTransaction.Add(item);
        }

        this.SetModified();
        this.FireCommentsCollectionChangedEvent(CommentsChangeType.Added, comment);
    }

    void IStateDataBase.RemoveComment(ICommentData comment)
    {
        this.RemoveComment((CommentData)comment);
    }

    internal void RemoveComment([NotNull] CommentData comment)
    {
        // The position is captured before removal so that the undo element can put the comment
        // back in the same place.
        var position = this.comments.IndexOf(comment);
        // Removing a comment that is not in the list does nothing: no transaction entry, no
        // SetModified and no event.
        if (this.comments.Remove(comment))
        {
            comment.ParentState = null;
            var tran = TransactionManagerAccess.Instance?.Current;
            if (this.IsUndoAbility && tran is { IsOpened: true })
            {
                var item = tran.CreateDataObjectElement(this);
                item.Type = TransactionModification.Removed;
                item.Reference = this.comments;
                item.Parameters.Add(TransactionChangedTopic.Comments);
                item.Parameters.Add(position);
                item.Parameters.Add(comment);
                tran.Add(item);
            }

            this.SetModified();
            this.FireCommentsCollectionChangedEvent(CommentsChangeType.Removed, comment);
        }
    }

    public bool IsCommentsVisible
    {
        get => this.isCommentsVisible;
        set
        {
            if (this.isCommentsVisible != value)
            {
                this.isCommentsVisible = value;
                this.FireChangedEvent(StateDataBaseProperties.IsCommentsVisible);
            }
        }
    }

    private void FireCommentsCollectionChangedEvent(CommentsChangeType changeType, ICommentData item)
    {
        this.commentsCollectionChangedEvent.FireEvent(this, new EventArgs<CommentsChangeType, ICommentData>(changeType, item));
    }
    #endregion Commenting


    /// <summary>
    /// New states start with a fresh Guid, a stitch density of 100 in both directions and one
    /// fabric piece.
    /// </summary>
    private Guid id = Guid.NewGuid();
    private double stitchDensityNeedles = 100;
    private double stitchDensityRows = 100;

    private bool isRenumberRowsEnabled = true;

    private int multiFabricPieceCount = 1;

    /// <summary>
    /// Starts with buffers for one needle; CreateStateData reallocates them for the actual needle
    /// count.
    /// </summary>
    protected DefaultNeedleData defaultNeedleData = new(1);
    protected DefaultControlDataOfState defaultControlDataOfState = new();

    protected abstract string TemporaryFileName { get; }

    #region Get data
    public abstract bool IsStateKw { get; }

    public abstract StateKind StateKind { get; }

    internal abstract PatternProject.PatternProjectData PatternProject { get; }

    public abstract Machine.IMachineData FindMachineData();

    public abstract Config.IConfigurationData FindConfigurationData();

    public abstract KnittingElements.IModuleCollection FindModulesDataPresenter();

    public abstract KnittingElements.IColorArrangementCollection FindColorArrangementDataPresenter();

    public abstract KnittingElements.IModuleArrangementCollection FindModuleArrangementDataPresenter();
    #endregion Get data

    protected int nrOfNeedles;

    StateMetaData metaData;

    IModifyEnqueue presenter;

    bool isFreezed;

    // Indicator if stitch density are in inch or in cm.
    bool isStitchDensityInInch;

    bool? isSelected;

    /// <summary>
    /// The watermark that indicates changes in the state and row data.
    /// </summary>
    ulong watermark;

    protected Pattern.StateDataChangedMessage changeReport;

    ICustomMetaDataBase IStateDataBase.MetaData => this.metaData;

    internal StateMetaData MetaData
    {
        get => this.metaData;
        set => this.metaData = value;
    }

}
