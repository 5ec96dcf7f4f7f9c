/*
 * Splits one intarsia border transition into insert pieces, driven by the repeat-row ranges of the
 * transition tile. For a transition with a search side, it first widens the transition span around
 * a green knitting-sensor symbol found in the tile's search row. It then checks how many repeat
 * ranges there are and which symbols they carry, and matches this against a fixed set of layouts.
 * Each accepted layout places its fixed ranges through ComputeInsertInfoForRange, subtracts the
 * widths those calls return, and fills what is left with the repeatable range. Any other layout
 * adds an invalid-symbol message built from State and searchSyntaxGenerator. Left side (or no
 * side) and right side use mirror-image layouts and pass true or false as the offset-start flag.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{ 
    public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
    {
        #region Methods
        /// <summary>
        /// Returns false only when the border range has no transition element or the transition
        /// covers at most one needle. Every other path returns true, including the ones that only
        /// add an error message or do nothing for an empty repeat list. When a green sensor symbol
        /// is found, actTransition.transitionSpan is changed in place, so the caller sees the
        /// widened span afterwards. The real output is the side effects of
        /// ComputeInsertInfoForRange and AddMessage.
        /// </summary>
        bool GetInsertRangesOfTransitionMGKe(BorderRangeInfo actBorderRange, Transition actTransition)
        {
            // Without a transition element there is no tile or state data to read below, so
            // nothing can be computed.
            if (actBorderRange.transitionKe == null) { return false; }
            // A transition of zero or one needle gets no inserts; from here on the span Count is
            // at least two and is only ever increased.
            if (actTransition.transitionSpan.Count <= 1) { return false; }

            // The tile's repeat ranges decide the layout; a null list and an empty list are
            // handled differently below.
            var repeatRanges
                = actBorderRange.transitionKeTile.RepeatRowRanges;

            PhxSpan<int> repeatSpan;
            int insertWidth;

            // A tile without repeat ranges falls back to one Gray range over the element's full
            // needle width, so the whole transition is treated as a plain repeat.
            if (repeatRanges == null)
            {
                var range = new RepeatRowRange(new PhxSpan<int> { Start = 0, Count = actBorderRange.transitionKe.StateData.NrOfNeedles }, SymbolId.Gray);
                // Only an explicit right side turns the offset-start flag off; no side is handled
                // like the left side, matching the branch split further down.
                bool useOffsetStart
                    = !actTransition.transitionSearchAttribSide.HasValue ||
                    actTransition.transitionSearchAttribSide == AttribSide.LeftSide;
                // This fallback returns before the sensor adjustment runs, so it always works on
                // the unadjusted transition span.
                ComputeInsertInfoForRange(range, actTransition.transitionSpan, useOffsetStart, InsertTypeOfRange.RepeatRange);
                return true;
            }

            // The order of this sequence decides which range counts as first, middle or last in
            // the layouts below.
            var rowsRepeat = repeatRanges as IEnumerable<RepeatRowRange>;

            // An empty list means no inserts and no error: the method returns true without calling
            // ComputeInsertInfoForRange.
            if (rowsRepeat.Any() == false)
            {
                return true;
            }

            // The sensor adjustment runs only when the transition has a search side; it expects at
            // least one search range in the tile, since First() is taken without a check.
            if (actTransition.transitionSearchAttribSide.HasValue)
            {
                var searchRanges = actBorderRange.transitionKeTile.SearchRowRanges;
                var startSearchRange = searchRanges.First();

                // The search window starts at the first search range, and its width is the sum of
                // all search range counts, so the ranges are treated as one block; e.g. ranges at
                // 4 (count 3) and 7 (count 2) give start 4, count 5.
                var searchRange = new PhxSpan<int>();
                searchRange.Start = startSearchRange.Span.Start;

                searchRanges.ForEach(e => { searchRange.Count += e.Span.Count; });

                // VAT-1461: Position des Sensorsymbols bei der Aufteilung beachten.
                int sidePosModification = 0;
                int rowIndex = actBorderRange.transitionKeTile.RowList.Find(e => e.SymbolId == SymbolId.IntarsiaSearchRow).RowIndex;
                var actState = actBorderRange.transitionKe.StateData;
                // The colour symbols of the search row are cut to the search window, so every
                // index found in this list is relative to the window start, not an absolute needle
                // index.
                var symbolsOfRow
                    = actState
                    .GetRowByIndex(rowIndex)
                    .GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.Color)
                    .Skip(searchRange.Start)
                    .Take(searchRange.Count)
                    .ToList();

                // Without a green sensor symbol in the window, sidePosModification stays 0 and the
                // span is left unchanged.
                if (symbolsOfRow.Contains(SymbolId.KnittingSensorGreen))
                {
                    // Only the first green sensor symbol in the window counts.
                    int searchPosOf3SGreen
                        = symbolsOfRow.ToList().FindIndex(e => e == SymbolId.KnittingSensorGreen);

                    // Left side: the span moves left by the sensor's window index and grows by the
                    // same amount, so its right end stays put; e.g. sensor at index 2 turns Start
                    // 20, Count 6 into Start 18, Count 8.
                    if (actTransition.transitionSearchAttribSide == AttribSide.LeftSide)
                    {
                        sidePosModification = searchPosOf3SGreen;
                        actTransition.transitionSpan.Start -= sidePosModification;
                    }
                    else if (actTransition.transitionSearchAttribSide == AttribSide.RightSide)
                    {
                        // Right side: the span keeps its Start and grows by the number of window
                        // symbols to the right of the sensor; e.g. a 6-symbol window with the
                        // sensor at index 2 adds 3. The value is never negative, so Count only
                        // grows.
                        sidePosModification = symbolsOfRow.Count - searchPosOf3SGreen - 1;
                    }

                    actTransition.transitionSpan.Count += sidePosModification;
                }
            }

            // These are local copies of the possibly adjusted span. The layouts advance
            // transitionPosition and shrink transitionWidth as fixed pieces are placed, while
            // actTransition.transitionSpan keeps the full extent for error positions and
            // excess-width pieces.
            var transitionPosition = actTransition.transitionSpan.Start;
            var transitionWidth = actTransition.transitionSpan.Count;

            // repeatSpan is reused for several pieces, and each layout sets its Start and Count
            // before passing it on.
            repeatSpan = new PhxSpan<int>();

            // Left side or no side: every ComputeInsertInfoForRange call in this branch passes
            // true as the offset-start flag.
            if (actTransition.transitionSearchAttribSide.HasValue == false ||
                actTransition.transitionSearchAttribSide == AttribSide.LeftSide)
            {
                // One range: it must carry one of the four repeatable symbols (Gray,
                // KnittingBalance, KnittingSensorKnittingBalance, KnittingSensor) and then fills
                // the whole transition span.
                if (rowsRepeat.Count() == 1)
                {
                    if (actTransition.transitionSpan.Count > 0)
                    {
                        var repeatRange = rowsRepeat.First();

                        // Any other symbol in a single range is reported instead of computed.
                        if (repeatRange.Symbol == SymbolId.Gray ||
                            repeatRange.Symbol == SymbolId.KnittingBalance ||
                            repeatRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            repeatRange.Symbol == SymbolId.KnittingSensor)
                        {
                            ComputeInsertInfoForRange(repeatRange, actTransition.transitionSpan, true, InsertTypeOfRange.RepeatRange);
                        }
                        else
                        {
                            // - - [ Symbolic Syntax] - -
                            var searchRangeStartPos = actTransition.transitionSpan.Start;
                            // The error report covers the whole adjusted transition span as a
                            // single-row search rectangle at the insert row; the end index is
                            // inclusive, so start 10 and count 8 give 10 to 17.
                            var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                            var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                            var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                            // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                            // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                            AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                        }
                    }
                }
                else if (rowsRepeat.Count() == 2)
                {
                    // Two ranges have two accepted layouts: a fixed Unknown range followed by a
                    // repeatable one, or a repeatable range followed by a fixed Unknown one.
                    var startRepeatRange = rowsRepeat.First();
                    var endRepeatRange = rowsRepeat.ElementAt(1);

                    if (transitionWidth > 0)
                    {
                        if (startRepeatRange.Symbol == SymbolId.Unknown && (
                            endRepeatRange.Symbol == SymbolId.Gray ||
                            endRepeatRange.Symbol == SymbolId.KnittingBalance ||
                            endRepeatRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            endRepeatRange.Symbol == SymbolId.KnittingSensor))
                        {
                            // Unknown first: it is placed as EndRange over the full span, and its
                            // returned width moves the start of the remaining span right; e.g.
                            // start 10, width 8 and insert width 3 leave start 13, width 5 for the
                            // repeat fill.
                            insertWidth = ComputeInsertInfoForRange(startRepeatRange, actTransition.transitionSpan, true, InsertTypeOfRange.EndRange);

                            transitionPosition += insertWidth;
                            transitionWidth -= insertWidth;

                            // If the fixed piece used up the whole width, no repeat fill is
                            // computed.
                            if (transitionWidth > 0)
                            {
                                repeatSpan.Start = transitionPosition;
                                repeatSpan.Count = transitionWidth;

                                ComputeInsertInfoForRange(endRepeatRange, repeatSpan, true, InsertTypeOfRange.RepeatRange);
                            }
                        }
                        else if (
                            (startRepeatRange.Symbol == SymbolId.Gray ||
                            startRepeatRange.Symbol == SymbolId.KnittingBalance ||
                            startRepeatRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            startRepeatRange.Symbol == SymbolId.KnittingSensor) &&
                            endRepeatRange.Symbol == SymbolId.Unknown)
                        {
                            // Unknown last: it is placed as StartRange over the full span, and
                            // only the width shrinks, so the fill keeps the transition start; e.g.
                            // start 10, width 8 and insert width 3 give a fill over 10 to 14.
                            insertWidth = ComputeInsertInfoForRange(endRepeatRange, actTransition.transitionSpan, true, InsertTypeOfRange.StartRange);

                            transitionWidth -= insertWidth;

                            if (transitionWidth > 0)
                            {
                                repeatSpan.Start = actTransition.transitionSpan.Start;
                                repeatSpan.Count = transitionWidth;

                                ComputeInsertInfoForRange(startRepeatRange, repeatSpan, true, InsertTypeOfRange.RepeatRange);
                            }
                        }
                        else
                        {
                            // - - [ Symbolic Syntax] - -
                            var searchRangeStartPos = actTransition.transitionSpan.Start;
                            // Any other pair of symbols is reported with the same single-row
                            // rectangle.
                            var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                            var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                            var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                            // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                            // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                            AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                        }
                    }
                }
                else if (rowsRepeat.Count() == 3)
                {
                    // Three ranges: only the order Unknown, repeatable, IntarsiaCutRow is
                    // accepted.
                    var repeatStartRange = rowsRepeat.First();
                    var repeatRange = rowsRepeat.ElementAt(1);
                    var repeatEndRange = rowsRepeat.ElementAt(2);

                    if (transitionWidth > 0)
                    {
                        if ((repeatStartRange.Symbol == SymbolId.Unknown) &&
                            (
                            repeatRange.Symbol == SymbolId.Gray ||
                            repeatRange.Symbol == SymbolId.KnittingBalance ||
                            repeatRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            repeatRange.Symbol == SymbolId.KnittingSensor) &&
                            repeatEndRange.Symbol == SymbolId.IntarsiaCutRow)
                        {
                            repeatSpan.Start = actTransition.transitionSpan.Start;
                            repeatSpan.Count = transitionWidth;

                            // The leading Unknown range takes its width from the start of the
                            // span, as in the two-range layout, before the middle range fills the
                            // rest.
                            insertWidth = ComputeInsertInfoForRange(repeatStartRange, repeatSpan, true, InsertTypeOfRange.EndRange);

                            transitionPosition += insertWidth;
                            transitionWidth -= insertWidth;

                            if (transitionWidth > 0)
                            {
                                repeatSpan.Start = transitionPosition;
                                repeatSpan.Count = transitionWidth;

                                ComputeInsertInfoForRange(repeatRange, repeatSpan, true, InsertTypeOfRange.RepeatRange);
                            }

                            // The cut-row range is placed outside the span, right after its last
                            // needle, with its own count; e.g. span start 10, count 8 and a cut
                            // row of 2 give needles 18 and 19. It is computed even when the fill
                            // above was skipped.
                            ComputeInsertInfoForRange(repeatEndRange, new PhxSpan<int>(actTransition.transitionSpan.Start + actTransition.transitionSpan.Count, repeatEndRange.Span.Count), true, InsertTypeOfRange.ExcessWidth);
                        }
                        else
                        {
                            // - - [ Symbolic Syntax] - -
                            var searchRangeStartPos = actTransition.transitionSpan.Start;
                            var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                            var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                            var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                            // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                            // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                            AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe?.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                        }
                    }
                }
                else if (rowsRepeat.Count() == 4)
                {
                    // Four ranges: only Unknown, repeatable, Unknown, IntarsiaCutRow is accepted;
                    // the second Unknown range becomes the start piece, and the cut row may be
                    // merged into it.
                    var repeatRangeStart = rowsRepeat.First();
                    var repeatAboveRange = rowsRepeat.ElementAt(1);
                    var repeatMiddleRange = rowsRepeat.ElementAt(2);
                    var repeatBottomRange = rowsRepeat.ElementAt(3);

                    if (transitionWidth > 0)
                    {
                        if (repeatRangeStart.Symbol == SymbolId.Unknown &&
                            (
                            repeatAboveRange.Symbol == SymbolId.Gray ||
                            repeatAboveRange.Symbol == SymbolId.KnittingBalance ||
                            repeatAboveRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            repeatAboveRange.Symbol == SymbolId.KnittingSensor
                            ) &&
                            repeatMiddleRange.Symbol == SymbolId.Unknown &&
                            repeatBottomRange.Symbol == SymbolId.IntarsiaCutRow)
                        {
                            // Neuen Bereich 'repeatMiddleRange' tief herunterziehen.
                            RepeatRowRange repeatRange = repeatMiddleRange;
                            // isToShrink holds when the span, lengthened by the cut-row count,
                            // still ends within the border's ModifiedSpan (Start + Count,
                            // exclusive). Then the width grows by the cut-row count and the middle
                            // range is replaced by one that also covers the cut row. If it fails,
                            // the cut row is not placed in this layout at all.
                            bool isToShrink = transitionPosition + transitionWidth + repeatBottomRange.Span.Count <= actBorderRange.ModifiedSpan.Start + actBorderRange.ModifiedSpan.Count;
                            if (isToShrink == true)
                            {
                                transitionWidth += repeatBottomRange.Span.Count;
                                repeatRange = new RepeatRowRange(new PhxSpan<int>(repeatMiddleRange.Span.Start, repeatMiddleRange.Span.Count + repeatBottomRange.Span.Count), repeatMiddleRange.Symbol);
                            }

                            repeatSpan.Start = transitionPosition;
                            repeatSpan.Count = transitionWidth;

                            // Both fixed pieces are computed against the same repeatSpan: the
                            // possibly merged middle piece first, then the leading Unknown piece,
                            // and each returned width is subtracted from transitionWidth.
                            insertWidth = ComputeInsertInfoForRange(repeatRange, repeatSpan, true, InsertTypeOfRange.StartRange);
                            transitionWidth -= insertWidth;

                            insertWidth = ComputeInsertInfoForRange(repeatRangeStart, repeatSpan, true, InsertTypeOfRange.EndRange);

                            // Only the leading piece moves the start, so the fill begins after it;
                            // e.g. position 10, width 10 after merging, and widths 4 and 3 leave a
                            // fill from 13 with width 3.
                            transitionPosition += insertWidth;
                            transitionWidth -= insertWidth;

                            if (transitionWidth > 0)
                            {
                                repeatSpan.Start = transitionPosition;
                                repeatSpan.Count = transitionWidth;

                                ComputeInsertInfoForRange(repeatAboveRange, repeatSpan, true, InsertTypeOfRange.RepeatRange);
                            }
                        }
                        else
                        {
                            // - - [ Symbolic Syntax] - -
                            var searchRangeStartPos = actTransition.transitionSpan.Start;
                            // Any other four-symbol combination is reported at the insert row.
                            var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                            var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                            var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                            // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                            // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                            AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe?.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                        }
                    }
                }
                else
                {
                    // - - [ Symbolic Syntax] - -
                    var searchRangeStartPos = actTransition.transitionSpan.Start;
                    // Five or more ranges match no layout and are reported; zero ranges cannot
                    // reach this point because of the early return for an empty list.
                    var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                    var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                    var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                    // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                    // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                    AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe?.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                }
            }
            else
            {
                // Right side: the range counts are the same as in the left branch, but every call
                // passes false as the offset-start flag, and the fixed pieces and the cut row sit
                // at the opposite ends.
                if (rowsRepeat.Count() == 1)
                {
                    if (actTransition.transitionSpan.Count > 0)
                    {
                        var repeatRange = rowsRepeat.First();

                        if (repeatRange.Symbol == SymbolId.Gray ||
                            repeatRange.Symbol == SymbolId.KnittingBalance ||
                            repeatRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            repeatRange.Symbol == SymbolId.KnittingSensor)
                        {
                            // A single repeatable range fills the whole span, as on the left side
                            // but with the offset-start flag off.
                            ComputeInsertInfoForRange(repeatRange, actTransition.transitionSpan, false, InsertTypeOfRange.RepeatRange);
                        }
                        else
                        {
                            // - - [ Symbolic Syntax] - -
                            var searchRangeStartPos = actTransition.transitionSpan.Start;
                            var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                            var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                            var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                            // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                            // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                            AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe?.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                        }
                    }
                }
                else if (rowsRepeat.Count() == 2)
                {
                    var startRepeatRange = rowsRepeat.First();
                    var endRepeatRange = rowsRepeat.ElementAt(1);

                    if (transitionWidth > 0)
                    {
                        if (startRepeatRange.Symbol == SymbolId.Unknown && (
                            endRepeatRange.Symbol == SymbolId.Gray ||
                            endRepeatRange.Symbol == SymbolId.KnittingBalance ||
                            endRepeatRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            endRepeatRange.Symbol == SymbolId.KnittingSensor))
                        {
                            // Unknown first: unlike on the left side it is placed as StartRange,
                            // and then the start moves right by its width before the repeatable
                            // range fills the rest.
                            insertWidth = ComputeInsertInfoForRange(startRepeatRange, actTransition.transitionSpan, false, InsertTypeOfRange.StartRange);

                            transitionPosition += insertWidth;
                            transitionWidth -= insertWidth;

                            if (transitionWidth > 0)
                            {
                                repeatSpan.Start = transitionPosition;
                                repeatSpan.Count = transitionWidth;

                                ComputeInsertInfoForRange(endRepeatRange, repeatSpan, false, InsertTypeOfRange.RepeatRange);
                            }
                        }
                        else if (
                            (startRepeatRange.Symbol == SymbolId.Gray ||
                            startRepeatRange.Symbol == SymbolId.KnittingBalance ||
                            startRepeatRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            startRepeatRange.Symbol == SymbolId.KnittingSensor) &&
                            endRepeatRange.Symbol == SymbolId.Unknown)
                        {
                            // Unknown last is placed as EndRange here; the fill keeps the
                            // transition start and is shortened by its width.
                            insertWidth = ComputeInsertInfoForRange(endRepeatRange, actTransition.transitionSpan, false, InsertTypeOfRange.EndRange);

                            transitionWidth -= insertWidth;

                            if (transitionWidth > 0)
                            {
                                repeatSpan.Start = actTransition.transitionSpan.Start;
                                repeatSpan.Count = transitionWidth;

                                ComputeInsertInfoForRange(startRepeatRange, repeatSpan, false, InsertTypeOfRange.RepeatRange);
                            }
                        }
                        else
                        {
                            // - - [ Symbolic Syntax] - -
                            var searchRangeStartPos = actTransition.transitionSpan.Start;
                            var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                            var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                            var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                            // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                            // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                            AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe?.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                        }
                    }
                }
                else if (rowsRepeat.Count() == 3)
                {
                    var repeatStartRange = rowsRepeat.First();
                    var repeatRange = rowsRepeat.ElementAt(1);
                    var repeatEndRange = rowsRepeat.ElementAt(2);

                    if (transitionWidth > 0)
                    {
                        // Three ranges, mirrored: only the order IntarsiaCutRow, repeatable,
                        // Unknown is accepted.
                        if (repeatStartRange.Symbol == SymbolId.IntarsiaCutRow &&
                            (
                            repeatRange.Symbol == SymbolId.Gray ||
                            repeatRange.Symbol == SymbolId.KnittingBalance ||
                            repeatRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            repeatRange.Symbol == SymbolId.KnittingSensor) &&
                            repeatEndRange.Symbol == SymbolId.Unknown)
                        {
                            repeatSpan.Start = transitionPosition;
                            repeatSpan.Count = transitionWidth;

                            // The trailing Unknown range is the end piece; the fill keeps
                            // transitionPosition and loses the returned width.
                            insertWidth = ComputeInsertInfoForRange(repeatEndRange, repeatSpan, false, InsertTypeOfRange.EndRange);

                            transitionWidth -= insertWidth;

                            if (transitionWidth > 0)
                            {
                                repeatSpan.Start = transitionPosition;
                                repeatSpan.Count = transitionWidth;

                                ComputeInsertInfoForRange(repeatRange, repeatSpan, false, InsertTypeOfRange.RepeatRange);
                            }

                            // The cut row sits just before the span's first needle; e.g. start 10
                            // and a cut row of 2 give needles 8 and 9. It is placed even if the
                            // fill was skipped.
                            ComputeInsertInfoForRange(repeatStartRange, new PhxSpan<int>(actTransition.transitionSpan.Start - repeatStartRange.Span.Count, repeatStartRange.Span.Count), false, InsertTypeOfRange.ExcessWidth);
                        }
                        else
                        {
                            // - - [ Symbolic Syntax] - -
                            var searchRangeStartPos = actTransition.transitionSpan.Start;
                            var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                            var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                            var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                            // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                            // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                            AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe?.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                        }
                    }
                }
                else if (rowsRepeat.Count() == 4)
                {
                    var repeatRangeStart = rowsRepeat.First();
                    var repeatAboveRange = rowsRepeat.ElementAt(1);
                    var repeatMiddleRange = rowsRepeat.ElementAt(2);
                    var repeatBottomRange = rowsRepeat.ElementAt(3);

                    if (transitionWidth > 0)
                    {
                        // Four ranges, mirrored: only IntarsiaCutRow, Unknown, repeatable, Unknown
                        // is accepted; the cut row may be merged into the Unknown range after it.
                        if (repeatRangeStart.Symbol == SymbolId.IntarsiaCutRow &&
                            repeatAboveRange.Symbol == SymbolId.Unknown &&
                            (
                            repeatMiddleRange.Symbol == SymbolId.Gray ||
                            repeatMiddleRange.Symbol == SymbolId.KnittingBalance ||
                            repeatMiddleRange.Symbol == SymbolId.KnittingSensorKnittingBalance ||
                            repeatMiddleRange.Symbol == SymbolId.KnittingSensor) &&
                            repeatBottomRange.Symbol == SymbolId.Unknown)
                        {
                            // Neuen Bereich 'repeatAboveRange' tief hochziehen.
                            RepeatRowRange repeatRange = repeatAboveRange;
                            // isToShrink holds when moving the start left by the cut-row count
                            // stays at or after ModifiedSpan.Start; e.g. position 10, cut row 2,
                            // ModifiedSpan.Start 5 passes because 8 is at least 5.
                            bool isToShrink = transitionPosition - repeatRangeStart.Span.Count >= actBorderRange.ModifiedSpan.Start;
                            if (isToShrink == true)
                            {
                                // The span then starts that many needles earlier and grows by the
                                // same amount, e.g. position 8, width 10 from position 10, width
                                // 8.
                                transitionPosition -= repeatRangeStart.Span.Count;
                                transitionWidth += repeatRangeStart.Span.Count;
                                // The replacement range reaches back over the cut row, so the cut
                                // row is covered by the start piece instead of being placed
                                // separately.
                                repeatRange = new RepeatRowRange(new PhxSpan<int>(repeatAboveRange.Span.Start - repeatRangeStart.Span.Count, repeatAboveRange.Span.Count + repeatRangeStart.Span.Count), repeatAboveRange.Symbol);
                            }

                            repeatSpan.Start = transitionPosition;
                            repeatSpan.Count = transitionWidth;

                            // Unlike on the left side, repeatSpan is rebuilt between the pieces.
                            // The start piece moves the start right, the end piece only shrinks
                            // the width, and the middle range fills what lies between; continuing
                            // the example, widths 4 and 3 leave a fill from 12 with width 3.
                            insertWidth = ComputeInsertInfoForRange(repeatRange, repeatSpan, false, InsertTypeOfRange.StartRange);

                            transitionPosition += insertWidth;
                            transitionWidth -= insertWidth;

                            repeatSpan.Start = transitionPosition;
                            repeatSpan.Count = transitionWidth;

                            insertWidth = ComputeInsertInfoForRange(repeatBottomRange, repeatSpan, false, InsertTypeOfRange.EndRange);

                            transitionWidth -= insertWidth;

                            if (transitionWidth > 0)
                            {
                                repeatSpan.Start = transitionPosition;
                                repeatSpan.Count = transitionWidth;

                                ComputeInsertInfoForRange(repeatMiddleRange, repeatSpan, false, InsertTypeOfRange.RepeatRange);
                            }
                        }
                        else
                        {
                            // - - [ Symbolic Syntax] - -
                            var searchRangeStartPos = actTransition.transitionSpan.Start;
                            // Any other four-symbol combination is reported at the insert row.
                            var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                            var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                            var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                            // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                            // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                            AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe?.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                        }
                    }
                }
                else
                {
                    // - - [ Symbolic Syntax] - -
                    var searchRangeStartPos = actTransition.transitionSpan.Start;
                    // Five or more ranges on the right side are reported the same way as on the
                    // left.
                    var searchRangeEndPos = actTransition.transitionSpan.Start + actTransition.transitionSpan.Count - 1;
                    var posSearchRange = State.GetPositionIdsAtIndex(searchRangeStartPos, actBorderRange.insertRowIndex);
                    var symbolSyntaxSearchRange = searchSyntaxGenerator.SearchRectangleByIndex(searchRangeStartPos, actBorderRange.insertRowIndex, searchRangeEndPos, actBorderRange.insertRowIndex);

                    // IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage
                    // Das Symbol/die Symbolkombination '{1}' in der Wiederholungszeile im Feld '{2}' ist ungültig.
                    AddMessage(new IBO_InvalidSymbolOrCombinationOfSymbolsInRepeatRowMessage(actBorderRange.transitionKe?.MetaData.Name, State, symbolSyntaxSearchRange, posSearchRange));
                }
            }

            // Reached for every layout, accepted or reported, so a true result does not mean any
            // inserts were computed.
            return true;
        }
        #endregion
    }
}
