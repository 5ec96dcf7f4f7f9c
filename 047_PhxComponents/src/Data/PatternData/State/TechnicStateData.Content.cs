/*
 * Holds the technic state of one pattern: flags and numeric settings, plus row and column content
 * that can be written to and read back from a per-pattern XML file in the project working
 * directory. Setters mark the state and its knit program modified and raise PropertyChanged, and
 * some of them also record a transaction task. SetModified does nothing while loading or cloning,
 * so values restored then do not count as changes. LoadContent and UnloadContent switch
 * IsContentLoaded, and UnloadContent saves pending changes before it clears every needle data kind
 * of each row. Process replays recorded tasks for undo and redo through the same setters.
 */
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using System.Diagnostics;

namespace Phx.Components.Data.PatternData.State;

#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Extensions;
using Application = System.Windows.Application;
using Task = System.Threading.Tasks.Task;
using Phx.Components.Infrastructure;

#endregion

// ReSharper disable once InconsistentNaming
internal partial class TechnicStateData
{
    #region Private fields

    private bool isModifiedByUser;

    private bool isOutOfDate;

    private bool isCompleteAndValid;

    private bool isError;

    /// <summary>
    /// Compared by its Key only, and persisted through Save only when that Key is above zero.
    /// </summary>
    private KeKey16 usedStartKey;

    /// <summary>
    /// 0 means unset; Save widens it to int and skips it while it is 0.
    /// </summary>
    private ushort initialPatternMinWidth;

    private ushort initialPatternMaxWidth;

    private bool isContentLoaded;
    #endregion

    #region Constructors and destructors

    /// <summary>
    /// The Id is taken from the pattern's TechnicStateId after the base constructor has received
    /// the same pattern.
    /// </summary>
    public TechnicStateData(Pattern.SinglePatternData singlePattern)
        : base(singlePattern)
    {
        this.Id = singlePattern.TechnicStateId;
    }

    #endregion

    #region public properties

    /// <summary>
    /// Handlers are kept in propertyChangedEvent and called by FireChangedEvent with the enum value
    /// of the property that changed.
    /// </summary>
    public event EventHandler<EventArgs<TechnicStateDataProperties>> PropertyChanged
    {
        add => this.propertyChangedEvent.Add(value);
        remove => this.propertyChangedEvent.Remove(value);
    }

    /// <summary>
    /// This setter and the IsError setter mark the state modified and fire the event but add no
    /// transaction task themselves, although Process still handles tasks for both properties.
    /// </summary>
    public bool IsCompleteAndValid
    {
        get => this.isCompleteAndValid;

        set
        {
            if (this.isCompleteAndValid != value)
            {
                this.isCompleteAndValid = value;
                this.SetModified();
                this.FireChangedEvent(TechnicStateDataProperties.IsCompleteAndValid);
            }
        }
    }

    public bool IsError
    {
        get => this.isError;

        set
        {
            if (this.isError != value)
            {
                this.isError = value;
                this.SetModified();
                this.FireChangedEvent(TechnicStateDataProperties.IsError);
            }
        }
    }

    /// <summary>
    /// XmlSerializer skips this property; Save writes it as attribute u1 instead. The setter
    /// neither calls SetModified nor fires an event.
    /// </summary>
    [XmlIgnore]
    public KeKey16 UsedStartKey
    {
        get => this.usedStartKey;

        set
        {
            // Only Key is compared, so a value with the same Key is not stored even if its other
            // members differ.
            if (this.usedStartKey.Key != value.Key)
            {
                this.usedStartKey = value;
            }
        }
    }

    public bool IsModifiedByUser
    {
        get => this.isModifiedByUser;

        set
        {
            if (this.isModifiedByUser != value)
            {
                // The task is added before the field changes, so it captures the current value as
                // OldValue, which Process assigns back on undo.
                this.AddTransactionTask(this.isModifiedByUser, value, TechnicStateDataProperties.IsModifiedByUser);
                this.isModifiedByUser = value;
                this.SetModified();
                this.FireChangedEvent(TechnicStateDataProperties.IsModifiedByUser);
            }
        }
    }

    public bool IsOutOfDate
    {
        get => this.isOutOfDate;

        set
        {
            if (this.isOutOfDate != value)
            {
                this.AddTransactionTask(this.isOutOfDate, value, TechnicStateDataProperties.IsOutOfDate);
                this.isOutOfDate = value;
                this.SetModified();
                this.FireChangedEvent(TechnicStateDataProperties.IsOutOfDate);
                // Runs even while loading or cloning, when SetModified does nothing, so setting
                // true always reaches the knit program; setting false leaves the knit program flag
                // untouched.
                if (value)
                {
                    this.SinglePattern.KnitProgram.IsKnitProgramOutOfDate = true;
                }
            }
        }
    }

    /// <summary>
    /// Pattern width of created pattern in machine.
    /// 0 = unset.
    /// </summary>
    public UInt16 InitialPatternMinWidth
    {
        get => this.initialPatternMinWidth;

        set
        {
            // Changing either width marks the state modified but records no transaction task and
            // fires no event.
            if (this.initialPatternMinWidth != value)
            {
                this.initialPatternMinWidth = value;
                this.SetModified();
            }
        }
    }

    /// <summary>
    /// Pattern width of created pattern in machine.
    /// 0 = unset.
    /// </summary>
    public UInt16 InitialPatternMaxWidth
    {
        get => this.initialPatternMaxWidth;

        set
        {
            if (this.initialPatternMaxWidth != value)
            {
                this.initialPatternMaxWidth = value;
                this.SetModified();
            }
        }
    }

    /// <summary>
    /// Used information is recomputed only while row and column content is in memory; otherwise the
    /// previous result stays unchanged.
    /// </summary>
    public override void UpdateUsedInformation()
    {
        if (this.IsContentLoaded)
        {
            base.UpdateUsedInformation();
        }
    }

    /// <summary>
    /// Never null: it starts empty and the setter throws ArgumentNullException on null.
    /// </summary>
    private Key16[] usedYarnCarriers = Array.Empty<Key16>();

    public Key16[] UsedYarnCarriers
    {
        get => this.usedYarnCarriers;

        set
        {
            if (value == null)
            {
                throw new ArgumentNullException();
            }

            // Arrays are compared by reference, so a new array with equal contents still records a
            // task and fires the event; unlike the other setters this one does not call
            // SetModified.
            if (this.usedYarnCarriers != value)
            {
                this.AddTransactionTask(this.usedYarnCarriers, value, TechnicStateDataProperties.UsedYarnCarriers);
                this.usedYarnCarriers = value;
                this.FireChangedEvent(TechnicStateDataProperties.UsedYarnCarriers);
            }
        }
    }

    private int widthReducedCombHook;

    public int WidthReducedCombHook
    {
        get => this.widthReducedCombHook;

        set
        {
            if (this.widthReducedCombHook != value)
            {
                this.AddTransactionTask(this.widthReducedCombHook, value, TechnicStateDataProperties.WidthReducedCombHook);
                this.widthReducedCombHook = value;
                this.SetModified();
                this.FireChangedEvent(TechnicStateDataProperties.WidthReducedCombHook);
            }
        }
    }

    private int firstNeedle;

    public int FirstNeedle
    {
        get => this.firstNeedle;

        set
        {
            if (this.firstNeedle != value)
            {
                this.AddTransactionTask(this.firstNeedle, value, TechnicStateDataProperties.FirstNeedle);
                this.firstNeedle = value;
                this.SetModified();
                this.FireChangedEvent(TechnicStateDataProperties.FirstNeedle);
            }
        }
    }

    private long strokeGenKnittingTime;

    public long StrokeGenKnittingTime
    {
        get => this.strokeGenKnittingTime;

        set
        {
            if (this.strokeGenKnittingTime != value)
            {
                this.AddTransactionTask(this.strokeGenKnittingTime, value, TechnicStateDataProperties.StrokeGenKnittingTime);
                this.strokeGenKnittingTime = value;
                this.SetModified();
                this.FireChangedEvent(TechnicStateDataProperties.StrokeGenKnittingTime);
            }
        }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Skipped entirely while IoStatus reports loading or cloning. Otherwise it marks the base
    /// state and the content as modified, which makes UnloadContent and Save write the content
    /// file, and flags the knit program out of date when a pattern is attached.
    /// </summary>
    public override void SetModified()
    {
        if (!IoStatus.IsLoadingOrCloningActive)
        {
            base.SetModified();
            this.IsContentModified = true;

            if (this.SinglePattern != null)
            {
                this.SinglePattern.KnitProgram.IsKnitProgramOutOfDate = true;
            }
        }
    }

    /// <summary>
    /// Builds a separate state for the same pattern. Default needle and control data are copied
    /// first, and CreateStateData then sizes the rows to this state's needle and row counts, so
    /// CopyContent has matching rows to fill.
    /// </summary>
    public ITechnicStateData CreateTemporaryCopy()
    {
        var newState = new TechnicStateData(this.SinglePattern);

        newState.DefaultNeedleData.InitFrom(this.DefaultNeedleData, true);
        newState.DefaultControlData.InitFrom(this.DefaultControlData);
        newState.CreateStateData(this.nrOfNeedles, this.NrOfRows);
        this.CopyContent(newState, true);
        return newState;
    }

    public override void CopyContent(IStateDataBase targetStateContract, bool withRows)
    {
        base.CopyContent(targetStateContract, withRows);

        // Throws InvalidCastException unless the target is a TechnicStateData.
        var targetState = (TechnicStateData)targetStateContract;
        targetState.usedStartKey = this.usedStartKey;
        // Both fields are assigned directly, so the target records no task and fires no event, and
        // the carrier array is shared with the target rather than copied.
        targetState.usedYarnCarriers = this.usedYarnCarriers;
    }

    private EvidenceMessageData[] evidenceMessagesOfExpandedState = Array.Empty<EvidenceMessageData>();

    /// <summary>
    /// Each get builds a new array. Set throws InvalidCastException if an element is not an
    /// EvidenceMessageData.
    /// </summary>
    public IEvidenceMessageData[] EvidenceMessagesOfExpandedState
    {
        get => this.evidenceMessagesOfExpandedState.Cast<IEvidenceMessageData>().ToArray();
        set => this.evidenceMessagesOfExpandedState = value.Cast<EvidenceMessageData>().ToArray();
    }

    #endregion

    #region private methods

    public override StateKind StateKind => StateKind.Technic;

    /// <summary>
    /// Swaps the content of two rows in place and then renumbers them as index plus one, so rows at
    /// indexes 0 and 3 get numbers 1 and 4. With an active change report, both rows and every
    /// needle and control data kind are reported as changed, because any of them may differ after
    /// the swap.
    /// </summary>
    public void ExchangeRows(int firstRowIndex, int secondRowIndex)
    {
        RowData firstRow = this.rows[firstRowIndex];
        RowData secondRow = this.rows[secondRowIndex];

        firstRow.ExchangeContent(secondRow);
        this.rows[firstRowIndex].rowNumber = firstRowIndex + 1;
        this.rows[secondRowIndex].rowNumber = secondRowIndex + 1;

        if (this.ChangeReport != null)
        {
            this.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.NeedleDataChanged;
            this.ChangeReport.Kind |= StateDataChangedMessage.ChangeKind.ControlDataChanged;
            this.ChangeReport.ChangedRows.Add(firstRow.RowIndex);
            this.ChangeReport.ChangedRows.Add(secondRow.RowIndex);
            ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).ForEach(controlDataKind => {
                this.ChangeReport.ChangedControlData.Add(controlDataKind);
            });
            ((NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind))).ForEach(needleDataKind => {
                this.ChangeReport.ChangedNeedleData.Add(needleDataKind);
            });
        }
    }

    public override void OptimizeMemoryOfNeedleData()
    {
        base.OptimizeMemoryOfNeedleData();
        // We dont need the data anymore, so we can remove references to clear it sooner
        foreach (var row in this.rows)
        {
            // other version: row.Set(NeedleDataKind.SinkerWheelNo, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.DrivingScrewNo, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.PowerNetIndexMiddle, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.PowerNetIndexRear, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.KnittingForceMiddle, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.KnittingForceRear, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.Needleadvance, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.NeedleCycloidAdvance, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.ClearerCycloidAdvance, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.PowerNetIndexFront, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.KnittingForceNo, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.KnittingForceYarncarriercontrol, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.KnittingForceFront, null); (no such kind here, so nothing to clear)
            // other version: row.Set(NeedleDataKind.NeedleCycloidAdvanceLowSpeedRange, null); (no such kind here, so nothing to clear)
        }
    }

    public override IColorsAndSettingsForRasterViewsData ColorsAndSettingsForRasterViews => this.SinglePattern.ColorsAndSettingsForTechnicState;

    /// <summary>
    /// Only a comment created by the user sets IsModifiedByUser, which records a task and marks the
    /// state modified; other comments leave the flag alone.
    /// </summary>
    internal override void AddComment(CommentData comment, bool isCreatedByUser)
    {
        base.AddComment(comment, isCreatedByUser);
        if (isCreatedByUser)
        {
            this.IsModifiedByUser = true;
        }
    }
    /// <summary>
    /// Fires the changed event.
    /// </summary>
    /// <param name="property">
    /// Changed property
    /// </param>
    private void FireChangedEvent(TechnicStateDataProperties property)
    {
        this.propertyChangedEvent.FireEvent(this, new EventArgs<TechnicStateDataProperties>(property));
    }
    #endregion

    #region IModuleUser Members

    /// <summary>
    /// These lookups go through the owning pattern and its order and project, so they need
    /// SinglePattern and that chain to be set.
    /// </summary>
    public override IMachineData FindMachineData()
    {
        return this.SinglePattern.Order.PatternCollection.MachineData;
    }

    #endregion

    #region IConfigurationUser Members

    public override IConfigurationData FindConfigurationData()
    {
        return this.SinglePattern.Configuration;
    }

    #endregion

    #region IModuleCollectionUser Members

    public override IModuleCollection FindModulesDataPresenter()
    {
        return this.SinglePattern.Order.PatternCollection.PatternProject.ModuleCollection;
    }

    #endregion

    #region IColorArrangementCollectionUser Members

    public override IColorArrangementCollection FindColorArrangementDataPresenter()
    {
        return this.PatternProject.ColorArrangementCollection;
    }

    #endregion

    #region IModuleArrangementCollectionUser Members

    public override IModuleArrangementCollection FindModuleArrangementDataPresenter()
    {
        return this.PatternProject.ModuleArrangementCollection;
    }

    #endregion

    /// <summary>
    /// A change fires PropertyChanged but does not call SetModified, so loading or unloading
    /// content does not count as an edit.
    /// </summary>
    public bool IsContentLoaded
    {
        get => this.isContentLoaded;
        set
        {
            if (this.isContentLoaded != value)
            {
                this.isContentLoaded = value;
                this.FireChangedEvent(TechnicStateDataProperties.IsContentLoaded);
            }
        }
    }
    /// <summary>
    /// Set by SetModified, cleared by SaveContent and UnloadContent; UnloadContent and Save write
    /// the content file only while it is true (Save also when the schema differs).
    /// </summary>
    public bool IsContentModified { get; set; }

    #region content lazyloading
    /// <summary>
    /// Built from the pattern key, so each pattern's technic state has its own file in the working
    /// directory.
    /// </summary>
    protected override string TemporaryFileName => $"TechnicStateData_{this.SinglePattern.Key}.xml";

    /// <summary>
    /// Without a schema, it uses the schema version the project was loaded with if that version is
    /// still among the possible schemas, otherwise the latest one. Rows are written as t0 elements
    /// and columns as t1 elements in their current order, which LoadContent relies on to match them
    /// back by position.
    /// </summary>
    public void SaveContent(IStorageSchema schema = null)
    {
        if (schema == null)
        {
            schema = new StorageSchema();
            if (schema.GetPossibleSchemas().Any(s => s.SchemaVersion == this.PatternProject.MetaData.LoadedSchemaVersion))
            {
                schema.LoadSchema(this.PatternProject.MetaData.LoadedSchemaVersion);
            }
            else
            {
                schema.LoadLatestSchema();
            }
        }

        var doc = new YDocument();
        doc.WriteHeader();

        YElement root = new YElement("TechnicStateData");
        this.Rows.ForEach(r => root.Add(r.Save(schema, new YElement("t0"))));
        this.Columns.ForEach(r => root.Add(r.Save(schema, new YElement("t1"))));

        doc.Root.Add(root);
        doc.Save($"{this.SinglePattern.PatternProject.WorkingDirectory}{"C"}{this.TemporaryFileName}", YElementSaveFormat.MergeContent);
        // Cleared only after the file has been written.
        this.IsContentModified = false;
    }

    /// <summary>
    /// Does nothing while content is loaded. Elements fill the existing rows and columns by
    /// position, so the state must already hold at least as many rows and columns as the file;
    /// elements of other kinds are skipped.
    /// </summary>
    public void LoadContent()
    {
        if (!this.IsContentLoaded)
        {
            var doc = YDocument.Load($"{this.SinglePattern.PatternProject.WorkingDirectory}{"C"}{this.TemporaryFileName}");
            var rowIndex = 0;
            var colIndex = 0;
            for (var e = doc.Root.ElementIteratorXmlKindFirst(out YElement element); e != XmlKind.EOF; e = doc.Root.ElementIteratorXmlKindNext(element))
            {
                switch (e)
                {
                    case XmlKind.t0:
                        this.rows[rowIndex++].Load(element);
                        break;
                    case XmlKind.t1:
                        this.columns[colIndex++].Load(element);
                        break;
                }
            }

            // The id dictionaries are rebuilt only after all rows and columns are filled, so they
            // reflect the loaded data.
            this.UpdateIdDictionaries();
            this.changeReport = new StateDataChangedMessage(this);
            this.IsContentLoaded = true;
            this.ResetIsSelectedFlag();
        }
    }

    /// <summary>
    /// Pending changes are saved before anything is released, otherwise edits since the last save
    /// would be lost. Every needle data kind of every row is then set to null, while column data
    /// stays in memory.
    /// </summary>
    public void UnloadContent()
    {
        if (this.IsContentLoaded)
        {
            if (this.IsContentModified)
            {
                this.SaveContent();
            }

            foreach (var row in this.Rows)
            {
                foreach (NeedleDataKind kind in Enum.GetValues(typeof(NeedleDataKind)))
                {
                    row.Set(kind, null);
                }
            }

            foreach (var col in this.Columns)
            {
                // Only these two column control kinds are released. Other column data stays in
                // memory.
                // other version: col.Set(ControlDataKind.Stitchlength, null); (no such kind here, so nothing to clear)
                // other version: col.Set(ControlDataKind.ReducedCombhook, null); (no such kind here, so nothing to clear)
            }

            // With the flags reset, a later LoadContent reads the file again instead of returning
            // early.
            this.changeReport = new StateDataChangedMessage(this);
            this.IsContentLoaded = false;
            this.IsContentModified = false;
            this.ResetIsSelectedFlag();
        }
    }
    #endregion
    /// <summary>
    /// Undo assigns the task's OldValue, otherwise its NewValue is assigned, always through the
    /// public setters, so events fire and SetModified runs. A Property that is not a
    /// TechnicStateDataProperties becomes null and is left to the base call; an enum value without
    /// a case throws ArgumentOutOfRangeException.
    /// </summary>
    public override void Process(IDataTaskRef dataTaskRef, ProcessType processType)
    {
        base.Process(dataTaskRef, processType);

        switch (dataTaskRef.Property as TechnicStateDataProperties?)
        {
            case TechnicStateDataProperties.IsCompleteAndValid:
                this.IsCompleteAndValid = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                                                                                    : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;
            case TechnicStateDataProperties.IsError:
                this.IsError = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                                                                        : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;
            case TechnicStateDataProperties.IsModifiedByUser:
                this.IsModifiedByUser = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                                                                                : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;
            case TechnicStateDataProperties.IsOutOfDate:
                this.IsOutOfDate = processType == ProcessType.Undo ? ((IDataTaskRef<bool>)dataTaskRef).OldValue
                                                                            : ((IDataTaskRef<bool>)dataTaskRef).NewValue;
                break;
            case TechnicStateDataProperties.UsedYarnCarriers:
                this.UsedYarnCarriers = processType == ProcessType.Undo ? ((IDataTaskRef<Key16[]>)dataTaskRef).OldValue
                                                                               : ((IDataTaskRef<Key16[]>)dataTaskRef).NewValue;
                break;
            case TechnicStateDataProperties.WidthReducedCombHook:
                this.WidthReducedCombHook = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue
                                                                                    : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                break;
            case TechnicStateDataProperties.FirstNeedle:
                this.FirstNeedle = processType == ProcessType.Undo ? ((IDataTaskRef<int>)dataTaskRef).OldValue
                                                                          : ((IDataTaskRef<int>)dataTaskRef).NewValue;
                break;
            case TechnicStateDataProperties.StrokeGenKnittingTime:
                this.StrokeGenKnittingTime = processType == ProcessType.Undo ? ((IDataTaskRef<long>)dataTaskRef).OldValue
                                                                                    : ((IDataTaskRef<long>)dataTaskRef).NewValue;
                break;
            case null:
                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }
}
