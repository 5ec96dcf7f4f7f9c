/*
 * Maps a knit-in or knit-out insert onto needle ranges of the pattern state, then copies needle,
 * colour and control data into it. ComputeInsertRangesKW builds a search span and an optional
 * marking line from the tile. It trims the tile's repeat row ranges to that span and may shift or
 * widen the insert span around the marking line. It then hands ranges one at a time to
 * ComputeInsertInfoForRangeKW, which appends InsertInfo entries (source position, target position,
 * length, repeat count) to the list passed in. SetKeDataToPatternKW replays such entries row by
 * row through keInsert, recolouring knit rows via SetColorToRangeKW and advancing the instance
 * counter knitRowsInserted. CheckStitchLengthKW fills the first planned range's stitch length
 * indices from the needle just outside it when the needle just inside it has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {
        /// <summary>
        /// Fills actInsertRangesOfKe with pieces that cover insertInfo.span. Empty-needle ranges
        /// are used first, with the one containing the marking line tried first. Whatever remains
        /// of the span is then covered by the first non-empty repeat range. The tile's
        /// RepeatRowRanges are trimmed in place as a side effect.
        /// </summary>
        private void ComputeInsertRangesKW(KnitInsertInfo insertInfo, List<InsertInfo> actInsertRangesOfKe, bool isKnot)
        {
            IList<RepeatRowRange> knitInsertRangesOfKe = new List<RepeatRowRange>();
            // The search span starts at the first search row range and its count is the sum of all
            // their counts, treating them as one contiguous span; e.g. ranges (10,8) and (18,12)
            // give Start 10, Count 20.
            IList<SearchRowRange> searchRowRanges = currTile.SearchRowRanges;
            var searchRowRange = new PhxSpan<int>
            {
                Start = searchRowRanges.First().Span.Start
            };
            searchRowRanges.ForEach(e => searchRowRange.Count += e.Span.Count);

            var markingLine = -1;
            // The marking row is the first tile row whose symbol is Kw_Virtual; its RowIndex
            // selects the row read from the regionized KE state.
            var indexFirstValue = currTile.RowList.Find(t => t.SymbolId == SymbolId.Kw_Virtual).RowIndex;

            // Only the symbols inside the search span are kept, so indices in markRow are relative
            // to searchRowRange.Start.
            List<SymbolId> markRow = regionizedKe.StateData.GetRowByIndex(indexFirstValue)
                            .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                            .Skip(searchRowRange.Start)
                            .Take(searchRowRange.Count)
                            .ToList();

            if (markRow.Contains(SymbolId.Kw_MarkingLine))
            {
                // markingLine becomes an absolute needle position: the first marking symbol's
                // offset plus the span start, e.g. offset 5 with start 10 gives 15. It stays -1
                // when no marking symbol is present.
                markingLine = markRow.ToList().FindIndex(e => e == SymbolId.Kw_MarkingLine) + searchRowRange.Start;
            }

            var i = 0;
            // Iterates over a copy so entries can be removed from the live list; i tracks the live
            // index and is not advanced after a removal, so it stays aligned with the copy's next
            // entry.
            foreach (RepeatRowRange rowRange in currTile.RepeatRowRanges.ToList())
            {
                var sRowRangeEnd = searchRowRange.Start + searchRowRange.Count - 1;
                // Ranges starting beyond the last needle of the search span are dropped entirely.
                if (rowRange.Span.Start > sRowRangeEnd)
                {
                    currTile.RepeatRowRanges.RemoveAt(i);
                    continue;
                }
                // Ranges that start inside the span but run past its end are shortened to end on
                // it, e.g. end 29 and a range (25,10) become (25,5).
                if (rowRange.Span.Start + rowRange.Span.Count - 1 > sRowRangeEnd)
                {
                    var newSpan = new PhxSpan<int>
                    {
                        Start = rowRange.Span.Start,
                        Count = sRowRangeEnd - rowRange.Span.Start + 1
                    };
                    currTile.RepeatRowRanges[i].Span = newSpan;
                }
                i++;
            }

            // Non-empty ranges are snapshotted after trimming; only the first of them is later
            // used to fill any remainder.
            IEnumerable<RepeatRowRange> lastRowRangeList = currTile.RepeatRowRanges
                .Where(e => e.Symbol != SymbolId.EmptyNeedle)
                .ToList();

            // Empty-needle ranges keep tile order, except that the one covering the marking line
            // moves to the front. The test uses markingLine > 0, so a marking line on needle 0
            // causes no reordering.
            foreach (RepeatRowRange rowRange in currTile.RepeatRowRanges
                .Where(e => e.Symbol == SymbolId.EmptyNeedle))
            {
                var end = rowRange.Span.Start + rowRange.Span.Count - 1;
                if (markingLine > 0 && rowRange.Span.Start <= markingLine && end >= markingLine)
                {
                    knitInsertRangesOfKe.Insert(0, rowRange);
                }
                else
                {
                    knitInsertRangesOfKe.Add(rowRange);
                }
            }

            var distance = 0;
            if (isKnot && markingLine >= 0)
            {
                if (insertInfo.side == PuSide.Left)
                {
                    distance = markingLine - searchRowRange.Start;
                    insertInfo.span.Start -= distance;
                }
                else
                {
                    distance = searchRowRange.Start + searchRowRange.Count - markingLine - 1;
                    insertInfo.span.Start += distance;
                }
            }
            else
            {
                // Otherwise, with a marking line and carriage directions, the span is widened.
                // Either its count grows by the distance to the span end, or Start moves left by
                // the distance from the span start while Count grows by the same amount, keeping
                // the right end fixed.
                if (markingLine > 0 && currTile.AttribValues.Directions != null)
                {
                    // Right-to-left knit-in and left-to-right knit-out widen to the right; every
                    // other case widens to the left, including a directions list holding neither
                    // value.
                    if ((currTile.AttribValues.Directions.Contains(CarriageDirection.RightToLeft) && insertInfo.isKnitIn) ||
                        (currTile.AttribValues.Directions.Contains(CarriageDirection.LeftToRight) && !insertInfo.isKnitIn))
                    {
                        distance = searchRowRange.Start + searchRowRange.Count - markingLine - 1;
                        insertInfo.span.Count += distance;
                    }
                    else
                    {
                        distance = markingLine - searchRowRange.Start;
                        insertInfo.span.Start -= distance;
                        insertInfo.span.Count += distance;
                    }
                }
            }
            
            // actInsertRange is the part of the span still to be covered; it shrinks as each range
            // adds an entry.
            var actInsertRange = insertInfo.span;
            foreach (RepeatRowRange rowFromKe in knitInsertRangesOfKe)
            {
                // Once the span is used up, the remaining empty-needle ranges are skipped.
                if (actInsertRange.Count <= 0)
                {
                    break;
                }

                // Comparing list counts shows whether the call added an entry. An empty range that
                // neither starts nor ends with the search span adds nothing and leaves the
                // remainder unchanged.
                var countBefore = actInsertRangesOfKe.Count;
                bool isNewRow =
                    ComputeInsertInfoForRangeKW(rowFromKe, actInsertRange, searchRowRange, actInsertRangesOfKe, insertInfo);
                if (actInsertRangesOfKe.Count > countBefore)
                {
                    // A piece taken at the left end moves the start past the copied needles. A
                    // right-aligned piece (isNewRow false) sits at the end of the remainder, so
                    // only the count shrinks. E.g. remainder (100,10) with a 3-needle left piece
                    // gives (103,7); with a 3-needle right piece it gives (100,7).
                    if (isNewRow)
                    {
                        actInsertRange.Start += actInsertRangesOfKe.Last().length;
                    }

                    actInsertRange.Count -= actInsertRangesOfKe.Last().length;
                }
            }

            // Needles not covered by empty ranges are filled from the first non-empty repeat
            // range, whose symbol selects the fill layout.
            if (actInsertRange.Count > 0 && lastRowRangeList.Any())
            {
                ComputeInsertInfoForRangeKW(lastRowRangeList.First(), actInsertRange, searchRowRange, actInsertRangesOfKe, insertInfo);
            }
        }

        /// <summary>
        /// Appends entries covering insertRange from one KE range, with the layout chosen by the
        /// range symbol; a symbol matching none of the branches adds nothing. Each entry copies
        /// length needles from fromPosKe to toPosState, repeated countInsert times, using the
        /// colours from insertInfo. Returns false only for an empty-needle range aligned to the
        /// search span end.
        /// </summary>
        private bool ComputeInsertInfoForRangeKW(RepeatRowRange rangeFromKe, PhxSpan<int> insertRange, PhxSpan<int> searchRowRange, List<InsertInfo> actInsertRangesOfKe, KnitInsertInfo insertInfo)
        {
            int count;
            var isNewRow = true;

            if (rangeFromKe.Symbol == SymbolId.EmptyNeedle)
            {
                var insertFrom = new InsertInfo()
                {
                    designColor = insertInfo.designColor,
                    ycDefinitionColor = insertInfo.ycDefinitionColor,
                    countInsert = 1
                };
                // An empty range at the search start fills the left end of the insert, up to the
                // smaller of the two lengths.
                if (rangeFromKe.Span.Start == searchRowRange.Start)
                {
                    insertFrom.length = Math.Min(rangeFromKe.Span.Count, insertRange.Count);
                    insertFrom.fromPosKe = rangeFromKe.Span.Start;
                    insertFrom.toPosState = insertRange.Start;
                    actInsertRangesOfKe.Add(insertFrom);
                }
                else if (rangeFromKe.Span.Start + rangeFromKe.Span.Count ==
                         searchRowRange.Start + searchRowRange.Count)
                {
                    // An empty range at the search end fills the right end of the insert and takes
                    // the tail of the range when the insert is shorter. E.g. range (25,5) with
                    // insert (100,3) gives offset 2, length 3, source 27, target 100. With insert
                    // (100,8) it gives length 5, source 25, target 103.
                    isNewRow = false;
                    var fromPosKeEmpty = 0;
                    if (insertRange.Count < rangeFromKe.Span.Count)
                    {
                        fromPosKeEmpty = rangeFromKe.Span.Count - insertRange.Count;
                    }

                    insertFrom.length = Math.Min(rangeFromKe.Span.Count, insertRange.Count);
                    insertFrom.fromPosKe = rangeFromKe.Span.Start + fromPosKeEmpty;
                    insertFrom.toPosState = insertRange.Start + insertRange.Count - insertFrom.length;
                    actInsertRangesOfKe.Add(insertFrom);
                }
            }

            if (rangeFromKe.Symbol == SymbolId.RangeStartRepeat)
            {
                // Whole repeats start at the insert start, and the leftover is the first rest
                // needles of the range placed after them. E.g. range length 4 and insert (100,10)
                // give 2 repeats at 100, then 2 needles from the range start at 108.
                count = insertRange.Count / rangeFromKe.Span.Count;
                var rest = insertRange.Count % rangeFromKe.Span.Count;
                if (count > 0)
                {
                    InsertInfo insertFrom = new InsertInfo()
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = count,
                        length = rangeFromKe.Span.Count,
                        toPosState = insertRange.Start,
                        fromPosKe = rangeFromKe.Span.Start
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                }

                if (rest > 0)
                {
                    InsertInfo insertFrom = new InsertInfo()
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = rest,
                        toPosState = insertRange.Start + count * rangeFromKe.Span.Count,
                        fromPosKe = rangeFromKe.Span.Start
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                }
            }

            if (rangeFromKe.Symbol == SymbolId.RangeFitEnd)
            {
                var insertStart = insertRange.Start;
                var count1 = insertRange.Count;
                // toFit is the distance from insertStart up to the next absolute multiple of the
                // range length, and 0 when insertStart is already on one. Taking that many needles
                // from the range end aligns the following whole repeats to those multiples. E.g.
                // length 4 and insert (101,10): (25+1)*4-101 = 3, so 3 needles from range start+1
                // go to 101, one repeat to 104, and 3 needles from the range start to 108.
                var toFit = ((insertStart / rangeFromKe.Span.Count + 1) * rangeFromKe.Span.Count - insertStart) % rangeFromKe.Span.Count;
                toFit = Math.Min(toFit, insertRange.Count);
                if (toFit > 0)
                {
                    var insertFrom = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = toFit,
                        toPosState = insertStart,
                        fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - toFit
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                    insertStart += toFit;
                    count1 -= toFit;
                }

                // The rest of the insert after the aligning piece is laid out as whole repeats
                // followed by a head piece of the range.
                count = count1 / rangeFromKe.Span.Count;
                var rest = count1 % rangeFromKe.Span.Count;


                if (count > 0)
                {
                    var insertFrom = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = count,
                        length = rangeFromKe.Span.Count,
                        toPosState = insertStart,
                        fromPosKe = rangeFromKe.Span.Start
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                }

                if (rest > 0)
                {
                    var insertFrom = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = rest,
                        toPosState = insertStart + count * rangeFromKe.Span.Count,
                        fromPosKe = rangeFromKe.Span.Start
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                }
            }

            if (rangeFromKe.Symbol == SymbolId.RangeStartFit)
            {
                // The partial piece comes first and is taken from the range end, so the whole
                // repeats end flush with the insert end. E.g. length 4 and insert (100,10) give 2
                // needles from range start+2 at 100, then 2 repeats at 102 ending on 109.
                count = insertRange.Count / rangeFromKe.Span.Count;
                var rest = insertRange.Count % rangeFromKe.Span.Count;
                if (rest > 0)
                {
                    InsertInfo insertFrom = new InsertInfo()
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = rest,
                        toPosState = insertRange.Start,
                        fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - rest
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                }

                if (count > 0)
                {
                    InsertInfo insertFrom = new InsertInfo()
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = count,
                        length = rangeFromKe.Span.Count,
                        toPosState = insertRange.Start + rest,
                        fromPosKe = rangeFromKe.Span.Start
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                }
            }

            if (rangeFromKe.Symbol == SymbolId.RangeEndFit)
            {
                var insertStart = insertRange.Start;
                var insertCount = insertRange.Count;
                // lenStart is how many whole repeats fit from the insert start to the end of the
                // needle bed. toFit is what remains of those needles after the whole repeats, never
                // more than the insert; it is taken from the end of the range, so the whole
                // repeats end flush with the end of the needle bed.
                var lenStart = ((int)State.NrOfNeedles - insertStart) / rangeFromKe.Span.Count;
                // E.g. 200 needles, insert (101,10), length 4: lenStart = 99/4 = 24, toFit =
                // min(99-96,10) = 3. So 3 needles go to 101, then one repeat to 104, and 3 needles
                // from the range start to 108.
                var toFit = Math.Min((int)State.NrOfNeedles - insertStart - lenStart * rangeFromKe.Span.Count, insertCount);
                if (toFit > 0)
                {
                    var insertFrom = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = toFit,
                        toPosState = insertRange.Start,
                        fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - toFit
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                    insertStart = insertStart + toFit;
                    insertCount = insertCount - toFit;
                }

                // After the fitting piece, the remaining needles are laid out as whole repeats
                // from the advanced start, then a head piece of the range.
                count = insertCount / rangeFromKe.Span.Count;
                var rest = insertCount % rangeFromKe.Span.Count;


                if (count > 0)
                {
                    var insertFrom = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = count,
                        length = rangeFromKe.Span.Count,
                        toPosState = insertStart,
                        fromPosKe = rangeFromKe.Span.Start
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                }

                if (rest > 0)
                {
                    var insertFrom = new InsertInfo
                    {
                        designColor = insertInfo.designColor,
                        ycDefinitionColor = insertInfo.ycDefinitionColor,
                        countInsert = 1,
                        length = rest,
                        toPosState = insertStart + count * rangeFromKe.Span.Count,
                        fromPosKe = rangeFromKe.Span.Start
                    };
                    actInsertRangesOfKe.Add(insertFrom);
                }
            }

            return isNewRow;
        }

        /// <summary>
        /// Copies the planned KE ranges into the pattern state row by row. For each row it copies
        /// needle data of the kinds in nda through keInsert.InsertTo, then control data, then shape
        /// flags from a neighbouring row. Each processed pattern row is added to changedRows.
        /// </summary>
        private void SetKeDataToPatternKW(InfoForInsert infoForInsert, bool keWithMatching, bool isKnitIn, bool isKickBack, bool isPlating,
            bool isAutarkic, bool isRowInserted, bool otherColorsInRange)
        {
            var nda = NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear |
                      NeedleDataKind.NeedleActionSpecial |
                      NeedleDataKind.StitchLengthIndexFront | NeedleDataKind.StitchLengthIndexRear |
                      NeedleDataKind.TransferFront | NeedleDataKind.TransferRear |
                      NeedleDataKind.TransferTypeFront | NeedleDataKind.TransferTypeRear |
                      NeedleDataKind.ShapeData |
                      NeedleDataKind.XSrcOffset | NeedleDataKind.YSrcOffset;
            // Every ControlDataKind except ActRow is passed to the per-row control data copy.
            var controlDataKinds =
                ((ControlDataKind[])Enum.GetValues(typeof(ControlDataKind))).ToList().FindAll(entry =>
                        entry != ControlDataKind.ActRow)
                    .ToArray();

            IStateDataBase sourceState;
            // The source is the matching pattern element when matching is requested, with XY
            // source offsets written; otherwise it is the regionized KE. A kick-back switches to
            // its own KE as source but keeps the offset flag set here.
            if (keWithMatching)
            {
                keInsert.HasWriteXYSrcOffsetData = true;
                sourceState = matchingPe.StateData;
            }
            else
            {
                keInsert.HasWriteXYSrcOffsetData = false;
                sourceState = regionizedKe.StateData;
            }
            

            if (isKickBack)
            {
                sourceState = keForKickBack.StateData;
            }

            // The inside-shape spans are read once, from the first target row before any insert,
            // and the same spans bound the clearing on every row.
            List<PhxSpan<int>> insideSpans =
                infoForInsert.rows.First().rowInPattern.GetInsideShapeSpans().ToList();
            foreach (RowInfo rowInfo in infoForInsert.rows)
            {
                var startPosKe = new Position<int>(0, 0);
                var startPosState = new Position<int>(0, 0);
                startPosKe.Y = rowInfo.rowInKe.row.RowIndex;
                startPosState.Y = rowInfo.rowInPattern.RowIndex;
                Key16 designColor = infoForInsert.insertRangesOfKe.First().designColor;
                Key16 ycDefinitionColor = infoForInsert.insertRangesOfKe.First().ycDefinitionColor;
                foreach (InsertInfo insertInfo in infoForInsert.insertRangesOfKe)
                {
                    // Each entry writes length needles from fromPosKe to toPosState countInsert
                    // times, between the same source and target rows.
                    startPosKe.X = insertInfo.fromPosKe;
                    startPosState.X = insertInfo.toPosState;
                    keInsert.InsertTo(sourceState, State, startPosKe, startPosState,
                        insertInfo.length, insertInfo.countInsert, nda, false, false, EdgingType.Exact, false);
                    // knitRowsInserted is an instance counter indexing colorsToInsert. It advances
                    // once per knit row, after all of that row's entries, so successive knit rows
                    // take successive colour pairs. Once it reaches the list size, no recolouring
                    // happens; the recoloured width is countInsert * length.
                    if (rowInfo.rowInPattern.IsKnitRow &&
                        knitRowsInserted < colorsToInsert.Count)
                    {
                        designColor = colorsToInsert[knitRowsInserted].designColor;
                        ycDefinitionColor = colorsToInsert[knitRowsInserted].ycDefinitionColor;
                        SetColorToRangeKW(rowInfo.rowInPattern, insertInfo.toPosState,
                            insertInfo.countInsert * insertInfo.length, designColor, ycDefinitionColor);
                    }

                    // Clearing outside the shape runs after every entry, not once per row.
                    ClearOutside(rowInfo.rowInPattern, insideSpans, isRowInserted);
                }

                if (rowInfo.rowInPattern.IsKnitRow)
                {
                    knitRowsInserted++;
                }

                // Control data is copied once per row, after all entries; the Y positions do not
                // change inside the entry loop.
                keInsert.InsertControlDataTo(sourceState, State, startPosKe.Y,
                    startPosState.Y, controlDataKinds, true, true, false, false);

                IRowData targetRow;
                // Shape flags come from the previous row, or from the next row when the target is
                // row 0.
                if (rowInfo.rowInPattern.RowIndex > 0)
                {
                    targetRow = State.GetPreviousRow(rowInfo.rowInPattern);
                }
                else
                {
                    targetRow = State.GetNextRow(rowInfo.rowInPattern);
                }

                sharedMethods.CopyShapeFlags(targetRow, rowInfo.rowInPattern);
                changedRows.Add(rowInfo.rowInPattern);
            }
        }

        /// <summary>
        /// Paints a design colour and a yc definition colour over needles start to start+count-1 of
        /// a row, on the front bed and on the rear needle facing each one. Writable copies of the
        /// four colour arrays are edited and stored back with row.Set at the end.
        /// </summary>
        private void SetColorToRangeKW(IRowData row, int start, int count, Key16 designColor,
            Key16 ycDefinfitionColor)
        {
            INeedleDataNeedleActionFront frontActions =
                row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            INeedleDataNeedleActionRear rearActions =
                row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            INeedleDataColorIndexFrontRw frontDesignColors =
                row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            INeedleDataColorIndexRearRw rearDesignColors =
                row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            INeedleDataYcDefinitionColorKeyFrontRw frontYcColors =
                row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            INeedleDataYcDefinitionColorKeyRearRw rearYcColors =
                row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
            // The rear needle facing front needle i is i minus the rear racking value, which is 0
            // when the row has none; e.g. racking 2 maps front needle 10 to rear needle 8.
            var racking = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value
                .GetValueOrDefault();
            for (var i = start; i < start + count; i++)
            {
                var rearNeedleIndex = i - racking;
                bool isRearDataInArea;
                Key16 rearDesignColor;
                Key16 rearYcColor;
                NeedleActionId rearAction;
                var frontSymbol = frontDesignColors[i];
                var frontYc = frontYcColors[i];
                NeedleActionId frontAction = frontActions[i];
                // Rear needles off the bed count as empty with action Not and are never written.
                if (rearNeedleIndex >= 0 && rearNeedleIndex < State.NrOfNeedles)
                {
                    rearDesignColor = rearDesignColors[rearNeedleIndex];
                    rearYcColor = rearYcColors[rearNeedleIndex];
                    rearAction = rearActions[rearNeedleIndex];
                    isRearDataInArea = true;
                }
                else
                {
                    rearDesignColor = Key16.Empty;
                    rearYcColor = Key16.Empty;
                    rearAction = NeedleActionId.Not;
                    isRearDataInArea = false;
                }

                // A needle is idle only when both its front and rear actions are Kickup or Not;
                // idle needles have their colours cleared instead of set.
                var isKick = frontAction is NeedleActionId.Kickup or NeedleActionId.Not;
                if (isKick)
                {
                    isKick = rearAction is NeedleActionId.Kickup or NeedleActionId.Not;
                }

                if (isKick)
                {
                    frontDesignColors[i] = Key16.Empty;
                    if (isRearDataInArea)
                    {
                        rearDesignColors[rearNeedleIndex] = Key16.Empty;
                    }

                    frontYcColors[i] = Key16.Empty;
                    if (isRearDataInArea)
                    {
                        rearYcColors[rearNeedleIndex] = Key16.Empty;
                    }
                }
                else
                {
                    // A working needle is recoloured only when each of its four colours is empty
                    // or already equals the target. Any needle holding another colour is left
                    // unchanged; e.g. a front design colour equal to the target but a rear yc
                    // colour set to another key means no write.
                    if (frontSymbol.Key == Key16.Empty.Key || frontSymbol.Key == designColor.Key)
                    {
                        if (frontYc.Key == Key16.Empty.Key || frontYc.Key == ycDefinfitionColor.Key)
                        {
                            if (rearDesignColor.Key == Key16.Empty.Key || rearDesignColor.Key == designColor.Key)
                            {
                                if (rearYcColor.Key == Key16.Empty.Key || rearYcColor.Key == ycDefinfitionColor.Key)
                                {
                                    frontDesignColors[i] = designColor;
                                    if (isRearDataInArea)
                                    {
                                        rearDesignColors[rearNeedleIndex] = designColor;
                                    }

                                    frontYcColors[i] = ycDefinfitionColor;
                                    if (isRearDataInArea)
                                    {
                                        rearYcColors[rearNeedleIndex] = ycDefinfitionColor;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            row.Set(NeedleDataKind.ColorIndexFront, frontDesignColors);
            row.Set(NeedleDataKind.ColorIndexRear, rearDesignColors);
            row.Set(NeedleDataKind.YcDefinitionColorKeyFront, frontYcColors);
            row.Set(NeedleDataKind.YcDefinitionColorKeyRear, rearYcColors);
        }

        /// <summary>
        /// Works only on the first planned range, in insertInfo.refRow. It compares the needle just
        /// inside one end of the range (reference) with the needle just outside it (side). When
        /// reference has no stitch length index but side has one, the whole range takes the side
        /// value; front and rear are checked and filled independently.
        /// </summary>
        private void CheckStitchLengthKW(KnitInsertInfo insertInfo, InfoForInsert infoForInsert)
        {
            int reference;
            int side;

            var rangeLim = new Range<int>
            {
                From = infoForInsert.insertRangesOfKe.First().toPosState,
                To = infoForInsert.insertRangesOfKe.First().toPosState + infoForInsert.insertRangesOfKe.First().length -
                     1
            };
            // Going down, knit-in uses the high end (To) and knit-out the low end (From); any
            // other direction reverses this. E.g. range 100..109, going down, knit-in gives
            // reference 108 and side 110.
            if (insertInfo.direction == Direction.Down)
            {
                if (insertInfo.isKnitIn)
                {
                    reference = rangeLim.To - 1;
                    side = rangeLim.To + 1;
                }
                else
                {
                    reference = rangeLim.From + 1;
                    side = rangeLim.From - 1;
                }
            }
            else if (insertInfo.isKnitIn)
            {
                reference = rangeLim.From + 1;
                side = rangeLim.From - 1;
            }
            else
            {
                reference = rangeLim.To - 1;
                side = rangeLim.To + 1;
            }

            INeedleDataStitchLengthIndexFrontRw frontIndices =
                insertInfo.refRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
            INeedleDataStitchLengthIndexRearRw rearIndices =
                insertInfo.refRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

            var clearFront = false;
            var clearRear = false;
            Key16 clearFrontIndex = frontIndices[side];
            Key16 clearRearIndex = Key16.Empty;
            if (frontIndices[reference].Key == Key16.Empty.Key && clearFrontIndex.Key != Key16.Empty.Key)
            {
                clearFront = true;
            }

            var racking = insertInfo.refRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value
                .GetValueOrDefault();
            // Rear positions here are the front positions plus racking, and the rear pair is
            // checked only when both positions lie on the bed.
            var rearReference = reference + racking;
            var rearSide = side + racking;
            if (rearReference >= 0 && rearReference < State.NrOfNeedles &&
                rearSide >= 0 && rearSide < State.NrOfNeedles)
            {
                clearRearIndex = rearIndices[rearSide];
                if (rearIndices[rearReference].Key == Key16.Empty.Key && clearRearIndex.Key != Key16.Empty.Key)
                {
                    clearRear = true;
                }
            }

            // When neither bed qualifies, the method returns without writing, leaving the row
            // untouched.
            if (!clearFront && !clearRear)
            {
                return;
            }

            // Every needle of the range, reference included, takes the side value on each bed that
            // qualified, and rear positions off the bed are skipped. E.g. an empty front[108] and
            // front[110] = k set front 100..109 to k.
            for (int i = rangeLim.From; i <= rangeLim.To; i++)
            {
                var rearNeedleIndex = i + racking;
                if (clearFront)
                {
                    frontIndices[i] = clearFrontIndex;
                }

                if (clearRear && rearNeedleIndex >= 0 && rearNeedleIndex < State.NrOfNeedles)
                {
                    rearIndices[rearNeedleIndex] = clearRearIndex;
                }

            }

            // Both edited copies are stored back, even when only one bed was filled.
            insertInfo.refRow.Set(NeedleDataKind.StitchLengthIndexFront, frontIndices);
            insertInfo.refRow.Set(NeedleDataKind.StitchLengthIndexRear, rearIndices);
        }
    }
}
