/*
 * Fills the needles of a knitting form that lie under a shape with a repeating pattern tile, then
 * writes form-border color keys along the shape's outline. FillWithPatternElement lays a grid of
 * tiles phased to an anchor needle and numbers every tile near the shape. It then marks tiles or
 * cells as edging according to the fill options, and copies each needle's data from the matching
 * tile row into the form's row arrays. DrawFormBorderColors turns the left and right line keys of
 * the rasterized shape matrix into directed segments per row, then stamps mapped border keys into
 * the form. Both steps read rasterFormShapeElementInfo, dataReferences and shapeElement.ZIndex;
 * each per-needle write is guarded by a z value, so that an equal or lower layer is overwritten
 * and a higher one is kept.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Rectangle = System.Windows.Rect;
#nullable enable
namespace Phx.Components.Business
{
    internal partial class FormShapeElement
    {
        /// <summary>
        /// Copies the pattern element's state rows onto the current form inside the shape area,
        /// using the fill options for anchor offset, edging, color override and the
        /// yarn-calculation jacquard mode.
        /// </summary>
        private void FillWithPatternElement(FormPatternElement formPatternElement,
                                            IShapeElementFillOptionsRef fillOptions)
        {
            // One tile is rowsCount state rows high and NrOfNeedles needles wide; every tile
            // coordinate below is taken modulo these two sizes.
            var rows = formPatternElement.PatternElement.StateData.Rows.ToArray();
            var rowsCount = rows.Length;
            var columnsCount = formPatternElement.PatternElement.StateData.NrOfNeedles;

            Form form = dataReferences.CurrentForm;
            // -1 marks "no anchor found yet"; if the form has no front needle action at all, both
            // stay -1 until the fill distance is added.
            int needleFactorX = -1;
            int needleFactorY = -1;
            // Outside the Specific mode, the anchor is the first front needle action found in the
            // form: the row scan stops at the first row that has one, on that row's first action.
            if (true /* other version: fillOptions.FillReferenceStartPosition != ShapeElementReferencePosition.Specific */)
            {
                for (int y = 0; y < dataReferences.TargetHeight && needleFactorX == -1; ++y)
                {
                    var rowFrontActions = form.NeedleActionFront(y);
                    for (int i = 0; i < dataReferences.TargetWidth; ++i)
                    {
                        if (rowFrontActions[i] != NeedleActionId.Not)
                        {
                            needleFactorY = y;
                            needleFactorX = i;
                            break;
                        }
                        else if (needleFactorX != -1)
                        {
                            break;
                        }
                    }
                }
            }
            else
            {
                needleFactorX = rasterFormShapeElementInfo.FirstValidColumn;
                needleFactorY = rasterFormShapeElementInfo.FirstValidRow;
            }
            // The anchor is shifted by the fill distance and then stepped back by whole tile
            // widths until it is zero or negative. The grid therefore starts at or before column 0
            // but keeps its phase with the anchor. Example: anchor 5, distance 2, width 4 gives 7,
            // then 3, then -1; tiles then start at -1, 3 and 7, so column 7 lies at tile offset 0.
            needleFactorX += fillOptions.FillDistanceStitchesX;
            while (needleFactorX > 0)
                needleFactorX -= columnsCount;
            // Same phase alignment for rows; a value already at or below zero is left unchanged.
            needleFactorY += fillOptions.FillDistanceStitchesY;
            while (needleFactorY > 0)
                needleFactorY -= rowsCount;

            // The shape's valid bounding box is enlarged by one tile on each side and clamped to
            // the target. Example: FirstValidRow 10 with rowsCount 4 gives top 6, and
            // FirstValidRow 2 gives top 0.
            var top = Math.Max(0, rasterFormShapeElementInfo.FirstValidRow - rowsCount);
            var bottom = Math.Min(dataReferences.TargetHeight - 1,
                                  rasterFormShapeElementInfo.LastValidRow + rowsCount);
            var left = Math.Max(0, rasterFormShapeElementInfo.FirstValidColumn - columnsCount);
            var right = Math.Min(dataReferences.TargetWidth - 1,
                                 rasterFormShapeElementInfo.LastValidColumn + columnsCount);

            // Per target cell: Index is the number of the tile covering it, and KeX/KeY are its
            // column and row inside that tile. Cells not covered by a numbered tile keep the
            // default Index 0.
            var matrix = new FillCell[dataReferences.TargetHeight, dataReferences.TargetWidth];

            // forEachGroups receives every tile number handed out; edgingParts holds tile numbers
            // that must not be filled. Numbering starts at 1 because 0 marks non-filling cells.
            var forEachGroups = new HashSet<int>();
            var edgingParts = new HashSet<int>();
            int index = 1;
            // The rectangle spans left..right by top..bottom, so its width is right - left and its
            // height is bottom - top.
            var rasterFormElementRectangle = new Rectangle(new System.Windows.Point(left, top), new System.Windows.Point(right, bottom));
            for (int y = needleFactorY; y < dataReferences.TargetHeight + rowsCount; y += rowsCount)
            {
                for (int x = needleFactorX; x < dataReferences.TargetWidth; x += columnsCount)
                {
                    // A tile is numbered only when its rectangle overlaps the enlarged box with a
                    // positive area; a tile that only touches the box along an edge gets area 0
                    // and its cells stay at Index 0. Example: a tile at x = -1 of width 4 spans
                    // -1..3 and overlaps a box starting at 0 by 3 columns.
                    if (CalculateOverlapArea(new Rectangle(new System.Windows.Point(x, y), new System.Windows.Point(x + columnsCount, y + rowsCount)), rasterFormElementRectangle) != 0)
                    {
                        var idx = index++; // 0 is the value for edging parts.
                        forEachGroups.Add(idx);
                        for (ushort i = 0; i < rowsCount; ++i)
                        {
                            for (ushort j = 0; j < columnsCount; ++j)
                            {
                                var rowIndex = y + i;
                                var columnIndex = x + j;
                                // Tile cells before row/column 0 or past the target are dropped,
                                // while the cells kept still record their true offset in the tile.
                                // Example: a tile starting at x = -1 writes KeX = 1 into column 0.
                                if (rowIndex >= 0 && rowIndex < dataReferences.TargetHeight &&
                                    columnIndex >= 0 && columnIndex < dataReferences.TargetWidth)
                                {
                                    matrix[rowIndex, columnIndex].Index = idx;
                                    matrix[rowIndex, columnIndex].KeX = j;
                                    matrix[rowIndex, columnIndex].KeY = i;
                                }
                            }
                        }
                    }
                }
            }

            // Exact edging resets every cell of rows top..bottom that lies outside the shape to 0,
            // across the whole form width. Tiles keep their number on inside cells, so filling
            // stops exactly at the shape border.
            if (fillOptions.FillEdgingType == EdgingType.Exact)
            {
                for (int y = top; y <= bottom; ++y)
                {
                    for (int x = 0; x < form.Width; x++)
                    {
                        if (!rasterFormShapeElementInfo.Matrix[y, x].isInside)
                        {
                            matrix[y, x].Index = 0; // non filling area within rasterForm range
                        }
                    }
                }
            }
            else if (false /* other version: fillOptions.FillEdgingType == EdgingType.UnCovered */)
            {
                for (int y = top; y <= bottom; ++y)
                {
                    for (int x = left; x <= right; ++x)
                    {
                        if (!rasterFormShapeElementInfo.Matrix[y, x].isInside)
                        {
                            edgingParts.Add(matrix[y, x].Index);
                        }
                    }
                }
            }
            else if (fillOptions.FillEdgingType == EdgingType.Overlaid)
            {
                edgingParts = new HashSet<int>(forEachGroups);
                for (int y = top; y <= bottom; ++y)
                {
                    for (int x = left; x <= right; ++x)
                    {
                        if (rasterFormShapeElementInfo.Matrix[y, x].isInside)
                        {
                            int idx = matrix[y, x].Index;
                            edgingParts.Remove(idx);
                        }
                    }
                }
            }

            // Each per-needle group (needle data, color, stitch length) keeps its own z value.
            // Writes below happen only where the stored value is less than or equal to this z
            // index, so a layer with the same z is overwritten.
            var zindex = shapeElement.ZIndex;
            // The jacquard override for yarn calculation applies only when the option is set and
            // the form is being built for yarn calculation.
            var isJacquardForYarnCalculation = fillOptions.IsJacquardForYarnCalculation && dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForYarnCalculation;
            var colorKey = fillOptions.FillColorKey;
            // cell is the tile row (KeY) used for the whole form row. It is not reset between
            // rows, so a later row in which the scan finds no numbered cell reuses the last value,
            // and rows before the first hit are skipped.
            int cell = -1;
            // The scan covers rows top..bottom-1 and columns left..right-1. Every tile in a band
            // starts on the same row, so any numbered cell in the row gives the same KeY.
            for (int y = top; y < bottom; ++y)
            {
                for (int x = left; x < right; ++x)
                {
                    if(matrix[y,x].Index != 0)
                    {
                        cell = matrix[y, x].KeY;
                        break;
                    }
                }
                if (cell < 0) continue;

                // Per-needle arrays of form row y; the loop below modifies them element by
                // element.
                var actionsFront = form.NeedleActionFront(y);
                var actionsRear = form.NeedleActionRear(y);
                var systemFront = form.SystemModificationFront(y);
                var systemRear = form.SystemModificationRear(y);
                var symbolIds = form.NeedleSymbolId(y);
                var fadeoutKeys = form.RasterFadeoutKey(y);
                var keKeys = form.NeedleKeKey(y);
                var keOffsetsX = form.NeedleKeOffsetX(y);
                var keOffsetsY = form.NeedleKeOffsetY(y);
                var needleZValues = form.NeedleActionZIndex(y);
                var colorIndexesFront = form.ColorIndexFront(y);
                var colorIndexesRear = form.ColorIndexRear(y);
                var colorsZ = form.ColorZIndex(y);
                var stitchLengthIndexFront = form.StitchLengthIndexFront(y);
                var stitchLengthFrontZValues = form.StitchLengthFrontZIndex(y);
                var stitchLengthIndexRear = form.StitchLengthIndexRear(y);
                var stitchLengthRearZValues = form.StitchLengthRearZIndex(y);
                var jacquards = form.JacquardKey(y);
                var shapeFlags = form.ShapeFlags(y);
                // Border color keys are fetched only in the raster-form mode. Otherwise this stays
                // null, which turns off copying of border keys and shape flags from the tile
                // below.
                var formBorderColorKeys = dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm ? form.FormBorderColorKey(y) : null;

                // Raw buffers of the chosen tile row, each indexed by KeX, the needle position
                // inside the tile.
                rows[cell].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var rawSymbolIds);
                rows[cell].GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out NeedleActionId[] rawNeedleActionsFront);
                rows[cell].GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] rawNeedleActionsRear);
                rows[cell].GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out SystemModificationKind[] rawSystemModificationFront);
                rows[cell].GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out SystemModificationKind[] rawSystemModificationRear);
                rows[cell].GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(out KeKey16[] rawKeKeys);
                rows[cell].GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).TryGetInternalBuffer(out ushort[] rawKeOffsetsX);
                rows[cell].GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).TryGetInternalBuffer(out ushort[] rawKeOffsetsY);
                rows[cell].GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey).TryGetInternalBuffer(out JKey16[] rawJacquards);
                rows[cell].GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[] rawColorIndexesFront);
                rows[cell].GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[] rawColorIndexesRear);
                rows[cell].GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out Key16[] rawStitchLengthIndexFront);
                rows[cell].GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out Key16[] rawStitchLengthIndexRear);
                rows[cell].GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(out NeedleTransparency[] rawTransparency);
                rows[cell].GetOrDefault<INeedleDataFormBorderColorKey>(NeedleDataKind.FormBorderColorKey).TryGetInternalBuffer(out Key16[] rawFormBorderColorKeys);
                rows[cell].GetOrDefault<INeedleDataFormFlags>(NeedleDataKind.FormFlags).TryGetInternalBuffer(out FormFlags[] rawFormFlags);

                // The loop covers the whole target width; cells outside the numbered tiles have
                // Index 0 and can only reach the colour-key branch below.
                for (int x = 0; x < dataReferences.TargetWidth; ++x)
                {
                    // Only needles that already have a front action are changed, so the existing
                    // knitting area bounds every write in this loop.
                    if (actionsFront[x] != NeedleActionId.Not)
                    {
                        // A needle is filled when its tile is numbered and not excluded as edging;
                        // Exact edging has already set outside cells to 0.
                        if (matrix[y, x].Index > 0 && !edgingParts.Contains(matrix[y, x].Index))
                        {
                            var keX = matrix[y, x].KeX;
                            // Set when the tile itself supplied the border key and flags for this
                            // needle; later color and stitch-length writes then keep them instead
                            // of clearing them.
                            bool isDirtyFormBorderColor = false;

                            // InsideForm copies tile data onto the needle, Transparent (below)
                            // clears the needle, and any other transparency value leaves the
                            // needle unchanged.
                            if (rawTransparency[keX] == NeedleTransparency.InsideForm)
                            {
                                // Needle actions, symbols, system modifications and offsets are
                                // copied only when the form's needle z allows it. Color and stitch
                                // length below have their own z checks, so they can still be
                                // applied where a higher layer owns the needle actions.
                                if (true /* other version: rawNeedleActionsFront[keX] != NeedleActionId.Storage */ && needleZValues[x] <= zindex)
                                {
                                    symbolIds[x] = rawSymbolIds[keX];
                                    actionsFront[x] = rawNeedleActionsFront[keX];
                                    actionsRear[x] = rawNeedleActionsRear[keX];
                                    systemFront[x] = rawSystemModificationFront[keX];
                                    systemRear[x] = rawSystemModificationRear[keX];
                                    needleZValues[x] = zindex;
                                    fadeoutKeys[x] = Key16.Empty;
                                    keKeys[x] = rawKeKeys[keX];
                                    keOffsetsX[x] = rawKeOffsetsX[keX];
                                    keOffsetsY[x] = rawKeOffsetsY[keX];
                                    if (formBorderColorKeys != null)
                                    {
                                        // only in case of RasterForm - not used in case of pact.coverage
                                        // else flags and border key will be empty or 0 sized
                                        formBorderColorKeys[x] = rawFormBorderColorKeys[keX];
                                        shapeFlags[x] = rawFormFlags[keX];
                                        isDirtyFormBorderColor = true;
                                    }
                                    // A tile needle without a jacquard key gets the special "don't
                                    // insert fade-out" jacquard key; otherwise the tile's jacquard
                                    // key is copied.
                                    if (rawJacquards[keX].Key == 0 &&
                                        (true /* other version: rawNeedleActionsFront[keX] != NeedleActionId.Storage */ ||
                                         true /* other version: rawNeedleActionsRear[keX] != NeedleActionId.Storage */ ||
                                         rawKeKeys[keX].Key != 0))
                                    {
                                        jacquards[x] = JKey16.SpecialDontInsertFadeOutJacquardKey;
                                    }
                                    else
                                    {
                                        jacquards[x] = rawJacquards[keX];
                                    }

                                    if (formBorderColorKeys == null)
                                    {
                                        // do not use flags in case of pact.coverage
                                        shapeFlags[x] = FormFlags.None;
                                    }
                                }

                                // A non-zero fill color key replaces the tile colors on both beds.
                                // It is applied even when the needle data above was blocked by z,
                                // as long as the color z allows it.
                                if (colorKey.Key != 0)
                                {
                                    // if fillOptions.FillColorKey is set-> use this one instead of pattern element color index
                                    if (colorsZ[x] <= zindex)
                                    {
                                        colorIndexesFront[x] = colorKey;
                                        colorIndexesRear[x] = colorKey;
                                        colorsZ[x] = zindex;

                                        if (!isDirtyFormBorderColor)
                                        {
                                            // only if not already set out of the same pattern element
                                            shapeFlags[x] = FormFlags.None;
                                            if (formBorderColorKeys != null)
                                            {
                                                formBorderColorKeys[x] = Key16.Empty; // remove key for all new filled areas
                                            }
                                        }
                                    }
                                }
                                else if (rawColorIndexesFront[keX].Key != 0 || rawColorIndexesRear[keX].Key != 0)
                                {
                                    if (colorsZ[x] <= zindex)
                                    {
                                        colorIndexesFront[x] = rawColorIndexesFront[keX];
                                        colorIndexesRear[x] = rawColorIndexesRear[keX];
                                        colorsZ[x] = zindex;

                                        if (!isDirtyFormBorderColor)
                                        {
                                            shapeFlags[x] = FormFlags.None;
                                            if (formBorderColorKeys != null)
                                            {
                                                formBorderColorKeys[x] = Key16.Empty;
                                            }
                                        }

                                        // In yarn-calculation mode the jacquard written above is
                                        // replaced by a key built from the pattern element's own
                                        // key, but only where the tile's colors were applied.
                                        if (isJacquardForYarnCalculation)
                                        {
                                            jacquards[x] = new JKey16 {Key = formPatternElement.PatternElement.Key.Key};
                                        }
                                    }
                                }

                                // Stitch lengths are copied per bed only when the tile defines one
                                // (non-zero key) and that bed's stitch-length z allows it.
                                if (rawStitchLengthIndexFront[keX].Key != 0 &&
                                    stitchLengthFrontZValues[x] <= zindex)
                                {
                                    stitchLengthIndexFront[x] = rawStitchLengthIndexFront[keX];
                                    stitchLengthFrontZValues[x] = zindex;

                                    if (!isDirtyFormBorderColor)
                                    {
                                        shapeFlags[x] = FormFlags.None;
                                        if (formBorderColorKeys != null)
                                        {
                                            formBorderColorKeys[x] = Key16.Empty;
                                        }
                                    }
                                }

                                if (rawStitchLengthIndexRear[keX].Key != 0 &&
                                    stitchLengthRearZValues[x] <= zindex)
                                {
                                    stitchLengthIndexRear[x] = rawStitchLengthIndexRear[keX];
                                    stitchLengthRearZValues[x] = zindex;

                                    if (!isDirtyFormBorderColor)
                                    {
                                        shapeFlags[x] = FormFlags.None;
                                        if (formBorderColorKeys != null)
                                        {
                                            formBorderColorKeys[x] = Key16.Empty;
                                        }
                                    }
                                }
                            }
                            // A transparent tile needle removes the knitting at this position: no
                            // action and empty keys, with ke offsets set to ushort.MaxValue.
                            // Colors and stitch lengths are cleared only where their own z values
                            // allow it. isDirtyFormBorderColor can be true only on the InsideForm
                            // path, so here flags and border key are always cleared.
                            if (rawTransparency[keX] == NeedleTransparency.Transparent &&
                                needleZValues[x] <= zindex)
                            {
                                symbolIds[x] = SymbolId.Undefined;
                                actionsFront[x] = NeedleActionId.Not;
                                actionsRear[x] = NeedleActionId.Not;
                                systemFront[x] = SystemModificationKind.Empty;
                                systemRear[x] = SystemModificationKind.Empty;
                                needleZValues[x] = zindex;
                                fadeoutKeys[x] = Key16.Empty;
                                keKeys[x] = KeKey16.Empty;
                                keOffsetsX[x] = ushort.MaxValue;
                                keOffsetsY[x] = ushort.MaxValue;
                                jacquards[x] = JKey16.Empty;
                                if (colorsZ[x] <= zindex)
                                {
                                    colorIndexesFront[x] = Key16.Empty;
                                    colorIndexesRear[x] = Key16.Empty;
                                    colorsZ[x] = zindex;
                                }

                                if (stitchLengthFrontZValues[x] <= zindex)
                                {
                                    stitchLengthIndexFront[x] = Key16.Empty;
                                    stitchLengthFrontZValues[x] = zindex;
                                }

                                if (stitchLengthRearZValues[x] <= zindex)
                                {
                                    stitchLengthIndexRear[x] = Key16.Empty;
                                    stitchLengthRearZValues[x] = zindex;
                                }

                                if (!isDirtyFormBorderColor)
                                {
                                    shapeFlags[x] = FormFlags.None;
                                    if (formBorderColorKeys!=null)
                                    {
                                        formBorderColorKeys[x] = Key16.Empty;
                                    }
                                }
                            }
                        }
                        else if (colorKey.Key != 0 && rasterFormShapeElementInfo.Matrix[y, x].isInside && colorsZ[x] <= zindex)
                        {
                            //last resort: use color key to draw a border around the rasterForm, if any colorIndex are defined
                            colorIndexesFront[x] = colorKey;
                            // Only colors, flags and the border key change here; needle actions
                            // and stitch lengths of this unfilled needle stay as they are.
                            colorIndexesRear[x] = colorKey;
                            colorsZ[x] = zindex;
                            shapeFlags[x] = FormFlags.None;
                            if (formBorderColorKeys != null)
                            {
                                formBorderColorKeys[x] = Key16.Empty;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the integer area shared by two rectangles; each axis overlap is clamped at 0, so
        /// disjoint or edge-touching rectangles give 0. Example: (0,0)-(4,4) with (2,2)-(10,10)
        /// gives 2 x 2 = 4.
        /// </summary>
        public static Int32 CalculateOverlapArea(Rectangle rect1, Rectangle rect2)
        {
            var xOverlap = Math.Max(0, Math.Min(rect1.X + rect1.Width, rect2.X + rect2.Width) - Math.Max(rect1.X, rect2.X));
            var yOverlap = Math.Max(0, Math.Min(rect1.Y + rect1.Height, rect2.Y + rect2.Height) - Math.Max(rect1.Y, rect2.Y));

            return (Int32)(xOverlap * yOverlap);
        }

        /// <summary>
        /// Collects border segments from the shape matrix row by row, then writes the mapped border
        /// keys into the form. It also exchanges some right/left key pairs in
        /// rasterFormShapeElementInfo.Matrix while scanning.
        /// </summary>
        private void DrawFormBorderColors()
        {
            var targetTableFormBorderColor = dataReferences.TableBorderColor;
            var copyTableFormBorderColor = ((IFormDataTablePresenter)dataReferences.CurrentTargetPatternElement).TableFormBorderColor;
            // The same context is passed by reference to every CreateFormBorderColorForLine call
            // in this method.
            var borderColorContext = new CreateFormBorderColorForLineStruct { targetTableFormBorderColor = targetTableFormBorderColor, copyTableFormBorderColor = copyTableFormBorderColor };
            
            var form = dataReferences.CurrentForm;
            var zIndex = shapeElement.ZIndex;
            // A zero z index is raised to 1 before it is compared with the form's border z values
            // and stored into them.
            if (zIndex == 0) zIndex = 1;
            // Segments per row, keyed by anchor column, line key and direction. The set stores a
            // segment found twice only once, so it is written once.
            var rowsWithLines = new Dictionary<int, HashSet<(int firstColumnIndex, ushort lineKey, DirectionType direction)>>();

            // The scan reaches one column past the last valid column, clamped to the target, so
            // keys stored just right of the shape are also seen.
            var finalColumnIndex = Math.Min(rasterFormShapeElementInfo.LastValidColumn + 1,
                                            dataReferences.TargetWidth - 1);
            for (var i = rasterFormShapeElementInfo.FirstValidRow; i <= rasterFormShapeElementInfo.LastValidRow; i++)
            {
                // odd flips on every left or right key met in the row, so keys alternate between
                // opening and closing a span. Example: a left key at column 5 and then a right key
                // at column 9 give segments (4, Left) and (10, Right).
                var odd = false;
                for (var j = rasterFormShapeElementInfo.FirstValidColumn; j <= finalColumnIndex; j++)
                {
                    var me = rasterFormShapeElementInfo.Matrix[i, j];
                    if (me.leftKey != 0)
                    {
                        Key16 key = new Key16(me.leftKey);

                        if (false /* other version: shapeElement.ShapeElementType == ShapeElementType.Raster */ ||
                            false /* other version: shapeElement.ShapeElementType == ShapeElementType.RepeatLine */)
                        {
                            int columnIndex;
                            DirectionType direction;
                            if (!odd)
                            {
                                columnIndex = j;
                                direction = DirectionType.Right;
                                odd = true;
                            }
                            else
                            {
                                columnIndex= Math.Max(0, j - 1);
                                direction= DirectionType.Left;
                                odd = false;
                            }

                            if (!rowsWithLines.TryGetValue(i, out var set))
                            {
                                set = new HashSet<(int firstColumnIndex, ushort lineKey, DirectionType direction)>();
                                rowsWithLines[i] = set;
                            }
                            CreateFormBorderColorForLine(ref key, direction, ref borderColorContext);
                            set.Add((columnIndex, key.Key, direction));
                        }
                        else
                        {
                            // On an opening key the segment is anchored one column to the left,
                            // clamped at 0, and points Left; on a closing key it sits on column j
                            // and points Right.
                            int columnIndex;
                            DirectionType direction;
                            if (!odd)
                            {
                                columnIndex = Math.Max(0, j - 1);
                                direction = DirectionType.Left;
                                odd = true;
                            }
                            else
                            {
                                columnIndex = j;
                                direction = DirectionType.Right;
                                odd = false;
                            }
                            if (!rowsWithLines.TryGetValue(i, out var set))
                            {
                                set = new HashSet<(int firstColumnIndex, ushort lineKey, DirectionType direction)>();
                                rowsWithLines[i] = set;
                            }
                            // The key may be changed by CreateFormBorderColorForLine through ref;
                            // the set stores the value after that call.
                            CreateFormBorderColorForLine(ref key, direction, ref borderColorContext);
                            set.Add((columnIndex, key.Key, direction));
                        }
                    }
                    

                    if (me.rightKey != 0)
                    {
                        Key16 key16 = new Key16(me.rightKey);
                        FormShapeLine line = GetLine(key16);
                        // When the next column also starts a line, the two keys can be swapped in
                        // the shared matrix. This must happen before column j+1 is visited, so its
                        // left-key step then reads the exchanged key.
                        if (j + 1 <= finalColumnIndex && rasterFormShapeElementInfo.Matrix[i, j + 1].leftKey != 0)
                        {
                            FormShapeLine nextLine = GetLine(rasterFormShapeElementInfo.Matrix[i, j + 1].leftKey);
                            // Lines from different halves are swapped only when the current line
                            // is not the left half. Lines from the same half are swapped when both
                            // stepping values point the same way (SteppingX <= 0 with SteppingY <
                            // 0, or SteppingX >= 0 with SteppingY > 0).
                            if (line.IsLeftHalf != nextLine.IsLeftHalf)
                            {
                                if (!line.IsLeftHalf)
                                {
                                    rasterFormShapeElementInfo.Matrix[i, j].rightKey =
                                        nextLine.Key.Key;
                                    rasterFormShapeElementInfo.Matrix[i, j + 1].leftKey = key16.Key;
                                    key16 = new Key16(rasterFormShapeElementInfo.Matrix[i, j].rightKey);
                                }
                            }
                            else if ((line.SteppingX <= 0 && line.SteppingY < 0) ||
                                     (line.SteppingX >= 0 && line.SteppingY > 0))
                            {
                                rasterFormShapeElementInfo.Matrix[i, j].rightKey = nextLine.Key.Key;
                                rasterFormShapeElementInfo.Matrix[i, j + 1].leftKey = key16.Key;
                                key16 = new Key16(rasterFormShapeElementInfo.Matrix[i, j].rightKey);
                            }
                        }
                       
                        if (false /* other version: shapeElement.ShapeElementType == ShapeElementType.Raster */ ||
                            false /* other version: shapeElement.ShapeElementType == ShapeElementType.RepeatLine */)
                        {
                            int columnIndex;
                            DirectionType direction;
                            if (!odd)
                            {
                                columnIndex = Math.Min(form.Width - 1, j + 1);
                                direction = DirectionType.Right;
                                odd = true;
                            }
                            else
                            {
                                columnIndex = j;
                                direction = DirectionType.Left;
                                odd = false;
                            }

                            if (!rowsWithLines.TryGetValue(i, out var set))
                            {
                                set = new HashSet<(int firstColumnIndex, ushort lineKey, DirectionType direction)>();
                                rowsWithLines[i] = set;
                            }
                            CreateFormBorderColorForLine(ref key16, direction, ref borderColorContext);
                            set.Add((columnIndex, key16.Key, direction));
                        }
                        else
                        {
                            // On an opening key the segment sits on column j and points Left; on a
                            // closing key it is anchored one column to the right, clamped to the
                            // form width, and points Right.
                            int columnIndex;
                            DirectionType direction;
                            if (!odd)
                            {
                                columnIndex = j;
                                direction = DirectionType.Left;
                                odd = true;
                            }
                            else
                            {
                                columnIndex = Math.Min(form.Width - 1, j + 1);
                                direction = DirectionType.Right;
                                odd = false;
                            }
                            if (!rowsWithLines.TryGetValue(i, out var set))
                            {
                                set = new HashSet<(int firstColumnIndex, ushort lineKey, DirectionType direction)>();
                                rowsWithLines[i] = set;
                            }
                            CreateFormBorderColorForLine(ref key16, direction, ref borderColorContext);
                            set.Add((columnIndex, key16.Key, direction));
                        }
                    }
                }
            }

            // Second phase: segments are written per row only where the anchor needle has a front
            // action and the stored border z does not exceed the shape's z index.
            foreach (var item in rowsWithLines)
            {
                var row = item.Key;
                // These are the border color z values of the row, even though the variable name
                // speaks of stitch length.
                var stitchLengthFrontZValues = form.FormBorderColorZIndex(row);
                var formBorderColorKeys = form.FormBorderColorKey(row);
                var actionsFront = form.NeedleActionFront(row);
                foreach (var segment in item.Value)
                {
                    if (actionsFront[segment.firstColumnIndex] != NeedleActionId.Not &&
                        zIndex >= stitchLengthFrontZValues[segment.firstColumnIndex])
                    {
                        // lineKeyToBorderKeyMapping turns the collected line key into the key
                        // written to the form.
                        Key16 lineKey = lineKeyToBorderKeyMapping[segment.lineKey];
                        formBorderColorKeys[segment.firstColumnIndex] = lineKey;
                        stitchLengthFrontZValues[segment.firstColumnIndex] = zIndex;
                    }
                    if(dataReferences.IsKW && dataReferences.Is1x1Technic)
                    {
                        // Handle the KWN specific case where some knitting elements are missing NeedleAction
                        int rightColumn = segment.firstColumnIndex;
                        // The neighbour in the segment's direction is also written, within the row
                        // bounds and subject to the z check, but without the front-action check.
                        // Example: segment (4, Left) also writes column 3.
                        if (segment.direction == DirectionType.Right)
                            rightColumn += 1;
                        else
                            rightColumn -= 1;
                        if (rightColumn >= 0 && rightColumn < stitchLengthFrontZValues.Length &&
                            zIndex >= stitchLengthFrontZValues[rightColumn])
                        {
                            Key16 lineKey = lineKeyToBorderKeyMapping[segment.lineKey];
                            formBorderColorKeys[rightColumn] = lineKey;
                            stitchLengthFrontZValues[rightColumn] = zIndex;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares two shape-line items field by field over the fade-out fillings, jacquard width
        /// and front/rear stitch-length border keys. A difference counts only when the current
        /// item's value is non-null, so a null in currentItem matches any value in mainItem.
        /// Example: current JacquardWidth null and main 3 still returns true.
        /// </summary>
        bool IsBorderColorDataIdentical(ITableItemRefShapeLine currentItem, ITableItemRefShapeLine mainItem)
        {
            if (currentItem.FadeOut.FillingKnittingElementKeyOrId != mainItem.FadeOut.FillingKnittingElementKeyOrId)
            {
                if (currentItem.FadeOut.FillingKnittingElementKeyOrId != null) return false;
            }
            if (currentItem.FadeOut.FillingPatternElementKeyOrId != mainItem.FadeOut.FillingPatternElementKeyOrId)
            {
                if (currentItem.FadeOut.FillingPatternElementKeyOrId != null) return false;
            }
            // Both widths are compared as nullable ints, so two nulls are equal and a null never
            // equals a number.
            if (((int?)currentItem.FadeOut.JacquardWidth) != ((int?)mainItem.FadeOut.JacquardWidth))
            {
                if (currentItem.FadeOut.JacquardWidth != null) return false;
            }
            if (currentItem.FadeOut.JacquardFillingKnittingElementKeyOrId != mainItem.FadeOut.JacquardFillingKnittingElementKeyOrId)
            {
                if (currentItem.FadeOut.JacquardFillingKnittingElementKeyOrId != null) return false;
            }
            if (currentItem.StitchLengthBorderKeyFront != mainItem.StitchLengthBorderKeyFront)
            {
                if (currentItem.StitchLengthBorderKeyFront != null) return false;
            }
            if (currentItem.StitchLengthBorderKeyRear != mainItem.StitchLengthBorderKeyRear)
            {
                if (currentItem.StitchLengthBorderKeyRear != null) return false;
            }
            return true;
        }
    }

#nullable disable
}
