/*
 * Copies a span of per-needle data from one row of a source state into one row of a destination
 * state, repeating the span insertCount times side by side. InsertTo first clamps the span and
 * works out where front and rear writes start. For each data kind requested in dataKindMask, it
 * takes the source buffer and opens a writable buffer on the destination row. A single loop then
 * visits every repeated cell, skips protected or out-of-range ones, writes front data at xTo and
 * rear data at a racking-shifted start, and records used keys in the shared ikNdUsed tables. Every
 * opened buffer is afterwards closed and set back on the row, and block kinds such as form flags
 * and row layers are copied with AreaCopy.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Technic;

/// @brief ケ編み挿入クラス
/// 
/// @section KEInsert_abstract 概要
/// ケに関して挿入および上書き等の編集処理を行う.
internal partial class KEInsert : IKEInsert {
    /// @brief ケの挿入。
    /// 
    /// 挿入先の行に挿入されたケの情報を書き込む。
    public void InsertTo(IStateDataBase srcStateData, IStateDataBase destStateData, Position<int> xyFrom, Position<int> xyTo, int spanLength, int insertCount,
        NeedleDataKind dataKindMask, bool fromRightToLeft = false, bool bIdIgnoreNaNotSymbolNot = false, EdgingType edging = EdgingType.Exact, bool hasUseColorForYcColor = false) {
        var yFrom = xyFrom.Y;
        var yTo = xyTo.Y;

        var xFrom = xyFrom.X;
        var xTo = xyTo.X;
        // Rows are looked up by index in their own state, yFrom in the source and yTo in the
        // destination, so the two states may differ in row and needle counts. If either index has
        // no row, the call returns before any buffer is opened or any value written.
        IRowData? rowPackA = srcStateData.GetRowByIndex(yFrom);
        IRowData? rowPackB = destStateData.GetRowByIndex(yTo);
        if (rowPackA == null || rowPackB == null)
            return;

        #region KEの挿入
        // ▼▼ KEの挿入 ▼▼
        // 開始位置補正
        if (!destIsKA && false /* other version: StateKind.KnittingPlan == destStateData.StateKind */)
        {
            destIsKA = true;
        }

        // A negative start is clamped to needle 0 while spanLength is kept, so the copied window
        // moves right rather than shrinking.
        if (xFrom < 0)
            xFrom = 0;

        // Both steps keep the source window inside the source row. With 100 needles, xFrom 90 and
        // spanLength 20, addSpanLength is 10 and spanLength becomes 10. If xFrom is already at or
        // past the end, spanLength drops to zero or below, the cell loop writes nothing, and the
        // block copies at the end still receive that value.
        if (spanLength > rowPackA.State.NrOfNeedles)
            spanLength = rowPackA.State.NrOfNeedles;
        int addSpanLength;
        if (xFrom + spanLength > rowPackA.State.NrOfNeedles) {
            addSpanLength = xFrom + spanLength - rowPackA.State.NrOfNeedles;
            spanLength -= addSpanLength;
        }
        // lastIndexDest is an exclusive bound taken from the destination row; any front or rear
        // destination index at or above it, or below 0, makes the loop skip that cell.
        int lastIndexDest = rowPackB.State.NrOfNeedles;

        // KE挿入幅書き込み位置の補正
        if (fromRightToLeft) {
            if (1 < insertCount)
                xTo -= spanLength * (insertCount - 1);

            xTo -= spanLength - 1;
        }
        // tagMemAdrs is the start for every rear-side write, while front-side writes start at xTo;
        // the two are equal unless relative racking shifts tagMemAdrs below.
        int tagMemAdrs = xTo;// KE挿入幅書き込み位置を保存。

        // Each flag says whether the caller asked for that data kind. Most are cleared again
        // further down and set back only when the source row really holds that buffer, so after
        // setup a true flag also means the matching source and destination arrays are open.
        bool bKEColor = (dataKindMask & NeedleDataKind.ColorIndexFront) > 0;
        bool bKEColorRear = (dataKindMask & NeedleDataKind.ColorIndexRear) > 0;
        bool bKENeedleAction = (dataKindMask & NeedleDataKind.NeedleActionFront) > 0;
        bool bKENeedleActionRear = (dataKindMask & NeedleDataKind.NeedleActionRear) > 0;
        bool bKeNotSunkenFrontMask = (dataKindMask & NeedleDataKind.SystemModificationFront) > 0;
        bool bKeNotSunkenRearMask = (dataKindMask & NeedleDataKind.SystemModificationRear) > 0;
        bool bKeKey = (dataKindMask & NeedleDataKind.KeKey) > 0;
        // The four stitch length flags are also turned on by an override property alone, even when
        // the mask bit is missing, so an override can be inserted without being named in
        // dataKindMask.
        bool bKeStichLF = ((dataKindMask & NeedleDataKind.StitchLengthIndexFront) > 0) || StitchLengthFront.HasValue;
        bool bKeStichLR = ((dataKindMask & NeedleDataKind.StitchLengthIndexRear) > 0) || StitchLengthRear.HasValue;
        bool bKeStichLSF = ((dataKindMask & NeedleDataKind.StitchLengthSecondFront) > 0) || StitchLengthSecondFront.HasValue;
        bool bKeStichLSR = ((dataKindMask & NeedleDataKind.StitchLengthSecondRear) > 0) || StitchLengthSecondRear.HasValue;
        bool bKeOffsetX = (dataKindMask & NeedleDataKind.KeOffsetX) > 0;
        bool bKeOffsetY = (dataKindMask & NeedleDataKind.KeOffsetY) > 0;
        bool bKeRangeMarks = (dataKindMask & NeedleDataKind.NeedleRangeMarks) > 0;

        bool bSymbolId = (dataKindMask & NeedleDataKind.SymbolId) > 0;
        bool bJK = (dataKindMask & NeedleDataKind.JacquardKey) > 0;
        bool hasJKSource = false;
        bool bKeColorYc = (dataKindMask & NeedleDataKind.YcDefinitionColorKeyFront) > 0;
        bool bKeColorYcRear = (dataKindMask & NeedleDataKind.YcDefinitionColorKeyRear) > 0;
        bool bShapeId = (dataKindMask & NeedleDataKind.FormFlags) > 0;
        bool bShapeIdL1 = (dataKindMask & NeedleDataKind.FormFlagsL1) > 0;
        // These flags record that a fixed override value will be written in place of the
        // per-needle source values; the setup blocks set them again when the override exists.
        bool stitchLengthFrontExists = StitchLengthFront.HasValue;
        bool stitchLengthRearExists = StitchLengthRear.HasValue;
        bool stitchLengthSecondFrontExists = StitchLengthSecondFront.HasValue;
        bool stitchLengthSecondRearExists = StitchLengthSecondRear.HasValue;
        // When editing a design outside technic mode, inserting symbols also turns on both needle
        // action kinds, because a non-empty symbol later resets the destination actions and
        // jacquard key of that cell.
        bool bDesignerModeMask = IsTechnicMode == false && destStateData is IDesignStateData;
        bKENeedleAction |= bSymbolId && bDesignerModeMask;
        bKENeedleActionRear |= bSymbolId && bDesignerModeMask;

        // Each changed flag belongs to one destination buffer and goes to its CloseDirectData at
        // the end, so a buffer is reported as changed only when at least one cell value actually
        // differed.
        Boolean needleInfoChanged = false,
                needleInfoChangedRear = false, notSunkenFrontchanged = false, notSunkenFrontchangedRear = false,
                stitchLengthFrontInfoChanged = false, stitchLengthRearInfoChanged = false, 
                stitchLengthSecondFrontInfoChanged = false, stitchLengthSecondRearInfoChanged = false,
                colorInfoChanged = false, colorInfoChangedRear = false, keKeyInfoChanged = false, kEOffsetXInfoChanged = false,
                kEOffsetYInfoChanged = false, rangeMarksInfoChanged = false, symbolInfoChanged = false, jkChanged = false,
                autoCorrectionSourceInfoChanged = false,
                ycColorFrontInfoChanged = false, ycColorRearInfoChanged = false;

        // This count is the upper bound for auto-corrected source needle addresses. For expanded
        // and technic destinations it comes from the design state of their single pattern when one
        // is present; otherwise the destination's own needle count is used.
        int nrOfNeedles = destStateData.NrOfNeedles;
        if (destStateData is IExpandedStateData expandedStateDataDest)
            nrOfNeedles = expandedStateDataDest.SinglePattern?.DesignState?.NrOfNeedles ?? nrOfNeedles;
        else if (destStateData is ITechnicStateData technicStateDataDest)
            nrOfNeedles = technicStateDataDest.SinglePattern?.DesignState?.NrOfNeedles ?? nrOfNeedles;

        bool bAutoCorrection = false;
        // Source addresses are auto-corrected only in technic mode with
        // IsAutoCorrectionSourceRowAndNeedle set, only for a Design destination, and only when the
        // mask copies neither SourceNeedle nor SourceRow; when the caller copies source data
        // explicitly, those values are used as they are.
        if (IsTechnicMode && IsAutoCorrectionSourceRowAndNeedle && ((dataKindMask & (NeedleDataKind.SourceNeedle | NeedleDataKind.SourceRow)) == 0)) {
            if (StateKind.Design == destStateData.StateKind || false /* other version: StateKind.DesignStateWithScanPlan == destStateData.StateKind */) {
                // デザインチェックとデザインチェック＋編地スキャンへの貼り付け時にのみ、貼り付け元座標とテクニカル行を自動補正する。
                bAutoCorrection = true;
            }
        }

        // A module source contributes its region key unless HasHandleSourceAsPatternElement is
        // set; without a module, keyForModule stays empty and the KeKey values are copied
        // unchanged.
        IModuleData? srcCaptureModule = null;
        var srcModuleStateData = srcStateData as IModuleStateData;
        if (srcModuleStateData != null && HasHandleSourceAsPatternElement == false) {
            srcCaptureModule = srcModuleStateData.Module;
        }
        var keyForModule = KeKey16.Empty;
        if (srcCaptureModule != null) {
            keyForModule = ((IRegionizedModuleData)srcCaptureModule).Key;
        }


        // The source state's default needle data is required, and a missing one throws before
        // anything in the destination is touched.
        IDefaultNeedleData defaultData = srcStateData.DefaultNeedleData ?? throw new NullReferenceException(nameof(defaultData));
        // The racking control values of both rows are read here in every case, but only the
        // IsKeRacking block writes them.
        var rackingRearSrc = (IControlDataRackingRearValue)rowPackA.GetOrDefault(ControlDataKind.RackingRearValue);
        var rackingRearWriteDest = (IControlDataRackingRearValueRw)rowPackB.GetOrDefault(ControlDataKind.RackingRearValue);
        var rackingAdditionalFrontSrc = (IControlDataRackingAdditionalFrontValue)rowPackA.GetOrDefault(ControlDataKind.RackingAdditionalFrontValue);
        var rackingAdditionalFrontWriteDest =
                   (IControlDataRackingAdditionalFrontValueRw)rowPackB.GetOrDefault(ControlDataKind.RackingAdditionalFrontValue);
        var rackingAdditionalRearSrc = (IControlDataRackingAdditionalRearValue)rowPackA.GetOrDefault(ControlDataKind.RackingAdditionalRearValue);
        var rackingAdditionalRearWriteDest =
            (IControlDataRackingAdditionalRearValueRw)rowPackB.GetOrDefault(ControlDataKind.RackingAdditionalRearValue);
        // The destination's source-needle and source-row buffers are opened unconditionally
        // because auto-correction writes into them; after the loop they are closed and reported as
        // changed only if a correction happened.
        var sourceRowWrite = rowPackB.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).GetWriteable();
        var valuesSource = sourceRowWrite.OpenDirectData();
        var sourceRowWriteRow = rowPackB.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).GetWriteable();
        var valuesSourceRow = sourceRowWriteRow.OpenDirectData();
        // A row with auxiliary needle actions is not inserted into a destination with fewer needle
        // beds unless destIsKA is set; the whole call then returns before any value is written.
        int countBedsSrc = GetCountNeedleBeds(srcStateData);
        int countBedsDest = GetCountNeedleBeds(destStateData);
        if (countBedsDest < countBedsSrc && rowPackA.IsAnyAuxNeedleActionInRow() && !destIsKA) {
            return;
        }

        // Racking values belong to the row, not to single needles, so each is copied once per call
        // and overwrites the destination row's value; a source value of null leaves the
        // destination value as it was.
        if (IsKeRacking) {
            if (rackingRearSrc.Value != null) {
                rackingRearWriteDest.SetValue((sbyte)rackingRearSrc.Value);
                rowPackB.Set(ControlDataKind.RackingRearValue, rackingRearWriteDest);
            }

            if (rackingAdditionalFrontSrc.Value != null) {
                rackingAdditionalFrontWriteDest.SetValue((sbyte)rackingAdditionalFrontSrc.Value);
                rowPackB.Set(ControlDataKind.RackingAdditionalFrontValue, rackingAdditionalFrontWriteDest);
            }

            if (rackingAdditionalRearSrc.Value != null) {
                rackingAdditionalRearWriteDest.SetValue((sbyte)rackingAdditionalRearSrc.Value);
                rowPackB.Set(ControlDataKind.RackingAdditionalRearValue, rackingAdditionalRearWriteDest);
            }
        }

        if (IsRelativeRacking)
        {
            // Example: if the destination's first rack difference is 2 and the source's is 0,
            // tagMemAdrs moves 2 needles left, so rear data lands two needles left of its front
            // partner. If either info is null, the difference is null and the shift is 0.
            var infoSrc = CalculateKeRowInfoData(rowPackA, srcStateData, HasIgnoreTypeOrder);
            var infoDest = CalculateKeRowInfoData(rowPackB, destStateData, false);

            // 挿入先と挿入元とで前段目レイジの差異値を算出し、裏側の書き込み位置をレイジ分だけ相対移動させる
            tagMemAdrs -= (infoDest?.RackDifference[0] - infoSrc?.RackDifference[0]) ?? 0;
        }

        // For any edging other than Exact, the destination protection flags are loaded, and the
        // loop skips every cell whose flag is non-zero.
        INeedleDataProtectionFlag? destKeyInsertSupportNeedleData = null;
        if (edging != EdgingType.Exact) {
            destKeyInsertSupportNeedleData = rowPackB.GetOrDefault<INeedleDataProtectionFlag>(NeedleDataKind.ProtectionFlag);
        }

        JKey16[]? jk = null;
        INeedleDataJacquardKeyRw? ndJKWrite = null;
        JKey16[]? outKeyJK = null;
        // Jacquard keys are copied only when both the source buffer and a writable destination
        // exist. hasJKSource records that case, which separates a real copy from the symbol-only
        // case below.
        if (bJK) {
            bJK = false;
            rowPackA.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)?.TryGetInternalBuffer(out jk);
            if (jk != null) {
                ndJKWrite = rowPackB.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)?.GetWriteable();
                if (ndJKWrite != null) {
                    hasJKSource = true;
                    bJK = true;
                    outKeyJK = ndJKWrite.OpenDirectData();
                }
            }
        }
        // Without a jacquard source, a symbol insert still opens the destination jacquard keys so
        // that designer-mode symbols can empty them. hasJKSource stays false, which keeps the copy
        // step in the loop from reading jk.
        if (bSymbolId && ndJKWrite == null && !bJK) {
            ndJKWrite = rowPackB.GetOrDefault<INeedleDataJacquardKey>(NeedleDataKind.JacquardKey)?.GetWriteable();
            if (ndJKWrite != null) {
                bJK = true;
                outKeyJK = ndJKWrite.OpenDirectData();
            }
        }



        INeedleDataNeedleActionFrontRw? ndNeedleActionFrontWrite = null;
        NeedleActionId[]? naFrontSrcA = null;
        NeedleActionId[]? outNeedleActionFront = null;

        // The requested flag is remembered and cleared, then restored only if the source row has
        // front needle actions. ToArray gives a private copy, so the Float rewrites done for
        // circular symbols and for bIdIgnoreNaNotSymbolNot never reach the source row.
        var needleActionFrontExists = bKENeedleAction;
        bKENeedleAction = false;

        rowPackA.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(
            out NeedleActionId[]? naFrontSrcA_ptr_out);
        if (naFrontSrcA_ptr_out != null) {
            naFrontSrcA = naFrontSrcA_ptr_out.ToArray();

            if (needleActionFrontExists)
                bKENeedleAction = true;

            // The destination buffer is opened whenever the source buffer exists, even when needle
            // actions were not requested, because the form-flag and designer-symbol paths also
            // write front actions.
            ndNeedleActionFrontWrite = rowPackB.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            outNeedleActionFront = ndNeedleActionFrontWrite.OpenDirectData();
        }

        INeedleDataNeedleActionRearRw? ndNeedleActionRearWrite = null;
        NeedleActionId[]? naRearSrcA = null;
        NeedleActionId[]? outNeedleActionRear = null;

        // Rear needle actions follow the same rule as the front: the mask bit is restored only
        // when a rear source buffer exists, and the destination rear buffer is then opened
        // regardless of the mask.
        var needleActionRearExists = bKENeedleActionRear;
        bKENeedleActionRear = false;

        rowPackA.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(
            out NeedleActionId[]? naRearSrcA_ptr_out);
        if (naRearSrcA_ptr_out != null) {
            naRearSrcA = naRearSrcA_ptr_out.ToArray();

            if (needleActionRearExists)
                bKENeedleActionRear = true;

            ndNeedleActionRearWrite = rowPackB.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            outNeedleActionRear = ndNeedleActionRearWrite.OpenDirectData();
        }



        INeedleDataSystemModificationFrontRw? ndnotSunkenFrontWriteWk = null;
        SystemModificationKind[]? notSunkenFrontSrcA = null;
        SystemModificationKind[]? outNotSunkenFront = null;

        // System modification values use the same open-on-source rule and are also copied with
        // ToArray, because the bIdIgnoreNaNotSymbolNot step below sets entries of the copy to 0.
        var notSunkenFrontExists = bKeNotSunkenFrontMask;
        bKeNotSunkenFrontMask = false;

        rowPackA.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).TryGetInternalBuffer(
            out SystemModificationKind[]? notSunkenFrontSrcA_ptr_out);
        if (notSunkenFrontSrcA_ptr_out != null) {
            notSunkenFrontSrcA = notSunkenFrontSrcA_ptr_out.ToArray();

            if (notSunkenFrontExists)
                bKeNotSunkenFrontMask = true;

            ndnotSunkenFrontWriteWk = rowPackB.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
            outNotSunkenFront = ndnotSunkenFrontWriteWk.OpenDirectData();
        }

        INeedleDataSystemModificationRearRw? ndnotSunkenRearWriteWk = null;
        SystemModificationKind[]? notSunkenRearSrcA = null;
        SystemModificationKind[]? outNotSunkenRear = null;

        var notSunkenRearExists = bKeNotSunkenRearMask;
        bKeNotSunkenRearMask = false;

        rowPackA.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).TryGetInternalBuffer(
            out SystemModificationKind[]? notSunkenRearSrcA_ptr_out);
        if (notSunkenRearSrcA_ptr_out != null) {
            notSunkenRearSrcA = notSunkenRearSrcA_ptr_out.ToArray();

            if(notSunkenRearExists)
                bKeNotSunkenRearMask= true;
            
            ndnotSunkenRearWriteWk = rowPackB.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();
            outNotSunkenRear = ndnotSunkenRearWriteWk.OpenDirectData();
        }

        SymbolId[]? symbolIdDataSrc = null;
        INeedleDataSymbolIdRw? ndSymbolIdWrite = null;
        SymbolId[]? outSymbolId = null;


        // Symbol IDs stay enabled only when the source row holds a symbol buffer; the destination
        // symbol buffer is opened in that case.
        if (bSymbolId) {
            bSymbolId = false;
            rowPackA.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out symbolIdDataSrc);
            if (symbolIdDataSrc != null) {
                bSymbolId = true;
                ndSymbolIdWrite = rowPackB.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                outSymbolId = ndSymbolIdWrite.OpenDirectData();
            }
        }


        // When symbols are not inserted, source cells carrying CircularKnitted or CircularAtRaise
        // become Float on both beds in the working copies, so the write rules below treat them as
        // empty. This step expects both needle action copies to exist.
        if (!bSymbolId) {
            rowPackA.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out symbolIdDataSrc);
            if (symbolIdDataSrc != null) {

                for (int wi = 0; wi < symbolIdDataSrc.Length; ++wi) {
                    if (SymbolId.CircularKnitted == symbolIdDataSrc[wi] || SymbolId.CircularAtRaise == symbolIdDataSrc[wi]) {
                        naFrontSrcA![wi] = NeedleActionId.Float;
                        naRearSrcA![wi] = NeedleActionId.Float;
                    }
                }
            }
        }

        // The collection holds only the zero action, so the body runs once with i equal to 0.
        // Cells whose front and rear actions are both 0, and whose symbol is 0 or not being
        // inserted, become Float on both beds and get system modification 0. In this mode Float
        // later counts as content to write, and both system modification copies must exist.
        if (bIdIgnoreNaNotSymbolNot && naFrontSrcA != null && naRearSrcA != null) {
            Parallel.ForEach<NeedleActionId>([0 /* other version: , NeedleActionId.TakingBackLoop */], (i) => {
                for (int idx = 0; idx < naFrontSrcA.Length && idx < naRearSrcA.Length; ++idx) {
                    if (!bSymbolId || (bSymbolId && (ushort)symbolIdDataSrc![idx] == 0)) {
                        if (i == naFrontSrcA[idx] && i == naRearSrcA[idx]) {
                            // 表裏が同じ場合は、対象外(KM)にする
                            naFrontSrcA[idx] = NeedleActionId.Float;
                            naRearSrcA[idx] = NeedleActionId.Float;
                            notSunkenFrontSrcA![idx] = 0;
                            notSunkenRearSrcA![idx] = 0;
                        }
                    }
                }
            });
        }

        Key16[]? itSrc = null;
        INeedleDataColorIndexFrontRw? iIndFrWkWrite = null;
        Key16[]? itWk = null;

        var key16 = Key16.Empty;
        var key16R = Key16.Empty;
        if (bKEColor) {
            bKEColor = false;

            // A Color override supplies one key for every written cell in place of the source
            // colors. The source color buffer must still exist, because without it the flag stays
            // off and no destination buffer is opened.
            if (Color.HasValue) {
                key16.Key = Color.Value.Key;
            }
            rowPackA.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out itSrc);
            if (itSrc != null) {
                bKEColor = true;
                iIndFrWkWrite = rowPackB.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                itWk = iIndFrWkWrite.OpenDirectData();
            }
        }
        Key16[]? jrSrc = null;
        INeedleDataColorIndexRearRw? iIndRrWkWrite = null;
        Key16[]? jrWk = null;
        if (bKEColorRear) {
            bKEColorRear = false;

            if (Color.HasValue) {
                key16R.Key = Color.Value.Key;
            }
            rowPackA.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).TryGetInternalBuffer(out jrSrc);
            if (jrSrc != null) {
                bKEColorRear = true;
                iIndRrWkWrite = rowPackB.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                jrWk = iIndRrWkWrite.OpenDirectData();
            }
        }


        INeedleDataYcDefinitionColorKeyFrontRw? ikYcIndFrWkWrite = null;
        Key16[]? ikYcWkSrc2 = null;
        Key16[]? ikYcIndFrWkWk = null;
        
        // The YC color override works like the Color override and likewise needs the source YC
        // buffer. The source keys are copied with ToArray so the replacement below leaves the
        // source row unchanged.
        var keyYcColor = Key16.Empty;
        var keyYcColorR = Key16.Empty;
        if (bKeColorYc) {
            bKeColorYc = false;

            if (YCColor.HasValue) {
                keyYcColor = YCColor.Value;
            }

            rowPackA.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).TryGetInternalBuffer(out Key16[]? ikYcWkSrc_out);
            if (ikYcWkSrc_out != null) {
                ikYcWkSrc2 = ikYcWkSrc_out.ToArray();

                // Each YC key is replaced by the front color key of the same needle unless that
                // color is a plating color. itSrc exists only when front colors were requested and
                // present; otherwise the null length makes the loop test false and no key changes.
                if (hasUseColorForYcColor) {
                    for (int i = 0; i < itSrc?.Length; i++) {
                        if (TableColorTypes.PlatingColor != itSrc[i].GetTableColorType()) {
                            ikYcWkSrc2[i] = itSrc[i];
                        }
                    }
                }

                bKeColorYc = true;
                ikYcIndFrWkWrite = rowPackB.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                ikYcIndFrWkWk = ikYcIndFrWkWrite.OpenDirectData();
            }
        }

        INeedleDataYcDefinitionColorKeyRearRw? ikYcIndRrWkWrite = null;
        Key16[]? ikYcIndRrSrc2 = null;
        Key16[]? ikYcIndRrWk = null;

        if (bKeColorYcRear) {
            bKeColorYcRear = false;

            if (YCColor.HasValue) {
                keyYcColorR = YCColor.Value;
            }

            rowPackA.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).TryGetInternalBuffer(out Key16[]? ikYcIndRrSrc_out);
            if (ikYcIndRrSrc_out != null) {
                ikYcIndRrSrc2 = ikYcIndRrSrc_out.ToArray();

                if (hasUseColorForYcColor) {
                    // The rear YC keys are replaced from the rear colors under the same rule; a
                    // missing jrSrc leaves them untouched.
                    for (int i = 0; i < jrSrc?.Length; i++)
                    {
                        if (TableColorTypes.PlatingColor != jrSrc[i].GetTableColorType()) {
                            ikYcIndRrSrc2[i] = jrSrc[i];
                        }
                    }
                }

                bKeColorYcRear = true;
                ikYcIndRrWkWrite = rowPackB.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
                ikYcIndRrWk = ikYcIndRrWkWrite.OpenDirectData();
            }
        }

        // A StitchLengthFront override switches stitch length handling on by itself, but as with
        // colors the destination buffer is opened only when the source row has a stitch length
        // buffer.
        Key16[]? ilWkSrc = null;
        INeedleDataStitchLengthIndexFrontRw? ilWkWrite = null;
        Key16[]? ilWk = null;
        var key16StitchLengthFront = Key16.Empty;
        var key16StitchLengthRear = Key16.Empty;
        if (bKeStichLF) {
            bKeStichLF = false;

            if (StitchLengthFront.HasValue) {
                key16StitchLengthFront = StitchLengthFront.Value;
                stitchLengthFrontExists = true;
            }

            rowPackA.GetOrDefault<INeedleDataStitchLengthIndexFront>(
                NeedleDataKind.StitchLengthIndexFront).TryGetInternalBuffer(
                out ilWkSrc);
            if (ilWkSrc != null) {
                bKeStichLF = true;
                ilWkWrite = rowPackB.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                ilWk = ilWkWrite.OpenDirectData();
            }
        }
        Key16[]? ilWkSrcR = null;
        INeedleDataStitchLengthIndexRearRw? ilWkWriteR = null;
        Key16[]? ilWkR = null;
        if (bKeStichLR) {
            bKeStichLR = false;

            if (StitchLengthRear.HasValue) {
                key16StitchLengthRear = StitchLengthRear.Value;
                stitchLengthRearExists = true;
            }
            rowPackA.GetOrDefault<INeedleDataStitchLengthIndexRear>(
                NeedleDataKind.StitchLengthIndexRear).TryGetInternalBuffer(
                out ilWkSrcR);
            if (ilWkSrcR != null) {
                bKeStichLR = true;
                ilWkWriteR = rowPackB.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
                ilWkR = ilWkWriteR.OpenDirectData();
            }
        }
        StitchLengthSecondKind[]? ikWkSrc = null;
        INeedleDataStitchLengthSecondFrontRw? ikWkWrite = null;
        StitchLengthSecondKind[]? ikWk = null;
        StitchLengthSecondKind itKeyStLF, itKeyStLR;

        itKeyStLF = StitchLengthSecondKind.Empty; itKeyStLR = StitchLengthSecondKind.Empty;
        if (bKeStichLSF) {
            bKeStichLSF = false;
            if (StitchLengthSecondFront.HasValue) {
                // A second stitch length override whose key is the empty key writes 0 into every
                // inserted cell, and any other key writes Valid; the key itself is stored in the
                // row's control data after the loop.
                itKeyStLF = StitchLengthSecondFront.Value.Key == Key16.Empty.Key ? 0 : StitchLengthSecondKind.Valid;
                stitchLengthSecondFrontExists = true;
            }
            rowPackA.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).TryGetInternalBuffer(
                out ikWkSrc);
            if (ikWkSrc != null) {
                bKeStichLSF = true;
                ikWkWrite = rowPackB.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                ikWk = ikWkWrite.OpenDirectData();
            }
        }
        StitchLengthSecondKind[]? ikWkSrcR = null;
        INeedleDataStitchLengthSecondRearRw? ikWkWriteR = null;
        StitchLengthSecondKind[]? ikWkR = null;
        if (bKeStichLSR) {
            bKeStichLSR = false;
            if (StitchLengthSecondRear.HasValue) {
                itKeyStLR = StitchLengthSecondRear.Value.Key == Key16.Empty.Key ? 0 : StitchLengthSecondKind.Valid;
                stitchLengthSecondRearExists = true;
            }
            rowPackA.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).TryGetInternalBuffer(
                out ikWkSrcR);
            if (ikWkSrcR != null) {
                bKeStichLSR = true;
                ikWkWriteR = rowPackB.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();
                ikWkR = ikWkWriteR.OpenDirectData();
            }
        }
        KeKey16[]? ikSrc = null;
        INeedleDataKeKeyRw? ikWkWrite0 = null;
        KeKey16[]? iik = null;
        if (bKeKey) {
            bKeKey = false;
            rowPackA.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).TryGetInternalBuffer(
                out KeKey16[]? ikSrc_out);
            if (ikSrc_out != null) {
                ikSrc = ikSrc_out.ToArray();

                bKeKey = true;
                // When the source is a captured module with a non-zero key, every KeKey in the
                // copy is replaced by that module key, so every inserted cell carries the module
                // key rather than its own.
                if (keyForModule.Key != 0 & srcCaptureModule != null) {
                    for (int h = 0; h < ikSrc.Length; h++) {
                        ikSrc[h] = keyForModule;
                    }
                }
                ikWkWrite0 = rowPackB.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                iik = ikWkWrite0.OpenDirectData();
            }
        }
        ushort[]? ikOfsX = null;
        INeedleDataKeOffsetXRw? ikOfsOutX = null;
        ushort[]? itOfsOutX = null;
        if (bKeOffsetX) {
            bKeOffsetX = false;
            rowPackA.GetOrDefault<INeedleDataKeOffsetX>(
                NeedleDataKind.KeOffsetX).TryGetInternalBuffer(
                out ushort[]? ikOfsX_ptr_out);
            if (ikOfsX_ptr_out != null) {
                ikOfsX = ikOfsX_ptr_out.ToArray();

                bKeOffsetX = true;
                // ソース指定時は、X方向のインデックスをデータに書き込まない。
                if (hasWriteXYSrcOffsetData == false) {
                    for (int idx = 0; idx < ikOfsX.Length; ++idx) {
                        ikOfsX[idx] = (ushort)idx;
                    }
                }
                ikOfsOutX = rowPackB.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                itOfsOutX = ikOfsOutX.OpenDirectData();
            }
        }
        ushort[]? JkOfsY = null;
        INeedleDataKeOffsetYRw? ikOfsOutY = null;
        ushort[]? itOfsOutY = null;
        if (bKeOffsetY) {
            bKeOffsetY = false;
            rowPackA.GetOrDefault<INeedleDataKeOffsetY>(
                NeedleDataKind.KeOffsetY).TryGetInternalBuffer(
                out ushort[]? JkOfsY_ptr_out);
            if (JkOfsY_ptr_out != null) {
                JkOfsY = JkOfsY_ptr_out.ToArray();

                bKeOffsetY = true;
                // ソース指定時は、Y方向のインデックスをデータに書き込まない。
                if (hasWriteXYSrcOffsetData == false) {
                    // In technic mode the source row index yFrom is stored; in other modes the
                    // source row's VisualRowNumber minus one is stored, so visual row 12 gives 11.
                    if (IsTechnicMode) {
                        for (int idx = 0; idx < JkOfsY.Length; ++idx) {
                            JkOfsY[idx] = (ushort)yFrom;
                        }
                    } else {
                        var VisualRowNumber = rowPackA.VisualRowNumber;    // 表示用行番号
                        for (int idx = 0; idx < JkOfsY.Length; ++idx) {
                            JkOfsY[idx] = (ushort)((int)VisualRowNumber - 1);
                        }
                    }
                }
                ikOfsOutY = rowPackB.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                itOfsOutY = ikOfsOutY.OpenDirectData();
            }
        }
        NeedleRangeMark[]? ikRMSrc = null;
        INeedleDataRangeMarksRw? ikRMWkWrite = null;
        NeedleRangeMark[]? iikRM = null;
        // Range marks are copied cell by cell without any override, whenever the value differs.
        if (bKeRangeMarks) {
            bKeRangeMarks = false;
            rowPackA.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).TryGetInternalBuffer(
                out ikRMSrc);
            if (ikRMSrc != null) {
                bKeRangeMarks = true;
                ikRMWkWrite = rowPackB.GetOrDefault<INeedleDataRangeMarks>(NeedleDataKind.NeedleRangeMarks).GetWriteable();
                iikRM = ikRMWkWrite.OpenDirectData();
            }
        }

        NeedleTransparency[]? pKeTtw = null;

        // The transparency buffer is loaded only when UseTransparency is set; if the row has none,
        // pKeTtw stays null.
        if (UseTransparency) {
            rowPackA.GetOrDefault<INeedleDataTransparency>(NeedleDataKind.Transparency).TryGetInternalBuffer(
                out pKeTtw);
        }

        // mTgtSrc is the running output offset across all repetitions and advances exactly once
        // per cell, whether the cell is written or skipped. Repetition z therefore writes source
        // cells xFrom to xFrom+spanLength-1 again, starting at xTo+z*spanLength: with spanLength 4
        // and three repetitions the offsets run 0 to 11.
        int mTgtSrc = 0;
        // The flag becomes true as soon as one cell passes every skip check, and every
        // CloseDirectData result is gated by it. An insert that lands wholly outside the
        // destination or on protected cells therefore reports no change.
        var needleInfoChanged1Once = false; // 領域外書き込みの除外確認用

        // In technic mode symbols are neither written nor used to open a cell in the loop below.
        if (IsTechnicMode) {
            bSymbolId = false;
        }

        for (int z = 0; z < insertCount; z++) {
            for (int x = 0; x < spanLength; x++) {
                bool skipthispixel = false;
                // The protection flag is read only for a front index inside the destination; a
                // non-zero value skips the cell on both beds.
                if (destKeyInsertSupportNeedleData != null) {
                    if (xTo + mTgtSrc >= 0 && xTo + mTgtSrc < lastIndexDest
                        && destKeyInsertSupportNeedleData[xTo + mTgtSrc] != 0)
                        skipthispixel = true;
                }

                // 挿入先の範囲外には書き込まない
                if ((xTo + mTgtSrc < 0
                    || tagMemAdrs + mTgtSrc < 0
                    || xTo + mTgtSrc >= lastIndexDest
                    || tagMemAdrs + mTgtSrc >= lastIndexDest)) {
                    skipthispixel = true;
                }

                if (skipthispixel == false) {
                    // A cell is processed when its front or rear source action is real content,
                    // when either action kind is not being inserted, or when a non-empty source
                    // symbol is being inserted. Real content means neither 0 nor Float, or Float
                    // in bIdIgnoreNaNotSymbolNot mode, since && groups tighter than ||. With both
                    // action kinds active, a cell with only 0 or Float actions and an empty symbol
                    // is passed over entirely.
                    bool bNaFrontNotSameInsertIgnoreSymbol = bKENeedleAction && naFrontSrcA != null && (0 != naFrontSrcA[xFrom + x] 
                        && NeedleActionId.Float != naFrontSrcA[xFrom + x] || (bIdIgnoreNaNotSymbolNot && NeedleActionId.Float == naFrontSrcA[xFrom + x]));
                    bool bNaRearNotSameInsertIgnoreSymbol = bKENeedleActionRear && naRearSrcA != null && (0 != naRearSrcA[xFrom + x]
                        && NeedleActionId.Float != naRearSrcA[xFrom + x] || (bIdIgnoreNaNotSymbolNot && NeedleActionId.Float == naRearSrcA[xFrom + x]));
                    if (bNaFrontNotSameInsertIgnoreSymbol
                        || bNaRearNotSameInsertIgnoreSymbol
                        || (!bKENeedleAction || !bKENeedleActionRear || (bSymbolId && symbolIdDataSrc != null && (ushort)symbolIdDataSrc[xFrom + x] != 0))) {

                        //透明
                        if (!(UseTransparency && pKeTtw != null && (byte)pKeTtw[xFrom + x] == 0)) {
                            if (UseTransparency) {
                                mTgtSrc++;
                                continue;
                            }
                        }

                        // Outside bIdIgnoreNaNotSymbolNot mode, a cell whose front and rear source
                        // actions are both Float leaves every destination kind untouched. The test
                        // reads both action copies, so both source buffers must exist for any cell
                        // that gets this far.
                        if (!bIdIgnoreNaNotSymbolNot && NeedleActionId.Float ==  naFrontSrcA![xFrom + x] && NeedleActionId.Float == naRearSrcA![xFrom + x]) {//Front/Rear双方がKMの場合は、KMの更新を行わない
                            mTgtSrc++;
                            continue;
                        }

                        needleInfoChanged1Once = true;
                        // A Float source never overwrites. A zero source overwrites only a
                        // destination cell holding Not, and any other source value overwrites when
                        // it differs. Example: source 0 over destination Not writes 0, while
                        // source 0 over any other destination action is ignored.
                        if (bKENeedleAction) {
                            if (0 != naFrontSrcA![xFrom + x]
                                   || NeedleActionId.Not == outNeedleActionFront![xTo + mTgtSrc]) {
                                if (NeedleActionId.Float != naFrontSrcA[xFrom + x] &&
                                    outNeedleActionFront![xTo + mTgtSrc] != naFrontSrcA[xFrom + x]){
                                    outNeedleActionFront[xTo + mTgtSrc] = naFrontSrcA[xFrom + x];
                                    needleInfoChanged = true;


                                    if (IsTechnicMode) {
                                        //  テクニカル状態へのデータ挿入時は、挿入先のソース系データを補正する
                                        //  ・挿入先がパターン空アドレスの場合は既定ソースアドレスを適用
                                        //  ・挿入先がパターン空行の場合は既定ソース行を適用
                                        if (bAutoCorrection == true) {
                                            // A source Not gives the cell the destination's
                                            // default source needle and default source row.
                                            if (NeedleActionId.Not == naFrontSrcA[xFrom + x]) {
                                                valuesSource[xTo + mTgtSrc] = destStateData.DefaultNeedleData.DefaultSourceNeedleValue;
                                                valuesSourceRow[xTo + mTgtSrc] = destStateData.DefaultNeedleData.DefaultSourceRowValue;
                                                autoCorrectionSourceInfoChanged = true;
                                            } else {
                                                // 既定値のままの場合は、近傍の既定値ではない値から補正する。
                                                if (destStateData.DefaultNeedleData.DefaultSourceNeedleValue == valuesSource[xTo + mTgtSrc]) {
                                                    // 近傍探索
                                                    for (int prev = xTo + mTgtSrc - 1, next = xTo + mTgtSrc + 1;
                                                        (0 <= prev) || (next < destStateData.NrOfNeedles);
                                                        prev--, next++) {
                                                        if ((0 <= prev) && (destStateData.DefaultNeedleData.DefaultSourceNeedleValue != valuesSource[prev])) {
                                                            // 前方探索で直近が既定値以外
                                                            // 穴間距離を足して現在位置のアドレスを求める。ステート数以上となる場合には使わない。
                                                            ushort dist = (ushort)((xTo + mTgtSrc) - prev);
                                                            ushort newAddress = (ushort)(valuesSource[prev] + dist);
                                                            if (0 <= newAddress && newAddress < nrOfNeedles) {
                                                                valuesSource[xTo + mTgtSrc] = newAddress;
                                                                autoCorrectionSourceInfoChanged = true;
                                                            }
                                                            break;
                                                        } else if ((next < destStateData.NrOfNeedles) && (destStateData.DefaultNeedleData.DefaultSourceNeedleValue != valuesSource[next])) {
                                                            // 後方探索で直近が既定値以外
                                                            // 穴間距離を引いて現在位置のアドレスを求める。範囲外となる場合には使わない。
                                                            ushort dist = (ushort)(next - (xTo + mTgtSrc));
                                                            // The subtraction is done in ushort, so a neighbour
                                                            // address smaller than the distance wraps around.
                                                            // Address 1 at distance 3 becomes 65534, which then
                                                            // fails the nrOfNeedles test unless that count is
                                                            // larger.
                                                            ushort newAddress = (ushort)(valuesSource[next] - dist);
                                                            if (0 <= newAddress && newAddress < nrOfNeedles) {
                                                                valuesSource[xTo + mTgtSrc] = newAddress;
                                                                autoCorrectionSourceInfoChanged = true;
                                                            }
                                                            break;
                                                        }
                                                    }
                                                }

                                                // The source row is corrected with the same
                                                // left-before-right search, but it copies the
                                                // neighbour's row value unchanged, with no distance
                                                // adjustment.
                                                if (destStateData.DefaultNeedleData.DefaultSourceRowValue == valuesSourceRow[xTo + mTgtSrc]) {
                                                    // 近傍探索
                                                    for (int prev = xTo + mTgtSrc - 1, next = xTo + mTgtSrc + 1;
                                                        (0 <= prev) || (next < destStateData.NrOfNeedles);
                                                        prev--, next++) {
                                                        if ((0 <= prev) && (destStateData.DefaultNeedleData.DefaultSourceRowValue != valuesSourceRow[prev])) {
                                                            // 前方探索で直近が既定値以外
                                                            valuesSourceRow[xTo + mTgtSrc] = valuesSourceRow[prev];
                                                            autoCorrectionSourceInfoChanged = true;
                                                            break;
                                                        } else if ((next < destStateData.NrOfNeedles) && (destStateData.DefaultNeedleData.DefaultSourceRowValue != valuesSourceRow[next])) {
                                                            // 後方探索で直近が既定値以外
                                                            valuesSourceRow[xTo + mTgtSrc] = valuesSourceRow[next];
                                                            autoCorrectionSourceInfoChanged = true;
                                                            break;
                                                        }
                                                    }
                                                }


                                            }


                                        }
                                    }

                                }
                            }
                        }
                        // System modification values are copied whenever they differ, zeros
                        // included, so an empty source value also clears the destination.
                        if (bKeNotSunkenFrontMask && outNotSunkenFront![xTo + mTgtSrc] != notSunkenFrontSrcA![xFrom + x]) {
                            outNotSunkenFront[xTo + mTgtSrc] = notSunkenFrontSrcA[xFrom + x];
                            notSunkenFrontchanged = true;
                        }
                        // Under relative racking, rear writes are further limited to indexes below
                        // the rear action buffer length. Reading that length requires the rear
                        // action buffer to be open whenever relative racking is used.
                        if (false == IsRelativeRacking || (IsRelativeRacking && tagMemAdrs + mTgtSrc < outNeedleActionRear!.Length)) {
                            if (bKENeedleActionRear)
                            {
                                // The rear action follows the same Float, zero and Not rules as
                                // the front, applied at tagMemAdrs+mTgtSrc.
                                if (0 != naRearSrcA![xFrom + x]
                                    || NeedleActionId.Not == outNeedleActionRear![tagMemAdrs + mTgtSrc]) {
                                    if (NeedleActionId.Float != naRearSrcA[xFrom + x] &&
                                        outNeedleActionRear![tagMemAdrs + mTgtSrc] != naRearSrcA[xFrom + x]) {
                                        outNeedleActionRear[tagMemAdrs + mTgtSrc] = naRearSrcA[xFrom + x];
                                        needleInfoChangedRear = true;
                                    }
                                }
                            }
                            if (bKeNotSunkenRearMask && outNotSunkenRear![tagMemAdrs + mTgtSrc] != notSunkenRearSrcA![xFrom + x]) {
                                outNotSunkenRear[tagMemAdrs + mTgtSrc] = notSunkenRearSrcA[xFrom + x];
                                notSunkenFrontchangedRear = true;
                            }
                        }
                        // With an override, the override key is written and the stitch length
                        // table is updated. The slot of the source key receives the override key,
                        // but only while the override's own slot is still 0.
                        if (bKeStichLF) {
                            if (stitchLengthFrontExists) {
                                if (ilWk![xTo + mTgtSrc].Key != key16StitchLengthFront.Key) {
                                    ilWk[xTo + mTgtSrc] = key16StitchLengthFront;
                                    stitchLengthFrontInfoChanged = true;
                                }
                                // CheckTableKeySize is called for each key before it indexes
                                // StichLengthFrontRearw.
                                ikNdUsed.CheckTableKeySize(key16StitchLengthFront.Key);
                                ikNdUsed.CheckTableKeySize(ilWkSrc![xFrom + x].Key);
                                if (ikNdUsed.StichLengthFrontRearw[key16StitchLengthFront.Key].Key == 0) {
                                    ikNdUsed.StichLengthFrontRearw[ilWkSrc![xFrom + x].Key].Key = key16StitchLengthFront.Key;
                                }
                            } else if (defaultData.EmptyStitchLengthIndexFrontValue.Key != ilWkSrc![xFrom + x].Key) {
                                // Without an override, source cells holding the empty stitch
                                // length value are not copied and leave the destination's value in
                                // place. Any other key is copied when it differs and entered into
                                // the table under itself if its slot is 0.
                                if (ilWk![xTo + mTgtSrc].Key != ilWkSrc[xFrom + x].Key) {
                                    ilWk[xTo + mTgtSrc] = ilWkSrc![xFrom + x];
                                    stitchLengthFrontInfoChanged = true;
                                }

                                ikNdUsed.CheckTableKeySize(ilWkSrc![xFrom + x].Key);
                                if (ikNdUsed.StichLengthFrontRearw[ilWkSrc![xFrom + x].Key].Key == 0) {
                                    ikNdUsed.StichLengthFrontRearw[ilWkSrc![xFrom + x].Key].Key = ilWkSrc![xFrom + x].Key;
                                }
                            }
                        }
                        if (bKeStichLSF) {
                            if (stitchLengthSecondFrontExists) {
                                if (ikWk![xTo + mTgtSrc] != itKeyStLF)
                                {
                                    ikWk[xTo + mTgtSrc] = itKeyStLF;
                                    stitchLengthSecondFrontInfoChanged = true;
                                }
                                ikNdUsed.CheckTableKeySize(StitchLengthSecondFront!.Value.Key);
                                // Second stitch length values are enum values cast to byte to
                                // index StichSecondFrontRearw. In the override branch, the source
                                // value's slot receives the override's key while the override's
                                // slot is 0.
                                ikNdUsed.CheckTableKeySize((byte)ikWkSrc![xFrom + x]);
                                if (ikNdUsed.StichSecondFrontRearw[(byte)StitchLengthSecondFront.Value.Key].Key == 0) {
                                    ikNdUsed.StichSecondFrontRearw[(byte)ikWkSrc![xFrom + x]].Key = StitchLengthSecondFront.Value.Key;
                                }
                            } else {
                                if (ikWk![xTo + mTgtSrc] != ikWkSrc![xFrom + x]) {
                                    ikWk[xTo + mTgtSrc] = ikWkSrc![xFrom + x];
                                    stitchLengthSecondFrontInfoChanged = true;
                                }
                                ikNdUsed.CheckTableKeySize((byte)ikWkSrc![xFrom + x]);
                                if (ikNdUsed.StichSecondFrontRearw[(byte)ikWkSrc![xFrom + x]].Key == 0) {
                                    ikNdUsed.StichSecondFrontRearw[(byte)ikWkSrc![xFrom + x]].Key = (byte)ikWkSrc![xFrom + x];
                                }
                            }
                        }

                        if (bKEColor) {
                            if (Color.HasValue) {
                                if (itWk![xTo + mTgtSrc].Key != key16.Key) {
                                    itWk[xTo + mTgtSrc] = key16;
                                    colorInfoChanged = true;
                                }
                                ikNdUsed.CheckTableKeySize(key16.Key);
                                if (ikNdUsed.ColorFrontRearw[key16.Key].Key == 0) {
                                    ikNdUsed.ColorFrontRearw[key16.Key].Key = key16.Key;
                                }
                            } else {
                                if (itSrc![xFrom + x].Key != 0) {
                                    // With UseSrcColorOnEmpty, a source color only fills
                                    // destination cells whose key is 0 and never replaces an
                                    // existing color. A source key of 0 is never copied, and a
                                    // non-zero source key is entered into ColorFrontRearw even
                                    // when no cell was written.
                                    if (!UseSrcColorOnEmpty || (UseSrcColorOnEmpty && itWk![xTo + mTgtSrc].Key == 0)) {
                                        if (itWk![xTo + mTgtSrc].Key != itSrc[xFrom + x].Key) {
                                            itWk[xTo + mTgtSrc] = itSrc[xFrom + x];
                                            colorInfoChanged = true;
                                        }
                                    }
                                    ikNdUsed.CheckTableKeySize(itSrc[xFrom + x].Key);
                                    if (ikNdUsed.ColorFrontRearw[itSrc[xFrom + x].Key].Key == 0) {
                                        ikNdUsed.ColorFrontRearw[itSrc[xFrom + x].Key].Key = itSrc[xFrom + x].Key;
                                    }
                                }
                            }
                            // In technic mode, the destination front action as it stands after
                            // this cell's action write decides whether the color stays. For a
                            // color-clearing action, the table slot of the current color key is
                            // reset and the cell color emptied, so a color copied onto a Not or
                            // Float cell does not survive.
                            if (IsTechnicMode) {
                                switch (outNeedleActionFront![xTo + mTgtSrc]) {
                                    // other version: case NeedleActionId.TakingBackLoop:
                                        // if (outNeedleActionRear != null && NeedleActionId.TakingBackLoop == outNeedleActionRear[tagMemAdrs + mTgtSrc] &&
                                            // Key16.Empty.Key != itWk![xTo + mTgtSrc].Key) {
                                            // // 裏も後ろとりをしている針は色を消す
                                            // itWk[xTo + mTgtSrc] = Key16.Empty;
                                            // colorInfoChanged = true;
                                        // }
                                        // break;
                                    default:
                                        if (IsColorClearingNeedleAction(outNeedleActionFront[xTo + mTgtSrc])) {
                                            ikNdUsed.ColorFrontRearw[itWk![xTo + mTgtSrc].Key].Key = Key16.Empty.Key;
                                            if (Key16.Empty.Key != itWk[xTo + mTgtSrc].Key) {
                                                itWk[xTo + mTgtSrc] = Key16.Empty;
                                                colorInfoChanged = true;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                        if (bKeColorYc) {
                            if (YCColor.HasValue) {
                                if (ikYcIndFrWkWk![xTo + mTgtSrc].Key != keyYcColor.Key) {
                                    ikYcIndFrWkWk[xTo + mTgtSrc] = keyYcColor;
                                    ycColorFrontInfoChanged = true;
                                }
                                // YC colors follow the same override, zero-skip and table rules as
                                // front colors, except that UseSrcColorOnEmpty does not apply; the
                                // technic-mode clearing below uses the same front action test.
                                ikNdUsed.CheckTableKeySize(keyYcColor.Key);
                                if (ikNdUsed.YCColorFrontRearw[keyYcColor.Key].Key == 0) {
                                    ikNdUsed.YCColorFrontRearw[keyYcColor.Key].Key = keyYcColor.Key;
                                }
                            } else {
                                if (ikYcWkSrc2![xFrom + x].Key != 0) {
                                    if (ikYcIndFrWkWk![xTo + mTgtSrc].Key != ikYcWkSrc2[xFrom + x].Key) {
                                        ikYcIndFrWkWk[xTo + mTgtSrc] = ikYcWkSrc2[xFrom + x];
                                        ycColorFrontInfoChanged = true;
                                    }
                                    ikNdUsed.CheckTableKeySize(ikYcWkSrc2[xFrom + x].Key);
                                    if (ikNdUsed.YCColorFrontRearw[ikYcWkSrc2[xFrom + x].Key].Key == 0) {
                                        ikNdUsed.YCColorFrontRearw[ikYcWkSrc2[xFrom + x].Key].Key = ikYcWkSrc2[xFrom + x].Key;
                                    }
                                }
                            }
                            if (IsTechnicMode) {
                                switch (outNeedleActionFront![xTo + mTgtSrc]) {
                                    // other version: case NeedleActionId.TakingBackLoop:
                                        // if (outNeedleActionRear != null && NeedleActionId.TakingBackLoop == outNeedleActionRear[tagMemAdrs + mTgtSrc] &&
                                            // Key16.Empty.Key != ikYcIndFrWkWk![xTo + mTgtSrc].Key) {
                                            // // 裏も後ろとりをしている針は色を消す
                                            // ikYcIndFrWkWk[xTo + mTgtSrc] = Key16.Empty;
                                            // ycColorFrontInfoChanged = true;
                                        // }
                                        // break;
                                    default:
                                        if (IsColorClearingNeedleAction(outNeedleActionFront[xTo + mTgtSrc])) {
                                            ikNdUsed.YCColorFrontRearw[ikYcIndFrWkWk![xTo + mTgtSrc].Key].Key = Key16.Empty.Key;
                                            if (Key16.Empty.Key != ikYcIndFrWkWk[xTo + mTgtSrc].Key) {
                                                ikYcIndFrWkWk[xTo + mTgtSrc] = Key16.Empty;
                                                ycColorFrontInfoChanged = true;
                                            }
                                        }
                                        break;
                                }
                            }
                        }



                        // In bIdIgnoreNaNotSymbolNot mode, KeKey and both offsets are copied only
                        // where the source KeKey is non-zero, so zero IDs leave the destination
                        // untouched; that mode therefore needs the KeKey buffer. Otherwise each of
                        // the three kinds is copied wherever it differs.
                        if (!bIdIgnoreNaNotSymbolNot || (bIdIgnoreNaNotSymbolNot && ikSrc![xFrom + x].Key != 0)) {//ID指定0を無視して貼り付けを行う
                            if (bKeKey && iik![xTo + mTgtSrc].Key != ikSrc![xFrom + x].Key) {
                                iik[xTo + mTgtSrc] = ikSrc[xFrom + x];
                                keKeyInfoChanged = true;
                            }
                            if (bKeOffsetX && itOfsOutX![xTo + mTgtSrc] != ikOfsX![xFrom + x]) {
                                itOfsOutX[xTo + mTgtSrc] = ikOfsX![xFrom + x];
                                kEOffsetXInfoChanged = true;
                            }
                            if (bKeOffsetY && itOfsOutY![xTo + mTgtSrc] != JkOfsY![xFrom + x]) {
                                itOfsOutY[xTo + mTgtSrc] = JkOfsY![xFrom + x];
                                kEOffsetYInfoChanged = true;
                            }
                        }


                        // When form flags are inserted while front needle actions are off, the
                        // front action is normalised. A source Not is copied, and anything else
                        // resets the cell to the default front action; the front buffer is then
                        // always reported as changed.
                        if (bShapeId && !bKENeedleAction) {
                            if (NeedleActionId.Not == naFrontSrcA![xFrom + x]) {
                                outNeedleActionFront![xTo + mTgtSrc] = naFrontSrcA[xFrom + x];
                                needleInfoChanged = true;
                            } else if (outNeedleActionFront![xTo + mTgtSrc] != defaultData.DefaultNeedleActionFrontValue) {
                                outNeedleActionFront[xTo + mTgtSrc] = defaultData.DefaultNeedleActionFrontValue;
                                needleInfoChanged = true;
                            }
                        }
                        // The rear side is normalised the same way at tagMemAdrs+mTgtSrc, without
                        // the relative-racking length check that guards the other rear writes.
                        if (bShapeIdL1 && !bKENeedleActionRear) {
                            if (NeedleActionId.Not == naRearSrcA![xFrom + x]) {
                                outNeedleActionRear![tagMemAdrs + mTgtSrc] = naRearSrcA[xFrom + x];
                                needleInfoChangedRear = true;
                            } else if (outNeedleActionRear![tagMemAdrs + mTgtSrc] != defaultData.DefaultNeedleActionRearValue) {
                                outNeedleActionRear[tagMemAdrs + mTgtSrc] = defaultData.DefaultNeedleActionRearValue;
                                needleInfoChangedRear = true;
                            }
                        }



                        // Rear stitch lengths, rear colors and rear YC colors mirror their front
                        // counterparts but are written at tagMemAdrs+mTgtSrc. Under relative
                        // racking they are written only below the rear action buffer length.
                        if (false == IsRelativeRacking || (IsRelativeRacking && tagMemAdrs + mTgtSrc < outNeedleActionRear!.Length)) {
                            if (bKeStichLR) {
                                if (stitchLengthRearExists) {
                                    if (ilWkR![tagMemAdrs + mTgtSrc].Key != key16StitchLengthRear.Key) {
                                        ilWkR[tagMemAdrs + mTgtSrc] = key16StitchLengthRear;
                                        stitchLengthRearInfoChanged = true;
                                    }
                                    ikNdUsed.CheckTableKeySize(key16StitchLengthRear.Key);
                                    ikNdUsed.CheckTableKeySize(ilWkSrcR![xFrom + x].Key);
                                    if (ikNdUsed.StichLengthFrontRearw[key16StitchLengthRear.Key].Key == 0) {
                                        ikNdUsed.StichLengthFrontRearw[ilWkSrcR![xFrom + x].Key].Key = key16StitchLengthRear.Key;
                                    }
                                } else if (defaultData.EmptyStitchLengthIndexRearValue.Key != ilWkSrcR![xFrom + x].Key) {
                                    if (ilWkR![tagMemAdrs + mTgtSrc].Key != ilWkSrcR[xFrom + x].Key) {
                                        ilWkR[tagMemAdrs + mTgtSrc] = ilWkSrcR[xFrom + x];
                                        stitchLengthRearInfoChanged = true;
                                    }
                                    ikNdUsed.CheckTableKeySize(ilWkSrcR![xFrom + x].Key);
                                    if (ikNdUsed.StichLengthFrontRearw[ilWkSrcR![xFrom + x].Key].Key == 0) {
                                        ikNdUsed.StichLengthFrontRearw[ilWkSrcR![xFrom + x].Key].Key = ilWkSrcR![xFrom + x].Key;
                                    }
                                }
                            }
                            if (bKeStichLSR) {
                                if (stitchLengthSecondRearExists) {
                                    if (ikWkR![tagMemAdrs + mTgtSrc] != itKeyStLR) {
                                        ikWkR[tagMemAdrs + mTgtSrc] = itKeyStLR;
                                        stitchLengthSecondRearInfoChanged = true;
                                    }
                                    ikNdUsed.CheckTableKeySize(StitchLengthSecondRear!.Value.Key);
                                    ikNdUsed.CheckTableKeySize((byte)ikWkSrcR![xFrom + x]);
                                    if (ikNdUsed.StichSecondFrontRearw[(byte)StitchLengthSecondRear.Value.Key].Key == 0) {
                                        ikNdUsed.StichSecondFrontRearw[(byte)ikWkSrcR![xFrom + x]].Key = StitchLengthSecondRear.Value.Key;
                                    }
                                } else {
                                    if (ikWkR![tagMemAdrs + mTgtSrc] != ikWkSrcR![xFrom + x]) {
                                        ikWkR[tagMemAdrs + mTgtSrc] = ikWkSrcR![xFrom + x];
                                        stitchLengthSecondRearInfoChanged = true;
                                    }
                                    ikNdUsed.CheckTableKeySize((byte)ikWkSrcR![xFrom + x]);
                                    if (ikNdUsed.StichSecondFrontRearw[(byte)ikWkSrcR![xFrom + x]].Key == 0) {
                                        ikNdUsed.StichSecondFrontRearw[(byte)ikWkSrcR![xFrom + x]].Key = (byte)ikWkSrcR![xFrom + x];
                                    }
                                }
                            }
                            if (bKEColorRear) {
                                if (Color.HasValue) {
                                    if (jrWk![tagMemAdrs + mTgtSrc].Key != key16R.Key) {
                                        jrWk[tagMemAdrs + mTgtSrc] = key16R;
                                        colorInfoChangedRear = true;
                                    }
                                    ikNdUsed.CheckTableKeySize(key16R.Key);
                                    if (ikNdUsed.ColorFrontRearw[key16R.Key].Key == 0) {
                                        ikNdUsed.ColorFrontRearw[key16R.Key].Key = key16R.Key;
                                    }
                                } else {
                                    if (jrSrc![xFrom + x].Key != 0) {
                                        if (!UseSrcColorOnEmpty || (UseSrcColorOnEmpty && jrWk![tagMemAdrs + mTgtSrc].Key == 0)) {
                                            if (jrWk![tagMemAdrs + mTgtSrc].Key != jrSrc[xFrom + x].Key) {
                                                jrWk[tagMemAdrs + mTgtSrc] = jrSrc[xFrom + x];
                                                colorInfoChangedRear = true;
                                            }
                                        }
                                        ikNdUsed.CheckTableKeySize(jrSrc[xFrom + x].Key);
                                        if (ikNdUsed.ColorFrontRearw[jrSrc[xFrom + x].Key].Key == 0) {
                                            ikNdUsed.ColorFrontRearw[jrSrc[xFrom + x].Key].Key = jrSrc[xFrom + x].Key;
                                        }
                                    }
                                }
                                // The rear color is cleared by the same
                                // IsColorClearingNeedleAction test, applied to the rear action at
                                // the racked rear index.
                                if (IsTechnicMode) {
                                    switch (outNeedleActionRear![tagMemAdrs + mTgtSrc]) {
                                        // other version: case NeedleActionId.TakingBackLoop:
                                            // if (outNeedleActionFront != null && NeedleActionId.TakingBackLoop == outNeedleActionFront[xTo + mTgtSrc] &&
                                                // Key16.Empty.Key != jrWk![tagMemAdrs + mTgtSrc].Key) {
                                                // // 表も後ろとりをしている針は色を消す
                                                // jrWk[tagMemAdrs + mTgtSrc] = Key16.Empty;
                                                // colorInfoChangedRear = true;
                                            // }
                                            // break;
                                        default:
                                            if (IsColorClearingNeedleAction(outNeedleActionRear[tagMemAdrs + mTgtSrc])) {
                                                ikNdUsed.ColorFrontRearw[jrWk![tagMemAdrs + mTgtSrc].Key].Key = Key16.Empty.Key;
                                                if (Key16.Empty.Key != jrWk[tagMemAdrs + mTgtSrc].Key) {
                                                    jrWk[tagMemAdrs + mTgtSrc] = Key16.Empty;
                                                    colorInfoChangedRear = true;
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                            if (bKeColorYcRear) {
                                if (YCColor.HasValue) {
                                    if (ikYcIndRrWk![tagMemAdrs + mTgtSrc].Key != keyYcColorR.Key) {
                                        ikYcIndRrWk[tagMemAdrs + mTgtSrc] = keyYcColorR;
                                        ycColorRearInfoChanged = true;
                                    }
                                    ikNdUsed.CheckTableKeySize(keyYcColorR.Key);
                                    if (ikNdUsed.YCColorFrontRearw[keyYcColorR.Key].Key == 0) {
                                        ikNdUsed.YCColorFrontRearw[keyYcColorR.Key].Key = keyYcColorR.Key;
                                    }
                                } else {
                                    if (ikYcIndRrSrc2![xFrom + x].Key != 0) {
                                        if (ikYcIndRrWk![tagMemAdrs + mTgtSrc].Key != ikYcIndRrSrc2[xFrom + x].Key) {
                                            ikYcIndRrWk[tagMemAdrs + mTgtSrc] = ikYcIndRrSrc2[xFrom + x];
                                            ycColorRearInfoChanged = true;
                                        }
                                        ikNdUsed.CheckTableKeySize(ikYcIndRrSrc2[xFrom + x].Key);
                                        if (ikNdUsed.YCColorFrontRearw[ikYcIndRrSrc2[xFrom + x].Key].Key == 0) {
                                            ikNdUsed.YCColorFrontRearw[ikYcIndRrSrc2[xFrom + x].Key].Key = ikYcIndRrSrc2[xFrom + x].Key;
                                        }
                                    }
                                }
                                if (IsTechnicMode) {
                                    switch (outNeedleActionRear![tagMemAdrs + mTgtSrc]) {
                                        // other version: case NeedleActionId.TakingBackLoop:
                                            // if (outNeedleActionFront != null && NeedleActionId.TakingBackLoop == outNeedleActionFront[xTo + mTgtSrc] &&
                                                // Key16.Empty.Key != ikYcIndRrWk![tagMemAdrs + mTgtSrc].Key) {
                                                // // 表も後ろとりをしている針は色を消す
                                                // ikYcIndRrWk[tagMemAdrs + mTgtSrc] = Key16.Empty;
                                                // ycColorRearInfoChanged = true;
                                            // }
                                            // break;
                                        default:
                                            if (IsColorClearingNeedleAction(outNeedleActionRear[tagMemAdrs + mTgtSrc])) {
                                                ikNdUsed.YCColorFrontRearw[ikYcIndRrWk![tagMemAdrs + mTgtSrc].Key].Key = Key16.Empty.Key;
                                                if (Key16.Empty.Key != ikYcIndRrWk[tagMemAdrs + mTgtSrc].Key) {
                                                    ikYcIndRrWk[tagMemAdrs + mTgtSrc] = Key16.Empty;
                                                    ycColorRearInfoChanged = true;
                                                }
                                            }
                                            break;
                                    }
                                }
                            }
                        }



                        // Range marks are written at the front index only, regardless of racking.
                        if (bKeRangeMarks && iikRM![xTo + mTgtSrc] != ikRMSrc![xFrom + x]) {
                            iikRM[xTo + mTgtSrc] = ikRMSrc[xFrom + x];
                            rangeMarksInfoChanged = true;
                        }

                        // In bIdIgnoreNaNotSymbolNot mode, only non-zero symbols are written, and
                        // each such write is marked as a change even when the value was already
                        // there; otherwise a symbol is copied only when it differs.
                        if (bSymbolId) {
                            if (bIdIgnoreNaNotSymbolNot) {
                                if ((ushort)symbolIdDataSrc![xFrom + x] != 0){
                                    outSymbolId![xTo + mTgtSrc] = symbolIdDataSrc[xFrom + x];
                                    symbolInfoChanged = true;
                                }
                            } else if (outSymbolId![xTo + mTgtSrc] != symbolIdDataSrc![xFrom + x]) {
                                outSymbolId[xTo + mTgtSrc] = symbolIdDataSrc[xFrom + x];
                                symbolInfoChanged = true;
                            }
                            // In designer mode a non-empty destination symbol overrides the cell.
                            // Without a jacquard source, the jacquard key is emptied and both
                            // needle actions are set to 0. With a jacquard source, the actions and
                            // keys copied above are kept.
                            if (bDesignerModeMask && (ushort)outSymbolId![xTo + mTgtSrc] != 0) {
                                if (bJK && !hasJKSource && Key16.Empty.Key != outKeyJK![xTo + mTgtSrc].Key) {
                                    outKeyJK[xTo + mTgtSrc] = JKey16.Empty;
                                    jkChanged = true;
                                }
                                if (!hasJKSource) {
                                    if (bKENeedleAction && (byte)outNeedleActionFront![xTo + mTgtSrc] != 0) {
                                        outNeedleActionFront[xTo + mTgtSrc] = 0;
                                        needleInfoChanged = true;
                                    }
                                    if (bKENeedleActionRear) {
                                        if (false == IsRelativeRacking || (IsRelativeRacking && tagMemAdrs + mTgtSrc < outNeedleActionRear!.Length)) {
                                            if ((byte)outNeedleActionRear![tagMemAdrs + mTgtSrc] != 0) {
                                                outNeedleActionRear[tagMemAdrs + mTgtSrc] = 0;
                                                needleInfoChangedRear = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // The jacquard key is copied only when a real source exists, never in the
                        // symbol-only case.
                        if (bJK && hasJKSource && outKeyJK![xTo + mTgtSrc].Key != jk![xFrom + x].Key) {
                            outKeyJK[xTo + mTgtSrc] = jk[xFrom + x];
                            jkChanged = true;
                        }


                        // Outside technic mode, when a symbol was inserted into a destination
                        // where destIsKA is off and NotKnittingSymbolId holds for the resulting
                        // symbol, front and rear colors and YC colors are emptied and the table
                        // slot of the old key is reset. The rear part keeps the relative-racking
                        // bound, measured here against the rear color buffer.
                        if (false == IsTechnicMode && bSymbolId && !destIsKA && !HasHandleSourceAsPatternElement && NotKnittingSymbolId(outSymbolId![xTo + mTgtSrc])) {
                            if (bKEColor) {
                                ikNdUsed.ColorFrontRearw[itWk![xTo + mTgtSrc].Key].Key = Key16.Empty.Key;
                                if (Key16.Empty.Key != itWk[xTo + mTgtSrc].Key) {
                                    // 空文字以外のIdが挿入された際は色が無くなる。
                                    itWk[xTo + mTgtSrc] = Key16.Empty;
                                    colorInfoChanged = true;
                                }
                            }
                            if (bKeColorYc) {
                                ikNdUsed.YCColorFrontRearw[ikYcIndFrWkWk![xTo + mTgtSrc].Key].Key = Key16.Empty.Key;
                                if (Key16.Empty.Key != ikYcIndFrWkWk[xTo + mTgtSrc].Key) {
                                    // 空文字以外のIdが挿入された際は色が無くなる。
                                    ikYcIndFrWkWk[xTo + mTgtSrc] = Key16.Empty;
                                    ycColorFrontInfoChanged = true;
                                }
                            }
                            if (false == IsRelativeRacking || (IsRelativeRacking && tagMemAdrs + mTgtSrc < jrWk!.Length)) {
                                if (bKEColorRear) {
                                    ikNdUsed.ColorFrontRearw[jrWk![tagMemAdrs + mTgtSrc].Key].Key = Key16.Empty.Key;
                                    if (Key16.Empty.Key != jrWk[tagMemAdrs + mTgtSrc].Key) {
                                        // 空文字以外のIdが挿入された際は色が無くなる。
                                        jrWk[tagMemAdrs + mTgtSrc] = Key16.Empty;
                                        colorInfoChangedRear = true;
                                    }
                                }
                                if (bKeColorYcRear) {
                                    ikNdUsed.YCColorFrontRearw[ikYcIndRrWk![tagMemAdrs + mTgtSrc].Key].Key = Key16.Empty.Key;
                                    if (Key16.Empty.Key != ikYcIndRrWk[tagMemAdrs + mTgtSrc].Key) {
                                        // 空文字以外のIdが挿入された際は色が無くなる。
                                        ikYcIndRrWk[tagMemAdrs + mTgtSrc] = Key16.Empty;
                                        ycColorRearInfoChanged = true;
                                    }
                                }
                            }
                        }
                        // This check reads both jrWk and itWk, so it relies on both color buffers
                        // being open whenever relative racking is used outside technic mode. It
                        // runs after all other writes for the cell, so it sees the final actions
                        // and colors.
                        if (false == IsTechnicMode && 
                            IsRelativeRacking &&
                            false == destIsKA &&
                            tagMemAdrs + mTgtSrc < outNeedleActionRear!.Length &&
                            NeedleActionIdExtensionInData.IsKnitting(outNeedleActionRear[tagMemAdrs + mTgtSrc]) &&
                            Key16.Empty.Key == jrWk![tagMemAdrs + mTgtSrc].Key &&
                            NeedleActionIdExtensionInData.IsKnitting(outNeedleActionFront![xTo + mTgtSrc]) &&
                            Key16.Empty.Key != itWk![xTo + mTgtSrc].Key) {
                            // 挿入先裏色無し且つ
                            // 挿入先裏ニードルムーブメントが編成且つ
                            // 挿入先表ニードルムーブメントが編成
                            // の場合には、裏色に挿入先の表色をコピーする。
                            jrWk[tagMemAdrs + mTgtSrc] = itWk[xTo + mTgtSrc];
                            colorInfoChangedRear = true;
                        }
                    }
                }
                // This is the single advance for every cell that was not passed over by an early
                // continue; each early continue advances mTgtSrc itself, so offsets never fall out
                // of step.
                mTgtSrc++;
            } //挿入ループ
        }
        // Every opened buffer is closed and set back on the destination row even when nothing
        // changed; the flag passed to CloseDirectData is true only if some cell was processed and
        // that buffer really changed. Front and rear action buffers also count as changed whenever
        // form flags were inserted.
        if (outNeedleActionFront != null) {
            ndNeedleActionFrontWrite!.CloseDirectData(needleInfoChanged1Once && (needleInfoChanged | bShapeId));
            rowPackB.Set(NeedleDataKind.NeedleActionFront, ndNeedleActionFrontWrite);
        }

        if (outNotSunkenFront != null) {
            ndnotSunkenFrontWriteWk!.CloseDirectData(needleInfoChanged1Once && notSunkenFrontchanged);
            rowPackB.Set(NeedleDataKind.SystemModificationFront, ndnotSunkenFrontWriteWk);
        }

        if (ilWk != null) {
            ilWkWrite!.CloseDirectData(needleInfoChanged1Once && stitchLengthFrontInfoChanged);
            rowPackB.Set(NeedleDataKind.StitchLengthIndexFront, ilWkWrite);
        }

        if (ikWk != null) {
            ikWkWrite!.CloseDirectData(needleInfoChanged1Once && stitchLengthSecondFrontInfoChanged);
            rowPackB.Set(NeedleDataKind.StitchLengthSecondFront, ikWkWrite);
            // An override with a non-empty key is also written to the row's second stitch length
            // control data; an empty override leaves the control data as it was, matching the 0
            // written to each cell.
            if (stitchLengthSecondFrontExists) {
                if (StitchLengthSecondFront.HasValue) {
                    if (StitchLengthSecondFront.Value.Key != Key16.Empty.Key) {
                        // 第２糸長値が無い場合は、第２糸長はオフのままとする
                        IControlDataStitchLengthSecondFrontRw s = rowPackB.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront).GetWriteable();
                        s.SetKey(StitchLengthSecondFront.Value);
                        rowPackB.Set(ControlDataKind.StitchLengthSecondFront, s);
                    }
                }
            }
        }

        if (itWk != null) {
            iIndFrWkWrite!.CloseDirectData(needleInfoChanged1Once && colorInfoChanged);
            rowPackB.Set(NeedleDataKind.ColorIndexFront, iIndFrWkWrite);
        }
        if (ikYcIndFrWkWk != null) {
            ikYcIndFrWkWrite!.CloseDirectData(needleInfoChanged1Once && ycColorFrontInfoChanged);
            rowPackB.Set(NeedleDataKind.YcDefinitionColorKeyFront, ikYcIndFrWkWrite);
        }

        if (outNeedleActionRear != null) {
            ndNeedleActionRearWrite!.CloseDirectData(needleInfoChanged1Once && (needleInfoChangedRear | bShapeIdL1));
            rowPackB.Set(NeedleDataKind.NeedleActionRear, ndNeedleActionRearWrite);
        }
        if (outNotSunkenRear != null) {
            ndnotSunkenRearWriteWk!.CloseDirectData(needleInfoChanged1Once && notSunkenFrontchangedRear);
            rowPackB.Set(NeedleDataKind.SystemModificationRear, ndnotSunkenRearWriteWk);
        }

        if (ikWkR != null) {
            ikWkWriteR!.CloseDirectData(needleInfoChanged1Once && stitchLengthSecondRearInfoChanged);
            rowPackB.Set(NeedleDataKind.StitchLengthSecondRear, ikWkWriteR);
            if (stitchLengthSecondRearExists) {
                // Reading StitchLengthSecondRear.Value here holds because
                // stitchLengthSecondRearExists becomes true only when that override has a value.
                if (StitchLengthSecondRear!.Value.Key != Key16.Empty.Key) {
                    // 第２糸長値が無い場合は、第２糸長はオフのままとする
                    IControlDataStitchLengthSecondRearRw s = rowPackB.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear).GetWriteable();
                    s.SetKey(StitchLengthSecondRear.Value);
                    rowPackB.Set(ControlDataKind.StitchLengthSecondRear, s);
                }
            }
        }

        if (ilWkR != null) {
            ilWkWriteR!.CloseDirectData(needleInfoChanged1Once && stitchLengthRearInfoChanged);
            rowPackB.Set(NeedleDataKind.StitchLengthIndexRear, ilWkWriteR);
        }

        if (jrWk != null) {
            iIndRrWkWrite!.CloseDirectData(needleInfoChanged1Once && colorInfoChangedRear);
            rowPackB.Set(NeedleDataKind.ColorIndexRear, iIndRrWkWrite);
        }
        if (ikYcIndRrWk != null) {
            ikYcIndRrWkWrite!.CloseDirectData(needleInfoChanged1Once && ycColorRearInfoChanged);
            rowPackB.Set(NeedleDataKind.YcDefinitionColorKeyRear, ikYcIndRrWkWrite);
        }

        if (iik != null) {
            ikWkWrite0!.CloseDirectData(needleInfoChanged1Once && keKeyInfoChanged);
            rowPackB.Set(NeedleDataKind.KeKey, ikWkWrite0);
        }
        if (itOfsOutX != null) {
            ikOfsOutX!.CloseDirectData(needleInfoChanged1Once && kEOffsetXInfoChanged);
            rowPackB.Set(NeedleDataKind.KeOffsetX, ikOfsOutX);
        }
        if (itOfsOutY != null) {
            ikOfsOutY!.CloseDirectData(needleInfoChanged1Once && kEOffsetYInfoChanged);
            rowPackB.Set(NeedleDataKind.KeOffsetY, ikOfsOutY);
        }
        if (iikRM != null) {
            ikRMWkWrite!.CloseDirectData(needleInfoChanged1Once && rangeMarksInfoChanged);
            rowPackB.Set(NeedleDataKind.NeedleRangeMarks, ikRMWkWrite);
        }

        if (outSymbolId != null) {
            ndSymbolIdWrite!.CloseDirectData(needleInfoChanged1Once && symbolInfoChanged);
            rowPackB.Set(NeedleDataKind.SymbolId, ndSymbolIdWrite);
        }


        if (outKeyJK != null) {
            ndJKWrite!.CloseDirectData(needleInfoChanged1Once && jkChanged);
            rowPackB.Set(NeedleDataKind.JacquardKey, ndJKWrite);
        }



        // The source-needle and source-row buffers share one flag, so any auto-correction reports
        // both as changed.
        if (valuesSource != null) {
            sourceRowWrite.CloseDirectData(needleInfoChanged1Once && autoCorrectionSourceInfoChanged);
            rowPackB.Set(NeedleDataKind.SourceNeedle, sourceRowWrite);
        }

        if (valuesSourceRow != null) {
            sourceRowWriteRow.CloseDirectData(needleInfoChanged1Once && autoCorrectionSourceInfoChanged);
            rowPackB.Set(NeedleDataKind.SourceRow, sourceRowWriteRow);
        }

        // The call is made only for a design source row and only when destIsKA is off; it works on
        // the source state and row, not on the destination.
        if (!destIsKA && rowPackA.IsDesignRow)
        {
            SetUsedFlagsForTechnicRowsOfDesignRow(srcStateData, rowPackA);
        }




        // The remaining kinds in needleDataKindsAll that the mask names are copied as whole blocks
        // with AreaCopy, using the same xFrom, xTo, insertCount and spanLength as the loop. It
        // receives neither tagMemAdrs nor the protection and transparency data the loop consults,
        // and each result is closed as changed.
        foreach (var needleDataKind in needleDataKindsAll) {
            if ((needleDataKind & dataKindMask) == 0) continue;
            switch (needleDataKind) {
                // other version: case NeedleDataKind.RapportReferenceColoringFlags:
                // case NeedleDataKind.RapportReferenceRows:
                // case NeedleDataKind.RapportReferenceColors:
                // case NeedleDataKind.RapportReferenceColorsRear: {
                        // Key16[]? srcPtr;
                        // rowPackA.GetOrDefault<INeedleDataBase<Key16>>(needleDataKind).TryGetInternalBuffer(out srcPtr);
                        // INeedleDataBaseRw<Key16>? destRw = rowPackB.GetOrDefault<INeedleDataBase<Key16>>(needleDataKind).GetWriteable();
                        // if (srcPtr != null && destRw != null) {
                            // AreaCopy(srcPtr, destRw.OpenDirectData(), xFrom, xTo, insertCount, spanLength);
                            // destRw.CloseDirectData(true);
                            // rowPackB.Set(needleDataKind, destRw);
                        // }
                    // }
                    // break;
                // other version: case NeedleDataKind.KeHEdit:
                // case NeedleDataKind.KeHEditRear: {
                        // KeKey16[]? ptfp;
                        // rowPackA.GetOrDefault<INeedleDataBase<KeKey16>>(needleDataKind).TryGetInternalBuffer(out ptfp);
                        // INeedleDataBaseRw<KeKey16>? infpwk = rowPackB.GetOrDefault<INeedleDataBase<KeKey16>>(needleDataKind)
                           // .GetWriteable();
                        // if (ptfp != null && infpwk != null) {
                            // AreaCopy(ptfp, infpwk.OpenDirectData(), xFrom, xTo, insertCount, spanLength);
                            // infpwk.CloseDirectData(true);
                            // rowPackB.Set(needleDataKind, infpwk);
                        // }
                    // }
                    // break;
                case NeedleDataKind.ExpandFlags: {
                        ExpandFlags[]? ndArcOld;
                        rowPackA.GetOrDefault<INeedleDataBase<ExpandFlags>>(needleDataKind).TryGetInternalBuffer(out ndArcOld);
                        var ndArc = rowPackB.GetOrDefault<INeedleDataBase<ExpandFlags>>(needleDataKind).GetWriteable();
                        // The block is copied only when both the source buffer and a writable
                        // destination exist; otherwise the destination row keeps its expand flags.
                        if (ndArcOld != null && ndArc != null) {
                            AreaCopy(ndArcOld, ndArc.OpenDirectData(), xFrom, xTo, insertCount, spanLength);
                            ndArc.CloseDirectData(true);
                            rowPackB.Set(needleDataKind, ndArc);
                        }
                    }
                    break;
                case NeedleDataKind.FormPieceSeparation: {
                    FormPieceSeparationFlags[]? ptSeg;
                    rowPackA.GetOrDefault<INeedleDataBase<FormPieceSeparationFlags>>(needleDataKind).TryGetInternalBuffer(out ptSeg);
                    INeedleDataBaseRw<FormPieceSeparationFlags>? ptSegWk = rowPackB.GetOrDefault<INeedleDataBase<FormPieceSeparationFlags>>(needleDataKind).GetWriteable();
                    // Form piece separation flags are copied under the same rule, needing both
                    // buffers.
                    if (ptSeg != null && ptSegWk != null) {
                        AreaCopy(ptSeg, ptSegWk.OpenDirectData(), xFrom, xTo, insertCount, spanLength);
                        ptSegWk.CloseDirectData(true);
                        rowPackB.Set(needleDataKind, ptSegWk);
                    }
                    break;
                }
                // other version: case NeedleDataKind.SlWd:
                // case NeedleDataKind.SlWdRear: {
                        // INeedleDataBaseRw<byte>? ptLMks = rowPackB.GetOrDefault<INeedleDataBase<byte>>(needleDataKind).GetWriteable();
                        // if (ptLMks != null) {
                            // byte[] ptSlWd = ptLMks.OpenDirectData();
                            // byte[]? ptLMk = null;
                            // rowPackA.GetOrDefault<INeedleDataBase<byte>>(needleDataKind).TryGetInternalBuffer(out ptLMk);
                            // if (ptLMk != null) {
                                // AreaCopy(ptLMk, ptSlWd, xFrom, xTo, insertCount, spanLength);
                            // }
                            // ptLMks.CloseDirectData(true);
                            // rowPackB.Set(needleDataKind, ptLMks);
                        // }
                        // break;
                    // }
                case NeedleDataKind.RowLayer: {
                        INeedleDataBaseRw<KwLayer>? ptKwLs = rowPackB.GetOrDefault<INeedleDataBase<KwLayer>>(needleDataKind).GetWriteable();
                        if (ptKwLs != null) {
                            KwLayer[] ptKwL = ptKwLs.OpenDirectData();
                            KwLayer[]? ptKwLsrc = null;
                            var SrcKSpLyr = rowPackA.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default;
                            var DstKSpLyr = rowPackB.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? default;

                            // When neither row has per-needle layers, a block is written only if
                            // the rows' layer values differ, and then it is filled from the source
                            // layer.
                            if (false == rowPackA.UsedNeedleData.Contains(NeedleDataKind.RowLayer)
                                && false == rowPackB.UsedNeedleData.Contains(NeedleDataKind.RowLayer)) {
                                // other version: if (KwLayer.StrictlyKnitted == DstKSpLyr) {
                                    // for (int ctr = 0; ctr < ptKwL.Length; ++ctr) {
                                        // ptKwL[ctr] = KwLayer.StrictlyKnitted;
                                    // }
                                // }
                                if (SrcKSpLyr != DstKSpLyr) {
                                    // globalKwLayerArray is a reused scratch array that only
                                    // grows. It is sized to at least the source needle count and
                                    // filled over its whole length with the source row's single
                                    // layer, so a source layer L over 200 needles yields 200
                                    // entries of L for AreaCopy.
                                    if (globalKwLayerArray == null) {
                                        globalKwLayerArray = new KwLayer[rowPackA.State.NrOfNeedles];
                                    }
                                    if (globalKwLayerArray.Length < rowPackA.State.NrOfNeedles) {
                                        globalKwLayerArray = new KwLayer[rowPackA.State.NrOfNeedles];
                                    }
                                    for (int ctr = 0; ctr < globalKwLayerArray.Length; ctr++)
                                    {
                                        globalKwLayerArray[ctr] = SrcKSpLyr;
                                    }
                                    ptKwLsrc = globalKwLayerArray;
                                                                      
                                }
                            }
                            else if (false == rowPackB.UsedNeedleData.Contains(NeedleDataKind.RowLayer)) {
                                // other version: if (KwLayer.StrictlyKnitted == DstKSpLyr) {
                                    // for (int ctr = 0; ctr < ptKwL.Length; ++ctr) {
                                        // ptKwL[ctr] = KwLayer.StrictlyKnitted;
                                    // }
                                // }
                                rowPackA.GetOrDefault<INeedleDataBase<KwLayer>>(needleDataKind).TryGetInternalBuffer(out ptKwLsrc);
                            }
                            else if (false == rowPackA.UsedNeedleData.Contains(NeedleDataKind.RowLayer)) {
                                // Only the destination has per-needle layers, so the source row's
                                // single layer is spread out as above and replaces the
                                // destination's per-needle values in the span.
                                if (globalKwLayerArray == null) {
                                    globalKwLayerArray = new KwLayer[rowPackA.State.NrOfNeedles];
                                }
                                if (globalKwLayerArray.Length < rowPackA.State.NrOfNeedles) {
                                    globalKwLayerArray = new KwLayer[rowPackA.State.NrOfNeedles];
                                }
                                for (int ctr = 0; ctr < globalKwLayerArray.Length; ctr++) {
                                    globalKwLayerArray[ctr] = SrcKSpLyr;
                                }
                                ptKwLsrc = globalKwLayerArray;
                            }
                            else {
                                // Both rows have per-needle layers, so the source buffer is copied
                                // directly.
                                rowPackA.GetOrDefault<INeedleDataBase<KwLayer>>(needleDataKind).TryGetInternalBuffer(out ptKwLsrc);
                            }
                            // When neither row has per-needle layers and their layers match, no
                            // source array exists and nothing is copied, yet the buffer is still
                            // closed as changed and set back.
                            if (ptKwLsrc != null) {
                                AreaCopy(ptKwLsrc, ptKwL, xFrom, xTo, insertCount, spanLength);
                            }
                            ptKwLs.CloseDirectData(true);
                            rowPackB.Set(needleDataKind, ptKwLs);
                        }
                        break;
                    }
                case NeedleDataKind.Selection: {
                        SelectionKind[]? ptSKs;
                        rowPackA.GetOrDefault<INeedleDataBase<SelectionKind>>(needleDataKind).TryGetInternalBuffer(out ptSKs);
                        INeedleDataBaseRw<SelectionKind>? ptSKw = rowPackB.GetOrDefault<INeedleDataBase<SelectionKind>>(needleDataKind)
                           .GetWriteable();
                        if (ptSKs != null && ptSKw != null) {
                            AreaCopy(ptSKs, ptSKw.OpenDirectData(), xFrom, xTo, insertCount, spanLength);
                            ptSKw.CloseDirectData(true);
                            rowPackB.Set(needleDataKind, ptSKw);
                        }
                        break;
                    }
                case NeedleDataKind.SourceRow: {
                        uint[]? ptTNMk;
                        rowPackA.GetOrDefault<INeedleDataBase<uint>>(needleDataKind).TryGetInternalBuffer(out ptTNMk);
                        INeedleDataBaseRw<uint>? ptTNMw = rowPackB.GetOrDefault<INeedleDataBase<uint>>(needleDataKind).GetWriteable();
                        if (ptTNMk != null && ptTNMw != null) {
                            // When SourceRow or SourceNeedle is in the mask, auto-correction was
                            // switched off during setup, and these blocks copy the source row's
                            // values over the destination.
                            AreaCopy(ptTNMk, ptTNMw.OpenDirectData(), xFrom, xTo, insertCount, spanLength);
                            ptTNMw.CloseDirectData(true);
                            rowPackB.Set(needleDataKind, ptTNMw);
                        }
                        break;
                    }
                case NeedleDataKind.SourceNeedle: {
                        ushort[]? ptKeNtk;
                        rowPackA.GetOrDefault<INeedleDataBase<ushort>>(needleDataKind).TryGetInternalBuffer(out ptKeNtk);
                        INeedleDataBaseRw<ushort>? ptKeNtw = rowPackB.GetOrDefault<INeedleDataBase<ushort>>(needleDataKind).GetWriteable();
                        if (ptKeNtk != null && ptKeNtw != null) {
                            AreaCopy(ptKeNtk, ptKeNtw.OpenDirectData(), xFrom, xTo, insertCount, spanLength);
                            ptKeNtw.CloseDirectData(true);
                            rowPackB.Set(needleDataKind, ptKeNtw);
                        }
                        break;
                    }
                case NeedleDataKind.FormFlags:
                case NeedleDataKind.FormFlagsL1: {
                        FormFlags[]? pKFm;
                        rowPackA.GetOrDefault<INeedleDataBase<FormFlags>>(needleDataKind).TryGetInternalBuffer(out pKFm);
                        INeedleDataBaseRw<FormFlags>? pKFmWk = rowPackB.GetOrDefault<INeedleDataBase<FormFlags>>(needleDataKind)
                           .GetWriteable();
                        if (pKFm != null && pKFmWk != null) {
                            // The flags are copied so an override can fill them without touching
                            // the source row. ShapeFlag replaces every FormFlags entry and
                            // ShapeFlagL1 every FormFlagsL1 entry, so the inserted span becomes
                            // uniform.
                            var shapeFlagsSrce = pKFm.ToArray();
                            if (NeedleDataKind.FormFlags == needleDataKind) {
                                if (ShapeFlag != null) {
                                    for (int idx = 0; idx < shapeFlagsSrce.Length; ++idx) {
                                        shapeFlagsSrce[idx] = ShapeFlag!.Value;
                                    }
                                }

                            }

                            if (NeedleDataKind.FormFlagsL1 == needleDataKind) {
                                if (ShapeFlagL1 != null) {
                                    for (int idx = 0; idx < shapeFlagsSrce.Length; ++idx) {
                                        shapeFlagsSrce[idx] = ShapeFlagL1!.Value;
                                    }
                                }
                            }
                            AreaCopy(shapeFlagsSrce, pKFmWk.OpenDirectData(), xFrom, xTo, insertCount, spanLength);
                            pKFmWk.CloseDirectData(true);
                            rowPackB.Set(needleDataKind, pKFmWk);
                        }
                        break;
                    }
            }
        }
        #endregion
    }

    /// @brief テクニカル挿入時に色を消すニードルアクションかどうか。
    private static bool IsColorClearingNeedleAction(NeedleActionId needleAction) {
        // Returns true for a fixed set of actions: the zero value, Float, Not, and byte values 32
        // to 34 and 64 to 70. The technic-mode branches of the loop call it on the destination
        // action after writing, to decide whether that needle's color and YC color are erased and
        // their table slot reset.
        byte value = (byte)needleAction;
        return 0 == value
            || NeedleActionId.Float == needleAction
            || NeedleActionId.Not == needleAction
            || (32 <= value && value <= 34)
            || (64 <= value && value <= 70);
    }
}
