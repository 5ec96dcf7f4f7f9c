/*
 * Writes the rear racking of Fair Isle pattern rows from the matching Ke rows and then moves the
 * needle data of the inserted rows sideways to follow that racking. The racking step turns
 * relative Ke racking into absolute racking built on the previous pattern row, takes absolute Ke
 * racking directly, and carries the VjaV marking from one row to the next. The shifting step takes
 * a base shift from the first two inserted rows and adds racking deltas as follow-up reference
 * rows are passed. It forces the sign by side and widening, then moves keys, actions and offsets
 * needle by needle. It reads the partial class state isTct, isDoubleJersey, maxRacking and
 * GetInsertState(), and it consumes the follow-up lists stored in the range info.
 */
#nullable enable

using System.Linq;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Technic
{
    public partial class FairIsleDoubling : IFairIsleDoubling
    {
        #region methods
        /// <summary>
        /// Set the racking for the Fairisle row.
        /// </summary>
        /// <param name="rowInKe">Knit element.</param>
        /// <param name="rowInPattern">Actual pattern row.</param>
        /// <param name="rowBeforeInPattern">Pattern row before.</param>
        /// <param name="isFollowRows">Is true if follow rows can be set.</param>
        /// <param name="correctionValue">Value for correction of distributing needles.</param>
        /// <param name="infoOfRange">Information about the Fair Isle</param>
        /// <param name="currentIndex">Index of the rwo.</param>
        /// <returns>Is true if the needles are distributed.</returns>
        private bool SetRackingForRow(IRowData rowInKe, IRowData rowInPattern, IRowData? rowBeforeInPattern, bool isFollowRows, sbyte? correctionValue, RangeInfoOfPattern infoOfRange, int currentIndex)
        {
            var isNeedleDistribution = false;
            var isWidening = infoOfRange.isWidening;

            // With isTct set, the additional front and rear racking of the Ke row is written onto
            // the pattern row unchanged before the rear racking is handled. Otherwise the pattern
            // row keeps its own additional racking.
            if (isTct)
            {
                var adaptedFront = rowInKe.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                var adaptedRear = rowInKe.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                rowInPattern.Set(ControlDataKind.RackingAdditionalFrontValue, adaptedFront);
                rowInPattern.Set(ControlDataKind.RackingAdditionalRearValue, adaptedRear);
            }

            // Ke values are only read. The pattern values are taken as writeable instances,
            // changed, and only reach the pattern row through the later Set calls.
            var rackRearKe = rowInKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
            var rackTypeKe = rowInKe.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType);
            var rackRearRw = rowInPattern.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
            var rackTypeRw = rowInPattern.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType).GetWriteable();
            // This is false when there is no previous pattern row or when its VjaV flag is unset.
            var rowBeforeIsVjaV = rowBeforeInPattern?.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).IsVjaV ?? false;

            // Relative Ke racking becomes absolute: the previous pattern row's rear value plus the
            // Ke value plus the correction. For example, previous -2, Ke 3 and correction 1 give
            // an absolute 2. Without a previous row the base is 0.
            if (rackRearKe.RackingRelationInstruction != null && rackRearKe.RackingRelationInstruction == RackingRelation.Relative /* Rel_1_Before_1st: other version, relative to the row before */)
            {
                var backwardRackValue = rowBeforeInPattern?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);

                rackRearRw.SetRackingRelationInstruction(RackingRelation.Absolute);

                var offset = correctionValue ?? 0;
                var actRackingValue = offset + GetRackingValue(rowInKe);
                // The sum is cast to sbyte, so in an unchecked context a result outside -128..127
                // wraps instead of failing.
                rackRearRw.SetValue((sbyte)((backwardRackValue?.Value ?? 0) + actRackingValue));
                rowInPattern.Set(ControlDataKind.RackingRearValue, rackRearRw);

                // The racking type is taken only when the Ke row defines one. Otherwise the
                // pattern row's existing type is written back as it is.
                if (rackTypeKe.RackingType != null)
                {
                    rackTypeRw.SetRackingType((RackingTypeKind)rackTypeKe.RackingType);
                }

                rowInPattern.Set(ControlDataKind.RackingRearType, rackTypeRw);

                // A VjaV previous row marks this row as VjaV too, so the marking runs on through
                // consecutive rows handled here.
                if (rowBeforeIsVjaV)
                {
                    var vapRw = rowInPattern.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).GetWriteable();
                    vapRw.SetIsVjaV(true);
                    rowInPattern.Set(ControlDataKind.KnittingInRacking, vapRw);
                }
            }
            else if (rackRearKe.RackingRelationInstruction != null && rackRearKe.RackingRelationInstruction == RackingRelation.Absolute)
            {
                if (rackRearKe.RackingMaxInstruction != null && false /* other version: rackRearKe.RackingMaxInstruction == RackingMax.Max_Widen_1_Needle */)
                {
                    rackRearRw.SetRackingRelationInstruction(RackingRelation.Absolute);
                    rackRearRw.SetValue((sbyte)-maxRacking);
                    isNeedleDistribution = true;

                    if (isFollowRows && isWidening)
                    {
                        var backwardRackValue = rowBeforeInPattern?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        var nextRightPosition = (sbyte)(maxRacking + (backwardRackValue?.Value ?? 0));
                        var freeSpace = actInfoOfRange!.startPos + actInfoOfRange.spanCount + nextRightPosition;
                        var deltaRightPosition = GetInsertState().NrOfNeedles - (freeSpace + (-rackRearRw.Value ?? 0));
                        if (deltaRightPosition < 0
                            && rackRearRw.Value != null)
                        {
                            rackRearRw.SetValue((sbyte)((rackRearRw.Value ?? 0) - deltaRightPosition));
                        }
                    }

                    // Without widening, the racking is moved by the number of needles that would
                    // land on OutsideForm needles (B_SP of another version).
                    if ((isFollowRows && !isWidening 
                        && IsPositionOutsideForm(infoOfRange, currentIndex, rowInPattern, rackRearRw.Value, out var moveOutside)
                        && rackRearRw.Value != null))
                    {
                        rackRearRw.SetValue((sbyte)((rackRearRw.Value ?? 0) + moveOutside));
                    }

                    rowInPattern.Set(ControlDataKind.RackingRearValue, rackRearRw);

                    if (rackTypeKe.RackingType != null)
                    {
                        rackTypeRw.SetRackingType((RackingTypeKind)rackTypeKe.RackingType);
                    }

                    rowInPattern.Set(ControlDataKind.RackingRearType, rackTypeRw);
                }
                else if (false /* other version: rackRearKe.RackingMaxInstruction == RackingMax.Max_Nar_1_Needle */)
                {
                    rackRearRw.SetRackingRelationInstruction(RackingRelation.Absolute);
                    rackRearRw.SetValue(maxRacking);
                    isNeedleDistribution = true;

                    if (isFollowRows && isWidening)
                    {
                        var backwardRackValue = rowBeforeInPattern?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        var nextLeftPosition = -(sbyte)(maxRacking - (backwardRackValue?.Value ?? 0));
                        var freeSpace = actInfoOfRange!.startPos + nextLeftPosition - (rackRearRw.Value ?? 0);
                        if (freeSpace < 0 && rackRearRw.Value != null)
                        {
                            rackRearRw.SetValue((sbyte)((rackRearRw.Value ?? 0) + freeSpace));
                        }
                    }

                    if ((isFollowRows && !isWidening
                        && IsPositionOutsideForm(infoOfRange, currentIndex, rowInPattern, rackRearRw.Value, out var moveOutside)
                        && rackRearRw.Value != null))
                    {
                        rackRearRw.SetValue((sbyte)((rackRearRw.Value ?? 0) - moveOutside));
                    }

                    rowInPattern.Set(ControlDataKind.RackingRearValue, rackRearRw);

                    if (rackTypeKe.RackingType != null)
                    {
                        rackTypeRw.SetRackingType((RackingTypeKind)rackTypeKe.RackingType);
                    }

                    rowInPattern.Set(ControlDataKind.RackingRearType, rackTypeRw);
                }
                else
                {
                    // Absolute Ke racking is normally taken as it is. After a VjaV row it is added
                    // to the previous row's rear value instead: previous 2 and Ke -1 give 1. If
                    // either value is null, the lifted sum is null and 0 is written.
                    rackRearRw.SetRackingRelationInstruction(RackingRelation.Absolute);
                    if (rowBeforeIsVjaV)
                    {
                        // The null-forgiving operator holds here because rowBeforeIsVjaV can only
                        // be true when rowBeforeInPattern is not null.
                        var backwardRackValue = rowBeforeInPattern!.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        rackRearRw.SetValue((sbyte)((backwardRackValue.Value + rackRearKe.Value) ?? 0));
                    }
                    else
                    {
                        rackRearRw.SetValue(rackRearKe.Value ?? 0);
                    }

                    rowInPattern.Set(ControlDataKind.RackingRearValue, rackRearRw);

                    if (rackTypeKe.RackingType != null)
                    {
                        rackTypeRw.SetRackingType((RackingTypeKind)rackTypeKe.RackingType);
                    }

                    rowInPattern.Set(ControlDataKind.RackingRearType, rackTypeRw);
                }

                // This is the same VjaV carry-over as in the relative case, applied to every
                // absolute row.
                if (rowBeforeIsVjaV)
                {
                    var vapRw = rowInPattern.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).GetWriteable();
                    vapRw.SetIsVjaV(true);
                    rowInPattern.Set(ControlDataKind.KnittingInRacking, vapRw);
                }
            }

            // The caller learns from this whether the needles were distributed for this row.
            return isNeedleDistribution;
        }

        /// <summary>
        /// Shift the needle data of the inserted rows, unless double jersey.
        /// </summary>
        private void ShiftNeedleData(RangeInfoOfPattern infoOfRange)
        {
            // Double jersey ranges and ranges without inserted rows are left untouched.
            if (isDoubleJersey || !infoOfRange.insertedRowInfos.Any())
            {
                return;
            }

            // Only the first two inserted rows set the base shift. A missing row counts as having
            // racking 0 in GetRackingShift.
            var firstInsertRow = 0 < infoOfRange.insertedRowInfos.Count ? infoOfRange.insertedRowInfos.ElementAt(0).rowInPattern : null;
            var secondInsertRow = 1 < infoOfRange.insertedRowInfos.Count ? infoOfRange.insertedRowInfos.ElementAt(1).rowInPattern : null;

            var rackingShift = GetRackingShift(firstInsertRow, secondInsertRow);
            // Widening reverses the direction of every shift computed below.
            var factor = (sbyte)(infoOfRange.isWidening ? -1 : 1);
            // Shifting starts at the countDistributeRows of the last inserted row info, so the
            // rows before that index keep their needle data. If that count is at least the number
            // of inserted rows, nothing is shifted.
            var startRackingShiftIndex = infoOfRange.insertedRowInfos.LastOrDefault()?.countDistributeRows ?? 0;

            IRowData? followRow = null;
            sbyte followRowRackDelta = 0;

            // The follow-up lists are consumed from the front and shortened in the range info
            // itself. A second call on the same range therefore sees fewer reference rows and
            // rackings.
            if (infoOfRange.refRowFollowUp.Count > 0)
            {
                followRow = infoOfRange.refRowFollowUp.First();
                infoOfRange.refRowFollowUp.RemoveAt(0);
            }

            for (int i = startRackingShiftIndex; i < infoOfRange.insertedRowInfos.Count; i++)
            {
                var insertedRowInfo = infoOfRange.insertedRowInfos.ElementAt(i);
                if (insertedRowInfo.isIgnoreForShift)
                {
                    continue;
                }

                var shift = rackingShift;
                // Once an inserted row lies past the current reference row, the next follow-up
                // racking is added to a running delta that stays for all later rows, and the next
                // reference row becomes current. Only one reference row advances per inserted row.
                // For example, with base 1, follow-up rackings [2] and reference row index 10,
                // rows up to 10 shift by 1 and later rows shift by 3.
                if (followRow != null && insertedRowInfo.rowInPattern.RowIndex > followRow.RowIndex)
                {
                    if (infoOfRange.rackingOfFollowUpRows.Count > 0)
                    {
                        followRowRackDelta += infoOfRange.rackingOfFollowUpRows.First();
                        infoOfRange.rackingOfFollowUpRows.RemoveAt(0);   
                    }

                    if (infoOfRange.refRowFollowUp.Count > 0)
                    {
                        followRow = infoOfRange.refRowFollowUp.First();
                        infoOfRange.refRowFollowUp.RemoveAt(0);
                    }
                    else 
                    {
                        followRow = null;
                    }
                }
                shift += followRowRackDelta;

                // The sign comes from the side, not from the racking: left ranges shift by a
                // positive amount and right ranges by a negative one. The factor then flips this
                // for widening. For a right range with shift 3, the result is -3 without widening
                // and +3 with widening.
                if (infoOfRange.isLeft)
                {
                    if (shift < 0)
                    {
                        shift *= -1;
                    }
                }
                else
                {
                    if (shift > 0)
                    {
                        shift *= -1;
                    }
                }

                if (shift != 0)
                {
                    // Rows marked isIgnoreForShift and rows whose total shift is 0 are skipped
                    // before this call.
                    ShiftNeedleData(infoOfRange.startPos, infoOfRange.spanCount, insertedRowInfo.rowInPattern, (sbyte)(shift * factor));
                }
            }
        }

        /// <summary>
        /// Get the value for the data shift from the rwo data.
        /// </summary>
        /// <param name="firstRowData">First row in Fair Isle.</param>
        /// <param name="secondRowData">Second row in Fair Isle.</param>
        /// <returns>The value for the data shift.</returns>
        private sbyte GetRackingShift(IRowData? firstRowData, IRowData? secondRowData)
        {
            // A missing row or a null rear value counts as 0.
            var rackingRearValueFirst = firstRowData?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;
            var rackingRearValueSecond = secondRowData?.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).Value ?? 0;

            var ch = firstRowData?.GetOrDefault<IControlDataKnittingInRacking>(ControlDataKind.KnittingInRacking).IsVjaV;

            // The result is the second row's rear racking minus the first row's. For example,
            // first 2 and second 5 give 3. When the first row has racking 0, the result is the
            // second row's own value.
            if (!(ch ?? false) || rackingRearValueFirst != 0)
            {
                rackingRearValueSecond = (sbyte)(rackingRearValueSecond - rackingRearValueFirst);
            }

            return rackingRearValueSecond;
        }

        private void ShiftNeedleData(int startPos, int spanCount, IRowData row, sbyte value)
        {
            // A zero shift returns before anything is fetched or written back.
            if (value == 0)
            {
                return;
            }

            var frontRw = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
            var rearRw = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var keyRw = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
            var offsetXRw = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
            var offsetYRw = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();

            // A positive shift walks from the high needle down and a negative shift from the low
            // needle up. This way each target slot is emptied before an unmoved needle could be
            // overwritten. With value 1 and needles 5 and 6 keyed, 6 moves to 7 first, then 5
            // moves into the cleared slot 6.
            if (value > 0)
            {
                // The range is inclusive at both ends, so spanCount + 1 needles are visited.
                for (var i = startPos + spanCount; i >= startPos; i--)
                {
                    // A needle whose target falls outside 0..NrOfNeedles-1 stays where it is
                    // rather than being dropped.
                    if ((i + value) < 0 || (i + value) >= GetInsertState().NrOfNeedles)
                    {
                        continue;
                    }

                    // Needles with key 0 are not moved. A keyed needle moving onto such a slot
                    // overwrites whatever actions it held.
                    if (keyRw[i].Key == 0)
                    {
                        continue;
                    }

                    // Front action, rear action, key and both offsets move together. The source
                    // slot is reset to Not, Empty and 0.
                    frontRw[i + value] = frontRw[i];
                    rearRw[i + value] = rearRw[i];

                    frontRw[i] = NeedleActionId.Not;
                    rearRw[i] = NeedleActionId.Not;

                    keyRw[i + value] = keyRw[i];
                    keyRw[i] = KeKey16.Empty;
                    offsetXRw[i + value] = offsetXRw[i];
                    offsetXRw[i] = 0;
                    offsetYRw[i + value] = offsetYRw[i];
                    offsetYRw[i] = 0;
                }
            }
            else
            {
                for (var i = startPos; i <= startPos + spanCount; i++)
                {
                    if ((i + value) < 0 || (i + value) >= GetInsertState().NrOfNeedles)
                    {
                        continue;
                    }

                    if (keyRw[i].Key == 0)
                    {
                        continue;
                    }

                    frontRw[i + value] = frontRw[i];
                    rearRw[i + value] = rearRw[i];

                    rearRw[i] = NeedleActionId.Not;
                    frontRw[i] = NeedleActionId.Not;

                    keyRw[i + value] = keyRw[i];
                    keyRw[i] = KeKey16.Empty;
                    offsetXRw[i + value] = offsetXRw[i];
                    offsetXRw[i] = 0;
                    offsetYRw[i + value] = offsetYRw[i];
                    offsetYRw[i] = 0;
                }
            }

            // All five arrays are written back, even if no needle in the span was moved.
            row.Set(NeedleDataKind.NeedleActionFront, frontRw);
            row.Set(NeedleDataKind.NeedleActionRear, rearRw);
            row.Set(NeedleDataKind.KeKey, keyRw);
            row.Set(NeedleDataKind.KeOffsetX, offsetXRw);
            row.Set(NeedleDataKind.KeOffsetY, offsetYRw);
        }

        /// <summary>
        /// Get the racking value from row of Ke file.
        /// </summary>
        /// <param name="rowInKe">The row from Ke file..</param>
        /// <returns>The racking value.</returns>
        private sbyte GetRackingValue(IRowData rowInKe)
        {
            // A missing rear racking value is read as 0.
            var rackingRearValueRo = rowInKe.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);

            return rackingRearValueRo.Value ?? 0;
        }

        /// <summary>
        /// Reports whether the racked position of the row at currentIndex falls on OutsideForm needles
        /// (B_SP of another version), and how many needles outward that run goes.
        /// </summary>
        private bool IsPositionOutsideForm(RangeInfoOfPattern infoOfRange, int currentIndex, IRowData rowInPattern, sbyte? racking, out int numberNeedlesOutside)
        {
            // The out value stays 0 whenever false is returned.
            numberNeedlesOutside = 0;
            if (infoOfRange?.insertedRowInfos == null    // unknown range info, cannot check
                || currentIndex < 0                      // empty range, cannot check
                || currentIndex >= infoOfRange.insertedRowInfos.Count) // imbalanced racking must not be checked
            {
                return false;
            }
            // sum up the relevant ke rackings
            sbyte relevantKeRacking = (sbyte)infoOfRange.insertedRowInfos
                .Where((i, n) => n < currentIndex)
                .Sum(i => i.rackValueKe);

            // check for left or right widening
            var keyRoom = infoOfRange.insertedRowInfos[currentIndex].position;
            // The current row's position is moved by the size of that summed racking, outward for
            // the side: to the right for left ranges and to the left for right ranges. Position 20
            // with summed -3 gives 23 on the left and 17 on the right.
            if (infoOfRange.isLeft)
            {
                keyRoom += System.Math.Abs(relevantKeRacking);
            }
            else
            {
                keyRoom -= System.Math.Abs(relevantKeRacking);
            }
            
            // The front and rear needle actions are read as arrays indexed by needle number.
            rowInPattern.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var frontNeedleActions);
            rowInPattern.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var rearNeedleActions);

            // distrRoom works out to keyRoom minus the racking, with null racking taken as 0.
            // keyRoom 23 with racking -2 gives 25, and with racking 4 gives 19.
            var racking_ = racking ?? (sbyte)default;
            var distrRoom = keyRoom;
            if (racking_ <=0)
            {
                distrRoom += System.Math.Abs(racking_);
            }
            else
            {
                distrRoom -= racking_;
            }
            
            // The check starts when either the front needle at keyRoom or the rear needle at
            // distrRoom is OutsideForm.
            if (infoOfRange.isLeft)
            {
                // check for outside racking
                if (frontNeedleActions[keyRoom] == NeedleActionId.OutsideForm ||
                    rearNeedleActions[distrRoom] == NeedleActionId.OutsideForm)
                {
                    // Both indices step down together, so the count is the length of the run in
                    // which either needle is still OutsideForm.
                    int keyRoom_ = keyRoom, distrRoom_ = distrRoom;
                    int moveOutsideAbs = 0;
                    // Walks outward while the front or rear needle is OutsideForm, stopping at needle 0.
                    // The count is the number of needles the racking must move.
                    while (0 <= keyRoom_
                        && 0 <= distrRoom_
                        && (frontNeedleActions[keyRoom_] == NeedleActionId.OutsideForm || rearNeedleActions[distrRoom_] == NeedleActionId.OutsideForm))
                    {
                        --keyRoom_;
                        --distrRoom_;
                        ++moveOutsideAbs;
                    }
                    numberNeedlesOutside = moveOutsideAbs;
                    return true;
                }
            }
            else
            {
                // check for outside racking
                if (frontNeedleActions[keyRoom] == NeedleActionId.OutsideForm ||
                    rearNeedleActions[distrRoom] == NeedleActionId.OutsideForm)
                {
                    // On the right side both indices step upward until either array ends or
                    // neither needle is OutsideForm. If front needles 30 and 31 are OutsideForm,
                    // 32 is not, and the rear needles stay inside the form, the result is 2.
                    int keyRoom_ = keyRoom, distrRoom_ = distrRoom;
                    int moveOutsideAbs = 0;
                    while (keyRoom_ < frontNeedleActions.Length
                        && distrRoom_ < rearNeedleActions.Length
                        && (frontNeedleActions[keyRoom_] == NeedleActionId.OutsideForm || rearNeedleActions[distrRoom_] == NeedleActionId.OutsideForm))
                    {
                        ++keyRoom_;
                        ++distrRoom_;
                        ++moveOutsideAbs;
                    }
                    numberNeedlesOutside = moveOutsideAbs;
                    return true;
                }
            }

            // False means neither starting needle was OutsideForm, so no move is needed.
            return false;
        }

        #endregion
    }
}
