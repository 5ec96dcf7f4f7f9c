/*
 * Builds the insertion plans used when a border range of an intarsia pattern is extended with
 * material from binding and feed Ke tiles. For binding, a range of the same Ke is either matched
 * against the reference row and trimmed to its matched needles before CreateInsertInformation
 * turns it into rows, or the work is handed to GetRowsToInsertFromKe; failures are then either
 * queued, dropped or thrown. For feed, the repeat row ranges of the feed Ke tile are laid out
 * across the border's FeedSpan and StepSpan. ComputeInsertInfoForRange appends InsertInfo entries
 * to the shared insertRangesOfFeedKe list and reports how many state needles each range used, and
 * the callers use that count to place the next range. The layout order depends on whether the
 * border is left or right and on which ranges are declared with NoPatternDeclaration.
 */
#define logTime
#define logError

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
    {
        #region Create insert information

        /// <summary>
        /// for CalcIntarsiaBorders (FixingKe and BindingKe)
        /// called only when FeedKe is not found
        /// </summary>
        private InfoForRowInsert CalculateRowsToInsertFromBindingKe(BorderRangeInfo actBorderRange)
        {
            // Without a binding Ke tile there is nothing to insert, so null is returned and the
            // error handling below is skipped.
            if (actBorderRange.bindingKeTile == null)
            {
                return null;
            }

            ErrorCode errorCode;
            // The reference row is looked up by the range's original row uid; the error path below
            // tolerates a null row through refRow?.RowIndex.
            var refRow = State.GetRowByUid(actBorderRange.originalRowId);
            InfoForRowInsert ret;

            // A row carrying InsertSameKe means the binding is made by repeating the same Ke, so
            // the first precomputed binding insert range is matched directly against the reference
            // row instead of building rows from a new Ke.
            if (actBorderRange.bindingKeTile.RowList.FirstOrDefault(entry => 
                        entry.SymbolId == SymbolId.InsertSameKe) is not null)                  // the same type of Ke is inserted
                                                                                               // to generate a base binding Ke
            {

                // First throws on an empty list, so this branch requires insertRangesOfBindingKe
                // to have been filled for the current border range.
                var info = insertRangesOfBindingKe.First();

                // Rejects a range lying completely outside the state, either starting at or beyond
                // NrOfNeedles or ending at or before needle 0 once its full extent countInsert *
                // length is added. Example: toPosState -8 with countInsert 2 and length 4 reaches
                // 0 and is rejected; toPosState -7 reaches 1 and is kept.
                if (info.toPosState >= State.NrOfNeedles || info.toPosState + (info.countInsert * info.length) <= 0)
                {
                    return null;
                }

                var matchInfo = new List<MatchingInsertInfo>();
                var oneInfo = new MatchingInsertInfo
                {
                    countInsert = info.countInsert,
                    fromPosKe = info.fromPosKe,
                    length = info.length,
                    toPosState = info.toPosState,
                };
                matchInfo.Add(oneInfo);

                // The matcher reads its insert layout from this property, so it has to be set
                // before MatchRange is called.
                matcher.InsertInfo = matchInfo;

                // The matched state span covers one Ke length starting at toPosState, not
                // countInsert repetitions.
                var stateRange = new PhxSpan<int>(info.toPosState, info.length);
                // The matched pattern element is stored on the border range, and matchedPositions
                // reports for each needle whether it matched.
                actBorderRange.bindingMatchingPe = matcher.MatchRange(refRow, stateRange, actBorderRange.bindingKeTile,
                    actBorderRange.bindingKe, out var matchedPositions, false);

                // leadingNeedlesNotMatched counts the unmatched positions before the first match,
                // while trailingNeedlesNotMatched ends as the index of the last match. Example:
                // [F,T,T,F,F] gives 1 and 2; when nothing matched they end as Length and -1.
                var leadingNeedlesNotMatched = 0;
                var trailingNeedlesNotMatched = matchedPositions.Length - 1;

                for (var i = 0; i < matchedPositions.Length; ++i)
                {
                    if (matchedPositions[i])
                    {
                        break;
                    }

                    ++leadingNeedlesNotMatched;
                }

                for (var i = matchedPositions.Length - 1; i >= 0; --i)
                {
                    if (matchedPositions[i])
                    {
                        break;
                    }

                    --trailingNeedlesNotMatched;
                }

                // On a right border, positions after the last match are removed from the matched
                // state data, the state range and the binding span alike. Example: Length 5 with
                // the last match at index 2 removes 5 - 3 = 2 needles. A state range emptied this
                // way yields null.
                if (actBorderRange.isLeft == false && trailingNeedlesNotMatched < matchedPositions.Length - 1)
                {
                    // Ignore matched positions at right border of KeTile
                    var countToBeRemoved = matchedPositions.Length - (trailingNeedlesNotMatched + 1);
                    actBorderRange.bindingMatchingPe.StateData.RemoveNeedles(trailingNeedlesNotMatched + 1, countToBeRemoved, false);

                    stateRange.Count -= countToBeRemoved;
                    actBorderRange.bindingSpan.Count -= countToBeRemoved;

                    if (stateRange.Count == 0)
                    {
                        return null;
                    }
                }

                // On a left border the unmatched positions in front are cut instead: Start moves
                // right and Count shrinks by the same amount in both spans, so they stay aligned
                // with the trimmed state data.
                if (actBorderRange.isLeft && leadingNeedlesNotMatched > 0)
                {
                    // Ignore matched leading positions at left border of KeTile
                    actBorderRange.bindingMatchingPe.StateData.RemoveNeedles(0, leadingNeedlesNotMatched, false);

                    stateRange.Start += leadingNeedlesNotMatched;
                    stateRange.Count -= leadingNeedlesNotMatched;

                    actBorderRange.bindingSpan.Start += leadingNeedlesNotMatched;
                    actBorderRange.bindingSpan.Count -= leadingNeedlesNotMatched;
                }

                // The trimmed range and state data become rows with Binding treatment; this call
                // sets errorCode, which is checked below.
                ret = CreateInsertInformation(
                        refRow, stateRange, actBorderRange.bindingMatchingPe.StateData,
                            BorderTreatment.Binding, true,
                            matchedPositions, actBorderRange.designColor, actBorderRange.ycDefinitionColor,
                            Key16.Empty, Key16.Empty, actBorderRange.isLeft, out errorCode);
            }

            else                                                                        // a new binding Ke should be inserted
                                                                                        // to generate the binding Ke
            {
                // When the Ke does not repeat itself, row creation is delegated, with the same
                // error-code contract.
                ret = GetRowsToInsertFromKe(actBorderRange, actBorderRange.bindingKeTile,
                                actBorderRange.bindingKe, BorderTreatment.Binding,
                                actBorderRange.isLeft, out errorCode);
            }

            // Errors are only handled when no result was produced.
            if (ret == null && errorCode != ErrorCode.NoError)
            {
                // The error span marks a single needle at the first binding insert position, or is
                // empty when no insert range exists; a missing reference row gives the default row
                // index.
                var error = new ErrorMessageCreatePatternElementFailed
                {
                    keName = actBorderRange.bindingKe.MetaData.Name,
                    errorspan = insertRangesOfBindingKe.FirstOrDefault() is { } insertRange
                        ? new PhxSpan<int>(insertRange.toPosState, 1)
                        : PhxSpan<int>.Empty,
                    errorRowIndex = refRow?.RowIndex ?? default,
                    searchAttribs = "",
                };

                // Only WeftYarnAndWeftFixRowsProblem is queued for reporting. ReferenceRowMissing
                // and NotAllPositionsMatched leave the null result as the only signal, and any
                // other code throws.
                switch (errorCode)
                {
                    case ErrorCode.WeftYarnAndWeftFixRowsProblem:
                        queryListWeftYarnAndWeftFixRowsProblem.Add(error);
                        break;

                    case ErrorCode.NoError:
                    case ErrorCode.ReferenceRowMissing:
                    case ErrorCode.NotAllPositionsMatched:
                        break;

                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }

            return ret;
        }
        /// <summary>
        /// Turns the feed Ke tile's repeat row ranges into InsertInfo entries that cover the
        /// border's FeedSpan, and its StepSpan where a step range is placed, setting
        /// isStepInKeAvailable in that case. Entries are appended to insertRangesOfFeedKe in the
        /// order the branches call ComputeInsertInfoForRange; tiles with more than four ranges add
        /// nothing.
        /// </summary>
        private void GetInsertRangesOfFeedKe(BorderRangeInfo actBorderRange)
        {
            ReadOnlyArray<RepeatRowRange> ranges = actBorderRange.feedKeTile.RepeatRowRanges;
            // Without repeat ranges, the whole feed Ke width is treated as one RapportFinish
            // range, so FeedSpan is filled with whole repetitions followed by a leading fragment.
            if (ranges == null)
            {
                if (actBorderRange.FeedSpan.Count > 0)
                {
                    var repeatRange = new RepeatRowRange(
                        new PhxSpan<int> { Start = 0, Count = actBorderRange.feedKe.StateData.NrOfNeedles },
                        SymbolId.RapportFinish);

                    ComputeInsertInfoForRange(repeatRange, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                }

                return;
            }

            if (ranges.Any() == false)
            {
                return;
            }

            // startPos and countNeedles track the part of FeedSpan that is not yet covered, and
            // each call's return value advances or shrinks them; posAndCount is reused to pass
            // that remaining span.
            var startPos = actBorderRange.FeedSpan.Start;
            var countNeedles = actBorderRange.FeedSpan.Count;
            var posAndCount = new PhxSpan<int>();
            int countDone;

            // Left-border layouts; where a step range exists, it is the first range of the tile.
            if (actBorderRange.isLeft)
            {
                if (ranges.Count() == 1)
                {
                    if (actBorderRange.FeedSpan.Count > 0)
                    {
                        var range = ranges.First();
                        ComputeInsertInfoForRange(range, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                    }
                }
                else if (ranges.Count() == 2)
                {
                    var first = ranges.First();
                    var second = ranges.ElementAt(1);

                    if (countNeedles > 0)
                    {
                        // The first range is placed as EndRange, which on the left starts at
                        // FeedSpan start, and the second repeats over what follows. Example:
                        // FeedSpan Start 20 Count 10 and a first range 3 wide gives 3 needles at
                        // 20 and repeats over Start 23 Count 7.
                        if (first.Symbol == SymbolId.NoPatternDeclaration &&
                            second.Symbol != SymbolId.NoPatternDeclaration)
                        {
                            countDone = ComputeInsertInfoForRange(first, actBorderRange.FeedSpan,
                                actBorderRange.isLeft, InsertTypeOfRange.EndRange);

                            startPos += countDone;
                            countNeedles -= countDone;

                            if (countNeedles > 0)
                            {
                                posAndCount.Start = startPos;
                                posAndCount.Count = countNeedles;
                                ComputeInsertInfoForRange(second, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                            }
                        }

                        // Mirror case: the second range goes in as StartRange, right-aligned in
                        // FeedSpan, and the first repeats from FeedSpan.Start over the rest. If
                        // both ranges or neither are NoPatternDeclaration, neither condition holds
                        // and nothing is added.
                        if (first.Symbol != SymbolId.NoPatternDeclaration &&
                            second.Symbol == SymbolId.NoPatternDeclaration)
                        {
                            countDone = ComputeInsertInfoForRange(
                                second, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.StartRange);

                            countNeedles -= countDone;

                            if (countNeedles > 0)
                            {
                                posAndCount.Start = actBorderRange.FeedSpan.Start;
                                posAndCount.Count = countNeedles;
                                ComputeInsertInfoForRange(first, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                            }
                            return;
                        }
                    }
                }
                else if (ranges.Count() == 3)
                {
                    var first = ranges.First();
                    var second = ranges.ElementAt(1);
                    var third = ranges.ElementAt(2);

                    if (countNeedles > 0)
                    {
                        // The third range is placed as StartRange at the right end and the first
                        // as EndRange at the left end of the remainder, with the second repeated
                        // between them; startPos moves only past the first.
                        if (first.Symbol == SymbolId.NoPatternDeclaration)
                        {
                            countDone = ComputeInsertInfoForRange(
                                third, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.StartRange);

                            countNeedles -= countDone;

                            if (countNeedles > 0)
                            {
                                posAndCount.Start = actBorderRange.FeedSpan.Start;
                                posAndCount.Count = countNeedles;

                                countDone = ComputeInsertInfoForRange(
                                    first, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.EndRange);

                                startPos += countDone;
                                countNeedles -= countDone;
                            }

                            if (countNeedles > 0)
                            {
                                posAndCount.Start = startPos;
                                posAndCount.Count = countNeedles;
                                ComputeInsertInfoForRange(second, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                            }
                        }
                        else
                        {
                            // Otherwise the first range fills StepSpan, the second is the EndRange
                            // at FeedSpan start and the third repeats over the rest.
                            if (actBorderRange.StepSpan.Count > 0)
                            {
                                ComputeInsertInfoForRange(first, actBorderRange.StepSpan,
                                    actBorderRange.isLeft, InsertTypeOfRange.StepRange);

                                actBorderRange.isStepInKeAvailable = true;
                            }

                            countDone = ComputeInsertInfoForRange(
                                second, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.EndRange);

                            startPos += countDone;
                            countNeedles -= countDone;

                            if (countNeedles > 0)
                            {
                                posAndCount.Start = startPos;
                                posAndCount.Count = countNeedles;
                                ComputeInsertInfoForRange(third, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                            }

                        }
                    }
                }
                else if (ranges.Count() == 4)
                {
                    var first = ranges.First();
                    var second = ranges.ElementAt(1);
                    var third = ranges.ElementAt(2);
                    var fourth = ranges.ElementAt(3);

                    // With four ranges, the step is placed before the feed layout and regardless
                    // of it. Then the fourth goes in as StartRange, the second as EndRange from
                    // FeedSpan start and the third repeats in between.
                    if (actBorderRange.StepSpan.Count > 0)
                    {
                        ComputeInsertInfoForRange(first, actBorderRange.StepSpan, actBorderRange.isLeft, InsertTypeOfRange.StepRange);
                        actBorderRange.isStepInKeAvailable = true;
                    }

                    if (countNeedles > 0)
                    {
                        countDone = ComputeInsertInfoForRange(
                            fourth, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.StartRange);

                        countNeedles -= countDone;

                        if (countNeedles > 0)
                        {
                            posAndCount.Start = startPos;
                            posAndCount.Count = countNeedles;

                            countDone = ComputeInsertInfoForRange(second, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.EndRange);

                            startPos += countDone;
                            countNeedles -= countDone;
                        }

                        if (countNeedles > 0)
                        {
                            posAndCount.Start = startPos;
                            posAndCount.Count = countNeedles;
                            ComputeInsertInfoForRange(third, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                        }

                    }
                }

                return;
            }

            // Right-border layouts mirror the left ones: the fixed pieces swap ends, and where a
            // step range exists it is the last range of the tile.
            if (ranges.Count() == 1)
            {
                if (actBorderRange.FeedSpan.Count > 0)
                {
                    var range = ranges.First();
                    ComputeInsertInfoForRange(range, actBorderRange.FeedSpan, true, InsertTypeOfRange.RepeatRange);
                }
            }
            else if (ranges.Count() == 2)
            {
                var first = ranges.First();
                var second = ranges.ElementAt(1);

                if (countNeedles > 0)
                {
                    // On the right, the first range is a StartRange placed at FeedSpan start and
                    // the second repeats after it.
                    if (first.Symbol == SymbolId.NoPatternDeclaration &&
                        second.Symbol != SymbolId.NoPatternDeclaration)
                    {
                        countDone = ComputeInsertInfoForRange(
                            first, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.StartRange);

                        startPos += countDone;
                        countNeedles -= countDone;

                        if (countNeedles > 0)
                        {
                            posAndCount.Start = startPos;
                            posAndCount.Count = countNeedles;
                            ComputeInsertInfoForRange(second, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                        }
                    }

                    // The second range is an EndRange right-aligned in FeedSpan, and the first
                    // repeats from FeedSpan.Start over the remaining count.
                    if (first.Symbol != SymbolId.NoPatternDeclaration &&
                        second.Symbol == SymbolId.NoPatternDeclaration)
                    {
                        countDone = ComputeInsertInfoForRange(
                            second, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.EndRange);

                        countNeedles -= countDone;

                        if (countNeedles > 0)
                        {
                            posAndCount.Start = actBorderRange.FeedSpan.Start;
                            posAndCount.Count = countNeedles;
                            ComputeInsertInfoForRange(first, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                        }
                        return;
                    }
                }
            }
            else if (ranges.Count() == 3)
            {
                var first = ranges.First();
                var second = ranges.ElementAt(1);
                var third = ranges.ElementAt(2);

                if (countNeedles > 0)
                {
                    // The first range goes at the left end and the third right-aligned in the
                    // remainder, with the second repeated between them from startPos.
                    if (first.Symbol == SymbolId.NoPatternDeclaration)
                    {
                        countDone = ComputeInsertInfoForRange(first, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.StartRange);

                        startPos += countDone;
                        countNeedles -= countDone;

                        if (countNeedles > 0)
                        {
                            posAndCount.Start = startPos;
                            posAndCount.Count = countNeedles;

                            countDone = ComputeInsertInfoForRange(
                                third, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.EndRange);

                            countNeedles -= countDone;
                        }

                        if (countNeedles > 0)
                        {
                            posAndCount.Start = startPos;
                            posAndCount.Count = countNeedles;
                            ComputeInsertInfoForRange(second, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                        }
                    }
                    else
                    {
                        // The second range is right-aligned as EndRange and the first repeats from
                        // FeedSpan start; then, if StepSpan is non-empty, the third fills it.
                        countDone = ComputeInsertInfoForRange(second, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.EndRange);

                        countNeedles -= countDone;

                        if (countNeedles > 0)
                        {
                            posAndCount.Start = startPos;
                            posAndCount.Count = countNeedles;
                            ComputeInsertInfoForRange(first, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                        }

                        if (actBorderRange.StepSpan.Count > 0)
                        {
                            ComputeInsertInfoForRange(third, actBorderRange.StepSpan, actBorderRange.isLeft, InsertTypeOfRange.StepRange);
                            actBorderRange.isStepInKeAvailable = true;
                            return;
                        }
                    }

                }
            }
            else if (ranges.Count() == 4)
            {
                // Four ranges: the first at the left end, the third right-aligned in the
                // remainder, the second repeated between them, the fourth in StepSpan.
                var first = ranges.First();
                var second = ranges.ElementAt(1);
                var third = ranges.ElementAt(2);
                var fourth = ranges.ElementAt(3);

                if (countNeedles > 0)
                {
                    countDone = ComputeInsertInfoForRange(first, actBorderRange.FeedSpan, actBorderRange.isLeft, InsertTypeOfRange.StartRange);

                    startPos += countDone;
                    countNeedles -= countDone;
                }

                if (countNeedles > 0)
                {
                    posAndCount.Start = startPos;
                    posAndCount.Count = countNeedles;

                    countDone = ComputeInsertInfoForRange(third, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.EndRange);

                    countNeedles -= countDone;
                }

                if (countNeedles > 0)
                {
                    posAndCount.Start = startPos;
                    posAndCount.Count = countNeedles;
                    ComputeInsertInfoForRange(second, posAndCount, actBorderRange.isLeft, InsertTypeOfRange.RepeatRange);
                }

                if (actBorderRange.StepSpan.Count > 0)
                {
                    ComputeInsertInfoForRange(fourth, actBorderRange.StepSpan, actBorderRange.isLeft, InsertTypeOfRange.StepRange);
                    actBorderRange.isStepInKeAvailable = true;
                }
            }
        }
        /// <summary>
        /// Appends InsertInfo entries that describe how the Ke range rangeFromKe is copied into the
        /// state span rangeInState, and returns how many state needles that covers so callers can
        /// place the next range. Symbols not listed add nothing and return 0.
        /// </summary>
        private int ComputeInsertInfoForRange(RepeatRowRange rangeFromKe, PhxSpan<int> rangeInState, bool left, InsertTypeOfRange typeRange)
        {
            int restLength;
            int countInsert;
            switch (rangeFromKe.Symbol)
            {
                // A plating range is inserted once and whole at the state span start; the break
                // leads to return 0, so callers count it as using no needles.
                case SymbolId.PlatingSymbol:
                    {
                        var info = new InsertInfo
                        {
                            length = rangeFromKe.Span.Count,
                            fromPosKe = rangeFromKe.Span.Start,
                            toPosState = rangeInState.Start,
                            countInsert = 1,
                            typeRange = typeRange,
                        };

                        insertRangesOfFeedKe.Add(info);

                        break;
                    }
                // The range is used once and cut to the state span when longer: a left border
                // keeps its rightmost Ke needles, a right border its leftmost.
                case SymbolId.NoPatternDeclaration:
                    {
                        var info = new InsertInfo { countInsert = 1, typeRange = typeRange };
                        if (left)
                        {
                            if (rangeInState.Count < rangeFromKe.Span.Count)
                            {
                                info.length = rangeInState.Count;
                                info.fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - rangeInState.Count;
                            }
                            else
                            {
                                info.length = rangeFromKe.Span.Count;
                                info.fromPosKe = rangeFromKe.Span.Start;
                            }

                            // On a left border an EndRange sits at the span start and any other
                            // type is right-aligned. Example: state Start 10 Count 8 with Ke Start
                            // 2 Count 5 gives length 5, fromPosKe 2 and toPosState 10 for EndRange
                            // or 13 otherwise.
                            info.toPosState = typeRange == InsertTypeOfRange.EndRange
                                ? rangeInState.Start
                                : rangeInState.Start + rangeInState.Count - info.length;

                            insertRangesOfFeedKe.Add(info);
                        }
                        else
                        {
                            if (rangeInState.Count < rangeFromKe.Span.Count)
                            {
                                info.length = rangeInState.Count;
                                info.fromPosKe = rangeFromKe.Span.Start;
                            }
                            else
                            {
                                info.length = rangeFromKe.Span.Count;
                                info.fromPosKe = rangeFromKe.Span.Start;
                            }

                            // A right border mirrors this: an EndRange is right-aligned and other
                            // types start at the span start.
                            info.toPosState = typeRange == InsertTypeOfRange.EndRange
                                ? rangeInState.Start + rangeInState.Count - info.length
                                : rangeInState.Start;

                            insertRangesOfFeedKe.Add(info);
                        }

                        // Only the needles actually inserted count as used, which may be fewer
                        // than the state span holds.
                        return info.length;
                    }
                case SymbolId.KnitRapport:
                case SymbolId.RapportFinish:
                    {
                        // Whole repetitions start at the state span start, followed by a leftover
                        // fragment from the Ke range's beginning. Example: state Start 10 Count 11
                        // with Ke Start 0 Count 4 gives 2 repetitions at 10 and a 3-needle
                        // fragment at 18.
                        countInsert = rangeInState.Count / rangeFromKe.Span.Count;
                        restLength = rangeInState.Count % rangeFromKe.Span.Count;

                        if (countInsert > 0)
                        {
                            var info = new InsertInfo
                            {
                                countInsert = countInsert,
                                length = rangeFromKe.Span.Count,
                                toPosState = rangeInState.Start,
                                fromPosKe = rangeFromKe.Span.Start,
                                typeRange = typeRange,
                            };

                            insertRangesOfFeedKe.Add(info);
                        }

                        if (restLength > 0)
                        {
                            var info = new InsertInfo
                            {
                                countInsert = 1,
                                length = restLength,
                                toPosState = rangeInState.Start + (countInsert * rangeFromKe.Span.Count),
                                fromPosKe = rangeFromKe.Span.Start,
                                typeRange = typeRange,
                            };

                            insertRangesOfFeedKe.Add(info);
                        }
                        // The whole state span counts as covered, so callers leave nothing for
                        // later ranges.
                        return rangeInState.Count;
                    }
                case SymbolId.RapportStart:
                case SymbolId.RapportStartRight:
                    {
                        // Here the fragment comes first and is taken from the end of the Ke range,
                        // so the repetitions end flush with the state span. Same example: 3
                        // needles from Ke position 1 at 10, then 2 repetitions of 4 from 13.
                        countInsert = rangeInState.Count / rangeFromKe.Span.Count;
                        restLength = rangeInState.Count % rangeFromKe.Span.Count;

                        if (restLength > 0)
                        {
                            var info = new InsertInfo
                            {
                                countInsert = 1,
                                length = restLength,
                                toPosState = rangeInState.Start,
                                fromPosKe = rangeFromKe.Span.Start + rangeFromKe.Span.Count - restLength,
                                typeRange = typeRange,
                            };

                            insertRangesOfFeedKe.Add(info);
                        }

                        if (countInsert > 0)
                        {
                            var info = new InsertInfo
                            {
                                countInsert = countInsert,
                                length = rangeFromKe.Span.Count,
                                toPosState = rangeInState.Start + restLength,
                                fromPosKe = rangeFromKe.Span.Start,
                                typeRange = typeRange,
                            };

                            insertRangesOfFeedKe.Add(info);
                        }
                        return rangeInState.Count;
                    }
            }
            return 0;
        }
        #endregion

    }
}
