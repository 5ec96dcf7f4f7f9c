/*
 * Checks knitting rows for two kinds of conflict and reports them as evidence messages. The first
 * check compares sunken tuck and stitch system modifications on each bed's needles with the
 * machine's system and cam functions. It collects offending (row, needle) positions into one list
 * per rule, may write a bed's modification array back to the row, and after the last row turns
 * each non-empty list into one message. The second check looks for large rear-racking jumps
 * between consecutive knit rows where front and rear stitches meet. Each returns true when it
 * reported anything.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {

        /// <summary>
        /// Scans the requested rows and returns true if any rule list ends non-empty. Results are
        /// added to errorList with Add, so the caller must pass a non-null list. The range indexes,
        /// including the -1 defaults, go to GetRowRange unchanged. Each list holds (row index,
        /// needle index) pairs, and front and rear needles share a list. A pair's bed is therefore
        /// not recorded in the tuple.
        /// </summary>
        public bool NkConsistanceCheckAndCorrectingCallAfterTechnic(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Filled by rules 3 and 4 with tucks that have an Empty modification. It is reported
            // after the loop as PRE_NotSunkenTuckAndTuckInSameRowNotAllowedMessage.
            var tucksWithoutSunEntrer = new List<(int rowIndex, int needlePosition)>();
            var sunA0WithNormalN = new List<(int rowIndex, int needlePosition)>();
            var sunNBeforeSunAWithA0 = new List<(int rowIndex, int needlePosition)>();
            // Filled with tuck needles that have an Empty modification in rows that also hold a
            // modified stitch. It is reported as
            // PRE_NotSunkenStitchAndTuckInSameRowNotAllowedMessage.
            var stitchesWithoutSunStitch = new List<(int rowIndex, int needlePosition)>();
            var sunAWithoutSunN = new List<(int rowIndex, int needlePosition)>();
            // Filled by the bed rules whose sunken tuck cam is missing. It is reported as
            // PRE_NotSunkenTuckNotConfiguredMessage.
            var unknownNAF = new List<(int rowIndex, int needlePosition)>();
            var combinationTucksTuckStitch = new List<(int rowIndex, int needlePosition)>();

            // The result is dereferenced straight away with no null test. The state must therefore
            // provide machine data before this method is called.
            IMachineData machineData = state.FindMachineData();

            // Each flag asks the system-function attributes about a pair of functions. isTuckOnly
            // blocks rules 3 and 4. isStitchOnly blocks the tuck-with-modified-stitch rules.
            // isTuckAndStitchOnly blocks the tuck-plus-stitch combination rules.
            bool isTuckOnly = machineData.Attrib.SystemFunction.CheckSysFktKomb(new ReadOnlyCollection<SysFunction>(new List<SysFunction> { SysFunction.Tuck, SysFunction.NonLoopSunkenTuck }));
            bool isStitchOnly = machineData.Attrib.SystemFunction.CheckSysFktKomb(new ReadOnlyCollection<SysFunction>(new List<SysFunction> { SysFunction.Tuck, SysFunction.NonLoopSunkenStitch }));
            bool isTuckAndStitchOnly = machineData.Attrib.SystemFunction.CheckSysFktKomb(new ReadOnlyCollection<SysFunction>(new List<SysFunction> { SysFunction.NonLoopSunkenTuck, SysFunction.NonLoopSunkenStitch }));

            // The per-bed cam flags are combined with the general validity flag using &&. A
            // per-bed flag is therefore true only when that function is valid at all and the bed
            // has the cam.
            bool sunkenTuckValid = machineData.Attrib.CamFunction.ValidCamFunction(SysFunction.NonLoopSunkenTuck);
            bool sunkenStitchValid = machineData.Attrib.CamFunction.ValidCamFunction(SysFunction.NonLoopSunkenStitch);
            bool frontSunkenTuckCamValid = sunkenTuckValid && machineData.Attrib.CamFunction.HasCamFunction(IControlDataEnums.NeedleBed.Front, SysFunction.NonLoopSunkenTuck);
            bool rearSunkenTuckCamValid = sunkenTuckValid && machineData.Attrib.CamFunction.HasCamFunction(IControlDataEnums.NeedleBed.Rear, SysFunction.NonLoopSunkenTuck);
            bool frontSunkenStitchCamValid = sunkenStitchValid && machineData.Attrib.CamFunction.HasCamFunction(IControlDataEnums.NeedleBed.Front, SysFunction.NonLoopSunkenStitch);
            bool rearSunkenStitchCamValid = sunkenStitchValid && machineData.Attrib.CamFunction.HasCamFunction(IControlDataEnums.NeedleBed.Rear, SysFunction.NonLoopSunkenStitch);

            // Normally we want to knit tuck with non loop sunken tuck.
            // Exception: For position sensor machines we want to knit with non sunken tuck.
            bool knitTuckWithNonLoopSunkenTuck = state.SinglePattern.Configuration.KnitTuckWithNonLoopSunkenTuck;

            // Every rule below runs once per row. The lists keep growing across rows and are only
            // turned into messages after the loop.
            IEnumerable<IRowData> rows = state.GetRowRange(fromRowIndex, toRowIndex);

            foreach (var row in rows)
            {
                // Both flags start equal to the configuration flag. The block below can only set
                // them to false when the flag is already false, so per row they always equal the
                // configuration value.
                bool frontSunkenTuckPossible = knitTuckWithNonLoopSunkenTuck;
                bool rearSunkenTuckPossible = knitTuckWithNonLoopSunkenTuck;

                /* In the following check, a combination of a csv-pattern and a puncture card is analyzed.
                 * If that happens, it is possible that the pattern contains sunken row states, that are valid
                 * with the punch card, but are not valid for, e.g. technic generator. Exactly in this case, the
                 * menu settings are not considered. */
                if (!knitTuckWithNonLoopSunkenTuck)
                {
                    var systemFunction = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
                    if (systemFunction != null)
                    {
                        frontSunkenTuckPossible = false /* systemFunction == SystemFunctionKind.NonLoopSunkenTuck: other version */ || false /* systemFunction == SystemFunctionKind.Tuck: other version */;
                        rearSunkenTuckPossible = false /* systemFunction == SystemFunctionKind.NonLoopSunkenStitch: other version */ || false /* systemFunction == SystemFunctionKind.Tuck: other version */;
                    }
                }

                // The modification arrays are indexed with the same needle index i as these action
                // arrays. Each must therefore be at least as long as its bed's action array.
                var frontNeedleActions = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var rearNeedleActions = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                // These arrays are what the rules may edit. They are stored back through row.Set
                // at the end of the row only when that bed's ...A0RowInitialized flag was raised.
                var frontSystemModifications = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                var rearSystemModifications = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

                // Check if any of the system modifications is SunkenA0
                bool isFrontSunkenA0 = frontSystemModifications.Any(a => false /* a == SystemModificationKind.SunkenA0: other version */);
                bool isRearSunkenA0 = rearSystemModifications.Any(a => false /* a == SystemModificationKind.SunkenA0: other version */);

                // The Folgetour flags mean the bed has a tuck or stitch whose modification is
                // Empty. The Normal flags mean the same action with a non-Empty modification.
                // Rules 1 to 4 and the cam checks below are chosen from these flags.
                bool isTuckInFrontFolgetour = false;
                bool isTuckInRearFolgetour = false;
                bool isStitchInFrontFolgetour = false;
                bool isStitchInRearFolgetour = false;

                // These flags are set by any rule that touched a bed, and they decide whether the
                // bed's modification array is written back at the end of the row.
                bool isNormalTuckInFrontA0RowInitialized = false;
                bool isNormalTuckInRearA0RowInitialized = false;

                bool isTuckNormalInFrontRow = false;
                bool isTuckNormalInRearRow = false;
                bool isStitchNormalInFrontRow = false;
                bool isStitchNormalInRearRow = false;

                int nFrontCount = frontNeedleActions.Length;
                int nRearCount = rearNeedleActions.Length;

                // Each needle can raise at most one flag per pass, because of the else-if chain. A
                // flag that is already set makes that branch fail, so the needle falls through to
                // the next one. Example: front needles Tuck/Empty, Tuck/Empty, Stitch/modified.
                // The first needle sets the tuck Folgetour flag, the second sets nothing, and the
                // third sets the stitch Normal flag. Since tuck and stitch never both match, every
                // flag ends true exactly when such a needle exists.
                for (int i = 0; i < nFrontCount; i++)
                {
                    if (!isTuckInFrontFolgetour && frontSystemModifications[i] == SystemModificationKind.Empty
                        && IsNeedleActionTuck(frontNeedleActions[i]))
                        isTuckInFrontFolgetour = true;
                    else if (!isStitchInFrontFolgetour && frontSystemModifications[i] == SystemModificationKind.Empty
                        && IsNeedleActionStitch(frontNeedleActions[i]))
                        isStitchInFrontFolgetour = true;
                    else if (!isTuckNormalInFrontRow && frontSystemModifications[i] != SystemModificationKind.Empty
                        && IsNeedleActionTuck(frontNeedleActions[i]))
                        isTuckNormalInFrontRow = true;
                    else if (!isStitchNormalInFrontRow && frontSystemModifications[i] != SystemModificationKind.Empty
                        && IsNeedleActionStitch(frontNeedleActions[i]))
                        isStitchNormalInFrontRow = true;
                }
                // Mirrors the front loop on the rear arrays, so the rear flags are worked out
                // independently of the front.
                for (int i = 0; i < nRearCount; i++)
                {
                    if (!isTuckInRearFolgetour && rearSystemModifications[i] == SystemModificationKind.Empty
                        && IsNeedleActionTuck(rearNeedleActions[i]))
                        isTuckInRearFolgetour = true;
                    else if (!isStitchInRearFolgetour && rearSystemModifications[i] == SystemModificationKind.Empty
                        && IsNeedleActionStitch(rearNeedleActions[i]))
                        isStitchInRearFolgetour = true;
                    else if (!isTuckNormalInRearRow && rearSystemModifications[i] != SystemModificationKind.Empty
                        && IsNeedleActionTuck(rearNeedleActions[i]))
                        isTuckNormalInRearRow = true;
                    else if (!isStitchNormalInRearRow && rearSystemModifications[i] != SystemModificationKind.Empty
                        && IsNeedleActionStitch(rearNeedleActions[i]))
                        isStitchNormalInRearRow = true;
                }

                // Rule 1 fires when the front bed has the sunken tuck cam, sunken tuck is allowed,
                // a tuck with an Empty modification exists, and no modified stitch exists. It only
                // marks the front array for write-back and records no error.
                if (sunkenTuckValid && frontSunkenTuckCamValid && frontSunkenTuckPossible && isTuckInFrontFolgetour && !isStitchNormalInFrontRow) // 1. tuck pin position front only
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        if (IsNeedleActionTuck(frontNeedleActions[i]))
                        {
                            // frontSystemModifications[i] = SystemModificationKind.SunkenA0; (other version: SystemModificationKind holds no sunken A0 value)
                            isNormalTuckInFrontA0RowInitialized = true;
                        }
                    }
                }

                // Mirror of rule 1 for the rear bed, using the rear cam and possibility flags.
                if (sunkenTuckValid && rearSunkenTuckCamValid && rearSunkenTuckPossible && isTuckInRearFolgetour && !isStitchNormalInRearRow) // 2. tuck pin position rear only
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        if (IsNeedleActionTuck(rearNeedleActions[i]))
                        {
                            // rearSystemModifications[i] = SystemModificationKind.SunkenA0; (other version: SystemModificationKind holds no sunken A0 value)
                            isNormalTuckInRearA0RowInitialized = true;
                        }
                    }
                }

                // Rule 3 fires when sunken tuck is not possible for this row and the machine is
                // not isTuckOnly. The front bed must also mix tucks with Empty and non-Empty
                // modifications. Every Empty tuck is recorded. Example: Tuck/Empty at needle 3 and
                // Tuck/modified at needle 5 in row 10 add (10, 3).
                if (sunkenTuckValid && frontSunkenTuckCamValid && !frontSunkenTuckPossible && !isTuckOnly && isTuckInFrontFolgetour && isTuckNormalInFrontRow) // 3. tuck pin position front only (TS)
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        if (frontSystemModifications[i] == SystemModificationKind.Empty && IsNeedleActionTuck(frontNeedleActions[i]))
                        {
                            tucksWithoutSunEntrer.Add((row.RowIndex, i));

                            // frontSystemModifications[i] = SystemModificationKind.SunkenA0; (other version: SystemModificationKind holds no sunken A0 value)
                            isNormalTuckInFrontA0RowInitialized = true;
                        }
                    }
                }

                // Rear mirror of rule 3. The recorded pairs go into the same list as the front
                // ones, keyed only by row and needle index.
                if (sunkenTuckValid && rearSunkenTuckCamValid && !rearSunkenTuckPossible && !isTuckOnly && isTuckInRearFolgetour && isTuckNormalInRearRow) // 4. tuck pin position rear only (TS)
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        if (rearSystemModifications[i] == SystemModificationKind.Empty && IsNeedleActionTuck(rearNeedleActions[i]))
                        {
                            tucksWithoutSunEntrer.Add((row.RowIndex, i));

                            // rearSystemModifications[i] = SystemModificationKind.SunkenA0; (other version: SystemModificationKind holds no sunken A0 value)
                            isNormalTuckInRearA0RowInitialized = true;
                        }
                    }
                }

                // Fires when sunken stitch is valid, sunken tuck is not possible, the machine is
                // not isStitchOnly, and the front bed holds an Empty tuck beside a modified
                // stitch. Unlike the tuck rules, this one does not test a per-bed cam flag. It
                // records the Empty tuck needles, not the stitch needles.
                if (sunkenStitchValid && !frontSunkenTuckPossible && !isStitchOnly && isTuckInFrontFolgetour && isStitchNormalInFrontRow)
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        if (IsNeedleActionTuck(frontNeedleActions[i]) && frontSystemModifications[i] == SystemModificationKind.Empty)
                        {
                            stitchesWithoutSunStitch.Add((row.RowIndex, i));
                        }
                    }
                }

                // Rear mirror of the tuck-beside-modified-stitch rule, writing into the same
                // stitchesWithoutSunStitch list.
                if (sunkenStitchValid && !rearSunkenTuckPossible && !isStitchOnly && isTuckInRearFolgetour && isStitchNormalInRearRow)
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        if (IsNeedleActionTuck(rearNeedleActions[i]) && rearSystemModifications[i] == SystemModificationKind.Empty)
                        {
                            stitchesWithoutSunStitch.Add((row.RowIndex, i));
                        }
                    }
                }

                if (isFrontSunkenA0)
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        NeedleActionId actionId = frontNeedleActions[i];
                        if (false /* frontSystemModifications[i] == SystemModificationKind.SunkenA0: other version */ && !IsNeedleActionTuck(actionId) && !IsNeedleActionStitch(actionId))
                        {
                            sunA0WithNormalN.Add((row.RowIndex, i));
                            frontSystemModifications[i] = SystemModificationKind.Empty;

                            isNormalTuckInFrontA0RowInitialized = true;
                        }
                    }
                }

                if (isRearSunkenA0)
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        NeedleActionId actionId = rearNeedleActions[i];
                        if (false /* rearSystemModifications[i] == SystemModificationKind.SunkenA0: other version */ && !IsNeedleActionTuck(actionId) && !IsNeedleActionStitch(actionId))
                        {
                            sunA0WithNormalN.Add((row.RowIndex, i));
                            rearSystemModifications[i] = SystemModificationKind.Empty;

                            isNormalTuckInRearA0RowInitialized = true;
                        }
                    }
                }

                if (!sunkenStitchValid && isStitchNormalInFrontRow) // 5. stitch pin position
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        if (false /* frontSystemModifications[i] == SystemModificationKind.SunkenA0: other version */ && IsNeedleActionStitch(frontNeedleActions[i]))
                        {
                            sunNBeforeSunAWithA0.Add((row.RowIndex, i));
                            frontSystemModifications[i] = SystemModificationKind.Empty;

                            isNormalTuckInFrontA0RowInitialized = true;
                        }
                    }
                }

                if (!sunkenStitchValid && isStitchNormalInRearRow)
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        if (false /* rearSystemModifications[i] == SystemModificationKind.SunkenA0: other version */ && IsNeedleActionStitch(rearNeedleActions[i]))
                        {
                            sunNBeforeSunAWithA0.Add((row.RowIndex, i));
                            rearSystemModifications[i] = SystemModificationKind.Empty;

                            isNormalTuckInRearA0RowInitialized = true;
                        }
                    }
                }

                if (sunkenStitchValid && !frontSunkenStitchCamValid && isStitchNormalInFrontRow) // 7. stitch pin position front only
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        if (false /* frontSystemModifications[i] == SystemModificationKind.SunkenA0: other version */ && IsNeedleActionStitch(frontNeedleActions[i]))
                        {
                            sunAWithoutSunN.Add((row.RowIndex, i));
                        }
                    }
                }

                if (sunkenStitchValid && !rearSunkenStitchCamValid && isStitchNormalInRearRow)
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        if (false /* rearSystemModifications[i] == SystemModificationKind.SunkenA0: other version */ && IsNeedleActionStitch(rearNeedleActions[i]))
                        {
                            sunAWithoutSunN.Add((row.RowIndex, i));
                        }
                    }
                }

                if (sunkenTuckValid && !frontSunkenTuckCamValid && isTuckNormalInFrontRow)
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        if (false /* frontSystemModifications[i] == SystemModificationKind.SunkenA0: other version */ && IsNeedleActionTuck(frontNeedleActions[i]))
                        {
                            unknownNAF.Add((row.RowIndex, i));
                        }
                    }
                }

                if (sunkenTuckValid && !rearSunkenTuckCamValid && isTuckNormalInRearRow)
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        if (false /* rearSystemModifications[i] == SystemModificationKind.SunkenA0: other version */ && IsNeedleActionTuck(rearNeedleActions[i]))
                        {
                            unknownNAF.Add((row.RowIndex, i));
                        }
                    }
                }

                // Fires when sunken tuck is generally valid but the front bed lacks the cam,
                // sunken tuck is possible (the configuration flag is set), and an Empty tuck
                // exists. Every Empty front tuck is then recorded as not configured.
                if (sunkenTuckValid && !frontSunkenTuckCamValid && frontSunkenTuckPossible && isTuckInFrontFolgetour)
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        if (frontSystemModifications[i] == SystemModificationKind.Empty && IsNeedleActionTuck(frontNeedleActions[i]))
                        {
                            unknownNAF.Add((row.RowIndex, i));
                        }
                    }
                }

                // Rear mirror. Because both possibility flags equal the configuration flag, these
                // two rules fire only when tucks are meant to be knitted with non loop sunken
                // tuck.
                if (sunkenTuckValid && !rearSunkenTuckCamValid && rearSunkenTuckPossible && isTuckInRearFolgetour)
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        if (rearSystemModifications[i] == SystemModificationKind.Empty && IsNeedleActionTuck(rearNeedleActions[i]))
                        {
                            unknownNAF.Add((row.RowIndex, i));
                        }
                    }
                }

                if (sunkenTuckValid && sunkenStitchValid && frontSunkenTuckCamValid && frontSunkenStitchCamValid && !isTuckAndStitchOnly && isStitchNormalInFrontRow && isTuckNormalInFrontRow) // 4. combination 1 * tuck + 1 * stitch
                {
                    for (int i = 0; i < nFrontCount; i++)
                    {
                        NeedleActionId actionId = frontNeedleActions[i];
                        if (false /* frontSystemModifications[i] == SystemModificationKind.SunkenA0: other version */)
                        {
                            if (IsNeedleActionTuck(actionId) || IsNeedleActionStitch(actionId))
                            {
                                combinationTucksTuckStitch.Add((row.RowIndex, i));
                            }
                        }
                    }
                }

                if (sunkenTuckValid && sunkenStitchValid && rearSunkenTuckCamValid && rearSunkenStitchCamValid && !isTuckAndStitchOnly && isStitchNormalInRearRow && isTuckNormalInRearRow)
                {
                    for (int i = 0; i < nRearCount; i++)
                    {
                        NeedleActionId actionId = rearNeedleActions[i];
                        if (false /* rearSystemModifications[i] == SystemModificationKind.SunkenA0: other version */)
                        {
                            if (IsNeedleActionTuck(actionId) || IsNeedleActionStitch(actionId))
                            {
                                combinationTucksTuckStitch.Add((row.RowIndex, i));
                            }
                        }
                    }
                }

                // Update row
                if (isNormalTuckInFrontA0RowInitialized)
                {
                    // Only a bed whose flag was raised by a rule in this row is passed to Set. The
                    // other bed's modification data is not written for this row.
                    row.Set(NeedleDataKind.SystemModificationFront, frontSystemModifications);
                }
                // Rear write-back follows the same rule as the front, and does not depend on
                // whether the front was written.
                if (isNormalTuckInRearA0RowInitialized)
                {
                    row.Set(NeedleDataKind.SystemModificationRear, rearSystemModifications);
                }
            }

            // Messages are built after all rows, giving at most one message per rule list however
            // many rows contributed. They are appended in the fixed order of the blocks below.
            bool errorExists = false;
            if (tucksWithoutSunEntrer.Any())
            {
                // The same three steps serve every list. The (row, needle) pairs are merged into
                // spans, then queries and message pin positions are built from those spans, with
                // false passed as the last argument.
                var mergedSpans = MakePinPositionsToSpans(tucksWithoutSunEntrer);
                var spans = CreateQueriesForSpans(state, mergedSpans);
                var pinPositions = MakePinPositionsForMessage(state, mergedSpans, false);
                errorList.Add(new PRE_NotSunkenTuckAndTuckInSameRowNotAllowedMessage(state, spans, pinPositions));
                errorExists = true;
            }
            // Reports sunA0WithNormalN as PRE_NotSunkenOnlyForTuckAndStitchMessage through the
            // same span and query steps.
            if (sunA0WithNormalN.Any())
            {
                var mergedSpans = MakePinPositionsToSpans(sunA0WithNormalN);
                var spans = CreateQueriesForSpans(state, mergedSpans);
                var pinPositions = MakePinPositionsForMessage(state, mergedSpans, false);
                errorList.Add(new PRE_NotSunkenOnlyForTuckAndStitchMessage(state, spans, pinPositions));
                errorExists = true;
            }
            // Reports sunNBeforeSunAWithA0 as PRE_NotSunkenStitchNotPossibleMessage.
            if (sunNBeforeSunAWithA0.Any())
            {
                var mergedSpans = MakePinPositionsToSpans(sunNBeforeSunAWithA0);
                var spans = CreateQueriesForSpans(state, mergedSpans);
                var pinPositions = MakePinPositionsForMessage(state, mergedSpans, false);
                errorList.Add(new PRE_NotSunkenStitchNotPossibleMessage(state, spans, pinPositions));
                errorExists = true;
            }
            // 6. stitch pin position
            if (stitchesWithoutSunStitch.Any())
            {
                var mergedSpans = MakePinPositionsToSpans(stitchesWithoutSunStitch);
                var spans = CreateQueriesForSpans(state, mergedSpans);
                var pinPositions = MakePinPositionsForMessage(state, mergedSpans, false);
                errorList.Add(new PRE_NotSunkenStitchAndTuckInSameRowNotAllowedMessage(state, spans, pinPositions));
                errorExists = true;
            }
            // 7. stitch pin position
            if (sunAWithoutSunN.Any())
            {
                // Converts the sunAWithoutSunN pairs before building
                // PRE_NotSunkenStitchNotConfiguredMessage.
                var mergedSpans = MakePinPositionsToSpans(sunAWithoutSunN);
                var spans = CreateQueriesForSpans(state, mergedSpans);
                var pinPositions = MakePinPositionsForMessage(state, mergedSpans, false);
                errorList.Add(new PRE_NotSunkenStitchNotConfiguredMessage(state, spans, pinPositions));
                errorExists = true;
            }
            // no sun tuck possible (TS)
            if (unknownNAF.Any())
            {
                // Converts the unknownNAF pairs collected by the not-configured tuck rules of both
                // beds.
                var mergedSpans = MakePinPositionsToSpans(unknownNAF);
                var spans = CreateQueriesForSpans(state, mergedSpans);
                var pinPositions = MakePinPositionsForMessage(state, mergedSpans, false);
                errorList.Add(new PRE_NotSunkenTuckNotConfiguredMessage(state, spans, pinPositions));
                errorExists = true;
            }
            if ((combinationTucksTuckStitch.Any())) // 4. Kombination von Tuck + Stitch (TS)
            {
                // Converts the combinationTucksTuckStitch pairs for
                // PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowedMessage.
                var mergedSpans = MakePinPositionsToSpans(combinationTucksTuckStitch);
                var spans = CreateQueriesForSpans(state, mergedSpans);
                var pinPositions = MakePinPositionsForMessage(state, mergedSpans, false);
                errorList.Add(new PRE_NotSunkenStitchAndNotSunkenTuckInSameRowNotAllowedMessage(state, spans, pinPositions));
                errorExists = true;
            }

            // True exactly when at least one message was appended, so errorList grows by between
            // zero and seven entries.
            return errorExists;

            // Tuck matches only NeedleActionId.Tuck and stitch matches only NeedleActionId.Stitch.
            // One action therefore never counts as both, which keeps the classification branches
            // exclusive.
            static bool IsNeedleActionTuck(NeedleActionId needleAction) =>
                needleAction == NeedleActionId.Tuck || false /* needleAction == NeedleActionId.TuckWithHolding: other version */;

            static bool IsNeedleActionStitch(NeedleActionId needleAction) =>
                needleAction == NeedleActionId.Stitch || false /* needleAction == NeedleActionId.StitchWithHolding: other version */ || false /* needleAction == NeedleActionId.StitchAndTransfer: other version */;
        }

        /// <summary>
        /// Passes a null list to the ref overload, which replaces it with a new local list. Any
        /// message is therefore dropped, and callers learn the outcome only from the return value.
        /// </summary>
        public bool CheckRRAndRacking(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = null;
            return CheckRRAndRacking(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// Checks if extreme racking jumps are done on RR and Stitch positions.
        /// If a jump greater than 2 needles is found, it verifies if there is a stitch
        /// collision, after row reorganization (so with regular needleaction layout).
        /// A rack jump is allowed if there is no stitch on both neighbor rows.
        /// </summary>
        /// <param name="errorList">Returned list of errors that has to be displayed in UI (ignored if null)</param>
        public bool CheckRRAndRacking(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Without machine data the method returns false straight away. In that case errorList
            // is left exactly as passed, even if null.
            if (state.FindMachineData() == null)
                return false;

            // The replacement list is assigned through ref, so a caller that passed null receives
            // the new list.
            errorList ??= new List<EvidenceMessage>();

            // The range indexes are passed by reference to CorrectRowRangeIndexes. GetRowRange
            // then receives whatever values that call leaves in them.
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            bool foundRRStitchConflict = false;
            // One entry per conflicting row. X and Y come from the position ids of the first
            // colliding needle, and the control kind is always RackingRearValue.
            List<(uint? group, uint rowIndex, ControlDataKind? ctrlDataId)> pinPositions = new List<(uint? group, uint rowIndex, ControlDataKind? ctrlDataId)>();

            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // Null rows and non-knit rows are skipped. So is a row with no next row, so only
                // pairs of a row and its following row are compared.
                if (row is null)
                    continue;

                if (!row.IsKnitRow)
                    continue;

                var nextRow = state.GetNextRow(row);
                if (nextRow is null)
                    continue;

                // Either row lacking a rear racking value skips the pair, because both values are
                // needed to measure the jump.
                var currentRacking = row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable()?.Value;
                var nextRacking = nextRow.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue).GetWriteable()?.Value;
                if (currentRacking is null || nextRacking is null)
                    continue;

                // Only jumps larger than two needles are examined, in either direction. Example:
                // racking 3 followed by 0 gives 3 and is checked. Racking 2 followed by 0, or -1
                // followed by 1, gives 2 and is skipped.
                if (Math.Abs(currentRacking.Value - nextRacking.Value) <= 2)
                    continue;

                // The Boolean result of TryGetInternalBuffer is not checked, and the buffers are
                // read directly below.
                row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront).TryGetInternalBuffer(out var frontNeedleActions);
                row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear).TryGetInternalBuffer(out var rearNeedleActions);

                // Aligns the beds. Rear needle = front needle minus the current racking. Example:
                // with racking 2, front needle 0 maps to rear -2 and is skipped, while front
                // needle 2 meets rear 0. With racking -1, front 0 meets rear 1.
                int needleIndex = -currentRacking.Value;
                int firstIndex = -1;
                int lastIndex = -1;
                for (int i = 0; i < frontNeedleActions.Length; i++)
                {
                    // Out-of-range rear positions are skipped. needleIndex still advances so that
                    // the front-to-rear offset stays fixed.
                    if (needleIndex < 0 || needleIndex >= rearNeedleActions.Length)
                    {
                        needleIndex++;
                        continue;
                    }
                    // A collision here means a stitch on both beds at aligned needles. The test
                    // uses ExtensionClassNeedleActionId.IsStitch, not the local helpers of the
                    // first check.
                    if (ExtensionClassNeedleActionId.IsStitch(frontNeedleActions[i])
                        && ExtensionClassNeedleActionId.IsStitch(rearNeedleActions[needleIndex]))
                    {
                        // Keeps the first and last colliding front needle of the row. Later
                        // collisions move only lastIndex.
                        if(-1 == firstIndex) 
                        {
                            firstIndex = i;
                        }
                        lastIndex = i;
                    }
                    needleIndex++;
                }
                // Both indexes are set together on the first collision, so this skips rows where
                // the aligned beds never stitch together.
                if (-1 == firstIndex || -1 == lastIndex) 
                    continue;

                // Every row that reaches this point marks the result as a conflict and adds one
                // pin position, placed at its first colliding needle.
                foundRRStitchConflict = true;
                // Converts a front needle index and the row index into the position ids whose X
                // and Y are stored in the pin tuple.
                var startPos = state.GetPositionIdsAtIndex(firstIndex, row.RowIndex);
                var stopPos = state.GetPositionIdsAtIndex(lastIndex, row.RowIndex);
                pinPositions.Add((startPos.X, startPos.Y, ControlDataKind.RackingRearValue));
            }

            // All conflicting rows are gathered into a single PRE_RRStitchAndRackingMessage rather
            // than one message per row.
            if (foundRRStitchConflict)
            {
                PRE_RRStitchAndRackingMessage msg = new PRE_RRStitchAndRackingMessage(pinPositions);
                errorList.Add(msg);
            }

            return foundRRStitchConflict;
        }

        /// <summary>
        /// Calls the ref overload with a null list, so only the Boolean result reaches the caller.
        /// </summary>
        public bool CheckS0WithNeedleAction(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            List<EvidenceMessage> errorList = null;
            return CheckS0WithNeedleAction(state, ref errorList, fromRowIndex, toRowIndex);
        }
    }
}
