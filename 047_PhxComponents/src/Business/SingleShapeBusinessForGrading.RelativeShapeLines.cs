/*
 * Rasterizes the main shape lines of every shape element in the single shape so that their grading
 * target positions in cm become whole stitch and row counts, then rebuilds each line's absolute
 * position in cm and in stitches. Each line's size is measured relative to the end of the previous
 * line in the same half, so lines are walked by SortIndex and the running end point, step counter
 * and stitch-change flags are carried from one line to the next. For an uneven fabric width with
 * no rotation, the origin and the mirrored end lines are first moved half a stitch to the left.
 * Positions of the shape line and shape mark clones are backed up before rasterizing and restored
 * at the end, so both clone tables must be filled before the call. After each element's lines are
 * placed, line crossings and start containment are checked, and the start is processed once all
 * elements are done.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.Business.Extensions;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Extensions.UI;
using System.Windows;

namespace Phx.Components.Business
{
    // _/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
    /// <summary>
    /// Provides single shape business logic.
    /// </summary>
    partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        // _/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/_/
        private void CalculateRelativShapeLinesAndUpdateCurves(
            IList <GradingCalculationKnittingRanges>        stitchDensityAreas,
            bool                                            processStartOnly,
            ITableItemShapeLineViewModel                    modLine,
            bool                                            calcAllShapeLines,
            bool                                            handKnittingMethod)
        {
            // Width parity holds only for an uneven number of needles with rotation angle 0; it
            // enables the half-stitch centering below, is passed to CalcStitchesAndSteps, and is
            // cleared again if the base element lacks either end line.
            bool                        fabricwidthParity       = this.SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth && this.SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle == 0;
            ITableItemShapeLineViewModel mirrored                = null;
            // These 0.25 cm tolerances are used only when the fabric piece has no pattern stitch
            // density; otherwise they are replaced by the width and height of one stitch.
            double                      allowedDeviationX       = 0.25; // in cm
            double                      allowedDeviationY       = 0.25; // in cm
            double                      allowedDeviationDefault = 0.25; // in cm
            // Needle and row counts of a density refer to StitchDensityTo cm, so dividing this
            // length by them gives one stitch in cm; for example 10 cm with 40 needles gives
            // allowedDeviationX = 0.25 cm.
            double                      stitchSize              = this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            if (this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel != null)
            {
                allowedDeviationX = stitchSize / this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Needles;
                allowedDeviationY = stitchSize / this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;
                // The default tolerance is one stitch width in the start density, used for the
                // origin offset when a start exists and passed to CalcAnchorPosition.
                allowedDeviationDefault = stitchSize / this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityStartViewModel.Needles;
            }

            if (modLine != null)
            {
                // The mirrored line is tracked so that an edit on one half forces the same
                // recalculation on its counterpart in the other half.
                mirrored = Shaping.SingleShapeBusiness.GetMirroredOverOriginShapeLine(modLine);
            }

            // Collects the elements whose origin was moved onto the half-stitch offset; it later
            // marks them for CalcStitchesAndSteps and is passed to CalcAnchorPosition.
            IList<IShapeElementDataViewModel>   listModShapes           = new List<IShapeElementDataViewModel>();

            // 1.) Calculate the relative positions from the absolute positions
            if (fabricwidthParity)
            {
                // Centering needs both end lines of the base element; if either is missing the
                // origin is left unchanged.
                var                             endPositions            = GetEndShapeLines(this.SingleShapeDataViewModel.BaseShapeElementDataViewModel);
                ITableItemShapeLineViewModel    endLineLeftStart        = endPositions.Item1;
                ITableItemShapeLineViewModel    endLineRightStart        = endPositions.Item2;
                double                          originOffsetX           = 0.0;
                if (endLineLeftStart != null && endLineRightStart != null)
                {
                    // The offset is minus half a stitch, e.g. a 0.25 cm stitch gives -0.125 cm;
                    // the start density stitch is used when a start exists, otherwise the pattern
                    // stitch width.
                    if (IsStartExisting())
                    {
                        originOffsetX = allowedDeviationDefault / 2 * -1;
                    }
                    else
                    {
                        originOffsetX = allowedDeviationX / 2 * -1;
                    }
                    // Only the X coordinate of the base origin is replaced; Y is kept by
                    // rebuilding the Point from the old value.
                    this.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInCm = new Point(originOffsetX, this.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionInCm.Y);
                }
                else
                {
                    // Clearing the flag here also turns off the element loop below and the parity
                    // argument later given to CalcStitchesAndSteps.
                    fabricwidthParity = false;
                }
                if (fabricwidthParity)
                {
                    foreach (IShapeElementDataViewModel currentBaseElementVM in this.SingleShapeDataViewModel.ShapeElementCollection)
                    {
                        // Each element is centered separately and only if it has both end lines of
                        // its own.
                        var                         endModuleShapeLines = GetEndShapeLines(currentBaseElementVM);
                        ITableItemShapeLineViewModel endLineLeftMod     = endModuleShapeLines.Item1;
                        ITableItemShapeLineViewModel endLineRightMod    = endModuleShapeLines.Item2;
                        if (endLineLeftMod != null && endLineRightMod != null)
                        {
                            // An element is treated as centered when its origin target X matches
                            // the offset within a tolerance of half a stitch, as judged by
                            // EqualPosition.
                            if (HelpingMethods.EqualPosition(originOffsetX, currentBaseElementVM.OriginShapeMarkPointViewModel.TargetPositionInCm.X, Math.Abs(originOffsetX)))
                            {
                                // End lines are pinned to the offset only when their grading point
                                // is mirrored on the vertical origin axis; otherwise they keep
                                // their X.
                                if (endLineLeftMod.TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis)
                                {
                                    endLineLeftMod.TargetPositionInCm = new Point(originOffsetX, endLineLeftMod.TargetPositionInCm.Y);
                                    endLineRightMod.TargetPositionInCm = new Point(originOffsetX, endLineRightMod.TargetPositionInCm.Y);
                                }
                                // The old origin X is kept so the other main lines can be shifted
                                // left by its absolute value, e.g. an old origin of 0.1 moves a
                                // line at X 3.0 to 2.9.
                                double tmpValue = currentBaseElementVM.OriginShapeMarkPointViewModel.TargetPositionInCm.X;
                                currentBaseElementVM.OriginShapeMarkPointViewModel.TargetPositionInCm = new Point(originOffsetX, currentBaseElementVM.OriginShapeMarkPointViewModel.TargetPositionInCm.Y);
                                if (true /* currentBaseElementVM.ShapeElementType != ShapeElementType.Start (other version) */)
                                {
                                    // Recording the element here makes isMStartModInWidthParity
                                    // true for it in the main loop.
                                    listModShapes.Add(currentBaseElementVM);
                                    foreach (ITableItemShapeLineViewModel shapelineVM in currentBaseElementVM.TableItemShapeLineCollection.Where(itm => itm.IsMainLine))
                                    {
                                        // End lines are excluded because they were either pinned
                                        // to the offset above or must keep their position.
                                        if (shapelineVM != endLineLeftMod && shapelineVM != endLineRightMod)
                                        {
                                            shapelineVM.TargetPositionInCm = new Point(shapelineVM.TargetPositionInCm.X - Math.Abs(tmpValue), shapelineVM.TargetPositionInCm.Y);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Sub items are not backed up; only top-level lines are restored after rasterizing at
            // the end of the method.
            foreach (var shapeLine in this.TableShapeLineClone)
            {
                if (!shapeLine.IsSubItem)
                {
                    shapeLine.BackupPositionBeforeRasterize();
                }
            }

            // Shape marks are backed up with the lines so that the restore pass at the end returns
            // both to their pre-rasterize positions.
            foreach (var shapeMark in this.TableShapeMarkClone)
            {
                if (true /* shapeMark.ShapeMarkKind != ShapeMarkKind.HighlightingMarker (other version) */)
                {
                    shapeMark.BackupPositionBeforeRasterize();
                }
            }

            // Calculate start an stitches to offset from start coordinate system to rasterized coordinate system
            if (processStartOnly)
            {
                foreach (var currentBaseElementVM in this.SingleShapeDataViewModel.ShapeElementCollection.Where(
                    se => false /* se.ShapeElementType == ShapeElementType.DalranixModule_V (other version) */ &&
                    Shaping.SingleShapeBusinessBaseInternal.IsDalranix_V_StartModule(se.OriginShapeMarkPointViewModel.KnittingElement, this.SingleShapeDataViewModel.ShapeCollectionViewModel)))
                {
                    var isV = listModShapes.Contains(currentBaseElementVM) && this.SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth;
                    // The V start module is rebuilt with the uneven width flag only for elements
                    // that were centered in step one.
                    Shaping.FabricPieceBusinessBaseInternal.GetVStartModule(this.SingleShapeDataViewModel, currentBaseElementVM.OriginShapeMarkPointViewModel, isV);
                }
            }

            // Each element is rasterized on its own; the anchor, step counters and curve flags are
            // recomputed for every element.
            foreach (var currentBaseElementVM in this.SingleShapeDataViewModel.ShapeElementCollection)
            {
                //Rasterize modules which shapeline or grading defintion has change
                if (true /* currentBaseElementVM.ShapeElementType != ShapeElementType.Start (other version) */)
                {
                    // In start-only mode the element is skipped before PreProcessShapeElement, so
                    // none of the per-line steps below run for it.
                    if (processStartOnly)
                    {
                        continue;
                    }

                    PreProcessShapeElement(currentBaseElementVM);
                }

                if (processStartOnly && false /* currentBaseElementVM.ShapeElementType == ShapeElementType.Start (other version) */)
                {
                    this.SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView = 0;
                }

                // Marks elements centered in step one so that CalcStitchesAndSteps can treat them
                // as width parity modules.
                bool isMStartModInWidthParity = listModShapes.Contains(currentBaseElementVM) ||
                                                (false /* currentBaseElementVM.ShapeElementType == ShapeElementType.Start (other version) */ && this.SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth);

                // + 1. find end (sub) shape lines of module
                if (false /* currentBaseElementVM.ShapeElementType == ShapeElementType.Start (other version) */ && processStartOnly)
                {
                    var lastLeftLine = currentBaseElementVM.TableItemShapeLineCollection.Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.LeftHalf)
                                                                                             .OrderBy(sl => sl.SortIndex).LastOrDefault();
                    if (lastLeftLine != null)
                    {
                        var secondToLastLeftLine = currentBaseElementVM.TableItemShapeLineCollection.Where(sl => sl.IsMainLine && sl.LineLocationForMainLine == LineLocation.LeftHalf
                                                                                                           && sl.Key.Key != lastLeftLine.Key.Key)
                                                                                                    .OrderBy(sl => sl.SortIndex).LastOrDefault();
                        if (secondToLastLeftLine != null)
                        {
                            if (lastLeftLine.TableItemGradingPointViewModel.IsMirroredOnVerticalOriginAxis)
                            {
                                if (secondToLastLeftLine.TargetPositionInCm.Y > lastLeftLine.TargetPositionInCm.Y)
                                {
                                    var lastLeftLineMark = lastLeftLine.TableItemShapeMarkCollection.FirstOrDefault(sm => sm.PositionAtShapeLine == ShapeMarkLinePos.AtEndPosition);
                                    if (lastLeftLineMark != null)
                                    {
                                        if (Shaping.SingleShapeBusinessBaseInternal.IsDalranix_V_StartModule(lastLeftLineMark.KnittingElement, this.SingleShapeDataViewModel.ShapeCollectionViewModel))
                                        {
                                            Shaping.FabricPieceBusinessBaseInternal.GetVStartModule(this.SingleShapeDataViewModel, lastLeftLineMark, this.SingleShapeDataViewModel.FabricPieceViewModel.IsUnevenNumberedWidth);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // The turning direction is determined before the end lines are fetched and
                // processed, since the end line handling works on this element's current
                // orientation.
                GetClockwiseTurningDirectionOfShapeElementForGrading(currentBaseElementVM);
                var     endPositions = GetEndShapeLines(currentBaseElementVM);
                ITableItemShapeLineViewModel endLineLeft    = endPositions.Item1;
                ITableItemShapeLineViewModel endLineRight    = endPositions.Item2;
                // End lines are processed with modLine so that an edited end line is handled
                // before the relative sizes are computed.
                ProcessEndShapeLines(currentBaseElementVM, modLine);

                // + 2. paint shapeline on table
                var anchorPosition = new Position<double>(this.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X, 0);

                // The stitch position starts at zero and may be set by CalcAnchorPosition through
                // ref; its Y value seeds both step counters of each half.
                var cumulativeStitchPosition = new Position <int>(0, 0);
                if (true /* currentBaseElementVM.ShapeElementType != ShapeElementType.Start (other version) */)
                {
                    // The anchor uses density areas built from the base element shape lines, while
                    // the per-line stitch calculation below uses the stitchDensityAreas parameter.
                    var stitchDensityAreasModule = this.GetStitchDensityAreasByBaseElementShapeLines(null);
                    CalcAnchorPosition(currentBaseElementVM, stitchDensityAreasModule, endLineLeft, endLineRight, listModShapes, ref anchorPosition, ref cumulativeStitchPosition, allowedDeviationDefault, allowedDeviationY);
                }

                // + 1. calc values aligned according to anchorposition
                foreach (LineLocation loc in Enum.GetValues(typeof(LineLocation)))
                {
                    //+ Process the left and the right half of the module

                    if ((LineLocation)loc == LineLocation.LeftHalf ||
                        (LineLocation)loc == LineLocation.RightHalf)
                    {
                        // Each half starts from the pattern density; lines that carry their own
                        // density replace it, and that density is then used for the X stitch
                        // position of later lines.
                        var prevStitchDensityViewModel = this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;

                        // Set absolute positions of right half end
                        if (!processStartOnly && ((LineLocation)loc) == LineLocation.RightHalf &&
                            endLineLeft != null &&
                            endLineRight != null)
                        {
                            // Before the right half, the right end line's target is set to the
                            // left end line's absolute position, so both halves share the same end
                            // point.
                            endLineRight.DataItem.SetAndMoveTargetX(endLineLeft.AbsolutePositionInCm.X, false, true);
                            endLineRight.DataItem.SetAndMoveTargetY(endLineLeft.AbsolutePositionInCm.Y, false, true);
                        }

                        // The running end point starts at the element origin; each line's relative
                        // size is added to it to give the next line's start.
                        Position<double> lastAbsolutePosition = currentBaseElementVM.OriginShapeMarkPointViewModel.TargetPositionInCm.ToPosition();
                        // Holds the previous line's target before rasterizing, used to tell
                        // whether a curve point sits on the previous point.
                        var  lastAbsoluteUnmovedPosition = lastAbsolutePosition;
                        // stepsCounter gives the row count at each line end, while beginToGrid is
                        // compared with the start offset to decide the odd-row half-stitch offset.
                        int  stepsCounter = cumulativeStitchPosition.Y;
                        int  beginToGrid = cumulativeStitchPosition.Y; // leave it!
                        if (true /* currentBaseElementVM.ShapeElementType != ShapeElementType.Start (other version) */ && false /* currentBaseElementVM.StartHeightSteppingCalculation == ShapeElementReferencePosition.StartFromStart (other version) */)
                        {
                            beginToGrid = this.SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView;
                        }

                        // These flags persist across lines of one half: a changed stitch count or
                        // an edited user-defined curve forces the following lines to be
                        // recalculated.
                        bool wasOffsetAllowDeviationPositionApplied = false, userDefinedCurveModified = false, calculateNewCurveSteppingX = false, calculateNewCurveSteppingY = false;
                        foreach (var shapeLine in currentBaseElementVM.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == (LineLocation)loc).OrderBy(itm => itm.SortIndex))
                        {
                            if (processStartOnly && !IsShapeLineFromStart(currentBaseElementVM, shapeLine))
                            {
                                if (stepsCounter > this.SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView)
                                {
                                    this.SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView = stepsCounter;
                                }
                                break;
                            }


                            // For curves it needs an offset calculation of the both elements (origin shape mark and rotation ShapeMark)
                            // because both are used later for curve calculation (start and end point of circle)

                            if (modLine == shapeLine || mirrored == shapeLine)
                            {
                                // Once a user-defined curve line is edited, every later line in
                                // this half is recalculated, because the curve stepping depends on
                                // both of its end points.
                                if (shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                                {
                                    userDefinedCurveModified = true;
                                }
                            }

                            bool posXCurveIsInTolerance = false;
                            bool posYCurveIsInTolerance = false;

                            // The origin grading point is the reference for detecting lines whose
                            // X is tied to the origin on the vertical axis.
                            ITableItemGradingPointViewModel originGradingPoint = this.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.TableItemGradingPointViewModel;
                            ITableItemGradingPointViewModel curveGradingPoint = shapeLine.TableItemGradingPointViewModel;
                            // The mirrored grading point is checked too, so a line counts as tied
                            // to the origin if either it or its mirror depends on it.
                            ITableItemGradingPointViewModel mirrorCurveGradingPoint = Shaping.GradingPointBusinessInternal.GetMirroredOnVerticalOriginAxisGradingPoint(curveGradingPoint);

                            // True when the line's grading point has a position dependency on the
                            // vertical axis whose reference is the origin grading point.
                            var gpDependencyLineX = shapeLine.TableItemGradingPointViewModel.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Position).FirstOrDefault(dp => dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && dp.KindPositionGradingPointViewModel == originGradingPoint) != null;
                            var gpDependencyCurveX = mirrorCurveGradingPoint != null ? mirrorCurveGradingPoint.GradingPointDependenciesCollection.Where(itm => itm.Kind == GradingPointDependendyKind.Position).FirstOrDefault(dp => dp.Orientation == GradingPointDependencyOrientation.OnVerticalAxis && dp.KindPositionGradingPointViewModel == originGradingPoint) != null : false;
                            // Initial X lines are the end lines and origin-tied lines; they are
                            // never snapped to another grading point's X and never given zero
                            // width by the tolerance test.
                            var isInitialXShapeline = shapeLine == endLineLeft || shapeLine == endLineRight || gpDependencyLineX || gpDependencyCurveX;
                            // The initial Y line is the right end line when there is one,
                            // otherwise the left end line; any line whose target Y is exactly 0
                            // also counts.
                            var isInitialYShapeline = endLineRight != null ? shapeLine == endLineRight || shapeLine.TargetPositionInCm.Y.Equals(0) : shapeLine == endLineLeft || shapeLine.TargetPositionInCm.Y.Equals(0);

                            // This is where the line would end if its stored X size were kept,
                            // used to detect a stale size below.
                            double currentRelativPositionX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(lastAbsolutePosition.X, shapeLine.LineSizeXInCm, currentBaseElementVM.IsIncreasing, shapeLine.LineLocationForMainLine);

                            // When set, the line gets a relative X size of 0 further down instead
                            // of a size derived from its target.
                            if (!isInitialXShapeline && HelpingMethods.EqualPosition(lastAbsoluteUnmovedPosition.X, shapeLine.TargetPositionInCm.X, double.PositiveInfinity))
                            {
                                posXCurveIsInTolerance = true;
                            }

                            if (!isInitialYShapeline && HelpingMethods.EqualPosition(lastAbsoluteUnmovedPosition.Y, shapeLine.TargetPositionInCm.Y, double.PositiveInfinity))
                            {
                                posYCurveIsInTolerance = true;
                            }

                            // A line that the user has not moved is recalculated if its stored
                            // size puts a left-half end right of 0, a right-half end left of 0, or
                            // an end more than one stitch width from its target.
                            bool autoCalc = false;
                            if (!shapeLine.IsAbsolutePositionXMovedInternal)
                            {
                                if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf && currentRelativPositionX > 0)
                                {
                                    autoCalc = true;
                                }
                                else if (shapeLine.LineLocationForMainLine == LineLocation.RightHalf && currentRelativPositionX < 0)
                                {
                                    autoCalc = true;
                                }
                                else if (!HelpingMethods.EqualPosition(currentRelativPositionX, shapeLine.TargetPositionInCm.X, allowedDeviationX))
                                {
                                    autoCalc = true;
                                }
                            }

                            // Y is compared only when X has not already forced a recalculation,
                            // since a single trigger recalculates both axes.
                            if (!autoCalc && !shapeLine.IsAbsolutePositionYMovedInternal)
                            {
                                var currentRelativPositionY = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(lastAbsolutePosition.Y, shapeLine.LineSizeYInCm);
                                if (!HelpingMethods.EqualPosition(currentRelativPositionY, shapeLine.TargetPositionInCm.Y, allowedDeviationY))
                                {
                                    autoCalc = true;
                                }
                            }

                            // NORMALIZING AREA
                            bool normalizePrevValueX = false;
                            bool normalizePrevValueY = false;

                            var dataTable = this.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;
                            var shapeElementData = currentBaseElementVM.ShapeElementData;
                            // The previous line in the element's data table is looked up; an empty
                            // key means this is the first line and the previous-line checks are
                            // skipped.
                            Key16 prevShapeLineKey = BasicShapeLineFcts.GetPreviousLineCom(dataTable, shapeElementData, shapeLine.Key, true);
                            if (prevShapeLineKey.Key != Key16.Empty.Key)
                            {
                                // If the user moved the previous line, this line's start has moved
                                // too, so its X or Y size must be recalculated.
                                normalizePrevValueX = dataTable[prevShapeLineKey].IsAbsolutePositionXMovedInternal;
                                normalizePrevValueY = dataTable[prevShapeLineKey].IsAbsolutePositionYMovedInternal;
                                // if second curve point was moved, then check if the connecting line is in tolerance - if yes, then the yellow star doesn't change and shouldn't be moved
                                if (handKnittingMethod)
                                {
                                    // For hand knitting, the line right after the edited line or
                                    // its mirror is always recalculated, since the edit moves its
                                    // starting point.
                                    if (modLine != null && prevShapeLineKey.Key == modLine.Key.Key)
                                    {
                                        autoCalc = true;
                                    }
                                    else if (mirrored != null && prevShapeLineKey.Key == mirrored.Key.Key)
                                    {
                                        autoCalc = true;
                                    }
                                }
                            }

                            // DO THE CALCULATION AND MOVEMENT OF THE BUBBLES
                            double targetPositionX = shapeLine.AbsolutePositionInternalInCm.X;
                            double targetPositionY = shapeLine.AbsolutePositionInternalInCm.Y;
                            double relativPosX = 0;
                            double relativPosY = 0;

                            if (normalizePrevValueX || shapeLine.IsAbsolutePositionXMovedInternal ||
                                autoCalc || calcAllShapeLines || isInitialXShapeline ||
                                modLine == shapeLine || mirrored == shapeLine ||
                                userDefinedCurveModified || calculateNewCurveSteppingX)
                            {
                                if (posXCurveIsInTolerance)
                                {
                                    relativPosX = 0.0;
                                }
                                else
                                {
                                    // If another grading point in this half lies within one stitch
                                    // width, its X is used instead, so points that belong together
                                    // snap to the same column; initial X lines keep their own
                                    // target.
                                    var targetPositionReevaluationX = IsSamePositionFromOtherGpAvailable(targetPositionX, true, (LineLocation)loc, allowedDeviationX, 
                                                                                     false /* currentBaseElementVM.ShapeElementType == ShapeElementType.Start (other version) */);

                                    if (!isInitialXShapeline && targetPositionReevaluationX.Item1)
                                    {
                                        targetPositionX = targetPositionReevaluationX.Item2;
                                    }
                                    else
                                    {
                                        targetPositionX = shapeLine.TargetPositionInCm.X;
                                    }

                                    // Relative X sizes grow in the knitting direction: for an
                                    // increasing element a left-half target of -4.0 after an end
                                    // at -1.5 gives 4.0 - 1.5 = 2.5, and a right-half target of
                                    // 4.0 after 1.5 also gives 2.5.
                                    if (shapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                                    {
                                        if (currentBaseElementVM.IsIncreasing)
                                        {
                                            relativPosX = -targetPositionX - -lastAbsolutePosition.X + 0.0000001; // offset to avoid exact calculation.
                                        }
                                        else
                                        {
                                            relativPosX = targetPositionX - lastAbsolutePosition.X + 0.0000001; // offset to avoid exact calculation.
                                        }
                                    }
                                    else
                                    {
                                        if (currentBaseElementVM.IsIncreasing)
                                        {
                                            relativPosX = targetPositionX - lastAbsolutePosition.X + 0.0000001; // offset to avoid exact calculation.
                                        }
                                        else
                                        {
                                            relativPosX = -(targetPositionX - lastAbsolutePosition.X) + 0.0000001; // offset to avoid exact calculation.
                                        }
                                    }
                                }
                            }
                            else
                            {
                                // Lines with no trigger keep their stored size, so their
                                // rasterized stitch count is not changed by this pass.
                                relativPosX = shapeLine.LineSizeXInCm;
                            }

                            if (normalizePrevValueY || shapeLine.IsAbsolutePositionYMovedInternal ||
                                autoCalc || calcAllShapeLines || isInitialYShapeline ||
                                modLine == shapeLine || mirrored == shapeLine ||
                                userDefinedCurveModified || calculateNewCurveSteppingY)
                            {
                                if (posYCurveIsInTolerance)
                                {
                                    relativPosY = 0.0;
                                }
                                else
                                {
                                    // Y snapping follows the same rule as X, using one row height
                                    // as the tolerance and exempting initial Y lines.
                                    var targetPositionReevaluationY = IsSamePositionFromOtherGpAvailable(targetPositionY, false, (LineLocation)loc, allowedDeviationY, false /* currentBaseElementVM.ShapeElementType == ShapeElementType.Start (other version) */);

                                    if (targetPositionReevaluationY.Item1 && !isInitialYShapeline)
                                    {
                                        targetPositionY = targetPositionReevaluationY.Item2;
                                    }
                                    else
                                    {
                                        targetPositionY = shapeLine.TargetPositionInCm.Y;
                                    }

                                    // Y needs no direction flip; a target of 12.0 after an end at
                                    // 10.0 gives about 2.0.
                                    relativPosY = targetPositionY - lastAbsolutePosition.Y + 0.0000001; // offset to avoid exact calculation.
                                }
                            }
                            else
                            {
                                relativPosY = shapeLine.LineSizeYInCm;
                            }

                            // The target is written before the density check and the stitch
                            // calculation, which both read it.
                            shapeLine.TargetPositionInCm = new Point(targetPositionX, targetPositionY);

                            // Whether the line crosses a stitch density area is tested from the
                            // previous end X at the new target height.
                            bool crossingStitchDensityArea = CheckForVerticalStitchDensityAreaIntersectionOfShapeLine(lastAbsolutePosition.X, shapeLine.TargetPositionInCm.Y, stitchDensityAreas);
                            // A line with its own density becomes the current density for this and
                            // the following lines of the half.
                            if (shapeLine.StitchDensityViewModel != null)
                            {
                                prevStitchDensityViewModel = shapeLine.StitchDensityViewModel;
                            }

                            // Process this only when a size or position value was changed or the stitches have to be recalculated
                            if (!HelpingMethods.EqualPosition(shapeLine.LineSizeXInCm, relativPosX, double.PositiveInfinity) ||
                                !HelpingMethods.EqualPosition(shapeLine.LineSizeYInCm, relativPosY, double.PositiveInfinity) ||
                                calcAllShapeLines || autoCalc ||
                                crossingStitchDensityArea ||
                                modLine == shapeLine || mirrored == shapeLine ||
                                userDefinedCurveModified || true /* currentBaseElementVM.ShapeElementType != ShapeElementType.Start (other version) */ ||
                                calculateNewCurveSteppingX || calculateNewCurveSteppingY
                                )
                            {
                                // The relative size in cm is what CalcStitchesAndSteps converts
                                // into stitches and rows.
                                Position<double> rasterWidthHeight = new Position<double>(relativPosX, relativPosY);

                                // The odd-row offset applies when the rows counted from the start
                                // offset are odd, e.g. 7 - 4 = 3 gives true and 6 - 4 = 2 gives
                                // false.
                                bool offsetAllowDeviationPositionApplyForNext = (beginToGrid - this.SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView) % 2 != 0;

                                // Store the old value before the calculation to calculate the height of the the current shapeline and later to calculate the absolute positioning
                                int oldYSizeInSt = shapeLine.LineSizeYInStitches, oldXSizeInSt = shapeLine.LineSizeXInStitches;
                                // CalcStitchesAndSteps updates the line's stitch sizes and returns
                                // whether the half-stitch offset was applied, which is fed back in
                                // for the next line.
                                wasOffsetAllowDeviationPositionApplied = this.CalcStitchesAndSteps(currentBaseElementVM, shapeLine, stitchDensityAreas, isInitialXShapeline, isInitialYShapeline, offsetAllowDeviationPositionApplyForNext, handKnittingMethod, beginToGrid - this.SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView, rasterWidthHeight, wasOffsetAllowDeviationPositionApplied, ref prevStitchDensityViewModel, isMStartModInWidthParity, fabricwidthParity);

                                // If the res size in stitches was changed, than recalculation of the curvesteppings is necessary
                                if (oldYSizeInSt != shapeLine.LineSizeYInStitches)
                                {
                                    calculateNewCurveSteppingY = true;
                                }
                                else
                                {
                                    calculateNewCurveSteppingY = false;
                                }

                                // The same next-line rule applies to a changed needle count on the
                                // X axis.
                                if (oldXSizeInSt != shapeLine.LineSizeXInStitches)
                                {
                                    calculateNewCurveSteppingX = true;
                                }
                                else
                                {
                                    calculateNewCurveSteppingX = false;
                                }
                            }

                            // Calculate new absolute position from relative position and last absolute position

                            lastAbsolutePosition.X = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(lastAbsolutePosition.X, shapeLine.LineSizeXInCm, currentBaseElementVM.IsIncreasing, shapeLine.LineLocationForMainLine);
                            // The end point is advanced by the line's size as it stands after the
                            // stitch calculation, so later lines build on rasterized positions
                            // rather than targets.
                            lastAbsolutePosition.Y = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(lastAbsolutePosition.Y, shapeLine.LineSizeYInCm);

                            // The rasterized end point is stored in the line's data item and
                            // becomes the start of the next line in this half.
                            shapeLine.DataItem.AbsolutePositionInCm = new Position<double>(lastAbsolutePosition.X, lastAbsolutePosition.Y);

                            // The target, not the rasterized end, is kept for the next line's
                            // tolerance test against its own target.
                            lastAbsoluteUnmovedPosition = new Position<double>(shapeLine.TargetPositionInCm.X, shapeLine.TargetPositionInCm.Y);

                            MonitoringShapePoints(shapeLine);

                            // steps has to be adapted manually because there is no previous element which offsets it
                            beginToGrid += shapeLine.LineSizeYInStitches;
                            // stepsCounter now holds the row count at this line's end and becomes
                            // the line's Y position in stitches.
                            stepsCounter += shapeLine.LineSizeYInStitches;

                            // Falls back to the pattern density so the needle count below always
                            // has a density to use.
                            if (prevStitchDensityViewModel == null)
                            {
                                prevStitchDensityViewModel = this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
                            }

                            // The X stitch adds the base origin to the line end and converts cm
                            // with the current density, rounding halves away from zero; e.g. 2.5 -
                            // 0.125 = 2.375 cm at 40 needles per 10 cm gives 9.5, which rounds to
                            // 10.
                            var absXPosWithSt = (int)Math.Round((shapeLine.AbsolutePositionInCm.X + SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm) / this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo * prevStitchDensityViewModel.Needles, MidpointRounding.AwayFromZero);
                            shapeLine.AbsolutePositionInStitches = new Position<int>(absXPosWithSt, stepsCounter);
                        }
                    }
                }

                if (processStartOnly && false /* currentBaseElementVM.ShapeElementType == ShapeElementType.Start (other version) */)
                {
                    break;
                }

                if (!processStartOnly)
                {
                    // Crossing lines are checked only after all lines of the element have their
                    // new positions.
                    DetectLineCrossing(currentBaseElementVM);
                }

                if (!processStartOnly)
                {
                    // The check whether the element lies inside the start also runs on the
                    // finished positions of this element.
                    DetectInsideStart(currentBaseElementVM);
                }
            }

            if (!processStartOnly)
            {
                // The start is processed once, after every element has been rasterized.
                ProcessStart();
            }

            // Restores the positions saved before rasterizing for the same non-sub lines that were
            // backed up at the start.
            foreach (var shapeLine in this.TableShapeLineClone)
            {
                if (!shapeLine.IsSubItem)
                {
                    shapeLine.RestorePositionAfterRasterize();
                }
            }
            // Shape marks are restored the same way as at backup, so lines and marks return to
            // their saved state together.
            foreach (var shapeMark in this.TableShapeMarkClone)
            {
                if (true /* shapeMark.ShapeMarkKind != ShapeMarkKind.HighlightingMarker (other version) */)
                {
                    shapeMark.RestorePositionAfterRasterize();
                }
            }
        }
    }
}
