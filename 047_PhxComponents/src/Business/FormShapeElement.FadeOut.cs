/*
 * Fills the columns of one form row that a fade-out border covers, taking the content from a
 * knitting element module, from a pattern element or from a single needle action. Each method
 * reads the per-row arrays that dataReferences.CurrentForm returns for rowIndex and writes into
 * them column by column. The columns run from a low column to a high column, which come from the
 * border's start and end columns, its direction, the 1x1 technic doubling and the target width. A
 * column is written only where its jacquard key is 0 or the special fade-out jacquard key. Each
 * part (needle action, colour, stitch length) is written only where its own layer value is not
 * above the fade-out layer, and it then takes that layer. The two repeat-based methods pick one
 * source row from the border's RowCounter and walk the source needles cyclically, forward from the
 * low column or backward from the high column.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Translation;
using System;
using System.Linq;

namespace Phx.Components.Business;

internal partial class FormShapeElement
{
    /// <summary>
    /// Draws one row of a knitting element module into the fade-out span. A module that has
    /// connections is not drawn. It only adds an error message. Otherwise the module's id, needle
    /// index and row number are written as the ke reference for each written column.
    /// </summary>
    private void DrawFadeOutKnittingElement(int rowIndex, FadeOutBorder fadeOutBorder)
    {
        IRegionizedModuleData element = fadeOutBorder.Module;
        // With connections, nothing is written to the form for this row. The caller only finds the
        // message in dataReferences.ErrorMessages.
        if (element.MetaData.HasConnections)
        {
            // The message is anchored at the border's start column in this row. It uses the
            // position ids of the current target pattern element, whichever way the fade runs.
            Position<uint> positionIdsAtIndex = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(fadeOutBorder.StartFadeOutColumn, rowIndex);
            string textByGIDStandard = TranslationManager.GetTextByGIDStandard(element.MetaData.Name);
            dataReferences.ErrorMessages.Add(new Messages.RAZ_FadeOutWithConnectionKeMessage(textByGIDStandard, positionIdsAtIndex));
        }
        else
        {
            // The design rows are copied to an array once, so the row can be picked by index
            // below.
            IRowData[] designRows = element.StateData.DesignRows.ToArray();
            Form currentForm = dataReferences.CurrentForm;
            // Every array below belongs to the same form row (rowIndex) and is indexed by target
            // column. The module buffers further down are indexed by needle index instead.
            NeedleActionId[] needleActionFront = currentForm.NeedleActionFront(rowIndex);
            NeedleActionId[] needleActionRear = currentForm.NeedleActionRear(rowIndex);
            SystemModificationKind[] systemModificationFront = currentForm.SystemModificationFront(rowIndex);
            SystemModificationKind[] systemModificationRear = currentForm.SystemModificationRear(rowIndex);
            SymbolId[] symbolIds = currentForm.NeedleSymbolId(rowIndex);
            Key16[] colorIndexFront = currentForm.ColorIndexFront(rowIndex);
            Key16[] colorIndexRear = currentForm.ColorIndexRear(rowIndex);
            int[] colorZIndex = currentForm.ColorZIndex(rowIndex);
            KeKey16[] keKeys = currentForm.NeedleKeKey(rowIndex);
            ushort[] keOffsetX = currentForm.NeedleKeOffsetX(rowIndex);
            ushort[] keOffsetY = currentForm.NeedleKeOffsetY(rowIndex);
            int[] needleActionZIndex = currentForm.NeedleActionZIndex(rowIndex);
            Key16[] fadeOutKeys = currentForm.RasterFadeoutKey(rowIndex);
            Key16[] stitchLengthIndexFront = currentForm.StitchLengthIndexFront(rowIndex);
            Key16[] stitchLengthIndexRear = currentForm.StitchLengthIndexRear(rowIndex);
            int[] stitchLengthFrontZIndex = currentForm.StitchLengthFrontZIndex(rowIndex);
            int[] stitchLengthRearZIndex = currentForm.StitchLengthRearZIndex(rowIndex);
            JKey16[] jacquardKeys = currentForm.JacquardKey(rowIndex);
            // RowCounter is mapped cyclically onto the rows, with a counter of 1 picking row 0.
            // With 4 rows: counter 1 gives 0, counter 3 gives 2, counter 4 gives 0 - 1 = -1, which
            // becomes row 3, and counter 5 gives row 0 again. An empty row set makes the modulo
            // throw DivideByZeroException.
            int designRowIndex = fadeOutBorder.RowCounter % designRows.Length - 1;
            if (designRowIndex < 0)
            {
                designRowIndex = designRows.Length - 1;
            }
            IRowData patternRow = designRows[designRowIndex];
            // Each buffer holds one entry per module needle. The return values of
            // TryGetInternalBuffer are not checked, so every buffer is assumed present.
            patternRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.TryGetInternalBuffer(out SymbolId[] rowSymbolIds);
            patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)!.TryGetInternalBuffer(out NeedleActionId[] rowNeedleActionFront);
            patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)!.TryGetInternalBuffer(out NeedleActionId[] rowNeedleActionRear);
            patternRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)!.TryGetInternalBuffer(out SystemModificationKind[] rowSystemModificationFront);
            patternRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)!.TryGetInternalBuffer(out SystemModificationKind[] rowSystemModificationRear);
            patternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)!.TryGetInternalBuffer(out Key16[] rowColorIndexFront);
            patternRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)!.TryGetInternalBuffer(out Key16[] rowColorIndexRear);
            patternRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)!.TryGetInternalBuffer(out Key16[] rowStitchLengthIndexFront);
            patternRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)!.TryGetInternalBuffer(out Key16[] rowStitchLengthIndexRear);
            // VisualRowNumber counts from 1, so a row with number 1 is written as Y offset 0 in
            // keOffsetY.
            ushort virtualKnitOffset = (ushort)(patternRow.VisualRowNumber - 1);
            KeKey16 key = element.Key;
            // The module width sets the cycle length of the needle index in both loops.
            int nrOfNeedles = element.StateData.NrOfNeedles;
            // A fade-out layer of 0 means none is set. The shape's own layer is used instead, but
            // never below 1. For example, ZIndexFadeOut 0 and ZIndex 0 give 1, and ZIndexFadeOut 0
            // and ZIndex 5 give 5.
            int fadeOutZIndex = shapeElement.ZIndexFadeOut;
            if (fadeOutZIndex == 0)
            {
                fadeOutZIndex = Math.Max(1, shapeElement.ZIndex);
            }
            // lowColumn is always the lower column and highColumn the higher one, whichever way the fade
            // runs.
            int lowColumn = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.StartFadeOutColumn : fadeOutBorder.EndFadeoutColumn);
            int highColumn = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.EndFadeoutColumn : fadeOutBorder.StartFadeOutColumn);
            // In 1x1 technic the span is twice as wide, and it grows away from the start column.
            // For example, Right from 10 to 13 gives a width of 4, doubled to 8, so highColumn
            // becomes 17. Left from 13 to 10 keeps high at 13 and gives lowColumn 13 - 8 + 1 = 6.
            if (dataReferences.Is1x1Technic)
            {
                if (fadeOutBorder.DirectionTo == DirectionType.Right)
                {
                    ushort doubledWidth = (ushort)((highColumn - lowColumn + 1) * 2);
                    highColumn = (ushort)(lowColumn + doubledWidth - 1);
                }
                else
                {
                    ushort doubledWidth = (ushort)((highColumn - lowColumn + 1) * 2);
                    lowColumn = highColumn - doubledWidth + 1;
                }
            }
            // Clamping keeps both ends inside the target row, so a doubled span that ran to -3
            // starts at 0. If the span lies fully outside the row, low ends above high and the
            // loop below does not run.
            lowColumn = Math.Max(0, lowColumn);
            highColumn = Math.Min(dataReferences.TargetWidth - 1, highColumn);
            // Fading right lays the module from its first needle at lowColumn. Fading left lays it
            // from its last needle at highColumn.
            if (fadeOutBorder.DirectionTo == DirectionType.Right)
            {
                int column = lowColumn;
                int needleIndex = 0;
                while (column <= highColumn)
                {
                    // Jacquard areas are skipped. The one
                    // exception is the special jacquard key that still allows fade-out. The module
                    // index still moves on for skipped columns, so the repeat stays aligned to the
                    // column position.
                    if (true /* other version: needleActionFront[column] != NeedleActionId.KnitCenterFront */ && (jacquardKeys[column].Key == 0 || jacquardKeys[column].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key))
                    {
                        // The wrap runs only for columns that pass the jacquard test, but
                        // needleIndex grows on every column. With 3 needles, columns 10 to 16 and
                        // column 12 in jacquard, the indices used are 0, 1, (2 skipped), 0, 1, 2,
                        // 0.
                        if (needleIndex >= nrOfNeedles)
                        {
                            needleIndex = 0;
                        }
                        // A needle that carries a symbol is always written as Undefined (the knitting element fills it in, as module rows drawn into a form) on both
                        // beds, together with the symbol; the needle actions in the module buffers
                        // are not used then.
                        if ((ushort)rowSymbolIds[needleIndex] != 0)
                        {
                            // A column already owned by a higher needle action layer keeps its
                            // data. The colour and stitch length parts below are still checked
                            // against their own layers.
                            if (needleActionZIndex[column] <= fadeOutZIndex)
                            {
                                symbolIds[column] = rowSymbolIds[needleIndex];
                                needleActionFront[column] = NeedleActionId.Undefined;
                                needleActionRear[column] = NeedleActionId.Undefined;
                                systemModificationFront[column] = rowSystemModificationFront[needleIndex];
                                systemModificationRear[column] = rowSystemModificationRear[needleIndex];
                                // Raising the layer to the fade-out value means later drawing with
                                // a lower layer cannot overwrite this column.
                                needleActionZIndex[column] = fadeOutZIndex;
                                keKeys[column] = key;
                                // The X offset is the needle index inside the module, and the Y
                                // offset is the module row, so the column refers back to one exact
                                // module cell.
                                keOffsetX[column] = (ushort)needleIndex;
                                keOffsetY[column] = virtualKnitOffset;
                                fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                            }
                        }
                        else if (needleActionZIndex[column] <= fadeOutZIndex && rowNeedleActionFront[needleIndex] != NeedleActionId.Tuck)
                        {
                            // This branch handles needles without a symbol. Their needle actions
                            // are copied from the module, except where the front action is Tuck;
                            // such a column keeps its needle action data and ke reference. Its
                            // colour and stitch length can still be written below.
                            symbolIds[column] = rowSymbolIds[needleIndex];
                            needleActionFront[column] = rowNeedleActionFront[needleIndex];
                            needleActionRear[column] = rowNeedleActionRear[needleIndex];
                            systemModificationFront[column] = rowSystemModificationFront[needleIndex];
                            systemModificationRear[column] = rowSystemModificationRear[needleIndex];
                            needleActionZIndex[column] = fadeOutZIndex;
                            keKeys[column] = key;
                            keOffsetX[column] = (ushort)needleIndex;
                            keOffsetY[column] = virtualKnitOffset;
                            fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        // Without a colour layer array, colours are left alone. A colour key of 0
                        // in the module keeps the form's colour, yet the colour layer is raised
                        // either way, which locks out lower layers.
                        if (colorZIndex != null && colorZIndex[column] <= fadeOutZIndex)
                        {
                            if (rowColorIndexFront[needleIndex].Key != 0)
                            {
                                colorIndexFront[column] = rowColorIndexFront[needleIndex];
                            }
                            if (rowColorIndexRear[needleIndex].Key != 0)
                            {
                                colorIndexRear[column] = rowColorIndexRear[needleIndex];
                            }
                            colorZIndex[column] = fadeOutZIndex;
                        }
                        // Stitch lengths are written only for a non-zero module key, and only then
                        // is that layer raised. Front and rear each check their own layer.
                        if (stitchLengthFrontZIndex != null && stitchLengthFrontZIndex[column] <= fadeOutZIndex && rowStitchLengthIndexFront[needleIndex].Key != 0)
                        {
                            stitchLengthIndexFront[column] = rowStitchLengthIndexFront[needleIndex];
                            stitchLengthFrontZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthRearZIndex != null && stitchLengthRearZIndex[column] <= fadeOutZIndex && rowStitchLengthIndexRear[needleIndex].Key != 0)
                        {
                            stitchLengthIndexRear[column] = rowStitchLengthIndexRear[needleIndex];
                            stitchLengthRearZIndex[column] = fadeOutZIndex;
                        }
                    }
                    // Both counters advance together on every column, including skipped jacquard
                    // columns.
                    column++;
                    needleIndex++;
                }
            }
            else
            {
                // Mirror of the right-hand walk. The module's last needle goes to highColumn and
                // the index runs down, wrapping from -1 back to nrOfNeedles - 1.
                int column = highColumn;
                int needleIndex = nrOfNeedles - 1;
                while (column >= lowColumn)
                {
                    // The same jacquard test as in the right-hand walk decides whether the column
                    // is touched.
                    if (true /* other version: needleActionFront[column] != NeedleActionId.KnitCenterFront */ && (jacquardKeys[column].Key == 0 || jacquardKeys[column].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key))
                    {
                        if (needleIndex < 0)
                        {
                            needleIndex = nrOfNeedles - 1;
                        }
                        // The symbol, Tuck, colour and stitch length rules below match the
                        // right-hand walk. Only the direction of both counters differs.
                        if ((ushort)rowSymbolIds[needleIndex] != 0)
                        {
                            if (needleActionZIndex[column] <= fadeOutZIndex)
                            {
                                symbolIds[column] = rowSymbolIds[needleIndex];
                                needleActionFront[column] = NeedleActionId.Undefined;
                                needleActionRear[column] = NeedleActionId.Undefined;
                                systemModificationFront[column] = rowSystemModificationFront[needleIndex];
                                systemModificationRear[column] = rowSystemModificationRear[needleIndex];
                                needleActionZIndex[column] = fadeOutZIndex;
                                keKeys[column] = key;
                                // keOffsetX records the actual needle index used, so a backward
                                // walk stores indices counting down, such as 2, 1, 0, 2.
                                keOffsetX[column] = (ushort)needleIndex;
                                keOffsetY[column] = virtualKnitOffset;
                                fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                            }
                        }
                        else if (needleActionZIndex[column] <= fadeOutZIndex && rowNeedleActionFront[needleIndex] != NeedleActionId.Tuck)
                        {
                            symbolIds[column] = rowSymbolIds[needleIndex];
                            needleActionFront[column] = rowNeedleActionFront[needleIndex];
                            needleActionRear[column] = rowNeedleActionRear[needleIndex];
                            systemModificationFront[column] = rowSystemModificationFront[needleIndex];
                            systemModificationRear[column] = rowSystemModificationRear[needleIndex];
                            needleActionZIndex[column] = fadeOutZIndex;
                            keKeys[column] = key;
                            keOffsetX[column] = (ushort)needleIndex;
                            keOffsetY[column] = virtualKnitOffset;
                            fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (colorZIndex != null && colorZIndex[column] <= fadeOutZIndex)
                        {
                            if (rowColorIndexFront[needleIndex].Key != 0)
                            {
                                colorIndexFront[column] = rowColorIndexFront[needleIndex];
                            }
                            if (rowColorIndexRear[needleIndex].Key != 0)
                            {
                                colorIndexRear[column] = rowColorIndexRear[needleIndex];
                            }
                            colorZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthFrontZIndex != null && stitchLengthFrontZIndex[column] <= fadeOutZIndex && rowStitchLengthIndexFront[needleIndex].Key != 0)
                        {
                            stitchLengthIndexFront[column] = rowStitchLengthIndexFront[needleIndex];
                            stitchLengthFrontZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthRearZIndex != null && stitchLengthRearZIndex[column] <= fadeOutZIndex && rowStitchLengthIndexRear[needleIndex].Key != 0)
                        {
                            stitchLengthIndexRear[column] = rowStitchLengthIndexRear[needleIndex];
                            stitchLengthRearZIndex[column] = fadeOutZIndex;
                        }
                    }
                    // Both counters move down on every column, including skipped ones.
                    column--;
                    needleIndex--;
                }
            }
        }
    }

    /// <summary>
    /// Draws one row of a pattern element into the fade-out span. It uses the same span, layer,
    /// jacquard, Tuck and wrap rules as the knitting element path. The ke reference of each written
    /// column is copied from the pattern row itself, not built from a module key.
    /// </summary>
    private void DrawFadeOutPatternElement(int rowIndex, FadeOutBorder fadeOutBorder)
    {
        FormPatternElement patternElement = fadeOutBorder.PatternElement;
        // The rows come from the wrapped pattern element's state data. The same RowCounter mapping
        // as for design rows picks one of them.
        IRowData[] patternRows = patternElement.PatternElement.StateData.Rows.ToArray();
        Form currentForm = dataReferences.CurrentForm;
        NeedleActionId[] needleActionFront = currentForm.NeedleActionFront(rowIndex);
        NeedleActionId[] needleActionRear = currentForm.NeedleActionRear(rowIndex);
        SystemModificationKind[] systemModificationFront = currentForm.SystemModificationFront(rowIndex);
        SystemModificationKind[] systemModificationRear = currentForm.SystemModificationRear(rowIndex);
        SymbolId[] symbolIds = currentForm.NeedleSymbolId(rowIndex);
        Key16[] colorIndexFront = currentForm.ColorIndexFront(rowIndex);
        Key16[] colorIndexRear = currentForm.ColorIndexRear(rowIndex);
        int[] colorZIndex = currentForm.ColorZIndex(rowIndex);
        KeKey16[] keKeys = currentForm.NeedleKeKey(rowIndex);
        ushort[] keOffsetX = currentForm.NeedleKeOffsetX(rowIndex);
        ushort[] keOffsetY = currentForm.NeedleKeOffsetY(rowIndex);
        int[] needleActionZIndex = currentForm.NeedleActionZIndex(rowIndex);
        Key16[] fadeOutKeys = currentForm.RasterFadeoutKey(rowIndex);
        int[] stitchLengthFrontZIndex = currentForm.StitchLengthFrontZIndex(rowIndex);
        int[] stitchLengthRearZIndex = currentForm.StitchLengthRearZIndex(rowIndex);
        Key16[] stitchLengthIndexFront = currentForm.StitchLengthIndexFront(rowIndex);
        Key16[] stitchLengthIndexRear = currentForm.StitchLengthIndexRear(rowIndex);
        JKey16[] jacquardKeys = currentForm.JacquardKey(rowIndex);
        // With 4 rows, a counter of 4 gives -1, which becomes row 3. An empty row set makes the
        // modulo throw DivideByZeroException.
        int patternRowIndex = fadeOutBorder.RowCounter % patternRows.Length - 1;
        if (patternRowIndex < 0)
        {
            patternRowIndex = patternRows.Length - 1;
        }
        IRowData patternRow = patternRows[patternRowIndex];
        patternRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.TryGetInternalBuffer(out SymbolId[] rowSymbolIds);
        patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)!.TryGetInternalBuffer(out NeedleActionId[] rowNeedleActionFront);
        patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)!.TryGetInternalBuffer(out NeedleActionId[] rowNeedleActionRear);
        patternRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)!.TryGetInternalBuffer(out SystemModificationKind[] rowSystemModificationFront);
        patternRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)!.TryGetInternalBuffer(out SystemModificationKind[] rowSystemModificationRear);
        patternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)!.TryGetInternalBuffer(out Key16[] rowColorIndexFront);
        patternRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)!.TryGetInternalBuffer(out Key16[] rowColorIndexRear);
        // The pattern row carries its own ke key and offsets per needle. These are passed on
        // unchanged, so any module reference inside the pattern survives the fade-out.
        patternRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)!.TryGetInternalBuffer(out KeKey16[] rowKeKeys);
        patternRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)!.TryGetInternalBuffer(out ushort[] rowKeOffsetX);
        patternRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)!.TryGetInternalBuffer(out ushort[] rowKeOffsetY);
        patternRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)!.TryGetInternalBuffer(out Key16[] rowStitchLengthIndexFront);
        patternRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)!.TryGetInternalBuffer(out Key16[] rowStitchLengthIndexRear);
        patternRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)!.TryGetInternalBuffer(out NeedleTransparency[] rowTransparency);
        // The pattern width is the cycle length of the needle index.
        int nrOfNeedles = patternElement.PatternElement.StateData.NrOfNeedles;
        // Same layer fallback as the knitting element path: 0 falls back to the shape layer, with
        // a minimum of 1.
        int fadeOutZIndex = shapeElement.ZIndexFadeOut;
        if (fadeOutZIndex == 0)
        {
            fadeOutZIndex = Math.Max(1, shapeElement.ZIndex);
        }
        // The ends are ordered by direction, so lowColumn is never the right-hand end.
        int lowColumn = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.StartFadeOutColumn : fadeOutBorder.EndFadeoutColumn);
        int highColumn = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.EndFadeoutColumn : fadeOutBorder.StartFadeOutColumn);
        // The same doubling as before. Right from 10 to 13 ends at 17, and Left from 13 to 10
        // starts at 6, before clamping.
        if (dataReferences.Is1x1Technic)
        {
            if (fadeOutBorder.DirectionTo == DirectionType.Right)
            {
                ushort doubledWidth = (ushort)((highColumn - lowColumn + 1) * 2);
                highColumn = (ushort)(lowColumn + doubledWidth - 1);
            }
            else
            {
                ushort doubledWidth = (ushort)((highColumn - lowColumn + 1) * 2);
                lowColumn = highColumn - doubledWidth + 1;
            }
        }
        // There is no explicit empty-span check here. A span outside the row leaves low above
        // high, so neither loop runs.
        lowColumn = Math.Max(0, lowColumn);
        highColumn = Math.Min(dataReferences.TargetWidth - 1, highColumn);
        // Fading right starts the pattern at needle 0 in lowColumn. Fading left starts it at the
        // last needle in highColumn.
        if (fadeOutBorder.DirectionTo == DirectionType.Right)
        {
            int column = lowColumn;
            int needleIndex = 0;
            while (column <= highColumn)
            {
                if (true /* other version: needleActionFront[column] != NeedleActionId.KnitCenterFront */ && (jacquardKeys[column].Key == 0 || jacquardKeys[column].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key))
                {
                    // The index resets to 0 only on columns that pass the jacquard test, while it
                    // still counts up on skipped ones.
                    if (needleIndex >= nrOfNeedles)
                    {
                        needleIndex = 0;
                    }
                    // A Cleared needle blanks the column: its needle action is another version's, and
                    // all references, colours and stitch lengths are reset. ushort.MaxValue marks
                    // offsets as unset. Every part still respects its own layer.
                    if (false /* other version: rowTransparency[needleIndex] == NeedleTransparency.Cleared */)
                    {
                        if (needleActionZIndex[column] <= fadeOutZIndex)
                        {
                            symbolIds[column] = SymbolId.None;
                            // other version: needleActionFront[column] = NeedleActionId.KnitCenterFront;
                            // other version: needleActionRear[column] = NeedleActionId.KnitCenterFront;
                            systemModificationFront[column] = SystemModificationKind.None;
                            systemModificationRear[column] = SystemModificationKind.None;
                            needleActionZIndex[column] = fadeOutZIndex;
                            keKeys[column] = KeKey16.Empty;
                            keOffsetX[column] = ushort.MaxValue;
                            keOffsetY[column] = ushort.MaxValue;
                            fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (colorZIndex != null && colorZIndex[column] <= fadeOutZIndex)
                        {
                            colorIndexFront[column] = Key16.Empty;
                            colorIndexRear[column] = Key16.Empty;
                            colorZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthFrontZIndex != null && stitchLengthFrontZIndex[column] <= fadeOutZIndex)
                        {
                            stitchLengthIndexFront[column] = Key16.Empty;
                            stitchLengthFrontZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthRearZIndex != null && stitchLengthRearZIndex[column] <= fadeOutZIndex)
                        {
                            stitchLengthIndexRear[column] = Key16.Empty;
                            stitchLengthRearZIndex[column] = fadeOutZIndex;
                        }
                    }
                    else if (true /* other version: rowTransparency[needleIndex] != NeedleTransparency.KeKeepempty */ && true /* other version: rowTransparency[needleIndex] != NeedleTransparency.Keep */)
                    {
                        // A needle with a symbol is written with Undefined actions on both beds
                        // and the row's symbol, as in the knitting element path.
                        if ((ushort)rowSymbolIds[needleIndex] != 0)
                        {
                            if (needleActionZIndex[column] <= fadeOutZIndex)
                            {
                                symbolIds[column] = rowSymbolIds[needleIndex];
                                needleActionFront[column] = NeedleActionId.Undefined;
                                needleActionRear[column] = NeedleActionId.Undefined;
                                systemModificationFront[column] = rowSystemModificationFront[needleIndex];
                                systemModificationRear[column] = rowSystemModificationRear[needleIndex];
                                needleActionZIndex[column] = fadeOutZIndex;
                                // Unlike the knitting element path, the ke key and both offsets
                                // come from the pattern row's buffers at the same needle index.
                                keKeys[column] = rowKeKeys[needleIndex];
                                keOffsetX[column] = rowKeOffsetX[needleIndex];
                                keOffsetY[column] = rowKeOffsetY[needleIndex];
                                fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                            }
                        }
                        else if (needleActionZIndex[column] <= fadeOutZIndex && rowNeedleActionFront[needleIndex] != NeedleActionId.Tuck)
                        {
                            // This branch covers needles without a symbol. A front action of Tuck
                            // leaves the column's needle action data and ke reference untouched.
                            symbolIds[column] = rowSymbolIds[needleIndex];
                            needleActionFront[column] = rowNeedleActionFront[needleIndex];
                            needleActionRear[column] = rowNeedleActionRear[needleIndex];
                            systemModificationFront[column] = rowSystemModificationFront[needleIndex];
                            systemModificationRear[column] = rowSystemModificationRear[needleIndex];
                            needleActionZIndex[column] = fadeOutZIndex;
                            keKeys[column] = rowKeKeys[needleIndex];
                            keOffsetX[column] = rowKeOffsetX[needleIndex];
                            keOffsetY[column] = rowKeOffsetY[needleIndex];
                            fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        // Colour keys of 0 in the row keep the form's colour, but the colour layer
                        // is raised whenever this block runs.
                        if (colorZIndex != null && colorZIndex[column] <= fadeOutZIndex)
                        {
                            if (rowColorIndexFront[needleIndex].Key != 0)
                            {
                                colorIndexFront[column] = rowColorIndexFront[needleIndex];
                            }
                            if (rowColorIndexRear[needleIndex].Key != 0)
                            {
                                colorIndexRear[column] = rowColorIndexRear[needleIndex];
                            }
                            colorZIndex[column] = fadeOutZIndex;
                            // Here the fade-out raster key is also set when only the colour is
                            // written. A column whose needle action layer was too high is still
                            // tagged with the border's shape line.
                            fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        // A stitch length key of 0 in the row changes neither the index nor its
                        // layer.
                        if (stitchLengthFrontZIndex != null && stitchLengthFrontZIndex[column] <= fadeOutZIndex && rowStitchLengthIndexFront[needleIndex].Key != 0)
                        {
                            stitchLengthIndexFront[column] = rowStitchLengthIndexFront[needleIndex];
                            stitchLengthFrontZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthRearZIndex != null && stitchLengthRearZIndex[column] <= fadeOutZIndex && rowStitchLengthIndexRear[needleIndex].Key != 0)
                        {
                            stitchLengthIndexRear[column] = rowStitchLengthIndexRear[needleIndex];
                            stitchLengthRearZIndex[column] = fadeOutZIndex;
                        }
                    }
                }
                // Both counters advance on every column, so skipped jacquard columns still use up
                // needle positions.
                column++;
                needleIndex++;
            }
        }
        else
        {
            // The backward walk pairs highColumn with the pattern's last needle and counts both
            // down.
            int column = highColumn;
            int needleIndex = nrOfNeedles - 1;
            while (column >= lowColumn)
            {
                if (true /* other version: needleActionFront[column] != NeedleActionId.KnitCenterFront */ && (jacquardKeys[column].Key == 0 || jacquardKeys[column].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key))
                {
                    // Wrapping below zero restarts at the last needle, so with 3 needles the
                    // indices run 2, 1, 0, 2, 1.
                    if (needleIndex < 0)
                    {
                        needleIndex = nrOfNeedles - 1;
                    }
                    if (false /* other version: rowTransparency[needleIndex] == NeedleTransparency.Cleared */)
                    {
                        if (needleActionZIndex[column] <= fadeOutZIndex)
                        {
                            symbolIds[column] = SymbolId.None;
                            // other version: needleActionFront[column] = NeedleActionId.KnitCenterFront;
                            // other version: needleActionRear[column] = NeedleActionId.KnitCenterFront;
                            systemModificationFront[column] = SystemModificationKind.None;
                            systemModificationRear[column] = SystemModificationKind.None;
                            needleActionZIndex[column] = fadeOutZIndex;
                            keKeys[column] = KeKey16.Empty;
                            keOffsetX[column] = ushort.MaxValue;
                            keOffsetY[column] = ushort.MaxValue;
                            fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (colorZIndex != null && colorZIndex[column] <= fadeOutZIndex)
                        {
                            colorIndexFront[column] = Key16.Empty;
                            colorIndexRear[column] = Key16.Empty;
                            colorZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthFrontZIndex != null && stitchLengthFrontZIndex[column] <= fadeOutZIndex)
                        {
                            stitchLengthIndexFront[column] = Key16.Empty;
                            stitchLengthFrontZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthRearZIndex != null && stitchLengthRearZIndex[column] <= fadeOutZIndex)
                        {
                            stitchLengthIndexRear[column] = Key16.Empty;
                            stitchLengthRearZIndex[column] = fadeOutZIndex;
                        }
                    }
                    else if (true /* other version: rowTransparency[needleIndex] != NeedleTransparency.KeKeepempty */ && true /* other version: rowTransparency[needleIndex] != NeedleTransparency.Keep */)
                    {
                        // Same symbol rule as the right-hand walk: Undefined on both beds, and the
                        // symbol and ke data come from the row.
                        if ((ushort)rowSymbolIds[needleIndex] != 0)
                        {
                            if (needleActionZIndex[column] <= fadeOutZIndex)
                            {
                                symbolIds[column] = rowSymbolIds[needleIndex];
                                needleActionFront[column] = NeedleActionId.Undefined;
                                needleActionRear[column] = NeedleActionId.Undefined;
                                systemModificationFront[column] = rowSystemModificationFront[needleIndex];
                                systemModificationRear[column] = rowSystemModificationRear[needleIndex];
                                needleActionZIndex[column] = fadeOutZIndex;
                                keKeys[column] = rowKeKeys[needleIndex];
                                keOffsetX[column] = rowKeOffsetX[needleIndex];
                                keOffsetY[column] = rowKeOffsetY[needleIndex];
                                fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                            }
                        }
                        else if (needleActionZIndex[column] <= fadeOutZIndex && rowNeedleActionFront[needleIndex] != NeedleActionId.Tuck)
                        {
                            // For a needle without a symbol whose front action is not Tuck, the
                            // row's actions, modifications and ke data are copied.
                            symbolIds[column] = rowSymbolIds[needleIndex];
                            needleActionFront[column] = rowNeedleActionFront[needleIndex];
                            needleActionRear[column] = rowNeedleActionRear[needleIndex];
                            systemModificationFront[column] = rowSystemModificationFront[needleIndex];
                            systemModificationRear[column] = rowSystemModificationRear[needleIndex];
                            needleActionZIndex[column] = fadeOutZIndex;
                            keKeys[column] = rowKeKeys[needleIndex];
                            keOffsetX[column] = rowKeOffsetX[needleIndex];
                            keOffsetY[column] = rowKeOffsetY[needleIndex];
                            fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        // As in the right-hand walk, colours are copied only for non-zero keys.
                        // The colour layer and the fade-out raster key are set whenever the colour
                        // layer allows it.
                        if (colorZIndex != null && colorZIndex[column] <= fadeOutZIndex)
                        {
                            if (rowColorIndexFront[needleIndex].Key != 0)
                            {
                                colorIndexFront[column] = rowColorIndexFront[needleIndex];
                            }
                            if (rowColorIndexRear[needleIndex].Key != 0)
                            {
                                colorIndexRear[column] = rowColorIndexRear[needleIndex];
                            }
                            colorZIndex[column] = fadeOutZIndex;
                            fadeOutKeys[column] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        // Each bed's stitch length is written only for a non-zero key and within
                        // its own layer.
                        if (stitchLengthFrontZIndex != null && stitchLengthFrontZIndex[column] <= fadeOutZIndex && rowStitchLengthIndexFront[needleIndex].Key != 0)
                        {
                            stitchLengthIndexFront[column] = rowStitchLengthIndexFront[needleIndex];
                            stitchLengthFrontZIndex[column] = fadeOutZIndex;
                        }
                        if (stitchLengthRearZIndex != null && stitchLengthRearZIndex[column] <= fadeOutZIndex && rowStitchLengthIndexRear[needleIndex].Key != 0)
                        {
                            stitchLengthIndexRear[column] = rowStitchLengthIndexRear[needleIndex];
                            stitchLengthRearZIndex[column] = fadeOutZIndex;
                        }
                    }
                }
                // Both counters move down on every column, including skipped ones.
                column--;
                needleIndex--;
            }
        }
    }

    /// <summary>
    /// Writes one fixed front and rear needle action into every allowed column of the fade-out
    /// span. It uses no repeat and no colour or stitch length data. Each written column has its
    /// symbol, modifications and ke reference reset.
    /// </summary>
    private void DrawFadeOutNeedleAction(int rowIndex, FadeOutBorder fadeOutBorder)
    {
        // The same front and rear pair from this needle action is used for every column, so no row
        // counter or needle index is involved.
        FormNeedleAction needleAction = fadeOutBorder.NeedleAction;
        Form currentForm = dataReferences.CurrentForm;
        NeedleActionId[] needleActionFront = currentForm.NeedleActionFront(rowIndex);
        NeedleActionId[] needleActionRear = currentForm.NeedleActionRear(rowIndex);
        SystemModificationKind[] systemModificationFront = currentForm.SystemModificationFront(rowIndex);
        SystemModificationKind[] systemModificationRear = currentForm.SystemModificationRear(rowIndex);
        ushort[] keOffsetX = currentForm.NeedleKeOffsetX(rowIndex);
        ushort[] keOffsetY = currentForm.NeedleKeOffsetY(rowIndex);
        KeKey16[] keKeys = currentForm.NeedleKeKey(rowIndex);
        int[] needleActionZIndex = currentForm.NeedleActionZIndex(rowIndex);
        SymbolId[] symbolIds = currentForm.NeedleSymbolId(rowIndex);
        Key16[] fadeOutKeys = currentForm.RasterFadeoutKey(rowIndex);
        JKey16[] jacquardKeys = currentForm.JacquardKey(rowIndex);
        // Same fallback: a fade-out layer of 0 uses the shape layer, with a minimum of 1.
        int fadeOutZIndex = shapeElement.ZIndexFadeOut;
        if (fadeOutZIndex == 0)
        {
            fadeOutZIndex = Math.Max(1, shapeElement.ZIndex);
        }
        int lowColumn = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.StartFadeOutColumn : fadeOutBorder.EndFadeoutColumn);
        int highColumn = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.EndFadeoutColumn : fadeOutBorder.StartFadeOutColumn);
        // The 1x1 doubling matches the other two methods. For example, Right from 10 to 13 becomes
        // 10 to 17.
        if (dataReferences.Is1x1Technic)
        {
            if (fadeOutBorder.DirectionTo == DirectionType.Right)
            {
                ushort doubledWidth = (ushort)((highColumn - lowColumn + 1) * 2);
                highColumn = (ushort)(lowColumn + doubledWidth - 1);
            }
            else
            {
                ushort doubledWidth = (ushort)((highColumn - lowColumn + 1) * 2);
                lowColumn = highColumn - doubledWidth + 1;
            }
        }
        lowColumn = Math.Max(0, lowColumn);
        highColumn = Math.Min(dataReferences.TargetWidth - 1, highColumn);
        // A span that lies fully outside the target row leaves low above high after clamping, and
        // the method writes nothing.
        if (lowColumn > highColumn)
        {
            return;
        }
        // Counts every column of the span from lowColumn, including skipped ones, so its parity
        // follows the column position within the span.
        int spanColumnCount = 0;
        // The extra TargetWidth test repeats the clamp above. The loop ends at highColumn.
        for (int i = lowColumn; i <= highColumn && i < dataReferences.TargetWidth; i++)
        {
            // Here the layer test is part of the column filter. A column whose needle action layer
            // is above the fade-out layer is skipped entirely.
            if (true /* other version: needleActionFront[i] != NeedleActionId.KnitCenterFront */ && (jacquardKeys[i].Key == 0 || jacquardKeys[i].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key) && needleActionZIndex[i] <= fadeOutZIndex)
            {
                // Both beds get the needle action's own front and rear values, and any system
                // modification is cleared.
                needleActionFront[i] = needleAction.Front;
                needleActionRear[i] = needleAction.Rear;
                systemModificationFront[i] = SystemModificationKind.None;
                systemModificationRear[i] = SystemModificationKind.None;
                if (dataReferences.Is1x1Technic && spanColumnCount % 2 == 1)
                {
                    // other version: needleActionFront[i] = NeedleActionId.TechnicKnitRightNonArmed;
                    // other version: needleActionRear[i] = NeedleActionId.TechnicKnitRightNonArmed;
                }
                // The column no longer refers to a symbol or a knitting element. The empty key and
                // both offsets at ushort.MaxValue describe that.
                symbolIds[i] = SymbolId.None;
                keKeys[i] = KeKey16.Empty;
                keOffsetX[i] = ushort.MaxValue;
                keOffsetY[i] = ushort.MaxValue;
                // Taking the fade-out layer keeps lower layers from overwriting this column later.
                // The raster key ties it to the border's reference shape line.
                needleActionZIndex[i] = fadeOutZIndex;
                fadeOutKeys[i] = fadeOutBorder.ReferenceShapeLine.Key;
            }
            // The counter advances whether or not the column was written.
            spanColumnCount++;
        }
    }
}
