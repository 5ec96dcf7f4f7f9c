/*
 * Base for raster shape visuals. It keeps the part model the visual was built from, exposes its
 * host as a RasterShapeVisualHost, and carries a selection flag for ISelectable.
 */
using System.Windows;
using Phx.Components.Business;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.RasterViews.Common.Helpers;
using Phx.Components.UI.RasterViews.Common.Interfaces;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.RasterShapeModels;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.RasterShapeVisuals
{
    public class RasterShapeVisualBase
        : DrawingVisualBase, ISelectable
    {
        public RasterShapeVisualBase(VisualHostBase visualHostBase,
                                     double zoomValue,
                                     RasterShapePartModel rasterShapePartModel)
            : base(visualHostBase, zoomValue)
        {
            RasterShapePartModel = rasterShapePartModel;
        }

        public RasterShapePartModel RasterShapePartModel { get; }
        /// <summary>
        /// The cast throws if the visual was created with a host of another type.
        /// </summary>
        public RasterShapeVisualHost RasterShapeVisualHost =>
            (RasterShapeVisualHost)VisualHostBase;

        /// <summary>
        /// This is a plain flag. Setting it doesn't redraw anything by itself.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
