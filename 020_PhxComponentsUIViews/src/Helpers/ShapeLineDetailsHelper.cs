using System;
using System.Linq;
using System.Windows;

using Phx.Components.Data.PatternData.Shape;
using Phx.Extensions.UI;

namespace Phx.Components.UI.Views.Helpers;

/// <summary>
/// Zoom limits of the shape line details view and the conversion of a panel position into the
/// ratio coordinates of a predefined step point (the inverse of the placement in
/// ShapeLineDetailsViewModel.MoveElementsToRelativePositionInCanvas).
/// </summary>
public static class ShapeLineDetailsHelper
{
    /// <summary>
    /// Pixels per stitch when the view opens (also the fit fallback of the view model).
    /// </summary>
    public const double InitialZoom = 10;

    public const double MaxZoom = 100;

    /// <summary>
    /// Margin around the drawing, in stitches.
    /// </summary>
    public const double MarginFactor = 2;

    /// <summary>
    /// One zoom step multiplies or divides the zoom by this factor.
    /// </summary>
    public const double ZoomChangeFactor = 1.25;

    /// <summary>
    /// The ratio (percent of the box without the bind-off, Y upwards; X mirrored for a right line)
    /// of the current mouse position. False when no line is shown or its box is empty.
    /// </summary>
    public static bool GetRatio(ShapeLineDetailsViewModel viewModel, out double ratioX, out double ratioY)
    {
        return GetRatio(viewModel, viewModel.CurrentMousePosition, out ratioX, out ratioY);
    }

    /// <summary>
    /// The index at which a step point with the given ratio keeps the list in order along the line:
    /// the points run from the line's end towards its start (as the connection line draws them),
    /// so the new point goes before the first point that lies farther from the end.
    /// </summary>
    public static int GetInsertIndexForPredefinedSteps(ShapeLineDetailsViewModel viewModel, Point ratioPoint)
    {
        var points = viewModel.PredefinedStepPoints;
        var endRatioY = 100d;
        // Index 1 of the start/end points is the line's end.
        if (viewModel.StartEndPoints?.Count > 1 &&
            GetRatio(viewModel, viewModel.StartEndPoints[1].UiCenterPoint, out _, out var ratioYOfEnd))
        {
            endRatioY = ratioYOfEnd;
        }

        var distance = Math.Abs(ratioPoint.Y - endRatioY);
        var index = points.ToList().FindIndex(point => Math.Abs(point.RatioPoint.Y - endRatioY) > distance);
        return index < 0 ? points.Count : index;
    }

    private static bool GetRatio(ShapeLineDetailsViewModel viewModel, Point position, out double ratioX, out double ratioY)
    {
        ratioX = 0;
        ratioY = 0;
        var box = viewModel.MaxXYWithoutBindOff;
        if (viewModel.MainTableItemShapeLineViewModel == null || box.X <= 0 || box.Y <= 0)
            return false;

        var inBox = position.Subtract(MarginFactor * viewModel.Zoom);
        ratioY = (box.Y - inBox.Y) * 100 / box.Y;
        ratioX = viewModel.MainTableItemShapeLineViewModel.LineLocationForMainLine.Equals(LineLocation.LeftHalf)
            ? (inBox.X - viewModel.BindOffDimension.X) * 100 / box.X
            : 100 - (inBox.X * 100 / box.X);
        return true;
    }
}
