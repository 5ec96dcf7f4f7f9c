/*
 * Builds the knitting-range pieces used in grading, checks a shape element's main border lines for
 * geometry errors, and wraps the mirroring of shape lines and marks. GetRawKnittingRangesAreaList
 * gathers the valid placement areas of the current shape, and ProcessKnittingRangeArea cuts or
 * stacks the bands of one such area into row-numbered pieces. It advances a caller-owned row
 * counter and returns the height reached. DetectLineCrossing and DetectInsideStart set ErrorState
 * on offending main lines. The SetMirrowedXY overloads share the processedGpAndDirection field
 * across the X and Y passes, and all methods read the SingleShapeDataViewModel property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Phx.Components.Business.Grading;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data;
using Phx.Infrastructure.Graphics;
// using PhxMath = Phx.Components.Infrastructure.Utils.PhxMath; (other version: no such type here; nothing in this file uses it)
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.Business.Base;
// using static Phx.Components.Infrastructure.Utils.LoggingUtility; (other version: no such type here; nothing in this file uses it)
// using KnittingPatternGksViewDataFactory = Phx.Components.Business.Factories.KnittingPatternGksViewDataFactory; (other version: no such type here; nothing in this file uses it)
// using KnittingPatternBackupViewDataFactory = Phx.Components.Business.Factories.KnittingPatternBackupViewDataFactory; (other version: no such type here; nothing in this file uses it)
using Phx.Components.Infrastructure.Algorithms;
using Phx.Components.Infrastructure.Algorithms.IntLines;
// using LoggingUtility = Phx.Components.Framework.Logging.LoggingUtility; (other version: no such type here; nothing in this file uses it)
// using BurstMultipleKnittingMachineGauge = Phx.Components.Business.Base.KnittingSchemaUtil.BurstMultipleKnittingMachineGauge; (other version: no such type here; nothing in this file uses it)

namespace Phx.Components.Business;

internal partial class SingleShapeBusinessForGrading : SingleShapeBusinessBase, ISingleShapeBusinessForGrading
{
    /// <summary>
    /// Returns the valid placement areas of the current shape, or only those of one placement when
    /// knittingRangeId is given, sorted by Start; init is passed unchanged to
    /// GetKnittingRangeAreaForPlacementData.
    /// </summary>
    private List<KnittingRangeArea> GetRawKnittingRangesAreaList(bool init, Guid? knittingRangeId = null)
    {
        var areas = new List<KnittingRangeArea>();

        // First source: placements on the main lines of every shape element, taken in SortIndex
        // order within each element.
        foreach (IShapeElementDataViewModel shapeElement in SingleShapeDataViewModel.ShapeElementCollection)
        {
            foreach (ITableItemShapeLineViewModel shapeLine in shapeElement.TableItemShapeLineCollection.Where(itm => itm.IsMainLine).OrderBy(itm => itm.SortIndex))
            {
                foreach (var kra in shapeLine.KnittingRangePlacementCollection)
                {
                    // A null id keeps every placement; otherwise only placements whose Id equals
                    // it are converted.
                    if (knittingRangeId is null || knittingRangeId.Equals(kra.Id))
                    {
                        var placementArea = GetKnittingRangeAreaForPlacementData(init, kra);
                        // Null results and areas whose IsValid is false are dropped, so an empty
                        // list means no usable area, not an error.
                        if (placementArea != null && placementArea.IsValid)
                        {
                            areas.Add(placementArea);
                        }
                    }
                }
            }
        }

        // Second source: placements attached to free shape marks.
        foreach (var shapeMark in SingleShapeDataViewModel.FreeTableItemShapeMarkCollection)
        {
            foreach (var kra in shapeMark.KnittingRangePlacementCollection)
            {
                if (knittingRangeId is null || knittingRangeId.Equals(kra.Id))
                {
                    var placementArea = GetKnittingRangeAreaForPlacementData(init, kra);
                    if (placementArea != null && placementArea.IsValid)
                    {
                        areas.Add(placementArea);
                    }
                }
            }
        }

        // Third source: placements on the base element's origin mark point, which may be absent.
        if (SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel != null)
        {
            foreach (IKnittingRangePlacementDataViewModel kra in SingleShapeDataViewModel.BaseShapeElementDataViewModel.OriginShapeMarkPointViewModel.KnittingRangePlacementCollection)
            {
                if (knittingRangeId is null || knittingRangeId.Equals(kra.Id))
                {
                    var placementArea = GetKnittingRangeAreaForPlacementData(init, kra);
                    if (placementArea != null && placementArea.IsValid)
                    {
                        areas.Add(placementArea);
                    }
                }
            }
        }

        // OrderBy is a stable sort, so areas with equal Start keep the collection order above:
        // line placements, then free marks, then the origin mark.
        return areas.OrderBy(item => item.Start).ToList();
    }

    /// <summary>
    /// Turns the bands of one area into pieces appended to result, ordered by start height. Bands
    /// ending at or below lastValidStitchPosInCm are skipped. Bands ending at or below hightStart
    /// are copied without row numbers. Bands crossing hightStart are cut there. Bands above it are
    /// stacked from the current position upward and clipped at actPos. Returns the end height of
    /// the last appended piece, or lastValidStitchPosInCm when nothing is appended.
    /// </summary>
    private double ProcessKnittingRangeArea(KnittingRangeArea knittingRangeAreaOnTop, double hightStart, double lastValidStitchPosInCm, double actPos, List<GradingCalculationKnittingRanges> result, ref int actualRowNumber, bool generateGksViewData)
    {
        // A cm difference d becomes rows as round(d * rowDens / stitchDens), and n rows become n *
        // stitchDens / rowDens cm; the pieces below use both conversions.
        var stitchDens = SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.StitchDensityTo;

        // Running top of the pieces placed so far; later bands are stacked from here rather than
        // from their own start.
        double currPos = lastValidStitchPosInCm;

        // Bands are taken from bottom to top, so a band overlapping the one before it is shifted
        // up or shortened rather than duplicated.
        foreach (KeyValuePair<ITableItemKnittingRangeViewModel, GradingCalculationKnittingRanges> knittingRangeArea in knittingRangeAreaOnTop.Areas.OrderBy(a => a.Value.StartYInCm))
        {
            // A band that ends at or below the last valid position produces no piece at all.
            if (knittingRangeArea.Value.EndYInCm > lastValidStitchPosInCm)
            {
                // A band lying entirely at or below hightStart is copied unchanged, with
                // FirstSpecificRow and LastSpecificRow of -1 marking it as unnumbered.
                if (knittingRangeArea.Value.EndYInCm <= hightStart)
                {
                    // The end is recomputed as start plus HeightInCm instead of taking EndYInCm.
                    GradingCalculationKnittingRanges newItem = new GradingCalculationKnittingRanges(knittingRangeArea.Value.StartYInCm, knittingRangeArea.Value.StartYInCm + knittingRangeArea.Value.HeightInCm, knittingRangeArea.Value.StitchDensity, knittingRangeArea.Value.ZIndex, knittingRangeArea.Value.KnittingRangePlacementDataViewModel)
                    {
                        KnittingRangeType = knittingRangeArea.Value.KnittingRangeType,
                        HeightInStitches = knittingRangeArea.Value.HeightInStitches,
                        FirstSpecificRow = -1,
                        LastSpecificRow = -1
                    };
                    currPos = newItem.EndYInCm;
                    newItem.IsRangeStartOfKnittingRangePlacementData = false;
                    result.Add(newItem);
                    continue;
                }

                // A band without its own stitch density falls back to the density of the fabric
                // piece's pattern.
                double rowDens = (knittingRangeArea.Value.StitchDensity ?? SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel).Rows;

                // This branch handles bands that start below hightStart but end above it.
                if (knittingRangeArea.Value.StartYInCm < hightStart)
                {
                    // Bandstart liegt unterhalb der letzten Scan-Position: Kürze Bandstart

                    var startStich = Math.Max(lastValidStitchPosInCm, hightStart);

                    // Rows from the cut point to the band's end. Example: EndYInCm 15.0,
                    // startStich 12.0, rowDens 40, stitchDens 10 gives round(3.0 * 40 / 10) = 12
                    // rows.
                    int numberOfSticheOffset = (int)Math.Round((knittingRangeArea.Value.EndYInCm - startStich) * rowDens / stitchDens);

                    // Zero or fewer rows means the band barely reaches past the cut, so only the
                    // lower remainder is stored, in the else branch.
                    if (numberOfSticheOffset > 0)
                    {
                        if (actualRowNumber < 0)
                        {
                            // Es gab Bänder die unterhalt von hightStart beginnen und dieser erneute Eintrag soll jetzt bis hightStart gescant sein.
                            actualRowNumber = 1;
                        }

                        // The two branches differ only in where the piece starts; both give it
                        // numberOfSticheOffset numbered rows ending above startStich.
                        if (generateGksViewData)
                        {
                            // Rows of the band that lie below the cut point.
                            int cutRows = knittingRangeArea.Value.HeightInStitches - numberOfSticheOffset;

                            // When nothing has been stacked past startStich yet, the piece is
                            // extended downward by the cut rows so it keeps the band's full
                            // length. Example: HeightInStitches 20 and offset 12 give cutRows 8,
                            // start 12.0 - 8 * 10 / 40 = 10.0 and end 12.0 + 12 * 10 / 40 = 15.0.
                            double endKnittingRangeStartPosition = currPos.Equals(startStich) ? startStich - (cutRows * stitchDens) / rowDens : currPos;

                            GradingCalculationKnittingRanges newItem = new GradingCalculationKnittingRanges(endKnittingRangeStartPosition, startStich + (numberOfSticheOffset * stitchDens) / rowDens, knittingRangeArea.Value.StitchDensity, knittingRangeArea.Value.ZIndex, knittingRangeArea.Value.KnittingRangePlacementDataViewModel)
                            {
                                KnittingRangeType = knittingRangeArea.Value.KnittingRangeType,
                                HeightInStitches = numberOfSticheOffset,
                                FirstSpecificRow = actualRowNumber,
                                LastSpecificRow = actualRowNumber + numberOfSticheOffset - 1
                            };
                            // Row numbers are inclusive and consecutive. With the counter at 1 and
                            // 12 rows, the piece covers rows 1 to 12 and the next piece starts at
                            // 13.
                            actualRowNumber += numberOfSticheOffset;
                            currPos = newItem.EndYInCm;
                            newItem.IsRangeStartOfKnittingRangePlacementData = false;
                            result.Add(newItem);
                        }
                        else // Reduzierung der Bandhöhen: wird nur für Template benötigt
                        {
                            // Template variant: the piece starts exactly at the cut point, so only
                            // the part above it is kept.
                            GradingCalculationKnittingRanges newItem = new GradingCalculationKnittingRanges(startStich, startStich + (numberOfSticheOffset * stitchDens) / rowDens, knittingRangeArea.Value.StitchDensity, knittingRangeArea.Value.ZIndex, knittingRangeArea.Value.KnittingRangePlacementDataViewModel)
                            {
                                KnittingRangeType = knittingRangeArea.Value.KnittingRangeType,
                                HeightInStitches = numberOfSticheOffset,
                                FirstSpecificRow = actualRowNumber,
                                LastSpecificRow = actualRowNumber + numberOfSticheOffset - 1
                            };
                            actualRowNumber += numberOfSticheOffset;
                            currPos = newItem.EndYInCm;
                            newItem.IsRangeStartOfKnittingRangePlacementData = false;
                            result.Add(newItem);
                        }
                    }
                    else // für das Ablegen einer kleines Restbände GradingCalculationKnittingRanges in das Collection ResultArea
                    {
                        // Only the part from the band's own start up to the cut point is kept,
                        // unnumbered and with its original HeightInStitches.
                        GradingCalculationKnittingRanges newItem = new GradingCalculationKnittingRanges(knittingRangeArea.Value.StartYInCm, startStich, knittingRangeArea.Value.StitchDensity, knittingRangeArea.Value.ZIndex, knittingRangeArea.Value.KnittingRangePlacementDataViewModel)
                        {
                            KnittingRangeType = knittingRangeArea.Value.KnittingRangeType,
                            HeightInStitches = knittingRangeArea.Value.HeightInStitches,
                            FirstSpecificRow = -1,
                            LastSpecificRow = -1
                        };
                        // Moves to the cut point, not to the band's end, so the next band is
                        // stacked from the cut.
                        currPos = startStich;
                        newItem.IsRangeStartOfKnittingRangePlacementData = false;
                        result.Add(newItem);
                    }
                }
                else // Bandstart ist auf der Scanebene oder oberhalb der aktuellen Scanposition
                {
                    // The band starts below what has already been placed, so it overlaps the
                    // previous piece and is placed from currPos instead.
                    if (knittingRangeArea.Value.StartYInCm < currPos)
                    {
                        // Rows from currPos up to the band's end or actPos, whichever is lower,
                        // capped at the band's own height. Example: currPos 20.0, EndYInCm 23.0,
                        // actPos 22.0, rowDens 40, stitchDens 10 gives round(2.0 * 4) = 8 rows.
                        int numberOfAdditionalRows = Math.Min((int)Math.Round((Math.Min(knittingRangeArea.Value.EndYInCm, actPos) - currPos) * rowDens / stitchDens), knittingRangeArea.Value.HeightInStitches);

                        // A band that is completely covered by earlier pieces adds nothing, and
                        // the next band is tried.
                        if (numberOfAdditionalRows <= 0)
                        {
                            continue;
                        }

                        // The piece starts at currPos, and its end is derived from the rounded row
                        // count, so it can differ slightly from the band's EndYInCm.
                        GradingCalculationKnittingRanges newItem = new GradingCalculationKnittingRanges(currPos, currPos + (numberOfAdditionalRows * stitchDens) / rowDens, knittingRangeArea.Value.StitchDensity, knittingRangeArea.Value.ZIndex, knittingRangeArea.Value.KnittingRangePlacementDataViewModel)
                        {
                            KnittingRangeType = knittingRangeArea.Value.KnittingRangeType,
                            HeightInStitches = numberOfAdditionalRows,
                            FirstSpecificRow = actualRowNumber,
                            LastSpecificRow = actualRowNumber + numberOfAdditionalRows - 1
                        };
                        actualRowNumber += numberOfAdditionalRows;
                        newItem.IsRangeStartOfKnittingRangePlacementData = false;
                        // This is checked before currPos moves. It tests whether the band itself
                        // reaches actPos, and if so no later band is taken.
                        bool isLastItem = knittingRangeArea.Value.EndYInCm >= actPos;
                        currPos = newItem.EndYInCm;
                        result.Add(newItem);
                        if (isLastItem)
                        {
                            break;
                        }
                    }

                    else if (currPos + knittingRangeArea.Value.HeightInCm > actPos)
                    {
                        // Reaching this branch means the band starts at or above currPos, but
                        // stacking its full height on currPos would pass actPos, so only the rows
                        // up to actPos are taken.
                        int numberOfAdditionalRows = Math.Min((int)Math.Round((actPos - currPos) * rowDens / stitchDens), knittingRangeArea.Value.HeightInStitches);

                        if (numberOfAdditionalRows <= 0)
                        {
                            continue;
                        }

                        // Like the overlap case, the piece is placed at currPos rather than at the
                        // band's own StartYInCm.
                        GradingCalculationKnittingRanges newItem = new GradingCalculationKnittingRanges(currPos, currPos + (numberOfAdditionalRows * stitchDens) / rowDens, knittingRangeArea.Value.StitchDensity, knittingRangeArea.Value.ZIndex, knittingRangeArea.Value.KnittingRangePlacementDataViewModel)
                        {
                            KnittingRangeType = knittingRangeArea.Value.KnittingRangeType,
                            HeightInStitches = numberOfAdditionalRows,
                            FirstSpecificRow = actualRowNumber,
                            LastSpecificRow = actualRowNumber + numberOfAdditionalRows - 1
                        };
                        actualRowNumber += numberOfAdditionalRows;
                        newItem.IsRangeStartOfKnittingRangePlacementData = false;
                        currPos = newItem.EndYInCm;
                        result.Add(newItem);
                        // Once actPos is reached, no later band is processed.
                        break;
                    }
                    else
                    {
                        // The band fits completely below actPos, so all of its rows are stacked on
                        // currPos.
                        if (knittingRangeArea.Value.EndYInCm > currPos)
                        {
                            // The band's stored HeightInStitches is used directly, with no
                            // conversion from its cm extent.
                            var numberOfAdditionalRows = knittingRangeArea.Value.HeightInStitches;

                            if (numberOfAdditionalRows > 0)
                            {
                                GradingCalculationKnittingRanges newItem = new GradingCalculationKnittingRanges(currPos, currPos + (numberOfAdditionalRows * stitchDens) / rowDens, knittingRangeArea.Value.StitchDensity, knittingRangeArea.Value.ZIndex, knittingRangeArea.Value.KnittingRangePlacementDataViewModel)
                                {
                                    KnittingRangeType = knittingRangeArea.Value.KnittingRangeType,
                                    HeightInStitches = numberOfAdditionalRows,
                                    FirstSpecificRow = actualRowNumber,
                                    LastSpecificRow = actualRowNumber + numberOfAdditionalRows - 1
                                };
                                actualRowNumber += numberOfAdditionalRows;
                                newItem.IsRangeStartOfKnittingRangePlacementData = false;
                                currPos = newItem.EndYInCm;
                                result.Add(newItem);
                            }
                        }
                    }
                }
            }
        }

        // The caller uses this height as the new lower bound for the next area.
        return currPos;
    }

    /// <summary>
    /// Marks main lines whose border segments intersect other main-line segments of the same
    /// element with ShapeLineErrorState.LineCrossing. Left and right positions are joined into one
    /// chain of integer segments starting at a common begin point. The chain is passed to
    /// CalculateTaggedIntersectionsFast, and each reported pair is mapped back to its lines.
    /// </summary>
    private void DetectLineCrossing(IShapeElementDataViewModel shapeElementDataViewModel)
    {
        // Für jede Hauptlinie prüfen, ob die Randlinie innerhalb des Schnitteils eine andere Randlinie schneidet.
        // Diese Fälle sind normalerweise produktionsbedingt nicht zulässig.

        Position<double> beginPos;
        if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.SupportFabricPiece (other version) */)
        {
            beginPos = new Position<double>(0, 0);
        }
        else
        {
            // Begin point: the position of the left-half main line with the highest SortIndex,
            // otherwise that of the right half, otherwise the origin.
            ITableItemShapeLineViewModel beginShapeLineLeft = shapeElementDataViewModel.TableItemShapeLineCollection.OrderBy(itm => itm.SortIndex).LastOrDefault(itm => itm.IsMainLine && itm.LineLocationForMainLine == LineLocation.LeftHalf);
            ITableItemShapeLineViewModel beginShapeLineRight = shapeElementDataViewModel.TableItemShapeLineCollection.OrderBy(itm => itm.SortIndex).LastOrDefault(itm => itm.IsMainLine && itm.LineLocationForMainLine == LineLocation.RightHalf);
            if (beginShapeLineLeft is not null)
            {
                beginPos = beginShapeLineLeft.DataItem.AbsolutePositionInCm;
            }
            else if (beginShapeLineRight is not null)
            {
                beginPos = beginShapeLineRight.DataItem.AbsolutePositionInCm;
            }
            else
            {
                beginPos = new Position<double>(0, 0);
            }
            // Hack to circumvent rounding issues, we actually want beginPos to be a point on the grid.
            double x = Math.Round(beginPos.X, 1);
            // Rounding to one decimal makes both halves start at the same point even when the
            // stored values differ by floating-point noise.
            double y = Math.Round(beginPos.Y, 1);
            beginPos = new Position<double>(x, y);
        }
        // Index 0 of each list is the begin-point entry without a shape line. Each later entry
        // receives the segment from the previous entry's position to its own.
        List<ShapeLineForIntersectionCalculation> leftLines = new();
        List<ShapeLineForIntersectionCalculation> rightLines = new();

        // add the begin pos of the line of that shape element (50, 0 or END-50) as the first line of the left or right line.
        var leftLine = new ShapeLineForIntersectionCalculation(null, beginPos);
        leftLines.Add(leftLine);
        var rightLine = new ShapeLineForIntersectionCalculation(null, beginPos);
        rightLines.Add(rightLine);
        // Only LeftHalf and RightHalf lines enter the check; any other location value is skipped.
        foreach (LineLocation loc in Enum.GetValues(typeof(LineLocation)))
        {
            List<ShapeLineForIntersectionCalculation> ActualLines;

            if (loc == LineLocation.LeftHalf)
            {
                ActualLines = leftLines;
            }
            else if (loc == LineLocation.RightHalf)
            {
                ActualLines = rightLines;
            }
            else
            {
                continue;
            }

            foreach (ITableItemShapeLineViewModel tableItemRefShapeLine in shapeElementDataViewModel.TableItemShapeLineCollection.Where(itm => itm.IsMainLine && itm.LineLocationForMainLine == loc).OrderBy(itm => itm.SortIndex))
            {
                // Hack to circumvent rounding issues, we actually want points to be on the grid.
                double x = Math.Round(tableItemRefShapeLine.DataItem.AbsolutePositionInCm.X, 1);
                // Rounded the same way as the begin point so that touching endpoints compare as
                // equal.
                double y = Math.Round(tableItemRefShapeLine.DataItem.AbsolutePositionInCm.Y, 1);
                Position<double> actPos = new Position<double>(x, y);
                var currentLine = new ShapeLineForIntersectionCalculation(tableItemRefShapeLine, actPos);
                ActualLines.Add(currentLine);
            }
        }

        var countLeft = leftLines.Count;
        var countRight = rightLines.Count;

        // Starts at 1 because a segment needs a previous point; the begin entry never gets a
        // segment.
        for (var i = 1; i < countLeft; i++)
        {
            var first = leftLines[i - 1];
            var second = leftLines[i];
            // Any coordinate beyond ±1200 in X or ±1600 in Y ends the whole check, so no line is
            // marked, not even for segments built before it.
            if (Math.Abs(first.EndPosition.X) > 1200 || Math.Abs(first.EndPosition.Y) > 1600 || Math.Abs(second.EndPosition.X) > 1200 || Math.Abs(second.EndPosition.Y) > 1600)
            {
                return;
            }
            // Coordinates are scaled by 256 and truncated toward zero into integers. For example,
            // 12.3 becomes (int)3148.8 = 3148.
            var start1 = new IntVector2d((int)(first.EndPosition.X * 256), (int)(first.EndPosition.Y * 256));
            var end1 = new IntVector2d((int)(second.EndPosition.X * 256), (int)(second.EndPosition.Y * 256));
            second.LineSegment = new(start1, end1, -1, 0f, 0f); // the start and end tags are not read here
        }

        for (var i = 1; i < countRight; i++)
        {
            var first = rightLines[i - 1];
            var second = rightLines[i];
            if (Math.Abs(first.EndPosition.X) > 1200 || Math.Abs(first.EndPosition.Y) > 1600 || Math.Abs(second.EndPosition.X) > 1200 || Math.Abs(second.EndPosition.Y) > 1600)
            {
                return;
            }
            var start2 = new IntVector2d((int)(first.EndPosition.X * 256), (int)(first.EndPosition.Y * 256));
            var end2 = new IntVector2d((int)(second.EndPosition.X * 256), (int)(second.EndPosition.Y * 256));
            // Right-half segments run from the current point back to the previous one, so the
            // reversed list below forms one continuous path.
            second.LineSegment = new(end2, start2, -1, 0f, 0f);
        }

        // The capacity excludes the two begin entries, since they carry no segment.
        List<ShapeLineForIntersectionCalculation> lines = new(countLeft + countRight - 2);
        // First add the left half of the shape from beginning to end, then add the right half from end to beginning.
        // That way we don't have overlapping lines around the beginning (left) / end (right) of the shape.
        for (var i = 1; i < countLeft; i++)
        {
            lines.Add(leftLines[i]);
        }
        // The right half is added from its last line back to index 1, so the path returns to the
        // begin point.
        for (int i = countRight - 1; i >= 1; i--)
        {
            lines.Add(rightLines[i]);
        }

        List<TaggedIntLineSegment2d<int>> segments = new();
        var count = lines.Count;
        // Each segment's tag is its index in lines, which is how an intersection is traced back to
        // its shape line.
        for (int i = 0; i < count; i++)
        {
            lines[i].LineSegment.Tag = i;
        }
        for (int i = 0; i < count; i++)
        {
            segments.Add(lines[i].LineSegment);
        }
        // The reported intersections refer to segments by SegId1 and SegId2, which are the tags
        // set above.
        CalculateTaggedIntersectionsFast.CalculateAllIntersections(segments, out List<TaggedRatIntersection2d> intersections);

        foreach (TaggedRatIntersection2d it in intersections)
        {
            int tag1 = it.SegId1;
            int tag2 = it.SegId2;
            // The range and null checks keep a tag outside lines, or an entry without a shape
            // line, from being dereferenced.
            if (tag1 >= 0 && tag1 < count && lines[tag1].TableItemShapeLine != null)
            {
                lines[tag1].TableItemShapeLine!.ErrorState = ShapeLineErrorState.LineCrossing;
            }
            if (tag2 >= 0 && tag2 < count && lines[tag2].TableItemShapeLine != null)
            {
                lines[tag2].TableItemShapeLine!.ErrorState = ShapeLineErrorState.LineCrossing;
            }
        }
    }

    /// <summary>
    /// Marks main lines with ShapeLineErrorState.LineInsideStart when the line or its predecessor
    /// lies above the start boundary, that is at a smaller Y in stitches than shapeMaxTop.
    /// </summary>
    private void DetectInsideStart(IShapeElementDataViewModel shapeElementDataViewModel)
    {
        if (false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.SupportFabricPiece (other version) */)
        {
            return;
        }

        // Each half begins its walk at the Y position of the element's origin mark.
        var lastY = false /* shapeElementDataViewModel.ShapeElementType == ShapeElementType.SupportFabricPiece (other version) */
            ? 0
            : shapeElementDataViewModel.OriginShapeMarkPointViewModel.AbsolutePositionYInStitches;

        // For an unrotated fabric piece the boundary is the shape's configured start offset.
        // Otherwise it is the smallest Y among the base element's shape lines.
        var shapeMaxTop = shapeElementDataViewModel.SingleShapeDataViewModel.FabricPieceViewModel.RotationAngle == 0
        ? SingleShapeDataViewModel.SingleShape.Start.OffsetStitchesForStartInGradingView
        : shapeElementDataViewModel.SingleShapeDataViewModel.BaseShapeElementDataViewModel.TableItemShapeLineCollection.Min(a => a.AbsolutePositionYInStitches);

        // Unlike DetectLineCrossing, every LineLocation value is walked here.
        foreach (LineLocation location in Enum.GetValues(typeof(LineLocation)))
        {
            // The previous position is reset per location, so the halves are checked
            // independently.
            var lastPos = lastY;

            foreach (ITableItemShapeLineViewModel shapeLine in shapeElementDataViewModel.TableItemShapeLineCollection.Where(a => a.IsMainLine && a.LineLocationForMainLine == location).OrderBy(a => a.SortIndex))
            {
                // A start-geometry line is never marked itself; it only becomes the previous
                // position for the next line.
                if (shapeLine.IsStartGeometry)
                {
                    lastPos = shapeLine.AbsolutePositionYInStitches;
                    continue;
                }

                // Checking the previous position as well marks a line that comes up from a point
                // beyond the boundary, even if it ends inside the allowed area.
                if (lastPos < shapeMaxTop || shapeLine.AbsolutePositionYInStitches < shapeMaxTop)
                {
                    shapeLine.ErrorState = shapeLine.ErrorState = ShapeLineErrorState.LineInsideStart;
                }

                // Updated after the check, so each line is compared against its direct predecessor
                // in SortIndex order.
                lastPos = shapeLine.AbsolutePositionYInStitches;
            }
        }
    }

    /// <summary>
    ///     Mirrowed area XY <br/>
    ///     For all ShapeLines with IsMirrowedX = true and all points IsMirrowedY = true, the position should be mirrored around the center point.
    /// </summary>
    /// <param name="tableItemRefShapeLine"></param>
    /// <returns>true = a position of a point has been modified</returns>
    protected bool SetMirrowedXY(ITableItemShapeLineViewModel tableItemRefShapeLine)
    {
        // A fresh list is shared by the X and Y passes below and is cleared to null afterwards, so
        // nothing carries over between calls.
        processedGpAndDirection = new List<Tuple<ITableItemGradingPointViewModel, bool>> { };

        var modifiedX = SetMirrowedXInternal(tableItemRefShapeLine);
        var modifiedY = SetMirrowedYInternal(tableItemRefShapeLine);
        // Both passes are assigned before being combined, so the Y pass runs even when the X pass
        // already changed a position.
        var modified = modifiedX || modifiedY;

        processedGpAndDirection = null;
        return modified;
    }

    /// <summary>
    /// Shape-mark overload with the same sequence: create the shared list, run X then Y, and clear
    /// the list.
    /// </summary>
    protected bool SetMirrowedXY(ITableItemShapeMarkViewModel shapeMark)
    {
        processedGpAndDirection = new List<Tuple<ITableItemGradingPointViewModel, bool>> { };

        var modifiedX = SetMirrowedXInternal(shapeMark);
        var modifiedY = SetMirrowedYInternal(shapeMark);
        var modified = modifiedX || modifiedY;

        processedGpAndDirection = null;
        return modified;
    }

    /// <summary>
    ///     Mirrowed area XY <br/>
    ///     For all ShapeLines with IsMirrowedX = true and all points IsMirrowedY = true, the position should be mirrored around the center point.
    /// </summary>
    /// <param name="tableItemRefShapeLine"></param>
    /// <returns>true = a position of a point has been modified</returns>
    internal bool SetMirrowedXYInternal(ITableItemShapeLineViewModel tableItemRefShapeLine)
    {
        // This replaces the instance's SingleShapeDataViewModel property before mirroring, so
        // later calls on this object also work on the line's shape.
        SingleShapeDataViewModel = tableItemRefShapeLine.SingleShapeDataViewModel;

        return SetMirrowedXY(tableItemRefShapeLine);
    }
}
