/*
 * Maps a repeating block of CA columns (caPosMin..caPosMax of actCaNeedleData) onto the pattern
 * positions patternPosMin..patternPosMax of one destination cache row. For each position it
 * decides which needle data kinds come from the source row and which from the CA column. It first
 * works out where in the CA period the walk starts, then loads the source caches, then walks the
 * positions in the chosen direction while the CA index wraps inside its range. It records one kind
 * list and one source index per destination position, in separate arrays for the source and for
 * the CA. Two CopyDirectData calls at the end apply those lists, the source one first and the CA
 * one second. Along the way it widens the caller's used-position ranges, collects positions marked
 * Out, and writes CA conditional card numbers into the row metadata.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

#nullable enable

#pragma warning disable CS8618

namespace Phx.Components.Technic
{
  // ProcessUnit for KW ca, pa

  public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
  {
    /// <summary>
    /// The four used-position values and isProtectedStitchLengthFound are only ever widened or set
    /// to true, never reset, so the caller must seed them. outsideFormPositions only receives
    /// additions. caConditionalDataNeedleData is indexed with the same CA column as
    /// actCaNeedleData, and shapeFlagsCache is indexed by pattern position.
    /// </summary>
    private void EvaluateCaData(CacheNeedleData? caConditionalDataNeedleData, CacheNeedleData? actCaNeedleData, CacheNeedleData? actSrcNeedleData, CacheRow cacheDestRowData, bool isLeftToRight, bool isAdditionalRow, bool isCaKnitRow, bool isJac, 
      bool isOutsideFormSegment, int patternPosMin, int patternPosMax, int caPosMin, int caPosMax, SymbolId caKindOfColumns, Key16 caSingleSearchColor, ref int firstUsedPosSrc, ref int lastUsedPosSrc,
      ref int firstUsedPosSrcWithKnitData, ref int lastUsedPosSrcWithKnitData, ICollection<int> outsideFormPositions, int knitAreaBorderLeft, int knitAreaBorderRight, CaCloneData caClone, CaSegment caSegment, ExpandCaData.LayerInfo layer,
      FormFlags[] shapeFlagsCache, ref bool isProtectedStitchLengthFound)
    {
      // Without CA data there is nothing to map, so the method returns before any output or
      // destination write.
      if (actCaNeedleData == null)
      {
        return;
      }

      // -1 marks an unset bound. An unset or inverted range leaves the destination row untouched.
      if (patternPosMin == -1 || patternPosMax == -1 || patternPosMax < patternPosMin)
      {
        return;
      }

      // caPosCurr indexes the CA caches, while startPatternPosition is the loop cursor over
      // destination and source pattern positions.
      int caPosCurr;
      // Phase offset into the CA period. It stays 0 when the CA has a single column or the column
      // kind is not tied to a piece start or end.
      int shiftMultiplePieceCaPos = 0;
      int startPatternPosition;
      // Left to right starts at patternPosMin with the CA index counting up from caPosMin plus the
      // phase. Right to left starts at patternPosMax with the index counting down from caPosMax
      // minus the phase.
      if (isLeftToRight)
      {
        startPatternPosition = patternPosMin;

        // Richtung von links nach rechts, oft für einteilige Maschinen    
        if (caPosMin != caPosMax)
        {
          // These kinds anchor the CA period at the piece start. Example: piece start 10,
          // patternPosMin 7, no docking moves, InsertColumnCntLeft 0, width 4: (7-10)%4 is -3,
          // plus 4 is 1, and %4 gives 1, so caPosCurr = caPosMin+1 and position 10 meets caPosMin.
          if (caKindOfColumns == SymbolId.CaColumnHoldingForKnitPiece ||
              caKindOfColumns == SymbolId.CaColumnHoldingForAddJacPiece ||
              caKindOfColumns == SymbolId.PaColumnHoldingForKnitPieceColSwap)
          {           
            // faltungs bezogen
            if (State.MultiFabricPieceCount > 1 && caSegment.CaMultiPieceNumber <= State.MultiFabricPieceCount)
            {
              // Pa Feld
              shiftMultiplePieceCaPos = referenzPositions[caSegment.CaMultiPieceNumber - 1].pieceStart;
            }            
            // With a single piece the piece start stays 0 and the phase is measured from needle 0.
            // The % keeps the sign of its left operand, so the width is added and the result
            // reduced again; a pattern position left of the piece start still gives a phase >= 0.
            shiftMultiplePieceCaPos = ((patternPosMin - shiftMultiplePieceCaPos + GetCntMovePositionsForDockings(patternPosMin, knitAreaBorderLeft, knitAreaBorderRight, shapeFlagsCache)  - InsertColumnCntLeft) % (caPosMax - caPosMin + 1) + (caPosMax - caPosMin + 1)) % (caPosMax - caPosMin + 1);
          } else if (caKindOfColumns == SymbolId.CaColumnHoldingForKnitPieceEnd ||
                caKindOfColumns == SymbolId.CaColumnHoldingForAddJacPieceEnd ||
                caKindOfColumns == SymbolId.PaColumnHoldingForKnitPieceEndColSwap)
          {
            // f is the right anchor: the last needle of the machine, or the piece end when several
            // pieces are set up.
            var f = State.NrOfNeedles - 1;
            // CaMultiPieceNumber is 1-based, hence the -1 when indexing referenzPositions.
            if (State.MultiFabricPieceCount > 1 && caSegment.CaMultiPieceNumber <= State.MultiFabricPieceCount)
            {
              f = referenzPositions[caSegment.CaMultiPieceNumber - 1].pieceEnd;
            }
            // k is the start position corrected like the piece-start case: docking moves added and
            // inserted left columns removed.
            var k = patternPosMin + GetCntMovePositionsForDockings(patternPosMin, knitAreaBorderLeft, knitAreaBorderRight, shapeFlagsCache)  - InsertColumnCntLeft;
            // Example: f 19, k 10, width 4: (19-10+1)%4 is 2, and the next line turns it into 4-2
            // = 2. Walking from k to f is 9 steps, and (2+9)%4 is 3, so the last CA column lands
            // exactly on the piece end.
            shiftMultiplePieceCaPos = (f - k + 1) % (caPosMax - caPosMin + 1);
            // A remainder of 0 means k already sits on a period boundary, so the walk starts at
            // caPosMin.
            shiftMultiplePieceCaPos = shiftMultiplePieceCaPos == 0 ? 0 : caPosMax - caPosMin + 1 - shiftMultiplePieceCaPos;            
          }
        }
        
        // position ändern
        caPosCurr = caPosMin + shiftMultiplePieceCaPos;
      }
      else 
      {
        // The walk runs from the right edge of the range back towards patternPosMin.
        startPatternPosition = patternPosMax;

        // Richtung von rechts nach links, oft für viersystem 

        if (caPosMin != caPosMax) 
        {
          if (caKindOfColumns == SymbolId.CaColumnHoldingForKnitPiece ||
              caKindOfColumns == SymbolId.CaColumnHoldingForAddJacPiece ||
              caKindOfColumns == SymbolId.PaColumnHoldingForKnitPieceColSwap)
          {
            // faltungs bezogen
            if (State.MultiFabricPieceCount > 1 && caSegment.CaMultiPieceNumber <= State.MultiFabricPieceCount)
            {
              // Same piece-start anchor as the left-to-right branch, now measured from
              // patternPosMax.
              shiftMultiplePieceCaPos = referenzPositions[caSegment.CaMultiPieceNumber - 1].pieceStart;
            }
            // Example: piece start 0, patternPosMax 9, no moves, width 4: (9+1)%4 is 2, which
            // stays 2 after the next line. caPosCurr = caPosMax-2, and after 9 steps down position
            // 0 reaches caPosMax-3 = caPosMin, the same alignment as the left-to-right case.
            shiftMultiplePieceCaPos = ((patternPosMax + GetCntMovePositionsForDockings(patternPosMax, knitAreaBorderLeft, knitAreaBorderRight, shapeFlagsCache)  - InsertColumnCntLeft  - shiftMultiplePieceCaPos + 1) % (caPosMax - caPosMin + 1) + (caPosMax - caPosMin + 1)) % (caPosMax - caPosMin + 1);
            shiftMultiplePieceCaPos = shiftMultiplePieceCaPos == 0 ? 0 : caPosMax - caPosMin + 1 - shiftMultiplePieceCaPos;
          } else if (caKindOfColumns == SymbolId.CaColumnHoldingForKnitPieceEnd ||
                caKindOfColumns == SymbolId.CaColumnHoldingForAddJacPieceEnd ||
                caKindOfColumns == SymbolId.PaColumnHoldingForKnitPieceEndColSwap)
          {
            // Right anchor for the piece-end kinds, chosen exactly as in the left-to-right branch.
            var f = State.NrOfNeedles - 1;
            if (State.MultiFabricPieceCount > 1 && caSegment.CaMultiPieceNumber <= State.MultiFabricPieceCount)
            {
              f = referenzPositions[caSegment.CaMultiPieceNumber - 1].pieceEnd;
            }
            // p is patternPosMax with the same docking and inserted-column correction as k above.
            var p = patternPosMax + GetCntMovePositionsForDockings(patternPosMax, knitAreaBorderLeft, knitAreaBorderRight, shapeFlagsCache)  - InsertColumnCntLeft;
            // Example: f 19, p 17, width 4: the phase is 2, so position 17 gets caPosMax-2, and
            // counting back up two positions puts caPosMax on the piece end.
            shiftMultiplePieceCaPos = (f - p) % (caPosMax - caPosMin + 1);
          }
        }
       
        // The phase is subtracted because the CA index counts down in this direction.
        caPosCurr = caPosMax - shiftMultiplePieceCaPos;        
      }

      // The piece-anchored kinds, including their C3 variants, form the derived group. This group
      // takes its copy kinds from checkNeedleDataforAdditionalData, fills the source cache without
      // the inserted-column offset, and protects stitch lengths by dropping the CA kind rather
      // than keeping the source kind.
      bool isDerivedDataAdd = caKindOfColumns == SymbolId.CaColumnHoldingForKnitPieceEnd ||
         caKindOfColumns == SymbolId.PaColumnHoldingForKnitPieceEndColSwap ||
         caKindOfColumns == SymbolId.C3CaColumnHoldingForKnitPieceEnd ||
         caKindOfColumns == SymbolId.C3PaColumnHoldingForKnitPieceEndColSwap ||
         caKindOfColumns == SymbolId.CaColumnHoldingForKnitPiece ||
         caKindOfColumns == SymbolId.C3CaColumnHoldingForKnitPiece ||
         caKindOfColumns == SymbolId.PaColumnHoldingForKnitPieceColSwap ||
         caKindOfColumns == SymbolId.C3PaColumnHoldingForKnitPieceColSwap;

      // A null set means no kinds are copied from the source. Only the front colour is loaded for
      // comparison.
      HashSet<NeedleDataKind>? copyNeedleDataKind = null;
      // Source kinds are copied only for CA knit rows inside the form segment that have a source
      // row.
      if (isCaKnitRow && !isOutsideFormSegment && actSrcNeedleData != null)
      {
        if (isDerivedDataAdd)
        {
          copyNeedleDataKind = checkNeedleDataforAdditionalData;
        }
        else
        {
          if (isAdditionalRow)
          {
            if (isJac)
            {
              copyNeedleDataKind = copyNeedleDataKindForAdditionalRowsAndJac;
            }
            else if (caKindOfColumns != SymbolId.CaDckCarrier)
            {
              // A CaDckCarrier column in an additional non-jac row gets no kind list here and
              // falls to the empty set below.
              copyNeedleDataKind = copyNeedleDataKindForAdditionalRows;
            }
          }
          else
          {
            copyNeedleDataKind = copyNeedleDataKindForMainRows;
          }
          // shp FormDataExpanddefaults
          if (copyNeedleDataKind == null)
          {
            // An empty set, unlike null, keeps a position on the copy path, but the Count check
            // before writing a copy entry then adds nothing.
            copyNeedleDataKind = new HashSet<NeedleDataKind>();
          }
        }
      }

      if (actSrcNeedleData != null)
      {
        // ColorIndexFront is always loaded because the loop compares the source front colour with
        // caSingleSearchColor, and EvaluateColorsInRow reads it.
        var hashSetNeedleDataKindsSrc = new HashSet<NeedleDataKind>() { NeedleDataKind.ColorIndexFront };
        if (copyNeedleDataKind != null && copyNeedleDataKind.Count > 0)
        {
          hashSetNeedleDataKindsSrc = new HashSet<NeedleDataKind>(copyNeedleDataKind);
          hashSetNeedleDataKindsSrc.Add(NeedleDataKind.ColorIndexFront);
        }
        // The offset passed is 0 for derived kinds and InsertColumnCntLeft otherwise.
        actSrcNeedleData.FillCacheData(hashSetNeedleDataKindsSrc.ToArray(), isDerivedDataAdd ? 0 : InsertColumnCntLeft, true);
      }
      // These hold the raw CA colour and the resolved colour of the previously handled position.
      // EvaluateColorsInRow is then only called again when the raw CA colour changes.
      Key16 lastFrontColorUsed = Key16.Empty;
      Key16 lastColorFrontCaUsed = Key16.Empty;

      // All per-position arrays are indexed by destination pattern position and are consumed by
      // the two CopyDirectData calls at the end.
      var destLength = cacheDestRowData.NeedleDataCache.CurrentNeedleCnt;
      var destUpdateNeedleDataKindCopy = new NeedleDataKind[destLength][];
      var destUpdatePositionsCopy = new int[destLength];
      var destUpdateNeedleDataKindCa = new NeedleDataKind[destLength][];
      var destUpdatePositionsCa = new int[destLength];
      var paintColorFrontCaCopy = new Key16[destLength];
      for (var i = 0; i < destLength; i++)
      {
        // For KW every destination needle starts with an UpdateMachineKw1 copy entry, even
        // positions the loop never handles. Otherwise a null kind list with int.MaxValue marks a
        // position with nothing to copy.
        if (IsKw)
        {
          destUpdateNeedleDataKindCopy[i] = new NeedleDataKind[] { NeedleDataKind.UpdateMachineKw1 };
          // The source position is the destination position minus the inserted left columns. With
          // InsertColumnCntLeft 2, destination 5 reads source 3.
          destUpdatePositionsCopy[i] = i - InsertColumnCntLeft;
        }
        else
        {
          destUpdateNeedleDataKindCopy[i] = null;
          destUpdatePositionsCopy[i] = int.MaxValue;
        }
        // CA entries start empty and are only set for positions where CA data is written.
        destUpdateNeedleDataKindCa[i] = null;
        destUpdatePositionsCa[i] = int.MaxValue;
      }

      // The loop stays inside the pattern range, at or above 0, and below the row's original
      // needle count. It also ends by the break statements at either end of shapeFlagsCache.
      int originalNeedleCnt = cacheDestRowData.NeedleDataCache.OriginalNeedleCnt;
      while (startPatternPosition >= patternPosMin && startPatternPosition >= 0 &&
            startPatternPosition <= patternPosMax && startPatternPosition < originalNeedleCnt)
      {
        // Fresh copies are needed because both sets are pruned per position.
        var hashSetNeedleDataKindsCopy = copyNeedleDataKind != null ? new HashSet<NeedleDataKind>(copyNeedleDataKind) : null;
        // The CA kinds start from the kinds used at the current CA column.
        var hashSetNeedleDataKindsCa = new HashSet<NeedleDataKind>(actCaNeedleData.UsedNeedleDataKind[caPosCurr]);

        // Positions that fail this test write nothing, but the CA index still advances, so the CA
        // pattern keeps its alignment with the positions.
        if (caKindOfColumns == SymbolId.CaKaffeMusterChip || caKindOfColumns == SymbolId.CaKaffeMusterChipCutSW || 
            isDerivedDataAdd || isJac  
            || (actSrcNeedleData != null && caSingleSearchColor.Key == actSrcNeedleData.ColorFrontCache[startPatternPosition].Key) )
        {
          var isOutsideList = false;
          var colorFrontCa = lastColorFrontCaUsed;
          // When the raw CA colour equals the previous one, the previously resolved colour is
          // reused.
          if (actCaNeedleData.ColorFrontCache[caPosCurr].Key != lastFrontColorUsed.Key)
          {
            colorFrontCa = actCaNeedleData.ColorFrontCache[caPosCurr];
            // With placeholder colours the CA colour is replaced by the first colour
            // EvaluateColorsInRow returns, or by the default Key16 if it returns none.
            if (caClone.PlaceHolderColors.Count > 0 && actSrcNeedleData != null)
            {
              var hashSetColor = new HashSet<Key16>() { actCaNeedleData.ColorFrontCache[caPosCurr] };
              var e = EvaluateColorsInRow(actSrcNeedleData.OriginalRow.RowId, actSrcNeedleData.ColorFrontCache, knitAreaBorderLeft, knitAreaBorderRight, hashSetColor, caClone, caSegment, layer).FirstOrDefault();
              colorFrontCa = e;
            }
          }
          
          // Stored per position and passed to the CA copy as its paint colours.
          paintColorFrontCaCopy[startPatternPosition] = colorFrontCa;

          // Out on either bed marks the position as outside the form and cancels every source copy
          // for it.
          if (actCaNeedleData.NaFrontCache[caPosCurr] == NeedleActionId.Out || actCaNeedleData.NaRearCache[caPosCurr] == NeedleActionId.Out)
          {
            outsideFormPositions.Add(startPatternPosition);
            isOutsideList = true;
            hashSetNeedleDataKindsCopy = null;
          }

          // isOutsideList ends false only inside the form segment on a CA knit row with a zero
          // resolved colour and Not on both beds. Such a position writes no data, and only its
          // conditional card number below can still be set.
          if (isOutsideFormSegment || !isCaKnitRow || colorFrontCa.Key != 0 || actCaNeedleData.NaFrontCache[caPosCurr] != NeedleActionId.Not || actCaNeedleData.NaRearCache[caPosCurr] != NeedleActionId.Not)
          {
            isOutsideList = true;
          }

          if (isOutsideList)
          {
            if (hashSetNeedleDataKindsCopy != null)
            {
              // Derived kinds: a nonzero CA stitch length is never copied from the source. If the
              // source value is user-defined, nonzero and different, the CA kind is dropped as
              // well, so neither copy touches it and the existing value stays.
              if (isDerivedDataAdd)
              {
                if (actCaNeedleData.StitchLengthFrontCache[caPosCurr].Key != 0)
                {
                  if (actSrcNeedleData != null && (actSrcNeedleData.StitchLengthFrontCache[startPatternPosition].Key != 0) && ((ushort)(actSrcNeedleData.ExpandFlagsCache[startPatternPosition] & ExpandFlags.StitchLengthFrontUserDefined) > 0) && 
                     actSrcNeedleData.StitchLengthFrontCache[startPatternPosition].Key != actCaNeedleData.StitchLengthFrontCache[caPosCurr].Key)
                  {
                    isProtectedStitchLengthFound = true;
                    hashSetNeedleDataKindsCa.Remove(NeedleDataKind.StitchLengthIndexFront);
                  }
                  //else keep value, prevent direct setting
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.StitchLengthIndexFront);
                }
                if (actCaNeedleData.StitchLengthRearCache[caPosCurr].Key != 0) {
                  if (actSrcNeedleData != null &&  (actSrcNeedleData.StitchLengthRearCache[startPatternPosition].Key != 0) && ((ushort)(actSrcNeedleData.ExpandFlagsCache[startPatternPosition] & ExpandFlags.StitchLengthRearUserDefined) > 0) && 
                     actSrcNeedleData.StitchLengthRearCache[startPatternPosition].Key != actCaNeedleData.StitchLengthRearCache[caPosCurr].Key)
                  {
                    isProtectedStitchLengthFound = true;
                    hashSetNeedleDataKindsCa.Remove(NeedleDataKind.StitchLengthIndexRear);
                  }
                  //else keep value, prevent direct setting
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.StitchLengthIndexRear);
                }
              }
              else
              {
                // Colours come from the CA instead of the source when a non-jac resolved colour
                // differs from the search colour, or when either bed is Out.
                if ((!isJac && caSingleSearchColor.Key != colorFrontCa.Key) || actCaNeedleData.NaFrontCache[caPosCurr] == NeedleActionId.Out || actCaNeedleData.NaRearCache[caPosCurr] == NeedleActionId.Out)
                {
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.ColorIndexFront);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.ColorIndexRear);
                }
                // CA is only data source
                if (actCaNeedleData.NaFrontCache[caPosCurr] != NeedleActionId.Not || actCaNeedleData.NaRearCache[caPosCurr] != NeedleActionId.Not ||
                  actCaNeedleData.NaFrontCache[caPosCurr] == NeedleActionId.Out || actCaNeedleData.NaRearCache[caPosCurr] == NeedleActionId.Out)
                {
                  // Any CA needle action other than Not makes the CA the only source of the symbol
                  // and the symbol-related kinds.
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.SymbolId);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.RemovalWasteLamela);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.RemovalWasteTransfer);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.TransferMoveTimesMore65535);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.SymbolIdJacq1);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.SymbolIdJacq2);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.SymbolIdJacq3);
                }
                //Non supported NeedleDataKinds in C3
                if (actCaNeedleData.StitchLengthFrontCache[caPosCurr].Key != 0)
                {
                  // Unlike the derived case, a protected user-defined source stitch length stays
                  // in the copy set. The loop further down then removes it from the CA set, so the
                  // source value is the one written.
                  if (actSrcNeedleData != null && (actSrcNeedleData.StitchLengthFrontCache[startPatternPosition].Key != 0) && ((ushort)(actSrcNeedleData.ExpandFlagsCache[startPatternPosition] & ExpandFlags.StitchLengthFrontUserDefined) > 0) &&
                     actSrcNeedleData.StitchLengthFrontCache[startPatternPosition].Key != actCaNeedleData.StitchLengthFrontCache[caPosCurr].Key)
                  {
                    isProtectedStitchLengthFound = true;
                  }
                  else
                  { 
                    hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.StitchLengthIndexFront);
                  }
                }
                if (actCaNeedleData.StitchLengthRearCache[caPosCurr].Key != 0)
                {
                  if (actSrcNeedleData != null && (actSrcNeedleData.StitchLengthRearCache[startPatternPosition].Key != 0) && ((ushort)(actSrcNeedleData.ExpandFlagsCache[startPatternPosition] & ExpandFlags.StitchLengthRearUserDefined) > 0) &&
                     actSrcNeedleData.StitchLengthRearCache[startPatternPosition].Key != actCaNeedleData.StitchLengthRearCache[caPosCurr].Key)
                  {
                    isProtectedStitchLengthFound = true;
                  } else
                  {
                    hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.StitchLengthIndexRear);
                  }
                }
                // Both second stitch lengths are dropped together when the CA sets either of them.
                if (actCaNeedleData.StitchLengthSecondFrontCache[caPosCurr] != 0 || actCaNeedleData.StitchLengthSecondRearCache[caPosCurr] != 0)
                {
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.StitchLengthSecondFront);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.StitchLengthSecondRear);
                }
                //No one is using this data
                if (actCaNeedleData.KeKeyCache[caPosCurr].Key != 0)
                {
                  // A nonzero CA KeKey takes over the removal and transfer kinds from the source.
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.RemovalWasteLamela);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.RemovalWasteTransfer);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.TransferMoveTimesMore65535);
                }
                // CA shape flags on either level replace both source shape flag kinds.
                if (actCaNeedleData.ShapeFlagsCache[caPosCurr] != 0 || actCaNeedleData.ShapeFlagsL1Cache[caPosCurr] != 0)
                {
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.ShapeFlagsL1);
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.ShapeFlagsL2);
                }
                // Warp colour and rotation are only checked on warp machines.
                if (isWarpMc )
                {
                  if (actCaNeedleData.WarpYcColorCache[caPosCurr].Key != 0)
                  {
                    hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.WarpYcColor);
                  }
                  if ((ushort)actCaNeedleData.WarpRotationCache[caPosCurr] != 0)
                  {
                    hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.WarpRotation);
                  }
                }
                if (actCaNeedleData.SystemModificationFrontCache[caPosCurr] != 0)
                {
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.SystemModificationFront);
                }
                if (actCaNeedleData.SystemModificationRearCache[caPosCurr] != 0)
                {
                  hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.SystemModificationRear);
                }
                // A copy entry is only written when at least one source kind is left.
                if (hashSetNeedleDataKindsCopy.Count > 0)
                {
                  // use hashSetNeedleDataKindsCa when copy source is empty
                  if (actSrcNeedleData != null)
                  {
                    // The source has no needle action on either bed (or no such cache) and no
                    // KeKey, and the CA also has Not on both beds. Source colours are then not
                    // copied, and CA colours are dropped too when both are zero or the row is a
                    // main row.
                    if (actSrcNeedleData.NaFrontCache == null || NeedleActionIdExtensionInData.IsEmptyOrNANot(actSrcNeedleData.NaFrontCache[startPatternPosition]))
                    {
                      if (actSrcNeedleData.NaRearCache == null || NeedleActionIdExtensionInData.IsEmptyOrNANot(actSrcNeedleData.NaRearCache[startPatternPosition]))
                      { 
                        if (actSrcNeedleData.KeKeyCache == null || actSrcNeedleData.KeKeyCache[startPatternPosition].Key == 0)
                        {
                          if (actCaNeedleData.NaFrontCache[caPosCurr] == NeedleActionId.Not && actCaNeedleData.NaRearCache[caPosCurr] == NeedleActionId.Not)
                          {
                            hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.ColorIndexFront);
                            hashSetNeedleDataKindsCopy.Remove(NeedleDataKind.ColorIndexRear);
                            if (colorFrontCa.Key == 0 && actCaNeedleData.ColorRearCache[caPosCurr].Key == 0 || !isAdditionalRow)
                            {
                              hashSetNeedleDataKindsCa.Remove(NeedleDataKind.ColorIndexFront);
                              hashSetNeedleDataKindsCa.Remove(NeedleDataKind.ColorIndexRear);
                            }
                          }
                        }
                      }
                    }
                  }
                  if (IsKw)
                  {
                    // The KW marker is added after pruning so that it always reaches the copy
                    // entry.
                    hashSetNeedleDataKindsCopy.Add(NeedleDataKind.UpdateMachineKw1);
                  }
                  destUpdateNeedleDataKindCopy[startPatternPosition] = hashSetNeedleDataKindsCopy.ToArray();
                  // Same inserted-column shift as the initial KW entries.
                  destUpdatePositionsCopy[startPatternPosition] = startPatternPosition - InsertColumnCntLeft;
                  // Kinds copied from the source are removed from the CA set, so each kind at a
                  // position has a single source.
                  foreach (NeedleDataKind kind in hashSetNeedleDataKindsCopy) {
                    hashSetNeedleDataKindsCa.Remove(kind);
                  }
                  // Yellow on both beds widens the plain used range. Any other case widens the
                  // range with knit data.
                  if (actCaNeedleData.NaFrontCache[caPosCurr] == NeedleActionId.Yellow && actCaNeedleData.NaRearCache[caPosCurr] == NeedleActionId.Yellow)
                  {
                    firstUsedPosSrc = Math.Min(firstUsedPosSrc, startPatternPosition);
                    lastUsedPosSrc = Math.Max(lastUsedPosSrc, startPatternPosition);
                  } else if (actCaNeedleData.NaFrontCache[caPosCurr] != NeedleActionId.Yellow || actCaNeedleData.NaRearCache[caPosCurr] != NeedleActionId.Yellow ||
                    actCaNeedleData.SymbolIdCache[caPosCurr] != SymbolId.EmptyNeedle)
                  {
                    firstUsedPosSrcWithKnitData = Math.Min(firstUsedPosSrcWithKnitData, startPatternPosition);
                    lastUsedPosSrcWithKnitData = Math.Max(lastUsedPosSrcWithKnitData, startPatternPosition);
                  }
                }
              }
            }
            // only write the caData when aper or paper 
            if (!isOutsideFormSegment && colorFrontCa.Key == 0 && ((actCaNeedleData.SymbolIdCache[caPosCurr] == SymbolId.EmptyNeedle || actCaNeedleData.SymbolIdCache[caPosCurr] == SymbolId.SelectNeedleInUserExpression)
              && actCaNeedleData.NaFrontCache[caPosCurr] == NeedleActionId.Not  && actCaNeedleData.NaRearCache[caPosCurr] == NeedleActionId.Not
              && actCaNeedleData.NaFrontCache[caPosCurr] != NeedleActionId.Out  && actCaNeedleData.NaRearCache[caPosCurr] != NeedleActionId.Out
              && actCaNeedleData.WarpYcColorCache[caPosCurr].Key == 0))
            {
              // nothing to do, keep data from AP PA source
            }
            else
            {
              // A CA entry reads from the current CA column, not from the pattern position.
              if (hashSetNeedleDataKindsCa.Count > 0)
              {
                destUpdateNeedleDataKindCa[startPatternPosition] = hashSetNeedleDataKindsCa.ToArray();
                destUpdatePositionsCa[startPatternPosition] = caPosCurr;
                if (actCaNeedleData.NaFrontCache[caPosCurr] == NeedleActionId.Yellow && actCaNeedleData.NaRearCache[caPosCurr] == NeedleActionId.Yellow)
                {
                  firstUsedPosSrc = Math.Min(firstUsedPosSrc, startPatternPosition);
                  lastUsedPosSrc = Math.Max(lastUsedPosSrc, startPatternPosition);
                }
                else if (actCaNeedleData.NaFrontCache[caPosCurr] != NeedleActionId.Yellow || actCaNeedleData.NaRearCache[caPosCurr] != NeedleActionId.Yellow ||
                  actCaNeedleData.SymbolIdCache[caPosCurr] != SymbolId.EmptyNeedle)
                {
                  firstUsedPosSrcWithKnitData = Math.Min(firstUsedPosSrcWithKnitData, startPatternPosition);
                  lastUsedPosSrcWithKnitData = Math.Max(lastUsedPosSrcWithKnitData, startPatternPosition);
                }
              }
              
              // Out gives AddOnlyForOut. Otherwise additional CA knit rows start with
              // AddDoKnitGear, and a matching symbol in the switch replaces that value instead of
              // adding to it.
              var exp = ExpandFlags.None;
              if (actCaNeedleData.NaFrontCache[caPosCurr] == NeedleActionId.Out)
              {
                exp = ExpandFlags.AddOnlyForOut;
              }
              else
              {
                if (isCaKnitRow && isAdditionalRow)
                {
                  // write only for additional rows
                  exp = ExpandFlags.AddDoKnitGear;
                }
                switch (actCaNeedleData.SymbolIdCache[caPosCurr])
                {
                  case SymbolId.NeedleBuildCyl_NB:
                    // this allows to start the transfer (SP/SU) separated in F and B with Cyl_NB or Dial_NB on the last needle that holds the lamella
                    exp = ExpandFlags.AddKnitGearF | ExpandFlags.AddKnitGearB;
                    break;
                  case SymbolId.NeedleBuildNfb_F_and_B:
                    exp = ExpandFlags.AddBuildNfb;
                    break;
                  case SymbolId.NfbEmptyNeedleFunction:
                    // write NFB for PA only when an empty needle is defined in the CA, this allows to restore the knit setting for CA WeitererCaKnitauftrag.pptx
                    exp = ExpandFlags.AddEmptyNeedNfb;
                    break;
                  case SymbolId.NeedleBuildF_SP_KU:
                    // this is not used in any SXDs, should be removed
                    exp = ExpandFlags.AddKnitGearF;
                    break;
                  case SymbolId.NeedleBuildB_SU_KO:
                    // this is not used in any SXDs, should be removed
                    exp = ExpandFlags.AddKnitGearB;
                    break;
                  case SymbolId.JacqFortlaufArchAdd:
                    exp = ExpandFlags.AddRemoveTransFabr;
                    break;
                  case SymbolId.OutsideFormNeedle:
                    exp = ExpandFlags.AddOnlyForOut;
                    break;
                }
              }
   
              if (exp != ExpandFlags.None)
              {
                // The flag is set for this single position only.
                cacheDestRowData.NeedleDataCache.SetDirectExpandedFlag(startPatternPosition, 1, exp, true);
              }

            }

          }
          // CA conditional symbols in this range become a 1-based card number: the symbol minus
          // the range start, plus 1. The range start itself gives 1, and start+4 gives 5.
          if (caConditionalDataNeedleData != null && (caConditionalDataNeedleData.SymbolIdCache[caPosCurr] >= SymbolId.DirektivenbereichEtoSymboleCaMitKartenNummerVon1bis99) &&
             (caConditionalDataNeedleData.SymbolIdCache[caPosCurr] <= SymbolId.DirektivenbereichEtoSymboleCaMitKartenNummerVon1bis99_MAX))
          {
            cacheDestRowData.MetaData.CaConditionalData[startPatternPosition] = (ushort)(caConditionalDataNeedleData.SymbolIdCache[caPosCurr] - SymbolId.DirektivenbereichEtoSymboleCaMitKartenNummerVon1bis99 + 1);
          }
          // Updated only for handled positions, so a colour change is detected against the last
          // handled position, not the last visited one.
          lastFrontColorUsed = actCaNeedleData.ColorFrontCache[caPosCurr];
          lastColorFrontCaUsed = colorFrontCa;
        }
        
        // The cursor skips positions flagged C3CaPaPatternPositionRange, while the CA index moves
        // one column per step. Skipped positions therefore do not consume CA columns.
        if (isLeftToRight)
        {
          // von links nach rechts im Loop
          if (startPatternPosition == shapeFlagsCache.Length - 1)
          {
            // The last shapeFlagsCache index has no successor, so the walk ends there.
            break;
          }
          while (startPatternPosition + 1 < shapeFlagsCache.Length)
          {
            // the selection is changed until a valid selection is found
            startPatternPosition++;
            if ((shapeFlagsCache[startPatternPosition] & FormFlags.C3CaPaPatternPositionRange) == 0)
            {
              break;
            }
          }
          // The CA index wraps within its range. With caPosMin 2 and caPosMax 5 it runs 2, 3, 4,
          // 5, 2.
          caPosCurr++;
          if (caPosCurr > caPosMax)
          {
            caPosCurr = caPosMin;
          }
        }
        else
        {
          // von rechts nach links im Loop
          if (startPatternPosition == 0)
          {
            // Position 0 has no predecessor, so the right-to-left walk ends there.
            break;
          }
          while (startPatternPosition - 1 >= 0)
          {
            startPatternPosition--;
            if ((shapeFlagsCache[startPatternPosition] & FormFlags.C3CaPaPatternPositionRange) == 0)
            {
              break;
            }
          }
          // Mirror of the upward wrap: it goes from caPosMin back to caPosMax.
          caPosCurr--;
          if (caPosCurr < caPosMin)
          {
            caPosCurr = caPosMax;
          }
        }
      }
      // The source copy runs before the CA copy. Both cover the whole range,
      // patternPosMax-patternPosMin+1 positions, starting at patternPosMin.
      if (actSrcNeedleData != null)
      {
        cacheDestRowData.NeedleDataCache.CopyDirectData(actSrcNeedleData, destUpdateNeedleDataKindCopy, destUpdatePositionsCopy, patternPosMin, patternPosMax - patternPosMin + 1, null, layer, false, 0, false);
      }

      // The CA copy receives the per-position resolved colours and differs from the source copy in
      // its last flag.
      cacheDestRowData.NeedleDataCache.CopyDirectData(actCaNeedleData, destUpdateNeedleDataKindCa, destUpdatePositionsCa, patternPosMin, patternPosMax - patternPosMin + 1, paintColorFrontCaCopy, layer, false, 0, true);
    }
  }
}
