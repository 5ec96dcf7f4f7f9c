/*
 * Builds the list of insert positions and widths that lay repeat segments across each tube's
 * column ranges and across the gaps between neighbouring tubes, and records placement problems as
 * entries in errorMessagesKwStart. Segments are grouped per shape by InsideShapeIndex and paired
 * with tubes by position; within a tube the repeat groups are walked in RepeatIndex order. Even
 * ranges get a start, fill or end segment plus whole and partial repetitions, while odd ranges get
 * repetitions kept in phase with a shared repeat origin, followed by a fill that restores that
 * phase for the next even range. Left-to-right tubes anchor their arithmetic at the left end of
 * each range; any other direction mirrors it from the right end. Start and end segments may
 * overhang a range by CntExcessWidth, that overhang is taken off the neighbouring gap, and once
 * all tubes are done each remaining gap is either filled by one outside-shape segment or, if
 * overhangs from both sides overlapped, reported as too small.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Business.Messages;

namespace Phx.Components.Business 
{ 
    internal partial class ReplaceStart : IReplaceStart
    {
        /// <summary>
        /// Errors are not part of the return value; they are left in the errorMessagesKwStart
        /// field, which is cleared on entry, so they belong to the latest call only. The tubes are
        /// expected in left-to-right column order, because gaps are computed between each tube's To
        /// and the next tube's From. When the tube count and the shape group count differ, the
        /// result is an empty list with no error added.
        /// </summary>
        private IReadOnlyList<InsertRangeInfoKw> CalculateInsertRangesForKwStart(IReadOnlyList<IRepeatSegment> repeatSegments, IReadOnlyList<IReplaceStart.TubeInfo> tubeInfosOfPattern, IDesignStateData targetStateData)
        {
            if (IsInvolvedUserAndDebugging)
            {
                Dump_TubeInfos(targetStateData, tubeInfosOfPattern);
            }
            // Cleared before any early exit, so a call that returns an empty list also leaves no
            // errors from a previous call.
            errorMessagesKwStart.Clear();
            List<InsertRangeInfoKw> insertRanges = new List<InsertRangeInfoKw>();
            // GroupBy keeps its keys in order of first appearance, not sorted by InsideShapeIndex.
            // shapeGroups[i] is later paired with tubeInfosOfPattern[i], so the segments must list
            // their shapes in the same order as the tubes.
            IGrouping<int, IRepeatSegment>[] shapeGroups = repeatSegments.GroupBy((IRepeatSegment seg) => seg.InsideShapeIndex).ToArray();
            int shapeGroupCount = shapeGroups.Count();
            // One shape group per tube is required; on any mismatch nothing is computed and the
            // empty list is returned.
            if (tubeInfosOfPattern.Count == shapeGroupCount)
            {
                // One span per pair of adjacent tubes, held as start and count. The tube loop
                // below narrows these spans by the overhang of start and end segments before the
                // gaps themselves are filled. With fewer than two tubes the list stays empty.
                List<PhxSpan<int>> gaps = new List<PhxSpan<int>>();
                for (int tubeIndex = 0; tubeIndex < tubeInfosOfPattern.Count - 1; tubeIndex++)
                {
                    IReplaceStart.TubeInfo currentTube = tubeInfosOfPattern[tubeIndex];
                    IReplaceStart.TubeInfo nextTube = tubeInfosOfPattern[tubeIndex + 1];
                    int gapStart = currentTube.To + 1;
                    int gapEnd = nextTube.From - 1;
                    // Example: a tube ending at column 19 followed by one starting at 30 gives
                    // gapStart 20, gapEnd 29 and a span of (20, 10). Adjacent tubes with nothing
                    // between them give a count of 0.
                    PhxSpan<int> gap = new PhxSpan<int>(gapStart, gapEnd - gapStart + 1);
                    gaps.Add(gap);
                    // The condition does not depend on tubeIndex. When the number of outside-shape
                    // segments is not one less than the tube count, the loop stops right after the
                    // first gap is added, so gaps then holds a single span.
                    if (repeatSegments.Where((IRepeatSegment seg) => seg.ShapeStatus == ShapeStatus.OutsideShape).ToArray().Length != tubeInfosOfPattern.Count - 1)
                    {
                        break;
                    }
                }
                // Each tube is handled on its own, but all of them write into the shared gaps list
                // and insertRanges, so the gap adjustments from every tube are in place before the
                // gap loop at the end.
                for (int tubeIndex = 0; tubeIndex < tubeInfosOfPattern.Count; tubeIndex++)
                {
                    IGrouping<int, IRepeatSegment> shapeGroup = shapeGroups[tubeIndex];
                    IReplaceStart.TubeInfo tubeInfo = tubeInfosOfPattern[tubeIndex];
                    // Only repetition segments whose ShapeStatus is not the enum default are
                    // counted. A tube whose Ranges count differs from this number is skipped
                    // entirely: it adds no inserts, no gap adjustment and no error.
                    IRepeatSegment[] repetitionSegments = shapeGroup.Where((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment && seg.ShapeStatus != default(ShapeStatus)).ToArray();
                    if (tubeInfo.Ranges.Count != repetitionSegments.Length)
                    {
                        continue;
                    }
                    // The whole group's direction is taken from its first segment. Only
                    // LeftToRight takes this branch; every other value goes to the mirrored branch
                    // below.
                    RepeatDirection repeatDirection = shapeGroup.First().RepeatDirection;
                    if (repeatDirection == RepeatDirection.LeftToRight)
                    {
                        // repeatOrigin of -1 means "not yet set". offset carries the width already
                        // used at the left end of the next even range, first by the start segment
                        // and later by the fill placed at the end of an odd range.
                        IGrouping<int, IRepeatSegment>[] repeatGroups = shapeGroup.GroupBy((IRepeatSegment seg) => seg.RepeatIndex).ToArray();
                        int repeatOrigin = -1;
                        int offset = 0;
                        // Groups run in ascending RepeatIndex. An even index is processed only
                        // when its range flag is false, and an odd index only when it is true; a
                        // range whose flag does not match its parity is skipped silently, and
                        // offset then keeps its previous value.
                        foreach (IGrouping<int, IRepeatSegment> repeatGroup in repeatGroups.OrderBy((IGrouping<int, IRepeatSegment> grp) => grp.Key))
                        {
                            int repeatIndex = repeatGroup.Key;
                            // Going left to right, the range index equals the repeat index. This
                            // assumes the repeat indices run 0..n-1 without holes. The next line
                            // indexes tubeInfo.Ranges by it, which has the same
                            // requirement.
                            int rangeIndex = repeatIndex;
                            (PhxSpan<int>, bool) range = tubeInfo.Ranges[rangeIndex];
                            IRepeatSegment[] segments = repeatGroup.ToArray();
                            // Even ranges carry the start segment (on index 0), a closing fill or
                            // end segment, and as many whole repetitions as fit in between.
                            if (!range.Item2 && repeatIndex % 2 == 0)
                            {
                                if (repeatIndex == 0)
                                {
                                    IRepeatSegment startSegment = segments.FirstOrDefault((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.StartSegment);
                                    if (startSegment != null)
                                    {
                                        // The start segment sticks out to the left of the range by
                                        // CntExcessWidth, so only startWidth of its columns lie
                                        // inside the range. Example: Count 10 with excess 4 at a
                                        // range starting at column 20 gives startWidth 6 and
                                        // startPos 16.
                                        int startWidth = startSegment.Count - startSegment.CntExcessWidth;
                                        int startPos = range.Item1.Start - startSegment.CntExcessWidth;
                                        InsertRangeInfoKw startInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = startPos,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = startSegment.Count,
                                            InsertSegment = startSegment
                                        };
                                        // Set even when the insert is rejected below, so the
                                        // repetitions still begin after the space the start
                                        // segment would have used.
                                        offset = startWidth;
                                        // A negative startPos would place the overhang before the
                                        // first needle.
                                        if (startPos >= 0)
                                        {
                                            insertRanges.Add(startInsert);
                                            int leftGapIndex = tubeIndex - 1;
                                            if (leftGapIndex >= 0 && leftGapIndex < gaps.Count)
                                            {
                                                PhxSpan<int> leftGap = gaps[leftGapIndex];
                                                // The overhang takes columns from the right end of
                                                // the gap to the left. Example: gap (20, 10) with
                                                // excess 4 becomes (20, 6), ending at 25 instead of
                                                // 29.
                                                leftGap.Count -= startSegment.CntExcessWidth;
                                                gaps[leftGapIndex] = leftGap;
                                            }
                                            tubeInfo.InsertExcessWidthLeft = (ushort)startSegment.CntExcessWidth;
                                        }
                                        else
                                        {
                                            // Message positions are passed 1-based. The error
                                            // range is clipped to begin at column 0. Example:
                                            // startPos -2 with Count 8 gives errorFrom -2, errorTo
                                            // 5, positions -1 and 6 in the message, and Range (0,
                                            // 6).
                                            int errorFrom = startInsert.InsertPos;
                                            int errorTo = startInsert.InsertPos + startInsert.InsertSegment.Count - 1;
                                            errorMessagesKwStart.Add(new ErrorMessageInfo
                                            {
                                                Message = new RST_KwStartCannotInsertSegmentOutsidePatternMessage($"{startInsert.InsertSegment.RepeatSegmentKind.ToString()} LEFT", errorFrom + 1, errorTo + 1, targetStateData, new List<string>(), null),
                                                Range = new PhxSpan<int>(0, errorTo + 1)
                                            });
                                        }
                                    }
                                }
                                // Set only once per tube, on the first matching even range,
                                // normally repeat 0. Every odd range phase-aligns its repetitions
                                // to this column. Example: range start 20 and offset 6 give origin
                                // 26.
                                if (repeatOrigin < 0)
                                {
                                    repeatOrigin = range.Item1.Start + offset;
                                }
                                // First throws InvalidOperationException when the group has no
                                // repetition segment.
                                IRepeatSegment repetitionSegment = segments.First((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment);
                                IRepeatSegment closingSegment = null;
                                int closingWidth = 0;
                                // Only the last repeat group closes with an end segment; every
                                // earlier even range closes with a fill segment instead.
                                if (repeatIndex == repeatGroups.Length - 1)
                                {
                                    IRepeatSegment[] endSegments = segments.Where((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.EndSegment).ToArray();
                                    // With several end segments, the one chosen must leave a whole
                                    // number of repetitions between offset and itself.
                                    if (endSegments.Length > 1)
                                    {
                                        foreach (IRepeatSegment endCandidate in endSegments)
                                        {
                                            int endWidth = endCandidate.Count - endCandidate.CntExcessWidth;
                                            // Example: range count 40, offset 6, repetition width
                                            // 8, candidates with inside widths 4 and 2: 40-6-4=30
                                            // leaves 6, 40-6-2=32 leaves 0, so the second
                                            // candidate is taken.
                                            if ((range.Item1.Count - offset - endWidth) % repetitionSegment.Count == 0)
                                            {
                                                closingSegment = endCandidate;
                                                break;
                                            }
                                        }
                                    }
                                    else if (endSegments.Length == 1)
                                    {
                                        // A single end segment is taken without the fit test; any
                                        // mismatch then shows up as a partial repetition below
                                        // instead of an error.
                                        closingSegment = endSegments.First();
                                    }
                                    if (closingSegment != null)
                                    {
                                        closingWidth = closingSegment.Count - closingSegment.CntExcessWidth;
                                        // The end segment's inside part ends flush with the range
                                        // end, and its overhang sticks out to the right into the
                                        // next gap.
                                        int endPos = range.Item1.Start + range.Item1.Count - closingWidth;
                                        InsertRangeInfoKw endInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = endPos,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = closingSegment.Count,
                                            InsertSegment = closingSegment
                                        };
                                        // The last column of the end segment must lie before
                                        // NrOfNeedles.
                                        if (endInsert.InsertPos + endInsert.InsertSegment.Count - 1 < targetStateData.NrOfNeedles)
                                        {
                                            insertRanges.Add(endInsert);
                                            int rightGapIndex = tubeIndex;
                                            if (rightGapIndex >= 0 && rightGapIndex < gaps.Count)
                                            {
                                                PhxSpan<int> rightGap = gaps[rightGapIndex];
                                                // The overhang takes columns from the left end of
                                                // the right-hand gap. Example: gap (20, 10) with
                                                // excess 3 becomes (23, 7).
                                                rightGap.Start += closingSegment.CntExcessWidth;
                                                rightGap.Count -= closingSegment.CntExcessWidth;
                                                gaps[rightGapIndex] = rightGap;
                                            }
                                            tubeInfo.InsertExcessWidthRight = (ushort)closingSegment.CntExcessWidth;
                                        }
                                        else
                                        {
                                            // The error range runs from the insert position to the
                                            // last needle.
                                            int errorFrom = endInsert.InsertPos;
                                            int errorTo = endInsert.InsertPos + endInsert.InsertSegment.Count - 1;
                                            errorMessagesKwStart.Add(new ErrorMessageInfo
                                            {
                                                Message = new RST_KwStartCannotInsertSegmentOutsidePatternMessage($"{endInsert.InsertSegment.RepeatSegmentKind.ToString()}", errorFrom + 1, errorTo + 1, targetStateData, new List<string>(), null),
                                                Range = new PhxSpan<int>(errorFrom, targetStateData.NrOfNeedles - errorFrom)
                                            });
                                        }
                                    }
                                    else if (endSegments.Length > 1)
                                    {
                                        // None of several end segments fits. The reported width is
                                        // what is left over after whole repetitions. Example:
                                        // count 40, offset 6, width 8 gives remainder 2, reported
                                        // at the last two columns of the range.
                                        int remainder = (range.Item1.Count - offset) % repetitionSegment.Count;
                                        int errorPos = range.Item1.Start + range.Item1.Count - remainder;
                                        errorMessagesKwStart.Add(new ErrorMessageInfo
                                        {
                                            Message = new RST_KwStartNoCompatibleEndSegmentMessage(remainder, targetStateData, new List<string>(), null),
                                            Range = new PhxSpan<int>(errorPos, remainder)
                                        });
                                    }
                                }
                                else
                                {
                                    // The first fill segment, in segment order, whose full Count
                                    // leaves a whole number of repetitions after offset is used.
                                    foreach (IRepeatSegment fillCandidate in from seg in segments
                                                                             where seg.RepeatSegmentKind == RepeatSegmentKind.FillSegment
                                                                             select seg)
                                    {
                                        if ((range.Item1.Count - offset - fillCandidate.Count) % repetitionSegment.Count == 0)
                                        {
                                            closingSegment = fillCandidate;
                                            break;
                                        }
                                    }
                                    if (closingSegment != null)
                                    {
                                        closingWidth = closingSegment.Count - closingSegment.CntExcessWidth;
                                        // The fill ends flush with the range end. closingWidth
                                        // above subtracts CntExcessWidth, while this position uses
                                        // the full Count.
                                        int fillPos = range.Item1.Start + range.Item1.Count - closingSegment.Count;
                                        InsertRangeInfoKw fillInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = fillPos,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = closingSegment.Count,
                                            InsertSegment = closingSegment
                                        };
                                        insertRanges.Add(fillInsert);
                                    }
                                    else
                                    {
                                        // Without a fitting fill, an error is added only when
                                        // whole repetitions do not fill the range exactly; with
                                        // remainder 0 the range closes cleanly with repetitions
                                        // only.
                                        int remainder = (range.Item1.Count - offset) % repetitionSegment.Count;
                                        if (remainder != 0)
                                        {
                                            int errorPos = range.Item1.Start + range.Item1.Count - remainder;
                                            errorMessagesKwStart.Add(new ErrorMessageInfo
                                            {
                                                Message = new RST_KwStartNoCompatibleFillSegmentMessage(remainder, targetStateData, new List<string>(), null),
                                                Range = new PhxSpan<int>(errorPos, remainder)
                                            });
                                        }
                                    }
                                }

                                // Space left between the leading offset and the closing segment.
                                // Example: count 40, offset 6, closingWidth 2 gives 32.
                                int repeatWidth = range.Item1.Count - offset - closingWidth;
                                if (repeatWidth > 0)
                                {
                                    // Example: 32 / 8 gives 4 whole repetitions at Start+6. When
                                    // repeatWidth is smaller than one repetition, repeatCount is 0
                                    // and an insert with count and width 0 is still added.
                                    int repeatCount = repeatWidth / repetitionSegment.Count;
                                    int repeatPos = range.Item1.Start + offset;
                                    int fullWidth = repetitionSegment.Count * repeatCount;
                                    InsertRangeInfoKw repeatInsert = new InsertRangeInfoKw
                                    {
                                        InsertPos = repeatPos,
                                        InsertCount = repeatCount,
                                        InsertWidthFromLeft = fullWidth,
                                        InsertSegment = repetitionSegment
                                    };
                                    insertRanges.Add(repeatInsert);
                                    // Example: with closingWidth 0, repeatWidth 34 gives 4
                                    // repetitions and a partial of 2, the left 2 columns of the
                                    // repetition placed right after the 32 whole columns.
                                    int partialWidth = repeatWidth % repetitionSegment.Count;
                                    if (partialWidth > 0)
                                    {
                                        InsertRangeInfoKw partialInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = repeatPos + fullWidth,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = partialWidth,
                                            InsertSegment = repetitionSegment
                                        };
                                        insertRanges.Add(partialInsert);
                                    }
                                }
                            }
                            else if (range.Item2 && repeatIndex % 2 == 1)
                            {
                                // Odd ranges are filled with repetitions that keep the phase set
                                // by repeatOrigin, so the pattern lines up across ranges. They are
                                // followed by a fill segment that brings the next even range back
                                // into phase.
                                IRepeatSegment repetitionSegment = segments.First((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment);
                                if (range.Item1.Count > 0)
                                {
                                    int rangeStart = range.Item1.Start;
                                    // leadWidth is how much of the current repetition is still
                                    // missing at rangeStart. Example: origin 10, rangeStart 23,
                                    // width 8: (23-10) % 8 = 5, so leadWidth is 3 and the
                                    // right-hand 3 columns of a repetition go to columns 23 to 25.
                                    int leadWidth = repetitionSegment.Count - (rangeStart - repeatOrigin) % repetitionSegment.Count;
                                    // When rangeStart is exactly on a repetition boundary, no lead
                                    // piece is needed.
                                    if (leadWidth == repetitionSegment.Count)
                                    {
                                        leadWidth = 0;
                                    }
                                    if (leadWidth > 0)
                                    {
                                        InsertRangeInfoKw leadInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = rangeStart,
                                            InsertCount = 1,
                                            InsertWidthFromRight = leadWidth,
                                            InsertSegment = repetitionSegment
                                        };
                                        insertRanges.Add(leadInsert);
                                    }
                                    int fullPos = rangeStart + leadWidth;
                                    // Example, continued with count 20: (20-3) / 8 = 2 whole
                                    // repetitions starting at column 26, which is origin 10 plus
                                    // 16.
                                    int fullCount = (range.Item1.Count - leadWidth) / repetitionSegment.Count;
                                    int fullWidth = fullCount * repetitionSegment.Count;
                                    if (fullCount > 0)
                                    {
                                        InsertRangeInfoKw fullInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = fullPos,
                                            InsertCount = fullCount,
                                            InsertWidthFromLeft = fullWidth,
                                            InsertSegment = repetitionSegment
                                        };
                                        insertRanges.Add(fullInsert);
                                    }
                                    int tailPos = fullPos + fullWidth;
                                    // Example, continued: the tail starts at 26+16=42, and
                                    // tailWidth is 20 - (42-23) = 1, the left-hand column of one
                                    // more repetition.
                                    int tailWidth = range.Item1.Count - (tailPos - rangeStart);
                                    if (tailWidth > 0)
                                    {
                                        InsertRangeInfoKw tailInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = tailPos,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = tailWidth,
                                            InsertSegment = repetitionSegment
                                        };
                                        insertRanges.Add(tailInsert);
                                    }
                                }
                                // The fill starts right after the range. For an empty range it
                                // starts one column later than Start.
                                int fillPos = range.Item1.Start + range.Item1.Count;
                                if (range.Item1.Count == 0)
                                {
                                    fillPos = range.Item1.Start + 1;
                                }
                                IRepeatSegment fillSegment = null;
                                foreach (IRepeatSegment fillCandidate in segments.Where((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.FillSegment))
                                {
                                    // The fill must end on a repetition boundary. Example: fillPos
                                    // 43, origin 10, width 8, fills of 5 and 7: 43+5-10=38 leaves
                                    // 6, 43+7-10=40 leaves 0, so the 7-wide fill is chosen.
                                    if ((fillPos + fillCandidate.Count - repeatOrigin) % repetitionSegment.Count == 0)
                                    {
                                        fillSegment = fillCandidate;
                                        break;
                                    }
                                }
                                if (fillSegment != null)
                                {
                                    InsertRangeInfoKw fillInsert = new InsertRangeInfoKw
                                    {
                                        InsertPos = fillPos,
                                        InsertCount = 1,
                                        InsertWidthFromLeft = fillSegment.Count,
                                        InsertSegment = fillSegment
                                    };
                                    insertRanges.Add(fillInsert);
                                    // The fill runs into the next even range, so that range's
                                    // repetitions must begin after the fill.
                                    offset = fillSegment.Count;
                                }
                                else
                                {
                                    // Width a fill would have needed. Example: fillPos 43, origin
                                    // 10, width 8: 33 % 8 = 1, so missingWidth is 7. When fillPos
                                    // is already on a boundary, missingWidth equals the width and
                                    // remainder becomes 0, so no error is added.
                                    int missingWidth = repetitionSegment.Count - (fillPos - repeatOrigin) % repetitionSegment.Count;
                                    int remainder = missingWidth % repetitionSegment.Count;
                                    offset = remainder;
                                    if (remainder != 0)
                                    {
                                        int errorPos = fillPos;
                                        errorMessagesKwStart.Add(new ErrorMessageInfo
                                        {
                                            Message = new RST_KwStartNoCompatibleFillSegmentMessage(missingWidth, targetStateData, new List<string>(), null),
                                            Range = new PhxSpan<int>(errorPos, missingWidth)
                                        });
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Mirror image of the left-to-right branch: start segments sit at the
                        // right end of the tube, end segments at the left, and repetitions are
                        // counted leftwards from repeatOrigin.
                        IGrouping<int, IRepeatSegment>[] repeatGroups = shapeGroup.GroupBy((IRepeatSegment seg) => seg.RepeatIndex).ToArray();
                        int repeatOrigin = -1;
                        int offset = 0;
                        foreach (IGrouping<int, IRepeatSegment> repeatGroup in repeatGroups.OrderBy((IGrouping<int, IRepeatSegment> grp) => grp.Key))
                        {
                            int repeatIndex = repeatGroup.Key;
                            // Repeat 0 maps to the last range. Example with 3 groups: repeat 0, 1
                            // and 2 use ranges 2, 1 and 0.
                            int rangeIndex = repeatGroups.Length - repeatIndex - 1;
                            (PhxSpan<int>, bool) range = tubeInfo.Ranges[rangeIndex];
                            IRepeatSegment[] segments = repeatGroup.ToArray();
                            if (!range.Item2 && repeatIndex % 2 == 0)
                            {
                                if (repeatIndex == 0)
                                {
                                    IRepeatSegment startSegment = segments.FirstOrDefault((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.StartSegment);
                                    if (startSegment != null)
                                    {
                                        int startWidth = startSegment.Count - startSegment.CntExcessWidth;
                                        // Example: range (50, 30), Count 10, excess 4: startWidth
                                        // 6, startPos 74, so the segment covers 74 to 83 and
                                        // overhangs the range end at 79 by 4.
                                        int startPos = range.Item1.Start + range.Item1.Count - startWidth;
                                        InsertRangeInfoKw startInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = startPos,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = startSegment.Count,
                                            InsertSegment = startSegment
                                        };
                                        offset = startWidth;
                                        // The last column of the start segment must lie before
                                        // NrOfNeedles; the message is tagged RIGHT, and its range
                                        // runs to the last needle.
                                        if (startInsert.InsertPos + startInsert.InsertSegment.Count - 1 < targetStateData.NrOfNeedles)
                                        {
                                            insertRanges.Add(startInsert);
                                            int rightGapIndex = tubeIndex;
                                            if (rightGapIndex >= 0 && rightGapIndex < gaps.Count)
                                            {
                                                PhxSpan<int> rightGap = gaps[rightGapIndex];
                                                // The overhang moves the right-hand gap's start
                                                // right by the excess and shortens it by the same
                                                // amount.
                                                rightGap.Start += startSegment.CntExcessWidth;
                                                rightGap.Count -= startSegment.CntExcessWidth;
                                                gaps[rightGapIndex] = rightGap;
                                            }
                                            tubeInfo.InsertExcessWidthRight = (ushort)startSegment.CntExcessWidth;
                                        }
                                        else
                                        {
                                            int errorFrom = startInsert.InsertPos;
                                            int errorTo = startInsert.InsertPos + startInsert.InsertSegment.Count - 1;
                                            errorMessagesKwStart.Add(new ErrorMessageInfo
                                            {
                                                Message = new RST_KwStartCannotInsertSegmentOutsidePatternMessage($"{startInsert.InsertSegment.RepeatSegmentKind.ToString()} RIGHT", errorFrom + 1, errorTo + 1, targetStateData, new List<string>(), null),
                                                Range = new PhxSpan<int>(errorFrom, targetStateData.NrOfNeedles - errorFrom)
                                            });
                                        }
                                    }
                                }
                                if (repeatOrigin < 0)
                                {
                                    // Here the origin is measured from the right. Example: range
                                    // (50, 30) with offset 6 gives origin 74, and repetitions are
                                    // laid leftwards from that column.
                                    repeatOrigin = range.Item1.Start + range.Item1.Count - offset;
                                }
                                IRepeatSegment repetitionSegment = segments.First((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment);
                                IRepeatSegment closingSegment = null;
                                int closingWidth = 0;
                                if (repeatIndex == repeatGroups.Length - 1)
                                {
                                    IRepeatSegment[] endSegments = segments.Where((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.EndSegment).ToArray();
                                    if (endSegments.Length > 1)
                                    {
                                        foreach (IRepeatSegment endCandidate in endSegments)
                                        {
                                            int endWidth = endCandidate.Count - endCandidate.CntExcessWidth;
                                            // The same fit test as in the left-to-right branch,
                                            // since only widths are compared.
                                            if ((range.Item1.Count - offset - endWidth) % repetitionSegment.Count == 0)
                                            {
                                                closingSegment = endCandidate;
                                                break;
                                            }
                                        }
                                    }
                                    else if (endSegments.Length == 1)
                                    {
                                        closingSegment = endSegments.First();
                                    }
                                    if (closingSegment != null)
                                    {
                                        closingWidth = closingSegment.Count - closingSegment.CntExcessWidth;
                                        // The end segment's inside part starts at the range start,
                                        // and its overhang sticks out to the left into the
                                        // previous gap; a position below 0 is rejected below.
                                        int endPos = range.Item1.Start - closingSegment.CntExcessWidth;
                                        InsertRangeInfoKw endInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = endPos,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = closingSegment.Count,
                                            InsertSegment = closingSegment
                                        };
                                        if (endInsert.InsertPos >= 0)
                                        {
                                            insertRanges.Add(endInsert);
                                            int leftGapIndex = tubeIndex - 1;
                                            if (leftGapIndex >= 0 && leftGapIndex < gaps.Count)
                                            {
                                                PhxSpan<int> leftGap = gaps[leftGapIndex];
                                                // The overhang takes columns from the right end of
                                                // the left-hand gap, the same adjustment the
                                                // left-to-right start segment makes.
                                                leftGap.Count -= closingSegment.CntExcessWidth;
                                                gaps[leftGapIndex] = leftGap;
                                            }
                                            tubeInfo.InsertExcessWidthLeft = (ushort)closingSegment.CntExcessWidth;
                                        }
                                        else
                                        {
                                            int errorFrom = endInsert.InsertPos;
                                            int errorTo = endInsert.InsertPos + endInsert.InsertSegment.Count - 1;
                                            errorMessagesKwStart.Add(new ErrorMessageInfo
                                            {
                                                Message = new RST_KwStartCannotInsertSegmentOutsidePatternMessage($"{endInsert.InsertSegment.RepeatSegmentKind.ToString()}", errorFrom + 1, errorTo + 1, targetStateData, new List<string>(), null),
                                                Range = new PhxSpan<int>(0, errorTo + 1)
                                            });
                                        }
                                    }
                                    else if (endSegments.Length > 1)
                                    {
                                        // Reported at the range start, where the end segment would
                                        // have gone.
                                        int remainder = (range.Item1.Count - offset) % repetitionSegment.Count;
                                        int errorPos = range.Item1.Start;
                                        errorMessagesKwStart.Add(new ErrorMessageInfo
                                        {
                                            Message = new RST_KwStartNoCompatibleEndSegmentMessage(remainder, targetStateData, new List<string>(), null),
                                            Range = new PhxSpan<int>(errorPos, remainder)
                                        });
                                    }
                                }
                                else
                                {
                                    foreach (IRepeatSegment fillCandidate in from seg in segments
                                                                             where seg.RepeatSegmentKind == RepeatSegmentKind.FillSegment
                                                                             select seg)
                                    {
                                        if ((range.Item1.Count - offset - fillCandidate.Count) % repetitionSegment.Count == 0)
                                        {
                                            closingSegment = fillCandidate;
                                            break;
                                        }
                                    }
                                    if (closingSegment != null)
                                    {
                                        closingWidth = closingSegment.Count - closingSegment.CntExcessWidth;
                                        // The fill is placed flush with the left end of the range,
                                        // mirroring the right-flush placement in the other branch.
                                        int fillPos = range.Item1.Start;
                                        InsertRangeInfoKw fillInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = fillPos,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = closingSegment.Count,
                                            InsertSegment = closingSegment
                                        };
                                        insertRanges.Add(fillInsert);
                                    }
                                    else
                                    {
                                        int remainder = (range.Item1.Count - offset) % repetitionSegment.Count;
                                        if (remainder != 0)
                                        {
                                            int errorPos = range.Item1.Start;
                                            errorMessagesKwStart.Add(new ErrorMessageInfo
                                            {
                                                Message = new RST_KwStartNoCompatibleFillSegmentMessage(remainder, targetStateData, new List<string>(), null),
                                                Range = new PhxSpan<int>(errorPos, remainder)
                                            });
                                        }
                                    }
                                }

                                // Same widths as the left-to-right branch; only the positions are
                                // mirrored.
                                int repeatWidth = range.Item1.Count - offset - closingWidth;
                                if (repeatWidth > 0)
                                {
                                    int repeatCount = repeatWidth / repetitionSegment.Count;
                                    int fullWidth = repetitionSegment.Count * repeatCount;
                                    // The whole repetitions end offset columns before the range
                                    // end. Example: range (50, 30), offset 5, closingWidth 3,
                                    // width 8: repeatWidth 22, 2 repetitions, and repeatPos
                                    // 50+30-16-5 = 59.
                                    int repeatPos = range.Item1.Start + range.Item1.Count - fullWidth - offset;
                                    InsertRangeInfoKw repeatInsert = new InsertRangeInfoKw
                                    {
                                        InsertPos = repeatPos,
                                        InsertCount = repeatCount,
                                        InsertWidthFromLeft = fullWidth,
                                        InsertSegment = repetitionSegment
                                    };
                                    insertRanges.Add(repeatInsert);
                                    int partialWidth = repeatWidth % repetitionSegment.Count;
                                    if (partialWidth > 0)
                                    {
                                        // Example, continued: partialWidth 6 is placed at 53 to
                                        // 58, to the left of the whole block, using the right-hand
                                        // 6 columns of the repetition so that it joins the block
                                        // seamlessly.
                                        InsertRangeInfoKw partialInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = repeatPos - partialWidth,
                                            InsertCount = 1,
                                            InsertWidthFromRight = partialWidth,
                                            InsertSegment = repetitionSegment
                                        };
                                        insertRanges.Add(partialInsert);
                                    }
                                }
                            }
                            else if (range.Item2 && repeatIndex % 2 == 1)
                            {
                                IRepeatSegment repetitionSegment = segments.First((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.RepetitionSegment);
                                if (range.Item1.Count > 0)
                                {
                                    // origin - (Start+Count) is the distance from the range's
                                    // right end to the origin. Example: origin 100, range (60,
                                    // 25): 15 % 8 = 7, so leadWidth is 1.
                                    int leadWidth = repetitionSegment.Count - (repeatOrigin - range.Item1.Count - range.Item1.Start) % repetitionSegment.Count;
                                    if (leadWidth == repetitionSegment.Count)
                                    {
                                        leadWidth = 0;
                                    }
                                    // Example, continued: leadPos is 84, which holds the left-hand
                                    // column of the repetition covering 84 to 91.
                                    int leadPos = range.Item1.Count + range.Item1.Start - leadWidth;
                                    if (leadWidth > 0)
                                    {
                                        InsertRangeInfoKw leadInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = leadPos,
                                            InsertCount = 1,
                                            InsertWidthFromLeft = leadWidth,
                                            InsertSegment = repetitionSegment
                                        };
                                        insertRanges.Add(leadInsert);
                                    }
                                    int fullCount = (range.Item1.Count - leadWidth) / repetitionSegment.Count;
                                    int fullWidth = fullCount * repetitionSegment.Count;
                                    // Example, continued: (25-1) / 8 = 3 repetitions, 24 columns,
                                    // so fullPos is 60, the range start.
                                    int fullPos = leadPos - fullWidth;
                                    if (fullCount > 0)
                                    {
                                        InsertRangeInfoKw fullInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = fullPos,
                                            InsertCount = fullCount,
                                            InsertWidthFromRight = fullWidth,
                                            InsertSegment = repetitionSegment
                                        };
                                        insertRanges.Add(fullInsert);
                                    }
                                    int rangeStart = range.Item1.Start;
                                    // Columns left over between the range start and the whole
                                    // block, filled with the right-hand part of a repetition; 0 in
                                    // the example above.
                                    int tailWidth = fullPos - rangeStart;
                                    if (tailWidth > 0)
                                    {
                                        InsertRangeInfoKw tailInsert = new InsertRangeInfoKw
                                        {
                                            InsertPos = rangeStart,
                                            InsertCount = 1,
                                            InsertWidthFromRight = tailWidth,
                                            InsertSegment = repetitionSegment
                                        };
                                        insertRanges.Add(tailInsert);
                                    }
                                }
                                // The fill ends just before the range start. For an empty range it
                                // ends one column later than Start.
                                int fillEnd = range.Item1.Start;
                                if (range.Item1.Count == 0)
                                {
                                    fillEnd = range.Item1.Start + 1;
                                }
                                IRepeatSegment fillSegment = null;
                                foreach (IRepeatSegment fillCandidate in segments.Where((IRepeatSegment seg) => seg.RepeatSegmentKind == RepeatSegmentKind.FillSegment))
                                {
                                    // The fill's left edge must fall on a repetition boundary
                                    // counted from the origin. Example: origin 100, fillEnd 60,
                                    // width 8: a fill of 4 starts at 56, and 100-56=44 leaves 4; a
                                    // fill of 4 is rejected, while a fill of 8 starting at 52
                                    // gives 48 and is taken.
                                    if ((repeatOrigin - (fillEnd - fillCandidate.Count)) % repetitionSegment.Count == 0)
                                    {
                                        fillSegment = fillCandidate;
                                        break;
                                    }
                                }
                                if (fillSegment != null)
                                {
                                    InsertRangeInfoKw fillInsert = new InsertRangeInfoKw
                                    {
                                        InsertPos = fillEnd - fillSegment.Count,
                                        InsertCount = 1,
                                        InsertWidthFromLeft = fillSegment.Count,
                                        InsertSegment = fillSegment
                                    };
                                    insertRanges.Add(fillInsert);
                                    offset = fillSegment.Count;
                                }
                                else
                                {
                                    // Example: origin 100, fillEnd 60, width 8: 40 % 8 = 0, so
                                    // missingWidth is 8, remainder is 0 and no error is added.
                                    // With fillEnd 61, 39 % 8 = 7 gives missingWidth 1 and an
                                    // error at column 60.
                                    int missingWidth = repetitionSegment.Count - (repeatOrigin - fillEnd) % repetitionSegment.Count;
                                    int remainder = missingWidth % repetitionSegment.Count;
                                    int fillStart = fillEnd - remainder;
                                    offset = remainder;
                                    if (remainder != 0)
                                    {
                                        int errorPos = fillStart;
                                        errorMessagesKwStart.Add(new ErrorMessageInfo
                                        {
                                            Message = new RST_KwStartNoCompatibleFillSegmentMessage(missingWidth, targetStateData, new List<string>(), null),
                                            Range = new PhxSpan<int>(errorPos, missingWidth)
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                // Runs after every tube, so each gap already reflects the overhangs from the tubes
                // on both of its sides.
                for (int gapIndex = 0; gapIndex < gaps.Count; gapIndex++)
                {
                    PhxSpan<int> gap = gaps[gapIndex];
                    // A negative count means the overhangs from both sides took more columns than
                    // the gap had. Example: gap (20, 10) shrunk to (26, 4) by a left-side end
                    // overhang of 6, then by 7 more from the right-side start, giving (26, -3).
                    if (gap.Count < 0)
                    {
                        // The message is built only when KwStartTubeDatas has entries for the
                        // tubes on both sides; otherwise the overlap is dropped without an error.
                        if (gapIndex + 1 < KwStartTubeDatas.Count)
                        {
                            KwStartTubeData leftTube = KwStartTubeDatas[gapIndex];
                            KwStartTubeData rightTube = KwStartTubeDatas[gapIndex + 1];
                            IModuleRegionHost moduleRegionHost = this.DesignState.PatternProject.ModuleCollection.GetModuleRegionHost(FirstKwStartElementKeyOrId.Key);
                            // For gap (26, -3), leftColumn reads column index 25 and rightColumn
                            // reads index 23, the two ends of the overlap.
                            IColumnData leftColumn = this.DesignState.GetColumnByIndex(gap.Start - 1);
                            IColumnData rightColumn = this.DesignState.GetColumnByIndex(gap.Start + gap.Count);
                            IRowData firstRow = InsertedRowsForStartInDesignState.FirstOrDefault();
                            // The rows of the search rectangle run from the first to the last
                            // inserted start row; with the list null, lastRow falls back to
                            // firstRow.
                            IRowData lastRow = InsertedRowsForStartInDesignState?.LastOrDefault() ?? firstRow;
                            string searchText = searchBuilder.SearchRectangleById(rightColumn.ColumnId, firstRow.RowId, leftColumn.ColumnId, lastRow.RowId);
                            string elementMetadataName = moduleRegionHost?.Module.MetaData.Name ?? string.Empty;
                            RST_KwStartTooSmallDistanceBetweenTubesMessage message = new RST_KwStartTooSmallDistanceBetweenTubesMessage(elementMetadataName, leftTube.StartTubeName, rightTube.StartTubeName, rightColumn.ColumnNumber, leftColumn.ColumnNumber, null, searchText, pinPosition: null);
                            // The reported range is the overlap itself; for gap (26, -3) it is
                            // (23, 3), covering columns 23 to 25.
                            PhxSpan<int> range = new PhxSpan<int>(gap.Start + gap.Count, -gap.Count);
                            errorMessagesKwStart.Add(new ErrorMessageInfo
                            {
                                Message = message,
                                Range = range
                            });
                        }
                        // A negative gap never gets an insert, whether or not a message was added.
                        continue;
                    }
                    // Gap i is paired with the i-th outside-shape segment in repeatSegments order;
                    // the query is rebuilt for every gap.
                    IRepeatSegment gapSegment = (from seg in repeatSegments
                                                 where seg.ShapeStatus == ShapeStatus.OutsideShape
                                                 select seg).ToArray()[gapIndex];
                    InsertRangeInfoKw gapInsert = new InsertRangeInfoKw
                    {
                        InsertPos = gap.Start,
                        InsertCount = 1,
                        InsertSegment = gapSegment
                    };
                    // The segment direction decides from which side of the gap segment its width
                    // is taken. A gap with count 0 still gets an insert, with width 0.
                    if (gapSegment.RepeatDirection == RepeatDirection.LeftToRight)
                    {
                        gapInsert.InsertWidthFromLeft = gap.Count;
                    }
                    else
                    {
                        gapInsert.InsertWidthFromRight = gap.Count;
                    }
                    insertRanges.Add(gapInsert);
                }
            }
            // Inserts are in the order they were produced: tube by tube and repeat by repeat, with
            // all gap inserts last; they are not sorted by position.
            return insertRanges;
        }
    }
}
