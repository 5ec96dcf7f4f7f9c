namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals;

/// <summary>
/// Marks the grid visuals of the raster views (<see cref="DrawingVisualBase"/> and the visuals derived
/// from it), so that a visual host can pick out the visuals of one kind to create or clean up.
/// </summary>
public interface IDrawingVisualBase
{
}
