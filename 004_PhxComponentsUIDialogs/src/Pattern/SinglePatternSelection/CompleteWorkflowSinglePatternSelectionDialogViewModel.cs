/*
 * View model for a dialog that selects single patterns and runs a multi-step workflow on them in
 * the background: technic processing, Sintral creation, Sintral check and export. The constructor
 * restores the last options and export directory from InterProcessData. Each workflow flag setter
 * calls UpdateCanExecute, which enables or disables every pattern row, decides whether OK may run
 * and builds the status message. OnOk stores the options, starts a WorkflowWorker and keeps the
 * dialog open; pressing OK again while the worker runs requests cancellation. WorkerIsComplete
 * then sums runtimes, optionally saves the project and resets the busy state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.Dialogs.Common.FolderBrowser;
using Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Environment = System.Environment;

namespace Phx.Components.UI.Dialogs.Pattern.SinglePatternSelection
{
  /// <summary>
  /// Adds workflow options to the base selection view model; the OK command additionally depends on
  /// canExecuteOkCommand, computed in UpdateCanExecute.
  /// </summary>
  public class CompleteWorkflowSinglePatternSelectionDialogViewModel : SinglePatternSelectionDialogViewModel
  {
    #region Private fields
    // the ok button is only active if one of the workflow options is selected.
    private bool canExecuteOkCommand;

    private bool executeCreateSintral;

    private bool executeExport;

    private bool executeSintralCheck;

    private bool executeTechnicProcessing;

    private string statusMessage;

    #endregion


    /// <summary>
    /// Contructor
    /// </summary>
    /// <param name="patternProjectDataViewModel">The current PatternproJectViewModel.</param>
    /// <param name="title">Title of the dialog window.</param>
    /// <param name="isSinglePatternAvailableFunction">Function that returns if the pattern can be changed or not. If not null the pattern can be selected.</param>
    public CompleteWorkflowSinglePatternSelectionDialogViewModel(IPatternProjectDataViewModel patternProjectDataViewModel,
                                                                 string title,
                                                                 Func<ISinglePatternDataViewModel, bool> isSinglePatternAvailableFunction)
      : base(patternProjectDataViewModel, title, isSinglePatternAvailableFunction)
    {
      // Checked first because UpdateCanExecute reads AllSinglePatternCollection from this
      // collection.
      if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
        throw new ArgumentException("No PatternCollection for complete workflow dialog");

      // Assigning through the setters runs UpdateCanExecute for each flag that changes;
      // executeSave is set on the field, since its setter only notifies.
      ExecuteTechnicProcessing = InterProcessData.GetCompleteWorkflowDialogExecuteTechnic();
      ExecuteCreateSintral = InterProcessData.GetCompleteWorkflowDialogExecuteCreateSintral();
      ExecuteSintralCheck = InterProcessData.GetCompleteWorkflowDialogExecuteSintralCheck();
      ExecuteExport = InterProcessData.GetCompleteWorkflowDialogExecuteExport();
      executeSave = InterProcessData.GetCompleteWorkflowDialogExecuteSave();

      ExportDirectory = InterProcessData.GetLastDirectoryForMcPatterns();

      SelectPathCommand = new ActionRibbonCommand(OnSelectPathCommandExecute);

      // Needed because the setters skip UpdateCanExecute when a loaded value equals the default
      // false, so with all flags false the state would otherwise never be computed.
      UpdateCanExecute();
    }

    /// <summary>
    /// Flag set rebuilt by UpdateCanExecute; several reasons can be combined with |=.
    /// </summary>
    public CompleteWorkflowStatus Status { get; set; }

    #region Public indexers and properties

    private TimeSpan? runtime;
    public TimeSpan? Runtime
    {
      get
      {
        return runtime;
      }
      set
      {
        // Equals on the nullable handles null on either side, so clearing to null notifies only
        // once.
        if (Equals(value, runtime))
          return;
        runtime = value;
        OnPropertyChanged(() => Runtime);
      }
    }

    private string exportDirectory;

    public string ExportDirectory
    {
      get
      {
        return exportDirectory;
      }
      set
      {
        if (value == exportDirectory)
          return;
        exportDirectory = value;
        OnAutoPropertyChanged(nameof(ExportDirectory));
      }
    }

    public ActionRibbonCommand SelectPathCommand { get; set; }

    public bool ExecuteExport
    {
      get
      {
        return executeExport;
      }
      set
      {
        if (value == executeExport)
          return;

        executeExport = value;
        // Export also switches the base IsExtract mode to the same value.
        IsExtract = value;

        UpdateCanExecute();

        OnAutoPropertyChanged(nameof(ExecuteExport));
      }
    }

    public string StatusMessage
    {
      get
      {
        return statusMessage;
      }
      set
      {
        if (value == statusMessage)
          return;

        statusMessage = value;
        OnAutoPropertyChanged(nameof(StatusMessage));
      }
    }


    public bool ExecuteTechnicProcessing
    {
      get
      {
        return executeTechnicProcessing;
      }
      set
      {
        if (value == executeTechnicProcessing)
          return;

        executeTechnicProcessing = value;

        UpdateCanExecute();

        OnAutoPropertyChanged(nameof(ExecuteTechnicProcessing));
      }
    }

    public bool ExecuteCreateSintral
    {
      get
      {
        return executeCreateSintral;
      }
      set
      {
        if (value == executeCreateSintral)
          return;

        executeCreateSintral = value;

        UpdateCanExecute();

        OnAutoPropertyChanged(nameof(ExecuteCreateSintral));
      }
    }



    public bool ExecuteSintralCheck
    {
      get
      {
        return executeSintralCheck;
      }
      set
      {
        if (value == executeSintralCheck)
          return;

        executeSintralCheck = value;

        UpdateCanExecute();

        OnAutoPropertyChanged(nameof(ExecuteSintralCheck));
      }
    }

    private bool executeSave;
    public bool ExecuteSave
    {
      get
      {
        return executeSave;
      }
      set
      {
        if (value == executeSave)
          return;

        executeSave = value;

        OnAutoPropertyChanged(nameof(ExecuteSave));
      }
    }

    #endregion

    /// <summary>
    /// Guards UpdateCanExecute against re-entry while it sets IsAllOrdersChecked and the row check
    /// states.
    /// </summary>
    [UsedImplicitly]
    private bool isInUpdate;

    /// <summary>
    /// The OK state is recomputed first, since a selection change can set or clear NoSelection.
    /// </summary>
    public override void IsAllOrdersCheckedPropertyChanged()
    {
      UpdateCanExecute();
      base.IsAllOrdersCheckedPropertyChanged();
    }

    public override void OnClosing(EventArgs eventArgs)
    {
      // Closing during a run only flags the worker to cancel; it does not wait for it to finish.
      if (WorkerIsBusy)
        CancelWorkerAction();

      base.OnClosing(eventArgs);
    }

    /// <summary>
    /// Both branches return false so the dialog stays open: the first press starts the workflow,
    /// and a press while busy requests cancellation.
    /// </summary>
    protected override bool OnOk()
    {
      if (WorkerIsBusy)
      {
        // Abbrechen des Workers
        CancelWorkerAction();
        return false;
      }

      // Daten speichern
      InterProcessData.SetCompleteWorkflowDialogExecuteTechnic(ExecuteTechnicProcessing);
      InterProcessData.SetCompleteWorkflowDialogExecuteCreateSintral(ExecuteCreateSintral);
      InterProcessData.SetCompleteWorkflowDialogExecuteSintralCheck(ExecuteSintralCheck);
      InterProcessData.SetCompleteWorkflowDialogExecuteExport(ExecuteExport);
      InterProcessData.SetCompleteWorkflowDialogExecuteSave(ExecuteSave);

      // Only an existing directory is remembered, so an invalid path does not replace the stored
      // one.
      if (Directory.Exists(ExportDirectory))
        InterProcessData.SetLastDirectoryForMcPatterns(ExportDirectory);

      // Ausführen des Workflows in einem Hintergrundthread
      ClearProgressStatus();

      WorkerIsBusy = true;

      CurrentWorker = new WorkflowWorker(this);
      CurrentWorker.BeginWork();

      // WorkerIsBusy is now true, so the button switches to its cancel text.
      OnPropertyChanged(() => OkButtonText);

      return false; // nicht schließen!
    }

    public void WorkerIsComplete()
    {
      // After a cancellation, the partial progress shown on the rows is cleared.
      if (CurrentWorker.CancelAction)
        ClearProgressStatus();

      if (ExecuteSintralCheck)
      {
        TimeSpan runtimeSum = TimeSpan.Zero;
        // Sums only patterns whose Sintral check is not out of date and skips null runtimes; for
        // example, 12 s and 30 s plus one null give 42 s. A zero sum leaves Runtime at null, as
        // ClearProgressStatus set it before the run.
        foreach (var singlePatternDataViewModel in SelectedSinglePatternDataViewModels.Where(x => !x.KnitProgramDataViewModel.IsKnitProgramSintralCheckOutOfDate))
        {
          if (singlePatternDataViewModel.Runtime != null)
            runtimeSum = runtimeSum + singlePatternDataViewModel.Runtime.Value;
        }
        if(runtimeSum.TotalSeconds > 0)
          Runtime = runtimeSum;
      }

      if (!CurrentWorker.CancelAction)
      {
        // The automatic save is done only if 
        // 1. the dialog was not canceled and 
        // 2. user has selected 'Automatically save project' (framework 2.6.1607, technical story 35990^)
        if (ExecuteSave)
        {
          var applicationService = DependencyInjectionFactory.GetInstance<IApplicationService>();
          applicationService.ProjectService.SaveFile(this.PatternProjectDataViewModel);
          StatusMessage = Translation["AutomaticSaveProjectNotification"].ToString();
        }
      }
      // Resetting both cancel flags and dropping the worker returns the button to its start text
      // and enabled state.
      CancelAction = false;
      WorkerIsBusy = false;
      CurrentWorker = null;

      OnPropertyChanged(() => OkButtonText);
      OnPropertyChanged(() => IsOkButtonEnabled);
    }

    protected override bool OnOkCommandCanExecute(object obj)
    {
      // OK needs both the base conditions and the workflow-specific result of UpdateCanExecute.
      return base.OnOkCommandCanExecute(obj) && canExecuteOkCommand;
    }

    private void CancelWorkerAction()
    {
      // The flag is set on this view model and on the worker, so IsOkButtonEnabled stays false
      // until WorkerIsComplete resets them.
      CancelAction = true;
      CurrentWorker.CancelAction = true;

      OnPropertyChanged(() => IsOkButtonEnabled);
    }

    private void OnSelectPathCommandExecute()
    {
      var folderBrowser = DependencyInjectionFactory.GetInstance<IFolderBrowserDialog>();

      // On any result other than Ok, the directory stays unchanged.
      if (folderBrowser.ShowDialog(IntPtr.Zero) == DialogExitState.Ok)
      {
        ExportDirectory = folderBrowser.SelectedFolder;
      }
    }

    private void UpdateCanExecute()
    {
      if (isInUpdate)
        return;

      isInUpdate = true;

      if (PatternProjectDataViewModel.PatternCollectionViewModel == null)
        return;

      // The previous OK state and status are kept to detect a change from blocked to allowed
      // further down.
      var oldStatus = canExecuteOkCommand;

      var oldStatusMessage = Status;
      StatusMessage = string.Empty;
      Status = CompleteWorkflowStatus.NoError;

      canExecuteOkCommand = true;

      // With no workflow step chosen, OK is blocked, and every row starts disabled because each
      // row copies canExecuteOkCommand below.
      if (!ExecuteTechnicProcessing && //verarbeitung (der technischer daten) start
        !ExecuteCreateSintral && //Sintraldaten neu anlegen prüfen
        !ExecuteSintralCheck && //Sintraldaten überprüfen
        !ExecuteExport) //Sintraldaten exportieren
      {
        canExecuteOkCommand = false;
        Status = CompleteWorkflowStatus.NoAction;
      }

      // Im Dialog angezeigte Muster
      var patterns = PatternProjectDataViewModel.PatternCollectionViewModel.AllSinglePatternCollection;
      var validPatternDictionary = new Dictionary<ISinglePatternDataViewModel, bool>();      

      foreach (var singlePatternDataViewModel in patterns)
      {
        // Each pattern starts with the overall result and can only be turned off by the two rules
        // that follow.
        validPatternDictionary[singlePatternDataViewModel] = canExecuteOkCommand;

        // Rule 1: creating Sintral data without technic processing needs existing technic data on
        // the pattern.
        if (!ExecuteTechnicProcessing && /*Fall 1*/ //verarbeitung (der technischer daten) start nicht
          !singlePatternDataViewModel.HasTechnicState && /*Fall 1*/ //Keine technikdaten vorhanden
          ExecuteCreateSintral /*Fall 1*/ ) //Sintraldaten neu anlegen
        {
          //=>ungültig; alle Muster anzeigen
          validPatternDictionary[singlePatternDataViewModel] = false;
        }
        // Rule 2: without Sintral creation, a check or export needs an existing Sintral file; for
        // example, check on, create off and no file leaves the pattern disabled.
        if (!ExecuteCreateSintral && /*Fall 2*/ //Sintraldaten neu anlegen aus
          !singlePatternDataViewModel.KnitProgramDataViewModel.IsSintralFileExist) //keine SNT vorhanden
        {
          //=>gültig; nur Muster mit SNT anzeigen
          if ((ExecuteSintralCheck || ExecuteExport)) //Fall 2 Überprüfen (Fall 2b Export)
            validPatternDictionary[singlePatternDataViewModel] = false; //ungültig 
        }
      }

      // Rows in both the order and group views are updated, and a disabled row is also unchecked
      // so it cannot stay selected. A row whose pattern is missing from AllSinglePatternCollection
      // would throw KeyNotFoundException at the indexer.
      foreach (var orderItem in OrderCollection)
      {
        foreach (var singlePatternItem in orderItem.SinglePatternCollection)
        {
          singlePatternItem.IsEnable = validPatternDictionary[singlePatternItem.SinglePatternDataViewModel];
          if (!singlePatternItem.IsEnable)
            singlePatternItem.SetIsChecked(false);
        }
      }
      foreach (var groupItem in GroupCollection)
      {
        foreach (var singlePatternItem in groupItem.SinglePatternCollection)
        {
          singlePatternItem.IsEnable = validPatternDictionary[singlePatternItem.SinglePatternDataViewModel];
          if (!singlePatternItem.IsEnable)
            singlePatternItem.SetIsChecked(false);
        }
      }

      // If no pattern is usable, OK is blocked; this also holds for an empty collection. The
      // reasons combine as flags, for example create plus export gives NoTechnicState | NoSintral.
      if (validPatternDictionary.All(itm => !itm.Value)) 
      {
        //Alle Muster von der Auswahl deaktiviert => ein Fehler hat verhindert, dass der WF ausgeführt werden kann

        canExecuteOkCommand = false;
        if (ExecuteCreateSintral) 
        {
          //möglicher/häufigster Grund: die Mussternummer übergibt keine technischen Daten
          Status = CompleteWorkflowStatus.NoTechnicState;
        }
        if (ExecuteSintralCheck || ExecuteExport)
        {
          Status |= CompleteWorkflowStatus.NoSintral;
        }
      }

      // Automatisch alle Muster wählen, sobald das erste gültige Muster hinzukommt 
      if ((!oldStatus)
        && (canExecuteOkCommand)) 
      {
        // When OK turns from blocked to allowed after a NoAction, NoTechnicState or NoSintral
        // state, all orders are selected automatically.
        if ((oldStatusMessage.HasFlag(CompleteWorkflowStatus.NoTechnicState))//von [-] technisch ODER
          || (oldStatusMessage.HasFlag(CompleteWorkflowStatus.NoSintral)) //von [-] Sintral ODER
          || (oldStatusMessage.HasFlag(CompleteWorkflowStatus.NoAction))) //von [-] Vorgang
        {
          IsAllOrdersChecked = true;
        }
      }

      // NoSelection is reported only when no other problem is set; IsAllOrdersChecked false blocks
      // OK, while null is accepted.
      if (Status == CompleteWorkflowStatus.NoError)
      {
        if (IsAllOrdersChecked != null && !IsAllOrdersChecked.Value)
        {
          Status = CompleteWorkflowStatus.NoSelection;
          canExecuteOkCommand = false;
        }
      }


      // NoAction and NoTechnicState replace the text, NoSintral is appended on a new line, and
      // NoSelection replaces everything before it.
      if (Status.HasFlag(CompleteWorkflowStatus.NoAction))
      {
        //Fall: 0
        StatusMessage = Translation["CompleteWorkflow_StatusMessage_Nothing"].ToString();
      }
      if (Status.HasFlag(CompleteWorkflowStatus.NoTechnicState))
      {
        //Fall: 1
        StatusMessage = Translation["CompleteWorkflow_StatusMessage_NoTechnicState"].ToString();
      }

      if (Status.HasFlag(CompleteWorkflowStatus.NoSintral))
      {
        //Fall: 2
        if (!string.IsNullOrEmpty(StatusMessage))
          StatusMessage += Environment.NewLine;
        StatusMessage += Translation["CompleteWorkflow_StatusMessage_NoSintral"].ToString();
      }
      
      if (Status.HasFlag(CompleteWorkflowStatus.NoSelection))
      {
        //Fall: 3
        StatusMessage = Translation["CompleteWorkflow_StatusMessage_NothingSelected"].ToString();
      }
      

      isInUpdate = false;
    }

    /// <summary>
    /// Clears the per-row progress in both views and resets Runtime, so each run starts without old
    /// results.
    /// </summary>
    [SuppressMessage("ReSharper", "AssignNullToNotNullAttribute")]
    private void ClearProgressStatus()
    {
      foreach (var orderItem in OrderCollection)
      {
        foreach (var singlePatternItem in orderItem.SinglePatternCollection)
        {
          singlePatternItem.ClearProcessStatus();
        }
      }
      foreach (var groupItem in GroupCollection)
      {
        foreach (var singlePatternItem in groupItem.SinglePatternCollection)
        {
          singlePatternItem.ClearProcessStatus();
        }
      }
      Runtime = null;
    }

    #region Worker
    private bool workerIsBusy;

    public bool WorkerIsBusy
    {
      get
      {
        return workerIsBusy;
      }
      set
      {
        if (value == workerIsBusy)
          return;

        workerIsBusy = value;
        OnPropertyChanged(() => WorkerIsBusy);
      }
    }


    public WorkflowWorker CurrentWorker
    {
      get
      {
        return currentWorker;
      }
      set
      {
        if (Equals(value, currentWorker))
          return;

        currentWorker = value;
        OnPropertyChanged(() => CurrentWorker);
      }
    }

    public bool IsOkButtonEnabled
    {
      get
      {
        // False only while a run is active and cancellation has already been requested.
        return WorkerIsBusy == false || CurrentWorker.CancelAction == false;
      }
    }

    private bool cancelAction;
    private WorkflowWorker currentWorker;

    public bool CancelAction
    {
      get
      {
        return cancelAction;
      }
      set
      {
        if (value == cancelAction)
          return;

        cancelAction = value;
        OnPropertyChanged(() => CancelAction);
      }
    }

    /// <summary>
    /// One button both starts the workflow and, while it runs, requests cancellation, matching the
    /// two branches of OnOk.
    /// </summary>
    public string OkButtonText
    {
      get
      {
        if (WorkerIsBusy)
          return Translation["ProgressBar_RequestCancel"].ToString();

        return Translation["CompleteWorkflow_StartAction"].ToString();
      }
    }
    #endregion
  }
}
