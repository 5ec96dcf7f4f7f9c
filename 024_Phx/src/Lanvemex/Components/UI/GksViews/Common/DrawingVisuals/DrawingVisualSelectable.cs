/*
 * Adds selection and hit testing to view-model-backed drawing visuals and applies selection-aware
 * styling. That means the fill order below and the pen rules of
 * RestyleVisualStateBasedPenSelectable. The styling reads DrawingVisualState.IsSelected, not the
 * IsSelected property declared here.
 */
using System.Windows;
using System.Windows.Media;
using Phx.Components.Infrastructure.Selectable;
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.Resources;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    internal abstract class DrawingVisualSelectable : DrawingVisualViewModeled, ISelectable, IHitTest
    {
        internal DrawingVisualSelectable(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, SingleShapePartViewModel singleShapePartViewModelBase) : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, singleShapePartViewModelBase)
        {
        }
        #region Properties
        /// <summary>
        /// Hit testing uses the drawn Geometry unless a subclass supplies another.
        /// </summary>
        public virtual Geometry HitTestGeometry => Geometry;

        public bool IsSelected { get; set; }
        #endregion
        #region Methods
        /// <summary>
        /// A null working fill marks an unfilled shape and stays null. Otherwise the first match
        /// wins: hover plus selected, hover, echo, target, inactive as transparent, selected,
        /// related, then the standard fill. Because inactive comes before selected and related, an
        /// inactive shape shows neither unless it is hovered, an echo or a target.
        /// </summary>
        internal override void RestyleVisualStateBasedFillBrush(ref Brush fillBrush)
        {

            if (fillBrush == null)
            {
                return;
            }

            if (DrawingVisualState.IsMouseOver && DrawingVisualState.IsSelected)
            {
                fillBrush = ColorResource.MouseOverSelected;
                return;
            }

            if (DrawingVisualState.IsMouseOver)
            {
                fillBrush = ColorResource.StandardMouseOver;
                return;
            }

            if (DrawingVisualState.IsDrawingEcho)
            {
                fillBrush = ColorResource.DrawingEchoFill;
                return;
            }

            if (DrawingVisualState.IsTarget)
            {
                fillBrush = ColorResource.ActionValidTargetFill;
                return;
            }

            if (DrawingVisualState.IsInactive)
            {
                fillBrush = ColorResource.Transparent;
                return;
            }

            if (DrawingVisualState.IsSelected)
            {
                fillBrush = ColorResource.SelectedAlternative;
                return;
            }

            if (DrawingVisualState.IsRelated)
            {
                fillBrush = ColorResource.RelatedFill;
                return;
            }


            fillBrush = StandardFillBrush;
        }

        internal override void RestyleVisualStateBasedPen(Pen pen)
        {
            RestyleVisualStateBasedPenSelectable(pen);
        }
        #endregion
    }
}
