/*
 * Computes, for one main shape line of a graded shape element, the knitting steps that turn its
 * centimetre length into needles and rows, and writes the result back into the shape line table.
 * It first settles the line's start point, which comes from the previous line, from the origin
 * mark point, or from the target minus the relative length. It then cuts the line's height range
 * into stitch density areas. Unless the line is user defined, it calculates a curve piece per
 * area, or one piece for preset stepping, and adds bind-off and para steps. The steps go in either
 * as sublines or straight onto the main line. Last, it totals subline sizes in stitches and
 * centimetres, sets error states, returns the last stitch density through a ref parameter, and
 * returns whether the knitting ranges must be recomputed.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.Base.Table;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
    using Size = System.Windows.Size;

    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, Grading.ISingleShapeBusinessForGrading
    {
        #region Private methods

        /// <summary>
        /// Recalculates the steps of mainShapeLine from its relative length in cm and the given
        /// density areas, changing the main line, its sublines and the line table in place. The
        /// returned flag starts as invalidAreas and is set to true when a raster placement is
        /// re-anchored or the line owns knitting range placements. lastStitchDensity is overwritten
        /// with the density of the last subline by sort index, or of the main line itself, so the
        /// caller can pass it on to the next line.
        /// </summary>
        private bool CalcStitchesAndSteps(
          IShapeElementDataViewModel shapeElementDataViewModel,
          ITableItemShapeLineViewModel mainShapeLine,
          IEnumerable<GradingCalculationKnittingRanges> stitchDensityAreas,
          bool reachExactX,
          bool reachExactY,
          bool startRowOdd,
          bool handKnittingMethod,
          int lastAbsCoordinateYStitches,
          Position<double> relativeLineLength,
          bool invalidAreas,
          ref ITableItemStitchDensityViewModel lastStitchDensity,
          bool isShapeElementOnMiddleLineForUnevenShapes,
          bool isUnevenNumberedWidthProcessing)
        {
            // The reference table holds the data items that all BasicShapeLineFcts calls below
            // read and change, so view model items and this table describe the same lines.
            ITableRefShapeLine tableRefShapeLine = this.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable;

            ITableItemRefShapeLine leftHalfFirstLine = BasicShapeLineFcts.GetFirstLineCom(shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, LineLocation.LeftHalf, true);
            ITableItemRefShapeLine rightHalfFirstLine = BasicShapeLineFcts.GetFirstLineCom(shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, LineLocation.RightHalf, true);
            // True only in the uneven-shape middle-line case: the main line must be the first
            // right-half line, and its line mirrored over the origin must be the first left-half
            // line. Such a line starts at the mirrored origin X and gets an extra one-stitch para
            // step at its start further down.
            bool middleLineFirstLine = isShapeElementOnMiddleLineForUnevenShapes && mainShapeLine.DataItem == rightHalfFirstLine && leftHalfFirstLine != null && this.GetMirroredOverOriginShapeLine(mainShapeLine) != null && leftHalfFirstLine == this.GetMirroredOverOriginShapeLine(mainShapeLine).DataItem;

            ITableItemRefShapeLine leftHalfLastLine = BasicShapeLineFcts.GetLastLineCom(shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, LineLocation.LeftHalf, true);
            ITableItemRefShapeLine rightHalfLastLine = BasicShapeLineFcts.GetLastLineCom(shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, LineLocation.RightHalf, true);
            // The same test for the last lines of both halves; when it holds, the X length is
            // stretched to the mirrored origin and a one-stitch para step is taken off or added at
            // the end.
            bool middleLineLastLine = isShapeElementOnMiddleLineForUnevenShapes && mainShapeLine.DataItem == rightHalfLastLine && leftHalfLastLine != null && this.GetMirroredOverOriginShapeLine(mainShapeLine) != null && leftHalfLastLine == this.GetMirroredOverOriginShapeLine(mainShapeLine).DataItem;

            if (shapeElementDataViewModel == null)
            {
                throw new Exception("shapeElement is null");
            }

            if (stitchDensityAreas == null)
            {
                throw new Exception($"{nameof(stitchDensityAreas)} is null");
            }

            /**************CDI Start *****************/

            int stepWidthMaxForStartForBindOff = 3;
            // The largest narrowing step defaults to 3 and otherwise is one below the configured
            // bind-off step width; for example, a setting of 5 gives 4. The value becomes
            // MaxNarrowingStep of every line object and is passed to every SetLineFunctionCom
            // call.
            if (this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel.BindingOffFromStepWidth > 0)
            {
                stepWidthMaxForStartForBindOff = this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.DefaultShapeLineValuesViewModel.BindingOffFromStepWidth - 1;
            }

            // Needle- and row-repeats are dependent of the line description
            ITableItemStitchDensityViewModel primaryStitchDensity = (mainShapeLine.IsStartGeometry || mainShapeLine.IsStartForMainLine) ? this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityStartViewModel : this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;

            // Densities are counts per stitchDensityTo centimetres, as every conversion here
            // shows: stitches = cm * Needles / stitchDensityTo and cm = stitches * stitchDensityTo
            // / Needles.
            double stitchDensityTo = this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

            double targetPositionY = 0.0;
            double targetPositionX = 0.0;

            if (mainShapeLine.ShapeLineMirroredKey.Key != Key16.Empty.Key)
            {
                ITableItemShapeLineViewModel shapeLineMirrored = mainShapeLine.ShapeLineMirroredViewModel;

                if (false /* this.SingleShapeDataViewModel.ShapeData.PatternProject.ProjectKind == PatternProjectKind.Sizing (other version) */)
                {
                    mainShapeLine.ShapeLineMirroredKey = Key16.Empty;

                    if (shapeLineMirrored != null)
                    {
                        shapeLineMirrored.ShapeLineMirroredKey = Key16.Empty;
                    }
                }
            }

            // An empty key means the main line has no predecessor within the element, so the start
            // point has to come from the origin mark point or be derived from the line's own
            // target.
            Key16 previousLineKey = BasicShapeLineFcts.GetPreviousLineCom(this.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, shapeElementDataViewModel.ShapeElementData, mainShapeLine.Key, false);

            targetPositionX = 0.0;

            targetPositionY = 0.0;

            // With a predecessor, the start point is that line's absolute position, because the
            // new line continues where the previous one ended.
            if (previousLineKey.Key != Key16.Empty.Key)
            {
                ITableItemShapeLineViewModel line = this.SingleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(previousLineKey));

                if (line != null)
                {
                    // A subline key is swapped for its main line, so the start point is read from
                    // the main line's absolute position.
                    if (line.IsSubLine)
                    {
                        line = line.GetMainLine();
                    }

                    if (line != null)
                    {
                        targetPositionX = line.AbsolutePositionInCm.X;

                        targetPositionY = line.AbsolutePositionInCm.Y;
                    }
                }
            }
            else
            {
                if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.CenterMiddle (other version) */)
                {
                    if (isUnevenNumberedWidthProcessing)
                    {
                        targetPositionX = !middleLineFirstLine ? shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X : -shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X;

                        targetPositionY = 0.0;

                        if (middleLineFirstLine)
                        {
                            relativeLineLength = new Position<double>(mainShapeLine.TargetPositionInCm.X - targetPositionX, relativeLineLength.Y);
                        }
                    }
                }
                else if (shapeElementDataViewModel.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.LeftHalf) && shapeElementDataViewModel.TableItemShapeLineCollection.Any(sl => sl.LineLocationForMainLine == LineLocation.RightHalf))
                {
                    // When the element has lines on both halves, the start is the origin mark X.
                    // For a middle first line, it is the mirrored origin X, and the X length is
                    // rebuilt from it: with target X 8 and origin X 5, an increasing element gets
                    // 8 - (-5) = 13, and a decreasing one gets -8 + (-5) = -13.
                    if (middleLineFirstLine)
                    {
                        targetPositionX = -shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X;
                        relativeLineLength = new Position<double>(!shapeElementDataViewModel.IsIncreasing ? (-mainShapeLine.TargetPositionInCm.X) + targetPositionX : mainShapeLine.TargetPositionInCm.X - targetPositionX, relativeLineLength.Y);
                    }
                    else
                    {
                        targetPositionX = shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X;
                    }
                }
                else
                {
                    // With neither a predecessor nor two halves, the start is the target minus the
                    // relative length, converted between the knitting and the mathematical
                    // coordinate systems by the helper methods, which take the growth direction
                    // and side into account.
                    targetPositionY = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(mainShapeLine.TargetPositionInCm.Y, relativeLineLength.Y * -1.0);
                    targetPositionX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(mainShapeLine.TargetPositionInCm.X, relativeLineLength.X * -1.0, shapeElementDataViewModel.IsIncreasing, mainShapeLine.LineLocationForMainLine);
                }
            }

            // The X length of a middle last line ends at the mirrored origin: with start X 3 and
            // origin X 5, an increasing element gets -3 - 5 = -8, and a decreasing one gets 3 + 5
            // = 8.
            if (middleLineLastLine)
            {
                relativeLineLength = new Position<double>(!shapeElementDataViewModel.IsIncreasing ? targetPositionX + shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X : (-targetPositionX) - shapeElementDataViewModel.OriginShapeMarkPointViewModel.TargetPositionInCm.X, relativeLineLength.Y);
            }

            // Density of the previous line; when it differs from the first area's density, the
            // start X is moved to the transition position, and it is used again when user-defined
            // sublines get their densities.
            ITableItemStitchDensityViewModel lastStitchDensityArea = null;
            ILineObject previousLine = null;

            // The previous line's coordinates are handed to CalculateCurve so that the new curve
            // can join onto it.
            if (previousLineKey.Key != Key16.Empty.Key)
            {
                ITableItemShapeLineViewModel previousShapeLine = this.SingleShapeDataViewModel.TableShapeLineViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(previousLineKey));
                previousLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                if (previousShapeLine != null)
                {
                    previousLine.CoordinatesFromShapeLine(previousShapeLine.DataItem);
                    lastStitchDensityArea = previousShapeLine.StitchDensityViewModel;
                }
            }

            // CDI check start and end

            double yEnd;
            double yStart;
            // Orders the height range so that yStart <= yEnd whatever the sign of the Y length:
            // with target Y 20 and relative Y 5 the range is 15..20, and with relative Y -5 it is
            // 20..25.
            if (mainShapeLine.TargetPositionInCm.Y > mainShapeLine.TargetPositionInCm.Y - relativeLineLength.Y)
            {
                yEnd = mainShapeLine.TargetPositionInCm.Y;
                yStart = mainShapeLine.TargetPositionInCm.Y - relativeLineLength.Y;
            }
            else
            {
                yStart = mainShapeLine.TargetPositionInCm.Y;
                yEnd = mainShapeLine.TargetPositionInCm.Y - relativeLineLength.Y;
            }

            // When the areas are marked invalid, fresh knitting ranges are fetched instead of the
            // passed ones; the same array is reused for the user-defined density check near the
            // end.
            GradingCalculationKnittingRanges[] knittingAreas = invalidAreas ? this.GetKnittingRanges(true, false, false).ToArray() : stitchDensityAreas.ToArray();
            // A start geometry line takes no pattern areas; for other lines only the areas that
            // overlap yStart..yEnd are kept. The fill step then covers the remaining height with
            // the primary density. Later steps read First() and Last() of this list, so it must
            // not be empty.
            List<GradingCalculationKnittingRanges> intersectionAreas = mainShapeLine.IsStartGeometry ? new List<GradingCalculationKnittingRanges>() : this.IntersectionAreaList(yStart, yEnd, knittingAreas);

            // Add remaining stitch density as new narrowing area
            intersectionAreas = this.FillIntersectionAreaList(yStart, yEnd, intersectionAreas, primaryStitchDensity);

            // An undefined curve type is written back to the main line as AngularInsideForm, so
            // every later branch sees a concrete type.
            if (mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.Undefined)
            {
                mainShapeLine.ShapeCurveTypeForMainLine = ShapeCurveType.AngularInsideForm;
            }

            // Delete presetStepping Points if lastLine is not PresetStepping
            if (mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping && mainShapeLine.CurveParameterForMainLineViewModel.PredefinedStepsBasePoints != null && mainShapeLine.CurveParameterForMainLineViewModel.PredefinedStepsBasePoints.Any())
            {
                // Base points only have meaning for preset stepping, so they are cleared on a line
                // of any other curve type.
                mainShapeLine.CurveParameterForMainLineViewModel.PredefinedStepsBasePoints = new List<Position<int>>().ToArray();
            }

            // Treat sublines; remove if not mainLine
            List<ITableItemShapeLineViewModel> subLinesOfLine = mainShapeLine.SubTableItemShapeLineCollection.Where(itm => itm.IsStitchDensityTransitionForSubLine || itm.IsHandKnittingSubstitutionRowForSubLine || itm.IsEndRowCompensationRow || itm.DataItem.IsRowForOddNumberedWidthForMainLine).ToList();
            if (subLinesOfLine.Any())
            {
                foreach (ITableItemShapeLineViewModel sl in subLinesOfLine)
                {
                    if (mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined && sl.IsHandKnittingSubstitutionRowForSubLine)
                    {
                        sl.IsHandKnittingSubstitutionRowForSubLine = false; // exchanged from handknitting to machineknitting
                        continue;
                    }
                    BasicShapeLineFcts.RemoveLineCom(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, this.TableShapeLineClone, sl.Key, false);
                }
            }

            // Clear Columns for HandKnittingTable
            if (handKnittingMethod)
            {
                // Hand-knitting column data is swapped out here and swapped back by the call with
                // false near the end; the two calls must stay paired around the calculation.
                this.ExchangeHandKnittingColumnData(true, mainShapeLine);
            }

            ILineObject lineObject = DependencyInjectionFactory.GetInstance<ILineObject>();

            IShapeLineParameter shapeLineParameterForMainLine = Shaping.ShapeLineBusinessInternal.GetShapeLineParameter(mainShapeLine);

            lineObject.Parameter = shapeLineParameterForMainLine;

            // initialize here

            int stitchX = (int)Math.Round((relativeLineLength.X * intersectionAreas.First().StitchDensity.Needles) / stitchDensityTo, MidpointRounding.AwayFromZero);

            int stitchY = (int)Math.Round((relativeLineLength.Y * intersectionAreas.First().StitchDensity.Rows) / stitchDensityTo, MidpointRounding.AwayFromZero);

            mainShapeLine.TargetPositionInStitches = new Position<int>(stitchX, stitchY);

            // by default no side effects
            bool isLastLineNarrowingAfterWideningWithSameStitchDencity = false;
            double lastNarrowingAfterWideningXInCm = 0.0;

            // The bind-off subline's data is cloned before the sublines are rebuilt; the clone is
            // copied back onto the new bind-off subline of dynamic narrowing lines near the end.
            ITableItemRefShapeLine lastLineForCompensO = mainShapeLine.SubTableItemShapeLineCollection.FirstOrDefault(sl => sl.IsInsertedByBindOffForSubLine)?.DataItem.PhxClone();

            // The turning direction comes from the element's setting for the side the main line
            // lies on.
            bool hasMainLineClockWise = (mainShapeLine.LineLocationForMainLine == LineLocation.LeftHalf) ? shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForLeftLines : shapeElementDataViewModel.ShapeElementData.IsClockwiseTurningForRightLines;

            // Wenn wir von der Standard-Berechnung abgehen
            if (mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined)
            {
                // Everything down to the matching else recalculates automatically; user-defined
                // lines skip it and keep their own sublines, which only get line functions.
                bool isAtLeastOneLine = false;

                int lineCountTotal = 0;
                ITableItemShapeLineViewModel lastLine = null;
                IList<ILineObject> narrowingAfterWideningLines = new List<ILineObject>();

                // In diesen PresetLine-Fällen hatte man evtl. ein als linefunction definiertes narrowing-after-widening
                // darum wird hier eine Übergangslinie erzeugt und ins UI eingetragen!
                if (mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                {
                    // Preset sublines are ungrouped (factor 1, id 0), so each one is taken as a
                    // single step.
                    foreach (ITableItemShapeLineViewModel sl in mainShapeLine.SubTableItemShapeLineCollection.Where(itm => itm.GroupFactorId != 0))
                    {
                        sl.GroupFactor = 1;
                        sl.GroupFactorId = 0;
                    }

                    /****HK DI initialize dynamic lines *****/
                    if (!mainShapeLine.SubTableItemShapeLineCollection.Any())
                    {
                        // Init dynamic lines
                        BasicShapeLineFcts.InsertSubLineCom(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.Key, true, false);
                    }

                    // Preset sublines, in sort order, become line objects. The bind-off subline is
                    // only remembered so it can be removed before the new sublines are written,
                    // and every other subline is collected as input for the preset curve.
                    foreach (ITableItemShapeLineViewModel sl in mainShapeLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex))
                    {
                        ILineObject subLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                        subLine.Parameter = shapeLineParameterForMainLine;
                        subLine.CoordinatesFromShapeLine(sl.DataItem);
                        subLine.IsRepeatFactorFixed = sl.IsSteppingFactorFixedForSubLine;

                        if (sl.IsInsertedByBindOffForSubLine)
                        {
                            lastLine = sl;
                        }
                        else
                        {
                            narrowingAfterWideningLines.Add(subLine);
                        }
                    }
                }

                // A curve is computed as one piece only for preset stepping or a single density
                // area. Otherwise the dynamic sublines are removed, because one piece per area is
                // built instead. The flag is also passed to AddShapePartsCom.
                bool calcCurve = mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping || intersectionAreas.Count == 1;

                // remove dynamic lines if curve !=  Preset-line
                if (!calcCurve)
                {
                    BasicShapeLineFcts.RemoveSubLinesCom(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.Key, false);
                }

                // The parameter is read again because subline removal and insertion above may have
                // changed the main line.
                shapeLineParameterForMainLine = Shaping.ShapeLineBusinessInternal.GetShapeLineParameter(mainShapeLine);
                lineObject.Parameter = shapeLineParameterForMainLine;
                lineObject.CurveParameter = lineObject.CurveParameterFromShapeLine(mainShapeLine.DataItem);
                lineObject.Parameter.MaxNarrowingStep = stepWidthMaxForStartForBindOff;
                lineObject.Parameter.StitchDensityKey = intersectionAreas.First().StitchDensity.Key;

                lineObject.LineX = relativeLineLength.X;
                lineObject.LineY = relativeLineLength.Y;
                lineObject.IsStartingOnOddNumberedLine = startRowOdd;
                lineObject.IsForcedToReachTargetX = reachExactX;
                lineObject.IsForcedToReachTargetY = reachExactY;
                lineObject.IsOnLeftSide = mainShapeLine.LineLocationForMainLine == LineLocation.LeftHalf;
                lineObject.LastAbsCoordinateYStitches = lastAbsCoordinateYStitches;
                lineObject.StitchX = stitchX;
                lineObject.StitchY = stitchY;
                // XOR of three flags, so each true input flips the result: clockwise true, LineX >
                // 0 true and right half (false) gives false, and the same on the left half gives
                // true.
                lineObject.IsToRightClockWise = hasMainLineClockWise ^ (lineObject.LineX > 0.0) ^ (mainShapeLine.LineLocationForMainLine == LineLocation.LeftHalf);
                ITableItemStitchDensityViewModel processedStitchDensity = primaryStitchDensity;
                double processedlastTargetPositionX = targetPositionX;
                double processedlastTargetPositionY = targetPositionY;
                double processedTargetPositionX = targetPositionX;

                double processedTargetPositionY = targetPositionY;

                int bindOffStitches = 0;
                if (mainShapeLine.CurveParameterForMainLineViewModel.IsCurveBindOffAllowed)
                {
                    // Bind-off stitches are computed only when the curve allows bind-off and
                    // otherwise stay 0, which also suppresses the bind-off step line below.
                    bindOffStitches = lineObject.CalculateBindOffOrStartWidthLength();
                }

                // Bind-off width in cm at the first area's needle density: 3 stitches at 30
                // needles per 10 cm give 1 cm. The start height uses MinStepHeightAtEnd rows at
                // the last area's row density.
                double bindOffStitchesInCm = stitchDensityTo * bindOffStitches / intersectionAreas.First().StitchDensity.Needles;
                double bindOffStitchesStartInCm = stitchDensityTo * mainShapeLine.CurveParameterForMainLineViewModel.MinStepHeightAtEnd / intersectionAreas.Last().StitchDensity.Rows;

                // Height left for the curve after the bind-off start height; it is the denominator
                // of the percentage each area covers.
                double effectiveLineY = Math.Abs(relativeLineLength.Y) - bindOffStitchesStartInCm;

                // NC DI: Wenn wir uns im Unevendshapes-Modus befinden, bei einer Mittellinie von unten die erste Linie bearbeiten und keine horizontale Linie ist, darf das narrowing-after-widening nicht doppelt sein (weil auch bei der oberen Linie dann eins entsteht)
                int linesInTargetStitchDensityNX = (int)Math.Round(intersectionAreas.Last().StitchDensity.Needles * mainShapeLine.TargetPositionInCm.X / stitchDensityTo, 0, MidpointRounding.AwayFromZero);

                double targetPositionXinCmForMultiStepNarrowing = stitchDensityTo * linesInTargetStitchDensityNX / intersectionAreas.Last().StitchDensity.Needles;

                // X distance from the start to the snapped target, shortened by the bind-off
                // width; GetXVectorInCm scales it per area.
                double lastTargetPositionX = HelpingMethods.GetOffsetInKnittingCoordinateSystemX(targetPositionX, targetPositionXinCmForMultiStepNarrowing, mainShapeLine.LineLocationForMainLine) - bindOffStitchesInCm;

                double lastTargetPositionY;
                // For a falling line, the areas are reversed so they are processed in the order
                // the line runs, and the last Y is measured from the start point instead of the
                // target.
                if (relativeLineLength.Y < 0)
                {
                    intersectionAreas = this.ReverseAreaListForNegativeVectors(intersectionAreas);
                    lastTargetPositionY = targetPositionY - bindOffStitchesStartInCm;
                }
                else
                {
                    lastTargetPositionY = mainShapeLine.TargetPositionInCm.Y - bindOffStitchesStartInCm;
                }

                int minStepHeightForAreaEnd = mainShapeLine.CurveParameterForMainLineViewModel.MinStepHeightAtEnd;

                bool isCurveBindOffAllowed = mainShapeLine.CurveParameterForMainLineViewModel.IsCurveBindOffAllowed;

                int countSubLines = 0;

                // One curve piece is calculated per density area; processedTargetPositionX/Y
                // advance by what each piece actually knits, so rounding in one area is carried
                // into the next.
                if (mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
                {
                    // Despite the X in its name, this holds the absolute row count: it starts at
                    // lastAbsCoordinateYStitches and grows by each area's knitted height.
                    int lastAbsoluteLineX = lastAbsCoordinateYStitches;
                    int yValueInCurve = 0;

                    foreach (GradingCalculationKnittingRanges knittingRange in intersectionAreas)
                    {
                        int remainder = 0;
                        // With several areas on a line that is not horizontal, an area that rounds
                        // to zero rows from the current Y is skipped: end 15.02 cm from 15.0 cm at
                        // 30 rows per 10 cm gives 0.06, so 0. Skipped areas are counted so the
                        // remaining-area test still finds the last area.
                        if (intersectionAreas.Count > 1 && !HelpingMethods.EqualPosition(relativeLineLength.Y, 0.0) && (int)Math.Round(knittingRange.StitchDensity.Rows * (knittingRange.EndYInCm - processedTargetPositionY) / stitchDensityTo, MidpointRounding.AwayFromZero) == 0)
                        {
                            ++countSubLines;
                            continue;
                        }

                        // Fix CDI of every KnittingRangePlacementRasterDataViewModel
                        if (knittingRange.KnittingRangePlacementDataViewModel != null && knittingRange.KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.IsInitializing)
                        {
                            // A raster placement that is still initializing is anchored once to
                            // the current Y at its starting range, and invalidAreas is set, so the
                            // caller learns that the ranges have moved.
                            if (!knittingRange.KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YPositionInCm.Equals(processedTargetPositionY) && knittingRange.IsRangeStartOfKnittingRangePlacementData)
                            {
                                knittingRange.KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.YPositionInCm = processedTargetPositionY;
                                knittingRange.KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel.IsInitializing = false;
                                invalidAreas = true;
                            }
                        }

                        // When the density changes against the previous area, the stitch
                        // difference at the current X is computed. A non-zero difference moves the
                        // X start to the transition position, so the new area starts on its own
                        // needle grid.
                        if (lastStitchDensityArea != null && lastStitchDensityArea != knittingRange.StitchDensity)
                        {
                            int stitchDifference = CalculateStitchDifferenceWithDesities(processedTargetPositionX, lastStitchDensityArea.Needles, knittingRange.StitchDensity.Needles);

                            if (stitchDifference != 0)
                            {
                                processedTargetPositionX = CalculateAbsolutePositionForTransitions(processedTargetPositionX, stitchDifference, lastStitchDensityArea.Needles, knittingRange.StitchDensity.Needles);
                            }
                        }

                        // Each area gets a fresh line object with the main line's curve settings
                        // but the area's own density values and max narrowing step.
                        ILineObject newLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                        IShapeLineParameter shapeLineParameterForNewLine = Shaping.ShapeLineBusinessInternal.GetShapeLineParameter(mainShapeLine);
                        newLine.CurveParameter = newLine.CurveParameterFromShapeLine(mainShapeLine.DataItem);
                        newLine.Parameter = shapeLineParameterForNewLine;
                        newLine.Parameter.StitchDensityTo = stitchDensityTo;
                        newLine.Parameter.MaxNarrowingStep = stepWidthMaxForStartForBindOff;
                        newLine.IsStartingOnOddNumberedLine = startRowOdd;
                        newLine.IsOnLeftSide = mainShapeLine.LineLocationForMainLine == LineLocation.LeftHalf;
                        newLine.Parameter.StitchDensityKey = knittingRange.StitchDensity.Key;
                        newLine.Parameter.StitchDensityViewModel = knittingRange.StitchDensity;
                        newLine.Parameter.StitchDensityX = knittingRange.StitchDensity.Needles;
                        newLine.Parameter.StitchDensityY = knittingRange.StitchDensity.Rows;
                        newLine.IsForcedToReachTargetX = lineObject.IsForcedToReachTargetX;
                        newLine.IsForcedToReachTargetY = lineObject.IsForcedToReachTargetY;
                        newLine.LastAbsCoordinateYStitches = lastAbsoluteLineX;

                        bool isLastArea;
                        // When only one non-skipped area remains, it takes the whole relative
                        // length, and the curve settings are left as the main line has them.
                        if (intersectionAreas.Count - countSubLines == 1)
                        {
                            newLine.LineY = relativeLineLength.Y;
                            newLine.LineX = relativeLineLength.X;

                            isLastArea = true;
                        }
                        else
                        {
                            // The remainder carries the position within the height pattern: 7 rows
                            // already knit with height factor 2 give 1. It is reset to 0 for areas
                            // that are not last.
                            remainder = yValueInCurve % newLine.CurveParameter.HeightFactor;

                            bool isIncreasingLine = relativeLineLength.Y >= 0.0;
                            bool isFirstArea = knittingRange == intersectionAreas.First();

                            isLastArea = IsLastArea(knittingRange, intersectionAreas, stitchDensityTo, processedTargetPositionY);

                            if (!isLastArea)
                            {
                                // An intermediate area must end with a step as tall as its rows
                                // between the area end and the last target Y, at least 1 for
                                // arbitrary stepping heights and otherwise 2. Both targets are
                                // forced so that each area ends exactly on its boundary.
                                int stitchesArea = (int)Math.Round((newLine.Parameter.StitchDensityY * (knittingRange.EndYInCm - lastTargetPositionY)) / stitchDensityTo, MidpointRounding.AwayFromZero);
                                int heightFactorMin = mainShapeLine.CurveParameterForMainLineViewModel.SteppingHeightOption == SteppingHeight.Arbitrary ? 1 : 2;
                                newLine.CurveParameter.MinStepHeightAtEnd = Math.Max(stitchesArea, heightFactorMin);

                                // The remainder is already taken into account in HelpingMethods.GetOffsetInKnittingCoordinateSystemX
                                newLine.IsForcedToReachTargetX = true;
                                newLine.IsForcedToReachTargetY = true;
                                remainder = 0;
                            }

                            // Bind-off is switched off for each area's calculation and restored
                            // after CalculateCurve, so bind-off is not applied within single
                            // areas.
                            newLine.CurveParameter.IsCurveBindOffAllowed = false;

                            // For the first area, a rising line shifts its X start by the bind-off
                            // width, and a falling line lowers its Y start by the bind-off start
                            // height.
                            if (isIncreasingLine && isFirstArea)
                            {
                                processedTargetPositionX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(processedTargetPositionX, bindOffStitchesInCm, shapeElementDataViewModel.IsIncreasing, mainShapeLine.LineLocationForMainLine);

                                processedlastTargetPositionX = processedTargetPositionX;
                            }
                            else if (!isIncreasingLine && isFirstArea)
                            {
                                processedlastTargetPositionY -= bindOffStitchesStartInCm;
                            }

                            // Percentage of the effective height reached at this area's end: from
                            // Y 0 to an area end at 6 cm, with the last target at 20 cm and an
                            // effective height of 20 cm, it gives 30.
                            double areaRelSizeY = (Math.Abs((!isIncreasingLine ? Math.Min(knittingRange.EndYInCm, processedlastTargetPositionY) : Math.Min(lastTargetPositionY, knittingRange.EndYInCm)) - processedlastTargetPositionY) / effectiveLineY) * 100.0;

                            // The X reached at that percentage depends on the curve type; the kink
                            // point is this X taken from the last X start and turned into the
                            // area's relative X and Y.
                            double newLineXVectorInCm = this.GetXVectorInCm(lastTargetPositionX, areaRelSizeY, mainShapeLine.ShapeCurveTypeForMainLine, isIncreasingLine);

                            double lastTargetPositionXTempFine = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(processedlastTargetPositionX, newLineXVectorInCm, shapeElementDataViewModel.IsIncreasing, mainShapeLine.LineLocationForMainLine);

                            // Each area gets its own curve type, derived from the main curve type,
                            // its place among the areas, the direction and the share of height it
                            // covers.
                            newLine.Parameter.CurveType = this.GetAreaCurveType(mainShapeLine.ShapeCurveTypeForMainLine, isFirstArea, isLastArea, isIncreasingLine, areaRelSizeY, hasMainLineClockWise, lastTargetPositionX > 0);

                            // calculate new x and y relative input for new line
                            // new line is always at kink position
                            newLine.LineX = HelpingMethods.GetOffsetInKnittingCoordinateSystemX(processedTargetPositionX, lastTargetPositionXTempFine, mainShapeLine.LineLocationForMainLine);
                            newLine.LineY = HelpingMethods.GetOffsetInKnittingCoordinateSystemY(processedTargetPositionY, knittingRange.EndYInCm);
                        }

                        if (mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle)
                        {
                            // Only FairIsle curves use the overlap width; a missing value counts
                            // as 0.
                            newLine.Parameter.OverlapWidthFairIsle = mainShapeLine.MultiStepNarrowingViewModel.ShapeOverlapWidthNarrowing.GetValueOrDefault();
                        }

                        // Receives the step lines that CalculateCurve produces for this area.
                        IList<ILineObject> newShapeParts = new List<ILineObject>();

                        // Let ShapeLineBusProvider calculate Coordinates
                        if (!newLine.CalculateCoordinates(CoordinateType.Line, null, newLine.Parameter, false, remainder))
                        {
                            throw new Exception("CalculateCoordinates failed");
                        }

                        // The direction flag uses the same XOR formula as the main line object,
                        // applied to the main line object's LineX.
                        newLine.IsToRightClockWise = hasMainLineClockWise ^ (lineObject.LineX > 0.0) ^ (mainShapeLine.LineLocationForMainLine == LineLocation.LeftHalf);

                        if (previousLineKey.Key != Key16.Empty.Key)
                        {
                            previousLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                            // The previous line is reloaded from the table for every area, so each
                            // curve piece is joined to the data of the previous line.
                            previousLine.CoordinatesFromShapeLine(tableRefShapeLine[previousLineKey]);
                        }

                        newLine.CurrentLineIndex = mainShapeLine.Key.Key;

                        ShapeCurveType curveTypeBinary = newLine.Parameter.CurveType;

                        // J and S curves are mirrored to match the fabric rotation. C# % keeps the
                        // sign, so -90 % 360 is -90 and 450 % 360 is 90, which is why both signs
                        // are listed. A half turn always swaps the J type, quarter turns swap it
                        // only for the listed X direction and StitchY sign combinations, and any
                        // quarter turn swaps the S type.
                        switch (newLine.Parameter.CurveType)
                        {
                            case ShapeCurveType.JCurve:
                            case ShapeCurveType.JCurveTurned:
                                switch ((int)this.SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle % 360)
                                {
                                    case 180:
                                    case -180:
                                        curveTypeBinary = newLine.Parameter.CurveType == ShapeCurveType.JCurve ? ShapeCurveType.JCurveTurned : ShapeCurveType.JCurve;
                                        break;

                                    case 90:
                                    case -270:
                                        curveTypeBinary = ((targetPositionX > mainShapeLine.TargetPositionInCm.X && newLine.StitchY > 0) || (targetPositionX < mainShapeLine.TargetPositionInCm.X && newLine.StitchY < 0)) ? newLine.Parameter.CurveType == ShapeCurveType.JCurve ? ShapeCurveType.JCurveTurned : ShapeCurveType.JCurve : curveTypeBinary;
                                        break;

                                    case 270:
                                    case -90:
                                        curveTypeBinary = ((targetPositionX > mainShapeLine.TargetPositionInCm.X && newLine.StitchY < 0) || (targetPositionX < mainShapeLine.TargetPositionInCm.X && newLine.StitchY > 0)) ? newLine.Parameter.CurveType == ShapeCurveType.JCurve ? ShapeCurveType.JCurveTurned : ShapeCurveType.JCurve : curveTypeBinary;
                                        break;
                                }

                                break;

                            // treat also turned type, eg. turning sleeve
                            case ShapeCurveType.SCurve:
                            case ShapeCurveType.SCurveTurned:
                                switch ((int)this.SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle % 360)
                                {
                                    case 90:
                                    case -90:
                                    case -270:
                                    case 270:
                                        curveTypeBinary = newLine.Parameter.CurveType == ShapeCurveType.SCurve ? ShapeCurveType.SCurveTurned : ShapeCurveType.SCurve;
                                        break;
                                }

                                break;
                        }

                        // A failing curve calculation aborts the whole line with an exception
                        // instead of leaving partial sublines.
                        if (!newLine.CalculateCurve(this.SingleShapeDataViewModel.ShapeInputType, curveTypeBinary, previousLine, handKnittingMethod, ref newShapeParts))
                        {
                            throw new Exception("CalculateCurve failed");
                        }

                        // Settings changed for the per-area calculation are put back, and the
                        // bind-off width is stored on this area's curve parameter when bind-off is
                        // allowed.
                        newLine.CurveParameter.MinStepHeightAtEnd = minStepHeightForAreaEnd; // reset min steps at end
                        newLine.CurveParameter.IsCurveBindOffAllowed = isCurveBindOffAllowed; // reeset curve bind off check status

                        if (isCurveBindOffAllowed)
                        {
                            newLine.CurveParameter.BindOffWidthInStitches = Math.Abs(bindOffStitches);
                        }

                        int sumWidth = 0;
                        int sumHeight = 0;

                        // Knitted size of the piece: steps 2x1 repeated 3 times and 1x2 repeated 2
                        // times give width 8 and height 7 stitches.
                        foreach (ILineObject line in newShapeParts)
                        {
                            sumWidth += line.StepX * line.StepRepeat;
                            sumHeight += line.StepY * line.StepRepeat;
                        }

                        // Converts the knitted stitches back to cm at the area's density, so the
                        // next area starts where this piece really ended rather than at the
                        // planned boundary.
                        double espFactorX_tempFine = sumWidth * stitchDensityTo / newLine.Parameter.StitchDensityX;
                        double espFactorY_tempFine = sumHeight * stitchDensityTo / newLine.Parameter.StitchDensityY;

                        processedTargetPositionX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(processedTargetPositionX, espFactorX_tempFine, shapeElementDataViewModel.IsIncreasing, mainShapeLine.LineLocationForMainLine);

                        // possible difference if eg. the area is only 1, 5, 10 or 46 cm
                        processedTargetPositionY = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(processedTargetPositionY, espFactorY_tempFine);

                        // Delete empty subLines generated from GroupSteps
                        newShapeParts = (List<ILineObject>)lineObject.MergeSteps(newShapeParts);

                        foreach (ILineObject shapePart in newShapeParts)
                        {
                            narrowingAfterWideningLines.Add(shapePart);
                        }

                        // The area's density and height are handed on, so the next area detects a
                        // transition and continues the height pattern and row count.
                        processedStitchDensity = knittingRange.StitchDensity;
                        lastStitchDensityArea = processedStitchDensity;
                        lastAbsoluteLineX += sumHeight;
                        yValueInCurve += sumHeight;

                        if (isLastArea)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Preset stepping computes the whole line in one piece at the primary density,
                    // using the preset sublines collected above as step input.
                    lineObject.Parameter.StitchDensityTo = stitchDensityTo;
                    lineObject.Parameter.StitchDensityKey = processedStitchDensity.Key;
                    lineObject.Parameter.StitchDensityViewModel = processedStitchDensity;
                    lineObject.Parameter.StitchDensityX = processedStitchDensity.Needles;
                    lineObject.Parameter.StitchDensityY = processedStitchDensity.Rows;
                    if (!lineObject.CalculateCoordinates(CoordinateType.Line, null, shapeLineParameterForMainLine, false, 0))
                    {
                        throw new Exception("CalculateCoordinates failed");
                    }

                    if (!lineObject.CalculateCurve(this.SingleShapeDataViewModel.ShapeInputType, lineObject.Parameter.CurveType, previousLine, handKnittingMethod, ref narrowingAfterWideningLines))
                    {
                        throw new Exception("CalculateCurve failed");
                    }

                    // A preset line that crosses more than one density area cannot switch
                    // densities, so the main line is marked with an error state instead.
                    if (intersectionAreas.Count > 1 || intersectionAreas.First().StitchDensity != processedStitchDensity)
                    {
                        mainShapeLine.ErrorState = ShapeLineErrorState.StitchDensitiyTransitionNotSupportedForLineFunction;
                    }
                }

                // Create lines for BindOff
                if (bindOffStitches != 0 && intersectionAreas.Count - countSubLines > 1)
                {
                    // With several areas, bind-off becomes a separate horizontal step of
                    // bindOffStitches. It is appended with the last area's density when the line
                    // falls, and otherwise put first with the first area's density.
                    ILineObject bindOffLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                    bindOffLine.Parameter = shapeLineParameterForMainLine;
                    bindOffLine.StepX = bindOffStitches;
                    bindOffLine.StepY = 0;
                    bindOffLine.StepRepeat = 1;
                    bindOffLine.CalculateCoordinates(CoordinateType.Step, null, null, false, 0);
                    bindOffLine.IsInsertedByBindOff = true;

                    // Bindoff-Linien in der entsprechenden Stichdichte-Zelle einfügen
                    if (lineObject.LineY < 0)
                    {
                        bindOffLine.Parameter.StitchDensityKey = intersectionAreas.Last().StitchDensity.Key;
                        bindOffLine.Parameter.StitchDensityViewModel = intersectionAreas.Last().StitchDensity;
                        bindOffLine.Parameter.StitchDensityX = bindOffLine.Parameter.StitchDensityViewModel.Needles;
                        bindOffLine.Parameter.StitchDensityY = bindOffLine.Parameter.StitchDensityViewModel.Rows;
                        narrowingAfterWideningLines.Add(bindOffLine);
                    }
                    else
                    {
                        bindOffLine.Parameter.StitchDensityKey = intersectionAreas.First().StitchDensity.Key;
                        bindOffLine.Parameter.StitchDensityViewModel = intersectionAreas.First().StitchDensity;
                        bindOffLine.Parameter.StitchDensityX = bindOffLine.Parameter.StitchDensityViewModel.Needles;
                        bindOffLine.Parameter.StitchDensityY = bindOffLine.Parameter.StitchDensityViewModel.Rows;
                        ////// x oder y negativ ist egal. die zeile wird hier ins Gerät gerechnet. dort spielt es dann nur noch für die berechnung des stepxp eine rolle.
                        narrowingAfterWideningLines.Insert(0, bindOffLine);
                    }
                }

                // Create lines for para steps
                if (middleLineFirstLine)
                {
                    // A middle first line gets one extra stitch in X at its start (+1 when
                    // increasing, -1 otherwise). It is merged into a leading horizontal step, for
                    // example 4 becomes 5, or else added as a new 1x0 step.
                    if (narrowingAfterWideningLines.First().StepY == 0)
                    {
                        narrowingAfterWideningLines.First().StepX += shapeElementDataViewModel.IsIncreasing ? 1 : -1;
                        narrowingAfterWideningLines.First().StitchX += shapeElementDataViewModel.IsIncreasing ? 1 : -1;
                    }
                    else
                    {
                        ILineObject paraLine = DependencyInjectionFactory.GetInstance<ILineObject>();
                        paraLine.Parameter = narrowingAfterWideningLines.First().Parameter;
                        paraLine.StepX = shapeElementDataViewModel.IsIncreasing ? 1 : -1;
                        paraLine.StitchX = shapeElementDataViewModel.IsIncreasing ? 1 : -1;
                        paraLine.StepY = 0;
                        paraLine.StitchY = 0;
                        paraLine.StepRepeat = 1;
                        narrowingAfterWideningLines.Insert(0, paraLine);
                    }
                }

                // Create lines for para steps
                if (middleLineLastLine)
                {
                    // A middle last line loses one stitch in X at its end. It is merged into a
                    // horizontal step or a single diagonal step with positive Y, and otherwise a
                    // new 1x0 step with the opposite sign is appended.
                    ILineObject paraLine = narrowingAfterWideningLines.Last();
                    if (paraLine.StepY == 0 || (paraLine.StepRepeat == 1 && paraLine.StepY > 0 && paraLine.StepX != 0))
                    {
                        paraLine.StepX += shapeElementDataViewModel.IsIncreasing ? -1 : 1;
                        paraLine.StitchX += shapeElementDataViewModel.IsIncreasing ? -1 : 1;
                    }
                    else
                    {
                        ILineObject paraLineNew = DependencyInjectionFactory.GetInstance<ILineObject>();
                        paraLineNew.Parameter = paraLine.Parameter;
                        paraLineNew.StepX = shapeElementDataViewModel.IsIncreasing ? -1 : 1;
                        paraLineNew.StitchX = shapeElementDataViewModel.IsIncreasing ? -1 : 1;
                        paraLineNew.StepY = 0;
                        paraLineNew.StitchY = 0;
                        paraLineNew.StepRepeat = 1;
                        narrowingAfterWideningLines.Add(paraLineNew);
                    }
                }

                List<IShapePart> resultShapeParts;

                // Machine-knitted, non-preset steps are grouped into shape parts; hand-knitted and
                // preset steps are kept as they are.
                if (!handKnittingMethod && mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
                {
                    // Das muss UI emulieren. Ein GroupFactor bzw. Kurven-step size größer als 3 ist in UI nicht erlaubt.
                    resultShapeParts = (List<IShapePart>)lineObject.GroupSteps(narrowingAfterWideningLines);
                }
                else
                {
                    resultShapeParts = narrowingAfterWideningLines.Cast<IShapePart>().ToList();
                }

                // A single area that collapses to a single line object is written straight onto
                // the main line after any sublines are removed, so no sublines are left.
                if (mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping && intersectionAreas.Count == 1 && resultShapeParts.Count == 1 && resultShapeParts[0] is ILineObject)
                {
                    // HK: Ergebnis muss direkt als Hauptlinie geschrieben werden!!
                    if (mainShapeLine.SubTableItemShapeLineCollection.Any())
                    {
                        BasicShapeLineFcts.RemoveSubLinesCom(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.Key, false);
                    }

                    BasicShapeLineFcts.SetMainlineFromLineObjectCom(mainShapeLine.DataItem, resultShapeParts[0] as ILineObject, true);
                }
                else
                {
                    // lineCountTotal is still 0 here, so these checks throw once the area count or
                    // the number of shape parts reaches 99.
                    if (lineCountTotal + intersectionAreas.Count >= 99)
                    {
                        throw new Exception($@"To many sublines: '{lineCountTotal + intersectionAreas.Count}'");
                    }

                    if (lineCountTotal + resultShapeParts.Count >= 99)
                    {
                        throw new Exception($@"To many sublines: '{lineCountTotal + resultShapeParts.Count}'");
                    }

                    if (resultShapeParts.Count >= 99)
                    {
                        throw new Exception($@"To many sublines: '{resultShapeParts.Count}'");
                    }

                    // The old bind-off subline is removed only if it is still in the table, since
                    // earlier subline removal may already have taken it out.
                    if (lastLine != null && this.SingleShapeDataViewModel.TableShapeLineViewModel.Items.Contains(lastLine)) // ClearDynLines
                    {
                        BasicShapeLineFcts.RemoveLineCom(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, lastLine.Key, false);
                    }

                    // Update shape line collection item and add new collection items
                    if (mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping)
                    {
                        // Preset lines write their step line objects as sublines; other curve
                        // types write the grouped shape parts, together with the calcCurve flag.
                        BasicShapeLineFcts.AddPresetSteppingSubLinesGks(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.Key, narrowingAfterWideningLines, mainShapeLine.ShapeLineMirroredKey, hasMainLineClockWise, lineObject.Parameter);
                    }
                    else
                    {
                        BasicShapeLineFcts.AddShapePartsCom(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.Key, resultShapeParts, mainShapeLine.ShapeLineMirroredKey, hasMainLineClockWise, lineObject.Parameter, calcCurve);
                    }

                    isAtLeastOneLine = true;

                    foreach (IShapePart shapePart in resultShapeParts)
                    {
                        if (shapePart is ILineObject)
                        {
                            ++lineCountTotal;
                        }
                        else if (shapePart is IGroupedLineObjects g)
                        {
                            lineCountTotal += g.ShapeParts.Count;
                        }
                    }
                }

                // After sublines are written, the main line is set to the start of its curve;
                // otherwise it keeps its own data and takes the last processed density.
                if (isAtLeastOneLine)
                {
                    // HK
                    BasicShapeLineFcts.SetMainlineToCurveStartCom(mainShapeLine.DataItem, mainShapeLine.ShapeCurveTypeForMainLine);
                }
                else
                {
                    mainShapeLine.StitchDensityKey = processedStitchDensity.Key;
                }

                if (previousLineKey.Key != Key16.Empty.Key)
                {
                    if (mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.PresetStepping)
                    {
                        // Joining to a previous line may add density transitions. The returned X
                        // is used for the main line's cm width when the flag reports a narrowing
                        // after widening with the same density.
                        isLastLineNarrowingAfterWideningWithSameStitchDencity = this.CalculateStitchDensityTransitions(mainShapeLine, targetPositionX, out lastNarrowingAfterWideningXInCm, previousLineKey);
                    }
                }
            }
            else
            {
                // A user-defined line keeps its steps; dynamic sublines are created only if it has
                // none, and then the line function is applied.
                if (!tableRefShapeLine.HasSubItems(mainShapeLine.Key))
                {
                    // Init dynamic lines
                    BasicShapeLineFcts.InsertSubLineCom(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.Key, true, false);
                }

                BasicShapeLineFcts.SetLineFunctionCom(hasMainLineClockWise, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.DataItem, stepWidthMaxForStartForBindOff);
            }

            // Update stitchDensity
            if (handKnittingMethod && mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
            {
                BasicShapeLineFcts.UpdateHandKnittingForUserDefinedLineGks(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.Key);
            }

            // Update stitchDensity
            if (mainShapeLine.SubTableItemShapeLineCollection.Any())
            {
                int lineX = 0;
                int lineY = 0;
                double sizeLineX = 0.0;
                double sizeLineY = 0.0;

                // Adds up subline sizes into the main line's totals. A user-defined line first
                // rebuilds each subline's size from stepping times factor, where suppressing the
                // first Y removes one Y repeat: step 2x3 with factor 4 and suppression gives 8x9.
                foreach (ITableItemShapeLineViewModel line in mainShapeLine.SubTableItemShapeLineCollection)
                {
                    if (mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
                    {
                        int steppingFactor = line.SteppingFactor;
                        if (line.IsHandKnittingSuppressFirstYForSubLine && steppingFactor >= 1)
                        {
                            steppingFactor--;
                        }

                        if (!line.IsStitchDensityTransitionForSubLine)
                        {
                            line.LineSizeXInStitches = line.LineSteppingXInStitches * line.SteppingFactor;
                            line.LineSizeYInStitches = line.LineSteppingYInStitches * steppingFactor;
                            BasicShapeLineFcts.SetLineFunctionCom(shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, line.DataItem, stepWidthMaxForStartForBindOff);
                        }

                        // A user-defined subline takes the first area's density when its needle
                        // count equals that of the last density area; otherwise it takes the last
                        // area's density, or the primary density when none is known.
                        if (intersectionAreas.Count > 0 && lastStitchDensityArea != null)
                        {
                            double needlesFirstLineStitchDensityArea = intersectionAreas.First().StitchDensity.Needles;

                            if (needlesFirstLineStitchDensityArea.Equals(lastStitchDensityArea.Needles))
                            {
                                line.StitchDensityKey = intersectionAreas.First().StitchDensity.Key;
                                continue;
                            }
                        }

                        line.StitchDensityKey = lastStitchDensityArea != null ? lastStitchDensityArea.Key : primaryStitchDensity.Key;
                    }

                    // Any subline still without a density falls back to the primary one;
                    // transition sublines keep an empty key.
                    if (line.StitchDensityKey.Key == Key16.Empty.Key && !line.IsStitchDensityTransitionForSubLine)
                    {
                        line.StitchDensityKey = primaryStitchDensity.Key;
                    }

                    if (!line.IsStitchDensityTransitionForSubLine)
                    {
                        // correct kink and stepsizes
                        line.LineSizeXInCm = (line.LineSizeXInStitches * stitchDensityTo / line.StitchDensityViewModel.Needles) * line.GroupFactor;
                        line.LineSizeYInCm = (line.LineSizeYInStitches * stitchDensityTo / line.StitchDensityViewModel.Rows) * line.GroupFactor;
                        // Totals include the group factor: 3 stitches grouped by 2 add 6. Each
                        // subline's cm size uses its own density, so totals stay right across
                        // density changes.
                        lineX += line.LineSizeXInStitches * line.GroupFactor;
                        lineY += line.LineSizeYInStitches * line.GroupFactor;
                        sizeLineX += line.LineSizeXInCm;
                        sizeLineY += line.LineSizeYInCm;
                    }
                }

                // Check turning of sleeve
                bool isLastLine = ((ITableItemRefBase)BasicShapeLineFcts.GetLastLineCom(shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.LineLocationForMainLine, true)).Key.Key == mainShapeLine.Key.Key;
                // Only the last line on its side, if user-defined or preset, gets a compensation
                // line; CreateCompensationLine updates the four running totals by reference.
                if ((mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined || mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.PresetStepping) & isLastLine)
                {
                    // get last line
                    var lastSubLine = mainShapeLine.SubTableItemShapeLineCollection.OrderBy(itm => itm.SortIndex).LastOrDefault();
                    this.CreateCompensationLine(targetPositionX, targetPositionY, mainShapeLine, stitchDensityTo, lastSubLine.StitchDensityViewModel, stepWidthMaxForStartForBindOff, ref sizeLineX, ref sizeLineY, ref lineX, ref lineY);
                }

                // Set New Line Size Relative to Mainline
                mainShapeLine.LineSizeXInStitches = lineX;

                mainShapeLine.LineSizeYInStitches = lineY;

                // The main line's sizes become the subline totals, except that the cm width is
                // taken from the transition result when the flag is set.
                if (isLastLineNarrowingAfterWideningWithSameStitchDencity)
                {
                    mainShapeLine.LineSizeXInCm = HelpingMethods.GetOffsetInKnittingCoordinateSystemX(targetPositionX, lastNarrowingAfterWideningXInCm, mainShapeLine.LineLocationForMainLine);
                }
                else
                {
                    mainShapeLine.LineSizeXInCm = sizeLineX;
                }

                mainShapeLine.LineSizeYInCm = sizeLineY;
                // A main line with sublines holds no density of its own, since each subline
                // carries one; this is also why the last density is read from the last subline at
                // the end.
                mainShapeLine.StitchDensityKey = Key16.Empty;

                ITableItemShapeLineViewModel lastShapeLine = mainShapeLine.SubTableItemShapeLineCollection.FirstOrDefault(sl => sl.IsInsertedByBindOffForSubLine);
                // The bind-off subline gets back the attributes cloned before the recalculation
                // when the main line is a dynamic narrowing or bind-off line. Unless it is fixed,
                // the main line's bind-off width follows the absolute X size of that subline.
                if (lastShapeLine != null)
                {
                    // update linefunction
                    if (mainShapeLine.IsDynamicLineFunction && lastShapeLine.ShapeLineFunctionType != ShapeLineFunctionType.BindOff)
                    {
                        if (mainShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Narrowing ||
                            mainShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.BindOffNarrowing ||
                            mainShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.MultiStepNarrowing ||
                            mainShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.BindOff)
                        {
                            if (lastLineForCompensO != null)
                            {
                                lastLineForCompensO.CopyAttributesTo(lastShapeLine.DataItem);
                            }
                        }
                    }

                    if (!mainShapeLine.CurveParameterForMainLine.IsFixedBindOffWidthInStitches && Math.Abs(lastShapeLine.LineSizeXInStitches) != mainShapeLine.CurveParameterForMainLine.BindOffWidthInStitches)
                    {
                        mainShapeLine.CurveParameterForMainLine.BindOffWidthInStitches = Math.Abs(lastShapeLine.LineSizeXInStitches);
                    }
                }
            }
            else
            {
                // initialize in this case, otherwise the stitch density from the pattern is taken into account!
                if (mainShapeLine.StitchDensityKey.Key == Key16.Empty.Key)
                {
                    // A line without sublines needs its own density; an existing key is kept,
                    // otherwise the pattern density would be replaced by the primary one.
                    mainShapeLine.StitchDensityKey = primaryStitchDensity.Key;
                }

                // narrowing in cm
                mainShapeLine.LineSizeXInCm = mainShapeLine.LineSizeXInStitches * stitchDensityTo / mainShapeLine.StitchDensityViewModel.Needles;
                // Without sublines, the cm sizes come straight from the main line's stitch counts
                // at its own density.
                mainShapeLine.LineSizeYInCm = mainShapeLine.LineSizeYInStitches * stitchDensityTo / mainShapeLine.StitchDensityViewModel.Rows;
            }

            // Update line functions
            BasicShapeLineFcts.UpdateLineFunctionCom(this.SingleShapeDataViewModel.SingleShape, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, mainShapeLine.Key, hasMainLineClockWise, lineObject.Parameter);

            // For new created subLines in curves CDI
            foreach (ITableItemShapeLineViewModel line in mainShapeLine.SubTableItemShapeLineCollection)
            {
                // New curve sublines with zero width, transition rows excepted, get their line
                // function set again after the update above.
                if (line.LineSizeXInStitches == 0 && !line.IsStitchDensityTransitionForSubLine)
                {
                    BasicShapeLineFcts.SetLineFunctionCom(hasMainLineClockWise, shapeElementDataViewModel.ShapeElementData, tableRefShapeLine, line.DataItem, stepWidthMaxForStartForBindOff);
                }
            }

            // Korrektur eines möglichen unruhigen Anstiegs der Kochkanten
            if (handKnittingMethod)
            {
                if (false /* this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.FirstWideningAfterStartSteppingLogic == FirstWideningAfterStartSteppingLogic.One (other version) */ && mainShapeLine.ShapeCurveTypeForMainLine != ShapeCurveType.UserDefined && mainShapeLine.ShapeLineFunctionType == ShapeLineFunctionType.Widening)
                {
                    this.ProcessWideningAfterStartInHandKnittingMethod(mainShapeLine);
                }

                // Puts back the hand-knitting column data swapped out before the calculation.
                this.ExchangeHandKnittingColumnData(false, mainShapeLine);
            }

            if (mainShapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.UserDefined)
            {
                // For a user-defined line, the density areas are looked up again over the height
                // the main line now covers, starting at the start Y.
                List<GradingCalculationKnittingRanges> intersectionAreasMainline = mainShapeLine.IsStartGeometry ? new List<GradingCalculationKnittingRanges>() : this.IntersectionAreaList(targetPositionY, targetPositionY + mainShapeLine.LineSizeYInCm, knittingAreas);

                // Add remaining stitch density as wide area
                intersectionAreasMainline = this.FillIntersectionAreaList(targetPositionY, targetPositionY + mainShapeLine.LineSizeYInCm, intersectionAreasMainline, primaryStitchDensity);

                ITableItemShapeLineViewModel firstLineSubtableItem = mainShapeLine.SubTableItemShapeLineCollection.OrderBy(itm => itm.SortIndex).First();

                ITableItemStitchDensityViewModel firstLineStitchDensityArea = firstLineSubtableItem.StitchDensityViewModel ?? primaryStitchDensity;
                // Another density that covers at least one row height of the first subline's
                // density (10 cm / 40 rows = 0.25 cm) marks the line with an error. Otherwise, the
                // first subline with a wrong line function marks it inconsistent.
                if (intersectionAreasMainline.Any(sla => !EqualStitchDensities(firstLineStitchDensityArea, sla.StitchDensity) && sla.HeightInCm >= stitchDensityTo / firstLineStitchDensityArea.Rows))
                {
                    // set error line, if auto calculation in both dimensions is available and reach target exact
                    // is selected the automatic stitchdensity change is not supported in the device
                    mainShapeLine.ErrorState = ShapeLineErrorState.StitchDensitiyTransitionNotSupportedForLineFunction;
                }
                else
                {
                    // Das Gerät ruft calculateHandknittingDataForUserDefinedLine nie in den Mischarten. Eigene Optimierung kommt immer an!
                    // daher Prüfung herausnehemen
                    foreach (ITableItemShapeLineViewModel sl in mainShapeLine.SubTableItemShapeLineCollection)
                    {
                        if (!BasicShapeLineFcts.IsCorrectLineFunction(hasMainLineClockWise, mainShapeLine.ShapeElementDataViewModel.ShapeElementData, tableRefShapeLine, sl.DataItem))
                        {
                            mainShapeLine.ErrorState = ShapeLineErrorState.InconsistentLineFunction;
                            break;
                        }
                    }
                }
            }

            // compression of curved areas is for information only
            // this might be usefull for some application selectivities
            this.CalculateEffectiveLengthOfCurve(mainShapeLine);

            // Knitting range placements attached to the line change the ranges, so the caller is
            // told to recompute them.
            if (mainShapeLine.KnittingRangePlacementCollection.Any())
            {
                invalidAreas = true;
            }

            // CDI handling stepdensity of sublines, last one is responsible for next lines stepdensity
            if (mainShapeLine.SubTableItemShapeLineCollection.Any())
            {
                // The last subline by sort index decides the density handed on to the next line;
                // without sublines, the main line's own density is handed on.
                lastStitchDensity = mainShapeLine.SubTableItemShapeLineCollection.OrderBy(itm => itm.SortIndex).LastOrDefault().StitchDensityViewModel;
            }
            else
            {
                lastStitchDensity = mainShapeLine.StitchDensityViewModel;
            }

            // True when the ranges passed in or recalculated here are no longer valid for the
            // lines that follow.
            return invalidAreas;
        }

        #endregion
    }
}
