/*
 * Turns a shape's base-element lines into stitch-density ranges and uses them to fill each
 * knitting-range placement's raster data: start row, cm position, and per-segment steppings in cm
 * and stitches with their table keys. GetStitchDensityAreasByBaseElementShapeLines builds the
 * range list that the other methods receive as result. GetStartStitchPosition and
 * GetEndStitchPosition turn a cm position inside a range into a row using that range's
 * FirstSpecificRow and row density. GenerateGksViewData writes the steppings, and
 * GenerateGksViewDataForEmptyAreas then reads their length to flag placements left without any.
 * The raster view models are shared mutable state, so this call order matters.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Business.Grading;
using Phx.Components.Data;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.Business;

internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
{
    /// <summary>
    /// For each area, fills its raster view model with a start row and a list of segments, where
    /// each segment is either an own range item or an empty-key gap. The adjusted dictionaries,
    /// keyed by placement Id, override computed start rows and end positions. stitchDensityTo is
    /// the divisor that turns cm times row density into rows.
    /// </summary>
    private void GenerateGksViewData(List<KnittingRangeArea> originList, Dictionary<Guid, int> adjustedStitchStartRowPosition,
        List<GradingCalculationKnittingRanges> result, Dictionary<Guid, double> adjustedLinearEndYPosition, double stitchDensityTo)
    {
        foreach (var areaElement in originList)
        {
            var placementData = areaElement.KnittingRangePlacementDataViewModel;
            var rasterDateViewModel = placementData.KnittingRangePlacementRasterDataViewModel;
            // Only on the first pass does the cm position come from the area's start. Later runs
            // keep the stored position, which GetStartStitchPosition then reads.
            if (rasterDateViewModel.IsInitializing)
            {
                rasterDateViewModel.YPositionInCm = areaElement.Start;
                rasterDateViewModel.IsInitializing = false;
            }

            // Must be set before the loop below, which filters range items by this row.
            rasterDateViewModel.YPositionInStitches = GetStartStitchPosition(adjustedStitchStartRowPosition, areaElement, result);
            // An adjusted end for this placement replaces the area's own end as the limit of the
            // scan.
            var linearEndPos = adjustedLinearEndYPosition.ContainsKey(placementData.Id)
                ? adjustedLinearEndYPosition[placementData.Id]
                : areaElement.End;
            var steppingsInCm = new List<double>();
            var keys = new List<Key16>();
            var steppingsInStitche = new List<int>();

            //positons innerhalb vom selben Element?
            if (result.All(a => a.KnittingRangePlacementDataViewModel.Id != areaElement.KnittingRangePlacementDataViewModel.Id))
            {
                // No range item belongs to this placement, which is also the case when result is
                // empty. The whole area then becomes one segment made of its summed heights with
                // an empty key.
                rasterDateViewModel.YSteppingsInStitches = new[]
                {
                    areaElement.Areas.Sum(a => a.Value.HeightInStitches)
                };
                rasterDateViewModel.YSteppingsInCm = new[]
                {
                    areaElement.Areas.Sum(a => a.Value.HeightInCm)
                };
                rasterDateViewModel.KnittingRangeTableItemKeys = new[]
                {
                    Key16.Empty
                };
                continue;
            }

            // emptyRowCounter gathers the rows of other placements' items lying between own
            // segments. absolutePosition tracks the cm end of the last own segment and starts at
            // the raster position.
            var emptyRowCounter = 0;
            var entryExists = false;
            var absolutePosition = rasterDateViewModel.YPositionInCm;
            // Only items ending at or after the start row and beginning before the linear end are
            // visited, in result order.
            foreach (var tableItem in result.Where(a => a.LastSpecificRow >= rasterDateViewModel.YPositionInStitches &&
                                                        a.StartYInCm < linearEndPos))
            {
                if (tableItem.KnittingRangePlacementDataViewModel.Id == areaElement.KnittingRangePlacementDataViewModel.Id)
                {
                    // Pending gap rows are flushed as an empty-key segment whose cm height runs
                    // from the previous own end to this item's start.
                    if (emptyRowCounter > 0)
                    {
                        steppingsInStitche.Add(emptyRowCounter);
                        keys.Add(Key16.Empty);
                        steppingsInCm.Add(tableItem.StartYInCm - absolutePosition);
                        emptyRowCounter = 0;
                    }
                    else
                    {
                        // When there is no gap before the first own item, the raster start snaps
                        // to that item's start in cm.
                        if (!entryExists)
                        {
                            rasterDateViewModel.YPositionInCm = tableItem.StartYInCm;
                        }
                    }

                    steppingsInStitche.Add(tableItem.HeightInStitches);
                    steppingsInCm.Add(tableItem.HeightInCm);
                    keys.Add(tableItem.KnittingRangeType.Key);
                    entryExists = true;
                    // Later gaps are measured in cm from this point.
                    absolutePosition = tableItem.EndYInCm;
                    continue;
                }

                // Once a segment or gap has been counted, a foreign item reaching the linear end
                // contributes only the part up to that end, and the scan stops. Example: linear
                // end 30, item start 25, Rows 40 and stitchDensityTo 10 give round(5 * 40 / 10) =
                // 20 rows, added to any pending gap.
                if (entryExists && tableItem.EndYInCm >= linearEndPos)
                {
                    var cmEmptyHeight = linearEndPos - tableItem.StartYInCm;
                    var stitchRowsInMm = tableItem.StitchDensity.Rows;
                    var rowAmount = (int)System.Math.Round(cmEmptyHeight * stitchRowsInMm / stitchDensityTo);
                    emptyRowCounter += rowAmount;
                    // A non-positive total leaves no trailing segment.
                    if (emptyRowCounter <= 0)
                    {
                        break;
                    }

                    // The cm height runs from the last own end to the point reached by the rounded
                    // row count, so it also covers pending gap rows.
                    steppingsInCm.Add((tableItem.StartYInCm + (rowAmount / stitchRowsInMm * stitchDensityTo)) - absolutePosition);
                    keys.Add(Key16.Empty);
                    steppingsInStitche.Add(emptyRowCounter);
                    break;
                }

                // The first counted foreign item adds only the rows from the start row to its last
                // row inclusive. For example, start 10 and last row 19 give 10 rows. After that,
                // each item adds its whole height.
                var lastPos = tableItem.LastSpecificRow;//Bereichsende
                if (rasterDateViewModel.YPositionInStitches <= lastPos)
                {
                    if (!entryExists)
                    {
                        emptyRowCounter += lastPos - rasterDateViewModel.YPositionInStitches + 1;
                        entryExists = true;
                    }
                    else
                    {
                        emptyRowCounter += tableItem.HeightInStitches;
                    }
                }
            }


            // Gap rows still pending when the loop ends without a break are not written.
            rasterDateViewModel.YSteppingsInCm = steppingsInCm.ToArray();
            rasterDateViewModel.KnittingRangeTableItemKeys = keys.ToArray();
            rasterDateViewModel.YSteppingsInStitches = steppingsInStitche.ToArray();
        }
    }

    /// <summary>
    /// Walks every main line of every shape element in SortIndex order. A placement with neither a
    /// range item nor any cm stepping is reset to its table position at row 0 and marked with the
    /// height error. All other placements have the error cleared.
    /// </summary>
    private void GenerateGksViewDataForEmptyAreas(List<GradingCalculationKnittingRanges> result)
    {
        foreach (var shapeElement in SingleShapeDataViewModel.ShapeElementCollection)
        {
            foreach (var shapeLine in shapeElement.TableItemShapeLineCollection.Where(itm=>itm.IsMainLine).OrderBy(itm=>itm.SortIndex))
            {
                foreach (var knittingRangePlacementData in shapeLine.KnittingRangePlacementCollection)
                {
                    if (result.Any(a =>
                            a.KnittingRangePlacementDataViewModel.Id == knittingRangePlacementData.Id) ||
                        knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.YSteppingsInCm.Length> 0  )
                    {
                        knittingRangePlacementData.IsHeightNegativeError = false;
                        continue;
                    }
                    
                    knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.IsInitializing = false;
                    knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.YPositionInCm = knittingRangePlacementData.TableItemPositionInfoBaseViewModel.AbsolutePositionYInCm;
                    knittingRangePlacementData.KnittingRangePlacementRasterDataViewModel.YPositionInStitches = 0;
                    knittingRangePlacementData.IsHeightNegativeError = true;
                }
            }
        }
    }

    /// <summary>
    /// Splits the base element's main lines, up to the highest one, into consecutive ranges, one
    /// per run of equal stitch-density key. The optional argument replaces the stored shape view
    /// model for this and later calls. Example: keys A, A, B yield two ranges, the second starting
    /// at the cm position reached when B appears.
    /// </summary>
    internal List<GradingCalculationKnittingRanges> GetStitchDensityAreasByBaseElementShapeLines(ISingleShapeDataViewModel? singleShapeDataViewModel = null)
    {
        var result = new List<GradingCalculationKnittingRanges>();
        if (singleShapeDataViewModel != null)
        {
            SingleShapeDataViewModel = singleShapeDataViewModel;
        }
        var baseElement = SingleShapeDataViewModel.BaseShapeElementDataViewModel;
        // Max throws on an empty sequence, so the base element needs at least one non-sub line.
        // The first line at that Y marks where the walk stops.
        var maxY = baseElement.TableItemShapeLineCollection.Where(sl => !sl.IsSubLine).Select(sl => sl.AbsolutePositionInCm.Y).Max();
        var highestShapeLine = baseElement.TableItemShapeLineCollection.First(sl => Equals(sl.AbsolutePositionInCm.Y, maxY));

        //Hauptlinien, die der Basiselemnte angehören. Nicht aber die des eventuell angehängen Sub-Elements (bzw. der angehängten Sub-Elementen)

        var knittingRange = new GradingCalculationKnittingRanges();
        // An empty key means no density has been chosen yet. Lines with an empty key stay in the
        // current range.
        var currentStitchDensityKey = Key16.Empty;

        double absoluteHeightInCmPosition = 0;
        int absoluteHeightInStitchesPosition = 0;

        foreach (var mainLine in baseElement.TableItemShapeLineCollection.Where(mainLine => mainLine.IsMainLine)
                     .OrderBy(mainLine => mainLine.SortIndex))
        {
            // A main line with sub lines is measured through them instead. Each sub line adds its
            // size times GroupFactor, and a key change closes the current range first.
            if (mainLine.SubTableItemShapeLineCollection.Any())
            {
                foreach (var element in mainLine.SubTableItemShapeLineCollection.OrderBy(mainLine => mainLine.SortIndex))
                {
                    // The first non-empty key sets the density of the initial range without
                    // closing it. First throws if the density table holds no item with that key.
                    if (currentStitchDensityKey.Key == Key16.Empty.Key && (element.StitchDensityKey.Key != Key16.Empty.Key))
                    {
                        currentStitchDensityKey = element.StitchDensityKey;
                        knittingRange.StitchDensity = SingleShapeDataViewModel.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.First(itm => currentStitchDensityKey.Key == itm.DataItem.Key);
                    }

                    if (currentStitchDensityKey.Key != element.StitchDensityKey.Key && (element.StitchDensityKey.Key != Key16.Empty.Key))
                    {
                        knittingRange.EndYInCm = absoluteHeightInCmPosition;
                        knittingRange.HeightInStitches = absoluteHeightInStitchesPosition;
                        result.Add(knittingRange);
                        // The stitch count restarts for each range while the cm position keeps
                        // running, so the new range starts where the old one ended.
                        absoluteHeightInStitchesPosition = 0;
                        knittingRange = new GradingCalculationKnittingRanges() { StartYInCm = absoluteHeightInCmPosition };
                        currentStitchDensityKey = element.StitchDensityKey;
                        knittingRange.StitchDensity = SingleShapeDataViewModel.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.First(itm => currentStitchDensityKey.Key == itm.DataItem.Key);
                    }

                    absoluteHeightInCmPosition += element.LineSizeYInCm * element.GroupFactor;
                    absoluteHeightInStitchesPosition += element.LineSizeYInStitches * element.GroupFactor;
                }

                // Lines sorted after the highest line are never read.
                if (mainLine == highestShapeLine)
                {
                    break;
                }

                continue;
            }

            // Main lines with zero stitch height change neither position nor density.
            if (mainLine.LineSizeYInStitches != 0)
            {
                if (currentStitchDensityKey.Key == Key16.Empty.Key && (mainLine.StitchDensityKey.Key != Key16.Empty.Key))
                {
                    currentStitchDensityKey = mainLine.StitchDensityKey;
                    knittingRange.StitchDensity = SingleShapeDataViewModel.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.First(itm => currentStitchDensityKey.Key == itm.DataItem.Key);
                }

                if (currentStitchDensityKey.Key != mainLine.StitchDensityKey.Key && (mainLine.StitchDensityKey.Key != Key16.Empty.Key))
                {
                    knittingRange.EndYInCm = absoluteHeightInCmPosition;
                    knittingRange.HeightInStitches = absoluteHeightInStitchesPosition;
                    result.Add(knittingRange);
                    absoluteHeightInStitchesPosition = 0;
                    knittingRange = new GradingCalculationKnittingRanges() { StartYInCm = absoluteHeightInCmPosition };
                    currentStitchDensityKey = mainLine.StitchDensityKey;
                    knittingRange.StitchDensity = SingleShapeDataViewModel.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items.First(itm => currentStitchDensityKey.Key == itm.DataItem.Key);
                }

                // Here the cm position is taken as the line's absolute Y rather than summed as for
                // sub lines.
                absoluteHeightInCmPosition = mainLine.AbsolutePositionInCm.Y;
                absoluteHeightInStitchesPosition += mainLine.LineSizeYInStitches;
            }

            if (mainLine == highestShapeLine)
            {
                break;
            }
        }

        // The open range is always added, so result holds at least one item even when no density
        // key was ever found.
        knittingRange.EndYInCm = absoluteHeightInCmPosition;
        knittingRange.HeightInStitches = absoluteHeightInStitchesPosition;

        result.Add(knittingRange);
        return result;
    }

    /// <summary>
    /// An adjusted value wins. Otherwise the placement's own range item converts the raster cm
    /// offset from that item's start. Otherwise the range whose span [StartYInCm, EndYInCm) covers
    /// the area's start is used, and failing that the result is 0. Example: FirstSpecificRow 40,
    /// offset 2 cm, Rows 30 and StitchDensityTo 10 give 40 + round(6) = 46. Midpoints round away
    /// from zero.
    /// </summary>
    private int GetStartStitchPosition(Dictionary<Guid, int> adjustedStitchStartRowPosition,
        KnittingRangeArea knittingRangeArea, List<GradingCalculationKnittingRanges> result)
    {
        if (adjustedStitchStartRowPosition.ContainsKey(knittingRangeArea.KnittingRangePlacementDataViewModel.Id))
        {
            return adjustedStitchStartRowPosition[knittingRangeArea.KnittingRangePlacementDataViewModel.Id];
        }

        var rasterDateViewModel = knittingRangeArea.KnittingRangePlacementDataViewModel.KnittingRangePlacementRasterDataViewModel;
        var stitchDensityTo = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
        var gkItem = result.FirstOrDefault(a => a.KnittingRangePlacementDataViewModel.Id == knittingRangeArea.KnittingRangePlacementDataViewModel.Id);
        
        if (gkItem != null)
        {
            // The offset is measured from the raster position, which GenerateGksViewData may
            // already have moved to the range start.
            var absolutePosition = rasterDateViewModel.YPositionInCm - gkItem.StartYInCm;
            return
                gkItem.FirstSpecificRow +
                (int)System.Math.Round(gkItem.StitchDensity.Rows * absolutePosition / stitchDensityTo, MidpointRounding.AwayFromZero);
        }
        
        gkItem = result.FirstOrDefault(a=>a.StartYInCm <= knittingRangeArea.Start && a.EndYInCm > knittingRangeArea.Start);
        
        if (gkItem != null)
        {
            var absolutePosition = knittingRangeArea.Start - gkItem.StartYInCm;
            return
                gkItem.FirstSpecificRow +
                (int)System.Math.Round(gkItem.StitchDensity.Rows * absolutePosition / stitchDensityTo, MidpointRounding.AwayFromZero);
        }
        
        return 0;
    }

    /// <summary>
    /// Applies the same conversion to the raster position plus the knitting height. That point must
    /// lie strictly inside a range, so a point on a range boundary or outside every range yields 0.
    /// </summary>
    private int GetEndStitchPosition(Dictionary<Guid, int> adjustedStitchEndRowPosition, IKnittingRangePlacementDataViewModel placementData,
        List<GradingCalculationKnittingRanges> result)
    {
        if (adjustedStitchEndRowPosition.ContainsKey(placementData.Id))
        {
            return adjustedStitchEndRowPosition[placementData.Id];
        }

        var rasterDateViewModel = placementData.KnittingRangePlacementRasterDataViewModel;
        var gkItem = result.FirstOrDefault(a =>
            a.StartYInCm < rasterDateViewModel.YPositionInCm + placementData.KnittingHeight.Height &&
            a.EndYInCm > rasterDateViewModel.YPositionInCm + placementData.KnittingHeight.Height);
        if (gkItem != null)
        {
            var absolutePosition = rasterDateViewModel.YPositionInCm + placementData.KnittingHeight.Height -
                                   gkItem.StartYInCm;
            var stitchDensityTo = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;
            return
                gkItem.FirstSpecificRow +
                (int)System.Math.Round(gkItem.StitchDensity.Rows * absolutePosition / stitchDensityTo, MidpointRounding.AwayFromZero);
        }

        return 0;
    }


    /// <summary>
    /// Takes the highest Y among start lines of main lines that are not sub lines. The appended 0
    /// makes an empty set return 0 and keeps the result from dropping below 0.
    /// </summary>
    private double GetMaxAbsolutYPositionAfterRasterizeForStart()
    {
        var result = SingleShapeDataViewModel.TableShapeLineViewModel.Items.Where(sl => sl.IsStartForMainLine && !sl.IsSubLine)
            .Select(line => line.AbsolutePositionInCm.Y)
            .Concat(new[]
            {
                0d
            })
            .Max();
        return result;
    }

    /// <summary>
    /// Returns the nearer of two values: the smallest start among areas not yet active, and the
    /// smallest end among active ones. That is the next Y where the active set changes. Example:
    /// inactive starts 5 and 8 with an active end of 7 give 5. With both sets empty, it returns
    /// double.MaxValue.
    /// </summary>
    private double GetNextIntersectionPosition(List<KnittingRangeArea> knittingRangeAreaList, List<KnittingRangeArea> activeKnittingRangeAreas)
    {
        var minStart = knittingRangeAreaList.Except(activeKnittingRangeAreas).Any()
            ? knittingRangeAreaList.Except(activeKnittingRangeAreas).Min(kra => kra.Start)
            : double.MaxValue;
        var maxEnd = activeKnittingRangeAreas.Any() ? activeKnittingRangeAreas.Min(kra => kra.End) : double.MaxValue;
        var returnValue = System.Math.Min(minStart, maxEnd);
        return returnValue;
    }
}
