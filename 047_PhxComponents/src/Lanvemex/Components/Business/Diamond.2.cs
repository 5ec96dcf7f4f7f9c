/*
 * Lays out a grid of diamond repeats over a pattern element's rows and needles, and handles the
 * colour and module data those diamonds use. CreateDiamond walks bands of rows and columns of
 * needles and passes each cell to a draw method chosen by the contour kind. It then copies rows
 * into the vertical gaps between bands and, for narrow steps, draws connector fancy stitches after
 * clearing patternElementAdditional. CheckAndAdjustDiamondDataList sizes and colours the per-cell
 * list that CreateDiamond indexes by column and band. UpdateDiamondDataList copies values between
 * such lists, and SaveColorAndGuidToDiamondOnClosing writes colours and module ids back into
 * DiamondData. Step sizes, the additional element, the colour helper and the drawDiamond flag are
 * fields shared across the partial class.
 */
namespace Phx.Components.Business;

using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

/// <summary>
/// Represents a Diamond in the pattern
/// </summary>
internal partial class Diamond : IDiamond
{
    #region Methods

    /// <summary>
    /// Main function to create the diamond characteristics
    /// </summary>
    /// <param name="patternElement">Pattern element for diamond</param>
    /// <param name="singleDiamondDataList">Single diamond data list for content of the diamond</param>

    public void CreateDiamond(IPatternElementData patternElement, ISingleDiamondDataList singleDiamondDataList)
    {
        // Returns without drawing when the element or its diamond settings are missing. Every
        // later step reads DiamondData and StateData with no further null checks.
        if (patternElement?.DiamondData == null)
        {
            return;
        }

        int stitchCount = patternElement.DiamondData.RepeatWidthInStitches;
        int countX = patternElement.DiamondData.RepeatCountHorizontal;
        int countY = patternElement.DiamondData.RepeatCountVertical;
        int distX = patternElement.DiamondData.DistanceHorizontal;
        int distY = patternElement.DiamondData.DistanceVertical;
        DiamondContourKind type = patternElement.DiamondData.DiamondContourValue;
        // Step width and height come from fields of this class, not from DiamondData. They set the
        // repeat height and, further down, decide whether connector stitches are drawn at all.
        int stepWidth = this.theStepWidth;
        int stepHeight = this.theStepHeight;
        int offsetFancy;
        // A negative horizontal fancy offset moves the first diamond column right by its
        // magnitude, so the fancy stitches can start at needle 0. A zero or positive offset leaves
        // the diamonds at needle 0. Example: an offset of -3 gives offsetFancy 3.
        if (patternElement.DiamondData.OffsetFancyStitchHorizontal >= 0)
        {
            offsetFancy = 0;
        }
        else
        {
            offsetFancy = Math.Abs(patternElement.DiamondData.OffsetFancyStitchHorizontal);
        }

        // Unknown contour kinds get 0 here. None of the four branches below runs for them, so only
        // the gap-row copy can still act.
        int repeatHeightInStitches = GetRepeatHeightInStitches(stitchCount, stepWidth, stepHeight, type);

        // The four branches share the same double loop and differ in the draw method called. The
        // two type 2 branches read the cell from patternElement.DiamondData.SingleDiamondDataList
        // rather than from the parameter.
        if (DiamondContourKind.DiamondType1 == type)
        {
            // round type 1
            for (int repCountY = 0, horDiamondCounter = 1, verDiamondOffset = 0, rowIndex = patternElement.StateData.FirstRow.RowIndex; rowIndex < patternElement.StateData.NrOfRows; repCountY++, horDiamondCounter++, rowIndex += repeatHeightInStitches + (distY < 0 ? distY : verDiamondOffset))
            {
                // Stops after countY bands even when rows remain. The for condition stops earlier
                // when the element runs out of rows, so fewer than countY bands can be drawn.
                if (repCountY >= countY)
                {
                    break;
                }

                // verDiamondOffset becomes distY from the second band on. Because the for
                // increment runs after the body, the gap first enters the row step between the
                // second and third band. Example: first row 0, repeat height 8 and distY 2 give
                // bands at rows 0, 8, 18 and 28, with offsets 0, 2, 2 and 2 passed to the draw
                // method. With distY -2 the step is always 6, giving rows 0, 6 and 12.
                if (1 < horDiamondCounter)
                {
                    verDiamondOffset = distY;
                }

                IRowData row = patternElement.StateData.GetRowByIndex(rowIndex);

                // Columns start at offsetFancy and advance by stitchCount plus distX. For example,
                // width 20, distX -1 and offsetFancy 3 give 3, 22 and 41. Columns that would start
                // past the last needle are dropped even if countX asks for more.
                for (int repCountX = 0, verDiamondCounter = 1, adjustedDistX = distX, stitchPos = offsetFancy; stitchPos < patternElement.StateData.NrOfNeedles; repCountX++, verDiamondCounter++, stitchPos += stitchCount + distX)
                {
                    if (repCountX >= countX)
                    {
                        break;
                    }

                    // NrOfNeedles / stitchCount is integer division, so stitchCount must be
                    // non-zero. Once the counter reaches that value, adjustedDistX stays 0 for the
                    // rest of the band because it is never reset. Example: 100 needles and width
                    // 20 give 5, so the fifth column and all later ones get 0.
                    if (verDiamondCounter >= patternElement.StateData.NrOfNeedles / stitchCount)
                    {
                        adjustedDistX = 0;
                    }

                    int adjustedOffsetFancy = 0;

                    // A negative fancy offset goes only to the first column and a positive one
                    // only to the last. With countX 1, a positive offset lands on column 0. Every
                    // other column gets 0.
                    if (patternElement.DiamondData.OffsetFancyStitchHorizontal < 0 && repCountX == 0 ||
                        patternElement.DiamondData.OffsetFancyStitchHorizontal > 0 && countX - 1 == repCountX)
                    {
                        adjustedOffsetFancy = patternElement.DiamondData.OffsetFancyStitchHorizontal;
                    }

                    // #7579
                    ISingleDiamondData singleDiamond = singleDiamondDataList.GetSingleDiamond(repCountX, repCountY);
                    // Each cell gets its own single-diamond data, looked up by column and band
                    // index, so the list must cover countX by countY cells.
                    this.DrawDiamondType1(patternElement, row, stitchPos, repeatHeightInStitches, stitchCount, stepWidth, stepHeight, adjustedDistX, verDiamondOffset, adjustedOffsetFancy, singleDiamond);
                }
            }
        }
        else if (DiamondContourKind.DiamondType1Asymmetric == type)
        {
            // round type 1 asymmetric
            for (int repCountY = 0, horDiamondCounter = 1, verDiamondOffset = 0, rowIndex = patternElement.StateData.FirstRow.RowIndex; rowIndex < patternElement.StateData.NrOfRows; repCountY++, horDiamondCounter++, rowIndex += repeatHeightInStitches + (distY < 0 ? distY : verDiamondOffset))
            {
                if (repCountY >= countY)
                {
                    break;
                }

                if (1 < horDiamondCounter)
                {
                    verDiamondOffset = distY;
                }

                IRowData row = patternElement.StateData.GetRowByIndex(rowIndex);

                for (int repCountX = 0, verDiamondCounter = 1, adjustedDistX = distX, stitchPos = offsetFancy; stitchPos < patternElement.StateData.NrOfNeedles; repCountX++, verDiamondCounter++, stitchPos += stitchCount + distX)
                {
                    if (repCountX >= countX)
                    {
                        break;
                    }

                    if (verDiamondCounter >= patternElement.StateData.NrOfNeedles / stitchCount)
                    {
                        adjustedDistX = 0;
                    }

                    int adjustedOffsetFancy = 0;

                    if (patternElement.DiamondData.OffsetFancyStitchHorizontal < 0 && repCountX == 0 ||
                        patternElement.DiamondData.OffsetFancyStitchHorizontal > 0 && countX - 1 == repCountX)
                    {
                        adjustedOffsetFancy = patternElement.DiamondData.OffsetFancyStitchHorizontal;
                    }

                    // #7579
                    ISingleDiamondData singleDiamond = singleDiamondDataList.GetSingleDiamond(repCountX, repCountY);
                    // Rows, columns and offsets advance exactly as in the symmetric type 1 branch.
                    this.DrawDiamondType1Asym(patternElement, row, stitchPos, repeatHeightInStitches, stitchCount, stepWidth, stepHeight, adjustedDistX, verDiamondOffset, adjustedOffsetFancy, singleDiamond);
                }
            }
        }
        else if (DiamondContourKind.DiamondType2 == type)
        {
            // round type 2
            for (int repCountY = 0, horDiamondCounter = 1, verDiamondOffset = 0, rowIndex = patternElement.StateData.FirstRow.RowIndex; rowIndex < patternElement.StateData.NrOfRows; repCountY++, horDiamondCounter++, rowIndex += repeatHeightInStitches + (distY < 0 ? distY : verDiamondOffset))
            {
                if (repCountY >= countY)
                {
                    break;
                }

                if (1 < horDiamondCounter)
                {
                    verDiamondOffset = distY;
                }

                IRowData row = patternElement.StateData.GetRowByIndex(rowIndex);

                for (int repCountX = 0, verDiamondCounter = 1, adjustedDistX = distX, stitchPos = offsetFancy; stitchPos < patternElement.StateData.NrOfNeedles; repCountX++, verDiamondCounter++, stitchPos += stitchCount + distX)
                {
                    if (repCountX >= countX)
                    {
                        break;
                    }

                    if (verDiamondCounter >= patternElement.StateData.NrOfNeedles / stitchCount)
                    {
                        adjustedDistX = 0;
                    }

                    int adjustedOffsetFancy = 0;

                    if (patternElement.DiamondData.OffsetFancyStitchHorizontal < 0 && repCountX == 0 ||
                        patternElement.DiamondData.OffsetFancyStitchHorizontal > 0 && countX - 1 == repCountX)
                    {
                        adjustedOffsetFancy = patternElement.DiamondData.OffsetFancyStitchHorizontal;
                    }

                    // #7579
                    ISingleDiamondData singleDiamond = patternElement.DiamondData.SingleDiamondDataList.GetSingleDiamond(repCountX, repCountY);
                    // Type 2 gets one extra stepHeight of repeat height from
                    // GetRepeatHeightInStitches, so its bands start farther apart than type 1
                    // bands with the same settings.
                    this.DrawDiamondType2(patternElement, row, stitchPos, repeatHeightInStitches, stitchCount, stepWidth, stepHeight, adjustedDistX, verDiamondOffset, adjustedOffsetFancy, singleDiamond);
                }
            }
        }
        else if (DiamondContourKind.DiamondType2Asymmetric == type)
        {
            // round type 2 asymmetric
            for (int repCountY = 0, horDiamondCounter = 1, verDiamondOffset = 0, rowIndex = patternElement.StateData.FirstRow.RowIndex; rowIndex < patternElement.StateData.NrOfRows; repCountY++, horDiamondCounter++, rowIndex += repeatHeightInStitches + (distY < 0 ? distY : verDiamondOffset))
            {
                if (repCountY >= countY)
                {
                    break;
                }

                if (1 < horDiamondCounter)
                {
                    verDiamondOffset = distY;
                }

                IRowData row = patternElement.StateData.GetRowByIndex(rowIndex);

                for (int repCountX = 0, verDiamondCounter = 1, adjustedDistX = distX, stitchPos = offsetFancy; stitchPos < patternElement.StateData.NrOfNeedles; repCountX++, verDiamondCounter++, stitchPos += stitchCount + distX)
                {
                    if (repCountX >= countX)
                    {
                        break;
                    }

                    if (verDiamondCounter >= patternElement.StateData.NrOfNeedles / stitchCount)
                    {
                        adjustedDistX = 0;
                    }

                    int adjustedOffsetFancy = 0;

                    if (patternElement.DiamondData.OffsetFancyStitchHorizontal < 0 && repCountX == 0 ||
                        patternElement.DiamondData.OffsetFancyStitchHorizontal > 0 && countX - 1 == repCountX)
                    {
                        adjustedOffsetFancy = patternElement.DiamondData.OffsetFancyStitchHorizontal;
                    }

                    // #7579
                    ISingleDiamondData singleDiamond = patternElement.DiamondData.SingleDiamondDataList.GetSingleDiamond(repCountX, repCountY);
                    // Rows, columns and offsets advance exactly as in the symmetric type 2 branch.
                    this.DrawDiamondType2Asym(patternElement, row, stitchPos, repeatHeightInStitches, stitchCount, stepWidth, stepHeight, adjustedDistX, verDiamondOffset, adjustedOffsetFancy, singleDiamond);
                }
            }
        }

        // Missing row blocks must be added after all stitches for a diamond has been process, not just one. #14746
        if (0 < distY)
        {
            // This block runs only for a positive distY, so the row step here equals the drawing
            // loops' step and rowIndex visits the same band starts.
            for (int repCountY = 0, horDiamondCounter = 1, verDiamondOffset = 0, rowIndex = patternElement.StateData.FirstRow.RowIndex; rowIndex < patternElement.StateData.NrOfRows; repCountY++, horDiamondCounter++, rowIndex += repeatHeightInStitches + verDiamondOffset)
            {
                if (repCountY >= countY)
                {
                    break;
                }

                if (1 < horDiamondCounter)
                {
                    verDiamondOffset = distY;
                }

                // The source is the first row of the next band, which lies distY rows past the end
                // of the previous band. On the first repeat verDiamondOffset is 0, so nothing is
                // copied.
                IRowData row = patternElement.StateData.GetRowByIndex(rowIndex + verDiamondOffset);
                if (0 < verDiamondOffset)
                {
                    // CopyNeedles copies from this row into the row it is given, so each pass
                    // fills one of the distY gap rows before the band with the band's first row.
                    for (int offset = verDiamondOffset; 0 < offset; --offset)
                    {
                        // Example with repeat height 8 and distY 2: the second pass reads row 10
                        // and fills rows 8 and 9 (offset 2, then 1), and the third reads row 20
                        // and fills rows 18 and 19. Each gap row takes every needle, limited to
                        // NeedleDatasToCopy, with no racking.
                        IRowData copyFromRow = patternElement.StateData.GetRowByIndex(row.RowIndex - offset);
                        row.CopyNeedles(
                            0,
                            0,
                            patternElement.StateData.NrOfNeedles,
                            NeedleDatasToCopy,
                            ConsiderRacking.None,
                            copyFromRow);
                    }
                }
            }
        }

        // Connector stitches are drawn only when fancy stitches are on, the step is at most 1 wide
        // and at most 2 high. Otherwise the method returns here, after the gap rows have already
        // been filled.
        if (!patternElement.DiamondData.UseFancyStitch || 1 < this.theStepWidth || 2 < this.theStepHeight)
        {
            // don't need connector stitches
            return;
        }
        else
        {
            // Every row of patternElementAdditional is cleared over its needle range before any
            // connector is drawn. A null field skips the clearing.
            this.ClearRowData(patternElementAdditional);

            // now the vertical stitches will be drawn
            // fancy stitches - vertical
            for (int repCountY = 0, horDiamondCounter = 1, verDiamondOffset = 0, distYv = distY, rowIndex = patternElement.StateData.FirstRow.RowIndex + patternElement.DiamondData.OffsetFancyStitchVertical; rowIndex < patternElement.StateData.NrOfRows; repCountY++, horDiamondCounter++, rowIndex += repeatHeightInStitches + (distY < 0 ? distY : verDiamondOffset))
            {
                // Fancy bands start OffsetFancyStitchVertical rows from the first row and use the
                // same row step as the diamond bands, so each stays at a fixed distance from its
                // band.
                if (repCountY >= countY)
                {
                    break;
                }

                // Only the last band is passed distYv 0; every earlier band gets distY.
                if (repCountY == countY - 1)
                {
                    distYv = 0;
                }

                if (1 < horDiamondCounter)
                {
                    verDiamondOffset = distY;
                }

                // Fancy columns start at offsetFancy plus the raw horizontal offset. That is 0 for
                // a negative offset (-3 gives 3 + -3) and the offset itself otherwise (+2 gives
                // 2). adjustedDistX stays distX here, unlike in the diamond loops.
                for (int vertDiamondCounter = 0, adjustedDistX = distX, adjustedDistX2 = distX, stitchPos = offsetFancy + patternElement.DiamondData.OffsetFancyStitchHorizontal; stitchPos < patternElement.StateData.NrOfNeedles; vertDiamondCounter++, stitchPos += stitchCount + distX)
                {
                    if (vertDiamondCounter >= countX)
                    {
                        break;
                    }

                    // The last column is passed adjustedDistX2 0; all earlier columns get distX.
                    if (vertDiamondCounter == countX - 1)
                    {
                        adjustedDistX2 = 0;
                    }

                    // Only the first column draws the left border.
                    bool drawLeftBorder = vertDiamondCounter == 0;

                    // #7579
                    ISingleDiamondData singleDiamond = patternElement.DiamondData.SingleDiamondDataList.GetSingleDiamond(vertDiamondCounter, repCountY);
                    this.DrawFancyStitch(patternElement, rowIndex, stitchPos, repeatHeightInStitches, stitchCount, stepWidth, stepHeight, adjustedDistX, verDiamondOffset, adjustedDistX2, distYv, singleDiamond, drawLeftBorder);
                }
            }

            // Add missing stitch which is not drawn by default.
            // #5176
            if (-1 == distX && 0 != (stitchCount & 1) || -2 == distX && 0 == (stitchCount & 1))
            {
                // This block runs only when distX is -1 with an odd repeat width, or -2 with an
                // even one, tested through the low bit. Width 21 with distX -1 qualifies; width 20
                // with distX -1 does not. Band and column stepping repeats the vertical fancy
                // loop.
                for (int repCountY = 0, horDiamondCounter = 1, verDiamondOffset = 0, distYv = distY, rowIndex = patternElement.StateData.FirstRow.RowIndex + patternElement.DiamondData.OffsetFancyStitchVertical; rowIndex < patternElement.StateData.NrOfRows; repCountY++, horDiamondCounter++, rowIndex += repeatHeightInStitches + (distY < 0 ? distY : verDiamondOffset))
                {
                    if (repCountY >= countY)
                    {
                        break;
                    }

                    if (repCountY == countY - 1)
                    {
                        distYv = 0;
                    }

                    if (1 < horDiamondCounter)
                    {
                        verDiamondOffset = distY;
                    }

                    for (int vertDiamondCounter = 0, adjustedDistX = distX, stitchPos = offsetFancy + patternElement.DiamondData.OffsetFancyStitchHorizontal; stitchPos < patternElement.StateData.NrOfNeedles; vertDiamondCounter++, stitchPos += stitchCount + distX)
                    {
                        if (vertDiamondCounter >= countX)
                        {
                            break;
                        }

                        bool drawLeftBorder = vertDiamondCounter == 0;
                        // With countX 1 the single column draws both borders.
                        bool drawRightBorder = vertDiamondCounter == countX - 1;

                        // #7579
                        ISingleDiamondData singleDiamond = patternElement.DiamondData.SingleDiamondDataList.GetSingleDiamond(vertDiamondCounter, repCountY);
                        // Side neighbours in the same band come from the singleDiamondDataList
                        // parameter and stay null at the outer columns.
                        ISingleDiamondData leftDiamond = null;
                        ISingleDiamondData rightDiamond = null;
                        if (0 <= vertDiamondCounter - 1)
                        {
                            leftDiamond = singleDiamondDataList.GetSingleDiamond(vertDiamondCounter - 1, repCountY);
                        }

                        if (vertDiamondCounter + 1 < countX)
                        {
                            rightDiamond = singleDiamondDataList.GetSingleDiamond(vertDiamondCounter + 1, repCountY);
                        }

                        // Neighbours from the band below stay null for the first band, and the
                        // diagonal ones also at the outer columns. DrawFancyStitchStartEnd
                        // therefore receives nulls at every edge of the grid.
                        ISingleDiamondData bottomCenter = null;
                        ISingleDiamondData bottomLeft = null;
                        ISingleDiamondData bottomRight = null;
                        if (0 <= repCountY - 1)
                        {
                            bottomCenter = singleDiamondDataList.GetSingleDiamond(vertDiamondCounter, repCountY - 1);
                            if (0 <= vertDiamondCounter - 1)
                            {
                                bottomLeft = singleDiamondDataList.GetSingleDiamond(vertDiamondCounter - 1, repCountY - 1);
                            }

                            if (vertDiamondCounter + 1 < countX)
                            {
                                bottomRight = singleDiamondDataList.GetSingleDiamond(vertDiamondCounter + 1, repCountY - 1);
                            }
                        }

                        this.DrawFancyStitchStartEnd(patternElement, rowIndex, stitchPos, repeatHeightInStitches, stitchCount, stepWidth, stepHeight, adjustedDistX, verDiamondOffset, distYv, singleDiamond, leftDiamond, rightDiamond, bottomCenter, bottomLeft, bottomRight, drawLeftBorder, drawRightBorder, type);
                    }
                }
            }
        }
    }

    /// <inheritdoc/>
    public ISingleDiamondDataList CheckAndAdjustDiamondDataList(IDiamondData diamondData)
    {
        int countX = diamondData.RepeatCountHorizontal;
        int countY = diamondData.RepeatCountVertical;
        bool fancyStitch = diamondData.UseFancyStitch;
        DiamondColorKind diamondColor = diamondData.DiamondColorValue;

        // The colour helper is created on first use and kept in the field. ResetUsedColors runs on
        // every call, so colour choice starts over each time.
        if (this.diamondDataUtils == null)
        {
            this.diamondDataUtils = new DiamondDataUtils();
        }

        this.diamondDataUtils.ResetUsedColors();
        ISingleDiamondDataList singleDiamondDataList = diamondData.SingleDiamondDataList;
        ISingleDiamondDataList changedSingleDiamondDataList = diamondData.ChangedColorSingleDiamondDataList;
        // Both lists are sized to countX by countY, but only the first is filled and returned; the
        // changed-colour list is only resized.
        singleDiamondDataList.CheckForSize(countX, countY);
        changedSingleDiamondDataList.CheckForSize(countX, countY);
        for (int y = 0; y < countY; ++y)
        {
            for (int x = 0; x < countX; x++)
            {
                // GetColors receives the column and column count but not the row.
                DiamondDataUtils.ColorStruct color = this.diamondDataUtils.GetColors(x, countX, fancyStitch, diamondData);
                ISingleDiamondData sd = singleDiamondDataList.GetSingleDiamond(x, y);

                // Set runs before the colour assignments, so the colours written below replace any
                // that Set copies.
                sd.Set(diamondData);

                // Outside yarn-carrier mode each region keeps its own colour. The centre-right
                // fancy pair repeats the centre pair, and the centre-left pair repeats the
                // left-lower pair.
                if (DiamondColorKind.YarnCarrierColors != diamondColor)
                {
                    sd.ColorLeftUp = color.ColorDiamondLeftUpper;
                    sd.ColorLeftDown = color.ColorDiamondLeftLower;
                    sd.ColorRightUp = color.ColorDiamondRightUpper;
                    sd.ColorRightDown = color.ColorDiamondRightLower;
                    sd.ColorCenter = color.ColorDiamondCenter;

                    sd.ColorLeftUpperFirst = color.ColorFancyLeftUpperFirst;
                    sd.ColorLeftUpperSecond = color.ColorFancyLeftUpperSecond;
                    sd.ColorLeftLowerFirst = color.ColorFancyLeftLowerFirst;
                    sd.ColorLeftLowerSecond = color.ColorFancyLeftLowerSecond;
                    sd.ColorCenterFirst = color.ColorFancyCenterFirst;
                    sd.ColorCenterSecond = color.ColorFancyCenterSecond;
                    sd.ColorCenterRightFirst = color.ColorFancyCenterFirst;
                    sd.ColorCenterRightSecond = color.ColorFancyCenterSecond;
                    sd.ColorCenterLeftFirst = color.ColorFancyLeftLowerFirst;
                    sd.ColorCenterLeftSecond = color.ColorFancyLeftLowerSecond;
                    sd.ColorRightUpperFirst = color.ColorFancyRightUpperFirst;
                    sd.ColorRightUpperSecond = color.ColorFancyRightUpperSecond;
                    sd.ColorRightLowerFirst = color.ColorFancyRightLowerFirst;
                    sd.ColorRightLowerSecond = color.ColorFancyRightLowerSecond;
                }
                else
                {
                    // In yarn-carrier mode the upper regions take the lower regions' colours.
                    // Every Second fancy colour equals the First of its group, so each side uses
                    // one colour.
                    sd.ColorLeftUp = color.ColorDiamondLeftLower;
                    sd.ColorLeftDown = color.ColorDiamondLeftLower;
                    sd.ColorRightUp = color.ColorDiamondRightLower;
                    sd.ColorRightDown = color.ColorDiamondRightLower;
                    sd.ColorCenter = color.ColorDiamondCenter;

                    sd.ColorLeftUpperFirst = color.ColorFancyLeftLowerFirst;
                    sd.ColorLeftUpperSecond = color.ColorFancyLeftLowerFirst;
                    sd.ColorLeftLowerFirst = color.ColorFancyLeftLowerFirst;
                    sd.ColorLeftLowerSecond = color.ColorFancyLeftLowerFirst;
                    sd.ColorCenterFirst = color.ColorFancyRightLowerFirst;
                    sd.ColorCenterSecond = color.ColorFancyRightLowerFirst;
                    // CenterRight is copied before the override below, so it keeps the right-lower
                    // colour even when the centre switches to the left-lower one.
                    sd.ColorCenterRightFirst = sd.ColorCenterFirst;
                    sd.ColorCenterRightSecond = sd.ColorCenterSecond;
                    sd.ColorCenterLeftFirst = color.ColorFancyLeftLowerFirst;
                    sd.ColorCenterLeftSecond = color.ColorFancyLeftLowerFirst;
                    // When UseRightSideFancyStitchesColor is off, the centre fancy pair takes the
                    // left-lower colour instead of the right-lower one.
                    if (!diamondData.UseRightSideFancyStitchesColor)
                    {
                        sd.ColorCenterFirst = color.ColorFancyLeftLowerFirst;
                        sd.ColorCenterSecond = color.ColorFancyLeftLowerFirst;
                    }

                    sd.ColorRightUpperFirst = color.ColorFancyRightLowerFirst;
                    sd.ColorRightUpperSecond = color.ColorFancyRightLowerFirst;
                    sd.ColorRightLowerFirst = color.ColorFancyRightLowerFirst;
                    sd.ColorRightLowerSecond = color.ColorFancyRightLowerFirst;
                }
            }
        }

        // The returned list is the instance held in diamondData.SingleDiamondDataList, changed in
        // place.
        return singleDiamondDataList;
    }

    /// <summary>
    /// Calculates the height in stitches per repeat (one diamond)
    /// </summary>
    /// <param name="stitchCount">width of the repeat in stitches</param>
    /// <param name="stepWidth">width of step in stitches</param>
    /// <param name="stepHeight">height of step in needles</param>
    /// <param name="type">diamond type</param>
    /// <returns>The height</returns>
    public ushort GetRepeatHeightInStitches(int stitchCount, int stepWidth, int stepHeight, DiamondContourKind type)
    {
        if (DiamondContourKind.DiamondType1 == type || DiamondContourKind.DiamondType1Asymmetric == type)
        {
            // Counts the steps across the width after the first step, using integer division, so
            // stepWidth must be non-zero. An odd count is lowered to even: width 20 with step
            // width 1 gives 19, made 18; step width 2 gives 9, made 8.
            int halfRepHeight = ((stitchCount - stepWidth) / stepWidth);
            if (0 != (1 & halfRepHeight))
            {
                --halfRepHeight;
            }

            // Type 1 height is that even count times stepHeight: 18 × 2 = 36 rows.
            return (ushort)(halfRepHeight * stepHeight);
        }

        if (DiamondContourKind.DiamondType2 == type || DiamondContourKind.DiamondType2Asymmetric == type)
        {
            int halfRepHeight = ((stitchCount - stepWidth) / stepWidth);
            if (0 != (1 & halfRepHeight))
            {
                --halfRepHeight;
            }

            // Type 2 adds one more stepHeight: 18 × 2 + 2 = 38 rows.
            return (ushort)((halfRepHeight * stepHeight) + stepHeight);
        }

        // Any other contour kind yields 0.
        return 0;
    }

    /// <summary>
    /// Updates diamondDataList to the values in otherDiamondDataList.
    ///
    /// In the listToUpdate color values from listForupdate will be used if true for the diamond color setting:
    /// DiamondData.UseCustomColorTable == true - for colors
    /// DiamondData.UseFancyStitch == true - for fancy stitches
    /// </summary>
    /// <param name="listToUpdate">list to change</param>
    /// <param name="listForUpdate">list with new color values</param>
    public void UpdateDiamondDataList(ISingleDiamondDataList listToUpdate, ISingleDiamondDataList listForUpdate)
    {
        // The colour mode is read from DiamondPatternElement, not from either list, so that
        // property must be set before the call.
        if (listToUpdate == null || listForUpdate == null || this.DiamondPatternElement?.DiamondData == null)
        {
            return;
        }

        Dimension<int> sizeBase = listToUpdate.GetSize();
        Dimension<int> sizeOther = listForUpdate.GetSize();
        // An empty target list is left unchanged.
        if (sizeBase.Equals(Dimension<int>.Empty))
        {
            return;
        }

        int countY = sizeBase.Height;
        int countYother = sizeOther.Height;
        int countX = sizeBase.Width;
        int countXother = sizeOther.Width;

        // Only the overlap of the two grids is updated. Target 3×2 with source 2×4 updates columns
        // 0–1 of rows 0–1; the remaining target cells keep their values.
        for (int y = 0; y < countY; y++)
        {
            if (y >= countYother)
            {
                break;
            }

            for (int x = 0; x < countX; x++)
            {
                if (x >= countXother)
                {
                    break;
                }

                ISingleDiamondData sd = listToUpdate.GetSingleDiamond(x, y);
                ISingleDiamondData other = listForUpdate.GetSingleDiamond(x, y);
                // Yarn-carrier mode uses its own update on each cell; all other modes use
                // UpdateDiamondData.
                if (DiamondColorKind.YarnCarrierColors == DiamondPatternElement.DiamondData.DiamondColorValue)
                {
                    sd.UpdateDiamondDataYarnCarrierColors(other);
                }
                else
                {
                    sd.UpdateDiamondData(other);
                }
            }
        }
    }

    /// <summary>
    /// Save color and guid of diamond data ids to the diamond if the document will be closed
    /// Color: for diamond tile and yarn carriers
    /// Guid: for fancy stitches with module/storage element
    /// </summary>
    public void SaveColorAndGuidToDiamondOnClosing(IPatternElementData diamondPatternElement)
    {
        if (diamondPatternElement?.DiamondData == null)
        {
            return;
        }

        // Nothing is written unless earlier diamond data has been recorded in
        // prevPatternElementDiamondData.
        if (this.prevPatternElementDiamondData?.DiamondData == null)
        {
            return;
        }

        // drawDiamond is false while the data is rewritten and set true only at the end. The early
        // returns above leave it unchanged.
        this.drawDiamond = false;

        // In yarn-carrier mode the stored base colours overwrite the element's diamond colours.
        if (DiamondColorKind.YarnCarrierColors == diamondPatternElement.DiamondData.DiamondColorValue)
        {
            // Overwrite colors
            this.prevBaseColors.SetColorToIDiamondData(diamondPatternElement.DiamondData);
        }

        // Set fancy stitch ids if key #14284
        if (diamondPatternElement.DiamondData.LeftUpFancyStitchFirstElementKeyOrId.IsKey)
        {
            // All eleven fancy-stitch element references are handled the same way. A reference
            // that still holds a Key16 is looked up in the project's module collection and
            // replaced by the module's Id. If no module is found, the key stays.
            Key16 key = diamondPatternElement.DiamondData.LeftUpFancyStitchFirstElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.LeftUpFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.LeftUpFancyStitchSecondElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.LeftUpFancyStitchSecondElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.LeftUpFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.LeftDownFancyStitchFirstElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.LeftDownFancyStitchFirstElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.LeftDownFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.LeftDownFancyStitchSecondElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.LeftDownFancyStitchSecondElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.LeftDownFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.RightUpFancyStitchFirstElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.RightUpFancyStitchFirstElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.RightUpFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.RightUpFancyStitchSecondElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.RightUpFancyStitchSecondElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.RightUpFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.RightDownFancyStitchFirstElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.RightDownFancyStitchFirstElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.RightDownFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.RightDownFancyStitchSecondElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.RightDownFancyStitchSecondElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.RightDownFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.CenterFancyStitchFirstElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.CenterFancyStitchFirstElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.CenterFancyStitchFirstElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        if (diamondPatternElement.DiamondData.CenterFancyStitchSecondElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.CenterFancyStitchSecondElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.CenterFancyStitchSecondElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        // The break element reference is converted the same way as the ten corner and centre
        // references above.
        if (diamondPatternElement.DiamondData.FancyStitchBreakElementKeyOrId.IsKey)
        {
            Key16 key = diamondPatternElement.DiamondData.FancyStitchBreakElementKeyOrId.Key;
            IModuleRegionHost module = diamondPatternElement.StateData.PatternProject.ModuleCollection.GetModuleRegionHost(key);
            if (module != null)
            {
                diamondPatternElement.DiamondData.FancyStitchBreakElementKeyOrId = new UnionKeKeyOrId(module.Id);
            }
        }

        // Reached only when both null checks passed.
        this.drawDiamond = true;
    }

    /// <summary>
    /// Checks the size of the fancy stitch if available and updates size
    /// </summary>
    /// <param name="patternElementData">the master data</param>
    /// <returns>true if an additional fancy stitch element will be created</returns>
    private bool CheckSizeOfAdditionalFancyPatternElement(IPatternElementData patternElementData)
    {
        if (patternElementData?.DiamondData == null)
        {
            return false;
        }

        bool newFancyStitch = false;

        // Only a non-zero vertical fancy offset uses the additional element. It is sized to
        // |offset| rows by the master's needle count and true is returned. Otherwise it is left as
        // it is and false is returned.
        if (patternElementData.DiamondData.OffsetFancyStitchVertical != 0)
        {
            int nrOfNeedles = patternElementData.StateData.NrOfNeedles;
            short nrOfRows = Math.Abs(patternElementData.DiamondData.OffsetFancyStitchVertical);

            newFancyStitch = true;
            // Missing rows are inserted at the last index. Example: 1 row needing 3 inserts 2 rows
            // at index 0.
            if (this.patternElementAdditional.StateData.NrOfRows < nrOfRows)
            {
                int view = nrOfRows - this.patternElementAdditional.StateData.NrOfRows;

                ((IStateDataBase)this.patternElementAdditional.StateData).InsertRows(this.patternElementAdditional.StateData.NrOfRows - 1, view, true, false, false);
            }

            // Extra rows are removed from the end. Example: 5 rows needing 3 removes 2 rows
            // starting at index 3.
            if (this.patternElementAdditional.StateData.NrOfRows > nrOfRows)
            {
                int view = this.patternElementAdditional.StateData.NrOfRows - nrOfRows;

                ((IStateDataBase)this.patternElementAdditional.StateData).RemoveRows(this.patternElementAdditional.StateData.NrOfRows - view, view);
            }

            // Missing needles are inserted at the last needle index, as rows are.
            if (this.patternElementAdditional.StateData.NrOfNeedles < nrOfNeedles)
            {
                int view = nrOfNeedles - this.patternElementAdditional.StateData.NrOfNeedles;

                ((IStateDataBase)this.patternElementAdditional.StateData).InsertNeedles(this.patternElementAdditional.StateData.NrOfNeedles - 1, view, true, false, false);
            }

            // Extra needles are removed from the end, so the remaining needles keep their
            // positions.
            if (this.patternElementAdditional.StateData.NrOfNeedles > nrOfNeedles)
            {
                int view = this.patternElementAdditional.StateData.NrOfNeedles - nrOfNeedles;

                ((IStateDataBase)this.patternElementAdditional.StateData).RemoveNeedles(this.patternElementAdditional.StateData.NrOfNeedles - view, view, false);
            }
        }

        return newFancyStitch;
    }

    /// <summary>
    /// Clear stitches from row start to end
    /// </summary>
    private void ClearRowData(IPatternElementData diamondPatternElement)
    {
        // A null element is ignored.
        if (diamondPatternElement == null)
        {
            return;
        }

        foreach (IRowData row in diamondPatternElement.StateData.Rows)
        {
            // Clears needles 0 to NrOfNeedles in every row, limited to the needle data selected by
            // NeedleDatasToCopy.
            row.ClearNeedles(0, diamondPatternElement.StateData.NrOfNeedles, false, this.NeedleDatasToCopy);
        }
    }
    #endregion
}
