/*
 * Inserts needles filled with default values into the used needle-data layers of this row, at the
 * given positions. The position list is split into runs of consecutive indices, and each run is
 * inserted as one block per layer. Several rear layers are inserted at an index shifted by the
 * row's rear racking value when considerRacking is set. Each layer is fetched through
 * GetOrDefault, made writable, grown with the matching default from the parent state's
 * DefaultNeedleData, and stored back into usedNeedleData. The visual-symbol layer gets no insert
 * and is only marked dirty at the end.
 */
using System;
using System.Collections.Generic;


namespace Phx.Components.Data.PatternData.State {

    /// <summary>
    /// Current needle states of a row.
    /// </summary>
    internal partial class RowData : IRowData, IDataContractRef, IDataContract {

        /// <summary>
        /// Marked obsolete, so callers get a compiler warning. Only runs of ascending, consecutive
        /// values in positions are grouped into one insert. considerRacking only changes the index
        /// used by the rear layers that take positionRear.
        /// </summary>
        [Obsolete]
        public void UndoRemoveNeedlesOLD(List<int> positions, bool considerRacking) {
            // Defaults are read once from the parent state and reused for every run and every
            // layer.
            var defaults = this.parentState.DefaultNeedleData;
            // The used kinds are copied into an array before the loops, because the inner loop
            // writes back into usedNeedleData under each kind. Iterating this snapshot avoids
            // enumerating the collection that is being assigned to.
            var usedNeedleProperties = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(usedNeedleProperties, 0);

            // There is no increment here: the index moves on by the length of each run at the
            // bottom of the body. An empty list skips the loop but still sets the dirty flag.
            for (int i = 0; i < positions.Count;) {
                int position = positions[i];

                // The rear index starts equal to the front index and moves only when racking
                // applies.
                int positionRear = positions[i];
                int count = 1;
                // Extends count while each next entry is exactly one more than the one before it.
                // Example: positions 3,4,5,9 give a run at 3 with count 3, then a run at 9 with
                // count 1. A descending list such as 5,4,3 gives three runs of one.
                for (; i + count < positions.Count; count++) {
                    if (positions[i + count - 1] != positions[i + count] - 1) {
                        break;
                    }
                }

                // Racking is read from this row's control data again for every run. A rear value
                // without a value leaves positionRear equal to position.
                if (considerRacking) {
                    var rackingRear = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
                    if (rackingRear.Value.HasValue) {
                        // Example: a run at 10 with a rear racking of 2 is inserted at 8 in the
                        // layers that use positionRear, while the other layers insert at 10.
                        positionRear -= rackingRear.Value.Value;
                    }
                }

                // Every used kind receives the same run, each at its own index. Kinds with no case
                // below are still made writable and stored back, without an insert.
                foreach (var needleDataKind in usedNeedleProperties) {
                    // The visual-symbol layer gets no insert and is not written back. The dirty
                    // flag set after the loops covers it.
                    if (needleDataKind == NeedleDataKind.VisualSymbol) {
                        continue;
                    }
                    // GetWriteable returns the instance to change. It is stored back below so that
                    // the row keeps the object that received the insert.
                    var data = this.GetOrDefault(needleDataKind).GetWriteable();
                    // Each case casts to the element type of that kind's layer and inserts count
                    // copies of its default at the run start. An object with another element type
                    // makes the cast throw.
                    switch (needleDataKind) {
                        case NeedleDataKind.SymbolId:
                            ((NeedleDataBase<SymbolId>)data).Insert(position, count, defaults.DefaultSymbolIdValue);
                            break;
                        case NeedleDataKind.ColorIndexFront:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultColorIndexFrontValue);
                            break;
                        // Rear colour indices use positionRear, so with racking they land at the
                        // shifted index.
                        case NeedleDataKind.ColorIndexRear:
                            ((NeedleDataBase<Key16>)data).Insert(positionRear, count, defaults.DefaultColorIndexRearValue);
                            break;
                        // other version: case NeedleDataKind.FormFrontBorderLineColorKey: (no such kind here)
                            // ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultFormBorderColorKeyValue);
                            // break;
                        case NeedleDataKind.FormMarkKey:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultFormMarkKeyValue);
                            break;
                        // KeKey and the two form module keys use KeKey16 rather than Key16, so
                        // their casts differ from the other key layers.
                        case NeedleDataKind.KeKey:
                            ((NeedleDataBase<KeKey16>)data).Insert(position, count, defaults.DefaultKeKeyValue);
                            break;
                        // The fadeout key takes its default from the raster fadeout field of
                        // DefaultNeedleData.
                        case NeedleDataKind.FormFadeoutKey:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultRasterFadeoutKeyValue);
                            break;
                        // The reference key is the only FKey32 layer and takes the raster form key
                        // default.
                        case NeedleDataKind.FormReferenceKey:
                            ((NeedleDataBase<FKey32>)data).Insert(position, count, defaults.DefaultRasterFormKeyValue);
                            break;
                        case NeedleDataKind.StitchLengthIndexFront:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultStitchLengthIndexFrontValue);
                            break;
                        // Rear stitch length indices are inserted at positionRear, like the rear
                        // colour indices.
                        case NeedleDataKind.StitchLengthIndexRear:
                            ((NeedleDataBase<Key16>)data).Insert(positionRear, count, defaults.DefaultStitchLengthIndexRearValue);
                            break;
                        case NeedleDataKind.NeedleActionFront:
                            ((NeedleDataBase<NeedleActionId>)data).Insert(position, count, defaults.DefaultNeedleActionFrontValue);
                            break;
                        // Rear needle actions are inserted at positionRear, with their own rear
                        // default.
                        case NeedleDataKind.NeedleActionRear:
                            ((NeedleDataBase<NeedleActionId>)data).Insert(positionRear, count, defaults.DefaultNeedleActionRearValue);
                            break;
                        // The four offset layers store ushort values, each with its own default.
                        case NeedleDataKind.KeOffsetX:
                            ((NeedleDataBase<ushort>)data).Insert(position, count, defaults.DefaultKeOffsetXValue);
                            break;
                        case NeedleDataKind.KeOffsetY:
                            ((NeedleDataBase<ushort>)data).Insert(position, count, defaults.DefaultKeOffsetYValue);
                            break;
                        case NeedleDataKind.CaOffsetX:
                            ((NeedleDataBase<ushort>)data).Insert(position, count, defaults.DefaultCaOffsetXValue);
                            break;
                        case NeedleDataKind.CaOffsetY:
                            ((NeedleDataBase<ushort>)data).Insert(position, count, defaults.DefaultCaOffsetYValue);
                            break;
                        case NeedleDataKind.StitchLengthSecondFront:
                            ((NeedleDataBase<StitchLengthSecondKind>)data).Insert(position, count, defaults.DefaultStitchLengthSecondFrontValue);
                            break;
                        case NeedleDataKind.StitchLengthSecondRear:
                            ((NeedleDataBase<StitchLengthSecondKind>)data).Insert(positionRear, count, defaults.DefaultStitchLengthSecondRearValue);
                            break;
                        // Front and rear allocation share one default,
                        // DefaultNeedleAllocationValue, and differ only in the index used.
                        case NeedleDataKind.NeedleAllocationFront:
                            ((NeedleDataBase<NeedleAllocationId>)data).Insert(position, count, defaults.DefaultNeedleAllocationValue);
                            break;
                        case NeedleDataKind.NeedleAllocationRear:
                            ((NeedleDataBase<NeedleAllocationId>)data).Insert(positionRear, count, defaults.DefaultNeedleAllocationValue);
                            break;
                        // other version: case NeedleDataKind.NeedleAllocationKeFront: (no such kind here)
                            // ((NeedleDataBase<NeedleAllocationId>)data).Insert(position, count, defaults.DefaultNeedleAllocationValue);
                            // break;
                        // other version: case NeedleDataKind.NeedleAllocationKeRear: (no such kind here)
                            // ((NeedleDataBase<NeedleAllocationId>)data).Insert(positionRear, count, defaults.DefaultNeedleAllocationValue);
                            // break;
                        case NeedleDataKind.SystemModificationFront:
                            ((NeedleDataBase<SystemModificationKind>)data).Insert(position, count, defaults.DefaultSystemModificationFrontValue);
                            break;
                        case NeedleDataKind.SystemModificationRear:
                            ((NeedleDataBase<SystemModificationKind>)data).Insert(position, count, defaults.DefaultSystemModificationRearValue);
                            break;
                        case NeedleDataKind.FormModuleKey:
                            ((NeedleDataBase<KeKey16>)data).Insert(position, count, defaults.DefaultFormModuleKey);
                            break;
                        case NeedleDataKind.FormModuleKeyL1:
                            ((NeedleDataBase<KeKey16>)data).Insert(position, count, defaults.DefaultFormModuleKeyL1);
                            break;
                        // Delete flags, form flags and form flags of the second level are
                        // flag-typed layers, each with its own default.
                        case NeedleDataKind.DeleteFlags:
                            ((NeedleDataBase<DeleteFlags>)data).Insert(position, count, defaults.DefaultDeleteFlagsValue);
                            break;
                        case NeedleDataKind.FormFlags:
                            ((NeedleDataBase<FormFlags>)data).Insert(position, count, defaults.DefaultFormFlagsValue);
                            break;
                        case NeedleDataKind.FormFlagsL1:
                            ((NeedleDataBase<FormFlags>)data).Insert(position, count, defaults.DefaultFormFlagsL1Value);
                            break;
                        // Transfer blocking, protection and changed flags are byte layers, each
                        // with its own default.
                        case NeedleDataKind.TransferBlocking:
                            ((NeedleDataBase<byte>)data).Insert(position, count, defaults.DefaultTransferBlockingValue);
                            break;
                        case NeedleDataKind.ProtectionFlag:
                            ((NeedleDataBase<byte>)data).Insert(position, count, defaults.DefaultProtectionFlagValue);
                            break;
                        case NeedleDataKind.ChangedFlag:
                            ((NeedleDataBase<byte>)data).Insert(position, count, defaults.DefaultChangedFlagValue);
                            break;
                        case NeedleDataKind.JacquardKey:
                            ((NeedleDataBase<JKey16>)data).Insert(position, count, defaults.DefaultJacquardKeyValue);
                            break;
                        case NeedleDataKind.YcDefinitionColorKeyFront:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultYcDefinitionColorKeyFrontValue);
                            break;
                        case NeedleDataKind.YcDefinitionColorKeyRear:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultYcDefinitionColorKeyRearValue);
                            break;
                        case NeedleDataKind.TechnicInsertion:
                            ((NeedleDataBase<byte>)data).Insert(position, count, defaults.DefaultTechnicInsertionValue);
                            break;
                        case NeedleDataKind.ExpandFlags:
                            ((NeedleDataBase<ExpandFlags>)data).Insert(position, count, defaults.DefaultExpandFlagValue);
                            break;
                        case NeedleDataKind.FormPieceSeparation:
                            ((NeedleDataBase<FormPieceSeparationFlags>)data).Insert(position, count, defaults.DefaultFormPieceSeparationValue);
                            break;
                        // Selection layers always receive SelectionKind.None rather than a
                        // configurable default, so re-inserted needles are never selected.
                        // other version: case NeedleDataKind.SelectionFlags: (no such kind here)
                        // other version: case NeedleDataKind.SelectionFlagsL1: (no such kind here)
                        // other version: case NeedleDataKind.SelectionFlagsL2: (no such kind here)
                            // ((NeedleDataBase<SelectionKind>)data).Insert(position, count, SelectionKind.None);
                            // break;
                        case NeedleDataKind.SourceRow:
                            ((NeedleDataBase<uint>)data).Insert(position, count, defaults.DefaultSourceRowValue);
                            break;
                        // The source needle is stored as ushort, unlike the uint source row
                        // handled just above.
                        case NeedleDataKind.SourceNeedle:
                            ((NeedleDataBase<ushort>)data).Insert(position, count, defaults.DefaultSourceNeedleValue);
                            break;
                        case NeedleDataKind.Transparency:
                            ((NeedleDataBase<NeedleTransparency>)data).Insert(position, count, defaults.DefaultTransparencyValue);
                            break;
                        case NeedleDataKind.NeedleRangeMarks:
                            ((NeedleDataBase<NeedleRangeMark>)data).Insert(position, count, defaults.DefaultRangeMarkValue);
                            break;
                        // The four shape line keys are Key16 layers that all insert at the front
                        // index.
                        case NeedleDataKind.ShapeLineKeyLeft:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultShapeLineKeyLeftValue);
                            break;
                        case NeedleDataKind.ShapeLineKeyRight:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultShapeLineKeyRightValue);
                            break;
                        case NeedleDataKind.ShapeLineKeyTop:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultShapeLineKeyTopValue);
                            break;
                        case NeedleDataKind.ShapeLineKeyBottom:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultShapeLineKeyBottomValue);
                            break;
                        case NeedleDataKind.YarnArea:
                            ((NeedleDataBase<uint>)data).Insert(position, count, defaults.DefaultYarnAreaValue);
                            break;
                        // The design visual row is stored as int, unlike the uint yarn area and
                        // distortions layers.
                        case NeedleDataKind.DesignVisualRow:
                            ((NeedleDataBase<int>)data).Insert(position, count, defaults.DefaultDesignVisualRowValue);
                            break;
                        case NeedleDataKind.WarpYcColorKey:
                            ((NeedleDataBase<Key16>)data).Insert(position, count, defaults.DefaultWarpYcColorKeyValue);
                            break;
                        case NeedleDataKind.WarpRotation:
                            ((NeedleDataBase<WarpRotationKind>)data).Insert(position, count, defaults.DefaultWarpRotationValue);
                            break;
                        // The row layer kind stores KwLayer values.
                        case NeedleDataKind.RowLayer:
                            ((NeedleDataBase<KwLayer>)data).Insert(position, count, defaults.DefaultRowLayerValue);
                            break;
                        case NeedleDataKind.Distortions:
                            ((NeedleDataBase<uint>)data).Insert(position, count, defaults.DefaultDistortionsValue);
                            break;
                    }

                    // Runs for every kind in the snapshot except VisualSymbol, including kinds
                    // with no case, so usedNeedleData ends up holding the writable instance for
                    // each of them.
                    this.usedNeedleData[needleDataKind] = (NeedleDataBase)data;
                }

                // Skips past the run just inserted. count starts at 1, so the outer loop always
                // advances.
                i += count;
            }

            // Set once after all runs, also when positions is empty, so readers of the
            // visual-symbol buffer see it as stale after the other layers changed.
            this.isVisualSymbolBufferDirty = true;
        }
    }
}
