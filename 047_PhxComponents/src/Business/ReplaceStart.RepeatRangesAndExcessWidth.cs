/*
 * Works out which source columns of a module's repeat segments go to which target needles inside
 * each inside-shape span, and in the gaps between shapes. It also removes target columns that only
 * carry excess width. ComputeRepeatRangesForAlternativeEndSegments walks the shapes in order and
 * places an optional start segment, whole repetitions and an end segment whose net width fits the
 * remainder. A second pass fills the gaps between shapes through FillFixedLeft, FillFixedRight and
 * FillRepeatInFormArea. When a segment's excess width needs needles the target lacks,
 * InsertNeedles is followed by SetOutsideFormToState, and inserting at needle 0 shifts the
 * caller's shape-span array in place. RemoveExcessWidthColumns maps excess-width source positions
 * back to target columns through the first row's KeOffsetX buffer and removes those that
 * GetColumnsOutsideForm finds marked outside the form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Start;
using Phx.Components.Data.PatternData.State;


namespace Phx.Components.Business
{
    partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        ///     Berechnet alle RowRangeInfo-Angaben bezogen auf den Teil der Repeat-Segmenten, die außerhalb
        ///     von Shapes liegen.
        /// </summary>
        /// <param name="targetStateData">Zielmodul</param>
        /// <param name="repeatSegments">Segmente des Quellmoduls</param>
        /// <param name="insideShapeSpans">Inside-Shapes, die im Quellmodul Repeat-Segmente überdecken.</param>
        /// <param name="useStartEndArea">
        ///     Bei false werden die StartEnd-Bereiche nur außerhalb von Shapes verwendet. Bei true werden sie grundsätzlich genutzt.
        /// </param>
        /// <returns>Liste von RowRangeInfo der Start-Datenausschnitte</returns>
        static IReadOnlyList<RowRangeInfo> ComputeRepeatRangesForAlternativeEndSegments(IStateDataBase targetStateData,
                                                                                  IReadOnlyList<IRepeatSegment> repeatSegments,
                                                                                  PhxSpan<int>[] insideShapeSpans, bool useStartEndArea)
        {
            // Each entry covers CountInsert * Length target needles starting at ToPosPattern,
            // taken from source columns beginning at FromPosKe, as the x arithmetic below assumes.
            var rangeList = new List<RowRangeInfo>();
            // With no segments, and likewise with no shape spans, the list stays empty and no
            // needles are inserted.
            if (!repeatSegments.Any())
            {
                return rangeList;
            }

            if (insideShapeSpans.Length > 0)
            {
                // Target needles already claimed by the excess width of a placed start or end
                // segment. The set is shared across all shapes and the gap pass, so a later
                // segment is shortened rather than overlapping an earlier one's excess width.
                var reservedPositions = new HashSet<int>();
                for (var shapeIndex = 0; shapeIndex < insideShapeSpans.Length; shapeIndex++)
                {
                    var shape = insideShapeSpans[shapeIndex];
                    // An empty neighbour means this is the first or last shape. Only then may the
                    // start or end segment grow the target by inserting needles, instead of being
                    // clipped by a neighbour.
                    var prevShape = shapeIndex > 0 ? insideShapeSpans[shapeIndex - 1] : PhxSpan<int>.Empty;
                    var nextShape = shapeIndex < insideShapeSpans.Length - 1 ? insideShapeSpans[shapeIndex + 1] : PhxSpan<int>.Empty;
                    
                    // Only segments with this shape index that are not marked OutsideShape are
                    // laid into the shape; the OutsideShape ones are handled by the gap pass after
                    // this loop.
                    var segments = repeatSegments.Where(a => a.InsideShapeIndex == shapeIndex && a.ShapeStatus != ShapeStatus.OutsideShape).ToArray();
                    if (segments.Any())
                    {
                        // Without a repetition segment the shape is skipped and gets no ranges.
                        var repetitionSegment = segments.FirstOrDefault(a => a.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment);
                        if (repetitionSegment != null)
                        {
                            var shapeXStart = shape.Start;
                            var direction = repetitionSegment.RepeatDirection;
                            // When useStartEndArea is false, both stay empty, so the shape is
                            // filled by repetitions alone, plus a partial repetition for any
                            // remainder.
                            var startEndSegmentStart = useStartEndArea ? segments.FirstOrDefault(a => a.RepeatSegmentKind == RepeatSegmentKind.StartSegment) : null;
                            var startEndSegmentsEnd = useStartEndArea ? segments.Where(a => a.RepeatSegmentKind == RepeatSegmentKind.EndSegment).ToArray() : new IRepeatSegment[0];
                            
                            // Left to right: start segment at the left edge, then repetitions,
                            // then the end segment at the right edge. The else branch mirrors
                            // this.
                            if (direction == RepeatDirection.LeftToRight)
                            {
                                // x is the next target needle to fill; remainPositions counts the
                                // needles not yet covered.
                                var x = shapeXStart;
                                var remainPositions = shape.Count;
                                if (startEndSegmentStart != null)
                                {
                                    // The start segment's excess width reaches CntExcessWidth
                                    // needles left of the shape. On the first shape, any part that
                                    // would fall before needle 0 is inserted at 0. Example: shape
                                    // starts at 2 with excess 5, so added is 3, the shape moves to
                                    // 5 and the segment starts at 0.
                                    if (startEndSegmentStart.CntExcessWidth > x && prevShape == PhxSpan<int>.Empty)
                                    {
                                        var added = startEndSegmentStart.CntExcessWidth - x;
                                        targetStateData.InsertNeedles(0, added, false, false);
                                        SetOutsideFormToState(targetStateData, 0, added);
                                        x += added;
                                        // Inserting at 0 shifts every needle right, so ranges
                                        // already recorded and all shape spans, including the
                                        // caller's array, move by added.
                                        for (var i = 0; i < rangeList.Count; i++)
                                        {
                                            var range = rangeList[i];
                                            range.ToPosPattern += added;
                                            rangeList[i] = range;
                                        }

                                        for (var i = 0; i < insideShapeSpans.Length; i++)
                                        {
                                            var rShape = insideShapeSpans[i];
                                            rShape.Start += added;
                                            insideShapeSpans[i] = rShape;
                                        }

                                        // The neighbours are read again because the spans were
                                        // just shifted.
                                        nextShape = shapeIndex < insideShapeSpans.Length - 1 ? insideShapeSpans[shapeIndex + 1] : PhxSpan<int>.Empty;
                                        prevShape = shapeIndex > 0 ? insideShapeSpans[shapeIndex - 1] : PhxSpan<int>.Empty;
                                    }

                                    // The start segment begins CntExcessWidth needles before the
                                    // shape, and those needles are counted as positions to fill.
                                    x -= startEndSegmentStart.CntExcessWidth;
                                    remainPositions += startEndSegmentStart.CntExcessWidth;
                                    var skippedByExcessWidthLeft = 0;
                                    // The length is capped at the remaining positions, so a start
                                    // segment longer than shape plus excess cannot run past them.
                                    var segmentLength = remainPositions < startEndSegmentStart.Count ? remainPositions : startEndSegmentStart.Count;
                                    var fromPosSegment = startEndSegmentStart.StartPosition;
                                    // Leading needles that are already reserved or still inside
                                    // the previous shape are skipped. This cuts the segment from
                                    // its left: target start and source column both advance and
                                    // the length drops. Example: previous shape ends at 9 and x is
                                    // 8, so two needles are skipped and x becomes 10.
                                    while (reservedPositions.Contains(x) || (prevShape != PhxSpan<int>.Empty && x <= prevShape.Start + prevShape.Count - 1))
                                    {
                                        x++;
                                        remainPositions--;
                                        skippedByExcessWidthLeft++;
                                        fromPosSegment++;
                                        segmentLength--;
                                    }

                                    // Only the part of the excess width that was not skipped is
                                    // reserved, i.e. CntExcessWidth minus skippedByExcessWidthLeft
                                    // needles from the new x.
                                    for (var i = 0; i + skippedByExcessWidthLeft < startEndSegmentStart.CntExcessWidth; i++)
                                    {
                                        reservedPositions.Add(x + i);
                                    }

                                    var new1 = new RowRangeInfo
                                    {
                                        ToPosPattern = x,
                                        CountInsert = 1,
                                        FromPosKe = fromPosSegment,
                                        Length = segmentLength,
                                    };
                                    rangeList.Add(new1);
                                    // x and remainPositions move past the start segment; with
                                    // CountInsert 1 this is just its length.
                                    x += (new1.CountInsert * new1.Length);
                                    remainPositions -= (new1.CountInsert * new1.Length);
                                    // Only pattern-element state data records the start segment's
                                    // left excess width.
                                    if (targetStateData is IPatternElementStateData stateData)
                                    {
                                        stateData.PatternElement.FormInfoCenter.LeftExcessWidthOfStart = (byte)startEndSegmentStart.CntExcessWidth;
                                    }
                                }

                                // Picks the first end segment whose net width (Count minus
                                // CntExcessWidth) has the same remainder modulo the repetition
                                // width as the open positions, so whole repetitions plus that end
                                // fill the shape exactly. Example: repetition width 4, 10 open,
                                // end Count 5 with excess 3 gives net 2, and 2 equals 10 % 4.
                                var endSegmentSameRemainPositions = startEndSegmentsEnd.FirstOrDefault(a => (a.Count - a.CntExcessWidth) % repetitionSegment.Count ==
                                                                                                             remainPositions % repetitionSegment.Count);
                                // This is the net width of the chosen end segment, or 0 when none
                                // fits. It is held back from the repetition count.
                                var endSegmentSameRemainPosPositions = endSegmentSameRemainPositions != null ? endSegmentSameRemainPositions.Count - endSegmentSameRemainPositions.CntExcessWidth : 0;
                                if (remainPositions > 0)
                                {
                                    // Continuing the example: (10 - 2) / 4 = 2 repetitions cover 8
                                    // needles and leave 2 for the end segment. Without an end
                                    // segment, integer division leaves the remainder for a partial
                                    // repetition.
                                    var numberOfRepeat = (remainPositions - endSegmentSameRemainPosPositions) / repetitionSegment.Count;
                                    var rep = new RowRangeInfo()
                                    {
                                        ToPosPattern = x, 
                                        CountInsert = numberOfRepeat,
                                        FromPosKe = repetitionSegment.StartPosition,
                                        Length = repetitionSegment.Count,
                                    };
                                    rangeList.Add(rep);
                                    x += (rep.CountInsert * rep.Length);
                                    remainPositions -= (rep.CountInsert * rep.Length);
                                }

                                // Whatever is still open after the whole repetitions goes to the
                                // matching end segment or, if none matched, to a partial
                                // repetition.
                                if (remainPositions > 0)
                                {
                                    if (endSegmentSameRemainPositions != null)
                                    {
                                        // The end segment is placed at full Count, so its excess
                                        // width sticks out past the shape's right edge. Trailing
                                        // needles that are reserved or reach into the next shape
                                        // are cut off one at a time.
                                        var segmentLength = endSegmentSameRemainPositions.Count;
                                        while (reservedPositions.Contains(x + segmentLength - 1) ||
                                               (nextShape != PhxSpan<int>.Empty && x + segmentLength - 1 >= nextShape.Start))
                                        {
                                            segmentLength--;
                                            remainPositions--;
                                        }

                                        // On the last shape, needles missing at the right are
                                        // appended at the end and marked outside the form; the
                                        // check uses the untrimmed Count. Example: x 20, Count 5
                                        // and 22 needles, so 3 are appended.
                                        if (x + endSegmentSameRemainPositions.Count > targetStateData.NrOfNeedles && nextShape == PhxSpan<int>.Empty)
                                        {
                                            var countinsert = x + endSegmentSameRemainPositions.Count - targetStateData.NrOfNeedles;
                                            targetStateData.InsertNeedles(targetStateData.NrOfNeedles - 1, countinsert, true, false);
                                            var insertPos = targetStateData.NrOfNeedles - countinsert;
                                            SetOutsideFormToState(targetStateData, insertPos, countinsert);
                                        }

                                        // Reserves the surviving excess-width needles at the
                                        // segment's right end: relative indices from segmentLength
                                        // down to the net width plus one, offset by x.
                                        for (var i = segmentLength;
                                             i > endSegmentSameRemainPositions.Count - endSegmentSameRemainPositions.CntExcessWidth;
                                             i--)
                                        {
                                            reservedPositions.Add(x + i - 1);
                                        }

                                        var new1 = new RowRangeInfo()
                                        {
                                            ToPosPattern = x, 
                                            CountInsert = 1,
                                            FromPosKe = endSegmentSameRemainPositions.StartPosition,
                                            Length = segmentLength,
                                        };
                                        rangeList.Add(new1);
                                    }
                                    else
                                    {
                                        // With no matching end segment, the remainder takes the
                                        // first remainPositions columns of the repetition segment,
                                        // continuing the pattern from its start.
                                        var new1 = new RowRangeInfo()
                                        {
                                            ToPosPattern = x, 
                                            CountInsert = 1,
                                            FromPosKe = repetitionSegment.StartPosition,
                                            Length = remainPositions,
                                        };
                                        rangeList.Add(new1);
                                    }
                                }
                            }
                            else
                            {
                                // Right to left: x starts one past the shape's last needle and
                                // moves left. The start segment sits at the right edge,
                                // repetitions come before it, and the end segment goes at the left
                                // edge.
                                var x = shapeXStart + shape.Count;
                                var remainPositions = shape.Count;
                                if (startEndSegmentStart != null)
                                {
                                    // The start segment's net width lies inside the shape, so it
                                    // begins Count minus CntExcessWidth before the shape end and
                                    // its excess width extends right of the shape.
                                    x -= (startEndSegmentStart.Count - startEndSegmentStart.CntExcessWidth);
                                    remainPositions += startEndSegmentStart.CntExcessWidth;
                                    var excessWidthLeft = startEndSegmentStart.CntExcessWidth;
                                    var segmentLength = startEndSegmentStart.Count;
                                    // Trailing needles that are reserved or inside the next shape
                                    // are trimmed, and each trimmed needle is taken off the excess
                                    // width still to reserve.
                                    while (reservedPositions.Contains(x + segmentLength - 1) ||
                                           (nextShape != PhxSpan<int>.Empty && x + segmentLength - 1 >= nextShape.Start))
                                    {
                                        segmentLength--;
                                        remainPositions--;
                                        excessWidthLeft--;
                                    }

                                    // On the last shape, target needles missing after x +
                                    // segmentLength are appended and marked outside the form.
                                    if (x + segmentLength > targetStateData.NrOfNeedles && nextShape == PhxSpan<int>.Empty)
                                    {
                                        var countinsert = x + segmentLength - targetStateData.NrOfNeedles;
                                        targetStateData.InsertNeedles(targetStateData.NrOfNeedles - 1, countinsert, true, false);
                                        var insertPos = targetStateData.NrOfNeedles - countinsert;
                                        SetOutsideFormToState(targetStateData, insertPos, countinsert);
                                    }

                                    // Reserves the rightmost excessWidthLeft needles of the placed
                                    // start segment.
                                    for (var i = segmentLength; i > segmentLength - excessWidthLeft; i--)
                                    {
                                        reservedPositions.Add(x + i - 1);
                                    }

                                    // x stays at the start segment's left edge, which is where the
                                    // repetitions end.
                                    var new1 = new RowRangeInfo()
                                    {
                                        ToPosPattern = x, 
                                        CountInsert = 1,
                                        FromPosKe = startEndSegmentStart.StartPosition,
                                        Length = remainPositions < segmentLength ? remainPositions : segmentLength,
                                    };
                                    rangeList.Add(new1);
                                    remainPositions -= (new1.CountInsert * new1.Length);
                                }

                                // The end segment is chosen by the same remainder rule as in the
                                // left-to-right branch, using what is open after the start
                                // segment.
                                var endSegmentSameRemainPositions = startEndSegmentsEnd.FirstOrDefault(a => (a.Count - a.CntExcessWidth) % repetitionSegment.Count ==
                                                                                                             remainPositions % repetitionSegment.Count);
                                var endSegmentSameRemainPosPositions = endSegmentSameRemainPositions != null ? endSegmentSameRemainPositions.Count - endSegmentSameRemainPositions.CntExcessWidth : 0;
                                if (remainPositions > 0)
                                {
                                    var numberOfRepeat = (remainPositions - endSegmentSameRemainPosPositions) / repetitionSegment.Count;
                                    // Repetitions are laid leftwards, so x moves back by their
                                    // total width and the range is recorded at its left end.
                                    x -= (numberOfRepeat * repetitionSegment.Count);
                                    var rep = new RowRangeInfo()
                                    {
                                        ToPosPattern = x, 
                                        CountInsert = numberOfRepeat,
                                        FromPosKe = repetitionSegment.StartPosition,
                                        Length = repetitionSegment.Count,
                                    };
                                    rangeList.Add(rep);
                                    remainPositions -= (rep.CountInsert * rep.Length);
                                }

                                if (remainPositions > 0)
                                {
                                    if (endSegmentSameRemainPositions != null)
                                    {
                                        var segmentLength = endSegmentSameRemainPositions.Count;
                                        var excessWidthLeft = endSegmentSameRemainPositions.CntExcessWidth;
                                        var fromPos = endSegmentSameRemainPositions.StartPosition;
                                        // The end segment ends at x, so its excess width extends
                                        // left of the shape.
                                        x -= segmentLength;
                                        // Leading needles that are reserved or inside the previous
                                        // shape cut the segment from its left, and the source
                                        // column advances with them.
                                        while (reservedPositions.Contains(x) ||
                                               (prevShape != PhxSpan<int>.Empty && x <= prevShape.Start + prevShape.Count - 1))
                                        {
                                            segmentLength--;
                                            remainPositions--;
                                            excessWidthLeft--;
                                            x++;
                                            fromPos++;
                                        }

                                        // On the first shape the segment may start before needle
                                        // 0. Then -x needles are inserted there and everything
                                        // recorded so far is shifted, as for the left-to-right
                                        // start segment. Example: x = -3 inserts 3 needles and x
                                        // becomes 0.
                                        if (0 > x)
                                        {
                                            var added = -x;
                                            targetStateData.InsertNeedles(0, added, false, false);
                                            SetOutsideFormToState(targetStateData, 0, added);
                                            x += added;
                                            for (var i = 0; i < rangeList.Count; i++)
                                            {
                                                var range = rangeList[i];
                                                range.ToPosPattern += added;
                                                rangeList[i] = range;
                                            }

                                            for (var i = 0; i < insideShapeSpans.Length; i++)
                                            {
                                                var rShape = insideShapeSpans[i];
                                                rShape.Start += added;
                                                insideShapeSpans[i] = rShape;
                                            }
                                        }

                                        // Reserves the leftmost excessWidthLeft needles, i.e. the
                                        // excess width that survived trimming.
                                        for (var i = 0; i < excessWidthLeft; i++)
                                        {
                                            reservedPositions.Add(x + i);
                                        }

                                        var new1 = new RowRangeInfo()
                                        {
                                            ToPosPattern = x, 
                                            CountInsert = 1,
                                            FromPosKe = fromPos,
                                            Length = segmentLength,
                                        };
                                        rangeList.Add(new1);
                                        // In this direction the end segment sits at the left edge,
                                        // so its excess width is what gets stored as
                                        // LeftExcessWidthOfStart.
                                        if (targetStateData is IPatternElementStateData stateData)
                                        {
                                            stateData.PatternElement.FormInfoCenter.LeftExcessWidthOfStart = (byte)endSegmentSameRemainPositions.CntExcessWidth;
                                        }
                                    }
                                    else
                                    {
                                        // With no matching end segment, the last remainPositions
                                        // columns of the repetition segment are used, so the piece
                                        // joins the first full repetition on its right. Example:
                                        // repetition columns 10 to 13 with 3 open gives columns 11
                                        // to 13.
                                        x -= remainPositions;
                                        var new1 = new RowRangeInfo()
                                        {
                                            ToPosPattern = x,
                                            CountInsert = 1,
                                            FromPosKe = repetitionSegment.StartPosition + repetitionSegment.Count - remainPositions,
                                            Length = remainPositions,
                                        };
                                        rangeList.Add(new1);
                                    }
                                }
                            }
                        }
                    }
                }

                // The second pass covers the gaps between neighbouring shapes, using the spans as
                // shifted and the needles reserved by the first pass. The gap after the last shape
                // has no next shape and is not filled here.
                for (var shapeIndex = 0; shapeIndex < insideShapeSpans.Length; shapeIndex++)
                {
                    var shape = insideShapeSpans[shapeIndex];
                    var nextShape = shapeIndex < insideShapeSpans.Length - 1 ? insideShapeSpans[shapeIndex + 1] : PhxSpan<int>.Empty;
                    // OutsideShape segments with this shape index belong to the gap to the right
                    // of that shape.
                    var outside = repeatSegments.Where(a => a.InsideShapeIndex == shapeIndex && a.ShapeStatus == ShapeStatus.OutsideShape).ToArray();
                    if (outside.Any() && nextShape != PhxSpan<int>.Empty)
                    {
                        // The gap runs from the needle after this shape up to the needle before
                        // the next shape.
                        var formInfoCenter = new PhxSpan<int>(shape.Start + shape.Count, nextShape.Start - shape.Start - shape.Count);
                        // The gap is narrowed at both ends by excess width already reserved by the
                        // neighbouring shapes' segments.
                        while (reservedPositions.Contains(formInfoCenter.Start))
                        {
                            formInfoCenter.Start++;
                            formInfoCenter.Count--;
                        }

                        while (reservedPositions.Contains(formInfoCenter.Start + formInfoCenter.Count - 1))
                        {
                            formInfoCenter.Count--;
                        }

                        var primarySegment = outside.FirstOrDefault(a => a.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment);
                        var startSegment = outside.FirstOrDefault(a => a.RepeatSegmentKind == RepeatSegmentKind.StartSegment);
                        var endSegment = outside.FirstOrDefault(a => a.RepeatSegmentKind == RepeatSegmentKind.EndSegment);

                        // Without a repetition segment only the start segment is placed, through
                        // FillFixedLeft.
                        IRepeatSegment fixLeftSegment = startSegment;
                        IRepeatSegment fixRightSegment = null;
                        if (primarySegment != null)
                        {
                            // The fixed ends follow the repeat direction: left to right puts the
                            // start left and the end right, and right to left swaps them.
                            fixLeftSegment = primarySegment.RepeatDirection == RepeatDirection.LeftToRight ? startSegment : endSegment;
                            fixRightSegment = primarySegment.RepeatDirection == RepeatDirection.LeftToRight ? endSegment : startSegment;
                        }

                        if (primarySegment != null)
                        {
                            // The fixed segment on the side where the direction begins is filled
                            // first, then the other side, and the repetitions last. All three
                            // receive the list by reference, so they may replace it.
                            if (primarySegment.RepeatDirection == RepeatDirection.LeftToRight)
                            {
                                FillFixedLeft(ref rangeList, insideShapeSpans, formInfoCenter, fixLeftSegment, targetStateData);
                                FillFixedRight(ref rangeList, insideShapeSpans, formInfoCenter, fixRightSegment, targetStateData);
                            }
                            else
                            {
                                FillFixedRight(ref rangeList, insideShapeSpans, formInfoCenter, fixRightSegment, targetStateData);
                                FillFixedLeft(ref rangeList, insideShapeSpans, formInfoCenter, fixLeftSegment, targetStateData);
                            }

                            FillRepeatInFormArea(ref rangeList, formInfoCenter, primarySegment);
                        }
                        else
                        {
                            FillFixedLeft(ref rangeList, insideShapeSpans, formInfoCenter, fixLeftSegment, targetStateData);
                        }
                    }
                }
            }

            return rangeList;
        }

        /// <summary>
        /// Marks needles fromNeedle to fromNeedle + count - 1 as outside form in every row:
        /// transparent for design state data, and OutsideForm (another version's middle needle) front and rear otherwise.
        /// GetColumnsOutsideForm tests for these same two values.
        /// </summary>
        static void SetOutsideFormToState(IStateDataBase stateData, int fromNeedle, int count)
        {
            // Each row's buffer is fetched with GetOrDefault, made writeable, filled and set back,
            // so the row keeps the changed data.
            foreach (var rowData in stateData.Rows)
            {
                if (stateData is IDesignStateData)
                {
                    var transparency = rowData.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).GetWriteable();
                    // A zero count skips the fill, but the transparency data is still written back
                    // to the row.
                    if (count > 0)
                    {
                        transparency.Fill(fromNeedle, count, NeedleTransparency.Transparent);
                    }

                    rowData.Set(NeedleDataKind.Transparency, transparency);
                }
                else
                {
                    var needleDataFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                    needleDataFront.Fill(fromNeedle, count, NeedleActionId.OutsideForm /* other version: MiddleNeedle */);
                    rowData.Set(NeedleDataKind.NeedleActionFront, needleDataFront);
                    var needleDataRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                    needleDataRear.Fill(fromNeedle, count, NeedleActionId.OutsideForm /* other version: MiddleNeedle */);
                    rowData.Set(NeedleDataKind.NeedleActionRear, needleDataRear);
                }
                
            }
        }

        /// <summary>
        /// Removes target columns whose source position lies in a segment's excess width and that
        /// are marked outside the form in the checked rows. The positions match the sides where the
        /// range computation places excess width.
        /// </summary>
        private static void RemoveExcessWidthColumns(IStartData startDataRegion, [NotNull] IRowData firstRow)
        {
            // Only single-pattern state data with a start element key is handled; otherwise
            // nothing changes.
            if (firstRow.State is not ISinglePatternStateDataBase data || startDataRegion.StartElementKeyOrId.IsEmpty)
            {
                return;
            }

            // The outside-form check covers rows after this row.
            var lastRow = firstRow.State.Rows.Last();
            var repeatSegments = DependencyInjectionFactory.GetInstance<IRepeatSegments>();
            var moduleHost = data.PatternProject.ModuleCollection.GetModuleRegionHost(startDataRegion.StartElementKeyOrId.Key);
            if (moduleHost != null)
            {
                // The region kind follows the knitting technology, and modules in Kw state
                // override it.
                var regionKind = data.SinglePattern.KnittingTechnology == KnittingTechnology.OneXOne ? ModuleRegionKind.Region1x1L1Left : ModuleRegionKind.RegionStandardLeft; // other version: Flatbed ? FbContentRegion : CbContentRegion
                if (moduleHost.Module.StateData.IsStateKw)
                {
                    regionKind = ModuleRegionKind.RegionKwL0Left; // other version: KatSequence
                }

                repeatSegments.Init(moduleHost.Module, regionKind);
                if (repeatSegments.Segments.Any())
                {
                    var positions = new HashSet<int>();
                    // Collects the source columns covered by excess width. For left-to-right
                    // starts and right-to-left ends the excess lies at the segment's left, counted
                    // up from StartPosition; otherwise it lies at the right, counted down from
                    // EndPosition. Example: excess 2 with StartPosition 4 gives 4 and 5; with
                    // EndPosition 9 it gives 9 and 8.
                    foreach (var seg in repeatSegments.Segments.Where(a => a.CntExcessWidth > 0))
                    {
                        if (seg.RepeatDirection == RepeatDirection.LeftToRight && seg.RepeatSegmentKind == RepeatSegmentKind.StartSegment ||
                            seg.RepeatDirection == RepeatDirection.RightToLeft && seg.RepeatSegmentKind == RepeatSegmentKind.EndSegment)
                        {
                            for (var i = 0; i < seg.CntExcessWidth; i++)
                            {
                                positions.Add(seg.StartPosition + i);
                            }
                        }
                        else if (seg.RepeatDirection == RepeatDirection.RightToLeft && seg.RepeatSegmentKind == RepeatSegmentKind.StartSegment ||
                                 seg.RepeatDirection == RepeatDirection.LeftToRight && seg.RepeatSegmentKind == RepeatSegmentKind.EndSegment)
                        {
                            for (var i = 0; i < seg.CntExcessWidth; i++)
                            {
                                positions.Add(seg.EndPosition - i);
                            }
                        }

                    }

                    // Entry i of the first row's KeOffsetX buffer (another version's NeedleOrderOK) is compared with the
                    // collected source positions. When it matches, column i becomes a candidate.
                    firstRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out var arr);

                    // The buffer index is taken as the column index into data.Columns.
                    var toDelete = new HashSet<IColumnData>();
                    for (var i = 0; i < arr.Length; i++)
                    {
                        if (positions.Contains(arr[i]))
                        {
                            toDelete.Add(data.Columns[i]);
                        }
                    }

                    // Only candidates that pass the outside-form check are removed. The rows
                    // checked run from lastRow.RowIndex + 1 up to but excluding data.NrOfRows - 1,
                    // and when that range is empty every candidate is returned.
                    var outsideCols = GetColumnsOutsideForm(toDelete, lastRow.RowIndex + 1, data.NrOfRows - 1);
                    if (outsideCols.Any())
                    {
                        data.RemoveNeedles(outsideCols, false);
                    }
                }

            }
        }

        /// <summary>
        /// Returns the columns that, in every row from firstRowIndex up to but excluding
        /// lastRowIndex, have an OutsideForm front action or Transparent transparency. Empty input
        /// gives a new empty set, and an empty row range gives a copy of all input columns.
        /// </summary>
        static HashSet<IColumnData> GetColumnsOutsideForm(HashSet<IColumnData> columnsToCheck, int firstRowIndex, int lastRowIndex)
        {
            if (!columnsToCheck.Any())
            {
                return new HashSet<IColumnData>();
            }

            // All columns are taken to belong to the state data of the first one.
            var data = (IStateDataBase)columnsToCheck.First().State;
            // Works on a copy, so columnsToCheck can still be iterated while failing columns are
            // removed.
            var result = columnsToCheck.ToHashSet();
            for (var i = firstRowIndex; i < lastRowIndex; i++)
            {
                var row = data.Rows[i];
                var actionData = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var transparencyData = row.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency);
                foreach (var colData in columnsToCheck)
                {
                    // A column fails as soon as one row has neither marker, and once removed it
                    // stays removed.
                    if (actionData[colData.ColumnIndex] != NeedleActionId.OutsideForm /* other version: MiddleNeedle */ &&
                        transparencyData[colData.ColumnIndex] != NeedleTransparency.Transparent)
                    {
                        result.Remove(colData);
                    }
                }
            }

            return result;
        }
    }
}
