/*
 * Computes where shape marks sit on a graded knitting piece, both in centimetres and in whole
 * stitches and rows, when stitch density changes with height. Each density area is a vertical band
 * with its own stitch density, and a mark's stitch offset is spent band by band until the rows run
 * out. The public entry points first store the shape view model in the shared
 * SingleShapeDataViewModel property, which every private helper then reads. Further helpers split
 * a start doubling between the left and right sides, derive a start repetition value, and
 * recompute multi-step shaping for Fair Isle lines.
 */
namespace Phx.Components.Business
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.Design;
    using System.Linq;
    using System.Windows;
    using Phx.Components.Business.Grading;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.Data.PatternData.Yarn;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.Base.Table;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
    using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

    /// <summary>
    /// Manages the shape for grading of the submitted knitting piece.
    /// </summary>
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        /// <summary>
        /// Places one mark that hangs on a shape line: turns the line's reference point into
        /// stitches, adds the mark's stitch offset, then walks the density bands up or down to find
        /// the final centimetre position. When no band list is passed, it builds one from the base
        /// element's shape lines.
        /// </summary>
        public void UpdateShapeMarksLineDependentAbsolutePositionInCm(ITableItemShapeMarkViewModel tableItemShapeMark, List<GradingCalculationKnittingRanges>? stitchDensityAreasByShapeLines = null)
        {
            // Later helpers read this shared property, so it must be set before any of them is
            // called.
            SingleShapeDataViewModel = tableItemShapeMark.SingleShapeDataViewModel;
            var shapeLineBase = tableItemShapeMark.TableItemShapeLineViewModel;
            var shapeLineBaseData = shapeLineBase.ShapeElementDataViewModel;
            if (stitchDensityAreasByShapeLines == null)
            {
                stitchDensityAreasByShapeLines = GetStitchDensityAreasByBaseElementShapeLines(null);
            }

            // StitchDensityTo is the reference length over which Needles and Rows are counted;
            // every stitch-to-cm conversion below divides by it.
            var stitchDensityTo = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            // The reference point is the start of the line, reached by stepping back by the line's
            // X and Y size, unless the mark sits at the end position, in which case the line's own
            // absolute position is used.
            var refPosX = tableItemShapeMark.PositionAtShapeLine != ShapeMarkLinePos.AtEndPosition ? HelpingMethods.AddRelativValueInKnitCoordinateSystemToAbsoluteCoordinateInMathematicalSystemX(shapeLineBase.AbsolutePositionInCm.X, -shapeLineBase.LineSizeXInCm, shapeLineBaseData.IsIncreasing, shapeLineBase.LineLocationForMainLine) : shapeLineBase.AbsolutePositionInCm.X;
            // Converts the reference X to stitches using the needles of the band at the reference
            // Y. For example, 20 needles per 10 cm at 15 cm gives round(20 * 15 / 10) = 30
            // stitches.
            var xPosBaseStitches = (int)Math.Round(GetStitchDensityAtY(tableItemShapeMark.PositionAtShapeLine != ShapeMarkLinePos.AtEndPosition ? shapeLineBase.AbsolutePositionInCm.Y - shapeLineBase.LineSizeYInCm : shapeLineBase.AbsolutePositionInCm.Y, stitchDensityAreasByShapeLines).Needles * refPosX / stitchDensityTo, MidpointRounding.AwayFromZero);
            // Total horizontal length in stitches from X zero; with the 30 stitches above and an
            // offset of 4, this is 34.
            var lengthBaseStitches = xPosBaseStitches + tableItemShapeMark.OffsetInStitchesAtShapeLine.X;
            var heightBaseStitches = tableItemShapeMark.OffsetInStitchesAtShapeLine.Y;
            var refPosY = tableItemShapeMark.PositionAtShapeLine != ShapeMarkLinePos.AtEndPosition ? shapeLineBase.AbsolutePositionInCm.Y - shapeLineBase.LineSizeYInCm : shapeLineBase.AbsolutePositionInCm.Y;
            var currentPosY = refPosY;
            double resultPosY = refPosY;
            double resultPosX = refPosX;
            var stitchDensityBase = SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
            // A zero or positive row offset walks upward from the reference Y; a negative one
            // walks downward.
            if (tableItemShapeMark.OffsetInStitchesAtShapeLine.Y >= 0)
            {
                // The band list is filled up to the highest line position of this element, so
                // bands missing from the given list are covered by the base density.
                var maxLineHeight = shapeLineBaseData.TableItemShapeLineCollection.Max(sl => sl.AbsolutePositionInCm.Y);
                var intersectionHeightLineList = this.FillIntersectionAreaList(refPosY, maxLineHeight, stitchDensityAreasByShapeLines, stitchDensityBase);

                // Bands that end below the reference Y are skipped; the walk starts at refPosY
                // even when the first band starts lower.
                foreach (var intersectionHeightLine in intersectionHeightLineList.Where(ar => ar.EndYInCm >= refPosY))
                {
                    // The remaining rows fit inside this band when their height in cm does not
                    // pass the band's end. For example, with 10 rows left and 30 rows per 10 cm,
                    // the rows need 3.33 cm.
                    if ((stitchDensityTo * heightBaseStitches / intersectionHeightLine.StitchDensity!.Rows) + currentPosY <= intersectionHeightLine.EndYInCm)
                    {
                        resultPosY = currentPosY + (stitchDensityTo * heightBaseStitches / intersectionHeightLine.StitchDensity!.Rows);
                        // X is measured from zero again, using the needles of the band in which
                        // the mark lands, so the same stitch length can give a different cm width
                        // at another height.
                        resultPosX = (stitchDensityTo * lengthBaseStitches / intersectionHeightLine.StitchDensity!.Needles);
                        heightBaseStitches = 0;
                        break;
                    }

                    // The rows do not fit, so the rest of this band is used up. For example, a 2
                    // cm rest at 30 rows per 10 cm uses round(6) = 6 rows and leaves 4 for the
                    // next band.
                    var yDistance = intersectionHeightLine.EndYInCm - currentPosY;
                    currentPosY = intersectionHeightLine.EndYInCm;
                    heightBaseStitches -= (int)Math.Round(intersectionHeightLine.StitchDensity.Rows * yDistance / stitchDensityTo);      // residual part of height in stitches
                }

                // Rows still left after the last band are placed with the last band's density.
                if (heightBaseStitches > 0)                          // The final position lies above the last element of the intersectionHeightLineList
                {
                    resultPosY = currentPosY + (stitchDensityTo * heightBaseStitches / intersectionHeightLineList.Last().StitchDensity!.Rows);
                    resultPosX = (stitchDensityTo * lengthBaseStitches / intersectionHeightLineList.Last().StitchDensity!.Needles);
                }
            }
            else
            {
                // Downward walk: the band list runs from the element's lowest line position up to
                // the reference Y and is traversed from the top down.
                var minLineHeight = shapeLineBaseData.TableItemShapeLineCollection.Min(sl => sl.AbsolutePositionInCm.Y);
                var intersectionHeightLineList = this.FillIntersectionAreaList(minLineHeight, refPosY, stitchDensityAreasByShapeLines, stitchDensityBase);

                foreach (var intersectionHeightLine in intersectionHeightLineList.Where(ar => ar.StartYInCm < refPosY).Reverse())
                {
                    // heightBaseStitches is negative here, so the sum moves below currentPosY, and
                    // the test checks that it stays at or above the band start.
                    if (currentPosY + (stitchDensityTo * heightBaseStitches / intersectionHeightLine.StitchDensity!.Rows) >= intersectionHeightLine.StartYInCm)
                    {
                        resultPosY = currentPosY + (stitchDensityTo * heightBaseStitches / intersectionHeightLine.StitchDensity!.Rows);
                        resultPosX = (stitchDensityTo * lengthBaseStitches / intersectionHeightLine.StitchDensity!.Needles);
                        heightBaseStitches = 0;
                        break;
                    }

                    var yDistance = currentPosY - intersectionHeightLine.StartYInCm;
                    currentPosY = intersectionHeightLine.StartYInCm;
                    // Adding the rounded rows of the passed band brings the negative remainder
                    // toward zero.
                    heightBaseStitches += (int)Math.Round(intersectionHeightLine.StitchDensity.Rows * yDistance / stitchDensityTo);      // residual part of height in stitches
                }

                // A negative remainder after the first band is placed below it using the first
                // band's density.
                if (heightBaseStitches < 0)                          // The final position lies bevor the first element of the intersectionHeightLineList
                {
                    resultPosY = currentPosY + (stitchDensityTo * heightBaseStitches / intersectionHeightLineList.First().StitchDensity!.Rows);
                    resultPosX = (stitchDensityTo * lengthBaseStitches / intersectionHeightLineList.First().StitchDensity!.Needles);
                }
            }

            // The offset is stored relative to the reference point, so it stays in cm even though
            // the input offset was given in stitches.
            tableItemShapeMark.DataItem.AbsolutePositionInCm = new Position<double>(resultPosX, resultPosY);
            tableItemShapeMark.DataItem.OffsetInUnitAtShapeLine = new Position<double>(resultPosX - refPosX, resultPosY - refPosY);

            // Snaps the final position to whole rows by walking the full band list, and takes the
            // needles of the band containing that Y for the X conversion.
            var absPosInStitches = this.GetYPositionInStitchesIncludingStart(stitchDensityAreasByShapeLines, tableItemShapeMark.DataItem.AbsolutePositionInCm.Y, out var lastStitchDensityNeedles, out _);
            // The X stitch count is rounded from the final cm X with those needles, so it can
            // differ from lengthBaseStitches when the band lists disagree.
            var length = this.CalcStitchesAndCmForDistance(tableItemShapeMark.DataItem.AbsolutePositionInCm.X, lastStitchDensityNeedles);
            tableItemShapeMark.DataItem.AbsolutePositionInStitches = new Position<int>(length.Item1, absPosInStitches.Item1);

            // Only line-dependent marks get their Z index recomputed from their shape line's
            // element.
            if (tableItemShapeMark.ShapeMarkKind.Equals(ShapeMarkKind.LineDependend))
            {
                var zIndexNew = this.Shaping.RearrangeBusinessInternal.GetZIndexForShapemarkAtShapeLineStartOrEnd(tableItemShapeMark.TableItemShapeLineViewModel.ShapeElementDataViewModel.ShapeElementData);
                // The new Z index is written only when it differs from the stored one.
                if (tableItemShapeMark.DataItem.ZIndex != zIndexNew)
                {
                    tableItemShapeMark.DataItem.ZIndex = zIndexNew;
                }
            }
        }

        /// <summary>
        /// Recomputes every mark on the current shape with one shared band list, so the bands are
        /// built once rather than once per mark.
        /// </summary>
        internal void UpdateGradingPointMarksInternal(List<GradingCalculationKnittingRanges> stitchDensityAreasByShapeLines)
        {
            // Width and height in cm of a single needle and a single row. For example, 20 needles
            // per 10 cm give 0.5 cm.
            double stitchDensWidth;
            double stitchDensHeight;
            if (this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel != null)
            {
                var stitchDensityTo = this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
                stitchDensWidth = stitchDensityTo / this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Needles;
                stitchDensHeight = stitchDensityTo / this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;
            }
            else
            {
                // Without a pattern density, both sizes fall back to 0.25 cm.
                stitchDensWidth = 0.25; // Default size for stitch density
                stitchDensHeight = 0.25;
            }

            foreach (var free in this.SingleShapeDataViewModel.FreeTableItemShapeMarkCollection)
            {
                if (false /* free.TableItemGradingPointViewModel.OriginKind == OriginKind.Grading1 (other version) */)
                {
                    var offsetPosX = free.TargetPositionInCm.X;
                    var offsetPosY = free.TargetPositionInCm.Y;
                    var sideBase = offsetPosX < 0 ? LineLocation.LeftHalf : LineLocation.RightHalf;
                    (bool isAnyWithSameAbsPosX, double posX) = this.IsSamePositionFromOtherGpAvailable(offsetPosX, true, sideBase, stitchDensWidth, false);
                    if (isAnyWithSameAbsPosX)
                    {
                        offsetPosX = posX;
                    }

                    (bool isAnyWithSameAbsPosY, double posY) = this.IsSamePositionFromOtherGpAvailable(offsetPosY, false, sideBase, stitchDensHeight, false);
                    if (isAnyWithSameAbsPosY)
                    {
                        offsetPosY = posY;
                    }

                    free.DataItem.OffsetInUnitAtShapeLine = new Position<double>(offsetPosX, offsetPosY);
                    free.DataItem.AbsolutePositionInCm = new Position<double>(offsetPosX, offsetPosY);
                    this.SetFreeShapeMarkStitchCoordinates(free.DataItem, stitchDensityAreasByShapeLines);

                    this.Shaping.ShapeMarkBusiness.UpdateKnittingElementMirrorKind(free);
                }
            }

            // Only marks on main lines are placed; marks on other lines are left unchanged.
            foreach (var shapeElementData in this.SingleShapeDataViewModel.ShapeElementCollection)
            {
                foreach (var shapeLine in shapeElementData.TableItemShapeLineCollection.Where(itm => itm.IsMainLine))
                {
                    foreach (var sm in shapeLine.TableItemShapeMarkCollection)
                    {
                        this.UpdateShapeMarksLineDependentAbsolutePositionInCm(sm, stitchDensityAreasByShapeLines);
                    }
                }
            }
        }

        /// <summary>
        /// Snaps a free mark's offset to whole stitches and rows and writes the same snapped cm
        /// values into both its offset and its absolute position.
        /// </summary>
        internal void SetFreeShapeMarkStitchCoordinates(ITableItemRefShapeMark shapeMarkRef, List<GradingCalculationKnittingRanges>? stitchDensityAreasByShapeLines = null)
        {
            if (stitchDensityAreasByShapeLines == null)
            {
                stitchDensityAreasByShapeLines = this.GetStitchDensityAreasByBaseElementShapeLines(null);
            }

            // Y is snapped band by band, and the needles of the band containing Y are returned for
            // converting X.
            var absPosInStitches = this.GetYPositionInStitchesIncludingStart(stitchDensityAreasByShapeLines, shapeMarkRef.OffsetInUnitAtShapeLine.Y, out var lastStitchDensityNeedles, out var absYPosInCm);
            var abs = this.CalcStitchesAndCmForDistance(shapeMarkRef.OffsetInUnitAtShapeLine.X, lastStitchDensityNeedles);
            // Item2 of each tuple is the snapped cm value, so both positions are overwritten with
            // the rounded values rather than the input.
            shapeMarkRef.OffsetInUnitAtShapeLine = new Position<double>(abs.Item2, absPosInStitches.Item2);
            shapeMarkRef.AbsolutePositionInCm = new Position<double>(abs.Item2, absPosInStitches.Item2);
            shapeMarkRef.AbsolutePositionInStitches = new Position<int>(abs.Item1, absPosInStitches.Item1);
        }

        /// <summary>
        /// Builds the band list from the base element's shape lines and places every mark against
        /// it.
        /// </summary>
        internal void UpdateGradingPointMarks()
        {
            var stitchDensityAreasByShapeLines = this.GetStitchDensityAreasByBaseElementShapeLines(null);
            this.UpdateGradingPointMarksInternal(stitchDensityAreasByShapeLines);
        }

        /// <summary>
        /// Returns the row count for a target Y and a cm value rebuilt from band ends plus a
        /// snapped distance. Through the out parameters it also returns the density of the band
        /// holding Y, or the pattern density when Y lies outside all bands.
        /// </summary>
        private Tuple<int, double> GetYPositionInStitchesIncludingStart(IList<GradingCalculationKnittingRanges> stitchDensityAreas, double targetYPosInCm, out double lastStitchDensityNeedles, out double lastStitchDensityRows)
        {
            var stitchDensity = this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
            var areaNeedles = stitchDensity.Needles;
            lastStitchDensityNeedles = areaNeedles;
            var areaRows = stitchDensity.Rows;
            lastStitchDensityRows = areaRows;

            if (!stitchDensityAreas.Any())
            {
                throw new NotImplementedException();
            }

            var result = 0;
            var resultInCm = 0.0;

            // Below the first band, the distance to that band's start is negative, so both the row
            // count and the cm value come back negative and use the pattern's rows.
            if (targetYPosInCm < stitchDensityAreas.First().StartYInCm)
            {
                var temp = this.CalcStitchesAndCmForDistance(targetYPosInCm - stitchDensityAreas.First().StartYInCm, areaRows);
                result = temp.Item1;
                resultInCm = temp.Item2;
                return new Tuple<int, double>(result, resultInCm);
            }

            // Bands are expected in ascending order: each band fully below the target adds its
            // stored HeightInStitches, and the cm value jumps to its end.
            foreach (var area in stitchDensityAreas)
            {
                if (targetYPosInCm > area.EndYInCm)
                {
                    result += area.HeightInStitches;
                    resultInCm = area.EndYInCm;
                }
                else if (targetYPosInCm >= area.StartYInCm && targetYPosInCm <= area.EndYInCm)
                {
                    // The band containing Y supplies the density that is returned, and only the
                    // part from its start to Y is rounded to rows.
                    lastStitchDensityRows = area.StitchDensity.Rows;
                    lastStitchDensityNeedles = area.StitchDensity.Needles;
                    var temp = this.CalcStitchesAndCmForDistance(targetYPosInCm - area.StartYInCm, lastStitchDensityRows);
                    result += temp.Item1;
                    resultInCm += temp.Item2;
                    return new Tuple<int, double>(result, resultInCm);
                }
            }

            // Above the last band, the extra distance is counted with the pattern density and
            // added to the last band's end.
            if (targetYPosInCm > stitchDensityAreas.Last().EndYInCm)
            {
                var temp = this.CalcStitchesAndCmForDistance(targetYPosInCm - stitchDensityAreas.Last().EndYInCm, areaRows);
                result += temp.Item1;
                resultInCm += temp.Item2;
                lastStitchDensityRows = areaRows;
                lastStitchDensityNeedles = areaNeedles;
            }

            return new Tuple<int, double>(result, resultInCm);
        }

        /// <summary>
        /// Rounds a cm distance to whole stitches or rows away from zero and converts it back to
        /// cm. For example, 3.3 cm at 20 per 10 cm gives 6.6, which rounds to 7 stitches and 3.5
        /// cm; -3.3 cm gives -7 and -3.5 cm.
        /// </summary>
        private Tuple<int, double> CalcStitchesAndCmForDistance(double distanceCm, double stitchDensityRowsOrNeedles)
        {
            var densityPatternView = this.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel;
            var stitchDensityTo = densityPatternView.StitchDensityTo;
            var amountStitches = Convert.ToInt32(Math.Round(distanceCm * stitchDensityRowsOrNeedles / stitchDensityTo, MidpointRounding.AwayFromZero));
            var stitchesInCm = amountStitches * stitchDensityTo / stitchDensityRowsOrNeedles;

            return new Tuple<int, double>(amountStitches, stitchesInCm);
        }

        /// <summary>
        /// Returns the density of the first band, in list order, whose closed range contains Y, so
        /// a Y on a shared boundary gets the earlier band; the pattern density is the fallback.
        /// </summary>
        private ITableItemStitchDensityViewModel GetStitchDensityAtY(double absY, IList<GradingCalculationKnittingRanges> stitchDensityAreasByShapeLines)
        {
            foreach (var itm in stitchDensityAreasByShapeLines)
            {
                if (itm.StartYInCm <= absY && absY <= itm.EndYInCm)
                {
                    return itm.StitchDensity;
                }
            }

            return this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
        }

        /// <summary>
        /// Derives the start repetition value from the start height in rows; the divisor is 4 when
        /// the first start row range key equals the fixed key below, and 2 otherwise.
        /// </summary>
        private ushort GetRs1ValueForStartRepetition(int startHeigthInRows)
        {
            var onlyStitches = false;

            var startData = this.SingleShapeDataViewModel.FabricPieceViewModel.StartData;
            if (startData.StartRowRangeMarkKeys != null && startData.StartRowRangeMarkKeys.Any())
            {
                var lineRangeByHeightExtend = startData.StartRowRangeMarkKeys.ToList();
                if (lineRangeByHeightExtend.Any() && lineRangeByHeightExtend[0].Key == ((Key16)102).Key)
                {
                    onlyStitches = true;
                }
            }

            var forCount = onlyStitches ? 2 * 2 : 2;
            // Subtracting 0.1 makes exact halves round down. For example, 7 rows gives 6.9 / 2 =
            // 3.45, which rounds to 3 instead of 3.5 rounding to 4; 20 rows gives 9.95, which
            // rounds to 10.
            var rs1 = (ushort)Math.Round((startHeigthInRows - 0.1) / forCount);

            // Values above 1 are lowered by one, so 20 rows with divisor 2 end at 9, while 0 and 1
            // stay as they are.
            if (rs1 > 1)
            {
                rs1--;
            }

            return rs1;
        }

        /// <summary>
        /// Finds the doubling width for one side from a base-element line marked as a density
        /// transition with a fixed stepping factor, and returns 0 when none qualifies.
        /// </summary>
        private int CalculateDoublingForOneSide(bool leftSide)
        {
            var shapeElementData = this.SingleShapeDataViewModel.BaseShapeElementDataViewModel;

            Key16 shapeLineDoubling;
            if (leftSide)
            {
                // When main lines exist on this half, the first qualifying line on this half is
                // used, and it is dropped if the line keyed with its main number and 0 has a
                // negative Y size.
                if (shapeElementData.ShapeLineKeys.Any(sl => TableShapeLineClone[sl].LineLocationForMainLine == LineLocation.LeftHalf))
                {
                    shapeLineDoubling = shapeElementData.ShapeLineKeys.FirstOrDefault(sl => TableShapeLineClone[sl].IsStitchDensityTransitionForSubLine && TableShapeLineClone[sl].IsSteppingFactorFixedForSubLine && TableShapeLineClone[sl].LineLocationForMainLine == LineLocation.LeftHalf);
                    if (shapeLineDoubling.Key != Key16.Empty.Key && TableShapeLineClone[ShapeLineTableKeyExtension.CreateShapeLineKey(shapeLineDoubling, shapeLineDoubling.GetShapeLineMainNumber(), 0)].LineSizeYInStitches < 0)
                    {
                        shapeLineDoubling = Key16.Empty;
                    }
                }
                else
                {
                    // With no main lines on this half, the last qualifying line on any side is
                    // used, and it is dropped if that keyed line has a positive Y size.
                    shapeLineDoubling = shapeElementData.ShapeLineKeys.LastOrDefault(sl => TableShapeLineClone[sl].IsStitchDensityTransitionForSubLine && TableShapeLineClone[sl].IsSteppingFactorFixedForSubLine);
                    if (shapeLineDoubling.Key != Key16.Empty.Key && TableShapeLineClone[ShapeLineTableKeyExtension.CreateShapeLineKey(shapeLineDoubling, shapeLineDoubling.GetShapeLineMainNumber(), 0)].LineSizeYInStitches > 0)
                    {
                        shapeLineDoubling = Key16.Empty;
                    }
                }
            }
            else
            {
                if (shapeElementData.ShapeLineKeys.Any(sl => TableShapeLineClone[sl].LineLocationForMainLine == LineLocation.RightHalf))
                {
                    shapeLineDoubling = shapeElementData.ShapeLineKeys.FirstOrDefault(sl => TableShapeLineClone[sl].IsStitchDensityTransitionForSubLine && TableShapeLineClone[sl].IsSteppingFactorFixedForSubLine && TableShapeLineClone[sl].LineLocationForMainLine == LineLocation.RightHalf);
                    if (shapeLineDoubling.Key != Key16.Empty.Key && TableShapeLineClone[ShapeLineTableKeyExtension.CreateShapeLineKey(shapeLineDoubling, shapeLineDoubling.GetShapeLineMainNumber(), 0)].LineSizeYInStitches < 0)
                    {
                        shapeLineDoubling = Key16.Empty;
                    }
                }
                else
                {
                    shapeLineDoubling = shapeElementData.ShapeLineKeys.LastOrDefault(sl => TableShapeLineClone[sl].IsStitchDensityTransitionForSubLine && TableShapeLineClone[sl].IsSteppingFactorFixedForSubLine);
                    if (shapeLineDoubling.Key != Key16.Empty.Key && TableShapeLineClone[ShapeLineTableKeyExtension.CreateShapeLineKey(shapeLineDoubling, shapeLineDoubling.GetShapeLineMainNumber(), 0)].LineSizeYInStitches > 0)
                    {
                        shapeLineDoubling = Key16.Empty;
                    }
                }
            }

            if (shapeLineDoubling.Key == Key16.Empty.Key)
            {
                return 0;
            }

            var shapeLineMainData = this.TableShapeLineClone[shapeLineDoubling];
            var shapeLineSubData = this.TableShapeLineClone[ShapeLineTableKeyExtension.CreateShapeLineKey(shapeLineMainData.Key, shapeLineMainData.Key.GetShapeLineMainNumber(), 0)];
            // The doubling is the main line's X size in stitches; it is negated when the keyed
            // line's Y size is negative, which can only happen in the branch without main lines on
            // this half.
            var doubling = shapeLineMainData.LineSizeXInStitches;

            if (shapeLineSubData.LineSizeYInStitches < 0)
            {
                doubling *= -1;
            }

            return doubling;
        }

        /// <summary>
        /// Recomputes the left and right doubling widths of the start data and then the start
        /// repetition value; it does nothing when no shape is set.
        /// </summary>
        private void CalculateDoublingStartData()
        {
            if (this.SingleShapeDataViewModel == null)
            {
                return;
            }

            var doublingLeft = this.CalculateDoublingForOneSide(true);
            var doublingRight = this.CalculateDoublingForOneSide(false);
            // The total is split evenly, with integer division giving the left side the smaller
            // half. For example, 5 and 2 make 7, which is split into 3 and 4.
            var doublingAll = doublingLeft + doublingRight;
            doublingLeft = doublingAll / 2;
            doublingRight = doublingAll - doublingLeft;

            var startData = this.SingleShapeDataViewModel.FabricPieceViewModel.StartDataRefViewModel.StartData;
            // Signed doublings are stored as their absolute values in the unsigned start data
            // fields.
            startData.DoublingWidthLeft = (ushort)Math.Abs(doublingLeft);
            startData.DoublingWidthRight = (ushort)Math.Abs(doublingRight);

            this.SingleShapeDataViewModel.SingleShape.Start.Rs1 = this.GetRs1ValueForStartRepetition(this.SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView);
        }

        /// <summary>
        /// Recalculates multi-step narrowing and widening for every Fair Isle main line whose jag
        /// type is not the default; it does nothing when no shape is set.
        /// </summary>
        private void CalculateFairIsleData()
        {
            if (this.SingleShapeDataViewModel == null)
            {
                return;
            }

            foreach (var element in this.SingleShapeDataViewModel.ShapeElementCollection)
            {
                foreach (var shapeLine in element.TableItemShapeLineCollection)
                {
                    if (shapeLine.IsMainLine && shapeLine.ShapeCurveTypeForMainLine == ShapeCurveType.FairIsle && shapeLine.MultiStepNarrowingViewModel.JagType != ShapeMultiStepJagType.Default)
                    {
                        // The IShapeToForm service is resolved through the dependency injection
                        // factory for each matching line.
                        var service = DependencyInjectionFactory.GetInstance<IShapeToForm>();
                        service.CalculateMultiStepsOfNarrowingAndWideningInFormForShapeLineData(this.SingleShapeDataViewModel.SingleShape, false, shapeLine, true);
                    }
                }
            }
        }

        /// <summary>
        /// Builds a band list that covers the range from the bottom to the top position with no
        /// gaps, filling any gap with the base density. Items kept from existingList are the same
        /// objects, so stretching their start or end also changes existingList.
        /// </summary>
        private List<GradingCalculationKnittingRanges> FillIntersectionAreaList(double lineBottomPosition, double lineTopPosition, List<GradingCalculationKnittingRanges> existingList, ITableItemStitchDensityViewModel stitchDensityBase)
        {
            var stitchDens = this.SingleShapeDataViewModel.StitchDensityTo;
            var stitchDensAreaList = new List<GradingCalculationKnittingRanges>();

            foreach (var stitchDensOld in existingList)
            {
                var stitchDensRows = stitchDensOld.StitchDensity != null ? stitchDensOld.StitchDensity.Rows : this.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;

                // Bands thinner than half a row, once rounded, are dropped.
                var rows = (int)Math.Round(stitchDensRows * (stitchDensOld.EndYInCm - stitchDensOld.StartYInCm) / stitchDens, MidpointRounding.AwayFromZero);

                if (rows > 0)
                {
                    stitchDensAreaList.Add(stitchDensOld);
                }
            }

            // With no usable bands left, one base-density band spans the whole range.
            if (stitchDensAreaList.Count == 0)
            {
                stitchDensAreaList.Add(new GradingCalculationKnittingRanges(lineBottomPosition, lineTopPosition, stitchDensityBase, 0, null));
            }
            else
            {
                // itmEndIndex counts the original bands; it is raised by one with each insertion
                // so that the loop still reaches all of them.
                var itmEndIndex = stitchDensAreaList.Count;
                var startYPos = lineBottomPosition;

                for (var i = 0; i < itmEndIndex; i++)
                {
                    // A gap before this band is filled unless it rounds to zero base rows. For
                    // example, 0.1 cm at 30 rows per 10 cm gives 0.3, which rounds to 0, and the
                    // band's start is then stretched down.
                    if (!stitchDensAreaList[i].StartYInCm.Equals(startYPos))
                    {
                        var rows = (int)Math.Round(stitchDensityBase.Rows * (stitchDensAreaList[i].StartYInCm - startYPos) / stitchDens, MidpointRounding.AwayFromZero);
                        if (rows == 0)
                        {
                            stitchDensAreaList[i].StartYInCm = startYPos;
                            startYPos = stitchDensAreaList[i].EndYInCm;
                            continue;
                        }

                        // The inserted gap band pushes the current band to i + 1, so i is advanced
                        // past it and startYPos continues from its end.
                        stitchDensAreaList.Insert(i, new GradingCalculationKnittingRanges(startYPos, stitchDensAreaList[i].StartYInCm, stitchDensityBase, 0, null));

                        startYPos = stitchDensAreaList[i + 1].EndYInCm;
                        ++itmEndIndex;
                        ++i;

                        continue;
                    }

                    startYPos = stitchDensAreaList[i].EndYInCm;
                }

                // The top end is handled the same way: a gap thinner than half a row stretches the
                // last band up to the top, and a larger gap gets a base-density band appended.
                if (!stitchDensAreaList[itmEndIndex - 1].EndYInCm.Equals(lineTopPosition))
                {
                    var rows = (int)Math.Round(stitchDensityBase.Rows * (lineTopPosition - stitchDensAreaList[itmEndIndex - 1].EndYInCm) / stitchDens, MidpointRounding.AwayFromZero);
                    if (rows == 0)
                    {
                        stitchDensAreaList[itmEndIndex - 1].EndYInCm = lineTopPosition;
                        return stitchDensAreaList;
                    }

                    stitchDensAreaList.Add(new GradingCalculationKnittingRanges(stitchDensAreaList[itmEndIndex - 1].EndYInCm, lineTopPosition, stitchDensityBase, 0, null));
                }
            }

            return stitchDensAreaList;
        }

        /// <summary>
        /// Public entry point that sets the shared shape view model and then recomputes every mark
        /// position.
        /// </summary>
        public void UpdateGradingPointMarks(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            this.SingleShapeDataViewModel = singleShapeDataViewModel;
            this.UpdateGradingPointMarks();
        }
    }
}
