namespace Phx.Components.UI.RasterViews.Common.Interfaces
{
    /// <summary>
    /// Represents an entity which can calculate its own z-index (in DrawingGroups).
    /// </summary>
    /// <remarks>Needed by RasterviewDrawingGroups</remarks>
    public interface IZIndexed
    {
        /// <summary>
        /// Gets the (static) z-index (in DrawingGroups).
        /// </summary>
        /// <value>The z index.</value>
        int ZIndex { get; }
    }
}
