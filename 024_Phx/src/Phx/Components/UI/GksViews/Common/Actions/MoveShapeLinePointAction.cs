/*
 * Lets the user drag a main shape line point while temporary echo lines follow it. The constructor
 * draws two MainShapeLineEcho visuals for the dragged point, one from the point before it and one
 * to the point after it. It draws the same pair for the point mirrored on the vertical origin axis
 * when that point is found. It then removes the real MainShapeLine visuals tied to those points
 * from the host's VisualCollection. Each MoveDelta lets the base class move the point and then
 * redraws every echo, and MoveCompleted lets the base finish and then removes all echoes.
 */
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.GksViews.Common.DrawingVisualHosts;
using Phx.Components.UI.GksViews.Common.DrawingVisuals;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Extensions;
using Phx.Extensions.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Phx.Components.UI.GksViews.Common.Actions;

internal class MoveShapeLinePointAction : MoveGradingPointActionBase<MainShapeLinePointMoveable>
{
    internal MoveShapeLinePointAction(SingleShapeVisualHostBase singleShapeVisualHostBase,
        MainShapeLinePointMoveable movingMainShapeLinePoint) : base(singleShapeVisualHostBase, movingMainShapeLinePoint)
    {
        CreateShapeLineEcho(singleShapeVisualHostBase, movingMainShapeLinePoint);

        var mainLinePointViewModel = movingMainShapeLinePoint.MainShapeLinePointViewModel;

        // Create an echo for the mirrored point anyway: it will work even if
        // the mirrored point has a Optional symmetry to the point being moved.
        var mirroredGradingPoint = movingMainShapeLinePoint.MainShapeLinePointViewModel.ShapingBase.GradingPointBusiness
            .GetMirroredGradingPointOfVerticalOriginAxis(
                movingMainShapeLinePoint.MainShapeLinePointViewModel.TableItemGradingPointViewModel);
        // Both conditions must hold: the table item must be flagged as mirrored and the business
        // lookup must return a mirrored grading point. Otherwise this constructor does not set
        // MirroredPoint, and only one pair of echoes is drawn.
        if (mainLinePointViewModel.TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis && mirroredGradingPoint != null)
        {
            // get all grading points with this table item
            var relatedMainShapeLinePoints = singleShapeVisualHostBase.VisualCollection.OfType<MainShapeLinePointMoveable>()
                .Where(item => item.MainShapeLinePointViewModel.ShapeElementDataViewModel.Equals(mainLinePointViewModel.ShapeElementDataViewModel))
                .ToList();
            // The mirror is matched by table item among the visuals with the same shape element
            // data. If none matches, MirroredPoint is null and no second pair of echoes is made.
            MirroredPoint = relatedMainShapeLinePoints.FirstOrDefault(item => item.MainShapeLinePointViewModel.TableItemGradingPointViewModel.Equals(mirroredGradingPoint));

            if (MirroredPoint != null)
            {
                CreateShapeLineEcho(singleShapeVisualHostBase, MirroredPoint);
            }
        }

        // This must run after MirroredPoint is set, because GradingPointsToRemove reads it to
        // remove the mirror's lines as well.
        RemoveOriginMainShapeLines();
    }

    public override void MoveCompleted()
    {
        base.MoveCompleted();

        // The echoes are copied to a list first, so the collection is not changed while OfType
        // enumerates it. Every echo in the host is removed, not only the ones this action made.
        var shapeLineEchos = SingleShapeVisualHostBase.VisualCollection.OfType<MainShapeLineEcho>().ToList();
        SingleShapeVisualHostBase.VisualCollection.RemoveRange(shapeLineEchos);
    }

    public override void MoveDelta(Point delta)
    {
        // The base move runs first, so the echoes that hold the point visuals redraw after the
        // point has moved.
        base.MoveDelta(delta);
        SingleShapeVisualHostBase.VisualCollection.OfType<MainShapeLineEcho>()
            .ForEach(item => item.InitiateDrawing());
    }

    /// <summary>
    /// Adds two echoes around one point. The first runs from the point of the same shape element
    /// whose next line is this point's line and which lies in the same half, to this point. The
    /// second runs from this point to a point on its next line. Returns without drawing anything
    /// when the visual or its view model is not a main shape line point.
    /// </summary>
    private static void CreateShapeLineEcho(SingleShapeVisualHostBase singleShapeVisualHostBase,
        GradingPointBase gradingPointBaseToMove)
    {
        if (gradingPointBaseToMove is not MainShapeLinePointMoveable shapeLinePointToMoveVisual)
        {
            return;
        }

        if (shapeLinePointToMoveVisual.SingleShapePartViewModelBase is not MainShapeLinePointViewModel shapeLinePointToMoveModel)
        {
            return;
        }

        // Find current point data

        var relatedMainShapeLinePoints = singleShapeVisualHostBase.VisualCollection.OfType<MainShapeLinePointMoveable>()
            .Where(item => item.MainShapeLinePointViewModel.ShapeElementDataViewModel.Equals(shapeLinePointToMoveModel.ShapeElementDataViewModel))
            .ToList();

        MainShapeLinePointMoveable? startPoint = null;

        foreach (var mainShapeLinePointVisual in relatedMainShapeLinePoints)
        {
            // Find point from previous line by comparing given next lines and its halfs
            if (mainShapeLinePointVisual.MainShapeLinePointViewModel.NextMainShapeLineViewModel == null 
                || !mainShapeLinePointVisual.MainShapeLinePointViewModel.NextMainShapeLineViewModel.Equals(shapeLinePointToMoveModel.MainShapeLineViewModel))
            {
                continue;
            }

            // Only a candidate on the same half as the moved point is taken, so a left-half point
            // is never joined to a right-half one.
            if (mainShapeLinePointVisual.MainShapeLinePointViewModel.IsCurrentPointLocationLeftHalf.Equals(shapeLinePointToMoveVisual.MainShapeLinePointViewModel.IsCurrentPointLocationLeftHalf))
            {
                startPoint = mainShapeLinePointVisual;
                break;
            }
        }

        // When no candidate matched, the last related point in collection order becomes the start.
        if (startPoint == null && true /* other version: !shapeLinePointToMoveVisual.MainShapeLinePointViewModel.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.CarriageLine) (ShapeElementType holds no CarriageLine) */) 
        {
            // Fallback: Get last point from previous line if the point we are moving not appears as defined

            startPoint = relatedMainShapeLinePoints.Last();
        }

        var shapeLineFirstEcho = new MainShapeLineEcho(
            singleShapeVisualHostBase.Zoom,
            singleShapeVisualHostBase.ZoomRescalingFactor,
            singleShapeVisualHostBase.VisualOffsetOfDrawingVisuals,
            singleShapeVisualHostBase.RotationAngle)
        {
            StartMainShapeLinePointVisual = startPoint,
            EndMainShapeLinePointVisual = shapeLinePointToMoveVisual
        };

        singleShapeVisualHostBase.VisualCollection.Add(shapeLineFirstEcho);

        // Remove point if this has the same position as the new one
        if (shapeLinePointToMoveModel.IsLastGradingPoint)
        {
            // Other last grading points of this element are removed from the host while dragging.
            // The local list still holds them, so the next-point search below can still pick one
            // of them.
            relatedMainShapeLinePoints.Where(item => item.GksGradingPointViewModel.IsLastGradingPoint && !item.Equals(shapeLinePointToMoveVisual))
                .ForEach(item =>
                {
                    singleShapeVisualHostBase.VisualCollection.Remove(item);
                });
        }

        var shapeLineSecondEcho = new MainShapeLineEcho(
            singleShapeVisualHostBase.Zoom,
            singleShapeVisualHostBase.ZoomRescalingFactor,
            singleShapeVisualHostBase.VisualOffsetOfDrawingVisuals,
            singleShapeVisualHostBase.RotationAngle);

        // Not all shape lines have a next shape line (e.g. carriage line).
        MainShapeLineViewModelBase? nextMainShapeLineModel = shapeLinePointToMoveModel.NextMainShapeLineViewModel;
        MainShapeLinePointMoveable? nextPoint = null;
        if (shapeLinePointToMoveModel.IsLastGradingPoint)
        {
            // To speed up searching: Do it only if more than one point has the same position: 
            // in this case, there might be (possible?) more next lines what might be the wrong one.
            if (relatedMainShapeLinePoints.Count(item => item.GksGradingPointViewModel.IsLastGradingPoint) > 1)
            {
                nextPoint = relatedMainShapeLinePoints.FirstOrDefault(item => item.MainShapeLinePointViewModel.NextMainShapeLineViewModel != null && item.MainShapeLinePointViewModel.NextMainShapeLineViewModel.Equals(nextMainShapeLineModel) && item.MainShapeLinePointViewModel.IsCurrentPointLocationLeftHalf == nextMainShapeLineModel.IsLineLocationLeftHalf);
            }
        }

        if (nextPoint == null)
        {
            // Otherwise the first related point that belongs to the next line is taken.
            nextPoint = relatedMainShapeLinePoints.FirstOrDefault(item => item.SingleShapePartViewModelBase != null && item.MainShapeLinePointViewModel.MainShapeLineViewModel.Equals(nextMainShapeLineModel));
        }

        if (nextPoint != null)
        {
            shapeLineSecondEcho.EndMainShapeLinePointVisual = nextPoint;
        }
        else
        {
            // If no point belongs to the next line, for example when there is no next line, the
            // echo ends at the first related point.
            shapeLineSecondEcho.EndMainShapeLinePointVisual =
                relatedMainShapeLinePoints.First();
        }

        shapeLineSecondEcho.StartMainShapeLinePointVisual
            = shapeLinePointToMoveVisual;

        singleShapeVisualHostBase.VisualCollection.Add(shapeLineSecondEcho);
    }

    /// <summary>
    /// Lazily yields the table items whose lines must be hidden: the dragged point's own table item
    /// and its next line's table item. It then yields the same two for MirroredPoint, when
    /// MirroredPoint is set and has a main shape line point view model.
    /// </summary>
    private IEnumerable<ITableItemGradingPointViewModel> GradingPointsToRemove()
    {
        var actualMainShapeLinePointViewModel = DrawingVisual.MainShapeLinePointViewModel;

        if (actualMainShapeLinePointViewModel == null)
        {
            yield break;
        }

        yield return actualMainShapeLinePointViewModel.TableItemGradingPointViewModel;

        if (actualMainShapeLinePointViewModel.NextMainShapeLineViewModel != null)
        {
            yield return actualMainShapeLinePointViewModel.NextMainShapeLineViewModel.TableItemGradingPointViewModel;
        }

        if (MirroredPoint == null)
        {
            yield break;
        }

        actualMainShapeLinePointViewModel = MirroredPoint.SingleShapePartViewModelBase as MainShapeLinePointViewModel;
        if (actualMainShapeLinePointViewModel == null)
        {
            yield break;
        }

        yield return actualMainShapeLinePointViewModel.TableItemGradingPointViewModel;

        if (actualMainShapeLinePointViewModel.NextMainShapeLineViewModel != null)
        {
            yield return actualMainShapeLinePointViewModel.NextMainShapeLineViewModel.TableItemGradingPointViewModel;
        }
    }

    private IEnumerable<MainShapeLine> LinesToRemove()
    {
        // Lines are first matched by shape element type, not by element data. They are then kept
        // only if their table item is among those yielded by GradingPointsToRemove.
        var actualShapeLines =
            SingleShapeVisualHostBase.VisualCollection.OfType<MainShapeLine>().Where(d => d.MainShapeLineViewModel.ShapeElementDataViewModel.ShapeElementType.Equals(DrawingVisual.MainShapeLinePointViewModel.ShapeElementDataViewModel.ShapeElementType));

        var gradingPointsToRemove = GradingPointsToRemove();
        return actualShapeLines.Where(item => gradingPointsToRemove.Contains(item.MainShapeLineViewModel.TableItemGradingPointViewModel));
    }

    private void RemoveOriginMainShapeLines()
    {
        // ToList runs the query before any removal, so the lazy filter over VisualCollection is
        // not enumerated while the collection changes.
        LinesToRemove().ToList().ForEach(item => SingleShapeVisualHostBase.VisualCollection.Remove(item));
    }
}
