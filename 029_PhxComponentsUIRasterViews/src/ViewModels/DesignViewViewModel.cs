namespace Phx.Components.UI.RasterViews.ViewModels;

using System.Collections.ObjectModel;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.CursorEcho;
using Phx.Components.UI.RasterViews.ViewModels.DrawingBusinessManagement;
using Phx.Components.UI.RasterViews.ViewModels.LayerSwitcher;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.UI.RasterViews.ViewModels.RasterShape;
using Phx.Components.UI.RasterViews.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using static Phx.Components.ViewModelFactory.ViewModel;

/// <summary>
/// The design view: the pattern view of a single pattern's design state. It shows the layers the
/// layer switcher makes visible (base, shape and finishing layer) merged into one state, draws into
/// the layer selected there, and holds the single shapes and raster shapes laid over the pattern.
/// </summary>
public class DesignViewViewModel : PatternViewViewModel
{
    private SingleShapeViewModel currentSelectedSingleShapeViewModel;

    private IPatternElementStateData currentMergedStateLayer;

    private bool isInRasterShapeEditMode;

    private bool isRasterFormCollapseSleeveBodyChecked;

    private bool isRasterFormFoldSleeveChecked;

    /// <summary>
    /// Initializes a new instance of the <see cref="DesignViewViewModel"/> class.
    /// </summary>
    /// <param name="designStateViewModel">The design state of the single pattern.</param>
    /// <param name="vmfDesignViewBaseOptionsViewModel">The view options of the design view.</param>
    /// <param name="splitViewSide">The side where the instance is shown in a split view.</param>
    public DesignViewViewModel(IDesignStateViewModel designStateViewModel,
        IVmfRasterViewBaseOptionsViewModel vmfDesignViewBaseOptionsViewModel,
        SplitViewSides splitViewSide = SplitViewSides.LeftMaster)
        : base(designStateViewModel, vmfDesignViewBaseOptionsViewModel, splitViewSide)
    {
        // The cache merges the layers of the pattern's design state; the raster image and the
        // overview read the merged state through it.
        MergedStateLayerCache = DependencyInjectionFactory.GetInstance<IMergedStateLayerCache>();
        MergedStateLayerCache.Init(DesignStateData.SinglePattern);
        RasterShapeViewModel = new RasterShapeViewModel(this);
        // The layer switcher selects the base layer on creation, which updates the working states.
        LayerSwitcherViewModel = new LayerSwitcherViewModel(this);
        UpdateWorkingStates();
    }

    /// <summary>
    /// Gets or sets the single shape that is selected in the view (null when none is).
    /// </summary>
    public SingleShapeViewModel CurrentSelectedSingleShapeViewModel
    {
        get => currentSelectedSingleShapeViewModel;
        set
        {
            if (currentSelectedSingleShapeViewModel == value) return;
            currentSelectedSingleShapeViewModel = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets the merged state of the visible layers that the view shows (see <see cref="UpdateWorkingStates"/>).
    /// </summary>
    public IPatternElementStateData CurrentMergedStateLayer
    {
        get => currentMergedStateLayer;
        private set
        {
            if (currentMergedStateLayer == value) return;
            currentMergedStateLayer = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets the design state data of the view.
    /// </summary>
    public IDesignStateData DesignStateData => StateData as IDesignStateData;

    /// <summary>
    /// Gets the design state view model of the view.
    /// </summary>
    public IDesignStateViewModel DesignStateViewModel => StateDataBaseViewModel as IDesignStateViewModel;

    /// <summary>
    /// Gets or sets the design view options.
    /// </summary>
    public DesignViewOptionsViewModel DesignViewOptionsViewModel
    {
        get => RasterViewOptionsViewModelBase as DesignViewOptionsViewModel;
        set => RasterViewOptionsViewModelBase = value;
    }

    /// <summary>
    /// Gets or sets a value indicating whether the raster shapes are edited: then the raster shape
    /// host takes the mouse input and the raster shape pointer is the drawing tool.
    /// </summary>
    public bool IsInRasterShapeEditMode
    {
        get => isInRasterShapeEditMode;
        set
        {
            if (isInRasterShapeEditMode == value) return;
            isInRasterShapeEditMode = value;
            OnAutoPropertyChanged();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the sleeves of the raster forms are collapsed onto
    /// the body in the design filter state.
    /// </summary>
    public bool IsRasterFormCollapseSleeveBodyChecked
    {
        get => isRasterFormCollapseSleeveBodyChecked;
        set
        {
            if (isRasterFormCollapseSleeveBodyChecked == value) return;
            isRasterFormCollapseSleeveBodyChecked = value;
            OnAutoPropertyChanged();
            UpdateDesignFilterState();
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the sleeves of the raster forms are folded in in the
    /// design filter state.
    /// </summary>
    public bool IsRasterFormFoldSleeveChecked
    {
        get => isRasterFormFoldSleeveChecked;
        set
        {
            if (isRasterFormFoldSleeveChecked == value) return;
            isRasterFormFoldSleeveChecked = value;
            OnAutoPropertyChanged();
            UpdateDesignFilterState();
        }
    }

    /// <summary>
    /// Gets the layer switcher of the view (base, shape and finishing layer).
    /// </summary>
    public LayerSwitcherViewModel LayerSwitcherViewModel { get; private set; }

    /// <summary>
    /// Gets the cache of the merged layers of the pattern's design state.
    /// </summary>
    public IMergedStateLayerCache MergedStateLayerCache { get; }

    /// <summary>
    /// Gets or sets the raster shapes laid over the pattern (a right split view shares the left one's).
    /// </summary>
    public RasterShapeViewModel RasterShapeViewModel { get; set; }

    /// <summary>
    /// Gets or sets the single shapes laid over the pattern (a right split view shares the left one's).
    /// </summary>
    public ObservableCollection<SingleShapeViewModel> SingleShapeViewModels { get; set; } = new();

    /// <summary>
    /// Gets the design view base options of the view.
    /// </summary>
    public IVmfDesignViewBaseOptionsViewModel VmfDesignViewBaseOptionsViewModel =>
        VmfRasterViewOptionsBaseViewModel as IVmfDesignViewBaseOptionsViewModel;

    /// <summary>
    /// Gets the design view options of the view (null for a Kw design view).
    /// </summary>
    public IVmfDesignViewOptionsViewModel VmfDesignViewOptionsViewModel =>
        VmfRasterViewOptionsBaseViewModel as IVmfDesignViewOptionsViewModel;

    /// <summary>
    /// Gets the merged state of the visible layers, the state the view shows.
    /// </summary>
    public IStateDataBase GetMergedShapeState() => CurrentMergedStateLayer;

    /// <summary>
    /// Sets the view options view model.
    /// </summary>
    public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
    {
        if (vmfRasterViewBaseOptionsViewModel is IVmfDesignViewOptionsViewModel vmfDesignViewOptionsViewModel)
        {
            DesignViewOptionsViewModel = new DesignViewOptionsViewModel(this, vmfDesignViewOptionsViewModel);
        }

        base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
    }

    /// <summary>
    /// Gives the drawing tools that draw in proportion (rectangle, circle, text) the height of a
    /// needle's width in rows: the pattern's stitch density (rows per needles) while the raster
    /// image stretches by stitch density, else 1.
    /// </summary>
    public void RefreshDrawingBusinessScaleFactorYDensity()
    {
        var stitchDensityItem = DesignStateData?.SinglePattern.StitchDensityItem;
        double scaleFactorY = RasterImage is { IsStitchDensityStretchingEnabled: true } && stitchDensityItem is { Needles: > 0 }
            ? stitchDensityItem.Rows / stitchDensityItem.Needles
            : 1.0;
        Factory.GetDrawingBusinessRepositoryViewModel()
            .SetStitchDensityOfAllSupportingDrawingViewModels(scaleFactorY, stitchDensityItem);
    }

    /// <summary>
    /// Sets the state of the raster image; the raster image merges the visible layers through the
    /// view's merged state layer cache.
    /// </summary>
    public override void SetRasterImageStateOrFilter(IStateDataBase stateDataBase)
    {
        if (RasterImage != null && stateDataBase != null)
        {
            RasterImage.SetStateOrFilter(stateDataBase, MergedStateLayerCache);
            RasterImageStateOrFilter_HasChanged();
        }
    }

    /// <summary>
    /// Shows the design filter state when the design state has one, else the design state.
    /// </summary>
    public virtual void UpdateDesignFilterState()
    {
        UpdateWorkingStates();
        SetRasterImageStateOrFilter((IStateDataBase)DesignStateData.DesignFilterState ?? DesignStateData);
        ExternalDrawingComponentsManagementViewModel?.UpdateDrawingAttributesInRasterImageEchoBusiness();
    }

    /// <summary>
    /// Points the working states at the layers of the layer switcher: the view draws into the
    /// finishing state when the finishing layer is selected, else into the design filter state when
    /// the design state has one, else into the design state; it shows the merged state of the
    /// visible layers (the raster image's design view mode).
    /// </summary>
    public void UpdateWorkingStates()
    {
        var designStateData = DesignStateData;
        if (designStateData == null) return;

        if (LayerSwitcherViewModel is { IsFinishingLayerSelected: true } && designStateData.FinishingState != null)
        {
            DrawingWorkingState = designStateData.FinishingState;
        }
        else
        {
            DrawingWorkingState = (IStateDataBase)designStateData.DesignFilterState ?? designStateData;
        }

        CurrentMergedStateLayer = RasterImage != null
            ? MergedStateLayerCache.GetMergedState(RasterImage.DesignViewImageMode)
            : null;
        VisualWorkingState = (IStateDataBase)CurrentMergedStateLayer ?? DrawingWorkingState;
    }

    /// <summary>
    /// Releases the layer switcher, the raster shapes and the merged state layer cache.
    /// </summary>
    public override void Cleanup()
    {
        LayerSwitcherViewModel?.Cleanup();
        // A right split view shares the raster shapes of the left one, which releases them.
        if (SplitViewSide == SplitViewSides.LeftMaster)
        {
            RasterShapeViewModel?.Cleanup();
        }

        MergedStateLayerCache.Cleanup();
        base.Cleanup();
    }

    /// <summary>
    /// Creates the view model for the right side of the split view; it shares the state, the
    /// options, the single shapes and the raster shapes of this side.
    /// </summary>
    protected internal override void CreatePatternViewModel_Right()
    {
        var designViewViewModelRight = new DesignViewViewModel(DesignStateViewModel, VmfRasterViewOptionsBaseViewModel, SplitViewSides.Right);
        designViewViewModelRight.SingleShapeViewModels = SingleShapeViewModels;
        designViewViewModelRight.CurrentSelectedSingleShapeViewModel = CurrentSelectedSingleShapeViewModel;
        designViewViewModelRight.RasterShapeViewModel = RasterShapeViewModel;
        designViewViewModelRight.IsInRasterShapeEditMode = IsInRasterShapeEditMode;
        PatternViewViewModel_Right = designViewViewModelRight;
    }

    /// <summary>
    /// Creates the design view's cursor echo.
    /// </summary>
    protected override void CreateCursorEchoViewModel()
    {
        CursorEchoViewModel ??= new CursorEchoDesignViewModel(this);
    }

    /// <summary>
    /// Creates the design view's management of the external drawing components (it draws into the
    /// finishing layer when that layer is selected).
    /// </summary>
    protected override void CreateDrawingBusinessRespondingViewModel()
    {
        ExternalDrawingComponentsManagementViewModel = new ExternalDrawingComponentsManagementForDesignViewModel(this);
        ExternalDrawingComponentsManagementViewModel.Init();
        CursorEchoViewModel.UpdateGlobalStatusDrawingDependentElements();
    }

    /// <summary>
    /// Resets what the design filter state depends on: the raster forms' sleeves are neither folded
    /// in nor collapsed.
    /// </summary>
    protected virtual void ResetDesignFilterStateDependentProperties()
    {
        IsRasterFormFoldSleeveChecked = false;
        IsRasterFormCollapseSleeveBodyChecked = false;
    }
}
