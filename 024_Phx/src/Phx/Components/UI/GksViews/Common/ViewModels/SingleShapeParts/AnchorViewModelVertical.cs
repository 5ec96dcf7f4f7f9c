/*
 * Defines an anchor view model that passes the shape view model, the additional shape element view
 * model and two grading points straight to AnchorViewModelBase, adding no state or behavior of its
 * own.
 */
using Phx.Components.UI.GksViews.Common.Interfaces;
using Phx.Components.UI.GksViews.Common.ViewModels.FabricPiece;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Anchors;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Extensions.UI;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts
{
    public class AnchorViewModelVertical :
        AnchorViewModelBase
    {
        /// <summary>
        /// Arguments reach the base constructor unchanged and in the same order, so the base type
        /// alone decides how the two grading points are used.
        /// </summary>
        public AnchorViewModelVertical(
            GksSingleShapeViewModel gksSingleShapeViewModel,
            AdditionalShapeElementViewModel additionalShapeElementViewModel,
            IGksGradingPoint gradingPointBaseShapeElement,
            IGksGradingPoint gradingPointAdditionalShapeElement) :
            base(gksSingleShapeViewModel, additionalShapeElementViewModel, gradingPointBaseShapeElement, gradingPointAdditionalShapeElement) { }
    }
}
