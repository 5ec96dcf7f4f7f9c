using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using JetBrains.Annotations;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;

namespace Phx.Components.Technic;

public partial class ProcessUnitInsertJacquardTransition : ProcessUnitTechnicBase, IProcessUnitInsertJacquardTransition
   {
   #region Private Fields

   private static readonly TraceSwitch SwitchTrace = new TraceSwitch("ProcessUnitInsertJacquardTransition.TraceSwitch",
                                                                     "SwitchProcessUnitInsertJacquardTransition trace switch");

   private readonly Dictionary<ulong, int> countOverwriteRowsCache = new Dictionary<ulong, int>();

   private readonly Dictionary<UnionKeKeyOrId, IRegionizedModuleData> regionizedKeDataCache = new Dictionary<UnionKeKeyOrId, IRegionizedModuleData>();

   private readonly ISearchQueryBuilder searchSyntaxGenerator = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>();

   private readonly List<InsertInfo> insertRanges = new List<InsertInfo>();

   private readonly Dictionary<ushort, JacquardPictureSide> jacPictureSideCache = new Dictionary<ushort, JacquardPictureSide>();

   private readonly List<JacquardRangeInfo> jacquardRanges = new List<JacquardRangeInfo>();

   private readonly Stopwatch stopwatch = new Stopwatch();

   private readonly List<string> timesMeasures = new List<string>();

   #endregion

  #region Private Methods

  /// <summary>
  /// Reads the needle allocation of the row before the range's row, between PosFrom and PosTo
  /// inclusive, and returns whether all front and rear needles hold state N, a side-dependent "any"
  /// flag, and the runs of needles that hold state N.
  /// </summary>
  private (bool jacquardOverlaps, bool isFloating, List<PhxSpan<int>> ranges) CheckAllocationOnNeedlesInRange(JacquardRangeInfo jacquardRangeInfo)
      {
      var areAllFrontNCond = true;
      var areAllRearNCond = true;
      var isAnyFrontNCond = true;
      var isAnyRearNCond = true;
      var isAnyNotCond = true;

      IRowData ref_row = State.GetPreviousRow(jacquardRangeInfo.Row);
      IRowData row = jacquardRangeInfo.Row;
      var fromPos = jacquardRangeInfo.PosFrom;
      var toPos = jacquardRangeInfo.PosTo;
      JacquardPictureSide jsSide = jacquardRangeInfo.PictureSide;
      ModuleSubTypes jacType = jacquardRangeInfo.JacType;
      // A whole-width picture side is handled like the whole-width type, whatever JacType the
      // range carries, so both allocation arrays are scanned over every needle.
      // other version: if (jsSide == JacquardPictureSide.WholeWdith)
      //    jacType = ModuleSubTypes.PlainJacquardFrontAndReverseWholeWidthBack;

      var condAllFrontRear = false; // all front und all rear den Status N
      var isAnyCond = false; // any front oder rear den Status N
      List<PhxSpan<int>> whereSpace = new List<PhxSpan<int>>();
      switch (jacType)
         {
         //wir nutzen einfach die ITU Arbeitsprinzipie für Fang Fangdoppel fd
         // other version: every section of this switch names another version's jacquard module subtypes and
         // needle allocation kind (PlainJacquard*, CatchJaquardToTheSide, NeedleAllocationKind.N): no arm is left.
         // case ModuleSubTypes.PlainJacquardFrontAndReverseWholeWidthBack:
         // case ModuleSubTypes.CatchJaquardToTheSide:
            // var naFront2 = ref_row.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
            // var naRear2 = ref_row.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
            // var tempSpace2 = PhxSpan<int>.Empty;
            // for (var i = fromPos; i <= toPos; i++)
               // {
               // if (naFront2[i] == NeedleAllocationKind.N)
                  // areAllFrontNCond = false;
               // else
                  // isAnyFrontNCond = false;
               // if (naRear2[i] == NeedleAllocationKind.N)
                  // areAllRearNCond = false;
               // else
                  // isAnyRearNCond = false;
               // if (naFront2[i] == NeedleAllocationKind.N || naRear2[i] == NeedleAllocationKind.N)
                  // {
                  // // A run starts only while tempSpace2 equals Empty; once Start is set the span no
                  // // longer equals Empty, so later needles of the same run keep the first Start.
                  // if (tempSpace2 == PhxSpan<int>.Empty)
                     // tempSpace2.Start = i;
                  // }
               // else
                  // {
                  // // A needle with neither bed at N also clears the front "any" flag, besides the
                  // // per-bed update above.
                  // isAnyFrontNCond = false;
                  // isAnyNotCond = false;
                  // if (tempSpace2 != PhxSpan<int>.Empty)
                     // {
                     // // Count is exclusive here: the run ends at the first needle that breaks it,
                     // // so for a run starting at 5 and broken at 9, Count is 4 (needles 5 to 8).
                     // tempSpace2.Count = i - tempSpace2.Start;
                     // whereSpace.Add(tempSpace2);
                     // tempSpace2 = PhxSpan<int>.Empty;
                     // }
                  // }
               // }

            // if (tempSpace2 != PhxSpan<int>.Empty)
               // {
               // // The closing run reaches toPos inclusive, so its Count is one less than the
               // // inclusive width; an open run started at toPos itself gets Count 0.
               // tempSpace2.Count = toPos - tempSpace2.Start;
               // whereSpace.Add(tempSpace2);
               // }

            // condAllFrontRear = areAllFrontNCond && areAllRearNCond;
            // // True when one bed is entirely N and the other bed holds no N at all.
            // isAnyCond = areAllFrontNCond && isAnyRearNCond || areAllRearNCond && isAnyFrontNCond;
            // break;
         // case ModuleSubTypes.PlainJacquardFrontSideBand or ModuleSubTypes.PlainJacquardBackSideBand or ModuleSubTypes.PlainJacquardHalfWidthFront or ModuleSubTypes.PlainJacquardHalfWidthBack:
            // if (jsSide == JacquardPictureSide.Front)
               // {
               // INeedleDataNeedleAllocationFront naFront = ref_row.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
               // for (var i = fromPos; i <= toPos; i++)
                  // {
                  // if (naFront[i] == NeedleAllocationKind.N)
                     // {
                     // areAllFrontNCond = false;
                     // }
                  // else
                     // {
                     // isAnyFrontNCond = false;
                     // }
                  // }

               // INeedleDataNeedleAllocationRear naRear = ref_row.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
               // INeedleDataJacquardKey oJacRw = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
               // oJacRw.TryGetInternalBuffer(out JKey16[] jacBuf);
               // var tempSpace = PhxSpan<int>.Empty;
               // for (var i = fromPos; i <= toPos; i++)
                  // {
                  // // Only needles whose jacquard key is a net needle take part in building the
                  // // spaces on the opposite bed; other needles neither open nor close a run.
                  // if (jacBuf[i].IsNetNeedle)
                     // {
                     // if (naRear[i] == NeedleAllocationKind.N)
                        // {
                        // areAllRearNCond = false;
                        // if (tempSpace == PhxSpan<int>.Empty)
                           // tempSpace.Start = i;
                        // }
                     // else
                        // {
                        // isAnyRearNCond = false;
                        // isAnyNotCond = false;
                        // if (tempSpace != PhxSpan<int>.Empty)
                           // {
                           // tempSpace.Count = i - tempSpace.Start;
                           // whereSpace.Add(tempSpace);
                           // tempSpace = PhxSpan<int>.Empty;
                           // }
                        // }
                     // }
                  // }

               // // Same inclusive end rule as above: Count is toPos minus Start.
               // if (tempSpace != PhxSpan<int>.Empty)
                  // {
                  // tempSpace.Count = toPos - tempSpace.Start;
                  // whereSpace.Add(tempSpace);
                  // }
               // }
            // else if (jsSide == JacquardPictureSide.Back)
               // {
               // INeedleDataNeedleAllocationRear naRear = ref_row.GetOrDefault<INeedleDataNeedleAllocationRear>(NeedleDataKind.NeedleAllocationRear);
               // for (var i = fromPos; i <= toPos; i++)
                  // {
                  // if (naRear[i] == NeedleAllocationKind.N)
                     // {
                     // areAllRearNCond = false;
                     // }
                  // else
                     // {
                     // isAnyRearNCond = false;
                     // }
                  // }

               // INeedleDataNeedleAllocationFront naFront = ref_row.GetOrDefault<INeedleDataNeedleAllocationFront>(NeedleDataKind.NeedleAllocationFront);
               // INeedleDataJacquardKey oJacRw = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);
               // oJacRw.TryGetInternalBuffer(out JKey16[] jacBuf);
               // var tempSpace = PhxSpan<int>.Empty;
               // for (var i = fromPos; i <= toPos; i++)
                  // {
                  // if (jacBuf[i].IsNetNeedle)
                     // {
                     // if (naFront[i] == NeedleAllocationKind.N)
                        // {
                        // areAllFrontNCond = false;
                        // if (tempSpace == PhxSpan<int>.Empty)
                           // tempSpace.Start = i;
                        // }
                     // else
                        // {
                        // isAnyFrontNCond = false;
                        // isAnyNotCond = false;
                        // if (tempSpace != PhxSpan<int>.Empty)
                           // {
                           // tempSpace.Count = i - tempSpace.Start;
                           // whereSpace.Add(tempSpace);
                           // tempSpace = PhxSpan<int>.Empty;
                           // }
                        // }
                     // }
                  // }

               // if (tempSpace != PhxSpan<int>.Empty)
                  // {
                  // tempSpace.Count = toPos - tempSpace.Start;
                  // whereSpace.Add(tempSpace);
                  // }
               // }

            // condAllFrontRear = areAllFrontNCond && areAllRearNCond;
            // // For side band and half width types the "any" result also turns true when no net
            // // needle found a non-N needle on the opposite bed.
            // isAnyCond = isAnyFrontNCond || isAnyRearNCond || isAnyNotCond;
            // break;
         }

      return (condAllFrontRear, isAnyCond, whereSpace);
      }

   /// <summary>
   ///    Prüft ob alle Nadeln in einem Bereich des Farbindizes einen Eintrag besitzen
   /// </summary>
   /// <param name="row">RowData</param>
   /// <param name="fromPos">Anfangsposition des Bereiches</param>
   /// <param name="toPos">Endposition des Bereichs</param>
   /// <returns></returns>
   private bool IsColorInRange(IRowData row, int fromPos, int toPos)
      {
      // The range is inclusive, so Take gets toPos - fromPos + 1 entries; for 10 to 14 that is 5
      // needles. An empty range (toPos below fromPos) yields true from All.
      return row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront)
                .Skip(fromPos)
                .Take(toPos - fromPos + 1).ToList()
                .All(e => e.Key > 0);
      }

   /// <summary>
   ///    Prüft ob alle Nadeln in einem Bereich einen Jacquardmuster-Eintrag besitzen
   /// </summary>
   /// <param name="row">RowData</param>
   /// <param name="fromPos">Anfangsposition des Bereiches</param>
   /// <param name="toPos">Endposition des Bereichs</param>
   /// <returns></returns>
   private bool IsJacquardInRange(IRowData row, int fromPos, int toPos)
      {
      // Unlike IsColorInRange this needs just one needle with a key above zero, and an empty range
      // yields false.
      return row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)
                .Skip(fromPos)
                .Take(toPos - fromPos + 1).ToList()
                .Any(e => e.Key > 0);
      }

   /// <summary>
   ///    Erzeugt Ranges von jacType, jacColors, jacMuster, jacInKE
   /// </summary>
   /// <param name="row">RowData</param>
   /// <param name="intersection">Schnittmenge von IntarsiaMuster ud TragendesMuster</param>
   /// <param name="jacTypes">JacTypes aus KE</param>
   /// <param name="intersectionKe">Schnittmenge von JacInKE</param>
   /// <param name="isBelow">True für Einzug von unten, false für Einzug von oben</param>
   private void MakeRangesFromIntersection(
         IRowData row
       , IRowData lastRowOfJacquard
       , Key16[] intersection
       , ModuleSubTypes[] jacTypes
       , KeKey16[] intersectionKe
       , bool isBelow)
      {
      if (row == null)
         return;
      var insertPositions = new List<int>();
      // Start values come from needle 0; every later change of type, picture side, needle rows or
      // intarsia element is measured against the last accepted split.
      ModuleSubTypes jType = jacTypes[0];
      ushort value = intersection[0].Key;
      // One entry per possible overwrite row, sized by the largest insert row count of all
      // transition modules; entry i-1 holds the knitting row number i visual rows away.
      int[] prevKnittingRowNoForNeedleValid = new int[GetMaxInsertRowsOfAllTransitionsKes()];
      ITableItemRefJacquard jKey16 = null; // intersection is filled with Key16.Empty if jacquard was empty
      JacquardPictureSide jsSide;
      if (tableJacquard.ContainsKey(intersection[0]))
         jKey16 = tableJacquard[intersection[0]];
      // if ContainsKey was false jsSide is Front
      jacPictureSideCache[value] = jsSide = jKey16?.PictureSide != JacquardPictureSide.Back
                                               ? jKey16?.PictureSide ?? JacquardPictureSide.Front
                                               : JacquardPictureSide.Back;
      UnionKeKeyOrId intarsiaKeJKey16 = new UnionKeKeyOrId(Key16.Empty);
      if (isBelow)
         {
         var intarsiaKey = jKey16?.NetPickupIntarsiaKnittingElement;
         // A jacquard without its own net pickup intarsia element uses the configured start
         // element, so a split by element is only seen when the two differ.
         intarsiaKeJKey16 = intarsiaKey ?? Configuration.JacquardIntarsiaStartKe;
         }

      var nrOfVisualRows = State.GetNrOfVisualRows();
      var prevVisualRow = row.VisualRowNumber - 1;
      // Visual row 1 and below have no previous row, so the reference numbers stay zero.
      if (prevVisualRow > 0)
         {
         if (isBelow)
            {
            // Below means looking at the rows under the previous row (lower indices); above means
            // the rows over it. Rows outside the pattern are skipped and keep zero.
            for (var i = 1; i <= prevKnittingRowNoForNeedleValid.Length; i++)
               {
               if (prevVisualRow - i >= 0)
                  prevKnittingRowNoForNeedleValid[i - 1] = knittingRowsOfVisualRowIntersection[prevVisualRow - i][0];
               }
            }
         else
            {
            for (var i = 1; i <= prevKnittingRowNoForNeedleValid.Length; i++)
               {
               if (prevVisualRow + i < nrOfVisualRows)
                  prevKnittingRowNoForNeedleValid[i - 1] = knittingRowsOfVisualRowIntersection[prevVisualRow + i][0];
               }
            }
         }

      // A row that starts with a defined type always opens a range at needle 0.
      if (jType != ModuleSubTypes.Undefined)
         insertPositions.Add(0);

      for (var posOfNeedleInRow = 0; posOfNeedleInRow < State.NrOfNeedles; posOfNeedleInRow++)
         {
         var diffTransition = false;
         var noIntips = false; // unneccesary transition split, only for new intarsia range
         JacquardPictureSide prevJsSide = jsSide;

         var jacTypeAtPos = jacTypes[posOfNeedleInRow];
         var jacInKeAtPos = intersectionKe[posOfNeedleInRow];

         var valueAtPos = intersection[posOfNeedleInRow].Key;
         // An empty key has no table entry, so it maps to null and later lookups treat it as "no
         // jacquard".
         ITableItemRefJacquard intersectionAtPos = valueAtPos == Key16.Empty.Key ? null : tableJacquard[new Key16(valueAtPos)];

         var newJType = jacTypeAtPos != jType; // split transition into multiple periods/cycles
         // Side and intarsia checks only run on a change to a non-empty key; stepping onto an
         // empty key can split only by type or by needle rows.
         if (value != valueAtPos && valueAtPos != Key16.Empty.Key)
            {
            if (!jacPictureSideCache.TryGetValue(valueAtPos, out prevJsSide))
               jacPictureSideCache[valueAtPos] = prevJsSide = intersectionAtPos.PictureSide;
            diffTransition = jsSide != prevJsSide;
            if (isBelow)
               {
               var intarsiaKey = intersectionAtPos?.NetPickupIntarsiaKnittingElement;
               UnionKeKeyOrId intarsiaKeBelow = intarsiaKey ?? Configuration.JacquardIntarsiaStartKe;
               noIntips = intarsiaKeJKey16 != intarsiaKeBelow;
               }
            }
         bool needlesLacking = false; // intarsia and transition differ in needles assigned
         // Needle-row comparison is skipped when a split is already decided, since the split below
         // reloads the reference rows anyway.
         if (!diffTransition && !newJType && !noIntips)
            {
            ModuleRegionKind regionSource = GetSourceRegion(jacInKeAtPos);
            var countOfRows = GetCountOfOverwriteRows(isBelow, false, intersectionAtPos, regionSource, prevJsSide, jacTypeAtPos);
            if (isBelow)
               {
               for (var i = 1; i <= countOfRows; i++)
                  {
                  if (prevVisualRow - i < 0)
                     continue;
                  // A needle whose knitting row number differs from the reference in any overwrite
                  // row needs its own range, because the transition rows would not line up.
                  if (prevKnittingRowNoForNeedleValid[i - 1] != knittingRowsOfVisualRowIntersection[prevVisualRow - i][posOfNeedleInRow])
                     {
                     needlesLacking = true;
                     break;
                     }
                  }
               }
            else
               {
               for (var i = 1; i <= countOfRows; i++)
                  {
                  if (prevVisualRow + i >= nrOfVisualRows)
                     continue;
                  if (prevKnittingRowNoForNeedleValid[i - 1] != knittingRowsOfVisualRowIntersection[prevVisualRow + i][posOfNeedleInRow])
                     {
                     needlesLacking = true;
                     break;
                     }
                  }
               }
            }

         if (newJType | diffTransition | needlesLacking | noIntips)
            {
            // On a split the reference rows are reloaded from this needle, so following needles
            // are compared against the new range's first needle.
            ModuleRegionKind regionSource = GetSourceRegion(jacInKeAtPos);
            var countOfOverwriteRows = GetCountOfOverwriteRows(isBelow, false, intersectionAtPos, regionSource, prevJsSide, jacTypeAtPos);
            if (isBelow)
               {
               for (var i = 1; i <= countOfOverwriteRows; i++)
                  {
                  if (prevVisualRow - i < 0)
                     continue;
                  prevKnittingRowNoForNeedleValid[i - 1] = knittingRowsOfVisualRowIntersection[prevVisualRow - i][posOfNeedleInRow];
                  }
               }
            else
               {
               for (var i = 1; i <= countOfOverwriteRows; i++)
                  {
                  if (prevVisualRow + i >= nrOfVisualRows)
                     continue;
                  prevKnittingRowNoForNeedleValid[i - 1] = knittingRowsOfVisualRowIntersection[prevVisualRow + i][posOfNeedleInRow];
                  }
               }

            value = valueAtPos;
            jsSide = prevJsSide;
            jType = jacTypeAtPos;
            insertPositions.Add(posOfNeedleInRow);
            }
         }

      INeedleDataJacquardKey oJacRw = row.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey);

      // split the insert positions to ranges
      List<PhxSpan<int>> rowInsertedSections = row.GetInsideShapeSpans().ToList();
      List<JacquardRangeInfo> jacquardRangeInfos = new List<JacquardRangeInfo>();
      for (var i = 0; i < insertPositions.Count; i++) // loop over each intarsia range in row
         {
         var fromPos = insertPositions[i];
         // Ranges starting on an undefined type are dropped, leaving a gap up to the next split.
         if (jacTypes[fromPos] == ModuleSubTypes.Undefined)
            continue; // invalid
         if (i < insertPositions.Count - 1)
            {
            // make a new jInfo - represent a intarsia range
            JacquardRangeInfo jrInfo = new JacquardRangeInfo();
            jrInfo.PosFrom = fromPos;
            // Each range ends one needle before the next split, so ranges never overlap.
            jrInfo.PosTo = insertPositions[i + 1] - 1;
            jrInfo.JacKey = new JKey16 { Key = intersection[fromPos].Key };
            jrInfo.Row = row;
            jrInfo.IsWholeWidth = false;
            jrInfo.PictureSide = tableJacquard.ContainsKey(new Key16(jrInfo.JacKey.Key))
                                    ? tableJacquard[new Key16(jrInfo.JacKey.Key)].PictureSide
                                    : JacquardPictureSide.Front;
            // A range is whole width only when it exactly matches one inside-shape span; such
            // ranges get no neighbour keys.
            var isRowInserted = rowInsertedSections.Any(e => e.Start == jrInfo.PosFrom && e.Start + e.Count - 1 == jrInfo.PosTo);
            if (isRowInserted)
               {
               jrInfo.IsWholeWidth = true;
               }
            else
               {
               // Neighbour keys are read only inside the row; at needle 0 or the last needle they
               // stay default.
               if ((jrInfo.PosFrom - 1) >= 0)
                  jrInfo.JacKeyLeftNeighbor = oJacRw[jrInfo.PosFrom - 1];
               if ((jrInfo.PosTo + 1) < oJacRw.Length)
                  jrInfo.JacKeyRightNeighbor = oJacRw[jrInfo.PosTo + 1];
               }

            jrInfo.JacType = jacTypes[fromPos];
            jrInfo.KeKey = intersectionKe[fromPos];
            jrInfo.IsBelow = isBelow;
            jrInfo.LastRowOfJacquard = lastRowOfJacquard;

            jacquardRangeInfos.Add(jrInfo);
            }
         else // handle the rest
            {
            JacquardRangeInfo jrInfo = new JacquardRangeInfo();
            // represents the rest of the intarsia range until end of stitches
            jrInfo.PosFrom = fromPos;
            // The last range always runs to the last needle, including needles outside the shape.
            jrInfo.PosTo = State.NrOfNeedles - 1;
            jrInfo.JacKey = new JKey16 { Key = intersection[fromPos].Key };
            jrInfo.Row = row;
            jrInfo.IsWholeWidth = false;
            jrInfo.PictureSide = tableJacquard.ContainsKey(new Key16(jrInfo.JacKey.Key))
                                    ? tableJacquard[new Key16(jrInfo.JacKey.Key)].PictureSide
                                    : JacquardPictureSide.Front;
            var isRowInserted = rowInsertedSections.Any(e => e.Start == jrInfo.PosFrom && e.Start + e.Count - 1 == jrInfo.PosTo);
            if (isRowInserted)
               {
               jrInfo.IsWholeWidth = true;
               }
            else
               {
               if ((jrInfo.PosFrom - 1) >= 0)
                  jrInfo.JacKeyLeftNeighbor = oJacRw[jrInfo.PosFrom - 1];
               if ((jrInfo.PosTo + 1) < oJacRw.Length)
                  jrInfo.JacKeyRightNeighbor = oJacRw[jrInfo.PosTo + 1];
               }

            jrInfo.JacType = jacTypes[fromPos];
            jrInfo.KeKey = intersectionKe[fromPos];
            jrInfo.IsBelow = isBelow;
            jrInfo.LastRowOfJacquard = lastRowOfJacquard;

            jacquardRangeInfos.Add(jrInfo);
            }
         }

      jacquardRanges.AddRange(jacquardRangeInfos);
      }

   private static ModuleRegionKind GetSourceRegion(KeKey16 keKey)
      {
      return keKey.ModuleRegionKind;
      }

   private void SetColorToRange(IRowData row
                              , int fromPos
                              , int toPos
                              , (Key16 Item1, Key16 Item2) colorsTuple
                              , bool isInserted)
      {
      var newColorKeyFront = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
      var newColorKeyRear = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
      var newColorIndexFront = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
      var newColorIndexRear = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
      // An inserted range gets colour everywhere; otherwise only needles with an action on the
      // front or rear bed are coloured, others keep their old values.
      if (isInserted)
         {
         newColorKeyFront.Fill(fromPos, toPos - fromPos + 1, colorsTuple.Item1);
         // Front and rear both receive Item1 as colour key and Item2 as colour index.
         newColorKeyRear.Fill(fromPos, toPos - fromPos + 1, colorsTuple.Item1);
         newColorIndexFront.Fill(fromPos, toPos - fromPos + 1, colorsTuple.Item2);
         newColorIndexRear.Fill(fromPos, toPos - fromPos + 1, colorsTuple.Item2);
         }
      else
         {
         for (var i = fromPos; i <= toPos; i++)
            {
            if (!row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)[i].IsEmptyOrNANot() ||
                !row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)[i].IsEmptyOrNANot())
               {
               newColorKeyFront[i] = colorsTuple.Item1;
               newColorKeyRear[i] = colorsTuple.Item1;
               newColorIndexFront[i] = colorsTuple.Item2;
               newColorIndexRear[i] = colorsTuple.Item2;
               }
            }
         }

      // The writeable copies are written back to the row only here, after all four are filled.
      row.Set(NeedleDataKind.YcDefinitionColorKeyFront, newColorKeyFront);
      row.Set(NeedleDataKind.YcDefinitionColorKeyRear, newColorKeyRear);
      row.Set(NeedleDataKind.ColorIndexFront, newColorIndexFront);
      row.Set(NeedleDataKind.ColorIndexRear, newColorIndexRear);
      }

   private class JacquardRangeInfo
      {
      [UsedImplicitly]
      public bool IsBelow;
      public bool IsWholeWidth;
      public JKey16 JacKey;
      public JKey16 JacKeyLeftNeighbor;
      public JKey16 JacKeyRightNeighbor;
      public ModuleSubTypes JacType;
      public KeKey16 KeKey;
      public IRowData LastRowOfJacquard;
      public JacquardPictureSide PictureSide;
      public int PosFrom;
      public int PosTo;

      // rows
      public IRowData Row;
      public IRowData RowOfKe;
      }

   private class InsertInfo : IPhxCloneable<InsertInfo>
      {
      [UsedImplicitly]
      public Key16 YcDefinitionColorIndex;
      public Key16 DesignColorIndex;
      public bool DoInsertExcessLeft;
      public bool DoInsertExcessRight;
      public bool IsInserted;
      public int PosFrom;
      public int PosTo;
      public IRowData RowOfKe;
      public IRowData RowOfPattern;

      public InsertInfo PhxClone()
         {
         return new InsertInfo
                   {
                   YcDefinitionColorIndex = YcDefinitionColorIndex
                 , DesignColorIndex = DesignColorIndex
                 , DoInsertExcessLeft = DoInsertExcessLeft
                 , DoInsertExcessRight = DoInsertExcessRight
                 , IsInserted = IsInserted
                 , PosFrom = PosFrom
                 , PosTo = PosTo
                 , RowOfKe = RowOfKe
                 , RowOfPattern = RowOfPattern
                   };
         }
      }

   private class RowIntersectionData
      {
      public Key16[] IntersectionJacKey;
      public ModuleSubTypes[] IntersectionJacType;
      public KeKey16[] IntersectionKeKey;
      public bool IsFirstInRange;
      public bool IsLastInRange;
      public IRowData ReferenceRowFirst;
      public IRowData ReferenceRowLast;
      public int VRowIndex;
      }

   #endregion
   }
