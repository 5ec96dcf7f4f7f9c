/*
 * Expands one imported narrowing or widening form container into rows of the current module. The
 * container holds a 3x3 grid of child keys: bands 0 to 2, each with a start, repeat and end cell.
 * Each cell becomes an ElementInsertData record. CalcInsertPositions and Tetris then lay the
 * records out horizontally, sharing span boundaries through RefInt objects that the later code
 * reads back. Three technic header rows describe the form, the spans and the racking symbol. The
 * child modules are then emitted band by band while visualRowNumber advances. When mirroring,
 * attribGenericValue1 values and the container's racking attributes are negated or swapped before
 * layout and restored after the bands are written.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Business.Importers.M1Import {
	public partial class ImportSPF : IImportSPF {
		private partial class ProcessorKeWidening {
            /// <summary>
            /// k selects the container in listImportedContainerMetaData. visualRowNumber is
            /// advanced past every row this method adds. bChangeTo1x1 halves the racking count.
            /// dirMetaData supplies ignoreChildModuleColors and is passed on to
            /// CalcInsertPositions.
            /// </summary>
            private void ProcessKeNarrowingFormModuleContainer(KeKey16 k, ref int visualRowNumber, bool bChangeTo1x1, ImportedDirMetaData dirMetaData) {
                dbgCounter++;
                // One entry per grid cell, indexed as band * 3 + column, where column 0 is start,
                // 1 is repeat and 2 is end. An entry becomes 1 when the child, or an element
                // referenced from a precondition module's rear colour data, has connection points;
                // otherwise it stays 0.
                int[] moduleTypes = new int[9];
                // Stays 0, so the loop below always takes the detection branch instead of
                // overwriting every cell's type.
                int forcePreconditionModuleForAll = 0;

                // These RefInt objects are shared by reference. CalcInsertPositions and Tetris
                // receive them, the span records created after layout take them as anchors, and
                // their Value fields are read back to size and place the spans.
                RefInt anchorZero = new RefInt("0");
                RefInt insertOversizeSpanAt = new RefInt("Left");
                RefInt insertRepeatSpanAt = new RefInt("RepeatStart");
                RefInt insertFormSymbolCyclesAfter = new RefInt("RepeadEnd");

                // Indexed by the key with its flags stripped, so a flagged and an unflagged key
                // resolve to the same container.
                ImportedContainerMetaData metaData = P.listImportedContainerMetaData[k.UnFlaggedKey];

                bool placeAtRight = true;
                // Jacquard-generator mode depends on one of two specific cycle-flag values; a
                // missing flag counts as 0 and selects normal mode. In this mode the middle band
                // is not trimmed or enabled, and the extra RepeatB record joins the layout.
                bool treatAsJacGenerator = (metaData.attributes.attribCycleFlags ?? 0) == 10001 || (metaData.attributes.attribCycleFlags ?? 0) == 10002;

                INeedleDataSymbolIdRw rw = null;
                SymbolId[] formSymbol = null;
                // Widening places the start at the right when the direction attribute is 1 or
                // missing; narrowing uses the opposite side. The chosen formSymbol table is
                // indexed by maxRacking further down: 3 entries for widening, 7 for narrowing.
                if (isWidening) {
                    placeAtRight = (metaData.attributes.attribGenericDirection ?? 1) == 1;
                    formSymbol = new SymbolId[] { (SymbolId)0x061B, (SymbolId)0x099A, (SymbolId)0x099B };
                }
                else {
                    placeAtRight = !((metaData.attributes.attribGenericDirection ?? 1) == 1);
                    formSymbol = new SymbolId[] { (SymbolId)0x098C, (SymbolId)0x098D, (SymbolId)0x098E, (SymbolId)0x098F, (SymbolId)0x0990, (SymbolId)0x0991, (SymbolId)0x0992 };
                }

                // Left placement drives three later steps: negating attribGenericValue1, swapping
                // the racking attributes, and mirroring all positions after MinMax.
                bool mirrorFormSymbols = !placeAtRight;

                // A band counts as used when any of its three child keys is non-empty. If all nine
                // are empty, the lowest band is forced on so that at least the first band loop
                // runs.
                bool lowestRowUsed = metaData.childKeys[0].UnFlaggedKey.Key != Key16.Empty.Key || metaData.childKeys[1].UnFlaggedKey.Key != Key16.Empty.Key || metaData.childKeys[2].UnFlaggedKey.Key != Key16.Empty.Key;
                bool middleRowUsed = metaData.childKeys[3].UnFlaggedKey.Key != Key16.Empty.Key || metaData.childKeys[4].UnFlaggedKey.Key != Key16.Empty.Key || metaData.childKeys[5].UnFlaggedKey.Key != Key16.Empty.Key;
                bool upperRowUsed = metaData.childKeys[6].UnFlaggedKey.Key != Key16.Empty.Key || metaData.childKeys[7].UnFlaggedKey.Key != Key16.Empty.Key || metaData.childKeys[8].UnFlaggedKey.Key != Key16.Empty.Key;
                if (!lowestRowUsed && !middleRowUsed && !upperRowUsed) {
                    lowestRowUsed = true;
                }

                // Mirrored layouts read the right-side racking, others the left; a missing
                // attribute gives 0.
                int maxRacking = mirrorFormSymbols ? (metaData.attributes.attribMaxRackingToTheRight ?? 0) : (metaData.attributes.attribMaxRackingToTheLeft ?? 0);

                // broken form, disable - BUT support workaround
                if (bChangeTo1x1) {
                    // In the 1x1 case an odd racking count ends the method before anything is
                    // added to the module, and an even one is halved, so 6 becomes 3 and 5 aborts.
                    if (maxRacking % 2 != 0) {
                        return;
                    }

                    maxRacking /= 2;
                }


                List<ElementInsertData> elementInsertDataList;
                // Constant indices into childKeys and moduleTypes: the digit is the band, and S, R
                // and E are start, repeat and end.
                const int xR0S = 0, xR0R = 1, xR0E = 2;
                const int xR1S = 3, xR1R = 4, xR1E = 5;
                const int xR2S = 6, xR2R = 7, xR2E = 8;
                ElementInsertData elR0S, elR0R, elR0E;
                ElementInsertData elR1S, elR1R, elR1RB, elR1E;
                ElementInsertData elR2S, elR2R, elR2E;

                // prepare some element data structs
                for (int i = 0; i < 9; ++i) {
                    if (forcePreconditionModuleForAll != 0) {
                        moduleTypes[i] = forcePreconditionModuleForAll;
                    } else {
                        // Children without element metadata keep type 0.
                        if (P.listImportedKnittingElementMetaData.ContainsKey(metaData.childKeys[i].UnFlaggedKey)) {
                            if (P.listImportedKnittingElementMetaData[metaData.childKeys[i].UnFlaggedKey].containsConnectionPoints) {
                                moduleTypes[i] = 1;
                            }

                            // For precondition modules every row's rear colour indices are
                            // scanned. An entry that is neither ushort.MaxValue nor 0 and that
                            // maps to element metadata with connection points marks the cell as
                            // type 1.
                            if (P.listImportedKnittingElementMetaData[metaData.childKeys[i].UnFlaggedKey].isPreconditionModule) {
                                var module = P.currentStateData.FindModulesDataPresenter().GetModuleRegionHost(metaData.childKeys[i].UnFlaggedKey).Module;
                                INeedleDataColorIndex rwC = null;
                                int num = module.StateData.NrOfNeedles;
                                foreach (var row in module.StateData.Rows) {
                                    rwC = row.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorIndexRear)!;
                                    for (int i2 = 0; i2 < num; ++i2) {
                                        if (rwC[i2].Key != ushort.MaxValue && rwC[i2].Key != 0 && P.listImportedKnittingElementMetaData.ContainsKey(rwC[i2]) && P.listImportedKnittingElementMetaData[rwC[i2]].containsConnectionPoints) {
                                            moduleTypes[i] = 1;
                                            // This exits only the needle loop; later rows are
                                            // still scanned, but the type is already set.
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Each record constructed with this list appears in the list-wide ForEach, MinMax
                // and Tetris steps further down. When the start is not placed at the right, the
                // Start record takes the end cell and the End record takes the start cell.
                elementInsertDataList = new List<ElementInsertData>();
                elR0S = new ElementInsertData("m1ModuleDataRow0Start", elementInsertDataList, 0, lowestRowUsed, moduleTypes[placeAtRight ? xR0S : xR0E]);
                elR0R = new ElementInsertData("m1ModuleDataRow0Repeat", elementInsertDataList, 0, lowestRowUsed, moduleTypes[xR0R]);
                elR0E = new ElementInsertData("m1ModuleDataRow0End", elementInsertDataList, 0, lowestRowUsed, moduleTypes[placeAtRight ? xR0E : xR0S]);
                // In Jacquard-generator mode the middle-band records are created disabled with
                // type 0.
                elR1S = new ElementInsertData("m1ModuleDataRow1Start", elementInsertDataList, 1, middleRowUsed && !treatAsJacGenerator, !treatAsJacGenerator ? moduleTypes[placeAtRight ? xR1S : xR1E] : 0);
                elR1R = new ElementInsertData("m1ModuleDataRow1RepeatA", elementInsertDataList, 1, middleRowUsed && !treatAsJacGenerator, !treatAsJacGenerator ? moduleTypes[xR1R] : 0);
                // RepeatB receives the shared list only in Jacquard-generator mode and null
                // otherwise, so outside that mode it is left out of the list-wide steps.
                elR1RB = new ElementInsertData("m1ModuleDataRow1RepeatB", treatAsJacGenerator ? elementInsertDataList : null, 1, middleRowUsed && !treatAsJacGenerator, !treatAsJacGenerator ? moduleTypes[xR1R] : 0);
                elR1E = new ElementInsertData("m1ModuleDataRow1End", elementInsertDataList, 1, middleRowUsed && !treatAsJacGenerator, !treatAsJacGenerator ? moduleTypes[placeAtRight ? xR1E : xR1S] : 0);
                elR2S = new ElementInsertData("m1ModuleDataRow2Start", elementInsertDataList, 2, upperRowUsed, moduleTypes[placeAtRight ? xR2S : xR2E]);
                elR2R = new ElementInsertData("m1ModuleDataRow2Repeat", elementInsertDataList, 2, upperRowUsed, moduleTypes[xR2R]);
                elR2E = new ElementInsertData("m1ModuleDataRow2End", elementInsertDataList, 2, upperRowUsed, moduleTypes[placeAtRight ? xR2E : xR2S]);

                // Fills each record's KnitElement and MetaData through out parameters, using the
                // same start/end swap as the module types. RepeatB loads the same repeat cell as
                // RepeatA.
                P.getKnitElementData(metaData.childKeys[placeAtRight ? xR0S : xR0E].UnFlaggedKey, out elR0S.KnitElement, out elR0S.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[xR0R].UnFlaggedKey, out elR0R.KnitElement, out elR0R.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[placeAtRight ? xR0E : xR0S].UnFlaggedKey, out elR0E.KnitElement, out elR0E.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[placeAtRight ? xR1S : xR1E].UnFlaggedKey, out elR1S.KnitElement, out elR1S.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[xR1R].UnFlaggedKey, out elR1R.KnitElement, out elR1R.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[xR1R].UnFlaggedKey, out elR1RB.KnitElement, out elR1RB.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[placeAtRight ? xR1E : xR1S].UnFlaggedKey, out elR1E.KnitElement, out elR1E.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[placeAtRight ? xR2S : xR2E].UnFlaggedKey, out elR2S.KnitElement, out elR2S.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[xR2R].UnFlaggedKey, out elR2R.KnitElement, out elR2R.MetaData, true, true);
                P.getKnitElementData(metaData.childKeys[placeAtRight ? xR2E : xR2S].UnFlaggedKey, out elR2E.KnitElement, out elR2E.MetaData, true, true);

                // For narrowing Jacquard generators, the middle band's start and end elements and
                // metadata trade places after loading, while their module types stay as assigned.
                if (isNarrowing && treatAsJacGenerator) {
                    Swap(ref elR1S.KnitElement, ref elR1E.KnitElement);
                    Swap(ref elR1S.MetaData, ref elR1E.MetaData);
                }

                // Debug output follows. Each band row shows attribGenericValue1 of its start,
                // repeat and end; the format prints 3 as "+3", -3 as "-3" and 0 as " 0", and a
                // record without metadata shows "?".
                P.InsertDebugRow(P.currentModuleData, "");
                P.InsertDebugRow(P.currentModuleData, "0: Sw1=" + (elR0S.MetaData == null ? " ?" : (elR0S.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " Rw1=" + (elR0R.MetaData == null ? " ?" : (elR0R.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " Ew1=" + (elR0E.MetaData == null ? " ?" : (elR0E.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " ");
                P.InsertDebugRow(P.currentModuleData, "1: Sw1=" + (elR1S.MetaData == null ? " ?" : (elR1S.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " Rw1=" + (elR1R.MetaData == null ? " ?" : (elR1R.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " Ew1=" + (elR1E.MetaData == null ? " ?" : (elR1E.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " ");
                P.InsertDebugRow(P.currentModuleData, "2: Sw1=" + (elR2S.MetaData == null ? " ?" : (elR2S.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " Rw1=" + (elR2R.MetaData == null ? " ?" : (elR2R.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " Ew1=" + (elR2E.MetaData == null ? " ?" : (elR2E.MetaData.attributes.attribGenericValue1 ?? 0).ToString("+#;-#; 0")) + " ");
                P.InsertDebugRow(P.currentModuleData, "C: MaxVersatz  =" + maxRacking + " w1=" + (metaData.attributes.attribGenericValue1 ?? 0) + " dbg=" + dbgCounter);
                if (treatAsJacGenerator) {
                    P.InsertDebugRow(P.currentModuleData, "1: Sr=" + (elR1S.MetaData == null ? "?" : (elR1S.MetaData.attributes.attribCycleX ?? 0).ToString()) + "," + (elR1S.MetaData == null ? "?" : (elR1S.MetaData.attributes.attribCycleY ?? 0).ToString()) + " Rr=" + (elR1R.MetaData == null ? "?" : (elR1R.MetaData.attributes.attribCycleX ?? 0).ToString()) + "," + (elR1R.MetaData == null ? "?" : (elR1R.MetaData.attributes.attribCycleY ?? 0).ToString()) + " Er=" + (elR1E.MetaData == null ? "?" : (elR1E.MetaData.attributes.attribCycleX ?? 0).ToString()) + "," + (elR1E.MetaData == null ? "?" : (elR1E.MetaData.attributes.attribCycleY ?? 0).ToString()) + " ");
                }
                P.InsertDebugRow(P.currentModuleData, "");

                // prepare
                elementInsertDataList.ForEach(x => x.MetaData = x.MetaData != null ? x.MetaData : new ImportedKnittingElementMetaData());

                // Bands 0 and 2 are always passed through CreateTrimmedNarrowingModuleClones; the
                // middle band only outside Jacquard-generator mode. The records are passed by ref
                // so the calls can replace them.
                CreateTrimmedNarrowingModuleClones(ref elR0S, ref elR0R, ref elR0E, mirrorFormSymbols);
                CreateTrimmedNarrowingModuleClones(ref elR2S, ref elR2R, ref elR2E, mirrorFormSymbols);
                if (!treatAsJacGenerator) {
                    CreateTrimmedNarrowingModuleClones(ref elR1S, ref elR1R, ref elR1E, mirrorFormSymbols);
                }

                // Temporarily flips the sign of attribGenericValue1 on every record and swaps the
                // container's left and right racking before layout. Because -null is null, a
                // missing value becomes 0: 3 becomes -3 and null becomes 0.
                if (mirrorFormSymbols) {
                    Swap(ref metaData.attributes.attribMaxRackingToTheLeft, ref metaData.attributes.attribMaxRackingToTheRight);
                    elR0E.MetaData.attributes.attribGenericValue1 = -elR0E.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR0R.MetaData.attributes.attribGenericValue1 = -elR0R.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR0S.MetaData.attributes.attribGenericValue1 = -elR0S.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR2E.MetaData.attributes.attribGenericValue1 = -elR2E.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR2R.MetaData.attributes.attribGenericValue1 = -elR2R.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR2S.MetaData.attributes.attribGenericValue1 = -elR2S.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR1S.MetaData.attributes.attribGenericValue1 = -elR1S.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR1R.MetaData.attributes.attribGenericValue1 = -elR1R.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR1RB.MetaData.attributes.attribGenericValue1 = -elR1RB.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR1E.MetaData.attributes.attribGenericValue1 = -elR1E.MetaData.attributes.attribGenericValue1 ?? 0;
                }
                // calculate form size insert positions
                CalcInsertPositions(dirMetaData, metaData, treatAsJacGenerator, mirrorFormSymbols, insertOversizeSpanAt, insertRepeatSpanAt, insertFormSymbolCyclesAfter, ref elR0S, ref elR0R, ref elR0E, ref elR1S, ref elR1R, ref elR1RB, ref elR1E, ref elR2S, ref elR2R, ref elR2E);

                // Pseudo-records that sit in no band (row -1) and mark span and symbol columns.
                // They are anchored on the shared RefInts, so their positions follow the
                // boundaries that layout settles.
                ElementInsertData elOversizeInsertSpan = new ElementInsertData("oversizeInsertSpan", elementInsertDataList, -1, false, -1, insertOversizeSpanAt);
                ElementInsertData elRepeatInsertSpan = new ElementInsertData("repeatInsertSpan", elementInsertDataList, -1, false, -1, insertRepeatSpanAt);
                ElementInsertData elFormSymbolInsertPos = new ElementInsertData("formSymbolInsertPos", elementInsertDataList, -1, true, -1, insertFormSymbolCyclesAfter);
                ElementInsertData elFormSymbolCycleswInsertPos = new ElementInsertData("formSymbolCycleswInsertPos", elementInsertDataList, -1, true, -1, insertOversizeSpanAt);

                // The form symbol is one column wide, one left of its anchor; an anchor value of
                // 12 puts it at 11.
                elFormSymbolInsertPos.X = 1;
                elFormSymbolInsertPos.ModuleInsertPositionX = elFormSymbolInsertPos.Anchor.Value - 1;

                if (treatAsJacGenerator) {
                    // prepare
                    elFormSymbolCycleswInsertPos.X = 1;
                    // The cycle symbol column comes from the right edge of the outer middle-band
                    // record, less its generic value and one. For example, position 10, width 4,
                    // deltas 1 and 0 and value 2 give 10 + 4 + 1 + 0 - 2 - 1 = 12. It is then
                    // excluded from MinMax.
                    if (isWidening) {
                        // rightmost symbol R1E
                        elFormSymbolCycleswInsertPos.ModuleInsertPositionX = elR1E.ModuleInsertPositionX + elR1E.X + elR1E.LeftDeltaX + elR1E.RightDeltaX - (elR1E.MetaData.attributes.attribGenericValue1 ?? 0) - 1;
                    } else {
                        // leftmost symbol R1S
                        elFormSymbolCycleswInsertPos.ModuleInsertPositionX = elR1S.ModuleInsertPositionX + elR1S.X + elR1S.LeftDeltaX + elR1S.RightDeltaX - (elR1S.MetaData.attributes.attribGenericValue1 ?? 0) - 1;
                    }

                    elFormSymbolCycleswInsertPos.IsEnabled4MinMax = false;
                }

                // Receives every record, the band flags and the shared RefInts; the span sizes
                // below are read from the RefInt values after it returns.
                Tetris(elementInsertDataList, lowestRowUsed, middleRowUsed, upperRowUsed, insertOversizeSpanAt, insertRepeatSpanAt, insertFormSymbolCyclesAfter, elR0E);

                // The oversize span starts at column 0, and its width is the oversize boundary
                // value.
                elOversizeInsertSpan.ModuleInsertPositionX = 0;
                elOversizeInsertSpan.X = insertOversizeSpanAt.Value;
                elOversizeInsertSpan.IsEnabled4MinMax = true;

                // If the cycle symbol ends up right of the form symbol (15 vs 11), the form-symbol
                // boundary moves right by the difference (4), widening the repeat span. For
                // narrowing with the cycle symbol to the left, it and all middle-band records
                // shift right by the gap, but only when R0E sits at or past the oversize boundary.
                if (treatAsJacGenerator) {
                    if (elFormSymbolCycleswInsertPos.ModuleInsertPositionX > elFormSymbolInsertPos.ModuleInsertPositionX) {
                        insertFormSymbolCyclesAfter.Value += elFormSymbolCycleswInsertPos.ModuleInsertPositionX - elFormSymbolInsertPos.ModuleInsertPositionX;
                    } else if (elFormSymbolCycleswInsertPos.ModuleInsertPositionX < elFormSymbolInsertPos.ModuleInsertPositionX && isNarrowing) {
                        if (elR0E.ModuleInsertPositionX >= insertOversizeSpanAt.Value) {
                            int diff = elFormSymbolInsertPos.ModuleInsertPositionX - elFormSymbolCycleswInsertPos.ModuleInsertPositionX;
                            elFormSymbolCycleswInsertPos.ModuleInsertPositionX += diff;
                            elR1S.ModuleInsertPositionX += diff;
                            elR1R.ModuleInsertPositionX += diff;
                            elR1RB.ModuleInsertPositionX += diff;
                            elR1E.ModuleInsertPositionX += diff;
                        }
                    }
                }

                // The repeat span runs between the two boundaries: with values 5 and 12 it starts
                // at 5 with width 7. A non-positive width is not written to row B.
                elRepeatInsertSpan.ModuleInsertPositionX = insertRepeatSpanAt.Value;
                elRepeatInsertSpan.X = insertFormSymbolCyclesAfter.Value - insertRepeatSpanAt.Value;
                elRepeatInsertSpan.IsEnabled4MinMax = true;

                // Every record is rebased on the one shared anchorZero, so MinMax and mirroring
                // work on the positions as they stand after layout.
                elementInsertDataList.ForEach(x => x.Anchor = anchorZero);

                int minX = 0;
                int maxX = 0;

                // additional gap for all elements (ie. to create an empty gap)
                elementInsertDataList.ForEach(x => x.AdditionalGapAtLeftSide = (x.KnitElement == null ? 0 : x.AdditionalGapAtLeftSide));
                elementInsertDataList.ForEach(x => x.AdditionalGapAtRightSide = (x.KnitElement == null ? 0 : x.AdditionalGapAtRightSide));

                // MinMax fills minX and maxX from the enabled records. If it returns false the
                // method returns before any rows are added.
                if (!ElementInsertData.MinMax(elementInsertDataList, ref minX, ref maxX)) {
                    return;
                }

                // Each record is mirrored, and then every position is shifted right by maxX + 1;
                // with maxX = 20 each moves by 21.
                if (mirrorFormSymbols) {
                    // mirror
                    elementInsertDataList.ForEach(x => x.Mirror());
                    elementInsertDataList.ForEach(x => x.ModuleInsertPositionX += maxX + 1);
                }

                // The total width of the layout: minX -2 and maxX 20 give 23. The header rows are
                // sized from it, and the racking digits are written just past it.
                int offsetForRowNumber = maxX + 1 - minX;

                // add single row form
                IRowData rowE = null;
                // The form row is width + 4 wide. Optional symbols are written one after another
                // from index 2, and indexE advances with each one.
                rowE = P.AddTechnicRow(P.currentModuleData, offsetForRowNumber + 4, new SymbolId[] { (SymbolId)0x09E2, mirrorFormSymbols ? (SymbolId)0x0973 : (SymbolId)0x0972 }, (SymbolId)1, new SymbolId[] { (SymbolId)1 }, visualRowNumber);
                int indexE = 2;
                // A rear-needle attribute of -1 or missing writes nothing; 1 selects one symbol,
                // and any other value selects the other.
                if ((metaData.attributes.attribJacGenBackOnRearNb ?? -1) != -1) {
                    rw = rowE.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.GetWriteable();
                    rw[indexE++] = (SymbolId)((metaData.attributes.attribJacGenBackOnRearNb ?? 0) == 1 ? 0x0A04 : 0x0A05);
                    rowE.SetEx(NeedleDataKind.SymbolId, rw);
                }
                // Only an explicit 0 matches here; a missing value compares unequal and writes
                // nothing.
                if (metaData.attributes.attribGenericValue1 == 0) {
                    rw = rowE.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.GetWriteable();
                    rw[indexE++] = (SymbolId)0x0A08;
                    rowE.SetEx(NeedleDataKind.SymbolId, rw);
                }
                // A non-zero second value skips one cell, then writes three symbols, the middle
                // one depending on the sign, followed by a symbol offset by the absolute value.
                // For -3 the offset is 3.
                if ((metaData.attributes.attribGenericValue2 ?? 0) != 0) {
                    indexE++;
                    rw = rowE.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.GetWriteable();
                    rw[indexE++] = (SymbolId)0x0632;
                    rw[indexE++] = (SymbolId)0x0619;
                    rw[indexE++] = (SymbolId)((metaData.attributes.attribGenericValue2 ?? 0) > 0 ? 0x061A : 0x0618);
                    rw[indexE++] = (SymbolId)(0x060C + Math.Abs(metaData.attributes.attribGenericValue2 ?? 0));
                    rowE.SetEx(NeedleDataKind.SymbolId, rw);
                }

                // Row B is width + 2 wide and marks the repeat and oversize span columns. Like the
                // symbols in row A, the spans are written one index past their layout position.
                IRowData rowB = P.AddTechnicRow(P.currentModuleData, offsetForRowNumber + 2, new SymbolId[] { (SymbolId)0x09D8 }, (SymbolId)1, new SymbolId[] { (SymbolId)0x09D9 }, -1);

                rw = rowB.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.GetWriteable();

                if (elRepeatInsertSpan.X > 0 && elRepeatInsertSpan.ModuleInsertPositionX >= 0) {
                    rw.Fill(elRepeatInsertSpan.ModuleInsertPositionX + 1, elRepeatInsertSpan.X, mirrorFormSymbols ? (SymbolId)0x09DB : (SymbolId)0x09C5);
                }

                if (elOversizeInsertSpan.X > 0) {
                    rw.Fill(elOversizeInsertSpan.ModuleInsertPositionX + 1, elOversizeInsertSpan.X, (SymbolId)0x09D2);
                }

                rowB.SetEx(NeedleDataKind.SymbolId, rw);

                // Row A is exactly the layout width. Its colour range starts at index 1 (xR0S +
                // 1).
                IRowData rowA = P.AddTechnicRow(P.currentModuleData, offsetForRowNumber, new SymbolId[] { (SymbolId)0x09DA }, (SymbolId)1, null, -1);
                P.SetRowColor(rowA, P.searchRowColorKey, xR0S + 1, offsetForRowNumber);

                rw = rowA.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId)!.GetWriteable();
                // The cycle symbol is written only in Jacquard-generator mode and only when its
                // width is positive.
                if (treatAsJacGenerator && elFormSymbolCycleswInsertPos.X > 0) {
                    rw[elFormSymbolCycleswInsertPos.ModuleInsertPositionX + 1] = (SymbolId)0x0607; // cycle symbol for yarn-rail Jac. gen.
                }

                // A racking count within the table picks its own form symbol. A larger count uses
                // the first symbol plus decimal digits after the layout width, written only below
                // 100 and when two cells fit. For example, narrowing with 12 writes the tens digit
                // 1 at width + 1 and the ones digit 2 at width + 2; widening with 5 writes a
                // single digit at width + 1. A negative count writes nothing.
                if (maxRacking >= 0 && elFormSymbolInsertPos.X > 0) {
                    if (maxRacking < formSymbol.Length) {
                        rw[elFormSymbolInsertPos.ModuleInsertPositionX + 1] = formSymbol[maxRacking];
                    } else {
                        rw[elFormSymbolInsertPos.ModuleInsertPositionX + 1] = formSymbol[0];
                        if (maxRacking < 100) {
                            int i = offsetForRowNumber + 1;
                            if (i + 1 < rw.Length) {
                                if (maxRacking >= 10) {
                                    rw[i++] = (SymbolId)(0x060C + maxRacking / 10);
                                    maxRacking %= 10;
                                }
                                rw[i] = (SymbolId)(0x060C + maxRacking);
                            }
                        }
                    }
                }

                rowA.SetEx(NeedleDataKind.SymbolId, rw);


                bool ignoreChildModuleColors = dirMetaData.ignoreChildModuleColors;
                bool aR0 = true;
                bool bR0 = true;
                bool cR0 = true;

                // Each pass asks for sub-row i of the start, repeat and end modules; each call
                // reports whether to continue. The loop runs while any flag is true, for at most
                // 9999 passes. childYPos is passed by ref across the three calls, so
                // visualRowNumber takes the last value written. Positive deltas are passed as
                // extensions and negative deltas negated as trims, so LeftDeltaX -2 passes 0 and
                // 2.
                for (int i = 0; lowestRowUsed && i < 9999 && (aR0 || bR0 || cR0); ++i) {
                    int childYPos = visualRowNumber;
                    ElementInsertData elR = elR0S;
                    aR0 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.Primary, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, true, ignoreChildModuleColors);
                    // A repeat cell holding the transparent dummy key is skipped, and its flag
                    // keeps its previous value.
                    if (metaData.childKeys[xR0R].Key != P.dummyModuleDataTransparent.Key.Key) {
                        elR = elR0R;
                        bR0 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.ExtensionToTheLeft, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, true, ignoreChildModuleColors);
                    }
                    elR = elR0E;
                    cR0 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.ExtensionToTheRight, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, true, ignoreChildModuleColors);

                    visualRowNumber = childYPos;
                }
                // After the band, a separator technic row of width + 3 is inserted at the next
                // visual row.
                ++visualRowNumber;
                P.InsertTechnicRow(P.currentModuleData, -1, offsetForRowNumber + 3, new SymbolId[] { (SymbolId)0x0A03 }, (SymbolId)61, new SymbolId[] { (SymbolId)1, (SymbolId)1 }, visualRowNumber);

                bool aR1 = true, bR1 = true, cR1 = true, dR1 = true;
                for (int i = 0; middleRowUsed && i < 9999 && (aR1 || bR1 || cR1 || dR1); ++i) {
                    int childYPos = visualRowNumber;
                    ElementInsertData elR = elR1S;
                    // The middle band passes !treatAsJacGenerator where the other bands pass true.
                    // In Jacquard-generator mode, RepeatB is added with ExtensionToBothSides;
                    // otherwise cR1 is cleared so it does not extend the loop.
                    aR1 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.Primary, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, !treatAsJacGenerator, ignoreChildModuleColors);
                    if (metaData.childKeys[xR1R].Key != P.dummyModuleDataTransparent.Key.Key) {
                        elR = elR1R;
                        bR1 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.ExtensionToTheLeft, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, !treatAsJacGenerator, ignoreChildModuleColors);
                        cR1 = false;
                        if (treatAsJacGenerator) {
                            elR = elR1RB;
                            cR1 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.ExtensionToBothSides, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, !treatAsJacGenerator, ignoreChildModuleColors);
                        }
                    }
                    elR = elR1E;
                    dR1 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.ExtensionToTheRight, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, !treatAsJacGenerator, ignoreChildModuleColors);

                    visualRowNumber = childYPos;
                }
                // The same separator row follows the middle band, even when the band was unused.
                ++visualRowNumber;
                P.InsertTechnicRow(P.currentModuleData, -1, offsetForRowNumber + 3, new SymbolId[] { (SymbolId)0x0A03 }, (SymbolId)61, new SymbolId[] { (SymbolId)1, (SymbolId)1 }, visualRowNumber);

                bool eR2 = true;
                bool fR2 = true;
                bool gR2 = true;
                for (int i = 0; upperRowUsed && i < 9999 && (eR2 || fR2 || gR2); ++i) {
                    int childYPos = visualRowNumber;
                    ElementInsertData elR = elR2S;
                    eR2 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.Primary, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, true, ignoreChildModuleColors);
                    if (metaData.childKeys[xR2R].Key != P.dummyModuleDataTransparent.Key.Key) {
                        elR = elR2R;
                        fR2 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.ExtensionToTheLeft, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, true, ignoreChildModuleColors);
                    }
                    elR = elR2E;
                    gR2 = P.AddPreconditionModuleWithKeInsert(i, elR.ModuleInsertPositionX, visualRowNumber, elR.InsertPositionYInKnitRow, elR.KnitElement, offsetForRowNumber, ref childYPos, NeedleRangeMark.ExtensionToTheRight, elR.LeftDeltaX > 0 ? elR.LeftDeltaX : 0, elR.RightDeltaX > 0 ? elR.RightDeltaX : 0, elR.LeftDeltaX < 0 ? -elR.LeftDeltaX : 0, elR.RightDeltaX < 0 ? -elR.RightDeltaX : 0, true, ignoreChildModuleColors);

                    visualRowNumber = childYPos;
                }

                // Undoes the earlier sign flip and racking swap. Values that were missing stay 0
                // rather than null.
                if (mirrorFormSymbols) {
                    // revert meta data changes done earlier on
                    Swap(ref metaData.attributes.attribMaxRackingToTheLeft, ref metaData.attributes.attribMaxRackingToTheRight);
                    elR0E.MetaData.attributes.attribGenericValue1 = -elR0E.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR0R.MetaData.attributes.attribGenericValue1 = -elR0R.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR0S.MetaData.attributes.attribGenericValue1 = -elR0S.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR2E.MetaData.attributes.attribGenericValue1 = -elR2E.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR2R.MetaData.attributes.attribGenericValue1 = -elR2R.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR2S.MetaData.attributes.attribGenericValue1 = -elR2S.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR1S.MetaData.attributes.attribGenericValue1 = -elR1S.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR1R.MetaData.attributes.attribGenericValue1 = -elR1R.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR1RB.MetaData.attributes.attribGenericValue1 = -elR1RB.MetaData.attributes.attribGenericValue1 ?? 0;
                    elR1E.MetaData.attributes.attribGenericValue1 = -elR1E.MetaData.attributes.attribGenericValue1 ?? 0;
                }

                // A closing technic row three cells wide follows the upper band.
                ++visualRowNumber;
                P.InsertTechnicRow(P.currentModuleData, -1, 3, new SymbolId[] { (SymbolId)1 }, (SymbolId)1, new SymbolId[] { (SymbolId)1, (SymbolId)1 }, visualRowNumber);
            }

        }
	}
}
