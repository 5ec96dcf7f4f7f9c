/*
 * Builds fade-out bands beside the shape lines of a rasterized form shape element, one row at a
 * time, and resolves what each band is filled with. WriteFadeOutSymbol scans each valid cell of
 * rasterFormShapeElementInfo.Matrix and turns a left or right line key into a FadeOutBorder that
 * runs away from the inside area. ResolveFadeoutSymbols sets the band's width and its knitting
 * element, needle action or pattern element, and reports lookup failures into
 * dataReferences.ErrorMessages. Bands in one row are chained to matching bands of the row above
 * through a per-line row counter, trimmed where they overlap, and then passed to DrawFadeOut.
 * fadeOutWorkingDataSet is rebuilt at the start of each run and is read by ResolveFadeoutSymbols,
 * so WriteFadeOutSymbol must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalranix.Memory;
using Phx.Components.Infrastructure;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Technic;
using Phx.Components.Business.Messages;
//using static Phx.Components.Data.Constants;

namespace Phx.Components.Business;
internal partial class FormShapeElement  {

    /// <summary>
    /// Walks the valid rows top to bottom and the valid columns left to right. Each border that
    /// resolves to a fill symbol is collected for its row, and once the row is finished the
    /// collected borders are drawn.
    /// </summary>
    public void WriteFadeOutSymbol() {
        var shapeLineValues = dataReferences.CurrentSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
        // The grading defaults are read once per run. ResolveFadeoutSymbols falls back to these
        // values when neither the line nor its main line gives a width or fill.
        fadeOutWorkingDataSet = new FadeOutWorkingDataSet {
            defaultShapeLineValues = shapeLineValues,
            defaultFadeOutKeAssignment = shapeLineValues.FadeOutFillingKnittingElementKeyOrId,
            defaultFadeOutPeAssignment = shapeLineValues.FadeOutFillingPatternElementKeyOrId,
            defaultFadeOutWidth = shapeLineValues.FadeOutWidth,
        };

        // Per shape line, the row counter its bands have reached. A line's first appearance starts
        // at 1, and each further cell that yields a border for it adds 1. That value is given to
        // the new FadeOutBorder as its row counter.
        var fadeOutBorderLines = new Dictionary<FormShapeLine, int>();
        // The borders drawn in the previous row, used to continue a band when a new shape line
        // takes over. It is null at the start and after any row that produced no borders.
        List<FadeOutBorder> lastFadeOutBorders = null;
        for (int row = rasterFormShapeElementInfo.FirstValidRow; row <= rasterFormShapeElementInfo.LastValidRow; row++) {
            List<FadeOutBorder> fadeOutBorderList = new List<FadeOutBorder>();
            for (int col = rasterFormShapeElementInfo.FirstValidColumn; col <= rasterFormShapeElementInfo.LastValidColumn; col++) {
                FadeOutBorder currentBorder = null;
                bool newLine = false;

                // A non-zero leftKey means a shape line runs along the left edge of this cell. The
                // band is placed on the side away from the inside area.
                if (rasterFormShapeElementInfo.Matrix[row, col].leftKey != 0) {
                    var formShapeLine = GetLine(rasterFormShapeElementInfo.Matrix[row, col].leftKey);
                    if (rasterFormShapeElementInfo.Matrix[row, col].isInside) {
                        switch (ShapeElement.ShapeElementType) {
                        // other version: case ShapeElementType.Length:
                        // other version: case ShapeElementType.Repetition:
                            // other version: if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                // other version: fadeOutBorderLines[formShapeLine]++;
                            // other version: }
                            // other version: else {
                                // other version: newLine = true;
                                // other version: fadeOutBorderLines[formShapeLine] = 1;
                            // other version: }

                            // other version: currentBorder = new FadeOutBorder(formShapeLine, col, fadeOutBorderLines[formShapeLine],
                                // other version: DirectionType.Right);
                            // other version: if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                // other version: fadeOutBorderList.Add(currentBorder);
                            // other version: }
                            // other version: break;

                        default:
                            // Counting happens whether or not the border later resolves to a
                            // symbol. A line that yields a border that is dropped still advances
                            // its counter.
                            if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                fadeOutBorderLines[formShapeLine]++;
                            }
                            else {
                                newLine = true;
                                fadeOutBorderLines[formShapeLine] = 1;
                            }

                            // The cell is inside, so the band starts one column to the left and
                            // runs Left, away from the shape.
                            currentBorder = new FadeOutBorder(formShapeLine, col - 1, fadeOutBorderLines[formShapeLine],
                                DirectionType.Left);
                            if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                fadeOutBorderList.Add(currentBorder);
                            }
                            break;
                        }
                    }
                    else if (col - 1 > 0 && rasterFormShapeElementInfo.Matrix[row, col - 1].isInside) {
                        switch (ShapeElement.ShapeElementType) {
                        // other version: case ShapeElementType.Length:
                        // other version: case ShapeElementType.Repetition:
                            // other version: if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                // other version: fadeOutBorderLines[formShapeLine]++;
                            // other version: }
                            // other version: else {
                                // other version: newLine = true;
                                // other version: fadeOutBorderLines[formShapeLine] = 1;
                            // other version: }

                            // other version: currentBorder = new FadeOutBorder(formShapeLine, col - 1, fadeOutBorderLines[formShapeLine],
                                // other version: DirectionType.Left);
                            // other version: if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                // other version: fadeOutBorderList.Add(currentBorder);
                            // other version: }
                            // other version: break;

                        default:
                            // The cell itself is outside but its left neighbour is inside. The
                            // neighbour check only runs when col - 1 is greater than 0.
                            if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                fadeOutBorderLines[formShapeLine]++;
                            }
                            else {
                                newLine = true;
                                fadeOutBorderLines[formShapeLine] = 1;
                            }

                            // The band starts on this outside cell and runs Right, away from the
                            // inside neighbour.
                            currentBorder = new FadeOutBorder(formShapeLine, col, fadeOutBorderLines[formShapeLine],
                                DirectionType.Right);
                            if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                fadeOutBorderList.Add(currentBorder);
                            }
                            break;
                        }
                    }
                    else if (!shapeElement.IsIncreasing) {
                        // Neither this cell nor its left neighbour is inside, and the element is
                        // not increasing. The line's rotation and the sign of SteppingY then
                        // decide the direction: Clockwise with positive SteppingY, or
                        // CounterClockwise with negative SteppingY, gives Left from col - 1. Every
                        // other combination gives Right from col.
                        if ((formShapeLine.FormShapeLines.RotationType == RotationType.Clockwise && formShapeLine.SteppingY > 0) ||
                            (formShapeLine.FormShapeLines.RotationType == RotationType.CounterClockwise && formShapeLine.SteppingY < 0)) {
                            if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                fadeOutBorderLines[formShapeLine]++;
                            }
                            else {
                                newLine = true;
                                fadeOutBorderLines[formShapeLine] = 1;
                            }

                            currentBorder = new FadeOutBorder(formShapeLine, col - 1, fadeOutBorderLines[formShapeLine],
                                DirectionType.Left);
                            if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                fadeOutBorderList.Add(currentBorder);
                            }
                        }
                        else {
                            if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                fadeOutBorderLines[formShapeLine]++;
                            }
                            else {
                                newLine = true;
                                fadeOutBorderLines[formShapeLine] = 1;
                            }

                            currentBorder = new FadeOutBorder(formShapeLine, col, fadeOutBorderLines[formShapeLine],
                                DirectionType.Right);
                            if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                fadeOutBorderList.Add(currentBorder);
                            }
                        }
                    }
                }

                // The right-edge case mirrors the left one. When both keys are set, one cell can
                // yield two borders, and currentBorder ends up holding the right-key border.
                if (rasterFormShapeElementInfo.Matrix[row, col].rightKey != 0) {
                    var formShapeLine = GetLine(rasterFormShapeElementInfo.Matrix[row, col].rightKey);
                    if (rasterFormShapeElementInfo.Matrix[row, col].isInside) {
                        switch (ShapeElement.ShapeElementType) {
                        // other version: case ShapeElementType.Length:
                        // other version: case ShapeElementType.Repetition:
                            // other version: if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                // other version: fadeOutBorderLines[formShapeLine]++;
                            // other version: }
                            // other version: else {
                                // other version: newLine = true;
                                // other version: fadeOutBorderLines[formShapeLine] = 1;
                            // other version: }

                            // other version: currentBorder = new FadeOutBorder(formShapeLine, col, fadeOutBorderLines[formShapeLine],
                                // other version: DirectionType.Left);
                            // other version: if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                // other version: fadeOutBorderList.Add(currentBorder);
                            // other version: }
                            // other version: break;

                        default:
                            if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                fadeOutBorderLines[formShapeLine]++;
                            }
                            else {
                                newLine = true;
                                fadeOutBorderLines[formShapeLine] = 1;
                            }

                            // The cell is inside, so the band starts one column to the right and
                            // runs Right.
                            currentBorder = new FadeOutBorder(formShapeLine, col + 1, fadeOutBorderLines[formShapeLine],
                                DirectionType.Right);
                            if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                fadeOutBorderList.Add(currentBorder);
                            }
                            break;
                        }
                    }
                    else if (col + 1 < dataReferences.TargetWidth && rasterFormShapeElementInfo.Matrix[row, col + 1].isInside) {
                        switch (ShapeElement.ShapeElementType) {
                        // other version: case ShapeElementType.Length:
                        // other version: case ShapeElementType.Repetition:
                            // other version: if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                // other version: fadeOutBorderLines[formShapeLine]++;
                            // other version: }
                            // other version: else {
                                // other version: newLine = true;
                                // other version: fadeOutBorderLines[formShapeLine] = 1;
                            // other version: }

                            // other version: currentBorder = new FadeOutBorder(formShapeLine, col + 1, fadeOutBorderLines[formShapeLine],
                                // other version: DirectionType.Right);
                            // other version: if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                // other version: fadeOutBorderList.Add(currentBorder);
                            // other version: }
                            // other version: break;

                        default:
                            if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                fadeOutBorderLines[formShapeLine]++;
                            }
                            else {
                                newLine = true;
                                fadeOutBorderLines[formShapeLine] = 1;
                            }

                            // The band starts on this outside cell and runs Left, toward the
                            // column before the inside neighbour.
                            currentBorder = new FadeOutBorder(formShapeLine, col, fadeOutBorderLines[formShapeLine],
                                DirectionType.Left);
                            if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                fadeOutBorderList.Add(currentBorder);
                            }
                            break;
                        }
                    }
                    else if (!shapeElement.IsIncreasing) {
                        // This is the left-key test negated, so the same line state gives Left for
                        // both keys. Right starts at col + 1 and Left starts at col.
                        if (!((formShapeLine.FormShapeLines.RotationType == RotationType.Clockwise &&
                             formShapeLine.SteppingY > 0) || (formShapeLine.FormShapeLines.RotationType == RotationType.CounterClockwise && formShapeLine.SteppingY < 0))) {
                            if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                fadeOutBorderLines[formShapeLine]++;
                            }
                            else {
                                newLine = true;
                                fadeOutBorderLines[formShapeLine] = 1;
                            }

                            currentBorder = new FadeOutBorder(formShapeLine, col + 1, fadeOutBorderLines[formShapeLine],
                                DirectionType.Right);
                            if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                fadeOutBorderList.Add(currentBorder);
                            }
                        }
                        else {
                            if (fadeOutBorderLines.ContainsKey(formShapeLine)) {
                                fadeOutBorderLines[formShapeLine]++;
                            }
                            else {
                                newLine = true;
                                fadeOutBorderLines[formShapeLine] = 1;
                            }

                            currentBorder = new FadeOutBorder(formShapeLine, col, fadeOutBorderLines[formShapeLine],
                                DirectionType.Left);
                            if (this.ResolveFadeoutSymbols(currentBorder, row)) {
                                fadeOutBorderList.Add(currentBorder);
                            }
                        }
                    }
                }

                // newLine is true if either key of this cell met its shape line for the first
                // time. The match below is tried only for currentBorder, the last border built in
                // the cell, even if that border was not added to the row list.
                if (newLine) {
                    // A match needs a border from the previous row with the same Module and the
                    // same direction, and FirstLineMatches must accept their ranges. lastFadeOutBorders is null
                    // after a row with no borders, so no chain crosses an empty row.
                    var minLine = lastFadeOutBorders?.FirstOrDefault(border => border.Module == currentBorder.Module &&
                                                                               border.DirectionTo == currentBorder.DirectionTo &&
                                                                               FirstLineMatches(border.Range, currentBorder.Range));
                    // Continuing a chain moves the count to the new line. For example, if line A's
                    // band had RowCounter 4 in the row above and line B appears now, B's band gets
                    // 5 and fadeOutBorderLines[B] = 5. A is removed, so if A shows up again it
                    // restarts at 1.
                    if (minLine != null) {
                        currentBorder.RowCounter = minLine.RowCounter + 1;
                        fadeOutBorderLines[currentBorder.ReferenceShapeLine] = currentBorder.RowCounter;

                        fadeOutBorderLines.Remove(minLine.ReferenceShapeLine);
                    }
                }
            }

            if (fadeOutBorderList.Count == 0) {
                // Clearing the previous-row list stops any band from being chained across a row
                // that drew nothing.
                lastFadeOutBorders = null;
            }
            else {
                // Sorting by Range.From makes list neighbours also neighbours on the row, so only
                // adjacent pairs are checked for overlap.
                fadeOutBorderList = fadeOutBorderList.OrderBy(border => border.Range.From).ToList();

                //Грани не должны быть равны и пересекаться
                for (int indexBorder = 0; indexBorder < fadeOutBorderList.Count - 1; indexBorder++) {
                    var currentBorder = fadeOutBorderList[indexBorder];
                    var nextBorder = fadeOutBorderList[indexBorder + 1];

                    // When the earlier band's Range.To lies past the next band's Range.From, both
                    // widths shrink by delta = overlap + 1 in total. With To 10 and From 8, delta
                    // is 3. That is odd, so the extra column goes to the band that lies more
                    // toward the centre. If current From + 3 is left of the midpoint of the valid
                    // columns, current loses 1 and next loses 2; otherwise current loses 2 and
                    // next loses 1. An even delta of 4 takes 2 from each band.
                    if (currentBorder.Range.To > nextBorder.Range.From) {
                        int delta = (currentBorder.Range.To - nextBorder.Range.From) + 1;
                        if (delta % 2 != 0) {
                            if (currentBorder.Range.From + delta <
                                (rasterFormShapeElementInfo.FirstValidColumn + rasterFormShapeElementInfo.LastValidColumn) / 2) {
                                currentBorder.Width -= (delta / 2);
                                nextBorder.Width -= (delta / 2) + (delta % 2);
                            }
                            else {
                                currentBorder.Width -= (delta / 2) + (delta % 2);
                                nextBorder.Width -= (delta / 2);
                            }
                        }
                        else {
                            currentBorder.Width -= (delta / 2);
                            nextBorder.Width -= (delta / 2);
                        }
                    }
                }

                // Drawing waits until all widths in the row have been trimmed, so each band is
                // drawn with its final Width.
                foreach (var fadeOutBorder in fadeOutBorderList) {
                    this.DrawFadeOut(row, fadeOutBorder);
                }

                // These borders become the candidates for chaining in the next row.
                lastFadeOutBorders = fadeOutBorderList;
            }
        }
    }

    /// <summary>
    /// Sets the border's Width and tries to attach a needle action, module or pattern element to
    /// it. It returns true when any of the three is set, and that result decides whether
    /// WriteFadeOutSymbol keeps the border. Errors are appended to dataReferences.ErrorMessages
    /// instead of thrown.
    /// </summary>
    private bool ResolveFadeoutSymbols(FadeOutBorder currentBorder, int rowIndex) {
        UnionKeKeyOrId? defaultKE = null;
        UnionKeyOrId? defaultPE = null;
        ushort? width = null;
        var targetLine = currentBorder.ReferenceShapeLine.ShapeLine;
        IFadeOutRef fadeOutRef = null;
        bool useKEAssignment = false;
        bool usePEAssignment = false;

        // A sub-item line inherits fade-out settings from its main line. If no main line is found,
        // a referenced-foreign-line error is logged at the band's start cell, and the line's own
        // and default values still apply.
        if (targetLine.IsSubItem) {
            var mainLine = dataReferences.CurrentRasterizeSingleShape.TableShapeLine.GetMainLine(targetLine);
            if (mainLine == null) {
                var position = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(currentBorder.StartFadeOutColumn, rowIndex);
                dataReferences.ErrorMessages.Add(new RAZ_ReferencedForeignLineMessage(position));
            }
            else {
                // A non-empty key from the main line selects its kind of assignment. A non-empty
                // pattern element key overrides a knitting element key, so both flags are never
                // left set from this step.
                defaultKE = mainLine.FadeOut.FillingKnittingElementKeyOrId;
                if (defaultKE.HasValue) {
                    if (!defaultKE.GetValueOrDefault().IsEmpty) {
                        useKEAssignment = true;
                    }
                }
                defaultPE = mainLine.FadeOut.FillingPatternElementKeyOrId;
                if (defaultPE.HasValue) {
                    if (!defaultPE.GetValueOrDefault().IsEmpty) {
                        usePEAssignment = true;
                        useKEAssignment = false;
                    }
                }
                width = mainLine.FadeOut.Width;
                fadeOutRef = mainLine.FadeOut;
            }
        }

        ushort targetWidth = fadeOutWorkingDataSet.defaultFadeOutWidth;
        if (width.HasValue) {
            targetWidth = width.Value;
        }
        if (targetLine.FadeOut.Width.HasValue) {
            targetWidth = targetLine.FadeOut.Width.Value;
        }
        currentBorder.Width = targetWidth;

        switch (shapeElement.ShapeElementType) {
        // other version: case ShapeElementType.Length:
        // other version: case ShapeElementType.Repetition:
            // other version: // For Length and Repetition the band is shortened one column at a time while its end
            // other version: // lies in the valid columns but outside the shape. The loop stops at width 0.
            // other version: while (currentBorder.EndFadeoutColumn >= rasterFormShapeElementInfo.FirstValidColumn &&
                   // other version: currentBorder.EndFadeoutColumn <= rasterFormShapeElementInfo.LastValidColumn &&
                   // other version: !rasterFormShapeElementInfo.Matrix[rowIndex, currentBorder.EndFadeoutColumn].isInside) {
                // other version: if (currentBorder.Width == 0) {
                    // other version: break;
                // other version: }

                // other version: currentBorder.Width--;
            // other version: }
            // other version: break;
        }

        // With width 0, no fill is looked up, so the border only counts as resolved if one of the
        // three fields was already set.
        if (targetWidth > 0) {
            var ke = fadeOutWorkingDataSet.defaultFadeOutKeAssignment;
            // The main line's knitting element replaces the default unless a pattern element was
            // already chosen. Likewise, the main line's pattern element below is used only when no
            // knitting element was chosen.
            if (!usePEAssignment) {
                if (defaultKE != null) {
                    ke = defaultKE.Value;
                    if (!ke.IsEmpty) {
                        useKEAssignment = true;
                    }
                }
            }
            var pe = fadeOutWorkingDataSet.defaultFadeOutPeAssignment;
            if (!useKEAssignment) {
                if (defaultPE != null) {
                    pe = defaultPE.Value;
                    if (!pe.IsEmpty) {
                        usePEAssignment = true;
                    }
                }
            }
            // If nothing was chosen yet, the defaults decide, and a non-empty knitting element
            // default wins over a pattern element default.
            if (!useKEAssignment && !usePEAssignment) {
                useKEAssignment = !ke.IsEmpty;
                if (!useKEAssignment) {
                    usePEAssignment = !pe.IsEmpty;
                }
            }
            // The target line's own setting overrides everything before it. Clearing the other key
            // is what keeps a stale flag from winning: a set useKEAssignment with an empty ke
            // fails the first test below, so the pattern element branch runs.
            if (targetLine.FadeOut.FillingKnittingElementKeyOrId != null) {
                ke = targetLine.FadeOut.FillingKnittingElementKeyOrId.Value;
                fadeOutRef = targetLine.FadeOut;
                pe = (UnionKeyOrId)Data.Key16.Empty;
                useKEAssignment = true;
            }
            else if (targetLine.FadeOut.FillingPatternElementKeyOrId != null) {
                pe = targetLine.FadeOut.FillingPatternElementKeyOrId.Value;
                fadeOutRef = targetLine.FadeOut;
                ke = Data.KeKey16.Empty;
                usePEAssignment = true;
            }

            // A knitting element key is resolved either as a module or, failing that, as a needle
            // action looked up by ke.Id.
            if (useKEAssignment && !ke.IsEmpty) {
                if (dataReferences.CurrentKeAndNaTable.IsModule(ke)) {
                    var module = dataReferences.CurrentKeAndNaTable.GetModule(ke);
                    if (module != null) {
                        // failedKnittingElements holds keys that were already reported. A key in
                        // that set is rejected at once, with no new message, so each failing key
                        // is reported once per run.
                        if (!fadeOutWorkingDataSet.failedKnittingElements.Contains(ke)) {
                            // Only modules with ValidOfVersion at or below 0 are run through an
                            // IKECheck from DependencyInjectionFactory. If the check fails, the
                            // key is reported, recorded as failed, and the border is dropped.
                            if (module.Module.MetaData.ValidOfVersion <= 0) {
                                var keCheck = DependencyInjectionFactory.GetInstance<IKECheck>();
                                keCheck.Module = module.Module;
                                if (!keCheck.Check(true)) {
                                    var position1 =
                                        dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(
                                            currentBorder.StartFadeOutColumn, rowIndex);
                                    dataReferences.ErrorMessages.Add(
                                        new RAZ_FadeOutWrongKnittingElementMessage(module.Module.MetaData.Name, position1));
                                    fadeOutWorkingDataSet.failedKnittingElements.Add(ke);
                                    return false;
                                }
                            }
                        }
                        else {
                            return false;
                        }

                        // The half of the form the reference line belongs to chooses which region
                        // of the module is looked up.
                        var useRightHalf = currentBorder.ReferenceShapeLine.IsRightHalf;
                        switch (shapeElement.ShapeElementType) {
                        // other version: case ShapeElementType.Width:
                        case ShapeElementType.Base:
                            var form = dataReferences.CurrentForm;

                            if ((currentBorder.ReferenceShapeLine.IsRightHalf &&
                                false /* other version: (form.ShapeFlags(rowIndex)[currentBorder.StartFadeOutColumn - 1] & ShapeFlag.Height) == ShapeFlag.Height */) ||
                                (!currentBorder.ReferenceShapeLine.IsRightHalf &&
                                false /* other version: (form.ShapeFlags(rowIndex)[currentBorder.StartFadeOutColumn] & ShapeFlag.Height) == ShapeFlag.Height */)) {
                                useRightHalf = !useRightHalf;
                            }
                            else if (false /* other version: form.NeedleActionFront(rowIndex)[currentBorder.StartFadeOutColumn - 1] ==
                                    NeedleActionId.NAS */) {
                                useRightHalf = false;
                            }
                            else {
                                useRightHalf = true;
                            }
                            break;
                        }

                        ModuleRegionKind regionKind;
                        IRegionizedModuleData regionizedModuleData;
                        // Knitting-machine mode (IsKW) picks the module region by RasterFormMode.
                        // Otherwise the region is picked by the key and the 1x1 technic flag.
                        if (dataReferences.IsKW) {
                            regionizedModuleData = module.GetRegionizedKwModuleDataByRule(dataReferences.RasterFormMode, useRightHalf,
                                out regionKind);
                        }
                        else {
                            regionizedModuleData = module.GetRegionizedModuleDataByRule(ke, dataReferences.Is1x1Technic,
                                useRightHalf, out regionKind);
                        }

                        // A module with no matching region leaves currentBorder.Module unset. The
                        // key is reported once and recorded as failed, so later borders using it
                        // return false early.
                        if (regionizedModuleData == null) {
                            if (!fadeOutWorkingDataSet.failedKnittingElements.Contains(ke)) {
                                var position =
                                    dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(
                                        currentBorder.StartFadeOutColumn, rowIndex);
                                dataReferences.ErrorMessages.Add(new RAZ_FadeOutKnittingElementNotFoundMessage(position));
                                fadeOutWorkingDataSet.failedKnittingElements.Add(ke);
                            }
                        }
                        else if (true /* other version: regionizedModuleData.ModuleType != ModuleTypes.Normal */) {
                            if (!fadeOutWorkingDataSet.failedKnittingElements.Contains(ke)) {
                                var position =
                                    dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(
                                        currentBorder.StartFadeOutColumn, rowIndex);
                                dataReferences.ErrorMessages.Add(new RAZ_FadeOutWrongTypeOfKnittingElementMessage(regionizedModuleData.MetaData.Name, position));
                                fadeOutWorkingDataSet.failedKnittingElements.Add(ke);
                            }
                        }
                        else {
                            currentBorder.Module = regionizedModuleData;
                            if (fadeOutRef != null && fadeOutRef.FillingKnittingElementKeyOrId != null &&
                                dataReferences.IsLocalizeKnittingElementKeys) {
                                if (fadeOutRef.FillingKnittingElementKeyOrId.Value.IsId) {
                                    fadeOutRef.FillingKnittingElementKeyOrId = new UnionKeKeyOrId(regionizedModuleData.Key.UnFlaggedKey, fadeOutRef.FillingKnittingElementKeyOrId.Value.KnittingTechnology, fadeOutRef.FillingKnittingElementKeyOrId.Value.MirrorKind);
                                }
                            }
                            else {
                                var shapeLine = dataReferences.CurrentSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
                                if (dataReferences.IsLocalizeKnittingElementKeys) {
                                    if (shapeLine.FadeOutFillingKnittingElementKeyOrId.IsId) {
                                        shapeLine.FadeOutFillingKnittingElementKeyOrId = new UnionKeKeyOrId(regionizedModuleData.Key.UnFlaggedKey, shapeLine.FadeOutFillingKnittingElementKeyOrId.KnittingTechnology, shapeLine.FadeOutFillingKnittingElementKeyOrId.MirrorKind);
                                    }
                                }
                            }
                        }
                    }
                    else {
                        // IsModule accepted the key but GetModule found nothing. This message is
                        // added for every border that hits it, because the key is not recorded in
                        // failedKnittingElements.
                        var position = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(
                            currentBorder.StartFadeOutColumn, rowIndex);
                        dataReferences.ErrorMessages.Add(new RAZ_KeMissingMessage(ke.Id, position));
                    }
                }
                else if (dataReferences.CurrentKeAndNaTable.IsNeedleAction(ke.Id)) {
                    // If GetNeedleAction returns null, the border stays unresolved. A not-found
                    // message is logged once per key.
                    currentBorder.NeedleAction = dataReferences.CurrentKeAndNaTable.GetNeedleAction(ke.Id);
                    if (currentBorder.NeedleAction == null) {
                        if (!fadeOutWorkingDataSet.failedKnittingElements.Contains(ke)) {
                            var position =
                                dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(
                                    currentBorder.StartFadeOutColumn, rowIndex);
                            dataReferences.ErrorMessages.Add(new RAZ_FadeOutKnittingElementNotFoundMessage(position));
                            fadeOutWorkingDataSet.failedKnittingElements.Add(ke);
                        }
                    }
                }
            }
            else if (usePEAssignment && !pe.IsEmpty) {
                var patternElement = dataReferences.CurrentKeAndNaTable.GetPatternElement(pe);
                if (patternElement != null) {
                    currentBorder.PatternElement = patternElement;
                    // When key localization is on and the reference is stored as an Id, it is
                    // replaced by the resolved pattern element's key. The new key is written to
                    // the line's fade-out settings if they supplied the value; otherwise it goes
                    // to the grading defaults.
                    if (fadeOutRef != null && fadeOutRef.FillingPatternElementKeyOrId != null &&
                        dataReferences.IsLocalizeKnittingElementKeys) {
                        if (fadeOutRef.FillingPatternElementKeyOrId.Value.IsId) {
                            fadeOutRef.FillingPatternElementKeyOrId = patternElement.PatternElement.Key;
                        }
                    }
                    else {
                        var shapeLine = dataReferences.CurrentSingleShape.ShapeCollection.Grading.GradingProperties.DefaultShapeLineValues;
                        if (dataReferences.IsLocalizeKnittingElementKeys) {
                            if (shapeLine.FadeOutFillingPatternElementKeyOrId.IsId) {
                                shapeLine.FadeOutFillingPatternElementKeyOrId = patternElement.PatternElement.Key;
                            }
                        }
                    }
                }
                else {
                    var position = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(
                        currentBorder.StartFadeOutColumn, rowIndex);
                    dataReferences.ErrorMessages.Add(new RAZ_PeMissingMessage(pe.Id, position));
                }
            }
        }
        // This result is what WriteFadeOutSymbol uses to decide whether the border is added to the
        // row list.
        return currentBorder.NeedleAction != null || currentBorder.Module != null || currentBorder.PatternElement != null;
    }

    /// <summary>
    /// Outside raster-form mode, the first non-null of Module, PatternElement and NeedleAction
    /// picks the draw routine, and a border with none of them draws nothing. Raster-form mode
    /// always draws through DrawFadeOutToRasterform.
    /// </summary>
    private void DrawFadeOut(int row, FadeOutBorder fadeOutBorder) {
        if (this.dataReferences.CurrentWorkingMode != FormCreationWorkingMode.ForRasterForm) {
            if (fadeOutBorder.Module != null) {
                this.DrawFadeOutKnittingElement(row, fadeOutBorder);
            }
            else if (fadeOutBorder.PatternElement != null) {
                this.DrawFadeOutPatternElement(row, fadeOutBorder);
            }
            else if (fadeOutBorder.NeedleAction != null) {
                this.DrawFadeOutNeedleAction(row, fadeOutBorder);
            }
        }
        else {
            DrawFadeOutToRasterform(row, fadeOutBorder);
        }
    }
}
