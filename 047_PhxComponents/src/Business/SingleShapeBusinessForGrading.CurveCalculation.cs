/*
 * Grading arithmetic for shape lines: positions are held in centimetres and turned into whole
 * needles or rows as cm / StitchDensityTo × Needles (or Rows), rounded away from zero. It sums a
 * line's effective curve length from its sublines, clips stitch density areas to a vertical span,
 * bends x offsets along J and S curves, and checks reached points against their targets.
 * CalculateStitchDensityTransitions walks a main line's sublines in SortIndex order, advancing one
 * x position. Where needle densities change, it calls CalculateStitchDifferenceWithDesities and
 * AddTransitionLine. CreateCompensationLine adds end-row sublines to TableShapeLineClone and to
 * the shape element's key order.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data;
using System.Windows.Documents;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, Phx.Components.Business.Grading.ISingleShapeBusinessForGrading, Phx.Components.Business.Base.IShapingBusinessForGradingBase, Phx.Components.Business.Base.IShapingBusinessBase, Phx.Components.Business.Base.ISingleShapeBusinessBase
    {
        /// <summary>
        /// Hypotenuse of the two legs; both are squared, so their signs do not matter. Example:
        /// height -3, width 4 gives sqrt(9 + 16) = 5.
        /// </summary>
        private double GetDialonalByPythagoras(double height, double width)
        {
            var diagonal = Math.Abs(Math.Sqrt(Math.Pow(height, 2) + Math.Pow(width, 2)));
            return diagonal;
        }

        /// <summary>
        /// Returns true when subLineArea is the list's final area, or when stepping past it leaves
        /// less than half a row of the final area's density before its EndYInCm.
        /// </summary>
        private static bool IsLastArea(GradingCalculationKnittingRanges subLineArea, List<GradingCalculationKnittingRanges> subLinesAreaList, double stitchDensityTo, double previousPosition)
        {
            // Last() throws InvalidOperationException on an empty list, so callers must pass at
            // least one area.
            var lastArea = subLinesAreaList.Last();
            // Identity check, not value equality: a separate range object with the same bounds as
            // the last area does not match here.
            if (ReferenceEquals(subLineArea, lastArea))
                return true;

            // Rows this area spans, rescaled by its own row density, then turned back into one
            // step height. Example: 10 cm at 40 rows per 10 cm with StitchDensityTo 10 gives 40
            // rows and a step of 40 * 10 / 40 = 10.
            int rowsInArea = (int)Math.Round(subLineArea.HeightInCm * subLineArea.StitchDensity.Rows / stitchDensityTo, MidpointRounding.AwayFromZero);
            // If the area height rounds to zero rows, the step is zero and nextPosition stays at
            // previousPosition.
            double stepHeight = rowsInArea * stitchDensityTo / subLineArea.StitchDensity.Rows;
            double nextPosition = previousPosition + stepHeight;

            // Example: last area at 40 rows, StitchDensityTo 10, EndYInCm 20.1, nextPosition 20
            // gives 40 × 0.1 / 10 = 0.4, which rounds to 0, so this counts as last. Math.Abs means
            // overshooting the end also counts.
            var remainingRows = (int)Math.Round(lastArea.StitchDensity.Rows * Math.Abs(lastArea.EndYInCm - nextPosition) / stitchDensityTo, MidpointRounding.AwayFromZero);
            return remainingRows == 0;
        }

        /// <summary>
        /// Without sublines the length is the straight diagonal of the main line's own extents.
        /// With sublines it is the polyline length, the sum of each subline's diagonal. Example:
        /// sublines of 3×4 and 6×8 cm give 5 + 10 = 15 cm.
        /// </summary>
        private void CalculateEffectiveLengthOfCurve(ITableItemShapeLineViewModel mainShapeLine)
        {
            if (!mainShapeLine.SubTableItemShapeLineCollection.Any())
            {
                mainShapeLine.EffectiveCurveLengthInCm = GetDialonalByPythagoras(mainShapeLine.LineSizeYInCm, mainShapeLine.LineSizeXInCm);
                return;
            }

            // Reset is required because the loop accumulates with +=. Without it, the length from
            // an earlier pass would be added again.
            mainShapeLine.EffectiveCurveLengthInCm = 0;
            foreach (var subLine in mainShapeLine.SubTableItemShapeLineCollection)
            {
                double width = subLine.LineSizeXInCm;
                double height = subLine.LineSizeYInCm;
                mainShapeLine.EffectiveCurveLengthInCm += GetDialonalByPythagoras(height, width);
            }
        }

        /// <summary>
        /// Measures the same distance (width plus the origin mark's absolute x) in needles under
        /// two densities and returns top minus bottom. Example: width 5, origin 5, StitchDensityTo
        /// 10, bottom 30, top 40 gives 30 and 40 needles, so the result is 10.
        /// </summary>
        private int CalculateStitchDifferenceWithDesities(double widthInCm, double desityXBottom, double desityXTop)
        {
            double stitchDensityTo = base.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            // Math.Abs is applied after rounding, so a distance left of zero still yields a
            // positive stitch count. The int cast only drops the already-rounded fraction.
            var countBottomStitchFromDensity = (int)Math.Abs(Math.Round((widthInCm + base.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm) / stitchDensityTo * desityXBottom, MidpointRounding.AwayFromZero));
            var countTopStitchFromDensity = (int)Math.Abs(Math.Round((widthInCm + base.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm) / stitchDensityTo * desityXTop, MidpointRounding.AwayFromZero));

            // Positive when the top density has more needles, negative when it has fewer, and zero
            // when both round to the same count.
            var stitchDifferenceWithDesityArea = countTopStitchFromDensity - countBottomStitchFromDensity;
            return stitchDifferenceWithDesityArea;
        }

        /// <summary>
        /// Moves x by difference stitches, converted to cm at the previous needle density. It then
        /// snaps the result to a whole needle count under that density and re-reads that count in
        /// cm under the actual density, relative to the origin mark.
        /// </summary>
        private double CalculateAbsolutePositionForTransitions(double actXPositionUnitCm, int difference, double previousStitchDensitiyNeedles, double actualStitchDensitiyNeedles)
        {
            double stitchDensityTo = base.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            // Side of the shape is decided by comparing with the origin's x; a position exactly on
            // the origin counts as RightHalf.
            LineLocation loc = actXPositionUnitCm < base.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm ? LineLocation.LeftHalf : LineLocation.RightHalf;
            // The shift is always applied as increasing, regardless of the shape element's own
            // direction. Example: difference 3, previous 30 needles, StitchDensityTo 10 gives 3 /
            // 30 × 10 = 1 cm.
            actXPositionUnitCm = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(actXPositionUnitCm, (((double)difference / previousStitchDensitiyNeedles) * stitchDensityTo), isShapeElementIncreasing: true, loc);

            var postPositionX = (actXPositionUnitCm + base.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm) / stitchDensityTo * previousStitchDensitiyNeedles;

            // Example: origin-relative 10 cm at 30 needles per 10 cm is 30 needles. Read at 40
            // needles, that is 30 / 40 × 10 = 7.5 cm, then the origin x is subtracted again.
            postPositionX = (((int)Math.Round(postPositionX, MidpointRounding.AwayFromZero) / actualStitchDensitiyNeedles) * stitchDensityTo) - base.SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionXInCm;
            return postPositionX;
        }

        /// <summary>
        /// Walks the main line, or its sublines, from the previous stepping line's density and
        /// advances postPositionX by each segment's LineSizeXInCm × GroupFactor. A transition is
        /// inserted wherever needle density changes with a non-zero stitch difference. Returns true
        /// if at least one transition was added; postPositionX ends at the final x.
        /// </summary>
        private bool CalculateStitchDensityTransitions(ITableItemShapeLineViewModel mainShapeLine, double actXPositionUnitCm, out double postPositionX, Key16 previousLineKeyWithStepping)
        {
            //Get Items...
            var previousLineWithSteppingItem = base.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable[previousLineKeyWithStepping];
            // The previous line is resolved from the live DataTable before any check, so
            // previousLineKeyWithStepping must exist there.
            var previousLineWithSteppingItemViewModel = base.SingleShapeDataViewModel.GetShapeLineItemViewModel(previousLineWithSteppingItem);
            bool stitchDensityTransitionsAvailable = false;
            // Set before the early return, so with a null main line the caller gets its own input
            // x back and false.
            postPositionX = actXPositionUnitCm;
            if (mainShapeLine == null)
                return false;

            List<ITableItemShapeLineViewModel> mainOrSublinesSorted = new List<ITableItemShapeLineViewModel>();
            //In case the current shapeline has sublines
            if (mainShapeLine.SubTableItemShapeLineCollection.Any())
            {
                // Order matters because each segment's start x is the previous segment's end x;
                // SortIndex defines that chain.
                mainOrSublinesSorted.AddRange(mainShapeLine.SubTableItemShapeLineCollection.OrderBy(sl => sl.SortIndex));
            }
            else
            {
                // A main line without sublines is treated as a single segment with its own density
                // and size.
                mainOrSublinesSorted.Add(mainShapeLine);
            }
            foreach (var mainOrSubline in mainOrSublinesSorted)
            {
                // No transition when both densities share a key or either key is empty. The
                // segment only moves x and becomes the new previous line.
                if (mainOrSubline.StitchDensityKey.Key == previousLineWithSteppingItemViewModel.StitchDensityKey.Key || mainOrSubline.StitchDensityKey.Key == Key16.Empty.Key || previousLineWithSteppingItemViewModel.StitchDensityKey.Key == Key16.Empty.Key)
                {
                    postPositionX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(postPositionX, mainOrSubline.LineSizeXInCm * mainOrSubline.GroupFactor, mainShapeLine.ShapeElementDataViewModel.IsIncreasing, mainShapeLine.LineLocationForMainLine);
                    previousLineWithSteppingItemViewModel = mainOrSubline;
                    continue;
                }
                // From here on both segments need resolved density view models for their needle
                // counts; if either is missing, a general Exception is thrown.
                if (mainOrSubline.StitchDensityViewModel == null || previousLineWithSteppingItemViewModel.StitchDensityViewModel == null)
                {
                    throw new Exception("mainOrSubline.StitchDensityViewModel is null");
                }
                // Different density keys but equal needle counts need no horizontal transition,
                // because only needles are compared here; rows are ignored.
                if (mainOrSubline.StitchDensityViewModel.Needles.Equals(previousLineWithSteppingItemViewModel.StitchDensityViewModel.Needles))
                {
                    postPositionX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(postPositionX, mainOrSubline.LineSizeXInCm * mainOrSubline.GroupFactor, mainShapeLine.ShapeElementDataViewModel.IsIncreasing, mainShapeLine.LineLocationForMainLine);
                    previousLineWithSteppingItemViewModel = mainOrSubline;
                    continue;
                }

                var oldStitchDensitiyNeedlesA = previousLineWithSteppingItemViewModel.StitchDensityViewModel.Needles;
                var actualStitchDensitiyNeedlesA = mainOrSubline.StitchDensityViewModel.Needles;
                // Difference is taken at the boundary x, before this segment's own width is added.
                int differenceA = CalculateStitchDifferenceWithDesities(postPositionX, oldStitchDensitiyNeedlesA, actualStitchDensitiyNeedlesA);

                if (differenceA != 0)
                {
                    // Position and previous line are passed by ref, so AddTransitionLine can move
                    // x and replace the previous line before the segment width is added. The
                    // closing call below passes true instead of false.
                    AddTransitionLine(ref postPositionX, ref previousLineWithSteppingItemViewModel, mainOrSubline, differenceA, mainShapeLine, oldStitchDensitiyNeedlesA, actualStitchDensitiyNeedlesA, false);

                    stitchDensityTransitionsAvailable = true;
                }

                // The segment's width is added after any transition, so the transition sits at the
                // segment's start.
                postPositionX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(postPositionX, mainOrSubline.LineSizeXInCm * mainOrSubline.GroupFactor, mainShapeLine.ShapeElementDataViewModel.IsIncreasing, mainShapeLine.LineLocationForMainLine);
                previousLineWithSteppingItemViewModel = mainOrSubline;
            }

            //add transition line in case the original start-areas stitchdensity is different from the actual one 
            Key16 nextLine = BasicShapeLineFcts.GetNextLineCom(mainShapeLine.SingleShapeDataViewModel.TableShapeLineViewModel.DataTable, mainShapeLine.ShapeElementDataViewModel.ShapeElementData, mainShapeLine.Key /* isSubLine: true - other version */);
            // Closing check: it applies only when a next line exists, this line is not start
            // geometry, and the next line (read from TableShapeLineClone) is. In that case the
            // last density is compared with the fabric piece's start density.
            if (nextLine.Key != Key16.Empty.Key && mainShapeLine.IsStartGeometry == false && TableShapeLineClone[nextLine].IsStartGeometry)
            {
                if (previousLineWithSteppingItemViewModel.StitchDensityKey.Key != base.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityStartKey.Key)
                {
                    if (previousLineWithSteppingItemViewModel.StitchDensityViewModel == null)
                    {
                        throw new Exception("previousLineWithSteppingItemViewModel.StitchDensityViewModel is null");
                    }
                    var oldStitchDensitiyNeedles = previousLineWithSteppingItemViewModel.StitchDensityViewModel.Needles;
                    var actualStitchDensitiyNeedles = base.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityStartViewModel.Needles;
                    int difference = CalculateStitchDifferenceWithDesities(postPositionX, oldStitchDensitiyNeedles, actualStitchDensitiyNeedles);
                    if (difference != 0)
                    {
                        // The last segment is passed as both previous and current line, because
                        // the target density comes from the fabric piece, not from another shape
                        // line.
                        AddTransitionLine(ref postPositionX, ref previousLineWithSteppingItemViewModel, previousLineWithSteppingItemViewModel, difference, mainShapeLine, oldStitchDensitiyNeedles, actualStitchDensitiyNeedles, true);
                        stitchDensityTransitionsAvailable = true;
                    }
                }
            }
            return stitchDensityTransitionsAvailable;
        }

        /// <summary>
        /// Copies each subline's stepping values into the hand knitting columns, or the reverse
        /// when masterIsHandKnitting is true. The main line itself is not touched, and a line
        /// without sublines changes nothing.
        /// </summary>
        private void ExchangeHandKnittingColumnData(bool masterIsHandKnitting, ITableItemShapeLineViewModel mainShapeline)
        {
            foreach (var shapeLine in mainShapeline.SubTableItemShapeLineCollection)
            {
                if (masterIsHandKnitting)
                {
                    shapeLine.SteppingFactor = shapeLine.SteppingFactorHandKnitting;
                    shapeLine.LineSteppingXInStitches = (int)shapeLine.LineHandKnittingXInStitches;
                    // Y conversion uses two stitch rows per course. Example: 7.5 courses become
                    // 15; the int cast truncates, so 7.25 becomes 14.
                    shapeLine.LineSteppingYInStitches = (int)(shapeLine.LineHandKnittingYInCourses * 2);
                }
                else
                {
                    shapeLine.SteppingFactorHandKnitting = shapeLine.SteppingFactor;
                    shapeLine.LineHandKnittingXInStitches = shapeLine.LineSteppingXInStitches;
                    // Dividing by 2d keeps half courses. Example: 15 rows become 7.5 courses.
                    shapeLine.LineHandKnittingYInCourses = shapeLine.LineSteppingYInStitches / 2d;
                }
            }
        }

        /// <summary>
        /// This function returns a boolean value based on whether a start or endpoint intersects a variable stitch desity area.
        /// </summary>
        /// <param name="startPointY"></param>
        /// <param name="endPointY"></param>
        /// <param name="stitchDensityAreas"></param>
        /// <returns></returns>
        private bool CheckForVerticalStitchDensityAreaIntersectionOfShapeLine(double startPointY, double endPointY, IList<GradingCalculationKnittingRanges> stitchDensityAreas)
        {
            // Empty area list means no intersection is possible.
            if (!stitchDensityAreas.Any())
                return false;

            // Orders the two y values so IntersectionAreaList always gets bottom ≤ top. Equal
            // values take the else branch and form a zero-height span.
            if (startPointY < endPointY)
            {
                //Line goes to top 
                if (!IntersectionAreaList(startPointY, endPointY, stitchDensityAreas).Any())
                    return false;
            }
            else
            {
                //Line goes to bottom
                if (!IntersectionAreaList(endPointY, startPointY, stitchDensityAreas).Any())
                    return false;
            }

            // Reached only when at least one clipped area was produced.
            return true;
        }

        /// <summary>
        /// This function provides the intersection of stitch density area lists according to the transferred values. The return value is a list of type 'GradingCalulcationKnittingRanges'.
        /// </summary>
        /// <param name="bottomY"></param>
        /// <param name="topY"></param>
        /// <param name="stitchDensityAreas"></param>
        /// <returns></returns>
        private List<GradingCalculationKnittingRanges> IntersectionAreaList(double bottomY, double topY, IEnumerable<GradingCalculationKnittingRanges> stitchDensityAreas)
        {
            // Clips each area to [bottomY, topY] and keeps input order. Example: span 5..15 with
            // areas 0..10 and 10..20 gives 5..10 and 10..15.
            var intersectionStitchDensityAreas = new List<GradingCalculationKnittingRanges>();
            foreach (GradingCalculationKnittingRanges knittingRanges in stitchDensityAreas)
            {
                var areabottom = knittingRanges.StartYInCm;
                var areatop = knittingRanges.EndYInCm;
                var stitchDensity = knittingRanges.StitchDensity;
                //Complete area in intersection
                if (areabottom >= bottomY && areatop <= topY)
                {
                    GradingCalculationKnittingRanges knittingRangesIntersection = new GradingCalculationKnittingRanges(areabottom, areatop, stitchDensity, knittingRanges.ZIndex, knittingRanges.KnittingRangePlacementDataViewModel)
                    {
                        IsRangeStartOfKnittingRangePlacementData = knittingRanges.IsRangeStartOfKnittingRangePlacementData
                    };
                    intersectionStitchDensityAreas.Add(knittingRangesIntersection);
                }
                //Area top not in intersection
                else if (areabottom <= bottomY && areatop >= bottomY && areatop <= topY)
                {
                    // Area reaching below the span is cut at bottomY. The range-start flag is not
                    // copied, since the kept part does not begin at the area's own start.
                    intersectionStitchDensityAreas.Add(new GradingCalculationKnittingRanges(bottomY, areatop, stitchDensity, knittingRanges.ZIndex, knittingRanges.KnittingRangePlacementDataViewModel));
                }
                //Area bottom not in intersection
                else if (areabottom >= bottomY && areabottom <= topY && areatop >= topY)
                {
                    // Tolerance drops a near-zero slice when an area begins exactly at topY, so
                    // touching areas add no empty range.
                    if (Math.Abs(areabottom - topY) > 0.0000001)
                    {
                        GradingCalculationKnittingRanges knittingRangesIntersection = new GradingCalculationKnittingRanges(areabottom, topY, stitchDensity, knittingRanges.ZIndex, knittingRanges.KnittingRangePlacementDataViewModel)
                        {
                            IsRangeStartOfKnittingRangePlacementData = knittingRanges.IsRangeStartOfKnittingRangePlacementData
                        };
                        intersectionStitchDensityAreas.Add(knittingRangesIntersection);
                    }
                }
                //Area not complete in intersection
                else if (areabottom <= bottomY && areatop >= topY)
                {
                    intersectionStitchDensityAreas.Add(new GradingCalculationKnittingRanges(bottomY, topY, stitchDensity, knittingRanges.ZIndex, knittingRanges.KnittingRangePlacementDataViewModel));
                    break;
                }
            }

            return intersectionStitchDensityAreas;
        }

        /// <summary>
        /// Check if the new point equals the position point of main/subline or min/max mark => if true, than again check all 4 lines. if true the point x position can be returned
        /// </summary>
        /// <param name="searchedTargetPosition"></param>
        /// <param name="horizontal"></param>
        /// <param name="loc"></param>
        /// <param name="widthOrHeightOneStitch"></param>
        /// <param name="positionFromBaseShapeElement">False means only position from current shapeelement should be used. Needed for reference points in reference line.</param>
        /// <returns></returns>
        private Tuple<bool, double> IsSamePositionFromOtherGpAvailable(double searchedTargetPosition, bool horizontal, LineLocation loc, double widthOrHeightOneStitch, bool positionFromBaseShapeElement = true)
        {
            // Looks for a main line, then a free shape mark, whose internal X (horizontal) or Y
            // coordinate equals the searched value. It returns the matching item's
            // AbsolutePositionInCm coordinate, and the first match wins. Items at (0,0) are
            // skipped. Returns (false, 0) when nothing matches.
            foreach (var item in base.SingleShapeDataViewModel.TableShapeLineViewModel.Items)
            {
                if (item.IsSubLine)
                {
                    continue; //irrelevant
                }
                if (HelpingMethods.EqualPosition(item.AbsolutePositionInCm.X, 0) && HelpingMethods.EqualPosition(item.AbsolutePositionInCm.Y, 0))
                {
                    continue; //the main start point is not critical
                }
                if (horizontal)
                {
                    // For main lines the side must also match loc, unless
                    // positionFromBaseShapeElement is false; then any side is accepted.
                    if (HelpingMethods.EqualPosition(item.AbsolutePositionInternalInCm.X, searchedTargetPosition) && (loc == item.LineLocationForMainLine || positionFromBaseShapeElement == false))
                    {
                        return new Tuple<bool, double>(true, item.AbsolutePositionInCm.X);
                    }
                }
                else
                {
                    if (HelpingMethods.EqualPosition(item.AbsolutePositionInternalInCm.Y, searchedTargetPosition) && (loc == item.LineLocationForMainLine || positionFromBaseShapeElement == false))
                    {
                        return new Tuple<bool, double>(true, item.AbsolutePositionInCm.Y);
                    }
                }
            }

            // Free marks are compared without any LineLocation filter, so a mark on either side
            // can match.
            foreach (var itemm in base.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection)
            {
                if (false /* itemm.DataItem.OriginPointAllSizes == OriginKind.Main (other version) */)
                    continue;

                if (HelpingMethods.EqualPosition(itemm.AbsolutePositionInCm.X, 0) && HelpingMethods.EqualPosition(itemm.AbsolutePositionInCm.Y, 0))
                    continue;

                if (horizontal)
                {
                    //temp solution in case minmax mark is on different position than mainshapeline and is located on mainshapeline position. Need function because of refpoints on mainshapeline
                    if (HelpingMethods.EqualPosition(itemm.AbsolutePositionInternalInCm.X, searchedTargetPosition))
                    {
                        return new Tuple<bool, double>(true, itemm.AbsolutePositionInCm.X);
                    }
                }
                else
                {
                    if (HelpingMethods.EqualPosition(itemm.AbsolutePositionInternalInCm.Y, searchedTargetPosition))
                    {
                        return new Tuple<bool, double>(true, itemm.AbsolutePositionInCm.Y);
                    }
                }
            }
            return new Tuple<bool, double>(false, 0);
        }

        /// <summary>
        /// Gives the x share reached at endPercentageY percent of the height. It is linear, plus a
        /// bulge for curve types. Types without a case, including JCurvePos, stay linear.
        /// </summary>
        private double GetXVectorInCm(double xVectorWithoutBindOff, double endPercentageY, ShapeCurveType areaCurveType, bool isPositveY)
        {
            double actXVectorUnitCm;
            switch (areaCurveType)
            {
                case ShapeCurveType.JCurve:

                    // Distance to the nearer end in percent, capped at 30, so the bulge is flat
                    // between 30 and 70 percent and zero at 0 and 100. Example: x 10 cm, end 50
                    // gives 30, added 10 / 100 × 12 = 1.2, result 5 + 1.2 = 6.2.
                    double distanceToMaximumFactor = Math.Min(50d - Math.Abs(50d - endPercentageY), 30d);
                    double addedPercetageValue = xVectorWithoutBindOff / 100 * (0.4 * distanceToMaximumFactor);
                    if (!isPositveY)
                    {
                        addedPercetageValue *= -1;
                    }
                    actXVectorUnitCm = (xVectorWithoutBindOff / 100 * endPercentageY) + addedPercetageValue;
                    break;
                case ShapeCurveType.JCurveMirrored:
                    double distanceToMaximumFactorMirrored = Math.Min(50d - Math.Abs(50d - endPercentageY), 30);
                    double addedPercetageValueMirrored = xVectorWithoutBindOff / 100 * (0.4 * distanceToMaximumFactorMirrored);
                    if (!isPositveY)
                    {
                        addedPercetageValueMirrored *= -1;
                    }
                    // Same bulge as JCurve but subtracted, bending the curve to the other side.
                    // Example: x 10 cm at 50 percent gives 5 − 1.2 = 3.8.
                    actXVectorUnitCm = (xVectorWithoutBindOff / 100 * endPercentageY) - addedPercetageValueMirrored;
                    break;
                case ShapeCurveType.SCurve:
                    // Each half of an S curve gets its own bulge, peaking at 25 and 75 percent and
                    // capped at 15, and it is zero at 0, 50 and 100 percent.
                    double distanceToMaximumFactorSCurve = Math.Min(25d - Math.Abs(25d - (endPercentageY % 50d)), 15);
                    double addedPercetageValueSCurve = xVectorWithoutBindOff / 100 * (0.4 * distanceToMaximumFactorSCurve);
                    if (endPercentageY > 50)
                    {
                        // Upper half bends the other way. Example: x 10 cm at 25 percent gives 2.5
                        // + 0.6 = 3.1; at 75 percent it gives 7.5 − 0.6 = 6.9.
                        addedPercetageValueSCurve *= -1;
                    }
                    actXVectorUnitCm = (xVectorWithoutBindOff / 100 * endPercentageY) + addedPercetageValueSCurve;
                    break;
                default:
                    actXVectorUnitCm = xVectorWithoutBindOff / 100 * endPercentageY;
                    break;
            }

            return actXVectorUnitCm;
        }

        /// <summary>
        /// This function returns the surface type of a stitch density surface based on the shape curve type
        /// </summary>
        /// <param name="curveType">Shape curve type</param>
        /// <param name="isFirstArea">The corresponding isoceles trapezoidal stitch density area corresponds to the first area</param>
        /// <param name="isLastArea">The corresponding isoceles trapezoidal stitch density area correspons to the last area</param>
        /// <param name="isPositiveY">The corresponding isoceles trapezoidal stitch density crosses from bottom to top / positive y-direction</param>
        /// <param name="endPercentageY">The endpoint of the currently examined trapezoidal stitch density area </param>
        /// <returns>returns the surface type / curve type of a stitch density surface (J-,S-CurvePos,...)</returns>
        private ShapeCurveType GetAreaCurveType(ShapeCurveType curveType, bool isFirstArea, bool isLastArea, bool isPositiveY, double endPercentageY, bool isClockwiseTurning, bool isPositiveX)
        {
            // Maps the whole line's curve type to the type used for one area. J curves keep their
            // type only in their end area and otherwise switch by turning and x direction. S
            // curves use J forms at their ends and by half in between. All other types pass
            // through unchanged.
            ShapeCurveType areaCurveType = curveType;
            switch (areaCurveType)
            {
                case ShapeCurveType.JCurve:
                    // && binds tighter than ||: the type changes for every area except the first
                    // when going up, or the last when going down.
                    if (isPositiveY && !isFirstArea || !isPositiveY && !isLastArea)
                    {
                        // XOR is true when exactly one of clockwise turning and positive x holds.
                        // JCurvePos is then linear in GetXVectorInCm.
                        if (isClockwiseTurning ^ isPositiveX)
                        {
                            areaCurveType = ShapeCurveType.JCurveMirrored;
                        }
                        else
                        {
                            areaCurveType = ShapeCurveType.JCurvePos;
                        }
                    }
                    break;
                case ShapeCurveType.JCurveMirrored:
                    if (isPositiveY && !isLastArea || !isPositiveY && !isFirstArea)
                    {
                        if (isClockwiseTurning ^ isPositiveX)
                        {
                            areaCurveType = ShapeCurveType.JCurvePos;
                        }
                        else
                        {
                            areaCurveType = ShapeCurveType.JCurveMirrored;
                        }
                    }
                    break;
                case ShapeCurveType.SCurve:
                    // With a single area that is both first and last, this branch wins, giving
                    // JCurve going up and JCurveMirrored going down.
                    if (isPositiveY && isFirstArea || !isPositiveY && isLastArea)
                    {
                        areaCurveType = ShapeCurveType.JCurve;
                    }
                    else if (isPositiveY && isLastArea || !isPositiveY && isFirstArea)
                    {
                        areaCurveType = ShapeCurveType.JCurveMirrored;
                    }
                    else
                    {
                        // Middle S areas bend mirrored up to and including 50 percent and use
                        // JCurvePos above it.
                        if (endPercentageY <= 50)
                        {
                            areaCurveType = ShapeCurveType.JCurveMirrored;
                        }
                        else
                        {
                            areaCurveType = ShapeCurveType.JCurvePos;
                        }
                    }
                    break;
                default:
                    break;
            }
            return areaCurveType;
        }

        /// <summary>
        /// Method checks points if they lie on steitchdensity areas
        /// </summary>
        /// <param name="previousPosX"></param>
        /// <param name="previousPosY"></param>
        /// <param name="mainShapeLine"></param>
        /// <param name="stitchDensityTo"></param>
        /// <param name="stitchDensityItem"></param>
        /// <param name="maxNarrowingStep"></param>
        /// <param name="deltaXcm"></param>
        /// <param name="deltaYcm"></param>
        /// <param name="deltaXStitches"></param>
        /// <param name="deltaYStitches"></param>
        private void CreateCompensationLine(double previousPosX, double previousPosY, ITableItemShapeLineViewModel mainShapeLine, double stitchDensityTo, ITableItemStitchDensityViewModel stitchDensityItem, int maxNarrowingStep, ref double deltaXcm, ref double deltaYcm, ref int deltaXStitches, ref int deltaYStitches)
        {
            // Moves from the previous point by the accumulated deltas and measures the remaining
            // offset to the target in knit coordinates. If that offset is at least half a needle,
            // it adds a compensation subline covering it. A row offset alone never creates a line.
            IShapeElementData _shapeElementData = mainShapeLine.ShapeElementDataViewModel.ShapeElementData;
            double posX = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(previousPosX, deltaXcm, _shapeElementData.IsIncreasing, mainShapeLine.LineLocationForMainLine);

            double posY = HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemY(previousPosY, deltaYcm);
            double offsetInCmX = HelpingMethods.GetOffsetInKnittingCoordinateSystemX(posX, mainShapeLine.TargetPositionInCm.X, mainShapeLine.LineLocationForMainLine);
            double offsetInCmY = HelpingMethods.GetOffsetInKnittingCoordinateSystemY(posY, mainShapeLine.TargetPositionInCm.Y);
            // Rounded away from zero. Example: 0.5 cm at 30 needles per 10 cm gives 1.5, which
            // becomes 2 needles; −1.5 becomes −2.
            int offsetInNeedles = (int)Math.Round((offsetInCmX / stitchDensityTo) * (double)stitchDensityItem.Needles, MidpointRounding.AwayFromZero);
            int offsetInRows = (int)Math.Round((offsetInCmY / stitchDensityTo) * (double)stitchDensityItem.Rows, MidpointRounding.AwayFromZero);
            if (offsetInNeedles != 0)
            {
                var compKey = TableShapeLineClone.GetFreeSubKey(mainShapeLine.Key);
                ITableItemRefShapeLine newTableItem = TableShapeLineClone.CreateItem();
                newTableItem.Key = compKey;
                newTableItem.LineSizeXInStitches = offsetInNeedles;
                newTableItem.LineSteppingXInStitches = offsetInNeedles;
                if (mainShapeLine.LineLocationForMainLine == LineLocation.LeftHalf)
                {
                    // On the left half the compensation line is horizontal only; the row offset is
                    // used only on the right half.
                    newTableItem.LineSizeYInStitches = 0;
                    newTableItem.LineSteppingYInStitches = 0;
                }
                else
                {
                    newTableItem.LineSizeYInStitches = offsetInRows;
                    newTableItem.LineSteppingYInStitches = offsetInRows;
                }
                newTableItem.GroupFactor = 1;
                newTableItem.SteppingFactor = 1;
                newTableItem.LineLocationForMainLine = mainShapeLine.LineLocationForMainLine;
                newTableItem.IsEndRowCompensationRow = true;
                newTableItem.GradingPointKey = Key16.Empty;
                newTableItem.StitchDensityKey = stitchDensityItem.Key;
                // Cm sizes are recomputed from the whole stitch counts, so the deltas grow by the
                // snapped size. Example: 2 needles at 30 per 10 cm gives 0.667 cm, not 0.5.
                newTableItem.LineSizeXInCm = (double)newTableItem.LineSizeXInStitches * stitchDensityTo / (double)stitchDensityItem.Needles;
                newTableItem.LineSizeYInCm = (double)newTableItem.LineSizeYInStitches * stitchDensityTo / (double)stitchDensityItem.Rows;
                //Call to SetLineFunctionCom: recalculating the narrowing function considering the line steppings in stitches and the stitchdensity of the created subline
                BasicShapeLineFcts.SetLineFunctionCom(_shapeElementData, TableShapeLineClone, newTableItem, maxNarrowingStep);

                TableShapeLineClone.Add(newTableItem);

                // Last() throws when the main line has no sublines, so compensation needs at least
                // one existing subline. The new key is inserted after the one with the highest
                // SortIndex.
                ITableItemShapeLineViewModel last = mainShapeLine.SubTableItemShapeLineCollection.OrderBy(itm => itm.SortIndex).Last();
                _shapeElementData.InsertShapeLineKey(compKey, last.Key /* sameLevel: true - other version */);
                // The ref deltas include the new line, so the caller's running totals and later
                // checks cover the compensation.
                deltaXStitches += newTableItem.LineSizeXInStitches;
                deltaYStitches += newTableItem.LineSizeYInStitches;
                deltaXcm += newTableItem.LineSizeXInCm;
                deltaYcm += newTableItem.LineSizeYInCm;
                mainShapeLine.ErrorState = ShapeLineErrorState.EndLineDeviation;
            }
        }

        /// <summary>
        /// Compares the reached position with the target. In linear mode it flags the line when
        /// either deviation exceeds its limit; the flag is only ever set here, never cleared. It
        /// also stores the deviation in stitches.
        /// </summary>
        private void MonitoringShapePoints(ITableItemShapeLineViewModel tableShapeLineItem)
        {
            double deviationXCm = tableShapeLineItem.AbsolutePositionInCm.X - tableShapeLineItem.TargetPositionInCm.X;
            double deviationYCm = tableShapeLineItem.AbsolutePositionInCm.Y - tableShapeLineItem.TargetPositionInCm.Y;
            IGradingPropertiesDataViewModel gradingProperties = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel;

            if (gradingProperties.DeviationMeasuringUnitMonitoring == DeviationMeasuringUnitMonitoring.Linear)
            {
                double maxLineLengthCm = gradingProperties.MaximumDeviationWidth;
                double maxLineHeightCm = gradingProperties.MaximumDeviationLength;
                if (!gradingProperties.IsInputInCm)
                {
                    //Input in inches
                    maxLineLengthCm = maxLineLengthCm * 2.54;
                    // Limits entered in inches are converted with 2.54 cm per inch before being
                    // compared with the deviations in cm.
                    maxLineHeightCm = maxLineHeightCm * 2.54;
                }

                if (Math.Abs(deviationXCm) > maxLineLengthCm || Math.Abs(deviationYCm) > maxLineHeightCm)
                {
                    tableShapeLineItem.IsMonitoringDistanceExceed = true;
                }
            }

            // Density fallback order: the line's own density, then its last subline by SortIndex,
            // then the fabric piece's pattern density.
            var sd = tableShapeLineItem.StitchDensityViewModel;
            if (sd == null)
            {
                ITableItemShapeLineViewModel sl = tableShapeLineItem.SubTableItemShapeLineCollection.OrderBy(itm => itm.SortIndex).LastOrDefault();
                if (sl != null)
                {
                    sd = sl.StitchDensityViewModel;
                }
                if (sd == null)
                {
                    sd = this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
                }
            }

            double stitchDensityTo = gradingProperties.StitchDensityTo;
            // Example: 0.3 cm deviation at 30 needles per 10 cm gives 0.9, which rounds to 1
            // needle.
            var needlesInStitches = (int)Math.Round((deviationXCm / stitchDensityTo) * (double)sd.Needles, MidpointRounding.AwayFromZero);
            var rowsInStitches = (int)Math.Round((deviationYCm / stitchDensityTo) * (double)sd.Rows, MidpointRounding.AwayFromZero);

            // Written only when non-zero, so a zero deviation leaves any earlier
            // DeviationPositionInStitches value unchanged.
            if (needlesInStitches != 0 || rowsInStitches != 0)
            {
                tableShapeLineItem.DeviationPositionInStitches = new Position<int>(needlesInStitches, rowsInStitches);
            }

            if (false /* gradingProperties.DeviationMeasuringUnitMonitoring == DeviationMeasuringUnitMonitoring.Stitch (other version) */)
            {
                if (Math.Abs(needlesInStitches) > gradingProperties.MaximumDeviationWidth || Math.Abs(rowsInStitches) > gradingProperties.MaximumDeviationLength)
                {
                    tableShapeLineItem.IsMonitoringDistanceExceed = true;
                }
            }
        }
    }
}
