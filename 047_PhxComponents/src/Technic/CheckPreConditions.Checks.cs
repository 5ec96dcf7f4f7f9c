/*
 * Pre-condition checks over a pattern's rows: aux needle bed transfers, colours that are never
 * knitted, second stitch length and reclaiming support, leftover symbol ids, and clamping while
 * clamping is switched off. Each check first narrows the row range with CorrectRowRangeIndexes and
 * collects the offending positions. Row-and-needle hits are merged by MakePinPositionsToSpans,
 * then turned into search queries and message positions for one EvidenceMessage, while
 * control-data hits are reported per row id. A check returns true only when it added at least one
 * message. The private VSL helpers split a needle action row into runs of break needles and then
 * into runs of floats inside such a run.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System.Collections.Generic;
using System.Linq;
using Phx.Extensions;

namespace Phx.Components.Technic
{
    /// <summary>
    /// The checks the interface and the registry name that no piece held: CheckAuxNeedleBeds,
    /// CheckIfAllColorsHaveNeedleActions, CheckSecondStichLength, CheckSymbolId, CheckClampInPattern;
    /// and the variable stitch length helpers of CheckVariableStitchLength.
    /// </summary>
    public partial class CheckPreConditions : ICheckPreConditions
    {
        public bool CheckAuxNeedleBeds(ITechnicStateData state, int fromRowIndex = -1, int toRowIndex = -1)
        {
            // This overload drops the collected messages and keeps only the true or false result.
            List<EvidenceMessage> errorList = new();
            return CheckAuxNeedleBeds(state, ref errorList, fromRowIndex, toRowIndex);
        }

        /// <summary>
        /// The transfers to and from an additional needle bed (deliver/receive additional cross, also
        /// auto) need a machine with more than two needle beds. On such a machine one bed side must not
        /// deliver to and receive from the additional bed in the same row.
        /// </summary>
        public bool CheckAuxNeedleBeds(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            static bool IsDeliverAdditional(NeedleActionId na) => na == NeedleActionId.DeliverAdditionalCross || na == NeedleActionId.DeliverAutoAdditionalCross;
            static bool IsReceiveAdditional(NeedleActionId na) => na == NeedleActionId.ReceiveAdditionalCross || na == NeedleActionId.ReceiveAutoAdditionalCross;

            // Without machine data nothing can be judged, so the check reports no conflict instead
            // of failing.
            IMachineData machine = state.FindMachineData();
            if (machine == null)
            {
                return false;
            }

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            // More than two needle beds means at least one bed beyond front and rear exists.
            bool hasAuxNeedleBeds = machine.Attrib.NeedleBed.Count > 2;
            List<(int RowIndex, int NeedleIndex)> auxActionsWithoutAuxNeedleBeds = new();
            List<(int RowIndex, int NeedleIndex)> deliverAndReceiveInSameRow = new();

            int needleCount = state.NrOfNeedles;
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                INeedleDataNeedleAction[] sides =
                {
                    row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront),
                    row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear)
                };
                // The deliver and receive flags are reset for each side, so a front deliver and a
                // rear receive in the same row is not a conflict; only one side doing both is.
                foreach (INeedleDataNeedleAction needleActions in sides)
                {
                    List<int> auxNeedles = new();
                    bool delivers = false;
                    bool receives = false;
                    for (int x = 0; x < needleCount; x++)
                    {
                        NeedleActionId na = needleActions[x];
                        delivers |= IsDeliverAdditional(na);
                        receives |= IsReceiveAdditional(na);
                        // Every aux needle of the side is kept, so when a side both delivers and
                        // receives, all of its aux needles are reported, not only the ones that
                        // clash.
                        if (IsDeliverAdditional(na) || IsReceiveAdditional(na))
                        {
                            auxNeedles.Add(x);
                        }
                    }

                    // The two cases exclude each other: without aux beds every aux action is an
                    // error, and the same-row rule is checked only on machines that have such
                    // beds.
                    if (!hasAuxNeedleBeds)
                    {
                        auxNeedles.ForEach(x => auxActionsWithoutAuxNeedleBeds.Add((row.RowIndex, x)));
                    }
                    else if (delivers && receives)
                    {
                        // For example, on a machine with three beds, a front side with
                        // DeliverAdditionalCross at needle 3 and ReceiveAdditionalCross at needle
                        // 7 adds both (row, 3) and (row, 7).
                        auxNeedles.ForEach(x => deliverAndReceiveInSameRow.Add((row.RowIndex, x)));
                    }
                }
            }

            if (auxActionsWithoutAuxNeedleBeds.Any())
            {
                var spans = MakePinPositionsToSpans(auxActionsWithoutAuxNeedleBeds);
                errorList.Add(new PRE_NoAuxNeedleBedsMessage(state, CreateQueriesForSpans(state, spans), MakePinPositionsForMessage(state, spans)));
            }

            if (deliverAndReceiveInSameRow.Any())
            {
                var spans = MakePinPositionsToSpans(deliverAndReceiveInSameRow);
                errorList.Add(new PRE_AuxNeedleBedsTransferDeliverInSameRowMessage(state, CreateQueriesForSpans(state, spans), MakePinPositionsForMessage(state, spans)));
            }

            // A row can feed both lists, so both messages may be added in one call.
            return auxActionsWithoutAuxNeedleBeds.Any() || deliverAndReceiveInSameRow.Any();
        }

        /// <summary>
        /// Reports the needles of every colour of a knit row that no needle of that row knits
        /// (front and rear together).
        /// </summary>
        public bool CheckIfAllColorsHaveNeedleActions(IStateDataBase state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            List<(int RowIndex, int NeedleIndex)> colorsWithoutNeedleAction = new();

            int needleCount = state.NrOfNeedles;
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                // Only knit rows are checked; any other row cannot leave a colour unknitted.
                if (!row.IsKnitRow)
                {
                    continue;
                }

                (INeedleDataNeedleAction NeedleActions, INeedleDataBase<Key16> Colors)[] sides =
                {
                    (row.GetOrDefault<INeedleDataNeedleActionFront>(NeedleDataKind.NeedleActionFront), row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)),
                    (row.GetOrDefault<INeedleDataNeedleActionRear>(NeedleDataKind.NeedleActionRear), row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear))
                };
                // The colour maps are built per row and span both sides, so a colour knitted on
                // the rear counts as knitted for its front needles as well.
                Dictionary<ushort, List<int>> needlesOfColor = new();
                HashSet<ushort> knittedColors = new();
                foreach (var side in sides)
                {
                    for (int x = 0; x < needleCount; x++)
                    {
                        ushort color = side.Colors[x].Key;
                        // Colour key 0 is skipped, so needles with that key are never reported.
                        if (color == 0)
                        {
                            continue;
                        }

                        if (!needlesOfColor.TryGetValue(color, out List<int> needles))
                        {
                            needlesOfColor.Add(color, needles = new List<int>());
                        }
                        needles.Add(x);
                        if (side.NeedleActions[x].IsKnitting())
                        {
                            knittedColors.Add(color);
                        }
                    }
                }

                // For example, if colour 2 sits on front needles 4 and 5 and on rear needle 4, and
                // none of them knits, then needle 4 was listed twice and Distinct reports (row, 4)
                // and (row, 5) once each.
                foreach (var color in needlesOfColor.Where(c => !knittedColors.Contains(c.Key)))
                {
                    color.Value.Distinct().ForEach(x => colorsWithoutNeedleAction.Add((row.RowIndex, x)));
                }
            }

            bool isConflict = colorsWithoutNeedleAction.Any();
            if (isConflict)
            {
                var spans = MakePinPositionsToSpans(colorsWithoutNeedleAction);
                errorList.Add(new PRE_ColorWithoutNeedleactionMessage(state, CreateQueriesForSpans(state, spans), MakePinPositionsForMessage(state, spans)));
            }

            return isConflict;
        }
            /// <summary>
        /// Second stitch length and reclaiming control data set on a row need a machine that offers
        /// that control data kind.
        /// </summary>
        public bool CheckSecondStichLength(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            IMachineData machine = state.FindMachineData();
            if (machine == null)
            {
                return false;
            }

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            // Hits are keyed by row id with no needle (X is null), because the offending data
            // belongs to the whole row.
            List<(uint? X, uint Y, ControlDataKind? Behaviour)> secondStitchLengthRows = new();
            List<(uint? X, uint Y, ControlDataKind? Behaviour)> reclaimingRows = new();
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                foreach (ControlDataKind kind in new[] { ControlDataKind.StitchLengthSecondFront, ControlDataKind.StitchLengthSecondRear })
                {
                    // A row setting a non-default value for a kind the machine lacks is recorded
                    // once per kind, so a row using both front and rear adds two entries.
                    if (!row.IsDefault(kind) && !machine.IsControlDataAvailable(kind))
                    {
                        secondStitchLengthRows.Add((null, row.RowId, kind));
                    }
                }

                foreach (ControlDataKind kind in new[] { ControlDataKind.ReclaimingFront, ControlDataKind.ReclaimingRear })
                {
                    if (!row.IsDefault(kind) && !machine.IsControlDataAvailable(kind))
                    {
                        reclaimingRows.Add((null, row.RowId, kind));
                    }
                }
            }

            if (secondStitchLengthRows.Any())
            {
                // The queries are made distinct per row id, so a row with two offending kinds
                // yields one search query while both entries remain in the message data.
                errorList.Add(new PRE_NoSecondStitchLengthMessage(state, secondStitchLengthRows.Select(r => searchSyntaxGenerator.SearchRowById(r.Y)).Distinct(), secondStitchLengthRows));
            }

            if (reclaimingRows.Any())
            {
                errorList.Add(new PRE_NoReclaimingMessage(state, reclaimingRows.Select(r => searchSyntaxGenerator.SearchRowById(r.Y)).Distinct(), reclaimingRows));
            }

            return secondStitchLengthRows.Any() || reclaimingRows.Any();
        }

        /// <summary>
        /// Reports the needles whose symbol id layer still holds a design symbol (the needle actions
        /// stand in their own needle data).
        /// </summary>
        public bool CheckSymbolId(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            List<(int RowIndex, int NeedleIndex)> symbols = new();

            int needleCount = state.NrOfNeedles;
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                INeedleDataSymbolId symbolIds = row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                // Rows whose symbol layer holds only Undefined are skipped before the
                // needle-by-needle scan.
                if (symbolIds.Occurrences.All(id => id == SymbolId.Undefined))
                {
                    continue;
                }

                for (int x = 0; x < needleCount; x++)
                {
                    if (symbolIds[x] != SymbolId.Undefined)
                    {
                        symbols.Add((row.RowIndex, x));
                    }
                }
            }

            bool isFound = symbols.Any();
            if (isFound)
            {
                var spans = MakePinPositionsToSpans(symbols);
                errorList.Add(new PRE_SymbolIdFoundMessage(state, CreateQueriesForSpans(state, spans), MakePinPositionsForMessage(state, spans)));
            }

            return isFound;
        }

        /// <summary>
        /// With clamping switched off in the configuration, no yarn carrier of a row may be sent into
        /// the clamp (a clamp instruction other than DontClamp, the open instructions and none).
        /// </summary>
        public bool CheckClampInPattern(ITechnicStateData state, ref List<EvidenceMessage> errorList, int fromRowIndex = -1, int toRowIndex = -1)
        {
            static bool IsClamping(ClampInstruction clamp) => clamp is ClampInstruction.Clamp or ClampInstruction.ClampOnPatternEnd or ClampInstruction.ClampOnStartEnd
                or ClampInstruction.ClampAfterDesignRows or ClampInstruction.ClampAfterTechnicRows or ClampInstruction.ClampOutsideCollectionClamp;

            // With clamping switched on in the configuration any clamp instruction is allowed, so
            // the check reports no conflict.
            if (state.FindConfigurationData().UseClamp)
            {
                return false;
            }

            CorrectRowRangeIndexes(state, ref fromRowIndex, ref toRowIndex);
            List<(int RowIndex, int NeedleIndex)> clampedCarriers = new();
            foreach (IRowData row in state.GetRowRange(fromRowIndex, toRowIndex))
            {
                foreach (IControlDataYc yc in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                {
                    if (IsClamping(yc.Clamp))
                    {
                        // The carrier's left needle colour position serves as the needle index of
                        // the hit, so the span points to where that carrier stands in the row.
                        clampedCarriers.Add((row.RowIndex, yc.ColorPosLeftNeedle));
                    }
                }
            }

            bool isConflict = clampedCarriers.Any();
            if (isConflict)
            {
                var spans = MakePinPositionsToSpans(clampedCarriers);
                errorList.Add(new PRE_YcClampConflictMachineMessage(state, CreateQueriesForSpans(state, spans), MakePinPositionsForMessage(state, spans)));
            }

            return isConflict;
        }

        // The variable stitch length (VSL) helpers of CheckVariableStitchLength (.14), declared nowhere.
        // A break needle is one that knits in the row (the knitting actions, floats included); subgroups
        // are the runs of break needles as (start, length); in a run, the floats are the needles whose
        // stitch length is free, filled from their neighbours.

        private static bool IsBreak(NeedleActionId na) => na.IsKnitting();

        /// <summary>Adds every run of break needles of the row as (start, length).</summary>
        private static void FindAllVslSubGroups(INeedleDataNeedleAction na, ref List<(int startIndex, int endIndex)> subGroups)
        {
            for (int i = 0; i < na.Length; i++)
            {
                if (!IsBreak(na[i]))
                {
                    continue;
                }

                int start = i;
                // The inner loop leaves i on the last break needle of the run, and the outer i++
                // then steps past the non-break needle that ended it, which needs no check.
                while (i + 1 < na.Length && IsBreak(na[i + 1]))
                {
                    i++;
                }

                subGroups.Add((start, i - start + 1));
            }
        }

        /// <summary>True when the run holds float needles, whose stitch length is filled from their neighbours.</summary>
        private static bool IsVslSubGroup(INeedleDataNeedleAction na, (int startIndex, int endIndex) subGroup)
        {
            List<(int startIndex, int endIndex)> floats = new();
            FindAllVslSubGroup(na, subGroup, ref floats);
            return floats.Any();
        }

        /// <summary>Adds the runs of floats (float, float with transfer, deliver float, cast-off float) in the run as (start, length).</summary>
        private static void FindAllVslSubGroup(INeedleDataNeedleAction na, (int startIndex, int endIndex) subGroup, ref List<(int startIndex, int endIndex)> vslSubGroups)
        {
            static bool IsFloat(NeedleActionId id) => id is NeedleActionId.Float or NeedleActionId.FloatWithTransferFront or NeedleActionId.FloatWithTransferRear
                or NeedleActionId.DeliverFloat or NeedleActionId.CastOffFloat or NeedleActionId.DeliverFloatWithTransferToThisSide;

            // The second tuple item is a length, so end is exclusive: for run (1, 3), end is 4 and
            // i goes over 1, 2 and 3.
            int end = subGroup.startIndex + subGroup.endIndex;
            for (int i = subGroup.startIndex; i < end; i++)
            {
                if (!IsFloat(na[i]))
                {
                    continue;
                }

                int start = i;
                // The i + 1 < end bound keeps a float run from reaching past the break run it
                // belongs to, even if floats follow in the row.
                while (i + 1 < end && IsFloat(na[i + 1]))
                {
                    i++;
                }

                vslSubGroups.Add((start, i - start + 1));
            }
        }
    }
}
