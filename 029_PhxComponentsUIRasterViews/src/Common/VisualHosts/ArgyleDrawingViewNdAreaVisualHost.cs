namespace Phx.Components.UI.RasterViews.Common.VisualHosts
{
    /// <summary>
    ///     Für Argyleansichten. Wird von
    ///     <see
    ///         cref="Phx.Components.UI.RasterViews.Common.VisualHosts.DrawingViewNdAreaVisualHost" />
    ///     abgeleitet.
    /// </summary>
    public class ArgyleDrawingViewNdAreaVisualHost : DrawingViewNdAreaVisualHost
    {
        #region Constructors

        // ReSharper disable EmptyConstructor
        public ArgyleDrawingViewNdAreaVisualHost()
        // ReSharper restore EmptyConstructor
        {
            // empty
        }

        #endregion
    }
}
