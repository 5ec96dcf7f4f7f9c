/*
 * Ties a drawing visual to its shape-part view model. The visual starts active only when the view
 * model's IsSingleShapeForActiveSize is true.
 */
using System.Windows;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;

namespace Phx.Components.UI.GksViews.Common.DrawingVisuals
{
    public abstract class DrawingVisualViewModeled : DrawingVisualBase
    {
        protected DrawingVisualViewModeled(double zoomValue, double zoomRescalingFactor, Point visualOffsetOfDrawingVisuals, int rotationAngle, SingleShapePartViewModel singleShapePartViewModelBase) : base(zoomValue, zoomRescalingFactor, visualOffsetOfDrawingVisuals, rotationAngle, singleShapePartViewModelBase.GksSingleShapeViewModel.IsSingleShapeForActiveSize)
        {
            SingleShapePartViewModelBase = singleShapePartViewModelBase;
        }

        /// <summary>
        /// Set once at construction.
        /// </summary>
        internal SingleShapePartViewModel SingleShapePartViewModelBase { get; }
    }
}
