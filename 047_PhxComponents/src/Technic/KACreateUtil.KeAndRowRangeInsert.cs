/*
 * Inserts a knitting element's state data into the arrangement held in KacArr, and separately
 * inserts and fills ranges of rows in a state. InsertSegAndKEToKA first makes room: GetInsertCol
 * clamps the width and picks the column, new needles are added, and InsertKEToKA then runs with
 * the clamped width. InsertKEToKA resolves the element, copies its lead rows into destination
 * indices 1 and 2, marks source row and protection flags, and inserts the technic row range, in
 * group mode once per group with border rows taken from the arrangement object. Flags and border
 * uids on ik are set before each insert and reset afterwards, so the order of these assignments
 * matters. InsertRowRange adds rows to a state and fills them from reference rows and row info.
 */
namespace Phx.Components.Technic
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using Phx.Components.Data;
  using Phx.Components.Data.PatternData;
  using Phx.Components.Data.PatternData.KnittingElements;
  using Phx.Components.Data.PatternData.PatternProject;
  using Phx.Components.Data.PatternData.State;

  public partial class KACreateUtil : IKACreateUtil
  {
    /// <summary>
    /// Returns without changes when the element cannot be resolved or a row index falls outside the
    /// element's visual-to-technic table. The knitting element assignment is recorded only when the
    /// method runs to its end. A lowerBorderRowUid or upperBorderRowUid of -1 means no border.
    /// </summary>
    public void InsertKEToKA(uint keuint, IRegionizedModuleData keItem, int nVRow, int col, bool isColorAlignment, KeTile keTile = null, int colKe = 0, int length = -1, bool bIgnoreNaNotRows = false, bool hasWriteXYSrcOffsetData = false, int lowerBorderRowUid = -1, int upperBorderRowUid = -1, bool considerGroup = false)
    {
      IKEIStruct insts;
      // The lock covers only the factory call; the returned instance is local to this call.
      lock (this)
      {
        insts = DependencyInjectionFactory.GetInstance<IKEIStruct>();
      }
      // Reset at the start of every insert; nothing later in this method sets it again.
      ik.HasIgnoreEmptyRowsForRowComparison = false;

      insts.DestStateData = this.KacArr.StateData;
      insts.KEStateData = keItem.StateData;
      insts.KETile = keTile;

      // Without a tile, tile index 0 is used for every lookup in VisualRowTechnicRowId.
      var nTiles = insts.KETile?.TileNumber ?? 0;
      var length2 = keItem.StateData.NrOfNeedles;
      var nVRow2 = nVRow;      // number of row (vis, tech) to insert (e.g. first tech row could start with 3 or more (to be computed later)
      // nVRow2 is replaced for design modules and advanced by three for technic modules, so the
      // requested row is kept here for the source-row fill further down.
      var nVRow3 = nVRow;        // last row

      // Width clipping example: element of 40 needles, length 10, colKe 35 gives min(40,10)=10,
      // then min(10,40-35)=5. The default length of -1 and a colKe of 0 leave the width unclipped.
      if (0 < length)
      {
        length2 = Math.Min(length2, length);
      }

      if (0 < colKe)
      {
        length2 = Math.Min(length2, keItem.StateData.NrOfNeedles - colKe);
      }

      ik.IsColorAlignment = isColorAlignment;
      // Lookup order: dictKe, then dictNaKe, then compute it with CalculateRegionizedKeToDict and
      // retry dictKe only; if it is still missing, nothing is inserted.
      var found = this.dictKe.TryGetValue(keuint, out IKeData keObj);
      if (!found)
      {
        found = this.dictNaKe.TryGetValue(keuint, out keObj);
        if (!found)
        {
          CalculateRegionizedKeToDict(keItem);
          found = this.dictKe.TryGetValue(keuint, out keObj);
        }
      }

      if (!found)
      {
        return;
      }

      // Destination row index that receives the element's first copied row; index 1 receives the
      // repeat row, when there is one.
      const int idxCompFrontStart = 2;

      // Reuses the arrangement object stored for KacArr, or creates one and registers it under the
      // arrangement's key.
      var karrObj = GetKnittingArrData(KacArr);
      if (karrObj == null)
      {
        karrObj = GetKARRObject();
        if (karrObj != null)
        {
          karrObj.KA = KacArr;
          InsertKnittingArrToList(karrObj.KA.Key.Key, karrObj);
        }
      }
      // The later call with false reads a row index back from this object, with -1 meaning none.
      karrObj.GetKnitRowReferenceId(true);

      Position<int> posFrom;
      Position<int> posTo;

      // Everything done, determine if tech or normal module

      if (0 < keObj.KeElemData.StateData.NrOfDesignRows
          && nVRow2 <= keObj.KeElemData.StateData.NrOfDesignRows
          && keObj.HandlingAsDrawingModul)
      {
        // Drawing-module path: taken only when the element has design rows, the requested row lies
        // within them and the element is handled as a drawing module. It copies a single row into
        // index 2 and writes no repeat row.
        ik.IsTechnicMode = false;
        ik.UseTransparency = false;
        {
          // Source row is one before the table entry; for example, an entry of 5 copies row 4.
          posFrom = new Position<int>(colKe, keObj.VisualRowTechnicRowId[nTiles][nVRow2] - 1);
          posTo = new Position<int>(col, idxCompFrontStart);
          ik.InsertTo(insts.KEStateData, insts.DestStateData, posFrom, posTo, length2, 1, AllNeedleDataKinds, false, true, EdgingType.Exact, false);
        }
      }
      else
      {
        ik.IsTechnicMode = false;
        ik.UseTransparency = false;
        // Design technic module: the requested row is mapped to a tile and a row inside it; a
        // failed mapping or an out-of-range tile or row stops the insert. The repeat row is still
        // taken from the original tile before nTiles is switched.
        if (keObj.IsDesignTechnicModule())
        {
          if (!keObj.GetTileNumberAndVRowIndex(nVRow2, out var nKe2Tile, out var nNewVRow))
          {
            return;
          }

          if (nKe2Tile >= keObj.NumberTiles
              || nNewVRow >= keObj.VisualRowTechnicRowId[nKe2Tile].Length)
          {
            return;
          }
          {
            // The repeat row is written to index 1 only when it is a valid index into the tile's
            // table; a negative value skips it.
            var repeatRow = keObj.GetAssociatedRepeatRow(nTiles);
            if ((0 <= repeatRow)
                && (repeatRow < keObj.VisualRowTechnicRowId[nTiles].Length))
            {
              posFrom = new Position<int>(colKe, keObj.VisualRowTechnicRowId[nTiles][repeatRow]);
              posTo = new Position<int>(col, 1);
              ik.InsertTo(insts.KEStateData, insts.DestStateData, posFrom, posTo, length2, 1, AllNeedleDataKinds, false, true, EdgingType.Exact, false);
            }
          }
          // From here on nTiles and nVRow2 name the mapped tile and row, so the jump and the range
          // lookup below use them.
          nTiles = nKe2Tile;
          nVRow2 = nNewVRow;
          posFrom = new Position<int>(colKe, keObj.VisualRowTechnicRowId[nTiles][nVRow2] - 1);
          posTo = new Position<int>(col, idxCompFrontStart);
          ik.InsertTo(insts.KEStateData, insts.DestStateData, posFrom, posTo, length2, 1, AllNeedleDataKinds, false, true, EdgingType.Exact, false);
        }
        else
        {
          {
            var repeatRow = keObj.GetAssociatedRepeatRow(nTiles);
            if ((0 <= repeatRow)
                && (repeatRow < keObj.VisualRowTechnicRowId[nTiles].Length))
            {
              posFrom = new Position<int>(colKe, keObj.VisualRowTechnicRowId[nTiles][repeatRow]);
              posTo = new Position<int>(col, 1);
              ik.InsertTo(insts.KEStateData, insts.DestStateData, posFrom, posTo, length2, 1, AllNeedleDataKinds, false, true, EdgingType.Exact, false);
            }
          }

          // search row for e.g. a duplicate module
          var searchRow = keObj.GetAssociatedSearchRow(nTiles);
          // A negative search row falls back to the requested visual row; a row past the table's
          // end stops the insert before index 2 is written.
          if (searchRow < 0)
          {
            searchRow = nVRow2;
          }
          if (searchRow >= keObj.VisualRowTechnicRowId[nTiles].Length)
          {
            return;
          }
          {
            // Unlike the drawing and design paths, the table entry is used as it stands, without
            // the minus one.
            posFrom = new Position<int>(colKe, keObj.VisualRowTechnicRowId[nTiles][searchRow]);
            posTo = new Position<int>(col, idxCompFrontStart);
            ik.InsertTo(insts.KEStateData, insts.DestStateData, posFrom, posTo, length2, 1, AllNeedleDataKinds, false, true, EdgingType.Exact, false);
          }
        }
      }

      // Every path wrote its first row to index 2, so the source-row marking applies there.
      // Example: col 10, width 5, nVRow 7 fills columns 10 to 14 with 7.
      var row = insts.DestStateData.GetRowByIndex(idxCompFrontStart);
      var sourceRow = row.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
      var startcol = posTo.X;
      var spanlen = length2;
      sourceRow.Fill(startcol, spanlen, (uint)nVRow3);
      row.Set(NeedleDataKind.SourceRow, sourceRow);

      // Plain technic module: skip three rows forward in the table. Example: nVRow2 0 becomes 3; a
      // table of length 3 then ends the insert before the range is copied.
      if (!keObj.HandlingAsDrawingModul
          && !keObj.IsDesignTechnicModule())
      {
        nVRow2 += 3;     // Jump to the last tech row
        if (nVRow2 >= keObj.VisualRowTechnicRowId[nTiles].Length)
        {
          return;
        }
        if (keObj.VisualRowRowConnection[nTiles][nVRow2] != null)
        {
          // Flag value 1 by default, value 2 when the tile reports HasAnyRepColorEdge as true; a
          // tile index beyond KeTiles keeps value 1.
          var flag = 0x1;
          if (nTiles < keObj.KeTiles.Length)
          {
            var keTileObj = keObj.KeTiles[nTiles];
            if (((keTileObj != null) && keTileObj.HasAnyRepColorEdge.HasValue)
                && keTileObj.HasAnyRepColorEdge.Value)
            {
              flag = 0x2;
            }
          }
          var protEven = row.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag).GetWriteable();
          protEven.Fill(startcol, spanlen, (byte)flag);
          row.Set(NeedleDataKind.ProtectionFlag, protEven);
        }
        // Only the X of posFrom (colKe) is read later, for the position entries; its Y is not used
        // again.
        posFrom = new Position<int>(colKe, keObj.VisualRowTechnicRowId[nTiles][nVRow2]);
      }
      else
      {
        // jump turning row (only MAR)
        if (keObj.VisualRowRowConnection[nTiles][nVRow2] != null)
        {
          // Drawing and design modules always use flag value 1, skip the tile check and do not
          // advance nVRow2.
          var flag = 0x1;
          var protEven = row.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag).GetWriteable();
          protEven.Fill(startcol, spanlen, (byte)flag);
          row.Set(NeedleDataKind.ProtectionFlag, protEven);
        }
      }

      // all active positions are already known -> avoid repeated computing
      insts.KEIPosInsert = null;
      insts.UseTransparency = true;
      insts.SetAllActivePos(NeedleTransparency.InsideForm);        // don't use transparency while getting active pos

      // This bound also covers the drawing path, where nVRow2 was not checked against the table
      // before.
      if (nVRow2 >= keObj.VisualRowTechnicRowId[nTiles].Length)
      {
        return;
      }

      IList<IRowData> rowRange;
      int n_row;

      // Without a tile the range is looked up by the row id at the table entry; with a tile, by
      // the table value itself together with the tile. A null range ends the insert before the ik
      // flags are switched to technic mode.
      if (insts.KETile == null)
      {
        var rowId = insts.KEStateData.GetRowByIndex(keObj.VisualRowTechnicRowId[nTiles][nVRow2]).RowId;
        rowRange = ik.GetVisRowRange(insts.KEStateData, rowId, RowDataType.TechnicRowType, out n_row);
      }
      else
      {
        var tileRow = keObj.VisualRowTechnicRowId[nTiles][nVRow2];
        rowRange = ik.GetVisRowRange(insts.KEStateData, insts.KETile, tileRow, RowDataType.TechnicRowType, out n_row);
      }

      if (rowRange == null)
      {
        return;
      }

      // set all other transparent
      IList<IRowData> aRowRangeAll = new List<IRowData>();
      // With bIgnoreNaNotRows, a row is skipped when every column in the span is empty or NANot on
      // both beds; otherwise in group mode a row is skipped when any span column holds a
      // needle-allocation symbol. Kept rows are made transparent, or collected for group handling.
      // Example: colKe 2 and width 3 check columns 2, 3 and 4.
      foreach (var rowData in rowRange)
      {
        // A true value skips the row through the continue below.
        var bInsertRow = bIgnoreNaNotRows;
        if (bIgnoreNaNotRows)
        {
          for (var u = colKe; u < (colKe + length2); u++)
          {
            // PlaceKE -> don't check background color
            if (!NeedleActionIdExtensionInData.IsEmptyOrNANot(rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)[u]) || !NeedleActionIdExtensionInData.IsEmptyOrNANot(rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)[u]))
            {
              bInsertRow = false;
              break;
            }
          }
        }
        else if (considerGroup)          // e.g. row with symbol A, if symbol A is available (render symbol and mixed one together)
        {
          rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var buffer);
          for (var u = colKe; u < (colKe + length2); u++)
          {
            if (((SymbolId?)buffer[u]).IsNeedleAllocationSymbol())
            {
              bInsertRow = true;
              break;
            }
          }
        }

        if (bInsertRow)
        {
          continue;
        }

        if (considerGroup)
        {
          // look for others e.g. mixed symbol group A,B
          (aRowRangeAll ??= new List<IRowData>()).Add(rowData);
        }
        else
        {
          insts.ActivePositions(rowData, colKe, length2, NeedleTransparency.Transparent);
        }
      }

      // Border uids start at -1 and take the caller's values only when these are not -1.
      ik.IsTechnicMode = true;
      ik.LowerBorderRowUid = -1;
      ik.UpperBorderRowUid = -1;
      if (-1 != lowerBorderRowUid)
      {
        ik.LowerBorderRowUid = lowerBorderRowUid;
      }
      if (-1 != upperBorderRowUid)
      {
        ik.UpperBorderRowUid = upperBorderRowUid;
      }

      // compute insert row position to get additional rows
      var nPosY = 1 - nVRow2;
      // Example: nVRow2 0 gives nPosY 1 and an insert row of 3; nVRow2 1 gives 0; nVRow2 4 gives
      // -3.
      var nPositionInsert = ((0 <= nPosY) ? ((0 < nPosY) ? 3 : 0) : nPosY);
      insts.XYTo = new Position<int>(col, nPositionInsert);
      insts.KEIPosInsert = new List<IKEIPositions>();
      lock (this)
      {
        // The single position entry carries only the source column and the width; both -1
        // coordinates are passed as they stand.
        var insPosA = DependencyInjectionFactory.GetInstance<IKEIPositions>();
        insPosA.XYFrom = new Position<int>(posFrom.X, -1);
        insPosA.XYTo = new Position<int>(-1, -1);
        insPosA.SpanLength = length2;
        insts.KEIPosInsert.Add(insPosA);
      }

      // No return follows this point, so the saved value is always restored when it was forced.
      var bSave = ik.HasWriteXYSrcOffsetData; // nW/a if NA_front progresses (don't write source position again)
      if (hasWriteXYSrcOffsetData)
      {
        ik.HasWriteXYSrcOffsetData = true;  // write anyway
      }

      // Both branches select AllNeedleDataKinds, so the state kind does not change the kinds
      // copied.
      var kindOfAll = SrcState.IsStateKw ? AllNeedleDataKinds : AllNeedleDataKinds;
      var groupInserted = false;
      if (considerGroup)
      {
        // This dereferences KETile without a null check. Group mode therefore expects a tile.
        if (insts.KETile.AttribValues.Group != null)
        {
          // Stays true for both group inserts and is set back to false once they are done.
          ik.HasIgnoreTransparentAreaForRowComparison = true;

          // chkCount decides whether the first collected row is set to InsideForm after the first
          // insert. It is set when more than one row was collected, or when the single row's rear
          // racking is unknown, transparent, or zero or null.
          var chkCount = false;
          if (1 < aRowRangeAll.Count)
          {
            insts.ActivePositions(aRowRangeAll.FirstOrDefault(), colKe, length2, NeedleTransparency.Transparent);
            chkCount = true;
          }
          else if (1 == aRowRangeAll.Count)
          {
            var rowDataAll = aRowRangeAll.FirstOrDefault();
            var tmpRack = (IControlDataRackingRearValue)rowDataAll.GetOrDefault(ControlDataKind.RackingRearValue);
            if (tmpRack.IsUnknown || tmpRack.IsTransparent || (0 == (tmpRack.Value ?? 0)))
            {
              chkCount = true;
            }
          }
          // First insert targets the LAR group. Its start row replaces the caller's lower border
          // only when the caller gave none or the caller's row lies at a lower index; the forward
          // connection row becomes the upper border.
          if (karrObj.GetBorderRows(ModulGroup.groupLAR, out var initValue, out var initConnectionFwd, out var initConnectionBwd))
          {
            IRowData lowerBorderRow = null;
            if (-1 != lowerBorderRowUid)
            {
              lowerBorderRow = karrObj.KA.StateData.GetRowByUid((uint)lowerBorderRowUid);
            }
            if (initValue != null)
            {
              if (lowerBorderRow != null)
              {
                if (lowerBorderRow.RowIndex < initValue.RowIndex)
                {
                  ik.LowerBorderRowUid = (int)initValue.RowId;
                }
              }
              else
              {
                ik.LowerBorderRowUid = (int)initValue.RowId;
              }
            }
            if (initConnectionFwd != null)
            {
              ik.UpperBorderRowUid = (int)initConnectionFwd.RowId;
            }
          }
          // After the insert, the first and last rows of the inserted range are stored on the
          // arrangement object for that group.
          ik.InsertTo(insts, 1, kindOfAll, false, EdgingType.Exact);
          {
            var firstLar = -1;
            var firstLast = -1;
            if (insts.GetFirstAndLastRowOfInsertedNa(out firstLar, out firstLast))
            {
              karrObj.SetFirstAndLastRow(ModulGroup.groupLAR, karrObj.KA.StateData.GetRowByIndex(firstLar), karrObj.KA.StateData.GetRowByIndex(firstLast));
            }
          }
          // A fresh position list with the same single entry is needed for the second insert.
          insts.KEIPosInsert = new List<IKEIPositions>();
          lock (this)
          {
            var insPosB = DependencyInjectionFactory.GetInstance<IKEIPositions>();
            insPosB.XYFrom = new Position<int>(posFrom.X, -1);
            insPosB.XYTo = new Position<int>(-1, -1);
            insPosB.SpanLength = length2;
            insts.KEIPosInsert.Add(insPosB);
          }

          // set all others transparent (last row previous group)
          foreach (var rowData in aRowRangeAll)
          {
            if (chkCount)
            {
              insts.ActivePositions(rowData, colKe, length2, NeedleTransparency.InsideForm);
              chkCount = false;
            }
            else
            {
              insts.ActivePositions(rowData, colKe, length2, NeedleTransparency.Transparent);
            }
          }
          // Before the second insert, the upper border goes back to -1 without the caller's value,
          // while the lower border returns to the caller's value.
          ik.LowerBorderRowUid = -1;
          ik.UpperBorderRowUid = -1;
          if (-1 != lowerBorderRowUid)
          {
            ik.LowerBorderRowUid = lowerBorderRowUid;
          }
          // Group1 selects groupG1; any other group value selects groupG2.
          var modulGroup = (AttribGroup.Group1 == insts.KETile.AttribValues.Group.GetValueOrDefault()) ? ModulGroup.groupG1 : ModulGroup.groupG2;
          if (karrObj.GetBorderRows(modulGroup, out initValue, out initConnectionFwd, out initConnectionBwd))
          {
            IRowData lowerBorderRow = null;
            if (-1 != lowerBorderRowUid)
            {
              lowerBorderRow = karrObj.KA.StateData.GetRowByUid((uint)lowerBorderRowUid);
            }
            if (initValue != null)
            {
              if (lowerBorderRow != null)
              {
                if (lowerBorderRow.RowIndex < initValue.RowIndex)
                {
                  ik.LowerBorderRowUid = (int)initValue.RowId;
                }
              }
              else
              {
                ik.LowerBorderRowUid = (int)initValue.RowId;
              }
            }
            if (initConnectionFwd != null)
            {
              ik.UpperBorderRowUid = (int)initConnectionFwd.RowId;
            }
          }
          else
          {
            // When no border rows are found for this group, the backward connection row becomes
            // the lower border and the row before it the upper border.
            if (initConnectionBwd != null)
            {
              ik.LowerBorderRowUid = (int)initConnectionBwd.RowId;
              ik.UpperBorderRowUid = (int)karrObj.KA.StateData.GetPreviousRow(initConnectionBwd).RowId;
            }
          }
          ik.InsertTo(insts, 1, kindOfAll, false, EdgingType.Exact);
          {
            var firstLar = -1;
            var firstLast = -1;
            if (insts.GetFirstAndLastRowOfInsertedNa(out firstLar, out firstLast))
            {
              karrObj.SetFirstAndLastRow(modulGroup, karrObj.KA.StateData.GetRowByIndex(firstLar), karrObj.KA.StateData.GetRowByIndex(firstLast));
            }
          }
          ik.HasIgnoreTransparentAreaForRowComparison = false;
          groupInserted = true;
        }
      }

      // Without group mode, or when the tile has no group, a single insert covers the whole range.
      if (!groupInserted)
      {
        ik.InsertTo(insts, 1, kindOfAll, false, EdgingType.Exact);
      }

      if (hasWriteXYSrcOffsetData)
      {
        ik.HasWriteXYSrcOffsetData = bSave;       // restore it
      }
      insts.UseTransparency = true;
      // Positions are set back to transparent and borders to -1, so later calls start from an
      // unset state.
      insts.SetAllActivePos(NeedleTransparency.Transparent);

      ik.LowerBorderRowUid = -1;
      ik.UpperBorderRowUid = -1;

      // store the handled MAD data
      if (karrObj != null)
      {
        // get the row containing the data first, uid could have changed...
        var rowIndex = karrObj.GetKnitRowReferenceId(false);
        // Falls back to the first exc row index; when both give -1 the stitch length data is left
        // as it is.
        if (-1 == rowIndex)
        {
          rowIndex = karrObj.GetKaFirstExcRowIndex();
        }
        if (-1 != rowIndex)
        {
          // Clears front and rear stitch length index and second stitch length over the inserted
          // span; posTo.X equals col on every path.
          var rowForSl = insts.DestStateData.GetRowByIndex(rowIndex);
          var sl_f = rowForSl?.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
          var sl_r = rowForSl?.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
          if (sl_f != null)
          {
            sl_f.Fill(posTo.X, spanlen, Key16.Empty);
          }
          if (sl_r != null)
          {
            sl_r.Fill(posTo.X, spanlen, Key16.Empty);
          }
          var sl_sf = rowForSl.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
          var sl_sr = rowForSl.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
          if (sl_sf != null)
          {
            sl_sf.Fill(posTo.X, spanlen, StitchLengthSecondKind.Empty);
          }
          if (sl_sr != null)
          {
            sl_sr.Fill(posTo.X, spanlen, StitchLengthSecondKind.Empty);
          }
          rowForSl?.Set(NeedleDataKind.StitchLengthIndexFront, sl_f);
          rowForSl?.Set(NeedleDataKind.StitchLengthIndexRear, sl_r);
          rowForSl?.Set(NeedleDataKind.StitchLengthSecondFront, sl_sf);
          rowForSl?.Set(NeedleDataKind.StitchLengthSecondRear, sl_sr);
        }
      }
      // Reached only when no early return was taken.
      this.KacArr.SetKnittingElementAssignment(keObj.KeElemData.Id, keItem.Key.UnFlaggedKey);
    }

    /// <summary>
    /// Returns without changes when KacArr is null; otherwise the needles are added before the
    /// element is inserted, so the copy lands in new columns.
    /// </summary>
    public void InsertSegAndKEToKA(uint keuint, IRegionizedModuleData keItem, int nVRow, int col, bool isColorAlignment, KeTile keTile = null, int colKe = 0, int length = -1, bool bIgnoreNaNotRows = false, bool hasWriteXYSrcOffsetData = false, int lowerBorderRowUid = -1, int upperBorderRowUid = -1, bool considerGroup = false)
    {
      var numInsertNeedle = keItem.StateData.NrOfNeedles;

      if (this.KacArr == null)
      {
        return;
      }

      // Clamps numInsertNeedle like the width in InsertKEToKA and adjusts col to the destination
      // column; the return value is the needle index used for the insertion.
      var insertCol = this.GetInsertCol(keItem, colKe, length, ref numInsertNeedle, ref col);

      // set current default
      var dnd = KacArr.StateData.DefaultNeedleData;
      // The new needle columns were filled with another version's NotLeavingNotRowI on both beds, as
      // both the default and the empty value; they keep the state's defaults here.
      // other version: dnd.DefaultNeedleActionFrontValue = NeedleActionId.NotLeavingNotRowI;
      // other version: dnd.DefaultNeedleActionRearValue = NeedleActionId.NotLeavingNotRowI;

      // other version: dnd.EmptyNeedleActionFrontValue = NeedleActionId.NotLeavingNotRowI;
      // other version: dnd.EmptyNeedleActionRearValue = NeedleActionId.NotLeavingNotRowI;

      this.KacArr.StateData.InsertNeedles(insertCol, numInsertNeedle, true, false, false);

      // The clamped needle count is passed as length, so the copied width matches the columns just
      // inserted.
      this.InsertKEToKA(keuint, keItem, nVRow, col, isColorAlignment, keTile, colKe, numInsertNeedle, bIgnoreNaNotRows, hasWriteXYSrcOffsetData, lowerBorderRowUid, upperBorderRowUid, considerGroup);
    }

    /// <summary>
    /// Example with 20 needles: iCol -1 gives iCol 20 and returns 19; iCol 0 gives 1 and returns 0;
    /// iCol 5 returns 4; iCol 25 gives 20 and returns 19. With a single needle, iCol becomes 1 and
    /// 0 is returned.
    /// </summary>
    private int GetInsertCol(IRegionizedModuleData keItem, int colKe, int length, ref int usSizex, ref int iCol)
    {
      if (0 < length)
      {
        usSizex = Math.Min(usSizex, length);
      }

      if (0 < colKe)
      {
        usSizex = Math.Min(usSizex, keItem.StateData.NrOfNeedles - colKe);
      }

      int i;
      if (iCol < 0)
      {
        if (1 == this.KacArr.StateData.NrOfNeedles)
        {
          iCol = 1;
        }
        else
        {
          iCol = this.KacArr.StateData.NrOfNeedles;
        }
        i = this.KacArr.StateData.NrOfNeedles - 1;
      }
      else if (1 == this.KacArr.StateData.NrOfNeedles)
      {
        iCol = 1;
        i = this.KacArr.StateData.NrOfNeedles - 1;
      }
      else
      {
        if (iCol == 0)
        {
          iCol++;
        }

        i = iCol;
        i--;
        if (iCol >= this.KacArr.StateData.NrOfNeedles)
        {
          i = this.KacArr.StateData.NrOfNeedles - 1;
          iCol = this.KacArr.StateData.NrOfNeedles;
        }
      }

      return i;
    }
    /// <summary>
    /// Inserts nToKRow-nFromKRow+1 rows at nInsertKnitRow, fills shape and control data from a
    /// neighbouring row and racking from the arrangement's row info, and records the new row ids in
    /// paAssignMAPat. Returns false when the count is not positive or pMARR is null.
    /// </summary>
    public bool InsertRowRange(IStateDataBase statePat, bool bShape, KAArrangement pMARR, int nFromKRow, int nToKRow, int nInsertKnitRow, IRowInfoData pRowInfoBasePat, MAPatternRow[] paAssignMAPat, bool bAfter, ControlDataKind[] n64CopyMask, IKeKaSegment ipMMS, IList<IRowData> aRowRange, uint nFromRSLKRow = uint.MaxValue, bool hasAddUpRacking = false, bool hasInsertFormModuls = false)
    {
      var pRefRow = statePat.GetRowByIndex(nInsertKnitRow);
      IRowData pRefRowSL = pRefRow;
      // uint.MaxValue means no separate stitch length reference, so the insert reference row is
      // used.
      if (uint.MaxValue != nFromRSLKRow)
      {
        pRefRowSL = statePat.GetRowByIndex((int)nFromRSLKRow);
      }

      var nBodyCount = nToKRow - nFromKRow + 1;
      if (nBodyCount <= 0
          || pMARR == null)
      {
        return false;
      }
      var iCol = statePat.NrOfNeedles;
      var rows = statePat.InsertRows(nInsertKnitRow, nBodyCount, bAfter, false, false);

      var isKAStockingStartup = (false /* other version: StateKind.IrRapport == statePat.StateKind */);

      int insertRow;
      if (bAfter)
      {
        // Inserting after: data comes from the reference row, and the new rows start one index
        // later.
        this.CopyShapeAndControlData(statePat, pRefRow, 0, iCol, rows, n64CopyMask, pRefRowSL, false, isKAStockingStartup);
        insertRow = nInsertKnitRow + 1;
      }
      else
      {
        var kaStateDataPreviousRow = statePat.GetRowByIndex(nInsertKnitRow - 1);
        // With no previous row, for example when inserting at index 0, data is taken from the
        // first row after the inserted block.
        kaStateDataPreviousRow ??= statePat.GetRowByIndex(nInsertKnitRow + nBodyCount);
        this.CopyShapeAndControlData(statePat, kaStateDataPreviousRow, 0, iCol, rows, n64CopyMask, pRefRowSL, false, isKAStockingStartup);
        insertRow = nInsertKnitRow;
      }

      // Example: nFromKRow 4 and nToKRow 6 insert three rows, matched to arrangement rows 4, 5 and
      // 6 in order.
      for (var x = 0; x < nBodyCount; x++)
      {
        var pInsertRow = statePat.GetRowByIndex(insertRow);

        aRowRange?.Add(pInsertRow);
        // Racking is copied unless a segment is given that is a single
        // IsSingleCastOffLoopSinkingRow or IsSingleTransferRow row and form modules are not being
        // inserted.
        if ((ipMMS == null)
            || hasInsertFormModuls
            || (!ipMMS.IsSingleCastOffLoopSinkingRow
                && !ipMMS.IsSingleTransferRow))
        {
          var rowInfoData = pRowInfoBasePat;
          var hasAddUp = hasAddUpRacking;
          if (false /* other version: (RackingRelation.BezierEnd) == pMARR.KaIRowInfoData[nFromKRow + x].RackingRelationInstruction */)
          {
            var pRowPrev = statePat.GetPreviousRow(pInsertRow);
            if (pRowPrev != null)
            {
              rowInfoData = this.ik.GetRowInfoDataI(pRowPrev, statePat);
              hasAddUp = true;
            }
          }

          this.CopyRackingData(rowInfoData, pMARR.KaIRowInfoData[nFromKRow + x], pInsertRow, hasAddUp);
        }

        if (paAssignMAPat != null)
        {
          // Indexed by nFromKRow + x, so the array must hold at least nToKRow + 1 entries.
          paAssignMAPat[nFromKRow + x].UidRow = pInsertRow.RowId;
          paAssignMAPat[nFromKRow + x].IsDefinitionRow = false;
        }
        // Knit control data from the reference row is added only to knit-type rows, and only when
        // the arrangement is not the global start.
        if (pMARR.IsRowOfKnitType(null, nFromKRow + x) && !pMARR.IsGlobalStartKA)
        {
          var controlDataKinds = ConstDataValues.KEControlDataKindsKnit;
          this.ik.InsertControlDataTo(pRefRow, pInsertRow, controlDataKinds, false, false, false, false);
        }

        insertRow++;
      }
      return true;
    }
  }
}
