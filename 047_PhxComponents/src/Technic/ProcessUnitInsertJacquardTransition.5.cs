/*
 * Helpers for inserting jacquard transitions, working on the row and needle data held in State.
 * GetJacquardRanges walks every visual row range: GetDataOfRow gathers reference rows and
 * per-needle arrays into RowIntersectionData, and GetKnittingRowIntersectionOfVisualRow records
 * where colour first appears per needle. Neighbouring entries are then grouped into runs and
 * passed forward and backward to MakeRangesFromIntersection. GetCountOfOverwriteRows counts feed
 * rows of a transition tile, caching results in countOverwriteRowsCache under a key packed by
 * DetermineKey. GetMaxInsertRowsOfAllTransitionsKes stores its maximum in maxInsertRows.
 * visualRowRanges and tableJacquard must be filled before these run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic;

public partial class ProcessUnitInsertJacquardTransition : ProcessUnitTechnicBase, IProcessUnitInsertJacquardTransition
{
   /// <summary>
   /// Returns the outermost non-zero YC colour key and ColorIndexFront entry in needles fromPos up
   /// to but excluding toPos. For example, fromPos 10 and toPos 20 read needles 10..19.
   /// fromLeftEdge picks the first match, otherwise the last. The start row is only read to seed
   /// the result. The loop then always steps to following (isNext) or preceding knit rows and stops
   /// at the first row where both keys are set. If no row qualifies, the result comes from the last
   /// knit row examined, or from the start row if none was reached.
   /// </summary>
   private (Key16 left, Key16 right) GetColorFromRowEdgeOfRange(IRowData row, bool isNext, int fromPos, int toPos, bool fromLeftEdge = true)
   {
      var needles = toPos - fromPos;
      var colorsYC = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).Skip(fromPos).Take(needles).ToList();
      // ColorIndexFront is copied to a list before Skip/Take, so both lists cover the same window
      // of needles.
      var colorsDP = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).ToList().Skip(fromPos).Take(needles).ToList();
      var firstColorYC = fromLeftEdge ? colorsYC.Find(e => e.Key > 0) : colorsYC.FindLast(e => e.Key > 0);
      var firstColorDP = fromLeftEdge ? colorsDP.Find(e => e.Key > 0) : colorsDP.FindLast(e => e.Key > 0);

      if (isNext)
      {
         while ((row = State.GetNextRow(row)) != null)
         {
            if (row.IsKnitRow)
            {
               colorsYC = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).Skip(fromPos).Take(needles).ToList();
               colorsDP = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).ToList().Skip(fromPos).Take(needles).ToList();
               firstColorYC = fromLeftEdge ? colorsYC.Find(e => e.Key > 0) : colorsYC.FindLast(e => e.Key > 0);
               firstColorDP = fromLeftEdge ? colorsDP.Find(e => e.Key > 0) : colorsDP.FindLast(e => e.Key > 0);

               // Both sources must carry a colour on the same row; a row with only one of them
               // keeps the search going.
               if (firstColorYC.Key > 0 && firstColorDP.Key > 0)
               {
                  break;
               }
            }
         }
      }
      else
      {
         while ((row = State.GetPreviousRow(row)) != null)
         {
            if (row.IsKnitRow)
            {
               colorsYC = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).Skip(fromPos).Take(needles).ToList();
               colorsDP = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).ToList().Skip(fromPos).Take(needles).ToList();
               firstColorYC = fromLeftEdge ? colorsYC.Find(e => e.Key > 0) : colorsYC.FindLast(e => e.Key > 0);
               firstColorDP = fromLeftEdge ? colorsDP.Find(e => e.Key > 0) : colorsDP.FindLast(e => e.Key > 0);

               if (firstColorYC.Key > 0 && firstColorDP.Key > 0)
               {
                  break;
               }
            }
         }
      }
      return (firstColorYC, firstColorDP);
   }

   /// <summary>
   /// A cache hit returns at once. On a miss, count is still zero from the failed TryGetValue, so a
   /// missing transition KE yields 0. That 0 is cached like any other result, so the lookup is not
   /// repeated.
   /// </summary>
   private int GetCountOfOverwriteRows(bool isBelow, bool isWholeWidth, ITableItemRefJacquard jacquardItem, ModuleRegionKind sourceRegion, JacquardPictureSide pictureSide, ModuleSubTypes type)
   {
      var key = DetermineKey(isBelow, isWholeWidth, sourceRegion, pictureSide, type);
      if (countOverwriteRowsCache.TryGetValue(key, out var count))
      {
         return count;
      }

      var transitionKe = GetTransitionKeWithoutLocalization(isBelow, isWholeWidth, jacquardItem, sourceRegion);
      if (transitionKe != null)
      {
         var tile = GetTileFromKe(pictureSide, type, transitionKe);
         if (tile == null)
         {
            countOverwriteRowsCache[key] = 0;
            return 0;
         }

         // The first filter keeps the three knit symbols and FindAll narrows them to the two
         // FadenZufuehrung variants. The result is the number of tile rows with
         // KnitFadenZufuehrungOben or KnitFadenZufuehrungUnten.
         count = tile.RowList.Where(e => e.SymbolId is SymbolId.KnitOhneFadenZufuehrung or SymbolId.KnitFadenZufuehrungOben or SymbolId.KnitFadenZufuehrungUnten).ToList()
                     .FindAll(e => e.SymbolId is SymbolId.KnitFadenZufuehrungOben or SymbolId.KnitFadenZufuehrungUnten)
                     .Count;
      }
      countOverwriteRowsCache[key] = count;
      return count;
   }

   /// <summary>
   /// Packs the cache key: bit 0 is isBelow, bit 1 is isWholeWidth, type starts at bit 8,
   /// pictureSide at bit 16 and sourceRegion at bit 32. For example, both flags set, type 3,
   /// pictureSide 1 and sourceRegion 2 give (2&lt;&lt;32)|(1&lt;&lt;16)|(3&lt;&lt;8)|3. Keys stay
   /// distinct only while type fits in eight bits and pictureSide in sixteen.
   /// </summary>
   private static ulong DetermineKey(bool isBelow, bool isWholeWidth, ModuleRegionKind sourceRegion, JacquardPictureSide pictureSide, ModuleSubTypes type)
   {
      ushort bitFormat = 0;

      if (isBelow)
      {
         bitFormat++;
      }

      if (isWholeWidth)
      {
         bitFormat += 2;
      }
      return (ulong)sourceRegion << 32 | (ulong)pictureSide << 16 | (ulong)type << 8 | bitFormat;
   }

   /// <summary>
   /// Scans the inclusive knitting-row range of one visual row. Knit rows with at least one
   /// jacquard key above zero count as reference rows: the first and last of them are kept. The
   /// three per-needle arrays, sized to NrOfNeedles, are always written into intersectionData. The
   /// return value tells whether any reference row was found.
   /// </summary>
   private bool GetDataOfRow(Range<int> vRowRange, RowIntersectionData intersectionData)
   {
      IRowData referenceRowFirst = null;
      IRowData referenceRowLast = null;
      var intersectionKeKey = new KeKey16[State.NrOfNeedles];
      var intersectionJacKey = new Key16[State.NrOfNeedles];
      var intersectionJacType = Enumerable.Repeat(default(ModuleSubTypes), State.NrOfNeedles).ToArray();

      for (var vRowIndex = vRowRange.From; vRowIndex <= vRowRange.To; vRowIndex++)
      {
         var row = State.GetRowByIndex(vRowIndex);
         if (row.IsKnitRow)
         {
            if (row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).Occurrences.Any(e => e.Key > 0))
            {
               referenceRowFirst ??= row;
               referenceRowLast = row;
               var jacIndex = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
               var jac = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
               for (var needleIndex = 0; needleIndex < jacIndex.Length; needleIndex++)
               {
                  if (jacIndex[needleIndex].Key > 0)
                  {
                     var hostModule = PatternProject.ModuleCollection.GetModuleRegionHost(jac[needleIndex].UnFlaggedKey).Module;
                     var jacType = ((IRegionizedModuleData)hostModule).ModuleSubType;
                     if (false /* other version: jacType is >= ModuleSubTypes.JacquardPullerSector1 and <= ModuleSubTypes.ClearingJacquardPullerSector2 */)
                     {
                        intersectionKeKey[needleIndex] = jac[needleIndex];
                        intersectionJacKey[needleIndex] = jacIndex[needleIndex].UnFlaggedKey;

                        // If the jac was detected in row, the WellDefinition is leading.
                        intersectionJacType[needleIndex] = jacType;
                     }
                  }
               }
            }
         }
      }
      intersectionData.IntersectionKeKey = intersectionKeKey;
      intersectionData.IntersectionJacKey = intersectionJacKey;
      intersectionData.IntersectionJacType = intersectionJacType;
      intersectionData.ReferenceRowFirst = referenceRowFirst;
      intersectionData.ReferenceRowLast = referenceRowLast;
      return referenceRowFirst != null;
   }

   /// <summary>
   /// Returns the first needle in the inclusive range fromPos..toPos flagged as net needle, or -1
   /// if there is none. toPos must be a valid needle index.
   /// </summary>
   private int GetFirstNetNeedlePosOfRange(IRowData row, int fromPos, int toPos)
   {
      var jacIndex = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
      for (var needleIndex = fromPos; needleIndex <= toPos; needleIndex++)
      {
         if (jacIndex[needleIndex].IsNetNeedle)
         {
            return needleIndex;
         }
      }
      return -1;
   }

   private void GetInsertWidthOfExcessRange(IRowData row, bool left, ref int pos, ref int length)
   {
      // Nadelfelder die schon als Nadelfeld beim zufuehren sichtbar sind werden herausgerechnet.
      // Falls sie in dem Bereich auftauchen, werden sie aber trotzdem mitgerendert (z.B. Jacflali)
      if (left)
      {
         // On the left side, a position already at needle 0 leaves no room, so the width drops to
         // zero.
         if (pos == 0)
         {
            length = 0;
         }

         if (pos - length < 0)
         {
            length -= pos;
            pos = 0;
         }

         var correctedPos = pos;
         var correctedLength = length;

         if (length > 0)
         {
            var nas = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            for (var i = pos; i < pos + length; i++)
            {
               if (true /* other version: nas[i] != NeedleActionId.NeedleWorks */)
               {
                  break;
               }
               correctedPos++;
               correctedLength--;
            }
         }

         pos = correctedPos;
         length = correctedLength;
      }
      else
      {
         // On the right side, pos equal to NrOfNeedles is past the last needle, so nothing can be
         // inserted.
         if (pos == State.NrOfNeedles)
         {
            length = 0;
         }

         // Clamps the width to the bed: with 100 needles, pos 95 and length 10 become length 5.
         if (pos + length >= State.NrOfNeedles)
         {
            length = State.NrOfNeedles - pos;
         }

         var correctedPos = pos;
         var correctedLength = length;

         if (length > 0)
         {
            var nas = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            for (var i = pos + length - 1; i >= pos; i--)
            {
               if (true /* other version: nas[i] != NeedleActionId.NeedleWorks */)
               {
                  break;
               }
               correctedLength--;
            }
         }

         pos = correctedPos;
         length = correctedLength;
      }
   }

   private void GetJacquardRanges()
   {
      // For each visual row, entries are added only where GetDataOfRow found a reference row. The
      // per-needle first colour rows are stored for every visual row.
      knittingRowsOfVisualRowIntersection ??= [];

      var intersectionDataList = new List<RowIntersectionData>();

      for (var vRowIndex = 0; vRowIndex < visualRowRanges.Length; vRowIndex++)
      {
         var item = new RowIntersectionData();
         if (GetDataOfRow(visualRowRanges[vRowIndex], item))
         {
            item.VRowIndex = vRowIndex;
            item.IsFirstInRange = false;
            item.IsLastInRange = false;
            intersectionDataList.Add(item);
         }

         knittingRowsOfVisualRowIntersection[vRowIndex] = GetKnittingRowIntersectionOfVisualRow(vRowIndex);
      }

      // Needs at least one visual row with jacquard keys, because First() and Last() throw on an
      // empty list. A gap of two or more visual rows starts a new run. For example, indices 3, 4
      // and 7 mark 3 and 7 as first in range, and 4 and 7 as last.
      intersectionDataList.First().IsFirstInRange = true;
      for (var index = intersectionDataList.Count - 1; index >= 1; index--)
      {
         var one = intersectionDataList[index];
         var two = intersectionDataList[index - 1];

         if (one.VRowIndex - two.VRowIndex >= 2)
         {
            one.IsFirstInRange = true;
         }
      }

      intersectionDataList.Last().IsLastInRange = true;
      for (var index = 0; index < intersectionDataList.Count - 1; index++)
      {
         var one = intersectionDataList[index];
         if (intersectionDataList[index + 1].VRowIndex - one.VRowIndex >= 2)
         {
            one.IsLastInRange = true;
         }
      }

      for (var index = 0; index < intersectionDataList.Count - 1; index++)
      {
         var one = intersectionDataList[index];
         var two = intersectionDataList[index + 1];

         // Forward pass over directly adjacent visual rows. Only needles without a type in the
         // lower entry but with one in the upper entry are passed for the upper row, so only newly
         // starting jacquard areas are processed, searching with isNext. A run's first entry is
         // also passed with all its types.
         if (two.VRowIndex == one.VRowIndex + 1)
         {
            var intersectionJacType = new ModuleSubTypes[State.NrOfNeedles];
            for (var i = 0; i < State.NrOfNeedles; i++)
            {
               if (one.IntersectionJacType[i] == 0 && two.IntersectionJacType[i] > 0)
               {
                  intersectionJacType[i] = two.IntersectionJacType[i];
               }
            }

            MakeRangesFromIntersection(two.ReferenceRowFirst, two.ReferenceRowLast, two.IntersectionJacKey, intersectionJacType, two.IntersectionKeKey, /* isNext: */ true);

            if (one.IsFirstInRange)
            {
               MakeRangesFromIntersection(one.ReferenceRowFirst, one.ReferenceRowLast, one.IntersectionJacKey, one.IntersectionJacType, one.IntersectionKeKey, /* isNext: */ true);
            }
         }
      }

      for (var index = intersectionDataList.Count - 1; index > 0; index--)
      {
         var one = intersectionDataList[index];
         var two = intersectionDataList[index - 1];

         // Backward pass mirroring the forward one: it keeps needles typed in the lower neighbour
         // but not in the current entry. It uses ReferenceRowLast as both reference rows and
         // searches with isNext false. A run's last entry is also passed in full.
         if (two.VRowIndex == one.VRowIndex - 1)
         {
            var intersectionJacType = new ModuleSubTypes[State.NrOfNeedles];
            for (var i = 0; i < State.NrOfNeedles; i++)
            {
               if (one.IntersectionJacType[i] == 0 && two.IntersectionJacType[i] > 0)
               {
                  intersectionJacType[i] = two.IntersectionJacType[i];
               }
            }

            MakeRangesFromIntersection(two.ReferenceRowLast, two.ReferenceRowLast, two.IntersectionJacKey, intersectionJacType, two.IntersectionKeKey, /* isNext: */ false);

            if (one.IsLastInRange)
            {
               MakeRangesFromIntersection(one.ReferenceRowLast, one.ReferenceRowLast, one.IntersectionJacKey, one.IntersectionJacType, one.IntersectionKeKey, /* isNext: */ false);
            }
         }
      }
   }

   /// <summary>
   /// For each needle, records the first knitting row index in the visual row's inclusive range
   /// whose YC colour key is above zero. Needles that never get a colour keep 0.
   /// </summary>
   private int[] GetKnittingRowIntersectionOfVisualRow(int vRowIndex)
   {
      var knitRange = visualRowRanges[vRowIndex];
      var colorRows = new int[State.NrOfNeedles];
      for (var kRowIndex = knitRange.From; kRowIndex <= knitRange.To; kRowIndex++)
      {
         var row = State.GetRowByIndex(kRowIndex);
         var colors = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront);

         for (var needleIndex = 0; needleIndex < State.NrOfNeedles; needleIndex++)
         {
            if (colors[needleIndex].Key > 0 && colorRows[needleIndex] == 0)
            {
               colorRows[needleIndex] = kRowIndex;
            }
         }
      }
      return colorRows;
   }

   /// <summary>
   /// Builds a KeKey16 from the transition key, the technology and the mirror kind, with null
   /// mirror mapping to the enum's default value. It then asks the modules data presenter for the
   /// matching regionized module.
   /// </summary>
   private IRegionizedModuleData GetLocaleRegionizedKnittingElement(UnionKeKeyOrId transitionKeyOrId, KnittingTechnology knittingTechnology, MirrorKind? mirrorKind)
   {
      var keKey = new KeKey16(transitionKeyOrId.Key, knittingTechnology, mirrorKind.GetValueOrDefault());
      return State.FindModulesDataPresenter().GetRegionizedModule(keKey);
   }

   /// <summary>
   /// Computed lazily: every table jacquard item, every source region and picture side, and each
   /// entry in jacqTransitionTypes is checked for all four below/whole-width combinations. The
   /// largest overwrite-row count is kept. A result of 0 is indistinguishable from "not yet
   /// computed", so it is recomputed on the next call; the cache in GetCountOfOverwriteRows keeps
   /// that cheap.
   /// </summary>
   private int GetMaxInsertRowsOfAllTransitionsKes()
   {
      if (maxInsertRows == 0)
      {
         ModuleSubTypes[] jacqTransitionTypes = [ /* other version: ModuleSubTypes.JacquardPullerSector2, ModuleSubTypes.JacquardPullerWB, ModuleSubTypes.JacquardWB, ModuleSubTypes.ClearingJacquardPullerSector1, ModuleSubTypes.JacquardPullerSector1 */ ];
         foreach (var item in tableJacquard)
         {
            foreach (ModuleRegionKind sourceRegion in Enum.GetValues(typeof(ModuleRegionKind)))
            {
               foreach (JacquardPictureSide pictureSide in Enum.GetValues(typeof(JacquardPictureSide)))
               {
                  foreach (var jacqTransitionType in jacqTransitionTypes)
                  {
                     maxInsertRows = Math.Max(maxInsertRows, GetCountOfOverwriteRows(false, false, item, sourceRegion, pictureSide, jacqTransitionType));
                     maxInsertRows = Math.Max(maxInsertRows, GetCountOfOverwriteRows(false, true, item, sourceRegion, pictureSide, jacqTransitionType));
                     maxInsertRows = Math.Max(maxInsertRows, GetCountOfOverwriteRows(true, false, item, sourceRegion, pictureSide, jacqTransitionType));
                     maxInsertRows = Math.Max(maxInsertRows, GetCountOfOverwriteRows(true, true, item, sourceRegion, pictureSide, jacqTransitionType));
                  }
               }
            }
         }
      }
      return maxInsertRows;
   }
}
