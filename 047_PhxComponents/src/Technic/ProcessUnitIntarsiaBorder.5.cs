/*
 * Decides whether the right edge of one yarn-carrier range in a row needs a border-treatment
 * entry, and how far its feed range reaches. It then resolves the feeding knitting element and
 * tile for such an entry. ComputeBorderRangeRight compares the range with a reference row, found
 * before or after it depending on carriage direction, and with entries already stored in
 * borderRanges. It appends the new BorderRangeInfo to borderRanges and returns it.
 * CalculateFeedInsertRanges takes an entry and chooses between the transition and plain feed
 * element; it may queue a query rectangle or record a failure, and otherwise hands the entry to
 * GetInsertRangesOfFeedKe. Lookups read entries added by earlier calls, so results depend on the
 * order in which rows and ranges are processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using PD_LockInstructionKind = Phx.Components.Data.PatternData.State.LockInstructionKind;

namespace Phx.Components.Technic;

public partial class ProcessUnitIntarsiaBorder : ProcessUnitTechnicBase, IProcessUnitIntarsiaBorder
{
    /// <summary>
    /// Returns null when no right-edge entry is needed. Otherwise it builds an entry, appends it to
    /// borderRanges and returns it, so later calls and CalculateFeedInsertRanges can find it.
    /// </summary>
    private BorderRangeInfo ComputeBorderRangeRight(
        YcRangeInfo ycRangeAct,
        int actRowIndex,
        bool isMultigauge
    )
    {
        if (!isMultigauge)
        {
            // Without multigauge, a range whose right neighbour lies outside the pattern or is
            // already a border gets no right-side treatment.
            if (ycRangeAct.RightNeighbor.isOutside || ycRangeAct.RightNeighbor.isBorder)
            {
                return null;
            }
        }

        SortRowsPatternData actRowData = this.patternDataByRowIndex[actRowIndex];

        // Rows carrying a Block1 or Block2 lock instruction never receive a border entry, whether
        // or not the range is multigauge.
        if (
            actRowData.CdControlData[(int)ControlDataKind.LockRearrangeRow]
            is IControlDataLockRearrangeRow iLockRearrangeRow
        )
        {
            if (
                iLockRearrangeRow.LockInstruction == PD_LockInstructionKind.Block2
                || iLockRearrangeRow.LockInstruction == PD_LockInstructionKind.Block1
            )
            {
                return null;
            }
        }

        // Stays -1 when no reference row is found, and is stored on the entry unchanged.
        int referenceRowIndex = -1;
        YcRangeInfo ycRangeRefRow;

        // When multigauge is involved, the entry is recorded even if no feed range is computed, so
        // later rows can still look it up. Other ranges are added only when a branch below sets
        // this flag.
        bool addEntryInBorderRanges = isMultigauge || ycRangeAct.RightNeighbor.isMultigauge;

        // While this stays true, a step value is taken from the colour parameters. Several
        // multigauge paths below clear it. A multigauge range without a multigauge neighbour can
        // keep it and then uses the multigauge step.
        bool
            addExtensionInFirstPossibleRow = !ycRangeAct.RightNeighbor.isMultigauge;
        bool addEntryInQueryListNotEnoughPositions = false;

        PhxSpan<int> feedRange = PhxSpan<int>.Empty;

        // Exclusive end, one past the range's last needle. For example, Start 10 and Count 5 give
        // 15.
        int actRangeMaxPosition = ycRangeAct.Span.Start + ycRangeAct.Span.Count;

        // Right to left, the right edge is compared with an earlier row that carries the same
        // colour; left to right, with a later row.
        if (ycRangeAct.Direction == CarriageDirection.RightToLeft)
        {
            // The multigauge search passes 2 where a plain range passes 1.
            if (
                FindPrevRowWithColor(
                    actRowIndex,
                    ycRangeAct,
                    out referenceRowIndex,
                    out ycRangeRefRow,
                    (isMultigauge) ? 2 : 1,
                    false
                )
            )
            {
                // Only a reference row that uses the SingleYcDefinitionColor of the range's last
                // used colour can define a feed extension.
                if (
                    ycRangeRefRow.UsedColors.Any(entry =>
                        entry.SingleYcDefinitionColor == ycRangeAct.UsedColors.Last().SingleYcDefinitionColor
                    )
                )
                {
                    // Wenn die vorherige gefundene Zeile kleiner ist, dann Spanne einfach ergänzen bis zu der Position dieser vorherigen Zeile

                    int refRangeMaxPosition = ycRangeRefRow.Span.Start + ycRangeRefRow.Span.Count - 1;

                    // refRangeMaxPosition is the reference range's last needle, so it is
                    // inclusive, unlike actRangeMaxPosition. When both rows have a multigauge
                    // right neighbour, the right entry already stored for the reference row with
                    // the same span supplies its corrected position instead.
                    if (
                        ycRangeAct.RightNeighbor.isMultigauge
                        && ycRangeRefRow.RightNeighbor.isMultigauge
                    )
                    {
                        addExtensionInFirstPossibleRow = false;

                        BorderRangeInfo tmpBorderRange = this.borderRanges.FirstOrDefault(
                            borderRange =>
                                borderRange.insertRowIndex == referenceRowIndex
                                && borderRange.PatternSpan == ycRangeRefRow.Span
                                && !borderRange.isLeft
                        );

                        if (tmpBorderRange != null)
                        {
                            refRangeMaxPosition = tmpBorderRange.FirstLastPositionAfterFeedCorrection;
                        }
                    }

                    // The current range ends before the reference, so the feed runs from the
                    // exclusive end through the reference's last needle. For example, end 15 and
                    // reference last 19 give span (15, 5), covering 15..19.
                    if (actRangeMaxPosition <= refRangeMaxPosition)
                    {
                        addEntryInBorderRanges = true;

                        feedRange = new PhxSpan<int>(
                            actRangeMaxPosition,
                            refRangeMaxPosition - actRangeMaxPosition + 1
                        );
                    }
                    else if (
                        (isMultigauge || ycRangeAct.RightNeighbor.isMultigauge)
                        && actRangeMaxPosition > (refRangeMaxPosition + 1)
                    )
                    {
                        // Only in multigauge contexts, a range reaching past the reference becomes
                        // a shortening over the overhang. For example, end 20 and reference last
                        // 14 give span (15, 5). When both last needles coincide (end equals
                        // reference last + 1), neither branch sets a feed range.
                        addEntryInBorderRanges = true;
                        addEntryInQueryListNotEnoughPositions = true;

                        feedRange = new PhxSpan<int>(
                            refRangeMaxPosition + 1,
                            actRangeMaxPosition - (refRangeMaxPosition + 1)
                        );
                    }
                }
            }
            else if (isMultigauge)
            {
                // No reference row was found for a multigauge range, so the entry is still
                // recorded, but without a step.
                addExtensionInFirstPossibleRow = false;
            }
        }
        else if (ycRangeAct.Direction == CarriageDirection.LeftToRight)
        {
            if (isMultigauge)
            {
                // Left to right in multigauge, no reference search takes place; only an entry
                // without feed range or step is recorded.
                addExtensionInFirstPossibleRow = false;
            }
            else if (
                FindNextRowWithColor(
                    actRowIndex,
                    ycRangeAct,
                    out referenceRowIndex,
                    out ycRangeRefRow,
                    1,
                    false
                )
            )
            {
                // Same colour rule as in the right-to-left case.
                if (
                    ycRangeRefRow.UsedColors.Any(entry =>
                        entry.SingleYcDefinitionColor == ycRangeAct.UsedColors.Last().SingleYcDefinitionColor
                    )
                )
                {
                    // Checken ob es für diesen YcRangeInfo Eintrag bereits ein Abkürzungs-Eintrag gibt

                    if (ycRangeAct.RightNeighbor.isMultigauge)
                    {
                        // This is the row's shape span that encloses the whole range. If none
                        // encloses it, the tuple default from FirstOrDefault yields a default
                        // span.
                        PhxSpan<int> actRowShapeSpan = patternDataByRowIndex[actRowIndex]
                            .shapeSpans
                            .FirstOrDefault(shapeSpan =>
                                shapeSpan.Item1.Start <= ycRangeAct.Span.Start
                                && shapeSpan.Item1.Start + shapeSpan.Item1.Count
                                >= ycRangeAct.Span.Start + ycRangeAct.Span.Count
                            )
                            .Item1;

                        // Candidates are left multigauge entries whose original visual row lies
                        // from this row's visual row up to one past the reference row's.
                        BorderRangeInfo[] validBorderRanges = this
                            .borderRanges.Where(borderRange =>
                                borderRange.isMultigauge
                                && borderRange.isLeft
                                && borderRange.originalVisRow >= actRowData.visualRowNumber
                                && borderRange.originalVisRow
                                    <= this.patternDataByRowIndex[referenceRowIndex].visualRowNumber + 1
                            )
                            .ToArray();

                        // Between is the first entry inserted strictly between this row and the
                        // reference that starts at the reference range's exclusive end. Before is
                        // the latest-inserted entry from an earlier row of the same visual row
                        // that starts at this range's end. After is an entry past the reference,
                        // in the next visual row, reaching beyond the reference end; the one with
                        // the smallest start is preferred.
                        BorderRangeInfo tmpBorderRangeBetween = null;
                        BorderRangeInfo tmpBorderRangeBefore = null;
                        BorderRangeInfo tmpBorderRangeAfter = null;

                        bool tmpBorderRangeAfterFound = false;

                        for (int i = 0; i < validBorderRanges.Length; i++)
                        {
                            if (
                                validBorderRanges[i].insertRowIndex > actRowIndex
                                && validBorderRanges[i].insertRowIndex < referenceRowIndex
                                && validBorderRanges[i].PatternSpan.Start
                                    == ycRangeRefRow.Span.Start + ycRangeRefRow.Span.Count
                            )
                            {
                                int tmpRowIndex = validBorderRanges[i].insertRowIndex;

                                PhxSpan<int> tmpShapeSpan = patternDataByRowIndex[tmpRowIndex]
                                    .shapeSpans
                                    .FirstOrDefault(shapeSpan =>
                                        shapeSpan.Item1.Start <= validBorderRanges[i].PatternSpan.Start
                                        && shapeSpan.Item1.Start + shapeSpan.Item1.Count
                                        >= validBorderRanges[i].PatternSpan.Start
                                            + validBorderRanges[i].PatternSpan.Count
                                    )
                                    .Item1;

                                // All three kinds must pass the same shape test: this row's shape
                                // span must end beyond the start of the shape span that encloses
                                // the candidate in its own row.
                                if (actRowShapeSpan.Start + actRowShapeSpan.Count > tmpShapeSpan.Start)
                                {
                                    tmpBorderRangeBetween = validBorderRanges[i];
                                    break;
                                }
                            }

                            if (
                                validBorderRanges[i].insertRowIndex < actRowIndex
                                && validBorderRanges[i].originalVisRow == actRowData.visualRowNumber
                                && validBorderRanges[i].PatternSpan.Start
                                    == ycRangeAct.Span.Start + ycRangeAct.Span.Count
                            )
                            {
                                if (
                                    tmpBorderRangeBefore is null
                                    || tmpBorderRangeBefore.insertRowIndex
                                    < validBorderRanges[i].insertRowIndex
                                )
                                {
                                    int tmpRowIndex = validBorderRanges[i].insertRowIndex;

                                    PhxSpan<int> tmpShapeSpan = patternDataByRowIndex[tmpRowIndex]
                                        .shapeSpans
                                        .FirstOrDefault(shapeSpan =>
                                            shapeSpan.Item1.Start <= validBorderRanges[i].PatternSpan.Start
                                            && shapeSpan.Item1.Start + shapeSpan.Item1.Count
                                            >= validBorderRanges[i].PatternSpan.Start
                                                + validBorderRanges[i].PatternSpan.Count
                                        )
                                        .Item1;

                                    if (actRowShapeSpan.Start + actRowShapeSpan.Count > tmpShapeSpan.Start)
                                    {
                                        tmpBorderRangeBefore = validBorderRanges[i];
                                    }
                                }
                            }
                            else if (
                                !tmpBorderRangeAfterFound
                                && validBorderRanges[i].insertRowIndex > referenceRowIndex
                                && validBorderRanges[i].originalVisRow
                                == this.patternDataByRowIndex[referenceRowIndex].visualRowNumber + 1
                                && validBorderRanges[i].PatternSpan.Start
                                + validBorderRanges[i].PatternSpan.Count
                                > ycRangeRefRow.Span.Start + ycRangeRefRow.Span.Count
                            )
                            {
                                // Entries that meet the before-conditions never reach this branch,
                                // because it is an else. Once an entry starting at or before the
                                // reference end is met, the after-search is switched off for the
                                // rest of the loop and any after-candidate found so far is
                                // dropped.
                                if (
                                    tmpBorderRangeAfter is null
                                    || tmpBorderRangeAfter.PatternSpan.Start
                                    > validBorderRanges[i].PatternSpan.Start
                                )
                                {
                                    if (
                                        validBorderRanges[i].PatternSpan.Start
                                        <= ycRangeRefRow.Span.Start + ycRangeRefRow.Span.Count
                                    )
                                    {
                                        tmpBorderRangeAfterFound = true;
                                        tmpBorderRangeAfter = null;
                                    }
                                    else
                                    {
                                        // Rows between the reference and the candidate must not
                                        // hold a range that starts left of the candidate and ends
                                        // past the reference end. If such a range spans the gap,
                                        // the candidate is rejected.
                                        List<YcRangeInfo> ycRangesInBetween = [];

                                        // Checken ob innerhalb von YcRangeInfos in den Reihen zwischen dieser Reihe und der initial referenzierenden Reihe liegt
                                        for (
                                            int k = referenceRowIndex + 1;
                                            k < validBorderRanges[i].insertRowIndex;
                                            k++
                                        )
                                        {
                                            ycRangesInBetween.AddRange(this.patternDataByRowIndex[k].ycRangesOfRow);
                                        }

                                        if (
                                            !ycRangesInBetween.Any(ycRange =>
                                                ycRange.Span.Start < validBorderRanges[i].PatternSpan.Start
                                                && ycRange.Span.Start + ycRange.Span.Count
                                                > ycRangeRefRow.Span.Start + ycRangeRefRow.Span.Count
                                            )
                                        )
                                        {
                                            int tmpRowIndex = validBorderRanges[i].insertRowIndex;

                                            PhxSpan<int> tmpShapeSpan = patternDataByRowIndex[tmpRowIndex]
                                                .shapeSpans
                                                .FirstOrDefault(shapeSpan =>
                                                    shapeSpan.Item1.Start
                                                    <= validBorderRanges[i].PatternSpan.Start
                                                    && shapeSpan.Item1.Start + shapeSpan.Item1.Count
                                                    >= validBorderRanges[i].PatternSpan.Start
                                                        + validBorderRanges[i].PatternSpan.Count
                                                )
                                                .Item1;

                                            if (actRowShapeSpan.Start + actRowShapeSpan.Count > tmpShapeSpan.Start)
                                            {
                                                tmpBorderRangeAfter = validBorderRanges[i];
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // With no entry in between, the feed runs from this range's end to the
                        // larger corrected position of before and after, if that lies beyond the
                        // end. For example, end 15 and position 20 give span (15, 5), covering
                        // 15..19 without the +1 used in the right-to-left case.
                        if (tmpBorderRangeBetween is null)
                        {
                            int newRefRangeMaxPosition = int.MinValue;

                            if (tmpBorderRangeBefore is not null)
                            {
                                newRefRangeMaxPosition = tmpBorderRangeBefore.FirstLastPositionAfterFeedCorrection;
                            }

                            if (tmpBorderRangeAfter is not null)
                            {
                                newRefRangeMaxPosition = Math.Max(
                                    newRefRangeMaxPosition,
                                    tmpBorderRangeAfter.FirstLastPositionAfterFeedCorrection
                                );
                            }

                            if (
                                (newRefRangeMaxPosition != int.MinValue)
                                && (newRefRangeMaxPosition > ycRangeAct.Span.Start + ycRangeAct.Span.Count)
                            )
                            {
                                actRangeMaxPosition = ycRangeAct.Span.Start + ycRangeAct.Span.Count;
                                feedRange = new PhxSpan<int>(
                                    actRangeMaxPosition,
                                    newRefRangeMaxPosition - actRangeMaxPosition
                                );
                            }
                        }
                        else
                        {
                            // An in-between entry fixes the edge, so the entry is recorded without
                            // a step.
                            addExtensionInFirstPossibleRow = false;

                            // The corrected position lies beyond this range, so the feed is
                            // extended. For example, position 20 and end 15 give span (15, 5).
                            if (
                                tmpBorderRangeBetween.FirstLastPositionAfterFeedCorrection
                                > ycRangeAct.Span.Start + ycRangeAct.Span.Count
                            )
                            {
                                actRangeMaxPosition = ycRangeAct.Span.Start + ycRangeAct.Span.Count;

                                int size =
                                    tmpBorderRangeBetween.FirstLastPositionAfterFeedCorrection - actRangeMaxPosition;

                                feedRange = new PhxSpan<int>(actRangeMaxPosition, size);
                            }
                            else if (
                                tmpBorderRangeBetween.FirstLastPositionAfterFeedCorrection
                                < ycRangeAct.Span.Start + ycRangeAct.Span.Count
                            )
                            {
                                // The corrected position lies inside the range, so the overhang is
                                // shortened. For example, position 12 and end 15 give span (12,
                                // 3). Equal positions leave the feed range empty, but the entry is
                                // still added.
                                actRangeMaxPosition = tmpBorderRangeBetween.FirstLastPositionAfterFeedCorrection;

                                int size = ycRangeAct.Span.Start + ycRangeAct.Span.Count - actRangeMaxPosition;

                                feedRange = new PhxSpan<int>(actRangeMaxPosition, size);
                                addEntryInQueryListNotEnoughPositions = true;
                            }

                            addEntryInBorderRanges = true;
                        }
                    }
                    else if (actRangeMaxPosition < ycRangeRefRow.Span.Start + ycRangeRefRow.Span.Count)
                    {
                        // Without a multigauge neighbour, the feed is extended to the reference
                        // range's exclusive end when that reaches further. For example, end 15 and
                        // reference end 18 give span (15, 3).
                        addEntryInBorderRanges = true;

                        feedRange = new PhxSpan<int>(
                            actRangeMaxPosition,
                            ycRangeRefRow.Span.Start + ycRangeRefRow.Span.Count - actRangeMaxPosition
                        );
                    }
                }
            }
        }

        if (addEntryInBorderRanges)
        {
            // Colour parameters are looked up by the SingleDesignColor of the range's last used
            // colour.
            Key16 ycDefinitionKey = (Key16)ycRangeAct.UsedColors.Last().SingleDesignColor;
            ITableItemRefColorParameter ycDefinitionRefColorPara = this.tableCp[ycDefinitionKey];

            byte stepByFpm = 0;

            if (addExtensionInFirstPossibleRow)
            {
                // The step stays 0 whenever no extension in the first possible row is wanted.
                stepByFpm = (isMultigauge)
                    ? ycDefinitionRefColorPara.BorderProcessing.GetStepMultiGauge()
                    : ycDefinitionRefColorPara.BorderProcessing.GetStepRight();
            }

            // isJac reads the jacquard key at the range's last needle. All colour keys come from
            // the last used colour, the same one the reference-row check used.
            BorderRangeInfo borderRange = new(
                ycRangeAct.Span,
                actRowIndex,
                actRowData.rowId,
                false
            )
            {
                originalVisRow = actRowData.visualRowNumber,
                isMultigauge = isMultigauge,
                isNeighborMultigauge = ycRangeAct.RightNeighbor.isMultigauge,
                isJac =
                    actRowData.ndJacKey[ycRangeAct.Span.Start + ycRangeAct.Span.Count - 1].Key > 0,
                designColor = (Key16)ycRangeAct.UsedColors.Last().DesignColor,
                singleDesignColor = (Key16)ycRangeAct.UsedColors.Last().SingleDesignColor,
                ycDefinitionColor = (Key16)ycRangeAct.UsedColors.Last().YcDefinitionColor,
                feedRange = feedRange,
                referenceRowIndex = referenceRowIndex,
                isShortening = addEntryInQueryListNotEnoughPositions,
                feedKeyOrId = ycDefinitionRefColorPara.BorderProcessing.GetRightCorrectingKnittingElement(),
                stepByFPM = stepByFpm,
                feedTransitionCoarseToFineKeyOrId =
                    ycDefinitionRefColorPara.BorderProcessing.GetMultiGaugeKnittingElement()
            };

            this.borderRanges.Add(borderRange);
            return borderRange;
        }

        return null;
    }

    /// <summary>
    /// Resolves the feeding element and its tile for one entry and passes the entry to
    /// GetInsertRangesOfFeedKe. Instead, it may leave early, clear the feed range, queue a query
    /// rectangle, or record a failure and stop.
    /// </summary>
    private void CalculateFeedInsertRanges(BorderRangeInfo actBorderRange)
    {
        // Shortening entries, set by ComputeBorderRangeRight when the range overhangs its
        // reference, never get a feed inserted.
        if (actBorderRange.isShortening)
        {
            // no feed-insertion in this case
            return;
        }

        if (actBorderRange.feedRange == PhxSpan<int>.Empty)
        {
            return;
        }

        // Stays null if no range in the insertion row uses the entry's yc definition colour; the
        // plain tile then gets no orientation override.
        CarriageDirection? direction = null;

        YcRangeInfo actYcRangeInfo = this.patternDataByRowIndex[actBorderRange.insertRowIndex].ycRangesOfRow
            .FirstOrDefault(ycRange => ycRange.UsedColors.Any(uc =>
                                                                  uc.YcDefinitionColor
                                                                  == actBorderRange.ycDefinitionColor.Key));

        if (actYcRangeInfo is not null)
        {
            direction = actYcRangeInfo.Direction;

            // This case applies when the knit-out runs in the knitting direction and that
            // direction ends on the entry's side, that is right to left at a left edge or left to
            // right at a right edge. The method then returns with feedRange left unchanged.
            if (actYcRangeInfo.DoKnitOut)
            {
                if (actYcRangeInfo.Direction == actYcRangeInfo.DirectionForKnitOut
                    && (
                        (direction == CarriageDirection.RightToLeft && actBorderRange.isLeft) ||
                        (direction == CarriageDirection.LeftToRight && !actBorderRange.isLeft)
                    )
                   )
                {
                    // Do nothing because knit-out element will do the work, so no special feeding element needed.
                    return;
                }
            }
        }

        bool useTransitionKe = false;
        UnionKeKeyOrId? feedKeyOrId;

        // The transition element is used only if it is set and non-empty. For a multigauge edge it
        // is used directly. For a multigauge neighbour it is used only when another
        // neighbour-multigauge entry with the same colour exists for the reference row's id. Every
        // other case uses feedKeyOrId.
        if (actBorderRange.isMultigauge)
        {
            if (actBorderRange.feedTransitionCoarseToFineKeyOrId is not null)
            {
                if (!actBorderRange.feedTransitionCoarseToFineKeyOrId.Value.IsEmpty)
                {
                    feedKeyOrId = actBorderRange.feedTransitionCoarseToFineKeyOrId;
                    useTransitionKe = true;
                }
                else
                {
                    feedKeyOrId = actBorderRange.feedKeyOrId;
                }
            }
            else
            {
                feedKeyOrId = actBorderRange.feedKeyOrId;
            }
        }
        else if (actBorderRange.isNeighborMultigauge)
        {
            BorderRangeInfo tmpBorderRangeInfo = this.borderRanges.FirstOrDefault(tmpBorderRange =>
                                                                                      tmpBorderRange.originalRowId ==
                                                                                      this.patternDataByRowIndex[
                                                                                          actBorderRange.referenceRowIndex
                                                                                      ].rowId
                                                                                      && tmpBorderRange.ycDefinitionColor.Key ==
                                                                                      actBorderRange.ycDefinitionColor
                                                                                                    .Key
                                                                                      && tmpBorderRange.isNeighborMultigauge);

            if (tmpBorderRangeInfo is not null && actBorderRange.feedTransitionCoarseToFineKeyOrId is not null)
            {
                if (!actBorderRange.feedTransitionCoarseToFineKeyOrId.Value.IsEmpty)
                {
                    feedKeyOrId = actBorderRange.feedTransitionCoarseToFineKeyOrId;
                    useTransitionKe = true;
                }
                else
                {
                    feedKeyOrId = actBorderRange.feedKeyOrId;
                }
            }
            else
            {
                feedKeyOrId = actBorderRange.feedKeyOrId;
            }
        }
        else
        {
            feedKeyOrId = actBorderRange.feedKeyOrId;
        }

        if (feedKeyOrId is null || feedKeyOrId.Value.IsEmpty)
        {
            // No feed has been defined, so no special feed element area needed.
            actBorderRange.feedRange = PhxSpan<int>.Empty;
            return;
        }

        State.GetRowByUid(actBorderRange.originalRowId);

        // Collects front ranges in the insertion row whose main colour is a knitting colour and
        // which overlap FeedSpan, treating both ends as inclusive.
        RowRange<Key16>[] tmpNdCiFrontOrdered = this.patternDataByRowIndex[actBorderRange.insertRowIndex].ndCiFront
            .GetWriteable()
            .GetRanges()
            .Where(
                 cr => ((Key16)cr.Value.GetColorKeyMainNumber()).IsKnittingColor()
                       && cr.Span.Start <= actBorderRange.FeedSpan.Start + actBorderRange.FeedSpan.Count - 1
                       && (cr.Span.Start + cr.Span.Count - 1) >= actBorderRange.FeedSpan.Start
             )
            .ToArray();

        if (tmpNdCiFrontOrdered.Any())
        {
            // No empty cf color over the whole range so the feed wouldn't start immediately after the last
            // (kw) element, place an insertion-request to check the result in Query later - if it is empty the
            // feed extension could be skipped
            int rangeStartPosition = actBorderRange.PatternSpan.Start;
            int rangeEndPosition = actBorderRange.PatternSpan.Start + actBorderRange.PatternSpan.Count - 1;
            // The rectangle spans PatternSpan, not the feed span, on a single row. The row index
            // is looked up by the entry's row uid rather than taken from insertRowIndex.
            int insertRowIndex = State.GetRowByUid(actBorderRange.originalRowId).RowIndex;

            Rectangle rect = new()
            {
                columnIndexLeft = rangeStartPosition,
                columnIndexRight = rangeEndPosition,
                rowIndexBottom = insertRowIndex,
                rowIndexTop = insertRowIndex
            };

            this.queryListNotEnoughPositionsForBorderTreatmentEntry.Add(rect, actBorderRange.isLeft);

            return;
        }

        bool wasKeLocalized;
        UnionKeKeyOrId tmpFeedKeyOrId;

        // Runs at most twice: first with the transition element, then, if that yields no tile,
        // with the plain feed element. An empty key ends the method without insert ranges.
        while (true)
        {
            wasKeLocalized = false;
            tmpFeedKeyOrId = feedKeyOrId.Value;

            if (tmpFeedKeyOrId.IsEmpty)
            {
                // No more element to check
                return;
            }

            (GetKnittingElementResult result, _, actBorderRange.feedKe) = this.GetKnittingElement(tmpFeedKeyOrId);

            // Each failure result sets keNotFound or records the element's name (an empty name
            // when no element came back). It then ends the method, so no tile or insert range is
            // produced.
            switch (result)
            {
                case GetKnittingElementResult.NotFound:
                    this.keNotFound = true;
                    return;
                case GetKnittingElementResult.RegionNotFound:
                    this.keRegionNotFound.Add(actBorderRange.feedKe is null ? "" : actBorderRange.feedKe.MetaData.Name);
                    return;
                case GetKnittingElementResult.KeCheckFailed:
                    this.keCheckFailed.Add(actBorderRange.feedKe is null ? "" : actBorderRange.feedKe.MetaData.Name);
                    return;
                case GetKnittingElementResult.WrongFabricType:
                    this.keWrongFabricType.Add(actBorderRange.feedKe is null ? "" : actBorderRange.feedKe.MetaData.Name);
                    return;
                case GetKnittingElementResult.LocalizeFailed:
                    this.keLocalizeFailed.Add(actBorderRange.feedKe is null ? "" : actBorderRange.feedKe.MetaData.Name);
                    return;
                case GetKnittingElementResult.SuccessAndLocalized:
                    // wasKeLocalized is reset on every pass, so it reflects the element finally
                    // used.
                    wasKeLocalized = true;
                    break;
                case GetKnittingElementResult.Success: break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (!useTransitionKe)
            {
                break;
            }

            // Coarse is used for the entry's own multigauge edge, and Fine when the transition
            // element was chosen through a multigauge neighbour.
            AttribMultiGauge? multiGauge = (actBorderRange.isMultigauge)
                ? AttribMultiGauge.Coarse
                : AttribMultiGauge.Fine;

            KwLayer? transitionKwLayer = null;

            if (this.isKw)
            {
                IControlDataKwLayer iCdKwLayer = (IControlDataKwLayer)this.patternDataByRowIndex[actBorderRange.insertRowIndex]
                   .CdControlData[(int)ControlDataKind.KwLayer];

                transitionKwLayer = iCdKwLayer.KnittingLayer;
            }

            // The transition tile is requested without a side, without an orientation override and
            // with root keys disallowed.
            actBorderRange.feedKeTile = GetTileFromKe(
                actBorderRange.feedKe,
                null,
                transitionKwLayer,
                multiGauge: multiGauge,
                orientationOverWrite: null,
                allowRootKey: false
            );

            if (actBorderRange.feedKeTile is not null)
            {
                break;
            }

            // No transition tile was found, so the loop retries with the plain feed element and
            // useTransitionKe cleared. That path then builds the side-specific tile below.
            feedKeyOrId = actBorderRange.feedKeyOrId;
            if (feedKeyOrId is null)
            {
                return;
            }

            useTransitionKe = false;

            // Check next element
        }

        // The plain feed tile takes its side from isLeft and its orientation from the knitting
        // direction found above, and root keys are allowed.
        if (!useTransitionKe)
        {
            KwLayer? kwLayer = null;

            if (this.isKw)
            {
                IControlDataKwLayer iCdKwLayer = (IControlDataKwLayer)this.patternDataByRowIndex[actBorderRange.insertRowIndex]
                   .CdControlData[(int)ControlDataKind.KwLayer];

                kwLayer = iCdKwLayer.KnittingLayer;
            }

            actBorderRange.feedKeTile = GetTileFromKe(
                actBorderRange.feedKe,
                actBorderRange.isLeft
                    ? AttribSide.Left
                    : AttribSide.Right,
                kwLayer,
                multiGauge: null,
                orientationOverWrite: direction,
                allowRootKey: true
            );
        }

        // A localized element is written to the FPM under the entry's single design colour and
        // side. It uses StepFineToCoarse for a transition element and StitchFifth otherwise.
        if (wasKeLocalized)
        {
            SetLocalizedKeToFpm(
                actBorderRange.feedKe,
                actBorderRange.isLeft,
                actBorderRange.singleDesignColor,
                (useTransitionKe)
                    ? FpmPropertyToCheck.StepFineToCoarse
                    : FpmPropertyToCheck.StitchFifth
            );
        }

        // Reached only with a resolved element and tile, after every early exit above has been
        // passed.
        GetInsertRangesOfFeedKe(actBorderRange);
    }
}
