/*
 * Deactivates fancy stitches in a diamond pattern. It clears colours in the changed-colour copy of
 * the diamond grid and reads the original grid to decide what to clear. A row and needle are first
 * range-checked against the pattern's state data. The changed-colour list size is then checked,
 * and IdentifyDiamondData maps the row and needle to a grid cell and a field.
 * CanDeactivateFancyStitch and DeactivateFancyStitch accept only fourteen fancy fields; the latter
 * clears one cell or a column of rows, then calls CalculateDiamond. Cleanup detaches the
 * data-changed and transaction handlers and cleans up the previous diamond data.
 */
using System;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Diamond;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using NCalc;

namespace Phx.Components.Business
{
    /// <summary>Provides the business logic for handling the data of a diamond.</summary>
    internal partial class Diamond : IDiamond
    {
        #region public functions
        /// <summary>
        /// get the diamond data for the needle
        /// </summary>
        /// <param name="row"></param>
        /// <param name="needleIndex"></param>
        public (int, int, DiamondDataArray) GetDiamondDataArrayValue(IRowData row, int needleIndex)
        {
            // A missing diamond data set or a null row yields the sentinel (-1, -1, Undefined), so
            // callers test the third item for Undefined rather than expect an exception.
            if (this.DiamondPatternElement?.DiamondData == null || row == null)
                return new(-1, -1, DiamondDataArray.Undefined /* other version: DiamondDataArray.Diamond */);

            // The row index must be below NrOfRows and the needle index in 0 to NrOfNeedles - 1; a
            // needle index of -1 or exactly NrOfNeedles returns the same sentinel.
            if (row.RowIndex >= this.DiamondPatternElement.StateData.NrOfRows || needleIndex < 0 || needleIndex >= this.DiamondPatternElement.StateData.NrOfNeedles)
                return new(-1, -1, DiamondDataArray.Undefined /* other version: DiamondDataArray.Diamond */);

            // Runs before IdentifyDiamondData, in the same order as in DeactivateFancyStitch, so
            // both methods look up cells with the changed-colour list in the same state.
            this.CheckChangedColorDiamondDataListSize();
            int diamondXPos, diamondYPos;
            DiamondDataArray fancyStitchNumber;
            // IdentifyDiamondData reports failure through its return value; the out values are
            // then discarded and the sentinel is returned instead.
            if (!IdentifyDiamondData(this.DiamondPatternElement, row, needleIndex, out diamondXPos, out diamondYPos, out fancyStitchNumber))
                return new(-1, -1, DiamondDataArray.Undefined /* other version: DiamondDataArray.Diamond */);

            // Tuple order follows the out parameters: diamondXPos, diamondYPos, then the field
            // found at that needle; CanDeactivateFancyStitch reads only the third item.
            return new(diamondXPos, diamondYPos, fancyStitchNumber);
        }

        /// <summary>
        /// Check if for the given row and then needle index a change of the diamond colors are possible.
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="needleIndex">The needle index</param>
        public bool CanDeactivateFancyStitch(IRowData row, int needleIndex)
        {
            // A failed lookup yields Undefined, which is not in the set below, so an invalid row
            // or needle gives false.
            var dia = this.GetDiamondDataArrayValue(row, needleIndex).Item3;
            // The fourteen fancy fields are the first and second of left lower, left upper,
            // center, right lower, right upper, center left and center right.
            // DeactivateFancyStitch tests this same set as its own guard, so the two lists must be
            // changed together.
            if(dia == DiamondDataArray.FancyLeftLowerFirst || 
                dia == DiamondDataArray.FancyLeftLowerSecond ||
                dia == DiamondDataArray.FancyLeftUpperFirst ||
                dia == DiamondDataArray.FancyLeftUpperSecond ||
                dia == DiamondDataArray.FancyCenterFirst ||
                dia == DiamondDataArray.FancyCenterSecond ||
                dia == DiamondDataArray.FancyRightLowerFirst ||
                dia == DiamondDataArray.FancyRightLowerSecond ||
                dia == DiamondDataArray.FancyRightUpperFirst ||
                dia == DiamondDataArray.FancyRightUpperSecond ||
                dia == DiamondDataArray.FancyCenterLeftFirst ||
                dia == DiamondDataArray.FancyCenterLeftSecond ||
                dia == DiamondDataArray.FancyCenterRightFirst ||
                dia == DiamondDataArray.FancyCenterRightSecond)
                return true;
            return false;
        }

        /// <summary>
        /// Cleanup instance before deletion.
        /// </summary>
        public void Cleanup()
        {
            // DiamondPatternElement or its DiamondData may be null here; the Changed handler is
            // removed only when data exists.
            var diamondData = this.DiamondPatternElement?.DiamondData;
            if (diamondData != null)
            {
                // Removing the handler stops this instance from reacting to later changes of the
                // diamond data once it is being deleted.
                diamondData.Changed -= this.DiamondData_Changed;
            }

            // The transaction manager is resolved from the dependency injection factory at cleanup
            // time and both transaction handlers are removed from it. The previous diamond data is
            // then cleaned up through ICleanup; a null reference passes the cast and the
            // null-conditional call is skipped.
            ITransactionManager transactionManager = DependencyInjectionFactory.GetInstance<ITransactionManager>();
            transactionManager.TransactionStarted -= this.OnTransactionStarted;
            transactionManager.TransactionClosed -= this.OnTransactionClosed;
            ((ICleanup)this.prevPatternElementDiamondData)?.Cleanup();
        }
        /// <summary>
        /// Deactivate the fancy stitch at the given row and needle. 
        /// </summary>
        /// <param name="row">The row.</param>
        /// <param name="needleIndex">The needle index</param>
        /// <param name="isCompleteHeight">Indicates bind off/bind off link</param>
        public void DeactivateFancyStitch(IRowData row, int needleIndex, bool isCompleteHeight)
        {
            // Unlike GetDiamondDataArrayValue, invalid input here returns silently, changing
            // nothing and not recalculating the diamond.
            if (this.DiamondPatternElement?.DiamondData == null || row == null)
                return;

            if (row.RowIndex >= this.DiamondPatternElement.StateData.NrOfRows || needleIndex < 0 || needleIndex >= this.DiamondPatternElement.StateData.NrOfNeedles)
                return;

            // Same order as GetDiamondDataArrayValue: the size check comes first, then cell
            // identification.
            this.CheckChangedColorDiamondDataListSize();
            int diamondXPos, diamondYPos;
            DiamondDataArray fancyStitchNumber;
            // If no cell is found nothing is cleared and CalculateDiamond at the end is not
            // reached.
            if (!IdentifyDiamondData(this.DiamondPatternElement, row, needleIndex, out diamondYPos, out diamondXPos, out fancyStitchNumber))
                return;

            // Any field outside the fourteen fancy fields, such as Undefined, stops here; this is
            // the same set CanDeactivateFancyStitch tests.
            if (fancyStitchNumber != DiamondDataArray.FancyLeftLowerFirst &&
                fancyStitchNumber != DiamondDataArray.FancyLeftLowerSecond &&
                fancyStitchNumber != DiamondDataArray.FancyLeftUpperFirst &&
                fancyStitchNumber != DiamondDataArray.FancyLeftUpperSecond &&
                fancyStitchNumber != DiamondDataArray.FancyCenterFirst &&
                fancyStitchNumber != DiamondDataArray.FancyCenterSecond &&
                fancyStitchNumber != DiamondDataArray.FancyRightLowerFirst &&
                fancyStitchNumber != DiamondDataArray.FancyRightLowerSecond &&
                fancyStitchNumber != DiamondDataArray.FancyRightUpperFirst &&
                fancyStitchNumber != DiamondDataArray.FancyRightUpperSecond &&
                fancyStitchNumber != DiamondDataArray.FancyCenterLeftFirst &&
                fancyStitchNumber != DiamondDataArray.FancyCenterLeftSecond &&
                fancyStitchNumber != DiamondDataArray.FancyCenterRightFirst &&
                fancyStitchNumber != DiamondDataArray.FancyCenterRightSecond)
                return;

            // The original grid is only read in this method; its colours are what every decision
            // below compares against.
            var diamondDataList = this.DiamondPatternElement.DiamondData.SingleDiamondDataList;
            // The changed-colour grid is the only one written to; each step sets one of its fields
            // to Key16.Empty or copies a colour into it.
            var diamondDataListChangedColor = this.DiamondPatternElement.DiamondData.ChangedColorSingleDiamondDataList;
            // Sizes are taken once before any change. The changed list width bounds the right
            // neighbour in the partial case, and both widths bound the column in the complete
            // case.
            var dataListChangedSize = diamondDataListChangedColor.GetSize();
            var dataListSize = diamondDataList.GetSize();
            // if the spot was partially deactivated then only remove the spot
            if (!isCompleteHeight)
            {
                // Comparisons use the original spot, so fields already cleared in the changed copy
                // do not affect which partner fields are cleared.
                var orgSpot = diamondDataList.GetSingleDiamond(diamondXPos, diamondYPos);
                ISingleDiamondData currentSpot = diamondDataListChangedColor.GetSingleDiamond(diamondXPos, diamondYPos);
                // The hit field itself is always cleared; the branches below only add related
                // fields.
                currentSpot.SetColor(fancyStitchNumber, Key16.Empty);
                // True when the cell is in the last horizontal repeat; with RepeatCountHorizontal
                // 4 this holds only for diamondXPos 3. Only the two right lower branches use it.
                bool lastElement = (diamondXPos == (this.DiamondPatternElement.DiamondData.RepeatCountHorizontal - 1)); // last element for this needle

                // Each branch also clears the other field of the same pair when the original first
                // and second keys are equal. Example: left lower keys 7 and 7 with a hit on
                // FancyLeftLowerFirst leave both fields empty; keys 7 and 9 clear only the first.
                if (fancyStitchNumber == DiamondDataArray.FancyLeftLowerFirst)
                {
                    if (orgSpot.ColorLeftLowerFirst.Key == orgSpot.ColorLeftLowerSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyLeftLowerSecond, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyLeftLowerSecond)
                {
                    if (orgSpot.ColorLeftLowerFirst.Key == orgSpot.ColorLeftLowerSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyLeftLowerFirst, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyLeftUpperFirst)
                {
                    if (orgSpot.ColorLeftUpperFirst.Key == orgSpot.ColorLeftUpperSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyLeftUpperSecond, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyLeftUpperSecond)
                {
                    if (orgSpot.ColorLeftUpperFirst.Key == orgSpot.ColorLeftUpperSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyLeftUpperFirst, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyCenterFirst)
                {
                    if (orgSpot.ColorCenterFirst.Key == orgSpot.ColorCenterSecond.Key)
                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, Key16.Empty);
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyCenterSecond)
                {
                    if (orgSpot.ColorCenterFirst.Key == orgSpot.ColorCenterSecond.Key)
                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, Key16.Empty);
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyRightLowerFirst)
                {
                    if (orgSpot.ColorRightLowerFirst.Key == orgSpot.ColorRightLowerSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyRightLowerSecond, Key16.Empty);
                    }

                    // In the last repeat, center right fields whose original colour equals the
                    // right lower first colour are cleared too, each tested on its own.
                    if (lastElement)
                    {
                        if (orgSpot.ColorRightLowerFirst.Key == orgSpot.ColorCenterRightFirst.Key)
                            currentSpot.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                        if (orgSpot.ColorRightLowerFirst.Key == orgSpot.ColorCenterRightSecond.Key)
                            currentSpot.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyRightLowerSecond)
                {
                    if (orgSpot.ColorRightLowerFirst.Key == orgSpot.ColorRightLowerSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyRightLowerFirst, Key16.Empty);
                    }

                    // Same last-repeat rule as the branch above, but compared against the right
                    // lower second colour.
                    if (lastElement)
                    {
                        if (orgSpot.ColorRightLowerSecond.Key == orgSpot.ColorCenterRightFirst.Key)
                            currentSpot.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                        if (orgSpot.ColorRightLowerSecond.Key == orgSpot.ColorCenterRightSecond.Key)
                            currentSpot.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyRightUpperFirst)
                {
                    if (orgSpot.ColorRightUpperFirst.Key == orgSpot.ColorRightUpperSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyRightUpperSecond, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyRightUpperSecond)
                {
                    if (orgSpot.ColorRightUpperFirst.Key == orgSpot.ColorRightUpperSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyRightUpperFirst, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyCenterLeftFirst)
                {
                    if (orgSpot.ColorCenterLeftFirst.Key == orgSpot.ColorCenterLeftSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyCenterLeftSecond, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyCenterLeftSecond)
                {
                    if (orgSpot.ColorCenterLeftFirst.Key == orgSpot.ColorCenterLeftSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyCenterLeftFirst, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyCenterRightFirst)
                {
                    if (orgSpot.ColorCenterRightFirst.Key == orgSpot.ColorCenterRightSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                    }
                }
                else if (fancyStitchNumber == DiamondDataArray.FancyCenterRightSecond)
                {
                    if (orgSpot.ColorCenterRightFirst.Key == orgSpot.ColorCenterRightSecond.Key)
                    {
                        currentSpot.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                    }
                }

                // deactivate other colors of this spot
                if ((fancyStitchNumber == DiamondDataArray.FancyCenterRightFirst || fancyStitchNumber == DiamondDataArray.FancyCenterRightSecond) && diamondXPos + 1 < dataListChangedSize.Width)
                {
                    // This cell's center right fields pair with the next cell's center left
                    // fields, so both of those are cleared whatever their colours; the width check
                    // keeps diamondXPos + 1 inside the changed list.
                    currentSpot = diamondDataListChangedColor.GetSingleDiamond(diamondXPos + 1, diamondYPos);
                    currentSpot.SetColor(DiamondDataArray.FancyCenterLeftFirst, Key16.Empty);
                    currentSpot.SetColor(DiamondDataArray.FancyCenterLeftSecond, Key16.Empty);
                }
                else if ((fancyStitchNumber == DiamondDataArray.FancyCenterLeftFirst || fancyStitchNumber == DiamondDataArray.FancyCenterLeftSecond) && 0 <= diamondXPos - 1)
                {
                    // Mirror case: a center left hit clears both center right fields of the
                    // previous cell, and is skipped when diamondXPos is 0.
                    currentSpot = diamondDataListChangedColor.GetSingleDiamond(diamondXPos - 1, diamondYPos);
                    currentSpot.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                    currentSpot.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                }
            }

            //Deacivate complete row arrays
            else
            {
                // The side flags choose which outer fields are compared against the needle colour
                // in every processed row of the column.
                bool onlyLeft = fancyStitchNumber == DiamondDataArray.FancyLeftLowerFirst || fancyStitchNumber == DiamondDataArray.FancyLeftLowerSecond || fancyStitchNumber == DiamondDataArray.FancyLeftUpperFirst || fancyStitchNumber == DiamondDataArray.FancyLeftUpperSecond || fancyStitchNumber == DiamondDataArray.FancyCenterLeftFirst || fancyStitchNumber == DiamondDataArray.FancyCenterLeftSecond;
                bool onlyRight = fancyStitchNumber == DiamondDataArray.FancyCenterRightFirst || fancyStitchNumber == DiamondDataArray.FancyCenterRightSecond || fancyStitchNumber == DiamondDataArray.FancyRightLowerFirst || fancyStitchNumber == DiamondDataArray.FancyRightLowerSecond || fancyStitchNumber == DiamondDataArray.FancyRightUpperFirst || fancyStitchNumber == DiamondDataArray.FancyRightUpperSecond;
                bool onlyCenter = fancyStitchNumber == DiamondDataArray.FancyCenterFirst || fancyStitchNumber == DiamondDataArray.FancyCenterSecond;
                // A center hit counts as both sides, so left and right fields are cleared too, and
                // the center block below takes its onlyCenter branch first.
                if (onlyCenter)
                    onlyLeft = onlyRight = true;

                // The needle's front colour index in this row is the colour to remove; fields in
                // the column whose original key equals it are cleared or refilled.
                INeedleDataColorIndexFront needleDataArray = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                Key16[] needleBuffer;
                needleDataArray.TryGetInternalBuffer(out needleBuffer);
                // needleIndex was checked against NrOfNeedles above before it indexes this buffer.
                var needleValue = needleBuffer[needleIndex];
                // Rows are limited to the smaller of the list height and RepeatCountVertical; with
                // height 10 and 6 vertical repeats, rows 0 to 5 are processed.
                int counter = Math.Min(dataListSize.Height, (Int32)this.DiamondPatternElement.DiamondData.RepeatCountVertical);

                for (int i = 0; i < dataListSize.Height; i++)
                {
                    // Ends the loop once the vertical repeat count is reached, since counter can
                    // be smaller than the height.
                    if (i >= counter)
                        break;

                    // The column must exist in both grids, because each row reads the original
                    // spot and writes the changed one at the same position.
                    if (diamondXPos < dataListSize.Width && diamondXPos < dataListChangedSize.Width)
                    {
                        var orgSpot = diamondDataList.GetSingleDiamond(diamondXPos, i); // original diamond
                        var currentSpot = diamondDataListChangedColor.GetSingleDiamond(diamondXPos, i); // diamond at all rows with colors

                        // For left and center hits, each left lower and left upper field holding
                        // the needle colour in the original is cleared on its own.
                        if (onlyLeft)
                        {
                            if (orgSpot.ColorLeftLowerFirst.Key == needleValue.Key)
                                currentSpot.SetColor(DiamondDataArray.FancyLeftLowerFirst, Key16.Empty);
                            if (orgSpot.ColorLeftLowerSecond.Key == needleValue.Key)
                                currentSpot.SetColor(DiamondDataArray.FancyLeftLowerSecond, Key16.Empty);
                            if (orgSpot.ColorLeftUpperFirst.Key == needleValue.Key)
                                currentSpot.SetColor(DiamondDataArray.FancyLeftUpperFirst, Key16.Empty);
                            if (orgSpot.ColorLeftUpperSecond.Key == needleValue.Key)
                                currentSpot.SetColor(DiamondDataArray.FancyLeftUpperSecond, Key16.Empty);
                            
                            // When the removed colour sits in a center left field, the edge shared
                            // with the previous cell is refilled rather than left empty.
                            if (orgSpot.ColorCenterLeftFirst.Key == needleValue.Key || orgSpot.ColorCenterLeftSecond.Key == needleValue.Key)
                            {
                                // take values from previous spot
                                var orgPrevOrgSpot = diamondDataList.GetSingleDiamond(diamondXPos - 1, i);
                                // The null checks below keep this branch from writing when either
                                // neighbour spot at diamondXPos - 1 is missing.
                                var prevSpot = diamondDataListChangedColor.GetSingleDiamond(diamondXPos - 1, i);
                                // The refill needs both original right lower keys of the previous
                                // cell to be non-zero; its center right pair then takes those
                                // right lower colours.
                                if (orgPrevOrgSpot != null && prevSpot != null && orgPrevOrgSpot.ColorRightLowerFirst.Key != 0 && orgPrevOrgSpot.ColorRightLowerSecond.Key != 0)
                                {
                                    prevSpot.SetColor(DiamondDataArray.FancyCenterRightFirst, orgPrevOrgSpot.ColorRightLowerFirst);
                                    prevSpot.SetColor(DiamondDataArray.FancyCenterRightSecond, orgPrevOrgSpot.ColorRightLowerSecond);
                                }
                            }
                        }

                        // For right and center hits, right lower and right upper fields matching
                        // the needle colour are cleared.
                        if (onlyRight)
                        {
                            if (orgSpot.ColorRightLowerFirst.Key == needleValue.Key)
                                currentSpot.SetColor(DiamondDataArray.FancyRightLowerFirst, Key16.Empty);
                            if (orgSpot.ColorRightLowerSecond.Key == needleValue.Key)
                                currentSpot.SetColor(DiamondDataArray.FancyRightLowerSecond, Key16.Empty);
                            if (orgSpot.ColorRightUpperFirst.Key == needleValue.Key)
                                currentSpot.SetColor(DiamondDataArray.FancyRightUpperFirst, Key16.Empty);
                            if (orgSpot.ColorRightUpperSecond.Key == needleValue.Key)
                                currentSpot.SetColor(DiamondDataArray.FancyRightUpperSecond, Key16.Empty);
                            
                            // Mirror of the left side: a removed center right colour refills the
                            // next cell's center left pair from that cell's original left lower
                            // colours.
                            if (orgSpot.ColorCenterRightFirst.Key == needleValue.Key || orgSpot.ColorCenterRightSecond.Key == needleValue.Key)
                            {
                                //take values from next spot
                                var orgNextOrgSpot = diamondDataList.GetSingleDiamond(diamondXPos + 1, i);
                                var nextSpot = diamondDataListChangedColor.GetSingleDiamond(diamondXPos + 1, i);
                                // Both original left lower keys of the next cell must be non-zero
                                // for the copy to happen.
                                if (orgNextOrgSpot != null && nextSpot != null && orgNextOrgSpot.ColorLeftLowerFirst.Key != 0 && orgNextOrgSpot.ColorLeftLowerSecond.Key != 0)
                                {
                                    nextSpot.SetColor(DiamondDataArray.FancyCenterLeftFirst, orgNextOrgSpot.ColorLeftLowerFirst);
                                    nextSpot.SetColor(DiamondDataArray.FancyCenterLeftSecond, orgNextOrgSpot.ColorLeftLowerSecond);
                                }
                            }
                        }

                        // The center pair is only touched when one of its original colours is the
                        // removed colour.
                        if (orgSpot.ColorCenterFirst.Key == needleValue.Key || orgSpot.ColorCenterSecond.Key == needleValue.Key)
                        {
                            // For a center hit, the first side pair whose two fields both hold the
                            // removed colour decides the fill. Pairs are tested as right lower,
                            // right upper, left lower, left upper. The opposite side's pair at the
                            // same level is preferred, then its other pair, each only when both
                            // keys are non-zero.
                            if (onlyCenter)
                            {
                                // Example: needle key 5, right lower keys 5 and 5, left lower keys
                                // 3 and 4: the center becomes 3 and 4. If the left lower pair has
                                // a zero key but left upper is 2 and 2, the center becomes 2 and
                                // 2.
                                if (needleValue.Key == orgSpot.ColorRightLowerFirst.Key && needleValue.Key == orgSpot.ColorRightLowerSecond.Key)
                                {
                                    if (orgSpot.ColorLeftLowerFirst.Key != 0 && orgSpot.ColorLeftLowerSecond.Key != 0)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorLeftLowerFirst);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorLeftLowerSecond);
                                    }
                                    else if (orgSpot.ColorLeftUpperFirst.Key != 0 && orgSpot.ColorLeftUpperSecond.Key != 0)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorLeftUpperFirst);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorLeftUpperSecond);
                                    }
                                    else if (needleValue.Key == orgSpot.ColorRightUpperFirst.Key && needleValue.Key == orgSpot.ColorRightUpperSecond.Key)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, Key16.Empty);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, Key16.Empty);
                                    }
                                }
                                else if (needleValue.Key == orgSpot.ColorRightUpperFirst.Key && needleValue.Key == orgSpot.ColorRightUpperSecond.Key)
                                {
                                    // Right upper matched: left upper colours are tried before
                                    // left lower ones.
                                    if (orgSpot.ColorLeftUpperFirst.Key != 0 && orgSpot.ColorLeftUpperSecond.Key != 0)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorLeftUpperFirst);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorLeftUpperSecond);
                                    }
                                    else if (orgSpot.ColorLeftLowerFirst.Key != 0 && orgSpot.ColorLeftLowerSecond.Key != 0)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorLeftLowerFirst);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorLeftLowerSecond);
                                    }
                                    else if (needleValue.Key == orgSpot.ColorRightLowerFirst.Key && needleValue.Key == orgSpot.ColorRightLowerSecond.Key)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, Key16.Empty);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, Key16.Empty);
                                    }
                                }
                                else if (needleValue.Key == orgSpot.ColorLeftLowerFirst.Key && needleValue.Key == orgSpot.ColorLeftLowerSecond.Key)
                                {
                                    // Left lower matched: right lower colours are copied into the
                                    // center first, then right upper ones.
                                    if (orgSpot.ColorRightLowerFirst.Key != 0 && orgSpot.ColorRightLowerSecond.Key != 0)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorRightLowerFirst);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorRightLowerSecond);
                                    }
                                    else if (orgSpot.ColorRightUpperFirst.Key != 0 && orgSpot.ColorRightUpperSecond.Key != 0)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorRightUpperFirst);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorRightUpperSecond);
                                    }
                                    else if (needleValue.Key == orgSpot.ColorLeftUpperFirst.Key && needleValue.Key == orgSpot.ColorLeftUpperSecond.Key)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, Key16.Empty);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, Key16.Empty);
                                    }
                                }
                                else if (needleValue.Key == orgSpot.ColorLeftUpperFirst.Key && needleValue.Key == orgSpot.ColorLeftUpperSecond.Key)
                                {
                                    // Left upper matched: right upper colours are tried first,
                                    // then right lower ones.
                                    if (orgSpot.ColorRightUpperFirst.Key != 0 && orgSpot.ColorRightUpperSecond.Key != 0)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorRightUpperFirst);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorRightUpperSecond);
                                    }
                                    else if (orgSpot.ColorRightLowerFirst.Key != 0 && orgSpot.ColorRightLowerSecond.Key != 0)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorRightLowerFirst);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorRightLowerSecond);
                                    }
                                    else if (needleValue.Key == orgSpot.ColorLeftLowerFirst.Key && needleValue.Key == orgSpot.ColorLeftLowerSecond.Key)
                                    {
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, Key16.Empty);
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, Key16.Empty);
                                    }
                                }

                                // if all are the same color, then this color will be removed. we do not want such a diamond.
                                if (needleValue.Key == orgSpot.ColorRightLowerFirst.Key && needleValue.Key == orgSpot.ColorRightUpperFirst.Key && needleValue.Key == orgSpot.ColorLeftLowerFirst.Key && needleValue.Key == orgSpot.ColorLeftUpperFirst.Key)
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, Key16.Empty);
                                // First and second are tested separately, so one center field can
                                // stay while the other is emptied; both checks run after the
                                // refill above and override it.
                                if (needleValue.Key == orgSpot.ColorRightLowerSecond.Key && needleValue.Key == orgSpot.ColorRightUpperSecond.Key && needleValue.Key == orgSpot.ColorLeftLowerSecond.Key && needleValue.Key == orgSpot.ColorLeftUpperSecond.Key)
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, Key16.Empty);

                            }
                            else if (onlyLeft)
                            {
                                // For a left hit the center takes the right lower colours, or the
                                // right upper ones if the lower pair has a zero key; the left side
                                // is never a source here.
                                if (orgSpot.ColorRightLowerFirst.Key != 0 && orgSpot.ColorRightLowerSecond.Key != 0)
                                {
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorRightLowerFirst);
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorRightLowerSecond);
                                }
                                else if (orgSpot.ColorRightUpperFirst.Key != 0 && orgSpot.ColorRightUpperSecond.Key != 0)
                                {
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorRightUpperFirst);
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorRightUpperSecond);
                                }

                                // With no right colours at all nothing can refill the center, so
                                // only center fields equal to the removed colour are cleared and
                                // the other may remain.
                                if (orgSpot.ColorRightLowerFirst.Key == 0 && orgSpot.ColorRightLowerSecond.Key == 0 && orgSpot.ColorRightUpperFirst.Key == 0 && orgSpot.ColorRightUpperSecond.Key == 0)
                                {
                                    if (orgSpot.ColorCenterFirst.Key == needleValue.Key)
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, Key16.Empty);
                                    if (orgSpot.ColorCenterSecond.Key == needleValue.Key)
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, Key16.Empty);
                                }
                            }
                            else if (onlyRight)
                            {
                                // Mirror for a right hit: the center takes the left lower colours,
                                // else the left upper ones, when both keys of the pair are
                                // non-zero.
                                if (orgSpot.ColorLeftLowerFirst.Key != 0 && orgSpot.ColorLeftLowerSecond.Key != 0)
                                {
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorLeftLowerFirst);
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorLeftLowerSecond);
                                }
                                else if (orgSpot.ColorLeftUpperFirst.Key != 0 && orgSpot.ColorLeftUpperSecond.Key != 0)
                                {
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, orgSpot.ColorLeftUpperFirst);
                                    currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, orgSpot.ColorLeftUpperSecond);
                                }
                                // Without any left colours, the matching center fields are simply
                                // cleared.
                                if (orgSpot.ColorLeftLowerFirst.Key == 0 && orgSpot.ColorLeftLowerSecond.Key == 0 && orgSpot.ColorLeftUpperFirst.Key == 0 && orgSpot.ColorLeftUpperSecond.Key == 0)
                                {
                                    if (orgSpot.ColorCenterFirst.Key == needleValue.Key)
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterFirst, Key16.Empty);
                                    if (orgSpot.ColorCenterSecond.Key == needleValue.Key)
                                        currentSpot.SetColor(DiamondDataArray.FancyCenterSecond, Key16.Empty);
                                }
                            }
                        }
                        // These clears run whatever the side flags are. The current cell's own
                        // center left and center right fields holding the removed colour are
                        // emptied in each processed row. The neighbour refills above write only to
                        // the adjacent cell.
                        if (orgSpot.ColorCenterLeftFirst.Key == needleValue.Key)
                            currentSpot.SetColor(DiamondDataArray.FancyCenterLeftFirst, Key16.Empty);
                        if (orgSpot.ColorCenterLeftSecond.Key == needleValue.Key)
                            currentSpot.SetColor(DiamondDataArray.FancyCenterLeftSecond, Key16.Empty);
                        if (orgSpot.ColorCenterRightFirst.Key == needleValue.Key)
                            currentSpot.SetColor(DiamondDataArray.FancyCenterRightFirst, Key16.Empty);
                        if (orgSpot.ColorCenterRightSecond.Key == needleValue.Key)
                            currentSpot.SetColor(DiamondDataArray.FancyCenterRightSecond, Key16.Empty);
                    }
                }
            }
            // Recomputes the diamond from the updated changed-colour data after either branch; the
            // early returns above skip it, so a rejected call triggers no recalculation.
            this.CalculateDiamond(this.DiamondPatternElement, false);
        }
        #endregion
    }
}
