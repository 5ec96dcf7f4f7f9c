/*
 * Places one knot or binding knitting element into the pattern for one knit-in/out row, and adds
 * two helpers that scan rows for YC color-range metadata. SetKnot resolves the element and picks a
 * start row and a side. It scores the element's tiles and takes the best one, then computes where
 * the tile's needles go. It then walks the tile's symbol rows, writing reference and overwrite
 * rows and inserting keep rows, before recalculating allocation and storing the element key in the
 * color parameter table. State is shared through fields such as visualRowRanges, regionizedKe,
 * currTile, insertedRows, knotRowsInserted, invalidModules, the pin and warning lists, abort and
 * savedRefRow.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using static Phx.Components.Data.PatternData.State.KeTile;

namespace Phx.Components.Technic
{
  /// <summary>
  /// The class implements the process unit for knitting-in/-out binding/knotting modules.
  /// </summary>
  public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
  {
    /// <summary>
    /// Set the knot(s) in the pattern relative to the information in the knit-in/out row.
    /// </summary>
    private void SetKnot(RowForKnot rowForKnot, bool knotForKnitInOutRow)
    {
      // An empty key returns before any field is touched, including visualRowRanges.
      if (rowForKnot.keyOrId.IsEmpty) // no knot
      {
        return;
      }

      // Recomputed on every call over the whole state, so rows inserted by earlier knots are
      // reflected; this array is indexed by VisualRowNumber - 1 below.
      visualRowRanges = State.GetVisualRowRanges(0, State.NrOfRows - 1);

      var (result, keyWithFlag, ke) = GetKnittingElement(rowForKnot.keyOrId);

      // Kept in a field so that tile matching, range computation and the final key write all use
      // the same, possibly localized, element.
      regionizedKe = ke;

      // Only WrongFabricType continues after reporting, and it reports at most once per key; every
      // other failure returns, and an unknown result throws.
      switch (result)
      {
        case GetKnittingElementResult.NotFound:
          AddMessage(new KIO_KnittingElementForKnotNotFoundMessage(null));
          return;
        case GetKnittingElementResult.KeCheckFailed:
          AddMessage(new KIO_IvalidKnittingElementMessage(keyWithFlag, null));
          invalidModules.Add(keyWithFlag);
          return;
        case GetKnittingElementResult.RegionNotFound:
          AddMessage(new KIO_RegionNotFoundMessage(keyWithFlag, null));
          return;
        case GetKnittingElementResult.WrongFabricType:
          if (!this.invalidModules.Contains(keyWithFlag))
          {
            AddMessage(new KIO_WrongFabricTypeMessage(keyWithFlag, null));
            invalidModules.Add(keyWithFlag);
          }
          break;
        case GetKnittingElementResult.LocalizeFailed:
          AddMessage(new KIO_LocalizeFailedMessage(keyWithFlag, null));
          return;
        case GetKnittingElementResult.Success:
        case GetKnittingElementResult.SuccessAndLocalized:
          break;
        default:
          throw new ArgumentOutOfRangeException();
      }

      // For knots of the knit-in/out row itself, rowData stays the knot row; otherwise it is moved
      // by verticalOffset in the search direction.
      var rowData = rowForKnot.row;
      if (!knotForKnitInOutRow)
      {
        if (rowForKnot.isBegin)
        {
          // Visual row numbers are treated as 1-based here. Example: VisualRowNumber 5 with offset
          // 2 gives index 2, so the search starts at the first state row of the third visual row;
          // the result is clamped at 0.
          if (rowForKnot.placement == KnittingRowPlacement.PatternRow)
          {
            // search row from which a search downwards must take place
            var newRowNr = Math.Max(0, rowForKnot.row.VisualRowNumber - 1 - rowForKnot.verticalOffset);
            rowData = State.GetRowByIndex(visualRowRanges[newRowNr].From);
            // Rows inserted by this unit are skipped downwards, so the start is always a row that
            // existed before the knots were placed.
            while (insertedRows.Contains(rowData))
            {
              rowData = State.GetNextRow(rowData);
            }
          }
          else if (rowForKnot.placement == KnittingRowPlacement.TechnicalRow)
          {
            // search row from which a search downwards must take place
            var newRowNr = rowForKnot.row.RowIndex - rowForKnot.verticalOffset;
            // Plain index arithmetic clamped at 0, e.g. RowIndex 3 with offset 5 gives -2, which
            // becomes row 0.
            rowData = State.GetRowByIndex(newRowNr < 0 ? 0 : newRowNr);
          }
        }
        else if (rowForKnot.placement == KnittingRowPlacement.PatternRow)
        {
          // search row from which a search upwards must take place
          var newRowNr = Math.Min(visualRowRanges.Length - 1, rowForKnot.row.VisualRowNumber - 1 + rowForKnot.verticalOffset);
          // The end case mirrors the begin case: it uses the last state row of the visual row, is
          // clamped to the last visual row, and steps upwards past inserted rows.
          rowData = State.GetRowByIndex(visualRowRanges[newRowNr].To);
          while (insertedRows.Contains(rowData))
          {
            rowData = State.GetPreviousRow(rowData);
          }
        }
        else if (rowForKnot.placement == KnittingRowPlacement.TechnicalRow)
        {
          // search row from which a search upwards must take place
          var newRowNr = rowForKnot.row.RowIndex + rowForKnot.verticalOffset;
          rowData = State.GetRowByIndex(newRowNr < State.NrOfRows ? newRowNr : State.NrOfRows - 1);
        }
      }
      // The walks over inserted rows can run off either end of the state; in that case nothing is
      // placed.
      if (rowData == null)
      {
        return;
      }
           
      // Tracks the topmost touched row: it is lowered whenever a keep row is inserted above it,
      // and allocation is recalculated from it at the end.
      var insertionRow = rowData;
      // Knit-in/out row knots search opposite to isBegin, other knots with it; this also decides
      // whether the KnitIn begin or the KnitOut end parameter receives the key.
      var searchDirectionUptown = knotForKnitInOutRow ? !rowForKnot.isBegin : rowForKnot.isBegin;

      KnitInsertInfo rangeInfo;

      Phx.Components.Data.PhxSpan<int> fullRange, compareRange = default;

      // Later reads of rowForKnot.keyOrId, including its technology and mirror kind in the final
      // key, then refer to the localized element.
      if (result == GetKnittingElementResult.SuccessAndLocalized)
      {
        rowForKnot.keyOrId = regionizedKe.Key;
      }

      CarriageDirection currentDir = rowForKnot.row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction.GetValueOrDefault();
      // Knit-in/out row knots take the side from rowForKnot. Begin knots go right for downtown or
      // zigzag, end knots go right for uptown or both, and all others stay left.
      AttribSide side = AttribSide.LeftSide;
      if (knotForKnitInOutRow)
      {
        side = rowForKnot.side;
      }
      else
      {
        if (rowForKnot.isBegin)
        {
          if (currentDir == CarriageDirection.DirectionDowntown || currentDir == CarriageDirection.DirectionZigzag)
          {
            side = AttribSide.RightSide;
          }
        }
        else
        {
          if (currentDir == CarriageDirection.DirectionUptown || currentDir == CarriageDirection.DirectionBoth)
          {
            side = AttribSide.RightSide;
          }
        }
      }

      // Index VisualRowNumber - 1 is valid only because of the > 0 guard. The warning pin is
      // recorded when the start row is not the first row of its visual row, or when a vertical
      // offset is set.
      if (!knotForKnitInOutRow && displayKnotWarning && rowForKnot.isBegin && rowData.VisualRowNumber > 0) // only for first BIND/KNOT when at top of YC 
      {
        var rowNr = visualRowRanges[rowData.VisualRowNumber - 1].From; // check first row of YC
        if (rowData.RowIndex != rowNr || rowForKnot.verticalOffset != 0) // once
        {
          rangeInfo = GetRangeInfoOfRowFromMetaDataForKnots(rowForKnot);
          fullRange = GetRangeWithoutBinding(rowForKnot.colorFieldRefRow, rangeInfo.span);

          // A positive refPos wins; otherwise the left or right edge of the full range is used.
          // Example: Start 10, Count 20 on the right side gives 29.
          if (rowForKnot.refPos > 0)
          {
            compareRange.Start = rowForKnot.refPos;
          }
          else
          {
            compareRange.Start = side == AttribSide.LeftSide
              ? fullRange.Start
              : fullRange.Start + fullRange.Count - 1;
          }
          // target row are row and not color-field-ref-row, because yc for defintion color can extend over knotted module
          knotWarningPinPositions.Add((State.GetColumnByIndex(compareRange.Start).ColumnId, rowForKnot.row.RowId, null));
          knotWarningList.Add(searchSyntaxGenerator.SearchRowById(rowForKnot.row.RowId));
        }
      }

      // find a matching knitting element tile
      var matchList = new List<MatchKeTile>();
      int nr = 1;
      foreach (var tile in regionizedKe.GetTilesOfKe(0, regionizedKe.StateData.NrOfRows - 1))
      {
        var m = new MatchKeTile();
        m.match = true;
        m.matchCount = 0;
        m.tileNr = nr;
        m.tile = tile;
        matchList.Add(m);
        nr++;
      }
      if (matchList.Count == 0)
      {
        return;
      }
      // A tile is disqualified by a side, direction, row-type or extra-row conflict. Each of these
      // attributes that is set and agrees adds one, so the maximum count is 4. Unset side or
      // directions neither disqualify nor count.
      foreach (var m in matchList)
      {
        // which direction? if nothing is set, direction up and down works.
        CarriageDirection dir;
        if (m.tile.AttribValues.Side != null && m.tile.AttribValues.Side != side)
        {
          m.match = false;
          continue;
        }
        if (m.tile.AttribValues.Side != null && m.tile.AttribValues.Side == side)
        {
          m.matchCount++;
        }
        // Both counts as uptown; downtown, zigzag and any other value count as downtown.
        dir = ((currentDir == CarriageDirection.DirectionUptown || currentDir == CarriageDirection.DirectionBoth)
                  ? CarriageDirection.DirectionUptown
                  : CarriageDirection.DirectionDowntown);
        if ((m.tile.AttribValues.Directions != null && m.tile.AttribValues.Directions.Count > 0) &&
            (!m.tile.AttribValues.Directions.Contains(dir)))
        {
          m.match = false;
        }
        else
        {
          if ((m.tile.AttribValues.Directions != null && m.tile.AttribValues.Directions.Count > 0) &&
              (m.tile.AttribValues.Directions.Contains(dir)))
          {
            m.matchCount++;
          }
          // check which row type
          if (m.tile.AttribValues.IsForKnitInOutRows && knotForKnitInOutRow == false)
          {
            m.match = false;
          }
          else
          {
            if ((m.tile.AttribValues.IsForKnitInOutRows && knotForKnitInOutRow) ||
                (!m.tile.AttribValues.IsForKnitInOutRows && knotForKnitInOutRow == false))
            {
              m.matchCount++;
            }
            // check if only extra kio-row attribute set
            if (m.tile.AttribValues.IsExtraRow && !rowForKnot.isExtraRow)
            {
              m.match = false;
            }
            else if (m.tile.AttribValues.IsExtraRow && rowForKnot.isExtraRow ||
                     (!m.tile.AttribValues.IsExtraRow && !rowForKnot.isExtraRow))
            {
              m.matchCount++;
            }
          }
        }
      }
      // take the one with the highest count_weight
      currTile = null;
      // OrderByDescending is stable, so among matching tiles with equal counts the earliest tile
      // wins.
      foreach (var m in matchList.OrderByDescending(x => x.matchCount))
      {
        if (m.match == true)
        {
          currTile = m.tile;
          break;
        }
      }
      // Without a tile, only a pin position and a search string are recorded, under the element's
      // name. The column comes from the compare start when range info exists, and the row comes
      // from the refRow of the second range info, or else from the knot row.
      if (currTile == null)
      {
        rangeInfo = GetRangeInfoOfRowFromMetaDataForKnots(rowForKnot);
        // Without range info the position is pinned on the knot's row alone.
        uint? pinColumn = null;
        if (rangeInfo != null)
        {
          fullRange = GetRangeWithoutBinding(rowForKnot.colorFieldRefRow, rangeInfo.span);

          if (rowForKnot.refPos > 0)
          {
            compareRange.Start = rowForKnot.refPos;
          }
          else
          {
            compareRange.Start = side == AttribSide.LeftSide
              ? fullRange.Start
              : fullRange.Start + fullRange.Count - 1;
          }
          pinColumn = State.GetColumnByIndex(compareRange.Start).ColumnId;
        }
        rangeInfo = GetRangeInfoOfRowFromMetaDataForKnots(rowForKnot, true);

        (uint? id, uint y, ControlDataKind? dataKind) pinPosition = (pinColumn, rangeInfo?.refRow.RowId ?? rowForKnot.row.RowId, null);
        // The per-name pin and search lists are created together on the first miss for that
        // element name.
        if (noTilePinPositions.ContainsKey(regionizedKe.MetaData.Name) == false)
        {
          noTilePinPositions[regionizedKe.MetaData.Name] = new List<(uint?, uint, ControlDataKind?)>();
          noTileList[regionizedKe.MetaData.Name] = new List<string>();
        }
        noTilePinPositions[regionizedKe.MetaData.Name].Add(pinPosition);
        noTileList[regionizedKe.MetaData.Name].Add(searchSyntaxGenerator.SearchRowById(pinPosition.y));
        return;
      }

      // set the range
      compareRange.Count = currTile.ToNeedle - currTile.FromNeedle + 1; // because from 0 - 9 => 10 needles
      // The tile's span is aligned to the reference point. Example: refPos 40 with Count 10 on the
      // right side gives Start 31, covering 31..40. Without refPos, a full range with Start 10 and
      // Count 20 gives a right-side Start of 10+20-9-1 = 20, ending at needle 29.
      if (knotForKnitInOutRow)
      {
        rangeInfo = GetRangeInfoOfRowFromMetaDataForKnots(rowForKnot);
        if (rangeInfo == null) return;
        fullRange = GetRangeWithoutBinding(rowForKnot.colorFieldRefRow, rangeInfo.span);

        if (rowForKnot.refPos > 0)
        {
          compareRange.Start = side == AttribSide.LeftSide
                                 ? rowForKnot.refPos
                                 : rowForKnot.refPos - compareRange.Count + 1;
        }
        else
        {
          compareRange.Start = side == AttribSide.LeftSide
                                 ? fullRange.Start
                                 : fullRange.Start + fullRange.Count - (compareRange.Count - 1) - 1;
        }
        // The second lookup, with true, replaces rangeInfo; its span and side are overwritten
        // below with the computed values.
        rangeInfo = GetRangeInfoOfRowFromMetaDataForKnots(rowForKnot, true);
      }
      else
      {
        // this is a knit-in/out row, the row ranges before the attributes are changed could differ
        // from the row ranges after the attributes are changed (only in ET,ET,EF)
        rangeInfo = GetRangeInfoOfRowFromMetaDataForKnots(rowForKnot);
        if (rangeInfo == null) return;
        // Here the full range comes from the knot row rather than the color-field reference row,
        // and refPos is ignored.
        fullRange = GetRangeWithoutBinding(rowForKnot.row, rangeInfo.span);
        compareRange.Start = side == AttribSide.LeftSide
                               ? fullRange.Start
                               : fullRange.Start + fullRange.Count - (compareRange.Count - 1) - 1;
      }

      if (rowForKnot.horizontalOffset != 0)
      {
        knotsWithOffsetFound = true;
      }
      // The offset is applied after alignment and may move Start below the full range.
      compareRange.Start += rowForKnot.horizontalOffset;

      if (rangeInfo == null) return;

      // From here on, rangeInfo carries the tile-sized span and side into ComputeInsertRanges and
      // into every row write below.
      rangeInfo.span = compareRange;
      rangeInfo.side = side;

      var iostr = new List<RowWithSymbolId>();

      var ri = new InfoForInsert
      {
        insertRangesOfKe = new List<InsertInfo>(),
        rows = new List<RowInfo>()
      };
      // When no insert segment can be computed, the shared abort flag is set and nothing is
      // written.
      if (ComputeInsertRanges(rangeInfo, ri.insertRangesOfKe, true) == false)
      {
        AddMessage(new KIO_NoSegmentErrorMessage(regionizedKe.MetaData.Name, null));
        abort = true;
        return;
      }
      // Searching uptown starts one row above rowData; at the first row there is no previous row,
      // so rowData itself is used.
      var searchRow = searchDirectionUptown
                        ? State.GetPreviousRow(rowData)
                        : rowData;

      // set search row to begin if search row is at begin of the row
      if (searchRow == null)
        searchRow = rowData;

      bool isCross = currTile.RowList.Any(entry => entry.SymbolId == SymbolId.KioCross);

      // For a cross tile, the matcher receives copies of the insert ranges and returns a matched
      // element. Its full needle width is then inserted as one range at span start, and its rows
      // carrying MatchingRowInfo become the rows to write.
      if (isCross)
      {
        matcher.InsertInfo = new List<MatchingInsertInfo>();
        var insertInfoListForMatch = new List<MatchingInsertInfo>();
        foreach (var info in ri.insertRangesOfKe)
        {
          var value = new MatchingInsertInfo();
          value.countInsert = info.countInsert;
          value.fromPosKe = info.fromPosKe;
          value.length = info.length;
          value.toPosState = info.toPosState;
          insertInfoListForMatch.Add(value);
        }
        matcher.InsertInfo = insertInfoListForMatch;

        matchingPe = matcher.MatchRange(searchRow,
                                        rangeInfo.span,
                                        currTile,
                                        regionizedKe,
                                        out bool[] _,
                                        false);

        // adapt the RangeInfos in-out for the matched tile
        InsertInfo info1 = new();
        info1.countInsert = 1; // insert complete matched range
        info1.fromPosKe = 0;
        info1.length = matchingPe.StateData.NrOfNeedles;
        info1.toPosState = rangeInfo.span.Start;
        info1.designColor = rangeInfo.designColor;
        info1.ycDefinitionColor = rangeInfo.ycDefinitionColor;
        ri.insertRangesOfKe.Clear();
        ri.insertRangesOfKe.Add(info1);

        foreach (var row in matchingPe.StateData.Rows)
        {
          CustomMetaDataItem customMetaData = row.MetaData.GetCustomMetaData("MatchingRowInfo");
          if (customMetaData != null)
          {
            RowWithSymbolId row1 = new();
            // With a null metadata value, the symbol keeps its default.
            if (customMetaData.Value != null)
              row1.symbolId = (SymbolId)customMetaData.Value;
            row1.row = row;
            iostr.Add(row1);
          }
        }
      }
      else
      {
        // check if pattern discription starts with any symbol
        // if symbol belongs to kio ignor else insert as bind or knot
        foreach (var rowDescription in currTile.RowList.Where(e => e.SymbolId != 0 && e.SymbolId != SymbolId.RfaKioCross))
        {
          var iostrRow = new RowWithSymbolId();
          iostrRow.symbolId = rowDescription.SymbolId;
          iostrRow.row = regionizedKe.StateData.GetRowByIndex(rowDescription.RowIndex);
          iostr.Add(iostrRow);
        }
      }

      // This stays true until a reference-row symbol has been written. It switches how overwrite
      // rows are found, how keep rows are inserted, and where rowData moves.
      bool adjustRefRow = true;
      // A snapshot of the reference row taken before any write, so every inserted keep row gets
      // the reference row's original control data.
      savedRefRow = State.CreateUnattachedRow(false);
      rangeInfo.refRow.CopyTo(savedRefRow, true);

      // Counts keep rows among knit rows until the first knit row with another symbol; non-knit
      // rows are skipped.
      var numberOfExistingKeepRows = 0;
      foreach (var keRow in iostr)
      {
        if (keRow.row.IsKnitRow)
        {
          if (keRow.symbolId != SymbolId.KioKeepRow) // break after first symbol read!
            break;
          numberOfExistingKeepRows++;
        }
      }

      var controlDataDirection = rowForKnot.row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);

      // The parity makes the alternating keep rows fit the knot row's direction. Example:
      // left-to-right with 3 leading keep rows gives Downtown, Uptown, Downtown.
      if (sharedMethods.IsDirectionLeftToRight(controlDataDirection.CarriageDirectionInstruction))
      {
        currentDir = numberOfExistingKeepRows % 2 == 0
                       ? CarriageDirection.DirectionUptown
                       : CarriageDirection.DirectionDowntown;
      }
      else
      {
        currentDir = numberOfExistingKeepRows % 2 != 0
                       ? CarriageDirection.DirectionUptown
                       : CarriageDirection.DirectionDowntown;
      }

      // Each handled symbol writes exactly one row, because ri.rows is cleared and refilled before
      // every SetKeDataToPattern call.
      foreach (var keRow in iostr)
      {
        switch (keRow.symbolId)
        {
          // The reference row is written onto rangeInfo.refRow, the only call passing isAutarkic.
          // Later keep rows then start with the direction opposite to the reference row's.
          case SymbolId.KioReferenceRow:
            var rowInfo = new RowInfo
            {
              rowInPattern = rangeInfo.refRow,
              rowInKe = new RowWithSymbolId()
              {
                row = keRow.row,
                symbolId = keRow.symbolId,
              }
            };
            ri.rows.Clear();
            ri.rows.Add(rowInfo);
            SetKeDataToPattern(ri, isCross, rangeInfo.isKnitIn, false,
                               false, rangeInfo.isAutarkic, false);

            adjustRefRow = false;

            controlDataDirection = rangeInfo.refRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            currentDir = sharedMethods.IsDirectionLeftToRight(controlDataDirection.CarriageDirectionInstruction)
                           ? CarriageDirection.DirectionDowntown
                           : CarriageDirection.DirectionUptown;
            // Only without a vertical offset do later keep rows follow the reference row;
            // otherwise they stay at the offset row.
            if (rowForKnot.verticalOffset == 0) // ugly!
            {
              rowData = rangeInfo.refRow;
            }
            break;
          case SymbolId.KioOverwriterow:
            RowInfo ri2 = new RowInfo();
            ri2.rowInKe = new RowWithSymbolId
            {
              row = keRow.row,
              symbolId = keRow.symbolId,
            };
            // Before the reference row, the overwrite row is searched downwards from refRow.
            // Afterwards, overWriteRow chains the searches, so successive overwrite symbols take
            // successive overwrite rows.
            if (adjustRefRow) // use the current reference row
            {
              ri2.rowInPattern = FindOverwriteRowDownwards(rangeInfo.refRow, rangeInfo.ycDefinitionColor);
            }
            else
            {
              if (rangeInfo.overWriteRow == null) // search first overwrite row for the current reference row.
              {
                ri2.rowInPattern = GetNextOverwriteRow(rangeInfo.refRow, rangeInfo.ycDefinitionColor);
                rangeInfo.overWriteRow = ri2.rowInPattern;
              }
              else
              { // use the current overwrite row.
                ri2.rowInPattern = GetNextOverwriteRow(rangeInfo.overWriteRow, rangeInfo.ycDefinitionColor);
                rangeInfo.overWriteRow = ri2.rowInPattern;
              }
            }
            // If no overwrite row is found, the symbol is skipped and rowData is unchanged.
            if (ri2.rowInPattern != null)
            {
              ri.rows.Clear();
              ri.rows.Add(ri2);
              SetKeDataToPattern(ri, isCross,
                                 rangeInfo.isKnitIn, false,
                                 false, false, false);

              controlDataDirection = ri2.rowInPattern.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
              currentDir = sharedMethods.IsDirectionLeftToRight(controlDataDirection.CarriageDirectionInstruction)
                             ? CarriageDirection.DirectionDowntown
                             : CarriageDirection.DirectionUptown;

              // Before the reference row, insertion continues below the overwrite row; after it,
              // insertion continues at the overwrite row.
              if (adjustRefRow && ri2.rowInPattern.RowNumber < State.NrOfRows)
              {
                rowData = State.GetNextRow(ri2.rowInPattern); // ri2.rowInPatten overwritten!
              }
              else
              {
                rowData = ri2.rowInPattern;
              }
            }
            break;
          case SymbolId.KioKeepRow:
            IRowData inserted;
            // The second InsertRows argument differs between the two phases. Only after the
            // reference row does the new row become rowData, so consecutive keep rows follow one
            // another.
            if (adjustRefRow)
            {
              inserted = State.InsertRows(rowData.RowIndex, 1, false, false, false).First();
              CopyControlDataFromOrgRowToInsertedRow(savedRefRow, inserted); // copy data from RowForKnot
            }
            else
            {
              inserted = State.InsertRows(rowData.RowIndex, 1, true, false, false).First();
              CopyControlDataFromOrgRowToInsertedRow(savedRefRow, inserted); // copy data from RowForKnot
              rowData = inserted;
            }
            // Recorded in insertedRows, which the start-row searches of later knots skip, and in
            // knotRowsInserted.
            this.insertedRows.Add(inserted);
            knotRowsInserted.Add(inserted);
            if (inserted.RowIndex < insertionRow.RowIndex)
            {
              insertionRow = inserted;
            }
            // Knit keep rows get a fixed, non-automatic direction, which then flips for the next
            // knit keep row.
            if (keRow.row.IsKnitRow)
            {
              var dataCarriageDirection = inserted.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
              dataCarriageDirection.IsAuto = false;
              dataCarriageDirection.SetCarriageDirectionInstruction(currentDir);
              inserted.Set(ControlDataKind.CarriageDirection, dataCarriageDirection);

              currentDir = currentDir == CarriageDirection.DirectionUptown
                             ? CarriageDirection.DirectionDowntown
                             : CarriageDirection.DirectionUptown;
            }
            sharedMethods.CopyOutsideFormInformation(rangeInfo.refRow, inserted, false, -1);
            var rowInfo1 = new RowInfo
            {
              rowInPattern = inserted,
              rowInKe = new RowWithSymbolId
              {
                row = keRow.row,
                symbolId = keRow.symbolId,
              }
            };
            ri.rows.Clear();
            ri.rows.Add(rowInfo1);
            SetKeDataToPattern(ri, isCross,
                               rangeInfo.isKnitIn, false,
                               false, false, true);
            break;
          default:
            break;
        }
      }
      // Allocation is recalculated from the topmost touched row to the last row; the first flag is
      // true only for more than two needle beds.
      allocCalc.Calculate(State, (mcAttrib.NeedleBed.Count > 2), mcAttrib.NeedleBed.IsAdditionalBedDivisible, false, insertionRow.RowIndex,
                          State.NrOfRows - 1, false);

      // Three parameter entries are involved: the one keyed 0xFFFF, the knot's design color, and
      // the entry at that design color's MainIndex.
      var No     = tableColorParameter[(Key16)(ushort)0xFFFF];
      var Defcol = tableColorParameter[rowForKnot.singleDesignColor];
      var root   = tableColorParameter[(Key16)(ushort)Defcol.MainIndex];

      KeKey16 key = regionizedKe.Key;
      // The element's unflagged key is combined with the technology and mirror kind taken from
      // rowForKnot.keyOrId.
      UnionKeKeyOrId unKey = new UnionKeKeyOrId(key.UnFlaggedKey, rowForKnot.keyOrId.KnittingTechnology, rowForKnot.keyOrId.MirrorKind);

      // The key goes to the first level already holding a value: the design color, then its main
      // entry, then the 0xFFFF entry, which must also be non-empty. If none qualifies, nothing is
      // written.
      if (searchDirectionUptown)
      {
        // Protection-row knots update the configuration instead of any color parameter.
        if (rowForKnot.isProtectionRow)
        {
          Configuration.ReplaceKeIdToKey(ConfigurationProperties.NormaltranslateKioProtectionKnot, unKey);
          return;    // not shown in GUI parameter Settings.
        }
        if (Defcol.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement != null)
        {
          Defcol.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = unKey;
          return;
        }
        if (root.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement != null)
        {
          root.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = unKey;
          return;
        }
        if ((No.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement != null) && !(No.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement.Value.IsEmpty))
        {
          No.KnitIn.BindingOrKnotAtColorFieldBeginKnittingElement = unKey;
          return;
        }
      }
      else
      {
        if (Defcol.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement != null)
        {
          Defcol.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement = unKey;
          return;
        }
        if (root.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement != null)
        {
          root.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement = unKey;
          return;
        }
        if ((No.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement != null) && !(No.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement.Value.IsEmpty))
        {
          No.KnitOut.BindingOrKnotAtColorFieldEndKnittingElement = unKey;
        }
      }
    }

    /// <summary>
    /// Walks upwards from the row above row and returns the first row whose YcColorRanges metadata
    /// has an entry with this main YC color and a non-null Direction. Returns null if none is
    /// found, including when row is the first row.
    /// </summary>
    private IRowData FindPreviousYcInPattern(IRowData row, Key16 colorIndex)
    {
      IRowData workrow = row;
      while ((workrow = State.GetPreviousRow(workrow)) != null)
      {
        List<YcRangeInfo> ycMetaData = null;
        CustomMetaDataItem customMetaData =
          workrow.MetaData.GetCustomMetaData(ReservedRowCustomMetaDataItemName.YcColorRanges);
        if (customMetaData != null)
        {
          ycMetaData = (List<YcRangeInfo>)customMetaData.Value;
        }

        YcRangeInfo ycInfo = ycMetaData?.Find(e => e.SingleMainYcColor == colorIndex.Key && e.Direction != null);

        if (ycInfo != null)
        {
          return workrow;
        }
      }
      return null;
    }

    /// <summary>
    /// Mirrors FindPreviousYcInPattern downwards: it starts at the row below row and returns null
    /// after the last row.
    /// </summary>
    private IRowData FindNextYcInPattern(IRowData row, Key16 colorIndex)
    {
      IRowData workrow = row;
      while ((workrow = State.GetNextRow(workrow)) != null)
      {
        List<YcRangeInfo> ycMetaData = null;
        CustomMetaDataItem customMetaData =
          workrow.MetaData.GetCustomMetaData(ReservedRowCustomMetaDataItemName.YcColorRanges);
        if (customMetaData != null)
        {
          ycMetaData = (List<YcRangeInfo>)customMetaData.Value;
        }

        YcRangeInfo ycInfo = ycMetaData?.Find(e => e.SingleMainYcColor == colorIndex.Key && e.Direction != null);

        if (ycInfo != null)
        {
          return workrow;
        }
      }
      return null;
    }
  }
}
