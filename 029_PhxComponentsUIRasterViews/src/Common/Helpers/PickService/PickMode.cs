namespace Phx.Components.UI.RasterViews.Common.Helpers.PickService
{
    /// <summary>
    /// Selects how stitch pickup (+/-) and double click pick stitches; All picks the whole sequence
    /// and is meant for the split view.
    /// </summary>
    public enum PickMode
    {
        /// <summary>
        /// stitch pickup: (+/-) and double click: pick stitch (same as preview setting)
        /// </summary>
        Normal,
        /// <summary>
        /// stitch pickup: (+/-) and double click: pick stitch and when exist all equally pick the opposite rotation of the pickup stitch
        /// </summary>
        WithOppositeWhenExist,
        /// <summary>
        /// stitch pickup: (+/-) and double click: pick all stitch of the sequence (to use with splitview)
        /// </summary>
        All
    }
}
