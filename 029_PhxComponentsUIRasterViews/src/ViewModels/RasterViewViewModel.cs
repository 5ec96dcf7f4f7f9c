/*
 * Wraps a raster image taken from dependency injection, copies its bitmaps into bindable
 * WriteableBitmap properties, and turns scroll offsets, viewport size and zoom into raster image
 * settings. The constructors resolve the raster image and then call Init, which subscribes to the
 * raster image events before the first zoom is applied. Assigning StateData swaps the
 * PropertyChanged subscription and pushes the state into the raster image, which then raises the
 * StateOrFilterChanged event. Raster image events later push new bitmaps, panel sizes and the cell
 * size back into this object. Mouse positions are stored raw and then copied, clamped to the
 * pattern, into a Validated partner, and in virtual coordinates the vertical axis counts rows up
 * from the bottom of the panel. Cleanup reverses the subscriptions made in InitRasterImage and
 * runs only once.
 */
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data;
using Phx.Components.Data.Contracts;
using Phx.Components.Data.Filters;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.Vectors;
using Phx.Components.Infrastructure;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.PropertiesViews;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Additionals;
using Phx.Components.UI.RasterViews.ViewModels.ControlData;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.Header;
using Phx.Components.UI.RasterViews.ViewModels.DebugOutputs;
using Phx.Components.UI.RasterViews.ViewModels.EvidenceMessages;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Components.ViewModelFactory.PatternProject;
using static Phx.Components.ViewModelFactory.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ControlDataKindHelper = Phx.Components.ViewModelFactory.Base.ControlDataKindHelper;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.RasterViews.ViewModels;

/// <summary>
/// Mouse positions come in NotValidated and Validated pairs: the setter of the raw value stores it
/// and then writes a copy clamped to the pattern into the Validated partner. Derived classes react
/// through the empty virtual On...Changed hooks instead of subscribing to their own notifications.
/// Several of these hooks run from the constructors, before a derived constructor body has run.
/// </summary>
public class RasterViewViewModel :
    ViewModelBase,
    IHotkeyConfigurationRasterView,
    IHotKeyMouseOverClient,
    IEvidenceMessageHostWithControlData
{
    /// <summary>
    /// LeftMaster has the value 0, so it is both the default of the options constructor parameter
    /// and the value the property holds when a constructor does not set it.
    /// </summary>
    public enum SplitViewSides
    {
        LeftMaster = 0,
        Right = 1
    }

    /// <summary>
    /// All four channels are zero, alpha included, so anything filled with this color is invisible.
    /// </summary>
    public static readonly Color RASTER_IMAGE_TRANSPARENT = Color.FromArgb(0, 0, 0, 0);

    /// <summary>
    /// InitRasterImage uses this color as the rear-bar solid fill, so row separators are
    /// transparent even when RowSeparatorHeight is raised above zero.
    /// </summary>
    public static readonly Color DEFAULT_SEPARATOR_COLOR = RASTER_IMAGE_TRANSPARENT;

    /// <summary>
    /// Only the options-based constructor assigns this; the other constructors leave it at
    /// LeftMaster.
    /// </summary>
    internal RasterViewViewModel.SplitViewSides SplitViewSide { get; set; }

    private const short DEFAULT_ZOOMVALUE = 6;

    /// <summary>
    /// Set once, when the type is initialized, by comparing the lower-cased Windows user name with
    /// a fixed name. It is a public static field, so other code can change it at runtime.
    /// </summary>
    public static bool IsDebugTraceOutput = Environment.UserName.ToLower() == "devuser";

    public RasterImageControlDataKind PersistentControlDataKind;

    /// <summary>
    /// Holds the StateOrFilterChanged subscribers. FireRasterImageShapeOrFilterChangedEvent invokes
    /// them after RasterImageStateOrFilter_HasChanged has refreshed the memory flag.
    /// </summary>
    private readonly WeakEvent rasterImageStateOrFilterChangedEvent = new WeakEvent("StateOrFilterChanged");

    private WriteableBitmap cdAreaBackgroundImageSource;

    private WriteableBitmap cdAreaDefaultImageSource;

    private WriteableBitmap cdAreaSelectionImageSource;

    private WriteableBitmap cdAreaSymbolsImageSource;

    private WriteableBitmap cdDefaultAreaBackgroundImageSource;

    private WriteableBitmap cdDefaultAreaSymbolsImageSource;

    private RasterImageColumnDataKind? currentMouseColumnDataKind;

    private CdInfoBase currentMouseControlDataInfoBase;

    private int currentMousePositionInFormStateCoordinatesXValidated;

    private int currentMousePositionInFormStateCoordinatesYValidated;

    /// <summary>
    /// The mouse cell in state indexes, X as needle and Y as row, before clamping. Its setter
    /// derives the clamped field below from it.
    /// </summary>
    private Position<int> currentMousePositionInStateRowColumnIndexNotValidated;

    private Position<int> currentMousePositionInStateRowColumnIndexValidated;

    /// <summary>
    /// The mouse cell in the raster image's virtual grid, before clamping. The virtual X range
    /// extends past the needle count by the raster image's HorizontalStateOffset.
    /// </summary>
    private Position<int> currentMousePositionInVirtualRowColumnIndexNotValidated;

    private Position<int> currentMousePositionInVirtualRowColumnIndexValidated;

    private Point currentMousePositionInVisualHostCoordinates;

    private double currentMousePositionRowIndexBottom;

    private double currentMousePositionRowIndexTop;

    private Key16 currentMousePositionSingleShapeKey;

    private RasterImageControlDataKind? currentRasterImageControlDataKindUnderMouse;

    private string errorMessage;

    /// <summary>
    /// Internal, so other code in the assembly can write it directly. A direct write skips the
    /// property setter, which means the smooth-scroll margins and RasterImage.HorizontalOffset are
    /// not updated.
    /// </summary>
    internal double horizontalOffsetNdArea;

    private bool isAnythingSelectedInStateData;

    /// <summary>
    /// Set by the first Cleanup call. Any later call returns at once, so the header view model and
    /// the debug output are not cleaned up a second time and the raster image is not disposed
    /// twice.
    /// </summary>
    private bool isCleanupCalledTwiceDebugCheck;

    private bool isCurrentMousePositionCloserNextThanPrevColumn;

    private bool isCurrentMousePositionCloserNextThanPrevRow;

    private bool isMouseOverCdArea;

    private bool isMouseOverCdDefaultArea;

    private bool isMouseOverNdArea;

    private bool isMouseOverNdBarArea;

    private bool isMouseOverNdSearchArea;

    private bool isMouseSyncCrossHairNdAreaCellRectVisible;

    private bool isMouseSyncCrossHairNdAreaCursorVisible;

    private bool isRegionLabelTextVisible = true;

    private bool isRasterImageBitmapMemoryExceededInAutoMode;

    private bool isRasterImageRowSeparatorVisible;

    private bool isViewKeyboardPanningRequest;

    private bool isViewMousePanningAbortRequest;

    private Rect mouseHoverCdAreaCellRect;

    private Rect mouseHoverCellRectNdBarArea;

    private Rect mouseHoverNdAreaCellRect;

    private Rect mouseHoverNdSearchAreaCellRect;

    private double mousePosRelativeToViewportNdAreaX;

    private double mousePosRelativeToViewportNdAreaY;

    private double mousePosRelativeToViewportSyncCrossHairNdAreaX;

    private double mousePosRelativeToViewportSyncCrossHairNdAreaY;

    private Rect mouseSyncCrossHairNdAreaCellRect;

    private double mouseX;

    private double mouseY;

    private WriteableBitmap ndAreaAllocationImageSource;

    private WriteableBitmap ndAreaBackgroundImageSource;

    private WriteableBitmap ndAreaBarSelectionImageSource;

    private Size ndAreaCellSize;

    private WriteableBitmap ndAreaFormOutsideImageSource;

    private WriteableBitmap ndAreaFormSymbolsImageSource;

    private WriteableBitmap ndAreaRasterFormSymbolsImageSource;

    private WriteableBitmap ndAreaSelectionImageSource;

    private WriteableBitmap ndAreaSymbolsImageSource;

    private WriteableBitmap ndAreaSystemModificationBitmap;

    private WriteableBitmap ndAreaYcMovementImageSource;

    private WriteableBitmap ndBarAreaBackgroundImageSource;

    private WriteableBitmap ndBarAreaSymbolsImageSource;

    private IPatternProjectData patternProjectData;

    private ObservableCollection<RegionLabelViewModel> regionLabelViewModels = new ObservableCollection<RegionLabelViewModel>();

    private RasterImageControlDataKind selectedRasterBarRowColorKind; // = RasterImageControlDataKind.CdMissingValue; (other version: RasterImageControlDataKind holds no "missing" value)

    private Thickness rasterImageHorizontalStateOffsetMargin;

    /// <summary>
    /// Holds a negative Left and Top equal to the part of the scroll offset that lies inside one
    /// cell. The view shifts the bitmap by this amount, so scrolling moves pixel by pixel while the
    /// raster image itself gets a cell-aligned horizontal offset.
    /// </summary>
    private Thickness smoothScrollingOffsetForRasterImageInNdArea = new Thickness(0.0, 0.0, 0.0, 0.0);

    private Thickness smoothScrollingOffsetForRasterImageInNdBarArea = new Thickness(0.0, 0.0, 0.0, 0.0);

    /// <summary>
    /// The two scroll request fields have setters without an equality check, so asking twice for
    /// the same target still notifies the view each time.
    /// </summary>
    private double scrollToHorizontalOffsetRequest;

    private double scrollToVerticalOffsetRequest;

    private IStateDataBase stateData;

    private string toolTipText;

    internal double verticalOffsetNdArea;

    private double viewPortHeightCdAndNdArea;

    /// <summary>
    /// InitRasterImage pushes this initial size into the raster image as its width and height
    /// before the view reports its real viewport.
    /// </summary>
    private double viewportHeightNdArea = 101.0;

    internal double viewportWidthNdArea = 101.0;

    private Size virtualPanelSizeOfCdExecutionArea;

    private Size virtualPanelSizeOfNdBarArea;

    private Size virtualPanelSizeOfNdExecutionArea;

    /// <summary>
    /// The scroll offset that the view restores when leaving zoom toggle mode. It is copied here
    /// from ZoomTogglingHelper.
    /// </summary>
    private Point zoomToggleScrollViewerOffset;

    /// <summary>
    /// Passed by ref into SynchronizeZoomValueWithSupportedZoomValuesOfRasterImage. After a zoom
    /// change it therefore holds whatever zoom the raster image reported back, not the value that
    /// was requested.
    /// </summary>
    private double zoomValue;

    private double zoomValuePrev;

    /// <summary>
    /// Remembers the zoom and scroll offset from before the fit-into-window toggle. Every effective
    /// ZoomValue change clears its IsInZoomToggleMode flag.
    /// </summary>
    internal ZoomTogglingHelper ZoomTogglingHelper { get; set; } = new ZoomTogglingHelper();

    /// <summary>
    /// Subscriptions go to rasterImageStateOrFilterChangedEvent rather than to a compiler-generated
    /// delegate field, so this class does not keep its own list of handlers.
    /// </summary>
    public event EventHandler StateOrFilterChanged
    {
        add
        {
            rasterImageStateOrFilterChangedEvent.Add(value);
        }
        remove
        {
            rasterImageStateOrFilterChangedEvent.Remove(value);
        }
    }

    private void FireRasterImageShapeOrFilterChangedEvent()
    {
        rasterImageStateOrFilterChangedEvent.FireEvent(this, EventArgs.Empty);
    }

    /// <summary>
    /// Starts at zoom 6 with no options and no state. The ShowSecondStitchLength branch of the
    /// ZoomValue setter is skipped, and the zoom is never written to options.
    /// </summary>
    public RasterViewViewModel()
    {
        // This must come before Init, because InitRasterImage uses RasterImage without a null
        // check.
        RasterImage = DependencyInjectionFactory.GetInstance<IRasterImage>();
        CdHeaderManagementViewModel = new CdHeaderManagementViewModel(this);
        DebugOutputViewModel = new DebugOutputViewModel(this);
        Init(6.0);
    }

    /// <summary>
    /// The main constructor. Its order matters: the raster image and the header view model must
    /// exist before Init and before StateData is assigned, and the options must be set before the
    /// first zoom is applied.
    /// </summary>
    public RasterViewViewModel([JetBrains.Annotations.NotNull] IStateBaseViewModel stateDataBaseBaseViewModel,
        [JetBrains.Annotations.NotNull] IVmfRasterViewBaseOptionsViewModel vmfRasterViewOptionsBaseViewModel,
        SplitViewSides splitViewSide = SplitViewSides.LeftMaster)
    {
        SplitViewSide = splitViewSide;
        RasterImage = DependencyInjectionFactory.GetInstance<IRasterImage>();
        CdHeaderManagementViewModel = new CdHeaderManagementViewModel(this);
        // The options are assigned before Init so the ZoomValue setter can read
        // ShowSecondStitchLength. IsViewInitialized is still false at that point, so the initial
        // zoom is not written back to the options.
        VmfRasterViewOptionsBaseViewModel = vmfRasterViewOptionsBaseViewModel;
        // A stored zoom of 0 means no zoom was saved, so 6 is used. Any other value goes through
        // the ZoomValue setter's clamping and snapping, so a stored 150 first becomes 100.
        Init(VmfRasterViewOptionsBaseViewModel.Zoom == 0 ? 6 : VmfRasterViewOptionsBaseViewModel.Zoom);
        // Set before StateData because the header view model and derived classes may read the
        // state view model once state handling starts.
        StateDataBaseViewModel = stateDataBaseBaseViewModel;
        // The StateData setter runs StateDataProperty_HasChanged, which pushes the state into the
        // raster image and initializes the control-data headers. This is why both of them are
        // created first.
        StateData = stateDataBaseBaseViewModel.State;
        // This hook is empty in this class. Derived overrides run here, after the state is in
        // place but before the derived constructor body.
        InitViewOptionsViewModel(VmfRasterViewOptionsBaseViewModel);
        DebugOutputViewModel = new DebugOutputViewModel(this);
    }

    /// <summary>
    /// Takes the zoom unchanged into Init with no options, so the second-stitch-length bars are not
    /// resized and the zoom is not persisted.
    /// </summary>
    public RasterViewViewModel(IStateDataBase stateDataBaseBase, double zoomValue)
    {
        RasterImage = DependencyInjectionFactory.GetInstance<IRasterImage>();
        CdHeaderManagementViewModel = new CdHeaderManagementViewModel(this);
        Init(zoomValue);
        StateData = stateDataBaseBase;
        DebugOutputViewModel = new DebugOutputViewModel(this);
    }

    /// <summary>
    /// All bitmap properties follow this pattern: a reference comparison means only a different
    /// bitmap instance raises a notification. Assigning null releases the bitmap from the binding.
    /// </summary>
    public WriteableBitmap CdAreaBackgroundImageSource
    {
        get
        {
            return cdAreaBackgroundImageSource;
        }
        set
        {
            if (cdAreaBackgroundImageSource == value)
            {
                return;
            }
            cdAreaBackgroundImageSource = value;
            OnAutoPropertyChanged("CdAreaBackgroundImageSource");
        }
    }

    public WriteableBitmap CdAreaDefaultImageSource
    {
        get
        {
            return cdAreaDefaultImageSource;
        }
        set
        {
            if (cdAreaDefaultImageSource == value)
            {
                return;
            }
            cdAreaDefaultImageSource = value;
            OnAutoPropertyChanged("CdAreaDefaultImageSource");
        }
    }

    public WriteableBitmap CdAreaSelectionImageSource
    {
        get
        {
            return cdAreaSelectionImageSource;
        }
        set
        {
            if (cdAreaSelectionImageSource == value)
            {
                return;
            }
            cdAreaSelectionImageSource = value;
            OnAutoPropertyChanged("CdAreaSelectionImageSource");
        }
    }

    public WriteableBitmap CdAreaSymbolsImageSource
    {
        get
        {
            return cdAreaSymbolsImageSource;
        }
        set
        {
            if (cdAreaSymbolsImageSource == value)
            {
                return;
            }
            cdAreaSymbolsImageSource = value;
            OnAutoPropertyChanged("CdAreaSymbolsImageSource");
        }
    }

    public WriteableBitmap CdDefaultAreaBackgroundImageSource
    {
        get
        {
            return cdDefaultAreaBackgroundImageSource;
        }
        set
        {
            if (cdDefaultAreaBackgroundImageSource == value)
            {
                return;
            }
            cdDefaultAreaBackgroundImageSource = value;
            OnAutoPropertyChanged("CdDefaultAreaBackgroundImageSource");
        }
    }

    public WriteableBitmap CdDefaultAreaSymbolsImageSource
    {
        get
        {
            return cdDefaultAreaSymbolsImageSource;
        }
        set
        {
            if (cdDefaultAreaSymbolsImageSource == value)
            {
                return;
            }
            cdDefaultAreaSymbolsImageSource = value;
            OnAutoPropertyChanged("CdDefaultAreaSymbolsImageSource");
        }
    }

    public CdHeaderManagementViewModel CdHeaderManagementViewModel { get; }

    public Position<int> CurrentActionedMousePositionInFormStateCoordinates { get; set; }

    /// <summary>
    /// Nullable Equals treats null and null as equal, so a repeat of null does not notify. A change
    /// runs OnCurrentMouseControlDataKindChanged, the same hook as
    /// CurrentRasterImageControlDataKindUnderMouse, before notifying.
    /// </summary>
    public virtual RasterImageColumnDataKind? CurrentMouseColumnDataKind
    {
        get
        {
            return currentMouseColumnDataKind;
        }
        set
        {
            if (!currentMouseColumnDataKind.Equals(value))
            {
                currentMouseColumnDataKind = value;
                OnCurrentMouseControlDataKindChanged();
                OnAutoPropertyChanged("CurrentMouseColumnDataKind");
            }
        }
    }

    /// <summary>
    /// A reference comparison: a different info object with the same content still counts as a
    /// change and runs OnCurrentMouseControlDataInfoBaseChanged.
    /// </summary>
    public CdInfoBase CurrentMouseControlDataInfoBase
    {
        get
        {
            return currentMouseControlDataInfoBase;
        }
        set
        {
            if (currentMouseControlDataInfoBase == value)
            {
                return;
            }
            currentMouseControlDataInfoBase = value;
            OnCurrentMouseControlDataInfoBaseChanged();
            OnAutoPropertyChanged("CurrentMouseControlDataInfoBase");
        }
    }

    /// <summary>
    /// Runs the X hook only when the value actually differs, then notifies.
    /// </summary>
    public int CurrentMousePositionInFormStateCoordinatesX_Validated
    {
        get
        {
            return currentMousePositionInFormStateCoordinatesXValidated;
        }
        set
        {
            if (!CurrentMousePositionInFormStateCoordinatesX_Validated.Equals(value))
            {
                currentMousePositionInFormStateCoordinatesXValidated = value;
                OnCurrentMousePositionInFormStateStateCoordinatesXChanged();
                OnAutoPropertyChanged("CurrentMousePositionInFormStateCoordinatesX_Validated");
            }
        }
    }

    public int CurrentMousePositionInFormStateCoordinatesY_Validated
    {
        get
        {
            return currentMousePositionInFormStateCoordinatesYValidated;
        }
        set
        {
            if (!CurrentMousePositionInFormStateCoordinatesY_Validated.Equals(value))
            {
                currentMousePositionInFormStateCoordinatesYValidated = value;
                OnCurrentMousePositionInFormStateStateCoordinatesYChanged();
                OnAutoPropertyChanged("CurrentMousePositionInFormStateCoordinatesY_Validated");
            }
        }
    }

    /// <summary>
    /// Derived from the pair and has no setter of its own. The pair's setter raises its change
    /// notification explicitly.
    /// </summary>
    public int CurrentMousePositionInStateColumnIndex_NotValidated => CurrentMousePositionInStateRowColumnIndex_NotValidated.X;

    public int CurrentMousePositionInStateColumnIndex_Validated => CurrentMousePositionInStateRowColumnIndex_Validated.X;

    /// <summary>
    /// Each change stores the raw position, clamps it into the Validated pair, runs the
    /// state-coordinate hook and then refreshes the derived single-axis properties.
    /// </summary>
    public Position<int> CurrentMousePositionInStateRowColumnIndex_NotValidated
    {
        get
        {
            return currentMousePositionInStateRowColumnIndexNotValidated;
        }
        set
        {
            if (!currentMousePositionInStateRowColumnIndexNotValidated.Equals(value))
            {
                currentMousePositionInStateRowColumnIndexNotValidated = value;
                // Validation comes first, so the Validated pair and its hook already hold the
                // clamped position when the X hook runs and bindings refresh.
                ValidateCurrentMousePositionInStateRowColumnIndex();
                OnCurrentMousePositionInStateCoordinatesXChanged();
                // The derived column and row properties have no setters, so their notifications
                // have to be raised here or bindings would show stale values.
                base.OnPropertyChanged(() => CurrentMousePositionInStateColumnIndex_NotValidated);
                base.OnPropertyChanged(() => CurrentMousePositionInStateRowIndex_NotValidated);
                OnAutoPropertyChanged("CurrentMousePositionInStateRowColumnIndex_NotValidated");
            }
        }
    }

    /// <summary>
    /// Written mainly by ValidateCurrentMousePositionInStateRowColumnIndex. A change runs the Y
    /// hook and refreshes the derived validated column and row.
    /// </summary>
    public Position<int> CurrentMousePositionInStateRowColumnIndex_Validated
    {
        get
        {
            return currentMousePositionInStateRowColumnIndexValidated;
        }
        set
        {
            if (!currentMousePositionInStateRowColumnIndexValidated.Equals(value))
            {
                currentMousePositionInStateRowColumnIndexValidated = value;
                OnCurrentMousePositionInStateCoordinatesYChanged();
                base.OnPropertyChanged(() => CurrentMousePositionInStateColumnIndex_Validated);
                base.OnPropertyChanged(() => CurrentMousePositionInStateRowIndex_Validated);
                OnAutoPropertyChanged("CurrentMousePositionInStateRowColumnIndex_Validated");
            }
        }
    }

    public int CurrentMousePositionInStateRowIndex_NotValidated => CurrentMousePositionInStateRowColumnIndex_NotValidated.Y;

    public int CurrentMousePositionInStateRowIndex_Validated => CurrentMousePositionInStateRowColumnIndex_Validated.Y;

    /// <summary>
    /// Stores the raw virtual position and clamps it at once. When RasterImage is null the
    /// validation does nothing, so the Validated partner keeps its previous value.
    /// </summary>
    public Position<int> CurrentMousePositionInVirtualRowColumnIndex_NotValidated
    {
        get
        {
            return currentMousePositionInVirtualRowColumnIndexNotValidated;
        }
        set
        {
            if (!currentMousePositionInVirtualRowColumnIndexNotValidated.Equals(value))
            {
                currentMousePositionInVirtualRowColumnIndexNotValidated = value;
                ValidateCurrentMousePositionInVirtualRowColumnIndex();
                OnAutoPropertyChanged("CurrentMousePositionInVirtualRowColumnIndex_NotValidated");
            }
        }
    }

    public Position<int> CurrentMousePositionInVirtualRowColumnIndex_Validated
    {
        get
        {
            return currentMousePositionInVirtualRowColumnIndexValidated;
        }
        set
        {
            if (!currentMousePositionInVirtualRowColumnIndexValidated.Equals(value))
            {
                currentMousePositionInVirtualRowColumnIndexValidated = value;
                OnAutoPropertyChanged("CurrentMousePositionInVirtualRowColumnIndex_Validated");
            }
        }
    }

    public Point CurrentMousePositionInVisualHostCoordinates
    {
        get
        {
            return currentMousePositionInVisualHostCoordinates;
        }
        set
        {
            if (!currentMousePositionInVisualHostCoordinates.Equals(value))
            {
                currentMousePositionInVisualHostCoordinates = value;
                OnAutoPropertyChanged("CurrentMousePositionInVisualHostCoordinates");
            }
        }
    }

    /// <summary>
    /// Changes smaller than 0.001 are ignored: setting 10.0004 over 10.0 keeps 10.0 and raises no
    /// notification. The other double properties with this check behave the same way.
    /// </summary>
    public double CurrentMousePositionRowIndexBottom
    {
        get
        {
            return currentMousePositionRowIndexBottom;
        }
        set
        {
            if (!(Math.Abs(currentMousePositionRowIndexBottom - value) < 0.001))
            {
                currentMousePositionRowIndexBottom = value;
                OnAutoPropertyChanged("CurrentMousePositionRowIndexBottom");
            }
        }
    }

    public double CurrentMousePositionRowIndexTop
    {
        get
        {
            return currentMousePositionRowIndexTop;
        }
        set
        {
            if (!(Math.Abs(currentMousePositionRowIndexTop - value) < 0.001))
            {
                currentMousePositionRowIndexTop = value;
                OnAutoPropertyChanged("CurrentMousePositionRowIndexTop");
            }
        }
    }

    public Key16 CurrentMousePositionSingleShapeKey
    {
        get
        {
            return currentMousePositionSingleShapeKey;
        }
        set
        {
            if (!CurrentMousePositionSingleShapeKey.Equals(value))
            {
                currentMousePositionSingleShapeKey = value;
                OnCurrentMousePositionSingleShapeKeyChanged();
                OnAutoPropertyChanged("CurrentMousePositionSingleShapeKey");
            }
        }
    }

    /// <summary>
    /// Set to null by IsMouseOverCdArea when the mouse leaves the control-data area, which also
    /// runs OnCurrentMouseControlDataKindChanged.
    /// </summary>
    public virtual RasterImageControlDataKind? CurrentRasterImageControlDataKindUnderMouse
    {
        get
        {
            return currentRasterImageControlDataKindUnderMouse;
        }
        set
        {
            if (!currentRasterImageControlDataKindUnderMouse.Equals(value))
            {
                currentRasterImageControlDataKindUnderMouse = value;
                OnCurrentMouseControlDataKindChanged();
                OnAutoPropertyChanged("CurrentRasterImageControlDataKindUnderMouse");
            }
        }
    }

    public DebugOutputViewModel DebugOutputViewModel { get; }

    /// <summary>
    /// The setter always runs, even for an unchanged value. It splits the offset into a whole-cell
    /// part for the raster image and a negative sub-cell remainder for the smooth-scroll margins.
    /// </summary>
    public virtual double HorizontalOffsetNdArea
    {
        get
        {
            return horizontalOffsetNdArea;
        }
        set
        {
            horizontalOffsetNdArea = value;
            // For a positive offset, leftMargin is minus the remainder within one cell: with cell
            // width 6 and offset 20, (int)(20/6)=3, 3*6=18, so leftMargin is -2. For an offset of
            // 0 or less, leftMargin is the offset negated, so -5 gives 5.
            double leftMargin = ((horizontalOffsetNdArea <= 0.0) ? (0.0 - horizontalOffsetNdArea) : ((0.0 - (horizontalOffsetNdArea - 0.0 - (int)((horizontalOffsetNdArea - 0.0) / NdAreaCellSize.Width) * NdAreaCellSize.Width))));
            Thickness smoothScrollingOffsetForRasterImageInNdArea = SmoothScrollingOffsetForRasterImageInNdArea;
            smoothScrollingOffsetForRasterImageInNdArea.Left = leftMargin;
            SmoothScrollingOffsetForRasterImageInNdArea = smoothScrollingOffsetForRasterImageInNdArea;
            if (horizontalOffsetNdArea > 0.0)
            {
                // Offset plus the negative margin is cell-aligned: 20 + (-2) = 18, so the raster
                // image starts at a whole column and the margin supplies the remaining 2 pixels.
                RasterImage.HorizontalOffset = horizontalOffsetNdArea - 0.0 + leftMargin;
            }
            else
            {
                RasterImage.HorizontalOffset = 0.0;
            }
            // The local copy keeps the new Left but gets Top zeroed, so the bar area receives the
            // same horizontal shift with no vertical shift.
            smoothScrollingOffsetForRasterImageInNdArea.Top = 0.0;
            SmoothScrollingOffsetForRasterImageInNdBarArea = smoothScrollingOffsetForRasterImageInNdArea;
            OnAutoPropertyChanged("HorizontalOffsetNdArea");
        }
    }

    /// <summary>
    /// When set, ViewIsInitialized centers the view on this unique needle and row id instead of
    /// scrolling to the left end.
    /// </summary>
    public Position<uint>? InitializeViewCenterPositionId { get; set; }

    public bool IsAnythingSelectedInStateData
    {
        get
        {
            return isAnythingSelectedInStateData;
        }
        set
        {
            if (value != isAnythingSelectedInStateData)
            {
                isAnythingSelectedInStateData = value;
                OnAutoPropertyChanged("IsAnythingSelectedInStateData");
            }
        }
    }

    public bool IsCurrentMousePositionCloserNextThanPrevColumn
    {
        get
        {
            return isCurrentMousePositionCloserNextThanPrevColumn;
        }
        set
        {
            if (isCurrentMousePositionCloserNextThanPrevColumn != value)
            {
                isCurrentMousePositionCloserNextThanPrevColumn = value;
                OnAutoPropertyChanged("IsCurrentMousePositionCloserNextThanPrevColumn");
            }
        }
    }

    public bool IsCurrentMousePositionCloserNextThanPrevRow
    {
        get
        {
            return isCurrentMousePositionCloserNextThanPrevRow;
        }
        set
        {
            if (isCurrentMousePositionCloserNextThanPrevRow != value)
            {
                isCurrentMousePositionCloserNextThanPrevRow = value;
                OnAutoPropertyChanged("IsCurrentMousePositionCloserNextThanPrevRow");
            }
        }
    }

    /// <summary>
    /// Leaving the control-data area also clears the control-data kind under the mouse, so no stale
    /// kind remains once the mouse is elsewhere.
    /// </summary>
    public virtual bool IsMouseOverCdArea
    {
        get
        {
            return isMouseOverCdArea;
        }
        set
        {
            if (isMouseOverCdArea != value)
            {
                isMouseOverCdArea = value;
                if (!isMouseOverCdArea)
                {
                    CurrentRasterImageControlDataKindUnderMouse = null;
                }

                OnAutoPropertyChanged("IsMouseOverCdArea");
            }
        }
    }

    public bool IsMouseOverCdDefaultArea
    {
        get
        {
            return isMouseOverCdDefaultArea;
        }
        set
        {
            if (isMouseOverCdDefaultArea != value)
            {
                isMouseOverCdDefaultArea = value;
                OnAutoPropertyChanged("IsMouseOverCdDefaultArea");
            }
        }
    }

    public virtual bool IsMouseOverNdArea
    {
        get
        {
            return isMouseOverNdArea;
        }
        set
        {
            if (isMouseOverNdArea != value)
            {
                isMouseOverNdArea = value;
                OnAutoPropertyChanged("IsMouseOverNdArea");
            }
        }
    }

    public virtual bool IsMouseOverNdBarArea
    {
        get
        {
            return isMouseOverNdBarArea;
        }
        set
        {
            if (isMouseOverNdBarArea != value)
            {
                isMouseOverNdBarArea = value;
                OnAutoPropertyChanged("IsMouseOverNdBarArea");
            }
        }
    }

    public virtual bool IsMouseOverNdSearchArea
    {
        get
        {
            return isMouseOverNdSearchArea;
        }
        set
        {
            if (isMouseOverNdSearchArea != value)
            {
                isMouseOverNdSearchArea = value;
                OnAutoPropertyChanged("IsMouseOverNdSearchArea");
            }
        }
    }

    public bool IsMouseSyncCrossHairNdAreaCellRectVisible
    {
        get
        {
            return isMouseSyncCrossHairNdAreaCellRectVisible;
        }
        set
        {
            if (isMouseSyncCrossHairNdAreaCellRectVisible != value)
            {
                isMouseSyncCrossHairNdAreaCellRectVisible = value;
                OnAutoPropertyChanged("IsMouseSyncCrossHairNdAreaCellRectVisible");
            }
        }
    }

    public bool IsMouseSyncCrossHairNdAreaCursorVisible
    {
        get
        {
            return isMouseSyncCrossHairNdAreaCursorVisible;
        }
        set
        {
            if (isMouseSyncCrossHairNdAreaCursorVisible != value)
            {
                isMouseSyncCrossHairNdAreaCursorVisible = value;
                OnAutoPropertyChanged("IsMouseSyncCrossHairNdAreaCursorVisible");
            }
        }
    }

    public bool IsRasterImageBitmapMemoryExceededInAutoMode
    {
        get
        {
            return isRasterImageBitmapMemoryExceededInAutoMode;
        }
        set
        {
            if (isRasterImageBitmapMemoryExceededInAutoMode != value)
            {
                isRasterImageBitmapMemoryExceededInAutoMode = value;
                OnAutoPropertyChanged("IsRasterImageBitmapMemoryExceededInAutoMode");
            }
        }
    }

    /// <summary>
    /// Turning separators on picks a height from the current zoom, and turning them off sets the
    /// height to 0. Both paths go through RowSeparatorHeight, which recalculates the panel and cell
    /// sizes.
    /// </summary>
    public bool IsRasterImageRowSeparatorVisible
    {
        get
        {
            return isRasterImageRowSeparatorVisible;
        }
        set
        {
            if (isRasterImageRowSeparatorVisible != value)
            {
                isRasterImageRowSeparatorVisible = value;
                if (isRasterImageRowSeparatorVisible)
                {
                    SetZoomDependentRowSeparatorHeight();
                }
                else
                {
                    RowSeparatorHeight = 0;
                }

                OnAutoPropertyChanged("IsRasterImageRowSeparatorVisible");
            }
        }
    }

    public bool IsRegionLabelTextVisible
    {
        get
        {
            return isRegionLabelTextVisible;
        }
        set
        {
            if (value != isRegionLabelTextVisible)
            {
                isRegionLabelTextVisible = value;
                OnAutoPropertyChanged("IsRegionLabelTextVisible");
            }
        }
    }

    public bool IsViewInitialized { get; set; }

    /// <summary>
    /// There is no equality check, so the view can be sent a true followed by a false and see both
    /// changes. HandleBasicHotKeyActions uses this as a one-shot trigger.
    /// </summary>
    public bool IsViewKeyboardPanningRequest
    {
        get
        {
            return isViewKeyboardPanningRequest;
        }
        set
        {
            isViewKeyboardPanningRequest = value;
            OnAutoPropertyChanged("IsViewKeyboardPanningRequest");
        }
    }

    /// <summary>
    /// Like the keyboard request, every assignment notifies, even when the value is the same.
    /// </summary>
    public bool IsViewMousePanningAbortRequest
    {
        get
        {
            return isViewMousePanningAbortRequest;
        }
        set
        {
            isViewMousePanningAbortRequest = value;
            OnAutoPropertyChanged("IsViewMousePanningAbortRequest");
        }
    }

    public virtual Rect MouseHoverCellRectCdArea
    {
        get
        {
            return mouseHoverCdAreaCellRect;
        }
        set
        {
            if (!(mouseHoverCdAreaCellRect == value))
            {
                mouseHoverCdAreaCellRect = value;
                OnAutoPropertyChanged("MouseHoverCellRectCdArea");
            }
        }
    }

    public virtual Rect MouseHoverCellRectNdArea
    {
        get
        {
            return mouseHoverNdAreaCellRect;
        }
        set
        {
            if (!(mouseHoverNdAreaCellRect == value))
            {
                mouseHoverNdAreaCellRect = value;
                OnAutoPropertyChanged("MouseHoverCellRectNdArea");
            }
        }
    }

    public virtual Rect MouseHoverCellRectNdBarArea
    {
        get
        {
            return mouseHoverCellRectNdBarArea;
        }
        set
        {
            if (!(mouseHoverCellRectNdBarArea == value))
            {
                mouseHoverCellRectNdBarArea = value;
                OnAutoPropertyChanged("MouseHoverCellRectNdBarArea");
            }
        }
    }

    public virtual Rect MouseHoverCellRectNdSearchArea
    {
        get
        {
            return mouseHoverNdSearchAreaCellRect;
        }
        set
        {
            if (!(mouseHoverNdSearchAreaCellRect == value))
            {
                mouseHoverNdSearchAreaCellRect = value;
                OnAutoPropertyChanged("MouseHoverCellRectNdSearchArea");
            }
        }
    }

    public virtual double MousePosRelativeToViewportNdAreaX
    {
        get
        {
            return mousePosRelativeToViewportNdAreaX;
        }
        set
        {
            if (!(Math.Abs(mousePosRelativeToViewportNdAreaX - value) < 0.001))
            {
                mousePosRelativeToViewportNdAreaX = value;
                OnAutoPropertyChanged("MousePosRelativeToViewportNdAreaX");
            }
        }
    }

    public virtual double MousePosRelativeToViewportNdAreaY
    {
        get
        {
            return mousePosRelativeToViewportNdAreaY;
        }
        set
        {
            if (!(Math.Abs(mousePosRelativeToViewportNdAreaY - value) < 0.001))
            {
                mousePosRelativeToViewportNdAreaY = value;
                OnAutoPropertyChanged("MousePosRelativeToViewportNdAreaY");
            }
        }
    }

    public virtual double MousePosRelativeToViewportSyncCrossHairNdAreaX
    {
        get
        {
            return mousePosRelativeToViewportSyncCrossHairNdAreaX;
        }
        set
        {
            if (!(Math.Abs(mousePosRelativeToViewportSyncCrossHairNdAreaX - value) < 0.001))
            {
                mousePosRelativeToViewportSyncCrossHairNdAreaX = value;
                OnAutoPropertyChanged("MousePosRelativeToViewportSyncCrossHairNdAreaX");
            }
        }
    }

    public virtual double MousePosRelativeToViewportSyncCrossHairNdAreaY
    {
        get
        {
            return mousePosRelativeToViewportSyncCrossHairNdAreaY;
        }
        set
        {
            if (!(Math.Abs(mousePosRelativeToViewportSyncCrossHairNdAreaY - value) < 0.001))
            {
                mousePosRelativeToViewportSyncCrossHairNdAreaY = value;
                OnAutoPropertyChanged("MousePosRelativeToViewportSyncCrossHairNdAreaY");
            }
        }
    }

    public virtual Rect MouseSyncCrossHairNdAreaCellRect
    {
        get
        {
            return mouseSyncCrossHairNdAreaCellRect;
        }
        set
        {
            if (!(mouseSyncCrossHairNdAreaCellRect == value))
            {
                mouseSyncCrossHairNdAreaCellRect = value;
                // A default Rect, with all fields zero, counts as no cell, so assigning it hides
                // the crosshair cell rectangle and any other Rect shows it.
                IsMouseSyncCrossHairNdAreaCellRectVisible = mouseSyncCrossHairNdAreaCellRect != default(Rect);
                OnAutoPropertyChanged("MouseSyncCrossHairNdAreaCellRect");
            }
        }
    }

    public double MouseX
    {
        get
        {
            return mouseX;
        }
        set
        {
            if (!(Math.Abs(mouseX - value) < 0.001))
            {
                mouseX = value;
                OnAutoPropertyChanged("MouseX");
            }
        }
    }

    public double MouseY
    {
        get
        {
            return mouseY;
        }
        set
        {
            if (!(Math.Abs(mouseY - value) < 0.0))
            {
                mouseY = value;
                OnAutoPropertyChanged("MouseY");
            }
        }
    }

    public WriteableBitmap NdAreaAllocationImageSource
    {
        get
        {
            return ndAreaAllocationImageSource;
        }
        set
        {
            if (ndAreaAllocationImageSource == value)
            {
                return;
            }
            ndAreaAllocationImageSource = value;
            OnAutoPropertyChanged("NdAreaAllocationImageSource");
        }
    }

    public WriteableBitmap NdAreaBackgroundImageSource
    {
        get
        {
            return ndAreaBackgroundImageSource;
        }
        set
        {
            if (ndAreaBackgroundImageSource == value)
            {
                return;
            }
            ndAreaBackgroundImageSource = value;
            OnAutoPropertyChanged("NdAreaBackgroundImageSource");
        }
    }

    /// <summary>
    /// Used as a divisor in the offset setters and as a multiplier in the scroll requests.
    /// RecalculateNdAreaCellSize sets it to a zero size when the raster image is not in the
    /// BitmapNdAreaOk situation.
    /// </summary>
    public Size NdAreaCellSize
    {
        get
        {
            return ndAreaCellSize;
        }
        set
        {
            if (!(ndAreaCellSize == value))
            {
                ndAreaCellSize = value;
                OnAutoPropertyChanged("NdAreaCellSize");
            }
        }
    }

    public WriteableBitmap NdAreaFormOutsideImageSource
    {
        get
        {
            return ndAreaFormOutsideImageSource;
        }
        set
        {
            if (ndAreaFormOutsideImageSource == value)
            {
                return;
            }
            ndAreaFormOutsideImageSource = value;
            OnAutoPropertyChanged("NdAreaFormOutsideImageSource");
        }
    }

    public WriteableBitmap NdAreaFormSymbolsImageSource
    {
        get
        {
            return ndAreaFormSymbolsImageSource;
        }
        set
        {
            if (ndAreaFormSymbolsImageSource == value)
            {
                return;
            }
            ndAreaFormSymbolsImageSource = value;
            OnAutoPropertyChanged("NdAreaFormSymbolsImageSource");
        }
    }

    public WriteableBitmap NdAreaRasterFormSymbolsImageSource
    {
        get
        {
            return ndAreaRasterFormSymbolsImageSource;
        }
        set
        {
            if (ndAreaRasterFormSymbolsImageSource == value)
            {
                return;
            }
            ndAreaRasterFormSymbolsImageSource = value;
            OnAutoPropertyChanged("NdAreaRasterFormSymbolsImageSource");
        }
    }

    public WriteableBitmap NdAreaSelectionImageSource
    {
        get
        {
            return ndAreaSelectionImageSource;
        }
        set
        {
            if (ndAreaSelectionImageSource == value)
            {
                return;
            }
            ndAreaSelectionImageSource = value;
            OnAutoPropertyChanged("NdAreaSelectionImageSource");
        }
    }

    public WriteableBitmap NdAreaSymbolsImageSource
    {
        get
        {
            return ndAreaSymbolsImageSource;
        }
        set
        {
            if (ndAreaSymbolsImageSource == value)
            {
                return;
            }
            ndAreaSymbolsImageSource = value;
            OnAutoPropertyChanged("NdAreaSymbolsImageSource");
        }
    }

    public WriteableBitmap NdAreaSystemModificationBitmap
    {
        get
        {
            return ndAreaSystemModificationBitmap;
        }
        set
        {
            if (ndAreaSystemModificationBitmap == value)
            {
                return;
            }
            ndAreaSystemModificationBitmap = value;
            OnAutoPropertyChanged("NdAreaSystemModificationBitmap");
        }
    }

    public WriteableBitmap NdAreaYcMovementImageSource
    {
        get
        {
            return ndAreaYcMovementImageSource;
        }
        set
        {
            if (ndAreaYcMovementImageSource == value)
            {
                return;
            }
            ndAreaYcMovementImageSource = value;
            OnAutoPropertyChanged("NdAreaYcMovementImageSource");
        }
    }

    public WriteableBitmap NdBarAreaBackgroundImageSource
    {
        get
        {
            return ndBarAreaBackgroundImageSource;
        }
        set
        {
            if (ndBarAreaBackgroundImageSource == value)
            {
                return;
            }
            ndBarAreaBackgroundImageSource = value;
            OnAutoPropertyChanged("NdBarAreaBackgroundImageSource");
        }
    }

    public WriteableBitmap NdBarAreaSelectionImageSource
    {
        get
        {
            return ndAreaBarSelectionImageSource;
        }
        set
        {
            if (ndAreaBarSelectionImageSource == value)
            {
                return;
            }
            ndAreaBarSelectionImageSource = value;
            OnAutoPropertyChanged("NdBarAreaSelectionImageSource");
        }
    }

    public WriteableBitmap NdBarAreaSymbolsImageSource
    {
        get
        {
            return ndBarAreaSymbolsImageSource;
        }
        set
        {
            if (ndBarAreaSymbolsImageSource == value)
            {
                return;
            }
            ndBarAreaSymbolsImageSource = value;
            OnAutoPropertyChanged("NdBarAreaSymbolsImageSource");
        }
    }

    /// <summary>
    /// The same filter as RasterImageStateFilter. It is null when there is no raster image.
    /// </summary>
    public IStateFilter NdExecutionAreaFilter => RasterImage?.Filter;

    /// <summary>
    /// The getter reads the needle count, or 0 without state. The setter stores nothing: assigning
    /// any value only raises a notification so bindings read the count again.
    /// </summary>
    public int NoOfColumns
    {
        get
        {
            return StateData?.NrOfNeedles ?? 0;
        }
        set
        {
            OnAutoPropertyChanged("NoOfColumns");
        }
    }

    /// <summary>
    /// The getter reads the row count, or 0 without state. As with NoOfColumns, assigning only
    /// notifies.
    /// </summary>
    public int NoOfRows
    {
        get
        {
            return StateData?.NrOfRows ?? 0;
        }
        set
        {
            OnAutoPropertyChanged("NoOfRows");
        }
    }

    public IPatternProjectData PatternProjectData
    {
        get
        {
            return patternProjectData;
        }
        private set
        {
            if (patternProjectData != value)
            {
                patternProjectData = value;
                OnAutoPropertyChanged("PatternProjectData");
            }
        }
    }

    public IPatternProjectDataViewModel PatternProjectDataViewModel { get; private set; }

    /// <summary>
    /// Width is the needle count and height is the row count, for example 200 needles and 500 rows
    /// give (200, 500). Without state it is the zero size.
    /// </summary>
    public Size PatternSize
    {
        get
        {
            if (StateData != null)
            {
                return new Size(StateData.NrOfNeedles, StateData.NrOfRows);
            }
            return default(Size);
        }
    }

    /// <summary>
    /// Null before construction finishes and again after CleanupRasterImage, so members used after
    /// cleanup must check it.
    /// </summary>
    [JetBrains.Annotations.CanBeNull]
    public IRasterImage RasterImage { get; protected set; }

    public int RasterImageHorizontalStateOffset => RasterImage?.HorizontalStateOffset ?? 0;

    /// <summary>
    /// The setter also notifies RasterImageHorizontalStateOffset, because that read-only value
    /// comes from the raster image and changes together with this margin.
    /// </summary>
    public Thickness RasterImageHorizontalStateOffsetMargin
    {
        get
        {
            return rasterImageHorizontalStateOffsetMargin;
        }
        set
        {
            if (!(rasterImageHorizontalStateOffsetMargin == value))
            {
                rasterImageHorizontalStateOffsetMargin = value;
                OnAutoPropertyChanged("RasterImageHorizontalStateOffsetMargin");
                base.OnPropertyChanged(() => RasterImageHorizontalStateOffset);
            }
        }
    }

    public uint RasterImageMemorySizeAllBitmaps => RasterImage?.MemorySizeAllBitmaps ?? 0;

    public uint RasterImageMemorySizeSingleBitmap => RasterImage?.MemorySizeSingleBitmap ?? 0;

    /// <summary>
    /// The getter returns 0 without a raster image. The setter has no equality check, so each
    /// assignment recalculates the panel sizes, then the cell size, then runs the hook and
    /// notifies.
    /// </summary>
    public int RowSeparatorHeight
    {
        get
        {
            if (RasterImage == null)
            {
                return 0;
            }

            return RasterImage.RearBars.SolidColor.Height;
        }
        set
        {
            IRasterImage rasterImage = RasterImage;
            if (rasterImage != null)
            {
                rasterImage.RearBars.SolidColor.Height = value;
            }

            RecalculateVirtualPanelSizes();
            RecalculateNdAreaCellSize();
            RowSeparatorHeight_HasChanged();
            OnAutoPropertyChanged("RowSeparatorHeight");
        }
    }

    /// <summary>
    /// Consumed by the view as a target scroll offset. Because every assignment notifies, the same
    /// target can be requested again.
    /// </summary>
    public double ScrollToHorizontalOffsetRequest
    {
        get
        {
            return scrollToHorizontalOffsetRequest;
        }
        set
        {
            scrollToHorizontalOffsetRequest = value;
            OnAutoPropertyChanged("ScrollToHorizontalOffsetRequest");
        }
    }

    public double ScrollToVerticalOffsetRequest
    {
        get
        {
            return scrollToVerticalOffsetRequest;
        }
        set
        {
            scrollToVerticalOffsetRequest = value;
            OnAutoPropertyChanged("ScrollToVerticalOffsetRequest");
        }
    }

    /// <summary>
    /// Switches the rear-bar row coloring to control-data mode and selects the given kind.
    /// BeginInit and EndInit batch both assignments into one update of the raster image.
    /// </summary>
    public RasterImageControlDataKind SelectedRasterBarRowColorKind
    {
        get
        {
            return selectedRasterBarRowColorKind;
        }
        set
        {
            if (selectedRasterBarRowColorKind != value)
            {
                selectedRasterBarRowColorKind = value;
                IRasterImage rasterImage = RasterImage;
                if (rasterImage != null)
                {
                    rasterImage.BeginInit();
                    rasterImage.RearBars.RowColor.Kind = RowColorKind.ControlData;
                    rasterImage.RearBars.RowColor.ControlDataKind = value;
                    rasterImage.EndInit();
                }

                OnAutoPropertyChanged("SelectedRasterBarRowColorKind");
            }
        }
    }

    /// <summary>
    /// Left and Top are zero or negative sub-cell shifts written by the offset setters, and the
    /// view moves the execution-area bitmap by them.
    /// </summary>
    public Thickness SmoothScrollingOffsetForRasterImageInNdArea
    {
        get
        {
            return smoothScrollingOffsetForRasterImageInNdArea;
        }
        set
        {
            if (!(smoothScrollingOffsetForRasterImageInNdArea == value))
            {
                smoothScrollingOffsetForRasterImageInNdArea = value;
                OnAutoPropertyChanged("SmoothScrollingOffsetForRasterImageInNdArea");
            }
        }
    }

    public Thickness SmoothScrollingOffsetForRasterImageInNdBarArea
    {
        get
        {
            return smoothScrollingOffsetForRasterImageInNdBarArea;
        }
        set
        {
            if (!(smoothScrollingOffsetForRasterImageInNdBarArea == value))
            {
                smoothScrollingOffsetForRasterImageInNdBarArea = value;
                OnAutoPropertyChanged("SmoothScrollingOffsetForRasterImageInNdBarArea");
            }
        }
    }

    public IStateBaseViewModel StateDataBaseViewModel { get; }

    public string ToolTipText
    {
        get
        {
            return toolTipText;
        }
        set
        {
            if (!(toolTipText == value))
            {
                toolTipText = value;
                OnAutoPropertyChanged("ToolTipText");
            }
        }
    }

    /// <summary>
    /// Works like the horizontal offset except that the raster image receives the full, unaligned
    /// offset. Only the margin Top carries the sub-cell remainder.
    /// </summary>
    public virtual double VerticalOffsetNdArea
    {
        get
        {
            return verticalOffsetNdArea;
        }
        set
        {
            if (!(Math.Abs(verticalOffsetNdArea - value) < 0.001))
            {
                verticalOffsetNdArea = value;
                // With cell height 6 and offset 20: (int)(20/6)=3, 3*6=18, so the remainder is 2
                // and Top becomes -2. A zero cell height makes this division by zero.
                double subCellRemainder = VerticalOffsetNdArea - (int)(VerticalOffsetNdArea / NdAreaCellSize.Height) * NdAreaCellSize.Height;
                Thickness smoothScrollingOffsetForRasterImageInNdArea = SmoothScrollingOffsetForRasterImageInNdArea;
                smoothScrollingOffsetForRasterImageInNdArea.Top = 0.0 - subCellRemainder;
                SmoothScrollingOffsetForRasterImageInNdArea = smoothScrollingOffsetForRasterImageInNdArea;
                IRasterImage rasterImage = RasterImage;
                if (rasterImage != null)
                {
                    rasterImage.VerticalOffset = value;
                }

                OnAutoPropertyChanged("VerticalOffsetNdArea");
            }
        }
    }

    public double ViewportHeightCdAndNdArea
    {
        get
        {
            return viewPortHeightCdAndNdArea;
        }
        set
        {
            if (!(Math.Abs(viewPortHeightCdAndNdArea - value) < 0.001))
            {
                viewPortHeightCdAndNdArea = value;
                OnAutoPropertyChanged("ViewportHeightCdAndNdArea");
            }
        }
    }

    /// <summary>
    /// The raster image height only grows: with a raster height of 300, a viewport of 250 leaves it
    /// at 300 and a viewport of 400 raises it to 400.
    /// </summary>
    public virtual double ViewportHeightNdArea
    {
        get
        {
            return viewportHeightNdArea;
        }
        set
        {
            if (!(Math.Abs(viewportHeightNdArea - value) < 0.001))
            {
                viewportHeightNdArea = value;
                IRasterImage rasterImage = RasterImage;
                if (rasterImage != null && value > rasterImage.Height)
                {
                    rasterImage.Height = value;
                }

                OnAutoPropertyChanged("ViewportHeightNdArea");
            }
        }
    }

    /// <summary>
    /// Grows the raster image width the same way as the height. Any change in the double value at
    /// all counts as a change here.
    /// </summary>
    public virtual double ViewportWidthNdArea
    {
        get
        {
            return viewportWidthNdArea;
        }
        set
        {
            if (!(Math.Abs(viewportWidthNdArea - value) < double.Epsilon))
            {
                viewportWidthNdArea = value;
                IRasterImage rasterImage = RasterImage;
                if (rasterImage != null && value > rasterImage.Width)
                {
                    rasterImage.Width = value;
                }

                OnAutoPropertyChanged("ViewportWidthNdArea");
            }
        }
    }

    /// <summary>
    /// The control-data panel is as wide as the control-data background bitmap and as tall as the
    /// execution-area panel, so the two scroll in step vertically.
    /// </summary>
    public Size VirtualPanelSizeOfCdExecutionArea
    {
        get
        {
            return virtualPanelSizeOfCdExecutionArea;
        }
        set
        {
            if (!(value == virtualPanelSizeOfCdExecutionArea))
            {
                virtualPanelSizeOfCdExecutionArea = value;
                OnAutoPropertyChanged("VirtualPanelSizeOfCdExecutionArea");
            }
        }
    }

    public Size VirtualPanelSizeOfNdBarArea
    {
        get
        {
            return virtualPanelSizeOfNdBarArea;
        }
        set
        {
            if (!(value == virtualPanelSizeOfNdBarArea))
            {
                virtualPanelSizeOfNdBarArea = value;
                OnAutoPropertyChanged("VirtualPanelSizeOfNdBarArea");
            }
        }
    }

    public Size VirtualPanelSizeOfNdExecutionArea
    {
        get
        {
            return virtualPanelSizeOfNdExecutionArea;
        }
        set
        {
            if (!(value == virtualPanelSizeOfNdExecutionArea))
            {
                virtualPanelSizeOfNdExecutionArea = value;
                OnAutoPropertyChanged("VirtualPanelSizeOfNdExecutionArea");
            }
        }
    }

    /// <summary>
    /// Written by UpdateVisibleRows. It holds the filtered rows when a row filter applies,
    /// otherwise all rows of the state, and never null once it has been written.
    /// </summary>
    internal IReadOnlyList<IRowData> VisibleRowsInExecutionArea { get; set; }

    public IVmfRasterViewBaseOptionsViewModel VmfRasterViewOptionsBaseViewModel { get; }

    public Point ZoomToggleScrollViewerOffset
    {
        get
        {
            return zoomToggleScrollViewerOffset;
        }
        set
        {
            if (!(zoomToggleScrollViewerOffset == value))
            {
                zoomToggleScrollViewerOffset = value;
                OnAutoPropertyChanged("ZoomToggleScrollViewerOffset");
            }
        }
    }

    /// <summary>
    /// The pipeline is: ignore tiny changes, clamp to 1..100, handle the band between 1 and 2,
    /// round, snap to a zoom the raster image supports, then resize the bars and panels, notify,
    /// and persist the zoom once the view is initialized.
    /// </summary>
    public double ZoomValue
    {
        get
        {
            return zoomValue;
        }
        set
        {
            // A new value within 0.1 of the current zoom is ignored, so toggle mode and the
            // separator height stay as they are.
            if (Math.Abs(zoomValue - value) < 0.1)
            {
                return;
            }

            // The direction is taken from the raw request before clamping, so a request of 150 at
            // zoom 100 still counts as zooming up.
            bool zoomUp = value > zoomValue;
            if (value > 100.0)
            {
                value = 100.0;
            }

            if (value < 1.0)
            {
                value = 1.0;
            }

            // Values strictly between 1 and 2 jump to a whole step: coming from about 2 they go to
            // 1, from anywhere else to 2. So 1.5 at zoom 2 gives 1, and 1.5 at zoom 1 gives 2.
            if (value > 1.0 && value < 2.0)
            {
                if (Math.Abs(zoomValue - 2.0) < 0.1)
                {
                    value = 1.0;
                }
                else
                {
                    value = 2.0;
                }
            }

            // Halves round away from zero, so 4.5 becomes 5 and 3.4 becomes 3.
            value = Math.Round(value, MidpointRounding.AwayFromZero);
            // Stores the previous zoom before the field changes, so ZoomValuePrev is the last
            // accepted zoom and not the raw request.
            ZoomValuePrev = ZoomValue;
            zoomValue = value;
            // Walks the value to the nearest supported zoom in the zoom direction and stores the
            // value the raster image accepts back into zoomValue.
            SynchronizeZoomValueWithSupportedZoomValuesOfRasterImage(ref zoomValue, zoomUp);
            if (IsRasterImageRowSeparatorVisible)
            {
                SetZoomDependentRowSeparatorHeight();
            }

            if (VmfRasterViewOptionsBaseViewModel != null && VmfRasterViewOptionsBaseViewModel.ShowSecondStitchLength)
            {
                IRasterImage rasterImage = RasterImage;
                if (rasterImage != null)
                {
                    // Each second-stitch-length bar is half the zoom, using integer division: zoom
                    // 7 gives 3 and zoom 6 gives 3.
                    rasterImage.FrontBars.SecondStitchLength.Height = (int)zoomValue / 2;
                    rasterImage.RearBars.SecondStitchLength.Height = (int)zoomValue / 2;
                }
            }

            // Panel sizes come before the cell size, and ZoomValueHasChanged runs after both
            // because its margin uses the new cell width.
            RecalculateVirtualPanelSizes();
            RecalculateNdAreaCellSize();
            ZoomValueHasChanged(zoomValue);
            // IsViewInitialized keeps the constructor's initial zoom from being written back into
            // the options it was read from.
            if (VmfRasterViewOptionsBaseViewModel != null && IsViewInitialized)
            {
                VmfRasterViewOptionsBaseViewModel.Zoom = ZoomValue;
            }

            // Any effective zoom change leaves toggle mode. The toggle hotkey therefore sets the
            // mode flag only after it has assigned ZoomValue.
            ZoomTogglingHelper.IsInZoomToggleMode = false;
            OnAutoPropertyChanged("ZoomValue");
        }
    }

    public double ZoomValuePrev
    {
        get
        {
            return zoomValuePrev;
        }
        set
        {
            zoomValuePrev = value;
            OnAutoPropertyChanged("ZoomValuePrev");
        }
    }

    public string ErrorMessage
    {
        get
        {
            return errorMessage;
        }
        set
        {
            if (!(errorMessage == value))
            {
                errorMessage = value;
                OnAutoPropertyChanged("ErrorMessage");
            }
        }
    }

    public IStateFilter RasterImageStateFilter => RasterImage?.Filter;

    /// <summary>
    /// The setter ignores the same instance. Otherwise it runs the preview hook, moves the
    /// PropertyChanged subscription from the old state to the new one, copies the selection flag,
    /// hands the state on and refreshes the derived properties.
    /// </summary>
    public IStateDataBase StateData
    {
        get
        {
            return stateData;
        }
        set
        {
            if (stateData == value)
            {
                return;
            }

            // Runs while the old state is still in place, so derived classes can read it before it
            // is replaced.
            StateDataProperty_HasChangedPreview();
            if (stateData != null)
            {
                // Unsubscribing keeps a replaced state from calling back into this view model.
                stateData.PropertyChanged -= StateDataOnPropertyChanged;
            }

            stateData = value;
            if (StateData != null)
            {
                StateData.PropertyChanged += StateDataOnPropertyChanged;
                IsAnythingSelectedInStateData = StateData.IsSelected;
            }

            StateDataProperty_HasChanged(StateData);
            OnAutoPropertyChanged("StateData");
            // These properties depend on the state or on the raster image it feeds, so they are
            // refreshed explicitly after the state has been passed to the raster image.
            base.OnPropertyChanged(() => ZoomValue);
            base.OnPropertyChanged(() => PatternSize);
            base.OnPropertyChanged(() => VirtualPanelSizeOfNdExecutionArea);
            base.OnPropertyChanged(() => RasterImageMemorySizeAllBitmaps);
            base.OnPropertyChanged(() => RasterImageMemorySizeSingleBitmap);
        }
    }

    /// <summary>
    /// Takes state indexes, X as needle and Y as row. Negative indexes and positions that the
    /// raster image cannot map are ignored.
    /// </summary>
    public void CenterView(Position<int> needlePositionIndex)
    {
        ScrollToNeedlePositionIndex(needlePositionIndex);
    }

    /// <summary>
    /// Issues independent horizontal and vertical requests that center the given virtual cell in
    /// the viewport.
    /// </summary>
    public void ScrollToVirtualNeedlePositionIndexRequest(Position<int> virtualNeedlePositionIndex)
    {
        ScrollToHorizontalPositionRequest(virtualNeedlePositionIndex.X);
        ScrollToVerticalPositionRequest(virtualNeedlePositionIndex.Y);
    }

    /// <summary>
    /// Returns null when there is no raster image, as well as when the raster image cannot map the
    /// indexes.
    /// </summary>
    Position<int>? IEvidenceMessageHostBase.GetVirtualPositionByStateIndexes(int stateColIndex, int stateRowIndex)
    {
        return RasterImage?.GetVirtualPositionByStateIndexes(stateColIndex, stateRowIndex);
    }

    Position<int>? IEvidenceMessageHostBase.GetVirtualPositionByUniqueStatePosition(Position<uint> uidPosition)
    {
        return RasterImage?.GetVirtualPositionByUniqueStatePosition(uidPosition);
    }

    /// <summary>
    /// Converts the centered state indexes into column and row ids. Without state it returns the
    /// default position, and with a null raster image the index lookup falls back to (0,0).
    /// </summary>
    public Position<uint> GetCenteredVisibleStateDataPositionId()
    {
        if (StateData == null)
        {
            return default(Position<uint>);
        }

        Position<int> centeredVisibleStateDataPositionIndex = GetCenteredVisibleStateDataPositionIndex();
        return new Position<uint>(StateData.GetColumnByIndex(centeredVisibleStateDataPositionIndex.X).ColumnId, StateData.GetRowByIndex(centeredVisibleStateDataPositionIndex.Y).RowId);
    }

    /// <summary>
    /// Asks the raster image which state cell lies at the viewport center. Negative results, for
    /// example when the center falls outside the pattern, are clamped to 0.
    /// </summary>
    public Position<int> GetCenteredVisibleStateDataPositionIndex()
    {
        IRasterImage rasterImage = RasterImage;
        if (rasterImage == null)
        {
            return default(Position<int>);
        }

        (int, int, Key16, int, int) tuple = rasterImage.GetNdAreaStateInfoAtMousePosition((int)ViewportWidthNdArea / 2, (int)viewportHeightNdArea / 2);
        var (val, val2, _, _, _) = tuple;
        if (val < 0)
        {
            val = 0;
        }

        if (val2 < 0)
        {
            val2 = 0;
        }

        return new Position<int>(val, val2);
    }

    /// <summary>
    /// Changes only the first header item with the given kind. When no item matches, nothing
    /// happens.
    /// </summary>
    public void SetVisibilityOfRasterImageControlDataKind(RasterImageControlDataKind rasterImageControlDataKind, bool isVisible = true)
    {
        CdHeaderItemViewModel cdHeaderItemViewModel = CdHeaderManagementViewModel.CdHeaderItemViewModels.FirstOrDefault((CdHeaderItemViewModel d) => d.RasterImageControlDataKind.Equals(rasterImageControlDataKind));
        if (cdHeaderItemViewModel != null)
        {
            cdHeaderItemViewModel.IsVisible = isVisible;
        }
    }

    /// <summary>
    /// The base class gets the key first. Only when it declines are the basic zoom, width and
    /// panning actions tried. The action is looked up before either is tried.
    /// </summary>
    public override bool HandleHotKey(KeyEventArgs e)
    {
        HotkeyActions hotKeyAction = HotkeyConfiguration.GetHotKeyAction(this, e);
        if (base.HandleHotKey(e))
        {
            return true;
        }

        if (HandleBasicHotKeyActions(e, hotKeyAction))
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Passes the index straight to the horizontal request with no state-to-virtual mapping, so it
    /// behaves as a virtual column. Negative indexes are ignored.
    /// </summary>
    public virtual void CenterColumnIndexInView(int columnPositionIndex)
    {
        if (columnPositionIndex >= 0)
        {
            ScrollToHorizontalPositionRequest(columnPositionIndex);
        }
    }

    /// <summary>
    /// Looks up the row by its unique id and centers only vertically. Column 0 is used just to get
    /// the row's virtual Y. StateData must be set, and an unknown id does nothing.
    /// </summary>
    public void CenterRowIdInView(uint rowId)
    {
        IRowData rowByUid = StateData.GetRowByUid(rowId);
        if (rowByUid == null)
        {
            return;
        }

        if (rowByUid.RowIndex >= 0 && RasterImage != null)
        {
            Position<int>? virtualPositionByStateIndexes = RasterImage.GetVirtualPositionByStateIndexes(0, rowByUid.RowIndex);
            if (virtualPositionByStateIndexes.HasValue)
            {
                ScrollToVerticalPositionRequest(virtualPositionByStateIndexes.Value.Y);
            }
        }
    }

    public void CenterRowIndexInView(int rowIndex)
    {
        if (rowIndex >= 0 && RasterImage != null)
        {
            Position<int>? virtualPositionByStateIndexes = RasterImage.GetVirtualPositionByStateIndexes(0, rowIndex);
            if (virtualPositionByStateIndexes.HasValue)
            {
                ScrollToVerticalPositionRequest(virtualPositionByStateIndexes.Value.Y);
            }
        }
    }

    /// <summary>
    /// Looks up the row by its unique id and centers on the needle in that row. An unknown row id
    /// does nothing, and a negative needle is ignored later.
    /// </summary>
    public virtual void CenterView(uint rowId, int needlePosition)
    {
        IRowData rowByUid = StateData.GetRowByUid(rowId);
        if (rowByUid != null)
        {
            ScrollToNeedlePositionIndex(new Position<int>(needlePosition, rowByUid.RowIndex));
        }
    }

    /// <summary>
    /// The order is header view model, debug output, raster image and then state data. The raster
    /// image is disposed before the state subscription is removed.
    /// </summary>
    public override void Cleanup()
    {
        if (isCleanupCalledTwiceDebugCheck)
        {
            return;
        }

        isCleanupCalledTwiceDebugCheck = true;
        CdHeaderManagementViewModel.Cleanup();
        DebugOutputViewModel.Cleanup();
        CleanupRasterImage();
        CleanupStateData();
        base.Cleanup();
    }

    public void ClearErrorMessage()
    {
        ErrorMessage = string.Empty;
    }

    /// <summary>
    /// The projection is deferred, so the result reflects the header items present when it is
    /// enumerated, not when it is called.
    /// </summary>
    public IEnumerable<ControlDataKind> GetSupportedControlDataKinds()
    {
        return CdHeaderManagementViewModel.CdHeaderItemViewModels.Select((CdHeaderItemViewModel d) => ControlDataKindHelper.ToControlDataKind(d.RasterImageControlDataKind));
    }

    /// <summary>
    /// Returns true and marks the key handled for the zoom and panning actions. The width rotations
    /// return true without setting e.Handled, and other actions return false.
    /// </summary>
    public bool HandleBasicHotKeyActions(KeyEventArgs e, HotkeyActions action)
    {
        switch (action)
        {
            case HotkeyActions.ToggleSelectionToLeft:
                _ = CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
                // Zooms in to the next supported zoom after the current whole-number zoom. The
                // ZoomValue setter then clamps and snaps the result.
                ZoomValue = ZoomValueHelper.GetNextSupportedZoomValue((int)ZoomValue, zoomIn: true);
                e.Handled = true;
                return true;
            case HotkeyActions.ToggleSelectionToRight:
                _ = CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
                // Zooms out to the next lower supported zoom.
                ZoomValue = ZoomValueHelper.GetNextSupportedZoomValue((int)ZoomValue, zoomIn: false);
                e.Handled = true;
                return true;
            case HotkeyActions.ToggleSelectionLeftRight:
                // The first press stores the zoom and offset and then fits the pattern into the
                // window. The next press restores both and clears the helper.
                if (ZoomTogglingHelper.IsInZoomToggleMode)
                {
                    ZoomValue = ZoomTogglingHelper.LastZoomValue;
                    ZoomToggleScrollViewerOffset = ZoomTogglingHelper.ZoomToggleScrollViewerOffset;
                    ZoomTogglingHelper.ResetToggle();
                }
                else
                {
                    ZoomTogglingHelper.LastZoomValue = ZoomValue;
                    ZoomTogglingHelper.ZoomToggleScrollViewerOffset = new Point(HorizontalOffsetNdArea, VerticalOffsetNdArea);
                    ZoomValue = GetFitIntoWindowZoomValue(new Size(ViewportWidthNdArea, ViewportHeightNdArea));
                    // This is set after the ZoomValue assignment because the ZoomValue setter
                    // clears the flag. If the fit zoom equals the current zoom, the setter returns
                    // early and the flag is still set.
                    ZoomTogglingHelper.IsInZoomToggleMode = true;
                }

                e.Handled = true;
                return true;
            case HotkeyActions.RotateRowColorCdToRight:
                {
                    // Steps the control-data column width down one size: Large, Small, Tiny,
                    // Micro, then Disabled. Disabled stays as it is.
                    IRasterImage rasterImage3 = RasterImage;
                    if (rasterImage3 != null)
                    {
                        switch (rasterImage3.ControlDataVisualFixedWidth)
                        {
                            case ControlDataVisualFixedWidthKind.Large:
                                rasterImage3.ControlDataVisualFixedWidth = ControlDataVisualFixedWidthKind.Small;
                                break;
                            case ControlDataVisualFixedWidthKind.Small:
                                rasterImage3.ControlDataVisualFixedWidth = ControlDataVisualFixedWidthKind.Tiny;
                                break;
                            case ControlDataVisualFixedWidthKind.Tiny:
                                rasterImage3.ControlDataVisualFixedWidth = ControlDataVisualFixedWidthKind.Micro;
                                break;
                            case ControlDataVisualFixedWidthKind.Micro:
                                rasterImage3.ControlDataVisualFixedWidth = ControlDataVisualFixedWidthKind.Disabled;
                                break;
                        }
                    }

                    // The header icons are refreshed even when there is no raster image, so their
                    // visibility follows the current width setting.
                    CdHeaderManagementViewModel.RefreshControlDataHeaderIconsVisibility();
                    return true;
                }
            case HotkeyActions.RotateRowColorCdToLeft:
                {
                    // Steps the width back up: Disabled, Micro, Tiny, Small, then Large. Large
                    // stays as it is.
                    IRasterImage rasterImage2 = RasterImage;
                    if (rasterImage2 != null)
                    {
                        switch (rasterImage2.ControlDataVisualFixedWidth)
                        {
                            case ControlDataVisualFixedWidthKind.Small:
                                rasterImage2.ControlDataVisualFixedWidth = ControlDataVisualFixedWidthKind.Large;
                                break;
                            case ControlDataVisualFixedWidthKind.Tiny:
                                rasterImage2.ControlDataVisualFixedWidth = ControlDataVisualFixedWidthKind.Small;
                                break;
                            case ControlDataVisualFixedWidthKind.Micro:
                                rasterImage2.ControlDataVisualFixedWidth = ControlDataVisualFixedWidthKind.Tiny;
                                break;
                            case ControlDataVisualFixedWidthKind.Disabled:
                                rasterImage2.ControlDataVisualFixedWidth = ControlDataVisualFixedWidthKind.Micro;
                                break;
                        }
                    }

                    CdHeaderManagementViewModel.RefreshControlDataHeaderIconsVisibility();
                    return true;
                }
            case HotkeyActions.ToggleBetweenMouseMoveAndCalculateCellRect:
                // Sending true and then false gives the view a one-shot request. The property's
                // setter notifies on every assignment, so both changes reach the view.
                IsViewKeyboardPanningRequest = true;
                IsViewKeyboardPanningRequest = false;
                e.Handled = true;
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Only stores the id. The scroll happens later in ViewIsInitialized.
    /// </summary>
    public void InitializeViewCenterPosition(Position<uint> needlePositionId)
    {
        InitializeViewCenterPositionId = needlePositionId;
    }

    public virtual void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
    {
    }

    /// <summary>
    /// Tests only the cell's left edge and its computed top. A cell partly inside the viewport
    /// counts as inside when that corner is. An index that cannot be mapped returns false.
    /// </summary>
    public bool IsNeedlePositionIndexInsideViewport(Position<int> needlePositionIndex)
    {
        Position<int>? virtualPositionByStateIndexes = RasterImage.GetVirtualPositionByStateIndexes(needlePositionIndex.X, needlePositionIndex.Y);
        if (!virtualPositionByStateIndexes.HasValue)
        {
            return false;
        }

        double cellLeft = virtualPositionByStateIndexes.Value.X * NdAreaCellSize.Width;
        // Virtual rows count up from the bottom, so the pixel top is the panel height minus rows
        // times cell height: a panel of 600, row 10 and cell height 6 give 540.
        double cellTop = VirtualPanelSizeOfNdExecutionArea.Height - virtualPositionByStateIndexes.Value.Y * NdAreaCellSize.Height;
        if (cellLeft >= HorizontalOffsetNdArea && cellLeft <= HorizontalOffsetNdArea + ViewportWidthNdArea && cellTop >= VerticalOffsetNdArea && cellTop <= VerticalOffsetNdArea + ViewportHeightNdArea)
        {
            return true;
        }

        return false;
    }

    public virtual void OnPreviewMouseMove(FrameworkElement frameworkElement, object sender, MouseEventArgs mouseEventArgs)
    {
    }

    /// <summary>
    /// Stores the mouse position relative to the visual host. The base implementation of the
    /// framework-element overload does nothing.
    /// </summary>
    public virtual void OnPreviewMouseMoveFromHost(VisualHostBase visualHostBase, object sender, MouseEventArgs mouseEventArgs)
    {
        CurrentMousePositionInVisualHostCoordinates = Mouse.GetPosition(visualHostBase);
    }

    /// <summary>
    /// Updates the memory-exceeded flag from the raster image's current situation and then fires
    /// StateOrFilterChanged. Without a raster image it does neither.
    /// </summary>
    public virtual void RasterImageStateOrFilter_HasChanged()
    {
        if (RasterImage == null)
        {
            return;
        }

        if (RasterImage.CurrentSituation == RasterSituation.BitmapMemoryExceededInAutoMode)
        {
            IsRasterImageBitmapMemoryExceededInAutoMode = true;
        }
        else
        {
            IsRasterImageBitmapMemoryExceededInAutoMode = false;
        }

        FireRasterImageShapeOrFilterChangedEvent();
    }

    public virtual void RecalculateRasterBarDependentProperties()
    {
        RecalculateVirtualPanelSizes();
        RecalculateNdAreaCellSize();
    }

    /// <summary>
    /// Puts the right edge of the column at the viewport center: column 10, cell width 6 and
    /// viewport width 120 give 11*6 - 60 = 6.
    /// </summary>
    public void ScrollToHorizontalPositionRequest(int virtualX)
    {
        ScrollToHorizontalOffsetRequest = 0.0 + (double)(virtualX + 1) * NdAreaCellSize.Width - ViewportWidthNdArea / 2.0;
    }

    /// <summary>
    /// Horizontal offset 0 together with the full panel height as vertical offset shows the left
    /// end at the bottom, where virtual row 0 lies.
    /// </summary>
    public void ScrollToLeftEndRequest()
    {
        ScrollToHorizontalOffsetRequest = 0.0;
        ScrollToVerticalOffsetRequest = VirtualPanelSizeOfNdExecutionArea.Height;
    }

    /// <summary>
    /// Rows count up from the bottom: panel height 600, row 10, cell height 6 and viewport height
    /// 100 give 600 - 60 - 50 = 490.
    /// </summary>
    public void ScrollToVerticalPositionRequest(int virtualY)
    {
        ScrollToVerticalOffsetRequest = VirtualPanelSizeOfNdExecutionArea.Height - (double)virtualY * NdAreaCellSize.Height - ViewportHeightNdArea / 2.0;
    }

    /// <summary>
    /// When the raster image or the state is null, nothing happens at all. In particular no
    /// StateOrFilterChanged event is fired.
    /// </summary>
    public virtual void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
    {
        if (RasterImage != null && stateDataBase != null)
        {
            RasterImage.SetStateOrFilter(stateDataBase);
            RasterImageStateOrFilter_HasChanged();
        }
    }

    /// <summary>
    /// Unlike the state overload, the change handling runs even when the filter is null. The memory
    /// flag and the event are then refreshed, as long as a raster image exists.
    /// </summary>
    public virtual void SetRasterImageStateOrFilter(IStateFilter stateFilter)
    {
        if (RasterImage != null && stateFilter != null)
        {
            RasterImage.SetStateOrFilter(stateFilter);
        }

        RasterImageStateOrFilter_HasChanged();
    }

    /// <summary>
    /// The out value is the zoom the raster image reports after the assignment, which can differ
    /// from the request. Without a raster image the request is echoed back.
    /// </summary>
    public virtual void SetRasterImageZoom(out double srcZoomValue, int kvZoomValue)
    {
        IRasterImage rasterImage = RasterImage;
        if (rasterImage != null)
        {
            rasterImage.Zoom = kvZoomValue;
            srcZoomValue = rasterImage.Zoom;
        }
        else
        {
            srcZoomValue = kvZoomValue;
        }
    }

    public void SetVisibilityOfControlDataKind(ControlDataKind controlDataKind, bool isVisible = true)
    {
        SetVisibilityOfRasterImageControlDataKind(ControlDataKindHelper.ToRasterImageControlDataKind(controlDataKind), isVisible);
    }

    /// <summary>
    /// Copies the list into an array, so later changes to the caller's list do not reach the raster
    /// image.
    /// </summary>
    public virtual void SetVisibleControlData(IReadOnlyList<RasterImageControlDataKind> rasterImageControlDataKinds)
    {
        IRasterImage rasterImage = RasterImage;
        if (rasterImage != null)
        {
            rasterImage.VisibleControlData = rasterImageControlDataKinds.ToArray();
        }
    }

    public virtual void StateDataOnPropertyChanged(EventArgs<string> e)
    {
    }

    protected internal virtual void RowSeparatorHeight_HasChanged()
    {
    }

    /// <summary>
    /// Clears the bound execution-area bitmaps and the control-data selection bitmap first, so the
    /// view releases them before Dispose. The unsubscriptions must match the subscriptions in
    /// InitRasterImage one for one.
    /// </summary>
    protected void CleanupRasterImage()
    {
        NdAreaSymbolsImageSource = null;
        NdAreaBackgroundImageSource = null;
        NdAreaFormSymbolsImageSource = null;
        NdAreaSystemModificationBitmap = null;
        NdAreaRasterFormSymbolsImageSource = null;
        NdAreaFormOutsideImageSource = null;
        NdAreaSelectionImageSource = null;
        NdAreaAllocationImageSource = null;
        NdAreaYcMovementImageSource = null;
        CdAreaSelectionImageSource = null;
        IRasterImage rasterImage = RasterImage;
        if (rasterImage != null)
        {
            rasterImage.NdAreaBitmapInstancesChanged -= OnRasterImageOnNdAreaBitmapInstancesChanged;
            rasterImage.CdAreaBitmapInstancesChanged -= OnRasterImageOnCdAreaBitmapInstancesChanged;
            rasterImage.NdBarAreaBitmapInstancesChanged -= OnRasterImageOnNdBarAreaBitmapInstancesChanged;
            rasterImage.CdDefaultAreaBitmapInstancesChanged -= OnRasterImageOnCdDefaultAreaBitmapInstancesChanged;
            rasterImage.VirtualPanelSizeChangeEvent -= OnRasterImageOnVirtualPanelSizeInstancesChanged;
            rasterImage.StateDataHasChangedAndHandled -= OnRasterImageStateDataHasChangedAndHandled;
            rasterImage.Dispose();
        }

        // Afterwards the raster-backed properties return their defaults, such as 0 for
        // RowSeparatorHeight and null for the filters.
        RasterImage = null;
    }

    /// <summary>
    /// Detaches the handler and clears the field directly. This bypasses the StateData setter, so
    /// no hooks or notifications run.
    /// </summary>
    protected void CleanupStateData()
    {
        if (stateData != null)
        {
            stateData.PropertyChanged -= StateDataOnPropertyChanged;
            stateData = null;
        }
    }

    protected virtual void Init(double initialZoomValue)
    {
        // InitRasterImage must run before the zoom is set, because the ZoomValue setter pushes the
        // zoom into the raster image and reads its cell size.
        // PersistentControlDataKind = RasterImageControlDataKind.RasterImageIdentifiedInProject; (other version: RasterImageControlDataKind holds no such kind)
        InitRasterImage();
        ZoomValue = initialZoomValue;
    }

    /// <summary>
    /// Applies all settings between BeginInit and EndInit as one batch, then configures the rear
    /// bars in their own batch. Every event subscribed here is removed again in CleanupRasterImage.
    /// </summary>
    protected virtual void InitRasterImage()
    {
        RasterImage.BeginInit();
        RasterImage.NdAreaBitmapInstancesChanged += OnRasterImageOnNdAreaBitmapInstancesChanged;
        RasterImage.CdAreaBitmapInstancesChanged += OnRasterImageOnCdAreaBitmapInstancesChanged;
        RasterImage.NdBarAreaBitmapInstancesChanged += OnRasterImageOnNdBarAreaBitmapInstancesChanged;
        RasterImage.CdDefaultAreaBitmapInstancesChanged += OnRasterImageOnCdDefaultAreaBitmapInstancesChanged;
        RasterImage.VirtualPanelSizeChangeEvent += OnRasterImageOnVirtualPanelSizeInstancesChanged;
        RasterImage.StateDataHasChangedAndHandled += OnRasterImageStateDataHasChangedAndHandled;
        RasterImage.SymbolMode = RasterImageSymbolMode.SingleShapeNeedleTip;
        // These copy the view model's current offsets and viewport size. During construction that
        // is offset 0 and the initial size of 101 by 101.
        RasterImage.HorizontalOffset = HorizontalOffsetNdArea;
        RasterImage.VerticalOffset = VerticalOffsetNdArea;
        RasterImage.Width = ViewportWidthNdArea;
        RasterImage.Height = ViewportHeightNdArea;
        // RasterImage.BackgroundMode = RasterImageBackgroundMode.BackgroundWhileRasterize; (other version: RasterImageBackgroundMode holds no such mode)
        RasterImage.ShapeSymbolMode = RasterImageShapeSymbolMode.SingleShapeHighLevel;
        // An array with one element that holds the enum's default value.
        RasterImage.VisibleColumnData = new RasterImageColumnDataKind[1];
        RasterImage.IsDefaultControlDataVisible = true;
        RasterImage.EndInit();
        RasterImage.RearBars.BeginInit();
        RasterImage.RearBars.SolidColor.FillColor = DEFAULT_SEPARATOR_COLOR;
        // A separator height of 0 matches the hidden separators at start, where
        // isRasterImageRowSeparatorVisible is false.
        RasterImage.RearBars.SolidColor.Height = 0;
        RasterImage.RearBars.EndInit();
    }

    protected virtual void OnCurrentMouseColumnDataKindChanged()
    {
    }

    protected virtual void OnCurrentMouseControlDataInfoBaseChanged()
    {
    }

    protected virtual void OnCurrentMouseControlDataKindChanged()
    {
    }

    protected virtual void OnCurrentMousePositionInFormStateStateCoordinatesXChanged()
    {
    }

    protected virtual void OnCurrentMousePositionInFormStateStateCoordinatesYChanged()
    {
    }

    protected virtual void OnCurrentMousePositionInStateCoordinatesXChanged()
    {
    }

    protected virtual void OnCurrentMousePositionInStateCoordinatesYChanged()
    {
    }

    protected virtual void OnCurrentMousePositionSingleShapeKeyChanged()
    {
    }

    /// <summary>
    /// Copies the new control-data bitmaps in, then sizes the control-data panel from the new
    /// background bitmap's width.
    /// </summary>
    protected void OnRasterImageOnCdAreaBitmapInstancesChanged(object sender, EventArgs e)
    {
        CdAreaBackgroundImageSource = RasterImage.CdAreaBackgroundBitmap;
        CdAreaSymbolsImageSource = RasterImage.CdAreaSymbolsBitmap;
        CdAreaDefaultImageSource = RasterImage.CdAreaDefaultBitmap;
        CdAreaSelectionImageSource = RasterImage.CdAreaSelectionBitmap;
        RecalculateVirtualPanelSizeOfCdExecutionArea();
    }

    protected void OnRasterImageOnCdDefaultAreaBitmapInstancesChanged(object sender, EventArgs e)
    {
        CdDefaultAreaBackgroundImageSource = RasterImage.CdDefaultAreaBackgroundBitmap;
        CdDefaultAreaSymbolsImageSource = RasterImage.CdDefaultAreaSymbolsBitmap;
    }

    /// <summary>
    /// Also refreshes the control-data selection bitmap, so the selection in both areas is updated
    /// together.
    /// </summary>
    protected void OnRasterImageOnNdAreaBitmapInstancesChanged(object sender, EventArgs eventArgs)
    {
        NdAreaSymbolsImageSource = RasterImage.NdAreaSymbolsBitmap;
        NdAreaBackgroundImageSource = RasterImage.NdAreaBackgroundBitmap;
        NdAreaFormSymbolsImageSource = RasterImage.NdAreaFormSymbolsBitmap;
        NdAreaSystemModificationBitmap = RasterImage.NdAreaSystemModificationBitmap;
        NdAreaRasterFormSymbolsImageSource = RasterImage.NdAreaRasterFormSymbolsBitmap;
        NdAreaFormOutsideImageSource = RasterImage.NdAreaFormOutsideBitmap;
        NdAreaSelectionImageSource = RasterImage.NdAreaSelectionBitmap;
        NdAreaAllocationImageSource = RasterImage.NdAreaAllocationBitmap;
        NdAreaYcMovementImageSource = RasterImage.NdAreaYarnCarrierMovementBitmap;
        CdAreaSelectionImageSource = RasterImage.CdAreaSelectionBitmap;
    }

    /// <summary>
    /// Sizes the bar panel from the new bar background bitmap once it has been copied in.
    /// </summary>
    protected void OnRasterImageOnNdBarAreaBitmapInstancesChanged(object sender, EventArgs e)
    {
        NdBarAreaBackgroundImageSource = RasterImage.NdBarAreaBackgroundBitmap;
        NdBarAreaSymbolsImageSource = RasterImage.NdBarAreaSymbolsBitmap;
        NdBarAreaSelectionImageSource = RasterImage.NdBarAreaSelectionBitmap;
        RecalculateVirtualPanelSizeOfNdBarArea();
    }

    /// <summary>
    /// Order matters: the margin uses NdAreaCellSize, so the cell size must be recalculated before
    /// the margin.
    /// </summary>
    protected virtual void OnRasterImageOnVirtualPanelSizeInstancesChanged(object sender, EventArgs e)
    {
        UpdateVisibleRows(StateData);
        RecalculateVirtualPanelSizes();
        RecalculateNdAreaCellSize();
        RecalculateRasterImageHorizontalStateOffsetMargin();
    }

    /// <summary>
    /// A size change clamps the stored virtual mouse position against the new dimensions and
    /// refreshes the counts and memory figures. Changes that come from a raster image also copy the
    /// selection flag from the state.
    /// </summary>
    protected virtual void OnRasterImageStateDataHasChangedAndHandled(object sender, StateDataChangedMessage e)
    {
        if (e.Kind.HasFlag(StateDataChangedMessage.ChangeKind.SizeChanged))
        {
            ValidateCurrentMousePositionInVirtualRowColumnIndex();
            base.OnPropertyChanged(() => NoOfRows);
            base.OnPropertyChanged(() => NoOfColumns);
            base.OnPropertyChanged(() => RasterImageMemorySizeAllBitmaps);
            base.OnPropertyChanged(() => RasterImageMemorySizeSingleBitmap);
        }

        if (sender is IRasterImage)
        {
            IsAnythingSelectedInStateData = StateData.IsSelected;
        }
    }

    /// <summary>
    /// Takes the raster image's cell size only when its situation is BitmapNdAreaOk. Otherwise the
    /// backing field is set to a zero size without a notification.
    /// </summary>
    protected void RecalculateNdAreaCellSize()
    {
        IRasterImage rasterImage = RasterImage;
        if (rasterImage != null && rasterImage.CurrentSituation == RasterSituation.BitmapNdAreaOk)
        {
            NdAreaCellSize = rasterImage.CellSize;
        }
        else
        {
            ndAreaCellSize = default(Size);
        }
    }

    /// <summary>
    /// The margin is the state offset in columns times the cell width: an offset of 3 with cell
    /// width 6 gives a left margin of 18.
    /// </summary>
    protected void RecalculateRasterImageHorizontalStateOffsetMargin()
    {
        if (RasterImage != null)
        {
            RasterImageHorizontalStateOffsetMargin = new Thickness((double)RasterImage.HorizontalStateOffset * NdAreaCellSize.Width, 0.0, 0.0, 0.0);
        }
        else
        {
            RasterImageHorizontalStateOffsetMargin = default(Thickness);
        }
    }

    /// <summary>
    /// Reads the execution-area height from its field, so it must run after that size has been
    /// updated, as RecalculateVirtualPanelSizes does.
    /// </summary>
    protected virtual void RecalculateVirtualPanelSizeOfCdExecutionArea()
    {
        VirtualPanelSizeOfCdExecutionArea = ((CdAreaBackgroundImageSource != null) ? new Size(CdAreaBackgroundImageSource.Width, virtualPanelSizeOfNdExecutionArea.Height) : default(Size));
    }

    protected virtual void RecalculateVirtualPanelSizeOfNdBarArea()
    {
        VirtualPanelSizeOfNdBarArea = ((NdBarAreaBackgroundImageSource != null) ? new Size(NdBarAreaBackgroundImageSource.Width, NdBarAreaBackgroundImageSource.Height) : default(Size));
    }

    /// <summary>
    /// The execution area is sized first because the control-data panel takes its height from it.
    /// Without a raster image the sizes are left as they are.
    /// </summary>
    protected virtual void RecalculateVirtualPanelSizes()
    {
        if (RasterImage != null)
        {
            Size virtualPanelSizeOfNdExecutionArea = new Size(RasterImage.CalculateVirtualStateWidth(), RasterImage.CalculateVirtualStateHeight());
            VirtualPanelSizeOfNdExecutionArea = virtualPanelSizeOfNdExecutionArea;
            RecalculateVirtualPanelSizeOfCdExecutionArea();
            RecalculateVirtualPanelSizeOfNdBarArea();
        }
    }

    /// <summary>
    /// Maps unique column and row ids to a virtual cell and centers it. Ids the raster image cannot
    /// map are ignored.
    /// </summary>
    protected void ScrollToNeedlePositionId(Position<uint> needlePositionId)
    {
        if (RasterImage == null)
        {
            return;
        }

        Position<int>? virtualPositionByUniqueStatePosition = RasterImage.GetVirtualPositionByUniqueStatePosition(needlePositionId);
        if (virtualPositionByUniqueStatePosition.HasValue)
        {
            ScrollToVirtualNeedlePositionIndexRequest(virtualPositionByUniqueStatePosition.Value);
        }
    }

    /// <summary>
    /// Centers a state cell given by indexes. A negative index or a cell that cannot be mapped
    /// leaves the scroll position unchanged.
    /// </summary>
    protected void ScrollToNeedlePositionIndex(Position<int> needlePositionIndex)
    {
        if (RasterImage != null && needlePositionIndex.X >= 0 && needlePositionIndex.Y >= 0)
        {
            Position<int>? virtualPositionByStateIndexes = RasterImage.GetVirtualPositionByStateIndexes(needlePositionIndex.X, needlePositionIndex.Y);
            if (virtualPositionByStateIndexes.HasValue)
            {
                ScrollToVirtualNeedlePositionIndexRequest(virtualPositionByStateIndexes.Value);
            }
        }
    }

    /// <summary>
    /// For null, only the project data is cleared. The raster image keeps its previous state
    /// because the state overload of SetRasterImageStateOrFilter ignores null. For a state, the
    /// project view model, the raster image and the headers are set up from it.
    /// </summary>
    protected virtual void StateDataProperty_HasChanged(IStateDataBase stateDataBase)
    {
        if (stateDataBase == null)
        {
            PatternProjectData = null;
            SetRasterImageStateOrFilter((IStateDataBase)null);
        }
        else
        {
            PatternProjectData = stateDataBase.PatternProject;
            PatternProjectDataViewModel = Factory.GetPatternProjectDataViewModel(PatternProjectData);
            SetRasterImageStateOrFilter(stateDataBase);
            CdHeaderManagementViewModel.InitControlDataHeaderViewModels(stateDataBase);
        }
    }

    protected virtual void StateDataProperty_HasChangedPreview()
    {
    }

    /// <summary>
    /// Uses the filtered rows only when the raster image's filter carries row filter information.
    /// Otherwise it uses all rows of the state, or an empty list when there is no state.
    /// </summary>
    protected virtual void UpdateVisibleRows(IStateDataBase stateDataBase)
    {
        if (RasterImage?.Filter?.CompleteRowFilterInfo != null)
        {
            VisibleRowsInExecutionArea = RasterImage.Filter.GetFilteredRows();
        }
        else if (stateDataBase != null)
        {
            VisibleRowsInExecutionArea = stateDataBase.Rows;
        }
        else
        {
            VisibleRowsInExecutionArea = new List<IRowData>();
        }
    }

    /// <summary>
    /// Clamps X between 0 and the needle count plus the horizontal state offset minus one, and Y
    /// between 0 and the row count minus one, then stores the result in the Validated pair.
    /// </summary>
    protected virtual void ValidateCurrentMousePositionInVirtualRowColumnIndex()
    {
        if (RasterImage != null)
        {
            Position<int> currentMousePositionInVirtualRowColumnIndex_NotValidated = CurrentMousePositionInVirtualRowColumnIndex_NotValidated;
            if (currentMousePositionInVirtualRowColumnIndex_NotValidated.X < 0)
            {
                currentMousePositionInVirtualRowColumnIndex_NotValidated.X = 0;
            }
            else
            {
                // With 100 needles and a state offset of 3 the end is 103, so X = 150 becomes 102.
                int columnEnd = StateData.NrOfNeedles + RasterImage.HorizontalStateOffset;
                if (currentMousePositionInVirtualRowColumnIndex_NotValidated.X >= columnEnd)
                {
                    currentMousePositionInVirtualRowColumnIndex_NotValidated.X = columnEnd - 1;
                }
            }

            if (currentMousePositionInVirtualRowColumnIndex_NotValidated.Y < 0)
            {
                currentMousePositionInVirtualRowColumnIndex_NotValidated.Y = 0;
            }

            // With zero rows this sets Y to -1, because this check runs after the check for
            // negative values.
            if (currentMousePositionInVirtualRowColumnIndex_NotValidated.Y >= StateData.NrOfRows)
            {
                currentMousePositionInVirtualRowColumnIndex_NotValidated.Y = StateData.NrOfRows - 1;
            }

            CurrentMousePositionInVirtualRowColumnIndex_Validated = currentMousePositionInVirtualRowColumnIndex_NotValidated;
        }
    }

    /// <summary>
    /// Centers on the stored unique position if one was set, otherwise shows the bottom-left end.
    /// Either way the memory figures are then refreshed.
    /// </summary>
    protected virtual void ViewIsInitialized()
    {
        if (InitializeViewCenterPositionId.HasValue)
        {
            ScrollToNeedlePositionId(InitializeViewCenterPositionId.Value);
        }
        else
        {
            ScrollToLeftEndRequest();
        }

        base.OnPropertyChanged(() => RasterImageMemorySizeAllBitmaps);
        base.OnPropertyChanged(() => RasterImageMemorySizeSingleBitmap);
    }

    /// <summary>
    /// Called by the ZoomValue setter after the cell size has been updated, so the margin uses the
    /// cell width for the new zoom.
    /// </summary>
    protected virtual void ZoomValueHasChanged(double zoom)
    {
        RecalculateRasterImageHorizontalStateOffsetMargin();
        base.OnPropertyChanged(() => RasterImageMemorySizeAllBitmaps);
        base.OnPropertyChanged(() => RasterImageMemorySizeSingleBitmap);
    }

    /// <summary>
    /// Computes a fit ratio for each axis, replaces it with the supported zoom listed before the
    /// first supported zoom that exceeds it, clamps it to 1..100 and returns the smaller of the
    /// two, so the whole pattern fits.
    /// </summary>
    internal double GetFitIntoWindowZoomValue(Size viewportSize)
    {
        double width = viewportSize.Width;
        int nrOfNeedles = StateData.NrOfNeedles;
        // For example, a viewport 800 wide with 200 needles gives 4.0. If no supported zoom
        // exceeds the ratio, it is kept and then clamped, so zero needles give infinity, which
        // becomes 100.
        double horizontalZoom = width / nrOfNeedles;
        for (int i = 0; i < KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES.Length; i++)
        {
            if (horizontalZoom < KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES[i])
            {
                if (i - 1 >= 0 && i - 1 < KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES.Length)
                {
                    horizontalZoom = KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES[i - 1];
                    break;
                }

                // When the very first supported zoom already exceeds the ratio, there is no
                // earlier entry, so the zoom falls back to 1.
                horizontalZoom = 1.0;
                break;
            }
        }

        if (horizontalZoom > 100.0)
        {
            horizontalZoom = 100.0;
        }

        if (horizontalZoom < 1.0)
        {
            horizontalZoom = 1.0;
        }

        double height = viewportSize.Height;
        int nrOfRows = StateData.NrOfRows;
        double verticalZoom = height / nrOfRows;
        for (int j = 0; j < KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES.Length; j++)
        {
            if (verticalZoom < KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES[j])
            {
                if (j - 1 >= 0 && j - 1 < KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES.Length)
                {
                    verticalZoom = KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES[j - 1];
                    break;
                }

                verticalZoom = 1.0;
                break;
            }
        }

        if (verticalZoom > 100.0)
        {
            verticalZoom = 100.0;
        }

        if (verticalZoom < 1.0)
        {
            verticalZoom = 1.0;
        }

        // The smaller zoom wins: horizontal 8 and vertical 4 give 4, so the rows fit even if the
        // needles would allow more.
        return Math.Min(horizontalZoom, verticalZoom);
    }

    /// <summary>
    /// Thresholds are strict: above 65 gives 5, above 50 gives 3, above 30 gives 2, above 3 gives
    /// 1, otherwise 0. Zoom 40 gives 2 and zoom 3 gives 0.
    /// </summary>
    private void SetZoomDependentRowSeparatorHeight()
    {
        if (ZoomValue > 65.0)
        {
            RowSeparatorHeight = 5;
        }
        else if (ZoomValue > 50.0)
        {
            RowSeparatorHeight = 3;
        }
        else if (ZoomValue > 30.0)
        {
            RowSeparatorHeight = 2;
        }
        else if (ZoomValue > 3.0)
        {
            RowSeparatorHeight = 1;
        }
        else
        {
            RowSeparatorHeight = 0;
        }
    }

    /// <summary>
    /// Adapts the event signature to the virtual overload so derived classes can react without
    /// subscribing to the state themselves.
    /// </summary>
    private void StateDataOnPropertyChanged(object sender, EventArgs<string> e)
    {
        StateDataOnPropertyChanged(e);
    }

    /// <summary>
    /// Truncates the zoom to a whole number clamped to 1..100, then steps by 1 in the zoom
    /// direction until the supported list contains it. When zooming up, 7 moves to 8 and so on
    /// until a supported value is found.
    /// </summary>
    private void SynchronizeZoomValueWithSupportedZoomValuesOfRasterImage(ref double srcZoomValue, bool zoomUp)
    {
        int candidateZoom = (int)srcZoomValue;
        if (candidateZoom <= 0)
        {
            candidateZoom = 1;
        }

        if (candidateZoom > 100)
        {
            candidateZoom = 100;
        }

        while (true)
        {
            if (KnitVectorCacheOptions.SUPPORTED_ZOOM_VALUES.Contains(candidateZoom))
            {
                // The accepted candidate goes through SetRasterImageZoom, which writes the raster
                // image's resulting zoom back through the ref parameter into zoomValue.
                SetRasterImageZoom(out srcZoomValue, candidateZoom);
                break;
            }

            if (zoomUp)
            {
                candidateZoom++;
            }
            else
            {
                candidateZoom--;
            }
        }
    }

    /// <summary>
    /// Clamps the raw state position into 0..needles-1 and 0..rows-1 and stores the result in the
    /// Validated pair. Without state nothing happens and the Validated pair keeps its value.
    /// </summary>
    private void ValidateCurrentMousePositionInStateRowColumnIndex()
    {
        if (StateData == null)
        {
            return;
        }

        Position<int> currentMousePositionInStateRowColumnIndex_NotValidated = CurrentMousePositionInStateRowColumnIndex_NotValidated;
        if (currentMousePositionInStateRowColumnIndex_NotValidated.X < 0)
        {
            currentMousePositionInStateRowColumnIndex_NotValidated.X = 0;
        }
        else if (currentMousePositionInStateRowColumnIndex_NotValidated.X >= StateData.NrOfNeedles)
        {
            // For example, with 100 needles X = 120 becomes 99. With zero needles any X of 0 or
            // more becomes -1.
            currentMousePositionInStateRowColumnIndex_NotValidated.X = StateData.NrOfNeedles - 1;
        }

        if (currentMousePositionInStateRowColumnIndex_NotValidated.Y < 0)
        {
            currentMousePositionInStateRowColumnIndex_NotValidated.Y = 0;
        }

        // As in the virtual validation, a state with zero rows turns every Y of 0 or more into -1.
        if (currentMousePositionInStateRowColumnIndex_NotValidated.Y >= StateData.NrOfRows)
        {
            currentMousePositionInStateRowColumnIndex_NotValidated.Y = StateData.NrOfRows - 1;
        }

        CurrentMousePositionInStateRowColumnIndex_Validated = currentMousePositionInStateRowColumnIndex_NotValidated;
    }
}
