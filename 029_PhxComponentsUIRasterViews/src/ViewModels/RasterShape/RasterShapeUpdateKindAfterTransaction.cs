namespace Phx.Components.UI.RasterViews.ViewModels.RasterShape
{
    /// <summary>
    /// describes the updatable elements of a RasterShape after every transaction
    /// </summary>
    [Flags]
    public enum RasterShapeUpdateKindAfterTransaction : Int16
    {
        /// <summary>RasterShape contour can be updated lazily</summary>
        Ignore = 0,
        /// <summary>RasterShape contour can be updated instantly for seamless pattern transactions</summary>
        RasterShapeContour = 1,
        /// <summary>shape layer can be updated instantly when camera view mode has changed</summary>
        SetShapeLayerVisible = 2
    }
}
