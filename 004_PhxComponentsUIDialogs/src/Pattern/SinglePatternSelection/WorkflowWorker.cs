using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Translation;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;

public class WorkflowWorker: BindingBase
{
    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread, so progress refreshes run
    /// neither on the UI thread nor on the worker thread.
    /// </summary>
    private readonly System.Timers.Timer        timer;
    private          ISinglePatternDataViewModel currentSinglePatternDataViewModel;
    private          int                         currentProgress;
    private          WorkflowPart                currentProcess;
    private          int                         totalProgress;
    private          bool                        cancelAction;
    /// <summary>
    /// RunWorkerCompleted is raised through the synchronization context captured by RunWorkerAsync,
    /// so when BeginWork is called on the UI thread OnWorkerCompleted runs on it as well.
    /// </summary>
    private readonly BackgroundWorker            backgroundWorker = new();

    public WorkflowWorker(
        CompleteWorkflowSinglePatternSelectionDialogViewModel completeWorkflowSinglePatternSelectionDialogViewModel)
    {
        ParentViewModel = completeWorkflowSinglePatternSelectionDialogViewModel;

        // The handlers are attached once here and detached in OnWorkerCompleted, so after one run
        // the worker and the timer no longer call back into this instance.
        backgroundWorker.DoWork             += DoWork;
        backgroundWorker.RunWorkerCompleted += OnWorkerCompleted;

        timer          =  new System.Timers.Timer();
        timer.Elapsed  += OnTimerTick;
        timer.Interval =  250; // Ticks every quarter second
    }

    public CompleteWorkflowSinglePatternSelectionDialogViewModel ParentViewModel { get; }

    public IPatternProjectDataViewModel PatternProjectDataViewModel
    {
        get { return ParentViewModel.PatternProjectDataViewModel; }
    }

    private                double                                                   procent;

    /// <summary>
    /// Fraction of finished steps, normally between 0 and 1 rather than a percentage; the equality
    /// check, like those in the setters below, skips redundant change notifications.
    /// </summary>
    public double Procent
    {
        get { return procent; }
        set
        {
            if (value.Equals(procent))
            {
                return;
            }

            procent = value;
            this.OnPropertyChanged(() => Procent);
        }
    }

    private Dictionary<ISinglePatternDataViewModel, bool> isTechnicProcessingFinishedDictionary { get; } = new();

    private Dictionary<ISinglePatternDataViewModel, bool> isCreateSintralFinishedDictionary { get; } = new();

    private Dictionary<ISinglePatternDataViewModel, bool> isSintralCheckFinishedDictionary { get; } = new();

    public List<ISinglePatternDataViewModel> SinglePatterns { get; set; }

    public ISinglePatternDataViewModel CurrentSinglePatternDataViewModel
    {
        get { return currentSinglePatternDataViewModel; }
        set
        {
            if (Equals(value, currentSinglePatternDataViewModel))
            {
                return;
            }

            currentSinglePatternDataViewModel = value;
            this.OnPropertyChanged(() => CurrentSinglePatternDataViewModel);
        }
    }

    public WorkflowPart CurrentProcess
    {
        get { return currentProcess; }
        set
        {
            if (value == currentProcess)
            {
                return;
            }

            currentProcess = value;
            this.OnPropertyChanged(() => CurrentProcess);
        }
    }

    public int CurrentProgress
    {
        get { return currentProgress; }
        set
        {
            if (value == currentProgress)
            {
                return;
            }

            currentProgress = value;
            this.OnPropertyChanged(() => CurrentProgress);
        }
    }

    public int TotalProgress
    {
        get { return totalProgress; }
        set
        {
            if (value == totalProgress)
            {
                return;
            }

            totalProgress = value;
            this.OnPropertyChanged(() => TotalProgress);
        }
    }

    public bool CancelAction
    {
        get { return cancelAction; }
        set
        {
            if (value == cancelAction)
            {
                return;
            }

            cancelAction = value;
            this.OnPropertyChanged(() => CancelAction);
        }
    }

    /// <summary>
    /// Returns true when the run was not started (a warning was shown or the user declined) and
    /// false once the background work is running; throws ArgumentException when the project has no
    /// pattern collection.
    /// </summary>
    public bool BeginWork()
    {
        if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
        {
            throw new ArgumentException("No PatternCollection for complete workflow dialog");
        }

        // With orders shown, patterns run sorted by order sort index and then by position in the
        // order; otherwise by group sort index and then by position in the group.
        SinglePatterns = ParentViewModel.ShowOrders
            ? ParentViewModel.SelectedSinglePatternDataViewModels
                             .OrderBy(x => x.OrderDataViewModel.SortIndex)
                             .ThenBy(x => x.SortIndexInOrder)
                             .ToList()
            : ParentViewModel.SelectedSinglePatternDataViewModels
                             .OrderBy(x => x.TableItemSinglePatternGroupViewModel.SortIndex)
                             .ThenBy(x => x.SortIndexInGroup)
                             .ToList();

        // Each order is checked once even when several of its patterns are selected.
        List<IOrderDataViewModel> orders = SinglePatterns.Select(itm => itm.OrderDataViewModel).Distinct().ToList();

        bool isSomeAsyncYcViewOpen        = false;
        bool isSomeRecolorSlimStateOpen = false;
        // The loop stops at the first order with an open view and a present recolor state that is
        // out of date or modified, so the warning shown depends on that first order only: within
        // one order out-of-date wins over modified, but a modified state in an earlier order hides
        // an out-of-date one later.
        foreach (var order in orders)
        {
            if (order.IsYcViewOpen && order.RecolorSlimState != null && order.RecolorSlimStateViewModel != null)
            {
                var recolorSlimStateViewModel = order.RecolorSlimStateViewModel;
                if (recolorSlimStateViewModel.IsOutOfDate)
                {
                    isSomeAsyncYcViewOpen = true;
                    break;
                }

                if (recolorSlimStateViewModel.RecolorSlimState.IsModified &&
                    true /* other version: recolorSlimStateViewModel.StateInformation != Data.PatternData.State.RecolorSlimStateInformation.NewState (no such state information here) */)
                {
                    isSomeRecolorSlimStateOpen = true;
                    break;
                }
            }
        }


        // Both warnings abort the run after the user acknowledges them.
        if (isSomeAsyncYcViewOpen)
        {
            string caption = Translation[nameof(Properties.Resources.MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Caption)].ToString();
            PhxMessageBox.Show(Translation[nameof(Properties.Resources.MainWindow_StartTechnicProcessingWithAsyncYcView_MessageBox_Content)].ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            return true;
        }

        if (isSomeRecolorSlimStateOpen)
        {
            string caption = Translation[nameof(Properties.Resources.MainWindow_StartTechnicProcessingWithYcViewOpen_MessageBox_Caption)].ToString();
            PhxMessageBox.Show(Translation[nameof(Properties.Resources.MainWindow_StartTechnicProcessingWithYcViewOpen_MessageBox_Content)].ToString(), caption, MessageBoxButton.OK, MessageBoxImage.Warning);
            return true;
        }

        // Only asked when technic processing is enabled and some pattern's technic state was
        // changed by the user; any answer other than Yes aborts.
        if (SinglePatterns.Any(
            itm =>
            {
                var technicStateViewModel = itm.TechnicStateViewModel;
                return technicStateViewModel != null && technicStateViewModel.IsModifiedByUser &&
                       ParentViewModel.ExecuteTechnicProcessing;
            }))
        {
            string caption = Translation[nameof(Properties.Resources.MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Caption)].ToString();
            MessageBoxResult result = PhxMessageBox.Show(Translation[nameof(Properties.Resources.MainWindow_StartTechnicProcessingWithModifiedTechnicState_MessageBox_Content)].ToString(), caption, MessageBoxButton.YesNo, MessageBoxImage.Warning);

            if (result != MessageBoxResult.Yes)
            {
                return true;
            }
        }

        // Export is not counted: TotalProgress is one step per enabled phase per pattern, e.g.
        // technic processing and Sintral creation on 5 patterns give 2 * 5 = 10.
        int activeProgressSteps = 0;

        if (ParentViewModel.ExecuteCreateSintral)
        {
            activeProgressSteps++;
        }

        if (ParentViewModel.ExecuteSintralCheck)
        {
            activeProgressSteps++;
        }

        if (ParentViewModel.ExecuteTechnicProcessing)
        {
            activeProgressSteps++;
        }

        TotalProgress = activeProgressSteps * SinglePatterns.Count;

        // Dictionary.Add throws on a duplicate key, so each pattern may occur only once in the
        // selection.
        isTechnicProcessingFinishedDictionary.Clear();
        isCreateSintralFinishedDictionary.Clear();
        isSintralCheckFinishedDictionary.Clear();
        foreach (ISinglePatternDataViewModel item in SinglePatterns)
        {
            isTechnicProcessingFinishedDictionary.Add(item, false);
            isCreateSintralFinishedDictionary.Add(item, false);
            isSintralCheckFinishedDictionary.Add(item, false);
        }

        // From here the timer and the worker run concurrently until OnWorkerCompleted stops the
        // timer.
        timer.Start();
        backgroundWorker.RunWorkerAsync();

        return false;
    }

    private void OnTimerTick(object sender, System.Timers.ElapsedEventArgs e)
    {
        UpdateProgressBarEvent();
    }

    private void OnWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        timer.Stop();

        timer.Elapsed                       -= OnTimerTick;
        backgroundWorker.DoWork             -= DoWork;
        backgroundWorker.RunWorkerCompleted -= OnWorkerCompleted;

        // One last refresh so the rows show the final state, since the last timer tick may predate
        // the end of the work.
        UpdateProgressBarEvent();

        // GetBaseException unwraps wrapper exceptions, such as the AggregateException thrown by a
        // blocking Wait, so the innermost message is shown; a failure in any phase ends the whole
        // run here.
        if (e.Error != null)
        {
            PhxMessageBox.Show(e.Error.GetBaseException().Message, string.Empty, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        ParentViewModel.WorkerIsComplete();
    }

    private void UpdateProgressBarEvent()
    {
        // With TotalProgress 10 and CurrentProgress 4 this gives 0.4; with TotalProgress 0 the
        // division is 0.0 / 0.0, which gives NaN.
        Procent = Convert.ToDouble(CurrentProgress) / Convert.ToDouble(TotalProgress);

        // Rows are walked by order or by group to match the list the dialog shows; only rows whose
        // IsChecked is true or null are updated.
        if (ParentViewModel.ShowOrders)
        {
            foreach (var orderViewModel in ParentViewModel.OrderCollection)
            {
                foreach (var singlePatternItemViewModel in orderViewModel.SinglePatternCollection)
                {
                    if (singlePatternItemViewModel.IsChecked != false)
                    {
                        singlePatternItemViewModel.IsCurrentSinglePattern =
                            singlePatternItemViewModel.SinglePatternDataViewModel == CurrentSinglePatternDataViewModel;

                        singlePatternItemViewModel.WorkflowPart = CurrentProcess;

                        // Indexing assumes every checked row's data view model is in
                        // SinglePatterns; a checked row that is not there throws
                        // KeyNotFoundException.
                        singlePatternItemViewModel.IsTechnicComplete =
                            isTechnicProcessingFinishedDictionary[singlePatternItemViewModel.SinglePatternDataViewModel];

                        singlePatternItemViewModel.IsCreateSintralComplete =
                            isCreateSintralFinishedDictionary[singlePatternItemViewModel.SinglePatternDataViewModel];

                        singlePatternItemViewModel.IsSintralCheckComplete =
                            isSintralCheckFinishedDictionary[singlePatternItemViewModel.SinglePatternDataViewModel];
                    }
                }
            }
        }
        else
        {
            foreach (var groupViewModel in ParentViewModel.GroupCollection)
            {
                foreach (var singlePatternItemViewModel in groupViewModel.SinglePatternCollection)
                {
                    if (singlePatternItemViewModel.IsChecked != false)
                    {
                        bool isCurrentViewMode = singlePatternItemViewModel.SinglePatternDataViewModel ==
                                                 CurrentSinglePatternDataViewModel;
                        singlePatternItemViewModel.IsCurrentSinglePattern = isCurrentViewMode;

                        singlePatternItemViewModel.WorkflowPart = CurrentProcess;

                        singlePatternItemViewModel.IsTechnicComplete =
                            isTechnicProcessingFinishedDictionary[singlePatternItemViewModel.SinglePatternDataViewModel];

                        singlePatternItemViewModel.IsCreateSintralComplete =
                            isCreateSintralFinishedDictionary[singlePatternItemViewModel.SinglePatternDataViewModel];

                        singlePatternItemViewModel.IsSintralCheckComplete =
                            isSintralCheckFinishedDictionary[singlePatternItemViewModel.SinglePatternDataViewModel];
                    }
                }
            }
        }
    }

    private void DoWork(object sender, DoWorkEventArgs e)
    {
        ToDo();
    }

    /// <summary>
    /// Phases run strictly one after another over the whole list, and CancelAction is checked after
    /// each finished pattern and between phases, so a cancel takes effect only once the current
    /// blocking call returns.
    /// </summary>
    private void ToDo()
    {
        var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();

        if (ParentViewModel.ExecuteTechnicProcessing)
        {
            foreach (var singlePatternDataViewModel in SinglePatterns)
            {
                CurrentSinglePatternDataViewModel = singlePatternDataViewModel;
                CurrentProcess = WorkflowPart.TechnicProcessing;

                // View changes are marshalled to the UI thread and awaited, so the pattern's
                // expanded and technic views are inactive before processing starts.
                Infrastructure.ThreadingHelper.SyncToUiThreadAndWait(() =>
                {
                    applicationService.ViewManagerService.SetViewsInactive(singlePatternDataViewModel.ExpandedState);
                    applicationService.ViewManagerService.SetViewsInactive(singlePatternDataViewModel.TechnicState);
                });

                try
                {
                    // Blocks this worker thread until the technic process for this pattern ends;
                    // progress counts only if it returns without throwing.
                    applicationService.TechnicService.BeginStartTechnicProcess(singlePatternDataViewModel)
                                      .Wait();

                    isTechnicProcessingFinishedDictionary[singlePatternDataViewModel] = true;

                    CurrentProgress++;
                }
                finally
                {
                    // Runs even when processing throws, so the views are reactivated before the
                    // exception ends the run.
                    Infrastructure.ThreadingHelper.SyncToUiThreadAndWait(() =>
                    {
                        applicationService.ViewManagerService.ReactivateExpandedViews(singlePatternDataViewModel.SinglePattern);
                        applicationService.ViewManagerService.ReactivateTechnicViews(singlePatternDataViewModel.SinglePattern);
                    });
                }

                if (CancelAction)
                {
                    break;
                }
            }
        }

        if (CancelAction)
        {
            return;
        }

        if (ParentViewModel.ExecuteCreateSintral)
        {
            foreach (var singlePatternDataViewModel in SinglePatterns)
            {
                CurrentSinglePatternDataViewModel = singlePatternDataViewModel;
                CurrentProcess = WorkflowPart.CreateSintral;

                // Patterns whose technic state reports an error are skipped but still counted, so
                // CurrentProgress still reaches TotalProgress and their creation flag stays false;
                // the continue also bypasses the CancelAction check for that pattern.
                if (singlePatternDataViewModel.TechnicStateViewModel != null &&
                    singlePatternDataViewModel.TechnicStateViewModel.IsError)
                {
                    CurrentProgress++;
                    continue;
                }

                applicationService.TechnicService.BeginCreateSintral(singlePatternDataViewModel, true)
                                  .Wait();

                isCreateSintralFinishedDictionary[singlePatternDataViewModel] = true;

                CurrentProgress++;

                if (CancelAction)
                {
                    break;
                }
            }
        }

        if (CancelAction)
        {
            return;
        }

        if (ParentViewModel.ExecuteSintralCheck)
        {
            foreach (var singlePatternDataViewModel in SinglePatterns)
            {
                CurrentSinglePatternDataViewModel = singlePatternDataViewModel;
                CurrentProcess = WorkflowPart.SintralCheck;

                // Without a Sintral file there is nothing to check; the pattern is counted and its
                // check flag stays false.
                if (!singlePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist)
                {
                    CurrentProgress++;
                    continue;
                }

                applicationService.TechnicService.StartSintralCheck(singlePatternDataViewModel, true)
                                  .Wait();

                isSintralCheckFinishedDictionary[singlePatternDataViewModel] = true;

                CurrentProgress++;

                if (CancelAction)
                {
                    break;
                }
            }
        }

        // No pattern is current during export or in the final refresh; the cancel returns above
        // leave the last pattern set instead.
        CurrentSinglePatternDataViewModel = null;

        if (CancelAction)
        {
            return;
        }

        // Export runs once over the whole list and has no progress step of its own.
        if (ParentViewModel.ExecuteExport)
        {
            CurrentProcess = WorkflowPart.Export;

            // Only patterns whose knit program has a Sintral file are passed to
            // ExtractAndSaveMachinePrograms, together with the export directory from the dialog.
            var singlePatterns = SinglePatterns.Where(itm => itm.KnitProgram.IsSintralFileExist)
                                               .ToList();

            applicationService.SinglePatternService.ExtractAndSaveMachinePrograms(singlePatterns,
                ParentViewModel.ExportDirectory);
        }
    }
}
