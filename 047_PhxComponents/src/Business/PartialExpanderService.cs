/*
 * Keeps a partially expanded copy of a design state's rows in step with the design. A start call
 * records the first and last source row ids, taken from the selected rows or an explicit range,
 * runs the technical auto-expand workflow once, and then subscribes to the pattern's pending
 * forms, configuration, modules, arrangements, state data and jacquard, form-border-color and
 * form-marks tables. Relevant changes call Trigger, which reruns UpdateExpandedState without
 * awaiting it. A rebuild is skipped while a transaction or undo/redo is open or another rebuild is
 * running; a skip sets isExecutionInterrupted, and the transaction manager's next
 * TransactionClosed event reruns it. Each rebuild trims the expanded rows to those produced from
 * the recorded source row range, and Dispose unhooks the listeners, the transaction event and the
 * expanded state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Extensions;

namespace Phx.Components.Business;

internal class PartialExpanderService : IPartialExpanderService, IDisposable, IEventAggregatorConsumer<ModuleTechnicRelevantChangedMessage>
{
    /// <summary>
    /// Resolved once in the constructor; its open-transaction and undo/redo flags gate every
    /// rebuild, and its TransactionClosed event retries rebuilds that were skipped.
    /// </summary>
    private readonly ITransactionManager transactionManager;

    /// <summary>
    /// Design state passed to the last start call; its rows, row count and single pattern drive
    /// each rebuild.
    /// </summary>
    private IDesignStateData designStateData;

    /// <summary>
    /// Result of the last rebuild; null until a rebuild has produced one and again after Dispose.
    /// StartListener and StopListener read its SinglePattern to know which sources to watch.
    /// </summary>
    private IExpandedStateData expandedState;

    /// <summary>
    /// Source row id whose expanded rows start the kept range; uint.MaxValue until a start call
    /// sets it, and StartServiceBySelection leaves it unchanged when no row is selected.
    /// </summary>
    private uint firstRowId = uint.MaxValue;

    private bool isDisposed;

    /// <summary>
    /// Set when a rebuild is skipped (open transaction, undo/redo, rebuild already running, or the
    /// expanded-state lock not free at once); the next closed transaction then reruns the rebuild.
    /// </summary>
    private bool isExecutionInterrupted;

    /// <summary>
    /// True while the background expansion runs, so a second request in that time is recorded as
    /// interrupted instead of running alongside it.
    /// </summary>
    private bool isExecutionRunning;

    /// <summary>
    /// Set when StartListener is called before any expanded state exists; the first rebuild that
    /// produces a state starts the listener and clears this flag.
    /// </summary>
    private bool isListenerPending;

    /// <summary>
    /// Source row id whose expanded rows end the kept range; same default and rules as firstRowId.
    /// </summary>
    private uint lastRowId = uint.MaxValue;

    public PartialExpanderService()
    {
        // If no transaction manager is resolved, no subscription is made; Dispose removes the
        // subscription under the same check.
        this.transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
        if (this.transactionManager != null)
        {
            this.transactionManager.TransactionClosed += this.OnTransactionManagerTransactionClosed;
        }
    }

    /// <summary>
    /// Runs only when Dispose was not called; it goes through the same idempotent cleanup but
    /// leaves the transaction manager subscription alone.
    /// </summary>
    ~PartialExpanderService()
    {
        this.Dispose(disposing: false);
    }

    /// <summary>
    /// Uses the first and last selected rows as the source row range. With no selection the stored
    /// ids stay as they were (uint.MaxValue on a new service), and if no expanded row lists an id,
    /// the trim keeps that end of the expanded range. Always returns true.
    /// </summary>
    public async Task<bool> StartServiceBySelection(IDesignStateData designState)
    {
        this.designStateData = designState;
        var firstSelectedRow = designState.Rows.FirstOrDefault(row => row.IsRowSelected);
        var lastSelectedRow = designState.Rows.LastOrDefault(row => row.IsRowSelected);
        // Both lookups find a row exactly when at least one row is selected, so both ids are set
        // together or not at all.
        if (firstSelectedRow != null && lastSelectedRow != null)
        {
            this.firstRowId = firstSelectedRow.RowId;
            this.lastRowId = lastSelectedRow.RowId;
        }

        // The expansion should complete before StartListener, which reads
        // expandedState.SinglePattern; without one, subscribing waits for the next rebuild.
        await this.UpdateExpandedState();
        this.StartListener();
        return true;
    }

    /// <summary>
    /// Same sequence as StartServiceBySelection, but the source row ids are stored exactly as the
    /// caller gives them. Always returns true.
    /// </summary>
    public async Task<bool> StartServiceByRange(IDesignStateData designState, uint firstRowID, uint lastRowID)
    {
        this.designStateData = designState;
        this.firstRowId = firstRowID;
        this.lastRowId = lastRowID;
        await this.UpdateExpandedState();
        this.StartListener();
        return true;
    }

    public IExpandedStateData ExpandedState => this.expandedState;

    /// <summary>
    /// Stops listening through Dispose(true), then detaches from TransactionClosed so no later
    /// transaction close can start a rebuild, and suppresses the finalizer.
    /// </summary>
    public void Dispose()
    {
        this.Dispose(disposing: true);
        if (this.transactionManager != null)
        {
            this.transactionManager.TransactionClosed -= this.OnTransactionManagerTransactionClosed;
        }

        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Idempotent through isDisposed. StopListener is only called when an expanded state exists,
    /// because it reads that state's SinglePattern to find what to unsubscribe from.
    /// </summary>
    protected void Dispose(bool disposing)
    {
        if (!this.isDisposed)
        {
            if (this.expandedState != null)
            {
                this.StopListener();
            }

            this.expandedState = null;
            this.isDisposed = true;
        }
    }

    /// <summary>
    /// Creates a technical processing instance tagged InstanceIdentification.PartialExpand and
    /// attaches the pattern's project. It loads Update-kw.xml from the technical workflow directory
    /// for PatternKw projects and Update.xml otherwise. If the project is null, no workflow is
    /// loaded and SinglePattern stays unset.
    /// </summary>
    private static ITechnicalProcessing CreateTechnicalProcessing(ISinglePatternData singlePattern)
    {
        var technicalProcessing = DependencyInjectionFactory.GetInstance<ITechnicalProcessing>();
        technicalProcessing.InstanceId = InstanceIdentification.PartialExpand;
        technicalProcessing.PatternData = singlePattern.Order.PatternCollection.PatternProject;
        if (technicalProcessing.PatternData != null)
        {
            technicalProcessing.SinglePattern = singlePattern;
            if (technicalProcessing.PatternData.ProjectKind == Data.PatternData.PatternProject.PatternProjectKind.PatternKw) // other version: KW
            {
                technicalProcessing.LoadWorkflow(ApplicationSettings.Directories.TechnicalWorkflowDirectory + "Update-kw.xml");
            }
            else
            {
                technicalProcessing.LoadWorkflow(ApplicationSettings.Directories.TechnicalWorkflowDirectory + "Update.xml");
            }
        }

        return technicalProcessing;
    }

    /// <summary>
    /// Rebuilds expandedState for the stored design state and source row range. It returns early
    /// and marks the run as interrupted while a transaction or undo/redo is active or another
    /// rebuild is running. Otherwise it runs the auto-expand process units in a task started with
    /// Task.Factory.StartNew, then refreshes the transaction client and starts any pending
    /// listener.
    /// </summary>
    private async Task UpdateExpandedState()
    {
        if (this.transactionManager.IsTransactionOpened || this.transactionManager.IsUndoRedoState)
        {
            this.isExecutionInterrupted = true;
            return;
        }

        if (this.isExecutionRunning)
        {
            this.isExecutionInterrupted = true;
            return;
        }

        // Cleared before the run, so only a skip during this run can set it again.
        this.isExecutionInterrupted = false;
        var technicalProcessing = CreateTechnicalProcessing(this.designStateData.SinglePattern);
        // Set again here because CreateTechnicalProcessing leaves it unset when the pattern has no
        // project.
        technicalProcessing.SinglePattern = this.designStateData.SinglePattern;
        // Without an auto-expand process nothing runs and expandedState keeps its previous value.
        if (technicalProcessing.AutoExpandProcess != null)
        {
            this.isExecutionRunning = true;
            await Task.Factory.StartNew(() =>
            {
                // A zero timeout means the read lock is never waited for; if another thread holds
                // the lock for writing, this run is skipped and isExecutionInterrupted is set,
                // so it is retried on the next transaction close.
                if (this.designStateData.SinglePattern.Order.LockForExpandedStates.TryEnterReadLock(0))
                {
                    // The read lock is released straight away, so it only checks that no writer
                    // holds it at this moment; the expansion below runs without holding it.
                    this.designStateData.SinglePattern.Order.LockForExpandedStates.ExitReadLock();
                    this.isExecutionRunning = true;
                    // Matches the state's row count to the design's before the workflow fills it:
                    // a new state is created with NrOfRows rows, otherwise rows are inserted or
                    // removed at index 0. Example: an existing state of 5 rows for a design of 8
                    // gets InsertRows(0, 3, ...), and one of 8 rows for a design of 5 gets
                    // RemoveRows(0, 3).
                    if (this.expandedState == null)
                    {
                        this.expandedState = technicalProcessing.SinglePattern.CreatePartialExpandedState(this.designStateData.NrOfRows);
                    }
                    else if (this.expandedState.NrOfRows < this.designStateData.NrOfRows)
                    {
                        this.expandedState.InsertRows(0, this.designStateData.NrOfRows - this.expandedState.NrOfRows, true, false, false);
                    }
                    else if (this.expandedState.NrOfRows > this.designStateData.NrOfRows)
                    {
                        this.expandedState.RemoveRows(0, this.expandedState.NrOfRows - this.designStateData.NrOfRows);
                    }

                    technicalProcessing.SetPartialExpandedState(this.expandedState);
                    // Process units run one after another, and StartAndWait blocks this task until
                    // each unit finishes.
                    foreach (var processUnitWrapper in technicalProcessing.AutoExpandProcess.ProcessUnits)
                    {
                        processUnitWrapper.StartAndWait();
                        // The && operator binds tighter than ||. With pending forms, the result is
                        // taken after the IProcessUnitBurnInShape unit; without them, it is taken
                        // after IProcessUnitExpandNeedleActions. The remaining units still run
                        // afterwards.
                        if (technicalProcessing.SinglePattern.PendingForms.Count > 0 && processUnitWrapper.InterfaceName == "IProcessUnitBurnInShape"
                            || technicalProcessing.SinglePattern.PendingForms.Count == 0 && processUnitWrapper.InterfaceName == "IProcessUnitExpandNeedleActions")
                        {
                            this.expandedState = technicalProcessing.ExpandedState;
                            // The kept range begins at the first expanded row whose source-row
                            // occurrences include firstRowId and ends at the last whose
                            // occurrences include lastRowId. When no row matches, FirstRow or
                            // LastRow is used, so that end is not trimmed.
                            var firstRow = this.expandedState.Rows.FirstOrDefault(row => row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(this.firstRowId)) ?? this.expandedState.FirstRow;
                            var lastRow = this.expandedState.Rows.LastOrDefault(row => row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).Occurrences.Contains(this.lastRowId)) ?? this.expandedState.LastRow;
                            // Leading rows are removed first, so lastRow.RowIndex is read after
                            // that removal. Example: with firstRow at index 2 of 10 rows, 2 rows
                            // are removed, leaving 8; if lastRow then reports index 4,
                            // RemoveRows(5, 3) leaves 5 rows.
                            this.expandedState.RemoveRows(0, (int)firstRow.RowIndex);
                            this.expandedState.RemoveRows((int)lastRow.RowIndex + 1, this.expandedState.NrOfRows - ((int)lastRow.RowIndex + 1));
                            this.expandedState.UpdateVisualRowNumbers();
                        }
                    }

                    this.isExecutionRunning = false;
                }
                else
                {
                    this.isExecutionInterrupted = true;
                }
            }).ContinueWith(task =>
            {
                this.isExecutionRunning = false;
                task.GetAwaiter().GetResult();
            });
            // Runs after the background work. When a state exists, it updates the state's
            // transaction client and starts the listener that was requested while no state
            // existed.
            if (this.expandedState != null)
            {
                this.expandedState.UpdateTransactionClient();
                if (this.isListenerPending)
                {
                    this.isListenerPending = false;
                    this.StartListener();
                }
            }
        }
    }

    /// <summary>
    /// Retries a rebuild that was skipped earlier, once the blocking transaction has closed; a
    /// close with nothing skipped starts nothing.
    /// </summary>
    private void OnTransactionManagerTransactionClosed(object sender, EventArgs<TransactionId> e)
    {
        if (this.isExecutionInterrupted)
        {
            this.Trigger();
        }

        this.isExecutionInterrupted = false;
    }

    /// <summary>
    /// Subscribes to every source that can change the expansion of expandedState's pattern: each
    /// pending form (registered with the pending form service, flagged for OneXOne technology), the
    /// pending form collection, the configuration, the project's module, color arrangement and
    /// module arrangement collections, the design and finishing states, the form border color and
    /// form marks tables, and each jacquard table with its color sequence items. StopListener must
    /// mirror every subscription made here.
    /// </summary>
    private void StartListener()
    {
        if (this.expandedState == null)
        {
            this.isListenerPending = true;
            return;
        }

        var singlePatternData = this.expandedState.SinglePattern;
        var updatePendingFormService = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
        foreach (var pendingForm in singlePatternData.PendingForms)
        {
            updatePendingFormService.RegisterSingleShape(pendingForm.SingleShape, pendingForm, singlePatternData.KnittingTechnology == KnittingTechnology.OneXOne /* other version: SingleJersey; the parameter is is1x1Technic */);
            pendingForm.Changed += this.OnPendingFormChanged;
            pendingForm.SingleShape.TableItemFabricPiece.TableItemChanged += this.OnTableItemFabricPieceChanged;
        }

        singlePatternData.PendingFormsCollectionChanged += this.OnPendingFormDataItemsCollectionChanged;

        singlePatternData.Configuration.Changed += this.OnConfigurationChanged;

        singlePatternData.PatternProject.ModuleCollection.CollectionChanged += this.OnModuleCollectionChanged;
        singlePatternData.PatternProject.ColorArrangementCollection.CollectionChanged += this.OnColorArrangementCollectionChanged;
        singlePatternData.PatternProject.ModuleArrangementCollection.CollectionChanged += this.OnModuleArrangementCollectionChanged;

        singlePatternData.DesignState.Changed += this.OnStateDataChanged;
        singlePatternData.DesignState.PropertyChanged += this.OnStatePropertyChanged;
        // The finishing state can be absent; when it is replaced later, OnStatePropertyChanged
        // subscribes the new one.
        if (singlePatternData.DesignState.FinishingState != null)
        {
            singlePatternData.DesignState.FinishingState.Changed += this.OnStateDataChanged;
        }

        singlePatternData.TableFormBorderColor.TableCollectionChanged += this.OnTableFormBorderColorCollectionChanged;
        singlePatternData.TableFormBorderColor.ForEach(t => t.TableItemChanged += this.OnTableFormBorderColorItemChanged);
        singlePatternData.TableFormMarks.TableCollectionChanged += this.OnTableFormMarksCollectionChanged;
        singlePatternData.TableFormMarks.ForEach(t => t.TableItemChanged += this.OnTableFormMarksItemChanged);

        singlePatternData.PatternProject.TableJacquard.TableCollectionChanged += this.OnTableJacquardsCollectionChanged;

        foreach (var refJacquard in singlePatternData.PatternProject.TableJacquard)
        {
            refJacquard.TableItemChanged += this.OnTableJacquardItemChanged;
            refJacquard.ItemsCollectionChanged += this.OnJacquardColorItemCollectionChanged;
            refJacquard.ColorSequence1Items.ForEach(jacColorItem =>
            {
                jacColorItem.Changed += this.OnJacquardColorItemChanged;
            });
        }
    }

    /// <summary>
    /// Reverses StartListener for the current expandedState's pattern. Each pending form's shape is
    /// unregistered with the same OneXOne flag it was registered with, and expandedState must not
    /// be null.
    /// </summary>
    private void StopListener()
    {
        var singlePatternData = this.expandedState.SinglePattern;
        singlePatternData.PendingFormsCollectionChanged -= this.OnPendingFormDataItemsCollectionChanged;
        singlePatternData.Configuration.Changed -= this.OnConfigurationChanged;
        singlePatternData.DesignState.Changed -= this.OnStateDataChanged;
        singlePatternData.DesignState.PropertyChanged -= this.OnStatePropertyChanged;
        if (singlePatternData.DesignState.FinishingState != null)
        {
            singlePatternData.DesignState.FinishingState.Changed -= this.OnStateDataChanged;
        }

        var updatePendingFormService = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
        foreach (var pendingForm in singlePatternData.PendingForms)
        {
            pendingForm.Changed -= this.OnPendingFormChanged;
            pendingForm.SingleShape.TableItemFabricPiece.TableItemChanged -= this.OnTableItemFabricPieceChanged;
            updatePendingFormService.UnregisterSingleShape(pendingForm.SingleShape, pendingForm, singlePatternData.KnittingTechnology == KnittingTechnology.OneXOne /* other version: SingleJersey; the parameter is is1x1Technic */);
        }

        singlePatternData.PatternProject.ModuleCollection.CollectionChanged -= this.OnModuleCollectionChanged;
        singlePatternData.PatternProject.ColorArrangementCollection.CollectionChanged -= this.OnColorArrangementCollectionChanged;
        singlePatternData.PatternProject.ModuleArrangementCollection.CollectionChanged -= this.OnModuleArrangementCollectionChanged;

        singlePatternData.TableFormBorderColor.TableCollectionChanged -= this.OnTableFormBorderColorCollectionChanged;
        singlePatternData.TableFormBorderColor.ForEach(formBorderColor => formBorderColor.TableItemChanged -= this.OnTableFormBorderColorItemChanged);
        singlePatternData.TableFormMarks.TableCollectionChanged -= this.OnTableFormMarksCollectionChanged;
        singlePatternData.TableFormMarks.ForEach(refFormMarks => refFormMarks.TableItemChanged -= this.OnTableFormMarksItemChanged);

        singlePatternData.PatternProject.TableJacquard.TableCollectionChanged -= this.OnTableJacquardsCollectionChanged;

        foreach (var refJacquard in singlePatternData.PatternProject.TableJacquard)
        {
            refJacquard.TableItemChanged -= this.OnTableJacquardItemChanged;
            refJacquard.ItemsCollectionChanged -= this.OnJacquardColorItemCollectionChanged;
            refJacquard.ColorSequence1Items.ForEach(jacColorItem =>
            {
                jacColorItem.Changed -= this.OnJacquardColorItemChanged;
            });
        }
    }

    /// <summary>
    /// Starts a rebuild without awaiting it, so the caller returns before the rebuild finishes and
    /// any exception stays on the discarded task.
    /// </summary>
    private void Trigger()
    {
        this.UpdateExpandedState();
    }

    #region event handling

    /// <summary>
    /// Rebuilds only for forms that are still in the pattern's pending form list.
    /// </summary>
    private void OnPendingFormChanged(object sender, EventArgs<PendingFormDataProperties> eventArgs)
    {
        if (sender is IPendingFormData pendingForm && this.expandedState.SinglePattern.PendingForms.Contains(pendingForm))
        {
            this.Trigger();
        }
    }

    /// <summary>
    /// When the design state's FinishingState property changes, the new finishing state, if any, is
    /// hooked to OnStateDataChanged and the expansion is rebuilt.
    /// </summary>
    private void OnStatePropertyChanged(object sender, EventArgs<string> e)
    {
        if (sender is IDesignStateData designStateData && e.Argument == nameof(IDesignStateData.FinishingState))
        {
            if (designStateData.FinishingState != null)
            {
                designStateData.FinishingState.Changed += this.OnStateDataChanged;
            }

            this.Trigger();
        }
    }

    private void OnConfigurationChanged(object sender, EventArgs<ConfigurationProperties> e)
    {
        switch (e.Argument)
        {
            // other version (configuration properties of another version):
            // case ConfigurationProperties.ForeIntarsialColors:
            // case ConfigurationProperties.HalfTone:
            // case ConfigurationProperties.IsBreakbarFixed:
            // case ConfigurationProperties.IsButtonholeFixed:
            // case ConfigurationProperties.IsFrontHemFixed:
            // case ConfigurationProperties.IsSideLooseForFrontHemChecked:

            // case ConfigurationProperties.AddIntarsiaImitation:
            // case ConfigurationProperties.AddIntarsiaImitationOnBorder:
            // case ConfigurationProperties.AddIntarsiaImitationOnGauge:
            // case ConfigurationProperties.AddIntarsiaImitationOnShape:
            // case ConfigurationProperties.IntarsiaColorReduction:
            // case ConfigurationProperties.IntarsiaColorReductionMode:
            //     this.Trigger();
            //     break;
        }
    }

    /// <summary>
    /// Reacts only to pending form changes of this pattern: registers each current pending form's
    /// shape, subscribes its handlers, then rebuilds.
    /// </summary>
    private void OnPendingFormDataItemsCollectionChanged(object sender, EventArgs<PendingFormsChangeType, IPendingFormData> e)
    {
        var singlePatternData = this.expandedState.SinglePattern;
        if (singlePatternData == e.SecondArgument.SinglePattern)
        {
            var updatePendingFormService = DependencyInjectionFactory.GetInstance<IUpdatePendingFormService>();
            foreach (var pendingForm in singlePatternData.PendingForms)
            {
                updatePendingFormService.RegisterSingleShape(pendingForm.SingleShape, pendingForm, singlePatternData.KnittingTechnology == KnittingTechnology.OneXOne /* other version: SingleJersey; the parameter is is1x1Technic */);
                pendingForm.Changed += this.OnPendingFormChanged;
                pendingForm.SingleShape.TableItemFabricPiece.TableItemChanged += this.OnTableItemFabricPieceChanged;
            }

            this.Trigger();
        }
    }

    /// <summary>
    /// Rebuilds only when the last expanded state's UsedInformation reports the affected module key
    /// as used; with no state yet the change is ignored.
    /// </summary>
    private void OnModuleCollectionChanged(object sender, EventArgs<ModuleCollectionChangeType, IModuleRegionHost> e)
    {
        if (this.expandedState != null && this.expandedState.UsedInformation.IsModuleUsed(e.SecondArgument.Module.Key))
        {
            this.Trigger();
        }
    }

    /// <summary>
    /// Same rule as for modules, applied to the color arrangement key.
    /// </summary>
    private void OnColorArrangementCollectionChanged(object sender, EventArgs<ColorArrangementsCollectionChangeType, IColorArrangementData> e)
    {
        if (this.expandedState != null && this.expandedState.UsedInformation.IsColorArrangementUsed(e.SecondArgument.Key))
        {
            this.Trigger();
        }
    }

    /// <summary>
    /// Same rule as for modules, applied to the module arrangement key.
    /// </summary>
    private void OnModuleArrangementCollectionChanged(object sender, EventArgs<ModuleArrangementsCollectionChangeType, IModuleArrangementData> e)
    {
        if (this.expandedState != null && this.expandedState.UsedInformation.IsModuleArrangementUsed(e.SecondArgument.Key))
        {
            this.Trigger();
        }
    }

    /// <summary>
    /// Ignores state data other than this pattern's design or finishing state. The flags are tested
    /// in order: a size, control data or default control data change always rebuilds, while a
    /// needle data change rebuilds only if it lists a kind other than Selection. Example: a needle
    /// data change listing only Selection does nothing, but Selection plus any other kind rebuilds.
    /// </summary>
    private void OnStateDataChanged(object sender, EventArgs<StateDataChangedMessage> e)
    {
        if (e.Argument.StateData is not IDesignStateData && e.Argument.StateData is not IFinishingStateData)
        {
            return;
        }

        var kind = e.Argument.Kind;
        var singlePatternData = this.expandedState.SinglePattern;
        if (e.Argument.StateData != singlePatternData.DesignState && e.Argument.StateData != singlePatternData.DesignState.FinishingState)
        {
            return;
        }

        if ((kind & StateDataChangedMessage.ChangeKind.SizeChanged) == StateDataChangedMessage.ChangeKind.SizeChanged)
        {
            this.Trigger();
        }
        else if ((kind & StateDataChangedMessage.ChangeKind.ControlDataChanged) == StateDataChangedMessage.ChangeKind.ControlDataChanged)
        {
            this.Trigger();
        }
        else if ((kind & StateDataChangedMessage.ChangeKind.DefaultControlDataChanged) == StateDataChangedMessage.ChangeKind.DefaultControlDataChanged)
        {
            this.Trigger();
        }
        else if ((kind & StateDataChangedMessage.ChangeKind.NeedleDataChanged) == StateDataChangedMessage.ChangeKind.NeedleDataChanged)
        {
            if (e.Argument.ChangedNeedleData.Any(needleDataKind => needleDataKind != NeedleDataKind.Selection && true /* other version: needleDataKind != NeedleDataKind.HalfTone */))
            {
                this.Trigger();
            }
        }
    }

    /// <summary>
    /// Only ModuleType and ModuleSubType changes pass the switch, and they rebuild only if the
    /// expanded state uses that module.
    /// </summary>
    void IEventAggregatorConsumer<ModuleTechnicRelevantChangedMessage>.Handle(ModuleTechnicRelevantChangedMessage e)
    {
        switch (e.Property)
        {
            case ModuleDataProperties.ModuleSubType:
            case ModuleDataProperties.ModuleType:
                break;
            default:
                return;
        }

        if (this.expandedState.UsedInformation.IsModuleUsed(e.Module.Key))
        {
            this.Trigger();
        }
    }

    /// <summary>
    /// Only a DistanceOfShapePartsInNeedles change rebuilds, and only on a fabric piece that is, by
    /// reference, the fabric piece of one of the pattern's pending form shapes.
    /// </summary>
    private void OnTableItemFabricPieceChanged(object sender, EventArgs<TableItemRefFabricPieceProperties> eventArgs)
    {
        if (eventArgs.Argument == TableItemRefFabricPieceProperties.DistanceOfShapePartsInNeedles)
        {
            var pendingForm = this.expandedState.SinglePattern.PendingForms.FirstOrDefault(pd => ReferenceEquals(pd.SingleShape.TableItemFabricPiece, sender));
            if (pendingForm != null)
            {
                this.Trigger();
            }
        }
    }

    /// <summary>
    /// Keeps item subscriptions in step with the form border color table as entries are added or
    /// removed; other change types leave them as they are.
    /// </summary>
    private void OnTableFormBorderColorCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
    {
        switch ((TableChangeType)e.FirstArgument)
        {
            case TableChangeType.Added:
                ((ITableItemRefFormBorderColor)e.SecondArgument).TableItemChanged += this.OnTableFormBorderColorItemChanged;
                break;
            case TableChangeType.Removed:
                ((ITableItemRefFormBorderColor)e.SecondArgument).TableItemChanged -= this.OnTableFormBorderColorItemChanged;
                break;
        }
    }

    /// <summary>
    /// Only StitchLengthUsage changes rebuild, and only for a jacquard whose key the design state
    /// reports as used.
    /// </summary>
    private void OnTableJacquardItemChanged(object sender, EventArgs<TableItemRefJacquardProperties> e)
    {
        if (sender is ITableItemRefJacquard refJacquard && e.Argument == TableItemRefJacquardProperties.StitchLengthUsage)
        {
            if (this.expandedState.SinglePattern.DesignState.UsedInformation.GetUsedTableKeys(TableKind.Jacquard).Contains(refJacquard.Key))
            {
                this.Trigger();
            }
        }
    }

    /// <summary>
    /// Added jacquards get the same three kinds of subscriptions StartListener makes, and removed
    /// ones lose them, so the handlers follow the table's contents.
    /// </summary>
    private void OnTableJacquardsCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
    {
        switch ((TableChangeType)e.FirstArgument)
        {
            case TableChangeType.Added:
                var item = (ITableItemRefJacquard)e.SecondArgument;
                item.TableItemChanged += this.OnTableJacquardItemChanged;
                item.ItemsCollectionChanged += this.OnJacquardColorItemCollectionChanged;
                item.ColorSequence1Items.ForEach(jacColorItem =>
                {
                    jacColorItem.Changed += this.OnJacquardColorItemChanged;
                });
                break;
            case TableChangeType.Removed:
                var itemToRemove = (ITableItemRefJacquard)e.SecondArgument;
                itemToRemove.TableItemChanged -= this.OnTableJacquardItemChanged;
                itemToRemove.ItemsCollectionChanged -= this.OnJacquardColorItemCollectionChanged;
                itemToRemove.ColorSequence1Items.ForEach(jacColorItem =>
                {
                    jacColorItem.Changed -= this.OnJacquardColorItemChanged;
                });
                break;
        }
    }

    /// <summary>
    /// Rebuilds when the changed color item sits in ColorSequence1Items of any jacquard the design
    /// state uses; items of unused jacquards are ignored.
    /// </summary>
    private void OnJacquardColorItemChanged(object sender, EventArgs<JacquardColorItemRefProperties> e)
    {
        if (sender is IJacquardColorItemRef jacquardColorItemRef)
        {
            var singlePatternData = this.expandedState.SinglePattern;
            var usedJacquardKeys = singlePatternData.DesignState.UsedInformation.GetUsedTableKeys(TableKind.Jacquard);
            if (singlePatternData.PatternProject.TableJacquard.Where(itemRefJacquard => usedJacquardKeys.Contains(itemRefJacquard.Key))
                .Any(refJacquard => refJacquard.ColorSequence1Items.Contains(jacquardColorItemRef)))
            {
                this.Trigger();
            }
        }
    }

    /// <summary>
    /// Attaches and detaches OnJacquardColorItemChanged as color items enter and leave a jacquard's
    /// collection; other change types are ignored.
    /// </summary>
    private void OnJacquardColorItemCollectionChanged(object sender, EventArgs<JacquardColorItemsCollectionChangeType, IJacquardColorItemRef> e)
    {
        var type = e.FirstArgument;
        var item = e.SecondArgument;
        switch (type)
        {
            case JacquardColorItemsCollectionChangeType.Added:
                item.Changed += this.OnJacquardColorItemChanged;
                break;
            case JacquardColorItemsCollectionChangeType.Removed:
                item.Changed -= this.OnJacquardColorItemChanged;
                break;
        }
    }

    /// <summary>
    /// Rebuilds only when the changed entry's table is presented by this pattern; an entry without
    /// a table yields null for the comparison.
    /// </summary>
    private void OnTableFormBorderColorItemChanged(object sender, EventArgs<TableItemRefFormBorderColorProperties> e)
    {
        if (sender is ITableItemRefFormBorderColor refFormMarks)
        {
            var singlePattern = this.expandedState.SinglePattern;
            if ((refFormMarks.Table?.Presenter) == singlePattern)
            {
                this.Trigger();
            }
        }
    }

    /// <summary>
    /// Keeps item subscriptions in step with the form marks table as entries are added or removed;
    /// other change types leave them as they are.
    /// </summary>
    private void OnTableFormMarksCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
    {
        switch ((TableChangeType)e.FirstArgument)
        {
            case TableChangeType.Added:
                ((ITableItemRefFormMarks)e.SecondArgument).TableItemChanged += this.OnTableFormMarksItemChanged;
                break;
            case TableChangeType.Removed:
                ((ITableItemRefFormMarks)e.SecondArgument).TableItemChanged -= this.OnTableFormMarksItemChanged;
                break;
        }
    }

    /// <summary>
    /// Rebuilds only when the changed entry's table is presented by this pattern; an entry without
    /// a table yields null for the comparison.
    /// </summary>
    private void OnTableFormMarksItemChanged(object sender, EventArgs<TableItemRefFormMarksProperties> e)
    {
        if (sender is ITableItemRefFormMarks refFormMarks)
        {
            var singlePattern = this.expandedState.SinglePattern;
            if ((refFormMarks.Table?.Presenter) == singlePattern)
            {
                this.Trigger();
            }
        }
    }
    #endregion
}
