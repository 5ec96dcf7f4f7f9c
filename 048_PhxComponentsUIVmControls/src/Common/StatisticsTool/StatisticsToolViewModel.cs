/*
 * Hosts a statistics tool window: it gathers pattern statistics for one state, splits them into
 * tab containers, and lets the user zoom, switch tabs and open a second non-modal copy of the
 * tool. Two constructors compute the statistics themselves through UpdateStatistics, and two
 * receive a ready IStatisticsToolDataStorage and only build the containers. CreateViewModels
 * rebuilds every container from the current storage, and ActiveViewModel and ActiveMainTab keep
 * each other in step. UpdateTitle resolves the view model that belongs to the state's kind and,
 * for design states, watches the pending form collection to decide whether floating-shape
 * statistics are possible.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Data.HotkeyConfiguration;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Machine.YarnCarrier;
using Phx.Components.Data.PatternData.State;
using Phx.Components.UI.BasicControls;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Common.Container;
using Phx.Components.UI.Dialogs.Common.StatisticsTool;
using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using ActionCommands = Phx.Components.UI.BasicControls.ActionCommands;

namespace Phx.Components.UI.VmControls.Common.StatisticsTool
{
    public class StatisticsToolViewModel : ToolWindowContentViewModelBase, IHotkeyConfigurationSetupEditorControlViewModel
    {
        /// <summary>
        /// Zoom moves in steps of 0.05 and stays within 1 to 2 (see ZoomUp and ZoomDown).
        /// </summary>
        private const double ZoomStepSize = 0.05;

        private const double ZoomMinimum = 1d;

        private const double ZoomMaximum = 2d;

        /// <summary>
        /// Starts from the shared setup editor zoom factor and is not clamped, so a start value
        /// outside 1 to 2 is kept until a zoom step brings it into range.
        /// </summary>
        private double scaleFactor;

        private BaseContainerViewModel<StatisticsToolTab> activeViewModel;

        private StatisticsToolTab activeMainTab;

        private IStatisticsToolDataStorage statisticsToolDataStorage;

        /// <summary>
        /// Computes the statistics immediately; StatisticsInSelection then follows
        /// StateData.IsSelected because ignoreSelection stays false.
        /// </summary>
        public StatisticsToolViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, IStateDataBase stateData, bool isDuplicate)
            : this()
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsDuplicate = isDuplicate;
            StateData = stateData;
            UpdateTitle();
            UpdateStatistics(true);
        }

        /// <summary>
        /// Same as the first constructor, except that ignoreSelection is set before
        /// UpdateStatistics runs, so the initial pass leaves StatisticsInSelection at false instead
        /// of copying StateData.IsSelected.
        /// </summary>
        public StatisticsToolViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, IStateDataBase stateData, bool isDuplicate, bool ignoreSelection)
            : this()
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsDuplicate = isDuplicate;
            StateData = stateData;
            this.ignoreSelection = ignoreSelection;
            UpdateTitle();
            UpdateStatistics(true);
        }

        /// <summary>
        /// Uses a storage computed elsewhere, as for a duplicate window, and takes the selection
        /// flag from the caller instead of the state.
        /// </summary>
        public StatisticsToolViewModel(IStateDataBase stateDataBase, IPatternProjectDataViewModel patternProjectDataViewModel, IStatisticsToolDataStorage statisticsToolDataStorage, bool isDuplicate, bool isSelection)
            : this()
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsDuplicate = isDuplicate;
            StateData = stateDataBase;
            StatisticsInSelection = isSelection;
            UpdateTitle();
            // The storage must be assigned before CreateViewModels, because the containers are
            // built with this instance and read their data from it.
            StatisticsToolDataStorage = statisticsToolDataStorage;
            CreateViewModels();
        }


        /// <summary>
        /// Like the previous constructor but keeps StatisticsInSelection at false.
        /// </summary>
        public StatisticsToolViewModel(IStateDataBase stateDataBase, IPatternProjectDataViewModel patternProjectDataViewModel, IStatisticsToolDataStorage statisticsToolDataStorage, bool isDuplicate)
            : this()
        {
            PatternProjectDataViewModel = patternProjectDataViewModel;
            IsDuplicate = isDuplicate;
            StateData = stateDataBase;
            StatisticsToolDataStorage = statisticsToolDataStorage;
            CreateViewModels();
        }

        /// <summary>
        /// Runs first for every public constructor, so the zoom factor and both commands exist
        /// before any statistics are built.
        /// </summary>
        protected StatisticsToolViewModel()
        {
            scaleFactor = InterProcessData.GetSetupEditorZoomFactor();
            // The duplicate command can only run while no duplicate dialog is open;
            // OnDuplicateWindowClosed clears the field again.
            OpenDuplicateStatisticsToolCommand = new ActionCommands.ActionCommand(OnOpenDuplicateStatisticsToolCommandExecute, OnOpenDuplicateStatisticsToolCommandCanExecute);
            UpdateStatisticsCommand = new ActionCommands.ActionCommand(OnUpdateStatisticsCommandExecute);
        }

        /// <summary>
        /// Reverses the subscription made in UpdateTitle and cleans up all eleven containers,
        /// including those that CreateViewModels left out of MainContainerViewModels.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            // The handler was only added for design states, where SinglePatternDataViewModel was
            // resolved; removing it from other single-pattern states is harmless.
            if (SinglePatternDataViewModel != null)
            {
                SinglePatternDataViewModel.PendingFormCollection.RemoveCollectionChanged(OnSinglePatternPendingFormCollectionChanged);
            }

            TakeDownContainerViewModel.Cleanup();
            YarnCarrierContainerViewModel.Cleanup();
            StitchLengthContainerViewModel.Cleanup();
            CarriageSpeedContainerViewModel.Cleanup();
            CycleContainerViewModel.Cleanup();
            RackingContainerViewModel.Cleanup();
            PresserFootContainerViewModel.Cleanup();
            NeedleDataContainerViewModel.Cleanup();
            ColorArrangementContainerViewModel.Cleanup();
            ModuleArrangementContainerViewModel.Cleanup();
            FournisseurContainerViewModel.Cleanup();
        }

        /// <summary>
        /// Backing field for IsFloatingShapeVisible; true only for design states.
        /// </summary>
        private bool isFloatingShapeVisible;

        public bool IsFloatingShapeVisible
        {
            get
            {
                return isFloatingShapeVisible;
            }

            set
            {
                // Raises a change notification only when the value really changes.
                if (value == isFloatingShapeVisible)
                {
                    return;
                }

                isFloatingShapeVisible = value;
                OnPropertyChanged(() => IsFloatingShapeVisible);
            }
        }

        /// <summary>
        /// Resolves the view model that belongs to the kind of StateData; the first matching
        /// interface wins, so a state that implements several of them is handled by the earliest
        /// case.
        /// </summary>
        private void UpdateTitle()
        {
            // Reset first so that every non-design state ends up without the floating-shape
            // option.
            IsFloatingShapeVisible = false;
            switch (StateData)
            {
                case IDesignStateData designStateData:
                    IsFloatingShapeVisible = true;
                    // Without a pattern collection SinglePatternDataViewModel stays null, and the
                    // floating-shape flag is then neither computed nor watched.
                    if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
                    {
                        SinglePatternDataViewModel = PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(designStateData.SinglePattern);
                    }

                    if (SinglePatternDataViewModel != null)
                    {
                        // Floating-shape statistics are only offered while the pattern has at
                        // least one pending form; an empty collection gives false.
                        CanUseFloatingShape = SinglePatternDataViewModel.PendingFormCollection.Any();
                        SinglePatternDataViewModel.PendingFormCollection.AddCollectionChanged(OnSinglePatternPendingFormCollectionChanged);
                    }

                    break;
                case IExpandedStateData expandedStateData:
                    if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
                    {
                        SinglePatternDataViewModel = PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(expandedStateData.SinglePattern);
                    }

                    break;
                case ITechnicStateData technicStateData:
                    if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
                    {
                        SinglePatternDataViewModel = PatternProjectDataViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(technicStateData.SinglePattern);
                    }

                    break;
                // The non-pattern states look up their local view model by the key of the element
                // they edit.
                case IColorArrangementStateData colorArrangementStateData:
                    ColorArrangementLocalViewModel = PatternProjectDataViewModel.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(colorArrangementStateData.ColorArrangement.Key);
                    break;
                case IModuleStateData moduleStateData:
                    ModuleLocalViewModel = PatternProjectDataViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(moduleStateData.Module.Key);
                    break;
                case IModuleArrangementStateData moduleArrangementStateData:
                    ModuleArrangementLocalViewModel = PatternProjectDataViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(moduleArrangementStateData.ModuleArrangement.Key);
                    break;
                case IPatternElementStateData patternElementStateData:
                    PatternElementLocalViewModel = PatternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementLocalViewModel(patternElementStateData.PatternElement.Key);
                    break;
            }
        }

        /// <summary>
        /// Keeps CanUseFloatingShape in step with the pending forms, so adding the first form
        /// enables it and removing the last one disables it.
        /// </summary>
        private void OnSinglePatternPendingFormCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (SinglePatternDataViewModel != null)
            {
                CanUseFloatingShape = SinglePatternDataViewModel.PendingFormCollection.Any();
            }
        }

        public IPatternElementLocalViewModel PatternElementLocalViewModel { get; set; }

        public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel { get; set; }

        public IModuleLocalViewModel ModuleLocalViewModel { get; set; }

        public IColorArrangementLocalViewModel ColorArrangementLocalViewModel { get; set; }

        public ISinglePatternDataViewModel SinglePatternDataViewModel { get; set; }

        /// <summary>
        /// Fixed at construction; UpdateStatistics and CreateViewModels read its kind and
        /// selection.
        /// </summary>
        public IStateDataBase StateData { get; }

        public ModuleArrangementContainerViewModel ModuleArrangementContainerViewModel { get; set; }

        public ColorArrangementContainerViewModel ColorArrangementContainerViewModel { get; set; }

        public NeedleDataContainerViewModel NeedleDataContainerViewModel { get; set; }

        public PresserFootContainerViewModel PresserFootContainerViewModel { get; set; }

        public RackingContainerViewModel RackingContainerViewModel { get; set; }

        public CycleContainerViewModel CycleContainerViewModel { get; set; }

        public CarriageSpeedContainerViewModel CarriageSpeedContainerViewModel { get; set; }

        public StitchLengthContainerViewModel StitchLengthContainerViewModel { get; set; }

        public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; set; }

        public TakeDownContainerViewModel TakeDownContainerViewModel { get; set; }

        public FournisseurContainerViewModel FournisseurContainerViewModel { get; set; }

        /// <summary>
        /// When true, GetStatistics is asked to count only the selected area.
        /// </summary>
        public bool StatisticsInSelection { get; set; }

        /// <summary>
        /// When true, UpdateStatistics computes the statistics on a merged state of the whole
        /// single pattern.
        /// </summary>
        public bool StatisticsInFloatingShape { get; set; }

        public bool IsDuplicate { get; }

        /// <summary>
        /// Raises a notification on every assignment, even when the value does not change.
        /// </summary>
        public bool CanUseFloatingShape
        {
            get
            {
                return canUseFloatingShape;
            }

            set
            {
                canUseFloatingShape = value;
                OnAutoPropertyChanged();
            }
        }

        public ActionCommands.ActionCommand OpenDuplicateStatisticsToolCommand { get; }

        public ActionCommands.ActionCommand UpdateStatisticsCommand { get; }

        public double ScaleFactor
        {
            get
            {
                return scaleFactor;
            }

            set
            {
                if (!ScaleFactor.Equals(value))
                {
                    scaleFactor = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public IStatisticsToolDataStorage StatisticsToolDataStorage
        {
            get
            {
                return statisticsToolDataStorage;
            }

            set
            {
                if (statisticsToolDataStorage != value)
                {
                    statisticsToolDataStorage = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Tabs actually shown; CreateViewModels replaces the whole list, and its order differs
        /// from the order the containers are created in.
        /// </summary>
        public List<BaseContainerViewModel<StatisticsToolTab>> MainContainerViewModels { get; set; }

        /// <summary>
        /// Setting a container also moves ActiveMainTab to that container's tab.
        /// </summary>
        public BaseContainerViewModel<StatisticsToolTab> ActiveViewModel
        {
            get
            {
                return activeViewModel;
            }

            set
            {
                if (ActiveViewModel != value)
                {
                    // The field is assigned before ActiveMainTab is set, so when the tab setter
                    // assigns the same container back, this setter sees no change and the mutual
                    // update stops.
                    activeViewModel = value;
                    if (value != null)
                    {
                        ActiveMainTab = value.ContainerValue;
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        public StatisticsToolTab ActiveMainTab
        {
            get
            {
                return activeMainTab;
            }

            // Setting a tab also selects the matching container; the field is assigned first, so
            // the nested ActiveViewModel setter's write-back of the same tab ends there.
            set
            {
                if (ActiveMainTab != value)
                {
                    activeMainTab = value;
                    switch (value)
                    {
                        case StatisticsToolTab.TakeDown:
                            ActiveViewModel = TakeDownContainerViewModel;
                            break;
                        case StatisticsToolTab.YarnCarrier:
                            ActiveViewModel = YarnCarrierContainerViewModel;
                            break;
                        case StatisticsToolTab.StitchLength:
                            ActiveViewModel = StitchLengthContainerViewModel;
                            break;
                        case StatisticsToolTab.CarriageSpeed:
                            ActiveViewModel = CarriageSpeedContainerViewModel;
                            break;
                        case StatisticsToolTab.Cycle:
                            ActiveViewModel = CycleContainerViewModel;
                            break;
                        case StatisticsToolTab.RackingCorrection:
                            ActiveViewModel = RackingContainerViewModel;
                            break;
                        case StatisticsToolTab.PresserFootCorrection:
                            ActiveViewModel = PresserFootContainerViewModel;
                            break;
                        case StatisticsToolTab.NeedleData:
                            ActiveViewModel = NeedleDataContainerViewModel;
                            break;
                        case StatisticsToolTab.ColorArrangement:
                            ActiveViewModel = ColorArrangementContainerViewModel;
                            break;
                        case StatisticsToolTab.ModuleArrangement:
                            ActiveViewModel = ModuleArrangementContainerViewModel;
                            break;
                        case StatisticsToolTab.Fournisseur:
                            ActiveViewModel = FournisseurContainerViewModel;
                            break;
                        default:
                            // Any tab value without a case throws, so a new tab value needs a case
                            // here.
                            throw new ArgumentOutOfRangeException(nameof(value), value, null);
                    }

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Zoom actions are handled here, and the base handler still runs for every key, so its
        /// return value decides whether the key counts as handled.
        /// </summary>
        public override bool HandleHotKey(KeyEventArgs e)
        {
            HotkeyActions action = (HotkeyActions)HotkeyConfiguration.GetHotKeyAction(this, e);
            switch (action)
            {
                case HotkeyActions.ZoomUpStatisticsTool:
                    ZoomUp();
                    break;
                case HotkeyActions.ZoomDownStatisticsTool:
                    ZoomDown();
                    break;
            }

            return base.HandleHotKey(e);
        }

        /// <summary>
        /// Checks the unrounded value against the limit, then rounds to two decimals so repeated
        /// 0.05 steps do not pile up binary drift; for example 1.95 gives 2.0, and at 2.0 the sum
        /// 2.05 is over the maximum so nothing changes.
        /// </summary>
        public void ZoomUp()
        {
            if (scaleFactor + ZoomStepSize <= ZoomMaximum)
            {
                ScaleFactor = Math.Round(ScaleFactor + ZoomStepSize, 2);
            }
        }

        /// <summary>
        /// Mirror of ZoomUp: 1.05 gives 1.0, and at 1.0 the step would fall below the minimum so
        /// nothing changes; from a start of 0.9 this never moves.
        /// </summary>
        public void ZoomDown()
        {
            if (scaleFactor - ZoomStepSize >= ZoomMinimum)
            {
                ScaleFactor = Math.Round(ScaleFactor - ZoomStepSize, 2);
            }
        }

        /// <summary>
        /// Casts the number to the sub-tab enum of whichever container is active; containers
        /// without a case here ignore the call.
        /// </summary>
        public void SetSubTab(int activeSubTab)
        {
            switch (ActiveViewModel)
            {
                case YarnCarrierContainerViewModel ycViewModel:
                    ycViewModel.ActiveYarnCarrierSubTab = (YarnCarrierSubTab)activeSubTab;
                    break;
                case TakeDownContainerViewModel tdViewModel:
                    tdViewModel.ActiveTakeDownSubTab = (TakeDownSubTab)activeSubTab;
                    break;
                case NeedleDataContainerViewModel ndViewModel:
                    ndViewModel.ActiveNeedleDataSubTab = (NeedleDataSubTab)activeSubTab;
                    break;
                case RackingContainerViewModel rackingViewModel:
                    rackingViewModel.ActiveRackingSubTab = (RackingSubTab)activeSubTab;
                    break;
                case PresserFootContainerViewModel pfViewModel:
                    pfViewModel.ActivePresserFootSubTab = (PresserFootSubTabs)activeSubTab;
                    break;
                case StitchLengthContainerViewModel slViewModel:
                    slViewModel.ActiveStitchLengthSubTab = (StitchLengthSubTab)activeSubTab;
                    break;
            }
        }

        /// <summary>
        /// Non-null while a duplicate window is open; it blocks a second duplicate.
        /// </summary>
        private IStatisticsToolDialog duplicateDialog;

        private bool canUseFloatingShape;

        /// <summary>
        /// When true, the initial UpdateStatistics pass does not copy the state's selection into
        /// StatisticsInSelection.
        /// </summary>
        private readonly bool ignoreSelection;

        private bool OnOpenDuplicateStatisticsToolCommandCanExecute(object obj)
        {
            return duplicateDialog == null;
        }

        /// <summary>
        /// The copy starts on the same state, storage, tab, sub-tab and selection mode as this
        /// window, and is shown non-modal over the main window.
        /// </summary>
        private void OnOpenDuplicateStatisticsToolCommandExecute()
        {
            duplicateDialog = DependencyInjectionFactory.GetInstance<IStatisticsToolDialog>();
            duplicateDialog.Init(StateData, StatisticsToolDataStorage, PatternProjectDataViewModel, ActiveMainTab, ActiveViewModel.ActiveSubTab, StatisticsInSelection);
            duplicateDialog.DoNonModal(Application.Current.MainWindow);
            // OnDuplicateWindowClosed detaches this handler and clears the field, which enables
            // the command again.
            duplicateDialog.Closed += OnDuplicateWindowClosed;
        }

        /// <summary>
        /// Runs the statistics engine on the current state and rebuilds the containers from its
        /// storage; initial is true only when called from a constructor.
        /// </summary>
        private void UpdateStatistics(bool initial)
        {
            IStatisticsTool statisticsTool = DependencyInjectionFactory.GetInstance<IStatisticsTool>();
            IStateLayerMerger stateLayerMerger = DependencyInjectionFactory.GetInstance<IStateLayerMerger>();
            if (StateData != null)
            {
                IStateDataBase stateDataForStatistics = StateData;
                if (StateData != null)
                {
                    // For floating-shape statistics a merged state of the whole single pattern is
                    // built and its used information refreshed; states that are not single-pattern
                    // states keep StateData itself.
                    if (StatisticsInFloatingShape)
                    {
                        if (StateData is ISinglePatternStateDataBase singlePatternStateDataBase)
                        {
                            stateDataForStatistics = stateLayerMerger.CreateMergedState(singlePatternStateDataBase.SinglePattern);
                            stateDataForStatistics.UpdateUsedInformation();
                        }
                    }

                    // Only the constructor pass takes the selection flag from the state, so a
                    // later refresh keeps the user's choice.
                    if (initial && !ignoreSelection)
                    {
                        StatisticsInSelection = StateData.IsSelected;
                    }
                }

                statisticsTool.GetStatistics(stateDataForStatistics, StatisticsInSelection, StatisticsInFloatingShape);
                // Read before the containers are rebuilt, because CreateViewModels replaces
                // ActiveViewModel with a fresh container whose sub-tab selection is lost.
                int? activeSubTab = ActiveViewModel?.ActiveSubTab;
                StatisticsToolDataStorage = statisticsTool.GetDataStorage();
                // When the engine gives no storage, the old containers and the old storage are
                // both dropped without a rebuild, yet every property is still reported as changed.
                if (StatisticsToolDataStorage != null)
                {
                    CreateViewModels();
                    if (activeSubTab.HasValue)
                    {
                        SetSubTab(activeSubTab.Value);
                    }
                }

                OnAllPropertiesChanged();
            }
        }

        /// <summary>
        /// A manual refresh is not initial, so the current selection setting is kept.
        /// </summary>
        private void OnUpdateStatisticsCommandExecute()
        {
            UpdateStatistics(false);
        }

        /// <summary>
        /// Creates a new container for every tab, then trims the tab list and some sub-containers
        /// to what the machine and the state kind support.
        /// </summary>
        private void CreateViewModels()
        {
            TakeDownContainerViewModel = new TakeDownContainerViewModel(this);
            YarnCarrierContainerViewModel = new YarnCarrierContainerViewModel(this);
            StitchLengthContainerViewModel = new StitchLengthContainerViewModel(this);
            CarriageSpeedContainerViewModel = new CarriageSpeedContainerViewModel(this);
            CycleContainerViewModel = new CycleContainerViewModel(this);
            RackingContainerViewModel = new RackingContainerViewModel(this);
            PresserFootContainerViewModel = new PresserFootContainerViewModel(this);
            NeedleDataContainerViewModel = new NeedleDataContainerViewModel(this);
            ColorArrangementContainerViewModel = new ColorArrangementContainerViewModel(this);
            ModuleArrangementContainerViewModel = new ModuleArrangementContainerViewModel(this);
            FournisseurContainerViewModel = new FournisseurContainerViewModel(this);
            var list = new List<BaseContainerViewModel<StatisticsToolTab>>
            {
                TakeDownContainerViewModel,
                YarnCarrierContainerViewModel,
                StitchLengthContainerViewModel,
                CarriageSpeedContainerViewModel,
                CycleContainerViewModel,
                RackingContainerViewModel,
                FournisseurContainerViewModel,
                PresserFootContainerViewModel,
                NeedleDataContainerViewModel,
                ColorArrangementContainerViewModel,
                ModuleArrangementContainerViewModel
            };

            // The trimming below depends on machine data, so it only runs when a pattern
            // collection exists, and it also reads StateData.StateKind.
            if (PatternProjectDataViewModel.PatternCollectionViewModel != null)
            {
                if (true /* PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType !=
                    PresserFootType.PresserFootSFB_12N &&
                    PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.System.PresserFootType !=
                    PresserFootType.PresserFootAFA (other version) */)
                {
                    // Reached whenever a pattern collection exists, so in that case the presser
                    // foot tab is not listed although its container is still created and cleaned
                    // up.
                    list.Remove(PresserFootContainerViewModel);
                }

                if (false /* PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType() == FeedWheelType.Infinity (other version) */)
                {
                    list.Remove(FournisseurContainerViewModel);
                }

                // The YPI sub-view of the yarn carrier tab is kept only when the yarn carrier type
                // is Autarc.
                if (!PatternProjectDataViewModel.PatternCollectionViewModel.MachineDataViewModel.MachineSupportedYcViewModel.IsYcTypeAutarc)
                {
                    YarnCarrierContainerViewModel.SubContainers.Remove(YarnCarrierContainerViewModel.YarnCarrierYpiSubContainerViewModel);
                }

                // The YCS sub-view is kept only for design states.
                if (StateData.StateKind != StateKind.Design)
                {
                    YarnCarrierContainerViewModel.SubContainers.Remove(YarnCarrierContainerViewModel.YarnCarrierYcsSubContainerViewModel);
                }

                // Stitch length with needle action is kept for design and technic states only.
                if (!(StateData.StateKind is StateKind.Design or StateKind.Technic))
                {
                    StitchLengthContainerViewModel.SubContainers.Remove(StitchLengthContainerViewModel.StitchLengthWithNeedleActionSubContainerViewModel);
                }
            }

            MainContainerViewModels = list;
            // First throws when no listed container has the current tab, so ActiveMainTab must
            // always be one of the tabs still in the list.
            ActiveViewModel = MainContainerViewModels.First(a => a.ContainerValue == ActiveMainTab);
        }

        /// <summary>
        /// Runs when the duplicate window closes; it unsubscribes only if the sender is an
        /// IContainerDialog and always clears the field so a new duplicate can be opened.
        /// </summary>
        private void OnDuplicateWindowClosed(object sender, EventArgs e)
        {
            IContainerDialog dialog = sender as IContainerDialog;
            if (dialog != null)
            {
                dialog.Closed -= OnDuplicateWindowClosed;
            }

            duplicateDialog = null;
        }
    }
}
