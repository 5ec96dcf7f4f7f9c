/*
 * Turns a run of unit moves along one side of a shape outline into steps. Each step pairs a
 * horizontal count with a vertical count and carries the border data in force and, where a run
 * ends at a turn or at the end, its form symbols. GetStepsWithFormData walks singleVectorSteps
 * once and moves a border cursor away from the anchor. It looks up border data in _borderDataArray
 * on vertical moves and closes steps at turns, at border changes within a vertical run, and when
 * the walk ends. The left and right sides run mirrored copies of the same walk, and the flat step
 * list then goes through GetGroupedSteps and GetMainLineSteps, whose result is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;

namespace Phx.Components.Business
{
    partial class CreateShapeFromPattern : ICreateShapeFromPattern
    {
        #region "Steps"

        /// <summary>
        /// Generates a list of steps with form data from the border data.
        /// </summary>
        /// <param name="singleVectorSteps">A list of single vector steps.</param>
        /// <param name="forLeftSide">Indicates whether the steps are for the left side or the right side.</param>
        /// <param name="anchorPosition">The anchor position.</param>
        /// <param name="borderDataExchangeRanges">The border data exchange ranges.</param>
        /// <param name="shapeElementType">The type of the shape element.</param>
        /// <returns>A list of grouped steps.</returns>
        private List<MainLineSteps> GetStepsWithFormData(List<IFabricPieceBusinessBase.Direction> singleVectorSteps, bool forLeftSide,
               Position<int> anchorPosition, List<BorderDataExchangeRange> borderDataExchangeRanges, ShapeElementType shapeElementType)
        {
            //A step = a straight lines equivalent to x stitches high and y stitches wide

            var lastColumn = false /* other version: shapeElementType == ShapeElementType.RightSplitHalfJiggering */;
            // lastColumn, just above, picks the mirrored offsets and sign tests used throughout.
            // This flag gates every MultiStepWidth calculation, which needs both it and
            // lastColumn, so while either is false every stepX stays 0.
            var isMultiStepWideningNeccessary = _rasterFormMode == RasterFormMode.Stitch && false /* other version: SinglePatternDataViewModel.KnittingTechnology == KnittingTechnology.Flatbed */;
            // Raw steps in walk order. StepX is the horizontal count and StepY the vertical count.
            // Steps closed at a turn or at the end carry form symbols, while plain steps split off
            // by a border change carry an empty symbol list.
            var steps = new List<StepWithFormData>();

            //No steps were taken
            if (singleVectorSteps.Count == 0)
                return new List<MainLineSteps>();

            //Get border data – how long and wide is the shape?
            if (forLeftSide)
            {
                // From here on firstSingleVectorStep holds the previous move's direction, because
                // it is overwritten at every turn. Comparing it with the current move tells a turn
                // from a continuation, so the first move always counts as a continuation and never
                // closes a step.
                var firstSingleVectorStep = singleVectorSteps[0];
                BorderData lastBorderData;
                // Holds the last vertical direction, Top or Bottom, and changes only when a Top
                // turn or a Top-to-Bottom split closes steps. A first Left move presumes the
                // outline came down (Bottom); any other first move presumes Top. It drives the
                // cursor offsets and whether horizontal turns close steps.
                var lastDirectionInSingleVectorSteps = firstSingleVectorStep == IFabricPieceBusinessBase.Direction.Left ? IFabricPieceBusinessBase.Direction.Bottom : IFabricPieceBusinessBase.Direction.Top;
                // Border cursor, one cell off the anchor. With lastColumn false and anchor
                // (10,20), a first Left move starts it at (10,19) and any other first move at
                // (9,18).
                var currentBorderPosition = lastColumn
                    ? new Position<int>(anchorPosition.X - 1, anchorPosition.Y - 1)
                    : lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Bottom ? new Position<int>(anchorPosition.X, anchorPosition.Y - 1) : new Position<int>(anchorPosition.X - 1, anchorPosition.Y - 2);
                lastBorderData = default;
                // Cell handed to GetFormSymbolData as the position of the current turn. For anchor
                // (10,20) it starts at (9,18) in both cases: one cell down-left of (10,19), or the
                // cursor itself.
                var movingDirectionPosition = lastColumn
                    ? currentBorderPosition
                    : lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Bottom ? new Position<int>(currentBorderPosition.X - 1, currentBorderPosition.Y - 1) : currentBorderPosition;

                // First argument of every GetFormSymbolData and UpdateFormModuleBorderData call.
                // On this side it is reset to lastColumn when a horizontal turn follows a Top run,
                // and to its negation at a Bottom turn.
                var s1 = lastColumn;
                // y counts horizontal moves (Left +1, Right -1) and y1 counts vertical moves (Top
                // +1, Bottom -1) since the last closed step; they become StepX and StepY.
                var y = 0;
                var y1 = 0;

                // Each move first updates the cursor and newBorderData. It is then handled either
                // as a turn, which may close steps and starts new counts, or as a continuation,
                // which may close a plain step on a border change and adds to the counts.
                for (var j = 0; j < singleVectorSteps.Count; j++)
                //Get steps
                {
                    var direction = singleVectorSteps[j];
                    // Every case of the switch below assigns this: horizontal moves carry the old
                    // value, vertical moves look it up.
                    BorderData newBorderData = default;

                    #region "Update XY data"
                    // The cursor must stay inside the grid, because vertical moves index
                    // _borderDataArray by its Y and an out-of-range row throws.
                    switch (direction)
                    {
                        case IFabricPieceBusinessBase.Direction.Left:
                            // A horizontal move that turns away from a Top run marks the current
                            // cell, taken before the cursor moves, as the turn position for the
                            // next form symbols.
                            if (firstSingleVectorStep != direction && lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Top)
                            {
                                movingDirectionPosition = currentBorderPosition;
                                s1 = lastColumn;
                            }
                            currentBorderPosition = new Position<int>(currentBorderPosition.X - 1, currentBorderPosition.Y);
                            // Horizontal moves stay in the same row, so they carry the previous
                            // border data forward instead of looking it up.
                            newBorderData = lastBorderData;
                            break;
                        case IFabricPieceBusinessBase.Direction.Right:
                            if (firstSingleVectorStep != direction && lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Top)
                            {
                                movingDirectionPosition = currentBorderPosition;
                                s1 = lastColumn;
                            }
                            currentBorderPosition = new Position<int>(currentBorderPosition.X + 1, currentBorderPosition.Y);
                            newBorderData = lastBorderData;
                            break;
                        case IFabricPieceBusinessBase.Direction.Top:
                            // Continuing upward moves one row up. The first Top after a Bottom run
                            // stays in the row and shifts one column instead, to the left when
                            // lastColumn is false, so (8,19) becomes (7,19).
                            currentBorderPosition = lastDirectionInSingleVectorSteps == direction ? new Position<int>(currentBorderPosition.X, currentBorderPosition.Y + 1) : new Position<int>(lastColumn ? currentBorderPosition.X + 1 : currentBorderPosition.X - 1, currentBorderPosition.Y);
                            // With IsRespectExistingShapeSymbols off, vertical moves get default
                            // border data. Otherwise the first entry in row Y whose XPosition
                            // equals the cursor X is used, or default when the row has none.
                            newBorderData = !_parameter.IsRespectExistingShapeSymbols ? default : _borderDataArray[currentBorderPosition.Y].FirstOrDefault(bd => bd.XPosition == currentBorderPosition.X);
                            // When _borderColorDataToUpdate is set, the found border data is
                            // replaced by what UpdateBorderData returns for this cell and the
                            // exchange ranges, before it is compared or stored.
                            if (_borderColorDataToUpdate != null)
                                newBorderData = UpdateBorderData(newBorderData, currentBorderPosition, borderDataExchangeRanges);
                            break;
                        case IFabricPieceBusinessBase.Direction.Bottom:
                            currentBorderPosition = lastDirectionInSingleVectorSteps == direction ? new Position<int>(currentBorderPosition.X, currentBorderPosition.Y - 1) : new Position<int>(lastColumn ? currentBorderPosition.X - 1 : currentBorderPosition.X + 1, currentBorderPosition.Y);
                            newBorderData = !_parameter.IsRespectExistingShapeSymbols ? default : _borderDataArray[currentBorderPosition.Y].FirstOrDefault(bd => bd.XPosition == currentBorderPosition.X);
                            if (_borderColorDataToUpdate != null)
                                newBorderData = UpdateBorderData(newBorderData, currentBorderPosition, borderDataExchangeRanges);
                            // Unlike the horizontal cases, a Bottom turn records the cursor after
                            // it has moved, and it sets s1 to the negation of lastColumn.
                            if (firstSingleVectorStep != direction)
                            {
                                movingDirectionPosition = currentBorderPosition;
                                s1 = !lastColumn;
                            }
                            break;
                    }
                    #endregion

                    // Recalculated for every move; it only becomes non-zero on a turn that closes
                    // a step past the limits below.
                    var stepX = 0;
                    // A turn: the pending counts describe the run that just ended. Depending on
                    // the new direction they are closed into zero, one or two steps before this
                    // move starts the new counts.
                    if (direction != firstSingleVectorStep)
                    {
                        switch (direction)
                        {
                            case IFabricPieceBusinessBase.Direction.Top:
                                // Symbols for the closed run are built from s1, the sign test of y
                                // (y > 0 while lastColumn is false), the turn cell and the width
                                // |y| as an unsigned count.
                                var formSymbolDataList1 = GetFormSymbolData(s1, lastColumn ? y < 0 : y > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(y));
                                // With _borderColorDataToUpdate set, the symbols are replaced by
                                // what UpdateFormModuleBorderData returns for them, the previous
                                // border data, the turn cell, the signed y and s1.
                                if (_borderColorDataToUpdate != null)
                                    formSymbolDataList1 = UpdateFormModuleBorderData(formSymbolDataList1, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, y, shapeElementType, s1);
                                // Only when no symbols came back and y is non-zero, and then only
                                // past a limit: y above twice WideningLimitCount, or y negative
                                // with |y| above NarrowingLimitCount. The width is half the
                                // distance from the turn cell to the anchor, truncated, so anchor
                                // X 10 and turn X 3 give 3.
                                if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList1.Count == 0 && y != 0)
                                {
                                    if (y > _parameter.WideningLimitCount * 2 || y < 0 && Math.Abs(y) > _parameter.NarrowingLimitCount)
                                        stepX = (anchorPosition.X - movingDirectionPosition.X) / 2;
                                }
                                // The step carries lastBorderData of the run just ended.
                                // newBorderData only becomes current at the end of the turn
                                // branch.
                                steps.Add(new StepWithFormData()
                                {
                                    StepX = y,
                                    StepY = y1,
                                    SteppingFactor = 1,
                                    BorderData = lastBorderData,
                                    FormSymbolDataList = formSymbolDataList1,
                                    MultiStepWidth = stepX
                                });
                                // y1 restarts at 1 because this Top move is already the first move
                                // of the new vertical run.
                                y = 0;
                                y1 = 1;
                                // With Top recorded, the next horizontal turn re-anchors the turn
                                // cell and the next Bottom turn splits the pending counts.
                                lastDirectionInSingleVectorSteps = IFabricPieceBusinessBase.Direction.Top;
                                break;
                            case IFabricPieceBusinessBase.Direction.Right:
                                // A Right turn closes a step only after a Bottom run. After a Top
                                // run the pending vertical count is kept and the horizontal moves
                                // add to it, so a Top-then-Right corner closes later as one step
                                // holding both counts.
                                if (lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Bottom)
                                {
                                    var formSymbolDataList2 = GetFormSymbolData(s1, lastColumn ? y < 0 : y > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(y));
                                    if (_borderColorDataToUpdate != null)
                                        formSymbolDataList2 = UpdateFormModuleBorderData(formSymbolDataList2, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, y, shapeElementType, s1);
                                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList2.Count == 0 && y != 0)
                                    {
                                        if (y > _parameter.WideningLimitCount * 2 || y < 0 && Math.Abs(y) > _parameter.NarrowingLimitCount)
                                            stepX = (anchorPosition.X - movingDirectionPosition.X) / 2;
                                    }
                                    // Same closing step as at a Top turn; both counts restart at 0
                                    // because this Right move is counted right after the block.
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = y,
                                        StepY = y1,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = formSymbolDataList2,
                                        MultiStepWidth = stepX
                                    });
                                    y = 0;
                                    y1 = 0;
                                }
                                // Counts this Right move as negative, so two Right moves leave y
                                // at -2.
                                --y;
                                break;
                            case IFabricPieceBusinessBase.Direction.Bottom:
                                // A Bottom turn after a Top run cannot share one step. The pending
                                // vertical count is closed first as a width-0 step without
                                // symbols, then the horizontal count as a height-0 step.
                                if (lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Top)
                                {
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = 0,
                                        StepY = y1,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = new List<FormSymbolData>()
                                    });
                                    var formSymbolDataList3 = GetFormSymbolData(s1, lastColumn ? y < 0 : y > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(y));
                                    if (_borderColorDataToUpdate != null)
                                        formSymbolDataList3 = UpdateFormModuleBorderData(formSymbolDataList3, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, y, shapeElementType, s1);
                                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList3.Count == 0 && y != 0)
                                    {
                                        if (y > _parameter.WideningLimitCount * 2 || y < 0 && Math.Abs(y) > _parameter.NarrowingLimitCount)
                                            stepX = (anchorPosition.X - movingDirectionPosition.X) / 2;
                                    }
                                    // This second step of the split keeps the carried border, like
                                    // the first step.
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = y,
                                        StepY = 0,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = formSymbolDataList3,
                                        MultiStepWidth = stepX
                                    });
                                    // Both counts restart. Bottom becomes the last vertical
                                    // direction, so later Left or Right turns close steps again.
                                    y = 0;
                                    y1 = 0;
                                    lastDirectionInSingleVectorSteps = IFabricPieceBusinessBase.Direction.Bottom;
                                }
                                // Counts this Bottom move whether or not a split happened; with
                                // Bottom already last, the downward count just keeps growing.
                                --y1;
                                break;
                            case IFabricPieceBusinessBase.Direction.Left:
                                // Mirror of the Right case: a Left turn closes the pending counts
                                // only after a Bottom run, then starts the horizontal count at +1.
                                if (lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Bottom)
                                {
                                    var formSymbolDataList4 = GetFormSymbolData(s1, lastColumn ? y < 0 : y > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(y));
                                    if (_borderColorDataToUpdate != null)
                                        formSymbolDataList4 = UpdateFormModuleBorderData(formSymbolDataList4, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, y, shapeElementType, s1);
                                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList4.Count == 0 && y != 0)
                                    {
                                        if (y > _parameter.WideningLimitCount * 2 || y < 0 && Math.Abs(y) > _parameter.NarrowingLimitCount)
                                            stepX = (anchorPosition.X - movingDirectionPosition.X) / 2;
                                    }
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = y,
                                        StepY = y1,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = formSymbolDataList4,
                                        MultiStepWidth = stepX
                                    });
                                    y = 0;
                                    y1 = 0;
                                }
                                ++y;
                                break;
                        }

                        // The new direction becomes the previous one. The border data of this move
                        // becomes current only after the closed steps have taken the old one.
                        firstSingleVectorStep = direction;
                        lastBorderData = newBorderData;
                    }
                    else
                    {
                        //Bullet 2 and 3

                        if (j > 0 && direction is IFabricPieceBusinessBase.Direction.Bottom or IFabricPieceBusinessBase.Direction.Top && !CompareBorderData(lastBorderData, newBorderData, false))
                        {
                            // A vertical continuation whose border data differs from the previous
                            // move's closes the counts so far into a plain step without symbols,
                            // so a step never spans two border data values. The first move is
                            // exempt because there is nothing before it to compare.
                            steps.Add(new StepWithFormData()
                            {
                                StepX = y,
                                StepY = y1,
                                SteppingFactor = 1,
                                BorderData = lastBorderData,
                                FormSymbolDataList = new List<FormSymbolData>()
                            });
                            y = 0;
                            y1 = 0;
                        }

                        // Adds the move to the pending counts with the same signs as in the turn
                        // branch.
                        switch (direction)
                        {
                            case IFabricPieceBusinessBase.Direction.Top:
                                y1++;
                                break;
                            case IFabricPieceBusinessBase.Direction.Right:
                                y--;
                                break;
                            case IFabricPieceBusinessBase.Direction.Bottom:
                                y1--;
                                break;
                            case IFabricPieceBusinessBase.Direction.Left:
                                y++;
                                break;
                        }
                        lastBorderData = newBorderData;
                    }
                }

                // Trace for anchor (10,20), moves Left, Left, Top, Top, Left and no border change.
                // The Top turn closes (2,0) with symbols at (9,18). The last Left re-anchors at
                // (7,20). After the loop y=1 and y1=2, so this block adds (0,2) and then (1,0).
                if (y != 0 && y1 > 0) //To prevent white line, stepY is bigger than 0
                {
                    // Vertical part first, without symbols, as in the Top-to-Bottom split inside
                    // the loop.
                    steps.Add(new StepWithFormData()
                    {
                        StepX = 0,
                        StepY = y1,
                        SteppingFactor = 1,
                        BorderData = lastBorderData,
                        FormSymbolDataList = new List<FormSymbolData>()
                    });
                    // The symbols of the final horizontal part use the last turn cell and s1 as
                    // the loop left them.
                    var formSymbolDataList = GetFormSymbolData(s1, lastColumn ? y < 0 : y > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(y));
                    if (_borderColorDataToUpdate != null)
                        formSymbolDataList = UpdateFormModuleBorderData(formSymbolDataList, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, y, shapeElementType, s1);
                    var stepX = 0;
                    // Same limit test and halving as inside the loop.
                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList.Count == 0)
                    {
                        if (y > _parameter.WideningLimitCount * 2 || y < 0 && Math.Abs(y) > _parameter.NarrowingLimitCount)
                            stepX = (anchorPosition.X - movingDirectionPosition.X) / 2;
                    }
                    steps.Add(new StepWithFormData()
                    {
                        StepX = y,
                        StepY = 0,
                        SteppingFactor = 1,
                        BorderData = lastBorderData,
                        FormSymbolDataList = formSymbolDataList,
                        MultiStepWidth = stepX
                    });
                }
                else
                {
                    // Also reached when y1 is zero or negative, such as after a trailing Bottom
                    // run, so the remaining width and height share one step.
                    var formSymbolDataList = GetFormSymbolData(s1, lastColumn ? y < 0 : y > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(y));
                    if (_borderColorDataToUpdate != null)
                        formSymbolDataList = UpdateFormModuleBorderData(formSymbolDataList, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, y, shapeElementType, s1);
                    var stepX = 0;
                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList.Count == 0)
                    {
                        if (y > _parameter.WideningLimitCount * 2 || y < 0 && Math.Abs(y) > _parameter.NarrowingLimitCount)
                            stepX = (anchorPosition.X - movingDirectionPosition.X) / 2;
                    }
                    // This final step may hold zero counts when the last turn already closed
                    // everything.
                    steps.Add(new StepWithFormData()
                    {
                        StepX = y,
                        StepY = y1,
                        SteppingFactor = 1,
                        BorderData = lastBorderData,
                        FormSymbolDataList = formSymbolDataList,
                        MultiStepWidth = stepX
                    });
                }
            }
            else
            {
                // Right-side walk: the same state machine mirrored. x and x1 replace y and y1, and
                // Right counts +1, so on both sides a positive horizontal count means the mirrored
                // direction.
                var firstSingleVectorStep = singleVectorSteps[0];
                BorderData lastBorderData;

                // A first Right move presumes a Bottom run; anything else presumes a Top run.
                var lastDirectionInSingleVectorSteps = firstSingleVectorStep == IFabricPieceBusinessBase.Direction.Right ? IFabricPieceBusinessBase.Direction.Bottom : IFabricPieceBusinessBase.Direction.Top;
                // The test on firstSingleVectorStep matches a test on
                // lastDirectionInSingleVectorSteps. With lastColumn false and anchor (10,20), a
                // first Right starts the cursor at (9,19), otherwise at (10,18).
                var currentBorderPosition = lastColumn
                    ? new Position<int>(anchorPosition.X, anchorPosition.Y - 1)
                    : firstSingleVectorStep == IFabricPieceBusinessBase.Direction.Right ? new Position<int>(anchorPosition.X - 1, anchorPosition.Y - 1) : new Position<int>(anchorPosition.X, anchorPosition.Y - 2);
                lastBorderData = default;
                // Starts at (10,18) in both cases: one cell down-right of (9,19), or the cursor
                // itself.
                var movingDirectionPosition = lastColumn
                    ? currentBorderPosition
                    : lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Bottom ? new Position<int>(currentBorderPosition.X + 1, currentBorderPosition.Y - 1) : currentBorderPosition;

                // s1 starts as the negation of lastColumn, and the resets are swapped too.
                // Horizontal turns after Top give the negation of lastColumn, and Bottom turns
                // give lastColumn.
                var s1 = !lastColumn;
                var x = 0;
                var x1 = 0;

                for (var j = 0; j < singleVectorSteps.Count; j++)
                //Get steps
                {
                    var direction = singleVectorSteps[j];
                    BorderData newBorderData;
                    // Every case below overwrites this: horizontal moves with the carried border
                    // data, vertical moves with the row lookup.
                    newBorderData = new BorderData();
                    switch (direction)
                    {
                        case IFabricPieceBusinessBase.Direction.Right:
                            // As on the left, a horizontal move turning away from a Top run marks
                            // the cell before moving.
                            if (firstSingleVectorStep != direction && lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Top)
                            {
                                movingDirectionPosition = currentBorderPosition;
                                s1 = !lastColumn;
                            }
                            currentBorderPosition = new Position<int>(currentBorderPosition.X + 1, currentBorderPosition.Y);
                            newBorderData = lastBorderData;
                            break;
                        case IFabricPieceBusinessBase.Direction.Left:
                            if (firstSingleVectorStep != direction && lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Top)
                            {
                                movingDirectionPosition = currentBorderPosition;
                                s1 = !lastColumn;
                            }
                            currentBorderPosition = new Position<int>(currentBorderPosition.X - 1, currentBorderPosition.Y);
                            newBorderData = lastBorderData;
                            break;
                        case IFabricPieceBusinessBase.Direction.Top:
                            // Mirrored column shift: the first Top after a Bottom run moves one
                            // column right when lastColumn is false.
                            currentBorderPosition = lastDirectionInSingleVectorSteps == direction ? new Position<int>(currentBorderPosition.X, currentBorderPosition.Y + 1) : new Position<int>(lastColumn ? currentBorderPosition.X - 1 : currentBorderPosition.X + 1, currentBorderPosition.Y);
                            newBorderData = !_parameter.IsRespectExistingShapeSymbols ? default : _borderDataArray[currentBorderPosition.Y].FirstOrDefault(bd => bd.XPosition == currentBorderPosition.X);
                            if (_borderColorDataToUpdate != null)
                                newBorderData = UpdateBorderData(newBorderData, currentBorderPosition, borderDataExchangeRanges);
                            break;
                        case IFabricPieceBusinessBase.Direction.Bottom:
                            // The first Bottom after a Top run shifts one column left when
                            // lastColumn is false; continuing down moves one row down.
                            currentBorderPosition = lastDirectionInSingleVectorSteps == direction ? new Position<int>(currentBorderPosition.X, currentBorderPosition.Y - 1) : new Position<int>(lastColumn ? currentBorderPosition.X + 1 : currentBorderPosition.X - 1, currentBorderPosition.Y);
                            newBorderData = !_parameter.IsRespectExistingShapeSymbols ? default : _borderDataArray[currentBorderPosition.Y].FirstOrDefault(bd => bd.XPosition == currentBorderPosition.X);
                            if (_borderColorDataToUpdate != null)
                                newBorderData = UpdateBorderData(newBorderData, currentBorderPosition, borderDataExchangeRanges);
                            // A Bottom turn records the cell after moving, as on the left side.
                            if (firstSingleVectorStep != direction)
                            {
                                movingDirectionPosition = currentBorderPosition;
                                s1 = lastColumn;
                            }
                            break;
                    }
                    var stepX = 0;
                    // Same turn handling as on the left, with Left and Right swapped.
                    if (direction != firstSingleVectorStep)
                    {
                        switch (direction)
                        {
                            case IFabricPieceBusinessBase.Direction.Top:
                                var formSymbolDataList1 = GetFormSymbolData(s1, lastColumn ? x < 0 : x > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(x));
                                if (_borderColorDataToUpdate != null)
                                    formSymbolDataList1 = UpdateFormModuleBorderData(formSymbolDataList1, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, x, shapeElementType, s1);
                                if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList1.Count == 0 && x != 0)
                                {
                                    // Mirrored width: half of the distance from the anchor to the
                                    // turn cell plus one, truncated, so anchor X 10 and turn X 17
                                    // give (17 - 10 + 1) / 2 = 4.
                                    if (x > _parameter.WideningLimitCount * 2 || x < 0 && Math.Abs(x) > _parameter.NarrowingLimitCount)
                                        stepX = (movingDirectionPosition.X - anchorPosition.X + 1) / 2;
                                }
                                steps.Add(new StepWithFormData()
                                {
                                    StepX = x,
                                    StepY = x1,
                                    SteppingFactor = 1,
                                    BorderData = lastBorderData,
                                    FormSymbolDataList = formSymbolDataList1,
                                    MultiStepWidth = stepX
                                });
                                x = 0;
                                // As on the left, this Top move is the first of the new vertical
                                // run.
                                x1 = 1;
                                lastDirectionInSingleVectorSteps = IFabricPieceBusinessBase.Direction.Top;
                                break;
                            case IFabricPieceBusinessBase.Direction.Left:
                                // A Left turn closes the pending counts only after a Bottom run,
                                // then counts itself as -1.
                                if (lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Bottom)
                                {
                                    var formSymbolDataList2 = GetFormSymbolData(s1, lastColumn ? x < 0 : x > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(x));
                                    if (_borderColorDataToUpdate != null)
                                        formSymbolDataList2 = UpdateFormModuleBorderData(formSymbolDataList2, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, x, shapeElementType, s1);
                                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList2.Count == 0 && x != 0)
                                    {
                                        if (x > _parameter.WideningLimitCount * 2 || x < 0 && Math.Abs(x) > _parameter.NarrowingLimitCount)
                                            stepX = (movingDirectionPosition.X - anchorPosition.X + 1) / 2;
                                    }
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = x,
                                        StepY = x1,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = formSymbolDataList2,
                                        MultiStepWidth = stepX
                                    });
                                    x = 0;
                                    x1 = 0;
                                }
                                --x;
                                break;
                            case IFabricPieceBusinessBase.Direction.Bottom:
                                if (lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Top)
                                {
                                    // Same split as on the left side for a Top to Bottom turn.
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = 0,
                                        StepY = x1,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = new List<FormSymbolData>()
                                    });
                                    var formSymbolDataList3 = GetFormSymbolData(s1, lastColumn ? x < 0 : x > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(x));
                                    if (_borderColorDataToUpdate != null)
                                        formSymbolDataList3 = UpdateFormModuleBorderData(formSymbolDataList3, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, x, shapeElementType, s1);
                                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList3.Count == 0 && x != 0)
                                    {
                                        if (x > _parameter.WideningLimitCount * 2 || x < 0 && Math.Abs(x) > _parameter.NarrowingLimitCount)
                                            stepX = (movingDirectionPosition.X - anchorPosition.X + 1) / 2;
                                    }
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = x,
                                        StepY = 0,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = formSymbolDataList3,
                                        MultiStepWidth = stepX
                                    });
                                    x = 0;
                                    x1 = 0;
                                    lastDirectionInSingleVectorSteps = IFabricPieceBusinessBase.Direction.Bottom;
                                }
                                // Counts this Bottom move, split or not.
                                --x1;
                                break;
                            case IFabricPieceBusinessBase.Direction.Right:
                                // Mirror of the Left case: Right closes the pending counts after a
                                // Bottom run and counts as +1.
                                if (lastDirectionInSingleVectorSteps == IFabricPieceBusinessBase.Direction.Bottom)
                                {
                                    var formSymbolDataList4 = GetFormSymbolData(s1, lastColumn ? x < 0 : x > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(x));
                                    if (_borderColorDataToUpdate != null)
                                        formSymbolDataList4 = UpdateFormModuleBorderData(formSymbolDataList4, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, x, shapeElementType, s1);
                                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList4.Count == 0 && x != 0)
                                    {
                                        if (x > _parameter.WideningLimitCount * 2 || x < 0 && Math.Abs(x) > _parameter.NarrowingLimitCount)
                                            stepX = (movingDirectionPosition.X - anchorPosition.X + 1) / 2;
                                    }
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = x,
                                        StepY = x1,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = formSymbolDataList4,
                                        MultiStepWidth = stepX
                                    });
                                    x = 0;
                                    x1 = 0;
                                }
                                ++x;
                                break;
                        }

                        // Previous direction and current border data move on only after the closed
                        // steps took the old values.
                        firstSingleVectorStep = direction;
                        lastBorderData = newBorderData;
                    }
                    else
                    {
                        //Bullet 2 and 3
                        if (j > 0)
                        {
                            // Same border change check as on the left side: only vertical
                            // continuations after the first move are compared.
                            if (direction is IFabricPieceBusinessBase.Direction.Bottom or IFabricPieceBusinessBase.Direction.Top)
                            {
                                if (!CompareBorderData(lastBorderData, newBorderData, false))
                                {
                                    steps.Add(new StepWithFormData()
                                    {
                                        StepX = x,
                                        StepY = x1,
                                        SteppingFactor = 1,
                                        BorderData = lastBorderData,
                                        FormSymbolDataList = new List<FormSymbolData>()
                                    });
                                    x = 0;
                                    x1 = 0;
                                }
                            }
                        }
                        // Right counts +1 and Left -1 here, the reverse of the left side.
                        switch (direction)
                        {
                            case IFabricPieceBusinessBase.Direction.Top:
                                x1++;
                                break;
                            case IFabricPieceBusinessBase.Direction.Right:
                                x++;
                                break;
                            case IFabricPieceBusinessBase.Direction.Bottom:
                                x1--;
                                break;
                            case IFabricPieceBusinessBase.Direction.Left:
                                x--;
                                break;
                        }
                        lastBorderData = newBorderData;
                    }
                }

                // Same ending as on the left: a remaining width together with an upward count is
                // split vertical-first, and anything else closes as one step.
                if (x != 0 && x1 > 0) //To prevent white line, stepY is bigger than 0
                {
                    steps.Add(new StepWithFormData()
                    {
                        StepX = 0,
                        StepY = x1,
                        SteppingFactor = 1,
                        BorderData = lastBorderData,
                        FormSymbolDataList = new List<FormSymbolData>()
                    });
                    // Symbols for the final horizontal part use the last turn cell and s1 from the
                    // loop.
                    var formSymbolDataList = GetFormSymbolData(s1, lastColumn ? x < 0 : x > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(x));
                    if (_borderColorDataToUpdate != null)
                        formSymbolDataList = UpdateFormModuleBorderData(formSymbolDataList, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, x, shapeElementType, s1);
                    var stepX = 0;
                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList.Count == 0)
                    {
                        if (x > _parameter.WideningLimitCount * 2 || x < 0 && Math.Abs(x) > _parameter.NarrowingLimitCount)
                            stepX = (movingDirectionPosition.X - anchorPosition.X + 1) / 2;
                    }
                    steps.Add(new StepWithFormData()
                    {
                        StepX = x,
                        StepY = 0,
                        SteppingFactor = 1,
                        BorderData = lastBorderData,
                        FormSymbolDataList = formSymbolDataList,
                        MultiStepWidth = stepX
                    });
                }
                else
                {
                    // Single closing step, also taken for a zero or negative x1.
                    var formSymbolDataList = GetFormSymbolData(s1, lastColumn ? x < 0 : x > 0, movingDirectionPosition, shapeElementType, (uint)Math.Abs(x));
                    if (_borderColorDataToUpdate != null)
                        formSymbolDataList = UpdateFormModuleBorderData(formSymbolDataList, lastBorderData, movingDirectionPosition, borderDataExchangeRanges, x, shapeElementType, s1);
                    var stepX = 0;
                    if (lastColumn & isMultiStepWideningNeccessary && formSymbolDataList.Count == 0)
                    {
                        if (x > _parameter.WideningLimitCount * 2 || x < 0 && Math.Abs(x) > _parameter.NarrowingLimitCount)
                            stepX = (movingDirectionPosition.X - anchorPosition.X + 1) / 2;
                    }
                    steps.Add(new StepWithFormData()
                    {
                        StepX = x,
                        StepY = x1,
                        SteppingFactor = 1,
                        BorderData = lastBorderData,
                        FormSymbolDataList = formSymbolDataList,
                        MultiStepWidth = stepX
                    });
                }
            }

            if (steps.Count == 0)
                return new List<MainLineSteps>();
            // The flat steps are grouped first and then converted into main-line steps for the
            // chosen side and shape element type.
            var stepsWithFormData = GetGroupedSteps(steps);
            var turnOffYEqualToZero = false /* other version: shapeElementType is ShapeElementType.RightSplitHalfJiggering or ShapeElementType.FullJiggering */;
            return GetMainLineSteps(stepsWithFormData, forLeftSide, turnOffYEqualToZero, shapeElementType);
        }
        #endregion
    }
}
