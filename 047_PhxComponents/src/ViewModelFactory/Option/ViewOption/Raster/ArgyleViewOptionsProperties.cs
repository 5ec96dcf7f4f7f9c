/*
 * Names Argyle view settings for Changed; with nothing added to the shared raster list, IsModified
 * follows directly at 15.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public enum ArgyleViewOptionsProperties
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
        IsModified,
    }
}
