/*
 * Shared base for evidence-message pin visuals. It narrows the accepted pin model to
 * EvidencePinModelBase and adds no behaviour of its own.
 */
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.PinModels;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.PinVisuals
{
    public class EvidenceMessagePinVisualBase : PinVisualBase
    {
        protected EvidenceMessagePinVisualBase(VisualHostBase drawingViewVisualHost, double zoomValue, EvidencePinModelBase pinModelBase) : base(drawingViewVisualHost, zoomValue, pinModelBase)
        {
        }
    }
}
