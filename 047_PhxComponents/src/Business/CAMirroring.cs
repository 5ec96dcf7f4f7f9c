/*
 * Rewrites a color arrangement in place in one of two ways: it either exchanges the front and rear
 * needle beds row by row, or it reflects the needle columns from left to right. Both operations
 * walk every row of the arrangement's state data. For each value they fetch a writeable form, fill
 * it and store it back on the row with Set. The reflection first initialises a segment map and
 * builds one needle index table from the segments and a pairwise swap table, then applies that
 * same table to every needle data kind of every row. Rows whose needle 0 carries one of three
 * vertical-border sequence symbols get special handling in both operations.
 */
namespace Phx.Components.Business
{
    #region using directives

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.KnittingElements;
    using Phx.Components.Data.PatternData.State;

    #endregion

    /// <summary>
    /// Holds no instance state, so each call works only on the arrangement passed in; the static
    /// table below is only read.
    /// </summary>
    internal class CAMirroring : ICAMirroring
    {
        #region Static Fields and Constants

        /// <summary>
        /// Maps each direction-bearing symbol to its left-right counterpart: 14 entries forming 7
        /// pairs, where each entry's target maps back to its key, so mirroring twice restores the
        /// original symbol. Only MirrorOverVerticalAxis reads it, and only on border rows; symbols
        /// not listed stay as they are.
        /// </summary>
        private static readonly Dictionary<SymbolId, SymbolId>
            MirrorSymbolDictionary = new Dictionary<SymbolId, SymbolId>
            {
                { SymbolId.LeverNeedleRightKnitMoveLeftHoldButtonNeedleRight, SymbolId.LeverNeedleRightKnitMoveLeftHoldButtonNeedleLeft },
                { SymbolId.LeverNeedleRightKnitMoveLeftHoldButtonNeedleLeft, SymbolId.LeverNeedleRightKnitMoveLeftHoldButtonNeedleRight },
                { SymbolId.LeverNeedleRightKnitMoveRightHoldButtonNeedleRighHoldButtonNeedleRight, SymbolId.LeverNeedleRightKnitMoveRightHoldButtonNeedleRighHoldButtonNeedleLeft },
                { SymbolId.LeverNeedleRightKnitMoveRightHoldButtonNeedleRighHoldButtonNeedleLeft, SymbolId.LeverNeedleRightKnitMoveRightHoldButtonNeedleRighHoldButtonNeedleRight },
                { SymbolId.LeverNeedleRightKnitMoveLeftHoldButtonEnded, SymbolId.LeverNeedleRightKnitMoveRightHoldButtonEnded },
                { SymbolId.LeverNeedleRightKnitMoveRightHoldButtonEnded, SymbolId.LeverNeedleRightKnitMoveLeftHoldButtonEnded },
                { SymbolId.LithonIntarsiaMoveLeftDirection, SymbolId.LithonIntarsiaMoveRightDirection },
                { SymbolId.LithonIntarsiaMoveRightDirection, SymbolId.LithonIntarsiaMoveLeftDirection },
                { SymbolId.LeverNeedleUprightKnitMoveLeftHoldButtonNeedleRight, SymbolId.LeverNeedleUprightKnitMoveLeftHoldButtonNeedleLeft },
                { SymbolId.LeverNeedleUprightKnitMoveLeftHoldButtonNeedleLeft, SymbolId.LeverNeedleUprightKnitMoveLeftHoldButtonNeedleRight },
                { SymbolId.NeedleRightKnitMoveLeftDirection, SymbolId.NeedleLeftKnitMoveRightDirection },
                { SymbolId.NeedleLeftKnitMoveRightDirection, SymbolId.NeedleRightKnitMoveLeftDirection },
                { SymbolId.NeedleRightKnitMoveRightDirection, SymbolId.NeedleLeftKnitMoveLeftDirection },
                { SymbolId.NeedleLeftKnitMoveLeftDirection, SymbolId.NeedleRightKnitMoveRightDirection }
            };

        #endregion

        #region Public Methods and Operators
        /// <summary>
        /// Exchanges the beds row by row. Per needle it swaps actions and color indices, and when
        /// they are set it also swaps both kinds of per-needle stitch length. The paired front/rear
        /// control values (additional racking, stitch length, second stitch length, hold down,
        /// reclaiming) trade places, and the rear racking value is negated. Rows classified as
        /// vertical-border rows are left entirely untouched.
        /// </summary>
        public void MirrorNeedleBedSide(IColorArrangementData colorArrangementData)
        {
            for (var rowIndex = 0; rowIndex < colorArrangementData.StateData.NrOfRows; rowIndex++)
            {
                var currentRow = colorArrangementData.StateData.GetRowByIndex(rowIndex);
                // The row is classified by the symbol at needle 0 only; the three border-sequence
                // symbols mark rows that keep their bed assignment, so the loop moves on without
                // changing anything in them.
                var ca_Symbol = currentRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[0];
                if (ca_Symbol == SymbolId.StandardSequenceBottomAsVerticalIndividualBorderWithDirection ||
                    ca_Symbol == SymbolId.StandardSequenceBottomAsVerticalIndividualBorder90Degrees ||
                    ca_Symbol == SymbolId.StandardSequenceBottomAsVerticalIndividualBorderRepeated)
                {
                    continue;
                }

                // Both beds' current values are read into arrays before any writing, so each bed's
                // new values come from the other bed's values as they were before this row was
                // changed.
                var currentActionFront = currentRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionFront).CopyToArray();
                var currentActionRear = currentRow.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.NeedleActionRear).CopyToArray();

                var actionNeedleDataKindFrontRw = currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();
                var actionNeedleDataKindRearRw = currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

                // The arrays from OpenDirectData are written per needle below; each writeable is
                // closed with CloseDirectData(true) before it is handed to Set on the row.
                var actionNeedleDataKindFront = actionNeedleDataKindFrontRw.OpenDirectData();
                var actionNeedleDataKindRear = actionNeedleDataKindRearRw.OpenDirectData();


                var currentColorIndexFront = currentRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexFront).CopyToArray();
                var currentColorIndexRear = currentRow.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear).CopyToArray();

                var colorIndexNeedleDataKindFrontRw = currentRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                var colorIndexNeedleDataKindRearRw = currentRow.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();

                var colorIndexNeedleDataKindFront = colorIndexNeedleDataKindFrontRw.OpenDirectData();
                var colorIndexNeedleDataKindRear = colorIndexNeedleDataKindRearRw.OpenDirectData();


                // Each needle takes the rear value into the front array and the front value into
                // the rear array; for example, front action A and rear action B at needle 7 become
                // front B and rear A.
                for (var i = 0; i < colorArrangementData.StateData.NrOfNeedles; i++)
                {
                    // The action from the rear bed goes to the front bed (another version exchanged
                    // its TakeFabricFirst and TakeFabricSecond). All other actions move over unchanged.
                    switch (currentActionRear[i])
                    {
                        // other version: case NeedleActionId.TakeFabricFirst:
                        //     actionNeedleDataKindFront[i] = NeedleActionId.TakeFabricSecond;
                        //     break;
                        // other version: case NeedleActionId.TakeFabricSecond:
                        //     actionNeedleDataKindFront[i] = NeedleActionId.TakeFabricFirst;
                        //     break;
                        default:
                            actionNeedleDataKindFront[i] = currentActionRear[i];
                            break;
                    }

                    switch (currentActionFront[i])
                    {
                        // other version: case NeedleActionId.TakeFabricFirst:
                        //     actionNeedleDataKindRear[i] = NeedleActionId.TakeFabricSecond;
                        //     break;
                        // other version: case NeedleActionId.TakeFabricSecond:
                        //     actionNeedleDataKindRear[i] = NeedleActionId.TakeFabricFirst;
                        //     break;
                        default:
                            actionNeedleDataKindRear[i] = currentActionFront[i];
                            break;
                    }
                    // Color indices swap the same way as actions, so each color index stays paired
                    // with the action it stood beside.
                    colorIndexNeedleDataKindFront[i] = currentColorIndexRear[i];
                    colorIndexNeedleDataKindRear[i] = currentColorIndexFront[i];
                }
                actionNeedleDataKindFrontRw.CloseDirectData(true);
                actionNeedleDataKindRearRw.CloseDirectData(true);
                colorIndexNeedleDataKindFrontRw.CloseDirectData(true);
                colorIndexNeedleDataKindRearRw.CloseDirectData(true);

                currentRow.Set(NeedleDataKind.NeedleActionFront, actionNeedleDataKindFrontRw);
                currentRow.Set(NeedleDataKind.NeedleActionRear, actionNeedleDataKindRearRw);

                currentRow.Set(NeedleDataKind.ColorIndexFront, colorIndexNeedleDataKindFrontRw);
                currentRow.Set(NeedleDataKind.ColorIndexRear, colorIndexNeedleDataKindRearRw);

                // Stitch length indices are exchanged only when at least one bed holds non-default
                // data; when both are default the row keeps them. Whole arrays are copied with
                // CopyTo from index 0, rear into front and front into rear, from arrays read
                // before either side is opened.
                if (!currentRow.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront).IsDefault ||
                    !currentRow.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).IsDefault)
                {
                    Key16[] originallengthIndicesFront = currentRow.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront).CopyToArray();
                    Key16[] originallengthIndicesRear = currentRow.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).CopyToArray();

                    INeedleDataStitchLengthIndexFrontRw totalStitchNeedleDataKindFrontRw = currentRow
                        .GetOrDefault<INeedleDataStitchLengthIndexFront>(NeedleDataKind.StitchLengthIndexFront)
                        .GetWriteable();
                    INeedleDataStitchLengthIndexRearRw totalStitchNeedleDataKindRearRw = currentRow
                        .GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear)
                        .GetWriteable();


                    Key16[] totalStitchNeedleDataKindFront = totalStitchNeedleDataKindFrontRw.OpenDirectData();
                    Key16[] totalStitchNeedleDataKindRear = totalStitchNeedleDataKindRearRw.OpenDirectData();

                    originallengthIndicesRear.CopyTo(totalStitchNeedleDataKindFront, 0);
                    originallengthIndicesFront.CopyTo(totalStitchNeedleDataKindRear, 0);

                    totalStitchNeedleDataKindFrontRw.CloseDirectData(true);
                    totalStitchNeedleDataKindRearRw.CloseDirectData(true);

                    currentRow.Set(NeedleDataKind.StitchLengthIndexFront, totalStitchNeedleDataKindFrontRw);
                    currentRow.Set(NeedleDataKind.StitchLengthIndexRear, totalStitchNeedleDataKindRearRw);
                }
                // The second stitch length follows the same rule: both sides are swapped as whole
                // arrays only when one of them is not default.
                if (!currentRow.GetOrDefault<INeedleDataStitchLengthSecond>(NeedleDataKind.StitchLengthSecondFront).IsDefault ||
                    !currentRow.GetOrDefault<INeedleDataStitchLengthSecond>(NeedleDataKind.StitchLengthSecondRear).IsDefault)
                {
                    var originallengthIndicesFront = currentRow.GetOrDefault<INeedleDataStitchLengthSecond>(NeedleDataKind.StitchLengthSecondFront).CopyToArray();
                    var originallengthIndicesRear = currentRow.GetOrDefault<INeedleDataStitchLengthSecond>(NeedleDataKind.StitchLengthSecondRear).CopyToArray();

                    var totalStitchNeedleDataKindFrontRw = currentRow.GetOrDefault<INeedleDataStitchLengthSecondFront>(NeedleDataKind.StitchLengthSecondFront).GetWriteable();
                    var totalStitchNeedleDataKindRearRw = currentRow.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();

                    var totalStitchNeedleDataKindFront = totalStitchNeedleDataKindFrontRw.OpenDirectData();
                    var totalStitchNeedleDataKindRear = totalStitchNeedleDataKindRearRw.OpenDirectData();

                    originallengthIndicesRear.CopyTo(totalStitchNeedleDataKindFront, 0);
                    originallengthIndicesFront.CopyTo(totalStitchNeedleDataKindRear, 0);

                    totalStitchNeedleDataKindFrontRw.CloseDirectData(true);
                    totalStitchNeedleDataKindRearRw.CloseDirectData(true);

                    currentRow.Set(NeedleDataKind.StitchLengthSecondFront, totalStitchNeedleDataKindFrontRw);
                    currentRow.Set(NeedleDataKind.StitchLengthSecondRear, totalStitchNeedleDataKindRearRw);
                }

                // When the rear racking value is present and non-zero it is replaced by its
                // negation, for example 3 becomes -3; a value of 0 or a missing value is left as
                // it is and nothing is stored.
                var controlDataRackingRearValueRw = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                if (controlDataRackingRearValueRw.Value != null)
                {
                    if (((int?)controlDataRackingRearValueRw.Value ?? 0) != 0)
                    {
                        var currentValue = (int?)controlDataRackingRearValueRw.Value * -1;
                        controlDataRackingRearValueRw.SetValue((sbyte)currentValue.Value);
                        currentRow.Set(ControlDataKind.RackingRearValue, controlDataRackingRearValueRw);
                    }
                }
                // Another version's racking-max sides Front and Rear followed the beds here.
                if (controlDataRackingRearValueRw.RackingMaxInstruction != null)
                {
                    // other version (RackingMax Front/Rear):
                    // if (controlDataRackingRearValueRw.RackingMaxInstruction == RackingMax.Front)
                    // {
                    //     controlDataRackingRearValueRw.SetRackingMaxInstruction(RackingMax.Rear);
                    //     currentRow.Set(ControlDataKind.RackingRearValue, controlDataRackingRearValueRw);
                    // }
                    // else if (controlDataRackingRearValueRw.RackingMaxInstruction == RackingMax.Rear)
                    // {
                    //     controlDataRackingRearValueRw.SetRackingMaxInstruction(RackingMax.Front);
                    //     currentRow.Set(ControlDataKind.RackingRearValue, controlDataRackingRearValueRw);
                    // }
                }

                // The additional racking values of the two beds trade places.
                var controlDataRackingFrontValueRw = currentRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                var controlDataRackingRearValue2Rw = currentRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();

                // Nothing is written when both sides are missing.
                if (controlDataRackingFrontValueRw.Value != null || controlDataRackingRearValue2Rw.Value != null)
                {
                    // A missing value reads as 127, and 127 counts as nothing to move, so the
                    // receiving side is cleared with Set(null) instead of being written. Example:
                    // front 2 with rear missing gives front cleared and rear 2; front 2 with rear
                    // -1 gives front -1 and rear 2.
                    var controlDataRackingFrontValue = controlDataRackingFrontValueRw.Value.GetValueOrDefault((sbyte)127);
                    var controlDataRackingRearValue2 = controlDataRackingRearValue2Rw.Value.GetValueOrDefault((sbyte)127);

                    if (controlDataRackingRearValue2 != 127)
                    {
                        controlDataRackingFrontValueRw.SetValue(controlDataRackingRearValue2);
                        currentRow.Set(ControlDataKind.RackingAdditionalFrontValue, controlDataRackingFrontValueRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.RackingAdditionalFrontValue, null);
                    }
                    if (controlDataRackingFrontValue != 127)
                    {
                        controlDataRackingRearValue2Rw.SetValue(controlDataRackingFrontValue);
                        currentRow.Set(ControlDataKind.RackingAdditionalRearValue, controlDataRackingRearValue2Rw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.RackingAdditionalRearValue, null);
                    }
                }

                // The instruction is stored again (another version exchanged its On and
                // FromRightToLeft for a bed swap).
                var controlDataTransferSurroundingRw = currentRow.GetOrDefault<IControlDataTransferSurrounding>(ControlDataKind.TransferSurrounding).GetWriteable();
                if (controlDataTransferSurroundingRw.Value != null)
                {
                    // other version (TransferSurrounding On/FromRightToLeft):
                    // if (controlDataTransferSurroundingRw.TransferSurroundingInstruction == TransferSurrounding.On)
                    // {
                    //     controlDataTransferSurroundingRw.SetTransferSurroundingInstruction(TransferSurrounding.FromRightToLeft);
                    // }
                    // else if (controlDataTransferSurroundingRw.TransferSurroundingInstruction == TransferSurrounding.FromRightToLeft)
                    // {
                    //     controlDataTransferSurroundingRw.SetTransferSurroundingInstruction(TransferSurrounding.On);
                    // }

                    currentRow.Set(ControlDataKind.TransferSurrounding, controlDataTransferSurroundingRw);
                }

                var controlDataStithLengthFrontRw = currentRow.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                var controlDataStithLengthRearRw = currentRow.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();

                if (controlDataStithLengthFrontRw.Key != null || controlDataStithLengthRearRw.Key != null)
                {
                    // Keys use 0 for a missing key, and only keys greater than 0 are carried over;
                    // a side whose counterpart has no positive key is cleared. Example: front key
                    // 5 with no rear key gives front cleared and rear 5.
                    var controlDataStithLengthFront = controlDataStithLengthFrontRw.Key?.Key ?? 0;
                    var controlDataStithLengthRear = controlDataStithLengthRearRw.Key?.Key ?? 0;

                    if (controlDataStithLengthRear > 0)
                    {
                        controlDataStithLengthFrontRw.SetKey(new Key16(controlDataStithLengthRear));
                        currentRow.Set(ControlDataKind.StitchLengthFront, controlDataStithLengthFrontRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.StitchLengthFront, null);
                    }
                    if (controlDataStithLengthFront > 0)
                    {
                        controlDataStithLengthRearRw.SetKey(new Key16(controlDataStithLengthFront));
                        currentRow.Set(ControlDataKind.StitchLengthRear, controlDataStithLengthRearRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.StitchLengthRear, null);
                    }
                }


                // Second stitch length keys follow the same rule: each positive key moves to the
                // other bed, and a bed whose counterpart key is missing or not positive is
                // cleared.
                var controlDataStithLengthSecondFrontRw = currentRow.GetOrDefault<IControlDataStitchLengthSecondFront>(ControlDataKind.StitchLengthSecondFront).GetWriteable();
                var controlDataStithLengthSecondRearRw = currentRow.GetOrDefault<IControlDataStitchLengthSecondRear>(ControlDataKind.StitchLengthSecondRear).GetWriteable();

                if (controlDataStithLengthSecondFrontRw.Key != null || controlDataStithLengthSecondRearRw.Key != null)
                {
                    var controlDataStithLengthSecondFront = controlDataStithLengthSecondFrontRw.Key?.Key ?? 0;
                    var controlDataStithLengthSecondRear = controlDataStithLengthSecondRearRw.Key?.Key ?? 0;

                    if (controlDataStithLengthSecondRear > 0)
                    {
                        controlDataStithLengthSecondFrontRw.SetKey(new Key16(controlDataStithLengthSecondRear));
                        currentRow.Set(ControlDataKind.StitchLengthSecondFront, controlDataStithLengthSecondFrontRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.StitchLengthSecondFront, null);
                    }
                    if (controlDataStithLengthSecondFront > 0)
                    {
                        controlDataStithLengthSecondRearRw.SetKey(new Key16(controlDataStithLengthSecondFront));

                        currentRow.Set(ControlDataKind.StitchLengthSecondRear, controlDataStithLengthSecondRearRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.StitchLengthSecondRear, null);
                    }
                }

                // Hold-down values are exchanged with the same 127 rule as the additional racking
                // values: 127, which also stands in for a missing value, clears the receiving
                // side.
                var controlDataHoldDownFrontRw = currentRow.GetOrDefault<IControlDataHoldDownFront>(ControlDataKind.HoldDownFront).GetWriteable();
                var controlDataHoldDownRearRw = currentRow.GetOrDefault<IControlDataHoldDownRear>(ControlDataKind.HoldDownRear).GetWriteable();
                if (controlDataHoldDownFrontRw.Value != null || controlDataHoldDownRearRw.Value != null)
                {
                    var controlDataHoldDownFront = controlDataHoldDownFrontRw.Value.GetValueOrDefault((sbyte)127);
                    var controlDataHoldDownRear = controlDataHoldDownRearRw.Value.GetValueOrDefault((sbyte)127);

                    if (controlDataHoldDownRear != 127)
                    {
                        controlDataHoldDownFrontRw.SetValue(controlDataHoldDownRear);
                        currentRow.Set(ControlDataKind.HoldDownFront, controlDataHoldDownFrontRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.HoldDownFront, null);
                    }
                    if (controlDataHoldDownFront != 127)
                    {
                        controlDataHoldDownRearRw.SetValue(controlDataHoldDownFront);
                        currentRow.Set(ControlDataKind.HoldDownRear, controlDataHoldDownRearRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.HoldDownRear, null);
                    }
                }

                // Reclaiming keys are exchanged with the same rule as the stitch length keys,
                // carrying over only keys greater than 0.
                var controlDataReclaimingFrontRw = currentRow.GetOrDefault<IControlDataReclaimingFront>(ControlDataKind.ReclaimingFront).GetWriteable();
                var controlDataReclaimingRearRw = currentRow.GetOrDefault<IControlDataReclaimingRear>(ControlDataKind.ReclaimingRear).GetWriteable();

                if (controlDataReclaimingFrontRw.Key != null || controlDataReclaimingRearRw.Key != null)
                {
                    var controlDataReclaimingFront = controlDataReclaimingFrontRw.Key?.Key ?? 0;
                    var controlDataReclaimingRear = controlDataReclaimingRearRw.Key?.Key ?? 0;

                    if (controlDataReclaimingRear > 0)
                    {
                        controlDataReclaimingFrontRw.SetKey(new Key16(controlDataReclaimingRear));
                        currentRow.Set(ControlDataKind.ReclaimingFront, controlDataReclaimingFrontRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.ReclaimingFront, null);
                    }
                    if (controlDataReclaimingFront > 0)
                    {
                        controlDataReclaimingRearRw.SetKey(new Key16(controlDataReclaimingFront));
                        currentRow.Set(ControlDataKind.ReclaimingRear, controlDataReclaimingRearRw);
                    }
                    else
                    {
                        currentRow.Set(ControlDataKind.ReclaimingRear, null);
                    }
                }
            }
        }

        /// <summary>
        /// Reflects the arrangement from left to right. A segment map is built from the data, and
        /// if any segment is invalid the method returns before anything is written. Otherwise one
        /// index table, interleaveArray, is built once and reused, so every row and every needle
        /// data kind is rearranged in the same way. Border rows also get their direction symbols
        /// mirrored, racking values change sign, and the carriage direction is reversed.
        /// </summary>
        public void MirrorOverVerticalAxis(IColorArrangementData colorArrangementData)
        {
            // The segment map comes from the dependency injection factory and is initialised with
            // this arrangement before its Segments or reference column information is read.
            var patSegMap = DependencyInjectionFactory.GetInstance<ICASegments>();

            patSegMap.Init(colorArrangementData);
            if (patSegMap.Segments.Any(seg => seg.CaSegmentKind == CaSegmentKind.InvalidSegment))
            {
                return;
            }

            var patternSegments = patSegMap.Segments;
            var referenceColumns = patSegMap.GetCompleteReferenceColumnInfos();

            // interleaveArray[i] holds the original needle index whose value ends up at needle i
            // after the reflection.
            var interleaveArray = new int[colorArrangementData.StateData.NrOfNeedles];
            // The swap table is the identity except inside qualifying 1x1 sections, where
            // neighbouring needles are exchanged. Because those segments are read in reverse, a
            // swapped pair (2,3) is read as swap[3], swap[2] = 2, 3, so the pair keeps its
            // original order inside the reflected segment.
            var swapArray = Get1X1SwapArray(colorArrangementData.StateData, patternSegments, referenceColumns);

            var segmentIndex = 0;
            // Segments are walked from last to first while the output position counts up from 0,
            // which reverses the order of the segments across the needle bed.
            for (var i = patSegMap.Segments.Count - 1; i >= 0; i--)
            {
                var seg = patternSegments[i];
                switch (seg.CaSegmentKind)
                {
                    case CaSegmentKind.Undefined:
                    case CaSegmentKind.RepeatSegment:
                        // Undefined and repeat segments each add one entry pointing at its own
                        // output position; the index is taken before the post-increment, giving
                        // interleaveArray[k] = k, so that needle keeps its value.
                        interleaveArray[segmentIndex] = segmentIndex++;
                        break;
                    // A knit-area border segment adds exactly one entry, its start position.
                    case CaSegmentKind.KnitAreaBorderSegment:
                        interleaveArray[segmentIndex] = seg.StartPosition;
                        segmentIndex++;
                        break;
                    // A color segment keeps its start column first and then lists the rest from
                    // the end down to start+1 through the swap table. Example: border at 0, color
                    // 1..4 and border at 5 with an identity swap table give 5, 1, 4, 3, 2, 0, so
                    // needle 0 receives the old needle 5 and needle 2 the old needle 4.
                    case CaSegmentKind.ColorSegment:
                        interleaveArray[segmentIndex] = seg.StartPosition;
                        segmentIndex++;
                        for (var j = seg.EndPosition; j > seg.StartPosition; j--)
                        {
                            interleaveArray[segmentIndex] = swapArray[j];
                            segmentIndex++;
                        }
                        break;
                    // A pattern-border segment is reversed in full, from its end down to its
                    // start, through the swap table.
                    case CaSegmentKind.PatternBorderSegment:
                        for (var j = seg.EndPosition; j >= seg.StartPosition; j--)
                        {
                            interleaveArray[segmentIndex] = swapArray[j];
                            segmentIndex++;
                        }
                        break;
                }
            }

            for (var rowIndex = 0; rowIndex < colorArrangementData.StateData.NrOfRows; rowIndex++)
            {
                var currentRow = colorArrangementData.StateData.GetRowByIndex(rowIndex);

                // Border rows are classified from needle 0's symbol before the rearrangement
                // below; they are rearranged like every other row and then also get their symbols
                // mirrored.
                var isBorderSegment = false;

                switch (currentRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[0])
                {
                    case SymbolId.StandardSequenceBottomAsVerticalIndividualBorderWithDirection:
                    case SymbolId.StandardSequenceBottomAsVerticalIndividualBorder90Degrees:
                    case SymbolId.StandardSequenceBottomAsVerticalIndividualBorderRepeated:
                        isBorderSegment = true;
                        break;
                }

                // The switch has no cases, so every needle data kind listed in UsedNeedleData is
                // rearranged.
                foreach (var needleData in currentRow.UsedNeedleData)
                {
                    switch (needleData)
                    {
                        // other version: case NeedleDataKind.Attribute:
                        // other version: case NeedleDataKind.ColorIndexFrontMontage:
                        // other version: case NeedleDataKind.ColorIndexRearMontage:
                        // other version: case NeedleDataKind.NeedleActionBackMontage:
                        // other version: case NeedleDataKind.NeedleActionFrontMontage:
                        // other version: case NeedleDataKind.DirectLightSwitch:
                        // other version: case NeedleDataKind.BackLightSwitch:
                        //     continue;
                    }

                    // For each needle i, one element is taken from the original data at
                    // interleaveArray[i] and written into position i of the writeable, which is
                    // then stored back under the same kind.
                    var originalValues = currentRow.GetOrDefault<INeedleDataBase>(needleData);
                    var data = currentRow.GetOrDefault<INeedleDataBase>(needleData).GetWriteable();
                    for (var i = 0; i < interleaveArray.Length; i++)
                    {
                        data.CopyFrom(i, originalValues, interleaveArray[i], 1);
                    }
                    currentRow.Set(needleData, data);
                }

                if (isBorderSegment)
                {
                    var hasTouchedSymbolId = false;
                    var symbolIdRw = currentRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    for (var i = 0; i < colorArrangementData.StateData.NrOfNeedles; i++)
                    {
                        // Only symbols found in MirrorSymbolDictionary are replaced, and the row
                        // is stored only if at least one replacement happened.
                        if (MirrorSymbolDictionary.ContainsKey(symbolIdRw[i]))
                        {
                            symbolIdRw[i] = MirrorSymbolDictionary[symbolIdRw[i]];
                            hasTouchedSymbolId = true;
                        }
                    }
                    if (hasTouchedSymbolId)
                    {
                        currentRow.Set(NeedleDataKind.SymbolId, symbolIdRw);
                    }
                }

                // Racking changes sign under reflection: a non-zero rear value such as -2 becomes
                // 2, while 0 or a missing value is left unchanged and not stored.
                var controlDataRackingRearValueRw = currentRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                if (controlDataRackingRearValueRw.Value != null)
                {
                    if (((int?)controlDataRackingRearValueRw.Value ?? 0) != 0)
                    {
                        var currentValue = (int?)controlDataRackingRearValueRw.Value * -1;
                        controlDataRackingRearValueRw.SetValue((sbyte)currentValue.Value);
                        currentRow.Set(ControlDataKind.RackingRearValue, controlDataRackingRearValueRw);
                    }
                }
                // Another version exchanged its racking-max sides here as well.
                if (controlDataRackingRearValueRw.RackingMaxInstruction != null)
                {
                    // other version (RackingMax Front/Rear):
                    // if (controlDataRackingRearValueRw.RackingMaxInstruction == RackingMax.Front)
                    // {
                    //     controlDataRackingRearValueRw.SetRackingMaxInstruction(RackingMax.Rear);
                    //     currentRow.Set(ControlDataKind.RackingRearValue, controlDataRackingRearValueRw);
                    // }
                    // else if (controlDataRackingRearValueRw.RackingMaxInstruction == RackingMax.Rear)
                    // {
                    //     controlDataRackingRearValueRw.SetRackingMaxInstruction(RackingMax.Front);
                    //     currentRow.Set(ControlDataKind.RackingRearValue, controlDataRackingRearValueRw);
                    // }
                }

                // Unlike MirrorNeedleBedSide, the additional front and rear racking values are not
                // exchanged here; each is negated in place with the same non-zero rule.
                var controlDataRackingFrontValueRw = currentRow.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                if (controlDataRackingFrontValueRw.Value != null)
                {
                    if (((int?)controlDataRackingFrontValueRw.Value ?? 0) != 0)
                    {
                        var currentValue = (int?)controlDataRackingFrontValueRw.Value * -1;
                        controlDataRackingFrontValueRw.SetValue((sbyte)currentValue.Value);
                        currentRow.Set(ControlDataKind.RackingAdditionalFrontValue, controlDataRackingFrontValueRw);
                    }
                }

                var controlDataRackingRearValue2Rw = currentRow.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                if (controlDataRackingRearValue2Rw.Value != null)
                {
                    if (((int?)controlDataRackingRearValue2Rw.Value ?? 0) != 0)
                    {
                        var currentValue = (int?)controlDataRackingRearValue2Rw.Value * -1;
                        controlDataRackingRearValue2Rw.SetValue((sbyte)currentValue.Value);
                        currentRow.Set(ControlDataKind.RackingAdditionalRearValue, controlDataRackingRearValue2Rw);
                    }
                }

                // Only RightToLeft and LeftToRight are reversed, and any other instruction is
                // kept; the value is stored back whenever an instruction is present.
                var controlDataCarriageDirectionRw = currentRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                if (controlDataCarriageDirectionRw.CarriageDirectionInstruction != null)
                {
                    switch (controlDataCarriageDirectionRw.CarriageDirectionInstruction)
                    {
                        // other version: case CarriageDirection.Right_to_Right:
                        //     controlDataCarriageDirectionRw.SetCarriageDirectionInstruction(CarriageDirection.Left_to_Left);
                        //     break;
                        // other version: case CarriageDirection.Left_to_Left:
                        //     controlDataCarriageDirectionRw.SetCarriageDirectionInstruction(CarriageDirection.Right_to_Right);
                        //     break;
                        case CarriageDirection.RightToLeft: // other version: Right_to_Left
                            controlDataCarriageDirectionRw.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                            break;
                        case CarriageDirection.LeftToRight: // other version: Left_to_Right
                            controlDataCarriageDirectionRw.SetCarriageDirectionInstruction(CarriageDirection.RightToLeft);
                            break;
                        default:
                            break;
                    }
                    currentRow.Set(ControlDataKind.CarriageDirection, controlDataCarriageDirectionRw);
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds the needle index table that MirrorOverVerticalAxis reads for color and
        /// pattern-border segments. It starts as the identity. Neighbouring needles are exchanged
        /// only inside sections that pass every check: the section is a run of equal color on the
        /// repeated border row and equal symbol on the 90-degree border row, and it has even
        /// length. In every knit row, each pair must have equal front colors and, when that color
        /// is not empty, float on both beds at its second needle.
        /// </summary>
        private int[] Get1X1SwapArray(IColorArrangementStateData caState, IReadOnlyList<ICASegment> segments, bool[] referenceColumns)
        {
            var swapArray = new int[caState.NrOfNeedles];
            for (var i = 0; i < swapArray.Length; i++)
            {
                swapArray[i] = i;
            }

            // knitRowStart becomes the first row that is neither a 90-degree nor a repeated border
            // row; the two other indices keep the last row of each of those kinds met before it.
            var knitRowStart = 0;
            var knitRowEnd = caState.LastRow.RowIndex;
            var row1X1Index = int.MaxValue;
            var row1X1Front2Index = int.MaxValue;
            var isStartRowFound = false;

            // The scan stops at the first row with any other symbol at needle 0, so only border
            // rows at the start of the row list count.
            for (var r = 0; r < caState.NrOfRows && !isStartRowFound; r++)
            {
                var symbol = caState.GetRowByIndex(r).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)[0];
                switch (symbol)
                {
                    case SymbolId.StandardSequenceBottomAsVerticalIndividualBorder90Degrees:
                        row1X1Index = r;
                        break;
                    case SymbolId.StandardSequenceBottomAsVerticalIndividualBorderRepeated:
                        row1X1Front2Index = r;
                        break;
                    default:
                        knitRowStart = r;
                        isStartRowFound = true;
                        break;
                }
            }

            // The identity table is returned when row 0 is already a knit row, when every row is a
            // border row (knitRowStart stays 0), or when either border kind was not found; both
            // border rows are needed to build sections.
            if (knitRowStart == 0 || row1X1Front2Index == int.MaxValue || row1X1Index == int.MaxValue)
            {
                return swapArray;
            }

            // Each candidate section is a start needle and a count; its flag is cleared later when
            // a knit row breaks the pair rule.
            var swappableSections = new List<(PhxSpan<int> Span, bool IsSwappable)>();

            foreach (var seg in segments)
            {
                // Only color and pattern-border segments are split into sections, which are the
                // same segment kinds that read the swap table.
                if (seg.CaSegmentKind == CaSegmentKind.ColorSegment ||
                    seg.CaSegmentKind == CaSegmentKind.PatternBorderSegment)
                {
                    var lastColorIndex = Key16.Empty;
                    var lastSymbol = SymbolId.SymbolNotDefined;
                    var startOffset = 0;
                    caState.GetRowByIndex(row1X1Front2Index).GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var row1X1Front2ColorIndex);
                    caState.GetRowByIndex(row1X1Index).GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).TryGetInternalBuffer(out var row1X1SymbolId);
                    // Walks the segment's needles and starts a new run wherever the color on the
                    // repeated border row or the symbol on the 90-degree border row changes.
                    // Reference columns are skipped and never start a run, but they still count
                    // toward a run's length because lengths are measured by needle index.
                    for (var i = seg.StartPosition;
                        i <= seg.EndPosition;
                        i++)
                    {
                        if (referenceColumns[i])
                        {
                            continue;
                        }

                        if (row1X1Front2ColorIndex[i].Key != lastColorIndex.Key ||
                            lastSymbol != row1X1SymbolId[i])
                        {
                            // A finished run is kept only if its length, i - startOffset, is even,
                            // so it divides into whole pairs. Example: colors a,a,a,a,b,b on
                            // needles 2..7 close a run at 2 of length 4, which is added as (2, 4),
                            // and start a new run at 6.
                            if (startOffset > 0)
                            {
                                var endOffset = i - startOffset;
                                if (endOffset % 2 == 0)
                                {
                                    swappableSections.Add((new PhxSpan<int>(startOffset, endOffset), true));
                                }
                            }
                            lastSymbol = row1X1SymbolId[i];
                            lastColorIndex = row1X1Front2ColorIndex[i];
                            startOffset = i;
                        }
                    }
                    // The run still open at the segment's end has length EndPosition - startOffset
                    // + 1; in the example above 7 - 6 + 1 = 2, so (6, 2) is added, giving the
                    // pairs 2-3, 4-5 and 6-7.
                    var lastEndOffset = seg.EndPosition - startOffset + 1;
                    if (lastEndOffset % 2 == 0)
                    {
                        swappableSections.Add((new PhxSpan<int>(startOffset, lastEndOffset), true));
                    }
                }
            }

            // Each knit row from knitRowStart up to the last row's index can disqualify sections;
            // non-knit rows impose no condition.
            for (var r = knitRowStart; r <= knitRowEnd; r++)
            {
                var currentRow = caState.GetRowByIndex(r);
                if (!currentRow.IsKnitRow)
                {
                    continue;
                }

                // These buffers are only read here, never written.
                currentRow.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var frontActionIds);
                currentRow.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var rearActionIds);
                currentRow.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).TryGetInternalBuffer(out var colorIndexFront);

                for (var i = 0; i < swappableSections.Count; i++)
                {
                    var swappableSection = swappableSections[i];
                    if (!swappableSection.IsSwappable)
                    {
                        continue;
                    }

                    // Pairs are checked as (j, j+1), stepping by two across the section; the first
                    // failing pair clears the section's flag and ends the check of that section
                    // for this row.
                    for (var j = swappableSection.Span.Start; j < swappableSection.Span.Start + swappableSection.Span.Count; j = j + 2)
                    {
                        // A pair whose two front color indices differ cannot be exchanged.
                        if (colorIndexFront[j].Key != colorIndexFront[j + 1].Key)
                        {
                            swappableSections[i] = (swappableSection.Span, false);
                            break;
                        }
                        // For a pair with a non-empty color, the second needle must float on both
                        // the front and the rear bed; any other action there clears the section.
                        if (colorIndexFront[j].Key != Key16.Empty.Key)
                        {
                            if (frontActionIds[j + 1] != NeedleActionId.Float /* other version: B_Miss, A_Miss */ ||
                                rearActionIds[j + 1] != NeedleActionId.Float)
                            {
                                swappableSections[i] = (swappableSection.Span, false);
                                break;
                            }
                        }
                    }
                }
                // Once no section is still swappable, the remaining rows cannot change the result,
                // so the row loop stops early. With no sections at all, it stops at the first knit
                // row.
                if (swappableSections.All(sp => !sp.IsSwappable))
                {
                    break;
                }
            }

            // Every section that kept its flag through all knit rows has its neighbouring entries
            // exchanged; section (2, 4) turns entries 2, 3, 4, 5 into 3, 2, 5, 4.
            foreach (var swappableSection in swappableSections.Where(sp => sp.IsSwappable))
            {
                for (var i = swappableSection.Span.Start; i < swappableSection.Span.Start + swappableSection.Span.Count; i = i + 2)
                {
                    (swapArray[i], swapArray[i + 1]) = (swapArray[i + 1], swapArray[i]);
                }
            }

            return swapArray;
        }

        #endregion
    }
}
