/*
 * Checks a range of pattern rows against the machine's cam table for non-loop sunken tuck, and
 * records a message for each row that cannot be served. It first asks the cam table whether any
 * cam offers the function at all, across every configured system, both needle beds and both
 * carriage directions. It then walks the rows and skips those that neither a system function nor
 * the configuration option selects. For each remaining row it reads the system and carriage
 * direction instructions and the front and rear needle actions. It narrows the cam lookup to
 * whatever the row fixes, and collects results in the caller's error list and the returned flag.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Phx.Components.Technic
{
    /// <summary>
    /// This class contains an implementation of the <see cref="ICheckPreConditions"/>.
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        #region ICheckPreCondition implementation

        /// <summary>
        /// Checks, if the knit tuck rows contained in the state have a corresponding knitting system
        /// with non-loop sunken tuck, if possible and otherwise writes an error list.
        /// </summary>
        /// <param name="state">The state to check.</param>
        /// <param name="errorList">A list containing all the errors as messages.</param>
        /// <param name="fromRowIndex">
        /// Optional: The 0-based 1st row index to check rows from (default: -1); if negative,
        /// then row checking starts from the 1st index of the table.
        /// </param>
        /// <param name="toRowIndex">
        /// Optional: The 0-based last row index to check rows up to (default: -1); if negative,
        /// then row checking ends at the last index of the table.
        /// </param>
        /// <returns>
        /// <c>True</c> if the check found any errors; <c>false</c> otherwise. Errors are contained in
        /// the error list parameter.
        /// </returns>
        public bool CheckNoneLoopSunkenTuck(ITechnicStateData state, ref List<EvidenceMessage> errorList,
            int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Resolves negative bounds to the table's first and last row before GetRowRange uses
            // them, so both indexes are concrete from here on.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);

            // May be null; the system count below falls back to zero in that case.
            IMachineData machine = state.FindMachineData();

            // Position i holds system S(i+1), so the loops take the first SysCount entries: a
            // machine with three systems checks S1, S2 and S3.
            IControlDataEnums.KnittingSystem[] knittingSystems =
            [
                IControlDataEnums.KnittingSystem.S1,
                IControlDataEnums.KnittingSystem.S2,
                IControlDataEnums.KnittingSystem.S3,
                IControlDataEnums.KnittingSystem.S4,
                IControlDataEnums.KnittingSystem.S5,
                IControlDataEnums.KnittingSystem.S6
            ];
            IControlDataEnums.NeedleBed[] needleBeds =
            [
                IControlDataEnums.NeedleBed.Front, IControlDataEnums.NeedleBed.Rear
            ];
            CarriageDirection[] carriageDirections =
            [
                CarriageDirection.RightToLeft, CarriageDirection.LeftToRight
            ];

            // Machine-wide flag: true once any system, bed and direction combination offers the
            // cam function. It lets every row skip detailed lookups when the machine has no such
            // cam at all.
            bool anyCamHasNoneLoopSunkenTuck = false;
            // With no machine the count is zero, the loops never run and the flag stays false.
            // Rows then take the first branch below, which never dereferences machine.
            int numSystems = machine?.Attrib.System.SysCount ?? 0;
            for (int i = 0; i < numSystems; i++)
            {
                IControlDataEnums.KnittingSystem system = knittingSystems[i];
                foreach (IControlDataEnums.NeedleBed needleBed in needleBeds)
                {
                    foreach (CarriageDirection carriageDirection in carriageDirections)
                    {
                        // OR-accumulates across all combinations: two systems give 2 × 2 × 2 = 8
                        // lookups, and a single hit makes the flag true.
                        anyCamHasNoneLoopSunkenTuck |= machine.Attrib.CamFunction.HasCamFunction(system,
                            needleBed, carriageDirection, SysFunction.NonLoopSunkenTuck);
                    }
                }
            }

            // Pattern-wide option; when set, every row is checked for non-loop sunken tuck
            // regardless of its system function.
            bool useNlstByOption = state.SinglePattern.Configuration.KnitTuckWithNonLoopSunkenTuck;
            bool error = false;
            IEnumerable<IRowData> rows = state.GetRowRange(fromRowIndex, toRowIndex);
            foreach (IRowData row in rows)
            {
                SystemFunctionKind? sysFunction = row.GetOrDefault<IControlDataSystemFunction>(
                    ControlDataKind.SystemFunction).SystemFunction;

                bool checkNlst = false;
                if (sysFunction.HasValue)
                {
                    switch (sysFunction.Value)
                    {
                        // case SystemFunctionKind.TakeMovementTakeoverFront: (other version)
                        // case SystemFunctionKind.TakeMovementTakeoverRear: (other version)
                        // case SystemFunctionKind.TakeMovementTakeoverBoth: (other version)
                        //     checkNlst = true;
                        //     break;
                    }
                }
                // A row is checked only when its system function selects it or the option is on.
                if (!checkNlst && !useNlstByOption)
                    continue;

                IControlDataEnums.KnittingSystem? systemInstruction = row.GetOrDefault<IControlDataKnittingSystem>(
                    ControlDataKind.KnittingSystem).KnittingSystemInstruction;
                // Becomes true only for S1 to S6. Any other value, or no value, makes the lookup
                // below try all configured systems instead.
                bool useSystemInstruction = false;
                if (systemInstruction.HasValue)
                {
                    switch (systemInstruction.Value)
                    {
                        case IControlDataEnums.KnittingSystem.S1:
                        case IControlDataEnums.KnittingSystem.S2:
                        case IControlDataEnums.KnittingSystem.S3:
                        case IControlDataEnums.KnittingSystem.S4:
                        case IControlDataEnums.KnittingSystem.S5:
                        case IControlDataEnums.KnittingSystem.S6:
                            useSystemInstruction = true;
                            break;
                    }
                }

                CarriageDirection? cdInstruction = row.GetOrDefault<IControlDataCarriageDirection>(
                    ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                // Only the two real travel directions count as an instruction. Anything else
                // leaves the lookup to try both directions.
                bool useCarriageDirectionInstruction = false;
                if (cdInstruction.HasValue)
                {
                    switch (cdInstruction.Value)
                    {
                        // Unknown and None are passed to the cam lookup as they are in the
                        // branches below.
                        // case CarriageDirection.Unknown: (other version)
                        case CarriageDirection.LeftToRight:
                        case CarriageDirection.RightToLeft:
                        // case CarriageDirection.None: (other version)
                            useCarriageDirectionInstruction = true;
                            break;
                    }
                }

                INeedleDataNeedleActionFront needleActionsFront =
                    row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                INeedleDataNeedleActionRear needleActionsRear =
                    row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                bool rowHasNlstFront = needleActionsFront.Occurrences.Any(
                    e => false /* e == NeedleActionId.NonLoopSunkenTuckWithLooping: other version */
                    || false /* e == NeedleActionId.NonLoopSunkenTuckWithoutLooping: other version */);
                bool rowHasNlstRear = needleActionsRear.Occurrences.Any(
                    e => false /* e == NeedleActionId.NonLoopSunkenTuckWithLooping: other version */
                    || false /* e == NeedleActionId.NonLoopSunkenTuckWithoutLooping: other version */);
                if (!rowHasNlstFront && !rowHasNlstRear)
                    continue;

                // A take-movement-takeover system function decides the beds: Both sets front and
                // rear. Without a takeover system function, the option falls back to the beds the
                // row actually uses.
                bool isNlstFrontOnly = false;
                bool isNlstRearOnly = false;
                if (checkNlst)
                {
                    isNlstFrontOnly = false /* sysFunction.Value == SystemFunctionKind.TakeMovementTakeoverFront: other version */
                        || false /* sysFunction.Value == SystemFunctionKind.TakeMovementTakeoverBoth: other version */;
                    isNlstRearOnly = false /* sysFunction.Value == SystemFunctionKind.TakeMovementTakeoverRear: other version */
                        || false /* sysFunction.Value == SystemFunctionKind.TakeMovementTakeoverBoth: other version */;
                }
                else if (useNlstByOption)
                {
                    // Under the option, the beds to check are exactly the beds whose needle
                    // actions use non-loop sunken tuck in this row.
                    isNlstFrontOnly = rowHasNlstFront;
                    isNlstRearOnly = rowHasNlstRear;
                }

                bool camFrontMissing = false;
                bool camRearMissing = false;
                // No cam anywhere on the machine marks both beds as missing, whatever beds the row
                // uses.
                if (!anyCamHasNoneLoopSunkenTuck)
                {
                    camFrontMissing = true;
                    camRearMissing = true;
                }
                else if (!useSystemInstruction && !useCarriageDirectionInstruction)
                {
                    bool anySysHasNoneLoopSunkenTuckFront = false;
                    bool anySysHasNoneLoopSunkenTuckRear = false;
                    for (int i = 0; i < numSystems; i++)
                    {
                        IControlDataEnums.KnittingSystem system = knittingSystems[i];
                        foreach (CarriageDirection carriageDirection in carriageDirections)
                        {
                            anySysHasNoneLoopSunkenTuckFront |= machine.Attrib.CamFunction.HasCamFunction(system,
                                IControlDataEnums.NeedleBed.Front, carriageDirection,
                                SysFunction.NonLoopSunkenTuck);
                            anySysHasNoneLoopSunkenTuckRear |= machine.Attrib.CamFunction.HasCamFunction(system,
                                IControlDataEnums.NeedleBed.Rear, carriageDirection,
                                SysFunction.NonLoopSunkenTuck);
                        }
                    }
                    // A bed is reported missing only if it was selected, the row actually uses it,
                    // and no lookup found the cam.
                    camFrontMissing = isNlstFrontOnly && rowHasNlstFront && !anySysHasNoneLoopSunkenTuckFront;
                    camRearMissing = isNlstRearOnly && rowHasNlstRear && !anySysHasNoneLoopSunkenTuckRear;
                }
                else if (!useSystemInstruction)
                {
                    bool anySysHasNoneLoopSunkenTuckFront = false;
                    bool anySysHasNoneLoopSunkenTuckRear = false;
                    for (int i = 0; i < numSystems; i++)
                    {
                        IControlDataEnums.KnittingSystem system = knittingSystems[i];
                        // Every configured system is tried, but only in the row's own carriage
                        // direction.
                        anySysHasNoneLoopSunkenTuckFront |= machine.Attrib.CamFunction.HasCamFunction(system,
                            IControlDataEnums.NeedleBed.Front, cdInstruction.Value,
                            SysFunction.NonLoopSunkenTuck);
                        anySysHasNoneLoopSunkenTuckRear |= machine.Attrib.CamFunction.HasCamFunction(system,
                            IControlDataEnums.NeedleBed.Rear, cdInstruction.Value,
                            SysFunction.NonLoopSunkenTuck);
                    }
                    camFrontMissing = isNlstFrontOnly && rowHasNlstFront && !anySysHasNoneLoopSunkenTuckFront;
                    camRearMissing = isNlstRearOnly && rowHasNlstRear && !anySysHasNoneLoopSunkenTuckRear;
                }
                else if (!useCarriageDirectionInstruction)
                {
                    bool anyCdHasNoneLoopSunkenTuckFront = false;
                    bool anyCdHasNoneLoopSunkenTuckRear = false;
                    foreach (CarriageDirection direction in carriageDirections)
                    {
                        anyCdHasNoneLoopSunkenTuckFront |= machine.Attrib.CamFunction.HasCamFunction(
                            systemInstruction.Value, IControlDataEnums.NeedleBed.Front, direction,
                            SysFunction.NonLoopSunkenTuck);
                        anyCdHasNoneLoopSunkenTuckRear |= machine.Attrib.CamFunction.HasCamFunction(
                            systemInstruction.Value, IControlDataEnums.NeedleBed.Rear, direction,
                            SysFunction.NonLoopSunkenTuck);
                    }
                    camFrontMissing = isNlstFrontOnly && rowHasNlstFront && !anyCdHasNoneLoopSunkenTuckFront;
                    camRearMissing = isNlstRearOnly && rowHasNlstRear && !anyCdHasNoneLoopSunkenTuckRear;
                }
                else
                {
                    // Both system and direction are fixed, so exactly one lookup per bed decides
                    // the result.
                    bool HasNoneLoopSunkenTuckFront = machine.Attrib.CamFunction.HasCamFunction(
                            systemInstruction.Value, IControlDataEnums.NeedleBed.Front, cdInstruction.Value,
                            SysFunction.NonLoopSunkenTuck);
                    bool HasNoneLoopSunkenTuckRear = machine.Attrib.CamFunction.HasCamFunction(
                            systemInstruction.Value, IControlDataEnums.NeedleBed.Rear, cdInstruction.Value,
                            SysFunction.NonLoopSunkenTuck);
                    camFrontMissing = isNlstFrontOnly && rowHasNlstFront && !HasNoneLoopSunkenTuckFront;
                    camRearMissing = isNlstRearOnly && rowHasNlstRear && !HasNoneLoopSunkenTuckRear;
                }

                // Messages are produced only for rows that name an explicit system; missing cams
                // on other rows leave the list and the flag untouched.
                if (useSystemInstruction && (camFrontMissing || camRearMissing))
                {
                    // Position at column index 0 of this row, used to locate the message in the
                    // pattern.
                    Position<uint> positionId = state.GetPositionIdsAtIndex(0, row.RowIndex);
                    searchSyntaxGenerator.SearchRowByIndex(row.RowIndex);
                    // Yields the enum member's name, for example "S3", as the system shown in the
                    // message.
                    string systemName = Enum.GetName(typeof(IControlDataEnums.KnittingSystem), systemInstruction.Value);
                    // When both beds are missing, the front marker wins and one message per row is
                    // added.
                    string needleBedId = camFrontMissing ? "v" : "^";
                    errorList.Add(new PRE_NoSysForNoneLoopSunkenTuckMessage(systemName, needleBedId, positionId));
                    // Once set, the flag stays true for the rest of the range; later rows still
                    // add their own messages.
                    error = true;
                }
            }

            // True if at least one message was added during this call. Entries already in the list
            // before the call do not affect the result.
            return error;
        }


        #endregion // ICheckPreCondition implementation        
    }
}
