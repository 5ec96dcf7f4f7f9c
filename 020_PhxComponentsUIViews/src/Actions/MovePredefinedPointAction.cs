/*
 * Handles dragging a predefined step point on a shape line. MoveTo moves the point on screen and
 * redraws the connection line through the owner's predefined points. MoveCompleted then turns the
 * final position into a ratio point using ShapeLineDetailsHelper.GetRatio. It collects the ratio
 * points of every predefined point as integer positions and writes them into the main line's curve
 * parameters. The curve is then recalculated inside one transaction unit. MoveTo does not touch
 * RatioPoint or the curve data, so a drag only takes effect once MoveCompleted is called.
 */
#region Using Directives

using System.Linq;
using System.Windows;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.UI.Views.Helpers;
using Phx.Components.UI.Views.ShapeLineItems;
using Phx.Extensions.UI;

#endregion

namespace Phx.Components.UI.Views.Actions;

public class MovePredefinedPointAction
{
    #region Constructors

    public MovePredefinedPointAction(PredefinedStepPointViewModel predefinedStepPointViewModel)
    {
        PredefinedStepPointViewModel = predefinedStepPointViewModel;
    }

    #endregion

    #region Properties

    public PredefinedStepPointViewModel PredefinedStepPointViewModel { get; }

    #endregion

    #region Methods

    public void MoveCompleted()
    {
        if(PredefinedStepPointViewModel is null)
            return;

        var shapeLineDetailsViewModel = PredefinedStepPointViewModel.ShapeLineDetailsViewModel;
        // If the helper reports no ratio, nothing changes: RatioPoint and the stored base points
        // keep their previous values.
        if (!ShapeLineDetailsHelper.GetRatio(shapeLineDetailsViewModel, out double ratioX, out double ratioY))
            return;

        PredefinedStepPointViewModel.RatioPoint = new Point(ratioX, ratioY);
        // The array is built after this point's RatioPoint is updated, so it already holds the new
        // position. Its order follows PredefinedStepPoints.
        var predefinedPoints = PredefinedStepPointViewModel.ShapeLineDetailsViewModel.PredefinedStepPoints
            .Select(static predefinedStepPointViewModel => predefinedStepPointViewModel.RatioPoint.ToPositionInt())
            .ToArray();
        // The transaction unit, declared with using var, is disposed when the method ends, so it
        // covers both the base-point assignment and the curve recalculation.
        using var tu = new TransactionUnit(TransactionId.ShapeLineMoveStepPoint);
        {
            shapeLineDetailsViewModel.MainTableItemShapeLineViewModel!.CurveParameterForMainLine.PredefinedStepsBasePoints = predefinedPoints;

            if (false /* shapeLineDetailsViewModel.MainTableItemShapeLineViewModel.SingleShapeDataViewModel.ShapeInputType ==
                Data.PatternData.Shape.ShapeInputType.ShapeLineForShapeInstance (other version) */)
            {
                DependencyInjectionFactory.GetInstance<IShapingGrading>().SingleShapeBusiness.UpdateShapeLineGeometry(shapeLineDetailsViewModel.MainTableItemShapeLineViewModel, false,
                    ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine.TableItemShapeLineViewModelProperties.CurveParameterForMainLine);
                return;
            }

            // If no IShapingLineShape instance is returned, the curve is not recalculated, but the
            // new base points stay assigned.
            var shapingLineShapeBusiness = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
            shapingLineShapeBusiness?.ShapeLineBusiness.CalculateCurve(shapeLineDetailsViewModel.MainTableItemShapeLineViewModel!, shapeLineDetailsViewModel.MainTableItemShapeLineViewModel.ShapeCurveTypeForMainLine);
        }
    }

    public void MoveTo(Point absPosition)
    {
        var shapeLineDetailsViewModel = PredefinedStepPointViewModel?.ShapeLineDetailsViewModel;
        if (shapeLineDetailsViewModel is null)
            return;

        // Only the screen position changes here; RatioPoint and the curve parameters wait for
        // MoveCompleted.
        PredefinedStepPointViewModel!.UiCenterPoint = absPosition;
        shapeLineDetailsViewModel.CreatePredefinedConnectionLine(shapeLineDetailsViewModel.PredefinedStepPoints);
    }

    #endregion
}
