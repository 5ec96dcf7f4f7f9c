using System;
using System.Collections.Generic;


namespace Phx.Components.Data.PatternData.State;

internal partial class RowData : IRowData, IDataContractRef, IDataContract
{
    /// <summary>
    ///     Inserts logical default needle data at the given needle positions.
    /// </summary>
    /// <param name="positions">The positions of the undone needles.</param>
    /// <param name="considerRacking">Whether weft racking should be considered. Note that for rows that are not in the
    /// "rear" section, the resetting code is the same for front and rear needles.</param>
    public void UndoRemoveNeedles(List<int> positions, bool considerRacking)
    {
        DefaultNeedleData defaultNeedleData = parentState.DefaultNeedleData;

        // The kinds are copied into an array first because the loop below assigns
        // usedNeedleData[valueKind], and changing a Dictionary while enumerating its Keys throws.
        var usedKinds = new NeedleDataKind[usedNeedleData.Keys.Count];
        usedNeedleData.Keys.CopyTo(usedKinds, 0);

        // Without racking, or when the rear racking value has no value, the offset stays 0 and
        // rearSpans matches spans exactly. This is why front and rear needles are reset the same
        // way outside the rear section.
        int offset = 0;
        if (considerRacking)
        {
            IControlDataRackingRearValue rackingValue = (IControlDataRackingRearValue)GetOrDefault(ControlDataKind.RackingRearValue);
            if (rackingValue.Value.HasValue)
            {
                offset = rackingValue.Value!.Value;
            }
        }

        int it = 0;

        var spans = new List<PhxSpan<int>>();
        var rearSpans = new List<PhxSpan<int>>();
        // The positions are grouped into runs of consecutive values, for example [3, 4, 5, 9, 10]
        // gives the spans (3, 3) and (9, 2). This assumes ascending order. Unsorted or duplicate
        // entries are not merged, so [5, 4] gives two spans of length 1. An empty list gives no
        // spans, and every Insert below then receives an empty list.
        while (it < positions.Count)
        {
            int sequenceLength = 1;
            int frontPosition = positions[it];
            while (it + sequenceLength < positions.Count)
            {
                // We actually encountered a gap in the sequence

                if (positions[it + sequenceLength - 1] != positions[it + sequenceLength] - 1)
                {
                    break;
                }

                ++sequenceLength;
            }

            spans.Add(new PhxSpan<int>(frontPosition, sequenceLength));
            // Rear spans use the same lengths as the front spans but start offset needles lower.
            // With offset 2, a front run (10, 3) becomes the rear run (8, 3), so rear-bed data
            // lands where the racked rear needles face the restored front ones.
            rearSpans.Add(new PhxSpan<int>(frontPosition - offset, sequenceLength));

            it += sequenceLength;
        }

        foreach (NeedleDataKind valueKind in usedKinds)
        {
            // The visual symbol buffer is not refilled here. It is rebuilt from the other data
            // once isVisualSymbolBufferDirty is set at the end of the method.
            if (NeedleDataKind.VisualSymbolValue == valueKind)
            {
                continue;
            }

            // The result of GetWriteable is stored back under the same kind after the switch, so
            // the row keeps the instance that received the inserts.
            INeedleDataBaseRw array = GetOrDefault(valueKind).GetWriteable();
            // Each case casts to the element type stored for that kind and inserts that kind's
            // default. The kinds that pass rearSpans are the rear-bed ones, and they follow the
            // racking offset. A kind that matches no case is still written back, but nothing is
            // inserted into it, so its length will differ from the other arrays.
            switch (valueKind)
            {
                case NeedleDataKind.SymbolId:
                    ((NeedleDataBase<SymbolId>)array).Insert(spans, defaultNeedleData.DefaultSymbolIdValue);
                    break;

                case NeedleDataKind.ColorIndexFront:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultColorIndexFrontValue);
                    break;

                case NeedleDataKind.ColorIndexRear:
                    ((NeedleDataBase<Key16>)array).Insert(rearSpans, defaultNeedleData.DefaultColorIndexRearValue);
                    break;

                case NeedleDataKind.FormBorderColorKeyValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultFormBorderColorKeyValue);
                    break;

                case NeedleDataKind.FormMarkKeyValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultFormMarkKeyValue);
                    break;

                case NeedleDataKind.KeKeyValue:
                    ((NeedleDataBase<KeKey16>)array).Insert(spans, defaultNeedleData.DefaultKeKeyValue);
                    break;

                case NeedleDataKind.RasterFadeoutKeyValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultRasterFadeoutKeyValue);
                    break;

                case NeedleDataKind.RasterFormKeyValue:
                    ((NeedleDataBase<FKey32>)array).Insert(spans, defaultNeedleData.DefaultRasterFormKeyValue);
                    break;

                case NeedleDataKind.StitchLengthIndexFrontValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultStitchLengthIndexFrontValue);
                    break;

                case NeedleDataKind.StitchLengthIndexRearValue:
                    ((NeedleDataBase<Key16>)array).Insert(rearSpans, defaultNeedleData.DefaultStitchLengthIndexRearValue);
                    break;

                case NeedleDataKind.NeedleActionFront:
                    ((NeedleDataBase<NeedleActionId>)array).Insert(spans, defaultNeedleData.DefaultNeedleActionFrontValue);
                    break;

                case NeedleDataKind.NeedleActionRear:
                    ((NeedleDataBase<NeedleActionId>)array).Insert(rearSpans, defaultNeedleData.DefaultNeedleActionRearValue);
                    break;

                case NeedleDataKind.KeOffsetXValue:
                    ((NeedleDataBase<UInt16>)array).Insert(spans, defaultNeedleData.DefaultKeOffsetXValue);
                    break;

                case NeedleDataKind.KeOffsetYValue:
                    ((NeedleDataBase<UInt16>)array).Insert(spans, defaultNeedleData.DefaultKeOffsetYValue);
                    break;

                case NeedleDataKind.CaOffsetXValue:
                    ((NeedleDataBase<UInt16>)array).Insert(spans, defaultNeedleData.DefaultCaOffsetXValue);
                    break;

                case NeedleDataKind.CaOffsetYValue:
                    ((NeedleDataBase<UInt16>)array).Insert(spans, defaultNeedleData.DefaultCaOffsetYValue);
                    break;

                case NeedleDataKind.StitchLengthSecondFront:
                    ((NeedleDataBase<StitchLengthSecondKind>)array).Insert(spans, defaultNeedleData.DefaultStitchLengthSecondFrontValue);
                    break;

                // The rear kind is filled with the front default value,
                // DefaultStitchLengthSecondFrontValue.
                case NeedleDataKind.StitchLengthSecondRear:
                    ((NeedleDataBase<StitchLengthSecondKind>)array).Insert(rearSpans, defaultNeedleData.DefaultStitchLengthSecondFrontValue);
                    break;

                case NeedleDataKind.NeedleAllocationFront:
                    ((NeedleDataBase<NeedleAllocationId>)array).Insert(spans, defaultNeedleData.DefaultNeedleAllocationValue);
                    break;

                case NeedleDataKind.NeedleAllocationRear:
                    ((NeedleDataBase<NeedleAllocationId>)array).Insert(rearSpans, defaultNeedleData.DefaultNeedleAllocationValue);
                    break;

                // NeedleAllocationRear2 uses the unshifted spans while NeedleAllocationRear and
                // NeedleAllocationRear3 use rearSpans.
                case NeedleDataKind.NeedleAllocationRear2:
                    ((NeedleDataBase<NeedleAllocationId>)array).Insert(spans, defaultNeedleData.DefaultNeedleAllocationValue);
                    break;

                case NeedleDataKind.NeedleAllocationRear3:
                    ((NeedleDataBase<NeedleAllocationId>)array).Insert(rearSpans, defaultNeedleData.DefaultNeedleAllocationValue);
                    break;

                case NeedleDataKind.SystemModificationFrontValue:
                    ((NeedleDataBase<SystemModificationKind>)array).Insert(spans, defaultNeedleData.DefaultSystemModificationFrontValue);
                    break;

                case NeedleDataKind.SystemModificationRearValue:
                    ((NeedleDataBase<SystemModificationKind>)array).Insert(rearSpans, defaultNeedleData.DefaultSystemModificationRearValue);
                    break;

                case NeedleDataKind.FormModuleKey:
                    ((NeedleDataBase<KeKey16>)array).Insert(spans, defaultNeedleData.DefaultFormModuleKey);
                    break;

                case NeedleDataKind.FormModuleKeyL1:
                    ((NeedleDataBase<KeKey16>)array).Insert(spans, defaultNeedleData.DefaultFormModuleKeyL1);
                    break;

                case NeedleDataKind.DeleteFlagsValue:
                    ((NeedleDataBase<DeleteFlags>)array).Insert(spans, defaultNeedleData.DefaultDeleteFlagsValue);
                    break;

                case NeedleDataKind.FormFlagsValue:
                    ((NeedleDataBase<FormFlags>)array).Insert(spans, defaultNeedleData.DefaultFormFlagsValue);
                    break;

                case NeedleDataKind.FormFlagsL1Value:
                    ((NeedleDataBase<FormFlags>)array).Insert(spans, defaultNeedleData.DefaultFormFlagsL1Value);
                    break;

                case NeedleDataKind.TransferBlocking:
                    ((NeedleDataBase<byte>)array).Insert(spans, defaultNeedleData.DefaultTransferBlockingValue);
                    break;

                case NeedleDataKind.ProtectionFlag:
                    ((NeedleDataBase<byte>)array).Insert(spans, defaultNeedleData.DefaultProtectionFlagValue);
                    break;

                case NeedleDataKind.ChangedFlag:
                    ((NeedleDataBase<byte>)array).Insert(spans, defaultNeedleData.DefaultChangedFlagValue);
                    break;

                case NeedleDataKind.JacquardKeyValue:
                    ((NeedleDataBase<JKey16>)array).Insert(spans, defaultNeedleData.DefaultJacquardKeyValue);
                    break;

                case NeedleDataKind.YcDefinitionColorKeyFrontValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultYcDefinitionColorKeyFrontValue);
                    break;

                case NeedleDataKind.YcDefinitionColorKeyRearValue:
                    ((NeedleDataBase<Key16>)array).Insert(rearSpans, defaultNeedleData.DefaultYcDefinitionColorKeyRearValue);
                    break;

                case NeedleDataKind.TechnicInsertion:
                    ((NeedleDataBase<byte>)array).Insert(spans, defaultNeedleData.DefaultTechnicInsertionValue);
                    break;

                case NeedleDataKind.ExpandFlagValue:
                    ((NeedleDataBase<ExpandFlags>)array).Insert(spans, defaultNeedleData.DefaultExpandFlagValue);
                    break;

                case NeedleDataKind.FormPieceSeparationValue:
                    ((NeedleDataBase<FormPieceSeparationFlags>)array).Insert(spans, defaultNeedleData.DefaultFormPieceSeparationValue);
                    break;

                // All three selection buffers are reset to Unselected directly instead of to a
                // value from DefaultNeedleData.
                case NeedleDataKind.SelectionValue:
                case NeedleDataKind.SelectionValueRycBufferSl:
                case NeedleDataKind.SelectionValueRycBufferSr:
                    ((NeedleDataBase<SelectionKind>)array).Insert(spans, SelectionKind.None);
                    break;

                case NeedleDataKind.SourceRow:
                    ((NeedleDataBase<uint>)array).Insert(spans, defaultNeedleData.DefaultSourceRowValue);
                    break;

                case NeedleDataKind.SourceNeedle:
                    ((NeedleDataBase<ushort>)array).Insert(spans, defaultNeedleData.DefaultSourceNeedleValue);
                    break;

                case NeedleDataKind.Transparency:
                    ((NeedleDataBase<NeedleTransparency>)array).Insert(spans, defaultNeedleData.DefaultTransparencyValue);
                    break;

                case NeedleDataKind.RangeMarkValue:
                    ((NeedleDataBase<NeedleRangeMark>)array).Insert(spans, defaultNeedleData.DefaultRangeMarkValue);
                    break;

                // Only the Sl buffer of the range marks has a case here.
                case NeedleDataKind.RangeMarkValueRycBufferSl:
                    ((NeedleDataBase<NeedleRangeMark>)array).Insert(spans, defaultNeedleData.DefaultRangeMarkValue);
                    break;

                case NeedleDataKind.ShapeLineKeyRightValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultShapeLineKeyRightValue);
                    break;

                case NeedleDataKind.ShapeLineKeyTopValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultShapeLineKeyTopValue);
                    break;

                case NeedleDataKind.ShapeLineKeyBottomValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultShapeLineKeyBottomValue);
                    break;

                case NeedleDataKind.YarnAreaValue:
                    ((NeedleDataBase<UInt32>)array).Insert(spans, defaultNeedleData.DefaultYarnAreaValue);
                    break;

                case NeedleDataKind.DesignVisualRowValue:
                    ((NeedleDataBase<int>)array).Insert(spans, defaultNeedleData.DefaultDesignVisualRowValue);
                    break;

                case NeedleDataKind.WarpYcColorKeyValue:
                    ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultWarpYcColorKeyValue);
                    break;

                case NeedleDataKind.WarpRotationValue:
                    ((NeedleDataBase<WarpRotationKind>)array).Insert(spans, defaultNeedleData.DefaultWarpRotationValue);
                    break;

                case NeedleDataKind.RowLayerValue:
                    ((NeedleDataBase<KwLayer>)array).Insert(spans, defaultNeedleData.DefaultRowLayerValue);
                    break;

                case NeedleDataKind.DistortionValue:
                    ((NeedleDataBase<uint>)array).Insert(spans, defaultNeedleData.DefaultDistortionsValue);
                    break;
            }

            usedNeedleData[valueKind] = (NeedleDataBase)array;
        }

        // This is set only after every data kind has been updated, so the symbol view is refreshed
        // from the complete set of restored data.
        isVisualSymbolBufferDirty = true;
    }
}
