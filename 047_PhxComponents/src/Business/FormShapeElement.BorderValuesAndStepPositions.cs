/*
 * Computes the border data that a shaped form element contributes to the knitting form: border
 * colour table entries per shape line, stitch-length keys and border widths per line, and the row
 * cells where those borders are written. CreateFormBorderColorForLine adds at most one colour
 * entry per line and records its key in lineKeyToBorderKeyMapping. FindValuesForLine resolves a
 * line's front and rear keys and widths by falling back from the line to its main line and then to
 * grading defaults. FormatRowFormBorderColorWithLine writes such a result into one form row.
 * GetNarrowingPositions and GetWideningPositions scan the rasterised inside/outside matrix row by
 * row to find the run ends where the outline steps. They hand each step to ApplyNarrowing or
 * XtractGojaForm and share evaluated results through context.narrowingPositions.
 */
using Phx.Components.Business.Messages;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Business;

/// <summary>
/// A circumscribed area in which a border color area is to be shaped
/// </summary>
internal partial class FormShapeElement
{
    /// <summary>
    /// Creates the form border color for a line, unless the line already has one
    /// </summary>
    /// <param name="lineKey">The line key.</param>
    private void CreateFormBorderColorForLine(ref Key16 lineKey, DirectionType directionType, ref CreateFormBorderColorForLineStruct context) {
        // shapeLineKey and lineKey may be redirected below to the main line's key. Because lineKey
        // is passed by ref, the caller then sees the main line's key as well.
        ushort shapeLineKey = lineKey.Key;
        // A line that already owns a border colour entry is left untouched, so repeated calls for
        // the same line add nothing.
        if (!lineKeyToBorderKeyMapping.ContainsKey(shapeLineKey)) {
            DataColor dataColor = DataColor.Random;
            // The null-forgiving operator assumes lineKey belongs to a line of this element; a
            // null result would throw on the next member access.
            FormShapeLine formShapeLine = GetLine(lineKey)!;

            // A sub-line's main line is the line with the same main number and sub number 0.
            if (formShapeLine.ShapeLine.IsSubItem) {
                Key16 mainLineKey = lineKey.CreateShapeLineKey(lineKey.GetShapeLineMainNumber(), 0);
                ITableItemRefShapeLine mainShapeLine = shapeElement.SingleShape.TableShapeLine[mainLineKey];

                // When the sub-line's border colour data matches its main line, the sub-line
                // shares the main line's entry. The key is switched to the main line, so both the
                // mapping and the new entry are recorded under the main line's key.
                if (IsBorderColorDataIdentical(formShapeLine.ShapeLine, mainShapeLine)) {
                    lineKey = mainLineKey;
                    shapeLineKey = mainLineKey.Key;

                    // The main line's own colour is reused only if no entry in the target table
                    // already has exactly the same RGBA value.
                    bool colorAlreadyExists = false;
                    foreach (ITableItemRefFormBorderColor formBorderColor in context.targetTableFormBorderColor) {
                        if (formBorderColor.ItemColor.Red == mainShapeLine.ItemColor.Red
                            && formBorderColor.ItemColor.Blue == mainShapeLine.ItemColor.Blue
                            && formBorderColor.ItemColor.Green == mainShapeLine.ItemColor.Green
                            && formBorderColor.ItemColor.Alpha == mainShapeLine.ItemColor.Alpha) {
                            colorAlreadyExists = true;
                            break;
                        }
                    }

                    if (!colorAlreadyExists) {
                        dataColor = mainShapeLine.ItemColor;
                    }
                    else {
                        // Up to ten random colours are tried, and the first one not found in the
                        // table is taken.
                        for (int counter = 0; counter < 10; counter++) {
                            DataColor randomColor = DataColor.Random;
                            colorAlreadyExists = false;
                            foreach (ITableItemRefFormBorderColor formBorderColor in context.targetTableFormBorderColor) {
                                if (formBorderColor.ItemColor.Red == randomColor.Red
                                    && formBorderColor.ItemColor.Blue == randomColor.Blue
                                    && formBorderColor.ItemColor.Green == randomColor.Green
                                    && formBorderColor.ItemColor.Alpha == randomColor.Alpha) {
                                    colorAlreadyExists = true;
                                    break;
                                }
                            }
                            if (!colorAlreadyExists) {
                                dataColor = randomColor;
                                break;
                            }
                        }

                        // If all ten tries collided, one more random colour is taken without
                        // checking it against the table.
                        if (colorAlreadyExists) {
                            dataColor = DataColor.Random;
                        }
                    }
                }
                else {
                    // A sub-line with its own border data gets a colour derived from its sub index
                    // plus one. For example, sub index 2 gives Key16 3, which ToColor converts;
                    // this colour is not checked against the table.
                    dataColor = ((Key16)(formShapeLine.ShapeLine.SubIndex + 1)).ToColor();
                }
            }
            else {
                // Main lines follow the same rule as matching sub-lines: their own colour if it is
                // unused in the table, otherwise up to ten random tries, then an unchecked random
                // colour.
                bool alreadyExists = false;
                foreach (ITableItemRefFormBorderColor formBorderColor in context.targetTableFormBorderColor) {
                    if (formBorderColor.ItemColor.Red == formShapeLine.ShapeLine.ItemColor.Red
                        && formBorderColor.ItemColor.Blue == formShapeLine.ShapeLine.ItemColor.Blue
                        && formBorderColor.ItemColor.Green == formShapeLine.ShapeLine.ItemColor.Green
                        && formBorderColor.ItemColor.Alpha == formShapeLine.ShapeLine.ItemColor.Alpha) {
                        alreadyExists = true;
                        break;
                    }
                }

                if (!alreadyExists) {
                    dataColor = formShapeLine.ShapeLine.ItemColor;
                }
                else {
                    for (int counter = 0; counter < 10; counter++) {
                        DataColor randomColor = DataColor.Random;
                        alreadyExists = false;
                        foreach (ITableItemRefFormBorderColor formBorderColor in context.targetTableFormBorderColor) {
                            if (formBorderColor.ItemColor.Red == randomColor.Red
                                && formBorderColor.ItemColor.Blue == randomColor.Blue
                                && formBorderColor.ItemColor.Green == randomColor.Green
                                && formBorderColor.ItemColor.Alpha == randomColor.Alpha) {
                                alreadyExists = true;
                                break;
                            }
                        }
                        if (!alreadyExists) {
                            dataColor = randomColor;
                            break;
                        }
                    }

                    if (alreadyExists) {
                        dataColor = DataColor.Random;
                    }
                }
            }

            // Checked again because the key may now be the main line's, and that line can already
            // have an entry. In that case the sub-line creates nothing and relies on the main
            // line's entry.
            if (!lineKeyToBorderKeyMapping.ContainsKey(shapeLineKey)) {
                ITableItemRefFormBorderColor item = context.targetTableFormBorderColor.CreateItem();
                // The entry takes the table's next free key, and the mapping stores that key under
                // the possibly redirected line key.
                item.Key = context.targetTableFormBorderColor.GetNextFreeKey();
                item.ItemColor = dataColor;
                item.Direction = directionType;
                item.FormPieceKey = dataReferences.FormPieceKey;
                lineKeyToBorderKeyMapping[lineKey.Key] = item.Key;

                // The main line is looked up again only to serve as the middle step of the value
                // fallbacks below.
                ITableItemRefShapeLine? mainShapeLine = null;
                if (formShapeLine.ShapeLine.IsSubItem) {
                    Key16 mainLineKey = lineKey.CreateShapeLineKey(lineKey.GetShapeLineMainNumber(), 0);
                    mainShapeLine = shapeElement.SingleShape.TableShapeLine[mainLineKey];
                }

                IDefaultShapeLineValueData defaultValues = dataReferences.CurrentSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;

                // Fade-out filling follows a fixed priority: the line's knitting element, then its
                // pattern element, then the main line's knitting and pattern elements. Only when
                // none of these is set are both grading defaults copied together, so an element
                // found earlier excludes the other kind.
                if (formShapeLine.ShapeLine.FadeOut.FillingKnittingElementKeyOrId != null) {
                    item.FadeoutKnittingElementKeyOrId = formShapeLine.ShapeLine.FadeOut.FillingKnittingElementKeyOrId.Value;
                }
                else if (formShapeLine.ShapeLine.FadeOut.FillingPatternElementKeyOrId != null) {
                    item.FadeoutPatternElementKeyOrId = formShapeLine.ShapeLine.FadeOut.FillingPatternElementKeyOrId.Value;
                }
                else if (mainShapeLine?.FadeOut.FillingKnittingElementKeyOrId != null) {
                    item.FadeoutKnittingElementKeyOrId = mainShapeLine.FadeOut.FillingKnittingElementKeyOrId.Value;
                }
                else if (mainShapeLine?.FadeOut.FillingPatternElementKeyOrId != null) {
                    item.FadeoutPatternElementKeyOrId = mainShapeLine.FadeOut.FillingPatternElementKeyOrId.Value;
                }
                else {
                    item.FadeoutKnittingElementKeyOrId = defaultValues.FadeOutFillingKnittingElementKeyOrId;
                    item.FadeoutPatternElementKeyOrId = defaultValues.FadeOutFillingPatternElementKeyOrId;
                }

                // The remaining values use the same fallback chain through null-coalescing: the
                // line, then the main line, then the grading default. For a main line,
                // mainShapeLine is null, so the chain goes straight to the default.
                item.FadeoutJacquardKnittingElementKeyOrId = formShapeLine.ShapeLine.FadeOut.JacquardFillingKnittingElementKeyOrId
                    ?? mainShapeLine?.FadeOut.JacquardFillingKnittingElementKeyOrId
                    ?? defaultValues.FadeOutJacquardFillingKnittingElementKeyOrId;
                item.FadeoutJacquardWidth = formShapeLine.ShapeLine.FadeOut.JacquardWidth
                    ?? mainShapeLine?.FadeOut.JacquardWidth
                    ?? defaultValues.FadeOutJacquardWidth;
                item.StitchLengthKeyFront = formShapeLine.ShapeLine.StitchLengthBorderKeyFront
                    ?? mainShapeLine?.StitchLengthBorderKeyFront
                    ?? defaultValues.StitchLengthBorderKeyFront;
                item.StitchLengthKeyRear = formShapeLine.ShapeLine.StitchLengthBorderKeyRear
                    ?? mainShapeLine?.StitchLengthBorderKeyRear
                    ?? defaultValues.StitchLengthBorderKeyRear;

                // The item goes into the target table, and a PhxClone of it goes into the copy
                // table when the two tables differ; when they are the same table, it is added
                // once.
                context.targetTableFormBorderColor.Add(item);
                if (context.targetTableFormBorderColor != context.copyTableFormBorderColor) {
                    context.copyTableFormBorderColor.Add(item.PhxClone());
                }
            }
        }
    }

    /// <summary>
    /// Returns true when either endpoint of second lies inside first, bounds included. For example,
    /// first 5..10 and second 8..20 gives true through second.From, while second 1..20 enclosing
    /// first gives false because neither endpoint falls inside.
    /// </summary>
    internal static bool FirstLineMatches(Range<int> first, Range<int> second)
    {
        if (second.From >= first.From && second.From <= first.To) {
            return true;
        }
        if (second.To >= first.From && second.To <= first.To) {
            return true;
        }
        return false;
    }

    private (Key16, ushort, Key16, ushort) FindValuesForLine(ushort lineKey, ref FindValuesForLineStruct context)
    {
        // All-zero result returned on error; a zero width makes FormatRowFormBorderColorWithLine
        // write nothing for that side.
        var defaultResult = default((Key16, ushort, Key16, ushort));

        var line = GetLine(lineKey);
        if (line is null) {
            // A key that does not resolve to a line of this element is reported as a referenced
            // foreign line and yields the zero result.
            dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage((System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>)null));
            return defaultResult;
        }

        ITableItemRefShapeLine shapeLine = line.ShapeLine;
        ITableItemRefShapeLine? mainShapeLine = null;

        if (shapeLine.IsSubItem) {
            // A sub-line whose main line is not found in the rasterised shape is reported the same
            // way.
            mainShapeLine = dataReferences.CurrentRasterizeSingleShape.TableShapeLine.GetMainLine(shapeLine);
            if (mainShapeLine is null) {
                dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage((System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>)null));
                return defaultResult;
            }
        }

        IDefaultShapeLineValueData defaultValues = dataReferences.CurrentSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
        // Each of the four values comes from the line, else from its main line, else from the
        // grading defaults.
        Key16 stitchlengthConfigKeyFront = shapeLine.StitchLengthBorderKeyFront
            ?? mainShapeLine?.StitchLengthBorderKeyFront
            ?? defaultValues.StitchLengthBorderKeyFront;
        Key16 stitchlengthConfigKeyRear = shapeLine.StitchLengthBorderKeyRear
            ?? mainShapeLine?.StitchLengthBorderKeyRear
            ?? defaultValues.StitchLengthBorderKeyRear;
        ushort borderWidthFront = shapeLine.StitchLengthBorderWidthFront
            ?? mainShapeLine?.StitchLengthBorderWidthFront
            ?? defaultValues.StitchLengthBorderWidthFront;
        ushort borderWidthRear = shapeLine.StitchLengthBorderWidthRear
            ?? mainShapeLine?.StitchLengthBorderWidthRear
            ?? defaultValues.StitchLengthBorderWidthRear;

        // A width without a stitch-length configuration key is dropped, so a side is bordered only
        // when both a width and a key are set.
        if (borderWidthFront != 0 && stitchlengthConfigKeyFront.Key == 0) {
            borderWidthFront = 0;
        }
        if (borderWidthRear != 0 && stitchlengthConfigKeyRear.Key == 0) {
            borderWidthRear = 0;
        }

        // For example, a front width of 3 becomes 6.
        if (dataReferences.Is1x1Technic) {
            // border width must be twice the size on 1x1 - technique
            borderWidthFront = (ushort)(borderWidthFront * 2);
            borderWidthRear = (ushort)(borderWidthRear * 2);
        }

        return (stitchlengthConfigKeyFront, borderWidthFront, stitchlengthConfigKeyRear, borderWidthRear);
    }

    /// <summary>
    /// Writes one row's border for a line. The border starts at colIndex and extends by the border
    /// width to the right when toRight is set; otherwise it ends at colIndex on the left.
    /// </summary>
    private void FormatRowFormBorderColorWithLine(int rowIndex, int colIndex, bool toRight, (Key16 FrontStitchLengthConfigKey, ushort FrontBorderWidth, Key16 RearStitchLengthConfigKey, ushort RearBorderWidth) value, ref FindValuesForLineStruct context)
    {
        // Outside raster form mode the stitch-length keys themselves are written; in raster form
        // mode the border colour key and border flags are written instead.
        if (dataReferences.CurrentWorkingMode != FormCreationWorkingMode.ForRasterForm) {
            if (value.FrontBorderWidth != 0) {
                Key16[] stitchLengthIndexFront = context.form.StitchLengthIndexFront(rowIndex);
                int[] stitchLengthFrontZIndex = context.form.StitchLengthFrontZIndex(rowIndex);
                NeedleActionId[] needleActionFront = context.form.NeedleActionFront(rowIndex);
                ExpandFlags[] expandFlags = context.form.ExpandFlags(rowIndex);

                // The span is half-open: with colIndex 10 and width 3 it covers columns 10 to 12
                // to the right, or 7 to 9 to the left.
                int floorFrontStart = toRight ? colIndex : colIndex - value.FrontBorderWidth;
                int floorFrontEnd = toRight ? colIndex + value.FrontBorderWidth : colIndex;

                // Clamping to 0 and TargetWidth keeps the loop inside the row arrays. A span lying
                // entirely outside leaves start >= end and writes nothing.
                floorFrontStart = Math.Max(0, floorFrontStart);
                floorFrontEnd = Math.Min(dataReferences.TargetWidth, floorFrontEnd);

                for (int index = floorFrontStart; index < floorFrontEnd; index++) {
                    // Only cells whose needle action is not Not are changed, and only where the
                    // stored z-index is not higher than this element's. An equal z-index
                    // overwrites, so a later call from the same element wins.
                    if (needleActionFront[index] != NeedleActionId.Not && stitchLengthFrontZIndex[index] <= shapeElement.ZIndex) {
                        stitchLengthIndexFront[index] = value.FrontStitchLengthConfigKey;
                        stitchLengthFrontZIndex[index] = shapeElement.ZIndex;
                        // other version: expandFlags[index] |= ExpandFlags.Laufmasche_Front_Ist_Bestandteil_Einer_Umrandung;
                    }
                }
            }

            if (value.RearBorderWidth != 0) {
                // The rear side repeats the front procedure with the rear width and key and its
                // own z-index array, using the front needle actions for the cell test.
                Key16[] stitchLengthIndexBehind = context.form.StitchLengthIndexRear(rowIndex);
                int[] stitchLengthBehindZIndex = context.form.StitchLengthRearZIndex(rowIndex);
                NeedleActionId[] needleActionFront = context.form.NeedleActionFront(rowIndex);
                ExpandFlags[] expandFlags = context.form.ExpandFlags(rowIndex);

                int floorBehindStart = toRight ? colIndex : colIndex - value.RearBorderWidth;
                int floorBehindEnd = toRight ? colIndex + value.RearBorderWidth : colIndex;

                floorBehindStart = Math.Max(0, floorBehindStart);
                floorBehindEnd = Math.Min(dataReferences.TargetWidth, floorBehindEnd);

                for (int index = floorBehindStart; index < floorBehindEnd; index++) {
                    if (needleActionFront[index] != NeedleActionId.Not && stitchLengthBehindZIndex[index] <= shapeElement.ZIndex) {
                        stitchLengthIndexBehind[index] = value.RearStitchLengthConfigKey;
                        stitchLengthBehindZIndex[index] = shapeElement.ZIndex;
                        // other version: expandFlags[index] |= ExpandFlags.Laufmasche_Rear_Ist_Bestandteil_Einer_Umrandung;
                    }
                }
            }
        }
        else {
            // The fade-out layer uses ZIndexFadeOut when it is set; otherwise it uses the
            // element's z-index raised to at least 1, so ZIndex 0 gives 1.
            int zIndexFadeOut = shapeElement.ZIndexFadeOut == 0 ? Math.Max(1, shapeElement.ZIndex) : shapeElement.ZIndexFadeOut;

            FormFlags[] shapeFlags = context.form.ShapeFlags(rowIndex);
            Key16[] formBorderColorKey = context.form.FormBorderColorKey(rowIndex);
            int[] formBorderColorZIndex = context.form.FormBorderColorZIndex(rowIndex);
            NeedleActionId[] needleActionFront = context.form.NeedleActionFront(rowIndex);

            if (value.FrontBorderWidth != 0) {
                int floorFrontStart = toRight ? colIndex : colIndex - value.FrontBorderWidth;
                int floorFrontEnd = toRight ? colIndex + value.FrontBorderWidth : colIndex;

                floorFrontStart = Math.Max(0, floorFrontStart);
                floorFrontEnd = Math.Min(dataReferences.TargetWidth, floorFrontEnd);

                // The first nonzero border colour key already present in the span is spread over
                // the whole span; if none is found, Key16.Empty is written.
                Key16 key = Key16.Empty;

                for (int index = floorFrontStart; index < floorFrontEnd; index++) {
                    if (formBorderColorKey[index].Key != 0) {
                        key.Key = formBorderColorKey[index].Key;
                        break;
                    }
                }

                for (int index = floorFrontStart; index<floorFrontEnd; index++) {
                    // Same eligibility rule as the non-raster branch, compared against the
                    // fade-out z-index, and each written cell is flagged as front border stitch
                    // length.
                    if (needleActionFront[index] != NeedleActionId.Not && formBorderColorZIndex[index] <= zIndexFadeOut) {
                        shapeFlags[index] |= FormFlags.BorderStitchLengthFront;
                        formBorderColorKey[index] = key;
                        formBorderColorZIndex[index] = zIndexFadeOut;
                    }
                }
            }

            if (value.RearBorderWidth != 0) {
                // The rear side repeats the front procedure with the rear width on the same colour
                // key and z-index arrays, but sets the rear flag.
                int floorFrontStart = toRight ? colIndex : colIndex - value.RearBorderWidth;
                int floorFrontEnd = toRight ? colIndex + value.RearBorderWidth : colIndex;

                floorFrontStart = Math.Max(0, floorFrontStart);
                floorFrontEnd = Math.Min(dataReferences.TargetWidth, floorFrontEnd);

                Key16 key = Key16.Empty;
                for (int index = floorFrontStart; index < floorFrontEnd; index++) {
                    if (formBorderColorKey[index].Key != 0) {
                        key.Key = formBorderColorKey[index].Key;
                        break;
                    }
                }

                for (int index = floorFrontStart; index < floorFrontEnd; index++) {
                    if (needleActionFront[index] != NeedleActionId.Not && formBorderColorZIndex[index] <= zIndexFadeOut) {
                        shapeFlags[index] |= FormFlags.BorderStitchLengthRear;
                        formBorderColorKey[index] = key;
                        formBorderColorZIndex[index] = zIndexFadeOut;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gets the narrowing positions.
    /// </summary>
    private void GetNarrowingPositions(ref NarrowingPositionsStruct context) {
        // Holds the stepping positions already handled, so each step is applied or extracted once
        // even when it is reached from more than one run end.
        HashSet<(int, int)> existingPositions = [];
        // Each row is scanned left to right, and modus is true while the scan is inside a run of
        // inside cells.
        for (int rowIndex = rasterFormShapeElementInfo!.FirstValidRow; rowIndex <= rasterFormShapeElementInfo.LastValidRow; rowIndex++) {
            bool modus = false;
            // The column loop runs one past LastValidColumn so that a run reaching the last valid
            // column is still closed at its right end.
            for (int colIndex = rasterFormShapeElementInfo.FirstValidColumn; colIndex <= rasterFormShapeElementInfo.LastValidColumn + 1; colIndex++) {
                if (colIndex <= rasterFormShapeElementInfo.LastValidColumn) {
                    if (!modus) {
                        if (rasterFormShapeElementInfo.Matrix[rowIndex, colIndex].isInside) {
                            modus = true;
                            // At the left end of a run whose cell above is outside, the outline
                            // steps. The line key comes from this cell's bottom edge, or failing
                            // that from the top edge of the cell above.
                            if (rowIndex > 0 && !rasterFormShapeElementInfo.Matrix[rowIndex - 1, colIndex].isInside) {
                                int count = 0;
                                ushort key = rasterFormShapeElementInfo.Matrix[rowIndex, colIndex].bottomKey;
                                (KeKey16 value, bool, ushort, FormFlags) value;
                                if (key != 0) {
                                    // Clockwise bottom-edge lines are skipped. The continue only
                                    // leaves this column, and modus stays true for the rest of the
                                    // run.
                                    if (GetLine(key)!.Rotation == RotationType.Clockwise) {
                                        continue;
                                    }

                                    // currentStepping records the cell that holds the key, and it
                                    // is the identity checked in existingPositions.
                                    context.currentStepping = (rowIndex, colIndex);

                                    // count is the number of cells with the same key, going right
                                    // from colIndex on this row; it is at least 1.
                                    for (int index = colIndex; index < dataReferences.TargetWidth; index++) {
                                        if (rasterFormShapeElementInfo.Matrix[rowIndex, index].bottomKey != key) {
                                            break;
                                        }
                                        count++;
                                    }
                                }
                                else {
                                    // For a top-edge line of the row above, the rotation rule is
                                    // reversed: counter-clockwise lines are skipped, and count
                                    // runs along the row above.
                                    key = rasterFormShapeElementInfo.Matrix[rowIndex - 1, colIndex].topKey;
                                    if (key != 0) {
                                        if (GetLine(key)!.Rotation == RotationType.CounterClockwise) {
                                            continue;
                                        }

                                        context.currentStepping = (rowIndex - 1, colIndex);

                                        for (int index = colIndex; index < dataReferences.TargetWidth; index++) {
                                            if (rasterFormShapeElementInfo.Matrix[rowIndex - 1, index].topKey != key) {
                                                break;
                                            }
                                            count++;
                                        }
                                    }
                                }

                                // A line is evaluated once per key and cached in
                                // context.narrowingPositions, so the first position and count seen
                                // for a key decide its result.
                                if (key != 0) {
                                    if (!context.narrowingPositions.TryGetValue(key, out value)) {
                                        value = EvaluateNarrowing(key, new Position<int>(colIndex, rowIndex), count, false, ref context);
                                        context.narrowingPositions.Add(key, value);
                                    }

                                    // Without fade-out, a narrowing is applied only when its width
                                    // and key are nonzero; with fade-out, the step goes to
                                    // XtractGojaForm instead.
                                    if (!value.Item2) {
                                        if (value.Item3 != 0 && value.Item1.Key != 0 && existingPositions.Add(context.currentStepping)) {
                                            // The target column is the last cell of the same-key
                                            // span, or the cell before it on 1x1 technique. For
                                            // example, colIndex 4 and count 3 give 6, or 5 on 1x1.
                                            // The row passed is the row above.
                                            ApplyNarrowing(rowIndex - 1, colIndex + count - (dataReferences.Is1x1Technic ? 2 : 1), false, key, count, value, ref context);
                                        }
                                    }
                                    else if (existingPositions.Add(context.currentStepping)) {
                                        XtractGojaForm(rowIndex - 1, count, false, key, value, context.form, ref context.calculateMultiSteppings);
                                    }
                                }
                            }
                        }
                    }
                }

                // The rest of the loop body handles the right end of a run, so it runs only while
                // the scan is inside a run.
                if (!modus) {
                    continue;
                }

                // The cell is still inside, so the run continues.
                if (colIndex <= rasterFormShapeElementInfo.LastValidColumn && rasterFormShapeElementInfo.Matrix[rowIndex, colIndex].isInside) {
                    continue;
                }

                // The run ends before colIndex. A step exists only when the row above is outside
                // at this column, and the first row has no row above.
                modus = false;
                if (rowIndex == 0 || (colIndex <= rasterFormShapeElementInfo.LastValidColumn && rasterFormShapeElementInfo.Matrix[rowIndex - 1, colIndex].isInside)) {
                    continue;
                }

                // The key is taken from the last inside cell, colIndex - 1: first from its bottom
                // edge, otherwise from the top edge of the cell above it. Same-key cells are
                // counted leftwards.
                int leftCount = 0;
                ushort leftKey = 0;
                if (colIndex > 0) {
                    leftKey = rasterFormShapeElementInfo.Matrix[rowIndex, colIndex - 1].bottomKey;
                    if (leftKey != 0) {
                        // The rotation rules are mirrored from the left end: counter-clockwise
                        // bottom-edge lines and clockwise top-edge lines are skipped.
                        if (GetLine(leftKey)!.Rotation == RotationType.CounterClockwise) {
                            continue;
                        }

                        context.currentStepping = (rowIndex, colIndex - 1);

                        for (int index = colIndex - 1; index >= 0; index--) {
                            if (rasterFormShapeElementInfo.Matrix[rowIndex, index].bottomKey != leftKey) {
                                break;
                            }
                            leftCount++;
                        }
                    }
                    else {
                        leftKey = rasterFormShapeElementInfo.Matrix[rowIndex - 1, colIndex - 1].topKey;
                        if (leftKey != 0) {
                            if (GetLine(leftKey)!.Rotation == RotationType.Clockwise) {
                                continue;
                            }

                            context.currentStepping = (rowIndex - 1, colIndex - 1);

                            for (int index = colIndex - 1; index >= 0; index--) {
                                if (rasterFormShapeElementInfo.Matrix[rowIndex - 1, index].topKey != leftKey) {
                                    break;
                                }
                                leftCount++;
                            }
                        }
                    }
                }

                // No line borders this corner, so there is nothing to apply.
                if (leftKey == 0) {
                    continue;
                }

                // This uses the same per-key cache as the left ends, so one evaluation serves both
                // ends of every run.
                if (!context.narrowingPositions.TryGetValue(leftKey, out (KeKey16, bool Fadeout, ushort Width, FormFlags FormFlags) leftNarrowing)) {
                    leftNarrowing = EvaluateNarrowing(leftKey, new Position<int>(colIndex, rowIndex), leftCount, true, ref context);
                    context.narrowingPositions.Add(leftKey, leftNarrowing);
                }

                if (!leftNarrowing.Fadeout) {
                    if (leftNarrowing.Width != 0 && leftNarrowing.Item1.Key != 0 && existingPositions.Add(context.currentStepping)) {
                        // The narrowing is applied at the left end of the same-key span; for
                        // example, colIndex 9 and leftCount 3 give column 6.
                        ApplyNarrowing(rowIndex - 1, colIndex - leftCount, true, leftKey, leftCount, leftNarrowing, ref context);
                    }
                }
                else if (existingPositions.Add(context.currentStepping)) {
                    XtractGojaForm(rowIndex - 1, leftCount, true, leftKey, leftNarrowing, context.form, ref context.calculateMultiSteppings);
                }
            }
        }
    }

    /// <summary>
    /// Gets the widening positions.
    /// </summary>
    private void GetWideningPositions(ref NarrowingPositionsStruct context) {
        // Holds the stepping positions already handled in this pass, so each step is applied or
        // extracted once.
        HashSet<(int, int)> existingPositions = [];
        for (int rowIndex = rasterFormShapeElementInfo!.FirstValidRow; rowIndex <= rasterFormShapeElementInfo.LastValidRow; rowIndex++) {
            bool modus = false;
            // The column loop stops at LastValidColumn, and no rotation check is made in this
            // pass.
            for (int colIndex = rasterFormShapeElementInfo.FirstValidColumn; colIndex <= rasterFormShapeElementInfo.LastValidColumn; colIndex++) {
                bool isInside = rasterFormShapeElementInfo.Matrix[rowIndex, colIndex].isInside;

                if (!modus && isInside) {
                    modus = true;
                    // At a run's left end, an inside cell diagonally above-left means the row
                    // above reaches further left. The key is read from the outside cell to the
                    // left, bottom edge first, then from the top edge of the cell above it,
                    // counting same-key cells leftwards.
                    if (rowIndex > 0 && colIndex > 0 && rasterFormShapeElementInfo.Matrix[rowIndex - 1, colIndex - 1].isInside) {
                        int count = 0;
                        ushort key = rasterFormShapeElementInfo.Matrix[rowIndex, colIndex - 1].bottomKey;
                        if (key != 0) {
                            context.currentStepping = (rowIndex, colIndex - 1);
                            for (int index = colIndex - 1; index >= 0 && rasterFormShapeElementInfo.Matrix[rowIndex, index].bottomKey == key; index--) {
                                count++;
                            }
                        }
                        else {
                            key = rasterFormShapeElementInfo.Matrix[rowIndex - 1, colIndex - 1].topKey;
                            if (key != 0) {
                                context.currentStepping = (rowIndex - 1, colIndex - 1);
                                for (int index = colIndex - 1; index >= 0 && rasterFormShapeElementInfo.Matrix[rowIndex - 1, index].topKey == key; index--) {
                                    count++;
                                }
                            }
                        }

                        if (key != 0) {
                            // An evaluation already stored in context.narrowingPositions is
                            // reused. Otherwise the key is evaluated here without being stored, so
                            // later positions for that key evaluate again.
                            if (!context.narrowingPositions.TryGetValue(key, out (KeKey16, bool Fadeout, ushort Width, FormFlags FormFlags) value)) {
                                value = EvaluateNarrowing(key, new Position<int>(colIndex, rowIndex), count, true, ref context);
                            }

                            if (!value.Fadeout) {
                                if (value.Width != 0 && value.Item1.Key != 0 && existingPositions.Add(context.currentStepping)) {
                                    // The narrowing is applied at the left end of the same-key
                                    // span, colIndex - count; for example, colIndex 5 and count 2
                                    // give 3.
                                    ApplyNarrowing(rowIndex - 1, colIndex - count, true, key, count, value, ref context);
                                }
                            }
                            else if (existingPositions.Add(context.currentStepping)) {
                                XtractGojaForm(rowIndex - 1, count, true, key, value, context.form, ref context.calculateMultiSteppings);
                            }
                        }
                    }
                }

                // At a run's right end, an inside cell directly above the first outside cell means
                // the row above reaches further right. The key comes from this outside cell or
                // from the cell above it, counting rightwards up to TargetWidth.
                if (modus && !isInside) {
                    modus = false;
                    if (rowIndex > 0 && rasterFormShapeElementInfo.Matrix[rowIndex - 1, colIndex].isInside) {
                        int count = 0;
                        ushort key = rasterFormShapeElementInfo.Matrix[rowIndex, colIndex].bottomKey;
                        if (key != 0) {
                            context.currentStepping = (rowIndex, colIndex);
                            for (int index = colIndex; index < dataReferences.TargetWidth && rasterFormShapeElementInfo.Matrix[rowIndex, index].bottomKey == key; index++) {
                                count++;
                            }
                        }
                        else {
                            key = rasterFormShapeElementInfo.Matrix[rowIndex - 1, colIndex].topKey;
                            if (key != 0) {
                                context.currentStepping = (rowIndex - 1, colIndex);
                                for (int index = colIndex; index < dataReferences.TargetWidth && rasterFormShapeElementInfo.Matrix[rowIndex - 1, index].topKey == key; index++) {
                                    count++;
                                }
                            }
                        }

                        if (key != 0) {
                            if (!context.narrowingPositions.TryGetValue(key, out (KeKey16, bool Fadeout, ushort Width, FormFlags FormFlags) value)) {
                                value = EvaluateNarrowing(key, new Position<int>(colIndex, rowIndex), count, false, ref context);
                            }

                            if (!value.Fadeout) {
                                if (value.Width != 0 && value.Item1.Key != 0 && existingPositions.Add(context.currentStepping)) {
                                    // Same column rule as the narrowing right end: the last cell
                                    // of the span, or one less on 1x1 technique.
                                    ApplyNarrowing(rowIndex - 1, colIndex + count - (dataReferences.Is1x1Technic ? 2 : 1), false, key, count, value, ref context);
                                }
                            }
                            else if (existingPositions.Add(context.currentStepping)) {
                                XtractGojaForm(rowIndex - 1, count, false, key, value, context.form, ref context.calculateMultiSteppings);
                            }
                        }
                    }
                }
            }
        }
    }
}
