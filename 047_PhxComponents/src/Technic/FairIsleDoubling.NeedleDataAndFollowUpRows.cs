/*
 * Copies needle and control data from rows of the regionized knitting-element state
 * (actRegionizedKe) into pattern rows through keInsert, and adds follow-up rows to the pattern.
 * InsertFollowUpRows picks the tile's follow-up rows that carry range marks and inserts one
 * pattern row for each. It prepares each new row with SetOutsideFormSrcRowAndNeedleToInsertedRow,
 * fills it with the symbol-based InsertNeedleAndControlData and sets its racking. It then shifts
 * the needle data of the first two new rows by a racking shift summed from earlier inserted rows.
 * insertedFollowUpRows and the lists in infoOfRange are shared state that grows with every call.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling
        : IFairIsleDoubling
    {
        /// <summary>
        /// Spreads a tile of countInTile needles over countInPattern pattern needles. How the tile
        /// repeats depends on the turn-over symbols in the tile's window. If the window holds both
        /// plain and Dj turn-over symbols, the first branch is taken.
        /// </summary>
        private void InsertNeedleAndControlData(IRowData rowOfPattern, IRowData rowOfKe, int posInPattern, int countInPattern, int posInTile, int countInTile, INeedleDataSymbolId symbols)
        {
            NeedleDataKind needleDataKind = NeedleDataKind.NeedleActionRear | NeedleDataKind.NeedleActionFront; // KnitModeBack/KnitModeFront: other version
            // Takes every ControlDataKind except RackingRearValue, because the racking of these
            // rows is set afterwards by SetRackingForRow in InsertFollowUpRows.
            ControlDataKind[] controlDataKinds = Enum.GetValues(typeof(ControlDataKind)).Cast<ControlDataKind>().ToList().FindAll(entry =>
            {
                return true /* other version: entry != ControlDataKind.DistributionInstruction */ &&
                       entry != ControlDataKind.RackingRearValue &&
                       true /* other version: entry != ControlDataKind.DistributionCountInstruction */ &&
                       true /* other version: entry != ControlDataKind.GroupCreationInstruction */;
            }).ToArray();

            // Only the symbols inside the tile window, from posInTile for countInTile needles,
            // decide which branch applies.
            List<SymbolId> symbolsList = symbols.Skip(posInTile).Take(countInTile).ToList();
            if (symbolsList.Any(entry => entry == SymbolId.TurnOverLeftUnKnit || entry == SymbolId.TurnOverRightUnKnit))
            {
                // The tile is aligned to the start of the pattern span: full repeats come first,
                // then a partial tile cut from the tile's start. Example: countInPattern 10 and
                // countInTile 4 give countFull 2 and r 2, so the whole tile is written twice from
                // posInPattern and then its first 2 needles at posInPattern + 8.
                int countFull = countInPattern / countInTile;
                int r = countInPattern % countInTile;

                if (countFull > 0)
                {
                    Position<int> keInPos = new Position<int>(posInTile, rowOfKe.RowIndex);
                    Position<int> outPos = new Position<int>(posInPattern, rowOfPattern.RowIndex);
                    keInsert.InsertTo(actRegionizedKe.StateData, GetInsertState(), keInPos, outPos, countInTile, countFull, needleDataKind, false, false, EdgingType.Exact, false);
                }
                if (r > 0)
                {
                    Position<int> keInPos = new Position<int>(posInTile, rowOfKe.RowIndex);
                    Position<int> outPos = new Position<int>(posInPattern + countFull * countInTile, rowOfPattern.RowIndex);
                    keInsert.InsertTo(actRegionizedKe.StateData, GetInsertState(), keInPos, outPos, r, 1, needleDataKind, false, false, EdgingType.Exact, false);
                }

            }
            else if (symbolsList.Any(entry => entry == SymbolId.TurnOverRightUnKnitDj || entry == SymbolId.TurnOverLeftUnKnitDj))
            {
                // The tile is aligned to the end of the pattern span: the partial tile comes first
                // and is cut from the tile's end. Example: countInPattern 10 and countInTile 4
                // give positionOfRest 2. Tile needles posInTile + 2 and posInTile + 3 go to
                // posInPattern, and two full repeats follow from posInPattern + 2.
                int countFull = countInPattern / countInTile;
                int positionOfRest = countInPattern % countInTile;

                if (positionOfRest > 0)
                {
                    Position<int> keInPos = new Position<int>(posInTile + countInTile - positionOfRest, rowOfKe.RowIndex);
                    Position<int> outPos = new Position<int>(posInPattern, rowOfPattern.RowIndex);
                    keInsert.InsertTo(actRegionizedKe.StateData, GetInsertState(), keInPos, outPos, positionOfRest, 1, needleDataKind, false, false, EdgingType.Exact, false);
                }
                if (countFull > 0)
                {
                    Position<int> keInPos = new Position<int>(posInTile, rowOfKe.RowIndex);
                    Position<int> outPos = new Position<int>(posInPattern + positionOfRest, rowOfPattern.RowIndex);
                    keInsert.InsertTo(actRegionizedKe.StateData, GetInsertState(), keInPos, outPos, countInTile, countFull, needleDataKind, false, false, EdgingType.Exact, false);
                }
            }
            else
            {
                // With no turn-over symbol the tile is written once, and countInPattern is not
                // used.
                Position<int> keInPos = new Position<int>(posInTile, rowOfKe.RowIndex);
                Position<int> outPos = new Position<int>(posInPattern, rowOfPattern.RowIndex);
                keInsert.InsertTo(actRegionizedKe.StateData, GetInsertState(), keInPos, outPos, countInTile, 1, needleDataKind, false, false, EdgingType.Exact, false);
            }

            // Control data is copied once per row, whichever branch placed the needle data.
            keInsert.InsertControlDataTo(actRegionizedKe.StateData, GetInsertState(), rowOfKe.RowIndex, rowOfPattern.RowIndex, controlDataKinds, true, true, false, false);
        }

        /// <summary>
        /// Copies count needles once and all control data kinds, racking included. On knit rows it
        /// also fills both color index arrays with a single colorIndex over the same span.
        /// </summary>
        private void InsertNeedleAndControlData(IRowData rowOfPattern, IRowData rowOfKe, int posInPattern, int posInTile, int count, Key16 colorIndex)
        {
            NeedleDataKind needleDataKind = NeedleDataKind.NeedleActionRear | NeedleDataKind.NeedleActionFront; // KnitModeBack/KnitModeFront: other version
            ControlDataKind[] controlDataKinds = Enum.GetValues(typeof(ControlDataKind)).Cast<ControlDataKind>().ToArray();

            Position<int> keInPos = new Position<int>(posInTile, rowOfKe.RowIndex);
            Position<int> outPos = new Position<int>(posInPattern, rowOfPattern.RowIndex);
            keInsert.InsertTo(actRegionizedKe.StateData, GetInsertState(), keInPos, outPos, count, 1, needleDataKind, false, false, EdgingType.Exact, false);
            keInsert.InsertControlDataTo(actRegionizedKe.StateData, GetInsertState(), rowOfKe.RowIndex, rowOfPattern.RowIndex, controlDataKinds, true, true, false, false);

            if (rowOfPattern.IsKnitRow)
            {
                // The color data is taken as writable copies, filled, and stored back with Set.
                // Rows that are not knit rows keep their color indices.
                INeedleDataColorIndexFrontRw colorIndexFront = rowOfPattern.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                INeedleDataColorIndexRearRw colorIndexRear = rowOfPattern.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                colorIndexFront.Fill(posInPattern, count, colorIndex);
                colorIndexRear.Fill(posInPattern, count, colorIndex);
                rowOfPattern.Set(NeedleDataKind.ColorIndexFront, colorIndexFront);
                rowOfPattern.Set(NeedleDataKind.ColorIndexRear, colorIndexRear);
            }
        }

        /// <summary>
        /// Appends one InsertRowInfo per inserted row to insertedFollowUpRows. That list also feeds
        /// the racking shift of later calls, so the order of calls matters.
        /// </summary>
        private void InsertFollowUpRows(InsertRowInfo info, RangeInfoOfPattern infoOfRange, ref List<InsertRowInfo> insertedFollowUpRows, int currentIndex)
        {
            // Only the first shape border option is used. Both lists are null when there are no
            // options.
            List<ShapeRangeInfo> shapeRangesMarkRow = infoOfRange.shapeBorderOptions.FirstOrDefault()?.shapeRangesMarkRow;
            List<ShapeRangeInfo> shapeRangesSteppingRow = infoOfRange.shapeBorderOptions.FirstOrDefault()?.shapeRangesSteppingRow;
            bool isLeft = infoOfRange.isLeft;
            bool isWidening = infoOfRange.isWidening;
            IStateDataBase state = info.rowInPattern.State;
            IRowData currentRow = info.rowInPattern;
            KeTileExt tileEx = info.tileEx;

            List<IRowData> followUpRowsOfKe = new List<IRowData>();
            // A follow-up row of the tile counts only if its row range marks have at least one
            // key.
            foreach (KeTile.RowData rowData in tileEx.tile.RowList.Where(entry => entry.SymbolId == SymbolId.FollowUpRow))
            {
                IRowData rowOfKe = actRegionizedKe.StateData.GetRowByIndex(rowData.RowIndex);
                if (rowOfKe.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys.Any())
                {
                    followUpRowsOfKe.Add(rowOfKe);
                }
            }
            // When the tile has no marked follow-up row, nothing is inserted and
            // insertedFollowUpRows and infoOfRange stay unchanged.
            if (!followUpRowsOfKe.Any())
            {
                return;
            }

            PhxSpan<int> rangeOfKe = default(PhxSpan<int>);
            foreach (KeTile.RowData rowData in tileEx.tile.RowList.Where(entry => entry.SymbolId == SymbolId.FollowUpRow))
            {
                IRowData rowOfKe = actRegionizedKe.StateData.GetRowByIndex(rowData.RowIndex);
                // other version (a stored range mark, never found here): rangeOfKe = GetRangeOfKeRow(tileEx, rowOfKe, NeedleRangeMark.FollowUp);
                if (rangeOfKe.Count > 0)
                {
                    break;
                }
            }

            IRowData firstInsertedRow = infoOfRange.insertedRowInfos.Count > 0 ? infoOfRange.insertedRowInfos.ElementAt(0).rowInPattern : null;
            IRowData secondInsertedRow = infoOfRange.insertedRowInfos.Count > 1 ? infoOfRange.insertedRowInfos.ElementAt(1).rowInPattern : null;
            // The starting shift comes from the first two rows already inserted for this range. A
            // missing row is passed as null.
            sbyte rackingShift = GetRackingShift(firstInsertedRow, secondInsertedRow);

            // Adds the shift of each earlier follow-up pair (0,1), (2,3) and so on. With 5
            // entries, pairs (0,1) and (2,3) count and entry 4 is left out.
            for (int index = 1; index < insertedFollowUpRows.Count; index += 2)
            {
                InsertRowInfo previousInfo = insertedFollowUpRows.ElementAt(index - 1);
                InsertRowInfo currentInfo = insertedFollowUpRows.ElementAt(index);
                rackingShift += GetRackingShift(previousInfo.rowInPattern, currentInfo.rowInPattern);
            }

            // The insert position is worked out from the current row before any rows are inserted
            // in front of it.
            int insertPos = GetInsertPosForFollowUp(state.GetRowByIndex(currentRow.RowIndex), infoOfRange, isLeft);
            List<IRowData> insertedRows = new List<IRowData>();
            // Starts from the row before info.rowInPattern. Each new row is inserted at the index
            // of the row handled last, which chains the follow-up rows in the tile's order.
            currentRow = state.GetPreviousRow(currentRow);
            foreach (IRowData rowOfKe in followUpRowsOfKe)
            {
                IRowData rowBefore = currentRow;
                currentRow = state.InsertRows(currentRow.RowIndex, 1, true, false, false).ToList().First();
                insertedRows.Add(currentRow);
                SetOutsideFormSrcRowAndNeedleToInsertedRow(currentRow, rowBefore, isWidening, shapeRangesMarkRow, shapeRangesSteppingRow);

                IControlDataRackingRearValue rackingOfKe = rowOfKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                // The racking value, relation and maximum are taken from the knitting-element row
                // and fall back to 0 when not set.
                InsertRowInfo insertRowInfo = new InsertRowInfo()
                {
                    rowInPattern = currentRow,
                    rowBeforeInPattern = rowBefore,
                    rowInKe = rowOfKe,
                    mark = info.mark,
                    tileEx = tileEx,
                    rackValueKe = rackingOfKe.Value.GetValueOrDefault(),
                    rackRelationKe = rackingOfKe.RackingRelationInstruction.GetValueOrDefault(),
                    rackMaxKe = rackingOfKe.RackingMaxInstruction.GetValueOrDefault(),
                    countDistributeRows = info.countDistributeRows,
                    isIgnoreForShift = true,
                    singleRangeInfoIndex = -1,
                    position = -1,
                    isPositionFalte = false,
                    isEndFalte = false
                };
                insertedFollowUpRows.Add(insertRowInfo);

                // On the left side the span runs from the range start up to insertPos inclusive:
                // startPos 10 and insertPos 14 give Start 10, Count 5. On the right side it runs
                // from insertPos to the range end: startPos 10, spanCount 20 and insertPos 25 give
                // Start 25, Count 5.
                PhxSpan<int> spanInPattern = default(PhxSpan<int>);
                if (isLeft)
                {
                    spanInPattern.Start = infoOfRange.startPos;
                    spanInPattern.Count = insertPos - infoOfRange.startPos + 1;
                }
                else
                {
                    spanInPattern.Start = insertPos;
                    spanInPattern.Count = infoOfRange.startPos + infoOfRange.spanCount - insertPos;
                }

                KeTile.RowData symbolRowData = tileEx.tile.RowList.FirstOrDefault(entry => entry.SymbolId == SymbolId.FollowUpSymbols);
                // Without a follow-up symbols row the method returns at once. The row just
                // inserted stays, but the final racking and shift steps are skipped.
                if (symbolRowData == null)
                {
                    return;
                }
                INeedleDataSymbolId symbols = actRegionizedKe.StateData.GetRowByIndex(symbolRowData.RowIndex).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                // The symbols row decides, through the turn-over checks, how the tile range
                // repeats across the span.
                InsertNeedleAndControlData(currentRow, rowOfKe, spanInPattern.Start, spanInPattern.Count, rangeOfKe.Start, rangeOfKe.Count, symbols);
                // The racking is set only after the needle data is copied, and
                // InsertNeedleAndControlData leaves RackingRearValue out so it does not interfere.
                SetRackingForRow(rowOfKe, currentRow, rowBefore, true, default(sbyte?), infoOfRange, currentIndex);
            }

            // At least two rows must have been inserted here, because ElementAt(1) throws
            // otherwise.
            IControlDataRackingRearValueRw rackingOfFirstRow = insertedRows.First().GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
            IControlDataRackingRearValueRw rackingOfSecondRow = insertedRows.ElementAt(1).GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
            // Stores the racking step between the two rows. For example, racking 1 and 3 store 2.
            infoOfRange.rackingOfFollowUpRows.Add((sbyte)(rackingOfSecondRow.Value.GetValueOrDefault() - rackingOfFirstRow.Value.GetValueOrDefault()));

            IRowData refRow = insertedRows.ElementAt(1);
            sbyte? rackingOfRefRow = refRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable()?.Value;
            // Gives rackingShift the sign of the reference row's racking. A null racking compares
            // false, so the shift then stays positive. For example, shift 3 with a reference
            // racking of -2 becomes -3.
            if (rackingOfRefRow < 0)
            {
                rackingShift = (sbyte)(-Math.Abs(rackingShift));
            }
            else
            {
                rackingShift = Math.Abs(rackingShift);
            }

            // This is the part of the shift not already covered by the first row's own racking,
            // and it is applied to the reference row.
            sbyte rackingDifference = (sbyte)(rackingShift - rackingOfFirstRow.Value.GetValueOrDefault());
            // Widening reverses the shift direction.
            sbyte direction = (sbyte)(isWidening ? -1 : 1);
            // Both branches for the first row give the same magnitude, |rackingShift| times
            // direction, on the left and its negative on the right. For example, left, widening,
            // shift -3 moves the first row by -3. The reference row's sign follows the racking
            // step just stored.
            if (isLeft)
            {
                if (rackingShift < 0)
                {
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, insertedRows.First(), (sbyte)(-rackingShift * direction));
                }
                else
                {
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, insertedRows.First(), (sbyte)(rackingShift * direction));
                }
                if (infoOfRange.rackingOfFollowUpRows.Last() < 0)
                {
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, refRow, (sbyte)(-rackingDifference * direction));
                }
                else
                {
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, refRow, (sbyte)(rackingDifference * direction));
                }
            }
            else
            {
                if (rackingShift < 0)
                {
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, insertedRows.First(), (sbyte)(rackingShift * direction));
                }
                else
                {
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, insertedRows.First(), (sbyte)(-rackingShift * direction));
                }
                if (infoOfRange.rackingOfFollowUpRows.Last() < 0)
                {
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, refRow, (sbyte)(rackingDifference * direction));
                }
                else
                {
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, refRow, (sbyte)(-rackingDifference * direction));
                }
            }
            // The reference row is kept in infoOfRange for later use in this range.
            infoOfRange.refRowFollowUp.Add(refRow);
        }

        /// <summary>
        /// Prepares a freshly inserted row. It copies the form piece separation from the row
        /// before, then clears the needle actions and system modifications in the outside shape
        /// ranges. The stepping-row ranges are used when widening and the mark-row ranges
        /// otherwise.
        /// </summary>
        private void SetOutsideFormSrcRowAndNeedleToInsertedRow(IRowData row, IRowData rowBefore, bool isWidening, List<ShapeRangeInfo> shapeRangesMarkRow, List<ShapeRangeInfo> shapeRangesSteppingRow)
        {
            INeedleDataNeedleActionRw needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            INeedleDataNeedleActionRw needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            INeedleDataSystemModificationFrontRw systemModificationFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
            INeedleDataSystemModificationRearRw systemModificationRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

            NeedleDataKind[] needleDataKinds = new NeedleDataKind[] { NeedleDataKind.FormPieceSeparation /* FormPieceIdFront, FormPieceIdRear: other version; CopyFormPieceNumber copies this kind */ };
            // Copies only the FormPieceSeparation kind, across every needle of the state.
            rowBefore.CopyNeedles(0, rowBefore.State.NrOfNeedles, false, needleDataKinds, row);

            if (isWidening)
            {
                foreach (ShapeRangeInfo range in shapeRangesSteppingRow.Where(entry => entry.outside))
                {
                    needleActionFront.Fill(range.span.Start, range.span.Count, NeedleActionId.Undefined);
                    needleActionRear.Fill(range.span.Start, range.span.Count, NeedleActionId.Undefined);
                    systemModificationFront.Fill(range.span.Start, range.span.Count, SystemModificationKind.None);
                    systemModificationRear.Fill(range.span.Start, range.span.Count, SystemModificationKind.None);
                }
            }
            else
            {
                foreach (ShapeRangeInfo range in shapeRangesMarkRow.Where(entry => entry.outside))
                {
                    needleActionFront.Fill(range.span.Start, range.span.Count, NeedleActionId.Undefined);
                    needleActionRear.Fill(range.span.Start, range.span.Count, NeedleActionId.Undefined);
                    systemModificationFront.Fill(range.span.Start, range.span.Count, SystemModificationKind.None);
                    systemModificationRear.Fill(range.span.Start, range.span.Count, SystemModificationKind.None);
                }
            }

            // The edited needle data is written back to the row with Set. Without this, the
            // cleared outside ranges would not be stored.
            row.Set(NeedleDataKind.NeedleActionFront, needleActionFront);
            row.Set(NeedleDataKind.NeedleActionRear, needleActionRear);
            row.Set(NeedleDataKind.SystemModificationFront, systemModificationFront);
            row.Set(NeedleDataKind.SystemModificationRear, systemModificationRear);

            // Copies the separation flags of the row before once more, but only its non-zero
            // entries. Zero entries keep the row's own value.
            rowBefore.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).TryGetInternalBuffer(out FormPieceSeparationFlags[] separationBefore);
            INeedleDataFormPieceSeparationRw separation = row.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).GetWriteable();
            FormPieceSeparationFlags[] separationFlags = separation.OpenDirectData();
            bool isChanged = false;
            for (int index = 0; index < separationBefore.Length; index++)
            {
                if (separationBefore[index] != 0)
                {
                    isChanged = true;
                    separationFlags[index] = separationBefore[index];
                }
            }
            // isChanged tells CloseDirectData whether any flag was written.
            separation.CloseDirectData(isChanged);
            row.Set(NeedleDataKind.FormPieceSeparation, separation);
        }
    }
}
