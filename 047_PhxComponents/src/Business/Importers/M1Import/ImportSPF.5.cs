/*
 * Merges an imported beginning element and an optional transition element into one new module and
 * points the current pattern at it. The rows of the transition module are appended below a copy of
 * the beginning module, widened first when the needle counts differ. For Kw fabric the method adds
 * edge needles and three technic rows, and fills their symbols from the column cycles of the
 * element's import metadata. It then rewrites every KeKey in currentStateData that names either
 * source element so that it names the new key, and shifts the row offsets of transition entries by
 * the appended height. Last, it runs clamp and symbol determination, adds the module to the
 * collection and makes it the pattern's start element. The method reads and writes shared importer
 * state: fabricType, listImportedKnittingElementMetaData, currentElementImportMetaData,
 * currentStateData and patternCollection.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Technic;

#endregion

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        /// <summary>
        /// Called per imported container; c supplies the source keys, plus the target key, name and
        /// container guid that the combined module receives.
        /// </summary>
        private void ProcessKeBeginning(ImportedContainerMetaData c)
        {
            // Child key slot 4 holds the beginning element and slot 7 the transition element; a
            // Key of 0 in either slot means that element is absent.
            var keyBeginning = c.childKeys[4];
            var keyTransition = c.childKeys[7];
            var isKw = fabricType == FabricType.Kw;
            // With neither element present nothing is built, and the pattern and the module
            // collection stay untouched.
            if (keyTransition.Key == 0 && keyBeginning.Key == 0)
            {
                return;
            }

            // Fills the shared field currentElementImportMetaData. The Kw branch reads its column
            // cycles and attributes without a null check, so a Kw import needs an entry for the
            // beginning key, or for the transition key when there is no beginning element.
            listImportedKnittingElementMetaData.TryGetValue(
                keyBeginning.Key != 0 ? keyBeginning.UnFlaggedKey : keyTransition.UnFlaggedKey,
                out currentElementImportMetaData);
            // Number of visual rows that sit in the combined module before the transition rows.
            // Pattern entries that point into the transition element are shifted by it further
            // down, and Kw adds 3 for its technic rows.
            int transitionOffset = 0;
            var technicOperations =
                DependencyInjectionFactory.GetInstance<IKEInsert>();
            var allModules = currentStateData.FindModulesDataPresenter();

            // The module under construction; everything below edits it, and it is added to
            // allModules only near the end.
            IModuleData combinedModule = null;
            IModuleData transitionModule = null;

            if (keyBeginning.Key != 0)
            {
                combinedModule = allModules.GetModuleRegionHost(keyBeginning.UnFlaggedKey).Module.PhxClone();
                if (keyTransition.Key != 0)
                {
                    transitionModule = allModules.GetModuleRegionHost(keyTransition.UnFlaggedKey).Module;
                    // Both parts need the same width for the transition rows to line up, so the
                    // beginning is repeated up to the least common multiple of the two needle
                    // counts.
                    if (combinedModule.StateData.NrOfNeedles != transitionModule.StateData.NrOfNeedles)
                    {
                        int repNeedles = 0;
                        int reps = combinedModule.StateData.NrOfNeedles;
                        // Steps through multiples of the beginning width until one divides evenly
                        // by the transition width. Example: beginning 4 and transition 6 try 4, 8,
                        // 12; 12 is divisible by 6, so repNeedles is 12 and repeatCount is 3.
                        while (repNeedles == 0)
                        {
                            if (reps % transitionModule.StateData.NrOfNeedles == 0)
                            {
                                repNeedles = reps;
                            }
                            reps += combinedModule.StateData.NrOfNeedles;
                        }
                        var repeatCount = repNeedles / combinedModule.StateData.NrOfNeedles;
                        // With a repeat count of 1 (for example beginning 6, transition 3) the
                        // beginning already fits, and the narrower transition is tiled by the
                        // needle copy loop below instead.
                        if (repeatCount >= 2)
                        {
                            combinedModule.StateData.DuplicateNeedles(0, combinedModule.StateData.NrOfNeedles,
                                combinedModule.StateData.NrOfNeedles, repeatCount - 1, useUndoFunctions: false);
                        }
                    }

                    // Makes room for all transition rows at the end of the combined module; the
                    // loop below addresses them as the last NrOfRows(transition) rows.
                    combinedModule.StateData.InsertRows(combinedModule.StateData.NrOfRows - 1,
                        transitionModule.StateData.NrOfRows, true, false, false);
                    // Read after the insertion, this is the visual row number of the module's last
                    // row; it is added to each copied transition row's own visual number.
                    transitionOffset = combinedModule.StateData.NrOfRows > 0
                        ? combinedModule.StateData.GetRowByIndex(combinedModule.StateData.NrOfRows - 1)
                            .VisualRowNumber
                        : 0;

                    for (int r = 0; r < transitionModule.StateData.NrOfRows; r++)
                    {
                        var sourceRow = transitionModule.StateData.GetRowByIndex(r);
                        var targetRow =
                            combinedModule.StateData.GetRowByIndex(combinedModule.StateData.NrOfRows -
                                                                   transitionModule.StateData.NrOfRows + r);
                        // Keeps the transition rows' relative visual numbering but moves it below
                        // the beginning rows by transitionOffset.
                        targetRow.VisualRowNumber = sourceRow.VisualRowNumber + transitionOffset;

                        var controlKinds =
                            (ControlDataKind[])Enum.GetValues(
                                typeof(ControlDataKind));

                        for (int l = 0; l < controlKinds.Length; l++)
                        {
                            var singleKind = controlKinds[l];
                            // Only control data that the source row actually sets is copied; the
                            // target row keeps its defaults for the other kinds.
                            if (sourceRow.IsDefault(singleKind))
                            {
                                continue;
                            }

                            targetRow.Set(singleKind,
                                sourceRow.GetOrDefault(singleKind).PhxClone().GetWriteable());
                        }

                        targetRow.IsDesignRow = sourceRow.IsDesignRow;

                        var needleKinds =
                            (NeedleDataKind[])Enum.GetValues(typeof(NeedleDataKind));
                        for (int l = 0; l < needleKinds.Length; l++)
                        {
                            var singleKind = needleKinds[l];
                            if (sourceRow.IsDefault(singleKind))
                            {
                                continue;
                            }

                            // The source needle array is tiled across the target width. Example:
                            // target 12 and source 8 copy needles 0..7, then a cut piece of 4 at
                            // positions 8..11; a source of 6 is copied twice in full.
                            var t = targetRow.GetOrDefault(singleKind).GetWriteable();
                            var s = sourceRow.GetOrDefault(singleKind);
                            int dl = t.Length;
                            for (int dp = 0; dp < dl; dp += s.Length)
                            {
                                int length = s.Length;
                                if (dp + length > dl)
                                {
                                    length = dl - dp;
                                }
                                t.CopyFrom(dp,s,0, length);
                            }
                    
                            targetRow.Set(singleKind, t);
                        }
                    }
                }
            }
            else
            {
                combinedModule = allModules.GetModuleRegionHost(keyTransition.UnFlaggedKey).Module.PhxClone();
            }

            combinedModule.ChangeIdentity(true, c.destContainerGuid);
            combinedModule.Key = c.keyUnflaggedInPattern;
            combinedModule.MetaData.Name = c.name;
            // Tracks the most recent design row while scanning downward, so that each knit row
            // feeds the design row above it.
            IRowData designRow = null;
            for (int r = 0; r < combinedModule.StateData.NrOfRows; r++)
            {
                var row = combinedModule.StateData.GetRowByIndex(r);
                if (row.IsDesignRow)
                {
                    designRow = row;
                }

                if (row.IsKnitRow && designRow != null)
                {
                    var controlKinds =
                        (ControlDataKind[])Enum.GetValues(
                            typeof(ControlDataKind));

                    for (int l = 0; l < controlKinds.Length; l++)
                    {
                        var singleKind = controlKinds[l];
                        // Fills only kinds the design row leaves at default, so the first knit row
                        // below it that sets a kind decides that kind and later knit rows do not
                        // overwrite it.
                        if (designRow.IsDefault(singleKind) && !row.IsDefault(singleKind))
                        {
                            designRow.Set(singleKind, row.GetOrDefault(singleKind).PhxClone().GetWriteable());
                        }
                    }
                }
            }
            // Kw only: widens the module and adds three technic rows on top, so row indices 0..2
            // are the technic rows and the original rows start at index 3.
            if (isKw)
            {
                var tableCycle = patternCollection.PatternProject.TableCycle;
                combinedModule.StateData.InsertNeedles(combinedModule.StateData.NrOfNeedles - 1, 2,
                    useUndoFunctions: false, updateRowLength: false);
                // The needle inserted at index 0 shifts every column one place to the right; this
                // is why the column ranges from the import metadata are used with +1 below.
                combinedModule.StateData.InsertNeedles(0, 1, false, false, false);
                InsertTechnicRow(combinedModule, int.MinValue, combinedModule.StateData.NrOfNeedles,
                    new[] { (SymbolId)2530 },
                    SymbolId.NotDefined, new SymbolId[] { }, 1);
                InsertTechnicRow(combinedModule, 0, combinedModule.StateData.NrOfNeedles, new[] { (SymbolId)2520 },
                    SymbolId.NotDefined, new SymbolId[] { (SymbolId)2521, (SymbolId)0 }, 2);

                InsertTechnicRow(combinedModule, 1, combinedModule.StateData.NrOfNeedles, new[] { (SymbolId)2522 },
                    SymbolId.NotDefined, new SymbolId[] { }, 3);


                // Colors the third technic row from needle 1 to NrOfNeedles-3, leaving the added
                // edge needles out.
                SetRowColor(combinedModule.StateData.GetRowByIndex(2), searchRowColorKey, 1,
                    combinedModule.StateData.NrOfNeedles - 3);

                // Starts at 3 so that only the original rows, not the inserted technic rows, get
                // the symbol and needle action on needles 0..1.
                for (int r = 3; r < combinedModule.StateData.NrOfRows; r++)
                {
                    var row = combinedModule.StateData.GetRowByIndex(r);
                    SetSymbolId(row, (SymbolId)2536, 0, 1);
                    SetNeedleAction(row, NeedleActionId.Stitch, NeedleActionId.Stitch, 0, 1);
                }

                transitionOffset += 3;

                // All three technic rows are marked as design rows; rows 1 and 2 then receive the
                // symbol arrays that are built below.
                combinedModule.StateData.GetRowByIndex(0).IsDesignRow = true;
                var neededleactionRow = combinedModule.StateData.GetRowByIndex(1);
                neededleactionRow.IsDesignRow = true;
                var symbolsRow = combinedModule.StateData.GetRowByIndex(2);
                symbolsRow.IsDesignRow = true;

                var symbolIds =
                    symbolsRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                        .GetWriteable();
                var neededleactionRowSymbolIds =
                    neededleactionRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)
                        .GetWriteable();


                // k1 alternates across consecutive non-gap columns, so every second one is marked;
                // a gap column resets it. usedCombSymbolId starts at 1563, which stands for "no
                // edge column seen yet".
                bool k1 = false;
                SymbolId usedCombSymbolId = (SymbolId)1563;

                foreach (var cDataPair in currentElementImportMetaData.columnCycles)
                {
                    var cData = cDataPair.Value.Item1;
                    var cAdditional = cDataPair.Value.Item2;
                    // The first edge column (Randbereich or Randbereich alternative) after a reset
                    // picks the symbol that later repetition columns write into row 1; the choice
                    // holds until the next gap column.
                    if (usedCombSymbolId == SymbolId.NotDefined || usedCombSymbolId == (SymbolId)1563)
                    {
                        if (cAdditional.m1RaportSubType == M1_Enums.M3_MDV_RapportSubtype.col_KWRandbereich)
                            usedCombSymbolId = (SymbolId)2501;
                        if (cAdditional.m1RaportSubType ==
                            M1_Enums.M3_MDV_RapportSubtype.col_KWRandbereichAlternativ)
                            usedCombSymbolId = (SymbolId)2523;
                    }

                    // Gap columns get their own symbol on row 2, and they reset both the edge
                    // choice and the alternation, so the next group of columns starts again
                    // unmarked.
                    if (cAdditional.m1RaportSubType == M1_Enums.M3_MDV_RapportSubtype.col_KWZwischenraum ||
                        cAdditional.m1RaportSubType ==
                        M1_Enums.M3_MDV_RapportSubtype.col_tZwischenraumArmLiRe)
                    {
                        ImportExtensionFuctions.FillFromTo(symbolIds, cAdditional.m1YFrom + 1, cAdditional.m1YTo + 1,
                            (SymbolId)2533);
                        usedCombSymbolId = (SymbolId)1563;
                        k1 = false;
                    }
                    else
                    {
                        if (k1)
                        {
                            ImportExtensionFuctions.FillFromTo(symbolIds, cAdditional.m1YFrom + 1,
                                cAdditional.m1YTo + 1,
                                (SymbolId)2532);
                        }

                        k1 = !k1;
                    }

                    if (cAdditional.m1RaportSubType == M1_Enums.M3_MDV_RapportSubtype.col_KWZwischenraum ||
                        cAdditional.m1RaportSubType == M1_Enums.M3_MDV_RapportSubtype.col_tZwischenraumArmLiRe)
                    {
                        // Row 1 is filled per column kind: gaps get a fixed symbol, repetition
                        // columns get the edge symbol chosen earlier, and edge columns are marked
                        // only at their ends.
                        ImportExtensionFuctions.FillFromTo(neededleactionRowSymbolIds, cAdditional.m1YFrom + 1,
                            cAdditional.m1YTo + 1,
                            (SymbolId)2501);
                    }
                    else if (cAdditional.m1RaportSubType ==
                             M1_Enums.M3_MDV_RapportSubtype.col_KWWiederholung)
                    {
                        ImportExtensionFuctions.FillFromTo(neededleactionRowSymbolIds, cAdditional.m1YFrom + 1,
                                cAdditional.m1YTo + 1,
                            usedCombSymbolId);
                    }
                    else if (cAdditional.m1RaportSubType ==
                             M1_Enums.M3_MDV_RapportSubtype.col_KWRandbereichAlternativ
                             || cAdditional.m1RaportSubType ==
                             M1_Enums.M3_MDV_RapportSubtype.col_KWRandbereich)
                    {
                        // Marks the last MaxValue and the first MinValue needles of an edge
                        // column. Example: m1YFrom 10, m1YTo 19, MaxValue 3 and MinValue 2 give
                        // 18..20 and 11..12 within the shifted range 11..20.
                        if (cData.MaxValue > 0)
                        {
                            ImportExtensionFuctions.FillFromTo(neededleactionRowSymbolIds,
                                cAdditional.m1YTo - cData.MaxValue + 2, cAdditional.m1YTo + 1,
                                    (SymbolId)2514);
                        }

                        if (cData.MinValue > 0)
                        {
                            ImportExtensionFuctions.FillFromTo(neededleactionRowSymbolIds, cAdditional.m1YFrom + 1,
                                cAdditional.m1YFrom + cData.MinValue,
                                    (SymbolId)2514);
                        }
                    }
                }

                // The edited arrays are written back, because the writeable copies from
                // GetWriteable are not attached to the rows until Set is called.
                symbolsRow.SetEx(NeedleDataKind.SymbolId, symbolIds);
                neededleactionRow.SetEx(NeedleDataKind.SymbolId, neededleactionRowSymbolIds);

                for (int r = 0; r < combinedModule.StateData.NrOfRows; r++)
                {
                    var row = combinedModule.StateData.GetRowByIndex(r);
                    IControlDataCyclesRw writeableCycles = null;
                    var cycles = row.GetOrDefault<IControlDataCycles>(ControlDataKind.Cycles);
                    // Keys are snapshotted with ToArray before entries are removed. A writeable
                    // cycles object is created only on the first removal, so rows without such
                    // cycles are never rewritten.
                    foreach (var cycleKey in cycles.Keys.ToArray())
                    {
                        var tcData =
                            tableCycle.FirstOrDefault(a => a.Key.Key == cycleKey.Key);
                        // Cycles whose table entry has NeedleApplied behavior are dropped from
                        // every row; keys without a table entry are kept.
                        if (tcData != null && tcData.CycleBehavior == CycleBehavior.NeedleApplied)
                        {
                            if (writeableCycles == null)
                            {
                                writeableCycles = cycles.GetWriteable();
                            }

                            writeableCycles.Remove(cycleKey);
                        }
                    }

                    if (writeableCycles != null)
                    {
                        // When every cycle was removed, the kind is set to null instead of storing
                        // an empty collection.
                        if (writeableCycles.Count() == 0)
                        {
                            row.Set(ControlDataKind.Cycles, null);
                        }
                        else
                        {
                            row.Set(ControlDataKind.Cycles, writeableCycles);
                        }
                    }
                }

                // attribGenericValue1 and 2 are row numbers counted from the first original row,
                // so 3 is added to step past the technic rows; values of null or 0 place no mark.
                var rr = currentElementImportMetaData.attributes.attribGenericValue1;
                if (rr != null && rr > 0 && rr < combinedModule.StateData.NrOfRows + 3)
                {
                    var row = combinedModule.StateData.GetRowByIndex(rr.Value + 3);
                    if (row != null)
                    {
                        var markstaff = row.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks)
                            .GetWriteable();
                        markstaff.Add(new Key16() { Key = 30302 });
                        row.Set(ControlDataKind.RowRangeMarks, markstaff);
                    }
                }

                var rs2 = currentElementImportMetaData.attributes.attribGenericValue2;
                if (rs2 != null && rs2 > 0 && rs2 < combinedModule.StateData.NrOfRows + 3)
                {
                    var row2 = combinedModule.StateData.GetRowByIndex(rs2.Value + 3);
                    if (row2 != null)
                    {
                        var markstaff = row2.GetOrDefault<IControlDataRowRangeMarks>(ControlDataKind.RowRangeMarks)
                            .GetWriteable();
                        markstaff.Add(new Key16() { Key = 30303 });
                        row2.Set(ControlDataKind.RowRangeMarks, markstaff);
                    }
                }
            }

            // The 1x1 flag comes only from the beginning element's metadata; with no beginning
            // entry it stays false.
            bool is1x1 = false;
            if (listImportedKnittingElementMetaData.TryGetValue(keyBeginning.UnFlaggedKey,
                    out var currentImportDat))
            {
                is1x1 = currentImportDat.is1x1Module;
            }

            foreach (var row in currentStateData.Rows)
            {
                KeKey16 key16;
                var keys = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);
                // A matched key of 0 means this row has no needle that names either source
                // element. The != 0 guards keep an absent element's 0 key from matching empty
                // entries.
                key16 = keys.FirstOrDefault(a =>
                    (a.UnFlaggedKey.Key == keyBeginning.UnFlaggedKey.Key && keyBeginning.UnFlaggedKey.Key != 0) ||
                    (a.UnFlaggedKey.Key == keyTransition.UnFlaggedKey.Key && keyTransition.UnFlaggedKey.Key != 0));
                if (key16.UnFlaggedKey.Key != 0)
                {
                    var keysWriteable = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                    // The offsets must be shifted before the keys are rewritten, because this loop
                    // finds transition entries by the old transition key. Example: offset 5 with
                    // transitionOffset 12 becomes 17, addressing the appended row.
                    if (transitionOffset != 0 && keyTransition.UnFlaggedKey.Key != 0)
                    {
                        var offsetYWriteable = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY)
                            .GetWriteable();
                        for (int n = 0; n < keysWriteable.Count(); n++)
                        {
                            key16 = keysWriteable.GetAt(n);
                            if (key16.UnFlaggedKey.Key == keyTransition.UnFlaggedKey.Key)
                            {
                                offsetYWriteable[n] = (ushort)(offsetYWriteable.GetAt(n) + transitionOffset);
                            }
                        }

                        row.Set(NeedleDataKind.KeOffsetY, offsetYWriteable);
                    }

                    for (int n = 0; n < keysWriteable.Count(); n++)
                    {
                        key16 = keysWriteable[n];
                        var keykey = key16.UnFlaggedKey.Key;
                        if ((keykey == keyBeginning.UnFlaggedKey.Key || keykey == keyTransition.UnFlaggedKey.Key))
                        {
                            // Without this guard, an absent element (Key 0) would make every empty
                            // entry match and be replaced by the new key.
                            if (keykey != 0)
                            {
                                keysWriteable[n] =
                                    new KeKey16(c.keyUnflaggedInPattern.Key,
                                        is1x1 ? KnittingTechnology.Stitch : KnittingTechnology.Striped);
                            }
                        }
                    }

                    row.Set(NeedleDataKind.KeKey, keysWriteable);
                }
            }
            if (!isKw)
            {
                foreach (var row in currentStateData.Rows)
                {
                    // Only pattern rows whose index is within the combined module's row count are
                    // checked; the break relies on Rows being enumerated in ascending RowIndex.
                    if (row.RowIndex >= combinedModule.StateData.NrOfRows)
                    {
                        break;
                    }
                    var shiftValue =  row.GetOrDefault<IControlDataRackingRearValue>(ControlDataKind.RackingRearValue);
                    if (shiftValue != null)
                    {
                        if (shiftValue.Value.GetValueOrDefault() != 0)
                        {
                            var col1 = row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront);
                            var col2 = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear);

                            // On racked rows, empty color entries (Key 0) at either edge are
                            // filled with the nearest color found within |racking| needles of that
                            // edge.
                            if (col1[0].Key == 0 || col1[currentStateData.NrOfNeedles - 1].Key == 0 ||
                                col2[0].Key == 0 || col2[currentStateData.NrOfNeedles - 1].Key == 0)
                            {
                                var col1w =
                                    row.GetOrDefault<INeedleDataColorIndexFront>(NeedleDataKind.ColorIndexFront)
                                        .GetWriteable();
                                var col2w = row.GetOrDefault<INeedleDataColorIndexRear>(NeedleDataKind.ColorIndexRear)
                                    .GetWriteable();
                                int v = Math.Abs(shiftValue.Value.Value);
                                if (col1w[0].Key == 0)
                                {
                                    int u = 0;
                                    // Scans right from needle 0 for at most v steps and copies the
                                    // color found there into the leading needles. Example: v 2 and
                                    // [0,0,5,...] stop at u 2, so needles 0 and 1 become 5; with
                                    // [0,0,0,5] it stops at the bound and copies the empty entry
                                    // at 2.
                                    while (col1w[u].Key == 0 && u < v &&
                                           u < currentStateData.NrOfNeedles - 2)
                                    {
                                        u++;
                                    }

                                    for (int n = 0; n < u; n++)
                                    {
                                        col1w[n] = col1w.GetAt(u);
                                    }
                                }

                                if (col1w[currentStateData.NrOfNeedles - 1].Key == 0)
                                {
                                    int u = currentStateData.NrOfNeedles - 1;
                                    // Mirrors the left scan from the last needle. Example: with 10
                                    // needles and v 2, the scan stops at u 7 at the latest, and
                                    // needles u+1..9 get the color at u.
                                    while (col1w[u].Key == 0 && u >= currentStateData.NrOfNeedles - v && u > 2)
                                    {
                                        u--;
                                    }

                                    for (int n = u + 1; n < currentStateData.NrOfNeedles; n++)
                                    {
                                        col1w[n] = col1w.GetAt(u);
                                    }
                                }

                                if (col2w[0].Key == 0)
                                {
                                    int u = 0;
                                    while (col2w[u].Key == 0 && u < v && u < currentStateData.NrOfNeedles - 2)
                                    {
                                        u++;
                                    }

                                    for (int n = 0; n < u; n++)
                                    {
                                        col2w[n] = col2w.GetAt(u);
                                    }
                                }

                                if (col2w[currentStateData.NrOfNeedles - 1].Key == 0)
                                {
                                    int u = currentStateData.NrOfNeedles - 1;
                                    while (col2w[u].Key == 0 && u >= currentStateData.NrOfNeedles - v && u > 2)
                                    {
                                        u--;
                                    }

                                    for (int n = u + 1; n < currentStateData.NrOfNeedles; n++)
                                    {
                                        col2w[n] = col2w.GetAt(u);
                                    }
                                }

                                row.Set(NeedleDataKind.ColorIndexFront, col1w);
                                row.Set(NeedleDataKind.ColorIndexRear, col2w);
                            }
                        }
                    }
                }
            }

            // Clamp instructions are calculated for the module itself with an empty key, then for
            // the pattern with the combined module's key.
            CalculateClampInstructions(isKw, combinedModule.StateData, new KeKey16());
            CalculateClampInstructions(isKw, currentStateData, combinedModule.Key);

            var symbolsController = DependencyInjectionFactory.GetInstance<IDetermineDesignSymbols>();
            symbolsController.Module = combinedModule;

            // Symbols are determined over a full selection, which is cleared again afterwards; for
            // Kw the three technic rows are taken out of the selection first.
            combinedModule.StateData.SelectAll();
            if (isKw)
            {
                combinedModule.StateData.GetRowByIndex(0).IsRowSelected = false;
                combinedModule.StateData.GetRowByIndex(1).IsRowSelected = false;
                combinedModule.StateData.GetRowByIndex(2).IsRowSelected = false;
                symbolsController.Determine(true, true);
                symbolsController.Determine(false, true);
            }
            else
            {
                symbolsController.Determine(true, true);
                symbolsController.Determine(false, true);
            }

            combinedModule.StateData.ClearSelection();

            // 1x1 elements switch the module's first region and its active region to KontraMuster.
            if (is1x1)
            {
                combinedModule.StateData.Regions.FirstOrDefault().RegionKind =
                    ModuleRegionKind.KontraMuster;
                combinedModule.MetaData.ActiveRegionKind = ModuleRegionKind.KontraMuster;
            }

            // Non-Kw only: design rows of the pattern that use the new key take their symbol IDs
            // from the combined module, at the row and needle that each entry addresses.
            if (!isKw)
            {
                foreach (var row in currentStateData.Rows)
                {
                    if (row.IsDesignRow)
                    {
                        var keyse = row.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                        // A result with Key 0 from FirstOrDefault means that no needle in this row
                        // uses the combined module, and the row is skipped.
                        KeKey16 key16 = keyse.FirstOrDefault(a => a.UnFlaggedKey.Key == c.keyUnflaggedInPattern.Key);
                        if (key16.UnFlaggedKey.Key == c.keyUnflaggedInPattern.Key)
                        {
                            var symbolIds =
                                row.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                            var rowOffset = row.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY);
                            var offsetX = row.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX);
                            INeedleDataSymbolId assetRowSymbolIds = null;
                            int assetRow = -1;
                            for (int n = 0; n < keyse.Count(); n++)
                            {
                                key16 = keyse.GetAt(n);
                                if (key16.UnFlaggedKey.Key == c.keyUnflaggedInPattern.Key)
                                {
                                    // Entry offset Y maps to visual row offset+1 (offset 0 is
                                    // visual row 1). The source row is looked up again only when
                                    // that number changes between needles.
                                    if (assetRow != rowOffset[n] + 1)
                                    {
                                        assetRow = rowOffset[n] + 1;
                                        var assetNeedle = combinedModule.StateData.GetRowsOfVisualRow(assetRow)
                                            .FirstOrDefault();
                                        if (assetNeedle != null)
                                        {
                                            assetRowSymbolIds =
                                                assetNeedle.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);
                                        }
                                        else
                                        {
                                            assetRowSymbolIds = null;
                                        }
                                    }

                                    // When the visual row has no row in the module, the symbol IDs
                                    // of these needles are left unchanged.
                                    if (assetRowSymbolIds != null)
                                    {
                                        symbolIds[n] = assetRowSymbolIds.GetAt(offsetX[n]);
                                    }
                                }
                            }

                            row.Set(NeedleDataKind.SymbolId, symbolIds);
                        }
                    }
                }
            }

            // The start element of the first single pattern of the first order is set to the
            // combined key before the module is added to the collection.
            var mainPatternData = patternCollection.Orders.First().SinglePatterns.First();
            mainPatternData.StartData.StartElementKeyOrId = combinedModule.Key;
            allModules.AddModule(combinedModule);

            if (is1x1)
            {
                // For 1x1 the start element instead names the KontraMuster region of the combined
                // module.
                mainPatternData.StartData.StartElementKeyOrId = new KeKey16(combinedModule.Key.UnFlaggedKey,
                    ModuleRegionKind.KontraMuster);
            }

            // Existing start row range marks are cleared, so the pattern starts without any marks.
            mainPatternData.StartData.StartRowRangeMarkKeys = new List<Key16>().ToArray();
            if (isKw)
            {
                if (currentStateData is ISinglePatternStateDataBase sd)
                {
                    var analysis = DependencyInjectionFactory.GetInstance<IKwStartDataAnalysis>();
                    var replaceService =
                        DependencyInjectionFactory.GetInstance<IReplaceStart>();
                    // The start data is cloned before RemoveFirstStartKw runs. The clone, which
                    // still holds the combined key, is what InsertFirstStartKw receives together
                    // with the tube data just analyzed.
                    var startData = mainPatternData.StartData.PhxClone();
                    replaceService.RemoveFirstStartKw(sd, startData.StartElementKeyOrId);
                    analysis.GetKwStartData(mainPatternData.DesignState, out var tubeData,
                        out var starts);
                    replaceService.InsertFirstStartKw(mainPatternData.DesignState, startData, tubeData);
                }
            }

            // Both thumbnail flags are reset to false, marking the combined module's thumbnail and
            // fabric thumbnail as not user defined.
            combinedModule.MetaData.Thumbnail.IsUserDefined = false;
            combinedModule.MetaData.Thumbnail.IsUserDefinedFabric = false;
        }
    }
}
