/*
 * Names color arrange element view settings: fifteen shared raster members, then
 * ShowKnittingElementBorder at 15 and IsModified at 16, numbered implicitly from zero.
 */
namespace Phx.Components.ViewModelFactory.Option.ViewOption.Raster
{
    public enum ColorArrangeElementViewOptionProperties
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
        ShowKnittingElementBorder,
        IsModified,
    }
}
