/*
 * Recomputes grading-point positions for one shape. A point's changes are pushed to the points
 * that depend on it, and the position passes repeat until they settle. The two
 * SetMirrowedYInternal overloads start from a reference shape line or shape mark. They pass it to
 * HandleDependingPosition for its vertical-axis mirror and, for lines, for the last line on the
 * opposite half. Then they run the position, mirroring and axis dependency handlers and finish
 * with ProcessDependingGp on the grading points those handlers collected. PointCalculation drives
 * PointCalculationInternal, temporarily pins origin and axis points between rounds, and restores
 * every grading point's fixation flags afterwards.
 */
using Phx.Components.Business.Base;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using System;
using System.Linq;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.Shape;
using LineLocation = Phx.Components.Data.PatternData.Shape.LineLocation;

namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase,
        ISingleShapeBusinessForGrading
    {
        /// <summary>
        /// Propagates a shape line's grading point to its dependents and returns true if any
        /// handler reported an update. The result is the OR of every HandleDependingPosition,
        /// dependency handler and ProcessDependingGp result, so one changed step is enough.
        /// </summary>
        private bool SetMirrowedYInternal(ITableItemShapeLineViewModel tableItemRefShapeLine)
        {
            bool hasUpdated = false;

            // Only LeftHalf maps to RightHalf; every other main-line location, not only RightHalf,
            // maps to LeftHalf.
            LineLocation otherSideLineLocation = tableItemRefShapeLine.LineLocationForMainLine == Data.PatternData.Shape.LineLocation.LeftHalf
                ? Data.PatternData.Shape.LineLocation.RightHalf : Data.PatternData.Shape.LineLocation.LeftHalf;

            // Get DataItem
            var refShapeElementData = tableItemRefShapeLine.ShapeElementDataViewModel.ShapeElementData;
            var refTable = tableItemRefShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;

            // Get end shapeline in main direction
            var mainReferenceLine = BasicShapeLineFcts.GetLastLineCom(refShapeElementData, refTable, tableItemRefShapeLine.LineLocationForMainLine, true);

            bool isMirroredYAxis = false;

            // A missing grading point leaves isMirroredYAxis false and makes every later
            // null-conditional dependency check false, so only the end-line step and
            // ProcessDependingGp can still run.
            ITableItemGradingPointViewModel tableItemGradingPointRefViewModel = tableItemRefShapeLine.TableItemGradingPointViewModel;


            if (tableItemGradingPointRefViewModel != null)
            {
                isMirroredYAxis = tableItemGradingPointRefViewModel.IsMirroredOnVerticalOriginAxis;
            }

            // Adds the reference grading point, with a false flag, to the processedGpAndDirection
            // list held by the class; the list is not cleared here, so entries build up across
            // calls.
            processedGpAndDirection.Add(new Tuple<ITableItemGradingPointViewModel, bool>(tableItemGradingPointRefViewModel, false));

            // Filled by the handlers below and consumed once by ProcessDependingGp at the end, so
            // points created by several handlers are processed together.
            List<ITableItemGradingPointViewModel> allNewGradingPoints = [];

            if (isMirroredYAxis)
            {
                // The mirror partner may be a shape line or a shape mark;
                // GetGradingLineCalculatorInfo returns the view model that holds its position, and
                // the branch below casts it to the matching type.
                var mirrorGp = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(tableItemGradingPointRefViewModel);
                var positionInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(mirrorGp, SingleShapeDataViewModel);

                if (positionInfo.IsShapeLine)
                {
                    var mirrorSl = (ITableItemShapeLineViewModel)positionInfo;
                    bool hasLocalUpdated = HandleDependingPosition(tableItemRefShapeLine, mirrorSl, null, null, false, allNewGradingPoints);
                    hasUpdated |= hasLocalUpdated;

                    // End-line propagation to the opposite half runs only while no ignore mode is
                    // active on the shaping object.
                    if (Shaping.IgnoreUpdate == Ignore.None)
                    {
                        var otherLastLineRef = BasicShapeLineFcts.GetLastLineCom(refShapeElementData, refTable, otherSideLineLocation, true);

                        if (otherLastLineRef != null)
                        {
                            // This inner case applies when the reference line is not the end line
                            // of its half but its mirror is the end line of the other half; the
                            // mirror is then also linked to this half's end line.
                            if (mainReferenceLine.Key.Key != tableItemRefShapeLine.Key.Key)
                            {
                                //curve on end line
                                if (mirrorSl.Key.Key == otherLastLineRef.Key.Key)
                                {
                                    var mirrorOtelSl = SingleShapeDataViewModel.GetShapeLineItemViewModel(mainReferenceLine);
                                    hasLocalUpdated = HandleDependingPosition(mirrorSl, mirrorOtelSl, null, null, false, allNewGradingPoints);
                                    hasUpdated |= hasLocalUpdated;
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A mark mirror is passed in the fourth slot of HandleDependingPosition, with
                    // the reference line in the first and the other slots null.
                    var mirrorShapeMark = (ITableItemShapeMarkViewModel)positionInfo;
                    bool hasLocalUpdated = HandleDependingPosition(tableItemRefShapeLine, null, null, mirrorShapeMark, false, allNewGradingPoints);
                    hasUpdated |= hasLocalUpdated;
                }
            }

            // When the reference line is the last line of its half, it is linked directly to the
            // last line of the opposite half, whether or not a mirror exists.
            if (mainReferenceLine.Key.Key == tableItemRefShapeLine.Key.Key)
            {
                var otherLastLineRef = BasicShapeLineFcts.GetLastLineCom(refShapeElementData, refTable, otherSideLineLocation, true);

                if (otherLastLineRef != null)
                {
                    if (Shaping.IgnoreUpdate == Ignore.None)
                    {
                        var otherSl = SingleShapeDataViewModel.GetShapeLineItemViewModel(otherLastLineRef);
                        bool hasLocalUpdated = HandleDependingPosition(tableItemRefShapeLine, otherSl, null, null, false, allNewGradingPoints);
                        hasUpdated |= hasLocalUpdated;
                    }
                }
            }

            // Horizontal orientation is passed to the position-dependency handler.
            if (tableItemGradingPointRefViewModel?.HasPositionDependency == true)
            {
                bool localPositionDependency = HandleLocalPositionDependencies(tableItemGradingPointRefViewModel, GradingPointDependencyOrientation.OnHorizontalAxis, false, allNewGradingPoints);
                hasUpdated |= localPositionDependency;
            }

            if (tableItemGradingPointRefViewModel?.HasMirroringDependency == true)
            {
                bool localMirroringDependency = HandleLocalMirrorings(tableItemGradingPointRefViewModel, false, allNewGradingPoints);

                hasUpdated |= localMirroringDependency;
            }

            if (tableItemGradingPointRefViewModel?.HasAxisDependency == true)
            {
                bool axisDependency = HandleAxisDependencies(tableItemGradingPointRefViewModel, false, allNewGradingPoints);
                hasUpdated |= axisDependency;
            }

            // Runs after every handler so that the grading points they collected are processed in
            // one call; its result also counts toward the return value.
            bool processDependingGpHasUpdate = ProcessDependingGp(allNewGradingPoints, false);
            hasUpdated |= processDependingGpHasUpdate;

            return hasUpdated;
        }

        /// <summary>
        /// Same flow as the shape-line overload, starting from a shape mark, but without the
        /// end-line step. A mark mirror goes in the fourth argument slot and a line mirror in the
        /// second, with the origin mark always in the third.
        /// </summary>
        private bool SetMirrowedYInternal(ITableItemShapeMarkViewModel originMark)
        {
            bool hasUpdated = false;
            // Stays false when the mark has no grading point, which skips the mirror handling.
            bool isMirroredYAxis = false;

            ITableItemGradingPointViewModel tableItemGradingPointRefViewModel = originMark.TableItemGradingPointViewModel;

            if (tableItemGradingPointRefViewModel != null)
            {
                isMirroredYAxis = tableItemGradingPointRefViewModel.IsMirroredOnVerticalOriginAxis;
            }

            processedGpAndDirection.Add(new Tuple<ITableItemGradingPointViewModel, bool>(tableItemGradingPointRefViewModel, false));

            List<ITableItemGradingPointViewModel> allNewGradingPoints = [];

            if (isMirroredYAxis)
            {
                var mirrorGp = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(tableItemGradingPointRefViewModel);
                var positionInfo = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(mirrorGp, SingleShapeDataViewModel);

                if (positionInfo.IsShapeMark)
                {
                    var mirrorShapeMark = (ITableItemShapeMarkViewModel)positionInfo;
                    bool hasLocalUpdated = HandleDependingPosition(null, null, originMark, mirrorShapeMark, false, allNewGradingPoints);
                    hasUpdated |= hasLocalUpdated;
                }
                else
                {
                    var mirrorSl = (ITableItemShapeLineViewModel)positionInfo;
                    bool hasLocalUpdated = HandleDependingPosition(null, mirrorSl, originMark, null, false, allNewGradingPoints);
                    hasUpdated |= hasLocalUpdated;
                }
            }

            if (tableItemGradingPointRefViewModel?.HasPositionDependency == true)
            {
                bool localPositionDependency = HandleLocalPositionDependencies(tableItemGradingPointRefViewModel, GradingPointDependencyOrientation.OnHorizontalAxis, false, allNewGradingPoints);
                hasUpdated |= localPositionDependency;
            }

            if (tableItemGradingPointRefViewModel?.HasMirroringDependency == true)
            {
                bool localMirroringDependency = HandleLocalMirrorings(tableItemGradingPointRefViewModel, false, allNewGradingPoints);

                hasUpdated |= localMirroringDependency;
            }

            if (tableItemGradingPointRefViewModel?.HasAxisDependency == true)
            {
                bool axisDependency = HandleAxisDependencies(tableItemGradingPointRefViewModel, false, allNewGradingPoints);
                hasUpdated |= axisDependency;
            }

            bool processDependingGpHasUpdate = ProcessDependingGp(allNewGradingPoints, false);
            hasUpdated |= processDependingGpHasUpdate;

            return hasUpdated;
        }

        /// <summary>
        /// Finds the grading point that serves as the mirror axis between gpStart and gpEnd, or
        /// null if none does. It returns the axis of the first Mirror dependency on gpStart that is
        /// not mirrored on the vertical origin axis, has an accepted orientation and names gpEnd as
        /// its mirrored point.
        /// </summary>
        private ITableItemGradingPointViewModel GetAxisForLocalMirrorringBetweenGps(ITableItemGradingPointViewModel gpStart,
            ITableItemGradingPointViewModel gpEnd, bool ishorizontal)
        {
            // A start point without a mirroring dependency yields null at once.
            if (gpStart.HasMirroringDependency == true)
            {
                // ToList takes a snapshot of the filtered dependencies before the loop runs.
                foreach (var depTemp in gpStart.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Mirror).ToList())
                {
                    if (depTemp.IsMirroredOnVerticalOriginAxis == false)
                    {
                        bool validOrientation = true;

                        // A horizontal request rejects dependencies oriented OnHorizontalAxis, and
                        // a vertical request rejects those oriented OnVerticalAxis; any other
                        // orientation is accepted for both.
                        if (ishorizontal == true && depTemp.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis)
                        {
                            validOrientation = false;
                        }

                        if (ishorizontal == false && depTemp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis)
                        {
                            validOrientation = false;
                        }

                        if (validOrientation == true)
                        {
                            var mirroredGradingPoint = depTemp.KindMirrorGradingPointMirroredViewModel;

                            if (mirroredGradingPoint != null)
                            {
                                // Uses interface ==, which compares references, so gpEnd must be
                                // the same view model instance that the dependency holds.
                                if (mirroredGradingPoint == gpEnd)
                                {
                                    return depTemp.KindMirrorGradingPointAxisViewModel;
                                }
                            }
                        }
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Places the mirror axis between two points halfway along the rotated horizontal or
        /// vertical distance, and returns true if anything changed. If the axis itself is fixed for
        /// all sizes, both end points are fixed instead, on X for horizontal and on Y for vertical.
        /// </summary>
        private bool UpdateLocalAxisPosition(ITableItemGradingPointViewModel gpStart, ITableItemGradingPointViewModel gpEnd, ITableItemRefPositionInfoBaseViewModel positionInfoBaseLeftOrBottom,
            ITableItemRefPositionInfoBaseViewModel positionInfoBaseRightOrTop, int rotationAngle, bool ishorizontal)
        {
            bool hasChanged = false;

            var gradingPointAxis = GetAxisForLocalMirrorringBetweenGps(gpStart, gpEnd, ishorizontal);

            // With no axis between the two points there is nothing to move.
            if (gradingPointAxis == null)
            {
                return false;
            }

            var positionInfoBaseAxis = Shaping.GradingPointBusinessInternal.GetGradingLineCalculatorInfo(gradingPointAxis, SingleShapeDataViewModel);

            if (ishorizontal == true)
            {
                if (positionInfoBaseAxis.IsAbsolutePositionXFixedAllSizes == false)
                {
                    // Both distances are measured to the vertical axis after rotating by
                    // rotationAngle; for example left 10 and right 30 give a midpoint of 10 + (30
                    // - 10) / 2 = 20.
                    double distablcScarpLeft = positionInfoBaseLeftOrBottom.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(rotationAngle);
                    double distablcScarpRight = positionInfoBaseRightOrTop.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(rotationAngle);
                    //average
                    double position = distablcScarpLeft + ((distablcScarpRight - distablcScarpLeft) / 2d);
                    // Records the axis distance before the update so the change can be detected.
                    var axisDistToVerticalAxisRotated = positionInfoBaseAxis.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(rotationAngle);

                    positionInfoBaseAxis.DataItem.SetHorizontalTargetPosAgainstVerticalAxis(position, rotationAngle, false, false);

                    var axisDistToVerticalAxisRotatedAfterUpdate = positionInfoBaseAxis.DataItem.TargetPositionInCm.GetAngledDistanceToVerticalAxis(rotationAngle);

                    // The change is judged by comparing the rotated distances before and after
                    // SetHorizontalTargetPosAgainstVerticalAxis, using EqualPosition with an
                    // infinite tolerance argument.
                    hasChanged = !HelpingMethods.EqualPosition(axisDistToVerticalAxisRotated, axisDistToVerticalAxisRotatedAfterUpdate, double.PositiveInfinity);
                }
                else
                {
                    // A fixed axis is not moved; the two end points are fixed instead, and each
                    // one fixed here counts as a change.
                    if (positionInfoBaseLeftOrBottom.IsAbsolutePositionXFixedAllSizes == false)
                    {
                        positionInfoBaseLeftOrBottom.IsAbsolutePositionXFixedAllSizes = true;
                        hasChanged = true;
                    }

                    if (positionInfoBaseRightOrTop.IsAbsolutePositionXFixedAllSizes == false)
                    {
                        positionInfoBaseRightOrTop.IsAbsolutePositionXFixedAllSizes = true;
                        hasChanged = true;
                    }
                }
            }
            else
            {
                // Vertical case: like the horizontal one, but it measures against the horizontal
                // axis and works on the Y flags; for example bottom 4 and top 12 give 4 + (12 - 4)
                // / 2 = 8.
                if (positionInfoBaseAxis.IsAbsolutePositionYFixedAllSizes == false)
                {
                    double distablcScarpBottom = positionInfoBaseLeftOrBottom.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);
                    double distablcScarpTop = positionInfoBaseRightOrTop.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);
                    //average
                    double position = distablcScarpBottom + ((distablcScarpTop - distablcScarpBottom) / 2d);
                    var axisDistToHorizontalAxisRotated = positionInfoBaseAxis.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);

                    positionInfoBaseAxis.DataItem.SetVerticalTargetPosAgainstHorizontalAxis(position, rotationAngle, false, false);

                    var axisDistToHorizontalAxisRotatedAfterUpdate = positionInfoBaseAxis.DataItem.TargetPositionInCm.GetAngledDistanceToHorizontalAxis(rotationAngle);

                    hasChanged = !HelpingMethods.EqualPosition(axisDistToHorizontalAxisRotated, axisDistToHorizontalAxisRotatedAfterUpdate, double.PositiveInfinity);
                }
                else
                {
                    if (positionInfoBaseLeftOrBottom.IsAbsolutePositionYFixedAllSizes == false)
                    {
                        positionInfoBaseLeftOrBottom.IsAbsolutePositionYFixedAllSizes = true;
                        hasChanged = true;
                    }

                    if (positionInfoBaseRightOrTop.IsAbsolutePositionYFixedAllSizes == false)
                    {
                        positionInfoBaseRightOrTop.IsAbsolutePositionYFixedAllSizes = true;
                        hasChanged = true;
                    }
                }
            }

            return hasChanged;
        }

        /// <summary>
        /// Recalculates all positions. When the first PointCalculationInternal call ends by its
        /// pass cap, it runs up to five further rounds, pinning more points before each. All
        /// grading points' fixation flags are then put back, so the pinning lasts only for the
        /// recalculation.
        /// </summary>
        private void PointCalculation(bool ignorePreviousGradients, ITableItemShapeLineViewModel modifiedShapeLine)
        {
            int round = 0;

            bool hasChanged = PointCalculationInternal(ignorePreviousGradients, modifiedShapeLine);

            // A false result means the first calculation settled, so no pinning or restoring is
            // needed.
            if (!hasChanged)
            {
                return;
            }

            // Snapshot of all four flags per grading point, keyed by Key; Dictionary.Add throws if
            // two grading points share a key.
            var dictFixedFlags = new Dictionary<Key16, FixationFlags>();

            //remember calculated positions as fixed
            foreach (var item in SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints())
            {
                // Reads the position view model for the current shape size, the same one that is
                // restored at the end.
                var posInfo = item.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);
                var data = new FixationFlags
                {
                    X = posInfo.IsAbsolutePositionXFixedAllSizes,
                    Y = posInfo.IsAbsolutePositionYFixedAllSizes,
                    XForGroupMove = posInfo.IsAbsolutePositionXFixedForGroupMove,
                    YForGroupMove = posInfo.IsAbsolutePositionYFixedForGroupMove
                };
                dictFixedFlags.Add(item.Key, data);
            }

            // Each round pins one group and recalculates. The first group is the shape elements'
            // origin mark points; once none of them is left unfixed, it is the grading points that
            // have an Axis dependency. The loop ends when nothing is left to pin, when a
            // recalculation settles, or after five rounds.
            do
            {
                bool hasManualPos = false;

                foreach (var item in SingleShapeDataViewModel.ShapeElementCollection)
                {
                    if (!item.OriginShapeMarkPointViewModel.IsAbsolutePositionXFixedAllSizes)
                    {
                        item.OriginShapeMarkPointViewModel.IsAbsolutePositionXFixedAllSizes = true;
                        hasManualPos = true;
                    }

                    if (!item.OriginShapeMarkPointViewModel.IsAbsolutePositionYFixedAllSizes)
                    {
                        item.OriginShapeMarkPointViewModel.IsAbsolutePositionYFixedAllSizes = true;
                        hasManualPos = true;
                    }
                }

                // Axis-dependent points are pinned only in a round where no origin point needed
                // fixing.
                if (!hasManualPos)
                {
                    foreach (var item in SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints())
                    {
                        foreach (var item2 in item.GradingPointDependenciesCollection)
                        {
                            // A point with several Axis dependencies is checked again for each
                            // one, but after the first check both flags are already set, so the
                            // later checks change nothing.
                            if (item2.Kind == GradingPointDependendyKind.Axis)
                            {
                                var ppi = item.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);

                                if (ppi.IsAbsolutePositionXFixedAllSizes == false)
                                {
                                    ppi.IsAbsolutePositionXFixedAllSizes = true;
                                    hasManualPos = true;
                                }

                                if (ppi.IsAbsolutePositionYFixedAllSizes == false)
                                {
                                    ppi.IsAbsolutePositionYFixedAllSizes = true;
                                    hasManualPos = true;
                                }

                            }
                        }
                    }
                }

                // Nothing newly pinned means another pass would give the same result, so the loop
                // stops.
                if (!hasManualPos)
                {
                    break;
                }

                // The result is true again only if this run also ended by its pass cap, which
                // keeps the loop going.
                hasChanged = PointCalculationInternal(ignorePreviousGradients, modifiedShapeLine);
                round += 1;
            }
            while (hasChanged == true && round < 5);

            //set newly calculated postions back to previous state
            foreach (var item in SingleShapeDataViewModel.FabricPieceViewModel.GetGradingPoints())
            {
                // Restores flags only for points returned by GetGradingPoints; origin mark flags
                // set above are reset only to the extent that those marks appear in that list.
                var posInfo = item.GetRefPositionInfoBaseVm(SingleShapeDataViewModel.ShapeSizeDataViewModel);
                posInfo.IsAbsolutePositionXFixedAllSizes = dictFixedFlags[item.Key].X;
                posInfo.IsAbsolutePositionYFixedAllSizes = dictFixedFlags[item.Key].Y;
                posInfo.IsAbsolutePositionXFixedForGroupMove = dictFixedFlags[item.Key].XForGroupMove;
                posInfo.IsAbsolutePositionYFixedForGroupMove = dictFixedFlags[item.Key].YForGroupMove;
            }
        }

        /// <summary>
        /// Runs up to 15 passes over the main lines, the origin points and the free shape marks,
        /// and tightens the measurement depth from FixedAndMatchingDistance to Fixed to All as
        /// changes die out. Returns false when a pass at All depth changes nothing after more than
        /// two passes. Returns true when it stops at the 15-pass cap instead.
        /// </summary>
        private bool PointCalculationInternal(bool ignorePreviousGradients, ITableItemShapeLineViewModel modifiedShapeLine)
        {
            var measurementDepthChange = MeasurementsCalculationDepth.FixedAndMatchingDistance;
            long iterations = 0;

            // Quickest settling: pass 0 moves to Fixed, pass 1 to All, pass 2 at All is not yet
            // past the iteration check, and pass 3 sets iterations to 15, which becomes 16 and
            // returns false.
            while (iterations < 15)
            {
                bool hasChanged = false;

                foreach (var shapeElements in SingleShapeDataViewModel.ShapeElementCollection)
                {
                    if (shapeElements.TableItemShapeLineCollection.Any() == false)
                    {
                        continue;
                    }

                    // End lines are processed before any dimensions in this element are read.
                    ProcessEndShapeLines(shapeElements, modifiedShapeLine);

                    // Runs for every shape element with lines; the origin mark's grading point is
                    // processed only when the element has lines on both the left and the right
                    // half.
                    if (true /* shapeElements.ShapeElementType != ShapeElementType.Geometry (other version) */)
                    {
                        if (shapeElements.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf))
                        {
                            if (shapeElements.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf))
                            {
                                if (ProcessDimensionsOnGradingPoint(shapeElements.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel,
                                  SingleShapeDataViewModel.ShapeSizeDataViewModel, measurementDepthChange, ignorePreviousGradients))
                                {
                                    hasChanged = true;
                                }
                            }
                        }
                    }

                    // Only main lines carry the grading points processed here.
                    foreach (var item in shapeElements.TableItemShapeLineCollection.Where(itm => itm.IsMainLine))
                    {
                        if (ProcessDimensionsOnGradingPoint(item.TableItemGradingPointViewModel,
                           SingleShapeDataViewModel.ShapeSizeDataViewModel, measurementDepthChange, ignorePreviousGradients))
                        {
                            hasChanged = true;
                        }
                    }
                }

                // The filter keeps every shape mark whose kind is Free.
                foreach (var item in SingleShapeDataViewModel.TableShapeMarkViewModel.Items.Where(itm => true /* itm.OriginPointAllSizes !=
                  OriginKind.ShapeMark (other version) */ && itm.ShapeMarkKind == ShapeMarkKind.Free))
                {
                    if (ProcessDimensionsOnGradingPoint(item.TableItemGradingPointViewModel, SingleShapeDataViewModel.ShapeSizeDataViewModel,
                        measurementDepthChange, ignorePreviousGradients))
                    {
                        hasChanged = true;
                    }
                }

                // A pass with changes stays at the current depth only while iterations is at most
                // 2 for FixedAndMatchingDistance or at most 5 for Fixed; a quiet pass, or a later
                // changed one, moves to the next depth.
                switch (measurementDepthChange)
                {
                    case MeasurementsCalculationDepth.FixedAndMatchingDistance:

                        if (hasChanged)
                        {
                            if (iterations <= 2)
                            {
                                break;
                            }
                        }
                        // Reached both after a quiet pass and after a changed pass once iterations
                        // exceeds 2, so the depth tightens even while values still move.
                        measurementDepthChange = MeasurementsCalculationDepth.Fixed;
                        break;
                    case MeasurementsCalculationDepth.Fixed:

                        if (hasChanged)
                        {
                            if (iterations <= 5)
                            {
                                break;
                            }
                        }

                        // Same rule as above with limit 5; for example, if every pass changes
                        // something, passes 0 to 2 use FixedAndMatchingDistance, passes 3 to 5 use
                        // Fixed, and passes 6 to 14 use All.
                        measurementDepthChange = MeasurementsCalculationDepth.All;
                        break;
                    case MeasurementsCalculationDepth.All:
                        if (hasChanged)
                        {
                            break;
                        }

                        // Setting 15 before the increment makes iterations 16, which ends the loop
                        // and is the only way to return false.
                        if (iterations > 2)
                        {
                            iterations = 15;
                        }

                        break;
                    default:
                        break;
                }

                iterations += 1;
            }

            // A run that used up all 15 passes leaves iterations at exactly 15 and returns true.
            if (iterations > 15)
            {
                return false;
            }

            return true;
        }
    
        /// <summary>
        /// The four "fixed" flags of a grading point's position in a size (X and Y for all sizes and
        /// for group moves), kept while the rounding passes pin positions and restored afterwards.
        /// </summary>
        private struct FixationFlags
        {
            internal bool X;
            internal bool Y;
            internal bool XForGroupMove;
            internal bool YForGroupMove;
        }
    }
}
