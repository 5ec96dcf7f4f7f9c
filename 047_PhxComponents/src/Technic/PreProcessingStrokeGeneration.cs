using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Parks yarn carriages and checks manual presser foot choices row by row before stroke
    /// generation.
    /// </summary>
    static class PreProcessingStrokeGeneration
    {
        /// <summary>
        /// Executes the pre-processing and the stroke generation for the given pattern.
        /// </summary>
        /// <param name="state">The state container.</param>
        /// <param name="processUnitStrokeGeneration">A process unit for stroke generation.</param>
        /// <param name="presserFootConfig">The configuration of the presser foot.</param>
        /// <returns>
        /// The state and error number of the pre-processing and the stroke generation.
        /// </returns>
        internal static ProcessingAndErrorState PreProcessStrokes(
            ITechnicStateData state,
            ProcessUnitStrokeGeneration processUnitStrokeGeneration,
            PresserFootCarriageConfiguration presserFootConfig)
        {
            // Returned unchanged apart from the status when no row fails; RowId and ErrorNumber
            // are only filled on an error.
            var returnValue = new ProcessingAndErrorState();

            //------------------------------
            // PRE-CHECKS
            //------------------------------

            var machine = state.FindMachineData();

            // There is no fallback without a machine, because gauge, needle count and clamp setup
            // are all read from it.
            if (machine == null)
            {
                // Throw an exception if there is no machine configured, because the 
                // resulting yarn carriages configuration should persist and an exception
                // should be thrown. A machine could be not available for this state, if the 
                // machine had been deleted from the list. The user has to take care of the 
                // saved machines.
                throw new System.InvalidOperationException();
            }

            // Presser foot selection (W or E from UI) is only available for these machines
            bool presserFootWofUi = machine.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW ||
                machine.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK;


            //------------------------------
            // PRE-PROCESSING
            //------------------------------

            var gaugeElem = GaugeDefinition.Find(machine.Attrib.Gauges.GaugeId);
            // Instance 0 and the gauge's needles per inch set how needle ranges become NIC32
            // values.
            var needlePositionConverter = new NeedlePositionConverter(
                0,
                gaugeElem.NeedlesPerInch);
            // The needle count of the bed in NIC32 units, rounded commercially; it is computed
            // once and limits the parking positions of every row.
            int needleCountWNic32 = needlePositionConverter.NeedleRangeToNic32(
                needleRange: machine.Attrib.Gauges.NeedleCount,
                rounding: RoundingType.RoundCommercial);

            // The yarn carriage table is looked up by colour key; each carriage to be parked must
            // have an entry there.
            var tableRefYc = state.SinglePattern.Order.TableYc;

            // Rows are handled in order, so an error in an earlier row stops processing before
            // later rows are touched.
            foreach (var row in state.Rows)
            {
                // Parameters for presser foot handling
                bool rowHasWeftOperation = false;

                // Yarn carriages
                IControlDataYcs controlDataYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs);
                // The count is read once up front; the loop only overwrites existing entries, so
                // the count stays valid.
                for (int ycControlDataIndex = 0, count = controlDataYcs.Count; ycControlDataIndex < count; ycControlDataIndex++)
                {
                    // Read-only view; a change is made through a separate writeable copy below.
                    var yarnCarriage = controlDataYcs.GetAt(ycControlDataIndex);

                    // Evaluation of value of W operation 
                    if (yarnCarriage.IsWeft)
                    {
                        // Any single weft carriage marks the whole row, and the flag is only used
                        // later if a presser foot is set manually.
                        rowHasWeftOperation = true;
                    }

                    // Always use the maximum (chain) clamp parking position track of 
                    // the corresponding yarn carriage in the case of specified base position 
                    // "p" or takeover position of the yarn carriage at the borders of the bed
                    // (takeover position "0" or unspecified takeover position (takeover position "2"))
                    // The takeover position depends on the side of the yarn carriage drive.
                    if ((false /* other version: yarnCarriage.BorderPos == IControlDataEnums.YCBorderPos.P */ &&
                        yarnCarriage.AbsoluteYcPosNic32 == 0) ||
                        (yarnCarriage.IsMovementToClampPos() &&
                        yarnCarriage.AbsoluteYcPosNic32 == 0))
                    {
                        // Overwrite absolute and maximum absolute yarn carriage position with maximum parking position in NIC32
                        int track = tableRefYc[yarnCarriage.YcColorKey].Track;
                        // The track side comes from the colour table's base position; only the L
                        // variants count as left, so every other base position parks on the right.
                        bool isLeftSide = tableRefYc[yarnCarriage.YcColorKey].BasePosition == BasePosition.L ||
                            tableRefYc[yarnCarriage.YcColorKey].BasePosition == BasePosition.LL ||
                            tableRefYc[yarnCarriage.YcColorKey].BasePosition == BasePosition.LLL ||
                            tableRefYc[yarnCarriage.YcColorKey].BasePosition == BasePosition.LLLL;
                        // The clamp's count of yarn carriage tracks is passed with the track so
                        // the parking position can be worked out for this machine's clamp.
                        int parkingPosNic32 = processUnitStrokeGeneration.GetParkingPos(
                            isLeftSide, track, needleCountWNic32, machine.Attrib.Clamp.UsedConfig.CountYcTracks);

                        // The writeable copy is fetched fresh for each matching carriage and
                        // stored back right after, so several overwritten carriages in one row
                        // each keep their own change.
                        IControlDataYcsRw writeableControlDataYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        IControlDataYcRw writeableControlDataYc = writeableControlDataYcs[ycControlDataIndex];
                        // Narrowed to short to fit the NIC32 position fields; a parking position
                        // beyond the short range would wrap.
                        writeableControlDataYc.AbsoluteYcPosNic32 = (short)parkingPosNic32;
                        writeableControlDataYc.MaxAbsoluteYcPosNic32 = (short)parkingPosNic32;

                        // The changed positions only reach the row through this Set call; editing
                        // the writeable copy alone leaves the row unchanged.
                        row.Set(ControlDataKind.Ycs, writeableControlDataYcs);
                    }
                }

                //------------------------------
                // Presser foot checks (on front, left, rear, right) that use
                // row data, e.g. selected yarn carriages, needle alignments, ...
                //------------------------------
                if (presserFootWofUi)
                {
                    // Presser foot selection of current row for on front (W) and on rear (E)
                    IControlDataPresserFootW controlDataPresserFootW = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
                    // Both feet are read even when only one is manual, since the check needs both
                    // selections.
                    IControlDataPresserFootE controlDataPresserFootE = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);

                    // Selection on front (W)
                    bool autoFeaturePresserFootW = controlDataPresserFootW.IsAuto;
                    // Selection on rear (E)
                    bool autoFeaturePresserFootE = controlDataPresserFootE.IsAuto;

                    // Rows where both presser feet are automatic need no check, so the row data
                    // below is only gathered when at least one foot is chosen manually.
                    if (autoFeaturePresserFootW == false ||
                        autoFeaturePresserFootE == false)
                    {
                        // Is not always available
                        IControlDataKnittingSystem controlDataKnittingSystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                        // A null system means automatic selection and leaves the choice to the
                        // compatibility check.
                        IControlDataEnums.KnittingSystem? selectedSystemAtFront = controlDataKnittingSystem.IsAuto ? null : controlDataKnittingSystem.KnittingSystemInstruction;

                        // Could be zero (not available for these patterns)
                        IControlDataCarriageDirection controlDataCarriageDirection = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        // A null direction means automatic; such rows skip the compatibility check
                        // further down.
                        CarriageDirection? requestedDirection = controlDataCarriageDirection.IsAuto ? null : controlDataCarriageDirection.CarriageDirectionInstruction;

                        // Information regarding the presser foot.
                        PresserFootRowInformation presserFootRowInformation = new PresserFootRowInformation();
                        // Init runs before any field is set, so the assignments below are not
                        // reset by it.
                        presserFootRowInformation.Init();
                        presserFootRowInformation.RequestedDirection = requestedDirection;
                        presserFootRowInformation.RequestedSystem = selectedSystemAtFront;

                        // The flags are inverted: a foot that is not automatic is the one the user
                        // chose.
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootW = !autoFeaturePresserFootW;
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootE = !autoFeaturePresserFootE;

                        // Advanced presser foot kind at current row
                        if (controlDataPresserFootW.PresserFootType.HasValue)
                        {
                            // A missing type or system side is passed on as NotDefined rather than
                            // left at its default, so the check can tell an unset value apart.
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = controlDataPresserFootW.PresserFootType.Value;
                        }
                        else
                        {
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = PresserFootTypeKind.Undefined;
                        }
                        if (controlDataPresserFootE.PresserFootType.HasValue)
                        {
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow = controlDataPresserFootE.PresserFootType.Value;
                        }
                        else
                        {
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow = PresserFootTypeKind.Undefined;
                        }
                        if (controlDataPresserFootW.SystemSide.HasValue)
                        {
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = controlDataPresserFootW.SystemSide.Value;
                        }
                        else
                        {
                            // other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.NotDefined;
                        }
                        if (controlDataPresserFootE.SystemSide.HasValue)
                        {
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = controlDataPresserFootE.SystemSide.Value;
                        }
                        else
                        {
                            // other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = PresserFootSystemSide.NotDefined;
                        }

                        // Information of needle alignments that influence the presser foot kind
                        List<NeedleActionId> needleActions = new List<NeedleActionId>();
                        // Front and rear actions are joined into one list; the flags below only
                        // ever go from false to true, so order and duplicates do not matter.
                        needleActions.AddRange(row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).Occurrences.ToList());
                        needleActions.AddRange(row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).Occurrences.ToList());

                        foreach (NeedleActionId needleAction in needleActions)
                        {
                            switch (needleAction)
                            {
                                // Transfer, cast-off, sinker cast-off and narrowing actions share
                                // one flag, so a single one of them marks the whole row.
                                // other version: case NeedleActionId.TransferCastOffNeedle:
                                // other version: case NeedleActionId.WeavingTransferCastOffNeedle:
                                // other version: case NeedleActionId.SinkerCastOffLoopNeedle:
                                // other version: case NeedleActionId.NarrowFrontFront:
                                // other version: case NeedleActionId.NarrowFrontRear:
                                // other version: case NeedleActionId.NarrowFrontRearSwing:
                                // other version: case NeedleActionId.NarrowRearFront:
                                // other version: case NeedleActionId.NarrowRearRear:
                                // other version: case NeedleActionId.NarrowRearRearSwing:
                                    // Without any inlays
                                    // other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow = true;
                                    // other version: break;
                                // Split and mixing actions also knit, so both flags are set.
                                // other version: case NeedleActionId.WeavingSplitKnittingNeedle:
                                // other version: case NeedleActionId.WeavingMixingNeedle:
                                // other version: case NeedleActionId.WeavingSplitKnittingNeedleIdleLoop:
                                    // other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow = true;
                                    // other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow = true;
                                    // other version: break;
                                // other version: case NeedleActionId.WeavingKnittingNeedle:
                                // other version: case NeedleActionId.WeavingKnittingNeedleIdleLoop:
                                case NeedleActionId.Stitch:
                                    // Without any inlays
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow = true;
                                    break;
                                    // Inlay need to be processed
                                // other version: case NeedleActionId.WeavingKnittingNeedleSinkerLoop:
                                // Sinker loop variants count as inlay and also as loop sinking.
                                // other version: case NeedleActionId.WeavingKnittingNeedleIdleSinkerLoop:
                                // other version: case NeedleActionId.WeavingMixingNeedleSinkerLoop:
                                    // With inlays
                                    // other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.isInlayFunctionOfRow = true;
                                    // other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow = true;
                                    // other version: break;
                                // Other actions do not affect the presser foot choice and set no
                                // flag.
                                default:
                                    break;
                            }
                        }

                        // A weft carriage seen in the loop above counts as an inlay even when no
                        // needle action marks one; the OR keeps an inlay flag already set by the
                        // switch.
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.isInlayFunctionOfRow |= rowHasWeftOperation;

                        // If there is no requested carriage direction, it is not necessary to check
                        if (requestedDirection != null)
                        {
                            // Detect incompatibility of presser foot selection (W or E) and row parameters.
                            ErrorState errorPresserFootCompatibleWithRowData = processUnitStrokeGeneration.IsPresserFootCompatibleWithRowData(presserFootRowInformation, presserFootConfig);

                            // The first incompatible row stops all processing: later rows are
                            // neither parked nor checked, and the caller gets this row's id and
                            // error number.
                            if (errorPresserFootCompatibleWithRowData.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                            {
                                returnValue.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                returnValue.RowId = row.RowId;
                                returnValue.ErrorNumber = errorPresserFootCompatibleWithRowData.ErrorNumber;

                                return returnValue;
                            }
                        }
                    }
                }
            }

            // No errors detected
            returnValue.Status = ProcessingAndErrorState.ProcessingStatus.Ok;

            return returnValue;
        }
    }
}
