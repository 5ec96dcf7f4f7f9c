/*
 * Tracks the pattern cell under the mouse pointer and exposes what is known about it as bindable
 * properties for a hover panel. A mouse move arrives through UpdateAfterMouseMoveXPosition or
 * UpdateAfterMouseMoveYPosition, both of which run UpdatePosition. UpdatePosition fetches the row
 * from the data source's visual working state when needed. It then runs a fixed chain of Update
 * methods that read needle and control data at the cursor column and look up matching items in the
 * pattern project's tables and catalogues. Item setters switch the mouse-over highlight off on the
 * previous item and on for the new one, so the items for the hovered cell are the ones shown as
 * highlighted. An invalid position clears the hover data through ResetValues, and Cleanup does the
 * same before dropping its references.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.Vectors;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern.PendingForm;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingTechnology;
using Phx.Components.ViewModelFactory.StaticRepositories.MirrorKind;
using Phx.Components.ViewModelFactory.StaticRepositories.NeedleAction;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag;
using Phx.Components.ViewModelFactory.StaticRepositories.Symbol;
using static Phx.Components.ViewModelFactory.ViewModel;
using static Phx.DependencyInjectionFactory;
using static Phx.Components.Infrastructure.AccessSecurity;

namespace Phx.Components.UI.VmControls.Common.MouseOverStateData
{
    public partial class MouseOverStateDataViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Backing field for CaKnittingElementDataViewModel; it is written only through that
        /// property's setter, which keeps its highlight in step with the value held.
        /// </summary>
        private IColorArrangementLocalViewModel colorArrangementLocalViewModel;

        private IPendingFormDataViewModel currentPendingFormViewModel;

        /// <summary>
        /// Text built by UpdateSymbolViewModels for users with the TechnicStateDeepInfo right; it
        /// is set to null directly by Cleanup.
        /// </summary>
        private string debugInfo;

        private DrawingAreaScopeKind drawingAreaScopeKind;

        private int endX_1Based;

        private int endY_1Based;

        private Position<int> firstGrasper;

        private IModuleLocalViewModel formModuleActionItemViewModel;

        private Brush formModuleContentBrush;

        private IGlobalStatus globalStatus;

        private int graspers;

        private bool isStateCoordinateValid;

        private string knittingElementOffsetDescription;

        private Position<int> lastGrasper;

        private IModuleArrangementLocalViewModel moduleArrangementLocalViewModel;

        private IModuleLocalViewModel moduleLocalViewModel;

        private SolidColorBrush moduleRegionBrush;

        private string moduleRegionKindDisplayName;

        private INeedleActionItemViewModel needleActionItemViewModel;

        private ISymbolItemViewModel needleRangeMarkViewModel;

        private bool showDistanceNdArea;

        private int sizeX;

        private int sizeY;

        private int startX_1Based;

        private int startY_1Based;

        private ITableItemStitchLengthViewModel stitchLengthFrontItemViewModel;

        private double? stitchLengthFrontValue;

        private ITableItemStitchLengthViewModel stitchLengthRearItemViewModel;

        private double? stitchLengthRearValue;

        /// <summary>
        /// Starts at (-1,-1), so the first UpdatePosition call with any other position counts as a
        /// move. Through the 1-based display properties this start value shows as (0,0).
        /// </summary>
        private Position<int> stateCoordinate = new Position<int>(-1, -1);

        private ISymbolItemViewModel symbolItemViewModel;

        private ITableItemCarriageSpeedViewModel tableItemCarriageSpeedViewModel;

        private ITableItemColorViewModel tableItemColorViewModel;

        private ITableItemFormBorderColorViewModel tableItemFormBorderColorViewModel;

        private ITableItemFormMarksViewModel tableItemFormMarksViewModel;

        private ITableItemMultiSystemYarnCarrierViewModel tableItemMultiSystemYarnCarrierViewModel;

        private ITableItemPlatingYarnCarrierViewModel tableItemPlatingYarnCarrierViewModel;

        private ITableItemRackingCorrectionViewModel tableItemRackingCorrectionViewModel;

        private ITableItemRowSintralFunctionCallViewModel tableItemRowSintralFunctionCallViewModel;

        private ITableItemTakeDownAuxiliaryViewModel tableItemTakeDownAuxiliaryViewModel;

        private ITableItemTakeDownMainViewModel tableItemTakeDownMainViewModel;

        private ITableItemYciViewModel tableItemYciViewModel;

        private ITableItemYdiViewModel tableItemYdiViewModel;

        private ITableItemColorViewModel yarnCarrierOrYarnCarrierAssignColorViewModel;

        /// <summary>
        /// Starts as an empty list rather than null, so the setter's EnumerableEquals comparison
        /// and its ForEach calls have a list to work on before the first update.
        /// </summary>
        private List<ITableItemCycleViewModel> tableItemCycleViewModels = new List<ITableItemCycleViewModel>();

        private List<ITableItemSintralPrintViewModel> tableItemSintralPrintViewModels = new List<ITableItemSintralPrintViewModel>();

        /// <summary>
        /// Symbol catalogue from the view model factory, resolved once per instance. It turns
        /// SymbolId and NeedleRangeMark values into symbol item view models.
        /// </summary>
        private readonly ISymbolViewModel symbolViewModel = ViewModel.Factory.GetSymbolViewModel();

        /// <summary>
        /// Flags that UpdateSymbolViewModels checks when it fills ShapeFlagItemViewModels. A listed
        /// flag is shown only when all of its bits are set outside ReservedForNarrowingAndWidening.
        /// </summary>
        private static readonly FormFlags[] formFlagsWoModules = new FormFlags[]
        {
            // (other version: FormFlags holds none of these flags)
            // FormFlags.RegularTube,
            // FormFlags.TubeRound,
            // FormFlags.TubeRoundAndNoHook,
            // FormFlags.ModulesInUse90Deg,
            // FormFlags.ModulesInUse180Deg,
            // FormFlags.RegularFormNoYarnWindings,
            // FormFlags.DoubleTubeFront,
            // FormFlags.DoubleTubeRear,
            // FormFlags.TranslationCabledFormSelectedToTenterFront,
            // FormFlags.TranslationCabledFormSelectedToTenterRear,
            // FormFlags.TranslationCabledFormHasYarnWindings,
        };

        /// <summary>
        /// Front and rear needle actions at the cursor. UpdateKnittingActionData reads them on each
        /// valid update whatever case it takes, and UpdateSymbolViewModels prints them in the
        /// deep-info text.
        /// </summary>
        public NeedleActionIds DebugNeedleActions { get; } = new NeedleActionIds();

        /// <summary>
        /// Set to null by UpdateKnittingActionData when a predefined symbol covers the cell.
        /// Otherwise it holds the front and rear actions that UpdateSymbolViewModels matches
        /// against the needle action catalogue.
        /// </summary>
        public NeedleActionIds NeedleActions { get; private set; } = new NeedleActionIds();

        /// <summary>
        /// Read-only, so the same collection instance stays bound. UpdateSymbolViewModels clears
        /// and refills it on each update, and ResetValues clears it.
        /// </summary>
        public ObservableCollection<IShapeFlagItemViewModel> ShapeFlagItemViewModels { get; } =
            new ObservableCollection<IShapeFlagItemViewModel>();

        /// <summary>
        /// Throws when the data source has no state data, because the pattern project view model is
        /// built from it here and the update methods read StateData throughout.
        /// </summary>
        public MouseOverStateDataViewModel(IMouseOverStateDataDataSource mouseOverStateDataDataSource)
        {
            MouseOverStateDataDataSource = mouseOverStateDataDataSource;

            var stateData = mouseOverStateDataDataSource.StateData;
            if (stateData == null)
            {
                throw new Exception("State Data is null. MouseOverStateDataViewModel can´t be used without it.");
            }

            // Resolved once in the constructor. Later changes to the data source's state data do
            // not change which project view model the lookups use.
            PatternProjectDataViewModel = ViewModel.Factory.GetPatternProjectDataViewModel(stateData.PatternProject);
        }

        /// <summary>
        /// Color arrangement view model for the row's CA control data. Like the other item setters,
        /// it unhighlights the previous item before storing the new one and then highlights the new
        /// one. The explicit cast requires any non-null value to implement
        /// IHighlightMouseOverInformation.
        /// </summary>
        public IColorArrangementLocalViewModel CaKnittingElementDataViewModel
        {
            get => colorArrangementLocalViewModel;

            set
            {
                if (!ReferenceEquals(CaKnittingElementDataViewModel, value))
                {
                    ((IHighlightMouseOverInformation)colorArrangementLocalViewModel)?.SetHighlightMouseOver(false);

                    colorArrangementLocalViewModel = value;
                    ((IHighlightMouseOverInformation)colorArrangementLocalViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The colour key actually displayed: the front key, or the rear key when the front key is
        /// zero. UpdateColorData sets it.
        /// </summary>
        public Key16 ColorDisplayKey { get; private set; }

        public Key16 ColorFrontKey { get; private set; }

        public Key16 ColorRearKey { get; private set; }

        /// <summary>
        /// Pending form of the current single pattern whose SingleShapeKey matches the hovered
        /// shape. UpdatePosition refreshes it only when the shape key changes.
        /// </summary>
        public IPendingFormDataViewModel CurrentPendingFormViewModel
        {
            get => currentPendingFormViewModel;

            private set
            {
                if (!ReferenceEquals(CurrentPendingFormViewModel, value))
                {
                    currentPendingFormViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Row at StateCoordinate.Y, taken from the visual working state. Every needle-data read in
        /// the Update methods goes through this row.
        /// </summary>
        public IRowData CurrentRow { get; private set; }

        public string DebugInfo
        {
            get => debugInfo;

            set
            {
                if (debugInfo != value)
                {
                    debugInfo = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Converts the 0-based state coordinate for display, e.g. X 0 shows as 1 and the initial
        /// -1 shows as 0.
        /// </summary>
        public int DisplayStateCoordinateX_1Based => StateCoordinate.X + 1;

        public int DisplayStateCoordinateY_1Based => StateCoordinate.Y + 1;

        public DrawingAreaScopeKind DrawingAreaScopeKind
        {
            get => drawingAreaScopeKind;
            set
            {
                if (drawingAreaScopeKind == value)
                {
                    return;
                }

                drawingAreaScopeKind = value;
                OnAutoPropertyChanged();
            }
        }

        public int EndX_1Based
        {
            get => endX_1Based;

            set
            {
                if (EndX_1Based != value)
                {
                    endX_1Based = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public int EndY_1Based
        {
            get => endY_1Based;

            set
            {
                if (EndY_1Based != value)
                {
                    endY_1Based = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public Position<int> FirstGrasper
        {
            get => firstGrasper;

            // Also raises change notifications for FirstGrasperX and FirstGrasperY, because both
            // are computed from this value.
            set
            {
                if (FirstGrasper != value)
                {
                    firstGrasper = value;
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => FirstGrasperX);
                    OnPropertyChanged(() => FirstGrasperY);
                }
            }
        }

        /// <summary>
        /// 1-based view of FirstGrasper, e.g. an X of 4 shows as 5.
        /// </summary>
        public int FirstGrasperX => FirstGrasper.X + 1;

        public int FirstGrasperY => FirstGrasper.Y + 1;

        public Key16 FormBorderColorKey { get; private set; }

        /// <summary>
        /// Flags from the FormFlags needle data. UpdateSymbolViewModels lists the bits outside
        /// ReservedForNarrowingAndWidening as shape flags, and SetFormModuleContentBrush uses only
        /// the bits inside that mask.
        /// </summary>
        public FormFlags FormFlags { get; private set; }

        public Key16 FormMarkKey { get; private set; }

        /// <summary>
        /// Besides moving the highlight, assigning a different value rebuilds
        /// FormModuleContentBrush from the new module and the current FormFlags, so FormFlags has
        /// to be stored first. Assigning an equal value leaves the brush unchanged, even if
        /// FormFlags changed in the meantime.
        /// </summary>
        public IModuleLocalViewModel FormModuleActionItemViewModel
        {
            get => formModuleActionItemViewModel;

            set
            {
                if (!Equals(formModuleActionItemViewModel, value))
                {
                    ((IHighlightMouseOverInformation)formModuleActionItemViewModel)?.SetHighlightMouseOver(false);

                    formModuleActionItemViewModel = value;
                    ((IHighlightMouseOverInformation)formModuleActionItemViewModel)?.SetHighlightMouseOver(true);
                    SetFormModuleContentBrush();

                    OnAutoPropertyChanged();
                }
            }
        }

        public Brush FormModuleContentBrush
        {
            get => formModuleContentBrush;

            set
            {
                if (ReferenceEquals(formModuleContentBrush, value))
                {
                    return;
                }

                formModuleContentBrush = value;
                OnAutoPropertyChanged();
            }
        }

        public KeKey16 FormModuleKey { get; private set; }

        /// <summary>
        /// Resolved from the dependency container on first read and cached in the field after that.
        /// </summary>
        public IGlobalStatus GlobalStatus => globalStatus ?? (globalStatus = GetInstance<IGlobalStatus>());

        public int Graspers
        {
            get => graspers;

            set
            {
                if (Graspers != value)
                {
                    graspers = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public bool IsStateCoordinateValid
        {
            get => isStateCoordinateValid;

            set
            {
                if (IsStateCoordinateValid != value)
                {
                    isStateCoordinateValid = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Reads StateData on each access, so it follows whatever state the data source currently
        /// holds.
        /// </summary>
        public bool IsTechnicStateOrRecolorSlimState => StateData.StateKind == StateKind.Technic || StateData.StateKind == StateKind.RecolorSlim;

        /// <summary>
        /// True when the user holds the TechnicStateDeepInfo right. The same check decides whether
        /// UpdateSymbolViewModels builds DebugInfo and whether UpdateColorData fills the
        /// yarn-carrier definition colour keys.
        /// </summary>
        public bool IsTooltipVisible => IsRightGranted(SecurityRights.TechnicStateDeepInfo);

        public JKey16 JacquardKey { get; private set; }

        /// <summary>
        /// Key of the knitting element at the cursor. When set, UpdateSymbolViewModels shows the
        /// module view model for it and keeps SymbolItemViewModel null.
        /// </summary>
        public KeKey16 KnittingElementKey { get; private set; }

        public string KnittingElementOffsetDescription
        {
            get => knittingElementOffsetDescription;

            set
            {
                if (knittingElementOffsetDescription != value)
                {
                    knittingElementOffsetDescription = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Zero-based offset of the cursor cell inside the knitting element, shown 1-based in
        /// KnittingElementOffsetDescription.
        /// </summary>
        public ushort KnittingElementOffsetX { get; private set; }

        public ushort KnittingElementOffsetY { get; private set; }

        public Position<int> LastGrasper
        {
            get => lastGrasper;

            set
            {
                if (LastGrasper != value)
                {
                    lastGrasper = value;
                    OnAutoPropertyChanged();
                    OnPropertyChanged(() => LastGrasperX);
                    OnPropertyChanged(() => LastGrasperY);
                }
            }
        }

        public int LastGrasperX => LastGrasper.X + 1;

        public int LastGrasperY => LastGrasper.Y + 1;

        public IModuleArrangementLocalViewModel ModuleArrangementLocalViewModel
        {
            get => moduleArrangementLocalViewModel;

            set
            {
                if (!ReferenceEquals(ModuleArrangementLocalViewModel, value))
                {
                    ((IHighlightMouseOverInformation)moduleArrangementLocalViewModel)?.SetHighlightMouseOver(false);

                    moduleArrangementLocalViewModel = value;
                    ((IHighlightMouseOverInformation)moduleArrangementLocalViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public IModuleLocalViewModel ModuleLocalViewModel
        {
            get => moduleLocalViewModel;

            set
            {
                if (!ReferenceEquals(ModuleLocalViewModel, value))
                {
                    ((IHighlightMouseOverInformation)moduleLocalViewModel)?.SetHighlightMouseOver(false);

                    moduleLocalViewModel = value;
                    ((IHighlightMouseOverInformation)moduleLocalViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public SolidColorBrush ModuleRegionBrush
        {
            get => moduleRegionBrush;

            set
            {
                if (!ReferenceEquals(moduleRegionBrush, value))
                {
                    moduleRegionBrush = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public string ModuleRegionKindDisplayName
        {
            get => moduleRegionKindDisplayName;

            set
            {
                if (moduleRegionKindDisplayName != value)
                {
                    moduleRegionKindDisplayName = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Supplies the state data, the visual working state used to fetch rows, and the
        /// show-racking switch that every needle-data read passes on.
        /// </summary>
        public IMouseOverStateDataDataSource MouseOverStateDataDataSource { get; }

        public INeedleActionItemViewModel NeedleActionItemViewModel
        {
            get => needleActionItemViewModel;

            set
            {
                if (!ReferenceEquals(NeedleActionItemViewModel, value))
                {
                    ((IHighlightMouseOverInformation)needleActionItemViewModel)?.SetHighlightMouseOver(false);

                    needleActionItemViewModel = value;
                    ((IHighlightMouseOverInformation)needleActionItemViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public Key16 NeedleDataStitchLengthFrontKey { get; private set; }

        public Key16 NeedleDataStitchLengthRearKey { get; private set; }

        /// <summary>
        /// Range mark at the cursor. A value of None makes UpdateNeedleRangeMarksViewModel clear
        /// NeedleRangeMarkViewModel.
        /// </summary>
        public NeedleRangeMark NeedleRangeMark { get; private set; }

        public ISymbolItemViewModel NeedleRangeMarkViewModel
        {
            get => needleRangeMarkViewModel;

            set
            {
                if (!Equals(NeedleRangeMarkViewModel, value))
                {
                    ((IHighlightMouseOverInformation)needleRangeMarkViewModel)?.SetHighlightMouseOver(false);

                    needleRangeMarkViewModel = value;
                    ((IHighlightMouseOverInformation)needleRangeMarkViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        // this is used in patterns with combined matrices. In such cases there is space between two parts of a combined pattern
        // that has no needles and is therefore blocked for carriage movement
        [Obsolete]
        public bool ShowDistanceNdArea
        {
            get => showDistanceNdArea;
            set
            {
                if (ShowDistanceNdArea != value)
                {
                    showDistanceNdArea = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// UpdatePosition compares this key with the one it is given to decide whether the pending
        /// form must be looked up again.
        /// </summary>
        public Key16 SingleShapeKey { get; set; }

        public int SizeX
        {
            get => sizeX;
            set
            {
                if (SizeX != value)
                {
                    sizeX = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public int SizeY
        {
            get => sizeY;
            set
            {
                if (SizeY != value)
                {
                    sizeY = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public int StartX_1Based
        {
            get => startX_1Based;

            set
            {
                if (StartX_1Based != value)
                {
                    startX_1Based = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public int StartY_1Based
        {
            get => startY_1Based;

            set
            {
                if (StartY_1Based != value)
                {
                    startY_1Based = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Assigns without an equality check and raises notifications for both display coordinates
        /// as well as for itself. UpdatePosition calls it only after it has checked that the
        /// position changed.
        /// </summary>
        public Position<int> StateCoordinate
        {
            get => stateCoordinate;
            private set
            {
                stateCoordinate = value;
                OnPropertyChanged(() => DisplayStateCoordinateY_1Based);
                OnPropertyChanged(() => DisplayStateCoordinateX_1Based);
                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Read through the data source on each access rather than cached.
        /// </summary>
        public IStateDataBase StateData => MouseOverStateDataDataSource.StateData;

        public ITableItemStitchLengthViewModel StitchLengthFrontItemViewModel
        {
            get => stitchLengthFrontItemViewModel;

            set
            {
                if (!ReferenceEquals(StitchLengthFrontItemViewModel, value))
                {
                    ((IHighlightMouseOverInformation)stitchLengthFrontItemViewModel)?.SetHighlightMouseOver(false);

                    stitchLengthFrontItemViewModel = value;
                    ((IHighlightMouseOverInformation)stitchLengthFrontItemViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// NP value of the stitch length node chosen in UpdateStitchLengthInformation. The setter
        /// compares with Nullable.Equals, so assigning null over null, or the same number again,
        /// raises no notification.
        /// </summary>
        public double? StitchLengthFrontValue
        {
            get => stitchLengthFrontValue;

            set
            {
                if (!stitchLengthFrontValue.Equals(value))
                {
                    stitchLengthFrontValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemStitchLengthViewModel StitchLengthRearItemViewModel
        {
            get => stitchLengthRearItemViewModel;

            set
            {
                if (!ReferenceEquals(StitchLengthRearItemViewModel, value))
                {
                    ((IHighlightMouseOverInformation)stitchLengthRearItemViewModel)?.SetHighlightMouseOver(false);

                    stitchLengthRearItemViewModel = value;
                    ((IHighlightMouseOverInformation)stitchLengthRearItemViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public double? StitchLengthRearValue
        {
            get => stitchLengthRearValue;

            set
            {
                if (!stitchLengthRearValue.Equals(value))
                {
                    stitchLengthRearValue = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        public SymbolId SymbolId { get; private set; }

        public ISymbolItemViewModel SymbolItemViewModel
        {
            get => symbolItemViewModel;

            set
            {
                if (!Equals(SymbolItemViewModel, value))
                {
                    ((IHighlightMouseOverInformation)symbolItemViewModel)?.SetHighlightMouseOver(false);

                    symbolItemViewModel = value;
                    ((IHighlightMouseOverInformation)symbolItemViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemCarriageSpeedViewModel TableItemCarriageSpeedViewModel
        {
            get => tableItemCarriageSpeedViewModel;

            private set
            {
                if (!Equals(TableItemCarriageSpeedViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemCarriageSpeedViewModel)?.SetHighlightMouseOver(false);

                    tableItemCarriageSpeedViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemCarriageSpeedViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemColorViewModel TableItemColorViewModel
        {
            get => tableItemColorViewModel;

            set
            {
                if (!Equals(TableItemColorViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemColorViewModel)?.SetHighlightMouseOver(false);

                    tableItemColorViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemColorViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Compares contents instead of references, so a freshly built list with the same items
        /// neither re-highlights nor notifies. On a real change every old item is unhighlighted
        /// before every new item is highlighted.
        /// </summary>
        public List<ITableItemCycleViewModel> TableItemCycleViewModels
        {
            get => tableItemCycleViewModels;

            private set
            {
                if (!EnumerableEquals(TableItemCycleViewModels, value))
                {
                    tableItemCycleViewModels.ForEach(itm => itm.SetHighlightMouseOver(false));

                    tableItemCycleViewModels = value;
                    tableItemCycleViewModels.ForEach(itm => itm.SetHighlightMouseOver(true));

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemFormBorderColorViewModel TableItemFormBorderColorViewModel
        {
            get => tableItemFormBorderColorViewModel;

            private set
            {
                if (!Equals(TableItemFormBorderColorViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemFormBorderColorViewModel)?.SetHighlightMouseOver(false);

                    tableItemFormBorderColorViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemFormBorderColorViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemFormMarksViewModel TableItemFormMarksViewModel
        {
            get => tableItemFormMarksViewModel;

            private set
            {
                if (!Equals(TableItemFormMarksViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemFormMarksViewModel)?.SetHighlightMouseOver(false);

                    tableItemFormMarksViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemFormMarksViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Unlike most item properties, this setter does not touch the mouse-over highlight.
        /// UpdateYarnCarrierColorItems looks the entry up again on every call.
        /// </summary>
        public ITableItemMultiSystemYarnCarrierViewModel TableItemMultiSystemYarnCarrierViewModel
        {
            get => tableItemMultiSystemYarnCarrierViewModel;

            set
            {
                if (ReferenceEquals(tableItemMultiSystemYarnCarrierViewModel, value))
                {
                    return;
                }

                tableItemMultiSystemYarnCarrierViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public ITableItemPlatingYarnCarrierViewModel TableItemPlatingYarnCarrierViewModel
        {
            get => tableItemPlatingYarnCarrierViewModel;

            set
            {
                if (ReferenceEquals(tableItemPlatingYarnCarrierViewModel, value))
                {
                    return;
                }

                tableItemPlatingYarnCarrierViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public ITableItemRackingCorrectionViewModel TableItemRackingCorrectionViewModel
        {
            get => tableItemRackingCorrectionViewModel;

            private set
            {
                if (!Equals(TableItemRackingCorrectionViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemRackingCorrectionViewModel)?.SetHighlightMouseOver(false);

                    tableItemRackingCorrectionViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemRackingCorrectionViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemRowSintralFunctionCallViewModel TableItemRowSintralFunctionCallViewModel
        {
            get => tableItemRowSintralFunctionCallViewModel;

            private set
            {
                if (!Equals(TableItemRowSintralFunctionCallViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemRowSintralFunctionCallViewModel)?.SetHighlightMouseOver(false);

                    tableItemRowSintralFunctionCallViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemRowSintralFunctionCallViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public List<ITableItemSintralPrintViewModel> TableItemSintralPrintViewModels
        {
            get => tableItemSintralPrintViewModels;

            private set
            {
                if (!EnumerableEquals(TableItemSintralPrintViewModels, value))
                {
                    tableItemSintralPrintViewModels.ForEach(itm => itm.SetHighlightMouseOver(false));

                    tableItemSintralPrintViewModels = value;
                    tableItemSintralPrintViewModels.ForEach(itm => itm.SetHighlightMouseOver(true));

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemTakeDownAuxiliaryViewModel TableItemTakeDownAuxiliaryViewModel
        {
            get => tableItemTakeDownAuxiliaryViewModel;

            private set
            {
                if (!Equals(TableItemTakeDownAuxiliaryViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemTakeDownAuxiliaryViewModel)?.SetHighlightMouseOver(false);

                    tableItemTakeDownAuxiliaryViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemTakeDownAuxiliaryViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemTakeDownMainViewModel TableItemTakeDownMainViewModel
        {
            get => tableItemTakeDownMainViewModel;

            private set
            {
                if (!Equals(TableItemTakeDownMainViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemTakeDownMainViewModel)?.SetHighlightMouseOver(false);

                    tableItemTakeDownMainViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemTakeDownMainViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemYciViewModel TableItemYciViewModel
        {
            get => tableItemYciViewModel;

            private set
            {
                if (!Equals(TableItemYciViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemYciViewModel)?.SetHighlightMouseOver(false);

                    tableItemYciViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemYciViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        public ITableItemYdiViewModel TableItemYdiViewModel
        {
            get => tableItemYdiViewModel;

            private set
            {
                if (!Equals(TableItemYdiViewModel, value))
                {
                    ((IHighlightMouseOverInformation)tableItemYdiViewModel)?.SetHighlightMouseOver(false);

                    tableItemYdiViewModel = value;
                    ((IHighlightMouseOverInformation)tableItemYdiViewModel)?.SetHighlightMouseOver(true);

                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The yarn-carrier definition or plating colour key that is displayed: the front key, or
        /// the rear key when the front key is zero. UpdateColorData sets it.
        /// </summary>
        public Key16 YarnCarrierOrYarnCarrierAssignColorDisplayKey { get; private set; }

        public Key16 YarnCarrierOrYarnCarrierAssignColorFrontKey { get; private set; }

        public Key16 YarnCarrierOrYarnCarrierAssignColorRearKey { get; private set; }

        /// <summary>
        /// Colour item for that key from the project colour table, with the table's delete item as
        /// fallback. This setter does not change highlighting.
        /// </summary>
        public ITableItemColorViewModel YarnCarrierOrYarnCarrierAssignColorViewModel
        {
            get => yarnCarrierOrYarnCarrierAssignColorViewModel;

            private set
            {
                if (!ReferenceEquals(YarnCarrierOrYarnCarrierAssignColorViewModel, value))
                {
                    yarnCarrierOrYarnCarrierAssignColorViewModel = value;
                    OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Filled only for users with the deep-info right, where DebugInfo shows them. ResetValues
        /// clears them.
        /// </summary>
        public Key16 YcDefinitionColorFrontKey { get; private set; }

        public Key16 YcDefinitionColorRearKey { get; private set; }

        /// <summary>
        /// ResetValues runs first and goes through the setters, so the hover highlight is removed
        /// from every held item. The fields assigned afterwards are cleared without change
        /// notifications, while the pending form is cleared through its setter so bindings see the
        /// change.
        /// </summary>
        public void Cleanup()
        {
            ResetValues();

            debugInfo = null;
            knittingElementOffsetDescription = null;
            stitchLengthFrontItemViewModel = null;
            moduleLocalViewModel = null;
            formModuleActionItemViewModel = null;
            needleActionItemViewModel = null;
            stitchLengthRearItemViewModel = null;
            symbolItemViewModel = null;
            needleRangeMarkViewModel = null;
            tableItemColorViewModel = null;
            yarnCarrierOrYarnCarrierAssignColorViewModel = null;

            CurrentPendingFormViewModel = null;
        }

        /// <summary>
        /// Reads control data of the given kind from CurrentRow. For an interface or class T the
        /// starting default is null, so the row lookup runs whenever CurrentRow is set; with no row
        /// the method returns default(T).
        /// </summary>
        public T GetValidControlData<T>(ControlDataKind controlDataKind)
            where T : IControlDataBase
        {
            T retVal = default(T);
            if (retVal == null || retVal.IsAuto)
            {
                if (CurrentRow != null)
                {
                    retVal = CurrentRow.GetOrDefault<T>(controlDataKind);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Turns off the hover highlight on the items currently held without changing any property,
        /// so SetMouseOverHighlight can restore the same items later. NeedleActionItemViewModel and
        /// the yarn-carrier items are not in this list.
        /// </summary>
        public void ResetMouseOverHighlight()
        {
            TableItemColorViewModel?.SetHighlightMouseOver(false);
            ModuleLocalViewModel?.SetHighlightMouseOver(false);
            FormModuleActionItemViewModel?.SetHighlightMouseOver(false);
            SymbolItemViewModel?.SetHighlightMouseOver(false);
            NeedleRangeMarkViewModel?.SetHighlightMouseOver(false);
            StitchLengthFrontItemViewModel?.SetHighlightMouseOver(false);
            StitchLengthRearItemViewModel?.SetHighlightMouseOver(false);
            CaKnittingElementDataViewModel?.SetHighlightMouseOver(false);
            ModuleArrangementLocalViewModel?.SetHighlightMouseOver(false);
            TableItemTakeDownMainViewModel?.SetHighlightMouseOver(false);
            TableItemFormBorderColorViewModel?.SetHighlightMouseOver(false);
            TableItemFormMarksViewModel?.SetHighlightMouseOver(false);
            TableItemTakeDownAuxiliaryViewModel?.SetHighlightMouseOver(false);
            TableItemCarriageSpeedViewModel?.SetHighlightMouseOver(false);
            TableItemYdiViewModel?.SetHighlightMouseOver(false);
            TableItemYciViewModel?.SetHighlightMouseOver(false);
            TableItemRowSintralFunctionCallViewModel?.SetHighlightMouseOver(false);
            TableItemRackingCorrectionViewModel?.SetHighlightMouseOver(false);
            TableItemCycleViewModels?.ForEach(itm => itm.SetHighlightMouseOver(false));
            TableItemSintralPrintViewModels?.ForEach(itm => itm.SetHighlightMouseOver(false));
        }

        /// <summary>
        /// Re-highlights the same items that ResetMouseOverHighlight switches off, without looking
        /// anything up again.
        /// </summary>
        public void SetMouseOverHighlight()
        {
            TableItemColorViewModel?.SetHighlightMouseOver(true);
            ModuleLocalViewModel?.SetHighlightMouseOver(true);
            FormModuleActionItemViewModel?.SetHighlightMouseOver(true);
            SymbolItemViewModel?.SetHighlightMouseOver(true);
            NeedleRangeMarkViewModel?.SetHighlightMouseOver(true);
            StitchLengthFrontItemViewModel?.SetHighlightMouseOver(true);
            StitchLengthRearItemViewModel?.SetHighlightMouseOver(true);
            CaKnittingElementDataViewModel?.SetHighlightMouseOver(true);
            ModuleArrangementLocalViewModel?.SetHighlightMouseOver(true);
            TableItemTakeDownMainViewModel?.SetHighlightMouseOver(true);
            TableItemFormBorderColorViewModel?.SetHighlightMouseOver(true);
            TableItemFormMarksViewModel?.SetHighlightMouseOver(true);
            TableItemTakeDownAuxiliaryViewModel?.SetHighlightMouseOver(true);
            TableItemCarriageSpeedViewModel?.SetHighlightMouseOver(true);
            TableItemYdiViewModel?.SetHighlightMouseOver(true);
            TableItemYciViewModel?.SetHighlightMouseOver(true);
            TableItemRowSintralFunctionCallViewModel?.SetHighlightMouseOver(true);
            TableItemRackingCorrectionViewModel?.SetHighlightMouseOver(true);
            TableItemCycleViewModels?.ForEach(itm => itm.SetHighlightMouseOver(true));
            TableItemSintralPrintViewModels?.ForEach(itm => itm.SetHighlightMouseOver(true));
        }

        /// <summary>
        /// Horizontal move: the row stays the same, so UpdatePosition keeps CurrentRow unless no
        /// row has been loaded yet and Y is 0.
        /// </summary>
        public bool UpdateAfterMouseMoveXPosition(Position<int> newPosition, Key16 singleShapeKey) =>
            UpdatePosition(newPosition, singleShapeKey, true);

        /// <summary>
        /// Vertical move: changedXValue defaults to false, so UpdatePosition fetches the row again
        /// whenever the position changed.
        /// </summary>
        public bool UpdateAfterMouseMoveYPosition(Position<int> newStatePosition, Key16 singleShapeKey) =>
            UpdatePosition(newStatePosition, singleShapeKey);

        /// <summary>
        /// Order-insensitive comparison used by the list setters. The counts must match, and the
        /// elements of at least one list must all appear in the other; e.g. [A,B] and [B,A] are
        /// equal, [A] and [B] are not. Inputs that are not already lists are materialised once, so
        /// a lazy sequence is not enumerated for each use.
        /// </summary>
        private static bool EnumerableEquals<T>(IEnumerable<T> a, IEnumerable<T> b)
        {
            var listA = a as IList<T> ?? a.ToList();
            var listB = b as IList<T> ?? b.ToList();

            return listA.Count == listB.Count &&
                   (!listA.Except(listB).Any() ||
                    !listB.Except(listA).Any());
        }

        /// <summary>
        /// Finds the order view model for the current state. A single-pattern state goes through
        /// its single pattern view model. A recolor-slim state matches its order against each
        /// order's OrderData with ==. Any other kind of state gives null.
        /// </summary>
        private IOrderDataViewModel GetCurrentOrderViewModel()
        {
            var singlePatternState = StateData as ISinglePatternStateDataBase;
            if (singlePatternState != null)
            {
                return PatternProjectDataViewModel?.PatternCollectionViewModel
                    ?.GetSinglePatternViewModel(singlePatternState.SinglePattern)
                    .OrderDataViewModel;
            }

            var recolorSlimState = StateData as IRecolorSlimStateData;
            if (recolorSlimState != null)
            {
                var orderData = recolorSlimState.Order;
                return PatternProjectDataViewModel?.PatternCollectionViewModel?.OrderCollection.FirstOrDefault(itm =>
                    itm.OrderData == orderData);
            }

            return null;
        }

        /// <summary>
        /// Single pattern view model for a single-pattern state. It is null for other states, or
        /// when the project or pattern collection view model is null.
        /// </summary>
        private ISinglePatternDataViewModel GetCurrentSinglePatternDataViewModel()
        {
            var singlePatternState = StateData as ISinglePatternStateDataBase;
            return singlePatternState != null
                ? PatternProjectDataViewModel?.PatternCollectionViewModel?.GetSinglePatternViewModel(
                    singlePatternState.SinglePattern)
                : null;
        }

        /// <summary>
        /// Reads the front and rear colour index keys at the cursor column, passing showRacking on
        /// as the single-bed switch of GetNeedleDataAt. Only the X coordinate is used, because the
        /// row already fixes Y.
        /// </summary>
        private static void GetValidColor(
            Position<int> cursorPosition,
            bool showRacking,
            IRowData row,
            out Key16 front,
            out Key16 rear)
        {
            front = Key16.Empty;
            rear = Key16.Empty;

            var singleBedMode = showRacking;

            if (front.Key == 0)
            {
                front = row.GetNeedleDataAt<Key16>(NeedleDataKind.ColorIndexFront, cursorPosition.X, singleBedMode);
            }

            if (rear.Key == 0)
            {
                rear = row.GetNeedleDataAt<Key16>(NeedleDataKind.ColorIndexRear, cursorPosition.X, singleBedMode);
            }
        }

        /// <summary>
        /// Jacquard key at the cursor column. UpdateKnittingActionData takes its jacquard branch
        /// when this key is non-zero and no knitting element key is set.
        /// </summary>
        private static JKey16 GetValidJacquardKey(Position<int> cursorPosition, bool showRacking, IRowData row)
        {
            var jacquardKey = JKey16.Empty;
            if (jacquardKey.Key == 0)
            {
                jacquardKey = row.GetNeedleDataAt<JKey16>(
                    NeedleDataKind.JacquardKey,
                    cursorPosition.X,
                    showRacking);
            }

            return jacquardKey;
        }

        /// <summary>
        /// Knitting element key at the cursor column. A non-zero key takes precedence over the
        /// jacquard key in UpdateKnittingActionData.
        /// </summary>
        private static KeKey16 GetValidKnittingElementKey(Position<int> cursorPosition, bool showRacking, IRowData row)
        {
            var knittingElementKey = KeKey16.Empty;
            if (knittingElementKey.Key == 0)
            {
                knittingElementKey = row.GetNeedleDataAt<KeKey16>(
                    NeedleDataKind.KeKey,
                    cursorPosition.X,
                    showRacking);
            }

            return knittingElementKey;
        }

        /// <summary>
        /// Reads the symbol id and the cell's X and Y offsets inside the knitting element, all at
        /// the same column and in the same racking mode.
        /// </summary>
        private static void GetValidKnittingActionValues(
            Position<int> cursorPosition,
            bool showRacking,
            IRowData row,
            out SymbolId symbolId,
            out ushort offsetX,
            out ushort offsetY)
        {
            symbolId = row.GetNeedleDataAt<SymbolId>(NeedleDataKind.SymbolId, cursorPosition.X, showRacking);
            offsetX = row.GetNeedleDataAt<ushort>(NeedleDataKind.KeOffsetX, cursorPosition.X, showRacking);
            offsetY = row.GetNeedleDataAt<ushort>(NeedleDataKind.KeOffsetY, cursorPosition.X, showRacking);
        }

        /// <summary>
        /// Raw front and rear needle actions, used for a cell with neither a knitting element key,
        /// a jacquard key nor a symbol.
        /// </summary>
        private static void GetValidNeedleAction(
            Position<int> cursorPosition,
            bool showRacking,
            IRowData row,
            out NeedleActionId front,
            out NeedleActionId rear)
        {
            front = row.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionFront, cursorPosition.X, showRacking);
            rear = row.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionRear, cursorPosition.X, showRacking);
        }

        /// <summary>
        /// Reads the module key, flags, border colour key and mark key at the cursor in one place,
        /// so UpdateShapeFlagsAndFormModuleData can compare them with the stored values.
        /// </summary>
        private static void GetValidShapeData(
            Position<int> cursorPosition,
            bool showRacking,
            IRowData row,
            out KeKey16 formModuleKey,
            out FormFlags formFlags,
            out Key16 formBorderColorKey,
            out Key16 formMarkKey)
        {
            formModuleKey = row.GetNeedleDataAt<KeKey16>(
                NeedleDataKind.FormModuleKey,
                cursorPosition.X,
                showRacking);

            formFlags = row.GetNeedleDataAt<FormFlags>(
                NeedleDataKind.FormFlags,
                cursorPosition.X,
                showRacking);

            formBorderColorKey = row.GetNeedleDataAt<Key16>(
                NeedleDataKind.FormBorderColorKey,
                cursorPosition.X,
                showRacking);

            formMarkKey = row.GetNeedleDataAt<Key16>(
                NeedleDataKind.FormMarkKey,
                cursorPosition.X,
                showRacking);
        }

        /// <summary>
        /// Needle-level stitch length keys. A non-empty key here wins over the row's stitch length
        /// control data in UpdateStitchLengthInformation.
        /// </summary>
        private static void GetValidStitchLength(
            Position<int> cursorPosition,
            bool showRacking,
            IRowData row,
            out Key16 stitchLengthFront,
            out Key16 stitchLengthRear)
        {
            stitchLengthFront = Key16.Empty;
            stitchLengthRear = Key16.Empty;

            if (stitchLengthFront.Key == 0)
            {
                stitchLengthFront = row.GetNeedleDataAt<Key16>(
                    NeedleDataKind.StitchLengthIndexFront,
                    cursorPosition.X,
                    showRacking);
            }

            if (stitchLengthRear.Key == 0)
            {
                stitchLengthRear = row.GetNeedleDataAt<Key16>(
                    NeedleDataKind.StitchLengthIndexRear,
                    cursorPosition.X,
                    showRacking);
            }
        }

        /// <summary>
        /// Reads the front and rear yarn-carrier definition colour keys, which UpdateColorData
        /// turns into the yarn-carrier colour winner.
        /// </summary>
        private static void GetValidYcOrPlatingYcKey(
            Position<int> cursorPosition,
            bool showRacking,
            IRowData row,
            out Key16 front,
            out Key16 rear)
        {
            front = Key16.Empty;
            rear = Key16.Empty;

            var singleBedMode = showRacking;

            if (front.Key == 0)
            {
                front = row.GetNeedleDataAt<Key16>(NeedleDataKind.YcDefinitionColorKeyFront, cursorPosition.X,
                    singleBedMode);
            }

            if (rear.Key == 0)
            {
                rear = row.GetNeedleDataAt<Key16>(NeedleDataKind.YcDefinitionColorKeyRear, cursorPosition.X, singleBedMode);
            }
        }

        /// <summary>
        /// Clears the hover data through the property setters, so every highlighted item is
        /// unhighlighted and bindings are notified. It leaves SymbolId, JacquardKey, NeedleActions,
        /// the knitting element offsets, the form border and mark keys, DebugInfo and the cycle and
        /// sintral print lists as they were.
        /// </summary>
        private void ResetValues()
        {
            IsStateCoordinateValid = false;

            DrawingAreaScopeKind = DrawingAreaScopeKind.Undefined;

            KnittingElementKey = KeKey16.Empty;

            ColorFrontKey = Key16.Empty;
            ColorRearKey = Key16.Empty;
            ColorDisplayKey = Key16.Empty;
            TableItemColorViewModel = null;

            YarnCarrierOrYarnCarrierAssignColorFrontKey = Key16.Empty;
            YarnCarrierOrYarnCarrierAssignColorRearKey = Key16.Empty;
            YarnCarrierOrYarnCarrierAssignColorDisplayKey = Key16.Empty;
            YarnCarrierOrYarnCarrierAssignColorViewModel = null;

            NeedleDataStitchLengthFrontKey = Key16.Empty;
            NeedleDataStitchLengthRearKey = Key16.Empty;

            FormModuleKey = KeKey16.Empty;
            FormFlags = FormFlags.None;

            NeedleRangeMark = NeedleRangeMark.None;

            SymbolItemViewModel = null;
            NeedleActionItemViewModel = null;
            ModuleLocalViewModel = null;
            FormModuleActionItemViewModel = null;
            // Cleared in place, so the bound collection instance is kept.
            ShapeFlagItemViewModels.Clear();

            StitchLengthFrontItemViewModel = null;
            StitchLengthRearItemViewModel = null;
            StitchLengthFrontValue = null;
            StitchLengthRearValue = null;

            TableItemTakeDownMainViewModel = null;
            TableItemFormBorderColorViewModel = null;
            TableItemFormMarksViewModel = null;

            CaKnittingElementDataViewModel = null;
            ModuleArrangementLocalViewModel = null;

            TableItemTakeDownAuxiliaryViewModel = null;
            TableItemCarriageSpeedViewModel = null;
            TableItemYdiViewModel = null;
            TableItemYciViewModel = null;

            TableItemRowSintralFunctionCallViewModel = null;
            TableItemRackingCorrectionViewModel = null;

            YcDefinitionColorFrontKey = Key16.Empty;
            YcDefinitionColorRearKey = Key16.Empty;
        }

        /// <summary>
        /// Builds the brush for the hovered form module from its module type, its metadata colour
        /// and only the narrowing/widening bits of FormFlags, using the knit vector cache. A value
        /// that is not an IModuleViewModelBase, or that has no ModuleData, gives a transparent
        /// brush.
        /// </summary>
        private void SetFormModuleContentBrush()
        {
            var moduleViewModel = (FormModuleActionItemViewModel as IModuleViewModelBase)?.ModuleData;
            if (moduleViewModel != null)
            {
                var flags = FormFlags & FormFlags.ReservedForNarrowingAndWidening;
                var brush = GetInstance<IKnitVectorCache2>()
                    .GetShapeSymbolBrush(moduleViewModel.ModuleType, KwLayerVisualInfo.None, flags, moduleViewModel.MetaData.Color.Color);
                FormModuleContentBrush = brush;
                return;
            }

            FormModuleContentBrush = Brushes.Transparent;
        }

        /// <summary>
        /// Computes the colour winner and the yarn-carrier colour winner for the cursor cell,
        /// stores the raw keys, and refreshes each item view model when its winning key has
        /// changed.
        /// </summary>
        private void UpdateColorData()
        {
            var row = CurrentRow;
            var showRacking = MouseOverStateDataDataSource.GetShowRacking();
            GetValidYcOrPlatingYcKey(StateCoordinate, showRacking, row, out var ycDefinitionOrPlatingYcColorKeyFront,
                out var ycDefinitionOrPlatingYcColorKeyRear);

            GetValidColor(StateCoordinate, showRacking, row, out var colorKeyFront, out var colorKeyRear);

            // The raw definition keys are kept only for the deep-info text.
            if (IsRightGranted(SecurityRights.TechnicStateDeepInfo))
            {
                YcDefinitionColorFrontKey = row.GetNeedleDataAt<Key16>(
                    NeedleDataKind.YcDefinitionColorKeyFront,
                    StateCoordinate.X,
                    showRacking);

                YcDefinitionColorRearKey = row.GetNeedleDataAt<Key16>(
                    NeedleDataKind.YcDefinitionColorKeyRear,
                    StateCoordinate.X,
                    showRacking);
            }

            // Front wins when it is non-zero; e.g. front 0 and rear 7 gives 7, front 3 and rear 7
            // gives 3.
            var colorWinner = colorKeyFront.Key != 0
                ? colorKeyFront
                : colorKeyRear;

            var ycOrYarnCarrierAssignColorWinner = ycDefinitionOrPlatingYcColorKeyFront.Key != 0
                ? ycDefinitionOrPlatingYcColorKeyFront
                : ycDefinitionOrPlatingYcColorKeyRear;

            ColorFrontKey = colorKeyFront;
            ColorRearKey = colorKeyRear;

            YarnCarrierOrYarnCarrierAssignColorFrontKey = ycDefinitionOrPlatingYcColorKeyFront;
            YarnCarrierOrYarnCarrierAssignColorRearKey = ycDefinitionOrPlatingYcColorKeyRear;

            // The colour table is scanned only when the winner changes, not on every move within
            // one colour.
            if (!ColorDisplayKey.Equals(colorWinner))
            {
                ColorDisplayKey = colorWinner;
                UpdateColorItemViewModel(colorWinner);
            }
            else if (ColorDisplayKey.Equals(colorWinner) && ColorDisplayKey.Key == 0 && TableItemColorViewModel == null)
            {
                // Reached when the winner is unchanged, its key is zero and no colour item is
                // held. The zero key is still looked up, so TableItemColorViewModel does not stay
                // null.
                UpdateColorItemViewModel(colorWinner);
            }

            // The yarn-carrier side has no such extra case; its view model is looked up only when
            // its winner key changes.
            if (!YarnCarrierOrYarnCarrierAssignColorDisplayKey.Equals(ycOrYarnCarrierAssignColorWinner))
            {
                YarnCarrierOrYarnCarrierAssignColorDisplayKey = ycOrYarnCarrierAssignColorWinner;
                UpdateYarnCarrierOrYarnCarrierAssignColorViewModel(ycOrYarnCarrierAssignColorWinner);
            }
        }

        /// <summary>
        /// A pattern element state whose element is a multi-colour jacquard shows no colour item.
        /// Otherwise the colour table item with the winning key is used, falling back to the
        /// table's delete item when no item has that key.
        /// </summary>
        private void UpdateColorItemViewModel(Key16 colorWinner)
        {
            var statePatternElementData = StateData as IPatternElementStateData;
            if (statePatternElementData != null && statePatternElementData.PatternElement.IsMcJacquard)
            {
                TableItemColorViewModel = null;
                return;
            }

            var colorViewModel = PatternProjectDataViewModel.TableColorViewModel;

            TableItemColorViewModel =
                colorViewModel.Items.FirstOrDefault(itm =>
                    itm.Key.Equals(colorWinner));

            if (TableItemColorViewModel == null)
            {
                TableItemColorViewModel = PatternProjectDataViewModel.TableColorViewModel.DeleteColorItemViewModel;
            }
        }

        /// <summary>
        /// Maps each control data entry of the current row to the matching item of its project
        /// table by key value. A missing key, or a table without that key, gives null, which also
        /// removes the highlight through the setter. Nothing changes when CurrentRow is null.
        /// </summary>
        private void UpdateControlDataViewModels()
        {
            if (CurrentRow != null)
            {
                // CA and MA are read directly from the row with GetOrDefault. A null key clears
                // the view model, and the project lookup may also give null when no arrangement
                // collection exists.
                var ca = CurrentRow.GetOrDefault<IControlDataCA>(ControlDataKind.CA);
                if (ca.Key != null)
                {
                    CaKnittingElementDataViewModel =
                        PatternProjectDataViewModel?.ColorArrangementCollectionViewModel?.GetColorArrangementLocalViewModel(
                            ca.Key.Value);
                }
                else
                {
                    CaKnittingElementDataViewModel = null;
                }

                var moduleArrangement = CurrentRow.GetOrDefault<IControlDataMa>(ControlDataKind.MA);
                if (moduleArrangement.Key != null)
                {
                    ModuleArrangementLocalViewModel =
                        PatternProjectDataViewModel?.ModuleArrangementCollectionViewModel?.GetModuleArrangementLocalViewModel(
                            moduleArrangement.Key.Value);
                }
                else
                {
                    ModuleArrangementLocalViewModel = null;
                }

                // Matches on the inner Key of both keys; e.g. a row key of 4 selects the take-down
                // item whose key is 4, and no such item gives null.
                var takeDownMain = GetValidControlData<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
                if (takeDownMain.Key != null)
                {
                    var takeDownMainViewModel = PatternProjectDataViewModel?.TableTakeDownMainViewModel;
                    TableItemTakeDownMainViewModel = takeDownMainViewModel?.Items.FirstOrDefault(itm =>
                        itm.Key.Key == takeDownMain.Key.Value.Key);
                }
                else
                {
                    TableItemTakeDownMainViewModel = null;
                }

                var takeDownAux =
                    GetValidControlData<IControlDataTakeDownAuxiliary>(ControlDataKind.TakeDownAuxiliary);
                if (takeDownAux.Key != null)
                {
                    var takeDownAuxiliaryViewModel = PatternProjectDataViewModel?.TableTakeDownAuxiliaryViewModel;
                    TableItemTakeDownAuxiliaryViewModel = takeDownAuxiliaryViewModel?.Items.FirstOrDefault(itm =>
                        itm.Key.Key == takeDownAux.Key.Value.Key);
                }
                else
                {
                    TableItemTakeDownAuxiliaryViewModel = null;
                }

                var carriageSpeed =
                    GetValidControlData<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
                if (carriageSpeed.Key != null)
                {
                    var carriageSpeedViewModel = PatternProjectDataViewModel?.TableCarriageSpeedViewModel;
                    TableItemCarriageSpeedViewModel = carriageSpeedViewModel?.Items.FirstOrDefault(itm =>
                        itm.Key.Key == carriageSpeed.Key.Value.Key);
                }
                else
                {
                    TableItemCarriageSpeedViewModel = null;
                }

                var ydi = GetValidControlData<IControlDataYdi>(ControlDataKind.Ydi);
                if (ydi.Key != null)
                {
                    var ydiViewModel = PatternProjectDataViewModel?.TableYdiViewModel;
                    TableItemYdiViewModel =
                        ydiViewModel?.Items.FirstOrDefault(itm => itm.Key.Key == ydi.Key.Value.Key);
                }
                else
                {
                    TableItemYdiViewModel = null;
                }

                var yci = GetValidControlData<IControlDataYci>(ControlDataKind.Yci);
                if (yci.Key != null)
                {
                    var yciViewModel = PatternProjectDataViewModel?.TableYciViewModel;
                    TableItemYciViewModel =
                        yciViewModel?.Items.FirstOrDefault(itm => itm.Key.Key == yci.Key.Value.Key);
                }
                else
                {
                    TableItemYciViewModel = null;
                }

                var sintralFunctionCall =
                    GetValidControlData<IControlDataSintralFunction>(ControlDataKind.SintralFunction);
                if (sintralFunctionCall.Key != null)
                {
                    var rowSintralFunctionCallViewModel = PatternProjectDataViewModel?.TableRowSintralFunctionCallViewModel;
                    TableItemRowSintralFunctionCallViewModel =
                        rowSintralFunctionCallViewModel?.Items.FirstOrDefault(itm =>
                            itm.Key.Key == sintralFunctionCall.Key.Value.Key);
                }
                else
                {
                    TableItemRowSintralFunctionCallViewModel = null;
                }

                var rackingCorrection =
                    GetValidControlData<IControlDataRackingCorrection>(ControlDataKind.RackingCorrection);
                if (rackingCorrection.Key != null)
                {
                    var tableItemRackingCorrectionViewModel = PatternProjectDataViewModel?.TableRackingCorrectionViewModel;
                    TableItemRackingCorrectionViewModel =
                        tableItemRackingCorrectionViewModel?.Items.FirstOrDefault(itm =>
                            itm.Key.Key == rackingCorrection.Key.Value.Key);
                }
                else
                {
                    TableItemRackingCorrectionViewModel = null;
                }

                // Cycles can reference several table items. Keys without an item in the table are
                // skipped, so the list can be shorter than Keys.
                var singlePatternCycles = GetValidControlData<IControlDataCycles>(ControlDataKind.Cycles);
                if (singlePatternCycles.Keys.Any())
                {
                    var tempCycleViewModels = new List<ITableItemCycleViewModel>();
                    var table = PatternProjectDataViewModel.TableCycleViewModel;
                    foreach (var key in singlePatternCycles.Keys)
                    {
                        var item = table.Items.FirstOrDefault(itm =>
                            itm.Key.Key == key.Key);
                        if (item != null)
                        {
                            tempCycleViewModels.Add(item);
                        }
                    }

                    // Assigned through the setter, so EnumerableEquals prevents re-highlighting
                    // when the hovered row has the same cycles.
                    TableItemCycleViewModels = tempCycleViewModels;
                }
                else
                {
                    // A new empty list compares equal to a held empty list, so moving between rows
                    // without cycles raises no notification.
                    TableItemCycleViewModels = new List<ITableItemCycleViewModel>();
                }

                // Sintral print entries are handled the same way as cycles.
                var singlePatternSintralPrint =
                    GetValidControlData<IControlDataSintralPrint>(ControlDataKind.SintralPrint);
                if (singlePatternSintralPrint.Keys.Any())
                {
                    var tempSintralPrintViewModels = new List<ITableItemSintralPrintViewModel>();
                    var table = PatternProjectDataViewModel.TableSintralPrintViewModel;
                    foreach (var key in singlePatternSintralPrint.Keys)
                    {
                        var item = table.Items.FirstOrDefault(itm =>
                            itm.Key.Key == key.Key);
                        if (item != null)
                        {
                            tempSintralPrintViewModels.Add(item);
                        }
                    }

                    TableItemSintralPrintViewModels = tempSintralPrintViewModels;
                }
                else
                {
                    TableItemSintralPrintViewModels = new List<ITableItemSintralPrintViewModel>();
                }
            }
        }

        /// <summary>
        /// Decides what the cell shows: a knitting element, a jacquard cell or plain needle data,
        /// in that order of precedence. It leaves the result in KnittingElementKey, SymbolId,
        /// NeedleActions and the offsets, which UpdateSymbolViewModels later turns into view
        /// models.
        /// </summary>
        private void UpdateKnittingActionData()
        {
            var row = CurrentRow;
            var showRacking = MouseOverStateDataDataSource.GetShowRacking();

            // Read on every call, before any case is chosen, so the deep-info text always has the
            // raw actions.
            DebugNeedleActions.Front = row.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionFront,
                StateCoordinate.X, showRacking);
            DebugNeedleActions.Rear = row.GetNeedleDataAt<NeedleActionId>(NeedleDataKind.NeedleActionRear,
                StateCoordinate.X, showRacking);

            var knittingElementKey = GetValidKnittingElementKey(StateCoordinate, showRacking, row);
            var jacquardKey = GetValidJacquardKey(StateCoordinate, showRacking, row);

            JacquardKey = jacquardKey;

            // Knitting element case: the offsets locate the cell inside the element.
            if (knittingElementKey.Key != 0)
            {
                SymbolId symbolId;
                ushort offsetX;
                ushort offsetY;
                GetValidKnittingActionValues(StateCoordinate, showRacking, row, out symbolId, out offsetX, out offsetY);

                KnittingElementKey = knittingElementKey;

                // A symbol id means the cell uses a predefined symbol, so NeedleActions is cleared
                // and no needle action item is looked up.
                if (symbolId != SymbolId.NoSymbol)
                {
                    // predefined definitions
                    SymbolId = symbolId;
                    NeedleActions = null;
                    KnittingElementOffsetX = offsetX;
                    KnittingElementOffsetY = offsetY;
                }
                else
                {
                    // symbol definition
                    NeedleActions = new NeedleActionIds
                    {
                        Front = row.GetNeedleDataAt<NeedleActionId>(
                            NeedleDataKind.NeedleActionFront,
                            StateCoordinate.X,
                            showRacking),
                        Rear = row.GetNeedleDataAt<NeedleActionId>(
                            NeedleDataKind.NeedleActionRear,
                            StateCoordinate.X,
                            showRacking),
                    };

                    if (NeedleActions.Front == NeedleActionId.Not)
                    {
                        // NeedleActions.Front = NeedleActionId.MissStitchFront; (other version: NeedleActionId holds no miss stitch)
                    }

                    if (NeedleActions.Rear == NeedleActionId.Not)
                    {
                        // NeedleActions.Rear = NeedleActionId.MissStitchRear; (other version: NeedleActionId holds no miss stitch)
                    }

                    // SymbolId is NoSymbol here. It is stored anyway, so a symbol from the
                    // previous cell does not remain.
                    SymbolId = symbolId;
                    KnittingElementOffsetX = offsetX;
                    KnittingElementOffsetY = offsetY;
                }
            }
            else if (jacquardKey.Key != 0)
            {
                // Jacquard case. A predefined symbol is kept with its offsets while the knitting
                // element key is cleared. Without a symbol only the key and offsets are cleared;
                // SymbolId and NeedleActions are not assigned and keep their values from the
                // previous update.
                SymbolId symbolId;
                ushort offsetX;
                ushort offsetY;
                GetValidKnittingActionValues(StateCoordinate, showRacking, row, out symbolId, out offsetX, out offsetY);
                if (symbolId != SymbolId.NoSymbol)
                {
                    // predefined definitions
                    SymbolId = symbolId;
                    NeedleActions = null;
                    KnittingElementKey = KeKey16.Empty;
                    KnittingElementOffsetX = offsetX;
                    KnittingElementOffsetY = offsetY;
                    SymbolId = symbolId;
                }
                else
                {
                    KnittingElementKey = KeKey16.Empty;
                    KnittingElementOffsetX = 0;
                    KnittingElementOffsetY = 0;
                }
            }
            else
            {
                // Neither key is set, so the cell shows either a plain symbol or the raw needle
                // actions.
                KnittingElementKey = KeKey16.Empty;
                KnittingElementOffsetX = 0;
                KnittingElementOffsetY = 0;

                var symbolId = row.GetNeedleDataAt<SymbolId>(
                    NeedleDataKind.SymbolId,
                    StateCoordinate.X,
                    showRacking);
                SymbolId = symbolId;

                // No symbol: the front and rear needle actions become NeedleActions, so
                // UpdateSymbolViewModels can look for a matching needle action item.
                if (symbolId == SymbolId.NoSymbol)
                {
                    NeedleActionId actionFront;
                    NeedleActionId actionRear;
                    GetValidNeedleAction(StateCoordinate, showRacking, row, out actionFront, out actionRear);

                    NeedleActions = new NeedleActionIds(actionFront, actionRear);

                    if (NeedleActions.Front != NeedleActionId.Not ||
                        NeedleActions.Rear != NeedleActionId.Not)
                    {
                        if (NeedleActions.Front == NeedleActionId.Not)
                        {
                            // NeedleActions.Front = NeedleActionId.MissStitchFront; (other version: NeedleActionId holds no miss stitch)
                        }

                        if (NeedleActions.Rear == NeedleActionId.Not)
                        {
                            // NeedleActions.Rear = NeedleActionId.MissStitchRear; (other version: NeedleActionId holds no miss stitch)
                        }
                    }
                }
                else
                {
                    // A symbol is present, so no needle action lookup is needed.
                    NeedleActions = null;
                }
            }
        }

        /// <summary>
        /// Stores the range mark at the cursor. UpdateNeedleRangeMarksViewModel, which runs last in
        /// UpdatePosition, turns it into a symbol item.
        /// </summary>
        private void UpdateNeedleRangeMarksData()
        {
            var row = CurrentRow;
            var showRacking = MouseOverStateDataDataSource.GetShowRacking();
            var nrmKey = row.GetNeedleDataAt<NeedleRangeMark>(
                NeedleDataKind.NeedleRangeMarks,
                StateCoordinate.X,
                showRacking);

            if (nrmKey != NeedleRangeMark)
            {
                NeedleRangeMark = nrmKey;
            }
        }

        /// <summary>
        /// Range marks are displayed through the symbol catalogue; None gives no view model.
        /// </summary>
        private void UpdateNeedleRangeMarksViewModel()
        {
            if (NeedleRangeMark == NeedleRangeMark.None)
            {
                NeedleRangeMarkViewModel = null;
                return;
            }

            var nrmViewModel = symbolViewModel.GetSymbol(NeedleRangeMark);
            NeedleRangeMarkViewModel = nrmViewModel;
        }

        /// <summary>
        /// Central update for a mouse move. It returns false without doing anything when the
        /// position is unchanged. Otherwise it stores the position, refreshes the pending form and
        /// the row as needed, and then either refreshes all hover data or resets it. It returns
        /// true for any changed position, including one that turns out to be invalid.
        /// </summary>
        private bool UpdatePosition(Position<int> newStatePosition, Key16 singleShapeKey, bool changedXValue = false)
        {
            if (StateCoordinate == newStatePosition)
            {
                // same coordinate, nothing to do
                return false;
            }

            // Stored first, because every later step reads the cursor through StateCoordinate.
            StateCoordinate = newStatePosition;

            // The pending form is looked up only when the hovered shape changes. Outside a
            // single-pattern state the previous pending form stays assigned.
            if (!SingleShapeKey.Equals(singleShapeKey))
            {
                SingleShapeKey = singleShapeKey;
                var singlePatternDataViewModel = GetCurrentSinglePatternDataViewModel();
                if (singlePatternDataViewModel != null)
                {
                    var pendingFormViewModel = singlePatternDataViewModel.PendingFormCollection
                        .FirstOrDefault(itm => itm.SingleShapeKey.Equals(SingleShapeKey));
                    CurrentPendingFormViewModel = pendingFormViewModel;
                }
            }

            // && binds tighter than ||. The row is therefore reloaded on every vertical move, and
            // on a horizontal move only when no row is loaded and Y is 0, e.g. the first move
            // along row 0.
            if (!changedXValue || CurrentRow == null && StateCoordinate.Y == 0)
            {
                // we could have changed the state, so we have to get the row data again
                var visualState = MouseOverStateDataDataSource.VisualWorkingState;
                CurrentRow = visualState.GetRowByIndex(StateCoordinate.Y);
            }

            // A position is valid when both coordinates are real values, Y lies in 0..NrOfRows-1
            // and a row was found; e.g. with 100 rows, a Y of 100 or -1 resets all values.
            if (StateCoordinate.X != int.MinValue &&
                StateCoordinate.Y != int.MinValue &&
                StateCoordinate.Y < StateData.NrOfRows &&
                StateCoordinate.Y >= 0 &&
                CurrentRow != null)
            {
                IsStateCoordinateValid = true;

                // The order matters, because each step reads what an earlier one stored.
                // UpdateKnittingActionData and UpdateShapeFlagsAndFormModuleData feed
                // UpdateSymbolViewModels, UpdateColorData feeds UpdateYarnCarrierColorItems,
                // UpdateStitchLengthData feeds UpdateStitchLengthInformation, and
                // UpdateNeedleRangeMarksData feeds UpdateNeedleRangeMarksViewModel.
                UpdateKnittingActionData();
                UpdateColorData();
                UpdateStitchLengthData();
                UpdateShapeFlagsAndFormModuleData();
                UpdateNeedleRangeMarksData();
                UpdateControlDataViewModels();
                UpdateYarnCarrierColorItems();
                UpdateSymbolViewModels();
                UpdateStitchLengthInformation();
                UpdateNeedleRangeMarksViewModel();
            }
            else
            {
                // An out-of-range position clears the hover data instead of keeping the values of
                // the last valid cell.
                ResetValues();
            }

            return true;
        }

        /// <summary>
        /// Copies the form data at the cursor into FormModuleKey, FormFlags, FormBorderColorKey and
        /// FormMarkKey. Keys are compared by their inner Key, and the module key and flags are
        /// stored together whenever either of them differs.
        /// </summary>
        private void UpdateShapeFlagsAndFormModuleData()
        {
            var row = CurrentRow;
            var showRacking = MouseOverStateDataDataSource.GetShowRacking();
            KeKey16 keKey3264;
            FormFlags flags32;
            Key16 formBorderColorKey;
            Key16 formMarkKey;
            GetValidShapeData(StateCoordinate, showRacking, row, out keKey3264, out flags32, out formBorderColorKey, out formMarkKey);

            if (keKey3264.Key != FormModuleKey.Key || flags32 != FormFlags)
            {
                FormModuleKey = keKey3264;
                FormFlags = flags32;
            }

            if (formBorderColorKey.Key != FormBorderColorKey.Key)
            {
                FormBorderColorKey = formBorderColorKey;
            }

            if (formMarkKey.Key != FormMarkKey.Key)
            {
                FormMarkKey = formMarkKey;
            }
        }

        /// <summary>
        /// Stores the needle-level stitch length keys for UpdateStitchLengthInformation.
        /// </summary>
        private void UpdateStitchLengthData()
        {
            var row = CurrentRow;
            var showRacking = MouseOverStateDataDataSource.GetShowRacking();
            Key16 stitchLengthFront;
            Key16 stitchLengthRear;
            GetValidStitchLength(StateCoordinate, showRacking, row, out stitchLengthFront, out stitchLengthRear);

            NeedleDataStitchLengthFrontKey = stitchLengthFront;
            NeedleDataStitchLengthRearKey = stitchLengthRear;
        }

        /// <summary>
        /// Chooses the stitch length for each bed: the needle-level key when it is set, otherwise
        /// the row's stitch length control data. The key selects an item in the project stitch
        /// length table. Within that item, the node for the current single pattern replaces the
        /// main node when one exists, and that node's NP value becomes the displayed value.
        /// </summary>
        private void UpdateStitchLengthInformation()
        {
            var currentSinglePatternKey = Key16.Empty;
            var usedStitchLengthKeyFront = Key16.Empty;
            var usedStitchLengthKeyRear = Key16.Empty;

            var singlePatternState = StateData as ISinglePatternStateDataBase;
            if (singlePatternState != null)
            {
                currentSinglePatternKey = singlePatternState.SinglePattern.Key;
            }

            // Needle data wins; the row control data is consulted only for a Y inside the state's
            // rows.
            if (!NeedleDataStitchLengthFrontKey.Equals(Key16.Empty))
            {
                usedStitchLengthKeyFront = NeedleDataStitchLengthFrontKey;
            }
            else if (StateData.Rows.Count > StateCoordinate.Y && StateCoordinate.Y >= 0)
            {
                var tilda = GetValidControlData<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
                if (tilda != null)
                {
                    Key16? rhombus = tilda.Key;
                    if (rhombus != null)
                    {
                        usedStitchLengthKeyFront = rhombus.Value;
                    }
                }
            }

            if (!NeedleDataStitchLengthRearKey.Equals(Key16.Empty))
            {
                usedStitchLengthKeyRear = NeedleDataStitchLengthRearKey;
            }
            else if (StateData.Rows.Count > StateCoordinate.Y && StateCoordinate.Y >= 0)
            {
                var tilda = GetValidControlData<IControlDataStitchLengthRear>(
                    ControlDataKind.StitchLengthRear);
                if (tilda != null)
                {
                    Key16? rhombus = tilda.Key;
                    if (rhombus != null)
                    {
                        usedStitchLengthKeyRear = rhombus.Value;
                    }
                }
            }

            // When no table item has the key, neither the item nor the value is assigned, and both
            // keep their previous values. When the node has a value object whose NpValue is null,
            // the value is kept as well.
            if (usedStitchLengthKeyFront.Key != 0)
            {
                ITableItemStitchLengthViewModel stichLengthItemWinner;
                stichLengthItemWinner = PatternProjectDataViewModel.TableStitchLengthViewModel.Items.FirstOrDefault(
                    itm => itm.Key.Equals(usedStitchLengthKeyFront));

                if (stichLengthItemWinner != null)
                {
                    StitchLengthFrontItemViewModel = stichLengthItemWinner;

                    var mainNodeWinner = stichLengthItemWinner.MainNodeViewModel;
                    // Only a non-zero single pattern key is searched among the item's nodes;
                    // otherwise the main node's value is used.
                    if (currentSinglePatternKey.Key != 0)
                    {
                        var currentSinglePatternNode = stichLengthItemWinner.NodeCollection.FirstOrDefault(itm =>
                            itm.SinglePatternKey.Equals(currentSinglePatternKey));
                        if (currentSinglePatternNode != null)
                        {
                            mainNodeWinner = currentSinglePatternNode;
                        }
                    }

                    if (mainNodeWinner.CurrentNpMmValueViewModel != null)
                    {
                        double? stitchLengthNp = mainNodeWinner.CurrentNpMmValueViewModel.NpValue;
                        if (stitchLengthNp != null)
                        {
                            double npValue = mainNodeWinner.CurrentNpMmValueViewModel.NpValue.Value;
                            StitchLengthFrontValue = npValue;
                        }
                    }
                    else
                    {
                        StitchLengthFrontValue = null;
                    }
                }
            }
            else
            {
                StitchLengthFrontItemViewModel = null;
                StitchLengthFrontValue = null;
            }

            // The rear bed is handled the same way as the front.
            if (usedStitchLengthKeyRear.Key != 0)
            {
                ITableItemStitchLengthViewModel stichLengthItemWinner;
                stichLengthItemWinner = PatternProjectDataViewModel.TableStitchLengthViewModel.Items
                    .FirstOrDefault(itm =>
                        itm.Key.Equals(usedStitchLengthKeyRear));

                if (stichLengthItemWinner != null)
                {
                    StitchLengthRearItemViewModel = stichLengthItemWinner;

                    var mainNodeWinner = stichLengthItemWinner.MainNodeViewModel;
                    if (currentSinglePatternKey.Key != 0)
                    {
                        var currentSinglePatternNode = stichLengthItemWinner.NodeCollection.FirstOrDefault(itm =>
                            itm.SinglePatternKey.Equals(currentSinglePatternKey));
                        if (currentSinglePatternNode != null)
                        {
                            mainNodeWinner = currentSinglePatternNode;
                        }
                    }

                    if (mainNodeWinner.CurrentNpMmValueViewModel != null)
                    {
                        double? stitchLengthNp = mainNodeWinner.CurrentNpMmValueViewModel.NpValue;
                        if (stitchLengthNp != null)
                        {
                            double npValue = mainNodeWinner.CurrentNpMmValueViewModel.NpValue.Value;
                            StitchLengthRearValue = npValue;
                            return;
                        }
                    }
                    else
                    {
                        StitchLengthRearValue = null;
                        return;
                    }
                }
            }
            else
            {
                StitchLengthRearItemViewModel = null;
                StitchLengthRearValue = null;
            }
        }

        /// <summary>
        /// Turns the keys and ids stored by the earlier steps into catalogue and table view models,
        /// and builds DebugInfo for users with the deep-info right. Each section either assigns
        /// DebugInfo or appends to it, so a later assignment replaces earlier text; the symbol
        /// section, when reached, replaces all of it.
        /// </summary>
        private void UpdateSymbolViewModels()
        {
            DebugInfo = string.Empty;
            bool bSuppressInfoUpdate = false;
            bool isTooltipVisible = IsRightGranted(SecurityRights.TechnicStateDeepInfo);

            // Without a knitting element the module view model and its labels are cleared, while
            // ModuleRegionBrush keeps its last value.
            if (KnittingElementKey.Equals(KeKey16.Empty))
            {
                // unset
                ModuleLocalViewModel = null;
                KnittingElementOffsetDescription = string.Empty;
                ModuleRegionKindDisplayName = string.Empty;
            }
            else
            {
                // Offsets are stored 0-based and shown 1-based; e.g. offsets 2 and 0 give (3,1).
                KnittingElementOffsetDescription = $"({KnittingElementOffsetX + 1},{KnittingElementOffsetY + 1})";

                var moduleRegionKind = KnittingElementKey.ModuleRegionKind;
                var ktData = ViewModel.Factory.GetKnittingTechnologyViewModel();
                var looktMirrorKind = ViewModel.Factory.GetMirrorKindViewModel();
                ModuleRegionKindDisplayName = string.Empty;
                ModuleRegionBrush = Brushes.Transparent;

                // Looks the module up by the key without its flags. The region kind carried in the
                // key then picks the regionized module whose colour becomes ModuleRegionBrush,
                // which stays transparent when none matches.
                var localViewModel = PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(KnittingElementKey.UnFlaggedKey);
                ModuleLocalViewModel = localViewModel as IModuleLocalViewModel;

                if (ModuleLocalViewModel is { } ioModel)
                {
                    var regionViewModel = ioModel.RegionizedModuleViewModels
                        .FirstOrDefault(itm => (itm.RegionKind == moduleRegionKind));
                    if (regionViewModel != null)
                    {
                        ModuleRegionBrush = regionViewModel.DataColor.Brush;
                    }
                }

                switch (moduleRegionKind)
                {
                    // other version: case ModuleRegionKind.Mirrored: (ModuleRegionKind holds no such region)
                        // // First throws if the mirror kind table has no Yes entry.
                        // ModuleRegionKindDisplayName = "(" + looktMirrorKind.Items
                                                          // .First(itm => itm.Value == MirrorKind.Yes).DisplayText + ")";

                        // break;
                    // other version: case ModuleRegionKind.ApplyOnKnitLayer: (ModuleRegionKind holds no such region)
                        // ModuleRegionKindDisplayName = "(" + ktData.Items
                                                          // .First(itm => itm.Value == KnittingTechnology.W).DisplayText + ")";

                        // break;
                    // other version: case ModuleRegionKind.ActionRowLimiter: (ModuleRegionKind holds no such region)
                        // ModuleRegionKindDisplayName =
                            // $"({ktData.Items.First(itm => itm.Value == KnittingTechnology.W).DisplayText} {looktMirrorKind.Items.First(itm => itm.Value == MirrorKind.Yes).DisplayText})";

                        // break;
                    // // The master module region adds no suffix, so the display name stays empty.
                    // other version: case ModuleRegionKind.MasterModule: (ModuleRegionKind holds no such region)

                        // break;
                }

                if (isTooltipVisible)
                {
                    DebugInfo = $"#{KnittingElementKey} | ";
                }

                // With a knitting element present, SymbolItemViewModel is set to null further down
                // even when SymbolId is set.
                bSuppressInfoUpdate = true;
            }

            if (FormModuleKey.Equals(KeKey16.Empty))
            {
                FormModuleActionItemViewModel = null;
            }
            else
            {
                // Assigned through the setter, so a changed module rebuilds its brush with the
                // FormFlags stored by UpdateShapeFlagsAndFormModuleData.
                FormModuleActionItemViewModel =
                    PatternProjectDataViewModel.RepositoryCollectionViewModel.GetKnittingActionItemViewModel(
                        FormModuleKey) as IModuleLocalViewModel;
                if (isTooltipVisible)
                {
                    // Replaces any knitting element text already in DebugInfo.
                    DebugInfo = $"# {FormModuleKey}  |  FormFlag {(UInt16)FormFlags}";
                }
            }

            if (FormBorderColorKey.Equals(Key16.Empty))
            {
                TableItemFormBorderColorViewModel = null;
            }
            else
            {
                // Form border colours come from the single pattern's table, so outside a
                // single-pattern state the item is null even when a key is set.
                ITableItemFormBorderColorViewModel retVal = null;

                var singlePattern = GetCurrentSinglePatternDataViewModel();
                if (singlePattern != null)
                {
                    retVal = singlePattern.TableFormBorderColorViewModel.Items.FirstOrDefault(
                        itm => itm.Key.Key.Equals(FormBorderColorKey.Key));
                }

                TableItemFormBorderColorViewModel = retVal;
            }

            if (FormMarkKey.Equals(Key16.Empty))
            {
                TableItemFormMarksViewModel = null;
            }
            else
            {
                ITableItemFormMarksViewModel retVal = null;
                var singlePattern = GetCurrentSinglePatternDataViewModel();
                if (singlePattern != null)
                {
                    retVal = singlePattern.TableFormMarksViewModel.Items.FirstOrDefault(
                        itm => itm.Key.Key.Equals(FormMarkKey.Key));
                }

                // In a pattern element state the lookup uses the element being edited. When that
                // view model exists, its result replaces the single pattern result, including a
                // null result.
                var patternElementState = StateData as IPatternElementStateData;
                if (patternElementState != null)
                {
                    var patternElementViewModel =
                        PatternProjectDataViewModel.PatternElementCollectionViewModel.GetPatternElementInEditModeViewModel(
                            patternElementState.PatternElement);
                    if (patternElementViewModel != null)
                    {
                        retVal = patternElementViewModel.TableFormMarksViewModel.Items.FirstOrDefault(
                            itm => itm.Key.Key.Equals(FormMarkKey.Key));
                    }
                }

                TableItemFormMarksViewModel = retVal;
            }

            if (NeedleActions == null)
            {
                NeedleActionItemViewModel = null;
            }
            else
            {
                var actionIds = NeedleActions;
                var needleActionViewModel = ViewModel.Factory.GetNeedleActionViewModel();
                // An exact match on the front and rear pair is tried first. Otherwise
                // NeedleDataConverter builds an alternate id, and its AuxiliaryId is matched
                // against the catalogue items' symbol ids. Either lookup may give null.
                NeedleActionItemViewModel =
                    needleActionViewModel.Items.FirstOrDefault(key =>
                        key.NeedleActionIds.Equals(actionIds));

                if (NeedleActionItemViewModel == null)
                {
                    var pAction =
                        NeedleDataConverter.CreateAlternateNeedleActionId(actionIds.Front, actionIds.Rear);

                    NeedleActionItemViewModel =
                        needleActionViewModel.Items.FirstOrDefault(key =>
                            key.NeedleActionIds.SymbolId == pAction.AuxiliaryId);
                }

                if (isTooltipVisible)
                {
                    DebugInfo += $" {actionIds.Front} + {actionIds.Rear} = {actionIds.SymbolId}";
                }
            }

            if (isTooltipVisible)
            {
                // Colour keys are always added to the deep-info text; definition colour keys are
                // added only when one of them is non-zero.
                DebugInfo += $"  Color: {ColorFrontKey.Key},{ColorRearKey.Key}";
                if (YcDefinitionColorFrontKey.Key != 0 || YcDefinitionColorRearKey.Key != 0)
                {
                    DebugInfo += $"  YcDefColor: {YcDefinitionColorFrontKey.Key},{YcDefinitionColorRearKey.Key}";
                }
            }

            // Zero flags only clear the list; any other value rebuilds it from scratch.
            if (FormFlags == 0)
            {
                ShapeFlagItemViewModels.Clear();
            }
            else
            {
                ShapeFlagItemViewModels.Clear();
                var viewModel = ViewModel.Factory.GetShapeFlagViewModel();

                // Bits reserved for narrowing and widening are masked out here;
                // SetFormModuleContentBrush uses those bits instead.
                var flag32NoShape = FormFlags & ~FormFlags.ReservedForNarrowingAndWidening;

                foreach (var flag in formFlagsWoModules)
                {
                    // A flag is listed only when all of its bits are set, so a multi-bit flag with
                    // one bit missing is not listed.
                    if ((flag32NoShape & flag) == flag)
                    {
                        ShapeFlagItemViewModels.Add(
                            viewModel.Items.FirstOrDefault(itm => itm.Value == flag));
                    }
                }
            }

            // A knitting element, or the absence of a symbol, leaves SymbolItemViewModel null.
            if (SymbolId == SymbolId.NoSymbol || bSuppressInfoUpdate)
            {
                SymbolItemViewModel = null;
            }
            else
            {
                var symbolId = SymbolId;
                // Ids 1800 through 2299 are shown with the symbol 800 lower, e.g. 1850 uses 1050
                // and 2299 uses 1499. Other ids are looked up unchanged.
                if ((int)symbolId >= 1800 && (int)symbolId <= 2299)
                {
                    var fallBackSymbol = (SymbolId)((int)symbolId - 800);
                    SymbolItemViewModel = symbolViewModel.GetSymbol(fallBackSymbol);
                }
                else
                {
                    SymbolItemViewModel = symbolViewModel.GetSymbol(symbolId);
                }

                if (isTooltipVisible)
                {
                    // This text replaces all earlier DebugInfo and includes the jacquard key only
                    // when it is non-zero.
                    var sId = JacquardKey.Key != 0 ? $"Jac {JacquardKey.Key} | {symbolId}" : $"{symbolId}";
                    DebugInfo = $"{sId} | na:[{DebugNeedleActions.Front}:{DebugNeedleActions.Rear}]";
                }
            }
        }

        /// <summary>
        /// Resolves the yarn-carrier colour chosen by UpdateColorData into the order's multi-system
        /// or plating yarn carrier entry. Only a technic or recolor-slim state with a non-zero
        /// colour key and an order view model reaches the lookup; an early return leaves both
        /// entries null.
        /// </summary>
        private void UpdateYarnCarrierColorItems()
        {
            // The plating and multi-system entries are cleared on every call, so each only stays
            // set when this call finds a matching colour.
            TableItemPlatingYarnCarrierViewModel = null;
            TableItemMultiSystemYarnCarrierViewModel = null;

            if (!IsTechnicStateOrRecolorSlimState ||
                YarnCarrierOrYarnCarrierAssignColorViewModel == null ||
                YarnCarrierOrYarnCarrierAssignColorViewModel.Key.Key == 0)
            {
                return;
            }

            var orderViewModel = GetCurrentOrderViewModel();
            if (orderViewModel == null)
            {
                return;
            }

            if (false) // YarnCarrierOrYarnCarrierAssignColorViewModel.ColorType == TableColorTypes.ColoredYc (other version: no such colour type)
            {
                var ycTable = orderViewModel.TableYcViewModel;
                if (StateData.StateKind == StateKind.RecolorSlim && orderViewModel.RecolorSlimStateViewModel != null)
                {
                    ycTable = orderViewModel.RecolorSlimStateViewModel.TableYcViewModel;
                }

                YarnCarrierOrYarnCarrierAssignColorViewModel = ycTable.Items.FirstOrDefault(itm =>
                    itm.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels.FirstOrDefault() ==
                    YarnCarrierOrYarnCarrierAssignColorViewModel)?.YarnCarrierColorViewModel;
            }

            // The colour type decides which table is searched: multi-system colours are matched by
            // key in the order's multi-system table, plating colours in its plating table, and any
            // other type leaves both null.
            var colorViewModel = YarnCarrierOrYarnCarrierAssignColorViewModel;
            if (colorViewModel == null)
            {
                return;
            }

            switch (colorViewModel.ColorType)
            {
                case TableColorTypes.MultiSystemYcColor:
                {
                    TableItemMultiSystemYarnCarrierViewModel = orderViewModel.TableMultiSystemYarnCarrierViewModel
                        .Items.FirstOrDefault(itm =>
                            itm.Key.Equals(colorViewModel.Key));

                    break;
                }
                case TableColorTypes.PlatingYcColor:
                {
                    TableItemPlatingYarnCarrierViewModel = orderViewModel.TablePlatingYarnCarrierViewModel
                        .Items.FirstOrDefault(itm =>
                            itm.Key.Equals(colorViewModel.Key));

                    break;
                }
            }
        }

        /// <summary>
        /// Looks the winning key up in the project colour table, falling back to the table's delete
        /// item, so a missing key yields that item rather than null.
        /// </summary>
        private void UpdateYarnCarrierOrYarnCarrierAssignColorViewModel(Key16 ycOrYarnCarrierAssignColorWinner)
        {
            var colorViewModel = PatternProjectDataViewModel.TableColorViewModel;

            YarnCarrierOrYarnCarrierAssignColorViewModel =
                colorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(ycOrYarnCarrierAssignColorWinner));

            if (YarnCarrierOrYarnCarrierAssignColorViewModel == null)
            {
                YarnCarrierOrYarnCarrierAssignColorViewModel =
                    PatternProjectDataViewModel.TableColorViewModel.DeleteColorItemViewModel;
            }
        }
    }
}
