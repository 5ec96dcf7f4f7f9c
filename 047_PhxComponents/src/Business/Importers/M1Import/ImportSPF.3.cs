/*
 * Part of the ImportSPF importer that builds two kinds of Form module, border fixation and
 * intarsia binding, from an imported container and its child knitting elements; it also holds a
 * border-colour table pass and an XML post-processing dispatch. Each builder stores a new module
 * in the shared currentModuleData field, appends one block of technic rows per child element, and
 * then runs a symbol-id pass over the finished rows. Only after that pass does it add the module
 * to the collection and set currentModuleData back to null. The order matters because the
 * symbol-id passes read this.currentModuleData rather than their parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml.XPath;
using System.Xml.Linq;
using System.Collections.Concurrent;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using System.Xml.Schema;
using System.Data;
using ActiproSoftware.Windows.Controls.Primitives;
using System.Diagnostics;
using System.Windows.Media.Media3D;
namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF: IImportSPF
    {
        #region Vorberitungsphasen
        private void ProcessBorderColorTable()
        {
            // Only the first single pattern of the first order is looked at; the null-conditional
            // operators give null when there are no orders or no single patterns.
            ISinglePatternData singlePattern = patternCollection.Orders.FirstOrDefault()?.SinglePatterns.FirstOrDefault();

            // The method returns quietly when there is no pattern or the border colour table has
            // no keys, so an empty table is not an error.
            if (singlePattern == null || singlePattern.TableFormBorderColor.Keys.Count() == 0)
                return;

            foreach (var item in singlePattern.TableFormBorderColor)
            {
                var bearbeitungsrichtungexport = item.Direction;
            }
        }
        
        /// <summary>
        /// Dispatches each direct child of node by its element name to the matching table-merge
        /// method; children with any other name are ignored.
        /// </summary>
        private void PostProcess(XElement node)
        {
            // The foreach casts every child node to XElement, so node must contain only element
            // children; a text or comment child makes the cast throw InvalidCastException.
            foreach (XElement nd in node.Nodes())
            {
                switch (nd.Name.ToString())
                {
                    case "TableMergeRelationsWazToBaz":
                        TableMergeBazIntoWaz(nd);
                        break;
                    case "TableMergeRelationsBazToWaz":
                        TableMergeWazIntoBaz(nd);
                        break;
                }
            }
        }
        #endregion
        #region ************** Pattern preparation 
        #region Process ke Border Fixation Element
        /// <summary>
        /// Builds a Form module for a border fixation container from the children at positions 3
        /// and 5. For each child it writes an attribute row, a row switcher, a search row and the
        /// element's own rows, and ends the block with a closing row. The symbol-id pass then marks
        /// rows inside each block.
        /// </summary>
        private void ProcessKeBorderFixation(ImportedContainerMetaData c)
        {
            // Starts at 1 and is incremented before each block's attribute row, so the first
            // attribute row is added with 2; the helpers taking it by ref also move it forward.
            int visualRowDelta = 1;
            IRowData lastInsertedRowData = null;
            currentModuleData = this.patternCollection.PatternProject.ModuleCollection.CreateModule(ModuleTypes.Form);
            // Setup values are written before ResetChanges, so they count as the module's starting
            // state rather than as pending edits.
            currentModuleData.Create(c.destContainerGuid, 1, 1, KnittingTechnology.Manual);

            ((IRegionizedModuleData)currentModuleData).ModuleSubType = c.ModuleSubType;
            ((IRegionizedModuleData)currentModuleData).Key = c.keyUnflaggedInPattern;
            currentModuleData.MetaData.Name = c.name;
            currentModuleData.StateData.ResetChanges();
            
            // SEGMENT_RIGHT is 1; both table entries store it as the AttributeRowId custom
            // metadata of their attribute row.
            const int SEGMENT_LEFT = 0;
            const int SEGMENT_RIGHT = SEGMENT_LEFT + 1;

            // Each entry drives one block. Setting insertSegmentBorder to true makes the search
            // row receive Reserve1 at insertBorderPreconditionAt, and
            // insertSegmentBorderAtLeftSide picks which formula computes that position.
            foreach (var symIds in new[] 
                {
                    new { modulePosInContainer=3, insertSegmentBorder=false, insertSegmentBorderDelta=0, insertSegmentBorderAtLeftSide=false, AttributeRowId=SEGMENT_RIGHT, attribRowIds=new[] { SymbolId.AttrSegmentBorder, SymbolId.AttrBorder_LeftSide } }, 
                    new { modulePosInContainer=5, insertSegmentBorder=false, insertSegmentBorderDelta=0, insertSegmentBorderAtLeftSide=false,  AttributeRowId=SEGMENT_RIGHT, attribRowIds=new[] { SymbolId.AttrSegmentBorder, SymbolId.AttrBorder_RightSide } },
                })
            {
                // These counters start at zero for every block; RecalculateSegmentPositionsInKe
                // may change them through ref before they widen the rows.
                int nrOfLeftNeedleGuts = 0;
                int nrOfMiddleNeedleGuts = 0;
                int insertBorderPreconditionAt = 0;

                ImportedKnittingElementMetaData elementMetaData;
                IModuleData element;
                // c.childKeys must provide an entry at index 5. When the lookup returns false the
                // whole block for that side is skipped, so no rows are added for it.
                if (this.getKnitElementData(c.childKeys[symIds.modulePosInContainer].UnFlaggedKey, out element, out elementMetaData, true, true) == false)
                    continue;

                int correctionNrOfChainsNd = 0;

                // Worked example with no guts, delta or correction: the left-side formula gives 1
                // + 0 + 0 - 0 = 1, and the right-side formula for a 40-needle element gives 40 + 0
                // + 0 - 0 = 40, the first and last needle of the element.
                if (symIds.insertSegmentBorderAtLeftSide)
                    insertBorderPreconditionAt = (1
                        + nrOfLeftNeedleGuts                                                                                // align to the right side  
                        + symIds.insertSegmentBorderDelta                                                                   // add delta for insert
                        - correctionNrOfChainsNd);
                else
                    insertBorderPreconditionAt = element.StateData.NrOfNeedles + nrOfLeftNeedleGuts                         // align to the right side  
                        + symIds.insertSegmentBorderDelta                                                                   // add delta for insert
                        - correctionNrOfChainsNd;

                SymbolId[] attribs = symIds.attribRowIds;

                // Every technic row of the block is this many needles wider than the element plus
                // its guts, for example 40 + 0 + 0 + 3 = 43.
                int extendWatestock = 3;

                // This call runs after insertBorderPreconditionAt is first computed, and it can
                // adjust that position and both gut counts before any row is built.
                this.RecalculateSegmentPositionsInKe(ref insertBorderPreconditionAt, ref nrOfLeftNeedleGuts, ref nrOfMiddleNeedleGuts, element.StateData.NrOfNeedles);

                visualRowDelta++;
                // The symbol-id pass finds a block by its leading symbols: AttrSegmentBorder, then
                // LStopSwitch, then AttrEndLStop. These match the first entries of the arrays
                // passed to these three calls, so reordering those arrays stops the pass from
                // matching.
                this.AddTechnicRow(currentModuleData, element.StateData.NrOfNeedles + nrOfLeftNeedleGuts + nrOfMiddleNeedleGuts + extendWatestock, attribs, SymbolId.FormNonParticipant, new SymbolId[0], visualRowDelta)
                    .MetaData.SetCustomMetaData("AttributeRowId", new CustomMetaDataItem() { Value = symIds.AttributeRowId });

                // just row switcher
                this.AddTechnicRow(currentModuleData, element.StateData.NrOfNeedles + nrOfLeftNeedleGuts + nrOfMiddleNeedleGuts + extendWatestock, new SymbolId[] { SymbolId.LStopSwitch }, SymbolId.FormNonParticipant, new SymbolId[] { SymbolId.FreieZone, SymbolId.FormNonParticipant }, -1);

                // search row
                lastInsertedRowData = this.AddTechnicRow(currentModuleData, element.StateData.NrOfNeedles + nrOfLeftNeedleGuts + nrOfMiddleNeedleGuts + extendWatestock, new SymbolId[] { SymbolId.AttrEndLStop }, SymbolId.FormNonParticipant, null, -1);
                // The colour range passed is 1 and the element width plus guts, leaving out the
                // three extra needles, so a 40-needle element colours up to 40 of the 43
                // positions.
                this.SetRowColor(lastInsertedRowData, searchRowColorKey, 1, element.StateData.NrOfNeedles + nrOfLeftNeedleGuts + nrOfMiddleNeedleGuts);

                if (symIds.insertSegmentBorder)
                {
                    // The writable symbol data is edited here and stored back on the row by SetEx.
                    INeedleDataSymbolIdRw nd2536_rw = lastInsertedRowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();
                    nd2536_rw[insertBorderPreconditionAt] = SymbolId.Reserve1;
                    ImportExtensionFuctions.SetEx(lastInsertedRowData, NeedleDataKind.SymbolId, nd2536_rw, true);
                }

                // Each row of the element is projected into arrays of its S2 colours, S1 colours
                // and symbol ids; the projection is evaluated lazily, row by row, as the loop
                // runs.
                foreach (var preconditonRow in element.StateData.Rows.Select(x =>
                {
                    INeedleDataColorIndex c = x.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorS2);
                    INeedleDataColorIndex f = x.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorS1);
                    SymbolId[] syms = x.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).ToArray();

                    return new
                    {
                        color_s2 = c.ToArray(),
                        color_s1 = f.ToArray(),
                        sym_ids =  syms,
                        attribRowIds = symIds.attribRowIds 
                    };
                })      
                                            )
                {
                    // For every element row a search row is added first and then the modules built
                    // from that same row, and both calls move visualRowDelta forward by ref.
                    this.AddPreconditionModuleSearchRow(
                        ref visualRowDelta
                        , preconditonRow.color_s2
                        , preconditonRow.color_s1
                        , nrOfLeftNeedleGuts, nrOfMiddleNeedleGuts
                        , preconditonRow.sym_ids);
                    
                    this.AddModulesFromPreconditionRowWithKeInsert(ref visualRowDelta, preconditonRow.color_s2, preconditonRow.color_s1, nrOfLeftNeedleGuts, nrOfMiddleNeedleGuts, NeedleRangeMark.NONE, 0, true, true);
                }

                // Each block ends with a closing row of width -1 and no symbols on a fresh visual
                // row.
                ++visualRowDelta;
                this.AddTechnicRow(currentModuleData, -1, new SymbolId[0], SymbolId.FormNonParticipant, new SymbolId[0], visualRowDelta);
            }

            // The symbol pass must run while currentModuleData is still set, and the module is
            // added to the collection only after the rows are final.
            this.ProcessKeBorderFixationSymbolIds(currentModuleData, c);
            this.patternCollection.PatternProject.ModuleCollection.AddModule(currentModuleData);
            currentModuleData = null;
        }

        /// <summary>
        /// Walks the rows of currentModuleData with a state machine that expects, in order, an
        /// AttrSegmentBorder row, an LStopSwitch row, an AttrEndLStop row and an
        /// AttrNeedleAllocationLattice row. It then writes Reserve3 into the first symbol of each
        /// following Header_Footer_Needle__Non_Participant_out row.
        /// </summary>
        private void ProcessKeBorderFixationSymbolIds(IModuleData element, ImportedContainerMetaData c)
        {
            Dictionary<int, AnalysedVisualRowData> analysedVisuRowDatas = new Dictionary<int, AnalysedVisualRowData>();
            this.AnalyseKeVisualRows4ProcessSymbolIds(analysedVisuRowDatas);

            IRowData rowData = null;
            INeedleDataSymbolId nd_symId = null;
            InsertSymIdProcessState processState = InsertSymIdProcessState.ProcessAttribRow;
            for (int i = 0; i < this.currentModuleData.StateData.Rows.Count(); ++i)
            {
                rowData = this.currentModuleData.StateData.GetRowByIndex(i);
                nd_symId = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

                // Rows with fewer than three symbols are skipped without changing state, so they
                // do not break a sequence that is being matched.
                if (nd_symId.Count() < 3)
                    continue;

                switch (processState)
                {
                    case InsertSymIdProcessState.ProcessAttribRow:
                        // search for attribute row
                        if (nd_symId[0] != SymbolId.AttrSegmentBorder)
                            continue;
                        processState = InsertSymIdProcessState.ProcessRepeatRow;
                        break;

                    case InsertSymIdProcessState.ProcessRepeatRow:
                        // search for row switcher
                        if (nd_symId[0] != SymbolId.LStopSwitch)
                        {
                            // Decrementing before continue cancels the loop's ++i, so the same row
                            // is checked again in the reset state. For example, if the row after
                            // LStopSwitch is not AttrEndLStop, that row is retried as a possible
                            // new AttrSegmentBorder row.
                            --i;
                            processState = InsertSymIdProcessState.ProcessAttribRow;
                            continue;
                        }
                        processState = InsertSymIdProcessState.ProcessSearchRow;
                        break;

                    case InsertSymIdProcessState.ProcessSearchRow:
                        // search for searchrow												
                        if (nd_symId[0] != SymbolId.AttrEndLStop)
                        {
                            --i;
                            processState = InsertSymIdProcessState.ProcessAttribRow;
                            continue;
                        }
                        processState = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
                        break;

                    case InsertSymIdProcessState.ProcessNeedleAllocationSearchRow:
                        // search for searchrow last needle allocation
                        if (nd_symId[0] != SymbolId.AttrNeedleAllocationLattice)
                        {
                            --i;
                            processState = InsertSymIdProcessState.ProcessAttribRow;
                            continue;
                        }
                        processState = InsertSymIdProcessState.ProcessAdditionalVisualRows;
                        break;

                    case InsertSymIdProcessState.ProcessAdditionalVisualRows:
                        // search in additional visual rows and insert a symbol
                        INeedleDataSymbolIdRw nd_symId_insert = null;
                        // The dictionary indexer throws KeyNotFoundException for a missing key, so
                        // every row that reaches this state needs an entry for its visual row
                        // number, even before its symbol is checked.
                        AnalysedVisualRowData vrData = analysedVisuRowDatas[rowData.VisualRowNumber];
                        if (nd_symId[0] != SymbolId.Header_Footer_Needle__Non_Participant_out)
                        {
                            // A mismatch falls back only to the lattice state. The row is checked
                            // again as an AttrNeedleAllocationLattice row, and if that also fails
                            // it is checked a third time as an attribute row, so each row is tried
                            // at most three times and the loop always moves on.
                            --i;
                            processState = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
                            continue;
                        }
                        nd_symId_insert = nd_symId.GetWriteable();
                        // The state is left unchanged, so every consecutive out row after the
                        // lattice row receives Reserve3.
                        nd_symId_insert[0] = SymbolId.Reserve3;
                        ImportExtensionFuctions.SetEx(rowData, NeedleDataKind.SymbolId, nd_symId_insert, true);
                        break;

                    default:
                        processState = InsertSymIdProcessState.ProcessAttribRow;
                        break;
                }
            }
        }
        #endregion
        /// <summary>
        /// Builds a Form module for an intarsia binding container from the children at positions 0,
        /// 2, 3, 5, 6 and 8, so c.childKeys must provide index 8. The blocks are laid out as in the
        /// border fixation builder, but no segment positions are recalculated, so the gut counts
        /// stay zero and each row is the element width plus three.
        /// </summary>
        private void ProcessKeIntarsiaBinding(ImportedContainerMetaData c)
        {
            int visualRowDelta = 1;
            IRowData lastInsertedRowData = null;
            currentModuleData = this.patternCollection.PatternProject.ModuleCollection.CreateModule(ModuleTypes.Form);
            currentModuleData.Create(c.destContainerGuid, 1, 1, KnittingTechnology.Manual);

            ((IRegionizedModuleData)currentModuleData).ModuleSubType = c.ModuleSubType;
            ((IRegionizedModuleData)currentModuleData).Key = c.keyUnflaggedInPattern;
            currentModuleData.MetaData.Name = c.name;
            currentModuleData.StateData.ResetChanges();

            // Entries for positions 0 and 2 add the interrupt symbol as a third attribute symbol,
            // positions 6 and 8 add its right-hand form, and positions 3 and 5 add none.
            foreach (var symIds in new[] { 
                new { modulePosInContainer=0, attribRowIds=new[] { SymbolId.AttrSegmentBorder, SymbolId.AttrBorder_LeftSide, SymbolId.Header_Footer_needle_row_non_participant_col_interrupt } },
                new { modulePosInContainer=2, attribRowIds=new[] { SymbolId.AttrSegmentBorder, SymbolId.AttrBorder_RightSide, SymbolId.Header_Footer_needle_row_non_participant_col_interrupt } },
                new { modulePosInContainer=3, attribRowIds=new[] { SymbolId.AttrSegmentBorder, SymbolId.AttrBorder_LeftSide } },
                new { modulePosInContainer=5, attribRowIds=new[] { SymbolId.AttrSegmentBorder, SymbolId.AttrBorder_RightSide } },
                new { modulePosInContainer=6, attribRowIds=new[] { SymbolId.AttrSegmentBorder, SymbolId.AttrBorder_LeftSide, SymbolId.Header_Footer_needle_row_non_participant_col_interrupt_right } },
                new { modulePosInContainer=8, attribRowIds=new[] { SymbolId.AttrSegmentBorder, SymbolId.AttrBorder_RightSide, SymbolId.Header_Footer_needle_row_non_participant_col_interrupt_right } }
            })
            {
                int nrOfLeftNeedleGuts = 0;
                int nrOfMiddleNeedleGuts = 0;

                ImportedKnittingElementMetaData elementMetaData;
                IModuleData element;
                // This call passes false for both flags, whereas the border fixation lookup passes
                // true.
                if (this.getKnitElementData(c.childKeys[symIds.modulePosInContainer].UnFlaggedKey, out element, out elementMetaData, false, false) == false)
                    continue;

                int extendWatestock = 3;

                visualRowDelta++;
                this.AddTechnicRow(currentModuleData, element.StateData.NrOfNeedles + nrOfLeftNeedleGuts + nrOfMiddleNeedleGuts + extendWatestock, symIds.attribRowIds, SymbolId.FormNonParticipant, new SymbolId[0], visualRowDelta);

                // just row switcher
                this.AddTechnicRow(currentModuleData, element.StateData.NrOfNeedles + nrOfLeftNeedleGuts + nrOfMiddleNeedleGuts + extendWatestock, new SymbolId[] { SymbolId.LStopSwitch, SymbolId.FormNonParticipant }, SymbolId.FormNonParticipant, new SymbolId[] { SymbolId.FreieZone, SymbolId.FormNonParticipant }, -1);

                // search row
                lastInsertedRowData = this.AddTechnicRow(currentModuleData, element.StateData.NrOfNeedles + nrOfLeftNeedleGuts + nrOfMiddleNeedleGuts + extendWatestock, new SymbolId[] { SymbolId.AttrEndLStop }, SymbolId.FormNonParticipant, null, -1);
                this.SetRowColor(lastInsertedRowData, searchRowColorKey, 1, element.StateData.NrOfNeedles + nrOfLeftNeedleGuts + nrOfMiddleNeedleGuts);

                // An element that is not a precondition module is added as a whole after the
                // search row; a precondition module instead gets one search row and its modules
                // for each of its rows.
                if (elementMetaData.isPreconditionModule == false)
                {
                    AddNonePreconditionModuleWithSearchRow(element, ref visualRowDelta, nrOfLeftNeedleGuts, nrOfMiddleNeedleGuts);
                }
                else
                {
                    foreach (var preconditonRow in element.StateData.Rows.Select(x =>
                    {
                        INeedleDataColorIndex c = x.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorS2);
                        INeedleDataColorIndex f = x.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.ColorS1);
                        SymbolId[] syms = x.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).ToArray();
                     
                        return new
                        {
                            color_s2 = c.ToArray(),
                            color_s1 = f.ToArray(),
                            sym_ids = syms
                        };
                    })
                      )

                    {
                        this.AddPreconditionModuleSearchRow(ref visualRowDelta, preconditonRow.color_s2, preconditonRow.color_s1, nrOfLeftNeedleGuts, nrOfMiddleNeedleGuts, preconditonRow.sym_ids);
                        this.AddModulesFromPreconditionRowWithKeInsert(ref visualRowDelta, preconditonRow.color_s2, preconditonRow.color_s1, nrOfLeftNeedleGuts, nrOfMiddleNeedleGuts, NeedleRangeMark.NONE, 0, true, true);
                    }
                }

                ++visualRowDelta;
                this.AddTechnicRow(currentModuleData, -1, new SymbolId[0], SymbolId.FormNonParticipant, new SymbolId[0], visualRowDelta);
            }

            // As in the border fixation builder, the symbol pass runs on currentModuleData before
            // the module is added and the field is cleared.
            this.ProcessKeIntarsiaBindingSymbolIds(currentModuleData, c);
            this.patternCollection.PatternProject.ModuleCollection.AddModule(currentModuleData);
            currentModuleData = null;
        }

        /// <summary>
        /// Uses the same state machine as the border fixation pass. After each needle-allocation
        /// lattice row, the first out row may receive Reserve2 and every later out row receives
        /// Reserve3.
        /// </summary>
        private void ProcessKeIntarsiaBindingSymbolIds(IModuleData element, ImportedContainerMetaData c)
        {
            Dictionary<int, AnalysedVisualRowData> analysedVisuRowDatas = new Dictionary<int, AnalysedVisualRowData>();
            this.AnalyseKeVisualRows4ProcessSymbolIds(analysedVisuRowDatas);

            IRowData rowData = null;
            INeedleDataSymbolId nd_symId = null;
            InsertSymIdProcessState processState = InsertSymIdProcessState.ProcessAttribRow;
            // Tracks whether the current run after a lattice row has already marked a row; it is
            // reset at each lattice row match.
            bool firstOrOverwriteSymbolId2536Used = false;
            for (int i = 0; i < this.currentModuleData.StateData.Rows.Count(); ++i)
            {
                rowData = this.currentModuleData.StateData.GetRowByIndex(i);
                nd_symId = rowData.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId);

                if (nd_symId.Count() < 3)
                    continue;

                switch (processState)
                {
                    case InsertSymIdProcessState.ProcessAttribRow:
                        // search for attribute row
                        if (nd_symId[0] != SymbolId.AttrSegmentBorder)
                            continue;
                        processState = InsertSymIdProcessState.ProcessRepeatRow;
                        break;

                    case InsertSymIdProcessState.ProcessRepeatRow:
                        // search for row switcher
                        if (nd_symId[0] != SymbolId.LStopSwitch)
                        {
                            --i;
                            processState = InsertSymIdProcessState.ProcessAttribRow;
                            continue;
                        }
                        processState = InsertSymIdProcessState.ProcessSearchRow;
                        break;

                    case InsertSymIdProcessState.ProcessSearchRow:
                        // search for searchrow												
                        if (nd_symId[0] != SymbolId.AttrEndLStop)
                        {
                            --i;
                            processState = InsertSymIdProcessState.ProcessAttribRow;
                            continue;
                        }
                        processState = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
                        break;

                    case InsertSymIdProcessState.ProcessNeedleAllocationSearchRow:
                        // search for searchrow last needle allocation
                        if (nd_symId[0] != SymbolId.AttrNeedleAllocationLattice)
                        {
                            --i;
                            processState = InsertSymIdProcessState.ProcessAttribRow;
                            continue;
                        }
                        processState = InsertSymIdProcessState.ProcessAdditionalVisualRows;
                        firstOrOverwriteSymbolId2536Used = false;
                        break;

                    case InsertSymIdProcessState.ProcessAdditionalVisualRows:
                        // search in additional visual rows and insert a symbol
                        INeedleDataSymbolIdRw nd_symId_insert = null;
                        AnalysedVisualRowData vrData = analysedVisuRowDatas[rowData.VisualRowNumber];
                        if (nd_symId[0] != SymbolId.Header_Footer_Needle__Non_Participant_out)
                        {
                            --i;
                            processState = InsertSymIdProcessState.ProcessNeedleAllocationSearchRow;
                            continue;
                        }

                        nd_symId_insert = nd_symId.GetWriteable();
                        // Worked example: after a lattice row, the first out row lies in a visual
                        // row with countKnittingRows 2 and IsKnitRow false, so it gets Reserve3.
                        // The next out row has IsKnitRow true, but the flag is already set, so it
                        // also gets Reserve3. Reserve2 is written only when the very first out row
                        // qualifies.
                        if (firstOrOverwriteSymbolId2536Used == false)
                        {
                            if (vrData.countKnittingRows == 0 || rowData.IsKnitRow)
                            {
                                nd_symId_insert[0] = SymbolId.Reserve2;
                                firstOrOverwriteSymbolId2536Used = true;
                                // Both branches set tempRefOrOverwriteRowInserted on the looked-up
                                // entry of the visual row.
                                vrData.tempRefOrOverwriteRowInserted = true;
                                ImportExtensionFuctions.SetEx(rowData, NeedleDataKind.SymbolId, nd_symId_insert, true);
                                continue;
                            }
                        }

                        nd_symId_insert[0] = SymbolId.Reserve3;
                        firstOrOverwriteSymbolId2536Used = true;
                        vrData.tempRefOrOverwriteRowInserted = true;
                        ImportExtensionFuctions.SetEx(rowData, NeedleDataKind.SymbolId, nd_symId_insert, true);
                        // continue and break both go on to the next row here; the state stays at
                        // additional visual rows until a row with another first symbol sends it
                        // back to the lattice check.
                        continue;

                    default:
                        processState = InsertSymIdProcessState.ProcessAttribRow;
                        break;
                }
            }
        }
        #endregion
    }
}
