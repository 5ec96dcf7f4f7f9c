/*
 * Binds a start configuration editor to the IStartData of the selected tube, passing most doubling
 * and inverse doubling settings straight through to that data object. The public constructor
 * builds tube and start type view models and gives each tube the start tube kind at the same index
 * of the first start type. It then calls Init, which sets up two knitting action selectors and
 * subscribes to the data's Changed event. Setters write into StartData, and
 * OnStartDataViewModelChanged turns each reported StartDataProperties value back into property
 * notifications on the UI thread. The narrowing look and overlap width lists are rebuilt from the
 * chosen doubling module's allowed values, or from factory defaults when no doubling element is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;

using Phx.Components.Business;
using KwStartTubeData = Phx.Components.Business.KwStartTubeData;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.NewColorSelection;
using Phx.Components.UI.VmControls.Common.StartConfig.Helper;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.DefaultItems;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeNarrowingLook;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeOverlapWidthNarrowing;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Common.StartConfig
{
    /// <summary>
    /// View model behind the start configuration control. Most properties read and write the
    /// current StartData directly, so StartData must be set before any of them is used.
    /// </summary>
    public class KwStartConfigControlViewModel : ViewModelBase
    {
        /// <summary>
        /// When true, writes to DoublingWidthLeft are copied to the right width, and turning it on
        /// copies the current left width to the right.
        /// </summary>
        private bool isDoublingSameValueBothSides;
        private bool isStartRepeatAndEndAreaAvailable;

        private bool startHasMultipleSegments;

        private bool isYarnCalculationColorIsVisible;

        private bool isDoublingGksMode;

        private bool isReplaceStartMode;

        private bool isUsedInNewSinglePatternDialog;

        /// <summary>
        /// Raised to true by every doubling width change and by toggling
        /// IsDoublingSameValueBothSides; nothing in this class lowers it again.
        /// </summary>
        private bool recalculateDoublingPositions;

        private bool isInverseDoublingSameValueBothSides;

        private bool hasValidationError;

        private KnittingTechnology knittingTechnology;

        /// <summary>
        /// Starts true; the fields below that start true are likewise only changed from outside
        /// through their properties.
        /// </summary>
        private bool isStartAvailable = true;

        private bool canDoublingExceedValues = true;

        private bool canInverseDoublingExceedValues = true;

        private bool canEditStart = true;

        private bool isRecalculateDoublingPositionsEnabled = true;

        /// <summary>
        /// Translation key read by StartTitle; replacing it through StartTitleTranslationKey also
        /// refreshes the title.
        /// </summary>
        private string startTitleTranslationKey = "UserControls_StartConfigControl_ModuleDefinition";

        /// <summary>
        /// Filled once by InitTubes in input order, so its indexes match the start tube kinds
        /// assigned in the public constructor; emptied by Cleanup.
        /// </summary>
        public List<KwTubeViewModel> Tubes { get; } = new List<KwTubeViewModel>();

        /// <summary>
        /// Filled by InitStartTypes and numbered from 1 in input order; the first entry supplies
        /// the tube kinds used by the constructor.
        /// </summary>
        public List<KwStartTypeViewModel> StartTypes { get; } = new List<KwStartTypeViewModel>();

        /// <summary>
        /// Kept as one instance for its whole life and changed in place by
        /// InitOrUpdateShapeOverlapWidthNarrowingItems, so bindings to it stay valid.
        /// </summary>
        public ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel> ShapeOverlapWidthNarrowingItems { get; } = new ObservableCollection<ShapeOverlapWidthNarrowingItemWrapperViewModel>();

        /// <summary>
        /// Kept as one instance and changed in place by InitOrUpdateShapeNarrowingLookItems; its
        /// values are offered for DoublingLook.
        /// </summary>
        public ObservableCollection<ShapeNarrowingLookItemWrapperViewModel> DoublingLookItems { get; } = new ObservableCollection<ShapeNarrowingLookItemWrapperViewModel>();

        /// <summary>
        /// Creates the two selectors and fills both option lists. This runs before this class gives
        /// either selector a KeyOrId, so the lists are filled according to whatever key a new
        /// selector starts with.
        /// </summary>
        protected KwStartConfigControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel)
        {
            this.PatternProjectDataViewModel = patternProjectDataViewModel;
            this.DoublingKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(this.PatternProjectDataViewModel);
            this.InverseDoublingKnittingActionSelectorViewModel = new KnittingActionSelectorViewModel(this.PatternProjectDataViewModel);
            this.InitOrUpdateShapeNarrowingLookItems();
            this.InitOrUpdateShapeOverlapWidthNarrowingItems();
        }

        /// <summary>
        /// The order matters: InitTubes sets StartData, InitStartTypes builds the start types, the
        /// kinds are copied to the tubes, and Init runs last because it reads StartData and
        /// subscribes to it. listStartTypes must not be empty, and there must be at least as many
        /// tubes as the first start type has kinds.
        /// </summary>
        public KwStartConfigControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel, List<KwStartTubeData> listTubeData, List<KwStartType> listStartTypes)
            : this(patternProjectDataViewModel)
        {
            this.InitTubes(listTubeData);
            this.InitStartTypes(listStartTypes);
            // Example: if the first start type lists two kinds, tube 0 gets the first kind and
            // tube 1 gets the second; any further tubes keep their kind.
            var startType = this.StartTypes.First().KwStartTubeKinds.ToArray();
            for (int index = 0; index < startType.Length; index++)
            {
                this.Tubes[index].StartTubeKind = startType[index];
            }

            this.Init();
        }

        /// <summary>
        /// Limited by Init to doubling modules; its selection is copied into
        /// StartData.DoublingElementKeyOrId and drives both option lists.
        /// </summary>
        public KnittingActionSelectorViewModel DoublingKnittingActionSelectorViewModel { get; }

        /// <summary>
        /// Limited by Init to inverse doubling modules; its selection only updates
        /// StartData.InverseDoublingElementKeyOrId and does not touch the option lists.
        /// </summary>
        public KnittingActionSelectorViewModel InverseDoublingKnittingActionSelectorViewModel { get; }

        /// <summary>
        /// Source of the project kind, the knitting action repository used to look up doubling
        /// modules, and the palette for the yarn color selector.
        /// </summary>
        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        /// <summary>
        /// Builds a new list on every read, sorted by NumberOfStart from high to low; for start
        /// types numbered 1, 2, 3 it yields 3, 2, 1.
        /// </summary>
        public List<KwStartTypeViewModel> StartTypesReverse =>
            this.StartTypes.OrderByDescending(startType => startType.NumberOfStart).ToList();

        /// <summary>
        /// Switching tubes clears IsSelected on the old tube, moves StartData to the new tube's
        /// data and refreshes every binding. It does not set IsSelected on the new tube, so callers
        /// do that themselves, as InitTubes does.
        /// </summary>
        public KwTubeViewModel SelectedTubeViewModel
        {
            get => this.selectedTubeViewModel;
            set
            {
                if (this.SelectedTubeViewModel != value)
                {
                    if (this.SelectedTubeViewModel != null)
                    {
                        this.SelectedTubeViewModel.IsSelected = false;
                    }

                    this.selectedTubeViewModel = value;
                    this.StartData = this.selectedTubeViewModel.StartData;
                    this.OnAllPropertiesChanged();
                }
            }
        }

        private KwTubeViewModel selectedTubeViewModel;
        private IStartData startData;

        /// <summary>
        /// Changing this moves the Changed subscription and points both selectors at the new data's
        /// element keys.
        /// </summary>
        public IStartData StartData
        {
            get => this.startData;
            set
            {
                if (this.startData != value)
                {
                    var oldStartData = this.startData;
                    this.startData = value;
                    // The first data is subscribed by Init. Later switches move the subscription.
                    if (oldStartData != null)
                    {
                        oldStartData.Changed -= this.OnStartDataViewModelChanged;
                        this.startData.Changed += this.OnStartDataViewModelChanged;
                    }
                    // The selectors are synced on every switch, including the first, so they
                    // always show the element keys of the data being edited.
                    this.DoublingKnittingActionSelectorViewModel.KeyOrId = this.StartData.DoublingElementKeyOrId;
                    this.InverseDoublingKnittingActionSelectorViewModel.KeyOrId = this.StartData.InverseDoublingElementKeyOrId;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Doubling and inverse doubling exclude each other: turning one on turns the other off.
        /// </summary>
        public bool UseDoubling
        {
            get => this.StartData.UseDoubling;
            set
            {
                if (this.UseDoubling != value)
                {
                    this.StartData.UseDoubling = value;
                    if (value)
                    {
                        // Goes through the property setter so inverse doubling also raises its own
                        // selector visibility and UseNoDoubling notifications.
                        this.UseInverseDoubling = false;
                    }

                    this.OnPropertyChanged(() => this.IsDoublingKeSelectorVisible);
                    this.OnPropertyChanged(() => this.UseNoDoubling);
                    this.OnAutoPropertyChanged();
                }
                else if (this.UseDoubling)
                {
                    // Assigning true when doubling is already on does not change the data, but it
                    // rebuilds both option lists against the current doubling module.
                    this.InitOrUpdateShapeOverlapWidthNarrowingItems();
                    this.InitOrUpdateShapeNarrowingLookItems();
                }
            }
        }

        public DistanceMode DoublingDistanceToMiddleMode
        {
            get => this.StartData.DoublingDistanceToMiddleMode;
            set
            {
                if (this.DoublingDistanceToMiddleMode != value)
                {
                    this.StartData.DoublingDistanceToMiddleMode = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public ushort DesignHeightInRows
        {
            get => this.StartData.DesignHeightInRows;
            set
            {
                if (this.DesignHeightInRows != value)
                {
                    this.StartData.DesignHeightInRows = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The design height is offered only for Knit projects whose start has a single segment.
        /// </summary>
        public bool DesignHeightIsShown =>
            this.PatternProjectDataViewModel.ProjectKind == PatternProjectKind.Knit &&
            !this.StartHasMultipleSegments;

        /// <summary>
        /// Raises the same notifications and list rebuild as the StartElementKeyOrId case of
        /// OnStartDataViewModelChanged, so callers can refresh without waiting for a data event.
        /// </summary>
        public void UpdateStartProperties()
        {
            // IsDoublingEnable and HasStart are computed from StartTypes, so they must be raised
            // again whenever a start element changes.
            this.OnPropertyChanged(() => this.IsDoublingEnable);
            this.OnPropertyChanged(() => this.HasStart);
            this.OnPropertyChanged(() => this.IsDoublingKeSelectorVisible);
            this.OnPropertyChanged(() => this.IsInverseDoublingKeSelectorVisible);
            this.OnPropertyChanged(() => this.DesignHeightIsShown);
            this.InitOrUpdateShapeOverlapWidthNarrowingItems();
            this.InitOrUpdateShapeNarrowingLookItems();
            this.OnPropertyChanged(() => this.DesignHeightInRows);
        }

        public bool StartHasMultipleSegments
        {
            get => this.startHasMultipleSegments;
            set
            {
                if (this.StartHasMultipleSegments != value)
                {
                    this.startHasMultipleSegments = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public ushort DoublingDistanceToMiddleFixedValue
        {
            get => this.StartData.DoublingDistanceToMiddleFixedValue;
            set
            {
                if (this.DoublingDistanceToMiddleFixedValue != value)
                {
                    this.StartData.DoublingDistanceToMiddleFixedValue = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public DistanceMode DoublingDistanceToEachOtherMode
        {
            get => this.StartData.DoublingDistanceToEachOtherMode;
            set
            {
                if (this.DoublingDistanceToEachOtherMode != value)
                {
                    this.StartData.DoublingDistanceToEachOtherMode = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public ushort DoublingDistanceToEachOtherFixedValue
        {
            get => this.StartData.DoublingDistanceToEachOtherFixedValue;
            set
            {
                if (this.DoublingDistanceToEachOtherFixedValue != value)
                {
                    this.StartData.DoublingDistanceToEachOtherFixedValue = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public StepAutoMoveMode DoublingStepAutoMoveMode
        {
            get => this.StartData.DoublingStepAutoMoveMode;
            set
            {
                if (this.DoublingStepAutoMoveMode != value)
                {
                    this.StartData.DoublingStepAutoMoveMode = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Derived from the two flags. Setting true clears both; setting false changes no data and
        /// only raises the notification, because doubling has to be chosen through one of the other
        /// two properties.
        /// </summary>
        public bool UseNoDoubling
        {
            get => !this.UseDoubling && !this.UseInverseDoubling;
            set
            {
                if (this.UseNoDoubling != value)
                {
                    if (value)
                    {
                        this.UseDoubling = false;
                        this.UseInverseDoubling = false;
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike UseDoubling, this setter raises no notification for itself; that notification
        /// comes only from the UseInverseDoubling case in OnStartDataViewModelChanged.
        /// </summary>
        public bool UseInverseDoubling
        {
            get => this.StartData.UseInverseDoubling;
            set
            {
                if (this.UseInverseDoubling != value)
                {
                    this.StartData.UseInverseDoubling = value;
                    if (value)
                    {
                        this.UseDoubling = false;
                    }

                    this.OnPropertyChanged(() => this.IsInverseDoublingKeSelectorVisible);
                    this.OnPropertyChanged(() => this.UseNoDoubling);
                }
            }
        }

        public bool HasValidationError
        {
            get => this.hasValidationError;
            set
            {
                if (this.HasValidationError != value)
                {
                    this.hasValidationError = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsRecalculateDoublingPositionsVisible { get; set; }

        public ColorSelectionViewModel YarnCalculationColorSelector { get; set; }

        public IList<ColorSelectionViewModel> YarnCalculationColorSelectorHelper { get; private set; }

        /// <summary>
        /// Validation runs after every change, because a width of 1 is accepted only together with
        /// ShapeOverlapWidthNarrowing.Always.
        /// </summary>
        public ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing
        {
            get => this.StartData.DoublingShapeOverlapWidthNarrowing;
            set
            {
                if (this.ShapeOverlapWidthNarrowing != value)
                {
                    this.StartData.DoublingShapeOverlapWidthNarrowing = value;
                    this.OnAutoPropertyChanged();
                    this.ValidateShapeNarrowingInput();
                }
            }
        }

        /// <summary>
        /// The text is read from the translation table on every get; the setter throws away any
        /// value it is given.
        /// </summary>
        public string InvalidInputShapeNarrowing
        {
            get => this.Translation["UserControls_StartConfigControl_Doubling_InvalidInput"].ToString();
            set { }
        }

        public ShapeNarrowingLook DoublingLook
        {
            get
            {
                return this.StartData.DoublingShapeNarrowingLook;
            }

            set
            {
                if (this.DoublingLook != value)
                {
                    this.StartData.DoublingShapeNarrowingLook = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Marks the positions for recalculation and disables the recalculation toggle. When both
        /// sides share one value, the right width is written straight into StartData so this
        /// setter's single validation pass sees both new widths. Notifications for the widths come
        /// from OnStartDataViewModelChanged.
        /// </summary>
        public ushort DoublingWidthLeft
        {
            get => this.StartData.DoublingWidthLeft;
            set
            {
                if (this.DoublingWidthLeft != value)
                {
                    this.StartData.DoublingWidthLeft = value;
                    this.RecalculateDoublingPositions = true;
                    if (this.IsDoublingSameValueBothSides)
                    {
                        // Writes to StartData rather than through DoublingWidthRight, so
                        // validation and the recalculation flags are not run a second time.
                        this.StartData.DoublingWidthRight = value;
                    }

                    this.IsRecalculateDoublingPositionsEnabled = false;
                    this.ValidateShapeNarrowingInput();
                }
            }
        }

        /// <summary>
        /// Mirrors to the right side when IsInverseDoublingSameValueBothSides is on. Unlike the
        /// doubling widths, it sets no recalculation flag and runs no validation.
        /// </summary>
        public ushort InverseDoublingWidthLeft
        {
            get => this.StartData.InverseDoublingWidthLeft;
            set
            {
                if (this.InverseDoublingWidthLeft != value)
                {
                    this.StartData.InverseDoublingWidthLeft = value;
                    if (this.IsInverseDoublingSameValueBothSides)
                    {
                        this.StartData.InverseDoublingWidthRight = value;
                    }
                }
            }
        }

        public ushort InverseDoublingWidthRight
        {
            get => this.StartData.InverseDoublingWidthRight;
            set
            {
                if (this.InverseDoublingWidthRight != value)
                {
                    this.StartData.InverseDoublingWidthRight = value;
                }
            }
        }

        /// <summary>
        /// Does not mirror to the left side even when IsDoublingSameValueBothSides is true; only
        /// left-side edits are copied across.
        /// </summary>
        public ushort DoublingWidthRight
        {
            get => this.StartData.DoublingWidthRight;
            set
            {
                if (this.DoublingWidthRight != value)
                {
                    this.RecalculateDoublingPositions = true;
                    this.StartData.DoublingWidthRight = value;
                    this.IsRecalculateDoublingPositionsEnabled = false;
                    this.ValidateShapeNarrowingInput();
                }
            }
        }

        /// <summary>
        /// Writes straight through and raises no notification of its own.
        /// </summary>
        public bool UseStartRepeatAndEndArea
        {
            get => this.StartData.UseStartRepeatAndEndArea;
            set
            {
                if (this.UseStartRepeatAndEndArea != value)
                {
                    this.StartData.UseStartRepeatAndEndArea = value;
                }
            }
        }

        public bool CanDoublingExceedValues
        {
            get => this.canDoublingExceedValues;
            set
            {
                if (this.CanDoublingExceedValues != value)
                {
                    this.canDoublingExceedValues = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool CanInverseDoublingExceedValues
        {
            get => this.canInverseDoublingExceedValues;
            set
            {
                if (this.CanInverseDoublingExceedValues != value)
                {
                    this.canInverseDoublingExceedValues = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// True when at least one start type has a start element key; the result is the same as Any
        /// with that condition.
        /// </summary>
        public bool IsDoublingEnable => this.StartTypes.FirstOrDefault(x => x.StartElementKeyOrId != null) != null;

        public bool HasMultipleStarts => this.StartTypes.Count > 1;

        /// <summary>
        /// Turning this on copies the left width to the right at once. Turning it on or off also
        /// marks the positions for recalculation and disables the recalculation toggle, as a width
        /// edit would.
        /// </summary>
        public bool IsDoublingSameValueBothSides
        {
            get => this.isDoublingSameValueBothSides;
            set
            {
                if (this.IsDoublingSameValueBothSides != value)
                {
                    this.isDoublingSameValueBothSides = value;
                    if (value)
                    {
                        this.StartData.DoublingWidthRight = this.StartData.DoublingWidthLeft;
                    }

                    this.IsRecalculateDoublingPositionsEnabled = false;
                    this.RecalculateDoublingPositions = true;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsInverseDoublingSameValueBothSides
        {
            get => this.isInverseDoublingSameValueBothSides;
            set
            {
                if (this.IsInverseDoublingSameValueBothSides != value)
                {
                    this.isInverseDoublingSameValueBothSides = value;
                    if (value)
                    {
                        this.StartData.InverseDoublingWidthRight = this.StartData.InverseDoublingWidthLeft;
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsDoublingGksMode
        {
            get => this.isDoublingGksMode;
            set
            {
                if (this.IsDoublingGksMode != value)
                {
                    this.isDoublingGksMode = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so this reads (IsDoublingGksMode &amp;&amp; HasStart)
        /// || UseDoubling; for example, with GKS mode off and doubling on, the selector is visible.
        /// </summary>
        public bool IsDoublingKeSelectorVisible => this.IsDoublingGksMode && this.HasStart || this.UseDoubling;

        public bool HasStart
        {
            get { return this.StartTypes.FirstOrDefault(x => x.HasStart) != null; }
        }

        /// <summary>
        /// Same precedence as the doubling selector, with UseInverseDoubling as the fallback.
        /// </summary>
        public bool IsInverseDoublingKeSelectorVisible => this.IsDoublingGksMode && this.HasStart || this.UseInverseDoubling;

        public bool IsReplaceStartMode
        {
            get => this.isReplaceStartMode;
            set
            {
                if (this.IsReplaceStartMode != value)
                {
                    this.isReplaceStartMode = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsUsedInNewSinglePatternDialog
        {
            get => this.isUsedInNewSinglePatternDialog;
            set
            {
                if (this.IsUsedInNewSinglePatternDialog != value)
                {
                    this.isUsedInNewSinglePatternDialog = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsStartAvailable
        {
            get => this.isStartAvailable;
            set
            {
                if (this.IsStartAvailable != value)
                {
                    this.isStartAvailable = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsStartRepeatAndEndAreaAvailable
        {
            get => this.isStartRepeatAndEndAreaAvailable;
            set
            {
                if (this.IsStartRepeatAndEndAreaAvailable != value)
                {
                    this.isStartRepeatAndEndAreaAvailable = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Each change to true builds a new color selector seeded from StartData.ColorKey. Changing
        /// it to false leaves the existing selector and subscription in place.
        /// </summary>
        public bool IsYarnCalculationColorIsVisible
        {
            get => this.isYarnCalculationColorIsVisible;
            set
            {
                if (this.IsYarnCalculationColorIsVisible != value)
                {
                    this.isYarnCalculationColorIsVisible = value;
                    if (value)
                    {
                        this.YarnCalculationColorSelector = new ColorSelectionViewModel()
                        {
                            ShowYarnColor = true,
                            ShowTechnicalColor = true,
                            ShowPlatingColor = true,
                            ShowEmptyColor = true,
                            ShowColorPaletteCommands = true
                        };
                        // The selector is initialised with the project before its key is set, and
                        // the change handler is attached only after seeding, so the seeding
                        // assignment cannot reach OnSelectedYarnCalculationColorChanged.
                        this.YarnCalculationColorSelector.Init(this.PatternProjectDataViewModel);
                        this.YarnCalculationColorSelector.SelectedKey = this.StartData.ColorKey;
                        this.YarnCalculationColorSelector.SelectedColorChanged += this.OnSelectedYarnCalculationColorChanged;
                        // Wraps the single selector in a list for bindings that need a collection.
                        this.YarnCalculationColorSelectorHelper = new List<ColorSelectionViewModel>() { this.YarnCalculationColorSelector };
                    }
                }
            }
        }

        /// <summary>
        /// Stored only in this view model and not written to StartData; the notification names the
        /// property explicitly.
        /// </summary>
        public KnittingTechnology KnittingTechnology
        {
            get => this.knittingTechnology;
            set
            {
                if (value != this.KnittingTechnology)
                {
                    this.knittingTechnology = value;
                    this.OnPropertyChanged(() => this.KnittingTechnology);
                }
            }
        }

        public bool CanEditStart
        {
            get => this.canEditStart;
            set
            {
                if (this.CanEditStart != value)
                {
                    this.canEditStart = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Set true by doubling width and mirroring changes; clearing it is left to its consumers.
        /// </summary>
        public bool RecalculateDoublingPositions
        {
            get => this.recalculateDoublingPositions;
            set
            {
                if (this.RecalculateDoublingPositions != value)
                {
                    this.recalculateDoublingPositions = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Starts true and is set false by every doubling width or mirroring change; nothing in
        /// this class sets it true again.
        /// </summary>
        public bool IsRecalculateDoublingPositionsEnabled
        {
            get => this.isRecalculateDoublingPositionsEnabled;
            set
            {
                if (this.IsRecalculateDoublingPositionsEnabled != value)
                {
                    this.isRecalculateDoublingPositionsEnabled = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Looked up again on every read, so raising it after a language or key change is enough to
        /// refresh the title.
        /// </summary>
        public string StartTitle => this.Translation[this.StartTitleTranslationKey].ToString();

        public string StartTitleTranslationKey
        {
            get => this.startTitleTranslationKey;
            set
            {
                if (this.StartTitleTranslationKey != value)
                {
                    this.startTitleTranslationKey = value;
                    this.OnPropertyChanged(() => this.StartTitle);
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Reads Key16.Empty, and ignores writes, until IsYarnCalculationColorIsVisible has created
        /// a selector. Writes go through SetSelectedKey instead of the SelectedKey property.
        /// </summary>
        public Key16 YarnCalculationColor
        {
            get => this.YarnCalculationColorSelector?.SelectedKey ?? Key16.Empty;
            set => this.YarnCalculationColorSelector?.SetSelectedKey(value);
        }

        /// <summary>
        /// The title is translated in code rather than bound to a key, so it has to be raised here
        /// before the base class handles the language change.
        /// </summary>
        public override void OnLanguageChanged()
        {
            this.OnPropertyChanged(() => this.StartTitle);

            base.OnLanguageChanged();
        }

        /// <summary>
        /// Undoes Init's selector and data subscriptions and the yarn color subscription. It
        /// unsubscribes only the current StartData, which is the one instance the StartData setter
        /// keeps subscribed.
        /// </summary>
        public override void Cleanup()
        {
            this.DoublingKnittingActionSelectorViewModel.SelectionChanged -= this.OnDoublingKnittingElementChanged;
            this.DoublingKnittingActionSelectorViewModel.Cleanup();
            this.InverseDoublingKnittingActionSelectorViewModel.SelectionChanged -= this.OnInverseDoublingKnittingElementChanged;
            this.InverseDoublingKnittingActionSelectorViewModel.Cleanup();
            this.StartData.Changed -= this.OnStartDataViewModelChanged;
            if (this.YarnCalculationColorSelector != null)
            {
                this.YarnCalculationColorSelector.SelectedColorChanged -= this.OnSelectedYarnCalculationColorChanged;
                this.YarnCalculationColorSelector.Cleanup();
            }

            this.Tubes.Clear();
            // Start types are cleaned up one by one before the list is emptied; tubes are removed
            // from the list only.
            this.StartTypes.ForEach(x => x.Cleanup());
            this.StartTypes.Clear();
            base.Cleanup();
        }

        /// <summary>
        /// Each tube is told whether it shares the control with other tubes; with three entries in
        /// listTubeData every tube gets true. With an empty list nothing is selected and StartData
        /// stays unset.
        /// </summary>
        private void InitTubes(List<KwStartTubeData> listTubeData)
        {
            foreach (var startTubeData in listTubeData)
            {
                this.Tubes.Add(new KwTubeViewModel(startTubeData, listTubeData.Count > 1, this));
            }

            if (this.Tubes.Any())
            {
                // Setting SelectedTubeViewModel already assigns StartData, so the assignment below
                // leaves it unchanged because of the setter's equality check.
                this.SelectedTubeViewModel = this.Tubes.First();
                this.SelectedTubeViewModel.IsSelected = true;
                this.StartData = this.SelectedTubeViewModel.StartData;
            }
        }

        /// <summary>
        /// Numbers the start types from 1 in list order and flags the final one; with three types
        /// they get 1, 2 and 3, and the third has IsLast set.
        /// </summary>
        private void InitStartTypes(List<KwStartType> listStartTypes)
        {
            var iterator = 1;
            foreach (var startType in listStartTypes)
            {
                this.StartTypes.Add(new KwStartTypeViewModel(startType, iterator, this));
                iterator++;
            }

            this.StartTypes.LastOrDefault().IsLast = true;
        }

        /// <summary>
        /// Limits each selector to its module type and folder, subscribes to its selection, loads
        /// the key from StartData, and finally subscribes to StartData.Changed.
        /// </summary>
        private void Init()
        {
            this.DoublingKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes>
            {
                ModuleTypes.DoublingModule
            };
            this.DoublingKnittingActionSelectorViewModel.SelectionChanged += this.OnDoublingKnittingElementChanged;
            this.DoublingKnittingActionSelectorViewModel.SetFolderId(ConstantId.DoublingKwFolderId, true, false);
            // The handler is already attached at this point. If assigning KeyOrId raises
            // SelectionChanged, the handler finds the value already stored in StartData and does
            // nothing.
            this.DoublingKnittingActionSelectorViewModel.KeyOrId = this.StartData.DoublingElementKeyOrId;
            this.InverseDoublingKnittingActionSelectorViewModel.AllowedKnittingElementTypes = new List<ModuleTypes>
            {
                ModuleTypes.InverseDoublingModule
            };
            this.InverseDoublingKnittingActionSelectorViewModel.SelectionChanged += this.OnInverseDoublingKnittingElementChanged;
            this.InverseDoublingKnittingActionSelectorViewModel.SetFolderId(ConstantId.InverseDoublingKwFolderId, true, false);
            this.InverseDoublingKnittingActionSelectorViewModel.KeyOrId = this.StartData.InverseDoublingElementKeyOrId;
            this.StartData.Changed += this.OnStartDataViewModelChanged;
        }

        /// <summary>
        /// Ignores null selections and values equal to the stored key. Otherwise it stores the key
        /// and rebuilds both option lists only when the module's active regionized module is a form
        /// module. InitOrUpdate reads the first regionized module instead.
        /// </summary>
        private void OnDoublingKnittingElementChanged(object sender, UnionKeKeyOrId? e)
        {
            if (e != null && this.StartData.DoublingElementKeyOrId != e.Value)
            {
                this.StartData.DoublingElementKeyOrId = e.Value;
                if (this.DoublingKnittingActionSelectorViewModel.KeyOrId != null)
                {
                    var regionizedModuleViewModel = (this.PatternProjectDataViewModel
                            .RepositoryCollectionViewModel
                            .GetKnittingActionItemViewModel(this.DoublingKnittingActionSelectorViewModel.KeyOrId.Value) as
                        IModuleViewModelBase)?.ActiveRegionizedModuleViewModel;
                    if (regionizedModuleViewModel != null)
                    {
                        if (regionizedModuleViewModel.RegionizedModule.IsFormModule)
                        {
                            this.InitOrUpdateShapeNarrowingLookItems();
                            this.InitOrUpdateShapeOverlapWidthNarrowingItems();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Three paths. With a doubling key whose module has allowed looks, it adds missing factory
        /// looks, removes looks the module does not allow, and moves DoublingLook onto an allowed
        /// look if needed. With a key but no module, no regionized module or no allowed looks, it
        /// changes nothing. Without a key it fills factory looks only into an empty list.
        /// </summary>
        private void InitOrUpdateShapeNarrowingLookItems()
        {
            if (this.DoublingKnittingActionSelectorViewModel.KeyOrId != null)
            {
                var moduleViewModelBase = this.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(this.DoublingKnittingActionSelectorViewModel.KeyOrId.Value) as IModuleViewModelBase;
                if (moduleViewModelBase == null)
                {
                    return;
                }

                var regionizedModuleViewModel = moduleViewModelBase.RegionizedModuleViewModels.FirstOrDefault();
                if (regionizedModuleViewModel == null)
                {
                    return;
                }

                if (regionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeNarrowingLookItemViewModels.Any())
                {
                    // ReverseShaping and Irregular are never offered. Because items are matched by
                    // their wrapped item view model, looks already listed are not added twice.
                    foreach (var shapeNarrowingItem in Factory.GetShapeNarrowingLookViewModel().Items)
                    {
                        if (shapeNarrowingItem.Value != ShapeNarrowingLook.ReverseShaping && shapeNarrowingItem.Value != ShapeNarrowingLook.Irregular)
                        {
                            var shapeNarrowingWrapperItem = new ShapeNarrowingLookItemWrapperViewModel(shapeNarrowingItem)
                            {
                                Value = shapeNarrowingItem.Value,
                                IsDefaultValue = false
                            };
                            if (this.DoublingLookItems.FirstOrDefault(y =>
                                    !y.IsDefaultValue && y.ShapeNarrowingLookItemViewModel ==
                                    shapeNarrowingWrapperItem.ShapeNarrowingLookItemViewModel) ==
                                null)
                            {
                                this.DoublingLookItems.Add(shapeNarrowingWrapperItem);
                            }
                        }
                    }

                    // Removal is collected in a second list first, because an ObservableCollection
                    // cannot be changed while it is being enumerated.
                    var removeItems = new List<ShapeNarrowingLookItemWrapperViewModel>();
                    foreach (var item in this.DoublingLookItems)
                    {
                        if (!regionizedModuleViewModel.ModuleNarrowingInfoViewModel
                                .PossibleShapeNarrowingLookItemViewModels.Contains(
                                    item.ShapeNarrowingLookItemViewModel))
                        {
                            removeItems.Add(item);
                        }
                    }

                    foreach (var item in removeItems)
                    {
                        this.DoublingLookItems.Remove(item);
                    }

                    // Example: the factory lists ReverseShaping, Irregular and two other looks,
                    // and the module allows only one of the two. Both are added, the disallowed
                    // one is removed, and if DoublingLook held the removed look it is switched to
                    // the remaining one.
                    if (this.DoublingLookItems.First().Value.HasValue &&
                        regionizedModuleViewModel.ModuleNarrowingInfoViewModel
                            .PossibleShapeNarrowingLookItemViewModels
                            .FirstOrDefault(x => x.Value == this.DoublingLook) ==
                        null)
                    {
                        this.DoublingLook = this.DoublingLookItems.First().Value.Value;
                    }
                }
            }
            else if (this.DoublingLookItems.Count == 0)
            {
                foreach (var shapeNarrowingItem in Factory.GetShapeNarrowingLookViewModel().Items)
                {
                    if (shapeNarrowingItem.Value != ShapeNarrowingLook.ReverseShaping && shapeNarrowingItem.Value != ShapeNarrowingLook.Irregular)
                    {
                        var shapeNarrowingWrapperItem = new ShapeNarrowingLookItemWrapperViewModel(shapeNarrowingItem)
                        {
                            Value = shapeNarrowingItem.Value,
                            IsDefaultValue = false
                        };
                        if (this.DoublingLookItems.FirstOrDefault(y =>
                                !y.IsDefaultValue && y.ShapeNarrowingLookItemViewModel ==
                                shapeNarrowingWrapperItem.ShapeNarrowingLookItemViewModel) ==
                            null)
                        {
                            this.DoublingLookItems.Add(shapeNarrowingWrapperItem);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works like InitOrUpdateShapeNarrowingLookItems, except that with a doubling key the
        /// items come from the module's allowed values rather than from the factory, and nothing is
        /// excluded by kind.
        /// </summary>
        private void InitOrUpdateShapeOverlapWidthNarrowingItems()
        {
            if (this.DoublingKnittingActionSelectorViewModel.KeyOrId != null)
            {
                var moduleViewModelBase = this.PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(this.DoublingKnittingActionSelectorViewModel.KeyOrId.Value) as IModuleViewModelBase;
                if (moduleViewModelBase == null)
                {
                    return;
                }

                var regionizedModuleViewModel = moduleViewModelBase.RegionizedModuleViewModels.FirstOrDefault();
                if (regionizedModuleViewModel == null)
                {
                    return;
                }

                if (regionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowingItemViewModels.Any())
                {
                    foreach (var shapeNarrowingItem in regionizedModuleViewModel.ModuleNarrowingInfoViewModel.PossibleShapeOverlapWidthNarrowingItemViewModels)
                    {
                        var shapeNarrowingWrapperItem = new ShapeOverlapWidthNarrowingItemWrapperViewModel(shapeNarrowingItem)
                        {
                            Value = shapeNarrowingItem.Value,
                            IsDefaultValue = false
                        };
                        if (this.ShapeOverlapWidthNarrowingItems.FirstOrDefault(y =>
                                !y.IsDefaultValue && y.ShapeOverlapWidthNarrowingItemViewModel ==
                                shapeNarrowingWrapperItem.ShapeOverlapWidthNarrowingItemViewModel) ==
                            null)
                        {
                            this.ShapeOverlapWidthNarrowingItems.Add(shapeNarrowingWrapperItem);
                        }
                    }

                    var removeItems = new List<ShapeOverlapWidthNarrowingItemWrapperViewModel>();
                    foreach (var item in this.ShapeOverlapWidthNarrowingItems)
                    {
                        if (!regionizedModuleViewModel.ModuleNarrowingInfoViewModel
                                .PossibleShapeOverlapWidthNarrowingItemViewModels.Contains(
                                    item.ShapeOverlapWidthNarrowingItemViewModel))
                        {
                            removeItems.Add(item);
                        }
                    }

                    foreach (var item in removeItems)
                    {
                        this.ShapeOverlapWidthNarrowingItems.Remove(item);
                    }

                    // Assigning through the property also runs ValidateShapeNarrowingInput, so a
                    // replaced overlap value is checked against the current widths straight away.
                    if (this.ShapeOverlapWidthNarrowingItems.First().Value.HasValue &&
                        regionizedModuleViewModel.ModuleNarrowingInfoViewModel
                            .PossibleShapeOverlapWidthNarrowingItemViewModels
                            .FirstOrDefault(x => x.Value == this.ShapeOverlapWidthNarrowing) ==
                        null)
                    {
                        this.ShapeOverlapWidthNarrowing = this.ShapeOverlapWidthNarrowingItems.First().Value.Value;
                    }
                }
            }
            else
            {
                foreach (var shapeNarrowingItem in
                    Factory.GetShapeOverlapWidthNarrowingViewModel().Items)
                {
                    var shapeNarrowingWrapperItem = new ShapeOverlapWidthNarrowingItemWrapperViewModel(shapeNarrowingItem)
                    {
                        Value = shapeNarrowingItem.Value,
                        IsDefaultValue = false
                    };
                    if (this.ShapeOverlapWidthNarrowingItems.FirstOrDefault(y =>
                            !y.IsDefaultValue && y.ShapeOverlapWidthNarrowingItemViewModel ==
                            shapeNarrowingWrapperItem.ShapeOverlapWidthNarrowingItemViewModel) ==
                        null)
                    {
                        this.ShapeOverlapWidthNarrowingItems.Add(shapeNarrowingWrapperItem);
                    }
                }
            }
        }

        /// <summary>
        /// Only stores the new key; inverse doubling has no option lists to rebuild.
        /// </summary>
        private void OnInverseDoublingKnittingElementChanged(object sender, UnionKeKeyOrId? e)
        {
            if (e != null && this.StartData.InverseDoublingElementKeyOrId != e.Value)
            {
                this.StartData.InverseDoublingElementKeyOrId = e.Value;
            }
        }

        /// <summary>
        /// Copies the chosen color into StartData only when it differs. Together with the matching
        /// check in the ColorKey case of OnStartDataViewModelChanged, this stops the two from
        /// updating each other back and forth.
        /// </summary>
        private void OnSelectedYarnCalculationColorChanged(object sender, EventArgs<Key16> e)
        {
            if (!this.StartData.ColorKey.Equals(this.YarnCalculationColor))
            {
                this.StartData.ColorKey = this.YarnCalculationColor;
            }
        }

        /// <summary>
        /// Maps each reported StartDataProperties value to the notifications and list updates it
        /// needs. Values not listed in the switch are ignored.
        /// </summary>
        private void OnStartDataViewModelChanged(object sender, EventArgs<StartDataProperties> e)
        {
            // Events raised on another thread are posted again to the UI dispatcher and handled
            // later, so notifications and collection changes always happen on the UI thread.
            if (!ApplicationSettings.UIDispatcher.CheckAccess())
            {
                ApplicationSettings.UIDispatcher.BeginInvoke(new Action(() => this.OnStartDataViewModelChanged(sender, e)));
                return;
            }

            switch (e.Argument)
            {
                // A new start element can change whether doubling is possible at all, so the
                // availability flags, selector visibility, design height and both option lists are
                // refreshed, as in UpdateStartProperties.
                case StartDataProperties.StartElementKeyOrId:
                    this.OnPropertyChanged(() => this.IsDoublingEnable);
                    this.OnPropertyChanged(() => this.HasStart);
                    this.OnPropertyChanged(() => this.IsDoublingKeSelectorVisible);
                    this.OnPropertyChanged(() => this.IsInverseDoublingKeSelectorVisible);
                    this.OnPropertyChanged(() => this.DesignHeightIsShown);
                    this.InitOrUpdateShapeOverlapWidthNarrowingItems();
                    this.InitOrUpdateShapeNarrowingLookItems();
                    this.OnPropertyChanged(() => this.DesignHeightInRows);
                    break;
                case StartDataProperties.ColorKey:
                    if (!this.StartData.ColorKey.Equals(this.YarnCalculationColor))
                    {
                        // Pushes the stored color into the selector, which does nothing if
                        // IsYarnCalculationColorIsVisible has not created one yet.
                        this.YarnCalculationColor = this.StartData.ColorKey;
                    }

                    break;
                case StartDataProperties.LooseEnd:
                    this.OnPropertyChanged(() => this.DesignHeightInRows);
                    break;
                // Keeps the doubling selector in step with keys set from outside this view model,
                // then rebuilds the option lists for that module.
                case StartDataProperties.DoublingElementKeyOrId:
                    this.DoublingKnittingActionSelectorViewModel.KeyOrId = this.StartData.DoublingElementKeyOrId;
                    this.InitOrUpdateShapeOverlapWidthNarrowingItems();
                    this.InitOrUpdateShapeNarrowingLookItems();
                    break;
                case StartDataProperties.InverseDoublingElementKeyOrId:
                    this.InverseDoublingKnittingActionSelectorViewModel.KeyOrId =
                        this.StartData.InverseDoublingElementKeyOrId;
                    break;
                case StartDataProperties.DoublingWidthLeft:
                    this.OnPropertyChanged(() => this.DoublingWidthLeft);
                    break;
                case StartDataProperties.DoublingWidthRight:
                    this.OnPropertyChanged(() => this.DoublingWidthRight);
                    break;
                case StartDataProperties.InverseDoublingWidthLeft:
                    this.OnPropertyChanged(() => this.InverseDoublingWidthLeft);
                    break;
                case StartDataProperties.InverseDoublingWidthRight:
                    this.OnPropertyChanged(() => this.InverseDoublingWidthRight);
                    break;
                case StartDataProperties.UseDoubling:
                    this.OnPropertyChanged(() => this.UseDoubling);
                    this.OnPropertyChanged(() => this.UseNoDoubling);
                    break;
                case StartDataProperties.UseInverseDoubling:
                    this.OnPropertyChanged(() => this.UseInverseDoubling);
                    this.OnPropertyChanged(() => this.UseNoDoubling);
                    break;
                // A fixed distance value is shown together with its mode, so both are raised; a
                // mode change alone raises only the mode.
                case StartDataProperties.DoublingDistanceToEachOtherFixedValue:
                    this.OnPropertyChanged(() => this.DoublingDistanceToEachOtherFixedValue);
                    this.OnPropertyChanged(() => this.DoublingDistanceToEachOtherMode);
                    break;
                case StartDataProperties.DoublingDistanceToMiddleFixedValue:
                    this.OnPropertyChanged(() => this.DoublingDistanceToMiddleFixedValue);
                    this.OnPropertyChanged(() => this.DoublingDistanceToMiddleMode);
                    break;
                case StartDataProperties.DoublingDistanceToEachOtherMode:
                    this.OnPropertyChanged(() => this.DoublingDistanceToEachOtherMode);
                    break;
                case StartDataProperties.DoublingDistanceToMiddleMode:
                    this.OnPropertyChanged(() => this.DoublingDistanceToMiddleMode);
                    break;
                case StartDataProperties.DoublingShapeNarrowingLook:
                    this.OnPropertyChanged(() => this.DoublingLook);
                    break;
                case StartDataProperties.DoublingShapeOverlapWidthNarrowing:
                    this.OnPropertyChanged(() => this.ShapeOverlapWidthNarrowing);
                    break;
            }
        }

        /// <summary>
        /// Sets HasValidationError when either doubling width is exactly 1 and the overlap
        /// narrowing is not Always. For example, left 1 and right 3 is valid with Always and an
        /// error with any other value; widths of 0 or 2 never trigger it.
        /// </summary>
        private void ValidateShapeNarrowingInput()
        {
            if (this.DoublingWidthLeft == 1 || this.DoublingWidthRight == 1)
            {
                if (this.ShapeOverlapWidthNarrowing != ShapeOverlapWidthNarrowing.Always)
                {
                    this.HasValidationError = true;
                    return;
                }
            }

            this.HasValidationError = false;
        }
    }
}
