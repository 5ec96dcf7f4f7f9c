/*
 * Adds a stored UI position and state-based fill colours to moveable point visuals. MoveAbsoluteTo
 * stores the new position before the base method rebuilds the geometry from it.
 * RestyleVisualStateBasedFillBrush replaces the fill according to the drawing state, working
 * through the states in a fixed order of priority.
 */
using Phx.Components.UI.RasterViews.Common.Resources;
using Phx.Components.UI.RasterViews.Common.VisualHosts;
using Phx.Components.UI.RasterViews.ViewModels.Models.SingleShape;

using System.Windows;
using System.Windows.Media;

namespace Phx.Components.UI.RasterViews.Common.DrawingVisuals.SingleShapeVisuals
{
    public abstract class SingleShapePointVisualMoveable : SingleShapePartVisualMoveable
    {
        internal SingleShapePointVisualMoveable(SingleShapeVisualHost singleShapeVisualHost, double zoomValue,
            SingleShapePartModel singleShapePartModel)
           : base(singleShapeVisualHost, zoomValue, singleShapePartModel)
        {
            TranslateTransform = new TranslateTransform(0, 0);
        }

        public Point UiPointInStitches
        {
            get;
            set;
        }

        public override void MoveAbsoluteTo(System.Windows.Point newPosition)
        {
            // The position must be stored before base.MoveAbsoluteTo, because that call runs
            // CreateGeometry, which reads UiPointInStitches.
            UiPointInStitches = newPosition;

            base.MoveAbsoluteTo(newPosition);
        }

        /// <summary>
        /// A null fill is left as it is, so shapes drawn without a fill stay unfilled in every
        /// state.
        /// </summary>
        internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
        {
            if (fillBrush is null)
            {
                return;
            }

            // The checks run in priority order. Hover together with selection gives white; hover
            // alone gives the mouse-over fill; then come echo, target, selected, related and
            // standard. If no flag is set, the brush passed in is kept.
            if (this.DrawingVisualState.IsMouseOver && this.DrawingVisualState.IsSelected)
            {
                fillBrush = Brushes.White;
            }
            else if (this.DrawingVisualState.IsMouseOver)
            {
                fillBrush = ColorResources.StandardMouseOverFill;
            }
            else if (this.DrawingVisualState.IsDrawingEcho)
            {
                fillBrush = ColorResources.DrawingEchoFill;
            }
            else if (this.DrawingVisualState.IsTarget)
            {
                // For target and related states, a point whose StandardFillBrush is null gets a
                // transparent fill instead of the highlight colour.
                fillBrush = this.StandardFillBrush != null ? ColorResources.ActionValidTargetFill : ColorResources.Transparent;
            }
            else if (this.DrawingVisualState.IsSelected)
            {
                fillBrush = Brushes.White;
            }
            else if (this.DrawingVisualState.IsRelated)
            {
                fillBrush = this.StandardFillBrush != null ? ColorResources.RelatedFill : ColorResources.Transparent;
            }
            else if (this.DrawingVisualState.IsStandard)
            {
                fillBrush = this.StandardFillBrush ?? ColorResources.Transparent;
            }
        }
    }
}
