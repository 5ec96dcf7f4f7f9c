/*
 * Copies a transition knitting element into the pattern state for one intarsia jacquard range.
 * InsertTransitionIntarsia matches the tile's service rows (racking or error rows) to pattern rows
 * from GetRowsForOverwrite. It inserts padding rows into State for the tile's jacquard rows and
 * records each padding row's source row in a map. It stops with a message if an overwritten row
 * lies in the start section or an insert range overlaps jacquard. Otherwise it writes edge,
 * main-repeat and control data per insert range, plus intarsia excess at the outer edges.
 * InsertRangeFromTransitionInState performs each write and copies colors onto mapped padding rows.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Process Unit transition Für IJ-Muster.
    /// </summary>
    public partial class ProcessUnitInsertJacquardTransition : ProcessUnitTechnicBase, IProcessUnitInsertJacquardTransition
    {
        /// <summary>
        /// Intarsia Loop bearbeiten
        /// </summary>
        private void InsertTransitionIntarsia(KeTile tile, JacquardRangeInfo rangeInfo)
        {
            //7.2: bei intarsia immer den Modul-Type vom Jacquard verwenden (nicht vom Transition)
            ModuleSubTypes jacquardKnittingType = tableJacquard[new Key16(rangeInfo.JacKey.Key)].JacquardType;
            // Only jacquard rows and service rows (racking or error) take part, and their order
            // decides which service row each jacquard row follows. Example: the order S J J S J
            // gives servickRowCount 2 and jacRowCount 3.
            var keRowOrder = tile.RowList.Where(e => e.SymbolId == SymbolId.JacquardRow || e.SymbolId == SymbolId.Racking || e.SymbolId == SymbolId.KError).ToList();
            var jacRowCount = keRowOrder.Count(e => e.SymbolId == SymbolId.JacquardRow);
            var servickRowCount = keRowOrder.FindAll(e => e.SymbolId == SymbolId.Racking || e.SymbolId == SymbolId.KError).Count;
            var rowsOfOverwrite = GetRowsForOverwrite(rangeInfo, servickRowCount);
            // Each service row needs one pattern row to overwrite; with too few candidates the
            // method returns without touching State or raising a message.
            if (rowsOfOverwrite.Count < servickRowCount)
            {
                return;
            }

            List<IRowData> rowsForOverwrite;

            rowsForOverwrite = rowsOfOverwrite.ToList();
            // row2RepeatCount[g] ends up as the number of jacquard rows that follow service row g
            // before the next service row; for S J J S J it becomes [2, 1].
            var row2RepeatCount = new int[servickRowCount];
            // Despite the names, iJac holds the index of the first service row and iServ that of
            // the first jacquard row. The loop below starts at iJac, so jGroup moves from -1 to 0
            // before any count is added.
            var iJac = keRowOrder.FindIndex(e => e.SymbolId == SymbolId.Racking || e.SymbolId == SymbolId.KError);
            var iServ = keRowOrder.FindIndex(e => e.SymbolId == SymbolId.JacquardRow);
            var jGroup = -1;
            var mapInsertedRows = new Dictionary<int, int>();
            if (jacRowCount > 0)
            {
                // jopOffset counts the jacquard rows before the first service row. Example: the
                // order J J S J gives iJac 2, iServ 0 and jopOffset 2; when a service row comes
                // first it is 0.
                var jopOffset = (iJac > iServ) ? iJac - iServ : 0;
                for (int i = iJac; i < keRowOrder.Count; i++)
                {
                    if (keRowOrder[i].SymbolId == SymbolId.JacquardRow)
                    {
                        row2RepeatCount[jGroup]++;
                    }
                    else
                    {
                        jGroup++;
                    }
                }
                // Fill up first group with to the first jac row of the pattern with copies of the first service row of the key.
                var firstNeedleFront = rowsOfOverwrite[0].GetOrDefault(NeedleDataKind.NeedleActionFront).PhxClone() as INeedleDataNeedleActionFrontRw;
                var firstNeedleRear = rowsOfOverwrite[0].GetOrDefault(NeedleDataKind.NeedleActionRear).PhxClone() as INeedleDataNeedleActionRearRw;
                for (int i = 0; i < firstNeedleFront.Length; i++)
                {
                    if (firstNeedleFront[i] != NeedleActionId.Not)
                    {
                        firstNeedleFront[i] = State.DefaultNeedleData.EmptyNeedleActionFrontValue;
                    }
                    if (firstNeedleRear[i] != NeedleActionId.Not)
                    {
                        firstNeedleRear[i] = State.DefaultNeedleData.EmptyNeedleActionRearValue;
                    }
                }

                if (jopOffset > 0)
                {
                    var row = rowsOfOverwrite[0];

                    // Leading rows are inserted without assembly, and (other version: their ANeedleAlloc2
                    // data copied from the first target row).
                    var insertedRows = State.InsertRows(row.RowIndex, jopOffset, true, false, false); // other version: doInsertAssembled: false
                    foreach (var insertRow in insertedRows)
                    {
                        // other version: row.CopyNeedles(0, 0, State.NrOfNeedles, [NeedleDataKind.ANeedleAlloc2], ConsiderRacking.None, insertRow);
                    }
                    rowsForOverwrite.InsertRange(0, insertedRows);
                    foreach (var insertedRow in insertedRows)
                    {
                        insertedRow.Set(NeedleDataKind.NeedleActionFront, (INeedleDataBaseRw)firstNeedleFront.PhxClone());
                        insertedRow.Set(NeedleDataKind.NeedleActionRear, (INeedleDataBaseRw)firstNeedleRear.PhxClone());
                        // The map links each padding row index to the row it was created for;
                        // InsertRangeFromTransitionInState reads it to copy that row's colors onto
                        // the padding row.
                        mapInsertedRows[insertedRow.RowIndex] = rowsOfOverwrite[0].RowIndex;
                    }
                }

                // Each service group with trailing jacquard rows gets that many template rows at
                // its target row, placed right after the target in rowsForOverwrite, so counts [2,
                // 1] give the list T0 P P T1 P.
                for (int iGroup = 0; iGroup < servickRowCount; iGroup++)
                {
                    if (row2RepeatCount[iGroup] > 0)
                    {
                        var row = rowsOfOverwrite[iGroup];
                        var insertedRows = State.InsertRows(row.RowIndex, row2RepeatCount[iGroup], true, false, false);
                        foreach (var insertRow in insertedRows)
                        {
                            // other version: row.CopyNeedles(0, 0, State.NrOfNeedles, [NeedleDataKind.ANeedleAlloc2], ConsiderRacking.None, insertRow);
                        }
                        {
                            int iInsert = rowsForOverwrite.IndexOf(rowsOfOverwrite[iGroup]);
                            rowsForOverwrite.InsertRange(iInsert + 1, insertedRows);

                            foreach (var insertedRow in insertedRows)
                            {
                                insertedRow.Set(NeedleDataKind.NeedleActionFront, (INeedleDataBaseRw)firstNeedleFront.PhxClone());
                                insertedRow.Set(NeedleDataKind.NeedleActionRear, (INeedleDataBaseRw)firstNeedleRear?.PhxClone());

                                mapInsertedRows[insertedRow.RowIndex] = rowsOfOverwrite[iGroup].RowIndex;
                            }

                        }


                    }
                }
            }

            // lastRowOfStart is a field, and -1 disables this check. A target row whose RowIndex
            // is not greater than it lies in the start section, so the transition is not written.
            if (rowsOfOverwrite.Any() && lastRowOfStart != -1)
            {
                var rowsFirst = rowsOfOverwrite.Where(a => lastRowOfStart >= a.RowIndex).ToArray();
                if (rowsFirst.Any())
                {
                    uint? posFromColumnId = State.GetColumnByIndex(rangeInfo.PosFrom)?.ColumnId;
                    uint? posToColumnId = State.GetColumnByIndex(rangeInfo.PosTo)?.ColumnId;

                    // The selection spans the overwritten start rows: the highest index gives
                    // rowFromRowId, the lowest gives rowToRowId, and the columns come from the
                    // range's PosFrom and PosTo.
                    uint? rowFromRowId = State.GetRowByIndex(rowsFirst.Max(a => a.RowIndex))?.RowId;
                    uint? rowToRowId = State.GetRowByIndex(rowsFirst.Min(a => a.RowIndex))?.RowId;

                    // Only the first occurrence creates the message, addressed at the first column
                    // and lowest row when both ids resolve; later occurrences only add selection
                    // queries to it.
                    if (messageCannotInsertTransitionWithOverwriteInStart == null)
                    {
                        if (posFromColumnId != null && rowToRowId != null)
                        {
                            var addressList = new List<(uint? columnId, uint rowId, ControlDataKind? controlKind)> {
								(posFromColumnId, rowToRowId.Value, null)
							};
                            messageCannotInsertTransitionWithOverwriteInStart = new IJT_CannotInsertTransitionWithOverwriteInStartMessage(keTransition.MetaData.Name, State, [], addressList);
                        }
                        else
                        {
                            messageCannotInsertTransitionWithOverwriteInStart = new IJT_CannotInsertTransitionWithOverwriteInStartMessage(keTransition.MetaData.Name, State, [], null);
                        }
                    }

                    if (posFromColumnId != null
                        && posToColumnId != null
                        && rowFromRowId != null
                        && rowToRowId != null)
                    {
                        var jacSearch = searchSyntaxGenerator.SearchRectangleById(posFromColumnId.Value, rowToRowId.Value, posToColumnId.Value, rowFromRowId.Value);
                        messageCannotInsertTransitionWithOverwriteInStart.SelectionQueries.Add(jacSearch);
                    }

                    return;
                }
            }

            // repeatMask limits repeat segments to front and rear needle actions; fillupMask also
            // carries the front and rear color indexes and is used only for the intarsia excess at
            // the edges.
            const NeedleDataKind repeatMask =
                NeedleDataKind.NeedleActionFront |
                NeedleDataKind.NeedleActionRear
                /* other version: | NeedleDataKind.AKnittingNumber | NeedleDataKind.AControl | NeedleDataKind.AStitchLengthTSB
                   | NeedleDataKind.AStitchLengthSB | NeedleDataKind.ADropCorrection | NeedleDataKind.ARowLength
                   | NeedleDataKind.AStitchLengthBits | NeedleDataKind.ANeedleReadingDirection | NeedleDataKind.AZigZagInstructionMask */;
            const NeedleDataKind fillupMask = repeatMask |
                NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear
                /* other version: | NeedleDataKind.AYarnState | NeedleDataKind.YarnNearMask | NeedleDataKind.YarnFarMask */;
            // Holds every ControlDataKind value, so InsertControlDataTo below copies all control
            // kinds.
            var ctrlKinds = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));

            // insertRanges is a field read after the following call; clearing it keeps ranges from
            // an earlier range info out of this run.
            insertRanges.Clear();

            GetRangesWithNetNeedleAllocation(rangeInfo, jacquardKnittingType, rowsForOverwrite, keRowOrder);

            // prüfen, ob bei eine Jacquardreihe (icheOfPattern) ein Insertrange im Jacquard Ueberschneidet
            var jacquardInInsertRange = insertRanges.Select(ir => new
            {
                ir,
                isInsideJacquardInRange = IsJacquardInRange(ir.RowOfPattern, ir.PosFrom, ir.PosTo)
            }).ToArray();
            var hasJacquardInInsertRange = jacquardInInsertRange.Any(irj => irj.isInsideJacquardInRange);

            // If any insert range overlaps jacquard in its pattern row, nothing is written for any
            // range. Each overlapping range adds a one-row selection rectangle from PosFrom to
            // PosTo to a message that is created once.
            if (hasJacquardInInsertRange)
            {
                // Transitionmodul ist in einem Merkerbereich - Laenge zu gross für das InsertRange
                foreach (var irj in jacquardInInsertRange)
                {
                    if (irj.isInsideJacquardInRange)
                    {
                        var firstColumnId = State.GetColumnByIndex(irj.ir.PosFrom)?.ColumnId;
                        var lastColumnId = State.GetColumnByIndex(irj.ir.PosTo)?.ColumnId;
                        var firstRowId = State.GetRowByIndex(irj.ir.RowOfPattern.RowIndex)?.RowId;

                        if (messageCannotInsertTransitionWithOverwriteInJacquard == null)
                        {
                            if (firstColumnId != null && firstRowId != null)
                            {
                                var addressList = new List<(uint? columnId, uint rowId, ControlDataKind? controlKind)> {
									(firstColumnId, firstRowId.Value, null)
								};
                                messageCannotInsertTransitionWithOverwriteInJacquard = new IJT_CannotInsertTransitionWithOverwriteInJacquardMessage(keTransition.MetaData.Name, State, [], addressList);
                            }
                            else
                            {
                                messageCannotInsertTransitionWithOverwriteInJacquard = new IJT_CannotInsertTransitionWithOverwriteInJacquardMessage(keTransition.MetaData.Name, State, [], null);
                            }
                        }
                        if (firstColumnId != null
                            && lastColumnId != null
                            && firstRowId != null)
                        {
                            var jacSearch = searchSyntaxGenerator.SearchRectangleById(firstColumnId.Value, firstRowId.Value, lastColumnId.Value, firstRowId.Value);
                            messageCannotInsertTransitionWithOverwriteInJacquard.SelectionQueries.Add(jacSearch);
                        }
                    }
                }
                return;
            }

            foreach (var insertRange in insertRanges)
            {
                // The Y values stay fixed for this range: posFrom.Y is the source row in the
                // transition element and posTo.Y the target pattern row; only X changes between
                // the writes below.
                Position<int> posFrom = new(0, 0);
                Position<int> posTo = new(0, 0);
                posFrom.Y = insertRange.RowOfKe.RowIndex;
                posTo.Y = insertRange.RowOfPattern.RowIndex;
                // Clearing the colors keeps segment writes from reusing an edge color set for
                // intarsia excess in an earlier range.
                keInsert.Color = null;
                keInsert.YCColor = null;
                // Reihenmuster aus der KE - Service-Reihe
                var rpRange = tile.RepeatRowRanges.First(e => e.Symbol == SymbolId.Move || e.Symbol == SymbolId.Rack);

                // Ranges with symbol value 0 before and after the Move/Rack range are the left and
                // right edge segments, and each is written once at its end of the insert range.
                var rpRangeUp = tile.RepeatRowRanges.FirstOrDefault(a => (ushort)a.Symbol == 0 && a.Span.Start < rpRange.Span.Start);
                var rpRangeDown = tile.RepeatRowRanges.FirstOrDefault(a => (ushort)a.Symbol == 0 && a.Span.Start > rpRange.Span.Start);
                int insertCount;
                // The clone is narrowed by the edge segments, so the main repeat fills only what
                // remains. The original range still gives the outer edges for the intarsia excess.
                var insertedInsertRange = insertRange.PhxClone();
                if (rpRangeUp != null)
                {
                    var insertWidthUp = rpRangeUp.Span.Count;
                    insertCount = 1;
                    posFrom.X = rpRangeUp.Span.Start;
                    posTo.X = insertRange.PosFrom;
                    InsertRangeFromTransitionInState(posFrom, posTo, insertWidthUp, insertCount, repeatMask, mapInsertedRows);
                    insertedInsertRange.PosFrom += insertWidthUp;
                }
                if (rpRangeDown != null)
                {
                    var insertWidthDown = rpRangeDown.Span.Count;
                    insertCount = 1;
                    posFrom.X = rpRangeDown.Span.Start;
                    // The right segment ends at PosTo: with PosTo 50 and width 4 it starts at 47
                    // and covers 47 to 50.
                    posTo.X = insertRange.PosTo - insertWidthDown + 1;
                    InsertRangeFromTransitionInState(posFrom, posTo, insertWidthDown, insertCount, repeatMask, mapInsertedRows);
                    insertedInsertRange.PosTo -= insertWidthDown;
                }
                // die Hauptstrecke immer einfuegen, auch wenn die Sonderfig. leer sind
                if (rpRange.Symbol == SymbolId.Move || rpRange.Symbol == SymbolId.Rack)
                {
                    // The main width splits into whole repeats and a remainder. Example: width 23
                    // and repeat width 5 give insertCount 4 and reRangeModulo 3; a width below the
                    // repeat width writes only the remainder.
                    var insertWidthMain = insertedInsertRange.PosTo - insertedInsertRange.PosFrom + 1;
                    var reRangeWidth = rpRange.Span.Count;
                    insertCount = insertWidthMain / reRangeWidth;
                    var reRangeModulo = insertWidthMain - (reRangeWidth * insertCount);

                    posFrom.X = rpRange.Span.Start;
                    posTo.X = insertedInsertRange.PosFrom;
                    // Move aligns whole repeats to the left edge, so in the example the remainder
                    // lands at PosFrom + 20. Rack starts the repeats at PosFrom + 3 and puts the
                    // remainder at PosFrom.
                    if (insertCount > 0)
                    {
                        if (rpRange.Symbol == SymbolId.Move)
                        {
                            posTo.X = insertedInsertRange.PosFrom;

                        }
                        else
                        {
                            posTo.X = insertedInsertRange.PosFrom + reRangeModulo;
                        }
                        InsertRangeFromTransitionInState(posFrom, posTo, reRangeWidth, insertCount, repeatMask, mapInsertedRows);
                    }
                    if (reRangeModulo > 0)
                    {
                        Position<int> posTo2;
                        if (rpRange.Symbol == SymbolId.Move)
                        {
                            posTo2 = new Position<int>(insertedInsertRange.PosFrom + (reRangeWidth * insertCount), posTo.Y);
                        }
                        else
                        {
                            // For Rack the remainder comes from the last reRangeModulo columns of
                            // the repeat (start + 2 for widths 5 and 3); for Move it comes from
                            // the repeat's first columns.
                            posFrom.X = rpRange.Span.Start + reRangeWidth - reRangeModulo;
                            posTo2 = new Position<int>(insertedInsertRange.PosFrom, posTo.Y);
                        }
                        InsertRangeFromTransitionInState(posFrom, posTo2, reRangeModulo, 1, repeatMask, mapInsertedRows);
                    }
                }

                // Control data is copied once per insert range, from the transition row to the
                // target row, after the needle segments.
                keInsert.InsertControlDataTo(keTransition.StateData, State, posFrom.Y, posTo.Y, ctrlKinds, true, true, false, false);

                // Excess is added only when the tile's first repeat range is intarsia and the
                // range requests it; the edge color of the range's row is preset on keInsert.
                if (tile.RepeatRowRanges.First().Symbol == SymbolId.Intarsia && insertRange.DoInsertExcessLeft)
                {
                    var (colorYcIndex, colorIndex)
                        = GetColorFromRowEdgeOfRange(rangeInfo.Row, false, rangeInfo.PosFrom, rangeInfo.PosTo, true);
                    keInsert.Color = State.PatternProject.TableColor[colorIndex].Key;
                    keInsert.YCColor = colorYcIndex;
                    var rpRangeUpIntarsia = tile.RepeatRowRanges.First();
                    // The excess lies just left of the insert range; GetInsertWidthOfExcessRange
                    // may move the start and shrink the width, and a width of 0 or less skips the
                    // write.
                    int insertStartIndex = insertRange.PosFrom - rpRangeUpIntarsia.Span.Count;
                    int insertWidth = rpRangeUpIntarsia.Span.Count;
                    GetInsertWidthOfExcessRange(insertRange.RowOfPattern, true, ref insertStartIndex, ref insertWidth);
                    if (insertWidth > 0)
                    {
                        posFrom.X = rpRangeUpIntarsia.Span.Start;
                        posTo.X = insertStartIndex;
                        var currColorIndex = insertRange.RowOfPattern.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).GetAt(posTo.X);
                        // When the target column already has a front color index, the preset
                        // colors are cleared before the write.
                        if (currColorIndex.Key != Key16.Empty.Key)
                        {
                            keInsert.Color = null;
                            keInsert.YCColor = null;
                        }
                        InsertRangeFromTransitionInState(posFrom, posTo, insertWidth, 1, fillupMask, mapInsertedRows);
                    }
                }
                // Mirrors the left case: the excess starts just right of PosTo and uses the tile's
                // last repeat range and right edge color.
                if (tile.RepeatRowRanges.Last().Symbol == SymbolId.Intarsia && insertRange.DoInsertExcessRight)
                {
                    var (colorYcIndex, colorIndex)
                        = GetColorFromRowEdgeOfRange(rangeInfo.Row, false, rangeInfo.PosFrom, rangeInfo.PosTo, false);
                    keInsert.Color = State.PatternProject.TableColor[colorIndex].Key;
                    keInsert.YCColor = colorYcIndex;
                    var rpRangeDownIntarsia = tile.RepeatRowRanges.Last();
                    int insertStartIndex = insertRange.PosTo + 1;
                    int insertWidth = rpRangeDownIntarsia.Span.Count;
                    GetInsertWidthOfExcessRange(insertRange.RowOfPattern, false, ref insertStartIndex, ref insertWidth);
                    if (insertWidth > 0)
                    {
                        posFrom.X = rpRangeDownIntarsia.Span.Start;
                        posTo.X = insertStartIndex;
                        var currColorIndex = insertRange.RowOfPattern.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).GetAt(posTo.X);
                        if (currColorIndex.Key != Key16.Empty.Key)
                        {
                            keInsert.Color = null;
                            keInsert.YCColor = null;
                        }
                        InsertRangeFromTransitionInState(posFrom, posTo, insertWidth, 1, fillupMask, mapInsertedRows);
                    }
                }
            }
        }

        /// <summary>
        /// 17.02.2020 - NUR Intarsia muss geändert werden, kann also auch nur diese bearbeiten
        /// </summary>
        private void InsertRangeFromTransitionInState(Position<int> from, Position<int> to, int rangeWidth, int insertCount, NeedleDataKind mask, Dictionary<int, int> sourceRowForInsertionRows)
        {
            // Writes the needle data chosen by mask from the transition's state data into State:
            // rangeWidth columns from from, repeated insertCount times starting at to.
            keInsert.InsertTo(keTransition.StateData, State, from, to, rangeWidth, insertCount, mask);
            // For a padding row, colors are copied from its source row over rangeWidth *
            // insertCount columns starting at to.X; width 5 with count 4 copies 20 columns.
            if (sourceRowForInsertionRows.ContainsKey(to.Y))
            {
                var insertedRow = State.GetRowByIndex(to.Y);
                var sourceRow = State.GetRowByIndex(sourceRowForInsertionRows[to.Y]);
                var colCount = rangeWidth * insertCount;
                CopyColors(sourceRow, insertedRow, to.X, colCount);
            }
        }
    }
}
