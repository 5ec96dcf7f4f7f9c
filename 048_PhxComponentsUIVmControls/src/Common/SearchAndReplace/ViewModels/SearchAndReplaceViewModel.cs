/*
 * Drives the search-and-replace dialog for a single document window. The constructor resolves the
 * business search object and the transaction and global-status services, and subscribes to their
 * events. It then initialises the business object with the project data, source state and target
 * state. Next it builds the search, result and exchange option view models (plus their
 * pattern-element counterparts), hooks their constraint collections and creates the commands, most
 * of which can only run when hit counts are non-zero. Property setters raise change notifications
 * only on real changes, and tab setters switch pattern-element mode in the business object through
 * UpdatePatternElementMode.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.Components.ViewModelFactory.ViewModel;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.ActiveDocumentWindowTitleControl;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Commands;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Extensions;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Table;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.Views;
using Phx.Components.UI.VmControls.Common.WindowTaskbar.HelpControl;
using Phx.Components.UI.VmControls.Common.WindowTaskbar.ViewModels;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels
{
    /// <summary>
    /// Viewmodel for searching and replacing states.
    /// Contains the business logic for searching and replacing states.
    /// </summary>
    [HelpTopic(HelpTopicId.SearchAndReplaceDialog)]
    public partial class SearchAndReplaceViewModel : ViewModelBase, IHotkeyConfigurationSearchAndReplaceViewModel
    {
        /// <summary>
        /// Backing fields for the AutoScroll properties, one per combination of search, result or
        /// exchange with control or needle data; all start false.
        /// </summary>
        private bool autoScrollResultControlData;

        private bool autoScrollResultNeedleData;

        private bool autoScrollExchangeNeedleData;

        private bool autoScrollSearchControlData;

        private bool autoScrollSearchNeedleData;

        private bool autoScrollExchangeControlData;

        private string debugText;

        /// <summary>
        /// Backing fields for the hit counters. Several of their setters also notify the computed
        /// "matches" and command-text properties that are derived from them.
        /// </summary>
        private int foundedControlDataCount;

        private int foundedKnittingElementCount;

        private int foundedNeedleDataCount;

        private int foundedExchangeControlDataCount;

        private int foundedExchangeKnittingElementCount;

        private int foundedExchangeNeedleDataCount;

        private int foundedReplaceResultCount;

        private int foundedExchangeResultCount;

        private int foundedSearchResultControlCount;


        private int foundedSearchResultNeedleCount;

        private int foundedSearchResultKnittingElementCount;

        private int foundedExchangeResultControlCount;

        private int foundedExchangeResultNeedleCount;

        private bool isAddSelectionRange;

        private bool isAddExchangeRange;

        private bool isPatternElementSearch;

        private bool isPatternElementReplaceExchange;

        private bool isRunning;

        private bool searchAndReplaceKnittingElementMode;

        private int selectedSearchDirectionIndex;

        private WorkingAreaItemViewModel selectedWorkingArea;

        private bool isWorkingAreaSelection;

        /// <summary>
        /// Starts in Color mode, matching the WorkingMode.Color passed to
        /// SearchAndReplaceBusiness.Init in the constructor.
        /// </summary>
        private WorkingMode resultMode = WorkingMode.Color;

        /// <summary>
        /// The replace tab starts as the selected result tab; every other result tab flag starts
        /// false.
        /// </summary>
        private bool isReplaceTabSelected = true;

        private bool isExchangeTabSelected;

        private bool isExchangePatternElementTabSelected;

        private bool isReplacePatternElementTabSelected;

        private bool wasReplaceTabSelected;

        private bool wasExchangeTabSelected;

        private bool wasReplacePatternElementTabSelected;

        private bool wasExchangePatternElementTabSelected;

        /// <summary>
        /// The normal search tab starts selected. The constructor clears this field directly when a
        /// temporary pattern element is being edited, so the pattern search tab is selected
        /// instead.
        /// </summary>
        private bool isNormalSearchTabSelected = true;

        private bool isPatternSearchTabSelected;

        private bool wasNormalSearchTabSelected;

        private bool wasPatternSearchTabSelected;

        private bool wasAdditiveSearchSelected;

        private bool isListEditingTableOpen;

        private bool isTrashIconVisible;

        /// <summary>
        /// Holds the selectable working areas. It is filled by InitSearchArea during construction,
        /// before the constructor looks up the Selection entry, so lookups here return null only
        /// when no item has the requested WorkingArea.
        /// </summary>
        private readonly ObservableCollection<WorkingAreaItemViewModel> searchAreaItems = new ObservableCollection<WorkingAreaItemViewModel>();

        private readonly List<StateDataChangedMessage> stateDataChanges = new List<StateDataChangedMessage>();

        /// <summary>
        /// Resolved through dependency injection by the property initializer, which runs before the
        /// constructor body. The constructor's call to Init therefore always targets this instance
        /// before any command can use it.
        /// </summary>
        public Business.ISearchAndReplace SearchAndReplaceBusiness { get; } = DependencyInjectionFactory.GetInstance<Business.ISearchAndReplace>();

        /// <summary>
        /// Wires the view model to the dialog and the document. isInitial only decides whether the
        /// current drawing attributes are copied into the search and result constraints at the end;
        /// hit-dependent commands start disabled until counts are set.
        /// </summary>
        public SearchAndReplaceViewModel(SearchAndReplaceDialogViewModel searchAndReplaceDialogViewModel, IDocumentWindowDrawingViewViewModelBase documentWindowViewModel, bool isInitial)
        {
            DialogViewModel = searchAndReplaceDialogViewModel;
            DocumentWindowViewModel = documentWindowViewModel;

            // Only design-view windows that expose a design-view options view model get this
            // subscription; other document window types skip it.
            if (DocumentWindowViewModel is IDocumentWindowDesignViewViewModel vm && vm.VmfDesignViewOptionsViewModel != null)
            {
                vm.VmfDesignViewOptionsViewModel.Changed += VmfRasterViewOptionsBaseViewModel_Changed;
            }

            // These handlers are attached to the target state, the transaction manager and the
            // global status. Nothing in this constructor detaches them, so the services keep a
            // reference to this view model.
            SearchTargetStateData.Changed += OnStateDataChanged;
            var transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionManager.TransactionStarted += OnTransactionStarted;
            transactionManager.TransactionClosed += OnTransactionClosed;
        
            // Must run before Init, because Init receives
            // PatternProjectDataViewModel.PatternProjectData for the target state's project.
            PatternProjectDataViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(SearchTargetStateData.PatternProject);

            GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            GlobalStatus.CurrentEdgingTypeChanged += OnGlobalStatusEdgingTypeChanged;
            // Computed once and shared by the three GenerateCategories calls below, so search,
            // result and exchange all offer the same attribute set.
            List<DrawingAttributeKind> searchableAttributes = GetSearchAbleDrawingAttributes();
            // Starts the business object on the complete working area, in colour mode, searching
            // upward, with whatever edging type GlobalStatus reports at this moment.
            SearchAndReplaceBusiness.Init(PatternProjectDataViewModel.PatternProjectData, SearchSourceStateData, SearchTargetStateData, WorkingArea.Complete /* other version: WorkingArea.Pieces */, WorkingMode.Color, SearchDirection.Up /* other version: SearchDirection.Global */, GlobalStatus.CurrentEdgingType);
            IsWorkingAreaSelection = false;
            InitSearchArea();
            // Constructor flags: the search option passes true first, the result option passes
            // false/false, and the exchange option passes true last. Each one's control and needle
            // constraint collections get their own change handler.
            SearchOptionViewModel = new SearchOrReplaceOptionViewModel(this, GenerateCategories(true, searchableAttributes), true, false);
            SearchOptionViewModel.ControlDataConstraints.CollectionChanged += OnSearchControlDataCollectionChanged;
            SearchOptionViewModel.NeedleDataConstraints.CollectionChanged += OnSearchNeedleDataCollectionChanged;
            ResultOptionViewModel = new SearchOrReplaceOptionViewModel(this, GenerateCategories(false, searchableAttributes), false, false);
            ResultOptionViewModel.ControlDataConstraints.CollectionChanged += OnResultControlDataCollectionChanged;
            ResultOptionViewModel.NeedleDataConstraints.CollectionChanged += OnResultNeedleDataCollectionChanged;
            ExchangeOptionViewModel = new SearchOrReplaceOptionViewModel(this, GenerateCategories(false, searchableAttributes), false, true);
            ExchangeOptionViewModel.ControlDataConstraints.CollectionChanged += OnExchangeControlDataCollectionChanged;
            ExchangeOptionViewModel.NeedleDataConstraints.CollectionChanged += OnExchangeNeedleDataCollectionChanged;

            // Pattern-element counterparts of the three options, using the same search, replace
            // and exchange flag pattern.
            SearchPatternElementOptionViewModel = new SearchAndReplacePatternElementOptionViewModel(this, true, false);
            ReplacePatternElementOptionViewModel = new SearchAndReplacePatternElementOptionViewModel(this, false, false);
            ExchangePatternElementOptionViewModel = new SearchAndReplacePatternElementOptionViewModel(this, false, isExchange: true);

            // Called only after all six option view models exist, because the used flags are
            // derived from them.
            UpdateUsedFlags();

            // Hotkeys are looked up per action under the
            // IHotkeyConfigurationSearchAndReplaceViewModel type, which this class implements. The
            // enablement predicates tie the commands to the current search, replace and exchange
            // hits.
            MoveToNextHitCommand = new ActionRibbonCommand(OnMoveToNextHitCommandExecute, HasAnySearchResults) { HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.FindNext, typeof(IHotkeyConfigurationSearchAndReplaceViewModel)) };
            ReplaceAllCommand = new ActionRibbonCommand(OnReplaceAllCommandExecute, HasAnyReplaceResults) { HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ReplaceAll, typeof(IHotkeyConfigurationSearchAndReplaceViewModel)) };
            ReplaceAndFindNextCommand = new ActionRibbonCommand(OnReplaceAndFindNextCommandExecute, OnReplaceAndFindNextCommandCanExecute) { HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.ReplaceAndFindNext, typeof(IHotkeyConfigurationSearchAndReplaceViewModel)) };
            // Setting the backing field bypasses the normal-tab setter, so no notification is
            // raised for it. The pattern tab property setter then runs and turns
            // IsPatternElementSearch on, which also updates the business object.
            if (DialogViewModel.IsTemporaryPatternElementOpenedForEditing)
            {
                isNormalSearchTabSelected = false;
                IsPatternSearchTabSelected = true;
            }
            MoveToFirstHitCommand = new ActionCommand(OnMoveToFirstHitCommandExecute, HasAnySearchResults);
            SelectSearchHitsCommand = new ActionCommand(OnSelectSearchHitsCommandExecute, HasAnySearchResults);
            ProtectSearchHitsCommand = new ActionCommand(OnProtectSearchHitsCommandExecute, HasAnySearchResults);
            UnProtectSearchHitsCommand = new ActionCommand(OnUnProtectSearchHitsCommandExecute, HasAnySearchResults);
            RemoveAllResultConstraintCommand = new ActionRibbonCommand(OnRemoveAllResultConstraintCommandExecute) { ImageSourceSmallKey = "Trash16" };
            RemoveAllSearchConstraintCommand = new ActionRibbonCommand(OnRemoveAllSearchConstraintCommandExecute) { ImageSourceSmallKey = "Trash16" };
            RemoveAllConstraintsCommand = new ActionRibbonCommand(OnRemoveAllConstraintsCommandExecute, OnRemoveAllConstraintsCommandCanExecute) { ImageSourceSmallKey = "Trash16" };
            ShowListEditingControlCommand = new ActionCommand(OnShowListEditingControlCommandExecute);
            ApplyCurrentDrawingAttributesToResultConstraintCommand = new ActionRibbonCommand(OnApplyCurrentDrawingAttributesToResultConstraintCommandExecute) { ImageSourceSmallKey = "PasteBlue16" };
            ApplySearchPatternElementToResultCommand = new ActionCommand(OnApplySearchPatternElementCommandExecute, OnApplySearchPatternElementCommandCanExecute);
            ShowListTableCommand = new ActionCommand(OnShowListTableCommandExecute);
            OverwriteItemInListCommand = new ActionCommand(OnOverwriteItemInListCommandExecute, OnOverwriteItemInListCommandCanExecute);
            AddItemAsNewItemToListCommand = new ActionCommand(OnAddItemAsNewItemToListCommandExecute, OnAddItemAsNewItemToListCommandCanExecute);
            AddItemToDialogCommand = new ActionCommand(OnAddItemToDialogCommandExecute, OnAddItemToDialogCommandCanExecute);
            ApplyCurrentDrawingAttributesToSearchConstraintCommand = new ActionRibbonCommand(OnApplyCurrentDrawingAttributesToSearchConstraintCommandExecute) { ImageSourceSmallKey = "PasteBlue16" };
            ApplySearchConstraintToResultConstraintCommand = new ActionRibbonCommand(OnApplySearchConstraintToResultConstraintCommandExecute) { ImageSourceSmallKey = "PasteSearchAttributes16" };
            ExchangeAllResultsCommand = new ActionCommand(OnExchangeAllResultsCommandExecute, HasAnyExchangeResults);

            //init done
            isRunning = true;

            // When the target state already has a selection, the Selection working area is
            // preselected and selection mode is switched on.
            if (SearchTargetStateData.IsSelected)
            {
                SelectedWorkingArea = searchAreaItems.FirstOrDefault(itm => itm.WorkingArea == WorkingArea.Selection);
                IsWorkingAreaSelection = true;
            }

            // Automatic copying of drawing attributes happens only on the initial open and never
            // while a temporary pattern element is being edited. The search constraints are filled
            // before the result constraints.
            if (ApplyCurrentDrawingAttributesToSearchConstraintCommand.CanExecute() && !DialogViewModel.IsTemporaryPatternElementOpenedForEditing && isInitial)
            {
                ApplyCurrentDrawingAttributesToSearchConstraintCommand.Execute();
            }

            if (ApplyCurrentDrawingAttributesToResultConstraintCommand.CanExecute() && !DialogViewModel.IsTemporaryPatternElementOpenedForEditing && isInitial)
            {
                ApplyCurrentDrawingAttributesToResultConstraintCommand.Execute();
            }

            // Both of these are created last. TableListSearchAndReplaceControlViewModel receives
            // this fully initialised instance.
            ActiveDocumentWindowTitleControlViewModel = new ActiveDocumentWindowTitleControlViewModel() { CurrentDocumentViewModelBase = DocumentWindowViewModel };
            TableListSearchAndReplaceControlViewModel = new TableListSearchAndReplaceControlViewModel(this);
        }

        /// <summary>
        /// Each execution flips the table section between open and closed; the property setter
        /// resizes the dialog.
        /// </summary>
        private void OnShowListEditingControlCommandExecute() => IsListEditingTableOpen = !IsListEditingTableOpen;

        public SearchAndReplaceDialogViewModel DialogViewModel { get; set; }

        private void VmfRasterViewOptionsBaseViewModel_Changed(object sender, EventArgs<DesignViewOptionProperties> e)
        {
            if (true /* other version: e.Argument != DesignViewOptionProperties.MarkMatch */ || SearchSourceStateData == SearchAndReplaceBusiness.SearchSourceStateData)
            {
                return;
            }

            // The source state is switched before counting, so UpdateSearchResultCount and
            // UpdateUsedFlags see the new state.
            SearchAndReplaceBusiness.ChangeSourceState(SearchSourceStateData);
            UpdateSearchResultCount();
            UpdateUsedFlags();
        }

        /// <summary>
        /// This is the Document where the SearchAndReplace is working on with all control- and knittingelement data.
        /// </summary>
        public IDocumentWindowDrawingViewViewModelBase DocumentWindowViewModel { get; }

        public ActiveDocumentWindowTitleControlViewModel ActiveDocumentWindowTitleControlViewModel { get; }

        public TableListSearchAndReplaceControlViewModel TableListSearchAndReplaceControlViewModel { get; }

        public bool IsKnittingElementHitsVisible => false /* other version: SearchTargetStateData.StateKind == StateKind.PlatePattern */ ||
                                                    false /* other version: SearchTargetStateData.StateKind == StateKind.PlateStructure */;
        /// <summary>
        /// Resizes the dialog as the table section opens or closes, then notifies. Dialog must be a
        /// Views.SearchAndReplaceDialog, otherwise the casts throw.
        /// </summary>
        public bool IsListEditingTableOpen
        {
            get => isListEditingTableOpen;
            set
            {
                if (isListEditingTableOpen != value)
                {
                    isListEditingTableOpen = value;
                    //Open dialog wider to have more space for the table section
                    if (value && DialogViewModel.Dialog.Width < 1410)
                    {
                        DialogViewModel.Dialog.Width = 1410;
                        DialogViewModel.Dialog.MinWidth = 1185;
                    }
                    var searchGroup = ((Views.SearchAndReplaceDialog)DialogViewModel.Dialog).SearchAndReplaceView.GroupBoxSearch;
                    var replaceGroup = ((Views.SearchAndReplaceDialog)DialogViewModel.Dialog).SearchAndReplaceView.GroupBoxReplace;
                    var optionsGroup = ((Views.SearchAndReplaceDialog)DialogViewModel.Dialog).SearchAndReplaceView.StackPanelOptions;
                    // Adds a fixed 60 to the widths of the three visible sections. For example,
                    // 400 + 350 + 300 + 60 gives 1110. It is computed in both directions but used
                    // only when the table closes.
                    var widthWithoutList = searchGroup.ActualWidth + replaceGroup.ActualWidth + optionsGroup.ActualWidth + 60;
                    //Collapse table section
                    if (!value)
                    {
                        // MinWidth is lowered before Width. If Width were set first, the previous
                        // MinWidth, such as 1185, could keep the dialog from shrinking to a
                        // smaller value like 1110.
                        DialogViewModel.Dialog.MinWidth = widthWithoutList;
                        DialogViewModel.Dialog.Width = widthWithoutList;
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        public SearchAndReplacePatternElementOptionViewModel ReplacePatternElementOptionViewModel { get; }

        public SearchAndReplacePatternElementOptionViewModel ExchangePatternElementOptionViewModel { get; }

        public SearchAndReplacePatternElementOptionViewModel SearchPatternElementOptionViewModel { get; }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// All six AutoScroll properties compare through the getter and notify only when the value
        /// actually changes.
        /// </summary>
        public bool AutoScrollSearchNeedleData
        {
            get => autoScrollSearchNeedleData;
            set
            {
                if (AutoScrollSearchNeedleData != value)
                {
                    autoScrollSearchNeedleData = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool AutoScrollSearchControlData
        {
            get => autoScrollSearchControlData;
            set
            {
                if (AutoScrollSearchControlData != value)
                {
                    autoScrollSearchControlData = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool AutoScrollResultControlData
        {
            get => autoScrollResultControlData;
            set
            {
                if (AutoScrollResultControlData != value)
                {
                    autoScrollResultControlData = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool AutoScrollExchangeControlData
        {
            get => autoScrollExchangeControlData;
            set
            {
                if (AutoScrollExchangeControlData != value)
                {
                    autoScrollExchangeControlData = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool AutoScrollResultNeedleData
        {
            get => autoScrollResultNeedleData;
            set
            {
                if (AutoScrollResultNeedleData != value)
                {
                    autoScrollResultNeedleData = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool AutoScrollExchangeNeedleData
        {
            get => autoScrollExchangeNeedleData;
            set
            {
                if (AutoScrollExchangeNeedleData != value)
                {
                    autoScrollExchangeNeedleData = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// When pattern-element search is switched on, selection mode is cleared, the direction
        /// index is reset and the selection is rechecked. In both directions the business object
        /// gets the new value together with the current replace/exchange flag, before the change is
        /// announced.
        /// </summary>
        public bool IsPatternElementSearch
        {
            get => isPatternElementSearch;
            set
            {
                if (IsPatternElementSearch != value)
                {
                    isPatternElementSearch = value;
                    if (isPatternElementSearch)
                    {
                        //if IsPatternElementSearch is active SearchArea has to be set to WorkingArea.Pieces
                        SelectedWorkingArea = searchAreaItems.FirstOrDefault(itm => false /* other version: itm.WorkingArea == WorkingArea.Pieces */);
                        IsWorkingAreaSelection = false;
                        //  when switching tabs search needle only the first occurrence on the selected piece(s) otherwise the result list will be empty
                        SelectedSearchDirectionIndex = 0;
                        CheckIfSelectionIsPresent();
                    }
                    SearchAndReplaceBusiness.UpdatePatternElementMode(value, IsPatternElementReplaceExchange);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Only selecting this tab forces pattern-element search on. Deselecting it changes nothing
        /// else, because the normal tab setter is what turns the mode off.
        /// </summary>
        public bool IsPatternSearchTabSelected { get => isPatternSearchTabSelected; set
            {
                if (IsPatternSearchTabSelected != value)
                {
                    isPatternSearchTabSelected = value;
                    if (isPatternSearchTabSelected)
                    {
                        IsPatternElementSearch = true;
                    }
                    OnAutoPropertyChanged();
                } }
        }

        /// <summary>
        /// Mirror of the pattern tab: becoming true switches pattern-element search off, while
        /// becoming false leaves the mode untouched.
        /// </summary>
        public bool IsNormalSearchTabSelected
        {
            get => isNormalSearchTabSelected; set
            {
                if (IsNormalSearchTabSelected != value)
                {
                    isNormalSearchTabSelected = value;
                    if (isNormalSearchTabSelected)
                    {
                        IsPatternElementSearch = false;
                    }
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Same reset sequence as IsPatternElementSearch, but here the business object receives the
        /// current search flag together with the new replace/exchange value.
        /// </summary>
        public bool IsPatternElementReplaceExchange
        {
            get => isPatternElementReplaceExchange;
            set
            {
                if (IsPatternElementReplaceExchange != value)
                {
                    isPatternElementReplaceExchange = value;
                    if (isPatternElementReplaceExchange)
                    {
                        SelectedWorkingArea = searchAreaItems.FirstOrDefault(itm => false /* other version: itm.WorkingArea == WorkingArea.Pieces */);
                        IsWorkingAreaSelection = false;
                        SelectedSearchDirectionIndex = 0;
                        CheckIfSelectionIsPresent();
                    }
                    SearchAndReplaceBusiness.UpdatePatternElementMode(IsPatternElementSearch, value);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Result/Replace always overwrite and use the same general search attributes as the search. For that reason we need this seperate command
        /// </summary>
        public ActionRibbonCommand ApplyCurrentDrawingAttributesToResultConstraintCommand { get; }

        /// <summary>
        /// Result/Replace always overwrite and use the same general search attributes as the search and apply the needle
        /// search data of a pattern element to the result/replace viewmodel
        /// </summary>
        public ActionCommand ApplySearchPatternElementToResultCommand { get; }

        /// <summary>
        /// Command that activates/deactivates the list table section
        /// </summary>
        public ActionCommand ShowListTableCommand { get; }

        public ActionCommand AddItemAsNewItemToListCommand { get; }

        public ActionCommand OverwriteItemInListCommand { get; }

        public ActionCommand AddItemToDialogCommand { get; }

        /// <summary>
        /// Some of the search attributes does not apply immediatly to a State (Lock, ColorTransfer, ...) and needs the ApplyAttributes command
        /// </summary>
        public ActionRibbonCommand ApplyCurrentDrawingAttributesToSearchConstraintCommand { get; }

        /// <summary>
        /// Apply the search constrains to the result constraints
        /// </summary>
        public ActionRibbonCommand ApplySearchConstraintToResultConstraintCommand { get; }

        /// <summary>
        /// The checkbox depends on current ReplaceMode, WorkingArea... if it is fast Replace => true
        /// </summary>
        public bool CanReplaceStepByStep
        {
            // Plain auto-property: setting it raises no change notification, so a bound view only
            // sees the value it had when it was read.
            get; set;
        }

        /// <summary>
        /// Plain auto-property without change notification.
        /// </summary>
        public bool AddSearchSelectionAdditive { get; set; }

        /// <summary>
        /// Only used for Debug
        /// </summary>
        public string DebugText { get => debugText; set { debugText = value; OnAutoPropertyChanged(); } }

        /// <summary>
        /// Enabled only while HasAnyExchangeResults allows it.
        /// </summary>
        public ActionCommand ExchangeAllResultsCommand { get; }

        public int FoundedControlDataCount
        {
            get => foundedControlDataCount;
            set
            {
                if (FoundedControlDataCount != value)
                {
                    foundedControlDataCount = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Besides its own notification, this also notifies SearchMatchesWithKnittingElementCount,
        /// which depends on it.
        /// </summary>
        public int FoundedKnittingElementCount
        {
            get => foundedKnittingElementCount;
            set
            {
                if (FoundedKnittingElementCount != value)
                {
                    foundedKnittingElementCount = value;
                    OnPropertyChanged(() => SearchMatchesWithKnittingElementCount);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The needle count feeds both computed match properties, so both are notified before the
        /// property's own change.
        /// </summary>
        public int FoundedNeedleDataCount
        {
            get => foundedNeedleDataCount;
            set
            {
                if (FoundedNeedleDataCount != value)
                {
                    foundedNeedleDataCount = value;
                    OnPropertyChanged(() => SearchMatchesWithKnittingElementCount);
                    OnPropertyChanged(() => SearchMatchesWithoutKnittingElementCount);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// ReplaceAllResultsCommandText depends on this count, so a changed value refreshes the
        /// command label as well.
        /// </summary>
        public int FoundedReplaceResultCount
        {
            get => foundedReplaceResultCount;
            set
            {
                if (FoundedReplaceResultCount != value)
                {
                    foundedReplaceResultCount = value;
                    OnPropertyChanged(() => ReplaceAllResultsCommandText);
                    OnAutoPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Refreshes ExchangeAllResultsCommandText together with the count.
        /// </summary>
        public int FoundedExchangeResultCount
        {
            get => foundedExchangeResultCount;
            set
            {
                if (FoundedExchangeResultCount != value)
                {
                    foundedExchangeResultCount = value;
                    OnPropertyChanged(() => ExchangeAllResultsCommandText);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Notifies both exchange match properties because each of them depends on the needle
        /// count.
        /// </summary>
        public int FoundedExchangeNeedleDataCount
        {
            get => foundedExchangeNeedleDataCount;
            set
            {
                if (FoundedExchangeNeedleDataCount != value)
                {
                    foundedExchangeNeedleDataCount = value;
                    OnPropertyChanged(() => ExchangeMatchesWithKnittingElementCount);
                    OnPropertyChanged(() => ExchangeMatchesWithoutKnittingElementCount);
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Notifies the same two exchange match properties as the needle counter, so either count
        /// changing refreshes them.
        /// </summary>
        public int FoundedExchangeControlDataCount
        {
            get => foundedExchangeControlDataCount;
            set
            {
                if (FoundedExchangeControlDataCount != value)
                {
                    foundedExchangeControlDataCount = value;
                    OnPropertyChanged(() => ExchangeMatchesWithKnittingElementCount);
                    OnPropertyChanged(() => ExchangeMatchesWithoutKnittingElementCount);
                    OnAutoPropertyChanged();
                }
            }
        }
    }
}
