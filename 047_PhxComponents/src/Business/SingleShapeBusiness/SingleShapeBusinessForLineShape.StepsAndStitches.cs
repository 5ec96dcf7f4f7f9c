/*
 * Switches a line shape between step input and stitch input, and rewrites its shape lines and
 * shape marks to new target stitch positions. ScaleTargetPositions walks each shape element's main
 * lines from the element's origin and turns target positions, looked up by grading-point key, into
 * per-line sizes or steppings; it then moves the free shape marks. GetDependentGpsForLineShape
 * grows a list of grading points by following position dependencies to shape marks on the same
 * stitch row. ChangeTypeStepsToStitches and ChangeTypeStitchesToSteps each set the shape's input
 * type and adjust its main lines. Both do this work inside a Shaping.IgnoreUpdate bracket and
 * finish with a single UpdateSingeShapeForLineShape call.
 */
namespace Phx.Components.Business.SingleShapeBusiness 
{
    using  Phx.Components.Business.Base;
    using  Phx.Components.Business.LineShape;
    using  Phx.Components.Data;
    using  Phx.Components.Data.PatternData;
    using  Phx.Components.Data.PatternData.Shape;
    using  Phx.Components.Data.PatternData.Tables;
    using  Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
    using  Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
    using  Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
    using  Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
    using  Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
    using  Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
    using  System;
    using  System.Collections.Generic;
    using  System.Linq;

    internal partial class SingleShapeBusinessForLineShape : SingleShapeBusinessBase,
        ISingleShapeBusinessForLineShape
    {
        /// <summary>
        /// Extends gradingPointsWithDependentGps in place with shape-mark grading points that a
        /// listed point depends on by position, but only those on the same stitch row (Y) as the
        /// dependent point. Each pass scans the whole list, appends what it found and calls itself
        /// again. A point is recorded only when it is not yet in the list, so every recursive pass
        /// adds at least one point, and recursion stops once a pass finds nothing new.
        /// </summary>
        private void GetDependentGpsForLineShape(IList<ITableItemGradingPointViewModel> gradingPointsWithDependentGps, bool isHorizontal)
        {
            // Points found during the scan are buffered here and appended only after the foreach
            // over the same list has ended.
            IList<ITableItemGradingPointViewModel> dependenciesToGradingPointWhichHadDependency = new List<ITableItemGradingPointViewModel>();
            bool hasDependendyOnNotDirectlyDependentGp = false;

            foreach (ITableItemGradingPointViewModel gp in gradingPointsWithDependentGps)
            {
                // Positions are compared in the size data of the fabric piece's first single
                // shape. First throws if the piece has none, and this line runs even for points
                // skipped just below.
                IShapeSizeDataViewModel shapeSize = gp.FabricPieceViewModel.GetSingleShapeViewModels().First().ShapeSizeDataViewModel;

                if (!gp.HasPositionDependency)
                {
                    continue;
                }

                // Only position dependencies count; ToList takes a snapshot of the filtered
                // dependencies before iterating.
                foreach (IGradingPointDependencyViewModel dependency in gp.GradingPointDependenciesCollection
                    .Where(itm => itm.Kind == GradingPointDependendyKind.Position).ToList())
                {
                    // In a vertical pass (isHorizontal false), dependencies on the vertical axis
                    // are skipped; in a horizontal pass, those on the horizontal axis are skipped.
                    if (!isHorizontal && dependency.Orientation == GradingPointDependencyOrientation.OnVerticalAxis)
                    {
                        continue;
                    }

                    if (isHorizontal && dependency.Orientation == GradingPointDependencyOrientation.OnHorizontalAxis)
                    {
                        continue;
                    }

                    ITableItemGradingPointViewModel dependendyGradingPoint = dependency.KindPositionGradingPointViewModel;

                    if (dependendyGradingPoint == null)
                    {
                        continue;
                    }

                    // Only shape marks are followed; other kinds of grading point are ignored.
                    if (!Shaping.GradingPointBusinessInternal.IsShapeMark(dependendyGradingPoint))
                    {
                        continue;
                    }

                    // Same-row test: the dependency is taken only when both points' absolute Y
                    // stitch positions in that shape size are equal, while X may differ. For
                    // example, (10, 40) and (55, 40) match, but (10, 40) and (10, 41) do not.
                    if (gp.GetRefPositionInfoBaseVm(shapeSize).DataItem.AbsolutePositionInStitches.Y != dependendyGradingPoint.GetRefPositionInfoBaseVm(shapeSize).DataItem.AbsolutePositionInStitches.Y)
                    {
                        continue;
                    }

                    // Points already in the list are not reported again, which is what lets the
                    // recursion end.
                    if (gradingPointsWithDependentGps.Contains(dependendyGradingPoint))
                    {
                        continue;
                    }

                    dependenciesToGradingPointWhichHadDependency.Add(dependendyGradingPoint);
                    hasDependendyOnNotDirectlyDependentGp = true;
                }
            }

            // The flag is set exactly when the buffer received an entry, so recursion happens only
            // after the list has grown.
            if (hasDependendyOnNotDirectlyDependentGp)
            {
                foreach (ITableItemGradingPointViewModel gp in dependenciesToGradingPointWhichHadDependency)
                {
                    // The buffer may hold the same point twice when several listed points depend
                    // on it; this check keeps the list free of duplicates.
                    if (!gradingPointsWithDependentGps.Contains(gp))
                    {
                        gradingPointsWithDependentGps.Add(gp);
                    }
                }

                // Rescans the grown list so that dependencies of the newly added shape marks are
                // followed too, transitively.
                this.GetDependentGpsForLineShape(gradingPointsWithDependentGps, isHorizontal);
            }
        }

        /// <summary>
        /// Shifts a shape mark's absolute stitch position by the given signed deltas, assigning a
        /// new Position. For example, (10, 20) with deltas (3, -5) becomes (13, 15).
        /// </summary>
        private void MoveShapeMark(ITableItemShapeMarkViewModel shapeMark, int deltaInStitchesX, int deltaInStitchesY)
        {
            // Punkte mit OriginKind.Zero brauchen hier nicht verschoben zu werden

            if (false /* shapeMark.OriginPointAllSizes == OriginKind.Zero (other version) */)
            {
                return;
            }

            int newAbsolutePositionInStitchesX = shapeMark.DataItem.AbsolutePositionInStitches.X + deltaInStitchesX;
            int newAbsolutePositionInStitchesY = shapeMark.DataItem.AbsolutePositionInStitches.Y + deltaInStitchesY;

            shapeMark.DataItem.AbsolutePositionInStitches = new Position<int>(newAbsolutePositionInStitchesX, newAbsolutePositionInStitchesY);
        }
        
        /// <summary>
        /// Rewrites each shape element so its lines end at the target stitch positions given per
        /// grading-point key, then moves free shape marks onto their targets. Every key used by an
        /// element's origin, anchors, non-user-defined main lines and free marks must be in the
        /// dictionary, or the indexer throws KeyNotFoundException.
        /// </summary>
        private void ScaleTargetPositions(Dictionary<ushort, Position<int>> targetStitchPositions)
        {
            foreach (IShapeElementDataViewModel shapeElement in this.SingleShapeDataViewModel.ShapeElementCollection)
            {
                Position<int> origin = new Position<int>();

                if (true /* shapeElement.ShapeElementType != ShapeElementType.Additional (other version) */)
                {
                    // Each element's lines are chained from the target of its origin shape-mark
                    // point.
                    origin = targetStitchPositions[shapeElement.OriginShapeMarkPointViewModel.GradingPointKey.Key];
                    Position<int> anchorHorizontal = targetStitchPositions[shapeElement.ShapeElementAnchorViewModel.HorizontalGradingPointKey.Key];
                    Position<int> anchorHorizontalOfBase = targetStitchPositions[shapeElement.ShapeElementAnchorViewModel.HorizontalGradingPointKeyOfBaseElement.Key];
                    Position<int> anchorVertical = targetStitchPositions[shapeElement.ShapeElementAnchorViewModel.VerticalGradingPointKey.Key];
                    Position<int> anchorVerticalOfBase = targetStitchPositions[shapeElement.ShapeElementAnchorViewModel.VerticalGradingPointKeyOfBaseElement.Key];

                    // Anchor offsets are the distance between the element's anchor targets and
                    // those of its base element: the X difference for the horizontal anchor and
                    // the Y difference for the vertical one. For example, a horizontal anchor at X
                    // 80 and a base anchor at X 60 give an offset of 20.
                    this.Shaping.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(shapeElement, true, anchorHorizontal.X - anchorHorizontalOfBase.X);
                    this.Shaping.FabricPieceBusiness.SetAnchorOffsetOfShapeElement(shapeElement, false, anchorVertical.Y - anchorVerticalOfBase.Y);
                }
                
                // Locations are processed in enum declaration order, and each one starts again
                // from the origin.
                foreach (LineLocation lineLocation in System.Enum.GetValues(typeof(LineLocation)))
                {
                    // For mirrored elements the loop stops at RightHalf, so neither it nor any
                    // later enum value is processed here.
                    if (shapeElement.GeometryMirrorType == MirrorKind.Mirrored && lineLocation == LineLocation.RightHalf)
                    {
                        break;
                    }

                    // Running end point of the previous line; each main line is sized from this
                    // point to its own target.
                    Position<int> lineTargetStitchesPosition = origin;

                    foreach (ITableItemShapeLineViewModel shapeLine in shapeElement.TableItemShapeLineCollection
                        .Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == lineLocation)
                        .OrderBy(sl => sl.SortIndex))
                    {
                        // User-defined lines keep their stored size and only advance the running
                        // point by it, converted through HelpingMethods. The X step also depends
                        // on IsIncreasing and the line location.
                        if (shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                        {
                            int signedXLineSize = shapeLine.LineSizeXInStitches;
                            int signedYLineSize = shapeLine.LineSizeYInStitches;

                            int newTargetX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(
                                lineTargetStitchesPosition.X,
                                signedXLineSize,
                                shapeElement.IsIncreasing,
                                lineLocation);

                            int newTargetY = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(
                                lineTargetStitchesPosition.Y,
                                signedYLineSize);

                            lineTargetStitchesPosition = new Position<int>(newTargetX, newTargetY);
                        }
                        else
                        {
                            // All other lines take their size from the difference between their
                            // target and the running point.
                            Position<int> lineTargetStitches = targetStitchPositions[shapeLine.GradingPointKey.Key];

                            int heightDifferenceForLine = lineTargetStitches.Y - lineTargetStitchesPosition.Y;
                            int widthDifferenceForLine = lineTargetStitches.X - lineTargetStitchesPosition.X;

                            // X is negated for the right half and again for increasing elements,
                            // so both together leave the sign unchanged. For example, moving from
                            // (100, 50) to a target at (90, 70) on the right half of a
                            // non-increasing element gives width 10 and height 20; on an
                            // increasing element the width is back to -10.
                            if (lineLocation == LineLocation.RightHalf)
                            {
                                widthDifferenceForLine *= -1;
                            }

                            if (shapeElement.IsIncreasing)
                            {
                                widthDifferenceForLine *= -1;
                            }

                            // Preset-stepping lines store the difference as stepping values and
                            // rebuild their geometry from steps. Every other curve type stores it
                            // as line size and rebuilds from stitches.
                            if (shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                            {
                                shapeLine.LineSteppingXInStitches = widthDifferenceForLine;
                                shapeLine.LineSteppingYInStitches = heightDifferenceForLine;

                                this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, Phx.Components.Business.CoordinateType.Step);
                            }
                            else
                            {
                                shapeLine.LineSizeXInStitches = widthDifferenceForLine;
                                shapeLine.LineSizeYInStitches = heightDifferenceForLine;

                                this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, Phx.Components.Business.CoordinateType.Stitch);
                            }

                            // The next line starts where this one now ends, so each line's size
                            // depends only on the targets, not on earlier stored sizes.
                            lineTargetStitchesPosition = lineTargetStitches;
                        }
                    }
                }
            }

            // Only marks of kind Free in the free mark collection are moved, each by the
            // difference from its current absolute stitch position to its target, through
            // Shaping.SingleShapeBusinessBaseInternal.
            foreach (ITableItemShapeMarkViewModel freeShapemark in this.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection.Where(sm => sm.ShapeMarkKind == ShapeMarkKind.Free))
            {
                Position<int> targetStitchPosition = targetStitchPositions[freeShapemark.GradingPointKey.Key];

                int heightDifference = targetStitchPosition.Y - freeShapemark.AbsolutePositionYInStitches;
                int widthDifference = targetStitchPosition.X - freeShapemark.AbsolutePositionXInStitches;

                this.Shaping.SingleShapeBusinessBaseInternal.MoveShapeMark(freeShapemark, widthDifference, heightDifference);
            }
        }

        /// <summary>
        /// Switches the shape to stitch input. Every main line, or each of its sub lines where it
        /// has any, gets stepping presets matching its current steps and has its geometry rebuilt
        /// in stitches; the whole shape is then updated once at the end.
        /// </summary>
        private void ChangeTypeStepsToStitches()
        {
            // Holds off calculation and rasterizing while the lines are rebuilt one by one; the
            // flag goes back to None before the final update below.
            this.Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;
            this.SingleShapeDataViewModel.ShapeInputType = ShapeInputType.Stitches;

            foreach (IShapeElementDataViewModel shapeElement in this.SingleShapeDataViewModel.ShapeElementCollection)
            {
                foreach (ITableItemShapeLineViewModel shapeLine in shapeElement.TableItemShapeLineCollection.Where(sl => sl.IsMainLine).OrderBy(sl => sl.SortIndex))
                {
                    // Sub lines are handled in SortIndex order; a main line that has sub lines is
                    // not itself rebuilt here, only its sub lines are.
                    List<ITableItemShapeLineViewModel> subLines = shapeLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex).ToList();

                    if (subLines.Any())
                    {
                        foreach (ITableItemShapeLineViewModel subLine in subLines)
                        {
                            // Min-/Max-Schritte setzen um in Stitches editieren zu können

                            if (Math.Abs(subLine.LineSteppingXInStitches) != 1 && Math.Abs(subLine.LineSteppingYInStitches) != 1)
                            {
                                // When neither axis of the stepping has magnitude 1, the smaller
                                // magnitude is copied into both the narrowing and widening presets
                                // of that axis, with X winning ties. For example, stepping (-2, 3)
                                // sets both width presets to 2, (4, 4) sets both width presets to
                                // 4, and (1, 5) changes no preset.
                                if (Math.Abs(subLine.LineSteppingXInStitches) <= Math.Abs(subLine.LineSteppingYInStitches))
                                {
                                    subLine.SteppingPresetViewModel.StepWidthNarrowing = Math.Abs(subLine.LineSteppingXInStitches);
                                    subLine.SteppingPresetViewModel.StepWidthWidening = Math.Abs(subLine.LineSteppingXInStitches);
                                }
                                else
                                {
                                    subLine.SteppingPresetViewModel.StepHeightNarrowing = Math.Abs(subLine.LineSteppingYInStitches);
                                    subLine.SteppingPresetViewModel.StepHeightWidening = Math.Abs(subLine.LineSteppingYInStitches);
                                }
                            }

                            // Sub lines are rebuilt with ShapeInputType.Stitches, while main lines
                            // below use CoordinateType.Stitch.
                            this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(subLine, ShapeInputType.Stitches);
                        }
                    }
                    else
                    {
                        // Presets are adjusted only for lines that move on both axes; a purely
                        // horizontal or vertical line (one size zero) only has its geometry
                        // rebuilt.
                        if (shapeLine.LineSizeXInStitches != 0 && shapeLine.LineSizeYInStitches != 0)
                        {
                            // Min-/Max-Schritte setzen um in Stitches editieren zu können

                            if (Math.Abs(shapeLine.LineSteppingXInStitches) != 1 && Math.Abs(shapeLine.LineSteppingYInStitches) != 1)
                            {
                                // Same smaller-axis rule as for sub lines.
                                if (Math.Abs(shapeLine.LineSteppingXInStitches) <= Math.Abs(shapeLine.LineSteppingYInStitches))
                                {
                                    shapeLine.SteppingPresetViewModel.StepWidthNarrowing = Math.Abs(shapeLine.LineSteppingXInStitches);
                                    shapeLine.SteppingPresetViewModel.StepWidthWidening = Math.Abs(shapeLine.LineSteppingXInStitches);
                                }
                                else
                                {
                                    shapeLine.SteppingPresetViewModel.StepHeightNarrowing = Math.Abs(shapeLine.LineSteppingYInStitches);
                                    shapeLine.SteppingPresetViewModel.StepHeightWidening = Math.Abs(shapeLine.LineSteppingYInStitches);
                                }
                            }
                        }

                        this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, Phx.Components.Business.CoordinateType.Stitch);
                    }
                }
            }

            // Updates are re-enabled first, then the shape is updated once for all changed lines.
            this.Shaping.IgnoreUpdate = Ignore.None;
            this.Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(this.SingleShapeDataViewModel);
        }

        /// <summary>
        /// Switches the shape to step input. Mirrored elements with a left/right odd-even stepping
        /// height option are toggled first. Then every main line not on the right half of a
        /// mirrored element gets sub lines, a new curve type or neither, and has its geometry
        /// rebuilt in steps. One update of the whole shape follows.
        /// </summary>
        private void ChangeTypeStitchesToSteps()
        {
            Shaping.IgnoreUpdate = Ignore.CalculationAndRasterize;

            // Bei "gespiegelten" Elementen sicher stellen, daß die nicht
            // versehentlich auf ungerade Symmetrie gestellt sind, wenn die
            // Einstellung verändert wird (SProC legt das per Default so fest).

            ICollection<IShapeElementDataViewModel> mirroredShapeElements
                = this.SingleShapeDataViewModel.ShapeElementCollection.Where(se => se.GeometryMirrorType == MirrorKind.Mirrored).ToList();

            // ToList above materialises the mirrored elements before ToggleMirrorShapeLines is
            // called on them.
            foreach (var currentMirroredShapeElement in mirroredShapeElements)
            {
                // A mirrored element qualifies when any of its main lines uses either of the two
                // height options whose row parity differs between left and right.
                ICollection<ITableItemShapeLineViewModel> mainLinesHeigthConstraint4Stepping = currentMirroredShapeElement.
                    TableItemShapeLineCollection.Where(sl => sl.IsMainLine &&
                       (sl.CurveParameterForMainLineViewModel.SteppingHeightOption == SteppingHeight.OnLeftEvenOnRightOddNumberedRows ||
                       sl.CurveParameterForMainLineViewModel.SteppingHeightOption == SteppingHeight.OnLeftOddOnRightEvenNumberedRows)).ToList();

                if (mainLinesHeigthConstraint4Stepping.Any())
                {
                    // Called with false once per qualifying element, however many of its lines
                    // matched.
                    this.Shaping.ShapeLineBusiness.ToggleMirrorShapeLines(currentMirroredShapeElement, false);
                }
            }

            // The input type is switched only after the mirror settings have been toggled.
            SingleShapeDataViewModel.ShapeInputType = ShapeInputType.Steps;

            foreach (IShapeElementDataViewModel shapeElement in this.SingleShapeDataViewModel.ShapeElementCollection)
            {
                bool shapeElementMirrored = shapeElement.GeometryMirrorType == MirrorKind.Mirrored;

                foreach (LineLocation lineLocation in System.Enum.GetValues(typeof(LineLocation)))
                {
                    // Unlike ScaleTargetPositions, this uses continue, so for mirrored elements
                    // only RightHalf itself is skipped and later enum values are still processed.
                    if (shapeElementMirrored && lineLocation == LineLocation.RightHalf)
                    {
                        continue;
                    }

                    foreach (ITableItemShapeLineViewModel shapeLine in shapeElement.TableItemShapeLineCollection
                        .Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == lineLocation).OrderBy(sl => sl.SortIndex))
                    {
                        // Preset-stepping lines with a zero remainder get no sub lines; a non-zero
                        // remainder on either axis splits the line into two sub lines.
                        if (shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                        {
                            if (shapeLine.LineSteppingRemainingXInStitches != 0 || shapeLine.LineSteppingRemainingYInStitches != 0)
                            {
                                // The remainder is read into locals before InsertSubLine is
                                // called.
                                int signedRestLineSizeX = shapeLine.LineSteppingRemainingXInStitches;
                                int signedRestLineSizeY = shapeLine.LineSteppingRemainingYInStitches;

                                // The first sub line gets the line's stepping and SteppingFactor.
                                // The second is inserted relative to the first and gets the
                                // remainder with factor 1. For example, stepping (2, 1), factor 5
                                // and remainder (1, 0) pass (2, 1, 5) and then (1, 0, 1).
                                ITableItemShapeLineViewModel insertedSubLine = this.Shaping.ShapeLineBusiness.InsertSubLine(shapeLine, true, shapeElementMirrored, shapeLine.LineSteppingXInStitches, shapeLine.LineSteppingYInStitches, shapeLine.SteppingFactor);

                                this.Shaping.ShapeLineBusiness.InsertSubLine(insertedSubLine, true, shapeElementMirrored, signedRestLineSizeX, signedRestLineSizeY, 1);
                            }
                        }
                        else if (shapeLine.SubTableItemShapeLineCollection.Any())
                        {
                            // Non-preset lines that already have sub lines become user-defined;
                            // those without sub lines become undefined.
                            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.UserDefined;
                        }
                        else
                        {
                            shapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.Undefined;
                        }

                        // Every processed main line, whichever branch it took, is rebuilt in step
                        // coordinates.
                        this.Shaping.ShapeLineBusiness.UpdateShapeLineGeometry(shapeLine, Phx.Components.Business.CoordinateType.Step);
                    }
                }
            }

            this.Shaping.IgnoreUpdate = Ignore.None;
            // One final update of the whole shape, after updates have been re-enabled.
            this.Shaping.SingleShapeBusiness.UpdateSingeShapeForLineShape(this.SingleShapeDataViewModel);
        }
    }
}
