/*
 * Names expanded view settings; ShowWarpNeedleBar sits at 12, so ShowStitchDensityScaling is 13
 * here but 12 in the other raster enums.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public enum ExpandedViewOptionProperties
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
    ShowWarpNeedleBar,
    ShowStitchDensityScaling,
    ShowSecondStitchLength,
    ShowDrawingToolDistanceInformationControl,
    ShowRasterformSymbols,
    ShowCollapsedState,
    IsModified,
  }
}
