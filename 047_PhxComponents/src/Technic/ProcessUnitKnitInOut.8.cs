/*
 * Assigns a design color and a YC definition color to a range of needles in a row, and copies
 * stitch-length index values across an inserted range. Both methods read per-needle arrays from an
 * IRowData and take writable copies through GetWriteable. They edit those copies and store them
 * back with row.Set, so changes reach the row only after the final Set calls. Rear arrays are
 * addressed through the row's rear racking value. Rear positions that fall outside
 * State.NrOfNeedles are not read or written.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System.Linq;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitKnitInOut : ProcessUnitTechnicBase, IProcessUnitKnitInOut
    {
        /// <summary>
        /// Colors needles start to start+count-1. A position takes the new colors only when all
        /// four of its existing keys (front color, rear color, front YC key, rear YC key) are empty
        /// or already equal the targets, so colors set earlier for other designs are kept.
        /// </summary>
        private void SetColorToRange(IRowData row, int start, int count, Key16 designColor, Key16 ycDefinfitionColor)
        {
            var f_na = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
            var b_na = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
            var f_color = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
            var r_color = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var f_yc = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
            var r_yc = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
            // A missing racking value counts as 0, and front and rear needles then line up one to
            // one.
            var rackingValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

            for (var i = start; i < start + count; i++)
            {
                // The rear needle facing front needle i is shifted by the racking. For example,
                // racking 2 and i 5 give j 3, while i 0 gives j -2, which is off the bed.
                var j = i - rackingValue;

                var inRackOffsetRange = false;

                var b_color = Key16.Empty;
                var b_yc = Key16.Empty;
                // When j is off the bed, the rear side is treated as empty and cleared out, so
                // only the front action decides whether the position is held.
                var b_action = NeedleActionId.ClearOut;
                var f_action = f_na[i];
                if (j >= 0 && j < State.NrOfNeedles)
                {
                    b_color = r_color[j];
                    b_yc = r_yc[j];
                    b_action = b_na[j];
                    inRackOffsetRange = true;
                }

                // ☆留置き(左右にクリアを含む)箇所に色を付けない
                if ((f_action == NeedleActionId.Out || f_action == NeedleActionId.ClearOut) && (b_action == NeedleActionId.Out || b_action == NeedleActionId.ClearOut))
                {
                    // Positions held on both beds have their colors and YC keys cleared rather
                    // than kept, and the continue skips the coloring checks below.
                    f_color[i] = Key16.Empty;
                    if (inRackOffsetRange)
                        r_color[j] = Key16.Empty;

                    f_yc[i] = Key16.Empty;
                    if (inRackOffsetRange)
                        r_yc[j] = Key16.Empty;

                    continue;
                }

                if (f_color[i].Key == Key16.Empty.Key || f_color[i].Key == designColor.Key)
                {
                    if (f_yc[i].Key == Key16.Empty.Key || f_yc[i].Key == ycDefinfitionColor.Key)
                    {
                        if (b_color.Key == Key16.Empty.Key || b_color.Key == designColor.Key)
                        {
                            if (b_yc.Key == Key16.Empty.Key || b_yc.Key == ycDefinfitionColor.Key)
                            {
                                // Rear writes are guarded by inRackOffsetRange because j is a
                                // valid index only when the rear values were read from it.
                                f_color[i] = designColor;
                                if (inRackOffsetRange)
                                    r_color[j] = designColor;
                                f_yc[i] = ycDefinfitionColor;
                                if (inRackOffsetRange)
                                    r_yc[j] = ycDefinfitionColor;
                            }
                        }
                    }
                }
            }
            // The writable copies are stored back only here, after the loop, so the whole range is
            // committed together.
            row.Set(NeedleDataKind.ColorIndexFront, f_color);
            row.Set(NeedleDataKind.ColorIndexRear, r_color);
            row.Set(NeedleDataKind.YcDefinitionColorKeyFront, f_yc);
            row.Set(NeedleDataKind.YcDefinitionColorKeyRear, r_yc);
        }

        /// <summary>
        /// Reads the stitch-length index just outside the first inserted range. When the position
        /// just inside that edge is empty, the outside value is spread over the whole range, for
        /// front and rear separately.
        /// </summary>
        private void CheckStitchLength(KnitInsertInfo insertInfo, InfoForInsert infoForInsert)
        {
            int fwRowIdx;   // FW満タン記
            int insertedIdx; // 挿入した＊＊記
            // Only the first entry of insertRangesOfKe is used. For example, toPosState 10 and
            // length 4 give From 10 and To 13.
            var range = new Range<int>
            {
                From  = infoForInsert.insertRangesOfKe.First().toPosState,
                To = infoForInsert.insertRangesOfKe.First().toPosState + infoForInsert.insertRangesOfKe.First().length - 1
            };

            // Knit-in under Et.Knit, or knit-out under any other direction, uses the upper edge:
            // fwRowIdx is To+1 and insertedIdx is To-1, which gives 14 and 12 above. The other two
            // cases use the lower edge, From-1 and From+1.
            if (insertInfo.direction == Et.Knit)
            {
                if (insertInfo.isKnitIn)
                {
                    // ＩＮワープ記由来の満タン記は編成上部
                    fwRowIdx = range.To + 1;
                    insertedIdx = range.To - 1;
                }
                else
                {
                    // ＯＵＴワープ記由来の満タン記は編成下部
                    fwRowIdx = range.From - 1;
                    insertedIdx = range.From + 1;
                }
            }
            else
            {
                if (insertInfo.isKnitIn)
                {
                    // ＩＮワープ記由来の満タン記は編成下部
                    fwRowIdx = range.From - 1;
                    insertedIdx = range.From + 1;
                }
                else
                {
                    // ＯＵＴワープ記由来の満タン記は編成上部
                    fwRowIdx = range.To + 1;
                    insertedIdx = range.To - 1;
                }
            }

            // Ｓｔ用インデックスデータ取得(書き換え可能)
            var fn1Front = insertInfo.refRow.GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
            var fn1Rear = insertInfo.refRow.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

            var fwRowNeedleActFront = fn1Front[fwRowIdx];
            var fwRowNeedleActRear = Key16.Empty;
            var toAddFnFront = false;
            var toAddFnRear = false;

            // The front is filled only if the inner index has no value yet and the outer index has
            // a value to copy.
            if(fn1Front[insertedIdx].Key == Key16.Empty.Key && fwRowNeedleActFront.Key != Key16.Empty.Key)
            {
                toAddFnFront = true;
            }

            var racking = insertInfo.refRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

            // Unlike SetColorToRange, rear positions here are found by adding the racking to the
            // index.
            var ofsRowIdx = insertedIdx + racking;
            var ofsFwRowIdx = fwRowIdx + racking;

            // The rear is considered only when both shifted indices lie on the bed. Otherwise
            // fwRowNeedleActRear stays empty and toAddFnRear stays false.
            if (ofsRowIdx >= 0 && ofsRowIdx < State.NrOfNeedles && ofsFwRowIdx >= 0 && ofsFwRowIdx < State.NrOfNeedles)
            {
                fwRowNeedleActRear = fn1Rear[ofsFwRowIdx];

                if (fn1Rear[ofsRowIdx].Key == Key16.Empty.Key && fwRowNeedleActRear.Key != Key16.Empty.Key)
                {
                    toAddFnRear = true;
                }
            }

            // Nothing is written back to the row when neither side qualifies.
            if (!toAddFnFront && !toAddFnRear)
            {
                return;
            }

            // Every index in the range gets the outer value, including insertedIdx. Rear writes
            // skip shifted indices that fall off the bed.
            for (var i = range.From; i <= range.To; i++)
            {
                var ofsIdx = i + racking;

                if (toAddFnFront)
                {
                    fn1Front[i] = fwRowNeedleActFront;
                }

                if (toAddFnRear && ofsIdx >= 0 && ofsIdx < State.NrOfNeedles)
                {
                    fn1Rear[ofsIdx] = fwRowNeedleActRear;
                }
            }
            // Both arrays are stored even when only one side changed.
            insertInfo.refRow.Set(NeedleDataKind.StitchLengthIndexFront, fn1Front);
            insertInfo.refRow.Set(NeedleDataKind.StitchLengthIndexRear, fn1Rear);
        }
    }
}
