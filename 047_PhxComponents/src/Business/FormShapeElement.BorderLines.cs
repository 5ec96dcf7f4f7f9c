/*
 * Rasterized shape elements are written into the current form's per-row arrays. WriteBorderLines
 * is the entry point: it returns when the raster matrix has no valid row, copies the element's
 * border line keys into the form, then fills the element's cells according to its type and, for
 * every type except Base, draws a configurable border around the outside. The border is built in
 * two passes. The first collects marked row and column positions from the matrix. The second
 * applies color, needle action or knitting element to each collected cell that is not OutsideForm.
 * Gore, dart and border writes only replace a cell whose stored z-index is not higher than the
 * element's own.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Business;

internal partial class FormShapeElement
{
    /// <summary>
    /// Zeichnet den Rand "außerhalb" des Formelements in die Teilestruktur
    /// </summary>
    private void DrawBorderOutside(
        IShapeElementFillOptionsRef fillOptions)
    {
        // Only the BorderOutside behaviour is handled here; for any other behaviour nothing is
        // written, not even error messages for an invalid border element.
        if (fillOptions.BorderBehaviour != BorderBehaviour.BorderOutside)
        {
            return;
        }
        Form form = this.dataReferences.CurrentForm;

        // zIndex decides which element owns a cell: the writes below only happen where this value
        // is at least the z-index already stored for that cell, so an equal z-index lets this
        // element overwrite.
        int zIndex = this.shapeElement.ZIndex;

        if (zIndex == 0)
        {
            // Dieser kommt sehr oft im Test. Falls er mal zufalliger -weise im Produktivumfeld vorkommt, dann korrigieren wir ihn auf den 
            // als Default definierten Wert 1, welcher dem Default der Form-Erstellungsmaske entspricht.
            zIndex = 1;
        }
        // In 1x1 technic the configured side widths are doubled before use, so a left width of 2
        // marks 4 raster columns; the top and bottom heights are used unchanged.
        int borderWidthLeft = this.dataReferences.Is1x1Technic ? fillOptions.BorderWidthLeft * 2 : fillOptions.BorderWidthLeft;
        int borderWidthRight = this.dataReferences.Is1x1Technic ? fillOptions.BorderWidthRight * 2 : fillOptions.BorderWidthRight;

        // The border color does not depend on the border element: with a non-zero color key the
        // collected cells are colored even when the element below turns out invalid.
        Key16 fillColorKey = fillOptions.BorderColorKey;
        // At most one of fillModule and fillNeedleAction is set below, and drawBorderElement is
        // only true when one of them was resolved; which one is set chooses between
        // SetKnittingElement and SetNeedleAction in the final loop.
        IRegionizedModuleData? fillModule = null;
        NeedleActionIds? fillNeedleAction = null;

        bool drawBorderElement = false;

        // zunächst müssen wir die markierten Positionen innerhalb der Grundgrösse ermitteln
        Dictionary<int, HashSet<int>> positionMap = [];
        // The border element reference is resolved first as a knitting element module and, if the
        // table has no such module, as a needle action by id.
        if (!fillOptions.BorderElement.IsEmpty)
        {
            FormModule? element = this.dataReferences.CurrentKeAndNaTable.GetModule(fillOptions.BorderElement);
            if (element != null)
            {
                // The module's fabric type must match the working mode: a Kw module only in Kw
                // mode and a non-Kw module only outside it. A mismatch, like the checks that
                // follow, only adds an error message and leaves drawBorderElement false, so
                // processing continues with the color alone.
                if (this.dataReferences.IsKW && element.Module.MetaData.FabricType != FabricType.Kw
                    || !this.dataReferences.IsKW && element.Module.MetaData.FabricType == FabricType.Kw)
                {
                    // Error positions are the position ids of the element's start point in the
                    // target pattern, not of a particular border cell.
                    Position<uint> currentPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.StartPoint.X, this.StartPoint.Y);
                    this.dataReferences.ErrorMessages.Add(new Messages.RAZ_InvalidFabricTypeAtBorderMessage(element.Module.MetaData.Name, currentPos));
                }
                else if (element.Module.MetaData.ValidOfVersion <= 0)
                {
                    // A module whose ValidOfVersion is zero or below is rejected with its own
                    // message.
                    Position<uint> currentPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.StartPoint.X, this.StartPoint.Y);
                    this.dataReferences.ErrorMessages.Add(new Messages.RAZ_InvalidBorderElementVerifiedMessage(element.Module.MetaData.Name, currentPos));
                }
                else
                {
                    // The module data is taken with mirroring off; non-Kw mode selects it by the
                    // border element reference and the 1x1 flag, Kw mode by the raster form mode.
                    // regionKind is not used further here.
                    IRegionizedModuleData emilData;
                    ModuleRegionKind regionKind;
                    if (!this.dataReferences.IsKW)
                    {
                        emilData = element.GetRegionizedModuleDataByRule(fillOptions.BorderElement,
                            this.dataReferences.Is1x1Technic, isMirroring: false, out regionKind);
                    }
                    else
                    {
                        emilData = element.GetRegionizedKwModuleDataByRule(this.dataReferences.RasterFormMode, isMirroring: false, out regionKind);
                    }

                    // A border element must cover a single cell: one design row and one needle, or
                    // in 1x1 technic two needles, in which case the row count is not checked. A
                    // module with one row and two needles outside 1x1 technic therefore ends in
                    // the size error.
                    if (emilData.StateData.NrOfDesignRows == 1 && emilData.StateData.NrOfNeedles == 1
                        || (emilData.StateData.NrOfNeedles == 2 && this.dataReferences.Is1x1Technic))
                    {
                        // jetzt prüfen wir noch die Größe des EMils
                        fillModule = emilData;
                        drawBorderElement = true;
                        // When keys are being localized, an id-based reference is replaced by the
                        // module data's key; this writes back into the fill options object, not
                        // only into local state.
                        if (this.dataReferences.IsLocalizeKnittingElementKeys)
                        {
                            if (fillOptions.BorderElement.IsId)
                            {
                                fillOptions.BorderElement = emilData.Key;
                            }
                        }
                    }
                    else
                    {
                        Position<uint> currentPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.StartPoint.X, this.StartPoint.Y);
                        this.dataReferences.ErrorMessages.Add(new Messages.RAZ_InvalidBorderElementSizeMessage(emilData.MetaData.Name, currentPos));
                    }
                }
            }
            else
            {
                // Falls back to the needle action table by the reference's Id; front and rear are
                // copied into the pair that SetNeedleAction writes.
                FormNeedleAction? needleAction = this.dataReferences.CurrentKeAndNaTable.GetNeedleAction(fillOptions.BorderElement.Id);
                if (needleAction != null)
                {
                    fillNeedleAction = new(needleAction.Front, needleAction.Rear);
                    drawBorderElement = true;
                }
                else
                {
                    Position<uint> currentPos = this.dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(this.StartPoint.X, this.StartPoint.Y);
                    this.dataReferences.ErrorMessages.Add(new Messages.RAZ_WrongBorderElementMessage(currentPos));
                }
            }
        }

        // The side widths and heights are not checked here: if all of them are zero, the map stays
        // empty and the apply loop does nothing.
        if (!drawBorderElement && fillColorKey.Key == 0)
        {
            // absolut nichts zu tun
            return;
        }

        // The scan runs one column past LastValidColumn so that a row whose inside run ends at the
        // last valid column still sees the inside-to-outside change that places the right border;
        // the cap at TargetWidth - 1 keeps x within the target width.
        int maxX = Math.Min(this.rasterFormShapeElementInfo.LastValidColumn + 1, this.dataReferences.TargetWidth - 1);
        // positionMap maps a row to its set of marked columns; the HashSet drops duplicates where
        // side, top and bottom borders or borders of neighbouring runs overlap, so each cell is
        // applied once.
        for (int y = this.rasterFormShapeElementInfo.FirstValidRow; y <= this.rasterFormShapeElementInfo.LastValidRow; y++)
        {
            // isInside holds the state of the previous column and starts as outside, so a run
            // beginning at FirstValidColumn counts as an outside-to-inside change.
            bool isInside = false;
            for (int x = this.rasterFormShapeElementInfo.FirstValidColumn; x <= maxX; x++)
            {
                LineMatrix line = this.rasterFormShapeElementInfo.Matrix[y, x];
                // Bei der vertikalen Breite werden die Außenseiten erfasst
                if (borderWidthLeft > 0 || borderWidthRight > 0)
                {
                    // Side borders are only placed at state changes. Entering an inside run adds
                    // borderWidthLeft columns to its left, and leaving it adds borderWidthRight
                    // columns starting at the first outside column. Example: a run over columns 10
                    // to 19 with widths 3 and 2 marks columns 7, 8, 9 and 20, 21.
                    if (line.isInside != isInside)
                    {
                        isInside = line.isInside;
                        if (isInside)
                        {
                            // --> innen
                            for (int n = x - 1; n >= x - borderWidthLeft; n--)
                            {
                                // Columns left of 0 are dropped, so a run near the left edge gets
                                // a narrower border.
                                if (n >= 0)
                                {
                                    if (!positionMap.TryGetValue(y, out HashSet<int>? xSet))
                                    {
                                        xSet = [];
                                        positionMap[y] = xSet;
                                    }
                                    _ = xSet.Add(n);
                                }
                            }
                        }
                        else
                        {
                            // --> außen
                            for (int n = x; n < x + borderWidthRight; n++)
                            {
                                // Columns at or beyond TargetWidth are dropped in the same way on
                                // the right.
                                if (n < this.dataReferences.TargetWidth)
                                {
                                    if (!positionMap.TryGetValue(y, out HashSet<int>? xSet))
                                    {
                                        xSet = [];
                                        positionMap[y] = xSet;
                                    }
                                    _ = xSet.Add(n);
                                }
                            }
                        }
                    }
                }

                // ... gefolgt von der horizontalen Höhe mit den Oberseiten
                if (fillOptions.BorderHeightBottom > 0 || fillOptions.BorderHeightTop > 0)
                {
                    // Top and bottom borders are placed per inside cell rather than per run. A
                    // cell is an edge when its neighbour in that direction is outside the valid
                    // row range or not inside. The border then extends from it in the same column.
                    if (line.isInside)
                    {
                        if (fillOptions.BorderHeightBottom > 0)
                        {
                            // The range test comes first so the matrix is never read above
                            // FirstValidRow. Bottom means lower row indices: an edge cell at row
                            // 30 with BorderHeightBottom 2 marks rows 29 and 28 of its column;
                            // negative rows are dropped.
                            if (y - 1 < this.rasterFormShapeElementInfo.FirstValidRow || !this.rasterFormShapeElementInfo.Matrix[y - 1, x].isInside)
                            {
                                for (int n = y - 1; n >= y - fillOptions.BorderHeightBottom; n--)
                                {
                                    if (n >= 0)
                                    {
                                        if (!positionMap.TryGetValue(n, out HashSet<int>? xSet))
                                        {
                                            xSet = [];
                                            positionMap[n] = xSet;
                                        }
                                        _ = xSet.Add(x);
                                    }
                                }
                            }
                        }

                        if (fillOptions.BorderHeightTop > 0)
                        {
                            // Top means higher row indices: with BorderHeightTop 2 an edge cell at
                            // row 30 marks rows 31 and 32, limited to rows below TargetHeight.
                            // Marked rows may lie outside the valid row range of the matrix.
                            if (y + 1 > this.rasterFormShapeElementInfo.LastValidRow || !this.rasterFormShapeElementInfo.Matrix[y + 1, x].isInside)
                            {
                                for (int n = y + 1; n <= y + fillOptions.BorderHeightTop; n++)
                                {
                                    if (n < this.dataReferences.TargetHeight)
                                    {
                                        if (!positionMap.TryGetValue(n, out HashSet<int>? xSet))
                                        {
                                            xSet = [];
                                            positionMap[n] = xSet;
                                        }
                                        _ = xSet.Add(x);
                                    }
                                }
                            }
                        }
                    }
                }
            } // end iterate over one row
        }// iterate over all rows

        // anschließend wird das Formularfeld entsprechend eingefärbt
        foreach (KeyValuePair<int, HashSet<int>> p1 in positionMap)
        {
            // The row's arrays are fetched once per marked row and captured, together with zIndex,
            // fillColorKey, fillModule and fillNeedleAction, by the local functions below, which
            // write into them.
            int[] needleColorZIndex = form.ColorZIndex(p1.Key);
            Key16[] needleColorFront = form.ColorIndexFront(p1.Key);
            Key16[] needleColorRear = form.ColorIndexRear(p1.Key);

            int[] needleActionZIndex = form.NeedleActionZIndex(p1.Key);
            NeedleActionId[] needleActionFront = form.NeedleActionFront(p1.Key);
            NeedleActionId[] needleActionRear = form.NeedleActionRear(p1.Key);
            SystemModificationKind[] systemModificationFront = form.SystemModificationFront(p1.Key);
            SystemModificationKind[] systemModificationRear = form.SystemModificationRear(p1.Key);
            SymbolId[] needleSymbolId = form.NeedleSymbolId(p1.Key);
            KeKey16[] needleKeKey = form.NeedleKeKey(p1.Key);
            ushort[] needleOffsetX = form.NeedleKeOffsetX(p1.Key);
            ushort[] needleOffsetY = form.NeedleKeOffsetY(p1.Key);
            JKey16[] jacquard = form.JacquardKey(p1.Key);
            Key16[] needleFadeOutRaster = form.RasterFadeoutKey(p1.Key);

            // The row's Kw layer is only used by SetNeedleAction in Kw mode.
            KwLayer layerOfRow = form.GetRowKwLayer(p1.Key);

            void SetColor(int colIndex)
            {
                // Color has its own z-index array, separate from the needle-action one, so an
                // element can win a cell's color while losing its needle action or the other way
                // round. Front and rear colors are always set together.
                if (zIndex >= needleColorZIndex[colIndex])
                {
                    needleColorFront[colIndex] = needleColorRear[colIndex] = fillColorKey;
                    needleColorZIndex[colIndex] = zIndex;
                }
            }

            void SetNeedleAction(int colIndex)
            {
                if (zIndex >= needleActionZIndex[colIndex])
                {
                    if (!this.dataReferences.IsKW)
                    {
                        // In 1x1 technic only even grid columns take the needle action; odd
                        // columns become Not, matching the doubled border width.
                        if (!this.dataReferences.Is1x1Technic || (colIndex % 2) == 0)
                        {
                            needleActionFront[colIndex] = fillNeedleAction!.Front;
                            needleActionRear[colIndex] = fillNeedleAction.Rear;
                        }
                        else
                        {
                            needleActionFront[colIndex] = needleActionRear[colIndex] = NeedleActionId.Not;
                        }
                        // Outside Kw mode the jacquard entry is set to
                        // SpecialDontInsertFadeOutJacquardKey; the Kw branch does not touch
                        // jacquard.
                        jacquard[colIndex] = JKey16.SpecialDontInsertFadeOutJacquardKey;
                    }
                    else
                    {
                        // The row's Kw layer and the raster form mode are compared by their names.
                        // Rows of another layer get no needle action, but the symbol, key,
                        // modification, fade-out, offset and z-index resets after this block still
                        // apply to them.
                        if (layerOfRow.ToString() == this.dataReferences.RasterFormMode.ToString())
                        {
                            // In the upper layer the chosen action is written with front and rear
                            // swapped; columns not in the upper layer get Not on the front
                            // (the rear action is another version's).
                            if (layerOfRow is KwLayer.L1)
                            {
                                KwLayer layerOfColumn = form.GetColumnKwLayer(colIndex);
                                if (layerOfColumn is not KwLayer.L1)
                                {
                                    needleActionFront[colIndex] = NeedleActionId.Not;
                                    // other version: needleActionRear[colIndex] = NeedleActionId.NopLeftRear;
                                }
                                else
                                {
                                    needleActionFront[colIndex] = fillNeedleAction!.Rear;
                                    needleActionRear[colIndex] = fillNeedleAction.Front;
                                }
                            }
                            else
                            {
                                // In the lower layer the action is written unchanged; columns not
                                // in the lower layer get Not on the rear (the front action is another version's).
                                if (form.GetColumnKwLayer(colIndex) != KwLayer.L0)
                                {
                                    // other version: needleActionFront[colIndex] = NeedleActionId.NopLeftFront;
                                    needleActionRear[colIndex] = NeedleActionId.Not;
                                }
                                else
                                {
                                    needleActionFront[colIndex] = fillNeedleAction!.Front;
                                    needleActionRear[colIndex] = fillNeedleAction.Rear;
                                }
                            }
                        }
                        // ansonsten kommt hier nichts weiter zur Ausführung, da die komplette Zeile außerhalb der Maschine liegt
                    }

                    // Whatever was written above, the cell loses any symbol, knitting element key,
                    // system modifications and fade-out raster key, and it takes over the
                    // needle-action z-index.
                    needleSymbolId[colIndex] = SymbolId.None;
                    needleKeKey[colIndex] = KeKey16.Empty;
                    systemModificationFront[colIndex] = SystemModificationKind.None;
                    systemModificationRear[colIndex] = SystemModificationKind.None;
                    needleFadeOutRaster[colIndex] = Key16.Empty;
                    // wichtig, ein EM-Feld kann auch aus einer Rasterform kommen
                    needleOffsetX[colIndex] = needleOffsetY[colIndex] = ushort.MaxValue;
                    needleActionZIndex[colIndex] = zIndex;
                }
            }

            void SetKnittingElement(int colIndex)
            {
                // Knitting elements use the needle-action z-index just like SetNeedleAction. The
                // cell's needle actions become Not, and it references the module by its key.
                if (zIndex >= needleActionZIndex[colIndex])
                {
                    needleActionFront[colIndex] = needleActionRear[colIndex] = NeedleActionId.Not;
                    needleKeKey[colIndex] = fillModule!.Key;
                    needleActionZIndex[colIndex] = zIndex;
                    needleFadeOutRaster[colIndex] = Key16.Empty;

                    systemModificationFront[colIndex] = SystemModificationKind.None;
                    systemModificationRear[colIndex] = SystemModificationKind.None;
                    jacquard[colIndex] = JKey16.SpecialDontInsertFadeOutJacquardKey;

                    SymbolId[] emilSymbols;
                    // Only the first design row of the module is read; entries 0 and 1 of that
                    // row's symbol buffer are the candidates for the cell's symbol.
                    fillModule!.StateData.Rows[0].GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                        .TryGetInternalBuffer(out emilSymbols);
                    if (!this.dataReferences.IsKW)
                    {
                        // Outside Kw mode, every column without 1x1 technic and even columns with
                        // it take entry 0 with offsets 1,1; odd 1x1 columns take entry 1 with X
                        // offset 2 and Y offset 1, so columns 6 and 7 show both entries of a
                        // two-needle module.
                        if (!this.dataReferences.Is1x1Technic || (colIndex % 2) == 0)
                        {
                            needleSymbolId[colIndex] = emilSymbols[0];
                            needleOffsetX[colIndex] = needleOffsetY[colIndex] = 1;
                        }
                        else
                        {
                            needleSymbolId[colIndex] = emilSymbols[1];
                            needleOffsetX[colIndex] = 2;
                            needleOffsetY[colIndex] = 1;
                        }
                    }
                    else
                    {
                        // In Kw mode the choice follows the module's knitting layer from its first
                        // control column. On a form column of layer L0, an L0 module gives entry 0
                        // and any other gives entry 1. On any other column, an L1 module gives
                        // entry 0 and any other gives entry 1.
                        IControlDataColumnKwLayer whereData = fillModule.StateData.Columns[0].GetOrDefault<IControlDataColumnKwLayer>(ControlDataKind.KwLayer);
                        if (form.GetColumnKwLayer(colIndex) == KwLayer.L0)
                        {
                            if (whereData.KnittingLayer == KwLayer.L0)
                            {
                                needleSymbolId[colIndex] = emilSymbols[0];
                                needleOffsetX[colIndex] = needleOffsetY[colIndex] = 1;
                            }
                            else
                            {
                                needleSymbolId[colIndex] = emilSymbols[1];
                                needleOffsetX[colIndex] = 2;
                                needleOffsetY[colIndex] = 1;
                            }
                        }
                        else if (whereData.KnittingLayer == KwLayer.L1)
                        {
                            needleSymbolId[colIndex] = emilSymbols[0];
                            needleOffsetX[colIndex] = needleOffsetY[colIndex] = 1;
                        }
                        else
                        {
                            needleSymbolId[colIndex] = emilSymbols[1];
                            needleOffsetX[colIndex] = 2;
                            needleOffsetY[colIndex] = 1;
                        }
                    }
                }
            }

            // Cells whose front needle action is OutsideForm, such as those filled by a neck,
            // receive neither color nor border element.
            foreach (int c in p1.Value)
            {
                // wir nehmen nur die Positionen auf denen nichts gestickt wird
                if (needleActionFront[c] != NeedleActionId.OutsideForm)
                {

                    if (fillColorKey.Key != 0)
                    {
                        SetColor(c);
                    }

                    // Exactly one of fillNeedleAction and fillModule is set whenever
                    // drawBorderElement is true, so the null test picks the resolved kind.
                    if (drawBorderElement)
                    {
                        if (fillNeedleAction != null)
                        {
                            SetNeedleAction(c);
                        }
                        else
                        {
                            SetKnittingElement(c);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Writes one rasterized shape element into the current form: line keys, the type-specific
    /// fill, the borders and, in raster form mode, the border colors.
    /// </summary>
    internal void WriteBorderLines()
    {
        // A FirstValidRow of -1 means the raster matrix holds no cell for this element, so neither
        // lines nor fills are written.
        bool hasEntriesInMatrix = this.rasterFormShapeElementInfo.FirstValidRow != -1;
        if (!hasEntriesInMatrix)
        {
            return;
        }

        // Border line keys are copied before any fill, so they reach the form for every type,
        // including Base, which gets no outside border.
        this.TransferBorderLinesToForm();

        IShapeElementFillOptionsRef fillBorderOptions = this.shapeElement.FillOptionsRef;

        // Base fills the whole form and gets no border; Inside draws its inner border before the
        // outer one; the other listed types fill and then draw the outer border. Any other type
        // throws NotSupportedException after the line keys were already transferred.
        switch (this.shapeElement.ShapeElementType)
        {
            case ShapeElementType.Base:
                this.FillBaseShapeElementWithInsideForm();
                break;
            case ShapeElementType.Gore:
                this.FillGoreElement();
                this.DrawBorderOutside(fillBorderOptions);
                break;
            case ShapeElementType.Dart:
                this.FillDartElement();
                this.DrawBorderOutside(fillBorderOptions);
                break;
            case ShapeElementType.Neck:
                this.FillNeckElement();
                this.DrawBorderOutside(fillBorderOptions);
                break;
            case ShapeElementType.ImitatedNeck:
                this.FillImitatedNeckElement();
                this.DrawBorderOutside(fillBorderOptions);
                break;
            case ShapeElementType.Hole:
                this.FillHoleElement();
                this.DrawBorderOutside(fillBorderOptions);
                break;
            case ShapeElementType.Inside:
                this.FillInsideElement();
                this.DrawBorderInside(fillBorderOptions);
                this.DrawBorderOutside(fillBorderOptions);
                break;
            default:
                throw new NotSupportedException();
        }

        // Border colors are drawn only when the form is being created for a raster form.
        if (this.dataReferences.CurrentWorkingMode == FormCreationWorkingMode.ForRasterForm)
        {
            this.DrawFormBorderColors();
        }
    }

    /// <summary>
    /// Copies the four line keys of each valid matrix cell into the form's shape line arrays. A key
    /// of 0 is skipped, so this never clears a line key that an earlier element wrote at the same
    /// cell.
    /// </summary>
    private void TransferBorderLinesToForm()
    {
        Form form = this.dataReferences.CurrentForm;
        for (int y = this.rasterFormShapeElementInfo.FirstValidRow; y <= this.rasterFormShapeElementInfo.LastValidRow; y++)
        {
            Key16[] linesLeft = form.ShapeLineKeyLeft(y);
            Key16[] linesRight = form.ShapeLineKeyRight(y);
            Key16[] linesTop = form.ShapeLineKeyTop(y);
            Key16[] linesBottom = form.ShapeLineKeyBottom(y);
            for (int x = this.rasterFormShapeElementInfo.FirstValidColumn; x <= this.rasterFormShapeElementInfo.LastValidColumn; x++)
            {
                LineMatrix line = this.rasterFormShapeElementInfo.Matrix[y, x];
                if (line.leftKey != 0)
                {
                    linesLeft[x].Key = line.leftKey;
                }
                if (line.rightKey != 0)
                {
                    linesRight[x].Key = line.rightKey;
                }
                if (line.topKey != 0)
                {
                    linesTop[x].Key = line.topKey;
                }
                if (line.bottomKey != 0)
                {
                    linesBottom[x].Key = line.bottomKey;
                }
            }
        }
    }

    /// <summary>
    /// Covers every cell of the form, not only the valid range, so the matrix must span the form's
    /// full height and width. Inside cells get Stitch on both beds; outside cells get
    /// ZINDEX_OUTSIDE in both z-index arrays, which later z-index checks compare against. No
    /// z-index comparison is made here.
    /// </summary>
    private void FillBaseShapeElementWithInsideForm()
    {
        Form form = this.dataReferences.CurrentForm;
        for (int y = 0; y < form.Height; y++)
        {
            int[] needleActionZIndex = form.NeedleActionZIndex(y);
            int[] needleColorZIndex = form.ColorZIndex(y);
            NeedleActionId[] needleActionFront = form.NeedleActionFront(y);
            NeedleActionId[] needleActionRear = form.NeedleActionRear(y);
            for (int x = 0; x < form.Width; x++)
            {
                if (this.rasterFormShapeElementInfo.Matrix[y, x].isInside)
                {
                    needleActionFront[x] = needleActionRear[x] = NeedleActionId.Stitch;
                }
                else
                {
                    needleActionZIndex[x] = needleColorZIndex[x] = ZINDEX_OUTSIDE;
                }
            }
        }
    }

    /// <summary>
    /// Gore cells lose system modifications, symbol and fade-out key, and their color becomes
    /// ReservedForDelete. The needle action and the color are gated separately by their own z-index
    /// arrays, so either can stay with a higher element.
    /// </summary>
    private void FillGoreElement()
    {
        Form form = this.dataReferences.CurrentForm;
        int zIndex = this.shapeElement.ZIndex;
        for (int y = this.rasterFormShapeElementInfo.FirstValidRow; y <= this.rasterFormShapeElementInfo.LastValidRow; y++)
        {
            NeedleActionId[] needleActionFront = form.NeedleActionFront(y);
            NeedleActionId[] needleActionRear = form.NeedleActionRear(y);
            SystemModificationKind[] systemModificationFront = form.SystemModificationFront(y);
            SystemModificationKind[] systemModificationRear = form.SystemModificationRear(y);
            SymbolId[] needleSymbolId = form.NeedleSymbolId(y);
            int[] needleActionZIndex = form.NeedleActionZIndex(y);
            FormFlags[] shapeFlags = form.ShapeFlags(y);
            Key16[] needleFadeOutRaster = form.RasterFadeoutKey(y);
            Key16[] needleColorFront = form.ColorIndexFront(y);
            Key16[] needleColorRear = form.ColorIndexRear(y);
            int[] needleColorZIndex = form.ColorZIndex(y);
            for (int x = this.rasterFormShapeElementInfo.FirstValidColumn; x <= this.rasterFormShapeElementInfo.LastValidColumn; x++)
            {
                // Gore cells are turned into Not and marked as gore in the shape flags;
                // neck (OutsideForm) cells are skipped.
                if (needleActionFront[x] != NeedleActionId.OutsideForm
                    && this.rasterFormShapeElementInfo.Matrix[y, x].isInside)
                {
                    if (zIndex >= needleActionZIndex[x])
                    {
                        needleActionFront[x] = NeedleActionId.Not;
                        needleActionRear[x] = NeedleActionId.Not;
                        systemModificationFront[x] = systemModificationRear[x] = SystemModificationKind.None;
                        needleSymbolId[x] = SymbolId.None;
                        FormFlagsEncoder.AddGore(ref shapeFlags[x]);
                        needleFadeOutRaster[x] = Key16.Empty;
                        needleActionZIndex[x] = zIndex;
                    }
                    if (zIndex >= needleColorZIndex[x])
                    {
                        needleColorFront[x] = needleColorRear[x] = ColorKeys.ReservedForDelete;
                        needleColorZIndex[x] = zIndex;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills like the gore, except that cells get a right or left docking flag instead of the gore
    /// flag and the jacquard key is set to SpecialDontInsertFadeOutJacquardKey; the chosen
    /// direction is also stored in IsDirectionToRightAtDart.
    /// </summary>
    private void FillDartElement()
    {
        Form form = this.dataReferences.CurrentForm;
        int zIndex = this.shapeElement.ZIndex;

        // nach rechts läuft die Abnähung, wenn die erste Linie auf der Mitte liegt, und das X der zweiten Seite negativ ist, oder wenn die erste Linie links von der Mitte liegt.
        int middleX = this.dataReferences.BaseMiddleX;
        bool isDirectionToRight;
        // The direction comes from the left half's first line when there is a left half, otherwise
        // from the right half's, which must then exist. Example with middleX 50: a first line
        // starting at X 40 runs right, one at X 60 runs left, and one starting at 50 runs right
        // only when FirstXStepping is negative.
        if (this.HasLeftHalf)
        {
            if (this.shapeLinesLeft!.FirstLine!.StartPosition.X == middleX)
            {
                isDirectionToRight = this.shapeLinesLeft!.FirstXStepping < 0;
            }
            else
            {
                isDirectionToRight = this.shapeLinesLeft!.FirstLine!.StartPosition.X < middleX;
            }
        }
        else
        {
            if (this.shapeLinesRight!.FirstLine!.StartPosition.X == middleX)
            {
                isDirectionToRight = this.shapeLinesRight!.FirstXStepping < 0;
            }
            else
            {
                isDirectionToRight = this.shapeLinesRight!.FirstLine!.StartPosition.X < middleX;
            }
        }

        this.IsDirectionToRightAtDart = isDirectionToRight;

        for (int y = this.rasterFormShapeElementInfo.FirstValidRow; y <= this.rasterFormShapeElementInfo.LastValidRow; y++)
        {
            NeedleActionId[] needleActionFront = form.NeedleActionFront(y);
            NeedleActionId[] needleActionRear = form.NeedleActionRear(y);
            SystemModificationKind[] systemModificationFront = form.SystemModificationFront(y);
            SystemModificationKind[] systemModificationRear = form.SystemModificationRear(y);
            SymbolId[] needleSymbolId = form.NeedleSymbolId(y);
            int[] needleActionZIndex = form.NeedleActionZIndex(y);
            FormFlags[] shapeFlags = form.ShapeFlags(y);
            Key16[] needleFadeOutRaster = form.RasterFadeoutKey(y);
            Key16[] needleColorFront = form.ColorIndexFront(y);
            Key16[] needleColorRear = form.ColorIndexRear(y);
            int[] needleColorZIndex = form.ColorZIndex(y);
            JKey16[] jacquard = form.JacquardKey(y);
            for (int x = this.rasterFormShapeElementInfo.FirstValidColumn; x <= this.rasterFormShapeElementInfo.LastValidColumn; x++)
            {
                if (needleActionFront[x] != NeedleActionId.OutsideForm
                    && this.rasterFormShapeElementInfo.Matrix[y, x].isInside)
                {
                    if (zIndex >= needleActionZIndex[x])
                    {
                        needleActionFront[x] = NeedleActionId.Not;
                        needleActionRear[x] = NeedleActionId.Not;
                        systemModificationFront[x] = systemModificationRear[x] = SystemModificationKind.None;
                        needleSymbolId[x] = SymbolId.None;
                        if (isDirectionToRight)
                        {
                            FormFlagsEncoder.AddDockingRight(ref shapeFlags[x]);
                        }
                        else
                        {
                            FormFlagsEncoder.AddDockingLeft(ref shapeFlags[x]);
                        }
                        needleFadeOutRaster[x] = Key16.Empty;
                        needleActionZIndex[x] = zIndex;
                        jacquard[x] = JKey16.SpecialDontInsertFadeOutJacquardKey;
                    }
                    if (zIndex >= needleColorZIndex[x])
                    {
                        needleColorFront[x] = needleColorRear[x] = ColorKeys.ReservedForDelete;
                        needleColorZIndex[x] = zIndex;
                    }
                }
            }
        }
    }

    private void FillNeckElement()
    {
        // A neck is filled with OutsideForm on both beds, which the gore, dart and outside border
        // loops skip.
        FormNeedleAction formNeedleAction = new(Guid.Empty, NeedleActionId.OutsideForm, NeedleActionId.OutsideForm);
        // The neck goes through the shared FillElementWithNeedleAction path with an empty Guid and
        // an empty color key.
        this.FillElementWithNeedleAction(formNeedleAction, Key16.Empty);
    }
}
