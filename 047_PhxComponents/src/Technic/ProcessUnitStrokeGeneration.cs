/*
 * Runs stroke generation over a range of pattern rows, writes the resulting strokes back into the
 * pattern, and checks a row's presser foot settings against the machine. Start first builds a
 * per-system presser foot lookup into the PresserFootCarriageConfiguration field. It then passes
 * that lookup and a shared accessor through pre-processing, row processing,
 * WriteStrokeDataToPattern and post-processing, in that order. The compatibility checks read such
 * a lookup: the public check tries the requested system and then the others, and hands each try to
 * two private layers of checks. Failures travel as error states, and BuildErrorMessage turns each
 * error kind into a message or into null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using JetBrains.Annotations;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;
using Phx.Translation;

namespace Phx.Components.Technic {
    /// <summary>
    /// Processunit for Stroke generation, starting after Clamp process
    /// </summary>
    public class ProcessUnitStrokeGeneration : ProcessUnitTechnicBase, IProcessUnitStrokeGeneration
    {
        /// <summary>
        /// Rebuilt by Start on every run through InitPresserFootConfig, then handed to
        /// pre-processing. The compatibility checks in this class do not read this field; they take
        /// a configuration as a parameter, so a caller must pass one that has gone through
        /// InitPresserFootConfig.
        /// </summary>
        public PresserFootCarriageConfiguration PresserFootCarriageConfiguration;
        /// <summary>
        /// Replaced with a new empty list at the start of every run, so kinds recorded in it during
        /// one Start call do not carry over to the next.
        /// </summary>
        internal List<ProcessUnitStrokeGenerationMessageKind> AlreadyDisplayedWarnings;


        /// <inheritdoc/>
        public ErrorState IsPresserFootCompatibleWithRowData(PresserFootRowInformation presserFootRowInformation, PresserFootCarriageConfiguration presserFootConfig)
        {
            // Starts as OK with error number 0. BuildErrorMessage builds no message for error
            // number 0, so the early returns below report nothing.
            var retVal = new ErrorState()
            {
                ErrorNumber =(ProcessUnitStrokeGenerationMessageKind)0,
                Status = ProcessingAndErrorState.ProcessingStatus.Ok
            };

            // only rows knitting to the left or to the right have to be checked
            if (presserFootRowInformation.RequestedDirection == null || (presserFootRowInformation.RequestedDirection != CarriageDirection.LeftToRight && presserFootRowInformation.RequestedDirection != CarriageDirection.RightToLeft) )
            {
                // Returned before RequestedSystem is touched, so on this path the caller's object
                // keeps the system it asked for.
                return retVal;
            }

            // S7 cannot be used as a direct system, nothing to check
            if (presserFootRowInformation.RequestedSystem == KnittingSystem.S0)
            {
                // KnittingSystem.S0 returns the untouched OK state as well and skips both system
                // searches below.
                return retVal;
            }

            // A system from S1 to S6 is checked as requested first. Any other value, including
            // null, falls through to the search at the end that picks the first fitting system,
            // because a null nullable compares false with both bounds.
            if (presserFootRowInformation.RequestedSystem >= KnittingSystem.S1 &&
                presserFootRowInformation.RequestedSystem <= KnittingSystem.S6)
            {
                // check the requested system first
                retVal = IsPresserFootCompatibleWithRowSettingsInternal(presserFootRowInformation, presserFootConfig);

                // Only OK or one of these four kinds ends the check with the requested system's
                // own result. Every other failure goes on to look for an alternative system.
                // IsRowCompatibleWithPresserFootProperties returns its first failing check, so the
                // order of checks there decides which kind arrives here and whether the search
                // runs.
                if ((retVal.Status == ProcessingAndErrorState.ProcessingStatus.Ok)
                    || (retVal.ErrorNumber == ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem)
                    || (retVal.ErrorNumber == ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem)
                    || (retVal.ErrorNumber == ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem)
                    || (retVal.ErrorNumber == ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem)
                   )
                {
                    // OK, or a failure that other systems are not allowed to replace, goes back to
                    // the caller with RequestedSystem unchanged.
                    return retVal;
                }

                // Keeps the requested system's kind and status, because retVal is overwritten by
                // every try in the loop below.
                ErrorState followingErrorNumber = new()
                {
                    ErrorNumber = (ProcessUnitStrokeGenerationMessageKind)0,
                    Status = ProcessingAndErrorState.ProcessingStatus.Ok
                };
                followingErrorNumber.ErrorNumber = retVal.ErrorNumber;
                followingErrorNumber.Status = retVal.Status;

                // RequestedSystem is written during the loop and not set back. Once this block
                // ends, the caller's object holds either the alternative system that fits or the
                // highest system tried, not the one it asked for.
                var savedSys = presserFootRowInformation.RequestedSystem;

                // if any other system fits the row settings, the error of the requested system is reported as not possible
                for (int i = 1; i <= presserFootConfig.maxSystemCurrentMachine; i++)
                {
                    // Systems are tried in ascending order, from 1 up to maxSystemCurrentMachine,
                    // by casting the loop counter. Example with a maximum of 4 and S2 requested:
                    // S1, S3 and S4 are checked in that order.
                    presserFootRowInformation.RequestedSystem = (KnittingSystem)i;

                    // Skips the requested system, whose result is already held in
                    // followingErrorNumber.
                    if (savedSys != presserFootRowInformation.RequestedSystem)
                    {
                        // Each try overwrites retVal. When no alternative fits, retVal therefore
                        // ends as the result of the last system tried.
                        retVal = IsPresserFootCompatibleWithRowSettingsInternal(presserFootRowInformation, presserFootConfig);

                        // The first other system that fits turns the answer into NotPossible but
                        // keeps the requested system's error number, so the message names the
                        // requested system's failure while the status tells the caller that an
                        // alternative exists.
                        if (retVal.Status == ProcessingAndErrorState.ProcessingStatus.Ok)
                        {
                            retVal.ErrorNumber = followingErrorNumber.ErrorNumber;
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.NotPossible;
                            return retVal;
                        }
                    }
                }
                // With no fitting alternative, the returned state is the last system's result
                // rather than the requested one: with six systems and S2 requested, it is the S6
                // result. With a maximum of 1 and S1 requested, the loop checks nothing and the
                // requested system's result comes back unchanged.
                return retVal;
            }

            // no system S1-S6 was requested: search the first system that fits the row settings
            for (var i = 1; i <= presserFootConfig.maxSystemCurrentMachine; i++)
            {
                // Here RequestedSystem is how the answer is handed back: on success it holds the
                // first fitting system. Example: if S1 fails and S2 passes, the caller sees OK
                // with RequestedSystem set to S2.
                presserFootRowInformation.RequestedSystem = (KnittingSystem)i;

                // In this branch no single system's error is kept. Only the search result counts,
                // and a full failure is replaced by one summary kind below.
                retVal = IsPresserFootCompatibleWithRowSettingsInternal(presserFootRowInformation, presserFootConfig);

                if (retVal.Status == ProcessingAndErrorState.ProcessingStatus.Ok)
                {
                    // Returns at the first fitting system, so higher systems that might also fit
                    // are not examined.
                    return retVal;
                }
            }

            // no system fits the row settings
            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
            // Reached when maxSystemCurrentMachine is below 1 or when every system failed. The
            // individual errors are dropped in favour of this one kind, and RequestedSystem is
            // left at the last system tried, or unchanged if none was tried.
            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootNotCompatibleNoSystemForRowSettingFound;

            // Failed here, unlike NotPossible above, means the caller has no system at all for
            // these row settings.
            return retVal;
        }

        /// <summary>
        /// Checks the weave (W) and knit-in (E) settings of the row for the requested system.
        /// </summary>
        private static ErrorState IsPresserFootCompatibleWithRowSettingsInternal(PresserFootRowInformation presserFootRowInformation, PresserFootCarriageConfiguration presserFootConfig)
        {
            // The cast throws InvalidOperationException when RequestedSystem is null. Every call
            // in this class sets the value before calling.
            KnittingSystem requestedSystem = (KnittingSystem)presserFootRowInformation.RequestedSystem!;

            // S0, or any value beyond S6, fails here before a table is indexed.
            // InitPresserFootConfig only creates table entries for S1 to S6.
            if (requestedSystem < KnittingSystem.S1
                || requestedSystem > KnittingSystem.S6)
            {
                return new ErrorState()
                {
                    ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootNotCompatibleNoSystemForRowSettingFound
                    ,Status = ProcessingAndErrorState.ProcessingStatus.Failed
                };
            }

            // The W check runs before the E check. A row with both set that would fail both
            // reports only the W failure.
            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootW)
            {
                if (false /* other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW == PresserFootSystemSide.InputWasNotUnambiguous */)
                {
                    // when the front/rear was not explicitly set for the W we have to check if any side is possible
                    var heapOfErrorcontainer = new ErrorState();
                    heapOfErrorcontainer = IsRowCompatibleWithPresserFootProperties(presserFootRowInformation, PresserFootSystemSide.Front, presserFootConfig, true);
                    if (heapOfErrorcontainer.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                    {
                        heapOfErrorcontainer = IsRowCompatibleWithPresserFootProperties(presserFootRowInformation, PresserFootSystemSide.Rear, presserFootConfig, true);
                        if (heapOfErrorcontainer.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                        {
                            return heapOfErrorcontainer;
                        }
                    }
                }
                else
                {
                    // The side stored on the row selects which presser foot of the system is
                    // tested. Passing true makes IsRowCompatibleWithPresserFootProperties use the
                    // weave slot, index 0 of the table entry.
                    var heapOfErrorcontainer = IsRowCompatibleWithPresserFootProperties(presserFootRowInformation, presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowW, presserFootConfig, true);
                    if (heapOfErrorcontainer.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                    {
                        // Returning here skips the E check completely, even when the row also asks
                        // for it.
                        return heapOfErrorcontainer;
                    }
                }
            } // if(presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootW)...

            // E is checked only after W passed, or when the row does not ask for W at all.
            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootE)
            {
                if (false /* other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE == PresserFootSystemSide.InputWasNotUnambiguous */ || false /* other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE == PresserFootSystemSide.InputWasNotUnambiguous */)
                {
                    // when the front/rear was not explicitly set for the E we have to check if any side is possible
                    var heapOfErrorcontainer = new ErrorState();
                    heapOfErrorcontainer = IsRowCompatibleWithPresserFootProperties(presserFootRowInformation, PresserFootSystemSide.Front, presserFootConfig, false);
                    if (heapOfErrorcontainer.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                    {
                        heapOfErrorcontainer = IsRowCompatibleWithPresserFootProperties(presserFootRowInformation, PresserFootSystemSide.Rear, presserFootConfig, false);
                        if (heapOfErrorcontainer.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                        {
                            return heapOfErrorcontainer;
                        }
                    }
                }
                else
                {
                    // Same call as for W, but with the E side and checkWeave false. This selects
                    // table index 1 and the shorter list of knit-in checks.
                    var heapOfErrorcontainer = IsRowCompatibleWithPresserFootProperties(presserFootRowInformation, presserFootRowInformation.presserFootInputDataOfTechnicRow.systemSideOfRowE, presserFootConfig, false);
                    if (heapOfErrorcontainer.Status != ProcessingAndErrorState.ProcessingStatus.Ok)
                    {
                        // A knit-in failure goes back with its own kind. Only the
                        // transfer-or-split kind of knit-in stops the system search in
                        // IsPresserFootCompatibleWithRowData.
                        return heapOfErrorcontainer;
                    }
                }
            } // if (presserFootRowInformation.presserFootInputDataOfTechnicRow.IsPresserFootE) ...

            // if we had not returned so far there is no error
            return new ErrorState();
        }

        /**
         * Checks the row against the presser foot configured at the given side for the requested system and direction,
         * either for weave (W) or for knit-in (E).
         **/
        private static ErrorState IsRowCompatibleWithPresserFootProperties(PresserFootRowInformation presserFootRowInformation, PresserFootSystemSide presserFootSideTocheck, PresserFootCarriageConfiguration presserFootConfig, bool checkWeave)
        {
            // Shared by both outcomes: a failure fills in its kind and Failed, while the
            // fall-through at the end of the method sets kind 0 and OK.
            var retVal = new ErrorState();

            // Converts between PresserFootTypeKind and PresserFootTypeId. The tables hold kinds,
            // while PresserFootTypeData is keyed by id.
            var ptc = new PresserFootTypeConversion();
            // checkWeave chooses index 0 of a system's table entry; false chooses index 1.
            // InitPresserFootConfig fills both slots and clears each one separately, by weave
            // usability and by knit-in usability.
            if (checkWeave)
            {
                if (false /* other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == PresserFootTypeKind.PresserfootTypeQ */) {

                    // test passed already return fine state
                    retVal.ErrorNumber = (ProcessUnitStrokeGenerationMessageKind)0;
                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Ok;
                    return retVal;
                }

                // we have a weft type presserfoot input. 
                if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                {

                    // we check the left side test functions if we have a left side weave input
                    if (presserFootSideTocheck == PresserFootSystemSide.Rear)
                    {
                        // A RightToLeft row reads the ToLeft table; every other direction falls to
                        // the ToRight branches further down, and the caller only lets LeftToRight
                        // and RightToLeft through. Entry [0] of the requested system is read, and
                        // its rear element.
                        var isPresserFootTypeAvailableToTest = presserFootConfig.PresserFootTypesDirectionToLeft[(KnittingSystem)presserFootRowInformation.RequestedSystem!][0].TypeRear;
                        // The id is only used as the key into PresserFootTypeData. For an
                        // Undefined kind that lookup is never reached.
                        var isPresserFootTypeAvailableToTestId = ptc.ConvertEnumToPresserFootTypeId(isPresserFootTypeAvailableToTest);

                        // Two conditions must both hold: a presser foot is set in this slot, and
                        // its kind equals the kind the row asks for in wTypeOfRow. A foot of a
                        // different kind therefore lands in the same else branch as an empty slot.
                        if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == isPresserFootTypeAvailableToTest)
                        {
                            // all used systems have to be checked for compatibility
                            var pfotConf = presserFootConfig.PresserFootTypeData[isPresserFootTypeAvailableToTestId];

                            // Each failing check returns at once with its own kind. The order of
                            // the checks thus decides which error a row with several problems
                            // reports, and IsPresserFootCompatibleWithRowData stops its system
                            // search for some of these kinds and not for others.
                            if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Rear_Weave_WithQ))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatiblewithWeftfunction;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }
                            else
                            {
                                // When isTransferCastOffLoopSinkingCurrentRow or isSplitCurrentRow
                                // is set, both the Deliver and the Receive functions of the
                                // Current rear weave are required. Lacking either one fails the
                                // check.
                                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                                {
                                    if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Rear_Weave_Deliver) ||
                                    !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Rear_Weave_Receive))
                                    {
                                        retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem;
                                        retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                        return retVal;
                                    } // if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Rear_Weave_Deliver) ...
                                } // if ( presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow...

                                // A row whose isKnitCurrentRow flag is set needs the Knit function
                                // as well. Because this check comes after the transfer check, a
                                // row that both transfers and knits reports the transfer kind
                                // first.
                                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Rear_Weave_Knit))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }

                                // The PrevStroke flags are matched against the Leading functions
                                // instead of the Current ones. Otherwise the rule is the same:
                                // Deliver and Receive are both needed.
                                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingPrevStrokeRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitPrevStrokeRow)
                                {
                                    if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Leading_Rear_Weave_Deliver) ||
                                    !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Leading_Rear_Weave_Receive))
                                    {
                                        retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem;
                                        retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                        return retVal;
                                    } // if (pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Leading_Rear_Weave_Deliver) || ...
                                } // if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingPrevStrokeRow || ...

                                // The last check. Passing it leaves the nested branches and
                                // reaches the shared OK return at the end of the method.
                                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitPrevStrokeRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Leading_Rear_Weave_Knit))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                } // if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitPrevStrokeRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Leading_Rear_Weave_Knit))
                            } // if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Rear_Weave_WithQ))...else
                        }
                        else
                        {
                            // there is no Presserfoot configured, so weaving is not possible on this side
                            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem;
                            // This kind is not among the four that stop the search in
                            // IsPresserFootCompatibleWithRowData, so a system requested from S1 to
                            // S6 is still compared against all the others.
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            return retVal;
                        } // if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputD...else
                    } // if (presserFootSideTocheck == PresserFootSystemSide.Rear)
                    else
                    { // if the given Side to check is the front side

                        // The front side reads TypeFront of the same entry. For the ToLeft weave
                        // entry, InitPresserFootConfig stores there the front presser foot of the
                        // preceding system; for S1 the slot keeps whatever Init set.
                        var isPresserFootTypeAvailableToTest = presserFootConfig.PresserFootTypesDirectionToLeft[(KnittingSystem)presserFootRowInformation.RequestedSystem!][0].TypeFront;
                        var isPresserFootTypeAvailableToTestId = ptc.ConvertEnumToPresserFootTypeId(isPresserFootTypeAvailableToTest);

                        // The same rule as on the rear side: the slot must hold a defined kind
                        // equal to wTypeOfRow, or the no-presser-foot error follows.
                        if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == isPresserFootTypeAvailableToTest)
                        {
                            // pfotConf will give back all the attributes that fit to the given PresserFoot
                            var pfotConf = presserFootConfig.PresserFootTypeData[isPresserFootTypeAvailableToTestId];

                            // The same sequence as the rear branch, with the Front function names.
                            // A change to any one of the four weave branches usually has to be
                            // copied into the other three.
                            if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Front_Weave_WithQ))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatiblewithWeftfunction;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }
                            else
                            {
                                // Transfer or split in the current row again needs both Deliver
                                // and Receive, here for the front side.
                                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                                {
                                    if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Front_Weave_Deliver) ||
                                    !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Front_Weave_Receive))
                                    {
                                        retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem;
                                        retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                        return retVal;
                                    }
                                }

                                // Knitting in the current row needs the front Current Knit
                                // function.
                                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Front_Weave_Knit))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }

                                // Previous-stroke transfer or split needs the front Leading
                                // Deliver and Receive functions.
                                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingPrevStrokeRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitPrevStrokeRow)
                                {
                                    if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Leading_Front_Weave_Deliver) ||
                                    !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Leading_Front_Weave_Receive))
                                    {
                                        retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem;
                                        retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                        return retVal;
                                    }
                                }

                                // Previous-stroke knitting needs the front Leading Knit function,
                                // and it is the last front check before the shared OK return.
                                if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitPrevStrokeRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Leading_Front_Weave_Knit))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }
                            }
                        }
                        else
                        {
                            // As on the rear side, both a kind mismatch and an empty slot give
                            // this error.
                            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem;
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            return retVal;
                        }

                    } // if (presserFootSideTocheck == PresserFootSystemSide.Rear) else...

                }
                else if (presserFootSideTocheck == PresserFootSystemSide.Rear)
                {
                    // the above is checked here for the Right case
                    var isPresserFootTypeAvailableToTest = presserFootConfig.PresserFootTypesDirectionToRight[(KnittingSystem)presserFootRowInformation.RequestedSystem!][0].TypeRear;
                    // Reached for LeftToRight rows. The ToRight table is indexed by the mirrored
                    // system number that InitPresserFootConfig computes: with six systems, a
                    // RequestedSystem of S1 reads the entry filled from machine system 6.
                    var isPresserFootTypeAvailableToTestId = ptc.ConvertEnumToPresserFootTypeId(isPresserFootTypeAvailableToTest);

                    // The same two conditions decide between running the checks and reporting no
                    // presser foot, here against the ToRight weave rear slot.
                    if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == isPresserFootTypeAvailableToTest)
                        {
                        // pfotConf will give back all the attributes that fit to the given PresserFoot
                        var pfotConf = presserFootConfig.PresserFootTypeData[isPresserFootTypeAvailableToTestId];

                        // Mirrors the RightToLeft rear sequence with Right function names, in the
                        // same order: WithQ, Current transfer, Current knit, Leading transfer,
                        // Leading knit.
                        if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Rear_Weave_WithQ))
                        {
                            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatiblewithWeftfunction;
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            return retVal;
                        }
                        else
                        {
                            // Deliver and Receive of the Right Current rear weave are both
                            // required when the current row transfers or splits.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                            {
                                if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Rear_Weave_Deliver) ||
                                !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Rear_Weave_Receive))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }
                            }

                            // Knitting in the current row needs the Right Current rear Knit
                            // function.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Rear_Weave_Knit))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }

                            // Previous-stroke transfer or split checks the Right Leading rear
                            // functions.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingPrevStrokeRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitPrevStrokeRow)
                            {
                                if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Leading_Rear_Weave_Deliver) ||
                                !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Leading_Rear_Weave_Receive))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }
                            }

                            // Previous-stroke knitting checks the Right Leading rear Knit
                            // function, the last rear check for this direction.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitPrevStrokeRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Leading_Rear_Weave_Knit))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }
                        }
                    }
                    else
                    {
                        // A missing foot, or a foot of another kind, in the ToRight weave rear
                        // slot gives this kind.
                        retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem;
                        retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        return retVal;
                    } // if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputD...else 
            }   //if (presserFootSideTocheck == PresserFootSystemSide.Rear)
                else
                { // if the given Side to check is the front side and the RequestDirection is Right
                    // The last weave combination: a LeftToRight row with the front side. Any side
                    // value other than Rear also lands here, because only Rear is tested
                    // explicitly.
                    var isPresserFootTypeAvailableToTest = presserFootConfig.PresserFootTypesDirectionToRight[(KnittingSystem)presserFootRowInformation.RequestedSystem!][0].TypeFront;
                    var isPresserFootTypeAvailableToTestId = ptc.ConvertEnumToPresserFootTypeId(isPresserFootTypeAvailableToTest);

                    // Matches wTypeOfRow against the front element of the ToRight weave entry for
                    // the mirrored system.
                    if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputDataOfTechnicRow.wTypeOfRow == isPresserFootTypeAvailableToTest)
                        {
                        // pfotConf will give back all the attributes that fit to the given PresserFoot
                        var pfotConf = presserFootConfig.PresserFootTypeData[isPresserFootTypeAvailableToTestId];

                        // The same five checks in the same order, using the Right Front function
                        // names.
                        if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Front_Weave_WithQ))
                        {
                            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatiblewithWeftfunction;
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            return retVal;
                        }
                        else
                        {
                            // Transfer or split in the current row needs both Right Current Front
                            // Deliver and Receive.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                            {
                                if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Front_Weave_Deliver) ||
                                !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Front_Weave_Receive))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }
                            }

                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Front_Weave_Knit))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }

                            // The previous-stroke transfer or split flags are matched against the
                            // Right Leading Front functions.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingPrevStrokeRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitPrevStrokeRow)
                            {
                                if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Leading_Front_Weave_Deliver) ||
                                !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Leading_Front_Weave_Receive))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }
                            }

                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitPrevStrokeRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Leading_Front_Weave_Knit))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }
                        }
                    }
                    else
                    {
                        // The front counterpart of the no-presser-foot error for LeftToRight rows.
                        retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem;
                        retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        return retVal;
                    }

                } // if (presserFootSideTocheck == PresserFootSystemSide.Rear) else...

            }
            // if the imput is not from the W Side we do the same thing with the E
            else
            {
                // The E branch starts again from a fresh state and fills it the same way the W
                // branches do.
                retVal = new ErrorState();

                if (false /* other version: presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == PresserFootTypeKind.PresserfootTypeQ */)
                {
                    // test passed already return fine state
                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootNotCompatibleNoSystemForRowSettingFound;
                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Ok;
                    return retVal;
                }

                // Knit-in reads index [1] of the table entry. Unlike the weave branches, it has no
                // WithQ check and no checks of the previous stroke row, so only the current row's
                // flags can fail it.
                if (presserFootRowInformation.RequestedDirection == CarriageDirection.RightToLeft)
                {

                    if (presserFootSideTocheck == PresserFootSystemSide.Rear)
                    {
                        // For RightToLeft, the rear slot of the ToLeft [1] entry holds the rear
                        // foot of the following system. It is filled only for systems below
                        // maxSystemCurrentMachine; for the last system it keeps its Init value.
                        var isPresserFootTypeAvailableToTest = presserFootConfig.PresserFootTypesDirectionToLeft[(KnittingSystem)presserFootRowInformation.RequestedSystem!][1].TypeRear;
                        var isPresserFootTypeAvailableToTestId = ptc.ConvertEnumToPresserFootTypeId(isPresserFootTypeAvailableToTest);

                        // Compares against eTypeOfRow. The rule is otherwise the same as in the
                        // weave branches.
                        if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == isPresserFootTypeAvailableToTest)
                        {
                            var pfotConf = presserFootConfig.PresserFootTypeData[isPresserFootTypeAvailableToTestId];
                                                        
                            // Transfer or split in the current row needs both the KnitIn Deliver
                            // and Receive functions of the Left Current rear slot.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                            {
                                if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Rear_KnitIn_Deliver) ||
                                !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Rear_KnitIn_Receive))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }
                            }

                            // Checked after the transfer test, so a row that transfers and knits
                            // reports the transfer kind.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Rear_KnitIn_Knit))
                            {
                                // Unlike the knit-in transfer kind above, this kind does not stop
                                // the system search in IsPresserFootCompatibleWithRowData.
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }
                        }
                        else
                        {
                            // there is no Presserfoot configured, so knitting in is not possible on this side
                            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem;
                            // This kind also lets the system search continue, so another system
                            // with a matching foot can still make the result NotPossible or OK.
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            return retVal;
                        } // if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputD...else
                    } // if (presserFootSideTocheck == PresserFootSystemSide.Rear)
                    else
                    { // if the given Side to check is the front side
                        // The front slot of ToLeft [1] holds the system's own front foot. It is
                        // set for every system from S1 up to the maximum.
                        var isPresserFootTypeAvailableToTest = presserFootConfig.PresserFootTypesDirectionToLeft[(KnittingSystem)presserFootRowInformation.RequestedSystem!][1].TypeFront;
                        var isPresserFootTypeAvailableToTestId = ptc.ConvertEnumToPresserFootTypeId(isPresserFootTypeAvailableToTest);

                        if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == isPresserFootTypeAvailableToTest)
                        {
                            // pfotConf will give back all the attributes that fit to the given PresserFoot
                            var pfotConf = presserFootConfig.PresserFootTypeData[isPresserFootTypeAvailableToTestId];
                                                        
                            // Same transfer-or-split rule for the Left Current front KnitIn
                            // functions.
                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                            {
                                if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Front_KnitIn_Deliver) ||
                                !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Front_KnitIn_Receive))
                                {
                                    retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem;
                                    retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                    return retVal;
                                }
                            }

                            if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Left_Current_Front_KnitIn_Knit))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }
                        }
                        else
                        {
                            // A missing foot, or a foot of another kind, in this slot reports the
                            // knit-in no-presser-foot kind.
                            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem;
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            return retVal;
                        }

                    } // if (presserFootSideTocheck == PresserFootSystemSide.Rear) else...


                }
                else if (presserFootSideTocheck == PresserFootSystemSide.Rear)
                {
                    // the above is checked here for the Right case
                    var isPresserFootTypeAvailableToTest = presserFootConfig.PresserFootTypesDirectionToRight[(KnittingSystem)presserFootRowInformation.RequestedSystem!][1].TypeRear;
                    // LeftToRight knit-in on the rear side: the ToRight [1] rear slot holds the
                    // rear foot of the machine system whose mirrored number is requested.
                    var isPresserFootTypeAvailableToTestId = ptc.ConvertEnumToPresserFootTypeId(isPresserFootTypeAvailableToTest);

                    // The same match rule against eTypeOfRow, on the ToRight knit-in entry.
                    if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == isPresserFootTypeAvailableToTest)
                        {
                        // pfotConf will give back all the attributes that fit to the given PresserFoot
                        var pfotConf = presserFootConfig.PresserFootTypeData[isPresserFootTypeAvailableToTestId];
                            
                        // Transfer or split in the current row needs both Right Current rear
                        // KnitIn Deliver and Receive.
                        if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                        {
                            if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Rear_KnitIn_Deliver) ||
                            !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Rear_KnitIn_Receive))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }
                        }

                        // Knitting in the current row needs the Right Current rear KnitIn Knit
                        // function.
                        if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Rear_KnitIn_Knit))
                        {
                            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem;
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            return retVal;
                        }
                    }
                    else
                    {
                        // Knit-in no-presser-foot kind for the LeftToRight rear case.
                        retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem;
                        retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        return retVal;
                    } // if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputD...else 
                }
                else
                { // front side and the RequestDirection is Right
                    // The front slot of ToRight [1] holds the front foot of the system before the
                    // mirrored one. It keeps its Init value for the entry filled from machine
                    // system 1, which is the highest mirrored system.
                    var isPresserFootTypeAvailableToTest = presserFootConfig.PresserFootTypesDirectionToRight[(KnittingSystem)presserFootRowInformation.RequestedSystem!][1].TypeFront;
                    var isPresserFootTypeAvailableToTestId = ptc.ConvertEnumToPresserFootTypeId(isPresserFootTypeAvailableToTest);

                    if (isPresserFootTypeAvailableToTest != PresserFootTypeKind.Undefined && presserFootRowInformation.presserFootInputDataOfTechnicRow.eTypeOfRow == isPresserFootTypeAvailableToTest)
                        {
                        // pfotConf will give back all the attributes that fit to the given PresserFoot
                        var pfotConf = presserFootConfig.PresserFootTypeData[isPresserFootTypeAvailableToTestId];
                                                
                        // Same transfer-or-split rule for the Right Current front KnitIn
                        // functions.
                        if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isTransferCastOffLoopSinkingCurrentRow || presserFootRowInformation.presserFootInputDataOfTechnicRow.isSplitCurrentRow)
                        {
                            if (!pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Front_KnitIn_Deliver) ||
                            !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Front_KnitIn_Receive))
                            {
                                retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem;
                                retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                                return retVal;
                            }
                        }

                        // Knitting in the current row needs the Right Current front KnitIn Knit
                        // function, the last knit-in check.
                        if (presserFootRowInformation.presserFootInputDataOfTechnicRow.isKnitCurrentRow && !pfotConf.GetIfFunctionIsPossible(AllowedOperations.Right_Current_Front_KnitIn_Knit))
                        {
                            retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem;
                            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                            return retVal;
                        }
                    }
                    else
                    {
                        // Knit-in no-presser-foot kind for the LeftToRight front case.
                        retVal.ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem;
                        retVal.Status = ProcessingAndErrorState.ProcessingStatus.Failed;
                        return retVal;
                    }

                } // if (presserFootSideTocheck == PresserFootSystemSide.Rear) else...


            } // if (checkWeave)


            // Every branch that found a matching foot and passed all of its checks ends here with
            // kind 0 and OK.
            retVal.ErrorNumber = (ProcessUnitStrokeGenerationMessageKind)0;
            retVal.Status = ProcessingAndErrorState.ProcessingStatus.Ok;
            return retVal;
        }

        /// <summary>
        /// initialises the data struct that holds all the functionalitiies of the presserfeet moving to the left and to the right 
        /// in order to make the configuraton more flexible
        /// </summary>
        public void InitPresserFootConfig(PresserFootCarriageConfiguration pfCarriageConfiguration, IMachineData machinedata, int maxSystemOfConf)
        {
            int i;

            // Stored first, because every later loop here, and the system searches in
            // IsPresserFootCompatibleWithRowData, are bounded by this value.
            pfCarriageConfiguration.maxSystemCurrentMachine = maxSystemOfConf;

            // at first we make sure that nothing in the arrays has an unwanted content
            for (var i2 = KnittingSystem.S1; i2 <= KnittingSystem.S6; i2++)
            {
                // Each system gets a fresh two-element array in both tables: index 0 is the slot
                // the weave checks read, index 1 the slot the knit-in checks read. Only S1 to S6
                // get entries, whatever maxSystemOfConf is.
                pfCarriageConfiguration.PresserFootTypesDirectionToRight[i2] = new PresserFootConfigFrontRear[2];
                pfCarriageConfiguration.PresserFootTypesDirectionToLeft[i2] = new PresserFootConfigFrontRear[2];

                // The elements are reset in place through the array, so all four slots start from
                // their Init state. Slots that the fill loop below skips keep that state.
                pfCarriageConfiguration.PresserFootTypesDirectionToRight[i2][0].Init();
                pfCarriageConfiguration.PresserFootTypesDirectionToRight[i2][1].Init();
                pfCarriageConfiguration.PresserFootTypesDirectionToLeft[i2][0].Init();
                pfCarriageConfiguration.PresserFootTypesDirectionToLeft[i2][1].Init();


            }

            var ptc = new PresserFootTypeConversion();

            // fill the cache pages ("PresserFootTypesDirectionToLeft"/"ToRight") for the presserfeet
            for (i = (int)KnittingSystem.S1; i <= pfCarriageConfiguration.maxSystemCurrentMachine; i++)
            {
                // Worked example with six systems and i = 2. ToLeft S2 gets the rear of S2 and the
                // front of S1 in [0], and the front of S2 and the rear of S3 in [1]. ToRight S5
                // gets the front of S2 and the rear of S3 in [0], and the rear of S2 and the front
                // of S1 in [1].
                KnittingSystem thisSystem = (KnittingSystem)i;

                // The ToLeft [0] rear and [1] front come from the system itself. The slots that
                // need a neighbour are filled below only when that neighbour exists.
                PresserFootTypeId presserFootTypeIdW = machinedata.Attrib.PresserFoot.GetTypeID(thisSystem, NeedleBed.Rear);
                pfCarriageConfiguration.PresserFootTypesDirectionToLeft[thisSystem][0].TypeRear = ptc.ConvertEnumToPresserFootTypeKind(presserFootTypeIdW);
                presserFootTypeIdW = machinedata.Attrib.PresserFoot.GetTypeID(thisSystem, NeedleBed.Front);
                pfCarriageConfiguration.PresserFootTypesDirectionToLeft[thisSystem][1].TypeFront = ptc.ConvertEnumToPresserFootTypeKind(presserFootTypeIdW);

                // the front presser foot of the previous system
                if (i > 1)
                {
                    // S1 has no preceding system, so its ToLeft [0] front slot keeps the Init
                    // value.
                    presserFootTypeIdW = machinedata.Attrib.PresserFoot.GetTypeID((KnittingSystem)(i - 1), NeedleBed.Front);
                    pfCarriageConfiguration.PresserFootTypesDirectionToLeft[thisSystem][0].TypeFront = ptc.ConvertEnumToPresserFootTypeKind(presserFootTypeIdW);
                }

                // the rear presser foot of the following system
                if (i < pfCarriageConfiguration.maxSystemCurrentMachine)
                {
                    // The last system has no following one, so its ToLeft [1] rear slot keeps the
                    // Init value.
                    presserFootTypeIdW = machinedata.Attrib.PresserFoot.GetTypeID((KnittingSystem)(i + 1), NeedleBed.Rear);
                    pfCarriageConfiguration.PresserFootTypesDirectionToLeft[thisSystem][1].TypeRear = ptc.ConvertEnumToPresserFootTypeKind(presserFootTypeIdW);
                }

                // mark the presserfoot types that are available in the machine
                pfCarriageConfiguration.PresserFootTypeAvailableRear[(int)pfCarriageConfiguration.PresserFootTypesDirectionToLeft[thisSystem][0].TypeRear] = true;
                pfCarriageConfiguration.PresserFootTypeAvailableFront[(int)pfCarriageConfiguration.PresserFootTypesDirectionToLeft[thisSystem][1].TypeFront] = true;
                pfCarriageConfiguration.PresserFootTypeAvailableRear[(int)pfCarriageConfiguration.PresserFootTypesDirectionToLeft[thisSystem][1].TypeRear] = true;
                pfCarriageConfiguration.PresserFootTypeAvailableFront[(int)pfCarriageConfiguration.PresserFootTypesDirectionToLeft[thisSystem][0].TypeFront] = true;

                // right side: the system assignment goes from 1,2,3,4,5,6 to 6,5,4,3,2,1
                KnittingSystem localSystem = (KnittingSystem)(pfCarriageConfiguration.maxSystemCurrentMachine + 1 - i);
                // localSystem = max + 1 - i mirrors the numbering: with six systems, i = 1 writes
                // the S6 entry and i = 6 the S1 entry. The slots are swapped as well, so the
                // ToRight [0] pair equals the ToLeft [1] pair of the same machine system, and
                // ToRight [1] equals ToLeft [0].
                presserFootTypeIdW = machinedata.Attrib.PresserFoot.GetTypeID(thisSystem, NeedleBed.Front);
                pfCarriageConfiguration.PresserFootTypesDirectionToRight[localSystem][0].TypeFront = ptc.ConvertEnumToPresserFootTypeKind(presserFootTypeIdW);
                presserFootTypeIdW = machinedata.Attrib.PresserFoot.GetTypeID(thisSystem, NeedleBed.Rear);
                pfCarriageConfiguration.PresserFootTypesDirectionToRight[localSystem][1].TypeRear = ptc.ConvertEnumToPresserFootTypeKind(presserFootTypeIdW);

                // The following system's rear foot exists only below the maximum; the highest
                // machine system, mirrored to S1, keeps the Init value in this slot.
                if (i < pfCarriageConfiguration.maxSystemCurrentMachine)
                {
                    presserFootTypeIdW = machinedata.Attrib.PresserFoot.GetTypeID((KnittingSystem)(i + 1), NeedleBed.Rear);
                    pfCarriageConfiguration.PresserFootTypesDirectionToRight[localSystem][0].TypeRear = ptc.ConvertEnumToPresserFootTypeKind(presserFootTypeIdW);
                }

                // The preceding system's front foot exists only above S1; machine system 1,
                // mirrored to the highest entry, keeps the Init value here.
                if (i > 1)
                {
                    presserFootTypeIdW = machinedata.Attrib.PresserFoot.GetTypeID((KnittingSystem)(i - 1), NeedleBed.Front);
                    pfCarriageConfiguration.PresserFootTypesDirectionToRight[localSystem][1].TypeFront = ptc.ConvertEnumToPresserFootTypeKind(presserFootTypeIdW);
                }



            } // MaxSystem-Loop

            // collect the used presserfoot types
            for (i = (int)KnittingSystem.S1; i <= pfCarriageConfiguration.maxSystemCurrentMachine; i++)
            {
                // Only the ToLeft table is scanned. The ToRight entries hold the same kinds in
                // mirrored slots, so this still collects every kind placed in either table, except
                // Undefined.
                if (pfCarriageConfiguration.PresserFootTypesDirectionToLeft[(KnittingSystem)i][0].TypeFront != PresserFootTypeKind.Undefined)
                {
                    AddPresserFootIdToListIfNotExistingInternal(pfCarriageConfiguration, pfCarriageConfiguration.PresserFootTypesDirectionToLeft[(KnittingSystem)i][0].TypeFront);
                }

                if (pfCarriageConfiguration.PresserFootTypesDirectionToLeft[(KnittingSystem)i][0].TypeRear != PresserFootTypeKind.Undefined)
                {
                    AddPresserFootIdToListIfNotExistingInternal(pfCarriageConfiguration, pfCarriageConfiguration.PresserFootTypesDirectionToLeft[(KnittingSystem)i][0].TypeRear);
                }

                if (pfCarriageConfiguration.PresserFootTypesDirectionToLeft[(KnittingSystem)i][1].TypeFront != PresserFootTypeKind.Undefined)
                {
                    AddPresserFootIdToListIfNotExistingInternal(pfCarriageConfiguration, pfCarriageConfiguration.PresserFootTypesDirectionToLeft[(KnittingSystem)i][1].TypeFront);
                }

                if (pfCarriageConfiguration.PresserFootTypesDirectionToLeft[(KnittingSystem)i][1].TypeRear != PresserFootTypeKind.Undefined)
                {
                    AddPresserFootIdToListIfNotExistingInternal(pfCarriageConfiguration, pfCarriageConfiguration.PresserFootTypesDirectionToLeft[(KnittingSystem)i][1].TypeRear);
                }

            } // for all systems to collect the presserfeet

            // read the machine information for all used presserfoot types
            for (i = 0; i < pfCarriageConfiguration.usedPresserFootTypes.Count; i++)
            {
                // Iterates the list collected above in order of first appearance. The list is not
                // changed inside this loop.
                var tempPfKind = pfCarriageConfiguration.usedPresserFootTypes[i];

                var pfTid = ptc.ConvertEnumToPresserFootTypeId(tempPfKind);

                // A type id of 9 or more stops initialisation with NotImplementedException. Start
                // catches that exception and reports STG_InternalError instead of running the
                // stroke generation.
                if ((int)pfTid >= 9)
                {
                    throw new NotImplementedException("Update of code for new presserfoot types required!");
                }

                // Machine data is requested once per distinct kind, because the list holds no
                // duplicates.
                var pfCfg = machinedata.Attrib.PresserFoot.GetPresserFootInfo(pfTid);

                // Data is stored for every collected kind before its slots may be cleared below.
                // Every table slot left with a defined kind therefore has an entry here that the
                // compatibility checks can index.
                pfCarriageConfiguration.PresserFootTypeData.Add(pfTid, pfCfg);

                // presserfeet that cannot be used for weaving or knitting in are removed from the corresponding tables
                if (!pfCfg.UsableAsWeaveIn)
                {
                    // A kind not usable for weaving is set to Undefined in the [0] slots of both
                    // tables for S1 up to the maximum. The weave checks then report no presser
                    // foot configured for it.
                    for (var directionLoop = KnittingSystem.S1; (int)directionLoop <= pfCarriageConfiguration.maxSystemCurrentMachine; directionLoop++)
                    {
                        if (pfCarriageConfiguration.PresserFootTypesDirectionToLeft[directionLoop][0].TypeFront == tempPfKind)
                        {
                            pfCarriageConfiguration.PresserFootTypesDirectionToLeft[directionLoop][0].TypeFront = PresserFootTypeKind.Undefined;
                        }

                        if (pfCarriageConfiguration.PresserFootTypesDirectionToLeft[directionLoop][0].TypeRear == tempPfKind)
                        {
                            pfCarriageConfiguration.PresserFootTypesDirectionToLeft[directionLoop][0].TypeRear = PresserFootTypeKind.Undefined;
                        }

                        if (pfCarriageConfiguration.PresserFootTypesDirectionToRight[directionLoop][0].TypeFront == tempPfKind)
                        {
                            pfCarriageConfiguration.PresserFootTypesDirectionToRight[directionLoop][0].TypeFront = PresserFootTypeKind.Undefined;
                        }

                        if (pfCarriageConfiguration.PresserFootTypesDirectionToRight[directionLoop][0].TypeRear == tempPfKind)
                        {
                            pfCarriageConfiguration.PresserFootTypesDirectionToRight[directionLoop][0].TypeRear = PresserFootTypeKind.Undefined;
                        }
                    }
                }

                // The same for knit-in, but on the [1] slots only, so a kind can stay usable for
                // one of the two uses and be removed from the other.
                if (!pfCfg.UsableAsKnittingIn)
                {
                    for (var directionLoop = KnittingSystem.S1; (int)directionLoop <= pfCarriageConfiguration.maxSystemCurrentMachine; directionLoop++)
                    {
                        if (pfCarriageConfiguration.PresserFootTypesDirectionToLeft[directionLoop][1].TypeFront == tempPfKind)
                        {
                            pfCarriageConfiguration.PresserFootTypesDirectionToLeft[directionLoop][1].TypeFront = PresserFootTypeKind.Undefined;
                        }

                        if (pfCarriageConfiguration.PresserFootTypesDirectionToLeft[directionLoop][1].TypeRear == tempPfKind)
                        {
                            pfCarriageConfiguration.PresserFootTypesDirectionToLeft[directionLoop][1].TypeRear = PresserFootTypeKind.Undefined;
                        }

                        if (pfCarriageConfiguration.PresserFootTypesDirectionToRight[directionLoop][1].TypeFront == tempPfKind)
                        {
                            pfCarriageConfiguration.PresserFootTypesDirectionToRight[directionLoop][1].TypeFront = PresserFootTypeKind.Undefined;
                        }

                        if (pfCarriageConfiguration.PresserFootTypesDirectionToRight[directionLoop][1].TypeRear == tempPfKind)
                        {
                            pfCarriageConfiguration.PresserFootTypesDirectionToRight[directionLoop][1].TypeRear = PresserFootTypeKind.Undefined;
                        }
                    }
                }
            }
        }



        /// <summary>
        /// adds an element (key/Presserfoot Type) if not added already
        /// </summary>
        private void AddPresserFootIdToListIfNotExistingInternal(PresserFootCarriageConfiguration pfCarriageConfiguration, PresserFootTypeKind id)
        {
            // The linear scan keeps the list free of duplicates and in order of first appearance,
            // because new kinds are only appended at the end.
            for (var i = 0; i < pfCarriageConfiguration.usedPresserFootTypes.Count; i++)
            {
                if (pfCarriageConfiguration.usedPresserFootTypes[i] == id)
                {
                    return;
                }
            }
            pfCarriageConfiguration.usedPresserFootTypes.Add(id);
        }


        /// <inheritdoc />
        public override string UnitAbbreviation => EvidenceMessageKind.STG.ToString();

        /// <inheritdoc />
        public override void Start()
        {
            // Covers the whole pattern, rows 0 to NrOfRows - 1. With an empty pattern the upper
            // bound passed on is -1.
            Start(0, State.NrOfRows - 1);
        }

        /// <param name="fromRowIndex"> The row index where we start the Stroke Generation.</param>
        /// <param name="toRowIndex">: The row index where we stop the Stroke Generation.</param>>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            // Every later stage of the run receives this accessor, and the finally block at the
            // end calls its Cleanup.
            var globAccessor = new StrokeGenGlobAccessor(this, SinglePattern, true);
            // Without machine configuration data neither the presser foot lookup nor the stages
            // can run, so the run ends with a STG_ClampOfYcsNotPossible message. This return comes
            // before the try, so Cleanup in the finally block is not reached on this path.
            if (globAccessor.McConfigData == null)
            {
                var error = new ProcessingAndErrorState
                {
                    ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_ClampOfYcsNotPossible
                };
                // BuildErrorMessage returns null for kind 0 or a kind it has no case for, hence
                // the null check before AddMessage. The same check comes before each AddMessage
                // call in this method.
                var message = BuildErrorMessage(State, error);
                if (message != null)
                {
                    AddMessage(message);
                }

                return;
            }

            try
            {
                // precalculate an internal presserfoot table for the corresponding machine and its configs
                PresserFootCarriageConfiguration = new PresserFootCarriageConfiguration();
                 // Must run before pre-processing, which receives the finished configuration.
                 // MaxUsableKnitSys becomes maxSystemCurrentMachine and so bounds every system
                 // loop of the compatibility checks.
                 InitPresserFootConfig(PresserFootCarriageConfiguration, globAccessor.McConfigData.MachineData, globAccessor.McConfigData.MaxUsableKnitSys);

                AlreadyDisplayedWarnings = new List<ProcessUnitStrokeGenerationMessageKind>();

                // Pre-processing receives this unit along with the state and the presser foot
                // configuration. A Failed status ends the run with its message; any other status
                // lets the run continue.
                var preProcessingStatus = PreProcessingStrokeGeneration.PreProcessStrokes(State, this, PresserFootCarriageConfiguration);
                if (preProcessingStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    var message = BuildErrorMessage(globAccessor.State, preProcessingStatus);
                    if (message != null)
                    {
                        AddMessage(message);
                    }
                    return;
                }
  
                // Must come first, because the next line stores its result into PatternCache.
                globAccessor.InitPatternCacheAndOptimization();
                // Maps each yarn carrier key to the id of the first row outside a switchable cycle
                // after the key's first use inside one; GetRowsAfterSwitchableCycle describes the
                // rule.
                globAccessor.PatternCache.RowsWithYcAfterSwitchableCycles = GetRowsAfterSwitchableCycle(globAccessor.State, globAccessor.TableCycle);


                #region D
                // Processes rows fromRowIndex to toRowIndex and returns the strokes through
                // strokeDataList. Status and list are handled separately below, so strokes are
                // written to the pattern even when the status is Failed.
                var strokeErrorStatus = RowProcessing.ExecuteRowProcessing(fromRowIndex, toRowIndex, out var strokeDataList, globAccessor);


                if (strokeErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.NotPossible)
                {
                    // NotPossible is treated like OK from here on: post-processing still runs, and
                    // no message is built for it.
                    strokeErrorStatus.Status = ProcessingAndErrorState.ProcessingStatus.Ok;
                }

                if (strokeDataList != null)
                {
                    // The write comes before the status checks. An exception thrown inside it is
                    // caught below and reported as STG_InternalError.
                    WriteStrokeDataToPattern(strokeDataList, globAccessor);
                }
                #endregion

                if (strokeErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Ok)
                {
                    // Post-processing runs only for OK, including a NotPossible turned into OK
                    // above; any other status skips it.
                    PostProcessingStrokeGeneration.ExecutePostProcessing(globAccessor);
                }

                // Only Failed builds a message here. A status other than OK or Failed ends the run
                // without a message.
                if (strokeErrorStatus.Status == ProcessingAndErrorState.ProcessingStatus.Failed)
                {
                    var message = BuildErrorMessage(globAccessor.State, strokeErrorStatus);
                    if (message != null)
                    {
                        AddMessage(message);
                    }

                    return;
                }
            }
            catch (Exception e)
            {
                // Any other exception, from any stage, becomes a STG_InternalError message instead
                // of reaching the caller. A ThreadAbortException adds no message.
                if (e is not ThreadAbortException)
                {
                    var error = new ProcessingAndErrorState
                    {
                        ErrorNumber = ProcessUnitStrokeGenerationMessageKind.STG_InternalError,
                    };
                    // Only the kind is set on this state; no row or column is recorded for the
                    // failure.
                    var message = BuildErrorMessage(State, error);
                    if (message != null)
                    {
                        AddMessage(message);
                    }
                }
            }
            finally
            {
                // Runs after every exit inside the try, including the returns after a failed
                // pre-processing or a failed row processing.
                globAccessor.Cleanup();
            }
        }
        


        /// <summary>
        /// Gets a new dictionary indicating for each Ycs in the provided state the first row that happens after the yc is completely switchabled off and not used afterwards again.
        /// </summary>
        public IDictionary<Key16, uint> GetRowsAfterSwitchableCycle(IStateDataBase state, ITableRefCycle tableCycle)
        {
            // The values are row ids, not row indexes.
            IDictionary<Key16, uint> rowsMap = new Dictionary<Key16, uint>();
            // A key goes into exactly one of these two lists. The first row in which it appears
            // decides which one: inside a switchable cycle or not.
            List<Key16> usedInsideSwitchableCycle = new List<Key16>();
            List<Key16> usedOutsideSwitchableCycle = new List<Key16>();

            // Rows are visited in the order state.Rows yields them, and that order decides what
            // counts as first use and as the first row after it.
            foreach (var rowData in state.Rows)
            {
                foreach (var ycControlData in rowData.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                {
                    // Passing false keeps cycles with RSIndex 17 from counting as switchable here.
                    // The result depends only on the row, yet it is evaluated again for each yarn
                    // carrier of the row.
                    bool isRowInsideSwitchableCycle = IsRowInsideSwitchableCycle(tableCycle, rowData, false);
                    // The first sighting alone classifies the key; later rows never move it to the
                    // other list.
                    if(!usedInsideSwitchableCycle.Contains(ycControlData.YcColorKey) && !usedOutsideSwitchableCycle.Contains(ycControlData.YcColorKey))
                    {
                        if (isRowInsideSwitchableCycle)
                        {
                            usedInsideSwitchableCycle.Add(ycControlData.YcColorKey);
                        }
                        else
                        {
                            usedOutsideSwitchableCycle.Add(ycControlData.YcColorKey);
                        }
                    }
                    // A key first met inside a cycle records the first later row outside every
                    // switchable cycle, and ContainsKey keeps that first row. Example: key A used
                    // in rows 5 and 6 inside a cycle and in row 7 outside gives A -> 7. A key
                    // first met outside a cycle never gets an entry.
                    if (!isRowInsideSwitchableCycle && usedInsideSwitchableCycle.Contains(ycControlData.YcColorKey) && !rowsMap.ContainsKey(ycControlData.YcColorKey))
                    {
                        rowsMap.Add(ycControlData.YcColorKey, rowData.RowId);
                    }
                }
            }

            return rowsMap;
        }

        /// <summary>
        /// Returns a position from one of two fixed tables: one for 8 tracks or fewer, one for
        /// more. The left side returns the table value as is; the right side adds
        /// needleBedWidthNic32 to it. A width of 0 throws NotImplementedException before any
        /// lookup.
        /// </summary>
        internal int GetParkingPos(bool leftSide, int trackNo, int needleBedWidthNic32, int totalTrackCount)
        {
            if (needleBedWidthNic32 == 0)
            {
                throw new NotImplementedException();
            }

            // With 8 tracks or fewer, a trackNo outside 1 to 8 returns 0 instead of throwing.
            if (totalTrackCount <= 8)
            {
                // simple in center
                switch (trackNo)
                {
                    case 1:
                        return leftSide ? 1904 : 1936 + needleBedWidthNic32;
                    case 2:
                        // Example: track 2 on the right with a width of 100 returns 1954 + 100 =
                        // 2054. On the left it returns 1884, whatever the width.
                        return leftSide ? 1884 : 1954 + needleBedWidthNic32;
                    case 3:
                        return leftSide ? 1864 : 1972 + needleBedWidthNic32;
                    case 4:
                        return leftSide ? 1844 : 1990 + needleBedWidthNic32;
                    case 5:
                        return leftSide ? 1894 : 1944 + needleBedWidthNic32;
                    case 6:
                        return leftSide ? 1874 : 1962 + needleBedWidthNic32;
                    case 7:
                        return leftSide ? 1854 : 1980 + needleBedWidthNic32;
                    case 8:
                        return leftSide ? 1834 : 1986 + needleBedWidthNic32;
                }

                // The fallback for the small-track table only. The crowded table below has no such
                // fallback.
                return 0;
            }
            else
            {
                // crowded: less space between the tracks
                switch (trackNo)
                {
                    // With more than 8 tracks the tracks 1 to 16 are covered, and the right-side
                    // values again add the bed width.
                    case 1:
                        return leftSide ? 1912 : 1928 + needleBedWidthNic32;
                    case 2:
                        return leftSide ? 1902 : 1938 + needleBedWidthNic32;
                    case 3:
                        return leftSide ? 1892 : 1948 + needleBedWidthNic32;
                    case 4:
                        return leftSide ? 1882 : 1958 + needleBedWidthNic32;
                    case 5:
                        return leftSide ? 1872 : 1968 + needleBedWidthNic32;
                    case 6:
                        return leftSide ? 1862 : 1978 + needleBedWidthNic32;
                    case 7:
                        return leftSide ? 1852 : 1988 + needleBedWidthNic32;
                    case 8:
                        return leftSide ? 1842 : 1998 + needleBedWidthNic32;
                    case 9:
                        return leftSide ? 1907 : 1933 + needleBedWidthNic32;
                    case 10:
                        return leftSide ? 1897 : 1943 + needleBedWidthNic32;
                    case 11:
                        return leftSide ? 1887 : 1953 + needleBedWidthNic32;
                    case 12:
                        return leftSide ? 1877 : 1963 + needleBedWidthNic32;
                    case 13:
                        return leftSide ? 1867 : 1973 + needleBedWidthNic32;
                    case 14:
                        return leftSide ? 1857 : 1983 + needleBedWidthNic32;
                    case 15:
                        return leftSide ? 1847 : 1993 + needleBedWidthNic32;
                    case 16:
                        return leftSide ? 1837 : 2003 + needleBedWidthNic32;
                }
            }

            // Reached only from the branch for more than 8 tracks, when trackNo is outside 1 to
            // 16.
            throw new NotImplementedException();
        }


        private bool IsRowInsideSwitchableCycle(ITableRefCycle tableCycle, IRowData row, bool handleRs17CyclesAsRegularSwitchableCycles)
        {
            // The row counts as inside when a qualifying cycle key is found. The flag passed
            // through decides whether cycles with RSIndex 17 qualify.
            Key16 firstsco = GetFirstSwitchableCycleKeyOfRow(tableCycle, row, handleRs17CyclesAsRegularSwitchableCycles);
            if (firstsco.Key != Key16.Empty.Key)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first cycle key of the row whose table entry has the behaviour
        /// RowSwitchableCycle or RowIndividualSwitchableRow. It returns Key16.Empty when no key
        /// qualifies or the table is null. Keys missing from the table are skipped, and with the
        /// flag false a cycle whose RSIndex is 17 is skipped as well.
        /// </summary>
        private Key16 GetFirstSwitchableCycleKeyOfRow(ITableRefCycle tableCycle, IRowData row, bool handleRs17CyclesAsRegularSwitchableCycles)
        {
            Key16 returnValue = Key16.Empty;

            if (tableCycle != null)
            {
                // The search follows the order in which Keys yields the row's cycle keys, so with
                // two qualifying cycles the one listed first wins.
                List<Key16> cycleOfCurRow = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.ToList();

                foreach (Key16 currentSco in cycleOfCurRow)
                {
                    if (tableCycle.ContainsKey(currentSco))
                    {
                        bool isNotRegularSc = false;
                        // RSIndex must have a value for the cycle to be excluded; a cycle without
                        // RSIndex is never excluded by this test.
                        if (!handleRs17CyclesAsRegularSwitchableCycles && tableCycle[currentSco].RSIndex.HasValue && tableCycle[currentSco].RSIndex.Value == 17)
                        {
                            isNotRegularSc = true;
                        }

                        // The two behaviours qualify equally; other behaviours, such as
                        // RowAlternativleySwitchableRow, do not make a row count as inside.
                        if ((tableCycle[currentSco].CycleBehavior == CycleBehaviorType.RowSwitchableCycle ||
                             tableCycle[currentSco].CycleBehavior == CycleBehaviorType.RowIndividualSwitchableRow) && !isNotRegularSc)
                        {
                            return currentSco;
                        }
                    }
                }

                return returnValue;
            }

            return returnValue;
        }


        /// <summary>Creates a <see cref="EvidenceMessage"/> based on the <see cref="ProcessingAndErrorState"/>, resp.
        /// <see cref="ProcessUnitStrokeGenerationMessageKind"/>.
        /// </summary>
        /// <param name="currentState"> The current state.</param>
        /// <param name="processingAndErrorStatus">
        /// The processing and error status. _errorPar_ is used as input.
        /// </param>
        /// <returns> The message. Null if the <see cref="ProcessingAndErrorState.ErrorNumber"/> is 0 (no message).</returns>>
        [CanBeNull]
        public EvidenceMessage BuildErrorMessage(ISinglePatternStateDataBase currentState, ProcessingAndErrorState processingAndErrorStatus)
        {

            // Kind 0 is the no-error marker that the compatibility checks return on success, so
            // nothing is shown for it.
            if (processingAndErrorStatus.ErrorNumber == 0)
            {
                return null;
            }

            EvidenceMessage message;


            // These defaults stay in place when the row id is not found: row number 1, an empty
            // search query, an empty query list and no error position. Only STG_InternalError uses
            // errorRow.
            int errorRow = 1;
            string searchQuery = string.Empty;
            List<string> searchQueries = new List<string>();
            // Each entry points at a control data column of a row by the row's uid. Every case in
            // this method leaves the column id null.
            List<(uint? colId, uint rowUid, ControlDataKind? cd)> positions = new List<(uint? colId, uint rowUid, ControlDataKind? cd)>();



            // currentState must not be null. A row id missing from the state yields null here and
            // skips all row-dependent setup.
            var croData = currentState!.GetRowByUid(processingAndErrorStatus.RowId);
            Position<uint>? errorPos = null;

            if (croData != null)
            {
                // The query comes from the ISearchQueryBuilder that the dependency injection
                // factory returns. It goes both into searchQuery and into searchQueries, because
                // each message type takes one or the other.
                searchQuery = DependencyInjectionFactory.GetInstance<ISearchQueryBuilder>().SearchRowById(processingAndErrorStatus.RowId);
                searchQueries.Add(searchQuery);

                // The message shows RowNumber, not RowIndex.
                errorRow = croData.RowNumber;

                if (processingAndErrorStatus.ColumnIndex.HasValue)
                {
                    // Example: with no column index and 200 needles the position is taken at
                    // needle index 100 of the row; integer division also gives 100 for 201
                    // needles.
                    errorPos = currentState.GetPositionIdsAtIndex(processingAndErrorStatus.ColumnIndex.Value, croData.RowIndex);
                }
                else
                {
                    errorPos = currentState.GetPositionIdsAtIndex(currentState.NrOfNeedles / 2, croData.RowIndex);
                }
            }
            // Two message shapes follow. One takes the single search query and errorPos. The other
            // takes the query list and the positions list, to which each case adds the control
            // columns to mark for the failing row.
            switch (processingAndErrorStatus.ErrorNumber)
            {
                // Hare/Hedge
                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfHareAndHedgehogError:
                    {
                        // Single-query shape: the state, the search query and errorPos, which
                        // stays null when the row was not found.
                        message = new STG_RowProcAdfHareAndHedgehogErrorMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfOnlyNaFloatAllowed:
                    {
                        message = new STG_RowProcAdfOnlyNaFloatAllowedMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfMaxOneNaFloatAllowed:
                    {
                        message = new STG_RowProcAdfMaxOneNaFloatAllowedMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcAdfNoYarnCarriersUsed:
                    {
                        message = new STG_RowProcAdfNoYarnCarriersUsedMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampOnRacking:
                    {
                        // List shape: marks the rear racking column of the failing row.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.RackingRearValue));

                        message = new STG_RowProcCannotClampOnRackingMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotClampGivenDirection:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.CarriageDirection));

                        message = new STG_RowProcCannotClampGivenDirectionMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;


                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcMachineCannotClamp:
                    {
                        message = new STG_RowProcMachineCannotClampMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;



                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcCannotGetYarnCarrierOnRacking:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.RackingRearValue));
                        message = new STG_RowProcCannotGetYarnCarrierOnRackingMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcMustNotClampTwice:
                    {
                        message = new STG_RowProcMustNotClampTwiceMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // no system used
                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotValid:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));
                        message = new STG_RowProcKnittingSystemNotValidMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampConfNotValidForPlatingYarnCarrier:
                    {
                        // Built from a null argument only, so no row information reaches this
                        // message.
                        message = new STG_RowProcClampConfNotValidForPlatingYarnCarrierMessage(null);
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_PreProcNoCarriageDirectionInKnitRow:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.CarriageDirection));
                        message = new STG_PreProcNoCarriageDirectionInKnitRowMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcYcSameDirection:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.CarriageDirection));
                        // In shapes with a parameter, ErrorParam comes first and is passed on
                        // unchanged.
                        message = new STG_RowProcYcSameDirectionMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcKnittingSystemNotAvailable:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));
                        message = new STG_RowProcKnittingSystemNotAvailableMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcYarnCarrierNotAccessible:
                    {
                        // Marks the yarn carrier column of the failing row; ErrorParam is passed
                        // on as well.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.Ycs));

                        message = new STG_RowProcYarnCarrierNotAccessibleMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcInvalidCombinatioOfNeedleactions:
                    {
                        message = new STG_RowProcInvalidCombinatioOfNeedleactionsMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_InternalError:
                    {
                        // The only case that passes errorRow, so this message gets the row number,
                        // or 1 when the row was not found.
                        message = new STG_InternalErrorMessage(
                            errorRow,
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoCombinationOfCarriageDirectionAndSystemPossible:
                    {
                        // Both the knitting system column and the carriage direction column are
                        // marked for this kind.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.CarriageDirection));

                        message = new STG_NoCombinationOfCarriageDirectionAndSystemPossibleMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_CyclesOverlapping:
                    {
                        // The cycle kinds from here on mark the Cycles column of the row.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.Cycles));

                        message = new STG_CyclesOverlappingMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsCarriageDirection:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.Cycles));

                        message = new STG_CyclesNoTourRunningsCarriageDirectionMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_CyclesNoTourRunningsYcPostions:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.Cycles));

                        // This case and the divided-cam stitch length case further down are the
                        // only ones that also pass ErrorParam2.
                        message = new STG_CyclesNoTourRunningsYcPostionsMessage(
                            processingAndErrorStatus.ErrorParam,
                            processingAndErrorStatus.ErrorParam2,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_CyclesNotSameNeedleOccupancy:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.Cycles));

                        message = new STG_CyclesNotSameNeedleOccupancyMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplit:
                    {
                        message = new STG_NoSystemIsConfiguredToSplitMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // SystemIsConfiguredForLoopSinking
                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForLoopSinking:
                    {
                        // Apart from the two split kinds, the NoSystemIsConfigured kinds put
                        // ErrorParam before the single-query arguments.
                        message = new STG_NoSystemIsConfiguredForLoopSinkingMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // SystemIsConfiguredForTransfer
                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransfer:
                    {
                        message = new STG_NoSystemIsConfiguredForTransferMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // SystemIsConfiguredForTransferToAdditionalBed
                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferToAdditionalBed:
                    {
                        message = new STG_NoSystemIsConfiguredForTransferToAdditionalBedMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // SystemIsConfiguredForTransferFromAdditionalBed
                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTransferFromAdditionalBed:
                    {
                        message = new STG_NoSystemIsConfiguredForTransferFromAdditionalBedMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForStitch:
                    {
                        message = new STG_NoSystemIsConfiguredForStitchMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // SystemIsConfiguredForTuck
                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForTuck:
                    {
                        message = new STG_NoSystemIsConfiguredForTuckMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootInputFunctionsToAsopMismatch
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserFootCommandNotCompatibleWithMachineConfiguration:
                    {
                        // Presser foot command, type and usage kinds mark the PresserFootW column
                        // of the row.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserFootCommandNotCompatibleWithMachineConfigurationMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // Weft RowAndFixingRowSeparated
                case ProcessUnitStrokeGenerationMessageKind.STG_WeftRowAndFixingRowSeparated:
                    {
                        // other version: positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.NeedleActionColorIndexRear));

                        message = new STG_WeftRowAndFixingRowSeparatedMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossing:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.Ycs));

                        message = new STG_CannotGetYarnCarrierOutOfClampBecauseYarnCrossingMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenTuck:
                    {
                        message = new STG_NoSystemIsConfiguredForNotSunkenTuckMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_SystemDefinedInColorParameterTableIsNotPossible:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));

                        message = new STG_SystemDefinedInColorParameterTableIsNotPossibleMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_WrongCarrigeDirectionForCollectionClampCommand:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.CarriageDirection));

                        message = new STG_WrongCarrigeDirectionForCollectionClampCommandMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                //NeedleCollisionFromCorrectionOfInlayposInCurrentSystem
                case ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystem:
                    {
                        message = new STG_NeedlecollisionFromCorrectionOfInlayposInCurrentSystemMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                //NeedleCollisionFromCorrectionOfInlayposInPreviousSystem
                case ProcessUnitStrokeGenerationMessageKind.STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystem:
                    {
                        message = new STG_NeedlecollisionFromCorrectionOfInlayposInPreviousSystemMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // QwErr_yarncarrier_setSelection_setsToNotUsePresserFootsWithQwithWeftfunction
                case ProcessUnitStrokeGenerationMessageKind.STG_QwWithWeftFunctionWithoutPresserFootUsage:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));
                        // other version: positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.NeedleSelection));

                        message = new STG_QwWithWeftFunctionWithoutPresserFootUsageMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_sideForPresserfootTypeDeflectorNotPossible
                case ProcessUnitStrokeGenerationMessageKind.STG_SideForPresserfootTypeDeflectorNotPossible:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_SideForPresserfootTypeDeflectorNotPossibleMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NotSupportedPresserfootTypeDetected:
                    {
                        message = new STG_NotSupportedPresserfootTypeDetectedMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // QwErr_pji_exe_PresserfootTypeNotAvailableInConfig
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserFootTypeNotAvailableInConfig:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserFootTypeNotAvailableInConfigMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_exe_PresserfootTypeOnSideNotAvailable
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootTypeOnSideNotAvailable:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserfootTypeOnSideNotAvailableMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_yarncarrier_setSelection_setsToNotUsePresserFootsWithQwithQmalformation
                case ProcessUnitStrokeGenerationMessageKind.STG_QwWithoutPresserFootUsageWithNeedleSelection:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_QwWithoutPresserFootUsageWithNeedleSelectionMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                //  QwErr_pji_test_presserfootWeaveNotCompatiblewithWeftfunction
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatiblewithWeftfunction:
                    {

                        // Returned by the weave checks when the WithQ function for the side and
                        // direction is missing.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserfootWeaveNotCompatiblewithWeftfunctionMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystem:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserfootWeaveNotcompatibleBecauseTransferOrSplitInCurrentsystemMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootWeaveNotCompatibleBecauseKnitinCurrentsystem
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystem:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserfootWeaveNotCompatibleBecauseKnitinCurrentsystemMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystem:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserfootWeaveNotCompatibleBecauseTransferOrsSlitInPredecessionSystemMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystem:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserfootWeaveNotCompatibleBecauseKnitinPredecessionSystemMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystem:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PresserfootWeaveNotCompatibleBecauseNoPresserfootConfigureAtsystemMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystem:
                    {
                        // The knit-in kinds mark the PresserFootE column; the weave kinds above
                        // mark PresserFootW.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootE));

                        message = new STG_PresserfootKnitInNotCompatibleBecauseTransferOrSplitInCurrentsystemMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootKnitInNotCompatibleBecauseKnitInCurrentsystem
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystem:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootE));

                        message = new STG_PresserfootKnitInNotCompatibleBecauseKnitInCurrentsystemMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_presserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem
                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystem:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootE));

                        message = new STG_PresserfootKnitInNotCompatibleBecauseNoPresserfootConfiguaredAtSystemMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_PresserfootNotCompatibleNoSystemForRowSettingFound:
                    {
                        // Marks both the W presser foot column and the knitting system column.
                        // IsPresserFootCompatibleWithRowData returns this kind when no system fits
                        // the row.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));


                        message = new STG_PresserfootNotCompatibleNoSystemForRowSettingFoundMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // DevorreOneSysInSystemNotPossible
                case ProcessUnitStrokeGenerationMessageKind.STG_Devoree1SysInSystemNotPossible:
                    {
                        // other version: positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.DesignColorKey));
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));

                        message = new STG_Devoree1SysInSystemNotPossibleMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;
                //WeftYarnNotInsameStrokeThanKnitYarn
                case ProcessUnitStrokeGenerationMessageKind.STG_WeftYarnNotInsameStrokeThanKnitYarn:
                    {
                        // other version: positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.NeedleActionColorIndexRear));
                        message = new STG_WeftYarnNotInsameStrokeThanKnitYarnMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_DifferentFournisseurValuesInStrokeDetected:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.Fournisseur));

                        message = new STG_DifferentFournisseurValuesInStrokeDetectedMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_YcTypeQnotCompatibleWithSinker:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_YcTypeQnotCompatibleWithSinkerMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // Erste(!) PtR-Reihe erkannt (keine vorherige PtR-Reihe vorhanden), jedoch kein Plusch System vorhanden
                case ProcessUnitStrokeGenerationMessageKind.STG_NoPlueschSysUsed:
                    {
                        // other version: positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.DesignColorKey));

                        message = new STG_NoPlueschSysUsedMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                //PlueschErr_Cannot_determine_knitting_system_to_use_because_no_valid_needle_selection_row_is_available
                case ProcessUnitStrokeGenerationMessageKind.STG_PlueschNoValidNeedleSelection:
                    {
                        message = new STG_PlueschNoValidNeedleSelectionMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // The stitch cam is not allowed to be set absolutely below construction value
                case ProcessUnitStrokeGenerationMessageKind.STG_StitchCamMaxStitchLength:
                    {
                        // Both the StitchLengthFront and StitchLengthSecondFront columns are
                        // marked.
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.StitchLengthFront));
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.StitchLengthSecondFront));


                        message = new STG_StitchCamMaxStitchLengthMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_HoldingDeepInSystemNotPossible:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));

                        message = new STG_HoldingDeepInSystemNotPossibleMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // QwErr_pji_test_plating_prototype_presserfootTypeToUse
                case ProcessUnitStrokeGenerationMessageKind.STG_PlatingYarnInRowWithDifferentPresserFootSetting:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));

                        message = new STG_PlatingYarnInRowWithDifferentPresserFootSettingMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;


                case ProcessUnitStrokeGenerationMessageKind.STG_UsageOfQsInRowWithNeedleSelection:
                    {
                        // other version: positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.NeedleActionColorIndexRear));

                        message = new STG_UsageOfQsInRowWithNeedleSelectionMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_UsageOfWeftNeedleActionWithoutWeftOfYc:
                    {
                        message = new STG_UsageOfWeftNeedleActionWithoutWeftOfYcMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // QwErr_format_machineTypeCanNotSplit
                case ProcessUnitStrokeGenerationMessageKind.STG_MachineTypeCanNotSplit:
                    {
                        message = new STG_MachineTypeCanNotSplitMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_MachineCanNotKnitPts:
                    {
                        message = new STG_MachineCanNotKnitPtsMessage(
                            State,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredToSplitRear:
                    {
                        message = new STG_NoSystemIsConfiguredToSplitRearMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForHoldingDeep:
                    {
                        message = new STG_NoSystemIsConfiguredForHoldingDeepMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_StitchLengthExceedsMaxValueForDevidedCam:
                    {
                        // ErrorParam also selects the column: exactly "^" marks the second stitch
                        // length column, any other value the first. It is still passed on to the
                        // message.
                        if (processingAndErrorStatus.ErrorParam == "^")
                        {
                            positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.StitchLengthSecondFront));
                        }
                        else
                        {
                            positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.StitchLengthFront));
                        }

                        message = new STG_StitchLengthExceedsMaxValueForDevidedCamMessage(
                            processingAndErrorStatus.ErrorParam,
                            processingAndErrorStatus.ErrorParam2,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessible:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));

                        message = new STG_RowProcClampNotAccessibleMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycle:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));

                        message = new STG_RowProcClampNotAccessibleBecauseSwitchableCycleMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarning:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.KnittingSystem));

                        // The warning variant takes the same arguments and column as the error
                        // case above.
                        message = new STG_RowProcClampNotAccessibleBecauseSwitchableCycleWarningMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarning:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.CarriageDirection));

                        message = new STG_CarriageDirectionInRowWithAdditionalTransferIgnoredWarningMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // TransferFromAndToAddionalBedIsWrong
                case ProcessUnitStrokeGenerationMessageKind.STG_TransferFromAndToAddionalBedIsWrong:
                    {
                        message = new STG_TransferFromAndToAddionalBedIsWrongMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_AsyncTandemKnittingWithLeftRightKnittingInSameRow:
                    {
                        message = new STG_AsyncTandemKnittingWithLeftRightKnittingInSameRowMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForNotSunkenStitch:
                    {
                        message = new STG_NoSystemIsConfiguredForNotSunkenStitchMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystem:
                    {
                        message = new STG_CollisionWithSinkerFromCorrectionOfInlayposInCurrentSystemMessage(
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForDevorreOneSystem:
                    {
                        message = new STG_NoSystemIsConfiguredForDevorreOneSystemMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_ClampOfYcsNotPossible:
                    {
                        // Built from null only. Start uses this kind when the machine
                        // configuration data is missing.
                        message = new STG_ClampOfYcsNotPossibleMessage(
                        null);
                    }
                    break;

                case ProcessUnitStrokeGenerationMessageKind.STG_NoSystemIsConfiguredForFlexPly:
                    {
                        message = new STG_NoSystemIsConfiguredForDevorreOneSystemMessage(
                            processingAndErrorStatus.ErrorParam,
                            currentState,
                            searchQuery,
                            errorPos
                        );
                    }
                    break;

                // QwErr_yarncarrier_setSelection_setsToNotUsePresserFootsWithQtwithWeftfunction
                case ProcessUnitStrokeGenerationMessageKind.STG_QtWithWeftFunctionWithoutPresserFootUsage:
                    {
                        positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.PresserFootW));
                        // other version: positions.Add((null, processingAndErrorStatus.RowId, ControlDataKind.NeedleSelection));

                        message = new STG_QtWithWeftFunctionWithoutPresserFootUsageMessage(
                            currentState,
                            searchQueries,
                            positions
                        );
                    }
                    break;

                // show all rows that are affected
                case ProcessUnitStrokeGenerationMessageKind.STG_RRKnittingIsNotPossibleForCurrentMcConfiguration:

                    // The only case that reads RowIds: each listed row gets its rear racking
                    // column marked, and an empty RowIds adds no position.
                    foreach (var badRows in processingAndErrorStatus.RowIds)
                    {
                        positions.Add((null, badRows, ControlDataKind.RackingRearValue));

                    }
                    message = new STG_RRKnittingIsNotPossibleForCurrentMcConfigurationMessage(
                                            currentState,
                                            searchQueries,
                                            positions
                                        );
                    break;

                default:
                    {
                        // A kind without a case gives null. Each caller in this class checks for
                        // null before AddMessage, so such kinds produce no message.
                        message = null;
                    }
                    break;

            }

            return message;
        }

        /// <summary>
        /// Write the strokeData to the pattern
        /// </summary>
        /// <param name="strokes">Stroke to be written</param>
        /// <param name="globAccessor">Config accessor</param>
        internal static void WriteStrokeDataToPattern(List<StrokeData> strokes, StrokeGenGlobAccessor globAccessor)
        {
            // The comparisons below use the Key member of this key.
            var noColorKey = Key16.Empty;

            // All control data kinds. The full array goes to the left area rows in ProcessRowArea,
            // the filtered one to the right area rows.
            var dtypes = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
            // The filter removes CollectionClamp, so a split row's collection clamp data goes only
            // to its left area row.
            var controlDataToCopy = dtypes.ToList().FindAll(entry => true /* other version: entry != ControlDataKind.Key12 */ && true /* other version: entry != ControlDataKind.Comment */ && entry != ControlDataKind.CollectionClamp).ToArray();
            var isUndoAbility = globAccessor.State.IsUndoAbility;
            // Undo recording is off while rows are inserted, changed and removed; the saved
            // setting is put back at the very end of the method.
            globAccessor.State.IsUndoAbility = false;
            // The insert position for additional rows. After each stroke row it becomes that row's
            // index, so the next additional row goes next to the last written one.
            var insertIdx = 0;
            var patternColumnCount = globAccessor.State.NrOfNeedles;
            // The reference row whose data is copied into the next additional row. It starts at
            // the first pattern row, so the pattern must have at least one row, and then follows
            // the last written row.
            var lastAddedRow = globAccessor.State.Rows.First();
            // Maps an original row uid to the two area rows made from it. The originals are
            // removed once all strokes are written.
            var createdRowAreas = new Dictionary<uint, (IRowData leftAreaRowData, IRowData rightAreaRowData)>();
            // Carries the last known rear racking value across strokes. It resolves a stroke whose
            // rows all have unknown racking.
            sbyte? rackingPosRearNeedleBedNeedlesGreaterZeroMin = null;

            // create stroke into pattern
            for (var strokeIndex = 0; strokeIndex < strokes.Count; strokeIndex++)
            {
                var stroke = strokes[strokeIndex];
                // Set when a row with unknown racking appears before any known value in this
                // stroke. It triggers the backfill after the stroke's last row.
                var strokeRacking = false;
                // The latest known rear racking in this stroke; reset for every stroke.
                sbyte? lastKnownRackingPos = null;
                // Reset for every stroke and cleared after its first S1 to S6 row, so the presser
                // foot correction check below runs at most once per stroke.
                var firstStroke = true;
                // One-based position of the row within its stroke, used by the racking
                // modification rules.
                var strokeRowIndex = 0;
                foreach (var strokeRow in stroke.StrokeRows)
                {
                    strokeRowIndex++;
                    IRowData tmp = null;
                    // Each stroke row is either an additional row to insert or an existing row
                    // with a RowId. tmp is used without a null check after this branch, so a
                    // stroke row with neither would throw.
                    if (strokeRow.IsAdditonalStrokeRow())
                    {
                        // For the very first stroke, when it is an S0 stroke, its additional rows
                        // are inserted with insertBehind false; all others use true.
                        var insertBehind = !(strokeIndex == 0 && stroke.IsS0Stroke());
                        tmp = globAccessor.State.CreateUnattachedRow(false);
                        var rows = new[] { tmp };
                        // Stored on the stroke row so that later steps working through the stroke
                        // row reach the new row.
                        strokeRow.StrokeRowAdditionalRowData.InsertedRowData = tmp;
                        globAccessor.State.InsertRows(insertIdx, rows, insertBehind);

                        // Copies from the previously written row, without its cycles. The cycles
                        // come from the stroke row's own CycleKeys next.
                        SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(lastAddedRow, tmp, globAccessor, false);

                        // copy all switchable cycles over
                        var newSco = tmp.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                        foreach (var oldSco in strokeRow.StrokeRowAdditionalRowData.CycleKeys)
                        {
                            newSco.Add(oldSco);
                        }

                        // As everywhere in this method, the writable object is changed and then
                        // stored back with Set.
                        tmp.Set(ControlDataKind.Cycles, newSco);

                        // An S0 stroke with a carriage speed key writes it to the additional row
                        // at once. The general speed write further down also runs for this row.
                        if (stroke.IsS0Stroke() && stroke.CarriageSpeedKey.Key != Key16.Empty.Key)
                        {
                            WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, tmp,
                                ControlDataKind.CarriageSpeed);
                        }
                    }
                    else if (strokeRow.StrokeRowExistingRowData.RowId != null)
                    {
                        if (false /* other version: strokeRow.StrokeRowExistingRowData.SourceRowArea == Phx.Components.Technic.ProcessRowArea.Standard */)
                        {
                            // standard handling
                            tmp = globAccessor.State.GetRowByUid((uint)strokeRow.StrokeRowExistingRowData.RowId);
                        }
                        else
                        {
                            // handling for areawise applied row data
                            tmp = ProcessRowArea(strokeRow, globAccessor, createdRowAreas, dtypes, controlDataToCopy);
                            // The stroke row now refers to the area row, so later steps here and
                            // in GetIRowData-based passes work on it. The original row is removed
                            // at the end of the method.
                            strokeRow.StrokeRowExistingRowData.ExistingRowData = tmp;
                        }
                    }

                    // Modifications run in list order on the same row, so later ones see the
                    // changes of earlier ones.
                    if (strokeRow.GetStrokeRowModificationInfo().Any())
                    {
                        foreach (var curModi in strokeRow.GetStrokeRowModificationInfo())
                        {
                            // This looks the row up by the stroke row's original RowId rather than
                            // using tmp. Only the first yarn carrier with a matching key gets
                            // ClampInstruction.Clamp.
                            if (curModi.RowModKind == RowModificationKind.RemoveClamp && strokeRow.StrokeRowExistingRowData.RowId is not null)
                            {
                                var ycs = globAccessor.State.GetRowByUid((uint)strokeRow.StrokeRowExistingRowData.RowId)
                                    .GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                foreach (var yc in ycs)
                                {
                                    if (yc.YcColorKey.Key == curModi.YcColorKey.Key)
                                    {
                                        yc.Clamp = ClampInstruction.Clamp;
                                        break;
                                    }
                                }

                                globAccessor.State.GetRowByUid((uint)strokeRow.StrokeRowExistingRowData.RowId)
                                    .Set(ControlDataKind.Ycs, ycs);
                            }

                            if (curModi.RowModKind == RowModificationKind.CreateSenBorder && strokeRow.StrokeRowExistingRowData.RowId is not null)
                            {
                                var ycs = globAccessor.State.GetRowByUid((uint)strokeRow.StrokeRowExistingRowData.RowId)?
                                    .GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                if (ycs != null)
                                {
                                    foreach (var yc in ycs)
                                    {
                                        if (yc.YcColorKey.Key == curModi.YcColorKey.Key)
                                        {
                                            // other version: yc.BorderPos = YCBorderPos.Individual;
                                            break;
                                        }
                                    }

                                    globAccessor.State
                                        .GetRowByUid((uint)strokeRow.StrokeRowExistingRowData.RowId)
                                        .Set(ControlDataKind.Ycs, ycs);

                                }
                            }

                            if (curModi.RowModKind == RowModificationKind.CreateSenBorderAtLastUsage)
                            {
                                var refRowIndex = tmp.RowIndex;
                                var saveFetch = false;
                                for (var rowIndex = refRowIndex; rowIndex >= 0; rowIndex--)
                                {
                                    var refRow = globAccessor.State.GetRowByIndex(rowIndex);
                                    if (refRow != null)
                                    {
                                        var ycs = refRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                        foreach (var yc in ycs)
                                        {
                                            if (yc.YcColorKey.Key == curModi.YcColorKey.Key)
                                            {
                                                // other version: yc.BorderPos = YCBorderPos.Individual;
                                                refRow.Set(ControlDataKind.Ycs, ycs);
                                                saveFetch = true;
                                                break;
                                            }
                                        }
                                    }

                                    if (saveFetch)
                                    {
                                        break;
                                    }
                                }
                            }

                            if (curModi.RowModKind == RowModificationKind.CreateClamp)
                            {
                                var ycs = tmp.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                // The new yarn carrier takes its three keys from the modification
                                // and is appended at the end of tmp's list.
                                var newYc = ycs.CreateYc();
                                newYc.YcColorKey = curModi.YcColorKey;
                                newYc.UsedYcDefinitionColorKey = curModi.UsedYcDefinitionColorKey;
                                newYc.UsedDesignColorKey = curModi.UsedDesignColorKey;

                                if (globAccessor.McConfigData.MachineData.Attrib.Clamp.UsedConfig.CollectionClamp)
                                {
                                    // other version: newYc.Clamp = ClampInstruction.Collection;
                                    var refRow = globAccessor.State.GetRowByUid(curModi.RefRowId);
                                    if (refRow != null)
                                    {
                                        var ccd = refRow.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
                                        if (ccd != null)
                                        {
                                            if (ccd.Items.Any())
                                            {
                                                var isCarriageDirectionRight = stroke.CarrDirection == CarriageDirection.LeftToRight;

                                                var newUsedItemsOfRefRow = tmp.GetOrDefault<IControlDataCollectionClamp>(ControlDataKind.CollectionClamp).GetWriteable();
                                                
                                                foreach (var item in ccd.Items.ToList())
                                                {
                                                    var isCollectionCommand = false;

                                                    if (isCarriageDirectionRight)
                                                    {
                                                        if (false /* other version: item.Instruction == CollectionClampInstruction.StandardRightMarginRightCarriage */ ||
                                                            false /* other version: item.Instruction == CollectionClampInstruction.StandardLeftMarginRightCarriage */ ||
                                                            false /* other version: item.Instruction == CollectionClampInstruction.NonstandardLeftMarginRightCarriage */ ||
                                                            false /* other version: item.Instruction == CollectionClampInstruction.NotOut */ ||
                                                            false /* other version: item.Instruction == CollectionClampInstruction.Unknown */
                                                           )
                                                        {
                                                            isCollectionCommand = true;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        if (false /* other version: item.Instruction == CollectionClampInstruction.StandardRightMarginLeftCarriage */ ||
                                                            false /* other version: item.Instruction == CollectionClampInstruction.StandardLeftMarginLeftCarriage */ ||
                                                            false /* other version: item.Instruction == CollectionClampInstruction.NonstandardRightMarginLeftCarriage */ ||
                                                            false /* other version: item.Instruction == CollectionClampInstruction.Off */ ||
                                                            false /* other version: item.Instruction == CollectionClampInstruction.YarnCarriernumber */)
                                                        {
                                                            isCollectionCommand = true;
                                                        }
                                                    }

                                                    if (isCollectionCommand)
                                                    {
                                                        newUsedItemsOfRefRow.Add(item);
                                                        ccd.Remove(item.Instruction);
                                                    }
                                                }

                                                // after the temp list was filled up with all collection commands use these for this rows clamp
                                                tmp.Set(ControlDataKind.CollectionClamp, newUsedItemsOfRefRow);
                                                refRow.Set(ControlDataKind.CollectionClamp, ccd);
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // other version: newYc.Clamp = ClampInstruction.In;
                                }

                                // Set after the collection clamp handling, just before the entry
                                // is added and the list is stored back.
                                newYc.IsSwing = false;
                                ycs.Add(newYc);
                                tmp.Set(ControlDataKind.Ycs, ycs);
                            }

                            if (curModi.RowModKind == RowModificationKind.CreateReverseRun)
                            {
                                var ycs = tmp.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                foreach (var yc in ycs)
                                {
                                    // Every yarn carrier entry of tmp is flagged.
                                    yc.IsReverseRun = true;
                                }

                                tmp.Set(ControlDataKind.Ycs, ycs);
                            }

                            if (curModi.RowModKind == RowModificationKind.UseRackingOfPreviousStrokeRow
                                || curModi.RowModKind == RowModificationKind.UseRackingOfFollowingStrokeRow)
                            {
                                var acceptUsage = true;
                                // Example for a stroke of three rows: taking the previous row's
                                // racking is refused on row 1, and taking the following row's
                                // racking on row 3, because neither neighbour exists there.
                                if (curModi.RowModKind == RowModificationKind.UseRackingOfPreviousStrokeRow && strokeRowIndex < 2)
                                {
                                    acceptUsage = false;
                                }

                                if (curModi.RowModKind == RowModificationKind.UseRackingOfFollowingStrokeRow && strokeRowIndex == stroke.StrokeRows.Count)
                                {
                                    acceptUsage = false;
                                }

                                if (acceptUsage)
                                {
                                    var rackingData = tmp.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable();
                                    // The value comes from the modification's
                                    // RackingPositionRearNb; it is not read from the neighbouring
                                    // row.
                                    rackingData.SetValue((sbyte)curModi.RackingPositionRearNb);
                                    tmp.Set(ControlDataKind.RackingRearValue, rackingData);


                                    tmp.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out NeedleActionId[] needleActions);

                                    var colorsRearRw = tmp.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
                                    var colorsFrontRw = tmp.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront).GetWriteable();
                                    var ycRearRw = tmp.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

                                    var cnt = patternColumnCount;

                                    for (var c = 0; c < cnt; c++)
                                    {
                                        if (c + curModi.RackingPositionRearNb < cnt && c + curModi.RackingPositionRearNb >= 0 && colorsRearRw[c].Key != noColorKey.Key && colorsFrontRw[c + curModi.RackingPositionRearNb].Key == noColorKey.Key)
                                        {
                                            // remove colors from positions that are selected
                                            if (false /* other version: needleActions[c] == NeedleActionId.NoAdfFloat */ || false /* other version: needleActions[c] == NeedleActionId.NoAdf */)
                                            {
                                                colorsRearRw[c] = noColorKey;
                                                ycRearRw[c] = noColorKey;
                                            }
                                        }
                                    }

                                    tmp.Set(NeedleDataKind.ColorIndexRear, colorsRearRw);
                                    tmp.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycRearRw);
                                }
                            }

                            if (curModi.RowModKind == RowModificationKind.SetPresserFootDataW)
                            {
                                var setting = curModi.GetPresserFootModInfoW;
                                var presserFootW = tmp.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();
                                if (false /* other version: globAccessor.McConfigData.MachineGeneration >= MachineGeneration.NewLearningCylinder */ && setting.presserFootSideW.HasValue)
                                {
                                    presserFootW.SetSystemSide(setting.presserFootSideW!.Value);

                                    presserFootW.SetSystemSide(setting.presserFootSideW!.Value);
                                }

                                // Only the presser foot type is written, and only when the
                                // modification carries one. The W data is stored back in either
                                // case.
                                if (setting.presserFootKindW.HasValue)
                                {
                                    presserFootW.SetPresserFootType(setting.presserFootKindW!.Value);

                                }

                                tmp.Set(ControlDataKind.PresserFootW, presserFootW);
                            }

                            if (curModi.RowModKind == RowModificationKind.SetPresserFootDataE)
                            {
                                var setting = curModi.GetPresserFootModInfoE;

                                var presserFootE = tmp.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).GetWriteable();

                                if (false /* other version: globAccessor.McConfigData.MachineGeneration >= MachineGeneration.NewLearningCylinder */ && setting.presserFootSideE != null)
                                {
                                    presserFootE.SetSystemSide(setting.presserFootSideE.Value);
                                    presserFootE.SetSystemSide(setting.presserFootSideE.Value);
                                }

                                // As for W: the E type is set only when present, and the data is
                                // stored back regardless.
                                if (setting.presserFootKindE.HasValue)
                                {

                                    presserFootE.SetPresserFootType(setting.presserFootKindE!.Value);

                                }


                                tmp.Set(ControlDataKind.PresserFootE, presserFootE);
                            }
                        }
                    }

                    // Reassigns yarn carrier keys chosen by multi-system optimisation. Skipped
                    // when the key is absent or empty.
                    if (strokeRow.MultiSystemOptimizedYcKey != null && strokeRow.MultiSystemOptimizedYcKey.Value.Key != noColorKey.Key)
                    {
                        RowDataCache strokeRowYcs = null;
                        IControlDataYc firstYc;
                        if (strokeRow.StrokeRowExistingRowData.RowId != null)
                        {
                            // An existing row's first yarn carrier is read from the pattern cache
                            // by its original uid; an additional row's from tmp. Both paths expect
                            // at least one yarn carrier entry.
                            strokeRowYcs = globAccessor.PatternCache.Get((uint)strokeRow.StrokeRowExistingRowData.RowId);
                            firstYc = strokeRowYcs.ControlDataYcs.GetAt(0);
                        }
                        else
                        {
                            firstYc = tmp.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetAt(0);
                        }

                        // only update if the yc color key differs
                        if (firstYc.YcColorKey.Key != strokeRow.MultiSystemOptimizedYcKey.Value.Key)
                        {
                            // Plating rows need the whole peer group: the first group that
                            // contains the optimised key is used, and if no group contains it
                            // nothing changes.
                            if (strokeRowYcs != null && strokeRowYcs.MsInfo != null && strokeRowYcs.MsInfo.IsPlating)
                            {
                                // check for right plating yarn
                                IList<Key16> ycPlattingPeers = null;
                                foreach (var plattingPeersCandidate in strokeRowYcs.MsInfo.PlatingYc)
                                {
                                    if (plattingPeersCandidate.Contains((Key16)strokeRow.MultiSystemOptimizedYcKey))
                                    {
                                        ycPlattingPeers = plattingPeersCandidate;
                                        break;
                                    }
                                }

                                if (ycPlattingPeers != null)
                                {
                                    // update strokeRow's yc control data
                                    var ycd = tmp.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                    var ycIdx = 0;
                                    // Keys are assigned in order until either list runs out.
                                    // Example: three yarn carriers and peers [A, B] give A and B
                                    // to the first two and leave the third unchanged.
                                    foreach (var yc in ycd)
                                    {
                                        yc.YcColorKey = ycPlattingPeers[ycIdx++];
                                        if (ycIdx >= ycPlattingPeers.Count)
                                        {
                                            break;
                                        }
                                    }

                                    tmp.Set(ControlDataKind.Ycs, ycd);
                                }
                            }
                            else
                            {
                                // Without plating, only the first yarn carrier key is replaced,
                                // and only if it still differs in tmp.
                                if (tmp.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).First().YcColorKey.Key != strokeRow.MultiSystemOptimizedYcKey.Value.Key)
                                {
                                    var ycd = tmp.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                                    // update strokeRow's yc control data
                                    ycd.First().YcColorKey = strokeRow.MultiSystemOptimizedYcKey.Value;

                                    tmp.Set(ControlDataKind.Ycs, ycd);
                                }
                            }
                        }
                    }

                    // Stroke numbers are one-based and come from strokeIndex.
                    WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, tmp, ControlDataKind.StrokeNumber);
                    // Taken right after the stroke number write. From here on, additional rows and
                    // the switchable cycle row are inserted relative to this row.
                    insertIdx = tmp.RowIndex;

                    WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, tmp, ControlDataKind.CarriageDirection);
                    WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, tmp, ControlDataKind.CarriageSpeed);
                    // Direction, speed and system follow the keep rules in
                    // WriteStrokeControlDataToPatternRow, so a row with an explicit non-auto value
                    // is not always overwritten.
                    WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, tmp, ControlDataKind.KnittingSystem);

                    // if racking value was changed , apply it to the pattern too
                    if (strokeRow.RackingRearValue != null)
                    {
                        // Only written when the stroke row carries a racking value. Otherwise the
                        // row's own value stays and may be resolved by the racking tracking below.
                        WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, tmp, ControlDataKind.RackingRearValue);
                    }

                    // For a stroke that clamps without knitting, the row's TakeDownMain
                    // key-or-value is set to 0.
                    if (stroke.IsClampOnlyStrokeWithoutKnitting(globAccessor))
                    {
                        // clamp only stroke: halting takedown
                        var cdTakeDownMain = tmp.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain).GetWriteable();
                        // other version: cdTakeDownMain.SetTakeDownMainInstruction(TakeDownMain.HaltingTakedown);
                        cdTakeDownMain.SetKeyOrValue(0);
                        tmp.Set(ControlDataKind.TakeDownMain, cdTakeDownMain);
                    }

                    // Additional bed racking is written only on machines with more than two needle
                    // beds whose additional bed is not divisible. The values come from the stroke,
                    // not from the stroke row.
                    if ((globAccessor.McConfigData.MachineData.Attrib.NeedleBed.Count > 2) && (globAccessor.McConfigData.MachineData.Attrib.NeedleBed.IsAdditionalBedDivisible == false))
                    {
                        WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, tmp, ControlDataKind.RackingAdditionalFrontValue);
                        WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, tmp, ControlDataKind.RackingAdditionalRearValue);
                    }

                    // apply only on last row of stroke
                    if ((stroke.StrokeRows.Count == 1) || (strokeRow.Equals(stroke.StrokeRows.Last())))
                    {
                        // Runs on the stroke's last row only; the inserted row takes its base data
                        // from this row.
                        if (ProcessSwitchableCycleInAllRowsOfStroke(tmp, insertIdx, stroke, strokeRow, globAccessor, strokeIndex))
                        {
                            // row was inserted, so increase insert (== max) index by one to avoid overwriting the row on write
                            insertIdx++;
                        }
                    }

                    // The as-cast yields null when the row has no rear racking data of that type,
                    // and the tracking is then skipped for the row.
                    var rackingNeedleBedNeedles =
                        (tmp.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue);
                    if (rackingNeedleBedNeedles != null)
                    {
                        // Unknown racking is resolved either at once or by the backfill after the
                        // stroke.
                        if (rackingNeedleBedNeedles.IsUnknown)
                        {
                            if (lastKnownRackingPos != null)
                            {
                                // An unknown value after a known one in the same stroke is
                                // resolved at once with the latest known value, which also shifts
                                // the rear needle data.
                                ConvertRearNeedleBedToRackingPos(tmp, lastKnownRackingPos.Value);
                            }
                            else
                            {
                                // Nothing known yet in this stroke, so the row waits for the
                                // backfill after the stroke's last row.
                                strokeRacking = true;
                            }
                        }
                        else
                        {
                            // A known value updates both the per-stroke holder and the
                            // cross-stroke holder.
                            rackingPosRearNeedleBedNeedlesGreaterZeroMin = lastKnownRackingPos = rackingNeedleBedNeedles.Value;
                        }
                    }

                    // Only rows with a system from S1 to S6 clear the flag, so a stroke starting
                    // with S0 rows checks its first S1 to S6 row.
                    if (firstStroke && strokeRow.IsSystemS1ToS6())
                    {
                        var currentPresserFootCorrection = tmp.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection);
                        // A correction key whose table entry has EsciIndex 50 is cleared. Keys
                        // missing from the table are left alone.
                        if (currentPresserFootCorrection.Key != null && globAccessor.TablePresserFootCorrection.ContainsKey(currentPresserFootCorrection.Key.Value))
                        {
                            var esci1 = globAccessor.TablePresserFootCorrection[currentPresserFootCorrection.Key.Value].EsciIndex;
                            if (esci1 == 50)
                            {
                                var presserFootCorrection = tmp.GetOrDefault<IControlDataPresserFootCorrection>(ControlDataKind.PresserFootCorrection).GetWriteable();
                                presserFootCorrection.SetKey(Key16.Empty);
                                tmp.Set(ControlDataKind.PresserFootCorrection, presserFootCorrection);
                            }
                        }

                        firstStroke = false;
                    }
                    // Becomes the reference that the next additional row copies from.
                    lastAddedRow = tmp;
                }

                if (strokeRacking)
                {
                    // The backfill source is the stroke's last known value if there is one, else
                    // the last known value from an earlier stroke; with neither, unknown rows
                    // stay. Example: rows unknown, 2, unknown resolve the third during the loop
                    // and the first here, both with 2.
                    sbyte? maxSbyte = null;
                    if (lastKnownRackingPos != null)
                    {
                        maxSbyte = lastKnownRackingPos;
                    }
                    else if (rackingPosRearNeedleBedNeedlesGreaterZeroMin != null)
                    {
                        maxSbyte = rackingPosRearNeedleBedNeedlesGreaterZeroMin;
                    }

                    if (maxSbyte != null)
                    {
                        // Walks the stroke rows from last to first and converts only rows that
                        // still report unknown racking.
                        foreach (var sRow in stroke.StrokeRows.AsEnumerable().Reverse())
                        {
                            var rhsRow = sRow.GetIRowData();
                            if ((rhsRow.GetOrDefault(ControlDataKind.RackingRearValue) as IControlDataRackingRearValue)
                                .IsUnknown)
                            {
                                ConvertRearNeedleBedToRackingPos(rhsRow, maxSbyte.Value);
                            }
                        }
                    }
                }
            }

            // Collects the original rows that were split into area rows; ProcessRowArea already
            // moved their comments to the left area rows.
            var rowsToRemove = new List<IRowData>();
            foreach (var areaRow in createdRowAreas)
            {
                var rowData = globAccessor.State.GetRowByUid(areaRow.Key);
                rowsToRemove.Add(rowData);
            }

            // Removed only after all strokes are written, because ProcessRowArea looks split rows
            // up in createdRowAreas during the loop.
            globAccessor.State.RemoveRows(rowsToRemove);

            // if the last stroke does not end to the right, add a row that brings the carriage back to the right
            var lastStroke = strokes[strokes.Count - 1];
                // The stroke list must not be empty, since its last element is read just above. A
                // last stroke without a direction adds no row.
                if (lastStroke.CarrDirection.HasValue && lastStroke.CarrDirection.Value != CarriageDirection.LeftToRight)
                {
                    var currentTopRow = globAccessor.State.Rows.Last();

                    // The new row is inserted at the top row's index and copies the top row's
                    // data, including its cycles.
                    var newbackupRow = globAccessor.State.InsertRows(currentTopRow.RowIndex, 1, true, true, false).First();

                    SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(currentTopRow,
                        newbackupRow, globAccessor, true);

                    // knittingSystem
                    var ksd = newbackupRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                    // Set to S0 with a LeftToRight direction, independent of what the copied top
                    // row held.
                    ksd.SetKnittingSystemInstruction(KnittingSystem.S0);
                    newbackupRow.Set(ControlDataKind.KnittingSystem, ksd);

                    // carriagedirection
                    var cdcd = newbackupRow.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).GetWriteable();
                    cdcd.SetCarriageDirectionInstruction(CarriageDirection.LeftToRight);
                    newbackupRow.Set(ControlDataKind.CarriageDirection, cdcd);

                    // stroke number
                    var cdsnd = newbackupRow.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).GetWriteable();
                    // Numbered one past the top row's stroke number. The Value access throws if
                    // the top row has no stroke number.
                    cdsnd.SetNumber((ushort)(currentTopRow.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number!.Value + 1));
                    newbackupRow.Set(ControlDataKind.StrokeNumber, cdsnd);
                }

            // Cycles with RSIndex 17 count as switchable here, unlike in
            // GetRowsAfterSwitchableCycle.
            if (globAccessor.PuStrokeGeneration.IsRowInsideSwitchableCycle(globAccessor.TableCycle, globAccessor.State.Rows.Last(), true))
            {
                // add the switching cycle to the first row below the cycle rows if it is an S7 row to the left
                var scoIDToSwitch = Key16.Empty;
                // Scans down from the top row while rows are in a cycle, keeping the key of the
                // lowest such row visited. At the first row outside a cycle the scan stops, and
                // that row gets the key only if it is an S0 row with direction RightToLeft.
                // Example: rows 12 to 10 in cycle C and row 9 S0 right to left give row 9 cycle C.
                for (var rowIndex = globAccessor.State.NrOfRows - 1; rowIndex >= 0; rowIndex--)
                {
                    var row = globAccessor.State.GetRowByIndex(rowIndex);
                    var firstScoOfRow = globAccessor.PuStrokeGeneration.GetFirstSwitchableCycleKeyOfRow(globAccessor.TableCycle, row, true);
                    if (firstScoOfRow.Key != Key16.Empty.Key)
                    {
                        scoIDToSwitch = firstScoOfRow;
                    }
                    else
                    {
                        // Both the presence and the value of the two instructions are tested, so a
                        // row with no system or direction instruction does not receive the key.
                        if (row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction != null
                            && row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction == KnittingSystem.S0
                            && row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction != null
                            && row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection).CarriageDirectionInstruction == CarriageDirection.RightToLeft)
                        {
                            var cycleData = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();
                            cycleData.Add(scoIDToSwitch);
                            row.Set(ControlDataKind.Cycles, cycleData);
                        }

                        break;
                    }
                }
            }

            // Restores the undo setting saved at the start; every earlier change was made with
            // undo recording off.
            globAccessor.State.IsUndoAbility = isUndoAbility;
        }

        /// <summary>
        /// The stroke generation's form of the pre-process helper of the same name: base needle
        /// data and the reference row's control data (cycles only where copyCycles is set).
        /// </summary>
        private static void SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(IRowData referenzRow, IRowData newRow, StrokeGenGlobAccessor globAccessor, bool copyCycles)
        {
            // Passes copyCycles before the state, in the argument order the pre-processing helper
            // expects.
            StrokePreProcessing.SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(referenzRow, newRow, copyCycles, globAccessor.State);
        }

        /// <summary>
        /// Write the control data from a strokeRow to the pattern
        /// </summary>
        /// <param name="stroke">Stroke containing the strokeRow</param>
        /// <param name="strokeIndex">If writing StrokeNumber, this is the index of the strokeRow, else not required</param>
        /// <param name="strokeRow">Writes StrokeRow data</param>
        /// <param name="row">Row to write the data to</param>
        /// <param name="cdKind">Control data to write</param>
        internal static void WriteStrokeControlDataToPatternRow(StrokeData stroke, int strokeIndex, StrokeRowData strokeRow, IRowData row, ControlDataKind cdKind)
        {
            // Kinds without a case leave the row unchanged.
            switch (cdKind)
            {
                case ControlDataKind.CarriageDirection:
                    {
                        var carriageDir = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                        // A non-auto direction is kept when the stroke row has none or the same
                        // one; an auto direction is always written. Example: a non-auto
                        // LeftToRight row with stroke row RightToLeft becomes RightToLeft, and
                        // with a null stroke row direction it stays LeftToRight.
                        if (!carriageDir.IsAuto && (strokeRow.CarrDirection == null || carriageDir.CarriageDirectionInstruction == strokeRow.CarrDirection))
                        {
                            return;
                        }

                        var cdCarriageDirW = carriageDir.GetWriteable();

                        if (false /* other version: cdCarriageDirW.CarriageDirectionInstruction is CarriageDirection.RightAlternative or CarriageDirection.LeftAlternative */)
                        {
                            var knitSysData = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                            if (knitSysData.KnittingSystemInstruction != null && knitSysData.KnittingSystemInstruction == KnittingSystem.S0)
                            {
                                var rows = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                foreach (var couldUsedRow in rows)
                                {
                                    if (false /* other version: cdCarriageDirW.CarriageDirectionInstruction == CarriageDirection.RightAlternative */)
                                    {
                                        couldUsedRow.CorrectionRightDeziNic = 5;
                                    }
                                    else
                                    {
                                        couldUsedRow.CorrectionLeftDeziNic = 5;
                                    }
                                }
                                row.Set(ControlDataKind.Ycs, rows);
                            }
                        }

                        // For an auto row whose stroke row has no direction, the writable data is
                        // stored back without a new direction.
                        if (strokeRow.CarrDirection != null)
                        {
                            cdCarriageDirW.SetCarriageDirectionInstruction((CarriageDirection)strokeRow.CarrDirection);
                        }

                        row.Set(ControlDataKind.CarriageDirection, cdCarriageDirW);
                        break;
                    }

                case ControlDataKind.KnittingSystem:
                    {
                        var knitSys = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem);
                        // Non-auto rows are kept when they have no instruction or the same one.
                        // Only a non-auto row with a different instruction, or an auto row,
                        // receives strokeRow.KnitSystem.
                        if (!knitSys.IsAuto && (knitSys.KnittingSystemInstruction == null || knitSys.KnittingSystemInstruction == strokeRow.KnitSystem))
                        {
                            return;
                        }

                        var knitSysW = knitSys.GetWriteable();
                        knitSysW.SetKnittingSystemInstruction(strokeRow.KnitSystem);
                        row.Set(ControlDataKind.KnittingSystem, knitSysW);
                        break;
                    }

                case ControlDataKind.StrokeNumber:
                    {
                        var strokeNr = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).GetWriteable();
                        // Example: strokeIndex 0 writes 1. In an unchecked context the ushort cast
                        // wraps past 65535 strokes.
                        strokeNr.SetNumber((ushort)(strokeIndex + 1));
                        row.Set(ControlDataKind.StrokeNumber, strokeNr);
                        break;
                    }

                case ControlDataKind.RackingAdditionalFrontValue:
                    {
                        // Additional racking is per stroke: each row of the stroke gets the same
                        // value, and a null value leaves the row as it is.
                        if (stroke.AdditionalRacking.RackingAdditionalFrontValue == null)
                        {
                            return;
                        }

                        var rackF = row.GetOrDefault<IControlDataRackingAdditionalFrontValue>(ControlDataKind.RackingAdditionalFrontValue).GetWriteable();
                        rackF.SetValue((sbyte)stroke.AdditionalRacking.RackingAdditionalFrontValue!);
                        row.Set(ControlDataKind.RackingAdditionalFrontValue, rackF);
                        break;
                    }

                case ControlDataKind.RackingAdditionalRearValue:
                    {
                        if (stroke.AdditionalRacking.RackingAdditionalRearValue == null)
                        {
                            return;
                        }

                        var rackR = row.GetOrDefault<IControlDataRackingAdditionalRearValue>(ControlDataKind.RackingAdditionalRearValue).GetWriteable();
                        rackR.SetValue((sbyte)stroke.AdditionalRacking.RackingAdditionalRearValue!);
                        row.Set(ControlDataKind.RackingAdditionalRearValue, rackR);
                        break;
                    }

                case ControlDataKind.CarriageSpeed:
                    {
                        var carriageSpeed = row.GetOrDefault<IControlDataCarriageSpeed>(ControlDataKind.CarriageSpeed);
                        // The same keep rule as for the direction, using the stroke's speed key:
                        // only an auto row, or a non-auto row with a different key, is written.
                        if (!carriageSpeed.IsAuto && (carriageSpeed.Key == null || carriageSpeed.Key.Value.Key == stroke.CarriageSpeedKey.Key))
                        {
                            return;
                        }

                        var csWR = carriageSpeed.GetWriteable();
                        csWR.SetKey(stroke.CarriageSpeedKey);
                        row.Set(ControlDataKind.CarriageSpeed, csWR);
                        break;
                    }

                case ControlDataKind.RackingRearValue:
                    {
                        var rackingRearValue = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                        // && binds before ||, so an unknown value is always rewritten, and
                        // otherwise only a differing non-null stroke row value is written. An
                        // unknown row with no stroke row value is stored back without a new value.
                        if (rackingRearValue.IsUnknown || strokeRow.RackingRearValue != null && rackingRearValue.Value != strokeRow.RackingRearValue)
                        {
                            var rackingRearValueRw = rackingRearValue.GetWriteable();
                            if (strokeRow.RackingRearValue != null)
                            {
                                rackingRearValueRw.SetValue((sbyte)strokeRow.RackingRearValue);
                            }

                            row.Set(ControlDataKind.RackingRearValue, rackingRearValueRw);
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Inserts an additional S7 row for a row individual switchable cycle used by all rows of the stroke
        /// </summary>
        /// <returns>Bool if row was inserted or not</returns>
        private static bool ProcessSwitchableCycleInAllRowsOfStroke(IRowData patternRow, int currentIndex, StrokeData stroke, StrokeRowData strokeRow,
            StrokeGenGlobAccessor globAccessor, int strokeIndex)
        {
            // The last stroke row's cycles, read before the new row is inserted and used again at
            // the end to copy the other cycles.
            var currentCycles = patternRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
            var scoToUse = Key16.Empty;
            // The first cycle with behaviour RowIndividualSwitchableRow is used. TableCycle must
            // not be null here.
            foreach (var scId in currentCycles.Keys)
            {
                if (globAccessor.TableCycle.ContainsKey(scId) &&
                    globAccessor.TableCycle[scId].CycleBehavior == CycleBehaviorType.RowIndividualSwitchableRow)
                {
                    scoToUse = scId;
                    break;
                }
            }

            // No such cycle means no row is inserted, and the caller keeps its insert index.
            if (scoToUse.Key == Key16.Empty.Key)
            {
                return false;
            }

            // In a stroke of several rows, each row with data must carry the same cycle, or no row
            // is inserted. Rows whose GetIRowData is null are not checked.
            if (stroke.StrokeRows.Count > 1)
            {
                // if there is a stroke with more rows, check if all rows are in the same row individual switchable cycle
                foreach (var strokeRowCheck in stroke.StrokeRows)
                {
                    // Goes through the stroke rows, so existing rows are checked in their area-row
                    // form once WriteStrokeDataToPattern has repointed them.
                    var rowData = strokeRowCheck.GetIRowData();
                    if (rowData != null)
                    {
                        if (!rowData.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).Keys.Contains(scoToUse))
                        {
                            return false;
                        }
                    }
                }
            }

            // Inserted at currentIndex, the index of the stroke's last written row.
            var newScoRow = globAccessor.State.InsertRows(currentIndex, 1, true, false, false)[0];

            // Base needle data and control data come from the stroke row, without cycles; the
            // cycles are rebuilt below.
            SetBaseNeedleDataAndCopyControlColumnDataFromReferenzToNewRow(patternRow, newScoRow, globAccessor, false);

            // the new row does not knit
            var newKnittingSystem = newScoRow.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
            newKnittingSystem.SetKnittingSystemInstruction(KnittingSystem.S0);
            newScoRow.Set(ControlDataKind.KnittingSystem, newKnittingSystem);

            // also apply carriage direction and stroke number of stroke
            WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, newScoRow, ControlDataKind.CarriageDirection);
            // The inserted row carries the same stroke number as the stroke, not a number of its
            // own.
            WriteStrokeControlDataToPatternRow(stroke, strokeIndex, strokeRow, newScoRow, ControlDataKind.StrokeNumber);

            // and add the other cycles (writeable requery because WriteStrokeControlDataToPatternRow might have changed cycle data)
            var currentNewScoRowCycleData = newScoRow.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles).GetWriteable();

            // Every cycle of the original row except the chosen one is added back; the chosen one
            // is set separately with its own behaviour.
            foreach (var scId in currentCycles.Keys)
            {
                if (scId.Key != scoToUse.Key)
                {
                    currentNewScoRowCycleData.Add(scId);
                }
            }

            newScoRow.Set(ControlDataKind.Cycles, currentNewScoRowCycleData);

            // Gives the chosen cycle the behaviour RowAlternativleySwitchableRow on the new row,
            // together with the translated ProcessUnitClamp_Clamp text.
            ProcessingOfOneRow.SetCycleBehaviorOfRow(scoToUse, newScoRow, CycleBehaviorType.RowAlternativleySwitchableRow, TranslationManager.Translation["ProcessUnitClamp_Clamp"].ToString(), globAccessor);

            return true;

        }

        /// <summary>
        /// Splits a row that is applied areawise into a left and a right area row
        /// </summary>
        private static IRowData ProcessRowArea(StrokeRowData strokeRow, StrokeGenGlobAccessor globAccessor
            , Dictionary<uint, (IRowData leftAreaRowData, IRowData rightAreaRowData)> rowsToSplitInAreas, ControlDataKind[] dataKindsAll, ControlDataKind[] controlDataToCopyForRowToSplit)
        {
            // Only existing rows can be split; a missing RowId throws NullReferenceException with
            // this message.
            if (strokeRow.StrokeRowExistingRowData.RowId == null)
            {
                throw new NullReferenceException("no rowUid for existing row");
            }

            // The first call for a row uid splits the row and returns the left area row; any later
            // call for the same uid returns the right area row. So the first stroke row that
            // refers to a row writes into its left area row, and later ones into its right area
            // row.
            if (rowsToSplitInAreas.ContainsKey((uint)strokeRow.StrokeRowExistingRowData.RowId))
            {
                return rowsToSplitInAreas[(uint)strokeRow.StrokeRowExistingRowData.RowId].rightAreaRowData;
            }

            var baseRow = globAccessor.State.GetRowByUid(strokeRow.StrokeRowExistingRowData.RowId.Value);
            var rowIdx = baseRow.RowIndex;

            // Two new rows are inserted at the original row's index. The original stays until
            // WriteStrokeDataToPattern removes it.
            var newRows = globAccessor.State.InsertRows(rowIdx, 2, false, true, false);
            var newRowLeftAreaRowData = newRows[0];
            var newRowRightAreaRowData = newRows[1];

            // The left area row gets every control data kind, the right area row every kind except
            // CollectionClamp.
            RowDataExtensions.CopyRowData(newRowLeftAreaRowData, baseRow, dataKindsAll, null, false);

            RowDataExtensions.CopyRowData(newRowRightAreaRowData, baseRow, controlDataToCopyForRowToSplit, null, false);

            // The needle position bounds of the original row come from the pattern cache;
            // isLeftArea tells whether the stroke row came from the left area.
            var rowWriteAcessToOperationData = globAccessor.PatternCache.Get(strokeRow.StrokeRowExistingRowData.RowId.Value);
            var isLeftArea = strokeRow.StrokeRowExistingRowData.SourceRowArea == Phx.Components.Technic.ProcessRowArea.LeftArea;

            // Rear positions are shifted by the rear racking in needles, or by 0 without a value.
            // Example: racking 3 and a front start of 20 give a rear start of 17.
            var rackingNeedles = 0;
            if (rowWriteAcessToOperationData.RackingRearNeedles.HasValue)
            {
                rackingNeedles = rowWriteAcessToOperationData.RackingRearNeedles!.Value;
            }

            // left area row: front
            var tmpNeedleActionFront = newRowLeftAreaRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();

            // Each area row passes the opposite area's range to FillBufWithNaNotToRight. For a
            // LeftArea source, the left area row passes the right area range and the right area
            // row the left one; for any other source it is the reverse. Bounds 10 and 49 give 40
            // positions starting at 10.
            if (isLeftArea)
            {
                FillBufWithNaNotToRight(tmpNeedleActionFront,
                    rowWriteAcessToOperationData.RightDevidableAreaLeftmostUsedNeedleActionPosition,
                    rowWriteAcessToOperationData.RightmostUsedNeedleActionPosition - rowWriteAcessToOperationData.RightDevidableAreaLeftmostUsedNeedleActionPosition + 1);
            }
            else
            {
                FillBufWithNaNotToRight(tmpNeedleActionFront,
                    rowWriteAcessToOperationData.LeftmostUsedNeedleActionPosition,
                    rowWriteAcessToOperationData.LeftDevidableAreaRightmostUsedNeedleActionPosition - rowWriteAcessToOperationData.LeftmostUsedNeedleActionPosition + 1);
            }

            newRowLeftAreaRowData.Set(NeedleDataKind.NeedleActionFront, tmpNeedleActionFront);

            // left area row: rear
            var tmpNeedleActionRear = newRowLeftAreaRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            // The rear buffer uses the same range as the front one, moved left by the racking.
            if (isLeftArea)
            {
                FillBufWithNaNotToRight(tmpNeedleActionRear,
                    rowWriteAcessToOperationData.RightDevidableAreaLeftmostUsedNeedleActionPosition - rackingNeedles,
                    rowWriteAcessToOperationData.RightmostUsedNeedleActionPosition - rowWriteAcessToOperationData.RightDevidableAreaLeftmostUsedNeedleActionPosition + 1);
            }
            else
            {
                FillBufWithNaNotToRight(tmpNeedleActionRear,
                    rowWriteAcessToOperationData.LeftmostUsedNeedleActionPosition - rackingNeedles,
                    rowWriteAcessToOperationData.LeftDevidableAreaRightmostUsedNeedleActionPosition - rowWriteAcessToOperationData.LeftmostUsedNeedleActionPosition + 1);
            }

            newRowLeftAreaRowData.Set(NeedleDataKind.NeedleActionRear, tmpNeedleActionRear);
            // other version: newRowLeftAreaRowData.Set(NeedleDataKind.FrontInletHooks, baseRow.GetOrDefault<INeedleDataBase>(NeedleDataKind.FrontInletHooks).PhxClone());

            // right area row: front
            tmpNeedleActionFront = newRowRightAreaRowData.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).GetWriteable();

            // The right area row receives the range the left area row did not pass.
            if (isLeftArea)
            {
                FillBufWithNaNotToRight(tmpNeedleActionFront,
                    rowWriteAcessToOperationData.LeftmostUsedNeedleActionPosition,
                    rowWriteAcessToOperationData.LeftDevidableAreaRightmostUsedNeedleActionPosition - rowWriteAcessToOperationData.LeftmostUsedNeedleActionPosition + 1);
            }
            else
            {
                FillBufWithNaNotToRight(tmpNeedleActionFront,
                    rowWriteAcessToOperationData.RightDevidableAreaLeftmostUsedNeedleActionPosition,
                    rowWriteAcessToOperationData.RightmostUsedNeedleActionPosition - rowWriteAcessToOperationData.RightDevidableAreaLeftmostUsedNeedleActionPosition + 1);
            }

            newRowRightAreaRowData.Set(NeedleDataKind.NeedleActionFront, tmpNeedleActionFront);

            // right area row: rear
            tmpNeedleActionRear = newRowRightAreaRowData.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();

            if (isLeftArea)
            {
                FillBufWithNaNotToRight(tmpNeedleActionRear,
                    rowWriteAcessToOperationData.LeftmostUsedNeedleActionPosition - rackingNeedles,
                    rowWriteAcessToOperationData.LeftDevidableAreaRightmostUsedNeedleActionPosition - rowWriteAcessToOperationData.LeftmostUsedNeedleActionPosition + 1);
            }
            else
            {
                FillBufWithNaNotToRight(tmpNeedleActionRear,
                    rowWriteAcessToOperationData.RightDevidableAreaLeftmostUsedNeedleActionPosition - rackingNeedles,
                    rowWriteAcessToOperationData.RightmostUsedNeedleActionPosition - rowWriteAcessToOperationData.RightDevidableAreaLeftmostUsedNeedleActionPosition + 1);
            }

            newRowRightAreaRowData.Set(NeedleDataKind.NeedleActionRear, tmpNeedleActionRear);
            // other version: newRowRightAreaRowData.Set(NeedleDataKind.FrontInletHooks, baseRow.GetOrDefault<INeedleDataBase>(NeedleDataKind.FrontInletHooks).PhxClone());

            rowsToSplitInAreas.Add((uint)strokeRow.StrokeRowExistingRowData.RowId, (leftAreaRowData: newRowLeftAreaRowData, rightAreaRowData: newRowRightAreaRowData));

            // Comments attached to the original row move to the left area row, so they survive the
            // original's removal.
            foreach (var comment in globAccessor.State.Comments)
            {
                if (comment.RowId == strokeRow.StrokeRowExistingRowData.RowId)
                {
                    comment.RowId = newRowLeftAreaRowData.RowId;
                }
            }

            // Returned for the first stroke row; later calls get the right area row through the
            // lookup at the top.
            return newRowLeftAreaRowData;
        }
        
        

        /// <summary>
        /// Fills a range of the needle action buffer, except positions that are already NoAdf.
        /// </summary>
        /// <param name="buf">buffer which is modified</param>
        /// <param name="startPos">pos to start; if beyond the buffer: do nothing</param>
        /// <param name="count">Number of positions to fill</param>
        private static void FillBufWithNaNotToRight(INeedleDataNeedleActionRw buf, int startPos, int count)
        {
            // Positions outside the buffer are cut off before the loop, so callers may pass ranges
            // moved by racking beyond either end.
            var bufferLength = buf.Length;

            // if startindex not in range, do nothing
            if (startPos >= bufferLength)
            {
                // A start at or past the end leaves the buffer unchanged.
                return;
            }
            // if starting pos is below the buffer, start at 0 and shorten the count
            if (startPos < 0)
            {
                // A negative start drops the positions before 0: start -3 with count 10 becomes
                // start 0 with count 7.
                count += startPos;
                startPos = 0;
            }
            // if ending pos to far over, cap to end of buffer
            if (startPos + count - 1 >= bufferLength)
            {
                // A range past the end is cut there: length 100, start 95 and count 10 leave count
                // 5. A count that reaches zero or below skips the loop.
                count = bufferLength - startPos;
            }

            for (var i = startPos; i < startPos + count; i++)
            {
                if (true /* other version: buf[i] != NeedleActionId.NoAdf */)
                {
                    // other version: buf[i] = NeedleActionId.NoAdfFloat;
                }
            }
        }

        private static void ConvertRearNeedleBedToRackingPos(IRowData row, sbyte rackingPosRearNeedleBedNeedles)
        {
            // The racking value is set first, whatever it is, provided the row has rear racking
            // data of this type.
            if (row.GetOrDefault(ControlDataKind.RackingRearValue) is IControlDataRackingRearValue racking)
            {
                var rackingW = racking.GetWriteable();
                rackingW.SetValue(rackingPosRearNeedleBedNeedles);
                row.Set(ControlDataKind.RackingRearValue, rackingW);
            }

            // A value of 0 ends here, without shifting any needle data.
            if (rackingPosRearNeedleBedNeedles == 0)
            {
                return;
            }

            var needleAction = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).GetWriteable();
            var colors = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear).GetWriteable();
            var ycDefinitionColorKeys = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();
            var stitchLengthIndex = row.GetOrDefault<INeedleDataStitchLengthIndexRear>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();
            var stitchLengthSecond = row.GetOrDefault<INeedleDataStitchLengthSecondRear>(NeedleDataKind.StitchLengthSecondRear).GetWriteable();

            // All five rear buffers are shifted in lockstep and are taken to be as long as the
            // needle action buffer.
            var length = needleAction.Length;

            if (rackingPosRearNeedleBedNeedles > 0)
            {
                // A positive value moves data toward lower indices, copying in ascending order so
                // each source is read before it is overwritten; the last positions keep their old
                // values. Example with 2 on [a,b,c,d,e]: [c,d,e,d,e].
                for (var i = 0; i < length - rackingPosRearNeedleBedNeedles; i++)
                {
                    needleAction[i] =
                        needleAction[i + rackingPosRearNeedleBedNeedles];
                    colors[i] =
                        colors[i + rackingPosRearNeedleBedNeedles];
                    ycDefinitionColorKeys[i] =
                        ycDefinitionColorKeys[i + rackingPosRearNeedleBedNeedles];
                    stitchLengthIndex[i] =
                        stitchLengthIndex[i + rackingPosRearNeedleBedNeedles];
                    stitchLengthSecond[i] =
                        stitchLengthSecond[i + rackingPosRearNeedleBedNeedles];
                }
            }
            else
            {
                // A negative value moves data toward higher indices, copying in descending order
                // for the same reason; the first positions keep their old values. Example with -2
                // on [a,b,c,d,e]: [a,b,a,b,c].
                for (var i = length - 1; i >= -rackingPosRearNeedleBedNeedles; i--)
                {
                    needleAction[i] =
                        needleAction[i + rackingPosRearNeedleBedNeedles];
                    colors[i] =
                        colors[i + rackingPosRearNeedleBedNeedles];
                    ycDefinitionColorKeys[i] =
                        ycDefinitionColorKeys[i + rackingPosRearNeedleBedNeedles];
                    stitchLengthIndex[i] =
                        stitchLengthIndex[i + rackingPosRearNeedleBedNeedles];
                    stitchLengthSecond[i] =
                        stitchLengthSecond[i + rackingPosRearNeedleBedNeedles];
                }
            }

            // All five shifted buffers are stored back on the row.
            row.Set(NeedleDataKind.NeedleActionRear, needleAction);
            row.Set(NeedleDataKind.ColorIndexRear, colors);
            row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefinitionColorKeys);
            row.Set(NeedleDataKind.StitchLengthIndexRear, stitchLengthIndex);
            row.Set(NeedleDataKind.StitchLengthSecondRear, stitchLengthSecond);
        }
    }
}
