/*
 * Widens a knitting state by slack needle columns on the left and right, then rewrites every row
 * in a stored row range that carries "CaInternalInformation" metadata so its shape flags,
 * additional data, layers and stitch lengths line up with the widened needle bed. For each such
 * row a CacheRow is filled, edited in memory and copied back, with stitch-length arrays shifted by
 * the left insert count. Border positions left unresolved in a row are looked up through
 * FindMasterDown and FindMasterUp. The empty-needle defaults of the state are switched to Slack
 * for the whole run and put back at the end.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

#nullable disable
namespace Phx.Components.Technic
{
  public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa, IProcessUnitExpandBase, IProcessUnitBase
  {
    // The other version's "no layer" (KwLayer.Unknown): an in-memory mark, replaced by the
    // neighbour's layer before the row is written.
    private const KwLayer NoLayer = (KwLayer)0xFE;

    /// <summary>
    /// Returns false with nothing changed when FirstUpdateRowIndexAfterExpandCa holds the
    /// int.MaxValue mark; otherwise it processes the row range and returns true, even when no row
    /// in that range carries CA metadata.
    /// </summary>
    private bool ModifyShapeAndAdditionalData()
    {
      if (this.FirstUpdateRowIndexAfterExpandCa == int.MaxValue)
        return false;
      // The current empty-needle actions are saved here and restored just before the final return,
      // so the needles inserted below start as Slack while callers see their own defaults
      // afterwards.
      NeedleActionId actionFrontValue = this.State.DefaultNeedleData.EmptyNeedleActionFrontValue;
      NeedleActionId actionRearValue = this.State.DefaultNeedleData.EmptyNeedleActionRearValue;
      this.State.DefaultNeedleData.EmptyNeedleActionFrontValue = NeedleActionId.Slack;
      this.State.DefaultNeedleData.EmptyNeedleActionRearValue = NeedleActionId.Slack;
      // InsertColumnCntLeft and InsertColumnCntRight change only when the matching temporary count
      // is positive, so a zero count keeps whatever value the field already had.
      if (this.TmpInsertColumnCntLeft > 0)
      {
        this.State.InsertNeedles(0, this.TmpInsertColumnCntLeft, false, false, false);
        this.InsertColumnCntLeft = this.TmpInsertColumnCntLeft;
      }
      if (this.TmpInsertColumnCntRight > 0)
      {
        // The right block is inserted at the last needle index, which is read after any left
        // insert, so with 100 needles and 4 left columns it goes in at index 103.
        this.State.InsertNeedles(this.State.NrOfNeedles - 1, this.TmpInsertColumnCntRight, true, false, false);
        this.InsertColumnCntRight = this.TmpInsertColumnCntRight;
      }
      // If either boundary row is missing, the list stays empty and the row loop below does
      // nothing.
      IRowData rowByIndex1 = this.State.GetRowByIndex(this.FirstUpdateRowIndexAfterExpandCa);
      IRowData rowByIndex2 = this.State.GetRowByIndex(this.LastUpdateRowIndexAfterExpandCa);
      IEnumerable<IRowData> source = (IEnumerable<IRowData>) new List<IRowData>();
      if (rowByIndex1 != null && rowByIndex2 != null)
        source = this.State.Rows.Where<IRowData>((Func<IRowData, bool>) (row => row.RowIndex >= rowByIndex1.RowIndex && row.RowIndex <= rowByIndex2.RowIndex)).ToList<IRowData>();
      // Each row is paired with its "CaInternalInformation" custom metadata, and rows without it
      // are dropped, so every Data.Value below can be cast to CaFormInfo.
      List<ProcessUnitExpandCa.MetaDataPerRow> metaDataPerRowList = source.Select(row => new
      {
        row = row,
        data = row.MetaData.GetCustomMetaData("CaInternalInformation")
      }).Where(a => a.data != null).Select(a => new ProcessUnitExpandCa.MetaDataPerRow(a.row, a.data)).ToList<ProcessUnitExpandCa.MetaDataPerRow>();
      if (this.InsertColumnCntLeft > 0)
      {
        // Every form info in the range gets the same left insert count before any row is
        // processed.
        foreach (ProcessUnitExpandCa.MetaDataPerRow metaDataPerRow in metaDataPerRowList)
          ((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).InsertColumnCntLeft = this.InsertColumnCntLeft;
      }
      foreach (ProcessUnitExpandCa.MetaDataPerRow metaDataPerRow in metaDataPerRowList)
      {
        IRowData currentRow = metaDataPerRow.Row;
        // The cache is sized to the needle count after insertion, so all positions below are in
        // widened-row coordinates.
        CacheRow cacheRow = new CacheRow(metaDataPerRow.Row, this.State.NrOfNeedles, this.availableControlData);
        // Element 0 holds the front and element 1 the rear control-column stitch-length flags;
        // either may be null and is then left as all false.
        bool[][] stitchLengthFromControlColumn = (bool[][]) currentRow.MetaData.GetCustomMetaData("StitchLengthFromControlColumn").Value;
        bool[] stitchLengthFront = new bool[this.State.NrOfNeedles];
        // The old flags are shifted right by the left insert count. With 3 inserted columns, old
        // needle 0 lands at needle 3. Array.Copy throws if the shifted data runs past NrOfNeedles.
        if (stitchLengthFromControlColumn[0] != null)
          Array.Copy((Array) stitchLengthFromControlColumn[0], 0, (Array) stitchLengthFront, this.InsertColumnCntLeft, stitchLengthFromControlColumn[0].Length);
        bool[] stitchLengthRear = new bool[this.State.NrOfNeedles];
        if (stitchLengthFromControlColumn[1] != null)
          Array.Copy((Array) stitchLengthFromControlColumn[1], 0, (Array) stitchLengthRear, this.InsertColumnCntLeft, stitchLengthFromControlColumn[1].Length);
        // The caches are filled before the two copies below, so that the shifted stitch-length
        // arrays are what the cache holds when it is written back.
        cacheRow.NeedleDataCache.FillCacheData(Enum.GetValues(typeof (NeedleDataKind)) as NeedleDataKind[], 0, false);
        Array.Copy((Array) stitchLengthFront, 0, (Array) cacheRow.NeedleDataCache.StitchLengthFrontFromControlColumnCache, 0, stitchLengthFront.Length);
        Array.Copy((Array) stitchLengthRear, 0, (Array) cacheRow.NeedleDataCache.StitchLengthRearFromControlColumnCache, 0, stitchLengthRear.Length);
        ((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).CaKnitPosData.Sort((Comparison<ExpandCaData.CaKnitPosItem>) ((kpd1, kpd2) => kpd1.SrcColorFromPos - kpd2.SrcColorFromPos));
        // Front knit areas are grouped by multi-piece number and then by piece number. Within one
        // group, the running index is compared with SrcKnitAreaIndexInFabricPiece of the knit
        // positions. GroupBy keeps source order, so that index counts areas in their original
        // order.
        foreach (IGrouping<byte, ExpandCaData.KnitAreaItem> multiPieceGroup in Enumerable.ToList(Enumerable.GroupBy(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).DestKnitAreaDataLayerFront, (System.Func<ExpandCaData.KnitAreaItem, byte>) (knitArea => knitArea.TmpPatternMultiPieceNumber))))
        {
          foreach (IGrouping<byte, ExpandCaData.KnitAreaItem> kwPieceGroup in Enumerable.ToList(Enumerable.GroupBy((IEnumerable<ExpandCaData.KnitAreaItem>) Enumerable.ToList(Enumerable.Select<ExpandCaData.KnitAreaItem, ExpandCaData.KnitAreaItem>((IEnumerable<ExpandCaData.KnitAreaItem>) multiPieceGroup, (System.Func<ExpandCaData.KnitAreaItem, ExpandCaData.KnitAreaItem>) (knitArea => knitArea))), (System.Func<ExpandCaData.KnitAreaItem, byte>) (knitArea => knitArea.TmpPatternKwPieceNumber))))
          {
            List<ExpandCaData.KnitAreaItem> knitAreas = Enumerable.ToList(Enumerable.Select<ExpandCaData.KnitAreaItem, ExpandCaData.KnitAreaItem>((IEnumerable<ExpandCaData.KnitAreaItem>) kwPieceGroup, (System.Func<ExpandCaData.KnitAreaItem, ExpandCaData.KnitAreaItem>) (knitArea => knitArea)));
            int knitAreaInFabricPieceIndex = 0;
            while (knitAreaInFabricPieceIndex < knitAreas.Count)
            {
              ExpandCaData.KnitAreaItem knitAreaItemLayerFront = knitAreas[knitAreaInFabricPieceIndex];
              if (knitAreaItemLayerFront.IsValid)
              {
                // These are the front-layer knit positions of this area inside the form; they are
                // passed to the master-row searches.
                List<ExpandCaData.CaKnitPosItem> knitPosItemList = Enumerable.ToList(Enumerable.Where(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).CaKnitPosData, cp => cp.Layer == ExpandCaData.LayerInfo.Front && cp.SrcMultiPieceNumber == knitAreaItemLayerFront.TmpPatternMultiPieceNumber && cp.SrcKwPieceNumber == knitAreaItemLayerFront.TmpPatternKwPieceNumber && cp.SrcKnitAreaIndexInFabricPiece == knitAreaInFabricPieceIndex && !cp.IsOutsideForm));
                // The index into the whole front array, not the index within the group, is what
                // CaShapeAreaIndex is matched against.
                int knitAreaIndex = Array.IndexOf<ExpandCaData.KnitAreaItem>(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).DestKnitAreaDataLayerFront, knitAreaItemLayerFront);
                // Only shape definitions whose Layer has bit 1 set and that point at this area are
                // handled in the front pass.
                foreach (ExpandCaData.CaShapeDefineItem caShapeDefineItem in Enumerable.Where(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).CaShapeDefineData, sdi => ((int) sdi.Layer & 1) > 0 && sdi.CaShapeAreaIndex == knitAreaIndex))
                {
                  int shapePos = -1;
                  if (caShapeDefineItem.BorderPos == ExpandCaData.BorderPosition.Left)
                  {
                    // For a left border, int.MaxValue from GetCalculatedPos(0) means the position
                    // is still unresolved. The search goes down first; only if that fails and asks
                    // for it does it go up, starting from the returned master row index.
                    if (knitAreaItemLayerFront.BorderLeft.GetCalculatedPos(0) == int.MaxValue && !this.FindMasterDown(ExpandCaData.BorderPosition.Left, knitAreaItemLayerFront, knitAreaInFabricPieceIndex, knitAreas, currentRow.RowIndex, ExpandCaData.LayerInfo.Front, knitPosItemList, true, ref knitAreaItemLayerFront.BorderLeft, out bool searchUp, out int masterRowIndex))
                    {
                      if (searchUp)
                        this.FindMasterUp(ExpandCaData.BorderPosition.Left, knitAreaItemLayerFront, knitAreaInFabricPieceIndex, knitAreas, currentRow.RowIndex, masterRowIndex, ExpandCaData.LayerInfo.Front, knitPosItemList, ref knitAreaItemLayerFront.BorderLeft);
                    }
                    // The border is read again after the searches, because they write the result
                    // into it by ref.
                    if (knitAreaItemLayerFront.BorderLeft.GetCalculatedPos(0) != int.MaxValue)
                    {
                      // Called with the left insert count, this gives the needle index in the
                      // widened row. The border is also marked as used for shape transfer.
                      shapePos = knitAreaItemLayerFront.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft);
                      knitAreaItemLayerFront.BorderLeft.IsShapeTransfer = true;
                    }
                  }
                  else
                  {
                    // A right border uses int.MinValue, not int.MaxValue, as its unresolved mark;
                    // otherwise it follows the same down-then-up search as the left.
                    if (knitAreaItemLayerFront.BorderRight.GetCalculatedPos(0) == int.MinValue && !this.FindMasterDown(ExpandCaData.BorderPosition.Right, knitAreaItemLayerFront, knitAreaInFabricPieceIndex, knitAreas, currentRow.RowIndex, ExpandCaData.LayerInfo.Front, knitPosItemList, true, ref knitAreaItemLayerFront.BorderRight, out bool searchUp, out int masterRowIndex))
                    {
                      if (searchUp)
                        this.FindMasterUp(ExpandCaData.BorderPosition.Right, knitAreaItemLayerFront, knitAreaInFabricPieceIndex, knitAreas, currentRow.RowIndex, masterRowIndex, ExpandCaData.LayerInfo.Front, knitPosItemList, ref knitAreaItemLayerFront.BorderRight);
                    }
                    if (knitAreaItemLayerFront.BorderRight.GetCalculatedPos(0) != int.MinValue)
                    {
                      shapePos = knitAreaItemLayerFront.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
                      knitAreaItemLayerFront.BorderRight.IsShapeTransfer = true;
                    }
                  }
                  // -1 means no border position was found, and the shape definition is skipped. In
                  // the front pass the LeftCAFront flag is set on that single needle for both left
                  // and right borders.
                  if (shapePos != -1)
                  {
                    knitAreaItemLayerFront.IsUsed = true;
                    cacheRow.NeedleDataCache.SetDirectExpandedFlag(shapePos, 1, ExpandFlags.LeftCAFront, true);
                    if (this.IsKw)
                    {
                      // The per-needle layer cache is created on first use, sized to
                      // OriginalNeedleCnt, and every entry starts as NoLayer, so unmarked needles
                      // can be told apart later.
                      if (cacheRow.NeedleDataCache.RowLayerCache == null)
                      {
                        cacheRow.NeedleDataCache.RowLayerCache = new KwLayer[cacheRow.NeedleDataCache.OriginalNeedleCnt];
                        for (int index = 0; index < cacheRow.NeedleDataCache.OriginalNeedleCnt; ++index)
                          cacheRow.NeedleDataCache.RowLayerCache[index] = NoLayer;
                      }
                      cacheRow.NeedleDataCache.RowLayerCache[shapePos] = KwLayer.L0;
                      cacheRow.NeedleDataCache.isRowLayerCacheChanged = true;
                    }
                  }
                }
              }
              ++knitAreaInFabricPieceIndex;
            }
          }
        }
        // The rear layer runs the same lookup as the front, but only in KW mode. It uses bit 2 of
        // the shape definition layer and the RightCARear flag.
        if (this.IsKw)
        {
          foreach (IGrouping<byte, ExpandCaData.KnitAreaItem> multiPieceGroup in Enumerable.ToList(Enumerable.GroupBy(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).DestKnitAreaDataLayerRear, (System.Func<ExpandCaData.KnitAreaItem, byte>) (knitArea => knitArea.TmpPatternMultiPieceNumber))))
          {
            foreach (IGrouping<byte, ExpandCaData.KnitAreaItem> kwPieceGroup in Enumerable.ToList(Enumerable.GroupBy(Enumerable.ToList(Enumerable.Select<ExpandCaData.KnitAreaItem, ExpandCaData.KnitAreaItem>(multiPieceGroup, (System.Func<ExpandCaData.KnitAreaItem, ExpandCaData.KnitAreaItem>) (knitArea => knitArea))), (System.Func<ExpandCaData.KnitAreaItem, byte>) (knitArea => knitArea.TmpPatternKwPieceNumber))))
            {
              List<ExpandCaData.KnitAreaItem> knitAreas = Enumerable.ToList(Enumerable.Select<ExpandCaData.KnitAreaItem, ExpandCaData.KnitAreaItem>(kwPieceGroup, (System.Func<ExpandCaData.KnitAreaItem, ExpandCaData.KnitAreaItem>) (knitArea => knitArea)));
              int knitAreaInFabricPieceIndex = 0;
              while (knitAreaInFabricPieceIndex < knitAreas.Count)
              {
                ExpandCaData.KnitAreaItem knitAreaItemLayerRear = knitAreas[knitAreaInFabricPieceIndex];
                if (knitAreaItemLayerRear.IsValid)
                {
                  List<ExpandCaData.CaKnitPosItem> knitPosItemList = Enumerable.ToList(Enumerable.Where(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).CaKnitPosData, cp => cp.Layer == ExpandCaData.LayerInfo.Rear && cp.SrcMultiPieceNumber == knitAreaItemLayerRear.TmpPatternMultiPieceNumber && cp.SrcKwPieceNumber == knitAreaItemLayerRear.TmpPatternKwPieceNumber && cp.SrcKnitAreaIndexInFabricPiece == knitAreaInFabricPieceIndex && !cp.IsOutsideForm));
                  int knitAreaIndex = Array.IndexOf<ExpandCaData.KnitAreaItem>(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).DestKnitAreaDataLayerRear, knitAreaItemLayerRear);
                  // Only shape definitions whose Layer has bit 2 set and that point at this rear
                  // area are handled here.
                  foreach (ExpandCaData.CaShapeDefineItem caShapeDefineItem in Enumerable.Where(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).CaShapeDefineData, sdi => ((int) sdi.Layer & 2) > 0 && sdi.CaShapeAreaIndex == knitAreaIndex))
                  {
                    int shapePos = -1;
                    if (caShapeDefineItem.BorderPos == ExpandCaData.BorderPosition.Left)
                    {
                      if (knitAreaItemLayerRear.BorderLeft.GetCalculatedPos(0) == int.MaxValue && !this.FindMasterDown(ExpandCaData.BorderPosition.Left, knitAreaItemLayerRear, knitAreaInFabricPieceIndex, knitAreas, currentRow.RowIndex, ExpandCaData.LayerInfo.Rear, knitPosItemList, true, ref knitAreaItemLayerRear.BorderLeft, out bool searchUp, out int masterRowIndex))
                      {
                        if (searchUp)
                          this.FindMasterUp(ExpandCaData.BorderPosition.Left, knitAreaItemLayerRear, knitAreaInFabricPieceIndex, knitAreas, currentRow.RowIndex, masterRowIndex, ExpandCaData.LayerInfo.Rear, knitPosItemList, ref knitAreaItemLayerRear.BorderLeft);
                      }
                      if (knitAreaItemLayerRear.BorderLeft.GetCalculatedPos(0) != int.MaxValue)
                      {
                        shapePos = knitAreaItemLayerRear.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft);
                        knitAreaItemLayerRear.BorderLeft.IsShapeTransfer = true;
                      }
                    }
                    else
                    {
                      if (knitAreaItemLayerRear.BorderRight.GetCalculatedPos(0) == int.MinValue && !this.FindMasterDown(ExpandCaData.BorderPosition.Right, knitAreaItemLayerRear, knitAreaInFabricPieceIndex, knitAreas, currentRow.RowIndex, ExpandCaData.LayerInfo.Rear, knitPosItemList, true, ref knitAreaItemLayerRear.BorderRight, out bool searchUp, out int masterRowIndex))
                      {
                        if (searchUp)
                          this.FindMasterUp(ExpandCaData.BorderPosition.Right, knitAreaItemLayerRear, knitAreaInFabricPieceIndex, knitAreas, currentRow.RowIndex, masterRowIndex, ExpandCaData.LayerInfo.Rear, knitPosItemList, ref knitAreaItemLayerRear.BorderRight);
                      }
                      if (knitAreaItemLayerRear.BorderRight.GetCalculatedPos(0) != int.MinValue)
                      {
                        shapePos = knitAreaItemLayerRear.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
                        knitAreaItemLayerRear.BorderRight.IsShapeTransfer = true;
                      }
                    }
                    if (shapePos != -1)
                    {
                      knitAreaItemLayerRear.IsUsed = true;
                      cacheRow.NeedleDataCache.SetDirectExpandedFlag(shapePos, 1, ExpandFlags.RightCARear, true);
                      if (this.IsKw)
                      {
                        if (cacheRow.NeedleDataCache.RowLayerCache == null)
                        {
                          cacheRow.NeedleDataCache.RowLayerCache = new KwLayer[cacheRow.NeedleDataCache.OriginalNeedleCnt];
                          for (int index = 0; index < cacheRow.NeedleDataCache.OriginalNeedleCnt; ++index)
                            cacheRow.NeedleDataCache.RowLayerCache[index] = NoLayer;
                        }
                        // A needle already set to L0 by the front pass becomes L0L1, and any other
                        // value becomes L1. So a needle shaped on both layers ends as L0L1 and one
                        // shaped only at the rear ends as L1.
                        if (cacheRow.NeedleDataCache.RowLayerCache[shapePos] == KwLayer.L0)
                          cacheRow.NeedleDataCache.RowLayerCache[shapePos] = KwLayer.L0L1;
                        else
                          cacheRow.NeedleDataCache.RowLayerCache[shapePos] = KwLayer.L1;
                        cacheRow.NeedleDataCache.isRowLayerCacheChanged = true;
                      }
                    }
                  }
                }
                ++knitAreaInFabricPieceIndex;
              }
            }
          }
        }
        // The form data is changed only after the shape flags of both layers are in the cache.
        this.ModifyFormData(metaDataPerRow, cacheRow);
        ExpandCaData.CaFormInfo ca = (ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value;
        // The clone data for this CA provides the cached original row at CaRowIndex and, unless
        // ConditionalDataRowIndex is -1, a conditional row. A null conditional row makes the
        // pattern-border inserts below unconditional.
        CaCloneData dupCaByIndex = this.GetDupCaByIndex(ca.CaIndex);
        CacheNeedleData caOriginalRow = dupCaByIndex.CachesOfNeedleData[ca.CaRowIndex];
        CacheNeedleData caConditionalRow = dupCaByIndex.ConditionalDataRowIndex == -1 ? (CacheNeedleData) null : dupCaByIndex.CachesOfNeedleData[dupCaByIndex.ConditionalDataRowIndex];
        if (ca.CaKnitPosData != null)
        {
          // Additional data is inserted only when at least one knit position has left or right
          // data. Each position then gets both of its sides inserted, and the caches are written
          // to the row straight away.
          if (Enumerable.Any(ca.CaKnitPosData, (Func<ExpandCaData.CaKnitPosItem, bool>) (kp => kp.CaAdditionalDataLeft != null || kp.CaAdditionalDataRight != null)))
          {
            foreach (ExpandCaData.CaKnitPosItem knitPosItem in ca.CaKnitPosData)
            {
              this.InsertAdditionalPosData(cacheRow, caOriginalRow, ca.IsKnitRow, knitPosItem.CaAdditionalDataLeft, knitPosItem.SrcKnitAreaBorderLeftPos, knitPosItem.SrcKnitAreaBorderRightPos, knitPosItem.SrcRow, dupCaByIndex, knitPosItem.Layer, knitPosItem);
              this.InsertAdditionalPosData(cacheRow, caOriginalRow, ca.IsKnitRow, knitPosItem.CaAdditionalDataRight, knitPosItem.SrcKnitAreaBorderLeftPos, knitPosItem.SrcKnitAreaBorderRightPos, knitPosItem.SrcRow, dupCaByIndex, knitPosItem.Layer, knitPosItem);
            }
            cacheRow.CopyCachesToRow(metaDataPerRow.Row, true, false, false, true);
          }
        }
        // Gore data is evaluated after the additional position data has been written, and before
        // the pattern-border data below is inserted.
        this.EvaluateGoreData(metaDataPerRow, cacheRow);
        // Only front-layer knit areas are checked for pattern-border data.
        if (Enumerable.Any(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).DestKnitAreaDataLayerFront, (Func<ExpandCaData.KnitAreaItem, bool>) (knitArea => knitArea.BorderLeft.CaPatternBorderData != null || knitArea.BorderRight.CaPatternBorderData != null)))
        {
          ExpandCaData.KnitAreaItem[] areaItemLayerFront = ((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).DestKnitAreaDataLayerFront;
          for (int index = 0; index < areaItemLayerFront.Length; ++index)
          {
            ExpandCaData.KnitAreaItem knitAreaItemLayerFront = areaItemLayerFront[index];
            if (knitAreaItemLayerFront.BorderLeft.CaPatternBorderData != null)
            {
              bool doInsert = true;
              // With a conditional row, the block of columns to insert is chosen by the
              // conditional value, and the insert is skipped if no column matches.
              if (caConditionalRow != null)
              {
                // The color-column count comes from the segment whose column range contains
                // CaStartAddColumn, with the left pattern-border kind.
                int cntColorColumns = ((IEnumerable<CaSegment>) dupCaByIndex.Segments).FirstOrDefault<CaSegment>((Func<CaSegment, bool>) (segment => (int) segment.CaSegmentColumns.Start <= (int) knitAreaItemLayerFront.BorderLeft.CaPatternBorderData.CaStartAddColumn && (int) segment.CaSegmentColumns.Start + (int) segment.CaSegmentColumns.Count > (int) knitAreaItemLayerFront.BorderLeft.CaPatternBorderData.CaStartAddColumn)).GetCntColorColumns((Key16) 0, CaSegment.ColorColumnKind.PatternBorderLeft, 0, null);
                int calculatedPos1 = knitAreaItemLayerFront.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft);
                int calculatedPos2 = knitAreaItemLayerFront.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
                FormFlags[] shapeFlagsCache = cacheRow.NeedleDataCache.ShapeFlagsCache;
                int counter = 0;
                ushort conditionalValue = 0;
                // From the left border rightwards, needles flagged GoreForbidden are skipped, and
                // the conditional value is read at the (count+1)-th allowed needle. With count 2,
                // needles 10 to 20 and needle 11 forbidden, the allowed needles are 10, 12 and 13,
                // so needle 13 is read. If the span is too short, the value stays 0.
                for (int needle = calculatedPos1; needle <= calculatedPos2; ++needle)
                {
                  if ((shapeFlagsCache[needle] & FormFlags.GoreForbidden) == FormFlags.None)
                  {
                    ++counter;
                    if (counter == cntColorColumns + 1)
                    {
                      conditionalValue = cacheRow.MetaData.CaConditionalData[needle];
                      break;
                    }
                  }
                }
                ushort symbolValue = 0;
                bool found = false;
                // Symbol ids from 2701 to 2799 are turned into values 1 to 99 (2705 gives 5). A
                // column outside that range keeps the value of the previous column. The first
                // column whose value equals the conditional value becomes the new start, and the
                // end is start + count - 1, so a match at 42 with count 3 gives columns 42 to 44.
                for (int caStartAddColumn = (int) knitAreaItemLayerFront.BorderLeft.CaPatternBorderData.CaStartAddColumn; caStartAddColumn <= (int) knitAreaItemLayerFront.BorderLeft.CaPatternBorderData.CaEndAddColumn; ++caStartAddColumn)
                {
                  if ((int) caConditionalRow.SymbolIdCache[caStartAddColumn] >= 2701 && (int) caConditionalRow.SymbolIdCache[caStartAddColumn] <= 2799)
                    symbolValue = (ushort) ((uint) caConditionalRow.SymbolIdCache[caStartAddColumn] - 2700U);
                  if ((int) conditionalValue == (int) symbolValue)
                  {
                    knitAreaItemLayerFront.BorderLeft.CaPatternBorderData.CaStartAddColumn = caStartAddColumn;
                    knitAreaItemLayerFront.BorderLeft.CaPatternBorderData.CaEndAddColumn = caStartAddColumn + cntColorColumns - 1;
                    found = true;
                    break;
                  }
                }
                if (!found)
                  doInsert = false;
              }
              // The pattern-border data is inserted over the area's full left-to-right needle
              // span, with no knit position or source row.
              if (doInsert)
                this.InsertAdditionalPosData(cacheRow, caOriginalRow, ca.IsKnitRow, knitAreaItemLayerFront.BorderLeft.CaPatternBorderData, knitAreaItemLayerFront.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft), knitAreaItemLayerFront.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft), null, dupCaByIndex, ExpandCaData.LayerInfo.Front, null);
            }
            if (knitAreaItemLayerFront.BorderRight.CaPatternBorderData != null)
            {
              bool doInsert = true;
              if (caConditionalRow != null)
              {
                // The right border uses the right pattern-border column kind, and its needle walk
                // below runs from the right border leftwards.
                int cntColorColumns = ((IEnumerable<CaSegment>) dupCaByIndex.Segments).FirstOrDefault<CaSegment>((Func<CaSegment, bool>) (segment => (int) segment.CaSegmentColumns.Start <= (int) knitAreaItemLayerFront.BorderRight.CaPatternBorderData.CaStartAddColumn && (int) segment.CaSegmentColumns.Start + (int) segment.CaSegmentColumns.Count > (int) knitAreaItemLayerFront.BorderRight.CaPatternBorderData.CaStartAddColumn)).GetCntColorColumns((Key16) 0, CaSegment.ColorColumnKind.PatternBorderRight, 0, null);
                int calculatedPos1 = knitAreaItemLayerFront.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft);
                int calculatedPos2 = knitAreaItemLayerFront.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft);
                FormFlags[] shapeFlagsCache = cacheRow.NeedleDataCache.ShapeFlagsCache;
                int counter = 0;
                ushort conditionalValue = 0;
                // This mirrors the left-border walk, so the (count+1)-th allowed needle is counted
                // from the right edge of the area.
                for (int needle = calculatedPos2; needle >= calculatedPos1; --needle)
                {
                  if ((shapeFlagsCache[needle] & FormFlags.GoreForbidden) == FormFlags.None)
                  {
                    ++counter;
                    if (counter == cntColorColumns + 1)
                    {
                      conditionalValue = cacheRow.MetaData.CaConditionalData[needle];
                      break;
                    }
                  }
                }
                ushort symbolValue = 0;
                bool found = false;
                for (int caStartAddColumn = (int) knitAreaItemLayerFront.BorderRight.CaPatternBorderData.CaStartAddColumn; caStartAddColumn <= (int) knitAreaItemLayerFront.BorderRight.CaPatternBorderData.CaEndAddColumn; ++caStartAddColumn)
                {
                  if ((int) caConditionalRow.SymbolIdCache[caStartAddColumn] >= 2701 && (int) caConditionalRow.SymbolIdCache[caStartAddColumn] <= 2799)
                    symbolValue = (ushort) ((uint) caConditionalRow.SymbolIdCache[caStartAddColumn] - 2700U);
                  if ((int) conditionalValue == (int) symbolValue)
                  {
                    knitAreaItemLayerFront.BorderRight.CaPatternBorderData.CaStartAddColumn = caStartAddColumn;
                    knitAreaItemLayerFront.BorderRight.CaPatternBorderData.CaEndAddColumn = caStartAddColumn + cntColorColumns - 1;
                    found = true;
                    break;
                  }
                }
                if (!found)
                  doInsert = false;
              }
              if (doInsert)
                this.InsertAdditionalPosData(cacheRow, caOriginalRow, ca.IsKnitRow, knitAreaItemLayerFront.BorderRight.CaPatternBorderData, knitAreaItemLayerFront.BorderLeft.GetCalculatedPos(this.InsertColumnCntLeft), knitAreaItemLayerFront.BorderRight.GetCalculatedPos(this.InsertColumnCntLeft), null, dupCaByIndex, ExpandCaData.LayerInfo.Front, null);
            }
          }
        }
        // In knit rows, binding is suppressed at the lowest or highest used knit position of each
        // knit position entry, for each side whose flag is set.
        if (((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).IsKnitRow)
        {
          foreach (ExpandCaData.CaKnitPosItem knitPosItem in Enumerable.ToList(((ExpandCaData.CaFormInfo) metaDataPerRow.Data.Value).CaKnitPosData))
          {
            if (knitPosItem.DoSuppressBindingLeft)
              cacheRow.NeedleDataCache.SetDirectExpandedFlag(knitPosItem.SrcUsedMinPosWithKnitData, 1, ExpandFlags.SuppressBindingLeft, true);
            if (knitPosItem.DoSuppressBindingRight)
              cacheRow.NeedleDataCache.SetDirectExpandedFlag(knitPosItem.SrcUsedMaxPosWithKnitData, 1, ExpandFlags.SuppressBindingRight, true);
          }
        }
        // The row-level layer is taken from the distinct marked values in the layer cache. None
        // leaves L0 and drops the cache. One value, for example only L1, becomes the row layer and
        // the cache is dropped. Two or more values, such as L0 and L1, give L0L1 and the
        // per-needle cache is kept.
        if (this.IsKw)
        {
          KwLayer layer = KwLayer.L0;
          IControlDataKwLayerRw writeable = metaDataPerRow.Row.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer).GetWriteable();
          bool hasUnknownLayer = false;
          if (cacheRow.NeedleDataCache.RowLayerCache != null)
          {
            IEnumerable<KwLayer> kwLayers = Enumerable.Where((System.Collections.Generic.IEnumerable<KwLayer>) Enumerable.ToHashSet(cacheRow.NeedleDataCache.RowLayerCache), (Func<KwLayer, bool>) (data => data != NoLayer));
            // This flag is read before the cache may be set to null, so the fill step below also
            // checks that the cache still exists.
            hasUnknownLayer = Enumerable.Any(cacheRow.NeedleDataCache.RowLayerCache, (Func<KwLayer, bool>) (data => data == NoLayer));
            if (Enumerable.Count<KwLayer>(kwLayers) == 0)
            {
              cacheRow.NeedleDataCache.RowLayerCache = (KwLayer[]) null;
              cacheRow.NeedleDataCache.isRowLayerCacheChanged = true;
            }
            else if (Enumerable.Count<KwLayer>(kwLayers) == 1)
            {
              cacheRow.NeedleDataCache.RowLayerCache = (KwLayer[]) null;
              cacheRow.NeedleDataCache.isRowLayerCacheChanged = true;
              layer = Enumerable.First<KwLayer>(kwLayers);
            }
            else
              layer = KwLayer.L0L1;
          }
          writeable.SetKnittingLayer(layer);
          metaDataPerRow.Row.Set(ControlDataKind.KwLayer, (IControlDataBaseRw) writeable);
          // Each NoLayer entry takes the layer most recently seen to its left. A new search starts
          // at needle 0 and wherever a slack needle follows a needle that was not slack. That
          // search takes the first marked layer at or after the current needle; if none is left,
          // FirstOrDefault gives the enum's zero value.
          if (hasUnknownLayer && cacheRow.NeedleDataCache.RowLayerCache != null)
          {
            bool previousIsSlack = false;
            bool searchLayer = true;
            KwLayer kwLayer = NoLayer;
            for (int needle = 0; needle < cacheRow.NeedleDataCache.CurrentNeedleCnt; ++needle)
            {
              if (needle > 0 && !previousIsSlack)
              {
                if (cacheRow.NeedleDataCache.NaFrontCache[needle] == NeedleActionId.Slack || cacheRow.NeedleDataCache.NaRearCache[needle] == NeedleActionId.Slack)
                  searchLayer = true;
              }
              if (searchLayer)
              {
                kwLayer = Enumerable.FirstOrDefault<KwLayer>(Enumerable.SkipWhile<KwLayer>(Enumerable.Skip<KwLayer>((System.Collections.Generic.IEnumerable<KwLayer>) cacheRow.NeedleDataCache.RowLayerCache, needle), (Func<KwLayer, bool>) (data => data == NoLayer)));
                searchLayer = false;
              }
              if (cacheRow.NeedleDataCache.RowLayerCache[needle] == NoLayer)
                cacheRow.NeedleDataCache.RowLayerCache[needle] = kwLayer;
              else
                kwLayer = cacheRow.NeedleDataCache.RowLayerCache[needle];
              previousIsSlack = cacheRow.NeedleDataCache.NaFrontCache[needle] == NeedleActionId.Slack || cacheRow.NeedleDataCache.NaRearCache[needle] == NeedleActionId.Slack;
            }
            cacheRow.NeedleDataCache.isRowLayerCacheChanged = true;
          }
        }
        // Needles whose front action is Slack have their source row and source needle set to the
        // type's maximum values, and both caches are marked changed so the write below includes
        // them.
        for (int needle = 0; needle < cacheRow.NeedleDataCache.CurrentNeedleCnt; ++needle)
        {
          if (cacheRow.NeedleDataCache.NaFrontCache[needle] == NeedleActionId.Slack)
          {
            cacheRow.NeedleDataCache.SourceRowCache[needle] = uint.MaxValue;
            cacheRow.NeedleDataCache.SourceNeedleCache[needle] = ushort.MaxValue;
            cacheRow.NeedleDataCache.isSourceRowCacheChanged = true;
            cacheRow.NeedleDataCache.isSourceNeedleCacheChanged = true;
          }
        }
        // This is the final write-back of the row caches, with a different flag set from the write
        // after the additional data.
        cacheRow.CopyCachesToRow(metaDataPerRow.Row, true, false, true, true);
        // The stitch lengths are evaluated from the shifted control-column caches and the stored
        // front and rear defaults.
        this.sharedMethods.EvaluateStitchLength(metaDataPerRow.Row, cacheRow.NeedleDataCache.StitchLengthFrontFromControlColumnCache, cacheRow.NeedleDataCache.StitchLengthRearFromControlColumnCache, this.defaultStitchLengthFront, this.defaultStitchLengthRear, false, false);
      }
      // The saved empty-needle actions are restored, so the Slack defaults apply only to the
      // needles inserted above.
      this.State.DefaultNeedleData.EmptyNeedleActionFrontValue = actionFrontValue;
      this.State.DefaultNeedleData.EmptyNeedleActionRearValue = actionRearValue;
      return true;
    }
  }
}
