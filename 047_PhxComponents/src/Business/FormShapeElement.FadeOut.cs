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
    /// Fills the fade-out columns of one form row from a repeating module. A module with
    /// connections is not drawn; only an error message naming the module and the start column's
    /// position is added. Each column is written only where its needle-action layer is at or below
    /// the fade-out layer, so higher layers keep their content.
    /// </summary>
    private void DrawFadeOutKnittingElement(int rowIndex, FadeOutBorder fadeOutBorder)
    {
        IRegionizedModuleData element = fadeOutBorder.Module;
        // A module with connections cannot be repeated into a fade-out border, so the row is left
        // as it is and the user gets a message instead.
        if (element.MetaData.HasConnections)
        {
            Position<uint> positionIdsAtIndex = dataReferences.CurrentTargetPatternElement.StateData.GetPositionIdsAtIndex(fadeOutBorder.StartFadeOutColumn, rowIndex);
            string textByGIDStandard = TranslationManager.GetTextByGIDStandard(element.MetaData.Name);
            dataReferences.ErrorMessages.Add(new Messages.RAZ_FadeOutWithConnectionKeMessage(textByGIDStandard, positionIdsAtIndex));
        }
        else
        {
            IRowData[] array = element.StateData.DesignRows.ToArray();
            Form currentForm = dataReferences.CurrentForm;
            // These arrays hold the form row's data and are written in place, so every assignment
            // below changes the form directly.
            NeedleActionId[] array2 = currentForm.NeedleActionFront(rowIndex);
            NeedleActionId[] array3 = currentForm.NeedleActionRear(rowIndex);
            SystemModificationKind[] array4 = currentForm.SystemModificationFront(rowIndex);
            SystemModificationKind[] array5 = currentForm.SystemModificationRear(rowIndex);
            SymbolId[] array6 = currentForm.NeedleSymbolId(rowIndex);
            Key16[] array7 = currentForm.ColorIndexFront(rowIndex);
            Key16[] array8 = currentForm.ColorIndexRear(rowIndex);
            int[] array9 = currentForm.ColorZIndex(rowIndex);
            KeKey16[] array10 = currentForm.NeedleKeKey(rowIndex);
            ushort[] array11 = currentForm.NeedleKeOffsetX(rowIndex);
            ushort[] array12 = currentForm.NeedleKeOffsetY(rowIndex);
            int[] array13 = currentForm.NeedleActionZIndex(rowIndex);
            Key16[] array14 = currentForm.RasterFadeoutKey(rowIndex);
            Key16[] array15 = currentForm.StitchLengthIndexFront(rowIndex);
            Key16[] array16 = currentForm.StitchLengthIndexRear(rowIndex);
            int[] array17 = currentForm.StitchLengthFrontZIndex(rowIndex);
            int[] array18 = currentForm.StitchLengthRearZIndex(rowIndex);
            JKey16[] array19 = currentForm.JacquardKey(rowIndex);
            // Picks the module row for this fade-out row, one-based and wrapping: with 4 design
            // rows, RowCounter 1 gives index 0, 4 gives index 3 and 5 gives index 0 again. A
            // remainder of 0 gives -1, which the next check turns into the last row.
            int num = fadeOutBorder.RowCounter % array.Length - 1;
            if (num < 0)
            {
                num = array.Length - 1;
            }
            IRowData patternRow = array[num];
            // The buffers are used directly by needle index; each one is expected to be at least
            // nrOfNeedles long, and the result of TryGetInternalBuffer is not checked.
            patternRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.TryGetInternalBuffer(out SymbolId[] buffer);
            patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)!.TryGetInternalBuffer(out NeedleActionId[] buffer2);
            patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)!.TryGetInternalBuffer(out NeedleActionId[] buffer3);
            patternRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)!.TryGetInternalBuffer(out SystemModificationKind[] buffer4);
            patternRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)!.TryGetInternalBuffer(out SystemModificationKind[] buffer5);
            patternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)!.TryGetInternalBuffer(out Key16[] buffer6);
            patternRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)!.TryGetInternalBuffer(out Key16[] buffer7);
            patternRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)!.TryGetInternalBuffer(out Key16[] buffer8);
            patternRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)!.TryGetInternalBuffer(out Key16[] buffer9);
            // The one-based visual row number becomes a zero-based Y offset into the module,
            // stored for each written column next to the X offset.
            ushort virtualKnitOffset = (ushort)(patternRow.VisualRowNumber - 1);
            KeKey16 key = element.Key;
            int nrOfNeedles = element.StateData.NrOfNeedles;
            // Fade-out layer: ZIndexFadeOut when it is set, otherwise the shape's own layer, but
            // never lower than 1. A zero ZIndex therefore still gives layer 1.
            int num2 = shapeElement.ZIndexFadeOut;
            if (num2 == 0)
            {
                num2 = Math.Max(1, shapeElement.ZIndex);
            }
            // num3 is always the lower column and num4 the higher one, whichever way the fade
            // runs.
            int num3 = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.StartFadeOutColumn : fadeOutBorder.EndFadeoutColumn);
            int num4 = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.EndFadeoutColumn : fadeOutBorder.StartFadeOutColumn);
            // In 1x1 technique each logical column takes two target columns, so the span is
            // doubled and grows away from the start side. Running right from 10 to 14 (5 columns)
            // becomes 10 to 19; running left it becomes 5 to 14.
            if (dataReferences.Is1x1Technic)
            {
                if (fadeOutBorder.DirectionTo == DirectionType.Right)
                {
                    ushort num5 = (ushort)((num4 - num3 + 1) * 2);
                    num4 = (ushort)(num3 + num5 - 1);
                }
                else
                {
                    ushort num6 = (ushort)((num4 - num3 + 1) * 2);
                    num3 = num4 - num6 + 1;
                }
            }
            // Clamping to the target width happens after the doubling, so a doubled span that runs
            // past either edge is cut off instead of indexing outside the row.
            num3 = Math.Max(0, num3);
            num4 = Math.Min(dataReferences.TargetWidth - 1, num4);
            if (fadeOutBorder.DirectionTo == DirectionType.Right)
            {
                int num7 = num3;
                int num8 = 0;
                while (num7 <= num4)
                {
                    // Jacquard areas are skipped. The one
                    // exception is the special jacquard key that still allows fade-out. The module
                    // index still moves on for skipped columns, so the repeat stays aligned to the
                    // column position.
                    if (true /* other version: array2[num7] != NeedleActionId.KnitCenterFront */ && (array19[num7].Key == 0 || array19[num7].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key))
                    {
                        // The module repeats across the border: after its last needle the index
                        // starts again at 0.
                        if (num8 >= nrOfNeedles)
                        {
                            num8 = 0;
                        }
                        // A needle that carries a symbol is always written as Undefined (the knitting element fills it in, as module rows drawn into a form) on both
                        // beds, together with the symbol; the needle actions in the module buffers
                        // are not used then.
                        if ((ushort)buffer[num8] != 0)
                        {
                            if (array13[num7] <= num2)
                            {
                                array6[num7] = buffer[num8];
                                array2[num7] = NeedleActionId.Undefined;
                                array3[num7] = NeedleActionId.Undefined;
                                array4[num7] = buffer4[num8];
                                array5[num7] = buffer5[num8];
                                array13[num7] = num2;
                                array10[num7] = key;
                                array11[num7] = (ushort)num8;
                                array12[num7] = virtualKnitOffset;
                                array14[num7] = fadeOutBorder.ReferenceShapeLine.Key;
                            }
                        }
                        else if (array13[num7] <= num2 && buffer2[num8] != NeedleActionId.Tuck)
                        {
                            array6[num7] = buffer[num8];
                            array2[num7] = buffer2[num8];
                            array3[num7] = buffer3[num8];
                            array4[num7] = buffer4[num8];
                            array5[num7] = buffer5[num8];
                            array13[num7] = num2;
                            array10[num7] = key;
                            array11[num7] = (ushort)num8;
                            array12[num7] = virtualKnitOffset;
                            array14[num7] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        // Colours and stitch lengths have their own layer arrays, which may be
                        // null when the form does not keep them. A zero key in the module means no
                        // value and never overwrites what the form already has. The colour layer
                        // is raised even when both colour keys are zero.
                        if (array9 != null && array9[num7] <= num2)
                        {
                            if (buffer6[num8].Key != 0)
                            {
                                array7[num7] = buffer6[num8];
                            }
                            if (buffer7[num8].Key != 0)
                            {
                                array8[num7] = buffer7[num8];
                            }
                            array9[num7] = num2;
                        }
                        if (array17 != null && array17[num7] <= num2 && buffer8[num8].Key != 0)
                        {
                            array15[num7] = buffer8[num8];
                            array17[num7] = num2;
                        }
                        if (array18 != null && array18[num7] <= num2 && buffer9[num8].Key != 0)
                        {
                            array16[num7] = buffer9[num8];
                            array18[num7] = num2;
                        }
                    }
                    num7++;
                    num8++;
                }
            }
            else
            {
                // Running left, the module is read from its last needle backwards from the high
                // column. That way its right edge lines up with the border's start column.
                int num9 = num4;
                int num10 = nrOfNeedles - 1;
                while (num9 >= num3)
                {
                    if (true /* other version: array2[num9] != NeedleActionId.KnitCenterFront */ && (array19[num9].Key == 0 || array19[num9].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key))
                    {
                        // Wraps back to the module's last needle once the repeat reaches its first
                        // one.
                        if (num10 < 0)
                        {
                            num10 = nrOfNeedles - 1;
                        }
                        if ((ushort)buffer[num10] != 0)
                        {
                            if (array13[num9] <= num2)
                            {
                                array6[num9] = buffer[num10];
                                array2[num9] = NeedleActionId.Undefined;
                                array3[num9] = NeedleActionId.Undefined;
                                array4[num9] = buffer4[num10];
                                array5[num9] = buffer5[num10];
                                array13[num9] = num2;
                                array10[num9] = key;
                                array11[num9] = (ushort)num10;
                                array12[num9] = virtualKnitOffset;
                                array14[num9] = fadeOutBorder.ReferenceShapeLine.Key;
                            }
                        }
                        else if (array13[num9] <= num2 && buffer2[num10] != NeedleActionId.Tuck)
                        {
                            array6[num9] = buffer[num10];
                            array2[num9] = buffer2[num10];
                            array3[num9] = buffer3[num10];
                            array4[num9] = buffer4[num10];
                            array5[num9] = buffer5[num10];
                            array13[num9] = num2;
                            array10[num9] = key;
                            array11[num9] = (ushort)num10;
                            array12[num9] = virtualKnitOffset;
                            array14[num9] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (array9 != null && array9[num9] <= num2)
                        {
                            if (buffer6[num10].Key != 0)
                            {
                                array7[num9] = buffer6[num10];
                            }
                            if (buffer7[num10].Key != 0)
                            {
                                array8[num9] = buffer7[num10];
                            }
                            array9[num9] = num2;
                        }
                        if (array17 != null && array17[num9] <= num2 && buffer8[num10].Key != 0)
                        {
                            array15[num9] = buffer8[num10];
                            array17[num9] = num2;
                        }
                        if (array18 != null && array18[num9] <= num2 && buffer9[num10].Key != 0)
                        {
                            array16[num9] = buffer9[num10];
                            array18[num9] = num2;
                        }
                    }
                    num9--;
                    num10--;
                }
            }
        }
    }

    /// <summary>
    /// Same fill as the module version, but from a pattern element. Per-needle transparency is
    /// honoured, and the KE key and offsets are copied from the pattern row rather than set from a
    /// module.
    /// </summary>
    private void DrawFadeOutPatternElement(int rowIndex, FadeOutBorder fadeOutBorder)
    {
        FormPatternElement patternElement = fadeOutBorder.PatternElement;
        IRowData[] array = patternElement.PatternElement.StateData.Rows.ToArray();
        Form currentForm = dataReferences.CurrentForm;
        NeedleActionId[] array2 = currentForm.NeedleActionFront(rowIndex);
        NeedleActionId[] array3 = currentForm.NeedleActionRear(rowIndex);
        SystemModificationKind[] array4 = currentForm.SystemModificationFront(rowIndex);
        SystemModificationKind[] array5 = currentForm.SystemModificationRear(rowIndex);
        SymbolId[] array6 = currentForm.NeedleSymbolId(rowIndex);
        Key16[] array7 = currentForm.ColorIndexFront(rowIndex);
        Key16[] array8 = currentForm.ColorIndexRear(rowIndex);
        int[] array9 = currentForm.ColorZIndex(rowIndex);
        KeKey16[] array10 = currentForm.NeedleKeKey(rowIndex);
        ushort[] array11 = currentForm.NeedleKeOffsetX(rowIndex);
        ushort[] array12 = currentForm.NeedleKeOffsetY(rowIndex);
        int[] array13 = currentForm.NeedleActionZIndex(rowIndex);
        Key16[] array14 = currentForm.RasterFadeoutKey(rowIndex);
        int[] array15 = currentForm.StitchLengthFrontZIndex(rowIndex);
        int[] array16 = currentForm.StitchLengthRearZIndex(rowIndex);
        Key16[] array17 = currentForm.StitchLengthIndexFront(rowIndex);
        Key16[] array18 = currentForm.StitchLengthIndexRear(rowIndex);
        JKey16[] array19 = currentForm.JacquardKey(rowIndex);
        // Same one-based, wrapping row pick as for modules: a remainder of 0 picks the last row.
        int num = fadeOutBorder.RowCounter % array.Length - 1;
        if (num < 0)
        {
            num = array.Length - 1;
        }
        IRowData patternRow = array[num];
        patternRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.TryGetInternalBuffer(out SymbolId[] buffer);
        patternRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront)!.TryGetInternalBuffer(out NeedleActionId[] buffer2);
        patternRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)!.TryGetInternalBuffer(out NeedleActionId[] buffer3);
        patternRow.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront)!.TryGetInternalBuffer(out SystemModificationKind[] buffer4);
        patternRow.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear)!.TryGetInternalBuffer(out SystemModificationKind[] buffer5);
        patternRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)!.TryGetInternalBuffer(out Key16[] buffer6);
        patternRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)!.TryGetInternalBuffer(out Key16[] buffer7);
        patternRow.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey)!.TryGetInternalBuffer(out KeKey16[] buffer8);
        patternRow.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX)!.TryGetInternalBuffer(out ushort[] buffer9);
        patternRow.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)!.TryGetInternalBuffer(out ushort[] buffer10);
        patternRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)!.TryGetInternalBuffer(out Key16[] buffer11);
        patternRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)!.TryGetInternalBuffer(out Key16[] buffer12);
        patternRow.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency)!.TryGetInternalBuffer(out NeedleTransparency[] buffer13);
        int nrOfNeedles = patternElement.PatternElement.StateData.NrOfNeedles;
        int num2 = shapeElement.ZIndexFadeOut;
        if (num2 == 0)
        {
            num2 = Math.Max(1, shapeElement.ZIndex);
        }
        int num3 = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.StartFadeOutColumn : fadeOutBorder.EndFadeoutColumn);
        int num4 = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.EndFadeoutColumn : fadeOutBorder.StartFadeOutColumn);
        if (dataReferences.Is1x1Technic)
        {
            if (fadeOutBorder.DirectionTo == DirectionType.Right)
            {
                ushort num5 = (ushort)((num4 - num3 + 1) * 2);
                num4 = (ushort)(num3 + num5 - 1);
            }
            else
            {
                ushort num6 = (ushort)((num4 - num3 + 1) * 2);
                num3 = num4 - num6 + 1;
            }
        }
        num3 = Math.Max(0, num3);
        num4 = Math.Min(dataReferences.TargetWidth - 1, num4);
        if (fadeOutBorder.DirectionTo == DirectionType.Right)
        {
            int num7 = num3;
            int num8 = 0;
            while (num7 <= num4)
            {
                if (true /* other version: array2[num7] != NeedleActionId.KnitCenterFront */ && (array19[num7].Key == 0 || array19[num7].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key))
                {
                    if (num8 >= nrOfNeedles)
                    {
                        num8 = 0;
                    }
                    // A Cleared needle blanks the column: its needle action is another version's, and
                    // all references, colours and stitch lengths are reset. ushort.MaxValue marks
                    // offsets as unset. Every part still respects its own layer.
                    if (false /* other version: buffer13[num8] == NeedleTransparency.Cleared */)
                    {
                        if (array13[num7] <= num2)
                        {
                            array6[num7] = SymbolId.None;
                            // other version: array2[num7] = NeedleActionId.KnitCenterFront;
                            // other version: array3[num7] = NeedleActionId.KnitCenterFront;
                            array4[num7] = SystemModificationKind.None;
                            array5[num7] = SystemModificationKind.None;
                            array13[num7] = num2;
                            array10[num7] = KeKey16.Empty;
                            array11[num7] = ushort.MaxValue;
                            array12[num7] = ushort.MaxValue;
                            array14[num7] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (array9 != null && array9[num7] <= num2)
                        {
                            array7[num7] = Key16.Empty;
                            array8[num7] = Key16.Empty;
                            array9[num7] = num2;
                        }
                        if (array15 != null && array15[num7] <= num2)
                        {
                            array17[num7] = Key16.Empty;
                            array15[num7] = num2;
                        }
                        if (array16 != null && array16[num7] <= num2)
                        {
                            array18[num7] = Key16.Empty;
                            array16[num7] = num2;
                        }
                    }
                    else if (true /* other version: buffer13[num8] != NeedleTransparency.KeKeepempty */ && true /* other version: buffer13[num8] != NeedleTransparency.Keep */)
                    {
                        if ((ushort)buffer[num8] != 0)
                        {
                            if (array13[num7] <= num2)
                            {
                                array6[num7] = buffer[num8];
                                array2[num7] = NeedleActionId.Undefined;
                                array3[num7] = NeedleActionId.Undefined;
                                array4[num7] = buffer4[num8];
                                array5[num7] = buffer5[num8];
                                array13[num7] = num2;
                                array10[num7] = buffer8[num8];
                                array11[num7] = buffer9[num8];
                                array12[num7] = buffer10[num8];
                                array14[num7] = fadeOutBorder.ReferenceShapeLine.Key;
                            }
                        }
                        else if (array13[num7] <= num2 && buffer2[num8] != NeedleActionId.Tuck)
                        {
                            array6[num7] = buffer[num8];
                            array2[num7] = buffer2[num8];
                            array3[num7] = buffer3[num8];
                            array4[num7] = buffer4[num8];
                            array5[num7] = buffer5[num8];
                            array13[num7] = num2;
                            array10[num7] = buffer8[num8];
                            array11[num7] = buffer9[num8];
                            array12[num7] = buffer10[num8];
                            array14[num7] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (array9 != null && array9[num7] <= num2)
                        {
                            if (buffer6[num8].Key != 0)
                            {
                                array7[num7] = buffer6[num8];
                            }
                            if (buffer7[num8].Key != 0)
                            {
                                array8[num7] = buffer7[num8];
                            }
                            array9[num7] = num2;
                            // Here the fade-out key is also set when only the colour is written.
                            // Unlike in the module version, a column whose needle action was
                            // blocked by a higher layer still gets the border reference.
                            array14[num7] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (array15 != null && array15[num7] <= num2 && buffer11[num8].Key != 0)
                        {
                            array17[num7] = buffer11[num8];
                            array15[num7] = num2;
                        }
                        if (array16 != null && array16[num7] <= num2 && buffer12[num8].Key != 0)
                        {
                            array18[num7] = buffer12[num8];
                            array16[num7] = num2;
                        }
                    }
                }
                num7++;
                num8++;
            }
        }
        else
        {
            // Running left, the pattern is read from its last needle backwards so that its right
            // edge meets the border's start column.
            int num9 = num4;
            int num10 = nrOfNeedles - 1;
            while (num9 >= num3)
            {
                if (true /* other version: array2[num9] != NeedleActionId.KnitCenterFront */ && (array19[num9].Key == 0 || array19[num9].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key))
                {
                    if (num10 < 0)
                    {
                        num10 = nrOfNeedles - 1;
                    }
                    if (false /* other version: buffer13[num10] == NeedleTransparency.Cleared */)
                    {
                        if (array13[num9] <= num2)
                        {
                            array6[num9] = SymbolId.None;
                            // other version: array2[num9] = NeedleActionId.KnitCenterFront;
                            // other version: array3[num9] = NeedleActionId.KnitCenterFront;
                            array4[num9] = SystemModificationKind.None;
                            array5[num9] = SystemModificationKind.None;
                            array13[num9] = num2;
                            array10[num9] = KeKey16.Empty;
                            array11[num9] = ushort.MaxValue;
                            array12[num9] = ushort.MaxValue;
                            array14[num9] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (array9 != null && array9[num9] <= num2)
                        {
                            array7[num9] = Key16.Empty;
                            array8[num9] = Key16.Empty;
                            array9[num9] = num2;
                        }
                        if (array15 != null && array15[num9] <= num2)
                        {
                            array17[num9] = Key16.Empty;
                            array15[num9] = num2;
                        }
                        if (array16 != null && array16[num9] <= num2)
                        {
                            array18[num9] = Key16.Empty;
                            array16[num9] = num2;
                        }
                    }
                    else if (true /* other version: buffer13[num10] != NeedleTransparency.KeKeepempty */ && true /* other version: buffer13[num10] != NeedleTransparency.Keep */)
                    {
                        if ((ushort)buffer[num10] != 0)
                        {
                            if (array13[num9] <= num2)
                            {
                                array6[num9] = buffer[num10];
                                array2[num9] = NeedleActionId.Undefined;
                                array3[num9] = NeedleActionId.Undefined;
                                array4[num9] = buffer4[num10];
                                array5[num9] = buffer5[num10];
                                array13[num9] = num2;
                                array10[num9] = buffer8[num10];
                                array11[num9] = buffer9[num10];
                                array12[num9] = buffer10[num10];
                                array14[num9] = fadeOutBorder.ReferenceShapeLine.Key;
                            }
                        }
                        else if (array13[num9] <= num2 && buffer2[num10] != NeedleActionId.Tuck)
                        {
                            array6[num9] = buffer[num10];
                            array2[num9] = buffer2[num10];
                            array3[num9] = buffer3[num10];
                            array4[num9] = buffer4[num10];
                            array5[num9] = buffer5[num10];
                            array13[num9] = num2;
                            array10[num9] = buffer8[num10];
                            array11[num9] = buffer9[num10];
                            array12[num9] = buffer10[num10];
                            array14[num9] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (array9 != null && array9[num9] <= num2)
                        {
                            if (buffer6[num10].Key != 0)
                            {
                                array7[num9] = buffer6[num10];
                            }
                            if (buffer7[num10].Key != 0)
                            {
                                array8[num9] = buffer7[num10];
                            }
                            array9[num9] = num2;
                            array14[num9] = fadeOutBorder.ReferenceShapeLine.Key;
                        }
                        if (array15 != null && array15[num9] <= num2 && buffer11[num10].Key != 0)
                        {
                            array17[num9] = buffer11[num10];
                            array15[num9] = num2;
                        }
                        if (array16 != null && array16[num9] <= num2 && buffer12[num10].Key != 0)
                        {
                            array18[num9] = buffer12[num10];
                            array16[num9] = num2;
                        }
                    }
                }
                num9--;
                num10--;
            }
        }
    }

    /// <summary>
    /// Fills the fade-out columns with one fixed front/rear needle action. Symbols, KE references,
    /// offsets and system modifications are cleared. Colours and stitch lengths are not touched.
    /// </summary>
    private void DrawFadeOutNeedleAction(int rowIndex, FadeOutBorder fadeOutBorder)
    {
        FormNeedleAction needleAction = fadeOutBorder.NeedleAction;
        Form currentForm = dataReferences.CurrentForm;
        NeedleActionId[] array = currentForm.NeedleActionFront(rowIndex);
        NeedleActionId[] array2 = currentForm.NeedleActionRear(rowIndex);
        SystemModificationKind[] array3 = currentForm.SystemModificationFront(rowIndex);
        SystemModificationKind[] array4 = currentForm.SystemModificationRear(rowIndex);
        ushort[] array5 = currentForm.NeedleKeOffsetX(rowIndex);
        ushort[] array6 = currentForm.NeedleKeOffsetY(rowIndex);
        KeKey16[] array7 = currentForm.NeedleKeKey(rowIndex);
        int[] array8 = currentForm.NeedleActionZIndex(rowIndex);
        SymbolId[] array9 = currentForm.NeedleSymbolId(rowIndex);
        Key16[] array10 = currentForm.RasterFadeoutKey(rowIndex);
        JKey16[] array11 = currentForm.JacquardKey(rowIndex);
        int num = shapeElement.ZIndexFadeOut;
        if (num == 0)
        {
            num = Math.Max(1, shapeElement.ZIndex);
        }
        int num2 = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.StartFadeOutColumn : fadeOutBorder.EndFadeoutColumn);
        int num3 = ((fadeOutBorder.DirectionTo == DirectionType.Right) ? fadeOutBorder.EndFadeoutColumn : fadeOutBorder.StartFadeOutColumn);
        if (dataReferences.Is1x1Technic)
        {
            if (fadeOutBorder.DirectionTo == DirectionType.Right)
            {
                ushort num4 = (ushort)((num3 - num2 + 1) * 2);
                num3 = (ushort)(num2 + num4 - 1);
            }
            else
            {
                ushort num5 = (ushort)((num3 - num2 + 1) * 2);
                num2 = num3 - num5 + 1;
            }
        }
        num2 = Math.Max(0, num2);
        num3 = Math.Min(dataReferences.TargetWidth - 1, num3);
        // After clamping, a span that lies fully outside the target leaves the range empty, so
        // nothing is drawn.
        if (num2 > num3)
        {
            return;
        }
        // Counts every column in the span, including skipped ones. In 1x1 technique it decides
        // which half of each doubled column pair is the non-armed one.
        int num6 = 0;
        for (int i = num2; i <= num3 && i < dataReferences.TargetWidth; i++)
        {
            if (true /* other version: array[i] != NeedleActionId.KnitCenterFront */ && (array11[i].Key == 0 || array11[i].Key == JKey16.SpecialDontInsertFadeOutJacquardKey.Key) && array8[i] <= num)
            {
                array[i] = needleAction.Front;
                array2[i] = needleAction.Rear;
                array3[i] = SystemModificationKind.None;
                array4[i] = SystemModificationKind.None;
                // In 1x1 technique every second column of the span, counted from its low end, is
                // overwritten with a non-armed knit. Only the even-numbered columns carry the
                // chosen action.
                if (dataReferences.Is1x1Technic && num6 % 2 == 1)
                {
                    // other version: array[i] = NeedleActionId.TechnicKnitRightNonArmed;
                    // other version: array2[i] = NeedleActionId.TechnicKnitRightNonArmed;
                }
                array9[i] = SymbolId.None;
                array7[i] = KeKey16.Empty;
                array5[i] = ushort.MaxValue;
                array6[i] = ushort.MaxValue;
                array8[i] = num;
                array10[i] = fadeOutBorder.ReferenceShapeLine.Key;
            }
            num6++;
        }
    }
}
