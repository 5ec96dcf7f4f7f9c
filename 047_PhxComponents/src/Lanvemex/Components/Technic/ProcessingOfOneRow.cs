/*
 * Decides per-row settings for stroke generation: it points a row's cycle reference at a table
 * entry with the wanted behavior and description, and it picks the presser foot side and type for
 * one knitting row. SetCycleBehaviorOfRow reads and writes the shared cycle table on globAccessor
 * and the row's Cycles control data. DeterminePresserFootTypeAndSideW reads the machine generation
 * and the carriage presser foot configuration from globAccessor. It writes its result into
 * presserFootRowInformation by reference and passes it on by appending to
 * strokeRowModificationInfoList; problems go to processingAndErrorStatus or become once-only
 * warnings on the shared PuStrokeGeneration. Both methods are static and keep no state of their
 * own.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Technic.Messages;
using System.Collections.Concurrent;

using System.Timers;


using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;

using Phx.Components.Infrastructure;


using Phx.Components.TechnicStrokeGeneration;

namespace Phx.Components.Technic
{
    /// <summary>
    /// In this file the code for "handling" one row for the stroke generation process is defined 
    /// (all subfunctions which operate on a single row)
    /// </summary>
    internal partial class ProcessingOfOneRow
    {
        /// <summary>
        /// Makes the row refer to a cycle that has the same RSIndex as the entry at cycleKey but
        /// carries behaviorToSet and descriptionText. A matching table entry is reused if one
        /// exists; otherwise the entry at cycleKey is cloned under a new key, changed and added to
        /// the shared table. Either way cycleKey is swapped for the chosen key in the row's Cycles
        /// list, and the row is written back at the end.
        /// </summary>
        internal static void SetCycleBehaviorOfRow(Key16 cycleKey, IRowData rowToSet, CycleBehaviorType behaviorToSet,
                                     string descriptionText, StrokeGenGlobAccessor globAccessor)
        {
            // Look in current table, to find a cycle with that rest, otherwise create and add this

            IControlDataCycles rowsControlData = rowToSet.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            bool anyFound = false;
            // Changes are made on this writeable copy; the row sees them only after the Set at the
            // end of the method.
            IControlDataCyclesRw newControlCyclesData = rowsControlData.GetWriteable();

            // Linear scan with break on the first hit, so when several entries qualify, the
            // earliest in the table's enumeration order is used.
            foreach (var cycleInstance in globAccessor.TableCycle)
            {
                // Only entries sharing the RSIndex of the entry at cycleKey are candidates; that
                // lookup is repeated for every entry of the table.
                if (cycleInstance.RSIndex == globAccessor.TableCycle[cycleKey]?.RSIndex)
                {
                    // Behavior and description must both agree. The entry at cycleKey itself can
                    // match here, in which case its key is removed and added again.
                    if ((cycleInstance.CycleBehavior == behaviorToSet) &&
                        (cycleInstance.MainNode.Description == descriptionText))
                    {
                        // Remove before Add, so the row holds the replacement key instead of both
                        // keys.
                        newControlCyclesData.Remove(cycleKey);
                        newControlCyclesData.Add(cycleInstance.Key);

                        // Marks that a reusable entry was found, which skips the clone step below.
                        anyFound = true;
                        break;
                    }
                }
            }

            if (!anyFound)
            {
                // No reusable entry, so the entry at cycleKey is cloned and its other settings
                // carry over. If the lookup yields null, the clone is null too and the row's list
                // stays as it was.
                ITableItemRefCycle tableProxy = globAccessor.TableCycle[cycleKey]?.PhxClone();
                if (tableProxy != null)
                {
                    // A fresh key from the table keeps the clone from replacing the entry at
                    // cycleKey, which stays unchanged.
                    tableProxy.Key = globAccessor.TableCycle.GetNextFreeKey();
                    tableProxy.CycleBehavior = behaviorToSet;
                    tableProxy.MainNode.Description = descriptionText;
                    // Added to the shared table, so a later call with the same RSIndex, behavior
                    // and description finds and reuses this entry in the scan above instead of
                    // cloning again.
                    globAccessor.TableCycle.Add(tableProxy);

                    // Same swap as in the reuse path: the old key goes out and the clone's key
                    // comes in.
                    newControlCyclesData.Remove(cycleKey);
                    newControlCyclesData.Add(tableProxy.Key);
                }
            }

            // Runs even when nothing was found or cloned, and then writes back an unchanged copy.
            rowToSet.Set(ControlDataKind.Cycles, newControlCyclesData);
        }

        /// <summary>
        /// Chooses presser foot side and type for one row. Sets processingAndErrorStatus to Failed
        /// (config lacks the needed type), NotPossible (type exists but isn't mounted on this system
        /// yet) or leaves it Ok. When a choice is made it updates presserFootRowInformation and
        /// appends one SetPresserFootDataW entry to strokeRowModificationInfoList.
        /// </summary>
        internal static void DeterminePresserFootTypeAndSideW(
            ref RequestedParameters request,
            StrokeGenGlobAccessor globAccessor,
            ProcessingAndErrorState processingAndErrorStatus,
            ProcessStateData processStateAttribs,
            OptimState state,
            List<StrokeRowModificationInfo> strokeRowModificationInfoList,
            ref PresserFootRowInformation presserFootRowInformation,
            RowDataCache cacheRow
            )
        {
            // Reset first so that every early return below, including "nothing to do", reports
            // Ok unless a Failed or NotPossible overwrites it.
            processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Ok;

            // Check if the system side for this row is already set
            if (presserFootRowInformation.RequestedSystem == null) // not set for this row
            {
                // No knitting system is requested for the row, so there is nothing to choose: the
                // status stays Ok and nothing is appended.
                return;
            }

            // Index into the per-direction type tables below; for this system only entry [0] is
            // ever consulted.
            var KnittingSystem = presserFootRowInformation.RequestedSystem.Value;

            // Check what needs to be done for the row: 
            // row where presser foot needs to be set: new presserfootkind and new presserfootside
            // Set the required value or information to set ranges and errors

            // presserfootside already set, set presserfootkind if not already set
            if ((presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW == PresserFootSystemSide.Front ||
                 presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW == PresserFootSystemSide.Rear) &&
                presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow != PresserFootTypeKind.Type3AB)
                return;

            // Getting here means the side is not yet Front or Rear, or the type is Type3AB, which
            // needs a concrete type even when a side is given. Older machine generations only turn
            // an Automatic side into one side from the direction; they never pick a type and never
            // append a modification entry.
            if (globAccessor.McConfigData.MachineGeneration < StrokeGenMcConfigData.DalranixMachineGeneration.Dalranix_EKC_OrNewer)
            {
                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW == PresserFootSystemSide.Automatic)
                {
                    // Example: an Automatic side with carriage RightToLeft gives Rear, and any
                    // other direction gives Front.
                    if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                    {
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.Rear;
                    }
                    else
                    {
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.Front;
                    }
                }
            }
            else
            {
                // Newer generations split Type3AB into Type3A or Type3B together with a side. Any
                // other type only has an Automatic side resolved, in the last branch of this
                // method.
                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == PresserFootTypeKind.Type3AB)
                {
                    // BothSidePossible means the side is chosen from the carriage configuration
                    // alone; an inlay row may narrow it to one side below.
                    ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;

                    // Check row for inlay and so on, apply correct system-side 
                    if (presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW == PresserFootSystemSide.Automatic)
                    {
                        // Only inlay rows look at the standing threads; a non-inlay Automatic row
                        // keeps BothSidePossible and goes straight to the configuration-based
                        // choice.
                        if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isInlayFunctionOfRow)
                        {
                            // If exactly one of front or rear is required, that fixes the side. If
                            // neither is required, BothSidePossible stays and no warning is
                            // issued.
                            if (cacheRow.standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredW &&
                                !cacheRow.standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredW)
                            {
                                systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorFront;
                            }
                            else if (!cacheRow.standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredW &&
                                     cacheRow.standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredW)
                            {
                                systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorRear;
                            }
                            else if (cacheRow.standingThreadsForPresserFootChoosing.IsFrontPresserFootRequiredW &&
                                     cacheRow.standingThreadsForPresserFootChoosing.IsRearPresserFootRequiredW)
                            {
                                // Both sides required cannot be served by one side, so a warning
                                // is raised and the choice stays BothSidePossible. The check and
                                // the add happen under one lock on the shared warnings set, so
                                // callers that take this lock report this kind at most once.
                                lock (globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings)
                                {
                                    if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings
                                        .Contains(ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible))
                                    {
                                        // A separate status object carries the warning, so the
                                        // caller's processingAndErrorStatus is untouched and the
                                        // row can still succeed.
                                        ProcessingAndErrorState processingErrorStatus = new ProcessingAndErrorState();
                                        processingErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible;
                                        processingErrorStatus.RowId = request.RowId;
                                        EvidenceMessage errorMessage = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, processingErrorStatus);
                                        // If no message is built, the kind is still marked as
                                        // shown just below, so it is not tried again.
                                        if (errorMessage != null)
                                        {
                                            globAccessor.PuStrokeGeneration.AddMessage(errorMessage);
                                        }
                                        globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings
                                            .Add(ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible);
                                    }
                                }
                                systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                            }

                            // check, if requested type front/rear is avilable
                            string whichType = "";
                            // Checks the narrowed side against what the carriage has mounted. The
                            // needed type depends on side and direction: the front side needs
                            // Type3B for RightToLeft and Type3A otherwise, and the rear side needs
                            // the opposite.
                            bool setError = false;
                            if (systemSideDeflector == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorFront)
                            {
                                if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                                {
                                    // The type is missing on this side, so the code falls back to
                                    // BothSidePossible and warns instead of failing the row.
                                    if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[(int)PresserFootTypeKind.Type3B])
                                    {
                                        // The label names the missing type and side for the
                                        // message; the same labels appear in the Failed reports
                                        // further down.
                                        whichType = "3B v";
                                        systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                                        setError = true;
                                    }
                                }
                                else
                                {
                                    if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[(int)PresserFootTypeKind.Type3A])
                                    {
                                        whichType = "3A v";
                                        systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                                        setError = true;
                                    }
                                }

                            }
                            else if (systemSideDeflector == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorRear)
                            {
                                if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                                {
                                    if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[(int)PresserFootTypeKind.Type3A])
                                    {
                                        whichType = "3A ^";
                                        systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                                        setError = true;
                                    }
                                }
                                else
                                {
                                    if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[(int)PresserFootTypeKind.Type3B])
                                    {
                                        whichType = "3B ^";
                                        systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible;
                                        setError = true;
                                    }
                                }
                            }

                            // The once-only set is keyed by message kind, not by label, so only
                            // the first missing type and side gets a message. Later rows missing a
                            // different one are not reported again.
                            if (setError)
                            {
                                lock (globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings)
                                {
                                    if (!globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings
                                        .Contains(ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable))
                                    {
                                        ProcessingAndErrorState processingErrorStatus = new ProcessingAndErrorState();
                                        processingErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable;
                                        processingErrorStatus.RowId = request.RowId;
                                        processingErrorStatus.ErrorParam = whichType;
                                        EvidenceMessage errorMessage = globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, processingErrorStatus);
                                        if (errorMessage != null)
                                        {
                                            globAccessor.PuStrokeGeneration.AddMessage(errorMessage);
                                        }
                                        globAccessor.PuStrokeGeneration.AlreadyDisplayedWarnings
                                            .Add(ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable);
                                    }
                                }
                            }
                            // check, if requested type front/rear is avilable end
                        }

                        // Reached by every non-inlay Automatic row and by inlay rows whose side
                        // stayed open or fell back. Each path in this branch either appends one
                        // entry or sets Failed or NotPossible, and then returns, so the code after
                        // it handles only a fixed Front or Rear side.
                        if (systemSideDeflector == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorBothSidePossible)
                        {
                            if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                            {
                                // RightToLeft prefers rear Type3A, then front Type3B, and reads
                                // only the system's first ToLeft entry. Example: with TypeRear
                                // Type3B and TypeFront Type3B, the result is Front with Type3B.
                                if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[KnittingSystem][0].TypeRear ==
                                        PresserFootTypeKind.Type3A) //DeflectorWeft
                                {
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.Rear; // Set Rear = 2
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = PresserFootTypeKind.Type3A; // DeflectorWeft = 3
                                }
                                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[KnittingSystem][0].TypeFront ==
                                            PresserFootTypeKind.Type3B) //RotCoatedDeflector
                                {
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.Front; // Set Front = 1
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = PresserFootTypeKind.Type3B; // RotCoatedDeflector = 4
                                }
                                else if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[(int)PresserFootTypeKind.Type3A] &&
                                         !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[(int)PresserFootTypeKind.Type3B])
                                {
                                    // Failed only when neither candidate type is mounted on its
                                    // side at all; the parameter lists both candidates. If at
                                    // least one is mounted but the system's first entry does not
                                    // carry it in that place, the row is NotPossible instead.
                                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                                    processingAndErrorStatus.ErrorParam = "3A ^" + " / " + "3B v";
                                    processingAndErrorStatus.RowId = request.RowId;
                                    return;
                                }
                                else
                                {
                                    // NotPossible is set without an error number or row id here.
                                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                    return;
                                }
                            }
                            else
                            {
                                // LeftToRight mirrors the rule: front Type3A first, then rear
                                // Type3B, read from the system's first ToRight entry.
                                if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[KnittingSystem][0].TypeFront ==
                                        PresserFootTypeKind.Type3A) //DeflectorWeft
                                {
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.Front; // Set Front = 1
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = PresserFootTypeKind.Type3A; // DeflectorWeft = 3
                                }
                                else if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[KnittingSystem][0].TypeRear ==
                                            PresserFootTypeKind.Type3B) //RotCoatedDeflector
                                {
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = PresserFootSystemSide.Rear; // Set Rear = 2
                                    presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = PresserFootTypeKind.Type3B; // RotCoatedDeflector = 4
                                }
                                else if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[(int)PresserFootTypeKind.Type3A] &&
                                         !globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[(int)PresserFootTypeKind.Type3B])
                                {
                                    // Same rule as for RightToLeft, with the candidates on the
                                    // other sides: front Type3A and rear Type3B.
                                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                                    processingAndErrorStatus.ErrorParam = "3A v" + " / " + "3B ^";
                                    processingAndErrorStatus.RowId = request.RowId;
                                    return;
                                }
                                else
                                {
                                    processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                    return;
                                }
                            }
                            // create stroke row modification info object to sent Values to set Ranges and Errors
                            StrokeRowModificationInfo.PresserFootModInfoW presserFootModInfoW = new StrokeRowModificationInfo.PresserFootModInfoW();
                            // Side and type are read back from the row information just set, so
                            // the entry and the row agree.
                            presserFootModInfoW.presserFootSideW = presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW;
                            presserFootModInfoW.presserFootKindW = presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow;
                            StrokeRowModificationInfo strokeRowInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataW, presserFootModInfoW);
                            // Exactly one entry per successful choice. Besides the ref row
                            // information, this list is the only way the choice leaves the method.
                            strokeRowModificationInfoList.Add(strokeRowInfo);
                            return;
                        }
                    }
                    else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW == PresserFootSystemSide.Front)
                    {
                        // A given Front side is kept for Type3AB; only the type still has to be
                        // chosen.
                        systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorFront;
                    }
                    else
                    {
                        // Any side other than Automatic or Front ends up here and is treated as
                        // Rear.
                        systemSideDeflector = ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorRear;
                    }

                    // Reached from an explicit side or from an inlay row narrowed to one side. The
                    // mounted check comes first: a type absent from the configuration gives
                    // Failed, while a mounted type that the system's first entry does not carry on
                    // this side gives NotPossible.
                    if (systemSideDeflector == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorFront)
                    {
                        StrokeRowModificationInfo.PresserFootModInfoW presserFootModInfoW = new StrokeRowModificationInfo.PresserFootModInfoW();
                        presserFootModInfoW.presserFootSideW = PresserFootSystemSide.Front;
                        // Also writes Front back into the row information, which matters when the
                        // side was narrowed from Automatic.
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = (PresserFootSystemSide)presserFootModInfoW.presserFootSideW;

                        if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                        {
                            // The front side with RightToLeft needs Type3B mounted at the front.
                            if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[(int)PresserFootTypeKind.Type3B])
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                                processingAndErrorStatus.ErrorParam = "3B v";
                                processingAndErrorStatus.RowId = request.RowId;
                                return;
                            }

                            // The type is taken only when the system's first ToLeft entry has
                            // Type3B at the front.
                            if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[KnittingSystem][0].TypeFront ==
                                    PresserFootTypeKind.Type3B) //RotCoatedDeflector
                            {
                                presserFootModInfoW.presserFootKindW = PresserFootTypeKind.Type3B;
                                presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = (PresserFootTypeKind)presserFootModInfoW.presserFootKindW;
                            }
                            else
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                return; // error - not allowed
                            }
                        }
                        else
                        {
                            // The front side in any other direction needs Type3A, checked against
                            // the ToRight table below.
                            if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableFront[(int)PresserFootTypeKind.Type3A])
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                                processingAndErrorStatus.ErrorParam = "3A v";
                                processingAndErrorStatus.RowId = request.RowId;
                                return;
                            }

                            // The type is taken only when the system's first ToRight entry has
                            // Type3A at the front.
                            if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[KnittingSystem][0].TypeFront ==
                                    PresserFootTypeKind.Type3A) //DeflectorWeft
                            {
                                presserFootModInfoW.presserFootKindW = PresserFootTypeKind.Type3A;
                                presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = (PresserFootTypeKind)presserFootModInfoW.presserFootKindW;
                            }
                            else
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                return; // error - not allowed
                            }
                        }

                        // create stroke row modification info object to sent Values to set Ranges and Errors
                        StrokeRowModificationInfo strokeRowInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataW, presserFootModInfoW);
                        // The front path ends here with one appended entry carrying Front and the
                        // chosen type.
                        strokeRowModificationInfoList.Add(strokeRowInfo);
                        return;
                    }
                    else if (systemSideDeflector == ProcessingOfOneRow.SystemSideForPresserfootTypeDeflector.SystemSideDeflectorRear)
                    {
                        StrokeRowModificationInfo.PresserFootModInfoW presserFootModInfoW = new StrokeRowModificationInfo.PresserFootModInfoW();
                        presserFootModInfoW.presserFootSideW = PresserFootSystemSide.Rear;

                        // The rear side needs Type3A for RightToLeft and Type3B otherwise, the
                        // reverse of the front side.
                        if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                        {
                            if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[(int)PresserFootTypeKind.Type3A])
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                                processingAndErrorStatus.ErrorParam = "3A ^";
                                processingAndErrorStatus.RowId = request.RowId;
                                return;
                            }

                            // The type is taken only when the system's first ToLeft entry has
                            // Type3A at the rear.
                            if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToLeft[KnittingSystem][0].TypeRear ==
                                    PresserFootTypeKind.Type3A) // DeflectorWeft
                            {
                                presserFootModInfoW.presserFootKindW = PresserFootTypeKind.Type3A;
                                presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = (PresserFootTypeKind)presserFootModInfoW.presserFootKindW;
                            }
                            else
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                return; // error - not allowed
                            }
                        }
                        else
                        {
                            if (!globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypeAvailableRear[(int)PresserFootTypeKind.Type3B])
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                processingAndErrorStatus.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig;
                                processingAndErrorStatus.ErrorParam = "3B ^";
                                processingAndErrorStatus.RowId = request.RowId;
                                return;
                            }

                            // The type is taken only when the system's first ToRight entry has
                            // Type3B at the rear.
                            if (globAccessor.PuStrokeGeneration.PresserFootCarriageConfiguration.PresserFootTypesDirectionToRight[KnittingSystem][0].TypeRear ==
                                    PresserFootTypeKind.Type3B) //RotCoatedDeflector
                            {
                                presserFootModInfoW.presserFootKindW = PresserFootTypeKind.Type3B;
                                presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow = (PresserFootTypeKind)presserFootModInfoW.presserFootKindW;
                            }
                            else
                            {
                                processingAndErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                                return; // error - not allowed
                            }
                        }
                        // create stroke row modification info object to sent Values to set Ranges and Errors
                        StrokeRowModificationInfo strokeRowInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataW, presserFootModInfoW);
                        // The rear path ends here with one appended entry carrying Rear and the
                        // chosen type.
                        strokeRowModificationInfoList.Add(strokeRowInfo);
                        return;
                    }

                }
                else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW == PresserFootSystemSide.Automatic)
                {
                    // A type other than Type3AB with an Automatic side: only the side is chosen,
                    // from type and direction, without checking what is mounted.
                    StrokeRowModificationInfo.PresserFootModInfoW presserFootModInfoW = new StrokeRowModificationInfo.PresserFootModInfoW();
                    // Apply correct system-side 
                    if (presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == PresserFootTypeKind.Type3A ||
                        false /* other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == PresserFootTypeKind.PresserFootFastfeeding */
                       )
                    {
                        // Type3A: RightToLeft gives Rear, otherwise Front.
                        if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                        {
                            presserFootModInfoW.presserFootSideW = PresserFootSystemSide.Rear;
                        }
                        else
                        {
                            presserFootModInfoW.presserFootSideW = PresserFootSystemSide.Front;
                        }
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = (PresserFootSystemSide)presserFootModInfoW.presserFootSideW;
                    }
                    else if (presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == PresserFootTypeKind.Type3B)
                    {
                        // Type3B is the reverse: RightToLeft gives Front, otherwise Rear.
                        if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                        {
                            presserFootModInfoW.presserFootSideW = PresserFootSystemSide.Front;
                        }
                        else
                        {
                            presserFootModInfoW.presserFootSideW = PresserFootSystemSide.Rear;
                        }
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = (PresserFootSystemSide)presserFootModInfoW.presserFootSideW;
                    }
                    else if (false /* other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == PresserFootTypeKind.PresserFootNormal ||
                             presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == PresserFootTypeKind.IntarsiaPresserFoot */
                            )
                    {
                        if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                        {
                            presserFootModInfoW.presserFootSideW = PresserFootSystemSide.Rear;
                        }
                        else
                        {
                            presserFootModInfoW.presserFootSideW = PresserFootSystemSide.Front;
                        }
                        presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW = (PresserFootSystemSide)presserFootModInfoW.presserFootSideW;
                    }
                    // create stroke row modification info object to sent Values to set Ranges and Errors

                    StrokeRowModificationInfo strokeRowInfo = new StrokeRowModificationInfo(RowModificationKind.SetPresserFootDataW, presserFootModInfoW);
                    // Appended even for a type that neither branch matches; the entry then keeps
                    // whatever side the new object starts with, and the status stays Ok.
                    strokeRowModificationInfoList.Add(strokeRowInfo);
                }
            }

        }
    }
}
