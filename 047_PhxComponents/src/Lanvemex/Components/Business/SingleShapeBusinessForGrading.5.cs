/*
 * Grades a single shape piece for one shape size: it moves grading points to match size-specific
 * dimensionings, position dependencies and mirroring, and keeps the two end lines of a shape
 * element lined up. ProcessDimensionsOnGradingPoint applies each measurement to the point at the
 * far end of a concrete dimensioning. It then applies position dependencies, and uses mirroring
 * for any axis that no dimensioning covered. ProcessDependingGp mirrors dependent points, skipping
 * point and direction pairs found in the processedGpAndDirection collection.
 * MoveLeftAndOrRightPointHorizontalToDistance divides a horizontal move between two points, and
 * GetOtherFixedGpOfGroup looks for an anchor point in a grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Business.Grading;
using Phx.Components.Business.Extensions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Extensions.UI;

namespace Phx.Components.Business
{
    partial class SingleShapeBusinessForGrading
        : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        #region Private Functions

        /// <summary>
        /// Spreads a horizontal move of horizontalPointMovementDistance over the left and right
        /// grading points; the left point takes the negative share and the right point the positive
        /// share. The ref flags are only ever set to true, never reset, so the caller must
        /// initialise them. Nothing moves when both lines have X fixed for all sizes or when the
        /// distance equals zero.
        /// </summary>
        private void MoveLeftAndOrRightPointHorizontalToDistance(ITableItemRefPositionInfoBaseViewModel leftLineInfo, ITableItemRefPositionInfoBaseViewModel rightLineInfo, double horizontalPointMovementDistance, ref bool pointLeftMoved, ref bool pointRightMoved, int rotationAngle, ITableItemGradingPointViewModel gpLeft, ITableItemGradingPointViewModel gpRight)
        {
            if(leftLineInfo.IsAbsolutePositionXFixedAllSizes && rightLineInfo.IsAbsolutePositionXFixedAllSizes)
            {
                return;
            }
            if (horizontalPointMovementDistance.EqualPosition(0, double.PositiveInfinity))
            {
                return;
            }
            // When exactly one side has already been moved internally, the other side absorbs the
            // whole distance, so the side already moved keeps its position.
            if (leftLineInfo.IsAbsolutePositionXMovedInternal != rightLineInfo.IsAbsolutePositionXMovedInternal)
            {
                if (!leftLineInfo.IsAbsolutePositionXMovedInternal)
                {
                    MoveGpAndDependingGpToPositionWithOffset(gpLeft, gpRight, true, leftLineInfo.DataItem.TargetPositionInCm, -horizontalPointMovementDistance, leftLineInfo, rotationAngle, false, false);
                    pointLeftMoved = true;
                }
                else
                {
                    MoveGpAndDependingGpToPositionWithOffset(gpRight, gpLeft, true, rightLineInfo.DataItem.TargetPositionInCm, horizontalPointMovementDistance, rightLineInfo, rotationAngle, false, false);
                    pointRightMoved = true;
                }
            }
            else
            {
                // Neither side or both sides have moved, so the move is split evenly: a distance
                // of 4 moves the left point by -2 and the right point by +2.
                MoveGpAndDependingGpToPositionWithOffset(gpLeft, gpRight, true, leftLineInfo.DataItem.TargetPositionInCm, -horizontalPointMovementDistance / 2, leftLineInfo, rotationAngle, false, false);
                MoveGpAndDependingGpToPositionWithOffset(gpRight, gpLeft, true, rightLineInfo.DataItem.TargetPositionInCm, horizontalPointMovementDistance / 2, rightLineInfo, rotationAngle, false, false);
                pointLeftMoved = pointRightMoved = true;
            }
        }

        /// <summary>
        /// Returns true when any position calculation reports a change; a null point returns false.
        /// processedHorizontal and processedVertical record which axes a dimensioning covered, so
        /// the dependency and mirroring steps below only fill in axes left open.
        /// </summary>
        private bool ProcessDimensionsOnGradingPoint(ITableItemGradingPointViewModel gradingPoint, IShapeSizeDataViewModel shapeSizeDataViewModel, MeasurementsCalculationDepth currentCalculationDepth, bool ignorePreviousGradients)
        {
            bool shapeElementChanged = false;
            bool processedHorizontal = false;
            bool processedVertical = false;
            if (gradingPoint == null)
            {
                return false;
            }
            var dimensionsOnGp = Shaping.GradingPointBusiness.GetDimensionings(gradingPoint);
            foreach (var dimensioning in dimensionsOnGp)
            {
                var horizontal = dimensioning.IsHorizontal;
                // Dimensionings with no entry for the requested shape size are skipped. The First
                // calls below throw if the formula or measurement lacks that size.
                var sizeSpecificDimensioning = dimensioning.SizeSpecificDimensioningCollection.FirstOrDefault(itm => itm.ShapeSizeDataViewModel == shapeSizeDataViewModel);
                if (sizeSpecificDimensioning == null)
                {
                    continue;
                }
                double sizeSpecMeasurement;
                // The target length is the formula or measurement length for this size plus the
                // size-specific correction.
                if (dimensioning.IsDependentOnFormula)
                {
                    sizeSpecMeasurement = dimensioning.FormulaViewModel.SizeSpecificMeasurementOrFormulaCollection.First(itm => itm.ShapeSizeDataViewModel == shapeSizeDataViewModel).LengthInCm + sizeSpecificDimensioning.CorrectionInCm;
                }
                else
                {
                    sizeSpecMeasurement = dimensioning.MeasurementViewModel.SizeSpecificMeasurementOrFormulaCollection.First(itm => itm.ShapeSizeDataViewModel == shapeSizeDataViewModel).LengthInCm + sizeSpecificDimensioning.CorrectionInCm;
                }
                // double.Equals treats NaN as equal to NaN, so this check skips NaN and both
                // infinities.
                if (sizeSpecMeasurement.Equals(double.NaN) || sizeSpecMeasurement.Equals(double.NegativeInfinity) || sizeSpecMeasurement.Equals(double.PositiveInfinity))
                {
                    continue;
                }
                // A negative result is clamped: a length of 2 with a correction of -3 gives -1,
                // which becomes 0.
                if (sizeSpecMeasurement < 0)
                {
                    sizeSpecMeasurement = 0;
                }
                foreach (var conDimensioning in dimensioning.ConcreteDimensioningCollection)
                {
                    // Only concrete dimensionings that have this point at one end count; the point
                    // at the opposite end is the one that gets positioned.
                    if (conDimensioning.StartGradingPointKey.Key != gradingPoint.Key.Key && conDimensioning.EndGradingPointKey.Key != gradingPoint.Key.Key)
                    {
                        continue;
                    }
                    ITableItemGradingPointViewModel conDimGpToMove;
                    if (conDimensioning.StartGradingPointKey.Key == gradingPoint.Key.Key)
                    {
                        conDimGpToMove = conDimensioning.EndGradingPointViewModel;
                    }
                    else
                    {
                        conDimGpToMove = conDimensioning.StartGradingPointViewModel;
                    }
                    // Each concrete dimensioning scales the shared length by its own factor, for
                    // example 10 cm with factor 0.5 gives 5 cm.
                    double scaledValue = sizeSpecMeasurement * conDimensioning.Factor;
                    if (horizontal)
                    {
                        // The axis flag is set even when the calculation reports no change, so the
                        // mirroring fallback is still skipped for this axis.
                        processedHorizontal = true;
                        if (CalculateHorizontalGradingPointPosition(scaledValue, gradingPoint, conDimGpToMove, currentCalculationDepth, false))
                        {
                            shapeElementChanged = true;
                        }
                    }
                    else
                    {
                        processedVertical = true;
                        if (CalcVerticalGradingPointPosition(scaledValue, gradingPoint, conDimGpToMove, currentCalculationDepth, ignorePreviousGradients))
                        {
                            shapeElementChanged = true;
                        }
                    }
                }
            }   

            if (gradingPoint.HasPositionDependency)
            {
                // Position dependencies are applied with a distance of 0. They do not set the
                // processed flags.
                foreach (var positionDependency in gradingPoint.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Position).ToList())
                {
                    // A dependency on the vertical axis drives the horizontal (X) calculation, and
                    // any other orientation drives the vertical one.
                    var onVerticalAxis = positionDependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis;
                    var kindGp = positionDependency.KindPositionGradingPointViewModel;
                    if (kindGp != null)
                    {
                        if (onVerticalAxis)
                        {
                            // The calculation runs only when no dimensioning handled X, or when
                            // the dependency point is grouped and not X-fixed for all sizes; the
                            // && short-circuit skips the call otherwise.
                            if ((!processedHorizontal || (kindGp.IsGrouped && !kindGp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes)) && CalculateHorizontalGradingPointPosition(0, gradingPoint, kindGp, currentCalculationDepth, true))
                            {
                                shapeElementChanged = true;
                            }
                        }
                        else
                        {
                            // Same rule for Y, using the Y-fixed flag.
                            if (!processedVertical || (kindGp.IsGrouped && !kindGp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes))
                            {
                                if (CalcVerticalGradingPointPosition(0, gradingPoint, kindGp, currentCalculationDepth, ignorePreviousGradients))
                                {
                                    shapeElementChanged = true;
                                }
                            }
                        }
                    }
                }
            }

            // Any axis still uncovered is derived by mirroring from the line or mark that the
            // point belongs to.
            if (!processedVertical || !processedHorizontal)
            {
                var line = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gradingPoint, SingleShapeDataViewModel);
                if (line == null)
                {
                    return false;
                }
                // The calculator info is either a shape mark or a shape line, and IsShapeMark
                // decides which cast is used. Y is mirrored before X in both branches.
                if (!line.IsShapeMark)
                {
                    var shapeLine = (ITableItemShapeLineViewModel)line;
                    if (!processedVertical && SetMirrowedY(shapeLine))
                    {
                        shapeElementChanged = true;
                    }

                    if (!processedHorizontal && SetMirrowedX(shapeLine))
                    {
                        shapeElementChanged = true;
                    }
                }

                else
                {
                    var shapeMark = (ITableItemShapeMarkViewModel)line;
                    if (!processedVertical && SetMirrowedY(shapeMark))
                    {
                        shapeElementChanged = true;
                    }

                    if (!processedHorizontal && SetMirrowedX(shapeMark))
                    {
                        shapeElementChanged = true;
                    }
                }


            }

            return shapeElementChanged;
        }

        /// <summary>
        /// Mirrors each depending point on the given axis and returns true if any of them changed;
        /// |= keeps the result true once set. The Internal mirroring variants are used here.
        /// </summary>
        private bool ProcessDependingGp(List<ITableItemGradingPointViewModel> dependingGps, bool horizontal)
        {
            bool shapeElementChanged = false;
            foreach (var dependingGp in dependingGps)
            {

                // Tuple equality compares by value, so a new tuple matches an entry with the same
                // point reference and direction.
                if (processedGpAndDirection.Contains(new Tuple<ITableItemGradingPointViewModel, bool>(dependingGp, horizontal)))
                {
                    continue;
                }

                // Points that have no line or mark info are skipped.
                var positionInfoBaseViewModel = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(dependingGp, SingleShapeDataViewModel);
                if (positionInfoBaseViewModel != null)
                {
                    // Both as-casts are attempted, but only the one that matches IsShapeMark is
                    // used.
                    var dependingLine = positionInfoBaseViewModel as ITableItemShapeLineViewModel;
                    var dependingMark = positionInfoBaseViewModel as ITableItemShapeMarkViewModel;
                    if (positionInfoBaseViewModel.IsShapeMark)
                    {
                        if (horizontal)
                        {
                            shapeElementChanged |= SetMirrowedXInternal(dependingMark);
                        }
                        else
                        {
                            shapeElementChanged |= SetMirrowedYInternal(dependingMark);
                        }
                    }
                    else
                    {
                        if (horizontal)
                        {
                            shapeElementChanged |= SetMirrowedXInternal(dependingLine);
                        }
                        else
                        {
                            shapeElementChanged |= SetMirrowedYInternal(dependingLine);
                        }
                    }
                }
            }

            return shapeElementChanged;
        }

        /// <summary>
        /// Aligns the last main lines on the left and right of a shape element. Either line may be
        /// null, and modifiedShapeLine marks which of them was edited, if any.
        /// </summary>
        private void ProcessEndShapeLines(IShapeElementDataViewModel shapeElementDataViewModel, ITableItemShapeLineViewModel modifiedShapeLine)
        {
            var endLines = GetEndShapeLines(shapeElementDataViewModel);
            var lastMainLineLeft = endLines.Item1;
            var lastMainLineRight = endLines.Item2;
            bool isMirrored = false;
            ITableItemGradingPointViewModel gp = null;
            if (lastMainLineLeft != null && lastMainLineRight != null)
            {
                gp = lastMainLineLeft.TableItemGradingPointViewModel;
                var gp1 = lastMainLineRight.TableItemGradingPointViewModel;
                var gp2 = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(gp);
                if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.ShapeElement (other version) */
                    && gp.IsMirroredOnVerticalOriginAxis
                    && gp1.IsMirroredOnVerticalOriginAxis
                    && gp2 == gp1)
                {
                    isMirrored = true;
                }
                else
                {
                    // The ends count as mirrored when the left point has a Mirror dependency that
                    // maps onto the right line's point about the element's origin point; the
                    // null-conditionals make dependencies without those keys fail the match.
                    isMirrored = gp.GradingPointDependenciesCollection.Any(dp => dp.Kind == GradingPointDependendyKind.Mirror && dp.KindMirrorGradingPointMirrored?.Key == lastMainLineRight.GradingPointKey.Key && dp.KindMirrorGradingPointAxis?.Key == shapeElementDataViewModel.ShapeElementData.OriginGradingPointKey.Key);
                }
            }
            // The fabric piece rotation angle is used for every axis-relative placement below.
            int angle = SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle;
            if (lastMainLineLeft != null)
            {
                if (isMirrored)
                {
                    if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.ShapeElement (other version) */)
                    {
                        lastMainLineLeft.DataItem.SetOnVerticalAxis(angle, true, true);
                    }
                    else
                    {
                        // drivenByDependencies is true only when the matching mirror dependency's
                        // axis point is X-fixed for all sizes. A missing axis view model yields
                        // null, which GetValueOrDefault reads as false.
                        bool? drivenByDependencies = false;
                        foreach (var dep in gp.GradingPointDependenciesCollection)
                        {
                            if ((dep.Kind == GradingPointDependendyKind.Mirror) && (dep.KindMirrorGradingPointMirrored?.Key == lastMainLineRight.GradingPointKey.Key) && (dep.KindMirrorGradingPointAxis?.Key == shapeElementDataViewModel.ShapeElementData.OriginGradingPointKey.Key))
                            {
                                drivenByDependencies = dep.KindMirrorGradingPointAxisViewModel?.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).DataItem.IsAbsolutePositionXFixedAllSizes;
                                break;
                            }
                        }

                        // The distance is taken from the origin mark's target position, measured
                        // to the vertical axis at the rotation angle.
                        double distanceToVerticalAxis = shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.ToPosition().GetAngledDistanceToVerticalAxis(angle);
                        // The left line is placed on the axis only when the axis is fixed and the
                        // origin lies on it; otherwise it is set at the origin's distance from the
                        // axis.
                        if (drivenByDependencies.GetValueOrDefault() && distanceToVerticalAxis.EqualPosition(0, double.PositiveInfinity))
                        {
                            lastMainLineLeft.DataItem.SetOnVerticalAxis(angle, true, true);
                        } else
                        {
                            lastMainLineLeft.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(distanceToVerticalAxis, angle, false, false);
                        }
                    }
                }
                else if (lastMainLineRight != null)
                {
                    // If the lines are not mirrored, the left line takes its X from the right line
                    // only when the right line was edited or no edited line was given, so that an
                    // edit to the left line is kept.
                    if (modifiedShapeLine == lastMainLineRight || modifiedShapeLine == null)
                    {
                        lastMainLineLeft.DataItem.SetAndMoveTargetX(lastMainLineRight.DataItem.TargetPositionInCm.X);
                    }
                }
                // Y is copied from right to left whenever both lines exist; the later copy from
                // left back to right then writes the same value.
                if (lastMainLineRight != null)
                {
                    lastMainLineLeft.DataItem.SetAndMoveTargetY(lastMainLineRight.DataItem.TargetPositionInCm.Y);
                }
                if (lastMainLineRight == null && (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.ShapeElement (other version) */))
                {
                    lastMainLineLeft.DataItem.SetOnVerticalAxis(angle, true, true);
                    lastMainLineLeft.DataItem.SetOnHorizontalAxis(angle, true, true);
                }
            }
            if (lastMainLineRight != null)
            {
                if (isMirrored)
                {
                    if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.ShapeElement (other version) */)
                    {
                        lastMainLineRight.DataItem.SetOnVerticalAxis(angle, true, true);
                    }
                    else
                    {
                        // The mirrored right line is set against the vertical axis using the
                        // origin's X directly. Unlike the left line, its last flag is true.
                        lastMainLineRight.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X, angle, false, true);
                    }
                }
                else if (lastMainLineLeft != null)
                {
                    // Mirror image of the rule above: the right line follows the left line's X
                    // only after a left edit or when no line is named.
                    if (modifiedShapeLine == lastMainLineLeft || modifiedShapeLine == null)
                    {
                        lastMainLineRight.DataItem.SetAndMoveTargetX(lastMainLineLeft.DataItem.TargetPositionInCm.X);
                    }
                }
                if (lastMainLineLeft != null)
                {
                    lastMainLineRight.DataItem.SetAndMoveTargetY(lastMainLineLeft.DataItem.TargetPositionInCm.Y);
                }
                if (lastMainLineLeft == null && (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.ShapeElement (other version) */))
                {
                    lastMainLineRight.DataItem.SetOnVerticalAxis(angle, true, true);
                    lastMainLineRight.DataItem.SetOnHorizontalAxis(angle, true, true);
                }
            }

        }

        /// <summary>
        /// Returns the first point in the group, other than the two excluded points, that is fixed
        /// on the requested axis for all sizes in the current shape size, or null if no point
        /// qualifies. The order of the group's point collection decides which point is returned
        /// when several qualify.
        /// </summary>
        private ITableItemGradingPointViewModel GetOtherFixedGpOfGroup(ITableItemGradingPointViewModel gp1Excluded, ITableItemGradingPointViewModel gp2Excluded, ITableItemGradingPointGroupingViewModel group, bool horizontal)
        {
            ITableItemGradingPointViewModel gpFixed = null;
            // Last-point status is computed once for the excluded points; it decides whether other
            // last points in the group are skipped.
            var lastGpGp1Excluded = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp1Excluded);
            var lastGpGp2Excluded = Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp2Excluded);
            foreach (var gp in group.GradingPointCollection)
            {
                if (gp == gp1Excluded || gp == gp2Excluded)
                {
                    continue;
                }
                // only last gp of ShapeElement can be replaced with origin of the ShapeElement. This is not always absolute fixed.
                if ((lastGpGp1Excluded || lastGpGp2Excluded) && Shaping.GradingPointBusinessInternal.IsLastGradingPoint(gp))
                {
                    continue;
                }
                // Horizontal requests check the X-fixed flag and vertical requests check the
                // Y-fixed flag.
                if (horizontal)
                {
                    if (!gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionXFixedAllSizes)
                    {
                        continue;
                    }
                    else
                    {
                        gpFixed = gp;
                        break;
                    }
                }
                else
                {
                    if (gp.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel).IsAbsolutePositionYFixedAllSizes)
                    {
                        gpFixed = gp;
                        break;
                    }
                }
            }

            return gpFixed;
        }

        #endregion

    }
}
