namespace Phx.Components.Business
{
    /// <summary>
    /// The border of the raster form that a shape element lies on. NoBorder, which the lines set,
    /// is the None they check.
    /// </summary>
    public enum RasterBorderType
    {
        None,

        LeftBorder,

        RightBorder,

        TopBorder,

        BottomBorder,

        NoBorder = None
    }
}
