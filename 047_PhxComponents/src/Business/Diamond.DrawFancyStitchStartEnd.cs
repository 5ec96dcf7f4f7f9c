/*
 * Draws fancy stitches at the start and end of a diamond's centre and break positions. It also
 * turns module ids or keys into cached FancyModule records and works out the total size a diamond
 * pattern needs. DrawFancyStitchStartEnd first resolves its three modules through
 * GetKeDataFromGuid. It then compares the colours of the current diamond, its left and right
 * neighbours and the diamond one row before to decide which edge stitches to draw. Each stitch is
 * passed to CopyData, either on a row of the pattern element or, for rows outside it, on a row of
 * patternElementAdditional. The resolver shares the dictGuidModuleDatas cache and the drawDiamond
 * flag with the drawing code, while GetNeededWidthAndHeight stands on its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Business
{
  partial class Diamond : IDiamond
  {
    #region draw fancy stitches start and end in diamonds ---------------------------------
    /// <summary>
    /// draw the fancy stitches from ke left and right outside the diamond
    /// </summary>
    /// <param name="patternElement">the overall pattern element which contents the diamonds</param>
    /// <param name="inRowIndex">in which in row index are now</param>
    /// <param name="column">the column position of the current repeat</param>
    /// <param name="height">the height number of the current repeat</param>
    /// <param name="width">the width of the single diamond</param>
    /// <param name="stepWidth">the repeat whidth</param>
    /// <param name="stepHeight">the repeat height</param>
    /// <param name="distanceWidth">the distance width</param>
    /// <param name="distanceHeight">the distance height</param>
    /// <param name="diamondDataDistanceHeight">the distance height of the diamond data</param>
    /// <param name="singleDiamondData">the current data of the diamond</param>
    /// <param name="singleDiamondDataPrev">the data of the previous diamond</param>
    /// <param name="singleDiamondDataNext">the data of the next diamond</param>
    /// <param name="singleDiamondDataBef">the data of the diamond, which is one row bevor to this current diamond</param>
    /// <param name="singleDiamondDataPrevBef">the data of the diamond before, which is one row bevor to this current diamond and one to left</param>
    /// <param name="singleDiamondDataNextBef">the data of the diamond after, which is one row bevor to this current diamond and one to right</param>
    /// <param name="isFirstDiamondInRow">memo, if the current diamond is the first in a row</param>
    /// <param name="isLastDiamondInRow">memo, if the current diamond is the last in a row</param>
    /// <param name="diamondContourValue">the contour factor</param>
    private void DrawFancyStitchStartEnd(Data.PatternData.KnittingElements.IPatternElementData patternElement
      , int inRowIndex
      , int column
      , int height
      , int width
      , int stepWidth
      , int stepHeight
      , int distanceWidth
      , int distanceHeight
      , int diamondDataDistanceHeight
      , Data.PatternData.Diamond.ISingleDiamondData singleDiamondData
      , Data.PatternData.Diamond.ISingleDiamondData singleDiamondDataPrev
      , Data.PatternData.Diamond.ISingleDiamondData singleDiamondDataNext
      , Data.PatternData.Diamond.ISingleDiamondData singleDiamondDataBef
      , Data.PatternData.Diamond.ISingleDiamondData singleDiamondDataPrevBef
      , Data.PatternData.Diamond.ISingleDiamondData singleDiamondDataNextBef
      , bool isFirstDiamondInRow
      , bool isLastDiamondInRow
      , Data.PatternData.Diamond.DiamondContourKind diamondContourValue)
    {
      // Drawing goes on only when an odd width comes with distanceWidth -1 or an even width with
      // -2. For example, width 9 needs -1 and width 10 needs -2; any other pairing returns before
      // anything is resolved or drawn.
      if ((-1 != distanceWidth) && (0 != (width & 1))) return;
      if ((-2 != distanceWidth) && (0 == (width & 1))) return;
      // Every later step reads or writes DiamondData, so a missing pattern element or missing
      // diamond data ends the call here.
      if (patternElement?.DiamondData is null) return;
      
      // This result gates every read of patternElementAdditional rows below; when it is false,
      // rows that fall outside the pattern element are skipped instead of drawn.
      var isValidAdditional = CheckSizeOfAdditionalFancyPatternElement(patternElement);

      // Resolves the first-row centre module. When it is found, its key replaces the id in this
      // diamond's data and in the shared DiamondData, so later diamonds meet the same key. The
      // shared value is written only when it differs, and drawDiamond is false only while that
      // write runs.
      FancyModule? tempFancyModule = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdCenterFirst);
      if (tempFancyModule != null)
      {
        singleDiamondData.FancyStitchIdCenterFirst = tempFancyModule.keKeyOrId;
        if (patternElement.DiamondData.CenterFancyStitchFirstElementKeyOrId != tempFancyModule.keKeyOrId)
        {
          this.drawDiamond = false;
          patternElement.DiamondData!.CenterFancyStitchFirstElementKeyOrId = tempFancyModule.keKeyOrId;
          this.drawDiamond = true;
        }
      }
      // Same resolution for the second-row centre module; a null result leaves the diamond's
      // stored id unchanged, and the second-row draws below then get a null module.
      FancyModule? tempFancyModuleSecond = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdCenterSecond);
      if (tempFancyModuleSecond != null)
      {
        singleDiamondData.FancyStitchIdCenterSecond = tempFancyModuleSecond.keKeyOrId;
        if (patternElement.DiamondData.CenterFancyStitchSecondElementKeyOrId != tempFancyModuleSecond.keKeyOrId)
        {
          this.drawDiamond = false;
          patternElement.DiamondData!.CenterFancyStitchSecondElementKeyOrId = tempFancyModuleSecond.keKeyOrId;
          this.drawDiamond = true;
        }
      }

      // Break-stitch flags for the left and right edge, split into the first and second row of a
      // two-row step.
      var drawLowerFirstLeft = false;
      var drawLowerSecondLeft = false;
      var drawLowerFirstRight = false;
      var drawLowerSecondRight = false;

      var drawFancyCenterFirst = false;
      // When the left neighbour already has a right-centre colour, this diamond draws its left
      // centre stitch only if the neighbour's centre colour matches one of the neighbour's left
      // border colours, which avoids drawing the shared stitch twice.
      if ((null != singleDiamondDataPrev) && (Data.Key16.Empty.Key != singleDiamondDataPrev.ColorCenterRightFirst.Key))
      {
        drawFancyCenterFirst = singleDiamondDataPrev.ColorCenterFirst.Key == singleDiamondDataPrev.ColorLeftLowerFirst.Key
            || singleDiamondDataPrev.ColorCenterFirst.Key == singleDiamondDataPrev.ColorLeftUpperFirst.Key;
      }
      else
      {// verhindert doppelzeichnung
        // With no left neighbour, or one without a right-centre colour, this diamond draws its own
        // left centre stitch unless its centre-left colour is Empty.
        drawFancyCenterFirst = true;
        if (Data.Key16.Empty.Key == singleDiamondData.ColorCenterLeftFirst.Key) drawFancyCenterFirst = false;
      }
      // If the centre stitch is drawn, the left break is wanted only where the centre-left colour
      // differs from both this diamond's left-lower colour and the left-upper colour of the
      // diamond one row before. A missing diamond above counts as Empty. If the centre stitch is
      // not drawn, the break is wanted by default.
      if (drawFancyCenterFirst)
      {
        var colorLeftUpperBef = (null != singleDiamondDataBef) ? singleDiamondDataBef.ColorLeftUpperFirst : Data.Key16.Empty;
        drawLowerFirstLeft = (singleDiamondData.ColorCenterLeftFirst.Key != singleDiamondData.ColorLeftLowerFirst.Key)
            && (singleDiamondData.ColorCenterLeftFirst.Key != colorLeftUpperBef.Key);
      }
      else
      {
        drawLowerFirstLeft = true;
      }
      // The break is dropped when both colours it would separate are Empty. For example, with no
      // diamond above and an Empty ColorLeftLowerFirst, it stays off even if the previous step
      // turned it on.
      if (drawLowerFirstLeft)
      {
        var colorLeftUpperBef = (null != singleDiamondDataBef) ? singleDiamondDataBef.ColorLeftUpperFirst : Data.Key16.Empty;
        if ((Data.Key16.Empty.Key == colorLeftUpperBef.Key) && (Data.Key16.Empty.Key == singleDiamondData.ColorLeftLowerFirst.Key))
          drawLowerFirstLeft = false;
      }
      
      // The second-row left decisions repeat the first-row logic using the Second colours.
      var drawFancyCenterSecond = false;
      if ((null != singleDiamondDataPrev) && (Data.Key16.Empty.Key != singleDiamondDataPrev.ColorCenterRightSecond.Key))
      {
        // The second row checks the previous diamond's own colours, as the first row does.
        drawFancyCenterSecond = singleDiamondDataPrev.ColorCenterSecond.Key == singleDiamondDataPrev.ColorLeftLowerSecond.Key
            || singleDiamondDataPrev.ColorCenterSecond.Key == singleDiamondDataPrev.ColorLeftUpperSecond.Key;
      }
      else
      {// verhindert doppelzeichnung
        drawFancyCenterSecond = true;
        if (Data.Key16.Empty.Key == singleDiamondData.ColorCenterLeftSecond.Key) drawFancyCenterSecond = false;
      }
      if (drawFancyCenterSecond)
      {
        var colorLeftUpperBef = (null != singleDiamondDataBef) ? singleDiamondDataBef.ColorLeftUpperSecond : Data.Key16.Empty;
        drawLowerSecondLeft = (singleDiamondData.ColorCenterLeftSecond.Key != singleDiamondData.ColorLeftLowerSecond.Key)
            && (singleDiamondData.ColorCenterLeftSecond.Key != colorLeftUpperBef.Key);
      }
      else
      {
        drawLowerSecondLeft = true;
      }
      if (drawLowerSecondLeft)
      {
        var colorLeftUpperBef = (null != singleDiamondDataBef) ? singleDiamondDataBef.ColorLeftUpperSecond : Data.Key16.Empty;
        if ((Data.Key16.Empty.Key == colorLeftUpperBef.Key) && (Data.Key16.Empty.Key == singleDiamondData.ColorLeftLowerSecond.Key))
          drawLowerSecondLeft = false;
      }
      
      // The right centre stitch starts as wanted when this diamond's centre colour differs from
      // both of its left colours. An Empty centre-right colour always cancels it. Otherwise, a
      // next diamond whose centre-left colour is Empty forces it on, because that neighbour will
      // not draw the shared spot; the last diamond (next is null) cannot be forced this way.
      var drawFancyCenterRightFirst = (singleDiamondData.ColorCenterFirst.Key != singleDiamondData.ColorLeftLowerFirst.Key)
            && (singleDiamondData.ColorCenterFirst.Key != singleDiamondData.ColorLeftUpperFirst.Key);
      if (Data.Key16.Empty.Key == singleDiamondData.ColorCenterRightFirst.Key)
      {
        drawFancyCenterRightFirst = false;
      }
      else if (!drawFancyCenterRightFirst && (null != singleDiamondDataNext) && (Data.Key16.Empty.Key == singleDiamondDataNext.ColorCenterLeftFirst.Key))
      {
        drawFancyCenterRightFirst = true;
      }
      // The right break follows the left-edge rule, using the right-lower colour and the
      // right-upper colour of the diamond one row before.
      if (drawFancyCenterRightFirst)
      {
        var colorRightUpperBef = (null != singleDiamondDataBef) ? singleDiamondDataBef.ColorRightUpperFirst : Data.Key16.Empty;
        drawLowerFirstRight = (singleDiamondData.ColorCenterRightFirst.Key != singleDiamondData.ColorRightLowerFirst.Key)
            && (singleDiamondData.ColorCenterRightFirst.Key != colorRightUpperBef.Key);
      }
      else
      {
        drawLowerFirstRight = true;
      }
      // Dropped when both right-edge colours it would separate are Empty.
      if (drawLowerFirstRight)
      {
        var colorRightUpperBef = (null != singleDiamondDataBef) ? singleDiamondDataBef.ColorRightUpperFirst : Data.Key16.Empty;
        if ((Data.Key16.Empty.Key == colorRightUpperBef.Key) && (Data.Key16.Empty.Key == singleDiamondData.ColorRightLowerFirst.Key))
          drawLowerFirstRight = false;
      }

      // The second-row right decisions mirror the first-row ones with the Second colours.
      var drawFancyCenterRightSecond = (singleDiamondData.ColorCenterSecond.Key != singleDiamondData.ColorLeftLowerSecond.Key)
          && (singleDiamondData.ColorCenterSecond.Key != singleDiamondData.ColorLeftUpperSecond.Key);
      if (Data.Key16.Empty.Key == singleDiamondData.ColorCenterRightSecond.Key)
      {
        drawFancyCenterRightSecond = false;
      }
      else if (!drawFancyCenterRightSecond && (null != singleDiamondDataNext) && (Data.Key16.Empty.Key == singleDiamondDataNext.ColorCenterLeftSecond.Key))
      {
        drawFancyCenterRightSecond = true;
      }
      if (drawFancyCenterRightSecond)
      {
        var colorRightUpperBef = (null != singleDiamondDataBef) ? singleDiamondDataBef.ColorRightUpperSecond : Data.Key16.Empty;
        drawLowerSecondRight = (singleDiamondData.ColorCenterRightSecond.Key != singleDiamondData.ColorRightLowerSecond.Key)
            && (singleDiamondData.ColorCenterRightSecond.Key != colorRightUpperBef.Key);
      }
      else
      {
        drawLowerSecondRight = true;
      }
      if (drawLowerSecondRight)
      {
        var colorRightUpperBef = (null != singleDiamondDataBef) ? singleDiamondDataBef.ColorRightUpperSecond : Data.Key16.Empty;
        if ((Data.Key16.Empty.Key == colorRightUpperBef.Key) && (Data.Key16.Empty.Key == singleDiamondData.ColorRightLowerSecond.Key))
          drawLowerSecondRight = false;
      }
      
      // Resolves the break module the same way as the centre modules. All four break positions use
      // it, and a null result is passed to CopyData as is.
      var tempFancyModuleBreak = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchBreak);
      if (tempFancyModuleBreak != null)
      {
        singleDiamondData.FancyStitchBreak = tempFancyModuleBreak.keKeyOrId;
        if (patternElement.DiamondData.FancyStitchBreakElementKeyOrId != tempFancyModuleBreak.keKeyOrId)
        {
          this.drawDiamond = false;
          patternElement.DiamondData!.FancyStitchBreakElementKeyOrId = tempFancyModuleBreak.keKeyOrId;
          this.drawDiamond = true;
        }
      }

      // A positive distanceHeight pushes the repeat down by that many rows, and the skipped rows
      // are filled at the end of the method. Example: inRowIndex 10 and distanceHeight 3 give
      // rowBase 13, leaving rows 10 to 12 as the gap.
      var particularMatchOffset = (0 < distanceHeight) ? distanceHeight : 0;
      var rowBase = inRowIndex + particularMatchOffset;
      var rowTemp = rowBase;
      // A negative diamondDataDistanceHeight shortens the drawn rows. Example: rowBase 13, height
      // 8 and -2 give endRow 19 instead of 21.
      var endRow = (diamondDataDistanceHeight < 0) ? (rowTemp + height + diamondDataDistanceHeight) : (rowTemp + height);
      // Counts the steps between the two edges, rounded down to an even number. Example: width 10
      // and stepWidth 1 give 9, which becomes 8; half of 8 times stepWidth is 4, so the right edge
      // lies 8 columns right of column.
      var numStitches = ((width - stepWidth) / stepWidth);
      if (0 != (1 & numStitches)) numStitches--;
      var numBreakStartElement = stepWidth * numStitches / 2;
      // The right-edge column sits two half-spans to the right; the right centre stitch and the
      // right break both use it.
      var columnOffsetRight = column + numBreakStartElement + numBreakStartElement;
      var doubleHeightForcorrectOffset = false /* other version: (Data.PatternData.Diamond.DiamondContourKind.CW == diamondContourValue) || (Data.PatternData.Diamond.DiamondContourKind.CCW == diamondContourValue) */ ? 2 : 1;
      var rowIndexForPatternData = 0;

      // This first pass draws the right centre stitch on the first row of the repeat, and on the
      // second row as well when stepHeight is 2.
      for (; 0 < doubleHeightForcorrectOffset; doubleHeightForcorrectOffset--)
      {
        if (rowTemp >= endRow) break;

        // Rows outside the pattern element are mapped into patternElementAdditional. A negative
        // row counts back from its end, so -2 with 20 rows gives 18. A row past the end counts
        // from its start, so 22 with 20 rows gives 2.
        if (0 > rowTemp)
        {
          rowIndexForPatternData = patternElementAdditional.StateData.NrOfRows - int.Abs(rowTemp);
        }
        else if (rowTemp >= patternElement.StateData.NrOfRows)
        {
          rowIndexForPatternData = rowTemp - patternElement.StateData.NrOfRows;
        }

        Data.PatternData.State.IRowData rowDataCenter2;
        // Draws only when the right centre flag is set and the centre-right colour is not Empty;
        // the stitch goes one column wide at columnOffsetRight.
        if (drawFancyCenterRightFirst && (Data.Key16.Empty.Key != singleDiamondData.ColorCenterRightFirst.Key))
        {
          // Out-of-range rows are written into the additional element, and only when it passed the
          // size check and the mapped index lies inside it.
          if ((0 > rowTemp) || (rowTemp >= patternElement.StateData.NrOfRows))
          {
            if (isValidAdditional && (rowIndexForPatternData < patternElementAdditional.StateData.NrOfRows))
            {
              Data.PatternData.State.IRowData rowDataCenter = patternElementAdditional.StateData.GetRowByIndex(rowIndexForPatternData);
              CopyData(rowDataCenter,
                columnOffsetRight,
                1,
                singleDiamondData.ColorCenterRightFirst,
                singleDiamondData.NaCenterFirst,
                singleDiamondData.NaCenterFirstRear,
                tempFancyModule, true,
                Data.PatternData.Diamond.DiamondDataArray.FancyCenterRightFirst);
            }
          }
          else
          {
            rowDataCenter2 = patternElement.StateData.GetRowByIndex(rowTemp);
            CopyData(rowDataCenter2,
              columnOffsetRight,
              1,
              singleDiamondData.ColorCenterRightFirst,
              singleDiamondData.NaCenterFirst,
              singleDiamondData.NaCenterFirstRear,
              tempFancyModule, true,
              Data.PatternData.Diamond.DiamondDataArray.FancyCenterRightFirst);
          }
        }
        // With a two-row step, the next row carries the second centre colour and module. Both
        // rowTemp and the mapped index move on together, and drawing stops at endRow.
        if (2 == stepHeight)
        {
          rowTemp++;
          if (rowTemp >= endRow) break;

          rowIndexForPatternData++;
          // In-range rows for the second colour are also limited to rows below rowBase + height,
          // so a shortened endRow cannot let this row spill past the repeat.
          if (drawFancyCenterRightSecond && (Data.Key16.Empty.Key != singleDiamondData.ColorCenterRightSecond.Key))
          {
            if ((0 > rowTemp) || (rowTemp >= patternElement.StateData.NrOfRows))
            {
              if (isValidAdditional && (rowIndexForPatternData < patternElementAdditional.StateData.NrOfRows))
              {
                Data.PatternData.State.IRowData rowDataCenter = patternElementAdditional.StateData.GetRowByIndex(rowIndexForPatternData);
                CopyData(rowDataCenter,
                  columnOffsetRight,
                  1,
                  singleDiamondData.ColorCenterRightSecond,
                  singleDiamondData.NaCenterSecond,
                  singleDiamondData.NaCenterSecondRear,
                  tempFancyModuleSecond, false,
                  Data.PatternData.Diamond.DiamondDataArray.FancyCenterRightSecond);
              }
            }
            else if (rowTemp < (rowBase + height))
            {
              rowDataCenter2 = patternElement.StateData.GetRowByIndex(rowTemp);
              CopyData(rowDataCenter2,
                columnOffsetRight,
                1,
                singleDiamondData.ColorCenterRightSecond,
                singleDiamondData.NaCenterSecond,
                singleDiamondData.NaCenterSecondRear,
                tempFancyModuleSecond, false,
                Data.PatternData.Diamond.DiamondDataArray.FancyCenterRightSecond);
            }
          }
        }

        rowTemp = rowBase + height - 1;
        if (2 == stepHeight)
          rowTemp--; // Zeile2
        rowIndexForPatternData = 0;
      } // for

      if (false /* other version: (Data.PatternData.Diamond.DiamondContourKind.CW == diamondContourValue) || (Data.PatternData.Diamond.DiamondContourKind.CCW == diamondContourValue) */)
      {
        doubleHeightForcorrectOffset = 2;
      } // if
      else
      {
        doubleHeightForcorrectOffset = 1;
      } // else

      // The second pass starts again at rowBase and draws break stitches from the break module,
      // with an Empty colour and Undefined needle actions.
      rowIndexForPatternData = 0;
      rowTemp = rowBase;
      var colOffset = column;
      for (; 0 < doubleHeightForcorrectOffset; doubleHeightForcorrectOffset--)
      {
        if (rowTemp >= endRow) break;

        if (0 > rowTemp)
        {
          rowIndexForPatternData = patternElementAdditional.StateData.NrOfRows - int.Abs(rowTemp);
        }
        else if (rowTemp >= patternElement.StateData.NrOfRows)
        {
          rowIndexForPatternData = rowTemp - patternElement.StateData.NrOfRows;
        }

        // Breaks go one column inside each edge: the left one at column + 1 and the right one at
        // columnOffsetRight - 1. With column 0 and a right edge at 8, they land at columns 1 and
        // 7.
        const int column_offset_one = 1;
        if ((rowTemp < 0) || (rowTemp >= patternElement.StateData.NrOfRows))
        {
          if (isValidAdditional && (rowIndexForPatternData < patternElementAdditional.StateData.NrOfRows))
          {
            var rowDataCenter = patternElementAdditional.StateData.GetRowByIndex(rowIndexForPatternData);
            // The first diamond in a row gets no left break and the last gets no right break,
            // because there is no neighbouring diamond on that side.
            if (drawLowerFirstLeft && (!isFirstDiamondInRow))
            {
              CopyData(rowDataCenter,
                colOffset + column_offset_one,
                column_offset_one,
                Data.Key16.Empty,
                Data.PatternData.State.NeedleActionId.Undefined,
                Data.PatternData.State.NeedleActionId.Undefined,
                tempFancyModuleBreak, true,
                Data.PatternData.Diamond.DiamondDataArray.Undefined);
            }
            if (drawLowerFirstRight && (!isLastDiamondInRow))
            {
              CopyData(rowDataCenter,
                columnOffsetRight - column_offset_one,
                column_offset_one,
                Data.Key16.Empty,
                Data.PatternData.State.NeedleActionId.Undefined,
                Data.PatternData.State.NeedleActionId.Undefined,
                tempFancyModuleBreak, true,
                Data.PatternData.Diamond.DiamondDataArray.Undefined);
            }
          }
        }
        else
        {
          var rowDataCenter2 = patternElement.StateData.GetRowByIndex(rowTemp);
          if (drawLowerFirstLeft && (!isFirstDiamondInRow))
          {
            CopyData(rowDataCenter2,
              colOffset + column_offset_one,
              column_offset_one,
              Data.Key16.Empty,
              Data.PatternData.State.NeedleActionId.Undefined,
              Data.PatternData.State.NeedleActionId.Undefined,
              tempFancyModuleBreak, true,
              Data.PatternData.Diamond.DiamondDataArray.Undefined);
          }
          if (drawLowerFirstRight && (!isLastDiamondInRow))
          {
            CopyData(rowDataCenter2,
              columnOffsetRight - column_offset_one,
              column_offset_one,
              Data.Key16.Empty,
              Data.PatternData.State.NeedleActionId.Undefined,
              Data.PatternData.State.NeedleActionId.Undefined,
              tempFancyModuleBreak, true,
              Data.PatternData.Diamond.DiamondDataArray.Undefined);
          }
        }
        // The second row of a two-row step uses the Second break flags; out-of-range rows and the
        // rowBase + height limit are handled as in the first pass.
        if (2 == stepHeight)
        {
          rowTemp++;
          if (rowTemp >= endRow) break;

          rowIndexForPatternData++;

          if ((0 > rowTemp) || (rowTemp >= patternElement.StateData.NrOfRows))
          {
            if (isValidAdditional && (rowIndexForPatternData < patternElementAdditional.StateData.NrOfRows))
            {
              var rowDataCenter = patternElementAdditional.StateData.GetRowByIndex(rowIndexForPatternData);
              if (drawLowerSecondLeft && (!isFirstDiamondInRow))
              {
                CopyData(rowDataCenter,
                  colOffset + column_offset_one,
                  column_offset_one,
                  Data.Key16.Empty,
                  Data.PatternData.State.NeedleActionId.Undefined,
                  Data.PatternData.State.NeedleActionId.Undefined,
                  tempFancyModuleBreak, true,
                  Data.PatternData.Diamond.DiamondDataArray.Undefined);
              }
              if (drawLowerSecondRight && (!isLastDiamondInRow))
              {
                CopyData(rowDataCenter,
                  columnOffsetRight - column_offset_one,
                  column_offset_one,
                  Data.Key16.Empty,
                  Data.PatternData.State.NeedleActionId.Undefined,
                  Data.PatternData.State.NeedleActionId.Undefined,
                  tempFancyModuleBreak, true,
                  Data.PatternData.Diamond.DiamondDataArray.Undefined);
              }
            }
          }
          else if (rowTemp < (rowBase + height))
          {
            var rowDataCenter2 = patternElement.StateData.GetRowByIndex(rowTemp);
            if (drawLowerSecondLeft && (!isFirstDiamondInRow))
            {
              CopyData(rowDataCenter2,
                colOffset + column_offset_one,
                column_offset_one,
                Data.Key16.Empty,
                Data.PatternData.State.NeedleActionId.Undefined,
                Data.PatternData.State.NeedleActionId.Undefined,
                tempFancyModuleBreak, true,
                Data.PatternData.Diamond.DiamondDataArray.Undefined);
            }
            if (drawLowerSecondRight && (!isLastDiamondInRow))
            {
              CopyData(rowDataCenter2,
                columnOffsetRight - column_offset_one,
                column_offset_one,
                Data.Key16.Empty,
                Data.PatternData.State.NeedleActionId.Undefined,
                Data.PatternData.State.NeedleActionId.Undefined,
                tempFancyModuleBreak, true,
                Data.PatternData.Diamond.DiamondDataArray.Undefined);
            }
          }
        }
        rowTemp = rowBase + height - 1;
        if (2 == stepHeight)
          rowTemp--; // Zeile2
        rowIndexForPatternData = 0;
      } // for

      // Without a positive vertical gap there are no skipped rows to fill.
      if (0 >= particularMatchOffset) return;

      // Fills the gap rows from inRowIndex up to rowBase with the same right centre stitch and
      // break stitches. With stepHeight 2, first and second rows alternate. Example: a gap of 3
      // gives first-row stitches at rows 0 and 2 of the gap and second-row stitches at row 1.
      rowTemp = rowBase - particularMatchOffset;
      while (rowTemp < rowBase)
      {
        var rowDataDistance = patternElement.StateData.GetRowByIndex(rowTemp);

        if (drawFancyCenterRightFirst && (Data.Key16.Empty.Key != singleDiamondData.ColorCenterRightFirst.Key))
        {
          CopyData(rowDataDistance,
            columnOffsetRight,
            1,
            singleDiamondData.ColorCenterRightFirst,
            singleDiamondData.NaCenterFirst,
            singleDiamondData.NaCenterFirstRear,
            tempFancyModule, true,
            Data.PatternData.Diamond.DiamondDataArray.FancyCenterRightFirst);
        }
        if (drawLowerFirstLeft && (!isFirstDiamondInRow))
        {
          CopyData(rowDataDistance,
            colOffset + 1,
            1,
            Data.Key16.Empty,
            Data.PatternData.State.NeedleActionId.Undefined,
            Data.PatternData.State.NeedleActionId.Undefined,
            tempFancyModuleBreak, true,
            Data.PatternData.Diamond.DiamondDataArray.Undefined);
        }
        if (drawLowerFirstRight && (!isLastDiamondInRow))
        {
          CopyData(rowDataDistance,
            columnOffsetRight - 1,
            1,
            Data.Key16.Empty,
            Data.PatternData.State.NeedleActionId.Undefined,
            Data.PatternData.State.NeedleActionId.Undefined,
            tempFancyModuleBreak, true,
            Data.PatternData.Diamond.DiamondDataArray.Undefined);
        }

        // The loop also ends partway through a step when the gap height is odd, so no second row
        // is drawn at rowBase.
        rowTemp++;
        if (rowTemp >= rowBase)
          break;
        if (2 == stepHeight)
        { // Zeile2
          rowDataDistance = patternElement.StateData.GetRowByIndex(rowTemp);
          if (drawFancyCenterRightSecond && (Data.Key16.Empty.Key != singleDiamondData.ColorCenterRightSecond.Key))
          {
            CopyData(rowDataDistance,
              columnOffsetRight,
              1,
              singleDiamondData.ColorCenterRightSecond,
              singleDiamondData.NaCenterSecond,
              singleDiamondData.NaCenterSecondRear,
              tempFancyModuleSecond, false,
              Data.PatternData.Diamond.DiamondDataArray.FancyCenterRightSecond);
          }
          if (drawLowerSecondLeft && (!isFirstDiamondInRow))
          {
            CopyData(rowDataDistance,
              colOffset + 1,
              1,
              Data.Key16.Empty,
              Data.PatternData.State.NeedleActionId.Undefined,
              Data.PatternData.State.NeedleActionId.Undefined,
              tempFancyModuleBreak, true,
              Data.PatternData.Diamond.DiamondDataArray.Undefined);
          }
          if (drawLowerSecondRight && (!isLastDiamondInRow))
          {
            CopyData(rowDataDistance,
              columnOffsetRight - 1,
              1,
              Data.Key16.Empty,
              Data.PatternData.State.NeedleActionId.Undefined,
              Data.PatternData.State.NeedleActionId.Undefined,
              tempFancyModuleBreak, true,
              Data.PatternData.Diamond.DiamondDataArray.Undefined);
          }

          rowTemp++;
        }
      } // while
    }

    /// <summary>
    /// Turns a key-or-id into a FancyModule. A module found by key is only looked up; a module
    /// given by id is first localized into the pattern's module collection. Results are cached by
    /// module id. It returns null when no id, module, tile or row-overwrite design row can be
    /// found.
    /// </summary>
    private FancyModule? GetKeDataFromGuid(
      Data.PatternData.KnittingElements.IPatternElementData patternElement,
      Data.PatternData.UnionKeKeyOrId keKeyOrId)
    {
      // An empty key-or-id never resolves to a module.
      if (keKeyOrId.IsEmpty) return null;
      Data.PatternData.KnittingElements.IRegionizedModuleData? regionizedModule = null;

      // The key is read for the element's knitting technology, unmirrored; the lookup by key below
      // uses it.
      Data.KeKey16 keKey16 = keKeyOrId.GetKeKey(patternElement.MetaData.KnittingTechnology, Data.PatternData.MirrorKind.NotMirrored);
      var guid1 = keKeyOrId.Id;
      var isKeyFoundInRegionizedProperty = true;

      // A key without an id is resolved through the regionized module registered under that key.
      // Its id becomes guid1, and the flag is cleared so that no localizing happens later.
      if (keKeyOrId.IsKey && (Guid.Empty == guid1))
      {
        regionizedModule = patternElement.StateData.PatternProject.ModuleCollection.GetRegionizedModule(keKey16);
        var guid2 = regionizedModule?.Id;
        guid1 = guid2 ?? Guid.Empty;
        isKeyFoundInRegionizedProperty = false;
      }

      // A key with no registered module, or an id that is empty, ends the search.
      if (Guid.Empty == guid1) return null;

      // A cached entry is returned only while some region host in the module collection still has
      // this id; otherwise the entry is dropped and built again.
      if (this.dictGuidModuleDatas.TryGetValue(guid1, out var theModuleData))
      {
        if (patternElement.StateData.PatternProject.ModuleCollection.ModuleRegionHosts.Any(host => host.Id == guid1))
          return theModuleData;
        this.dictGuidModuleDatas.Remove(guid1);
      }
      // Fetches the module data by id; a null result means there is nothing to build from.
      this.sharedMethods.GetKeDataFromGuid(guid1, out Data.PatternData.KnittingElements.IModuleData? kn1);

      if (kn1 == null)
      {
        return null;
      }

      // Only modules reached by id are localized. The call runs with the transaction resumed, and
      // the transaction is paused again only if resuming reported true. The regionized module is
      // then looked up by the localized element's key.
      switch (isKeyFoundInRegionizedProperty)
      {
        case true:
          Data.PatternData.KnittingElements.IModuleData kn12;
          // drawDiamond stays false for the whole localization and is set back to true after the
          // regionized lookup.
          this.drawDiamond = false;
          var flag1 =
            Data.TransactionManagerInstance.ResumeTransaction();
          this.localizer.LocalizeKnittingElement(kn1, patternElement.StateData.PatternProject.ModuleCollection, out kn12, true);
          if (flag1)
          {
            Data.TransactionManagerInstance.PauseTransaction();
          }
          regionizedModule =
            patternElement.StateData.PatternProject.ModuleCollection.GetRegionizedModule(
              kn12.Key);
          this.drawDiamond = true;
          break;
      }
      // Uses the first tile covering all rows of the regionized module; a missing module, tile or
      // row list returns null.
      var keTile =
        regionizedModule?.GetTilesOfKe(0, regionizedModule.StateData.NrOfRows - 1).FirstOrDefault();
      var array = keTile?.RowList?.ToArray();

      if (array is null)
      {
        return null;
      }
      // The first row marked as a row overwrite becomes the first design row; without one there is
      // no FancyModule.
      var index1 = Array.FindIndex(array, i => i.SymbolId.IsExecuteRowOverwriteOrRowOverwriteRef());

      if (-1 == index1)
        return null;

      // The second design row is the next such row after the first and is -1 when there is none.
      var index2 = Array.FindIndex(array, index1 + 1, (
         i => i.SymbolId.IsExecuteRowOverwriteOrRowOverwriteRef()));

      var fancyModule = new FancyModule
      {
        regionizedModule = regionizedModule,
        keTile = keTile,
        firstDesignRowIndex = index1,
        secondDesignRowIndex = index2
      };
      Data.KeKey16 keKey162 = regionizedModule.Key;
      // The stored key is the regionized module's unflagged key, and DrawFancyStitchStartEnd
      // writes that key back into the diamond data.
      fancyModule.keKeyOrId = new Data.PatternData.UnionKeKeyOrId(keKey162.UnFlaggedKey);
      var fancyModule2 = fancyModule;
      // Cached under the id, which is either the one given or the one found through the key, so
      // the next lookup for that id can return it directly.
      this.dictGuidModuleDatas.Add(guid1, fancyModule2);

      return fancyModule2;
    }
    #endregion

    /// <summary>
    /// Berechnung der benötigten Breite und Höhe
    /// </summary>
    private bool GetNeededWidthAndHeight(
      Data.PatternData.Diamond.IDiamondData diamondData,
      out ushort repeatHeightStitches, out int neededWidth, out int neededHeight)
    {
      neededWidth = 0;
      neededHeight = 0;

      // Derives the repeat height from the repeat width, the class step sizes and the contour
      // kind; zero height means no valid size, and the outputs stay at 0.
      repeatHeightStitches = GetRepeatHeightInStitches(diamondData.RepeatWidthInStitches,
        this.theStepWidth, this.theStepHeight, diamondData.DiamondContourValue);

      if (0 >= repeatHeightStitches)
        return false;

      // Gaps lie only between repeats, so n repeats have n - 1 gaps.
      var distWidth = diamondData.DistanceHorizontal * (diamondData.RepeatCountHorizontal - 1);
      var distHeight = diamondData.DistanceVertical * (diamondData.RepeatCountVertical - 1);

      // The horizontal fancy-stitch offset widens the area by its absolute value, whether it
      // points left or right.
      var offsetHorizontalOverall = short.Abs(diamondData.OffsetFancyStitchHorizontal);

      // Example: repeat width 12, 3 repeats, horizontal distance 2 and offset -1 give 36 + 4 + 1 =
      // 41 stitches.
      neededWidth = diamondData.RepeatWidthInStitches * diamondData.RepeatCountHorizontal
        + distWidth + offsetHorizontalOverall;
      // Example: repeat height 10, 2 repeats and vertical distance 3 give 20 + 3 = 23 rows.
      neededHeight = repeatHeightStitches * diamondData.RepeatCountVertical + distHeight;

      return true;
    }
  }
}
