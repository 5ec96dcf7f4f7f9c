/*
 * Wraps an IMASegment together with a WPF Rect for its drawn area, assigned after construction.
 */
using Phx.Components.Business;

namespace Phx.Components.UI.RasterViews.ViewModels.Models
{
    public class MaSegmentModel
    {
        public MaSegmentModel(IMASegment maSegment)
        {
            MaSegment = maSegment;
        }

        public IMASegment MaSegment { get; set; }
        public System.Windows.Rect UiSegmentRect { get; set; }
    }
}
