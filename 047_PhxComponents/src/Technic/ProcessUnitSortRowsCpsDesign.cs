/*
 * Expands the bind-off areas and colour segments of CPS design rows into extra machine rows,
 * working one knit row at a time from the last row of the range to the first. For each row it
 * scans every needle once and collects runs of press-off needles, runs of needles owned by a
 * CpsForm module, and segments lying between two changes of non-zero colour key. Each needle of a
 * form run is turned into three new unattached rows, and the segments are copied into one extra
 * filler row and cleared in the source row. The source row is then cleared over the form runs, and
 * the new rows for all rows are inserted only after the scan. If any row had a form run, the
 * automatic transfer calculation is run from the lowest affected row to the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FSA = Phx.Components.Data.PatternData.State;
using KND = Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Technic
{
    using global::Phx.Components.Data;
    using global::Phx.Components.Infrastructure;
    using global::Phx.Components.Data.PatternData;
    using global::Phx.Components.Data.PatternData.KnittingElements;
    using global::Phx.Components.Data.PatternData.Tables;
    using NeedleActionId = global::Phx.Components.Data.PatternData.State.NeedleActionId;

    /// <summary>
    /// Process unit that rewrites a CPS pattern in place through the shared State; it does nothing
    /// for projects of any other kind.
    /// </summary>
    public class ProcessUnitSortRowsCpsDesign : ProcessUnitExpandedBase, IProcessUnitSortRowsCpsDesign
    {
        /// <summary>
        /// One run of consecutive needles in a row whose module is a CpsForm module; the flags pick
        /// which pass expands it and whether its last needle is cast off instead of bound off.
        /// </summary>
        private struct BindOffArea
        {
            /// <summary>
            /// Start needle and needle count of the run; every needle in it yields exactly three
            /// inserted rows.
            /// </summary>
            public PhxSpan<int> BindOffSpan;
            /// <summary>
            /// Set when the needle just after the run is a press-off needle but the run's start
            /// side does not qualify; such runs are expanded from their highest needle down with
            /// left set to false.
            /// </summary>
            public bool IsFromRightToLeft;
            /// <summary>
            /// Set only when both sides of the run border press-off needles, the row start counting
            /// as one side; the last needle then goes through CastOffNeedle.
            /// </summary>
            public bool PressOff;
        }

        /// <summary>
        /// The Unit Abbreviation
        /// </summary>
        public override string UnitAbbreviation => EvidenceMessageKind.SortRecomputeRows.ToString();

        /// <summary>
        /// Start the process unit 
        /// </summary>
        public override void Start()
        {
            // Covers every row of the pattern, from index 0 to the last row.
            this.Start(0, State.NrOfRows - 1);
        }

        /// <summary>
        /// Start the process unit 
        /// </summary>
        /// <param name="fromRowIndex">row to start</param>
        /// <param name="toRowIndex">last row</param>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            // Only CPS projects are processed; any other kind returns before anything is read or
            // changed.
            if (this.State.SinglePattern.PatternProject.ProjectKind != PatternProject.PatternProjectKind.Cps)
            {
                return;
            }

            System.Diagnostics.Trace.WriteLine("ProcessUnitSortRowsCpsDesign started...");
            // Collects, per source row index, the rows to insert; insertion waits until the scan
            // ends, so the indexes recorded during the scan refer to the unchanged row order.
            List<(int, FSA.IRowData[])> bindOffRowsPerRowIndex = new List<(int, FSA.IRowData[])>();

            // Lookup indexed by module key, true for every key belonging to a CpsForm module; all
            // other keys stay false.
            var formNeedles = new bool[UInt16.MaxValue];

            foreach (KND.IModuleRegionHost handler in this.State.SinglePattern.PatternProject.ModuleCollection.ModuleRegionHosts)
            {
                if (handler.Module.ModuleType == ModuleTypes.CpsForm)
                {
                    var range = handler.Module.Key.Key;
                    formNeedles[range] = true;
                }
            }

            bool performAutoTransfer = false;
            var nrOfNeedles = State.NrOfNeedles;
            // Rows are walked from the highest index down, so the list above ends up ordered from
            // highest to lowest row index, and the insertions follow that order.
            for (int rowIndex = toRowIndex; rowIndex >= fromRowIndex; rowIndex--)
            {
                var row = this.State.GetRowByIndex(rowIndex);
                // Rows that are not knit rows get no extra rows and keep their content.
                if (row.IsKnitRow)
                {
                    // The front colour, front action and form module buffers are read per needle;
                    // the colours are also the source for the colours of the bind-off rows.
                    row.GetOrDefault<FSA.INeedleDataColorIndexFront>(FSA.NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] colors);
                    row.GetOrDefault<FSA.INeedleDataNeedleActionFront>(FSA.NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] actions);
                    row.GetOrDefault<FSA.INeedleDataFormModuleKey>(FSA.NeedleDataKind.FormModuleKey).TryGetInternalBuffer(out var modules);
                    // lastFormKey holds the key of the previous needle, 0 for form needles;
                    // firstNeedle is the start of an open segment, with 0 meaning none, which is
                    // enough because a change between two non-zero keys cannot happen at needle 0
                    // while lastFormKey starts at 0.
                    UInt16 lastFormKey = 0;
                    int firstNeedle = 0;

                    // pressOffInCompleteForm collects the segments moved to the filler row; the
                    // two edge lists collect needles next to a change between two non-zero keys.
                    List<PhxSpan<int>> pressOffInCompleteForm = new List<PhxSpan<int>>();
                    List<int> indexFormOnRightEdge = new List<int>();
                    List<int> indexFormOnLeftEdge = new List<int>();

                    // Start of the current press-off run, -1 when no run is open.
                    int currentPressOffStart = -1;
                    int currentPressOffCount = 0;
                    List<PhxSpan<int>> pressOffBreakSpans = new List<PhxSpan<int>>();

                    // Start of the current form-module run, -1 when no run is open.
                    int currentBindOffStart = -1;
                    int currentBindOffCount = 0;
                    List<BindOffArea> bindOffs = new List<BindOffArea>();

                    // Odd visual row numbers count as front rows; this flips which edge list a
                    // change goes to and the direction of the inward search done later.
                    var isFrontRow = row.VisualRowNumber % 2 == 1;

                    for (int needleIndex = 0; needleIndex < nrOfNeedles; needleIndex++)
                    {
                        // Needles of a form module get key 0, so a form run always ends a colour
                        // segment and is never part of one.
                        UInt16 currentFormKey = formNeedles[modules[needleIndex].Key] ? (UInt16)0 : colors[needleIndex].GetColorKeyMainNumber();
                        // Consecutive press-off needles are merged into one span; the span is
                        // stored as soon as a needle without press-off follows it.
                        if (actions[needleIndex] == NeedleActionId.PressOff)
                        {
                            if (currentPressOffStart >= 0)
                            {
                                currentPressOffCount++;
                            }
                            else
                            {
                                currentPressOffCount = 1;
                                currentPressOffStart = needleIndex;
                            }
                        }
                        else
                        {
                            if (currentPressOffStart >= 0)
                            {
                                pressOffBreakSpans.Add(new PhxSpan<int>(currentPressOffStart, currentPressOffCount));
                                currentPressOffStart = -1;
                                currentPressOffCount = 0;
                            }
                        }

                        // Consecutive form-module needles are merged into one run; the run is
                        // classified when the first non-form needle after it is reached.
                        if (formNeedles[modules[needleIndex].Key])
                        {
                            if (currentBindOffStart >= 0)
                            {
                                currentBindOffCount++;
                            }
                            else
                            {
                                currentBindOffStart = needleIndex;
                                currentBindOffCount = 1;
                            }
                        }
                        else
                        {
                            if (currentBindOffStart >= 0)
                            {
                                // Example: a form run over needles 4 to 6 closed at needle 7. If
                                // needle 3 and needle 7 are both press-off, the area is a
                                // press-off area; if only needle 7 is, it is expanded right to
                                // left; in every other case, including only needle 3 being
                                // press-off, it is bound off left to right.
                                var isNearRightEnd = currentBindOffStart == 0 || actions[currentBindOffStart - 1] == NeedleActionId.PressOff;
                                var isNearLeftEnd = actions[needleIndex] == NeedleActionId.PressOff;

                                if (isNearRightEnd && isNearLeftEnd)
                                {
                                    bindOffs.Add(new BindOffArea()
                                    {
                                        BindOffSpan = new PhxSpan<int>(currentBindOffStart, currentBindOffCount),
                                        IsFromRightToLeft = false,
                                        PressOff = true
                                    });
                                }
                                else
                                {
                                    bindOffs.Add(new BindOffArea()
                                    {
                                        BindOffSpan = new PhxSpan<int>(currentBindOffStart, currentBindOffCount),
                                        IsFromRightToLeft = isNearLeftEnd,
                                        PressOff = false
                                    });
                                }

                                // The run is closed so the next form needle opens a new one.
                                currentBindOffStart = -1;
                                currentBindOffCount = 0;
                            }
                        }

                        // Example: keys 5,5,5,7,7,7,5,5,5 then a form needle. At needle 3 (5 to 7)
                        // a segment opens at 3 and needle 2 (front row) or 3 (back row) is
                        // recorded; at needle 6 (7 to 5) the segment 3 to 5 is stored with count 3
                        // and needle 5 (front) or 6 (back) is recorded; at needle 9 the key drops
                        // to 0.
                        if (currentFormKey != lastFormKey)
                        {
                            // Both sides of the change carry a colour, so the needle next to the
                            // change is recorded as an edge; whether a segment is open decides
                            // which list takes it.
                            if (lastFormKey > 0 && currentFormKey > 0)
                            {
                                //complete form

                                if (isFrontRow)
                                {
                                    if (firstNeedle > 0)
                                    {
                                        indexFormOnRightEdge.Add(needleIndex - 1);
                                    }
                                    else
                                    {
                                        indexFormOnLeftEdge.Add(needleIndex - 1);
                                    }
                                }
                                else
                                {
                                    if (firstNeedle > 0)
                                    {
                                        indexFormOnLeftEdge.Add(needleIndex);
                                    }
                                    else
                                    {
                                        indexFormOnRightEdge.Add(needleIndex);
                                    }
                                }
                            }

                            // An open segment ends at the needle before the change, so its count
                            // is needleIndex minus its start.
                            if (firstNeedle > 0)
                            {
                                pressOffInCompleteForm.Add(new PhxSpan<int>(firstNeedle, needleIndex - firstNeedle));
                                firstNeedle = 0;
                            }
                            else
                            {
                                // A change between two non-zero keys with no open segment opens
                                // one starting at this needle.
                                if (lastFormKey > 0 && currentFormKey > 0)
                                {
                                    //incomplete form
                                    firstNeedle = needleIndex;
                                    lastFormKey = currentFormKey;
                                    continue;
                                }
                                else if (currentFormKey == 0)
                                {
                                    // Dropping to key 0 only updates the tracked key and never
                                    // opens a segment.
                                    lastFormKey = currentFormKey;
                                    continue;
                                }
                            }

                            // Reached after closing a segment or on a change from 0 to a non-zero
                            // key, which only starts tracking that key.
                            lastFormKey = currentFormKey;
                        }
                    }

                    // A segment still open at the row end runs to the last needle.
                    if (firstNeedle > 0)
                    {
                        pressOffInCompleteForm.Add(new PhxSpan<int>(firstNeedle, nrOfNeedles - firstNeedle));
                    }

                    // A press-off run reaching the last needle is stored here, since no later
                    // needle closes it.
                    if (currentPressOffStart >= 0)
                    {
                        pressOffBreakSpans.Add(new PhxSpan<int>(currentPressOffStart, currentPressOffCount));
                    }

                    // A form run reaching the last needle has no needle after it: it becomes a
                    // press-off area when its start is needle 0 or follows a press-off needle, and
                    // a right-to-left area otherwise.
                    if (currentBindOffStart >= 0)
                    {
                        if (currentBindOffStart == 0 || actions[currentBindOffStart - 1] == NeedleActionId.PressOff)
                        {
                            bindOffs.Add(new BindOffArea()
                            {
                                BindOffSpan = new PhxSpan<int>(currentBindOffStart, currentBindOffCount),
                                IsFromRightToLeft = false,
                                PressOff = true
                            });
                        }
                        else
                        {
                            bindOffs.Add(new BindOffArea()
                            {
                                BindOffSpan = new PhxSpan<int>(currentBindOffStart, currentBindOffCount),
                                IsFromRightToLeft = true,
                                PressOff = false
                            });
                        }
                    }

                    // A single row with a form run is enough to run the automatic transfer
                    // calculation at the end.
                    if (bindOffs.Any())
                    {
                        performAutoTransfer = true;
                    }

                    // Slot 0 is kept for the filler row when there are segments; bind-off rows
                    // start after it.
                    int fillerRowsCount = pressOffInCompleteForm.Any() ? 1 : 0;
                    // Example: areas of 3 and 2 needles plus a filler row give 5 * 3 + 1 = 16
                    // slots; every needle yields exactly three rows through BindOffNeedle or
                    // CastOffNeedle, so the slots are filled exactly.
                    FSA.IRowData[] filledRows = new FSA.IRowData[bindOffs.Sum(a => a.BindOffSpan.Count) * 3 + fillerRowsCount];
                    int currentRowIndex = fillerRowsCount;

                    // Left-to-right areas are expanded first, in the order they were found, each
                    // from its lowest needle up.
                    foreach (var bindOff in bindOffs.Where(a => !a.IsFromRightToLeft))
                    {
                        // One past the last needle of the area; for a press-off area it is moved
                        // back one, so the last needle is cast off instead of bound off.
                        var lastNeedle = bindOff.BindOffSpan.Start + bindOff.BindOffSpan.Count;
                        if (bindOff.PressOff)
                        {
                            lastNeedle--;
                        }

                        for (int needle = bindOff.BindOffSpan.Start; needle < lastNeedle; needle++)
                        {
                            // Each call writes three rows starting at currentRowIndex and returns
                            // the next free slot, which chains the calls.
                            currentRowIndex = this.BindOffNeedle(pressOffBreakSpans, true, needle, colors, filledRows, currentRowIndex, row);
                        }

                        if (bindOff.PressOff)
                        {
                            // lastNeedle now points at the area's last needle, which gets the
                            // three cast-off rows.
                            currentRowIndex = this.CastOffNeedle(pressOffBreakSpans, lastNeedle, filledRows, currentRowIndex, row);
                        }
                    }
                    // Right-to-left areas follow, highest start first, each walked from its last
                    // needle down to its start.
                    foreach (var bindOff in bindOffs.Where(a => a.IsFromRightToLeft).OrderByDescending(a=>a.BindOffSpan.Start))
                    {
                        for (int needle = bindOff.BindOffSpan.Start + bindOff.BindOffSpan.Count-1; needle >= bindOff.BindOffSpan.Start; needle--)
                        {
                            currentRowIndex = this.BindOffNeedle(pressOffBreakSpans, false, needle, colors, filledRows, currentRowIndex, row);
                        }
                    }

                    // The filler row takes the segments between colour changes out of the source
                    // row and carries the right-edge transfers.
                    if (pressOffInCompleteForm.Any())
                    {
                        // The filler row gets the source row's control data and a clone of its
                        // data flags, so it starts out with the same settings.
                        var row82 = this.State.CreateUnattachedRow(true);
                        row.CopyControlDataTo(row82);
                        row82.Set(FSA.NeedleDataKind.DataFlag, row.GetOrDefault<FSA.INeedleDataBase>(FSA.NeedleDataKind.DataFlag).PhxClone());

                        var color = row.GetOrDefault<FSA.INeedleDataColorIndexFront>(FSA.NeedleDataKind.ColorIndexFront).GetWriteable();
                        var colorBack = row.GetOrDefault<FSA.INeedleDataColorIndexRear>(FSA.NeedleDataKind.ColorIndex).GetWriteable();
                        foreach (var pressOffSpan in pressOffInCompleteForm)
                        {
                            // All needle data the source row uses is copied into the filler row at
                            // the same needle positions.
                            row.CopyNeedles(pressOffSpan.Start, pressOffSpan.Start, pressOffSpan.Count, row.UsedNeedleData, FSA.ConsiderRacking.None, row82);

                            // Every used kind is cleared except allocations and colours;
                            // allocations are still read by the edge handling below, and colours
                            // are zeroed in the writeable copies that are written back later.
                            var dataToClear = row.UsedNeedleData.ToList();
                            dataToClear.Remove(FSA.NeedleDataKind.NeedleAllocationFront);
                            dataToClear.Remove(FSA.NeedleDataKind.NeedleAllocationRear);
                            dataToClear.Remove(FSA.NeedleDataKind.ColorIndexFront);
                            dataToClear.Remove(FSA.NeedleDataKind.ColorIndex);
                            row.ClearNeedles(pressOffSpan.Start, pressOffSpan.Count, false, dataToClear.ToArray());

                            // The segment is zeroed in both colour copies, which are written back
                            // to the row after the edge handling.
                            for (int needleIndex = pressOffSpan.Start; needleIndex < pressOffSpan.Start + pressOffSpan.Count; needleIndex++)
                            {
                                color[needleIndex] = default(Key16);
                                colorBack[needleIndex] = default(Key16);
                            }
                        }

                        // Left-edge needles are handled in the source row itself.
                        if (indexFormOnLeftEdge.Any())
                        {
                            row.GetOrDefault<FSA.INeedleDataNeedleAllocationFront>(FSA.NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out FSA.NeedleAllocationId[] allocationFront);
                            row.GetOrDefault<FSA.INeedleDataNeedleAllocationRear>(FSA.NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out FSA.NeedleAllocationId[] allocationBack);
                            var movingActionFront = row.GetOrDefault<FSA.INeedleDataNeedleActionFront>(FSA.NeedleDataKind.NeedleActionFront).GetWriteable();
                            var movingActionBack = row.GetOrDefault<FSA.INeedleDataNeedleActionRear>(FSA.NeedleDataKind.NeedleActionRear).GetWriteable();
                            var extraYarnFlags = row.GetOrDefault<FSA.INeedleDataExpandFlag>(FSA.NeedleDataKind.ExtraYarnFlag).GetWriteable();
                            var formFlags = row.GetOrDefault<FSA.INeedleDataFormFlags>(FSA.NeedleDataKind.DataFlag).GetWriteable();
                            foreach (var needleIndex in indexFormOnLeftEdge)
                            {
                                // The edge needle's colour is read from the buffer taken at the
                                // start of the row.
                                var colorKey = colors[needleIndex];
                                int innerPressOffNeedle = 0;
                                int lastNeedleWithClear = -1;
                                // Looks at most two needles inward, rightward on front rows and
                                // leftward on back rows, and stops at the first needle allocated
                                // on either bed.
                                for (int off = 1; off < 3; off++)
                                {
                                    var innerNeedleIndex = isFrontRow ? needleIndex + off : needleIndex - off;
                                    // Stops at either end of the needle range.
                                    if (innerNeedleIndex < 0 || innerNeedleIndex == nrOfNeedles)
                                    {
                                        break;
                                    }

                                    // A front allocation gets a transfer to the rear with a knit
                                    // on the rear bed, both beds taking the edge colour and the
                                    // AutoTransfer flag.
                                    if (allocationFront[innerNeedleIndex] != 0)
                                    {
                                        movingActionFront[innerNeedleIndex] = NeedleActionId.TransferToCompletedRear;
                                        movingActionBack[innerNeedleIndex] = NeedleActionId.KnitToFull;
                                        color[innerNeedleIndex] = colorKey;
                                        colorBack[innerNeedleIndex] = colorKey;

                                        extraYarnFlags[innerNeedleIndex] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[innerNeedleIndex]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                                        lastNeedleWithClear = innerNeedleIndex;
                                        // If the first needle inward was empty, that skipped
                                        // needle also gets the picker transfer action on both
                                        // beds, the edge colour and the AutoTransfer flag.
                                        if (innerPressOffNeedle > 0)
                                        {
                                            movingActionFront[innerPressOffNeedle] = NeedleActionId.TransferPickerToSampleRearRackingModeJackKnit;
                                            movingActionBack[innerPressOffNeedle] = NeedleActionId.TransferPickerToSampleRearRackingModeJackKnit;
                                            color[innerPressOffNeedle] = colorKey;
                                            colorBack[innerPressOffNeedle] = colorKey;

                                            extraYarnFlags[innerPressOffNeedle] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[innerPressOffNeedle]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                                        }

                                        break;
                                    }
                                    else if (allocationBack[innerNeedleIndex] != 0)
                                    {
                                        // Same handling as above with the beds swapped for a rear
                                        // allocation.
                                        movingActionBack[innerNeedleIndex] = NeedleActionId.TransferToCompletedRear;
                                        movingActionFront[innerNeedleIndex] = NeedleActionId.KnitToFull;
                                        color[innerNeedleIndex] = colorKey;
                                        colorBack[innerNeedleIndex] = colorKey;

                                        extraYarnFlags[innerNeedleIndex] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[innerNeedleIndex]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                                        lastNeedleWithClear = innerNeedleIndex;
                                        if (innerPressOffNeedle > 0)
                                        {
                                            movingActionBack[innerPressOffNeedle] = NeedleActionId.TransferPickerToSampleRearRackingModeJackKnit;
                                            movingActionFront[innerPressOffNeedle] = NeedleActionId.TransferPickerToSampleRearRackingModeJackKnit;
                                            color[innerPressOffNeedle] = colorKey;
                                            colorBack[innerPressOffNeedle] = colorKey;

                                            extraYarnFlags[innerPressOffNeedle] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[innerPressOffNeedle]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                                        }

                                        break;
                                    }

                                    // No allocation here, so this needle is remembered as the
                                    // skipped one and the search moves one further.
                                    innerPressOffNeedle = innerNeedleIndex;
                                }
                                // When the next needle inward after the handled one has the same
                                // colour key, bit 1 of the form flags is set on the lower-indexed
                                // needle of that pair: the handled needle on front rows, the next
                                // one on back rows.
                                if (lastNeedleWithClear >= 0)
                                {
                                    var nextIndex = isFrontRow ? lastNeedleWithClear + 1 : lastNeedleWithClear - 1;
                                    if (nextIndex >= 0 && nextIndex != nrOfNeedles && color[nextIndex].Key == colorKey.Key)
                                    {
                                        if(isFrontRow)
                                        {
                                            formFlags[lastNeedleWithClear] = (FormFlags)((int)formFlags[lastNeedleWithClear] | 1);

                                        }
                                        else
                                        {
                                            formFlags[nextIndex] = (FormFlags)((int)formFlags[nextIndex] | 1);
                                        }
                                    }
                                }

                            }

                            // The changed flags and actions are written back to the source row.
                            row.Set(FSA.NeedleDataKind.ExtraYarnFlag, extraYarnFlags);
                            row.Set(FSA.NeedleDataKind.DataFlag, formFlags);
                            row.Set(FSA.NeedleDataKind.NeedleActionFront, movingActionFront);
                            row.Set(FSA.NeedleDataKind.NeedleActionRear, movingActionBack);

                        }

                        // The colour copies, zeroed over the segments and set around left edges,
                        // are written back to the source row.
                        row.Set(FSA.NeedleDataKind.ColorIndexFront, color);
                        row.Set(FSA.NeedleDataKind.ColorIndex, colorBack);

                        // The filler row's actions are taken here because the press-off spans
                        // below are written into them whether or not right edges exist.
                        var extraFillerRowMovingActionFront = row82.GetOrDefault<FSA.INeedleDataNeedleActionFront>(FSA.NeedleDataKind.NeedleActionFront).GetWriteable();
                        var extraFillerRowMovingActionBack = row82.GetOrDefault<FSA.INeedleDataNeedleActionRear>(FSA.NeedleDataKind.NeedleActionRear).GetWriteable();
                        // Right-edge needles are handled in the filler row with the same inward
                        // search as the left edges.
                        if (indexFormOnRightEdge.Any())
                        {
                            var color82 = row82.GetOrDefault<FSA.INeedleDataColorIndexFront>(FSA.NeedleDataKind.ColorIndexFront).GetWriteable();
                            var colorBack82 = row82.GetOrDefault<FSA.INeedleDataColorIndexRear>(FSA.NeedleDataKind.ColorIndex).GetWriteable();
                            var formFlags = row82.GetOrDefault<FSA.INeedleDataFormFlags>(FSA.NeedleDataKind.DataFlag).GetWriteable();
                            var extraYarnFlags = row82.GetOrDefault<FSA.INeedleDataExpandFlag>(FSA.NeedleDataKind.ExtraYarnFlag).GetWriteable();
                            // Allocations are read from the source row; they were kept out of the
                            // clearing above, so they still describe the original needles.
                            row.GetOrDefault<FSA.INeedleDataNeedleAllocationFront>(FSA.NeedleDataKind.NeedleAllocationFront).TryGetInternalBuffer(out FSA.NeedleAllocationId[] allocationFront);
                            row.GetOrDefault<FSA.INeedleDataNeedleAllocationRear>(FSA.NeedleDataKind.NeedleAllocationRear).TryGetInternalBuffer(out FSA.NeedleAllocationId[] allocationBack);
                            foreach (var needleIndex in indexFormOnRightEdge)
                            {
                                // The edge colour is read from the filler row's copy, which holds
                                // the colours of the copied segments.
                                var colorKey = color82[needleIndex];
                                int innerPressOffNeedle = 0;
                                int lastNeedleWithClear = -1;
                                for (int off = 1; off < 3; off++)
                                {
                                    var innerNeedleIndex = isFrontRow ? needleIndex + off : needleIndex - off;
                                    if (innerNeedleIndex < 0 || innerNeedleIndex == nrOfNeedles)
                                    {
                                        break;
                                    }

                                    if (allocationFront[innerNeedleIndex] != 0)
                                    {
                                        extraFillerRowMovingActionFront[innerNeedleIndex] = NeedleActionId.TransferToCompletedRear;
                                        extraFillerRowMovingActionBack[innerNeedleIndex] = NeedleActionId.KnitToFull;
                                        color82[innerNeedleIndex] = colorKey;
                                        colorBack82[innerNeedleIndex] = colorKey;

                                        extraYarnFlags[innerNeedleIndex] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[innerNeedleIndex]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                                        lastNeedleWithClear = innerNeedleIndex;
                                        if (innerPressOffNeedle > 0)
                                        {
                                            extraFillerRowMovingActionFront[innerPressOffNeedle] = NeedleActionId.TransferPickerToSampleRearRackingModeJackKnit;
                                            extraFillerRowMovingActionBack[innerPressOffNeedle] = NeedleActionId.TransferPickerToSampleRearRackingModeJackKnit;
                                            color82[innerPressOffNeedle] = colorKey;
                                            colorBack82[innerPressOffNeedle] = colorKey;

                                            extraYarnFlags[innerPressOffNeedle] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[innerPressOffNeedle]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                                        }

                                        break;
                                    }
                                    else if (allocationBack[innerNeedleIndex] != 0)
                                    {
                                        extraFillerRowMovingActionBack[innerNeedleIndex] = NeedleActionId.TransferToCompletedRear;
                                        extraFillerRowMovingActionFront[innerNeedleIndex] = NeedleActionId.KnitToFull;
                                        color82[innerNeedleIndex] = colorKey;
                                        colorBack82[innerNeedleIndex] = colorKey;

                                        extraYarnFlags[innerNeedleIndex] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[innerNeedleIndex]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                                        lastNeedleWithClear = innerNeedleIndex;
                                        if (innerPressOffNeedle > 0)
                                        {
                                            extraFillerRowMovingActionBack[innerPressOffNeedle] = NeedleActionId.TransferPickerToSampleRearRackingModeJackKnit;
                                            extraFillerRowMovingActionFront[innerPressOffNeedle] = NeedleActionId.TransferPickerToSampleRearRackingModeJackKnit;
                                            color82[innerPressOffNeedle] = colorKey;
                                            colorBack82[innerPressOffNeedle] = colorKey;

                                            extraYarnFlags[innerPressOffNeedle] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[innerPressOffNeedle]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                                        }

                                        break;
                                    }

                                    innerPressOffNeedle = innerNeedleIndex;
                                }
                                if (lastNeedleWithClear >= 0)
                                {
                                    var nextIndex = isFrontRow ? lastNeedleWithClear + 1 : lastNeedleWithClear - 1;
                                    if (nextIndex >= 0 && nextIndex != nrOfNeedles && color82[nextIndex].Key == colorKey.Key)
                                    {
                                        if (isFrontRow)
                                        {
                                            formFlags[lastNeedleWithClear] = (FormFlags)((int)formFlags[lastNeedleWithClear] | 1);
                                        }
                                        else
                                        {
                                            formFlags[nextIndex] = (FormFlags)((int)formFlags[nextIndex] | 1);

                                        }
                                    }
                                }

                            }

                            row82.Set(FSA.NeedleDataKind.ColorIndexFront, color82);
                            row82.Set(FSA.NeedleDataKind.ColorIndex, colorBack82);
                            row82.Set(FSA.NeedleDataKind.ExtraYarnFlag, extraYarnFlags);
                            row82.Set(FSA.NeedleDataKind.DataFlag, formFlags);
                        }

                        // The source row's press-off spans are written into the filler row last,
                        // so they overwrite any edge action set inside them.
                        foreach (var pressOffSpan in pressOffBreakSpans)
                        {
                            extraFillerRowMovingActionFront.Fill(pressOffSpan.Start, pressOffSpan.Count, NeedleActionId.PressOff);
                            extraFillerRowMovingActionBack.Fill(pressOffSpan.Start, pressOffSpan.Count, NeedleActionId.PressOff);
                        }

                        row82.Set(FSA.NeedleDataKind.NeedleActionFront, extraFillerRowMovingActionFront);
                        row82.Set(FSA.NeedleDataKind.NeedleActionRear, extraFillerRowMovingActionBack);
                        // The filler row always takes slot 0, ahead of all bind-off rows.
                        filledRows[0] = row82;
                    }

                    // Used for the form runs: every used kind except the allocations is cleared,
                    // colours included.
                    var dataToClear2 = row.UsedNeedleData.ToList();
                    dataToClear2.Remove(FSA.NeedleDataKind.NeedleAllocationFront);
                    dataToClear2.Remove(FSA.NeedleDataKind.NeedleAllocationRear);


                    if (bindOffs.Any())
                    {
                        var color = row.GetOrDefault<FSA.INeedleDataColorIndexFront>(FSA.NeedleDataKind.ColorIndexFront).GetWriteable();
                        var colorBack = row.GetOrDefault<FSA.INeedleDataColorIndexRear>(FSA.NeedleDataKind.ColorIndex).GetWriteable();

                        foreach (var bindOff in bindOffs)
                        {
                            // Every form run is cleared in the source row, since its needles are
                            // now handled by the inserted rows.
                            row.ClearNeedles(bindOff.BindOffSpan.Start, bindOff.BindOffSpan.Count, false, dataToClear2.ToArray());

                            // The span is also zeroed in the colour copies taken above, so writing
                            // them back keeps the cleared needles without colour.
                            for (int needleIndex = bindOff.BindOffSpan.Start; needleIndex < bindOff.BindOffSpan.Start + bindOff.BindOffSpan.Count; needleIndex++)
                            {
                                color[needleIndex] = default(Key16);
                                colorBack[needleIndex] = default(Key16);
                            }
                        }

                        row.Set(FSA.NeedleDataKind.ColorIndexFront, color);
                        row.Set(FSA.NeedleDataKind.ColorIndex, colorBack);

                    }
                    // Rows with no form run and no segment produce an empty array and are not
                    // recorded.
                    if (filledRows.Length > 0)
                    {
                        bindOffRowsPerRowIndex.Add((row.RowIndex, filledRows));
                    }

                }
            }

            // Insertions follow the recorded order, from the highest source row index to the
            // lowest.
            foreach (var x in bindOffRowsPerRowIndex)
            {
                this.State.InsertRows(x.Item1, x.Item2, true);
            }

            if (performAutoTransfer)
            {
                // performAutoTransfer is only set when some row had a form run, which always
                // records at least three rows, so the list is non-empty here and Min has a value.
                var min = bindOffRowsPerRowIndex.Min(a => a.Item1);
                // The transfer calculation is created through dependency injection, bound to the
                // same State, and run from the lowest recorded row to the current last row.
                var auto = DependencyInjectionFactory.GetInstance<IProcessUnitAutomaticTransferCalculation>();
                auto.Init(this.State);
                auto.Start(min, this.State.NrOfRows - 1);
            }

        }

        /// <summary>
        /// Writes three rows for one needle into bindOffRows from bindOffRowIndex on and returns
        /// the index after them; left chooses the neighbour used in the first row and the sign of
        /// the racking in the third.
        /// </summary>
        private int BindOffNeedle(List<PhxSpan<int>> OutsideFormSpans, bool left, int needle, Key16[] colorIndexFront, FSA.IRowData[] bindOffRows, int bindOffRowIndex, FSA.IRowData row)
        {
            // Each of the three rows starts from a fresh unattached row with the source row's data
            // flags cloned in.
            for (int i = 0; i < 3; i++)
            {
                var row8 = this.State.CreateUnattachedRow(true);
                row8.Set(FSA.NeedleDataKind.DataFlag, row.GetOrDefault<FSA.INeedleDataBase>(FSA.NeedleDataKind.DataFlag).PhxClone());
                var movingActionTopStorage = row8.GetOrDefault<FSA.INeedleDataNeedleActionFront>(FSA.NeedleDataKind.NeedleActionFront).GetWriteable();
                var movingActionBottomStorage = row8.GetOrDefault<FSA.INeedleDataNeedleActionRear>(FSA.NeedleDataKind.NeedleActionRear).GetWriteable();
                var extraYarnFlags = row8.GetOrDefault<FSA.INeedleDataExpandFlag>(FSA.NeedleDataKind.ExtraYarnFlag).GetWriteable();

                // Every press-off span of the source row stays press-off on both beds in each
                // generated row.
                foreach (var span in OutsideFormSpans)
                {
                    movingActionTopStorage.Fill(span.Start, span.Count, NeedleActionId.PressOff);
                    movingActionBottomStorage.Fill(span.Start, span.Count, NeedleActionId.PressOff);
                }

                // Example: left true gives multiplier 1, so the first row also moves needle + 1
                // and the third row racks the rear by -1; left false uses needle - 1 and a rack of
                // +1.
                var multiplier = left ? 1 : -1;

                // First row: the rear bed of the needle and of its neighbour gets
                // TransferJackKnit, both flagged AutoTransfer.
                if (i == 0)
                {
                    movingActionBottomStorage[needle] = NeedleActionId.TransferJackKnit;
                    movingActionBottomStorage[needle + multiplier] = NeedleActionId.TransferJackKnit;

                    extraYarnFlags[needle] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[needle]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                    extraYarnFlags[needle + multiplier] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[needle + multiplier]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                }

                // Second row: the front bed transfers to the rear and the rear knits, both beds
                // taking the needle's front colour from the source row.
                if (i == 1)
                {

                    movingActionBottomStorage[needle] = NeedleActionId.KnitToFull;
                    movingActionTopStorage[needle] = NeedleActionId.TransferToRear;

                    extraYarnFlags[needle] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[needle]) | (ushort)FSA.ExpandFlags.AutoTransfer);

                    var colors = row8.GetOrDefault<FSA.INeedleDataColorIndexRear>(FSA.NeedleDataKind.ColorIndex).GetWriteable();
                    var colorsTop = row8.GetOrDefault<FSA.INeedleDataColorIndexFront>(FSA.NeedleDataKind.ColorIndexFront).GetWriteable();
                    colors[needle] = colorIndexFront[needle];
                    colorsTop[needle] = colorIndexFront[needle];
                    row8.Set(FSA.NeedleDataKind.ColorIndex, colors);
                    row8.Set(FSA.NeedleDataKind.ColorIndexFront, colorsTop);
                }

                // Third row: the front bed gets TransferJackKnit with the rear racking set
                // opposite to the multiplier.
                if (i == 2)
                {
                    movingActionTopStorage[needle] = NeedleActionId.TransferJackKnit;
                    extraYarnFlags[needle] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[needle]) | (ushort)FSA.ExpandFlags.AutoTransfer);

                    var racking8 = row8.GetOrDefault<FSA.IControlDataRackingRearValue>(FSA.ControlDataKind.RackingRearValue).GetWriteable();
                    // The racking value is cast to sbyte, so it is either -1 or 1.
                    racking8.SetValue((sbyte)-multiplier);
                    row8.Set(FSA.ControlDataKind.RackingRearValue, racking8);
                }

                row8.Set(FSA.NeedleDataKind.NeedleActionFront, movingActionTopStorage);
                row8.Set(FSA.NeedleDataKind.NeedleActionRear, movingActionBottomStorage);
                row8.Set(FSA.NeedleDataKind.ExtraYarnFlag, extraYarnFlags);

                // The row is stored in the next slot; the caller sized the array so that all three
                // rows fit.
                bindOffRows[bindOffRowIndex] = row8;
                bindOffRowIndex++;
            }

            // Returns the slot after the third row, where the next needle's rows begin.
            return bindOffRowIndex;
        }
        /// <summary>
        /// Writes three rows for the last needle of a press-off area and returns the index after
        /// them; only the first carries a transfer, the others carry just the press-off spans and
        /// the cloned data flags.
        /// </summary>
        private int CastOffNeedle(List<PhxSpan<int>> OutsideFormSpans, int needle, FSA.IRowData[] bindOffRows, int bindOffRowIndex, FSA.IRowData row)
        {
            for (int i = 0; i < 3; i++)
            {
                var row8 = this.State.CreateUnattachedRow(true);
                row8.Set(FSA.NeedleDataKind.DataFlag, row.GetOrDefault<FSA.INeedleDataBase>(FSA.NeedleDataKind.DataFlag).PhxClone());
                var movingActionTopStorage = row8.GetOrDefault<FSA.INeedleDataNeedleActionFront>(FSA.NeedleDataKind.NeedleActionFront).GetWriteable();
                var movingActionBottomStorage = row8.GetOrDefault<FSA.INeedleDataNeedleActionRear>(FSA.NeedleDataKind.NeedleActionRear).GetWriteable();
                var extraYarnFlags = row8.GetOrDefault<FSA.INeedleDataExpandFlag>(FSA.NeedleDataKind.ExtraYarnFlag).GetWriteable();

                foreach (var span in OutsideFormSpans)
                {
                    movingActionTopStorage.Fill(span.Start, span.Count, NeedleActionId.PressOff);
                    movingActionBottomStorage.Fill(span.Start, span.Count, NeedleActionId.PressOff);
                }

                // Only the rear bed of this one needle gets TransferJackKnit; no neighbour and no
                // racking are used, unlike BindOffNeedle.
                if (i == 0)
                {
                    movingActionBottomStorage[needle] = NeedleActionId.TransferJackKnit;

                    extraYarnFlags[needle] = (FSA.ExpandFlags)(((ushort)extraYarnFlags[needle]) | (ushort)FSA.ExpandFlags.AutoTransfer);
                }

                row8.Set(FSA.NeedleDataKind.NeedleActionFront, movingActionTopStorage);
                row8.Set(FSA.NeedleDataKind.NeedleActionRear, movingActionBottomStorage);
                row8.Set(FSA.NeedleDataKind.ExtraYarnFlag, extraYarnFlags);
                bindOffRows[bindOffRowIndex] = row8;
                bindOffRowIndex++;
            }

            return bindOffRowIndex;
        }
    }
}
