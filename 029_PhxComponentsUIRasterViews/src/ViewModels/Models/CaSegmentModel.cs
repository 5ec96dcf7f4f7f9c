/*
 * Wraps an ICASegment together with a WPF Rect for its drawn area, assigned after construction.
 */
using Phx.Components.Business;

namespace Phx.Components.UI.RasterViews.ViewModels.Models
{
    public class CaSegmentModel
    {
        public CaSegmentModel(ICASegment caSegment)
        {
            CaSegment = caSegment;
        }

        public ICASegment CaSegment { get; set; }
        public System.Windows.Rect UiSegmentRect { get; set; }
    }
}
