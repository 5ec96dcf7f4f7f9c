/*
 * Copies per-needle data arrays from this row into a target row, for a caller-chosen list of
 * needle data kinds, and skips any kind that would only carry the same default value on both
 * sides. Front kinds are copied at the given needle positions. Rear kinds can be shifted by the
 * target row's rear racking offset, and optionally by this row's own rear racking too, with the
 * copied length trimmed so the shifted range keeps its far end. Each kind has its own case. That
 * case reads this row's internal buffer, writes into a writeable form of the target's data through
 * direct array access, and stores the result back on the target. The method works with this row's
 * usedNeedleData and parentState and with the State, IsDefault, GetOrDefault and Set members of
 * the target row.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
    internal partial class RowData : IRowData, IDataContractRef, IDataContract
    {
        /// <summary>
        /// Copies all indicated needle data from this row to the other row
        /// </summary>
        /// <param name="considerRacking">how the rear data should be repositioned considering rear needle rackings</param>
        public void CopyNeedles(int fromNeedle, int toNeedle, int countNeedles, NeedleDataKind[] needleData, ConsiderRacking considerRacking, IRowData targetRow)
        {
            // Rear kinds use these three values instead of the front ones. They start equal to the
            // front values, so with ConsiderRacking.None the rear data is copied at exactly the
            // same positions and length as the front data.
            int toRearNeedle = toNeedle;
            int fromRearNeedle = fromNeedle;
            int countRearNeedles = countNeedles;

            // in this case we have to consider rackings as well and correctly handle all segments outside of fromNeedle and toNeedle.
            if (considerRacking != ConsiderRacking.None)
            {
                // These are upper bounds for the rear copy length, one from the source side and
                // one from the target side. Each starts at countNeedles and is only ever lowered,
                // and the smaller of the two becomes countRearNeedles.
                int maximumLengthFromNeedle = countNeedles;
                int maximumLengthToNeedle = countNeedles;

                // Get the racking offset of the target needles;
                sbyte rearRacking = ((IControlDataRackingRearValue)targetRow.GetOrDefault(ControlDataKind.RackingRearValue)).Value.GetValueOrDefault();

                // The target's rear racking read just above is a signed shift, and a missing value
                // gives 0 through GetValueOrDefault, which leaves the position unchanged.
                // Subtracting it moves the destination start: toNeedle 10 with racking 3 gives 7,
                // and with racking -4 gives 14.
                toRearNeedle = toRearNeedle - rearRacking; // We always want to start correctly within the target pattern, thus we must not use the current needle only - instead of the needle at this position after racking.
                // Clamping only moves the start and leaves the length alone. For example, toNeedle
                // 2 with racking 5 gives -3, which becomes 0. maximumLengthToNeedle then stays at
                // countNeedles, because the check below compares against toNeedle and 0 is not
                // larger.
                toRearNeedle = Math.Max(0, toRearNeedle);  // Prevent negative needles.

                // Only a negative racking makes the shifted start larger than toNeedle. The
                // surplus is taken off the length so the copy still ends where the unshifted range
                // would. With toNeedle 10, racking -4 and countNeedles 20, the start is 14 and the
                // limit 16, so both ranges end before index 30.
                if (toRearNeedle > toNeedle)
                {
                    // Reduce the number of needles to overlap with through the portion at which it would have been copied before reaching the target range based on the target rackings
                    maximumLengthToNeedle = countNeedles - (toRearNeedle - toNeedle);
                }

                // Only SourceAndDestinationPosition also shifts the read position in this row. Any
                // other value besides None shifts just the destination and keeps reading rear data
                // from fromNeedle, so maximumLengthFromNeedle stays at countNeedles in that case.
                if (considerRacking == ConsiderRacking.SourceAndDestinationPosition)
                {
                    // Compensate for differing source fromNeedle.
                    sbyte fromRearRacking = ((IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue)).Value.GetValueOrDefault();
                    // This is the same shift as for the target, but it uses this row's own rear
                    // racking, so source and target may be racked differently. For example,
                    // fromNeedle 5 with racking 2 reads rear data starting at needle 3.
                    fromRearNeedle = fromRearNeedle - fromRearRacking; // We always want to start correctly within the target pattern, thus we must not use the current needle only - instead of the needle at this position after racking.
                    // A start below 0 is set to 0 without changing maximumLengthFromNeedle, the
                    // same way as on the target side.
                    fromRearNeedle = Math.Max(0, fromRearNeedle);      // Prevent negative needles.

                    // As on the target side, only a negative racking pushes the start past
                    // fromNeedle. With fromNeedle 5, racking -3 and countNeedles 8, the start is 8
                    // and the limit 5, so reading still stops before needle 13.
                    if (fromRearNeedle > fromNeedle)
                    {
                        // Reduce the number of needles to overlap with through the portion at which it would have been copied before reaching the target range based on the target rackings
                        maximumLengthFromNeedle = countNeedles - (fromRearNeedle - fromNeedle);
                    }
                }

                // Taking the minimum respects both trimmed ends. If the target limit is 16 and the
                // source limit is 5, only 5 rear needles are copied. When neither start was pushed
                // forward, both limits stay at countNeedles and the rear length equals the front
                // length.
                countRearNeedles = Math.Min(maximumLengthFromNeedle, maximumLengthToNeedle);
            }


            // When the target row belongs to the same state as this row, both sides read their
            // defaults from that one state. The default comparison in the filter below is
            // therefore only evaluated for rows of different states.
            bool bSameState = targetRow.State == this.parentState;
            // These are this row's state defaults. They are compared per kind against
            // targetRow.State.DefaultNeedleData when the states differ.
            var srcDefault = parentState.DefaultNeedleData;

            // Kinds are processed in the order given. An empty array leaves the target row
            // unchanged, and a kind listed twice is simply copied again from the same source
            // range.
            foreach (var kind in needleData)
            {
                // A kind is copied when this row has an entry for it in usedNeedleData, when the
                // target already holds non-default data for it, or when the two states define
                // different default values for it. If none of these hold, both rows would show the
                // same default, so the copy would change nothing. The kind is then skipped and the
                // target is not given a written object for it.
                if (true /* kind != NeedleDataKind.PartialRows: other version, no such member here */ && (usedNeedleData.ContainsKey(kind) || !targetRow.IsDefault(kind)
                    || (!bSameState && !srcDefault.GetDefaultValue(kind).Equals(targetRow.State.DefaultNeedleData.GetDefaultValue(kind)))))
                {
                    // Kinds without a case here are passed over silently, even when they pass the
                    // filter above. Every case takes the same steps: fetch the target's data for
                    // the kind and get its writeable form, read this row's buffer, copy the needle
                    // range into the writeable array, close direct access, and store the object
                    // back on the target with Set.
                    switch (kind)
                    {
                        // This is a front-range copy: countNeedles elements starting at fromNeedle
                        // in this row go to toNeedle in the target. Array.Copy throws if either
                        // range runs past its array or if the count is negative, so callers must
                        // pass positions that are valid for both rows.
                        case NeedleDataKind.SymbolId:
                            {
                                INeedleDataSymbolIdRw dest = targetRow.GetOrDefault<INeedleDataSymbolId>(kind).GetWriteable();
                                SymbolId[] source;
                                // source receives this row's buffer for the kind, and this method
                                // only reads from it.
                                this.GetOrDefault<INeedleDataSymbolId>(kind).TryGetInternalBuffer(out source);
                                // Only indexes toNeedle through toNeedle + countNeedles - 1 of the
                                // array from OpenDirectData are written. For example, toNeedle 4
                                // and countNeedles 3 write indexes 4, 5 and 6 from source indexes
                                // fromNeedle to fromNeedle + 2.
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                // OpenDirectData runs while the Array.Copy arguments are
                                // evaluated, before any element moves. CloseDirectData(true) ends
                                // that access before dest is handed back to the row.
                                dest.CloseDirectData(true);
                                // Set stores dest under kind on the target row, and the written
                                // values reach the row only through this call.
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Front colour indexes use the plain needle positions, unlike the rear
                        // case below, even though both cases write through the same
                        // INeedleDataColorIndexRw interface.
                        case NeedleDataKind.ColorIndexFront:
                            {
                                INeedleDataColorIndexRw dest = targetRow.GetOrDefault<INeedleDataColorIndexFront>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataColorIndexFront>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Eight cases use the rear positions, all of them for kinds ending in
                        // Rear. They read from fromRearNeedle and write to toRearNeedle for
                        // countRearNeedles elements, so under racking the rear range can sit at
                        // other indexes and be shorter than the front range.
                        case NeedleDataKind.ColorIndexRear:
                            {
                                INeedleDataColorIndexRw dest = targetRow.GetOrDefault<INeedleDataColorIndexRear>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataColorIndexRear>(kind).TryGetInternalBuffer(out source);
                                // Continuing the racking example: toNeedle 10, target racking -4
                                // and countNeedles 20 write target indexes 14 to 29 here, while
                                // front kinds write 10 to 29.
                                Array.Copy(source, fromRearNeedle, dest.OpenDirectData(), toRearNeedle, countRearNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Source row values are uint per needle and are copied at the front
                        // positions.
                        case NeedleDataKind.SourceRow:
                            {
                                INeedleDataSourceRowRw dest = targetRow.GetOrDefault<INeedleDataSourceRow>(kind).GetWriteable();
                                uint[] source;
                                this.GetOrDefault<INeedleDataSourceRow>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Per-needle ushort values, copied at the front positions like every kind
                        // in this switch without a Rear suffix.
                        case NeedleDataKind.SourceNeedle:
                            {
                                INeedleDataSourceNeedleRw dest = targetRow.GetOrDefault<INeedleDataSourceNeedle>(kind).GetWriteable();
                                ushort[] source;
                                this.GetOrDefault<INeedleDataSourceNeedle>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Key16 elements. Each case declares its own array type for source,
                        // because the out parameter of TryGetInternalBuffer has to match the
                        // element type of that kind's data.
                        case NeedleDataKind.FormBorderColorKey:
                            {
                                INeedleDataFormBorderColorKeyRw dest = targetRow.GetOrDefault<INeedleDataFormBorderColorKey>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataFormBorderColorKey>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Form mark keys are Key16 values copied at the front positions, in the
                        // same way as the border colour keys above.
                        case NeedleDataKind.FormMarkKey:
                            {
                                INeedleDataFormMarkKeyRw dest = targetRow.GetOrDefault<INeedleDataFormMarkKey>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataFormMarkKey>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // This kind uses KeKey16 elements, the same element type as the two
                        // FormModuleKey cases further down.
                        case NeedleDataKind.KeKey:
                            {
                                INeedleDataKeKeyRw dest = targetRow.GetOrDefault<INeedleDataKeKey>(kind).GetWriteable();
                                KeKey16[] source;
                                this.GetOrDefault<INeedleDataKeKey>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Front and rear needle actions share INeedleDataNeedleActionRw and
                        // NeedleActionId elements. Only the positions used by Array.Copy differ
                        // between the two cases.
                        case NeedleDataKind.NeedleActionFront:
                            {
                                INeedleDataNeedleActionRw dest = targetRow.GetOrDefault<INeedleDataNeedleActionFront>(kind).GetWriteable();
                                NeedleActionId[] source;
                                this.GetOrDefault<INeedleDataNeedleActionFront>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Rear needle actions follow the rear positions, so they move with the
                        // racking while the front actions stay at toNeedle.
                        case NeedleDataKind.NeedleActionRear:
                            {
                                INeedleDataNeedleActionRw dest = targetRow.GetOrDefault<INeedleDataNeedleActionRear>(kind).GetWriteable();
                                NeedleActionId[] source;
                                this.GetOrDefault<INeedleDataNeedleActionRear>(kind).TryGetInternalBuffer(out source);
                                // With ConsiderRacking.None this copy uses the same indexes and
                                // length as the front action copy above.
                                Array.Copy(source, fromRearNeedle, dest.OpenDirectData(), toRearNeedle, countRearNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Stitch length indexes are Key16 values, and this front case writes at
                        // toNeedle.
                        case NeedleDataKind.StitchLengthIndexFront:
                            {
                                INeedleDataStitchLengthIndexRw dest = targetRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataStitchLengthIndexFront>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // This rear counterpart of the case above writes through the same
                        // INeedleDataStitchLengthIndexRw interface, but at toRearNeedle for
                        // countRearNeedles elements.
                        case NeedleDataKind.StitchLengthIndexRear:
                            {
                                INeedleDataStitchLengthIndexRw dest = targetRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataStitchLengthIndexRear>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromRearNeedle, dest.OpenDirectData(), toRearNeedle, countRearNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // StitchLengthSecondKind values copied at the front positions.
                        case NeedleDataKind.StitchLengthSecondFront:
                            {
                                INeedleDataStitchLengthSecondRw dest = targetRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(kind).GetWriteable();
                                StitchLengthSecondKind[] source;
                                this.GetOrDefault<INeedleDataStitchLengthSecondFront>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Rear stitch length seconds follow the rear start and the trimmed rear
                        // length.
                        case NeedleDataKind.StitchLengthSecondRear:
                            {
                                INeedleDataStitchLengthSecondRw dest = targetRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(kind).GetWriteable();
                                StitchLengthSecondKind[] source;
                                this.GetOrDefault<INeedleDataStitchLengthSecondRear>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromRearNeedle, dest.OpenDirectData(), toRearNeedle, countRearNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The four offset kinds that follow all copy ushort values at the front
                        // positions and do not take part in the racking adjustment.
                        case NeedleDataKind.KeOffsetX:
                            {
                                INeedleDataKeOffsetXRw dest = targetRow.GetOrDefault<INeedleDataKeOffsetX>(kind).GetWriteable();
                                ushort[] source;
                                this.GetOrDefault<INeedleDataKeOffsetX>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The Y offset is copied independently of the X offset, so a caller that
                        // wants both must list both kinds.
                        case NeedleDataKind.KeOffsetY:
                            {
                                INeedleDataKeOffsetYRw dest = targetRow.GetOrDefault<INeedleDataKeOffsetY>(kind).GetWriteable();
                                ushort[] source;
                                this.GetOrDefault<INeedleDataKeOffsetY>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // ushort offsets copied at the front positions, like the two offsets
                        // above.
                        case NeedleDataKind.CaOffsetX:
                            {
                                INeedleDataCaOffsetXRw dest = targetRow.GetOrDefault<INeedleDataCaOffsetX>(kind).GetWriteable();
                                ushort[] source;
                                this.GetOrDefault<INeedleDataCaOffsetX>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // This is the last of the four offset kinds, and it follows the same
                        // pattern.
                        case NeedleDataKind.CaOffsetY:
                            {
                                INeedleDataCaOffsetYRw dest = targetRow.GetOrDefault<INeedleDataCaOffsetY>(kind).GetWriteable();
                                ushort[] source;
                                this.GetOrDefault<INeedleDataCaOffsetY>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Form module keys use KeKey16 elements and are copied at the front
                        // positions.
                        case NeedleDataKind.FormModuleKey:
                            {
                                INeedleDataFormModuleKeyRw dest = targetRow.GetOrDefault<INeedleDataFormModuleKey>(kind).GetWriteable();
                                KeKey16[] source;
                                this.GetOrDefault<INeedleDataFormModuleKey>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The L1 module keys are a separate kind with their own interface and are
                        // only copied when listed in needleData.
                        case NeedleDataKind.FormModuleKeyL1:
                            {
                                INeedleDataFormModuleKeyL1Rw dest = targetRow.GetOrDefault<INeedleDataFormModuleKeyL1>(kind).GetWriteable();
                                KeKey16[] source;
                                this.GetOrDefault<INeedleDataFormModuleKeyL1>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // DeleteFlags values copied element by element at the front positions.
                        case NeedleDataKind.DeleteFlags:
                            {
                                INeedleDataDeleteFlagsRw dest = targetRow.GetOrDefault<INeedleDataDeleteFlags>(kind).GetWriteable();
                                DeleteFlags[] source;
                                this.GetOrDefault<INeedleDataDeleteFlags>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // FormFlags values copied at the front positions.
                        case NeedleDataKind.FormFlags:
                            {
                                INeedleDataFormFlagsRw dest = targetRow.GetOrDefault<INeedleDataFormFlags>(kind).GetWriteable();
                                FormFlags[] source;
                                this.GetOrDefault<INeedleDataFormFlags>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // This kind shares the FormFlags element type with the case above but is
                        // stored under its own kind.
                        case NeedleDataKind.FormFlagsL1:
                            {
                                INeedleDataFormFlagsL1Rw dest = targetRow.GetOrDefault<INeedleDataFormFlagsL1>(kind).GetWriteable();
                                FormFlags[] source;
                                this.GetOrDefault<INeedleDataFormFlagsL1>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // other version: case NeedleDataKind.ShapeLineColorKeyLeft: (no such kind here)
                            // {
                                // INeedleDataShapeLineKeyLeftRw dest = targetRow.GetOrDefault<INeedleDataShapeLineKeyLeft>(kind).GetWriteable();
                                // Key16[] source;
                                // this.GetOrDefault<INeedleDataShapeLineKeyLeft>(kind).TryGetInternalBuffer(out source);
                                // Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                // dest.CloseDirectData(true);
                                // targetRow.Set(kind, dest);
                                // break;
                            // }
                        // other version: case NeedleDataKind.ShapeLineColorKeyRight: (no such kind here)
                            // {
                                // INeedleDataShapeLineKeyRightRw dest = targetRow.GetOrDefault<INeedleDataShapeLineKeyRight>(kind).GetWriteable();
                                // Key16[] source;
                                // this.GetOrDefault<INeedleDataShapeLineKeyRight>(kind).TryGetInternalBuffer(out source);
                                // Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                // dest.CloseDirectData(true);
                                // targetRow.Set(kind, dest);
                                // break;
                            // }
                        // other version: case NeedleDataKind.ShapeLineColorKeyTop: (no such kind here)
                            // {
                                // INeedleDataShapeLineKeyTopRw dest = targetRow.GetOrDefault<INeedleDataShapeLineKeyTop>(kind).GetWriteable();
                                // Key16[] source;
                                // this.GetOrDefault<INeedleDataShapeLineKeyTop>(kind).TryGetInternalBuffer(out source);
                                // Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                // dest.CloseDirectData(true);
                                // targetRow.Set(kind, dest);
                                // break;
                            // }
                        // other version: case NeedleDataKind.ShapeLineColorKeyBottom: (no such kind here)
                            // {
                                // INeedleDataShapeLineKeyBottomRw dest = targetRow.GetOrDefault<INeedleDataShapeLineKeyBottom>(kind).GetWriteable();
                                // Key16[] source;
                                // this.GetOrDefault<INeedleDataShapeLineKeyBottom>(kind).TryGetInternalBuffer(out source);
                                // Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                // dest.CloseDirectData(true);
                                // targetRow.Set(kind, dest);
                                // break;
                            // }
                        case NeedleDataKind.YarnArea:
                            {
                                // YarnArea holds uint values per needle, copied at the front
                                // positions.
                                INeedleDataYarnAreaRw dest = targetRow.GetOrDefault<INeedleDataYarnArea>(kind).GetWriteable();
                                uint[] source;
                                this.GetOrDefault<INeedleDataYarnArea>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // This kind stores int values per needle, and they are copied unchanged.
                        case NeedleDataKind.DesignVisualRow:
                            {
                                INeedleDataDesignVisualRowRw dest = targetRow.GetOrDefault<INeedleDataDesignVisualRow>(kind).GetWriteable();
                                int[] source;
                                this.GetOrDefault<INeedleDataDesignVisualRow>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // NeedleTransparency values copied at the front positions.
                        case NeedleDataKind.Transparency:
                            {
                                INeedleDataTransparencyRw dest = targetRow.GetOrDefault<INeedleDataTransparency>(kind).GetWriteable();
                                NeedleTransparency[] source;
                                this.GetOrDefault<INeedleDataTransparency>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // A byte per needle, copied at the front positions.
                        case NeedleDataKind.TransferBlocking:
                            {
                                INeedleDataTransferBlockingRw dest = targetRow.GetOrDefault<INeedleDataTransferBlocking>(kind).GetWriteable();
                                byte[] source;
                                this.GetOrDefault<INeedleDataTransferBlocking>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Also a byte per needle, handled the same way as the transfer blocking
                        // case above.
                        case NeedleDataKind.TechnicInsertion:
                            {
                                INeedleDataTechnicInsertionRw dest = targetRow.GetOrDefault<INeedleDataTechnicInsertion>(kind).GetWriteable();
                                byte[] source;
                                this.GetOrDefault<INeedleDataTechnicInsertion>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The three selection kinds that follow all store SelectionKind values,
                        // but each is filtered and copied on its own.
                        case NeedleDataKind.Selection:
                            {
                                INeedleDataSelectionRw dest = targetRow.GetOrDefault<INeedleDataSelection>(kind).GetWriteable();
                                SelectionKind[] source;
                                this.GetOrDefault<INeedleDataSelection>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Search hits are copied only when listed, so copying Selection alone
                        // leaves this kind untouched on the target.
                        case NeedleDataKind.SelectionSearchHit:
                            {
                                INeedleDataSelectionSearchHitRw dest = targetRow.GetOrDefault<INeedleDataSelectionSearchHit>(kind).GetWriteable();
                                SelectionKind[] source;
                                this.GetOrDefault<INeedleDataSelectionSearchHit>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // This is the last SelectionKind case and copies at the front positions.
                        case NeedleDataKind.SelectionSearchResult:
                            {
                                INeedleDataSelectionSearchResultRw dest = targetRow.GetOrDefault<INeedleDataSelectionSearchResult>(kind).GetWriteable();
                                SelectionKind[] source;
                                this.GetOrDefault<INeedleDataSelectionSearchResult>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The four allocation kinds store NeedleAllocationId values. The two front
                        // ones use the plain positions and the two rear ones use the
                        // racking-adjusted positions.
                        case NeedleDataKind.NeedleAllocationFront:
                            {
                                INeedleDataNeedleAllocationFrontRw dest = targetRow.GetOrDefault<INeedleDataNeedleAllocationFront>(kind).GetWriteable();
                                NeedleAllocationId[] source;
                                this.GetOrDefault<INeedleDataNeedleAllocationFront>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Although it is an auxiliary kind, this one ends in Front and so uses
                        // fromNeedle, toNeedle and countNeedles.
                        case NeedleDataKind.NeedleAllocationAuxFront:
                            {
                                INeedleDataNeedleAllocationAuxFrontRw dest = targetRow.GetOrDefault<INeedleDataNeedleAllocationAuxFront>(kind).GetWriteable();
                                NeedleAllocationId[] source;
                                this.GetOrDefault<INeedleDataNeedleAllocationAuxFront>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Rear allocations are written at toRearNeedle and can be shorter than the
                        // front range when a negative racking trimmed countRearNeedles.
                        case NeedleDataKind.NeedleAllocationRear:
                            {
                                INeedleDataNeedleAllocationRearRw dest = targetRow.GetOrDefault<INeedleDataNeedleAllocationRear>(kind).GetWriteable();
                                NeedleAllocationId[] source;
                                this.GetOrDefault<INeedleDataNeedleAllocationRear>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromRearNeedle, dest.OpenDirectData(), toRearNeedle, countRearNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The auxiliary rear allocation shares the rear start and length with the
                        // rear allocation above.
                        case NeedleDataKind.NeedleAllocationAuxRear:
                            {
                                INeedleDataNeedleAllocationAuxRearRw dest = targetRow.GetOrDefault<INeedleDataNeedleAllocationAuxRear>(kind).GetWriteable();
                                NeedleAllocationId[] source;
                                this.GetOrDefault<INeedleDataNeedleAllocationAuxRear>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromRearNeedle, dest.OpenDirectData(), toRearNeedle, countRearNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // ExpandFlags values copied at the front positions.
                        case NeedleDataKind.ExpandFlags:
                            {
                                INeedleDataExpandFlagRw dest = targetRow.GetOrDefault<INeedleDataExpandFlag>(kind).GetWriteable();
                                ExpandFlags[] source;
                                this.GetOrDefault<INeedleDataExpandFlag>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // FormPieceSeparationFlags values copied at the front positions.
                        case NeedleDataKind.FormPieceSeparation:
                            {
                                INeedleDataFormPieceSeparationRw dest = targetRow.GetOrDefault<INeedleDataFormPieceSeparation>(kind).GetWriteable();
                                FormPieceSeparationFlags[] source;
                                this.GetOrDefault<INeedleDataFormPieceSeparation>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // NeedleRangeMark values are copied as array elements.
                        case NeedleDataKind.NeedleRangeMarks:
                            {
                                INeedleDataRangeMarksRw dest = targetRow.GetOrDefault<INeedleDataRangeMarks>(kind).GetWriteable();
                                NeedleRangeMark[] source;
                                this.GetOrDefault<INeedleDataRangeMarks>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // JKey16 elements, copied at the front positions.
                        case NeedleDataKind.JacquardKey:
                            {
                                INeedleDataJacquardKeyRw dest = targetRow.GetOrDefault<INeedleDataJacquardKey>(kind).GetWriteable();
                                JKey16[] source;
                                this.GetOrDefault<INeedleDataJacquardKey>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The front definition colour keys are Key16 values copied at toNeedle.
                        case NeedleDataKind.YcDefinitionColorKeyFront:
                            {
                                INeedleDataYcDefinitionColorKeyFrontRw dest = targetRow.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The rear definition colour keys use the rear positions, so they can land
                        // at different indexes from the front keys above.
                        case NeedleDataKind.YcDefinitionColorKeyRear:
                            {
                                INeedleDataYcDefinitionColorKeyRearRw dest = targetRow.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromRearNeedle, dest.OpenDirectData(), toRearNeedle, countRearNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Key16 values copied at the front positions.
                        case NeedleDataKind.FormFadeoutKey:
                            {
                                INeedleDataFormFadeoutKeyRw dest = targetRow.GetOrDefault<INeedleDataFormFadeoutKey>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataFormFadeoutKey>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // FKey32 elements are the widest key type in this switch. The copy still
                        // moves countNeedles elements, whatever their size.
                        case NeedleDataKind.FormReferenceKey:
                            {
                                INeedleDataFormReferenceKeyRw dest = targetRow.GetOrDefault<INeedleDataFormReferenceKey>(kind).GetWriteable();
                                FKey32[] source;
                                this.GetOrDefault<INeedleDataFormReferenceKey>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // A byte per needle, copied at the front positions.
                        case NeedleDataKind.ProtectionFlag:
                            {
                                INeedleDataProtectionFlagRw dest = targetRow.GetOrDefault<INeedleDataProtectionFlag>(kind).GetWriteable();
                                byte[] source;
                                this.GetOrDefault<INeedleDataProtectionFlag>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // The changed flag is copied from this row like any other listed kind. The
                        // target receives this row's values for the range, and nothing here sets
                        // or clears them.
                        case NeedleDataKind.ChangedFlag:
                            {
                                INeedleDataChangedFlagRw dest = targetRow.GetOrDefault<INeedleDataChangedFlag>(kind).GetWriteable();
                                byte[] source;
                                this.GetOrDefault<INeedleDataChangedFlag>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // Key16 values copied at the front positions.
                        case NeedleDataKind.WarpYcColorKey:
                            {
                                INeedleDataWarpYcColorKeyRw dest = targetRow.GetOrDefault<INeedleDataWarpYcColorKey>(kind).GetWriteable();
                                Key16[] source;
                                this.GetOrDefault<INeedleDataWarpYcColorKey>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // WarpRotationKind values copied at the front positions.
                        case NeedleDataKind.WarpRotation:
                            {
                                INeedleDataWarpRotationRw dest = targetRow.GetOrDefault<INeedleDataWarpRotation>(kind).GetWriteable();
                                WarpRotationKind[] source;
                                this.GetOrDefault<INeedleDataWarpRotation>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // SystemModificationKind values, with the front case using the plain
                        // positions.
                        case NeedleDataKind.SystemModificationFront:
                            {
                                INeedleDataSystemModificationFrontRw dest = targetRow.GetOrDefault<INeedleDataSystemModificationFront>(kind).GetWriteable();
                                SystemModificationKind[] source;
                                this.GetOrDefault<INeedleDataSystemModificationFront>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // This is the last of the eight rear cases and uses the rear start and
                        // trimmed rear length.
                        case NeedleDataKind.SystemModificationRear:
                            {
                                INeedleDataSystemModificationRearRw dest = targetRow.GetOrDefault<INeedleDataSystemModificationRear>(kind).GetWriteable();
                                SystemModificationKind[] source;
                                this.GetOrDefault<INeedleDataSystemModificationRear>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromRearNeedle, dest.OpenDirectData(), toRearNeedle, countRearNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // KwLayer values copied at the front positions.
                        case NeedleDataKind.RowLayer:
                            {
                                INeedleDataRowLayerRw dest = targetRow.GetOrDefault<INeedleDataRowLayer>(kind).GetWriteable();
                                KwLayer[] source;
                                this.GetOrDefault<INeedleDataRowLayer>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                        // This is the final case. Distortions are stored as uint per needle, and
                        // any listed kind after this point in the enumeration without a case is
                        // skipped.
                        case NeedleDataKind.Distortions:
                            {
                                INeedleDataDistortionsRw dest = targetRow.GetOrDefault<INeedleDataDistortions>(kind).GetWriteable();
                                uint[] source;
                                this.GetOrDefault<INeedleDataDistortions>(kind).TryGetInternalBuffer(out source);
                                Array.Copy(source, fromNeedle, dest.OpenDirectData(), toNeedle, countNeedles);
                                dest.CloseDirectData(true);
                                targetRow.Set(kind, dest);
                                break;
                            }
                    }
                }
            }
        }
    }
}
