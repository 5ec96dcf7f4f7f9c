/*
 * Pairs a WPF Geometry with the Brush used to fill it; both are set by the constructor and stay
 * mutable afterwards.
 */
using System.Windows.Media;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public class ContourGeometry
    {
        public ContourGeometry(Geometry geometry, Brush fillBrush)
        {
            Geometry = geometry;
            FillBrush = fillBrush;
        }

        public Geometry Geometry { get; set; }

        public Brush FillBrush { get; set; }
    }
}
