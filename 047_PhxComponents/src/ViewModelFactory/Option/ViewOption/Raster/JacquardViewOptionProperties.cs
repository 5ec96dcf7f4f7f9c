/*
 * Names Jacquard view settings for Changed: shared raster members, then two Jacquard-specific ones
 * at 15 and 16, and IsModified at 17.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public enum JacquardViewOptionProperties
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
        ShowJacquardInterimResults,
        VerticallyCombineAllNeedles,
        IsModified,
    }
}
