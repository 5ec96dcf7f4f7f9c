/*
 * Names Ca view settings for Changed: shared raster members, then ShowWarpNeedleBar, the one
 * property IVmfCaViewOptionsViewModel declares itself, and IsModified last at 16.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public enum CaViewOptionProperties
    {
        Id,
        SerializationId,
        Zoom,
        ScrollViewerOrNeedlePositionOffset,
        InitialFloatingSize,
        OpenFloating,
        LastDisplayContainer,
        ControlDataLayout,
        ShowBigShapeSymbol,
        ShowNeedleAllocation,
        ShowRacking,
        ShowStructureShadow,
        ShowStitchDensityScaling,
        ShowSecondStitchLength,
        ShowDrawingToolDistanceInformationControl,
        ShowWarpNeedleBar,
        IsModified,
    }
}
