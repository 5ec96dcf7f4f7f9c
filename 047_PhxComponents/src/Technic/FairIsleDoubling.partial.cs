/*
 * Builds one merged working layer from the rows of two pattern layers, L0 and L1, copying their
 * rows in turns into a new knitting element while a shared running rack value stays within the
 * machine limit and a pitch limit. The loop starts on the layer whose range info is marked left
 * and appends rows from it until the next row would break a limit or the layer runs out. Then the
 * turn passes to the other layer. A hand-over can copy shape border needles into an earlier merged
 * row, and it can append a bridge row built from the other layer's first row, which resets that
 * layer's shift counters. Needle data of appended rows is shifted by the accumulated corrections:
 * positive for a left start, negated otherwise. Each appended row is recorded in
 * info.insertedMergedRowInfos in append order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        #region メソッド

        /// <summary>
        /// ２つのレイヤの範囲情報から作業用レイヤを生成
        /// </summary>
        /// <param name="info">２つのレイヤの範囲情報</param>
        private void MergeLayerRangesL0AndL1(Technic.FairIsleDoubling.RangeInfoOfPatternL0AndL1 info)
        {
            // 挿入時に参照する編目データ種別
            const NeedleDataKind nearestDataKindL0AndL1 = (NeedleDataKind)24770897722482681L;

            // 挿入行情報列のインデックス
            int indexListL0 = 0;
            // Cursors into each layer's insertedRowInfos. A cursor advances only when its row is
            // actually appended, so a row refused by a racking limit stays current and is retried
            // on a later pass of the loop.
            int indexListL1 = 0;

            // 作業レイヤの作成フラグ
            bool first = true;

            // 左側から開始するか（Aレイヤから処理を開始するか）
            bool usedL0 = info.rangeInfoOfPatternL0?.isLeft ?? false;

            // 作業レイヤを作成
            if ((info.destinationStateL0?.StateData != null) && (info.destinationStateL0.StateData.Rows.Count > 0))
            {
                // The working layer is created from L0's first row, spanning needles 0 to
                // NrOfNeedles - 1, and starts with one row that the first append reuses. Only L0's
                // state is checked here: if it is missing or has no rows, the method returns
                // before any row of either layer is merged.
                info.destinationMergedState =
                    this.CreateKnittingElement(
                        info.destinationStateL0.StateData.FirstRow,
                        info.destinationStateL0.StateData.FirstRow,
                        0, info.destinationStateL0.StateData.NrOfNeedles - 1);
            }
            else
            {
                // 作業レイヤが未作成の場合は終了
                return;
            }

            // Aレイヤの次行を作業レイヤに挿入
            bool nextL0 = true;
            // Bレイヤの次行を作業レイヤに挿入
            bool nextL1 = false;

            // A right start (usedL0 false) begins with L1 instead of L0. usedL0 also fixes the
            // sign of every needle shift and which end of a shape border is used as the edge later
            // on.
            if (!usedL0)
            {
                nextL0 = false;
                nextL1 = true;
            }

            // 針の範囲
            int leftPosOfNeedle = 0;
            int rightPosOfNeedle = 0;
            // GetMaxSpan supplies the needle bounds passed to every ShiftNeedleData call below. If
            // it reports failure, the method returns and the working layer keeps only its initial
            // row.
            if (!info.GetMaxSpan(out leftPosOfNeedle, out rightPosOfNeedle))
            {
                return;
            }

            // A layer without range info counts as zero rows, so the loop then drains only the
            // other layer and no bridge row is ever built for the empty one.
            int countInsertedPatternRowInfoL0 = info.rangeInfoOfPatternL0?.insertedRowInfos.Count ?? 0;
            int countInsertedPatternRowInfoL1 = info.rangeInfoOfPatternL1?.insertedRowInfos.Count ?? 0;

            // ラック値
            sbyte varValue = 0;
            // varValue is the running rack value written into merged rows and is shared by both
            // layers. variablePrevValue holds its value from before the latest append, so a bridge
            // row or an above-stitch case can roll back one step.
            sbyte variablePrevValue = 0;
            // Per-layer source rack values of the current row and of the row before it in the same
            // layer; their difference is the step added to varValue.
            sbyte varShiftValueOfL0 = 0;
            sbyte varPrevShiftValueOfL0 = 0;
            sbyte varShiftValueOfL1 = 0;
            sbyte varPrevShiftValueOfL1 = 0;

            // The latest merged row and the one appended before it; every new InsertRowInfo
            // records both as rowInPattern and rowBeforeInPattern.
            IRowData varRowData = null;
            IRowData varPrevRowData = null;

            // 肉移動量
            sbyte countRackingL0 = 0;
            // Sum of the steps one layer has applied to varValue since its last bridge row; set
            // back to zero whenever a bridge row for that layer is appended.
            sbyte countRackingL1 = 0;
            // Value of countRacking captured at the layer's latest non-above-stitch row. It is
            // folded into correctShift at the next bridge row and then cleared.
            sbyte varPrevShiftOfL0 = 0;
            sbyte varPrevShiftOfL1 = 0;
            // Source rack value of each layer's first row. It is taken when that row is appended
            // and is added to the rack value of every bridge row built for the layer.
            sbyte origValueOfL0 = 0;
            sbyte origValueOfL1 = 0;
            // Shift reported by GetRackingShift between the layer's first source row and a merged
            // row. It is taken on the first append and taken again at each bridge row.
            sbyte origShiftOfL0 = 0;
            sbyte origShiftOfL1 = 0;
            // Accumulated correction per layer: each bridge row adds the magnitude of
            // varPrevShift, and every later row of that layer is shifted by |correctShift| +
            // |origShift|.
            sbyte correctShiftOfL0 = 0;
            sbyte correctShiftOfL1 = 0;

            // 各レイヤの先頭行
            IRowData firstRowOfL0 = (0 < countInsertedPatternRowInfoL0)
                ? info.rangeInfoOfPatternL0?.insertedRowInfos.ElementAt(0).rowInPattern
                : null;
            // The first source row of each layer is the reference for origValue and origShift. It
            // is null only when the layer has no rows, and in that case the code that reads it is
            // not reached.
            IRowData firstRowOfL1 = (0 < countInsertedPatternRowInfoL1)
                ? info.rangeInfoOfPatternL1?.insertedRowInfos.ElementAt(0).rowInPattern
                : null;

            // Latest appended source row info of each layer. The bridge logic reads its
            // singleRangeInfoIndex to pick the shape ranges that have not been reached yet.
            InsertRowInfo varPrevRowInfoL0 = null;
            InsertRowInfo varPrevRowInfoL1 = null;
            // Latest merged record per layer whose source row is not an above-stitch row. A
            // refused row copies its shape span into this record's row, and the copy is skipped
            // while the record is still null.
            InsertRowInfo varInsertedNextRowInfoL0 = null;
            InsertRowInfo varInsertedCheckInfoOfL1 = null;
            // Source row info of the latest append from either layer; used to tell whether the row
            // just before is an above-stitch row.
            InsertRowInfo varPrevRowInfo = null;

            bool L0NeedToUseMarkRackInfo = false;
            bool L1NeedToUseMarkRackInfo = false;

            // マーク行の行情報
            InsertRowInfo[] markRowInfosL0 = info.rangeInfoOfPatternL0?.insertedRowInfos
                .Where(i => false /* other version: i.mark == NeedleRangeMark.MarkRow */).ToArray();
            InsertRowInfo[] markRowInfosL1 = info.rangeInfoOfPatternL1?.insertedRowInfos
                .Where(i => false /* other version: i.mark == NeedleRangeMark.MarkRow */).ToArray();

            int countMarkInsertedPatternInfoL0 = markRowInfosL0?.Length ?? 0;
            int countMarkInsertedPatternInfoL1 = markRowInfosL1?.Length ?? 0;

            // ラック値挿入肉幅
            sbyte maxRackingL0 = info.rangeInfoOfPatternL0?.firstMaxRacking ?? 127;
            sbyte maxRackingL1 = info.rangeInfoOfPatternL1?.firstMaxRacking ?? 127;
            // A layer without range info allows 127. The tighter of the two first limits starts as
            // the pitch limit, and it is recomputed each time a row is refused.
            sbyte maxValueOfRackingPitch = Math.Min(maxRackingL0, maxRackingL1);

            // 集約位置
            int collectionPositionL0 = info.rangeInfoOfPatternL0?.collectionRange.position ?? -1;
            int collectionPositionL1 = info.rangeInfoOfPatternL1?.collectionRange.position ?? -1;
            // Collection position per layer, or -1 when the layer has no range info. A left start
            // takes the smaller of the two and a right start the larger; the result feeds the
            // pitch limit that is recomputed on a refusal.
            int collectionPosition = Math.Min(collectionPositionL0, collectionPositionL1);
            if (!usedL0)
            {
                collectionPosition = Math.Max(collectionPositionL0, collectionPositionL1);
            }

            /*--- 作業用レイヤに全行を挿入 ---*/
            while ((indexListL0 < countInsertedPatternRowInfoL0) || (indexListL1 < countInsertedPatternRowInfoL1))
            {
                // Appends the next L0 row when L0 has the turn. If the step would break a limit,
                // the row is not appended, the turn passes to L1 and the pass ends with continue,
                // so L1 is not also tried in that same pass.
                if (nextL0 && (indexListL0 < countInsertedPatternRowInfoL0))
                {
                    #region L0を挿入
                    // 挿入対象行情報を取得
                    var rowInfoL0 = info.rangeInfoOfPatternL0.insertedRowInfos.ElementAt(indexListL0);

                    // 増減を計算
                    if (0 < indexListL0)
                    {
                        // For a row after the first, the step baseline is the rack value of the
                        // previous L0 source row, or 0 when that row or value is absent. For the
                        // first row the baseline keeps its earlier value, which starts at 0.
                        varPrevShiftValueOfL0 =
                            info.rangeInfoOfPatternL0
                            .insertedRowInfos.ElementAt(indexListL0 - 1).rowInPattern
                            ?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                            .GetWriteable()
                            ?.Value ?? 0;
                    }

                    // Rack value of the current source row. Example: a baseline of 2 and a current
                    // value of 5 give a step (ratio) of 3.
                    varShiftValueOfL0 =
                        rowInfoL0.rowInPattern
                            ?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                            .GetWriteable()
                            ?.Value ?? 0;

                    if (L0NeedToUseMarkRackInfo && 0 < countMarkInsertedPatternInfoL0)
                    {
                        varPrevShiftValueOfL0 = 0;
                        varShiftValueOfL0 = markRowInfosL0.ElementAt(0).rackValueKe;

                        L0NeedToUseMarkRackInfo = false;
                    }

                    // 増減値計算
                    var ratio = (sbyte)(varShiftValueOfL0 - varPrevShiftValueOfL0);

                    // Both checks use the rack value that would result from the step. Example:
                    // varValue 4 and ratio 3 give 7; with a pitch limit of 6 the row is refused
                    // and the else branch runs.
                    if (((Math.Abs(varValue + ratio) <= maxMachineRacking)) &&  // ラック値限界値を超えない
                        (Math.Abs(varValue + ratio) <= maxValueOfRackingPitch))  // ラック値挿入肉幅を超えない
                    {
                        // 1周前に挿入したKE
                        varPrevRowData = varRowData;

                        // 作業レイヤの次行を取得
                        IReadOnlyList<IRowData> listRow;
                        // The working layer already holds the row made at creation, so the first
                        // append from either layer reuses it. Each later append asks InsertRows
                        // for one new row at index NrOfRows - 1 and writes into the first row
                        // returned.
                        if (first)
                        {
                            listRow = info.destinationMergedState.StateData.Rows;
                            first = false;
                        }
                        else
                        {
                            listRow = info.destinationMergedState.StateData.InsertRows(
                                info.destinationMergedState.StateData.NrOfRows - 1, 1, true, false, false);
                        }

                        // The new merged row becomes the latest row, so the record below and later
                        // span copies point at it.
                        varRowData = listRow[0];

                        // パターンKEの値を作業レイヤのKEに設定
                        rowInfoL0.rowInPattern.CopyNeedleDataTo(listRow[0]);
                        // Copying the control data also brings the source rack value, which is
                        // overwritten below with the running value.
                        rowInfoL0.rowInPattern.CopyControlDataTo(listRow[0]);

                        // ラック値を再設定
                        sbyte prevPrevValue = variablePrevValue;
                        // Example: variablePrevValue 1, varValue 2 and ratio -1 leave
                        // prevPrevValue 1, variablePrevValue 2 and varValue 1, and L0's step count
                        // also moves by -1.
                        variablePrevValue = varValue;
                        varValue += ratio;
                        countRackingL0 += ratio;

                        // 作業レイヤ用
                        var ctrlData =
                            listRow[0].GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                                .GetWriteable();

                        /*--- 初回処理 ---*/
                        // 初回かつ直前の行が上段の場合は前のラック値を引き継ぐ
                        if ((indexListL0 == 0) && (varPrevRowInfo != null) && varPrevRowInfo.IsRowTheAboveStitch())
                        {
                            // For the layer's first row directly after an above-stitch row, the
                            // running value rolls back two steps to prevPrevValue instead of
                            // taking this row's step. Example: prevPrevValue 1 and a stepped value
                            // of 4 give 1 for both the row and varValue.
                            ctrlData.SetValue(prevPrevValue);
                            varValue = prevPrevValue;
                        }
                        else
                        {
                            // ラック値挿入
                            ctrlData.SetValue(varValue);
                        }

                        // Stores the edited rack value in the merged row's control data.
                        listRow[0].Set(ControlDataKind.RackingRearValue, ctrlData);

                        // 初回処理
                        if (indexListL0 == 0)
                        {
                            // 初回設定
                            origValueOfL0 = (sbyte)firstRowOfL0.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
                            // On the first L0 append the layer's reference values are taken.
                            // firstRowOfL0 is non-null here because L0 has at least one row.
                            origShiftOfL0 = GetRackingShift(firstRowOfL0, listRow[0]);
                        }

                        // ラック値と連動する肉を移動処理
                        if (indexListL0 > 0)
                        {
                            // 移動量 = 補正済み肉移動量 + 本来の肉移動量
                            sbyte rackingValue = (sbyte)(Math.Abs(correctShiftOfL0) + Math.Abs(origShiftOfL0));

                            // 反転対応
                            if (!usedL0) rackingValue *= -1;

                            // Later rows are shifted by |correctShiftOfL0| + |origShiftOfL0|,
                            // negated for a right start. Example: 3 and 2 give 5, or -5 for a
                            // right start; a zero result skips the shift.
                            if (rackingValue != 0)
                            {
                                // 移動
                                this.ShiftNeedleData(leftPosOfNeedle, rightPosOfNeedle, listRow[0], rackingValue);
                            }
                        }

                        /* パターンの巡回情報を作成 */
                        InsertRowInfo insertRowInfo = new InsertRowInfo()
                        {
                            rowInPattern = varRowData,
                            rowBeforeInPattern = varPrevRowData,
                            rowInKe = rowInfoL0.rowInKe,
                            mark = rowInfoL0.mark,
                            tileEx = rowInfoL0.tileEx,
                            rackValueKe = rowInfoL0.rackValueKe,
                            rackRelationKe = rowInfoL0.rackRelationKe,
                            rackMaxKe = rowInfoL0.rackMaxKe,
                            countDistributeRows = rowInfoL0.countDistributeRows,
                            isIgnoreForShift = rowInfoL0.isIgnoreForShift,
                            singleRangeInfoIndex = rowInfoL0.singleRangeInfoIndex,
                        };

                        // Kept for the bridge logic, which uses its singleRangeInfoIndex to select
                        // the L0 shape ranges beyond it.
                        varPrevRowInfoL0 = rowInfoL0;

                        // 挿入情報を保存
                        info.insertedMergedRowInfos.Add(insertRowInfo);

                        // 肉移動表示判定用
                        if (!varPrevRowInfoL0.IsRowTheAboveStitch())
                        {
                            // Only rows that are not above-stitch rows become the target of later
                            // span copies. Their step count at this point is what a later bridge
                            // row folds into correctShiftOfL0.
                            varInsertedNextRowInfoL0 = insertRowInfo;
                            varPrevShiftOfL0 = countRackingL0;
                        }

                        // 前行を設定
                        varPrevRowInfo = rowInfoL0;

                        // 反対レイヤへ
                        indexListL0++;
                        // When L0 has just run out, the turn passes to L1. If L1 has already
                        // appended rows, a bridge row built from L1's first row is appended before
                        // L1 resumes.
                        if (indexListL0 >= countInsertedPatternRowInfoL0)
                        {
                            nextL0 = false;
                            nextL1 = true;

                            // indexListL1 > 0 also means varPrevRowInfoL1 and origValueOfL1 were
                            // set by an earlier L1 append.
                            if (0 < indexListL1)
                            {
                                // 作業レイヤの次行を取得
                                varPrevRowData = varRowData;
                                // Row acquisition as above: the initial row is reused once,
                                // otherwise a new row is inserted.
                                if (first)
                                {
                                    listRow = info.destinationMergedState.StateData.Rows;
                                    first = false;
                                }
                                else
                                {
                                    listRow = info.destinationMergedState.StateData.InsertRows(
                                        info.destinationMergedState.StateData.NrOfRows - 1, 1, true, false, false);
                                }

                                // The new row is then prepared from the previous merged row using
                                // L1's widening flag and the mark-row and stepping-row shape
                                // ranges of L1's first shape border option, which is dereferenced
                                // directly.
                                varRowData = listRow[0];

                                // 外周パターンのエラー対処 Start
                                SetOutsideFormSrcRowAndNeedleToInsertedRow(
                                    varRowData, varPrevRowData,
                                    info.rangeInfoOfPatternL1.isWidening,
                                    info.rangeInfoOfPatternL1.shapeBorderOptions.FirstOrDefault()
                                        .shapeRangesMarkRow,
                                    info.rangeInfoOfPatternL1.shapeBorderOptions.FirstOrDefault()
                                        .shapeRangesSteppingRow);
                                // 外周パターンのエラー対処 End

                                // Bレイヤの外周部分を作業レイヤへ挿入
                                var infoL1 = varPrevRowInfoL1;
                                // Shape border options of L1 whose range index lies beyond the
                                // last appended L1 row; their needle counts add up to the width
                                // copied into the bridge row.
                                var shapeRanges = info.rangeInfoOfPatternL1.shapeBorderOptions.Where(i => i.singleRangeInfoIndex > infoL1.singleRangeInfoIndex).ToList();

                                int shapeCountNeedlesL1 = shapeRanges?.Sum(i => i.countNeedles) ?? 0;

                                var rowInfoShapeList = info.rangeInfoOfPatternL1.insertedRowInfos
                                    .Where(i => i.singleRangeInfoIndex > infoL1.singleRangeInfoIndex).ToList();

                                // Picks the first remaining L1 row info, then the last one that
                                // shares its singleRangeInfoIndex. Example: remaining indexes 3,
                                // 3, 3, 4 select the third row with index 3. An empty list leaves
                                // it null and skips the widening.
                                Technic.FairIsleDoubling.InsertRowInfo firstShapeRowInfo = rowInfoShapeList?.FirstOrDefault();
                                firstShapeRowInfo = rowInfoShapeList?.LastOrDefault(
                                    i => i.singleRangeInfoIndex == firstShapeRowInfo.singleRangeInfoIndex);

                                // When that row is an above-stitch row, the width grows by the
                                // right-hand tile fix range: the stepping-row amount for a left
                                // start, the mark-row amount for a right start.
                                if (firstShapeRowInfo?.IsRowTheAboveStitch() == true)
                                {
                                    int scnlMarkRowLeft = 0;
                                    int scnlMarkRowRight = 0;
                                    int scnlSteppingRowLeft = 0;
                                    int scnlSteppingRowRight = 0;

                                    this.GetTileFixRanges(
                                        firstShapeRowInfo.tileEx,
                                        firstShapeRowInfo.mark,
                                        ref scnlMarkRowLeft,
                                        ref scnlMarkRowRight,
                                        ref scnlSteppingRowLeft,
                                        ref scnlSteppingRowRight);

                                    shapeCountNeedlesL1 += usedL0 ? scnlSteppingRowRight : scnlMarkRowRight;
                                }

                                var shapeBorderOption = shapeRanges?.LastOrDefault();

                                // Default edge when no option remains: needle 0 for a left start,
                                // the last needle for a right start. Otherwise the last remaining
                                // option sets the edge. Example: position 50 and countNeedles 10
                                // give 41 for a left start and 59 for a right start.
                                int targetShapeIndex = usedL0 ? 0 : varRowData.State.NrOfNeedles - 1;

                                if (shapeBorderOption != null)
                                {
                                    targetShapeIndex =
                                        usedL0 ? shapeBorderOption.position - shapeBorderOption.countNeedles + 1 : shapeBorderOption.position + shapeBorderOption.countNeedles - 1;
                                }

                                // rowInfoL0 is reused to hold L1's first row info. Its row
                                // supplies the source state, the row index, the control data and
                                // the fields copied into the record.
                                rowInfoL0 = info.rangeInfoOfPatternL1.insertedRowInfos.ElementAt(0);

                                // A left start copies from the edge onward; a right start ends the
                                // span at the edge. Example: a right start with edge 59 and width
                                // 12 starts at 48 and covers 48 to 59.
                                int inspectInsertStartPositionNeedle = usedL0 ? targetShapeIndex : targetShapeIndex - shapeCountNeedlesL1 + 1;

                                var position = new Phx.Components.Data.Position<int>() { X = inspectInsertStartPositionNeedle, Y = rowInfoL0.rowInPattern.RowIndex };
                                var destinationPosition = new Phx.Components.Data.Position<int>() { X = inspectInsertStartPositionNeedle, Y = varRowData.RowIndex };

                                // Copies one row of shapeCountNeedlesL1 needles from L1's first
                                // source row into the bridge row at the same needle X, using the
                                // fixed data kind constant and exact edging.
                                keInsert.InsertTo(
                                    rowInfoL0.rowInPattern.State,
                                    varRowData.State,
                                    position,
                                    destinationPosition,
                                    shapeCountNeedlesL1,
                                    1,
                                    nearestDataKindL0AndL1,
                                    false,
                                    false,
                                    EdgingType.Exact,
                                    false);

                                // Control data comes from L1's first row; its rack value is
                                // replaced just below.
                                rowInfoL0.rowInPattern.CopyControlDataTo(listRow[0]);

                                // ラック値を再設定
                                ctrlData = listRow[0].GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                                // The bridge rack value is the running value offset by L1's first
                                // source rack value. After an above-stitch row it uses the value
                                // from before the latest step and rolls varValue back to it.
                                // Example: varValue 3, variablePrevValue 1 and origValueOfL1 2
                                // give 5 normally and 3 after an above-stitch row.
                                if ((varPrevRowInfo != null) && (varPrevRowInfo.IsRowTheAboveStitch()))
                                {
                                    ctrlData.SetValue((sbyte)(variablePrevValue + origValueOfL1));
                                    varValue = variablePrevValue;
                                }
                                else
                                {
                                    ctrlData.SetValue((sbyte)(varValue + origValueOfL1));
                                }

                                listRow[0].Set(ControlDataKind.RackingRearValue, ctrlData);

                                // L1's reference shift is taken again against the bridge row, as a
                                // magnitude. The shift captured at L1's last non-above-stitch row
                                // is then folded into correctShiftOfL1, and the per-segment
                                // counters restart from zero.
                                origShiftOfL1 = Math.Abs(GetRackingShift(firstRowOfL1, listRow[0]));

                                correctShiftOfL1 += Math.Abs(varPrevShiftOfL1);
                                countRackingL1 = 0;
                                varPrevShiftOfL1 = 0;

                                // The bridge row itself is shifted by the accumulated correction
                                // only, negated for a right start. Example: correctShiftOfL1 4
                                // shifts by 4, or by -4.
                                sbyte shiftValue = Math.Abs(correctShiftOfL1);

                                if (!usedL0)
                                {
                                    shiftValue *= -1;
                                }

                                if (shiftValue != 0)
                                {
                                    // 移動
                                    ShiftNeedleData(leftPosOfNeedle, rightPosOfNeedle, listRow[0], shiftValue);
                                }

                                // 行情報の記憶処理
                                insertRowInfo = new InsertRowInfo()
                                {
                                    rowInPattern = varRowData,
                                    rowBeforeInPattern = varPrevRowData,
                                    rowInKe = rowInfoL0.rowInKe,
                                    mark = rowInfoL0.mark,
                                    tileEx = rowInfoL0.tileEx,
                                    rackValueKe = rowInfoL0.rackValueKe,
                                    rackRelationKe = rowInfoL0.rackRelationKe,
                                    rackMaxKe = rowInfoL0.rackMaxKe,
                                    countDistributeRows = rowInfoL0.countDistributeRows,
                                    isIgnoreForShift = rowInfoL0.isIgnoreForShift,
                                    singleRangeInfoIndex = rowInfoL0.singleRangeInfoIndex,
                                };

                                // 挿入情報を保存
                                info.insertedMergedRowInfos.Add(insertRowInfo);

                                // L1レイヤ前処理
                                L1NeedToUseMarkRackInfo = true;
                            }
                        }
                    }
                    else
                    {
                        // 判定を変更
                        nextL0 = false;
                        // Refused row: the turn passes to L1 and the L0 cursor stays where it is,
                        // so the row is retried later.
                        nextL1 = true;
                        // The pitch limit is rebuilt from the distance between the collection
                        // position and this row's position, less L0's correction, its current step
                        // count and 4. The result is taken as a magnitude and capped at 127.
                        // Example: collection 100, row 60, correction 5 and count 3 give |40 - 5 -
                        // 3 - 4| = 28.
                        int dis = Math.Abs(Math.Abs(collectionPosition - rowInfoL0.position) - Math.Abs(correctShiftOfL0) - Math.Abs(countRackingL0) - 4);
                        maxValueOfRackingPitch = (sbyte)((127 < dis) ? 127 : dis);

                        // ステップ切り変わり行情報を検出
                        foreach (var rowInfo in
                            info.rangeInfoOfPatternL0.insertedRowInfos.Where(i => i.singleRangeInfoIndex >= rowInfoL0.singleRangeInfoIndex))
                        {
                            // For each L0 row from the current range index onward, finds the shape
                            // border option with the same range index; rows without one are
                            // skipped.
                            var singleRangeInfoIndex =
                                info.rangeInfoOfPatternL0.shapeBorderOptions.FirstOrDefault(
                                    i => i.singleRangeInfoIndex == rowInfo.singleRangeInfoIndex);

                            if (singleRangeInfoIndex != null)
                            {
                                int position = singleRangeInfoIndex.position;
                                int countNeedles = singleRangeInfoIndex.countNeedles;

                                // Above-stitch rows widen the span by the tile fix range. A left
                                // start moves the end right by the stepping-row amount, a right
                                // start moves it left by the mark-row amount, and the count grows
                                // by that same amount.
                                if (rowInfo.IsRowTheAboveStitch())
                                {
                                    int scnlMarkRowLeft = 0;
                                    int scnlMarkRowRight = 0;
                                    int scnlSteppingRowLeft = 0;
                                    int scnlSteppingRowRight = 0;

                                    this.GetTileFixRanges(
                                        rowInfo.tileEx,
                                        rowInfo.mark,
                                        ref scnlMarkRowLeft,
                                        ref scnlMarkRowRight,
                                        ref scnlSteppingRowLeft,
                                        ref scnlSteppingRowRight);

                                    position = usedL0 ? position + scnlSteppingRowRight : position - scnlMarkRowRight;
                                    countNeedles = usedL0 ? countNeedles + scnlSteppingRowRight : countNeedles + scnlMarkRowRight;
                                }

                                // Far end of the span, measured from the position. Example: a left
                                // start with position 52 and count 12 gives 41; a right start with
                                // position 48 and count 12 gives 59.
                                int startShapeIndex = usedL0 ? position - countNeedles + 1 : position + countNeedles - 1;
                                // 挿入始点チェック
                                var offset = this.GetFirstTransferPositionInSpan(rowInfo.rowInPattern, startShapeIndex, countNeedles, usedL0);
                                // A negative offset from GetFirstTransferPositionInSpan means
                                // there is nothing to copy. A copy also needs an earlier
                                // non-above-stitch L0 row in the merged layer as its target.
                                if ((0 <= offset) && (varInsertedNextRowInfoL0 != null))
                                {
                                    int indexNowPosition = position;
                                    // Copies from the found offset to the position, inclusive.
                                    // Example: position 52 and offset 45 give 8 needles, read from
                                    // X 45 for a left start; a right start reads from the
                                    // position.
                                    int capacityNeedles = Math.Abs(indexNowPosition - offset) + 1;

                                    startShapeIndex = usedL0 ? offset : indexNowPosition;

                                    var pos = new Phx.Components.Data.Position<int>()
                                    {
                                        X = startShapeIndex,
                                        Y = rowInfo.rowInPattern.RowIndex
                                    };

                                    // The destination X moves by the same |correctShiftOfL0| +
                                    // |origShiftOfL0| applied to L0 rows: added for a left start,
                                    // subtracted for a right start. Example: 45 with 3 and 2
                                    // becomes 50.
                                    startShapeIndex += usedL0 ? Math.Abs(correctShiftOfL0) + Math.Abs(origShiftOfL0) : -(Math.Abs(correctShiftOfL0) + Math.Abs(origShiftOfL0));

                                    // The target is an already appended merged row, so the copy
                                    // edits that row in place and adds no row.
                                    var liner = varInsertedNextRowInfoL0.rowInPattern;
                                    var destinationPosition = new Phx.Components.Data.Position<int>()
                                    {
                                        X = startShapeIndex,
                                        Y = liner.RowIndex
                                    };

                                    keInsert.InsertTo(
                                        rowInfo.rowInPattern.State,
                                        liner.State,
                                        pos,
                                        destinationPosition,
                                        capacityNeedles,
                                        1,
                                        nearestDataKindL0AndL1,
                                        false,
                                        false,
                                        EdgingType.Exact,
                                        false);
                                }
                            }
                        }

                        // Bレイヤが挿入済みの場合
                        if (0 < indexListL1)
                        {
                            // 作業レイヤの次行を取得
                            varPrevRowData = varRowData;
                            // When L1 has already appended rows, a bridge row from L1's first row
                            // is appended here too, although L0 still has rows; L0's refused row
                            // waits for a later turn.
                            IReadOnlyList<IRowData> listRow;
                            if (first)
                            {
                                listRow = info.destinationMergedState.StateData.Rows;
                                first = false;
                            }
                            else
                            {
                                listRow = info.destinationMergedState.StateData.InsertRows(
                                    info.destinationMergedState.StateData.NrOfRows - 1, 1, true, false, false);
                            }

                            // The bridge row takes the row from the working layer and is prepared
                            // from the previous merged row with L1's first shape border option.
                            varRowData = listRow[0];

                            // 外周パターンのエラー対処 Start
                            SetOutsideFormSrcRowAndNeedleToInsertedRow(
                                varRowData, varPrevRowData,
                                info.rangeInfoOfPatternL1.isWidening,
                                info.rangeInfoOfPatternL1.shapeBorderOptions.FirstOrDefault()
                                    .shapeRangesMarkRow,
                                info.rangeInfoOfPatternL1.shapeBorderOptions.FirstOrDefault()
                                    .shapeRangesSteppingRow);
                            // 外周パターンのエラー対処 End

                            // 挿入行追加判定
                            var infoL1 = varPrevRowInfoL1;
                            // Width of the L1 shape ranges not yet reached, taken as in the bridge
                            // built when L0 runs out.
                            var shapeRanges = info.rangeInfoOfPatternL1.shapeBorderOptions.Where(i => i.singleRangeInfoIndex > infoL1.singleRangeInfoIndex).ToList();

                            int shapeCountNeedlesL1 = shapeRanges?.Sum(i => i.countNeedles) ?? 0;

                            var rowInfoShapeList = info.rangeInfoOfPatternL1.insertedRowInfos
                                .Where(i => i.singleRangeInfoIndex > infoL1.singleRangeInfoIndex).ToList();

                            // The same choice of reference row: the last row sharing the range
                            // index of the first remaining L1 row, or null when none remain.
                            Technic.FairIsleDoubling.InsertRowInfo firstShapeRowInfo = rowInfoShapeList?.FirstOrDefault();
                            firstShapeRowInfo = rowInfoShapeList?.LastOrDefault(
                                i => i.singleRangeInfoIndex == firstShapeRowInfo.singleRangeInfoIndex);

                            if (firstShapeRowInfo?.IsRowTheAboveStitch() == true)
                            {
                                int scnlMarkRowLeft = 0;
                                int scnlMarkRowRight = 0;
                                int scnlSteppingRowLeft = 0;
                                int scnlSteppingRowRight = 0;

                                this.GetTileFixRanges(
                                    firstShapeRowInfo.tileEx,
                                    firstShapeRowInfo.mark,
                                    ref scnlMarkRowLeft,
                                    ref scnlMarkRowRight,
                                    ref scnlSteppingRowLeft,
                                    ref scnlSteppingRowRight);

                                shapeCountNeedlesL1 += usedL0 ? scnlSteppingRowRight : scnlMarkRowRight;
                            }

                            var shapeBorderOption = shapeRanges?.LastOrDefault();
                            // Edge needle: the layer's outer end by default, or the far end of the
                            // last remaining shape border option.
                            int targetShapeIndex = usedL0 ? 0 : varRowData.State.NrOfNeedles - 1;

                            if (shapeBorderOption != null)
                            {
                                targetShapeIndex =
                                    usedL0 ? shapeBorderOption.position - shapeBorderOption.countNeedles + 1 : shapeBorderOption.position + shapeBorderOption.countNeedles - 1;
                            }

                            // rowInfoL0 again holds L1's first row info, which is the source of
                            // the bridge data.
                            rowInfoL0 = info.rangeInfoOfPatternL1.insertedRowInfos.ElementAt(0);
                            int inspectInsertStartPositionNeedle = usedL0 ? targetShapeIndex : targetShapeIndex - shapeCountNeedlesL1 + 1;

                            var position = new Phx.Components.Data.Position<int>() { X = inspectInsertStartPositionNeedle, Y = rowInfoL0.rowInPattern.RowIndex };
                            var destinationPosition = new Phx.Components.Data.Position<int>() { X = inspectInsertStartPositionNeedle, Y = varRowData.RowIndex };

                            // One row of the L1 shape width is copied from L1's first source row
                            // into the new bridge row.
                            keInsert.InsertTo(
                                rowInfoL0.rowInPattern.State,
                                varRowData.State,
                                position,
                                destinationPosition,
                                shapeCountNeedlesL1,
                                1,
                                nearestDataKindL0AndL1,
                                false,
                                false,
                                EdgingType.Exact,
                                false);

                            rowInfoL0.rowInPattern.CopyControlDataTo(listRow[0]);

                            // ラック値を再設定
                            var ctrlData = listRow[0].GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                                .GetWriteable();

                            // The rack value is offset by origValueOfL1, with the same rollback
                            // after an above-stitch row as above.
                            if ((varPrevRowInfo != null) && (varPrevRowInfo.IsRowTheAboveStitch()))
                            {
                                ctrlData.SetValue((sbyte)(variablePrevValue + origValueOfL1));
                                varValue = variablePrevValue;
                            }
                            else
                            {
                                ctrlData.SetValue((sbyte)(varValue + origValueOfL1));
                            }

                            listRow[0].Set(ControlDataKind.RackingRearValue, ctrlData);

                            // Here the reference shift keeps the sign returned by GetRackingShift;
                            // every later use of origShiftOfL1 takes its magnitude.
                            origShiftOfL1 = GetRackingShift(firstRowOfL1, listRow[0]);
                            correctShiftOfL1 += Math.Abs(varPrevShiftOfL1);
                            countRackingL1 = 0;
                            varPrevShiftOfL1 = 0;

                            // The bridge row is shifted by |correctShiftOfL1|, negated for a right
                            // start, and a zero shift is skipped.
                            sbyte shiftValue = Math.Abs(correctShiftOfL1);

                            if (!usedL0)
                            {
                                shiftValue *= -1;
                            }

                            if (shiftValue != 0)
                            {
                                // 移動
                                ShiftNeedleData(leftPosOfNeedle, rightPosOfNeedle, listRow[0], shiftValue);
                            }

                            // 行情報の記憶処理
                            var insertRowInfo = new InsertRowInfo()
                            {
                                rowInPattern = varRowData,
                                rowBeforeInPattern = varPrevRowData,
                                rowInKe = rowInfoL0.rowInKe,
                                mark = rowInfoL0.mark,
                                tileEx = rowInfoL0.tileEx,
                                rackValueKe = rowInfoL0.rackValueKe,
                                rackRelationKe = rowInfoL0.rackRelationKe,
                                rackMaxKe = rowInfoL0.rackMaxKe,
                                countDistributeRows = rowInfoL0.countDistributeRows,
                                isIgnoreForShift = rowInfoL0.isIgnoreForShift,
                                singleRangeInfoIndex = rowInfoL0.singleRangeInfoIndex,
                            };

                            // 挿入情報を保存
                            info.insertedMergedRowInfos.Add(insertRowInfo);

                            L1NeedToUseMarkRackInfo = true;
                        }

                        // Bレイヤが全行挿入済みならAレイヤへ戻す
                        if (nextL1 && !(indexListL1 < countInsertedPatternRowInfoL1))
                        {
                            // If L1 has no rows left, the turn returns to L0 so that the refused
                            // row is retried under the recomputed pitch limit.
                            nextL0 = true;
                            nextL1 = false;
                        }

                        // この周回ではBレイヤを挿入しない
                        continue;
                    }
                    #endregion
                }

                // フラグ判定
                if (nextL1 && (indexListL1 < countInsertedPatternRowInfoL1))
                {
                    #region L1を挿入
                    // 挿入対象行情報を取得
                    var rowInfoL1 = info.rangeInfoOfPatternL1.insertedRowInfos.ElementAt(indexListL1);

                    // 増減を計算
                    if (0 < indexListL1)
                    {
                        // L1 rows follow the same steps as L0. The baseline is the previous L1
                        // source row's rack value, or 0 when absent; here it is read without
                        // GetWriteable.
                        varPrevShiftValueOfL1 =
                            info.rangeInfoOfPatternL1
                                .insertedRowInfos.ElementAt(indexListL1 - 1).rowInPattern
                            ?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                            ?.Value ?? 0;
                    }

                    // The step for this L1 row is its source rack value minus the baseline.
                    varShiftValueOfL1 = rowInfoL1.rowInPattern
                        ?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                        ?.Value ?? 0;

                    if (L1NeedToUseMarkRackInfo && 0 < countMarkInsertedPatternInfoL1)
                    {
                        varPrevShiftValueOfL1 = 0;
                        varShiftValueOfL1 = markRowInfosL1.ElementAt(0).rackValueKe;

                        L1NeedToUseMarkRackInfo = false;
                    }
                    // 増減値計算
                    var ratioL1 = (sbyte)(varShiftValueOfL1 - varPrevShiftValueOfL1);

                    // The same two limits as for L0 apply to the shared running rack value, so a
                    // step from L1 is judged against the value L0 left behind.
                    if (((Math.Abs(varValue + ratioL1) <= maxMachineRacking)) &&  // ラック値限界値を超えない
                        (Math.Abs(varValue + ratioL1) <= maxValueOfRackingPitch))  // ラック値挿入肉幅を超えない
                    {
                        // 1周前に挿入したKE
                        varPrevRowData = varRowData;

                        // 作業レイヤの次行を取得
                        IReadOnlyList<IRowData> listRow;
                        // The first append of the whole merge reuses the initial row; otherwise
                        // one new row is inserted.
                        if (first)
                        {
                            listRow = info.destinationMergedState.StateData.Rows;
                            first = false;
                        }
                        else
                        {
                            listRow = info.destinationMergedState.StateData.InsertRows(
                                info.destinationMergedState.StateData.NrOfRows - 1, 1, true, false, false);
                        }

                        varRowData = listRow[0];

                        // パターンKEの値を作業レイヤのKEに設定
                        rowInfoL1.rowInPattern.CopyNeedleDataTo(listRow[0]);
                        // Needle and control data of the L1 source row are copied; the rack value
                        // is rewritten below.
                        rowInfoL1.rowInPattern.CopyControlDataTo(listRow[0]);

                        // ラック値を再設定
                        sbyte prevPrevValue = variablePrevValue;
                        // The running value and L1's own step count move together; the value
                        // before this step is kept in variablePrevValue.
                        variablePrevValue = varValue;
                        varValue += ratioL1;
                        countRackingL1 += ratioL1;

                        // 作業レイヤ用
                        var ctrlData =
                            listRow[0].GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                                .GetWriteable();

                        /*--- 初回処理 ---*/
                        // 初回かつ直前の行が上段の場合は前のラック値を引き継ぐ
                        if ((indexListL1 == 0) && (varPrevRowInfo != null) &&
                            varPrevRowInfo.IsRowTheAboveStitch())
                        {
                            // First L1 row after an above-stitch row: the rack value rolls back to
                            // the value from two appends ago, and varValue follows.
                            ctrlData.SetValue(prevPrevValue);

                            varValue = prevPrevValue;
                        }
                        else
                        {
                            ctrlData.SetValue(varValue);
                        }

                        // Stores the edited rack value in the merged row.
                        listRow[0].Set(ControlDataKind.RackingRearValue, ctrlData);

                        // 初回処理
                        if (indexListL1 == 0)
                        {
                            // 初回設定
                            origValueOfL1 = (sbyte)firstRowOfL1.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value;
                            // L1's reference values. origValueOfL1 later offsets the rack value of
                            // every bridge row built from L1.
                            origShiftOfL1 = GetRackingShift(firstRowOfL1, listRow[0]);
                        }

                        // ラック値と連動する肉を移動処理
                        if (indexListL1 > 0)
                        {
                            // 移動量 = 補正済み肉移動量 + 本来の肉移動量
                            sbyte rackingValue = (sbyte)(Math.Abs(correctShiftOfL1) + Math.Abs(origShiftOfL1));

                            // 反転対応
                            if (!usedL0) rackingValue *= -1;

                            // Later L1 rows are shifted by |correctShiftOfL1| + |origShiftOfL1|,
                            // negated for a right start.
                            if (rackingValue != 0)
                            {
                                // 移動
                                this.ShiftNeedleData(leftPosOfNeedle, rightPosOfNeedle, listRow[0], rackingValue);
                            }
                        }

                        /* パターンの巡回情報を作成 */
                        InsertRowInfo insertRowInfo = new InsertRowInfo()
                        {
                            rowInPattern = varRowData,
                            rowBeforeInPattern = varPrevRowData,
                            rowInKe = rowInfoL1.rowInKe,
                            mark = rowInfoL1.mark,
                            tileEx = rowInfoL1.tileEx,
                            rackValueKe = rowInfoL1.rackValueKe,
                            rackRelationKe = rowInfoL1.rackRelationKe,
                            rackMaxKe = rowInfoL1.rackMaxKe,
                            countDistributeRows = rowInfoL1.countDistributeRows,
                            isIgnoreForShift = rowInfoL1.isIgnoreForShift,
                            singleRangeInfoIndex = rowInfoL1.singleRangeInfoIndex,
                        };

                        // Kept so that a later bridge from L1 can select the L1 shape ranges
                        // beyond this row.
                        varPrevRowInfoL1 = rowInfoL1;

                        // 挿入情報を保存
                        info.insertedMergedRowInfos.Add(insertRowInfo);

                        // 肉移動表示判定用
                        if (!varPrevRowInfoL1.IsRowTheAboveStitch())
                        {
                            // Non-above-stitch L1 rows become the span-copy target and capture
                            // L1's step count for the next L1 bridge.
                            varInsertedCheckInfoOfL1 = insertRowInfo;
                            varPrevShiftOfL1 = countRackingL1;
                        }

                        // 前行を設定
                        varPrevRowInfo = rowInfoL1;

                        // 反対レイヤへ
                        indexListL1++;
                        // When L1 has just run out, the turn passes to L0; if L0 has appended
                        // rows, a bridge row from L0's first row is appended first.
                        if (indexListL1 >= countInsertedPatternRowInfoL1)
                        {
                            nextL0 = true;
                            nextL1 = false;

                            // indexListL0 > 0 means varPrevRowInfoL0 and origValueOfL0 were set by
                            // an earlier L0 append.
                            if (0 < indexListL0)
                            {
                                // 作業レイヤの次行を取得
                                varPrevRowData = varRowData;
                                if (first)
                                {
                                    listRow = info.destinationMergedState.StateData.Rows;
                                    first = false;
                                }
                                else
                                {
                                    listRow = info.destinationMergedState.StateData.InsertRows(
                                        info.destinationMergedState.StateData.NrOfRows - 1, 1, true, false, false);
                                }

                                // The new row is prepared with L0's widening flag and the shape
                                // ranges of L0's first shape border option.
                                varRowData = listRow[0];

                                // 外周パターンのエラー対処 Start
                                SetOutsideFormSrcRowAndNeedleToInsertedRow(
                                    varRowData, varPrevRowData,
                                    info.rangeInfoOfPatternL0.isWidening,
                                    info.rangeInfoOfPatternL0.shapeBorderOptions.FirstOrDefault()
                                        .shapeRangesMarkRow,
                                    info.rangeInfoOfPatternL0.shapeBorderOptions.FirstOrDefault()
                                        .shapeRangesSteppingRow);
                                // 外周パターンのエラー対処 End

                                // Aレイヤの外周部分を作業レイヤへ挿入
                                var infoL0 = varPrevRowInfoL0;
                                // L0 shape border options beyond the last appended L0 row; their
                                // needle counts give the width of the bridge row.
                                var shapeRanges = info.rangeInfoOfPatternL0.shapeBorderOptions.Where(i => i.singleRangeInfoIndex > infoL0.singleRangeInfoIndex).ToList();

                                int shapeCountNeedlesL0 = shapeRanges?.Sum(i => i.countNeedles) ?? 0;

                                var rowInfoShapeList = info.rangeInfoOfPatternL0.insertedRowInfos
                                    .Where(i => i.singleRangeInfoIndex > infoL0.singleRangeInfoIndex).ToList();
                                // Reference row: the last L0 row sharing the range index of the
                                // first remaining L0 row; null when none remain.
                                Technic.FairIsleDoubling.InsertRowInfo firstShapeRowInfo =
                                    rowInfoShapeList?.FirstOrDefault();

                                firstShapeRowInfo = rowInfoShapeList?.LastOrDefault(
                                    i => i.singleRangeInfoIndex == firstShapeRowInfo.singleRangeInfoIndex);
                                if (firstShapeRowInfo?.IsRowTheAboveStitch() == true)
                                {
                                    int scnlMarkRowLeft = 0;
                                    int scnlMarkRowRight = 0;
                                    int scnlSteppingRowLeft = 0;
                                    int scnlSteppingRowRight = 0;

                                    this.GetTileFixRanges(
                                        firstShapeRowInfo.tileEx,
                                        firstShapeRowInfo.mark,
                                        ref scnlMarkRowLeft,
                                        ref scnlMarkRowRight,
                                        ref scnlSteppingRowLeft,
                                        ref scnlSteppingRowRight);

                                    // An above-stitch reference row widens the span by the
                                    // stepping-row or mark-row right range, chosen by start side.
                                    shapeCountNeedlesL0 += usedL0 ? scnlSteppingRowRight : scnlMarkRowRight;
                                }

                                var shapeBorderOption = shapeRanges?.LastOrDefault();
                                // Edge needle: the outer end of the layer, or the far end of the
                                // last remaining L0 shape border option.
                                int targetShapeIndex = usedL0 ? 0 : varRowData.State.NrOfNeedles - 1;

                                if (shapeBorderOption != null)
                                {
                                    targetShapeIndex =
                                        usedL0 ? shapeBorderOption.position - shapeBorderOption.countNeedles + 1 : shapeBorderOption.position + shapeBorderOption.countNeedles - 1;
                                }

                                // rowInfoL1 is reused to hold L0's first row info, which supplies
                                // the source state, control data and record fields of this bridge.
                                rowInfoL1 = info.rangeInfoOfPatternL0.insertedRowInfos
                                    .ElementAt(0);
                                // A right start ends the span at the edge. Example: edge 59 and
                                // width 12 give a start of 48.
                                int inspectInsertStartPositionNeedle = usedL0 ? targetShapeIndex : targetShapeIndex - shapeCountNeedlesL0 + 1;

                                var position = new Phx.Components.Data.Position<int>()
                                {
                                    X = inspectInsertStartPositionNeedle,
                                    Y = rowInfoL1.rowInPattern.RowIndex
                                };

                                var destinationPosition = new Phx.Components.Data.Position<int>()
                                {
                                    X = inspectInsertStartPositionNeedle,
                                    Y = varRowData.RowIndex
                                };

                                // One row of shapeCountNeedlesL0 needles is copied from L0's first
                                // source row into the bridge row at the same needle X.
                                keInsert.InsertTo(
                                    rowInfoL1.rowInPattern.State,
                                    varRowData.State,
                                    position,
                                    destinationPosition,
                                    shapeCountNeedlesL0,
                                    1,
                                    nearestDataKindL0AndL1,
                                    false,
                                    false,
                                    EdgingType.Exact,
                                    false);

                                rowInfoL1.rowInPattern.CopyControlDataTo(listRow[0]);

                                // ラック値を再設定
                                ctrlData = listRow[0].GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();

                                // The rack value is the running value plus origValueOfL0, or
                                // variablePrevValue plus it after an above-stitch row, with
                                // varValue rolled back.
                                if ((varPrevRowInfo != null) && varPrevRowInfo.IsRowTheAboveStitch())
                                {
                                    ctrlData.SetValue((sbyte)(variablePrevValue + origValueOfL0));
                                    varValue = variablePrevValue;
                                }
                                else
                                {
                                    ctrlData.SetValue((sbyte)(varValue + origValueOfL0));
                                }

                                listRow[0].Set(ControlDataKind.RackingRearValue, ctrlData);

                                // L0's reference shift is taken again as a magnitude, its captured
                                // shift joins correctShiftOfL0, and its segment counters restart.
                                origShiftOfL0 = Math.Abs(GetRackingShift(firstRowOfL0, listRow[0]));
                                correctShiftOfL0 += Math.Abs(varPrevShiftOfL0);

                                countRackingL0 = 0;
                                varPrevShiftOfL0 = 0;

                                // The bridge row is shifted by the accumulated L0 correction,
                                // negated for a right start.
                                sbyte shiftValue = Math.Abs(correctShiftOfL0);

                                if (!usedL0)
                                {
                                    shiftValue *= -1;
                                }

                                if (shiftValue != 0)
                                {
                                    // 移動
                                    ShiftNeedleData(leftPosOfNeedle, rightPosOfNeedle, listRow[0], shiftValue);
                                }

                                // 行情報の記憶処理
                                insertRowInfo = new InsertRowInfo()
                                {
                                    rowInPattern = varRowData,
                                    rowBeforeInPattern = varPrevRowData,
                                    rowInKe = rowInfoL1.rowInKe,
                                    mark = rowInfoL1.mark,
                                    tileEx = rowInfoL1.tileEx,
                                    rackValueKe = rowInfoL1.rackValueKe,
                                    rackRelationKe = rowInfoL1.rackRelationKe,
                                    rackMaxKe = rowInfoL1.rackMaxKe,
                                    countDistributeRows = rowInfoL1.countDistributeRows,
                                    isIgnoreForShift = rowInfoL1.isIgnoreForShift,
                                    singleRangeInfoIndex = rowInfoL1.singleRangeInfoIndex,
                                };

                                // 挿入情報を保存
                                info.insertedMergedRowInfos.Add(insertRowInfo);

                                // L0レイヤ前処理
                                L0NeedToUseMarkRackInfo = true;
                            }
                        }
                    }
                    else
                    {
                        // 判定を変更
                        nextL0 = true;
                        // Refused L1 row: the turn passes to L0 and the L1 cursor stays where it
                        // is.
                        nextL1 = false;
                        // Pitch limit rebuilt from L1's values in the same way as for L0. Example:
                        // collection 20, row 50, correction 2 and count -1 give |30 - 2 - 1 - 4| =
                        // 23.
                        int dis = Math.Abs(Math.Abs(collectionPosition - rowInfoL1.position) - Math.Abs(correctShiftOfL1) - Math.Abs(countRackingL1) - 4);
                        maxValueOfRackingPitch = (sbyte)((127 < dis) ? 127 : dis);

                        // ステップ切り変わり行情報を検出
                        foreach (var rowInfo in
                            info.rangeInfoOfPatternL1.insertedRowInfos.Where(i => i.singleRangeInfoIndex >= rowInfoL1.singleRangeInfoIndex))
                        {
                            // For each L1 row from the current range index onward, finds its shape
                            // border option; rows without one are skipped.
                            var singleRangeInfoIndex =
                                info.rangeInfoOfPatternL1.shapeBorderOptions.FirstOrDefault(
                                    i => i.singleRangeInfoIndex == rowInfo.singleRangeInfoIndex);

                            if (singleRangeInfoIndex != null)
                            {
                                int position = singleRangeInfoIndex.position;
                                int countNeedles = singleRangeInfoIndex.countNeedles;

                                // Above-stitch rows widen the span and move its end by the tile
                                // fix range for the start side.
                                if (rowInfo.IsRowTheAboveStitch())
                                {
                                    int scnlMarkRowLeft = 0;
                                    int scnlMarkRowRight = 0;
                                    int scnlSteppingRowLeft = 0;
                                    int scnlSteppingRowRight = 0;

                                    this.GetTileFixRanges(
                                        rowInfo.tileEx,
                                        rowInfo.mark,
                                        ref scnlMarkRowLeft,
                                        ref scnlMarkRowRight,
                                        ref scnlSteppingRowLeft,
                                        ref scnlSteppingRowRight);

                                    position = usedL0 ? position + scnlSteppingRowRight : position - scnlMarkRowRight;
                                    countNeedles = usedL0 ? countNeedles + scnlSteppingRowRight : countNeedles + scnlMarkRowRight;
                                }

                                // Far end of the span from the adjusted position, on the side set
                                // by the start direction.
                                int startShapeIndex = usedL0 ? position - countNeedles + 1 : position + countNeedles - 1;

                                // 挿入始点チェック
                                var offset = this.GetFirstTransferPositionInSpan(rowInfo.rowInPattern, startShapeIndex, countNeedles, usedL0);

                                // A copy needs a non-negative transfer offset and an earlier
                                // non-above-stitch L1 row in the merged layer.
                                if ((0 <= offset) && (varInsertedCheckInfoOfL1 != null))
                                {
                                    int indexNowPosition = position;
                                    // Inclusive needle count between the position and the offset;
                                    // the source X is the offset for a left start and the position
                                    // for a right start.
                                    int capacityNeedles = Math.Abs(indexNowPosition - offset) + 1;

                                    startShapeIndex = usedL0 ? offset : indexNowPosition;

                                    var pos = new Phx.Components.Data.Position<int>()
                                    {
                                        X = startShapeIndex,
                                        Y = rowInfo.rowInPattern.RowIndex
                                    };

                                    // The destination X moves by L1's correction and reference
                                    // shift, matching the shift applied to L1 rows.
                                    startShapeIndex += usedL0 ? Math.Abs(correctShiftOfL1) + Math.Abs(origShiftOfL1) : -(Math.Abs(correctShiftOfL1) + Math.Abs(origShiftOfL1));

                                    // The copy lands in an already appended L1 merged row, not in
                                    // a new row.
                                    var liner = varInsertedCheckInfoOfL1.rowInPattern;
                                    var destinationPosition = new Phx.Components.Data.Position<int>()
                                    {
                                        X = startShapeIndex,
                                        Y = liner.RowIndex
                                    };

                                    keInsert.InsertTo(
                                        rowInfo.rowInPattern.State,
                                        liner.State,
                                        pos,
                                        destinationPosition,
                                        capacityNeedles,
                                        1,
                                        nearestDataKindL0AndL1,
                                        false,
                                        false,
                                        EdgingType.Exact,
                                        false);
                                }
                            }
                        }

                        // Aレイヤが挿入済みの場合
                        if (0 < indexListL0)
                        {
                            // 作業レイヤの次行を取得
                            varPrevRowData = varRowData;
                            // When L0 has already appended rows, a bridge row from L0's first row
                            // is appended before L0 resumes its refused row on a later turn.
                            IReadOnlyList<IRowData> listRow;
                            if (first)
                            {
                                listRow = info.destinationMergedState.StateData.Rows;
                                first = false;
                            }
                            else
                            {
                                listRow = info.destinationMergedState.StateData.InsertRows(
                                    info.destinationMergedState.StateData.NrOfRows - 1, 1, true, false, false);
                            }

                            // The bridge row is prepared from the previous merged row with L0's
                            // first shape border option.
                            varRowData = listRow[0];

                            // 外周パターンのエラー対処 Start
                            SetOutsideFormSrcRowAndNeedleToInsertedRow(
                                varRowData, varPrevRowData,
                                info.rangeInfoOfPatternL0.isWidening,
                                info.rangeInfoOfPatternL0.shapeBorderOptions.FirstOrDefault()
                                    .shapeRangesMarkRow,
                                info.rangeInfoOfPatternL0.shapeBorderOptions.FirstOrDefault()
                                    .shapeRangesSteppingRow);
                            // 外周パターンのエラー対処 End

                            // 挿入行追加判定
                            var infoL0 = varPrevRowInfoL0;
                            // Width of the L0 shape ranges not yet reached, counted from the last
                            // appended L0 row.
                            var shapeRanges = info.rangeInfoOfPatternL0.shapeBorderOptions.Where(i => i.singleRangeInfoIndex > infoL0.singleRangeInfoIndex).ToList();

                            int shapeCountNeedlesL0 = shapeRanges?.Sum(i => i.countNeedles) ?? 0;
                            var rowInfoShapeList = info.rangeInfoOfPatternL0.insertedRowInfos
                                .Where(i => i.singleRangeInfoIndex > infoL0.singleRangeInfoIndex).ToList();
                            // Reference row for the above-stitch widening: the last L0 row sharing
                            // the first remaining range index.
                            Technic.FairIsleDoubling.InsertRowInfo firstShapeRowInfo = rowInfoShapeList?.FirstOrDefault();
                            firstShapeRowInfo = rowInfoShapeList?.LastOrDefault(
                                i => i.singleRangeInfoIndex == firstShapeRowInfo.singleRangeInfoIndex);

                            if (firstShapeRowInfo?.IsRowTheAboveStitch() == true)
                            {
                                int scnlMarkRowLeft = 0;
                                int scnlMarkRowRight = 0;
                                int scnlSteppingRowLeft = 0;
                                int scnlSteppingRowRight = 0;

                                this.GetTileFixRanges(
                                    firstShapeRowInfo.tileEx,
                                    firstShapeRowInfo.mark,
                                    ref scnlMarkRowLeft,
                                    ref scnlMarkRowRight,
                                    ref scnlSteppingRowLeft,
                                    ref scnlSteppingRowRight);

                                shapeCountNeedlesL0 += usedL0 ? scnlSteppingRowRight : scnlMarkRowRight;
                            }

                            var shapeBorderOption = shapeRanges?.LastOrDefault();
                            // Edge needle: the layer's outer end unless an L0 shape border option
                            // remains.
                            int targetShapeIndex = usedL0 ? 0 : varRowData.State.NrOfNeedles - 1;
                            if (shapeBorderOption != null)
                            {
                                targetShapeIndex =
                                    usedL0 ? shapeBorderOption.position - shapeBorderOption.countNeedles + 1 : shapeBorderOption.position + shapeBorderOption.countNeedles - 1;
                            }

                            // rowInfoL1 again holds L0's first row info for this bridge.
                            rowInfoL1 = info.rangeInfoOfPatternL0.insertedRowInfos
                                .ElementAt(0);
                            int inspectInsertStartPositionNeedle = usedL0 ? targetShapeIndex : targetShapeIndex - shapeCountNeedlesL0 + 1;

                            var position = new Phx.Components.Data.Position<int>()
                            {
                                X = inspectInsertStartPositionNeedle,
                                Y = rowInfoL1.rowInPattern.RowIndex
                            };

                            var destinationPosition = new Phx.Components.Data.Position<int>()
                            {
                                X = inspectInsertStartPositionNeedle,
                                Y = varRowData.RowIndex
                            };

                            // One row of the L0 shape width is copied from L0's first source row
                            // into the new bridge row.
                            keInsert.InsertTo(
                                rowInfoL1.rowInPattern.State,
                                varRowData.State,
                                position,
                                destinationPosition,
                                shapeCountNeedlesL0,
                                1,
                                nearestDataKindL0AndL1,
                                false,
                                false,
                                EdgingType.Exact,
                                false);

                            rowInfoL1.rowInPattern.CopyControlDataTo(listRow[0]);

                            // ラック値を再設定
                            var ctrlData = listRow[0].GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                                .GetWriteable();
                            // The rack value is offset by origValueOfL0, with the rollback after
                            // an above-stitch row.
                            if ((varPrevRowInfo != null) && varPrevRowInfo.IsRowTheAboveStitch())
                            {
                                ctrlData.SetValue((sbyte)(variablePrevValue + origValueOfL0));
                                varValue = variablePrevValue;
                            }
                            else
                            {
                                ctrlData.SetValue((sbyte)(varValue + origValueOfL0));
                            }

                            listRow[0].Set(ControlDataKind.RackingRearValue, ctrlData);

                            // The L0 reference shift is refreshed as a magnitude, the captured
                            // shift joins the correction, and the counters restart.
                            origShiftOfL0 = Math.Abs(GetRackingShift(firstRowOfL0, listRow[0]));
                            correctShiftOfL0 += Math.Abs(varPrevShiftOfL0);
                            countRackingL0 = 0;
                            varPrevShiftOfL0 = 0;

                            // The bridge row is shifted by |correctShiftOfL0|, negated for a right
                            // start; zero skips it.
                            sbyte shiftValue = Math.Abs(correctShiftOfL0);

                            if (!usedL0)
                            {
                                shiftValue *= -1;
                            }

                            if (shiftValue != 0)
                            {
                                // 移動
                                ShiftNeedleData(leftPosOfNeedle, rightPosOfNeedle, listRow[0], shiftValue);
                            }

                            // 行情報の記憶処理
                            var insertRowInfo = new InsertRowInfo()
                            {
                                rowInPattern = varRowData,
                                rowBeforeInPattern = varPrevRowData,
                                rowInKe = rowInfoL1.rowInKe,
                                mark = rowInfoL1.mark,
                                tileEx = rowInfoL1.tileEx,
                                rackValueKe = rowInfoL1.rackValueKe,
                                rackRelationKe = rowInfoL1.rackRelationKe,
                                rackMaxKe = rowInfoL1.rackMaxKe,
                                countDistributeRows = rowInfoL1.countDistributeRows,
                                isIgnoreForShift = rowInfoL1.isIgnoreForShift,
                                singleRangeInfoIndex = rowInfoL1.singleRangeInfoIndex,
                            };

                            // 挿入情報を保存
                            info.insertedMergedRowInfos.Add(insertRowInfo);

                            L0NeedToUseMarkRackInfo = true;
                        }
                    }
                    #endregion
                }

                // Bレイヤが全行挿入済みならAレイヤへ戻す
                if (nextL1 && (indexListL1 >= countInsertedPatternRowInfoL1))
                {
                    // Hand-over at the end of a pass: an exhausted L1 gives the turn back to L0,
                    // then an exhausted L0 passes it to L1. The while condition ends the loop once
                    // both cursors reach their counts.
                    nextL0 = true;
                    nextL1 = false;
                }

                // Aレイヤが全行挿入済みならBレイヤへ渡す
                if (nextL0 && (indexListL0 >= countInsertedPatternRowInfoL0))
                {
                    nextL0 = false;
                    nextL1 = true;
                }
            }
        }

        #endregion
    }
}
