/*
 * Writes the outline of one diamond into the rows of a pattern element, one stitch cell at a time,
 * using the fancy stitch, colour and needle actions set for each edge in ISingleDiamondData. It
 * works in a fixed order: left lower edge, left upper edge, centre point with optional break
 * stitches beside it, right lower edge, right upper edge, then, when there is vertical spacing
 * above the diamond, the two lower edges are drawn upward through that gap. Rows that fall outside
 * the element are written into the patternElementAdditional field instead, and that range is
 * inserted at the end. Each edge also stores its resolved fancy-stitch key back into
 * singleDiamondData and the element's DiamondData.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    internal partial class Diamond : IDiamond
    {
        /// <summary>
        /// Draws a diamond of the given height and width whose top-left cell is at (inRowIndex +
        /// positive distanceHeight, column). Worked example with stepHeight 2, stepWidth 1, width
        /// 5, height 8, row 0 and column 10: the left lower edge fills rows 0–1 at column 10 and
        /// rows 2–3 at column 11. The centre fills rows 4–5 at column 12. The left upper edge fills
        /// rows 6–7 at column 11. The right lower edge fills rows 0–1 at column 14 and rows 2–3 at
        /// column 13. The right upper edge fills rows 6–7 at column 13.
        /// </summary>
        private void DrawFancyStitch(IPatternElementData patternElement, int inRowIndex, int column, int height, int width, int stepWidth, int stepHeight, int distanceWidth, int distanceHeight, int diamondDataDistanceWidth, int diamondDataDistanceHeight, ISingleDiamondData singleDiamondData, bool isFirstDiamondInRow)
        {
            // With no element or no diamond settings there is nothing to draw. The method returns
            // before any key is written back or any row is touched.
            if (null == patternElement?.DiamondData)
            {
                return;
            }

            // The colours, needle actions and fancy-stitch ids for every edge are read from
            // singleDiamondData, so a null value ends the call.
            if (null == singleDiamondData)
            {
                return;
            }

            // These locals start with the left-lower set. Each later section reassigns them to its
            // own edge, so the names keep saying "LeftLower" even while the upper, centre and
            // right edges are drawn.
            var colorLeftLowerFirst = singleDiamondData.ColorLeftLowerFirst;
            var colorLeftLowerSecond = singleDiamondData.ColorLeftLowerSecond;
            NeedleActionId naLeftLowerFirst = singleDiamondData.NaLeftLowerFirst;
            NeedleActionId naLeftLowerFirstRear = singleDiamondData.NaLeftLowerFirstRear;
            NeedleActionId naLeftLowerSecond = singleDiamondData.NaLeftLowerSecond;
            NeedleActionId naLeftLowerSecondRear = singleDiamondData.NaLeftLowerSecondRear;
            // Resolves the stored fancy-stitch id to the module used for the stitch cells. A null
            // result leaves the stored ids untouched, and the null module is still passed on to
            // CopyData.
            FancyModule keDataLeftLowerFirstNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdLeftLowerFirst);
            if (null != keDataLeftLowerFirstNr)
            {
                // Replaces the id in the diamond settings with the resolved module's key. Later
                // lookups on the same field therefore see that key.
                singleDiamondData.FancyStitchIdLeftLowerFirst = keDataLeftLowerFirstNr.keKeyOrId;

                // The element's DiamondData keeps one key per edge and row (first/second).
                // drawDiamond is held false while the key is written and set true afterwards, so
                // after any change it ends up true. The same block repeats for every edge and for
                // the break stitch.
                if (patternElement.DiamondData.LeftDownFancyStitchFirstElementKeyOrId != keDataLeftLowerFirstNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.LeftDownFancyStitchFirstElementKeyOrId = keDataLeftLowerFirstNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            // Resolves the stitch for the second row of each two-row step. Only the second-row
            // CopyData calls, which run when stepHeight is 2, use it.
            FancyModule keDataLeftLowerSecondNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdLeftLowerSecond);
            if (null != keDataLeftLowerSecondNr)
            {
                singleDiamondData.FancyStitchIdLeftLowerSecond = keDataLeftLowerSecondNr.keKeyOrId;

                if (patternElement.DiamondData.LeftDownFancyStitchSecondElementKeyOrId != keDataLeftLowerSecondNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.LeftDownFancyStitchSecondElementKeyOrId = keDataLeftLowerSecondNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            // isFirstDiamond and the two array selectors affect only the first column of the left
            // lower edge. The loop body restores the plain left-lower values after its first pass.
            var isFirstDiamond = true;
            var diamondDataArrayFirst = DiamondDataArray.FancyLeftLowerFirst;
            var diamondDataArraySecond = DiamondDataArray.FancyLeftLowerSecond;
            // The first diamond in a row always starts with the plain left-lower arrays and
            // colours.
            if (!isFirstDiamondInRow)
            {
                // Applies when distanceWidth is -1 with an odd width, or -2 with an even width.
                // Example: width 7 with distanceWidth -1 matches, and width 8 with distanceWidth
                // -1 does not. In these cases the first column of the left edge takes the
                // centre-left colours and arrays.
                if ((-1 == distanceWidth && ((0 != (width % 2)))) ||
                    (-2 == distanceWidth && 0 == (width % 2)))
                {
                    diamondDataArrayFirst = DiamondDataArray.FancyCenterLeftFirst;
                    diamondDataArraySecond = DiamondDataArray.FancyCenterLeftSecond;

                    colorLeftLowerFirst = singleDiamondData.ColorCenterLeftFirst;
                    colorLeftLowerSecond = singleDiamondData.ColorCenterLeftSecond;

                    // If either centre-left colour is the empty key, the first column of the left
                    // lower edge is skipped entirely, in both the element rows and the additional
                    // rows.
                    if ((Key16.Empty.Key == colorLeftLowerFirst.Key) ||
                        (Key16.Empty.Key == colorLeftLowerSecond.Key))
                    {
                        isFirstDiamond = false;
                    }
                }
            }

            var edgeCorrectionOne = 0;
            if (false /* other version: (DiamondContourKind.HalfRhombPattern == patternElement.DiamondData.DiamondContourValue ||
                DiamondContourKind.HalfRhombPatternA == patternElement.DiamondData.DiamondContourValue) */ &&
                2 == stepHeight)
            {
                edgeCorrectionOne = 1;
            }

            // Decides once whether rows outside the element may be written to
            // patternElementAdditional. The same result gates every out-of-range write below and
            // the final InsertTheAdditionalRange call.
            bool isPossibleToInsertAdditionalElement = CheckSizeOfAdditionalFancyPatternElement(patternElement);

            // A positive distanceHeight pushes the diamond down by that many rows. The skipped
            // rows are filled later by the gap block at the end of the method. Zero or negative
            // values leave the start row at inRowIndex.
            var diamondSpaceW = 0 < distanceHeight ? distanceHeight : 0;
            var actualRowIndex = inRowIndex + diamondSpaceW;
            var currentRowIndex = actualRowIndex;

            // A negative diamondDataDistanceHeight trims that many rows off the bottom. Example:
            // height 10 with -2 stops every edge loop before actualRowIndex + 8. Zero or positive
            // values keep the full height.
            var lastRowIndex = diamondDataDistanceHeight < 0 ? actualRowIndex + height + diamondDataDistanceHeight : actualRowIndex + height;
            // lastColumn works the same way for width. Every CopyData call is skipped when its
            // target column is at or beyond this limit, which includes the break stitches at
            // currentColumn + 1.
            var lastColumn = diamondDataDistanceWidth < 0 ? column + width + diamondDataDistanceWidth : column + width;

            // Counts how many whole steps fit beyond the first one across the width. An odd count
            // is lowered by one so the centre falls on a whole step. Example: width 10, stepWidth
            // 1 gives 9, which becomes 8.
            var diffWidth = (width - stepWidth) / stepWidth;
            if (0 != (diffWidth & 0x1))
            {
                diffWidth -= 1;
            }

            // Half of the evened step span, in columns. Example: width 10, stepWidth 2 gives
            // diffWidth 4 and xModStart 4. The centre column is then column + 4 and the right
            // lower edge starts at column + 8.
            var xModStart = stepWidth * diffWidth / 2;

            var commonColumn = column + xModStart;

            var currentColumn = column;
            // Index into patternElementAdditional's rows, advanced each time a row outside the
            // element is consumed. The left lower loop starts it at 0, while the upper and centre
            // sections derive it from their start row.
            var plusORMinusForLeft = 0;

            // Left lower edge: walks down from the diamond's top row to about half the height, one
            // column to the right per step. Each step covers one row, or two rows when stepHeight
            // is 2. The walk also stops at lastRowIndex.
            while ((currentRowIndex < (actualRowIndex + height / 2) - edgeCorrectionOne) && (currentRowIndex < lastRowIndex))
            {
                // A row index below zero or past the element's rows lies outside the element. It
                // is routed to patternElementAdditional instead of the element's StateData.
                if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                {
                    if (isFirstDiamond && isPossibleToInsertAdditionalElement)
                    {
                        // Additional rows beyond that element's row count are skipped, but the row
                        // counters still advance so the edge stays aligned.
                        if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                        {
                            var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                            if (currentColumn < lastColumn)
                            {
                                // The trailing true marks a first-row cell of a step. The matching
                                // second-row call passes false together with the second colour,
                                // needle actions and stitch.
                                CopyData(rowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, diamondDataArrayFirst);
                            }
                        }
                    }
                    // Both counters move even when nothing was written, so row position and
                    // additional-row position stay in step.
                    currentRowIndex++;
                    plusORMinusForLeft++;

                    // With stepHeight 2 the same column also gets the next row, drawn with the
                    // second-row settings. Any other stepHeight draws one row per column.
                    if (2 == stepHeight)
                    {
                        if (currentRowIndex < ((actualRowIndex + height / 2) - edgeCorrectionOne))
                        {
                            if (isFirstDiamond && isPossibleToInsertAdditionalElement)
                            {
                                if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                                {
                                    var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                                    if (currentColumn < lastColumn)
                                    {
                                        CopyData(rowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, diamondDataArraySecond);
                                    }
                                }
                            }
                            currentRowIndex++;
                            plusORMinusForLeft++;
                        }
                    }
                }
                else
                {
                    // An in-range row is taken from the element itself. plusORMinusForLeft is not
                    // advanced here, because it counts only rows taken from the additional
                    // element.
                    var actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                    if (isFirstDiamond && currentColumn < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, diamondDataArrayFirst);
                    }

                    currentRowIndex++;

                    // The second row of the step is checked again against the half-height and
                    // lastRowIndex limits. It may also cross out of the element's range, so both
                    // destinations are handled.
                    if (2 == stepHeight)
                    {
                        if (currentRowIndex < ((actualRowIndex + height / 2) - edgeCorrectionOne) && currentRowIndex < lastRowIndex)
                        {
                            if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                            {
                                if (isFirstDiamond && isPossibleToInsertAdditionalElement)
                                {
                                    if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                                    {
                                        actualRowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                                        if (currentColumn < lastColumn)
                                        {
                                            CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, diamondDataArraySecond);
                                        }
                                    }
                                }
                                currentRowIndex++;
                                plusORMinusForLeft++;
                            }
                            else
                            {
                                actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                                if (isFirstDiamond && currentColumn < lastColumn)
                                {
                                    CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, diamondDataArraySecond);
                                }

                                currentRowIndex++;
                            }
                        }
                    }
                }

                // Restores the plain left-lower arrays, colours and isFirstDiamond after the first
                // column. Only that first column can use the centre-left variant.
                diamondDataArrayFirst = DiamondDataArray.FancyLeftLowerFirst;
                diamondDataArraySecond = DiamondDataArray.FancyLeftLowerSecond;
                colorLeftLowerFirst = singleDiamondData.ColorLeftLowerFirst;
                colorLeftLowerSecond = singleDiamondData.ColorLeftLowerSecond;
                isFirstDiamond = true;
                currentColumn++;
            }

            // Switches the working locals to the left upper edge's colours, needle actions and
            // fancy stitches. Their key write-back follows the same pattern as the lower edge.
            colorLeftLowerFirst = singleDiamondData.ColorLeftUpperFirst;
            colorLeftLowerSecond = singleDiamondData.ColorLeftUpperSecond;
            naLeftLowerFirst = singleDiamondData.NaLeftUpperFirst;
            naLeftLowerFirstRear = singleDiamondData.NaLeftUpperFirstRear;
            naLeftLowerSecond = singleDiamondData.NaLeftUpperSecond;
            naLeftLowerSecondRear = singleDiamondData.NaLeftUpperSecondRear;
            keDataLeftLowerFirstNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdLeftUpperFirst);
            if (null != keDataLeftLowerFirstNr)
            {
                singleDiamondData.FancyStitchIdLeftUpperFirst = keDataLeftLowerFirstNr.keKeyOrId;

                if (patternElement.DiamondData.LeftUpFancyStitchFirstElementKeyOrId != keDataLeftLowerFirstNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.LeftUpFancyStitchFirstElementKeyOrId = keDataLeftLowerFirstNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            keDataLeftLowerSecondNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdLeftUpperSecond);
            if (null != keDataLeftLowerSecondNr)
            {
                singleDiamondData.FancyStitchIdLeftUpperSecond = keDataLeftLowerSecondNr.keKeyOrId;

                if (patternElement.DiamondData.LeftUpFancyStitchSecondElementKeyOrId != keDataLeftLowerSecondNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.LeftUpFancyStitchSecondElementKeyOrId = keDataLeftLowerSecondNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            // The upper edge starts stepHeight rows below the half-height row, because the centre
            // section fills the half-height row (and the next one when stepHeight is 2). Example:
            // height 8, stepHeight 2 starts at row actualRowIndex + 6.
            currentRowIndex = actualRowIndex + height / 2 + stepHeight - edgeCorrectionOne;
            // The left upper edge starts one column left of the centre and moves one column left
            // per step, so it mirrors the lower edge back toward the left side.
            currentColumn = commonColumn - 1;

            plusORMinusForLeft = 0;
            // A negative start row maps into the additional element counted from its end. Example:
            // 6 additional rows and row -2 give index 4.
            if (0 > currentRowIndex)
            {
                plusORMinusForLeft = patternElementAdditional.StateData.NrOfRows - Math.Abs(currentRowIndex);
            }
            // A start row past the element maps into the additional element counted from its
            // start. Example: element with 20 rows and row 22 give index 2.
            if (currentRowIndex >= (patternElement.StateData.NrOfRows))
            {
                plusORMinusForLeft = currentRowIndex - patternElement.StateData.NrOfRows;
            }

            // Runs from the upper start row to the bottom of the diamond or lastRowIndex,
            // whichever comes first. Unlike the lower-left edge, no isFirstDiamond check applies
            // here.
            while ((currentRowIndex < (actualRowIndex + height)) && (currentRowIndex < lastRowIndex))
            {
                if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                {
                    if (isPossibleToInsertAdditionalElement)
                    {
                        if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                        {
                            var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                            if (currentColumn < lastColumn)
                            {
                                CopyData(rowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, DiamondDataArray.FancyLeftUpperFirst);
                            }
                        }
                    }
                    currentRowIndex++;
                    plusORMinusForLeft++;

                    if (2 == stepHeight)
                    {
                        if (currentRowIndex < (actualRowIndex + height))
                        {
                            if (isPossibleToInsertAdditionalElement)
                            {
                                if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                                {
                                    var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                                    if (currentColumn < lastColumn)
                                    {
                                        CopyData(rowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyLeftUpperSecond);
                                    }
                                }
                            }
                            currentRowIndex++;
                            plusORMinusForLeft++;
                        }
                    }
                }
                else
                {
                    var actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                    if (currentColumn < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, DiamondDataArray.FancyLeftUpperFirst);
                    }

                    currentRowIndex++;

                    if (2 == stepHeight)
                    {
                        if (currentRowIndex < (actualRowIndex + height) && currentRowIndex < lastRowIndex)
                        {
                            if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                            {
                                if (isPossibleToInsertAdditionalElement)
                                {
                                    if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                                    {
                                        actualRowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                                        if (currentColumn < lastColumn)
                                        {
                                            CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyLeftUpperSecond);
                                        }
                                    }
                                }
                                currentRowIndex++;
                                plusORMinusForLeft++;
                            }
                            else
                            {
                                actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                                if (currentColumn < lastColumn)
                                {
                                    CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyLeftUpperSecond);
                                }

                                currentRowIndex++;
                            }
                        }
                    }
                }
                // Each step moves one column further left, which is the opposite direction to the
                // lower-left loop.
                currentColumn--;
            }

            // Switches the working locals to the centre settings for the single centre step.
            colorLeftLowerFirst = singleDiamondData.ColorCenterFirst;
            colorLeftLowerSecond = singleDiamondData.ColorCenterSecond;
            naLeftLowerFirst = singleDiamondData.NaCenterFirst;
            naLeftLowerFirstRear = singleDiamondData.NaCenterFirstRear;
            naLeftLowerSecond = singleDiamondData.NaCenterSecond;
            naLeftLowerSecondRear = singleDiamondData.NaCenterSecondRear;
            keDataLeftLowerFirstNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdCenterFirst);
            if (null != keDataLeftLowerFirstNr)
            {
                singleDiamondData.FancyStitchIdCenterFirst = keDataLeftLowerFirstNr.keKeyOrId;

                if (patternElement.DiamondData.CenterFancyStitchFirstElementKeyOrId != keDataLeftLowerFirstNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.CenterFancyStitchFirstElementKeyOrId = keDataLeftLowerFirstNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            keDataLeftLowerSecondNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdCenterSecond);
            if (null != keDataLeftLowerSecondNr)
            {
                singleDiamondData.FancyStitchIdCenterSecond = keDataLeftLowerSecondNr.keKeyOrId;

                if (patternElement.DiamondData.CenterFancyStitchSecondElementKeyOrId != keDataLeftLowerSecondNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.CenterFancyStitchSecondElementKeyOrId = keDataLeftLowerSecondNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            // A break stitch goes beside the centre on a side only when the centre colour differs
            // from both edge colours of that side. There is one flag for each side and each row
            // (first/second).
            var isColorNeedToSetForFirstLeft = (singleDiamondData.ColorCenterFirst.Key != singleDiamondData.ColorLeftLowerFirst.Key &&
                singleDiamondData.ColorCenterFirst.Key != singleDiamondData.ColorLeftUpperFirst.Key);
            var isColorNeedToSetForSecondLeft = (singleDiamondData.ColorCenterSecond.Key != singleDiamondData.ColorLeftLowerSecond.Key &&
                singleDiamondData.ColorCenterSecond.Key != singleDiamondData.ColorLeftUpperSecond.Key);

            var isColorNeedToSetForFirstRight = (singleDiamondData.ColorCenterFirst.Key != singleDiamondData.ColorRightLowerFirst.Key &&
                singleDiamondData.ColorCenterFirst.Key != singleDiamondData.ColorRightUpperFirst.Key);
            var isColorNeedToSetForSecondRight = (singleDiamondData.ColorCenterSecond.Key != singleDiamondData.ColorRightLowerSecond.Key &&
                singleDiamondData.ColorCenterSecond.Key != singleDiamondData.ColorRightUpperSecond.Key);

            // If both edge colours of that side are empty, the side gets no break stitch even
            // though the colours differ from the centre.
            if (isColorNeedToSetForFirstLeft && (Key16.Empty.Key == singleDiamondData.ColorLeftLowerFirst.Key &&
            Key16.Empty.Key == singleDiamondData.ColorLeftUpperFirst.Key))
            {
                isColorNeedToSetForFirstLeft = false;
            }

            if (isColorNeedToSetForSecondLeft && (Key16.Empty.Key == singleDiamondData.ColorLeftLowerSecond.Key &&
                Key16.Empty.Key == singleDiamondData.ColorLeftUpperSecond.Key))
            {
                isColorNeedToSetForSecondLeft = false;
            }

            if (isColorNeedToSetForFirstRight && (Key16.Empty.Key == singleDiamondData.ColorRightLowerFirst.Key &&
                Key16.Empty.Key == singleDiamondData.ColorRightUpperFirst.Key))
            {
                isColorNeedToSetForFirstRight = false;
            }

            if (isColorNeedToSetForSecondRight && (Key16.Empty.Key == singleDiamondData.ColorRightLowerSecond.Key &&
                Key16.Empty.Key == singleDiamondData.ColorRightUpperSecond.Key))
            {
                isColorNeedToSetForSecondRight = false;
            }

            //FBrk für vorzeitige Abbrüche
            var keDataFBrk = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchBreak);
            // Resolves the break stitch used in the cells beside the centre. Its key is written
            // back like the edge keys.
            if (null != keDataFBrk)
            {
                singleDiamondData.FancyStitchBreak = keDataFBrk.keKeyOrId;

                if (patternElement.DiamondData.FancyStitchBreakElementKeyOrId != keDataFBrk.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.FancyStitchBreakElementKeyOrId = keDataFBrk.keKeyOrId;
                    drawDiamond = true;
                }
            }

            // The centre sits at the half-height row. plusORMinusForLeft is then derived from this
            // row with the same negative and overflow mapping used for the upper edges.
            currentRowIndex = actualRowIndex + height / 2 - edgeCorrectionOne;

            plusORMinusForLeft = 0;
            if (0 > currentRowIndex)
            {
                plusORMinusForLeft = patternElementAdditional.StateData.NrOfRows - Math.Abs(currentRowIndex);
            }

            if (currentRowIndex >= (patternElement.StateData.NrOfRows))
            {
                plusORMinusForLeft = currentRowIndex - patternElement.StateData.NrOfRows;
            }

            // The centre column is column + xModStart, halfway across the evened step span.
            currentColumn = commonColumn;

            // First centre row: the centre cell gets the centre stitch. The cells to its left and
            // right may get the break stitch, which uses an empty colour, undefined needle actions
            // and an undefined array.
            if (currentRowIndex < lastRowIndex)
            {
                if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                {
                    if (isPossibleToInsertAdditionalElement)
                    {
                        if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                        {
                            var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                            if (currentColumn < lastColumn)
                            {
                                CopyData(rowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, DiamondDataArray.FancyCenterFirst);
                            }

                            // The left neighbour is checked only against lastColumn, so with
                            // commonColumn equal to column it can be written one column left of
                            // the diamond.
                            if (isColorNeedToSetForFirstLeft && (currentColumn - 1) < lastColumn)
                            {
                                CopyData(rowData, currentColumn - 1, 1, Key16.Empty, NeedleActionId.Undefined, NeedleActionId.Undefined, keDataFBrk, true, DiamondDataArray.Undefined);
                            }

                            if (isColorNeedToSetForFirstRight && (currentColumn + 1) < lastColumn)
                            {
                                CopyData(rowData, currentColumn + 1, 1, Key16.Empty, NeedleActionId.Undefined, NeedleActionId.Undefined, keDataFBrk, true, DiamondDataArray.Undefined);
                            }
                        }
                    }
                    currentRowIndex++;
                    plusORMinusForLeft++;
                }
                else
                {
                    var actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                    if (currentColumn < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, DiamondDataArray.FancyCenterFirst);
                    }

                    if (isColorNeedToSetForFirstLeft && (currentColumn - 1) < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn - 1, 1, Key16.Empty, NeedleActionId.Undefined, NeedleActionId.Undefined, keDataFBrk, true, DiamondDataArray.Undefined);
                    }

                    if (isColorNeedToSetForFirstRight && (currentColumn + 1) < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn + 1, 1, Key16.Empty, NeedleActionId.Undefined, NeedleActionId.Undefined, keDataFBrk, true, DiamondDataArray.Undefined);
                    }

                    currentRowIndex++;
                }
            }

            // The second centre row is drawn only for stepHeight 2, and only while it stays before
            // half height + stepHeight and lastRowIndex. Its break stitches use the second-row
            // flags and pass false.
            if (2 == stepHeight && currentRowIndex < (actualRowIndex + height / 2 + stepHeight) && currentRowIndex < lastRowIndex)
            {
                if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                {
                    if (isPossibleToInsertAdditionalElement)
                    {
                        if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                        {
                            var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                            if (currentColumn < lastColumn)
                            {
                                CopyData(rowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyCenterSecond);
                            }

                            if (isColorNeedToSetForSecondLeft && (currentColumn - 1) < lastColumn)
                            {
                                CopyData(rowData, currentColumn - 1, 1, Key16.Empty, NeedleActionId.Undefined, NeedleActionId.Undefined, keDataFBrk, false, DiamondDataArray.Undefined);
                            }

                            if (isColorNeedToSetForSecondRight && (currentColumn + 1) < lastColumn)
                            {
                                CopyData(rowData, currentColumn + 1, 1, Key16.Empty, NeedleActionId.Undefined, NeedleActionId.Undefined, keDataFBrk, false, DiamondDataArray.Undefined);
                            }
                        }
                    }
                }
                else
                {
                    var actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                    if (currentColumn < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyCenterSecond);
                    }

                    if (isColorNeedToSetForSecondLeft && (currentColumn - 1) < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn - 1, 1, Key16.Empty, NeedleActionId.Undefined, NeedleActionId.Undefined, keDataFBrk, false, DiamondDataArray.Undefined);
                    }

                    if (isColorNeedToSetForSecondRight && (currentColumn + 1) < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn + 1, 1, Key16.Empty, NeedleActionId.Undefined, NeedleActionId.Undefined, keDataFBrk, false, DiamondDataArray.Undefined);
                    }
                }
            }

            // Switches the working locals to the right lower edge settings.
            colorLeftLowerFirst = singleDiamondData.ColorRightLowerFirst;
            colorLeftLowerSecond = singleDiamondData.ColorRightLowerSecond;
            naLeftLowerFirst = singleDiamondData.NaRightLowerFirst;
            naLeftLowerFirstRear = singleDiamondData.NaRightLowerFirstRear;
            naLeftLowerSecond = singleDiamondData.NaRightLowerSecond;
            naLeftLowerSecondRear = singleDiamondData.NaRightLowerSecondRear;
            keDataLeftLowerFirstNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdRightLowerFirst);
            if (null != keDataLeftLowerFirstNr)
            {
                singleDiamondData.FancyStitchIdRightLowerFirst = keDataLeftLowerFirstNr.keKeyOrId;

                if (patternElement.DiamondData.RightDownFancyStitchFirstElementKeyOrId != keDataLeftLowerFirstNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.RightDownFancyStitchFirstElementKeyOrId = keDataLeftLowerFirstNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            keDataLeftLowerSecondNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdRightLowerSecond);
            if (null != keDataLeftLowerSecondNr)
            {
                singleDiamondData.FancyStitchIdRightLowerSecond = keDataLeftLowerSecondNr.keKeyOrId;

                if (patternElement.DiamondData.RightDownFancyStitchSecondElementKeyOrId != keDataLeftLowerSecondNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.RightDownFancyStitchSecondElementKeyOrId = keDataLeftLowerSecondNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            // The right lower edge starts at the diamond's top row, like the left lower edge, with
            // its additional-row index reset to 0.
            currentRowIndex = actualRowIndex;
            // Starts at commonColumn + xModStart (column + 2 × xModStart), the rightmost column of
            // the step span. Example: column 10, xModStart 2 gives 14.
            currentColumn = commonColumn + xModStart;

            plusORMinusForLeft = 0;
            // Same row walk as the left lower edge but without the centre-left special case. The
            // column moves left each step, so the two lower edges meet at the centre.
            while ((currentRowIndex < (actualRowIndex + height / 2) - edgeCorrectionOne) && (currentRowIndex < lastRowIndex))
            {
                if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                {
                    if (isPossibleToInsertAdditionalElement)
                    {
                        if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                        {
                            var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                            if (currentColumn < lastColumn)
                            {
                                CopyData(rowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, DiamondDataArray.FancyRightLowerFirst);
                            }
                        }
                    }
                    currentRowIndex++;
                    plusORMinusForLeft++;

                    if (2 == stepHeight)
                    {
                        if (currentRowIndex < ((actualRowIndex + height / 2) - edgeCorrectionOne))
                        {
                            if (isPossibleToInsertAdditionalElement)
                            {
                                if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                                {
                                    var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                                    if (currentColumn < lastColumn)
                                    {
                                        CopyData(rowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyRightLowerSecond);
                                    }
                                }
                            }
                            currentRowIndex++;
                            plusORMinusForLeft++;
                        }
                    }
                }
                else
                {
                    var actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);
                    if (currentColumn < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, DiamondDataArray.FancyRightLowerFirst);
                    }

                    currentRowIndex++;

                    if (2 == stepHeight)
                    {
                        if (currentRowIndex < ((actualRowIndex + height / 2) - edgeCorrectionOne) && currentRowIndex < lastRowIndex)
                        {
                            if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                            {
                                if (isPossibleToInsertAdditionalElement)
                                {
                                    if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                                    {
                                        actualRowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                                        if (currentColumn < lastColumn)
                                        {
                                            CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyRightLowerSecond);
                                        }
                                    }
                                }
                                currentRowIndex++;
                                plusORMinusForLeft++;
                            }
                            else
                            {
                                actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                                if (currentColumn < lastColumn)
                                {
                                    CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyRightLowerSecond);
                                }

                                currentRowIndex++;
                            }
                        }
                    }
                }
                // Each step moves one column left toward the centre.
                currentColumn--;
            }

            // Switches the working locals to the right upper edge settings.
            colorLeftLowerFirst = singleDiamondData.ColorRightUpperFirst;
            colorLeftLowerSecond = singleDiamondData.ColorRightUpperSecond;
            naLeftLowerFirst = singleDiamondData.NaRightUpperFirst;
            naLeftLowerFirstRear = singleDiamondData.NaRightUpperFirstRear;
            naLeftLowerSecond = singleDiamondData.NaRightUpperSecond;
            naLeftLowerSecondRear = singleDiamondData.NaRightUpperSecondRear;
            keDataLeftLowerFirstNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdRightUpperFirst);
            if (null != keDataLeftLowerFirstNr)
            {
                singleDiamondData.FancyStitchIdRightUpperFirst = keDataLeftLowerFirstNr.keKeyOrId;

                if (patternElement.DiamondData.RightUpFancyStitchFirstElementKeyOrId != keDataLeftLowerFirstNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.RightUpFancyStitchFirstElementKeyOrId = keDataLeftLowerFirstNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            keDataLeftLowerSecondNr = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdRightUpperSecond);
            if (null != keDataLeftLowerSecondNr)
            {
                singleDiamondData.FancyStitchIdRightUpperSecond = keDataLeftLowerSecondNr.keKeyOrId;

                if (patternElement.DiamondData.RightUpFancyStitchSecondElementKeyOrId != keDataLeftLowerSecondNr.keKeyOrId)
                {
                    drawDiamond = false;
                    patternElement.DiamondData.RightUpFancyStitchSecondElementKeyOrId = keDataLeftLowerSecondNr.keKeyOrId;
                    drawDiamond = true;
                }
            }

            // Starts at the same row as the left upper edge, stepHeight rows below the half-height
            // row. The out-of-range index is mapped the same way.
            currentRowIndex = actualRowIndex + height / 2 + stepHeight - edgeCorrectionOne;
            // Starts one column right of the centre and moves right each step, mirroring the left
            // upper edge.
            currentColumn = commonColumn + 1;

            plusORMinusForLeft = 0;
            if (0 > currentRowIndex)
            {
                plusORMinusForLeft = patternElementAdditional.StateData.NrOfRows - Math.Abs(currentRowIndex);
            }

            if (currentRowIndex >= (patternElement.StateData.NrOfRows))
            {
                plusORMinusForLeft = currentRowIndex - patternElement.StateData.NrOfRows;
            }

            while ((currentRowIndex < (actualRowIndex + height)) && (currentRowIndex < lastRowIndex))
            {
                if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                {
                    if (isPossibleToInsertAdditionalElement)
                    {
                        if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                        {
                            var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                            if (currentColumn < lastColumn)
                            {
                                CopyData(rowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, DiamondDataArray.FancyRightUpperFirst);
                            }
                        }
                    }
                    currentRowIndex++;
                    plusORMinusForLeft++;

                    if (2 == stepHeight)
                    {
                        if (currentRowIndex < (actualRowIndex + height))
                        {
                            if (isPossibleToInsertAdditionalElement)
                            {
                                if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                                {
                                    var rowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                                    if (currentColumn < lastColumn)
                                    {
                                        CopyData(rowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyRightUpperSecond);
                                    }
                                }
                            }
                            currentRowIndex++;
                            plusORMinusForLeft++;
                        }
                    }
                }
                else
                {
                    var actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                    if (currentColumn < lastColumn)
                    {
                        CopyData(actualRowData, currentColumn, 1, colorLeftLowerFirst, naLeftLowerFirst, naLeftLowerFirstRear, keDataLeftLowerFirstNr, true, DiamondDataArray.FancyRightUpperFirst);
                    }

                    currentRowIndex++;

                    if (2 == stepHeight)
                    {
                        if (currentRowIndex < (actualRowIndex + height) && currentRowIndex < lastRowIndex)
                        {
                            if ((0 > currentRowIndex) || (currentRowIndex >= patternElement.StateData.NrOfRows))
                            {
                                if (isPossibleToInsertAdditionalElement)
                                {
                                    if (plusORMinusForLeft < patternElementAdditional.StateData.NrOfRows)
                                    {
                                        actualRowData = patternElementAdditional.StateData.GetRowByIndex(plusORMinusForLeft);

                                        if (currentColumn < lastColumn)
                                        {
                                            CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyRightUpperSecond);
                                        }
                                    }
                                }
                                currentRowIndex++;
                                plusORMinusForLeft++;
                            }
                            else
                            {
                                actualRowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                                if (currentColumn < lastColumn)
                                {
                                    CopyData(actualRowData, currentColumn, 1, colorLeftLowerSecond, naLeftLowerSecond, naLeftLowerSecondRear, keDataLeftLowerSecondNr, false, DiamondDataArray.FancyRightUpperSecond);
                                }

                                currentRowIndex++;
                            }
                        }
                    }
                }
                // Moving right each step carries the edge back out toward the right side as rows
                // go down.
                currentColumn++;
            }

            // When distanceHeight pushed the diamond down, the skipped rows above it are filled
            // here. The two lower edges' starting columns are continued upward through them.
            if (0 < diamondSpaceW)
            {
                // These flags can be cleared only in the negative-distance case below, when a
                // centre-left or centre-right colour is empty. That side of the gap is then left
                // undrawn.
                bool isLeftFancyNecessary = true;
                bool isRightFancyNecessary = true;

                //für die Farben ...
                var diamondDataArrayFirstLeft = DiamondDataArray.FancyLeftLowerFirst;
                var diamondDataArrayFirstRight = DiamondDataArray.FancyRightLowerFirst;
                var diamondDataArraySecondLeft = DiamondDataArray.FancyLeftLowerSecond;
                var diamondDataArraySecondRight = DiamondDataArray.FancyRightLowerSecond;

                var colorLeftLowerFirstFore = singleDiamondData.ColorLeftLowerFirst;
                var colorRightLowerFirstFore = singleDiamondData.ColorRightLowerFirst;
                var colorLeftLowerSecondFore = singleDiamondData.ColorLeftLowerSecond;
                var colorRightLowerSecondFore = singleDiamondData.ColorRightLowerSecond;

                // Same width/distance test as for the first column of the left lower edge. When it
                // matches, the gap columns take the centre-left/right arrays, and the colours may
                // switch to the centre-left/right colours.
                if ((-1 == distanceWidth && ((0 != (width % 2)))) ||
                    (-2 == distanceWidth && 0 == (width % 2)))
                {
                    diamondDataArrayFirstLeft = DiamondDataArray.FancyCenterLeftFirst;
                    diamondDataArrayFirstRight = DiamondDataArray.FancyCenterRightFirst;
                    diamondDataArraySecondLeft = DiamondDataArray.FancyCenterLeftSecond;
                    diamondDataArraySecondRight = DiamondDataArray.FancyCenterRightSecond;

                    colorLeftLowerFirstFore = singleDiamondData.ColorCenterLeftFirst;
                    if (singleDiamondData.ColorCenterFirst.Key != singleDiamondData.ColorLeftLowerFirst.Key &&
                        singleDiamondData.ColorCenterFirst.Key != singleDiamondData.ColorLeftUpperFirst.Key)
                    {
                        colorRightLowerFirstFore = singleDiamondData.ColorCenterRightFirst;
                    }

                    colorLeftLowerSecondFore = singleDiamondData.ColorCenterLeftSecond;
                    if (singleDiamondData.ColorCenterSecond.Key != singleDiamondData.ColorLeftLowerSecond.Key &&
                       singleDiamondData.ColorCenterSecond.Key != singleDiamondData.ColorLeftUpperSecond.Key)
                    {
                        colorRightLowerSecondFore = singleDiamondData.ColorCenterRightSecond;
                    }

                    if ((Key16.Empty.Key == singleDiamondData.ColorCenterLeftFirst.Key) ||
                        (Key16.Empty.Key == singleDiamondData.ColorCenterLeftSecond.Key))
                    {
                        isLeftFancyNecessary = false;
                    }

                    if ((Key16.Empty.Key == singleDiamondData.ColorCenterRightFirst.Key) ||
                        (Key16.Empty.Key == singleDiamondData.ColorCenterRightSecond.Key))
                    {
                        isRightFancyNecessary = false;
                    }
                }

                // Starts at the first skipped row, which equals inRowIndex.
                currentRowIndex = actualRowIndex - diamondSpaceW;

                //first ...
                var keDataLeftLowerFirstFore = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdLeftLowerFirst);
                var keDataLeftLowerSecondFore = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdLeftLowerSecond);
                var keDataRightLowerFirstFore = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdRightLowerFirst);
                var keDataRightLowerSecondFore = GetKeDataFromGuid(patternElement, singleDiamondData.FancyStitchIdRightLowerSecond);

                // The gap columns are fixed for every row: the left lower edge's start column and
                // the right lower edge's start column.
                var currentLeftColumn = column;
                var currentRightColumn = commonColumn + xModStart;
                // Rows here come straight from the element's StateData. Unlike the edge loops,
                // this block does not reroute rows to patternElementAdditional.
                while (currentRowIndex < actualRowIndex)
                {
                    var rowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                    if (isLeftFancyNecessary && (currentLeftColumn < lastColumn))
                    {
                        CopyData(rowData, currentLeftColumn, 1, colorLeftLowerFirstFore, singleDiamondData.NaLeftLowerFirst, singleDiamondData.NaLeftLowerFirstRear, keDataLeftLowerFirstFore, true, diamondDataArrayFirstLeft);
                    }

                    if (isRightFancyNecessary && (currentRightColumn < lastColumn))
                    {
                        CopyData(rowData, currentRightColumn, 1, colorRightLowerFirstFore, singleDiamondData.NaRightLowerFirst, singleDiamondData.NaRightLowerFirstRear, keDataRightLowerFirstFore, true, diamondDataArrayFirstRight);
                    }

                    currentRowIndex++;

                    // Stops after the first row when the gap is one row, even for stepHeight 2.
                    // This keeps the loop from writing into the diamond's own top row.
                    if (currentRowIndex >= actualRowIndex)
                    {
                        break;
                    }

                    // With stepHeight 2 the next gap row gets the second-row settings before the
                    // loop checks the limit again. Example: a gap of 3 rows draws first, second,
                    // first.
                    if (2 == stepHeight)
                    {
                        rowData = patternElement.StateData.GetRowByIndex(currentRowIndex);

                        if (isLeftFancyNecessary && (currentLeftColumn < lastColumn))
                        {
                            CopyData(rowData, currentLeftColumn, 1, colorLeftLowerSecondFore, singleDiamondData.NaLeftLowerSecond, singleDiamondData.NaLeftLowerSecondRear, keDataLeftLowerSecondFore, false, diamondDataArraySecondLeft);
                        }

                        if (isRightFancyNecessary && (currentRightColumn < lastColumn))
                        {
                            CopyData(rowData, currentRightColumn, 1, colorRightLowerSecondFore, singleDiamondData.NaRightLowerSecond, singleDiamondData.NaRightLowerSecondRear, keDataRightLowerSecondFore, false, diamondDataArraySecondRight);
                        }
                        currentRowIndex++;
                    }
                }
            }

            // Inserts the additional rows collected during the walks. This runs after every edge
            // and gap has been written, and only when the size check allowed additional rows.
            if (isPossibleToInsertAdditionalElement)
            {
                InsertTheAdditionalRange(patternElement, column, width);
            }
        }
    }
}
