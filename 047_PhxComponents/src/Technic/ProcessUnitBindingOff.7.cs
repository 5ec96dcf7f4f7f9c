/*
 * Fills one inserted pattern row with knitting element data for a binding-off, using the ranges in
 * searchRowRanges and the repeat row ranges of actKeTile. Each search range is relabeled as a
 * left, right or nibbed-right binding-off, and a target needle span is worked out for it from
 * actRangeInfo and ceIf. keInsert then copies repeat cells from the state row rowIndexKe into
 * rowInPattern: one knitting repeat is tiled across the span, and other repeats are placed at
 * fixed offsets from its ends. Each copy is mirrored in local stitch length arrays through
 * sharedMethods.SetStitchLength, and xRangeStart and xRangeEnd are widened to cover the written
 * cells. The relabeling and trimming write back into the shared searchRowRanges and
 * actKeTile.RepeatRowRanges, and stitchLengthEvaluatedRowId records which rows have already had
 * their stitch lengths evaluated.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic;

public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
{
    /// <summary>
    ///     Sets the knitting element data to the inserted row.
    /// </summary>
    /// <param name="rowInPattern">The row in pattern.</param>
    /// <param name="rowIndexKe">The row index ke.</param>
    /// <param name="xRangeStart">The x range start.</param>
    /// <param name="xRangeEnd">The x range end.</param>
    private void SetKeDataToInsertedRow(IRowData rowInPattern, int rowIndexKe, ref int xRangeStart, ref int xRangeEnd)
    {
        // These are the needle data kinds InsertTo copies. Stitch length indexes are left out
        // because they are carried over separately through SetStitchLength on the local arrays.
        // Each part named by what its name names: colour, carrier colour and
        // the stitch type / transfer actions of each bed; the rest is another version's.
        const NeedleDataKind needleDataKind = NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear
            | NeedleDataKind.YcDefinitionColorKeyFront | NeedleDataKind.YcDefinitionColorKeyRear
            | NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear;
            // other version: | NeedleDataKind.FabricPressFront | NeedleDataKind.FabricPressRear | NeedleDataKind.ModuleId | NeedleDataKind.ModuleSymbolId
            // | NeedleDataKind.KnitAttributeFront | NeedleDataKind.KnitAttributeRear
        // This relabels the found ranges by their count. With one range, anything that is not a
        // right binding-off becomes left. With two, if the first is right the second becomes
        // nibbed-right, otherwise the first becomes left. With three, the first becomes left and
        // the third nibbed-right. Any other count keeps its symbols.
        var count = searchRowRanges.Count();
        switch (count)
        {
            case 1:
                if (searchRowRanges.ElementAt(0).symbol != SymbolId.ktBindingOffRight)
                {
                    searchRowRanges.ElementAt(0).symbol = SymbolId.ktBindingOffLeft;
                }
                break;
            case 2:
                if (searchRowRanges.ElementAt(0).symbol == SymbolId.ktBindingOffRight)
                {
                    searchRowRanges.ElementAt(1).symbol = SymbolId.ktBindingOffNibbedRight;
                }
                else
                {
                    searchRowRanges.ElementAt(0).symbol = SymbolId.ktBindingOffLeft;
                }
                break;
            case 3:
                searchRowRanges.ElementAt(0).symbol = SymbolId.ktBindingOffLeft;
                searchRowRanges.ElementAt(2).symbol = SymbolId.ktBindingOffNibbedRight;
                break;
        }

        // pd is the state row the repeat cells are read from; both the source symbols and the
        // source stitch length data come from it.
        var pd = keRegionizedBindingOff.StateData.GetRowByIndex(rowIndexKe);
        // The target row's front stitch length indexes are copied into a local array before any
        // insert; SetStitchLength writes into this copy, and EvaluateStitchLength receives it at
        // the end.
        var stitchLengthIndexFront = rowInPattern.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
        var cdStitchLengthFront = new Key16[stitchLengthIndexFront.OpenDirectData().Length];
        Array.Copy(stitchLengthIndexFront.OpenDirectData(), 0, cdStitchLengthFront, 0, stitchLengthIndexFront.OpenDirectData().Length);
        stitchLengthIndexFront.CloseDirectData(true);

        var stitchLengthIndexRear = rowInPattern.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
        var cdStitchLengthRear = new Key16[stitchLengthIndexRear.OpenDirectData().Length];
        Array.Copy(stitchLengthIndexRear.OpenDirectData(), 0, cdStitchLengthRear, 0, stitchLengthIndexRear.OpenDirectData().Length);
        stitchLengthIndexRear.CloseDirectData(true);

        // One flag per needle marks which cells SetStitchLength changed; the evaluateAll flags are
        // also passed to it by ref, and all of them go on to EvaluateStitchLength.
        var stitchlengthModified = new bool[cdStitchLengthFront.Length];
        var stitchlengthRearModified = new bool[cdStitchLengthRear.Length];
        var evaluateAll = false;
        var evaluateAllRear = false;

        // Add the current stitch lengths
        var cishlencfr = pd.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront);
        var cishlencrr = pd.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear);

        ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)pd.GetOrDefault(NeedleDataKind.StitchLengthIndexFront)).TryGetInternalBuffer(out var cdStitchLengthIndexFront);
        ((IDangerousTryGetInternalNeedleDataBuffer<Key16>)pd.GetOrDefault(NeedleDataKind.StitchLengthIndexRear)).TryGetInternalBuffer(out var cdStitchLengthIndexRear);
        // A missing rear racking value becomes the default of its value type; this one value is
        // passed to every SetStitchLength call below.
        var cishracrr = ((IControlDataRackingRearValue)pd.GetOrDefault(ControlDataKind.RackingRearMV)).Value.GetValueOrDefault();

        // ceIf is the first inside span that starts at or before FromNeedleOrg and whose end,
        // Start + Count, is not below ToNeedleOrg, so it encloses the original needle range; the
        // left and nibbed-right cases measure their spans against its ends.
        var ceIf = actInsideSpans.ToList().Find(entry => entry.Start <= actRangeInfo.FromNeedleOrg && !(entry.Start + entry.Count < actRangeInfo.ToNeedleOrg));

        // The first repeat row range is cut so it starts no earlier than the first search range.
        // For example, a repeat at Start 2, Count 10 with the first search range at 5 becomes
        // Start 5, Count 7, still ending at 11.
        var span = new PhxSpan<int>(actKeTile.RepeatRowRanges.First().Span.Start, actKeTile.RepeatRowRanges.First().Span.Count);
        var firstRowSpan = searchRowRanges.First().span;

        //adjust RepeatRowRange to given Spans (actually this means 'cut-off')
        if (firstRowSpan.Start > span.Start)
        {
            span.Count -= (firstRowSpan.Start - span.Start);
            span.Start = firstRowSpan.Start;
            actKeTile.RepeatRowRanges.First().Span = span;
        }
        span = new PhxSpan<int>(actKeTile.RepeatRowRanges.Last().Span.Start, actKeTile.RepeatRowRanges.Last().Span.Count);
        // lastRow and lastRepeat are inclusive end indexes; when the last repeat reaches past the
        // last search range, its count shrinks by the difference. For example, a repeat at 20 with
        // Count 10 ends at 29; with lastRow 25 it loses 4 cells and ends at 25.
        var lastRow = searchRowRanges.Last().span.Start + searchRowRanges.Last().span.Count - 1;
        var lastRepeat = actKeTile.RepeatRowRanges.Last().Span.Start + actKeTile.RepeatRowRanges.Last().Span.Count - 1;
        if (lastRepeat > lastRow)
        {
            var removeStitchCount = lastRepeat - lastRow;
            span.Count -= (removeStitchCount);
            actKeTile.RepeatRowRanges.Last().Span = span;
        }

        // Each search range is handled on its own. destinationStart and sourceCount give the
        // needle span to fill with tiled repeats, while actualDestination and actualCount keep the
        // untrimmed span used to anchor the other repeats. A symbol other than the three below
        // leaves all of them at zero.
        foreach (var r in searchRowRanges)
        {
            var repeatInd = 0;
            var destinationStart = 0;
            var sourceCount = 0;
            var actualDestination = 0;
            var actualCount = 0;

            if (r.symbol == SymbolId.ktBindingOffRight)
            {
                // A right binding-off fills FromNeedle through ToNeedle inclusive, so FromNeedle
                // 10 and ToNeedle 19 give 10 cells.
                destinationStart = actRangeInfo.FromNeedle;
                sourceCount = (actRangeInfo.ToNeedle - actRangeInfo.FromNeedle + 1);
                // actualDestination and actualCount are taken before the routing yarn trim below,
                // so they keep the full span.
                actualDestination = destinationStart;
                actualCount = sourceCount;
                // Routing yarn cells are checked only if the tile has an open yarn row, and only
                // the first such row is used.
                var row = actKeTile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.ktBindingOffOpenYarn);
                if (row != null)
                {
                    var rowIndex = row.RowIndex;
                    var needleDataSymbolIdTmp = keRegionizedBindingOff.StateData.GetRowByIndex(rowIndex).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                    // Leading routing yarn cells of the range move the start right and shrink the
                    // count; trailing ones, in the loop below, shrink the count only. In the
                    // example above, two leading and one trailing routing yarn cell give
                    // destinationStart 12 and sourceCount 7.
                    for (var i = r.span.Start; i < r.span.Start + r.span.Count; i++)
                    {
                        if (needleDataSymbolIdTmp[i] != SymbolId.ktRoutingYarn)
                        {
                            break;
                        }
                        destinationStart++;
                        sourceCount--;
                    }

                    for (var i = r.span.Start + r.span.Count - 1; i >= r.span.Start; i--)
                    {
                        if (needleDataSymbolIdTmp[i] != SymbolId.ktRoutingYarn)
                        {
                            break;
                        }
                        sourceCount--;
                    }
                }
            }
            else if (r.symbol == SymbolId.ktBindingOffLeft)
            {
                // A left binding-off runs from the start of ceIf up to FromNeedle inclusive; with
                // ceIf.Start 0 and FromNeedle 10 that is 11 cells.
                destinationStart = ceIf.Start;
                sourceCount = ((actRangeInfo.FromNeedle - destinationStart) + 1);
                actualDestination = destinationStart;
                actualCount = sourceCount;
            }
            else if (r.symbol == SymbolId.ktBindingOffNibbedRight)
            {
                // A nibbed-right binding-off runs from the needle after ToNeedle to the last
                // needle of ceIf; with ceIf Start 0, Count 30 and ToNeedle 19 it covers needles 20
                // to 29, which is 10 cells.
                destinationStart = (actRangeInfo.ToNeedle + 1);
                sourceCount = ((ceIf.Start + ceIf.Count) - actRangeInfo.ToNeedle) - 1;
                actualDestination = destinationStart;
                actualCount = sourceCount;

            }


            // Only repeat row ranges that lie wholly inside the search range are taken, each as a
            // new trimmed copy, so this step does not change actKeTile.RepeatRowRanges.
            var listForrepeatRowRange = new List<RepeatRowRange>();
            foreach (var repeatRowRange in actKeTile.RepeatRowRanges)
            {
                if (repeatRowRange.Span.Start >= r.span.Start && ((repeatRowRange.Span.Start + repeatRowRange.Span.Count) <= (r.span.Start + r.span.Count)))
                {

                    var rowRangeS = new PhxSpan<int>();
                    rowRangeS = default;
                    var sourceSymbolId = pd.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                    rowRangeS.Start = repeatRowRange.Span.Start;
                    rowRangeS.Count = repeatRowRange.Span.Count;
                    // Leading and then trailing binding-off cells of the source row are cut from
                    // the copy. For example, a repeat at Start 5, Count 6 whose cells 5, 6 and 10
                    // are binding-off becomes Start 7, Count 3.
                    for (var i = repeatRowRange.Span.Start; i < repeatRowRange.Span.Start + repeatRowRange.Span.Count; i++)
                    {
                        if (sourceSymbolId[i] == SymbolId.ktBindingOff)
                        {
                            rowRangeS.Start++;
                            rowRangeS.Count--;
                        }
                        else
                        {
                            break;
                        }
                    }

                    for (var i = repeatRowRange.Span.Start + repeatRowRange.Span.Count - 1; i >= repeatRowRange.Span.Start; i--)
                    {
                        if (sourceSymbolId[i] == SymbolId.ktBindingOff)
                        {
                            rowRangeS.Count--;
                        }
                        else
                        {
                            break;
                        }
                    }
                    var newRepeatRowRange = new RepeatRowRange(rowRangeS, repeatRowRange.Symbol);
                    // Repeats left with no cells are dropped, which also keeps the divisions by
                    // Span.Count below from dividing by zero.
                    if (rowRangeS.Count > 0)
                    {
                        listForrepeatRowRange.Add(newRepeatRowRange);
                    }
                }
            }

            // Only the first knitting left or right repeat in the list is tiled, because both
            // branches end in break. repeatInd counts the entries before it, or all entries when
            // there is none, and the next loop uses it to tell entries left of the tiled repeat
            // from those right of it.
            foreach (var repeatRowRange in listForrepeatRowRange)
            {
                if (repeatRowRange.Symbol == SymbolId.ktKnittingLeftNibbed || repeatRowRange.Symbol == SymbolId.ktKnittingLeft)
                {
                    // The left kinds place whole repeats first, starting at destinationStart, and
                    // then the leading remainder cells of the repeat. sourceCount 11 with a repeat
                    // of 4 gives repeats 2 and remainder 3, so cells dest to dest+7 get two copies
                    // and dest+8 to dest+10 get the first three repeat cells.
                    var repeats = sourceCount / repeatRowRange.Span.Count;
                    var romainder = sourceCount % repeatRowRange.Span.Count;
                    if (repeats > 0)
                    {
                        Position<int> srcPosition = new(repeatRowRange.Span.Start, rowIndexKe);
                        Position<int> dstPosition = new(destinationStart, rowInPattern.RowIndex);
                        keInsert.InsertTo(keRegionizedBindingOff.StateData, State, srcPosition, dstPosition, repeatRowRange.Span.Count, repeats, needleDataKind);
                        // InsertTo copies all repeats in one call, but stitch lengths are carried
                        // over one repeat at a time, each offset by a further Span.Count.
                        for (var i = 0; i < repeats; i++)
                        {
                            sharedMethods.SetStitchLength(cishlencfr, cishlencrr, cdStitchLengthIndexFront, cdStitchLengthIndexRear, ref cdStitchLengthFront, ref cdStitchLengthRear, srcPosition.X, repeatRowRange.Span.Count,
                            dstPosition.X + (i * repeatRowRange.Span.Count), cishracrr, ref stitchlengthModified, ref stitchlengthRearModified, ref evaluateAll, ref evaluateAllRear);
                        }
                        // xRangeStart and xRangeEnd only ever widen, to the first and last written
                        // cell.
                        xRangeStart = Math.Min(xRangeStart, dstPosition.X);
                        xRangeEnd = Math.Max(xRangeEnd, (dstPosition.X) + (repeatRowRange.Span.Count * repeats) - 1);
                    }

                    // With no remainder the tile is already complete and the loop ends.
                    if (romainder <= 0)
                        break;
                    Position<int> srcPosition2 = new(repeatRowRange.Span.Start, rowIndexKe);
                    Position<int> dstPosition2 = new(destinationStart + (repeats * repeatRowRange.Span.Count), rowInPattern.RowIndex);
                    keInsert.InsertTo(keRegionizedBindingOff.StateData, State, srcPosition2, dstPosition2, romainder, 1, needleDataKind);
                    // The stitch lengths of the remainder are carried over only if both positions
                    // are non-negative; InsertTo above is called either way.
                    if (0 <= srcPosition2.X && 0 <= dstPosition2.X)
                    {
                        sharedMethods.SetStitchLength(cishlencfr, cishlencrr, cdStitchLengthIndexFront, cdStitchLengthIndexRear, ref cdStitchLengthFront, ref cdStitchLengthRear, srcPosition2.X, romainder,
                            dstPosition2.X, cishracrr, ref stitchlengthModified, ref stitchlengthRearModified, ref evaluateAll, ref evaluateAllRear);
                    }
                    xRangeStart = Math.Min(xRangeStart, dstPosition2.X);
                    xRangeEnd = Math.Max(xRangeEnd, dstPosition2.X + romainder - 1);
                    break;
                }
                else if (repeatRowRange.Symbol == SymbolId.ktKnittingRightNibbed || repeatRowRange.Symbol == SymbolId.ktKnittingRight)
                {
                    // The right kinds are mirrored: the remainder comes first at destinationStart
                    // and is taken from the end of the repeat, then whole repeats follow. With
                    // sourceCount 11 and a repeat of 4 at Start 0, cells 1 to 3 go to dest to
                    // dest+2, and two repeats fill dest+3 to dest+10.
                    var repeats = sourceCount / repeatRowRange.Span.Count;
                    var romainder = sourceCount % repeatRowRange.Span.Count;

                    if (romainder > 0)
                    {
                        Position<int> srcPosition = new(repeatRowRange.Span.Start + repeatRowRange.Span.Count - romainder, rowIndexKe);
                        Position<int> dstPosition = new(destinationStart, rowInPattern.RowIndex);
                        keInsert.InsertTo(keRegionizedBindingOff.StateData, State, srcPosition, dstPosition, romainder, 1, needleDataKind);
                        if (0 <= srcPosition.X && 0 <= dstPosition.X)
                        {
                            sharedMethods.SetStitchLength(cishlencfr, cishlencrr, cdStitchLengthIndexFront, cdStitchLengthIndexRear, ref cdStitchLengthFront, ref cdStitchLengthRear, srcPosition.X, romainder,
                                dstPosition.X, cishracrr, ref stitchlengthModified, ref stitchlengthRearModified, ref evaluateAll, ref evaluateAllRear);
                        }
                        xRangeStart = Math.Min(xRangeStart, dstPosition.X);
                        xRangeEnd = Math.Max(xRangeEnd, dstPosition.X + romainder - 1);
                    }
                    // With no whole repeat, only the remainder is written and the loop ends.
                    if (repeats <= 0)
                        break;
                    Position<int> srcPosition2 = new(repeatRowRange.Span.Start, rowIndexKe);
                    Position<int> dstPosition2 = new(destinationStart + romainder, rowInPattern.RowIndex);
                    keInsert.InsertTo(keRegionizedBindingOff.StateData, State, srcPosition2, dstPosition2, repeatRowRange.Span.Count, repeats, needleDataKind);
                    for (var i = 0; i < repeats; i++)
                    {
                        sharedMethods.SetStitchLength(cishlencfr, cishlencrr, cdStitchLengthIndexFront, cdStitchLengthIndexRear, ref cdStitchLengthFront, ref cdStitchLengthRear, srcPosition2.X, repeatRowRange.Span.Count,
                        dstPosition2.X + (i * repeatRowRange.Span.Count), cishracrr, ref stitchlengthModified, ref stitchlengthRearModified, ref evaluateAll, ref evaluateAllRear);
                    }
                    xRangeStart = Math.Min(xRangeStart, dstPosition2.X);
                    xRangeEnd = Math.Max(xRangeEnd, (dstPosition2.X) + (repeatRowRange.Span.Count * repeats) - 1);
                    break;
                }
                repeatInd++;
            }
            // Undefined, pattern end and routing yarn repeats are each copied once, no wider than
            // the needle range from FromNeedle to ToNeedle. Entries before the tiled repeat keep
            // their offset from the start of the search range, and entries after it keep their
            // offset from its end.
            var index = 0;
            foreach (var repeatRowRange in listForrepeatRowRange)
            {

                if (repeatRowRange.Symbol == SymbolId.Undefined || repeatRowRange.Symbol == SymbolId.ktPatternEnd || repeatRowRange.Symbol == SymbolId.ktRoutingYarn)
                {
                    if (index < repeatInd)
                    {
                        // For a left-side entry, its offset from r.span.Start is added to
                        // actualDestination, so an entry starting two cells into the range lands
                        // two cells after actualDestination.
                        var destStart = repeatRowRange.Span.Start - r.span.Start;
                        var sourceStart = Math.Min((actRangeInfo.ToNeedle - actRangeInfo.FromNeedle) + 1, repeatRowRange.Span.Count);
                        Position<int> srcPosition = new(repeatRowRange.Span.Start, rowIndexKe);
                        Position<int> dstPosition = new(actualDestination + destStart, rowInPattern.RowIndex);
                        keInsert.InsertTo(keRegionizedBindingOff.StateData, State, srcPosition, dstPosition, sourceStart, 1, needleDataKind);
                        if (0 <= srcPosition.X && 0 <= dstPosition.X)
                        {
                            sharedMethods.SetStitchLength(cishlencfr, cishlencrr, cdStitchLengthIndexFront, cdStitchLengthIndexRear, ref cdStitchLengthFront, ref cdStitchLengthRear, srcPosition.X, sourceStart,
                                dstPosition.X, cishracrr, ref stitchlengthModified, ref stitchlengthRearModified, ref evaluateAll, ref evaluateAllRear);
                        }
                        xRangeStart = Math.Min(xRangeStart, dstPosition.X);
                        xRangeEnd = Math.Max(xRangeEnd, dstPosition.X + sourceStart - 1);
                    }
                    else
                    {
                        // Here destStart is the gap between the entry's end and the range's end.
                        // With r.span Start 0, Count 20, an entry at 17 with Count 2 has a gap of
                        // 1; with actualDestination 10 and actualCount 10, it lands at 17 and 18,
                        // leaving one cell at 19 before the end.
                        var destStart = (r.span.Start + r.span.Count) - repeatRowRange.Span.Start - repeatRowRange.Span.Count;
                        var sourceStart = Math.Min((actRangeInfo.ToNeedle - actRangeInfo.FromNeedle) + 1, repeatRowRange.Span.Count);
                        Position<int> srcPosition = new(repeatRowRange.Span.Start, rowIndexKe);
                        Position<int> dstPosition = new(actualDestination + actualCount - sourceStart - destStart, rowInPattern.RowIndex);
                        keInsert.InsertTo(keRegionizedBindingOff.StateData, State, srcPosition, dstPosition, sourceStart, 1, needleDataKind);
                        if (0 <= srcPosition.X && 0 <= dstPosition.X)
                        {
                            sharedMethods.SetStitchLength(cishlencfr, cishlencrr, cdStitchLengthIndexFront, cdStitchLengthIndexRear, ref cdStitchLengthFront, ref cdStitchLengthRear, srcPosition.X, sourceStart,
                                dstPosition.X, cishracrr, ref stitchlengthModified, ref stitchlengthRearModified, ref evaluateAll, ref evaluateAllRear);
                        }
                        xRangeStart = Math.Min(xRangeStart, dstPosition.X);
                        xRangeEnd = Math.Max(xRangeEnd, (dstPosition.X) + sourceStart - 1);
                    }
                }
                index++;
            }
        }

        //evaluate all stitchlength
        if (!stitchLengthEvaluatedRowId.Contains(rowInPattern.RowId))
        {
            // Evaluating only once per row id means a pattern row reached again by a later call is
            // not evaluated again; the default stitch length arrays are passed in alongside the
            // local copies and flags.
            sharedMethods.EvaluateStitchLength(rowInPattern, cdStitchLengthFront, cdStitchLengthRear, stitchlengthModified, stitchlengthRearModified,
                defaultCdStitchLengthFront, defaultCdStitchLengthRear, evaluateAll, evaluateAllRear);
            stitchLengthEvaluatedRowId.Add(rowInPattern.RowId);
        }
    }
}
