/*
 * Checks that every needle action in a range of pattern rows can actually be performed by the
 * knitting system and carriage direction the row runs on. For each row with a valid system and a
 * left or right carriage direction, it maps the row's system number onto the machine's systems (in
 * reverse order for right-to-left travel). It then asks the machine's cam functions and cam
 * modifications what that system can do on the front and rear beds, and compares each needle's
 * front and rear action against those capabilities. Offending (row, needle) pairs are gathered in
 * one list per action category. Each non-empty list is then turned into spans, queries and a
 * single error message appended to the caller's list.
 */
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;

namespace Phx.Components.Technic
{
    /// <summary>
    /// Part Vision
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Returns true when at least one category produced an error message; errorList is only
        /// appended to, never cleared, so earlier messages from other checks stay in place. The -1
        /// defaults for the row range are passed to CorrectRowRangeIndexes, which may rewrite them
        /// by ref before GetRowRange uses them.
        /// </summary>
        public bool CheckNeedleActionInSystem(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Must run before GetRowRange below, because the loop iterates exactly the range this
            // call leaves in fromRowIndex and toRowIndex.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            IMachineData machineData = state.FindMachineData();

            // Each list collects (RowIndex, needleIndex) pairs for one kind of violation. A needle
            // can land in several lists, but within one list it is added at most once per row,
            // even when both its front and rear action fail.
            List<(int, int)> stitchActionForWrongSystem = new List<(int, int)>();
            List<(int, int)> tuckActionForWrongSystem = new List<(int, int)>();
            List<(int, int)> notSunkenTuckActionForWrongSystem = new List<(int, int)>();
            List<(int, int)> loopSinkingActionForWrongSystem = new List<(int, int)>();
            List<(int, int)> splitActionForWrongSystem = new List<(int, int)>();
            List<(int, int)> deliverActionForWrongSystem = new List<(int, int)>();
            List<(int, int)> receiveAdditionalActionForWrongSystem = new List<(int, int)>();
            List<(int, int)> deliverAdditionalActionForWrongSystem = new List<(int, int)>();

            IControlDataEnums.KnittingSystem[] knittingSystems = { IControlDataEnums.KnittingSystem.S1, IControlDataEnums.KnittingSystem.S2, IControlDataEnums.KnittingSystem.S3, IControlDataEnums.KnittingSystem.S4, IControlDataEnums.KnittingSystem.S5, IControlDataEnums.KnittingSystem.S6 };
            // Both tables hold the first SysCount systems from S1 upward; the rear one is reversed
            // next. For example, with SysCount 3 the front table is S1,S2,S3 and the rear table is
            // S3,S2,S1. GetRange throws if SysCount is negative or larger than the six listed
            // systems.
            List<IControlDataEnums.KnittingSystem> knittingSystemIndexFront = knittingSystems.ToList().GetRange(0, machineData.Attrib.System.SysCount);
            List<IControlDataEnums.KnittingSystem> knittingSystemIndexBack = knittingSystems.ToList().GetRange(0, machineData.Attrib.System.SysCount); ;
            // The reversed table is used for right-to-left travel, so the same row system number
            // addresses the opposite end of the carriage.
            knittingSystemIndexBack.Reverse();

            // Machine setting that decides whether tuck actions count as hold-style tucks. It
            // feeds camHoldFront and camHoldRear below, which move tucks from the plain tuck check
            // to the not-sunken tuck check.
            bool knitTuckWithNonLoopSunkenTuck = state is not null ? state.SinglePattern.Configuration.KnitTuckWithNonLoopSunkenTuck : state.FindConfigurationData().KnitTuckWithNonLoopSunkenTuck;
            foreach (IRowData rowData in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // Rows without a knitting system instruction yield null here and are skipped
                // without any check.
                IControlDataEnums.KnittingSystem? knittingSystem = rowData.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
                if (knittingSystem is not null /* and not IControlDataEnums.KnittingSystem.Waiting and not IControlDataEnums.KnittingSystem.Locker and not IControlDataEnums.KnittingSystem.YarnLock: other version */)
                {
                    // Compares the enum's numeric value with SysCount, so rows set to None, or to
                    // a system the machine does not have, are skipped rather than reported.
                    if (knittingSystem != IControlDataEnums.KnittingSystem.None && (int)knittingSystem <= machineData.Attrib.System.SysCount)
                    {
                        CarriageDirection? direction = rowData.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction;
                        // Only these two directions are checked; rows with no direction or any
                        // other direction are skipped.
                        if (direction is CarriageDirection.RightToLeft or CarriageDirection.LeftToRight)
                        {
                            int systemNumber = rowData.GetSystemNumber();
                            // systemNumber must lie between 1 and SysCount, otherwise the list
                            // indexer throws. Example with SysCount 3 and systemNumber 1:
                            // right-to-left selects S3, left-to-right selects S1.
                            IControlDataEnums.KnittingSystem knittingSystemIndex = ((direction is CarriageDirection.RightToLeft) ? knittingSystemIndexBack[systemNumber - 1] : knittingSystemIndexFront[systemNumber - 1]);

                            // Cam functions are queried separately per bed for the chosen system
                            // and direction; each flag below tests one SysFunction in these lists.
                            List<SysFunction> sysFunctionFront = machineData.Attrib.CamFunction.PossibleCamFunctions(knittingSystemIndex, IControlDataEnums.NeedleBed.Front, (CarriageDirection)direction).ToList();
                            List<SysFunction> sysFunctionBack = machineData.Attrib.CamFunction.PossibleCamFunctions(knittingSystemIndex, IControlDataEnums.NeedleBed.Rear, (CarriageDirection)direction).ToList();
                            // The modification lists may be null, which the HoldDeepWithTuck flags
                            // below treat as "no modification".
                            IReadOnlyList<CamModification>? possibleModificationFront = machineData.Attrib.CamModification.UsedCamModifications(knittingSystemIndex, IControlDataEnums.NeedleBed.Front, (CarriageDirection)direction);
                            IReadOnlyList<CamModification>? possibleModificationBack = machineData.Attrib.CamModification.UsedCamModifications(knittingSystemIndex, IControlDataEnums.NeedleBed.Rear, (CarriageDirection)direction);

                            // A system with HoldDeepWithTuck on a bed accepts tucks on that bed
                            // even without a Tuck cam function.
                            bool modHoldDeepWithTuckFront = possibleModificationFront is not null && (possibleModificationFront.Any(e => e == CamModification.HoldDeepWithTuck));
                            bool modHoldDeepWithTuckBack = possibleModificationBack is not null && (possibleModificationBack.Any(e => e == CamModification.HoldDeepWithTuck));
                            bool camStitchFront = sysFunctionFront.Any(entry => entry == SysFunction.Stitch);
                            bool camStitchBack = sysFunctionBack.Any(entry => entry == SysFunction.Stitch);

                            bool camTuckFront = sysFunctionFront.Any(entry => entry == SysFunction.Tuck);
                            bool camTuckBack = sysFunctionBack.Any(entry => entry == SysFunction.Tuck);

                            bool camNonLoopSunkenTuckFront = sysFunctionFront.Any(entry => entry == SysFunction.NonLoopSunkenTuck);
                            bool camNonLoopSunkenTuckBack = sysFunctionBack.Any(entry => entry == SysFunction.NonLoopSunkenTuck);

                            bool camLoopSinkingFront = sysFunctionFront.Any(entry => entry == SysFunction.LoopSinking);
                            bool camLoopSinkingBack = sysFunctionBack.Any(entry => entry == SysFunction.LoopSinking);
                            bool camSplitFront = sysFunctionFront.Any(entry => entry == SysFunction.GiveSplitt);
                            bool camSplitBack = sysFunctionBack.Any(entry => entry == SysFunction.GiveSplitt);
                            // Deliver is checked crosswise: the front bed needs
                            // GiveToBackNeedleBed and the rear bed needs GiveToFrontNeedleBed.
                            bool camDeliverFront = sysFunctionFront.Any(entry => entry == SysFunction.GiveToBackNeedleBed);
                            bool camDeliverBack = sysFunctionBack.Any(entry => entry == SysFunction.GiveToFrontNeedleBed);
                            // The additional transfers also pair each bed with the opposite one:
                            // front receive needs GiveFromAdditionalBackNeedleBed, and rear
                            // deliver needs GiveToAdditionalFrontNeedleBed.
                            bool camReceiveAdditionalFront = sysFunctionFront.Any(entry => entry == SysFunction.GiveFromAdditionalBackNeedleBed);
                            bool camReceiveAdditionalBack = sysFunctionBack.Any(entry => entry == SysFunction.GiveFromAdditionalFrontNeedleBed);
                            bool camDeliverAdditionalFront = sysFunctionFront.Any(entry => entry == SysFunction.GiveToAdditionalBackNeedleBed);
                            bool camDeliverAdditionalBack = sysFunctionBack.Any(entry => entry == SysFunction.GiveToAdditionalFrontNeedleBed);

                            // Per-needle data for this row, indexed by needle position in the loop
                            // below.
                            INeedleDataNeedleActionFront needleActionFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                            INeedleDataNeedleActionRear needleActionRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);
                            INeedleDataSystemModificationFront modificationFront = rowData.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront);
                            INeedleDataSystemModificationRear modificationRear = rowData.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear);

                            bool camHoldFront = false;
                            bool camHoldRear = false;
                            // When the setting is on, both beds count as hold beds. Tucks then
                            // skip the plain tuck check and are validated against
                            // NonLoopSunkenTuck instead.
                            if (knitTuckWithNonLoopSunkenTuck)
                            {
                                camHoldFront = knitTuckWithNonLoopSunkenTuck;
                                camHoldRear = knitTuckWithNonLoopSunkenTuck;
                            }
                            else
                            {
                                SystemFunctionKind? systemFunction = rowData.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
                                camHoldFront = false /* (systemFunction is SystemFunctionKind.Hold or SystemFunctionKind.AnnihilationStitchBbBf): other version */;
                                camHoldRear = false /* (systemFunction is SystemFunctionKind.HoldRear or SystemFunctionKind.AnnihilationStitchBbBf): other version */;
                            }

                            // Every needle of the state is examined for this row, so the per-row
                            // action data must cover NrOfNeedles entries.
                            for (int needleIndex = 0; needleIndex < state.NrOfNeedles; needleIndex++)
                            {
                                bool holdDeepFront = false /* modificationFront[needleIndex] == SystemModificationKind.HoldDeep: other version */;
                                bool holdDeepRear = false /* modificationRear[needleIndex] == SystemModificationKind.HoldDeep: other version */;

                                // The action used in every check below; the switch passes each
                                // stored value through unchanged.
                                NeedleActionId NeedleActionFrontCompare = needleActionFront[needleIndex] switch
                                {
                                    // NeedleActionId.HoldRight or NeedleActionId.HoldRearActionCancel => NeedleActionId.Stitch, (other version)
                                    // NeedleActionId.HoldRearRight => NeedleActionId.Tuck, (other version)
                                    // NeedleActionId.HoldRearOff => NeedleActionId.SinkingNonLoopTuck, (other version)
                                    // NeedleActionId.HoldCancel or NeedleActionId.HoldLeft or NeedleActionId.HoldRearCancel or NeedleActionId.HoldRearLeft => NeedleActionId.DeliverToRear, (other version)
                                    // NeedleActionId.HoldRearSinking => NeedleActionId.ReceiveAdditional, (other version)
                                    // NeedleActionId.HoldAdditionalSinking => NeedleActionId.DeliverAdditional, (other version)
                                    _ => needleActionFront[needleIndex],
                                };
                                // Rear counterpart of the front comparison value, built the same
                                // way.
                                NeedleActionId NeedleActionRearesssCompare = needleActionRear[needleIndex] switch
                                {
                                    // NeedleActionId.HoldRight or NeedleActionId.HoldRearActionCancel => NeedleActionId.Stitch, (other version)
                                    // NeedleActionId.HoldRearRight => NeedleActionId.Tuck, (other version)
                                    // NeedleActionId.HoldRearOff => NeedleActionId.SinkingNonLoopTuck, (other version)
                                    // NeedleActionId.HoldCancel or NeedleActionId.HoldLeft or NeedleActionId.HoldRearCancel or NeedleActionId.HoldRearLeft => NeedleActionId.DeliverToRear, (other version)
                                    // NeedleActionId.HoldRearSinking => NeedleActionId.ReceiveAdditional, (other version)
                                    // NeedleActionId.HoldAdditionalSinking => NeedleActionId.DeliverAdditional, (other version)
                                    _ => needleActionRear[needleIndex],
                                };

                                //Only stitch allowed
                                if ((NeedleActionFrontCompare == NeedleActionId.Stitch && !camStitchFront) || (NeedleActionRearesssCompare == NeedleActionId.Stitch && !camStitchBack))
                                {
                                    // The same pair is recorded once whether the front, the rear
                                    // or both beds violate the rule.
                                    stitchActionForWrongSystem.Add((rowData.RowIndex, needleIndex));
                                }
                                // A tuck is reported only when none of these allowances applies on
                                // its bed: deep hold, the HoldDeepWithTuck modification, hold mode
                                // or a Tuck cam. For example, with the hold setting off, a front
                                // tuck on a system whose front functions lack Tuck and whose
                                // modifications lack HoldDeepWithTuck is recorded.
                                if ((NeedleActionFrontCompare == NeedleActionId.Tuck && !holdDeepFront && !modHoldDeepWithTuckFront && !camHoldFront && !camTuckFront) || (NeedleActionRearesssCompare == NeedleActionId.Tuck && !holdDeepRear && !modHoldDeepWithTuckBack && !camHoldRear && !camTuckBack))
                                {
                                    tuckActionForWrongSystem.Add((rowData.RowIndex, needleIndex));
                                }
                                // This check covers the tucks that the previous one excludes
                                // through camHold. For example, with the hold setting on, a tuck
                                // on a system offering Tuck but not NonLoopSunkenTuck lands here
                                // and not in the tuck list.
                                if (((NeedleActionFrontCompare == NeedleActionId.Tuck && !holdDeepFront) && camHoldFront && !camNonLoopSunkenTuckFront) || ((NeedleActionRearesssCompare == NeedleActionId.Tuck && !holdDeepRear) && camHoldRear && !camNonLoopSunkenTuckBack))
                                {
                                    notSunkenTuckActionForWrongSystem.Add((rowData.RowIndex, needleIndex));
                                }

                                //Only loop sinking allowed
                                if ((NeedleActionFrontCompare == NeedleActionId.LoopSinking && !camLoopSinkingFront) || (NeedleActionRearesssCompare == NeedleActionId.LoopSinking && !camLoopSinkingBack))
                                {
                                    loopSinkingActionForWrongSystem.Add((rowData.RowIndex, needleIndex));
                                }

                                //Only split allowed
                                if ((false /* NeedleActionFrontCompare == NeedleActionId.SinkingNonLoopTuck: other version */ && !camSplitFront) || (false /* NeedleActionRearesssCompare == NeedleActionId.SinkingNonLoopTuck: other version */ && !camSplitBack))
                                {
                                    splitActionForWrongSystem.Add((rowData.RowIndex, needleIndex));
                                }

                                //Only deliver allowed
                                if ((NeedleActionFrontCompare == NeedleActionId.Deliver && !camDeliverFront) || (NeedleActionRearesssCompare == NeedleActionId.Deliver && !camDeliverBack))
                                {
                                    deliverActionForWrongSystem.Add((rowData.RowIndex, needleIndex));
                                }

                                //Only receive additional allowed
                                if ((NeedleActionFrontCompare == NeedleActionId.ReceiveAdditionalCross && !camReceiveAdditionalFront) || (NeedleActionRearesssCompare == NeedleActionId.ReceiveAdditionalCross && !camReceiveAdditionalBack))
                                {
                                    receiveAdditionalActionForWrongSystem.Add((rowData.RowIndex, needleIndex));
                                }
                                // DeliverAdditionalCross needs the matching give function toward
                                // the opposite additional bed.
                                if ((NeedleActionFrontCompare == NeedleActionId.DeliverAdditionalCross && !camDeliverAdditionalFront) || (NeedleActionRearesssCompare == NeedleActionId.DeliverAdditionalCross && !camDeliverAdditionalBack))
                                {
                                    deliverAdditionalActionForWrongSystem.Add((rowData.RowIndex, needleIndex));
                                }
                            }
                        }
                    }
                }
            }

            // Error reporting runs only after all rows are scanned, so each category yields at
            // most one message covering all its rows and needles.
            bool error = false;
            if (stitchActionForWrongSystem.Any())
            {
                // The collected pairs are grouped into per-row spans. The queries and pin
                // positions for the message are both derived from these spans, so they describe
                // the same regions.
                List<(int RowIndex, PhxSpan<int> Delimiter)> pinPositionsWithSpans = MakePinPositionsToSpans(stitchActionForWrongSystem);
                List<string> queries = CreateQueriesForSpans(state, pinPositionsWithSpans);
                errorList.Add(new PRE_NeedleActionInSystemStitchMessage(state, queries, MakePinPositionsForMessage(state, pinPositionsWithSpans)));
                error = true;
            }
            // The same span, query and message steps repeat for each category; only the list and
            // the message type differ.
            if (tuckActionForWrongSystem.Any())
            {
                List<(int RowIndex, PhxSpan<int> Delimiter)> pinPositionsWithSpans = MakePinPositionsToSpans(tuckActionForWrongSystem);
                List<string> queries = CreateQueriesForSpans(state, pinPositionsWithSpans);
                errorList.Add(new PRE_NeedleActionInSystemTuckMessage(state, queries, MakePinPositionsForMessage(state, pinPositionsWithSpans)));
                error = true;
            }
            // Reports tucks on hold beds whose system lacks NonLoopSunkenTuck, using the list
            // filled by the second tuck check.
            if (notSunkenTuckActionForWrongSystem.Any())
            {
                List<(int RowIndex, PhxSpan<int> Delimiter)> pinPositionsWithSpans = MakePinPositionsToSpans(notSunkenTuckActionForWrongSystem);
                List<string> queries = CreateQueriesForSpans(state, pinPositionsWithSpans);
                errorList.Add(new PRE_NeedleActionInSystemNotSunkenTuckMessage(state, queries, MakePinPositionsForMessage(state, pinPositionsWithSpans)));
                error = true;
            }
            // Reports loop sinking actions on systems without the LoopSinking cam function.
            if (loopSinkingActionForWrongSystem.Any())
            {
                List<(int RowIndex, PhxSpan<int> Delimiter)> pinPositionsWithSpans = MakePinPositionsToSpans(loopSinkingActionForWrongSystem);
                List<string> queries = CreateQueriesForSpans(state, pinPositionsWithSpans);
                errorList.Add(new PRE_NeedleActionInSystemLoopSinkingMessage(state, queries, MakePinPositionsForMessage(state, pinPositionsWithSpans)));
                error = true;
            }
            if (splitActionForWrongSystem.Any())
            {
                List<(int RowIndex, PhxSpan<int> Delimiter)> pinPositionsWithSpans = MakePinPositionsToSpans(splitActionForWrongSystem);
                List<string> queries = CreateQueriesForSpans(state, pinPositionsWithSpans);
                errorList.Add(new PRE_NeedleActionInSystemSplitMessage(state, queries, MakePinPositionsForMessage(state, pinPositionsWithSpans)));
                error = true;
            }
            // Reports deliver actions whose system cannot transfer to the opposite bed.
            if (deliverActionForWrongSystem.Any())
            {
                List<(int RowIndex, PhxSpan<int> Delimiter)> pinPositionsWithSpans = MakePinPositionsToSpans(deliverActionForWrongSystem);
                List<string> queries = CreateQueriesForSpans(state, pinPositionsWithSpans);
                errorList.Add(new PRE_NeedleActionInSystemDeliverMessage(state, queries, MakePinPositionsForMessage(state, pinPositionsWithSpans)));
                error = true;
            }
            // Reports additional-bed receives whose system lacks the matching receive function.
            if (receiveAdditionalActionForWrongSystem.Any())
            {
                List<(int RowIndex, PhxSpan<int> Delimiter)> pinPositionsWithSpans = MakePinPositionsToSpans(receiveAdditionalActionForWrongSystem);
                List<string> queries = CreateQueriesForSpans(state, pinPositionsWithSpans);
                errorList.Add(new PRE_NeedleActionInSystemReceiveAdditionalMessage(state, queries, MakePinPositionsForMessage(state, pinPositionsWithSpans)));
                error = true;
            }
            // Reports additional-bed deliveries whose system lacks the matching give function.
            if (deliverAdditionalActionForWrongSystem.Any())
            {
                List<(int RowIndex, PhxSpan<int> Delimiter)> pinPositionsWithSpans = MakePinPositionsToSpans(deliverAdditionalActionForWrongSystem);
                List<string> queries = CreateQueriesForSpans(state, pinPositionsWithSpans);
                errorList.Add(new PRE_NeedleActionInSystemDeliverAdditionalMessage(state, queries, MakePinPositionsForMessage(state, pinPositionsWithSpans)));
                error = true;
            }

            // True as soon as any category added a message; false means the range passed every
            // check performed here.
            return error;
        }
    }
}
