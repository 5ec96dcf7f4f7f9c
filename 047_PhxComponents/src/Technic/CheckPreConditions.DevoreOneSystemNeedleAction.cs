#nullable enable

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;

using System.Collections.Generic;
using System.Linq;
using Phx.Components.Technic.Messages;
using Phx.Components.Data.PatternData.Helpers;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Checks each row in the range for DevoreOne needle modifications and corrects the row in
        /// place: it clears modifications that are not needed or not allowed, and it may change the
        /// row's system function. It appends at most one message per error category to errorList
        /// and returns true only if at least one message was added.
        /// </summary>
        public bool CheckDevoreOneSystemNeedleAction(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Stitch is a subset of FloatOrStitch. Float covers the non-stitch actions of
            // FloatOrStitch, so TransferSourceCleared and the transfer buildup actions count as
            // floats.
            bool NeedleActionStitch(NeedleActionId na) => false /* na == NeedleActionId.KnitStitchApply: other version */ || false /* na == NeedleActionId.KnitStitchCurl: other version */ || false /* na == NeedleActionId.KnitStitch: other version */;
            bool NeedleActionFloatOrStitch(NeedleActionId na) => false /* na == NeedleActionId.KnitStitchApply: other version */ || false /* na == NeedleActionId.KnitStitchCurl: other version */ || false /* na == NeedleActionId.KnitStitch: other version */ || na == NeedleActionId.Not || false /* na == NeedleActionId.Hold: other version */ || false /* na == NeedleActionId.TransferTargetBuildupNeedle: other version */ || false /* na == NeedleActionId.TransferTargetBuildupMiss: other version */ || false /* na == NeedleActionId.TransferSourceCleared: other version */;
            bool NeedleActionFloat(NeedleActionId na) => na == NeedleActionId.Not || false /* na == NeedleActionId.Hold: other version */ || false /* na == NeedleActionId.TransferTargetBuildupMiss: other version */ || false /* na == NeedleActionId.TransferSourceCleared: other version */ || false /* na == NeedleActionId.TransferTargetBuildupNeedle: other version */;

            var machine = state.FindMachineData();

            // Each list collects (row index, needle index) pairs across all rows. Later, each
            // non-empty list becomes one grouped message.
            List<(int rowIndex, int index)> pinsErrorRow = new List<(int rowIndex, int index)>();
            List<(int rowIndex, int index)> pinsErrorNeedleStitch = new List<(int rowIndex, int index)>();
            List<(int rowIndex, int index)> pinsErrorNotSupportedFront = new List<(int rowIndex, int index)>();
            List<(int rowIndex, int index)> pinsErrorNotSupportedRear = new List<(int rowIndex, int index)>();
            List<(int rowIndex, int index)> pinsErrorSetControlData = new List<(int rowIndex, int index)>();
            List<(int rowIndex, int index)> pinsErrorNeedleActionFrontAndRear = new List<(int rowIndex, int index)>();

            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                var knittingSystemId = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;

                // Stays false when the row has no knitting system instruction, so such rows use
                // the machine-wide support check.
                bool canIgnoreWorkingPosition = false;

                if(knittingSystemId != null)
                {
                    if (false /* knittingSystemId.Value == IControlDataEnums.KnittingSystem.FixingBars: other version */ ||
                        false /* knittingSystemId.Value == IControlDataEnums.KnittingSystem.ControlledTensioning: other version */ ||
                        false /* knittingSystemId.Value == IControlDataEnums.KnittingSystem.NoFunction: other version */ ||
                        false /* knittingSystemId.Value == IControlDataEnums.KnittingSystem.f_Empty_Yds: other version */ ||
                        false /* knittingSystemId.Value == IControlDataEnums.KnittingSystem.VelourStretch: other version */ ||
                        false /* knittingSystemId.Value == IControlDataEnums.KnittingSystem.ManualColorknittingBackbed: other version */)
                    {
                        canIgnoreWorkingPosition = true;
                    }
                }

                bool devoreOneSystemModFrontSupported = false;
                // For the listed knitting systems, support is looked up for that system and bed.
                // For any other system, it is enough that the machine has some front DevoreOne
                // modification. The Value dereference in the else branch is reached only when
                // canIgnoreWorkingPosition is true, which already requires a non-null
                // knittingSystemId.
                if (canIgnoreWorkingPosition == false && machine.Attrib.CamModification.HasAnyDevoreOneSystemModificationFront == true)
                {
                    devoreOneSystemModFrontSupported = true;
                }
                else if(canIgnoreWorkingPosition == true && machine.Attrib.CamModification.HasCamModification(knittingSystemId.Value, IControlDataEnums.NeedleBed.Front, CamModification.DevoreOneSystem) == true)
                {
                    devoreOneSystemModFrontSupported = true;
                }

                bool devoreOneSystemModRearSupported = false;
                if (canIgnoreWorkingPosition == false && machine.Attrib.CamModification.HasAnyDevoreOneSystemModificationRear == true)
                {
                    devoreOneSystemModRearSupported = true;
                }
                else if (canIgnoreWorkingPosition == true && machine.Attrib.CamModification.HasCamModification(knittingSystemId.Value, IControlDataEnums.NeedleBed.Rear, CamModification.DevoreOneSystem) == true)
                {
                    devoreOneSystemModRearSupported = true;
                }

                var systemFunction = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
                bool rowSkipFrontNeedles = false;
                bool rowSkipRearNeedles = false;

                if (systemFunction != null)
                {
                    switch (systemFunction.Value)
                    {
                        // AutoBedBoth sets both skip flags. A row with no system function leaves
                        // both flags false.
                        // case SystemFunctionKind.AutoBedFront: rowSkipFrontNeedles = true; break; (other version)
                        // case SystemFunctionKind.AutoBedBoth: rowSkipFrontNeedles = true; break; (other version)
                        default: rowSkipFrontNeedles = false; break;
                    }

                    switch (systemFunction.Value)
                    {
                        // case SystemFunctionKind.AutoBedRear: rowSkipRearNeedles = true; break; (other version)
                        // case SystemFunctionKind.AutoBedBoth: rowSkipRearNeedles = true; break; (other version)
                        default: rowSkipRearNeedles = false; break;
                    }
                }

                var needleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var needleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                // These writeable arrays are changed in place through all steps below. The changes
                // reach the row only through the row.Set calls at the end, guarded by the
                // writeBack flags, so every step that clears an entry must also set its flag.
                var systemModFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                var systemModRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

                bool systemModFrontHasAnyDevore = systemModFront.Any(e => false /* e == SystemModificationKind.DevoreOne: other version */);
                bool systemModRearHasAnyDevore = systemModRear.Any(e => false /* e == SystemModificationKind.DevoreOne: other version */);

                bool writeBackSystemModFront = false;
                bool writeBackSystemModRear = false;

                // ignore cases when TransferFrontToRear and front needleMod is Devore1SysMod

                if (systemModFrontHasAnyDevore && needleActionFront.Any(NeedleActionFloat) == true)
                {
                    // A float needle does not knit, so a DevoreOne on it has no effect. It is
                    // cleared without recording an error.
                    bool needleModFound = false;
                    for(int i=0; i<systemModFront.Length; ++i)
                    {
                        if(false /* systemModFront[i] == SystemModificationKind.DevoreOne: other version */ && NeedleActionFloat(needleActionFront[i]))
                        {
                            needleModFound = true;
                            systemModFront[i] = SystemModificationKind.None;
                        }
                    }

                    if(needleModFound)
                    {
                        writeBackSystemModFront = true;
                        // Recomputed so that the support check and the auto-bed steps see only the
                        // DevoreOne entries that remain.
                        systemModFrontHasAnyDevore = systemModFront.Any(e => false /* e == SystemModificationKind.DevoreOne: other version */);
                    }
                }

                if(systemModRearHasAnyDevore && needleActionRear.Any(NeedleActionFloat) == true)
                {
                    bool needleModFound = false;
                    for (int i = 0; i < systemModRear.Length; ++i)
                    {
                        if (false /* systemModRear[i] == SystemModificationKind.DevoreOne: other version */ && NeedleActionFloat(needleActionRear[i]))
                        {
                            needleModFound = true;
                            systemModRear[i] = SystemModificationKind.None;
                        }
                    }

                    if (needleModFound)
                    {
                        writeBackSystemModRear = true;
                        systemModRearHasAnyDevore = systemModRear.Any(e => false /* e == SystemModificationKind.DevoreOne: other version */);
                    }
                }
                
                // check needle mods

                if(devoreOneSystemModFrontSupported == false && systemModFrontHasAnyDevore == true)
                {
                    // The bed does not support the modification, so every remaining DevoreOne on
                    // it is cleared and reported. Once this runs, the auto-bed steps below never
                    // apply to this bed.
                    for (int i = 0; i < systemModFront.Length; ++i)
                    {
                        if (false /* systemModFront[i] == SystemModificationKind.DevoreOne: other version */)
                        {
                            pinsErrorNotSupportedFront.Add((row.RowIndex, i));
                            systemModFront[i] = SystemModificationKind.None;
                        }
                    }

                    // Set without checking for a change, because this branch is entered only when
                    // at least one DevoreOne was present.
                    writeBackSystemModFront = true;
                    systemModFrontHasAnyDevore = systemModFront.Any(e => false /* e == SystemModificationKind.DevoreOne: other version */);
                }

                if (devoreOneSystemModRearSupported == false && systemModRearHasAnyDevore == true)
                {
                    for (int i = 0; i < systemModRear.Length; ++i)
                    {
                        if (false /* systemModRear[i] == SystemModificationKind.DevoreOne: other version */)
                        {
                            pinsErrorNotSupportedRear.Add((row.RowIndex, i));
                            systemModRear[i] = SystemModificationKind.None;
                        }
                    }

                    writeBackSystemModRear = true;
                    systemModRearHasAnyDevore = systemModRear.Any(e => false /* e == SystemModificationKind.DevoreOne: other version */);
                }

                // Applies only when DevoreOne is left on the front alone. The system function
                // becomes AutoBedFront even if no front DevoreOne needle stitches. The front
                // needles are checked below only when at least one of them does. A row that is
                // already AutoBedFront or AutoBedBoth skips this step.
                if(rowSkipFrontNeedles == false && systemModFrontHasAnyDevore == true && systemModRearHasAnyDevore == false && devoreOneSystemModFrontSupported == true)
                {
                    // try correction by set auto use bed
                    // only for front bed, because the otherside will violate 1x1 setting

                    var systemFuncRw = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).GetWriteable()!;
                    // systemFuncRw.SetSystemFunction(SystemFunctionKind.AutoBedFront); (other version: SystemFunctionKind holds no auto bed function; the branch needs DevoreOne, which SystemModificationKind lacks)
                    // The writeable copy changes nothing until it is stored back on the row.
                    row.Set(ControlDataKind.SystemFunction, systemFuncRw);

                    for(int i = 0; i<systemModFront.Length; ++i)
                    {
                        if(false /* systemModFront[i] == SystemModificationKind.DevoreOne: other version */ && NeedleActionStitch(needleActionFront[i]))
                        {
                            rowSkipFrontNeedles = true;

                            pinsErrorSetControlData.Add((row.RowIndex, i));
                        }
                    }
                }

                // Mirror of the front case. The condition that the other bed has no DevoreOne
                // makes the two single-bed branches exclusive, both with each other and with the
                // both-bed branch below.
                if (rowSkipRearNeedles == false && systemModFrontHasAnyDevore == false && systemModRearHasAnyDevore == true && devoreOneSystemModRearSupported == true)
                {
                    // try correction by set auto use bed
                    // only for rear bed, because the otherside will violate 1x1 setting

                    var systemFuncRw = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).GetWriteable()!;
                    // systemFuncRw.SetSystemFunction(SystemFunctionKind.AutoBedRear); (other version: SystemFunctionKind holds no auto bed function; the branch needs DevoreOne, which SystemModificationKind lacks)
                    row.Set(ControlDataKind.SystemFunction, systemFuncRw);

                    for (int i = 0; i < systemModRear.Length; ++i)
                    {
                        if (false /* systemModRear[i] == SystemModificationKind.DevoreOne: other version */ && NeedleActionStitch(needleActionRear[i]))
                        {
                            rowSkipRearNeedles = true;

                            pinsErrorSetControlData.Add((row.RowIndex, i));
                        }
                    }
                }

                // Reached when DevoreOne remains on both beds. An unsupported bed had all its
                // entries cleared above, so in practice both support flags are already true here.
                // Unlike the single-bed branches, both skip flags are set without regard to needle
                // actions.
                if(systemModFrontHasAnyDevore == true && systemModRearHasAnyDevore == true && (rowSkipFrontNeedles == false || rowSkipRearNeedles == false) 
                    && devoreOneSystemModFrontSupported == true && devoreOneSystemModRearSupported == true)
                {
                    // try correction by set auto use bed both
                    // number should be equal

                    var systemFuncRw = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).GetWriteable()!;
                    // systemFuncRw.SetSystemFunction(SystemFunctionKind.AutoBedBoth); (other version: SystemFunctionKind holds no auto bed function; the branch needs DevoreOne, which SystemModificationKind lacks)
                    row.Set(ControlDataKind.SystemFunction, systemFuncRw);

                    for (int i = 0; i < systemModRear.Length; ++i)
                    {
                        // Reports every index that has DevoreOne on either bed.
                        if (false /* systemModRear[i] == SystemModificationKind.DevoreOne: other version */ || false /* systemModFront[i] == SystemModificationKind.DevoreOne: other version */)
                        {
                            pinsErrorSetControlData.Add((row.RowIndex, i));
                        }
                    }

                    rowSkipFrontNeedles = true;
                    rowSkipRearNeedles = true;
                }
                

                // check   

                if (rowSkipFrontNeedles == true)
                {
                    // first case rear can be miss/hold/nothing/last transfer step and front needle mod devore1 skip needle action without restruction,
                    // second case and both bed miss/hold/nothing/last transfer step need restruction
                    for(int i=0; i<needleActionFront.Length; ++i)
                    {
                        NeedleActionId na = needleActionFront[i];
                        // Any action outside the float and stitch sets is reported, whether or not
                        // the needle carries a modification.
                        if(NeedleActionFloatOrStitch(na) == false)
                        {
                            pinsErrorRow.Add((row.RowIndex, i));
                        }

                        // The earlier float pass left only stitch and other non-float actions. So
                        // any DevoreOne that reaches this check sits on an action in neither
                        // helper set.
                        if (false /* systemModFront[i] == SystemModificationKind.DevoreOne: other version */ && NeedleActionStitch(na) == false)
                        {
                            pinsErrorNeedleStitch.Add((row.RowIndex, i));

                            systemModFront[i] = SystemModificationKind.None;
                            writeBackSystemModFront = true;
                        }
                    }
                }

                if(rowSkipRearNeedles == true)
                {
                    for (int i = 0; i < needleActionRear.Length; ++i)
                    {
                        NeedleActionId na = needleActionRear[i];
                        if (NeedleActionFloatOrStitch(na) == false)
                        {
                            pinsErrorRow.Add((row.RowIndex, i));
                        }

                        if (false /* systemModRear[i] == SystemModificationKind.DevoreOne: other version */ && NeedleActionStitch(na) == false)
                        {
                            pinsErrorNeedleStitch.Add((row.RowIndex, i));

                            systemModRear[i] = SystemModificationKind.None;
                            writeBackSystemModRear = true;
                        }
                    }

                    // Runs only when both beds skip needles. An index that knits on both beds with
                    // DevoreOne on both loses the modification on both beds.
                    if(rowSkipFrontNeedles == true)
                    {
                        for (int i = 0; i < needleActionFront.Length; ++i)
                        {
                            if (false /* systemModFront[i] == SystemModificationKind.DevoreOne: other version */ && false /* systemModRear[i] == SystemModificationKind.DevoreOne: other version */ && NeedleActionStitch(needleActionFront[i]) && NeedleActionStitch(needleActionRear[i]))
                            {
                                // Records the X of the position ids at that index, not the needle
                                // index used by the other lists.
                                var pinPositions = state.GetPositionIdsAtIndex(i, row.RowIndex);
                                pinsErrorNeedleActionFrontAndRear.Add((row.RowIndex, (int)pinPositions.X));

                                systemModFront[i] = SystemModificationKind.None;
                                writeBackSystemModFront = true;
                                systemModRear[i] = SystemModificationKind.None;
                                writeBackSystemModRear = true;
                            }
                        }
                    }
                }

                if (writeBackSystemModFront == true)
                {
                    // error message describes auto set of needle action manipulation
                    row.Set(NeedleDataKind.SystemModificationFront, systemModFront);
                }

                if (writeBackSystemModRear == true)
                {
                    // error message describes auto set of needle action manipulation
                    row.Set(NeedleDataKind.SystemModificationRear, systemModRear);
                }
            }


            // Each non-empty list is merged into spans and reported as a single message, in a
            // fixed order of categories.
            bool foundError = false;
            // Grouping Span and Row and Message now into one error 
            if (pinsErrorRow.Any())
            {
                var errorPins = MakePinPositionsToSpans(pinsErrorRow);
                var queries = CreateQueriesForSpans(state, errorPins);
                errorList.Add(new PRE_Devore1SysOnlyFloatAndStitchInRowAllowedMessage(state, queries, MakePinPositionsForMessage(state, errorPins)));
                foundError = true;
            }

            if (pinsErrorNeedleStitch.Any())
            {
                var errorPins = MakePinPositionsToSpans(pinsErrorNeedleStitch);
                var queries = CreateQueriesForSpans(state, errorPins);
                errorList.Add(new PRE_Devore1SysOnlyStitchMessage(state, queries, MakePinPositionsForMessage(state, errorPins)));
                foundError = true;
            }

            if (pinsErrorNotSupportedFront.Any())
            {
                var errorPins = MakePinPositionsToSpans(pinsErrorNotSupportedFront);
                var queries = CreateQueriesForSpans(state, errorPins);
                errorList.Add(new PRE_Devore1SysNotSupportedBySystemFrontMessage(state, queries, MakePinPositionsForMessage(state, errorPins)));
                foundError = true;
            }

            if (pinsErrorNotSupportedRear.Any())
            {
                var errorPins = MakePinPositionsToSpans(pinsErrorNotSupportedRear);
                var queries = CreateQueriesForSpans(state, errorPins);
                errorList.Add(new PRE_Devore1SysNotSupportedBySystemRearMessage(state, queries, MakePinPositionsForMessage(state, errorPins)));
                foundError = true;
            }

            if (pinsErrorSetControlData.Any())
            {
                var errorPins = MakePinPositionsToSpans(pinsErrorSetControlData);
                var queries = CreateQueriesForSpans(state, errorPins);
                errorList.Add(new PRE_Devore1SysSetControlDataMessage(state, queries, MakePinPositionsForMessage(state, errorPins)));
                foundError = true;
            }

            if (pinsErrorNeedleActionFrontAndRear.Any())
            {
                var errorPins = MakePinPositionsToSpans(pinsErrorNeedleActionFrontAndRear);
                var queries = CreateQueriesForSpans(state, errorPins);
                errorList.Add(new PRE_Devore1SysNeedleActionFrontAndRearMessage(state, queries, MakePinPositionsForMessage(state, errorPins)));
                foundError = true;
            }

            return foundError;
        }
    }
}
