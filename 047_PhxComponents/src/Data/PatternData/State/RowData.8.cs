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
            if (false /* NeedleDataKind.VisualSymbolValue == valueKind: other version, no such member here */)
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

                // other version: case NeedleDataKind.FormBorderColorKeyValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultFormBorderColorKeyValue);
                    // break;

                // other version: case NeedleDataKind.FormMarkKeyValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultFormMarkKeyValue);
                    // break;

                // other version: case NeedleDataKind.KeKeyValue: (no such kind here)
                    // ((NeedleDataBase<KeKey16>)array).Insert(spans, defaultNeedleData.DefaultKeKeyValue);
                    // break;

                // other version: case NeedleDataKind.RasterFadeoutKeyValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultRasterFadeoutKeyValue);
                    // break;

                // other version: case NeedleDataKind.RasterFormKeyValue: (no such kind here)
                    // ((NeedleDataBase<FKey32>)array).Insert(spans, defaultNeedleData.DefaultRasterFormKeyValue);
                    // break;

                // other version: case NeedleDataKind.StitchLengthIndexFrontValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultStitchLengthIndexFrontValue);
                    // break;

                // other version: case NeedleDataKind.StitchLengthIndexRearValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(rearSpans, defaultNeedleData.DefaultStitchLengthIndexRearValue);
                    // break;

                case NeedleDataKind.NeedleActionFront:
                    ((NeedleDataBase<NeedleActionId>)array).Insert(spans, defaultNeedleData.DefaultNeedleActionFrontValue);
                    break;

                case NeedleDataKind.NeedleActionRear:
                    ((NeedleDataBase<NeedleActionId>)array).Insert(rearSpans, defaultNeedleData.DefaultNeedleActionRearValue);
                    break;

                // other version: case NeedleDataKind.KeOffsetXValue: (no such kind here)
                    // ((NeedleDataBase<UInt16>)array).Insert(spans, defaultNeedleData.DefaultKeOffsetXValue);
                    // break;

                // other version: case NeedleDataKind.KeOffsetYValue: (no such kind here)
                    // ((NeedleDataBase<UInt16>)array).Insert(spans, defaultNeedleData.DefaultKeOffsetYValue);
                    // break;

                // other version: case NeedleDataKind.CaOffsetXValue: (no such kind here)
                    // ((NeedleDataBase<UInt16>)array).Insert(spans, defaultNeedleData.DefaultCaOffsetXValue);
                    // break;

                // other version: case NeedleDataKind.CaOffsetYValue: (no such kind here)
                    // ((NeedleDataBase<UInt16>)array).Insert(spans, defaultNeedleData.DefaultCaOffsetYValue);
                    // break;

                case NeedleDataKind.StitchLengthSecondFront:
                    ((NeedleDataBase<StitchLengthSecondKind>)array).Insert(spans, defaultNeedleData.DefaultStitchLengthSecondFrontValue);
                    break;

                case NeedleDataKind.StitchLengthSecondRear:
                    ((NeedleDataBase<StitchLengthSecondKind>)array).Insert(rearSpans, defaultNeedleData.DefaultStitchLengthSecondRearValue);
                    break;

                case NeedleDataKind.NeedleAllocationFront:
                    ((NeedleDataBase<NeedleAllocationId>)array).Insert(spans, defaultNeedleData.DefaultNeedleAllocationValue);
                    break;

                case NeedleDataKind.NeedleAllocationRear:
                    ((NeedleDataBase<NeedleAllocationId>)array).Insert(rearSpans, defaultNeedleData.DefaultNeedleAllocationValue);
                    break;

                // NeedleAllocationRear2 uses the unshifted spans while NeedleAllocationRear and
                // NeedleAllocationRear3 use rearSpans.
                // other version: case NeedleDataKind.NeedleAllocationRear2: (no such kind here)
                    // ((NeedleDataBase<NeedleAllocationId>)array).Insert(spans, defaultNeedleData.DefaultNeedleAllocationValue);
                    // break;

                // other version: case NeedleDataKind.NeedleAllocationRear3: (no such kind here)
                    // ((NeedleDataBase<NeedleAllocationId>)array).Insert(rearSpans, defaultNeedleData.DefaultNeedleAllocationValue);
                    // break;

                // other version: case NeedleDataKind.SystemModificationFrontValue: (no such kind here)
                    // ((NeedleDataBase<SystemModificationKind>)array).Insert(spans, defaultNeedleData.DefaultSystemModificationFrontValue);
                    // break;

                // other version: case NeedleDataKind.SystemModificationRearValue: (no such kind here)
                    // ((NeedleDataBase<SystemModificationKind>)array).Insert(rearSpans, defaultNeedleData.DefaultSystemModificationRearValue);
                    // break;

                case NeedleDataKind.FormModuleKey:
                    ((NeedleDataBase<KeKey16>)array).Insert(spans, defaultNeedleData.DefaultFormModuleKey);
                    break;

                case NeedleDataKind.FormModuleKeyL1:
                    ((NeedleDataBase<KeKey16>)array).Insert(spans, defaultNeedleData.DefaultFormModuleKeyL1);
                    break;

                // other version: case NeedleDataKind.DeleteFlagsValue: (no such kind here)
                    // ((NeedleDataBase<DeleteFlags>)array).Insert(spans, defaultNeedleData.DefaultDeleteFlagsValue);
                    // break;

                // other version: case NeedleDataKind.FormFlagsValue: (no such kind here)
                    // ((NeedleDataBase<FormFlags>)array).Insert(spans, defaultNeedleData.DefaultFormFlagsValue);
                    // break;

                // other version: case NeedleDataKind.FormFlagsL1Value: (no such kind here)
                    // ((NeedleDataBase<FormFlags>)array).Insert(spans, defaultNeedleData.DefaultFormFlagsL1Value);
                    // break;

                case NeedleDataKind.TransferBlocking:
                    ((NeedleDataBase<byte>)array).Insert(spans, defaultNeedleData.DefaultTransferBlockingValue);
                    break;

                case NeedleDataKind.ProtectionFlag:
                    ((NeedleDataBase<byte>)array).Insert(spans, defaultNeedleData.DefaultProtectionFlagValue);
                    break;

                case NeedleDataKind.ChangedFlag:
                    ((NeedleDataBase<byte>)array).Insert(spans, defaultNeedleData.DefaultChangedFlagValue);
                    break;

                // other version: case NeedleDataKind.JacquardKeyValue: (no such kind here)
                    // ((NeedleDataBase<JKey16>)array).Insert(spans, defaultNeedleData.DefaultJacquardKeyValue);
                    // break;

                // other version: case NeedleDataKind.YcDefinitionColorKeyFrontValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultYcDefinitionColorKeyFrontValue);
                    // break;

                // other version: case NeedleDataKind.YcDefinitionColorKeyRearValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(rearSpans, defaultNeedleData.DefaultYcDefinitionColorKeyRearValue);
                    // break;

                case NeedleDataKind.TechnicInsertion:
                    ((NeedleDataBase<byte>)array).Insert(spans, defaultNeedleData.DefaultTechnicInsertionValue);
                    break;

                // other version: case NeedleDataKind.ExpandFlagValue: (no such kind here)
                    // ((NeedleDataBase<ExpandFlags>)array).Insert(spans, defaultNeedleData.DefaultExpandFlagValue);
                    // break;

                // other version: case NeedleDataKind.FormPieceSeparationValue: (no such kind here)
                    // ((NeedleDataBase<FormPieceSeparationFlags>)array).Insert(spans, defaultNeedleData.DefaultFormPieceSeparationValue);
                    // break;

                // All three selection buffers are reset to Unselected directly instead of to a
                // value from DefaultNeedleData.
                // other version: case NeedleDataKind.SelectionValue: (no such kind here)
                // other version: case NeedleDataKind.SelectionValueRycBufferSl: (no such kind here)
                // other version: case NeedleDataKind.SelectionValueRycBufferSr: (no such kind here)
                    // ((NeedleDataBase<SelectionKind>)array).Insert(spans, SelectionKind.None);
                    // break;

                case NeedleDataKind.SourceRow:
                    ((NeedleDataBase<uint>)array).Insert(spans, defaultNeedleData.DefaultSourceRowValue);
                    break;

                case NeedleDataKind.SourceNeedle:
                    ((NeedleDataBase<ushort>)array).Insert(spans, defaultNeedleData.DefaultSourceNeedleValue);
                    break;

                case NeedleDataKind.Transparency:
                    ((NeedleDataBase<NeedleTransparency>)array).Insert(spans, defaultNeedleData.DefaultTransparencyValue);
                    break;

                // other version: case NeedleDataKind.RangeMarkValue: (no such kind here)
                    // ((NeedleDataBase<NeedleRangeMark>)array).Insert(spans, defaultNeedleData.DefaultRangeMarkValue);
                    // break;

                // Only the Sl buffer of the range marks has a case here.
                // other version: case NeedleDataKind.RangeMarkValueRycBufferSl: (no such kind here)
                    // ((NeedleDataBase<NeedleRangeMark>)array).Insert(spans, defaultNeedleData.DefaultRangeMarkValue);
                    // break;

                // other version: case NeedleDataKind.ShapeLineKeyRightValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultShapeLineKeyRightValue);
                    // break;

                // other version: case NeedleDataKind.ShapeLineKeyTopValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultShapeLineKeyTopValue);
                    // break;

                // other version: case NeedleDataKind.ShapeLineKeyBottomValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultShapeLineKeyBottomValue);
                    // break;

                // other version: case NeedleDataKind.YarnAreaValue: (no such kind here)
                    // ((NeedleDataBase<UInt32>)array).Insert(spans, defaultNeedleData.DefaultYarnAreaValue);
                    // break;

                // other version: case NeedleDataKind.DesignVisualRowValue: (no such kind here)
                    // ((NeedleDataBase<int>)array).Insert(spans, defaultNeedleData.DefaultDesignVisualRowValue);
                    // break;

                // other version: case NeedleDataKind.WarpYcColorKeyValue: (no such kind here)
                    // ((NeedleDataBase<Key16>)array).Insert(spans, defaultNeedleData.DefaultWarpYcColorKeyValue);
                    // break;

                // other version: case NeedleDataKind.WarpRotationValue: (no such kind here)
                    // ((NeedleDataBase<WarpRotationKind>)array).Insert(spans, defaultNeedleData.DefaultWarpRotationValue);
                    // break;

                // other version: case NeedleDataKind.RowLayerValue: (no such kind here)
                    // ((NeedleDataBase<KwLayer>)array).Insert(spans, defaultNeedleData.DefaultRowLayerValue);
                    // break;

                // other version: case NeedleDataKind.DistortionValue: (no such kind here)
                    // ((NeedleDataBase<uint>)array).Insert(spans, defaultNeedleData.DefaultDistortionsValue);
                    // break;
            }

            usedNeedleData[valueKind] = (NeedleDataBase)array;
        }

        // This is set only after every data kind has been updated, so the symbol view is refreshed
        // from the complete set of restored data.
        isVisualSymbolBufferDirty = true;
    }
}
