/*
 * Places widening markers along the stepped edges of a rasterized shape and writes them into the
 * current form's per-row key, flag and raster-key arrays. The two scan methods walk the shape
 * matrix row by row and column by column, and track with a flag whether the scan is inside a run
 * of inside cells. Where such a run starts or ends with a step against a neighbouring row, they
 * take the shape line key from the edge cells, measure how far that key runs, and look up widening
 * information once per line number in a per-call cache. The inside pass compares each row with the
 * row above and can draw either plain or multi-step widenings. The outside pass compares each row
 * with the row below and draws only plain ones. DrawMultiWidening shares the instance's
 * wideningRows counter and the shape line's widening items, and appends any problems it finds to
 * dataReferences.ErrorMessages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business
{
    internal partial class FormShapeElement
    {
        #region Methods

        /// <summary>
        /// Draws one multi-step widening row between the middle of the inside span and one of its
        /// edges. When toRight is true, items come from CalculateLeftSide and markers move from the
        /// middle toward left, flagged ToLeft. Otherwise they move toward right and are flagged
        /// ToRight. countSteps is the run length found by the caller. On a calculation or position
        /// error, a message is appended and the method returns early. Markers already written for
        /// earlier items in that row stay in place.
        /// </summary>
        private void DrawMultiWidening(
            int rowIndex, int countSteps, bool toRight,
            (KeKey16 key, bool useMultiWidening, ushort lineNumber, FormFlags mask, ushort lineNumberEx) value)
        {
            // The calculation service is resolved from the dependency container on every call, and
            // it is used only in the recalculation branch.
            var calcStepService = DependencyInjectionFactory.GetInstance<ICalculateMultiSteppings>();

            // The shape line is looked up by the extended line number. If it is missing, the
            // method throws, because every later step reads or changes that line's widening items.
            var shapeLineRef = this.dataReferences.CurrentRasterizeSingleShape.TableShapeLine[new Key16(value.lineNumberEx)];
            if (shapeLineRef == null)
            {
                throw new InvalidOperationException("Line does not exist");
            }

            // The pivot line is the main line for the same number: its key is built from a default
            // first key, the main number of the extended line number, and sub-index 0. Only its
            // IsAutomatic flag is read here, and that flag selects recalculation over validation.
            var pivotLine = this.dataReferences.CurrentRasterizeSingleShape.TableShapeLine[ShapeLineTableKeyExtension.CreateShapeLineKey(default(Key16), new Key16(value.lineNumberEx).GetShapeLineMainNumber(), 0)];

            // The 1x1 technic halves the step count with integer division, so 6 becomes 3 and 5
            // becomes 2. The error message further down still reports the raw countSteps.
            var countStepsByTechnic = countSteps;
            if (dataReferences.Is1x1Technic)
            {
                countStepsByTechnic /= 2;
            }

            // The calculation mode reads and writes a separate widening collection on the same
            // shape line. All later lookups, deletes and adds go to the collection chosen here.
            var wideningRef = this.isMultiStepWideningForCalculation ? shapeLineRef.MultiStepWideningForCalculation : shapeLineRef.MultiStepWidening;

            // Each extended line number has a per-instance counter. The first call for a line
            // gives step row 1, the next gives 2, and so on. Items belong to a row through
            // SteppingRowIndex, so calls for one line must come in row order.
            this.wideningRows.TryAdd(value.lineNumberEx, 0);
            var currentRowStepIndex = (ushort)++this.wideningRows[value.lineNumberEx];

            // In calculation mode, every item for this step row is removed up front, so each
            // calculated item is later added as a new item. ToList takes a snapshot so the
            // collection is not changed while it is enumerated.
            if (this.isMultiStepWideningForCalculation)
            {
                foreach (var item in wideningRef.MultiStepWideningItems.ToList())
                {
                    if (item.SteppingRowIndex == currentRowStepIndex)
                    {
                        wideningRef.DeleteMultiStepWideningItem(item);
                    }
                }
            }

            // The inside span of the row sets the bounds. Example: left 10 and right 21 give
            // middleInside 10 + 11/2 = 15.
            var left = this.rasterFormShapeElementInfo.GetFirstInside(rowIndex);
            var right = this.rasterFormShapeElementInfo.GetLastInside(rowIndex);
            var middleInside = left + ((right - left) / 2);

            // Get present multi steppings for given raster row
            var presentMultiSteppings =
                wideningRef.MultiStepWideningItems.Where(item => item.SteppingRowIndex == currentRowStepIndex).ToArray();

            // Without recalculation, the stored items are drawn as they are, after the count and
            // width check below.
            var calculatedMultiSteppingItems = presentMultiSteppings;

            if (pivotLine.MultiStepWidening.IsAutomatic || this.isMultiStepWideningForCalculation)
            {
                // Recalculate multistepping widenings
                var hasChanged = false;

                (bool success, ICalculatedMultiStepItem[] calculatedSteppings) calculated;
                // In the 1x1 technic, the calculation runs on halved coordinates. Example:
                // middleInside 15 becomes 7, and left 10 becomes (10 + 1)/2 = 5.
                if (toRight)
                {
                    if (!dataReferences.Is1x1Technic)
                    {
                        calculated = calcStepService.CalculateLeftSide(
                            middleInside, left, countStepsByTechnic, null, currentRowStepIndex, 1
                        );
                    }
                    else
                    {
                        calculated = calcStepService.CalculateLeftSide(
                            middleInside / 2,
                            (left + 1) / 2,
                            countStepsByTechnic,
                            null,
                            currentRowStepIndex, 1);
                    }

                    // A failed calculation stops the whole row. No markers are drawn, and the
                    // error position is the left inside cell.
                    if (!calculated.success)
                    {
                        var position = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(left, rowIndex);
                        this.dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(position));
                        return;
                    }
                }
                else
                {
                    if (!dataReferences.Is1x1Technic)
                    {
                        calculated = calcStepService.CalculateRightSide(
                            middleInside, right, countStepsByTechnic, null, currentRowStepIndex, 1
                        );
                    }
                    else
                    {
                        // In the 1x1 technic, the right bound is halved after subtracting one.
                        // Example: right 21 becomes 10.
                        calculated = calcStepService.CalculateRightSide(
                            middleInside / 2,
                            (right - 1) / 2,
                            countStepsByTechnic,
                            null,
                            currentRowStepIndex, 1
                            );
                    }

                    if (!calculated.success)
                    {
                        // The error position is taken from the left inside cell for this side as
                        // well.
                        var position = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(left, rowIndex);
                        this.dataReferences.ErrorMessages.Add(new RAZ_MultiNarrowingDistanceErrorMessage(position));
                        return;
                    }
                }

                // If stored items exist but their count differs from the calculated count, every
                // item of this step row is deleted, in descending Index order. All calculated
                // items are then added fresh. If no items were stored, nothing is deleted.
                if (presentMultiSteppings.Length > 0 && presentMultiSteppings.Length != calculated.calculatedSteppings.Length)
                {
                    foreach (var item in wideningRef.MultiStepWideningItems.ToList().OrderByDescending(itm => itm.Index))
                    {
                        if (item.SteppingRowIndex == currentRowStepIndex)
                        {
                            wideningRef.DeleteMultiStepWideningItem(item);
                        }
                    }
                }

                // Calculated items are merged by matching step row and Index. An existing item is
                // overwritten only when its Distance differs, and a missing item is created.
                // Either case sets hasChanged.
                foreach (var stepItem in calculated.calculatedSteppings)
                {
                    var presentItem = wideningRef.MultiStepWideningItems.FirstOrDefault(item => item.SteppingRowIndex == currentRowStepIndex && item.Index == stepItem.Index);
                    if (presentItem != null)
                    {
                        // Recalculate
                        if (presentItem.Distance != stepItem.Distance)
                        {
                            hasChanged = true;
                            stepItem.CopyTo(presentItem);
                        }
                    }
                    else
                    {
                        hasChanged = true;
                        // The new item comes from the regular MultiStepWidening factory even in
                        // calculation mode. It is then added to whichever collection wideringRef
                        // points to.
                        var newMultiStepWideningItem = shapeLineRef.MultiStepWidening.CreateMultiStepWideningItem();
                        stepItem.CopyTo(newMultiStepWideningItem);
                        wideningRef.AddMultiStepWideningItem(newMultiStepWideningItem);
                    }
                }

                // The snapshot is refreshed so the drawing below uses the stored items rather than
                // the calculated objects.
                if (hasChanged)
                {
                    presentMultiSteppings =
                        wideningRef.MultiStepWideningItems.Where(item => item.SteppingRowIndex == currentRowStepIndex)
                            .ToArray();
                }

                calculatedMultiSteppingItems = presentMultiSteppings;
            }
            else
            {
                // The validation path for manually set items checks the step count against the
                // technic and checks that the summed distances fit between the middle and the
                // edge. Example: left 10, middle 15 and right 21 give 5 free positions on either
                // side.
                var activeStepsCount = 0;
                short distanceSum = 0;
                var widthFreePositions = toRight ? middleInside - left : right - middleInside - 1;

                foreach (var item in calculatedMultiSteppingItems)
                {
                    // An item with overlap width Two stands for two steps in the count compared
                    // with countStepsByTechnic, the step count of the technic.
                    if (item.ShapeOverlapWidthWidening == ShapeOverlapWidthWidening.Two)
                    {
                        activeStepsCount += 2;
                    }
                    else
                    {
                        ++activeStepsCount;
                    }

                    // Each item uses its distance plus one position for the marker itself.
                    // Example: distances 1 and 2 give a sum of 5.
                    distanceSum += item.Distance;
                    ++distanceSum;
                }

                // The 1x1 technic doubles the sum, so 5 becomes 10, to compare it with
                // widthFreePositions in full-resolution columns.
                if (dataReferences.Is1x1Technic)
                {
                    distanceSum *= 2;
                }

                // When there are no items, nothing is checked and nothing is drawn. A mismatch
                // only adds an error message, and drawing still goes on.
                if (activeStepsCount > 0)
                {
                    if (activeStepsCount != countStepsByTechnic || distanceSum > widthFreePositions)
                    {
                        var position = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(left, rowIndex);
                        this.dataReferences.ErrorMessages.Add(new RAZ_MultiStepWideningCountErrorMessage(activeStepsCount, countSteps, position));
                    }
                }
            }


            // The three arrays below belong to the same row and share column indexes, so each
            // marker writes the same column in all three.
            var currentForm = this.dataReferences.CurrentForm;

            // Take values through reference, they are not copies
            var keys = currentForm.FormModuleKey(rowIndex);
            var masks = currentForm.ShapeFlags(rowIndex);
            var fkeys = currentForm.RasterFormKey(rowIndex);

            // Moving left from the middle, the first item steps back by its distance alone, and
            // each later item adds one more for the previous marker. Example (not 1x1): middle 15
            // with distances 1 and 2 gives columns 14, then 14 - 3 = 11.
            if (toRight)
            {
                var currentPosition = middleInside;
                foreach (var pair in calculatedMultiSteppingItems.OrderBy(item => item.Index))
                {
                    var intPairDistance = pair.Distance;

                    if (currentPosition != middleInside)
                    {
                        ++intPairDistance;
                    }

                    var resultPairDistance = this.dataReferences.Is1x1Technic ? intPairDistance * 2 : intPairDistance;

                    currentPosition -= resultPairDistance;
                    // In the 1x1 technic, the marker must sit on an odd column. Example: middle 14
                    // with distance 1 gives 14 - 2 = 12, which is bumped to 13.
                    if (dataReferences.Is1x1Technic && currentPosition % 2 == 0)
                    {
                        currentPosition++;
                    }

                    // A raster form in L0 mode needs an even column, so an odd result is moved up
                    // by one.
                    if (this.dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm
                        && this.dataReferences.RasterFormMode == RasterFormMode.L0)
                    {
                        if (currentPosition % 2 != 0)
                        {
                            currentPosition++;
                        }
                    }

                    // A position below zero is reported at column 0. A position left of the inside
                    // span is reported at left. Both return, so later items of the row are not
                    // drawn.
                    if (currentPosition < 0)
                    {
                        var position = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(0, rowIndex);
                        this.dataReferences.ErrorMessages.Add(new RAZ_MultiStepWideningPosErrorMessage(position));
                        return;
                    }

                    if (currentPosition < left)
                    {
                        var position = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(left, rowIndex);
                        this.dataReferences.ErrorMessages.Add(new RAZ_MultiStepWideningPosErrorMessage(position));
                        return;
                    }

                    // The mask is built from zero and holds only the stepping direction and the
                    // item's overlap width. The raster key links the cell back to the extended
                    // line number and the item's Index.
                    var mask = (FormFlags)0;
                    mask = FormFlagsEncoder.SetWideningSteppingDirection(mask, ShapeSteppingDirection.ToLeft);
                    mask = FormFlagsEncoder.SetWideningOverlapWidth(mask, pair.ShapeOverlapWidthWidening);
                    masks[currentPosition] = mask;
                    keys[currentPosition] = value.key;
                    fkeys[currentPosition] = new FKey32(value.lineNumberEx, pair.Index);
                }
            }
            else
            {
                // Moving right, every item, including the first, adds one position to its
                // distance. Example (not 1x1): middle 15 with distances 1 and 2 gives columns 17,
                // then 17 + 3 = 20.
                var currentPosition = middleInside;
                foreach (var pair in calculatedMultiSteppingItems.OrderBy(item => item.Index))
                {
                    var intPairDistance = pair.Distance;
                    ++intPairDistance;

                    var resultPairDistance = this.dataReferences.Is1x1Technic ? intPairDistance * 2 : intPairDistance;

                    currentPosition += resultPairDistance;
                    // In the 1x1 technic, an even column is moved down by one, which keeps markers
                    // on odd columns while they stay left of the step.
                    if (dataReferences.Is1x1Technic && currentPosition % 2 == 0)
                    {
                        currentPosition--;
                    }

                    // A marker at or past the target width is reported at the last column. A
                    // marker right of the inside span is reported at right. Both stop the row.
                    if (currentPosition >= this.dataReferences.TargetWidth)
                    {
                        var position = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.dataReferences.TargetWidth - 1, rowIndex);
                        this.dataReferences.ErrorMessages.Add(new RAZ_MultiStepWideningPosErrorMessage(position));
                        return;
                    }

                    if (currentPosition > right)
                    {
                        var position = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(right, rowIndex);
                        this.dataReferences.ErrorMessages.Add(new RAZ_MultiStepWideningPosErrorMessage(position));
                        return;
                    }

                    var mask = (FormFlags)0;
                    mask = FormFlagsEncoder.SetWideningSteppingDirection(mask, ShapeSteppingDirection.ToRight);
                    mask = FormFlagsEncoder.SetWideningOverlapWidth(mask, pair.ShapeOverlapWidthWidening);
                    masks[currentPosition] = mask;
                    keys[currentPosition] = value.key;
                    fkeys[currentPosition] = new FKey32(value.lineNumberEx, pair.Index);
                }
            }
        }
        /// <summary>
        /// Finds stepped edges of the inside area by comparing each row with the row above,
        /// starting at FirstValidRow + 1 so the row above always exists. The column loop runs to
        /// LastValidColumn + 1 so that a run touching the last column still produces a closing
        /// transition. isOutside is set true on entering a run of inside cells and false on leaving
        /// it.
        /// </summary>
        private void FindWideningPositionsForInsideElements()
        {
            // The cache lives for one call and is keyed by line number, so FindWideningInformation
            // runs at most once per line in the left-edge branch.
            var wideningCache =
                new Dictionary<int, (KeKey16 key, bool useMultiWidening, ushort lineNumber, FormFlags mask, ushort lineNumberEx)>();

            for (var rowIndex = this.rasterFormShapeElementInfo.FirstValidRow + 1;
                 rowIndex <= this.rasterFormShapeElementInfo.LastValidRow;
                 ++rowIndex)
            {
                var isOutside = false;
                var lastInsidePosition = Position<int>.Empty;

                for (var columnIndex = this.rasterFormShapeElementInfo.FirstValidColumn;
                     columnIndex <= this.rasterFormShapeElementInfo.LastValidColumn + 1;
                     columnIndex++)
                {
                    // The left edge of a run: a column inside the target width, no open run, and
                    // an inside cell.
                    if (columnIndex < this.dataReferences.TargetWidth
                        && !isOutside
                        && this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].isInside)
                    {
                        // Only plain left wideings
                        isOutside = true;

                        // A widening is needed only when the cell above is not inside, meaning the
                        // run starts further left than in the previous row.
                        if (!this.rasterFormShapeElementInfo.Matrix[rowIndex - 1, columnIndex].isInside)
                        {
                            var spaceCount = 0;
                            // The bottom key of the current cell is tried first. The run of cells
                            // to the right that carry the same key gives spaceCount. Example: key
                            // 7 on columns 4 to 7 gives 4.
                            var wideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].bottomKey;

                            if (wideningLineNumber != 0)
                            {
                                lastInsidePosition = new Position<int>(columnIndex, rowIndex);

                                for (var i = columnIndex; i < this.dataReferences.TargetWidth; i++)
                                {
                                    if (this.rasterFormShapeElementInfo.Matrix[rowIndex, i].bottomKey != wideningLineNumber)
                                    {
                                        break;
                                    }

                                    ++spaceCount;
                                }
                            }
                            else
                            {
                                // As a fallback, the top key of the cell above is used, and its
                                // run is counted in the row above.
                                wideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex - 1, columnIndex].topKey;
                                if (wideningLineNumber != 0)
                                {
                                    lastInsidePosition = new Position<int>(columnIndex, (rowIndex - 1));
                                    for (var i = columnIndex; i < this.dataReferences.TargetWidth; i++)
                                    {
                                        if (this.rasterFormShapeElementInfo.Matrix[rowIndex - 1, i].topKey != wideningLineNumber)
                                        {
                                            break;
                                        }

                                        ++spaceCount;
                                    }
                                }
                            }

                            // With no key on either side, continue skips the rest of this column,
                            // but the run stays open.
                            if (wideningLineNumber == 0)
                            {
                                continue;
                            }

                            // The fourth argument is true on this left-edge side and false on the
                            // right-edge side below.
                            if (!wideningCache.TryGetValue(wideningLineNumber, out (KeKey16 key, bool useMultiWidening, ushort lineNumber, FormFlags mask, ushort lineNumberEx) value))
                            {
                                value = this.FindWideningInformation(wideningLineNumber, lastInsidePosition, spaceCount, true);
                                wideningCache.Add(wideningLineNumber, value);
                            }

                            if ((value.lineNumber != 0 && value.key.Key != 0) && (value.lineNumber != 0 && value.key.Key != 0))
                            {
                                // Both drawings target the row above. A plain widening is drawn at
                                // the first column after the key's run. A multi widening gets the
                                // run length as its step count.
                                if (!value.useMultiWidening)
                                {
                                    this.DrawWidening(rowIndex - 1, columnIndex + spaceCount, true, value);
                                }
                                else
                                {
                                    this.DrawMultiWidening(rowIndex - 1, spaceCount, true, value);
                                }
                            }
                        }
                    }

                    // The right edge of an open run: past the target width or at the first cell
                    // that is not inside. The checks then look at the last inside column,
                    // columnIndex - 1.
                    if (isOutside && (columnIndex >= this.dataReferences.TargetWidth
                        || !this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].isInside))
                    {
                        // Only plain right wideings
                        isOutside = false;

                        if (!rasterFormShapeElementInfo.Matrix[rowIndex - 1, columnIndex - 1].isInside)
                        {
                            var spaceCount = 0;

                            var wideningLineNumber = (ushort)0;

                            // The guard keeps columnIndex - 1 from going negative.
                            if (columnIndex > 0)
                            {
                                // On this side, the top key of the cell above is tried before the
                                // bottom key of the current row. The run is counted leftwards from
                                // the last inside column.
                                wideningLineNumber = rasterFormShapeElementInfo.Matrix[rowIndex - 1, columnIndex - 1].topKey;

                                if (wideningLineNumber != 0)
                                {
                                    lastInsidePosition = new Position<int>((columnIndex - 1), (rowIndex - 1));
                                    for (var i = columnIndex - 1; i >= 0; i--)
                                    {
                                        if (rasterFormShapeElementInfo.Matrix[rowIndex - 1, i].topKey != wideningLineNumber)
                                        {
                                            break;
                                        }

                                        ++spaceCount;
                                    }
                                }
                                else
                                {
                                    wideningLineNumber = rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].bottomKey;

                                    if (wideningLineNumber != 0)
                                    {
                                        lastInsidePosition = new Position<int>((columnIndex - 1), rowIndex);
                                        for (var i = columnIndex - 1; i >= 0; i--)
                                        {
                                            if (rasterFormShapeElementInfo.Matrix[rowIndex, i].bottomKey != wideningLineNumber)
                                            {
                                                break;
                                            }

                                            ++spaceCount;
                                        }
                                    }
                                }
                            }

                            if (wideningLineNumber != 0)
                            {
                                // The cache is only read here. FindWideningInformation is called
                                // with false for the right-edge side.
                                if (!wideningCache.TryGetValue(wideningLineNumber, out (KeKey16 key, bool useMultiWidening, ushort lineNumber, FormFlags mask, ushort lineNumberEx) value))
                                {
                                    value = this.FindWideningInformation(wideningLineNumber, lastInsidePosition, spaceCount, false);
                                }

                                if (value.lineNumber != 0 && value.key.Key != 0)
                                {
                                    if (!value.useMultiWidening)
                                    {
                                        // The plain widening lands one column left of the run.
                                        // Example: the run ends at columnIndex 12 and covers
                                        // columns 11, 10 and 9 (spaceCount 3), so the marker goes
                                        // to 12 - 3 - 1 = 8.
                                        this.DrawWidening(rowIndex - 1, columnIndex - spaceCount - 1, false, value);
                                    }
                                    else
                                    {
                                        this.DrawMultiWidening(rowIndex - 1, spaceCount, false, value);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Mirrors the inside pass for edges against the row below. It starts at FirstValidRow and
        /// only draws plain widenings: values that ask for a multi widening are left out. rowOffset
        /// places left-edge markers one column, or two in the 1x1 technic, before the span.
        /// </summary>
        private void WriteWideningPositionsForOutsideElements()
        {
            var wideningCache = new Dictionary<int, (KeKey16 key, bool useMultiWidening, ushort lineNumber, FormFlags mask, ushort lineNumberEx)>();
            var rowOffset = this.dataReferences.Is1x1Technic ? 2 : 1;

            for (var rowIndex = this.rasterFormShapeElementInfo.FirstValidRow;
                 rowIndex <= this.rasterFormShapeElementInfo.LastValidRow;
                 rowIndex++)
            {
                var isOutside = false;
                var lastInsidePosition = Position<int>.Empty;

                for (var columnIndex = this.rasterFormShapeElementInfo.FirstValidColumn;
                     columnIndex <= this.rasterFormShapeElementInfo.LastValidColumn + 1;
                     columnIndex++)
                {
                    // The left edge of a run, bounded here by LastValidColumn instead of the
                    // target width.
                    if (columnIndex <= this.rasterFormShapeElementInfo.LastValidColumn
                        && !isOutside
                        && this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].isInside)
                    {
                        // Only plain left wideings
                        isOutside = true;

                        // The row below must lie below TargetHeight - 1, and the cell below must
                        // not be inside, meaning the run reaches further out than the next row.
                        if (rowIndex < this.dataReferences.TargetHeight - 2
                            && !this.rasterFormShapeElementInfo.Matrix[rowIndex + 1, columnIndex].isInside)
                        {
                            var leftWideningLineNumber = (ushort)0;
                            var rightWideningLineNumber = (ushort)0;
                            var spaceCount = 0;

                            // The bottom key of the row below is tried first. The line bounding
                            // the span on the left comes from this cell's left key, or else from
                            // the right key of the cell before it.
                            var wideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex + 1, columnIndex].bottomKey;
                            if (wideningLineNumber != 0)
                            {
                                lastInsidePosition = new Position<int>(columnIndex, rowIndex + 1);
                                leftWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey;
                                if (leftWideningLineNumber == 0)
                                {
                                    leftWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].rightKey;
                                }

                                // The run of equal keys is counted rightwards. At the first
                                // mismatch, if that cell is not inside, the line bounding the span
                                // on the right is read from its left key, or else from its
                                // neighbour's right key.
                                for (var i = columnIndex; i < this.dataReferences.TargetWidth; i++)
                                {
                                    if (this.rasterFormShapeElementInfo.Matrix[rowIndex + 1, i].bottomKey != wideningLineNumber)
                                    {
                                        if (!this.rasterFormShapeElementInfo.Matrix[rowIndex, i].isInside)
                                        {
                                            rightWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, i].leftKey;

                                            if (rightWideningLineNumber == 0)
                                            {
                                                rightWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, i - 1].rightKey;
                                            }
                                        }

                                        break;
                                    }

                                    ++spaceCount;
                                }

                                // If a right bounding line was found, the edge is skipped when its
                                // widening line and the left bounding line have different main
                                // line keys. A line that GetLine does not return compares as null.
                                if (rightWideningLineNumber != 0
                                    && this.GetLine(wideningLineNumber)?.MainLineKey.Key != this.GetLine(leftWideningLineNumber)?.MainLineKey.Key)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // As a fallback, the top key of the current row is used, and the
                                // run is counted in this row.
                                wideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].topKey;
                                if (wideningLineNumber != 0)
                                {
                                    lastInsidePosition = new Position<int>(columnIndex, rowIndex);
                                    leftWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey;
                                    if (leftWideningLineNumber == 0)
                                    {
                                        leftWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].rightKey;
                                    }
                                }

                                // This count runs even when no key was found. The zero check below
                                // then discards that case.
                                for (var i = columnIndex; i < this.dataReferences.TargetWidth; i++)
                                {
                                    if (this.rasterFormShapeElementInfo.Matrix[rowIndex, i].topKey != wideningLineNumber)
                                    {
                                        if (!this.rasterFormShapeElementInfo.Matrix[rowIndex, i].isInside)
                                        {
                                            rightWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, i].leftKey;

                                            if (rightWideningLineNumber == 0)
                                            {
                                                rightWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, i - 1].rightKey;
                                            }
                                        }

                                        break;
                                    }

                                    ++spaceCount;
                                }

                                if (rightWideningLineNumber != 0
                                    && this.GetLine(wideningLineNumber)?.MainLineKey.Key != this.GetLine(leftWideningLineNumber)?.MainLineKey.Key)
                                {
                                    continue;
                                }
                            }

                            // Drawing needs both the widening line and the left bounding line.
                            if (wideningLineNumber == 0 || leftWideningLineNumber == 0)
                            {
                                continue;
                            }

                            // Plain widening
                            if (!wideningCache.TryGetValue(wideningLineNumber,
                                    out (KeKey16 key, bool useMultiWidening, ushort lineNumber, FormFlags mask, ushort lineNumberEx) value))
                            {
                                value = this.FindWideningInformation(wideningLineNumber, lastInsidePosition, spaceCount, false);
                                wideningCache.Add(wideningLineNumber, value);
                            }

                            // Check multi widening
                            if (value.lineNumber == 0 && value.key.Key != 0)
                            {
                                if (!wideningCache.TryGetValue(leftWideningLineNumber,
                                        out value))
                                {
                                    value = this.FindWideningInformation(leftWideningLineNumber, lastInsidePosition, spaceCount, false);
                                    wideningCache.Add(leftWideningLineNumber, value);
                                }
                            }

                            // Only plain widenings are drawn, at this row and rowOffset columns
                            // before the span. Example: columnIndex 8 in the 1x1 technic gives
                            // column 6.
                            if (value.lineNumber != 0 && value.key.Key != 0)
                            {
                                if (!value.useMultiWidening)
                                {
                                    this.DrawWidening(rowIndex, columnIndex - rowOffset, false, value);
                                }
                            }
                        }
                    }

                    // The right edge of an open run. As in the inside pass, the checks use the
                    // last inside column, columnIndex - 1.
                    if (isOutside && (columnIndex > this.rasterFormShapeElementInfo.LastValidColumn
                                      || !rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].isInside))
                    {
                        // Only plain right wideings
                        isOutside = false;

                        // This mirrors the left edge: the bottom key of the row below at the last
                        // inside column is tried first. The right bounding line comes from the
                        // right key of that column, or else from the left key of the next cell.
                        if (rowIndex < this.dataReferences.TargetHeight - 2
                            && !this.rasterFormShapeElementInfo.Matrix[rowIndex + 1, columnIndex - 1].isInside)
                        {
                            var leftWideningLineNumber = (ushort)0;
                            var rightWideningLineNumber = (ushort)0;
                            var spaceCount = 0;
                            var wideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex + 1, columnIndex - 1].bottomKey;

                            if (wideningLineNumber != 0)
                            {
                                lastInsidePosition = new Position<int>(columnIndex - 1, rowIndex + 1);
                                rightWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].rightKey;
                                if (rightWideningLineNumber == 0)
                                {
                                    rightWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey;
                                }
                                // The run is counted leftwards. At the first mismatch, if that
                                // cell is not inside, the left bounding line is read from its
                                // right key, or else from the left key of the cell to its right.
                                for (var i = columnIndex - 1; i >= 0; i--)
                                {
                                    if (this.rasterFormShapeElementInfo.Matrix[rowIndex + 1, i].bottomKey != wideningLineNumber)
                                    {
                                        if (!this.rasterFormShapeElementInfo.Matrix[rowIndex, i].isInside)
                                        {
                                            leftWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, i].rightKey;

                                            if (leftWideningLineNumber == 0)
                                            {
                                                leftWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, i + 1].leftKey;
                                            }
                                        }

                                        break;
                                    }

                                    ++spaceCount;
                                }

                                // The edge is skipped when a left bounding line exists and its
                                // main line key differs from the widening line's main line key,
                                // compared against the right bounding line.
                                if (leftWideningLineNumber != 0
                                    && this.GetLine(wideningLineNumber)?.MainLineKey.Key != this.GetLine(rightWideningLineNumber)?.MainLineKey.Key)
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                // As a fallback, the top key of the current row at the last inside
                                // column is used, and its run is counted leftwards in this row.
                                wideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].topKey;
                                if (wideningLineNumber != 0)
                                {
                                    lastInsidePosition = new Position<int>(columnIndex - 1, rowIndex);
                                    rightWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex - 1].rightKey;
                                    if (rightWideningLineNumber == 0)
                                    {
                                        rightWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, columnIndex].leftKey;
                                    }
                                }

                                for (var i = columnIndex - 1; i >= 0; i--)
                                {
                                    if (this.rasterFormShapeElementInfo.Matrix[rowIndex, i].topKey != wideningLineNumber)
                                    {
                                        if (!this.rasterFormShapeElementInfo.Matrix[rowIndex, i].isInside)
                                        {
                                            leftWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, i].rightKey;

                                            if (leftWideningLineNumber == 0)
                                            {
                                                leftWideningLineNumber = this.rasterFormShapeElementInfo.Matrix[rowIndex, i + 1].leftKey;
                                            }
                                        }

                                        break;
                                    }

                                    ++spaceCount;
                                }

                                if (leftWideningLineNumber != 0
                                    && this.GetLine(wideningLineNumber)?.MainLineKey.Key != this.GetLine(rightWideningLineNumber)?.MainLineKey.Key)
                                {
                                    continue;
                                }
                            }

                            // Drawing needs both the widening line and the right bounding line.
                            if (wideningLineNumber == 0 || rightWideningLineNumber == 0)
                            {
                                continue;
                            }

                            // Plain widening
                            if (!wideningCache.TryGetValue(wideningLineNumber,
                                    out (KeKey16 key, bool useMultiWidening, ushort lineNumber, FormFlags mask, ushort lineNumberEx) value))
                            {
                                // The right-edge widening is looked up with true, the reverse of
                                // the inside pass, where true belongs to the left edge.
                                value = this.FindWideningInformation(wideningLineNumber, lastInsidePosition, spaceCount, true);
                                wideningCache.Add(wideningLineNumber, value);
                            }

                            // Check multi widening
                            if (value.lineNumber == 0 && value.key.Key != 0)
                            {
                                if (!wideningCache.TryGetValue(rightWideningLineNumber,
                                        out value))
                                {
                                    value = this.FindWideningInformation(rightWideningLineNumber, lastInsidePosition, spaceCount, true);
                                    wideningCache.Add(rightWideningLineNumber, value);
                                }
                            }

                            // The plain widening is drawn in this row at columnIndex, the first
                            // column past the inside span.
                            if (value.lineNumber != 0 && value.key.Key != 0)
                            {
                                if (!value.useMultiWidening)
                                {
                                    this.DrawWidening(rowIndex, columnIndex, true, value);
                                }
                            }
                        }
                    }
                }
            }
        }

        #endregion
    }
}
