/*
 * Variant of the Nd area behavior for the CaMa search area. Moves go to the CaMaViewViewModel
 * search-area update instead of the base Nd-area update. Leaving runs the base reset first and
 * then clears the search hover cell.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Phx.Components.UI.RasterViews.ViewModels;

namespace Phx.Components.UI.RasterViews.Common.Behaviors
{
    internal class MouseMoveNdSearchAreaBehavior : MouseMoveNdAreaBehavior
    {
        /// <summary>
        /// Replaces the base handler entirely instead of calling it, so the base Nd-area view-model
        /// update does not run here.
        /// </summary>
        protected override void AssociatedObjectOnPreviewMouseMove(object sender, MouseEventArgs e)
        {
            Point relativePosition = e.GetPosition(ViewportReferencePositionElement);
            MousePosRelativeToViewportNdAreaX = relativePosition.X;
            MousePosRelativeToViewportNdAreaY = relativePosition.Y;

            if (AssociatedObject.DataContext is CaMaViewViewModel viewModel)
            {
                viewModel.UpdateCurrentMousePositionPropertiesInCaMaSearchArea(relativePosition);
            }

            SetToolTipOffset(sender, e);
        }

        protected override void AssociatedObjectOnMouseLeave(object sender, MouseEventArgs e)
        {
            base.AssociatedObjectOnMouseLeave(sender, e);

            if (AssociatedObject.DataContext is CaMaViewViewModel viewModel)
            {
                viewModel.MouseHoverCellRectNdSearchArea = new Rect();
            }
        }
    }
}
