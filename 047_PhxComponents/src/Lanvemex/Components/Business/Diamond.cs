/*
 * Replaces the fancy-center colors of one diamond cell with colors taken from neighbouring corner
 * colors, either for that cell alone or for the same column of cells across the vertical repeats.
 * SwapFancyModule checks the row and needle and resolves them through IdentifyDiamondData into a
 * cell position and an element kind. It goes on only for the six fancy-center kinds. The local
 * SetColorsOfFancyCenter compares colors read from SingleDiamondDataList and writes its results
 * only into ChangedColorSingleDiamondDataList through SetColor. CalculateDiamond runs once after
 * the writes, and every early return skips it.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business
{
    internal partial class Diamond : IDiamond
    {
        /// <summary>
        /// Wechselt das Modul zum Phantomzeichnen
        /// </summary>
        /// <param name="row">Aktuelle Zeile</param>
        /// <param name="needleIndex">Index der zu verändernden Nadel</param>
        /// <param name="isCompleteHeight">Wechselt nur den Phantom-Modul am Cursor oder alle Module in der Höhe</param>
        public void SwapFancyModule(IRowData row, int needleIndex, bool isCompleteHeight)
        {
            // Without DiamondData or a row there is nothing to look up; returning here also skips
            // the recalculation at the end.
            if (DiamondPatternElement?.DiamondData == null || row == null)
            {
                return;
            }

            // Rejects rows at or beyond NrOfRows and needles outside 0 to NrOfNeedles - 1; with
            // NrOfNeedles = 200, needle 199 passes and needle 200 returns without any change.
            if ((row.RowIndex >= DiamondPatternElement.StateData.NrOfRows) ||
                (needleIndex < 0) || (needleIndex >= DiamondPatternElement.StateData.NrOfNeedles))
            {
                return;
            }

            // Kept ahead of IdentifyDiamondData and of every write to
            // ChangedColorSingleDiamondDataList further down.
            CheckChangedColorDiamondDataListSize();

            // IdentifyDiamondData maps the row and needle to the cell's width and height index and
            // to the element kind under the needle; when it returns false nothing is changed and
            // CalculateDiamond is not called.
            if (!IdentifyDiamondData(DiamondPatternElement, row, needleIndex, out int heightIndex, out int widthIndex, out DiamondDataArray diamondData))
            {
                return;
            }

            // Only the six fancy-center kinds continue; the kind found here stays fixed for the
            // rest of the call and selects which of the three blocks in SetColorsOfFancyCenter
            // runs.
            switch (diamondData)
            {
                // First and Second of the same module share one branch in SetColorsOfFancyCenter,
                // so the needle may point at either slot and both are handled together.
                case DiamondDataArray.FancyCenterFirst:
                case DiamondDataArray.FancyCenterSecond:
                case DiamondDataArray.FancyCenterRightFirst:
                case DiamondDataArray.FancyCenterRightSecond:
                case DiamondDataArray.FancyCenterLeftFirst:
                case DiamondDataArray.FancyCenterLeftSecond:
                    break;

                // Any other element kind leaves the pattern untouched and skips CalculateDiamond.
                default:
                    return;
            }

            // Every comparison and every copied color in SetColorsOfFancyCenter is read from this
            // list.
            ISingleDiamondDataList singleDiamondDataList = DiamondPatternElement.DiamondData.SingleDiamondDataList;
            // Results are written only into this list, through SetColor on the cells it returns.
            ISingleDiamondDataList changedColorSingleDiamondDataList = DiamondPatternElement.DiamondData.ChangedColorSingleDiamondDataList;

            // Decides the replacement colors for one cell at the given width and height index. Its
            // parameters shadow the outer widthIndex and heightIndex, so each call works on the
            // position passed in, while diamondData comes from the enclosing method. A return
            // inside it ends only this local call; in complete-height mode the loop still moves on
            // to the next row.
            void SetColorsOfFancyCenter(int widthIndex, int heightIndex)
            {
                // The cell that is inspected, and its counterpart in the changed-color list that
                // receives the new colors.
                ISingleDiamondData currentSingleDiamond = singleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex);
                ISingleDiamondData currentChangedColorSingleDiamond = changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex);

                // (1 _ 1)
                if (diamondData == DiamondDataArray.FancyCenterFirst || diamondData == DiamondDataArray.FancyCenterSecond)
                {
                    // (_ 3 _)
                    if ((currentSingleDiamond.ColorCenterFirst.Key == currentSingleDiamond.ColorLeftLowerFirst.Key) ||
                        (currentSingleDiamond.ColorCenterSecond.Key == currentSingleDiamond.ColorLeftLowerSecond.Key))
                    {
                        // Reached when the center color equals the lower-left corner in either
                        // slot, first or second; the replacement then comes from the opposite
                        // side, lower-right first and upper-right as fallback. A candidate corner
                        // is copied only when both of its keys are non-zero; if neither qualifies,
                        // nothing is written. Example: center first key 5, lower-left first key 5,
                        // lower-right keys 7 and 8, so the center becomes 7 and 8.
                        if (currentSingleDiamond.ColorRightLowerFirst.Key != 0 && currentSingleDiamond.ColorRightLowerSecond.Key != 0)
                        {
                            // FancyCenterFirst and FancyCenterSecond are always written as a pair
                            // from the same corner.
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorRightLowerFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorRightLowerSecond);
                        }
                        else if (currentSingleDiamond.ColorRightUpperFirst.Key != 0 && currentSingleDiamond.ColorRightUpperSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorRightUpperFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorRightUpperSecond);
                        }
                    }
                    // (3 _ _)
                    else if ((currentSingleDiamond.ColorCenterFirst.Key == currentSingleDiamond.ColorLeftUpperFirst.Key) ||
                        (currentSingleDiamond.ColorCenterSecond.Key == currentSingleDiamond.ColorLeftUpperSecond.Key))
                    {
                        // Center matches the upper-left corner: upper-right is preferred and
                        // lower-right is the fallback, so the color is taken straight across at
                        // the same height.
                        if (currentSingleDiamond.ColorRightUpperFirst.Key != 0 && currentSingleDiamond.ColorRightUpperSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorRightUpperFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorRightUpperSecond);
                        }
                        else if (currentSingleDiamond.ColorRightLowerFirst.Key != 0 && currentSingleDiamond.ColorRightLowerSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorRightLowerFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorRightLowerSecond);
                        }
                    }
                    // _ 3
                    else if ((currentSingleDiamond.ColorCenterFirst.Key == currentSingleDiamond.ColorRightLowerFirst.Key) ||
                        (currentSingleDiamond.ColorCenterSecond.Key == currentSingleDiamond.ColorRightLowerSecond.Key))
                    {
                        // Center matches the lower-right corner, the mirror of the first case:
                        // lower-left first, upper-left as fallback.
                        if (currentSingleDiamond.ColorLeftLowerFirst.Key != 0 && currentSingleDiamond.ColorLeftLowerSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorLeftLowerFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorLeftLowerSecond);
                        }
                        else if (currentSingleDiamond.ColorLeftUpperFirst.Key != 0 && currentSingleDiamond.ColorLeftUpperSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorLeftUpperFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorLeftUpperSecond);
                        }
                    }
                    // 3 _
                    else if ((currentSingleDiamond.ColorCenterFirst.Key == currentSingleDiamond.ColorRightUpperFirst.Key) ||
                        (currentSingleDiamond.ColorCenterSecond.Key == currentSingleDiamond.ColorRightUpperSecond.Key))
                    {
                        // Center matches the upper-right corner: upper-left first, lower-left as
                        // fallback.
                        if (currentSingleDiamond.ColorLeftUpperFirst.Key != 0 && currentSingleDiamond.ColorLeftUpperSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorLeftUpperFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorLeftUpperSecond);
                        }
                        else if (currentSingleDiamond.ColorLeftLowerFirst.Key != 0 && currentSingleDiamond.ColorLeftLowerSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorLeftLowerFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorLeftLowerSecond);
                        }
                    }
                    // _
                    // _ _
                    else if (((currentSingleDiamond.ColorRightLowerFirst.Key == 0 && currentSingleDiamond.ColorRightLowerSecond.Key == 0)) ||
                        ((currentSingleDiamond.ColorRightUpperFirst.Key == 0 && currentSingleDiamond.ColorRightUpperSecond.Key == 0)))
                    {
                        // None of the four corners matches, but one right corner has both keys
                        // zero; the center is then filled from the left side, lower-left before
                        // upper-left. Because this test comes before the left-side test, a cell
                        // with empty corners on both sides takes this branch.
                        if (currentSingleDiamond.ColorLeftLowerFirst.Key != 0 && currentSingleDiamond.ColorLeftLowerSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorLeftLowerFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorLeftLowerSecond);
                        }
                        else if (currentSingleDiamond.ColorLeftUpperFirst.Key != 0 && currentSingleDiamond.ColorLeftUpperSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorLeftUpperFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorLeftUpperSecond);
                        }
                    }
                    // _ _
                    // _
                    else if (((currentSingleDiamond.ColorLeftLowerFirst.Key == 0 && currentSingleDiamond.ColorLeftLowerSecond.Key == 0)) ||
                        ((currentSingleDiamond.ColorLeftUpperFirst.Key == 0 && currentSingleDiamond.ColorLeftUpperSecond.Key == 0)))
                    {
                        // Mirror of the branch above for an empty left corner: the center is
                        // filled from the right side, lower-right before upper-right. If no branch
                        // applies, the center colors stay as they are in the changed-color list.
                        if (currentSingleDiamond.ColorRightLowerFirst.Key != 0 && currentSingleDiamond.ColorRightLowerSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorRightLowerFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorRightLowerSecond);
                        }
                        else if (currentSingleDiamond.ColorRightUpperFirst.Key != 0 && currentSingleDiamond.ColorRightUpperSecond.Key != 0)
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterFirst, currentSingleDiamond.ColorRightUpperFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterSecond, currentSingleDiamond.ColorRightUpperSecond);
                        }
                    }
                }

                // Center-left module. Neighbours are looked up one column to the left (widthIndex
                // - 1) and one height index lower (heightIndex - 1); at column 0 or height index 0
                // these lookups use -1.
                if (diamondData == DiamondDataArray.FancyCenterLeftFirst || diamondData == DiamondDataArray.FancyCenterLeftSecond)
                {
                    // leftNext is the left neighbour at the same height index and leftNextNext the
                    // left neighbour one index lower; their right corners face this cell's left
                    // corners.
                    ISingleDiamondData leftNextSingleDiamond = singleDiamondDataList.GetSingleDiamond(widthIndex - 1, heightIndex);
                    ISingleDiamondData leftNextNextSingleDiamond = singleDiamondDataList.GetSingleDiamond(widthIndex - 1, heightIndex - 1);
                    // currentSingleDiamond2 is read at the same position as currentSingleDiamond
                    // and currentSingleDiamond3 one height index lower; their left corners are
                    // what this block compares and copies.
                    ISingleDiamondData currentSingleDiamond2 = singleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex);
                    ISingleDiamondData currentSingleDiamond3 = singleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex - 1);

                    // Writes in this block go only to the current position, through
                    // currentChangedColorSingleDiamond or currentChangedColorSingleDiamond2, and
                    // to the left neighbour at the same height index.
                    ISingleDiamondData leftNextChangedColorSingleDiamond = changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex - 1, heightIndex);
                    changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex - 1, heightIndex - 1);
                    ISingleDiamondData currentChangedColorSingleDiamond2 = changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex);
                    changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex - 1);

                    // (1 _ _)
                    //	 _ _ _
                    //	  _ _ 
                    if ((currentSingleDiamond.ColorCenterLeftFirst.Key == leftNextNextSingleDiamond?.ColorRightUpperFirst.Key) ||
                        (currentSingleDiamond.ColorCenterLeftSecond.Key == leftNextNextSingleDiamond?.ColorRightUpperSecond.Key))
                    {
                        // Reached when the center-left color equals leftNextNext's upper-right
                        // corner. With a null neighbour the ?. operand is null and the comparison
                        // is false, so a missing neighbour cannot match. The center-left then
                        // takes this cell's own left side: currentSingleDiamond3's upper-left
                        // first, currentSingleDiamond2's lower-left as fallback.
                        if ((currentSingleDiamond3 != null) && (currentSingleDiamond3.ColorLeftUpperFirst.Key != 0) && (currentSingleDiamond3.ColorLeftUpperSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, currentSingleDiamond3.ColorLeftUpperFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, currentSingleDiamond3.ColorLeftUpperSecond);
                        }
                        else if ((currentSingleDiamond2 != null) && (currentSingleDiamond2.ColorLeftLowerFirst.Key != 0) && (currentSingleDiamond2.ColorLeftLowerSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, currentSingleDiamond2.ColorLeftLowerFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, currentSingleDiamond2.ColorLeftLowerSecond);
                        }
                    }
                    // (2 _ _)
                    //	 1 _ _
                    //	  _ _ _
                    else if ((currentSingleDiamond.ColorCenterLeftFirst.Key == leftNextSingleDiamond?.ColorRightLowerFirst.Key) ||
                        (currentSingleDiamond.ColorCenterLeftSecond.Key == leftNextSingleDiamond?.ColorRightLowerSecond.Key))
                    {
                        // Match with leftNext's lower-right corner: the same two sources as the
                        // branch above, tried in the opposite order, lower-left before upper-left.
                        if ((currentSingleDiamond2 != null) && (currentSingleDiamond2.ColorLeftLowerFirst.Key != 0) && (currentSingleDiamond2.ColorLeftLowerSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, currentSingleDiamond2.ColorLeftLowerFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, currentSingleDiamond2.ColorLeftLowerSecond);
                        }
                        else if ((currentSingleDiamond3 != null) && (currentSingleDiamond3.ColorLeftUpperFirst.Key != 0) && (currentSingleDiamond3.ColorLeftUpperSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, currentSingleDiamond3.ColorLeftUpperFirst);
                            currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, currentSingleDiamond3.ColorLeftUpperSecond);
                        }
                    }
                    // (3 _ _)
                    //	 _ _ 2
                    //	  1 _ _
                    else if ((currentSingleDiamond.ColorCenterLeftFirst.Key == currentSingleDiamond3?.ColorLeftUpperFirst.Key) ||
                        (currentSingleDiamond.ColorCenterLeftSecond.Key == currentSingleDiamond3?.ColorLeftUpperSecond.Key))
                    {
                        // Center-left equals currentSingleDiamond3's upper-left, a corner on this
                        // cell's own side. The module then moves across: this cell's center-left
                        // is set to Key16.Empty and the left neighbour's center-right gets the
                        // facing corner, leftNextNext's upper-right first, leftNext's lower-right
                        // as fallback.
                        if ((leftNextNextSingleDiamond != null) && (leftNextNextSingleDiamond.ColorRightUpperFirst.Key != 0) && (leftNextNextSingleDiamond.ColorRightUpperSecond.Key != 0))
                        {
                            // Clearing this slot and filling the neighbour's slot happen in the
                            // same branch, so either both changes are made or neither is.
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterLeftFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterLeftSecond, Key16.Empty);
                            // The receiving slot is FancyCenterRight of the cell one column to the
                            // left at the same height index.
                            leftNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightFirst, leftNextNextSingleDiamond.ColorRightUpperFirst);
                            leftNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightSecond, leftNextNextSingleDiamond.ColorRightUpperSecond);
                        }
                        else if ((leftNextSingleDiamond != null) && (leftNextSingleDiamond.ColorRightLowerFirst.Key != 0) && (leftNextSingleDiamond.ColorRightLowerSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterLeftFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterLeftSecond, Key16.Empty);
                            leftNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightFirst, leftNextSingleDiamond.ColorRightLowerFirst);
                            leftNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightSecond, leftNextSingleDiamond.ColorRightLowerSecond);
                        }
                    }
                    //	 2 _ _
                    //	  1 _ _
                    // _ _ _
                    else if ((currentSingleDiamond.ColorCenterLeftFirst.Key == currentSingleDiamond2.ColorLeftLowerFirst.Key) ||
                        (currentSingleDiamond.ColorCenterLeftSecond.Key == currentSingleDiamond2.ColorLeftLowerSecond.Key))
                    {
                        // Center-left equals currentSingleDiamond2's lower-left: the same move to
                        // the left neighbour, now trying leftNext's lower-right before
                        // leftNextNext's upper-right.
                        if ((leftNextSingleDiamond != null) && (leftNextSingleDiamond.ColorRightLowerFirst.Key != 0) && (leftNextSingleDiamond.ColorRightLowerSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterLeftFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterLeftSecond, Key16.Empty);
                            leftNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightFirst, leftNextSingleDiamond.ColorRightLowerFirst);
                            leftNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightSecond, leftNextSingleDiamond.ColorRightLowerSecond);
                        }
                        else if ((leftNextNextSingleDiamond != null) && (leftNextNextSingleDiamond.ColorRightUpperFirst.Key != 0) && (leftNextNextSingleDiamond.ColorRightUpperSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterLeftFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterLeftSecond, Key16.Empty);
                            leftNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightFirst, leftNextNextSingleDiamond.ColorRightUpperFirst);
                            leftNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightSecond, leftNextNextSingleDiamond.ColorRightUpperSecond);
                        }
                    }
                    else
                    {
                        // No corner matched. First test: if one of this cell's left corners has
                        // both keys zero, the center-left is filled from the left neighbours,
                        // leftNextNext's upper-right before leftNext's lower-right.
                        if ((currentSingleDiamond2?.ColorLeftLowerFirst.Key == 0 && currentSingleDiamond2.ColorLeftLowerSecond.Key == 0) ||
                            (currentSingleDiamond3?.ColorLeftUpperFirst.Key == 0 && currentSingleDiamond3?.ColorLeftUpperSecond.Key == 0))
                        {
                            if ((leftNextNextSingleDiamond != null) && (leftNextNextSingleDiamond.ColorRightUpperFirst.Key != 0) && (leftNextNextSingleDiamond.ColorRightUpperSecond.Key != 0))
                            {
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, leftNextNextSingleDiamond.ColorRightUpperFirst);
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, leftNextNextSingleDiamond.ColorRightUpperSecond);
                            }
                            else if ((leftNextSingleDiamond != null) && (leftNextSingleDiamond.ColorRightLowerFirst.Key != 0) && (leftNextSingleDiamond.ColorRightLowerSecond.Key != 0))
                            {
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, leftNextSingleDiamond.ColorRightLowerFirst);
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, leftNextSingleDiamond.ColorRightLowerSecond);
                            }
                        }

                        // Second test, evaluated whether or not the first one applied: if a facing
                        // right corner of a left neighbour has both keys zero, the center-left is
                        // filled from this cell's own left corners, upper-left of
                        // currentSingleDiamond3 before lower-left of currentSingleDiamond2. When
                        // both tests hold, this write is issued last. A null neighbour makes its
                        // ?. comparison false, so it does not count as empty.
                        if ((leftNextSingleDiamond?.ColorRightLowerFirst.Key == 0 && leftNextSingleDiamond?.ColorRightLowerSecond.Key == 0) ||
                            (leftNextNextSingleDiamond?.ColorRightUpperFirst.Key == 0 && leftNextNextSingleDiamond?.ColorRightUpperSecond.Key == 0))
                        {
                            if ((currentSingleDiamond3 != null) && (currentSingleDiamond3.ColorLeftUpperFirst.Key != 0) && (currentSingleDiamond3.ColorLeftUpperSecond.Key != 0))
                            {
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, currentSingleDiamond3.ColorLeftUpperFirst);
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, currentSingleDiamond3.ColorLeftUpperSecond);
                            }
                            else if ((currentSingleDiamond2.ColorLeftLowerFirst.Key != 0) && (currentSingleDiamond2.ColorLeftLowerSecond.Key != 0))
                            {
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, currentSingleDiamond2.ColorLeftLowerFirst);
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, currentSingleDiamond2.ColorLeftLowerSecond);
                            }
                        }
                    }
                }

                // Rechter Fancy Block
                if (diamondData == DiamondDataArray.FancyCenterRightFirst || diamondData == DiamondDataArray.FancyCenterRightSecond)
                {
                    // Center-right module, the mirror of the left block: neighbours one column to
                    // the right (widthIndex + 1) and one height index lower (heightIndex - 1).
                    ISingleDiamondData currentSingleDiamond2 = singleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex);
                    ISingleDiamondData currentSingleDiamond3 = singleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex - 1);
                    // rightNext and rightNextNext supply the left corners that face this cell's
                    // right side.
                    ISingleDiamondData rightNextSingleDiamond = singleDiamondDataList.GetSingleDiamond(widthIndex + 1, heightIndex);
                    ISingleDiamondData rightNextNextSingleDiamond = singleDiamondDataList.GetSingleDiamond(widthIndex + 1, heightIndex - 1);

                    // Writes in this block go to the current position or to the right neighbour at
                    // the same height index.
                    ISingleDiamondData currentChangedColorSingleDiamond2 = changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex);
                    changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex, heightIndex - 1);
                    ISingleDiamondData rightNextChangedColorSingleDiamond = changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex + 1, heightIndex);
                    changedColorSingleDiamondDataList.GetSingleDiamond(widthIndex + 1, heightIndex - 1);

                    // _ _ (3
                    //	_ _ _ 
                    //	 _ _ 1
                    if ((currentSingleDiamond.ColorCenterRightFirst.Key == currentSingleDiamond3?.ColorRightUpperFirst.Key) ||
                        (currentSingleDiamond.ColorCenterRightSecond.Key == currentSingleDiamond3?.ColorRightUpperSecond.Key))
                    {
                        // Center-right equals currentSingleDiamond3's upper-right, a corner on its
                        // own side, so the module moves to the right neighbour: this cell's
                        // center-right is set to Key16.Empty and the neighbour's center-left gets
                        // rightNextNext's upper-left, or rightNext's lower-left as fallback.
                        if ((rightNextNextSingleDiamond != null) && (rightNextNextSingleDiamond.ColorLeftUpperFirst.Key != 0) && (rightNextNextSingleDiamond.ColorLeftUpperSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                            rightNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, rightNextNextSingleDiamond.ColorLeftUpperFirst);
                            rightNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, rightNextNextSingleDiamond.ColorLeftUpperSecond);
                            // Unlike in the left block, each successful write in this block ends
                            // the local call at once, so no later test can write again.
                            return;
                        }
                        if ((rightNextSingleDiamond != null) && (rightNextSingleDiamond.ColorLeftLowerFirst.Key != 0) && (rightNextSingleDiamond.ColorLeftLowerSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                            rightNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, rightNextSingleDiamond.ColorLeftLowerFirst);
                            rightNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, rightNextSingleDiamond.ColorLeftLowerSecond);
                            return;
                        }
                    }
                    // _ _ _ (2 
                    //	 _ _ 3
                    //	  _ _ 1
                    else if ((currentSingleDiamond.ColorCenterRightFirst.Key == currentSingleDiamond2?.ColorRightLowerFirst.Key) ||
                        (currentSingleDiamond.ColorCenterRightSecond.Key == currentSingleDiamond2?.ColorRightLowerSecond.Key))
                    {
                        // Center-right equals currentSingleDiamond2's lower-right: the same move,
                        // trying rightNext's lower-left before rightNextNext's upper-left.
                        if ((rightNextSingleDiamond != null) && (rightNextSingleDiamond.ColorLeftLowerFirst.Key != 0) && (rightNextSingleDiamond.ColorLeftLowerSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                            rightNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, rightNextSingleDiamond.ColorLeftLowerFirst);
                            rightNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, rightNextSingleDiamond.ColorLeftLowerSecond);
                            return;
                        }
                        if ((rightNextNextSingleDiamond != null) && (rightNextNextSingleDiamond.ColorLeftUpperFirst.Key != 0) && (rightNextNextSingleDiamond.ColorLeftUpperSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                            rightNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftFirst, rightNextNextSingleDiamond.ColorLeftUpperFirst);
                            rightNextChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterLeftSecond, rightNextNextSingleDiamond.ColorLeftUpperSecond);
                            return;
                        }
                    }
                    else if ((currentSingleDiamond.ColorCenterRightFirst.Key == rightNextNextSingleDiamond?.ColorLeftUpperFirst.Key) ||
                        (currentSingleDiamond.ColorCenterRightSecond.Key == rightNextNextSingleDiamond?.ColorLeftUpperSecond.Key))
                    {
                        // Center-right equals rightNextNext's upper-left, a neighbour's facing
                        // corner, so the color stays in this cell and is taken from its own right
                        // side: currentSingleDiamond3's upper-right first, currentSingleDiamond2's
                        // lower-right as fallback. Within the branch the slots are first set to
                        // Key16.Empty and then set to the chosen corner.
                        if ((currentSingleDiamond3 != null) && (currentSingleDiamond3.ColorRightUpperFirst.Key != 0) && (currentSingleDiamond3.ColorRightUpperSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, currentSingleDiamond3.ColorRightUpperFirst);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, currentSingleDiamond3.ColorRightUpperSecond);
                            return;
                        }
                        if ((currentSingleDiamond2 != null) && (currentSingleDiamond2.ColorRightLowerFirst.Key != 0) && (currentSingleDiamond2.ColorRightLowerSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, currentSingleDiamond2.ColorRightLowerFirst);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, currentSingleDiamond2.ColorRightLowerSecond);
                            return;
                        }
                    }
                    // _ _ (3
                    //	 _ _ _ 
                    //	  _ _ 1
                    else if ((currentSingleDiamond.ColorCenterRightFirst.Key == rightNextSingleDiamond?.ColorLeftLowerFirst.Key) ||
                        (currentSingleDiamond.ColorCenterRightSecond.Key == rightNextSingleDiamond?.ColorLeftLowerSecond.Key))
                    {
                        // Match with rightNext's lower-left: the same own-side sources as the
                        // branch above, tried lower-right before upper-right.
                        if ((currentSingleDiamond2 != null) && (currentSingleDiamond2.ColorRightLowerFirst.Key != 0) && (currentSingleDiamond2.ColorRightLowerSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, currentSingleDiamond2.ColorRightLowerFirst);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, currentSingleDiamond2.ColorRightLowerSecond);
                            return;
                        }
                        if ((currentSingleDiamond3 != null) && (currentSingleDiamond3.ColorRightUpperFirst.Key != 0) && (currentSingleDiamond3.ColorRightUpperSecond.Key != 0))
                        {
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightFirst, currentSingleDiamond3.ColorRightUpperFirst);
                            currentChangedColorSingleDiamond2.SetColor(DiamondDataArray.FancyCenterRightSecond, currentSingleDiamond3.ColorRightUpperSecond);
                            return;
                        }
                    }
                    else
                    {
                        // No corner matched. Because && binds tighter than ||, each pair of key
                        // tests checks one whole corner. If a facing left corner of a right
                        // neighbour has both keys zero, the center-right is filled from this
                        // cell's own right corners. Only when this test fails is the else-if below
                        // tried. A null neighbour makes its ?. comparison false and does not count
                        // as empty.
                        if (rightNextSingleDiamond?.ColorLeftLowerFirst.Key == 0 && rightNextSingleDiamond?.ColorLeftLowerSecond.Key == 0 ||
                            rightNextNextSingleDiamond?.ColorLeftUpperFirst.Key == 0 && rightNextNextSingleDiamond?.ColorLeftUpperSecond.Key == 0)
                        {
                            if ((currentSingleDiamond3 != null) && (currentSingleDiamond3.ColorRightUpperFirst.Key != 0) && (currentSingleDiamond3.ColorRightUpperSecond.Key != 0))
                            {
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightFirst, currentSingleDiamond3.ColorRightUpperFirst);
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightSecond, currentSingleDiamond3.ColorRightUpperSecond);
                                return;
                            }
                            else if ((currentSingleDiamond2 != null) && (currentSingleDiamond2.ColorRightLowerFirst.Key != 0) && (currentSingleDiamond2.ColorRightLowerSecond.Key != 0))
                            {
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightFirst, currentSingleDiamond2.ColorRightLowerFirst);
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightSecond, currentSingleDiamond2.ColorRightLowerSecond);
                                return;
                            }
                        }
                        else if (currentSingleDiamond2.ColorRightLowerFirst.Key == 0 && currentSingleDiamond2.ColorRightLowerSecond.Key == 0 ||
                            currentSingleDiamond3?.ColorRightUpperFirst.Key == 0 && currentSingleDiamond3?.ColorRightUpperSecond.Key == 0)
                        {
                            // Reached when one of this cell's own right corners has both keys
                            // zero: the center-right then takes rightNextNext's upper-left, or
                            // rightNext's lower-left as fallback.
                            if ((rightNextNextSingleDiamond != null) && (rightNextNextSingleDiamond.ColorLeftUpperFirst.Key != 0) && (rightNextNextSingleDiamond.ColorLeftUpperSecond.Key != 0))
                            {
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightFirst, rightNextNextSingleDiamond.ColorLeftUpperFirst);
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightSecond, rightNextNextSingleDiamond.ColorLeftUpperSecond);
                                return;
                            }
                            else if ((rightNextSingleDiamond != null) && (rightNextSingleDiamond.ColorLeftLowerFirst.Key != 0) && (rightNextSingleDiamond.ColorLeftLowerSecond.Key != 0))
                            {
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightFirst, rightNextSingleDiamond.ColorLeftLowerFirst);
                                currentChangedColorSingleDiamond.SetColor(DiamondDataArray.FancyCenterRightSecond, rightNextSingleDiamond.ColorLeftLowerSecond);
                                return;
                            }
                        }
                    }
                }
            }

            // The sizes of both lists bound the positions passed to SetColorsOfFancyCenter in
            // complete-height mode.
            Dimension<int> dimension = singleDiamondDataList.GetSize();
            Dimension<int> dimension2 = changedColorSingleDiamondDataList.GetSize();
            if (!isCompleteHeight)
            {
                // Only the cell found by IdentifyDiamondData is changed, using its indices as
                // returned.
                SetColorsOfFancyCenter(widthIndex, heightIndex);
            }
            else
            {
                // Rows run from 0 up to the smaller of the source height and RepeatCountVertical;
                // height 10 with RepeatCountVertical 4 gives rows 0 to 3, and height 3 with
                // RepeatCountVertical 4 gives rows 0 to 2. The width index stays fixed, so the
                // same column of cells is changed in every row.
                int num = System.Math.Min(dimension.Height, (int)DiamondPatternElement.DiamondData.RepeatCountVertical);
                for (int j = 0; j < num; j++)
                {
                    // The outer heightIndex is overwritten here; after the loop it no longer holds
                    // the row found by IdentifyDiamondData.
                    heightIndex = j;
                    // A changed-color list shorter than the source list ends the loop early; with
                    // a changed-color height of 2 the loop stops before row 2.
                    if (heightIndex >= dimension2.Height)
                    {
                        break;
                    }

                    // Since widthIndex does not change inside the loop, this test gives the same
                    // result for every row: either all rows are processed or none are.
                    if (widthIndex < dimension.Width && widthIndex < dimension2.Width)
                    {
                        SetColorsOfFancyCenter(widthIndex, heightIndex);
                    }
                }
            }

            // Recomputes the diamond from the updated data once, after all rows have been handled,
            // with false as the second argument.
            CalculateDiamond(DiamondPatternElement, false);
        }
    }
}
