#pragma warning disable 1591

using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

using Phx.Components.Data;
using System.Threading;
using Phx.Components.Data.PatternData;
using System.Diagnostics;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Infrastructure;
using static Phx.Components.Infrastructure.ApplicationSettings;
using Phx.Components.Technic.Messages;
using Phx.Translation;
using System.IO;
using System.ComponentModel;



namespace Phx.Components.Technic
{
  internal static partial class YarnColorAndCarrierUtils
  {
    #region Recolor

    /// <summary>
    /// Builds every span row of one single pattern and returns them. The steps must run in this
    /// order: the scan fills color, part and form rows and the module dictionary; the part maxima
    /// and combined directions need finished color rows; the linked spans need the combined
    /// directions and the module data; the width comes last. FindSpansParallel is called once here,
    /// so one thread walks all rows in this path.
    /// </summary>
    internal static SpansOfSinglePattern FindSpans(IStateDataBase recolorStateData, int[] recolorStateIndexes, int singlePatternRegionIndex, ColorFactory cFactory, ColorFactory cFactoryOfDesignState, FindSpansInputRule colorsInputRule)
    {
      var t0w = new Stopwatch();
      t0w.Start();


      // The constructor sizes the output rows from the recolor state or the row index map, and
      // builds the mask of yarn carriers valid on the current machine that FindErrorRanges checks
      // against.
      var spanCalcInfo = new SpanCalculationInfo(recolorStateData, recolorStateIndexes, singlePatternRegionIndex, cFactory, cFactoryOfDesignState, colorsInputRule);

      // Fills, for every row, the color, form, part and KW-part rows, the error rows, the knit-out
      // and Q markers, and registers every KE module key found in the rows into moduleData.
      FindSpansParallel(spanCalcInfo);

      t0w.Stop();
      t0w.Reset();
      t0w.Start();

      // Both maxima are taken over the finished part rows; SetBorderFlagsForLinkedSpans later
      // reads MaxPartNumber to decide whether a row is treated as multipart.
      spanCalcInfo.collapsedRows.CalculateMaxPartNumber();
      spanCalcInfo.collapsedRows.CalculateMaxKwPartNumber();

      t0w.Stop();
      t0w.Reset();
      t0w.Start();

      // Reads the raw directions each span got during the scan (row, module, FP table) and writes
      // CombinedCarriageDirection, which the later link building depends on.
      CalculateCombinedCarriageDirectionsAndSetPreferedCarriageDirection(spanCalcInfo);

      t0w.Stop();
      t0w.Reset();
      t0w.Start();


      // Runs row by row in order, because connection-module instances opened by spans in one row
      // are continued by spans in following rows.
      CreateLinkedColorSpans(spanCalcInfo);

      t0w.Stop();
      t0w.Reset();
      t0w.Start();

      // Computed last, after the linked rows exist.
      spanCalcInfo.collapsedRows.CalculateWidth();

      t0w.Stop();

      return spanCalcInfo.collapsedRows;
    }

    /// <summary>
    /// Splits the color spans of every row into linked spans at connection-module boundaries. Rows
    /// are walked strictly in order on one thread because activeConnectionModules carries open
    /// module instances from one row into the next; an instance is closed when a later span no
    /// longer fits it. When recolorStateIndexes is given, a negative entry means the row has no
    /// state row and is skipped, but the row number i still advances so span rows and state rows
    /// stay aligned.
    /// </summary>
    private static void CreateLinkedColorSpans(SpanCalculationInfo spanCalcInfo)
    {
      LinkedList<ConnectionModuleInstance> activeConnectionModules = new LinkedList<ConnectionModuleInstance>();
      // The completed list belongs to collapsedRows, so CreateConnectionModuleLinks can read the
      // finished instances later without this method's locals.
      LinkedList<ConnectionModuleInstance> completedConnectionModules = spanCalcInfo.collapsedRows.CompletedConnectionModules;

      for (int i = 0; i < spanCalcInfo.numRows; i++)
      {
        IRowData recolorRowState = null;

        if (spanCalcInfo.recolorStateIndexes != null)
        {
          if (spanCalcInfo.recolorStateIndexes[i] >= 0)
            recolorRowState = spanCalcInfo.recolorStateData.GetRowByIndex(spanCalcInfo.recolorStateIndexes[i]);
        }
        else
          recolorRowState = spanCalcInfo.recolorStateData.GetRowByIndex(i);

        if (recolorRowState != null)
        {
          KeKey16[] keKeys;
          // TryGetInternalBuffer hands back the per-needle arrays; KE key, X offset and Y offset
          // are parallel arrays indexed by front column.
          recolorRowState.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out keKeys);

          ushort[] keOffsetX;
          recolorRowState.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out keOffsetX);

          ushort[] keOffsetY;
          recolorRowState.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out keOffsetY);

          // design ycs
          Key16[] frontYcs;
          recolorRowState.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out frontYcs);

          Key16[] rearYcs;
          recolorRowState.GetOrDefault<INeedleDataYcDefinitionColorKey>(NeedleDataKind.YcDefinitionColorKeyRear).TryGetInternalBuffer(out rearYcs);

          var frc = recolorRowState.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
          // The rear racking used for span columns is the negated RackingRearValue, and a missing
          // control value counts as 0; for example a value of 2 gives -2. FindSpansParallel
          // derives the same number, so both passes agree on which rear needle pairs with which
          // front column.
          int rearRacking = -(frc?.Value ?? 0);

          CreateLinkedColorSpansForRow(i, spanCalcInfo.collapsedRows, spanCalcInfo.moduleData, keKeys, keOffsetX, keOffsetY, frontYcs, rearYcs, rearRacking, activeConnectionModules, completedConnectionModules);
          // Must follow the row's linked span creation, since it reads the linked row just built
          // and the form row made by the scan.
          SetSeperationColumnesForLinkedSpans(spanCalcInfo.collapsedRows, i);
        }
      }

      // handle unfinished connection modules at the end
      foreach (var conInst in activeConnectionModules)
      {
        ConnectionModuleError error;
        CheckAndStoreFinishedConnectionModuleInstance(completedConnectionModules, conInst, out error);
      }
      activeConnectionModules.Clear();
    }

     

    /// <summary>
    /// Sets CombinedCarriageDirection on every colored span in two passes. The first pass finds the
    /// largest part number; a pattern counts as multipart when that exceeds 1. The second pass
    /// walks rows top to bottom and spans left to right: the first non-technic colored span of the
    /// whole pattern gets PreferKnittingToTheLeft when the pattern is not multipart, every colored
    /// span takes its row direction or else its module direction, and in the first row where a
    /// color (without subcolor) appears an unknown direction is filled from the FP table.
    /// </summary>
    private static void CalculateCombinedCarriageDirectionsAndSetPreferedCarriageDirection(SpanCalculationInfo spanCalcInfo)
    {
      // One flag per 16-bit color index without subcolor, set once the color has been seen in an
      // earlier row.
      bool[] colorMap = new bool[256 * 256];

      // Starting below 1 keeps a pattern with no spans, or only part-1 spans, single-part.
      int maxPartNumber = -2;

      for (int i = 0; i < spanCalcInfo.numRows; i++)
        foreach (var span in spanCalcInfo.collapsedRows.ColorRow(i))
          maxPartNumber = Math.Max(maxPartNumber, span.PartNumber);

      bool isMultipart = maxPartNumber > 1;

      bool preferedCarriageDirectionFound = false;
      HashSet<int> subColorsFound = new HashSet<int>();

      for (int i = 0; i < spanCalcInfo.numRows; i++)
      {
        var row = spanCalcInfo.collapsedRows.ColorRow(i);
        // Colors found in this row are collected here and only marked in colorMap after the whole
        // row, so every span of a color in its first row gets the FP fallback, not just the
        // leftmost one.
        subColorsFound.Clear();

        foreach (var span in row)
        {
          var color = span.Color;
          if (color != null)
          {
            int subColorlessColorIndex = color.ColorIndexWithoutSubcolor;

            if (!color.IsTechnic && !preferedCarriageDirectionFound)
            {
              // Set once for the whole pattern, so later non-technic spans never get the flag even
              // when the first one did not get it because the pattern is multipart.
              preferedCarriageDirectionFound = true;

              if (!isMultipart)
                span.Flags |= YarnSegmentSpan.SpanFlags.PreferKnittingToTheLeft;
            }

            // The row direction wins; the module direction is used only when the row gives
            // unknown.
            span.CombinedCarriageDirection = FindCombinedCarriageDirection(span.carrDirFromRow, span.carrDirFromModule);
            if (colorMap[subColorlessColorIndex] == false)
            {
              // Example: a color first seen in row 4 with unknown row and module direction takes
              // carrDirFromFPTable in row 4; in row 5 and later the same color stays unknown here
              // and is left to later steps.
              if (span.CombinedCarriageDirection == CarriageDirectionForExpand.unknown)
                span.CombinedCarriageDirection = span.carrDirFromFPTable;
              subColorsFound.Add(subColorlessColorIndex);
            }
          }
        }
        foreach (var i2 in subColorsFound)
          colorMap[i2] = true;
      }
    }

    /// <summary>
    /// Scans rows claimed from spanCalcInfo.rowIndex and cuts each front/rear pair of needle rows
    /// into color spans. Per row it reads the JacWorkFlow carrier kind, carriage direction, needle
    /// actions, form flags and piece separation flags, sets the row's Q flags, chooses color arrays
    /// by the input rule, registers modules and fills part rows, then walks columns left to right
    /// and closes a span whenever form, part or color boundaries demand it. After the color scan it
    /// records error ranges, form spans and the row's knit-out and Q markers. Rows write only to
    /// their own row objects; the shared module dictionary is guarded in FindModulesOfRow.
    /// </summary>
    private static void FindSpansParallel(SpanCalculationInfo spanCalcInfo)
    {
      int i;
      // rowIndex starts at -1, so the first increment yields row 0; the atomic increment gives
      // each row to exactly one caller even if several run this loop at the same time.
      while ((i = Interlocked.Increment(ref spanCalcInfo.rowIndex)) < spanCalcInfo.numRows)
      {
        var currentColorRow = spanCalcInfo.collapsedRows.ColorRow(i);
        var currentFormRow = spanCalcInfo.collapsedRows.FormRow(i);
        var currentPartRow = spanCalcInfo.collapsedRows.PartRow(i);
        var currentKwPartRow = spanCalcInfo.collapsedRows.KwPartRow(i);

        IRowData recolorRowState = null;

        int recolorRow = -1;
        if (spanCalcInfo.recolorStateIndexes != null)
        {
          recolorRow = spanCalcInfo.recolorStateIndexes[i];
          if (recolorRow >= 0)
          {
            recolorRowState = spanCalcInfo.recolorStateData.GetRowByIndex(recolorRow);
          }
        }
        else
        {
          recolorRowState = spanCalcInfo.recolorStateData.GetRowByIndex(i);
        } 

        if (recolorRowState != null)
        {
          // Every span created in this row gets the same JacWorkFlow carrier flag; the Default
          // kind leaves it 0, which ConnectLinkedSpansBetweenRows treats as "no JacWorkFlow
          // carrier".
          YarnSegmentSpan.SpanFlags jacYcFlag = 0;
          if (recolorRowState.JacWorkFlowYc != JacWorkFlowYcKind.Default)
          {
            if (recolorRowState.JacWorkFlowYc == JacWorkFlowYcKind.Yc1)
              jacYcFlag = YarnSegmentSpan.SpanFlags.JacWorkFlowYc1;
            else if (recolorRowState.JacWorkFlowYc == JacWorkFlowYcKind.Yc2)
              jacYcFlag = YarnSegmentSpan.SpanFlags.JacWorkFlowYc2;
            else if (recolorRowState.JacWorkFlowYc == JacWorkFlowYcKind.Yc3)
              jacYcFlag = YarnSegmentSpan.SpanFlags.JacWorkFlowYc3;
          }

          var cilValue = recolorRowState.GetOrDefault(ControlDataKind.CarriageDirection) as IControlDataCarriageDirection;
          // This row direction becomes carrDirFromRow on every span of the row and takes priority
          // over module directions when combined.
          var carriageDirecionFromRow = cilValue.ToCarriageDirection();
          cilValue.ToCarriageDirectionEnum();
          bool rowIsYCACarriageDirection = cilValue.IsYCACarriageDirection();


          // --- get row ---
          NeedleActionId[] needleActionsFront;
          recolorRowState.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out needleActionsFront);
          NeedleActionId[] needleActionsRear;
          recolorRowState.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out needleActionsRear);

          FormFlags[] shapeFlags;
          recolorRowState.GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out shapeFlags);

          FormPieceSeparationFlags[] pieceSeparationFlags;
          recolorRowState.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).TryGetInternalBuffer(out pieceSeparationFlags);

          var ypiValue = recolorRowState.GetOrDefault(ControlDataKind.Ypi) as IControlDataYpi;

          // Reset first because the row object is reused per row index; a null Ypi instruction
          // leaves no weft flags, and ExpandColorsOfSpans later turns these flags into per-color Q
          // flags.
          currentColorRow.ypiFlags = 0;
          if (ypiValue.YpiInstruction != null)
          {
            if (ypiValue.YpiInstruction == YpiInstructionKind.Q)
              currentColorRow.ypiFlags = ColorEntry.WeftFalgs.IsQ;
            else if (ypiValue.YpiInstruction == YpiInstructionKind.Qw)
              currentColorRow.ypiFlags = ColorEntry.WeftFalgs.IsQW;
            else if (ypiValue.YpiInstruction == YpiInstructionKind.Qt1)
              currentColorRow.ypiFlags = ColorEntry.WeftFalgs.IsQT1;
            else if (ypiValue.YpiInstruction == YpiInstructionKind.Qt2)
              currentColorRow.ypiFlags = ColorEntry.WeftFalgs.IsQT2;
            else if (ypiValue.YpiInstruction == YpiInstructionKind.Qt3)
              currentColorRow.ypiFlags = ColorEntry.WeftFalgs.IsQT3;
          }

          // colors[] decides where spans are cut and which color a span gets, while ycColorKeys[]
          // supplies the design color keys stored on the spans. DesignColors uses the color index
          // for both; YCColorsDesignColors cuts on the YC definition keys and stores color indexes
          // as design keys; DesignColorsYcColors is the reverse. If no case sets colors[0], the
          // whole span scan below is skipped for this row.
          Key16[][] colors = new Key16[2][];
          Key16[][] ycColorKeys = new Key16[2][];
          switch (spanCalcInfo.ColorsInputRule)
          {
            case FindSpansInputRule.DesignColors:

              if (recolorRowState != null)
              {
                recolorRowState.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out colors[0]);
                recolorRowState.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out colors[1]);
                ycColorKeys[0] = colors[0];
                ycColorKeys[1] = colors[1];
              }

              break;

            case FindSpansInputRule.YCColorsDesignColors:
              if (recolorRowState != null)
              {
                recolorRowState.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out colors[0]);
                recolorRowState.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).TryGetInternalBuffer(out colors[1]);

                recolorRowState.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out ycColorKeys[0]);
                recolorRowState.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out ycColorKeys[1]);
              }

              break;
            case FindSpansInputRule.DesignColorsYcColors:
              if (recolorRowState != null)
              {
                {
                  recolorRowState.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out colors[0]);
                  recolorRowState.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out colors[1]);
                  recolorRowState.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out ycColorKeys[0]);
                  recolorRowState.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).TryGetInternalBuffer(out ycColorKeys[1]);
                }
              }
              break;
          }

          // Stored on every span so knit-out decisions can measure distances in visual rows
          // instead of expanded rows.
          int recolorRowNumber = recolorRowState.VisualRowNumber;

          recolorRowState.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] keKeys);
          recolorRowState.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] keOffsetsX);
          recolorRowState.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] keOffsetsY);

          var frc2 = recolorRowState.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue;
          // Rear column = front column + rearRacking2, as posToCheck[1] shows below.
          int rearRacking2 = -(frc2?.Value ?? 0);

          // The scan covers front columns frontStartCol..frontEndCol-1, clipped to the shorter
          // color arrays, then widened by the racking so every rear needle is visited. Example:
          // rearRacking2 = 2 gives frontStartCol = -2, whose rear partner is rear column 0;
          // rearRacking2 = -3 with 100 columns gives frontEndCol = 103, whose last rear partner is
          // column 99.
          int frontStartCol = 0;
          int frontEndCol = spanCalcInfo.numCols;

          if (colors[0] != null)
            frontEndCol = Math.Min(frontEndCol, colors[0].Length);
          if (ycColorKeys[0] != null)
            frontEndCol = Math.Min(frontEndCol, ycColorKeys[0].Length);

          if (rearRacking2 > 0)
            frontStartCol = -rearRacking2;
          else if (rearRacking2 < 0)
            frontEndCol -= rearRacking2;

          // Must run before the column scan, which reads spanCalcInfo.moduleData[keKey.Key] for
          // every valid KE key of this row.
          FindModulesOfRow(spanCalcInfo.keDataPresenter, keKeys, keOffsetsX, keOffsetsY, spanCalcInfo.moduleData);

          // The part rows are filled before the scan because the scan advances through them to
          // give each span its part and KW-part number.
          FindPartsOfRow(pieceSeparationFlags, currentPartRow, rearRacking2);
          FindKWPartsOfRow(pieceSeparationFlags, currentKwPartRow, rearRacking2);

          if (colors[0] != null)
          {
            // Color bytes that fall inside these ranges are not split into color and subcolor; the
            // full 16-bit key is then used as the color and the subcolor is 0. The same four range
            // tests are repeated wherever a cell color is read below.
            const int yellow1 = 0xD9;
            const int yellow2 = 0xEC;
            const int yellow3 = 0xA9;
            const int yellow4 = 0xBC;
            const int Mask_Value = 0xED;
            const int Mask_From = 0xF5;
            const int Mask_To = 0xF6;
            const int Mask_ExtendsTo = 0xFE;

            // Module direction of the span being built: set from the first connection-free module
            // cell with a known direction; rowDoesntFwd stays true only while all such cells
            // agree.
            CarriageDirectionForExpand CombinedCarriageDirectionForSpan = CarriageDirectionForExpand.unknown;

            bool hasFoundModuleWithAnyDirection = false;
            bool rowDoesntFwd = false;
            bool[] naIsOutsideForm = new bool[2];
            int[] posToCheck = new int[2];
            // posToCheck[0] is the current front column and posToCheck[1] its raked rear column;
            // both move together by one per step.
            posToCheck[0] = frontStartCol;

            posToCheck[1] = frontStartCol + rearRacking2;

            int currentColor = 0x00;
            ushort designColorLeft = 0x00;
            ushort designColorRight = 0x00;

            int setUpForwarding = -1;
            int lastPara1 = -1;

            // Seeds the first span from the first scanned column: a nonzero color on either bed
            // becomes the starting color (rear wins if both are set), and a nonzero YC key becomes
            // the left design color. Negative positions are skipped.
            for (int rIndex = 0; rIndex < posToCheck.Length; rIndex++)
            {
              if (posToCheck[rIndex] >= 0)
              {
                if (colors[rIndex][posToCheck[rIndex]].Key != 0x00)
                {
                  currentColor = colors[rIndex][posToCheck[rIndex]].Key;
                }
                if (ycColorKeys[rIndex][posToCheck[rIndex]].Key != 0x00)
                {
                  designColorLeft = ycColorKeys[rIndex][posToCheck[rIndex]].Key;
                }

                // When the first column's form flags have bit 0x20, a gore run is treated as
                // already open at the row start; setUpForwarding and lastPara1 hold its start in
                // times-2 units.
                if (((ushort)shapeFlags[posToCheck[rIndex]] & (0x20)) != 0)
                {
                  setUpForwarding = (posToCheck[0] * 2);
                  lastPara1 = setUpForwarding;
                }
              }
            }

            int lastPara2 = -1;
            int lastPara2End = -1;
            // A color key holds the color in the low byte and the subcolor in the high byte; for
            // example 0x0341 gives color 0x41 and subcolor 3.
            int color = (currentColor & 0xff);
            int subColor = ((currentColor >> 8) & 0xff);

            // partNumber is the part of the current column; nextPartNumber and
            // lastShiftedColumnNumberTimes2 describe the next separation. With an empty part row,
            // -100000 makes the first advance set partNumber to 1 and then move the next
            // separation to int.MaxValue, so the whole row is part 1.
            int partNumber = 1;
            int nextPartNumber = 1;
            int lastShiftedColumnNumberTimes2 = -100000;
            if (currentPartRow.Length > 0)
            {
              nextPartNumber = currentPartRow.GetPartNumber(0);
              lastShiftedColumnNumberTimes2 = currentPartRow.GetShiftedColumneTimes2(0);
            }
            int partIndex = 0;

            int kwPartNumber = 1;
            int nextKwPartNumber = 1;
            int thegap = -100000;

            if (currentKwPartRow.Length > 0)
            {
              nextKwPartNumber = currentKwPartRow.GetPartNumber(0);
              thegap = currentKwPartRow.GetShiftedColumneTimes2(0);
            }

            int kwPartIndex = 0;

            // Example: a first color byte of 0xDA lies in the first range, so color becomes the
            // whole key and subcolor becomes 0.
            if ((((yellow1 <= color) && (yellow2 >= color)) ||
              ((yellow3 <= color) && (yellow4 >= color)) ||
            ((Mask_Value <= color) && (Mask_To >= color)) ||
            ((Mask_From <= color) && (Mask_ExtendsTo >= color))))
            {
              color = currentColor;
              subColor = 0;
            }

            HashSet<int> subColorsFoundInSpan = new HashSet<int>();

            int designRow = -1;
            int referencePos;
            // wanted_XX is the left edge, in times-2 units, of the span being built: a span
            // starting on front column c starts at 2c, one starting on its rear partner at 2c+1.
            // With positive racking the row starts on the rear bed.
            int wanted_XX = -1;

            if (rearRacking2 > 0)
            {
              wanted_XX = posToCheck[0] * 2 + 1;
            }
            else
            {
              wanted_XX = posToCheck[0] * 2;
            }

            // Carries whether the previous cut was caused by a form separation, so the next span
            // gets SeparationLeft.
            bool rowDoesntFwdMaybe = false;
            // Last span added to the row, used to attach gore run ends to its right edge.
            YarnSegmentSpan yss_lastCreated = null;

            int min_index = int.MaxValue;
            int max_index = int.MinValue;

            if (posToCheck[0] >= 0)
            {
              if (SpanType.naIsValid[(byte)needleActionsFront[posToCheck[0]]])
              {
                int indexFront = posToCheck[0] * 2;
                min_index = Math.Min(min_index, indexFront);
                max_index = Math.Max(max_index, indexFront);
              }
              // A scan position before the bed start counts as outside the form, as does any
              // needle action the table marks as outside.
              naIsOutsideForm[0] = SpanType.naIsOutsideForm[(byte)needleActionsFront[posToCheck[0]]];
            }
            else
              naIsOutsideForm[0] = true;

            if (posToCheck[1] >= 0)
            {
              if (SpanType.naIsValid[(byte)needleActionsRear[posToCheck[1]]])
              {
                int indexRear = posToCheck[0] * 2 + 1;

                min_index = Math.Min(min_index, indexRear);
                max_index = Math.Max(max_index, indexRear);
              }


              naIsOutsideForm[1] = SpanType.naIsOutsideForm[(byte)needleActionsRear[posToCheck[1]]];
            }
            else
              naIsOutsideForm[1] = true;

            // The first column was handled by the seeding above; the loop starts at the next
            // column.
            posToCheck[0]++;
            posToCheck[1]++;

            subColorsFoundInSpan.Add(subColor);

            // Each step handles one front column and its raked rear cell: it first updates the
            // module direction from the KE data, then the outside-form state of both cells, then
            // evaluates the front cell and the rear cell in that order, and each cell may close
            // the current span.
            while (posToCheck[0] < frontEndCol)
            {
              if (posToCheck[0] >= 0 && posToCheck[0] < keOffsetsX.Length)
              {
                int fromFrontPosition = posToCheck[0];

                KeKey16 keKey = KeKey16.Empty;
                if (fromFrontPosition < keKeys.Length)
                  keKey = keKeys[fromFrontPosition];
                // A KE cell counts only if its key is neither 0 nor Empty and neither offset is
                // ushort.MaxValue, the same validity test FindModulesOfRow uses when it registers
                // modules.
                if (keKey.Key != 0 && keKey.Key != Key16.Empty.Key && keOffsetsY[fromFrontPosition] != ushort.MaxValue && keOffsetsX[fromFrontPosition] != ushort.MaxValue)
                {
                  var conModule = spanCalcInfo.moduleData[keKey.Key];

                  // Only modules without connections give a span a module direction; modules with
                  // connections are handled later by CreateLinkedColorSpansForRow.
                  if (conModule != null && conModule.connections == null)
                  {
                    CarriageDirectionForExpand directionFromModule = CarriageDirectionForExpand.unknown;

                    int moduleRowNumber = keOffsetsY[fromFrontPosition];
                    // The module row comes from the Y offset and indexes the module's per-row
                    // directions; an out-of-range row leaves the direction unknown.
                    if (moduleRowNumber >= 0 && moduleRowNumber < conModule.numRows)
                    {
                      directionFromModule = conModule.carriageDirectionsForExpand[keOffsetsY[fromFrontPosition]];
                      hasFoundModuleWithAnyDirection |= conModule.carriageDirectionIsYCA[keOffsetsY[fromFrontPosition]];
                    }

                    // Example: cells of a span report toTheLeft, toTheLeft, toTheRight; the first
                    // sets the span direction and rowDoesntFwd, the third clears rowDoesntFwd, and
                    // the span is later created with an unknown module direction.
                    if (directionFromModule != CarriageDirectionForExpand.unknown)
                    {
                      if (CombinedCarriageDirectionForSpan == CarriageDirectionForExpand.unknown)
                      {
                        CombinedCarriageDirectionForSpan = directionFromModule;
                        rowDoesntFwd = true;
                      }
                      else if (directionFromModule != CombinedCarriageDirectionForSpan)
                        rowDoesntFwd = false;
                    }
                  }
                }
              }

              if (posToCheck[0] >= 0 && posToCheck[0] < needleActionsFront.Length)
              {
                if (SpanType.naIsValid[(byte)needleActionsFront[posToCheck[0]]])
                {
                  int indexFront = posToCheck[0] * 2;
                  min_index = Math.Min(min_index, indexFront);
                  max_index = Math.Max(max_index, indexFront);
                }
                naIsOutsideForm[0] = SpanType.naIsOutsideForm[(byte)needleActionsFront[posToCheck[0]]];
              }
              else
                naIsOutsideForm[0] = true;

              if (posToCheck[1] >= 0 && posToCheck[1] < needleActionsRear.Length)
              {
                if (SpanType.naIsValid[(byte)needleActionsRear[posToCheck[1]]])
                {
                  int indexRear = posToCheck[0] * 2 + 1;

                  min_index = Math.Min(min_index, indexRear);
                  max_index = Math.Max(max_index, indexRear);
                }

                naIsOutsideForm[1] = SpanType.naIsOutsideForm[(byte)needleActionsRear[posToCheck[1]]];
              }
              else
                naIsOutsideForm[1] = true;

              // rIndex 0 is the front cell at posToCheck[0], rIndex 1 the rear cell at
              // posToCheck[1]; cells outside 0..numCols-1 do not take part in cutting.
              for (int rIndex = 0; rIndex < posToCheck.Length; rIndex++)
              {
                if (posToCheck[rIndex] >= 0 && posToCheck[rIndex] < spanCalcInfo.numCols)
                {
                  if ((rIndex != 0) || posToCheck[0] < spanCalcInfo.numCols)
                  {
                    int colorAt = 0x00;
                    // Array entries past the end count as color 0 and YC key 0.
                    if (posToCheck[rIndex] < colors[rIndex].Length)
                    {
                      colorAt = colors[rIndex][posToCheck[rIndex]].Key;
                    }
                    ushort ycColorAt = 0x00;
                    if (posToCheck[rIndex] < ycColorKeys[rIndex].Length)
                    {
                      ycColorAt = ycColorKeys[rIndex][posToCheck[rIndex]].Key;
                    }
                    int colorAt_t1 = colorAt & 0xff;
                    int colorAt_t2 = (colorAt >> 8) & 0xff;

                    // Collects subcolors met inside the span for the FP table lookup when the span
                    // closes.
                    if ((colorAt_t2 != subColor) || (subColorsFoundInSpan.Count() == 0))
                      subColorsFoundInSpan.Add(colorAt_t2);

                    if ((((yellow1 <= colorAt_t1) && (yellow2 >= colorAt_t1)) ||
                      ((yellow3 <= colorAt_t1) && (yellow4 >= colorAt_t1)) ||
                    ((Mask_Value <= colorAt_t1) && (Mask_To >= colorAt_t1)) ||
                    ((Mask_From <= colorAt_t1) && (Mask_ExtendsTo >= colorAt_t1))))
                    {
                      colorAt_t1 = colorAt;
                      colorAt_t2 = 0;
                    }

                    bool shapeIsSeperated = false;
                    bool partIsSeperated = false;

                    // Only front cells look at form flags, and they read the column to the left: a
                    // BasicSeparation flag on column c-1 marks the boundary between c-1 and c, so
                    // the span closes at 2c-1.
                    if (rIndex == 0 && posToCheck[0] > 0)
                    {
                      FormFlags vvv = 0;
                      if (posToCheck[0] - 1 < shapeFlags.Length)
                        vvv = shapeFlags[posToCheck[0] - 1];
                      shapeIsSeperated = ((vvv & FormFlags.BasicSeparation) != 0);

                      // Gore runs: setUpForwarding keeps the start of a run of columns whose left
                      // neighbour has BasicGore, lastPara1 the latest such column. When the run
                      // ends it moves to lastPara2/lastPara2End. Example: BasicGore on columns 4
                      // and 5 gives setUpForwarding 10 at column 5, lastPara1 12 at column 6, and
                      // at column 7 the run closes as 10..12; a span ending at 9 then gets
                      // RightColSpickel 12.
                      if ((vvv & FormFlags.BasicGore) != 0)
                      {
                        if (setUpForwarding == -1)
                          setUpForwarding = (posToCheck[0] * 2);

                        lastPara1 = (posToCheck[0] * 2);
                      }
                      else if (setUpForwarding != -1)
                      {
                        lastPara2 = setUpForwarding;
                        lastPara2End = lastPara1;
                        setUpForwarding = -1;
                        lastPara1 = -1;

                        if (yss_lastCreated != null && lastPara2 - 1 == yss_lastCreated.RightColTimes2)
                        {
                          yss_lastCreated.RightColSpickel = lastPara2End;
                        }
                      }

                      // Advances through the part separations until the next one lies beyond this
                      // front cell. Example: if the part row reports part 1 at 0 and part 2 at 60,
                      // columns below 30 get part 1 and column 30 onward part 2.
                      while (lastShiftedColumnNumberTimes2 <= posToCheck[0] * 2)
                      {
                        partNumber = nextPartNumber;
                        if (partIndex < currentPartRow.Length - 1)
                        {
                          partIndex++;
                          nextPartNumber = currentPartRow.GetPartNumber(partIndex);
                          lastShiftedColumnNumberTimes2 = currentPartRow.GetShiftedColumneTimes2(partIndex);
                        }
                        else
                          lastShiftedColumnNumberTimes2 = int.MaxValue;
                      }

                      // Same advance for the KW-part separations, with thegap as the next
                      // separation position.
                      while (thegap <= posToCheck[0] * 2)
                      {
                        kwPartNumber = nextKwPartNumber;

                        if (kwPartIndex < currentKwPartRow.Length - 1)
                        {
                          kwPartIndex++;
                          nextKwPartNumber = currentKwPartRow.GetPartNumber(kwPartIndex);
                          thegap = currentKwPartRow.GetShiftedColumneTimes2(kwPartIndex);
                        }
                        else
                          thegap = int.MaxValue;
                      }
                    }
                    else if (rIndex == 1 && ((posToCheck[0] + 1) * 2) == lastShiftedColumnNumberTimes2 && nextPartNumber != partNumber)
                    {
                      partIsSeperated = true;
                    }

                    bool finishSpan = shapeIsSeperated;

                    if (partIsSeperated)
                      finishSpan = true;

                    bool finishSpanOrSeperate = finishSpan;

                    // Cells outside the form close a span only when the neighbouring cell on the
                    // other bed (the rear partner for a front cell, the next front column for a
                    // rear cell) is outside as well, the cell is empty and the current span has a
                    // color. Positions past the front array count as outside.
                    if (naIsOutsideForm[rIndex])
                    {
                      bool finishSpanOrSeperateOutsideForm = false;

                      if (rIndex == 0)
                        finishSpanOrSeperateOutsideForm = naIsOutsideForm[1];
                      else if (posToCheck[0] + 1 >= 0 && posToCheck[0] + 1 < needleActionsFront.Length)
                        finishSpanOrSeperateOutsideForm = SpanType.naIsOutsideForm[(byte)needleActionsFront[posToCheck[0] + 1]];
                      else
                        finishSpanOrSeperateOutsideForm = true;

                      if (finishSpanOrSeperateOutsideForm && colorAt_t1 == 0 && color != 0)
                      {
                        finishSpanOrSeperate = true;
                      }
                    }
                    else if (colorAt_t1 != color)
                    {
                      if (colorAt_t1 != 0)
                      {
                        finishSpanOrSeperate |= (colorAt_t1 != color);
                      }
                      else if (rIndex == 0)
                      {
                        int colorAt_Rear = 0;
                        if (posToCheck[1] >= 0 && posToCheck[1] < colors[1].Length)
                        {
                          int color_Back = colors[1][posToCheck[1]].Key;
                          colorAt_Rear = color_Back & 0xff;

                          if ((((yellow1 <= colorAt_Rear) && (yellow2 >= colorAt_Rear)) ||
                            ((yellow3 <= colorAt_Rear) && (yellow4 >= colorAt_Rear)) ||
                          ((Mask_Value <= colorAt_Rear) && (Mask_To >= colorAt_Rear)) ||
                          ((Mask_From <= colorAt_Rear) && (Mask_ExtendsTo >= colorAt_Rear))))
                          {
                            colorAt_Rear = color_Back;
                          }
                          else
                            colorAt_Rear = (color_Back & 0xff);
                        }
                        if (colorAt_Rear == 0 || colorAt_Rear != color)
                          finishSpanOrSeperate = true;
                      }
                      else
                      {
                        int p1_Index = 0;
                        int back_index = 0;
                        if (posToCheck[0] + 1 >= 0 && posToCheck[0] + 1 < colors[0].Length)
                        {
                          int p1 = colors[0][posToCheck[0] + 1].Key;
                          p1_Index = p1 & 0xff;

                          if ((((yellow1 <= p1_Index) && (yellow2 >= p1_Index)) ||
                            ((yellow3 <= p1_Index) && (yellow4 >= p1_Index)) ||
                          ((Mask_Value <= p1_Index) && (Mask_To >= p1_Index)) ||
                          ((Mask_From <= p1_Index) && (Mask_ExtendsTo >= p1_Index))))
                          {
                            p1_Index = p1;
                          }
                          else
                            p1_Index = (p1 & 0xff);
                        }

                        if (posToCheck[1] + 1 >= 0 && posToCheck[1] + 1 < colors[1].Length)
                        {
                          int back = colors[1][posToCheck[1] + 1].Key;
                          back_index = back & 0xff;

                          if ((((yellow1 <= back_index) && (yellow2 >= back_index)) ||
                            ((yellow3 <= back_index) && (yellow4 >= back_index)) ||
                          ((Mask_Value <= back_index) && (Mask_To >= back_index)) ||
                          ((Mask_From <= back_index) && (Mask_ExtendsTo >= back_index))))
                          {
                            back_index = back;
                          }
                          else
                            back_index = (back & 0xff);
                        }
                        if (p1_Index == 0)
                        {
                          if (back_index != color)
                            finishSpanOrSeperate = true;
                        }
                        else if (p1_Index != color)
                          finishSpanOrSeperate = true;
                      }
                    }
                    // The closed span ends just before this cell: a front cell c gives 2c-1, a
                    // rear cell 2c, because its front partner 2c already belongs to the span. The
                    // next span always starts at this cell, whether or not the closed span had a
                    // color.
                    if (finishSpanOrSeperate)
                    {
                      if (rIndex == 0)
                        referencePos = (2 * posToCheck[0]) - 1;
                      else
                        referencePos = (2 * posToCheck[0]);
                      YarnSegmentSpan.SpanFlags spanFlags = 0;
                      if (rowDoesntFwdMaybe)
                        spanFlags |= YarnSegmentSpan.SpanFlags.SeparationLeft;
                      if (shapeIsSeperated)
                        spanFlags |= YarnSegmentSpan.SpanFlags.SeparationRight;

                      spanFlags |= jacYcFlag;

                      // Only spans with a color are stored; runs of color 0 are dropped but still
                      // end at this cut.
                      if (color > 0)
                      {
                        ColorEntry cle = spanCalcInfo.cFactory.GetColor(color);
                        int recolRow = recolorRowNumber;

                        // Without agreement between all module cells the span gets no module
                        // direction.
                        if (!rowDoesntFwd)
                          CombinedCarriageDirectionForSpan = CarriageDirectionForExpand.unknown;

                        // Subcolors are cleared per span so the next span looks up only its own
                        // subcolors.
                        CarriageDirectionForExpand directionFromFPTable = FindCarriageDiretionFromFPTable(spanCalcInfo.cFactory.cpTable, subColorsFoundInSpan, cle);

                        subColorsFoundInSpan.Clear();

                        // Part numbers outside 1..8 add an error span over the whole span, but the
                        // span is still created.
                        if (partNumber < 1 || partNumber > 8)
                        {
                          var rowList = spanCalcInfo.collapsedRows.ErrorRow(i);
                          rowList.Add(new ErrorSpan(wanted_XX, referencePos, ErrorSpanKind.InvalidShapeSeparationFlags));
                        }
                        YarnSegmentSpan nextSpan = new YarnSegmentSpan(i, recolorRow, recolRow, wanted_XX, referencePos, cle, subColor, designColorLeft, designColorRight, spanFlags, rearRacking2, partNumber, kwPartNumber, spanCalcInfo.singlePatternRegionIndex);

                        nextSpan.carrDirFromModule = CombinedCarriageDirectionForSpan;
                        nextSpan.carrDirFromRow = carriageDirecionFromRow;
                        nextSpan.carrDirFromFPTable = directionFromFPTable;
                        nextSpan.IsYCA = rowIsYCACarriageDirection;

                        if (rowDoesntFwd)
                          nextSpan.IsYCA |= hasFoundModuleWithAnyDirection;

                        // The returned entries are discarded here, so only what GetColor does
                        // inside the design-state factory matters.
                        if (spanCalcInfo.cFactoryOfDesignState != null)
                        {
                          if (designColorLeft > 0)
                            spanCalcInfo.cFactoryOfDesignState.GetColor(designColorLeft);

                          if (designColorRight > 0 && designColorRight != designColorLeft)
                            spanCalcInfo.cFactoryOfDesignState.GetColor(designColorRight);
                        }
                        currentColorRow.Add(nextSpan);

                        // Module direction state restarts for the next span.
                        rowDoesntFwd = false;
                        CombinedCarriageDirectionForSpan = CarriageDirectionForExpand.unknown;
                        yss_lastCreated = nextSpan;

                        // If a closed gore run ends right before this span, the span's left edge
                        // gets the run start.
                        if (lastPara2 != -1 && lastPara2End + 1 == yss_lastCreated.LeftColTimes2)
                        {
                          yss_lastCreated.LeftColSpickel = lastPara2;
                        }

                      }


                      // Start of the next span in times-2 units: 2c for a front cell, 2c+1 for a
                      // rear cell.
                      if (rIndex == 0)
                        wanted_XX = 2 * posToCheck[0];
                      else
                        wanted_XX = 2 * posToCheck[0] + 1;

                      // On every cut both design colors of the next span are taken from the YC key
                      // of the cell that starts it; designColorRight follows below.
                      designColorLeft = ycColorAt;

                      rowDoesntFwdMaybe = shapeIsSeperated;


                    }


                    // After a cut the cell that caused it supplies the color, subcolor and right
                    // design color of the next span; without a cut the current span keeps its
                    // color.
                    if (naIsOutsideForm[rIndex])
                    {
                      if (finishSpanOrSeperate)
                      {
                        color = colorAt_t1;
                        subColor = colorAt_t2;
                        designColorRight = ycColorAt;
                      }
                    }
                    else if (finishSpanOrSeperate)
                    {
                      color = colorAt_t1;
                      subColor = colorAt_t2;
                      designColorRight = ycColorAt;
                    }

                  }
                }
              }

              // Front and rear move together, so the rear cell always stays rearRacking2 columns
              // from the front cell.
              posToCheck[0]++;
              posToCheck[1]++;
            }

            // Right edge of the last span is the last scanned times-2 position; for example
            // frontEndCol 100 with no racking gives 199.
            if (rearRacking2 > 0)
            {
              referencePos = 2 * (frontEndCol - 1);
            }
            else
            {
              referencePos = 2 * (frontEndCol - 1) + 1;
            }
            // The last span can get SeparationLeft but never SeparationRight, as no separation
            // follows the row end.
            YarnSegmentSpan.SpanFlags spanFlags2 = 0;
            if (rowDoesntFwdMaybe)
              spanFlags2 |= YarnSegmentSpan.SpanFlags.SeparationLeft;

            spanFlags2 |= jacYcFlag;

            if (color > 0)
            {
              ColorEntry cle = spanCalcInfo.cFactory.GetColor(color);
              int recolRow = recolorRowNumber;

              if (!rowDoesntFwd)
                CombinedCarriageDirectionForSpan = CarriageDirectionForExpand.unknown;

              CarriageDirectionForExpand directionFromFPTable = FindCarriageDiretionFromFPTable(spanCalcInfo.cFactory.cpTable, subColorsFoundInSpan, cle);

              subColorsFoundInSpan.Clear();

              if (partNumber < 1 || partNumber > 8)
              {
                var rowList = spanCalcInfo.collapsedRows.ErrorRow(i);
                rowList.Add(new ErrorSpan(wanted_XX, referencePos, ErrorSpanKind.InvalidShapeSeparationFlags));
              }
              YarnSegmentSpan nextSpan = new YarnSegmentSpan(i, recolorRow, recolRow, wanted_XX, referencePos, cle, subColor, designColorLeft, designColorRight, spanFlags2, rearRacking2, partNumber, kwPartNumber, spanCalcInfo.singlePatternRegionIndex);

              nextSpan.carrDirFromModule = CombinedCarriageDirectionForSpan;
              nextSpan.carrDirFromRow = carriageDirecionFromRow;
              nextSpan.carrDirFromFPTable = directionFromFPTable;
              nextSpan.IsYCA = rowIsYCACarriageDirection;

              if (rowDoesntFwd)
                nextSpan.IsYCA |= hasFoundModuleWithAnyDirection;

              if (spanCalcInfo.cFactoryOfDesignState != null)
              {
                if (designColorLeft > 0)
                  spanCalcInfo.cFactoryOfDesignState.GetColor(designColorLeft);

                if (designColorRight > 0 && designColorRight != designColorLeft)
                  spanCalcInfo.cFactoryOfDesignState.GetColor(designColorRight);
              }
              currentColorRow.Add(nextSpan);

              yss_lastCreated = nextSpan;

              if (lastPara2 != -1 && lastPara2End + 1 == yss_lastCreated.LeftColTimes2)
              {
                yss_lastCreated.LeftColSpickel = lastPara2;
              }
            }

            // A gore run still open at the row end attaches to the last span if that span ends
            // right before the run start.
            if (yss_lastCreated != null && setUpForwarding - 1 == yss_lastCreated.RightColTimes2)
            {
              yss_lastCreated.RightColSpickel = lastPara1;
            }

            // Error ranges use the same column range and racking as the span scan.
            FindErrorRanges(spanCalcInfo, i, designRow, colors, shapeFlags, pieceSeparationFlags, rearRacking2, frontStartCol, frontEndCol);
          }

          // Form spans are computed even when colors[0] is null and no color spans were made.
          FindInsideFormSpansOfRow(i, needleActionsFront, needleActionsRear, shapeFlags, rearRacking2, currentPartRow, currentFormRow);

          // The knit-out marker is stored as null, 1 or 0; CreateKnitInAndOutNew treats 1 as a
          // forced knit-out and 0 as a suppressed one.
          IControlDataKnittingOut knittingOutVal = recolorRowState.GetOrDefault(ControlDataKind.KnittingOut) as IControlDataKnittingOut;
          if (knittingOutVal.IsKnittingOut == null)
          {
            spanCalcInfo.collapsedRows.SetKnitOut(i, null);
          }
          else
          {
            if (knittingOutVal.IsKnittingOut == true)
            {
              spanCalcInfo.collapsedRows.SetKnitOut(i, 1);
            }
            else
            {
              spanCalcInfo.collapsedRows.SetKnitOut(i, 0);
            }
          }

          // Any of the five Q kinds marks the row with 1; a null or other instruction gives 0.
          IControlDataYpi ypiVal = recolorRowState.GetOrDefault(ControlDataKind.Ypi) as IControlDataYpi;

          if (ypiVal.YpiInstruction == null)
            spanCalcInfo.collapsedRows.SetYpiIsQ(i, 0);
          else if ((ypiVal.YpiInstruction == YpiInstructionKind.Q) || (ypiVal.YpiInstruction == YpiInstructionKind.Qw) || (ypiVal.YpiInstruction == YpiInstructionKind.Qt1) || (ypiVal.YpiInstruction == YpiInstructionKind.Qt2) || (ypiVal.YpiInstruction == YpiInstructionKind.Qt3))
            spanCalcInfo.collapsedRows.SetYpiIsQ(i, 1);
          else
            spanCalcInfo.collapsedRows.SetYpiIsQ(i, 0);
        }
      }
    }

    /// <summary>
    /// Gathers the warp yarn carrier keys used anywhere in the order's expanded states. Every row
    /// of every single pattern is read in order; keys 65..128 are recorded, other nonzero keys are
    /// collected for one message, and 0 is ignored. The result is the distinct recorded keys in
    /// ascending order.
    /// </summary>
    internal static Key16[] FindWarpYcs(IOrderData order, List<EvidenceMessage> messages)
    {
      ISinglePatternData[] singlePatterns = order.OrderedSinglePatterns.ToArray();
      
      ushort validYcMinValue = 65;
      ushort validYcMaxValue = 128;


      // One flag per key 65..128, so 64 entries with index key - 65.
      bool[] duplicatesInValidRange = new bool[validYcMaxValue - validYcMinValue + 1];

      bool fot_invalid_value_found = false;
      // Indexed by the full 16-bit key, so any invalid key can be listed by number.
      bool[] ycInInvalideValueFound = new bool[ushort.MaxValue + 1];

      ushort previousValue = 0;
      foreach (ISinglePatternData sp in singlePatterns)
      {

        int rowCount = sp.ExpandedState.NrOfRows;

        for (int i = 0; i < rowCount; i++)
        {
          IRowData rowData = sp.ExpandedState.GetRowByIndex(i);

          if (rowData == null)
            continue;

          Key16[] warpYcKerys;
          rowData.GetOrDefault<INeedleDataWarpYcColorKey>(NeedleDataKind.WarpYcColorKey).TryGetInternalBuffer(out warpYcKerys);

          if (warpYcKerys != null)
          {
            foreach (Key16 key in warpYcKerys)
            {
              // previousValue is shared across rows and patterns, so a run of equal keys is looked
              // at only once; the flags make repeats harmless anyway.
              if (key.Key != previousValue)
              {
                ushort value = key.Key;

                if (value >= validYcMinValue && value <= validYcMaxValue)
                {
                  duplicatesInValidRange[value - validYcMinValue] = true;
                }
                else if (value != 0)
                {
                  fot_invalid_value_found = true;
                  ycInInvalideValueFound[value] = true;
                }
                previousValue = value;
              }
            }
          }
        }
      }

      List<Key16> usedYcKeys = new List<Key16>();

      // generate duplicate free list
      for (ushort i = 0; i < duplicatesInValidRange.Length; i++)
      {
        if (duplicatesInValidRange[i])
          usedYcKeys.Add(new Key16((ushort)(i + validYcMinValue)));
      }

      // message about invalid values 
      if (fot_invalid_value_found)
      {
        // Builds a comma separated list in ascending key order, for example "3, 200".
        string yarnList = string.Empty;

        for (int i = 0; i < ycInInvalideValueFound.Length; i++)
        {
          if (ycInInvalideValueFound[i])
          {
            if (string.IsNullOrEmpty(yarnList))
              yarnList = i.ToString();
            else
              yarnList += ", " + i.ToString();
          }
        }
        messages.Add(new YCA_InvalidWarpYcColorMessage(yarnList, null));
      }

      return usedYcKeys.ToArray();
    }
    #endregion

    #region Find Spans
    /// <summary>
    /// Adds error spans for one row. Part one walks the scanned front columns with their raked rear
    /// partners and groups neighbouring faulty columns into runs; a column is faulty when both beds
    /// hold different nonzero keys, when either low byte is 0xFF, 0xBD or 0xBE, or when either is a
    /// yarn carrier color not set in the machine mask. Each run is reported once per kind of fault
    /// found in it, from 2*start to 2*end-1. Part two reports repeated part numbers, part three
    /// carrier or magazine colors that run across a separation.
    /// </summary>
    private static void FindErrorRanges(SpanCalculationInfo spanCalcInfo, int rowNr, int designRow, Key16[][] bedColors, FormFlags[] shapeFlags, FormPieceSeparationFlags[] pieceSeparationFlags, int rearRacking, int frontStartCol, int frontEndCol)
    {

      bool rangeFound = false;
      bool rangeHasDifferentColorsFrontAndRear = false;
      bool rangeHasInvalidColors = false;
      bool rangeHasYcNotSupportedOnCurrentMachine = false;

      int s = -1;
      string ycName = string.Empty;

      for (int frontCol = frontStartCol; frontCol < frontEndCol; frontCol++)
      {
        int rearCol = frontCol + rearRacking;
        // Columns where either bed position is outside its array are skipped without ending an
        // open run.
        if (frontCol >= 0 && rearCol >= 0 && frontCol < bedColors[0].Length && rearCol < bedColors[1].Length)
        {
          // (1) Check if individual row elements are reportable as being erroneous
          var frontColorKey = bedColors[0][frontCol];
          var rearColorKey = bedColors[1][rearCol];

          // One empty bed is not a conflict; only two different nonzero keys are.
          bool frontAndRearColorsDiffer = frontColorKey.Key != rearColorKey.Key && frontColorKey.Key != 0 && rearColorKey.Key != 0;
          bool hasInvalidColors = ((frontColorKey.Key & 0xff) == 0xff || (rearColorKey.Key & 0xff) == 0xff);
          hasInvalidColors |= (frontColorKey.Key & 0xff) == 0xBD || (rearColorKey.Key & 0xff) == 0xBD || (frontColorKey.Key & 0xff) == 0xBE || (rearColorKey.Key & 0xff) == 0xBE;

          bool hasYcNotSupportedOnCurrentMachine = false;

          // Carrier colors are checked against bit (low byte - 65) of the mask; for example low
          // byte 70 tests bit 5. Only the name of the last unsupported carrier in a run is kept
          // for the message.
          if (((frontColorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor) && ((spanCalcInfo.maskOfValidYarnCarriers & (1UL << ((frontColorKey.Key & 0xff) - 65))) == 0)))
          {
            ycName = ColorFactory.GetNameForColorIndex((frontColorKey.Key & 0xff), spanCalcInfo.cFactory.ycTable);
            hasYcNotSupportedOnCurrentMachine = true;
          }

          if (((rearColorKey.GetTableColorType() == TableColorTypes.YarnCarrierColor) && ((spanCalcInfo.maskOfValidYarnCarriers & (1UL << ((rearColorKey.Key & 0xff) - 65))) == 0)))
          {
            ycName = ColorFactory.GetNameForColorIndex((rearColorKey.Key & 0xff), spanCalcInfo.cFactory.ycTable);
            hasYcNotSupportedOnCurrentMachine = true;
          }

          if (frontAndRearColorsDiffer || hasInvalidColors || hasYcNotSupportedOnCurrentMachine)
          {
            // A run starts at 2*frontCol and is closed by the first clean column c at 2c-1.
            if (!rangeFound)
              s = frontCol * 2;


            rangeHasDifferentColorsFrontAndRear |= frontAndRearColorsDiffer;
            rangeHasInvalidColors |= hasInvalidColors;
            rangeHasYcNotSupportedOnCurrentMachine |= hasYcNotSupportedOnCurrentMachine;

            rangeFound = true;
          }
          else if (rangeFound)
          {
            int e = frontCol * 2 - 1;

            // Inform the host about erroneous element constellation sections
            if (rangeHasDifferentColorsFrontAndRear)
            {
              var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
              rowList.Add(new ErrorSpan(s, e, ErrorSpanKind.DifferentColorsFrontAndRear));
            }
            if (rangeHasYcNotSupportedOnCurrentMachine)
            {
              var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
              rowList.Add(new ErrorSpan(s, e, ErrorSpanKind.YcNotSupportedOnCurrentMachine, ycName));
            }
            if (rangeHasInvalidColors)
            {
              var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
              rowList.Add(new ErrorSpan(s, e, ErrorSpanKind.InvalidColor));
            }
            s = -1;
            rangeHasDifferentColorsFrontAndRear = false;
            rangeHasInvalidColors = false;
            rangeHasYcNotSupportedOnCurrentMachine = false;
            ycName = "";
            rangeFound = false;
          }
        }
      }
      // A run still open at the end closes at the last times-2 position, 2*frontEndCol-1.
      if (s >= 0)
      {
        int e = frontEndCol * 2 - 1;

        if (rangeHasDifferentColorsFrontAndRear)
        {
          var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
          rowList.Add(new ErrorSpan(s, e, ErrorSpanKind.DifferentColorsFrontAndRear));
        }
        if (rangeHasYcNotSupportedOnCurrentMachine)
        {
          var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
          rowList.Add(new ErrorSpan(s, e, ErrorSpanKind.YcNotSupportedOnCurrentMachine, ycName));
        }
        if (rangeHasInvalidColors)
        {
          var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
          rowList.Add(new ErrorSpan(s, e, ErrorSpanKind.InvalidColor));
        }
      }

      // (2) check Piecesperators for reportable errors
      int[] piPos = new int[16];
      int[] sepCount = new int[16];

      for (int i = 0; i < 16; i++)
      {
        piPos[i] = -1;
        sepCount[i] = 0;
      }

      // The first repeat of a part number also reports that number's previous position, once; each
      // further repeat reports its own position. Example: part 2 at columns 3, 10 and 20 gives
      // errors at 6, 20 and 40.
      for (int i = 0; i < shapeFlags.Length; i++)
      {
        FormPieceSeparationFlags flags = (FormPieceSeparationFlags)((byte)pieceSeparationFlags[i] & 7);
        if (flags != 0)
        {
          int pnr = (byte)flags;
          if (pnr >= 0)
          {
            if (piPos[pnr] >= 0)
            {
              if (sepCount[pnr] == 0)
              {
                var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
                rowList.Add(new ErrorSpan(piPos[pnr] * 2, piPos[pnr] * 2, ErrorSpanKind.RepeatedPartNumber));
              }
              sepCount[pnr]++;
              var rowList2 = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
              rowList2.Add(new ErrorSpan(i * 2, i * 2, ErrorSpanKind.RepeatedPartNumber));
            }
            piPos[pnr] = i;
          }
        }
      }
      // A separation on column i with the same front key on columns i and i+1 is reported when
      // that key is a yarn carrier or magazine color, naming it from the carrier table.
      for (int i = 0; i < shapeFlags.Length; i++)
      {
        if ((shapeFlags[i] & FormFlags.BasicSeparation) != 0)
        {
          if (i + 1 < bedColors[0].Length && bedColors[0][i].Key == bedColors[0][i + 1].Key)
          {
            if (bedColors[0][i].GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
              var s1 = ColorFactory.GetNameForColorIndex(bedColors[0][i].Key, spanCalcInfo.cFactory.ycTable);
              var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
              rowList.Add(new ErrorSpan(i - 1, i, ErrorSpanKind.YarnCarrierPassesSeparationSymbol, s1));
            }
            else if (bedColors[0][i].GetTableColorType() == TableColorTypes.MagazinColor)
            {
              var s1 = ColorFactory.GetNameForColorIndex(bedColors[0][i].Key, spanCalcInfo.cFactory.ycTable);
              var rowList = spanCalcInfo.collapsedRows.ErrorRow(rowNr);
              rowList.Add(new ErrorSpan(i - 1, i, ErrorSpanKind.MagazinColorPassesSeparationSymbol, s1));
            }
          }
        }
      }
    }

    /// <summary>
    /// Builds the links of connection modules for all single patterns. Links inside every module
    /// instance are created for all patterns before any entering and leaving links, then border
    /// flags are set, and the module groups are found last because they follow the links made
    /// above.
    /// </summary>
    internal static void CreateConnectionModuleLinks(SpansOfSinglePattern[] yarnSegmentRows)
    {
      for (int i = 0; i < yarnSegmentRows.Length; i++)
        if (yarnSegmentRows[i] != null)
        {
          foreach (var conInstance in yarnSegmentRows[i].CompletedConnectionModules)
            conInstance.CreateLinksInsideModule();
        }

      for (int i = 0; i < yarnSegmentRows.Length; i++)
        if (yarnSegmentRows[i] != null)
        {
          foreach (var conInstance in yarnSegmentRows[i].CompletedConnectionModules)
            conInstance.CreateLinksEnteringAndLeavingModule(yarnSegmentRows[i]);
        }

      SetBorderFlagsForLinkedSpans(yarnSegmentRows);
      FindGroupsOfConnectionModuleSpans(yarnSegmentRows);
    }

    /// <summary>
    /// Rebuilds all span links of an order. Old links are cleared first so the method can run
    /// again; module links come before in-row links; in-row and between-row links mark span ends as
    /// covered; knit-in and knit-out links are added last and only to ends still uncovered.
    /// </summary>
    internal static void CreateLinks(SpansOfOrder s, List<EvidenceMessage> messages)
    {
      SpansOfSinglePattern[] data = s.SpansOfSinglePattern;
      // Restarts link numbering for this build.
      SpanLink.LinkIndexCounter = 0;

      ClearAllLinksAndSomeFlags(data);
      CreateConnectionModuleLinks(data);
      // --- Connect Spans
      ConnectSpansInsideRow(s, messages);
      ConnectLinkedSpansBetweenRows(data);
      CreateKnitInAndOutLinks(data);
    }

    /// <summary>
    /// Adds all inside form spans (knitting widths that are separated by separation needles) of a row to formSpanRow
    /// </summary>
    /// <param name="rowNr"></param>
    /// <param name="needleActionsFront"></param>
    /// <param name="needleActionsRear"></param>
    /// <param name="shapeFlags"></param>
    /// <param name="rearRacking"></param>
    /// <param name="currentPartRow"></param>
    /// <param name="formSpanRow"></param>
    internal static void FindInsideFormSpansOfRow(int rowNr, NeedleActionId[] needleActionsFront, NeedleActionId[] needleActionsRear, FormFlags[] shapeFlags, int rearRacking, PartSeparationRow currentPartRow, FormSpanRow formSpanRow)
    {
      // Walks times-2 positions: even ones are front cells, odd ones are the raked rear cells, and
      // only odd positions check the BasicSeparation flag of column i/2. A form span closes at a
      // separation, or once two positions in a row are unknitted; its part is the last part
      // separation at or left of the span start, or -1 when there is none.
      int start, end;

      // The range covers both beds under racking; for example racking -2 with 100 front needles
      // runs front columns 0..101, racking 2 runs -2..99.
      if (rearRacking < 0)
      {
        start = 0;
        end = needleActionsFront.Length - rearRacking;
      }
      else if (rearRacking > 0)
      {
        start = -rearRacking;
        end = needleActionsFront.Length;
      }
      else
      {
        start = 0;
        end = needleActionsFront.Length;
      }

      int lastColumn = int.MinValue;
      int firstColumn = int.MinValue;

      for (int i = start * 2; i < end * 2; i++)
      {
        bool shapeIsSeperated = false;
        bool cellIsKnitted = false;

        if ((i & 1) == 0)
        {
          int frontPos = (i) / 2;
          if (frontPos >= 0 && frontPos < needleActionsFront.Length)
            cellIsKnitted = needleActionsFront[frontPos] != NeedleActionId.Not;
        }
        else
        {
          int rearPos = ((i - 1) / 2) + rearRacking;
          if (rearPos >= 0 && rearPos < needleActionsRear.Length)
            cellIsKnitted = needleActionsRear[rearPos] != NeedleActionId.Not;

          int shapePos = (i) / 2;
          if (shapePos >= 0 && shapePos < shapeFlags.Length)
            shapeIsSeperated = (shapeFlags[shapePos] & FormFlags.BasicSeparation) != 0;
        }

        if (cellIsKnitted)
        {
          if (firstColumn == int.MinValue)
            firstColumn = i;
          lastColumn = i;
        }

        if (shapeIsSeperated)
        {
          if (firstColumn != int.MinValue)
          {
            int partCount = -1;
            foreach (PartSeparation sep in currentPartRow)
            {
              if (sep.SeparationColumneTimes2 > firstColumn)
                break;

              partCount = sep.SeparationPartNumber;
            }
            FormSpan span = new FormSpan(partCount, firstColumn, lastColumn);
            formSpanRow.Add(span);
          }
          firstColumn = int.MinValue;
        }

        // One unknitted position directly after a knitted one keeps the span open; the second
        // closes it. Example: knitted up to 9, position 10 gives 10-9=1, position 11 gives 2 and
        // closes the span with right edge 9.
        if (!cellIsKnitted && i - lastColumn > 1)
        {
          if (firstColumn != int.MinValue)
          {
            int partCount = -1;
            foreach (PartSeparation sep in currentPartRow)
            {
              if (sep.SeparationColumneTimes2 > firstColumn)
                break;

              partCount = sep.SeparationPartNumber;
            }

            FormSpan span = new FormSpan(partCount, firstColumn, lastColumn);
            formSpanRow.Add(span);
            firstColumn = int.MinValue;
          }
        }
      }
      // A span still open at the row end is closed with the last knitted position.
      if (firstColumn != int.MinValue)
      {
        int partCounter = -1;
        foreach (PartSeparation sep in currentPartRow)
        {
          if (sep.SeparationColumneTimes2 > firstColumn)
            break;
          partCounter = sep.SeparationPartNumber;
        }
        FormSpan span = new FormSpan(partCounter, firstColumn, lastColumn);
        formSpanRow.Add(span);
      }
    }

    /// <summary>
    /// The row direction wins; the module direction is used only when the row direction is unknown.
    /// </summary>
    internal static CarriageDirectionForExpand FindCombinedCarriageDirection(CarriageDirectionForExpand carriageDirectionFromRow, CarriageDirectionForExpand carriageDirectionFromModules)
    {
      if (carriageDirectionFromRow == CarriageDirectionForExpand.unknown)
      {
        carriageDirectionFromRow = carriageDirectionFromModules;
      }

      return carriageDirectionFromRow;
    }

    /// <summary>
    /// Looks up the CP entry of every subcolor of the span (key = color without subcolor plus
    /// subcolor &lt;&lt; 8) and reads the first knitting direction of its knit-in. A direction is
    /// returned only when at least one entry gives one and all entries that give one agree.
    /// Example: subcolors {0, 1} both ToLeft give toTheLeft; ToLeft and ToRight give unknown, and
    /// once a conflict is seen it stays.
    /// </summary>
    internal static CarriageDirectionForExpand FindCarriageDiretionFromFPTable(ITableRefColorParameter cpTable, HashSet<int> subColorsFoundInSpan, ColorEntry color)
    {
      CarriageDirectionForExpand direction = CarriageDirectionForExpand.unknown; ;
      bool noConflictFound = false;
      if (cpTable != null)
      {
        foreach (var subColor in subColorsFoundInSpan)
        {
          var key = new Key16((ushort)(color.ColorIndexWithoutSubcolor + (subColor << 8)));
          if (cpTable.ContainsKey(key))
          {
            var cpEntry = cpTable[key];

            if (cpEntry != null)
            {
              CarriageDirectionForExpand entryDirection = CarriageDirectionForExpand.unknown;
              if (cpEntry.KnitIn.GetFirstKnittingDirection() == FirstKnittingDirection.ToLeft)
                entryDirection = CarriageDirectionForExpand.toTheLeft;
              else if (cpEntry.KnitIn.GetFirstKnittingDirection() == FirstKnittingDirection.ToRight)
                entryDirection = CarriageDirectionForExpand.toTheRight;

              if (direction == CarriageDirectionForExpand.unknown)
              {
                if (entryDirection != CarriageDirectionForExpand.unknown)
                {
                  direction = entryDirection;
                  noConflictFound = true;
                }
              }
              else
              {
                if (entryDirection != CarriageDirectionForExpand.unknown)
                  if (direction != entryDirection)
                    noConflictFound = false;
              }
            }
          }
        }
      }

      if (noConflictFound == false)
        direction = CarriageDirectionForExpand.unknown;

      return direction;
    }

    /// <summary>
    /// The low three bits of each piece separation flag give a part number 1..7, stored at times-2
    /// position 2i.
    /// </summary>
    internal static void FindPartsOfRow(FormPieceSeparationFlags[] pieceSeparationFlags, PartSeparationRow partRow, int shiftLeftAmount)
    {
      partRow.ShiftLeftAmount = shiftLeftAmount;
      for (int i = 0; i < pieceSeparationFlags.Length; i++)
      {
        FormPieceSeparationFlags flags = (FormPieceSeparationFlags)((byte)pieceSeparationFlags[i] & 7);
        if (flags != 0)
        {
          int pnr = (byte)flags;
          partRow.Add(new PartSeparation(i * 2, pnr));
        }
      }
    }

    /// <summary>
    /// Bits 3..7 of the same flags give the KW-part number 1..31, stored the same way as the part
    /// numbers.
    /// </summary>
    internal static void FindKWPartsOfRow(FormPieceSeparationFlags[] pieceSeparationFlags, PartSeparationRow partRow, int shiftLeftAmount)
    {
      partRow.ShiftLeftAmount = shiftLeftAmount;
      for (int i = 0; i < pieceSeparationFlags.Length; i++)
      {
        int flags = ((byte)pieceSeparationFlags[i] & 248) >> 3;
        if (flags != 0)
        {
          int pnr = flags;
          partRow.Add(new PartSeparation(i * 2, pnr));
        }
      }
    }

    /// <summary>
    /// Registers connection-module data for every valid KE key of a row. The unlocked ContainsKey
    /// check skips known keys cheaply; the check repeated under the lock makes each key be built
    /// once even when several rows are scanned at once. GetRegionizedModule is serialised on the
    /// presenter. Modules with connections solve their connections here, once. A null result is
    /// still stored, so the key is not looked up again.
    /// </summary>
    internal static void FindModulesOfRow(IModuleCollection keDataPresenter, KeKey16[] keKeys, ushort[] keOffsetX, ushort[] keOffsetY, ConcurrentDictionary<ushort, ConnectionModuleData> moduleData)
    {
      for (int i = 0; i < keKeys.Length; i++)
      {
        KeKey16 key = keKeys[i];
        if (key.Key != 0 && key.Key != Key16.Empty.Key && keOffsetY[i] != ushort.MaxValue && keOffsetX[i] != ushort.MaxValue && !moduleData.ContainsKey(key.Key))
        {
          lock (moduleData)
          {
            if (!moduleData.ContainsKey(key.Key))
            {
              IRegionizedModuleData conModDef;
              lock (keDataPresenter) // PHX-15532 Performance bottle neck
                conModDef = keDataPresenter.GetRegionizedModule(key);

              ConnectionModuleData md = ConnectionModuleData.CreateConnectionModule(key.Key, conModDef);

              if (md != null && md.connections != null)
                md.CalculateAllSolutions();

              moduleData.AddOrUpdate(key.Key, md, (key2, oldValue) =>
              {
                return md;
              });
            }
          }
        }
      }
    }

    /// <summary>
    /// Groups front columns with a valid needle action on either bed into NA spans and returns the
    /// first and last such column (int.MaxValue and int.MinValue if none). A span closes when the
    /// gap after its last NA column exceeds minDistBetweenNAs. Example: minDist 2 and NAs at 3, 4
    /// and 8 give span 3..4, closed at column 7 because 7-4=3, and a new span starting at 8.
    /// </summary>
    internal static void FindNASpans(int minDistBetweenNAs, NASpanRow naSpanRow, int rowNr, INeedleDataNeedleActionFront needleActionsFront, INeedleDataNeedleActionRear needleActionsRear, INeedleDataFormFlags formFlags, int rearRacking,   int fromFrontCol, int toFrontCol, out int firstNaCol, out int lastNaCol)
    {
      firstNaCol = int.MaxValue;
      lastNaCol = int.MinValue;

      int currentSpanStart = fromFrontCol;
      int currentSpanEnd = currentSpanStart + rearRacking;

      bool naFound = false;
      int naFrontAsByte;

      if (currentSpanStart >= 0)
      {
        naFrontAsByte = (byte)needleActionsFront[currentSpanStart];
        naFound = SpanType.naIsValid[naFrontAsByte];
      }

      int naRearAsByte;

      if (currentSpanEnd >= 0)
      {
        naRearAsByte = (byte)needleActionsRear[currentSpanEnd];
        naFound |= SpanType.naIsValid[naRearAsByte];
      }

      if (naFound)
      {
        if (currentSpanStart < firstNaCol)
          firstNaCol = currentSpanStart;

        if (currentSpanStart > lastNaCol)
          lastNaCol = currentSpanStart;
      }

      // If the first column already has an NA, the open span starts at fromFrontCol.
      int currentNAStart = fromFrontCol, currentNAEnd = fromFrontCol;
      currentSpanStart++;
      currentSpanEnd++;

      while (currentSpanStart < toFrontCol )
      {
        naFrontAsByte = 4;
        naRearAsByte = 4;
        bool currentNaFound = false;

        if (currentSpanStart >= 0 && currentSpanStart < needleActionsFront.Length)
        {
          naFrontAsByte = (byte)needleActionsFront[currentSpanStart];
          currentNaFound = SpanType.naIsValid[naFrontAsByte];
        }
        if (currentSpanEnd >= 0 && currentSpanEnd < needleActionsRear.Length)
        {
          naRearAsByte = (byte)needleActionsRear[currentSpanEnd];
          currentNaFound |= SpanType.naIsValid[naRearAsByte];
        }

        if (currentNaFound)
        {
          if (currentSpanStart < firstNaCol)
            firstNaCol = currentSpanStart;

          if (currentSpanStart > lastNaCol)
            lastNaCol = currentSpanStart;

          if (!naFound)
          {
            naFound = true;
            currentNAStart = currentSpanStart;
          }
          currentNAEnd = currentSpanStart;
        }
        else if (naFound && (currentSpanStart - currentNAEnd) > minDistBetweenNAs)
        {
          NASpan span = new NASpan(rowNr, currentNAStart, currentNAEnd);
          naSpanRow.Add(span);
          naFound = false;
        }

        currentSpanStart++;
        currentSpanEnd++;
      }

      if (naFound)
      {
        NASpan span = new NASpan(rowNr, currentNAStart, currentNAEnd);
        naSpanRow.Add(span);
      }
    }

    /// <summary>
    /// Scans every needle action on both beds and ORs four properties; the knitting, transfer and
    /// drop results pick the content kind from the 2x2x2 table.
    /// </summary>
    internal static void CheckRowNAContens(NeedleActionId[] needleActionsFront, NeedleActionId[] needleActionsRear, out bool contains4Bed, out SpanType.SpanContens spanContens)
    {
      contains4Bed = false;
      bool containsDrop = false;
      bool containsTransfer = false;
      bool containsKnitting = false;

      for (int i = 0; i < needleActionsFront.Length; i++)
      {
        int na = (byte)needleActionsFront[i];
        contains4Bed |= SpanType.naIs4Bed[na];
        containsDrop |= SpanType.naIsDrop[na];
        containsTransfer |= SpanType.naIsTransfer[na];
        containsKnitting |= SpanType.naIsKnitting[na];
      }

      for (int i = 0; i < needleActionsRear.Length; i++)
      {
        int na = (byte)needleActionsRear[i];
        contains4Bed |= SpanType.naIs4Bed[na];
        containsDrop |= SpanType.naIsDrop[na];
        containsTransfer |= SpanType.naIsTransfer[na];
        containsKnitting |= SpanType.naIsKnitting[na];
      }

      int knittingIndex = containsKnitting ? 1 : 0;
      int transferIndex = containsTransfer ? 1 : 0;
      int dropIndex = containsDrop ? 1 : 0;
      spanContens = SpanType.contensTable[knittingIndex, transferIndex, dropIndex];
    }

    /// <summary>
    /// Splits each color span of a row into linked spans where its connection-module cells change.
    /// The walk compares each column's KE key and offsets with the previous column and cuts when a
    /// module with connections begins or ends, its module row changes, or, inside one such module,
    /// the X offset jumps over transparent needle actions on both sides. Each piece records its
    /// module key, module row and edge X offsets, is chained to its neighbours in the row, gets the
    /// YC state key at its left edge and separation flags, joins a module instance when its module
    /// has connections, and closes instances it overlaps.
    /// </summary>
    internal static void CreateLinkedColorSpansForRow(int rowNumber, SpansOfSinglePattern spansOfSinglepattern, ConcurrentDictionary<ushort, ConnectionModuleData> moduleData, KeKey16[] keKeys, ushort[] keOffsetsX, ushort[] keOffsetsY, Key16[] frontYcs, Key16[] rearYcs, int rearRacking, LinkedList<ConnectionModuleInstance> activeConnectionModules, LinkedList<ConnectionModuleInstance> completedConnectionModules)
    {
      YarnSegmentSpanRow currentRow = spansOfSinglepattern.ColorRow(rowNumber);
      LinkedYarnSegmentSpanRow linkedRow = spansOfSinglepattern.LinkedColorRow(rowNumber);

      // Key16.Empty is the "no module" marker used throughout this method.
      var lastModWithoutError = Key16.Empty.Key;

      LinkedYarnSegmentSpan prev = null;

      for (int spanIndex = 0; spanIndex < currentRow.Length; spanIndex++)
      {
        var currentSpan = currentRow[spanIndex];

        var spanLeftCol = currentSpan.LeftColTimes2;
        var spanRightCol = currentSpan.RightColTimes2;

        var leftCol = spanLeftCol;
        int rightCol;
        int posFront, posRear;

        // posFront..posRear is the column range walked below; minRearPos..maxRearPos bounds valid
        // rear YC lookups.
        currentSpan.CalculateRanges(keOffsetsX.Length, keOffsetsX.Length, out posFront, out posRear, out int minRearPos, out int maxRearPos);

        var lastModuleKey = lastModWithoutError;
        ushort lastKeOffsetX = 0;
        ushort lastKeOffsetY = 0;
        ConnectionModuleData lastModuleData = null;

        if (posFront <= posRear)
        {
          lastModuleKey = keKeys[posFront].Key;
          lastKeOffsetX = keOffsetsX[posFront];
          lastKeOffsetY = keOffsetsY[posFront];
        }

        if (lastModuleKey != lastModWithoutError && lastKeOffsetX != ushort.MaxValue && lastKeOffsetY != ushort.MaxValue)
        {
          lastModuleData = moduleData[lastModuleKey];
        } 

        bool needANewColorSpan = false;
        for (int i = posFront + 1; i <= posRear; i++)
        {
          var thisModuleKey = keKeys[i].Key;
          ushort thisKeOffsetX = keOffsetsX[i];
          ushort thisKeOffsetY = keOffsetsY[i];

          // Cells with a missing offset count as no module.
          if (thisKeOffsetX == ushort.MaxValue || thisKeOffsetY == ushort.MaxValue)
            thisModuleKey = lastModWithoutError;

          System.Diagnostics.Debug.Assert( !(thisModuleKey != lastModWithoutError && lastModWithoutError != lastModuleKey) );

          ConnectionModuleData thisModuleData = null;
          if (thisModuleKey != lastModWithoutError)
          {
            thisModuleData = moduleData[thisModuleKey];
          }

          needANewColorSpan = false;
          // Entering a module with connections that differs from the previous column's module
          // always cuts.
          if (thisModuleData != null && thisModuleData.connections != null)
          {
            needANewColorSpan = thisModuleData != lastModuleData;
          }

          if (needANewColorSpan == false)
          {
            // When the previous column was in a module with connections, a change of module or
            // module row cuts. Inside the same module and row, a jump in X offset cuts when the
            // needle action left of the new X and right of the old X are both transparent.
            // Example: old X 3, new X 7 cuts when isTransparentNa[row][6] and [4] are true; a
            // missing neighbour counts as transparent.
            if (lastModuleData != null && lastModuleData.connections != null)
            {
              needANewColorSpan = thisModuleData != lastModuleData;
              needANewColorSpan |= thisKeOffsetY != lastKeOffsetY;

              if (needANewColorSpan == false && thisKeOffsetX != lastKeOffsetX + 1 && thisKeOffsetY >= 0 && thisKeOffsetY < lastModuleData.isTransparentNa.GetLength(0) && lastModuleData.isTransparentNa[thisKeOffsetY] != null)
              {
                bool thereIsPossiblyAHoleToContinueLater = false;
                bool thereIsPossiblyAHoleFromBefore = false;

                if (thisKeOffsetX >= 0 && thisKeOffsetX < lastModuleData.isTransparentNa[thisKeOffsetY].Length)
                {
                  if (thisKeOffsetX - 1 >= 0)
                    thereIsPossiblyAHoleFromBefore = lastModuleData.isTransparentNa[thisKeOffsetY][thisKeOffsetX - 1];
                  else
                    thereIsPossiblyAHoleFromBefore = true;
                }

                if (lastKeOffsetX >= 0 && lastKeOffsetX < lastModuleData.isTransparentNa[thisKeOffsetY].Length)
                {
                  if (lastKeOffsetX + 1 < lastModuleData.isTransparentNa[thisKeOffsetY].Length)
                    thereIsPossiblyAHoleToContinueLater = lastModuleData.isTransparentNa[thisKeOffsetY][lastKeOffsetX + 1];
                  else
                    thereIsPossiblyAHoleToContinueLater = true;
                }
                needANewColorSpan |= thereIsPossiblyAHoleFromBefore && thereIsPossiblyAHoleToContinueLater;
              }
            }
          }
          if (needANewColorSpan)
          {
            // The piece ends just before front cell i and the next piece starts at 2i.
            rightCol = 2 * i - 1;
            LinkedYarnSegmentSpan linkedSpan = new LinkedYarnSegmentSpan(currentSpan, leftCol, rightCol);

            linkedSpan.connectionModuleParameters.moduleKey = lastModuleKey;
            linkedSpan.connectionModuleParameters.moduleRow = lastKeOffsetY;

            // A piece starting on a rear cell (odd leftCol) takes its left X offset from the next
            // front column; for example leftCol 7 uses column 4.
            if ((leftCol) % 2 != 0)
            {
              linkedSpan.connectionModuleParameters.keOffSetLeft = keOffsetsX[((leftCol) + 1) / 2];
            }
            else
            {
              linkedSpan.connectionModuleParameters.keOffSetLeft = keOffsetsX[(leftCol) / 2];
            }

            linkedSpan.connectionModuleParameters.keOffSetRight = keOffsetsX[(rightCol) / 2];

            linkedSpan.connectionModuleParameters.PrevInRow = prev;

            int istPos;
            // The YC key comes from the front YC row for a front start, or from the raked rear YC
            // row for a rear start; if that rear column is out of range, the front key of the same
            // column is used when the piece covers at least one more cell inside the span.
            if ((leftCol) % 2 == 0)
            {
              linkedSpan.designNotChangedSinceTheLastRecolor.ycKeyFromYcState = frontYcs[(leftCol) >> 1].Key;
            }
            else
            {
              istPos = (leftCol >> 1) + rearRacking;
              if (istPos >= minRearPos && istPos <= maxRearPos)
              {
                linkedSpan.designNotChangedSinceTheLastRecolor.ycKeyFromYcState = rearYcs[istPos].Key;
              }
              else
              {
                if (leftCol + 2 <= rightCol && (leftCol >> 1) + 1 < posRear)
                {
                  linkedSpan.designNotChangedSinceTheLastRecolor.ycKeyFromYcState = frontYcs[(leftCol) >> 1].Key;
                }
              }
            }

            if (prev != null)
            {
              prev.connectionModuleParameters.NextInRow = linkedSpan;
            }
            prev = linkedSpan;

            linkedRow.Add(linkedSpan);

            // Separation flags are set only on a piece whose edge coincides with the original
            // span's edge: SeparationLeft is copied, otherwise a gap to the neighbouring span
            // marks separationLeft for the same part and PartSeparationLeft for a different part.
            // Touching spans get no flag.
            if (linkedSpan.LeftColTimes2 == currentSpan.LeftColTimes2)
            {
              if ((currentSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationLeft) != 0)
              {
                linkedSpan.linkedSpanFlags |= LinkedSpanFlags.separationLeft;
              }
              else if (spanIndex > 0)
              {
                var ctj = currentRow[spanIndex - 1];
                if (ctj.RightColTimes2 != currentSpan.LeftColTimes2 - 1)
                {
                  if (ctj.PartNumber == currentSpan.PartNumber)
                  {
                    linkedSpan.linkedSpanFlags |= LinkedSpanFlags.separationLeft;
                  }
                  else
                  {
                    linkedSpan.linkedSpanFlags |= LinkedSpanFlags.PartSeparationLeft;
                  }
                }
              }
            }

            if (linkedSpan.RightColTimes2 == currentSpan.RightColTimes2)
            {
              if ((currentSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationRight) != 0)
              {
                linkedSpan.linkedSpanFlags |= LinkedSpanFlags.separationRight;
              }
              else if (spanIndex < currentRow.Length - 1)
              {
                var ctj = currentRow[spanIndex + 1];
                if (ctj.LeftColTimes2 != currentSpan.RightColTimes2 + 1)
                {
                  if (ctj.PartNumber == currentSpan.PartNumber)
                  {
                    linkedSpan.linkedSpanFlags |= LinkedSpanFlags.separationRight;
                  }
                  else
                  {
                    linkedSpan.linkedSpanFlags |= LinkedSpanFlags.PartSeparationRight;
                  }
                }
              }
            }

            // Only pieces inside a module with connections join a module instance; errors from
            // finding or finishing one are kept on the pattern.
            if (lastModuleData != null && lastModuleData.connections != null)
            {
              ConnectionModuleError[] errors;

              AssignConnectionModuleInstanceToSpan(activeConnectionModules, completedConnectionModules, lastModuleData, linkedSpan, out errors);

              spansOfSinglepattern.AddConnectionModuleErrors(errors);
            }

            ConnectionModuleError[] errors2;

            // Every piece, with or without a module, closes the active instances it overlaps where
            // KE keys are present in the overlap.
            FinishConnectionModuleInstances(activeConnectionModules, completedConnectionModules, linkedSpan, keKeys, out errors2);

            spansOfSinglepattern.AddConnectionModuleErrors(errors2);

            leftCol = 2 * i;
          }
          lastModuleKey = thisModuleKey;
          lastKeOffsetX = thisKeOffsetX;
          lastKeOffsetY = thisKeOffsetY;

          lastModuleData = thisModuleData;
        }

        // The rest of the span after the last cut, or the whole span if there was none.
        rightCol = spanRightCol;

        if (leftCol <= rightCol)
        {
          // lastColPos holds the left column and firstColPos the right column of the piece; a
          // column outside the KE arrays gives an X offset of ushort.MaxValue.
          int lastColPos = leftCol / 2;
          int firstColPos = rightCol / 2;

          LinkedYarnSegmentSpan linkedSpan = new LinkedYarnSegmentSpan(currentSpan, leftCol, rightCol);
          linkedSpan.connectionModuleParameters.moduleKey = lastModuleKey;
          linkedSpan.connectionModuleParameters.moduleRow = lastKeOffsetY;

          if (lastColPos >= 0 && lastColPos < keOffsetsX.Length)
          {
            if ((leftCol) % 2 != 0 && lastColPos + 1 < keOffsetsX.Length)
            {
              linkedSpan.connectionModuleParameters.keOffSetLeft = keOffsetsX[lastColPos + 1];
            }
            else
            {
              linkedSpan.connectionModuleParameters.keOffSetLeft = keOffsetsX[lastColPos];
            }
          }
          else
          {
            linkedSpan.connectionModuleParameters.keOffSetLeft = ushort.MaxValue;
          }

          if (firstColPos >= 0 && firstColPos < keOffsetsX.Length)
          {
            linkedSpan.connectionModuleParameters.keOffSetRight = keOffsetsX[firstColPos];
          }
          else
          {
            linkedSpan.connectionModuleParameters.keOffSetRight = ushort.MaxValue;
          }

          linkedSpan.connectionModuleParameters.PrevInRow = prev;

          if (prev != null)
          {
            prev.connectionModuleParameters.NextInRow = linkedSpan;
          }

          int istPos;
          if ((leftCol) % 2 == 0)
          {
            linkedSpan.designNotChangedSinceTheLastRecolor.ycKeyFromYcState = frontYcs[(leftCol) >> 1].Key;
          }
          else
          {
            istPos = (leftCol >> 1) + rearRacking;
            if (istPos >= minRearPos && istPos <= maxRearPos)
            {
              linkedSpan.designNotChangedSinceTheLastRecolor.ycKeyFromYcState = rearYcs[istPos].Key;
            }
            else
            {
              if (leftCol + 2 <= rightCol && (leftCol >> 1) + 1 < posRear)
              {
                linkedSpan.designNotChangedSinceTheLastRecolor.ycKeyFromYcState = frontYcs[(leftCol) >> 1].Key;
              }
            }
          }

          prev = linkedSpan;

          linkedRow.Add(linkedSpan);

          if (linkedSpan.LeftColTimes2 == currentSpan.LeftColTimes2)
          {
            if ((currentSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationLeft) != 0)
            {
              linkedSpan.linkedSpanFlags |= LinkedSpanFlags.separationLeft;
            }
            else if (spanIndex > 0)
            {
              var ctj = currentRow[spanIndex - 1];
              if (ctj.RightColTimes2 != currentSpan.LeftColTimes2 - 1)
              {
                if (ctj.PartNumber == currentSpan.PartNumber)
                {
                  linkedSpan.linkedSpanFlags |= LinkedSpanFlags.separationLeft;
                }
                else
                {
                  linkedSpan.linkedSpanFlags |= LinkedSpanFlags.PartSeparationLeft;
                }
              }
            }
          }

          if (linkedSpan.RightColTimes2 == currentSpan.RightColTimes2)
          {
            if ((currentSpan.Flags & YarnSegmentSpan.SpanFlags.SeparationRight) != 0)
            {
              linkedSpan.linkedSpanFlags |= LinkedSpanFlags.separationRight;
            }
            else if (spanIndex < currentRow.Length - 1)
            {
              var ctj = currentRow[spanIndex + 1];
              if (ctj.LeftColTimes2 != currentSpan.RightColTimes2 + 1)
              {
                if (ctj.PartNumber == currentSpan.PartNumber)
                {
                  linkedSpan.linkedSpanFlags |= LinkedSpanFlags.separationRight;
                }
                else
                {
                  linkedSpan.linkedSpanFlags |= LinkedSpanFlags.PartSeparationRight;
                }
              }
            }
          }

          if (lastModuleData != null && lastModuleData.connections != null)
          {
            ConnectionModuleError[] errors;

            AssignConnectionModuleInstanceToSpan(activeConnectionModules, completedConnectionModules, lastModuleData, linkedSpan, out errors);

            spansOfSinglepattern.AddConnectionModuleErrors(errors);
          }

          ConnectionModuleError[] errors2;
          FinishConnectionModuleInstances(activeConnectionModules, completedConnectionModules, linkedSpan, keKeys, out errors2);

          spansOfSinglepattern.AddConnectionModuleErrors(errors2);
        }
      }
    }
    /// <summary>
    /// Expects form spans ordered left to right, as FindInsideFormSpansOfRow adds them. Returns the
    /// right edge of the last form span ending before col, or int.MinValue when none does. Example:
    /// spans 0..39 and 50..99 with col 60 give 39.
    /// </summary>
    internal static int RightBorderOfFormSpanLeftOfCol(FormSpanRow formSpanRow, int col)
    {
      if (formSpanRow.Length == 0)
        return int.MinValue;

      int prevRigtBorder = int.MinValue;

      foreach (var formSpan in formSpanRow)
      {
        if (formSpan.RightColTimes2 < col)
          prevRigtBorder = formSpan.RightColTimes2;
        if (formSpan.LeftColTimes2 >= col)
          break;
      }

      return prevRigtBorder;
    }

    /// <summary>
    /// Returns the left edge of the first form span starting right of col, or int.MinValue when
    /// none does, so callers test for values &gt;= 0.
    /// </summary>
    internal static int LeftBorderOfFormSpanRightOfCol(FormSpanRow formSpanRow, int col)
    {
      if (formSpanRow.Length == 0)
        return int.MinValue;

      foreach (var formSpan in formSpanRow)
      {
        if (formSpan.LeftColTimes2 > col)
          return formSpan.LeftColTimes2;
      }

      return int.MinValue;
    }

    /// <summary>
    /// Stores the nearest form boundaries left and right of every linked span of a row; they are
    /// copied onto the original span only when the linked span covers it completely, so a split
    /// span keeps its own values.
    /// </summary>
    internal static void SetSeperationColumnesForLinkedSpans(SpansOfSinglePattern data, int rowNr)
    {
      var currentRow = data.LinkedColorRow(rowNr);

      var l = currentRow.Length;

      var currentFormRow = data.FormRow(rowNr);

      for (int i = 0; i < l; i++)
      {
        var linkedSpan = currentRow[i];
        linkedSpan.yarnAreaCalculationParameters.NextSeperationColLeftTimes2 = RightBorderOfFormSpanLeftOfCol(currentFormRow, linkedSpan.LeftColTimes2);
        linkedSpan.yarnAreaCalculationParameters.NextSeperationColRightTimes2 = LeftBorderOfFormSpanRightOfCol(currentFormRow, linkedSpan.RightColTimes2);

        if (linkedSpan.LeftColTimes2 == linkedSpan.originalSpan.LeftColTimes2 && linkedSpan.RightColTimes2 == linkedSpan.originalSpan.RightColTimes2)
        {
          linkedSpan.originalSpan.NextSeperationColLeftTimes2 = linkedSpan.yarnAreaCalculationParameters.NextSeperationColLeftTimes2;
          linkedSpan.originalSpan.NextSeperationColRightTimes2 = linkedSpan.yarnAreaCalculationParameters.NextSeperationColRightTimes2;
        }
      }
    }

    /// <summary>
    /// Finds or opens the module instance for the span and adds the span. An instance that reports
    /// CanBeFinished leaves the active list at once and is checked and stored. Errors from both
    /// steps are returned as an array of one or two, or null when there are none.
    /// </summary>
    internal static void AssignConnectionModuleInstanceToSpan(LinkedList<ConnectionModuleInstance> activeConnectionModules, LinkedList<ConnectionModuleInstance> completedConnectionModules, ConnectionModuleData md, LinkedYarnSegmentSpan span, out ConnectionModuleError[] errors)
    {
      ConnectionModuleError error1;
      var conInst = FindConnectionModuleInstance(activeConnectionModules, completedConnectionModules, md, span, out error1);

      conInst.AddSpan(span);

      ConnectionModuleError error2 = null;
      if (conInst.CanBeFinished)
      {
        activeConnectionModules.Remove(conInst);
        CheckAndStoreFinishedConnectionModuleInstance(completedConnectionModules, conInst, out error2);
      }

      if (error1 != null || error2 != null)
      {
        if (error1 != null)
        {
          if (error2 != null)
            errors = new ConnectionModuleError[] { error1, error2 };
          else
            errors = new ConnectionModuleError[] { error1 };
        }
        else
          errors = new ConnectionModuleError[] { error2 };
      }
      else
        errors = null;
    }

    /// <summary>
    /// The instance is kept only if CheckAndFinish succeeds; a failed instance is dropped and only
    /// its error remains.
    /// </summary>
    internal static bool CheckAndStoreFinishedConnectionModuleInstance(LinkedList<ConnectionModuleInstance> completedConnectionModules, ConnectionModuleInstance conMod, out ConnectionModuleError error)
    {
      var result = conMod.CheckAndFinish(out error);
      if (result)
      {
        completedConnectionModules.AddLast(conMod);
      }
      return result;
    }

    /// <summary>
    /// Closes the active instances that overlap the span, other than one whose last span is this
    /// span, when at least one column of the overlap holds a KE key other than Empty. keIsEmpty is
    /// true in exactly that case. The overlap in times-2 units is halved to front columns. Errors
    /// of closed instances are returned, or null when there are none.
    /// </summary>
    internal static void FinishConnectionModuleInstances(LinkedList<ConnectionModuleInstance> activeConnectionModules, LinkedList<ConnectionModuleInstance> completedConnectionModules, LinkedYarnSegmentSpan span, KeKey16[] keKeys, out ConnectionModuleError[] errors)
    {
      var overlappingMods = FindOverlappingConnectionModules(activeConnectionModules, span);

      if (overlappingMods == null)
      {
        errors = null;
        return;
      }

      var listOfErrors = new List<ConnectionModuleError>();

      foreach (var conInst in overlappingMods)
      {
        var lastSpanOfModInstance = conInst.LastSpan;
        if (lastSpanOfModInstance != span)
        {
          var overlappingStart = Math.Max(lastSpanOfModInstance.LeftColTimes2, span.LeftColTimes2);
          var overlappingEnd = Math.Min(lastSpanOfModInstance.RightColTimes2, span.RightColTimes2);
          bool keIsEmpty = false;

          for (int i = overlappingStart / 2; i <= overlappingEnd / 2; i++)
          {
            keIsEmpty |= keKeys[i].Key != Key16.Empty.Key;
          }

          if (keIsEmpty)
          {
            activeConnectionModules.Remove(conInst);

            ConnectionModuleError error;
            CheckAndStoreFinishedConnectionModuleInstance(completedConnectionModules, conInst, out error);

            if (error != null)
              listOfErrors.Add(error);
          }
        }
      }

      if (listOfErrors.Count > 0)
      {
        errors = listOfErrors.ToArray();
      }
      else
        errors = null;
    }

    /// <summary>
    /// Overlap is tested against each instance's last span in times-2 units; a null span matches
    /// every active instance. Returns null, not an empty array, when nothing matches.
    /// </summary>
    internal static ConnectionModuleInstance[] FindOverlappingConnectionModules(LinkedList<ConnectionModuleInstance> activeConnectionModules, LinkedYarnSegmentSpan span)
    {
      List<ConnectionModuleInstance> listOfResults = null;

      foreach (var conInst in activeConnectionModules)
      {
        if (span != null)
        {
          var lastSpanOfModInstance = conInst.LastSpan;

          int overlappingStart = Math.Max(span.LeftColTimes2, lastSpanOfModInstance.LeftColTimes2);
          int overlappingEnd = Math.Min(span.RightColTimes2, lastSpanOfModInstance.RightColTimes2);
          if (overlappingStart > overlappingEnd)
            continue;
        }
        if (listOfResults == null)
          listOfResults = new List<ConnectionModuleInstance>();

        listOfResults.Add(conInst);
      }

      if (listOfResults == null)
        return null;
      return listOfResults.ToArray();
    }

    /// <summary>
    /// Searches the active instances for one the span can continue. An instance whose last span
    /// does not overlap is skipped unless it has the same module key and the same anchor on both
    /// edges (column minus KE X offset, the module's origin column). A matching candidate is closed
    /// instead of reused when the span's module row does not increase, both anchors differ, or the
    /// module key differs. The first one that passes is returned; if none does, a new instance is
    /// appended. Only the error of the last instance closed here is returned.
    /// </summary>
    internal static ConnectionModuleInstance FindConnectionModuleInstance(LinkedList<ConnectionModuleInstance> activeConnectionModules, LinkedList<ConnectionModuleInstance> completedConnectionModules, ConnectionModuleData md, LinkedYarnSegmentSpan span, out ConnectionModuleError error)
    {
      error = null;
      ConnectionModuleInstance result = null;


      var node = activeConnectionModules.First;

      while (node != null)
      {
        // The next node is saved before the current one can be removed from the list.
        var nextNode = node;
        node = node.Next;

        var instToTest = nextNode.Value;
        var lastSpanOfModInstance = instToTest.LastSpan;

        int overlappingStart = Math.Max(span.LeftColTimes2, lastSpanOfModInstance.LeftColTimes2);
        int overlappingEnd = Math.Min(span.RightColTimes2, lastSpanOfModInstance.RightColTimes2);

        if (overlappingStart > overlappingEnd)
        {
          bool sameModuleAlone = false;
          if (span.connectionModuleParameters.moduleKey == lastSpanOfModInstance.connectionModuleParameters.moduleKey)
          {
            // Example: left edge 20 is column 10; with keOffSetLeft 2 the anchor is 8, and the
            // instance's last span must have anchor 8 too.
            if ((span.LeftColTimes2 / 2) - span.connectionModuleParameters.keOffSetLeft == (lastSpanOfModInstance.LeftColTimes2 / 2) - lastSpanOfModInstance.connectionModuleParameters.keOffSetLeft)
            {
              if ((span.RightColTimes2 / 2) - span.connectionModuleParameters.keOffSetRight == (lastSpanOfModInstance.RightColTimes2 / 2) - lastSpanOfModInstance.connectionModuleParameters.keOffSetRight)
              {
                sameModuleAlone = true;
              }
            }
          }

          if (!sameModuleAlone)
            continue;
        }

        bool modulesHaveDifferentRows = false;

        // Module rows must rise from row to row; a span in the same or a lower module row than the
        // last one starts a new instance.
        if (span.connectionModuleParameters.moduleRow <= lastSpanOfModInstance.connectionModuleParameters.moduleRow)
          modulesHaveDifferentRows = true;

        if (((span.LeftColTimes2 / 2) - span.connectionModuleParameters.keOffSetLeft) != (lastSpanOfModInstance.LeftColTimes2 / 2) - lastSpanOfModInstance.connectionModuleParameters.keOffSetLeft &&
          ((span.RightColTimes2 / 2) - span.connectionModuleParameters.keOffSetRight) != (lastSpanOfModInstance.RightColTimes2 / 2) - lastSpanOfModInstance.connectionModuleParameters.keOffSetRight)
          modulesHaveDifferentRows = true;

        if (instToTest.ModuleKey != span.connectionModuleParameters.moduleKey)
          modulesHaveDifferentRows = true;

        if (modulesHaveDifferentRows)
        {
          activeConnectionModules.Remove(nextNode);
          CheckAndStoreFinishedConnectionModuleInstance(completedConnectionModules, instToTest, out error);
        }
        else
        {
          result = instToTest;
          break;
        }
      }

      if (result == null)
      {
        result = new ConnectionModuleInstance(md);

        activeConnectionModules.AddLast(result);
      }

      return result;
    }

    /// <summary>
    /// Resets link state so CreateLinks can run again: border and group flags of every linked span
    /// are cleared, all per-color left and right links are removed, and per-color flags keep only
    /// the Q kinds and IsAbdeckfaden, which drops all covered-end flags.
    /// </summary>
    internal static void ClearAllLinksAndSomeFlags(SpansOfSinglePattern[] data)
    {
      for (int i = 0; i < data.Length; i++)
      {
        if (data[i] != null)
        {
          for (int j = 0; j < data[i].Length; j++)
          {
            foreach (var span in data[i].LinkedColorRow(j))
            {
              span.linkedSpanFlags &= ~(LinkedSpanFlags.canConnectToLeftBorder | LinkedSpanFlags.canConnectToRightBorder | LinkedSpanFlags.MakeBorderConnectionsExpensive | LinkedSpanFlags.ConnectionModuleGroupKnittingLeftFound | LinkedSpanFlags.ConnectionModuleGroupKnittingRightFound);
              foreach (var existingColorData in span.dataPerColor)
              {
                existingColorData.leftLinks.Clear();
                existingColorData.rightLinks.Clear();
                existingColorData.PerColorFlags &= ExpandedColorFlags.IsQ | ExpandedColorFlags.IsQw | ExpandedColorFlags.IsQt1 | ExpandedColorFlags.IsQt2 | ExpandedColorFlags.IsQt3 | ExpandedColorFlags.IsAbdeckfaden;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Decides for every linked span which pattern border it may knit in from or out to. Each row
    /// collects separation points (left edges with separationLeft, right edge + 1 with
    /// separationRight) with their part numbers. With no points, every colored span may use both
    /// borders. Otherwise, for a multipart pattern the points of the span's own part are used, for
    /// a single part the first and last collected point. A span lying wholly left of the lower
    /// bound may use the left border, wholly right of the upper bound the right border, and
    /// anything else both, marked expensive.
    /// </summary>
    internal static void SetBorderFlagsForLinkedSpans(SpansOfSinglePattern[] data)
    {
      for (int i = 0; i < data.Length; i++)
      {
        if (data[i] != null)
        {
          for (int j = 0; j < data[i].Length; j++)
          {
            var row = data[i].LinkedColorRow(j);

            var isMultipart = data[i].MaxPartNumber > 1;

            var partSeperationPoints = new List<int>();
            var partSeperationPointsPartNumbers = new List<int>();

            foreach (var span in row)
            {
              if ((span.linkedSpanFlags & LinkedSpanFlags.separationLeft) != 0)
              {
                partSeperationPoints.Add(span.LeftColTimes2);
                partSeperationPointsPartNumbers.Add(span.PartNumber);
              }
              if ((span.linkedSpanFlags & LinkedSpanFlags.separationRight) != 0)
              {
                partSeperationPoints.Add(span.RightColTimes2 + 1);
                partSeperationPointsPartNumbers.Add(span.PartNumber);
              }
            }

            var nmPartSeperationPoints = partSeperationPoints.Count;

            // Only this branch skips spans without a color; the other branches flag every span.
            if (nmPartSeperationPoints == 0)
            {
              foreach (var span in row)
              {
                if (span.Color != null)
                {
                  span.linkedSpanFlags |= LinkedSpanFlags.canConnectToLeftBorder;
                  span.linkedSpanFlags |= LinkedSpanFlags.canConnectToRightBorder;
                }
              }
            }
            else if (isMultipart)
            {
              foreach (var span in row)
              {
                int minPos = int.MaxValue;
                int maxPos = int.MinValue;

                for (int i2 = 0; i2 < partSeperationPoints.Count; i2++)
                {
                  if (partSeperationPointsPartNumbers[i2] == span.PartNumber)
                  {
                    minPos = Math.Min(partSeperationPoints[i2], minPos);
                    maxPos = Math.Max(partSeperationPoints[i2], maxPos);
                  }
                }

                if (minPos > maxPos)
                {
                  span.linkedSpanFlags |= LinkedSpanFlags.canConnectToLeftBorder;
                  span.linkedSpanFlags |= LinkedSpanFlags.canConnectToRightBorder;
                }
                else
                {
                  bool hasCompatibleBorders = false;

                  if (span.RightColTimes2 < minPos)
                  {
                    span.linkedSpanFlags |= LinkedSpanFlags.canConnectToLeftBorder;
                    hasCompatibleBorders = true;
                  }
                  if (span.LeftColTimes2 >= maxPos)
                  {
                    span.linkedSpanFlags |= LinkedSpanFlags.canConnectToRightBorder;
                    hasCompatibleBorders = true;
                  }
                  if (!hasCompatibleBorders)
                  {
                    span.linkedSpanFlags |= LinkedSpanFlags.canConnectToLeftBorder;
                    span.linkedSpanFlags |= LinkedSpanFlags.canConnectToRightBorder;
                    span.linkedSpanFlags |= LinkedSpanFlags.MakeBorderConnectionsExpensive;
                  }
                }
              }
            }
            else
            {
              // Example: points [40, 80]: span 0..39 gets the left border, span 80..99 the right,
              // span 42..78 both plus MakeBorderConnectionsExpensive.
              int minPos = partSeperationPoints[0];
              int maxPos = partSeperationPoints[nmPartSeperationPoints - 1];

              foreach (var span in row)
              {
                bool hasCompatibleBorders = false;

                if (span.RightColTimes2 < minPos)
                {
                  span.linkedSpanFlags |= LinkedSpanFlags.canConnectToLeftBorder;
                  hasCompatibleBorders = true;
                }
                if (span.LeftColTimes2 >= maxPos)
                {
                  span.linkedSpanFlags |= LinkedSpanFlags.canConnectToRightBorder;
                  hasCompatibleBorders = true;
                }
                if (!hasCompatibleBorders)
                {
                  span.linkedSpanFlags |= LinkedSpanFlags.canConnectToLeftBorder;
                  span.linkedSpanFlags |= LinkedSpanFlags.canConnectToRightBorder;
                  span.linkedSpanFlags |= LinkedSpanFlags.MakeBorderConnectionsExpensive;
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Finds, per row, chains of linked spans joined through connection-module links and stores
    /// them in ConnectedLinkedSpanRows, which is rebuilt from empty. Spans whose module direction
    /// is toTheLeft or unknown are followed from their right side in right-to-left order; spans
    /// with toTheRight or unknown from their left side in left-to-right order.
    /// </summary>
    internal static void FindGroupsOfConnectionModuleSpans(SpansOfSinglePattern[] data)
    {
      for (int k1 = 0; k1 < data.Length; k1++)
      {
        if (data[k1] != null)
        {
          data[k1].ConnectedLinkedSpanRows.Clear();

          for (int i = 0; i < data[k1].Length; i++)
          {
            var row = data[k1].LinkedColorRow(i);

            List<LinkedYarnSegmentSpan> conModuleSpansForGroundingTowardLeft = null;
            List<LinkedYarnSegmentSpan> conModuleSpansForGroundingTowardRight = null;

            foreach (var span in row)
            {
              if (span.Color != null)
              {
                if (span.connectionModuleParameters.cdFromModule == CarriageDirectionForExpand.toTheLeft)
                {
                  if (conModuleSpansForGroundingTowardLeft == null)
                    conModuleSpansForGroundingTowardLeft = new List<LinkedYarnSegmentSpan>();

                  conModuleSpansForGroundingTowardLeft.Add(span);
                }
                else if (span.connectionModuleParameters.cdFromModule == CarriageDirectionForExpand.toTheRight)
                {
                  if (conModuleSpansForGroundingTowardRight == null)
                    conModuleSpansForGroundingTowardRight = new List<LinkedYarnSegmentSpan>();

                  conModuleSpansForGroundingTowardRight.Add(span);
                }
                else
                {
                  if (conModuleSpansForGroundingTowardLeft == null)
                    conModuleSpansForGroundingTowardLeft = new List<LinkedYarnSegmentSpan>();

                  conModuleSpansForGroundingTowardLeft.Add(span);

                  if (conModuleSpansForGroundingTowardRight == null)
                    conModuleSpansForGroundingTowardRight = new List<LinkedYarnSegmentSpan>();

                  conModuleSpansForGroundingTowardRight.Add(span);
                }
              }
            }

            var seqsToWorkOn = data[k1].ConnectedLinkedSpanRows;

            if (conModuleSpansForGroundingTowardLeft != null)
            {
              conModuleSpansForGroundingTowardLeft.Reverse();
              FindGroupsOfConnectionModuleSpansAndRemoveDownwardOutgoingLinks(conModuleSpansForGroundingTowardLeft, ref seqsToWorkOn, true);
            }
            if (conModuleSpansForGroundingTowardRight != null)
            {
              FindGroupsOfConnectionModuleSpansAndRemoveDownwardOutgoingLinks(conModuleSpansForGroundingTowardRight, ref seqsToWorkOn, false);
            }
          }
        }
      }
    }

    /// <summary>
    /// For each span that can start a chain, follows the first left or right link from span to
    /// span, marking each visited span with a group-found flag for the current direction so no span
    /// enters two chains in one direction. The walk stops at a free knit-out side, at a side with
    /// other than one or two links, at a link that does not lead to a next span, or at an already
    /// marked span. Leaving-module links into a span without an instance in a row earlier than the
    /// start row have that side's links and exit-covered flag removed. Every span in a chain shares
    /// one set of module instances.
    /// </summary>
    internal static void FindGroupsOfConnectionModuleSpansAndRemoveDownwardOutgoingLinks(IEnumerable<LinkedYarnSegmentSpan> spans, ref List<List<LinkedYarnSegmentSpan>> spanRows, bool toTheLeft)
    {
      foreach (var orgSpan in spans)
      {
        if (orgSpan.Color != null)
        {
          var span = orgSpan;

          HashSet<ConnectionModuleInstance> conInstanceChain = null;
          List<LinkedYarnSegmentSpan> spanSeq = null;

          bool incommingDirectionIsToTheLeft = false;

          bool startHere = false;

          if (span.dataPerColor.Length > 0)
          {
            // A chain starts on the side opposite to its grounding direction: an uncovered left
            // entry for rightward grounding, an uncovered right entry for leftward, and the module
            // direction must not point the other way.
            if (!toTheLeft && span.linkedSpanFlags.CanKnitInOnLeftSide() && (span.dataPerColor[0].PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) == 0 && span.connectionModuleParameters.cdFromModule != CarriageDirectionForExpand.toTheLeft)
            {
              startHere = true;
            }
            else if (toTheLeft && span.linkedSpanFlags.CanKnitInOnRightSide() && (span.dataPerColor[0].PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) == 0 && span.connectionModuleParameters.cdFromModule != CarriageDirectionForExpand.toTheRight)
            {
              incommingDirectionIsToTheLeft = true;
              startHere = true;
            }
          }

          if (startHere)
          {
            bool linkAlreadyFound = false;

            // linkAlreadyFound checks the flag of the opposite direction; when it is set the chain
            // is still marked and given the instance set, but not added as a new group.
            if (incommingDirectionIsToTheLeft)
            {
              if ((span.linkedSpanFlags & LinkedSpanFlags.ConnectionModuleGroupKnittingRightFound) != 0)
              {
                linkAlreadyFound = true;
              }
            }
            else
            {
              if ((span.linkedSpanFlags & LinkedSpanFlags.ConnectionModuleGroupKnittingLeftFound) != 0)
              {
                linkAlreadyFound = true;
              }
            }

            int linkSpansTill = -1;
            while (true)
            {
              // The row of the start span, used to detect leaving links that go back to earlier
              // rows.
              if (linkSpansTill < 0)
                linkSpansTill = orgSpan.RowNumber;
              if (incommingDirectionIsToTheLeft)
              {
                if ((span.linkedSpanFlags & LinkedSpanFlags.ConnectionModuleGroupKnittingLeftFound) != 0)
                  break;
                span.linkedSpanFlags |= LinkedSpanFlags.ConnectionModuleGroupKnittingLeftFound;
              }
              else
              {
                if ((span.linkedSpanFlags & LinkedSpanFlags.ConnectionModuleGroupKnittingRightFound) != 0)
                  break;
                span.linkedSpanFlags |= LinkedSpanFlags.ConnectionModuleGroupKnittingRightFound;
              }
              if (spanSeq == null)
                spanSeq = new List<LinkedYarnSegmentSpan>();
              spanSeq.Add(span);

              if (span.connectionModuleParameters.conInstance != null)
              {
                if (conInstanceChain == null)
                  conInstanceChain = new HashSet<ConnectionModuleInstance>();
                conInstanceChain.Add(span.connectionModuleParameters.conInstance);
              }

              LinkedYarnSegmentSpan nextSpan;
              bool nextDirectionIsToTheLeft;

              var dataFromIndex = span.GetDataForIndex(0);
              if (incommingDirectionIsToTheLeft)
              {
                if (span.linkedSpanFlags.CanKnitOutOnLeftSide() && (dataFromIndex.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) == 0)
                {
                  break;
                }
                else if (dataFromIndex.leftLinks.Count != 1 && dataFromIndex.leftLinks.Count != 2)
                {
                  break;
                }

                var link = dataFromIndex.leftLinks[0];

                if (!link.typ.NextLeft() && !link.typ.NextRight())
                {
                  break;
                }

                nextSpan = link.next;
                nextDirectionIsToTheLeft = link.typ.NextRight();

                if (nextSpan != null && (link.typ == SpanLinkType.connectNextLeftLeavingConnectionModule || link.typ == SpanLinkType.connectNextRightLeavingConnectionModule) && nextSpan.connectionModuleParameters.conInstance == null && nextSpan.RowNumber < linkSpansTill)
                {
                  foreach (var s in span.dataPerColor)
                  {
                    s.leftLinks.Clear();
                    s.PerColorFlags &= ~ExpandedColorFlags.leftExitIsCovered;
                  }
                }
              }
              else
              {
                if (span.linkedSpanFlags.CanKnitOutOnRightSide() && (dataFromIndex.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) == 0)
                {
                  break;
                }
                else if (dataFromIndex.rightLinks.Count != 1 && dataFromIndex.rightLinks.Count != 2)
                {
                  // in this case we have a path without junctions.
                  break;
                }

                var link = dataFromIndex.rightLinks[0];

                if (!link.typ.NextLeft() && !link.typ.NextRight())
                {
                  break;
                }

                nextSpan = link.next;
                nextDirectionIsToTheLeft = link.typ.NextRight();

                if (nextSpan != null)
                {
                  if (link.typ == SpanLinkType.connectNextLeftLeavingConnectionModule || link.typ == SpanLinkType.connectNextRightLeavingConnectionModule)
                  {
                    if (nextSpan.connectionModuleParameters.conInstance == null && nextSpan.RowNumber < linkSpansTill)
                    {
                      foreach (var s in span.dataPerColor)
                      {
                        s.rightLinks.Clear();
                        s.PerColorFlags &= ~ExpandedColorFlags.rightExitIsCovered;
                      }
                    }
                  }
                }
              }

              span = nextSpan;
              incommingDirectionIsToTheLeft = nextDirectionIsToTheLeft;
            }

            if (spanSeq != null)
            {
              if (!linkAlreadyFound)
                spanRows.Add(spanSeq);

              foreach (var s in spanSeq)
              {
                s.connectionModuleParameters.conInstanceChain = conInstanceChain;
              }
            }
          }
        }
      }

    }

    /// <summary>
    /// Connects same-colored linked spans inside each row of every single pattern.
    /// errorReportedForColor is recreated per single pattern, so each color is reported at most
    /// once per pattern. Part-split errors are merged by color index across all patterns and sent
    /// as one message per color holding every rectangle.
    /// </summary>
    internal static void ConnectSpansInsideRow(SpansOfOrder s, List<EvidenceMessage> messages)
    {
      var originalRows = s.SpansOfSinglePattern;

      Dictionary<int, InvalidPartSplitOfColor> partSplitsPositions = new Dictionary<int, InvalidPartSplitOfColor>();

      for (int i = 0; i < originalRows.Length; i++)
      {
        bool[] errorReportedForColor = new bool[256 * 256];
        if (originalRows[i] != null)
        {
          {
            for (int j = 0; j < originalRows[i].Length; j++)
            {
              // FirstColorData yields the first per-color entry of each color in the row; the
              // others are reached through nextOfSameColorInSameRow.
              LinkedYarnSegmentSpan.PerColorData[] firstDataOfColor = originalRows[i].LinkedColorRow(j).FirstColorData.ToArray();

              ConnectPerColorDataInsideRow(s.Order.RecolorSlimState, s.Order.OrderedSinglePatterns[i].RowIndexsInRecolorSlimState, originalRows[i], firstDataOfColor, messages, errorReportedForColor, out List<InvalidPartSplitOfColor> invalidSplitsPartsOfColors);

              if (invalidSplitsPartsOfColors != null)
                foreach (InvalidPartSplitOfColor errorPart in invalidSplitsPartsOfColors)
                {
                  if (partSplitsPositions.ContainsKey(errorPart.color.ColorIndex) == false)
                    partSplitsPositions.Add(errorPart.color.ColorIndex, errorPart);
                  else
                    partSplitsPositions[errorPart.color.ColorIndex].rects.AddRange(errorPart.rects);
                }
            }
          }
        }
      }

      foreach (var pair in partSplitsPositions)
      {
        var msg = new YCA_SameYarnCarrierUsedInDifferentPartsMessage(TranslationManager.GetTextByGID(pair.Value.color.Description), null);
        pair.Value.rects.ForEach(msg.Data.BackReferenceRectangles.Rectangles.Add);
        messages.Add(msg);
      }
    }
    private class InvalidPartSplitOfColor
    {
      public ColorEntry color;
      public List<BackReferenceRectangle> rects;

      public InvalidPartSplitOfColor(ColorEntry color)
      {
        this.color = color;
        this.rects = new List<BackReferenceRectangle>(); ;
      }
    }

    /// <summary>
    /// Walks each color's chain of entries along the row and treats every neighbouring pair. For
    /// colors flagged IsConnectInsiderow, a pair in the same region but different parts records a
    /// split error; otherwise a rightward link is added when both ends are free and neither span
    /// goes to the left, and a leftward link likewise when neither goes to the right, with messages
    /// for differing directions and, for technic colors, for form separations in the gap. Other
    /// colors are linked only when the spans touch and no separation lies between them.
    /// </summary>
    private static void ConnectPerColorDataInsideRow(IStateDataBase recolorStateData, int[] rowIndexsInRecolorSlimState, SpansOfSinglePattern sp, LinkedYarnSegmentSpan.PerColorData[] firstDataOfColor, List<EvidenceMessage> messages, bool[] errorReportedForColor, out List<InvalidPartSplitOfColor> invalidPartSplitsOfColor)
    {
      invalidPartSplitsOfColor = null;
      foreach (var data in firstDataOfColor)
      {
        if (data.LinkedParentSpan != null && data.LinkedParentSpan.Color != null)
        {
          for (var cd = data; cd.nextOfSameColorInSameRow != null; cd = cd.nextOfSameColorInSameRow)
          {
            var nextCd = cd.nextOfSameColorInSameRow;

            var span = cd.LinkedParentSpan;
            var nextSpan = nextCd.LinkedParentSpan;

            if (span.RegionIndex == nextSpan.RegionIndex && span.PartNumber != nextSpan.PartNumber)
            {
              if (cd.ExpandedColor.Color.IsConnectInsiderow)
              {
                // Yarn/carrier is split accross parts
                if (invalidPartSplitsOfColor == null)
                  invalidPartSplitsOfColor = new List<InvalidPartSplitOfColor>();

                var errorPart = new InvalidPartSplitOfColor(cd.ExpandedColor.Color);
                var predecessorSpanY = span.RowNumber;

                // Message rectangles use recolor-state row numbers and halve times-2 columns to
                // needle columns.
                var predecessorRowNumber = rowIndexsInRecolorSlimState[predecessorSpanY];
                errorPart.rects.Add(BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)span.LeftColTimes2 / 2, (uint)predecessorRowNumber, (uint)(span.RightColTimes2 / 2), (uint)predecessorRowNumber));
                errorPart.rects.Add(BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)nextSpan.LeftColTimes2 / 2, (uint)predecessorRowNumber, (uint)(nextSpan.RightColTimes2 / 2), (uint)predecessorRowNumber));

                invalidPartSplitsOfColor.Add(errorPart);
              }
            }
            else
            {
              if (cd.ExpandedColor.Color.IsConnectInsiderow)
              {
                if ((nextCd.PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) == 0 && (cd.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) == 0)
                {
                  // Spans whose directions differ (for example toTheRight and unknown) produce a
                  // message, but the link is still made.
                  if (span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft && nextSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft)
                  {
                    if (span.CombinedCarriageDirection != nextSpan.CombinedCarriageDirection)
                    {
                      var predecessorSpanY = span.RowNumber;
                      var predecessorRowNumber = rowIndexsInRecolorSlimState[predecessorSpanY];

                      var rectangles = new List<BackReferenceRectangle>
                          {
                            BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)span.LeftColTimes2 / 2, (uint)predecessorRowNumber, (uint)(span.RightColTimes2 / 2), (uint)predecessorRowNumber),
                            BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)nextSpan.LeftColTimes2 / 2, (uint)predecessorRowNumber, (uint)(nextSpan.RightColTimes2 / 2), (uint)predecessorRowNumber)
                          };

                      // Send error message
                      var color = span.Color.ColorIndexWithoutSubcolor;
                      if (!errorReportedForColor[color])
                      {
                        var message = new YCA_ConflictingCarriageDirectionInsideRowMessage(TranslationManager.GetTextByGID(span.Color.Description), null);

                        rectangles.ForEach(message.Data.BackReferenceRectangles.Rectangles.Add);
                        messages.Add(message);

                        errorReportedForColor[color] = true;
                      }

                    }

                    // Connect spans (color)
                    cd.PerColorFlags |= ExpandedColorFlags.rightExitIsCovered;
                    nextCd.PerColorFlags |= ExpandedColorFlags.leftEntryIsCovered;

                    var connection = new SpanLink(nextSpan, SpanLinkType.connectNextLeftNormal, 1);

                    cd.rightLinks.Add(connection);

                    if (messages != null)
                    {
                      if (cd.ExpandedColor.Color.IsTechnic)
                      {
                        // Search for form seperations in predecessor
                        int leftEnd = span.RightColTimes2 + 1;
                        var rightEnd = nextSpan.LeftColTimes2 - 1;

                        var predecessorSpanY = span.RowNumber;

                        var predecessorForm = sp.FormRow(predecessorSpanY).ToArray();

                        // Checks each gap between neighbouring form spans of the row against the
                        // gap between the two color spans. Example: form spans 0..39 and 50..99
                        // with spans ending at 30 and starting at 60 give leftEnd 31, rightEnd 59,
                        // form gap 40..49, so a rectangle over columns 20..24 is reported.
                        for (int i = 0; i < (predecessorForm.Length - 1); i++)
                        {
                          var leftBound = predecessorForm[i].RightColTimes2 + 1;
                          var rightBound = Math.Min(predecessorForm[i + 1].LeftColTimes2 - 1, rightEnd);
                          var formSeperationStart = Math.Max(leftBound, leftEnd);

                          if (formSeperationStart <= rightBound)
                          {
                            var predecessorRowNumber = rowIndexsInRecolorSlimState[predecessorSpanY];

                            var rectangle = BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)formSeperationStart / 2, (uint)predecessorRowNumber, (uint)rightBound / 2, (uint)predecessorRowNumber);

                            // Send error message
                            var color = cd.ExpandedColor.Color.ColorIndexWithoutSubcolor;
                            if (!errorReportedForColor[color])
                            {
                              var color_name = TranslationManager.GetTextByGID(cd.ExpandedColor.Color.Description);
                              // An empty translation falls back to the color's own name.
                              if (color_name == "")
                                color_name = span.Color.Name;

                              var message = new YCA_ConflictingCarriageDirectionInsideRowMessage(color_name, null);
                              message.Data.BackReferenceRectangles.Rectangles.Add(rectangle);
                              messages.Add(message);

                              errorReportedForColor[color] = true;
                            }
                          }
                        }
                      }
                    }

                  }
                }


                if ((cd.PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) == 0)
                {
                  if ((nextCd.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) == 0)
                  {
                    if (span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && nextSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight)
                    {
                      if (span.CombinedCarriageDirection != nextSpan.CombinedCarriageDirection)
                      {
                        var predecessorSpanY = span.RowNumber;
                        var predecessorRowNumber = rowIndexsInRecolorSlimState[predecessorSpanY];

                        var rectangles = new List<BackReferenceRectangle>
                        {
                          BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)span.LeftColTimes2 / 2, (uint)predecessorRowNumber, (uint)(span.RightColTimes2 / 2), (uint)predecessorRowNumber),
                          BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)nextSpan.LeftColTimes2 / 2, (uint)predecessorRowNumber, (uint)(nextSpan.RightColTimes2 / 2), (uint)predecessorRowNumber)
                        };

                        var color = span.Color.ColorIndexWithoutSubcolor;
                        if (!errorReportedForColor[color])
                        {
                          var span_color_name = TranslationManager.GetTextByGID(span.Color.Description);
                          if (span_color_name == "")
                            span_color_name = span.Color.Name;

                          var message = new YCA_TechnicOrMagazineOrYCColorUsedUnconnectedInsideRowMessage(span_color_name, null);

                          rectangles.ForEach(message.Data.BackReferenceRectangles.Rectangles.Add);
                          messages.Add(message);

                          errorReportedForColor[color] = true;
                        }
                      }

                      // Connect spans (color)
                      cd.PerColorFlags |= ExpandedColorFlags.rightEntryIsCovered;
                      nextCd.PerColorFlags |= ExpandedColorFlags.leftExitIsCovered;

                      var connection = new SpanLink(span, SpanLinkType.connectNextRightNormal, 1);

                      nextCd.leftLinks.Add(connection);

                      if (messages != null)
                      {
                        if (cd.ExpandedColor.Color.IsTechnic)
                        {
                          // Search for form seperations in predecessor
                          int leftEnd = span.RightColTimes2 + 1;
                          var rightEnd = nextSpan.LeftColTimes2 - 1;

                          var predecessorSpanY = span.RowNumber;

                          var predecessorForm = sp.FormRow(predecessorSpanY).ToArray();

                          for (int i = 0; i < (predecessorForm.Length - 1); i++)
                          {
                            var leftBound = predecessorForm[i].RightColTimes2 + 1;
                            var rightBound = Math.Min(predecessorForm[i + 1].LeftColTimes2 - 1, rightEnd);
                            var formSeperationStart = Math.Max(leftBound, leftEnd);

                            if (formSeperationStart <= rightBound)
                            {
                              var predecessorRowNumber = rowIndexsInRecolorSlimState[predecessorSpanY];

                              var rectangle = BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)formSeperationStart / 2, (uint)predecessorRowNumber, (uint)rightBound / 2, (uint)predecessorRowNumber);

                              // Send error message
                              var color = cd.ExpandedColor.Color.ColorIndexWithoutSubcolor;
                              if (!errorReportedForColor[color])
                              {
                                var message = new YCA_ConflictingCarriageDirectionInsideRowMessage(TranslationManager.GetTextByGID(cd.ExpandedColor.Color.Description), null);
                                message.Data.BackReferenceRectangles.Rectangles.Add(rectangle);
                                messages.Add(message);

                                errorReportedForColor[color] = true;
                              }
                            }
                          }
                        }
                      }
                    }
                  }
                }
              }
              else
              {
                // Colors without IsConnectInsiderow are linked only when the next span starts
                // right after this one.
                if (nextSpan.LeftColTimes2 == span.RightColTimes2 + 1)
                {
                  // old code for connect only normal colors
                  if ((span.linkedSpanFlags & LinkedSpanFlags.separationRight) == 0)
                  {
                    if ((nextSpan.linkedSpanFlags & LinkedSpanFlags.separationLeft) == 0)
                    {
                      if ((nextCd.PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) == 0 && (cd.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) == 0 && span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft && nextSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft)
                      {
                        cd.PerColorFlags |= ExpandedColorFlags.rightExitIsCovered;
                        nextCd.PerColorFlags |= ExpandedColorFlags.leftEntryIsCovered;

                        var connection = new SpanLink(nextSpan, SpanLinkType.connectNextLeftNormal, 1);
                        cd.rightLinks.Add(connection);
                      }
                      if ((cd.PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) == 0)
                      {
                        if ((nextCd.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) == 0)
                        {
                          if (span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && nextSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight)
                          {
                            cd.PerColorFlags |= ExpandedColorFlags.rightEntryIsCovered;
                            nextCd.PerColorFlags |= ExpandedColorFlags.leftExitIsCovered;

                            var connection = new SpanLink(span, SpanLinkType.connectNextRightNormal, 1);
                            nextCd.leftLinks.Add(connection);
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
      }
    }

    /// <summary>
    /// Adds border knit-in and knit-out links to every colored linked span whose ends are still
    /// uncovered after the span links. Left entries and right exits are used unless the span runs
    /// to the left; right entries and left exits unless it runs to the right. For each such end, a
    /// link is added toward each border the span may use, unless the JacWorkFlow flags set during
    /// between-row linking forbid that side. Knit-in links point at the span itself and knit-out
    /// links have no target; both use lineage 0.
    /// </summary>
    private static void CreateKnitInAndOutLinks(SpansOfSinglePattern[] data)
    {
      for (int i = 0; i < data.Length; i++)
      {
        if (data[i] != null)
        {
          for (int j = 0; j < data[i].Length; j++)
          {
            foreach (var span in data[i].LinkedColorRow(j))
            {
              if (span.Color != null)
              {
                bool knitOutForcedLeft = (span.originalSpan.Flags & YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToLeft) != 0;
                bool knitOutForcedRight = (span.originalSpan.Flags & YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToRight) != 0;

                bool knitInForcedLeft = (span.originalSpan.Flags & YarnSegmentSpan.SpanFlags.NoKnitinForJacWorkFlowRowsFromLeft) != 0;
                bool knitInForcedRight = (span.originalSpan.Flags & YarnSegmentSpan.SpanFlags.NoKnitinForJacWorkFlowRowsFromRight) != 0;
                if (span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft)
                {
                  if (span.linkedSpanFlags.CanConnectToLeftBorder())
                  {
                    // left entry
                    foreach (var data2 in span.dataPerColor)
                    {
                      if ((data2.PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) == 0)
                      {
                        if (!knitInForcedLeft)
                        {
                          var knitIn = new SpanLink(span, SpanLinkType.knitInFromTheLeft, 0);
                          data2.leftLinks.Add(knitIn);
                        }
                      }
                    }
                  }
                  if (span.linkedSpanFlags.CanConnectToRightBorder())
                  {
                    foreach (var data2 in span.dataPerColor)
                    {
                      if ((data2.PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) == 0)
                      {
                        if (!knitInForcedRight)
                        {
                          var knitIn = new SpanLink(span, SpanLinkType.knitInFromTheRight, 0);
                          data2.leftLinks.Add(knitIn);
                        }
                      }
                    }
                  }
                }
                if (span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight)
                {
                  // right entry
                  if (span.linkedSpanFlags.CanConnectToLeftBorder())
                  {
                    foreach (var data2 in span.dataPerColor)
                    {
                      if ((data2.PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) == 0)
                      {
                        if (!knitInForcedLeft)
                        {
                          var knitIn = new SpanLink(span, SpanLinkType.knitInFromTheLeft, 0);
                          data2.rightLinks.Add(knitIn);
                        }
                      }
                    }
                  }
                  if (span.linkedSpanFlags.CanConnectToRightBorder())
                  {
                    foreach (var data2 in span.dataPerColor)
                    {
                      if ((data2.PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) == 0)
                      {
                        if (!knitInForcedRight)
                        {
                          var knitIn = new SpanLink(span, SpanLinkType.knitInFromTheRight, 0);
                          data2.rightLinks.Add(knitIn);
                        }
                      }
                    }
                  }
                }
                if (span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight)
                {
                  // left exit
                  if (span.linkedSpanFlags.CanConnectToLeftBorder())
                  {
                    foreach (var data2 in span.dataPerColor)
                    {
                      if ((data2.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) == 0)
                      {
                        if (!knitOutForcedLeft)
                        {
                          var knitOut = new SpanLink(null, SpanLinkType.knitOutToTheLeft, 0);
                          data2.leftLinks.Add(knitOut);
                        }
                      }
                    }
                  }
                  if (span.linkedSpanFlags.CanConnectToRightBorder())
                  {
                    foreach (var data2 in span.dataPerColor)
                    {
                      if ((data2.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) == 0)
                      {
                        if (!knitOutForcedRight)
                        {
                          var knitOut = new SpanLink(null, SpanLinkType.knitOutToTheRight, 0);
                          data2.leftLinks.Add(knitOut);
                        }
                      }
                    }
                  }
                }
                if (span.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft)
                {
                  // right exit
                  if (span.linkedSpanFlags.CanConnectToLeftBorder())
                  {
                    foreach (var data2 in span.dataPerColor)
                    {
                      if ((data2.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) == 0)
                      {
                        if (!knitOutForcedLeft)
                        {
                          var knitOut = new SpanLink(null, SpanLinkType.knitOutToTheLeft, 0);
                          data2.rightLinks.Add(knitOut);
                        }
                      }
                    }
                  }
                  if (span.linkedSpanFlags.CanConnectToRightBorder())
                  {
                    foreach (var data2 in span.dataPerColor)
                    {
                      if ((data2.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) == 0)
                      {
                        if (!knitOutForcedRight)
                        {
                          var knitOut = new SpanLink(null, SpanLinkType.knitOutToTheRight, 0);
                          data2.rightLinks.Add(knitOut);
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
    }

    /// <summary>
    /// Links linked spans of the same color across rows, over all single patterns in order.
    /// allColors keeps, per color without subcolor, the spans below that may still be continued and
    /// spans pattern boundaries; seenColors lists colors already met in the current pattern. For
    /// each row the entries are grouped by color; a new color only starts its history. Otherwise
    /// phase one links one-to-one overlapping pairs of new spans and level-0 spans below, and phase
    /// two links every new span with a free entry to each suitable span in the history. New spans
    /// with an exit still relevant are then added to the history.
    /// </summary>
    internal static void ConnectLinkedSpansBetweenRows(SpansOfSinglePattern[] data)
    {
      var allColors = new Dictionary<int, LinkedSpansBelow>();
      var seenColors = new HashSet<int>();

      for (int spIndex = 0; spIndex < data.Length; spIndex++)
      {
        seenColors.Clear();
        if (data[spIndex] != null)
        {
          for (int index = 0; index < data[spIndex].Length; index++)
          {
            var linkedRow = data[spIndex].LinkedColorRow(index);
            var colorToAllColorDataMapping = new Dictionary<int, List<LinkedYarnSegmentSpan.PerColorData>>();

            // Collect all linkedSpansForSpanRow and their data
            foreach (var linkSpan in linkedRow)
            {
              if (linkSpan.Color != null)
              {
                foreach (var data2 in linkSpan.dataPerColor)
                {
                  int colorIndexWithoutSubcolor = data2.ExpandedColor.Color.ColorIndexWithoutSubcolor;

                  if (colorToAllColorDataMapping.ContainsKey(colorIndexWithoutSubcolor) == false)
                    colorToAllColorDataMapping[colorIndexWithoutSubcolor] = new List<LinkedYarnSegmentSpan.PerColorData>();

                  colorToAllColorDataMapping[colorIndexWithoutSubcolor].Add(data2);
                }
              }
            }

            foreach (var pair in colorToAllColorDataMapping)
            {
              LinkedSpansBelow existingSpansBelowForColor;

              if (!allColors.ContainsKey(pair.Key))
              {
                // Yarn carrier and magazine colors pass 0 for both limits of LinkedSpansBelow,
                // other colors 3 and 10.
                int numberOfSpansBelowWithoutConnection = 3;
                int numberOfSpansBelowWithoutBendConnection = 10;

                if (new Key16((ushort)pair.Key).GetTableColorType() == TableColorTypes.YarnCarrierColor || new Key16((ushort)pair.Key).GetTableColorType() == TableColorTypes.MagazinColor)
                {
                  numberOfSpansBelowWithoutConnection = 0;
                  numberOfSpansBelowWithoutBendConnection = 0;
                }
                existingSpansBelowForColor = new LinkedSpansBelow(numberOfSpansBelowWithoutConnection, numberOfSpansBelowWithoutBendConnection);
                existingSpansBelowForColor.Add(pair.Value);
                allColors.Add(pair.Key, existingSpansBelowForColor);
              }
              else
              {
                // Update data sets
                existingSpansBelowForColor = allColors[pair.Key];
                List<LinkedYarnSegmentSpan.PerColorData> newPositionsInSpansBelow = new List<LinkedYarnSegmentSpan.PerColorData>();
                List<LinkedYarnSegmentSpan.PerColorData> oldSpans = new List<LinkedYarnSegmentSpan.PerColorData>(existingSpansBelowForColor.Level0Spans);
                List<LinkedYarnSegmentSpan.PerColorData> potentiallyNewSpans = pair.Value;

                var potentiallyNewSpansCount = potentiallyNewSpans.Count;
                var oldSpansCount = oldSpans.Count;

                // Despite the names, numberOfNewSpansForOldSpans is indexed by new span and counts
                // overlapping old spans, numberOfOldSpansForNewSpans is indexed by old span and
                // counts overlapping new spans, and positionOfOldSpanForNewSpan keeps the last
                // overlapping old span. A pair is one-to-one when both counts are 1.
                int[] numberOfNewSpansForOldSpans = new int[potentiallyNewSpansCount];
                int[] numberOfOldSpansForNewSpans = new int[oldSpansCount];
                int[] positionOfOldSpanForNewSpan = new int[potentiallyNewSpansCount];

                for (int pNewIndex = 0; pNewIndex < pair.Value.Count; pNewIndex++)
                {
                  var pNew = pair.Value[pNewIndex];
                  for (int oldIndex = 0; oldIndex < oldSpansCount; oldIndex++)
                  {
                    var old = oldSpans[oldIndex];

                    if (pNew.LinkedParentSpan.Overlapps(old.LinkedParentSpan))
                    {
                      numberOfNewSpansForOldSpans[pNewIndex]++;
                      numberOfOldSpansForNewSpans[oldIndex]++;
                      positionOfOldSpanForNewSpan[pNewIndex] = oldIndex;
                    }
                  }
                }

                for (int pNewIndex = 0; pNewIndex < pair.Value.Count; pNewIndex++)
                {
                  var pNew = potentiallyNewSpans[pNewIndex];
                  var newParentSpan = potentiallyNewSpans[pNewIndex].LinkedParentSpan;

                  if (numberOfNewSpansForOldSpans[pNewIndex] == 1)
                  {
                    int pOldIndex = positionOfOldSpanForNewSpan[pNewIndex];
                    if (numberOfOldSpansForNewSpans[pOldIndex] == 1)
                    {
                      var pOld = oldSpans[pOldIndex];
                      var oldSpan = oldSpans[pOldIndex].LinkedParentSpan;

                      // Fits1 holds when one span lies inside the other; Fits2 allows one column
                      // (2 times-2 units) of slack. Example: old 10..29 and new 12..31 fail Fits1,
                      // but Fits2 holds because 12 >= 8 and 31 <= 31.
                      var newBothBorderIndexFits = (newParentSpan.LeftColTimes2 >= oldSpan.LeftColTimes2 && !(newParentSpan.RightColTimes2 > oldSpan.RightColTimes2));
                      var newDirectBorderIndexFits = (newParentSpan.LeftColTimes2 <= oldSpan.LeftColTimes2 && !(newParentSpan.RightColTimes2 < oldSpan.RightColTimes2));
                      var newBorderIndexFits1 = newBothBorderIndexFits || newDirectBorderIndexFits;

                      var newBorderIndex2Fits = (newParentSpan.LeftColTimes2 >= oldSpan.LeftColTimes2 - 2 && !(newParentSpan.RightColTimes2 > oldSpan.RightColTimes2 + 2));
                      var newBorderIndexDirect2Fits = (newParentSpan.LeftColTimes2 <= oldSpan.LeftColTimes2 + 2 && !(newParentSpan.RightColTimes2 < oldSpan.RightColTimes2 - 2));
                      var newBorderIndexFits2 = newBorderIndex2Fits || newBorderIndexDirect2Fits;

                      // hasDifferentModules serves as the permission to connect: it is cleared
                      // when the spans share a module instance chain, their colors cannot be
                      // connected, they are more than two rows apart, their parts differ, or their
                      // recolor rows are more than 50 apart.
                      bool hasDifferentModules = true;

                      if (newParentSpan.connectionModuleParameters.conInstanceChain != null && oldSpan.connectionModuleParameters.conInstanceChain != null)
                      {
                        if (newParentSpan.connectionModuleParameters.conInstanceChain.Overlaps(oldSpan.connectionModuleParameters.conInstanceChain))
                        {
                          hasDifferentModules = false;
                        }
                      }

                      var newColorHasJacYcFlag = newParentSpan.originalSpan.Flags & (YarnSegmentSpan.SpanFlags.JacWorkFlowYc1 | YarnSegmentSpan.SpanFlags.JacWorkFlowYc2 | YarnSegmentSpan.SpanFlags.JacWorkFlowYc3);
                      var oldColorHasJacYcFlag = oldSpan.originalSpan.Flags & (YarnSegmentSpan.SpanFlags.JacWorkFlowYc1 | YarnSegmentSpan.SpanFlags.JacWorkFlowYc2 | YarnSegmentSpan.SpanFlags.JacWorkFlowYc3);

                      bool searchRegion = false;
                      bool goAcrossRegion = newColorHasJacYcFlag != 0 && newColorHasJacYcFlag == oldColorHasJacYcFlag;

                      // Two spans with different JacWorkFlow carrier flags in the same region are
                      // never linked; the new span's knit-in and the old span's knit-out are
                      // suppressed on the side given by each span's direction. Equal flags in the
                      // same region set searchRegion, which marks the old span's used exit as
                      // having no knit-out.
                      if (newColorHasJacYcFlag != 0 && oldColorHasJacYcFlag != 0)
                      {
                        if (newColorHasJacYcFlag != oldColorHasJacYcFlag)
                        {
                          if (newParentSpan.RegionIndex == oldSpan.RegionIndex)
                          {
                            hasDifferentModules = false;

                            if (newParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                            {
                              newParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitinForJacWorkFlowRowsFromRight;
                            }
                            else if (newParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
                            {
                              newParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitinForJacWorkFlowRowsFromLeft;
                            }

                            if (oldSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                            {
                              oldSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToLeft;
                            }
                            else if (oldSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
                            {
                              oldSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToRight;
                            }
                          }
                        }
                        else
                        {
                          if (goAcrossRegion)
                            if (newParentSpan.RegionIndex == oldSpan.RegionIndex)
                              searchRegion = true;
                        }
                      }
                      hasDifferentModules &= ColorEntry.ExpandedColor.CanBeConnected(pNew.ExpandedColor, pOld.ExpandedColor);
                      hasDifferentModules &= newParentSpan.RowNumber - oldSpan.RowNumber <= 2;
                      hasDifferentModules &= newParentSpan.PartNumber == oldSpan.PartNumber;

                      if (hasDifferentModules && Math.Abs(newParentSpan.RecolorRowIndex - oldSpan.RecolorRowIndex) > 50)
                      {
                        hasDifferentModules = false;
                      }

                      bool foundConnection = newBorderIndexFits1 & hasDifferentModules;

                      if (!foundConnection)
                      {
                        if (hasDifferentModules && newBorderIndexFits2)
                          foundConnection = true;
                      }

                      var x = newParentSpan;
                      var colorHelper = pNew;

                      // A link needs a free entry on the new span and a free exit on the old one
                      // for every direction the span may run.
                      if (x.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && (colorHelper.PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) != 0)
                      {
                        foundConnection = false;
                      }
                      if (x.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft && (colorHelper.PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) != 0)
                      {
                        foundConnection = false;
                      }

                      x = oldSpan;
                      colorHelper = pOld;

                      if (x.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && (colorHelper.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) != 0)
                      {
                        foundConnection = false;
                      }
                      if (x.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft && (colorHelper.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) != 0)
                      {
                        foundConnection = false;
                      }

                      // Spans running the same way are not linked, and a span with a fixed
                      // direction is not linked to one with an unknown direction.
                      if (newParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft && oldSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft ||
                        newParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight && oldSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                      {
                        foundConnection = false;
                      }

                      if (newParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft ||
                        newParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                      {
                        if (oldSpan.CombinedCarriageDirection == CarriageDirectionForExpand.unknown)
                          foundConnection = false;
                      }

                      if (oldSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft ||
                        oldSpan.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                      {
                        if (newParentSpan.CombinedCarriageDirection == CarriageDirectionForExpand.unknown)
                          foundConnection = false;
                      }

                      // A span with a JacWorkFlow carrier and one without are never linked within
                      // one region.
                      if (((newColorHasJacYcFlag == 0) && (oldColorHasJacYcFlag != 0)) || ((newColorHasJacYcFlag != 0) && (oldColorHasJacYcFlag == 0)))
                      {
                        if (newParentSpan.RegionIndex == oldSpan.RegionIndex)
                          foundConnection = false;
                      }

                      if (oldSpan.Color.IsMultiSystem || newParentSpan.Color.IsMultiSystem)
                      {
                        foundConnection = false;
                      }

                      // Phase one links only colors already seen in the current pattern, so the
                      // first row of a color in a new pattern does not join spans of the previous
                      // pattern here.
                      if (foundConnection && !seenColors.Contains(colorHelper.ExpandedColor.Color.ColorIndexWithoutSubcolor))
                      {
                        foundConnection = false;
                      }

                      if (oldSpan.RegionIndex == newParentSpan.RegionIndex && oldSpan.PartNumber != newParentSpan.PartNumber)
                      {
                        foundConnection = false;
                      }

                      if (foundConnection)
                      {
                        // fromLeft and fromRight are the new span's free entries, toLeft and
                        // toRight the old span's free exits; each allowed combination gets a link
                        // stored on the old entry, up to four in all.
                        var fromLeft = newParentSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && (pNew.PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) == 0;
                        var fromRight = newParentSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft && (pNew.PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) == 0;

                        if (fromLeft || fromRight)
                        {
                          int lineageOffset;

                          // The lineage offset is 4 when the old span has no position in the
                          // history, otherwise its position plus one.
                          if (oldSpan.yarnAreaCalculationParameters.positionInSpansBelow < 0)
                          {
                            lineageOffset = 4;
                          }
                          else
                          {
                            lineageOffset = oldSpan.yarnAreaCalculationParameters.positionInSpansBelow + 1;
                          }

                          var toLeft = oldSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && (colorHelper.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) == 0;
                          var toRight = oldSpan.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft && (colorHelper.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) == 0;

                          if (toLeft || toRight)
                          {
                            if (toLeft)
                            {
                              SpanLink connectionLeft;

                              if (fromLeft)
                              {
                                connectionLeft = new SpanLink(newParentSpan, SpanLinkType.connectNextRightNormal, lineageOffset);
                                colorHelper.leftLinks.Add(connectionLeft);
                                pNew.PerColorFlags |= ExpandedColorFlags.rightEntryIsCovered;
                                colorHelper.PerColorFlags |= ExpandedColorFlags.leftExitIsCovered;

                                if (searchRegion)
                                {
                                  colorHelper.LinkedParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToLeft;
                                }

                                colorHelper.PerColorFlags |= ExpandedColorFlags.LinkWasAdded;

                              }
                              if (fromRight)
                              {
                                connectionLeft = new SpanLink(newParentSpan, SpanLinkType.connectNextLeftNormal, lineageOffset);
                                colorHelper.leftLinks.Add(connectionLeft);
                                pNew.PerColorFlags |= ExpandedColorFlags.leftEntryIsCovered;
                                colorHelper.PerColorFlags |= ExpandedColorFlags.leftExitIsCovered;
                                if (searchRegion)
                                {
                                  colorHelper.LinkedParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToLeft;
                                }

                                colorHelper.PerColorFlags |= ExpandedColorFlags.LinkWasAdded;
                              }
                            }
                            if (toRight)
                            {
                              SpanLink connectionRight;

                              if (fromLeft)
                              {
                                connectionRight = new SpanLink(newParentSpan, SpanLinkType.connectNextRightNormal, lineageOffset);
                                colorHelper.rightLinks.Add(connectionRight);
                                pNew.PerColorFlags |= ExpandedColorFlags.rightEntryIsCovered;
                                colorHelper.PerColorFlags |= ExpandedColorFlags.rightExitIsCovered;
                                if (searchRegion)
                                {
                                  colorHelper.LinkedParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToRight;
                                }

                                colorHelper.PerColorFlags |= ExpandedColorFlags.LinkWasAdded;

                              }
                              if (fromRight)
                              {
                                connectionRight = new SpanLink(newParentSpan, SpanLinkType.connectNextLeftNormal, lineageOffset);
                                colorHelper.rightLinks.Add(connectionRight);
                                pNew.PerColorFlags |= ExpandedColorFlags.leftEntryIsCovered;
                                colorHelper.PerColorFlags |= ExpandedColorFlags.rightExitIsCovered;
                                if (searchRegion)
                                {
                                  colorHelper.LinkedParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToRight;
                                }

                                colorHelper.PerColorFlags |= ExpandedColorFlags.LinkWasAdded;
                              }
                            }
                            // A linked old span leaves the history so phase two does not link it
                            // again.
                            existingSpansBelowForColor.Remove(pOld);
                          }
                        }
                      }
                    }
                  }
                }

                // Connect seperated ColorSpans
                foreach (var x in pair.Value)
                {
                  var colorHelper = x;
                  var np = colorHelper.LinkedParentSpan;

                  // n and m are the new span's free right and left entries; n3 and n4 tell whether
                  // its left and right exits are already fixed or closed.
                  bool n = (np.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && (colorHelper.PerColorFlags & ExpandedColorFlags.rightEntryIsCovered) == 0);
                  bool m = (np.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft && (colorHelper.PerColorFlags & ExpandedColorFlags.leftEntryIsCovered) == 0);

                  bool n2 = (np.CombinedCarriageDirection != CarriageDirectionForExpand.unknown);
                  bool n3 = (np.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight || (colorHelper.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) != 0);
                  bool n4 = (np.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft || (colorHelper.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) != 0);

                  // Only spans with an open exit join the history, so spans that can no longer
                  // continue do not crowd out useful positions.
                  if (!(n3 && n4))
                  {
                    // the span is only added here if the exit direction is relevant so
                    // relevant positions in the spansBelow is not reduced down by eliminating irrelevant spans
                    // in a previous addition of new position
                    newPositionsInSpansBelow.Add(colorHelper);
                  }

                  if (n || m)
                  {
                    foreach (var y in existingSpansBelowForColor)
                    {
                      var op = y.LinkedParentSpan;
                      bool hasGoodConditions = true;

                      // Spans in the same region but different parts are never linked.
                      if (op.RegionIndex == np.RegionIndex && op.PartNumber != np.PartNumber)
                      {
                        hasGoodConditions = false;
                      }

                      var colorHasJacYcFlag = colorHelper.LinkedParentSpan.originalSpan.Flags & (YarnSegmentSpan.SpanFlags.JacWorkFlowYc1 | YarnSegmentSpan.SpanFlags.JacWorkFlowYc2 | YarnSegmentSpan.SpanFlags.JacWorkFlowYc3);
                      var oldColorHasJacYcFlag = op.originalSpan.Flags & (YarnSegmentSpan.SpanFlags.JacWorkFlowYc1 | YarnSegmentSpan.SpanFlags.JacWorkFlowYc2 | YarnSegmentSpan.SpanFlags.JacWorkFlowYc3);

                      var verticalConnectionNotPossibleBecauseOfJacWorkFlowYcFlag = colorHasJacYcFlag == 0 && oldColorHasJacYcFlag != 0 || colorHasJacYcFlag != 0 && oldColorHasJacYcFlag == 0;

                      bool searchForRegionTransferDirectionOverride = false;
                      bool goAcrossRegion2 = colorHasJacYcFlag != 0 && colorHasJacYcFlag == oldColorHasJacYcFlag;

                      // A span with a JacWorkFlow carrier and one without are skipped outright in
                      // the same region.
                      if (verticalConnectionNotPossibleBecauseOfJacWorkFlowYcFlag)
                      {
                        if (colorHelper.LinkedParentSpan.originalSpan.RegionIndex == op.originalSpan.RegionIndex)
                        {
                          hasGoodConditions = false;
                          continue;
                        }
                      }

                      if (colorHasJacYcFlag != 0 && oldColorHasJacYcFlag != 0)
                      {
                        // a) Different jac to original sequence
                        if (colorHasJacYcFlag != oldColorHasJacYcFlag && colorHelper.LinkedParentSpan.originalSpan.RegionIndex == op.originalSpan.RegionIndex)
                        {
                          hasGoodConditions = false;
                        }
                        else if (goAcrossRegion2 == true && colorHelper.LinkedParentSpan.originalSpan.RegionIndex == op.originalSpan.RegionIndex)
                        {
                          searchForRegionTransferDirectionOverride = true;
                        }
                      }

                      if (np.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft || np.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                      {
                        if (op.CombinedCarriageDirection == CarriageDirectionForExpand.unknown)
                          hasGoodConditions = false;
                      }
                      if (op.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft || op.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
                      {
                        if (np.CombinedCarriageDirection == CarriageDirectionForExpand.unknown)
                          hasGoodConditions = false;
                      }

                      // a) check if old form seperation is between our spans
                      bool forbidLeftEntry = (op.CombinedCarriageDirection != CarriageDirectionForExpand.toTheRight && (y.PerColorFlags & ExpandedColorFlags.leftExitIsCovered) == 0);
                      bool forbidRightEntry = (op.CombinedCarriageDirection != CarriageDirectionForExpand.toTheLeft && (y.PerColorFlags & ExpandedColorFlags.rightExitIsCovered) == 0);

                      bool somethingIsPossible = (op.CombinedCarriageDirection != CarriageDirectionForExpand.unknown);

                      {
                        if (op.RightColTimes2 < np.LeftColTimes2)
                        {
                          if ((op.yarnAreaCalculationParameters.NextSeperationColRightTimes2 >= 0 && op.yarnAreaCalculationParameters.NextSeperationColRightTimes2 <= np.LeftColTimes2) ||
                            (np.yarnAreaCalculationParameters.NextSeperationColLeftTimes2 >= 0 && np.yarnAreaCalculationParameters.NextSeperationColLeftTimes2 >= op.RightColTimes2))
                          {
                            forbidLeftEntry = false;
                            if (seenColors.Contains(pair.Key))
                              forbidRightEntry = false;
                          }
                        }
                        else if (np.RightColTimes2 < op.LeftColTimes2)
                        {
                          if ((np.yarnAreaCalculationParameters.NextSeperationColRightTimes2 >= 0 && np.yarnAreaCalculationParameters.NextSeperationColRightTimes2 <= op.LeftColTimes2) ||
                            (op.yarnAreaCalculationParameters.NextSeperationColLeftTimes2 >= 0 && op.yarnAreaCalculationParameters.NextSeperationColLeftTimes2 >= np.RightColTimes2))
                          {
                            forbidLeftEntry = false;
                            if (seenColors.Contains(pair.Key))
                              forbidRightEntry = false;
                          }
                        }
                      }

                      if (np.connectionModuleParameters.conInstanceChain != null && op.connectionModuleParameters.conInstanceChain != null)
                      {
                        if (np.connectionModuleParameters.conInstanceChain.Overlaps(op.connectionModuleParameters.conInstanceChain))
                        {
                          hasGoodConditions = false;
                        }
                      }

                      // As in phase one, spans sharing a module instance chain or with colors that
                      // cannot connect are not linked.
                      hasGoodConditions &= ColorEntry.ExpandedColor.CanBeConnected(x.ExpandedColor, y.ExpandedColor);

                      int lineageOffset2 = 1;

                      // The cross links (n on the left side, m on the right side) are blocked only
                      // when both directions are unknown and both spans belong to module
                      // instances.
                      bool secondLinkIsPossible = false;
                      if (somethingIsPossible || n2)
                        secondLinkIsPossible = true;
                      if (np.connectionModuleParameters.conInstance == null || op.connectionModuleParameters.conInstance == null)
                        secondLinkIsPossible = true;

                      if (hasGoodConditions)
                      {
                        if (forbidLeftEntry)
                        {
                          // new Link to op from np
                          if (n && secondLinkIsPossible)
                          {
                            var newLink = new SpanLink(np, SpanLinkType.connectNextRightNormal, lineageOffset2);
                            y.leftLinks.Add(newLink);
                            y.PerColorFlags |= ExpandedColorFlags.LinkWasAdded;
                            if (searchForRegionTransferDirectionOverride)
                            {
                              y.LinkedParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToLeft;
                            }
                          }
                          if (m)
                          {
                            var newLink = new SpanLink(np, SpanLinkType.connectNextLeftNormal, lineageOffset2);

                            y.leftLinks.Add(newLink);
                            y.PerColorFlags |= ExpandedColorFlags.LinkWasAdded;
                            if (searchForRegionTransferDirectionOverride)
                            {
                              y.LinkedParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToLeft;
                            }
                          }
                        }
                        if (forbidRightEntry)
                        {
                          // new Link to op from np
                          if (n)
                          {
                            var newLink = new SpanLink(np, SpanLinkType.connectNextRightNormal, lineageOffset2);
                            y.rightLinks.Add(newLink);
                            y.PerColorFlags |= ExpandedColorFlags.LinkWasAdded;
                            if (searchForRegionTransferDirectionOverride)
                            {
                              y.LinkedParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToRight;
                            }
                          }
                          if (m && secondLinkIsPossible)
                          {
                            var newLink = new SpanLink(np, SpanLinkType.connectNextLeftNormal, lineageOffset2);

                            y.rightLinks.Add(newLink);
                            y.PerColorFlags |= ExpandedColorFlags.LinkWasAdded;
                            if (searchForRegionTransferDirectionOverride)
                            {
                              y.LinkedParentSpan.originalSpan.Flags |= YarnSegmentSpan.SpanFlags.NoKnitoutForJacWorkFlowRowsToRight;
                            }
                          }
                        }
                      }
                    }
                  }
                }

                // The history is updated after all new spans of this color are linked, so new
                // spans of a row never link to each other.
                existingSpansBelowForColor.Add(newPositionsInSpansBelow);
                newPositionsInSpansBelow.Clear();

              }
            }

            // Colors of this row count as seen only after the whole row, for the following rows.
            foreach (var pair in colorToAllColorDataMapping)
            {
              seenColors.Add(pair.Key);
            }
          }
        }
      }
    }

    /// <summary>
    /// Expands the color of every span into its knitting colors, row by row. Multisystem colors
    /// that did not occur in the previous colored row get a fresh index table first, because the
    /// expansion reads and advances that state and each color's knit counter is raised once after
    /// the row. Color spans may have technic colors replaced by their assigned carrier; linked
    /// spans are expanded without replacement. Row Q flags become per-color Q flags, and a
    /// conflicting Q kind is reported once per color. Afterwards full-width info, widths and
    /// per-color links are built. Returns false when any Q conflict was reported.
    /// </summary>
    internal static bool ExpandColorsOfSpans(SpansOfSinglePattern collapsedSpanRows, ColorFactory cFactory, bool replaceTechnic, List<EvidenceMessage> messages = null)
    {
      var t0w2 = new Stopwatch();
      t0w2.Start();

      cFactory.ClearKnitCounters();

      var shownYpiError = new HashSet<int>();


      bool labelsFound = true;

      List<ColorEntry> oldMsColorEntries = new List<ColorEntry>();

      for (int i = 0; i < collapsedSpanRows.Length; i++)
      {
        cFactory.StartNewRow();

        var currentSpanrow = collapsedSpanRows.ColorRow(i);
        bool rowHasColors = false;
        List<ColorEntry> multisystemColors = new List<ColorEntry>();

        foreach (var span in currentSpanrow)
        {
          if (span.Color != null)
          {
            rowHasColors = true;

            if (span.Color.IsMultiSystem && !multisystemColors.Contains(span.Color))
              multisystemColors.Add(span.Color);
          }
        }

        // A multisystem color continuing from the previous colored row keeps its index state; only
        // newly appearing ones are restarted.
        foreach (var msColorEntry in multisystemColors)
        {
          if (oldMsColorEntries.Contains(msColorEntry) == false)
          {
            msColorEntry.CreateMultisystemIndexTable();
            msColorEntry.ClearMultisystemIndex();
          }
        }

        foreach (var span in currentSpanrow)
        {
          if (span.Color != null)
          {
            var cfs = span.Color.KnittingColorsWithMultisystemSimulation((span.Flags & YarnSegmentSpan.SpanFlags.SecondMSVariant) != 0);

            var colors = cfs.Select((cf) => { return cf.Item1; }).ToArray();
            var flags = cfs.Select((cf) => { return cf.Item2; }).ToArray();

            // ------------ replace Technic Color with Yarn Areas
            // ------------ replace Technic Color with Yarn Areas
            if (replaceTechnic)
            {
              var newColors = new ColorEntry.ExpandedColor[colors.Length];
              for (int ec = 0; ec < colors.Length; ec++)
              {
                if (colors[ec].Color.IsTechnic && colors[ec].Color.AssignedYarnCarrierColor != null)
                  newColors[ec] = new ColorEntry.ExpandedColor(colors[ec].Color.AssignedYarnCarrierColor, colors[ec].PlatingColor, colors[ec].MultisystemColor, colors[ec].PlatingIndex, colors[ec].MultisystemIndex, colors[ec].MultisystemIndexCounter, colors[ec].MultisystemVariantIndex);
                else
                  newColors[ec] = new ColorEntry.ExpandedColor(colors[ec].Color, colors[ec].PlatingColor, colors[ec].MultisystemColor, colors[ec].PlatingIndex, colors[ec].MultisystemIndex, colors[ec].MultisystemIndexCounter, colors[ec].MultisystemVariantIndex);
              }
              colors = newColors;
            }
            // ------------ replace Technic Color with Yarn Areas
            // ------------ replace Technic Color with Yarn Areas
            span.SetExpandedColors(colors);

            // The combined IsQ|IsQW value adds no Q flag; other values map one to one. A per-color
            // entry that already carries a different Q kind is not changed, and the conflict is
            // reported.
            if ((currentSpanrow.ypiFlags & ColorEntry.WeftFalgs.IsSchussfaden) != 0)
            {
              foreach (var perColor in span.dataPerColor)
              {
                ExpandedColorFlags expFlags = 0;
                switch (currentSpanrow.ypiFlags)
                {
                  case ColorEntry.WeftFalgs.IsQ:
                    expFlags |= ExpandedColorFlags.IsQ;
                    break;
                  case ColorEntry.WeftFalgs.IsQW:
                    expFlags |= ExpandedColorFlags.IsQw;
                    break;
                  case ColorEntry.WeftFalgs.IsQT1:
                    expFlags |= ExpandedColorFlags.IsQt1;
                    break;
                  case ColorEntry.WeftFalgs.IsQT2:
                    expFlags |= ExpandedColorFlags.IsQt2;
                    break;
                  case ColorEntry.WeftFalgs.IsQT3:
                    expFlags |= ExpandedColorFlags.IsQt3;
                    break;
                  case ColorEntry.WeftFalgs.IsQ | ColorEntry.WeftFalgs.IsQW:
                    break;
                }

                ExpandedColorFlags QForLastColor = perColor.PerColorFlags & ExpandedColorFlags.MaskIsSchussfaden;

                if (QForLastColor == 0 || QForLastColor == expFlags)
                {
                  perColor.PerColorFlags |= expFlags;
                }
                else if (messages != null && !shownYpiError.Contains(perColor.ExpandedColor.Color.ColorIndexWithoutSubcolor))
                {
                  string lastIsQ = GetWeftYcName(QForLastColor);
                  string thisIsQ = GetWeftYcName(expFlags);

                  var msg = new YCA_YCTypeConflictPlatingAndYpiMessage(perColor.ExpandedColor.Color.Name, lastIsQ, thisIsQ, null);
                  messages.Add(msg);
                  shownYpiError.Add(perColor.ExpandedColor.Color.ColorIndexWithoutSubcolor);
                  labelsFound = false;
                }
              }
            }

            // Flags returned by the expansion are added after the Q flags.
            for (int kk = 0; kk < span.dataPerColor.Length; kk++)
            {
              span.dataPerColor[kk].PerColorFlags |= flags[kk];
            }
          }
        }
        foreach (var span in collapsedSpanRows.LinkedColorRow(i))
        {
          if (span.Color != null)
          {
            var cfs = span.Color.KnittingColorsWithMultisystemSimulation((span.linkedSpanFlags & LinkedSpanFlags.SecondMSVariant) != 0);
            var colors = cfs.Select((cf) => { return cf.Item1; }).ToArray();
            var flags = cfs.Select((cf) => { return cf.Item2; }).ToArray();
            span.SetExpandedColors(colors);

            if ((currentSpanrow.ypiFlags & ColorEntry.WeftFalgs.IsSchussfaden) != 0)
            {
              foreach (var perColor in span.dataPerColor)
              {
                switch (currentSpanrow.ypiFlags)
                {
                  case ColorEntry.WeftFalgs.IsQ | ColorEntry.WeftFalgs.IsQW:
                    break;
                  case ColorEntry.WeftFalgs.IsQ:
                    perColor.PerColorFlags |= ExpandedColorFlags.IsQ;
                    break;
                  case ColorEntry.WeftFalgs.IsQW:
                    perColor.PerColorFlags |= ExpandedColorFlags.IsQw;
                    break;
                  case ColorEntry.WeftFalgs.IsQT1:
                    perColor.PerColorFlags |= ExpandedColorFlags.IsQt1;
                    break;
                  case ColorEntry.WeftFalgs.IsQT2:
                    perColor.PerColorFlags |= ExpandedColorFlags.IsQt2;
                    break;
                  case ColorEntry.WeftFalgs.IsQT3:
                    perColor.PerColorFlags |= ExpandedColorFlags.IsQt3;
                    break;
                }
              }
            }

            for (int kk = 0; kk < span.dataPerColor.Length; kk++)
            {
              span.dataPerColor[kk].PerColorFlags |= flags[kk];
            }
          }
        }

        // Increase the knit counter of all colors that are used
        foreach (var span in currentSpanrow)
        {
          if (span.Color != null)
          {
            span.Color.KnitColor();
          }
        }

        // Rows without colors do not replace the previous multisystem colors.
        if (rowHasColors)
          oldMsColorEntries = multisystemColors;
      }

      // Run only after every row is expanded.
      for (int i = 0; i < collapsedSpanRows.Length; i++)
      {
        var currentFormRow = collapsedSpanRows.FormRow(i);
        var currentPartRow = collapsedSpanRows.PartRow(i);
        collapsedSpanRows.ColorRow(i).UpdateFullWidthInfo(currentFormRow, currentPartRow);
      }

      collapsedSpanRows.CalculateWidth();

      collapsedSpanRows.CreatePerColorDataLinks();

      t0w2.Stop();

      return labelsFound;
    }

    /// <summary>
    /// Returns the fixed English names used in the Q conflict message; combined or unknown values
    /// give an empty string.
    /// </summary>
    private static string GetWeftYcName(ExpandedColorFlags f)
    {
      switch (f)
      {
        case ExpandedColorFlags.IsQ:
          return "Weft Yarn Q";
        case ExpandedColorFlags.IsQt1:
          return "Weft Yarn Qt1";
        case ExpandedColorFlags.IsQt2:
          return "Weft Yarn Qt2";
        case ExpandedColorFlags.IsQt3:
          return "Weft Yarn Qt3";
        case ExpandedColorFlags.IsQw:
          return "Weft Yarn Qw";
      }
      return string.Empty;
    }

    #endregion

    #region Assign Colors to spans

    /// <summary>
    /// Resets the calculation fields of every linked span to their start values: costs to
    /// long.MaxValue as unreached, directions and flags cleared, positions and indexes to -1.
    /// </summary>
    internal static void ClearUnusedMemberVariablesOfAllSpans(SpansOfSinglePattern[] collapsedSpanRows)
    {
      for (int i = 0; i < collapsedSpanRows.Length; i++)
      {
        for (int j = 0; j < collapsedSpanRows[i].Length; j++)
        {
          foreach (var span in collapsedSpanRows[i].LinkedColorRow(j))
          {
            span.displayParameters.carriageDirectionFromYarnCarrierAreas = CarriageDirectionForExpand.unknown;
            span.yarnAreaCalculationParameters.costToReachForward = long.MaxValue;
            span.yarnAreaCalculationParameters.costToReachReverse = long.MaxValue;

            span.yarnAreaCalculationParameters.forwardKnittingDirectionIsLeft = false;
            span.yarnAreaCalculationParameters.reverseKnittingDirectionIsLeft = false;

            span.YcaColorIndexToWrite = -1;
            span.linkedSpanFlags = 0;
            span.yarnAreaCalculationParameters.positionInSpansBelow = -1;

            span.yarnAreaCalculationParameters.RegionIndex = -1;
          }
        }
      }
    }

    /// <summary>
    /// Fills unknown carriage directions so each color alternates from its last known direction. If
    /// the color was used within the last two rows, the direction flips from the previous one;
    /// otherwise it starts fresh from the sign of PositionOnTrack, negative giving toTheRight and
    /// anything else toTheLeft. Example: toTheRight in row 5 gives toTheLeft for an unknown span in
    /// row 6; an unknown span in row 9 starts fresh since 9-6 &gt; 2. Each filled value is stored,
    /// so consecutive unknown rows keep alternating.
    /// </summary>
    internal static void AssignCarriageDirections(SpansOfSinglePattern expandedRows, ColorFactory cFactory)
    {
      var previousCarriageDirs = new CarriageDirectionForExpand[256 * 256];
      var previousRowNr = new int[previousCarriageDirs.Length];

      for (int i = 0; i < expandedRows.Length; i++)
      {
        var row = expandedRows.ColorRow(i);

        for (int j = 0; j < row.Length; j++)
        {
          var span = row[j];

          int subColorLessColorIndex = span.Color.ColorIndex;
          var dirFromRow = span.CombinedCarriageDirection;

          if (dirFromRow != CarriageDirectionForExpand.unknown)
          {
            previousCarriageDirs[subColorLessColorIndex] = dirFromRow;
          }
          else
          {
            if ((i - previousRowNr[subColorLessColorIndex]) > 2)
              previousCarriageDirs[subColorLessColorIndex] = CarriageDirectionForExpand.unknown;

            if (previousCarriageDirs[subColorLessColorIndex] != CarriageDirectionForExpand.unknown)
            {
              if (previousCarriageDirs[subColorLessColorIndex] == CarriageDirectionForExpand.toTheRight)
                previousCarriageDirs[subColorLessColorIndex] = CarriageDirectionForExpand.toTheLeft;
              else
                previousCarriageDirs[subColorLessColorIndex] = CarriageDirectionForExpand.toTheRight;
            }
            else
            {
              if (span.Color.PositionOnTrack < 0)
                previousCarriageDirs[subColorLessColorIndex] = CarriageDirectionForExpand.toTheRight;

              else
                previousCarriageDirs[subColorLessColorIndex] = CarriageDirectionForExpand.toTheLeft;
            }

            span.CombinedCarriageDirection = previousCarriageDirs[subColorLessColorIndex];
          }
          previousRowNr[subColorLessColorIndex] = i;
        }
      }
    }

    /// <summary>
    /// Plating design colors choose the CP entry of the plating carrier at the span color's
    /// PlatingIndex, taken from the copied plating colors or else from PlatingYcTableOut; an index
    /// out of range uses the span color itself, and no plating data uses the design color. All
    /// other design colors use their own CP entry.
    /// </summary>
    internal static ITableItemRefColorParameter GetCPEntryForSpan(YarnSegmentSpan span, LinkedYarnSegmentSpan.PerColorData spanColor, ColorFactory cFactory)
    {
      ITableItemRefColorParameter result;

      if (new Key16(span.DesignColorLeft).GetTableColorType() == TableColorTypes.PlatingColor || new Key16(span.DesignColorLeft).GetTableColorType() == TableColorTypes.PlatingYcColor)
      {
        ITableItemRefPlatingYarnCarrier platingYcs;
        platingYcs = cFactory.copyOfPlatingColors[span.DesignColorLeft];

        if (platingYcs == null)
        {
          Key16 key = new Key16(span.DesignColorLeft);
          if (cFactory.PlatingYcTableOut.ContainsKey(key))
            platingYcs = cFactory.PlatingYcTableOut[key];
        }

        if (platingYcs != null)
        {
          Key16[] ycs = platingYcs.NonZeroYcColorKeys.ToArray();

          if (spanColor.ExpandedColor.PlatingIndex >= 0 && spanColor.ExpandedColor.PlatingIndex < ycs.Length)
          {
            result = ColorFactory.GetCPEntry(ycs[spanColor.ExpandedColor.PlatingIndex].Key, cFactory.cpTable);
          }
          else
          {
            result = ColorFactory.GetCPEntry(spanColor.ExpandedColor.Color.ColorIndex, cFactory.cpTable);
          }
        }
        else
        {
          result = ColorFactory.GetCPEntry(span.DesignColorLeft, cFactory.cpTable);
        }
      }
      else
      {
        result = ColorFactory.GetCPEntry(span.DesignColorLeft, cFactory.cpTable);
      }

      return result;
    }

    /// <summary>
    /// Prepares the tables for knit-out distance checks. maxPart collects the largest KWPartNumber
    /// and maxKwPart the largest PartNumber, at least 1; each (part, KW part) pair is one field at
    /// index max(1, part) * (numKwParts + 1) + max(0, KW part). For every visual row and field it
    /// marks whether spans exist, then counts, per field, how many visual rows below each row had
    /// no spans. Example: a field filled in visual rows 0 and 3 only gives counts 0, 0, 1, 2.
    /// firstRowOfVisualRow holds the first expanded row of each visual row, or -1.
    /// </summary>
    private static void FindFirstRowForEveryVisualRow(SpansOfSinglePattern spansOfSinglePattern, out int numParts, out int numKwParts, out int[] firstRowOfVisualRow, out int[,] numEmptyRowsBelowPerVisualRowAndPart)
    {
      int maxVisualRowN = -1;
      int maxPart = -1;
      int maxKwPart = 1;

      for (int i = 0; i < spansOfSinglePattern.Length; i++)
      {
        YarnSegmentSpanRow csr = spansOfSinglePattern.ColorRow(i);
        if (csr.Length > 0)
        {
          maxVisualRowN = Math.Max(maxVisualRowN, csr.Max(item => item.VisualRowNumber));
          maxPart = Math.Max(maxPart, csr.Max(item => item.KWPartNumber));
          maxKwPart = Math.Max(maxKwPart, csr.Max(item => item.PartNumber));
        }
      }
      numParts = maxKwPart;
      numKwParts = maxPart;
      int numberOfFields = (maxKwPart + 1) * (maxPart + 1);

      bool[,] colorFilledWithSpans = new bool[maxVisualRowN + 1, numberOfFields];

      for (int i = 0; i < spansOfSinglePattern.Length; i++)
      {
        foreach (YarnSegmentSpan ys in spansOfSinglePattern.ColorRow(i))
        {
          int partIndex = Math.Max(0, ys.KWPartNumber);
          int kwPartIndex = Math.Max(1, ys.PartNumber);
          int rowIndex = ys.VisualRowNumber;

          if (rowIndex >= 0)
            colorFilledWithSpans[rowIndex, kwPartIndex * (maxPart + 1) + partIndex] = true;
        }
      }

      firstRowOfVisualRow = new int[maxVisualRowN + 1];
      for (int i = 0; i < firstRowOfVisualRow.Length; i++)
        firstRowOfVisualRow[i] = -1;

      for (int i = 0; i < spansOfSinglePattern.Length; i++)
      {
        foreach (YarnSegmentSpan ys in spansOfSinglePattern.ColorRow(i))
        {
          if (ys.VisualRowNumber >= 0 && firstRowOfVisualRow[ys.VisualRowNumber] == -1)
          {
            firstRowOfVisualRow[ys.VisualRowNumber] = i;
          }
        }
      }

      numEmptyRowsBelowPerVisualRowAndPart = new int[maxVisualRowN + 1, numberOfFields];

      for (int i = 1; i < maxVisualRowN + 1; i++)
      {
        for (int j = 0; j < numberOfFields; j++)
        {
          numEmptyRowsBelowPerVisualRowAndPart[i, j] = numEmptyRowsBelowPerVisualRowAndPart[i - 1, j];
          if (!colorFilledWithSpans[i - 1, j])
            numEmptyRowsBelowPerVisualRowAndPart[i, j]++;
        }
      }
    }

    /// <summary>
    /// Removes every knit-out and the knit-in and knit-out flags, so CreateKnitInAndOutNew starts
    /// from a clean state.
    /// </summary>
    private static void ClearAllKnitInAndOutData(SpansOfSinglePattern spansOfSinglePattern)
    {
      // clear Knitout / Knitin Data
      foreach (YarnSegmentSpanRow ssr in spansOfSinglePattern.ColorRows)
      {
        ssr.knitOut.Clear();

        foreach (YarnSegmentSpan ys in ssr)
        {
          if (ys.Color != null)
          {
            foreach (LinkedYarnSegmentSpan.PerColorData perSpan in ys.dataPerColor)
            {
              perSpan.PerColorFlags &= ~(ExpandedColorFlags.KnitingIn | ExpandedColorFlags.KnitingOut | ExpandedColorFlags.KnitOutForcedRight | ExpandedColorFlags.KnitOutForcedLeft);
            }
          }
        }
      }
    }

    /// <summary>
    /// Decides whether the open use of one color (lastData) ends with a knit-out and records it. A
    /// knit-out is needed when a use is open, unless row data or the CP entry turns it off; with
    /// createKnitOutIfTurnedOfByRowDataOrCPEntry it is still made but valid for neither direction.
    /// No knitting element in the CP entry means no knit-out. The use is closed after a knit-out,
    /// so the next use of the color knits in again.
    /// </summary>
    private static void KnitOutIfNecessaryOrForced(SpansOfSinglePattern rows, ITableRefYc ycTable, bool forceKnitOut, int colorIndex, LastDataOfColor lastData, StreamWriter logStream, bool doNotknitOutIfPossiblyOutsidePatternOrInsideV, bool createKnitOutIfTurnedOfByRowDataOrCPEntry)
    {
      var span = lastData.span;
      var data = lastData.cpEnty;
      var knitOutDirectionFromCPEntry = KnitOutDirection.Automatic;
      bool knitOutNecessary = false;
      bool overrideKnitOutDontDo = false;

      if (lastData.spanColor != null)
      {
        knitOutNecessary = true;
        if (lastData.doNotKnitOut)
        {
          if (createKnitOutIfTurnedOfByRowDataOrCPEntry)
            overrideKnitOutDontDo = true;
          else
            knitOutNecessary = false;
        }
        knitOutDirectionFromCPEntry = data.KnitOut.GetDirection();

        if (knitOutDirectionFromCPEntry == KnitOutDirection.NoAction && !forceKnitOut)
        {
          if (createKnitOutIfTurnedOfByRowDataOrCPEntry)
            overrideKnitOutDontDo = true;
          else
            knitOutNecessary = false;
        }

        var knitOutDrafterTrail = data.KnitOut.GetKnittingElement();

        if (knitOutDrafterTrail.Key.Key == 0 && knitOutDrafterTrail.Id == Guid.Empty)
          knitOutNecessary = false;
      }

      if (knitOutNecessary)
      {
        // left does not mean a direction: it starts true and turns false whenever the knit-out is
        // skipped.
        var left = true;
        // check if span is fully displayed and or inside V
        var spanIndex = span.RowNumber;

        var currentFormRow = rows.FormRow(spanIndex);

        if (left && knitOutDirectionFromCPEntry == KnitOutDirection.Automatic)
        {
          foreach (var row in currentFormRow)
          {
            if (row.LeftColTimes2 == span.LeftColTimes2 && row.RightColTimes2 == span.RightColTimes2)
            {
              if (!forceKnitOut && doNotknitOutIfPossiblyOutsidePatternOrInsideV)
              {
                left = false;
                break;
              }
              break;
            }
          }
        }

        var currentRow = rows.ColorRow(span.RowNumber);
        bool isFullWidthrow = false;
        // A row counts as full width here when its spans carrying this color run without gaps from
        // the row start and exactly match its only form span.
        if (currentRow.IsFullWidthRow == false)
        {
          // check if design row is filled with color for the current row
          int firstLeft = int.MaxValue;
          int lastRight = int.MinValue;

          foreach (var rowSpan in currentRow)
          {
            if (rowSpan.GetDataForColor(colorIndex) == null)
              break;

            if (firstLeft == int.MaxValue)
            {
              firstLeft = rowSpan.LeftColTimes2;
              lastRight = rowSpan.RightColTimes2;
            }
            else
            {
              if (rowSpan.LeftColTimes2 - 1 != lastRight)
                break;

              lastRight = rowSpan.RightColTimes2;
            }
          }

          if (currentFormRow.Length == 1)
          {
            foreach (var row in currentFormRow)
            {
              if (row.LeftColTimes2 == firstLeft && row.RightColTimes2 == lastRight)
              {
                isFullWidthrow = true;
                break;
              }
            }
          }
        }

        bool spanItselfIsTooWide = false;

        if (!forceKnitOut)
        {
          bool knitOutOverrideIsSet = knitOutDirectionFromCPEntry == KnitOutDirection.ToLeft || knitOutDirectionFromCPEntry == KnitOutDirection.ToRight || knitOutDirectionFromCPEntry == KnitOutDirection.ToPosition;

          // Without an explicit direction in the CP entry, full-width rows get no knit-out, and a
          // span touching the part border in its own direction makes the knit-out valid for
          // neither direction.
          if ((currentRow.IsFullWidthRow || isFullWidthrow) && !knitOutOverrideIsSet)
            left = false;

          if (left && !knitOutOverrideIsSet)
          {
            if (lastData.span.CombinedCarriageDirection == CarriageDirectionForExpand.toTheLeft)
            {
              if ((lastData.span.Flags & YarnSegmentSpan.SpanFlags.EndsOnLeftBorderOfPart) != 0)
                spanItselfIsTooWide = true;
            }
            if (lastData.span.CombinedCarriageDirection == CarriageDirectionForExpand.toTheRight)
            {
              if ((lastData.span.Flags & YarnSegmentSpan.SpanFlags.EndsOnRightBorderOfPart) != 0)
                spanItselfIsTooWide = true;
            }
          }
        }

        if (left)
        {
          int nnRow = -1;

          // A multisystem color delays its knit-out to the last following row in which the same
          // multisystem color keeps overlapping the span. Example: span in row 10, overlaps in
          // rows 11 and 12 but not 13, gives row 12.
          if (lastData.span.dataPerColor.Length > 0)
          {
            var msColor = lastData.span.dataPerColor[0].ExpandedColor.MultisystemColor;
            if (msColor != null)
            {
              for (int i2 = spanIndex + 1; i2 < rows.Length; i2++)
              {
                bool match2 = false;
                foreach (var spanCheck in rows.ColorRow(i2))
                {
                  if (spanCheck.dataPerColor.Length > 0)
                  {
                    if (spanCheck.dataPerColor[0].ExpandedColor.MultisystemColor == msColor)
                    {
                      int rightCol = Math.Min(spanCheck.RightColTimes2, span.RightColTimes2);
                      int leftCol = Math.Max(spanCheck.LeftColTimes2, span.LeftColTimes2);
                      if (leftCol <= rightCol)
                      {
                        match2 = true;
                      }
                    }
                  }
                }

                if (!match2)
                  break;
                nnRow = i2;
              }
            }
          }


          var knitOutDirection = KnitOutDirection.Automatic;
          var extraFlags = ExpandedColorFlags.KnitingOut;

          if (knitOutDirectionFromCPEntry == KnitOutDirection.Automatic)
          {
            if (new Key16((ushort)colorIndex).GetTableColorType() == TableColorTypes.YarnCarrierColor)
            {
              ITableItemRefYc ycTabelEntry = ycTable[new Key16((ushort)colorIndex)];
              var isKnitInOppositeSide = ycTabelEntry.IsKnitInOppositeSide;

              // For yarn carriers with automatic direction, the knit-out goes to the base side:
              // leftward for a left base, or reversed when knit-in is on the opposite side.
              if ((ycTabelEntry.BasePosition == BasePosition.L || ycTabelEntry.BasePosition == BasePosition.LL || ycTabelEntry.BasePosition == BasePosition.LLL || ycTabelEntry.BasePosition == BasePosition.LLLL || ycTabelEntry.BasePosition == BasePosition.Left) == isKnitInOppositeSide)
                knitOutDirection = KnitOutDirection.ToRight;
              else
                knitOutDirection = KnitOutDirection.ToLeft;
            }
          }
          else if (knitOutDirectionFromCPEntry == KnitOutDirection.ToLeft)
          {
            knitOutDirection = KnitOutDirection.ToLeft;
          }
          else if (knitOutDirectionFromCPEntry == KnitOutDirection.ToRight)
          {
            knitOutDirection = KnitOutDirection.ToRight;
          }
          else if (knitOutDirectionFromCPEntry == KnitOutDirection.ToPosition)
          {
            // ToPosition gives no KnitingOut flag and no forced direction.
            extraFlags = 0;
          }

          if (knitOutDirection == KnitOutDirection.ToLeft)
            extraFlags |= ExpandedColorFlags.KnitOutForcedLeft;
          else if (knitOutDirection == KnitOutDirection.ToRight)
            extraFlags |= ExpandedColorFlags.KnitOutForcedRight;

          // A knit-out is valid toward a side unless the span already touches the form edge on
          // that side, and always valid toward the side opposite a forced direction.
          bool validToTheLeft = knitOutDirection == KnitOutDirection.ToRight || lastData.span.LeftColTimes2 != currentFormRow.LeftTimes2;
          bool validToTheRight = knitOutDirection == KnitOutDirection.ToLeft || lastData.span.RightColTimes2 != currentFormRow.RightTimes2;

          if (overrideKnitOutDontDo)
          {
            validToTheLeft = false;
            validToTheRight = false;
          }

          var newKnitOut = new KnitOut
          {
            IndexForUi = 0,
            ColorIndex = colorIndex,
            FromCol = lastData.span.FromColTimes2 / 2,
            ToCol = lastData.span.ToColTimes2 / 2,
            OriginalColor = span.DesignColorLeft,
            CpEntry = data,
            validToTheLeft = spanItselfIsTooWide ? false : validToTheLeft,
            validToTheRight = spanItselfIsTooWide ? false : validToTheRight,

            knitOutDirection = knitOutDirection,
            knitOutDirectionFromCPEntry = knitOutDirectionFromCPEntry,
            IsFullWidthRow = currentRow.IsFullWidthRow,
            DelayUnitlEndOfMultisystemRangeAtThisRow = nnRow
          };

          // Added at the front, so later knit-outs of a row come first; WriteKnitInAndOutToPattern
          // writes and compares them in this order.
          currentRow.knitOut.AddFirst(newKnitOut);

          lastData.spanColor.PerColorFlags |= extraFlags;

          if (logStream != null)
          {
            logStream.WriteLine("R:" + span.RowNumber.ToString() + " C: " + colorIndex.ToString() + " F: " + extraFlags.ToString() + " " + validToTheLeft.ToString() + " " + validToTheRight.ToString());
          }

          // Closes the use so the next span of this color gets KnitingIn.
          lastData.spanColor = null;
        }
      }
    }

    /// <summary>
    /// Entry point that forwards to CreateKnitInAndOutNew.
    /// </summary>
    internal static void CreateKnitInAndOut(SpansOfSinglePattern rows, int singlePatternIndex, ColorFactory cFactory, SpansOfOrder spansOfOrder)
    {
      CreateKnitInAndOutNew(rows, singlePatternIndex, cFactory, spansOfOrder);
    }

    /// <summary>
    /// Computes knit-ins and knit-outs for one single pattern. Colors are resolved to the yarn area
    /// carrier when spansOfOrder is given, else technic colors to their assigned carrier, and each
    /// resolved color has one LastDataOfColor with its open use. Rows are walked in order: a color
    /// unused for too many visual rows is knitted out before its next use, a use with no open
    /// predecessor gets KnitingIn, and rows marked for knit-out knit out at once. Remaining open
    /// uses are knitted out at the end. logStream stays null, so no log is written.
    /// </summary>
    internal static void CreateKnitInAndOutNew(SpansOfSinglePattern rows, int singlePatternIndex, ColorFactory cFactory, SpansOfOrder spansOfOrder)
    {
      var lastDataOfColor = new Dictionary<int, LastDataOfColor>();

      StreamWriter logStream = null;

      bool additionalKnitInColorCheck = true;
      bool doNotknitOutIfPossiblyOutsidePatternOrInsideV = false;
      bool createKnitOutIfTurnedOfByRowDataOrCPEntry = true;

      // init structures
      FindFirstRowForEveryVisualRow(rows, out int numberOfParts, out int numberOfKwParts, out int[] firstRowOfVisualRow, out int[,] numEmptyRowsBelowPerVisualRowAndPart);

      ClearAllKnitInAndOutData(rows);

      for (int i = 0; i < rows.Length; i++)
      {
        YarnSegmentSpanRow currentSpanRow = rows.ColorRow(i);
        foreach (YarnSegmentSpan span in currentSpanRow)
        {
          foreach (LinkedYarnSegmentSpan.PerColorData perColorData in span.dataPerColor)
          {
            int colorIndex = perColorData.ExpandedColor.Color.ColorIndex;

            if (spansOfOrder != null)
            {
              if (perColorData.YAIndex >= 0)
              {
                colorIndex = spansOfOrder.YarnAreas[perColorData.YAIndex].ycKey.Key;
              }
            }
            else
            {
              var key = new Key16((ushort)colorIndex);
              if (cFactory.tcTable.ContainsKey(key))
              {
                var tc = cFactory.tcTable[key];

                if (tc.AssignedYarnCarrierKey.Key != 0 && tc.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
                  colorIndex = tc.AssignedYarnCarrierKey.Key;
              }
            }

            // Entries start with no open use, so the first use of each color gets KnitingIn.
            if (!lastDataOfColor.ContainsKey(colorIndex))
            {
              lastDataOfColor.Add(colorIndex, new LastDataOfColor(null, span));
            }
          }
        }

        var knitOut = rows.GetKnitOut(i);

        bool knitOutIsSet = knitOut == 1;
        // Values set by FindSpansParallel: 1 forces a knit-out after each use in the row, 0 is
        // stored with the use to suppress it.
        bool doNotKnitOut = knitOut == 0;

        // fill knit-in and knit-out data with entry from left to right
        foreach (YarnSegmentSpan span in currentSpanRow)
        {
          foreach (LinkedYarnSegmentSpan.PerColorData perColorData in span.dataPerColor)
          {
            int colorIndex = perColorData.ExpandedColor.Color.ColorIndex;

            if (spansOfOrder != null)
            {
              if (perColorData.YAIndex >= 0)
              {
                colorIndex = spansOfOrder.YarnAreas[perColorData.YAIndex].ycKey.Key;
              }
            }
            else
            {
              var key = new Key16((ushort)colorIndex);
              if (cFactory.tcTable.ContainsKey(key))
              {
                var tc = cFactory.tcTable[key];

                if (tc.AssignedYarnCarrierKey.Key != 0 && tc.AssignedYarnCarrierKey.Key != Key16.Empty.Key)
                  colorIndex = tc.AssignedYarnCarrierKey.Key;
              }
            }

            var lastData = lastDataOfColor[colorIndex];

            bool knitOutNecessaryDueToUnusedRows = false;

            // Counts visual rows where the span's field had spans but this color was not used: the
            // distance in visual rows minus the empty rows between. Example: last use in visual
            // row 10, now 16, two empty rows between gives 6-2 = 4, which exceeds a
            // CountRowsNotUsed of 3, so the color is knitted out first. A value of 0 or less
            // counts as 0.
            if (lastData.spanColor != null && span.VisualRowNumber != -1 && lastData.span.VisualRowNumber != -1)
            {
              int countRowsNotUsed = lastData.cpEnty.KnitOut.GetCountRowsNotUsed();

              var kwPartIndex = Math.Max(0, span.KWPartNumber);
              var partIndex = Math.Max(1, span.PartNumber);

              int fieldCoord = partIndex * (numberOfKwParts + 1) + kwPartIndex;

              int countRowsVisited = numEmptyRowsBelowPerVisualRowAndPart[span.VisualRowNumber, fieldCoord];
              int countRowsVisitedOld = numEmptyRowsBelowPerVisualRowAndPart[lastData.span.VisualRowNumber, fieldCoord];

              if (additionalKnitInColorCheck)
              {
                if (countRowsNotUsed <= 0)
                  countRowsNotUsed = 0;
              }
              else
              {
                if (countRowsNotUsed <= 0)
                  countRowsNotUsed = 1;
              }

              int visualRowDist = Math.Abs(span.VisualRowNumber - lastData.span.VisualRowNumber);
              int countRowsVisited2 = countRowsVisited - countRowsVisitedOld;

              if (visualRowDist - countRowsVisited2 > countRowsNotUsed)
                knitOutNecessaryDueToUnusedRows = true;
            }

            if (knitOutNecessaryDueToUnusedRows)
            {
              KnitOutIfNecessaryOrForced(rows, cFactory.ycTable, false, colorIndex, lastData, logStream, doNotknitOutIfPossiblyOutsidePatternOrInsideV, createKnitOutIfTurnedOfByRowDataOrCPEntry);
            }

            ITableItemRefColorParameter data = GetCPEntryForSpan(span, perColorData, cFactory);

            if (lastData.spanColor == null)
              perColorData.PerColorFlags |= ExpandedColorFlags.KnitingIn;

            lastData.span = span;
            lastData.spanColor = perColorData;
            lastData.cpEnty = data;
            lastData.doNotKnitOut = doNotKnitOut;


            // The knit-out happens right after this use and closes it.
            if (knitOutIsSet)
            {
              KnitOutIfNecessaryOrForced(rows, cFactory.ycTable, true, colorIndex, lastData, logStream, doNotknitOutIfPossiblyOutsidePatternOrInsideV, createKnitOutIfTurnedOfByRowDataOrCPEntry);
            }
          }
        }
      }

      // Every color still open after the last row is knitted out.
      foreach (var pair in lastDataOfColor)
      {
        int color = pair.Key;
        var lastData = pair.Value;

        KnitOutIfNecessaryOrForced(rows, cFactory.ycTable, false, color, lastData, logStream, doNotknitOutIfPossiblyOutsidePatternOrInsideV, createKnitOutIfTurnedOfByRowDataOrCPEntry);
      }
      if (logStream != null)
      {
        logStream.WriteLine("}");
        logStream.Close();
      }
    }

    /// <summary>
    /// Checks that the subcolors inside each atomic linked span have compatible CP entries. The
    /// distinct subcolors on both beds form full keys, and every pair present in the CP table is
    /// compared for knit-in row placement and offset and knit-out row placement, direction and
    /// unused-row count. Each incompatible set of subcolors is reported once per call with the span
    /// of its first occurrence. Finally, CP entries with a knit-out direction but no knitting
    /// element are reported. Returns false when any incompatibility was found.
    /// </summary>
    internal static bool CheckDesignColorsOfLinkedSpans(IStateDataBase recolorStateData, int[] recolorStateIndexes, SpansOfSinglePattern spansOfSinglePattern, ColorFactory colorFactory, List<EvidenceMessage> messages)
    {
      bool result = true;
      var cpTable = colorFactory.cpTable;

      var subcolorsToBeChecked = new List<ushort[]>();

      for (int i = 0; i < spansOfSinglePattern.Length; i++)
      {
        // Check if same indexes exist for all non-subcolor-less colors
        IRowData recolorRowState = null;
        if (recolorStateIndexes != null)
        {
          if (recolorStateIndexes[i] >= 0)
            recolorRowState = recolorStateData.GetRowByIndex(recolorStateIndexes[i]);
        }
        else
          recolorRowState = recolorStateData.GetRowByIndex(i);

        if (recolorRowState != null)
        {
          Key16[] frontBeds;
          recolorRowState.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out frontBeds);

          Key16[] rearBeds;
          recolorRowState.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out rearBeds);

          var linkedRow = spansOfSinglePattern.LinkedColorRow(i);

          foreach (var linkSpan in linkedRow)
          {
            int c = linkSpan.Color.ColorIndexWithoutSubcolor;

            if (linkSpan.Color.IsAtomic)
            {
              linkSpan.CalculateRanges(frontBeds.Length, rearBeds.Length, out int posFront, out int maxFrontPos, out int posRear, out int maxRearPos);

              // A subcolor is one byte, so 256 slots hold every distinct value.
              ushort[] subColorKeys = new ushort[256];

              int subColorCount = 0;

              for (int j = posFront; j <= maxFrontPos; j++)
              {
                ushort key = (ushort)(frontBeds[j].Key >> 8);
                bool found = false;
                for (int k = 0; k < subColorCount; k++)
                {
                  if (subColorKeys[k] == key)
                  {
                    found = true;
                    break;
                  }
                }
                if (!found)
                {
                  subColorKeys[subColorCount] = key;
                  subColorCount++;
                }
              }

              for (int j = posRear; j <= maxRearPos; j++)
              {
                ushort key = (ushort)(rearBeds[j].Key >> 8);
                bool found = false;
                for (int k = 0; k < subColorCount; k++)
                {
                  if (subColorKeys[k] == key)
                  {
                    found = true;
                    break;
                  }
                }
                if (!found)
                {
                  subColorKeys[subColorCount] = key;
                  subColorCount++;
                }
              }

              for (int j = 0; j < subColorCount; j++)
              {
                // Full key = subcolor << 8 | color without subcolor; subcolor 2 with color 0x41
                // gives 0x0241.
                subColorKeys[j] = (ushort)((subColorKeys[j] << 8) | linkSpan.Color.ColorIndexWithoutSubcolor);
              }

              bool knitInRowPlacement = false;
              bool knitInOffset = false;
              bool knitOutRowPlacement = false;
              bool knitOutDirection = false;
              bool knitOutCountRowsNotUsed = false;

              for (int j = 0; j < subColorCount - 1; j++)
              {
                if (cpTable.ContainsKey(new Key16(subColorKeys[j])))
                {
                  var cpEntry = cpTable[new Key16(subColorKeys[j])];
                  var ki = cpEntry.KnitIn;
                  var ko = cpEntry.KnitOut;

                  for (int k = j + 1; k < subColorCount; k++)
                  {
                    if (cpTable.ContainsKey(new Key16(subColorKeys[k])))
                    {
                      var otherCpEntry = cpTable[new Key16(subColorKeys[k])];
                      var ki2 = otherCpEntry.KnitIn;
                      var ko2 = otherCpEntry.KnitOut;

                      knitInOffset |= ki.GetVisualRowOffset() != ki2.GetVisualRowOffset();
                      knitInRowPlacement |= (ki.GetRowPlacement() != ki2.GetRowPlacement());
                      knitOutRowPlacement |= (ko.GetRowPlacement() != ko2.GetRowPlacement());
                      knitOutDirection |= ko.GetDirection() != ko2.GetDirection();
                      knitOutCountRowsNotUsed |= ko.GetCountRowsNotUsed() != ko2.GetCountRowsNotUsed();
                    }
                  }
                }
              }

              if (knitInRowPlacement || knitInOffset || knitOutRowPlacement || knitOutDirection || knitOutCountRowsNotUsed)
              {
                result = false;
                ushort[] sortedSubColorKeys = new ushort[subColorCount];
                Array.Copy(subColorKeys, sortedSubColorKeys, subColorCount);
                Array.Sort(sortedSubColorKeys);

                // Sets are compared sorted, so the same subcolors in any order are reported only
                // once.
                bool foundSameSubColors = false;
                foreach (ushort[] colors in subcolorsToBeChecked)
                {
                  if (sortedSubColorKeys.SequenceEqual(colors))
                  {
                    foundSameSubColors = true;
                    break;
                  }
                }

                // report error here
                if (!foundSameSubColors)
                {
                  subcolorsToBeChecked.Add(sortedSubColorKeys);

                  int rr = recolorStateIndexes != null ? recolorStateIndexes[i] : i;

                  BackReferenceRectangle rect = BackReferenceRectangle.ConstructWithStartAndEndPoint((uint)linkSpan.LeftColTimes2 / 2, (uint)rr, (uint)linkSpan.RightColTimes2 / 2, (uint)rr);

                  if (knitInRowPlacement)
                  {
                    var msg = new YCA_NonCompatibleSubcolorsKnitInRowPlacementMessage(null);
                    msg.Data.BackReferenceRectangles.Rectangles.Add(rect);
                    messages.Add(msg);
                  }

                  if (knitInOffset)
                  {
                    var msg = new YCA_NonCompatibleSubcolorsKnitInRowOffsetMessage(null);
                    msg.Data.BackReferenceRectangles.Rectangles.Add(rect);
                    messages.Add(msg);
                  }

                  if (knitOutRowPlacement)
                  {
                    var msg = new YCA_NonCompatibleSubcolorsKnitOutRowPlacementMessage(null);
                    msg.Data.BackReferenceRectangles.Rectangles.Add(rect);
                    messages.Add(msg);
                  }

                  if (knitOutDirection)
                  {
                    var msg = new YCA_NonCompatibleSubcolorsKnitOutDirectionMessage(null);
                    msg.Data.BackReferenceRectangles.Rectangles.Add(rect);
                    messages.Add(msg);
                  }

                  if (knitOutCountRowsNotUsed)
                  {
                    var msg = new YCA_NonCompatibleSubcolorsKnitOutCountRowsNotUsedMessage(null);
                    msg.Data.BackReferenceRectangles.Rectangles.Add(rect);
                    messages.Add(msg);
                  }
                }
              }
            }
          }
        }
      }

      // Independent of the spans: every CP entry whose knit-out has no knitting element but a
      // fixed direction or position gets a message.
      foreach (ITableItemRefColorParameter colorKey in cpTable)
      {
        var keNameKO = colorKey.KnitOut.GetKnittingElement();
        var directionKO = colorKey.KnitOut.GetDirection();

        if (keNameKO.Key.Key == 0 && keNameKO.Id == Guid.Empty)
        {
          if (directionKO == KnitOutDirection.ToLeft || directionKO == KnitOutDirection.ToRight || directionKO == KnitOutDirection.ToPosition)
          {
            var msg = new YCA_KnittingOutDirectionWithoutModuleIsIgnoredMessage(colorKey.MainIndex.ToString(), null);
            messages.Add(msg);
          }
        }
      }

      return result;
    }

    /// <summary>
    /// Writes the computed knit-outs into the state rows. For each row with a state row, its own
    /// knit-outs are merged with delayed ones due at this row, and knit-outs whose multisystem
    /// delay points to a later row are held back. Each becomes a KnitInAndOutInfo; the row's array
    /// is replaced only when its length or any compared field differs, and removed when the row has
    /// none. IsDataChangeEventEnabled is read first and written back in the finally block.
    /// </summary>
    internal static void WriteKnitInAndOutToPattern(SpansOfSinglePattern spanRows, IStateDataBase stateData, int[] rowIndex)
    {
      var helper = new List<KnitInAndOutInfo>();

      var isDataChangeEventEnabled = ApplicationConfiguration.IsDataChangeEventEnabled;
      var knitOutFrominvisibleRowList = new List<KnitOut>();
      try
      {

        for (int i = 0; i < spanRows.Length; i++)
        {
          var rowSpans = spanRows.ColorRow(i);

          if (rowIndex != null)
          {
            if (rowIndex[i] < 0)
              continue;
          }

          IRowData knitInAndOutRow;

          if (rowIndex != null)
            knitInAndOutRow = stateData.GetRowByIndex(rowIndex[i]);
          else
            knitInAndOutRow = stateData.GetRowByIndex(i);

          var mergedKnitInAndOuts = rowSpans.knitOut.ToList();
          mergedKnitInAndOuts.AddRange(knitOutFrominvisibleRowList.Where(item => item.DelayUnitlEndOfMultisystemRangeAtThisRow == i));
          knitOutFrominvisibleRowList.RemoveAll(item => item.DelayUnitlEndOfMultisystemRangeAtThisRow == i);

          foreach (var knitOut in mergedKnitInAndOuts)
          {
            if (knitOut.DelayUnitlEndOfMultisystemRangeAtThisRow != -1 && knitOut.DelayUnitlEndOfMultisystemRangeAtThisRow > i)
            {
              knitOutFrominvisibleRowList.Add(knitOut);
              continue;
            }

            var key = new Key16((ushort)knitOut.ColorIndex);
            var orgColor = knitOut.OriginalColor;

            // When the original design key's low byte equals the color index, the full design key
            // with its subcolor is written instead; 0x0341 with color 0x41 writes 0x0341.
            if ((orgColor & 0xff) == key.Key)
              key.Key = orgColor;

            KnitInAndOutInfo info = new KnitInAndOutInfo();
            info.ColorKey = key;
            info.FromColumn = (ushort)knitOut.FromCol;
            info.ToColumn = (ushort)knitOut.ToCol;
            info.CPTableEntry = knitOut.CpEntry;
            info.ValidWhenCarriageDirectionIsLeft = knitOut.validToTheLeft;
            info.ValidWhenCarriageDirectionIsRight = knitOut.validToTheRight;

            if (knitOut.knitOutDirection == KnitOutDirection.ToLeft)
              info.KnitOutDirection = KnittingDirection.ToLeft;
            else if (knitOut.knitOutDirection == KnitOutDirection.ToRight)
              info.KnitOutDirection = KnittingDirection.ToRight;
            else
              info.KnitOutDirection = KnittingDirection.Undefined;

            helper.Add(info);
          }

          var knitOutInfos = helper.ToArray();

          if (knitOutInfos.Length == 0)
          {
            if (knitInAndOutRow.KnitOutInfos != null)
              knitInAndOutRow.KnitOutInfos = null;
          }
          else
          {
            var knitOutArray = knitInAndOutRow.KnitOutInfos;

            // The comparison covers color, start column, CP entry, both validity flags and
            // direction in list order; ToColumn is not part of it.
            if (knitOutArray == null || knitOutArray.Length != knitOutInfos.Length)
            {
              knitInAndOutRow.KnitOutInfos = knitOutInfos;
            }
            else
            {
              bool done = false;
              for (int j = 0; j < knitOutInfos.Length; j++)
              {
                if (knitOutArray[j].ColorKey.Key != knitOutInfos[j].ColorKey.Key
                  || knitOutArray[j].FromColumn != knitOutInfos[j].FromColumn
                  || knitOutArray[j].CPTableEntry != knitOutInfos[j].CPTableEntry
                  || knitOutArray[j].ValidWhenCarriageDirectionIsLeft != knitOutInfos[j].ValidWhenCarriageDirectionIsLeft
                  || knitOutArray[j].ValidWhenCarriageDirectionIsRight != knitOutInfos[j].ValidWhenCarriageDirectionIsRight
                  || knitOutArray[j].KnitOutDirection != knitOutInfos[j].KnitOutDirection)
                {
                  done = true;
                  break;
                }
              }

              if (done)
                knitInAndOutRow.KnitOutInfos = knitOutInfos;
            }
          }
          helper.Clear();
        }
      }
      finally
      {
        ApplicationConfiguration.IsDataChangeEventEnabled = isDataChangeEventEnabled;
      }
    }

    #endregion

    /// <summary>
    /// State shared by one FindSpans run: read-only inputs, the output rows, the module dictionary
    /// filled during the scan, the atomic row counter and the carrier mask.
    /// </summary>
    internal class SpanCalculationInfo
    {
      internal readonly int numRows;
      internal readonly int numCols;
      internal readonly IStateDataBase recolorStateData;
      internal readonly int[] recolorStateIndexes;
      internal readonly int singlePatternRegionIndex;
      internal readonly ColorFactory cFactory;
      internal readonly ColorFactory cFactoryOfDesignState;
      internal readonly FindSpansInputRule ColorsInputRule;
      internal readonly IModuleCollection keDataPresenter;
      internal ConcurrentDictionary<ushort, ConnectionModuleData> moduleData;
      internal SpansOfSinglePattern collapsedRows;
      /// <summary>
      /// Starts at -1 and is advanced with Interlocked.Increment, so the first claimed row is 0.
      /// </summary>
      internal int rowIndex;
      /// <summary>
      /// Bit yc-65 is set when carrier yc is valid on the current machine, for yc 65..128, so all
      /// 64 bits of the ulong are used.
      /// </summary>
      internal ulong maskOfValidYarnCarriers;

      internal SpanCalculationInfo(IStateDataBase recolorStateData, int[] recolorStateIndexes, int singlePatternRegionIndex, ColorFactory cFactory, ColorFactory cFactoryOfDesignState, FindSpansInputRule colorsInputRule)
      {
        this.recolorStateData = recolorStateData;
        this.recolorStateIndexes = recolorStateIndexes;
        this.singlePatternRegionIndex = singlePatternRegionIndex;
        this.cFactory = cFactory;
        this.cFactoryOfDesignState = cFactoryOfDesignState;
        ColorsInputRule = colorsInputRule;

        // With a row index map the pattern has one row per map entry; otherwise one per state row.
        if (recolorStateIndexes != null)
          numRows = recolorStateIndexes.Length;
        else
          numRows = recolorStateData.Rows.Count();

        numCols = recolorStateData.NrOfNeedles;
        keDataPresenter = recolorStateData.FindModulesDataPresenter();
        collapsedRows = new SpansOfSinglePattern(numRows, numCols);

        IConfigurationData configurationData = recolorStateData.FindConfigurationData();
        collapsedRows.SetUseAutomaticKnitInOpositeSide(configurationData.IsAutomaticKnitInFromOppositeSide);

        moduleData = new ConcurrentDictionary<ushort, ConnectionModuleData>();
        rowIndex = -1;

        maskOfValidYarnCarriers = 0;
        for (int yc = 65; yc <= 128; yc++)
        {
          if (this.cFactory.ycTable[new Key16((ushort)yc)].IsValidForCurrentMachine)
            maskOfValidYarnCarriers |= 1UL << (yc - 65);
        }
      }
    }

    /// <summary>
    /// Tracks the latest use of one color in CreateKnitInAndOutNew: a non-null spanColor means the
    /// color is knitted in and waiting for a knit-out; span, CP entry and doNotKnitOut belong to
    /// that use.
    /// </summary>
    private class LastDataOfColor
    {
      internal LinkedYarnSegmentSpan.PerColorData spanColor;
      internal YarnSegmentSpan span;
      internal ITableItemRefColorParameter cpEnty;
      internal bool doNotKnitOut;

      internal LastDataOfColor(LinkedYarnSegmentSpan.PerColorData spanColor, YarnSegmentSpan span)
      {
        this.spanColor = spanColor;
        this.span = span;
      }

      public override string ToString()
      {
        return span?.ToString() + " " + spanColor.ExpandedColor.Color?.ToString();
      }
    }

    /// <summary>
    /// Chooses which needle arrays FindSpansParallel cuts spans on and which supply the design
    /// color keys.
    /// </summary>
    internal enum FindSpansInputRule
    {
      DesignColors = 0,
      YCColorsDesignColors = 1,
      DesignColorsYcColors = 2,
    }
  }
}
