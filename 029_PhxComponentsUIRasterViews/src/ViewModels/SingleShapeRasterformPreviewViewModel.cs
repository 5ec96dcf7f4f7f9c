namespace Phx.Components.UI.RasterViews.ViewModels;

using System;

using Phx.Components.Business;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Native;
using Phx.Components.UI.RasterViews.ViewModels.Options;
using Phx.Components.ViewModelFactory.Base.State;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster;
using Phx.Components.ViewModelFactory.Option.ViewOption.Raster.Common;
using Phx.Translation;

/// <summary>
/// The single shape rasterform preview view model.
/// </summary>
public class SingleShapeRasterformPreviewViewModel : DrawingViewViewModelBase
{
    /// <summary>
    /// The preview service is resolved here rather than injected, and this view model owns it:
    /// Cleanup unsubscribes and disposes it.
    /// </summary>
    private readonly IUpdateRasterFormPreviewService updateRasterFormPreviewService;

    /// <summary>
    /// Initializes a new instance of the <see cref="SingleShapeRasterformPreviewViewModel"/> class.
    /// </summary>
    /// <param name="patternElementStateDataViewModel">
    /// The pattern element state data view model.
    /// </param>
    /// <param name="vmfRasterformPreviewOptionsViewModel">
    /// The VMF rasterform preview data view options view model.
    /// </param>
    public SingleShapeRasterformPreviewViewModel(IPatternElementStateViewModel patternElementStateDataViewModel, IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewOptionsViewModel, ISingleShapeData sourceSingleShapeData)
        : base(patternElementStateDataViewModel, vmfRasterformPreviewOptionsViewModel, RasterViewViewModel.SplitViewSides.LeftMaster)
    {
        this.VmfRasterformPreviewOptionsViewModel = vmfRasterformPreviewOptionsViewModel;

        this.updateRasterFormPreviewService = DependencyInjectionFactory.GetInstance<IUpdateRasterFormPreviewService>();
        // Run is called before PreviewChanged is hooked up, so any preview raised synchronously
        // during Run does not reach this view model.
        this.updateRasterFormPreviewService.Run(sourceSingleShapeData);
        this.SingleShapeData = sourceSingleShapeData;
        this.updateRasterFormPreviewService.PreviewChanged += this.UpdateRasterformPreviewServiceOnPreviewChanged;
    }

    /// <summary>
    /// Gets the single shape data.
    /// </summary>
    public ISingleShapeData SingleShapeData { get; }

    /// <summary>
    /// Gets the VMF pattern element preview options view model.
    /// </summary>
    public IVmfRasterformPreviewOptionsViewModel VmfRasterformPreviewOptionsViewModel { get; }

    /// <summary>
    /// Gets or sets the pattern element preview options.
    /// </summary>
    public RasterformPreviewOptionsViewModel RasterformPreviewOptionsViewModel
    {
        // Yields null when the options base holds some other options type, so callers must handle
        // null.
        get => this.RasterViewOptionsViewModelBase as RasterformPreviewOptionsViewModel;

        set => this.RasterViewOptionsViewModelBase = value;
    }

    /// <summary>
    /// The clean up.
    /// </summary>
    public override void Cleanup()
    {
        this.updateRasterFormPreviewService.PreviewChanged -= this.UpdateRasterformPreviewServiceOnPreviewChanged;
        this.updateRasterFormPreviewService.Dispose();

        base.Cleanup();
    }

    /// <summary>
    /// Sets the view options view model.
    /// </summary>
    /// <param name="vmfRasterViewBaseOptionsViewModel">
    /// The export view options base view model.
    /// </param>
    public override void InitViewOptionsViewModel(IVmfRasterViewBaseOptionsViewModel vmfRasterViewBaseOptionsViewModel)
    {
        // Only the rasterform preview options type replaces the options view model; any other
        // options type leaves the current one in place.
        if (vmfRasterViewBaseOptionsViewModel is IVmfRasterformPreviewOptionsViewModel vmfRasterformPreviewOptionsViewModel)
        {
            this.RasterViewOptionsViewModelBase = new RasterformPreviewOptionsViewModel(this, vmfRasterformPreviewOptionsViewModel);
        }

        // Null-conditional because the options view model may still be unset or of another type
        // after the check above.
        this.RasterformPreviewOptionsViewModel?.LoadOptions();

        base.InitViewOptionsViewModel(vmfRasterViewBaseOptionsViewModel);
    }

    /// <summary>
    /// The init.
    /// </summary>
    /// <param name="initialZoomValue">
    /// The initial zoom value.
    /// </param>.
    protected override void Init(double initialZoomValue)
    {
        base.Init(initialZoomValue);

        if (this.RasterImage is not null)
        {
            // The preview shows only the used control-data columns, on a fixed light grey
            // background, with masking on for knitting elements that span several regions.
            this.RasterImage.ControlDataVisualWidthBehavior = ControlDataVisualWidthBehaviorKind.UsedDataOnly;
            this.RasterImage.BackgroundUserColor = System.Windows.Media.Color.FromRgb(192, 192, 192);
            this.RasterImage.Mask.EnableMaskingForMultiRegionKnittingElements();
        }
    }

    /// <summary>
    /// The StateDataProperty_HasChanged.
    /// </summary>
    /// <param name="stateDataBase">
    /// The state data.
    /// </param>
    protected override void StateDataProperty_HasChanged(Data.PatternData.State.IStateDataBase stateDataBase)
    {
        base.StateDataProperty_HasChanged(stateDataBase);

        // The base handler runs first even for null state data; the used-only header update needs
        // real state data.
        if (stateDataBase == null)
        {
            return;
        }

        var pr = this.RasterImage;
        // The header shows only used control data when the image is in used-only mode, which Init
        // sets.
        if (pr is { ControlDataVisualWidthBehavior: ControlDataVisualWidthBehaviorKind.UsedDataOnly })
        {
            this.CdHeaderManagementViewModel.ShowUsedOnlyControlData();
        }
    }

    private void UpdateRasterformPreviewServiceOnPreviewChanged(object sender, EventArgs<IPatternElementData> e)
    {
        var patternElementData = e.Argument;
        // A change without pattern element data keeps the last shown state, so the preview does
        // not go blank.
        if (patternElementData is not null)
        {
            // Assigning StateData refreshes the view through the state-change handling of the base
            // class.
            this.StateData = patternElementData.StateData;
        }
    }
}
