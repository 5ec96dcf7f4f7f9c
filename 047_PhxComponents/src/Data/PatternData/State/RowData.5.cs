/*
 * Extends the partial RowData class with the operation that opens room in one row's per-needle
 * data arrays, apart from VisualSymbol, and fills the new slots. InsertNeedleRange works from a
 * snapshot of the kinds held in usedNeedleData and takes a writeable instance of each. For each of
 * count repetitions of a block of srcNeedleCount needles, it inserts either the value read at the
 * source position or the empty value from the parent state's DefaultNeedleData. Most kinds use
 * real needle indices, while several rear-side kinds use indices shifted by the row's rear racking
 * value when considerRacking is set. Without copying, it also creates needle action and color
 * index arrays for any side the row lacked.
 */
namespace Phx.Components.Data.PatternData.State
{
    using System;
    using System.Collections.Generic;
    using System.Linq;


    /// <summary>
    /// Data class to handle 1 row state.
    /// </summary>
    internal partial class RowData : IRowData, IDataContractRef, IDataContract
    {
        #region Methods

        /// <summary>
        /// Inserts a needle range.
        /// </summary>
        /// <param name="srcNeedleIndex"> Zero-based index of the source needle. </param>
        /// <param name="srcNeedleCount"> Number of source needles. </param>
        /// <param name="targetNedleIndex"> Zero-based index of the target nedle. </param>
        /// <param name="count"> Number of needles to insert. </param>
        /// <param name="copyNeedleData"> True to copy needle data. </param>
        /// <param name="considerRacking">True to account for needle racking</param>
        public void InsertNeedleRange(int srcNeedleIndex, int srcNeedleCount, int targetNedleIndex, int count, bool copyNeedleData, bool considerRacking)
        {
            // The empty values for every kind come from the parent state. They are read even when
            // copyNeedleData is true, because the check below runs before anything is touched.
            var defaultData = this.parentState.DefaultNeedleData;
            if (defaultData == null)
            {
                // Throwing here, before any array is changed, leaves the row exactly as it was
                // when no defaults are available.
                throw new NullReferenceException(nameof(defaultData));
            }

            // The loop iterates this snapshot rather than the live key collection, because it
            // writes back into usedNeedleData. The snapshot also lets the block after the loop
            // test which kinds existed on entry, not which were added during this call.
            var availableNeedleKinds = new NeedleDataKind[this.usedNeedleData.Keys.Count];
            this.usedNeedleData.Keys.CopyTo(availableNeedleKinds, 0);

            // Real indices address the row's arrays directly. The virtual copies start equal to
            // them and differ only when rear racking applies below.
            var srcRealNeedleIndex = srcNeedleIndex;
            var tgtRealNeedleIndex = targetNedleIndex;
            var srcVirtNeedleIndex = srcRealNeedleIndex;
            var tgtVirtNeedleIndex = tgtRealNeedleIndex;
            // True when the target lies at or before the source. For example, target 2 and source
            // 5 give true, while target 7 and source 5 give false. Only source indices are
            // adjusted by this flag inside the loop.
            var isInsertBefore = targetNedleIndex <= srcNeedleIndex;

            // Racking is looked up only on request, so with considerRacking false every virtual
            // index stays equal to its real index.
            if (considerRacking)
            {
                // The cast assumes GetOrDefault returns the rear racking control data for this
                // kind. A value that is absent, rather than zero, means no shift is applied.
                var rear = (IControlDataRackingRearValue)this.GetOrDefault(ControlDataKind.RackingRearValue);
                if (rear.Value.HasValue)
                {
                    // Virtual index = real index minus the rear racking value. For example, source
                    // 10, target 4 and racking 2 give virtual source 8 and virtual target 2. The
                    // rear-side kinds below read and insert at these shifted positions.
                    srcVirtNeedleIndex -= rear.Value.Value;
                    tgtVirtNeedleIndex -= rear.Value.Value;
                }
            }

            // Each kind present on entry is processed once, with all of its inserts done before
            // moving to the next kind, so the arrays of different kinds are shifted independently.
            foreach (var availableNeedleKind in availableNeedleKinds)
            {
                // VisualSymbol data is neither shifted nor written back. The method only marks its
                // buffer dirty at the end.
                if (availableNeedleKind != NeedleDataKind.VisualSymbol)
                {
                        // All inserts for this kind go to this writeable instance, which is stored
                        // back into usedNeedleData after its loops finish.
                        var w = this.GetOrDefault(availableNeedleKind).GetWriteable();
                        // Each as-cast yields null unless w has that element type. Every case
                        // below uses the typed view matching its kind, and a few kinds cast w
                        // directly instead.
                        var typedData = w as NeedleDataBase<Key16>;
                        var formKeyData = w as NeedleDataBase<FKey32>;
                        var ushortData = w as NeedleDataBase<ushort>;
                        var intData = w as NeedleDataBase<int>;
                        var keKeyData = w as NeedleDataBase<KeKey16>;
                        var byteData = w as NeedleDataBase<byte>;
                        var formFlagsData = w as NeedleDataBase<FormFlags>;
                        var deleteFlagsData = w as NeedleDataBase<DeleteFlags>;
                        var needleActionData = w as NeedleDataBase<NeedleActionId>;
                        var stitchLenSecond = w as NeedleDataBase<StitchLengthSecondKind>;
                        var needleAlloc = w as NeedleDataBase<NeedleAllocationId>;
                        var warpRot = w as NeedleDataBase<WarpRotationKind>;
                        var sysModData = w as NeedleDataBase<SystemModificationKind>;
                        var kwLayerData = w as NeedleDataBase<KwLayer>;

                        // Indices use the outer loop k to step through count blocks of
                        // srcNeedleCount needles. For example, srcNeedleCount 3 and count 2 give
                        // offsets 0 to 5 from both the source and target starts.
                        for (int k = 0; k < count; k++)
                        {
                            for (int j = 0; j < srcNeedleCount; j++)
                            {
                                // With source 10, target 20, srcNeedleCount 3, k 1 and j 2, this
                                // gives real source 15 and real target 25. The virtual indices
                                // apply the same offset to the racking-shifted starts.
                                var srcRealIndex = srcRealNeedleIndex + (k * srcNeedleCount) + j;
                                var srcVirtIndex = srcVirtNeedleIndex + (k * srcNeedleCount) + j;
                                var tgtRealIndex = tgtRealNeedleIndex + (k * srcNeedleCount) + j;
                                var tgtVirtIndex = tgtVirtNeedleIndex + (k * srcNeedleCount) + j;

                                // When inserting before the source, j is added to the source
                                // indices a second time. With source 5, target 2, k 0 and j 1,
                                // this reads real source 7 while inserting at target 3.
                                if (isInsertBefore)
                                {
                                    srcRealIndex += j;
                                    srcVirtIndex += j;
                                }

                                // Each case picks the real or virtual pair and the typed view for
                                // its kind. It copies the value at the source when copyNeedleData
                                // is true, and otherwise uses that kind's empty value from
                                // defaultData.
                                switch (availableNeedleKind)
                                {
                                    case NeedleDataKind.SymbolId:
                                        {
                                            var symbolIdData = w as NeedleDataBase<SymbolId>;
                                            // SymbolId uses its own cast here, rather than one of
                                            // the views prepared above the loop.
                                            var data = copyNeedleData ? symbolIdData.GetAt(srcRealIndex) : defaultData.EmptySymbolIdValue;
                                            symbolIdData.Insert(tgtRealIndex, 1, data);
                                            break;
                                        }

                                    case NeedleDataKind.ColorIndexFront:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyColorIndexFrontValue;
                                        typedData.Insert(tgtRealIndex, 1, data);
                                        break;
                                    }

                                    case NeedleDataKind.ColorIndexRear:
                                    {
                                        // ColorIndexRear is a rear-side kind, so it reads and
                                        // inserts at the racking-shifted virtual indices.
                                        // ColorIndexFront above uses the real ones.
                                        var data = copyNeedleData ? typedData.GetAt(srcVirtIndex) : defaultData.EmptyColorIndexRearValue;
                                        typedData.Insert(tgtVirtIndex, 1, data);
                                        break;
                                    }

                                    case NeedleDataKind.FormModuleKey:
                                    {
                                        var data = copyNeedleData ? keKeyData.GetAt(srcRealIndex) : defaultData.EmptyKeKeyValue;
                                        // From here on the cases pass count as the number of
                                        // values to insert at each step. The SymbolId and color
                                        // index cases above insert one value per step.
                                        keKeyData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.FormFadeoutKey:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyRasterFadeoutKeyValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.FormReferenceKey:
                                    {
                                        var data = copyNeedleData ? formKeyData.GetAt(srcRealIndex) : defaultData.EmptyRasterFormKeyValue;
                                        formKeyData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.StitchLengthIndexFront:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyStitchLengthIndexFrontValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.StitchLengthIndexRear:
                                    {
                                        // Like the other rear-side kinds that take virtual
                                        // indices, the stitch length rear index follows rear
                                        // racking.
                                        var data = copyNeedleData ? typedData.GetAt(srcVirtIndex) : defaultData.EmptyStitchLengthIndexRearValue;
                                        typedData.Insert(tgtVirtIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.NeedleActionFront:
                                    {
                                        var data = copyNeedleData ? needleActionData.GetAt(srcRealIndex) : defaultData.EmptyNeedleActionFrontValue;
                                        needleActionData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.NeedleActionRear:
                                    {
                                        var data = copyNeedleData ? needleActionData.GetAt(srcVirtIndex) : defaultData.EmptyNeedleActionRearValue;
                                        needleActionData.Insert(tgtVirtIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.KeOffsetX:
                                    {
                                        // The X offsets of both KeOffset and CaOffset use virtual
                                        // indices, while their Y counterparts below use real
                                        // indices.
                                        var data = copyNeedleData ? ushortData.GetAt(srcVirtIndex) : defaultData.EmptyKeOffsetXValue;
                                        ushortData.Insert(tgtVirtIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.KeOffsetY:
                                    {
                                        var data = copyNeedleData ? ushortData.GetAt(srcRealIndex) : defaultData.EmptyKeOffsetYValue;
                                        ushortData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.CaOffsetX:
                                    {
                                        var data = copyNeedleData ? ushortData.GetAt(srcVirtIndex) : defaultData.EmptyCaOffsetXValue;
                                        ushortData.Insert(tgtVirtIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.CaOffsetY:
                                    {
                                        var data = copyNeedleData ? ushortData.GetAt(srcRealIndex) : defaultData.EmptyCaOffsetYValue;
                                        ushortData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.StitchLengthSecondFront:
                                    {
                                        var data = copyNeedleData ? stitchLenSecond.GetAt(srcRealIndex) : defaultData.EmptyStitchLengthSecondFrontValue;
                                        stitchLenSecond.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.StitchLengthSecondRear:
                                    {
                                        var data = copyNeedleData ? stitchLenSecond.GetAt(srcVirtIndex) : defaultData.EmptyStitchLengthSecondRearValue;
                                        stitchLenSecond.Insert(tgtVirtIndex, count, data);
                                        break;
                                    }

                                    // Of the allocation kinds, the front index and the id use real
                                    // indices. The rear index and the help id use virtual indices.
                                    // other version: case NeedleDataKind.NeedleAllocationIndexFront: (no such kind here)
                                    // {
                                        // var data = copyNeedleData ? needleAlloc.GetAt(srcRealIndex) : defaultData.EmptyNeedleAllocationValue;
                                        // needleAlloc.Insert(tgtRealIndex, count, data);
                                        // break;
                                    // }

                                    // other version: case NeedleDataKind.NeedleAllocationIndexRear: (no such kind here)
                                    // {
                                        // var data = copyNeedleData ? needleAlloc.GetAt(srcVirtIndex) : defaultData.EmptyNeedleAllocationValue;
                                        // needleAlloc.Insert(tgtVirtIndex, count, data);
                                        // break;
                                    // }

                                    // other version: case NeedleDataKind.NeedleAllocationId: (no such kind here)
                                    // {
                                        // var data = copyNeedleData ? needleAlloc.GetAt(srcRealIndex) : defaultData.EmptyNeedleAllocationValue;
                                        // needleAlloc.Insert(tgtRealIndex, count, data);
                                        // break;
                                    // }

                                    // other version: case NeedleDataKind.NeedleAllocationIdHelp: (no such kind here)
                                    // {
                                        // var data = copyNeedleData ? needleAlloc.GetAt(srcVirtIndex) : defaultData.EmptyNeedleAllocationValue;
                                        // needleAlloc.Insert(tgtVirtIndex, count, data);
                                        // break;
                                    // }

                                    case NeedleDataKind.FormModuleKeyL1:
                                    {
                                        // The L1 form module key shares the KeKey16 view with
                                        // FormModuleKey, but it takes its empty value from
                                        // EmptyFormModuleKey.
                                        var data = copyNeedleData ? keKeyData.GetAt(srcRealIndex) : defaultData.EmptyFormModuleKey;
                                        keKeyData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    // other version: case NeedleDataKind.FormModuleKeyL2: (no such kind here)
                                    // {
                                        // var data = copyNeedleData ? keKeyData.GetAt(srcRealIndex) : defaultData.EmptyFormModuleKeyL1;
                                        // keKeyData.Insert(tgtRealIndex, count, data);
                                        // break;
                                    // }

                                    case NeedleDataKind.DeleteFlags:
                                    {
                                        var data = copyNeedleData ? deleteFlagsData.GetAt(srcRealIndex) : defaultData.EmptyDeleteFlagsValue;
                                        deleteFlagsData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.FormFlags:
                                    {
                                        var data = copyNeedleData ? formFlagsData.GetAt(srcRealIndex) : defaultData.EmptyFormFlagsValue;
                                        formFlagsData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.FormFlagsL1:
                                    {
                                        var data = copyNeedleData ? formFlagsData.GetAt(srcRealIndex) : defaultData.EmptyFormFlagsL1Value;
                                        formFlagsData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.TransferBlocking:
                                    {
                                        var data = copyNeedleData ? byteData.GetAt(srcRealIndex) : defaultData.EmptyTransferBlockingValue;
                                        byteData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.ProtectionFlag:
                                    {
                                        var data = copyNeedleData ? byteData.GetAt(srcRealIndex) : defaultData.EmptyProtectionFlagValue;
                                        byteData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.ChangedFlag:
                                    {
                                        var data = copyNeedleData ? byteData.GetAt(srcRealIndex) : defaultData.EmptyChangedFlagValue;
                                        byteData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.JacquardKey:
                                    {
                                        // JacquardKey casts w directly. A w of another element
                                        // type makes this cast throw InvalidCastException rather
                                        // than yield null.
                                        var data = copyNeedleData ? ((NeedleDataBase<JKey16>)w).GetAt(srcRealIndex) : defaultData.EmptyJacquardKeyValue;
                                        ((NeedleDataBase<JKey16>)w).Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.YcDefinitionColorKeyFront:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyYcDefinitionColorKeyFrontValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.YcDefinitionColorKeyRear:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyYcDefinitionColorKeyRearValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.TechnicInsertion:
                                    {
                                        var data = copyNeedleData ? byteData.GetAt(srcRealIndex) : defaultData.EmptyTechnicInsertionValue;
                                        byteData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.ExpandFlags:
                                    {
                                        // ExpandFlags, FormPieceSeparation, Transparency,
                                        // NeedleRangeMarks and Distortions also cast w directly
                                        // inside their own case.
                                        var expandFlagData = (NeedleDataBase<ExpandFlags>)w;
                                        var data = copyNeedleData ? expandFlagData.GetAt(srcRealIndex) : defaultData.EmptyExpandFlagValue;
                                        expandFlagData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.FormPieceSeparation:
                                    {
                                        var formPieceSeparationData = (NeedleDataBase<FormPieceSeparationFlags>)w;
                                        var data = copyNeedleData ? formPieceSeparationData.GetAt(srcRealIndex) : defaultData.EmptyFormPieceSeparationValue;
                                        formPieceSeparationData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.Selection:
                                    // other version: case NeedleDataKind.SelectionFront: (no such kind here)
                                    // other version: case NeedleDataKind.SelectionRear: (no such kind here)
                                    {
                                        // Selection ignores copyNeedleData: the value at the real
                                        // source index is always copied, and there is no empty
                                        // default for this kind.
                                        var data = ((NeedleDataBase<SelectionKind>)w).GetAt(srcRealIndex);
                                        ((NeedleDataBase<SelectionKind>)w).Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.SourceRow:
                                    {
                                        // SourceRow and YarnArea both hold uint values. Each case
                                        // casts w in place for both the read and the insert.
                                        var data = copyNeedleData ? ((NeedleDataBase<uint>)w).GetAt(srcRealIndex) : defaultData.EmptySourceRowValue;
                                        ((NeedleDataBase<uint>)w).Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.SourceNeedle:
                                    {
                                        var data = copyNeedleData ? ushortData.GetAt(srcRealIndex) : defaultData.EmptySourceNeedleValue;
                                        ushortData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.Transparency:
                                    {
                                        var transparencyData = (NeedleDataBase<NeedleTransparency>)w;
                                        var data = copyNeedleData ? transparencyData.GetAt(srcRealIndex) : defaultData.EmptyTransparencyValue;
                                        transparencyData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.NeedleRangeMarks:
                                        {
                                            var rangeMarkData = (NeedleDataBase<NeedleRangeMark>)w;
                                            var data = copyNeedleData ? rangeMarkData.GetAt(srcRealIndex) : defaultData.EmptyRangeMarkValue;
                                            rangeMarkData.Insert(tgtRealIndex, count, data);
                                            break;
                                        }

                                    case NeedleDataKind.ShapeLineKeyLeft:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyShapeLineKeyLeftValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.ShapeLineKeyRight:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyShapeLineKeyRightValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.ShapeLineKeyTop:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyShapeLineKeyTopValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.ShapeLineKeyBottom:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyShapeLineKeyBottomValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.YarnArea:
                                    {
                                        var data = copyNeedleData ? ((NeedleDataBase<uint>)w).GetAt(srcRealIndex) : defaultData.EmptyYarnAreaValue;
                                        ((NeedleDataBase<uint>)w).Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.DesignVisualRow:
                                    {
                                        // DesignVisualRow is the only kind here that uses the int
                                        // view.
                                        var data = copyNeedleData ? intData.GetAt(srcRealIndex) : defaultData.EmptyDesignVisualRowValue;
                                        intData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.WarpYcColorKey:
                                    {
                                        var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyWarpYcColorKeyValue;
                                        typedData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.WarpRotation:
                                    {
                                        var data = copyNeedleData ? warpRot.GetAt(srcRealIndex) : defaultData.EmptyWarpRotationValue;
                                        warpRot.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.SystemModificationFront:
                                    {
                                        var data = copyNeedleData ? sysModData.GetAt(srcRealIndex) : defaultData.EmptySystemModificationFrontValue;
                                        sysModData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.SystemModificationRear:
                                    {
                                        // SystemModificationRear, like YcDefinitionColorKeyRear,
                                        // is addressed by real indices, so rear racking does not
                                        // shift it.
                                        var data = copyNeedleData ? sysModData.GetAt(srcRealIndex) : defaultData.EmptySystemModificationRearValue;
                                        sysModData.Insert(tgtRealIndex, count, data);
                                        break;
                                    }

                                    case NeedleDataKind.FormBorderColorKey:
                                        {
                                            var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyBorderColorKeyValue;
                                            typedData.Insert(tgtRealIndex, count, data);
                                            break;
                                        }

                                    case NeedleDataKind.FormMarkKey:
                                        {
                                            var data = copyNeedleData ? typedData.GetAt(srcRealIndex) : defaultData.EmptyShapeMarkKeyValue;
                                            typedData.Insert(tgtRealIndex, count, data);
                                            break;
                                        }

                                    case NeedleDataKind.RowLayer:
                                        {
                                            var data = copyNeedleData ? kwLayerData.GetAt(srcRealIndex) : defaultData.EmptyRowLayerValue;
                                            kwLayerData.Insert(tgtRealIndex, count, data);
                                            break;
                                        }

                                    case NeedleDataKind.Distortions:
                                        {
                                            var distortionsData = (NeedleDataBase<uint>)w;
                                            var data = copyNeedleData ? distortionsData.GetAt(srcRealIndex) : defaultData.EmptyDistortionsValue;
                                            distortionsData.Insert(tgtRealIndex, count, data);
                                            break;
                                        }
                                }
                            }
                        }

                        // Storing w under the same key means the dictionary holds the instance
                        // that received the inserts. Kinds that match no case are written back
                        // unchanged.
                        this.usedNeedleData[availableNeedleKind] = (NeedleDataBase)w;
                }
            }

            // This runs only when default values were inserted. If the row held none of these four
            // kinds on entry, their default arrays are created here so the inserted range still
            // has values for them.
            if (!copyNeedleData)
            {
                // just ensure that the default values are present!
                if (!availableNeedleKinds.Contains(NeedleDataKind.NeedleActionFront))
                {
                    // The checks use the snapshot taken on entry, so a kind counts as missing only
                    // if the row did not have it before this call.
                    var ndNew = this.Create<INeedleDataNeedleActionFrontRw>(NeedleDataKind.NeedleActionFront);
                    // The range filled is from the real target start to count × srcNeedleCount
                    // past it. For example, target 4, count 2 and srcNeedleCount 3 fill indices 4
                    // to 9.
                    for (var i = tgtRealNeedleIndex; i < tgtRealNeedleIndex + (count * srcNeedleCount); i++)
                    {
                        ndNew[i] = defaultData.EmptyNeedleActionFrontValue;
                    }

                    // Add is used here because the kind was absent from the snapshot and the loop
                    // above adds no keys to usedNeedleData.
                    this.usedNeedleData.Add(NeedleDataKind.NeedleActionFront, (NeedleDataBase)ndNew);
                }

                // The rear needle action array is filled over the same real index range as the
                // front one, without the racking shift used for rear kinds in the loop.
                if (!availableNeedleKinds.Contains(NeedleDataKind.NeedleActionRear))
                {
                    var ndNew = this.Create<INeedleDataNeedleActionRearRw>(NeedleDataKind.NeedleActionRear);
                    for (var i = tgtRealNeedleIndex; i < tgtRealNeedleIndex + (count * srcNeedleCount); i++)
                    {
                        ndNew[i] = defaultData.EmptyNeedleActionRearValue;
                    }

                    this.usedNeedleData.Add(NeedleDataKind.NeedleActionRear, (NeedleDataBase)ndNew);
                }

                // Color index arrays are created the same way, holding EmptyColorIndexFrontValue
                // over the inserted range.
                if (!availableNeedleKinds.Contains(NeedleDataKind.ColorIndexFront))
                {
                    var ndNew = this.Create<INeedleDataColorIndexFrontRw>(NeedleDataKind.ColorIndexFront);
                    for (var i = tgtRealNeedleIndex; i < tgtRealNeedleIndex + (count * srcNeedleCount); i++)
                    {
                        ndNew[i] = defaultData.EmptyColorIndexFrontValue;
                    }

                    this.usedNeedleData.Add(NeedleDataKind.ColorIndexFront, (NeedleDataBase)ndNew);
                }

                // The rear color index array is also filled from the real target start, so it does
                // not include the virtual shift applied when the kind already existed.
                if (!availableNeedleKinds.Contains(NeedleDataKind.ColorIndexRear))
                {
                    var ndNew = this.Create<INeedleDataColorIndexRearRw>(NeedleDataKind.ColorIndexRear);
                    for (var i = tgtRealNeedleIndex; i < tgtRealNeedleIndex + (count * srcNeedleCount); i++)
                    {
                        ndNew[i] = defaultData.EmptyColorIndexRearValue;
                    }

                    // After this last Add, all four of these kinds are present in usedNeedleData
                    // whenever copyNeedleData was false.
                    this.usedNeedleData.Add(NeedleDataKind.ColorIndexRear, (NeedleDataBase)ndNew);
                }
            }

            // data update
            this.isVisualSymbolBufferDirty = true;
        }

        #endregion
    }
}
