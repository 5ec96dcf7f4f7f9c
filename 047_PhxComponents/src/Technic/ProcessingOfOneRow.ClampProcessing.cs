/*
 * Handles yarn carriers that a pattern row sends to a clamp position, and builds extra strokes
 * that put them into the clamp. ProcessClampInstruction checks each carrier movement in the
 * requested row. It fails when the clamp on the carrier's side is not active, and otherwise can
 * queue the carrier in the shared CatchedUpJobsToExcetute dictionary, keyed by carrier, with the
 * origin row id as the value. CreateClampStrokes later drains that dictionary, one stroke at a
 * time per carriage direction, placing at most one clamp row per knitting system.
 * CanYcBeClampedNow decides whether a queued carrier may be clamped now, using direction,
 * split-stitch spacing, racking limits and yarn-crossing rules. CanSysReachYarnCarrierPosition
 * separately tests positions against the end-switch limits.
 */
namespace Phx.Components.Technic
{
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Technic.Messages;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Machine;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.TechnicStrokeGeneration;
    using SysMath = System.Math;

    /// <summary>
    /// class which contains functions to process one row
    /// </summary>
    internal partial class ProcessingOfOneRow
    {
        /// <summary>
        /// The system side of the deflector for the presser foot.
        /// </summary>
        internal enum SystemSideForPresserfootTypeDeflector
        {
            /// <summary>
            /// Deflector on the front side.
            /// </summary>
            SystemSideDeflectorFront = 0,

            /// <summary>
            /// Deflector on the rear side.
            /// </summary>
            SystemSideDeflectorRear = 1,

            /// <summary>
            /// Both sides are possible.
            /// </summary>
            SystemSideDeflectorBothSidePossible = 2
        }

        /// <summary>
        /// Processing Clamps.
        /// Check If yarn carrier is already in position or if it has to be moved.
        /// </summary>
        /// <param name="request">The RequestedParameters.</param>
        /// <param name="globAccessor">The StrokeGenGlobAccessor.</param>
        /// <param name="state">The optistate.</param>
        /// <param name="processingAndErrorStatus">The error state.</param>
        /// <param name="actStrokeRow">The stroke row data.</param>
        /// <returns>True if the processing fits, false otherwise.</returns>
        internal static bool ProcessClampInstruction(RequestedParameters request, StrokeGenGlobAccessor globAccessor, OptimState state, ProcessingAndErrorState processingAndErrorStatus, StrokeRowData actStrokeRow)
        {
            // Set to true only inside the branch under the `if (false ...)` test further down, and
            // read only there.
            bool clampingNotPossible = false;
            // Computed once per call; the collection-clamp path below reads it to decide whether
            // the per-system reachability table must be consulted.
            bool isSytemS1to6Used = request.IsSystemS1ToS6();
            // The pattern row is looked up by row index here, while the stroke row modifications
            // below refer to the row by its id.
            RowDataCache pattRow = globAccessor.PatternCache.Get(request.RowIndex);
            foreach (IControlDataYc ycData in pattRow.ControlDataYcs)
            {
                // Only carrier entries that move into a clamp position are handled; every other
                // carrier instruction in the row is ignored by this method.
                if (ycData.IsMovementToClampPos())
                {
                    // The RemoveClamp record is used as a marker. If the stroke row already holds
                    // an equal record, this carrier was handled in an earlier pass, and it is
                    // skipped so that no job or record is added twice.
                    StrokeRowModificationInfo mod = new StrokeRowModificationInfo(
                        RowModificationKind.RemoveClamp,
                        new StrokeRowModificationInfo.YcModInfo { ycColorKey = ycData.YcColorKey, usedYcDefinitionColorKey = ycData.UsedYcDefinitionColorKey, usedDesignColorKey = ycData.UsedDesignColorKey, refRowId = request.RowId });

                    if (!actStrokeRow.GetStrokeRowModificationInfo().Contains(mod))
                    {
                        var yarnCarrier = globAccessor.YcTable[ycData.YcColorKey];
                        // The four left base positions (L, LL, LLL, LLLL) select the left clamp;
                        // every other base position is treated as the right side.
                        bool leftBasePosition = yarnCarrier.BasePosition == BasePosition.L || yarnCarrier.BasePosition == BasePosition.LL || yarnCarrier.BasePosition == BasePosition.LLL || yarnCarrier.BasePosition == BasePosition.LLLL;
                        // Fails when clamping is switched off in the technic configuration, or
                        // when the clamp on the carrier's side is not active in the machine state.
                        // For example, a carrier with base position LL fails if IsClampLeftActive
                        // is false, even when the right clamp is active.
                        if (!globAccessor.TechnicConfigData.UseClamp || (leftBasePosition && !state.ProcStateData.McState.IsClampLeftActive) || (!leftBasePosition && !state.ProcStateData.McState.IsClampRightActive))
                        {
                            // The status, message and row id are written to the shared error
                            // object before returning. Carriers later in the row are not examined
                            // once one fails.
                            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_RowProcMachineCannotClamp;
                            processingAndErrorStatus.RowId = request.RowId;
                            return false;
                        }

                        if (false /* other version: ycData.Clamp == ClampInstruction.ClampYarnCarrier */)
                        {
                            if (!state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ContainsKey(ycData.YcColorKey))
                            {
                                if ((isSytemS1to6Used && (!globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[ycData.YcColorKey].LogicSystemsToClamp[(int)request.KnitSys] || clampingNotPossible || !CanYcBeClampedNow(state, ycData.YcColorKey, globAccessor, null, 0u, request.RowId)))
                                    || ((pattRow.HasFrontSplitStitch || pattRow.HasRearSplitStitch || pattRow.HasFrontDeliver || pattRow.HasRearDeliver || pattRow.HasFrontCastOff || pattRow.HasRearCastOff ||
                                    pattRow.IsDevoree2SystemBindingThread || pattRow.IsDevoree2SystemMotivThread || pattRow.IsDevoree1SystemFront || (pattRow.HasSystenFunctionKnittingOverSplitCurveFront)) && (!globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.IsMotorDrivenClamp && !globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CollectionClamp)))
                                {
                                    if (!IsAllowClampBecauseYarnCrossing(state, ycData.YcColorKey, globAccessor, null) && HasToDriveToSenBorder(state, ycData.YcColorKey, globAccessor))
                                    {
                                        StrokeRowModificationInfo mod2 = new StrokeRowModificationInfo(
                                            RowModificationKind.CreateSenBorder,
                                            new StrokeRowModificationInfo.YcModInfo { ycColorKey = ycData.YcColorKey, usedYcDefinitionColorKey = ycData.UsedYcDefinitionColorKey, usedDesignColorKey = ycData.UsedDesignColorKey, refRowId = request.RowId });
                                        if (!actStrokeRow.GetStrokeRowModificationInfo().Contains(mod2))
                                        {
                                            actStrokeRow.GetStrokeRowModificationInfo().Add(mod2);
                                        }
                                    }
                                    
                                    if (!state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ContainsKey(ycData.YcColorKey))
                                    {
                                        state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Add(ycData.YcColorKey, request.RowId);
                                    }
                                    StrokeRowModificationInfo mod1 = new StrokeRowModificationInfo(
                                        RowModificationKind.RemoveClamp,
                                        new StrokeRowModificationInfo.YcModInfo { ycColorKey = ycData.YcColorKey, usedYcDefinitionColorKey = ycData.UsedYcDefinitionColorKey, usedDesignColorKey = ycData.UsedDesignColorKey, refRowId = request.RowId });
                                    if (!actStrokeRow.GetStrokeRowModificationInfo().Contains(mod1))
                                    {
                                        actStrokeRow.GetStrokeRowModificationInfo().Add(mod1);
                                    }
                                }
                                else
                                {
                                    clampingNotPossible = true;
                                }
                            }
                        }
                        else
                        {
                            // With a collection clamp, a carrier is queued for a separate clamp
                            // stroke only when the S1 to S6 systems are in use and this row's
                            // knitting system cannot clamp it. In every other case, nothing is
                            // recorded here.
                            if (globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CollectionClamp)
                            {
                                if (isSytemS1to6Used && !globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[ycData.YcColorKey].LogicSystemsToClamp[(int)request.KnitSys])
                                {
                                    // The ContainsKey guard keeps the first origin row id when the
                                    // same carrier is requested again before its clamp stroke has
                                    // been created.
                                    if (!state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ContainsKey(ycData.YcColorKey))
                                    {
                                        state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Add(ycData.YcColorKey, request.RowId);
                                    }

                                    // The RemoveClamp record marks the carrier as handled for this
                                    // stroke row. The same record is what the Contains check at
                                    // the top of the loop looks for.
                                    StrokeRowModificationInfo mod4 = new StrokeRowModificationInfo(
                                        RowModificationKind.RemoveClamp,
                                        new StrokeRowModificationInfo.YcModInfo { ycColorKey = ycData.YcColorKey, usedYcDefinitionColorKey = ycData.UsedYcDefinitionColorKey, usedDesignColorKey = ycData.UsedDesignColorKey, refRowId = request.RowId });
                                    if (!actStrokeRow.GetStrokeRowModificationInfo().Contains(mod4))
                                    {
                                        actStrokeRow.GetStrokeRowModificationInfo().Add(mod4);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Reached when no carrier failed the clamp-availability check, whether or not anything
            // was queued.
            return true;
        }

        /// <summary>
        /// To check if the system can reach the YC for movement or clamping.
        /// </summary>
        /// <param name="systemNo">The system number.</param>
        /// <param name="carriageDir">The carriage direction.</param>
        /// <param name="startPositionNic32">The start position.</param>
        /// <param name="endPositionNic32">The position in 32nd needle.</param>
        /// <param name="mcConfig">the machine configuration</param>
        /// <param name="ycToCheck">The color key of the YC.</param>
        /// <param name="isWeft">If the YC knits a weft.</param>
        /// <param name="ycTable">The yarn carrier table.</param>
        /// <param name="ycMovementType">The YC movement type.</param>
        /// <returns>True If system can reach the start/end position, otherwise false.</returns>
        internal static bool CanSysReachYarnCarrierPosition(int systemNo, CarriageDirection carriageDir, int startPositionNic32, int endPositionNic32, StrokeGenMcConfigData mcConfig, Key16 ycToCheck, bool isWeft, ITableRefYc ycTable, YcMoveMentType ycMovementType = YcMoveMentType.ToNeedlePosition)
        {
            // Both end-switch limits are doubled before they are compared with the Nic32 positions
            // computed below. The limits then start at the table values and may be narrowed per
            // carrier.
            int lastLegalNic32DefinedByTableLeft = mcConfig.EndSwitchLeftNic * 2;
            int lastLegalNic32DefinedByTableRight = mcConfig.EndSwitchRightNic * 2;
            // Left to right, the system number indexes the offset table directly. Right to left,
            // the order is mirrored. For example, with MaxUsableKnitSys 6, system 2 becomes |2 -
            // 6| + 1 = 5, and system 6 becomes 1.
            int tableYcSysNo = systemNo;
            if (carriageDir == CarriageDirection.RightToLeft)
            {
                tableYcSysNo = SysMath.Abs(systemNo - mcConfig.MaxUsableKnitSys) + 1;
            }

            // With presser foot type S, only system 1 may move a carrier into the clamp; every
            // other system is rejected before any position is checked.
            if (ycMovementType == YcMoveMentType.ToClamp && mcConfig.MachineData.Attrib.System.PresserFootType == Phx.Components.Data.PatternData.Machine.PresserFootType.TypeS && systemNo != 1)
            {
                return false;
            }

            double clampWidthLeft = 0;
            double clampWidthRight = 0;
            // The clamp width margins stay 0 for needle-position moves and with a collection
            // clamp, so those checks use only the end-switch limits and engaging widths.
            if (ycMovementType == YcMoveMentType.ToClamp || ycMovementType == YcMoveMentType.OutOfClamp)
            {
                if (!mcConfig.MachineData.Attrib.Clamp.UsedConfig.CollectionClamp)
                {
                    // The pair of widths is chosen by the system distance; above 5.1 the wider
                    // pair applies.
                    if (mcConfig.MachineData.Attrib.System.SysDistance > 5.1)
                    {
                        clampWidthLeft = 80;
                        clampWidthRight = 86;
                    }
                    else
                    {
                        clampWidthLeft = 64;
                        clampWidthRight = 68;
                    }
                }

                // For U-plus-minus carriers, the legal range is narrowed on the side reached in
                // the current direction. Right to left, the left limit is raised; left to right,
                // the right limit is lowered, by the absolute engaging-width difference.
                if (ycTable[ycToCheck].YarnCarrierType == YcType.UPlusMinus)
                {
                    if (carriageDir == CarriageDirection.RightToLeft)
                    {
                        lastLegalNic32DefinedByTableLeft += SysMath.Abs(mcConfig.YcStaticPara[ycToCheck].DifferenceToDefaultEngagingWidthLeftNic32); // u distance must be added to the table value
                    }
                    else
                    {
                        lastLegalNic32DefinedByTableRight -= SysMath.Abs(mcConfig.YcStaticPara[ycToCheck].DifferenceToDefaultEngagingWidthRightNic32); // u distance must be added to the table value
                    }
                }

                // A carrier used as a weft narrows the range on the opposite side from the U
                // correction above, unless it is autarkic.
                if (isWeft && (ycTable[ycToCheck].YarnCarrierType != YcType.Autarkic)) // weft mix knitt mode, albatros car. must be moved for alle knitted wefts
                {
                    if (carriageDir == CarriageDirection.RightToLeft)
                    {
                        lastLegalNic32DefinedByTableRight -= SysMath.Abs(mcConfig.YcStaticPara[ycToCheck].CorrectionIfYcIsUsedAsWeftNic32);
                    }
                    else
                    {
                        lastLegalNic32DefinedByTableLeft += SysMath.Abs(mcConfig.YcStaticPara[ycToCheck].CorrectionIfYcIsUsedAsWeftNic32);
                    }
                }
            }

            // A position of 0 skips its check entirely, so callers can test only a start or only
            // an end position.
            if (carriageDir == CarriageDirection.RightToLeft)
            {
                if (startPositionNic32 != 0)
                {
                    // Example, right to left: start 5000, system offset 10 (5000 - 320), engaging
                    // width right 100 and clamp width left 64 give round(4580) - 64 = 4516. The
                    // move is rejected if that is below the left limit. Rounding happens before
                    // the clamp width is subtracted.
                    if ((int)SysMath.Round(startPositionNic32 - (mcConfig.KnitSystemOffset[tableYcSysNo - 1] * 32.0) - mcConfig.YcStaticPara[ycToCheck].EngagingWidthRightNic32) - clampWidthLeft < lastLegalNic32DefinedByTableLeft)
                    {
                        return false;
                    }
                }

                if (endPositionNic32 != 0)
                {
                    // The end position is shifted by the same offset, but the engaging width and
                    // the right clamp width are added. The result must not exceed the right limit.
                    if ((int)SysMath.Round(endPositionNic32 - (mcConfig.KnitSystemOffset[tableYcSysNo - 1] * 32.0) + mcConfig.YcStaticPara[ycToCheck].EngagingWidthRightNic32) + clampWidthRight > lastLegalNic32DefinedByTableRight)
                    {
                        return false;
                    }
                }
            }
            else
            {
                if (startPositionNic32 != 0)
                {
                    // Left to right, the roles swap: the start position plus the left engaging
                    // width and right clamp width is tested against the right limit.
                    if ((int)SysMath.Round(startPositionNic32 - (mcConfig.KnitSystemOffset[tableYcSysNo - 1] * 32.0) + mcConfig.YcStaticPara[ycToCheck].EngagingWidthLeftNic32) + clampWidthRight > lastLegalNic32DefinedByTableRight)
                    {
                        return false;
                    }
                }

                if (endPositionNic32 != 0)
                {
                    // The end position minus the left engaging width and left clamp width must not
                    // fall below the left limit.
                    if ((int)SysMath.Round(endPositionNic32 - (mcConfig.KnitSystemOffset[tableYcSysNo - 1] * 32.0) - mcConfig.YcStaticPara[ycToCheck].EngagingWidthLeftNic32) - clampWidthLeft < lastLegalNic32DefinedByTableLeft)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Create the clamp strokes.
        /// </summary>
        /// <param name="state">The optistate.</param>
        /// <param name="globAccessor">The StrokeGenGlobAccessor.</param>
        /// <param name="requestedRowUid">The row UID.</param>
        internal static void CreateClampStrokes(OptimState state, StrokeGenGlobAccessor globAccessor, uint requestedRowUid)
        {
            // Enumerable.Last throws on an empty sequence, so at least one finished stroke must
            // exist before this is called. A last stroke without a direction ends the method
            // without creating anything.
            CarriageDirection? dirOfLastStroke = state.FinishedStrokes.Last().CarrDirection;
            if (!dirOfLastStroke.HasValue)
            {
                return;
            }

            CarriageDirection opositeClampDir = dirOfLastStroke == CarriageDirection.RightToLeft ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;

            // Carriers clampable in the direction of the last stroke are handled first. Because
            // that direction matches the last stroke, the first loop iteration below inserts an
            // empty stroke in the opposite direction before clamping.
            if (AnyYcToClampInSeparateStrokeAvailable(state, globAccessor, dirOfLastStroke, requestedRowUid))
            {
                CreateClampStrokesInOneDirection(state, globAccessor, requestedRowUid, dirOfLastStroke.Value, opositeClampDir);
            }

            // The opposite direction is checked afresh, because the first pass removes carriers
            // from the job dictionary and adds strokes.
            if (AnyYcToClampInSeparateStrokeAvailable(state, globAccessor, opositeClampDir, requestedRowUid))
            {
                CreateClampStrokesInOneDirection(state, globAccessor, requestedRowUid, opositeClampDir, dirOfLastStroke.Value);
            }
        }

        /// <summary>
        /// Create the clamp strokes.
        /// </summary>
        /// <param name="state">The OptimState.</param>
        /// <param name="globAccessor">The StrokeGenGlobAccessor.</param>
        /// <param name="requestedRowUid">The row UID.</param>
        /// <param name="clampDir">The carriage direction where yc is clamped.</param>
        /// <param name="oppositeDir">The opossite carriage direction.</param>
        internal static void CreateClampStrokesInOneDirection(OptimState state, StrokeGenGlobAccessor globAccessor, uint requestedRowUid, CarriageDirection clampDir, CarriageDirection oppositeDir)
        {
            // This dictionary is shared with ProcessClampInstruction. CreateSeparateClampRow
            // removes each entry it turns into a clamp row, which is how the while loop makes
            // progress.
            CatchedUpJobs catchedUpJobs = state.ProcStateData.CatchedUpJobsToExcetute;
            while (AnyYcToClampInSeparateStrokeAvailable(state, globAccessor, clampDir, requestedRowUid))
            {
                CarriageDirection? dirOfLastStroke = state.FinishedStrokes.Last().CarrDirection;
                // A clamp stroke must run in clampDir. If the previous stroke already ran that
                // way, an empty stroke in the opposite direction is inserted first so that the
                // directions alternate.
                if (dirOfLastStroke.HasValue && dirOfLastStroke.Value == clampDir)
                {
                    RowProcessing.InsertEmptyStroke(state, requestedRowUid, globAccessor, oppositeDir);
                }

                state.StartStroke(clampDir);
                // Each system in the new stroke gets at most one clamp row. The first pass prefers
                // a carrier whose LastSystemToClamp is this system; the second pass falls back to
                // any carrier this system can reach.
                for (int systemNo = 1; systemNo <= globAccessor.McConfigData.MaxUsableKnitSys; systemNo++)
                {
                    bool created = false;
                    if (AnyYcToClampInSeparateStrokeAvailable(state, globAccessor, clampDir, requestedRowUid))
                    {
                        // The entries are copied with ToList because CreateSeparateClampRow
                        // removes the chosen entry from the dictionary being iterated.
                        foreach (KeyValuePair<Key16, uint> item in catchedUpJobs.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ToList())
                        {
                            if (CanYcBeClampedNow(state, item.Key, globAccessor, clampDir, item.Value, requestedRowUid))
                            {
                                if (globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.Key].LastSystemToClamp == systemNo)
                                {
                                    CreateSeparateClampRow(state, globAccessor, item, clampDir, systemNo, requestedRowUid);
                                    created = true;
                                    break;
                                }
                            }
                        }

                        if (!created)
                        {
                            foreach (KeyValuePair<Key16, uint> item in catchedUpJobs.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.ToList())
                            {
                                if (CanYcBeClampedNow(state, item.Key, globAccessor, clampDir, item.Value, requestedRowUid))
                                {
                                    // Here the reachability array is indexed by the system number
                                    // itself, and the first clampable carrier that this system can
                                    // reach is taken.
                                    if (globAccessor.McConfigData.YcClampAndParkSystemReachabilityDict[item.Key].LogicSystemsToClamp[systemNo])
                                    {
                                        CreateSeparateClampRow(state, globAccessor, item, clampDir, systemNo, requestedRowUid);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }

                // Every iteration finishes the stroke it started, even if no system received a
                // clamp row.
                state.FinishStroke();
            }
        }

        /// <summary>
        /// Create a separate clamp row
        /// </summary>
        /// <param name="state">The optistate.</param>
        /// <param name="globAccessor">The StrokeGenGlobAccessor.</param>
        /// <param name="item">The key value pair of row information.</param>
        /// <param name="clampDirection">The clamp direction.</param>
        /// <param name="systemNo">The system number.</param>
        /// <param name="requestedRowUid">The row UID to process.</param>
        private static void CreateSeparateClampRow(OptimState state, StrokeGenGlobAccessor globAccessor, KeyValuePair<Key16, uint> item, CarriageDirection clampDirection, int systemNo, uint requestedRowUid)
        {
            StrokeRowData newRow = new StrokeRowData();
            RowDataCache sourceRowData = globAccessor.PatternCache.Get(item.Value);
            IControlDataYc ycControlData = null;
            // The loop looks for the carrier's control data in the origin row. ycControlData is
            // reset to null after each non-matching entry, so it is non-null after the loop only
            // when a match was found.
            for (int e = 0; e < sourceRowData.ControlDataYcs.Count; e++)
            {
                ycControlData = sourceRowData.ControlDataYcs.GetAt(e);
                if (ycControlData.YcColorKey.Key == item.Key.Key)
                {
                    break;
                }

                ycControlData = null;
            }

            StrokeRowModificationInfo modInfo;

            // When the origin row has no entry for the carrier, the carrier key itself is used as
            // the definition and design key.
            if (ycControlData != null)
            {
                modInfo = new StrokeRowModificationInfo(
                    RowModificationKind.CreateClamp,
                    new StrokeRowModificationInfo.YcModInfo { ycColorKey = item.Key, usedYcDefinitionColorKey = ycControlData.UsedYcDefinitionColorKey, usedDesignColorKey = ycControlData.UsedDesignColorKey, refRowId = item.Value });
            }
            else
            {
                modInfo = new StrokeRowModificationInfo(
                    RowModificationKind.CreateClamp,
                    new StrokeRowModificationInfo.YcModInfo { ycColorKey = item.Key, usedYcDefinitionColorKey = item.Key, usedDesignColorKey = item.Key, refRowId = item.Value });
            }

            // The current stroke and the new row both take the clamp direction. The system number
            // is cast straight to the knitting-system enum value.
            state.CurrentStroke.CarrDirection = clampDirection;
            newRow.GetStrokeRowModificationInfo().Add(modInfo);
            newRow.CarrDirection = clampDirection;
            newRow.KnitSystem = (IControlDataEnums.KnittingSystem)systemNo;

            // Racking is copied from the row being processed, not from the origin row; it is left
            // unset when that row is not in the cache.
            RowDataCache currentRow = globAccessor.PatternCache.Get(requestedRowUid);
            if (currentRow != null)
            {
                newRow.RackingRearValue = currentRow.RackingRearNeedles;
            }

            // Removing the job here is what lets AnyYcToClampInSeparateStrokeAvailable eventually
            // return false and end the stroke loop.
            state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Remove(item.Key);
            newRow.StrokeRowAdditionalRowData.RowDataInsertRefId = item.Value;
            // The origin row id is converted to a row index, and the cycle keys are then read from
            // the row at that index.
            int rowIndex = globAccessor.PatternCache.GetRowIndex(item.Value);
            foreach (Key16 cycKey in globAccessor.PatternCache.Get(rowIndex).ControlDataCycles.Keys)
            {
                newRow.StrokeRowAdditionalRowData.CycleKeys.Add(cycKey);
            }

            // Marking the carrier as clamped before the row is added lets later crossing checks in
            // the same stroke treat it as already in the clamp.
            state.ProcStateData.YCsState[item.Key].IsInClamp = true;
            state.AddRowToCurrentStroke(newRow);
        }

        /// <summary>
        /// Check ifsome row is available.
        /// </summary>
        /// <param name="state">The optistate.</param>
        /// <param name="globAccessor">The StrokeGenGlobAccessor.</param>
        /// <param name="clampDirection">The clamp direction.</param>
        /// <param name="requestedRowUid">The row UID to process.</param>
        /// <returns>True if availeble.</returns>
        internal static bool AnyYcToClampInSeparateStrokeAvailable(OptimState state, StrokeGenGlobAccessor globAccessor, CarriageDirection? clampDirection, uint requestedRowUid)
        {
            // An empty job dictionary returns false without any per-carrier checks.
            if (!state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId.Any())
            {
                return false;
            }

            // Returns true as soon as one queued carrier passes CanYcBeClampedNow for this
            // direction and row; the others are not examined.
            foreach (KeyValuePair<Key16, uint> item in state.ProcStateData.CatchedUpJobsToExcetute.YcToClampOrMoveToClampBasepositionInSeperatedStrokeWithReferenzId)
            {
                if (CanYcBeClampedNow(state, item.Key, globAccessor, clampDirection, item.Value, requestedRowUid))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// To check if the YC can clamped on this row
        /// </summary>
        /// <param name="state">The optistate.</param>
        /// <param name="ycToClamp">The yc key.</param>
        /// <param name="globAccessor">The StrokeGenGlobAccessor.</param>
        /// <param name="clampDirection">The clamp direction.</param>
        /// <param name="originRowUid">The origin row UID</param>
        /// <param name="requestedRowUid">The row UID to process.</param>
        /// <returns>True if the clamping is possible.</returns>
        internal static bool CanYcBeClampedNow(OptimState state, Key16 ycToClamp, StrokeGenGlobAccessor globAccessor, CarriageDirection? clampDirection, uint originRowUid, uint requestedRowUid)
        {
            // A carrier with a left base position can be clamped only in a left-to-right stroke,
            // and a right-side carrier only in a right-to-left stroke. A null direction skips this
            // test, which is how ProcessClampInstruction calls it.
            if (clampDirection.HasValue)
            {
                if ((clampDirection.Value == CarriageDirection.LeftToRight && !globAccessor.McConfigData.YcStaticPara[ycToClamp].IsBasePositionIsLeft) ||
                (clampDirection.Value == CarriageDirection.RightToLeft && globAccessor.McConfigData.YcStaticPara[ycToClamp].IsBasePositionIsLeft))
                {
                    return false;
                }
            }

            // Both ids must be non-zero. If the origin row has split stitches or knitting over a
            // front split curve, the requested row must be at least two rows later. For example,
            // origin index 10 rejects rows 10 and 11 and allows 12.
            if (originRowUid != 0u && requestedRowUid != 0u) // to avoid that the system functions (front) splitt stitch and knitting over front split stitch are not allowed after clamping is performed
            {
                RowDataCache originRow = globAccessor.PatternCache.Get(originRowUid);
                if (originRow != null)
                {
                    if (originRow.HasFrontSplitStitch || originRow.HasRearSplitStitch || originRow.HasSystenFunctionKnittingOverSplitCurveFront)
                    {
                        RowDataCache requestedRow = globAccessor.PatternCache.Get(requestedRowUid);
                        if (requestedRow != null)
                        {
                            if (requestedRow.RowIndex < originRow.RowIndex + 2)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            if (requestedRowUid != 0u)
            {
                RowDataCache requestedRow = globAccessor.PatternCache.Get(requestedRowUid);
                if (requestedRow != null)
                {
                    // The racking limits apply only to clamps that are neither motor driven nor
                    // collection clamps, and only when the requested row has non-zero rear
                    // racking.
                    if ((requestedRow.RackingRearNeedles.HasValue && (int?)requestedRow.RackingRearNeedles != 0 && !globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.IsMotorDrivenClamp && !globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CollectionClamp))
                    {
                        // A left-side carrier is limited only by negative racking, and a
                        // right-side carrier only by positive racking. For example, racking -3
                        // with a left maximum of 2 rejects a left-side carrier. A left-side
                        // carrier with positive racking falls into the else branch and passes,
                        // because that branch tests only right-side carriers.
                        if (globAccessor.McConfigData.YcStaticPara[ycToClamp].IsBasePositionIsLeft && requestedRow.RackingRearNeedles.Value < 0)
                        {
                            if (SysMath.Abs(requestedRow.RackingRearNeedles.Value) > globAccessor.McConfigData.MaxRackingValForRowsWithClampLeft)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (!globAccessor.McConfigData.YcStaticPara[ycToClamp].IsBasePositionIsLeft && requestedRow.RackingRearNeedles.Value > 0)
                            {
                                if (SysMath.Abs(requestedRow.RackingRearNeedles.Value) > globAccessor.McConfigData.MaxRackingValForRowsWithClampRight)
                                {
                                    return false;
                                }
                            }
                        }
                    }
                }
            }

            // The yarn-crossing check runs only when double positioning is enabled on the
            // carrier's side; otherwise every earlier test passing is enough.
            if (globAccessor.McConfigData.YcStaticPara[ycToClamp].IsBasePositionIsLeft)
            {
                if (!globAccessor.McConfigData.LeftSideDoublePositioningYc)
                {
                    return true;
                }
            }
            else
            {
                if (!globAccessor.McConfigData.RightSideDoublePositioningYc)
                {
                    return true;
                }
            }

            if (!IsAllowClampBecauseYarnCrossing(state, ycToClamp, globAccessor, clampDirection))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check if clamping is allowed due yarn crossing rules
        /// </summary>
        /// <param name="state">The optistate.</param>
        /// <param name="ycToClamp">the yc key.</param>
        /// <param name="globAccessor">The StrokeGenGlobAccessor.</param>
        /// <param name="clampDirection">The clamp direction.</param>
        /// <returns>True if the clamping is allowed.</returns>
        internal static bool IsAllowClampBecauseYarnCrossing(OptimState state, Key16 ycToClamp, StrokeGenGlobAccessor globAccessor, CarriageDirection? clampDirection)
        {
            // Only carriers whose base position is on the same side as the carrier to clamp are
            // compared. Tracks are compared numerically, and inner or outer position decides which
            // rule applies.
            byte trackOfYcToClamp = globAccessor.YcTable[ycToClamp].Track;
            // For an inner carrier, clamping is refused if any other same-side outer carrier on
            // the same or a lower track is not yet in the clamp.
            if (globAccessor.McConfigData.YcStaticPara[ycToClamp].IsInnerPositionToNeedleBed) // its an inner position
            {
                foreach (KeyValuePair<Key16, YcStateData> ycState in state.ProcStateData.YCsState)
                {
                    if (ycState.Key.Key != ycToClamp.Key)
                    {
                        if (globAccessor.McConfigData.YcStaticPara[ycState.Key].IsBasePositionIsLeft == globAccessor.McConfigData.YcStaticPara[ycToClamp].IsBasePositionIsLeft)
                        {
                            if (globAccessor.YcTable[ycState.Key].Track <= trackOfYcToClamp)
                            {
                                if (!globAccessor.McConfigData.YcStaticPara[ycState.Key].IsInnerPositionToNeedleBed)
                                {
                                    if (!ycState.Value.IsInClamp)
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                    }
                }

                return true;
            }

            // For an outer carrier, the loop looks for a same-side inner carrier that is already
            // clamped and runs on a higher track. The first such carrier found decides the result:
            // it returns either true or false without checking the rest.
            long numOfRows = globAccessor.State.NrOfRows;
            foreach (KeyValuePair<Key16, YcStateData> ycState in state.ProcStateData.YCsState)
            {
                if (ycState.Key.Key != ycToClamp.Key)
                {
                    if (globAccessor.McConfigData.YcStaticPara[ycState.Key].IsBasePositionIsLeft == globAccessor.McConfigData.YcStaticPara[ycToClamp].IsBasePositionIsLeft)
                    {
                        if (globAccessor.McConfigData.YcStaticPara[ycState.Key].IsInnerPositionToNeedleBed)
                        {
                            if (state.ProcStateData.YCsState[ycState.Key].IsInClamp)
                            {
                                if (globAccessor.YcTable[ycState.Key].Track > trackOfYcToClamp)
                                {
                                    bool moveUsedTrackInUpPosition = false;
                                    StrokeRowData lastStrokeRow = RowProcessing.GetPreviousRow(state, true);
                                    // Without a previous stroke row that has a valid row index,
                                    // there is no range of rows to scan, and clamping is allowed.
                                    if (lastStrokeRow != null && lastStrokeRow.RowIndex.HasValue && lastStrokeRow.RowIndex >= 0)
                                    {
                                        // The scan covers the rows after the previous stroke row
                                        // up to NrOfRows - 1. It stops at the first row where the
                                        // clamped higher-track carrier is used again, and clamping
                                        // is then refused.
                                        for (int j = lastStrokeRow.RowIndex.Value + 1; j < numOfRows; j++)
                                        {
                                            foreach (IControlDataYc ycData in globAccessor.PatternCache.Get(j).ControlDataYcs)
                                            {
                                                if (ycData.YcColorKey.Key == ycState.Key.Key)
                                                {
                                                    moveUsedTrackInUpPosition = true;
                                                    break;
                                                }
                                            }

                                            if (moveUsedTrackInUpPosition)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        return true;
                                    }

                                    if (moveUsedTrackInUpPosition)
                                    {
                                        return false; // track crossing is not allowed in this position
                                    }

                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Check if the yc to clamp have to be driven to the sen border.
        /// </summary>
        /// <param name="state">The optistate.</param>
        /// <param name="ycToSenBorder">The yc to check.</param>
        /// <param name="globAccessor">The StrokeGenGlobAccessor.</param>
        /// <returns>True ifdriven to sen border.</returns>
        internal static bool HasToDriveToSenBorder(OptimState state, Key16 ycToSenBorder, StrokeGenGlobAccessor globAccessor)
        {
            // The neighbour carrier is found by key arithmetic. A left-side inner carrier uses key
            // - 1 and a left-side outer carrier uses key + 1; the right side is mirrored. For
            // example, a left-side inner carrier with key 5 checks key 4.
            Key16[] usedYcs = ((ITechnicStateData)globAccessor.State).UsedYarnCarriers;

            Key16 needleBorderYc;
            if (globAccessor.McConfigData.YcStaticPara[ycToSenBorder].IsBasePositionIsLeft)
            {
                if (globAccessor.McConfigData.YcStaticPara[ycToSenBorder].IsInnerPositionToNeedleBed)
                {
                    needleBorderYc = (Key16)(ycToSenBorder.Key - 1);
                }
                else
                {
                    needleBorderYc = (Key16)(ycToSenBorder.Key + 1);
                }
            }
            else
            {
                if (globAccessor.McConfigData.YcStaticPara[ycToSenBorder].IsInnerPositionToNeedleBed)
                {
                    needleBorderYc = (Key16)(ycToSenBorder.Key + 1);
                }
                else
                {
                    needleBorderYc = (Key16)(ycToSenBorder.Key - 1);
                }
            }

            // The carrier must be driven to the border if its neighbour runs on a different track,
            // or if the neighbour is not among the used yarn carriers.
            if (globAccessor.YcTable[ycToSenBorder].Track != globAccessor.YcTable[needleBorderYc].Track)
            {
                return true;
            }

            if (!usedYcs.Contains(needleBorderYc))
            {
                return true;
            }

            // With a used neighbour on the same track, only an inner carrier whose neighbour is
            // already in the clamp needs the drive. An outer carrier in that case returns false.
            if (globAccessor.McConfigData.YcStaticPara[ycToSenBorder].IsInnerPositionToNeedleBed)
            {
                if (state.ProcStateData.YCsState[needleBorderYc].IsInClamp)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
