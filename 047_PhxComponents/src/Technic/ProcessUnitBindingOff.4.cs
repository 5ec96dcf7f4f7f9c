/*
 * Turns the needle-range marks of the current knitting-element tile into insert records for
 * binding off. For one mark, the tile rows whose ranges carry that mark are walked in order. Each
 * row chosen for placement gets a row in State: a new one is inserted, or an existing one is
 * reused while the running y offset is negative. A RangeInsertInfo holding the KE row, target row,
 * start needle, length, colours and racking is then added to insertList. In fast binding-off mode,
 * a pre-scan of existing racking values and a latch that trips when rear racking reaches
 * maxRacking decide which rows are placed. AssignColorsToInfo fills each record's main and yarn
 * colours.
 */
using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic;

public partial class ProcessUnitBindingOff : ProcessUnitTechnicBase, IProcessUnitBindingOff
{
    /// <summary>
    /// Places the rows of the current tile that carry the given range mark at column xPos, starting
    /// at inRowIndex plus the caller's running offset. yoffsetNext is read and advanced once per
    /// placed row, so consecutive calls stack their rows. The return value counts only rows placed
    /// while yoffsetNext was zero or positive, that is, rows newly inserted rather than reused.
    /// </summary>
    private int AddRowsOfMarkRangeToInsertList(NeedleRangeMark mark, int xPos, int inRowIndex, ref int yoffsetNext)
    {
        // rowCount offsets each placed row from the start row, so rows placed in one call sit on
        // consecutive State rows; numOfRows is the returned count of inserted rows.
        int rowCount = 0;
        int numOfRows = 0;
        // Starts true and is changed only in fast binding-off mode, so outside that mode every
        // matching row is placed.
        var needPlaceForRacks = true;
        // Latch set once a newly marked row reaches the maximum rear racking; after that, only
        // rows that already carry range marks are placed.
        var useOverlayForTm = false;
        // Records whether the row being looked at already had range marks, so that only rows
        // without marks can trip the racking latch.
        var fastBindingOffWithCheck = false;

        var tmpRowOffsetIndex = inRowIndex;
        // Example: inRowIndex 10 with yoffsetNext 3 gives start row 14; with yoffsetNext 0 it
        // stays 10; with yoffsetNext -2 it becomes 9.
        if (yoffsetNext != 0)
        {
            tmpRowOffsetIndex += yoffsetNext;
            // y_offset muss mindestens auf 1 gesetzt sein, sonst werden die bereits eingefügten Zeilen überschrieben
            tmpRowOffsetIndex++;
        }

        var refColorIndex = actRangeInfo.RefColorIndex;
        if (false /* other version: mark == NeedleRangeMark.VJ */)
        {
            var tmpRowData =
                actKeTile.RowList.FirstOrDefault(entry =>
                    entry.SymbolId == SymbolId.KeRegionRangeMarkJoinTechnicOrig);

            if (tmpRowData != null)
            {
                // Finde zurueckreichende Zeile
                // von unten die erste Zeilenmarkierung die bestätigt, dass
                //    1. Zeile im KE enthalten ist oder
                //    2. Zeile ist eine Cp/Transfer/Free Zeile
                var activeRowList = actKeTile.RowList.ToArray();
                var currentRowIndex = Array.FindIndex(activeRowList, i => i.RowIndex == tmpRowData.RowIndex);
                currentRowIndex--;
                while (0 <= currentRowIndex)
                {
                    var tmpRow = actKeTile.RowList[currentRowIndex];
                    if (SymbolId.KeRegionRangeMarkBoundingOff == tmpRow.SymbolId)
                    {
                        break;
                    }
                    if (SymbolId.KeRegionRangeMarkSelvedgeCp == tmpRow.SymbolId)
                    {
                        break;
                    }
                    if (SymbolId.KeRegionRangeMarkCp == tmpRow.SymbolId)
                    {
                        break;
                    }

                    var rowAtIndex = keRegionizedBindingOff.StateData.GetRowByIndex(tmpRow.RowIndex);
                    if (rowAtIndex != null && rowAtIndex.IsKnitRow)
                    {
                        refColorIndex--;
                    }
                    currentRowIndex--;
                }

                var tempRowIndex = tmpRowData.RowIndex;
                foreach (var row in
                         actKeTile.RowList.Where(entry =>
                             entry.RangeMarkRanges != null &&
                             entry.RangeMarkRanges.Any()))
                {
                    if (row.SymbolId == SymbolId.KeRegionRangeMarkJoinTechnicOrig)
                    {
                        refColorIndex++;
                        continue;
                    }

                    var rowRange = row.RangeMarkRanges.First();
                    if (false /* other version: rowRange.RangeMark == NeedleRangeMark.VJ */)
                    {
                        var insertInfo = new RangeInsertInfo
                        {
                            keTile = actKeTile,
                            key = keRegionizedBindingOff.Key
                        };

                        var tmpRowIndex = tmpRowOffsetIndex + rowCount;
                        var length = rowRange.ToNeedle - rowRange.FromNeedle + 1;

                        if (row.SymbolId == SymbolId.KeRegionModuleMarkJoinTechnicTransfer)
                        {
                            if (row.RowIndex < tempRowIndex)
                            {
                                var offsetRow = tempRowIndex - row.RowIndex;
                                tmpRowIndex -= offsetRow;
                                insertInfo.rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(row.RowIndex);
                                insertInfo.rowInState =
                                    State.GetRowByIndex(tmpRowIndex);
                                insertInfo.xPosInKe = rowRange.FromNeedle;
                                insertInfo.xPoxInState = xPos;
                                insertInfo.length = length;
                                if (insertInfo.rowInKe.IsKnitRow)
                                {
                                    var tp = GetColorFromRange(insertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, refColorIndex);
                                    AssignColorsToInfo(insertInfo, tp, refColorIndex);
                                    refColorIndex++;
                                }
                                insertInfo.isInserted = false;
                                insertInfo.hasCp = false;
                                insertInfo.symbol = row.SymbolId;
                                var cpDataPart = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                                if (cpDataPart.Contains(SymbolId.Cp))
                                {
                                    insertInfo.xPosCp = cpDataPart.ToList().FindIndex(e => e == SymbolId.Cp);
                                    insertInfo.hasCp = true;
                                }

                                insertInfo.isVJAvV = this.actRangeInfo.IsVjavV;
                                insertInfo.multiPieceNumber = this.actRangeInfo.MultiPieceNumber;
                                this.ComputeRackingForRow(insertInfo, true);
                                this.insertList.Add(insertInfo);
                            }
                            else
                            {
                                insertInfo.rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(row.RowIndex);
                                insertInfo.rowInState =
                                    State.GetRowByIndex(tmpRowIndex);
                                insertInfo.xPosInKe = rowRange.FromNeedle;
                                insertInfo.xPoxInState = xPos;
                                insertInfo.length = length;
                                if (insertInfo.rowInKe.IsKnitRow)
                                {
                                    var tp = GetColorFromRange(insertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, refColorIndex);
                                    AssignColorsToInfo(insertInfo, tp, refColorIndex);
                                    refColorIndex++;
                                }
                                insertInfo.isInserted = false;
                                insertInfo.hasCp = false;
                                insertInfo.symbol = row.SymbolId;
                                var cpDataPart = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                                if (cpDataPart.Contains(SymbolId.Cp))
                                {
                                    insertInfo.xPosCp = cpDataPart.ToList().FindIndex(e => e == SymbolId.Cp);
                                    insertInfo.hasCp = true;
                                }

                                insertInfo.isVJAvV = this.actRangeInfo.IsVjavV;
                                this.ComputeRackingForRow(insertInfo, true);
                                this.insertList.Add(insertInfo);
                            }
                        }
                        else
                        {
                            if (row.RowIndex < tempRowIndex)
                            {
                                insertInfo.rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(row.RowIndex);
                                insertInfo.hasCp = false;
                                var cpDataPart = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                                if (cpDataPart.Contains(SymbolId.Cp))
                                {
                                    insertInfo.xPosCp = cpDataPart.ToList().FindIndex(e => e == SymbolId.Cp);
                                    insertInfo.hasCp = true;
                                }

                                insertInfo.rowInState = InsertRow(tmpRowIndex,
                                    insertInfo, false, !insertInfo.hasCp);
                                insertInfo.xPosInKe = rowRange.FromNeedle;
                                insertInfo.xPoxInState = xPos;
                                insertInfo.length = length;
                                if (insertInfo.rowInKe.IsKnitRow)
                                {
                                    var tp = GetColorFromRange(insertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, refColorIndex);
                                    AssignColorsToInfo(insertInfo, tp, refColorIndex);
                                    refColorIndex++;
                                }
                                insertInfo.isInserted = true;
                                insertInfo.symbol = row.SymbolId;
                                insertInfo.isVJAvV = this.actRangeInfo.IsVjavV;
                                this.ComputeRackingForRow(insertInfo, false);
                                this.insertList.Add(insertInfo);
                            }
                            else
                            {
                                insertInfo.rowInKe = keRegionizedBindingOff.StateData.GetRowByIndex(row.RowIndex);
                                insertInfo.hasCp = false;
                                var cpDataPart = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                                if (cpDataPart.Contains(SymbolId.Cp))
                                {
                                    insertInfo.xPosCp = cpDataPart.ToList().FindIndex(e => e == SymbolId.Cp);
                                    insertInfo.hasCp = true;
                                }

                                insertInfo.rowInState = InsertRow(tmpRowIndex,
                                    insertInfo, true, !insertInfo.hasCp);
                                insertInfo.xPosInKe = rowRange.FromNeedle;
                                insertInfo.xPoxInState = xPos;
                                insertInfo.length = length;
                                if (insertInfo.rowInKe.IsKnitRow)
                                {
                                    var tp = GetColorFromRange(insertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, refColorIndex);
                                    AssignColorsToInfo(insertInfo, tp, refColorIndex);
                                    refColorIndex++;
                                }
                                insertInfo.isInserted = true;
                                insertInfo.symbol = row.SymbolId;
                                insertInfo.isVJAvV = this.actRangeInfo.IsVjavV;
                                this.ComputeRackingForRow(insertInfo, false);
                                this.insertList.Add(insertInfo);
                            }

                            rowCount++;
                            numOfRows++;
                        }
                    }
                }
            }
        }
        else if (false /* other version: mark == NeedleRangeMark.YF */)
        {
            refColorIndex = 0;
            var skipForOptimization = false;
            foreach (var row in actKeTile.RowList.Where(entry =>
                         entry.RangeMarkRanges != null &&
                         entry.RangeMarkRanges.Any()))
            {
                if (row.SymbolId == SymbolId.KeRegionRangeMarkJoinTechnicOrig)
                {
                    continue;
                }

                var rowRange = row.RangeMarkRanges.FirstOrDefault(r => false /* other version: r.RangeMark == NeedleRangeMark.YF */);
                if (rowRange != null)
                {
                    var insertInfo = new RangeInsertInfo
                    {
                        keTile = actKeTile,
                        key = keRegionizedBindingOff.Key
                    };
                    var tmpRowIndex = tmpRowOffsetIndex + rowCount;
                    var length = rowRange.ToNeedle - rowRange.FromNeedle + 1;

                    var krd = keRegionizedBindingOff.StateData.GetRowByIndex(row.RowIndex);


                      if (isFastBindingOff)
                      {
                          if (krd.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys
                              .Any()) //There are range marks on this row
                          {
                              needPlaceForRacks = false;
                              fastBindingOffWithCheck = true;
                              if (useOverlayForTm)
                              {
                                  needPlaceForRacks = true;
                              }
                          }
                          else //Range marks will be inserted on this row
                          {
                              fastBindingOffWithCheck = false;
                              needPlaceForRacks = true;
                              if (useOverlayForTm && !skipForOptimization)
                              {
                                  needPlaceForRacks = false;
                              }
                          }
                      }
                      if (needPlaceForRacks)
                      {
                          insertInfo.rowInKe = krd;
                          var cpDataPart = insertInfo.rowInKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                          if (cpDataPart.Contains(SymbolId.Cp))
                          {
                              insertInfo.xPosCp = cpDataPart.ToList().FindIndex(e => e == SymbolId.Cp);
                              insertInfo.hasCp = true;
                          }
                          if (yoffsetNext < 0)
                          {
                              insertInfo.rowInState = this.State.GetRowByIndex(tmpRowIndex + 1);
                          }
                          else
                          {
                              insertInfo.rowInState = this.InsertRow(tmpRowIndex, insertInfo, true, !insertInfo.hasCp);
                          }
                          if (isFastBindingOff)
                          {
                              this.SetOutsideFormToInsertedRow(insertInfo.rowInState);
                          }
                          insertInfo.xPosInKe = rowRange.FromNeedle;
                          insertInfo.xPoxInState = xPos;
                          insertInfo.length = length;
                          if (insertInfo.rowInKe.IsKnitRow)
                          {
                              var tp = GetColorFromRange(insertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, refColorIndex);
                              AssignColorsToInfo(insertInfo, tp, refColorIndex);
                              refColorIndex++;
                          }
                          insertInfo.isInserted = true;
                          insertInfo.symbol = row.SymbolId;
                          insertInfo.isVJAvV = actRangeInfo.IsVjavV;
                          insertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
                          ComputeRackingForRow(insertInfo, false);
                          insertList.Add(insertInfo);
                          rowCount++;
                          if (0 <= yoffsetNext)
                          {
                              numOfRows++;
                          }
                          yoffsetNext++;
                          if (isFastBindingOff && Math.Abs(insertInfo.rackingRear) >= Math.Abs(maxRacking) && !fastBindingOffWithCheck)
                          {
                              //maximum racking amount reached ... we can check the rest of the ke for relevance
                              useOverlayForTm = true;
                              skipForOptimization = Math.Abs(insertInfo.rackingRear) == Math.Abs(maxRacking);
                          }
                      }
                }
            }
        }
        else
        {
            // Restarted at zero on each call, so colour cycling begins again for every mark; it is
            // only advanced for knit rows.
            refColorIndex = 0;
            // Set by the pre-scan when the summed racking would pass maxRacking; it then forces
            // rows that already have marks to be placed as well.
            var skipForOptimization = false;
            // Keeps tile order and selects rows with a non-empty range list containing at least
            // one range of this mark. The pattern test drops rows where FirstOrDefault found no
            // matching range.
            var allSteps = actKeTile.RowList.Where(entry =>
                entry.RangeMarkRanges != null &&
                entry.RangeMarkRanges.Any()).Where(
                entry => entry.RangeMarkRanges?.FirstOrDefault(r => r.RangeMark == mark) is { } item && item.RangeMark == mark
            ).ToArray();
            // Racking totals for the pre-scan, split by whether the KE row already has range marks
            // (sumOfRackingbefore) or will receive them (sumOfRacking). Both start at 0 and only
            // non-null values are added, so their .Value below cannot be null.
            sbyte? sumOfRacking = 0;
            sbyte? sumOfRackingbefore = 0;
            // The pre-scan runs only in fast binding-off mode; otherwise skipForOptimization stays
            // false.
            if (isFastBindingOff)
            {
                #region  check if range marks can be applied on rows with existing racking values
                 // Walks the selected rows in order and stops early at the first row missing from
                 // the state data, or at a row that has marks and carries a left or right
                 // maximum-racking instruction. Rows after that point do not add to the sums.
                 for (int i = 0; i < allSteps.Length; i++)
                 {
                     var tmpKrd = keRegionizedBindingOff.StateData.GetRowByIndex(allSteps[i].RowIndex);
                     if (tmpKrd == null)
                     {
                         break;
                     }
                     // Rows without a rear racking value add nothing to either sum.
                     var tmpRacking = tmpKrd.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                     if (tmpRacking.Value != null)
                     {
                         if (tmpKrd.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys
                             .Any()) //There are range marks on this row
                         {
                             if ((RackingMax.Left == tmpRacking.RackingMaxInstruction) || (RackingMax.Right == tmpRacking.RackingMaxInstruction))
                             {
                                 break;
                             }
                             sumOfRackingbefore = (sbyte?)(sumOfRackingbefore + tmpRacking.Value);
                         }
                         else
                         {
                             sumOfRacking = (sbyte?)(sumOfRacking + tmpRacking.Value);
                         }
                     }
                 }
                 // Both sums are doubled and added to the current absolute racking, once with only
                 // the rows still to be marked and once with all rows. Example with maxRacking 12
                 // and actAbsoluteRacking 4: sums 3 and 1 give 10 and 12, so no skip; sums 3 and 2
                 // give 14, so skipForOptimization is set.
                 int tmpAbsoluteRacking = actAbsoluteRacking;
                 if (Math.Abs((sbyte)(tmpAbsoluteRacking + 2 * sumOfRacking).Value) > Math.Abs(maxRacking) ||
                     Math.Abs((sbyte)(tmpAbsoluteRacking + (sumOfRacking + sumOfRackingbefore) * 2).Value) > Math.Abs(maxRacking))
                 {
                     //maximum racking amount is reached
                     skipForOptimization = true;
                 }
                #endregion
            }

            // Main pass: each selected row may produce one insert record, in tile order.
            for (int i = 0; i < allSteps.Length; i++)
            {
                var row = allSteps[i];
                // Rows of this symbol are never placed and do not advance rowCount.
                if (row.SymbolId == SymbolId.KeRegionRangeMarkJoinTechnicOrig)
                {
                    continue;
                }

                // allSteps already guarantees a range with this mark, so this finds it; only the
                // first such range of the row is used.
                var rowRange = row.RangeMarkRanges?.FirstOrDefault(r => r.RangeMark == mark);
                if (rowRange != null)
                {
                    var insertInfo = new RangeInsertInfo
                    {
                        keTile = actKeTile,
                        key = keRegionizedBindingOff.Key
                    };
                    // Example: start row 14 and two rows already placed gives target row 16.
                    var tmpRowIndex = tmpRowOffsetIndex + rowCount;
                    // Needle bounds are inclusive: needles 5 to 9 give length 5.
                    var length = rowRange.ToNeedle - rowRange.FromNeedle + 1;
                    // The KE row supplies the marks check, the knit flag, colours and the source
                    // data for the insert.
                    var krd = keRegionizedBindingOff.StateData.GetRowByIndex(row.RowIndex);

                    // In fast mode the decision is remade for every row: a row that already has
                    // marks is placed only after the latch trips or when the pre-scan asked for
                    // it, and a row without marks is placed only until the latch trips.
                    if (isFastBindingOff)
                    {
                        if (krd.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks).Keys
                            .Any()) //There are range marks on this row
                        {
                            needPlaceForRacks = false;
                            fastBindingOffWithCheck = true;
                            if (useOverlayForTm | skipForOptimization)
                            {
                                needPlaceForRacks = true;
                            }
                        }
                        else //Range marks will be inserted on this row
                        {
                            fastBindingOffWithCheck = false;
                            needPlaceForRacks = true;
                            if (useOverlayForTm)
                            {
                                needPlaceForRacks = false;
                            }
                        }
                    }
                    if (needPlaceForRacks)
                    {
                        insertInfo.rowInKe = krd;
                        // With a negative running offset, an existing State row one below the
                        // target index is reused instead of inserting. Example: inRowIndex 10 and
                        // yoffsetNext -2 give start row 9, so the first row reuses State row 10.
                        if (yoffsetNext < 0)
                        {
                            insertInfo.rowInState = this.State.GetRowByIndex(tmpRowIndex + 1);
                        }
                        else
                        {
                            insertInfo.rowInState = this.InsertRow(tmpRowIndex, insertInfo, true, true);
                        }
                        // In fast mode the placed State row, whether inserted or reused, is passed
                        // to SetOutsideFormToInsertedRow.
                        if (isFastBindingOff)
                        {
                            this.SetOutsideFormToInsertedRow(insertInfo.rowInState);
                        }
                        insertInfo.xPosInKe = rowRange.FromNeedle;
                        insertInfo.xPoxInState = xPos;
                        insertInfo.length = length;
                        // Only knit rows take a colour, so non-knit rows do not use up a slot in
                        // the colour cycle.
                        if (insertInfo.rowInKe.IsKnitRow)
                        {
                            var tp = GetColorFromRange(insertInfo.rowInKe, actKeTile.FromNeedle, actKeTile.ToNeedle, refColorIndex);
                            AssignColorsToInfo(insertInfo, tp, refColorIndex);
                            refColorIndex++;
                        }
                        insertInfo.isInserted = true;
                        insertInfo.symbol = row.SymbolId;
                        insertInfo.isVJAvV = actRangeInfo.IsVjavV;
                        insertInfo.multiPieceNumber = actRangeInfo.MultiPieceNumber;
                        // Called after the positions and colours are set; the latch test below
                        // reads insertInfo.rackingRear after this call.
                        ComputeRackingForRow(insertInfo, false);
                        insertList.Add(insertInfo);
                        // rowCount advances for every placed row, so the next target index moves
                        // down by one. numOfRows counts only inserted rows. yoffsetNext always
                        // advances, which takes a negative offset toward zero and then switches to
                        // inserting.
                        rowCount++;
                        if (0 <= yoffsetNext)
                        {
                            numOfRows++;
                        }
                        yoffsetNext++;
                        // Only a row that did not already carry marks can trip the latch; once
                        // tripped, it stays set for the rest of this call.
                        if (isFastBindingOff && Math.Abs(insertInfo.rackingRear) >= Math.Abs(maxRacking) && !fastBindingOffWithCheck)
                        {
                            //maximum racking amount reached ... we can check the rest of the ke for relevance
                            useOverlayForTm = true;
                        }
                    }
                }
            }
        }
        // Rows that were reused and rows that were skipped are not included.
        return numOfRows;
    }

    /// <summary>
    /// Sets the record's main colour from the first key and picks its yarn colour by trying three
    /// sources in turn.
    /// </summary>
    private void AssignColorsToInfo(RangeInsertInfo insertInfo, Tuple<Key16, Key16> tp, int colorIndex)
    {
        insertInfo.color = tp.Item1;
        var tct = tp.Item1.GetTableColorType();
        // A non-zero second key is taken directly as the yarn colour, and the other sources are
        // not used.
        if (tp.Item2.Key != 0)
        {
            insertInfo.ycolor = tp.Item2;
            return;
        }

        // Verwende die YF-Farbe als YC Farbe bei Tabellentyp YC/Plating/MultiSystem/Technic
        if (TableColorTypes.YarnCarrierColor == tct ||
            TableColorTypes.PlatingYcColor == tct ||
            TableColorTypes.MultiSystemYcColor == tct ||
            TableColorTypes.TechnicColor == tct)
        {
            insertInfo.ycolor.Key = tp.Item1.GetColorKeyMainNumber();
            return;
        }

        // Otherwise the range's yarn colours are cycled by colorIndex. Example: three colours and
        // colorIndex 4 give index 1. With no colours or a negative index, ycolor is left
        // unchanged.
        if (0 <= colorIndex && 0 < actRangeInfo.Ycolors.Count)
        {
            var idx = colorIndex % actRangeInfo.Ycolors.Count;
            insertInfo.ycolor = actRangeInfo.Ycolors[idx];
        }
    }
}
