/*
 * Stamps one row of a knitting element onto one row of a form across a range of form columns,
 * repeating the element's row when the range is wider than it. The form keeps separate z-index
 * arrays for needle data, color and front or rear stitch length. The element's values only win a
 * column where their layer is high enough, so higher layers drawn earlier survive. Each column
 * also records which element, source column and design row it came from.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business;


    internal static class ModuleInsertInForm
    {
        /// <summary>
        /// keStartX is the source column read for formStartX, and the range formStartX through
        /// formEndX is inclusive. zIndex is the layer of this element, compared against the form's
        /// per-column z-index arrays.
        /// </summary>
        internal static void DrawModuleRowInForm(IRowData sourceRowOfKe, KeKey16 keKey, int keDesignRowIndex, int keStartX, Form form, int rowIndexOfForm, int formStartX, int formEndX, int zIndex)
        {
            int[] keZIndex = form.NeedleActionZIndex(rowIndexOfForm);
            SymbolId[] symbolIds = form.NeedleSymbolId(rowIndexOfForm);
            NeedleActionId[] needleActionFronts = form.NeedleActionFront(rowIndexOfForm);
            NeedleActionId[] needleActionRears = form.NeedleActionRear(rowIndexOfForm);
            SystemModificationKind[] systemModificationFronts = form.SystemModificationFront(rowIndexOfForm);
            SystemModificationKind[] systemModificationRears = form.SystemModificationRear(rowIndexOfForm);
            KeKey16[] needleKeKeys = form.NeedleKeKey(rowIndexOfForm);
            ushort[] needleKeOffsetXs = form.NeedleKeOffsetX(rowIndexOfForm);
            ushort[] needleKeoffsetYs = form.NeedleKeOffsetY(rowIndexOfForm);
            int[] colorZIndex = form.ColorZIndex(rowIndexOfForm);
            Key16[] designColorFronts = form.ColorIndexFront(rowIndexOfForm);
            Key16[] designColorRears = form.ColorIndexRear(rowIndexOfForm);
            int[] stitchLengthFrontZIndex = form.StitchLengthFrontZIndex(rowIndexOfForm);
            int[] stitchLengthRearZIndex = form.StitchLengthRearZIndex(rowIndexOfForm);
            Key16[] designStitchLengthFronts = form.StitchLengthIndexFront(rowIndexOfForm);
            Key16[] designStitchLengthRears = form.StitchLengthIndexRear(rowIndexOfForm);
            JKey16[] jarcardKeys = form.JacquardKey(rowIndexOfForm);

            // The element's row buffers are taken directly. Color and stitch-length buffers are
            // only read below when the row's data of that kind is not default.
            sourceRowOfKe.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out SymbolId[]? symbolIdsOfKe);

            sourceRowOfKe.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out Key16[]? colorIndexFronts);
            sourceRowOfKe.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out Key16[]? colorIndexRears);

            sourceRowOfKe.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(out Key16[]? stitchLengthIndexFronts);
            sourceRowOfKe.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(out Key16[]? stitchLengthIndexRears);

            sourceRowOfKe.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(out SystemModificationKind[]? systemModificationfrontsData);
            sourceRowOfKe.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(out SystemModificationKind[]? systemModificationRearsData);

            int nrOfNeedlesOfKe = sourceRowOfKe.State.NrOfNeedles;

            // Source column i advances with form column j and wraps to 0 when it reaches the
            // element's needle count. With 4 needles, keStartX 3 and form columns 10 to 14, the
            // columns read source 3, 0, 1, 2, 3.
            for (int i = keStartX, j = formStartX; j <= formEndX; j++, i++)
            {
                if (i >= nrOfNeedlesOfKe) i = 0;

                // Uses <= so an element on the same layer overwrites one drawn earlier.
                if (keZIndex[j] <= zIndex)
                {
                    symbolIds[j] = symbolIdsOfKe[i];

                    // Needle actions are set to Undefined rather than copied, leaving them to be
                    // filled in afterwards.
                    needleActionFronts[j] = NeedleActionId.Undefined;
                    needleActionRears[j] = NeedleActionId.Undefined;
                    systemModificationFronts[j] = systemModificationfrontsData[i];
                    systemModificationRears[j] = systemModificationRearsData[i];
                    keZIndex[j] = zIndex;

                    needleKeKeys[j] = keKey;
                    // Stores where this column's data came from: the element key, the source
                    // column i and the design row index.
                    needleKeOffsetXs[j] = (ushort)i;
                    needleKeoffsetYs[j] = (ushort)keDesignRowIndex;
                    jarcardKeys[j] = JKey16.SpecialDontInsertFadeOutJacquardKey;

                    keZIndex[j] = zIndex;
                }

                // Colors need a strictly lower layer, unlike needle data. Front and rear share one
                // color z-index, which is raised when either side is written.
                if (colorZIndex[j] < zIndex)
                {
                    if (!sourceRowOfKe.IsDefault(NeedleDataKind.ColorIndexFront))
                    {
                        // A key of 0 counts as no color, so the form keeps its existing color
                        // there.
                        if (colorIndexFronts[i].Key > 0)
                        {
                            designColorFronts[j] = colorIndexFronts[i];
                            colorZIndex[j] = zIndex;
                        }
                    }

                    if (!sourceRowOfKe.IsDefault(NeedleDataKind.ColorIndexRear))
                    {
                        if (colorIndexRears[i].Key > 0)
                        {
                            designColorRears[j] = colorIndexRears[i];
                            colorZIndex[j] = zIndex;
                        }
                    }
                }

                // Stitch lengths overwrite at equal layers, like needle data. Each side has its
                // own z-index, and only non-default keys are taken.
                if (!sourceRowOfKe.IsDefault(NeedleDataKind.StitchLengthIndexFront))
                    if (stitchLengthFrontZIndex[j] <= zIndex)
                        if (stitchLengthIndexFronts[i].Key != default)
                        {
                            designStitchLengthFronts[j] = stitchLengthIndexFronts[i];
                            stitchLengthFrontZIndex[j] = zIndex;
                        }

                if (!sourceRowOfKe.IsDefault(NeedleDataKind.StitchLengthIndexRear))
                    if (stitchLengthRearZIndex[j] <= zIndex)
                        if (stitchLengthIndexRears[i].Key != default)
                        {
                            designStitchLengthRears[j] = stitchLengthIndexRears[i];
                            stitchLengthRearZIndex[j] = zIndex;
                        }
            }
        }

}
