/*
 * Drives the delete-selection dialog for the active drawing document window. From that window's
 * needle-execution area filter, or else its state data, it derives four flags (needle-area
 * selection, control-data selection, selected columns, selected rows), and these flags enable the
 * commands and choose the dialog title. Update is the only place that swaps the tracked window: it
 * moves the event subscriptions from the old window to the new one and recomputes the flags.
 * State-data changes and knitting-element filter option changes recompute the flags again. The
 * delete commands obtain an IStateSelection service, delete within the window's transaction group
 * and copy any evidence messages into the window's error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.ActiveDocumentWindowTitleControl;
using Phx.Components.ViewModelFactory.Option.ViewOption.Common;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Translation;

namespace Phx.Components.UI.Dialogs.Common.SelectionDelete {
    /// <summary>
    /// View model of the <see cref="SelectionDeleteDialog"/>.
    /// </summary>
    [HelpTopic(HelpTopicId.DeleteSelectionLibraryDialog)]
    public class SelectionDeleteDialogViewModel : DialogViewModelBase {
        #region Instance Fields

        /// <summary>
        /// The tracked drawing window, or null. Every other property and flag here is derived from
        /// it, and it is reassigned only in Update so that attach and detach always act on the same
        /// instance.
        /// </summary>
        private IDocumentWindowDrawingViewViewModelBase currentActiveDocumentWindowDrawingViewViewModelBase;

        /// <summary>
        /// This flag and the three below are written only by UpdateOnSelectionOrStateChanged; they
        /// feed the CanExecute checks and UpdateTitle.
        /// </summary>
        private bool isColumnSelected;

        private bool isRowSelected;

        private bool isSelectionInNeedleArea;

        private bool isSelectionInControlDataArea;

        /// <summary>
        /// Set only for design, technic, pattern-element or module state data whose IsStateKw is
        /// true. When set, a column deletion must cover whole KW needle pairs.
        /// </summary>
        private bool isStateWithAlternatingKwLayersInColumns;

        private string title;

        #endregion 
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionDeleteDialogViewModel"/> class.
        /// </summary>
        public SelectionDeleteDialogViewModel() {
            InitCommands();
            // When the active view is not a drawing view, the tracked window stays null, and the
            // else branch clears all flags and sets the generic title.
            IDocumentWindowViewModelBase doc = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService.GetActiveView();
            if (doc is IDocumentWindowDrawingViewViewModelBase docDraw) {
                Update(docDraw);
            } else {
                UpdateOnSelectionOrStateChanged();
            }

            // The title control receives the active view even when it is not a drawing view, so it
            // can show a document that the delete commands ignore.
            ActiveDocumentWindowTitleControlViewModel = new ActiveDocumentWindowTitleControlViewModel {
                CurrentDocumentViewModelBase = doc
            };
        }

        #endregion

        #region Public Properties
        
        /// <summary>
        /// Gets the active document window title control view model.
        /// </summary>
        /// <value>
        /// The active document window title control view model.
        /// </value>
        public ActiveDocumentWindowTitleControlViewModel ActiveDocumentWindowTitleControlViewModel { get; }

        /// <summary>
        /// Gets the currently active filer.
        /// </summary>
        /// <value>
        /// The current active filer.
        /// </value>
        public IStateFilter CurrentActiveFilter {
            get {
                // Null when no window is tracked or the window has no filter. Each operation below
                // checks this filter first and falls back to CurrentActiveState.
                return currentActiveDocumentWindowDrawingViewViewModelBase?.NeedleExecutionAreaFilter;
            }
        }


        /// <summary>
        /// Gets the currently active state.
        /// </summary>
        /// <value>
        /// The current active state.
        /// </value>
        public IStateDataBase CurrentActiveState {
            get {
                return currentActiveDocumentWindowDrawingViewViewModelBase?.StateData;
            }
        }
        
        /// <summary>
        /// Gets or sets the delete content command.
        /// </summary>
        /// <value>
        /// The delete content command.
        /// </value>
        public ActionCommand DeleteContentCommand { get; set; }
 
        /// <summary>
        /// Gets or sets the down command.
        /// </summary>
        /// <value>
        /// The down command.
        /// </value>
        public ActionCommand DownCommand { get; set; }
       

        /// <summary>
        /// Gets or sets the left command.
        /// </summary>
        /// <value>
        /// The left command.
        /// </value>
        public ActionCommand LeftCommand { get; set; }

        /// <summary>
        /// Gets or sets the right command.
        /// </summary>
        /// <value>
        /// The right command.
        /// </value>
        public ActionCommand RightCommand { get; set; }

        /// <summary>
        /// Gets or sets the up command.
        /// </summary>
        /// <value>
        /// The up command.
        /// </value>
        public ActionCommand UpCommand { get; set; }

        /// <summary>
        /// Gets or sets the title.
        /// </summary>
        /// <value>
        /// The title.
        /// </value>
        public string Title {
            get { return title; }
            set {
                if (title != value) {
                    title = value;
                    // Raises the change notification only when the text really differs, so
                    // repeated recomputation of the title does not churn the binding.
                    OnAutoPropertyChanged();
                }
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public override void Cleanup() {
            // Unsubscribes from the tracked window's state and filter options, so those objects no
            // longer call into this view model once it is cleaned up.
            DetachEventHandlers();
            base.Cleanup();
        }

        /// <summary>
        /// Raise notification that language changed.
        /// </summary>
        public override void OnLanguageChanged() {
            // The title texts come from Translation, so they are fetched again in the new
            // language.
            UpdateTitle();
            base.OnLanguageChanged();
        }

        #endregion Public Methods

        #region Internal Methods

        /// <summary>
        /// The title control always follows the new document. The delete target, however, is taken
        /// over only for drawing views with state data of kind Design, KnittingElement,
        /// ColorArrangement or ModuleArrangement. Any other document, or missing state data, calls
        /// Update(null), which detaches the handlers and clears every flag.
        /// </summary>
        internal void OnDocumentChanged(IDocumentWindowViewModelBase newDocumentWindowBaseViewModel) {
            ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase = newDocumentWindowBaseViewModel;
            if (newDocumentWindowBaseViewModel is IDocumentWindowDrawingViewViewModelBase docDraw && docDraw.StateData != null) {
                if (docDraw.StateData.StateKind == StateKind.Design
                    || docDraw.StateData.StateKind == StateKind.KnittingElement
                    || docDraw.StateData.StateKind == StateKind.ColorArrangement
                    || docDraw.StateData.StateKind == StateKind.ModuleArrangement
                    || false /* other version: docDraw.StateData.StateKind == StateKind.ModuleContext (no such state kind here) */
                ) {
                    Update(docDraw);
                    return;
                }
            }
            Update(null);
        }

        protected override bool OnOk() {
            // Accepts OK without further checks; each command has already carried out its deletion
            // at the moment it ran.
            return true;
        }

        #endregion

        #region Private Methods

        private void CurrentActiveStateOnChanged(object sender, EventArgs<StateDataChangedMessage> e) {
            // Only react on selection change of all rows or columns who has shown in the select dialog or if a selection in
            // the dialog is changed. StateDataChangedMessage.ChangeKind.Selection is reset by the adapter VM
            if (false /* other version: e.Argument.ChangedRowDataProperty.Contains(RowDataProperty.ControlData) (no such row property here) */
                || e.Argument.ChangedColumnDataProperty.Contains(ColumnDataProperty.IsColumnSelected)
                || e.Argument.ChangedNeedleData.Contains(NeedleDataKind.Selection)
                || false /* other version: e.Argument.Kind == StateDataChangedMessage.ChangeKind.Selection (no such change kind here) */) {
                UpdateOnSelectionOrStateChanged();
            }
        }
        
        private void DeleteSelection(Direction direction) {
            // Without state data there is nothing to delete and no transaction to open.
            if (CurrentActiveState == null) {
                return;
            }
            // Points the transaction manager at the state that is about to change, before the
            // selector modifies it.
            DependencyInjectionFactory.GetInstance<ITransactionManager>().ActiveDataContract = CurrentActiveState;

            Guid transactionGroupId = currentActiveDocumentWindowDrawingViewViewModelBase.TransactionGroupId;
            IStateSelection selector = DependencyInjectionFactory.GetInstance<IStateSelection>();

            // With a needle-execution filter, the selector receives the filter; otherwise it
            // receives every row of the state. The direction tells it which way the remaining
            // content moves.
            if (CurrentActiveFilter != null) {
                selector.DeleteSelection(CurrentActiveFilter, true, transactionGroupId, direction);
            }
            else if (CurrentActiveState != null) {
                selector.DeleteSelection(CurrentActiveState.Rows, true, transactionGroupId, direction);
            }
            StringBuilder errorText = new StringBuilder();
            // Joins the messages line by line and trims the final line break. With no messages the
            // result is an empty string, which clears any earlier error in the window.
            foreach (EvidenceMessage msg in selector.ErrorMessages) {
                errorText.AppendLine(msg.TranslatedMessage);
            }
            currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(errorText.ToString().TrimEnd('\n','\r'));
            
            // The base layer is made visible only after an error-free deletion, and only in a
            // design view.
            if (!selector.ErrorMessages.Any()) {
                if (ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase is IDocumentWindowDesignViewViewModel d) {
                    d.SetBaseLayerVisible();
                }
            }
        }

        private void InitCommands() {
            // DeleteContentCommand depends on the selection flags; the four direction commands
            // share one CanExecute method that receives a fixed Direction.
            DeleteContentCommand = new ActionCommand(OnDeleteContentCommand, OnDeleteContentCommandCanExecute);
            UpCommand = new ActionCommand(OnUpCommand, _ => OnDeleteContentInDirectionCommandCanExecute(Direction.Up));
            DownCommand = new ActionCommand(OnDownCommand, _ => OnDeleteContentInDirectionCommandCanExecute(Direction.Down));
            LeftCommand = new ActionCommand(OnLeftCommand, _ => OnDeleteContentInDirectionCommandCanExecute(Direction.Left));
            RightCommand = new ActionCommand(OnRightCommand, _ => OnDeleteContentInDirectionCommandCanExecute(Direction.Right));
        }

        private void AttachEventHandlers() {
            // Has to stay symmetrical with DetachEventHandlers, because both use the currently
            // tracked window to decide which objects to touch.
            if (CurrentActiveState != null) {
                CurrentActiveState.Changed += CurrentActiveStateOnChanged;
            }
            // Only module, CA and MA views get a filter-option subscription, and only when they
            // have raster view options. Other drawing views listen only to state changes.
            switch (currentActiveDocumentWindowDrawingViewViewModelBase) {
                case IDocumentWindowModuleViewViewModel documentWindowModuleViewViewModel: {
                    if (documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel != null) {
                        documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed += KnittingElementFilterOptionViewModelOnChanged;
                    }

                    break;
                }
                case IDocumentWindowCaViewViewModel documentWindowCaViewViewModel: {
                    if (documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel != null) {
                        documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed += KnittingElementFilterOptionViewModelOnChanged;
                    }

                    break;
                }
                case IDocumentWindowMaViewViewModel documentWindowMaViewViewModel: {
                    if (documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel != null) {
                        documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed += KnittingElementFilterOptionViewModelOnChanged;
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the tracked field, so Update must call this before the field is reassigned;
        /// otherwise the old window keeps its handlers.
        /// </summary>
        private void DetachEventHandlers() {
            if (CurrentActiveState != null) {
                CurrentActiveState.Changed -= CurrentActiveStateOnChanged;
            }
            switch (currentActiveDocumentWindowDrawingViewViewModelBase) {
                case IDocumentWindowModuleViewViewModel documentWindowModuleViewViewModel: {
                    if (documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel != null) {
                        documentWindowModuleViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed -= KnittingElementFilterOptionViewModelOnChanged;
                    }

                    break;
                }
                case IDocumentWindowCaViewViewModel documentWindowCaViewViewModel: {
                    if (documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel != null) {
                        documentWindowCaViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed -= KnittingElementFilterOptionViewModelOnChanged;
                    }

                    break;
                }
                case IDocumentWindowMaViewViewModel documentWindowMaViewViewModel: {
                    if (documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel != null) {
                        documentWindowMaViewViewModel.VmfRasterViewOptionsBaseViewModel.VmfKnittingElementFilterOptionViewModel.Changed -= KnittingElementFilterOptionViewModelOnChanged;
                    }
                    break;
                }
            }
        }

        private void KnittingElementFilterOptionViewModelOnChanged(object sender, EventArgs<KnittingElementFilterOptionProperties> e) {
            // A filter-option change can change which rows and columns are filtered, so the flags
            // are recomputed.
            UpdateOnSelectionOrStateChanged();
        }
        
        private void OnDeleteContentCommand() {
            // Without a tracked window there is no state and no place to report an error.
            if (currentActiveDocumentWindowDrawingViewViewModelBase == null) {
                return;
            }
            IStateSelection selector = DependencyInjectionFactory.GetInstance<IStateSelection>();
            IReadOnlyList<EvidenceMessage> evidenceMessages = new List<EvidenceMessage>();
            // Clears any error left over from a previous command before new messages are written.
            currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(string.Empty);

            // Racking defaults to off when the window has no raster view options.
            bool showRacking = currentActiveDocumentWindowDrawingViewViewModelBase.VmfRasterViewOptionsBaseViewModel?.ShowRacking ?? false;
            // With alternating KW layers and selected columns, deletion must cover whole KW needle
            // pairs. Every branch inside reports a message and returns without deleting anything.
            if (isStateWithAlternatingKwLayersInColumns
                && isColumnSelected
                && CurrentActiveState != null) {
                // The bitwise AND is nonzero when the filter state has either the IsFolded or the
                // IsCollapsed flag, so both cases block the deletion.
                if (CurrentActiveState is IDesignStateData designStateData
                    && designStateData.DesignFilterState != null
                    && (designStateData.DesignFilterState.DesignFilterStateKind & (DesignFilterStateKind.IsFolded | DesignFilterStateKind.IsCollapsed)) != 0) {
                        string errorText = Translation["RasterView_Error_Message_NoSizeChangeWhenFoldedInOrCollapsed"].ToString();
                        currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(errorText);
                        return;
                }
                else if (!selector.CheckSelectionForCompleteKwNeedlePairs(CurrentActiveState)) {
                    // Passes Guid.Empty here, unlike the deletion, which uses the window's
                    // transaction group. If extension succeeds, the user sees the enlarged
                    // selection and has to run the command again.
                    if (selector.ExtendColumnSelectionsForKwNeedlePairs(CurrentActiveState, Guid.Empty)) {
                        string errorText = Translation["RasterView_ContextMenu_NeedleBarDeleteSelectionKwNeedlePair_ErrorMessage_SelectionWasExtended"].ToString();
                        currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(errorText);
                        return;
                    }
                    else {
                        string errorText = Translation["RasterView_ContextMenu_NeedleBarDeleteSelectionKwNeedlePair_ErrorMessage_CannotExtendSelection"].ToString();
                        currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(errorText);
                        return;
                    }
                }
            }

            // Starts as true so the racking error appears only when a removal call actually
            // reports failure.
            bool isDeleted = true;
            Guid transactionGroupId = currentActiveDocumentWindowDrawingViewViewModelBase.TransactionGroupId;
            if (CurrentActiveFilter != null) {
                // True only for a module view whose IsDetermineControlDataToDesignRow is set; for
                // every other window type it is false.
                bool isControlDataRowRelevant = (currentActiveDocumentWindowDrawingViewViewModelBase as IDocumentWindowModuleViewViewModel)?.IsDetermineControlDataToDesignRow ?? false;
                isDeleted = selector.RemoveSelectedContent(CurrentActiveFilter, true, transactionGroupId, true, showRacking, RemoveSelectionRangeKind.All, isControlDataRowRelevant);
            }
            else if(CurrentActiveState != null) {
                isDeleted = selector.RemoveSelectedContent(CurrentActiveState.Rows, true, transactionGroupId, true, true, showRacking, RemoveSelectionRangeKind.All, false);
            }

            if (!isDeleted) {
                // This message can be replaced below when the selector also returns evidence
                // messages.
                currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(TranslationManager.Translation["SymbolView_ErrorPopupMessage_TextRemovingNeedlesInRackingRegion"].ToString());
            }

             evidenceMessages = selector.ErrorMessages;
            // Evidence messages overwrite any racking message set above, joined the same way as in
            // DeleteSelection.
            if (evidenceMessages.Any()) {
                StringBuilder errorText = new StringBuilder();
                foreach (EvidenceMessage msg in evidenceMessages) {
                    errorText.AppendLine(msg.TranslatedMessage);
                }
                currentActiveDocumentWindowDrawingViewViewModelBase.SetErrorMessage(errorText.ToString().TrimEnd('\n','\r'));
            }
            
            if (!evidenceMessages.Any()) {
                if (ActiveDocumentWindowTitleControlViewModel.CurrentDocumentViewModelBase is IDocumentWindowDesignViewViewModel d) {
                    d.SetBaseLayerVisible();
                }
            }
            
            // Recomputes the flags after deletion, so the enabled commands and the title match the
            // selection that is left.
            UpdateOnSelectionOrStateChanged();
        }

        private bool OnDeleteContentCommandCanExecute(object o) {
            // Enabled when any kind of selection exists. For example, rows alone enable it even
            // when nothing is selected in the needle area.
            return isSelectionInControlDataArea || isSelectionInNeedleArea || isColumnSelected || isRowSelected;
        }
        
        private bool OnDeleteContentInDirectionCommandCanExecute(Direction direction) {
            // Direction deletes need state data on the tracked window; with no window this returns
            // false.
            if (currentActiveDocumentWindowDrawingViewViewModelBase?.StateData == null) {
                return false;
            }
            // In a knitting-element state only Left and Right remain possible; Up and Down are
            // always disabled there.
            if (CurrentActiveState?.StateKind == StateKind.KnittingElement) {
                if (direction == Direction.Down || direction == Direction.Up) {
                    return false;
                }
            }
            // Otherwise a direction delete needs a selection in the needle area; selected rows,
            // columns or control data alone do not enable it.
            return isSelectionInNeedleArea;
        }

        private void OnDownCommand() {
            DeleteSelection(Direction.Down);
        }

        private void OnLeftCommand() {
            DeleteSelection(Direction.Left);
        }

        private void OnRightCommand() {
            DeleteSelection(Direction.Right);
        }

        private void OnUpCommand() {
            DeleteSelection(Direction.Up);
        }

        private void Update(IDocumentWindowDrawingViewViewModelBase documentWindowDrawingViewViewModelBase) {
            // Reference comparison makes a repeated call with the same window a no-op, so handlers
            // are never attached twice. Passing null detaches the handlers and leaves all flags
            // false.
            if (currentActiveDocumentWindowDrawingViewViewModelBase != documentWindowDrawingViewViewModelBase) {
                DetachEventHandlers();
                currentActiveDocumentWindowDrawingViewViewModelBase = documentWindowDrawingViewViewModelBase;
                AttachEventHandlers();
                UpdateOnSelectionOrStateChanged();
            }
        }

        private void UpdateOnSelectionOrStateChanged() {
            if (CurrentActiveFilter != null) {
                (IReadOnlyList<IRowData> filteredRows, IReadOnlyList<IColumnData> filteredColumns) = CurrentActiveFilter.GetFilteredRowsAndColumns();
                // A row counts when at least one of its selection occurrences has all bits of
                // SelectionKind.Selection set.
                isSelectionInNeedleArea = filteredRows.Any(row => row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Any(selection => (selection & SelectionKind.Selection) == SelectionKind.Selection));
                isSelectionInControlDataArea = filteredRows.Any(row => row.GetSelectedControlData(SelectionKind.Selection).Any());
                isColumnSelected = filteredColumns.Any(d => d.IsColumnSelected);
                isRowSelected = filteredRows.Any(d => d.IsRowSelected);
            }
            else if (CurrentActiveState != null) {
                IRowData[] rows = CurrentActiveState.Rows.ToArray();
                isSelectionInNeedleArea = rows.Any(row => row.GetOrDefault<INeedleDataSelection>(NeedleDataKind.Selection).Occurrences.Any(selection => (selection & SelectionKind.Selection) == SelectionKind.Selection));
                isSelectionInControlDataArea = rows.Any(row => row.GetSelectedControlData(SelectionKind.Selection).Any());
                isColumnSelected = CurrentActiveState.IsNeedleColumnSelected;
                isRowSelected = rows.Any(d => d.IsRowSelected);
            }
            else {
                isSelectionInNeedleArea = false;
                isSelectionInControlDataArea = false;
                isColumnSelected = false;
                isRowSelected = false;
            }

            // Reset on every pass, so a window change or a null state never keeps an earlier true
            // value.
            isStateWithAlternatingKwLayersInColumns = false;
            if (CurrentActiveState != null) {
                if (CurrentActiveState is IDesignStateData or ITechnicStateData or IPatternElementStateData or IModuleStateData) {
                    isStateWithAlternatingKwLayersInColumns = CurrentActiveState.IsStateKw;
                    if (CurrentActiveState.IsStateKw && CurrentActiveState is IModuleStateData iModStateData) {
                        isStateWithAlternatingKwLayersInColumns = false /* other version: iModStateData.Module.ModuleType == ModuleTypes.KW (no such module type here) */;
                    }
                }
            }
            UpdateTitle();
        }

        private void UpdateTitle() {
            // If only rows selected, display different title
            if (isRowSelected && !isColumnSelected && !isSelectionInNeedleArea && !isSelectionInControlDataArea) {
                Title = Translation["DeleteRow_StartRibbonCommand"].ToString();
            }
            // Above we checked the cases, that only rows are selected. Now check if only Columns are selected
            else if (!isRowSelected && isColumnSelected && !isSelectionInNeedleArea && !isSelectionInControlDataArea) {
                if (isStateWithAlternatingKwLayersInColumns) {
                    Title = Translation["DeleteKwColumnPair_StartRibbonCommand"].ToString();
                }
                else {
                    Title = Translation["DeleteColumn_StartRibbonCommand"].ToString();
                }
            }
            else {
                Title = Translation["SelectionDeleteDlg_Dialog_Titel"].ToString();
            }
        }
        #endregion Private Methods
    }
}
