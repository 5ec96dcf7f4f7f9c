/*
 * Resizes a grading-point group along one rotated axis so that a dimension gets a new length, then
 * shifts the group so that a chosen reference position lands where it should; also checks the
 * start shape lines. The two scaling methods measure a current distance along the rotated axis and
 * derive a scaling factor from it. They apply that factor to the width or height of the group's
 * surrounding rectangle, pick a reference coordinate, and hand off to ScaleAndMoveHorizontal or
 * ScaleAndMoveVertical. Those two scale the group through Shaping and then move each grading point
 * and its dependents by one common offset. Every method works on the shared
 * SingleShapeDataViewModel, which the parameterised ProcessStart sets before it runs the
 * start-line checks.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business
{
    /// <summary>
    /// Die ViewModel-Klasse fuer die Funktionalitaet des Einheitsteils
    /// </summary>
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        /// <summary>
        /// Scalierung der Greifergruppe mit Bemassung fue die Musterveraenderung
        /// </summary>
        /// <param name="gp1LeftOrBottom">The gp1 left or bottom.</param>
        /// <param name="gp2RightOrTop">The gp2 right or top.</param>
        /// <param name="horizontal">if set to <c>true</c> [horizontal].</param>
        /// <param name="newDistance">Abstand der Gruppe.</param>
        /// <param name="gp1LineInfoLeftOrBottom">The gp1 line information left or bottom.</param>
        /// <param name="gp2LineInfoRightOrTop">The gp2 line information right or top.</param>
        /// <param name="rotationAngle">Winkel des Musters.</param>
        /// <returns></returns>
        private bool ScaleGroupWithDimensioning(
                    ITableItemGradingPointViewModel gp1LeftOrBottom,
                    ITableItemGradingPointViewModel gp2RightOrTop,
                    bool horizontal,
                    double newDistance,
                    ITableItemRefPositionInfoBaseViewModel gp1LineInfoLeftOrBottom,
                    ITableItemRefPositionInfoBaseViewModel gp2LineInfoRightOrTop,
                    int rotationAngle)
        {
            // Stays false when the requested distance already matches or no group is found; it
            // becomes true only after the group has actually been scaled and moved.
            var groupSized = false;

            // Gruppe wird direkt auf den Gruppen gesichert
            // und kann dann von den Business manipuliert werden,
            // ohne dass die Stammdaten veraendert werden.

            if (gp1LeftOrBottom == null || gp2RightOrTop == null
                    || gp1LeftOrBottom.GetGradingPointGroupingViewModel() == null)
            {
                return false;
            }

            // Only the group of gp1 is scaled; gp2 and the line infos serve only to measure the
            // current distance.
            var group = gp1LeftOrBottom.GetGradingPointGroupingViewModel();
            if (group == null)
            {
                return false;
            }

            // Horizontal mode measures positions with the rotated distance to the vertical axis
            // (an x value); otherwise it uses the rotated distance to the horizontal axis (a y
            // value).
            if (horizontal)
            {
                // The distance is signed: gp2 minus gp1. With gp1 at 10 cm and gp2 at 30 cm it is
                // 20; if gp2 lies on the other side it becomes negative, and so does the factor
                // below.
                var currentDistance = PositionInfoBaseExtension.GetAngledDistanceToVerticalAxis(
                        gp2LineInfoRightOrTop.DataItem.TargetPositionInCm, rotationAngle) -
                    PositionInfoBaseExtension.GetAngledDistanceToVerticalAxis(
                        gp1LineInfoLeftOrBottom.DataItem.TargetPositionInCm, rotationAngle);

                // Scaling runs only when the new distance differs from the current one; otherwise
                // nothing is changed and the method returns false.
                if (!HelpingMethods.EqualPosition(newDistance, currentDistance, double.PositiveInfinity))
                {
                    // Skalierung der Gruppe
                    var surroundingRectangle = Shaping.GradingPointGroupingBusiness
                        .GetSurroundingRectangleForSize(SingleShapeDataViewModel, gp1LeftOrBottom.GetGradingPointGroupingViewModel(), true);

                    // The rectangle is a pair of corner points, so its width is the x of the
                    // second corner minus the x of the first.
                    var widthOfSurroundingRectangle = surroundingRectangle.Item2.X - surroundingRectangle.Item1.X;

                    // Funktioniert bei full circle muster nur halb wenn es einen links und rechtsbruch gibt
                    var widthScalingFactor = newDistance / currentDistance;

                    // A current distance of 0 gives an infinite factor, or NaN when the new
                    // distance is also 0. Returning here leaves the group untouched, because
                    // nothing has been modified yet.
                    if (widthScalingFactor.Equals(double.NaN) ||
                        widthScalingFactor.Equals(double.NegativeInfinity) ||
                        widthScalingFactor.Equals(double.PositiveInfinity))
                    {
                        // Width scaling factor cannot be Nan of Infinity
                        return false;
                    }

                    // Worked example: new distance 25, current 20, so the factor is 1.25; a
                    // rectangle 8 cm wide then gets a target width of 10 cm.
                    var newWidth = widthOfSurroundingRectangle * widthScalingFactor;

                    // Verschiebung der Gruppe, welche skaliert wurde.
                    // Calculate X position of the left reference point
                    var referencePoint = group.GradingPointCollection
                        .FirstOrDefault(gp => gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes);

                    double xPosOfReferencePoint;
                    ITableItemRefPositionInfoBaseViewModel refHorizontal;

                    if (referencePoint != null)
                    {
                        // With a fixed point, the group is moved back so that this point keeps its
                        // x after scaling.
                        refHorizontal = referencePoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);

                        xPosOfReferencePoint = PositionInfoBaseExtension.GetAngledDistanceToVerticalAxis(
                            refHorizontal.DataItem.TargetPositionInCm, rotationAngle);
                    }
                    else
                    {
                        // Without a fixed point, gp1 is the anchor and its target is pulled back
                        // by half the growth, so the change is shared by both sides. Example: gp1
                        // at 10, new 25, current 20 gives 10 - 2.5 = 7.5.
                        refHorizontal = gp1LineInfoLeftOrBottom;

                        xPosOfReferencePoint = PositionInfoBaseExtension.GetAngledDistanceToVerticalAxis(
                            refHorizontal.DataItem.TargetPositionInCm, rotationAngle) -
                            ((newDistance - currentDistance) / 2);
                    }

                    // Passes the new and old widths so the scaling works on their difference, and
                    // passes the anchor line plus its target x for the move that follows.
                    ScaleAndMoveHorizontal(newWidth, widthOfSurroundingRectangle, group,
                        xPosOfReferencePoint, refHorizontal, rotationAngle);

                    groupSized = true;
                }
            }
            else
            {
                // Zuweisung des alten Abstands
                var currentDistance = PositionInfoBaseExtension.GetAngledDistanceToHorizontalAxis(
                        gp2LineInfoRightOrTop.DataItem.TargetPositionInCm, rotationAngle) -
                    PositionInfoBaseExtension.GetAngledDistanceToHorizontalAxis(
                        gp1LineInfoLeftOrBottom.DataItem.TargetPositionInCm, rotationAngle);

                if (!HelpingMethods.EqualPosition(newDistance, currentDistance, double.PositiveInfinity))
                {
                    // Skalierung der Gruppe
                    var surroundingRectangle = Shaping.GradingPointGroupingBusiness
                        .GetSurroundingRectangleForSize(SingleShapeDataViewModel, gp1LeftOrBottom.GetGradingPointGroupingViewModel(), true);

                    // Height is the y of the second corner minus the y of the first.
                    var heightOfSurroundingRectangle = surroundingRectangle.Item2.Y - surroundingRectangle.Item1.Y;

                    // Example: new 12, current 16 gives a factor of 0.75, so a rectangle 8 cm high
                    // gets a target height of 6 cm.
                    var heightScalingFactor = newDistance / currentDistance;

                    // Funktioniert bei full circle muster nur halb wenn es einen links und rechtsbruch gibt
                    if (heightScalingFactor.Equals(double.NaN) ||
                        heightScalingFactor.Equals(double.NegativeInfinity) ||
                        heightScalingFactor.Equals(double.PositiveInfinity))
                    {
                        // Height scaling factor cannot be Nan of Infinity
                        return false;
                    }

                    var newHeight = heightOfSurroundingRectangle * heightScalingFactor;

                    // Verschiebung der Gruppe, welche skaliert wurde.
                    // Calculate Y position of the reference point
                    var referencePoint = group.GradingPointCollection
                        .FirstOrDefault(gp => gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes);

                    double yPosOfReferencePoint;
                    ITableItemRefPositionInfoBaseViewModel refVertical;

                    if (referencePoint != null)
                    {
                        refVertical = referencePoint.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);

                        yPosOfReferencePoint = PositionInfoBaseExtension.GetAngledDistanceToHorizontalAxis(
                            refVertical.DataItem.TargetPositionInCm, rotationAngle);
                    }
                    else
                    {
                        refVertical = gp1LineInfoLeftOrBottom;

                        // Without such a point, gp1's y is lowered by half the distance change.
                        // Example: gp1 at 40, new 12, current 16 gives 40 - (-4 / 2) = 42.
                        yPosOfReferencePoint = PositionInfoBaseExtension.GetAngledDistanceToHorizontalAxis(
                            refVertical.DataItem.TargetPositionInCm, rotationAngle) - ((newDistance - currentDistance) / 2);
                    }

                    // The grasper position used for vertical scaling is chosen inside
                    // ScaleAndMoveVertical.
                    ScaleAndMoveVertical(newHeight, heightOfSurroundingRectangle, group,
                        yPosOfReferencePoint, refVertical, rotationAngle);

                    groupSized = true;
                }
            }

            // True only when one of the branches scaled and moved the group.
            return groupSized;
        }

        /// <summary>
        /// Skalierung der Greifergruppe mit Bemassung aus Bemassung
        /// </summary>
        /// <param name="gp1PointOfGroupToMove">The gp1 point of group to move.</param>
        /// <param name="gpFixedOfGroup">The gp fixed of group.</param>
        /// <param name="gp2OfMeasurement">The gp2 of measurement.</param>
        /// <param name="horizontal">if set to <c>true</c> [horizontal].</param>
        /// <param name="movementDistance">The movement distance.</param>
        /// <param name="gp1PointOfGroupToMoveLineInfo">The gp1 point of group to move line information.</param>
        /// <param name="rotationAngle">The rotation angle.</param>
        private bool ScaleGroupWithTwoFixingDimensionings(
                ITableItemGradingPointViewModel gp1PointOfGroupToMove,
                ITableItemGradingPointViewModel gpFixedOfGroup,
                bool horizontal,
                double movementDistance,
                ITableItemRefPositionInfoBaseViewModel gp1PointOfGroupToMoveLineInfo,
                int rotationAngle,
                ITableItemGradingPointViewModel gp2OfMeasurement)
        {
            // gp2OfMeasurement is not part of this check, yet its reference position is read
            // further down.
            if (gp1PointOfGroupToMove == null || gpFixedOfGroup == null || gp1PointOfGroupToMoveLineInfo == null)
            {
                return false;
            }

            // A zero movement changes nothing, so the method leaves before it touches the group.
            if (HelpingMethods.EqualPosition(movementDistance, 0, double.PositiveInfinity))
            {
                return false;
            }

            var group = gp1PointOfGroupToMove.GetGradingPointGroupingViewModel();

            // Gruppe wird direkt auf den Gruppen gesichert
            // und kann dann von den Business manipuliert werden,
            // ohne dass die Stammdaten veraendert werden.
            var surroundingRectangle = Shaping.GradingPointGroupingBusiness
                .GetSurroundingRectangleForSize(SingleShapeDataViewModel, gp1PointOfGroupToMove.GetGradingPointGroupingViewModel(), true);
            // The fixed point of the group is the anchor: after scaling, the group is moved so
            // that this point is back at its position from before the scaling.
            var refPosFixed = gpFixedOfGroup.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);
            // The measurement's second point is used only to decide whether the distance grows or
            // shrinks.
            var refPosMove = gp2OfMeasurement.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);

            if (horizontal)
            {
                var widthOfSurroundingRectangle = surroundingRectangle.Item2.X - surroundingRectangle.Item1.X;

                // Test if group is before or behind the line
                var posFixedX = PositionInfoBaseExtension.GetAngledDistanceToVerticalAxis(
                        refPosFixed.DataItem.TargetPositionInCm, rotationAngle);

                var posMovePointOfGroupX = PositionInfoBaseExtension.GetAngledDistanceToVerticalAxis(
                        gp1PointOfGroupToMoveLineInfo.DataItem.TargetPositionInCm, rotationAngle);

                // Unlike in ScaleGroupWithDimensioning, this distance is absolute, so the sign of
                // the movement comes only from the direction chosen below.
                var currentDistance = Math.Abs(posFixedX - posMovePointOfGroupX);

                double direction;
                // Compares the raw X of the measurement point with the rotated x of the moving
                // point. Direction is +1 (the distance grows) when the measurement point and the
                // fixed point lie on the same side of the moving point, and -1 otherwise. Example:
                // fixed at 0, moving point at 10, measurement point at 4 gives +1.
                if (refPosMove.TargetPositionInCm.X < posMovePointOfGroupX)
                {
                    if (posMovePointOfGroupX < posFixedX)
                    {
                        // before line
                        direction = -1;
                    }
                    else
                    {
                        // behind line
                        direction = 1;
                    }
                }
                else
                {
                    if (posMovePointOfGroupX < posFixedX)
                    {
                        // behind line
                        direction = 1;
                    }
                    else
                    {
                        // before line
                        direction = -1;
                    }
                }

                // Skalierung der Gruppe
                var newDistance = currentDistance + (movementDistance * direction);

                // Defaults to 1 so that a moving point lying on the fixed line (distance 0) does
                // not divide by zero; the width then falls back to the rectangle width unchanged.
                var widthScalingFactor = 1d;

                if (!currentDistance.Equals(0))
                {
                    widthScalingFactor = newDistance / currentDistance;
                }

                // Funktioniert bei full circle muster nur halb wenn es einen links und rechtsbruch gibt
                if (widthScalingFactor.Equals(double.NaN) ||
                    widthScalingFactor.Equals(double.NegativeInfinity) ||
                    widthScalingFactor.Equals(double.PositiveInfinity))
                {
                    // Width scaling factor cannot be Nan of Infinity
                    return false;
                }

                // A group with zero width cannot be scaled by a factor, so its target width
                // becomes the size of the movement. Example: width 0 and movement -3 give a width
                // of 3.
                var newWidth = Math.Abs(movementDistance);

                if (!widthOfSurroundingRectangle.Equals(0))
                {
                    // Example: width 5 and factor 1.2 give a new width of 6.
                    newWidth = widthOfSurroundingRectangle * widthScalingFactor;
                }

                // Verschiebung der Gruppe, welche skaliert wurde.
                // Calculate X position of the left reference point
                var xPosOfReferencePoint = PositionInfoBaseExtension.GetAngledDistanceToVerticalAxis(
                        refPosFixed.DataItem.TargetPositionInCm, rotationAngle);
                // Mirrors the horizontal branch of ScaleGroupWithDimensioning, but the anchor is
                // always the fixed point and no half-distance correction is applied.
                ScaleAndMoveHorizontal(newWidth, widthOfSurroundingRectangle, group,
                        xPosOfReferencePoint, refPosFixed, rotationAngle);
            }
            else
            {
                // Same flow as the horizontal branch, with heights and rotated y values.
                var heightOfSurroundingRectangle = surroundingRectangle.Item2.Y - surroundingRectangle.Item1.Y;

                // Zuweisung des alten Abstands
                var posFixedY = PositionInfoBaseExtension.GetAngledDistanceToHorizontalAxis(
                        refPosFixed.DataItem.TargetPositionInCm, rotationAngle);

                var posMovePointOfGroupY =
                    PositionInfoBaseExtension.GetAngledDistanceToHorizontalAxis(
                        gp1PointOfGroupToMoveLineInfo.DataItem.TargetPositionInCm, rotationAngle);

                var currentDistance = Math.Abs(posFixedY - posMovePointOfGroupY);
                double dir;
                // Same side rule as in the horizontal branch, applied to the raw Y of the
                // measurement point and the rotated y of the moving point.
                if (refPosMove.TargetPositionInCm.Y < posMovePointOfGroupY)
                {
                    if (posMovePointOfGroupY < posFixedY)
                    {
                        // before line
                        dir = -1;
                    }
                    else
                    {
                        // behind line
                        dir = 1;
                    }
                }
                else
                {
                    if (posMovePointOfGroupY < posFixedY)
                    {
                        // behind line
                        dir = 1;
                    }
                    else
                    {
                        // before line
                        dir = -1;
                    }
                }

                // Skalierung der Gruppe
                var newDist = currentDistance + (movementDistance * dir);

                // Defaults to 1 when the moving point already lies on the fixed line, which avoids
                // dividing by zero.
                var heightScalingFactor = 1d;
                if (!currentDistance.Equals(0))
                {
                    heightScalingFactor = newDist / currentDistance;
                }

                // Funktioniert bei full circle muster nur halb wenn es einen links und rechtsbruch gibt
                if (heightScalingFactor.Equals(double.NaN) ||
                    heightScalingFactor.Equals(double.NegativeInfinity) ||
                    heightScalingFactor.Equals(double.PositiveInfinity))
                {
                    // Height scaling factor cannot be Nan of Infinity
                    return false;
                }

                // A flat group (height 0) gets the size of the movement as its height.
                var newHeight = Math.Abs(movementDistance);
                if (!heightOfSurroundingRectangle.Equals(0))
                {
                    newHeight = heightOfSurroundingRectangle * heightScalingFactor;
                }

                // Verschiebung der Gruppe, welche skaliert wurde.
                // Calculate Y position of the reference point
                var yPosOfReferencePoint =
                    PositionInfoBaseExtension.GetAngledDistanceToHorizontalAxis(
                        refPosFixed.DataItem.TargetPositionInCm, rotationAngle);
                ScaleAndMoveVertical(newHeight, heightOfSurroundingRectangle, group,
                    yPosOfReferencePoint, refPosFixed, rotationAngle);
            }

            // Returns true once the input checks pass, even when the factor works out to 1.
            return true;
        }

        /// <summary>
        /// Skalieren und verschieben in x richtung
        /// </summary>
        /// <param name="newWidthSurroundingRectangle">The new width surrounding rectangle.</param>
        /// <param name="widthCurrentSurroundingRectangle">The width current surrounding rectangle.</param>
        /// <param name="group">The group.</param>
        /// <param name="xPosOfReferencePoint">The x position of reference point.</param>
        /// <param name="gpLineInfoRefHorizontal">The gp line information reference horizontal.</param>
        /// <param name="rotationAngle">The rotation angle.</param>
        private void ScaleAndMoveHorizontal(
            double newWidthSurroundingRectangle,
            double widthCurrentSurroundingRectangle,
            ITableItemGradingPointGroupingViewModel group,
            double xPosOfReferencePoint,
            ITableItemRefPositionInfoBaseViewModel gpLineInfoRefHorizontal,
            int rotationAngle)
        {
            // Skalierung der Gruppe
            var widthDif = newWidthSurroundingRectangle - widthCurrentSurroundingRectangle;

            // Scale group
            Shaping.GradingPointGroupingBusinessInternal.ScaleGradingPointGroupInternal(
                SingleShapeDataViewModel, group, true, widthDif, GradingPointGroupingGrasperPositions.MiddleRight);

            // Read after the scale call, so the offset measures from wherever the reference line
            // sits now to the target x. Example: target 7.5, reference at 9 after scaling, so
            // every point moves by -1.5.
            var dist = xPosOfReferencePoint -
                       PositionInfoBaseExtension.GetAngledDistanceToVerticalAxis(
                           gpLineInfoRefHorizontal.DataItem.TargetPositionInCm, rotationAngle);

            // Each grading point of the group is moved separately, together with the points that
            // depend on it, by the same x offset.
            foreach (var gp in group.GradingPointCollection)
            {
                // The list starts with the current point and is handed to
                // GetDependentGpsForGrading; whatever is in it afterwards gets filtered and moved.
                IList<ITableItemGradingPointViewModel> selectedGps =
                    new List<ITableItemGradingPointViewModel> { gp };

                Shaping.SingleShapeBusinessBaseInternal.GetDependentGpsForGrading(SingleShapeDataViewModel,
                    selectedGps, true, null, false, group);

                // Iterates over a copy so that items can be removed from the list during the loop.
                // Other points of the same group are removed because the outer loop moves each of
                // them itself, which keeps them from being moved twice.
                foreach (var selectedGp in selectedGps.ToList())
                {
                    if (selectedGp != gp && selectedGp.GetGradingPointGroupingViewModel() == gp.GetGradingPointGroupingViewModel())
                    {
                        selectedGps.Remove(selectedGp);
                    }
                }

                // Moves only along x (dy is 0).
                Shaping.SingleShapeBusinessBaseInternal.MoveGpsInternal(SingleShapeDataViewModel, selectedGps, dist, 0, false);
            }
        }

        /// <summary>
        /// Skalieren und verschieben in y richtung
        /// </summary>
        /// <param name="newHeightSurroundingRectangle">The new height surrounding rectangle.</param>
        /// <param name="heightCurrentSurroundingRectangle">The height current surrounding rectangle.</param>
        /// <param name="group">The group.</param>
        /// <param name="yPosOfReferencePoint">The y position of reference point.</param>
        /// <param name="gpLineInfoRefVertical">The gp line information reference vertical.</param>
        /// <param name="rotationAngle">The rotation angle.</param>
        private void ScaleAndMoveVertical(
            double newHeightSurroundingRectangle,
            double heightCurrentSurroundingRectangle,
            ITableItemGradingPointGroupingViewModel group,
            double yPosOfReferencePoint,
            ITableItemRefPositionInfoBaseViewModel gpLineInfoRefVertical,
            int rotationAngle)
        {
            // Same flow as ScaleAndMoveHorizontal. The group is scaled vertically by the height
            // difference with the TopMiddle grasper, where the horizontal case uses MiddleRight.
            var heightDif = newHeightSurroundingRectangle - heightCurrentSurroundingRectangle;

            // Scale group
            Shaping.GradingPointGroupingBusinessInternal.ScaleGradingPointGroupInternal(
                SingleShapeDataViewModel, group, false, heightDif, GradingPointGroupingGrasperPositions.TopMiddle);

            // Computed after scaling, so the offset brings the reference line to the target y from
            // its scaled position.
            var dist = yPosOfReferencePoint -
                        PositionInfoBaseExtension.GetAngledDistanceToHorizontalAxis(
                            gpLineInfoRefVertical.DataItem.TargetPositionInCm, rotationAngle);

            // Every group point and its dependents get the same y offset.
            foreach (var gp in group.GradingPointCollection)
            {
                IList<ITableItemGradingPointViewModel> selectedGps =
                    new List<ITableItemGradingPointViewModel> { gp };

                Shaping.SingleShapeBusinessBaseInternal.GetDependentGpsForGrading(SingleShapeDataViewModel,
                    selectedGps, false, null, false, group);

                // Works on a snapshot for safe removal. Other members of the same group are
                // removed, compared by reference, because each of them gets its own pass of the
                // outer loop.
                foreach (var selectedGp in selectedGps.ToList())
                {
                    if (!ReferenceEquals(selectedGp, gp) && ReferenceEquals(selectedGp.GetGradingPointGroupingViewModel(),
                                                                      gp.GetGradingPointGroupingViewModel()))
                    {
                        selectedGps.Remove(selectedGp);
                    }
                }

                // Moves only along y (dx is 0).
                Shaping.SingleShapeBusinessBaseInternal.MoveGpsInternal(SingleShapeDataViewModel, selectedGps, 0, dist, false);
            }
        }

        /// <summary>
        /// Copy the Values of the IsStart ShapeLines to all three Sizes
        /// </summary>
        /// <param name="singleShapeDataViewModelPara"> SingleShapeDataViewModel which needs the Values copied to</param>
        internal void ProcessStart(ISingleShapeDataViewModel singleShapeDataViewModelPara)
        {
            // The shared field has to be set first, because ProcessStart and the methods it calls
            // read SingleShapeDataViewModel rather than take a parameter.
            SingleShapeDataViewModel = singleShapeDataViewModelPara;
            ProcessStart();
        }

        /// <summary>
        /// Copy the Values of the IsStart ShapeLines to all three Sizes
        /// </summary>
        private void ProcessStart()
        {
            // Starts as true; each of the three checks below can clear it, and the result goes on
            // to ProcessIsStartGeometry.
            bool totalDataConsistency = true;
            // Start lines are main lines marked as start; the left-half and right-half lists are
            // subsets of this list and are used only to set the offset.
            var isStartMainLine = SingleShapeDataViewModel.TableShapeLineViewModel.Items
                .Where(sl => sl.IsMainLine && sl.IsStartForMainLine).ToList();
            var isStartLeftHalf = SingleShapeDataViewModel.TableShapeLineViewModel.Items
                .Where(sl => sl.IsMainLine && sl.IsStartForMainLine && sl
                    .LineLocationForMainLine == Data.PatternData.Shape.LineLocation.LeftHalf).ToList();
            var isStartRightHalf = SingleShapeDataViewModel.TableShapeLineViewModel.Items
                .Where(sl => sl.IsMainLine && sl.IsStartForMainLine && sl
                    .LineLocationForMainLine == Data.PatternData.Shape.LineLocation.RightHalf).ToList();

            // Reset first, so that the offset is 0 when no start line lies in either half.
            SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView = 0;
            // When there are start lines in both halves, the left-half branch wins and the right
            // half is not looked at.
            if (isStartLeftHalf.Any())
            {
                SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView = SingleShapeDataViewModel
                    .TableShapeLineViewModel.Items.Where(sl => sl.IsStartForMainLine && sl.IsMainLine &&
                                    false /* sl.LineLocationForMainLine == Data.PatternData.Shape.LineLocation.Full (other version) */ &&
                                    sl.LineSizeYInStitches >= 0)
                    .Select(line => line.LineSizeYInStitches).Concat(new[] { 0 }).Sum();

            }
            else if (isStartRightHalf.Any())
            {
                // Sums the non-negative Y sizes of the right-half start lines; the appended 0
                // keeps the sum defined when none qualify. Example: Y sizes 3, -2 and 5 give 8.
                SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView = SingleShapeDataViewModel
                    .TableShapeLineViewModel.Items
                    .Where(sl => sl.IsStartForMainLine && sl.IsMainLine && sl.LineLocationForMainLine == Data.PatternData.Shape.LineLocation.RightHalf && sl.LineSizeYInStitches >= 0)
                    .Select(line => line.LineSizeYInStitches).Concat(new[] { 0 }).Sum();
            }

            // Start lines must come in an even number; with three start lines, all three are
            // flagged as inconsistent.
            if ((isStartMainLine.Count % 2) != 0)
            {
                foreach (var isStartLine in isStartMainLine)
                {
                    isStartLine.ErrorState = Data.PatternData.Tables.ShapeLineErrorState.StartDataInconsitent;
                    totalDataConsistency = false;
                }
            }

            // A start line must have no X size; each line that breaks this rule is flagged on its
            // own.
            if (isStartMainLine.Count > 0)
            {
                foreach (var singleShapeLine in isStartMainLine)
                {
                    if (singleShapeLine.LineSizeXInStitches != 0)
                    {
                        singleShapeLine.ErrorState = Data.PatternData.Tables.ShapeLineErrorState.StartDataInconsitent;
                        totalDataConsistency = false;
                    }
                }
            }

            // Each start line needs at least one other start line with the same absolute Y size.
            // Example: sizes 4, -4 and 5 pair 4 with -4 and flag only 5. Every line is compared
            // with every other one.
            foreach (ITableItemShapeLineViewModel lineOne in isStartMainLine)
            {
                var equalLine = false;
                foreach (ITableItemShapeLineViewModel lineTwo in isStartMainLine)
                {
                    if (lineOne != lineTwo && (Math.Abs(lineOne.LineSizeYInStitches) == Math.Abs(lineTwo.LineSizeYInStitches)))
                    {
                        equalLine = true;
                        break;
                    }
                }
                // Lines already flagged by an earlier check stay flagged; this check can only add
                // flags, never clear them.
                if (!equalLine)
                {
                    lineOne.ErrorState = Data.PatternData.Tables.ShapeLineErrorState.StartDataInconsitent;
                    totalDataConsistency = false;
                }
            }

            // The geometry step gets all start lines, including flagged ones, together with the
            // combined consistency result.
            ProcessIsStartGeometry(isStartMainLine, totalDataConsistency);
        }
    }
}
