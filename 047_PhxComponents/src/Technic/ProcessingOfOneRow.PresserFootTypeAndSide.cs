/*
 * Chooses the presser-foot system side, and in some cases the presser-foot type, for one technic
 * row. The choice is written back into the caller's PresserFootRowInformation, and a
 * SetPresserFootDataE entry is appended to the row modification list. The single method reads the
 * carriage configuration through the StrokeGenGlobAccessor. That configuration holds per-side
 * availability arrays indexed by type value and per-direction tables indexed by the requested
 * knitting system. Failures go into the ProcessingAndErrorState object passed in. Two
 * configuration warnings go straight to the stroke-generation message list under a lock on a
 * shared set, so each warning kind is queued at most once while it stays in that set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;

namespace Phx.Components.Technic;

internal partial class ProcessingOfOneRow
{
    /// <summary>
    /// Works in three tiers. On machine generation 0 it only picks a side from the direction. For
    /// type 100 it picks a side, from inlay standing-thread needs, from a side already given or
    /// from the direction tables, and where it can a concrete type 3 or 4. Any other row without
    /// side 1 or 2 keeps its type and gets the side on which the direction table lists that type.
    /// Status value 1 means the type is available in the configuration but the table entry does not
    /// place it. Value 2 comes with ErrorNumber, ErrorParam and RowId set.
    /// </summary>
    internal static void DeterminePresserFootTypeAndSideE(ref RequestedParameters request, StrokeGenGlobAccessor globAccessor, ProcessingAndErrorState processingAndErrorStatus, ProcessStateData processStateAttribs, OptimState state, List<StrokeRowModificationInfo> strokeRowModificationInfoList, ref PresserFootRowInformation presserFootRowInformation, RowDataCache cacheRow)
    {
        // Status starts at value 0 on every call, including the early returns below, so a status
        // left in this object by earlier use does not survive into this row.
        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?(0);
        // A row whose side is already 1 or 2 is finished unless its type is 100, which still has
        // to be resolved. For example, side 2 with type 3 returns here, while side 2 with type 100
        // goes on to the type-100 branch.
        if ((presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE == (PresserFootSystemSide)1 || presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE == (PresserFootSystemSide)2) && presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow != (PresserFootTypeKind)100)
            return;
        // Without a requested knitting system the direction tables below cannot be indexed, so the
        // row is left as it is with status 0.
        if (!presserFootRowInformation.RequestedSystem.HasValue)
            return;
        // Status is set to value 0 again before the real work, so every path below that does not
        // set it explicitly ends with 0.
        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?(0);
        // requestedSystem selects the per-system entry of PresserFootTypesDirectionToLeft and
        // PresserFootTypesDirectionToRight in all the later-generation branches.
        Phx.Components.Data.PatternData.State.IControlDataEnums.KnittingSystem requestedSystem = presserFootRowInformation.RequestedSystem.Value;
        // Casting to uint makes this test true only for generation value 0. If the underlying
        // value is signed, a negative one such as -1 becomes 4294967295 and goes to the
        // later-generation branches together with every positive generation.
        if ((uint)globAccessor.McConfigData.MachineGeneration <= 0U)
        {
            // On generation 0 any non-zero side is kept as it is, including side 1 or 2 paired
            // with type 100. The row returns with status 0.
            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE != (PresserFootSystemSide)0)
                return;
            // The side comes from the direction alone: value 1 gives side 1, and anything else
            // gives side 2. A null direction becomes the default value 0 through
            // GetValueOrDefault, so it also gives side 2. The type is left unchanged, and no
            // modification entry is added on this path.
            if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = (PresserFootSystemSide)1;
            else
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = (PresserFootSystemSide)2;
        }
        else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == (PresserFootTypeKind)100)
        {
            // For type 100 the code picks a concrete type 3 or 4 together with a side. It starts
            // from the both-sides case and narrows it through the inlay checks or through a side
            // already present.
            ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
            // With side 0 the side has to be derived. Otherwise the else branches further down map
            // side 1 to the front case and every other value to the rear case.
            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE == (PresserFootSystemSide)0)
            {
                // Only inlay rows look at which presser foot the standing threads of the cached
                // row require. Non-inlay rows keep the both-sides case and go straight to the
                // table lookup below.
                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isInlayFunctionOfRow)
                {
                    // Exactly one requirement fixes a preferred side: front only gives the front
                    // case and rear only gives the rear case. When neither is required the
                    // both-sides default stays.
                    if (cacheRow.standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredE && !cacheRow.standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredE)
                        rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorFront;
                    else if (!cacheRow.standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredE && cacheRow.standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredE)
                        rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorRear;
                    else if (cacheRow.standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredE && cacheRow.standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredE)
                    {
                        // Front and rear both required cannot be met together, so a warning is
                        // raised and the row falls back to both sides. The lock makes the contains
                        // check and the add a single step for all callers that lock the same set.
                        lock (globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings)
                        {
                            if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Contains(ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible))
                            {
                                // A separate ProcessingAndErrorState is built for this warning, so
                                // the status object passed in keeps value 0 and the row itself is
                                // not marked as failed.
                                ProcessingAndErrorState processingAndErrorState = new ProcessingAndErrorState();
                                processingAndErrorState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible;
                                processingAndErrorState.RowId = request.RowId;
                                // If BuildErrorMessage returns null nothing is queued, but the
                                // kind is still added to the set below. Later rows therefore do
                                // not try this warning again.
                                EvidenceMessage evidenceMessage = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, processingAndErrorState);
                                if (evidenceMessage != null)
                                    globAccessor.PuStrokeGeneration.AddMessage(evidenceMessage);
                                globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Add(ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible);
                            }
                        }
                        rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                    }
                    // missingTypeText holds the error parameter for the warning raised when a
                    // preferred side lacks the type it needs. It stays empty while the preference
                    // holds.
                    string missingTypeText = "";
                    bool isSidePreferenceDropped = false;
                    // A preferred side is kept only if that side offers the type the later lookup
                    // requires for the direction. Front needs type 4 for direction 1 and type 3
                    // otherwise; rear needs type 3 for direction 1 and type 4 otherwise. A missing
                    // type drops the preference back to both sides instead of failing the row.
                    if (rEasonFordetemineSide == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorFront)
                    {
                        if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                        {
                            // Example: front preferred, direction 1 and
                            // PresserFootTypeAvailableFront[4] false. This gives the text "3B v",
                            // isSidePreferenceDropped true and both-sides handling below.
                            if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[4])
                            {
                                missingTypeText = "3B v";
                                rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                                isSidePreferenceDropped = true;
                            }
                        }
                        else if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[3])
                        {
                            missingTypeText = "3A v";
                            rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                            isSidePreferenceDropped = true;
                        }
                    }
                    else if (rEasonFordetemineSide == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorRear)
                    {
                        // The rear checks mirror the front ones. Direction 1 needs type 3 on the
                        // rear, matching the rear type-3 lookup in the left table used later.
                        if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                        {
                            if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[3])
                            {
                                missingTypeText = "3A ^";
                                rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                                isSidePreferenceDropped = true;
                            }
                        }
                        else if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[4])
                        {
                            missingTypeText = "3B ^";
                            rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                            isSidePreferenceDropped = true;
                        }
                    }
                    // The dropped preference is reported once through the shared set. The set is
                    // keyed only by message kind, so the ErrorParam shown is the missing-type text
                    // of the first row that got here. Later rows with a different missing type add
                    // no message of their own.
                    if (isSidePreferenceDropped)
                    {
                        lock (globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings)
                        {
                            if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Contains(ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable))
                            {
                                ProcessingAndErrorState processingAndErrorState = new ProcessingAndErrorState();
                                processingAndErrorState.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable;
                                processingAndErrorState.RowId = request.RowId;
                                // ErrorParam carries the missing-type text chosen above, for
                                // example "3A ^" when rear was preferred on direction 1 and rear
                                // type 3 is unavailable.
                                processingAndErrorState.ErrorParam = missingTypeText;
                                EvidenceMessage evidenceMessage = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, processingAndErrorState);
                                if (evidenceMessage != null)
                                    globAccessor.PuStrokeGeneration.AddMessage(evidenceMessage);
                                globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings.Add(ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable);
                            }
                        }
                    }
                }
                // Both-sides handling. Non-inlay rows, inlay rows with no requirement or with both
                // requirements, and inlay rows whose preferred side lacks the type all arrive here
                // with side 0. The direction selects which table is read at entry 1 for
                // requestedSystem, and the first matching side and type pair wins.
                if (rEasonFordetemineSide == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible)
                {
                    // Direction 1 reads the left table, trying rear with type 3 first and then
                    // front with type 4. For example, a TypeRear other than 3 with TypeFront 4
                    // gives side 1 and type 4.
                    if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                    {
                        if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)3)
                        {
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = (PresserFootSystemSide)2;
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow = (PresserFootTypeKind)3;
                        }
                        else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)4)
                        {
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = (PresserFootSystemSide)1;
                            presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow = (PresserFootTypeKind)4;
                        }
                        else
                        {
                            // Neither pair is in the table. If neither needed type is available on
                            // its side, the row fails with status 2 and the combined text "3A ^ /
                            // 3B v". Otherwise status 1 is returned and the row stays unchanged.
                            if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[3] && !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[4])
                            {
                                // Status 2 marks the row as failed. ErrorNumber, ErrorParam and
                                // RowId are written into the status object passed in rather than
                                // being queued as a message here.
                                processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                                processingAndErrorStatus.ErrorParam = "3A ^ / 3B v";
                                processingAndErrorStatus.RowId = request.RowId;
                                return;
                            }
                            // Status 1 leaves side 0 and type 100 in the row and adds no
                            // modification entry.
                            processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                            return;
                        }
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)3)
                    {
                        // Any other direction, a null one included, reads the right table in
                        // mirrored order: front with type 3 first, then rear with type 4.
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = (PresserFootSystemSide)1;
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow = (PresserFootTypeKind)3;
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)4)
                    {
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = (PresserFootSystemSide)2;
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow = (PresserFootTypeKind)4;
                    }
                    else
                    {
                        // The same fallback as for direction 1, but with the pairs front type 3
                        // and rear type 4, reported as "3A v / 3B ^".
                        if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[3] && !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[4])
                        {
                            processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                            processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                            processingAndErrorStatus.ErrorParam = "3A v / 3B ^";
                            processingAndErrorStatus.RowId = request.RowId;
                            return;
                        }
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                    // Reached only after one of the four table matches above. The entry records
                    // both the chosen side and the chosen type, so the modification list carries
                    // the concrete type 3 or 4 rather than 100.
                    StrokeRowModificationInfo.PresserFootModInfoE presserFootModInfoE;
                    presserFootModInfoE = new StrokeRowModificationInfo.PresserFootModInfoE();
                    // Side and type are copied from the row fields just assigned, so the row and
                    // its modification entry agree.
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?(presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE);
                    presserFootModInfoE.presserFootKindE = new PresserFootTypeKind?(presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow);
                    StrokeRowModificationInfo strokeRowModificationInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataE, presserFootModInfoE);
                    strokeRowModificationInfoList.Add(strokeRowModificationInfo);
                }
            }
            else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE == (PresserFootSystemSide)1)
            {
                // A side already present decides the case. Side 1 is handled as front; any other
                // non-zero value, side 2 included, falls to the rear case below.
                rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorFront;
            }
            else
            {
                rEasonFordetemineSide = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorRear;
            }
            // The front and rear cases are reached either from a side already given or from an
            // inlay preference that survived the availability checks. Each case first checks
            // availability (status 2 with ErrorParam) and then the direction table (status 1 when
            // the table lists another type). An entry is added only when both checks pass.
            if (rEasonFordetemineSide == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorFront)
            {
                StrokeRowModificationInfo.PresserFootModInfoE presserFootModInfoE;
                presserFootModInfoE = new StrokeRowModificationInfo.PresserFootModInfoE();
                presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                // The row's side is written as 1 before any check, so it stays 1 even when the
                // code below returns with status 1 or 2.
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = presserFootModInfoE.presserFootSideE.Value;
                // Direction 1 needs type 4 on the front, confirmed in the left table. Other
                // directions need type 3 on the front, confirmed in the right table.
                if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                {
                    if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[4])
                    {
                        // Example: direction 1 with PresserFootTypeAvailableFront[4] false gives
                        // status 2 and ErrorParam "3B v", and no entry is added.
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                        processingAndErrorStatus.ErrorParam = "3B v";
                        processingAndErrorStatus.RowId = request.RowId;
                        return;
                    }
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)4)
                    {
                        presserFootModInfoE.presserFootKindE = new PresserFootTypeKind?((PresserFootTypeKind)4);
                        // The chosen type goes into wTypeOfRow and into the modification entry.
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = presserFootModInfoE.presserFootKindE.Value;
                    }
                    else
                    {
                        // Type 4 is available on the front, but the left table for requestedSystem
                        // does not list it there, so status 1 is returned without an entry.
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else
                {
                    if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[3])
                    {
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                        processingAndErrorStatus.ErrorParam = "3A v";
                        processingAndErrorStatus.RowId = request.RowId;
                        return;
                    }
                    // Other directions, a null one included, look for type 3 in the right table's
                    // front slot.
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)3)
                    {
                        presserFootModInfoE.presserFootKindE = new PresserFootTypeKind?((PresserFootTypeKind)3);
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = presserFootModInfoE.presserFootKindE.Value;
                    }
                    else
                    {
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                // The entry carries side 1 and the type chosen above.
                StrokeRowModificationInfo strokeRowModificationInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataE, presserFootModInfoE);
                strokeRowModificationInfoList.Add(strokeRowModificationInfo);
            }
            else if (rEasonFordetemineSide == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorRear)
            {
                StrokeRowModificationInfo.PresserFootModInfoE presserFootModInfoE;
                presserFootModInfoE = new StrokeRowModificationInfo.PresserFootModInfoE();
                // The rear case records side 2 in the modification entry.
                presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                // This mirrors the front case. Direction 1 needs type 3 on the rear from the left
                // table; other directions need type 4 on the rear from the right table.
                if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                {
                    if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[3])
                    {
                        // Example: direction 1 with PresserFootTypeAvailableRear[3] false gives
                        // status 2 with ErrorParam "3A ^", and no entry is added.
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                        processingAndErrorStatus.ErrorParam = "3A ^";
                        processingAndErrorStatus.RowId = request.RowId;
                        return;
                    }
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)3)
                    {
                        presserFootModInfoE.presserFootKindE = new PresserFootTypeKind?((PresserFootTypeKind)3);
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = presserFootModInfoE.presserFootKindE.Value;
                    }
                    else
                    {
                        // Type 3 is available on the rear, but the left table does not place it
                        // there, so status 1 is returned without an entry.
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else
                {
                    if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[4])
                    {
                        // Other directions without type 4 on the rear fail with status 2 and
                        // ErrorParam "3B ^".
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                        processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                        processingAndErrorStatus.ErrorParam = "3B ^";
                        processingAndErrorStatus.RowId = request.RowId;
                        return;
                    }
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)4)
                    {
                        presserFootModInfoE.presserFootKindE = new PresserFootTypeKind?((PresserFootTypeKind)4);
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = presserFootModInfoE.presserFootKindE.Value;
                    }
                    else
                    {
                        // Type 4 is available on the rear, but the right table does not place it
                        // there, so status 1 is returned without an entry.
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                // The entry carries side 2 and the type chosen above.
                StrokeRowModificationInfo strokeRowModificationInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataE, presserFootModInfoE);
                strokeRowModificationInfoList.Add(strokeRowModificationInfo);
            }
        }
        else
        {
            // Remaining case on later generations. Because of the first return, the type here is
            // not 100 and the side is neither 1 nor 2. The type is kept and only the side is
            // chosen, so the entries below carry a side but leave presserFootKindE unset. Types
            // other than 1, 2, 3, 4 and 7 match no branch, and the row stays unchanged with status
            // 0.
            StrokeRowModificationInfo.PresserFootModInfoE presserFootModInfoE;
            presserFootModInfoE = new StrokeRowModificationInfo.PresserFootModInfoE();
            // Type 3 fails only when neither side has it available. Availability on one side is
            // enough to go on to the table lookup.
            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == (PresserFootTypeKind)3)
            {
                if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[3] && !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[3])
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                    processingAndErrorStatus.ErrorParam = "3A";
                    processingAndErrorStatus.RowId = request.RowId;
                    return;
                }
                // Direction 1 reads the left table, rear first and then front. For example,
                // TypeRear 3 gives side 2 even when TypeFront is also 3.
                if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                {
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)3)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)3)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                    }
                    else
                    {
                        // Type 3 is available somewhere but is not in either slot of the left
                        // table entry, so status 1 is returned and the side is not changed.
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)3)
                {
                    // Other directions, a null one included, read the right table front first and
                    // then rear.
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)3)
                {
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                }
                else
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                    return;
                }
                // The entry is added before the row's side is updated. Every path that reaches
                // here has set presserFootSideE, so reading Value is always defined.
                StrokeRowModificationInfo strokeRowModificationInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataE, presserFootModInfoE);
                strokeRowModificationInfoList.Add(strokeRowModificationInfo);
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = presserFootModInfoE.presserFootSideE.Value;
            }
            else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == (PresserFootTypeKind)4)
            {
                // Type 4 uses the opposite order to type 3. Direction 1 tries the left table front
                // first, and other directions try the right table rear first.
                if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[4] && !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[4])
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                    processingAndErrorStatus.ErrorParam = "3B";
                    processingAndErrorStatus.RowId = request.RowId;
                    return;
                }
                if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                {
                    // Example: direction 1 with TypeFront 4 and TypeRear 4 in the left table gives
                    // side 1, because front is checked first for type 4.
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)4)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)4)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                    }
                    else
                    {
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)4)
                {
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)4)
                {
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                }
                else
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                    return;
                }
                // As for type 3, the entry holds only the side, and the row's side is set to that
                // same value.
                StrokeRowModificationInfo strokeRowModificationInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataE, presserFootModInfoE);
                strokeRowModificationInfoList.Add(strokeRowModificationInfo);
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = presserFootModInfoE.presserFootSideE.Value;
            }
            else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == (PresserFootTypeKind)7)
            {
                // Type 7 is checked at index 7 of both availability arrays and reports ErrorParam
                // "10" when neither side has it. Its side order matches type 3: rear first for
                // direction 1 and front first otherwise.
                if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[7] && !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[7])
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                    processingAndErrorStatus.ErrorParam = "10";
                    processingAndErrorStatus.RowId = request.RowId;
                    return;
                }
                if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                {
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)7)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)7)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                    }
                    else
                    {
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)7)
                {
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)7)
                {
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                }
                else
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                    return;
                }
                // Only the side is recorded for type 7. The row keeps type 7, and its side is set
                // to the matched value.
                StrokeRowModificationInfo strokeRowModificationInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataE, presserFootModInfoE);
                strokeRowModificationInfoList.Add(strokeRowModificationInfo);
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = presserFootModInfoE.presserFootSideE.Value;
            }
            else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == (PresserFootTypeKind)1)
            {
                // Type 1 indexes the availability arrays with the row's type value cast to int,
                // which is 1 here. The row fails only when neither side has it.
                if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[(int)presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow] && !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[(int)presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow])
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                    processingAndErrorStatus.ErrorParam = "1";
                    processingAndErrorStatus.RowId = request.RowId;
                    return;
                }
                if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                {
                    // For type 1 the order depends on the row. A row flagged
                    // isTransferCastOffLoopSinkingCurrentRow or isSplitCurrentRow tries rear first
                    // on direction 1, while unflagged rows try front first.
                    if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                    {
                        if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)1)
                        {
                            presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                        }
                        else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)1)
                        {
                            presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                        }
                        else
                        {
                            // A flagged row whose left table entry has type 1 on neither side ends
                            // with status 1, and its side is not changed.
                            processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                            return;
                        }
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)1)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)1)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                    }
                    else
                    {
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                {
                    // On other directions the order is reversed: flagged rows read the right table
                    // front first.
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)1)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)1)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                    }
                    else
                    {
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)1)
                {
                    // Unflagged rows on other directions read the right table rear first and then
                    // front.
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)1)
                {
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                }
                else
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                    return;
                }
                // Each successful type-1 path has set a side, so the entry and the row's side
                // field receive the same value.
                StrokeRowModificationInfo strokeRowModificationInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataE, presserFootModInfoE);
                strokeRowModificationInfoList.Add(strokeRowModificationInfo);
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = presserFootModInfoE.presserFootSideE.Value;
            }
            else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == (PresserFootTypeKind)2)
            {
                // Type 2 follows the same availability check, flag test and side order as type 1,
                // using index 2 and the value 2 in every table comparison.
                if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[(int)presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow] && !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[(int)presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow])
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)2);
                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                    processingAndErrorStatus.ErrorParam = "1";
                    processingAndErrorStatus.RowId = request.RowId;
                    return;
                }
                if (presserFootRowInformation.RequestedDirection.GetValueOrDefault() == (CarriageDirection)1)
                {
                    // Example: direction 1, isSplitCurrentRow true, and a left table entry with
                    // TypeRear 2 gives side 2 even when TypeFront is also 2.
                    if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                    {
                        if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)2)
                        {
                            presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                        }
                        else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)2)
                        {
                            presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                        }
                        else
                        {
                            processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                            return;
                        }
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeFront == (PresserFootTypeKind)2)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[requestedSystem][1].TypeRear == (PresserFootTypeKind)2)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                    }
                    else
                    {
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                {
                    // Flagged type-2 rows on other directions read the right table front first,
                    // just as for type 1.
                    if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)2)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                    }
                    else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)2)
                    {
                        presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                    }
                    else
                    {
                        processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                        return;
                    }
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeRear == (PresserFootTypeKind)2)
                {
                    // Unflagged type-2 rows on other directions read the right table rear first
                    // and then front.
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)2);
                }
                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[requestedSystem][1].TypeFront == (PresserFootTypeKind)2)
                {
                    presserFootModInfoE.presserFootSideE = new PresserFootSystemSide?((PresserFootSystemSide)1);
                }
                else
                {
                    processingAndErrorStatus.Status = new ProcessingAndErrorState.ProcessingStatus?((ProcessingAndErrorState.ProcessingStatus)1);
                    return;
                }
                // As in the other concrete-type branches, only the side goes into the entry, and
                // the row's side is updated to the same value after the entry is added.
                StrokeRowModificationInfo strokeRowModificationInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataE, presserFootModInfoE);
                strokeRowModificationInfoList.Add(strokeRowModificationInfo);
                presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE = presserFootModInfoE.presserFootSideE.Value;
            }
        }
    }
}
