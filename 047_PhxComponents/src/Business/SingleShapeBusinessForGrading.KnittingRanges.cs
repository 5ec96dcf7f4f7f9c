/*
 * Builds the vertical knitting ranges of a graded shape and converts positions between centimetres
 * and stitch rows across them. GetKnittingRangeAreaForPlacementData turns one placement into a
 * KnittingRangeArea made of one or more consecutive sub-ranges. GetKnittingRanges sweeps areas
 * from GetRawKnittingRangesAreaList in increasing Y; at each position the area with the highest
 * ZIndex wins, and each winning stretch goes to ProcessKnittingRangeArea to build the flat result
 * list. Heights in cm and in rows are converted throughout with cm = rows * StitchDensityTo / Rows
 * and its inverse. The remaining methods snap a cm target onto the start-row raster, or map a
 * stitch row back to cm, by reading StartYInCm, EndYInCm, FirstSpecificRow and LastSpecificRow of
 * the given ranges.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

// ReSharper disable ConstantConditionalAccessQualifier

// ReSharper disable AssignNullToNotNullAttribute

namespace Phx.Components.Business
{
    internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
    {
        /// <summary>
        ///     Gets the absolute Yposition in stitches for ElementAnchour.
        /// </summary>
        /// <param name="stitchDensityAreas">
        ///     The stitch densities.
        /// </param>
        /// <param name="targetYPosInCm">
        ///     The target y position in Cm.
        /// </param>
        /// <param name="shapeElementDataViewModel">
        ///     The shape element view model data.
        /// </param>
        /// <param name="needleStitchDensity">
        ///     The needle stitch density.
        /// </param>
        /// <exception cref="NotImplementedException">
        ///     This Exception should never be thrown.
        /// </exception>
        /// <returns>
        ///     The Yposition in Stitches.
        /// </returns>
        private Tuple<int, double> GetYPositionInStitchesIncludingStartForElementAnchour(IList<GradingCalculationKnittingRanges> stitchDensityAreas, double targetYPosInCm, IShapeElementDataViewModel shapeElementDataViewModel, out double needleStitchDensity)
        {
            // Finds the row on the start-row raster nearest to targetYPosInCm, counted from the
            // first range's start, and returns it with its cm position; needleStitchDensity
            // reports the needle density that applies there. A row is on the raster when (rows -
            // stitchesForStart - startRowHeightFactorOffset) is a multiple of
            // startRowHeightFactor. startRowHeightFactor must be non-zero, because the integer
            // remainders below throw DivideByZeroException otherwise.
            ushort startRowHeightFactor = shapeElementDataViewModel.StartRowHeightFactor;
            ushort startRowHeightFactorOffset = shapeElementDataViewModel.StartRowHeightFactorOffset;
            int stitchesForStart = SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView;

            double stitchDensityTo = SingleShapeDataViewModel.StitchDensityTo;
            // Default needle density, kept when the target lies before the first range or past the
            // last one.
            needleStitchDensity = SingleShapeDataViewModel.StitchDensityX;

            double stitchDensityY = shapeElementDataViewModel.SingleShapeDataViewModel.StitchDensityY;
            double stitchDensityX = shapeElementDataViewModel.SingleShapeDataViewModel.StitchDensityX;

            // An empty list is rejected here, before First() and Last() are used below.
            if (stitchDensityAreas.Any() == false)
            {
                throw new NotImplementedException();
            }

            int stitches = 0;
            double cm = 0;

            // A target below the first range gives a negative distance, converted with the
            // element's row density and returned without raster snapping.
            if (targetYPosInCm < stitchDensityAreas.First().StartYInCm)
            {
                Tuple<int, double> stitchesAndCmForDistance = CalcStitchesAndCmForDistance(targetYPosInCm - stitchDensityAreas.First().StartYInCm, stitchDensityY);

                stitches = stitchesAndCmForDistance.Item1;
                cm = stitchesAndCmForDistance.Item2;

                return new Tuple<int, double>(stitches, cm);
            }

            // Row count and cm of the last raster row inside the fully passed ranges. Until the
            // accumulated stitches exceed stitchesForStart these stay 0 and 0 cm, so the
            // comparison further down then measures against 0 cm.
            int lastStitchesWithRelevantFactor = 0;

            double lastCmWithRelevantFactor = 0;
            // Initial raster remainder, used when no passed range moved beyond the start rows; for
            // example factor 4 and offset 1 give (4 - 1) % 4 = 3.
            int stitchDiff = (startRowHeightFactor - startRowHeightFactorOffset) % startRowHeightFactor;

            foreach (GradingCalculationKnittingRanges knittingRange in stitchDensityAreas)
            {
                // Ranges are consumed in list order and must be ascending in Y. A range whose end
                // is at or below the target is counted whole, so a target exactly on a range end
                // counts as past that range.
                if (targetYPosInCm >= knittingRange.EndYInCm)
                {
                    stitches += knittingRange.HeightInStitches;
                    cm = knittingRange.EndYInCm;
                    stitchDensityY = knittingRange.StitchDensity.Rows;
                    stitchDensityX = knittingRange.StitchDensity.Needles;

                    // Only rows beyond the start rows take part in the raster. Example: factor 2,
                    // stitchesForStart 0, offset 0 and 13 accumulated stitches give stitchDiff 1
                    // and a last raster row of 12.
                    if (stitches > stitchesForStart)
                    {
                        stitchDiff = (stitches - stitchesForStart - startRowHeightFactorOffset) % startRowHeightFactor;
                        lastStitchesWithRelevantFactor = stitches - stitchDiff;
                        // Steps back stitchDiff rows from the range end, using the row density of
                        // the range just passed.
                        lastCmWithRelevantFactor = cm - stitchDensityTo * stitchDiff / stitchDensityY;
                    }
                    
                    continue;
                }

                // The target lies inside this range: snap it to the raster, measured from this
                // range's start.
                if (targetYPosInCm >= knittingRange.StartYInCm && targetYPosInCm <= knittingRange.EndYInCm)
                {
                    double stitchDensityYOfRangeInCm = knittingRange.StitchDensity.Rows;

                    double baseDiff = targetYPosInCm - knittingRange.StartYInCm;
                    // Rounds the row distance, shifted by stitchDiff, to a multiple of the factor,
                    // then removes the shift. Example: Rows 40, StitchDensityTo 10, baseDiff 1.3
                    // cm, stitchDiff 1, factor 2: 5.2 + 1 = 6.2, 6.2 / 2 = 3.1 rounds to 3, 3 * 2
                    // - 1 = 5 rows, which is 10 * 5 / 40 = 1.25 cm above StartYInCm.
                    int stitchDiffRelativeToRasterGeneration = (int)Math.Round(((stitchDensityYOfRangeInCm * baseDiff) / stitchDensityTo + stitchDiff) / startRowHeightFactor, MidpointRounding.AwayFromZero) * startRowHeightFactor - stitchDiff;
                    double stitchDiffInTatsches = stitchDensityTo * stitchDiffRelativeToRasterGeneration / stitchDensityYOfRangeInCm;
                    double posYForDiffInCm = knittingRange.StartYInCm + stitchDiffInTatsches;

                    // Keeps whichever candidate lies nearer to the target; on a tie the raster row
                    // inside the current range wins.
                    if (Math.Abs(targetYPosInCm - lastCmWithRelevantFactor) < Math.Abs(posYForDiffInCm - targetYPosInCm))
                    {
                        // the last factor stitch is more near to the current position 
                        needleStitchDensity = stitchDensityX;

                        return new Tuple<int, double>(lastStitchesWithRelevantFactor, lastCmWithRelevantFactor);
                    }

                    // The needle density of the range that contains the result.
                    needleStitchDensity = knittingRange.StitchDensity.Needles;

                    return new Tuple<int, double>(stitches + stitchDiffRelativeToRasterGeneration, posYForDiffInCm);
                }
            }

            // A target above the last range adds the remaining distance, converted with the
            // element's row density, without raster snapping.
            if (targetYPosInCm > stitchDensityAreas.Last().EndYInCm)
            {
                Tuple<int, double> stitchesAndCmForDistance = CalcStitchesAndCmForDistance(targetYPosInCm - stitchDensityAreas.Last().EndYInCm, shapeElementDataViewModel.SingleShapeDataViewModel.StitchDensityY);

                stitches += stitchesAndCmForDistance.Item1;
                cm += stitchesAndCmForDistance.Item2;
                needleStitchDensity = SingleShapeDataViewModel.StitchDensityX;
            }

            // Also reached when the target falls in a gap between two ranges; the result is then
            // the end of the last fully passed range.
            return new Tuple<int, double>(stitches, cm);
        }

        private void CalculateKnittingRanges()
        {
            // Asks for the full list (not density-only, no re-initialisation, with GKS view data)
            // and hands it to CreateRangeAttributes.
            IList<GradingCalculationKnittingRanges> _stitchDensities = this.GetKnittingRanges(false, false, true);

            CreateRangeAttributes(_stitchDensities);
        }

        private static bool EqualStitchDensities(ITableItemStitchDensityViewModel stitchDensity1, ITableItemStitchDensityViewModel stitchDensity2)
        {
            // Returns false when either side is null, even when both are null.
            if (stitchDensity1 == null || stitchDensity2 == null)
            {
                return false;
            }

            if (ReferenceEquals(stitchDensity1, stitchDensity2))
            {
                return true;
            }

            // Densities match only when Needles and Rows are exactly equal as doubles.
            return stitchDensity1.Needles.Equals(stitchDensity2.Needles) && stitchDensity1.Rows.Equals(stitchDensity2.Rows);
        }

        /// <summary>
        ///     The get knitting range area for placement data.
        /// </summary>
        /// <param name="init">
        ///     The initialize ?
        /// </param>
        /// <param name="knittingRangePlacementData">
        ///     The knittingrange placement data view model.
        /// </param>
        /// <returns>
        ///     The KnittingRangeArea.
        /// </returns> 
        private KnittingRangeArea GetKnittingRangeAreaForPlacementData(bool init, IKnittingRangePlacementDataViewModel knittingRangePlacementData)
        {
            // The raster data is reset before the empty-key check, so an init call resets it even
            // when null is returned afterwards.
            if (init)
            {
                knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.IsInitializing = true;
                knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.YPositionInCm = 0;
                knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.YPositionInStitches = 0;
                knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.YSteppingsInCm = null;
                knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.YSteppingsInStitches = null;
            }

            ITableItemRefPositionInfoBaseViewModel refPositionInfoBaseViewModel = knittingRangePlacementData.TableItemPositionInfoBaseViewModel;
            ITableItemKnittingRangeViewModel tableKnittingRangeItem = knittingRangePlacementData.KnittingRangeViewModel;
            KnittingRangeArea knittingRangeArea = new KnittingRangeArea(tableKnittingRangeItem, knittingRangePlacementData);
            List<GradingCalculationKnittingRanges> ranges = new List<GradingCalculationKnittingRanges>();

            // A placement without a knitting-range key yields no area.
            if (Equals(knittingRangePlacementData.KnittingRangeTableItemKey.Key, Key16.Empty.Key))
            {
                return null;
            }

            double posY;
            double endY = 0;

            // While initialising, the start is derived from the reference position or shape mark;
            // otherwise the stored raster YPositionInCm is used and the range runs one
            // KnittingHeight.Height above it.
            if (knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.IsInitializing)
            {
                // Outside placement: the range starts at the reference and grows upward; endY
                // stays 0 here and is read only on the inside path.
                if (!knittingRangePlacementData.IsInside)
                {
                    if (Equals(knittingRangePlacementData.ShapeMarkKey.Key, Key16.Empty.Key))
                    {
                        // An absolute Y of exactly 0 is taken as unset, and the target position is
                        // used instead.
                        posY = refPositionInfoBaseViewModel.AbsolutePositionInCm.Y.Equals(0)
                                ? refPositionInfoBaseViewModel.TargetPositionInCm.Y + knittingRangePlacementData.CalculatedOffsetInCm
                                : refPositionInfoBaseViewModel.AbsolutePositionInCm.Y + knittingRangePlacementData.CalculatedOffsetInCm;
                    }
                    else
                    {
                        ITableItemShapeMarkViewModel refShapeMarkViewModel = knittingRangePlacementData.ShapeMarkViewModel;
                        posY = refShapeMarkViewModel.OffsetInUnitAtShapeLine.Y + knittingRangePlacementData.CalculatedOffsetInCm;
                    }
                }
                else
                {
                    // Inside placement: the range ends at the reference and starts
                    // KnittingHeight.Height below it.
                    if (Equals(knittingRangePlacementData.ShapeMarkKey.Key, Key16.Empty.Key))
                    {
                        posY = refPositionInfoBaseViewModel.AbsolutePositionInCm.Y.Equals(0)
                                    ? refPositionInfoBaseViewModel.TargetPositionInCm.Y + knittingRangePlacementData.CalculatedOffsetInCm - knittingRangePlacementData.KnittingHeight.Height
                                    : refPositionInfoBaseViewModel.AbsolutePositionInCm.Y + knittingRangePlacementData.CalculatedOffsetInCm - knittingRangePlacementData.KnittingHeight.Height;

                        endY = posY + knittingRangePlacementData.KnittingHeight.Height;
                    }
                    else
                    {
                        ITableItemShapeMarkViewModel refShapeMarkViewModel = knittingRangePlacementData.ShapeMarkViewModel;
                        posY = refShapeMarkViewModel.OffsetInUnitAtShapeLine.Y + knittingRangePlacementData.CalculatedOffsetInCm - knittingRangePlacementData.KnittingHeight.Height;
                        endY = refShapeMarkViewModel.OffsetInUnitAtShapeLine.Y + knittingRangePlacementData.CalculatedOffsetInCm;
                    }
                }
            }
            else
            {
                posY = knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.YPositionInCm;
                endY = posY + knittingRangePlacementData.KnittingHeight.Height;
            }

            // Without sub-types the whole height becomes a single range.
            if (!knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Any())
            {
                ITableItemStitchDensityViewModel item = knittingRangePlacementData.KnittingRangeViewModel.StitchDensityViewModel;

                // A height of zero or fewer stitches yields no area.
                if (knittingRangePlacementData.KnittingHeight.HeightInStitches <= 0)
                {
                    return null;
                }

                if (item == null)
                {
                    // Falls back to the fabric piece's pattern density when the range type has
                    // none.
                    item = refPositionInfoBaseViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;
                }

                GradingCalculationKnittingRanges gradingKnittingRange = new GradingCalculationKnittingRanges(posY, posY + knittingRangePlacementData.KnittingHeight.Height, item, knittingRangePlacementData.ZIndex, knittingRangePlacementData)
                {
                    HeightInStitches = knittingRangePlacementData.KnittingHeight.HeightInStitches,
                    IsRoundedOnTours = tableKnittingRangeItem.IsRoundedOnTours,
                    GroupGuid = knittingRangePlacementData.Id,
                    KnittingRangeType = knittingRangePlacementData.KnittingRangeViewModel
                };
                ranges.Add(gradingKnittingRange);
                knittingRangeArea.Areas.Add(new KeyValuePair<ITableItemKnittingRangeViewModel, GradingCalculationKnittingRanges>(tableKnittingRangeItem, gradingKnittingRange));

                return knittingRangeArea;
            }

            // Sub-types are repeated in turn until HeightInStitches is used up, and the last piece
            // is cut short. Example: height 10 with A = 4 and B = 3 gives A 4, B 3, A 3; an inside
            // placement walks the sub-types in reverse, giving B 3, A 4, B 3 from the top down.
            int heightInStitchesForCondition = 0;
            bool isInside = knittingRangePlacementData.IsInside;
            int indexSub = 0;
            ITableKnittingRangeViewModel tableKnittingRangeViewModel = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel;
            ITableStitchDensityViewModel tableStitchDensityViewModel = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel;
            ITableRefStitchDensity tableStitchDensity = tableStitchDensityViewModel.DataTable;

            while (indexSub < knittingRangePlacementData.KnittingHeight.HeightInStitches)
            {
                for (int i = 0; i < knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Count(); i++)
                {
                    // Inside placements walk the sub-types from the last one, because their pieces
                    // are stacked downward from endY.
                    int calcI = isInside ? knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.Count() - i - 1 : i;
                    Key16 subKey = knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.ElementAt(calcI).Key;
                    // With duplicate keys in the sub-type list, the height of the first entry with
                    // that key is used.
                    KnittingHeight subKnittingRangetypeHeight = knittingRangePlacementData.SubKnittingRangeTypeHeightsNew.First(p => p.Key.Key == subKey.Key);
                    ITableItemKnittingRangeViewModel knittingRangeTableItem = tableKnittingRangeViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(subKnittingRangetypeHeight.Key));

                    if (knittingRangeTableItem == null)
                    {
                        // Every sub-type key must exist in the grading knitting-range table.
                        throw new Exception("knittingRangeTableItem is null");
                    }

                    Key16 stitchDensitiyKey = knittingRangeTableItem.StitchDensityKey;
                    // The physical key, with the fabric pattern key as fallback, decides the
                    // height conversion; the displayed density below is looked up by the raw key
                    // and falls back to the pattern view model.
                    Key16 physicalStitchDensityKey = !knittingRangeTableItem.StitchDensityKey.Equals(Key16.Empty)
                                                             ? knittingRangeTableItem.StitchDensityKey
                                                             : SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternKey;

                    // Indexer lookup in the stitch density table, so the physical key must be
                    // present there.
                    double stitchDensityY_physicalValue = tableStitchDensity[physicalStitchDensityKey].Rows;
                    double stitchDensityTo = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

                    // Counts pieces from 1; the count becomes IndexofSubArea of the new range.
                    heightInStitchesForCondition += 1;

                    // The final piece takes only the rows that remain.
                    int heightInStitches = Math.Min(subKnittingRangetypeHeight.HeightInStitches, knittingRangePlacementData.KnittingHeight.HeightInStitches - indexSub);
                    // Example: 8 rows with StitchDensityTo 10 and Rows 40 give 8 * 10 / 40 = 2 cm.
                    double height = heightInStitches * stitchDensityTo / stitchDensityY_physicalValue;

                    ITableItemStitchDensityViewModel usedStitchDensity = tableStitchDensityViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(stitchDensitiyKey.Key)) ?? refPositionInfoBaseViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;

                    // Inside pieces hang below the current endY, which then moves down by the
                    // piece height; outside pieces sit above posY, which moves up.
                    if (isInside)
                    {
                        GradingCalculationKnittingRanges knittingRange2 = new GradingCalculationKnittingRanges(endY - height, endY, usedStitchDensity, knittingRangePlacementData.ZIndex, knittingRangePlacementData)
                        {
                            HeightInStitches = heightInStitches,
                            IsRoundedOnTours = knittingRangeTableItem.IsRoundedOnTours,
                            IndexofSubArea = heightInStitchesForCondition,
                            GroupGuid = knittingRangePlacementData.Id,
                            KnittingRangeType = knittingRangeTableItem
                        };
                        ranges.Add(knittingRange2);
                        endY -= height;
                    }
                    else
                    {
                        GradingCalculationKnittingRanges knittingRange = new GradingCalculationKnittingRanges(posY, posY + height, usedStitchDensity, knittingRangePlacementData.ZIndex, knittingRangePlacementData)
                        {
                            HeightInStitches = heightInStitches,
                            IsRoundedOnTours = knittingRangeTableItem.IsRoundedOnTours,
                            IndexofSubArea = heightInStitchesForCondition,
                            GroupGuid = knittingRangePlacementData.Id,
                            KnittingRangeType = knittingRangeTableItem
                        };
                        ranges.Add(knittingRange);
                        posY += height;
                    }

                    indexSub += heightInStitches;

                    // Stops once the placement height is reached; the outer while then ends too.
                    if (indexSub >= knittingRangePlacementData.KnittingHeight.HeightInStitches)
                    {
                        break;
                    }
                }
            }

            // Sorting by StartYInCm puts downward-built inside pieces into ascending Y order in
            // Areas.
            foreach (GradingCalculationKnittingRanges gradingKnittingRange in ranges.OrderBy(item => item.StartYInCm).ToList())
            {
                ITableItemKnittingRangeViewModel currentTableKnittingRangeItem = gradingKnittingRange.KnittingRangeType;
                knittingRangeArea.Areas.Add(new KeyValuePair<ITableItemKnittingRangeViewModel, GradingCalculationKnittingRanges>(currentTableKnittingRangeItem, gradingKnittingRange));
            }

            return knittingRangeArea;
        }

        private IList<GradingCalculationKnittingRanges> GetKnittingRanges(bool stitchDensitiesOnly, bool init, bool generateGksViewData)
        {
            // Upper limit used to clamp the sweep's starting cm position.
            double shapeEnd = GetMaxAbsolutYPositionAfterRasterizeForStart();

            List<KnittingRangeArea> list = GetRawKnittingRangesAreaList(init);
            // Copy taken before the sweep, because the loop removes areas from list;
            // GenerateGksViewData receives the full set.
            List<KnittingRangeArea> listWork = list.ToList();

            List<GradingCalculationKnittingRanges> result = new List<GradingCalculationKnittingRanges>();

            // With no areas the result stays empty, but view data for empty areas can still be
            // generated.
            if (!list.Any())
            {
                if (generateGksViewData)
                {
                    this.GenerateGksViewDataForEmptyAreas(result);
                }

                return result;
            }

            // Start row and end cm of each placement, keyed by placement Id, for
            // GenerateGksViewData.
            Dictionary<Guid, int> stitchYPosDict = new Dictionary<Guid, int>();
            Dictionary<Guid, double> cmYPosDict = new Dictionary<Guid, double>();

            // Gaps between areas are converted with the fabric pattern's row density, not with any
            // range's own density.
            double densityDevider = SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;
            double densityMultiplier = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

            // The sweep starts at the Start of the first area in the list.
            double actPos = list[0].Start;

            double cmActPos = Math.Min(actPos, shapeEnd);

            // The sign of stitchActPos marks whether rows have been counted yet; a non-positive
            // value is replaced by deltaStitch + 1 at the next area start.
            int stitchActPos = actPos < shapeEnd ? -1 : 1;

            List<KnittingRangeArea> activeKnittingRangeAreas = new List<KnittingRangeArea>();
            KnittingRangeArea activeKnittingRangeArea = null;

            // i counts areas removed from the sweep and the loop ends when all j are gone, or
            // earlier when no further intersection exists.
            for (int i = 0, j = list.Count; i != j; )
            {
                if (activeKnittingRangeArea == null)
                {
                    activeKnittingRangeAreas.AddRange(list.Where(kra => kra.Start.Equals(actPos)));
                    // The area with the highest ZIndex is active; on a tie the first one added
                    // wins.
                    activeKnittingRangeArea = activeKnittingRangeAreas.FirstOrDefault(area => area.ZIndex == activeKnittingRangeAreas.Max(a => a.ZIndex));

                    // Rounds the cm gap up to this start into whole rows. Example: cmActPos 5,
                    // actPos 7, Rows 40, StitchDensityTo 10 give round(2 * 40 / 10) = 8 rows.
                    int deltaStitch = (int)Math.Round((actPos - cmActPos) * densityDevider / densityMultiplier);

                    if (stitchActPos > 0)
                    {
                        stitchActPos += deltaStitch;
                    }
                    else
                    {
                        stitchActPos = deltaStitch + 1;
                    }

                    // The cm position advances by the rounded rows only, here 8 * 10 / 40 = 2 cm,
                    // so it stays on whole rows.
                    cmActPos += (deltaStitch * densityMultiplier) / densityDevider;

                    actPos = GetNextIntersectionPosition(list, activeKnittingRangeAreas);
                }
                else
                {
                    // Areas ending at or below the current position leave the sweep; only the
                    // active one produces output.
                    foreach (KnittingRangeArea knittingRangeArea in activeKnittingRangeAreas.Where(kra => kra.End <= actPos).ToList())
                    {
                        if (ReferenceEquals(knittingRangeArea, activeKnittingRangeArea))
                        {
                            // ProcessKnittingRangeArea fills result, advances stitchActPos through
                            // ref, and returns the new cm position.
                            cmActPos = ProcessKnittingRangeArea(activeKnittingRangeArea, shapeEnd, cmActPos, actPos, result, ref stitchActPos, generateGksViewData);

                            activeKnittingRangeArea = null;
                            activeKnittingRangeAreas.Remove(knittingRangeArea);
                            list.Remove(knittingRangeArea);

                            if (knittingRangeArea != null && !stitchDensitiesOnly)
                            {
                                // Dictionary.Add throws on a repeated key, so each placement Id
                                // may end as the active area only once.
                                cmYPosDict.Add(knittingRangeArea.KnittingRangePlacementDataViewModel.Id, cmActPos);
                            }

                            if (activeKnittingRangeAreas.Any())
                            {
                                // The highest remaining ZIndex takes over from here.
                                activeKnittingRangeArea = activeKnittingRangeAreas.FirstOrDefault(area => area.ZIndex == activeKnittingRangeAreas.Max(a => a.ZIndex));
                            }
                        }
                        else
                        {
                            // An area hidden by a higher ZIndex for the rest of its span ends
                            // without producing output.
                            activeKnittingRangeAreas.Remove(knittingRangeArea);
                            list.Remove(knittingRangeArea);
                        }

                        i++;
                    }

                    // Areas beginning exactly at the current position join the active set.
                    List<KnittingRangeArea> foundStartingKnittingRangeAreas = list.Where(kra => kra.Start.Equals(actPos)).ToList();

                    if (foundStartingKnittingRangeAreas.Any())
                    {
                        if (activeKnittingRangeArea != null)
                        {
                            // A starting area with a higher ZIndex interrupts the active one, so
                            // the active area is processed up to actPos first.
                            if (foundStartingKnittingRangeAreas.Max(kra => kra.ZIndex) > activeKnittingRangeArea.ZIndex)
                            {
                                cmActPos = ProcessKnittingRangeArea(activeKnittingRangeArea, shapeEnd, cmActPos, actPos, result, ref stitchActPos, generateGksViewData);
                            }
                        }

                        activeKnittingRangeAreas.AddRange(foundStartingKnittingRangeAreas);
                        activeKnittingRangeArea = activeKnittingRangeAreas.FirstOrDefault(area => area.ZIndex == activeKnittingRangeAreas.Max(a => a.ZIndex));

                        // The start row is recorded only the first time a placement becomes
                        // active.
                        if (activeKnittingRangeArea != null && !stitchDensitiesOnly && !stitchYPosDict.ContainsKey(activeKnittingRangeArea.KnittingRangePlacementDataViewModel.Id))
                        {
                            stitchYPosDict.Add(activeKnittingRangeArea.KnittingRangePlacementDataViewModel.Id, stitchActPos);
                        }
                    }

                    actPos = GetNextIntersectionPosition(list, activeKnittingRangeAreas);

                    // double.MaxValue means no further start or end position remains.
                    if (actPos.Equals(double.MaxValue))
                    {
                        break;
                    }
                }
            }

            if (generateGksViewData)
            {
                GenerateGksViewData(listWork, stitchYPosDict, result, cmYPosDict, densityMultiplier);
                GenerateGksViewDataForEmptyAreas(result);
            }

            // In density-only mode, ranges without a density or with the fabric pattern density
            // are dropped, and touching ranges with equal densities are merged.
            if (stitchDensitiesOnly && result.Count > 0)
            {
                ITableItemStitchDensityViewModel fabricPatternStitchDensity = SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel;

                List<GradingCalculationKnittingRanges> compressedResult = new List<GradingCalculationKnittingRanges>();

                foreach (GradingCalculationKnittingRanges item in result)
                {
                    if (item.StitchDensity != null && !EqualStitchDensities(fabricPatternStitchDensity, item.StitchDensity))
                    {
                        GradingCalculationKnittingRanges lastItemWithCD = compressedResult.LastOrDefault();

                        if (lastItemWithCD != null)
                        {
                            // Merges only when the previous kept range ends exactly where this one
                            // starts. Example: 0 to 2 cm with 8 rows and 2 to 3 cm with 4 rows,
                            // same density, become 0 to 3 cm with 12 rows.
                            if (lastItemWithCD.EndYInCm.Equals(item.StartYInCm) && EqualStitchDensities(lastItemWithCD.StitchDensity, item.StitchDensity))
                            {
                                // Extends the kept object in place; that object is also an element
                                // of result.
                                lastItemWithCD.EndYInCm = item.EndYInCm;
                                lastItemWithCD.LastSpecificRow = item.LastSpecificRow;
                                lastItemWithCD.HeightInStitches += item.HeightInStitches;

                                continue;
                            }
                        }

                        compressedResult.Add(item);
                    }
                }

                return compressedResult;
            }

            return result;
        }

        /// <summary>
        /// Calculates the knitting Ranges in Cm instead of stitches.
        /// </summary>
        /// <param name="stitchDensityAreas">
        /// The stitch density areas to use.
        /// </param>
        /// <param name="originList">
        /// The origin list.
        /// </param>
        /// <param name="result">
        /// The result value
        /// </param>
        private void CalculateKnittingRangesInCm(IList<GradingCalculationKnittingRanges> stitchDensityAreas, List<KnittingRangeArea> originList, IList<GradingCalculationKnittingRanges> result)
        {
            // Rewrites cm bounds from row numbers: the start is the position of the row before
            // FirstSpecificRow and the end is the position of LastSpecificRow. Each lookup reads
            // the StartYInCm that the matching density area holds at that moment.
            foreach (KnittingRangeArea knittingRangeArea in originList)
            {
                foreach (KeyValuePair<ITableItemKnittingRangeViewModel, GradingCalculationKnittingRanges> currentValue in knittingRangeArea.Areas)
                {
                    // FirstSpecificRow 1 looks up row 0, which gives 0 unless some density area
                    // covers row 0.
                    currentValue.Value.StartYInCm = GetAbsoluteCmPositionYForStitchPosition(currentValue.Value.FirstSpecificRow - 1, stitchDensityAreas);
                    currentValue.Value.EndYInCm = GetAbsoluteCmPositionYForStitchPosition(currentValue.Value.LastSpecificRow, stitchDensityAreas);
                }
            }

            foreach (GradingCalculationKnittingRanges currentKnittingRange in result)
            {
                currentKnittingRange.StartYInCm = GetAbsoluteCmPositionYForStitchPosition(currentKnittingRange.FirstSpecificRow - 1, stitchDensityAreas);
                currentKnittingRange.EndYInCm = GetAbsoluteCmPositionYForStitchPosition(currentKnittingRange.LastSpecificRow, stitchDensityAreas);
            }
        }

        /// <summary>
        /// Gets the absolute Cm Y Position for the given stitch Position.
        /// </summary>
        /// <param name="stitchPositionY">
        /// The stitch Position Y.
        /// </param>
        /// <param name="stitchDensityAreas">
        /// The stitch Density Areas.
        /// </param>
        /// <returns>
        /// The double Y Position.
        /// </returns>
        private double GetAbsoluteCmPositionYForStitchPosition(int stitchPositionY, IList<GradingCalculationKnittingRanges> stitchDensityAreas)
        {
            double stitchDensityTo = this.SingleShapeDataViewModel.StitchDensityTo;

            // Picks the first area whose FirstSpecificRow to LastSpecificRow span contains the
            // row, with both ends inclusive.
            GradingCalculationKnittingRanges currentDensitiy = stitchDensityAreas.FirstOrDefault(
                a =>
                    a.FirstSpecificRow <= stitchPositionY &&
                    !(a.LastSpecificRow < stitchPositionY));

            // A row outside every area maps to 0.
            if (currentDensitiy == null)
            {
                return 0;
            }

            // Example: StartYInCm 10, FirstSpecificRow 41, Rows 40, StitchDensityTo 10 and row 61
            // give 10 + 10 * 20 / 40 = 15 cm.
            double referencestitchDensity = currentDensitiy.StitchDensity.Rows;

            // add the current heightatStartYCm and the StitchDensityYDistance
            return currentDensitiy.StartYInCm + (stitchDensityTo * (stitchPositionY - currentDensitiy.FirstSpecificRow)) / referencestitchDensity;
        }

        /// <summary>
        /// Gets the absolute Cm X Position for the given stitch Position.
        /// </summary>
        /// <param name="stitchPositionY">
        /// The stitch Position Y.
        /// </param>
        /// <param name="stitchPositionX">
        /// The stitch Position X.
        /// </param>
        /// <param name="stitchDensityAreas">
        /// The stitch Density Areas.
        /// </param>
        /// <returns>
        /// The absolute double X Position.
        /// </returns>
        private double GetAbsoluteCmPositionXForStitchPosition(int stitchPositionY, int stitchPositionX, IList<GradingCalculationKnittingRanges> stitchDensityAreas)
        {
            double stitchDensityTo = this.SingleShapeDataViewModel.StitchDensityTo;

            // The row only selects the density area; the X result does not depend on it otherwise.
            GradingCalculationKnittingRanges currentDensitiy = stitchDensityAreas.FirstOrDefault(
                a =>
                    a.FirstSpecificRow <= stitchPositionY &&
                    !(a.LastSpecificRow < stitchPositionY));

            // A row outside every area maps to 0.
            if (currentDensitiy == null)
            {
                return 0;
            }

            double referencestitchDensity = currentDensitiy.StitchDensity.Needles;

            // Unlike the Y conversion, no start offset is added; for example needle 20 with
            // Needles 40 and StitchDensityTo 10 gives 5 cm.
            return stitchDensityTo * stitchPositionX / referencestitchDensity;
        }
    }
}
