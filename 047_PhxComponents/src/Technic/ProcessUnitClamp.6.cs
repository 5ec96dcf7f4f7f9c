/*
 * Runs the clamp pass of a pattern over the state rows from fromRowIndex to toRowIndex. Start
 * caches tables and helper services into fields, returns at once if the machine cannot clamp, and
 * derives flags from the configuration and the machine's cam modifications. On a collection clamp
 * machine it only writes border positions into each row's Ycs control data, from the color
 * parameter table and then from row presets, and reports SenBorder conflicts. Otherwise helper
 * methods gather ClampRow candidates into clampRowList. Candidates whose Yc has not moved toward
 * its base position are dropped, and the rest are applied per row in two carriage directions.
 * Extra clamp rows may be inserted before cast-off, and then messages are emitted. Both paths end
 * by recomputing Yc ranges, overrun and, for multi-piece patterns, optimizeYd, in that order.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Technic;
using IControlDataEnums = Phx.Components.Data.PatternData.State.IControlDataEnums;

namespace Phx.Components.Technic
{
    public partial class ProcessUnitClamp : ProcessUnitTechnicBase, IProcessUnitClamp, IProcessUnitTechnicBase, IProcessUnitBase
    {
        /// <summary>
        /// Entry point of the clamp pass. Helper methods called below read the fields set in its
        /// first lines, so those assignments must stay ahead of every helper call.
        /// </summary>
        public void Start(int fromRowIndex, int toRowIndex)
        {
            System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
            // Cached in fields because helpers such as SetClampToItem, IsBasePosYcLeft and
            // GetYcColorsForDesignColor are called later and work from these fields rather than
            // from parameters.
            tableYc = Order.TableYc;
            tableCp = PatternProject.TableColorParameter;
            common = DependencyInjectionFactory.GetInstance<IYarnCarrierCommonFunctions>();
            // common must share this State before common.UpdateNotMovedYarnCarriers is called on
            // rows inserted near the end.
            common.StateData = State;
            mcAttrib = MachineData.Attrib;

            // Leaving here skips everything, including message output and the Yc range, overrun
            // and optimizeYd recomputation.
            if (!mcAttrib.Clamp.IsClampPossible)
                return;

            // Config
            var useClamp = Configuration.UseClamp;
            // useClamp starts from Configuration.UseClamp and is forced off by either of the two
            // settings below. It is later passed to ComputePreset and ProcessCPT.
            if (Configuration.IsClampingAtCastOff)
                useClamp = false;

            if (Configuration.IsClampingDisableAfterKnitIn)
                useClamp = false;

            // Either a devore front-system modification or a FlexPly system modification sets this
            // flag; the second line ORs into the first.
            isDevoreOnFrontSystemOrFlexPly = mcAttrib.CamModification.HasAnyDevoreOneSystemModificationFront;

            isDevoreOnFrontSystemOrFlexPly |= mcAttrib.CamModification.HasAnyFlexPlySystemModification;

            // isDontUseS0YForClampAtPatternEnd
            Boolean tempIsDontUseS0YForClampAtPatternEnd = false;

            // Looks for any used Yc of type InlayThreadQw and stops at the first match.
            foreach (ITableItemRefYc yc in tableYc)
            {
                if (yc.IsUsed && yc.YarnCarrierType == YcType.InlayThreadQw)
                {
                    tempIsDontUseS0YForClampAtPatternEnd = true;
                    break;
                }
            }
            // The result is combined with the devore/FlexPly flag. The extra rows before cast-off
            // further down are added only when this is true and IsClampingAtCastOff is also set.
            isDontUseS0YForClampAtPatternEnd = tempIsDontUseS0YForClampAtPatternEnd || isDevoreOnFrontSystemOrFlexPly;
            // end isDontUseS0YForClampAtPatternEnd


            sharedMethods = DependencyInjectionFactory.GetInstance<IProcessUnitSharedMethods>();
            // sharedMethods works on this State; it has to be assigned before
            // GetLastRowOfYcInColorField, GetMainColorOfColor and ComputeYcRangesOfRows are used.
            sharedMethods.State = State;
            overrunCalculator = DependencyInjectionFactory.GetInstance<IProcessUnitOverrunCalculator>();
            optimizeYd = DependencyInjectionFactory.GetInstance<IProcessUnitOptimizeYd>();

            FindFloatAndLockRows();
            // The Any guard keeps First and Last from throwing on an empty list. With no
            // float/lock rows, the first and last fields keep whatever values they already held.
            if (rowsFloatLock.Any())
            {
                lastFloatAndLockRow = rowsFloatLock.Last();
                firstFloatAndLockRow = rowsFloatLock.First();
            }
            FindPseudoYc();

            // CPT 10.2 {BorderPos}
            for (int i = State.NrOfRows - 1; i >= 0; i--)
            {
                // Walks backwards from the last row and stops at the first row that is neither a
                // cast-off loop sink row nor an empty/NA row. Example: with 10 rows where rows 8
                // and 9 are cast-off rows, it stops at row 7. If every row qualifies, row 0 is
                // left as the last value assigned.
                lastRowBeforeCastOff = State.GetRowByIndex(i);
                if (!lastRowBeforeCastOff.IsCastOffLoopSinkRow && !lastRowBeforeCastOff.IsEmptyOrNANotRow)
                    break;
            }

            // Picks between the two paths: the border-position-only path for collection clamp
            // machines, and the full clamp row processing below it.
            isCollectionClampMachine = MachineData.Attrib.Clamp.UsedConfig.CollectionClamp;
            GetCombThread1RailPosition();

            if (isCollectionClampMachine)
            {
                // other version: the automatic collection clamp (CollectingClamp with its lower,
                // middle and change-state clamp instructions) is another version's clamp scheme.
                // if (SinglePattern.Configuration.AutomaticClampAndCutMode != Phx.Components.Data.PatternData.Config.ClampAndCutMode.ManualClampWithControlData)
                //     CollectingClamp();

                foreach (ITableItemRefColorParameter cp in tableCp.Where(entry => (entry.Key.Key != 65535)))
                {// Key 65535 default
                    // Key 65535 is excluded by the Where filter. Each remaining color parameter
                    // carries one border instruction, which applies to every Yc color found for
                    // its design color.
                    YcBorderPosInstruction command = cp.Additional.GetYcBorderPosInstruction();
                    Key16 colorCptKey = cp.Key;

                    // For a technic color whose main technic entry came from a Sintral function,
                    // that entry's assigned Yc is added as well. Being a HashSet, the collection
                    // ignores a key that is already present.
                    HashSet<Key16> ycColorKeys = GetYcColorsForDesignColor(colorCptKey);
                    if (colorCptKey.GetTableColorType() == TableColorTypes.TechnicColor)
                    {
                        UInt16 designColorMain = colorCptKey.GetColorKeyMainNumber();
                        if (tableYc.TableTechnicColor[(Key16)designColorMain].IsFromSintralFunction)
                            ycColorKeys.Add(tableYc.TableTechnicColor[(Key16)designColorMain].AssignedYarnCarrierKey);
                    }

                    foreach (Key16 ycColorKey in ycColorKeys)
                    {
                        // A Yc counts as Sintral-sourced if its own Yc data says so, or, for a
                        // technic color, if the main technic color entry does.
                        bool isSintralFunction = tableYc[ycColorKey].YcData.IsFromSintralFunction;
                        if (ycColorKey.GetTableColorType() == TableColorTypes.TechnicColor)
                        {
                            UInt16 mainColor = ycColorKey.GetColorKeyMainNumber();
                            isSintralFunction |= tableYc.TableTechnicColor[(Key16)mainColor].IsFromSintralFunction;
                        }

                        // Only these three instructions are handled. ClampPos sets no field here,
                        // so without a conflict it just writes the Ycs back unchanged.
                        if (command == YcBorderPosInstruction.SenPos || command == YcBorderPosInstruction.WPos || command == YcBorderPosInstruction.ClampPos)
                        {
                            // int.MaxValue means no row was found for this Yc in the color field.
                            // A Sintral-sourced Yc then falls back to row 0, and any other Yc is
                            // skipped.
                            int rowNr = sharedMethods.GetLastRowOfYcInColorField(fromRowIndex, toRowIndex, ycColorKey, colorCptKey);
                            if (rowNr == int.MaxValue & isSintralFunction)
                                rowNr = 0;

                            if (rowNr != int.MaxValue)
                            {
                                IRowData lastRow = State.GetRowByIndex(rowNr);
                                IControlDataYcPreset preset = lastRow.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);
                                // Changes to the writeable copy reach the row only through the
                                // lastRow.Set call in the no-conflict branch. The cast on the next
                                // line assumes GetYC returns the writeable type.
                                IControlDataYcsRw controlDataYcs = lastRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                IControlDataYcRw controlDataYc = (IControlDataYcRw)controlDataYcs.GetYC(ycColorKey);
                                bool isConflict = false;
                                bool isOffsetConflict = false;

                                if (command == YcBorderPosInstruction.SenPos)
                                {
                                    // A SenPos conflict arises only when the row preset is neither
                                    // auto nor transparent and names a border position other than
                                    // Undefined or SenPos.
                                    controlDataYc.BorderPos = IControlDataEnums.YCBorderPos.SenPos;
                                    if (!preset.IsAuto && !preset.IsTransparent)
                                    {
                                        if (preset.YcBorderPos != IControlDataEnums.YCBorderPos.Undefined && preset.YcBorderPos != IControlDataEnums.YCBorderPos.SenPos)
                                        {
                                            isConflict = true;
                                        }
                                    }

                                }
                                else if (command == YcBorderPosInstruction.WPos)
                                {
                                    controlDataYc.BorderPos = IControlDataEnums.YCBorderPos.WPos;
                                    // The needle offset from the color parameter is cast to byte.
                                    // An explicit preset conflicts if it is not WPos, or if it is
                                    // WPos with a different offset; for example, preset WPos 3
                                    // against parameter offset 5 conflicts.
                                    controlDataYc.BorderPosOffsetNeedle = (byte)cp.Additional.GetYcBorderPosNeedleOffset();
                                    if (!preset.IsAuto && !preset.IsTransparent)
                                    {
                                        if (preset.YcBorderPos != IControlDataEnums.YCBorderPos.Undefined)
                                        {
                                            if (preset.YcBorderPos == IControlDataEnums.YCBorderPos.WPos)
                                            {
                                                if (preset.YcBorderPosOffsetNeedle.Value != controlDataYc.BorderPosOffsetNeedle)
                                                    isOffsetConflict = true;
                                            }
                                            else
                                                isOffsetConflict = true;
                                        }
                                    }

                                }
                                else if (SinglePattern.Configuration.AutomaticClampAndCutMode == Phx.Components.Data.PatternData.Config.ClampAndCutMode.ManualClampWithControlData)
                                {
                                    // other version: controlDataYc.Clamp = ClampInstruction.SenPos;
                                }

                                // On any conflict the row's Ycs are not written, so the row keeps
                                // its earlier data. The pin, placed at the YcPreset category, and
                                // the search string are added in step so both lists stay parallel.
                                if (isConflict | isOffsetConflict)
                                {
                                    (uint? pinRowId, uint rowId, ControlDataKind? pinCatPosDataKind) senBorderConPinPos = new(null, lastRow.RowId, ControlDataKind.YcPreset);
                                    senBorderConflictPinPositions.Add(senBorderConPinPos);
                                    senBorderConflictList.Add(searchSyntaxGenerator.SearchRowById(lastRow.RowId));
                                }
                                else
                                    lastRow.Set(ControlDataKind.Ycs, controlDataYcs);
                            }
                        }
                    }
                }

                // IYcPosBorderCommand
                for (int rowIndex = 0; rowIndex < State.NrOfRows; rowIndex++)
                {
                    // Second pass over every row. Explicit SenPos and WPos presets are copied onto
                    // every Yc of the row, and they override what the color parameter step wrote
                    // to those rows.
                    IRowData aRow = State.GetRowByIndex(rowIndex);
                    IControlDataYcPreset preset = aRow.GetOrDefault<IControlDataYcPreset>(ControlDataKind.YcPreset);
                    IControlDataYcsRw controlDataYcs = aRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();

                    foreach (IControlDataYcRw controlDataYc in controlDataYcs)
                    {
                        if (preset.YcBorderPos == IControlDataEnums.YCBorderPos.SenPos)
                        {
                            controlDataYc.BorderPos = preset.YcBorderPos.Value;
                            aRow.Set(ControlDataKind.Ycs, controlDataYcs);
                        }
                        if (preset.YcBorderPos == IControlDataEnums.YCBorderPos.WPos)
                        {
                            controlDataYc.BorderPos = preset.YcBorderPos.Value;
                            // A WPos preset without an offset gives offset 0.
                            controlDataYc.BorderPosOffsetNeedle = preset.YcBorderPosOffsetNeedle.GetValueOrDefault();
                            aRow.Set(ControlDataKind.Ycs, controlDataYcs);
                        }
                        // A ClampPos preset only rewrites the Ycs unchanged, and only in
                        // ManualClampWithControlData mode.
                        if (preset.YcBorderPos == IControlDataEnums.YCBorderPos.ClampPos && SinglePattern.Configuration.AutomaticClampAndCutMode == Phx.Components.Data.PatternData.Config.ClampAndCutMode.ManualClampWithControlData)
                        {
                            // other version: controlDataYc.Clamp = ClampInstruction.SenPos;
                            aRow.Set(ControlDataKind.Ycs, controlDataYcs);
                        }
                    }
                }
                // The collection-clamp path stops here, so none of the clamp row handling or
                // messages below run; the SenBorder conflicts gathered above are reported here.
                sharedMethods.ComputeYcRangesOfRows(0, State.NrOfRows - 1);

                // Init must run before Start; the overrun pass reads the Yc ranges computed just
                // above.
                overrunCalculator.Init(State);
                overrunCalculator.Start();

                // optimizeYd runs only when the pattern has more than one fabric piece.
                if (State.MultiFabricPieceCount > 1)
                {
                    optimizeYd.Init(State);
                    optimizeYd.Start();
                }

                if (senBorderConflictList.Any())
                {
                    var message = new CLP_SenBorderConflictMessage(State, senBorderConflictList, senBorderConflictPinPositions);
                    AddMessage(message);
                }

                // Returning here skips clamp rows, the other conflict messages and the insertion
                // of rows before cast-off.
                sw.Stop();
                return;
            }

            // A fresh list per call. rowsKnitInBeforeStart is cleared so entries from an earlier
            // call cannot remain.
            clampRowList = new(); //List<ClampRow>
            rowsKnitInBeforeStart.Clear();

            // These helpers fill fields used by ComputePreset and ProcessCPT. The color fields are
            // collected twice, once into the collection without gaps (true) and once into the one
            // with gaps (false).
            GetKnitInBeforeStartRows(fromRowIndex, toRowIndex);
            GetCombThreadRows();
            // CPT 10.2 {ClampPos} till {with max tolerance gap}
            GetColorFields(colorFieldsWithoutGap, true);
            GetColorFields(colorFieldsWithGap, false);

            // With clamping disabled after knit-in, only the comb thread is clamped, starting at
            // fromRowIndex.
            if (Configuration.IsClampingDisableAfterKnitIn)
                ClampCombThreadIfClampingDisableAfterKnitIn(fromRowIndex);

            // CPT 10.2 {ClampPos} till {with max tolerance gap}
            lastStartRow = GetLastRowOfStart();
            // The clamp kind of the default color parameter (key 65535), read from a clone. If it
            // is ClampEndPattern, rows outside the comb thread get ComputePreset with false even
            // when useClamp is true.
            ClampKind lastBorderType = tableCp[(Key16)(ushort)65535].PhxClone().Clamp.GetKind();

            // ClampOpen
            for (int rowIndex = fromRowIndex; rowIndex <= toRowIndex; rowIndex++)
            {
                IRowData row = State.GetRowByIndex(rowIndex);
                //ClampOpen
                for (int i = 0; i < forcedClampOpenList.Count; i++)
                {
                    // Every forced ClampOpen entry for this row sets ClampOpen and its row offset
                    // on the first Yc with a matching key. The entry is then removed, and i--
                    // keeps the next entry from being skipped. The Ycs are written back even if no
                    // key matched.
                    if (forcedClampOpenList[i].row == row)
                    {
                        IControlDataYcsRw controlDataYcs = row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                        foreach (var controldataYc in controlDataYcs)
                        {
                            if (forcedClampOpenList[i].ycColor.Key == controldataYc.YcColorKey.Key)
                            {
                                controldataYc.Clamp = ClampInstruction.ClampOpen;
                                controldataYc.ClampOffsetRow = forcedClampOpenList[i].forcedClampOpenValue;
                                break;
                            }
                        }
                        row.Set(ControlDataKind.Ycs, controlDataYcs);
                        forcedClampOpenList.RemoveAt(i);
                        i--;

                    }
                }

                // Comb thread rows up to the last comb thread row always get ComputePreset with
                // true, whatever useClamp says. When clamping is disabled after knit-in they get
                // no ComputePreset call at all.
                if (lastCombThreadRow != null && row.RowIndex <= lastCombThreadRow.RowIndex && combThreadRows.Any(x => x.Value.Any(y => y.RowId == row.RowId)))
                {
                    if (!Configuration.IsClampingDisableAfterKnitIn)
                    {
                        ComputePreset(row, true);
                    }
                }
                else
                {
                    ComputePreset(row, (useClamp && lastBorderType != ClampKind.ClampEndPattern) ? true : false);
                }
            }

            // ProcessCPT adds to clampRowList and the conflict lists used further down.
            ProcessCPT(useClamp);

            // Iterates over a copy so candidates can be removed from clampRowList inside the loop.
            var tempClampRowList = new List<ClampRow>(clampRowList);
            foreach (ClampRow cRow in tempClampRowList)
            {

                int aInt = cRow.rowDest.RowIndex;
                IRowData aRow = cRow.rowDest;

                // hasBeenMoved
                if (!HasMovedInBasePosDirection(aInt, cRow.ycColor, out IRowData lastMovementRow, out uint lastMovementRowId))
                {
                    // The search-string list and the pin list for a Yc color are created together,
                    // so the two dictionaries keep the same keys.
                    if (!ycWrongSideList.ContainsKey(cRow.ycColor))
                    {
                        ycWrongSideList.Add(cRow.ycColor, new List<String>());
                        ycWrongSidePinPositions.Add(cRow.ycColor, new List<(uint? pinRowId, uint rowId, ControlDataKind? pinCatPosDataKind)>());
                    }

                    (uint? pinRowId, uint rowId, ControlDataKind? pinCatPosDataKind) wrongSidePinPos = new(lastMovementRowId, lastMovementRow.RowId, null);

                    //Damit die Pins sichtbar sind trotz , dass die Meldung irgendwann unterdrückt wird, weil es schon zu viele sind
                    ycWrongSidePinPositions[cRow.ycColor].Add(wrongSidePinPos);

                    ycWrongSideList[cRow.ycColor].Add(searchSyntaxGenerator.SearchPointById(lastMovementRowId, lastMovementRow.RowId));

                    clampRowList.Remove(cRow);

                }
            }
            //hasBeenMoved Ende

            clampRowList = clampRowList.OrderBy(x => x.rowDest.RowIndex).ToList();

            for (int i = 0; i < clampRowList.Count; i++)    //long outer forSchleife
            {
                ClampRow cRow;
                cRow = clampRowList[i];
                // dupRows holds the current candidate and every later candidate that targets the
                // same row.
                var dupRows = new List<ClampRow>();
                dupRows.Add(cRow);

                for (int x = i + 1; x < clampRowList.Count; x++)
                {
                    if (clampRowList[x].rowDest.RowIndex == cRow.rowDest.RowIndex)
                    {
                        dupRows.Add(clampRowList[x]);
                    }
                }


                IControlDataCarriageDirection cd = dupRows[0].rowDest.GetOrDefault<IControlDataCarriageDirection>(ControlDataKind.CarriageDirection);
                // The starting direction comes from the carriage direction of the group's row.
                bool lastDir = sharedMethods.IsDirectionLeftToRight(cd.CarriageDirectionInstruction);

                // clampRow item
                for (int twice = 0; twice < 2; twice++)
                {
                    foreach (var item in dupRows)
                    {
                        // The two passes split the group by side. In the first pass, with the
                        // row's direction left-to-right, Ycs with a left base position are
                        // handled; the direction is then flipped and the others are handled. The
                        // two conditions are complementary, so each candidate is handled in
                        // exactly one pass.
                        if (lastDir && IsBasePosYcLeft(item.ycColor) || !lastDir && !IsBasePosYcLeft(item.ycColor))
                        {
                            if (item.separateRowRequired)
                            {
                                // Candidates needing their own row go to InsertClampRow; the third
                                // argument is false only when the row number is 1.
                                InsertClampRow(item.rowDest, item, (item.rowDest.RowNumber != 1) ? true : false, false);
                            }
                            else
                            {
                                IRowData dstRow = item.rowDest; //dstRow ist eine Referenz
                                IControlDataYcsRw ycs = dstRow.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs).GetWriteable();
                                // The Yc is looked up by its main color. If the row has no such
                                // Yc, the candidate is passed over without a message.
                                IControlDataYcRw dstYc = (IControlDataYcRw)ycs.GetYC(sharedMethods.GetMainColorOfColor(item.ycColor));  //dstYc ist eine Referenz
                                if (dstYc != null)
                                {
                                    // SetClampToItem returns true when a border position was
                                    // applied in place of a clamp. The row id is then kept for the
                                    // ToBorderPosInsteadClamping message.
                                    bool applyYcBorderPosInsteadOfClamp = SetClampToItem(dstYc, tableYc);
                                    dstRow.Set(ControlDataKind.Ycs, ycs);

                                    if (applyYcBorderPosInsteadOfClamp)
                                    {
                                        //prepare OffsetClampPos meldung
                                        toBorderPosInsteadClampRowIdList.Add(dstRow.RowId);
                                    }
                                }
                            }
                        }
                    }

                    lastDir = !lastDir;
                }
                // Skips the rest of the group. Example: three candidates for one row at list
                // positions 2 to 4 give i = 2 + 2, and the loop increment moves on to 5.
                i += dupRows.Count - 1;
            }

            // Adds clamp rows before cast-off for Ycs whose last appearance is not clamped, only
            // when both flags hold.
            if (isDontUseS0YForClampAtPatternEnd && Configuration.IsClampingAtCastOff)
            {
                HashSet<Key16> knitYcs = new();
                Dictionary<Key16, Key16> colorMap = new();

                // The cycle with RSIndex 17 is added to each inserted row. If none exists,
                // rs17cycle keeps its previous value.
                ITableItemRefCycle cy = State.SinglePattern.PatternProject.TableCycle.FirstOrDefault(a => (a.RSIndex == 17));
                if (cy != null)
                    rs17cycle = cy.Key;

                // Over all rows in order, a key is added on each appearance and removed when that
                // appearance has Clamp. Example: Clamp in row 3 and none in row 7 keeps it; the
                // reverse drops it. colorMap keeps the last design color seen.
                foreach (var row in State.Rows)
                {
                    // The writeable copy is only read here; nothing is written back to these rows.
                    foreach (var controldataYc in ((IControlDataYcs)row.GetOrDefault<IControlDataYcs>(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs)).GetWriteable())
                    {
                        Key16 ycKey = controldataYc.YcColorKey;
                        colorMap[ycKey] = controldataYc.UsedDesignColorKey;
                        knitYcs.Add(ycKey);
                        if (controldataYc.Clamp == ClampInstruction.Clamp)
                        {
                            knitYcs.Remove(ycKey);
                        }
                    }
                }

                // Pass 0 uses left-to-right for Ycs whose base position is not left; pass 1 uses
                // right-to-left for those whose base position is left.
                for (int i = 0; i <= 1; i++)
                {
                    foreach (Key16 key in knitYcs)
                    {
                        CarriageDirection direction = (i < 1) ? CarriageDirection.LeftToRight : CarriageDirection.RightToLeft;
                        if (i < 1)
                        {
                            if (IsBasePosYcLeft(key))
                                continue;
                        }
                        else if (!IsBasePosYcLeft(key))
                        {
                            continue;
                        }

                        IRowData oldLastRow = lastRowBeforeCastOff;
                        // For each such Yc a single row is inserted at the index of
                        // lastRowBeforeCastOff, with its source row and source needle data cloned
                        // from that row.
                        IRowData last = State.InsertRows(oldLastRow.RowIndex, 1, true, false, false).First();
                        last.Set(NeedleDataKind.SourceRow, oldLastRow.GetOrDefault<INeedleDataSourceRow>(NeedleDataKind.SourceRow).PhxClone());
                        last.Set(NeedleDataKind.SourceNeedle, oldLastRow.GetOrDefault<INeedleDataSourceNeedle>(NeedleDataKind.SourceNeedle).PhxClone());
                        // The new row takes its source, outside-form, yarn and separation data
                        // from the last knitting row, but not its cut and knit-out instruction.
                        // other version: last.Set(ControlDataKind.CutNeedlesAndKnitOut, null);
                        this.sharedMethods.CopyOutsideFormInformation(oldLastRow, last, false, -1);
                        // other version: last.Set(NeedleDataKind.YarnSetting, oldLastRow.GetOrDefault<INeedleDataBase>(NeedleDataKind.YarnSetting).PhxClone());
                        if (!oldLastRow.IsDefault(NeedleDataKind.FormPieceSeparation))
                        {
                            last.Set(NeedleDataKind.FormPieceSeparation, oldLastRow.GetOrDefault<INeedleDataFormPieceSeparation>(NeedleDataKind.FormPieceSeparation).PhxClone());
                        }
                        IControlDataCarriageDirectionRw cdRw = last.GetOrDefault<IControlDataCarriageDirection>(Phx.Components.Data.PatternData.State.ControlDataKind.CarriageDirection).GetWriteable();
                        cdRw.SetCarriageDirectionInstruction(direction);
                        last.Set(Phx.Components.Data.PatternData.State.ControlDataKind.CarriageDirection, cdRw);

                        IControlDataYcsRw ycs2 = last.GetOrDefault<IControlDataYcs>(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs).GetWriteable();
                        // The inserted row's only Yc entry is new: its key, the design color last
                        // mapped for it, and the same key as definition color. SetClampToItem then
                        // fills in its clamp or border position.
                        var controldataYc2 = ycs2.CreateYc();
                        controldataYc2.YcColorKey = key;
                        controldataYc2.UsedDesignColorKey = colorMap[key];
                        controldataYc2.UsedYcDefinitionColorKey = controldataYc2.YcColorKey;
                        if (SetClampToItem(controldataYc2, tableYc))
                        {
                            toBorderPosInsteadClampRowIdList.Add(last.RowId);
                        }

                        ycs2.Add(controldataYc2);
                        last.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Ycs, ycs2);

                        IControlDataCyclesRw IControlDataCycles = last.GetOrDefault<Phx.Components.Data.PatternData.State.IControlDataCycles>(Phx.Components.Data.PatternData.State.ControlDataKind.Cycles).GetWriteable();
                        IControlDataCycles.Add(rs17cycle);
                        last.Set(Phx.Components.Data.PatternData.State.ControlDataKind.Cycles, IControlDataCycles);


                        // Updates not-moved Yc data from the inserted row on; it relies on
                        // common.StateData assigned at the start.
                        common.UpdateNotMovedYarnCarriers(last.RowIndex, true);

                    }
                }
            }

            // Each non-empty list yields one message, built with its parallel pin list.
            if (clampConflictList.Any())
            {
                var message = new CLP_ClampConflictMessage(State, clampConflictList, clampConflictPinPositions);
                AddMessage(message);
            }
            if (clampOpenConflictList.Any())
            {
                var message = new CLP_ClampOpenConflictMessage(State, clampOpenConflictList, clampOpenConflictPinPositions);
                AddMessage(message);
            }
            if (senBorderConflictList.Any())
            {
                var message = new CLP_SenBorderConflictMessage(State, senBorderConflictList, senBorderConflictPinPositions);
                AddMessage(message);
            }
            if (ycKnitsAlreadyList.Any())
            {
                var message = new CLP_YcKnitsAlreadyMessage(State, ycKnitsAlreadyList, ycKnitsAlreadyPinPositions);
                AddMessage(message);
            }
            if (ycKnitsSoonList.Any())
            {
                var message = new CLP_YcKnitsSoonMessage(State, ycKnitsSoonList, ycKnitsSoonPinPositions);
                AddMessage(message);
            }
            // One ClampingSkipped message per Yc color, labelled with its track followed by its
            // base position.
            foreach (Key16 enKey in ycWrongSideList.Keys)
            {
                ITableItemRefYc tempYarnCarrier = tableYc[enKey];
                var message = new CLP_ClampingSkippedMessage(tempYarnCarrier.Track.ToString() + tempYarnCarrier.BasePosition.ToString(), State, ycWrongSideList[enKey], ycWrongSidePinPositions[enKey]);
                AddMessage(message);
            }
            if (toBorderPosInsteadClampRowIdList.Any())
            {
                // Each row where a border position replaced a clamp gets a pin at the Ycs category
                // and a row search string, added in step.
                var tempPinPos = new List<(uint? pinRowId, uint rowId, ControlDataKind? pinCatPosDataKind)>();
                var searchSyn = new List<String>();
                foreach (uint toBorderPosInsteadClampRowId in toBorderPosInsteadClampRowIdList)
                {
                    (uint? pinRowId, uint rowId, ControlDataKind? pinCatPosDataKind) pinPos = (null, toBorderPosInsteadClampRowId, ControlDataKind.Ycs);
                    tempPinPos.Add(pinPos);
                    searchSyn.Add(searchSyntaxGenerator.SearchRowById(toBorderPosInsteadClampRowId));
                }
                var message = new CLP_ToBorderPosInsteadClampingMessage(State, searchSyn, tempPinPos);
                AddMessage(message);
            }

            // Recomputed over all rows because rows may have been inserted above. Overrun and
            // optimizeYd then follow, as on the collection clamp path.
            sharedMethods.ComputeYcRangesOfRows(0, State.NrOfRows - 1);

            overrunCalculator.Init(State);
            overrunCalculator.Start();

            if (State.MultiFabricPieceCount > 1)
            {
                optimizeYd.Init(State);
                optimizeYd.Start();
            }

            sw.Stop();
        }
     }
}
