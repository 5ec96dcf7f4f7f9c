
/*
 * Inserts a KA module into the rows of SrcState around a reference row. PerformInsertFromKA
 * decodes option bits from InsertFromMAMask, resolves the KE visual row, its technic row range and
 * the KA segment, and copies the reference row. It then walks backward over the tile rows before
 * that row and forward over the KA rows after it. Each knitting KA row is paired with the next
 * unused KE row to pick its colors and prune its cycle keys. Shared fields carry state between
 * calls: setAssignPatternRowControlData is cleared only when the destination visual row changes,
 * and a non-empty aAssignListMAPattern repeats the whole pass once per assignment.
 */
namespace Phx.Components.Technic
{
  using Data;
  using Data.PatternData;
  using Data.PatternData.State;
  using Phx.Tools;
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading.Tasks;

  /// <summary>
  ///  CreateUtil for KA
  /// </summary>
  public partial class KACreateUtil : IKACreateUtil
  {
    #region Interface IKACreateUtil

    /// <summary>
    /// Performs the insert from ka.
    /// </summary>
    /// <param name="performInsertData">The perform insert data.</param>
    /// <returns></returns>
    public bool PerformInsertFromKA(IPerformInsertFromKAData performInsertData)
    {
      // Returns false before touching any state while an append count on either side is positive;
      // the insert only proceeds when both counts are zero or below.
      if (0 < appendCountLeft || 0 < appendCountRight)
      {
        return false;
      }

      // Each option is one bit of InsertFromMAMask: 0x10 lets rows come from an assignment's
      // FormIRowData, 0x1 enables control data insertion, 0x2 takes colors from the KA row, and
      // 0x20 and 0x40 set the two no-copy flags. A mask of 0x13 turns on FormIRowData, module
      // color and control data together.
      bool b_UseAssignMAForKa = 0 != (0x10 & performInsertData.InsertFromMAMask);
      int nShiftOffset = 0;
      // Reset at entry and only read after a copy below, so a value left by an earlier call can't
      // mark a row in this one.
      bSplitGNAFlottung = false;
      bool bFilledRows = false;
      bool bFilled = false;
      bool bIsGlobalStartKA = false;

      // These flags are fields and are written before the null check below, so they hold this
      // call's mask even when the method returns false there.
      bInsertRowControlData = 0 != (0x1 & performInsertData.InsertFromMAMask);
      bUseModulColor = 0 != (0x2 & performInsertData.InsertFromMAMask);

      isNoCopyML = 0 != (0x20 & performInsertData.InsertFromMAMask);
      isNoCopySunken = 0 != (0x40 & performInsertData.InsertFromMAMask);

      if (null == performInsertData.IKA || null == performInsertData.DestState)
      {
        return false;
      }

      var arrControlDataKindsAll = ConstDataValues.KEControlDataKindsAllFromKa;

      // setAssignPatternRowControlData remembers which source row uids already received control
      // data; clearing it only when the destination visual row changes means repeated calls for
      // the same visual row insert control data once per uid.
      int nVisualRow = performInsertData.DestKnitRow.VisualRowNumber;
      if (nVisualRow != nLastVisualRow)
      {
        setAssignPatternRowControlData.Clear();
        nLastVisualRow = nVisualRow;
      }

      int nNrOfNeedlesKe = performInsertData.KeData.KeElemData.StateData.NrOfNeedles;

      int nModulPosition = 0;
      // A non-positive KnittingSearchRange falls back to the insert length; the forward pass uses
      // this range to decide whether a KE row knits.
      int nSearchRange = 0 < performInsertData.KnittingSearchRange ? performInsertData.KnittingSearchRange : performInsertData.Length;
      // With tiles and a tile number in range, the module position is always used. Without them,
      // it is used only for a non-default XOffset strictly inside the KE needle count and an
      // insert narrower than the KE. With 24 KE needles, XOffset 5 and Length 10 use
      // ModulPosition, while XOffset 0 or Length 24 leave it at 0.
      if (null != performInsertData.KeData.KeTiles && performInsertData.TileNumber < performInsertData.KeData.KeTiles.Length)
      {
        nModulPosition = performInsertData.ModulPosition;
      }
      else
      {
        if (defaultData.DefaultKeOffsetXValue != performInsertData.XOffset &&
            0 < performInsertData.XOffset && performInsertData.XOffset < nNrOfNeedlesKe &&
            performInsertData.Length < nNrOfNeedlesKe)
        {
          nModulPosition = performInsertData.ModulPosition;
        }
      }
      // The source width is capped to the KE needle count, and the vector width to what fits right
      // of PositionTo: Length 10, Count 5, 200 needles and PositionTo 170 give min(50, 30) = 30.
      int nMaxLenSrc = Math.Min(performInsertData.Length, nNrOfNeedlesKe);
      int nMaxLenVector = Math.Min(performInsertData.Length * performInsertData.Count, SrcState.NrOfNeedles - performInsertData.PositionTo);

      // Maps the logical visual row to its index in this tile's KE tables; every per-tile array
      // below is indexed by it, so an unmapped row aborts.
      if (!performInsertData.KeData.GetVRowIndexFromLogicVRow(performInsertData.VisualRow, performInsertData.TileNumber, out int nVRowIndex))
        return false;

      // Code for ka
      // KeData
      var iRowCycles = performInsertData.DestKnitRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
      // Collects the cycle keys of the destination row that also occur in the KE visual row's
      // cycle list. lstValsCycles stays null when the row has no keys, the KE list is null or
      // nothing matches, and a null list turns off cycle pruning in both passes.
      var iRowCyclesRw = iRowCycles.GetWriteable();
      List<Key16> lstValsCycles = null;
      if (0 != iRowCyclesRw.Keys.Length)
      {
        var lstKeyCyclesKe = performInsertData.KeData.VisualRowsCycles[performInsertData.TileNumber][nVRowIndex];
        if (null != lstKeyCyclesKe)
        {
          foreach (var item in iRowCyclesRw.Keys)
          {
            if (lstKeyCyclesKe.Contains(item))
            {
              if (null == lstValsCycles)
              {
                lstValsCycles = new List<Key16>();
              }

              lstValsCycles.Add(item);
            }
          }
        }
      }
      // The KE technic rows of this visual row run from the first id to an end id. The end is the
      // stored last id when it is not -1, otherwise first + row count - 1; first 12 with 4 rows
      // gives 12..15. The passes never pair KA rows with KE rows outside this range.
      int nVisualRowTechnicRowId = performInsertData.KeData.VisualRowTechnicRowId[performInsertData.TileNumber][nVRowIndex];
      int nVisualRowTechnicRowIdEnd = nVisualRowTechnicRowId;
      if (-1 != performInsertData.KeData.VisualRowLastTechnicRowId[performInsertData.TileNumber][nVRowIndex])
      {
        nVisualRowTechnicRowIdEnd = performInsertData.KeData.VisualRowLastTechnicRowId[performInsertData.TileNumber][nVRowIndex];
      }
      else
      {
        nVisualRowTechnicRowIdEnd = nVisualRowTechnicRowId + performInsertData.KeData.VisualRowRowsCount[performInsertData.TileNumber][nVRowIndex] - 1;
      }

      // The KA segment at PositionFromKa supplies module area types, transfer rows and row
      // pairing; without it the insert returns false.
      KeKaSegment keKaSegment = null;
      var kaArrangementHelper = (KAArrangement)GetKnittingArrData(performInsertData.IKA);
      if(null != kaArrangementHelper)
      {
        keKaSegment = kaArrangementHelper.GetSegAtPos(performInsertData.PositionFromKa);
      }
      if(null == keKaSegment)
      {
        return false;
      }

      int nVisualRowsTechnicReferenceRowId = performInsertData.KeData.VisualRowsTechnicReferenceRowId[performInsertData.TileNumber][nVRowIndex];

      // Color
      ColorCount = performInsertData.KeData.ColorCount;
      // With at least one color, the module colors of the KE reference row go into
      // aColorModulVisualRow. Empty positions are filled from the row before the first technic row
      // when that row is a design row. The color table built before the backward pass compares
      // against these colors.
      if (1 <= ColorCount)
      {
        GetColorValue(performInsertData.KeData.KeElemData.StateData.GetRowByIndex(nVisualRowsTechnicReferenceRowId), nModulPosition, nMaxLenSrc, aColorModulVisualRow, SrcState.NrOfNeedles);

        int nStartRowIndex = performInsertData.KeData.VisualRowTechnicRowId[performInsertData.TileNumber][nVRowIndex];
        IRowData rowData = performInsertData.KeData.KeElemData.StateData.GetRowByIndex(nStartRowIndex);
        IRowData rowDataLast = performInsertData.KeData.KeElemData.StateData.GetPreviousRow(rowData);

        if (null != rowDataLast && rowDataLast.IsDesignRow)
        {
          GetColorForEmptyPosition(rowDataLast, nModulPosition, nMaxLenSrc, aColorModulVisualRow, SrcState.NrOfNeedles);
        }
      }

      // Doubling
      IRowData destRowReferenceKa = performInsertData.KnitRowReferenceKa;
      // Finds the KE rows paired with the KA reference row: nKEIndex starts the forward KE scan
      // and nForKeIndex the backward one. Failure returns false before any row is copied.
      int nRowIndex = performInsertData.KnitRowReferenceKa.RowIndex;
      if (!GetAssociatedRowsOfKeToKa(performInsertData.KeData, performInsertData.TileNumber, nVRowIndex, keKaSegment, nRowIndex, out int nKIndex, out int nKEIndex, out int nForKeIndex))
      {
        return false;
      }

      // bMultiColor becomes true only in Kw state at the start of doubling, when some KE row from
      // max(first technic row, nKEIndex) to the end row has range marks. The forward pass then
      // skips rows from the first transfer or sinking row onward.
      bool bMultiColor = false;
      if (SrcState.IsStateKw)
      {
        if (performInsertData.IsStartDoubling && -1 < nKEIndex)
        {
          for (int nKeId = Math.Max(nVisualRowTechnicRowId, nKEIndex); nKeId <= nVisualRowTechnicRowIdEnd && nKeId < performInsertData.KeData.KeElemData.StateData.NrOfRows; nKeId++)
          {
            IRowData keRow = performInsertData.KeData.KeElemData.StateData.GetRowByIndex(nKeId);
            if (null != keRow)
            {
              var rangeKeys = keRow.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks);
              if (rangeKeys.Keys.Any())
              {
                bMultiColor = true;
                break;
              }
            }
          }
        }
      }

      uint nRowUidSrc = performInsertData.DestKnitRow.RowId;
      int nRowIndexSrc = performInsertData.DestKnitRow.RowIndex;
      int nRowIndexSrcBack = performInsertData.DestKnitRow.RowIndex;
      IRowData ir_Src = performInsertData.DestKnitRow;

      // Without MA pattern assignments, one pass runs on DestKnitRow. With them, each assignment
      // repeats the reference-row copy and both passes, using its own reference row, source row
      // and rear shift.
      int nMAPatternCount = 1;
      bool bMAPattern = false;
      if (0 < aAssignListMAPattern.Count)
      {
        nMAPatternCount = aAssignListMAPattern.Count;
        bMAPattern = true;
      }

      for (int m = 0; m < nMAPatternCount; m++)
      {
        bool bCanCopy = true;
        int nShiftRear = 0;
        if (bMAPattern)
        {
          // The KA row is fetched before the -1 check; a -1 index skips this assignment entirely,
          // including both passes.
          nRowIndex = (int)GetAssignedRefRowI(aAssignListMAPattern.ElementAt(m));
          destRowReferenceKa = performInsertData.IKA.StateData.GetRowByIndex(nRowIndex);

          if (-1 == nRowIndex)
          {
            continue;
          }

          // The first assignment keeps DestKnitRow as source. Later ones look up the source row by
          // the reference uid and move the forward pass's restore point to it.
          if (0 < m)
          {
            ir_Src = SrcState.GetRowByUid(aAssignListMAPattern.ElementAt(m)[nRowIndex].UidRowReference);
            nRowIndexSrcBack = ir_Src.RowIndex;
          }

          nRowUidSrc = aAssignListMAPattern.ElementAt(m)[nRowIndex].UidRow;
          nShiftRear = aAssignListMAPattern.ElementAt(m)[nRowIndex].NAShiftRear;

          // A uid of uint.MaxValue skips only the reference-row copy; the backward and forward
          // passes still run for this assignment.
          if (uint.MaxValue == nRowUidSrc)
          {
            bCanCopy = false;
          }
        }

        if (bCanCopy)
        {
          bool bMark = false;
          // Marking path, taken when ubStateModul is set and either its bit 0 is clear or the
          // segment's area type at the reference row is 0. Only area type 0 with
          // isPatternRowIsKnitRowCanNotUsed false copies with the mark flag and no colors, and
          // that also suppresses the normal copy below.
          if (0 != ubStateModul)
          {
            if (0 == (0x1 & ubStateModul) || keKaSegment.ModulAreaTyp[nRowIndex] == 0)
            {
              if (!isPatternRowIsKnitRowCanNotUsed && null != keKaSegment && keKaSegment.ModulAreaTyp[nRowIndex] == 0)
              {
                bMark = true;
                GetRowDataAndCopyRowData(performInsertData.IKA.StateData, performInsertData.DestState, destRowReferenceKa, ir_Src, performInsertData.PositionFromKa,
                  performInsertData.PositionTo, performInsertData.Length, performInsertData.ModulNr, null, true, performInsertData.Count, performInsertData.OffsetMultipleInsert, performInsertData.PBEnablePosition, nShiftRear, nShiftOffset, 0);
              }

              // Writes needle range marks from iNotKnitElement into SrcState at DeletePositionTo
              // on the original knit row, over at most DeleteLength needles that fit. Technic mode
              // and an empty color are set around the call; afterwards IsTechnicMode is restored
              // and Color is set to null.
              if (isPatternRowIsKnitRowCanNotUsed || bMark || isPatternRowIsNoKnitRowCanNotUsed)
              {
                int nMaxLenVectorMark = Math.Min(performInsertData.DeleteLength, SrcState.NrOfNeedles - performInsertData.DeletePositionTo);

                Position<int> destPosition = new Position<int>(0, 0);
                Position<int> destPosition2 = new Position<int>(performInsertData.DeletePositionTo, performInsertData.OriginalKnitRow.RowIndex);

                bool bIKEIsTechnicMode = ik.IsTechnicMode;
                ik.IsTechnicMode = true;
                ik.Color = Key16.Empty;
                ik.InsertTo(iNotKnitElement.StateData, SrcState, destPosition, destPosition2, nMaxLenVectorMark, 1, NeedleDataKind.NeedleRangeMarks, false, false, EdgingType.Exact, false);
                ik.IsTechnicMode = bIKEIsTechnicMode;
                ik.Color = null;
              }
            }
          }

          // Normal copy of the reference row. With module color, the colors come from the KA
          // reference row at PositionFromKa; otherwise null is passed.
          if (!bMark)
          {
            Key16[][] aColor = null;
            if (bUseModulColor)
            {
              GetColorValue(destRowReferenceKa, performInsertData.PositionFromKa, performInsertData.Length, this.aColor, SrcState.NrOfNeedles);
              CopyColorValue(0, performInsertData.Length, performInsertData.Length * performInsertData.Count, this.aColor);

              aColor = this.aColor;
            }

            bFilledRows = GetRowDataAndCopyRowData(performInsertData.IKA.StateData, performInsertData.DestState, destRowReferenceKa, ir_Src, performInsertData.PositionFromKa,
              performInsertData.PositionTo, performInsertData.Length, performInsertData.ModulNr, aColor, false, performInsertData.Count, performInsertData.OffsetMultipleInsert, performInsertData.PBEnablePosition, nShiftRear, nShiftOffset, 0);
            // Rows that received data are collected in aFilledRows, and bFilled accumulates over
            // every copy of every pass.
            if (bFilledRows)
            {
              aFilledRows.Add(ir_Src);
            }

            bFilled |= bFilledRows;

            // When the split flag is set on return from the copy, the matching work row, if any,
            // is marked as a split row, and the flag is cleared for the next copy.
            if (bSplitGNAFlottung)
            {
              if (dictWorkUidRow.TryGetValue(nRowUidSrc, out ITAssignRow toutRowModify))
              {
                toutRowModify.IsSplitGNAFlottRow = true;
              }

              bSplitGNAFlottung = false;
            }

            // Control data is copied from the KA row once per source uid and visual row. The uid
            // is recorded first, so later rows with the same uid in either pass skip the copy.
            if (bInsertRowControlData && !setAssignPatternRowControlData.Contains(nRowUidSrc))
            {
              setAssignPatternRowControlData.Add(nRowUidSrc);
              ik.InsertControlDataTo(destRowReferenceKa, ir_Src, arrControlDataKindsAll, false, true, false, false);
            }
          }
        }

        // Backward
        nRowIndexSrc--;
        // Row counts of the passes: backward covers the tile rows before the reference row,
        // forward covers every KA row after it. With 20 KA rows, reference row 8 and first row
        // index 3, backward visits KA rows 7 down to 3 (5 rows) and forward visits rows 9 to 19
        // (11 rows).
        int nKaIndexTemp = nRowIndex - 1;
        int nKeIndexTemp = nForKeIndex;
        int nMerge = kaArrangementHelper.KA.StateData.NrOfRows - 1 - nRowIndex;
        int nNrOfRowsPerTile = nRowIndex - kaArrangementHelper.GetKaFirstExcRowIndex();

        // Once set, bIsGlobalStartKA stays true for the rest of the call, and the color balancing
        // then uses each KA row's rear/front shift.
        if (kaArrangementHelper.IsGlobalStartKA)
        {
          bIsGlobalStartKA = true;
        }

        Key16[][] aColorP = aColorSave;
        // On the first assignment only, both rows of aColorLutWork are filled in parallel with the
        // same content; each task writes only its own row and only reads the shared arrays. Entry
        // i holds the saved color at i as ColoNew, and as ColorSet the module color at i mod
        // nMaxLenSrc when that differs from the saved color. With nMaxLenSrc 4 and Count 3, i runs
        // 0..11, stopping early at the smaller table width.
        if (1 <= ColorCount && m < 1)
        {
          int nIteratorForSize = 2;
          int nArrSize = aColorSave[0].Length;
          int nLutSize = aColorLutWork[0].Length;

          Parallel.For(0, nIteratorForSize, nB =>
          {
            int i = 0;
            Key16 ColoCheck;
            for (int nRepeat = 0; nRepeat < performInsertData.Count; nRepeat++)
            {
              for (int nX = 0; nX < nMaxLenSrc; nX++)
              {
                if (i >= nLutSize || i >= nArrSize)
                  break;

                ColoCheck.Key = aColorModulVisualRow[0][nX].Key;

                if (ColoCheck.Key != aColorSave[0][i].Key)
                {
                  aColorLutWork[nB][i].ColorSet = ColoCheck;
                  aColorLutWork[nB][i].ColoNew = aColorSave[0][i];
                }
                else
                {
                  aColorLutWork[nB][i].ColorSet = aColorSave[0][i];
                  aColorLutWork[nB][i].ColoNew = aColorSave[0][i];
                }
                i++;
              }
            }
          });
        }

        // Backward pass. nRow only counts iterations while nKaIndexTemp walks down from the row
        // before the reference, so skipped MA rows still use up an iteration.
        for (int nRow = nNrOfRowsPerTile; 0 < nRow; nRow--)
        {
          IRowData nkaIRowData;
          bool bCalced = false;

          // With assignments, the source row comes from the assignment's uid, or from its
          // FormIRowData when bit 0x10 is set and that row exists; unassigned rows (uint.MaxValue)
          // are skipped. Without assignments, source rows are taken by index, one row further back
          // per iteration.
          if (bMAPattern)
          {
            nRowUidSrc = aAssignListMAPattern[m][nKaIndexTemp].UidRow;
            if (uint.MaxValue == nRowUidSrc)
            {
              nKaIndexTemp--;
              continue;
            }

            if (b_UseAssignMAForKa)
            {
              if (aAssignListMAPattern[m][nKaIndexTemp].FormIRowData != null)
              {
                nkaIRowData = aAssignListMAPattern[m][nKaIndexTemp].FormIRowData;
              }
              else
              {
                nkaIRowData = SrcState.GetRowByUid(nRowUidSrc);
              }
            }
            else
            {
              nkaIRowData = SrcState.GetRowByUid(nRowUidSrc);
            }

            nRowIndexSrc = ir_Src.RowIndex;
          }
          else
          {
            nkaIRowData = SrcState.GetRowByIndex(nRowIndexSrc);
            nRowUidSrc = nkaIRowData.RowId;
          }

          // KA
          IRowData nIRowData = kaArrangementHelper.KaIRowInfoData[nKaIndexTemp].IRowData;

          // KE
          if (IsKnittingInArea(nIRowData, performInsertData.PositionFromKa, performInsertData.Length))
          {
            // Pairs this knitting KA row with the nearest earlier unused KE knit row, no lower
            // than the first technic row. Non-knit and null KE rows are passed over. The matched
            // row is consumed, so the next KA row continues from the row before it.
            for (; -1 != nKeIndexTemp && nKeIndexTemp >= nVisualRowTechnicRowId; nKeIndexTemp--)
            {
              // KE
              IRowData nKeRowData = performInsertData.KeData.KeElemData.StateData.GetRowByIndex(nKeIndexTemp);
              if (null != nKeRowData)
              {
                if (nKeRowData.IsKnitRow)
                {
                  // Cycle pruning: keys from lstValsCycles that this KE row lacks are removed from
                  // the source row's cycles, and null is stored when no keys remain. Matched keys
                  // {A, B}, KE row {A} and source row {A, B, C} leave {A, C}.
                  if (null != lstValsCycles)
                  {
                    var iRowCyclesTarget = nkaIRowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                    var iRowCyclesTargetRw = iRowCyclesTarget.GetWriteable();
                    if (0 != iRowCyclesTargetRw.Keys.Length)
                    {
                      var iKeRowCycles = nKeRowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                      var iModRowCycles = iKeRowCycles.GetWriteable();

                      var lstAllKeys = lstValsCycles.Where(key => !iModRowCycles.Keys.Contains(key)).ToList();
                      if (lstAllKeys.Any())
                      {
                        foreach (var item in lstAllKeys)
                        {
                          if (iRowCyclesTargetRw.Keys.Contains(item))
                          {
                            iRowCyclesTargetRw.Remove(item);
                          }
                        }

                        if (!iRowCyclesTargetRw.Keys.Any())
                        {
                          iRowCyclesTargetRw = null;
                        }

                        nkaIRowData.Set(ControlDataKind.Cycles, iRowCyclesTargetRw);
                      }
                    }
                  }

                  // Color choice, first match wins: KA row colors when module color is on; no
                  // colors for an MA definition row; KE row colors balanced with aColorLutWork
                  // when there are colors; otherwise the saved colors.
                  if (bUseModulColor)
                  {
                    GetColorValue(nIRowData, performInsertData.PositionFromKa, performInsertData.Length, this.aColor, SrcState.NrOfNeedles);
                    CopyColorValue(0, performInsertData.Length, performInsertData.Length * performInsertData.Count, this.aColor);

                    aColorP = this.aColor;
                  }
                  else if (bMAPattern && aAssignListMAPattern[m][nKaIndexTemp].IsDefinitionRow)
                  {
                    aColorP = null;
                  }
                  else if (1 <= ColorCount)
                  {
                    GetColorValue(nKeRowData, nModulPosition, nMaxLenSrc, this.aColor, SrcState.NrOfNeedles);
                    CopyColorValue(0, nMaxLenSrc, nMaxLenVector, this.aColor);

                    // The shift is only looked up for a global start KA and stays 0 otherwise.
                    int nShiftValue = 0;
                    if (bIsGlobalStartKA)
                    {
                      nShiftValue = kaArrangementHelper.GetShiftValue(nKaIndexTemp, IControlDataEnums.NeedleBed.Rear, IControlDataEnums.NeedleBed.Front);
                    }

                    BalanceColors(aColorLutWork, nMaxLenVector, this.aColor, bIsGlobalStartKA, nShiftValue);

                    aColorP = this.aColor;
                  }
                  else
                  {
                    aColorP = aColorSave;
                  }

                  bCalced = true;
                  nKeIndexTemp--;

                  break;
                }
              }
            }
          }

          // When no KE row was paired, because the KA row doesn't knit in the area or the KE rows
          // are used up, the colors come from the KA row itself.
          if (!bCalced)
          {
            GetColorValue(nIRowData, performInsertData.PositionFromKa, performInsertData.Length, this.aColor, SrcState.NrOfNeedles);
            CopyColorValue(0, performInsertData.Length, performInsertData.Length * performInsertData.Count, this.aColor);

            aColorP = this.aColor;
          }

          // The assignment's per-row rear shift replaces that of the reference row; without
          // assignments it stays 0.
          if (bMAPattern)
          {
            nShiftRear = aAssignListMAPattern.ElementAt(m)[nKaIndexTemp].NAShiftRear;
          }

          // Each copy also gets the arrangement's rear/front shift for the KA row's index.
          bFilledRows = GetRowDataAndCopyRowData(performInsertData.IKA.StateData, performInsertData.DestState, nIRowData, nkaIRowData, performInsertData.PositionFromKa,
            performInsertData.PositionTo, performInsertData.Length, performInsertData.ModulNr, aColorP, false, performInsertData.Count, performInsertData.OffsetMultipleInsert, performInsertData.PBEnablePosition, nShiftRear, nShiftOffset,
            kaArrangementHelper.GetShiftValue(nIRowData.RowIndex, IControlDataEnums.NeedleBed.Rear, IControlDataEnums.NeedleBed.Front));
          if (bFilledRows)
          {
            aFilledRows.Add(nkaIRowData);
          }

          bFilled |= bFilledRows;

          if (bInsertRowControlData && !setAssignPatternRowControlData.Contains(nRowUidSrc))
          {
            setAssignPatternRowControlData.Add(nRowUidSrc);
            ik.InsertControlDataTo(nIRowData, nkaIRowData, arrControlDataKindsAll, false, true, false, false);
          }

          nKaIndexTemp--;

          if (!bMAPattern)
          {
            nRowIndexSrc--;
          }
        }

        // The forward pass restarts one row after the source reference row, from the KE index
        // paired with the reference row and with the saved colors.
        nRowIndexSrc = nRowIndexSrcBack;
        nRowIndexSrc++;

        // Vorwaerts
        nKaIndexTemp = nRowIndex + 1;
        nKeIndexTemp = nKEIndex;
        aColorP = aColorSave;

        for (int nRow = 0; nRow < nMerge; nRow++)
        {
          IRowData nkaIRowData;
          bool bCalced = false;

          // Same source-row choice as the backward pass, moving one row further forward per
          // iteration.
          if (bMAPattern)
          {
            nRowUidSrc = aAssignListMAPattern[m][nKaIndexTemp].UidRow;
            if (uint.MaxValue == nRowUidSrc)
            {
              nKaIndexTemp++;
              continue;
            }

            if (b_UseAssignMAForKa)
            {
              if (aAssignListMAPattern[m][nKaIndexTemp].FormIRowData != null)
              {
                nkaIRowData = aAssignListMAPattern[m][nKaIndexTemp].FormIRowData;
              }
              else
              {
                nkaIRowData = SrcState.GetRowByUid(nRowUidSrc);
              }
            }
            else
            {
              nkaIRowData = SrcState.GetRowByUid(nRowUidSrc);
            }

            nRowIndexSrc = ir_Src.RowIndex;
          }
          else
          {
            nkaIRowData = SrcState.GetRowByIndex(nRowIndexSrc);
            nRowUidSrc = nkaIRowData.RowId;
          }

          // KA
          IRowData nIRowData = kaArrangementHelper.KaIRowInfoData[nKaIndexTemp].IRowData;

          // Transfer Start
          if (SrcState.IsStateKw && bMultiColor)
          {
            // In multicolor doubling, KA rows at or after the first transfer row or the first
            // cast-off sinking row are collected in aNoTransferStartRows and not copied, and each
            // of those indices only counts from 3. With first transfer row 6 and sinking row -1,
            // index 5 is copied and 7 is skipped.
            int nFirstTransferRowIndex = keKaSegment.GetFirstTransferRow(true);
            int nFirstSinkingLoopRowIndex = keKaSegment.GetFirstCastOffLoopSinkingRow();
            if (3 <= nFirstTransferRowIndex && nFirstTransferRowIndex <= nKaIndexTemp ||
              3 <= nFirstSinkingLoopRowIndex && nFirstSinkingLoopRowIndex <= nKaIndexTemp)
            {
              aNoTransferStartRows.Add(nkaIRowData);
              nKaIndexTemp++;
              continue;
            }
          }

          if (IsKnittingInArea(nIRowData, performInsertData.PositionFromKa, performInsertData.Length))
          {
            // Unlike the backward pass, a KE row is paired when it knits within nModulPosition and
            // the search range, up to the last technic row; rows that don't are passed over and
            // consumed.
            for (; -1 != nKeIndexTemp && nKeIndexTemp <= nVisualRowTechnicRowIdEnd; nKeIndexTemp++)
            {
              // KE
              IRowData nKeRowData = performInsertData.KeData.KeElemData.StateData.GetRowByIndex(nKeIndexTemp);
              if (null != nKeRowData && IsKnittingInArea(nKeRowData, nModulPosition, nSearchRange))
              {
                if (null != lstValsCycles)
                {
                  var iRowCyclesTarget = nkaIRowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                  var iRowCyclesTargetRw = iRowCyclesTarget.GetWriteable();
                  if (0 != iRowCyclesTargetRw.Keys.Length)
                  {
                    var iKeRowCycles = nKeRowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                    var iModRowCycles = iKeRowCycles.GetWriteable();

                    var lstAllKeys = lstValsCycles.Where(key => !iModRowCycles.Keys.Contains(key)).ToList();
                    if (lstAllKeys.Any())
                    {
                      foreach (var item in lstAllKeys)
                      {
                        if (iRowCyclesTargetRw.Keys.Contains(item))
                        {
                          iRowCyclesTargetRw.Remove(item);
                        }
                      }

                      if (!iRowCyclesTargetRw.Keys.Any())
                      {
                        iRowCyclesTargetRw = null;
                      }

                      nkaIRowData.Set(ControlDataKind.Cycles, iRowCyclesTargetRw);
                    }
                  }
                }

                // This KA row's enable flags, when present, limit the search of AnyColorInRange,
                // which starts at PositionTo + XOffsetColorSearchRange.
                bool[] XOffsetColorSearchRangeWithinRange = null;
                if (null != performInsertData.PBEnablePosition && nKaIndexTemp < performInsertData.PBEnablePosition.Length)
                {
                  XOffsetColorSearchRangeWithinRange = performInsertData.PBEnablePosition[nKaIndexTemp];
                }

                // Same color order as the backward pass, except that an MA row also gets no colors
                // when its source row already has a color in the searched range.
                if (bUseModulColor)
                {
                  GetColorValue(nIRowData, performInsertData.PositionFromKa, performInsertData.Length, this.aColor, SrcState.NrOfNeedles);
                  CopyColorValue(0, performInsertData.Length, performInsertData.Length * performInsertData.Count, this.aColor);

                  aColorP = this.aColor;
                }
                else if (bMAPattern && (aAssignListMAPattern[m][nKaIndexTemp].IsDefinitionRow ||
                  AnyColorInRange(nkaIRowData, performInsertData.PositionTo + performInsertData.XOffsetColorSearchRange, XOffsetColorSearchRangeWithinRange, performInsertData.Length)))
                {
                  aColorP = null;
                }
                else if (1 <= ColorCount)
                {
                  GetColorValue(nKeRowData, nModulPosition, nMaxLenSrc, this.aColor, SrcState.NrOfNeedles);
                  CopyColorValue(0, nMaxLenSrc, nMaxLenVector, this.aColor);

                  int nShiftValue = 0;
                  if (bIsGlobalStartKA)
                  {
                    nShiftValue = kaArrangementHelper.GetShiftValue(nKaIndexTemp, IControlDataEnums.NeedleBed.Rear, IControlDataEnums.NeedleBed.Front);
                  }

                  BalanceColors(aColorLutWork, nMaxLenVector, this.aColor, bIsGlobalStartKA, nShiftValue);
                  aColorP = this.aColor;
                }
                else
                {
                  aColorP = aColorSave;
                }

                bCalced = true;
                nKeIndexTemp++;

                break;
              }
            }
          }

          // Unpaired KA rows take their own colors, as in the backward pass.
          if (!bCalced)
          {
            GetColorValue(nIRowData, performInsertData.PositionFromKa, performInsertData.Length, this.aColor, SrcState.NrOfNeedles);
            CopyColorValue(0, performInsertData.Length, performInsertData.Length * performInsertData.Count, this.aColor);

            aColorP = this.aColor;
          }

          if (bMAPattern)
          {
            nShiftRear = aAssignListMAPattern.ElementAt(m)[nKaIndexTemp].NAShiftRear;
          }

          bFilledRows = GetRowDataAndCopyRowData(performInsertData.IKA.StateData, performInsertData.DestState, nIRowData, nkaIRowData, performInsertData.PositionFromKa,
            performInsertData.PositionTo, performInsertData.Length, performInsertData.ModulNr, aColorP, false, performInsertData.Count, performInsertData.OffsetMultipleInsert, performInsertData.PBEnablePosition, nShiftRear, nShiftOffset,
            kaArrangementHelper.GetShiftValue(nIRowData.RowIndex, IControlDataEnums.NeedleBed.Rear, IControlDataEnums.NeedleBed.Front));
          if (bFilledRows)
          {
            aFilledRows.Add(nkaIRowData);
          }

          bFilled |= bFilledRows;

          if (bInsertRowControlData && !setAssignPatternRowControlData.Contains(nRowUidSrc))
          {
            setAssignPatternRowControlData.Add(nRowUidSrc);
            ik.InsertControlDataTo(nIRowData, nkaIRowData, arrControlDataKindsAll, false, true, false, false);
          }

          nKaIndexTemp++;

          if (!bMAPattern)
          {
            nRowIndexSrc++;
          }
        }
      }

      // Returns true once all passes have run, whether or not any row received data.
      return true;
    }

    /// <summary>
    /// Gets the perform insert from ka data.
    /// </summary>
    /// <returns></returns>
    public IPerformInsertFromKAData GetPerformInsertFromKAData()
    {
      // A new, empty data object on every call.
      return new PerformInsertFromKAData();
    }

    /// <summary>
    /// Gets the color lut i.
    /// </summary>
    /// <param name="nSizex">The n sizex.</param>
    /// <returns></returns>
    public IColorLut[][] GetColorLutI(int nSizex)
    {
      // Two rows of nSizex entries, each a separate ColorLut, matching the two-row shape of the
      // color table filled in PerformInsertFromKA. nSizex 0 gives empty rows, and a negative size
      // throws OverflowException.
      IColorLut[][] _work = new IColorLut[2][];

      _work[0] = new IColorLut[nSizex];
      _work[1] = new IColorLut[nSizex];

      for (int i = 0; i < 2; i++)
      {
        for (int k = 0; k < nSizex; k++)
        {
          _work[i][k] = new ColorLut();
        }
      }

      return _work;
    }

    /// <summary>
    /// Checks the size of the table key.
    /// </summary>
    /// <param name="usKey16">The us key16.</param>
    public void CheckTableKeySize(ushort usKey16)
    {
      // Does nothing when no needle data is in use.
      if (null != ikeNeedleDataUsed)
      {
        ikeNeedleDataUsed.CheckTableKeySize(usKey16);
      }
    }

    /// <summary>
    /// Gets the start kekeys.
    /// </summary>
    /// <returns></returns>
    public KeKey16[] GetStartKEKeys()
    {
      // Filled lazily by the out overload on the first call, and the cached array itself is
      // returned; if that overload leaves it null, the next call tries again.
      if (null == pusModulNrAnfang)
      {
        GetStartKEKeys(out pusModulNrAnfang);
      }

      return pusModulNrAnfang;
    }

    /// <summary>
    /// Gets the rows jc symbols.
    /// </summary>
    /// <returns></returns>
    public List<(IRowData, int)> GetRowsJcSymbols()
    {
      // Returns the field itself, so callers see and change the same list.
      return rowsContainJcSymbols;
    }

    /// <summary>
    /// Gets the count start row.
    /// </summary>
    /// <param name="srcIRowDatas">The source irrow datas.</param>
    /// <param name="fromRowIndex">From index of the row.</param>
    /// <param name="toRowIndex">To row index.</param>
    /// <param name="keysStart">The keys start.</param>
    /// <param name="vecRowStartKArr">The vec row start k arr.</param>
    /// <returns></returns>
    public int GetCountStartRow(IRowData[] srcIRowDatas, int fromRowIndex, int toRowIndex, KeKey16[] keysStart, out List<int> vecRowStartKArr)
    {
      // Counts the leading rows from fromRowIndex to toRowIndex inclusive that carry a start key,
      // stopping at the first row that doesn't. A null key table returns 0 with a null list, and
      // from > to returns 0 with an empty list.
      int nNrOfRowStart = 0;

      vecRowStartKArr = null;

      if (null == keysStart)
      {
        return 0;
      }

      vecRowStartKArr = new List<int>();
      int keysStartSize = keysStart.Length;

      for (int nRowIndex = fromRowIndex; nRowIndex <= toRowIndex; nRowIndex++)
      {
        IRowData rowData = srcIRowDatas[nRowIndex];
        // A row counts when some nonzero KeKey k is below the table length and keysStart[k].Key
        // equals k. With 5 table entries and keysStart[2].Key == 2, a row with keys {0, 2} counts,
        // while a row with {7} ends the scan.
        if (!rowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).ToArray().Where(item => item.Key != 0 && item.Key < keysStartSize && item.Key == keysStart[item.Key].Key).Any())
        {
          break;
        }

        // Records the visual row number of each counted row, so the list length equals the
        // returned count.
        vecRowStartKArr.Add(rowData.VisualRowNumber);
        nNrOfRowStart++;
      }

      return nNrOfRowStart;
    }

    #endregion
  }
}
