/*
 * Part of KACreateUtil that prepares form-module entries for matching and checks whether they fit.
 * GetWorkListByGroup orders the entries in KW mode so that partners on collective layers come
 * after the leading entries. CheckEnoughRows asks rowColDataCache whether there is room for the
 * extra rows and gathers failures into a single shared not-enough-rows message in shapeBorder.
 * GetMatchingList turns one tile visual row into insert instructions through ComputeMatchingInfo.
 * It stores them on the shared matcher before asking that matcher to match the widened insertion
 * range.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using static Phx.Components.Technic.KEMatching;
using Phx.Components.Technic.Messages;

#endregion

namespace Phx.Components.Technic
{
  public partial class KACreateUtil : IKACreateUtil
  {
    #region Private Methods

    /// <summary>
    /// Returns false when rowColDataCache rejects the insert. When shapeBorder collects messages,
    /// the failure point is also recorded, so repeated failures add pins to one message rather than
    /// creating many.
    /// </summary>
    private bool CheckEnoughRows(bool isOneDestinationEntry, KAFormModAttrib.KAFormModSubAttrib kaFMS, IRowData iRowInsert, bool bUp, KAFormModAttrib kaFMA)
    {
      // A single destination entry needs one row; otherwise the tile's count of extra visual rows
      // is requested.
      int num = (isOneDestinationEntry ? 1 : kaFMS.FKeTile.CountInsertAdditionalVRows);
      if (!this.rowColDataCache.CheckInsertIsPossible(iRowInsert.RowId, kaFMS.XInsertPos, num, kaFMS.GetAttributeSide(), bUp))
      {
        if (this.shapeBorder.HasCollectMessages)
        {
          // The pin uses the column at ColumnMark and the row of kaFMA.IRowInsert, with no
          // ControlDataKind.
          uint? colId = new uint?(this.srcState.GetColumnByIndex(kaFMS.ColumnMark).ColumnId);
          uint rowId = kaFMA.IRowInsert.RowId;
          (uint?, uint, ControlDataKind?) pinPoint = (colId, rowId, (ControlDataKind?)null);

          string text = this.searchSyntaxGenerator.SearchPointById(this.srcState.GetColumnByIndex(kaFMS.ColumnMark).ColumnId, kaFMA.IRowInsert.RowId);
          // Reuses a message already in the list when its ShortSign and MessageCode match, so each
          // pin and query is appended to it.
          var enoughRowsMessage = this.shapeBorder.MessageList.FirstOrDefault(i => 466944 == (int)i.ShortSign && 104 == i.MessageCode);
          if (enoughRowsMessage != null)
          {
            enoughRowsMessage.PinPositions.Add(pinPoint);
            enoughRowsMessage.SelectionQueries.Add(text);
          }
          else
          {
            List<(uint?, uint, ControlDataKind?)> pinPositions = new List<(uint?, uint, ControlDataKind?)>() { pinPoint };
            List<string> selectionQueries = new List<string>() { text };
            var messageNotEnoughRows = new KAF_NotEnoughRowsMessage(srcState, selectionQueries, pinPositions);
            this.shapeBorder.MessageList.Add(messageNotEnoughRows);
          }
        }
        return false;
      }
      return true;
    }

    /// <summary>
    /// Fills the primary and secondary cover width and lying type for an entry and its docked
    /// partner. Without docking, the second pair is 0 and Underlying. Docking to a right or left
    /// base keeps the entry's own values first and the partner's first sub-attribute second. Any
    /// other docking swaps them.
    /// </summary>
    private static void GetCoverWidthAndLyingType(KAFormModAttrib kaFMA, KAFormModAttrib.KAFormModSubAttrib kaFMS, out byte coverWidth, out byte coverWidth2, out ShapeNarrowingLook sLyingType, out ShapeNarrowingLook sLyingType2)
    {
      if (kaFMA.KaFmDocking == null)
      {
        coverWidth   = kaFMS.CoverWidth;
        sLyingType   = kaFMS.LyingType;
        coverWidth2  = 0;
        sLyingType2  = ShapeNarrowingLook.Underlying;
        return;
      }
      if (kaFMA.IsKwDockingToRightBase() || kaFMA.IsKwDockingToLeftBase())
      {
        coverWidth  = kaFMS.CoverWidth;
        sLyingType  = kaFMS.LyingType;
        coverWidth2 = kaFMA.KaFmDocking.ListModSubAttribs.FirstOrDefault()?.CoverWidth ?? 0;
        sLyingType2 = kaFMA.KaFmDocking.ListModSubAttribs.FirstOrDefault()?.LyingType ??  ShapeNarrowingLook.Underlying;
        return;
      }
      coverWidth2  = kaFMS.CoverWidth;
      sLyingType2  = kaFMS.LyingType;
      coverWidth   = kaFMA.KaFmDocking.ListModSubAttribs.FirstOrDefault()?.CoverWidth ?? 0;
      sLyingType   = kaFMA.KaFmDocking.ListModSubAttribs.FirstOrDefault()?.LyingType ?? ShapeNarrowingLook.Underlying;
    }

    /// <summary>
    /// Outside KW mode the input list is returned as is, without filtering. In KW mode, null
    /// entries, finished entries and entries without a sub-attribute or tile are dropped. The
    /// result holds every leading entry, followed by every collective-layer partner.
    /// </summary>
    private List<KAFormModAttrib> GetWorkListByGroup(List<KAFormModAttrib> keList)
    {
      List<KAFormModAttrib> firstList  = null;
      List<KAFormModAttrib> secondList = null;
      if (!this.IsKwMode)
        return keList;

      foreach (KAFormModAttrib kaFMA in keList)
      {
        if (kaFMA == null || kaFMA.EntryDone)
          continue;

        var kaFMS = kaFMA.ListModSubAttribs.FirstOrDefault();
        if (kaFMS == null || kaFMS.FKeTile == null)
          continue;

        KAFormModAttrib first  = kaFMA;
        KAFormModAttrib second = null;
        // An entry with a collective layer that is not a form-module collective layer is paired
        // with KaFmLayerC.
        if (kaFMA.HasCollectiveLayer() && !kaFMA.HasFormModulCollectiveLayer())
        {
          second = kaFMA.KaFmLayerC;
          var kaFMSLayer = second?.ListModSubAttribs?.FirstOrDefault();
          if (kaFMSLayer != null && kaFMSLayer.FKeTile != null)
          {
            AttribGroup group      = kaFMS.FKeTile.GetGroup();
            AttribGroup groupLayer = kaFMSLayer.FKeTile.GetGroup();
            // If the entry is Group1 and its partner is Group2, the partner is placed first. For
            // example, entry A (Group1) with partner B (Group2) puts B in the leading list and A
            // in the trailing list.
            if (AttribGroup.Group1 == group && AttribGroup.Group2 == groupLayer)
            {
              (first, second) = (second, first);
            }
            // With both groups undefined, order falls to direction and layer: for ToRight, L1
            // leads over L0, and for ToLeft, L0 leads over L1.
            if (AttribGroup.Undefined == group && AttribGroup.Undefined == groupLayer)
            {
              if (ShapeEntryDirection.ToRight == kaFMS.EntryDirection && ShapeEntryDirection.ToRight == kaFMSLayer.EntryDirection &&
                  KwLayer.L0 == kaFMS.Layer && KwLayer.L1 == kaFMSLayer.Layer)
              {
                (first, second) = (second, first);
              }
              if (ShapeEntryDirection.ToLeft == kaFMS.EntryDirection && ShapeEntryDirection.ToLeft == kaFMSLayer.EntryDirection &&
                  KwLayer.L1 == kaFMS.Layer && KwLayer.L0 == kaFMSLayer.Layer)
              {
                (first, second) = (second, first);
              }
            }
          }
        }

        if (firstList == null)
          firstList = new List<KAFormModAttrib>();
        firstList.Add(first);
        if (second != null)
        {
          if (secondList == null)
            secondList = new List<KAFormModAttrib>();
          secondList.Add(second);
        }
      }

      // firstList itself receives the partners; it stays null in KW mode when every entry was
      // skipped.
      List<KAFormModAttrib> workList = firstList;
      if (secondList != null)
        workList.AddRange(secondList);
      return workList;
    }
    
    /// <summary>
    /// abhaehngig vom Matching die entsprechenden Einfgerichtungen bestimmen
    /// </summary>
    private void ComputeMatchingInfo(KAFormModAttrib kaFMA, KAFormModAttrib.KAFormModSubAttrib kaFMS, KeTileVRow vr,
      out List<MatchingInsertInfo> insertInfo, bool additionalBorderPos)
    {
      // Builds insert entries for the start, repeat and end spans of the visual row, skipping
      // spans whose Start is -1. xPos advances across the start and repeat spans; it moves left on
      // the right side.
      int totalcount = 0;
      int xPos       = kaFMS.XInsertPos;
      insertInfo = new List<MatchingInsertInfo>();

      if (-1 != vr.SpansSRE.FirstOrDefault().StartSpan.Start)
      {
        MatchingInsertInfo mati = new MatchingInsertInfo();
        mati.fromPosKe = vr.SpansSRE.FirstOrDefault().StartSpan.Start + vr.VisualRowFromNeedle;
        mati.length    = vr.SpansSRE.FirstOrDefault().StartSpan.Count;
        mati.countInsert = 1;
        // On the right side an entry is placed so that it ends at xPos. For example, with xPos 20
        // and a start count of 2, toPosState is 19 and xPos then becomes 18.
        mati.toPosState = AttribSide.RightSide == kaFMS.Side ? xPos - vr.SpansSRE.FirstOrDefault().StartSpan.Count + 1 : xPos;
        mati.rangeMark  = StartSpanMark;
        xPos += AttribSide.RightSide == kaFMS.Side ? -mati.length : mati.length;
        totalcount = mati.length;
        insertInfo.Add(mati);
      }

      if (-1 != vr.SpansSRE.FirstOrDefault().RepeatSpan.Start)
      {
        var real_count_repeat = kaFMS.GetRealRepeatNarrowingWideningWidth(kaFMA.IsFirstSymbolEntry());
        // The repeat covers whatever width the start span has not filled. For example, on the left
        // side with xPos 12 after a start span of 2, a real width of 9 gives cnt 7. A repeat count
        // of 3 then gives 2 repeats at 12, xPos 18, and a remainder entry of 1 needle at 18.
        int cnt = real_count_repeat - totalcount;

        MatchingInsertInfo mati = new MatchingInsertInfo();
        mati.fromPosKe   = vr.SpansSRE.FirstOrDefault().RepeatSpan.Start + vr.VisualRowFromNeedle;
        mati.length      = vr.SpansSRE.FirstOrDefault().RepeatSpan.Count;
        mati.countInsert = cnt / mati.length;
        mati.toPosState  = AttribSide.RightSide == kaFMS.Side ? xPos - mati.length * mati.countInsert + 1 : xPos;
        // On the right side, when the repeat is wider than cnt, only the last cnt needles of the
        // repeat span are inserted, once, ending at xPos.
        if (0 == mati.countInsert && AttribSide.RightSide == kaFMS.Side)
        {
          mati.fromPosKe = vr.SpansSRE.FirstOrDefault().RepeatSpan.Start + vr.SpansSRE.FirstOrDefault().RepeatSpan.Count + vr.VisualRowFromNeedle - cnt;
          mati.toPosState = xPos - cnt + 1;
          mati.length = cnt;
          mati.countInsert = 1;
        }

        if (0 < mati.length)
        {
          mati.rangeMark   = RepeatSpanMark;
          xPos += AttribSide.RightSide == kaFMS.Side ? -(mati.length * mati.countInsert) : mati.length * mati.countInsert;

          insertInfo.Add(mati);

          var ireminder = cnt % mati.length;
          if (0 < ireminder)
          {
            // The remainder takes the trailing needles of the repeat on the right side and the
            // leading needles on the left side.
            var fromKeNeedle = vr.SpansSRE.FirstOrDefault().RepeatSpan.Start + vr.VisualRowFromNeedle;
            mati = new MatchingInsertInfo();
            mati.fromPosKe = AttribSide.RightSide == kaFMS.Side ? fromKeNeedle + vr.SpansSRE.FirstOrDefault().RepeatSpan.Count - ireminder
                               : fromKeNeedle;
            mati.length      = ireminder;
            mati.countInsert = 1;
            mati.toPosState  = AttribSide.RightSide == kaFMS.Side ? xPos - ireminder + 1 : xPos;
            mati.rangeMark   = RepeatSpanMark;
            insertInfo.Add(mati);
          }
        }
      }

      if (-1 != vr.SpansSRE.FirstOrDefault().EndSpan.Start)
      {
        // The end span is placed from XInsertPos plus or minus NarrowWideningWidth, not from the
        // running xPos.
        xPos = AttribSide.RightSide == kaFMS.Side ? kaFMS.XInsertPos - kaFMS.NarrowWideningWidth : kaFMS.XInsertPos + (int)kaFMS.NarrowWideningWidth;
        // Only when no start or repeat span exists and additionalBorderPos is set, the position
        // comes from AdjustInsertPositionConsideringXPositonSymbol.
        if (additionalBorderPos && -1 == vr.SpansSRE.FirstOrDefault().StartSpan.Start && -1 == vr.SpansSRE.FirstOrDefault().RepeatSpan.Start)
        {
          xPos = AdjustInsertPositionConsideringXPositonSymbol(vr, kaFMS, kaFMS.XInsertPos);
        }
        MatchingInsertInfo mati = new MatchingInsertInfo();
        mati.fromPosKe   = vr.SpansSRE.FirstOrDefault().EndSpan.Start + vr.VisualRowFromNeedle;
        mati.length      = vr.SpansSRE.FirstOrDefault().EndSpan.Count;
        mati.countInsert = 1;
        mati.toPosState  = AttribSide.RightSide == kaFMS.Side ? xPos - vr.SpansSRE.FirstOrDefault().EndSpan.Count + 1 : xPos;
        mati.rangeMark   = EndSpanMark;
        insertInfo.Add(mati);
      }
    }

    [CanBeNull]
    private List<MatchingOutInfo> GetMatchingList(IRowData iRowInsert, KAFormModAttrib kaFMA, KAFormModAttrib.KAFormModSubAttrib kaFMS, KeTileVRow vr, int startMatchingRowIndex,
      int lastMatchingRowIndex, bool additionalBorderPos)
    {
      // liefert null wenn keine Kompatibilitt gegeben ist
      bool[]                  bOk;
      List<MatchingInsertInfo> insertInfo;

      ComputeMatchingInfo(kaFMA, kaFMS, vr, out insertInfo, additionalBorderPos);
      // no matching - no processing here
      if (null == insertInfo)
        return null;

      // MatchRangeList uses this InsertInfo, so it has to be assigned before the call below.
      this.matcher.InsertInfo = insertInfo;

      // auf welcher Startposition wird eine neue Methode initilisiert?
      int startPos = AttribSide.RightSide == kaFMS.Side ? kaFMS.XInsertPos - kaFMS.CompleteWidth + 1 : kaFMS.XInsertPos;
      // fr rechte Nachhakung noch den 3ten Sprung ber das Ende der Musterkreierung hinaus
      startPos = AttribSide.RightSide == kaFMS.Side ? startPos - Math.Max(0, vr.SpansSRE.FirstOrDefault().EndSpan.Count) : startPos;

      // The range runs CompleteWidth plus the end-span count; a negative count counts as 0. For
      // example, on the right side with XInsertPos 20, CompleteWidth 8 and an end count of 2, the
      // range starts at 11 and has length 10, covering 11 to 20.
      return this.matcher.MatchRangeList(iRowInsert, new Phx.Components.Data.PhxSpan<int>(startPos, kaFMS.CompleteWidth + Math.Max(0, vr.SpansSRE.FirstOrDefault().EndSpan.Count)),
                                         kaFMS.FKeTile.KeTile, vr.KeData as IModuleData, out bOk, false,
                                         startMatchingRowIndex, lastMatchingRowIndex);
    }
    #endregion

  }

}
