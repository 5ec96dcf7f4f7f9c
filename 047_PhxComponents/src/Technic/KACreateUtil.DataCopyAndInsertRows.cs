/*
 * Copies needle and control data from one pattern row into a set of destination rows, merges
 * racking control values from a source row into a destination row, and prepares the insert-row
 * calculation for a knitting arrangement. CopyShapeAndControlData first checks the column span and
 * the destination row range, then drives the shared ik helper once per destination row: needle
 * data first, then control data. CopyRackingData walks the racking slots of a base row and writes
 * each one the machine supports into the destination row, marking slots that have no usable source
 * value as Auto. CalculateInsertRows sets instance fields (module, assignment list, arrangement)
 * before it either returns early or hands off to CalculateInsertRowCaJac or
 * CalculateInsertRowRange.
 */
using System;
using System.Linq;

using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.PatternProject;


namespace Phx.Components.Technic
{
    public partial class KACreateUtil : IKACreateUtil
    {
        /// <summary>
        /// Returns false without changing anything when the column span or the first or last
        /// destination row is out of range; otherwise returns true after copying. destRows must
        /// hold at least one row, because its first and last entries are read before any check.
        /// </summary>
        public bool CopyShapeAndControlData(IStateDataBase statePat, IRowData iSrcRow, int nFromCol, int nNeedleCount,
                                            IRowData[] destRows, ControlDataKind[] n64CopyMask, IRowData iFromRSLKRow = null,
                                            bool forceWriting = false, bool bSetNotCopiedCDKtoEmpty = true)
        {
            int cnt = statePat.NrOfNeedles;		// 全針数
            int nrOfRows = statePat.NrOfRows;
            // Row numbers are 1-based and the indices passed to ik are 0-based, so each one is
            // reduced by one.
            int nFromRowIndex = iSrcRow.RowNumber - 1;
            int min = destRows[0].RowNumber - 1;
            int max =  destRows[destRows.Length - 1].RowNumber - 1;

            if (nFromCol < 0 || cnt <= nFromCol)
            {
                return false;
            }

            // Rejects spans that run past the last needle, e.g. with 200 needles, column 190 and
            // 10 needles pass (190+10=200), but 11 needles fail.
            if (nFromCol + nNeedleCount > cnt)
            {
                return false;
            }

            if (min < 0 || nrOfRows <= min || max < 0 || nrOfRows <= max)
            {
                return false;
            }

            // After the check above, this always equals nNeedleCount, e.g. min(10, 200-190) = 10.
            int colCount = Math.Min(nNeedleCount, cnt - nFromCol);
            // KNTデータ等、送り側のテーブルを切替えるためのローデータ
            IRowData pFromSrcRow = iSrcRow;
            if(iFromRSLKRow != null)
            {
                pFromSrcRow = iFromRSLKRow;
            }

            bool bVjaV = false;
            // The VjaV flag is read from the source row, not from the iFromRSLKRow override, and
            // is added to each destination row after its needle data is inserted.
            if (iSrcRow.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).GetWriteable().IsVjaV == true)
            {
                bVjaV = true;
            }
            IPatternProjectData proj = statePat.PatternProject;

            // The source position stays fixed on the source row for the whole loop, and only
            // toPos.Y moves to each destination row.
            Data.Position<int> fromPos = new Data.Position<int>();
            fromPos.X = nFromCol;
            fromPos.Y = nFromRowIndex;

            Data.Position<int> toPos = new Data.Position<int>();
            toPos.X = nFromCol;
            toPos.Y = min;

            ControlDataKind[] mask = n64CopyMask;

            NeedleDataKind needleDataMask = default /* other version: NeedleDataKind.Syu1_A |
                                            NeedleDataKind.KNK |
                                            NeedleDataKind.Kws */;

            KwLayer layer = iSrcRow.GetOrDefault<IControlDataKwLayer>(ControlDataKind.KwLayer)?.KnittingLayer ?? NoLayer;
            if (IsKwMode && KwLayer.L0 == layer && mask.Contains(ControlDataKind.KwLayer))
            {
                { /* other version: needleDataMask |= NeedleDataKind.Klr; */ }
            }

            // ik's transparency setting is saved, switched off while the rows are copied, and put
            // back after the loop.
            bool useTransparency = ik.UseTransparency;
            ik.UseTransparency = false;
            foreach(IRowData destRow in destRows)
            {
                toPos.Y = destRow.RowNumber - 1;
                // Copies a block colCount columns wide and one row high from the source row into
                // the current destination row inside the same state.
                ik.InsertTo(statePat, statePat, fromPos, toPos, colCount, 1, needleDataMask, false, false, EdgingType.Exact, false);
                if (bVjaV == true)
                {

                    // The writable control is changed and then written back with Set, so the flag
                    // reaches the row.
                    IControlDataKnittingInRackingRw ctrl = destRow.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).GetWriteable();
                    ctrl.SetIsVjaV(true);
                    destRow.Set(ControlDataKind.KnittingInRacking, ctrl);
                }
                // コントロールデータを設定
                ik.InsertControlDataTo(pFromSrcRow, destRow, mask, forceWriting, false, bSetNotCopiedCDKtoEmpty, false);
            }
            ik.UseTransparency = useTransparency;
            return true;
        }

        /// <summary>
        /// For each racking slot in the base row, writes a control value into destRowData. Slot
        /// indices 1 to 4 take a value from the source row, either replacing the existing value or
        /// added to the base value; all other slots use 0.
        /// </summary>
        public void CopyRackingData(IRowInfoData pRowInfoBasePat, IRowInfoData srcRowInfoData, IRowData destRowData, bool hasAddUpRacking)
        {
            Phx.Components.Data.PatternData.Machine.IMachineData machineData = destRowData.State.FindMachineData();
            bool isProcessing = true /* other version: destRowData.State?.StateKind != StateKind.PatternProcessing */;

            // ラッキングを順次読み込むので、pRowInfoBasePatの対応する値が0のラッキングは対象においては影響無し
            // つまり、3.5目は0、4.5目はpRowInfoBasePatの3.5目のラッキングの値の設定を行わないので影響しない
            int need3_5RackStart = 1; //ネドル位置は1で3.5目に対応
            int need5RackEnd = 4; //ネドル位置は4で5目に対応
            // The slot count comes from the base row, and RackValueCDValue gives the control kind
            // for each slot.
            for (int nRack = 0; nRack < pRowInfoBasePat.RackValue.Length; nRack++)
            {
                ControlDataKind cdRackResistance = pRowInfoBasePat.RackValueCDValue[nRack];
                if (false /* other version: ControlDataKind.Unsupported == cdRackResistance */)
                {
                    continue;
                }
                // Slots are skipped when no machine data is found or when the machine does not
                // offer this control kind.
                if ((machineData?.IsControlDataAvailable(cdRackResistance) != true)
                    && (true /* other version: ControlDataKind.RackingAdditionalFrontValueOnDisplay != cdRackResistance */)
                    && (true /* other version: ControlDataKind.RackingAdditionalFrontValueOnDisplay2 != cdRackResistance */)
                    && (true /* other version: ControlDataKind.RackingAdditionalFrontValueOnDisplay3 != cdRackResistance */))
                {
                    continue;
                }
                sbyte value = 0;

                if (need3_5RackStart <= nRack && nRack <= need5RackEnd)
                {                 
                    if (hasAddUpRacking == false)
                    {
                        // ラッキング値加算フラグがfalseならCopyしてきた値に置き換え
                        value = srcRowInfoData.RackValue[nRack];
                    }
                    else
                    {
                        // The sum is cast to sbyte and wraps in unchecked context, e.g. 100 + 100
                        // = 200 is stored as -56.
                        value = (sbyte)(pRowInfoBasePat.RackValue[nRack] + srcRowInfoData.RackValue[nRack]);
                    }
                }
                // Works on a clone of the destination's current value, so the row changes only
                // through the Set calls below.
                IControlDataBaseRw ctrl = destRowData.GetOrDefault(cdRackResistance).PhxClone() as IControlDataBaseRw;

                // パターン処理の場合は、デフォルト値を表示してはいけない
                if (ctrl is IControlDataRackingCorrectionRw ctrl1)
                {
                    // The key is copied only when the source holds a non-default value that has a
                    // key; otherwise the slot becomes Auto.
                    if (srcRowInfoData.IRowData.GetOrDefault(cdRackResistance) is IControlDataRackingCorrection srcVal &&
                        srcRowInfoData.IRowData.IsDefault(cdRackResistance) == false &&
                        srcVal.Key.HasValue)
                    {
                        // Default値じゃなかったらコピー元Keyを設定してあげる
                        ctrl1.SetKey(srcVal.Key.Value);
                    }
                    else
                    {
                        // Default値だったら、Auto状態にして自撮隊処理で作る
                        ctrl1.IsAuto = true;
                        // While isProcessing is true, Set receives null in place of the Auto
                        // value.
                        if (isProcessing)
                        {
                            ctrl1 = null;
                        }
                    }

                    destRowData.Set(cdRackResistance, ctrl1);
                }
                else if (ctrl is IControlDataRackingRearTypeRw ctrl2)
                {
                    // Same rule as the correction branch, but applied to the racking type.
                    if (srcRowInfoData.IRowData.GetOrDefault(cdRackResistance) is IControlDataRackingRearType srcVal &&
                        srcRowInfoData.IRowData.IsDefault(cdRackResistance) == false &&
                        srcVal.RackingType.HasValue)
                    {
                        // Default値じゃなかったらコピー元Keyを設定してあげる
                        ctrl2.SetRackingType(srcVal.RackingType.Value);
                    }
                    else
                    {
                        // Default値だったら、Auto状態にして自撮隊処理で作る
                        ctrl2.IsAuto = true;
                        if (isProcessing)
                        {
                            ctrl2 = null;
                        }
                    }

                    destRowData.Set(cdRackResistance, ctrl2);
                }
                else if (ctrl is IControlDataRackingRearValueRw ctrl3)
                {
                    // Ｑ印が設定されている場合
                    if (ik.IsRackingQuestionMark(cdRackResistance, srcRowInfoData.IRowData))
                    {
                        ik.SetRackingQuestionMark(destRowData);
                    }
                    else
                    {
                        ctrl3.SetValue(value);
                        destRowData.Set(cdRackResistance, ctrl3);
                    }
                }
                else if (ctrl is IControlDataRackingAdditionalFrontValueRw ctrl4)
                {
                    // 値をコピー(Ｑ印も含む)
                    if (srcRowInfoData.IRowData.GetOrDefault(cdRackResistance) is IControlDataRackingAdditionalFrontValue srcVal
                        && srcRowInfoData.IRowData.IsDefault(cdRackResistance) == false
                        && srcVal.IsAuto == false && srcVal.IsTransparent == false)
                    {
                        // Writes the computed slot value, not the source's own value, so a slot
                        // outside 1 to 4 receives 0.
                        ctrl4.SetValue(value);
                    }
                    else
                    {
                        // Default値だったら、Auto状態にして自撮隊処理で作る
                        ctrl4.IsAuto = true;
                        if (isProcessing)
                        {
                            ctrl4 = null;
                        }
                    }
                    destRowData.Set(cdRackResistance, ctrl4);
                }
                else if (ctrl is IControlDataRackingAdditionalRearValueRw ctrl5)
                {
                    // 値をコピー(Ｑ印も含む)
                    if (srcRowInfoData.IRowData.GetOrDefault(cdRackResistance) is IControlDataRackingAdditionalRearValue srcVal
                        && srcRowInfoData.IRowData.IsDefault(cdRackResistance) == false
                        && srcVal.IsTransparent == false)
                    {
                        // Unlike the front branch, a source value marked Auto still counts as set
                        // here, because only transparency is checked.
                        ctrl5.SetValue(value);
                    }
                    else
                    {
                        // Default値だったら、Auto状態にして自撮隊処理で作る
                        ctrl5.IsAuto = true;
                        if (isProcessing)
                        {
                            ctrl5 = null;
                        }
                    }
                    destRowData.Set(cdRackResistance, ctrl5);
                }
            }
        }
        /// <summary>
        /// Returns the source row id unchanged when there is no source state or no arrangement, and
        /// uint.MaxValue when the row has no index. The module and the cleared assignment list are
        /// stored before any of these returns.
        /// </summary>
        public uint CalculateInsertRows(ICalculateInsertRows iCalcRows)
        {
            this.ubStateModul = iCalcRows.StateModul;
            this.aAssignListMAPattern.Clear();			// 見返しリスト情報をクリア

            if (SrcState == null)
            {
                return iCalcRows.RowData.RowId;
            }

            if (-1 == iCalcRows.RowData.RowIndex)
            {
                return uint.MaxValue;
            }

            //CAと編付参照の並びがモジュールの並びではない場合
            isCaAndReferenceRowNotModulRow = false;

            // The arrangement is selected by the KA number key and is kept in a field for the
            // helper calls that follow.
            pKAArrangementData = (KAArrangement)this.GetKnittingArrData((int)iCalcRows.KANumber.Key);
            if (pKAArrangementData.KA == null)
            {
                return iCalcRows.RowData.RowId;
            }

            // Any CA number other than the empty key counts as CA, and CA rows, like special mode,
            // go to the CA/jacquard path.
            bool isCA = (Data.KeKey16.Empty.Key != iCalcRows.CANumber.Key);

            if (isCA || iCalcRows.IsSpecialMode)
            {
                return CalculateInsertRowCaJac(iCalcRows);
            }



            KeKaSegment kaSeg = this.pKAArrangementData.GetSegAtPos(iCalcRows.XMaPosition);


            // 挿入するＭＡパターンアレイを作る
            MAPatternRow[] maRows = new MAPatternRow[this.pKAArrangementData.KA.StateData.NrOfRows];
            for (int i = 0; i < maRows.Length; ++i)
            {
                maRows[i] = new MAPatternRow();
                maRows[i].Init();
            }

            KwLayer uKALayer = NoLayer;

            // A layer is passed on only for Kw source states; every other state uses NoLayer.
            if (this.SrcState.IsStateKw)
            {
                uKALayer = iCalcRows.Layer;
            }

            int nrOfRows = this.pKAArrangementData.KA.StateData.NrOfRows;

            // The range runs from the KA's first exception row index to its last row, e.g. with 12
            // rows and a first index of 2, rows 2 to 11.
            uint uiTmpFirstSegRow = (uint)this.pKAArrangementData.GetKaFirstExcRowIndex();
            uint uiTmpLastSegRow = (uint)(nrOfRows - 1);

            return this.CalculateInsertRowRange(iCalcRows, uiTmpFirstSegRow, uiTmpLastSegRow, maRows, uKALayer, isCA);
        }

        public ICalculateInsertRows GetCalculateInsertRows()
        {
            // Returns a new instance on every call.
            return new CalculateInsertRows();
        }
    }
}
