/*
 * Drives a tabbed setup editor. It builds one container view model per setup area, shows the
 * visible ones through a sorted, live-filtered collection view, and tracks which container and
 * main tab are active. Switching tabs first saves the table filter of the tab being left into the
 * shared general options (the duplicate slot when IsDuplicate is set), then pushes that stored
 * filter into the tables of the new tab, so a filter choice follows the user from tab to tab.
 * Machine data events keep container visibility in step with the current machine, and the zoom
 * factor is stored through InterProcessData. Only one non-modal duplicate editor can be open at a
 * time, and Cleanup removes the event handlers the constructors attach.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Data;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.Dialogs.Common.Container;
using Phx.Components.UI.Dialogs.Common.SetupEditor;
using Phx.Components.UI.VmControls.Common.SetupEditor.MainContainer;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.Status;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Common.SetupEditor
{
    /// <summary>
    /// Implements the hotkey interface so that HotkeyConfiguration can resolve editor actions such
    /// as zoom against this instance in HandleHotKey.
    /// </summary>
    public class SetupEditorViewModel: ToolWindowContentViewModelBase, IHotkeyConfigurationSetupEditorControlViewModel
    {
        /// <summary>
        /// Backing field for ActiveMainTab. Until a tab is chosen it holds the enum's default
        /// value, and that default is what the first StoreActiveTableFilter call in each
        /// constructor switches on.
        /// </summary>
        private SetupEditorTab activeMainTab;
        /// <summary>
        /// Current zoom factor, loaded in the constructor and changed through ScaleFactor, ZoomUp
        /// and ZoomDown. Only the two zoom methods keep it between ZoomMinimum and ZoomMaximum; the
        /// ScaleFactor setter accepts any value.
        /// </summary>
        private double scaleFactor;
        /// <summary>
        /// One zoom step is 0.05, so going from 1.0 to 2.0 takes 20 steps.
        /// </summary>
        private const double ZoomStepSize = 0.05;
        /// <summary>
        /// ZoomUp and ZoomDown check these bounds before stepping. A step that would cross a bound
        /// is dropped, not clamped: at 1.98, ZoomUp does nothing because 1.98 + 0.05 = 2.03 exceeds
        /// 2.
        /// </summary>
        private const double ZoomMinimum = 1d;
        private const double ZoomMaximum = 2d;
        /// <summary>
        /// Backing field for ActiveViewModel. The setter compares by reference, so assigning the
        /// container that is already active does nothing.
        /// </summary>
        private ContainerViewModelBase<SetupEditorTab> activeViewModel;
        /// <summary>
        /// Non-null while a duplicate editor window is open. The command's CanExecute handler reads
        /// it to allow only one such window, and OnDuplicateWindowClosed sets it back to null.
        /// </summary>
        private ISetupEditorDialog duplicateDialog;

        #region Constructor

        /// <summary>
        /// Builds the editor for a pattern project. The isDuplicate flag decides whether every
        /// table filter read and write in this class uses the duplicate slot of the general
        /// options. The chained private constructor creates the commands before this body runs.
        /// </summary>
        public SetupEditorViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, bool isDuplicate) : this()
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsDuplicate = isDuplicate;

            // Assigned to the field rather than through ScaleFactor, so the loaded value is not
            // written back to InterProcessData and no change notification is raised during
            // construction.
            scaleFactor = InterProcessData.GetSetupEditorZoomFactor();

            // TakeDown is created for every project kind because it becomes the first active
            // container and Cleanup calls it without a null check. Its translated title is read
            // again in OnLanguageChanged.
            TakeDownContainerViewModel = new TakeDownContainerViewModel(this)
            {
                Title = Translation["PatternParameters_Label_PresetSetupData"].ToString(),
                ShowTitle = true,
            };
            // These containers exist for every project kind. That is why the ActiveMainTab setter,
            // SetActiveTableFilter and Cleanup use them without null checks.
            StitchLengthContainerViewModel = new StitchLengthContainerViewModel(this);
            CarriageSpeedContainerViewModel = new CarriageSpeedContainerViewModel(this);
            CycleContainerViewModel = new CycleContainerViewModel(this);
            ColumnCycleContainerViewModel = new ColumnCycleContainerViewModel(this);
            RackingCorrectionContainerViewModel = new RackingCorrectionContainerViewModel(this);
            PresserFootCorrectionContainerViewModel = new PresserFootCorrectionContainerViewModel(this);

            // Only the Pattern kind gets the yarn carrier, Fournisseur, measure wheel, comment,
            // stitch density, Sintral and needle bed distance containers. For any other kind these
            // properties stay null, and the code that uses them checks for null.
            switch (PatternProjectDataViewModel.ProjectKind)
            {
                case PatternProjectKind.Pattern:
                // case PatternProjectKind.DoubleBed: (other version)
                    YarnCarrierContainerViewModel = new YarnCarrierContainerViewModel(this);
                    FournisseurContainerViewModel = new FournisseurContainerViewModel(this);
                    YarnMeasureWheelContainerViewModel = new YarnMeasureWheelContainerViewModel(this);
                    CommentContainerViewModel = new PatternCommentContainerViewModel(this);
                    StitchDensityContainerViewModel = new StitchDensityContainerViewModel(this);
                    // Sintral gets a separator and a translated title. OnLanguageChanged refreshes
                    // that title whenever the container exists.
                    SintralContainerViewModel = new SintralContainerViewModel(this)
                    {
                        ShowSeparator = true,
                        Title = Translation["OtherToolwinExpand"].ToString(),
                    };
                    NeedleBedDistanceContainerViewModel = new NeedleBedDistanceContainerViewModel(this);
                    break;

                // Other version (project kinds this version does not have):
                // case PatternProjectKind.Shape:
                //     YarnCarrierContainerViewModel = new YarnCarrierContainerViewModel(this);
                //     CommentContainerViewModel = new ShapeCommentContainerViewModel(this);
                //     break;
                //
                // case PatternProjectKind.Fasonstricken:
                //     FournisseurContainerViewModel = new FournisseurContainerViewModel(this);
                //     break;
                //
                // case PatternProjectKind.Tubular:
                //     YarnCarrierContainerViewModel = new YarnCarrierContainerViewModel(this);
                //     FournisseurContainerViewModel = new FournisseurContainerViewModel(this);
                //     break;
                //
                // case PatternProjectKind.Strip:
                // case PatternProjectKind.Panel:
                //     YarnCarrierContainerViewModel = new YarnCarrierContainerViewModel(this);
                //     FournisseurContainerViewModel = new FournisseurContainerViewModel(this);
                //     StitchDensityContainerViewModel = new StitchDensityContainerViewModel(this);
                //     SintralContainerViewModel = new SintralContainerViewModel(this)
                //     {
                //         ShowSeparator = true,
                //         Title = Translation["OtherToolwinExpand"].ToString(),
                //     };
                //     break;
            }

            // Handlers are attached only when a pattern collection exists. Cleanup tests the same
            // condition before detaching them, so the two places must stay in step.
            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                // A machine exchange re-runs UpdateMachineDependencies, which re-evaluates
                // container visibility and moves the feed wheel handler onto the current machine
                // data.
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineExchange;
                // UpdateMachineDependencies removes and re-adds this handler at the end of the
                // constructor, so one handler remains attached to this feed wheel after
                // construction.
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged += this.OnFeedWheelOnDataChanged;
                // Lets bindings refresh CurrentSinglePatternDataViewModel, which has no backing
                // field and only forwards the collection's current pattern.
                PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += OnCurrentSinglePatternChanged;
            }

            // The list has a slot for every container, including ones left null for this project
            // kind. VisibilityFilter drops the null entries because null fails its type test, and
            // OnLanguageChanged skips them explicitly. The display order comes from SortIndex, not
            // from the order of this list.
            ContainerViewModels = [
                    TakeDownContainerViewModel,
                    YarnCarrierContainerViewModel,
                    FournisseurContainerViewModel,
                    YarnMeasureWheelContainerViewModel,
                    StitchLengthContainerViewModel,
                    CarriageSpeedContainerViewModel,
                    CycleContainerViewModel,
                    ColumnCycleContainerViewModel,
                    RackingCorrectionContainerViewModel,
                    CommentContainerViewModel,
                    PresserFootCorrectionContainerViewModel,
                    ColorContainerViewModel,
                    StitchDensityContainerViewModel,
                    SintralContainerViewModel,
                    NeedleBedDistanceContainerViewModel
                ];

            // This runs before the collection view exists. The ActiveViewModel setter first calls
            // StoreActiveTableFilter for the still-default ActiveMainTab, then sets ActiveMainTab
            // to TakeDown's ContainerValue, which pushes the stored filter into both TakeDown
            // tables. If that value already equals the default, the main-tab setter changes
            // nothing.
            ActiveViewModel = TakeDownContainerViewModel;

            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                var isPresserFootVisible = false /* other version: PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.ElectronicPresserFeed2 || 
                                           PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.ElectronicPresserFeed3 */;
                this.PresserFootCorrectionContainerViewModel.IsVisible = isPresserFootVisible;
            }

            //Initialize dummy ContainerViewModel to get Name of Property IsVisible when the window is initialized
            ContainerViewModelBase<SetupEditorTab> dummyItem = null as ContainerViewModelBase<SetupEditorTab>;

            // The view wraps ContainerViewModels directly. Its filter hides null slots and any
            // container whose IsVisible is false.
            ContainerListCollectionView = new ListCollectionView(ContainerViewModels)
            {
                Filter = new Predicate<object>(VisibilityFilter),
            };

            // Visible containers are ordered by SortIndex, ascending.
            ContainerListCollectionView.SortDescriptions.Add(new(Property.NameOf(() => dummyItem.SortIndex), System.ComponentModel.ListSortDirection.Ascending));
            // Live filtering is switched on only when the view reports that it can change it. Once
            // it is on, a container that flips IsVisible, for example in
            // UpdateMachineDependencies, is shown or hidden without a manual Refresh, provided the
            // container raises PropertyChanged for IsVisible.
            if (ContainerListCollectionView.CanChangeLiveFiltering)
            {
                ContainerListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                ContainerListCollectionView.IsLiveFiltering = true;
            }
            // Live sorting is also keyed on IsVisible, so a visibility change re-runs the
            // SortIndex ordering for that item.
            if (ContainerListCollectionView.CanChangeLiveSorting)
            {
                ContainerListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                ContainerListCollectionView.IsLiveSorting = true;
            }
            // Applies the machine-dependent visibility and reattaches the feed wheel handler once
            // all containers and the view are in place.
            UpdateMachineDependencies();

            // Only Pattern projects may change the reporting state. The property is get-only, so
            // it can be set only inside a constructor.
            this.CanChangeReportingStateProject = false;
            if (PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Pattern || false /* other version: PatternProjectDataViewModel.ProjectKind == PatternProjectKind.DoubleBed */)
            {
                this.CanChangeReportingStateProject = true;
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the computed CurrentSinglePatternDataViewModel, which has no
        /// setter of its own to do so.
        /// </summary>
        private void OnCurrentSinglePatternChanged(object sender, EventArgs<ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel> e)
        {
            this.OnPropertyChanged(() => CurrentSinglePatternDataViewModel);
        }

        /// <summary>
        /// Builds the editor for the template editor. IsDuplicate is false and
        /// IsUsedInTemplateEditor is true, which later skips the Ypi table filter and leaves
        /// Fournisseur visibility alone. All containers are created regardless of project kind,
        /// except YarnMeasureWheel and Comment, which stay null. CanChangeReportingStateProject
        /// keeps its default of false.
        /// </summary>
        public SetupEditorViewModel(IPatternProjectDataViewModel patternProjectDataViewModel) : this()
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsDuplicate = false;
            IsUsedInTemplateEditor = true;

            scaleFactor = InterProcessData.GetSetupEditorZoomFactor();

            TakeDownContainerViewModel = new TakeDownContainerViewModel(this)
            {
                Title = Translation["PatternParameters_Label_PresetSetupData"].ToString(),
                ShowTitle = true,
            };
            YarnCarrierContainerViewModel = new YarnCarrierContainerViewModel(this);
            StitchLengthContainerViewModel = new StitchLengthContainerViewModel(this);
            CarriageSpeedContainerViewModel = new CarriageSpeedContainerViewModel(this);
            CycleContainerViewModel = new CycleContainerViewModel(this);
            ColumnCycleContainerViewModel = new ColumnCycleContainerViewModel(this);
            FournisseurContainerViewModel = new FournisseurContainerViewModel(this);
            RackingCorrectionContainerViewModel = new RackingCorrectionContainerViewModel(this);
            PresserFootCorrectionContainerViewModel = new PresserFootCorrectionContainerViewModel(this);
            // ColorContainerViewModel is created only in this constructor, so it is null in the
            // pattern-project editor and Cleanup handles it with a null check.
            ColorContainerViewModel = new ColorContainerViewModel(this);
            StitchDensityContainerViewModel = new StitchDensityContainerViewModel(this);
            SintralContainerViewModel = new SintralContainerViewModel(this)
            {
                ShowSeparator = true,
                Title = Translation["OtherToolwinExpand"].ToString(),
            };
            NeedleBedDistanceContainerViewModel = new NeedleBedDistanceContainerViewModel(this);

            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged += OnMachineExchange;
                PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged += this.OnFeedWheelOnDataChanged;
                PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged += OnCurrentSinglePatternChanged;
            }

            ContainerViewModels = [
                    TakeDownContainerViewModel,
                    YarnCarrierContainerViewModel,
                    FournisseurContainerViewModel,
                    YarnMeasureWheelContainerViewModel,
                    StitchLengthContainerViewModel,
                    CarriageSpeedContainerViewModel,
                    CycleContainerViewModel,
                    ColumnCycleContainerViewModel,
                    RackingCorrectionContainerViewModel,
                    CommentContainerViewModel,
                    PresserFootCorrectionContainerViewModel,
                    ColorContainerViewModel,
                    StitchDensityContainerViewModel,
                    SintralContainerViewModel,
                    NeedleBedDistanceContainerViewModel
                ];

            // TakeDown is made the first tab here too, before the view is built, with the same
            // store-then-apply filter sequence as in the other constructor.
            ActiveViewModel = TakeDownContainerViewModel;

            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                var isPresserFootVisible = false /* other version: PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.ElectronicPresserFeed2 || 
                                           PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.ElectronicPresserFeed3 */;
                this.PresserFootCorrectionContainerViewModel.IsVisible = isPresserFootVisible;
            }

            //Initialize dummy ContainerViewModel to get Name of Property IsVisible when the window is initialized
            ContainerViewModelBase<SetupEditorTab> dummyItem = null as ContainerViewModelBase<SetupEditorTab>;

            // Same view setup as in the other constructor. Here the method group converts to
            // Predicate<object> implicitly.
            ContainerListCollectionView = new ListCollectionView(ContainerViewModels)
            {
                Filter = VisibilityFilter,
            };

            ContainerListCollectionView.SortDescriptions.Add(new(Property.NameOf(() => dummyItem.SortIndex), System.ComponentModel.ListSortDirection.Ascending));
            if (ContainerListCollectionView.CanChangeLiveFiltering)
            {
                ContainerListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                ContainerListCollectionView.IsLiveFiltering = true;
            }
            if (ContainerListCollectionView.CanChangeLiveSorting)
            {
                ContainerListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => dummyItem.IsVisible));
                ContainerListCollectionView.IsLiveSorting = true;
            }
            // Because IsUsedInTemplateEditor is set, this call leaves Fournisseur visibility
            // unchanged but still sets the needle bed distance visibility from the machine.
            UpdateMachineDependencies();
        }

        /// <summary>
        /// Shared by both public constructors and runs before their bodies, so the commands exist
        /// before any container is created.
        /// </summary>
        private SetupEditorViewModel()
        {
            // Its CanExecute handler returns false while a duplicate dialog is open.
            OpenDuplicateSetupEditorCommand = new ActionCommand(this.OnOpenDuplicateSetupEditorCommandExecute, OnOpenDuplicateSetupEditorCommandCanExecute);
            // Ribbon command whose label and screen tip come from translation keys.
            this.SetReportingStateProjectCommand = new ActionRibbonCommand(this.OnSetReportingStateProjectCommandExecute)
            {
                LabelTranslationKey = "MainWindow_Ribbon_Context_Reporting_Project",
                ScreenTipDescriptionTranslationKey = "MainWindow_Ribbon_Context_Reporting_Project_ToolTipContent",
                ScreenTipHeaderTranslationKey = "MainWindow_Ribbon_Context_Reporting_Project_ToolTipHeader"
            };
        }
        #endregion

        /// <summary>
        /// Returns null when the project has no pattern collection. Change notification for this
        /// property comes from OnCurrentSinglePatternChanged.
        /// </summary>
        public ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.ISinglePatternDataViewModel CurrentSinglePatternDataViewModel
        {
            get
            {
                var value = this.PatternProjectDataViewModel.PatternCollectionViewModel?.CurrentSinglePatternDataViewModel;
                return value;
            }
        }
        public bool CanChangeReportingStateProject { get; }
        public ActionRibbonCommand SetReportingStateProjectCommand { get; }
        public ListCollectionView ContainerListCollectionView { get; }
        /// <summary>
        /// When true, every filter read and write in this class uses ActiveTableFilterForDuplicate
        /// instead of ActiveTableFilter.
        /// </summary>
        public bool IsDuplicate { get; }
        /// <summary>
        /// True only when the template-editor constructor built this instance.
        /// </summary>
        public bool IsUsedInTemplateEditor { get; }
        public ActionCommand OpenDuplicateSetupEditorCommand { get; }

        /// <summary>
        /// Zoom factor bound by the view. Any assigned value is stored and persisted; the 1 to 2
        /// range is kept only by ZoomUp and ZoomDown.
        /// </summary>
        public double ScaleFactor
        {
            get => scaleFactor;
            set
            {
                // Exact double comparison: assigning the current value neither persists it nor
                // raises a notification.
                if (!this.ScaleFactor.Equals(value))
                {
                    scaleFactor = value;
                    // Stored through InterProcessData so that a newly constructed editor starts at
                    // the same zoom.
                    InterProcessData.SetSetupEditorZoomFactor(value);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }
        public FournisseurContainerViewModel FournisseurContainerViewModel { get; }
        public YarnMeasureWheelContainerViewModel YarnMeasureWheelContainerViewModel { get; }
        public CommentContainerViewModel CommentContainerViewModel { get; }
        public ColorContainerViewModel ColorContainerViewModel { get; }
        public StitchDensityContainerViewModel StitchDensityContainerViewModel { get; }
        public NeedleBedDistanceContainerViewModel NeedleBedDistanceContainerViewModel { get; }
        public SintralContainerViewModel SintralContainerViewModel { get; }
        public RackingCorrectionContainerViewModel RackingCorrectionContainerViewModel { get; }
        public PresserFootCorrectionContainerViewModel PresserFootCorrectionContainerViewModel { get; }
        public CycleContainerViewModel CycleContainerViewModel { get; }
        public ColumnCycleContainerViewModel ColumnCycleContainerViewModel { get; }
        public CarriageSpeedContainerViewModel CarriageSpeedContainerViewModel { get; }
        public StitchLengthContainerViewModel StitchLengthContainerViewModel { get; }
        /// <summary>
        /// Fixed set of container slots filled in the constructor. Entries may be null, so anything
        /// iterating the list must test each item.
        /// </summary>
        public List<ContainerViewModelBase<SetupEditorTab>> ContainerViewModels { get; }
        public TakeDownContainerViewModel TakeDownContainerViewModel { get; }

        /// <summary>
        /// The active container. This setter and the ActiveMainTab setter call each other, and
        /// their inequality guards stop the recursion after one round.
        /// </summary>
        public ContainerViewModelBase<SetupEditorTab> ActiveViewModel
        {
            get => this.activeViewModel;
            set
            {
                if (ActiveViewModel != value)
                {
                    // Saves the filter of the tab being left before anything changes, so the value
                    // still comes from the old tab's tables.
                    StoreActiveTableFilter();
                    this.activeViewModel = value;
                    // A null assignment clears the container but leaves ActiveMainTab as it was.
                    if (value != null)
                    {
                        // Keeps the main tab in step. When the value differs, the ActiveMainTab
                        // setter re-enters this setter with the same container, which the guard
                        // ignores, and then applies the stored filter to the new tab's tables.
                        this.ActiveMainTab = value.ContainerValue;
                    }
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Main tab selected in the view. Setting it picks the matching container and pushes the
        /// shared table filter into that container's tables.
        /// </summary>
        public SetupEditorTab ActiveMainTab
        {
            get => this.activeMainTab;
            set
            {
                if (this.ActiveMainTab != value)
                {
                    // When entered from the ActiveViewModel setter, this is a second store call.
                    // It runs after activeViewModel has been switched but while activeMainTab
                    // still names the old tab, and StoreActiveTableFilter chooses tables only by
                    // ActiveMainTab, so it reads the old tab's tables again.
                    StoreActiveTableFilter();
                    this.activeMainTab = value;
                    // Read after storing, so this is the filter just taken from the old tab. For
                    // example, leaving Cycle with ShowAll makes the next tab open its tables with
                    // ShowAll.
                    TableFilter tableFilter = IsDuplicate ? Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate
                                                          : Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter;
                    switch (value)
                    {
                        case SetupEditorTab.TakeDown:
                            this.ActiveViewModel = this.TakeDownContainerViewModel;
                            this.TakeDownContainerViewModel.TakeDownAuxiliarySubContainerViewModel.TableTakeDownAuxiliaryControlViewModel.ActiveTableFilter = tableFilter;
                            this.TakeDownContainerViewModel.TakeDownMainSubContainerViewModel.TableTakeDownMainControlViewModel.ActiveTableFilter = tableFilter;
                            break;

                        // YarnCarrier is null for non-Pattern projects, in which case
                        // ActiveViewModel stays on the previous container. The Ypi table filter is
                        // skipped in the template editor.
                        case SetupEditorTab.YarnCarrier:
                            if (this.YarnCarrierContainerViewModel != null)
                            {
                                this.ActiveViewModel = this.YarnCarrierContainerViewModel;
                                if (!this.IsUsedInTemplateEditor)
                                {
                                    this.YarnCarrierContainerViewModel.YpiSubContainerViewModel.TableYpiControlViewModel.ActiveTableFilter = tableFilter;
                                }
                            }
                            break;

                        // ShowDependent is not pushed into the Sfo table, which then keeps
                        // whatever filter it had before.
                        case SetupEditorTab.Fournisseur:
                            if (this.FournisseurContainerViewModel != null)
                            {
                                this.ActiveViewModel = this.FournisseurContainerViewModel;
                                if (this.FournisseurContainerViewModel.SfoSubContainerViewModel.TableSfoControlViewModel != null && tableFilter != TableFilter.ShowDependent)
                                {
                                    this.FournisseurContainerViewModel.SfoSubContainerViewModel.TableSfoControlViewModel.ActiveTableFilter = tableFilter;
                                }
                            }
                            break;

                        // This tab takes no filter. Opening it re-sorts the settings and
                        // correction tables instead, each only when it exists.
                        case SetupEditorTab.YarnMeasureWheel:
                            if (this.YarnMeasureWheelContainerViewModel != null)
                            {
                                this.ActiveViewModel = this.YarnMeasureWheelContainerViewModel;
                                if (this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelSettingsSubContainerViewModel.TableYarnMeasureWheelControlViewModel != null)
                                {
                                    this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelSettingsSubContainerViewModel.TableYarnMeasureWheelControlViewModel.UpdateSorting();
                                }
                                if (this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelCorrectionSubContainerViewModel.TableYarnMeasureWheelControlViewModel != null)
                                {
                                    this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelCorrectionSubContainerViewModel.TableYarnMeasureWheelControlViewModel.UpdateSorting();
                                }
                            }
                            break;

                        // All four stitch length tables receive the filter, not only the one on
                        // the visible sub tab.
                        case SetupEditorTab.StitchLength:
                            this.ActiveViewModel = this.StitchLengthContainerViewModel;
                            this.StitchLengthContainerViewModel.StitchLengthNpSubContainerViewModel.TableStitchLengthControlViewModel.ActiveTableFilter = tableFilter;
                            this.StitchLengthContainerViewModel.StitchLengthNpgkSubContainerViewModel.TableStitchLengthGroupControlViewModel.ActiveTableFilter = tableFilter;
                            this.StitchLengthContainerViewModel.StitchLengthNpsSubContainerViewModel.TableStitchLengthSecondControlViewModel.ActiveTableFilter = tableFilter;
                            this.StitchLengthContainerViewModel.StitchLengthPnpSubContainerViewModel.TableReclaimingControlViewModel.ActiveTableFilter = tableFilter;
                            break;

                        case SetupEditorTab.CarriageSpeed:
                            this.ActiveViewModel = this.CarriageSpeedContainerViewModel;
                            this.CarriageSpeedContainerViewModel.CarriageSpeedSubContainerViewModel.TableCarriageSpeedControlViewModel.ActiveTableFilter = tableFilter;
                            break;

                        // Both the cycle table and the counter table receive the filter.
                        case SetupEditorTab.Cycle:
                            this.ActiveViewModel = this.CycleContainerViewModel;
                            this.CycleContainerViewModel.TableCycleOverviewControlViewModel.CycleViewModel.ActiveTableFilter = tableFilter;
                            this.CycleContainerViewModel.TableCycleOverviewControlViewModel.CounterViewModel.ActiveTableFilter = tableFilter;
                            break;

                        // ShowTemplates is not applied to the column cycle table, which keeps its
                        // previous filter.
                        case SetupEditorTab.ColumnCycle:
                            this.ActiveViewModel = this.ColumnCycleContainerViewModel;
                            if (tableFilter != TableFilter.ShowTemplates)
                            {
                                this.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel.CycleViewModel.ActiveTableFilter = tableFilter;
                            }
                            break;

                        case SetupEditorTab.RackingCorrection:
                            this.ActiveViewModel = this.RackingCorrectionContainerViewModel;
                            this.RackingCorrectionContainerViewModel.TableRackingCorrectionControlViewModel.ActiveTableFilter = tableFilter;
                            break;

                        // The Comment, Color, StitchDensity and NeedleBedDistance tabs have no
                        // filtered tables, so only the active container changes.
                        case SetupEditorTab.Comment:
                            this.ActiveViewModel = this.CommentContainerViewModel;
                            break;

                        case SetupEditorTab.Color:
                            this.ActiveViewModel = this.ColorContainerViewModel;
                            break;

                        case SetupEditorTab.StitchDensity:
                            this.ActiveViewModel = this.StitchDensityContainerViewModel;
                            break;

                        case SetupEditorTab.NeedleBedDistance:
                            this.ActiveViewModel = this.NeedleBedDistanceContainerViewModel;
                            break;

                        // The Sintral tables take a yes/no ShowOwnItems flag instead of a filter.
                        // The flag is true only for ShowAll, so ShowDependent and ShowTemplates
                        // both turn it off.
                        case SetupEditorTab.Sintral:
                            this.ActiveViewModel = this.SintralContainerViewModel;
                            this.SintralContainerViewModel.SintralPrintSubContainerViewModel.TableSintralPrintControlViewModel.ShowOwnItems = tableFilter == TableFilter.ShowAll;
                            this.SintralContainerViewModel.SintralFunctionCallSubContainerViewModel.TableRowSintralFunctionCallControlViewModel.ShowOwnItems = tableFilter == TableFilter.ShowAll;
                            break;

                        case SetupEditorTab.PresserFootCorrection:
                            this.ActiveViewModel = this.PresserFootCorrectionContainerViewModel;
                            this.PresserFootCorrectionContainerViewModel.TablePresserFootCorrectionControlViewModel.ActiveTableFilter = tableFilter;
                            break;
                    }
                    // Runs after the switch on every tab change, on whichever container is active
                    // at that point.
                    this.ActiveViewModel.SetActiveDataContractInTransactionManager();

                    this.OnAutoPropertyChanged();
                }
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        #region Public Functions

        /// <summary>
        /// Refreshes the Sfo table and the group relation table of the Fournisseur container. It
        /// does nothing when the container or a table is missing.
        /// </summary>
        public void UpdateTableSfo()
        {
            if (this.FournisseurContainerViewModel != null)
            {
                if (this.FournisseurContainerViewModel.SfoSubContainerViewModel.TableSfoControlViewModel != null)
                {
                    this.FournisseurContainerViewModel.SfoSubContainerViewModel.TableSfoControlViewModel.RefreshTableCommand?.Execute();
                }
                if (this.FournisseurContainerViewModel.GroupRelationSubContainerViewModel.TableGroupRelationViewModel != null)
                {
                    this.FournisseurContainerViewModel.GroupRelationSubContainerViewModel.TableGroupRelationViewModel.UpdateTableAfterChange();
                }
            }
        }

        /// <summary>
        /// Refreshes the settings, correction and yarn data tables of the measure wheel container,
        /// each only when it exists.
        /// </summary>
        public void UpdateTableYarnMeasureWheel()
        {
            if (this.YarnMeasureWheelContainerViewModel != null)
            {
                if (this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelSettingsSubContainerViewModel.TableYarnMeasureWheelControlViewModel != null)
                {
                    this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelSettingsSubContainerViewModel.TableYarnMeasureWheelControlViewModel.RefreshTableCommand?.Execute();
                }
                if (this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelCorrectionSubContainerViewModel.TableYarnMeasureWheelControlViewModel != null)
                {
                    this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelCorrectionSubContainerViewModel.TableYarnMeasureWheelControlViewModel.RefreshTableCommand?.Execute();
                }
                if (this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelYarnDataSubContainerViewModel.TableYarnDataViewModel != null)
                {
                    this.YarnMeasureWheelContainerViewModel.YarnMeasureWheelYarnDataSubContainerViewModel.TableYarnDataViewModel.RefreshTableCommand?.Execute();
                }
            }
        }

        /// <summary>
        /// Forwards to the active container so that a table edit still in progress is committed. It
        /// has no effect when no container is active.
        /// </summary>
        public void CommitTableEditBeforeClose()
        {
            this.ActiveViewModel?.CommitTableEditBeforeClose();
        }

        /// <summary>
        /// Saves the filter shown by the current tab into the general options; for tabs with sub
        /// tabs, the current sub tab's table supplies it.
        /// </summary>
        internal void StoreActiveTableFilter()
        {
            // Starts from the stored value. Tabs without a filtered table, Fournisseur without its
            // Sfo table, and sub tabs not matched below therefore write the same value back
            // unchanged.
            var tableFilter = IsDuplicate ? Phx.Components.ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate
                                          : Phx.Components.ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter;
            switch (this.ActiveMainTab)
            {
                case SetupEditorTab.TakeDown:
                    switch (TakeDownContainerViewModel.ActiveTakeDownSubTab)
                    {
                        case TakeDownSubTab.Main:
                            tableFilter = this.TakeDownContainerViewModel.TakeDownMainSubContainerViewModel.TableTakeDownMainControlViewModel.ActiveTableFilter;
                            break;
                        case TakeDownSubTab.Auxiliary:
                            tableFilter = this.TakeDownContainerViewModel.TakeDownAuxiliarySubContainerViewModel.TableTakeDownAuxiliaryControlViewModel.ActiveTableFilter;
                            break;
                    }

                    break;
                case SetupEditorTab.YarnCarrier:

                    // Skipped in the template editor and for projects without a yarn carrier
                    // container, the same cases in which the filter is not applied on entry.
                    if (this.YarnCarrierContainerViewModel != null && !this.IsUsedInTemplateEditor)
                    {
                        tableFilter = this.YarnCarrierContainerViewModel.YpiSubContainerViewModel.TableYpiControlViewModel.ActiveTableFilter;
                    }
                    break;

                case SetupEditorTab.Fournisseur:

                    if (this.FournisseurContainerViewModel != null)
                    {
                        if (this.FournisseurContainerViewModel.SfoSubContainerViewModel.TableSfoControlViewModel != null)
                        {
                            tableFilter = this.FournisseurContainerViewModel.SfoSubContainerViewModel.TableSfoControlViewModel.ActiveTableFilter;
                        }
                    }
                    break;

                case SetupEditorTab.StitchLength:

                    switch (this.StitchLengthContainerViewModel.ActiveStitchLengthSubTab)
                    {
                        case StitchLengthSubTab.Np:
                            tableFilter = this.StitchLengthContainerViewModel.StitchLengthNpSubContainerViewModel.TableStitchLengthControlViewModel.ActiveTableFilter;
                            break;
                        case StitchLengthSubTab.Npgk:
                            tableFilter = this.StitchLengthContainerViewModel.StitchLengthNpgkSubContainerViewModel.TableStitchLengthGroupControlViewModel.ActiveTableFilter;
                            break;
                        case StitchLengthSubTab.Nps:
                            tableFilter = this.StitchLengthContainerViewModel.StitchLengthNpsSubContainerViewModel.TableStitchLengthSecondControlViewModel.ActiveTableFilter;
                            break;
                        case StitchLengthSubTab.Pnp:
                            tableFilter = this.StitchLengthContainerViewModel.StitchLengthPnpSubContainerViewModel.TableReclaimingControlViewModel.ActiveTableFilter;
                            break;
                    }
                    break;

                case SetupEditorTab.CarriageSpeed:

                    switch (this.CarriageSpeedContainerViewModel.ActiveTakeDownSubTab)
                    {
                        case CarriageSpeedSubTab.CarriageSpeed:
                            tableFilter = this.CarriageSpeedContainerViewModel.CarriageSpeedSubContainerViewModel.TableCarriageSpeedControlViewModel.ActiveTableFilter;
                            break;
                    }
                    break;

                case SetupEditorTab.Cycle:
                    tableFilter = this.CycleContainerViewModel.TableCycleOverviewControlViewModel.ActiveTableFilter;
                    break;

                case SetupEditorTab.ColumnCycle:
                    tableFilter = this.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel.ActiveTableFilter;
                    break;

                case SetupEditorTab.Sintral:
                    // Sintral has no filter of its own: ShowOwnItems true maps back to ShowAll and
                    // false to ShowDependent. A ShowTemplates filter applied on entry therefore
                    // becomes ShowDependent when the tab is left, while the global function sub
                    // tab keeps the stored value.
                    switch (this.SintralContainerViewModel.ActiveSintralSubTab)
                    {
                        case SintralSubTab.SintralGlobalFunction:

                            break;

                        case SintralSubTab.FunctionCall:
                            tableFilter = this.SintralContainerViewModel.SintralFunctionCallSubContainerViewModel.TableRowSintralFunctionCallControlViewModel.ShowOwnItems ? TableFilter.ShowAll : TableFilter.ShowDependent;
                            break;

                        case SintralSubTab.SintralPrint:
                            tableFilter = this.SintralContainerViewModel.SintralPrintSubContainerViewModel.TableSintralPrintControlViewModel.ShowOwnItems ? TableFilter.ShowAll : TableFilter.ShowDependent;
                            break;
                    }
                    break;

                case SetupEditorTab.RackingCorrection:

                    tableFilter = this.RackingCorrectionContainerViewModel.TableRackingCorrectionControlViewModel.ActiveTableFilter;
                    break;

                case SetupEditorTab.PresserFootCorrection:

                    tableFilter = this.PresserFootCorrectionContainerViewModel.TablePresserFootCorrectionControlViewModel.ActiveTableFilter;
                    break;
            }

            // Writes to the slot chosen by IsDuplicate, so the main editor and the duplicate keep
            // separate filters.
            if (IsDuplicate)
            {
                Phx.Components.ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate = tableFilter;
            }
            else
            {
                Phx.Components.ViewModelFactory.ViewModel.Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter = tableFilter;
            }
        }

        /// <summary>
        /// Cleans up every container that exists and detaches the three handlers added in the
        /// constructor. Optional containers are null-checked because whether they exist depends on
        /// the constructor used and the project kind.
        /// </summary>
        public override void Cleanup()
        {
            this.TakeDownContainerViewModel.Cleanup();
            this.YarnCarrierContainerViewModel?.Cleanup();
            this.FournisseurContainerViewModel?.Cleanup();
            this.YarnMeasureWheelContainerViewModel?.Cleanup();
            this.StitchLengthContainerViewModel.Cleanup();
            this.CarriageSpeedContainerViewModel.Cleanup();
            this.CycleContainerViewModel.Cleanup();
            this.ColumnCycleContainerViewModel.Cleanup();
            this.RackingCorrectionContainerViewModel.Cleanup();
            this.CommentContainerViewModel?.Cleanup();
            this.ColorContainerViewModel?.Cleanup();
            this.StitchDensityContainerViewModel?.Cleanup();
            this.NeedleBedDistanceContainerViewModel?.Cleanup();
            this.SintralContainerViewModel?.Cleanup();
            // Handlers are removed from the objects reached through the current path. After a
            // machine exchange, that is where UpdateMachineDependencies last attached the feed
            // wheel handler.
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineExchanged -= OnMachineExchange;
                this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged -= this.OnFeedWheelOnDataChanged;
                this.PatternProjectDataViewModel.PatternCollectionViewModel.CurrentSinglePatternChanged -= OnCurrentSinglePatternChanged;
            }

            this.PresserFootCorrectionContainerViewModel?.Cleanup();
            // Base cleanup runs last, after all containers are cleaned up and the handlers are
            // detached.
            base.Cleanup();
        }

        /// <summary>
        /// Reverse of StoreActiveTableFilter. It pushes the stored filter only into the table of
        /// the current tab's active sub tab; Fournisseur, YarnMeasureWheel and tabs without tables
        /// are left untouched.
        /// </summary>
        public void SetActiveTableFilter()
        {
            var tableFilter = (IsDuplicate ? Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate
                                           : Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter);
            switch (this.ActiveMainTab)
            {
                case SetupEditorTab.TakeDown:
                    switch (TakeDownContainerViewModel.ActiveTakeDownSubTab)
                    {
                        case TakeDownSubTab.Main:
                            this.TakeDownContainerViewModel.TakeDownMainSubContainerViewModel.TableTakeDownMainControlViewModel.ActiveTableFilter = tableFilter;
                            break;

                        case TakeDownSubTab.Auxiliary:
                            this.TakeDownContainerViewModel.TakeDownAuxiliarySubContainerViewModel.TableTakeDownAuxiliaryControlViewModel.ActiveTableFilter = tableFilter;
                            break;
                    }

                    break;

                case SetupEditorTab.YarnCarrier:
                    if (this.YarnCarrierContainerViewModel != null && !this.IsUsedInTemplateEditor)
                    {
                        this.YarnCarrierContainerViewModel.YpiSubContainerViewModel.TableYpiControlViewModel.ActiveTableFilter = tableFilter;
                    }

                    break;

                case SetupEditorTab.StitchLength:

                    switch (this.StitchLengthContainerViewModel.ActiveStitchLengthSubTab)
                    {
                        case StitchLengthSubTab.Np:
                            this.StitchLengthContainerViewModel.StitchLengthNpSubContainerViewModel.TableStitchLengthControlViewModel.ActiveTableFilter = tableFilter;
                            break;

                        case StitchLengthSubTab.Npgk:
                            this.StitchLengthContainerViewModel.StitchLengthNpgkSubContainerViewModel.TableStitchLengthGroupControlViewModel.ActiveTableFilter = tableFilter;
                            break;

                        case StitchLengthSubTab.Nps:
                            this.StitchLengthContainerViewModel.StitchLengthNpsSubContainerViewModel.TableStitchLengthSecondControlViewModel.ActiveTableFilter = tableFilter;
                            break;

                        case StitchLengthSubTab.Pnp:
                            this.StitchLengthContainerViewModel.StitchLengthPnpSubContainerViewModel.TableReclaimingControlViewModel.ActiveTableFilter = tableFilter;
                            break;
                    }
                    break;

                // There is only one carriage speed table, so no sub tab check is made here.
                case SetupEditorTab.CarriageSpeed:
                    this.CarriageSpeedContainerViewModel.CarriageSpeedSubContainerViewModel.TableCarriageSpeedControlViewModel.ActiveTableFilter = tableFilter;
                    break;
                case SetupEditorTab.Cycle:
                    this.CycleContainerViewModel.TableCycleOverviewControlViewModel.ActiveTableFilter = tableFilter;
                    break;

                case SetupEditorTab.ColumnCycle:
                    this.ColumnCycleContainerViewModel.TableColumnCycleOverviewControlViewModel.ActiveTableFilter = tableFilter;
                    break;

                // Same ShowAll-to-ShowOwnItems mapping as on tab entry, applied to both Sintral
                // tables.
                case SetupEditorTab.Sintral:
                    this.SintralContainerViewModel.SintralFunctionCallSubContainerViewModel.TableRowSintralFunctionCallControlViewModel.ShowOwnItems = tableFilter == TableFilter.ShowAll;
                    this.SintralContainerViewModel.SintralPrintSubContainerViewModel.TableSintralPrintControlViewModel.ShowOwnItems = tableFilter == TableFilter.ShowAll;
                    break;

                case SetupEditorTab.RackingCorrection:
                    this.RackingCorrectionContainerViewModel.TableRackingCorrectionControlViewModel.ActiveTableFilter = tableFilter;
                    break;

                case SetupEditorTab.PresserFootCorrection:
                    this.PresserFootCorrectionContainerViewModel.TablePresserFootCorrectionControlViewModel.ActiveTableFilter = tableFilter;
                    break;
            }
        }

        /// <summary>
        /// Restores a sub tab from its integer form as produced by GetSubTabInteger. The int is
        /// cast without checking that it names a defined enum member, and containers without sub
        /// tabs ignore the call.
        /// </summary>
        public void SetSubTab(int activeSubTab)
        {
            switch (this.ActiveViewModel)
            {
                case StitchLengthContainerViewModel stitchLengthViewModel:
                    stitchLengthViewModel.ActiveStitchLengthSubTab = (StitchLengthSubTab)activeSubTab; break;

                case TakeDownContainerViewModel takeDownViewModel:
                    takeDownViewModel.ActiveTakeDownSubTab = (TakeDownSubTab)activeSubTab; break;

                case YarnCarrierContainerViewModel yarnCarrierViewModel:
                    yarnCarrierViewModel.ActiveYarnCarrierSubTab = (YarnCarrierSubTab)activeSubTab; break;

                case FournisseurContainerViewModel fournisseurViewModel:
                    fournisseurViewModel.ActiveFournisseurSubTab = (FournisseurSubTab)activeSubTab; break;

                case YarnMeasureWheelContainerViewModel yarnMeasureWheelViewModel:
                    yarnMeasureWheelViewModel.ActiveYarnMeasureWheelSubTab = (YarnMeasureWheelSubTab)activeSubTab; break;
            }
        }

        /// <summary>
        /// The two titles set from translations in the constructors are read again here. Every
        /// other non-null container updates itself through ChangeLanguage, and null slots in
        /// ContainerViewModels are skipped.
        /// </summary>
        public override void OnLanguageChanged()
        {
            TakeDownContainerViewModel.Title = Translation["PatternParameters_Label_PresetSetupData"].ToString();
            if (SintralContainerViewModel != null)
            {
                SintralContainerViewModel.Title = Translation["OtherToolwinExpand"].ToString();
            }
            this.ContainerViewModels.ForEach(itm =>
            {
                if (itm != null)
                {
                    itm.ChangeLanguage();
                }
            });
            base.OnLanguageChanged();
        }

        /// <summary>
        /// Zoom hotkeys are handled here, but the key is still passed on to the active container
        /// and its result is returned, so zooming alone does not mark the key as handled.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            // Resolves the pressed key against this instance's hotkey configuration.
            HotkeyActions hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (hotKeyAction)
            {
                case HotkeyActions.SetupEditorZoomIn:
                    this.ZoomUp();
                    break;
                case HotkeyActions.SetupEditorZoomOut:
                    this.ZoomDown();
                    break;
            }

            return this.ActiveViewModel.HandleHotKey(e);
        }
        /// <summary>
        /// Steps up by 0.05 unless the sum would pass 2.0. The result is rounded to two decimals so
        /// that steps do not build up binary error: 1.1 + 0.05 becomes 1.15 instead of
        /// 1.1500000000000001.
        /// </summary>
        public void ZoomUp()
        {
            if (this.scaleFactor + ZoomStepSize <= ZoomMaximum)
            {
                this.ScaleFactor = Math.Round(this.ScaleFactor + ZoomStepSize, 2);
            }
        }
        /// <summary>
        /// Steps down by 0.05 unless the result would fall below 1.0. At 1.05 the factor becomes
        /// 1.0, and at 1.0 nothing happens.
        /// </summary>
        public void ZoomDown()
        {
            if (this.scaleFactor - ZoomStepSize >= ZoomMinimum)
            {
                this.ScaleFactor = Math.Round(this.ScaleFactor - ZoomStepSize, 2);
            }
        }

        /// <summary>
        /// Key preview events go straight to the active container.
        /// </summary>
        public override void HandlePreviewKeyDown(KeyEventArgs e)
        {
            this.ActiveViewModel.HandlePreviewKeyDown(e);
        }

        public override void HandlePreviewKeyUp(KeyEventArgs e)
        {
            this.ActiveViewModel.HandlePreviewKeyUp(e);
        }

        /// <summary>
        /// Encodes the active container's sub tab as an int to pass to the duplicate dialog.
        /// Containers without sub tabs report 0, which SetSubTab ignores for them.
        /// </summary>
        public int GetSubTabInteger()
        {
            switch (ActiveViewModel)
            {
                case StitchLengthContainerViewModel stitchLengthViewModel:
                    return (int)stitchLengthViewModel.ActiveStitchLengthSubTab;

                case TakeDownContainerViewModel takeDownViewModel:
                    return (int)takeDownViewModel.ActiveTakeDownSubTab;

                case YarnCarrierContainerViewModel yarnCarrierViewModel:
                    return (int)yarnCarrierViewModel.ActiveYarnCarrierSubTab;

                case FournisseurContainerViewModel fournisseurViewModel:
                    return (int)fournisseurViewModel.ActiveFournisseurSubTab;

                case YarnMeasureWheelContainerViewModel yarnMeasureWheelViewModel:
                    return (int)yarnMeasureWheelViewModel.ActiveYarnMeasureWheelSubTab;

                default:
                    return 0;
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// Opens a second editor on the same project, starting at the current main tab and sub tab.
        /// </summary>
        private void OnOpenDuplicateSetupEditorCommandExecute()
        {
            // Saves the current tab's filter first so that the value copied below is up to date.
            this.StoreActiveTableFilter();

            // Set the duplicates table filter the same as the current table filter
            var actualFilter = Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilter;
            Factory.GetOptionManagementViewModel().GeneralOptionViewModel.ActiveTableFilterForDuplicate = actualFilter;

            // The dialog comes from the dependency injection container. Keeping it in
            // duplicateDialog disables the command until the dialog closes.
            duplicateDialog = DependencyInjectionFactory.GetInstance<ISetupEditorDialog>();

            // The main tab and sub tab are passed as ints, so the duplicate opens on the tab this
            // editor shows.
            duplicateDialog.Init(this.PatternProjectDataViewModel, (int)this.activeMainTab, this.GetSubTabInteger());
            duplicateDialog.Title = Translation["PatternParameters_DuplicateWindow_Title"].ToString();
            duplicateDialog.DoNonModal(System.Windows.Application.Current.MainWindow, false);
            // The handler attached here clears duplicateDialog when the window closes, which makes
            // the command available again.
            duplicateDialog.Closed += this.OnDuplicateWindowClosed;
        }

        /// <summary>
        /// Accepts only containers whose IsVisible is true. Null slots and objects of any other
        /// type fail the type test.
        /// </summary>
        private bool VisibilityFilter(object obj)
        {
            return obj is ContainerViewModelBase containerViewModel && containerViewModel.IsVisible;
        }

        private void OnMachineExchange(object sender, EventArgs e)
        {
            this.UpdateMachineDependencies();
        }
        private void OnFeedWheelOnDataChanged(object sender, EventArgs<FeedWheelProperties> e)
        {
            if (false /* other version: e.Argument == FeedWheelProperties.MachineType || e.Argument == FeedWheelProperties.MainRous || e.Argument == FeedWheelProperties.MachineSetupFf2485CfdFstl */)
            {
                this.UpdateMachineDependencies();
            }
        }

        /// <summary>
        /// Sets container visibility from the current machine and reattaches the feed wheel
        /// handler. It returns early when there is no pattern collection or no machine data view
        /// model.
        /// </summary>
        private void UpdateMachineDependencies()
        {
            if (this.PatternProjectDataViewModel.PatternCollectionViewModel?.MachineDataViewModel == null)
            {
                return;
            }
            var machineDataViewModel = this.PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel;
            // Removing and then adding the handler keeps a single one on the current feed wheel.
            // The removal does nothing if the handler is not attached, and after a machine
            // exchange the handler ends up on the newly current machine data.
            machineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged -= this.OnFeedWheelOnDataChanged;
            machineDataViewModel.MachineData.Attrib.FeedWheel.DataChanged += this.OnFeedWheelOnDataChanged;
            var isPresserFootType = false /* other version: machineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.ElectronicPresserFeed2 || machineDataViewModel.MachineData.Attrib.System.PresserFootType == PresserFootType.ElectronicPresserFeed3 */;
            // The needle bed distance container is shown only on machines whose needle bed gap is
            // adjustable.
            var isNeedleBedAdjustable = machineDataViewModel.MachineData.Attrib.BaseData.IsNeedleBedGapAdjustable;
            var feedWheelType = machineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType();
            // In the template editor, machine changes do not touch Fournisseur visibility;
            // elsewhere the container is made visible whenever it exists.
            if (this.FournisseurContainerViewModel != null && !this.IsUsedInTemplateEditor)
            {
                this.FournisseurContainerViewModel.IsVisible = true /* other version: feedWheelType != FeedWheelType.F */;
            }

            if (this.PresserFootCorrectionContainerViewModel != null)
            {
                this.PresserFootCorrectionContainerViewModel.IsVisible = isPresserFootType;
            }

            if (this.NeedleBedDistanceContainerViewModel != null)
            {
                this.NeedleBedDistanceContainerViewModel.IsVisible = isNeedleBedAdjustable;
            }
            
        }

        private void OnSetReportingStateProjectCommandExecute()
        {
            // Other version (ReportingState holds no reported/not reported states here):
            // var newstate = this.PatternProjectDataViewModel.StatusViewModel.ReportingState == ReportingState.NotReported ? ReportingState.Reported : ReportingState.NotReported;
            // this.PatternProjectDataViewModel.StatusViewModel.ReportingState = newstate;
        }

        /// <summary>
        /// True only while no duplicate dialog is open.
        /// </summary>
        private bool OnOpenDuplicateSetupEditorCommandCanExecute(object obj)
        {
            return duplicateDialog == null;
        }

        /// <summary>
        /// Detaches itself from the closing dialog so that the closed dialog no longer refers to
        /// this view model, then allows a new duplicate to be opened.
        /// </summary>
        private void OnDuplicateWindowClosed(object sender, EventArgs e)
        {
            if (sender is IContainerDialog dialog)
            {
                dialog.Closed -= this.OnDuplicateWindowClosed;
            }
            duplicateDialog = null;
        }
        #endregion
    }
}
