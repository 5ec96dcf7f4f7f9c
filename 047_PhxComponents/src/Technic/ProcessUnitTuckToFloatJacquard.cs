/*
 * Breaks up long jacquard floats by placing single-needle actions at regular intervals, then
 * reports any stretch that still exceeds the configured binding distance. Start reads the
 * configured distance and computes needle allocation for the whole pattern. GetFloatRanges then
 * fills the shared spansWithFloat list with float spans per knit row. For each affected row, Start
 * stores that row's writable needle-action arrays and allocation buffers in fields, which
 * IsTuckAllowed and InsertTuck read and change as Start walks each span. CheckTuckDistance rescans
 * each span afterwards, and the remaining runs become one TFJ_TuckDistanceErrorMessage with search
 * addresses.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business;
using System;
using System.Diagnostics;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic;

public class ProcessUnitTuckToFloatJacquard : ProcessUnitTechnicBase
    ,IProcessUnitTuckToFloatJacquard
{
    private INeedleAllocationCalculator allocCalc;
    /// <summary>
    /// Configured float binding distance. After Start decrements it, it holds the zero-based value
    /// (configured value minus one), which GetFloatRanges and CheckTuckDistance compare against.
    /// </summary>
    private byte maxAllowedFloatBindingDistance;

    private static readonly TraceSwitch SwitchTrace =
        new("ProcessUnitTuckToFloatJacquard.TraceSwitch", "SwitchProcessUnitTuckToFloatJacquard trace switch");

    private IMcAttrib mcAttrib;
    /// <summary>
    /// Writable needle-action arrays of the row Start is currently processing; InsertTuck writes
    /// through them, so Start must set them for a row before calling InsertTuck on it.
    /// </summary>
    private INeedleDataNeedleActionFrontRw naActFrontRw;
    private INeedleDataNeedleActionRearRw naActRearRw;
    /// <summary>
    /// Allocation buffers of the current row, taken with TryGetInternalBuffer; IsTuckAllowed and
    /// InsertTuck only read them to shift the position and to pick the bed.
    /// </summary>
    private NeedleAllocationId[] needleAllocationFrontReadOnly;
    private NeedleAllocationId[] needleAllocationRearReadOnly;

    /// <summary>
    /// Float spans gathered by GetFloatRanges; Start groups them by row index.
    /// </summary>
    private readonly List<FloatSpanInfo> spansWithFloat = new();

    public override string UnitAbbreviation => EvidenceMessageKind.TFJ.ToString();

    public override void Start()
    {
        // Searches every row; the overload below narrows only the float search, because allocation
        // is always computed for all rows.
        Start(0, State.NrOfRows - 1);
    }

    public void Start(int fromRowIndex, int toRowIndex)
    {
        Trace.WriteLine("ProcessUnitTuckToFloatJacquard started...");

        var queryBuilder = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

        maxAllowedFloatBindingDistance = Configuration.FloatBindingDistance;
        // If value is zero - revert back to old behaviour.
        if (maxAllowedFloatBindingDistance == 0) return;

        allocCalc = DependencyInjectionFactory.GetInstance<INeedleAllocationCalculator>();
        mcAttrib = State.FindMachineData()?.Attrib;
        // Without machine attributes the bed count is unknown, so no actions are placed and no
        // message is raised.
        if (mcAttrib == null) return;

        // Computes allocation for rows 0 to NrOfRows-1 whatever range was requested, before the
        // per-row allocation buffers are fetched below; the second argument is true only for
        // machines with more than two needle beds.
        allocCalc.Calculate(State, (mcAttrib.NeedleBed.Count > 2),
            mcAttrib.NeedleBed.IsAdditionalBedDivisible, false, 0, State.NrOfRows - 1, false);

        // Make maxAllowedFloatBindingDistance a zero based index.
        maxAllowedFloatBindingDistance--;

        GetFloatRanges(fromRowIndex, toRowIndex);

        // Collecting row indices in a set means each row's buffers are fetched once, even when the
        // row has several spans.
        var affectedRows = new HashSet<int>();
        foreach (var floatSpanInfo in spansWithFloat)
        {
            affectedRows.Add(floatSpanInfo.row.RowIndex);
        }

        var tooLargeSpans = new List<FloatSpanInfo>();

        foreach (var rowIndex in affectedRows)
        {
            var floatSpanInfos = spansWithFloat.FindAll(e => e.row.RowIndex == rowIndex);

            var rowData = State.GetRowByIndex(rowIndex);

            // Fetch refs to NeedleActionFront and NeedleActionRear Row.
            naActFrontRw = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            naActRearRw = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            // Fetch refs to NeedleAllocFront and Rear.
            rowData.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront)
                .TryGetInternalBuffer(out needleAllocationFrontReadOnly);
            rowData.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear)
                .TryGetInternalBuffer(out needleAllocationRearReadOnly);

            var traceRow = rowData.VisualRowNumber is >= 180 and <= 180 && SwitchTrace.TraceInfo;

            // TFJ always works on zero based max float value
            var maxAllowedFloatSpanLength = maxAllowedFloatBindingDistance + 1;

            var canTuck = true;
            // A row with no previous row has nothing to check against, so the else branch below
            // places actions at fixed intervals without calling IsTuckAllowed.
            var prevRow = State.GetPreviousRow(rowData);

            foreach (var floatSpanInfo in floatSpanInfos)
            {
                var invalidContinuousTucks = 0;

                // Count greater than the zero-based maximum means spans at least as long as the
                // configured value, e.g. configuration 4 gives a maximum of 3 and handles spans of
                // 4 or more.
                if (floatSpanInfo.span.Count <= maxAllowedFloatBindingDistance) continue;

                var endPosition = floatSpanInfo.span.Start + floatSpanInfo.span.Count - 1;
                var remainder = (floatSpanInfo.span.Count % maxAllowedFloatSpanLength);
                // Centres the grid of actions in the span. Example: configuration 4 (interval 4),
                // span start 10, count 11: end 20, remainder 3, start 10 + (3+4)/2 = 13. Actions
                // at 13 and 17 leave the gaps 10–12, 14–16 and 18–20, three positions each.
                var startPosition = floatSpanInfo.span.Start + ((remainder + maxAllowedFloatSpanLength) / 2);

                for (var currentPosition = startPosition; currentPosition <= endPosition;)
                {
                    if (prevRow != null)
                    {
                        if (IsTuckAllowed(rowData, currentPosition, floatSpanInfo.pictureSide))
                        {
                            currentPosition = InsertTuck(rowData, currentPosition, floatSpanInfo.pictureSide);
                            // Advances from the position InsertTuck actually used, which on SJ can
                            // be one lower than requested.
                            currentPosition += maxAllowedFloatSpanLength;
                            if (invalidContinuousTucks > 0)
                                invalidContinuousTucks--;
                            // A success re-enables the backward search for the next refusal.
                            canTuck = true;
                        }
                        else
                        {
                            // After a refusal the walk first steps back one position at a time;
                            // invalidContinuousTucks counts the consecutive refusals.
                            if (canTuck && maxAllowedFloatSpanLength > 1)
                            {
                                currentPosition--;
                                var beforeSpanStart = currentPosition < floatSpanInfo.span.Start;
                                // The backward search stops when the refusals reach the interval
                                // or the position falls before the span start. Example: interval
                                // 4, span start 10, refusals at 13, 12, 11 and 10: the position
                                // reaches 9, so it becomes 9 + 3 + 1 = 13, and from there each
                                // refusal steps forward by one.
                                if (invalidContinuousTucks >= maxAllowedFloatSpanLength | beforeSpanStart)
                                {
                                    canTuck = false;
                                    currentPosition += (invalidContinuousTucks + 1);
                                    invalidContinuousTucks = 0;
                                }
                            }
                            else
                            {
                                // With the backward search disabled, or an interval of one, a
                                // refused position is skipped forwards.
                                currentPosition++;
                            }

                            invalidContinuousTucks++;
                        }
                    }
                    else
                    {
                        currentPosition = InsertTuck(rowData, currentPosition, floatSpanInfo.pictureSide);
                        currentPosition += maxAllowedFloatSpanLength;
                    }
                }

                // Rescans the span after placement. Runs that are still too long are kept with the
                // span's row and picture side for the error message.
                if (!CheckTuckDistance(rowData, floatSpanInfo.span, out var overloadedSpans))
                {
                    foreach (var span in overloadedSpans)
                    {
                        var info = new FloatSpanInfo
                        {
                            row = floatSpanInfo.row,
                            pictureSide = floatSpanInfo.pictureSide,
                            span = span
                        };
                        tooLargeSpans.Add(info);
                    }
                }
            }
        }

        if (tooLargeSpans.Any())
        {
            var addresses = new List<string>();
            var positions = new List<(uint? columnId, uint rowId, ControlDataKind? dataKind)>();
            var rows = new HashSet<uint>();

            foreach (var item in tooLargeSpans)
            {
                var startIndex = item.span.Start;
                var endIndex = item.span.Start + item.span.Count - 1;
                var startColId = State.Columns[startIndex].ColumnId;
                var endColId = State.Columns[endIndex].ColumnId;
                var rowId = item.row.RowId;

                // Only the first too-long span of each row adds a position entry (its start
                // column), while every span adds its own search rectangle address.
                if (!rows.Contains(rowId))
                {
                    rows.Add(rowId);
                    positions.Add((startColId, rowId, null));
                }

                var searchPos = queryBuilder.SearchRectangleById(startColId, rowId, endColId, rowId);
                addresses.Add(searchPos);
            }

            // A single message collects the spans of all rows.
            AddMessage(
                new TFJ_TuckDistanceErrorMessage(State, addresses, positions));
        }
    }

    /// <summary>
    /// Scans knit rows in the given range that use at least one key of the jacquard table. A run is
    /// a sequence of positions with a positive key where both beds carry a float-type action. A run
    /// ends at a non-float or keyless position and is split where the front or rear colour index
    /// changes. Runs at least as long as the zero-based maximum are kept, with the picture side of
    /// the table entry at the run start. Start calls this after the decrement.
    /// </summary>
    private void GetFloatRanges(int fromRowIndex, int toRowIndex)
    {
        var patternTable = PatternProject.TableJacquard;
        var jacKeys = patternTable.Select(key16 => key16.Key).ToList();

        var sb1 = "ColumnIndex: ";
        var sb2 = "  NetNeedle: ";
        var sb3 = " AllocFront: ";
        var sb4 = "  AllocRear: ";

        var relevantKnitRows = State.Rows.Where(e => e.RowIndex >= fromRowIndex && e.RowIndex <= toRowIndex && e.IsKnitRow);

        foreach (var rowData in relevantKnitRows)
        {
            rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)
                .TryGetInternalBuffer(out var nActFront);
            rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                .TryGetInternalBuffer(out var nActRear);
            rowData.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                .TryGetInternalBuffer(out var colIdxFront);
            rowData.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                .TryGetInternalBuffer(out var colIdxRear);

            var jKeys = rowData.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
            // Rows that use no key from the jacquard table are skipped entirely.
            if (jKeys.Occurrences.Any(jKey16 => jacKeys.Contains(jKey16.UnFlaggedKey)))
            {
                var floatIsActive = false;
                var lastColIdxFront = Key16.Empty;
                var lastColIdxRear = Key16.Empty;
                var startPos = 0;

                var traceRow = rowData.VisualRowNumber is >= 180 and <= 180;
                traceRow &= SwitchTrace.TraceInfo;
                if (traceRow)
                {
                    var allocFront = rowData.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
                    var allocRear = rowData.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);

                    var from = jKeys.IndexOf(j => j.Key != JKey16.Empty.Key);
                    var to = jKeys.LastIndexOf(j => j.Key != JKey16.Empty.Key);
                    for (int i = from; i < to + 1; i++)
                    {
                        sb1 += $"{i,3} ";
                        sb2 += jKeys[i].IsNetNeedle ? " X  " : " _  ";
                        sb3 += $"{(int)allocFront[i],3} ";
                        sb4 += $"{(int)allocRear[i],3} ";
                    }
                }

                for (var i = 0; i < jKeys.Length; i++)
                {
                    if (floatIsActive)
                    {
                        // Not in jacquard table any more or float has ended
                        if (jKeys[i].Key <= 0 || !IsFloat(nActFront[i], nActRear[i]))
                        {
                            // No more float -> now look at the float distance.
                            floatIsActive = false;
                            // The span covers startPos to i-1. With maximum 3, runs of length 3
                            // are stored here, but Start only changes spans with more than 3
                            // positions.
                            if (i - startPos >= maxAllowedFloatBindingDistance)
                            {
                                spansWithFloat.Add(
                                    new FloatSpanInfo
                                    {
                                        span = new PhxSpan<int>(startPos, i - startPos),
                                        row = rowData,
                                        pictureSide = patternTable[jKeys[startPos].UnFlaggedKey].PictureSide
                                    });
                            }
                        }
                        else if (lastColIdxFront.Key != colIdxFront[i].Key || lastColIdxRear.Key != colIdxRear[i].Key)
                        {
                            // Color has changed
                            if (i - startPos >= maxAllowedFloatBindingDistance)
                            {
                                spansWithFloat.Add(
                                    new FloatSpanInfo
                                    {
                                        span = new PhxSpan<int>(startPos, i - startPos),
                                        row = rowData,
                                        pictureSide = patternTable[jKeys[startPos].UnFlaggedKey].PictureSide
                                    });
                            }
                            // We have to keep the floats state and start a new float here.
                            lastColIdxFront = colIdxFront[i];
                            lastColIdxRear = colIdxRear[i];
                            startPos = i;
                        }
                    }
                    else
                    {
                        if (jKeys[i].Key > 0 && IsFloat(nActFront[i], nActRear[i]))
                        {
                            floatIsActive = true;
                            lastColIdxFront = colIdxFront[i];
                            lastColIdxRear = colIdxRear[i];
                            startPos = i;
                        }
                    }
                }

                // A float that runs to the end of the row is closed here, with a count up to the
                // last position.
                if (floatIsActive && jKeys.Length - startPos >= maxAllowedFloatBindingDistance)
                {
                    spansWithFloat.Add(
                        new FloatSpanInfo
                        {
                            span = new PhxSpan<int>(startPos, jKeys.Length - startPos),
                            row = rowData,
                            pictureSide = patternTable[jKeys[startPos].UnFlaggedKey].PictureSide
                        });
                }
            }
        }
    }

    /// <summary>
    /// True only when the front and the rear action are both one of the three KnitFloat values.
    /// </summary>
    private bool IsFloat(NeedleActionId naFront, NeedleActionId naRear)
    {
        switch (naFront)
        {
            case NeedleActionId.KnitFloatToRear:
            case NeedleActionId.KnitFloatToFront:
            case NeedleActionId.KnitFloatOnNeedle:
                switch (naRear)
                {
                    case NeedleActionId.KnitFloatToRear:
                    case NeedleActionId.KnitFloatToFront:
                    case NeedleActionId.KnitFloatOnNeedle:
                        return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// Picks the bed from the picture side. Front prefers the rear bed if its allocation is
    /// nonzero, otherwise the front bed; Back does the reverse. If neither bed is allocated,
    /// nothing is written. Returns the position used, which may have moved.
    /// </summary>
    private int InsertTuck(IRowData row, int pos, JacquardPictureSide pictureSide)
    {
        var traceRow = row.VisualRowNumber is >= 197 and <= 197;
        traceRow &= SwitchTrace.TraceInfo;

        // On SJ, an odd position that has no allocation on either bed moves to the even position
        // on its left. IsTuckAllowed applies the same rule, so both check the same needle.
        if (needleAllocationFrontReadOnly[pos] == 0 && needleAllocationRearReadOnly[pos] == NeedleAllocationId.Empty &&
            SinglePattern.KnittingTechnology == KnittingTechnology.SJ && (pos % 2 == 1))
        {
            pos--;
        }

        var insertFront = false;
        var insertRear = false;

        switch (pictureSide)
        {
            case JacquardPictureSide.Front:
            {
                if (needleAllocationRearReadOnly[pos] != 0)
                {
                    insertRear = true;
                }
                else if (needleAllocationFrontReadOnly[pos] != 0)
                {
                    insertFront = true;
                }

                break;
            }
            case JacquardPictureSide.Back:
            {
                if (needleAllocationFrontReadOnly[pos] != 0)
                {
                    insertFront = true;
                }
                else if (needleAllocationRearReadOnly[pos] != 0)
                {
                    insertRear = true;
                }

                break;
            }
        }

        if (naActFrontRw != null && naActRearRw != null && (insertRear || insertFront))
        {
            if (insertRear)
            {
                // The action is written only when the neighbouring needles on the same bed carry
                // neither Float nor HalfTuck. Otherwise nothing changes, but the position is still
                // returned, so Start advances anyway.
                if (naActRearRw[pos - 1] != NeedleActionId.Float &&
                    naActRearRw[pos - 1] != NeedleActionId.HalfTuck &&
                    naActRearRw[pos + 1] != NeedleActionId.Float &&
                    naActRearRw[pos + 1] != NeedleActionId.HalfTuck)
                {
                    // The chosen bed gets Float, which CheckTuckDistance counts as a binding
                    // point; the other bed gets KnitFloatToRear.
                    naActFrontRw[pos] = NeedleActionId.KnitFloatToRear;
                    naActRearRw[pos] = NeedleActionId.Float;

                    // Writes the changed arrays back into the row.
                    row.Set(NeedleDataKind.NeedleActionRear, naActRearRw);
                    row.Set(NeedleDataKind.NeedleActionFront, naActFrontRw);
                }
            }
            else if (insertFront)
            {
                if (naActFrontRw[pos - 1] != NeedleActionId.Float &&
                    naActFrontRw[pos - 1] != NeedleActionId.HalfTuck &&
                    naActFrontRw[pos + 1] != NeedleActionId.Float &&
                    naActFrontRw[pos + 1] != NeedleActionId.HalfTuck)
                {
                    naActFrontRw[pos] = NeedleActionId.Float;
                    naActRearRw[pos] = NeedleActionId.KnitFloatToRear;

                    row.Set(NeedleDataKind.NeedleActionFront, naActFrontRw);
                    row.Set(NeedleDataKind.NeedleActionRear, naActRearRw);
                }
            }
        }

        return pos;
    }

    /// <summary>
    /// Walks back through earlier rows at the same needle. If a Float on either bed comes first,
    /// the action is refused. If a full or half tuck action comes first, it is allowed. Reaching
    /// the first row also allows it.
    /// </summary>
    private bool IsTuckAllowed(IRowData row, int pos, JacquardPictureSide pictureSide)
    {
        if (needleAllocationFrontReadOnly[pos] == 0 && needleAllocationRearReadOnly[pos] == NeedleAllocationId.Empty &&
            SinglePattern.KnittingTechnology == KnittingTechnology.SJ && (pos % 2 == 1))
        {
            pos--;
        }

        var naFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
        var naRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
        while ((row = State.GetPreviousRow(row)) != null)
        {
            naFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            naRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            if (naFront[pos] == NeedleActionId.Float || naRear[pos] == NeedleActionId.Float)
            {
                return false;
            }

            if (naFront[pos] == NeedleActionId.FullTuckFront || naFront[pos] == NeedleActionId.ActiveFullTuckFront ||
                naFront[pos] == NeedleActionId.ActiveHalfTuckFront || naRear[pos] == NeedleActionId.FullTuckFront ||
                naRear[pos] == NeedleActionId.ActiveFullTuckFront || naRear[pos] == NeedleActionId.ActiveHalfTuckFront)
            {
                return true;
            }
        }

        return true;
    }

    /// <summary>
    /// Splits the span into runs of positions with no Float on either bed and reports each run
    /// longer than the zero-based maximum. With maximum 3, Float at 13 and 17 in span 10..20 leaves
    /// runs of 3, so nothing is reported; a run of 4 would be. Returns false when anything is
    /// reported.
    /// </summary>
    private bool CheckTuckDistance(IRowData row, PhxSpan<int> span, out IReadOnlyList<PhxSpan<int>> tooLargeSpans)
    {
        var naFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
        var naRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
        var tuckDistCounter = 0;
        var tuckDistCounterLimit = maxAllowedFloatBindingDistance;
        var result = new List<PhxSpan<int>>();
        var curStart = span.Start;
        for (int pos = span.Start; pos < span.Start + span.Count; pos++)
        {
            if (naFront.ElementAt(pos) == NeedleActionId.Float || naRear.ElementAt(pos) == NeedleActionId.Float)
            {
                if (tuckDistCounter > tuckDistCounterLimit)
                {
                    result.Add(new PhxSpan<int>(curStart, pos - curStart));
                }

                // A Float ends the run, so counting restarts at the next position.
                curStart = pos + 1;
                tuckDistCounter = 0;
            }
            else
            {
                tuckDistCounter++;
            }
        }

        // Catches a run that reaches the end of the span without a closing Float.
        if (tuckDistCounter > tuckDistCounterLimit)
        {
            result.Add(new PhxSpan<int>(curStart, span.Start + span.Count - curStart));
        }

        tooLargeSpans = result;
        if (tooLargeSpans.Any())
            return false;

        return true;
    }

    /// <summary>
    /// One float span, with the row it lies in and the jacquard picture side taken from the key at
    /// its start.
    /// </summary>
    private class FloatSpanInfo
    {
        public IRowData row;
        public PhxSpan<int> span;
        public JacquardPictureSide pictureSide;
    }
}
