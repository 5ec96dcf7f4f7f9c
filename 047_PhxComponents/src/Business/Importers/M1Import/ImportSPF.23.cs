/*
 * Builds jacquard modules during import and writes jacquard table patterns into the imported
 * pattern. ProcessKeJaquardModuleDir creates a new module in the parent's currentModuleData and
 * appends each child knitting element four times, plain and with the picture side changed, and the
 * second pair is widened to 1x1 unless the parent directory is 1x1. Each copy is wrapped in
 * technic rows by AddJaquardModuleWithSearchRow. InsertAllJaquardsIntoPattern clears the cells
 * holding jacquard module keys, draws the matching jacquard table items into those cells, and
 * groups the table keys by CA key. CombineJacquards then merges table items with equal attributes.
 * All processors read and write the importer's shared state through P, and currentModuleData must
 * be set before rows are appended to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Technic;

namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        #region ProcessorKeJaquard
        /// <summary>
        /// This class processes Jaquard KE with sub-KEs
        /// </summary>
        private partial class ProcessorKeJaquard
        {
            public ProcessorKeJaquard(ImportSPF parendObj)
            {
                this.P = parendObj;
            }

            /// <summary>
            /// The owning importer, whose current module, current state data, metadata dictionaries
            /// and row helpers this processor uses and changes.
            /// </summary>
            private ImportSPF P { get; set; }

            /// <summary>
            /// Create a new clone with changes, if necessary
            /// </summary>
            /// <param name="ke"></param>
            /// <param name="metaData"></param>
            /// <param name="clonedKe"></param>
            /// <param name="clonedMetaData"></param>
            /// <param name="bChangePictureSide"></param>
            /// <param name="bTranslateTo1x1"></param>
            void CreateClonedJaquardKe(IModuleData ke, ImportSPF.ImportedKnittingElementMetaData metaData, out IModuleData clonedKe, out ImportedKnittingElementMetaData clonedMetaData, bool bChangePictureSide, bool bTranslateTo1x1)
            {
                // Both the element and its metadata are cloned, so changing the side or widening
                // never alters the imported original or its attributes.
                clonedKe = ke.PhxClone();
                clonedMetaData = metaData.PhxClone();
                // A fresh key keeps the clone from sharing the original element's key.
                clonedKe.Key = new KeKey16();

                if (bTranslateTo1x1)
                {
                    // Doubles the needle count, so every original needle gets a pair of needles
                    // that the loops below fill.
                    clonedKe.StateData.AddNeedles(clonedKe.StateData.NrOfNeedles);
                }

                // Flips the back-on-rear flag only when it is present and the side changes: 0
                // becomes 1 and any other value becomes 0. A missing flag stays missing.
                if (clonedMetaData.attributes.attribJacGenBackOnRearNb.HasValue & bChangePictureSide)
                {
                    clonedMetaData.attributes.attribJacGenBackOnRearNb = (clonedMetaData.attributes.attribJacGenBackOnRearNb == 0) ? 1 : 0;
                }

                // Each row's needle actions and stitch-length indices are taken as writeable data,
                // changed in place, and written back with Set before the next row.
                foreach (var r in clonedKe.StateData.Rows)
                {
                    var naFrontRw = r.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.ST_FRONT).GetWriteable();
                    var naRearRw = r.GetOrDefault<INeedleDataNeedleAction>(NeedleDataKind.ST_REAR).GetWriteable();
                    var slFrontRw = r.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexFront).GetWriteable();
                    var slRearRw = r.GetOrDefault<INeedleDataStitchLengthIndex>(NeedleDataKind.StitchLengthIndexRear).GetWriteable();

                    if (!r.IsDesignRow)
                    {
                        // The filler action for the unused bed of each widened needle pair: knit
                        // rows get KnitDefaultMountNextRow and other non-design rows get
                        // KnitDefaultCastoff.
                        var knitSymbol = (NeedleActionId)(r.IsKnitRow ? (byte)NeedleActionId.KnitDefaultMountNextRow : (byte)NeedleActionId.KnitDefaultCastoff);
                        
                        // keep always rear   R Zz  F_
                        // keep always front  R _z  F z_
                        // pattern mirrored  R zZ  F Zz

                        // In jac table the data is stored 1x2, that means to do background and front, we have to duplicate each needle and
                        // set alternate front action
                        if (bTranslateTo1x1)
                        {
                            // Walks from the right end two needles at a time. Sources at i/2 stay
                            // below the write positions, so they are read before being
                            // overwritten. The walk needs an even width, which the doubling gives.
                            // Example with width 4, rear [A,B] and front [C,D]: rear becomes
                            // [k,A,k,B] and front becomes [C,k,D,k], where k is knitSymbol.
                            for (int i = naFrontRw.Length - 1; i >= 0; i -= 2)
                            {
                                naRearRw[i] = naRearRw[i / 2];
                                naRearRw[i - 1] = knitSymbol;

                                naFrontRw[i] = knitSymbol;
                                naFrontRw[i - 1] = naFrontRw[i / 2];
                            }
                        }

                        if (bChangePictureSide)
                        {
                            // Changing the picture side swaps the front and rear needle action and
                            // the stitch-length index at every needle of the row.
                            for (int i = 0; i < naFrontRw.Length; i++)
                            {
                                var fKA = naFrontRw[i];
                                var rKA = naRearRw[i];

                                // other version: if (fKA == NeedleActionId.SM_SLIP_FRONT)
                                // other version: {
                                    // other version: fKA = NeedleActionId.SM_SLIP_REAR;
                                // other version: }
                                // other version: else if (fKA == NeedleActionId.SM_SLIP_REAR)
                                // other version: {
                                    // other version: fKA = NeedleActionId.SM_SLIP_FRONT;
                                // other version: }

                                // other version: if (rKA == NeedleActionId.SM_SLIP_FRONT)
                                // other version: {
                                    // other version: rKA = NeedleActionId.SM_SLIP_REAR;
                                // other version: }
                                // other version: else if (rKA == NeedleActionId.SM_SLIP_REAR)
                                // other version: {
                                    // other version: rKA = NeedleActionId.SM_SLIP_FRONT;
                                // other version: }

                                naFrontRw[i] = rKA;
                                naRearRw[i] = fKA;   

                                // swap sl front and rear
                                var st = slFrontRw[i];
                                slFrontRw[i] = slRearRw[i];
                                slRearRw[i] = st;
                            }
                        }

                        r.Set(NeedleDataKind.ST_FRONT, naFrontRw);
                        r.Set(NeedleDataKind.ST_REAR, naRearRw);
                        r.Set(NeedleDataKind.StitchLengthIndexFront, slFrontRw);
                        r.Set(NeedleDataKind.StitchLengthIndexRear, slRearRw);

                        // The control stitch-length keys, auto and transparent flags follow the
                        // needle stitch lengths: they are swapped only when the picture side
                        // changes, not when the clone is only widened to 1x1.
                        if (bChangePictureSide)
                        {
                            // Works like the needle swap, but on the row's control stitch-length
                            // front and rear entries, exchanging key, auto flag and transparent
                            // flag.
                            var ccslFrontRw = r.GetOrDefault<IControlDataStitchLengthFront>(ControlDataKind.StitchLengthFront).GetWriteable();
                            var ccslRearRw = r.GetOrDefault<IControlDataStitchLengthRear>(ControlDataKind.StitchLengthRear).GetWriteable();

                            var keyslFront = ccslFrontRw.Key;
                            var isautoFront = ccslFrontRw.IsAuto;
                            var istransparentFront = ccslFrontRw.IsTransparent;

                            var keyslRear = ccslRearRw.Key;
                            var isautoRear = ccslRearRw.IsAuto;
                            var istransparentRear = ccslRearRw.IsTransparent;

                            // An absent key on one side arrives on the other side as a default
                            // Key16, not as an absent value.
                            ccslFrontRw.SetKey(keyslRear.HasValue ? keyslRear.Value : new Key16());
                            ccslRearRw.SetKey(keyslFront.HasValue ? keyslFront.Value : new Key16());

                            ccslFrontRw.IsAuto = isautoRear;
                            ccslFrontRw.IsTransparent = istransparentRear;

                            ccslRearRw.IsAuto = isautoFront;
                            ccslRearRw.IsTransparent = istransparentFront;

                            r.Set(ControlDataKind.StitchLengthFront, ccslFrontRw);
                            r.Set(ControlDataKind.StitchLengthRear, ccslRearRw);
                        }
                    }
                    else // design row
                    {
                        // Design rows carry symbols instead of needle actions, so only the
                        // SymbolId data is widened or mirrored here.
                        var symbolIdRw = r.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();

                        // do 1x2
                        if (bTranslateTo1x1)
                        {
                            // Same backward pairing as for needle actions: each original symbol
                            // moves to the even needle and SLIP_3X3 goes to the odd needle after
                            // it. For example [S,T] widened to 4 becomes [S,SLIP_3X3,T,SLIP_3X3].
                            for (int i = symbolIdRw.Length - 1; i >= 0; i -= 2)
                            {
                                ((INeedleDataSymbolIdRw) symbolIdRw)[i]     = SymbolId.SLIP_3X3;
                                ((INeedleDataSymbolIdRw) symbolIdRw)[i - 1] = symbolIdRw[i / 2];
                            }
                        }

                        // mirror symbolIds
                        if (bChangePictureSide)
                        {
                            for (int i = 0; i < symbolIdRw.Length; i++)
                            {
                                // Only symbols found in lookupMirrorJaquardSymbolIds are replaced
                                // by their mirror symbol. All others are kept unchanged.
                                if (lookupMirrorJaquardSymbolIds.ContainsKey(symbolIdRw[i]))
                                {
                                    ((INeedleDataSymbolIdRw)symbolIdRw)[i] = lookupMirrorJaquardSymbolIds[symbolIdRw[i]];
                                }
                            }
                        }
                        r.SetEx(NeedleDataKind.SymbolId, symbolIdRw, true);
                    }
                }
            }

            /// <summary>
            /// recursively process back and front layer of all children
            /// </summary>
            /// <param name="d"></param>
            internal void ProcessKeJaquardModuleDir(ImportedDirMetaData d)
            {
                // Running visual row number, passed by ref so every appended technic and child row
                // continues the same numbering.
                int
                    visualRowNumber = 0;

                // True when the parent-is-1x1 attribute is missing or 0. Only then are the second
                // two child passes widened to 1x1.
                bool
                    izNotParentSingleLyr = d.attributes.attribParentDirIs1x1.GetValueOrDefault(0) == 0;

                // The module becomes the shared currentModuleData, which ProcessKeJaquardModule
                // and AddJaquardModuleWithSearchRow append rows to until it is added to the
                // collection below.
                P.currentModuleData = P.patternCollection.PatternProject.ModuleCollection.CreateModule(d.ModuleType);
                P.currentModuleData.Create(d.guid, 12, 1, default(KnittingTechnology));

                P.currentModuleData.ModuleSubType = d.ModuleSubType;
                P.currentModuleData.Key = d.keyInPattern;
                P.currentModuleData.MetaData.Name = d.name;
                // Clears the change tracking of the freshly set-up module before any rows are
                // appended.
                P.currentModuleData.StateData.ResetChanges();

                visualRowNumber++;
                // The first pass adds each child unchanged, because with both flags false no clone
                // is made.
                foreach (var childKeKey16 in d.listChildContainerKeys)
                {
                    ProcessKeJaquardModule(childKeKey16, ref visualRowNumber, false, false);
                }
                // The second pass adds a side-changed clone of each child.
                foreach (var childKeKey16 in d.listChildContainerKeys)
                {
                    ProcessKeJaquardModule(childKeKey16, ref visualRowNumber, true, false);
                }
                // A short dash row separates the first two passes from the last two. It also
                // becomes the first row of the design region below.
                P.AddTechnicRow(P.currentModuleData, 3, new[] { SymbolId.DASH }, SymbolId.DASH, new[] { SymbolId.DASH }, visualRowNumber);

                var sraRowOfLayer = P.currentModuleData.StateData.GetRowByIndex(P.currentModuleData.StateData.NrOfRows - 1).RowId;

                // The third and fourth passes repeat the first two and widen the clones to 1x1
                // when the parent is not 1x1.
                foreach (var childKeKey16 in d.listChildContainerKeys)
                {
                    ProcessKeJaquardModule(childKeKey16, ref visualRowNumber, false, izNotParentSingleLyr);
                }
                foreach (var childKeKey16 in d.listChildContainerKeys)
                {
                    ProcessKeJaquardModule(childKeKey16, ref visualRowNumber, true, izNotParentSingleLyr);
                }

                // The last row after all four passes closes the region.
                var emaRowOfLayer = P.currentModuleData.StateData.GetRowByIndex(P.currentModuleData.StateData.NrOfRows - 1).RowId;

                // Only the rows from the separator row to the end are marked for use in design, so
                // the first two passes lie outside this region.
                P.currentModuleData.StateData.AddRegion(sraRowOfLayer, emaRowOfLayer).RegionKind = ModuleRegionKind.UseInDesign;

                P.patternCollection.PatternProject.ModuleCollection.AddModule(P.currentModuleData);
                // Clearing the shared reference ends the build. A later call to
                // AddJaquardModuleWithSearchRow needs a new module set first.
                P.currentModuleData = null;
            }


            /// <summary>
            /// recursively process back and front layer
            /// </summary>
            /// <param name="ke"></param>
            /// <param name="visualRowNumber"></param>
            /// <param name="bChangePictureSide"></param>
            /// <param name="bTranslateTo1x1"></param>
            private void ProcessKeJaquardModule(KeKey16 ke, ref int visualRowNumber, bool bChangePictureSide, bool bTranslateTo1x1)
            {
                // Resolves the child key to the module hosting its region in the current state
                // data.
                IModuleData ke2 = P.currentStateData.FindModulesDataPresenter().GetModuleRegionHost(ke.UnFlaggedKey).Module;

                ImportedKnittingElementMetaData keMetaData = null;
                P.listImportedKnittingElementMetaData.TryGetValue(ke.UnFlaggedKey, out keMetaData);
                // A child without imported metadata is skipped: no rows are added and
                // visualRowNumber is left unchanged.
                if (keMetaData == null)
                {
                    return;
                }

                // A clone is made only when some change is requested, so the unchanged pass
                // inserts the hosted module itself.
                if (bChangePictureSide | bTranslateTo1x1)
                {
                    CreateClonedJaquardKe(ke2, keMetaData, out ke2, out keMetaData, bChangePictureSide, bTranslateTo1x1);
                }
                // Children are always inserted with no extra left or right segments.
                AddJaquardModuleWithSearchRow(ke2, ref visualRowNumber, 0, 0, keMetaData);
            }

            /// <summary>
            /// Create all the needleActions in the pattern
            /// </summary>
            /// <param name="dictUsedJacTableEntrysProCa"></param>
            /// <returns></returns>
            internal bool InsertAllJaquardsIntoPattern(out Dictionary<Key16, HashSet<Key16>> dictUsedJacTableEntrysProCa)
            {
                // Maps each CA control key to the set of jacquard table keys drawn in rows with
                // that CA key. It is returned even when the method fails early, and is then empty.
                dictUsedJacTableEntrysProCa = new Dictionary<Key16, HashSet<Key16>>();
                ICreateDesignJacquard createDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();

                // Design state data takes its jacquard table from the pattern collection's
                // project. Pattern-element state data takes it from its own project. Any other
                // state data makes the method return false.
                IDesignStateData currentDesignStateData = P.currentStateData as IDesignStateData;

                ITableRefJacquard jaquardTable = null;
                ImportedJaquardMetaData jaquardMetaData = null;
                KeKey16 searchJaquardModule = new KeKey16();
                BitArray[] jacArea;
                List<INeedleDataKeKeyRw> listKeToProcess;

                if (currentDesignStateData != null)
                {
                    createDesignJacquard.Init(currentDesignStateData);
                    jaquardTable = P.patternCollection.PatternProject.TableJacquard;
                }
                else
                {
                    IPatternElementStateData currentKeStateData = P.currentStateData as IPatternElementStateData;
                    if (currentKeStateData != null)
                    {
                        createDesignJacquard.Init(currentKeStateData);
                        jaquardTable = P.currentStateData.PatternProject.TableJacquard;
                    } 
                    else
                    {
                        return false;
                    }
                }

                if (jaquardTable == null)
                {
                    return false;
                }

                // One bit per needle and row marks where the current table item is drawn. It is
                // fully cleared row by row for every table key.
                jacArea = new BitArray[P.currentStateData.NrOfRows];
                for (int krowIdx = 0; krowIdx < P.currentStateData.NrOfRows; krowIdx++)
                {
                    jacArea[krowIdx] = new BitArray(P.currentStateData.NrOfNeedles, false);
                }

                // get all knitroes into a listKeToProcess
                listKeToProcess = new List<INeedleDataKeKeyRw>();
                // Gathers each row's writeable KeKey data once before the table loop. The needle
                // scan below compares against these entries.
                for (int krowIdx = 0; krowIdx < P.currentStateData.NrOfRows; krowIdx++)
                {
                    INeedleDataKeKeyRw rowKeRw;

                    var keKeRwRowIdx = P.currentStateData.GetRowByIndex(krowIdx).GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();
                    rowKeRw = keKeRwRowIdx;

                    listKeToProcess.Add(rowKeRw);
                }

                // Each jacquard table key is handled on its own: its cells are found, cleared and
                // then drawn in one step.
                foreach (var mJacKey in jaquardTable.Keys)
                {
                    bool keyFound = false;

                    for (int krowIdx = 0; krowIdx < P.currentStateData.NrOfRows; krowIdx++)
                    {
                        jacArea[krowIdx].SetAll(false);

                        // Without imported metadata for the table key, rows are only cleared.
                        // keyFound stays false and nothing is drawn for that key.
                        if (P.listImportedJaquardMetaData.TryGetValue(mJacKey, out jaquardMetaData))
                        {
                            searchJaquardModule.Key = jaquardMetaData.m1JaquardModuleId.Key;

                            var curRowData = P.currentStateData.GetRowByIndex(krowIdx);
                            var rky = curRowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey);

                            // The row-level Contains check skips the per-needle scan for rows that
                            // do not hold the searched module key.
                            if (rky.Contains(searchJaquardModule))
                            {
                                var rOffX = curRowData.GetOrDefault<INeedleDataKeOffsetX>(NeedleDataKind.KeOffsetX).GetWriteable();
                                var rOffY = curRowData.GetOrDefault<INeedleDataKeOffsetY>(NeedleDataKind.KeOffsetY).GetWriteable();
                                var rSmbId = curRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                                var rKeKe = (INeedleDataKeKeyRw)curRowData.GetOrDefault<INeedleDataKeKey>(NeedleDataKind.KeKey).GetWriteable();

                                var rKyRw = listKeToProcess[krowIdx];

                                for (int needleIdx = 0; needleIdx < rKyRw.Length; needleIdx++)
                                {
                                    if (rKyRw[needleIdx].Key == searchJaquardModule.Key)
                                    {
                                        keyFound = true;
                                        jacArea[krowIdx][needleIdx] = true;

                                        // The module key, both offsets and the symbol are cleared
                                        // at each matched needle, so the drawn jacquard replaces
                                        // the element there.
                                        rKeKe.SetEmptyAt(needleIdx);
                                        rOffX.SetEmptyAt(needleIdx);
                                        rOffY.SetEmptyAt(needleIdx);
                                        rSmbId.SetEmptyAt(needleIdx);
                                    }
                                }

                                // The changed needle data is written back to the row before its CA
                                // key is read.
                                curRowData.Set(NeedleDataKind.KeKey, rKeKe);
                                curRowData.Set(NeedleDataKind.KeOffsetX, rOffX);
                                curRowData.Set(NeedleDataKind.KeOffsetY, rOffY);
                                curRowData.SetEx(NeedleDataKind.SymbolId, rSmbId, true);

                                // Rows without a CA key still get drawn, but they are not recorded
                                // in the grouping dictionary.
                                var caRw = curRowData.GetOrDefault<IControlDataCA>(ControlDataKind.CA);

                                // find jac table keys with same CA keys, so they can be combined later.
                                if (caRw.Key.HasValue)
                                {
                                    if (!dictUsedJacTableEntrysProCa.ContainsKey(caRw.Key.Value))
                                    {
                                        dictUsedJacTableEntrysProCa.Add(caRw.Key.Value, new HashSet<Key16>());
                                    }

                                    if (!dictUsedJacTableEntrysProCa[caRw.Key.Value].Contains(mJacKey))
                                    {
                                        dictUsedJacTableEntrysProCa[caRw.Key.Value].Add(mJacKey);
                                    }
                                }
                            }
                        }
                    }

                    // Drawing happens only if at least one needle matched. It uses the whole
                    // marked area for this table key at once.
                    if (keyFound)
                    {
                        createDesignJacquard.JacquardArea = jacArea;
                        var TableItem = jaquardTable[mJacKey];
                        createDesignJacquard.DrawJacquardToWorkingArea(TableItem, false);
                    }
                }

                // True means the table was processed, even if no key matched anywhere.
                return true;
            }

            /// <summary>
            /// Insert the Jac Ke to the pattern, so we want to wind
            /// </summary>
            /// <param name="childKe"></param>
            /// <param name="visualRowNumber"></param>
            /// <param name="leftAddSegmentCount"></param>
            /// <param name="rightAddSegmentCount"></param>
            /// <param name="keMetaData"></param>
            internal void AddJaquardModuleWithSearchRow(IModuleData childKe, ref int visualRowNumber, int leftAddSegmentCount, int rightAddSegmentCount, ImportedKnittingElementMetaData keMetaData)
            {
                // Relief is on when the relief attribute is present and not 0. One of the counted
                // colors is then the relief color, so it is taken off the color count.
                bool izTableRelief = keMetaData.attributes.attribJacTableIsRelief.GetValueOrDefault(0) != 0;
                int iznrOfColorsInTable = keMetaData.attributes.attribJacGenCountColors.GetValueOrDefault(0) - (izTableRelief ? 1 : 0);
                // The color count is never below 1, which keeps the per-needle color division
                // below valid even when the attribute is missing.
                if (iznrOfColorsInTable <= 1)
                {
                    iznrOfColorsInTable = 1;
                }

                // A fixed combination of needle data kinds copied for non-design rows. Design rows
                // copy only SymbolId.
                var copyRowData = (NeedleDataKind)268436446L;
                // Every control data kind is copied for every inserted row.
                var copyControlRowData = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));

                IKEInsert insert = DependencyInjectionFactory.GetInstance<IKEInsert>();
                insert.UseTransparency = true;

                // The start symbol of the first header row depends on whether the back-on-rear
                // attribute is set and not 0.
                SymbolId jacquardStartenID = (SymbolId)(keMetaData.attributes.attribJacGenBackOnRearNb.GetValueOrDefault(0) != 0 ? SymbolId.DESIGN_KAT02_4 : SymbolId.DESIGN_KAT02_5);
                
                visualRowNumber++;
                // Three header rows are 3 positions wider than the child plus its extra segments.
                // The closing row at the end has no such extra width.
                P.AddTechnicRow(P.currentModuleData, childKe.StateData.NrOfNeedles + leftAddSegmentCount + rightAddSegmentCount + 3, new[] { SymbolId.DESIGN_KAT02_3, jacquardStartenID }, SymbolId.DASH, new[] { SymbolId.DASH }, visualRowNumber);

                visualRowNumber++;
                P.AddTechnicRow(P.currentModuleData, childKe.StateData.NrOfNeedles + leftAddSegmentCount + rightAddSegmentCount + 3, new[] { SymbolId.JNA_FB1F }, SymbolId.HORIZONTAL_DASH, new[] { SymbolId.JNA_FB1R, SymbolId.DASH }, visualRowNumber);

                visualRowNumber++;
                // This color row shows which table color maps to which needle range. Its row id is
                // used below to set symbols and colors.
                var colorRowId = P.AddTechnicRow(P.currentModuleData, childKe.StateData.NrOfNeedles + leftAddSegmentCount + rightAddSegmentCount + 3, new[] { SymbolId.JNA_BTF1 }, SymbolId.DASH, new[] { SymbolId.DASH, SymbolId.DASH }, visualRowNumber);

                for (int i = 0; i < childKe.StateData.NrOfNeedles; ++i)
                {
                    // Spreads the colors evenly over the needles by integer division. With 10
                    // needles and 3 colors, needles 0-3 get 0, needles 4-6 get 1 and needles 7-9
                    // get 2.
                    int colorIdx = i * iznrOfColorsInTable / childKe.StateData.NrOfNeedles;
                    // With relief, the last color range gets the RELIEF symbol and color index 9
                    // instead of its own index.
                    if (izTableRelief && colorIdx == iznrOfColorsInTable - 1)
                    {
                        P.SetSymbolId(colorRowId, SymbolId.RELIEF, i + 1, 1);
                        colorIdx = 9;
                    }
                    // Indices above 9 get no color. Color keys are made from 255 and 201 plus the
                    // index, so 201 to 210 are used. Needle i is written at position i+1.
                    if (colorIdx <= 9)
                    {
                        P.SetRowColor(colorRowId, ColorTableKeyExtension.CreateColorKey(new Key16(), 255, (ushort)(colorIdx + 201)), i + 1, 1);
                    }
                }

                // Index of the color row. Child row n is inserted at anchor + n + 1, which matches
                // the rows appended one per loop pass.
                int onehighRowAnchor = P.currentModuleData.StateData.NrOfRows - 1;


                visualRowNumber++;
                // Counts knit rows since the last design row, so consecutive knit rows take colors
                // 201, 202 and onward, up to 9 colors or the table's color count.
                int colorIdIterator = 0;
                for (int iRowIdx = 0; iRowIdx < childKe.StateData.NrOfRows; ++iRowIdx)
                {
                    var symbolId = SymbolId.JACKICEK;

                    // A new visual row number starts only where the child's own visual row number
                    // changes, so child rows that share a visual row keep sharing it.
                    if ((iRowIdx > 0) && (childKe.StateData.GetRowByIndex(iRowIdx - 1).VisualRowNumber != childKe.StateData.GetRowByIndex(iRowIdx).VisualRowNumber))
                    {
                        visualRowNumber++;
                    }

                    NeedleDataKind currentCopyRowData = copyRowData;

                    // A design row restarts the color sequence, so the knit rows after it begin
                    // again at the first color.
                    if (childKe.StateData.GetRowByIndex(iRowIdx).IsDesignRow)
                    {
                        colorIdIterator = 0;
                        currentCopyRowData = NeedleDataKind.SymbolId;
                        symbolId = SymbolId.DESIGN;
                    }
                    else
                    {
                        symbolId = SymbolId.KNITD;
                    }

                    var adaptedRowData = P.InsertTechnicRow(P.currentModuleData, -1, childKe.StateData.NrOfNeedles + leftAddSegmentCount + rightAddSegmentCount + 3, new[] { symbolId }, SymbolId.BLANK, new[] { SymbolId.DASH, SymbolId.DASH }, visualRowNumber, true);

                
                    // The insert color comes from the color table under the same key as in the
                    // color row. Past the last usable color, insert.Color keeps its previous value
                    // and the copy mask is narrowed.
                    if ((colorIdIterator < 9) && (colorIdIterator < iznrOfColorsInTable)) 
                    {
                        insert.Color = ((ITableItemRefBase) P.patternCollection.PatternProject.TableColor[ColorTableKeyExtension.CreateColorKey(255, (ushort) (colorIdIterator + 201))]).Key;
                    }
                    else
                    {
                        // color needs to be copied, so remove flag...
                        currentCopyRowData &= ~(NeedleDataKind)6L;
                    }

                    // Copies one child row into the module. Needle 0 of the child lands at column
                    // leftAddSegmentCount + 1, matching the i+1 positions of the color row.
                    insert.InsertTo(childKe.StateData, P.currentModuleData.StateData, new Position<int>(0, iRowIdx), new Position<int>(leftAddSegmentCount + 1, onehighRowAnchor + iRowIdx + 1), childKe.StateData.NrOfNeedles, 1, currentCopyRowData, false, false, EdgingType.Exact, false);
                    // A design row takes its control data from the next child row when there is
                    // one. The last row, and every knit row, uses its own.
                    insert.InsertControlDataTo(childKe.StateData, P.currentModuleData.StateData, childKe.StateData.GetRowByIndex(iRowIdx).IsDesignRow && (iRowIdx + 1 < childKe.StateData.NrOfRows) ? iRowIdx + 1 : iRowIdx, onehighRowAnchor + iRowIdx + 1, copyControlRowData, false, true, false, false);

                    if (childKe.StateData.GetRowByIndex(iRowIdx).IsDesignRow)
                    {
                        adaptedRowData.IsDesignRow = true;
                    }

                    // The color counter stops at 9 and does not move on design rows.
                    if ((colorIdIterator < 9) && (!childKe.StateData.GetRowByIndex(iRowIdx).IsDesignRow))
                    {
                        colorIdIterator++;
                    }

                }

                visualRowNumber++;
                // A closing dash row ends the block for this child.
                P.AddTechnicRow(P.currentModuleData, childKe.StateData.NrOfNeedles + leftAddSegmentCount + rightAddSegmentCount, new[] { SymbolId.DASH }, SymbolId.DASH, new[] { SymbolId.DASH }, visualRowNumber);
            }

            /// <summary>
            /// Combine all Jacquard table items that have the same attributes
            /// </summary>
            internal void CombineJacquards()
            {
                // combine jacquard elements
                IDesignStateData currentDesignStateData = P.currentStateData as IDesignStateData;
                // Combining always uses the pattern collection's jacquard table, whatever kind the
                // current state data is.
                ITableRefJacquard jaquardTable = P.patternCollection.PatternProject.TableJacquard;

                ICreateDesignJacquard createDesignJacquard = DependencyInjectionFactory.GetInstance<ICreateDesignJacquard>();
                createDesignJacquard.Init(currentDesignStateData);

                // The keys are copied to an array first, so the table can change while the loop
                // runs. The ContainsKey check then skips keys that are no longer present.
                foreach (var prcKeyPair in jaquardTable.Keys.ToArray())
                {
                    if (jaquardTable.ContainsKey(prcKeyPair))
                    {
                        var mItem = jaquardTable[prcKeyPair];
                        var findMatchArray = createDesignJacquard.FindTableItemsWithSameAttributes(mItem, jaquardTable).ToArray();

                        // Only a match set with more than one item is combined. All keys in the
                        // set are passed together.
                        if (findMatchArray.Length > 1)
                        {
                            var mJKeyColl = from a in findMatchArray select a.Key;
                            createDesignJacquard.CombineJacquards(mJKeyColl, true, null);
                        }
                    }
                }
            }
        }
        #endregion

        #region ProcessorProtectionRowWithComb
        /// <summary>
        /// This class processes protection row with one comb only.
        /// </summary>
        private class ProcessorProtectionRowWithComb
        {
            public ProcessorProtectionRowWithComb(ImportSPF parendObj)
            {
                this.P = parendObj;
            }

            private ImportSPF P { get; set; }

            /// <summary>
            /// Process a protection row with comb
            /// </summary>
            /// <param name="m"></param>
            internal void ProcessProtectionRowWithComb(ImportedKnittingElementMetaData m)
            {
                // Resolves the element's key to the module hosting its region in the current state
                // data.
                IModuleData keData = P.currentStateData.FindModulesDataPresenter().GetModuleRegionHost(m.keyInPattern.UnFlaggedKey).Module;

                // Elements with no needles are left unchanged.
                if (keData.StateData.NrOfNeedles <= 0)
                {
                    return;
                }

                // For 1x1 modules the first region and the active region kind are both set to
                // UseInDesign, so the module's first region is the one used in design. This needs
                // at least one region.
                if (m.is1x1Module)
                {
                    keData.StateData.Regions.FirstOrDefault().RegionKind = ModuleRegionKind.UseInDesign;
                    keData.MetaData.ActiveRegionKind = ModuleRegionKind.UseInDesign;
                }
            }
        }
        #endregion

        #region ProcessorDrawingModule
        /// <summary>
        /// This class processes Drawings
        /// </summary>
        private partial class ProcessorDrawingModule
        {
            public ProcessorDrawingModule(ImportSPF parendObj)
            {
                this.P = parendObj;
            }

            /// <summary>
            /// The owning importer, whose shared import state this processor works with.
            /// </summary>
            private ImportSPF P { get; set; }
        }
        #endregion
    }
}
