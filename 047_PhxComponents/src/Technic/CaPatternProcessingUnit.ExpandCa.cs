/*
 * Holds helper steps for expanding a CA section into a pattern: matching knit areas at a border,
 * locating colors or jacquard keys in a column range, resolving placeholder colors to concrete row
 * colors, detecting start-element keys in a row, and shifting rear needle data to follow rear
 * racking. Shared instance state carries results across calls: CalculatedColorDataList caches
 * color resolutions, startKeKeys is built on first use, and knit areas in row metadata are flagged
 * once shifted. The shift step needs the update-row indices after expand and rows carrying
 * "CaInternalInformation" metadata to be set first.
 */
namespace Phx.Components.Technic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections.Generic;
using System.Linq;

public partial class ProcessUnitExpandCa : ProcessUnitExpandedBase, IProcessUnitExpandCa
{
   /// <summary>
   /// Compares where the current (act) knit area sits among its areas with where the candidate
   /// (tmp) area sits, and on a mismatch writes the direction to keep searching, or NoChance, into
   /// errCode. errCode is only assigned, never reset, so it must enter as Undefined; the result is
   /// true exactly when it is still Undefined. Each direction is swapped when doSearchLeftToRight
   /// is false.
   /// </summary>
   private static bool IsCorrectKnitArea(ExpandCaData.BorderPosition borderPosition, int actKnitAreaIndex, int actKnitAreaCnt, int tmpKnitAreaIndex, int tmpKnitAreaCnt, bool doSearchLeftToRight, ref ErrorCodeBorderPosition errCode)
   {
      bool isFirstActKnitArea = actKnitAreaIndex == 0;
      bool isLastActKnitArea = actKnitAreaIndex == actKnitAreaCnt - 1;
      bool isFirstTmpKnitArea = tmpKnitAreaIndex == 0;
      bool isLastTmpKnitArea = tmpKnitAreaIndex == tmpKnitAreaCnt - 1;

      // Left-border order: act first, then tmp first, then act last, then index comparison; the
      // right branch mirrors it. Example: counts 3 and 3, act 1, tmp 2, left to right: 1 < 2 gives
      // OkSearchLeft and false.
      if (borderPosition == ExpandCaData.BorderPosition.Left)
      {
         if (isFirstActKnitArea)
         {
            // A first act area accepts only a first tmp area.
            if (!isFirstTmpKnitArea)
            {
               errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchLeft : ErrorCodeBorderPosition.OkSearchRight;
            }
         }
         else if (isFirstTmpKnitArea)
         {
            // Being both first and last means there is a single tmp area and nowhere to move.
            if (isLastTmpKnitArea)
            {
               errCode = ErrorCodeBorderPosition.NoChance;
            }
            else
            {
               errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchRight : ErrorCodeBorderPosition.OkSearchLeft;
            }
         }
         else if (isLastActKnitArea)
         {
            // A last act area accepts any last tmp area even with different indices, e.g. act 4 of
            // 5 with tmp 2 of 3.
            if (!isLastTmpKnitArea)
            {
               errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchRight : ErrorCodeBorderPosition.OkSearchLeft;
            }
         }
         else if (actKnitAreaIndex < tmpKnitAreaIndex)
         {
            errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchLeft : ErrorCodeBorderPosition.OkSearchRight;
         }
         else if (actKnitAreaIndex > tmpKnitAreaIndex)
         {
            errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchRight : ErrorCodeBorderPosition.OkSearchLeft;
         }
      }
      else
      {
         // The last-area check takes precedence here, and a lone tmp area again gives NoChance.
         if (isLastActKnitArea)
         {
            if (!isLastTmpKnitArea)
            {
               errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchRight : ErrorCodeBorderPosition.OkSearchLeft;
            }
         }
         else if (isLastTmpKnitArea)
         {
            if (isFirstTmpKnitArea)
            {
               errCode = ErrorCodeBorderPosition.NoChance;
            }
            else
            {
               errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchLeft : ErrorCodeBorderPosition.OkSearchRight;
            }
         }
         else if (isFirstActKnitArea)
         {
            if (!isFirstTmpKnitArea)
            {
               errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchLeft : ErrorCodeBorderPosition.OkSearchRight;
            }
         }
         else if (actKnitAreaIndex < tmpKnitAreaIndex)
         {
            errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchLeft : ErrorCodeBorderPosition.OkSearchRight;
         }
         else if (actKnitAreaIndex > tmpKnitAreaIndex)
         {
            errCode = doSearchLeftToRight ? ErrorCodeBorderPosition.OkSearchRight : ErrorCodeBorderPosition.OkSearchLeft;
         }
      }
      return errCode == ErrorCodeBorderPosition.Undefined;
   }

   /// <summary>
   /// Scans the inclusive range from both ends for the first and last matching column, keeping -1
   /// when none matches. A positive jacKey matches the jacquard cache on the full or unflagged key;
   /// otherwise a column matches when its front color is in searchColors. Both scans share one
   /// test, so they succeed or fail together; matches at 12 and 17 in range 10..20 give 12 and 17,
   /// and start above end gives false.
   /// </summary>
   private bool FindFirstAndLastColorPosition(Key16[] colorFrontCacheSrc, JKey16[] jacKeyCacheSrc, int startSearchPos, int endSearchPos, JKey16 jacKey, HashSet<Key16> searchColors, out int srcColorPosFirst, out int srcColorPosLast)
   {
      srcColorPosFirst = -1;
      srcColorPosLast = -1;

      for (int p = startSearchPos; p <= endSearchPos; p++)
      {
         if (jacKey.Key > 0)
         {
            if (jacKeyCacheSrc[p].Key == jacKey.Key || jacKeyCacheSrc[p].UnFlaggedKey.Key == jacKey.UnFlaggedKey.Key)
            {
               srcColorPosFirst = p;
               break;
            }
         }
         else
         {
            if (searchColors.Contains(colorFrontCacheSrc[p]))
            {
               srcColorPosFirst = p;
               break;
            }
         }
      }

      for (int p = endSearchPos; p >= startSearchPos; p--)
      {
         if (jacKey.Key > 0)
         {
            if (jacKeyCacheSrc[p].Key == jacKey.Key || jacKeyCacheSrc[p].UnFlaggedKey.Key == jacKey.UnFlaggedKey.Key)
            {
               srcColorPosLast = p;
               break;
            }
         }
         else
         {
            if (searchColors.Contains(colorFrontCacheSrc[p]))
            {
               srcColorPosLast = p;
               break;
            }
         }
      }

      return srcColorPosFirst >= 0 && srcColorPosLast >= 0;
   }

   /// <summary>
   /// Maps each color to its replacement for this row and shape area, a placeholder becoming the
   /// row color at its recorded position. Results go to CalculatedColorDataList, so later calls for
   /// the same row, pieces, shape-area index and color reuse the first result whatever range they
   /// pass. It returns the input set itself when the clone has no placeholders or no shape area
   /// covers the segment.
   /// </summary>
   private HashSet<Key16> EvaluateColorsInRow(UInt32 rowId, Key16[] colorFrontCacheSrc, int startSearchPos, int endSearchPos, HashSet<Key16> colorsToEvaluate, CaCloneData caClone, CaSegment caSegment, ExpandCaData.LayerInfo layer)
   {
      if (caClone.PlaceHolderColors.Count == 0)
      {
         return colorsToEvaluate;
      }
      
      var caShapeAreasList = layer == ExpandCaData.LayerInfo.Front ? caClone.CaShapeAreasByFabricPieceL0.SelectMany(shapeArea => shapeArea.AsReadOnly()).ToList() : caClone.CaShapeAreasByFabricPieceL1.SelectMany(shapeArea => shapeArea.AsReadOnly()).ToList();
      // Needs a span containing the segment's start column: with Start 40 and Count 10, starts
      // 40..49 qualify and 50 does not.
      var caShapeArea = caShapeAreasList.FirstOrDefault(shapeArea => shapeArea.ColumnSpanInCa.Start <= caSegment.CaSegmentColumns.Start && shapeArea.ColumnSpanInCa.Start + shapeArea.ColumnSpanInCa.Count > caSegment.CaSegmentColumns.Start);
      if (caShapeArea == null)
      {
         return colorsToEvaluate;
      }

      int caCurrentShapeAreaIndexInFabricPiece = layer == ExpandCaData.LayerInfo.Front ? caSegment.CaShapeAreaIndexInFabricPieceL0 : caSegment.CaShapeAreaIndexInFabricPieceL1;
      List<Key16> evaluatedColors = new List<Key16>();
      // Distinct non-zero colors of the range, indexed by a placeholder's PositionInCaShapeArea;
      // an empty range leaves no placeholder resolvable.
      var caColorsInRow = colorFrontCacheSrc.Skip(startSearchPos).Take(endSearchPos - startSearchPos + 1).Where(color => color.Key != 0).ToHashSet().ToArray();

      foreach (var color in colorsToEvaluate)
      {
         var calculatedColorData = CalculatedColorDataList.FirstOrDefault(
            data => data.RowId == rowId && data.MultiPieceNumber == caShapeArea.CaMultiPieceNumber &&
                    data.KwPieceNumber == caShapeArea.CaFormPieceNumber && data.ShapeAreaIndexInFabricPiece == caCurrentShapeAreaIndexInFabricPiece && data.UsedColor.Key == color.Key);

         if (calculatedColorData != null)
         {
            evaluatedColors.Add(calculatedColorData.ReplacementColor);
         }
         else
         {
            // A concrete color maps to itself, cached with the flag false.
            if (color.GetTableColorType() != TableColorTypes.PlaceHolderColor)
            {
               calculatedColorData = new CalculatedColorData(rowId, caShapeArea.CaMultiPieceNumber, 
                  caShapeArea.CaFormPieceNumber, caCurrentShapeAreaIndexInFabricPiece, color, false, color);
               CalculatedColorDataList.Add(calculatedColorData);
               evaluatedColors.Add(calculatedColorData.ReplacementColor);
            }
            else
            {
               CaCloneData.CaPlaceHolderColor caPlaceHolderColor = null;
               if (layer == ExpandCaData.LayerInfo.Front)
               {
                  caPlaceHolderColor = caClone.PlaceHolderColors.FirstOrDefault(data =>
                    data.FormPieceNumber == caShapeArea.CaFormPieceNumber && data.MultiPieceNumber == caShapeArea.CaMultiPieceNumber &&
                    data.ShapeAreaIndexL0 == caCurrentShapeAreaIndexInFabricPiece && data.PlaceHolderColor.Key == color.Key);
               }
               else
               {
                  caPlaceHolderColor = caClone.PlaceHolderColors.FirstOrDefault(data =>
                    data.FormPieceNumber == caShapeArea.CaFormPieceNumber && data.MultiPieceNumber == caShapeArea.CaMultiPieceNumber &&
                    data.ShapeAreaIndexL1 == caCurrentShapeAreaIndexInFabricPiece && data.PlaceHolderColor.Key == color.Key);
               }

               // An unlisted placeholder, or one whose position lies past the row's colors, adds
               // nothing.
               if (caPlaceHolderColor != null && caPlaceHolderColor.PositionInCaShapeArea < caColorsInRow.Length)
               {
                  calculatedColorData = new CalculatedColorData(rowId, caShapeArea.CaMultiPieceNumber, caShapeArea.CaFormPieceNumber, caCurrentShapeAreaIndexInFabricPiece, color, true,
                     caColorsInRow[caPlaceHolderColor.PositionInCaShapeArea]);
                  CalculatedColorDataList.Add(calculatedColorData);
                  evaluatedColors.Add(calculatedColorData.ReplacementColor);
               }
            }
         }
      }

      // Any unresolved color empties the result, though cache entries already added stay. Counting
      // list entries lets two colors sharing a replacement pass, giving a set smaller than the
      // input.
      if (evaluatedColors.Count != colorsToEvaluate.Count)
      {
         return new HashSet<Key16>();
      }
      return evaluatedColors.ToHashSet();
   }

   /// <summary>
   /// startKeKeys is filled on the first call only, so later changes to pending forms or start data
   /// are not seen.
   /// </summary>
   private bool IsAnyStartModuleInRow(IRowData row)
   {
      // once
      if (startKeKeys == null)
      {
         startKeKeys = new HashSet<ushort>();
         // Only start elements given as non-zero keys count; ids and zero keys are skipped.
         foreach (IPendingFormData pendingForm in State.SinglePattern.PendingForms)
         {
            if (pendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.IsKey)
            {
               if (pendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.Key.Key != 0)
               {
                  startKeKeys.Add(pendingForm.SingleShape.TableItemFabricPiece.StartData.StartElementKeyOrId.Key.Key);
               }
            }
         }

         // The pattern's own start key is used only when no pending form gave one.
         if (startKeKeys.Count == 0)
         {
            if (State.SinglePattern.StartData.StartElementKeyOrId.IsKey)
            {
               if (State.SinglePattern.StartData.StartElementKeyOrId.Key.Key != 0)
               {
                  startKeKeys.Add(State.SinglePattern.StartData.StartElementKeyOrId.Key.Key);
               }
            }
         }
      }
      if (startKeKeys.Count == 0)
      {
         return false;
      }
      
      // Row
      var keKeys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetUnflaggedData();
      // The first unflagged KeKey found in the set returns true.
      for (int i = 0; i < keKeys.Length; i++)
      {
         if (startKeKeys.Contains(keKeys[i].Key))
         {
            return true;
         }
      }
      return false;
   }

   /// <summary>
   /// Moves rear needle actions and color indices inside each knit area by the negated rear racking
   /// value, on IsVjaV rows between the update rows after expand. Nothing happens if a bounding row
   /// is missing, or racking is unknown, missing or zero, or its max instruction is missing, Left
   /// or Right.
   /// </summary>
   private void ShiftNeedleData()
   {
      var firstUpdateRowAfterExpand = State.GetRowByIndex(FirstUpdateRowIndexAfterExpandCa);
      var lastUpdateRowAfterExpand = State.GetRowByIndex(LastUpdateRowIndexAfterExpandCa);

      var rowsAfterExpand = new List<IRowData>();
      if (firstUpdateRowAfterExpand != null && lastUpdateRowAfterExpand != null)
      {
         rowsAfterExpand = State.Rows.Where(row => row.RowIndex >= firstUpdateRowAfterExpand.RowIndex &&  row.RowIndex <= lastUpdateRowAfterExpand.RowIndex).ToList();
      }

      // Each metadata value is cast unchecked to ExpandCaData.CaFormInfo; any other type throws
      // InvalidCastException.
      foreach (var caMetaData in rowsAfterExpand.Select(row => new { row, metaData = row.MetaData.GetCustomMetaData("CaInternalInformation") }).Where(a => a.metaData != null).Select(a => new MetaDataPerRow(a.row, a.metaData)).ToList())
      {
         if (((ExpandCaData.CaFormInfo)caMetaData.Data.Value).IsVjaV)
         {
            var row = caMetaData.Row;
            var rackingRear = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            if (!rackingRear.IsUnknown)
            {
               // fehlendes InverseRacking hinzufuegen
               if (rackingRear.Value.HasValue)
               {
                  if (rackingRear.Value.Value != 0)
                  {
                     if (rackingRear.RackingMaxInstruction.HasValue)
                     {
                        if (rackingRear.RackingMaxInstruction.Value != RackingMax.Left &&  rackingRear.RackingMaxInstruction.Value != RackingMax.Right)
                        {
                           var rackingValue = rackingRear.Value.Value;
                           // Both rear arrays are opened once per row and shared by all its knit
                           // areas.
                           var writeNa = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
                           var writeCi = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                           var na = writeNa.OpenDirectData();
                           var ci = writeCi.OpenDirectData();
                           var wasDirtyNa = false;
                           var wasDirtyCi = false;
                           foreach (var caKnitPos in ((ExpandCaData.CaFormInfo)caMetaData.Data.Value).CaKnitPosData)
                           {

                              // The area list follows the position's layer, but the shift always
                              // applies to the rear arrays with that area's borders.
                              var srcKnitArea = caKnitPos.Layer == ExpandCaData.LayerInfo.Rear
                                 ? ((ExpandCaData.CaFormInfo)
                                       caMetaData.Data.Value).DestKnitAreaDataLayerRear.FirstOrDefault(knitArea => knitArea.TmpPatternMultiPieceNumber == caKnitPos.SrcMultiPieceNumber &&
                                                                                                                     knitArea.TmpPatternKwPieceNumber == caKnitPos.SrcKwPieceNumber && knitArea.KnitAreaIndexInFabricPiece == caKnitPos.SrcKnitAreaIndexInFabricPiece)
                                 : ((ExpandCaData.CaFormInfo)
                                       caMetaData.Data.Value).DestKnitAreaDataLayerFront.FirstOrDefault(knitArea => knitArea.TmpPatternMultiPieceNumber == caKnitPos.SrcMultiPieceNumber &&
                                                                                                                    knitArea.TmpPatternKwPieceNumber == caKnitPos.SrcKwPieceNumber && knitArea.KnitAreaIndexInFabricPiece == caKnitPos.SrcKnitAreaIndexInFabricPiece);

                              // The flag keeps an area from being shifted twice and is not cleared
                              // here.
                              if (srcKnitArea != null && !srcKnitArea.IsShiftNeedleDataDone)
                              {
                                 srcKnitArea.IsShiftNeedleDataDone = true;

                                 var iBorderLeft = srcKnitArea.BorderLeft.GetCalculatedPos(InsertColumnCntLeft);
                                 var iBorderRight = srcKnitArea.BorderRight.GetCalculatedPos(InsertColumnCntLeft);
                                 // Entries move to i - rackingValue. A negative value moves right,
                                 // so the loop runs right to left and writes land on visited
                                 // columns, moving no entry twice. Borders 10..20, racking -2: 15
                                 // goes to 17 and becomes Stitch; 19 would reach 21, so it is
                                 // dropped yet still cleared.
                                 if (rackingValue < 0)
                                 {
                                    for (int i = iBorderRight; i >= iBorderLeft; i--)
                                    {
                                       // Stitch and Float stay; other actions move and leave
                                       // Stitch behind.
                                       if (na[i] != NeedleActionId.Stitch && na[i] != NeedleActionId.Float)
                                       {
                                          if (i - rackingValue <= iBorderRight)
                                          {
                                             na[i - rackingValue] = na[i];
                                          }

                                          na[i] = NeedleActionId.Stitch;
                                          wasDirtyNa = true;
                                       }

                                       // Non-zero color indices move the same way, leaving
                                       // Key16.Empty.
                                       if (ci[i].Key != 0)
                                       {
                                          if (i - rackingValue <= iBorderRight)
                                          {
                                             ci[i - rackingValue] = ci[i];
                                          }

                                          ci[i] = Key16.Empty;
                                          wasDirtyCi = true;
                                       }
                                    }
                                 }
                                 else if (rackingValue > 0)
                                 {
                                    // Positive racking moves left, so the loop runs left to right;
                                    // racking 3, left border 10: 14 goes to 11, while 12 is
                                    // dropped since 9 is outside.
                                    for (int i = iBorderLeft; i <= iBorderRight; i++)
                                    {
                                       if (na[i] != NeedleActionId.Stitch && na[i] != NeedleActionId.Float)
                                       {
                                          if (i - rackingValue >= iBorderLeft)
                                          {
                                             na[i - rackingValue] = na[i];
                                          }

                                          na[i] = NeedleActionId.Stitch;
                                          wasDirtyNa = true;
                                       }

                                       if (ci[i].Key != 0)
                                       {
                                          if (i - rackingValue >= iBorderLeft)
                                          {
                                             ci[i - rackingValue] = ci[i];
                                          }

                                          ci[i] = Key16.Empty;
                                          wasDirtyCi = true;
                                       }
                                    }
                                 }
                              }
                           }
                           // Both arrays are always closed; Set stores each only when it changed.
                           writeNa.CloseDirectData(wasDirtyNa);
                           writeCi.CloseDirectData(wasDirtyCi);
                           if (wasDirtyNa)
                           {
                              row.Set(NeedleDataKind.NeedleActionRear, writeNa);
                           }
                           if (wasDirtyCi)
                           {
                              row.Set(NeedleDataKind.ColorIndexRear, writeCi);
                           }
                        }
                     }
                  }
               }
            }
         }
      }
   }
}
