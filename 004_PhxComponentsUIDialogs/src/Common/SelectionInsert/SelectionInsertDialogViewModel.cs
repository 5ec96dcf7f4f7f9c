/*
 * Drives a dialog that inserts or duplicates the current selection of the active pattern state in
 * one of four directions, as whole rows, whole needle columns or a free needle area. It follows
 * the active document view's state data. Whenever that state, its selection or the global drawing
 * attributes change, it runs three steps in order: it sorts the selection into an InsertModeRange,
 * it works out how many columns an insert would add, and it checks that count against needle
 * limits and KW-layer rules. The Up, Down, Left and Right commands are enabled from those results.
 * When run, each command sets Direction and calls OnExecuteInsert, which picks the IStateSelection
 * service call that fits the range and mode. Mode, count and the two checkbox values are loaded
 * from inter-process XML settings at construction and saved again in Cleanup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Xml.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.Native.Drawing;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.ActiveDocumentWindowTitleControl;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.SelectionInsert
{
  [HelpTopic(HelpTopicId.Dialog_Insert_Selection)]
  public class SelectionInsertDialogViewModel : DialogViewModelBase
  {
    #region Fields

    /// <summary>
    /// Root element name of the stored settings XML. SaveSettings writes it through nameof, and
    /// LoadSettings matches the stored name against it without regard to case.
    /// </summary>
    private enum ElementName
    {
      SelectionInsert
    }

    /// <summary>
    /// Attribute names of the settings XML. Member names must match the stored attribute names
    /// exactly, because loading uses a case-sensitive Enum.TryParse and skips any attribute it
    /// cannot parse.
    /// </summary>
    private enum Properties
    {
      Mode,
      Count,
      IsCopyControlData,
      IsProcessingPerRowColumn
    }

    /// <summary>
    /// Resolved when the field is initialized, so it already exists when the constructor body
    /// subscribes to its DrawingAttributes.Changed event.
    /// </summary>
    private readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

    /// <summary>
    /// The document view whose state is tracked. Update compares against it by reference, so only a
    /// different view object replaces CurrentActiveState.
    /// </summary>
    private IDocumentWindowDrawingViewViewModelBase currentActiveDocumentWindowDrawingViewViewModelBase;
    private IStateDataBase currentActiveState;
    /// <summary>
    /// Repetition count passed to every insert, duplicate and max-needle check call, and used as a
    /// factor in RealInsertColumnsCount.
    /// </summary>
    private int count = 1;
    /// <summary>
    /// IsCountValid checks this value against the 1..9999 range; the count the insert calls receive
    /// is held separately in count.
    /// </summary>
    private int directCount = 1;
    private InsertModeRange insertModeRange = InsertModeRange.NeedleArea;
    private bool isCopyControlData;
    /// <summary>
    /// Overall validity that UpdateValidFlag sets. The two flags below only gate the Left and Right
    /// commands.
    /// </summary>
    private bool isValid = true;
    private bool isValidLeft = true;
    private bool isValidRight = true;
    private string errorText = string.Empty;
    /// <summary>
    /// Until a value is set or loaded from settings, this holds the enum's default value.
    /// OnExecuteInsert accepts only InsertDrawingAttributes and Duplicate and throws for any other
    /// mode.
    /// </summary>
    private InsertModeKind mode /* other version: = InsertModeKind.Swap */;
    private string title;
    private bool isProcessingPerRowColumn;
    private string textProcessingPerRowColumn;
    /// <summary>
    /// Number of columns an insert would add: 0 for None or NeedleArea, -1 for Row or for a drawing
    /// attribute whose width or layer is rejected, otherwise the computed column total.
    /// UpdateValidFlag treats a negative value in Column range as a max-needle error.
    /// </summary>
    private int realInsertColumnsCount = 1;
    /// <summary>
    /// Selection classification flags, recalculated from scratch by
    /// UpdateOnSelectionOrStateChanged.
    /// </summary>
    private bool isSelectionInNeedleArea;
    private bool isColumnSelected;
    private bool isRowSelected;
    /// <summary>
    /// True only for KW design, technic or pattern element states. In that case columns are handled
    /// as KW needle pairs and not one by one.
    /// </summary>
    private bool isStateWithAlternatingKwLayersInColumns;

    /// <summary>
    /// One entry per column, true when that column is selected in every row. It is filled only
    /// while a state is present.
    /// </summary>
    private bool[] selectedColumnInfo;
    #endregion

    #region Construction

    /// <summary>
    /// If a drawing view is active, Update assigns CurrentActiveState, and that setter runs the
    /// three update steps. Otherwise the steps run directly against a null state, which gives range
    /// None, a column count of 0 and isValid false.
    /// </summary>
    public SelectionInsertDialogViewModel()
    {
      globalStatus.DrawingAttributes.Changed += DrawingAttributes_Changed;
      UpCommand = new ActionCommand(OnUpCommandExecute, OnUpCommandCanExecute);
      DownCommand = new ActionCommand(OnDownCommandExecute, OnDownCommandCanExecute);
      LeftCommand = new ActionCommand(OnLeftCommandExecute, OnLeftCommandCanExecute);
      RightCommand = new ActionCommand(OnRightCommandExecute, OnRightCommandCanExecute);

      // The commands are already created at this point, so any CanExecute query raised by the
      // updates below finds them in place.
      var activeView = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView();

      if (activeView is IDocumentWindowDrawingViewViewModelBase activeDocumentView)
      {
        Update(activeDocumentView);
      }
      else
      {
        UpdateOnSelectionOrStateChanged();
        UpdateRealInsertColumnsCount();
        UpdateValidFlag();
      }

      ActiveDocumentWindowTitleControlViewModel = new ActiveDocumentWindowTitleControlViewModel { CurrentDocumentViewModelBase = activeView };
      // Runs last, so the stored Mode, Count and checkbox values go through their setters and
      // recompute the column count and validity against the state that is already loaded.
      LoadSettings();
    }

    #endregion
    #region Properties

    public ActiveDocumentWindowTitleControlViewModel ActiveDocumentWindowTitleControlViewModel { get; }

    /// <summary>
    /// The setter recomputes RealInsertColumnsCount before validity because the column check adds
    /// that count to the state's needle total. The value itself is not range-checked here.
    /// </summary>
    public int Count
    {
      get => count;
      set
      {
        if (count != value)
        {
          count = value;
          UpdateRealInsertColumnsCount();
          UpdateValidFlag();
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A derived value with a public setter. It is written only from UpdateRealInsertColumnsCount.
    /// </summary>
    public int RealInsertColumnsCount
    {
      get => realInsertColumnsCount;
      set
      {
        if (realInsertColumnsCount != value)
        {
          realInsertColumnsCount = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// Only signals IsValid, since IsCountValid reads this value. Changing it does not recompute
    /// the column count or run UpdateValidFlag.
    /// </summary>
    public int DirectCount
    {
      get => directCount;
      set
      {
        if (directCount != value)
        {
          directCount = value;
          OnAutoPropertyChanged();
          OnPropertyChanged(() => IsValid);
        }
      }
    }

    public int MinimumCount => 1;
    public int MaximumCount => 9999;

    /// <summary>
    /// The setter only raises its own change. The callers of UpdateOnSelectionOrStateChanged run
    /// the column count and validity steps afterwards, and that method itself raises the dependent
    /// computed properties.
    /// </summary>
    public InsertModeRange InsertModeRange
    {
      get => insertModeRange;
      set
      {
        if (insertModeRange != value)
        {
          insertModeRange = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// For example, 0 or 10000 make this false and so disable every command that checks IsValid.
    /// </summary>
    public bool IsCountValid => DirectCount >= MinimumCount && DirectCount <= MaximumCount;

    public bool IsValid => isValid && IsCountValid;

    /// <summary>
    /// Moves the Changed subscription from the old state to the new one, then runs classification,
    /// column count and validity in that order. Each step reads the result of the one before it.
    /// Assigning the same instance again does nothing.
    /// </summary>
    public IStateDataBase CurrentActiveState
    {
      get => currentActiveState;
      set
      {
        if (!ReferenceEquals(currentActiveState, value))
        {
          if (currentActiveState != null)
          {
            currentActiveState.Changed -= CurrentActiveStateOnChanged;
          }

          currentActiveState = value;

          if (currentActiveState != null)
          {
            currentActiveState.Changed += CurrentActiveStateOnChanged;
          }

          UpdateOnSelectionOrStateChanged();
          UpdateRealInsertColumnsCount();
          UpdateValidFlag();
        }
      }
    }

    /// <summary>
    /// Set by each command handler just before OnExecuteInsert reads it.
    /// </summary>
    public Direction Direction { get; set; }
    public ActionCommand DownCommand { get; set; }

    public string ErrorText
    {
      get => errorText;
      set
      {
        if (errorText != value)
        {
          errorText = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public bool IsCopyControlData
    {
      get => isCopyControlData;
      set
      {
        if (isCopyControlData != value)
        {
          isCopyControlData = value;
          OnAutoPropertyChanged();
        }
      }
    }

    /// <summary>
    /// A computed property, so the Mode setter and UpdateOnSelectionOrStateChanged raise its change
    /// explicitly.
    /// </summary>
    public bool IsDuplicateRows => Mode == InsertModeKind.Duplicate && insertModeRange == InsertModeRange.Row;

    /// <summary>
    /// OnExecuteInsert passes the inverse of this value to the services as isSinglesColumnsDesired.
    /// In Column range with InsertDrawingAttributes, it multiplies the column count by the number
    /// of selected columns or KW pairs.
    /// </summary>
    public bool IsProcessingPerRowColumn
    {
      get => isProcessingPerRowColumn;
      set
      {
        if (isProcessingPerRowColumn != value)
        {
          isProcessingPerRowColumn = value;
          UpdateRealInsertColumnsCount();
          UpdateValidFlag();
          OnAutoPropertyChanged();
        }
      }
    }

    public bool IsEnabledProcessingPerRowColumn => insertModeRange == InsertModeRange.Column ||
      insertModeRange == InsertModeRange.Row;

    public string TextProcessingPerRowColumn
    {
      get => textProcessingPerRowColumn;
      set
      {
        if (textProcessingPerRowColumn != value)
        {
          textProcessingPerRowColumn = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public ActionCommand LeftCommand { get; set; }

    /// <summary>
    /// Both insert branches and the validity rules depend on the mode, so a change recomputes the
    /// column count and validity and raises IsDuplicateRows.
    /// </summary>
    public InsertModeKind Mode
    {
      get => mode;
      set
      {
        if (mode != value)
        {
          mode = value;
          OnAutoPropertyChanged();
          UpdateRealInsertColumnsCount();
          UpdateValidFlag();
          OnPropertyChanged(() => IsDuplicateRows);
        }
      }
    }

    public ActionCommand RightCommand { get; set; }

    public string Title
    {
      get => title;
      set
      {
        if (title != value)
        {
          title = value;
          OnAutoPropertyChanged();
        }
      }
    }

    public ActionCommand UpCommand { get; set; }
    #endregion

    #region Methods

    /// <summary>
    /// Saves the settings before base cleanup, then unsubscribes from the global drawing attributes
    /// and the current state. After that, neither source keeps calling back into this dialog.
    /// </summary>
    public override void Cleanup()
    {
      SaveSettings();
      base.Cleanup();

      globalStatus.DrawingAttributes.Changed -= DrawingAttributes_Changed;

      if (currentActiveState != null)
      {
        currentActiveState.Changed -= CurrentActiveStateOnChanged;
      }
    }

    /// <summary>
    /// Title and checkbox text come from the translation table, so they are read again for the new
    /// language.
    /// </summary>
    public override void OnLanguageChanged()
    {
      UpdateText();
      base.OnLanguageChanged();
    }

    /// <summary>
    /// A document view that is not a drawing view turns into null here, and Update then clears
    /// CurrentActiveState. The title control still receives the view as it was passed in.
    /// </summary>
    internal void OnDocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel)
    {
      var dv = newDocumentWindowBaseViewModel as IDocumentWindowDrawingViewViewModelBase;
      Update(dv);
      ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase = newDocumentWindowBaseViewModel;
    }

    /// <summary>
    /// OK closes the dialog without inserting anything. Inserts happen only through the direction
    /// commands.
    /// </summary>
    protected override bool OnOk()
    {
      return true;
    }

    /// <summary>
    /// The explicit cast requires any drawing view passed here to also be a state-data view. A null
    /// view gives a null state through the null-conditional access.
    /// </summary>
    private void Update(IDocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModelBase)
    {
      if (!ReferenceEquals(currentActiveDocumentWindowDrawingViewViewModelBase, documentWindowDrawingViewViewModelBase))
      {
        currentActiveDocumentWindowDrawingViewViewModelBase = documentWindowDrawingViewViewModelBase;
        CurrentActiveState = ((IDocumentWindowStateDataViewModelBase)currentActiveDocumentWindowDrawingViewViewModelBase)?.StateData;
      }
    }

    /// <summary>
    /// Any change to the state, including selection changes, runs the same three steps as assigning
    /// a new state.
    /// </summary>
    private void CurrentActiveStateOnChanged(object sender, EventArgs<StateDataChangedMessage> e)
    {
      UpdateOnSelectionOrStateChanged();
      UpdateRealInsertColumnsCount();
      UpdateValidFlag();
    }

    /// <summary>
    /// Drawing attributes do not change the selection, so only the column count and validity are
    /// recomputed. For example, picking a pattern element of another width changes the columns an
    /// insert would add.
    /// </summary>
    private void DrawingAttributes_Changed(object sender, EventArgs<DrawingAttributeKind> e)
    {
      UpdateRealInsertColumnsCount();
      UpdateValidFlag();
    }

    /// <summary>
    /// Module states skip the IsValid check and allow Down only in Row range. Other states need
    /// IsValid and either NeedleArea or Row range. OnUpCommandCanExecute uses the same rule.
    /// </summary>
    private bool OnDownCommandCanExecute(object obj)
    {
      if (currentActiveState is IModuleStateData)
      {
        return insertModeRange == InsertModeRange.Row;
      }

      if (!IsValid)
      {
        return false;
      }

      return insertModeRange == InsertModeRange.NeedleArea || insertModeRange == InsertModeRange.Row;
    }

    private void OnDownCommandExecute()
    {
      Direction = Direction.Down;
      OnExecuteInsert();
    }

    /// <summary>
    /// Sends the insert to the IStateSelection service call that fits the range (needle area, rows,
    /// KW pairs or single columns) and the mode. It shows a wait cursor during the call and
    /// collects the service's error messages afterwards.
    /// </summary>
    private void OnExecuteInsert()
    {
      if (CurrentActiveState == null)
      {
        return;
      }

      // Clears the message left by an earlier run before any step that might set a new one.
      currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(string.Empty);
      var dataContract = (IDataContract)CurrentActiveState;
      // Registers the state as the transaction manager's active data contract before any service
      // call. The cast requires the state to implement IDataContract.
      DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = dataContract;
      var direction = Direction;
      var insertMode = default(InsertMode) /* other version: InsertMode.Swap */;

      // Maps the dialog mode to the service mode. Any mode other than these two throws.
      switch (Mode)
      {
        case InsertModeKind.InsertDrawingAttributes:
          insertMode = InsertMode.InsertDrawingAttributes;
          break;

        case InsertModeKind.Duplicate:
          insertMode = InsertMode.Duplicate;
          break;

        // other version: case InsertModeKind.Swap:
        //   break;

        default:
          throw new ArgumentOutOfRangeException();
      }

      var stateSelection = DependencyInjectionFactory.GetInstance<IStateSelection>();
      var oldCursor = System.Windows.Input.Mouse.OverrideCursor;
      // Every early return below resets the cursor to the value saved here, and so does the normal
      // path at the end.
      System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
      var stopwatch = Stopwatch.StartNew();
      // The checkbox is inverted here: when processing per row or column is off, the services are
      // asked for single columns.
      var isSinglesColumnsDesired = !IsProcessingPerRowColumn;
      // Every service call in this run uses the view's transaction group id.
      var transactionGuid = currentActiveDocumentWindowDrawingViewViewModelBase.TransactionGroupId;

      if (insertModeRange == InsertModeRange.NeedleArea)
      {
        // Colour and module arrangement states pass rows through their own state filters,
        // initialized with false. Other states pass their raw Rows.
        if (CurrentActiveState is IColorArrangementStateData colorArrangement)
        {
          var colorArrangementStateFilter = DependencyInjectionFactory.GetInstance<IColorArrangementStateFilter>();
          colorArrangementStateFilter.Init(colorArrangement, false);
          stateSelection.InsertSelection(colorArrangementStateFilter.GetFilteredRows(), true, transactionGuid, insertMode, direction, Count);
        }
        else if (CurrentActiveState is IModuleArrangementStateData moduleArrangement)
        {
          var moduleArrangementStateFilter = DependencyInjectionFactory.GetInstance<IModuleArrangementStateFilter>();
          moduleArrangementStateFilter.Init(moduleArrangement, false);
          stateSelection.InsertSelection(moduleArrangementStateFilter.GetFilteredRows(), true, transactionGuid, insertMode, direction, Count);
        }
        else
        {
          stateSelection.InsertSelection(CurrentActiveState.Rows, true, transactionGuid, insertMode, direction, Count);
        }
      }
      else if (insertModeRange == InsertModeRange.Row)
      {
        // In a module view with technic rows hidden, a row insert is refused. The error is shown,
        // technic rows are switched on, the cursor is restored and the method returns, so the user
        // must run the command again.
        if (currentActiveDocumentWindowDrawingViewViewModelBase is IDocumentWindowModuleViewViewModel dmv && !dmv.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows)
        {
          dmv.SetErrorMessage(TranslationManager.Translation["RasterView_ErrorMessage_InsertRowOnlyAtVisibleTechicRows"].ToString());
          dmv.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.ShowTechnicRows = true;
          System.Windows.Input.Mouse.OverrideCursor = oldCursor;
          return;
        }

        IReadOnlyList<IRowData> rowList;
        // If the view has a needle execution area filter, only the rows it lets through are passed
        // on.
        if (currentActiveDocumentWindowDrawingViewViewModelBase.NeedleExecutionAreaFilter != null)
        {
          rowList = currentActiveDocumentWindowDrawingViewViewModelBase.NeedleExecutionAreaFilter.GetFilteredRows();
        }
        else
        {
          rowList = CurrentActiveState.Rows;
        }

        // Up inserts or duplicates relative to the top (true); Down passes false.
        if (insertMode == InsertMode.Duplicate)
        {
          stateSelection.DuplicateRowSelection(rowList, true, transactionGuid,
            direction == Direction.Up, IsCopyControlData, Count, isSinglesColumnsDesired);
        }
        else
        {
          // Only module views supply this flag; every other view passes false.
          var isDetermineControlDataToDesignRow = (currentActiveDocumentWindowDrawingViewViewModelBase as IDocumentWindowModuleViewViewModel)?.IsDetermineControlDataToDesignRow ?? false;
          stateSelection.InsertRowSelection(rowList, true, transactionGuid, insertMode,
            direction == Direction.Up, Count, isSinglesColumnsDesired, isDetermineControlDataToDesignRow);
        }
      }
      else if (insertModeRange == InsertModeRange.Column)
      {
        // The racking flag defaults to false when the view or its raster options are missing.
        var isShowRacking = false;
        var documentWindowDrawingViewViewModelBase = currentActiveDocumentWindowDrawingViewViewModelBase;
        if (documentWindowDrawingViewViewModelBase != null &&
            (documentWindowDrawingViewViewModelBase).VmfRasterViewOptionsBaseViewModel != null)
        {
          isShowRacking = (documentWindowDrawingViewViewModelBase).VmfRasterViewOptionsBaseViewModel.ShowRacking;
        }

        // KW states work on needle pairs. They are refused while a design state's filter has the
        // folded or collapsed bit set.
        if (isStateWithAlternatingKwLayersInColumns)
        {
          if (CurrentActiveState is IDesignStateData designStateData && designStateData.DesignFilterState != null &&
              (designStateData.DesignFilterState.DesignFilterStateKind & (DesignFilterStateKind.IsFolded | DesignFilterStateKind.IsCollapsed)) != 0)
          {
            var message = Translation["RasterView_Error_Message_NoSizeChangeWhenFoldedInOrCollapsed"].ToString();
            currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(message);
            System.Windows.Input.Mouse.OverrideCursor = oldCursor;
            return;
          }

          if (insertMode == InsertMode.Duplicate)
          {
            // Duplicating needs complete KW needle pairs. If the selection is incomplete, it is
            // extended with Guid.Empty as the transaction and a message says whether that worked.
            // Nothing is duplicated in this run either way.
            if (!stateSelection.CheckSelectionForCompleteKwNeedlePairs(CurrentActiveState))
            {
              var isExtended = stateSelection.ExtendColumnSelectionsForKwNeedlePairs(CurrentActiveState, Guid.Empty);
              if (isExtended)
              {
                var message = Translation["SymbolView_ContextMenu_NeedleBarDuplicateSelectionKwNeedlePair_ErrorMessage_SelectionWasExtended"].ToString();
                currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(message);
              }
              else
              {
                var message = Translation["SymbolView_ContextMenu_NeedleBarDuplicateSelectionKwNeedlePair_ErrorMessage_CannotExtendSelection"].ToString();
                currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(message);
              }
            }
            else
            {
              // Right passes true and Left passes false as the side flag. The single-column calls
              // below follow the same rule.
              stateSelection.DuplicateKwNeedlePairSelection(CurrentActiveState.Rows, true, transactionGuid,
                direction == Direction.Right, isShowRacking, Count, isSinglesColumnsDesired);
            }
          }
          else
          {
            stateSelection.InsertKwNeedlePairSelection(CurrentActiveState.Rows, true, transactionGuid, insertMode,
              direction == Direction.Right, isShowRacking, Count, isSinglesColumnsDesired);
          }
        }
        else
        {
          // The single-column calls report failure through their return value, and a failure shows
          // the fixed message below.
          bool succeeded = true;
          if (insertMode == InsertMode.Duplicate)
          {
            succeeded = stateSelection.DuplicateNeedleSelection(CurrentActiveState.Rows, true, transactionGuid,
              direction == Direction.Right, isShowRacking, Count, isSinglesColumnsDesired);
          }
          else
          {
            succeeded = stateSelection.InsertNeedleSelection(CurrentActiveState.Rows, true, transactionGuid, insertMode,
              direction == Direction.Right, isShowRacking, Count, isSinglesColumnsDesired);
          }

          // Special handling for Offset-States
          if (!succeeded)
          {
            currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage("Es können keine Spalten im Versatzbereich eingefügt werden.");
          }
        }
      }

      System.Windows.Input.Mouse.OverrideCursor = oldCursor;
      stopwatch.Stop();

      // Joins the service's messages one per line and trims the trailing line break, so the view
      // gets one block of text.
      if (stateSelection.ErrorMessages.Any())
      {
        var sb = new StringBuilder();
        foreach (var errorMessage in stateSelection.ErrorMessages)
        {
          sb.AppendLine(errorMessage.TranslatedMessage);
        }

        currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(sb.ToString().TrimEnd('\n', '\r'));
      }

      // Only when the service reported no message is the base layer made visible. That applies
      // only if the title control's current document is a design view.
      if (!stateSelection.ErrorMessages.Any())
      {
        var documentWindowDesignViewViewModel = ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase as IDocumentWindowDesignViewViewModel;
        documentWindowDesignViewViewModel?.SetBaseLayerVisible();
      }
    }

    /// <summary>
    /// Left needs IsValid plus isValidLeft, which the max-needle checks in UpdateValidFlag can
    /// clear alone. The range must be NeedleArea or Column. OnRightCommandCanExecute mirrors this
    /// with isValidRight.
    /// </summary>
    private bool OnLeftCommandCanExecute(object obj)
    {
      if (!IsValid || !isValidLeft)
      {
        return false;
      }

      return insertModeRange == InsertModeRange.NeedleArea || insertModeRange == InsertModeRange.Column;
    }

    private void OnLeftCommandExecute()
    {
      Direction = Direction.Left;
      OnExecuteInsert();
    }

    private bool OnRightCommandCanExecute(object obj)
    {
      if (!IsValid || !isValidRight)
      {
        return false;
      }

      return insertModeRange == InsertModeRange.NeedleArea || insertModeRange == InsertModeRange.Column;
    }

    private void OnRightCommandExecute()
    {
      Direction = Direction.Right;
      OnExecuteInsert();
    }

    private bool OnUpCommandCanExecute(object obj)
    {
      if (currentActiveState is IModuleStateData)
      {
        return insertModeRange == InsertModeRange.Row;
      }

      if (!IsValid)
      {
        return false;
      }

      return insertModeRange == InsertModeRange.NeedleArea || insertModeRange == InsertModeRange.Row;
    }

    /// <summary>
    /// On KW states only Row or Column range is accepted; UpdateValidFlag marks NeedleArea and None
    /// invalid there.
    /// </summary>
    private bool HasValidInsertModeRangeForKw => insertModeRange == InsertModeRange.Column ||
                                                 insertModeRange == InsertModeRange.Row;

    private void OnUpCommandExecute()
    {
      Direction = Direction.Up;
      OnExecuteInsert();
    }

    /// <summary>
    /// Works out whether whole rows, whole columns or a partial needle area is selected, from the
    /// state's own flags and from the per-needle selection buffers. It then sets InsertModeRange,
    /// the KW flag, the texts and the dependent properties.
    /// </summary>
    private void UpdateOnSelectionOrStateChanged()
    {
      // A row counts as fully selected when every selection entry in it has the Selection bit set.
      bool IsRowSelectedWholeInNeedleArea(IRowData row)
      {
        return ((INeedleDataBase<SelectionKind>)row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)).Occurrences.All(selKind => (selKind & SelectionKind.Selection) != 0);
      }

      bool[] GetInNeedleAreaSelectedRowInfo(IStateDataBase state)
      {
        // The array is indexed by RowIndex, so row indices must lie in 0..Rows.Count-1.
        var info = new bool[state.Rows.Count];
        foreach (var rowData in state.Rows)
        {
          info[rowData.RowIndex] = IsRowSelectedWholeInNeedleArea(rowData);
        }

        return info;
      }

      // Starts from the first row's selection bits and ANDs in every row's bits, so a column stays
      // true only when it is selected in every row. For example, rows 1100 and 0110 give 0100.
      // Rows[0] requires at least one row, and BitArray.And throws when the rows differ in length.
      bool[] GetInNeedleAreaSelectedColumnInfo(IStateDataBase state)
      {
        // Since some rows might not have the same number of selected columns, we need to find those, that fit to all
        // selected rows.
        ((IDangerousTryGetInternalNeedleDataBuffer<SelectionKind>)state.Rows[0].GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)).TryGetInternalBuffer(out var selKinds);
        var firstRowInfo = selKinds.Select(selKind => (selKind & SelectionKind.Selection) == SelectionKind.Selection).ToArray();
        var isSelectedInRowInfo = new BitArray(selKinds.Select(selKind => (selKind & SelectionKind.Selection) == SelectionKind.Selection).ToArray());

        foreach (var row in state.Rows)
        {
          // Get rows with selected columns only
          var rowInfo = ((INeedleDataBase<SelectionKind>)row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)).Select(selKind => (selKind & SelectionKind.Selection) == SelectionKind.Selection).ToArray();
          isSelectedInRowInfo.And(new BitArray(rowInfo));
        }

        var columnInfo = new bool[firstRowInfo.Length];
        for (int i = 0; i < isSelectedInRowInfo.Count; i++)
        {
          columnInfo[i] = isSelectedInRowInfo[i];
        }

        return columnInfo;
      }

      // Returns true when a row that is not fully selected has a selected needle in a column that
      // is not selected in every row. For example, selecting only needles 2 and 3 of a single row
      // gives true.
      bool IsPartlySelectedAreaInNeedleArea(IStateDataBase state, bool[] selectedRowInfo, bool[] selectedColumnInfo)
      {
        for (var i = 0; i < state.Rows.Count; i++)
        {
          if (!selectedRowInfo[i])
          {
            ((IDangerousTryGetInternalNeedleDataBuffer<SelectionKind>)state.GetRowByIndex(i).GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection)).TryGetInternalBuffer(out var selectionKinds);

            // Reads Columns.Count entries, so each row's selection buffer and selectedColumnInfo
            // must be at least that long.
            for (int j = 0; j < state.Columns.Count; j++)
            {
              if (!selectedColumnInfo[j] && (selectionKinds[j] & SelectionKind.Selection) == SelectionKind.Selection)
              {
                return true;
              }
            }
          }
        }

        return false;
      }

      // Reset first, so that a null state ends up in range None.
      isSelectionInNeedleArea = false;
      isColumnSelected = false;
      isRowSelected = false;
      isStateWithAlternatingKwLayersInColumns = false;

      if (CurrentActiveState != null)
      {
        // either a row or a column is selected (or none of them).
        isColumnSelected = CurrentActiveState.IsNeedleColumnSelected;
        isRowSelected = CurrentActiveState.IsRowSelected;

        var selectedRowInfo = GetInNeedleAreaSelectedRowInfo(CurrentActiveState);
        selectedColumnInfo = GetInNeedleAreaSelectedColumnInfo(CurrentActiveState);

        var anyRowSelectedInAreaInNeedleArea = selectedRowInfo.Any(b => b);
        var anyColumnSelectedInAreaInNeedleArea = selectedColumnInfo.Any(b => b);

        isSelectionInNeedleArea = IsPartlySelectedAreaInNeedleArea(CurrentActiveState, selectedRowInfo, selectedColumnInfo);

        isColumnSelected |= anyColumnSelectedInAreaInNeedleArea;
        isRowSelected |= anyRowSelectedInAreaInNeedleArea;

        // The KW pair handling is taken from IsStateKw for design, technic, pattern element and
        // module states. Module states are then set back to false, so they never use the pair
        // path.
        if (CurrentActiveState is IDesignStateData || CurrentActiveState is ITechnicStateData ||
            CurrentActiveState is IPatternElementStateData || CurrentActiveState is IModuleStateData)
        {
          isStateWithAlternatingKwLayersInColumns = CurrentActiveState.IsStateKw;
          if (CurrentActiveState.IsStateKw)
          {
            if (CurrentActiveState is IModuleStateData moduleData)
            {
              isStateWithAlternatingKwLayersInColumns = false /* other version: ((IRegionizedModuleData)moduleData.Module).ModuleType == ModuleTypes.KwModule */;
            }
          }
        }
      }

      // Exactly one of the three flags picks its range. None of them, or more than one, gives
      // None. For example, selecting everything sets both the row and column flags and therefore
      // gives None.
      if (isRowSelected && !isColumnSelected && !isSelectionInNeedleArea)
      {
        InsertModeRange = InsertModeRange.Row;
      }
      else if (!isRowSelected && isColumnSelected && !isSelectionInNeedleArea)
      {
        InsertModeRange = InsertModeRange.Column;
      }
      else if (!isRowSelected && !isColumnSelected && isSelectionInNeedleArea)
      {
        InsertModeRange = InsertModeRange.NeedleArea;
      }
      else
      {
        InsertModeRange = InsertModeRange.None;
      }

      // InsertModeRange has just changed, so the title, the checkbox text and the two computed
      // properties are updated after it.
      UpdateText();
      OnPropertyChanged(() => IsDuplicateRows);
      OnPropertyChanged(() => IsEnabledProcessingPerRowColumn);
    }

    /// <summary>
    /// Updates <see cref="RealInsertColumnsCount"/>. Must be called whenever the <see cref="CurrentActiveState"/>
    /// or <see cref="Count"/> or the selected column information was modified.
    /// </summary>
    private void UpdateRealInsertColumnsCount()
    {
      // None and NeedleArea give 0 and Row gives -1. Column range computes a real count from the
      // mode; a mode other than the two handled below leaves the previous value.
      switch (insertModeRange)
      {
        case InsertModeRange.None:
        case InsertModeRange.NeedleArea:
          RealInsertColumnsCount = 0;
          break;

        case InsertModeRange.Row:
          RealInsertColumnsCount = -1;
          break;

        case InsertModeRange.Column:
          var mode = Mode;
          switch (mode)
          {
            default:
              break;
            // other version: case InsertModeKind.Swap:
            // other version:   if (IsProcessingPerRowColumn)
            // other version:   {
            // other version:     // Special handling for Kw layers
            // other version:     if (isStateWithAlternatingKwLayersInColumns)
            // other version:     {
            // other version:       var selectedColumnPairsCount = GetSelectedColumnPairsCount();
            // other version:       // Each selected KW pair is two columns. For example, 3 selected pairs with Count
            // other version:       // 2 give 3 * 2 * 2 = 12 columns.
            // other version:       RealInsertColumnsCount = selectedColumnPairsCount * 2 * Count;
            // other version:     }
            // other version:     else
            // other version:     {
            // other version:       // Every single column pair is processed.
            // other version:       RealInsertColumnsCount = CurrentActiveState.Columns.Count(c => c.IsColumnSelected) * Count;
            // other version:     }
            // other version:   }
            // other version:   else
            // other version:   {
            // other version:     // Without per-column processing, the selection is inserted as one block Count
            // other version:     // times. On a KW state each insert is a pair, so Count 4 gives 8 columns.
            // other version:     RealInsertColumnsCount = isStateWithAlternatingKwLayersInColumns ? Count * 2 : Count;
            // other version:   }
            // other version:   break;
            case InsertModeKind.InsertDrawingAttributes:
              {
                // Special handling for KW layers
                var insertColumnCount = isStateWithAlternatingKwLayersInColumns ? 2 : 1;

                // If we insert a pattern element (-> IDrawingAttributePatternElement), we insert as many columns as the pattern element has
                var columnsToInsert = 0;
                // Starts as true, so a knitting element, whose layer is not read here, never fails
                // the L1 rule.
                var observedKwLayerIsRegionizedKnitLayer = true;
                // An active pattern element takes precedence over a knitting element. The inserted
                // width is the element's NrOfNeedles.
                if (globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement,
                  out Business.IDrawingAttribute.IDrawingAttributePatternElement activePatternElement))
                {
                  columnsToInsert = activePatternElement.ActivePatternElementData.StateData.NrOfNeedles;
                  var observedKwLayer = activePatternElement.ActivePatternElementData.StateData.Columns[0]
                    .GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
                  observedKwLayerIsRegionizedKnitLayer = observedKwLayer == KwLayer.L1;
                }
                else if (globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement,
                    out Business.IDrawingAttribute.IDrawingAttributeKnittingElement activeKnittingElement))
                {
                  columnsToInsert = activeKnittingElement.ActiveRegionizedDesignModuleData.StateData.NrOfNeedles;
                }

                // With no element active, the width falls back to one column, or to two on KW
                // states.
                if (columnsToInsert != 0)
                {
                  insertColumnCount = columnsToInsert;                  
                  if (isStateWithAlternatingKwLayersInColumns)
                  {
                    // Doesn't make sense to insert module/pattern elements with an odd number of columns.
                    // Doesn't make sense to insert module/pattern elements if first column has no layer 'regionized L1'.
                    if (columnsToInsert % 2 != 0)
                    {
                      // A value of -1 makes UpdateValidFlag report the max-needle error. The break
                      // leaves the mode switch without computing anything more.
                      RealInsertColumnsCount = -1;
                      break;
                    }
                    else if (!observedKwLayerIsRegionizedKnitLayer)
                    {
                      RealInsertColumnsCount = -1;
                      break;
                    }
                  }
                }

                // Example: a KW state with 3 selected pairs, an element 4 wide and Count 2 gives
                // 3*4*2 = 24 columns per column or pair, or 4*2 = 8 as a single block. Without an
                // element on a non-KW state with 5 selected columns and Count 3, this gives 15 or
                // 3.
                if (IsProcessingPerRowColumn)
                {
                  // Special handling for KW layers
                  if (isStateWithAlternatingKwLayersInColumns)
                  {
                    var selectedColumnPairsCount = GetSelectedColumnPairsCount();
                    RealInsertColumnsCount = selectedColumnPairsCount * insertColumnCount * Count;
                  }
                  else
                  {
                    RealInsertColumnsCount = CurrentActiveState.Columns.Count(c => c.IsColumnSelected) * insertColumnCount * Count;
                  }
                }
                else
                {
                  RealInsertColumnsCount = insertColumnCount * Count;
                }
              }
              break;
            // Duplicate ignores the per-column checkbox. For example, 3 selected KW pairs with
            // Count 2 give 3*2*2 = 12, and 5 selected plain columns with Count 3 give 15.
            case InsertModeKind.Duplicate:
              // Special handling for KW layers
              if (isStateWithAlternatingKwLayersInColumns)
              {
                var selectedColumnPairsCount = GetSelectedColumnPairsCount();
                RealInsertColumnsCount = selectedColumnPairsCount * 2 * Count;
              }
              else
              {
                RealInsertColumnsCount = CurrentActiveState.Columns.Count(c => c.IsColumnSelected) * Count;
              }
              break;
          }
          break;
      }
    }

    /// <summary>
    /// Groups the columns into consecutive pairs starting at offset isSinglePair, and leaves out a
    /// trailing L1 column. A pair counts when either of its columns is selected. For example, 7
    /// columns ending in L1 give (7-1-0)/2 = 3 pairs; with only column 3 selected, the result is 1.
    /// Last() requires at least one column.
    /// </summary>
    private int GetSelectedColumnPairsCount()
    {
      var layers = CurrentActiveState.Columns
        .Select(columnData => columnData.GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).KnittingLayer).ToArray();
      var selectedColumnInfo = CurrentActiveState.Columns
        .Select(columnData => columnData.IsColumnSelected).ToArray();

      var beginWithTellerLayers = false /* other version: layers.First() == KwLayer.TellerL2 */;
      var endWithKnitLayers = layers.Last() == KwLayer.L1;

      // Consider single start and ending column (old pattern elements), distinguish them by if the beginning/end consists tellers-layers
      var isSinglePair = Convert.ToInt32(beginWithTellerLayers);
      var maxPairsWithoutTellers = (layers.Length - (endWithKnitLayers ? 1 : 0) - isSinglePair) / 2;
      var selectedKwPairsCount = 0;

      for (var i = 0; i < maxPairsWithoutTellers; i++)
      {
        var firstColumnId = i * 2 + isSinglePair;
        var secondColumnId = firstColumnId + 1;
        if (selectedColumnInfo[firstColumnId] || selectedColumnInfo[secondColumnId])
        {
          selectedKwPairsCount++;
        }
      }

      return selectedKwPairsCount;
    }

    /// <summary>
    /// Uses the same three-way test as the range choice, but NeedleArea and None share the generic
    /// title and the per-row checkbox text.
    /// </summary>
    private void UpdateText()
    {
      if (isRowSelected && !isColumnSelected && !isSelectionInNeedleArea)
      {
        Title = Translation["RowSelectionInsertDlg_Dialog_Titel"].ToString();
        TextProcessingPerRowColumn = Translation["SelectionInsertDialog_Checkbox_ProcessingPerRow"].ToString();
      }
      else if (!isRowSelected && isColumnSelected && !isSelectionInNeedleArea)
      {
        if (isStateWithAlternatingKwLayersInColumns)
        {
          Title = Translation["KwColumnPairSelectionInsertDlg_Dialog_Titel"].ToString();
        }
        else
        {
          Title = Translation["ColumnSelectionInsertDlg_Dialog_Titel"].ToString();
        }
        TextProcessingPerRowColumn = Translation["SelectionInsertDialog_Checkbox_ProcessingPerColumn"].ToString();
      }
      else
      {
        Title = Translation["SelectionInsertDlg_Dialog_Titel"].ToString();
        TextProcessingPerRowColumn = Translation["SelectionInsertDialog_Checkbox_ProcessingPerRow"].ToString();
      }
    }

    /// <summary>
    /// Recomputes isValid, isValidLeft, isValidRight and ErrorText for the current state, range and
    /// mode. For a null state or an expanded state it returns early with isValid false, which
    /// disables the commands that check IsValid.
    /// </summary>
    private void UpdateValidFlag()
    {
      if (currentActiveState == null || currentActiveState is IExpandedStateData)
      {
        isValid = false;
        return;
      }

      // Resets all three flags and the error text before the checks, so a rule that no longer
      // applies clears its earlier result.
      isValid = true;
      isValidLeft = true;
      isValidRight = true;
      ErrorText = null;

      // KW states allow only Row or Column range. When inserting drawing attributes, the element's
      // width must be even and its first column must be L1, each with its own message.
      // UpdateRealInsertColumnsCount applies the same rules by returning -1.
      if (isStateWithAlternatingKwLayersInColumns)
      {
        if (!HasValidInsertModeRangeForKw)
        {
          isValid = false;
          return;
        }

        if (Mode == InsertModeKind.InsertDrawingAttributes)
        {
          if (globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.PatternElement,
            out Business.IDrawingAttribute.IDrawingAttributePatternElement activePatternElement))
          {
            if (isStateWithAlternatingKwLayersInColumns)
            {
              var columnsToInsert = activePatternElement.ActivePatternElementData.StateData.NrOfNeedles;
              var observedKwLayer = activePatternElement.ActivePatternElementData.StateData.Columns[0]
                .GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
              var observedKwLayerIsRegionizedKnitLayer = observedKwLayer == KwLayer.L1;

              // Doesn't make sense to insert pattern elements with an odd width.
              if (columnsToInsert % 2 != 0)
              {
                ErrorText = Translation["ColumnSelectionInsertDlg_ErrorText_OnlyPatternElementsWithEvenWidthCanBeInserted"].ToString();
                isValid = false;
                return;
              }
              // Doesn't make sense to insert pattern elements whose first column is no 'regionized L1' column.
              else if (!observedKwLayerIsRegionizedKnitLayer)
              {
                ErrorText = Translation["ColumnSelectionInsertDlg_ErrorText_OnlyPatternElementsWithFirstL1ColumnCanBeInserted"].ToString();
                isValid = false;
                return;
              }
            }
          }
          else if (globalStatus.DrawingAttributes.TryGetValue(DrawingAttributeKind.KnittingElement,
              out Business.IDrawingAttribute.IDrawingAttributeKnittingElement activeKnittingElement) &&
            isStateWithAlternatingKwLayersInColumns)
          {
            {
              var columnsToInsert = activeKnittingElement.ActiveRegionizedDesignModuleData.StateData.NrOfNeedles;
              var observedKwLayer = activeKnittingElement.ActiveRegionizedDesignModuleData.StateData.Columns[0]
                .GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer).KnittingLayer;
              var observedKwLayerIsRegionizedKnitLayer = observedKwLayer == KwLayer.L1;

              // Doesn't make sense to insert modules with an odd width.
              if (columnsToInsert % 2 != 0)
              {
                ErrorText = Translation["ColumnSelectionInsertDlg_ErrorText_OnlyModulesWithEvenWidthCanBeInserted"].ToString();
                isValid = false;
                return;
              }
              // Doesn't make sense to insert modules whose first column is no 'regionized L1' column.
              if (!observedKwLayerIsRegionizedKnitLayer)
              {
                ErrorText = Translation["ColumnSelectionInsertDlg_ErrorText_OnlyModulesWithFirstL1ColumnCanBeInserted"].ToString();
                isValid = false;
                return;
              }
            }
          }
        }
      }

      if (false /* other version: currentActiveState.StateKind == StateKind.HGraph */)
      {
        if (Mode == InsertModeKind.InsertDrawingAttributes)
        {
          if (globalStatus.DrawingAttributes.ContainsKey(DrawingAttributeKind.KnittingElement))
          {
            isValid = false;
          }
        }
        else if (Mode == InsertModeKind.Duplicate)
        {
          if (currentActiveState.Rows.Any(d => d.IsRowSelected && d.IsDesignRow))
          {
            isValid = false;
          }
        }
      }

      // Column inserts must stay within Pattern_MaxNeedles, doubled for KW states. The check fails
      // when NrOfNeedles + RealInsertColumnsCount exceeds the limit, or when that count is -1. For
      // example, a state 10 needles below the limit accepts 10 more columns but not 12.
      if (InsertModeRange == InsertModeRange.Column)
      {
        var maxNeedles = ValueRanges.Pattern_MaxNeedles;

        if ((currentActiveState is ISinglePatternStateDataBase spd
            && false /* other version: spd.SinglePattern.KnittingTechnology == KnittingTechnology.Double */)
          || currentActiveState.IsStateKw)
          maxNeedles = (ushort)(maxNeedles * 2);

        if (currentActiveState.NrOfNeedles + RealInsertColumnsCount > maxNeedles ||
          RealInsertColumnsCount < 0)
        {
          ErrorText = Translation["ErrorText_Pattern_MaxNeedles"].ToString();
          isValid = false;
          isValidLeft = false;
          isValidRight = false;
        }

        // Make use of special offset state handling here (on offset boundaries no inserting/duplicating is possible).
        if (false /* other version: currentActiveState.StateKind == StateKind.OffsetState */)
        {
          if (selectedColumnInfo[0] || currentActiveState.Columns[0].IsColumnSelected)
          {
            isValidLeft = false;
          }
          if (selectedColumnInfo[^1] || currentActiveState.Columns[selectedColumnInfo.Length - 1].IsColumnSelected)
          {
            isValidRight = false;
          }
        }
      }
      else if (InsertModeRange == InsertModeRange.NeedleArea)
      {
        // For a needle area, the service checks each side separately against the needle limit,
        // using the same mode mapping as OnExecuteInsert. This lets Left or Right be disabled on
        // its own.
        var stateSelection = DependencyInjectionFactory.GetInstance<IStateSelection>();

        var insertMode = default(InsertMode) /* other version: InsertMode.Swap */;
        switch (Mode)
        {
          case InsertModeKind.InsertDrawingAttributes:
            insertMode = InsertMode.InsertDrawingAttributes;
            break;

          case InsertModeKind.Duplicate:
            insertMode = InsertMode.Duplicate;
            break;

          default:
            throw new ArgumentOutOfRangeException();

          // other version: case InsertModeKind.Swap:
          //   break;
        }

        (isValidLeft, isValidRight) = stateSelection.CheckInsertSelectionForMaxNeedles(CurrentActiveState.Rows, insertMode, Count);
        if (!isValidLeft || !isValidRight)
        {
          ErrorText = Translation["ErrorText_Pattern_MaxNeedles"].ToString();
        }
      }

      // Raised only on paths that reach the end. The early returns above skip it.
      OnPropertyChanged(() => IsValid);
    }

    /// <summary>
    /// Returns false when nothing is stored or the root name does not match. Values that fail to
    /// parse are skipped and the current value stays. Each accepted value goes through its setter,
    /// in attribute order, so the dependent updates run.
    /// </summary>
    public bool LoadSettings()
    {
      var settings = InterProcessData.GetSelectionInsertDialogSettingsV2();
      if (settings == null)
      {
        return false;
      }

      if (!Enum.TryParse(settings.Name.ToString(), true, out ElementName elementName))
      {
        return false;
      }

      if (elementName == ElementName.SelectionInsert)
      {
        foreach (var attribute in settings.Attributes())
        {
          if (!Enum.TryParse(attribute.Name.ToString(), out Properties property))
          {
            continue;
          }

          switch (property)
          {
            case Properties.Mode:
              if (Enum.TryParse(attribute.Value, out InsertModeKind modeValue))
              {
                Mode = modeValue;
              }
              break;

            case Properties.Count:
              if (int.TryParse(attribute.Value, out var countValue))
              {
                Count = countValue;
              }
              break;

            case Properties.IsCopyControlData:
              if (bool.TryParse(attribute.Value, out var isCopyControlDataValue))
              {
                IsCopyControlData = isCopyControlDataValue;
              }
              break;

            case Properties.IsProcessingPerRowColumn:
              if (bool.TryParse(attribute.Value, out var isProcessingPerRowColumnValue))
              {
                IsProcessingPerRowColumn = isProcessingPerRowColumnValue;
              }
              break;
          }
        }
      }

      return true;
    }

    /// <summary>
    /// Writes the four values as attributes. Enum and bool values are written in text forms that
    /// the TryParse calls in LoadSettings read back.
    /// </summary>
    public void SaveSettings()
    {
      var settings = new XElement(nameof(ElementName.SelectionInsert));
      settings.SetAttributeValue(nameof(Properties.Mode), Mode);
      settings.SetAttributeValue(nameof(Properties.Count), Count);
      settings.SetAttributeValue(nameof(Properties.IsCopyControlData), IsCopyControlData);
      settings.SetAttributeValue(nameof(Properties.IsProcessingPerRowColumn), IsProcessingPerRowColumn);
      InterProcessData.SetSelectionInsertDialogSettingsV2(settings);
    }

    #endregion
  }
}
