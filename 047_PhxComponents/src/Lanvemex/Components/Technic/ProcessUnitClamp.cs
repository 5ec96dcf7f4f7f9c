/*
 * Resolves the yarn-carrier preset control data of one pattern row for the clamp unit, writing
 * clamp and border settings into the row's carriers and queueing clamp requests. A first pass
 * covers rows in the float-and-lock range: each carrier that this row's preset leaves unclamped
 * takes the clamp-open or clamp instruction of the next row, after the last float-and-lock row,
 * that uses the same carrier. A second pass applies the row's own preset unless it is auto,
 * transparent or empty. Both passes share class state such as rowsFloatLock, lastFloatAndLockRow,
 * ycInUse and the comb-thread fields, and every change to the writable carrier set is followed by
 * row.Set.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Phx.Components.Technic;

public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp, IProcessUnitTechnicBase, IProcessUnitBase
{
    /// <summary>
    /// Gets the row's preset and its writable carrier set and runs the two passes over that set.
    /// doClamp must be false for the inner comb-thread carrier to be queued for clamping.
    /// </summary>
    private void ComputePreset(Phx.Components.Data.PatternData.State.IRowData row, bool doClamp)
    {
        // Preset for this row; its instructions decide both the inheritance test in the first pass
        // and the early return before the second.
        Phx.Components.Data.PatternData.State.IControlDataYcPreset controlDataYcPreset = row.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYcPreset>(Phx.Components.Data.PatternData.State.ControlDataKind.YcPreset);
        // Writable view of the row's carriers; the yc entries changed below belong to this object,
        // which is passed back to row.Set.
        Phx.Components.Data.PatternData.State.IControlDataYcsRw controlDataYcs = row.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYcs>(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs).GetWriteable();
        foreach (Phx.Components.Data.PatternData.State.IControlDataYcRw yc in (IEnumerable<Phx.Components.Data.PatternData.State.IControlDataYcRw>)controlDataYcs)
        {
            // Inheritance applies only when the row belongs to the float-and-lock set, the carrier
            // has not yet been added to ycInUse and the preset has neither a clamp nor a
            // clamp-open instruction.
            if (rowsFloatLock.Contains(row) && !ycInUse.Contains(yc.YcColorKey) && controlDataYcPreset.ClampInstruction == ClampInstruction.DontClamp && controlDataYcPreset.ClampOpenInstruction == ClampInstruction.DontClamp)
            {
                // The search starts at lastFloatAndLockRow, not at the current row, so every row
                // of the block looks at the same stretch after it. Example: with a block of rows
                // 10 to 12 and carrier A next used on row 15, row 15's preset is read.
                Phx.Components.Data.PatternData.State.IRowData nextRow = lastFloatAndLockRow;
                bool found = false;
                do
                {
                    // GetNextRow yields null past the last row, which the check below turns into a
                    // failed search.
                    nextRow = ((Phx.Components.Data.PatternData.State.IStateDataBase)State).GetNextRow(nextRow);
                    if (nextRow == null)
                    {
                        break;
                    }
                    // Carriers are matched by YcColorKey.Key, so a later row counts only if it
                    // uses the same carrier key.
                    found = ((IEnumerable<Phx.Components.Data.PatternData.State.IControlDataYc>)nextRow.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYcs>(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs)).Any((Phx.Components.Data.PatternData.State.IControlDataYc x) => x.YcColorKey.Key == yc.YcColorKey.Key);
                }
                while (!found);
                if (!found)
                {
                    // No later row uses the carrier; continue also skips the ycInUse.Add at the
                    // end of the loop, so this carrier is tested again for the next float-and-lock
                    // row.
                    continue;
                }
                Phx.Components.Data.PatternData.State.IControlDataYcPreset nextPreset = nextRow.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYcPreset>(Phx.Components.Data.PatternData.State.ControlDataKind.YcPreset);
                // The clamp-open instruction takes priority; the plain clamp instruction is used
                // only when no clamp-open value other than DontClamp is set.
                if (nextPreset.ClampOpenInstruction.HasValue && nextPreset.ClampOpenInstruction != ClampInstruction.DontClamp)
                {
                    yc.Clamp = nextPreset.ClampOpenInstruction.Value;
                    // A missing offset on the later row becomes an offset of 0 rows.
                    yc.ClampOffsetRow = nextPreset.ClampOpenOffsetRows ?? 0;
                    // Stores the updated carrier set on the current row, not on the later row
                    // whose preset was read.
                    row.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs, (Phx.Components.Data.PatternData.State.IControlDataBaseRw)controlDataYcs);
                }
                else if (nextPreset.ClampInstruction.HasValue && nextPreset.ClampInstruction != ClampInstruction.DontClamp)
                {
                    yc.Clamp = nextPreset.ClampInstruction.Value;
                    yc.ClampOffsetRow = nextPreset.ClampOpenOffsetRows ?? 0;
                    row.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs, (Phx.Components.Data.PatternData.State.IControlDataBaseRw)controlDataYcs);
                }
            }
            // Marks the carrier as handled, so the inheritance test on later rows fails for it
            // whether or not anything was copied here.
            ycInUse.Add(yc.YcColorKey);
        }
        // Stop when the preset is auto or transparent, or sets no clamp, no clamp-open and no
        // border position; the first pass has already run in every case.
        if (((Phx.Components.Data.PatternData.State.IControlDataBase)controlDataYcPreset).IsAuto || ((Phx.Components.Data.PatternData.State.IControlDataBase)controlDataYcPreset).IsTransparent || (controlDataYcPreset.ClampInstruction == ClampInstruction.DontClamp && controlDataYcPreset.ClampOpenInstruction == ClampInstruction.DontClamp && controlDataYcPreset.YcBorderPos == Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos.Undefined))
        {
            return;
        }
        // Second pass: applies the row's own preset values to every carrier on the row.
        foreach (Phx.Components.Data.PatternData.State.IControlDataYcRw yc in (IEnumerable<Phx.Components.Data.PatternData.State.IControlDataYcRw>)controlDataYcs)
        {
            // Queues a clamp for the carrier stored as the inner carrier for a comb thread at the
            // outer position, but only when doClamp is false and this row's id equals
            // rowIdOfAllowClampInnerYcOfCombThread.
            if ((false /* other version: controlDataYcPreset.ClampInstruction == ClampInstruction.ClampComb */ && (doClamp || (!doClamp && IsCombThreadColor(yc.UsedDesignColorKey)))) || (!doClamp && yc.YcColorKey.Key == innerYcIfCombThreatIsAtOuterPosition.Key && row.RowId == rowIdOfAllowClampInnerYcOfCombThread))
            {
                // The carrier type comes from tableYc by color key and decides whether the clamp
                // needs its own row.
                YcType yarnCarrierType = tableYc[yc.YcColorKey].YarnCarrierType;
                ClampRow clampRow = new ClampRow();
                // Inlay-type carriers require a separate row for the clamp.
                clampRow.separateRowRequired = IsInlayType(yarnCarrierType);
                clampRow.ycColor = yc.YcColorKey;
                // Source and destination are the same row: the end of the carrier's color field
                // found from this row in colorFieldsWithoutGap.
                clampRow.colorFieldRow = (clampRow.rowDest = GetEndOfColorField(colorFieldsWithoutGap, GetCPTColor(yc), yc.YcColorKey, row));
                clampRow.designColor = yc.UsedDesignColorKey;
                // Flags the request as one produced from preset control data before it goes into
                // the clamp list.
                clampRow.isFromControlColumn = true;
                AddToClampList(clampRow);
            }
            if (false /* other version: controlDataYcPreset.ClampInstruction == ClampInstruction.ClampDown */ && doClamp)
            {
                int vRowOffset = GetVRowOffset(row.RowIndex, controlDataYcPreset.ClampOffsetRows.Value + 1);
                bool knitsAlready = false;
                for (int i = row.RowIndex + 1; i <= vRowOffset; i++)
                {
                    if (((IEnumerable<Phx.Components.Data.PatternData.State.IControlDataYc>)State.GetRowByIndex(i).GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYcs>(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs)).Any((Phx.Components.Data.PatternData.State.IControlDataYc a) => a.YcColorKey.Key == yc.YcColorKey.Key))
                    {
                        List<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions = ycKnitsAlreadyPinPositions;
                        ValueTuple<uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?> pinPosition = default(ValueTuple<uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?>);
                        pinPosition.Item1 = null;
                        pinPosition.Item2 = row.RowId;
                        pinPosition.Item3 = Phx.Components.Data.PatternData.State.ControlDataKind.YcPreset;
                        pinPositions.Add(pinPosition);
                        ycKnitsAlreadyList.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                        knitsAlready = true;
                        break;
                    }
                }
                if (!knitsAlready)
                {
                    ClampRow clampRow = new ClampRow();
                    clampRow.ycColor = yc.YcColorKey;
                    clampRow.separateRowRequired = true;
                    clampRow.colorFieldRow = GetEndOfColorField(colorFieldsWithoutGap, GetCPTColor(yc), yc.YcColorKey, row);
                    clampRow.rowDest = State.GetRowByIndex(vRowOffset);
                    clampRow.designColor = yc.UsedDesignColorKey;
                    clampRow.isFromControlColumn = true;
                    AddToClampList(clampRow);
                }
            }
            if (false /* other version: controlDataYcPreset.ClampInstruction == ClampInstruction.ClampSoon */ && doClamp && lastStartRow != null && lastStartRow.RowIndex != State.LastRow.RowIndex)
            {
                bool knitsSoon = false;
                Phx.Components.Data.PatternData.State.IRowData nextKnitRow = lastStartRow;
                do
                {
                    nextKnitRow = ((Phx.Components.Data.PatternData.State.IStateDataBase)State).GetNextRow(nextKnitRow);
                }
                while (!nextKnitRow.IsKnitRow);
                if (((IEnumerable<Phx.Components.Data.PatternData.State.IControlDataYc>)nextKnitRow.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYcs>(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs)).Any((Phx.Components.Data.PatternData.State.IControlDataYc a) => a.YcColorKey.Key == yc.YcColorKey.Key))
                {
                    List<(uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?)> pinPositions = ycKnitsSoonPinPositions;
                    ValueTuple<uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?> pinPosition = default(ValueTuple<uint?, uint, Phx.Components.Data.PatternData.State.ControlDataKind?>);
                    pinPosition.Item1 = null;
                    pinPosition.Item2 = row.RowId;
                    pinPosition.Item3 = Phx.Components.Data.PatternData.State.ControlDataKind.YcPreset;
                    pinPositions.Add(pinPosition);
                    ycKnitsSoonList.Add(searchSyntaxGenerator.SearchRowById(row.RowId));
                    knitsSoon = true;
                }
                if (!knitsSoon)
                {
                    ClampRow clampRow = new ClampRow();
                    clampRow.ycColor = yc.YcColorKey;
                    clampRow.separateRowRequired = true;
                    clampRow.colorFieldRow = GetEndOfColorField(colorFieldsWithoutGap, GetCPTColor(yc), yc.YcColorKey, row);
                    clampRow.rowDest = lastStartRow;
                    clampRow.designColor = yc.UsedDesignColorKey;
                    clampRow.isFromControlColumn = true;
                    AddToClampList(clampRow);
                }
            }
            if (false /* other version: controlDataYcPreset.ClampInstruction == ClampInstruction.ClampBeforeCutoff */ && doClamp)
            {
                YcType yarnCarrierType = tableYc[yc.YcColorKey].YarnCarrierType;
                if (isDevoreOnFrontSystemOrFlexPly || IsInlayType(yarnCarrierType))
                {
                    if (lastRowBeforeCastOff != null)
                    {
                        ClampRow clampRow = new ClampRow();
                        clampRow.ycColor = yc.YcColorKey;
                        clampRow.separateRowRequired = true;
                        clampRow.colorFieldRow = GetEndOfColorField(colorFieldsWithoutGap, GetCPTColor(yc), yc.YcColorKey, row);
                        clampRow.rowDest = lastRowBeforeCastOff;
                        clampRow.designColor = yc.UsedDesignColorKey;
                        clampRow.isFromControlColumn = true;
                        AddToClampList(clampRow);
                    }
                }
            }
            // A ClampOpen preset copies the instruction into the carrier without any row offset.
            if (controlDataYcPreset.ClampOpenInstruction == ClampInstruction.ClampOpen && yc != null)
            {
                yc.Clamp = controlDataYcPreset.ClampOpenInstruction.Value;
                row.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs, (Phx.Components.Data.PatternData.State.IControlDataBaseRw)controlDataYcs);
            }
            if (false /* other version: controlDataYcPreset.ClampOpenInstruction == ClampInstruction.ClampYcHalf */ && yc != null)
            {
                yc.Clamp = controlDataYcPreset.ClampOpenInstruction.Value;
                row.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs, (Phx.Components.Data.PatternData.State.IControlDataBaseRw)controlDataYcs);
                if (firstFloatAndLockRow != null && row.RowIndex <= lastFloatAndLockRow.RowIndex && row.RowIndex >= firstFloatAndLockRow.RowIndex)
                {
                    Phx.Components.Data.PatternData.State.IRowData nextRow = rowsFloatLock.Last();
                    bool found = false;
                    do
                    {
                        nextRow = ((Phx.Components.Data.PatternData.State.IStateDataBase)State).GetNextRow(nextRow);
                        if (nextRow == null)
                        {
                            break;
                        }
                        found = ((IEnumerable<Phx.Components.Data.PatternData.State.IControlDataYc>)nextRow.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataYcs>(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs)).Any((Phx.Components.Data.PatternData.State.IControlDataYc x) => x.YcColorKey.Key == yc.YcColorKey.Key);
                    }
                    while (!found);
                    if (!found)
                    {
                        continue;
                    }
                    ForcedClampOpen forcedClampOpen = new ForcedClampOpen
                    {
                        row = nextRow,
                        ycColor = yc.YcColorKey,
                        forcedClampOpenValue = 20
                    };
                    forcedClampOpenList.Add(forcedClampOpen);
                }
            }
            // ClampOpenAfterRows also copies the row offset; ClampOpenOffsetRows must then be set,
            // since .Value on an empty nullable throws InvalidOperationException.
            if (controlDataYcPreset.ClampOpenInstruction == ClampInstruction.ClampOpenAfterRows && yc != null)
            {
                yc.Clamp = controlDataYcPreset.ClampOpenInstruction.Value;
                yc.ClampOffsetRow = controlDataYcPreset.ClampOpenOffsetRows.Value;
                row.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs, (Phx.Components.Data.PatternData.State.IControlDataBaseRw)controlDataYcs);
            }
            Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos? yCBorderPos = controlDataYcPreset.YcBorderPos;
            // The sensor position and the wait position with offset are exclusive values, so at
            // most one of these two blocks changes a carrier.
            if (yCBorderPos == Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos.SenPos)
            {
                // row.Set below runs even when the carrier is null, storing the set unchanged.
                if (yc != null)
                {
                    yc.BorderPos = yCBorderPos.Value;
                }
                row.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs, (Phx.Components.Data.PatternData.State.IControlDataBaseRw)controlDataYcs);
            }
            // The border position is read again from the preset for the second check.
            yCBorderPos = controlDataYcPreset.YcBorderPos;
            if (yCBorderPos == Phx.Components.Data.PatternData.State.IControlDataEnums.YCBorderPos.WPos)
            {
                if (yc != null)
                {
                    // The wait position also needs YcBorderPosOffsetNeedle to be set, for the same
                    // reason as the offset above: .Value throws when it is empty.
                    yc.BorderPos = controlDataYcPreset.YcBorderPos.Value;
                    yc.BorderPosOffsetNeedle = controlDataYcPreset.YcBorderPosOffsetNeedle.Value;
                }
                // Stores the carrier set with the wait position and needle offset on the row.
                row.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs, (Phx.Components.Data.PatternData.State.IControlDataBaseRw)controlDataYcs);
            }
        }
    }
}
