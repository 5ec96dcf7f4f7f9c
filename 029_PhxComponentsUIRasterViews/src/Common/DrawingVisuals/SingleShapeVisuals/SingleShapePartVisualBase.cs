/*
 * Common base for the visuals of a single shape. It keeps the shape-part model passed in, exposes
 * the host as a SingleShapeVisualHost by casting the base class's VisualHostBase, and holds a
 * selection flag for ISelectable.
 */
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;
using Phx.Extensions.UI;

using System.Windows;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals
{
    public class SingleShapePartVisualBase : DrawingVisualBase, ISelectable
    {
        public SingleShapePartVisualBase(SingleShapeVisualHost singleShapeVisualHost, double zoomValue, SingleShapePartModel singleShapePartModel) : base(singleShapeVisualHost, zoomValue)
        {
            this.SingleShapePartModel = singleShapePartModel;
        }

        public SingleShapePartModel SingleShapePartModel { get; }

        /// <summary>
        /// The cast reads the host stored by DrawingVisualBase. The constructor only accepts a
        /// SingleShapeVisualHost as that host.
        /// </summary>
        public SingleShapeVisualHost SingleShapeVisualHost => (SingleShapeVisualHost)VisualHostBase;

        public bool IsSelected { get; set; }
    }
}
