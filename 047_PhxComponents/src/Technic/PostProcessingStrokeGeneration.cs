/*
 * Runs a final pass over the generated stroke rows, then recomputes data that depends on them. The
 * first loop works row by row. It clears leftover fields from presser foot pairs that are both
 * auto, remaps per-needle YC definition colour keys for multi-system design colours, and on autarc
 * YC machines starts a backward scan before a row that clamps a YC. The second loop splits rows
 * into groups by rising stroke number and collects racking, RR needle selection and take-down
 * flags for each group. FixRackingApply writes each finished group back and gathers rows that are
 * reported in one error message. Finally, used-information is refreshed, unused switchable cycles
 * are removed, and the overrun and YC-not-moved calculations run.
 */
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using static Phx.Components.Data.PatternData.State.IControlDataEnums;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using Phx.Components.TechnicStrokeGeneration;

namespace Phx.Components.Technic;

internal static class PostProcessingStrokeGeneration
{
    internal static void ExecutePostProcessing(StrokeGenGlobAccessor globAccessor)
    {
        // The needle count bounds the per-needle loops that remap YC definition colour keys for
        // multicolours below.
        var numberOfNeedles = globAccessor.State.NrOfNeedles;
        var isAuktYC = globAccessor.McConfigData.MachineData.Attrib.SupportedYc.IsYcTypeAutarc;
        var isPperformingWithTakeDownInEmptyStrokes = globAccessor.TechnicConfigData.TakeDownInEmptyStrokes ==
                                                      Phx.Components.Data.PatternData.Config.TakeDownInEmptyStrokesKind.W0;

        //KModel UPD auto for clamp
        foreach (var row in globAccessor.State.Rows)
        {
            var kms = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).KnittingSystemInstruction;
            if (kms != null
                && false /* other version: kms.Value == KnittingSystem.UPD */)
            {
                var takeDown = row.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);

                if (takeDown.IsAuto || row.IsDefault(ControlDataKind.TakeDownMain))
                {
                    if (false /* other version: globAccessor.McConfigData.MachineData.Attrib.BaseData.NeedleSelection == NeedleSelection.NeedleBar_Needle_Sinker */)
                    {
                        if (isPperformingWithTakeDownInEmptyStrokes)
                        {
                            var tdWritable = takeDown.GetWriteable();
                            tdWritable.SetTakeDownMainInstruction(TakeDownMain.W0);
                            tdWritable.SetKeyOrValue(0);
                            row.Set(ControlDataKind.TakeDownMain, tdWritable);
                        }
                    }
                }
            }

            // Presser foot data is only examined on rows whose carriage direction has a value;
            // rows without one keep their presser foot entries as they are.
            var direction = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            if (direction.CarriageDirectionInstruction.HasValue)
            {
                if (false /* other version: direction.CarriageDirectionInstruction.Value == CarriageDirection.UnknownSpecial2 */ ||
                    false /* other version: direction.CarriageDirectionInstruction.Value == CarriageDirection.UnknownSpecial3 */)
                {
                    //set presser foot twice to auto
                    var pf1 = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW).GetWriteable();
                    pf1.IsAuto = true;
                    row.Set(ControlDataKind.PresserFootW, pf1);
                    var pf2 = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE).GetWriteable();
                    pf2.IsAuto = true;
                    row.Set(ControlDataKind.PresserFootE, pf2);
                }
                else
                {
                    var pf1 = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW);
                    var pf2 = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE);

                    // Set when both feet are auto but either still carries a type or a system
                    // side. For example, W is auto with a type set and E is auto with nothing set:
                    // both get type and side reset to default and written back, so the pair reads
                    // as plain auto.
                    var override2Partial = false;

                    //not 2x auto, but any pf is filled out only partially.
                    if (pf1.IsAuto && pf2.IsAuto)
                    {
                        if ((pf1.PresserFootType != null || pf2.PresserFootType != null ||
                             pf1.SystemSide != null || pf2.SystemSide != null))
                        {
                            override2Partial = true;
                        }
                    }

                    if (override2Partial)
                    {
                        //pf 1
                        if (pf1.IsAuto)
                        {
                            // Edits a writable copy of the stored entry and stores it again with
                            // Set, because changes to the copy reach the row only through Set.
                            var pf1writeable = row.GetOrDefault<IControlDataPresserFootW>(ControlDataKind.PresserFootW)
                                .GetWriteable();
                            pf1writeable.SetPresserFootType(default);
                            pf1writeable.SetSystemSide(default);
                            row.Set(ControlDataKind.PresserFootW, pf1writeable);
                        }

                        //pf 2
                        if (pf2.IsAuto)
                        {
                            var pf2writable = row.GetOrDefault<IControlDataPresserFootE>(ControlDataKind.PresserFootE)
                                .GetWriteable();
                            pf2writable.SetPresserFootType(default);
                            pf2writable.SetSystemSide(default);
                            row.Set(ControlDataKind.PresserFootE, pf2writable);
                        }
                    }
                }
            }

            // Key16.Empty marks that no YC in this row clamps. If several items clamp, the last
            // one in the list wins.
            var ycDefinitionColorKeyToAutarkClamp = Key16.Empty;
            foreach (var ycItem in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
            {
                if (ycItem.Clamp == ClampInstruction.Clamp)
                {
                    ycDefinitionColorKeyToAutarkClamp = ycItem.UsedYcDefinitionColorKey;
                }

                //UPD07, is the design color a multicolor?
                var designColorKey = ycItem.UsedDesignColorKey;
                // Only multi-system design colours are remapped. Every needle, front and rear
                // checked separately, whose design colour index equals this colour gets the item's
                // YC colour key as its YC definition colour key. Needles with other colours keep
                // their key.
                if (designColorKey.GetTableColorType() == TableColorTypes.MultiSystemColor)
                {
                    //multicolor found. 
                    var ycKey = ycItem.YcColorKey; 
                    var designColorIndicesF = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                    var designColorIndicesR = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);
                    var ycDefColorIndiciesF = row.GetOrDefault<INeedleDataYcDefinitionColorKeyFront>(NeedleDataKind.YcDefinitionColorKeyFront).GetWriteable();
                    var ycDefColorIndiciesR = row.GetOrDefault<INeedleDataYcDefinitionColorKeyRear>(NeedleDataKind.YcDefinitionColorKeyRear).GetWriteable();

                    for (var i = 0; i < numberOfNeedles; i++)
                    {
                        if (designColorIndicesF[i].Key == designColorKey.Key)
                        {
                            ycDefColorIndiciesF[i] = ycKey;
                        }

                        if (designColorIndicesR[i].Key == designColorKey.Key)
                        {
                            ycDefColorIndiciesR[i] = ycKey;
                        }
                    }

                    // Both bed arrays are stored back for each multicolour item, even when no
                    // needle matched.
                    row.Set(NeedleDataKind.YcDefinitionColorKeyFront, ycDefColorIndiciesF);
                    row.Set(NeedleDataKind.YcDefinitionColorKeyRear, ycDefColorIndiciesR);
                }
            }

            // The backward scan starts at the row before this one, so it needs a row index above
            // 1. A clamp on the first row, or on a machine without autarc YCs, triggers no scan.
            if (isAuktYC && ycDefinitionColorKeyToAutarkClamp.Key != Key16.Empty.Key)
            {
                if (row.RowIndex > 1)
                {
                    CheckAutarkYcMovingBeforeClampRow(row.RowIndex - 1, globAccessor.State, ycDefinitionColorKeyToAutarkClamp);
                }
            }
        }

        #region FixRacking

        // Flags describing the current stroke group. They are reset whenever a new group starts
        // and are passed to FixRackingApply when the group ends.
        var racking = false;
        var nadel = false;
        var nadelWithRacking = false;
        // First() and Last() throw on an empty sequence, so Rows must hold at least one row here.
        var firstRow = globAccessor.State.Rows.First();
        var rowFrom = firstRow.RowIndex;
        var rowTo = globAccessor.State.Rows.Last().RowIndex;
        int rackingFromRow = rowFrom;
        int rackingToRow = rowFrom;

        // Seeds the first group from the first row's racking type. The loop then looks at that row
        // again and reaches the same result for it.
        var rackingType = firstRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType);
        bool autoRow1;
        if (rackingType.IsAuto || rackingType.RackingType == null)
        {
            autoRow1 = true;
        }
        else
        {
            var rt = rackingType.RackingType.Value;
            nadel = false /* other version: rt == RackingTypeKind.Needle */;
            racking = false /* other version: rt == RackingTypeKind.Racking */;
            nadelWithRacking = false /* other version: rt == RackingTypeKind.NeedleRacking */;
            autoRow1 = rackingType.IsAuto;
        }

        // rrpossibleTD records a non-auto W0 take-down in the group, and rrpossibleTransfer
        // records any other non-auto take-down. tdRrrowBefore holds the latest such other
        // take-down and starts as the first row's. It is not reset between groups, so a later
        // group can use a take-down from an earlier one.
        var rrpossibleTransfer = false;
        var rrpossibleTD = false;
        var tdRrrowBefore = firstRow.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
        var strokeRow = firstRow.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber);
        var isRRHaveTransfer = false;
        // Problem row ids from all groups collect here. Groups never overlap, so each row id is
        // added at most once.
        var problemRowIds = new System.Collections.Generic.List<uint>();

        foreach (var row in globAccessor.State.Rows)
        {
            // A new stroke group starts when the stroke number rises above the group's first row.
            // Rows with no stroke number never start a group.
            var strokenr = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber).Number;

            // Both stroke numbers become nullable ints, and > on them is false when either is
            // null. Example: stroke numbers 1,1,2,2,3 on rows 1 to 5 give groups 1-2, 3-4 and 5.
            // Because each row is compared with the group's first row, the numbers 2,1,3 keep rows
            // 1-2 together and start a new group at row 3.
            int? nr = strokenr == null ? null : (int)(strokenr ?? 0);
            strokenr = strokeRow.Number;
            int? nrr = strokenr == null ? null : (int)(strokenr ?? 0);

            // The group that holds the last row is flushed after the loop.
            if (nr > nrr && nr != null && nrr != null)
            {
                // Flushes the finished group, which still ends at the previous row because
                // rackingToRow only moves forward at the end of each pass. The current row then
                // opens the new group.
                FixRackingApply(rackingFromRow, rackingToRow, globAccessor, problemRowIds, rrpossibleTD, rrpossibleTransfer, isRRHaveTransfer, nadel, racking, nadelWithRacking, autoRow1, tdRrrowBefore);

                strokeRow = row.GetOrDefault<IControlDataStrokeNumber>(ControlDataKind.StrokeNumber);
                rackingFromRow = row.RowIndex;

                // autoRow1 goes back to false, so whether a group counts as auto depends only on
                // its own rows.
                nadelWithRacking = nadel = racking = autoRow1 = false;
                isRRHaveTransfer = false;
                rrpossibleTD = false;
                rrpossibleTransfer = false;
            }

            // Any row whose racking type is auto or unset marks the whole group as auto, and
            // FixRackingApply then leaves the racking type of every row in that group untouched.
            rackingType = row.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType);
            if (rackingType.IsAuto || rackingType.RackingType == null)
            {
                autoRow1 = true;
            }
            else
            {
                var rt = rackingType.RackingType.Value;
                if (false /* other version: rt == RackingTypeKind.Racking */) racking = true;
                if (false /* other version: rt == RackingTypeKind.Needle */) nadel = true;
                if (false /* other version: rt == RackingTypeKind.NeedleRacking */) nadelWithRacking = true;
                autoRow1 |= rackingType.IsAuto;
            }

            // RR needle selection is read from the pattern cache. On a cache miss, a RowDataCache
            // is built from the row just for this check.
            var patternRow = globAccessor.PatternCache.Get(row.RowId);
            if (patternRow != null)
            {
                if (patternRow.HasRRNeedleSelectionForKnitting)
                {
                    isRRHaveTransfer = true;
                }
            }
            else
            {
                var patternRow2 = new RowDataCache(row,null, null, globAccessor, null, null, null, null);
                if(patternRow2.HasRRNeedleSelectionForKnitting)
                    isRRHaveTransfer = true;
            }

            // An auto take-down sets neither flag. Only explicit take-downs count toward the
            // group's take-down handling.
            var td = row.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain);
            if (!td.IsAuto)
            {
                if (td.TakeDownMainInstruction == TakeDownMain.W0)
                {
                    rrpossibleTD = true;
                }
                else
                {
                    rrpossibleTransfer = true;
                    tdRrrowBefore = td;
                }
            }

            // The group's end moves to the current row on every pass, so it is always the last row
            // seen.
            rackingToRow = row.RowIndex;
        }

        // The loop only flushes a group when a new one starts, so the group holding the last row
        // is applied here.
        FixRackingApply(rackingFromRow, rackingToRow, globAccessor, problemRowIds, rrpossibleTD, rrpossibleTransfer, isRRHaveTransfer, nadel, racking, nadelWithRacking, autoRow1, tdRrrowBefore);

        // All problem rows go into one message, which is added only when BuildErrorMessage returns
        // one.
        if (problemRowIds.Count > 0)
        {
            var processingAndErrorState = new ProcessingAndErrorState();
            processingAndErrorState.ErrorNumber =
                ProcessUnitStrokeGenerationMessageKind.STG_RRKnittingIsNotPossibleForCurrentMcConfiguration;
            foreach (var rowid in problemRowIds)
            {
                processingAndErrorState.RowIds.Add(rowid);
            }

            var message =
                globAccessor.PuStrokeGeneration.BuildErrorMessage(globAccessor.State, processingAndErrorState);
            if (message != null)
                globAccessor.PuStrokeGeneration.AddMessage(message);
        }

        #endregion

        // Used-information is refreshed first so that the IsTableKeyUsed checks below see the row
        // data as edited above.
        globAccessor.State.UpdateUsedInformation();

        // RemoveUnusedCycles
        var toBeRemoved = new System.Collections.Generic.List<Key16>();
        foreach (var key in globAccessor.TableCycle)
        {
            // Only cycles of the RowAlternativleySwitchableRow behaviour are candidates. Unused
            // cycles of any other behaviour stay in the table.
            if (key.CycleBehavior == CycleBehaviorType.RowAlternativleySwitchableRow && 
                globAccessor.Region.PatternProject.UsedInformation.IsTableKeyUsed(TableKind.Cycle, key.Key) == false)
            {
                toBeRemoved.Add(key.Key);
            }
        }

        foreach(var cycle in toBeRemoved)
            globAccessor.TableCycle.Remove(cycle);

        // These calculations run after every row edit and the cycle cleanup, so they see the final
        // row data. Initialize is called before Start.
        globAccessor.OverrunCalc.Initialize();
        globAccessor.OverrunCalc.Start();
        // Covers the range from index 0 to the last row's index.
        globAccessor.YcCommonFunc.CalculateYcNotMoved(0, globAccessor.State.Rows.Last().RowIndex);
    }

    /// <summary>
    /// Writes one stroke group's collected flags back to each row from rowFrom to rowTo inclusive,
    /// looking rows up by index. Racking type is only rewritten when no row of the group was auto.
    /// When the group holds both a W0 take-down and another explicit take-down, every row receives
    /// tdRrRowBefore's take-down. Rows whose racking value is still default get that value written
    /// back through Set.
    /// </summary>
    private static void FixRackingApply(int rowFrom,
        int rowTo,
        StrokeGenGlobAccessor globAccessor,
        System.Collections.Generic.List<uint> problemRowIds,
        bool rrpossibleTD,
        bool rrpossibleTransfer,
        bool isRRHaveTransfer,
        bool nadel,
        bool racking,
        bool nadelWithRacking,
        bool autoRow1,
        IControlDataTakeDownMain tdRrRowBefore)
    {
        //apply
        for (var i = rowFrom; i <= rowTo; i++)
        {
            var lastRow = globAccessor.State.GetRowByIndex(i);

            if (!autoRow1)
            {
                var rackingWriteable = lastRow.GetOrDefault<IControlDataRackingRearType>(ControlDataKind.RackingRearType)
                    .GetWriteable();

                if (nadel)
                {
                    // other version: rackingWriteable.SetRackingType(RackingTypeKind.Needle);
                }
                else if (racking)
                {
                    // other version: rackingWriteable.SetRackingType(RackingTypeKind.Racking);
                }
                else if (nadelWithRacking)
                {
                    // other version: rackingWriteable.SetRackingType(RackingTypeKind.NeedleRacking);
                }

                // If the machine cannot combine RR needle selection with transfer racking, and the
                // group uses RR selection, each row that has a racking type is recorded in
                // problemRowIds. The caller turns those ids into the error message.
                if (!globAccessor.McConfigData.IsRRNeedleSelectionWithTransferRackingPossibe)
                {
                    //If the machine does not support this combination of sled group actuation (transfer and racking)
                    //all of these actuations should be set to “none”.
                    if (isRRHaveTransfer)
                    {
                        if (rackingWriteable.RackingType != null)
                        {
                            if (true /* other version: rackingWriteable.RackingType.Value != RackingTypeKind.Racking */)
                            {
                                // other version: rackingWriteable.SetRackingType(RackingTypeKind.Racking);
                                problemRowIds.Add(lastRow.RowId);
                            }
                        }
                    }
                }

                // The racking entry is stored back for every row of a non-auto group, whether or
                // not it was recorded as a problem.
                lastRow.Set(ControlDataKind.RackingRearType, rackingWriteable);
            }

            // Both kinds of explicit take-down must occur in the group. With only one kind,
            // take-down data is left unchanged.
            if (rrpossibleTransfer == true && rrpossibleTD == true)
            {
                var tdWritable = lastRow.GetOrDefault<IControlDataTakeDownMain>(ControlDataKind.TakeDownMain)
                    .GetWriteable();
                if (tdRrRowBefore.IsAuto)
                {
                    tdWritable.IsAuto = true;
                }
                else
                {
                    tdWritable.SetTakeDownMainInstruction((TakeDownMain)tdRrRowBefore.TakeDownMainInstruction);
                    // The stored number is the instruction's Value, except for Index, where it is
                    // the Key's own key. Either way it is narrowed to ushort.
                    tdWritable.SetKeyOrValue((ushort)(tdRrRowBefore!.TakeDownMainInstruction != TakeDownMain.Index
                        ? tdRrRowBefore!.Value
                        : tdRrRowBefore.Key!.Value.Key));
                }

                lastRow.Set(ControlDataKind.TakeDownMain, tdWritable);
            }


            // Only rows without their own racking value are touched. Each gets its default value
            // written back through Set.
            if (lastRow.IsDefault(ControlDataKind.RackingRearValue))
            {
                var rackingSetWritable = lastRow
                    .GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue)
                    .GetWriteable();
                lastRow.Set(ControlDataKind.RackingRearValue, rackingSetWritable);
            }
        }
    }

    /// <summary>
    /// Walks backward from knitrow down to index 1 over the rows before a clamp row. The walk stops
    /// at the first row whose carriage direction is auto, transparent or unset, or that fails the
    /// inner direction test. Rows that pass and use the clamped YC definition key have their
    /// knitting system entry written back through Set.
    /// </summary>
    private static void CheckAutarkYcMovingBeforeClampRow(int knitrow, IStateDataBase stateData, Key16 ycToClamp)
    {
        for (var i = knitrow; i > 0; i--)
        {
            var row = stateData.GetRowByIndex(i);
            var direction = row.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
            if (!direction.IsAuto && !direction.IsTransparent &&
                direction.CarriageDirectionInstruction.HasValue)
            {
                if (false /* other version: direction.CarriageDirectionInstruction.Value == CarriageDirection.UnknownSpecial2 */ ||
                    false /* other version: direction.CarriageDirectionInstruction.Value == CarriageDirection.UnknownSpecial3 */)
                {
                    bool containsYcTclamp = false;
                    foreach (var ycItem in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
                    {
                        // Matching is done on the YC definition colour key; one matching item in
                        // the row is enough.
                        if (ycToClamp.Key == ycItem.UsedYcDefinitionColorKey.Key)
                        {
                            containsYcTclamp = true;
                        }
                    }

                    if (containsYcTclamp)
                    {
                        var knittingsystem = row.GetOrDefault<IControlDataKnittingSystem>(ControlDataKind.KnittingSystem).GetWriteable();
                        // other version: knittingsystem.SetKnittingSystemInstruction(KnittingSystem.UPC);
                        row.Set(ControlDataKind.KnittingSystem, knittingsystem);
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                return;
            }
        }
    }
}
