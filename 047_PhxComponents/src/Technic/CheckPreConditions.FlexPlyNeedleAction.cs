/*
 * Scans a range of pattern rows for two flex-ply preconditions and reports violations as evidence
 * messages. The first check reads each row's knitting-system instruction, system function, front
 * and rear needle actions and front and rear system modifications. It may clear modifications and
 * write the row data back, and it gathers offending (row index, pin) pairs into three lists. After
 * the scan, each non-empty list becomes one message built from spans and search queries. The
 * second check collects rows whose system function requires a YPI-free control column, then
 * reports them in one message whose type depends on the machine's devore cam modifications. Each
 * check returns true only if it appended a message.
 */
using Phx.Components.Business;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System.Collections.Generic;
using System.Linq;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic
{
    public partial class CheckPreConditions : ICheckPreConditions
    {
        /// <summary>
        /// Rows are visited in the order GetRowRange yields them, and the default -1 bounds are
        /// passed to it unchanged. Errors are appended to errorList and existing entries are kept.
        /// Row data may be changed as a side effect even when the method returns false.
        /// </summary>
        public bool CheckFlexPlyNeedleAction(Data.PatternData.State.ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // Used by both 2x4 pin loops: a pin whose action makes this return false is listed for
            // the stitch-only message and has its modification reset.
            static bool NeedleActionStitch(NeedleActionId na)
            {
                return na switch
                {
                    // NeedleActionId.Stitch1Front or NeedleActionId.Stitch1Rear or (other version)
                    // NeedleActionId.StitchMidfront => true, (other version)
                    _ => false
                };
            }
            // Used by both 2x4 pin loops: Float maps to true, and any action mapping to false is
            // listed for the float-and-stitch message.
            static bool NeedleActionFloatOrStitch(NeedleActionId na)
            {
                return na switch
                {
                    NeedleActionId.Float /* or NeedleActionId.FloatCam or
                    NeedleActionId.Stitch1Front or NeedleActionId.Stitch1Rear or
                    NeedleActionId.StitchMidfront or
                    NeedleActionId.FloatPreMoveFront or NeedleActionId.FloatPreMoveRear or
                    NeedleActionId.FloatPostMoveFront: other version */ => true,
                    _ => false
                };
            }
            // Float maps to true and every other action to false. The float-clearing passes use it
            // to find pins that already float.
            static bool NeedleActionFloat(NeedleActionId na)
            {
                return na switch
                {
                    /* NeedleActionId.FloatCam or: other version */ NeedleActionId.Float /* or
                    NeedleActionId.FloatPreMoveFront or NeedleActionId.FloatPreMoveRear or
                    NeedleActionId.FloatPostMoveFront: other version */ => true,
                    _ => false
                };
            }

            // Machine attributes are read once and reused for every row, both for the flex-ply
            // test and for the per-instruction HasFlexPly lookup.
            var machineData = state.FindMachineData();
            // Each list holds (row index, pin index) pairs. Front and rear pins share one list and
            // one tuple shape, so the needle bed is not recorded.
            var pinsWithFloatAndStitch = new List<(int, int)>();
            var pinsWithStitch = new List<(int, int)>();
            var pinsWithSystemModification = new List<(int, int)>();

            // On a machine without any flex-ply system modification, isRowForValidate stays false
            // for every row, and no row can feed the system-modification list.
            bool machineIsFlexPlyType = machineData.Attrib.CamModification.HasAnyFlexPlySystemModification;

            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // The instruction is nullable; a row without one leaves isNormalFlexPlyInstruction
                // false.
                var knittingSystemInstruction = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
                var isNormalFlexPlyInstruction = false;

                if (knittingSystemInstruction.HasValue)
                {
                    switch (knittingSystemInstruction.Value)
                    {
                        // case KnittingSystem.FlexPly1: (other version)
                        // case KnittingSystem.FlexPly2: (other version)
                        // case KnittingSystem.FlexPly3: (other version)
                        // case KnittingSystem.FlexPly4: (other version)
                        // case KnittingSystem.FlexPly5: (other version)
                        // case KnittingSystem.FlexPly6: (other version)
                        //    isNormalFlexPlyInstruction = true;
                        //    break;
                    }
                }

                // Rows without a normal flex-ply instruction are validated outright; rows with one
                // are validated only if the machine has that particular flex-ply system.
                bool isRowForValidate = false;
                if (machineIsFlexPlyType)
                {
                    if (!isNormalFlexPlyInstruction)
                    {
                        isRowForValidate = true;
                    }
                    else if (machineData.Attrib.CamModification.HasFlexPly(knittingSystemInstruction!.Value))
                    {
                        isRowForValidate = true;
                    }
                }

                // The system function gates every 2x4 branch below through is2x4Function.
                var specialError = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;
                var is2x4Function = false /* specialError is SystemFunctionKind.Peletry2x4: other version */;

                var pinNeedleActionFront = row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront);
                var pinNeedleActionRear = row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear);

                // The writable modification arrays are edited in place below. Edits reach the row
                // only through row.Set at the end of the loop body, when a change flag is set.
                var pinSystemModificationFront = row.GetOrDefault<INeedleDataSystemModificationFront>(NeedleDataKind.SystemModificationFront).GetWriteable();
                var pinSystemModificationRear = row.GetOrDefault<INeedleDataSystemModificationRear>(NeedleDataKind.SystemModificationRear).GetWriteable();

                bool hasFrontPinWithSystemModification = pinSystemModificationFront.Any((e) => false /* e == SystemModificationKind.Float: other version */);
                bool hasRearPinWithSystemModification = pinSystemModificationRear.Any((e) => false /* e == SystemModificationKind.Float: other version */);

                // These flags decide whether the modified front or rear array is written back, so
                // every edit path must set the matching flag.
                bool hasChangesInSystemModificationFront = false;
                bool hasChangesInSystemModificationRear = false;

                // Runs only when the bed has a flagged modification and at least one floating
                // needle action, so rows without both skip the per-pin pass.
                if (hasFrontPinWithSystemModification && pinNeedleActionFront.Any(NeedleActionFloat))
                {
                    // Korrektur für P2456: wenn eine System-Modifikation für Float ist, obwohl auf der Nadel schon ein Float steht
                    // Pins ohne FloatModifikation aber mit Float hat ok ignorieren und die System-Float-Modifikation löschen
                    bool hasSystemModFloatPinWithFloat = false;
                    // Indexes needle actions with the modification array's bounds, so both arrays
                    // are expected to be the same length per bed.
                    for (int i = 0; i < pinSystemModificationFront.Length; ++i)
                    {
                        if (false /* pinSystemModificationFront[i] == SystemModificationKind.Float: other version */ && NeedleActionFloat(pinNeedleActionFront[i]))
                        {
                            hasSystemModFloatPinWithFloat = true;
                            pinSystemModificationFront[i] = SystemModificationKind.Empty;
                        }
                    }

                    // The flag is recomputed only after clearing, so the system-function step
                    // below sees just the modifications that remain.
                    if (hasSystemModFloatPinWithFloat)
                    {
                        hasChangesInSystemModificationFront = true;
                        // Recomputing here rather than reusing the earlier value matters because
                        // the clearing may leave no flagged pins at all.
                        hasFrontPinWithSystemModification = pinSystemModificationFront.Any((e) => false /* e == SystemModificationKind.Float: other version */);
                    }
                }

                // Rear counterpart of the front pass, with the same gating, clearing and
                // recomputation.
                if (hasRearPinWithSystemModification && pinNeedleActionRear.Any(NeedleActionFloat))
                {
                    // Korrektur für P2456: wenn eine System-Modifikation für Float ist, obwohl auf der Nadel schon ein Float steht
                    // Pins ohne FloatModifikation aber mit Float hat ok ignorieren  und die System-Float-Modifikation löschen
                    bool hasSystemModFloatPinWithFloat = false;
                    for (int i = 0; i < pinSystemModificationRear.Length; ++i)
                    {
                        if (false /* pinSystemModificationRear[i] == SystemModificationKind.Float: other version */ && NeedleActionFloat(pinNeedleActionRear[i]))
                        {
                            hasSystemModFloatPinWithFloat = true;
                            pinSystemModificationRear[i] = SystemModificationKind.Empty;
                        }
                    }

                    if (hasSystemModFloatPinWithFloat)
                    {
                        hasChangesInSystemModificationRear = true;
                        hasRearPinWithSystemModification = pinSystemModificationRear.Any((e) => false /* e == SystemModificationKind.Float: other version */);
                    }
                }


                // Prüfen ob Float aus der Tabelle entfernt werden muss, um Meldung in der Code-generierung zu vermeiden
                if (((hasFrontPinWithSystemModification || hasRearPinWithSystemModification) && !is2x4Function) && isRowForValidate)
                {
                    // The system function is fetched as a writable object and stored back with
                    // row.Set, so the row always carries a written system function after this
                    // branch.
                    var writableControlDataSystemFunction = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).GetWriteable();
                    // writableControlDataSystemFunction.SetSystemFunction(SystemFunctionKind.Peletry2x4); (other version: SystemFunctionKind holds no Peletry2x4; the branch needs the Float modification, which SystemModificationKind lacks)
                    row.Set(ControlDataKind.SystemFunction, writableControlDataSystemFunction);

                    // Iterates by the rear array's length but reads the front array at the same
                    // index, recording one pair per index for both beds.
                    for (int i = 0; i < pinSystemModificationRear.Length; ++i)
                    {
                        if (false /* pinSystemModificationRear[i] == SystemModificationKind.Float: other version */ || false /* pinSystemModificationFront[i] == SystemModificationKind.Float: other version */)
                        {
                            pinsWithSystemModification.Add((row.RowIndex, i));
                        }
                    }
                }

                // Prüfen ob Float/StitchStrick aus der Tabelle entfernt werden muss, um Meldung in der Code-generierung zu vermeiden
                if (is2x4Function)
                {
                    // Front pass of the 2x4 checks: each pin is tested independently against both
                    // predicates, so one pin can land in both lists.
                    for (int i = 0; i < pinNeedleActionFront.Length; ++i)
                    {
                        var pinNeedleActionId = pinNeedleActionFront[i];

                        // A pin whose action is neither float nor stitch goes to the
                        // float-and-stitch list.
                        if (NeedleActionFloatOrStitch(pinNeedleActionId) == false)
                        {
                            pinsWithFloatAndStitch.Add((row.RowIndex, i));
                        }

                        // A pin matched here goes to the stitch-only list and has its modification
                        // reset to Empty, so the violation is reported and removed from the row
                        // data.
                        if (false /* pinSystemModificationFront[i] == SystemModificationKind.Float: other version */ && NeedleActionStitch(pinNeedleActionId) == false)
                        {
                            pinsWithStitch.Add((row.RowIndex, i));

                            pinSystemModificationFront[i] = SystemModificationKind.Empty;

                            hasChangesInSystemModificationFront = true;
                        }
                    }
                }

                if (is2x4Function)
                {
                    // Rear pass of the 2x4 checks, identical to the front one but writing to the
                    // rear modification array.
                    for (int i = 0; i < pinNeedleActionRear.Length; ++i)
                    {
                        var pinNeedleActionId = pinNeedleActionRear[i];

                        if (NeedleActionFloatOrStitch(pinNeedleActionId) == false)
                        {
                            pinsWithFloatAndStitch.Add((row.RowIndex, i));
                        }

                        if (false /* pinSystemModificationRear[i] == SystemModificationKind.Float: other version */ && NeedleActionStitch(pinNeedleActionId) == false)
                        {
                            pinsWithStitch.Add((row.RowIndex, i));

                            pinSystemModificationRear[i] = SystemModificationKind.Empty;

                            hasChangesInSystemModificationRear = true;
                        }
                    }
                }

                // Entferne FrontNedelmodifikation FLOAT in Befehlen die ungültig sind
                if (hasChangesInSystemModificationFront)
                {
                    // Writing back only on change avoids touching rows whose modifications were
                    // left as read.
                    row.Set(NeedleDataKind.SystemModificationFront, pinSystemModificationFront);
                }

                // Entferne RearNedelmodifikation FLOAT in Befehlen die ungültig sind
                if (hasChangesInSystemModificationRear)
                {
                    // Same write-back rule for the rear bed; front and rear are stored
                    // independently.
                    row.Set(NeedleDataKind.SystemModificationRear, pinSystemModificationRear);
                }
            }

            // Each of the three lists adds at most one message, so up to three messages can be
            // appended per call.
            var result = false;

            if (pinsWithFloatAndStitch.Any())
            {
                // Pin pairs are grouped into spans first. Both the search queries and the
                // message's position text are built from these same spans.
                var spanRows = MakePinPositionsToSpans(pinsWithFloatAndStitch);

                var queries = CreateQueriesForSpans(state, spanRows);

                // The false argument here, and in the stitch message, contrasts with the true
                // passed for the system-modification message below.
                errorList.Add(new PRE_FlexPlyOnlyFloatAndStitchInRowAllowedMessage(
                    state,
                    queries,
                    MakePinPositionsForMessage(state, spanRows, false)
                    ));
                result = true;
            }


            // Checked independently of the first list, so a single call can report both the
            // float-and-stitch and the stitch-only problems.
            if (pinsWithStitch.Any())
            {
                var spanRows = MakePinPositionsToSpans(pinsWithStitch);

                var queries = CreateQueriesForSpans(state, spanRows);

                errorList.Add(new PRE_FlexPlyOnlyStitchMessage(
                    state,
                    queries,
                    MakePinPositionsForMessage(state, spanRows, false)
                    ));
                result = true;
            }


            // Pairs here come only from validated rows without the 2x4 function, so they never
            // overlap with the 2x4 lists from the same row.
            if (pinsWithSystemModification.Any())
            {
                var spanRows = MakePinPositionsToSpans(pinsWithSystemModification);

                var queries = CreateQueriesForSpans(state, spanRows);

                errorList.Add(new PRE_FlexPlySetControlDataMessage(
                    state,
                    queries,
                    MakePinPositionsForMessage(state, spanRows, true)
                    ));
                result = true;
            }

            // True means at least one message was added during this call, not that the error list
            // was empty beforehand.
            return result;
        }

        /// <summary>
        /// Row data is only read here; nothing is written back. Errors are appended to errorList,
        /// and the return value tells whether a message was added.
        /// </summary>
        public bool CheckDevoreFlexPlyYarnFeeder(Data.PatternData.State.ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            var machineData = state.FindMachineData();

            // A machine with a devore modification on either the front or the rear bed selects the
            // devore message; all other machines get the flex-ply message.
            var machineHasDevore = machineData.Attrib.CamModification.HasAnyDevoreOneSystemModificationFront || machineData.Attrib.CamModification.HasAnyDevoreOneSystemModificationRear;

            // Each entry records the row id and the Ypi control column; the first element is
            // always null in this method.
            var errors = new List<(uint? _, uint rowId, ControlDataKind? __)>();

            foreach (var row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // Prüfen ob FlexPLy als SystemFunktion aktiv ist
                var knittingSystemFunctionInstruction = row.GetOrDefault<IControlDataSystemFunction>(ControlDataKind.SystemFunction).SystemFunction;

                // Only rows for which this flag becomes true are checked for a YPI instruction;
                // every other row is skipped.
                bool DevorePlyFlexPlySystemKonst = false;
                if (knittingSystemFunctionInstruction.HasValue)
                {
                    switch (knittingSystemFunctionInstruction.Value)
                    {
                        // case SystemFunctionKind.DevoreNormal: (other version)
                        // case SystemFunctionKind.DevoreplatineRI: (other version)
                        // case SystemFunctionKind.DevoreplatineTI1: (other version)
                        // case SystemFunctionKind.Peletry2x4: (other version)
                        //    DevorePlyFlexPlySystemKonst = true;
                        //    break;
                    }
                }

                // Wenn FlexPly => Kopfzeilenteil = 1 dann prüfen ob YPI in der Steuerspalte ist
                if (DevorePlyFlexPlySystemKonst)
                {
                    // Only the presence of a YPI value matters, not its content.
                    var ypiInstruction = row.GetOrDefault<IControlDataYpi>(ControlDataKind.Ypi).YpiInstruction;
                    if (ypiInstruction.HasValue)
                    {
                        // The row id, not the row index, is stored, because the query below
                        // searches by row id.
                        errors.Add((null, row.RowId, ControlDataKind.Ypi));
                    }
                }
            }

            bool result = false;
            if (errors.Any())
            {
                // All offending rows go into one query, so a single search covers every reported
                // row.
                var queries = new List<string>();

                // For example, rows with ids 4 and 9 produce one query built from the array [4, 9]
                // for the Ypi control column.
                queries.Add(searchSyntaxGenerator.SearchControlDataToSetByRowId(errors.Select(e => e.rowId).ToArray(), ControlDataKind.Ypi));

                // One message is added whatever the number of offending rows, and it carries the
                // full error list.
                errorList.Add(machineHasDevore
                    ? new PRE_Devore1SysYpiInControlColumnNotAllowedMessage(state, queries, errors)
                    : new PRE_FlexPlyYpiInControlColumnNotAllowedMessage(state, queries, errors));
                result = true;
            }

            return result;
        }

    }
}
