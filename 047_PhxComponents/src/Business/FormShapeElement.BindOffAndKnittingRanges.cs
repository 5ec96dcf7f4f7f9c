/*
 * Part of FormShapeElement that writes shape-element results into the rows of the current form.
 * DrawFadeOutToRasterform marks a run of columns in one row as fade-out and gives them the border
 * colour found at the run's outer edge. WriteBindOffSymbol finds the top edge of the element's
 * raster and puts the bind-off knitting element key into the form row above that edge. Each
 * distinct shape line is resolved once and the result is reused. FindSteppingByDithering builds a
 * 1/0 step pattern. WriteKnittingRanges turns each knitting range row into an ActionRange that is
 * passed to ApplyAction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Business
{
    partial class FormShapeElement
    {
        /// <summary>
        /// Writes fade-out into one form row. It first puts the column range in ascending order and
        /// clamps it to the target width. It then takes the colour key at the edge the fade runs
        /// toward and applies that key, the Fadeout flag and the fade-out z-index to every column
        /// in the range that is not held by a different colour at an equal or higher z-index.
        /// </summary>
        private void DrawFadeOutToRasterform(int rowIndex, FadeOutBorder fadeOutBorder)
        {
            // The four row arrays below all belong to rowIndex, and the writes further down go
            // into them.
            var oForm = dataReferences.CurrentForm;
            var oShapeFlags = oForm.ShapeFlags(rowIndex);
            var formBorderColorKey = oForm.FormBorderColorKey(rowIndex);
            var formBorderColorZIndex = oForm.FormBorderColorZIndex(rowIndex);
            var formFadeoutKeyArray = oForm.RasterFadeoutKey(rowIndex);

            // A z-index of 0 is raised to 1, so the fade-out layer always sits above z-index 0 in
            // the comparison made further down.
            var zIndexFadeoutValue = shapeElement.ZIndexFadeOut;
            if (zIndexFadeoutValue == 0)
                zIndexFadeoutValue = 1;

            // Normalises the border so that start is the left column and end is the right one,
            // whichever direction the fade runs.
            int startFadeOutColumn = fadeOutBorder.DirectionTo == DirectionType.Right ? fadeOutBorder.StartFadeOutColumn : fadeOutBorder.EndFadeoutColumn;
            int endFadeOutColumn = fadeOutBorder.DirectionTo == DirectionType.Right ? fadeOutBorder.EndFadeoutColumn : fadeOutBorder.StartFadeOutColumn;

            // In 1x1 technique the fade covers twice as many columns. The extra columns are added
            // on the side the fade runs toward.
            if (dataReferences.Is1x1Technic)
            {
                if (fadeOutBorder.DirectionTo == DirectionType.Right)
                {
                    // Example: start 10, end 12 gives amount (12-10+1)*2 = 6, so end becomes
                    // 10+6-1 = 15.
                    var amount = (ushort)((endFadeOutColumn - startFadeOutColumn + 1) * 2);
                    endFadeOutColumn = (ushort)(startFadeOutColumn + amount - 1);
                }
                else
                {
                    // Example: start 10, end 12 gives amount 6, so start becomes 12-6+1 = 7 and
                    // the range grows to the left.
                    var amount = (ushort)((endFadeOutColumn - startFadeOutColumn + 1) * 2);
                    startFadeOutColumn = endFadeOutColumn - amount + 1;
                }
            }

            // Clamping keeps the index between 0 and TargetWidth-1. If the range lies wholly
            // outside the row, start ends up greater than end and nothing is written.
            startFadeOutColumn = Math.Max(0, startFadeOutColumn);
            endFadeOutColumn = Math.Min(dataReferences.TargetWidth - 1, endFadeOutColumn);

            if (startFadeOutColumn <= endFadeOutColumn)
            {
                // Stays empty unless a non-zero border key is found in the range. An empty key
                // skips the whole write pass.
                var outsideKey = Key16.Empty;

                // A fade running right takes its colour from the first non-zero key found scanning
                // left to right. A fade running left scans from the right end back.
                if (fadeOutBorder.DirectionTo == DirectionType.Right)
                {
                    for (var column = startFadeOutColumn; column <= endFadeOutColumn; column++)
                    {
                        if (formBorderColorKey[column].Key == 0)
                        {
                            continue;
                        }

                        outsideKey.Key = formBorderColorKey[column].Key;
                        if (outsideKey.Key == 0)
                            break;

                        // Marks the column that supplied the colour as outside. Its key equals
                        // outsideKey, so the pass below still rewrites this column with the
                        // fade-out z-index.
                        formBorderColorZIndex[column] = ZINDEX_OUTSIDE;
                        break;
                    }
                }
                else
                {
                    for (var column = endFadeOutColumn; column >= startFadeOutColumn; column--)
                    {
                        if (formBorderColorKey[column].Key == 0)
                        {
                            continue;
                        }

                        outsideKey.Key = formBorderColorKey[column].Key;
                        if (outsideKey.Key == 0)
                            break;

                        formBorderColorZIndex[column] = ZINDEX_OUTSIDE;
                        break;
                    }
                }

                // A column is left alone only if its z-index is at least the fade-out value and it
                // carries a colour other than the outside colour. Columns of a lower layer, and
                // columns already in the outside colour, are overwritten.
                if (outsideKey.Key != 0)
                {
                    for (var column = startFadeOutColumn; column <= endFadeOutColumn; column++)
                    {
                        if (formBorderColorZIndex[column] >= zIndexFadeoutValue &&
                            formBorderColorKey[column].Key != outsideKey.Key)
                        {
                            continue;
                        }

                        oShapeFlags[column] |= FormFlags.Fadeout;

                        // Records which shape line caused the fade-out, next to the colour and
                        // z-index that are taken over.
                        formFadeoutKeyArray[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        formBorderColorKey[column] = outsideKey;
                        formBorderColorZIndex[column] = zIndexFadeoutValue;
                    }
                }
            }
        }

        /// <summary>
        /// Works in three stages. It collects (column, row above, key) for cells on the element's
        /// top edge. It resolves each distinct key once to a bind-off knitting element key,
        /// reporting errors and dropping cells whose key does not resolve. It then writes the
        /// resolved keys into the form's module-key rows and adds them to bindOffKeys.
        /// </summary>
        internal void WriteBindOffSymbol()
        {
            if (!IsUsingBindOff)
                return;
            
            var defaultShapeLineValueData = dataReferences.CurrentSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
            var oForm = dataReferences.CurrentForm;
            var rasterFormShapeElementInfo = this.rasterFormShapeElementInfo;
            var firstValidColumn = rasterFormShapeElementInfo.FirstValidColumn;
            var lastValidColumn = rasterFormShapeElementInfo.LastValidColumn;
            // bottomKey is the shape line key read from the raster cell. It is the lookup key for
            // the resolution stage below.
            var tupleList = new List<(int xIndex, int yIndex, ushort bottomKey)>();

            for (var yIndex = rasterFormShapeElementInfo.FirstValidRow; yIndex <= rasterFormShapeElementInfo.LastValidRow; yIndex++)
            {
                switch (shapeElement.ShapeElementType)
                {
                    // other version: these element types close at the bottom edge: an inside cell whose next row
                    // is outside or past LastValidRow.
                    // other version: case ShapeElementType.RacklineDown:
                    // other version: case ShapeElementType.Motive:
                    // other version: case ShapeElementType.IntarsiaLine:
                        // other version: // unten
                        // other version: for (var xIndex = firstValidColumn; xIndex <= lastValidColumn; xIndex++)
                        // other version: {
                            // other version: if (!rasterFormShapeElementInfo.Matrix[yIndex, xIndex].isInside)
                                // other version: continue;

                            // other version: if (yIndex + 1 > rasterFormShapeElementInfo.LastValidRow ||
                                // other version: !rasterFormShapeElementInfo.Matrix[yIndex + 1, xIndex].isInside)
                            // other version: {
                                // other version: // An edge cell that carries no key of its own takes the bottom key
                                // other version: // of the row below. That row exists only while it is within
                                // other version: // LastValidRow.
                                // other version: var value = rasterFormShapeElementInfo.Matrix[yIndex, xIndex].topKey;

                                // other version: // weitere Bindungsabschlusszeile -> erste Zeile suchen
                                // other version: if (value == 0 && yIndex + 1 < this.dataReferences.TargetHeight)
                                // other version: {
                                    // other version: value = yIndex + 1 <= rasterFormShapeElementInfo.LastValidRow
                                        // other version: ? rasterFormShapeElementInfo.Matrix[yIndex + 1, xIndex].bottomKey
                                        // other version: : (ushort)0;
                                // other version: }

                                // other version: if (value != 0)
                                    // other version: tupleList.Add((xIndex, yIndex, value));
                            // other version: }
                        // other version: }
                        // other version: break;

                    default:
                        // oben
                        for (var xIndex = firstValidColumn; xIndex <= lastValidColumn; xIndex++)
                        {
                            // Only inside cells whose upper neighbour is outside the element, or
                            // lies before FirstValidRow, count as edge cells.
                            if (!rasterFormShapeElementInfo.Matrix[yIndex, xIndex].isInside)
                                continue;

                            if (yIndex - 1 < rasterFormShapeElementInfo.FirstValidRow ||
                                !rasterFormShapeElementInfo.Matrix[yIndex - 1, xIndex].isInside)
                            {
                                // If the edge cell has no bottom key of its own, the top key of
                                // the cell above is used. That cell is read only while it is
                                // within FirstValidRow, so an edge cell in the first valid row
                                // gets 0.
                                var value = rasterFormShapeElementInfo.Matrix[yIndex, xIndex].bottomKey;

                                // weitere Bindungsabschlusszeile -> erste Zeile suchen
                                if (value == 0)
                                {
                                    value = yIndex - 1 >= rasterFormShapeElementInfo.FirstValidRow
                                        ? rasterFormShapeElementInfo.Matrix[yIndex - 1, xIndex].topKey
                                        : (ushort)0;
                                }

                                if (value != 0)
                                {
                                    // The symbol goes into the row above the edge. Example: an
                                    // edge cell at row 0 gives rowIndex -1, so it is dropped even
                                    // if it has a key.
                                    var rowIndex = yIndex - 1;
                                    if (rowIndex >= 0)
                                        tupleList.Add((xIndex, rowIndex, value));
                                }
                            }
                        }
                        break;
                }
            }

            if (tupleList.Count > 0)
            {
                // Caches, for each shape line key, the resolved bind-off key and whether it is
                // valid. Each key is resolved and reported only once, and every later cell with
                // the same key reuses that result.
                var lineWithKeKey = new Dictionary<ushort, (ITableItemRefShapeLine shapeLine, KeKey16 keKeyBindOff, bool isValid)>();

                // The loop runs over a snapshot because tuples are removed from tupleList inside
                // it. Removing them is what keeps invalid cells out of the write stage.
                foreach (var tuple in tupleList.ToArray())
                {
                    if (!lineWithKeKey.ContainsKey(tuple.bottomKey))
                    {
                        // A missing line or shape line is reported as a reference to a foreign
                        // line at the position of the first cell that used the key.
                        var refInfoLine = this.GetLine(tuple.bottomKey);

                        var shapeLine = refInfoLine?.ShapeLine;
                        // Starts out invalid, with an empty key. Each branch that fails caches it
                        // unchanged, so later cells with the same key are dropped silently.
                        var newTuple = (shapeLine: (ITableItemRefShapeLine)null, keKeyBindOff: KeKey16.Empty, isValid: false);

                        if (shapeLine == null)
                        {
                            // Kopieren mit neuer RowIndex -> Überspringen
                            var fragmentPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(tuple.xIndex, tuple.yIndex);
                            dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage(fragmentPosition));
                            tupleList.Remove(tuple);
                            lineWithKeKey[tuple.bottomKey] = newTuple;
                        }
                        else if (((ITableItemRefPositionInfoLineBase)shapeLine).ErrorState == ShapeLineErrorState.InconsistentLineFunction)
                        {
                            // Lines whose error state is InconsistentLineFunction are dropped
                            // without a message of their own.
                            tupleList.Remove(tuple);
                            lineWithKeKey[tuple.bottomKey] = newTuple;
                        }
                        else
                        {
                            // A shape line that has no main line in the table is reported the same
                            // way as a missing line.
                            var mainShapeLine = dataReferences.CurrentRasterizeSingleShape.TableShapeLine.GetMainLine(shapeLine);
                            if (mainShapeLine == null)
                            {
                                // Ref. to unexisting TableShapeLine -> Error
                                var fragmentPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(tuple.xIndex, tuple.yIndex);
                                dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage(fragmentPosition));

                                tupleList.Remove(tuple);
                                lineWithKeKey[tuple.bottomKey] = newTuple;
                            }
                            else if (shapeLine.ShapeLineFunctionType != ShapeLineFunctionType.BindOff)
                            {
                                // Hide losses

                                tupleList.Remove(tuple);
                                // Lines whose function is not BindOff are dropped without a
                                // message.
                                lineWithKeKey[tuple.bottomKey] = newTuple;
                            }
                            else
                            {
                                // The bind-off element is taken from the line itself first, then
                                // from its main line, then from the grading defaults.
                                // sourceShapeLine remembers which line supplied it, or null for
                                // the defaults, so a localized key can be written back to the same
                                // place.
                                ITableItemRefShapeLine sourceShapeLine;
                                UnionKeKeyOrId multiVariableKeyOrId;
                                if (shapeLine.BindOffKnittingElement != null)
                                {
                                    sourceShapeLine = shapeLine;
                                    multiVariableKeyOrId = shapeLine.BindOffKnittingElement.Value;
                                }
                                else if (mainShapeLine.BindOffKnittingElement != null)
                                {
                                    sourceShapeLine = mainShapeLine;
                                    multiVariableKeyOrId = mainShapeLine.BindOffKnittingElement.Value;
                                }
                                else if (!defaultShapeLineValueData.BindOffKnittingElement.IsEmpty)
                                {
                                    sourceShapeLine = null;
                                    multiVariableKeyOrId = defaultShapeLineValueData.BindOffKnittingElement;
                                }
                                else
                                {
                                    // With no bind-off element anywhere in that chain, the cell is
                                    // dropped. continue skips the rest of this iteration.
                                    tupleList.Remove(tuple);
                                    lineWithKeKey[tuple.bottomKey] = newTuple;
                                    continue;
                                }

                                // Only modules are accepted. Any other kind of knitting element is
                                // reported with RAZ_BindOffMustBeKnittingElementMessage.
                                if (this.dataReferences.CurrentKeAndNaTable.IsModule(multiVariableKeyOrId))
                                {
                                    // use ModuleRegionKey in Form.OriginatingFormModuleData
                                    var formModule = dataReferences.CurrentKeAndNaTable.GetModule(multiVariableKeyOrId);
                                    // A key that is a module but yields no module object is
                                    // dropped without a message.
                                    if (formModule != null)
                                    {
                                        // Only bind-off form modules may be used for
                                        // bind-off. Any other module type is reported by name.
                                        if (((IRegionizedModuleData)formModule.Module).ModuleType != ModuleTypes.BindOffFormModule)
                                        {
                                            // The message carries the module's name and the cell
                                            // position.
                                            var fragmentPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(tuple.xIndex, tuple.yIndex);
                                            dataReferences.ErrorMessages.Add(new RAZ_BindOffWrongTypeOfKnittingElementMessage(formModule.Module.MetaData.Name, fragmentPosition));
                                            tupleList.Remove(tuple);
                                            lineWithKeKey[tuple.bottomKey] = newTuple;
                                        }
                                        else
                                        {
                                            // The region is picked by rule from the 1x1 technique
                                            // flag and whether the line's first raster line is on
                                            // the right half. moduleRegionKind names the region
                                            // that was looked for, so the error below can report
                                            // it.
                                            var firstLine = dataReferences.CurrentRasterizeSingleShape.FindFirstRasterLine(((ITableItemRefBase)shapeLine).Key);
                                            var formModuleRegionKey = formModule.GetRegionizedModuleDataByRule(multiVariableKeyOrId, dataReferences.Is1x1Technic, firstLine.IsRightHalf, out var moduleRegionKind);
                                            if (formModuleRegionKey == null)
                                            {
                                                var fragmentPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(tuple.xIndex, tuple.yIndex);
                                                dataReferences.ErrorMessages.Add(new RAZ_BindOffMissingRegionOfKnittingElementMessage(formModule.Module.MetaData.Name, ShapeToForm.RegionKindToString(moduleRegionKind), fragmentPosition));

                                                tupleList.Remove(tuple);
                                                lineWithKeKey[tuple.bottomKey] = newTuple;
                                            }
                                            else
                                            {
                                                // Only this branch marks a key as valid, with the
                                                // region's key as the value to write.
                                                newTuple.keKeyBindOff = formModuleRegionKey.Key;
                                                newTuple.isValid = true;

                                                // Localize key -> write back to data see ClannedShape.ReplaceKnittingElementKeysByLocalizedKeys
                                                if (dataReferences.IsLocalizeKnittingElementKeys && multiVariableKeyOrId.IsId)
                                                {
                                                    // When keys are localized and the element was given
                                                    // by id, the resolved key is written back to the
                                                    // line or default data it came from. Later reads
                                                    // then see the key instead of the id.
                                                    if (sourceShapeLine != null)
                                                        sourceShapeLine.BindOffKnittingElement = (UnionKeKeyOrId)newTuple.keKeyBindOff;
                                                    else
                                                        defaultShapeLineValueData.BindOffKnittingElement = (UnionKeKeyOrId)newTuple.keKeyBindOff;
                                                }

                                                lineWithKeKey[tuple.bottomKey] = newTuple;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        tupleList.Remove(tuple);
                                        lineWithKeKey[tuple.bottomKey] = newTuple;
                                    }
                                }
                                else
                                {
                                    var fragmentPosition = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(tuple.xIndex, tuple.yIndex);
                                    dataReferences.ErrorMessages.Add(new RAZ_BindOffMustBeKnittingElementMessage(fragmentPosition));
                                    tupleList.Remove(tuple);
                                    lineWithKeKey[tuple.bottomKey] = newTuple;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Cached key seen before: drop the cell if that key failed. No further
                        // message is raised for it.
                        if (!lineWithKeKey[tuple.bottomKey].isValid)
                            tupleList.Remove(tuple);
                    }
                }
                
                // Rows are handled one at a time, so each row's module-key array is fetched only
                // once. Every tuple left at this point has a valid cache entry.
                foreach (var rowTuples in tupleList.GroupBy(tuple => tuple.yIndex))
                {
                    var keysModule = oForm.FormModuleKey(rowTuples.Key);
                    var actionBack = oForm.NeedleActionFront(rowTuples.Key);
                    
                    foreach (var tupleData in rowTuples)
                    {
                        if (true /* other version: actionBack[tupleData.Item1] != NeedleActionId.X */)
                        {
                            // Writes the resolved bind-off key at the cell's column in the row
                            // above the edge and collects the same key in bindOffKeys.
                            keysModule[tupleData.xIndex] = lineWithKeKey[tupleData.bottomKey].keKeyBindOff;
                            bindOffKeys.Add(keysModule[tupleData.xIndex]);
                        }
                    }
                }
            }
        }

        /// <summary> Find the next ortState oszillation=false
        ///           Bresenham-algoritm: line dots out of radius </summary>
        private void FindSteppingByDithering(int areaWidth, int countSteps, out short[] indexes)
        {
            // Produces countSteps values in runs that alternate between horizontalStep and
            // verticalStep elements, starting with a horizontal run. Each run begins with 1 and
            // the rest are 0. counter ends up as the number of values plus the number of runs. The
            // step sizes grow, h first and then v in turn (1/2, 2/2, 2/3, 3/3 and so on), and the
            // loop ends only once counter is below areaWidth.
            var result = new List<short>();

            var horizontalStep = 1;
            var verticalStep = 2;
            bool reachedEnd;

            do
            {
                var counter = 0;
                result.Clear();

                var index = 0;
                var isHorizontalStep = true;

                do
                {
                    // Reset for every run, so that only the first value of each run is 1.
                    short value = 1;

                    if (!isHorizontalStep)
                    {
                        counter++;

                        // index is shared across runs, so the final run is cut short once
                        // countSteps values exist.
                        for (var i = 0; i < verticalStep && index < countSteps; index++, i++)
                        {
                            counter++;

                            result.Add(value);
                            value = 0;
                        }

                        isHorizontalStep = true;
                    }
                    else
                    {
                        counter++;

                        for (var i = 0; i < horizontalStep && index < countSteps; index++, i++)
                        {
                            counter++;

                            result.Add(value);
                            value = 0;
                        }

                        isHorizontalStep = false;
                    }

                }  while (result.Count < countSteps);
                
                // Example: countSteps 4 with steps 1/2 gives runs [1][1,0][1] = 1,1,0,1 and
                // counter 4+3 = 7. So areaWidth 8 accepts it, while areaWidth 7 makes the loop try
                // 2/2 next.
                if (!(reachedEnd = counter < areaWidth))
                {
                    // When the steps are equal the vertical step grows, otherwise the horizontal
                    // step grows, so the two stay at most one apart.
                    if (horizontalStep == verticalStep)
                        verticalStep++;
                    else
                        horizontalStep++;
                }

            } while (!reachedEnd);
            
            indexes = result.ToArray();
        }

        /// <summary>
        /// Only the base shape element writes knitting ranges. Each row of every range attribute
        /// item becomes an ActionRange that spans the element's fields in that row and is passed to
        /// ApplyAction.
        /// </summary>
        public void WriteKnittingRanges()
        {
            if (!IsBaseShapeElement)
                return;

            var lastKnittingRangeTypeKey = Key16.Empty;
            foreach (var rangeAttributeItem in dataReferences.CurrentSingleShape.RangeAttributeItems)
            {
                // The element row and column counters restart only when the knitting range type
                // key differs from the previous item's key. Consecutive items with the same type
                // carry the counters on.
                if (rangeAttributeItem.KnittingRangeTypeKey.Key != lastKnittingRangeTypeKey.Key)
                {
                    elementRowIndex = 0;
                    elementColumnIndex = -1;
                    lastKnittingRangeTypeKey = rangeAttributeItem.KnittingRangeTypeKey;
                }

                foreach (var rowRange in rangeAttributeItem.RowRanges)
                {
                    // Range rows are offset by HeightOfStartGks minus one. Example: From 1 with
                    // HeightOfStartGks 3 maps to raster row 3.
                    var from = rowRange.From + dataReferences.CurrentRasterizeSingleShape.HeightOfStartGks - 1;
                    var to = rowRange.To + dataReferences.CurrentRasterizeSingleShape.HeightOfStartGks - 1;
                    // Iterating from the smaller to the larger bound lets a range given in either
                    // order cover the same rows.
                    for (var currentRow = Math.Min(from, to); currentRow <= Math.Max(from, to); currentRow++)
                    {
                        // Rows outside the element's valid rows are skipped, so a range that
                        // overlaps the element only partly applies to the overlapping rows.
                        if (currentRow < rasterFormShapeElementInfo.FirstValidRow ||
                            currentRow > rasterFormShapeElementInfo.LastValidRow)
                            continue;

                        var inShapeRangesTuples = rasterFormShapeElementInfo.GetFields(currentRow);
                        if (inShapeRangesTuples.Length != 0)
                        {
                            // The action spans from the start of the first field to the end of the
                            // last field in the row. A row with no fields gets no action.
                            var actionRangeData = new ActionRange(currentRow,
                                inShapeRangesTuples.First().start,
                                inShapeRangesTuples.Last().end,
                                rangeItem: rangeAttributeItem);

                            ApplyAction(actionRangeData);
                        }
                    }
                }
            }
        }
    }
}
