/*
 * Rebuilds an imported intarsia feed-in container as one legacy-technic knitting-element module
 * and registers it with the project's module collection. Two fixed descriptors each pick four
 * child elements of the container and lay them side by side on the needle bed. For each
 * descriptor, the code writes an attribute row, a shape row marking repeat ranges and a
 * colour-filled search row. It then merges the elements' colour rows index by index into
 * precondition search rows and inserted module rows. The shared `currentModuleData` field holds
 * the module only while this runs.
 */
using System.IO;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Pattern;
using System.Resources;
using Phx.Components.Data.PatternData.State;
using System.Windows;
using System.Linq;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData;








namespace Phx.Components.Business.Importers.M1Import
{
    public partial class ImportSPF : IImportSPF
    {
        #region Methods

        /// <summary>
        /// Builds the module from container `c`, fills it with the rows of both descriptors, runs
        /// the binding symbol pass and adds it to the collection, in that order.
        /// </summary>
        private void ProcessKeIntarsiaFeedIn(ImportedContainerMetaData c)
        {
            // Row index passed to `AddTechnicRow` for the attribute and closing rows. It starts at
            // 1 and is raised before each of those rows, and the precondition helpers take it by
            // ref.
            int curTechnicRowIndex = 1;
            IRowData searchRow = null;

            // convert style from container to module level
            currentModuleData = patternCollection.PatternProject.ModuleCollection.CreateModule(ModuleTypes.KnittingElement);
            // Creates the module under the container's destination GUID using the legacy technic;
            // the subtype, key and name are then copied from the container.
            currentModuleData.Create(c.destContainerGuid, 1, 1, KnittingTechnology.TechnicLegacy);
            (currentModuleData as IRegionizedModuleData).ModuleSubType = c.ModuleSubType;
            (currentModuleData as IRegionizedModuleData).Key = c.keyUnflaggedInPattern;
            currentModuleData.MetaData.Name = c.name;

            currentModuleData.StateData.ResetChanges();

            // Each anonymous descriptor names four slots in `c.childKeys`, a repeat flag per slot
            // and the symbol ids of its attribute row. The second descriptor reads index 8, so
            // `childKeys` needs at least nine entries. Some slots appear twice, so the same child
            // is laid out twice.
            foreach (var conv in new[] {
                    new { modulePos1InM1Container = 3, modulePos1IsRepeat = true, modulePos2InM1Container = 6, modulePos2IsRepeat = false, modulePos3InM1Container = 3, modulePos3IsRepeat = true, modulePos4InM1Container = 0, modulePos4IsRepeat = false, attribRowIds = new[] { SymbolId.stShape, SymbolId.stBindingFlexiblePull } },
                new { modulePos1InM1Container = 2, modulePos1IsRepeat = false, modulePos2InM1Container = 5, modulePos2IsRepeat = true, modulePos3InM1Container = 8, modulePos3IsRepeat = false, modulePos4InM1Container = 5, modulePos4IsRepeat = true, attribRowIds = new[] { SymbolId.stShape, SymbolId.stBindingFlexibleFollow } }
            })
            {
                // Both counters stay zero in this method. Every row width and fill range below is
                // therefore just the combined needle count plus the fixed offset.
                int col1CntNds = 0;
                int col2CntNds = 0;

                IModuleData element1; ImportedKnittingElementMetaData elementMetaDataElement1;
                // The boolean result alone decides whether this descriptor produces any rows. The
                // out element is still null-checked separately when its needle count is read.
                bool isCol1Set = getKnitElementData(c.childKeys[conv.modulePos1InM1Container].UnFlaggedKey, out element1, out elementMetaDataElement1, true, true);

                IModuleData element2; ImportedKnittingElementMetaData elementMetaDataElement2;
                bool isCol2Set = (getKnitElementData(c.childKeys[conv.modulePos2InM1Container].UnFlaggedKey, out element2, out elementMetaDataElement2, true, true));

                IModuleData element3; ImportedKnittingElementMetaData elementMetaDataElement3;
                bool isCol3Set = getKnitElementData(c.childKeys[conv.modulePos3InM1Container].UnFlaggedKey, out element3, out elementMetaDataElement3, true, true);

                IModuleData element4; ImportedKnittingElementMetaData elementMetaDataElement4;
                bool isCol4Set = getKnitElementData(c.childKeys[conv.modulePos4InM1Container].UnFlaggedKey, out element4, out elementMetaDataElement4, true, true);

                // If none of the four lookups succeeds, the descriptor adds no rows and the row
                // index is left unchanged.
                if (isCol1Set || isCol2Set || isCol3Set || isCol4Set)
                {
                    // A missing element counts as zero needles. Its column is then skipped in the
                    // colour loop, so it is never dereferenced.
                    int ele1NrAll = element1 != null ? element1.StateData.NrOfNeedles : 0;
                    int ele2NrAll = element2 != null ? element2.StateData.NrOfNeedles : 0;
                    int ele3NrAll = element3 != null ? element3.StateData.NrOfNeedles : 0;
                    int ele4NrAll = element4 != null ? element4.StateData.NrOfNeedles : 0;

                    // Example: elements of 10, 20, 10 and 0 needles give 40 needles in total, so
                    // the attribute, shape and search rows below are each 43 wide.
                    int nrNdsAll = ele1NrAll + ele2NrAll + ele3NrAll + ele4NrAll;

                    // Only the attribute and closing rows get an explicit index; the shape and
                    // search rows pass -1.
                    curTechnicRowIndex++;
                    // attrib
                    AddTechnicRow(currentModuleData, nrNdsAll + col1CntNds + col2CntNds + 3, conv.attribRowIds, SymbolId.stBind, new SymbolId[] { }, curTechnicRowIndex);

                    // shape
                    var shapeRow = AddTechnicRow(currentModuleData, nrNdsAll + col1CntNds + col2CntNds + 3, new SymbolId[] { SymbolId.stEmitterChoice, SymbolId.stBind }, SymbolId.stBind, new SymbolId[] { SymbolId.stFillChoice, SymbolId.stBind }, -1);
                    // A writable copy of the shape row's symbol ids is edited and then written
                    // back with `SetEx`.
                    var ndsShapeRow = shapeRow.GetOrDefault<INeedleDataSymbolId>(NeedleDataKind.SymbolId).GetWriteable();

                    // Each element gets a consecutive needle range starting just after the
                    // previous one, filled with `stRapport` when its slot repeats and with zero
                    // otherwise. With 10, 20, 10 and 0 needles, the ranges are 1–10, 11–30 and
                    // 31–40, plus an empty fourth range.
                    ndsShapeRow.Fill(1, ele1NrAll, (SymbolId)((conv.modulePos1IsRepeat ? SymbolId.stRapport : 0)));
                    ndsShapeRow.Fill(ele1NrAll + 1, ele2NrAll, (SymbolId)((conv.modulePos2IsRepeat ? SymbolId.stRapport : 0)));
                    ndsShapeRow.Fill(ele1NrAll + ele2NrAll + 1, ele3NrAll, (SymbolId)((conv.modulePos3IsRepeat ? SymbolId.stRapport : 0)));
                    ndsShapeRow.Fill(ele1NrAll + ele2NrAll + ele3NrAll + 1, ele4NrAll, (SymbolId)((conv.modulePos4IsRepeat ? SymbolId.stRapport : 0)));

                    // Without this write-back, the edits to the copy would not reach the shape
                    // row.
                    shapeRow.SetEx(NeedleDataKind.SymbolId, ndsShapeRow, true);



                    // The emitter row is returned in `searchRow` so it can be coloured next.
                    searchRow = AddTechnicRow(currentModuleData, nrNdsAll + col1CntNds + col2CntNds + 3, new SymbolId[] { SymbolId.stEmitter }, SymbolId.stBind, null, -1);

                    // Colours needles 1 through the total count, leaving the three extra positions
                    // of the row uncoloured.
                    SetRowColor(searchRow, searchRowColorKey, 1, nrNdsAll + col1CntNds + col2CntNds);


                    // Walks the elements' rows by index until no element has a row at the current
                    // index. Each pass yields one combined colour row spanning all four columns.
                    bool ready = false;
                    int index = -1;
                    while (!ready)
                    {
                        Key16[] newColorIdsAccessCol1 = new Key16[0];
                        Key16[] newColorIdsAccessCol2 = new Key16[0];

                        // The flag is set to true first and cleared by any element that still has
                        // a row at this index. The loop ends on the first index where all columns
                        // are exhausted.
                        ready = true;
                        index++;

                        // col1
                        if (ele1NrAll > 0)
                        {
                            // Both colour planes (`NeedleColorIdx` and `NeedleColorIdx2`) are
                            // appended in column order, so the merged arrays follow the same
                            // needle ranges as the shape row.
                            var eleRowGet = element1.StateData.GetRowByIndex(index);
                            if (eleRowGet != null)
                            {
                                ready = false;
                                newColorIdsAccessCol1 = newColorIdsAccessCol1.Concat(eleRowGet.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIdx)).ToArray();
                                newColorIdsAccessCol2 = newColorIdsAccessCol2.Concat(eleRowGet.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIdx2)).ToArray();
                            }
                            else
                            {
                                // A shorter element past its last row is padded with default
                                // `Key16` entries of its width. This keeps the columns to its
                                // right at their needle offsets.
                                newColorIdsAccessCol1 = newColorIdsAccessCol1.Concat(new Key16[ele1NrAll]).ToArray();
                                newColorIdsAccessCol2 = newColorIdsAccessCol2.Concat(new Key16[ele1NrAll]).ToArray();
                            }
                        }

                        // col2
                        if (ele2NrAll > 0)
                        {
                            var eleRowGet = element2.StateData.GetRowByIndex(index);
                            if (eleRowGet != null)
                            {
                                ready = false;
                                newColorIdsAccessCol1 = newColorIdsAccessCol1.Concat(eleRowGet.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIdx)).ToArray();
                                newColorIdsAccessCol2 = newColorIdsAccessCol2.Concat(eleRowGet.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIdx2)).ToArray();
                            }
                            else
                            {
                                newColorIdsAccessCol1 = newColorIdsAccessCol1.Concat(new Key16[ele2NrAll]).ToArray();
                                newColorIdsAccessCol2 = newColorIdsAccessCol2.Concat(new Key16[ele2NrAll]).ToArray();
                            }
                        }

                        // col3
                        if (ele3NrAll > 0)
                        {
                            var eleRowGet = element3.StateData.GetRowByIndex(index);
                            if (eleRowGet != null)
                            {
                                ready = false;
                                newColorIdsAccessCol1 = newColorIdsAccessCol1.Concat(eleRowGet.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIdx)).ToArray();
                                newColorIdsAccessCol2 = newColorIdsAccessCol2.Concat(eleRowGet.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIdx2)).ToArray();
                            }
                            else
                            {
                                newColorIdsAccessCol1 = newColorIdsAccessCol1.Concat(new Key16[ele3NrAll]).ToArray();
                                newColorIdsAccessCol2 = newColorIdsAccessCol2.Concat(new Key16[ele3NrAll]).ToArray();
                            }
                        }

                        // col4
                        if (ele4NrAll > 0)
                        {
                            var eleRowGet = element4.StateData.GetRowByIndex(index);
                            if (eleRowGet != null)
                            {
                                ready = false;
                                newColorIdsAccessCol1 = newColorIdsAccessCol1.Concat(eleRowGet.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIdx)).ToArray();
                                newColorIdsAccessCol2 = newColorIdsAccessCol2.Concat(eleRowGet.GetOrDefault<INeedleDataColorIndex>(NeedleDataKind.NeedleColorIdx2)).ToArray();
                            }
                            else
                            {
                                newColorIdsAccessCol1 = newColorIdsAccessCol1.Concat(new Key16[ele4NrAll]).ToArray();
                                newColorIdsAccessCol2 = newColorIdsAccessCol2.Concat(new Key16[ele4NrAll]).ToArray();
                            }
                        }

                        // The final, exhausted pass adds nothing, so exactly one precondition row
                        // pair is added per row index at which any element still has a row.
                        if (!ready)
                        {
                            // The search row is added before the inserted module rows built from
                            // the same merged colour arrays. Both calls receive the row index by
                            // ref.
                            AddPreconditionModuleSearchRow(ref curTechnicRowIndex, newColorIdsAccessCol1, newColorIdsAccessCol2, col1CntNds, col2CntNds, null);
                            AddModulesFromPreconditionRowWithKeInsert(ref curTechnicRowIndex, newColorIdsAccessCol1, newColorIdsAccessCol2, col1CntNds, col2CntNds, NeedleRangeMark.None, 0, transferColorInfo: true, insertIncompatibleSymbolsFromLibrary: false);
                        }
                    }
                    // Closes the descriptor's block with a row whose width is passed as -1, at the
                    // next index.
                    curTechnicRowIndex++;
                    AddTechnicRow(currentModuleData, -1, new SymbolId[] { }, SymbolId.stBind, new SymbolId[] { }, curTechnicRowIndex);
                }
            }

            // Symbol processing runs once over the finished module, after both descriptors, and
            // before the module is added to the collection.
            ProcessKeIntarsiaFeedInSymbolIds(currentModuleData, c);
            patternCollection.PatternProject.ModuleCollection.AddModule(currentModuleData);
            // Clears the shared field so the finished module is no longer reachable through it
            // after registration.
            currentModuleData = null;
        }

        /// <summary>
        /// Feed-in symbol processing delegates directly to the binding symbol pass, applied to the
        /// given module and container.
        /// </summary>
        private void ProcessKeIntarsiaFeedInSymbolIds(IModuleData element, ImportedContainerMetaData c)
        {
            ProcessKeIntarsiaBindingSymbolIds(element, c);
        }
        #endregion // Methods
    }
}
