/*
 * Decides whether a requested row may be placed in the current stroke as far as the presser foot
 * is concerned, and supplies index helpers over a row's needle data.
 * CheckAndDeterminePresserFootData chooses the check by the machine's presser foot type. For types
 * W and WK it runs, in order, a collision test against autarkic carriage movements already in the
 * stroke, a compatibility test of the row's W and E foot commands, and for WK a front-to-rear
 * collision test. A rejected row gets status NotPossible, sometimes with an error number, unless
 * the status is already Failed. The cam helpers read the CamFunctions and CamModifications tables,
 * indexed by system, needle bed, direction and function or modification, while the first-index
 * helpers scan a cached row and shift rear results for racking.
 */
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;
using CarriageDirection = Phx.Components.Data.PatternData.State.CarriageDirection;
using KnittingSystem = Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem;

namespace Phx.Components.Technic
{
    internal partial class ProcessingOfOneRow
    {
        /// <summary>
        /// True as soon as one of systems 0 to sysCount-1 has the function in CamFunctions for this
        /// bed and direction. With sysCount 0 or less the loop does not run and the result is
        /// false.
        /// </summary>
        private static bool CanAnySystemKnitNeedleAction(int sysCount, int needleBed, int direction, int sysFunction, StrokeGenGlobAccessor globAccessor)
        {
            for (var sys = 0; sys < sysCount; sys++)
            {
                if (globAccessor.McConfigData.CamFunctions[sys, needleBed, direction, sysFunction])
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Counterpart of the check above: true as soon as one of the first sysCount systems lacks
        /// the function. Both helpers return false for sysCount 0, so on an empty range they are
        /// not each other's negation.
        /// </summary>
        private static bool IsAnySystemWithoutFunction(int sysCount, int needleBed, int direction, int sysFunction, StrokeGenGlobAccessor globAccessor)
        {
            for (var sys = 0; sys < sysCount; sys++)
            {
                if (globAccessor.McConfigData.CamFunctions[sys, needleBed, direction, sysFunction] == false)
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Same any-system scan as CanAnySystemKnitNeedleAction, but over CamModifications with a
        /// modification index in the last position.
        /// </summary>
        public static bool CanAnySystemKnitCamModification(int sysCount, int needleBed, int direction, int sysModification, StrokeGenGlobAccessor globAccessor)
        {
            for (var sys = 0; sys < sysCount; sys++)
            {
                if (globAccessor.McConfigData.CamModifications[sys, needleBed, direction, sysModification])
                {
                    return true;
                }
            }

            return false;

        }

        /// <summary>
        /// Returns the first needle index on the chosen bed whose action is searchNa; only Not and
        /// Tuck are searched, and for any other action the index stays -1 and ends as 0. With
        /// notSunken the Tuck search only counts needles whose system modification flags include
        /// NotSunken. Not found and found at needle 0 both return 0, so a caller cannot tell them
        /// apart from the result alone.
        /// </summary>
        private static int GetFirstIndexOfNeedleAction(NeedleActionId searchNa, bool front, RowDataCache cacheRow, int needleCount, bool notSunken = false)
        {
            // -1 means nothing found until the racking shift and the clamp at the end turn it into
            // the returned value.
            var firstIndex = -1;

            INeedleDataNeedleAction searchArea;
            // Stays null unless notSunken is set; only the Tuck branch reads it, and then through
            // the null-forgiving operator.
            INeedleDataBase<SystemModificationKind> dataMasking = null;

            if (true /* other version: searchNa != NeedleActionId.Drop */)
            {
                // front picks the front needle actions and the front system modification data,
                // otherwise the rear ones are used.
                if (front)
                {
                    searchArea = cacheRow.NeedleActionsFront;
                    if (notSunken)
                    {
                        dataMasking = cacheRow.Row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
                    }
                }
                else
                {
                    searchArea = cacheRow.NeedleActionsRear;
                    if (notSunken)
                    {
                        dataMasking = cacheRow.Row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
                    }
                }
            }
            else
            {
                if (front)
                {
                    searchArea = cacheRow.NeedleActionsRear;
                    if (notSunken)
                    {
                        dataMasking = cacheRow.Row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
                    }
                }
                else
                {
                    searchArea = cacheRow.NeedleActionsFront;
                    if (notSunken)
                    {
                        dataMasking = cacheRow.Row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
                    }
                }
            }

            // other version: the Drop search (another version's needle actions)
            // if (searchNa == NeedleActionId.Drop)
            // {
            //     for (int i = 0; i < needleCount; i++)
            //     {
            //         var na = searchArea[i];
            //         // Hook counts as a drop hit too, so the search stops at whichever of the two
            //         // comes first.
            //         if (na == NeedleActionId.Drop || na == NeedleActionId.Hook)
            //         {
            //             firstIndex = i;
            //         }

            //         if (firstIndex >= 0)
            //         {
            //             break;
            //         }
            //     }
            // }

            if (searchNa == NeedleActionId.Not)
            {
                // Stops at the first Not: the index is set and the next test breaks, so a later
                // match never overwrites it.
                for (int i = 0; i < needleCount; i++)
                {
                    if (searchArea[i] == NeedleActionId.Not)
                    {
                        firstIndex = i;
                    }

                    if (firstIndex >= 0)
                    {
                        break;
                    }
                }
            }

            // other version: the Kick search (another version's needle actions)
            // if (searchNa == NeedleActionId.Kick)
            // {
            //     for (int i = 0; i < needleCount; i++)
            //     {
            //         var na = searchArea[i];
            //         switch (na)
            //         {
            //             // Kick covers every kick or forward variant, including the ones combined
            //             // with transfer or reverse.
            //             case NeedleActionId.Kick:
            //             case NeedleActionId.KickXfer:
            //             case NeedleActionId.Fwd:
            //             case NeedleActionId.KickRev:
            //             case NeedleActionId.FwdRev:
            //                 firstIndex = i;
            //                 break;
            //         }
            //         if (firstIndex >= 0)
            //         {
            //             break;
            //         }
            //     }
            // }

            // other version: the Rev search (another version's needle actions)
            // if (searchNa == NeedleActionId.Rev)
            // {
            //     for (int i = 0; i < needleCount; i++)
            //     {
            //         if (searchArea[i] == NeedleActionId.Rev)
            //         {
            //             firstIndex = i;
            //         }

            //         if (firstIndex >= 0)
            //         {
            //             break;
            //         }
            //     }
            // }

            // other version: the Tw search (another version's needle actions)
            // if (searchNa == NeedleActionId.Tw)
            // {
            //     for (int i = 0; i < needleCount; i++)
            //     {
            //         if (searchArea[i] == NeedleActionId.Tw)
            //         {
            //             firstIndex = i;
            //         }

            //         if (firstIndex >= 0)
            //         {
            //             break;
            //         }
            //     }
            // }

            if (searchNa == NeedleActionId.Tuck)
            {
                if (notSunken)
                {
                    // This scan runs over the length of the modification data rather than over
                    // needleCount.
                    for (int i = 0; i < dataMasking!.Length; i++)
                    {
                        // A needle counts only if its NotSunken bit is set and its action is Tuck.
                        // Example: Tuck at needles 1 and 4, NotSunken set only at 4, gives 4.
                        if ((dataMasking[i] & SystemModificationKind.NotSunken) != 0)
                        {
                            var na = searchArea[i];
                            switch (na)
                            {
                                case NeedleActionId.Tuck:
                                // other version: case NeedleActionId.TuckFwd:
                                // other version: case NeedleActionId.TuckFwdBypass:
                                    firstIndex = i;
                                    break;
                            }
                        }
                        if (firstIndex >= 0)
                        {
                            break;
                        }
                    }
                }
                else
                {
                    // Without the mask every needle below needleCount is a candidate, and the
                    // first Tuck wins.
                    for (int i = 0; i < needleCount; i++)
                    {
                        var na = searchArea[i];
                        switch (na)
                        {
                            case NeedleActionId.Tuck:
                            // other version: case NeedleActionId.TuckFwd:
                            // other version: case NeedleActionId.TuckFwdBypass:
                                firstIndex = i;
                                break;
                        }
                        if (firstIndex >= 0)
                        {
                            break;
                        }
                    }
                }
            }

            // other version: the DropCut search (another version's needle actions)
            // if (searchNa == NeedleActionId.DropCut)
            // {
            //     if (notSunken)
            //     {
            //         for (int i = 0; i < dataMasking!.Length; i++)
            //         {
            //             if ((dataMasking[i] & SystemModificationKind.NotSunken) != 0)
            //             {
            //                 var na = searchArea[i];
            //                 // HookCut is treated the same as DropCut.
            //                 if (na == NeedleActionId.DropCut || na == NeedleActionId.HookCut)
            //                 {
            //                     firstIndex = i;
            //                 }
            //             }
            //             if (firstIndex >= 0)
            //             {
            //                 break;
            //             }
            //         }
            //     }
            //     else
            //     {
            //         for (int i = 0; i < needleCount; i++)
            //         {
            //             var na = searchArea[i];
            //             if (na == NeedleActionId.DropCut || na == NeedleActionId.HookCut)
            //             {
            //                 firstIndex = i;
            //             }
            //             if (firstIndex >= 0)
            //             {
            //                 break;
            //             }
            //         }
            //     }
            // }

            if (!front && cacheRow.RackingRearNeedles.HasValue)
            {
                // Rear positions are shifted back by the racking offset. Example: first rear Tuck
                // at needle 10 with RackingRearNeedles 3 gives 7; at needle 2 it gives -1, which
                // the next step raises to 0.
                firstIndex = firstIndex - cacheRow.RackingRearNeedles.Value;
            }

            // Every negative result, including the -1 of a failed search, becomes 0.
            if (firstIndex < 0)
            {
                firstIndex = 0;
            }

            return firstIndex;
        }

        /// <summary>
        /// Returns the lowest needle index where either bed has Not or Tuck, or -1 when cacheRow is
        /// null or no needle matches. Unlike the other first-index helpers it applies no racking
        /// shift and no clamp to 0, so -1 reaches the caller.
        /// </summary>
        private static int GetFirstIndexOfNeedleSelection(RowDataCache cacheRow, int needleCount)
        {
            int firstIndex = -1;

            if (cacheRow == null)
            {
                return firstIndex;
            }

            INeedleDataNeedleAction searchAreaFront = cacheRow.NeedleActionsFront;
            INeedleDataNeedleAction searchAreaRear = cacheRow.NeedleActionsRear;

            for (int i = 0; i < needleCount; i++)
            {
                // At each index the front bed is tested before the rear one, and the rear is read
                // only while nothing has been found. Example: front Not at 5 and rear Tuck at 3
                // returns 3, because index 3 is reached first.
                switch (searchAreaFront[i])
                {
                    case NeedleActionId.Not:
                    // other version: case NeedleActionId.Kick:
                    // other version: case NeedleActionId.KickXfer:
                    // other version: case NeedleActionId.Fwd:
                    case NeedleActionId.Tuck:
                    // other version: case NeedleActionId.Drop:
                    // other version: case NeedleActionId.DropCut:
                    // other version: case NeedleActionId.HookCut:
                    // other version: case NeedleActionId.Hook:
                    // other version: case NeedleActionId.KickRev:
                    // other version: case NeedleActionId.TuckFwd:
                    // other version: case NeedleActionId.TuckFwdBypass:
                    // other version: case NeedleActionId.FwdRev:
                        firstIndex = i;
                        break;
                }

                if (firstIndex < 0)
                {
                    switch (searchAreaRear[i])
                    {
                        case NeedleActionId.Not:
                        // other version: case NeedleActionId.Kick:
                        // other version: case NeedleActionId.KickXfer:
                        // other version: case NeedleActionId.Fwd:
                        case NeedleActionId.Tuck:
                        // other version: case NeedleActionId.Drop:
                        // other version: case NeedleActionId.DropCut:
                        // other version: case NeedleActionId.HookCut:
                        // other version: case NeedleActionId.Hook:
                        // other version: case NeedleActionId.KickRev:
                        // other version: case NeedleActionId.TuckFwd:
                        // other version: case NeedleActionId.TuckFwdBypass:
                        // other version: case NeedleActionId.FwdRev:
                            firstIndex = i;
                            break;
                    }
                }

                if (firstIndex >= 0)
                {
                    break;
                }
            }

            return firstIndex;
        }

        /// <summary>
        /// Returns the first needle whose system modification flags share any bit with searchData,
        /// so a combined mask matches a needle carrying only one of its flags. The rear result gets
        /// the same racking shift and clamping to 0 as GetFirstIndexOfNeedleAction.
        /// </summary>
        private static int GetFirstIndexOfSystemModificationKind( SystemModificationKind searchData, bool front, RowDataCache cacheRow, int needleCount)
        {
            int firstIndex = -1;

            INeedleDataBase<SystemModificationKind> searchArea;

            if (front)
            {
                searchArea = cacheRow.Row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
            }
            else
            {
                searchArea = cacheRow.Row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);
            }

            for (int i = 0; i < needleCount; i++)
            {
                // Bitwise test: with searchData NotSunken, a needle flagged NotSunken together
                // with other kinds still matches.
                if ((searchArea[i] & searchData) != 0)
                {
                    firstIndex = i;
                    break;
                }
            }

            if (!front && cacheRow.RackingRearNeedles.HasValue)
            {
                firstIndex = firstIndex - cacheRow.RackingRearNeedles.Value;
            }

            if (firstIndex < 0)
            {
                firstIndex = 0;
            }

            return firstIndex;
        }

        /// <summary>
        /// Entry point of the presser foot check. Types W and WK share one path, type S has its
        /// own, and for any other type the row is accepted without a check. False means the row
        /// cannot go into the current stroke now.
        /// </summary>
        internal static bool CheckAndDeterminePresserFootData(ref RequestedParameters request, StrokeGenGlobAccessor globAccessor,
                                                              ProcessingAndErrorState processingAndErrorStatus, ProcessStateData processStateAttribs, OptimState state,
                                                              List<StrokeRowModificationInfo> strokeRowModificationInfoList)
        {
            switch (globAccessor.McConfigData.MachineData.Attrib.System.PresserFootType)
            {
                case Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW:
                case Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK:
                    {
                        return CheckAndDeterminePresserFootDataW(ref request, globAccessor, processingAndErrorStatus, processStateAttribs,
                                                                         state, strokeRowModificationInfoList);
                    }
                case Phx.Components.Data.PatternData.Machine.PresserFootType.TypeS:
                    {
                        return CheckAndDeterminePresserFootDataS(ref request, globAccessor, processingAndErrorStatus, processStateAttribs,
                                                                         state, strokeRowModificationInfoList);
                    }
                default:
                    {
                        return true;
                    }
            }
        }

        /// <summary>
        /// Returning false means the row is not placed in this stroke. The status becomes NotPossible
        /// unless it is already Failed, so the row can be tried again later instead of being
        /// rejected.
        /// </summary>
        internal static bool CheckAndDeterminePresserFootDataW(ref RequestedParameters request, StrokeGenGlobAccessor globAccessor,
                                                              ProcessingAndErrorState processingAndErrorStatus, ProcessStateData processStateAttribs, OptimState state,
                                                              List<StrokeRowModificationInfo> strokeRowModificationInfoList)
        {
            var currentRow = globAccessor.PatternCache.Get(request.RowIndex);

            // The autarkic collision test runs only for knit rows when the current stroke already
            // holds final autarkic rows. This also ensures CurrentStroke is non-null inside that
            // test, which reads it without a check. The three checks run in order and the first
            // rejection ends the method.
            if (currentRow.IsKnitRow && state.CurrentStroke != null && state.CurrentStroke.GetCountFinalAutarcicRows() > 0
                && IsCollisionPresserFoodWithAutarkicMovement(request, globAccessor, processingAndErrorStatus, processStateAttribs, state, currentRow))
            {
                // Here a null status is left unchanged, while the two later rejections set
                // NotPossible even when the status is null.
                if (processingAndErrorStatus.Status != null && processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                }
                return false;
            }

            if (!IsPresserFoodCommandCompatibleWithRowTypeW(request, globAccessor, processingAndErrorStatus,
                                                            processStateAttribs, state, currentRow, strokeRowModificationInfoList))
            {
                if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                }
                return false;
            }

            // The front-to-rear collision test is asked only on type WK machines; W machines skip
            // it.
            if (globAccessor.McConfigData.MachineData.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK
                && IsNecessaryToAvoidPresserCollisionFrontToRear(request, globAccessor, processingAndErrorStatus,
                                                                           processStateAttribs, state, currentRow))
            {
                if (processingAndErrorStatus.Status != ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                }
                return false;
            }
            return true;
        }

        internal static bool CheckAndDeterminePresserFootDataS(ref RequestedParameters request, StrokeGenGlobAccessor globAccessor,
                                                              ProcessingAndErrorState processingAndErrorStatus, ProcessStateData processStateAttribs, OptimState state,
                                                              List<StrokeRowModificationInfo> strokeRowModificationInfoList)
        {
            // Reads the S-type presser foot control data of the requested row. Each exit returns
            // true and none touches processingAndErrorStatus, so for S machines this check does
            // not hold a row back.
            var builder = globAccessor.PatternCache.Get(request.RowIndex).ControlDataPresserFootS;

            if (builder.PresserFootInstruction == null ||
                true /* other version: builder.PresserFootInstruction != PresserFootS.NoRequest &&
                builder.PresserFootInstruction != PresserFootS.RequestLeft &&
                builder.PresserFootInstruction != PresserFootS.RequestRight */)
                return true;

            if (request.CarriageDir != CarriageDirection.RightToLeft &&
                request.CarriageDir != CarriageDirection.LeftToRight)
                return true;

            if (request.KnitSys < KnittingSystem.S1 ||
                request.KnitSys > KnittingSystem.S6)
                return true;

            return true;
        }

        /// <summary>
        /// Builds a PresserFootRowInformation from the row's W and E foot commands, the kind of the
        /// row and the previous row in the current stroke, lets DeterminePresserFootTypeAndSideW
        /// and E refine it, and asks PuStrokeGeneration whether it fits the carriage configuration.
        /// Returns true when it fits or when no check applies.
        /// </summary>
        private static bool IsPresserFoodCommandCompatibleWithRowTypeW(RequestedParameters request, StrokeGenGlobAccessor globAccessor,
                                                                     ProcessingAndErrorState processingAndErrorStatus, ProcessStateData processStateAttribs, OptimState state, RowDataCache cacheRow,
                                                                     List<StrokeRowModificationInfo> strokeRowModificationInfoList)
        {
            PresserFootRowInformation presserFootRowInformation = new PresserFootRowInformation();

            // Rows where both feet are automatic, and requests outside systems S1 to S6, need no
            // check.
            if (cacheRow.ControlDataPresserFootW.IsAuto && cacheRow.ControlDataPresserFootE.IsAuto)
                return true;

            if (!request.IsSystemS1ToS6())
                return true;

            // Direction and system are what the compatibility test checks; RequestedSystem may be
            // replaced later while other systems are tried.
            presserFootRowInformation.RequestedDirection = request.CarriageDir;
            presserFootRowInformation.RequestedSystem = request.KnitSys;
            presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootW = !cacheRow.ControlDataPresserFootW.IsAuto;
            presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootE = !cacheRow.ControlDataPresserFootE.IsAuto;

            // A type or side is taken over only for a foot that is not automatic. Otherwise it is
            // Undefined (side Automatic), even when a value is set.
            if (cacheRow.ControlDataPresserFootW.PresserFootType != null && presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootW)
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = (PresserFootTypeKind)cacheRow.ControlDataPresserFootW.PresserFootType;
            }
            else
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = PresserFootTypeKind.Undefined;
            }
            if (cacheRow.ControlDataPresserFootE.PresserFootType != null && presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootE)
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow = (PresserFootTypeKind)cacheRow.ControlDataPresserFootE.PresserFootType;
            }
            else
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow = PresserFootTypeKind.Undefined;
            }

            if (cacheRow.ControlDataPresserFootW.SystemSide != null && presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootW)
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = (PresserFootSystemSide)cacheRow.ControlDataPresserFootW.SystemSide;
            }
            else
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.Automatic;
            }
            if (cacheRow.ControlDataPresserFootE.SystemSide != null && presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootE)
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = (PresserFootSystemSide)cacheRow.ControlDataPresserFootE.SystemSide;
            }
            else
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = PresserFootSystemSide.Automatic;
            }

            // Kind flags of the current row: transfer and cast-off or loop-sink rows share one
            // flag, front and rear split stitches another.
            presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow = cacheRow.IsTransferRow || cacheRow.IsCastOffLoopSinkRow;
            presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow = cacheRow.HasFrontSplitStitch || cacheRow.HasRearSplitStitch;
            presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow = cacheRow.IsKnitRow;
            presserFootRowInformation.presserFootInputDataOfTechnicRow.isInlayFunctionOfRow = cacheRow.HasWeft;

            // The previous stroke row is looked up only when the row would join the current
            // stroke, that stroke already has rows, and it runs in the requested carriage
            // direction.
            bool needNewStroke = IsNewStrokeRequired(state, ref request, globAccessor, null, true);

            RowDataCache? cachePrevStrokeRow = null;
            if (!needNewStroke && state.CurrentStroke != null && state.CurrentStroke.StrokeRows.Any())
            {
                if (request.CarriageDir == state.CurrentStroke.CarrDirection)
                {
                    // Walks back from the newest stroke row, skipping autarkic and vertical
                    // movements, and takes the first other row. If that row has no RowId the
                    // search stops with no previous row instead of looking further back.
                    for (int strokeIndex = state.CurrentStroke.StrokeRows.Count - 1; strokeIndex >= 0; strokeIndex--)
                    {
                        var strokeRow = state.CurrentStroke.StrokeRows[strokeIndex];
                        if (!strokeRow.IsAutarcMovementOrVertical())
                        {
                            if (strokeRow.StrokeRowExistingRowData.RowId == null)
                            {
                                break;
                            }

                            // The stroke row keeps a RowId, which is mapped to a pattern cache
                            // index before the cached row data can be read.
                            var indexPrevRow = globAccessor.PatternCache.GetRowIndex((uint)strokeRow.StrokeRowExistingRowData.RowId);
                            cachePrevStrokeRow = globAccessor.PatternCache.Get(indexPrevRow);
                            break;
                        }
                    }
                }
            }

            // Without a previous row all three previous-row flags are false, the same as at the
            // start of a stroke.
            if (cachePrevStrokeRow != null)
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingPrevStrokeRow =
                                          cachePrevStrokeRow.IsTransferRow || cachePrevStrokeRow.IsCastOffLoopSinkRow;
                presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitPrevStrokeRow =
                                          cachePrevStrokeRow.HasFrontSplitStitch || cachePrevStrokeRow.HasRearSplitStitch;
                presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitPrevStrokeRow = cachePrevStrokeRow.IsKnitRow;
            }
            else
            {
                presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingPrevStrokeRow = false;
                presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitPrevStrokeRow = false;
                presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitPrevStrokeRow = false;
            }

            // Each non-automatic foot is refined by its own Determine method, which gets
            // presserFootRowInformation by reference and may set the status. A Failed or
            // NotPossible status after W stops before E is looked at.
            if (!cacheRow.ControlDataPresserFootW.IsAuto)
            {
                DeterminePresserFootTypeAndSideW(ref request, globAccessor, processingAndErrorStatus,
                                                                    processStateAttribs,
                                                                    state, strokeRowModificationInfoList, ref presserFootRowInformation, cacheRow);

                if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed ||
                    processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.NotPossible)
                {
                    return false;
                }
            }

            if (!cacheRow.ControlDataPresserFootE.IsAuto)
            {
                DeterminePresserFootTypeAndSideE(ref request, globAccessor, processingAndErrorStatus,
                                                                    processStateAttribs,
                                                                    state, strokeRowModificationInfoList, ref presserFootRowInformation, cacheRow);

                if (processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed ||
                    processingAndErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.NotPossible)
                {
                    return false;
                }
            }

            // Final compatibility test for the requested system and direction; any status other
            // than Ok rejects the row in one of the ways below.
            if (globAccessor.PuStrokeGeneration.IsPresserFootCompatibleWithRowData(presserFootRowInformation, globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration).Status != ProcessingAndErrorState.ProcessingStatus.Ok)
            {
                // A row that fixes its own system within S1 to S6 and its carriage direction
                // cannot move to another system, so the mismatch is reported with an error number
                // and the row id.
                if (cacheRow.KnitSys != null && cacheRow.KnitSys >= KnittingSystem.S1 && cacheRow.KnitSys <= KnittingSystem.S6
                    && cacheRow.CarriageDirectionInRow != null)
                {
                    processingAndErrorStatus.Status  = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootCommandNotCompatibleWithMachineConfiguration;
                    processingAndErrorStatus.RowId = request.RowId;
                    return false;
                }

                // Otherwise other systems up to MaxUsableKnitSys are tried. If one fits, the row
                // is only deferred (NotPossible), so it can go on that system. RequestedSystem is
                // left pointing at the system that was tried.
                for (KnittingSystem accessoryKnitSys = KnittingSystem.S1; (int)accessoryKnitSys <= globAccessor.McConfigData.MaxUsableKnitSys; accessoryKnitSys++)
                {
                    if (accessoryKnitSys != request.KnitSys)
                    {
                        presserFootRowInformation.RequestedSystem = accessoryKnitSys;
                        if (globAccessor.PuStrokeGeneration.IsPresserFootCompatibleWithRowData(presserFootRowInformation, globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration).Status == ProcessingAndErrorState.ProcessingStatus.Ok)
                        {
                            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                            return false; 
                        }
                    }
                }

                // No other system fits. A row with a fixed carriage direction is reported with the
                // error number; a row without one is only deferred, with no error number set.
                if (cacheRow.CarriageDirectionInRow != null)
                {
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootCommandNotCompatibleWithMachineConfiguration;
                    processingAndErrorStatus.RowId = request.RowId;
                    return false;
                }
                else
                {
                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Detects whether the W foot of the requested row would collide with an autarkic yarn
        /// carrier movement at the end of the current stroke. Expects state.CurrentStroke to be
        /// non-null, which the caller checks. Only W and WK machines, requests that are neither
        /// autarkic nor vertical nor on S0, and rows whose W foot is not automatic are examined.
        /// </summary>
        private static bool IsCollisionPresserFoodWithAutarkicMovement(RequestedParameters request, StrokeGenGlobAccessor globAccessor,
                                                              ProcessingAndErrorState processingAndErrorStatus, ProcessStateData processStateAttribs, OptimState state, RowDataCache cacheRow)
        {
            if (globAccessor.McConfigData.MachineData.Attrib.System.PresserFootType != Phx.Components.Data.PatternData.Machine.PresserFootType.TypeW &&
                globAccessor.McConfigData.MachineData.Attrib.System.PresserFootType != Phx.Components.Data.PatternData.Machine.PresserFootType.TypeWK)
                return false;

            if (request.IsAutarcMovementOrVertical() || request.IsSystemS0() || cacheRow.ControlDataPresserFootW.IsAuto)
                return false;

            // Walks back over stroke rows; rows without a RowIndex are passed over. The walk ends
            // at the first row with a RowIndex that is not an autarkic movement or has no carriage
            // direction.
            for (int strokeRowIndex = (int)(state.CurrentStroke.StrokeRows.Count - 1); strokeRowIndex >= 0; strokeRowIndex--)
            {
                var strokeRow = state.CurrentStroke.StrokeRows[strokeRowIndex];
                if (strokeRow.RowIndex != null)
                {
                    if (!strokeRow.IsAutarcMovement())
                        break;

                    if (strokeRow.CarrDirection == null)
                        break;

                    if (strokeRow.RowIndex == null)
                        break;

                    // Only an autarkic movement opposite to the request matters: LeftToRightYCA
                    // against a RightToLeft request, or RightToLeftYCA against LeftToRight.
                    if ((strokeRow.CarrDirection == CarriageDirection.LeftToRightYCA && request.CarriageDir == CarriageDirection.RightToLeft)
                        || (strokeRow.CarrDirection == CarriageDirection.RightToLeftYCA && request.CarriageDir == CarriageDirection.LeftToRight))
                    {
                        // RowIndex is known to be non-null here, so the cast only unwraps the
                        // nullable value.
                        var row = globAccessor.PatternCache.Get((uint)strokeRow.RowIndex!);

                        bool ycColorKeysOverlap = false; // the presser food may only be moved if the Yarn corlor Keys are different
                        // Compares every yarn carrier colour key of the autarkic row with every
                        // key of the requested row; one shared key is enough.
                        foreach (var ycOtherRow in row.ControlDataYcs)
                        {
                            foreach (var ycCurrentRow in cacheRow.ControlDataYcs)
                            {
                                if (ycOtherRow.YcColorKey.Key == ycCurrentRow.YcColorKey.Key)
                                {
                                    ycColorKeysOverlap = true;
                                    break;
                                }
                            }
                            if (ycColorKeysOverlap)
                                break;
                        }

                        // With no shared key this autarkic row is ignored and the walk continues
                        // to older stroke rows.
                        if (ycColorKeysOverlap)
                        {
                            for (int strokeRowIndexKnit = (int)(strokeRowIndex - 1); strokeRowIndexKnit >= 0; strokeRowIndexKnit--) // search the first Row, that is not a auto-row
                            {
                                if (!state.CurrentStroke.StrokeRows[strokeRowIndexKnit].IsAutarcMovementOrVertical())
                                {
                                    // The nearest earlier row that is neither autarkic nor
                                    // vertical decides. Example with request S3: a row on S3 or
                                    // higher gives false, a row on S2 gives true, a row on S1
                                    // gives false.
                                    if (state.CurrentStroke.StrokeRows[strokeRowIndexKnit].KnitSystem >= request.KnitSys)
                                    {
                                        return false;
                                    }
                                    else if (state.CurrentStroke.StrokeRows[strokeRowIndexKnit].KnitSystem >= (request.KnitSys - 1))
                                    {
                                        return true; // system 1+2 try to avoid overlapping
                                    }
                                    else return false;
                                }
                            }
                        }
                    }
                }
            }
            // Also reached when a matching movement had shared keys but no earlier knit row exists
            // in the stroke.
            return false;
        }
    }
}
