namespace Phx.Components.UI.RasterViews.ViewModels.Models
{
    /// <summary>
    /// Describes the grasper bounding rectangle edge bitflag combination (flags for updating the RasterShape because of needle combinations)
    /// </summary>
    [Flags]
    public enum GrasperBoundingPosition : byte
    {
        /// <summary>
        /// 0: no flags (an empty position flag collection)
        /// </summary>
        Undefined = 0,
        /// <summary>
        /// 1: bottom left edge 
        /// </summary>
        BottomLeft = 1,
        /// <summary>
        /// 2: bottom middle edge (X axis)
        /// </summary>
        BottomMiddle = 2,
        /// <summary>
        /// 4: bottom right edge 
        /// </summary>
        BottomRight = 4,
        /// <summary>
        /// 8: middle left edge (Y axis)
        /// </summary>
        MiddleLeft = 8,
        /// <summary>
        /// 16: middle right edge (Y axis)
        /// </summary>
        MiddleRight = 16,
        /// <summary>
        /// 32: top left edge 
        /// </summary>
        TopLeft = 32,
        /// <summary>
        /// 64: top middle edge (X axis)
        /// </summary>
        TopMiddle = 64,
        /// <summary>
        /// 128: top right edge 
        /// </summary>
        TopRight = 128
    }
}
